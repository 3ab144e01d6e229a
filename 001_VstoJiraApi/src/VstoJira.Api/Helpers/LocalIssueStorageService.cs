/*
 * Keeps two in-memory caches for an upload: issue lists by project key, filled on demand from the
 * issue service, and folder names by issue key, filled only by callers. A list read from the
 * server is cached only when it was asked for with both requirement path and all issues. Once a
 * project's list is cached, every lookup for that project returns it, whatever flags are passed.
 * Both dictionaries ignore case, so "tp" and "TP" share one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Helpers
{
    /// <summary>
    /// The issues read from the server during an upload, by project (keys compared without case),
    /// and the requirement folder noted for an issue key.
    /// </summary>
    public class LocalIssueStorageService : ILocalIssueStorageService
    {
        private readonly IJiraRestIssueService _issueService;
        /// <summary>
        /// Lists are shared by reference: GetIssueListByProjectKey returns the stored list itself,
        /// and AddSingleIssueByProjectKey appends to that same list.
        /// </summary>
        private readonly Dictionary<string, List<JiraIssue>> _issuesByProject = new Dictionary<string, List<JiraIssue>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _folderNamesByKey = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public LocalIssueStorageService(IJiraRestIssueService issueService)
        {
            _issueService = issueService;
        }

        public void EmptyLocalStorage()
        {
            // Only the issue lists are dropped; folder names stay until
            // ResetStoredFolderNamesForKeys.
            _issuesByProject.Clear();
        }

        public void AssignIssueListToProjectKey(string projectKey, List<JiraIssue> issues)
        {
            _issuesByProject[projectKey] = issues;
        }

        /// <summary>The issues of a project; those not stored yet are read from the server.</summary>
        public List<JiraIssue> GetIssueListByProjectKey(string projectKey, IProgressUpdater updater, bool includeRequirementPath = true, bool includeAllIssues = true)
        {
            List<JiraIssue> issues;
            if (!_issuesByProject.TryGetValue(projectKey, out issues))
            {
                // Blocks the calling thread until the service's task ends; if the task fails, the
                // exception comes out here and nothing is cached.
                issues = _issueService.GetAllIssuesByProjectKeyAsync(new List<string> { projectKey }, updater, includeRequirementPath, includeAllIssues).Result;
                if (includeRequirementPath && includeAllIssues)
                    _issuesByProject[projectKey] = issues; // a reduced list would stand in for the full one
            }
            return issues;
        }

        public List<JiraIssue> GetIssueListByProjectKey(string projectKey)
        {
            // Passes no updater and the default flags true, true, so a list read through this
            // overload is cached.
            return GetIssueListByProjectKey(projectKey, null);
        }

        public List<JiraIssue> GetListOfAllIssues()
        {
            return _issuesByProject.Values.SelectMany(i => i).ToList();
        }

        public void UpdateIssuesFromServer(string projectKey)
        {
            // Removing the entry first makes the next call read from the server; the overload it
            // calls uses both flags set, so the fresh list is cached again.
            _issuesByProject.Remove(projectKey);
            GetIssueListByProjectKey(projectKey);
        }

        public bool AddSingleIssueByProjectKey(string projectKey, JiraIssue issue, bool forceProjectAddition = false)
        {
            List<JiraIssue> issues;
            if (!_issuesByProject.TryGetValue(projectKey, out issues))
            {
                if (!forceProjectAddition)
                {
                    // Without forcing, an unloaded project gets no list. A forced empty list then
                    // counts as the project's cached list, so later reads return only the added
                    // issues and do not fetch.
                    return false;
                }
                issues = _issuesByProject[projectKey] = new List<JiraIssue>();
            }
            // There is no duplicate check, so adding the same issue twice keeps both.
            issues.Add(issue);
            return true;
        }

        public JiraIssue GetSingleJiraIssueByIssueKey(string projectKey, string IssueKey, IProgressUpdater updater = null, bool includeRequirementPath = false, bool includeAllIssues = false)
        {
            // With the default flags false, false, a list fetched here is not cached, so each
            // lookup in an unloaded project goes to the server again. The key match ignores case,
            // so "tp-12" finds "TP-12".
            return GetIssueListByProjectKey(projectKey, updater, includeRequirementPath, includeAllIssues)
                .FirstOrDefault(i => string.Equals(i.GetKey(), IssueKey, StringComparison.OrdinalIgnoreCase));
        }

        public void ResetStoredFolderNamesForKeys()
        {
            _folderNamesByKey.Clear();
        }

        public string GetFolderNameFromKey(string issueKey)
        {
            string folderName;
            // A key with no folder gives null, and so does a key noted with a null folder;
            // CheckIfKeyIsInDictionary tells these apart.
            return _folderNamesByKey.TryGetValue(issueKey, out folderName) ? folderName : null;
        }

        public void SetFolderNameForKey(string issueKey, string folderName)
        {
            _folderNamesByKey[issueKey] = folderName;
        }

        public bool CheckIfKeyIsInDictionary(string issueKey)
        {
            return _folderNamesByKey.ContainsKey(issueKey);
        }
    }
}
