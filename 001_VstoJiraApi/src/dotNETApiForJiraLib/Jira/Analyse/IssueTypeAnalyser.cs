/*
 * Parses issue types from the root's "data" children. AnalyseIssueTypeNode reads the id, which is
 * required, and the optional name, description and subtask flag. The overload that also takes the
 * field catalogue additionally attaches a MetaField for each child of "fields", built through
 * MetaFieldAnalyser.
 */
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueTypeAnalyser
    {
        public static IEnumerable<IssueType> Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            List<IssueType> result = new List<IssueType>();
            foreach (XmlNode issueTypeXml in doc.DocumentElement.SelectNodes("data"))
            {
                var issueType = AnalyseIssueTypeNode(issueTypeXml);
                if (issueType != null)
                {
                    result.Add(issueType);
                }
            }
            return result;
        }

        public static IssueType AnalyseIssueTypeNode(XmlNode root)
        {
            if (root == null)
            {
                throw new ArgumentNullException(nameof(root));
            }

            XmlNode element;

            element = root.SelectSingleNode("id");
            // A node with no id yields null, and Analyse drops it from the list.
            if (element == null)
            {
                return null;
            }
            var issueType = new Data.IssueType();
            issueType.Id = element.InnerText;

            element = root.SelectSingleNode("name");
            if (element != null)
            {
                issueType.Name = element.InnerText;
            }

            element = root.SelectSingleNode("description");
            if (element != null)
            {
                issueType.Description = element.InnerText;
            }

            element = root.SelectSingleNode("subtask");
            if (element != null)
            {
                // Set only when the subtask element exists; the text is converted with ToBool.
                issueType.SubTask = JsonRetrieve.ToBool(element.InnerText);
            }

            return issueType;
        }

        /// <summary>
        /// With a null catalogue the plain issue type is returned without meta fields. Field names
        /// not found in the catalogue are dropped, because MetaFieldAnalyser returns null for them.
        /// </summary>
        public static IssueType AnalyseIssueTypeNode(FieldsGlobal fields, XmlNode root)
        {
            if (root == null)
            {
                throw new ArgumentNullException(nameof(root));
            }

            IssueType result = AnalyseIssueTypeNode(root);

            if (result != null && fields != null)
            {
                foreach (XmlNode fieldXml in root.SelectNodes("fields/*"))
                {
                    var metaField = MetaFieldAnalyser.Analyse(fields, fieldXml, f => new MetaField(f));
                    if (metaField != null)
                    {
                        result.Add(metaField);
                    }
                }
            }


            return result;
        }
    }
}
