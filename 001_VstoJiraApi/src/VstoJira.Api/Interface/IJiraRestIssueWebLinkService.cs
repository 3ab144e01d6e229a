/*
 * Declares asynchronous read, add, update and delete operations for remote web links on Jira
 * issues.
 */
using dotNETApiForJiraLib.Jira.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestIssueWebLinkService
    {
        /// <summary>
        /// The batch form takes many issue keys and reports progress, while the form below takes
        /// one issue id or key.
        /// </summary>
        Task<Dictionary<string, RemoteLink>> GetWebLinksListAsync(IProgressUpdater progressUpdater, List<string> issueKeys);

        Task<Dictionary<string, RemoteLink>> GetIssueWebLinks(string issueIdOrKey);

        Task DeleteIssueWebLinkAsync(string issueIdOrKey, string remotelinkId, bool isConfluenceLinks);

        Task UpdateIssueWebLinkAsync(string issueIdOrKey, IssueWebLink issueWebLink, bool isConfluenceLinks);

        Task AddIssueWebLinkAsync(string issueIdOrKey, IssueWebLink issueWebLinks, bool isConfluenceLinks);
    }
}
