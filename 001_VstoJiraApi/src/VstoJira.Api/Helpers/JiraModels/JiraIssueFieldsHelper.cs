/*
 * Maps sheet data to JiraIssue objects and back through a shared list of field definitions,
 * matched against header cells by exact, case-sensitive FieldName. ArrayToJiraIssues walks each
 * data row, rewrites Issue Links row references into keys, parses every cell with its definition's
 * DataFormatter, and stores the result at FieldPath. It collects failures with their cell
 * addresses. GetFieldsValues goes the other way, filling an object grid from FieldPath values and
 * dropping columns that fail. UpdateSplitReqPathHeaders adds to the shared list, so "Level"
 * columns are only read or written after it has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using log4net;
using VstoJira.Api.Exceptions;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Helpers.Validators;

namespace VstoJira.Api.Helpers.JiraModels
{
    public class JiraIssueFieldsHelper
    {
        /// <summary>
        /// This field is public and mutable. UpdateSplitReqPathHeaders appends to it, and every
        /// lookup here takes the first definition whose FieldName equals the name.
        /// </summary>
        public JiraIssueFieldDefinitions _fieldDefinitions;

        private readonly ILog _logService;
        private readonly ILanguageHelper _ResourceManagerService;
        private readonly IMessageBoxHelper _MessageBoxService;
        protected IMessageBoxHelper MessageBoxService => _MessageBoxService;


        /// <summary>
        /// All four services are required; a null one throws ArgumentNullException before any field
        /// is set.
        /// </summary>
        public JiraIssueFieldsHelper(IMessageBoxHelper messageBoxService, ILanguageHelper resourceManagerService, ILog logService, JiraIssueFieldDefinitions fieldDefinitions)
        {
            if (messageBoxService == null)
                throw new ArgumentNullException("messageBoxService");
            if (resourceManagerService == null)
                throw new ArgumentNullException("resourceManagerService");
            if (logService == null)
                throw new ArgumentNullException("logService");
            if (fieldDefinitions == null)
                throw new ArgumentNullException("fieldDefinitions");

            _MessageBoxService = messageBoxService;
            _ResourceManagerService = resourceManagerService;
            _logService = logService;
            _fieldDefinitions = fieldDefinitions;
        }

        /// <summary>
        /// Replaces the row numbers in the IssueLinks values by the 'Issue Key' of the referenced row.
        /// Entries without a numeric row reference are left unchanged.
        /// </summary>
        /// <param name="OriginalIssueLinkValue">Issue link value to be checked</param>   
        /// <param name="values">The sheet's range values</param>
        /// <param name="IssueKeyColumnNumber">The column holding the issue key</param>
        /// <returns>The updated issue link value</returns>
        private string UpdateIssueLinkByRowNumberValues(object OriginalIssueLinkValue, Matrix2D<object> values, int IssueKeyColumnNumber)
        {
           
            // Only "\n" splits lines. A trailing "\r" stays on an entry but is removed by the Trim
            // on its number.
            var hyperLinkValue = Convert.ToString(OriginalIssueLinkValue).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < hyperLinkValue.Length; i++)
            {
                var item = hyperLinkValue[i];
                var replaceValue = item.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (replaceValue.Length == 2)
                {
                    var rowNumber = replaceValue[1].Trim();
                    int row;

                    // Example: "blocks:3" with a key column of 2 reads Matrix[2, 2], the third
                    // matrix row, so with "ABC-7" there the entry becomes "blocks:ABC-7". Row
                    // numbers are 1-based and checked against the matrix height, so "blocks:0" is
                    // left as it is.
                    if (int.TryParse(rowNumber, out row) && row >= 1 && row <= values.Matrix.GetLength(0))
                    {
                        var columnValue = values.Matrix[row - 1, IssueKeyColumnNumber];
                        hyperLinkValue[i] = replaceValue[0] + ":" + Convert.ToString(columnValue);
                        // The value is rebuilt only after a substitution. Text with no row
                        // reference comes back exactly as given, blank lines included, while a
                        // null cell comes back as an empty string.
                        OriginalIssueLinkValue = string.Join("\n", hyperLinkValue);
                    }
                }
            }


           
            return Convert.ToString(OriginalIssueLinkValue);
        }

        public ArrayToJiraIssueResult ArrayToJiraIssues(Matrix2D<object> values)
        {
            var results = new ArrayToJiraIssueResult();
            int maxRow = values.GetUpperBoundX();
            int maxColumn = values.GetUpperBoundY();
            var lowColumnBound = values.GetLowerBoundX();
            var lowRowBound = values.GetLowerBoundY();

            // This stays 0 when no header in matrix row 0 equals "Key", so row references then
            // read the first column.
            var IssueKeyColumnNumber = 0;

            for (int i = 0; i <= maxColumn; i++)
            {
                if (Equals(values.Matrix[0, i], "Key"))
                {
                    IssueKeyColumnNumber = i;
                    break;
                }
            }


            // The index from GetLowerBoundX serves as the header row: it is skipped as data and is
            // where column names are read. GetLowerBoundY gives the first column.
            for (var row = lowColumnBound; row <= maxRow; row++)
            {
                if (row > lowColumnBound)
                {
                    var item = new JiraIOResult<JiraIssue>
                    {
                        Data = new JiraIssue(),
                        Status = JiraIOStatus.Completed
                    };
                    // Records the source row index on the issue, so later results can point back
                    // to the sheet row.
                    item.Data.SetValue("__xls__row__", row);
                    bool isValidItem = false;

                    for (int column = lowRowBound; column <= maxColumn; column++)
                    {
                        string columnName = Convert.ToString(values.Matrix[lowColumnBound, column]);
                        var columnValue = values.Matrix[row , column];

                        
                        // The header is matched with Contains, so any header containing "Issue
                        // Links" gets its row references replaced before parsing.
                        columnValue = IssueLinksColumnValue(values, columnName, columnValue, IssueKeyColumnNumber);

                        // Status is never reset to Completed, so the value returned for the last
                        // column still reflects an error in any earlier column. Empty rows return
                        // false and are left out of both lists.
                        isValidItem = CheckIssue(values, row, column, columnName, columnValue, item, results);
                    }

                    if (isValidItem)
                        results.Success.Add(item);
                }
            }


            return results;
        }

        private object IssueLinksColumnValue(Matrix2D<object> values, string columnName, object columnValue, int IssueKeyColumnNumber)
        {
            if (columnName.Contains("Issue Links"))
            {
                columnValue= UpdateIssueLinkByRowNumberValues(columnValue,values,IssueKeyColumnNumber);
            }

            return columnValue;
        }

        private bool CheckIssue(Matrix2D<object> values, int row, int column, string columnName, object columnValue, JiraIOResult<JiraIssue> item, ArrayToJiraIssueResult results)
        {
            bool valid = false;
            if (!RowIsEmpty(values, row))
            {
                // Columns whose header matches no definition are skipped without error.
                var fieldDefinition = _fieldDefinitions.FirstOrDefault(o => o.FieldName == columnName);


                if (fieldDefinition != null)
                {
                    try
                    {
                        // The cell is turned into text first, so a numeric cell reaches the
                        // formatter in its string form. A failure marks the whole issue as Error
                        // and adds one Failed entry per bad cell, each sharing the same Data
                        // object.
                        object value = fieldDefinition.DataFormatter.ConvertFromString(Convert.ToString(columnValue));
                        item.Data.SetValue(fieldDefinition.FieldPath, value);
                    }
                    catch (Exception ex)
                    {
                        item.Status = JiraIOStatus.Error;
                        string message = string.Format("The content of cell {0} is invalid. {1}", MessageBoxService.GetCellAddress(row, column), ex.Message);
                        results.Failed.Add(new JiraIOResult<JiraIssue>
                        {
                            Data = item.Data,
                            Message = message,
                            Status = JiraIOStatus.Error
                        });
                        _logService.Error("ArrayToJiraIssues failed", ex);
                    }
                }
                valid = item.Status != JiraIOStatus.Error;
            }

            return valid;
        }

        /// <summary>
        /// Empty header cells are skipped, so list positions can differ from matrix columns when
        /// the header has gaps.
        /// </summary>
        public List<string> GetFieldHeaders(Matrix2D<object> rawData)
        {
            var result = new List<string>();
            int headerRow = rawData.GetLowerBoundX();
            int minColumn = rawData.GetLowerBoundY();
            int maxColumn = rawData.GetUpperBoundY();
            for (int c = minColumn; c <= maxColumn; c++)
            {
                string fieldName = Convert.ToString(rawData.Matrix[headerRow, c]);
                if (!string.IsNullOrEmpty(fieldName))
                    result.Add(fieldName);
            }

            return result;
        }

        public delegate void Pulse();


        /// <summary>
        /// Gets the fields values.
        /// </summary>
        /// <param name="fieldNames">The field names.</param>
        /// <param name="issues">The issues.</param>
        /// <param name="fnPulse">Callback invoked to report progress.</param>
        /// <param name="includeHeader">if set to <c>true</c> [include header].</param>
        /// <returns>The field values, one row per issue.</returns>
        public object[,] GetFieldsValues(List<string> fieldNames, List<JiraIssue> issues, Pulse fnPulse, bool includeHeader = true)
        {
            // With the header, row 0 holds the field names and issue r goes to row r + 1.
            int rowOffSet = 0;
            if (includeHeader)
                rowOffSet = 1;

            var result = new object[issues.Count + rowOffSet, fieldNames.Count];

            if (includeHeader)
            {
                for (int c = 0; c < fieldNames.Count; c++)
                    result[0, c] = fieldNames[c];
            }

            var invalidColumns = new Dictionary<int, string>();

            for (int r = 0; r < issues.Count; r++)
            {
                // Columns with no definition keep null in every data row.
                FieldDefinitionsValueRowColumn(fieldNames, issues, fnPulse, invalidColumns, r, result, rowOffSet);

            }

            result = ColumnsResult(fieldNames, issues, fnPulse, invalidColumns, rowOffSet, result);
            return result;
        }


        private void FieldDefinitionsValueRowColumn(List<string> fieldNames, List<JiraIssue> issues, Pulse fnPulse, Dictionary<int, string> invalidColumns, int row, object[,] result, int rowOffSet)
        {
            if (fnPulse != null)
                fnPulse();

            for (int column = 0; column < fieldNames.Count; column++)
            {
                if (!invalidColumns.ContainsKey(column))
                {
                    var fieldDefinition = _fieldDefinitions.FirstOrDefault(o => o.FieldName == fieldNames[column]);

                    if (fieldDefinition != null)
                    {
                        try
                        {
                            // Only SprintFormatter columns are converted to text here; every other
                            // column receives the raw value found at FieldPath.
                            if (fieldDefinition.DataFormatter is SprintFormatter)
                            {
                                var value = issues[row].GetValue(fieldDefinition.FieldPath);
                                result[row + rowOffSet, column] = fieldDefinition.DataFormatter.ConvertToString(value);
                            }
                            else
                            {
                                var value = issues[row].GetValue(fieldDefinition.FieldPath);
                                result[row + rowOffSet, column] = value;
                            }
                        }
                        catch
                        {
                            // A column that throws once is recorded and skipped for all later
                            // rows. Rows already filled keep their values until ColumnsResult
                            // removes the column.
                            _logService.ErrorFormat("Invalid field definition for {0}. This custom field is probably unsupported.", fieldDefinition.FieldName);
                            invalidColumns.Add(column, fieldDefinition.FieldName);

                        }
                    }
                }
            }
        }

        private object[,] ColumnsResult(List<string> fieldNames, List<JiraIssue> issues, Pulse fnPulse, Dictionary<int, string> invalidColumns, int rowOffSet, object[,] result)
        {
            if (invalidColumns.Any())
            {
                // Example: with four columns and column 1 invalid, source columns 0, 2 and 3 land
                // in 0, 1 and 2, because adjust counts the invalid columns passed so far. The
                // header row is copied the same way.
                var r = new object[issues.Count + rowOffSet, fieldNames.Count - invalidColumns.Count];

                for (int row = 0; row < result.GetLength(0); row++)
                {
                    var adjust = 0;
                    for (int column = 0; column < result.GetLength(1); column++)
                    {
                        // Progress is reported once per copied cell here, on top of once per issue
                        // during filling.
                        if (fnPulse != null)
                            fnPulse();

                        if (invalidColumns.ContainsKey(column))
                        {
                            adjust++;
                        }
                        else
                        {
                            r[row, column - adjust] = result[row, column];
                        }
                    }
                }

                result = r;

                // A temporary TopMost form owns the warning so it appears in front. The
                // unsupported column names are listed comma-separated in the localized message.
                var form = new Form {TopMost = true};

                MessageBox.Show(form, string.Format(_ResourceManagerService.GetString("Unsupported_Fields_Found"), Environment.NewLine, string.Join(", ", invalidColumns.Values)),
                    _ResourceManagerService.GetString("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                form.Dispose();

            }

            return result;

        }

        /// <summary>
        /// Adds a warning for each header cell with no matching definition, including empty cells,
        /// which compare as an empty string. It never sets an error, and a fully matched header
        /// leaves Status as created.
        /// </summary>
        public ValidationResult ValidateHeader(Matrix2D<object> rawData)
        {
            var result = new ValidationResult();
            int headerRow = rawData.GetLowerBoundX();
            int minColumn = rawData.GetLowerBoundY();
            int maxColumn = rawData.GetUpperBoundY();

            for (int c = minColumn; c <= maxColumn; c++)
            {
                string val = Convert.ToString(rawData.Matrix[headerRow, c]);


                var fieldDefinition = _fieldDefinitions.FirstOrDefault(o => o.FieldName == val);
                if (fieldDefinition == null)
                {
                    result.Status = Validationstatus.Warning;
                    result.Messages.Add(string.Format("Warning '{0}' does not exist in field definition", val));
                }
            }

            return result;
        }

        /// <summary>
        /// Makes the level columns of a split requirement path ("Level1", "Level2", ...) known as fields.
        /// </summary>
        public void UpdateSplitReqPathHeaders(List<string> headers)
        {
            // Where is evaluated lazily while definitions are added, so a repeated "Level" header
            // is added only once. The new definitions have IncludeInRequest set to false.
            foreach (var header in headers.Where(h => h.StartsWith("Level") && _fieldDefinitions.All(o => o.FieldName != h)))
            {
                _fieldDefinitions.Add(new JiraIssueFieldDefinition
                {
                    FieldType = FieldType.RequirementPath,
                    IncludeInRequest = false,
                    FieldName = header,
                    FieldPath = header,
                    DataFormatter = new StringDataFormatter()
                });
            }
        }

        /// <summary>The field path of the field with this name, or null.</summary>
        public string GetFieldKey(string fieldName)
        {
            return _fieldDefinitions.FirstOrDefault(o => o.FieldName == fieldName)?.FieldPath;
        }

        /// <summary>
        /// A row counts as empty when every cell converts to null or an empty string; a
        /// whitespace-only cell makes it non-empty.
        /// </summary>
        private bool RowIsEmpty(Matrix2D<object> rawData, int row)
        {
            bool result = true;
            int minColumn = rawData.GetLowerBoundY();

            int maxColumn = rawData.GetUpperBoundY();
            for (int c = minColumn; c <= maxColumn; c++)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(rawData.Matrix[row , c])))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
    }
}
