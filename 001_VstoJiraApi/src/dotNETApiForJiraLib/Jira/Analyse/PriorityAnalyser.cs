/*
 * Turns priority XML from the server into Priority objects. AnalysePriorities and the public
 * AnalysePriority both pass each "data" child of the root to the private AnalysePriority. That
 * method appends a Priority to the shared list only when an "id" child is present. The
 * single-priority entry point returns the first one, or null. Every field, including Id, is copied
 * as raw element text.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class PriorityAnalyser
    {
        /// <summary>
        /// Analyse priorities from XML
        /// </summary>
        /// <param name="document">XML with list of priorities</param>
        /// <returns>List of priorities</returns>
        public static IEnumerable<Priority> AnalysePriorities(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Priority>();
            // Each "data" child of the root element is treated as one priority.
            var xmlPriorities = document.DocumentElement.SelectNodes("data");
            foreach (XmlNode xmlPriority in xmlPriorities)
            {
                AnalysePriority(result, xmlPriority);
            }
            return result;
        }

        public static Priority AnalysePriority(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Priority>();
            var xmlPriorities = document.DocumentElement.SelectNodes("data");
            foreach (XmlNode xmlPriority in xmlPriorities)
            {
                AnalysePriority(result, xmlPriority);
            }
            // Gives null when no "data" element has an "id"; with several, only the first in
            // document order is kept.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// The results go into the caller's list, which preserves document order and never holds an
        /// entry without an Id.
        /// </summary>
        private static void AnalysePriority(List<Priority> priorities, XmlNode node)
        {
            var xmlValue = node.SelectSingleNode("id");
            // An "id" is required; without it the element contributes nothing.
            if (xmlValue == null)
            {
                return;
            }

            var priority = new Priority();
            priority.Id = xmlValue.InnerText;
            priorities.Add(priority);
            xmlValue = node.SelectSingleNode("name");
            if (xmlValue != null)
            {
                priority.Name = xmlValue.InnerText;
            }

            xmlValue = node.SelectSingleNode("description");
            if (xmlValue != null)
            {
                priority.Description = xmlValue.InnerText;
            }

            // statusColor and iconUrl are stored verbatim, with no parsing or validation.
            xmlValue = node.SelectSingleNode("statusColor");
            if (xmlValue != null)
            {
                priority.StatusColor = xmlValue.InnerText;
            }

            xmlValue = node.SelectSingleNode("iconUrl");
            if (xmlValue != null)
            {
                priority.IconUrl = xmlValue.InnerText;
            }
        }
    }
}
