/*
 * Turns the exception a task ended with into a failed JiraIOResult with a readable message. The
 * innermost exception picks the case: Jira's error messages, a credentials error, a connection
 * error, or else the message chain of the whole exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Data;
using VstoJira.Api.Extentions;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Helpers
{
    public static class ExceptionByTask
    {
        /// <summary>
        /// Marks the result as failed with the messages of the exception a task ended with;
        /// Jira's field errors are named by the fields' display names.
        /// </summary>
        public static void ToJiraIOResult(FieldsGlobal fields, ILanguageHelper languageHelper, Exception exception, JiraIOResult<JiraIssue> result)
        {
            result.Status = JiraIOStatus.Error;
            var cause = exception.GetBaseException();
            var failure = cause as FailedWithErrorMessagesException;
            if (failure != null)
            {
                var messages = new List<string>(failure.Messages);
                // Each field error is shown under the field's display name; with no fields, or no
                // field found for the key, the key itself is used.
                messages.AddRange(failure.Errors.Select(e => $"{fields?.FindField(e.Key)?.DisplayName ?? e.Key}: {e.Value}"));
                result.Message = string.Join("\n", messages);
            }
            else if (cause is NotAuthenticatedException)
            {
                result.Message = languageHelper.GetString("ConnectionError_Credentials");
            }
            else if (cause is InfrastructureFailedException)
            {
                result.Message = languageHelper.GetString("ConnectionError") + ": " + cause.Message;
            }
            else
            {
                // The outer exception is used here, so the text covers every wrapper and not only
                // the innermost cause.
                result.Message = exception.GetMessageStackString();
            }
        }
    }
}
