namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>A field as the server defines it (rest/api/2/field).</summary>
    public class Field
    {
        public string Id { get; internal set; }
        public string DisplayName { get; internal set; }
        public bool Custom { get; internal set; }
        public bool Orderable { get; internal set; }
        public bool Navigable { get; internal set; }
        public bool Searchable { get; internal set; }
        /// <summary>The field holds a list of values.</summary>
        public bool Array { get; internal set; }
        public FieldSchema Schema { get; internal set; }
        /// <summary>A value of the type the field's values have: 0.0, "", DateTime.MinValue or a <see cref="FieldComplex"/>.</summary>
        public object ValuePrototype { get; internal set; } = string.Empty;
        public string ValueTypeByJira { get; internal set; }

        public FieldValue CreateValue(object value)
        {
            return new FieldValue(this, value);
        }

        public FieldValueBuilder CreateValueBuilder()
        {
            return new FieldValueBuilder(this);
        }

        /// <summary>A value that clears the field.</summary>
        public FieldValue RemoveValue()
        {
            return new FieldRemoveValue(this);
        }
    }
}
