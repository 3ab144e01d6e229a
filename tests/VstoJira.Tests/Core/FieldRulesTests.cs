/*
 * Tests the field rules under the ribbon: which columns import, export and check require, which
 * formatter each custom field read from a Jira fixture gets, how formatters turn Jira values into
 * cell text and back, and which fields the issue comparison reports. Only the custom-field test
 * starts a server; the rest build the objects directly. The date test changes the process-wide TZ
 * variable and restores it in finally so later tests see the original zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETApiForJiraLib.Atlassian;
using log4net;
using VstoJira.Api;
using VstoJira.Api.Extentions;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.Services;
using Xunit;

namespace VstoJira.Tests.Core
{
    public class FieldRulesTests
    {
        private readonly ImportExportFieldsValidator _validator = new ImportExportFieldsValidator(new LanguageHelper());

        [Fact]
        public void ImportExportAndCheckNeedTheRequiredColumns()
        {
            // Key, Project Key, Issue Type and Summary are required, as the export message lists;
            // Labels is extra and does no harm.
            var complete = new List<string> { "Key", "Project Key", "Issue Type", "Summary", "Labels" };
            Assert.Equal(Validationstatus.Ok, _validator.ValidateImport(complete).Status);
            Assert.Equal(Validationstatus.Ok, _validator.ValidateExport(complete).Status);
            Assert.Equal(Validationstatus.Ok, _validator.ValidateCheck(complete).Status);

            var noSummary = new List<string> { "Key", "Project Key", "Issue Type" };
            var export = _validator.ValidateExport(noSummary);
            Assert.Equal(Validationstatus.Error, export.Status);
            Assert.Equal("At least Key, Project Key, Issue Type, Summary should be present to export this issues", export.Messages.Single());
            Assert.Contains("to import", _validator.ValidateImport(noSummary).Messages.Single());
            // An empty column list fails the check with its own wording.
            Assert.Contains("to check for differences", _validator.ValidateCheck(new List<string>()).Messages.Single());
        }

        [Fact]
        public void CustomFieldsGetTheFormatterOfTheirKind()
        {
            using (var jira = new JiraStandInFixture())
            {
                var configuration = new Configuration { JiraServer = jira.Server.BaseUrl, User = "admin", Password = "admin" };
                var configurationHelper = new ConfigurationHelper(configuration, null, null, null);
                var fields = new JiraRestFieldsService(LogManager.GetLogger("test"), configuration, new LanguageHelper(), configurationHelper);
                // Blocks on the async call through Result.
                var definitions = new CustomFieldHelper(fields, configurationHelper).GetCustomFieldsAsync().Result;

                var custom = definitions.Where(d => d.IsCustom).ToList();
                // The custom fields arrive in this order and all have FieldType CustomField, while
                // built-in fields such as Summary stay non-custom.
                Assert.Equal(new[] { "Severity", "Platforms", "Story Points", "Target Date", "Tags", "Reviewer", "Region" }, custom.Select(d => d.FieldName));
                Assert.All(custom, d => Assert.Equal(FieldType.CustomField, d.FieldType));
                Assert.Contains(definitions, d => d.FieldName == "Summary" && !d.IsCustom);
                var byName = custom.ToDictionary(d => d.FieldName);
                // FieldPath holds the field's Jira id, customfield_10100 for Severity, while
                // FieldName holds its display name.
                Assert.Equal("customfield_10100", byName["Severity"].FieldPath);
                Assert.IsType<CustomFieldSingleChoiceDataFormatter>(byName["Severity"].DataFormatter);
                Assert.IsType<ListDataFormatter>(byName["Platforms"].DataFormatter);
                Assert.IsType<DateDataFormatter>(byName["Target Date"].DataFormatter);
                Assert.IsType<NamedObjectDataFormatter>(byName["Reviewer"].DataFormatter);
                Assert.IsType<CascadingSelectDataFormatter>(byName["Region"].DataFormatter);
                // A cascading value becomes the parent's value, a line feed, then the child's:
                // Europe and Germany give "Europe\nGermany".
                Assert.Equal("Europe\nGermany", byName["Region"].DataFormatter.ConvertToString(
                    new Dictionary<string, object> { { "value", "Europe" }, { "child", new Dictionary<string, object> { { "value", "Germany" } } } }));
            }
        }
    
        [Fact]
        public void CellsKeepEveryValueAndDatesTheirDay()
        {
            // List values are joined with a line feed, one per line, so no value is dropped.
            Assert.Equal("auth\nui", new ListDataFormatter(null).ConvertToString(new[] { "auth", "ui" }));
            // Both null and an empty array give null, not an empty string.
            Assert.Null(new SprintFormatter().ConvertToString(null));
            Assert.Null(new SprintFormatter().ConvertToString(new object[0]));
            // "blocks:TP-1, TP-2\r\n \n" yields exactly TP-1 and TP-2: the trailing line break and
            // blank line add no links.
            var links = (List<Dictionary<string, object>>)new IssueLinkDataFormatter().ConvertFromString("blocks:TP-1, TP-2\r\n \n");
            Assert.Equal(new object[] { "TP-1", "TP-2" }, links.Select(l => l.GetValue("tag.issueKey")));
            // The +0530 offset is applied: 10:00 at +05:30 is 04:30 UTC.
            Assert.Equal(new DateTime(2026, 12, 11, 4, 30, 0), JsonRetrieve.ToDateTime("2026-12-11T10:00:00.000+0530").ToUniversalTime());

            // TZ is saved so finally can restore it; ClearCachedData makes TimeZoneInfo drop its
            // cached local zone after each change.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/New_York"); // west of UTC
            TimeZoneInfo.ClearCachedData();
            try
            {
                // In a zone behind UTC a date-only value must keep its day: 2026-12-11 stays
                // 2026-12-11.
                Assert.Equal("2026-12-11", new DateDataFormatter().ConvertToString("2026-12-11"));
                var datetime = new DatetimeDataFormatter();
                // A date-time survives the round trip to cell text unchanged, minutes included.
                Assert.Equal("2026-12-11 10:30", datetime.ConvertToString(datetime.ConvertFromString("2026-12-11 10:30")));
                Assert.Equal(new DateTime(2026, 12, 11), JsonRetrieve.ToDate("2026-12-11"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ComparisonNamesTheFieldsThatDiffer()
        {
            // Names equal paths except customfield_dev, named Development; the compared list below
            // uses names.
            var definitions = new JiraIssueFieldDefinitions();
            definitions.AddRange(new[] { "issuetype", "summary", "customfield_dev", "components" }.Select(path =>
                new JiraIssueFieldDefinition { FieldName = path == "customfield_dev" ? "Development" : path, FieldPath = path }));
            var mine = new JiraIssue { { "key", "TP-1" }, { "issuetype", Named("Bug") }, { "summary", "Log in" }, { "customfield_dev", null }, { "components", Named("ui") } };
            var theirs = new JiraIssue { { "key", "TP-1" }, { "issuetype", Named("Task") }, { "summary", "Log in" }, { "customfield_dev", "{pullrequest={state=OPEN}}" }, { "components", Named("ui") } };

            // Issue type differs (Bug against Task) and Development differs (null against text),
            // while summary and components match, so only those two are named, in list order.
            var item = new JiraIssueFieldComparisonService(definitions).CompareIssues(new List<JiraIssue> { mine }, new List<JiraIssue> { theirs },
                new List<string> { "issuetype", "summary", "Development", "components" }).Single();
            Assert.Equal(new[] { "issuetype", "Development" }, item.FieldDifference.Select(d => d.FieldName));
        }

        /// <summary>
        /// Builds the name-keyed object that issue type and components hold.
        /// </summary>
        private static Dictionary<string, object> Named(string name) => new Dictionary<string, object> { { "name", name } };
    }
}
