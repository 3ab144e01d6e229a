/*
 * Declares synchronous calls that manage folders and issue placement in a project's R4J tree, plus
 * a version query.
 */
using R4JCloudLibrary.OpenAPITools.Model;
using System.Collections.Generic;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.Interface
{
    public interface IR4JServerApiv2CallsService
    {
        List<long> SearchForFolderId(bool isCreation, string parentName, string projectKey, List<string> localRequirementPath);

        long CreateFolder(string projectKey, string newFolderName, long parentFolderId);

        /// <summary>
        /// Add-or-update and removal report failures as a RestApiErrorMessage and take a
        /// modification type nested in JiraRestProjectPosterService.
        /// </summary>
        RestApiErrorMessage AddOrUpdateIssueInR4JTree(string projectKey, string keyOfissueToAddOrUpdate, string keyOfTargetParentIssue, bool issueAlreadyInTree, JiraRestProjectPosterService.TypeOfR4JModification typeOfR4JModification);
        RestApiErrorMessage RemoveFromR4J(string projectKey, string keyOfissueToAddOrUpdate, string keyOfTargetParentIssue, JiraRestProjectPosterService.TypeOfR4JModification typeOfR4JModification);
        string GetVersion();
    }
}
