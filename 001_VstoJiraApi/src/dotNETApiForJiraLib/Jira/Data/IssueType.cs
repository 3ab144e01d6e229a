/*
 * An issue type of a project with the create meta data fields that apply to it; the list starts
 * empty and only the library appends to it, keeping order.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class IssueType
    {
        private readonly List<MetaField> _fields = new List<MetaField>();

        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public bool SubTask { get; internal set; }

        /// <summary>The fields of the create meta data of this issue type.</summary>
        public IEnumerable<MetaField> Fields
        {
            get { return _fields; }
        }

        internal void Add(MetaField field)
        {
            _fields.Add(field);
        }
    }
}
