/*
 * Compares the rows of a worksheet with the matching issues fetched from Jira and marks each
 * changed cell with a yellow fill, and optionally with a hidden cell comment that shows the old
 * and new value. The public HighlightChanges reads the used range, checks the header row, and
 * parses the rows into issues. It then fetches the repository issues, adds test steps and links to
 * them when those columns are present, builds a list of field differences and highlights each one.
 * RemoveHighlightsAndComments undoes the marking. Comparison comments are found again by searching
 * for the localized compare-result header that SetComments writes first into every comment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Collections;
using System.Threading;
using Vsto.Jira.Plugin.Excel.Backend.MethodParameterModels;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using VstoJira.Api.Services;
using VstoJira.Plugin.Excel.Backend;
using Microsoft.Office.Interop.Excel;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.Extentions;
using Microsoft.Office.Core;
using LogLevel = VstoJira.Api.Helpers.LogLevel;

namespace Vsto.Jira.Plugin.Excel.Backend
{
    using Excel = Microsoft.Office.Interop.Excel;
    using Comment = Microsoft.Office.Interop.Excel.Comment;

    /// <summary>
    /// Inherits _fieldsHelper, ConfigurationService and LogService from ExcelToJiraObjectWriter.
    /// The difference methods depend on _fieldsHelper._fieldDefinitions to map header names to Jira
    /// field paths.
    /// </summary>
    public class ExcelChangedHighlighter : ExcelToJiraObjectWriter
    {
        /// <summary>
        /// Supplies the localized texts for the comment header and labels. The same header text is
        /// the search key in RemoveCommentsResult, so both must come from this one service.
        /// </summary>
        private readonly ILanguageHelper _languageService;
        private readonly IJiraIssueFieldValidationService _fieldValidationService;
        private readonly IJiraRestProjectService _jiraRestProjectService;

        /// <summary>
        /// Only the language helper is built here; the validation and project services come from
        /// the caller and are used as given.
        /// </summary>
        public ExcelChangedHighlighter(log4net.ILog logService, IConfigurationHelper configurationService,
            IJiraIssueFieldValidationService fieldValidationService, 
            IJiraRestProjectService jiraRestProjectService)
            : base(logService, configurationService)
        {
            _languageService = new LanguageHelper();
            _fieldValidationService = fieldValidationService;
            _jiraRestProjectService = jiraRestProjectService;
        }

        /// <summary>
        /// Clears the fill colour and comments from the data rows, starting at row 2 so the header
        /// row is kept. When a Comments column exists, cell comments in that column are not cleared
        /// wholesale. Only comments that carry the compare-result header are removed there.
        /// </summary>
        public void RemoveHighlightsAndComments(Excel.Worksheet worksheet, List<string> fields)
        {
            // With a field list, only as many columns as there are fields are cleared. Without
            // one, the whole used width is cleared.
            var columns = fields?.Count ?? worksheet.UsedRange.Columns.Count;
            // The top-left corner is the used range's own cell (2,1), so row 2 is relative to
            // where the used range starts. The bottom-right corner uses absolute sheet
            // coordinates.
            var range = worksheet.Range[worksheet.UsedRange.Cells[2, 1], worksheet.Cells[worksheet.UsedRange.Rows.Count, columns]];
            if (fields != null && fields.Contains("Comments"))
            {
                // commentIndex is zero-based, so the Comments column is sheet column commentIndex
                // + 1. For fields [Key, Summary, Comments, Status], commentIndex is 2. Columns 1–2
                // are cleared here, and column 4 is cleared below.
                int commentIndex = fields.IndexOf("Comments");
                worksheet.Range[worksheet.UsedRange.Cells[2, 1], worksheet.Cells[worksheet.UsedRange.Rows.Count, commentIndex]].ClearComments();
                // Skips the right-hand block when Comments is the last field. With 4 columns and
                // commentIndex 3, the test 4 < 4 fails.
                if (commentIndex + 1 < columns)
                {
                    worksheet.Range[worksheet.UsedRange.Cells[2, commentIndex + 2], worksheet.Cells[worksheet.UsedRange.Rows.Count, columns]].ClearComments();
                }

                // The Comments column itself loses only the comparison comments. Any other
                // comments in it stay.
                RemoveCommentsResult(worksheet, commentIndex);
            }
            else
            {
                range.ClearComments();
            }
            // The fill is reset over the full range, including the Comments column, whichever
            // branch ran.
            range.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
        }

        /// <summary>
        /// Entry point for a compare run. It always returns a result object, whose Status ends as
        /// Completed, Warning or Error. With selectedIssues null, every keyed row is compared.
        /// Otherwise only the keys of the selected issues are fetched.
        /// </summary>
        public JiraIOResult<JiraExportConfiguration> HighlightChanges(Excel.Worksheet worksheet,
            IProgressUpdater updater, CancellationToken cancelToken, List<JiraIssue> selectedIssues = null)
        {
            JiraConnection jiraConnection = new JiraConnection();
            var result = new JiraIOResult<JiraExportConfiguration>();
            result.Data = new JiraExportConfiguration();
            result.Status = JiraIOStatus.Completed;
            // Screen updating is turned off for the many cell writes and turned back on in the
            // finally block, even when an exception escapes.
            worksheet.Application.ScreenUpdating = false;
            try
            {
                Configuration oConfiguration = new Configuration();
                oConfiguration = this.ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
                object[,] arrarDataExcel = ExcelContentToData.ReadUsedRangeToData(worksheet);
                // A null array means the sheet had nothing to read. The run stops with an Error
                // status and a localized NoDataFound message.
                if (arrarDataExcel == null)
                {
                    result.Status = JiraIOStatus.Error;
                    result.Message = _languageService.GetString("NoDataFound");
                    return result;
                }

                // Row 0 of the sheet data is the header row, and each header cell becomes one
                // field name string.
                var fields = new Matrix2D<object>(arrarDataExcel).GetRow(0).Select(i => i.ToString()).ToList();
                bool hasSplitPath = fields.Any(m => JiraIssueFieldValidationService.CheckIfFieldIsPartOfSplitRequirementPath(m));
                // Headers that belong to a split requirement path are rewritten in place before
                // the header check, so the split columns are validated in their updated form.
                if (fields.Contains("(not selectable required path)") | hasSplitPath)
                {
                    _fieldsHelper.UpdateSplitReqPathHeaders(fields);
                }

                // Nothing is fetched or highlighted unless the header row passes validation. The
                // validator reports failures through result.
                if (Validation.ValidateHeader(new Matrix2D<object>(arrarDataExcel), result))
                {
                    ValidateHeaders(worksheet, updater, cancelToken, jiraConnection, result, oConfiguration, arrarDataExcel, selectedIssues);
                }
            }
            finally
            {
                worksheet.Application.ScreenUpdating = true;
            }

            return result;
        }

        /// <summary>
        /// Parses the sheet rows into issues, turns the requirement path prefix into a project
        /// name, and runs the difference step only when both the parse result and the required
        /// headers validate.
        /// </summary>
        private void ValidateHeaders(Excel.Worksheet worksheet, IProgressUpdater updater, CancellationToken cancelToken, JiraConnection jiraConnection, JiraIOResult<JiraExportConfiguration> result, Configuration oConfiguration, object[,] arrayValues, List<JiraIssue> selectedIssues)
        {
            result.Data.Fields = _fieldsHelper.GetFieldHeaders(new Matrix2D<object>(arrayValues));
            var issuesResult = GetIssues(new Matrix2D<object>(arrayValues));

            // The project list is awaited synchronously through .Result, so the calling thread
            // blocks until the REST call finishes.
            var jProjects = _jiraRestProjectService.GetProjectSummaryListAsync().Result;
            // Maps each project key to its name. ToDictionary needs the keys to be distinct.
            Dictionary<string, string> projectDict = jProjects.Select(x => new KeyValuePair<string, string>(x.key.ToString(), x.Name)).
                ToDictionary(x => x.Key, x => x.Value);
            // Must run before validation and comparison so the worksheet's requirement paths use
            // the same project form as the fetched issues.
            InterpretR4JValuesForHighlightLeeway(issuesResult, projectDict);
            if (Validation.ValidateArrayToJiraIssueResult(issuesResult, result, this.ConfigurationService) &&
                Validation.ValidateRequiredCheckHeader(result.Data.Fields, result))
            {
                processDiferences(worksheet, updater, cancelToken, jiraConnection, result, oConfiguration, selectedIssues, issuesResult);
            }
        }

        /// <summary>
        /// Status becomes Warning unless it is already Error. After that, every difference found is
        /// painted onto the sheet.
        /// </summary>
        private void processDiferences(Excel.Worksheet worksheet, IProgressUpdater updater, CancellationToken cancelToken, JiraConnection jiraConnection,
            JiraIOResult<JiraExportConfiguration> result, Configuration oConfiguration, List<JiraIssue> selectedIssues, ArrayToJiraIssueResult issuesResult)
        {
            if (result.Status != JiraIOStatus.Error)
            {
                result.Status = JiraIOStatus.Warning;
            }

            // Without a selection, keys come from the sheet rows and stale highlights are cleared
            // first. With a selection, keys come from the selected issues and existing highlights
            // are left as they are.
            IEnumerable<JiraIssueFieldDifferenceExcelItem> diffs = selectedIssues == null 
                ? FetchDifferences(worksheet, updater, jiraConnection, result, issuesResult, cancelToken) 
                : FetchDifferencesWithKeys(worksheet, updater, jiraConnection, result, issuesResult, cancelToken, selectedIssues);
            if(diffs != null)
                foreach (var diffItem in diffs)
                {
                    HighlightChanges(worksheet, oConfiguration, diffItem);
                }
        }

        /// <summary>
        /// Rewrites each parsed issue's requirementPath so that its first segment, when it equals
        /// the issue's project key, becomes the project name. For example, PRJ/Folder/Sub with PRJ
        /// mapped to Project Name becomes Project Name/Folder/Sub.
        /// </summary>
        private static void InterpretR4JValuesForHighlightLeeway(ArrayToJiraIssueResult issuesResult, Dictionary<string, string> projectDictionary)
        {
            foreach (JiraIOResult<JiraIssue> issueSerializationResult in issuesResult.Success)
            {
                string r4jPrefix = issueSerializationResult.Data.GetProjectKey(false);
                try
                {
                    // If the key is missing from the dictionary, the indexer throws. The empty
                    // catch then leaves that issue unchanged and moves on to the next one.
                    string resolvedSummaryKey = projectDictionary[r4jPrefix];
                    //Checks what project if the issue is in right now in the Jira System.
                    if (issueSerializationResult.Data.ContainsKey("requirementPath") && issueSerializationResult.Data["requirementPath"] != null &&
                        !String.IsNullOrEmpty(issueSerializationResult.Data["requirementPath"].ToString()))
                    {
                        // Only the first segment is replaced. The remaining segments are joined
                        // back with '/' unchanged.
                        var reqPathList = issueSerializationResult.Data["requirementPath"].ToString().Split('/').ToList();
                        string someKeyInReqPath = reqPathList[0];
                        if (r4jPrefix == someKeyInReqPath)
                        {
                            reqPathList[0] = resolvedSummaryKey;
                            issueSerializationResult.Data["requirementPath"] = String.Join("/", reqPathList);
                        }
                    }
                }
                catch (Exception){  }
            }
        }

        /// <summary>
        /// Compares every parsed sheet row with Jira. Issue keys come from the rows themselves, and
        /// blank keys are left out of the fetch.
        /// </summary>
        private IEnumerable<JiraIssueFieldDifferenceExcelItem> FetchDifferences(Excel.Worksheet worksheet,
            IProgressUpdater updater, JiraConnection jiraConnection, JiraIOResult<JiraExportConfiguration> result,
            ArrayToJiraIssueResult issuesResult, CancellationToken cancelToken)
        {
            IEnumerable<JiraIssueFieldDifferenceExcelItem> diffs = new List<JiraIssueFieldDifferenceExcelItem>();
            // result.Data.Issues keeps only rows that parsed successfully, so rows that failed to
            // parse are never compared.
            result.Data.Issues = issuesResult.Success.Select(o => o.Data).ToList();

            //check if isssue has one or more issueKeys
            List<string> issueKeyList = result.Data.Issues.Where(m => !String.IsNullOrWhiteSpace(m.GetKey()))
                .Select(m => m.GetKey()).ToList();
            
                                                         
            // if Fields contain requirementPath
            bool reqPathInFields = result.Data.Fields.Any(m => m == "Requirement Path" ||
                                                               m == "Requirement Path(split - up)" ||
                                                               m == "(not selectable req path)") 
                                   || _fieldsHelper._fieldDefinitions.ContainsRequirementPath(result.Data.Fields);

            // Requirement path data is requested only when a requirement path column is on the
            // sheet, either by one of these header names or by a field definition.
            List<JiraIssue> repositoryIssues = LoggingHelper.ExecuteFunc(() => jiraConnection.FetchIssuesByIssueKeys(updater, issueKeyList, reqPathInFields), "fetch Jira issues by keys");

            // A cancelled fetch returns the empty list. The sheet is then left as it was, without
            // clearing.
            if (updater != null && updater.IsCancelled)
            {
                return diffs;
            }

            // Test steps are merged into the repository issues only when a test step column
            // exists. This can yield several repository entries for one key.
            if (_fieldsHelper._fieldDefinitions.ContainsTestSteps(result.Data.Fields))
            {
                var steps = jiraConnection.GetTestSteps(updater, repositoryIssues);
                T4JHelper t4jHelper = new T4JHelper();
                repositoryIssues = t4jHelper.ProcessTestSteps(repositoryIssues, result.Data.Fields, steps);
            }

            // Both link kinds come from one fetch, and each kind is copied only when its column is
            // present.
            if (_fieldsHelper._fieldDefinitions.ContainsWebLinks(result.Data.Fields) ||
                _fieldsHelper._fieldDefinitions.ContainsConfluenceLinks(result.Data.Fields))
            {
                var webLinks = jiraConnection.GetWebLinks(updater, repositoryIssues.Select(item => item.GetKey()).ToList());
                repositoryIssues =
                    ProcessWebLinks(repositoryIssues, webLinks, _fieldsHelper._fieldDefinitions.ContainsWebLinks(result.Data.Fields),
                        _fieldsHelper._fieldDefinitions.ContainsConfluenceLinks(result.Data.Fields));
            }

            // Differences are computed before the clearing below. They are only data at this
            // point, and the caller paints them after this method returns.
            diffs = GetDifferences(updater, result.Data.Issues, repositoryIssues, result.Data.Fields, cancelToken);

            // Clears fill and comments from row 2 down over the full used width, so only the
            // highlights from this run stay visible.
            Excel.Range selectedRange = worksheet.Range[worksheet.UsedRange.Cells[2, 1],
                worksheet.Cells[worksheet.UsedRange.Rows.Count, worksheet.UsedRange.Columns.Count]];
            selectedRange.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;

            // Same Comments-column handling as RemoveHighlightsAndComments, but the width always
            // comes from the used range rather than from a field list.
            if (result.Data.Fields != null && result.Data.Fields.Contains("Comments"))
            {
                int commentIndex = result.Data.Fields.IndexOf("Comments");
                worksheet.Range[worksheet.UsedRange.Cells[2, 1], worksheet.Cells[worksheet.UsedRange.Rows.Count, commentIndex]].ClearComments();
                if (commentIndex + 1 < worksheet.UsedRange.Columns.Count)
                {
                    worksheet.Range[worksheet.UsedRange.Cells[2, commentIndex + 2], worksheet.Cells[worksheet.UsedRange.Rows.Count, worksheet.UsedRange.Columns.Count]].ClearComments();
                }
                RemoveCommentsResult(worksheet, commentIndex);
            }
            else
            {
                selectedRange.ClearComments();
            }

            return diffs;
        }

        /// <summary>
        /// Writes link strings into the matching issues in place and returns the same list
        /// instance.
        /// </summary>
        private List<JiraIssue> ProcessWebLinks(List<JiraIssue> issues, Dictionary<string, RemoteLink> webLinks, bool isWebLinks, bool isConfluenceLinks)
        {
            foreach (KeyValuePair<string, RemoteLink> weblink in webLinks)
            {
                if (isWebLinks)
                {
                    ProcessWebLink(issues, weblink);
                }
                if (isConfluenceLinks)
                {
                    ProcessConfluenceLink(issues, weblink);
                }
            }
            return issues;
        }

        /// <summary>
        /// Each inner pair maps an issue key to a link string. Empty strings and keys with no
        /// matching issue are skipped.
        /// </summary>
        private static void ProcessWebLink(List<JiraIssue> issues, KeyValuePair<string, RemoteLink> weblink)
        {
            foreach (KeyValuePair<string, string> item in weblink.Value.WebLinksString)
            {
                // Uses the first issue with that key. When test steps produce several entries per
                // key, only the first receives the link.
                var issue = issues.FirstOrDefault(m => m.GetKey() == item.Key);
                if (issue != null && !String.IsNullOrEmpty(item.Value))
                {
                    issue.SetValue("weblinks", item.Value);
                }
            }
        }

        private static void ProcessConfluenceLink(List<JiraIssue> issues, KeyValuePair<string, RemoteLink> weblink)
        {
            foreach (KeyValuePair<string, string> item in weblink.Value.ConfluenceLinksString)
            {
                var issue = issues.FirstOrDefault(m => m.GetKey() == item.Key);
                if (issue != null && !String.IsNullOrEmpty(item.Value))
                {
                    issue.SetValue("confluencelinks", item.Value);
                }
            }
        }

        /// <summary>
        /// Compares only the issues the caller selected. Keys are read from their "key" values,
        /// with blank keys removed and duplicates collapsed before the fetch.
        /// </summary>
        private IEnumerable<JiraIssueFieldDifferenceExcelItem> FetchDifferencesWithKeys(Excel.Worksheet worksheet,
            IProgressUpdater updater, JiraConnection jiraConnection, JiraIOResult<JiraExportConfiguration> result,
            ArrayToJiraIssueResult issuesResult, CancellationToken cancelToken, List<JiraIssue> selectedIssues)
        {
            List<JiraIssueFieldDifferenceExcelItem> diffs = new List<JiraIssueFieldDifferenceExcelItem>();
            var issueKeyList = selectedIssues.Select(jIssue => (string) jIssue.GetValue("key"))
                .Where(issueKey => !string.IsNullOrWhiteSpace(issueKey)).Distinct().ToList();
            // Unlike FetchDifferences, this path also asks for requirement path data when any
            // split requirement path column is present.
            bool hasSplitPath = _fieldValidationService.ListOfFieldsHasSplitRequirementPath(result.Data.Fields);
            bool reqPathInFields = result.Data.Fields.Any(m => (m == "Requirement Path" ||
                                                               m == "Requirement Path(split - up)") || hasSplitPath);
            List<JiraIssue> repositoryIssues = jiraConnection.FetchIssuesByIssueKeys(updater, issueKeyList, reqPathInFields);

            if (updater != null && updater.IsCancelled)
            {
                return diffs;
            }
            // Worksheet issues are still taken from every parsed row. Rows whose key was not
            // fetched simply find no match later.
            result.Data.Issues = issuesResult.Success.Select(o => o.Data).ToList();

            if (_fieldsHelper._fieldDefinitions.ContainsTestSteps(result.Data.Fields))
            {
                var steps = jiraConnection.GetTestSteps(updater, repositoryIssues);
                T4JHelper t4jHelper = new T4JHelper();
                repositoryIssues = t4jHelper.ProcessTestSteps(repositoryIssues, result.Data.Fields, steps);
            }

            if (_fieldsHelper._fieldDefinitions.ContainsWebLinks(result.Data.Fields) ||
                _fieldsHelper._fieldDefinitions.ContainsConfluenceLinks(result.Data.Fields))
            {
                // Links are requested for the selected keys rather than for the fetched issues'
                // keys.
                var webLinks = jiraConnection.GetWebLinks(updater, issueKeyList);
                repositoryIssues = ProcessWebLinks(repositoryIssues, webLinks, _fieldsHelper._fieldDefinitions.ContainsWebLinks(result.Data.Fields),
                    _fieldsHelper._fieldDefinitions.ContainsConfluenceLinks(result.Data.Fields));
            }

            // Uses the key-matching comparison, which does not remove matched repository issues
            // and does not report rows without a key.
            diffs = GetDiffsForAllRepositoryIssues(updater, result.Data.Issues, repositoryIssues, result.Data.Fields, cancelToken);

            return diffs;
        }

        /// <summary>
        /// Colours one difference cell and can attach a comment to it. The field named Created is
        /// never highlighted.
        /// </summary>
        private void HighlightChanges(Excel.Worksheet worksheet, Configuration oConfiguration, JiraIssueFieldDifferenceExcelItem oItem)
        {
            if (oItem.FieldDefinition.FieldName != "Created")
            {
                // Row and Column on the item are 1-based sheet coordinates, so the range is that
                // single cell.
                Excel.Range oRange = worksheet.Range[worksheet.Cells[oItem.Row, oItem.Column], worksheet.Cells[oItem.Row, oItem.Column]];

                oRange.Interior.Color = XlRgbColor.rgbYellow;
                oRange.Borders.Color = XlRgbColor.rgbLightGray;
                oRange.Borders.Weight = XlBorderWeight.xlThin;

                // Comments are added only when the configuration asks for them and at least one
                // side has visible text. A cell that is empty on both sides gets only the fill.
                if (oConfiguration.Compare.ShowChangesAsExcelComments)
                {
                    if (!string.IsNullOrWhiteSpace(oItem.OriginalTextValue) || !string.IsNullOrWhiteSpace(oItem.ChangedTextValue))
                    {
                        CommentsDefinitions commentsDefinitions = new CommentsDefinitions(oItem, oRange);
                        SetComments(commentsDefinitions);
                        Comment comment = commentsDefinitions.Comment;
                        string sHeader = commentsDefinitions.Header;
                        string sHeaderDelimeter = commentsDefinitions.HeaderDelimeter;
                        string sLabelOldValue = commentsDefinitions.LabelOldValue;
                        string sOldValue = commentsDefinitions.OldValue;
                        string sLabelNewValue = commentsDefinitions.LabelONewValue;
                        string sNewValue = commentsDefinitions.NewValue;
                        string sLabelDelimeter = commentsDefinitions.LabelDelimeter;
                        // Formatting must follow SetComments, because the character positions
                        // refer to the text it has just written.
                        FormatHeader(comment, sHeader);

                        var makeValuesBoldDefinitions = new MakeValuesBoldDefinitions(sHeader, sHeaderDelimeter, sLabelOldValue, sOldValue,
                            sLabelNewValue, sNewValue, sLabelDelimeter);
                        MakeValuesBold(comment, makeValuesBoldDefinitions);
                        // Caps the comment width at 350 points after auto-size, trading width for
                        // height.
                        RescaleCommentShape(comment, 350f);
                    }
                }
            }
        }

        /// <summary>
        /// Bolds the old and new values inside the comment text. The start positions are derived
        /// from the same parts, in the same order, as SetComments concatenates them.
        /// </summary>
        private static void MakeValuesBold(Comment oComment, MakeValuesBoldDefinitions makeValuesBoldDefinitions)
        {
            if (!string.IsNullOrWhiteSpace(makeValuesBoldDefinitions.OldValue))
            {
                // Characters is 1-based. With a 15-character header, a 2-character delimiter and
                // an 11-character old label, the old value starts at character 29.
                oComment.Shape.TextFrame.Characters(makeValuesBoldDefinitions.Header.Length + makeValuesBoldDefinitions.HeaderDelimeter.Length + 
                                                    makeValuesBoldDefinitions.LabelOldValue.Length + 1, makeValuesBoldDefinitions.OldValue.Length).Font.Bold = true;
            }

            if (!string.IsNullOrWhiteSpace(makeValuesBoldDefinitions.NewValue))
            {
                // The new value starts after the header, delimiter, old label, old value, line
                // delimiter and new label. The old value's length counts here even when that value
                // was not bolded.
                oComment.Shape.TextFrame.Characters(makeValuesBoldDefinitions.Header.Length + makeValuesBoldDefinitions.HeaderDelimeter.Length + 
                                                    makeValuesBoldDefinitions.LabelOldValue.Length + makeValuesBoldDefinitions.OldValue.Length +
                                                    makeValuesBoldDefinitions.LabelDelimeter.Length + makeValuesBoldDefinitions.LabelONewValue.Length +1, makeValuesBoldDefinitions.NewValue.Length).Font.Bold = true;
            }

            // Auto-size runs after the 2.23 scaling in SetComments, so the shape fits its text
            // before the width cap is applied.
            oComment.Shape.TextFrame.AutoSize = true;
        }

        /// <summary>
        /// Narrows a comment that is wider than the limit and grows its height by the same factor,
        /// giving the text room to wrap.
        /// </summary>
        private static void RescaleCommentShape(Comment comment, float maxCommentWidth)
        {
            float orgCommentWidth = comment.Shape.Width;
            // Comments already narrower than the limit keep their size.
            if (orgCommentWidth < maxCommentWidth) { return; }
            // For a 700-point wide comment and a 350-point limit, the factor is 2. The width
            // becomes 350 and the height doubles.
            float fScaleFactor = orgCommentWidth / maxCommentWidth;
            comment.Shape.Width = maxCommentWidth;
            // msoFalse scales relative to the current height, not the original one, so the growth
            // applies on top of the earlier sizing.
            comment.Shape.ScaleHeight(fScaleFactor, Microsoft.Office.Core.MsoTriState.msoFalse, MsoScaleFrom.msoScaleFromTopLeft);

        }

        /// <summary>
        /// Turns an array value into one line per element, so multi-valued fields show as a list
        /// inside the comment.
        /// </summary>
        private string JoinArrayValue(Object dataArray)
        {
            List<string> listItems = new List<string>();
            foreach (Object data in (object[])dataArray)
            {
                listItems.Add(data.ToString());
            }
            return string.Join(Environment.NewLine, listItems);
        }

        /// <summary>
        /// Writes a fresh comment on the cell. Its text is header, blank line, old label and old
        /// value, newline, then new label and new value. The parts are stored back on the
        /// definitions object so the later formatting can compute positions.
        /// </summary>
        private void SetComments(CommentsDefinitions commentsDefinitions)
        {
            // Any earlier comment on the cell is removed first, because a cell can hold only one
            // comment and AddComment would fail otherwise.
            commentsDefinitions.RangeSelect.ClearComments();
            commentsDefinitions.Comment = commentsDefinitions.RangeSelect.AddComment();
            // Hidden comments appear only on hover, so the highlighted sheet stays readable.
            commentsDefinitions.Comment.Visible = false;
            commentsDefinitions.Header = _languageService.GetString("CompareResult") + ":";
            commentsDefinitions.HeaderDelimeter = "\n\n";
            // The header text must stay the localized CompareResult string, since
            // RemoveCommentsResult searches comments for exactly that text.
            commentsDefinitions.LabelOldValue = _languageService.GetString("OldValue") + ": ";

            commentsDefinitions.OldValue = commentsDefinitions.Item.OriginalTextValue == null
                ? string.Empty
                : commentsDefinitions.Item.OriginalTextValue;

            commentsDefinitions.LabelONewValue = _languageService.GetString("NewValue") + ": ";
            commentsDefinitions.NewValue = GetCommentNewValue(commentsDefinitions);
            commentsDefinitions.LabelDelimeter = "\n";
            string strComment = commentsDefinitions.Header + commentsDefinitions.HeaderDelimeter + commentsDefinitions.LabelOldValue + commentsDefinitions.OldValue + 
                                commentsDefinitions.LabelDelimeter +
                                commentsDefinitions.LabelONewValue + commentsDefinitions.NewValue;
            commentsDefinitions.Comment.Text(strComment);
            // Resets bold on the whole text so the later calls can bold just the header and the
            // values.
            commentsDefinitions.Comment.Shape.TextFrame.Characters().Font.Bold = false;
            // Enlarges the default comment box in both directions before auto-size and the width
            // cap adjust it further.
            commentsDefinitions.Comment.Shape.ScaleWidth(2.23f, MsoTriState.msoFalse, MsoScaleFrom.msoScaleFromTopLeft);
            commentsDefinitions.Comment.Shape.ScaleHeight(2.23f, MsoTriState.msoFalse, MsoScaleFrom.msoScaleFromTopLeft);
        }

        /// <summary>
        /// Returns an empty string when there is no changed text. Otherwise an array value is
        /// joined line by line, and any other value uses its text form.
        /// </summary>
        private string GetCommentNewValue(CommentsDefinitions commentsDefinitions)
        {
            string result = string.Empty;
            if (commentsDefinitions.Item.ChangedTextValue != null)
            {
                // The null check is on ChangedTextValue, while the array test is on ChangedValue.
                // An array is joined from its raw elements rather than from its text form.
                if (commentsDefinitions.Item.ChangedValue is Array)
                {
                    result = JoinArrayValue(commentsDefinitions.Item.ChangedValue);
                }
                else
                {
                    result = commentsDefinitions.Item.ChangedTextValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Bolds and italicizes the first Header.Length characters, which SetComments placed at the
        /// start of the comment.
        /// </summary>
        private static void FormatHeader(Comment oComment, string sHeader)
        {
            Characters oCharacters = oComment.Shape.TextFrame.Characters(1, sHeader.Length);
            oCharacters.Font.Bold = true;
            oCharacters.Font.Italic = true;
        }

        private static void ValuesToArray(Excel.Worksheet worksheet, object[,] arrayValues)
        {
            Excel.Range range = worksheet.UsedRange;
            int r = arrayValues.GetUpperBound(0);
            int c = arrayValues.GetUpperBound(1);
            for (int i = 0; i < r; i++)
                for (int j = 0; j < c; j++)
                {
                    var value = range.Cells[i + 1, j + 1].Value;
                    arrayValues[i, j] = value;
                }
        }

        private void ParseSplitReqPath(List<JiraIssue> issues, List<string> fields)
        {
            var countOfLevelColumns = fields.Select(m => m.StartsWith("Level")).Count();
            List<string> levelFields = new List<string>();
            for (int i = 1; i <= countOfLevelColumns; i++)
            {
                string field = fields.FirstOrDefault(m => m == "Level" + i.ToString());
                if (field != null)
                {
                    levelFields.Add(field);
                    fields.Remove(field);
                }
            }
            

            fields.Remove("(not selectable req path)");
            fields.Add("Requirement Path");

            foreach (JiraIssue issue in issues)
            {
                string reqPath = "";
                foreach (string level in levelFields)
                {
                    object levelValue;
                    if (issue.TryGetValue(level, out levelValue) && !string.IsNullOrWhiteSpace((string)levelValue))
                    {
                        reqPath = reqPath + "/" + (string) levelValue;
                    }
                }

                if (!string.IsNullOrEmpty(reqPath))
                {
                    issue.Add("requirementPath", reqPath.Substring(1));
                }
            }
        }

        /// <summary>
        /// Spreads each issue's requirementPath over Level1, Level2 and further keys, one per path
        /// segment, so the repository issues can be compared with split-up path columns. A
        /// multi-line path puts each line's segments on matching lines inside the Level values.
        /// </summary>
        private void SplitReqPathInLevels(List<JiraIssue> issues)
        {
            //levelCounter is the key, string the header
            var levels = new Dictionary<int, string>();
            foreach (JiraIssue issue in issues)
            {
                // Only non-empty string paths are split. Issues without a path get no Level keys
                // at all.
                if (issue.TryGetValue("requirementPath", out object reqPath) && reqPath is string && !string.IsNullOrEmpty((string) reqPath))
                {
                    var reqPathStr = (string)reqPath;
                    var requirementPathCopy = reqPathStr;
                    // Keeps the unsplit path under the header name that the sheet's hidden
                    // full-path column uses.
                    issue.Add("(not selectable req path)", requirementPathCopy);

                    // Each line is one requirement path. For A/B followed on the next line by C,
                    // the first line sets Level1 to A and Level2 to B. The second line makes
                    // Level1 A\nC, and padding makes Level2 B\n.
                    string[] splitArrayByPaths = reqPathStr.Split(new string[] { "\r\n", "\r", "\n" },
                        StringSplitOptions.None);

                    string newLines = "";
                    int maxPathLength = 0;
                    foreach (string iteratedPath in splitArrayByPaths)
                    {
                        var requirementPathLevels = iteratedPath.Split(new char[] { '/' });
                        int levelCounter = 0;

                        // Returns how many segments this line had, starting from 0 for each line.
                        levelCounter = CalculateLevelCounter(levels, issue, newLines, requirementPathLevels, levelCounter);

                        if (maxPathLength < levelCounter)
                        {
                            maxPathLength = levelCounter;
                        }
                        // Pads the deeper Level keys that this shorter line did not reach, so
                        // their line count stays aligned with the other Level keys.
                        UpdateIssueLevel(issue, maxPathLength, levelCounter);
                        newLines = newLines + "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Appends each segment to its LevelN key, where N is the 1-based segment position.
        /// </summary>
        private int CalculateLevelCounter(Dictionary<int, string> levels, JiraIssue issue, string newLines, 
            string[] pathLevelArray, int levelCounter)
        {
            foreach (string iteratedPathLevel in pathLevelArray)
            {
                ++levelCounter;
                if (levels.Count < levelCounter)
                { 
                    // Adds a Level header for each depth the first time any issue reaches it.
                    levels.Add(levelCounter, $"Level{levelCounter}");
                }

                if (issue.ContainsKey($"Level{levelCounter}"))
                {
                    // An existing Level value gets a newline and then the segment, which places it
                    // on the next line.
                    issue[$"Level{levelCounter}"] = issue[$"Level{levelCounter}"]?.ToString() + "\n" + iteratedPathLevel;
                }
                else
                {
                    // A Level key seen for the first time is prefixed with the newlines of earlier
                    // lines. For A followed on the next line by B/C, Level2 becomes \r\nC, so C
                    // sits on the second line.
                    issue.Add($"Level{levelCounter}", newLines + iteratedPathLevel);
                }
            }

            return levelCounter;
        }

        /// <summary>
        /// Appends a newline to each existing Level key between levelCounter + 1 and maxPathLength.
        /// Keys that do not exist yet are left for CalculateLevelCounter to create with their
        /// prefix.
        /// </summary>
        private void UpdateIssueLevel(JiraIssue issue, int maxPathLength, int levelCounter)
        {
            for (int i = levelCounter + 1; i <= maxPathLength; i++)
            {
                if (issue.ContainsKey($"Level{i}"))
                {
                    issue[$"Level{i}"] = issue[$"Level{i}"]?.ToString() + "\n";
                }
            }
        }

        /// <summary>
        /// Compare the keys from both WorksheetIssue and DB-Issue(RepositoryIssue, repositoryIssues).
        /// the found Issues which can be found, that will be saved in "diffs"(List), which will be the
        /// result at the end.
        /// </summary>
        /// <param name="worksheetIssues">SerializeResult of the excel file, which were get from the workbook</param>
        /// <param name="repositoryIssues">SerializeResult of all Issues in the Jira-Database/list</param>
        /// <param name="fields">Field names which will be compared(Jira->Excel)</param>
        /// <returns>List, which contains the differences of the Key-Codes.</returns>
        private List<JiraIssueFieldDifferenceExcelItem> GetDiffsForAllRepositoryIssues(IProgressUpdater updater,
            List<JiraIssue> worksheetIssues, List<JiraIssue> repositoryIssues, List<string> fields, CancellationToken cancelToken)
        {
            // Collects differences for the key-matching comparison. Rows with no matching
            // repository issue add nothing.
            List<JiraIssueFieldDifferenceExcelItem> diffs = new List<JiraIssueFieldDifferenceExcelItem>();
            // get list of field definitions for currently selected issues
            List<JiraIssueFieldDefinition> lstFieldDefinitions =
                _fieldsHelper._fieldDefinitions.Where(o => fields.Contains(o.FieldName)).ToList();

            // Repository issues get Level keys only when the sheet has split requirement path
            // columns, so they can be compared field by field.
            bool hasSplitPath = _fieldValidationService.ListOfFieldsHasSplitRequirementPath(fields);
            if (hasSplitPath)
            {
                SplitReqPathInLevels(repositoryIssues);
            }

            JiraIssueFieldDefinition oFieldDefinition = null;
            object oOriginalValue = null;
            object oChangedValue = null;
            int i = 1;
            foreach (JiraIssue worksheetIssue in worksheetIssues)
            {
                if (cancelToken.IsCancellationRequested)
                    break;
                updater.UpdateProgress(i, worksheetIssues.Count, "Comparing Issues");
                i++;

                // Matches on the repository issue's "key" value. Test steps can give several
                // repository entries for one key.
                List<JiraIssue> filteredRepoIssues =
                    repositoryIssues.Where(x => (string)x["key"] == worksheetIssue.GetKey()).ToList();
                // With exactly one match, the row is compared with it. The row number is the
                // stored __xls__row__ value plus one.
                if (filteredRepoIssues.Count() == 1)
                {
                    GetDifferencesWithKey(new DifferencesWithKeyDefinitions(filteredRepoIssues[0], fields, diffs, lstFieldDefinitions, 
                            (int)worksheetIssue.GetValue("__xls__row__") + 1, worksheetIssue),
                        ref oFieldDefinition, ref oOriginalValue, ref oChangedValue);
                }
                else if (filteredRepoIssues.Count() > 1 && fields.Contains("Test Step Name"))
                {
                    // With several matches, the row's TestStepName picks the entry. If none
                    // matches, FirstOrDefault gives null and every mapped field is reported with
                    // no original value.
                    string testStepIdentifier = worksheetIssue.GetValue("TestStepName").ToString();
                    GetDifferencesWithKey(new DifferencesWithKeyDefinitions(filteredRepoIssues.FirstOrDefault(x => (string)x.GetValue("TestStepName") == testStepIdentifier), fields, diffs, lstFieldDefinitions, 
                            (int)worksheetIssue.GetValue("__xls__row__") + 1, worksheetIssue),
                        ref oFieldDefinition, ref oOriginalValue, ref oChangedValue);
                }
            }
            return diffs;
        }

        /// <summary>
        /// Compares every parsed sheet row, in order, with the repository issues. The row number is
        /// the loop counter after its increment, so the first issue is reported on sheet row 2,
        /// just below the header.
        /// </summary>
        private IEnumerable<JiraIssueFieldDifferenceExcelItem> GetDifferences(IProgressUpdater updater,
            List<JiraIssue> worksheetIssues, List<JiraIssue> repositoryIssues, List<string> fields, CancellationToken cancelToken)
        {
            List<JiraIssueFieldDifferenceExcelItem> diffs = new List<JiraIssueFieldDifferenceExcelItem>();
            // get list of field definitions for currently selected issues
            List<JiraIssueFieldDefinition> lstFieldDefinitions =
                _fieldsHelper._fieldDefinitions.Where(o => fields.Contains(o.FieldName)).ToList();

            JiraIssueFieldDefinition oFieldDefinition = null;
            object oOriginalValue = null;
            object oChangedValue = null;
            // Must run before matching, so the Level keys exist on the repository issues when
            // fields are compared.
            ProcessSplitReqPathInLevels(repositoryIssues, fields);
            int i = 1;
            foreach (JiraIssue worksheetIssue in worksheetIssues)
            {
                if (cancelToken.IsCancellationRequested)
                    break;
                updater.UpdateProgress(i, worksheetIssues.Count, "Comparing Issues");
                i++;

                //check if worksheet issue is new or existing issue
                if (worksheetIssue == null)
                {
                    // A null row is handled as new: each mapped field is reported with a null
                    // original value. The values are copied back so they carry over to the next
                    // iteration.
                    DifferencesWithoutKeyDefinitions differencesWithoutKeyDefinitions =
                        new DifferencesWithoutKeyDefinitions(oOriginalValue, oChangedValue, i, worksheetIssue: null);
                    GetDifferencesWithoutKey(fields, diffs, lstFieldDefinitions, ref oFieldDefinition,
                        differencesWithoutKeyDefinitions);
                    oOriginalValue = differencesWithoutKeyDefinitions.OriginalValue;
                    oChangedValue = differencesWithoutKeyDefinitions.ChangedValue;
                }
                else if (string.IsNullOrWhiteSpace(worksheetIssue.GetKey()))
                {
                    // A row without a key is reported with one difference on the Key column, at
                    // sheet column IndexOf("Key") + 1, with both texts empty.
                    diffs.Add(new JiraIssueFieldDifferenceExcelItem(worksheetIssue,
                        lstFieldDefinitions.FirstOrDefault(m => m.FieldPath == "key"), "", "", i,
                        fields.IndexOf("Key") + 1));
                }
                else
                {
                    // A null index leads GetIssueFromRepositoryIssues to return an empty issue, so
                    // every differing field is reported against blank values.
                    int? issueIndex = GetIssueIndex(repositoryIssues, fields, worksheetIssue);
                    GetDifferencesWithKey(
                        new DifferencesWithKeyDefinitions(GetIssueFromRepositoryIssues(repositoryIssues, worksheetIssue, issueIndex), fields, diffs, lstFieldDefinitions, i, worksheetIssue),
                        ref oFieldDefinition, ref oOriginalValue, ref oChangedValue);
                    // Removing the matched entry lets a later row with the same key match the next
                    // repository entry, such as the next test step, instead of the same one again.
                    RemoveRepositoryIssue(repositoryIssues, worksheetIssue, issueIndex);
                }
            }
            return diffs;
        }

        /// <summary>
        /// Adds Level keys to the repository issues only when the sheet has split requirement path
        /// columns.
        /// </summary>
        private void ProcessSplitReqPathInLevels(List<JiraIssue> repositoryIssues, List<string> fields)
        {
            bool hasSplitPath = _fieldValidationService.ListOfFieldsHasSplitRequirementPath(fields);
            if (hasSplitPath)
            {
                SplitReqPathInLevels(repositoryIssues);
            }
        }

        /// <summary>
        /// Returns the position of the first repository issue that has the row's upper-cased key
        /// among its values, or null. With test step columns, the match also needs an equal
        /// TestStepName. A row without a step name matches only entries that have no step name.
        /// </summary>
        private int? GetIssueIndex(List<JiraIssue> repositoryIssues, List<string> fields, JiraIssue worksheetIssue)
        {
            int? issueIndex;
            // Test step rows share an issue key, so the key alone cannot tell them apart.
            if (_fieldsHelper._fieldDefinitions.ContainsTestSteps(fields))
            {
                string testStepName = (string)worksheetIssue.GetValue("TestStepName");
                if (!string.IsNullOrWhiteSpace(testStepName))
                {
                    issueIndex = repositoryIssues
                        .Select((data, index) => new { data, index })
                        .FirstOrDefault(x => x.data.ContainsValue(worksheetIssue.GetKey().ToUpper()) &&
                                             (x.data.ContainsKey("TestStepName") &&
                                              x.data.GetValue("TestStepName").ToString() == testStepName))?.index;
                }
                else
                {
                    issueIndex = repositoryIssues
                        .Select((data, index) => new { data, index })
                        .FirstOrDefault(x => x.data.ContainsValue(worksheetIssue.GetKey().ToUpper()) &&
                                             (!x.data.ContainsKey("TestStepName") ||
                                              string.IsNullOrWhiteSpace(x.data.GetValue("TestStepName").ToString())))?.index;
                }
            }
            else
            {
                // ContainsValue looks at every value of the issue, not only the key field. Any
                // value equal to the upper-cased key counts as a match.
                issueIndex = repositoryIssues
                    .Select((data, index) => new { data, index })
                    .FirstOrDefault(x => x.data.ContainsValue(worksheetIssue.GetKey().ToUpper()))?.index;
            }

            return issueIndex;
        }

        /// <summary>
        /// Returns a new, empty issue unless the row has a non-empty key and an index was found.
        /// The result is therefore never null.
        /// </summary>
        private JiraIssue GetIssueFromRepositoryIssues(List<JiraIssue> repositoryIssues, JiraIssue worksheetIssue, int? issueIndex)
        {
            JiraIssue repositoryIssue = new JiraIssue();
            if (worksheetIssue.Any(x => x.Key == "key" && !String.IsNullOrEmpty(x.Value.ToString()))
                && issueIndex != null)
            {
                repositoryIssue = repositoryIssues[(int) issueIndex];
            }
            return repositoryIssue;
        }

        /// <summary>
        /// Needs a non-null key value and a found index before it removes anything. The index must
        /// come from the same list, with no removals since it was computed.
        /// </summary>
        private void RemoveRepositoryIssue(List<JiraIssue> repositoryIssues, JiraIssue worksheetIssue, int? issueIndex)
        {
            if (worksheetIssue.Any(x => x.Key == "key" && x.Value != null)
                && issueIndex != null && repositoryIssues.Count > 0)
            {
                repositoryIssues.RemoveAt((int)issueIndex);
            }
        }

        /// <summary>
        /// Adds to the shared result list the differences between one sheet row and one repository
        /// issue, for the header columns in order. The ref parameters hand the last field
        /// definition and values back to the caller, which passes them into the next row.
        /// </summary>
        private static void GetDifferencesWithKey(DifferencesWithKeyDefinitions differencesWithKeyDefinitions, 
            ref JiraIssueFieldDefinition oFieldDefinition, ref object oOriginalValue, ref object oChangedValue)
        {
            JiraIssue diffWorksheetIssue = differencesWithKeyDefinitions.RepositoryIssues;
            if (diffWorksheetIssue != null)
            {
                // Rows equal to their repository issue add nothing. Only differing rows pay for
                // the detailed field comparison.
                if (differencesWithKeyDefinitions.WorksheetIssue.IsDifferent(diffWorksheetIssue, differencesWithKeyDefinitions.ListFieldDefinitions))
                {
                    IEnumerable<JiraIssueFieldDifferenceItem> differenceWorksheetIssue = differencesWithKeyDefinitions.WorksheetIssue.GetDifferences(diffWorksheetIssue, differencesWithKeyDefinitions.ListFieldDefinitions);
                    // fetch only differences for selected diff fields
                    for (int i = 0; i < differencesWithKeyDefinitions.Fields.Count; i++)
                    {
                        DiffForOrigIssueNullDefinitions diffForOrigIssueNullDefinitions =
                            new DiffForOrigIssueNullDefinitions(oChangedValue, differencesWithKeyDefinitions.Row, differencesWithKeyDefinitions.WorksheetIssue,
                                diffWorksheetIssue, differenceWorksheetIssue, i);
                        // Called once per header column. Only columns whose field appears among
                        // the detected differences add an item, at column index + 1.
                        GetDiffForOrigIssueNull(differencesWithKeyDefinitions.Fields, differencesWithKeyDefinitions.Result,
                            differencesWithKeyDefinitions.ListFieldDefinitions, ref oFieldDefinition, ref oOriginalValue,
                            diffForOrigIssueNullDefinitions);
                        oChangedValue = diffForOrigIssueNullDefinitions.ChangedValue;
                    }
                }
            }
            else
            {
                // Without a repository issue, every column that maps to a field is reported with a
                // null original value.
                for (int i = 0; i < differencesWithKeyDefinitions.Fields.Count; i++)
                {
                    DiffForOrigIssueDefinitions diffForOrigIssueDefinitions =
                        new DiffForOrigIssueDefinitions(differencesWithKeyDefinitions.Fields, differencesWithKeyDefinitions.Result,
                            differencesWithKeyDefinitions.ListFieldDefinitions, differencesWithKeyDefinitions.Row,
                            differencesWithKeyDefinitions.WorksheetIssue, i);
                    GetDiffForOrigIssue(diffForOrigIssueDefinitions);
                    oFieldDefinition = diffForOrigIssueDefinitions.FieldDefinition;
                    oOriginalValue = diffForOrigIssueDefinitions.OriginalValue;
                    oChangedValue = diffForOrigIssueDefinitions.ChangedValue;
                }
            }
        }

        /// <summary>
        /// Reports one column as changed from nothing to the sheet value. Columns with no field
        /// definition are skipped.
        /// </summary>
        private static void GetDiffForOrigIssue(DiffForOrigIssueDefinitions diffForOrigIssueDefinitions)
        {
            diffForOrigIssueDefinitions.FieldDefinition = diffForOrigIssueDefinitions.ListFieldDefinitions
                .FirstOrDefault(x => x.FieldName == diffForOrigIssueDefinitions.Fields[diffForOrigIssueDefinitions.RowCurrent]);
            if (diffForOrigIssueDefinitions.FieldDefinition == null)
                return; // a column that is no Jira field
            diffForOrigIssueDefinitions.OriginalValue = null;
            diffForOrigIssueDefinitions.ChangedValue = diffForOrigIssueDefinitions.WorksheetIssue.GetValue(diffForOrigIssueDefinitions.FieldDefinition.FieldPath);
            diffForOrigIssueDefinitions.Result.Add(new JiraIssueFieldDifferenceExcelItem(diffForOrigIssueDefinitions.WorksheetIssue,
                diffForOrigIssueDefinitions.FieldDefinition, diffForOrigIssueDefinitions.OriginalValue, diffForOrigIssueDefinitions.ChangedValue, diffForOrigIssueDefinitions.Row, diffForOrigIssueDefinitions.RowCurrent + 1));
        }

        /// <summary>
        /// Adds a difference item for the column at RowCurrent, and only when that field is among
        /// the detected differences. The original value comes from the repository issue and the
        /// changed value from the sheet row.
        /// </summary>
        private static void GetDiffForOrigIssueNull(List<string> fields, List<JiraIssueFieldDifferenceExcelItem> Result, List<JiraIssueFieldDefinition> lstFieldDefinitions,
                    ref JiraIssueFieldDefinition oFieldDefinition, ref object oOriginalValue, DiffForOrigIssueNullDefinitions diffForOrigIssueNullDefinitions)
        {
            bool differencesContainsField = diffForOrigIssueNullDefinitions.ListFieldDifferences
                .Any(o => o.FieldDefinition.FieldName == fields[diffForOrigIssueNullDefinitions.RowCurrent]);
            if (differencesContainsField)
            {
                oFieldDefinition = lstFieldDefinitions.FirstOrDefault(x => x.FieldName == fields[diffForOrigIssueNullDefinitions.RowCurrent]);
                // Reporter and Assignee use the difference's display texts rather than the raw
                // field values.
                if (oFieldDefinition.FieldName == "Reporter" || oFieldDefinition.FieldName == "Assignee")
                {
                    oOriginalValue = diffForOrigIssueNullDefinitions.ListFieldDifferences.First(o => o.FieldDefinition.FieldName == fields[diffForOrigIssueNullDefinitions.RowCurrent]).OriginalTextValue;
                    diffForOrigIssueNullDefinitions.ChangedValue =
                        diffForOrigIssueNullDefinitions.ListFieldDifferences.First(o => o.FieldDefinition.FieldName == fields[diffForOrigIssueNullDefinitions.RowCurrent]).ChangedTextValue;
                }
                else
                {
                    // Other fields read both raw values through the field path, so the comment
                    // shows the stored values.
                    oOriginalValue = diffForOrigIssueNullDefinitions.OriginalIssue.GetValue(oFieldDefinition?.FieldPath);
                    diffForOrigIssueNullDefinitions.ChangedValue =
                        diffForOrigIssueNullDefinitions.WorksheetIssue.GetValue(oFieldDefinition?.FieldPath);
                }

                Result.Add(new JiraIssueFieldDifferenceExcelItem(diffForOrigIssueNullDefinitions.WorksheetIssue, oFieldDefinition,
                    oOriginalValue, diffForOrigIssueNullDefinitions.ChangedValue, diffForOrigIssueNullDefinitions.Row, diffForOrigIssueNullDefinitions.RowCurrent + 1));
            }

        }

        /// <summary>
        /// Reports every mapped column of a row as new: the original is null and the changed value
        /// is read from the worksheet issue.
        /// </summary>
        private static void GetDifferencesWithoutKey(List<string> fields, List<JiraIssueFieldDifferenceExcelItem> Result, List<JiraIssueFieldDefinition> lstFieldDefinitions,
            ref JiraIssueFieldDefinition oFieldDefinition, DifferencesWithoutKeyDefinitions differencesWithoutKeyDefinitions)
        {
            for (int rowCurrent = 0; rowCurrent < fields.Count; rowCurrent++)
            {
                oFieldDefinition = lstFieldDefinitions.FirstOrDefault(x => x.FieldName == fields[rowCurrent]);
                if (oFieldDefinition != null)
                {
                    differencesWithoutKeyDefinitions.OriginalValue = null;
                    differencesWithoutKeyDefinitions.ChangedValue = differencesWithoutKeyDefinitions.WorksheetIssue.GetValue(oFieldDefinition.FieldPath);
                    Result.Add(new JiraIssueFieldDifferenceExcelItem(differencesWithoutKeyDefinitions.WorksheetIssue, oFieldDefinition, 
                        differencesWithoutKeyDefinitions.OriginalValue, differencesWithoutKeyDefinitions.ChangedValue, differencesWithoutKeyDefinitions.Row, rowCurrent + 1));
                }
            }
        }

        /// <summary>
        /// Removes only the comments in column commentIndex + 1, from row 2 down, whose text
        /// contains the localized compare-result header. Other comments in the Comments column
        /// stay.
        /// </summary>
        private void RemoveCommentsResult(Excel.Worksheet worksheet, int commentIndex)
        {
            Excel.Range commentRange = worksheet.Range[worksheet.UsedRange.Cells[2, commentIndex + 1],
                worksheet.Cells[worksheet.UsedRange.Rows.Count, commentIndex + 1]];
            try
            {
                Excel.Range commentRangeResult;
                // Each pass searches the column again from its start. Clearing the found comment
                // removes that match, so the loop ends once Find returns null.
                do
                {
                    // xlComments searches comment text, and xlPart matches the header anywhere
                    // inside a comment.
                    commentRangeResult = commentRange.Find(_languageService.GetString("CompareResult"), Type.Missing,
                        XlFindLookIn.xlComments, XlLookAt.xlPart, XlSearchOrder.xlByRows, XlSearchDirection.xlNext, false, false, Type.Missing);
                    if (commentRangeResult != null)
                    {
                        commentRangeResult.ClearComments();
                        // The FindNext result is discarded. The next pass of the loop repeats Find
                        // instead.
                        commentRangeResult.FindNext(Type.Missing);
                    }
                } while (commentRangeResult != null);
            }
            catch (Exception ex)
            {
                // Any COM or search error is logged, and the remaining comparison comments are
                // left in place.
                LogService.Error(ex.Message);
            }
        }
    }
}
