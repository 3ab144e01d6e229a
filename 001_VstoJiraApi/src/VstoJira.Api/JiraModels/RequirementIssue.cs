/*
 * Links a requirement entry id to an issue id and key, with child entries in a list that starts
 * empty.
 */
using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    public class RequirementIssue
    {
        public RequirementIssue()
        {
            ChildList = new List<ChildRequirementIssue>();
        }
        public int Id { get; set; }
        public int IssueId { get; set; }
        public string IssueKey { get; set; }
        public List<ChildRequirementIssue> ChildList { get; set; }
    }
}
