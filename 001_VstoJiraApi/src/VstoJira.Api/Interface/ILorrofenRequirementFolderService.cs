/*
 * Declares asynchronous requirement-folder operations within a project: adding, moving and
 * removing issues, moving folders, and listing created folders.
 */
using static dotNETApiForJiraLib.Jira.Client;
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface ILorrofenRequirementFolderService
    {
        Task AddIssueAsync(string prjKey, RequirementFolder dest, string issueKey);

        Task MoveIssueAsync(string prjKey, RequirementFolder source, RequirementFolder dest, string issueKey);

        Task MoveFolderAsync(string prjKey, string folderName, RequirementFolder destinationFolder);

        Task RemoveIssueAsync(string prjKey, RequirementFolder source, string issueKey);

        /// <summary>
        /// The Method argument comes from the statically imported Client type, and childIssueKey
        /// defaults to an empty string when a caller omits it.
        /// </summary>
        Task ChildRequirementAsync(Method method, string prjKey, string parentIssueKey, string childIssueKey = "");

        Task<List<RequirementFolder>> GetCreatedFolders(string projectKey);
    }
}
