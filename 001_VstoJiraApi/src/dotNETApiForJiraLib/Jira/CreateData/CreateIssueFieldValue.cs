/*
 * Wraps one field value for a create or update request, taking the field from the value itself so
 * the two cannot disagree.
 */
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateIssueFieldValue : CreateIssueFieldValueBase
    {
        internal CreateIssueFieldValue(FieldValue value, CreateIssue.WrapMode mode, OperationMode operation)
            : base(value.Field, mode, operation)
        {
            Value = value;
        }

        public FieldValue Value { get; private set; }
    }
}
