/*
 * Synchronous wrappers around async Jira services resolved from the IoC container: each call
 * starts a task, waits on it while UIWaitForTask polls the UI with the progress updater, then
 * reads task.Result. If the task has faulted, reading Result throws an AggregateException.
 */
using System.Collections.Generic;
using System.Linq;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;

namespace VstoJira.Plugin.Excel.Backend
{
    /// <summary>What the Excel backend reads from Jira beside the issues of a load: by key, comments, links, test steps.</summary>
    public class JiraConnection
    {
        /// <summary>
        /// Returns whatever the service gives, null included; unlike GetWebLinks, no empty default
        /// is substituted.
        /// </summary>
        public List<JiraIssue> FetchIssuesByIssueKeys(IProgressUpdater updater, List<string> issueKeys, bool includeRequirementPath)
        {
            var task = VstoJiraApiIoC.Container.GetInstance<IJiraRestIssueService>().GetIssuesByIssueKeyListAsync(issueKeys, updater, includeRequirementPath);
            UIWaitForTask.WaitWithUIPolling(task, updater);
            return task.Result;
        }

        /// <summary>The comments of the issues, by issue key.</summary>
        public Dictionary<string, CommentsResult> GetComments(IProgressUpdater updater, List<JiraIssue> issues, int maxComments)
        {
            var task = VstoJiraApiIoC.Container.GetInstance<IJiraRestCommentService>().GetCommentIssueDictionaryAsync(updater, issues, maxComments);
            UIWaitForTask.WaitWithUIPolling(task, updater);
            return task.Result;
        }

        /// <summary>The web and Confluence links of the issues, by issue key.</summary>
        public Dictionary<string, RemoteLink> GetWebLinks(IProgressUpdater updater, List<string> issueKeys)
        {
            var task = VstoJiraApiIoC.Container.GetInstance<IJiraRestIssueWebLinkService>().GetWebLinksListAsync(updater, issueKeys);
            UIWaitForTask.WaitWithUIPolling(task, updater);
            // A null result becomes an empty dictionary, so callers can look up keys without a
            // null check.
            return task.Result ?? new Dictionary<string, RemoteLink>();
        }

        /// <summary>The T4J test steps of the issues, by issue key (API 2 from T4J 1.9 on).</summary>
        public Dictionary<string, List<TestStep>> GetTestSteps(IProgressUpdater updater, List<JiraIssue> issues)
        {
            var configuration = VstoJiraApiIoC.Container.GetInstance<IConfigurationHelper>().GetCurrentlySelectedConfigurationFromSession();
            // T4J 1.9 or later uses test step API 2, older versions use 1; System.Version compares
            // parts numerically, so 1.8.3 gives 1 while 1.9 and 1.10 give 2.
            int apiVersion = configuration.T4JVersion >= new System.Version(1, 9) ? 2 : 1;
            var service = VstoJiraApiIoC.Container.GetInstance<IJiraRestT4JService>();
            var steps = new Dictionary<string, List<TestStep>>();
            // Issues without a key are skipped and repeated keys are fetched only once, so the
            // progress count matches the requests made.
            var keys = issues.Select(i => i.GetKey()).Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList();
            // Cancellation is checked before each request, and the steps loaded so far are
            // returned; a null updater means no cancelling and no progress.
            for (int i = 0; i < keys.Count && !(updater?.IsCancelled ?? false); i++)
            {
                updater?.UpdateProgress(i + 1, keys.Count, "Loading Test Steps");
                // The project key is the text before the first hyphen, so "ABC-12" gives "ABC".
                var task = service.GetTestStepsAsync(keys[i].Split('-')[0], keys[i], apiVersion);
                UIWaitForTask.WaitWithUIPolling(task, updater);
                steps[keys[i]] = task.Result;
            }
            return steps;
        }
    }
}
