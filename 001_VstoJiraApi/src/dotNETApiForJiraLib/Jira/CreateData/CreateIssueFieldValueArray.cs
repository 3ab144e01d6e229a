/*
 * Groups several single values of one field for a create or update request; only the library can
 * add them, and they stay in the order added, duplicates included.
 */
using System.Collections.Generic;
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    public class CreateIssueFieldValueArray : CreateIssueFieldValueBase
    {
        private readonly List<CreateIssueFieldValue> _values = new List<CreateIssueFieldValue>();

        internal CreateIssueFieldValueArray(Field field, CreateIssue.WrapMode mode, OperationMode operation)
            : base(field, mode, operation)
        {
        }

        public IEnumerable<CreateIssueFieldValue> Values
        {
            get { return _values; }
        }

        internal void Add(CreateIssueFieldValue value)
        {
            _values.Add(value);
        }
    }
}
