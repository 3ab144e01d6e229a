/*
 * Fetches project lists from the server. Each method issues its request, optionally logging it,
 * then maps the response inside a ContinueWith continuation, so a failed request surfaces when
 * Result is read and faults the returned task.
 */
using System;
using System.Collections.Generic;
using dotNETApiForJiraLib;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using log4net;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Models;

namespace VstoJira.Api.JiraRestServices
{
    public class JiraRestProjectService : JiraRestBase, IJiraRestProjectService
    {
        public JiraRestProjectService(ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper)
            : base(configuration, languageHelper, configurationHelper, log)
        {
            // Runs only after the base constructor, which has already been handed the log.
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
        }

        /// <summary>
        /// Geth the project keys available
        /// </summary>
        public Task<List<JiraProjectSummary>> GetProjectSummaryListAsync()
        {

            var client = CreateLib4JClient();
            if (WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/project", null);
            }
            return client.GetProjectsAsync().ContinueWith(t =>
            {
                if (WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/project", t.Result);
                }

                var list = new List<JiraProjectSummary>();
                foreach (var p in t.Result)
                {
                    // int.Parse needs a numeric id string; otherwise the continuation throws and
                    // the returned task faults. self is left empty.
                    var ps = new JiraProjectSummary()
                    {
                        id = int.Parse(p.Id),
                        key = p.Key,
                        Name = p.Name,
                        self = "",
                    };
                    list.Add(ps);
                }
                return list;
            });
        }

        /// <summary>
        /// Gets the projects that have a requirements tree in R4J: project key to project name
        /// </summary>
        public Task<Dictionary<string, string>> GetActiveProjectsInR4J()
        {
            return GenericRequestForXmlAsync(dotNETApiForJiraLib.Jira.Client.Method.GET, "rest/com.easesolutions.jira.plugins.requirements/1.0/projects").ContinueWith(t =>
            {
                var projects = new Dictionary<string, string>();
                // The XPath is relative to the returned node, so only data elements under an
                // atlassian child are read.
                foreach (System.Xml.XmlNode project in t.Result.SelectNodes("atlassian/data"))
                {
                    // A missing prjKey becomes an empty key and a missing prjName a null name;
                    // repeated keys overwrite, so two entries for "ABC" leave the later name.
                    projects[project.SelectSingleNode("prjKey")?.InnerText ?? string.Empty] = project.SelectSingleNode("prjName")?.InnerText;
                }
                return projects;
            });
        }

    }
}
