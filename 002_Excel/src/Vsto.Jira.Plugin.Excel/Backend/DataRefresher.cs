/*
 * Rebuilds a worksheet's contents from a Jira query described by the saved load configuration. The
 * constructor takes its services and that configuration from the shared IoC container. RefreshData
 * fetches issues asynchronously while polling the UI, merges in previously failed issues, then
 * clears the sheet. It then sorts the issues, optionally adds test steps and web or Confluence
 * links, writes the grid and finally adds comments. CanRefreshData is a separate precheck of the
 * configuration and the sheet's used range.
 */
using dotNETApiForJiraLib.Jira.Data;
using Microsoft.Office.Interop.Excel;
using StructureMap;
using VstoJira.Plugin.Excel;
using VstoJira.Plugin.Excel.Backend;
using VstoJira.Plugin.Excel.Forms;
using VstoJira.Api;
using VstoJira.Api.Extentions;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.Tools;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using log4net;

namespace Vsto.Jira.Plugin.Excel.Backend
{
    public class DataRefresher
    {
        private readonly ILog _log;
        private readonly IJiraRestIssueService _issueService;
        private readonly JiraIssueFieldDefinitions _fieldDefinitions;
        private readonly VstoJira.Plugin.Models.LoadDataConfiguration _loadDataConfig;
        private readonly IssueListSortHelper _issueListSortHelper;

        public DataRefresher()
        {
            var container = VstoJiraApiIoC.Container;
            this._log = container.GetInstance<ILog>();
            this._issueService = container.GetInstance<IJiraRestIssueService>();
            this._fieldDefinitions = container.GetInstance<JiraIssueFieldDefinitions>();
            // The configuration object is read once here; RefreshData later reassigns its
            // IncludedFields with the columns actually written.
            this._loadDataConfig = container.GetInstance<LoadDataWizardForm>().Result;
            this._issueListSortHelper = container.GetInstance<IssueListSortHelper>();
        }

