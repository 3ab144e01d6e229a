/*
 * Parameter objects for the Excel code that compares sheet rows with Jira issues and marks the
 * differences with cell comments. Each class bundles the arguments of one step, so the methods
 * that take them keep short signatures: rows with or without a key, one column of a row, and the
 * text parts of a comment. Most members are fixed at construction; the settable ones (comment
 * parts, field definition, original and changed values) are filled in as the work proceeds. The
 * lists passed in are held by reference, so items added through Result land in the caller's own
 * list.
 */
using System.Collections.Generic;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;

namespace Vsto.Jira.Plugin.Excel.Backend.MethodParameterModels
{
    /// <summary>The cell of a difference and the parts of the Excel comment that shows it.</summary>
    public class CommentsDefinitions
    {
        /// <summary>
        /// Only the difference and its cell are required; the comment and all its text parts stay
        /// null until someone assigns them.
        /// </summary>
        public CommentsDefinitions(JiraIssueFieldDifferenceExcelItem item, Microsoft.Office.Interop.Excel.Range rangeSelect)
        {
            Item = item;
            RangeSelect = rangeSelect;
        }

        public JiraIssueFieldDifferenceExcelItem Item { get; }
        public Microsoft.Office.Interop.Excel.Range RangeSelect { get; }
        public Microsoft.Office.Interop.Excel.Comment Comment { get; set; }
        public string Header { get; set; }
        public string HeaderDelimeter { get; set; }
        public string LabelOldValue { get; set; }
        public string OldValue { get; set; }
        public string LabelONewValue { get; set; }
        public string NewValue { get; set; }
        public string LabelDelimeter { get; set; }
    }

    /// <summary>The parts of a difference comment, to find the values to show in bold.</summary>
    public class MakeValuesBoldDefinitions
    {
        /// <summary>
        /// Takes the same seven text parts as CommentsDefinitions but keeps them read-only, so the
        /// bold formatting works on a fixed set of strings.
        /// </summary>
        public MakeValuesBoldDefinitions(string header, string headerDelimeter, string labelOldValue, string oldValue,
            string labelONewValue, string newValue, string labelDelimeter)
        {
            Header = header;
            HeaderDelimeter = headerDelimeter;
            LabelOldValue = labelOldValue;
            OldValue = oldValue;
            LabelONewValue = labelONewValue;
            NewValue = newValue;
            LabelDelimeter = labelDelimeter;
        }

        public string Header { get; }
        public string HeaderDelimeter { get; }
        public string LabelOldValue { get; }
        public string OldValue { get; }
        public string LabelONewValue { get; }
        public string NewValue { get; }
        public string LabelDelimeter { get; }
    }

    /// <summary>A sheet row with a key and its issue in Jira, to compare.</summary>
    public class DifferencesWithKeyDefinitions
    {
        /// <summary>
        /// RepositoryIssues is the issue as Jira holds it and WorksheetIssue the one read from the
        /// sheet; Result is the caller's list, not a copy, so differences added to it are kept.
        /// </summary>
        public DifferencesWithKeyDefinitions(JiraIssue repositoryIssues, List<string> fields, List<JiraIssueFieldDifferenceExcelItem> result,
            List<JiraIssueFieldDefinition> listFieldDefinitions, int row, JiraIssue worksheetIssue)
        {
            RepositoryIssues = repositoryIssues;
            Fields = fields;
            Result = result;
            ListFieldDefinitions = listFieldDefinitions;
            Row = row;
            WorksheetIssue = worksheetIssue;
        }

        public JiraIssue RepositoryIssues { get; }
        public List<string> Fields { get; }
        public List<JiraIssueFieldDifferenceExcelItem> Result { get; }
        public List<JiraIssueFieldDefinition> ListFieldDefinitions { get; }
        public int Row { get; }
        public JiraIssue WorksheetIssue { get; }
    }

    /// <summary>One column of a row whose issue Jira has, with the differences found for the row.</summary>
    public class DiffForOrigIssueNullDefinitions
    {
        /// <summary>
        /// ChangedValue is the one settable member here, so it can be replaced after construction
        /// while the rest describe the row and column being checked.
        /// </summary>
        public DiffForOrigIssueNullDefinitions(object changedValue, int row, JiraIssue worksheetIssue, JiraIssue originalIssue,
            IEnumerable<JiraIssueFieldDifferenceItem> listFieldDifferences, int rowCurrent)
        {
            ChangedValue = changedValue;
            Row = row;
            WorksheetIssue = worksheetIssue;
            OriginalIssue = originalIssue;
            ListFieldDifferences = listFieldDifferences;
            RowCurrent = rowCurrent;
        }

        public object ChangedValue { get; set; }
        public int Row { get; }
        public JiraIssue WorksheetIssue { get; }
        public JiraIssue OriginalIssue { get; }
        public IEnumerable<JiraIssueFieldDifferenceItem> ListFieldDifferences { get; }
        /// <summary>The column (0-based index into the fields).</summary>
        public int RowCurrent { get; }
    }

    /// <summary>One column of a row whose issue Jira does not have: every value counts as changed.</summary>
    public class DiffForOrigIssueDefinitions
    {
        /// <summary>
        /// FieldDefinition, OriginalValue and ChangedValue start null and are set afterwards; with
        /// RowCurrent 2 the column's field is Fields[2], the third entry.
        /// </summary>
        public DiffForOrigIssueDefinitions(List<string> fields, List<JiraIssueFieldDifferenceExcelItem> result,
            List<JiraIssueFieldDefinition> listFieldDefinitions, int row, JiraIssue worksheetIssue, int rowCurrent)
        {
            Fields = fields;
            Result = result;
            ListFieldDefinitions = listFieldDefinitions;
            Row = row;
            WorksheetIssue = worksheetIssue;
            RowCurrent = rowCurrent;
        }

        public List<string> Fields { get; }
        public List<JiraIssueFieldDifferenceExcelItem> Result { get; }
        public List<JiraIssueFieldDefinition> ListFieldDefinitions { get; }
        public int Row { get; }
        public JiraIssue WorksheetIssue { get; }
        /// <summary>The column (0-based index into the fields).</summary>
        public int RowCurrent { get; }
        public JiraIssueFieldDefinition FieldDefinition { get; set; }
        public object OriginalValue { get; set; }
        public object ChangedValue { get; set; }
    }

    /// <summary>A sheet row without a key: every value counts as changed.</summary>
    public class DifferencesWithoutKeyDefinitions
    {
        /// <summary>
        /// Both values stay settable so they can be adjusted after construction; Row and
        /// WorksheetIssue are fixed.
        /// </summary>
        public DifferencesWithoutKeyDefinitions(object originalValue, object changedValue, int row, JiraIssue worksheetIssue)
        {
            OriginalValue = originalValue;
            ChangedValue = changedValue;
            Row = row;
            WorksheetIssue = worksheetIssue;
        }

        public object OriginalValue { get; set; }
        public object ChangedValue { get; set; }
        public int Row { get; }
        public JiraIssue WorksheetIssue { get; }
    }
}
