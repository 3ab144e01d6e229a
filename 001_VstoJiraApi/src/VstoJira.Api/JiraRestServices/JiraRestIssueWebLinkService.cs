namespace VstoJira.Api.JiraRestServices
{
    using dotNETApiForJiraLib.Jira.Data;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VstoJira.Api.Helpers;
    using VstoJira.Api.Helpers.DataFormatter;
    using VstoJira.Api.Interface;
    public class JiraRestIssueWebLinkService : JiraRestBase, IJiraRestIssueWebLinkService
    {
        private ILog _log { get; set; }

        public JiraRestIssueWebLinkService(ILog log, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper)
            : base(languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _log = log;
        }

        /// <summary>
        /// Fetches remote links in batches of 50 keys, and waits on each batch with UI polling
        /// before the next starts. For example, 120 keys give batches of 50, 50 and 20.
        /// </summary>
        public async Task<Dictionary<string, RemoteLink>> GetWebLinksListAsync(IProgressUpdater progressUpdater, List<string> issueKeys)
        {
            _log.Info("Started GetWebLinksListAsync");
            var maximum = 0;
            var total = issueKeys.Count;
            // tasks mapper for web links of issue ranges
            var taskWeblinksMapper = new List<Task<Dictionary<string, RemoteLink>>>();
            var count = issueKeys.Count;
            int rangeStep = 50;
            for (var itemsIndex = 0; itemsIndex < issueKeys.Count; itemsIndex += rangeStep)
            {
                rangeStep = 50;
                count = issueKeys.Count;
                if ((itemsIndex + 50) > count)
                {
                    // Only the final short batch lands here. A count that is a multiple of 50
                    // never does.
                    rangeStep = count % 50;
                }

                var range = issueKeys.GetRange(itemsIndex, rangeStep);
                maximum += rangeStep;
                var message = "Loading Remote Links";
                // Progress is reported before the cancellation check. progressUpdater is called
                // unguarded here, so it must not be null.
                progressUpdater.UpdateProgress(maximum, total, message, false, true);
                // Cancelling before a batch returns the batches loaded so far. Cancelling during
                // the wait returns null.
                if (progressUpdater != null && progressUpdater.IsCancelled)
                {
                    break;
                }

                var weblinkMapper = this.GetListIssueWebLinksByRange(range);
                UIWaitForTask.WaitWithUIPolling(weblinkMapper, progressUpdater);
                if (progressUpdater != null && progressUpdater.IsCancelled)
                {
                    return null;
                }

                taskWeblinksMapper.Add(weblinkMapper);
            }

            // All tasks have already completed, so this only gathers their results.
            var weblinksResponseArray = await Task.WhenAll(taskWeblinksMapper);

            // JiraIssueWeblinks
            Dictionary<string, RemoteLink> jiraIssuesWeblinks = new Dictionary<string, RemoteLink>();
            foreach (var jiraIssueWebLinksDictionary in weblinksResponseArray)
            {
                foreach (var webLinksDictionaryObject in jiraIssueWebLinksDictionary)
                {
                    var issueKey = webLinksDictionaryObject.Key;
                    var jiraRemoteLinks = webLinksDictionaryObject.Value;
                    // Overwrites both string dictionaries on the returned RemoteLink. Each holds
                    // one entry, keyed by the issue key, with the formatted links.
                    jiraRemoteLinks.WebLinksString = new Dictionary<string, string>();
                    jiraRemoteLinks.ConfluenceLinksString = new Dictionary<string, string>();
                    jiraRemoteLinks.WebLinksString.Add(webLinksDictionaryObject.Key, new WebLinkDataFormatter().ConvertToString(webLinksDictionaryObject.Value.WebLinks));
                    jiraRemoteLinks.ConfluenceLinksString.Add(webLinksDictionaryObject.Key, new WebLinkDataFormatter().ConvertToString(webLinksDictionaryObject.Value.ConfluenceLinks));
                    // A key repeated in issueKeys makes Add throw, either here or while merging a
                    // batch.
                    jiraIssuesWeblinks.Add(issueKey, jiraRemoteLinks);
                }
            }

            _log.Info("Finished GetWebLinksListAsync");
            return jiraIssuesWeblinks;
        }

        /// <summary>
        /// Issues one request per key concurrently and merges the single-entry results into one
        /// dictionary.
        /// </summary>
        public async Task<Dictionary<string, RemoteLink>> GetListIssueWebLinksByRange(List<string> range)
        {
            Dictionary<string, RemoteLink> remoteLinks = new Dictionary<string, RemoteLink>();

            // tasks mapper for web links of each issue
            var WeblinkTaskMapper = new List<Task<Dictionary<string, RemoteLink>>>();

            foreach (var issuekey in range)
            {
                // web links for one item
                WeblinkTaskMapper.Add(this.GetIssueWebLinks(issuekey));
            }

            var weblinksResponseArray = await Task.WhenAll(WeblinkTaskMapper);

            foreach (var response in weblinksResponseArray)
            {
                foreach (var dictionary in response)
                {
                    remoteLinks.Add(dictionary.Key, dictionary.Value);
                }
            }

            return remoteLinks;
        }

        /// <summary>
        /// Always returns exactly one entry, keyed by issueIdOrKey as passed in.
        /// </summary>
        public async Task<Dictionary<string, RemoteLink>> GetIssueWebLinks(string issueIdOrKey)
        {
            var weblinksTasks = new List<Task<RemoteLink>>();

            Dictionary<string, RemoteLink> weblinksDictionary = new Dictionary<string, RemoteLink>();

            var lib4jClient = this.CreateLib4JClient();
            weblinksTasks.Add(lib4jClient.GetIssueWebLinksAsync(issueIdOrKey));
            foreach(var webLinkObject in await Task.WhenAll(weblinksTasks))
            {
                weblinksDictionary.Add(issueIdOrKey, webLinkObject);
            }

            return weblinksDictionary;
        }

        public Task DeleteIssueWebLinkAsync(string issueIdOrKey, string remotelinkId, bool isConfluenceLinks)
        {
            var lib4jClient = this.CreateLib4JClient();
            return lib4jClient.DeleteIssueWebLinkAsync(issueIdOrKey, remotelinkId);        
        }

        public Task UpdateIssueWebLinkAsync(string issueIdOrKey, IssueWebLink issueWebLink, bool isConfluenceLinks)
        {
            var lib4jClient = this.CreateLib4JClient();
            return lib4jClient.UpdateIssueWebLinkAsync(issueIdOrKey, issueWebLink, isConfluenceLinks);
        }

        public Task AddIssueWebLinkAsync(string issueIdOrKey, IssueWebLink issueWebLinks, bool isConfluenceLinks)
        {
            var lib4jClient = this.CreateLib4JClient();
            return lib4jClient.AddIssueWebLinkAsync(issueIdOrKey, issueWebLinks, isConfluenceLinks);
        }
    }
}
