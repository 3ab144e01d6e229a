/*
 * Creates new Jira issues from the rows of the active Excel sheet and exports test-step data, as
 * part of the ribbon view. CreateNewJiraIssuesWithoutR4JInfo drives issue creation:
 * PrepareNewIssuesForCreation keeps an unpruned copy of the export configuration and strips from
 * the original every column the target issue type cannot take. The pruned data is then saved,
 * parent references in the sheet are rewritten, and new keys are copied into the copy, which
 * replaces the original's data. UpdateT4JInfo exports test steps when the field list contains
 * them, and UnifyResults merges per-key messages. subtaskParentKeyFieldName is shared static state
 * that is read while locating the parent column.
 */
using dotNETApiForJiraLib.Jira.Data;
using log4net;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VstoJira.Api.Extentions;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Screens;
using System.Threading.Tasks;
using Version = System.Version;

namespace VstoJira.Api.Views
{
    public partial class RibbonView
    {
        /// <summary>
        /// Header text that marks the parent column in the sheet; when no header cell equals it, no
        /// parent cell is rewritten.
        /// </summary>
        private static string subtaskParentKeyFieldName;

        /// <summary>
        /// Keeps the first result seen for each issue key. A later Error result with an already
        /// kept key is folded into that entry's message instead of being added, so the newest
        /// message comes first. Non-error duplicates and any first occurrence are appended as
        /// separate entries.
        /// </summary>
        private static List<JiraIOResult<JiraIssue>> UnifyResults(List<JiraIOResult<JiraIssue>> result)
        {
            var resultT4J = new List<JiraIOResult<JiraIssue>>();
            foreach(var resultItem in result)
            {
                var jioRes = resultT4J.FirstOrDefault(item => item.Data.GetKey() == resultItem.Data.GetKey());
                if (resultItem.Status == JiraIOStatus.Error && jioRes != null)
                {
                    // Example: kept message "A", later error "B" gives "B | A"; if the kept
                    // message is empty it simply becomes "B".
                    jioRes.Message = string.IsNullOrEmpty(jioRes.Message) ? resultItem.Message : $"{resultItem.Message} | {jioRes.Message}";
                }
                else
                {
                    resultT4J.Add(resultItem);
                }
            }
            return resultT4J;
        }

