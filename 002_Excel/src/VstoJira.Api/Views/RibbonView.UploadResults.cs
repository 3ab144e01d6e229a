/*
 * Posts the Excel rows to Jira and reconciles the results. It merges the results of two save paths
 * into one export result, then writes issue keys and link changes back into the active worksheet's
 * "Issue Links" column. It shows the combined result in a modal dialog and raises SuccessfulPost
 * afterwards. JiraResult blocks on the save task, so it must run after that task has been started;
 * CreateIssueData and the link rewriting mutate the shared result objects in place.
 */
using dotNETApiForJiraLib;
using dotNETApiForJiraLib.Jira.CreateData;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Screens;
using VstoJira.Plugin.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using JiraIssue = VstoJira.Api.JiraModels.JiraIssue;

namespace VstoJira.Api.Views
{
    public partial class RibbonView
    {
        #region internals

        /// <summary>
        /// Blocks on the save task's result, so the caller should be prepared for this to wait
        /// until the save finishes. Issue-link cells are rewritten before UnifyResults, and that
        /// runs before the dialog is shown. SuccessfulPost fires only after the modal dialog
        /// closes, carrying the user's update-data choice.
        /// </summary>
        void JiraResult(JiraIOResult<JiraExportConfiguration> result,
            JiraPosterResultForm jiraIoResults,
            DateTime durationBegin,
            List<string> originalFields, Task<JiraIOResult<JiraProjectExportResult>> taskSaveToJira)
        {
            var resSave = taskSaveToJira.Result;

            // An empty originalFields list leaves the configuration's current fields in place.
            if (originalFields.Any())
            {
                result.Data.Fields = originalFields;
            }

            if (!string.IsNullOrEmpty(result.Message))
            {
                // Appends the configuration message on a new line after the save message, so both
                // are shown.
                resSave.Message = string.Format("{0}\n{1}", resSave.Message, result.Message);
            }

            var durationEnd = DateTime.UtcNow;
            resSave.Duration = durationEnd.Subtract(durationBegin);

            // Inverted-relation link cells are updated only when at least one result concerns an
            // issue link.
            if (resSave.Data.IOResults.Any(x => x.IsIssueLinkResult))
            {
                jiraIoResults.ShowIssueLinkWarning();
                UpdateIssueLinkCellsInvertedRelation(resSave.Data.IOResults, result);
            }

            resSave.Data.IOResults = UnifyResults(resSave.Data.IOResults);

            jiraIoResults.ExportResult = resSave;

            jiraIoResults.TopMost = true;
            jiraIoResults.ShowDialog();

            SuccessfulPost?.Invoke(result.Data.Fields, resSave.Data.CreatedIssues.Select(o => o.Data).ToList(), resSave.Data.IOResults.Select(o => o.Data).ToList(), jiraIoResults.IsUpdateDataChecked());
        }

        // creating full result of tasksave of t4j and create which must hold datas from both to show in new screen
        static void CreateIssueData(List<JiraIOResult<JiraIssue>> resultsT4J,
                                    JiraProjectExportResult resCreateData,
                                    Task<JiraIOResult<JiraProjectExportResult>> taskSaveToJira)
        {
            if (resCreateData != null)
            {
                foreach (var createdIssue in resCreateData.CreatedIssues)
                {
                    taskSaveToJira.Result.Data.CreatedIssues.Add(createdIssue);

                    try
                    {
                        // First throws when no IO result has this key; the empty catch turns that
                        // into keeping the created issue with nothing removed.
                        var isseMask = taskSaveToJira.Result.Data.IOResults.First(m => m.Data[VstoConstants.key] == createdIssue.Data[VstoConstants.key]);
                        if (isseMask.Status != JiraIOStatus.Incomplete && isseMask.Status != JiraIOStatus.Error)
                        {
                            taskSaveToJira.Result.Data.IOResults.Remove(isseMask);
                        }
                    }
                    catch { }

                }
                foreach (var createdIssue2 in resCreateData.IOResults)
                {
                    taskSaveToJira.Result.Data.IOResults.Add(createdIssue2);
                }
            }
            if (resultsT4J != null)
            {
                foreach (var row in resultsT4J)
                {
                    taskSaveToJira.Result.Data.IOResults.Add(row);
                }
            }
        }

        static void UpdateNumericalReferencesToIssueLinks(JiraIOResult<JiraExportConfiguration> result)
        {
            ReplaceNumericalReferencesInIssueLinksOfListOfIssues(result.Data.Fields, result.Data.Issues);
        }

        static void ReplaceNumericalReferencesInIssueLinksOfListOfIssues(List<string> fields, List<JiraIssue> issues)
        {
            foreach (JiraIssue issue in issues)
            {
                ReplaceNumericalReferencesInIssueLinkOfIssue(fields, issues, issue);
            }
        }

        /// <summary>
        /// Each link tag holds an Excel row number typed by the user. A tag of "5" matches the
        /// issue whose KeyForExcelRow is 4, and the tag is replaced with that issue's key. Any
        /// issue carrying a non-null link list is then written back to the sheet, even if nothing
        /// matched.
        /// </summary>
        static void ReplaceNumericalReferencesInIssueLinkOfIssue(List<string> fields, List<JiraIssue> issues, JiraIssue issue)
        {
            int linkedRowIndex = -1;
            if (issue.ContainsKey(KeyForIssueLinks) && issue[KeyForIssueLinks] != null)
            {
                var issueLinks = (List<Dictionary<string, object>>)issue[KeyForIssueLinks];
                foreach (var issueLinkEntry in issueLinks)
                {
                    var tag = (Dictionary<string, object>)issueLinkEntry[KeyForTag];
                    // When parsing fails, TryParse sets linkedRowIndex to 0, so the match below
                    // looks for excel row -1.
                    int.TryParse(tag[KeyForIssueKey].ToString(), out linkedRowIndex);
                    foreach (var linkedIssue in issues)
                    {
                        if ((int)linkedIssue[KeyForExcelRow] == linkedRowIndex - 1)
                        {
                            tag[KeyForIssueKey] = linkedIssue.GetKey();
                        }
                    }
                    issueLinkEntry[KeyForTag] = tag;
                }
                issue[KeyForIssueLinks] = issueLinks;

                ReplaceIssueLinksExcelRowNumberByIssueKey(fields, issue);
            }
        }

