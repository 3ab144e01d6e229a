/*
 * Reads every "data/issueLinkTypes" node under the document root into IssueLinkType objects, in
 * document order. Entries without an id are skipped, and the name, inward and outward names are
 * copied only when present, otherwise staying at their defaults.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Collections.Generic;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueLinkTypeAnalyser
    {
        public static IEnumerable<IssueLinkType> Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            List<Data.IssueLinkType> result = new List<Data.IssueLinkType>();

            string xpath = "data/issueLinkTypes";

            foreach (XmlNode issueLinkTypeXml in doc.DocumentElement.SelectNodes(xpath))
            {
                XmlNode element;
                element = issueLinkTypeXml.SelectSingleNode("id");
                // The id is the only required child; nodes without one add nothing to the result.
                if (element != null)
                {
                    var issueLinkType = new Data.IssueLinkType();
                    issueLinkType.Id = element.InnerText;

                    element = issueLinkTypeXml.SelectSingleNode("name");
                    if (element != null)
                    {
                        issueLinkType.Name = element.InnerText;
                    }

                    element = issueLinkTypeXml.SelectSingleNode("inward");
                    if (element != null)
                    {
                        issueLinkType.InName = element.InnerText;
                    }
                    element = issueLinkTypeXml.SelectSingleNode("outward");
                    if (element != null)
                    {
                        issueLinkType.OutName = element.InnerText;
                    }
                    result.Add(issueLinkType);
                }
            }
            return result;
        }
    }
}
