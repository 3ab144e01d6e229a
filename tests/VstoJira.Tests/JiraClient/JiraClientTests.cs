/*
 * Exercises the dotNETApiForJiraLib client end to end against a JiraStandIn server that each test
 * instance starts and disposes. The constructor fetches the global field catalogue once, and every
 * read, search, metadata and create call receives that FieldsGlobal so values come back typed by
 * their field. The tests cover listing projects and fields, reading each value shape through
 * search, creating and updating an issue, issue links, comments, favourite filters, create and
 * edit metadata, web links, and how failures map to exception types. Async calls are blocked on
 * with Result or Wait, so failures surface wrapped in AggregateException.
 */
using System;
using System.Linq;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.CreateData;
using dotNETApiForJiraLib.Jira.Data;
using Xunit;

namespace VstoJira.Tests.JiraClient
{
    /// <summary>
    /// xUnit creates a new instance for every test, so every test gets its own server seeded from
    /// seed.json and may change data without affecting the others.
    /// </summary>
    public class JiraClientTests : IDisposable
    {
        private readonly JiraStandInFixture _jira = new JiraStandInFixture();
        private readonly dotNETApiForJiraLib.Jira.Client _client;
        private readonly FieldsGlobal _fields;

        public JiraClientTests()
        {
            _client = _jira.Client();
            // Blocking on Result here makes a failed field fetch fail the test before its body
            // runs.
            _fields = _client.GetFieldsGlobalAsync().Result;
        }

        public void Dispose() => _jira.Dispose();

        /// <summary>
        /// Reads one issue by key with the shared catalogue, so its values are typed by the field
        /// definitions.
        /// </summary>
        private Issue Read(string key) => _client.GetIssueAsync(_fields, key).Result;

        /// <summary>
        /// Returns null both when the field is absent and when its value is null; tests that need
        /// the value object itself search Values directly.
        /// </summary>
        private static object Value(Issue issue, string fieldId) => issue.Values.FirstOrDefault(v => v.Field.Id == fieldId)?.Value;

        [Fact]
        public void ProjectsAndFieldsAreListed()
        {
            // The expected order is the server's order, not a sorted one: TP comes before DEMO.
            Assert.Equal(new[] { "TP", "DEMO" }, _client.GetProjectsAsync().Result.Select(p => p.Key));
            Assert.Equal("Severity", _fields.FindField("customfield_10100").DisplayName);
            Assert.True(_fields.FindField("labels").Array);
            // ValuePrototype shows the type a field's values are parsed into: double for the
            // number field, DateTime for duedate, FieldComplex for the field that has a child
            // value.
            Assert.IsType<double>(_fields.FindField("customfield_10102").ValuePrototype);
            Assert.IsType<DateTime>(_fields.FindField("duedate").ValuePrototype);
            Assert.IsType<FieldComplex>(_fields.FindField("customfield_10106").ValuePrototype);
            Assert.NotNull(_fields.FindField("parent"));
        }

        [Fact]
        public void SearchReadsValuesOfEachKind()
        {
            var result = _client.GetIssuesAsync(_fields, "project = TP AND issuetype = Bug ORDER BY key", 50).Result;
            // Assert.Single fails if the query matches more or fewer than one issue.
            var issue = Assert.Single(result.Items);
            Assert.Equal("TP-3", issue.Key);
            Assert.Equal("Login fails with umlauts", Value(issue, "summary"));
            // The number is compared as the double 5.0; a boxed int 5 would not be equal to it.
            Assert.Equal(5.0, Value(issue, "customfield_10102"));
            Assert.Equal(new DateTime(2026, 12, 24), Value(issue, "duedate"));
            // Option fields come back as FieldComplexValue whose Value holds the option text.
            Assert.Equal("Critical", ((FieldComplexValue)Value(issue, "customfield_10100")).Value);
            var assignee = issue.Values.First(v => v.Field.Id == "assignee");
            // FieldPathExtract follows a dotted path that starts at the field id, such as
            // assignee.displayName, into nested values.
            Assert.Equal("John Doe", FieldPathExtract.Extract(assignee, "assignee.displayName"));
            var region = issue.Values.First(v => v.Field.Id == "customfield_10106");
            Assert.Equal("Germany", FieldPathExtract.Extract(region, "customfield_10106.child.value"));
            var labels = (FieldComplexValue)issue.Values.First(v => v.Field.Id == "labels");
            // Array fields are a FieldComplexValue with one entry per element: plain strings for
            // labels, and for the multi-valued custom field, option objects whose own Value holds
            // the text.
            Assert.Equal(new object[] { "auth" }, labels.Values.Select(v => v.Value));
            var platforms = (FieldComplexValue)issue.Values.First(v => v.Field.Id == "customfield_10101");
            Assert.Equal(new[] { "Windows", "Linux" }, platforms.Values.Select(v => ((FieldComplexValue)v.Value).Value));
        }

