/*
 * Sets up logging and the dependency-injection container. Initialize looks for a log4net config
 * file in the app data folder, then in the install folder, and configures log4net from the first
 * one found. It then builds a fresh StructureMap container from VstoJiraApiRegistry, which maps
 * each service interface, helper and form to its implementation, some as singletons. Initialize
 * must run before Container is read, since Container stays null until the first call.
 */
using log4net;
using System;
using StructureMap;
using System.IO;

namespace VstoJira.Api.IoC
{
    public static class VstoJiraApiIoC
    {
        /// <summary>
        /// Replaced on every Initialize call, so instances resolved from an earlier container are
        /// not shared with the new one.
        /// </summary>
        public static Container Container { get; set; }

        /// <summary>
        /// Holds the path of the log config file in use, or an empty string when none was found or
        /// no file name was given.
        /// </summary>
        public static string LogConfigFile { get; private set; } = "";

        public static void Initialize(string installPath, string log4NetFileName)
        {
            LogConfigFile = ""; // this allows us to reset it when the lib is shared between Excel/Word/Outlook instances which run at the same time.
            // With a null or empty name, log4net is not configured here and LogConfigFile stays
            // empty.
            if (!string.IsNullOrEmpty(log4NetFileName))
            {
                // The app data copy is tried first, so a per-user file overrides the one shipped
                // in the install folder.
                LogConfigFile = Path.Combine(VstoConstants.AppDataFolder, log4NetFileName);
                if (!File.Exists(LogConfigFile))
                {
                    LogConfigFile = Path.Combine(installPath, log4NetFileName);
                }
                if (!File.Exists(LogConfigFile))
                {
                    Console.Error.WriteLine("Couldn't file log config file " + LogConfigFile);
                    // Cleared so callers can tell that no file was loaded, rather than holding a
                    // path that does not exist.
                    LogConfigFile = "";
                }
                else
                {
                    // ConfigureAndWatch also reloads the settings whenever the file changes while
                    // the process runs.
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(LogConfigFile));
                }
            }

            Container = new Container(x =>
                {
                    x.IncludeRegistry(new VstoJiraApiRegistry(installPath));
                });

