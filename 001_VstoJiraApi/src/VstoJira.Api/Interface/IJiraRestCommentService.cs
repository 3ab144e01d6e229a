/*
 * Declares an asynchronous lookup of comments for a list of Jira issues, with progress reporting
 * and a cap on comments.
 */
using dotNETApiForJiraLib.Jira.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestCommentService
    {
        Task<Dictionary<string, CommentsResult>> GetCommentIssueDictionaryAsync(IProgressUpdater updater, List<JiraIssue> issues, int maxComments);
    }
}
