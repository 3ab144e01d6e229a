/*
 * An issue key with its path string and parent folder; ChildPathList nests more entries of the
 * same type, forming a tree.
 */
using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    public class RequirementPathIssueInfo
    {
        public RequirementPathIssueInfo()
        {
            ChildPathList = new List<RequirementPathIssueInfo>();
        }
        public string issueKey { get; set; }
        public string path { get; set; }
        public RequirementFolder parentFolder { get; set; }
        public List<RequirementPathIssueInfo> ChildPathList { get; set; }
    }
}
