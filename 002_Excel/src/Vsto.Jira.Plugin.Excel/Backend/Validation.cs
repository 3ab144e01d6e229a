/*
 * Checks Excel-side input before a Jira export and records any failure on the shared JiraIOResult
 * by setting its Status and Message. The two required-header checks go to a static field
 * validator. ValidateHeader uses a JiraIssueFieldsHelper taken from the IoC container. The bool
 * results tell the caller whether to continue. Rows that fail conversion are reported in a modal
 * result dialog rather than through the result message.
 */
using System;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Screens;
using System.Collections.Generic;
using System.Linq;

namespace Vsto.Jira.Plugin.Excel.Backend {
    public static class Validation {

        /// <summary>
        /// Static initializers run in textual order, so this field must stay above the validator,
        /// which receives it in its constructor.
        /// </summary>
        private static ILanguageHelper _languageHelper = new LanguageHelper();
        private static IImportExportFieldsValidator _issueFieldValidationService = new ImportExportFieldsValidator(_languageHelper);

        /// <summary>
        /// Checks logService first, so when both arguments are null the exception names logService.
        /// </summary>
        public static void ValidateServices(log4net.ILog logService, IConfigurationHelper configurationService) {
            if (logService == null) {
                throw new ArgumentNullException("logService");
            }
            if (configurationService == null) {
                throw new ArgumentNullException("configurationService");
            }
        }

        /// <summary>
        /// Only an Error status stops the caller; its messages are joined with newlines into
        /// result. Any other status returns true and leaves result untouched.
        /// </summary>
        public static bool ValidateRequiredCheckHeader(List<string> fields, JiraIOResult<JiraExportConfiguration> result) {
            var validationResult = _issueFieldValidationService.ValidateCheck(fields);

            if (validationResult.Status == VstoJira.Api.Helpers.Validators.Validationstatus.Error) {
                result.Status = JiraIOStatus.Error;
                result.Message = string.Join("\n", validationResult.Messages);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps results the same way as ValidateRequiredCheckHeader, but runs the validator's
        /// export check.
        /// </summary>
        public static bool ValidateRequiredExportHeader(List<string> fields, JiraIOResult<JiraExportConfiguration> result) {
            var validationResult = _issueFieldValidationService.ValidateExport(fields);

            if (validationResult.Status == VstoJira.Api.Helpers.Validators.Validationstatus.Error) {
                result.Status = JiraIOStatus.Error;
                result.Message = string.Join("\n", validationResult.Messages);
                return false;
            }
            return true;
        }

        public static bool ValidateHeader(Matrix2D<object> arrayValues, JiraIOResult<JiraExportConfiguration> result) {
            // The helper is resolved from the container on every call rather than kept in a field.
            var validationResult = VstoJiraApiIoC.Container.GetInstance<JiraIssueFieldsHelper>().ValidateHeader(arrayValues);
            switch (validationResult.Status) {
                case VstoJira.Api.Helpers.Validators.Validationstatus.Error:
                    result.Status = JiraIOStatus.Error;
                    result.Message = string.Join("\n", validationResult.Messages);
                    return false;
                // A warning still returns true, so the export goes on, but result now carries
                // Warning and its messages.
                case VstoJira.Api.Helpers.Validators.Validationstatus.Warning:
                    result.Status = JiraIOStatus.Warning;
                    result.Message = string.Join("\n", validationResult.Messages);
                    return true;
                // Any other status leaves result unchanged.
                default:
                    break;
            }
            return true;
        }

        public static bool ValidateArrayToJiraIssueResult(ArrayToJiraIssueResult issueResult, JiraIOResult<JiraExportConfiguration> output, IConfigurationHelper configurationHelper) {
            // Each failed row becomes an error entry that carries only its message and its "key"
            // value, for display in the dialog.
            if (issueResult.Failed.Count > 0) {
                var result = new JiraIOResult<JiraProjectExportResult> {
                    Message = "One or more errors occured while validating the field values",
                    Data = new JiraProjectExportResult {
                        IOResults = issueResult.Failed.Select(c => new JiraIOResult<JiraIssue> {
                            Message = c.Message,
                            Data = new JiraIssue { { "key", c.Data.GetValue("key") } },
                            Status = JiraIOStatus.Error
                        }).ToList()
                    }
                };

                var postscreen = new JiraPosterResultForm(_languageHelper, configurationHelper) {
                    ExportResult = result,
                    TopMost = true
                };
                // ShowDialog blocks until the user closes the form. A form shown modally is not
                // disposed on close, hence the explicit Dispose.
                postscreen.ShowDialog();
                postscreen.Dispose();

                // The message is cleared because the dialog has already shown the errors;
                // result.Status is left as it was.
                output.Message = string.Empty;
                return false;
            }
            return true;
        }

        public static void ValidateArrayValues(JiraIOResult<JiraExportConfiguration> result, Matrix2D<object> arrayValues) {
            if (arrayValues.Matrix == null) {
                // Status and Message are set before the throw, so a caller that catches the
                // exception can still read them.
                result.Status = JiraIOStatus.Error;
                result.Message = _languageHelper.GetString("NoDataFound");
                throw new ArgumentNullException(result.Message);
            }
        }
    }
}
