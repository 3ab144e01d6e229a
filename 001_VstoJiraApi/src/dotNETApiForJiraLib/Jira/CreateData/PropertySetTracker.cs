using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    /// <summary>Remembers which properties were set, so that only those are sent.</summary>
    public abstract class PropertySetTracker
    {
        private readonly HashSet<string> _setProperties = new HashSet<string>();

        public bool IsPropertySet(string name)
        {
            return _setProperties.Contains(name);
        }

        protected void MarkPropertyAsSet(string name)
        {
            _setProperties.Add(name);
        }
    }
}
