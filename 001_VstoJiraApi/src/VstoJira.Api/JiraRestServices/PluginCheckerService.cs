using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using Client = dotNETApiForJiraLib.Jira.Client;
using System.Windows.Forms;
using Version = System.Version;
using System.Xml;

namespace VstoJira.Api.JiraRestServices
{
    /// <summary>
    /// Reads version and license endpoints of the listed plugins and, depending on r4j, adds or
    /// removes the requirementPath field definition. CheckForValidPlugin shows its errors to the
    /// user in message boxes.
    /// </summary>
    public class PluginCheckerService : JiraRestBase, IPluginCheckerService
    {
        #region private fields
        private List<Plugin> _plugins;
        private readonly log4net.ILog _logger;
        private readonly JiraIssueFieldDefinitions _jiraIssueFieldDefinitions;
        private readonly ILanguageHelper _languageHelper;
        #endregion

        #region constructor
        public PluginCheckerService(log4net.ILog logger,
            JiraIssueFieldDefinitions jiraIssueFieldDefinitions,
            Configuration configuration,
            ILanguageHelper languageHelper,
            IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, logger)
        {
            if (logger == null) { throw new ArgumentNullException("log"); }
            if (jiraIssueFieldDefinitions == null) { throw new ArgumentNullException("customFieldHelper"); }
            if (languageHelper == null) { throw new ArgumentNullException(nameof(languageHelper)); }

            _languageHelper = languageHelper;
            _logger = logger;
            _jiraIssueFieldDefinitions = jiraIssueFieldDefinitions;
            SetupPlugins();
        }
        #endregion

        #region setup plugins
        /// <summary>
        /// Setup supported plugins
        /// </summary>
        private void SetupPlugins() {
            // Order matters. GetPluginList checks entries in this order and, with stopOnValid,
            // stops after the first valid license. Later entries may then never be queried, and
            // T4JVersion is not refreshed. r4j comes first, so its version is always read when the
            // server answers.
            _plugins = new List<Plugin>()
            {
                new Plugin()
                {
                    // Below RequiredVersion (3.5) the requirementPath field is removed. Below
                    // ExcludeLicenseCheckVersion the license request is skipped and the plugin
                    // counts as licensed. The "license" entry sets neither, so its license is
                    // always requested.
                    Name = "r4j",
                    VersionPath = "rest/com.easesolutions.jira.plugins.requirements/1.0/version",
                    LicensePath = "rest/com.easesolutions.jira.plugins.requirements/1.0/licensestatus",
                    RequiredVersion = new Version(3,5),
                    ExcludeLicenseCheckVersion = new Version(4,0)
                },
                new Plugin()
                {
                    Name = "t4j",
                    VersionPath = "rest/com.easesolutions.jira.plugins.testmanagement/1.0/version",
                    LicensePath = "rest/com.easesolutions.jira.plugins.testmanagement/1.0/licensestatus",
                    ExcludeLicenseCheckVersion = new Version(1,8)
                },
                new Plugin()
                {
                    Name = "license",
                    VersionPath = "rest/com.easesolutions.jira.plugins.excelforjira/1.0/version",
                    LicensePath = "rest/com.easesolutions.jira.plugins.excelforjira/1.0/licensestatus"
                }
            };
        }
        #endregion

