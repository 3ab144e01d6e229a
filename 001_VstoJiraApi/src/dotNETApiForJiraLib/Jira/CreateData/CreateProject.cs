using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateProject
    {
        public string Description { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string ProjectTypeKey { get; set; }
        public string AssigneeType { get; set; }
        public User Lead { get; set; }

        /// <summary>Completes the server's answer to a create (which holds only id and key) with the values sent.</summary>
        internal Project ProcessResponse(Project created)
        {
            // Null-coalescing keeps any value the server did return; only a missing name,
            // description or lead is filled from the request.
            created.Name = created.Name ?? Name;
            created.Description = created.Description ?? Description;
            created.Lead = created.Lead ?? Lead;
            return created;
        }
    }
}
