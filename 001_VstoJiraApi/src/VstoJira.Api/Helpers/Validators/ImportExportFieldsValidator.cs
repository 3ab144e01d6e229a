/*
 * Checks that a list of field names holds every name in VstoConstants.requiredExcelFieldsNames;
 * the three public checks differ only in their message text. A missing name gives the Error status
 * and one message naming all required fields.
 */
using System.Collections.Generic;
using System.Linq;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.Validators
{
    /// <summary>Checks that the fields chosen for a load, or the columns of a sheet, hold the required ones.</summary>
    public class ImportExportFieldsValidator : IImportExportFieldsValidator
    {
        private readonly ILanguageHelper _languageHelper;

        public ImportExportFieldsValidator(ILanguageHelper languageHelper)
        {
            _languageHelper = languageHelper;
        }

        public ValidationResult ValidateImport(List<string> fields)
        {
            return Validate(fields, "At_Least_RequiredKeys_Should_Be_Present_For_Import");
        }

        public ValidationResult ValidateExport(List<string> fields)
        {
            return Validate(fields, "At_Least_RequiredKeys_Should_Be_Present_For_Export");
        }

        public ValidationResult ValidateCheck(List<string> fields)
        {
            return Validate(fields, "At_Least_RequiredKeys_Should_Be_Resent_to_Check_Differences");
        }

        private ValidationResult Validate(List<string> fields, string messageKey)
        {
            var result = new ValidationResult();
            // Names must match exactly, case included; the null check sits inside the lambda, so a
            // null list fails instead of throwing as long as at least one name is required.
            if (!VstoConstants.requiredExcelFieldsNames.All(name => fields != null && fields.Contains(name)))
            {
                result.Status = Validationstatus.Error;
                // The localized text is filled with the comma-separated list of all required
                // names, not only the missing ones.
                result.Messages.Add(string.Format(_languageHelper.GetString(messageKey), string.Join(", ", VstoConstants.requiredExcelFieldsNames)));
            }
            return result;
        }
    }
}
