using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    /// <summary>
    /// if a child entry is not found we create a temporay childs.
    /// Later if we have all requirementFolders we populate a Requirement Issue with this data
    /// </summary>
    public class ChildRequirementIssue
    {
        public ChildRequirementIssue()
        {
            // ChildList starts empty, so children can be appended to a new instance without a null
            // check.
            ChildList = new List<ChildRequirementIssue>();
        }
        public int IssueId { get; set; }
        public string IssueKey { get; set; }
        public List<ChildRequirementIssue> ChildList { get; set; }
    }
}
