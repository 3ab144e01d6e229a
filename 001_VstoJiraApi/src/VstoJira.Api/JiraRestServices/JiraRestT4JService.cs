/*
 * Reads, updates and creates test steps on a Jira test-management plugin through RestSharp. Every
 * call reads the server and credentials from the session's currently selected configuration and
 * builds its own client and request. A non-empty API key is sent as a Bearer header; without one,
 * basic auth with user and password is used. Requests run synchronously, and each method returns a
 * task that has already completed. A failed read is logged and returns an empty list, while a
 * failed write is logged and throws a WebException carrying the response body.
 */
namespace VstoJira.Api.JiraRestServices
{
    using log4net;
    using Newtonsoft.Json;
    using RestSharp;
    using RestSharp.Authenticators;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using VstoJira.Api.Interface;
    using VstoJira.Api.JiraModels;

    /// <summary>
    /// Service class for TEST STEP GET, POST or PUT operations
    /// </summary>
    public class JiraRestT4JService : IJiraRestT4JService
    {
        protected readonly IConfigurationHelper _configurationHelper;
        protected readonly ILog _log;
        /// <summary>
        /// Version 1 path: {0} is the project key and {1} the issue key.
        /// </summary>
        private const string ApiV1TestStepsPathGetPost = "/rest/com.easesolutions.jira.plugins.testmanagement/1.0/teststep/{0}/{1}";
        /// <summary>
        /// Version 2 path with the same placeholders, used to list and to create the steps of an
        /// issue.
        /// </summary>
        private const string ApiV2TestStepsPathGetPost = "/rest/com.easesolutions.jira.plugins.testmanagement/2.0/projects/{0}/steps/issues/{1}";
        /// <summary>
        /// Version 2 path for a single step: {0} is the project key and {1} the numeric step id.
        /// </summary>
        private const string ApiV2TestStepGetPutDeletePath = "rest/com.easesolutions.jira.plugins.testmanagement/2.0/projects/{0}/steps/{1}";

        public JiraRestT4JService(IConfigurationHelper configHelper, ILog log)
        {
            _configurationHelper = configHelper;
            _log = log;
        }

        /// <summary>
        /// Returns the issue's test steps, or an empty list when the request fails; all the work is
        /// done before the task is returned.
        /// </summary>
        public Task<List<TestStep>> GetTestStepsAsync(string projectKey, string issueKey, int apiVersion)
        {
            var jiraConfiguration = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();

            var client = new RestClient(jiraConfiguration.JiraServer);
            // Basic auth is set on the client only when there is no API key; with a key, the
            // Bearer header is added to the request below.
            if (string.IsNullOrEmpty(jiraConfiguration.APIKey))
            {
                client.Authenticator = new HttpBasicAuthenticator(jiraConfiguration.User, jiraConfiguration.Password);
            }

            // Any apiVersion other than 1 selects the version 2 path; for example, version 1 with
            // project ABC and issue ABC-1 gives ".../1.0/teststep/ABC/ABC-1".
            string apiPath = apiVersion == 1 ? ApiV1TestStepsPathGetPost : ApiV2TestStepsPathGetPost;

            var request = new RestRequest(string.Format(apiPath, projectKey, issueKey));
            request.Method = Method.GET;

            if (!string.IsNullOrEmpty(jiraConfiguration.APIKey))
            {
                request.AddHeader("Authorization", "Bearer " + jiraConfiguration.APIKey);
            }

            if (jiraConfiguration.WriteDebugLogs)
            { 
                _log.DebugFormat("Making GET request to {0}{1}", jiraConfiguration.JiraServer, string.Format(apiPath, projectKey, issueKey));
            }

            // Execute blocks the calling thread and deserializes the body into TestStep items.
            var response = client.Execute<IEnumerable<TestStep>>(request);

            // The failure is logged and swallowed, so a caller sees the same empty list as for an
            // issue that has no steps.
            if (!response.IsSuccessful)
            {
                _log.Error($"Getting Test Steps for issuekey {issueKey} failed", response.ErrorException);
                return Task.FromResult(new List<TestStep>());
            }

            // The data is turned into a list so it can be both serialized for the log and
            // returned.
            var responseListContent = response.Data.ToList();

            if (jiraConfiguration.WriteDebugLogs)
            {
                string responseContent;
                // A serializer error must not fail the read, so a fixed message is logged in place
                // of the body.
                try
                {
                    responseContent = JsonConvert.SerializeObject(responseListContent);
                }
                catch
                {
                    responseContent = "Json serializer failed";
                }
                // Log as debug only
                _log.DebugFormat("{0} HTTP Request to {1} --> Response:\r\n {2} ", Method.GET.ToString(), string.Format(apiPath, projectKey, issueKey), responseContent);
            }

            return Task.FromResult(responseListContent);
        }

