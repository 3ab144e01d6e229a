using System.Collections.Generic;
using System.Linq;
using log4net;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;
using Xunit;

namespace VstoJira.Tests.Core
{
    public class FieldRulesTests
    {
        private readonly ImportExportFieldsValidator _validator = new ImportExportFieldsValidator(new LanguageHelper());

        [Fact]
        public void ImportExportAndCheckNeedTheRequiredColumns()
        {
            var complete = new List<string> { "Key", "Project Key", "Issue Type", "Summary", "Labels" };
            Assert.Equal(Validationstatus.Ok, _validator.ValidateImport(complete).Status);
            Assert.Equal(Validationstatus.Ok, _validator.ValidateExport(complete).Status);
            Assert.Equal(Validationstatus.Ok, _validator.ValidateCheck(complete).Status);

            var noSummary = new List<string> { "Key", "Project Key", "Issue Type" };
            var export = _validator.ValidateExport(noSummary);
            Assert.Equal(Validationstatus.Error, export.Status);
            Assert.Equal("At least Key, Project Key, Issue Type, Summary should be present to export this issues", export.Messages.Single());
            Assert.Contains("to import", _validator.ValidateImport(noSummary).Messages.Single());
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
                var definitions = new CustomFieldHelper(fields, configurationHelper).GetCustomFieldsAsync().Result;

                var custom = definitions.Where(d => d.IsCustom).ToList();
                Assert.Equal(new[] { "Severity", "Platforms", "Story Points", "Target Date", "Tags", "Reviewer", "Region" }, custom.Select(d => d.FieldName));
                Assert.All(custom, d => Assert.Equal(FieldType.CustomField, d.FieldType));
                Assert.Contains(definitions, d => d.FieldName == "Summary" && !d.IsCustom);
                var byName = custom.ToDictionary(d => d.FieldName);
                Assert.Equal("customfield_10100", byName["Severity"].FieldPath);
                Assert.IsType<CustomFieldSingleChoiceDataFormatter>(byName["Severity"].DataFormatter);
                Assert.IsType<ListDataFormatter>(byName["Platforms"].DataFormatter);
                Assert.IsType<DateDataFormatter>(byName["Target Date"].DataFormatter);
                Assert.IsType<NamedObjectDataFormatter>(byName["Reviewer"].DataFormatter);
                Assert.IsType<CascadingSelectDataFormatter>(byName["Region"].DataFormatter);
                Assert.Equal("Europe\nGermany", byName["Region"].DataFormatter.ConvertToString(
                    new Dictionary<string, object> { { "value", "Europe" }, { "child", new Dictionary<string, object> { { "value", "Germany" } } } }));
            }
        }
    }
}
