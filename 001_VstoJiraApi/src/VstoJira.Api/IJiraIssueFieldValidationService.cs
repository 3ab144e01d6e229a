/*
 * Validates one field value of an issue against its MetaField, and tests whether a field-name list
 * has a split requirement path.
 */
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api
{
   public interface IJiraIssueFieldValidationService
   {
      ValidationResult ValidateFieldValue(JiraIssue issue, string fieldName, MetaField  metaField);

      bool ListOfFieldsHasSplitRequirementPath(System.Collections.Generic.List<string> fields);
   }
}
