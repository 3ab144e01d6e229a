/*
 * Runs the ribbon's Check on a sheet loaded from Jira through a LoadTests instance that each test
 * owns and disposes, then inspects which cells turn yellow and which comments they get. Check
 * clicks the button with dialogs closed automatically and returns their texts, so an empty list
 * means no dialog appeared. Cells are 1-based with row 1 as the header, so row 3 is the second
 * issue, and with the column lists below, column 4 is Summary, 5 Priority and 6 Assignee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Plugin.Models;
using VstoJira.Tests.LoadData;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace VstoJira.Tests.Check
{
    [Collection("AddIn")]
    public class CheckTests : IDisposable
    {
        private readonly LoadTests _load = new LoadTests();

        public void Dispose() => _load.Dispose();

        private List<string> Check()
        {
            using (var dialogs = new DialogCloser())
            {
                _load.Buttons.Single(b => b.Name == "Check").PerformClick();
                // Closes the dialogs before Closed is read.
                dialogs.Dispose();
                return dialogs.Closed;
            }
        }

        private static Excel.Range Cell(Excel.Worksheet sheet, int row, int column) => (Excel.Range)sheet.Cells[row, column];

        [Fact]
        public void EditedCellsAreHighlightedWithTheJiraValueAndClearedWhenUndone()
        {
            var sheet = _load.Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyAscending", "Key", "Project Key", "Issue Type", "Summary", "Priority", "Assignee");
            // Switched on after the load so Check writes the Jira value as a comment on each
            // marked cell.
            VstoJira.Api.IoC.VstoJiraApiIoC.Container.GetInstance<VstoJira.Api.Configuration>().Compare.ShowChangesAsExcelComments = true;
            Cell(sheet, 3, 4).Value2 = "User can sign out";
            Cell(sheet, 4, 5).Value2 = "Low";
            Cell(sheet, 4, 6).Value2 = "admin";
            Check();

            // Scans rows 1 to 5 and columns 1 to 6 row by row, so the expected tuples are listed
            // in that order.
            var marked = Enumerable.Range(1, 5).SelectMany(r => Enumerable.Range(1, 6).Select(c => Tuple.Create(r, c)))
                .Where(p => Cell(sheet, p.Item1, p.Item2).Interior.Color == (double)Excel.XlRgbColor.rgbYellow).ToList();
            Assert.Equal(new[] { Tuple.Create(3, 4), Tuple.Create(4, 5), Tuple.Create(4, 6) }, marked);
            Assert.Contains("User can log out", Cell(sheet, 3, 4).Comment.Text());
            Assert.Contains("Highest", Cell(sheet, 4, 5).Comment.Text());
            Assert.DoesNotContain("Highest", Cell(sheet, 4, 6).Comment.Text()); // the assignee's own values, not the priority's

            // Putting the Jira values back must make Check undo its marks: the comment goes and
            // the fill stops being yellow.
            Cell(sheet, 3, 4).Value2 = "User can log out";
            Cell(sheet, 4, 5).Value2 = "Highest";
            Check();
            Assert.Null(Cell(sheet, 3, 4).Comment);
            Assert.NotEqual((double)Excel.XlRgbColor.rgbYellow, Cell(sheet, 4, 5).Interior.Color);
        }

        [Fact]
        public void NewRowsAndColumnsOutsideJiraDoNotStopTheCheck()
        {
            var sheet = _load.Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyAscending", "Key", "Project Key", "Issue Type", "Summary");
            // A number in a header cell past the loaded columns, and a summary in row 6 as a new
            // row.
            Cell(sheet, 1, 5).Value2 = 2026d;
            Cell(sheet, 6, 4).Value2 = "A new task";
            Cell(sheet, 3, 4).Value2 = "User can sign out";
            var shown = Check();
            // No dialog at all, yet the real edit in row 3 is still marked.
            Assert.Empty(shown);
            Assert.Equal((double)Excel.XlRgbColor.rgbYellow, Cell(sheet, 3, 4).Interior.Color);
        }

        [Fact]
        public void SheetWithoutTheKeyHeaderIsReported()
        {
            var sheet = _load.Load(LoadDataConfigurationType.Project, "project = \"TP\" ORDER BY key", "JiraKeyAscending", "Key", "Project Key", "Issue Type", "Summary");
            // With the Key header overwritten, Check shows one error dialog and marks nothing:
            // cell (2,4) keeps -4142, not yellow.
            Cell(sheet, 1, 1).Value2 = "Id";
            var shown = Check();
            Assert.Equal(new[] { "Error: OK" }, shown);
            Assert.Equal(-4142d, Cell(sheet, 2, 4).Interior.Color);
        }
    }
}
