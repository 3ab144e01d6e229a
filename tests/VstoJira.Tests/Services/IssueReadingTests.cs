/*
 * Reads issues, links, requirement paths, comments, web links and test steps through CoreServices
 * built over a fresh fixture for each test, and checks them against the fixture's data. Async
 * calls are waited on with .Result. GetValue takes a field id or a dotted path such as
 * "priority.name". Multi-valued fields come back joined by "\n", links as "type:key" text, and
 * numbers and dates as typed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.Models;
using Xunit;

namespace VstoJira.Tests.Services
{
    public class IssueReadingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one class instance per test, so each test starts from the same server data
        /// and Dispose releases it.
        /// </summary>
        private readonly JiraStandInFixture _jira = new JiraStandInFixture();
        private readonly CoreServices _services;

        public IssueReadingTests()
        {
            _services = new CoreServices(_jira);
        }

        public void Dispose() => _jira.Dispose();

        [Fact]
        public void IssuesOfAProjectAreReadWithTheirValues()
        {
            // Issues come back in key order, so index 2 below is TP-3.
            var issues = _services.IssueService.GetAllIssuesByProjectKeyAsync(new List<string> { "TP" }, null).Result;
            Assert.Equal(new[] { "TP-1", "TP-2", "TP-3", "TP-4" }, issues.Select(i => i.GetKey()));

            var bug = issues[2];
            Assert.Equal("Login fails with umlauts", bug.GetValue("summary"));
            Assert.Equal("Highest", bug.GetValue("priority.name"));
            Assert.Equal("jdoe", bug.GetValue("assignee.name"));
            Assert.Equal("TP", bug.GetValue("project.key"));
            Assert.Equal("Bug", bug.GetValue("issuetype.name"));
            Assert.Equal("auth", bug.GetValue("labels"));
            Assert.Equal("Windows\nLinux", bug.GetValue("customfield_10101"));
            Assert.Equal("Critical", bug.GetValue("customfield_10100"));
            Assert.Equal("Europe\nGermany", bug.GetValue("customfield_10106"));
            // The number field compares as the double 5.0 and duedate as a DateTime, not as text.
            Assert.Equal(5.0, bug.GetValue("customfield_10102"));
            Assert.Equal(new DateTime(2026, 12, 24), bug.GetValue("duedate"));
            // A link is read from both ends: TP-1 shows the inward "is blocked by:TP-3" and TP-3
            // the outward "blocks:TP-1".
            Assert.Equal("is blocked by:TP-3", issues[0].GetValue("issuelinks"));
            Assert.Equal("blocks:TP-1", bug.GetValue("issuelinks"));
            // GetKeyNumeric takes the number after the project key, so "TP-3" gives 3.
            Assert.Equal("TP", bug.GetProjectKey(false));
            Assert.Equal(3, bug.GetKeyNumeric());
        }

        [Fact]
        public void RequirementPathsComeFromTheTree()
        {
            // With includeRequirementPath set, "requirementPath" holds a folder path for TP-1,
            // only the project name for TP-2, TP-1's path plus "TP-1" for the bug, and an empty
            // string for TP-4.
            var issues = _services.IssueService.GetJiraIssuesListAsync("project = TP ORDER BY key", null, includeRequirementPath: true).Result;
            Assert.Equal("Test Project/Specification/Authentication", issues[0].GetValue("requirementPath"));
            Assert.Equal("Test Project", issues[1].GetValue("requirementPath"));
            Assert.Equal("Test Project/Specification/Authentication/TP-1", issues[2].GetValue("requirementPath"));
            Assert.Equal(string.Empty, issues[3].GetValue("requirementPath"));
        }

        [Fact]
        public void JqlIsValidated()
        {
            // A query with hits is Successful and a valid query without hits is Empty. A syntax
            // error is Failed with a single message, and an unknown field also yields a single
            // "does not exist" message.
            Assert.Equal(JiraServiceResultStatus.Successful, _services.IssueService.ValidateJqlAsync("project = DEMO").Result.Status);
            Assert.Equal(JiraServiceResultStatus.Empty, _services.IssueService.ValidateJqlAsync("project = DEMO AND summary ~ nothing").Result.Status);
            var invalid = _services.IssueService.ValidateJqlAsync("project = = DEMO").Result;
            Assert.Equal(JiraServiceResultStatus.Failed, invalid.Status);
            Assert.Contains("Error in the JQL Query", invalid.Messages.Single());
            Assert.Contains("does not exist", _services.IssueService.ValidateJqlAsync("nofield = 1").Result.Messages.Single());
        }

        [Fact]
        public void CommentsAndWebLinksAreRead()
        {
            var issues = _services.IssueService.GetIssuesByIssueKeyListAsync(new List<string> { "TP-1", "TP-3" }, null).Result;
            // Only TP-3 has comments, so TP-1 gets no entry at all rather than an empty one.
            var comments = new JiraRestCommentService(_services.Language, _services.ConfigurationHelper, _services.Log, _services.FieldDefinitions)
                .GetCommentIssueDictionaryAsync(new TestProgressUpdater(), issues, 10).Result;
            Assert.Equal(new[] { "TP-3" }, comments.Keys);
            Assert.Equal("Seen on Windows only.", comments["TP-3"].Comments.Single().Body);

            // Links are keyed by issue and rendered as "[title|url]"; an issue without web links
            // maps to an empty string.
            var links = new JiraRestIssueWebLinkService(_services.Log, _services.Language, _services.ConfigurationHelper)
                .GetWebLinksListAsync(new TestProgressUpdater(), new List<string> { "TP-1", "TP-3" }).Result;
            Assert.Equal("[Login spec|https://example.org/spec/login]", links["TP-1"].WebLinksString["TP-1"]);
            Assert.Equal(string.Empty, links["TP-3"].WebLinksString["TP-3"]);
        }

        [Fact]
        public void TestStepsAreRead()
        {
            // TP-4's steps are read in order, with name, expected result and id.
            var steps = new JiraRestT4JService(_services.ConfigurationHelper, _services.Log).GetTestStepsAsync("TP", "TP-4", 2).Result;
            Assert.Equal(new[] { "Open the login page", "Log in" }, steps.Select(s => s.Name));
            Assert.Equal("The dashboard is shown", steps[1].ExpectedResult);
            Assert.Equal(10801, steps[1].Id);
        }
    }
}
