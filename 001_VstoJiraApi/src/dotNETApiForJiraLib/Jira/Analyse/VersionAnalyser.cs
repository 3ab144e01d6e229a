namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using dotNETApiForJiraLib.Atlassian;
    using dotNETApiForJiraLib.Jira.Data;
    using Version = dotNETApiForJiraLib.Jira.Data.Version;

    /// <summary>
    /// This class analyses Jira JSON responses and extracts versions
    /// from the JSON values.
    /// </summary>
    internal static class VersionAnalyser
    {
        /// <summary>
        /// This method extracts versions from Jira XML responses.
        /// </summary>
        /// <param name="doc">The response to analyse.</param>
        /// <returns>The extracted versions.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static IEnumerable<Version> AnalyseVersions(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            List<Version> versions = new List<Version>();
            // Each direct "data" child of the root is one version. Entries without an id are
            // dropped, so the list can be empty.
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("data");
            foreach (XmlNode node in nodes)
            {
                AnalyseVersion(versions, node);
            }

            return versions;
        }

        /// <summary>
        /// This method analyses a XML response and returns a <see cref="Version"/> result.
        /// </summary>
        /// <param name="doc">XML response to analyse</param>
        /// <returns>A version object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static Version AnalyseVersion(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            List<Version> versions = new List<Version>();
            // Every "data" child is parsed, but only the first version that had an id is returned,
            // or null when none did.
            XmlNodeList nodes = doc.DocumentElement.SelectNodes("data");
            foreach (XmlNode node in nodes)
            {
                AnalyseVersion(versions, node);
            }

            return versions.FirstOrDefault();
        }

        /// <summary>
        /// This method analyses a single Version response and
        /// extracts a version from the response.
        /// </summary>
        /// <param name="versions">Container where the result is stored in.</param>
        /// <param name="xmlVersion">Version document to analyse.</param>
        private static void AnalyseVersion(List<Version> versions, XmlNode xmlVersion)
        {
            // The id is the only required element. Without it no version is created; with it the
            // version is added before the optional fields are read, and later assignments reach
            // the same object.
            XmlNode xmlId = xmlVersion.SelectSingleNode("id");
            if (xmlId == null)
            {
                return;
            }

            Version version = new Version()
            {
                Id = xmlId.InnerText
            };
            versions.Add(version);

            XmlNode xmlArchived = xmlVersion.SelectSingleNode("archived");
            if (xmlArchived != null)
            {
                version.Archived = xmlArchived.InnerText.ToBool();
            }

            XmlNode xmlDescription = xmlVersion.SelectSingleNode("description");
            if (xmlDescription != null)
            {
                version.Description = xmlDescription.InnerText;
            }

            XmlNode xmlName = xmlVersion.SelectSingleNode("name");
            if (xmlName != null)
            {
                version.Name = xmlName.InnerText;
            }

            XmlNode xmlOverDue = xmlVersion.SelectSingleNode("overdue");
            if (xmlOverDue != null)
            {
                version.OverDue = xmlOverDue.InnerText.ToBool();
            }

            // The project id is converted to an integer, while the version's own id stays text.
            XmlNode xmlProjectId = xmlVersion.SelectSingleNode("projectId");
            if (xmlProjectId != null)
            {
                version.ProjectId = xmlProjectId.InnerText.ToInt();
            }

            XmlNode xmlReleased = xmlVersion.SelectSingleNode("released");
            if (xmlReleased != null)
            {
                version.Released = xmlReleased.InnerText.ToBool();
            }

            // Release and start dates are optional and converted separately, so one can be set
            // without the other.
            XmlNode xmlReleaseDate = xmlVersion.SelectSingleNode("releaseDate");
            if (xmlReleaseDate != null)
            {
                version.ReleaseDate = xmlReleaseDate.InnerText.ToDate();
            }

            XmlNode xmlStartDate = xmlVersion.SelectSingleNode("startDate");
            if (xmlStartDate != null)
            {
                version.StartDate = xmlStartDate.InnerText.ToDate();
            }
        }
    }
}