        #region public functions
        /// <summary>
        /// Check for valid plugin.
        /// </summary>
        /// <param name="stopOnValid">Stop at the first plugin with a valid license; false asks every plugin.</param>
        /// <returns>True if valid plugin found.</returns>
        public bool CheckForValidPlugin(bool stopOnValid = true)
        {
            List<PluginResult> results;
            try
            {
                 // Only WebException is caught. GetPluginList turns a faulted version request into
                 // one; other exceptions from the request reach the caller.
                 results = GetPluginList(CreateLib4JClient(), stopOnValid);
            }
            catch (System.Net.WebException e) {
                DisplayErrorMessage(_languageHelper.GetString("ConnectionError"), e.Message);

                return false;
            }
           
                
         
            //1. is a plugin found?
            if (!results.Any()) {
                DisplayErrorMessage(_languageHelper.GetString("PluginError"), _languageHelper.GetString("Plugin_Not_Found"));
                _logger.Error("No Plugin installed!");
                return false;
            }

            //2. valid license?
            if (!results.Any(p => p.ValidLicense)) {
                // The message lists every plugin that answered. None of them had a valid license,
                // so stopOnValid ended nothing early.
                DisplayErrorMessage(_languageHelper.GetString("LicenseError"), string.Format(_languageHelper.GetString("License_Not_Found"), string.Join(", ", results.Select(p => p.Name))));
                _logger.Error("No Valid License found!");
                return false;
            }

            //get r4j -> if license or version is not valid -> delete field requirement path
            PluginResult r4jResult = results.FirstOrDefault(x => x.Name == "r4j" && !ExcludeReqPathForOlderVersions(x.Version));
            // The filter above leaves out an r4j entry older than RequiredVersion, but keeps one
            // whose version cannot be parsed.
            if (r4jResult.Name == null || !r4jResult.ValidLicense)
            {
                // The field is removed only if present and added only if absent, so repeated
                // checks neither duplicate it nor fail on it.
                DeleteRequirementsPathFromFieldDefinition();
            }
            else
            {
                AddReqPathIfMissing();
            }

            return true;
        }
        /// <summary>
        /// Get all valid plugins for the server comparison
        /// </summary>
        /// <param name="dummyConfig">configuration we send to the server to check against</param>
        /// <returns>Returns a list of all valid plugins for comparison with the configured one</returns>
        public Dictionary<string, object> GetPlugins(Configuration dummyConfig)
        {
            Dictionary<string, object> resultDict = new Dictionary<string, object>();
            List<PluginResult> results;
            try
            {
                 // stopOnValid defaults to false here, so every plugin is queried and the server
                 // info lists all installed ones.
                 results = GetPluginList(CreateLib4JClient(dummyConfig));
            }
            catch (System.Net.WebException e) {
                throw new System.Net.WebException(e.Message);
            }
            
            foreach (var result in results)
            {
                string license = result.ValidLicense ? "Active" : "Not active";
                // Names are unique in _plugins, so Add never meets a duplicate key.
                resultDict.Add(result.Name,$"Version: {result.Version} | License: {license}");
            }

            return resultDict;
        }
        /// <summary>
        /// Checks the connection with the given configuration and reads the installed plugins: their versions
        /// are recorded on the configuration, and their versions and license states are returned as server info.
        /// </summary>
        /// <returns>An error with the messages when the server cannot be reached or refuses the credentials.</returns>
        public Helpers.Validators.ValidationResult ValidatePlugins(Configuration configuration, bool includeR4J, string deploymentType, bool includeT4J, out Dictionary<string, object> serverInfo)
        {
            var result = new Helpers.Validators.ValidationResult();
            // On a WebException, serverInfo stays null and configuration.ServerInfo keeps its
            // previous value.
            serverInfo = null;
            try
            {
                serverInfo = GetPlugins(configuration);
                configuration.ServerInfo = serverInfo;
            }
            catch (System.Net.WebException e)
            {
                result.Status = Helpers.Validators.Validationstatus.Error;
                result.Messages.Add(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns a list of all plugins found on the server with their corresponding version and license status.
        /// </summary>
        /// <param name="client">the discovered Jira client</param>
        /// <param name="stopOnValid">Should the request stop if a valid plugin including a valid license is discovered.</param>
        /// <returns>List of all plugins found.</returns>
        public List<PluginResult> GetPluginList(Client client, bool stopOnValid = false) {

            List<PluginResult> result = new List<PluginResult>();

            foreach (Plugin plugin in _plugins) {
                Task<string> pVersion = RequestPluginPathAndReturn(client, plugin.VersionPath);

                //if check for version request fails -> return
                if (pVersion.IsFaulted) {
                    // A faulted task comes only from the credential and URL handlers in
                    // RequestPluginPathAndReturn. Its AggregateException wraps the localized
                    // WebException, whose message is passed on.
                    throw new System.Net.WebException(pVersion.Exception?.InnerException?.Message ?? "An unknown connection error occurred!");
                }

                //if plugin could not be found, continue to next plugin
                string version = pVersion?.Result;
                if (string.IsNullOrEmpty(version)) {
                    continue;
                }
                if (plugin.Name == "r4j")
                {
                    this.SaveR4JVersion(version);
                }
                if (plugin.Name == "t4j")
                {
                    // Only the part before the first '-' is parsed, e.g. "1.8-R6" gives 1.8. An
                    // unparsable value stores null.
                    this.Configuration.T4JVersion = Version.TryParse(version.Split('-')[0], out Version t4jVersion) ? t4jVersion : null;
                }


                //excluding license check for R4J plugin V 1.x x.x-Rxx because early r4j plugins do not support license queries over the REST api
                bool licenseIsValid;
                // ExcludeLicenseCheckForOlderVersions returns false for an unparsable version, so
                // such plugins still get the license request.
                if (plugin.ExcludeLicenseCheckVersion != null &&
                    ExcludeLicenseCheckForOlderVersions(version, plugin.ExcludeLicenseCheckVersion)) {

                    licenseIsValid = true;
                }
                else {
                    licenseIsValid = RequestLicensePathAndReturn(client, plugin.LicensePath).Result;
                }

                result.Add(new PluginResult
                {
                    Name = plugin.Name,
                    Version = version,
                    ValidLicense = licenseIsValid
                });

                // Plugins without a valid license never stop the loop.
                if (licenseIsValid && stopOnValid) {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Request the version path of the plugin and return its result
        /// </summary>
        /// <param name="client"></param>
        /// <param name="pluginPath">the rest api path of the version</param>
        /// <returns></returns>
        public Task<string> RequestPluginPathAndReturn(Client client, string pluginPath)
        {
            try
            {
                // The continuation reads t.Result, so a failed request faults it with an
                // AggregateException, and Wait wraps that in another one. This is why the filters
                // below look three InnerException levels deep; the first two levels come from Wait
                // and from t.Result.
                Task<string> result = GenericRequestForXmlAsync(client, Client.Method.GET, pluginPath)
                    .ContinueWith(t => GetVersionFromXmlNode(t.Result));
                result.Wait();

                // The task has already finished here, so callers reading Result or IsFaulted do
                // not block.
                return result;
            }
            catch (Exception e) when (e.InnerException?.InnerException?.InnerException is dotNETApiForJiraLib.Atlassian.NotAuthenticatedException)
            {
                _logger.ErrorFormat("Wrong login data! --> " + e.InnerException.InnerException?.InnerException?.Message);
                // Credential and URL failures are returned as faulted tasks rather than thrown;
                // GetPluginList turns them into a WebException.
                return Task.FromException<string>(new System.Net.WebException(string.Format(_languageHelper.GetString("ConnectionError_Credentials"),
                    _configurationHelper.LoadConfig().User)));
            }
            catch (Exception e) when (e.InnerException?.InnerException?.InnerException is dotNETApiForJiraLib.Atlassian.InfrastructureFailedException)
            {
                _logger.ErrorFormat("Jira URL not found! --> " + e.InnerException.InnerException?.InnerException?.Message);
                return Task.FromException<string>(new System.Net.WebException(string.Format(_languageHelper.GetString("ConnectionError_URL"),
                    _configurationHelper.LoadConfig().JiraServer)));
            }
            catch (Exception e) when (e.InnerException?.InnerException?.InnerException is dotNETApiForJiraLib.Atlassian.FailedWithErrorMessagesException)
            {
                // An error answer with messages is treated as "plugin not installed":
                // GetPluginList skips the null version. Exceptions matching none of these filters
                // leave the method.
                return Task.FromResult<string>(null);
            }
        }

        /// <summary>
        /// Checks if a valid license can be found.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="licensePath">the rest api path of the license path</param>
        /// <returns>true if valid</returns>
        public Task<bool> RequestLicensePathAndReturn(Client client, string licensePath)
        {
            try
            {
                Task<string> pLicense = client.GenericForStringAsync(Client.Method.GET, licensePath);

                if (WriteDebugLogs) { WriteRequestToLog("GET", licensePath, null); }
                pLicense.Wait();
                if (WriteDebugLogs) { WriteResponseToLog("GET", licensePath, pLicense.Result); }

                // After Wait returns, the task has always run to completion, so any answered
                // request counts as a valid license. The body is only written to the debug log.
                return pLicense.Status == TaskStatus.RanToCompletion ? Task.FromResult<bool>(true) : Task.FromResult<bool>(false);
            }
            catch (Exception e) when (e.InnerException?.InnerException is dotNETApiForJiraLib.Atlassian.FailedWithErrorMessagesException)
            {
                // Wait adds one AggregateException level, so the library exception is checked two
                // levels deep here. This failure is not logged; every other failure is logged and
                // also yields false.
                return Task.FromResult<bool>(false);
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("Unknown License Error--> " + e.Message);
                return Task.FromResult<bool>(false);
            }
        }
        #endregion

        #region private functions
        private void DisplayErrorMessage(string boxCaption, string message) {
            MessageBox.Show(message, boxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string GetVersionFromXmlNode(System.Xml.XmlDocument doc)
        {
            // Takes the first version element anywhere in the document. If there is none the
            // result is null, which GetPluginList treats as not installed.
            return doc.SelectSingleNode("//version")?.InnerText;
        }

        /// <summary>
        ///  excluding license check for R4J plugin V 1.x x.x-Rxx because early r4j plugins do not support license queries over the REST api
        /// </summary>
        /// <param name="pluginVersion"></param>
        /// <param name="excludeVersion"></param>
        /// <returns></returns>
        private bool ExcludeLicenseCheckForOlderVersions(string pluginVersion, Version excludeVersion)
        {
            // Example: "3.9-R2" parses to 3.9, which is below 4.0, so r4j 3.9 skips the license
            // check. Any parse error returns false and keeps the check.
            try
            {
                //split R part of version 1.8-R6 --> 1.8
                return Version.Parse(pluginVersion.Split('-')[0]) < excludeVersion;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Saves the sent R4J version by parsing it as Version and stripping the R(x) identification out
        /// </summary>
        /// <param name="pluginVersion"></param>
        private void SaveR4JVersion(string pluginVersion)
        {
            try
            {
                //save in Config and remove R(x) part of Version
                this.Configuration.R4JVersion = Version.Parse(pluginVersion.Split('-')[0]);
            }
            catch
            {
                // A parse failure clears R4JVersion instead of leaving the previous value.
                this.Configuration.R4JVersion = null;
            }
        }

        private bool ExcludeReqPathForOlderVersions(string version)
        {
            //get requuqired version for r4j plugin
            Version requiredVersion = _plugins.FirstOrDefault(x => x.Name == "r4j").RequiredVersion;

            try
            {
                //split R part of version 1.8-R6 --> 1.8
                return Version.Parse(version.Split('-')[0]) < requiredVersion;
            }
            catch
            {
                return false;
            }
        }
        #endregion



        public void AddReqPathIfMissing() {

            if (_jiraIssueFieldDefinitions.All(x => x.FieldPath != "requirementPath")) {
                _logger.Info("=> Adding RequirementsPath");
                _jiraIssueFieldDefinitions.Add(new JiraIssueFieldDefinition() {
                    FieldType = FieldType.RequirementPath,
                    IncludeInRequest = false,
                    FieldName = "Requirement Path",
                    FieldPath = "requirementPath",
                    DataFormatter = new Helpers.DataFormatter.StringDataFormatter()
                });
            }
        }

        public void DeleteRequirementsPathFromFieldDefinition() {

            // Only the first definition with FieldPath "requirementPath" is removed.
            int? index = _jiraIssueFieldDefinitions
                .Select((data, position) => new { data, index = position })
                .FirstOrDefault(x => x.data.FieldPath == "requirementPath")?.index;


            if (index.HasValue) {
                _logger.Info("=> Removing RequirementsPath");
                _jiraIssueFieldDefinitions.RemoveAt(index.Value);
            }
        }
    }
}
