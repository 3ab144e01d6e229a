/*
 * Validates a whole JiraIssue and returns a ValidationResult.
 */
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
   public interface IDataValidator
   {
      ValidationResult Validate(JiraIssue issue);
   }
}
