/*
 * Builds one connected set of the add-in's Jira services against a JiraStandIn server, and offers
 * a helper that turns a cell matrix into an export configuration. All the services share one
 * Configuration, ConfigurationHelper, LanguageHelper, log and field-definition list. The
 * constructor order matters: the tree and project services are created before the issue service
 * because it takes them, and the poster comes last, built from the issue service, the project
 * service and a definitions bundle. TestProgressUpdater implements IProgressUpdater with empty
 * methods, so service calls that report progress can run without a UI.
 */
using System.Linq;
using System.Threading;
using VstoJira.Api.Helpers.JiraModels;
using VstoJira.Api.JiraRestServices.MethodParameterModels;
using VstoJira.Api.Services;
using log4net;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Tests
{
    /// <summary>The core services built the way the add-in's registry builds them, for a connection to the stand-in.</summary>
    public class CoreServices
    {
        /// <summary>
        /// The password parameter lets a test build the same services with other credentials, for
        /// example a wrong password.
        /// </summary>
        public CoreServices(JiraStandInFixture jira, string password = JiraStandInFixture.Password)
        {
            // The server URL comes from the running fixture, so each CoreServices is bound to the
            // port of the fixture it was given.
            Configuration = new Configuration { ConfigurationName = "stand-in", JiraServer = jira.Server.BaseUrl, User = JiraStandInFixture.User, Password = password };
            ConfigurationHelper = new ConfigurationHelper(Configuration, null, null, null);
            // This one JiraIssueFieldDefinitions instance goes to the tree service, issue service,
            // fields helper and poster definitions, so fields added to it are seen by all of them.
            FieldDefinitions = new JiraIssueFieldDefinitions();
            TreeService = new LorrofenRequirementTreeService(Log, Configuration, Language, FieldDefinitions, ConfigurationHelper);
            ProjectService = new JiraRestProjectService(Log, Configuration, Language, ConfigurationHelper);
            IssueService = new JiraRestIssueService(Log, Configuration, Language, ConfigurationHelper, FieldDefinitions, TreeService, ProjectService);
            FieldsHelper = new JiraIssueFieldsHelper(new MessageBoxHelper(), Language, Log, FieldDefinitions);
            // The definitions bundle gets its own validation and comparison services, plus a
            // folder service built on the same tree service the issue service uses.
            var definitions = new JiraRestProjectPosterServiceDefinitions(Language, FieldDefinitions, new JiraIssueFieldValidationService(), new JiraIssueFieldComparisonService(FieldDefinitions),
                new LorrofenRequirementFolderService(Log, Configuration, Language, TreeService, ConfigurationHelper), TreeService);
            Poster = new JiraRestProjectPosterService(Log, Configuration, IssueService, new JiraRestIssueTypeService(Log, Configuration, Language, ConfigurationHelper), definitions, ProjectService, ConfigurationHelper);
        }

        /// <summary>The rows of a sheet (first row the header) as the Excel reader turns them into issues.</summary>
        public JiraExportConfiguration ReadSheet(object[,] cells)
        {
            // GetFieldHeaders takes the first row as headers, and ArrayToJiraIssues turns the rows
            // into results. Only the Data of the entries in Success become Issues, so a row that
            // fails conversion is left out.
            var matrix = new Matrix2D<object>(cells);
            var rows = FieldsHelper.ArrayToJiraIssues(matrix);
            return new JiraExportConfiguration { Fields = FieldsHelper.GetFieldHeaders(matrix), Issues = rows.Success.Select(r => r.Data).ToList() };
        }

        /// <summary>
        /// Property initializers run before the constructor body, which is why the constructor can
        /// already pass Log and Language on.
        /// </summary>
        public ILog Log { get; } = LogManager.GetLogger("tests");
        public LanguageHelper Language { get; } = new LanguageHelper();
        public Configuration Configuration { get; }
        public ConfigurationHelper ConfigurationHelper { get; }
        public JiraIssueFieldDefinitions FieldDefinitions { get; }
        public LorrofenRequirementTreeService TreeService { get; }
        public JiraRestProjectService ProjectService { get; }
        public JiraRestIssueService IssueService { get; }
        public JiraIssueFieldsHelper FieldsHelper { get; }
        public JiraRestProjectPosterService Poster { get; }
    }

    /// <summary>A progress updater that only counts and can be cancelled.</summary>
    public class TestProgressUpdater : IProgressUpdater
    {
        public bool DisableCancelButton { get; set; }
        /// <summary>
        /// Setting IsCancelled lets a test simulate a cancel; nothing in this class resets it.
        /// </summary>
        public bool IsCancelled { get; set; }
        public void CloseUpdater() { }
        public void ShowUpdater() { }
        public void UpdateProgress(int current, int max, string msg, bool customMsg = false, bool delay = true, bool allowCancel = true) { }
        public void UpdateProgressTask(int max, string msg, bool customMsg = false, bool delay = true) { }
        public void ShowDefaultCursor() { }
        /// <summary>
        /// Returns CancellationToken.None, so cancellation through a token is never signalled; only
        /// IsCancelled can report one.
        /// </summary>
        public CancellationToken CreateNewCancelToken() => CancellationToken.None;
    }
}
