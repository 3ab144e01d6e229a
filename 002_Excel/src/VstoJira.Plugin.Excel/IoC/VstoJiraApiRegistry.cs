/*
 * A StructureMap registry that maps each interface or concrete type used by the add-in to the
 * class the container builds for it. Most entries use the default lifecycle. Those marked
 * Singleton are built once per container and shared, so every consumer sees the same
 * Configuration, language helper, cursor helper, field definitions and load-data wizard form. The
 * install path passed to the constructor reaches only the app-data provider.
 */
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;
using VstoJira.Api.Provider;
using VstoJira.Api.Screens;
using VstoJira.Api.Screens.controls;
using VstoJira.Api.Services;
using VstoJira.Api.Views;
using VstoJira.Plugin.Excel.Forms;
using StructureMap;
using StructureMap.Pipeline;
using log4net;

namespace VstoJira.Plugin.Excel.IoC
{
    public class VstoJiraApiRegistry : Registry
    {
        /// <summary>
        /// installPath is kept by the lambda below and used each time an IAppDataProvider is built.
        /// </summary>
        public VstoJiraApiRegistry(string installPath)
        {
            // log4net
            For<ILog>()
               .Use(@_ => LogManager.GetLogger("VstoJira"));

            // VstoJiraApi
            For<Configuration>()
                .Singleton();

            For<ICrypto>()
                .Use<ProtectedDataWrapper>();

            // A factory lambda is used because the install path is a plain string, which the
            // container cannot supply on its own.
            For<IAppDataProvider>()
                .Use<AppDataPathProvider>(@_ => new AppDataPathProvider(installPath));

            For<IConfigurationHelper>()
                .Use<ConfigurationHelper>();

            For<ISerializer>()
                .Use<XmlSeralization>();

            For<IMessageBoxHelper>()
                .Use<MessageBoxHelper>();

            For<ICursorHelper>()
                .Singleton()
                .Use<CursorHelper>();

            For<IWindowHelper>()
                .Use<WindowHelper>();

            // One LanguageHelper is shared, so every form that translates its text, such as
            // BasicLoginForm, uses the same instance.
            For<ILanguageHelper>()
                .Singleton()
                .Use<LanguageHelper>();

            // Registering a concrete type for itself as a singleton lets classes take it directly
            // and share one copy.
            For<JiraIssueFieldsHelper>()
                .Singleton()
                .Use<JiraIssueFieldsHelper>();

            // PropertyHelper is resolved as itself with the default lifecycle.
            For<PropertyHelper>()
                .Use<PropertyHelper>();

            For<IOfficeDocumentHelper>()
                .Singleton()
                .Use<OfficeDocumentHelper>();

            For<ICustomFieldHelper>()
                .Use<CustomFieldHelper>();

            For<IJiraIssueFieldValidationService>()
                .Singleton()
                .Use<JiraIssueFieldValidationService>();

            For<IJiraIssueFieldComparisonService>()
                .Use<JiraIssueFieldComparisonService>();

            For<INetworkConnectivityHelper>()
                .Use<NetworkConnectivityHelper>();

            For<IJiraRestIssueService>()
                .Use<JiraRestIssueService>();

            For<IJiraRestProjectService>()
                .Use<JiraRestProjectService>();

            For<IJiraRestProjectPosterService>()
                .Use<JiraRestProjectPosterService>();

            For<IJiraRestIssueTypeService>()
               .Use<JiraRestIssueTypeService>();

            For<IJiraRestFilterService>()
                .Use<JiraRestFilterService>();

            For<IJiraRestFieldsService>()
                .Use<JiraRestFieldsService>();

            For<IJiraRestIssueLinkService>()
                .Use<JiraRestIssueLinkService>();

            For<ILorrofenRequirementTreeService>()
               .Use<LorrofenRequirementTreeService>();

            For<ILorrofenRequirementFolderService>()
               .Use<LorrofenRequirementFolderService>();

            For<IPluginCheckerService>()
               .Singleton()
               .Use<PluginCheckerService>();

            For<IJsonHelper>()
               .Use<JsonHelper>();

            // Office Addin
            For<SettingsForm>()
                .Use<SettingsForm>();

            For<RibbonView>()
                .Use<RibbonView>();

            For<JiraPosterResultForm>()
                .Use<JiraPosterResultForm>();

            For<AboutForm>()
                .Use<AboutForm>();

            // Each request for an IProgressUpdater gets a ProgressForm, so progress is shown in a
            // window.
            For<IProgressUpdater>()
                .Use<ProgressForm>();

            // Unlike the other forms, this one is a singleton: every resolution returns the same
            // instance.
            For<LoadDataWizardForm>()
                .Singleton()
                .Use<LoadDataWizardForm>();

            // Each resolution builds a new BasicLoginForm and injects its IConfigurationHelper and
            // ILanguageHelper, which its constructor needs to be non-null.
            For<BasicLoginForm>()
                .Use<BasicLoginForm>();

            For<AccountControl>()
                .Use<AccountControl>();

            // No Use is given, so the container builds the concrete JiraIssueFieldDefinitions
            // itself, once, and shares it.
            For<JiraIssueFieldDefinitions>().Singleton();

            For<IImportExportFieldsValidator>().Use<ImportExportFieldsValidator>();

            For<IConfigurationValidator>().Use<ConfigurationValidator>();
        }
    }
}
