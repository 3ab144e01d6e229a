using System.Collections.Generic;
using System.Linq;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>
    /// A value made of parts: the items of an array field, or the properties of a JSON object
    /// (then <see cref="FieldValue.Value"/> is its main text: value, name, key or id).
    /// </summary>
    public class FieldComplexValue : FieldValue
    {
        private readonly List<FieldValue> _values = new List<FieldValue>();

        public FieldComplexValue(Field field) : base(field, null)
        {
        }

        public IEnumerable<FieldValue> Values
        {
            get { return _values; }
        }

        internal void Add(FieldValue value)
        {
            _values.Add(value);
        }

        /// <summary>The main text of an object, or the texts of the items one a line.</summary>
        public override string ToString()
        {
            return Value?.ToString() ?? string.Join("\n", _values.Select(v => v.Value?.ToString()));
        }
    }
}