        /// <summary>
        /// Converts the issue's link list to text and targets its cell on the active sheet. Both
        /// indexes are shifted by one because Excel's Cells is 1-based, and the row additionally
        /// skips past the header.
        /// </summary>
        public static void ReplaceIssueLinksExcelRowNumberByIssueKey(List<string> fields, JiraIssue issue)
        {
            dynamic excelSheet = Globals.ThisAddIn.Application.ActiveSheet;

            string issueLinks = null;
            object issueLinksObject;
            if (issue.TryGetValue(KeyForIssueLinks, out issueLinksObject))
            {
                issueLinks = IssueLinkDataFormatter.ConvertIssueLinkValuesToString(issueLinksObject);
            }
            else
            {
                issueLinks = issue.GetValue(KeyForIssueLinks) as string ?? String.Empty;
            }
            var columnIndex = fields.IndexOf("Issue Links") + 1;
            var rowIndex = ((int) issue.GetValue(KeyForExcelRow)) + 1;

            ReplaceExcelRowNumberByIssueKey(excelSheet, columnIndex, rowIndex, issueLinks);
        }

        /// <summary>
        /// The cell is overwritten only when it still holds numeric row references. In "Blocks:12",
        /// the segment "12" matches. The pattern's * also accepts an empty segment, so "Blocks:"
        /// counts as numeric too. Cells already holding keys only are left unchanged.
        /// </summary>
        static void ReplaceExcelRowNumberByIssueKey(Microsoft.Office.Interop.Excel.Worksheet worksheet, int columnIndex, int rowIndex, string issueLinks)
        {
            var cell = worksheet.Cells[rowIndex, columnIndex] as Microsoft.Office.Interop.Excel.Range;
            if (cell == null) { return; }
            if (cell != null && cell.Value != null)
            {
                string sOldLinks = cell.Value.ToString();
                if (!string.IsNullOrEmpty(sOldLinks))
                {
                    var cellValueIsIssueLinkNumber = sOldLinks.Split('\n').ToList().Any(i => i.Split(':').Any(j => Regex.IsMatch(j.Trim(), @"^([0-9])*$")));

                    if (cellValueIsIssueLinkNumber)
                    {
                        cell.Value = issueLinks;
                    }
                }
            }
        }

        /// <summary>
        /// Only completed results that carry inverted relations are handled. Each link is applied
        /// to the cell of the issue whose key equals InIssueKey; when no issue has that key, null
        /// is passed and the call does nothing.
        /// </summary>
        static void UpdateIssueLinkCellsInvertedRelation(List<JiraIOResult<JiraIssue>> iOResults, JiraIOResult<JiraExportConfiguration> result)
        {
            foreach (var ioresult in iOResults)
            {
                if (ioresult.Status == JiraIOStatus.Completed && ioresult.IssueLinksInvertedRelation != null)
                {
                    foreach (var issuelink in ioresult.IssueLinksInvertedRelation)
                    {
                        ReplaceValueExcelCell(result.Data.Issues.FirstOrDefault(i => i.GetKey() == issuelink.InIssueKey), issuelink, result);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the issue is null or has no issue-link entry. Otherwise it rewrites
        /// that issue's Issue Links cell with the updated, sorted list joined by newlines.
        /// </summary>
        static void ReplaceValueExcelCell(JiraIssue issue, CreateIssueLink issuelink, JiraIOResult<JiraExportConfiguration> result)
        {
            dynamic excelSheet = Globals.ThisAddIn.Application.ActiveSheet;

            object issueLinksObject = null;
            if (issue != null && issue.TryGetValue(KeyForIssueLinks, out issueLinksObject))
            {
                var columnIndex = result.Data.Fields.IndexOf("Issue Links") + 1;
                var rowIndex = ((int)issue.GetValue(KeyForExcelRow)) + 1;

                var newListOfLinks = GetNewValueCell(excelSheet.Cells[rowIndex, columnIndex].Value, issuelink);

                excelSheet.Cells[rowIndex, columnIndex].Value = string.Join("\n", newListOfLinks.ToArray());
            }
        }

        /// <summary>
        /// Builds the cell's new link lines. For example, original "Blocks:A-2" with an Added link
        /// named "Relates" to "A-1" gives ["Blocks:A-2", "Relates:A-1"].
        /// </summary>
        static List<string> GetNewValueCell(string original, CreateIssueLink issuelink)
        {
            //Original links in excel
            var links = string.IsNullOrEmpty(original) ? new List<string>() : original.Split('\n').ToList();

            string candidate = String.Empty;
            candidate = string.Format("{0}:{1}", issuelink.LinkTypeName, issuelink.OutIssueKey);
            // Added never duplicates an existing line. Deleted removes only the first exact match.
            // Any other Comment leaves the lines unchanged apart from sorting.
            if (issuelink.Comment == "Added" && !links.Contains(candidate))
            {
                links.Add(candidate);
            }
            else if (issuelink.Comment == "Deleted")
            {
                links.Remove(candidate);
            }
            // Sorting keeps the cell content in a stable order no matter how the links were added.
            links.Sort();
            return links;
        }

        #endregion internals
    }
}
