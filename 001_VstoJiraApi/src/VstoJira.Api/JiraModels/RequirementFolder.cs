/*
 * A node in a folder tree. Child folders and issues live in lists created here with private
 * setters, so they can be filled but never replaced.
 */
using System.Collections.Generic;

namespace VstoJira.Api.JiraModels
{
    public class RequirementFolder
    {
        public RequirementFolder()
        {
            Children = new List<RequirementFolder>();
            Issues = new List<RequirementIssue>();
            ParentId = -1; // default no Parent 
        }
        public int id { get; set; }
        public string name { get; set; }
        public int ParentId { get; set; }
        public List<RequirementFolder> Children { get; private set; }
        public List<RequirementIssue> Issues { get; private set; }
    }

}