        /// <summary>
        /// Returns false only when the user cancels while the export is waited on. It returns true
        /// both when the fields hold no test steps, leaving resultsT4J empty, and when the export
        /// completes.
        /// </summary>
        private bool UpdateT4JInfo(JiraIOResult<JiraExportConfiguration> result, JiraPosterResultForm jiraIoResults,
            IProgressUpdater updater, CancellationToken cancelToken, out List<JiraIOResult<JiraIssue>> resultsT4J)
        {
            resultsT4J = new List<JiraIOResult<JiraIssue>>();
            var success = true;
            if (VstoJiraApiIoC.Container.GetInstance<JiraIssueFieldDefinitions>()
                    .ContainsTestSteps(result.Data.Fields))
            {
                // Picks the export API generation from the configured version: 1.9 or later gives
                // 2, while 1.8 gives 1. With 1, a warning is shown but the export still runs.
                var t4jversion = _configHelper.GetCurrentlySelectedConfigurationFromSession().T4JVersion >= new Version(1, 9) ? 2 : 1;
                if (t4jversion == 1)
                {
                    _msgHelper.Show("Update of existing Test Steps is not supported. Only new Test Steps can be created. Upgrade to T4J version 1.9 to enable Test Step update.", "T4J Rest API", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

                var t4JUpdExportTask = _t4JExport.ExportTestStepsToJira(result.Data, cancelToken, updater, t4jversion);
                UIWaitForTask.WaitWithUIPolling(t4JUpdExportTask, updater);
                // Only the updater's cancel flag is checked here; on this path the updater is left
                // open.
                if (updater.IsCancelled)
                {
                    _log.Info("Update T4J Info canceled");
                    success = false;
                    return success;
                }

                updater.CloseUpdater();
                // Read only after the wait, so Result does not block on an unfinished task.
                resultsT4J = t4JUpdExportTask.Result;
            }

            return success;
        }

        /// <summary>
        /// Returns null when no issue has an empty key, because the task is never created, or when
        /// the operation is cancelled. Otherwise it returns the Data of the save result.
        /// </summary>
        private JiraProjectExportResult CreateNewJiraIssuesWithoutR4JInfo(JiraIOResult<JiraExportConfiguration> result,
            IProgressUpdater updater, CancellationToken cancelToken)
        {
            Task<JiraIOResult<JiraProjectExportResult>> newjiraIoResults = null;
            if (result.Data.Issues.Any(o => o.GetKey() == ""))
            {
                // prepare the Issue list with only the issues to create
                var originalResult = PrepareNewIssuesForCreation(result);
                newjiraIoResults = _posterService.SaveNewIssuesToJiraAsync(result.Data, cancelToken, updater);

                // Wait until the issues are created
                UIWaitForTask.WaitWithUIPolling(newjiraIoResults, updater);
                if (cancelToken.IsCancellationRequested || updater.IsCancelled)
                {
                    _log.Info("Create new Jira issues without R4J info canceled");
                    return null;
                }
                // Runs after the save and before result.Data is swapped for the copy, so it reads
                // the parent values of the issues that were sent.
                UpdateNumericalReferencesToSubtaskParents(result);

                AddJiraIssueCreationResultsToDoc(result, originalResult);
            }

            return newjiraIoResults?.Result.Data;
        }

        /// <summary>
        /// For every issue that has a "parent" entry, it finds the sheet column whose header equals
        /// subtaskParentKeyFieldName, then rewrites that issue's parent cell. If several headers
        /// match, the last one wins, because the loop does not stop at the first.
        /// </summary>
        private static void UpdateNumericalReferencesToSubtaskParents(JiraIOResult<JiraExportConfiguration> result)
        {
            foreach (var issue in result.Data.Issues)
            {
                dynamic sheet = Plugin.Excel.Globals.ThisAddIn.Application.ActiveSheet;

                // we check if there is a subtask column
                int columnNumber = issue.Keys.ToList().IndexOf("parent");

                if (columnNumber != -1)
                {
                    // we read the first row of the used range
                    var headerRow = ((Range)sheet.UsedRange).Rows[1];
                    columnNumber = 0; // the sheet column of the parent field; 0 while no header cell names it

                    foreach (Range cell in headerRow.Cells)
                    {
                        if (cell.Value2 == subtaskParentKeyFieldName)
                        {
                            columnNumber = cell.Column;
                        }
                    }

                    // No header matched, so this issue's parent cell cannot be located and is
                    // skipped.
                    if (columnNumber == 0)
                        continue;

                    // we get the row of the actual issue, but the issue dictionary starts counting on 0, so we need to ask plus 1 to it.
                    int issueExcelRow = int.Parse(issue[KeyForExcelRow].ToString()) + 1;

                    // Example: a stored row value of 4 addresses sheet row 5 in the parent column.
                    Range parentCell = sheet.Cells[issueExcelRow, columnNumber];

                    HandleParentKey(result, parentCell, issue);
                }
            }
        }

        /// <summary>
        /// Writes the issue's parent.key into the cell when the cell text differs. A purely numeric
        /// parent.key is read as a sheet row of another issue in the same batch, and that issue's
        /// key replaces the number.
        /// </summary>
        private static void HandleParentKey(JiraIOResult<JiraExportConfiguration> result, Range parentCell, JiraIssue issue)
        {
            if ((string)parentCell.Text != issue.GetValue("parent.key").ToString())
            {
                parentCell.Value2 = issue.GetValue("parent.key").ToString();
            }

            int referencedRow = 0;
            //  we check if it contains a number, because if not it is just the JiraKey
            if (int.TryParse(issue.GetValue("parent.key").ToString(), out referencedRow))
            {
                int issueToCheckRow = 0;
                // we update the issue row with the text of the issue key
                var parentKey = result.Data.Issues.Find(x => int.TryParse(x[KeyForExcelRow].ToString(), out issueToCheckRow) && issueToCheckRow == referencedRow - 1)?.GetKey() ?? issue.GetValue("parent.key").ToString();
                parentCell.Value2 = parentKey;
            }
        }

        /// <summary>
        /// Relies on result and the copy listing issues in the same order, since the copy was built
        /// by iterating result's issues in order. Only keys that were empty in the copy are filled
        /// from result.
        /// </summary>
        private static void AddJiraIssueCreationResultsToDoc(JiraIOResult<JiraExportConfiguration> result, JiraIOResult<JiraExportConfiguration> originalResult)
        {
            for (int i = 0; i < result.Data.Issues.Count; i++)
            {
                if (originalResult.Data.Issues[i][VstoConstants.key].Equals(""))
                {
                    originalResult.Data.Issues[i][VstoConstants.key] = result.Data.Issues[i][VstoConstants.key];
                }
            }

            // After this, result carries every original column, unpruned, plus the keys filled in
            // above.
            result.Data = originalResult.Data;
        }

        /// <summary>
        /// Collects the distinct project keys of unkeyed issues, with the HashSet dropping
        /// duplicates, and fetches their create metadata synchronously. It copies the fields and
        /// issues into a new configuration, then prunes result through HandleNewIssues. The
        /// returned copy is untouched by that pruning.
        /// </summary>
        private JiraIOResult<JiraExportConfiguration> PrepareNewIssuesForCreation(JiraIOResult<JiraExportConfiguration> result)
        {
            var JiraRestIssueService = VstoJiraApiIoC.Container.GetInstance<IJiraRestIssueService>();
            var projectKeys = new HashSet<string>();
            foreach (var issue in result.Data.Issues)
            {
                // we get only the issues to create
                if (string.IsNullOrEmpty(issue.GetKey()))
                {
                    projectKeys.Add(issue.GetProjectKey(_configHelper.GetIsCloudConnection()));
                }
            }

            // now we get the meta for them
            var projects = JiraRestIssueService.GetCreateIssueProjectMeta(projectKeys.ToList()).Result;
            var originalResult = new JiraIOResult<JiraExportConfiguration>
            {
                Message = result.Message,
                Status = result.Status,
                Data = new JiraExportConfiguration()
            };

            originalResult.Data.Issues = new List<JiraIssue>();
            foreach (var field in result.Data.Fields)
            {
                originalResult.Data.Fields.Add(field);
            }

            foreach (var issue in result.Data.Issues)
            {
                // A separate dictionary per issue, so entries removed from result's issues later
                // still remain in the copy.
                var iss = new JiraIssue();
                foreach (var item in issue)
                {
                    iss.Add(item.Key, item.Value);
                }

                originalResult.Data.Issues.Add(iss);
            }

            HandleNewIssues(result, projects, JiraRestIssueService, originalResult);
            return originalResult;
        }

        /// <summary>
        /// Only unkeyed issues with both a project key and an issue type name are examined; the
        /// rest are skipped. First throws if the project is absent from the metadata. An unknown
        /// issue type throws a localized exception that aborts the whole preparation.
        /// </summary>
        private void HandleNewIssues(JiraIOResult<JiraExportConfiguration> result,
            IEnumerable<Project> projects,
            IJiraRestIssueService jiraRestIssueService,
            JiraIOResult<JiraExportConfiguration> originalResult)
        {
            foreach (var issue in result.Data.Issues.Where(o => o.GetKey() == ""))
            {
                // we check if the issue type name does not exist, and then throw not possible to create this issue exception
                var prjKey = issue.GetValue(VstoConstants.projectKey).ToString();
                var issueTKey = issue.GetValue(VstoConstants.issueTypeName).ToString();
                if (!string.IsNullOrEmpty(prjKey) && !string.IsNullOrEmpty(issueTKey))
                {
                    var p = projects.First(m => m.Key.Equals(prjKey));
                    var issueT = p.IssueTypes.FirstOrDefault(m => m.Name.Equals(issueTKey));
                    if (issueT != null)
                    {
                        var fields = issueT.Fields;
                        var jiraIsPost8dot4Version = jiraRestIssueService.CheckIfJiraIsPost8dot4Version(out var client);

                        // we remove the fields that are not necessary, because the ones in the Jira cloud can not be filled.
                        var requiredFieldPaths = new List<string>();
                        requiredFieldPaths = GetRequiredFieldsFromJiraIssueType(p, issueTKey, jiraIsPost8dot4Version);
                        RemoveUnnecessaryFields(originalResult, requiredFieldPaths, fields, result, issue);
                    }
                    else
                    {
                        throw new Exception(string.Format(_languageHelper.GetString("Issue_type_not_found"), issueTKey));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the column names of the copy's first issue, excluding the Excel-row key so it is
        /// never removed. A column survives if it is a required field path, the display name of a
        /// create-screen field, or the first segment of a required Excel key. Otherwise it is
        /// removed from result's shared field list and from this issue only.
        /// </summary>
        private void RemoveUnnecessaryFields(JiraIOResult<JiraExportConfiguration> originalResult,
            List<string> requiredFieldPaths, IEnumerable<MetaField> availableFieldsInCreateScreen,
            JiraIOResult<JiraExportConfiguration> result, JiraIssue issue)
        {
            var fieldsToEvaluate = originalResult.Data.Issues[0].Keys.ToList();
            fieldsToEvaluate.Remove(KeyForExcelRow);
            var n = 0;
            foreach (var fieldpath in fieldsToEvaluate)
            {
                if (!requiredFieldPaths.Any(m => m.Equals(fieldpath)) &&
                    !availableFieldsInCreateScreen.Any(m => m.Field.DisplayName.Equals(fieldpath)) &&
                    !VstoConstants.requiredExcelFieldsKeys.Any(m => m.Split('.')[0].Equals(fieldpath))) // the issue holds "project.key" as project { key }
                {
                    result.Data.Fields.Remove(fieldpath);
                    _jiraIssueFieldsHelper.GetFieldKey(originalResult.Data.Fields[n]);
                    issue.Remove(fieldpath);
                }

                n++;
            }
        }

        /// <summary>
        /// On a non-cloud connection with the post-8.4 flag set, required field ids come from the
        /// per-issue-type field metadata call. Otherwise they come from the Required flags in the
        /// project's create metadata. Fundamental paths are added afterwards.
        /// </summary>
        private List<string> GetRequiredFieldsFromJiraIssueType(Project project, string issueTKey,
            bool jiraIsPost8dot4Version = true)
        {
            var requiredFieldPaths = new List<string>();
            var jiraRestIssueService = VstoJiraApiIoC.Container.GetInstance<IJiraRestIssueService>();
            var pr = new List<IssueTypeField>();
            if (!_configHelper.GetIsCloudConnection() & jiraIsPost8dot4Version)
            {
                var mytask = jiraRestIssueService.GetIssueTypeFieldsMeta(project.Id, project.IssueTypes.First(m => m.Name.Equals(issueTKey)).Id);
                // Blocks synchronously until the metadata call finishes.
                mytask.Wait();
                pr = mytask.Result;
            }
            else
            {
                var fields = project.IssueTypes.First(m => m.Name.Equals(issueTKey)).Fields;
                foreach (var field in fields)
                {
                    if (field.Required)
                    {
                        requiredFieldPaths.Add(field.Field.Id);
                    }
                }
            }

            foreach (var field in pr)
            {
                if (field.Required)
                {
                    requiredFieldPaths.Add(field.FieldId);
                }
            }

            foreach (var fieldpath in VstoConstants.fundamentalExcelFieldPaths)
            {
                requiredFieldPaths.Add(fieldpath);
            }

            // this are the fields in the JIRA meta, that are handled separatly as they are handled internally inside the program
            foreach (var fieldpath in VstoConstants.internallyHandledRequiredExcelFieldPaths)
            {
                if (requiredFieldPaths.Contains(fieldpath))
                {
                    requiredFieldPaths.RemoveAt(requiredFieldPaths.IndexOf(fieldpath));
                }
            }

            return requiredFieldPaths;
        }

        /// <summary>
        /// Any non-blank message counts as an error whatever the status. The updater is closed
        /// before the modal error box with the localized caption is shown.
        /// </summary>
        private void HandleError(JiraIOResult<JiraExportConfiguration> result, IProgressUpdater updater)
        {
            if (!string.IsNullOrWhiteSpace(result.Message))
            {
                updater.CloseUpdater();
                System.Windows.Forms.MessageBox.Show(result.Message, _languageHelper.GetString("Error"),System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
