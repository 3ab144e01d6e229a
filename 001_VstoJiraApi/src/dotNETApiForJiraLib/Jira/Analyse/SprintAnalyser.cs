/*
 * Turns sprint XML from the server into Sprint objects. AnalyseSprints walks every "data/values"
 * element under the root. The XmlDocument overload of AnalyseSprint walks "data" elements and
 * returns the first sprint built. Both rely on the XmlNode overload, which returns null when there
 * is no "id", and the callers then skip that element. Unlike Board, the Id is parsed to an
 * integer. Dates go through JsonRetrieve.ToDateTime and originBoardId through JsonRetrieve.ToInt.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class SprintAnalyser
    {
        /// <summary>
        /// Analyse list of sprints from XML
        /// </summary>
        /// <param name="document">XML with list of sprints</param>
        /// <returns>List of sprints</returns>
        public static IEnumerable<Sprint> AnalyseSprints(XmlDocument document)
        {
            // The document reference is checked, but its root element is not checked before use.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Sprint>();
            // In the list form, the sprints sit in "values" elements nested under "data", so each
            // matched "values" element is one sprint candidate.
            var nodes = document.DocumentElement.SelectNodes("data/values");
            foreach (XmlNode node in nodes)
            {
                var sprintInfo = AnalyseSprint(node);
                // Elements without an "id" come back null and are dropped from the list.
                if (sprintInfo != null)
                {
                    result.Add(sprintInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Analyse sprint from XML
        /// </summary>
        /// <param name="document">XML with sprint info</param>
        /// <returns>Sprint info</returns>
        public static Sprint AnalyseSprint(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var result = new List<Sprint>();
            var nodes = document.DocumentElement.SelectNodes("data");
            foreach (XmlNode node in nodes)
            {
                var sprintInfo = AnalyseSprint(node);
                if (sprintInfo != null)
                {
                    result.Add(sprintInfo);
                }
            }
            // Returns null when no "data" element has an "id"; with several, only the first is
            // kept.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Analyse sprint from XML node
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Sprint info</returns>
        public static Sprint AnalyseSprint(XmlNode node)
        {
            var xmlValue = node.SelectSingleNode("id");
            // An "id" is required; returning null lets the list method skip the element.
            if (xmlValue == null)
            {
                return null;
            }

            // Convert.ToInt32 turns "42" into 42 but throws a FormatException for non-numeric or
            // empty text and an OverflowException for values beyond Int32. A single bad id
            // therefore aborts the whole AnalyseSprints call, not just that sprint.
            var result = new Sprint
            {
                Id = Convert.ToInt32(xmlValue.InnerText)
            };

            xmlValue = node.SelectSingleNode("name");
            if (xmlValue != null)
            {
                result.Name = xmlValue.InnerText;
            }

            xmlValue = node.SelectSingleNode("goal");
            if (xmlValue != null)
            {
                result.Goal = xmlValue.InnerText;
            }

            xmlValue = node.SelectSingleNode("state");
            if (xmlValue != null)
            {
                result.State = xmlValue.InnerText;
            }

            // Each date is optional; a missing element leaves its property unset, and present text
            // is converted by JsonRetrieve.ToDateTime.
            xmlValue = node.SelectSingleNode("startDate");
            if (xmlValue != null)
            {
                result.StartDate = JsonRetrieve.ToDateTime(xmlValue.InnerText);
            }

            xmlValue = node.SelectSingleNode("endDate");
            if (xmlValue != null)
            {
                result.EndDate = JsonRetrieve.ToDateTime(xmlValue.InnerText);
            }

            xmlValue = node.SelectSingleNode("completeDate");
            if (xmlValue != null)
            {
                result.CompleteDate = JsonRetrieve.ToDateTime(xmlValue.InnerText);
            }

            xmlValue = node.SelectSingleNode("originBoardId");
            if (xmlValue != null)
            {
                // originBoardId is converted by JsonRetrieve.ToInt rather than Convert.ToInt32,
                // unlike the sprint Id above.
                result.OriginBoardId = JsonRetrieve.ToInt(xmlValue.InnerText);
            }
            return result;
        }
    }
}
