/*
 * Maps one remote-link XML node to an IssueWebLink. It reads id directly, type from the
 * application child, and url and title from the object child.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueWebLinkAnalyser
    {
        /// <summary>
        /// Any missing element, including a missing application or object parent, leaves the
        /// matching property unset. Only a null node throws, with ArgumentNullException.
        /// </summary>
        public static IssueWebLink Analyse(XmlNode doc)
        {
            if(doc == null)
            {
                throw new System.ArgumentNullException(nameof(doc));
            }

            IssueWebLink result = new IssueWebLink();

            XmlNode currentNode = doc.SelectSingleNode("id");
            if (currentNode != null)
            {
                result.Id = Convert.ToString(currentNode.InnerText);
            }

            XmlNode appNode = doc.SelectSingleNode("application");
            if (appNode != null)
            {
                currentNode = appNode.SelectSingleNode("type");
                if (currentNode != null)
                {
                    result.Type = Convert.ToString(currentNode.InnerText);
                }
            }

            // The object element carries both the link target and its display title, so both reads
            // share the null check on objNode.
            XmlNode objNode = doc.SelectSingleNode("object");
            if (objNode != null)
            {
                currentNode = objNode.SelectSingleNode("url");
                if (currentNode != null)
                {
                    result.Url = Convert.ToString(currentNode.InnerText);
                }

                currentNode = objNode.SelectSingleNode("title");
                if (currentNode != null)
                {
                    result.Title = Convert.ToString(currentNode.InnerText);
                }
            }

            return result;
        }
    }
}
