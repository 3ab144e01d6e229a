using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>A field of the create or edit meta data: whether it is required and the values it allows.</summary>
    public class MetaField
    {
        private readonly List<object> _allowedValues = new List<object>();

        internal MetaField(Field field)
        {
            Field = field;
        }

        public Field Field { get; private set; }
        public bool Required { get; internal set; }

        public IEnumerable<object> AllowedValues
        {
            get { return _allowedValues; }
        }

        internal void AddAllowed(object value)
        {
            _allowedValues.Add(value);
        }
    }
}
