/*
 * Gathers field values for an issue to create or update. Add appends one value for a field on each
 * call. AddArrayElement collects elements of the same field into one array entry, with separate
 * arrays depending on whether the operation is an update.
 */
using System.Collections.Generic;
using System.Linq;
using dotNETApiForJiraLib.Jira.Data;

namespace dotNETApiForJiraLib.Jira.CreateData
{
    /// <summary>The field values of an issue to create or update.</summary>
    public class CreateIssue
    {
        /// <summary>How a value is wrapped in JSON: bare, or as {"id"|"key"|"name"|"value"|"accountId": value}.</summary>
        public enum WrapMode
        {
            None,
            Id,
            Key,
            Name,
            Value,
            AccountId
        }

        private readonly List<CreateIssueFieldValueBase> _values = new List<CreateIssueFieldValueBase>();

        internal IEnumerable<CreateIssueFieldValueBase> Values
        {
            get { return _values; }
        }

        public void Add(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            Add(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Default);
        }

        public void Add(FieldValue fieldValue, WrapMode mode, CreateIssueFieldValueBase.OperationMode op)
        {
            // Every call appends a new entry, even for a field already added.
            _values.Add(new CreateIssueFieldValue(fieldValue, mode, op));
        }

        public void AddArrayElement(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Default);
        }

        public void AddArrayElementByExplicitAdd(FieldValue fieldValue, WrapMode mode = WrapMode.None)
        {
            AddArrayElement(fieldValue, mode, CreateIssueFieldValueBase.OperationMode.Add);
        }

        /// <summary>Adds an element to the field's array; elements of update operations go to the "update" part.</summary>
        public void AddArrayElement(FieldValue fieldValue, WrapMode mode, CreateIssueFieldValueBase.OperationMode op)
        {
            // An array is reused when its Field equals the value's field (by ==) and its IsUpdate
            // matches IsUpdateOperation for op. Two calls for one field with the same op give one
            // array of two elements.
            var array = _values.OfType<CreateIssueFieldValueArray>()
                .FirstOrDefault(a => a.Field == fieldValue.Field && a.IsUpdate == CreateIssueFieldValueBase.IsUpdateOperation(op));
            if (array == null)
            {
                // The first element's mode and op become the array's own; later elements keep
                // their own mode.
                array = new CreateIssueFieldValueArray(fieldValue.Field, mode, op);
                _values.Add(array);
            }
            array.Add(new CreateIssueFieldValue(fieldValue, mode, op));
        }
    }
}
