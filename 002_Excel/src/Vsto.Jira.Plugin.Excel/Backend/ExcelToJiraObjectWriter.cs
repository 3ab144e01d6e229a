/*
 * Turns a worksheet into a Jira export configuration. ExcelContentToData copies the used range
 * into an object array whose non-null cells are all strings. ExcelToJiraObjectWriter keeps that
 * array in _arrayValues, validates it, reads its first row as headers and hands the whole matrix
 * to JiraIssueFieldsHelper to build issues. The constructor loads the field definitions that
 * header mapping and issue building rely on. Write must fill _arrayValues before any later step,
 * and each step wraps that same array in a new Matrix2D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Services;

namespace Vsto.Jira.Plugin.Excel.Backend
{
    using Excel = Microsoft.Office.Interop.Excel;

    internal static class ExcelContentToData
    {
        /// <summary>
        /// Reads the used range of the given worksheet into a two-dimensional
        /// array of object values. The columns end at the first empty header cell.
        /// </summary>
        /// <param name="worksheet">Worksheet from which the content should be
        /// read</param>
        public static object[,] ReadUsedRangeToData(Excel.Worksheet worksheet)
        {
            Excel.Range range = worksheet.UsedRange;
            int colStart = range.Column;
            int rowStart = range.Row;
            int rowCount = range.Rows.Count;
            int rowEnd = rowStart + rowCount;
            int colCount = range.Columns.Count;
            // Indices into range are relative to the used range, so i = 1 is its first column, not
            // column A. Example: for a used range of B3:F6 with D3 empty, the loop stops at i = 3,
            // so colCount = 2 and only columns B and C are read.
            for (var i = 1; i <= range.Columns.Count; i++)
            {
                if (string.IsNullOrEmpty(Convert.ToString(range[1, i].Value2)))
                {
                    colCount = i - 1;
                    break;
                }
            }
            int colEnd = colStart + colCount;
            // These offsets equal rowCount and colCount. An empty first header cell gives zero
            // columns, so the array has rows but no cells.
            int rowCountOffset = rowEnd - rowStart;
            int colCountOffset = colEnd - colStart;
            object[,] values;
            if (rowCountOffset == 0 && colCountOffset == 0)
            {
                values = new object[rowCountOffset, colCountOffset];
            }
            else
            {
                values = new object[rowCountOffset, colCountOffset];

                for (int row = 0; row < rowCountOffset; row++)
                {
                    for (int col = 0; col < colCountOffset; col++)
                    {
                        Excel.Range cell = range[row + 1, col + 1];
                        object value = cell.Value;
                        // if cell has numberformat "Text"
                        if(cell.NumberFormat=="@"){
                            value = Convert.ToString(value);
                        }
                        // Every non-null value leaves as a string. Spaces are trimmed from both
                        // ends, then carriage returns are removed, so " a\r\nb " becomes "a\nb".
                        // Numbers and dates arrive as their ToString text.
                        values[row, col] = value == null
                            ? null
                            : value.ToString().Trim(' ').Replace("\r", "");
                    }
                }

            }
            return values;
        }
    }

    public class ExcelToJiraObjectWriter
    {
        protected readonly JiraIssueFieldsHelper _fieldsHelper;
        /// <summary>
        /// Set by PopulateArrayValues and read by Write afterwards, so it holds the last worksheet
        /// this instance read.
        /// </summary>
        private object[,] _arrayValues;

        protected ILog LogService { get; set; }
        protected IConfigurationHelper ConfigurationService { get; set; }
        public ExcelToJiraObjectWriter(ILog logService, IConfigurationHelper configurationService)
        {
            Validation.ValidateServices(logService, configurationService);
            LogService = logService;
            ConfigurationService = configurationService;
            _fieldsHelper = VstoJiraApiIoC.Container.GetInstance<JiraIssueFieldsHelper>();

            // The default definition count depends on whether the connection is cloud. When the
            // helper holds exactly that many definitions, custom fields are treated as not yet
            // loaded. They are then fetched, blocking on Result until the task ends, and replace
            // the helper's list.
            var definitions = new JiraIssueFieldDefinitions(ConfigurationService.GetIsCloudConnection());
            //load customfield definitions if only the default definitions are present
            if (_fieldsHelper._fieldDefinitions.Count == definitions.Count)
            {
                ICustomFieldHelper CFieldHelper = VstoJiraApiIoC.Container.GetInstance<ICustomFieldHelper>();
                _fieldsHelper._fieldDefinitions = CFieldHelper.GetCustomFieldsAsync().Result;
            }
        }

        public JiraIOResult<JiraExportConfiguration> Write(Excel.Worksheet worksheet, IProgressUpdater updater)
        {
            try
            {
                var result = new JiraIOResult<JiraExportConfiguration>
                {
                    Data = new JiraExportConfiguration(),
                    Status = default(JiraIOStatus)
                };
                ReadDataFromExcel(worksheet, result);
                var values = new Matrix2D<object>(_arrayValues);
                // The column scan stopped before the first empty header, so each header here came
                // from a non-empty cell.
                var row = values.GetRow(0);
                List<string> headerList = row.Select(i => i.ToString()).ToList();
                bool splitRequirementPath = headerList.Any(m => JiraIssueFieldValidationService.CheckIfFieldIsPartOfSplitRequirementPath(m));
                // Split requirement path headers are updated on the helper before header
                // validation and field mapping use them.
                if (headerList.Contains("(not selectable required path)") || splitRequirementPath)
                {
                    _fieldsHelper.UpdateSplitReqPathHeaders(headerList);
                }
                if (Validation.ValidateHeader(new Matrix2D<object>(_arrayValues), result))
                {
                    Matrix2D<object> matrix2D = new Matrix2D<object>(_arrayValues);
                    result.Data.Fields = _fieldsHelper.GetFieldHeaders(matrix2D);
                    var requiredHeadersValid = Validation.ValidateRequiredExportHeader(result.Data.Fields, result);
                    if (requiredHeadersValid)
                    {
                        var arrayToIssueResult = GetIssues(new Matrix2D<object>(_arrayValues));
                        // A Cancelled status is kept; any other status becomes Completed.
                        if (result.Status != JiraIOStatus.Cancelled)
                        {
                            result.Status = JiraIOStatus.Completed;
                        }
                        // Only entries in Success become exported issues.
                        result.Data.Issues = arrayToIssueResult.Success.Select(o => o.Data).ToList();
                        LogService.Info($"{result.Data.Issues.Count} issues read from Excel");
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                LogService.Error($"Write failed: {e.Message}", e);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        private void ReadDataFromExcel(Excel.Worksheet worksheet, JiraIOResult<JiraExportConfiguration> result)
        {
            PopulateArrayValues(worksheet, result);
        }

        private void PopulateArrayValues(Excel.Worksheet worksheet, JiraIOResult<JiraExportConfiguration> result)
        {
            this._arrayValues = ExcelContentToData.ReadUsedRangeToData(worksheet);
            Validation.ValidateArrayValues(result, new Matrix2D<object>(_arrayValues));
        }

        protected ArrayToJiraIssueResult GetIssues(Matrix2D<object> arrayValues)
        {
            ArrayToJiraIssueResult arrayToIssueResult = null;
            try
            {
                // The whole matrix, header row included, is converted with the helper's current
                // field definitions. A failure is logged here and rethrown, so Write logs it
                // again.
                arrayToIssueResult = _fieldsHelper.ArrayToJiraIssues(arrayValues);
            }
            catch (Exception e)
            {
                LogService.Error($"GetIssues failed: {e.Message}", e);
                throw;
            }
            return arrayToIssueResult;
        }
    }
}
