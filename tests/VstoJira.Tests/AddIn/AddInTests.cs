/*
 * Starts the add-in against an Excel application and a Jira fixture, then checks the ribbon it
 * builds and that Load, Upload and About end at dialogs without writing to the sheet. StartAddIn
 * calls Start, flattens every ribbon's tabs, groups and items into one ordered button array, then
 * points the container's session at the fixture's server and credentials.
 */
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using VstoJira.Api;
using VstoJira.Api.IoC;
using VstoJira.Plugin.Excel;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace VstoJira.Tests.AddIn
{
    /// <summary>
    /// Joins the AddIn collection, so it never runs beside other tests that touch the static
    /// container.
    /// </summary>
    [Collection("AddIn")]
    public class AddInTests
    {
        /// <summary>Starts the add-in in the Excel stand-in as Excel does; returns its ribbon buttons by name.</summary>
        internal static RibbonButton[] StartAddIn(Excel.Application excel, JiraStandInFixture jira, out ThisAddIn addIn)
        {
            addIn = new ThisAddIn { Application = excel };
            var buttons = addIn.Start().SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>().ToArray();
            var session = VstoJiraApiIoC.Container.GetInstance<Configuration>();
            session.ConfigurationName = "stand-in";
            session.JiraServer = jira.Server.BaseUrl;
            session.User = JiraStandInFixture.User;
            session.Password = JiraStandInFixture.Password;
            return buttons;
        }

        [Fact]
        public void StartShowsTheRibbonAndLoadStopsAtTheLicenceCheck()
        {
            using (var jira = new JiraStandInFixture())
            {
                var excel = new Excel.Application();
                excel.AddWorkbook("Book1");
                var buttons = StartAddIn(excel, jira, out _);

                // The order is the order StartAddIn's flattening yields, so buttons[0], [1] and
                // [5] below are Load_Data, Upload_Data and About.
                Assert.Equal(new[] { "Load_Data", "Upload_Data", "Check", "Refresh", "Settings", "About", "Help" }, buttons.Select(b => b.Name));
                Assert.Equal(new[] { "Load", "Upload", "Settings" }, buttons.Where(b => b.Enabled).Select(b => b.Label).Take(3));
                using (var dialogs = new DialogCloser())
                {
                    buttons[0].PerformClick();
                    buttons[1].PerformClick();
                    buttons[5].PerformClick();
                    // Disposing here closes the open dialogs before Closed is read; the using
                    // block disposes again afterwards.
                    dialogs.Dispose();
                    // Two of the three clicks end at the licence error dialog.
                    Assert.Equal(2, dialogs.Closed.Count(d => d == "Plugin License Error: OK"));
                    Assert.Contains(dialogs.Closed, d => d.Contains("Office To Jira Integration"));
                }
                // A null Value2 for the used range means nothing reached the sheet.
                Assert.Null(((Excel.Worksheet)excel.ActiveSheet).UsedRange.Value2);
            }
        }
    }
}
