/*
 * Reads a Jira watchers response into an IssueWatcherInfo. The watching flag and count come from
 * children of atlassian/data, and each watchers element there is passed to UserAnalyser, with null
 * results dropped.
 */
using dotNETApiForJiraLib.Jira.Data;
using System;
using System.Xml;

namespace dotNETApiForJiraLib.Jira.Analyse
{
    internal static class IssueWatcherAnalyser
    {
        public static IssueWatcherInfo Analyse(XmlDocument doc)
        {
            if(doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            IssueWatcherInfo result = new IssueWatcherInfo();
            XmlNode nodeData = doc.SelectSingleNode("atlassian/data");

            XmlNode currentNode = nodeData.SelectSingleNode("isWatching");
            if (currentNode != null)
            {
                // Convert.ToBoolean accepts only "true" or "false", ignoring case, and throws
                // FormatException on any other text. Convert.ToInt32 below likewise throws on
                // non-numeric text.
                result.IsWatching = Convert.ToBoolean(currentNode.InnerText);
            }

            currentNode = nodeData.SelectSingleNode("watchCount");
            if (currentNode != null)
            {
                result.WatchCount = Convert.ToInt32(currentNode.InnerText);
            }

            // Each repeated watchers element describes one user. AddWatcher skips users the list
            // already contains.
            foreach (XmlNode elem in nodeData.SelectNodes("watchers"))
            {
                User userWatcher = UserAnalyser.AnalyseUser(elem, false);
                if(userWatcher != null)
                {
                    result.AddWatcher(userWatcher);
                }
            }

            return result;
        }
    }

}
