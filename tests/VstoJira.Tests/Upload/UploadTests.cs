/*
 * Runs the ribbon's upload path against a workbook loaded through LoadTests, calling the ribbon
 * view's private methods by reflection in sequence. Upload reads the active sheet with
 * ExportOfficeDocumentToJiraImpl, picks a handler by the result status and returns the dialogs
 * closed meanwhile. The result form is kept in _results so tests can inspect it after the call.
 * Tests change cells, upload, then check the server, the sheet and that form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Screens;
using VstoJira.Plugin.Excel;
using VstoJira.Plugin.Models;
using VstoJira.Tests.AddIn;
using VstoJira.Tests.LoadData;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace VstoJira.Tests.Upload
{
    [Collection("AddIn")]
    public class UploadTests : IDisposable
    {
        /// <summary>
        /// Provides the add-in, the Jira fixture and the Load helper; disposing it releases them.
        /// </summary>
        private readonly LoadTests _load = new LoadTests();

        private JiraPosterResultForm _results;

        public void Dispose() => _load.Dispose();

        /// <summary>
        /// Finds a non-public instance method on the object's own type; with no match GetMethod
        /// returns null and Invoke throws.
        /// </summary>
        private static object Call(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);

        /// <summary>
        /// Uploads the active sheet as the ribbon does once the licence check passed (it refuses against the
        /// stand-in): reads the sheet, then handles the result by its status. Returns the windows shown.
        /// </summary>
        private List<string> Upload()
        {
            // The add-in's private _ribbonView; its type is never named here, so its methods are
            // reached through Call.
            var view = typeof(ThisAddIn).GetField("_ribbonView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_load.AddIn);
            var updater = VstoJiraApiIoC.Container.GetInstance<IProgressUpdater>();
            // The same updater is passed to the read and to the handlers, and is closed only after
            // they return.
            updater.ShowUpdater();
            using (var dialogs = new DialogCloser())
            {
                var result = (JiraIOResult<JiraExportConfiguration>)Call(view, "ExportOfficeDocumentToJiraImpl", updater);
                var form = _results = VstoJiraApiIoC.Container.GetInstance<JiraPosterResultForm>();
                // A new token is made after the read and handed only to the Incomplete and
                // Completed handlers; HandleError gets neither form nor token.
                var token = updater.CreateNewCancelToken();
                switch (result.Status)
                {
                    case JiraIOStatus.Incomplete: Call(view, "HandleIncomplete", result, form, updater, token); break;
                    case JiraIOStatus.Completed: Call(view, "HandleUploadDataComplete", result, form, updater, token); break;
                    case JiraIOStatus.Error: Call(view, "HandleError", result, updater); break;
                }
                updater.CloseUpdater();
                // Disposed before Closed is returned, as in the settings test.
                dialogs.Dispose();
                return dialogs.Closed;
            }
        }

        /// <summary>Loads TP, changes the summary of TP-2 and adds a bug with the given summary in row 6.</summary>
        private Excel.Worksheet LoadAndChangeTp2AndAddABug(string bugSummary)
        {
            // Row 1 holds the headers, TP-1 is row 2 and TP-2 row 3, so cell (3,4) is TP-2's
            // summary. Row 6 follows TP-4 in row 5 and is left without a key, which makes it a new
            // issue.
            var sheet = _load.Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyAscending", "Key", "Project Key", "Issue Type", "Summary");
            ((Excel.Range)sheet.Cells[3, 4]).Value2 = "User can sign out";
            ((Excel.Range)sheet.Cells[6, 2]).Value2 = "TP";
            ((Excel.Range)sheet.Cells[6, 3]).Value2 = "Bug";
            ((Excel.Range)sheet.Cells[6, 4]).Value2 = bugSummary;
            return sheet;
        }

        [Fact]
        public void ChangedCellAndNewRowAreSaved()
        {
            var sheet = LoadAndChangeTp2AndAddABug("Logout button missing");
            var shown = Upload();

            // Only the results window shows. TP-2 is updated and the new row is created as TP-5,
            // whose key is written into column A of row 6.
            Assert.StartsWith("Results", Assert.Single(shown));
            Assert.Equal(new[] { "TP-2", "TP-5" }, _results.ExportResult.Data.IOResults.Where(r => r.Status == JiraIOStatus.Completed).Select(r => r.Data.GetKey()));
            Assert.Equal("User can sign out", (string)_load.Jira.Server.Issue("TP-2")["fields"]["summary"]);
            Assert.Equal("Logout button missing", (string)_load.Jira.Server.Issue("TP-5")["fields"]["summary"]);
            Assert.Equal("TP-5", ((Excel.Range)sheet.Cells[6, 1]).Value2);
        }

        [Fact]
        public void RefusedCreationCountsAsFailedNotCreated()
        {
            // A null summary leaves the new row without one, so its creation fails; the result
            // form then counts one update, no creation and one failure.
            LoadAndChangeTp2AndAddABug(null);
            Assert.StartsWith("Results", Assert.Single(Upload()));
            var summary = (System.Windows.Forms.Control)typeof(JiraPosterResultForm).GetField("rtbSummary", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_results);
            Assert.Matches(@"Updated: 1\s+Created: 0\s+Failed To Sync: 1", summary.Text);
        }

        [Fact]
        public void SheetWithoutTheSummaryHeaderIsReportedAndNothingIsSaved()
        {
            // Renaming header D to "Title" stops the whole upload: only an "Error: OK" dialog
            // shows, and TP-2 keeps its old summary although its cell changed.
            var sheet = _load.Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyAscending", "Key", "Project Key", "Issue Type", "Summary");
            ((Excel.Range)sheet.Cells[1, 4]).Value2 = "Title";
            ((Excel.Range)sheet.Cells[3, 4]).Value2 = "User can sign out";

            var shown = Upload();
            Assert.Equal(new[] { "Error: OK" }, shown);
            Assert.Equal("User can log out", (string)_load.Jira.Server.Issue("TP-2")["fields"]["summary"]);
        }
    }
}
