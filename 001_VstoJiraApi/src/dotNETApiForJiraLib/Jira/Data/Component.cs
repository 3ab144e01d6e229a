/*
 * A project component with its lead, its configured assignee type and the one actually in effect,
 * the matching users, and whether the configured type is valid.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class Component
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public string AssigneeType { get; internal set; }
        public string RealAssigneeType { get; internal set; }
        public bool IsAssigneeTypeValid { get; internal set; }
        public User Assignee { get; internal set; }
        public User Lead { get; internal set; }
        public User RealAssignee { get; internal set; }
    }
}
