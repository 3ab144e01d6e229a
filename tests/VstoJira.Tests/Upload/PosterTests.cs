/*
 * Saves sheet data to Jira through the Poster and T4JExportService, then reads the outcome back
 * from the fixture's server and the issue service. ReadSheet turns a header row plus data rows
 * into a sheet. SaveNewIssuesToJiraAsync creates the rows with an empty key and writes the new key
 * into the sheet. SaveChangesFromTheDocumentToJira then updates the keyed rows. Each row gets a
 * result with a status and a message.
 */
using System;
using System.Linq;
using System.Threading;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VstoJira.Tests.Upload
{
    public class PosterTests : IDisposable
    {
        private readonly JiraStandInFixture _jira = new JiraStandInFixture();
        private readonly CoreServices _services;

        public PosterTests()
        {
            _services = new CoreServices(_jira);
        }

        public void Dispose() => _jira.Dispose();

        [Fact]
        public void SheetIsSavedToJira()
        {
            // Compared with the data read in IssueReadingTests, this sheet changes TP-3's summary
            // and moves its link from TP-1 to TP-2. It moves TP-2 to a new requirement folder,
            // adds a comment to TP-3 and adds one keyless row.
            var sheet = _services.ReadSheet(new object[,]
            {
                { "Key", "Project Key", "Issue Type", "Summary", "Priority", "Labels", "Issue Links", "New Comment", "Requirement Path" },
                { "TP-1", "TP", "Requirement", "User can log in", "High", "auth\nui", "", "", "Test Project/Specification/Authentication" },
                { "TP-2", "TP", "Requirement", "User can log out", "Medium", "", "", "", "Test Project/Specification/Logout" },
                { "TP-3", "TP", "Bug", "Login fails with umlauts and accents", "Highest", "auth", "blocks:TP-2", "Reproduced", "Test Project/Specification/Authentication/TP-1" },
                { "", "TP", "Task", "Write the manual", "Low", "docs", "", "", "" },
            });

            // Only the keyless row is created; it is numbered after the four existing issues, and
            // its row in the sheet carries the key TP-5 before the change pass runs.
            var created = _services.Poster.SaveNewIssuesToJiraAsync(sheet, CancellationToken.None).Result;
            Assert.Equal(JiraIOStatus.Completed, created.Data.CreatedIssues.Single().Status);
            Assert.Equal("TP-5", sheet.Issues[3].GetKey());
            var manual = _jira.Server.Issue("TP-5");
            Assert.Equal("Write the manual", (string)manual["fields"]["summary"]);
            Assert.Equal("Low", (string)manual["fields"]["priority"]["name"]);

            // Runs after creation, so every row now has a key; no row may end in Error.
            var saved = _services.Poster.SaveChangesFromTheDocumentToJira(sheet, CancellationToken.None).Result;
            Assert.Equal(JiraIOStatus.Completed, saved.Status);
            Assert.All(saved.Data.IOResults, r => Assert.NotEqual(JiraIOStatus.Error, r.Status));

            var bug = _jira.Server.Issue("TP-3");
            Assert.Equal("Login fails with umlauts and accents", (string)bug["fields"]["summary"]);
            // TP-3 now links to TP-2 and TP-1 shows no link, so changing one end of the link
            // removed the old link from both issues.
            var issues = _services.IssueService.GetIssuesByIssueKeyListAsync(new[] { "TP-1", "TP-2", "TP-3" }.ToList(), null, true).Result;
            Assert.Equal("blocks:TP-2", issues[2].GetValue("issuelinks"));
            Assert.Equal(string.Empty, issues[0].GetValue("issuelinks"));
            Assert.Equal("Test Project/Specification/Logout", issues[1].GetValue("requirementPath"));
            var comments = new VstoJira.Api.JiraRestServices.JiraRestCommentService(_services.Language, _services.ConfigurationHelper, _services.Log, _services.FieldDefinitions)
                .GetCommentIssueDictionaryAsync(new TestProgressUpdater(), issues, 10).Result;
            // The new comment is added after the existing one, not in its place.
            Assert.Equal(new[] { "Seen on Windows only.", "Reproduced" }, comments["TP-3"].Comments.Select(c => c.Body));
        }

        [Fact]
        public void SheetRowsNameTheirLinkedRowsByKeyAndKeepCellErrorsOut()
        {
            // The matrix's first column is empty, and a link cell may name a linked row by number.
            // "blocks:2" becomes "blocks:TP-1" because row 2, counting the header as row 1, is
            // TP-1, while "12" has no such row and stays as written. The "someday" due date puts
            // TP-3 in Failed instead of Success.
            var read = _services.FieldsHelper.ArrayToJiraIssues(new VstoJira.Api.Helpers.JiraModels.Matrix2D<object>(new object[,]
            {
                { null, "Key", "Project Key", "Issue Type", "Summary", "Issue Links", "Due Date" },
                { null, "TP-1", "TP", "Requirement", "User can log in", "", "" },
                { null, "TP-2", "TP", "Requirement", "User can log out", "blocks:2\nis blocked by:12", "" },
                { null, "TP-3", "TP", "Bug", "Login fails", "", "someday" },
            }));

            Assert.Equal(new[] { "TP-1", "TP-2" }, read.Success.Select(r => r.Data.GetKey()));
            Assert.Equal("blocks:TP-1\nis blocked by:12", VstoJira.Api.Helpers.DataFormatter.IssueLinkDataFormatter.ConvertIssueLinkValuesToString(read.Success[1].Data.GetValue("issuelinks")));
            Assert.Equal("TP-3", read.Failed.Single().Data.GetKey());
        }

        [Fact]
        public void RowErrorsAreReportedInTheirResults()
        {
            // TP-2 sets Status to "Done" while the server has "Open", TP-4 uses the link name
            // "depends on", and the new row asks for priority "Urgent".
            var sheet = _services.ReadSheet(new object[,]
            {
                { "Key", "Project Key", "Issue Type", "Summary", "Status", "Issue Links", "Priority" },
                { "TP-2", "TP", "Requirement", "User can log out", "Done", "", "Medium" },
                { "TP-4", "TP", "Test", "Test the login", "Open", "depends on:TP-1", "Medium" },
                { "", "TP", "Task", "A new task", "", "", "Urgent" },
            });

            // The single new row fails, with the message naming the field before the server's
            // text.
            var created = _services.Poster.SaveNewIssuesToJiraAsync(sheet, CancellationToken.None).Result.Data.CreatedIssues.Single();
            Assert.Equal(JiraIOStatus.Error, created.Status);
            Assert.Equal("Priority: Specify a valid priority: 'Urgent'", created.Message);

            var results = _services.Poster.SaveChangesFromTheDocumentToJira(sheet, CancellationToken.None).Result.Data.IOResults;
            Assert.Contains(results, r => r.Data.GetKey() == "TP-2" && r.Status == JiraIOStatus.Error && r.Message == "Read Only Field(s) Changed, Should Not Be Uploaded");
            Assert.Contains(results, r => r.Data.GetKey() == "TP-4" && r.Status == JiraIOStatus.Error && r.Message.Contains("depends on"));
            // The refused status change never reaches the server: TP-2 stays Open.
            Assert.Equal("Open", (string)_jira.Server.Issue("TP-2")["fields"]["status"]["name"]);
        }

        [Fact]
        public void TestStepsAreCreatedAndUpdated()
        {
            // Three step rows for the same test TP-4; the first two carry names of its existing
            // steps and the third is new.
            var sheet = _services.ReadSheet(new object[,]
            {
                { "Key", "Project Key", "Issue Type", "Summary", "Test Step Name", "Test Step Description", "Test Step Expected Result" },
                { "TP-4", "TP", "Test", "Test the login", "Open the login page", "Go to /login", "The form is shown" },
                { "TP-4", "TP", "Test", "Test the login", "Log in", "Enter admin / admin", "The start page is shown" },
                { "TP-4", "TP", "Test", "Test the login", "Log out", "Press log out", "The login page is shown" },
            });

            // The first row yields NoAction, while the changed "Log in" step and the new "Log out"
            // step are Completed.
            var results = new T4JExportService(new JiraRestT4JService(_services.ConfigurationHelper, _services.Log), _services.Log)
                .ExportTestStepsToJira(sheet, CancellationToken.None, null, 2).Result;
            Assert.Equal(new[] { JiraIOStatus.NoAction, JiraIOStatus.Completed, JiraIOStatus.Completed }, results.Select(r => r.Status).ToArray());

            // Steps keep sheet order, and the updated step stays second.
            var steps = new JiraRestT4JService(_services.ConfigurationHelper, _services.Log).GetTestStepsAsync("TP", "TP-4", 2).Result;
            Assert.Equal(new[] { "Open the login page", "Log in", "Log out" }, steps.Select(x => x.Name));
            Assert.Equal("The start page is shown", steps[1].ExpectedResult);
        }
    }
}
