/*
 * Declares the asynchronous contract for reading issues from a Jira server. It covers JQL
 * validation, issue queries by JQL, project keys or issue keys, and edit and create metadata
 * lookups. Each issue query takes an IProgressUpdater for reporting progress.
 */
using dotNETApiForJiraLib.Jira.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestIssueService
    {
        Task<JiraServiceResult> ValidateJqlAsync(string jql, IProgressUpdater updater = null);

        /// <summary>
        /// The trailing flags all default to false, so callers opt in to requirement paths, to all
        /// issues or to querying by the JQL parameter only.
        /// </summary>
        Task<List<JiraIssue>> GetJiraIssuesListAsync(string jql, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false, bool useJqlParameterOnly = false);

        Task<List<JiraIssue>> RefreshIssuesListAsync(string jql, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false);

        Task<List<JiraIssue>> GetAllIssuesByProjectKeyAsync(List<string> projectKeys, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false);

        Task<List<JiraIssue>> GetIssuesByIssueKeyListAsync(List<string> issueKeys, IProgressUpdater updater, bool includeRequirementPath = false);

        Task<IEnumerable<MetaField>> GetEditIssueMeta(string issueKey);

        Task<IEnumerable<Project>> GetCreateIssueProjectMeta(List<string> projectKeys);

        bool CheckIfJiraIsPost8dot4Version(out dotNETApiForJiraLib.Jira.Client client);

        Task<List<IssueTypeField>> GetIssueTypeFieldsMeta(string projectId, string issueTypeId);
    }
}
