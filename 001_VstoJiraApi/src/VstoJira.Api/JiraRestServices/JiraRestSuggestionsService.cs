/*
 * Wraps two lookups on the base-class client, labels and assignees matching a query, and turns
 * each result item into a JiraLabels that copies its displayName and value. Both methods follow
 * the same path: create a client, log the request if debug logging is on, then map the result
 * inside a continuation. A failed fetch therefore faults the returned task through t.Result
 * instead of returning an empty list.
 */
namespace VstoJira.Api.JiraRestServices
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VstoJira.Api.Interface;
    using VstoJira.Api.JiraModels;

    public class JiraRestSuggestionsService : JiraRestBase, IJiraRestSuggestionsService
    {
        public JiraRestSuggestionsService(ILog log, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(languageHelper, configurationHelper, log)
        {
            // The base constructor has already received log by the time this null check runs.
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
        }

        public Task<List<JiraLabels>> GetIssueLabelsListAsync()
        {
            var lib4jClient = this.CreateLib4JClient();
            if (this.WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/labels");
            }

            return lib4jClient.GetLabelsAsync().ContinueWith(t =>
            {
                if (this.WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/labels", t.Result);
                }

                var labels = new List<JiraLabels>();
                // Each item becomes one entry in the same order; an empty result gives an empty
                // list.
                foreach (var item in t.Result)
                {
                    JiraLabels jlabel = new JiraLabels() {displayName = item.displayName, value = item.value };
                    labels.Add(jlabel);
                }

                return labels;
            });
        }

        /// <summary>
        /// The query is passed to GetAssingneeListsAsync unchanged, and the result uses the same
        /// JiraLabels type as the label lookup, so one item type serves both lists.
        /// </summary>
        public Task<List<JiraLabels>> GetAssingeeListAsync(string query)
        {
            var lib4jClient = this.CreateLib4JClient();
            if (this.WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/Assingnee");
            }

            return lib4jClient.GetAssingneeListsAsync(query).ContinueWith(t =>
            {
                if (this.WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/Assingnee", t.Result);
                }

                var labels = new List<JiraLabels>();
                foreach (var item in t.Result)
                {
                    JiraLabels jlabel = new JiraLabels() { displayName = item.displayName, value = item.value };
                    labels.Add(jlabel);
                }

                return labels;
            });
        }
    }
}
