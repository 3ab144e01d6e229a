using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.Helpers;
using Version = System.Version;

namespace VstoJira.Api
{
    /// <summary>
    /// A Jira connection with its display and compare options and the selections of the last load.
    /// Saved as XML in the add-in's data folder; the members marked XmlIgnore live only while the add-in runs.
    /// </summary>
    public class Configuration
    {
        public Configuration()
        {
            Compare = new CompareConfiguration();
            Display = new DisplayConfiguration();
            MaxComments = 10;
            SortingType = Models.SortingType.None.ToString(); // the sorting page's default, for a wizard finished before it
        }

        public string ConfigurationName { get; set; }
        public string JiraServer { get; set; }
        public string JiraServerDeploymentType { get; set; }
        public string User { get; set; }
        /// <summary>The password in clear; stored encrypted, and only when <see cref="StorePassword"/> is set.</summary>
        public string Password { get; set; }
        public bool StorePassword { get; set; }
        /// <summary>A personal access token (Bearer); empty means basic authentication.</summary>
        public string APIKey { get; set; }
        public bool WriteDebugLogs { get; set; }
        public int MaxComments { get; set; }
        public CompareConfiguration Compare { get; set; }
        public DisplayConfiguration Display { get; set; }
        /// <summary>The connection used last.</summary>
        public bool LastUsed { get; set; }

        public int SelectedTab { get; set; }
        public int SelectedProject { get; set; }
        public int SelectedFilter { get; set; }
        public string SelectedJql { get; set; }
        public string SelectedJqlFilter { get; set; }
        public string SelectedFields { get; set; }
        public string SortingType { get; set; }
        public string ProjectKeyR4JSelectedForSorting { get; set; }
        public string ProjectNameR4JSelectedForSorting { get; set; }

        [XmlIgnore]
        public Version R4JVersion { get; set; }
        [XmlIgnore]
        public Version T4JVersion { get; set; }
        [XmlIgnore]
        public FieldsGlobal Globals { get; set; }
        [XmlIgnore]
        public Dictionary<string, object> ServerInfo { get; set; }

        /// <summary>The server address, ending with "/" as the Jira client needs it.</summary>
        public Uri JiraUri()
        {
            var server = (JiraServer ?? string.Empty).Trim();
            return new Uri(server.EndsWith("/") ? server : server + "/");
        }

        public bool GetIsCloudConnection()
        {
            return JiraServerDeploymentTypeHelper.IsJiraCloud(JiraServerDeploymentType);
        }
    }
}
