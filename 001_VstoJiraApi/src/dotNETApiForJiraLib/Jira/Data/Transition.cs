/*
 * A transition of an issue: id, name, the status it leads to, and its meta fields; To is created
 * with the object and has no setter, so it is never null.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class Transition
    {
        private readonly List<TransitionMetaField> _fields = new List<TransitionMetaField>();

        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public TransitionTo To { get; } = new TransitionTo();

        public IEnumerable<TransitionMetaField> Fields
        {
            get { return _fields; }
        }

        internal void Add(TransitionMetaField field)
        {
            _fields.Add(field);
        }
    }
}
