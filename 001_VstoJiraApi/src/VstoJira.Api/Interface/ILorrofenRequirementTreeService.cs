/*
 * Declares reading a project's requirement folder tree and the folder paths of its issues. It adds
 * synchronous helpers that build RequirementFolder objects from XML nodes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface ILorrofenRequirementTreeService
    {
        Task<RequirementFolder> GetTreeAsync(string projectKey);

        Task<Dictionary<string, RequirementPathIssueInfo>> GetFolderPathsAsync(string projectKey, string ProjectName);

        Task<Tuple<Dictionary<string, RequirementPathIssueInfo>, List<RequirementFolder>>> GetFoldersAndIssuesPathsAsync(string projectKey, string projectName);

        Task<Dictionary<string, List<string>>> GetRequirementPathByJql(Dictionary<string, string> projectDictionary, List<JiraIssue> issues, IProgressUpdater updater, string userJql);

        /// <summary>
        /// Fills a folder the caller already holds from an XML root, while FolderByXml returns a
        /// folder built from a single node.
        /// </summary>
        void FillFoldersByXml(XmlNode root, RequirementFolder folder);

        RequirementFolder FolderByXml(XmlNode node);
    }
}
