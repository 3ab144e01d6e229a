/*
 * Validates a connection in two stages. Field checks finish synchronously, and a request on the
 * thread pool then fetches the configured user from the server. Each failure sets the Error status
 * and adds a localized message, while a cancelled token cancels the returned task instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using dotNETApiForJiraLib.Atlassian;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers.Validators
{
    /// <summary>Checks a connection's fields, then asks the server for the user with the given credentials.</summary>
    public class ConfigurationValidator : IConfigurationValidator
    {
        private readonly ILanguageHelper _languageHelper;

        public ConfigurationValidator(ILanguageHelper languageHelper)
        {
            _languageHelper = languageHelper;
        }

        public Task<ValidationResult> Validate(Configuration c, CancellationToken token)
        {
            var result = new ValidationResult();
            if (string.IsNullOrWhiteSpace(c.JiraServer))
            {
                result.Messages.Add(_languageHelper.GetString("JIRA_Server_Cannot_Be_Empty"));
            }
            if (string.IsNullOrWhiteSpace(c.User))
            {
                result.Messages.Add(_languageHelper.GetString("Username_Cannot_Be_Empty"));
            }
            Uri server;
            // The Trim is reached only when both fields are filled, because the message check
            // short-circuits; any field failure also adds the server message.
            if (result.Messages.Count > 0 || !Uri.TryCreate(c.JiraServer.Trim(), UriKind.Absolute, out server))
            {
                return Task.FromResult(Fail(result, "Please_Verify_The_Provided_JIRA_Server"));
            }
            return Task.Run(() =>
            {
                try
                {
                    // A password that is set wins; otherwise the API key is sent as the password.
                    var password = string.IsNullOrEmpty(c.Password) ? c.APIKey : c.Password;
                    var client = new dotNETApiForJiraLib.Jira.Client(c.JiraUri()) { UserName = c.User, Password = password };
                    client.GetUserByNameAsync(c.User).Wait(token);
                }
                catch (Exception e) when (Find<NotAuthenticatedException>(e) || e is ArgumentException)
                {
                    Fail(result, "Please_Verify_your_JIRA_Credentials");
                }
                catch (Exception e) when (Find<InfrastructureFailedException>(e))
                {
                    Fail(result, "Please_Verify_The_Provided_JIRA_Server");
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    Fail(result, "Connection_Failed").Messages.Add(e.GetBaseException().Message);
                }
                return result;
            }, token);
        }

        private ValidationResult Fail(ValidationResult result, string key)
        {
            result.Status = Validationstatus.Error;
            result.Messages.Add(_languageHelper.GetString(key));
            return result;
        }

        /// <summary>
        /// Walks the InnerException chain; for an AggregateException only its first inner exception
        /// is followed.
        /// </summary>
        private static bool Find<T>(Exception e) where T : Exception
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is T)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
