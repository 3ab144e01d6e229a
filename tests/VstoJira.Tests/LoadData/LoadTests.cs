/*
 * Drives the loading of Jira issues into a real Excel instance through the add-in's ribbon code,
 * against a new JiraStandIn server per test. Each test builds a wizard result in code, sets it on
 * the container's LoadDataWizardForm, invokes the ribbon view's private
 * CreateAndUpdateMetadataSheet by reflection, and reads back the active sheet's used range as
 * strings. The tests check the written cells, cell comments, the hidden Jira_Metadata sheet, the
 * Refresh and Check buttons, a refresh after a change on the server, the split requirement path,
 * and number formats under a German culture. The AddIn collection keeps these tests from running
 * in parallel with other tests in that collection.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools.Ribbon;
using VstoJira.Api.IoC;
using VstoJira.Plugin.Excel;
using VstoJira.Plugin.Excel.Forms;
using VstoJira.Plugin.Models;
using VstoJira.Tests.AddIn;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace VstoJira.Tests.LoadData
{
    [Collection("AddIn")]
    public class LoadTests : IDisposable
    {
        private readonly JiraStandInFixture _jira = new JiraStandInFixture();
        private readonly Excel.Application _excel = new Excel.Application();
        private readonly RibbonButton[] _buttons;
        private readonly ThisAddIn _addIn;

        internal ThisAddIn AddIn => _addIn;

        internal JiraStandInFixture Jira => _jira;

        internal RibbonButton[] Buttons => _buttons;

        public LoadTests()
        {
            // The workbook is added before the add-in starts, which gives the load an active sheet
            // to write to.
            _excel.AddWorkbook("Book1");
            // StartAddIn returns the ribbon buttons and hands back the started add-in through the
            // out parameter.
            _buttons = AddInTests.StartAddIn(_excel, _jira, out _addIn);
        }

        public void Dispose() => _jira.Dispose();

        /// <summary>
        /// Loads as the ribbon does once the wizard closed with OK (the licence check before the wizard refuses
        /// against the stand-in): the wizard's result, then the metadata sheet and the add-in's populate handler.
        /// </summary>
        internal Excel.Worksheet Load(LoadDataConfigurationType type, string jql, string sorting, params string[] fields)
        {
            var session = VstoJiraApiIoC.Container.GetInstance<VstoJira.Api.Configuration>();
            if (sorting != null) session.SortingType = sorting; // as the wizard's sorting page sets it; null: finished before it
            // The key and name set here match project TP in the seed.
            session.ProjectKeyR4JSelectedForSorting = "TP";
            session.ProjectNameR4JSelectedForSorting = "Test Project";
            var wizard = VstoJiraApiIoC.Container.GetInstance<LoadDataWizardForm>();
            // Result is set by reflection, and both ProjectJql and SearchJql get the same query,
            // so either configuration type reads it.
            typeof(LoadDataWizardForm).GetProperty("Result").SetValue(wizard,
                new LoadDataConfiguration { ConfigurationType = type, ProjectJql = jql, SearchJql = jql, IncludedFields = fields.ToList() });
            // _ribbonView is private on ThisAddIn, and CreateAndUpdateMetadataSheet is private on
            // the view, hence the reflection.
            var view = typeof(ThisAddIn).GetField("_ribbonView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_addIn);
            view.GetType().GetMethod("CreateAndUpdateMetadataSheet", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { wizard, _excel });
            return (Excel.Worksheet)_excel.ActiveSheet;
        }

        /// <summary>
        /// Reads the used range row by row, 1-based as Excel counts. Each Value2 goes through
        /// Convert.ToString, so an empty cell becomes an empty string and a number becomes text in
        /// the current culture.
        /// </summary>
        private static string[][] Cells(Excel.Worksheet sheet)
        {
            var used = sheet.UsedRange;
            return Enumerable.Range(1, used.Rows.Count).Select(r => Enumerable.Range(1, used.Columns.Count)
                .Select(c => (string)Convert.ToString(((Excel.Range)sheet.Cells[r, c]).Value2)).ToArray()).ToArray();
        }

        [Fact]
        public void ProjectLoadWritesIssuesCommentsAndMetadata()
        {
            // JiraKeyDescending orders the rows from TP-4 down to TP-1, even though the JQL orders
            // by key ascending.
            var sheet = Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyDescending", "Key", "Issue Type", "Summary", "Priority", "Comments");

            Assert.Equal("Sheet1", sheet.Name);
            Assert.Equal(new[]
            {
                new[] { "Key", "Issue Type", "Summary", "Priority", "Comments" },
                new[] { "TP-4", "Test", "Test the login", "Medium", "" },
                new[] { "TP-3", "Bug", "Login fails with umlauts", "Highest", "" },
                new[] { "TP-2", "Requirement", "User can log out", "Medium", "" },
                new[] { "TP-1", "Requirement", "User can log in", "High", "" },
            }, Cells(sheet));
            // The Comments column stays empty; the comment text goes into an Excel cell comment
            // instead, here on TP-3's row (row 3, column 5).
            Assert.Contains("Seen on Windows only.", ((Excel.Range)sheet.Cells[3, 5]).Comment.Text());

            var metadata = (Excel.Worksheet)_excel.ActiveWorkbook.Sheets["Jira_Metadata"];
            Assert.Equal(Excel.XlSheetVisibility.xlSheetHidden, metadata.Visible);
            // Index 2 is row 3 of the metadata sheet; its first four cells hold the sheet name,
            // configuration name, server URL and user.
            Assert.Equal(new[] { "Sheet1", "stand-in", _jira.Server.BaseUrl, "admin" }, Cells(metadata)[2].Take(4));
            Assert.True(_buttons.Single(b => b.Name == "Refresh").Enabled && _buttons.Single(b => b.Name == "Check").Enabled);
        }

        [Fact]
        public void WizardFinishedOnItsFirstPageLoadsTheRequiredFields()
        {
            // Unlike Load, this goes through the real wizard and finishes on the project page, so
            // the result carries only the required fields.
            var wizard = VstoJiraApiIoC.Container.GetInstance<LoadDataWizardForm>();
            wizard.Show();
            var projects = (Plugin.Excel.Controls.Listbox.AutoSearchListBox)wizard.CurrentPage.GetType()
                .GetField("lbxProjects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard.CurrentPage);
            // PumpUntil processes messages until the asynchronous project list holds both seeded
            // projects.
            AddInContainer.PumpUntil(() => !projects.IsDataLoadingAsync && projects.Items.Count == 2);
            projects.SelectedItem = projects.Items.Cast<VstoJira.Api.JiraModels.JiraProjectSummary>().Single(p => p.key == "TP");
            wizard.Finish();
            wizard.Hide();
            var view = typeof(ThisAddIn).GetField("_ribbonView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_addIn);
            view.GetType().GetMethod("CreateAndUpdateMetadataSheet", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { wizard, _excel });

            var cells = Cells((Excel.Worksheet)_excel.ActiveSheet);
            Assert.Equal(new[] { "Key", "Project Key", "Issue Type", "Summary" }, cells[0]);
            // No sorting page was visited, so the rows keep the JQL's key order.
            Assert.Equal(new[] { "TP-1", "TP-2", "TP-3", "TP-4" }, cells.Skip(1).Select(r => r[0]));
        }

        [Fact]
        public void RefreshPicksUpAChangeAndAnEmptyResultLeavesTheHeader()
        {
            // A null sorting leaves SortingType as it was, as if the wizard finished before the
            // sorting page.
            var sheet = Load(LoadDataConfigurationType.Jql, "project = TP AND issuetype = Bug", null, "Key", "Summary");
            Assert.Equal(new[] { new[] { "Key", "Summary" }, new[] { "TP-3", "Login fails with umlauts" } }, Cells(sheet));

            // Changes the server's copy of TP-3 directly; Refresh then has to rewrite the cell
            // with the new summary.
            _jira.Server.Issue("TP-3")["fields"]["summary"] = "Login fails with accents";
            _buttons.Single(b => b.Name == "Refresh").PerformClick();
            Assert.Equal(new[] { "TP-3", "Login fails with accents" }, Cells(sheet)[1]);

            // A query that matches no issues still writes the header row.
            sheet = Load(LoadDataConfigurationType.Jql, "project = TP AND issuetype = Task", "None", "Key", "Summary");
            Assert.Equal(new[] { new[] { "Key", "Summary" } }, Cells(sheet));
        }

        [Fact]
        public void RequirementPathSplitsIntoLevelsInTreeOrder()
        {
            // With the tree sort, the rows follow the requirements tree and the path is split into
            // Level columns. TP-3 has TP-1 as its fourth level, and TP-4 comes last with empty
            // levels.
            var sheet = Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "R4JRequirementsTree", "Key", "Requirement Path(split - up)");
            Assert.Equal(new[]
            {
                new[] { "Key", "Level1", "Level2", "Level3", "Level4", "Level5" },
                new[] { "TP-2", "Test Project", "", "", "", "" },
                new[] { "TP-3", "Test Project", "Specification", "Authentication", "TP-1", "" },
                new[] { "TP-1", "Test Project", "Specification", "Authentication", "", "" },
                new[] { "TP-4", "", "", "", "", "" },
            }, Cells(sheet));

            var issues = new System.Collections.Generic.List<VstoJira.Api.JiraModels.JiraIssue> { new VstoJira.Api.JiraModels.JiraIssue { { "key", "TP-1" } } };
            // Under the tree sort, SortIssues returns the very same list object for a single
            // issue.
            Assert.Same(issues, new VstoJira.Api.Helpers.Tools.IssueListSortHelper().SortIssues(issues, new VstoJira.Api.Configuration { SortingType = "R4JRequirementsTree" }));
        }

        [Fact]
        public void OneFieldLoadsAndNumbersGetExcelsOwnFormatCodes()
        {
            var sheet = Load(LoadDataConfigurationType.Jql, "project = TP AND issuetype = Bug", null, "Key");
            Assert.Equal(new[] { new[] { "Key" }, new[] { "TP-3" } }, Cells(sheet));

            // The custom fields are added to the shared definitions before the load, so Story
            // Points is known as a field.
            VstoJiraApiIoC.Container.GetInstance<VstoJira.Api.JiraModels.JiraIssueFieldDefinitions>().AddRange( // as the fields page adds them
                VstoJiraApiIoC.Container.GetInstance<VstoJira.Api.Interface.ICustomFieldHelper>().GetCustomFieldsAsync().Result.Where(d => d.IsCustom));
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // comma as decimal separator
            try
            {
                sheet = Load(LoadDataConfigurationType.Jql, "project = TP AND issuetype = Bug", null, "Key", "Story Points");
                // Even under de-DE, the format is #,##0 because NumberFormat takes Excel's own
                // codes, not the culture's separators.
                Assert.Equal("#,##0", ((Excel.Range)sheet.Cells[2, 2]).NumberFormat);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