        [Fact]
        public void CreatedIssueIsUpdatedAndReadBack()
        {
            var create = new CreateIssue();
            // The WrapMode argument is Key for the project and Name for the issue type; summary
            // uses the default.
            create.Add(_fields.FindField("project").CreateValue("TP"), CreateIssue.WrapMode.Key);
            create.Add(_fields.FindField("issuetype").CreateValue("Task"), CreateIssue.WrapMode.Name);
            create.Add(_fields.FindField("summary").CreateValue("Write the manual"));
            var region = _fields.FindField("customfield_10106").CreateValueBuilder();
            // After Add("child"), the following values land under child, as the read-back of
            // customfield_10106.child.value as USA shows.
            region.Add("value", "America").Add("child").Add("value", "USA").Add("nullable", null);
            create.Add(region);
            create.AddArrayElement(_fields.FindField("labels").CreateValue("docs"));
            var created = _client.CreateAsync(create).Result;
            // The seed holds TP-1 to TP-4 in project TP, so the created issue gets the next key,
            // TP-5.
            Assert.Equal("TP-5", created.Key);
            Assert.Equal("USA", FieldPathExtract.Extract(Read("TP-5").Values.First(v => v.Field.Id == "customfield_10106"), "customfield_10106.child.value"));

            var update = new CreateIssue();
            update.Add(_fields.FindField("summary").CreateValue("Write the user manual"));
            update.Add(_fields.FindField("priority").CreateValue("Low"), CreateIssue.WrapMode.Name);
            // UpdateAdd appends to labels instead of replacing them, so the read-back is docs
            // followed by manual.
            update.AddArrayElement(_fields.FindField("labels").CreateValue("manual"), CreateIssue.WrapMode.None, CreateIssueFieldValueBase.OperationMode.UpdateAdd);
            // RemoveValue clears the field; afterwards it reads back with PresentInResult false
            // rather than as a null value.
            update.Add(_fields.FindField("customfield_10106").RemoveValue());
            _client.UpdateAsync(update, created.Key).Wait();

            var issue = Read(created.Key);
            Assert.Equal("Write the user manual", Value(issue, "summary"));
            Assert.Equal("Low", ((FieldComplexValue)Value(issue, "priority")).Value);
            Assert.Equal(new object[] { "docs", "manual" }, ((FieldComplexValue)issue.Values.First(v => v.Field.Id == "labels")).Values.Select(v => v.Value));
            Assert.False(issue.Values.First(v => v.Field.Id == "customfield_10106").PresentInResult);
        }

        [Fact]
        public void IssueLinkIsCreatedAndDeleted()
        {
            // TP-2 is the inward issue and TP-4 the outward one, so TP-4's link then shows TP-2
            // under inwardIssue.
            _client.CreateAsync(new CreateIssueLink { LinkTypeName = "Relates", InIssueKey = "TP-2", OutIssueKey = "TP-4" }).Wait();
            var links = (FieldComplexValue)Read("TP-4").Values.First(v => v.Field.Id == "issuelinks");
            var link = links.Values.Single();
            Assert.Equal("TP-2", FieldPathExtract.Extract(link, "issuelinks.inwardIssue.key"));
            // Deletion is by link id, which is read from the issue's own link value.
            _client.DeleteIssueLinkAsync((string)FieldPathExtract.Extract(link, "issuelinks.id")).Wait();
            // After the delete, issuelinks may still be listed, but it must not be
            // PresentInResult.
            Assert.DoesNotContain(Read("TP-4").Values, v => v.Field.Id == "issuelinks" && v.PresentInResult);
        }

