/*
 * Writes Jira issues into an Excel worksheet, then patches single cells: key hyperlinks,
 * requirement paths, sorted link lists and cell comments built from Jira comments.
 * WriteToWorkSheet is the main path. It can expand the requirement path into Level1..LevelN
 * fields, clears the sheet, formats columns and writes the whole value grid in one range
 * assignment. When issues are passed to PopulateData, it records each issue's zero-based grid row
 * under "__xls__row__". Most other public methods read that row and add one to reach the Excel
 * row, so they depend on a prior body write. The "(not selectable req path)" entry sits in the
 * field list but is never an Excel column, so several column positions shift by one around it.
 */
using dotNETApiForJiraLib.Jira.Data;
using log4net;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Extentions;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;

namespace Vsto.Jira.Plugin.Excel.Backend
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Holds per-write state in fields; each WriteToWorkSheet call overwrites the worksheet,
    /// totals, key column, updater and base URL left by the previous one.
    /// </summary>
    internal class JiraToExcelWriter
    {
        #region field data
        /// <summary>
        /// Excel rows and columns are 1-based; together with FIRSTCOLUMN this marks the top-left
        /// header cell of the written grid.
        /// </summary>
        private const int FIRSTROW = 1;
        private const int FIRSTCOLUMN = 1;
        /// <summary>
        /// Header text searched in the first grid row to find the issue key column, and the field
        /// name used to place key hyperlinks.
        /// </summary>
        private const string KEYCOLUMNNAME = "Key";
        /// <summary>
        /// Prefix of the generated requirement-path level fields, e.g. "Level1", "Level2".
        /// </summary>
        private const string LEVEL = "Level";
        private const int ROWHEADEROFFSET = 1;
        private const int COLUMNHEADEROFFSET = 1;

        private readonly ILog _log;
        private readonly JiraIssueFieldsHelper _fieldsHelper;
        /// <summary>
        /// Extended at run time with the pseudo-field and Level definitions; later lookups for
        /// column formats and read-only headers see these additions.
        /// </summary>
        private readonly JiraIssueFieldDefinitions _fieldDefinitions;
        private readonly ILanguageHelper _languageHelper;

        private readonly IConfigurationHelper _configurationHelper;
        /// <summary>
        /// Set by WriteToWorkSheet and used by the private writing helpers; the public patch
        /// methods take their worksheet as a parameter instead.
        /// </summary>
        private Excel._Worksheet _worksheet;
        /// <summary>
        /// Grid size of the last written value array, header row included; FormatExcelColumn,
        /// PopulateData and SetReadOnlyFields size their ranges from these.
        /// </summary>
        private int _totalRows = 0;
        private int _totalColumns = 0;
        /// <summary>
        /// Zero-based column of the Key header in the value grid; 0 when no Key header was found.
        /// </summary>
        private int _issueKeyColumnPosition = 0;
        /// <summary>
        /// May be null; the writing loops and SetReadOnlyFields check it for cancellation.
        /// </summary>
        private IProgressUpdater _updater;
        /// <summary>
        /// Jira base address followed by "browse/", prefixed to each issue key for hyperlinks.
        /// </summary>
        private string _baseUrl;

        #endregion

        #region constructor
        /// <summary>
        /// Resolves logger, field helpers, language and configuration helpers from the static IoC
        /// container, which must be set up before an instance is created.
        /// </summary>
        public JiraToExcelWriter()
        {
            var container = VstoJiraApiIoC.Container;
            _log = container.GetInstance<ILog>();
            _fieldsHelper = container.GetInstance<JiraIssueFieldsHelper>();
            _fieldDefinitions = container.GetInstance<JiraIssueFieldDefinitions>();
            _languageHelper = container.GetInstance<ILanguageHelper>();
            _configurationHelper = container.GetInstance<IConfigurationHelper>();
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns includedFields after SplitUpReqPath may have changed it in place (split-up entry
        /// replaced by the pseudo-field, Level fields inserted), so the caller gets the field order
        /// actually written. Exceptions are logged and rethrown unchanged.
        /// </summary>
        public List<string> WriteToWorkSheet(Excel.Worksheet worksheet, List<JiraIssue> issues, List<string> includedFields, IProgressUpdater updater)
        {
            _worksheet = worksheet;

            try
            {
                // Progress without a total and with cancel disabled while the write is prepared.
                updater?.UpdateProgress(0, 0, _languageHelper.GetString("WritingBody"), allowCancel: false);

                //if we are replacing the 'not selectable req path' with requirements path in split-up mode
                SplitUpReqPath(includedFields, issues);

                // Must follow SplitUpReqPath, because the Level fields it inserts are among the
                // columns written here.
                WriteBody(issues, includedFields, updater);

                return includedFields;
            }
            catch (Exception ex)
            {
                _log.Error("Write Failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Rewrites cell values for issues already on the sheet, one COM call per cell. Row i of
        /// the value grid goes to the Excel row stored on issues[i]. The grid must therefore have
        /// one row per issue in the same order, and each issue must carry "__xls__row__".
        /// </summary>
        public void ManualWriteEntries(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {
            int offSetForExcelRowNumbers = 1; //array starts count at 0, excel-rows at 1
            var entries = _fieldsHelper.GetFieldsValues(fields, issues, PulseMessagePump, false);

            _totalRows = entries.GetLength(0);
            // A local count drives the inner loop; the _totalColumns field is not changed here.
            int _totalColumns = entries.GetLength(1);

            for (int i = 0; i < _totalRows; i++)
            {
                int excelRowIndex = ((int)issues[i].GetValue("__xls__row__") + offSetForExcelRowNumbers);
                for (int j = 0; j < _totalColumns; j++)
                {
                    worksheet.Cells[excelRowIndex, j + FIRSTCOLUMN].Value = entries[i, j];
                }
            }
        }

        /// <summary>
        /// Writes each issue's key into the Key column of its recorded row and adds a browse
        /// hyperlink. If an issue has no key, the cell is filled yellow with thin light-gray
        /// borders when highlightEmptyKey is set, and its fill is removed otherwise. The column is
        /// the position of "Key" in fields plus one, with no shift for the pseudo-field.
        /// </summary>
        public void AddKeysWithHyperlinks(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues, bool highlightEmptyKey)

        {
            var activeDns = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var baseUrl = $"{Convert.ToString(activeDns.JiraUri().AbsoluteUri)}browse/";

            foreach (JiraIssue issue in issues)
            {
                int issueKeyColumnPosition = fields.IndexOf(KEYCOLUMNNAME) + 1;
                int rowIndex = (int)issue.GetValue("__xls__row__") + 1;

                object key = null;

                // The cast requires a stored key to be a string.
                if (issue.TryGetValue("key", out key) && !string.IsNullOrWhiteSpace((string)key))
                {
                    worksheet.Cells[rowIndex, issueKeyColumnPosition].Value = key;
                    worksheet.Hyperlinks.Add(worksheet.Cells[rowIndex, issueKeyColumnPosition], $"{baseUrl}{key}");
                }
                else
                {
                    Excel.Range cellWithNoKey = (Excel.Range)worksheet.Cells[rowIndex, issueKeyColumnPosition];

                    if (highlightEmptyKey)
                    {
                        cellWithNoKey.Interior.Color = Excel.XlRgbColor.rgbYellow;
                        cellWithNoKey.Borders.Color = Excel.XlRgbColor.rgbLightGray;
                        cellWithNoKey.Borders.Weight = Excel.XlBorderWeight.xlThin;
                    }
                    else
                    {
                        cellWithNoKey.Interior.ColorIndex = Excel.XlColorIndex.xlColorIndexNone;
                    }
                }
            }
        }

        /// <summary>
        /// For each issue with a non-blank requirementPath, the Requirement Path cell may be
        /// overwritten with that value. ReplaceExcelRowNumberByRequirementPathByIssue decides when
        /// the cell is replaced.
        /// </summary>
        public void ReplaceExcelRowNumberByRequirementPath(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {
            foreach (JiraIssue issue in issues)
            {
                object requirementPath = null;

                if (issue.TryGetValue("requirementPath", out requirementPath) && !string.IsNullOrWhiteSpace((string)requirementPath))
                {
                    int requirementPathColumnPosition = fields.IndexOf("Requirement Path") + 1;
                    int rowIndex = (int)issue.GetValue("__xls__row__") + 1;
                    ReplaceExcelRowNumberByRequirementPathByIssue(worksheet, requirementPathColumnPosition, rowIndex, requirementPath);
                }
            }
        }

        /// <summary>
        /// Sorts the lines of the Web Links cell for issues with non-blank weblinks. The issue
        /// value only gates the call; the sorted text comes from the cell itself.
        /// </summary>
        public void ReplaceWebLinksOrderByTitle(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {
            foreach (JiraIssue issue in issues)
            {
                object requirementPath = null;

                if (issue.TryGetValue("weblinks", out requirementPath) && !string.IsNullOrWhiteSpace((string)requirementPath))
                {
                    int weblinkColumnPosition = fields.IndexOf("Web Links") + 1;
                    int rowIndex = (int)issue.GetValue("__xls__row__") + 1;

                    ReplaceWebLinksByIssue(worksheet, weblinkColumnPosition, rowIndex);
                }
            }
        }

        /// <summary>
        /// Works like ReplaceWebLinksOrderByTitle, but on the Confluence Links column and gated on
        /// the confluencelinks value.
        /// </summary>
        public void ReplaceConfluenceLinksOrderByTitle(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {
            foreach (JiraIssue issue in issues)
            {
                object requirementPath = null;

                if (issue.TryGetValue("confluencelinks", out requirementPath) && !string.IsNullOrWhiteSpace((string)requirementPath))
                {
                    int columnPosition = fields.IndexOf("Confluence Links") + 1;
                    int rowIndex = (int)issue.GetValue("__xls__row__") + 1;

                    ReplaceWebLinksByIssue(worksheet, columnPosition, rowIndex);
                }
            }
        }

        /// <summary>
        /// Reads the cell text, drops carriage returns, strips leading '[' and trailing ']' from
        /// each line and sorts the lines with the default string comparer. Lines containing '|' are
        /// wrapped in brackets again; other lines stay bare. Example: "[b|x]\r\n[a|y]" becomes
        /// "[a|y]\n[b|x]". With a single line, the cell gets back its original text without
        /// carriage returns.
        /// </summary>
        private void ReplaceWebLinksByIssue(Excel.Worksheet worksheet, int columnIndex, int rowIndex)
        {
            Excel.Range cellWithRequirementPath = (Excel.Range)worksheet.Cells[rowIndex, columnIndex];
            // The cell must hold a value for ToString to be called on it.
            string requirementCellContent = cellWithRequirementPath.Value.ToString();
            requirementCellContent = requirementCellContent.Replace("\r", "");

            //this merged cell multiple entries. let's sort them by their title
            var preReqs = requirementCellContent.Split('\n').ToList();
            List<string> orderByList = new List<string>();
            foreach (var preReq in preReqs)
            {
                // TrimStart and TrimEnd remove every leading or trailing bracket, not just one.
                orderByList.Add(preReq.TrimStart('[').TrimEnd(']'));
            }

            orderByList = orderByList.OrderBy(o => o).ToList();

            List<string> reqBack = new List<string>();
            foreach (var x in orderByList)
            {
                if (x.Contains("|"))
                {
                    reqBack.Add("[" + x + "]");
                }
                else
                {
                    reqBack.Add(x);
                }
            }

            worksheet.Cells[rowIndex, columnIndex].Value = reqBack.Count > 1 ? string.Join("\n", reqBack) : requirementCellContent;
        }

        /// <summary>
        /// Replaces the cell text with the issue's requirement path when any non-empty line of the
        /// cell is only digits or ends in '/'. Example: a cell holding "12" or "A/B/" is replaced,
        /// while "A/B" alone is left. Several matching lines write the same value again.
        /// </summary>
        private void ReplaceExcelRowNumberByRequirementPathByIssue(Excel.Worksheet worksheet, int columnIndex, int rowIndex, object requirementPath)
        {
            Excel.Range cellWithRequirementPath = (Excel.Range)worksheet.Cells[rowIndex, columnIndex];
            string _cellContent = cellWithRequirementPath.Value.ToString();


            foreach (string reqPath in Enumerable.ToList(_cellContent.Split('\n')))
            {
                if (!string.IsNullOrEmpty(reqPath))
                {
                    // The pattern also matches an empty string, but empty lines are filtered out
                    // just above.
                    if (Regex.IsMatch(reqPath, "^([0-9])*$") || reqPath.EndsWith("/"))
                    {
                        worksheet.Cells[rowIndex, columnIndex].Value = (string)requirementPath;
                    }
                }
            }
        }

        /// <summary>
        /// Fills each Level column from the issue's requirementPath: the Nth field starting with
        /// "Level" gets segment N of every path line, via GetValuesSplit. The loop only counts the
        /// Level fields and looks each column up by "Level" plus the counter, so the Level fields
        /// are expected to be numbered 1..n.
        /// </summary>
        public void ReplaceExcelRowNumberByRequirementPathWithSplit(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {
            foreach (JiraIssue issue in issues)
            {
                object requirementPath = null;
                if (issue.TryGetValue("requirementPath", out requirementPath) && !string.IsNullOrWhiteSpace((string)requirementPath))
                {
                    int levelCounter = 1;

                    foreach (string level in fields.Where(item => item.StartsWith(LEVEL)).ToList())
                    {
                        int splitColumn = fields.IndexOf(LEVEL + levelCounter) + 1;
                        int rowIndex = (int)issue.GetValue("__xls__row__") + 1;
                        string requirementPathSplit = GetValuesSplit(levelCounter, (string)requirementPath);
                        worksheet.Cells[rowIndex, splitColumn].Value = requirementPathSplit;
                        levelCounter++;
                    }
                }
            }
        }


        /// <summary>
        /// Builds the cell text for one level by taking segment cellIndex - 1 of each
        /// requirementPath line after splitting on '/'. Every line except the last ends with
        /// AppendLine, and a non-last line without that segment yields an empty line so rows stay
        /// aligned. For the last line, a missing segment throws IndexOutOfRangeException, which is
        /// caught, so nothing is appended. Example: "A/B\nC" with cellIndex 2 gives "B" plus a
        /// newline; with cellIndex 1 it gives "A", a newline, "C".
        /// </summary>
        private static string GetValuesSplit(int cellIndex, string requirementPath)
        {
            var reqPathList = Enumerable.ToList(requirementPath.Split('\n'));
            var rowCount = reqPathList.Count;
            StringBuilder reqPathSplit = new StringBuilder();
            int counter = 1;
            foreach (var reqPath in reqPathList)
            {
                var arrPathSplit = reqPath.Split('/');
                try
                {
                    if (arrPathSplit.Length > 0 && counter < rowCount && arrPathSplit.Length > (cellIndex - 1))
                    {
                        reqPathSplit.AppendLine((string.Format("{0}", arrPathSplit[cellIndex - 1])));
                    }
                    else if (arrPathSplit.Length > 0 && counter == rowCount)
                    {
                        reqPathSplit.Append((string.Format("{0}", arrPathSplit[cellIndex - 1])));
                    }
                    else
                    {
                        reqPathSplit.AppendLine();
                    }
                }
                catch (Exception)
                {
                }
                counter += 1;
            }
            return reqPathSplit.ToString();
        }


        /// <summary>
        /// Attaches a cell comment holding each issue's Jira comments to the Comments column,
        /// replacing any existing comment. Entries are matched to issues by key, case-insensitively
        /// under current-culture rules; entries without a matching issue are skipped.
        /// </summary>
        public void WriteJiraCommentsInExcelComments(Excel.Worksheet worksheet, Dictionary<string, CommentsResult> commentResult, List<JiraIssue> issues, List<string> fields, int maxComments)
        {
            if (!fields.Contains("Comments"))
            {
                return;
            }

            int offSetForExcelRowNumbers = 1;

            int notSelectableReqPathIndex = fields.IndexOf("(not selectable req path)");
            // The pseudo-field takes a slot in fields but no column, so when it precedes Comments
            // the zero-based index already equals the one-based Excel column. Example: [Key, (not
            // selectable req path), Comments] gives 2 + 0 = column 2, and [Key, Comments] gives 1
            // + 1 = column 2.
            var reqPathColumnCounter = notSelectableReqPathIndex >= 0 && fields.IndexOf("Comments") >= notSelectableReqPathIndex ? 0 : 1;

            int commentColumnPosition = fields.IndexOf("Comments") + reqPathColumnCounter;

            foreach (var commentEntry in commentResult)
            {
                var issue = issues.FirstOrDefault(m => string.Equals(m.GetKey(), commentEntry.Key, StringComparison.CurrentCultureIgnoreCase));
                if (issue != null)
                {
                    object excelRow = issue.GetValue("__xls__row__");
                    if (!string.IsNullOrWhiteSpace(excelRow.ToString()))
                    {
                        // The stored row must be an int for this cast.
                        int excelRowIndex = (int)excelRow + offSetForExcelRowNumbers;
                        var cellComment = ((Excel.Range)worksheet.Cells[excelRowIndex, commentColumnPosition]);
                        if (cellComment.Comment != null)
                        {
                            cellComment.ClearComments();
                        }

                        // Missing.Value leaves the comment text empty; FormatExcelComment fills it
                        // in.
                        var excelComment = cellComment.AddComment(Missing.Value);
                        FormatExcelComment(commentEntry.Value, excelComment, maxComments);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last maxComments comments in their original order. All comments are returned
        /// when maxComments is zero or negative or not exceeded. Example: comments 1..5 with max 2
        /// are reversed to 5..1, then 5 and 4 are taken and reversed back to 4, 5. The passed list
        /// is reversed in place, which is why FormatExcelComment passes a ToList() copy.
        /// </summary>
        private static List<Comment> GetCommentsMax(int maxComments, List<Comment> _comments)
        {
            if (maxComments > 0)
            {
                if (_comments.Count > maxComments)
                {
                    _comments.Reverse();
                    var comments2Add = _comments.GetRange(0, maxComments);
                    comments2Add.Reverse();
                    return comments2Add;
                }
            }
            return _comments;
        }

        /// <summary>
        /// Appends each selected comment at a running character offset: a bold author/date header,
        /// then the body in normal weight. Comment text positions are 1-based, so the offset starts
        /// at 1 and grows by each piece's length. Afterwards the shape is set to 500 points wide,
        /// auto-sized, then rescaled to cap its width.
        /// </summary>
        private static void FormatExcelComment(CommentsResult commentsResult, Excel.Comment excelComment, int maxComments)
        {
            int offSetForCommentText = 1; //excelComment.Text() starts counter by 1
            foreach (var comment in GetCommentsMax(maxComments, commentsResult.Comments.ToList()))
            {
                // The "f" format gives the current culture's long date with short time.
                string authorDate = $"{comment.Author.DisplayName} added a comment - {comment.Created:f} \n\n";
                string body = $"{comment.Body}\n\n";
                excelComment.Text(authorDate + body, offSetForCommentText, Missing.Value);
                excelComment.Shape.TextFrame.Characters(offSetForCommentText, offSetForCommentText + authorDate.Length).Font.Bold = true;
                offSetForCommentText += authorDate.Length;
                excelComment.Shape.TextFrame.Characters(offSetForCommentText, offSetForCommentText + body.Length).Font.Bold = false;
                offSetForCommentText += body.Length;
            }
            excelComment.Shape.Width = 500f;
            excelComment.Shape.TextFrame.AutoSize = true;
            RescaleCommentShape(excelComment, 500f);
        }

        /// <summary>
        /// Clears the Comments cell in each issue's recorded row; Range.Clear removes the value and
        /// formatting along with the comment. Does nothing when Comments is not among fields.
        /// </summary>
        public void DeleteCommentsFromWorksheet(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues, bool highlightEmptyKey)
        {
            int offSetForExcelRowNumbers = 1; //array starts count at 0, excel-rows at 1
            int offSetForExcelColumnNumbers = 1;

            if (fields.Contains("Comments"))
            {
                foreach (JiraIssue issue in issues)
                {
                    int columnIndex = fields.IndexOf("Comments") + offSetForExcelColumnNumbers;
                    int excelRowIndex = ((int)issue.GetValue("__xls__row__") + offSetForExcelRowNumbers);

                    var cellComment = ((Excel.Range)worksheet.Cells[excelRowIndex, columnIndex]);
                    cellComment.Clear();
                }
            }
        }

        /// <summary>
        /// Auto-size can widen the shape past the limit. Wider shapes are set back to the limit and
        /// their height grows to hold the rewrapped text. Example: width 1000 with a limit of 500
        /// gives factor 2, so the width becomes 500 and the height is scaled by 1.4 from the
        /// top-left corner. Narrower shapes are left as they are.
        /// </summary>
        private static void RescaleCommentShape(Excel.Comment comment, float maxCommentWidth)
        {
            float originalWidth = comment.Shape.Width;
            if (originalWidth < maxCommentWidth)
            {
                return;
            }

            float reciprocalFactor = originalWidth / maxCommentWidth;
            comment.Shape.Width = maxCommentWidth;
            comment.Shape.ScaleHeight(reciprocalFactor * 0.7f, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoScaleFrom.msoScaleFromTopLeft);
        }

        /// <summary>
        /// Rebuilds the combined requirement path from each issue's Level values and writes it into
        /// the pseudo-field's column, reversing the split done by SplitUpReqPath. Only issues with
        /// a recorded row are written. The number of levels is the count of fields starting with
        /// "Level".
        /// </summary>
        public void AddNotSelectableReqPath(Excel.Worksheet worksheet, List<string> fields, List<JiraIssue> issues)
        {

            int offSetForExcelRowNumbers = 1; //array starts count at 0, excel-rows at 1
            int offSetForExcelColumnNumbers = 1;
            var assumedLevelCount = fields.Count(m => m.StartsWith(LEVEL));

            foreach (JiraIssue createdIssue in issues)
            {
                var reqPathLines = new Dictionary<int, string>();
                int reqPathColumn = fields.IndexOf("(not selectable req path)") + offSetForExcelColumnNumbers;
                if (createdIssue.ContainsKey("__xls__row__"))
                {
                    int excelRowIndex = ((int)createdIssue.GetValue("__xls__row__") + offSetForExcelRowNumbers);
                    PrepareRequirementPathLines(fields, assumedLevelCount, createdIssue, reqPathLines);
                    UpdateWorksheetWithCombinedRequirementPath(worksheet, reqPathLines, reqPathColumn, excelRowIndex);
                }
            }
        }

        /// <summary>
        /// Walks levels 1..assumedLevelCount in order. Level 1 must come first, because it creates
        /// the entries that higher levels append to. A level is used only when its field is
        /// selected and the issue holds a non-blank string for it.
        /// </summary>
        private void PrepareRequirementPathLines(List<string> fields, int assumedLevelCount, JiraIssue createdIssue, Dictionary<int, string> reqPathLines)
        {
            for (int i = 1; i <= assumedLevelCount; i++)
            {
                if (fields.FirstOrDefault(m => m == (LEVEL + i.ToString())) != null && createdIssue.TryGetValue(LEVEL + i.ToString(), out object levelObj) && !string.IsNullOrWhiteSpace((string)levelObj))
                {
                    var level = (string)levelObj;
                    string[] levelSplit = level.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                    ForEachlevel(reqPathLines, i, levelSplit);
                }
            }
        }

        /// <summary>
        /// Empty lines are skipped and do not advance the counter, so paragraph numbers count
        /// non-empty lines only.
        /// </summary>
        private void ForEachlevel(Dictionary<int, string> reqPathLines, int i, string[] levelSplit)
        {
            int paragraphCounter = 0; //every paragraph in this levels shall be tracked to be able to combine it with the paragraphs on upper level.
            foreach (string levelPara in levelSplit)
            {
                if (!string.IsNullOrEmpty(levelPara))
                {
                    UpdateReqPathLinesByLevel(reqPathLines, i, paragraphCounter, levelPara);
                    paragraphCounter++;
                }
            }
        }

        /// <summary>
        /// Paragraph n of level 1 creates entry n; paragraph n of a higher level appends "/" and
        /// its text to entry n. For higher levels, entry n must already exist, or the indexer
        /// throws KeyNotFoundException. Example: Level1 "A\nC" with Level2 "B" gives {0: "A/B", 1:
        /// "C"}.
        /// </summary>
        private void UpdateReqPathLinesByLevel(Dictionary<int, string> reqPathLines, int i, int paragraphCounter, string levelPara)
        {
            if (i == 1)
            { //if first level, just add
                reqPathLines.Add(paragraphCounter, levelPara);
            }
            else
            { //if not first level, then add, but split and combine with upper level.
                reqPathLines[paragraphCounter] = reqPathLines[paragraphCounter] + "/" + levelPara;
            }
        }

        /// <summary>
        /// Joins the entries with "\n" and drops the final separator, so {0: "A/B", 1: "C"} becomes
        /// "A/B\nC". With no entries, the cell is not touched.
        /// </summary>
        private void UpdateWorksheetWithCombinedRequirementPath(Excel.Worksheet worksheet, Dictionary<int, string> reqPathLines, int columnIndex, int rowIndex)
        {
            string combinedReqPathLine = "";
            foreach (var reqPathLine in reqPathLines)
            {
                combinedReqPathLine += reqPathLine.Value + "\n"; //assemble it single-line to be able to place it in the worksheet
            }

            if (!string.IsNullOrEmpty(combinedReqPathLine))
            {
                worksheet.Cells[rowIndex, columnIndex].Value = combinedReqPathLine.Substring(0, combinedReqPathLine.Length - 1);
            }
        }

        /// <summary>
        /// Prepares the requirement-path split before writing, and runs only when the split-up
        /// entry or the pseudo-field is selected. It swaps the split-up choice for the pseudo-field
        /// and registers that field's definition once. It then derives Level values on every issue
        /// that has requirementPath and inserts as many Level fields as the deepest path needs.
        /// </summary>
        private void SplitUpReqPath(List<string> includedFields, List<JiraIssue> issues)
        {
            if (!(includedFields.Contains("Requirement Path(split - up)") || includedFields.Contains("(not selectable req path)")))
            { //if not selected, this is not relevant.
                return;
            }

            int reqPathIndex = GetReqPathIndex(includedFields);

            if (_fieldDefinitions.All(m => m.FieldPath != "(not selectable req path)"))
            {
                _fieldDefinitions.Add(new JiraIssueFieldDefinition
                {
                    FieldType = FieldType.String,
                    IncludeInRequest = false,
                    FieldName = "(not selectable req path)",
                    FieldPath = "(not selectable req path)",
                    DataFormatter = new StringDataFormatter()
                });
            }

            // Keys 1..depth map to field names "Level1".."LevelN"; the dictionary is shared across
            // all issues, so it ends at the deepest depth found.
            Dictionary<int, string> levels = new Dictionary<int, string>(); //this variable stores the maximum level count of Req Path Hirarchy

            foreach (var issue in issues)
            {
                object reqPathObj;
                if (issue.TryGetValue("requirementPath", out reqPathObj))
                {
                    if (reqPathObj == null)
                    {
                        // A null path is treated as empty, which still gives the issue a Level1
                        // entry with an empty value.
                        reqPathObj = string.Empty;
                    }

                    ProcessRequirementPathsLevels(levels, issue, reqPathObj);
                }
            }

            AddRequirementPathLevelsToFieldDefinitions(includedFields, reqPathIndex, levels); //build up our levels in the GUI fields (field-selection)
        }

        //This function fills the arrays that hold the values based on the levels 
        private void ProcessRequirementPathsLevels(Dictionary<int, string> levels, JiraIssue issue, object val)
        {
            string reqPathVal = (string)val;

            // Stores the raw path under the pseudo-field name; Add throws if the issue already
            // holds that key, so each issue can pass through here only once.
            issue.Add("(not selectable req path)", reqPathVal);
            string[] seperatedRequirementPathsByBreak = reqPathVal.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            string newLines = "";
            // Deepest line seen so far in this issue; a later, shallower line pads the deeper
            // Level values with an empty line.
            int maxLevelCount = 0;
            foreach (var ss in seperatedRequirementPathsByBreak)
            {
                var s = ss;
                if (s.Length > 0)
                {
                    s = s + "/"; //happens if first level is empty
                }
                // Example: "A/B" becomes "A/B/" and splits into "A", "B", "", which is three
                // levels with the last one empty. An empty line splits into one empty level.
                var pathLevelArray = s.Split('/');
                var currentIssueLevelCount = GetLevelCounter(levels, issue, newLines, pathLevelArray);

                if (maxLevelCount < currentIssueLevelCount)
                {
                    maxLevelCount = currentIssueLevelCount; //We have to ensure that we have the maximum count of levels. Otherwise we cannot generate the fields.
                }

                for (int workStackThroughLevels = currentIssueLevelCount + 1; workStackThroughLevels <= maxLevelCount; workStackThroughLevels++)
                {
                    if (issue.ContainsKey(string.Format("Level{0}", workStackThroughLevels)))
                    {
                        issue[string.Format("Level{0}", workStackThroughLevels)] += "\n"; //ensures that all entries are in the same rows. we need to have this here to avoid row shifts later.
                    }
                }
                // Counts processed lines; a Level key first created on a later line is prefixed
                // with these breaks so its text lands on the matching line.
                newLines += "\r\n";
            }
        }

        /// <summary>
        /// Appends each segment to the issue's Level value of the same position and returns the
        /// segment count. The shared levels dictionary gains an entry whenever a deeper level than
        /// any seen before appears.
        /// </summary>
        private int GetLevelCounter(Dictionary<int, string> levels, JiraIssue issue, string newLines, string[] pathLevelArray)
        {
            int counter = 0;
            foreach (string pathLevel in pathLevelArray)
            {
                counter += 1;
                if (levels.Count < counter)
                {
                    levels.Add(counter, string.Format("Level{0}", counter));
                }

                if (issue.ContainsKey(string.Format("Level{0}", counter)))
                {
                    issue[string.Format("Level{0}", counter)] += "\n" + pathLevel; //if we do level-split, we have multiple paths per cell. Add them below each other.
                }
                else
                {
                    issue.Add(string.Format("Level{0}", counter), newLines + pathLevel); //But the first one need to have all the linkebreaks in front added to ensure the correct line in this cell.
                }
            }
            return counter;
        }

        /// <summary>
        /// Returns the list position of the pseudo-field. When only "Requirement Path(split - up)"
        /// is present, that entry is replaced in place by the pseudo-field, so the position stays
        /// the same and includedFields changes. One of the two entries must be present; otherwise
        /// IndexOf gives -1 and RemoveAt throws.
        /// </summary>
        public static int GetReqPathIndex(List<string> includedFields)
        {
            int reqPathIndex = includedFields.IndexOf("(not selectable req path)");
            if (!includedFields.Contains("(not selectable req path)"))
            {
                //if we are not in manual mode, the fields are sent from the client without this entry. therefore, we need to store it for later.
                reqPathIndex = includedFields.IndexOf("Requirement Path(split - up)");
                includedFields.RemoveAt(reqPathIndex);
                includedFields.Insert(reqPathIndex, "(not selectable req path)");
            }

            return reqPathIndex;
        }

        /// <summary>
        /// Inserts each missing Level field into includedFields. Level1 goes at reqPathIndex, which
        /// pushes the pseudo-field right, and each higher level goes just after the previous one.
        /// Example: [Key, (not selectable req path), Summary] with levels 1 and 2 becomes [Key,
        /// Level1, Level2, (not selectable req path), Summary]. New Level fields get a List-typed
        /// definition when none exists, which SetReadOnlyFields does not shade.
        /// </summary>
        public void AddRequirementPathLevelsToFieldDefinitions(List<string> includedFields, int reqPathIndex, Dictionary<int, string> levels)
        {
            foreach (var level in levels)
            {
                if (!includedFields.Contains(level.Value))
                {
                    includedFields.Insert(level.Key > 1 ? includedFields.IndexOf(LEVEL + (level.Key - 1).ToString()) + 1 : reqPathIndex, level.Value);

                    if (_fieldDefinitions.All(m => m.FieldPath != level.Value))
                    {
                        _fieldDefinitions.Add(new JiraIssueFieldDefinition
                        {
                            FieldType = FieldType.List,
                            IncludeInRequest = false,
                            FieldName = level.Value,
                            FieldPath = level.Value,
                            DataFormatter = new StringDataFormatter()
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Clears the sheet and writes the complete grid, leaving the pseudo-field out of the
        /// values. GetFieldsValues is called with true, and row 0 of its result is treated as the
        /// header row, where the Key header is searched. Screen updating is off while formatting
        /// and writing and is switched back on at the end.
        /// </summary>
        private void WriteBody(List<JiraIssue> issues, List<string> includedFields, IProgressUpdater updater)
        {
            var data = _fieldsHelper.GetFieldsValues(includedFields.Where(f => f != "(not selectable req path)").ToList(), issues, PulseMessagePump, true); // a pseudo-field, not an Excel column
            var application = (Excel.Application)ExcelActiveObject();
            _totalRows = data.GetLength(0);
            _totalColumns = data.GetLength(1);
            // Read once per write rather than once per hyperlink.
            _baseUrl = $"{Convert.ToString(_configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri().AbsoluteUri)}browse/";
            // Must be set before FormatExcelColumns, which skips all formatting when _updater is
            // null.
            _updater = updater;
            // Deletes all rows, so the values, formats and hyperlinks of a previous write are gone
            // before formatting starts.
            ClearWorksheet();
            application.ScreenUpdating = false;

            FormatExcelColumns(includedFields, updater);

            // An empty result is replaced by a blank 1x4 grid, so the header range and autofilter
            // below still have cells.
            if (this._totalRows < 1 || this._totalColumns < 1)
            {
                _log.ErrorFormat("Write data is faulted. \r\n Data Entries: {0} \r\n Fields: {1}", data.GetLength(0), string.Join(",", includedFields));
                _totalColumns = 4;
                _totalRows = 1;
                data = new object[_totalRows, _totalColumns];
            }

            // Issues are passed only when Comments is selected; that records each issue's grid row
            // for WriteJiraCommentsInExcelComments.
            LoggingHelper.ExecuteAction(() =>
            {
                if (includedFields.Contains("Comments"))
                {
                    PopulateData(data, issues);
                }
                else
                {
                    PopulateData(data);
                }

            }, "writing data retrieved from Jira into Excel");

            this._issueKeyColumnPosition = FindKeyColumnPosition(data);

            SetReadOnlyFields(includedFields);

            // Wraps and filters the header row across all written columns.
            var rng = _worksheet.Range[_worksheet.Cells[1, 1], _worksheet.Cells[1, this._totalColumns]];
            rng.WrapText = true;
            rng.AutoFilter();

            application.ScreenUpdating = true;
        }

        /// <summary>
        /// Returns null if reaching the application through the worksheet throws.
        /// </summary>
        private object ExcelActiveObject()
        {
            try
            {
                return _worksheet.Application;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Paints the header row light gray with black borders, then darkens the headers whose
        /// definition is String-typed. The pseudo-field is dropped from the list first, so list
        /// positions line up with Excel columns. The loop runs only while an updater is set and not
        /// cancelled.
        /// </summary>
        private void SetReadOnlyFields(List<string> includedFields)
        {
            List<string> excelColumns = new List<string>();
            foreach (string field in includedFields)
            {
                if (field != "(not selectable req path)")
                { //we need to exclude this, since it is a pesudo-field that does not exist in excel. We need to iterate though all written columns later!
                    excelColumns.Add(field);
                }
            }

            Excel.Range readOnlyHeaderTopLeft = (Excel.Range)_worksheet.Cells[FIRSTROW, FIRSTCOLUMN];
            Excel.Range readOnlyHeaderBottomRight = (Excel.Range)_worksheet.Cells[FIRSTROW, _totalColumns];
            Excel.Range readOnlyHeader = _worksheet.Range[readOnlyHeaderTopLeft, readOnlyHeaderBottomRight];
            int counter = 0;

            // The color of the column must be re-set.
            SetColors(readOnlyHeader);
            while ((counter < _totalColumns) && counter < excelColumns.Count && (_updater != null && !_updater.IsCancelled))
            {
                PulseMessagePump();
                var field = excelColumns[counter];
                var readOnlyColumn = _fieldDefinitions.FirstOrDefault(o => o.FieldName == field);
                if (readOnlyColumn != null && readOnlyColumn.FieldType == FieldType.String)
                {
                    readOnlyHeaderTopLeft = (Excel.Range)_worksheet.Cells[FIRSTROW, counter + 1];
                    _worksheet.Range[readOnlyHeaderTopLeft, readOnlyHeaderTopLeft].Interior.Color = Excel.XlRgbColor.rgbDarkGray;
                }
                counter++;
            }
        }

        /// <summary>
        /// AutoFilterMode is reset so the AutoFilter call at the end of WriteBody starts from an
        /// unfiltered sheet.
        /// </summary>
        private void ClearWorksheet()
        {
            _worksheet.Rows.EntireRow.Delete();
            _worksheet.AutoFilterMode = false;
        }

        private static void SetColors(dynamic writeRange)
        {
            writeRange.Interior.Color = Excel.XlRgbColor.rgbLightGray;
            writeRange.Borders.Color = Excel.XlRgbColor.rgbBlack;
            writeRange.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
        }

        /// <summary>
        /// Copies fieldData into a new grid, turning nulls into empty strings, and assigns the
        /// whole grid to the sheet in one Value2 call starting at A1. Along the way it records each
        /// issue's grid row when issues are given, and adds key hyperlinks on data rows. Both loops
        /// stop once IsNullOrCancelled reports true; the grid assigned afterwards holds whatever
        /// was copied by then.
        /// </summary>
        public void PopulateData(object[,] fieldData, List<JiraIssue> issues = null)
        {
            _issueKeyColumnPosition = FindKeyColumnPosition(fieldData);

            object[,] writeData = new object[_totalRows, _totalColumns];
            for (int i = 0; i < _totalRows; i++)
            {
                for (int j = 0; j < _totalColumns; j++)
                {
                    SetFieldDataEmpty(fieldData, i, j);

                    writeData[i, j] = fieldData[i, j];

                    // Grid row i is Excel row i + 1 because row 0 is the header, which is why
                    // readers of "__xls__row__" add one.
                    SetExcelRowKey(fieldData, issues, writeData, i, j);

                    AddHyperLink(writeData, i, j);

                    if (IsNullOrCancelled())
                    {
                        break;
                    }
                }
                _updater?.UpdateProgress(i, _totalRows - 1, "Writing Data", allowCancel: false);
                PulseMessagePump();

                if (IsNullOrCancelled())
                {
                    break;
                }
            }

            // One range assignment of the whole array avoids a COM round trip per cell.
            Excel.Range topLeft = _worksheet.Cells[FIRSTROW, FIRSTCOLUMN] as Excel.Range;
            Excel.Range bottomRight = _worksheet.Cells[_totalRows, _totalColumns] as Excel.Range;
            _worksheet.Range[topLeft, bottomRight].Value2 = writeData;
        }

        /// <summary>
        /// Nulls become empty strings in the source array itself.
        /// </summary>
        private void SetFieldDataEmpty(object[,] fieldData, int row, int column)
        {
            if (fieldData[row, column] == null)
            {
                fieldData[row, column] = string.Empty;
            }
        }

        /// <summary>
        /// Stores the zero-based grid row on the issue whose key equals the Key-column text; text
        /// matching no issue is ignored.
        /// </summary>
        private void SetExcelRowKey(object[,] fieldData, List<JiraIssue> issues, object[,] data, int row, int column)
        {
            if (issues != null)
            {
                if (column == this._issueKeyColumnPosition && data[row, column] is string)
                {
                    var issue = issues.FirstOrDefault(m => m.GetKey() == (string)fieldData[row, column]);
                    issue?.SetValue("__xls__row__", row);
                }
            }
        }

        /// <summary>
        /// Grid position (row, column) maps to Excel cell (row + 1, column + 1).
        /// </summary>
        private void AddHyperLink(object[,] data, int row, int column)
        {
            if (IsHyperlinkAndRowColumn(row, column))
                _worksheet.Hyperlinks.Add(_worksheet.Cells[row + 1, column + 1], _baseUrl + data[row, column]?.ToString());
        }

        /// <summary>
        /// True when no updater is set, or when the user cancelled.
        /// </summary>
        private bool IsNullOrCancelled()
        {
            return _updater == null || _updater.IsCancelled;
        }

        /// <summary>
        /// Hyperlinks are added only when the active configuration enables them, never on the
        /// header row (row 0), and only in the key column.
        /// </summary>
        private bool IsHyperlinkAndRowColumn(int row, int column)
        {
            return _configurationHelper.GetCurrentlySelectedConfigurationFromSession().Display.ShowIssueKeyHyperlink
                                    && row > 0
                                    && column == this._issueKeyColumnPosition;
        }

        /// <summary>
        /// Searches the header row for "Key" and returns 0 when it is missing, so the first column
        /// is then treated as the key column.
        /// </summary>
        private int FindKeyColumnPosition(object[,] fieldData)
        {
            for (int i = 0; i < _totalColumns; i++)
            {
                if (Equals(fieldData[0, i], KEYCOLUMNNAME))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Applies number formats column by column with progress, skipping fields without a
        /// definition. Once the pseudo-field is met, addOne stays set, and that field and every
        /// later one are formatted one column to the left, since the pseudo-field has no column of
        /// its own. Nothing is formatted when _updater is null; only the final progress call runs.
        /// </summary>
        private void FormatExcelColumns(List<string> fields, IProgressUpdater updater)
        {
            int counter = 0;

            bool addOne = false;

            if (_updater != null)
            {
                do
                {
                    var fieldDef = _fieldDefinitions.FirstOrDefault(o => o.FieldName == fields[counter]);
                    if (fieldDef != null)
                    {
                        updater.UpdateProgress(counter, fields.Count, "Formatting Columns", allowCancel: false);

                        if (fieldDef.FieldName == "(not selectable req path)")
                        {
                            addOne = true;
                        }

                        int counterCorrected = addOne ? counter - 1 : counter;
                        FormatExcelColumn(fieldDef, counterCorrected);
                    }
                    counter++;
                } while (counter < fields.Count && !_updater.IsCancelled);
            }

            updater?.UpdateProgress(counter, fields.Count, "Formatting Columns", allowCancel: false);
        }

        /// <summary>
        /// Wraps text and applies the definition's number format to rows 1.._totalRows of column
        /// counter + 1, then caps a column width via SetMaxColumnWidth.
        /// </summary>
        private void FormatExcelColumn(JiraIssueFieldDefinition fieldDef, int counter)
        {
            Excel.Range excelDataTopLeft = null;
            Excel.Range excelDataBottomRight = null;

            var currentColumn = counter + 1;

            PulseMessagePump();

            if (fieldDef != null)
            {
                excelDataTopLeft = (Excel.Range)_worksheet.Cells[FIRSTROW, currentColumn];
                excelDataBottomRight = (Excel.Range)_worksheet.Cells[_totalRows, currentColumn];
                var excelData = _worksheet.Range[excelDataTopLeft, excelDataBottomRight];
                excelData.WrapText = true;

                var excelFormat = ParseDataFormat(fieldDef.DataFormatter.ExcelFormat);
                excelData.Cells.NumberFormat = CreateFormatString(excelFormat);

                SetMaxColumnWidth(counter);
            }
        }

        /// <summary>
        /// Caps the width of column currentColumn at 60 and turns on wrapping; narrower columns
        /// keep their width.
        /// </summary>
        private void SetMaxColumnWidth(int currentColumn)
        {
            Excel.Range autoFitWidthColumn = (Excel.Range)this._worksheet.Columns[currentColumn];

            if (autoFitWidthColumn.EntireColumn.ColumnWidth > 60)
            {
                autoFitWidthColumn.EntireColumn.ColumnWidth = 60;
            }

            autoFitWidthColumn.WrapText = true;
        }

        /// <summary>
        /// Maps a Dataformat to an Excel number format string. Group and decimal separators come
        /// from the invariant culture, so Decimal gives "#,##0.00". Date uses the current culture's
        /// short date pattern, and an unlisted value gives an empty string.
        /// </summary>
        private string CreateFormatString(Dataformat excelFormat)
        {
            string digit_delimiter = CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator; // NumberFormat takes the English codes
            string decimal_seperator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

            string formatString = "";
            switch (excelFormat)
            {
                case Dataformat.Date:
                    formatString = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    break;
                case Dataformat.DateTime:
                    formatString = "MM/dd/yyyy hh:mm:ss";
                    break;
                case Dataformat.Decimal:
                    formatString = $"#{digit_delimiter}##0{decimal_seperator}00";
                    break;
                case Dataformat.Number:
                    formatString = $"#{digit_delimiter}##0";
                    break;
                case Dataformat.Text:
                    formatString = "@";
                    break;
                case Dataformat.General:
                    formatString = "General";
                    break;
            }

            return formatString;
        }

        /// <summary>
        /// Compares the formatter's value with each predefined format using object ==, which
        /// compares references. Later checks win, and Text is returned when none matches.
        /// </summary>
        private Dataformat ParseDataFormat(object excelFormat)
        {
            Dataformat resultDataformat = Dataformat.Text;

            if (excelFormat == (object)DataFormatPredefined.FormatDate)
            {
                resultDataformat = Dataformat.Date;
            }
            if (excelFormat == (object)DataFormatPredefined.FormatDateTime)
            {
                resultDataformat = Dataformat.DateTime;
            }
            if (excelFormat == (object)DataFormatPredefined.FormatDecimal)
            {
                resultDataformat = Dataformat.Decimal;
            }
            if (excelFormat == (object)DataFormatPredefined.FormatNumber)
            {
                resultDataformat = Dataformat.Number;
            }
            if (excelFormat == (object)DataFormatPredefined.FormatGeneral)
            {
                resultDataformat = Dataformat.General;
            }

            return resultDataformat;
        }

        /// <summary>
        /// Application here is the Windows Forms class; DoEvents handles pending window messages
        /// during the long write loops.
        /// </summary>
        private static void PulseMessagePump()
        {
            Application.DoEvents();
        }
        #endregion
    }
}
