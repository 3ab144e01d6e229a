/*
 * Turns board XML from the server into Board objects. AnalyseBoards walks every "data/values"
 * element under the root. The XmlDocument overload of AnalyseBoard walks "data" elements and keeps
 * only the first board it builds. Both pass each element to the XmlNode overload, which returns
 * null when there is no "id" child, and the callers then drop that element. Name and Type are set
 * only when their child elements exist.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class BoardAnalyser
    {
        /// <summary>
        /// Analyse list of boards from XML
        /// </summary>
        /// <param name="document">XML with list of boards</param>
        /// <returns>List of boards</returns>
        public static IEnumerable<Board> AnalyseBoards(XmlDocument document)
        {
            // Only the document reference is checked here; the root element is then used without a
            // check.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Board>();
            // The XPath is relative to the root element, so it matches each "values" child of each
            // "data" child; a root with one "data" holding three "values" gives up to three
            // boards.
            var nodes = document.DocumentElement.SelectNodes("data/values");
            foreach (XmlNode node in nodes)
            {
                var sprintInfo = AnalyseBoard(node);
                // Elements without an "id" come back null and are left out, so the list can be
                // shorter than the node count.
                if (sprintInfo != null)
                {
                    result.Add(sprintInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Analyse board from XML
        /// </summary>
        /// <param name="document">XML with board info</param>
        /// <returns>Board info</returns>
        public static Board AnalyseBoard(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Board>();
            var nodes = document.DocumentElement.SelectNodes("data");
            foreach (XmlNode node in nodes)
            {
                var sprintInfo = AnalyseBoard(node);
                if (sprintInfo != null)
                {
                    result.Add(sprintInfo);
                }
            }
            // Returns null when no "data" element has an "id"; with several, only the first in
            // document order is returned.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Analyse board from XML node
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Board info</returns>
        public static Board AnalyseBoard(XmlNode node)
        {
            var xmlValue = node.SelectSingleNode("id");
            // An "id" is required for a board; without it the element is treated as not a board at
            // all.
            if (xmlValue == null)
            {
                return null;
            }

            // Id is kept as the raw element text and is not parsed, unlike the integer Sprint Id.
            var result = new Board
            {
                Id = xmlValue.InnerText
            };

            xmlValue = node.SelectSingleNode("name");
            if (xmlValue != null)
            {
                result.Name = xmlValue.InnerText;
            }

            xmlValue = node.SelectSingleNode("type");
            if (xmlValue != null)
            {
                result.Type = xmlValue.InnerText;
            }
            return result;
        }
    }
}
