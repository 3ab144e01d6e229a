/*
 * Validates a list of field names separately for import, export and check operations, each
 * returning a ValidationResult.
 */
using System.Collections.Generic;
using VstoJira.Api.Helpers.Validators;

namespace VstoJira.Api.Interface
{
   public interface IImportExportFieldsValidator
   {
      ValidationResult ValidateImport(List<string> fields);

      ValidationResult ValidateExport(List<string> fields);

      ValidationResult ValidateCheck(List<string> fields);
   }
}
