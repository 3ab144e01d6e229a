/*
 * Handles the ribbon's Load Data button by checking the connection settings, then checking the
 * Jira plugins and licenses, and only then loading data into the workbook. The plugin check runs
 * on a worker task while the UI keeps polling, with a progress form showing two steps. The click
 * handler is detached during the run and re-attached on every exit. If the checks pass, the user
 * confirms overwriting a non-empty document, the load wizard opens, and on OK a metadata sheet is
 * created or reused.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Tools.Ribbon;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Plugin.Excel;
using VstoJira.Plugin.Excel.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;

namespace VstoJira.Api.Views
{
    public partial class RibbonView
    {
        private void _btnLoadData_Click(object sender, RibbonControlEventArgs e)
        {
            if (IsEditMode() || !IsConfigValid())
                return;
            // The handler is detached so that a second click, processed while the UI polls during
            // the wait, cannot start another run; every exit path re-attaches it.
            _btnLoadData.Click -= this._btnLoadData_Click;
            LogUserInteraction("Load data button click");
            Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlWait;
            IProgressUpdater progressForm = VstoJiraApiIoC.Container.GetInstance<IProgressUpdater>();
            progressForm.ShowUpdater();

            try
            {
                var configuration = _configHelper.GetCurrentlySelectedConfigurationFromSession();
                bool isJiraCloud = JiraServerDeploymentTypeHelper.IsJiraCloud(configuration.JiraServerDeploymentType);
                // The field check runs before any network call, and a failure shows a warning and
                // ends the run at once.
                if (!this.PrevalidateFields(configuration, true))
                {
                    progressForm.CloseUpdater();
                    Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
                    this._btnLoadData.Enabled = true;
                    this._btnLoadData.Click += this._btnLoadData_Click;
                    return;
                }

                var pluginCheckerService = VstoJiraApiIoC.Container.GetInstance<IPluginCheckerService>();

                // This dictionary is replaced through the out parameter inside the task lambda, so
                // it is only read after the task has completed.
                Dictionary<string, object> serverInfo = new Dictionary<string, object>();
                var ct = default(CancellationToken);
                string tokenTitle = isJiraCloud ? _languageHelper.GetString("ValidatingR4JCToken") : _languageHelper.GetString("ValidatingR4JToken");
                _log.Info(tokenTitle);
                progressForm.UpdateProgress(1, 2, tokenTitle);
                // Plugin validation runs off the UI thread, and WaitWithUIPolling keeps Excel
                // responsive while the progress form can be cancelled.
                var jtask = Task.Factory.StartNew(() =>
                {
                    return pluginCheckerService.ValidatePlugins(configuration, true, configuration.JiraServerDeploymentType, true, out serverInfo);
                }, ct);

                UIWaitForTask.WaitWithUIPolling(jtask);

                // Result is read only after the wait; an exception thrown inside the task surfaces
                // here and is handled by the catch below.
                var verifyResult = jtask.Result;

                // Cancellation is detected after the task finishes, so the validation result is
                // dropped rather than interrupted.
                if (ct.IsCancellationRequested || progressForm.IsCancelled)
                {
                    progressForm.CloseUpdater();
                    Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
                    this._btnLoadData.Enabled = true;
                    this._btnLoadData.Click += this._btnLoadData_Click;
                    _log.Info("Data load cancelled by the user");
                    return;
                }
                string serversInfo= string.Empty;
                if(serverInfo != null )
                {
                  serversInfo =  _configHelper.FormatServerInfo(serverInfo);
                }
                // On an Error status, the formatted server info and each message on its own line
                // are shown together and logged.
                if (verifyResult.Status == Validationstatus.Error)
                {
                    string verificationErrorMessages = String.Join("\n", verifyResult.Messages);
                    _msgHelper.Show($"{serversInfo}\n{verificationErrorMessages}", _languageHelper.GetString("ConnectionError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    progressForm.CloseUpdater();
                    Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
                    this._btnLoadData.Enabled = true;
                    this._btnLoadData.Click += this._btnLoadData_Click;
                    _log.Error($"{serversInfo}: {verificationErrorMessages}");
                    return;
                }

                _log.Info($"Load Plugins Licenses");
                progressForm.UpdateProgress(2, 2, _languageHelper.GetString("ValidatingLicenses"));
                // The license check is the second progress step; on false, the run ends without a
                // message from this method.
                if (!pluginCheckerService.CheckForValidPlugin(false))
                {
                    progressForm.CloseUpdater();
                    Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
                    this._btnLoadData.Enabled = true;
                    this._btnLoadData.Click += this._btnLoadData_Click;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged and reported, and the handler is
                // re-attached here because the load is skipped.
                _log.Error($"Validations failed", ex);
                ExceptionMessenger.Report(_msgHelper, _languageHelper, ex);
                this._btnLoadData.Click += this._btnLoadData_Click;
                return;
            }
            finally
            {
                // The finally block runs on every exit, including the early returns, so the
                // progress form, cursor and button state are always restored before any loading
                // starts.
                progressForm.CloseUpdater();
                Globals.ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
                this._btnLoadData.Enabled = true;
                _log.Info("Finished token verification and plugin licenses uploading");
            }
            // This is reached only when no branch returned, meaning every check passed.
            this.LoadDataToWorkSheet();
            this._btnLoadData.Click += this._btnLoadData_Click;
        }

        /// <summary>
        /// This is the worksheet name searched for and reused by CreateAndUpdateMetadataSheet.
        /// </summary>
        private const string nameMetadataSheet = "Jira_Metadata";

        /// <summary>Checks the connection's fields before anything is sent; tells the user what is missing.</summary>
        private bool PrevalidateFields(VstoJira.Api.Configuration configuration, bool showMessage)
        {
            // The checks run in order and the first failure decides the message key. For example,
            // a blank server yields "JIRA_Server_Field_Is_Empty" whatever the other fields hold.
            // Either a password or an API key satisfies the last check.
            string missing = string.IsNullOrWhiteSpace(configuration.JiraServer) ? "JIRA_Server_Field_Is_Empty"
                : !VstoJiraApiIoC.Container.GetInstance<INetworkConnectivityHelper>().StringIsValidUrl(configuration.JiraServer) ? "Please_Verify_The_Provided_JIRA_Server"
                : string.IsNullOrWhiteSpace(configuration.User) ? "Username_Field_Is_empty"
                : string.IsNullOrEmpty(configuration.Password) && string.IsNullOrEmpty(configuration.APIKey) ? "Password_Field_Is_Empty"
                : null;
            // A null key means every check passed, so no message is shown and true is returned.
            if (missing != null && showMessage)
            {
                _msgHelper.Show(_languageHelper.GetString(missing), _languageHelper.GetString("InvalidConfiguration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return missing == null;
        }

        private void LoadDataToWorkSheet()
        {
            // A non-empty document needs confirmation; choosing Cancel leaves the document and the
            // wizard untouched.
            if (!OfficeExcelService.IsOfficeDocumentEmpty())
            {
                var result = _msgHelper.Show(_languageHelper.GetString("The_Current_Document_Is_Not_Empty"), _languageHelper.GetString("Document_Not_Empty"), MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning);
                if (result == DialogResult.OK) StartLoadWizzard();
                
            }
            else
                StartLoadWizzard();
        }


        private void StartLoadWizzard()
        {
            // The wizard comes from the container, and only an OK result goes on to change the
            // workbook.
            var oForm = VstoJiraApiIoC.Container.GetInstance<LoadDataWizardForm>();
            if (oForm.ShowDialog() == DialogResult.OK)
            {

                var excelApp = Globals.ThisAddIn.Application;
                try
                {
                    CreateAndUpdateMetadataSheet(oForm, excelApp);
                }
                catch (Exception exception)
                {
                    // Screen updating is turned back on here because CreateAndUpdateMetadataSheet
                    // disables it and does not restore it when it throws. Then the document is
                    // cleaned up, the first sheet is selected, and Refresh and Check are
                    // re-enabled.
                    excelApp.ScreenUpdating = true;
                    OfficeExcelService.CleanUpDocument();
                    excelApp.ActiveWorkbook.Sheets[1].Select();
                    this._btnRefresh.Enabled = true;
                    this._btnCheck.Enabled = true;

                    this._log.Error($"{nameof(this.StartLoadWizzard)} failed", exception);
                    _msgHelper.Show(exception.Message, _languageHelper.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
                _log.Info("User cancelled loading data");
        }


        private object ExcelActiveObject()
        {
            object app;
            try
            {
                // This looks up a running Excel instance registered with COM; any failure gives
                // null instead of an exception.
                app = System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
            }
            catch
            {
                app = null;
            }
            return app;
        }
        private void CreateAndUpdateMetadataSheet(LoadDataWizardForm oForm, Application excelApp)
        {
            // Screen updating stays off during the sheet changes and is restored at the end, or by
            // the caller's catch on failure.
            excelApp.ScreenUpdating = false;
            var metaDataSheetExists = false;
            // Get Active sheet and preserve it
            int sheetIndex = excelApp.ActiveSheet.index;
            // Get amount of Sheets to iterate clean Jira_Metadata Worksheet if it already exists
            int j = excelApp.ActiveWorkbook.Worksheets.Count;
            // Sheets are scanned from last to first, and the flag means that only the first match
            // found, the highest index, is made visible and selected.
            for (int i = j; i > 0; i--)
                if (((Worksheet)excelApp.ActiveWorkbook.Worksheets[i]).Name == nameMetadataSheet && !metaDataSheetExists)
                {
                    // we found the metadata
                    metaDataSheetExists = true;
                    excelApp.ActiveWorkbook.Sheets[i].Visible = XlSheetVisibility.xlSheetVisible;
                    // Select Metadata Worksheet for cleaning it
                    excelApp.ActiveWorkbook.Sheets[i].Select();
                }
            // When no metadata sheet exists, a new sheet is added after the last worksheet for
            // CreateMetaDataWorkSheet to fill.
            if (!metaDataSheetExists)
                excelApp.ActiveWorkbook.Sheets.Add(System.Type.Missing, excelApp.ActiveWorkbook.Worksheets[excelApp.ActiveWorkbook.Sheets.Count]);
            // Create the Mettadata Worksheet or clean it and update itf if it already exists
            CreateMetaDataWorkSheet(excelApp, oForm, metaDataSheetExists, sheetIndex);
            excelApp.ScreenUpdating = true;
        }
    }
}
