/*
 * Pairs a field with one value: Field is fixed when the object is created, while Value and
 * PresentInResult can be set only within the library.
 */
namespace dotNETApiForJiraLib.Jira.Data
{
    public class FieldValue
    {
        internal FieldValue(Field field, object value)
        {
            Field = field;
            Value = value;
        }

        public Field Field { get; private set; }
        public object Value { get; internal set; }
        /// <summary>The server's answer held content for the field.</summary>
        public bool PresentInResult { get; internal set; }
    }
}
