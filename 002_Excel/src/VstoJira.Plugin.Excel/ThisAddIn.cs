using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.Office.Interop.Excel;
using Vsto.Jira.Plugin.Excel.Backend;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Views;

namespace VstoJira.Plugin.Excel
{
    /// <summary>
    /// The add-in: at its start it sets up the services, hands the ribbon's buttons to the ribbon view and
    /// answers the view's events against the active sheet through the Excel backend.
    /// </summary>
    public partial class ThisAddIn
    {
        private const string Log4NetFileName = "log4net.config";

        private RibbonView _ribbonView;

        private Worksheet ActiveSheet => (Worksheet)Application.ActiveSheet;

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            var installPath = Path.GetDirectoryName(new Uri(typeof(ThisAddIn).Assembly.CodeBase).LocalPath);
            VstoJiraApiIoC.Initialize(installPath, Log4NetFileName);
            var container = VstoJiraApiIoC.Container;

            var document = container.GetInstance<IOfficeDocumentHelper>();
            document.OnCheckOfficeDocumentIsReady += () => Application.ActiveWorkbook != null && Application.ActiveSheet != null;
            document.OnCheckOfficeDocumentIsEmpty += () => Application.ActiveSheet.UsedRange.Value2 == null;
            document.OnCleanUpDocument += () => Application.ActiveSheet.Cells.Clear();

            _ribbonView = container.GetInstance<RibbonView>();
            _ribbonView.Initialize(_ribbon.btnLoadData, _ribbon.btnSettings, _ribbon.btnUploadData, _ribbon.btnAbout, _ribbon.btnHelp, _ribbon.btnCheck, _ribbon.btnRefresh);
            _ribbonView.ExportOfficeDocumentToJira += updater =>
                new ExcelToJiraObjectWriter(container.GetInstance<ILog>(), container.GetInstance<IConfigurationHelper>()).Write(ActiveSheet, updater);
            _ribbonView.PopulateOfficeDocument += () => RefreshActiveSheet(new List<JiraIOResult<JiraIssue>>());
            _ribbonView.Refresh += () =>
            {
                if (new DataRefresher().CanRefreshData(ActiveSheet))
                {
                    RefreshActiveSheet(new List<JiraIOResult<JiraIssue>>());
                }
            };
            _ribbonView.CheckOfficeDocument += () =>
            {
                var updater = container.GetInstance<IProgressUpdater>();
                updater.ShowUpdater();
                var highlighter = new ExcelChangedHighlighter(container.GetInstance<ILog>(), container.GetInstance<IConfigurationHelper>(),
                    container.GetInstance<IJiraIssueFieldValidationService>(), container.GetInstance<IJiraRestProjectService>());
                try
                {
                    var result = highlighter.HighlightChanges(ActiveSheet, updater, updater.CreateNewCancelToken());
                    if (result.Status == JiraIOStatus.Error && !string.IsNullOrWhiteSpace(result.Message))
                    {
                        // reported as the ribbon reports a failed upload
                        updater.CloseUpdater();
                        System.Windows.Forms.MessageBox.Show(result.Message, container.GetInstance<ILanguageHelper>().GetString("Error"),
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    updater.CloseUpdater();
                }
            };
            _ribbonView.SuccessfulPost += WriteBack;
        }

        /// <summary>Reloads the active sheet with the last load's configuration; the failed rows stay as they are.</summary>
        private void RefreshActiveSheet(List<JiraIOResult<JiraIssue>> failedIssues)
        {
            new DataRefresher().RefreshData(ActiveSheet, VstoJiraApiIoC.Container.GetInstance<IProgressUpdater>(), failedIssues);
        }

        /// <summary>
        /// After an upload: reloads the sheet when the result form's "update data" box was ticked; otherwise
        /// writes the new keys and the values Jira changed back into the rows.
        /// </summary>
        private void WriteBack(List<string> fields, List<JiraIssue> createdIssues, List<JiraIssue> ioResults, bool checkedForUpdates)
        {
            if (checkedForUpdates)
            {
                // rows that could not be created have no key: they stay in the sheet
                RefreshActiveSheet(ioResults.Where(i => string.IsNullOrEmpty(i.GetKey()))
                    .Select(i => new JiraIOResult<JiraIssue> { Data = i, Status = JiraIOStatus.Error }).ToList());
                return;
            }
            var writer = new JiraToExcelWriter();
            writer.AddKeysWithHyperlinks(ActiveSheet, fields, createdIssues, false);
            writer.ManualWriteEntries(ActiveSheet, fields, createdIssues);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
        }
    }
}
