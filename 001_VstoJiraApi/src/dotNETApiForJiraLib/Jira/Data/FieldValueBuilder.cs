using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>Builds a JSON object value, e.g. <c>{"value":"p","child":{"value":"c"}}</c>.</summary>
    public class FieldValueBuilder : FieldValue
    {
        public class BuilderValue
        {
            public string Name { get; internal set; }
            /// <summary>A child <see cref="FieldValueBuilder"/> or a plain value.</summary>
            public object Value { get; internal set; }
        }

        private readonly List<BuilderValue> _values = new List<BuilderValue>();

        internal FieldValueBuilder(Field field) : base(field, null)
        {
        }

        public IEnumerable<BuilderValue> Values
        {
            get { return _values; }
        }

        /// <summary>Adds a property with a plain value; returns this builder.</summary>
        public FieldValueBuilder Add(string name, object value)
        {
            _values.Add(new BuilderValue { Name = name, Value = value });
            return this;
        }

        /// <summary>Adds a property holding an object; returns the builder of that object.</summary>
        public FieldValueBuilder Add(string name)
        {
            var child = new FieldValueBuilder(Field);
            _values.Add(new BuilderValue { Name = name, Value = child });
            return child;
        }
    }
}
