/*
 * Turns component XML from the server into Component objects. AnalyseComponents and the public
 * AnalyseComponent both pass each "data" child of the root to the private AnalyseComponent. That
 * method appends a Component to the shared list only when an "id" child exists. The
 * single-component entry point then returns the first entry, or null. Assignee, lead and
 * realAssignee are nested user elements handed to UserAnalyser. The other fields are copied as
 * text, except isAssigneeTypeValid, which JsonRetrieve.ToBool converts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class ComponentAnalyser
    {
        public static IEnumerable<Component> AnalyseComponents(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            var result = new List<Component>();
            // Each "data" child of the root element is one component candidate.
            var xmlVersions = doc.DocumentElement.SelectNodes("data");
            foreach (XmlNode xmlVersion in xmlVersions)
            {
                AnalyseComponent(result, xmlVersion);
            }
            return result;
        }

        public static Component AnalyseComponent(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            var result = new List<Component>();
            var xmlVersions = doc.DocumentElement.SelectNodes("data");
            foreach (XmlNode xmlVersion in xmlVersions)
            {
                AnalyseComponent(result, xmlVersion);
            }
            // Returns null when no "data" element has an "id"; with several, only the first is
            // returned.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// The results are appended to the caller's list instead of being returned, so one list
        /// collects every component in document order.
        /// </summary>
        private static void AnalyseComponent(List<Component> components, XmlNode xmlComponent)
        {
            var xmlValue = xmlComponent.SelectSingleNode("id");
            // An "id" is required; elements without one add nothing to the list.
            if (xmlValue == null)
            {
                return;
            }

            var component = new Component();
            component.Id = xmlValue.InnerText;
            // The component is added before its optional fields are read.
            components.Add(component);
            xmlValue = xmlComponent.SelectSingleNode("assignee");
            if (xmlValue != null)
            {
                var assignee = UserAnalyser.AnalyseUser(xmlValue);
                // Each user field is set only when UserAnalyser.AnalyseUser returns a user;
                // otherwise the property stays unset.
                if (assignee != null)
                {
                    component.Assignee = assignee;
                }
            }
            xmlValue = xmlComponent.SelectSingleNode("assigneeType");
            if (xmlValue != null)
            {
                component.AssigneeType = xmlValue.InnerText;
            }
            xmlValue = xmlComponent.SelectSingleNode("description");
            if (xmlValue != null)
            {
                component.Description = xmlValue.InnerText;
            }
            xmlValue = xmlComponent.SelectSingleNode("isAssigneeTypeValid");
            if (xmlValue != null)
            {
                // This is the only field that is converted rather than copied as text.
                component.IsAssigneeTypeValid = JsonRetrieve.ToBool(xmlValue.InnerText);
            }
            xmlValue = xmlComponent.SelectSingleNode("lead");
            if (xmlValue != null)
            {
                var lead = UserAnalyser.AnalyseUser(xmlValue);
                if (lead != null)
                {
                    component.Lead = lead;
                }
            }
            xmlValue = xmlComponent.SelectSingleNode("name");
            if (xmlValue != null)
            {
                component.Name = xmlValue.InnerText;
            }
            xmlValue = xmlComponent.SelectSingleNode("realAssignee");
            if (xmlValue != null)
            {
                var realAssignee = UserAnalyser.AnalyseUser(xmlValue);
                if (realAssignee != null)
                {
                    component.RealAssignee = realAssignee;
                }
            }
            xmlValue = xmlComponent.SelectSingleNode("realAssigneeType");
            if (xmlValue != null)
            {
                component.RealAssigneeType = xmlValue.InnerText;
            }
        }
    }
}
