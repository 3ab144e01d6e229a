/*
 * A meta field of a transition, adding flags for which operations (add, remove, set) it allows and
 * whether it has a default.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class TransitionMetaField : MetaField
    {
        internal TransitionMetaField(Field field) : base(field)
        {
        }

        public bool CanAdd { get; internal set; }
        public bool CanRemove { get; internal set; }
        public bool CanSet { get; internal set; }
        public bool HasDefaultValue { get; internal set; }
    }
}
