namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>A value that clears its field (written as JSON null).</summary>
    public class FieldRemoveValue : FieldValue
    {
        /// <summary>
        /// The value is always null; at top level the transformer writes JSON null for this type.
        /// </summary>
        internal FieldRemoveValue(Field field) : base(field, null)
        {
        }
    }
}
