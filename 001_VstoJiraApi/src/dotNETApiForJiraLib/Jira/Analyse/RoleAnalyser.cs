using System;
using System.Collections.Generic;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class RoleAnalyser
    {
        /// <summary>
        /// method to determine the AVAILABLE items,
        /// ie the roles in a project that exist for a
        /// particular issue.
        /// </summary>
        public static IEnumerable<string> Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            List<string> roles = new List<string>();

            // A document without a root element yields an empty list rather than an exception.
            if (doc.DocumentElement == null)
            {
                return roles;
            }

            XmlNodeList possibles = doc.DocumentElement.SelectNodes("data");

            foreach (XmlNode actorNode in possibles)
            {
                // Each child node of every data element contributes its text as one role, in
                // document order. Duplicates are kept.
                foreach (XmlNode n in actorNode.ChildNodes)
                {
                    roles.Add(n.InnerText);
                }
            }
            return roles;
        }
    }
}
