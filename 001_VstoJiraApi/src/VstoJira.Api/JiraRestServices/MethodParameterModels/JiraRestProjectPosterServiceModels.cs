/*
 * Parameter bundles that group the arguments for the project export and validation steps into
 * single objects. Each is filled once through its constructor, with no null checks, and stores the
 * references it receives. The result object and task list therefore stay shared with the caller,
 * and anything added to them is seen there.
 */
using System.Collections.Generic;
using VstoJira.Api;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Models;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.JiraRestServices.MethodParameterModels;
using System.Threading.Tasks;

namespace VstoJira.Api.JiraRestServices.MethodParameterModels
{
    /// <summary>
    /// Getter-only properties: the references can't be reassigned after construction, but the
    /// objects behind them, such as TasksUpdateOrCreate, remain mutable.
    /// </summary>
    public class JiraIssueValidationStatusDefinitions
    { 
        public JiraIssueValidationStatusDefinitions(JiraExportConfiguration toExportConfiguration, JiraIssueFieldComparisonItem entry,
         JiraIssue issue, string issueKey, JiraIOResult<JiraProjectExportResult> result, List<Task<JiraIOResult<JiraIssue>>> tasksUpdateOrCreate)
        {
            ToExportConfiguration = toExportConfiguration;
            Entry = entry;
            Issue = issue;
            IssueKey = issueKey;
            Result = result;
            TasksUpdateOrCreate = tasksUpdateOrCreate;
        }
        public JiraExportConfiguration ToExportConfiguration { get; }
        public JiraIssueFieldComparisonItem Entry { get; }
        public JiraIssue Issue { get; }
        public string IssueKey { get; }
        public JiraIOResult<JiraProjectExportResult> Result { get; }
        public List<Task<JiraIOResult<JiraIssue>>> TasksUpdateOrCreate { get; }
    }
    /// <summary>
    /// Groups the services. They are readonly fields, while FieldDefinitions is a settable
    /// property, so only the definitions can be replaced after construction.
    /// </summary>
    public class JiraRestProjectPosterServiceDefinitions
    {
        /// <summary>
        /// The null initializers run before the constructor body overwrites them; a null argument
        /// simply stays null.
        /// </summary>
        public readonly ILanguageHelper LanguageHelper = null;
        public JiraRestProjectPosterServiceDefinitions(ILanguageHelper languageHelper, JiraIssueFieldDefinitions fieldDefinitions,IJiraIssueFieldValidationService validationService, IJiraIssueFieldComparisonService comparisonService,
            ILorrofenRequirementFolderService requirementFolderService, ILorrofenRequirementTreeService requirementTreeService)
        {
            LanguageHelper = languageHelper;
            FieldDefinitions = fieldDefinitions;
            ValidationService = validationService;
            ComparisonService = comparisonService;
            RequirementFolderService = requirementFolderService;
            RequirementTreeService = requirementTreeService;
        }
        public JiraIssueFieldDefinitions FieldDefinitions { get; set; }
        public readonly IJiraIssueFieldValidationService ValidationService = null;
        public readonly IJiraIssueFieldComparisonService ComparisonService = null;
        public readonly ILorrofenRequirementFolderService RequirementFolderService = null;
        public readonly ILorrofenRequirementTreeService RequirementTreeService = null;
    }
    public class RequirementPathToExportConfigurationDefinitions
    {
        /// <summary>
        /// Same values as the validation bundle plus a client, but here the issue key comes second,
        /// before the entry.
        /// </summary>
        public RequirementPathToExportConfigurationDefinitions(JiraExportConfiguration toExportConfiguration, string issueKey, JiraIssueFieldComparisonItem entry,
            JiraIssue issue, JiraIOResult<JiraProjectExportResult> result, List<Task<JiraIOResult<JiraIssue>>> tasksUpdateOrCreate, dotNETApiForJiraLib.Jira.Client client)
        {
            ToExportConfiguration = toExportConfiguration;
            IssueKey = issueKey;
            Entry = entry;
            Issue = issue;
            Result = result;
            TasksUpdateOrCreate = tasksUpdateOrCreate;
            Client = client;
        }
        public JiraExportConfiguration ToExportConfiguration { get; }
        public string IssueKey { get; }
        public JiraIssueFieldComparisonItem Entry { get; }
        public JiraIssue Issue { get; }
        public JiraIOResult<JiraProjectExportResult> Result { get; }
        public List<Task<JiraIOResult<JiraIssue>>> TasksUpdateOrCreate { get; }
        public dotNETApiForJiraLib.Jira.Client Client { get; }
    }
}
