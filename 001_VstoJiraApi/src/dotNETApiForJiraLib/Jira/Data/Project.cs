/*
 * A project with its key, name, description and lead, plus its issue types; only the library adds
 * issue types, and they stay in the order added.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class Project
    {
        private readonly List<IssueType> _issueTypes = new List<IssueType>();

        public string Id { get; internal set; }
        public string Key { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public User Lead { get; internal set; }

        public IEnumerable<IssueType> IssueTypes
        {
            get { return _issueTypes; }
        }

        internal void Add(IssueType issueType)
        {
            _issueTypes.Add(issueType);
        }
    }
}
