/*
 * Extracts label suggestions from a Jira XML response: every results element under the root's data
 * child becomes a Labels object.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class LabelAnalyser
    {
        public static IEnumerable<Labels> AnalyseLabels(XmlDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            List<Labels> labels = new List<Labels>();

            // A document without a root element yields an empty list instead of throwing.
            if (document.DocumentElement != null)
            {
                XmlNodeList projectElements = document.DocumentElement.SelectSingleNode("data").SelectNodes("results");
                foreach (XmlNode projectXmlNode in projectElements)
                {
                    // Literal <b> and </b> text is removed from the display name, so
                    // "<b>ba</b>ckend" becomes "backend". value is copied as is.
                    Labels lab = new Labels
                    {
                        value = projectXmlNode.SelectSingleNode("value").InnerText,
                        displayName = projectXmlNode.SelectSingleNode("displayName").InnerText.Replace("<b>", string.Empty).Replace("</b>", string.Empty)
                    };
                    labels.Add(lab);
                }
            }
            return labels;
        }
    }
}
