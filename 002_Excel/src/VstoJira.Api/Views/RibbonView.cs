/*
 * Drives the Jira ribbon buttons of the Excel add-in. Initialize attaches click handlers, and most
 * actions first check that no cell is being edited and that the current configuration is usable.
 * Refresh and Check only raise events. Upload raises ExportOfficeDocumentToJira to read issues
 * from the sheet, then branches on the result status: it saves test steps through the T4J export
 * service and other changes through the poster service, waiting with UI polling, and finally
 * reports through a results form or the SuccessfulPost event. While a handler runs it detaches its
 * own click, so a second click during the work is not handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using VstoJira.Api;
using VstoJira.Api.Extentions;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Screens;
using VstoJira.Plugin.Excel.Forms;
using static VstoJira.Plugin.Excel.Globals;
using VstoJira.Plugin.Excel.Properties;
using log4net;
using System.Threading.Tasks;
using System.Threading;
using VstoJira.Plugin.Excel.Views.MethodParameterModels;
namespace VstoJira.Api.Views
{
	public partial class RibbonView
	{
		#region Constructor, Fields & Properties

		private const string KeyForIssueLinks = "issuelinks";
		private const string KeyForIssueKey = "issueKey";
		private const string KeyForTag = "tag";
		private const string KeyForExcelRow = "__xls__row__";
		private readonly AboutForm _about;
		private readonly ILanguageHelper _languageHelper;
		private readonly ILog _log;
		private readonly IOfficeDocumentHelper _OfficeExcelService;
		private readonly IMessageBoxHelper _msgHelper;
		private readonly IJiraRestProjectPosterService _posterService;
		private readonly JiraIssueFieldsHelper _jiraIssueFieldsHelper;
		private readonly IJiraIssueFieldValidationService _fieldValidationService;
		private readonly SettingsForm _settings;
		private readonly BasicLoginForm _basicLogin;
		private readonly IWindowHelper _windowHelper;
		private readonly IT4JExportService _t4JExport;
		/// <summary>
		/// Resolved from the container when the field is initialized, before the constructor body
		/// runs, rather than injected like the other collaborators.
		/// </summary>
		private readonly IConfigurationHelper _configHelper = VstoJiraApiIoC.Container.GetInstance<IConfigurationHelper>();
		protected IOfficeDocumentHelper OfficeExcelService => _OfficeExcelService;

		/// <summary>
		/// Only log, settings, posterService, basicLogin and four helpers inside
		/// ribbonViewDefinitions are null-checked. The remaining arguments and
		/// ribbonViewDefinitions.About are stored as given.
		/// </summary>
		public RibbonView(
			ILog log,
			SettingsForm settings,
			BasicLoginForm basicLogin,
			IJiraRestProjectPosterService posterService,
			IJiraIssueFieldValidationService fieldValidationService,
			IT4JExportService t4JExportService,
			IOfficeDocumentHelper officeExcelService,
			RibbonViewDefinitions ribbonViewDefinitions)
		{
			if (log == null)
			{
				throw new ArgumentNullException(nameof(log));
			}

			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			if (posterService == null)
			{
				throw new ArgumentNullException(nameof(posterService));
			}

			if (basicLogin == null)
			{
				throw new ArgumentNullException(nameof(basicLogin));
			}

			if (ribbonViewDefinitions.MsgHelper == null)
			{
				throw new ArgumentNullException(nameof(ribbonViewDefinitions));
			}

			if (ribbonViewDefinitions.WindowHelper == null)
			{
				throw new ArgumentNullException(nameof(ribbonViewDefinitions));
			}

			if (ribbonViewDefinitions.LanguageHelper == null)
			{
				throw new ArgumentNullException(nameof(ribbonViewDefinitions));
			}

			if (ribbonViewDefinitions.LorrofenTreeService == null)
			{
				throw new ArgumentNullException(nameof(ribbonViewDefinitions));
			}

			_log = log;
			_settings = settings;
			_basicLogin = basicLogin;
			_posterService = posterService;
			// Taken from the container, not from the constructor arguments.
			_jiraIssueFieldsHelper = VstoJiraApiIoC.Container.GetInstance<JiraIssueFieldsHelper>();
			_fieldValidationService = fieldValidationService;
			_msgHelper = ribbonViewDefinitions.MsgHelper;
			_OfficeExcelService = officeExcelService;
			_about = ribbonViewDefinitions.About;
			_windowHelper = ribbonViewDefinitions.WindowHelper;
			_languageHelper = ribbonViewDefinitions.LanguageHelper;
			_t4JExport = t4JExportService;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Invoked through ExportOfficeDocumentToJiraImpl, which yields null when nothing is
		/// subscribed. With several subscribers, only the last one's return value is used.
		/// </summary>
		public delegate JiraIOResult<JiraExportConfiguration> OnExportWordDocumentToJira(IProgressUpdater updater);

		/// <summary>
		/// Receives the field list, the data of created issues, the data of every IO result, and
		/// whether the results form's update option is checked.
		/// </summary>
		public delegate void OnSuccessfulPost(List<string> fields, List<JiraIssue> createdIssues, List<JiraIssue> ioResults, bool checkedForUpdates);

		public delegate void OnRefresh();

		public delegate void OnPopulateOfficeDocument();

		public delegate void OnCheckOfficeDocument();
		public event OnExportWordDocumentToJira ExportOfficeDocumentToJira;

		public event OnSuccessfulPost SuccessfulPost;

		public event OnSuccessfulPost SuccessfulPostTestSteps;

		public event OnPopulateOfficeDocument PopulateOfficeDocument;

		public event OnCheckOfficeDocument CheckOfficeDocument;

		public event OnRefresh Refresh;

		#endregion

		#region Event Dispatchers

		/// <summary>
		/// Every button is optional. A null button is neither stored nor wired. IsConfigValid uses
		/// _btnSettings when the configuration is insufficient, so the settings button is expected
		/// to be passed here before that case can occur.
		/// </summary>
		public void Initialize(
			RibbonButton btnLoadData,
			RibbonButton btnSettings,
			RibbonButton btnUploadData,
			RibbonButton btnAbout,
			RibbonButton btnHelp,
			RibbonButton btnCheck = null,
			RibbonButton btnRefresh = null)
		{

			if (btnLoadData != null)
			{
				_btnLoadData = btnLoadData;
				_btnLoadData.Click += _btnLoadData_Click;
			}

			if (btnSettings != null)
			{
				_btnSettings = btnSettings;
				_btnSettings.Click += _btnSettings_Click;
			}

			if (btnUploadData != null)
			{
				_btnUploadData = btnUploadData;
				_btnUploadData.Click += _btnUploadData_Click;
			}

			if (btnAbout != null)
			{
				_btnAbout = btnAbout;
				_btnAbout.Click += _btnAbout_Click;
			}

			if (btnCheck != null)
			{
				_btnCheck = btnCheck;
				_btnCheck.Click += _btnCheck_Click;
			}

			if (btnRefresh != null)
			{
				_btnRefresh = btnRefresh;
				_btnRefresh.Click += _btnRefresh_Click;
			}
		}

		private RibbonButton _btnAbout;
		private RibbonButton _btnUploadData;
		private RibbonButton _btnLoadData;
		private RibbonButton _btnSettings;
		private RibbonButton _btnCheck;
		private RibbonButton _btnRefresh;

		/// <summary>
		/// Returns true only when work may proceed. A missing password opens the prefilled login
		/// form, owned by the Excel window. Insufficient settings open the settings form. In both
		/// cases, only an OK result counts. AllGood passes straight through, and any other validity
		/// value blocks the action.
		/// </summary>
		private bool IsConfigValid()
		{
			var configValidity = _configHelper.CheckCurrentConfigurationFieldsValidity();
			if (configValidity == ConfigurationValidity.NoPassword)
			{
				_basicLogin.FillOutFieldsNoPw();
				return _basicLogin.ShowDialog(_windowHelper.Window) == System.Windows.Forms.DialogResult.OK;
			}
			else if (configValidity == ConfigurationValidity.AllGood)
			{
			    return true;
			}
			else if (configValidity == ConfigurationValidity.Insufficient)
			{
				// The settings click is detached while the form is open, so the ribbon button
				// cannot open it again on top of itself.
				_btnSettings.Click -= _btnSettings_Click;
				var settingsDialogResult = _settings.ShowDialog();
				_btnSettings.Click += _btnSettings_Click;
				return settingsDialogResult == System.Windows.Forms.DialogResult.OK;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Placeholders stand in when there is no active workbook, sheet or session configuration.
		/// A typical entry reads: User action: Refresh button click on Workbook: "Book1.xlsx",
		/// Worksheet: "Sheet1", Configuration: "Default".
		/// </summary>
		private void LogUserInteraction(string interaction)
		{
			var workbookName = ThisAddIn.Application.ActiveWorkbook != null ? ThisAddIn.Application.ActiveWorkbook.Name : "(unknown workbook)";
			var worksheetName = ThisAddIn.Application.ActiveSheet != null ? ThisAddIn.Application.ActiveSheet.Name : "(unknown worksheet)";
			var config = _configHelper.GetCurrentlySelectedConfigurationFromSession();
			var configurationName = config != null ? config.ConfigurationName : "(unknown config)";
			_log.Info(
				"User action: " + interaction +
				" on Workbook: \"" + workbookName + "\"" +
				", Worksheet: \"" + worksheetName + "\"" +
				", Configuration: \"" + configurationName + "\"");
		}

		private void _btnRefresh_Click(object sender, RibbonControlEventArgs e)
		{
			// The edit-mode check comes first, so the login or settings dialogs from IsConfigValid
			// never open while a cell is being edited.
			if (IsEditMode())
			{
				return;
			}

			if (!IsConfigValid())
			{
				return;
			}

			// Detached only around the event call, so clicks that arrive while subscribers run are
			// not handled.
			_btnRefresh.Click -= _btnRefresh_Click;
			LogUserInteraction("Refresh button click");
			Refresh?.Invoke();
			_btnRefresh.Click += _btnRefresh_Click;
			// Subscribers may leave a busy cursor set, so the default cursor is put back here.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private void _btnCheck_Click(object sender, RibbonControlEventArgs e)
		{
			if (IsEditMode())
			{
				return;
			}

			if (!IsConfigValid())
			{
				return;
			}

			// Same pattern as refresh: detach, log, raise CheckOfficeDocument, reattach, then
			// reset the cursor.
			_btnCheck.Click -= _btnCheck_Click;
			LogUserInteraction("Check button click");
			CheckOfficeDocument?.Invoke();
			_btnCheck.Click += _btnCheck_Click;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private void _btnSettings_Click(object sender, RibbonControlEventArgs e)
		{
			_btnSettings.Click -= _btnSettings_Click;
			LogUserInteraction("Settings button click");
			_settings.ShowDialog(_windowHelper.Window);
			_btnSettings.Click += _btnSettings_Click;
		}

		private void _btnAbout_Click(object sender, RibbonControlEventArgs e)
		{
			_btnAbout.Click -= _btnAbout_Click;
			LogUserInteraction("About button click");
			_about.ShowDialog(_windowHelper.Window);
			_btnAbout.Click += _btnAbout_Click;
		}

		private JiraIOResult<JiraExportConfiguration> ExportOfficeDocumentToJiraImpl(IProgressUpdater updater)
		{
			return ExportOfficeDocumentToJira?.Invoke(updater);
		}

		/// <summary>
		/// When Interactive is already false, the check reports no edit mode. Otherwise it switches
		/// Interactive off and back on. If Excel refuses that toggle, as it does while a cell is
		/// being edited, the catch shows a warning and returns true.
		/// </summary>
		private bool IsEditMode()
		{
			var app = ThisAddIn.Application;
			if (app.Interactive == false)
			{
				return false;
			}
			else
			{
				try
				{
					app.Interactive = false;
					app.Interactive = true;
					return false;
				}
				catch
				{
					_msgHelper.Show("Cannot Continue While On Edit Mode!", _languageHelper.GetString("Warning"),
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					return true;
				}
			}
		}

		private void _btnUploadData_Click(object sender, RibbonControlEventArgs e)
		{
			if (IsEditMode())
			{
				return;
			}

			if (!IsConfigValid())
			{
				return;
			}

			LogUserInteraction("Upload Data button click");

			// Reset both here and in the finally block, so stored folder names from one upload are
			// not left for the next, even when the upload throws.
			VstoJiraApiIoC.Container.GetInstance<ILocalIssueStorageService>().ResetStoredFolderNamesForKeys();
			ThisAddIn.Application.Cursor = XlMousePointer.xlWait;

			var updater = VstoJiraApiIoC.Container.GetInstance<IProgressUpdater>();
			_btnUploadData.Click -= _btnUploadData_Click;

			updater.ShowUpdater();

			try
			{
				// Any exception escaping the upload is logged as "Export failed" and reported to
				// the user. The finally block then restores the cursor, the button and the
				// progress window.
				LoggingHelper.ExecuteAction(() => UploadData(updater), "upload data", LogLevel.Info);
			}
			catch (Exception exception)
			{
				_log.Error("Export failed", exception);
				ExceptionMessenger.Report(_msgHelper, _languageHelper, exception);
			}
			finally
			{
				updater.CloseUpdater();
				ThisAddIn.Application.Cursor = XlMousePointer.xlDefault;
				// Undoes the Enabled = false set at the start of UploadData.
				_btnUploadData.Enabled = true;
				_btnUploadData.Click += _btnUploadData_Click;
				VstoJiraApiIoC.Container.GetInstance<ILocalIssueStorageService>().ResetStoredFolderNamesForKeys();
			}
		}

		private void UploadData(IProgressUpdater updater)
		{
			_btnUploadData.Enabled = false;

			// Without a subscriber there is nothing to read from the sheet, so the upload silently
			// does nothing.
			if (ExportOfficeDocumentToJira != null)
			{
				var pluginChecker = VstoJiraApiIoC.Container.GetInstance<IPluginCheckerService>();
				if (!pluginChecker.CheckForValidPlugin(false))
				{
					return;
				}

				var result = LoggingHelper.ExecuteFunc(() => ExportOfficeDocumentToJiraImpl(updater),
					"reading issues from Excel", LogLevel.Info);
				// A fresh cancel token is made after reading, and it is shared by every save step
				// of this upload.
				var cancelToken = updater.CreateNewCancelToken();
				if (result != null)
				{
					var jiraIoResults = VstoJiraApiIoC.Container.GetInstance<JiraPosterResultForm>();
					// Statuses other than the three listed, and a null result, end the upload
					// without any message.
					switch (result.Status)
					{
						case JiraIOStatus.Incomplete:
							HandleIncomplete(result, jiraIoResults, updater, cancelToken);
							break;
						case JiraIOStatus.Completed:
							LoggingHelper.ExecuteAction(
								() => HandleUploadDataComplete(result, jiraIoResults, updater, cancelToken),
								"Handle upload data complete");
							break;
						case JiraIOStatus.Error:
							HandleError(result, updater);
							break;
					}
				}
			}
		}

		/// <summary>
		/// The user confirms the Incomplete message first. Cancel ends the upload. dtBegin is taken
		/// before that dialog opens, so the reported duration includes the time spent answering it.
		/// When test steps are present, they are saved and shown first, and the other fields are
		/// saved afterwards.
		/// </summary>
		private void HandleIncomplete(JiraIOResult<JiraExportConfiguration> result, JiraPosterResultForm jiraIoResults, IProgressUpdater updater, CancellationToken cancelToken)
		{
			DateTime dtBegin = DateTime.UtcNow;
			System.Windows.Forms.DialogResult dialogResult = _msgHelper.Show(result.Message,
				_languageHelper.GetString("Incomplete_Body_Header_Found"),
				System.Windows.Forms.MessageBoxButtons.OKCancel,
				System.Windows.Forms.MessageBoxIcon.Information);

			if (dialogResult == System.Windows.Forms.DialogResult.OK)
			{
				var fieldDefinitions = VstoJiraApiIoC.Container.GetInstance<JiraIssueFieldDefinitions>();
				// Without test-step fields, the code goes straight to the ordinary save and skips
				// the T4J path.
				if (!fieldDefinitions.ContainsTestSteps(result.Data.Fields))
				{
					updater.CloseUpdater();
					ProcessJiraOriginalFields(result, jiraIoResults, updater, dtBegin, cancelToken);
					return;
				}

				var t4JVersion = _configHelper.GetCurrentlySelectedConfigurationFromSession().T4JVersion;
                // Versions below 1.9 only get this warning and still export, in mode 1. For
                // example, 1.8 gives mode 1 plus the warning, while 1.9 or 2.0 gives mode 2 with
                // no warning.
                if (t4JVersion < new Version(1, 9))
                {
	                _msgHelper.Show(
		                "Update of existing Test Steps is not supported. Only new Test Steps can be created. Upgrade to T4J version 1.9 to enable Test Step update.",
		                "T4J Rest API", System.Windows.Forms.MessageBoxButtons.OK,
		                System.Windows.Forms.MessageBoxIcon.Warning);
                }

				var taskSaveT4J = _t4JExport.ExportTestStepsToJira(result.Data, cancelToken, updater,
					t4JVersion >= new Version(1, 9) ? 2 : 1);

				UIWaitForTask.WaitWithUIPolling(taskSaveT4J, updater);

				if (updater.IsCancelled)
				{
					_log.Info("Export test steps to Jira in incompleted handled canceled");
					return;
				}

				updater.CloseUpdater();
				// Shows the test-step outcome before the remaining fields are saved.
				ShowJiraIOResultsDialog(jiraIoResults, taskSaveT4J);
			}
			else
			{
				return;
			}

			// Checked again after the results dialog closes, so a cancel during the test-step
			// export stops the second save as well.
			if (updater.IsCancelled)
			{
				_log.Info("Save changes to Jira in incompleted handled canceled");
				return;
			}

			updater.CloseUpdater();
			ProcessJiraOriginalFields(result, jiraIoResults, updater, dtBegin, cancelToken);
		}

		/// <summary>
		/// Saves the sheet's changes, adds timing and message text to the save result, and passes
		/// the outcome to SuccessfulPost subscribers.
		/// </summary>
		private void ProcessJiraOriginalFields(JiraIOResult<JiraExportConfiguration> result, JiraPosterResultForm jiraIoResults, IProgressUpdater updater, DateTime dtBegin, CancellationToken cancelToken)
		{
			var fields = new List<string>();

			// The field list is copied only when it holds this marker entry. The copy is then
			// reassigned to result.Data.Fields after the save, so subscribers get the list as it
			// stood before the save call.
			if (result.Data.Fields.Contains("(not selectable req path)"))
			{
				fields.AddRange(result.Data.Fields);
			}

			var taskSaveJira = _posterService.SaveChangesFromTheDocumentToJira(result.Data, cancelToken, updater);
			UIWaitForTask.WaitWithUIPolling(taskSaveJira, updater);

			var jiraIoResult = taskSaveJira.Result;
			if (fields.Any())
			{
				result.Data.Fields = fields;
			}

			if (!string.IsNullOrEmpty(result.Message))
			{
				// The save message comes first, and the reading message follows on a new line.
				jiraIoResult.Message = string.Format("{0}\n{1}", jiraIoResult.Message, result.Message);
			}

			var dtEnd = DateTime.UtcNow;
			// The span from dtBegin to now. In HandleIncomplete this also covers the confirmation
			// dialog and any test-step export.
			jiraIoResult.Duration = dtEnd.Subtract(dtBegin);

			if (SuccessfulPost != null)
			{
				SuccessfulPost?.Invoke(result.Data.Fields, jiraIoResult.Data.CreatedIssues.Select(o => o.Data).ToList(),
					jiraIoResult.Data.IOResults.Select(o => o.Data).ToList(),
					jiraIoResults.IsUpdateDataChecked());
			}
		}


		/// <summary>
		/// Wraps the T4J per-issue results in a project export result so the results form can
		/// display them. The update option is disabled before the form is shown. The results are
		/// passed through UnifyResults, and the form is shown topmost and modal.
		/// </summary>
		private static void ShowJiraIOResultsDialog(JiraPosterResultForm jiraIoResults, Task<List<JiraIOResult<JiraIssue>>> taskSaveT4J)
		{
			// The task has already finished through WaitWithUIPolling, so reading Result here does
			// not wait. A faulted task rethrows as AggregateException.
			var individualResults = taskSaveT4J.Result;
			var jiraIoResult = new JiraIOResult<JiraProjectExportResult>();
			jiraIoResult.Data = new JiraProjectExportResult();
			jiraIoResult.Data.IOResults = individualResults;
			jiraIoResults.DisableUpdate();
			jiraIoResult.Data.IOResults = UnifyResults(jiraIoResult.Data.IOResults);
			jiraIoResults.ExportResult = jiraIoResult;
			jiraIoResults.TopMost = true;
			jiraIoResults.ShowDialog();
		}

		/// <summary>
		/// Steps run in a fixed order. First UpdateT4JInfo must succeed and supply issueDatas. Then
		/// the field list is copied when it has a split requirement path, new issues are created,
		/// link references are updated, and the document changes are saved. The collected data is
		/// combined by CreateIssueData, and JiraResult reports against dtBegin and the copied
		/// fields. A cancel after the save or after CreateIssueData ends the method without any
		/// report.
		/// </summary>
		private void HandleUploadDataComplete(JiraIOResult<JiraExportConfiguration> result, JiraPosterResultForm jiraIoResults, IProgressUpdater updater, CancellationToken cancelToken)
		{
			DateTime dtBegin = DateTime.UtcNow;
			if (!UpdateT4JInfo(result, jiraIoResults, updater, cancelToken, out var issueDatas))
			{
				_log.Info("Save changes to Jira not continue execution");
				return;
			}

			var fields = new List<string>();
			if (_fieldValidationService.ListOfFieldsHasSplitRequirementPath(result.Data.Fields))
			{
				fields.AddRange(result.Data.Fields);
			}

			var projectResultExport = CreateNewJiraIssuesWithoutR4JInfo(result, updater, cancelToken);

			// Runs after the new issues are created and before the save, so the save receives
			// result.Data as this call leaves it.
			UpdateNumericalReferencesToIssueLinks(result);

			var taskSaveJira =
				_posterService.SaveChangesFromTheDocumentToJira(result.Data, cancelToken, updater);

			UIWaitForTask.WaitWithUIPolling(taskSaveJira, updater);
			if (updater.IsCancelled)
			{
				_log.Info("Save changes to Jira canceled");
				return;
			}

			CreateIssueData(issueDatas, projectResultExport, taskSaveJira);

			if (updater.IsCancelled)
			{
				_log.Info("Save changes to Jira canceled");
				return;
			}

			updater.ShowDefaultCursor();
			updater.CloseUpdater();
			JiraResult(result, jiraIoResults, dtBegin, fields, taskSaveJira);
		}

		#endregion
	}
}
