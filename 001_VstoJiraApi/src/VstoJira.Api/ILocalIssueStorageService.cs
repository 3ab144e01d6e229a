using System.Collections.Generic;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api
{
    /// <summary>
    /// Local cache of Jira issues per project key, plus a store of folder names per issue key.
    /// </summary>
    public interface ILocalIssueStorageService
    {
        void EmptyLocalStorage();

        /// <summary>
        /// Binds a whole issue list to one project key.
        /// </summary>
        void AssignIssueListToProjectKey(string projectKey, List<JiraIssue> issues);

        /// <summary>
        /// Both flags default to true, so callers that omit them get requirement paths and all
        /// issues included.
        /// </summary>
        List<JiraIssue> GetIssueListByProjectKey(string projectKey, IProgressUpdater updater,
            bool includeRequirementPath = true, bool includeAllIssues = true);

        /// <summary>
        /// Overload with no progress updater and no inclusion flags.
        /// </summary>
        List<JiraIssue> GetIssueListByProjectKey(string projectKey);

        /// <summary>
        ///     Gets list of all issues
        /// </summary>
        /// <returns>empty list if nothing is found</returns>
        List<JiraIssue> GetListOfAllIssues();

        /// <summary>
        /// Reloads one project's issues from the server into local storage.
        /// </summary>
        void UpdateIssuesFromServer(string projectKey);

        /// <summary>
        ///     Used to add a Jira Issue to the local storage manually
        /// </summary>
        /// <param name="projectKey"></param>
        /// <param name="issue"></param>
        /// <param name="forceProjectAddition">
        ///     Used to force the storage service to add a project if it can't
        ///     find one
        /// </param>
        /// <returns>Bool True if the project can be found or created to add, false otherwise</returns>
        bool AddSingleIssueByProjectKey(string projectKey, JiraIssue issue, bool forceProjectAddition = false);

        /// <summary>
        ///     Used to get a specific issue by it's issue key, this will only search in local jira issues and custom
        ///     fields
        /// </summary>
        /// <param name="projectKey">The project where the issue is located</param>
        /// <param name="IssueKey">The issue key to get</param>
        /// <param name="updater">An progress interface for the UI to know the state of the async processes</param>
        /// <param name="includeRequirementPath"></param>
        /// <param name="includeAllIssues"></param>
        /// <returns>The Jira Issue in question, could be null if local storage has no key</returns>
        JiraIssue GetSingleJiraIssueByIssueKey(string projectKey, string IssueKey, IProgressUpdater updater,
            bool includeRequirementPath,
            bool includeAllIssues);

        /// <summary>
        /// The folder name store is separate from the issue lists, so this leaves cached issues in
        /// place.
        /// </summary>
        void ResetStoredFolderNamesForKeys();

        string GetFolderNameFromKey(string issueKey);

        void SetFolderNameForKey(string issueKey, string folderName);

        bool CheckIfKeyIsInDictionary(string issueKey);
    }
}
