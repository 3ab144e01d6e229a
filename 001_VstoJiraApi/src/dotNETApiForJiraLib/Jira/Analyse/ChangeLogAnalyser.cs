/*
 * Builds a ChangeLog from the "data/changelog" element under the document root. AnalyseRoot first
 * reads the paging counters. Then each "histories" child becomes a ChangeLogHistory, and each of
 * its "items" children becomes a ChangeLogHistoryItem. A history with no "id" and an item with no
 * "field" are skipped entirely, along with anything nested inside them. For the from, fromString,
 * to and toString values, a flag records whether the element carried any content, as judged by
 * AnalyseHelper.IsXmlJsonNull.
 */
using System;
using System.Linq;
using System.Xml;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    /// <summary>
    /// Support function to analyse ChangeLog
    /// </summary>
    internal static class ChangeLogAnalyser
    {
        /// <summary>
        /// Analyse ChangeLog XML
        /// </summary>
        /// <param name="doc">XML with data</param>
        /// <returns>Histories belong to ChangeLog result</returns>
        public static ChangeLog Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                // The document reference is checked, but the root element is not checked before
                // use.
                throw new ArgumentNullException("doc");
            }

            var result = new ChangeLog();
            // When there is no changelog element, an empty ChangeLog is returned instead of null,
            // so callers always get an object back.
            var xmlRoot = doc.DocumentElement.SelectSingleNode("data/changelog");
            if (xmlRoot != null)
            {
                // The counters and the histories are read independently; a missing counter does
                // not stop the histories from being parsed.
                AnalyseRoot(result, xmlRoot);
                var xmlHistories = xmlRoot.SelectNodes("histories");
                foreach (XmlNode xmlHistory in xmlHistories)
                {
                    AnalyseHistory(result, xmlHistory);
                }
            }
            return result;
        }

        /// <summary>
        /// Analyse data of ChangeLog
        /// </summary>
        /// <param name="changeLog">result that contains data of ChangeLog</param>
        /// <param name="xmlRoot">the xml file contains data</param>
        public static void AnalyseRoot(ChangeLog changeLog, XmlNode xmlRoot)
        {
            // Each counter is optional; an absent one keeps the value the ChangeLog already had,
            // and present text is converted by JsonRetrieve.ToInt.
            var xmlValue = xmlRoot.SelectSingleNode("total");
            if (xmlValue != null)
            {
                changeLog.Total = JsonRetrieve.ToInt(xmlValue.InnerText);
            }
            xmlValue = xmlRoot.SelectSingleNode("startAt");
            if (xmlValue != null)
            {
                changeLog.StartAt = JsonRetrieve.ToInt(xmlValue.InnerText);
            }
            xmlValue = xmlRoot.SelectSingleNode("maxResults");
            if (xmlValue != null)
            {
                changeLog.MaxResults = JsonRetrieve.ToInt(xmlValue.InnerText);
            }
        }

        /// <summary>
        /// Analyse each histories of ChangeLog
        /// </summary>
        /// <param name="changeLog">result that contain a collection of histories</param>
        /// <param name="xmlHistory">xml file contains history data</param>
        private static void AnalyseHistory(ChangeLog changeLog, XmlNode xmlHistory)
        {
            var xmlValue = xmlHistory.SelectSingleNode("id");
            // A history without an "id" is skipped, and its author and items are never read.
            if (xmlValue == null)
            {
                return;
            }

            var history = new ChangeLogHistory();
            // The history is added to the log before its remaining fields are filled in.
            changeLog.Add(history);
            history.Id = xmlValue.InnerText;
            xmlValue = xmlHistory.SelectSingleNode("created");
            if (xmlValue != null)
            {
                history.Created = JsonRetrieve.ToDate(xmlValue.InnerText);
            }
            xmlValue = xmlHistory.SelectSingleNode("author");
            if (xmlValue != null)
            {
                var author = UserAnalyser.AnalyseUser(xmlValue);
                // Author is assigned only when UserAnalyser.AnalyseUser returns a user; otherwise
                // it stays unset.
                if (author != null)
                {
                    history.Author = author;
                }
            }
            // Every "items" child is passed on; a history with none ends up with no items.
            var xmlHistoryItems = xmlHistory.SelectNodes("items");
            foreach (XmlNode xmlHistoryItem in xmlHistoryItems)
            {
                AnalyseHistoryItem(history, xmlHistoryItem);
            }
        }

        /// <summary>
        /// Analyse content of each history like data, field, change, etc.
        /// </summary>
        /// <param name="history">result that contains history</param>
        /// <param name="xmlItem">xml file contains item info</param>
        private static void AnalyseHistoryItem(ChangeLogHistory history, XmlNode xmlItem)
        {
            var xmlValue = xmlItem.SelectSingleNode("field");
            // "field" is the only required child of an item; without it nothing is added to the
            // history.
            if (xmlValue == null)
            {
                return;
            }

            var historyItem = new ChangeLogHistoryItem();
            history.Add(historyItem);
            historyItem.Field = xmlValue.InnerText;
            xmlValue = xmlItem.SelectSingleNode("fieldtype");
            if (xmlValue != null)
            {
                historyItem.FieldType = xmlValue.InnerText;
            }
            xmlValue = xmlItem.SelectSingleNode("from");
            if (xmlValue != null)
            {
                // The flag is false when the element has no child elements and no text node. For
                // example, an empty <from/> sets the flag false and leaves Original unset, while
                // <from>10000</from> sets it true and Original to "10000". If the element is
                // missing, the flag is not assigned.
                historyItem.IsOriginalPresent = !AnalyseHelper.IsXmlJsonNull(xmlValue);
                if (historyItem.IsOriginalPresent)
                {
                    historyItem.Original = xmlValue.InnerText;
                }
            }
            xmlValue = xmlItem.SelectSingleNode("fromString");
            if (xmlValue != null)
            {
                historyItem.IsOriginalStringPresent = !AnalyseHelper.IsXmlJsonNull(xmlValue);
                if (historyItem.IsOriginalStringPresent)
                {
                    historyItem.OriginalString = xmlValue.InnerText;
                }
            }
            // The new-value pair follows the same rule as the original pair, with a separate
            // presence flag for the raw value and for its string form.
            xmlValue = xmlItem.SelectSingleNode("to");
            if (xmlValue != null)
            {
                historyItem.IsNewPresent = !AnalyseHelper.IsXmlJsonNull(xmlValue);
                if (historyItem.IsNewPresent)
                {
                    historyItem.New = xmlValue.InnerText;
                }
            }
            xmlValue = xmlItem.SelectSingleNode("toString");
            if (xmlValue != null)
            {
                historyItem.IsNewStringPresent = !AnalyseHelper.IsXmlJsonNull(xmlValue);
                if (historyItem.IsNewStringPresent)
                {
                    historyItem.NewString = xmlValue.InnerText;
                }
            }
        }
    }
}