        /// <summary>
        /// Sends only the description and expected result of one step, always to the version 2
        /// single-step path; the step's name is not sent.
        /// </summary>
        public Task UpdateTestStepAsync(string projectKey, long testStepId, TestStep updateTestStep)
        {
            var jiraConfiguration = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();

            var client = new RestClient(jiraConfiguration.JiraServer);

            var request = new RestRequest(string.Format(ApiV2TestStepGetPutDeletePath, projectKey, testStepId), Method.PUT);
            if (!string.IsNullOrEmpty(jiraConfiguration.APIKey))
            {
                request.AddHeader("Authorization", "Bearer " + jiraConfiguration.APIKey);
            }
            else
            {
                client.Authenticator = new HttpBasicAuthenticator(jiraConfiguration.User, jiraConfiguration.Password);
            }
            request.AddJsonBody(new
            {
                description = updateTestStep.Description,
                expectedResult = updateTestStep.ExpectedResult
            });

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                _log.Error("Updating Test Step failed.", response.ErrorException);
                // Unlike the read, a failed write throws, and the server's response body becomes
                // the exception message.
                throw new WebException(response.Content);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates one step on the issue; version 1 sends the fields as query parameters, and any
        /// other version sends them as a JSON body.
        /// </summary>
        public Task CreateTestStepsAsync(string projectKey, string issueKey, int apiVersion, TestStep testStep)
        {
            var jiraConfiguration = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();

            var client = new RestClient(jiraConfiguration.JiraServer);

            string apiPath = apiVersion == 1 ? ApiV1TestStepsPathGetPost : ApiV2TestStepsPathGetPost;

            var request = new RestRequest(string.Format(apiPath, projectKey, issueKey), Method.POST);
            if (!string.IsNullOrEmpty(jiraConfiguration.APIKey))
            {
                request.AddHeader("Authorization", "Bearer " + jiraConfiguration.APIKey);
            }
            else
            {
                client.Authenticator = new HttpBasicAuthenticator(jiraConfiguration.User, jiraConfiguration.Password);
            }
            // For example, apiVersion 1 puts name, description and expectedResult in the URL
            // query, while 2 posts them as JSON to ".../2.0/projects/{0}/steps/issues/{1}".
            if (apiVersion == 1)
            {
                request.AddQueryParameter("name", testStep.Name);
                request.AddQueryParameter("description", testStep.Description);
                request.AddQueryParameter("expectedResult", testStep.ExpectedResult);
            }
            else
            {
                request.AddJsonBody(new
                {
                    name = testStep.Name,
                    description = testStep.Description,
                    expectedResult = testStep.ExpectedResult
                });
            }

            if (jiraConfiguration.WriteDebugLogs)
            {
                _log.DebugFormat("Making POST request to {0}{1}", jiraConfiguration.JiraServer, string.Format(apiPath, projectKey, issueKey));
            }

            var response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                _log.Error("Creating Test Step failed.", response.ErrorException);
                throw new WebException(response.Content);
            }

            return Task.CompletedTask;
        }
    }
}
