using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Xml.Linq;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class GroupAnalyser
    {
        /// <summary>
        /// Analyse a single group from XML/JSON element.
        /// </summary>
        /// <param name="element">XML element representing a single group.</param>
        /// <returns>Group</returns>
        public static Group AnalyseGroup(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // A missing "name" element gives a null Name rather than an exception.
            var result = new Group
            {
                Name = element.Element("name")?.Value
            };

            return result;
        }
    }
}
