/*
 * A three-page wizard that picks an issue source (project, filter or JQL), the fields, and the
 * sorting for a load from Jira. The pages share the Globals dictionary, whose keys begin with the
 * page names. OnFinish reads those entries back through Global and stores the built
 * LoadDataConfiguration in Result.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Plugin.Excel.Api;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Excel.Controls.LoadData;
using VstoJira.Plugin.Models;

namespace VstoJira.Plugin.Excel.Forms
{
    /// <summary>
    /// The load data wizard: the issue source (project, filter or JQL), the fields, and the sorting.
    /// Its Result is the load's configuration.
    /// </summary>
    public class LoadDataWizardForm : WizardPageManagerForm, IWizardPageManagerFormSettings<LoadDataConfiguration>
    {
        /// <summary>
        /// Each name is given to its page and also prefixes the Globals keys OnFinish reads, such
        /// as SelectProject.Project.
        /// </summary>
        private const string ProjectPageName = "SelectProject";
        private const string FieldsPageName = "SelectFields";
        private const string SortingPageName = "Sorting";

        private readonly IConfigurationHelper _configurationHelper;

        public LoadDataWizardForm(ILanguageHelper languageHelper, IMessageBoxHelper messageBoxHelper, IConfigurationHelper configurationHelper,
            IJiraRestProjectService projectService, IJiraRestFilterService filterService, IJiraRestIssueService issueService, ICustomFieldHelper customFieldHelper)
            : base(languageHelper)
        {
            _configurationHelper = configurationHelper;
            Text = languageHelper.GetString("Import_From_JIRA");
            AddPage(new SelectProjectPage(ProjectPageName, languageHelper, messageBoxHelper, configurationHelper, projectService, filterService, issueService));
            AddPage(new SelectFieldsPage(FieldsPageName, languageHelper, messageBoxHelper, configurationHelper, customFieldHelper));
            AddPage(new SortingPage(SortingPageName, languageHelper, messageBoxHelper, configurationHelper, customFieldHelper, projectService));
        }

        /// <summary>The configuration of the last load the wizard was finished for.</summary>
        public LoadDataConfiguration Result { get; private set; }

        /// <summary>The session's Jira connection the wizard loads from.</summary>
        public VstoJira.Api.Configuration Configuration => _configurationHelper.GetCurrentlySelectedConfigurationFromSession();

        protected override void OnFinish()
        {
            // A missing or mistyped entry gives default(T), so the type falls back to the enum's
            // zero value.
            var result = new LoadDataConfiguration { ConfigurationType = Global<LoadDataConfigurationType>(ProjectPageName + ".ConfigurationType") };
            var project = Global<JiraProjectSummary>(ProjectPageName + ".Project");
            var filter = Global<JiraFilter>(ProjectPageName + ".Filter");
            // Only the branch of the chosen type uses its source; a project with key ABC gives the
            // JQL project = "ABC" ORDER BY key.
            switch (result.ConfigurationType)
            {
                case LoadDataConfigurationType.Project:
                    result.ProjectJql = $"project = \"{project.key}\" ORDER BY key";
                    result.SourceId = project.id;
                    break;
                case LoadDataConfigurationType.Filter:
                    result.FilterJql = filter.jql;
                    result.SourceId = filter.id;
                    break;
                case LoadDataConfigurationType.Jql:
                    result.SearchJql = Global<string>(ProjectPageName + ".Jql");
                    break;
            }
            // When the fields page stored nothing, the required names are joined with the
            // session's saved JSON list. A null list becomes the text "null", which deserializes
            // to null and then to an empty list. Union keeps the required names first and drops
            // duplicates: required a, b and saved b, c give a, b, c.
            result.IncludedFields = Global<List<string>>(FieldsPageName + ".SelectedFields")
                ?? VstoJira.Api.VstoConstants.requiredExcelFieldsNames.Union( // the fields page's default, for a wizard finished before it
                    JsonConvert.DeserializeObject<List<string>>(Configuration.SelectedFields ?? "null") ?? new List<string>()).ToList();
            Result = result;
        }

        private T Global<T>(string key)
        {
            object value;
            // A missing key, a null value, or a value of another type all give default(T).
            return Globals.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }
    }
}