            // Resolving the singleton configuration helper here creates it during startup, so any
            // exception from its construction comes out of Initialize.
            Container.GetInstance<Api.Interface.IConfigurationHelper>();
        }
    }


    public class VstoJiraApiRegistry : Registry
    {
        /// <summary>
        /// installPath is captured by the factory for IAppDataProvider, so every provider this
        /// container builds uses the same path.
        /// </summary>
        public VstoJiraApiRegistry(string installPath)
        {
            // Every ILog request gets the logger named "VstoJira", whatever class asks for it.
            For<ILog>().Use(@_ => LogManager.GetLogger("VstoJira"));

            // Configuration is a concrete type here, and one instance is shared by all consumers
            // within a container.
            For<Configuration>().Singleton();

            For<Interface.ICrypto>().Use<Helpers.ProtectedDataWrapper>();

            For<Interface.IAppDataProvider>().Use(@_ => new Provider.AppDataPathProvider(installPath));

            For<Interface.IConfigurationHelper>().Use<Helpers.ConfigurationHelper>().Singleton();
            For<Interface.ISerializer>().Use<Helpers.XmlSeralization>();

            For<Interface.IMessageBoxHelper>().Use<Helpers.MessageBoxHelper>();
            For<Interface.ICursorHelper>().Use<Helpers.CursorHelper>().Singleton();
            For<Interface.IWindowHelper>().Use<Helpers.WindowHelper>();
            For<Interface.ILanguageHelper>().Use<Helpers.LanguageHelper>().Singleton();
            For<Helpers.JiraModels.JiraIssueFieldsHelper>().Use<Helpers.JiraModels.JiraIssueFieldsHelper>().Singleton();
            For<Helpers.PropertyHelper>().Use<Helpers.PropertyHelper>();

            For<Helpers.IOfficeDocumentHelper>().Use<Helpers.OfficeDocumentHelper>().Singleton();
            For<Interface.ICustomFieldHelper>().Use<Helpers.CustomFieldHelper>();

            For<Interface.INetworkConnectivityHelper>().Use<Helpers.NetworkConnectivityHelper>();
            For<Interface.IJsonHelper>().Use<Helpers.JsonHelper>().Singleton();
            For<Helpers.Tools.IssueListSortHelper>().Use<Helpers.Tools.IssueListSortHelper>();

            For<ILocalIssueStorageService>().Use<Helpers.LocalIssueStorageService>().Singleton();

            For<IJiraIssueFieldValidationService>().Use<Services.JiraIssueFieldValidationService>().Singleton();

            For<IJiraIssueFieldComparisonService>().Use<Services.JiraIssueFieldComparisonService>();
            For<Interface.IJiraRestIssueService>().Use<JiraRestServices.JiraRestIssueService>();

            For<Interface.IJiraRestProjectService>().Use<JiraRestServices.JiraRestProjectService>();
            For<Interface.IJiraRestProjectPosterService>().Use<JiraRestServices.JiraRestProjectPosterService>();
            For<Interface.IJiraRestIssueTypeService>().Use<JiraRestServices.JiraRestIssueTypeService>();
            For<Interface.IJiraRestFilterService>().Use<JiraRestServices.JiraRestFilterService>();
            For<Interface.IJiraRestFieldsService>().Use<JiraRestServices.JiraRestFieldsService>();
            For<Interface.IJiraRestIssueLinkService>().Use<JiraRestServices.JiraRestIssueLinkService>();
            For<Interface.IJiraRestIssueWebLinkService>().Use<JiraRestServices.JiraRestIssueWebLinkService>();
            For<Interface.ILorrofenRequirementTreeService>().Use<JiraRestServices.LorrofenRequirementTreeService>();
            For<Interface.ILorrofenRequirementFolderService>().Use<JiraRestServices.LorrofenRequirementFolderService>();
            For<Interface.IPluginCheckerService>().Use<JiraRestServices.PluginCheckerService>().Singleton();

            For<Interface.IJiraRestCommentService>().Use<JiraRestServices.JiraRestCommentService>();
            For<Interface.IJiraRestT4JService>().Use<JiraRestServices.JiraRestT4JService>();

            For<Interface.IT4JExportService>().Use<Services.T4JExportService>();
            For<Interface.IJiraRestIssuePriorityService>().Use<JiraRestServices.JiraRestIssuePriorityService>();

            For<Interface.IJiraRestSuggestionsService>().Use<JiraRestServices.JiraRestSuggestionsService>();
            For<Interface.IJiraServerVersionService>().Use<JiraRestServices.JiraServerVersionService>();

            For<Screens.SettingsForm>().Use<Screens.SettingsForm>();
            For<Screens.JiraPosterResultForm>().Use<Screens.JiraPosterResultForm>();
            For<Screens.AboutForm>().Use<Screens.AboutForm>();
            For<Interface.IProgressUpdater>().Use<Screens.ProgressForm>();
            // As a singleton, every request for this wizard form from the same container returns
            // the same form instance.
            For<Plugin.Excel.Forms.LoadDataWizardForm>().Use<Plugin.Excel.Forms.LoadDataWizardForm>().Singleton();
            For<Plugin.Excel.Forms.BasicLoginForm>().Use<Plugin.Excel.Forms.BasicLoginForm>();

            For<Screens.controls.AccountControl>().Use<Screens.controls.AccountControl>();

            // One field-definition instance is shared within the container, so changes made by one
            // consumer are seen by the others.
            For<JiraModels.JiraIssueFieldDefinitions>().Singleton();

            For<Interface.IImportExportFieldsValidator>().Use<Helpers.Validators.ImportExportFieldsValidator>();
            For<Interface.IConfigurationValidator>().Use<Helpers.Validators.ConfigurationValidator>();
        }
    }
}
