/*
 * An issue as read: id, key and its field values in the order the library added them, with no
 * check against repeated fields.
 */
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    public class Issue
    {
        private readonly List<FieldValue> _values = new List<FieldValue>();

        public string Id { get; internal set; }
        public string Key { get; internal set; }

        public IEnumerable<FieldValue> Values
        {
            get { return _values; }
        }

        internal void AddValue(FieldValue value)
        {
            _values.Add(value);
        }
    }
}