        /// <summary>
        /// Failed issues from the caller are merged into the fetched list before writing. A cancel
        /// returns before the sheet is cleared. Errors are logged and rethrown, and the finally
        /// block restores the cursor and closes the updater in every case, including cancel.
        /// </summary>
        public void RefreshData(Worksheet worksheet, IProgressUpdater updater, List<JiraIOResult<JiraIssue>> FailedIssues)
        {
            try
            {
                Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlWait;

                var jiraToExcel = new JiraToExcelWriter();
                var usedRange = worksheet.UsedRange;

                var storageIoC = VstoJiraApiIoC.Container.GetInstance<ILocalIssueStorageService>();
                // Cleared before the fetch and again after a successful run; when an exception is
                // thrown, the second reset does not happen.
                storageIoC.ResetStoredFolderNamesForKeys();

                var fieldArray = _fieldDefinitions.ContainsRequirementPath(_loadDataConfig.IncludedFields);
                var usageList = _issueService.RefreshIssuesListAsync(_loadDataConfig.Jql, updater, fieldArray);

                // Blocks until the fetch task completes, polling the UI through the updater, so
                // later reads of usageList.Result do not wait.
                UIWaitForTask.WaitWithUIPolling(usageList, updater);

                // Checked before usedRange.Delete, so a cancelled refresh leaves the old sheet
                // content in place.
                if (updater != null && updater.IsCancelled)
                {
                    return;
                }

                // Mutates usageList.Result in place, so the list read below already contains the
                // merged failed issues.
                FindFailedIssues(FailedIssues, usageList);

                usedRange.Delete();
                // A copy taken before IncludedFields is replaced by the write result, so the
                // comments step still sees the originally requested fields.
                var fieldsToShow = new List<string>(_loadDataConfig.IncludedFields);
                var issues = usageList.Result;

                var confighelper = VstoJiraApiIoC.Container.GetInstance<IConfigurationHelper>();
                var config = confighelper.GetCurrentlySelectedConfigurationFromSession();
                issues = this._issueListSortHelper.SortIssues(issues, config);

                if (_fieldDefinitions.ContainsTestSteps(_loadDataConfig.IncludedFields))
                {
                    var jiraConnection = new JiraConnection();
                    var result = jiraConnection.GetTestSteps(updater, issues);
                    var t4j = new T4JHelper();
                    issues = t4j.ProcessTestSteps(usageList.Result, _loadDataConfig.IncludedFields, result);
                }

                if(_fieldDefinitions.ContainsWebLinks(_loadDataConfig.IncludedFields) || _fieldDefinitions.ContainsConfluenceLinks(_loadDataConfig.IncludedFields))
                {
                    var jiraConnection = new JiraConnection();
                    // Links are requested by issue key for every issue in the current list.
                    var result = jiraConnection.GetWebLinks(updater, issues.Select((item) => item.GetKey()).ToList());
                    // The two flags are evaluated separately, so either link type can be filled
                    // without the other.
                    issues = ProcessWebLinks(
                        usageList.Result,
                        _loadDataConfig.IncludedFields,
                        result,
                        isWebLinks: this._fieldDefinitions.ContainsWebLinks(_loadDataConfig.IncludedFields),
                        isConfluenceLinks: this._fieldDefinitions.ContainsConfluenceLinks(_loadDataConfig.IncludedFields));
                }

                // WriteToWorkSheet returns the fields it actually wrote; that list replaces
                // IncludedFields and its count sizes the columns below.
                _loadDataConfig.IncludedFields = jiraToExcel.WriteToWorkSheet(worksheet, issues, fieldsToShow, updater);

                var maxComments = confighelper.GetCurrentlySelectedConfigurationFromSession().MaxComments;

                Dictionary<string, CommentsResult> commentsResult = new Dictionary<string, CommentsResult>();

                // Comments are fetched only when the requested fields include "Comments", and are
                // written after the grid. A null result skips the write.
                var needComments = fieldsToShow.Contains("Comments");
                if (needComments)
                {
                    var jiraConnection = new JiraConnection();
                    commentsResult = jiraConnection.GetComments(updater, issues, maxComments);

                    if (commentsResult != null)
                    {
                        jiraToExcel.WriteJiraCommentsInExcelComments(worksheet, commentsResult, usageList.Result, fieldsToShow, maxComments);
                    }
                }

                VstoJira.Plugin.Excel.Ribbon.SetColumnWidthAndHeight(_loadDataConfig.IncludedFields.Count);

                storageIoC.ResetStoredFolderNamesForKeys();
            }
            catch (Exception ex)
            {
                this._log.Error("failed DataRefresher.RefreshData", ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // The updater is optional; when present it is closed on success, cancel and
                // failure alike.
                if (updater != null)
                {
                    updater.ShowDefaultCursor();
                    updater.CloseUpdater();
                }
                Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
            }
        }


        /// <summary>
        /// Fills link fields on the given issues in place and returns the same list. Each entry's
        /// nested pairs map an issue key to a link string.
        /// </summary>
        private List<JiraIssue> ProcessWebLinks(List<JiraIssue> issues, List<string> includedFields, Dictionary<string, RemoteLink> weblinks, bool isWebLinks, bool isConfluenceLinks)
        {
            foreach (KeyValuePair<string, RemoteLink> weblink in weblinks)
            {
                if(isWebLinks)
                {
                    ProcessWebLink(issues, weblink);
                }
                
                if(isConfluenceLinks)
                {
                    ProcessConfluenceLink(issues, weblink);
                }
            }
            return issues;
        }

        /// <summary>
        /// Each pair is matched to an issue by key with a linear search. A pair with no matching
        /// issue, or an empty value, is skipped and leaves the field unchanged.
        /// </summary>
        private static void ProcessConfluenceLink(List<JiraIssue> issues, KeyValuePair<string, RemoteLink> weblink)
        {
            foreach (var item in weblink.Value.ConfluenceLinksString)
            {
                var issue = issues.FirstOrDefault((m) => m.GetKey() == item.Key);

                if (issue != null && !string.IsNullOrEmpty(item.Value))
                    issue.SetValue("confluencelinks", item.Value);
            }
        }

        /// <summary>
        /// Same matching as for Confluence links, but reads WebLinksString and sets the "weblinks"
        /// field.
        /// </summary>
        private static void ProcessWebLink(List<JiraIssue> issues, KeyValuePair<string, RemoteLink> weblink)
        {
            foreach (var item in weblink.Value.WebLinksString)
            {
                var issue = issues.FirstOrDefault((m) => m.GetKey() == item.Key);

                if(issue != null && !string.IsNullOrEmpty(item.Value))
                    issue.SetValue("weblinks",item.Value);
            }
        }

        /// <summary>
        /// Rejects in order: an incomplete configuration, a null worksheet, or a used range that
        /// reads as a single cell.
        /// </summary>
        public bool CanRefreshData(Worksheet worksheet)
        {
            if (!IsConfigSet(_loadDataConfig))
            {
                this._log.Error("Failed to refresh because no valid configuration was set.");
                return false;
            }

            if (worksheet == null)
            {
                return false;
            }

            object[,] data = ExcelContentToData.ReadUsedRangeToData(worksheet);

            var noColums = data.GetUpperBound(1) + 1; // the reader gives a 0-based array
            var noRows = data.GetUpperBound(0) + 1;

            // An empty sheet reports A1 as its used range, giving upper bounds 0 and 0, so 1
            // column and 1 row. A sheet holding only A1 is rejected the same way.
            if (noColums == 1 && noRows == 1)
            {
                this._log.Error("Failed to refresh because there is no used range in Excel.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires IncludedFields to be non-null and the JQL for the chosen ConfigurationType to
        /// be non-empty. Any other type passes on IncludedFields alone.
        /// </summary>
        private bool IsConfigSet(VstoJira.Plugin.Models.LoadDataConfiguration config)
        {
            if (config.IncludedFields == null ||
                (config.ConfigurationType == VstoJira.Plugin.Models.LoadDataConfigurationType.Project && string.IsNullOrEmpty(config.ProjectJql)) ||
                (config.ConfigurationType == VstoJira.Plugin.Models.LoadDataConfigurationType.Filter && string.IsNullOrEmpty(config.FilterJql)) ||
                (config.ConfigurationType == VstoJira.Plugin.Models.LoadDataConfigurationType.Jql && string.IsNullOrEmpty(config.SearchJql) ))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A failed issue with a blank key is appended. One with a key replaces the fetched issue
        /// whose key matches as a string. For example, a failed "ABC-1" overwrites the fetched
        /// "ABC-1" at the same index. A keyed failed issue that is not among the fetched ones is
        /// dropped.
        /// </summary>
        private static void FindFailedIssues(List<JiraIOResult<JiraIssue>> FailedIssues, Task<List<JiraIssue>> task)
        {
            // Find failed issues and update or add them to the issue list.
            foreach (JiraIOResult<JiraIssue> failedIssue in FailedIssues)
            {
                // The "as string" cast yields null for a non-string key, which also counts as
                // blank, so that issue is appended.
                if (string.IsNullOrWhiteSpace(failedIssue.Data.GetValue("key") as string))
                {
                    // add
                    task.Result.Add(failedIssue.Data);
                    continue;
                }

                //update
                var idx = task.Result.FindIndex(i => Convert.ToString(i.GetValue("key")).Equals(Convert.ToString(failedIssue.Data.GetValue("key"))));

                if (idx >= 0)
                {
                    task.Result[idx] = failedIssue.Data;
                }
            }
        }
    }
}