        [Fact]
        public void CommentsAreAddedAndRead()
        {
            _client.CreateAsync(new CreateComment("Fixed in 2.0"), "TP-3").Wait();
            // Starting at index 0, the comments come back oldest first: the seeded one, then the
            // new one.
            var comments = _client.GetIssueCommentsAsync("TP-3", 0, false).Result;
            Assert.Equal("TP-3", comments.IssueKey);
            Assert.Equal(new[] { "Seen on Windows only.", "Fixed in 2.0" }, comments.Comments.Select(c => c.Body));
            Assert.Equal("John Doe", comments.Comments.First().Author.DisplayName);
        }

        [Fact]
        public void FavouriteFiltersAreListed()
        {
            var filters = _client.GetFilterFavouritesAsync().Result.ToList();
            // Favourite filters keep the server's order, and each one carries its JQL.
            Assert.Equal(new[] { "Open bugs", "Demo tasks" }, filters.Select(f => f.Name));
            Assert.Equal("project = TP AND issuetype = Bug", filters[0].Jql);
        }

        [Fact]
        public void CreateAndEditMetaListWritableFieldsWithAllowedValues()
        {
            var project = _client.GetIssueMetaAsync(_fields, "TP").Result;
            var bug = project.IssueTypes.Single(t => t.Name == "Bug");
            Assert.True(bug.Fields.Single(f => f.Field.Id == "summary").Required);
            var severity = bug.Fields.Single(f => f.Field.Id == "customfield_10100");
            // The allowed values of an option field are FieldComplexValue items holding the option
            // texts.
            Assert.Equal(new[] { "Critical", "Major", "Minor" }, severity.AllowedValues.Cast<FieldComplexValue>().Select(v => v.Value));
            Assert.True(project.IssueTypes.Single(t => t.Name == "Sub-task").SubTask);

            // Edit metadata for TP-3 includes the multi-valued custom field but not status.
            var edit = _client.GetIssueEditMetaAsync(_fields, "TP-3").Result;
            Assert.Contains(edit, f => f.Field.Id == "customfield_10101");
            Assert.DoesNotContain(edit, f => f.Field.Id == "status");
        }

        [Fact]
        public void WebLinksAreAddedChangedAndDeleted()
        {
            _client.AddIssueWebLinkAsync("TP-3", new IssueWebLink { Url = "https://example.org/a", Title = "A" }, false).Wait();
            var links = _client.GetIssueWebLinksAsync("TP-3").Result;
            var link = Assert.Single(links.WebLinks);
            Assert.Empty(links.ConfluenceLinks);
            // The link returned by the read is changed and sent back, so its Id identifies it for
            // the update and the delete.
            link.Title = "B";
            _client.UpdateIssueWebLinkAsync("TP-3", link, false).Wait();
            Assert.Equal("B", _client.GetIssueWebLinksAsync("TP-3").Result.WebLinks.Single().Title);
            _client.DeleteIssueWebLinkAsync("TP-3", link.Id).Wait();
            Assert.Empty(_client.GetIssueWebLinksAsync("TP-3").Result.WebLinks);
        }

        [Fact]
        public void ErrorsMapToTheirExceptions()
        {
            // A second client with a wrong password against the same server gets
            // NotAuthenticatedException once GetBaseException unwraps the aggregate.
            var wrong = _jira.Client(password: "wrong");
            var e = Assert.ThrowsAny<AggregateException>(() => wrong.GetProjectsAsync().Wait());
            Assert.IsType<NotAuthenticatedException>(e.GetBaseException());

            // Invalid JQL gets an error answer whose messages end up in the
            // FailedWithErrorMessagesException message.
            e = Assert.ThrowsAny<AggregateException>(() => _client.GetIssuesAsync(_fields, "project = = TP", 10).Wait());
            Assert.IsType<FailedWithErrorMessagesException>(e.GetBaseException());
            Assert.Contains("Error in the JQL Query", e.GetBaseException().Message);
        }
    }
}
