/*
 * Records one changed field of a Jira issue: the issue, the field's definition, and the value
 * before and after the change, each also readable as text. A value that is already a string is
 * returned as it is, and any other value, null included, is converted by the field definition's
 * data formatter. The Excel subclass adds the sheet row and column where the change sits. All of
 * these are fixed at construction and cannot be changed afterwards.
 */
using System;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Models
{
    public class JiraIssueFieldDifferenceExcelItem : JiraIssueFieldDifferenceItem
    {
        readonly int _Row;
        readonly int _Column;

        public int Row { get { return _Row; } }
        public int Column { get { return _Column; } }

        public JiraIssueFieldDifferenceExcelItem(JiraIssue issue, JiraIssueFieldDefinition fieldDefinition, object originalValue, object changedValue, int row, int column)
            : base(issue, fieldDefinition, originalValue, changedValue)
        {
            _Row = row;
            _Column = column;
        }
    }

    public class JiraIssueFieldDifferenceItem
    {
        readonly JiraIssue _Issue;
        readonly JiraIssueFieldDefinition _FieldDefinition;
        readonly object _OriginalValue;
        readonly object _ChangedValue;

        public JiraIssue Issue { get { return _Issue; } }
        public JiraIssueFieldDefinition FieldDefinition { get { return _FieldDefinition; } }

        public object OriginalValue { get { return _OriginalValue; } }
        /// <summary>
        /// A null value is not a String, so it goes to the formatter rather than coming back as
        /// null.
        /// </summary>
        public string OriginalTextValue
        {
            get
            {
                if (OriginalValue is String)
                {
                    return (string)OriginalValue;
                }
                return FieldDefinition.DataFormatter.ConvertToString(OriginalValue);
            }
        }

        public object ChangedValue { get { return _ChangedValue; } }
        public string ChangedTextValue
        {
            get
            {
                if (ChangedValue is String)
                {
                    return (string)ChangedValue;
                }
                return FieldDefinition.DataFormatter.ConvertToString(ChangedValue);
            }
        }

        public JiraIssueFieldDifferenceItem(JiraIssue issue, JiraIssueFieldDefinition fieldDefinition, object originalValue, object changedValue)
            : base()
        {
            // Both must be set because the text properties read FieldDefinition.DataFormatter; the
            // two values may be null.
            if (issue == null) { throw new ArgumentNullException("issue"); }
            if (fieldDefinition == null) { throw new ArgumentNullException("fieldDefinition"); }

            _Issue = issue;
            _FieldDefinition = fieldDefinition;
            _OriginalValue = originalValue;
            _ChangedValue = changedValue;
        }
    }
}
