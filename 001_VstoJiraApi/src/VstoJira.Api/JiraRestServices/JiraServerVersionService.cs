/*
 * Reads a Jira server's deploymentType from the public serverInfo endpoint, blocking on HttpClient
 * calls instead of awaiting them. The base URL is given a trailing slash before the endpoint is
 * appended. A non-success status raises InvalidURLException, which is declared here with an
 * optional inner exception.
 */
namespace VstoJira.Api.JiraRestServices
{
    using log4net;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using VstoJira.Api.Interface;

    /// <summary>
    /// Service class for Jira server information GET operations in REST format
    /// </summary>
    public class JiraServerVersionService : JiraRestBase, IJiraServerVersionService
    {
        private const string publicEndpointForGettingServerInfo = "rest/api/2/serverInfo";     

        public JiraServerVersionService(ILog log, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper) : base(languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
        }      

        /// <summary>
        /// Blocks until both the response and its body have arrived; returns null when the JSON has
        /// no deploymentType property.
        /// </summary>
        public string GetServerDeploymentType(string baseURL)
        {
            using (var client = new HttpClient())
            {
                Task<HttpResponseMessage> task = client.GetAsync(FormatURL(baseURL) + publicEndpointForGettingServerInfo);
                // Wait wraps transport errors such as an unknown host in AggregateException, so
                // only HTTP error statuses become InvalidURLException.
                task.Wait();
                if (task.Result.IsSuccessStatusCode)
                {
                    return GetInstanceTypeFromServerInfoResponse(task);
                }
                else
                {
                    throw new InvalidURLException();
                }
            }
        }

        private static string FormatURL(string baseURL)
        {
            string formattedURL = baseURL;
            if (!formattedURL.EndsWith("/"))
            {
                formattedURL += "/";
            }
            return formattedURL;
        }

        private static string GetInstanceTypeFromServerInfoResponse(Task<HttpResponseMessage> response)
        {
            Task<string> taskStringContent = response.Result.Content.ReadAsStringAsync();
            taskStringContent.Wait();
            return (string)JObject.Parse(taskStringContent.Result)["deploymentType"];
        }
    }

    public class InvalidURLException : Exception
    {
        public InvalidURLException()
        {
        }

        public InvalidURLException(Exception innerException)
            : base("Invalid URL Exception", innerException)
        {
        }

    }
}
