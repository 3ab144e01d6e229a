/*
 * Shared base for the Jira REST services. It holds the session configuration, language helper,
 * configuration helper and logger. It builds authenticated clients, sends XML requests and writes
 * debug logs of requests and responses. Creating a client copies that configuration's debug-log
 * switch into WriteDebugLogs, so the logging branches follow whichever configuration the latest
 * client was built from. The field list is fetched once and kept in Configuration.Globals, so
 * later calls that share that configuration object return it without a request.
 */
using System;
using System.Net.Http;
using System.Xml;
using VstoJira.Api.Interface;
using dotNETApiForJiraLib.Jira;
using Jira = dotNETApiForJiraLib.Jira;
using Newtonsoft.Json;
using System.Threading.Tasks;
using log4net;
using dotNETApiForJiraLib.Jira.Data;

namespace VstoJira.Api.JiraRestServices
{
    public abstract class JiraRestBase
    {
        /// <summary>
        /// Configuration object passed in at construction; GetFieldsGlobal reads and fills its
        /// Globals cache, while the request methods build clients from
        /// _configurationHelper.LoadConfig() instead.
        /// </summary>
        protected readonly Configuration Configuration;
        protected readonly ILanguageHelper LanguageHelper;

        protected readonly IConfigurationHelper _configurationHelper;
        protected readonly ILog _logBase;
        /// <summary>
        /// Set only by CreateLib4JClient from the configuration it used, so it stays false and the
        /// debug branches are skipped until a client has been created.
        /// </summary>
        protected bool WriteDebugLogs;

        /// <summary>
        /// Throws ArgumentNullException for a null configuration, language helper or configuration
        /// helper; log is not checked, so a null log only fails when a log method is first called.
        /// </summary>
        protected JiraRestBase(Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper, ILog log)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (languageHelper == null)
            {
                throw new ArgumentNullException("languageHelper");
            }

            if (configurationHelper == null)
            {
                throw new ArgumentNullException("configurationHelper");
            }
            _configurationHelper = configurationHelper;
            Configuration = configuration;
            LanguageHelper = languageHelper;
            _logBase = log;
        }

        /// <summary>
        /// Takes the configuration of the session from the configuration helper.
        /// </summary>
        protected JiraRestBase(ILanguageHelper languageHelper, IConfigurationHelper configurationHelper, ILog log)
            : this(configurationHelper?.GetCurrentlySelectedConfigurationFromSession(), languageHelper, configurationHelper, log)
        {
        }

        protected void WriteRequestToLog(string httpMethod, string url, string data = null)
        {
            // With data "{a:1}" the request line ends in a new line followed by " Data: {a:1}";
            // without data nothing is appended.
            string dataInfo = (data != null) ? string.Format("\r\n Data: {0}", data) : "";
            _logBase.DebugFormat("{0} HTTP Request to {1} {2}", httpMethod, url, dataInfo);
        }

        protected void WriteResponseToLog(string httpMethod, string url, object data)
        {
            string dataAsString;
            try
            {
                dataAsString = JsonConvert.SerializeObject(data);
                // Long bodies are cut to their first 100000 characters plus a marker, e.g. a
                // 250000-character body is logged as 100000 characters and "(...) Response too
                // long.".
                if (dataAsString.Length > 100000)
                {
                    dataAsString = dataAsString.Substring(0, 100000) + "(...) Response too long.";
                }
            }
            catch (Newtonsoft.Json.JsonSerializationException e)
            {
                dataAsString = "Exception occured when trying to serialize response back to JSON";
                _logBase.Error("Json Serialization Exception", e);
            }

            _logBase.DebugFormat("{0} HTTP Request to {1} --> Response:\r\n {2} ", httpMethod, url, dataAsString);
        }

        protected Task<XmlDocument> GenericRequestForXmlAsync(Jira.Client client, Jira.Client.Method httpMethod, string url)
        {
            // With debug logging on, reading responseTask.Result blocks the caller until the reply
            // arrives so it can be logged as JSON, and the already finished task is returned;
            // otherwise the pending task is returned without waiting.
            if (WriteDebugLogs)
            {
                _logBase.DebugFormat("{0} HTTP Request to {1}", httpMethod, url);
                Task<XmlDocument> responseTask = client.GenericForXmlAsync(httpMethod, url);
                string responseAsString = responseTask.Result != null ? JsonConvert.SerializeXmlNode(responseTask.Result) : "No data received.";
                if (responseAsString.Length > 100000)
                {
                    responseAsString = responseAsString.Substring(0, 100000) + "(...) Response too long.";
                }
                _logBase.DebugFormat("{0} HTTP Request to {1} --> Response:\r\n {2}", httpMethod, url, responseAsString);
                return responseTask;
            }
            return client.GenericForXmlAsync(httpMethod, url);
        }

        protected Task<XmlDocument> GenericRequestForXmlAsync(Jira.Client.Method httpMethod, string url)
        {
            // Building the client first refreshes WriteDebugLogs from the helper's current config
            // before it is checked below.
            Jira.Client client = CreateLib4JClient();
            if (WriteDebugLogs)
            {
                _logBase.DebugFormat("{0} HTTP Request to {1}", httpMethod, url);
                Task<XmlDocument> responseTask = client.GenericForXmlAsync(httpMethod, url);
                string responseAsString = responseTask.Result != null ? JsonConvert.SerializeXmlNode(responseTask.Result) : "No data received.";
                if (responseAsString.Length > 100000)
                {
                    responseAsString = responseAsString.Substring(0, 100000) + "(...) Response too long.";
                }
                _logBase.DebugFormat("{0} HTTP Request to {1} --> Response:\r\n {2}", httpMethod, url, responseAsString);
                return responseTask;
            }
            return client.GenericForXmlAsync(httpMethod, url);
        }

        /// <summary>
        /// Throws ArgumentException for a null config; when config has no user name the helper's
        /// LoadConfig is called, but its return value is not used here, and the client still takes
        /// its URI and credentials from config.
        /// </summary>
        protected Jira.Client CreateLib4JClient(Configuration config)
        {
            if (config == null)
            {
                throw new ArgumentException("config");
            }

            if (string.IsNullOrEmpty(config.User))
            {
                _configurationHelper.LoadConfig();
            }
            WriteDebugLogs = config.WriteDebugLogs;
            return new Jira.Client(config.JiraUri())
            {
                UserName = config.User,
                Password = config.Password
            };
        }

        protected Jira.Client CreateLib4JClient()
        {
            return CreateLib4JClient(_configurationHelper.LoadConfig());
        }

        /// <summary>
        /// Returns the cached field list when Configuration.Globals is set; otherwise it requests
        /// rest/api/2/field and stores the reply in Globals inside the continuation, so later calls
        /// skip the request.
        /// </summary>
        protected Task<FieldsGlobal> GetFieldsGlobal()
        {
            if (Configuration.Globals != null)
            {
                return Task.FromResult<FieldsGlobal>(Configuration.Globals);
            }

            Jira.Client client = this.CreateLib4JClient();
            // In debug mode the field list is fetched once synchronously just to log it, and the
            // task returned below sends a separate request.
            if (WriteDebugLogs)
            {
                WriteRequestToLog("GET", "rest/api/2/field");                
                FieldsGlobal fg = client.GetFieldsGlobalAsync().Result;
                if (fg != null && fg.Fields != null)
                {
                    WriteResponseToLog("GET", "rest/api/2/field", fg.Fields);
                }
            }

            return client.GetFieldsGlobalAsync().ContinueWith<FieldsGlobal>(t =>
            {
                Configuration.Globals = t.Result;
                return t.Result;
            });
        }
    }
}
