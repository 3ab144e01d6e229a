/*
 * Pushes spreadsheet issue data into Jira. It compares the document's issues with their server
 * copies, updates changed fields, creates issues that have no key, posts new comments,
 * synchronises issue links, and places issues in requirement folder trees according to their
 * requirementPath value. SaveToJiraAsync drives a whole run: it first rebuilds the per-export
 * caches _serverIssuesByProject and _requirementTreeDictionary through StoreIssuesByProject, and
 * the requirement path methods read and refresh those caches afterwards. Field updates and
 * creations run as tasks gathered for one wait, issue links follow in a second phase, and
 * requirement path work runs synchronously for each issue. Most steps report through a
 * JiraIOResult whose Completed or Error status callers inspect, often by blocking on Task.Result,
 * while progress is counted through StepIncrementFn delegates.
 */
namespace VstoJira.Api.JiraRestServices
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using dotNETApiForJiraLib.Atlassian;
    using dotNETApiForJiraLib.Jira;
    using dotNETApiForJiraLib.Jira.CreateData;
    using dotNETApiForJiraLib.Jira.Data;
    using dotNETApiForJiraLib.Jira.Transform;

    using Helpers;
    using Helpers.DataFormatter;
    using Helpers.Validators;

    using Interface;
    
    using JiraModels;

    using log4net;

    using MethodParameterModels;

    using Models;

    using VstoJira.Api.Extentions;
    using VstoJira.Models;

    using Client = dotNETApiForJiraLib.Jira.Client;

    /// <summary>
    /// Members used here but not declared in this class, such as WriteDebugLogs, WriteRequestToLog,
    /// LanguageHelper, CreateLib4JClient and GetFieldsGlobal, come from JiraRestBase. The caches
    /// are instance fields that each SaveToJiraAsync call replaces, so every run on an instance
    /// reuses the same fields.
    /// </summary>
    public class JiraRestProjectPosterService : 
                                                JiraRestBase, 
                                                IJiraRestProjectPosterService
    {
        /// <summary>
        ///     A data structure that represents the set of all the Jira data fields that
        ///     the VSTO plugin currently supports import/export.
        /// </summary>
        private readonly JiraIssueFieldDefinitions _fieldDefinitions;
        
        /// <summary>
        /// Checks edited field values against an issue's edit metadata; IsValueValid reads it
        /// through the ValidationService property.
        /// </summary>
        private readonly IJiraIssueFieldValidationService _validationService;

        /// <summary>
        /// Concrete issue service. It fetches issues by project or by key query, and returns edit
        /// metadata. It also holds ProjectServiceResult, the project summary list that
        /// SaveToJiraAsync fills on first need and reuses for later issues and later exports.
        /// </summary>
        private readonly JiraRestIssueService _issueService;
        /// <summary>
        /// Same language helper as the base; passed along to ExceptionByTask.ToJiraIOResult when a
        /// Jira call fails.
        /// </summary>
        private readonly ILanguageHelper _lang;

        /// <summary>
        /// Performs the folder tree operations on the server. These are listing folders, adding,
        /// moving and removing issues in folders, moving folders, and adding or deleting child
        /// requirement relations between issues.
        /// </summary>
        private readonly ILorrofenRequirementFolderService _requirementFolderService;
        protected IJiraIssueFieldValidationService ValidationService { get { return _validationService; } }

        /// <summary>
        /// Produces the list of changed issues, each pairing the document issue with its server
        /// copy and the set of differing fields; SaveToJiraAsync works only on that list.
        /// </summary>
        private readonly IJiraIssueFieldComparisonService _comparisonService;
        
        /// <summary>
        /// Supplies, per project, the path information of every issue in the requirement tree
        /// together with the folder list; the results are cached in _requirementTreeDictionary.
        /// </summary>
        private readonly ILorrofenRequirementTreeService _requirementTreeService;
        /// <summary>
        /// Link ids already queued for deletion by DataIssueServer; an id found here is not deleted
        /// again. Nothing in this class clears the list, so it spans every export made by the same
        /// instance.
        /// </summary>
        private readonly List<string> ListIssueLinkID = new List<string>();
        /// <summary>
        /// Loads the project summary list the first time an export needs project names and keys.
        /// </summary>
        private readonly IJiraRestProjectService _jiraRestProjectService;
        /// <summary>
        /// Cache keyed by project key. Item1 maps issue keys to their RequirementPathIssueInfo
        /// (parent folder and child requirement paths), and Item2 is that project's folder list.
        /// StoreIssuesByProject empties it at the start of each export. AddToTreeDictionary loads a
        /// project once, and UpdateTreeDictionaryFromServer reloads one after its folders change.
        /// </summary>
        private Dictionary<string, Tuple<Dictionary<string, RequirementPathIssueInfo>, List<RequirementFolder>>> _requirementTreeDictionary;

        #region Constructors

        /// <summary>
        /// Server issues grouped by project key for the current export. StoreIssuesByProject
        /// creates it, so it is null until SaveToJiraAsync has run once, and ProcessIssue appends
        /// each newly created issue to it.
        /// </summary>
        private LocalIssueStorageService _serverIssuesByProject;
        /// <summary>
        /// Copies its collaborators out of the definitions object. The language helper and the
        /// validation, folder and tree services are null-checked, and each failure is reported
        /// under the name of the definitions parameter.
        /// </summary>
        public JiraRestProjectPosterService(
            ILog log,
            Configuration configuration,
            JiraRestIssueService issueService,
            IJiraRestIssueTypeService issueTypeService,
            JiraRestProjectPosterServiceDefinitions jiraRestProjectPosterServiceDefinitions,
            JiraRestProjectService jiraRestProjectService,
            IConfigurationHelper configurationHelper
        )
            : base(
                configuration, 
                jiraRestProjectPosterServiceDefinitions.LanguageHelper, 
                configurationHelper, 
                log
                )
        {
            // The log was already handed to the base constructor; this check runs after that call.
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            if (issueService == null)
            {
                throw new ArgumentNullException("issueService");
            }

            if (issueTypeService == null)
            {
                throw new ArgumentNullException("issueTypeService");
            }

            if (jiraRestProjectPosterServiceDefinitions.LanguageHelper == null)
            {
                throw new ArgumentNullException("jiraRestProjectPosterServiceDefinitions");
            }

            if (jiraRestProjectPosterServiceDefinitions.ValidationService == null)
            {
                throw new ArgumentNullException("jiraRestProjectPosterServiceDefinitions");
            }
            
            if (jiraRestProjectPosterServiceDefinitions.RequirementFolderService == null)
            {
                throw new ArgumentNullException("jiraRestProjectPosterServiceDefinitions");
            }

            if (jiraRestProjectPosterServiceDefinitions.RequirementTreeService == null)
            {
                throw new ArgumentNullException("jiraRestProjectPosterServiceDefinitions");
            }

            if (jiraRestProjectService == null)
            {
                throw new ArgumentNullException("jiraRestProjectService");
            }
            _issueService = issueService;
            _fieldDefinitions = jiraRestProjectPosterServiceDefinitions.FieldDefinitions;
            _validationService = jiraRestProjectPosterServiceDefinitions.ValidationService;
            _comparisonService = jiraRestProjectPosterServiceDefinitions.ComparisonService;
            _lang = jiraRestProjectPosterServiceDefinitions.LanguageHelper;
            _requirementFolderService = jiraRestProjectPosterServiceDefinitions.RequirementFolderService;
            _requirementTreeService = jiraRestProjectPosterServiceDefinitions.RequirementTreeService;

            _jiraRestProjectService = jiraRestProjectService;
        }
        #endregion

        #region Public Methods

        #region -- SaveToJiraAsync --
        /// <summary>
        ///     Save all given modified issues to Jira
        /// </summary>
        public Task<JiraIOResult<JiraProjectExportResult>> SaveToJiraAsync(
            JiraExportConfiguration toExportConfiguration,
            CancellationToken cancelToken,
            IProgressUpdater progressUpdater = null)
        {
            // The whole export runs on one thread-pool task and blocks inside it on each server
            // call through .Result. Cancellation is therefore checked only before work starts and
            // between issues.
            return Task<JiraIOResult<JiraProjectExportResult>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraProjectExportResult>();
                result.Data = new JiraProjectExportResult();

                // Cancelled before anything ran: the result comes back with an empty
                // JiraProjectExportResult and its status left unset.
                if (cancelToken.IsCancellationRequested)
                {
                    return result;
                }

                // When the selected fields include the requirement path, the server issues are
                // fetched with their requirement path data so the paths can be compared.
                bool includeRequirementPath = _fieldDefinitions.ContainsRequirementPath(toExportConfiguration.Fields);
                List<string> uniqueProjects = toExportConfiguration.Issues.GetUniqueProjectKeys();
                // Fetches every server issue of each project that appears in the document, not
                // only the changed ones. These feed both the comparison and the per-project cache.
                List<JiraIssue> issuesFromServer = _issueService.GetAllIssuesByProjectKeyAsync(uniqueProjects, progressUpdater, includeRequirementPath).Result;

                // Must run before the loop: ProcessIssue and the requirement path methods read
                // _serverIssuesByProject and _requirementTreeDictionary, which this call replaces.
                StoreIssuesByProject(includeRequirementPath, uniqueProjects, issuesFromServer);

                // Fallback project name taken from the first server issue; it is null when the
                // server returned no issues.
                object projectName = issuesFromServer.Select(val => val.GetValue("project.name")).FirstOrDefault();

                // Each comparison item holds NewIssue (the document row), IssueFromServer (null
                // when the key was not found) and FieldDifference (the fields whose values
                // differ).
                var issueFieldsDiffResults = _comparisonService.CompareIssues(toExportConfiguration.Issues, issuesFromServer, toExportConfiguration.Fields);

                // Nothing differs from the server, so nothing is sent and the run ends with
                // NoAction.
                if (issueFieldsDiffResults.Count == 0)
                {
                    result.Status = JiraIOStatus.NoAction;
                    result.Message = LanguageHelper.GetString("No_Issues_To_Upload");
                    return result;
                }
                
                // Field metadata and one client are fetched once and shared by every task of this
                // export.
                var fieldsGlobal = GetFieldsGlobal().Result;
                var client = CreateLib4JClient();
                var tasks = new List<Task<JiraIOResult<JiraIssue>>>();
                // Created issues are gathered in a concurrent queue because the continuation in
                // ProcessIssue enqueues into it.
                var tasksCreated = new ConcurrentQueue<JiraIOResult<JiraIssue>>();

                // One lock serialises both progress counters, because StepIncrementFn is invoked
                // from several tasks at once.
                var objLock = new object();
                int max = issueFieldsDiffResults.Count;
                int current = 0;
                // Progress step for updates and creations. With three changed issues, the second
                // call reports 2 of 3. Counting under the lock keeps two tasks from ever reporting
                // the same number.
                var step = new StepIncrementFn(() =>
                {
                    lock (objLock)
                    {
                        ++current;
                        progressUpdater?.UpdateProgress(current, max, string.Format(LanguageHelper.GetString("Saving_Issues_Formatted"), current, max), true, true);
                    }
                
                });

                foreach (JiraIssueFieldComparisonItem cr in issueFieldsDiffResults)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    JiraIssue entry = cr.NewIssue;
                    string key = entry.GetKey();
                    
                    // An issue without a key is new and is always processed. A keyed issue is
                    // processed unless GetIssueStatusIOResult finds its key repeated in the
                    // document; in that case a duplicate error has been recorded and the row is
                    // skipped.
                    if (string.IsNullOrEmpty(key) || !GetIssueStatusIOResult(toExportConfiguration, key, result, entry))
                    {
                        // Project summaries are loaded only once and cached on the issue service,
                        // so later issues and later exports reuse them.
                        if (_issueService.ProjectServiceResult == null)
                        {
                            _issueService.ProjectServiceResult = _jiraRestProjectService.GetProjectSummaryListAsync().Result;
                        }
                        // Bundles everything ProcessIssue and the requirement path methods need
                        // about this issue. TasksUpdateOrCreate is the shared tasks list, so tasks
                        // added through it are awaited below.
                        RequirementPathToExportConfigurationDefinitions requirementPathExportConfigDefinitions = new RequirementPathToExportConfigurationDefinitions(
                            toExportConfiguration,
                            key,
                            cr,
                            entry,
                            result,
                            tasks,
                            client);
                        // Project name for this issue: the summary whose key equals the issue's
                        // project.key, or else the fallback name from the first server issue.
                        object issueProjectName = _issueService.ProjectServiceResult.FirstOrDefault(p => p.key == Convert.ToString(entry.GetValue("project.key")))?.Name ?? projectName;
                        this.ProcessIssue(requirementPathExportConfigDefinitions, fieldsGlobal, step, issueProjectName, tasksCreated, progressUpdater, _issueService.ProjectServiceResult, toExportConfiguration.Fields);
                    }
                }

                // Waits for every queued task. New issues and path results were already waited on
                // inside ProcessIssue, so this mainly waits for field updates.
                Task.WaitAll(tasks.ToArray());
                // CreatedIssues is filled only from the queue, so it lists exactly the issues
                // created in this run.
                result.Data.CreatedIssues.AddRange(tasksCreated.Select(c => c));

                var maxIssueLinks = 0;
                int currentIssueLinks;

                // Counts changed issues whose differences include trace fields; that count is the
                // maximum shown by the link progress.
                maxIssueLinks = GetMaxIssueLinks(
                    toExportConfiguration,
                    issueFieldsDiffResults,
                    maxIssueLinks);


                currentIssueLinks = 0;
                // Second progress phase, for links, sharing the same lock. The flag passed to
                // UpdateProgress is false here, where the first phase passed true.
                var stepIssueLinks = new StepIncrementFn(() =>
                {
                    lock (objLock)
                    {
                        ++currentIssueLinks;
                        progressUpdater?.UpdateProgress(
                            currentIssueLinks,
                            maxIssueLinks,
                            string.Format(
                                LanguageHelper.GetString("Processing_Issue_Links_Formatted"),
                                currentIssueLinks,
                                maxIssueLinks),
                            false,
                            true);
                    }
                });

                var tasksIssueLinks = new List<Task<JiraIOResult<JiraIssue>>>();

                // Link changes run only after all issues exist. Links can therefore point at
                // issues created in this same run, whose new keys CreateIssueAsync wrote back.
                CheckAndAddIssueLinks(toExportConfiguration, issueFieldsDiffResults, client, tasksIssueLinks, fieldsGlobal, stepIssueLinks);

                Task.WaitAll(tasksIssueLinks.ToArray());

                // IOResults order before sorting: errors found during the loop (duplicates,
                // missing issues, validation), then each update or creation result, then link
                // results that failed or carry a message.
                foreach (var task in tasks)
                {
                    result.Data.IOResults.Add(task.Result);
                }

                TaskIssueLinksIoResults(tasksIssueLinks, result);

                // Sorting is by the key stored in each result's issue; created issues carry the
                // key written back after creation.
                result.Data.IOResults = result.Data.IOResults.OrderBy(
                    o => o.Data.GetValue("key")).ToList();
                
                // The run reports Completed even when individual results are errors, so callers
                // must inspect IOResults.
                result.Status = JiraIOStatus.Completed;
                result.Message = LanguageHelper.GetString("Export_Completed");

                return result;
            });
        }
        #endregion

        /// <summary>
        ///     Saves the changes of the document to Jira (see <see cref="SaveToJiraAsync"/>)
        /// </summary>
        public Task<JiraIOResult<JiraProjectExportResult>> SaveChangesFromTheDocumentToJira(
            JiraExportConfiguration toExportConfiguration,
            CancellationToken cancelToken,
            IProgressUpdater progressUpdater = null)
        {
            return SaveToJiraAsync(toExportConfiguration, cancelToken, progressUpdater);
        }

        /// <summary>
        ///     Creates the issues of the document that have no key yet and writes their new keys into them.
        ///     A sub-task whose parent is given by the row number of a new issue gets that issue's key.
        /// </summary>
        public Task<JiraIOResult<JiraProjectExportResult>> SaveNewIssuesToJiraAsync(
            JiraExportConfiguration toExportConfiguration,
            CancellationToken cancelToken,
            IProgressUpdater progressUpdater = null)
        {
            return Task<JiraIOResult<JiraProjectExportResult>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraProjectExportResult>();
                result.Data = new JiraProjectExportResult();
                // Only keyless rows are new. OrderBy puts rows whose parent.key is not a number
                // before rows whose parent.key is a row number, and keeps document order within
                // each group. A parent that is itself a new row is therefore created, and has its
                // key, before the sub-tasks that point at its row, unless its own parent.key is
                // also a row number.
                var newIssues = toExportConfiguration.Issues.Where(i => string.IsNullOrEmpty(i.GetKey()))
                    .OrderBy(i => IsNumber(i.GetValue("parent.key"))).ToList();
                // No keyless rows: nothing is created and the result is NoAction.
                if (newIssues.Count == 0)
                {
                    result.Status = JiraIOStatus.NoAction;
                    result.Message = LanguageHelper.GetString("No_Issues_To_Upload");
                    return result;
                }

                var fieldsGlobal = GetFieldsGlobal().Result;
                var client = CreateLib4JClient();
                // Project and issue type metadata are fetched once for the whole batch and reused
                // by every CreateIssueAsync call.
                var projectMetas = client.GetProjectsWithIssueTypesAsync().Result;
                int current = 0;
                // Issues are created one after another, so this counter needs no lock. ++current
                // is evaluated before the message is formatted, so the first call reports 1 of the
                // batch size.
                var step = new StepIncrementFn(() => progressUpdater?.UpdateProgress(++current, newIssues.Count,
                    string.Format(LanguageHelper.GetString("Saving_Issues_Formatted"), current, newIssues.Count), true, true));
                foreach (var issue in newIssues)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    int parentRow;
                    // A numeric parent.key is a spreadsheet row number. The parent is the document
                    // issue whose ExcelRowKey equals that number minus one, so parent.key "5"
                    // matches the row stored as "4". That row's key replaces the row number; the
                    // replacement is null when no such row exists or the row has no key.
                    if (int.TryParse(Convert.ToString(issue.GetValue("parent.key")), out parentRow))
                    {
                        var parent = toExportConfiguration.Issues.FirstOrDefault(i => Convert.ToString(i.GetValue(JiraIssue.ExcelRowKey)) == (parentRow - 1).ToString());
                        issue.SetValue("parent.key", parent?.GetKey());
                    }
                    // Creation is waited on before the next issue, so later sub-tasks see this
                    // issue's new key. A failed creation is still added, with Error status, and
                    // the loop goes on.
                    var created = CreateIssueAsync(client, fieldsGlobal, projectMetas, issue, toExportConfiguration.Fields, step).Result;
                    result.Data.CreatedIssues.Add(created);
                    result.Data.IOResults.Add(created);
                }

                result.Status = JiraIOStatus.Completed;
                result.Message = LanguageHelper.GetString("Export_Completed");
                return result;
            });
        }

        /// <summary>
        /// True only for text that parses as an int; null becomes an empty string and gives false.
        /// </summary>
        private static bool IsNumber(object value)
        {
            int number;
            return int.TryParse(Convert.ToString(value), out number);
        }

        #region -- ProcessIssue --
        /// <summary>
        /// Routes one changed issue. It posts a new comment when one was entered, then either
        /// updates an existing issue or creates a new one and applies its requirement path. Results
        /// go to the shared tasks list, the created queue, or the export result's IOResults.
        /// </summary>
        private void ProcessIssue(
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration,
            FieldsGlobal fieldsGlobal,
            StepIncrementFn stepFnIssueUpdateOrCreate,
            object projectName,
            ConcurrentQueue<JiraIOResult<JiraIssue>> listCreatedIssues,
            IProgressUpdater progressUpdater,
            List<JiraProjectSummary> projectServiceResult,
            List<string> selectedFields)
        {
            string comment;
            // The comment text is taken from the selected fields and the issue through the
            // ContainsNewComment extension.
            if (selectedFields.ContainsNewComment(pathToExportConfiguration, out comment))               
            {
                if (!string.IsNullOrEmpty(comment))
                {
                    // The comment is posted on its own task, which is neither waited on nor added
                    // to any list, so its outcome does not appear in the export result.
                    this.AddNewComment(pathToExportConfiguration, comment);
                }                   
            }
            
            // A non-blank key means the issue should already exist on the server.
            if (!string.IsNullOrWhiteSpace(pathToExportConfiguration.IssueKey))
            {
                // The comparison found no server copy for this key, so an error naming the issue
                // id is recorded and nothing is sent.
                if (pathToExportConfiguration.Entry.IssueFromServer == null)
                {
                    pathToExportConfiguration.Result.Data.IOResults.Add(IssueNotFound(pathToExportConfiguration.Issue));
                }

                else if (pathToExportConfiguration.Entry.IssueFromServer != null)
                {
                    this.ProcessExistingIssue(
                        pathToExportConfiguration,
                        fieldsGlobal,
                        stepFnIssueUpdateOrCreate,
                        projectName,
                        projectServiceResult,
                        progressUpdater);
                }
            }
            else
            {
                var taskScheduler = TaskScheduler.Default;

                // The request and response are logged only when debug logging is on. The create
                // metadata is fetched again for every new issue.
                if (WriteDebugLogs)
                {
                    WriteRequestToLog("GET", "rest/api/2/issue/createmeta/?expand=projects.issuetypes", null);
                }
                var projectsWithIssueTypes = pathToExportConfiguration.Client.GetProjectsWithIssueTypesAsync().Result;
                if (WriteDebugLogs)
                {
                    WriteResponseToLog("GET", "rest/api/2/issue/createmeta/?expand=projects.issuetypes", projectsWithIssueTypes);
                }

                // Creates the issue. On success CreateIssueAsync writes the new key and id back
                // into this issue object, and the next steps rely on that.
                var task = this.CreateIssueAsync(
                    pathToExportConfiguration.Client,
                    fieldsGlobal,
                    projectsWithIssueTypes,
                    pathToExportConfiguration.Issue,
                    pathToExportConfiguration.ToExportConfiguration.Fields,
                    stepFnIssueUpdateOrCreate);

                // The continuation, run on the default thread-pool scheduler, adds the creation
                // result to the created queue. Waiting on it ensures the queue holds the result
                // before SaveToJiraAsync reads the queue.
                task.ContinueWith(
                    t =>
                        {
                            listCreatedIssues.Enqueue(t.Result);
                            return t.Result;
                        },
                    taskScheduler).Wait();

                task.Wait();                    
               
                // The new issue joins the cached server issues of its project, so path lookups
                // made afterwards can find it by its new key. project.key must be present, since
                // ToString is called on it.
                _serverIssuesByProject.AddSingleIssueByProjectKey(pathToExportConfiguration.Issue.GetValue("project.key").ToString(),pathToExportConfiguration.Issue);

                // Added to the shared tasks list so the creation result also appears among the
                // IOResults.
                pathToExportConfiguration.TasksUpdateOrCreate.Add(task);

                // Runs only when the requirement path differs from the server copy and is among
                // the selected fields.
                if (pathToExportConfiguration.Entry.FieldDifference.ContainsRequirementPath(pathToExportConfiguration.ToExportConfiguration.Fields))
                {
                    if (pathToExportConfiguration.Issue["requirementPath"] != null)
                    {
                        // Maps project key to project name for the path comparison.
                        var projectDictionary = projectServiceResult.Select(x => new KeyValuePair<string, string>(x.key.ToString(), x.Name))
                            .ToDictionary(x => x.Key, x => x.Value);

                        // A new issue has no server path, so the server side is a one-element
                        // array holding an empty string. Every project named in the local path
                        // then counts as newly added.
                        var requirementPaths = this.GetChangedRequirementPath(
                            projectDictionary,
                            StringToArrayConverter(string.Empty),
                            StringToArrayConverter(pathToExportConfiguration.Issue["requirementPath"].ToString()),
                            pathToExportConfiguration);

                        // Stops when the comparison recorded an error for this issue, such as a
                        // duplicate or an unknown project name.
                        if (IsIssueTaskListHasError(pathToExportConfiguration))
                        {
                            return;
                        }

                        this.ProcessEachPathPart(
                            requirementPaths,
                            projectDictionary,
                            pathToExportConfiguration, 
                            projectName, 
                            projectServiceResult, 
                            progressUpdater);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the per-export caches and groups the fetched server issues by project. An issue
        /// joins a project when its key starts with the project key and a hyphen, so ABC-12 goes to
        /// ABC and not to AB.
        /// </summary>
        private void StoreIssuesByProject(bool includeRequirementPath, List<string> uniqueProjects, List<JiraIssue> issuesFromServer)
        {
            _requirementTreeDictionary = new Dictionary<string, Tuple<Dictionary<string, RequirementPathIssueInfo>, List<RequirementFolder>>>();
            _serverIssuesByProject = new LocalIssueStorageService(_issueService);
            foreach (var project in uniqueProjects)
            {
                _serverIssuesByProject.AssignIssueListToProjectKey(project, issuesFromServer.Where(x => x.GetKey().StartsWith(project + "-")).ToList());
            }
        }

        /// <summary>
        /// Returns true, and records a duplicate error, when the document holds this key more than
        /// once, compared ignoring case; each repeated row gets its own error entry. Returns false
        /// for a unique key.
        /// </summary>
        private bool GetIssueStatusIOResult(
            JiraExportConfiguration toExportConfiguration,
            string issueKey,
            JiraIOResult<JiraProjectExportResult> result,
            JiraIssue issue)
        {
            if (toExportConfiguration.Issues.Count(
                        x => issueKey != null && string.Compare(x.GetKey(), issueKey, StringComparison.InvariantCultureIgnoreCase) == 0) > 1)
            {
                result.Data.IOResults.Add(IssueIsDuplicate(issue));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles a changed requirement path on an existing issue. The local and server path texts
        /// are compared ignoring case. When they differ, the per-project changes are computed, one
        /// progress step is taken, and each affected project's tree is updated. Nothing happens
        /// when the path is not among the differing selected fields.
        /// </summary>
        private void CheckForReqPathChanges(
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration, 
            object projectName, 
            List<JiraProjectSummary> projectServiceResult, 
            IProgressUpdater progressUpdater, 
            StepIncrementFn stepFnIssueUpdateOrCreate)
        {
            if (pathToExportConfiguration.Entry.FieldDifference.ContainsRequirementPath(pathToExportConfiguration.ToExportConfiguration.Fields))
            {
                var fromLocalData = Convert.ToString(pathToExportConfiguration.Issue.GetValue("requirementPath"));
                var fromServerData = Convert.ToString(pathToExportConfiguration.Entry.IssueFromServer.GetValue("requirementPath"));

                if (!fromLocalData.Equals(fromServerData, StringComparison.OrdinalIgnoreCase))
                {
                    var projectDictionary = projectServiceResult
                        .Select(x => new KeyValuePair<string, string>(x.key.ToString(), x.Name))
                        .ToDictionary(x => x.Key, x => x.Value);

                    var requirementPath = this.GetChangedRequirementPath(
                        projectDictionary,
                        StringToArrayConverter(fromServerData),
                        StringToArrayConverter(fromLocalData),
                        pathToExportConfiguration);

                    // An error already recorded for this issue, for example by the path
                    // comparison, stops the path work before any folder is touched.
                    if (IsIssueTaskListHasError(pathToExportConfiguration))
                    {
                        return;
                    }

                    stepFnIssueUpdateOrCreate.Invoke();
                    
                    this.ProcessEachPathPart(
                        requirementPath,
                        projectDictionary,
                        pathToExportConfiguration, 
                        projectName, 
                        projectServiceResult, 
                        progressUpdater);
                }
            }
        }

        #region -- ProcessEachPathPart --
        /// <summary>
        /// Applies the path changes computed by GetChangedRequirementPath. Its keys are project
        /// names and its values are the new path lines; an empty value means the issue leaves that
        /// project's tree. The issue's requirementPath is overwritten with each path in turn before
        /// processing. At the first error the first task of the local list is recorded and
        /// processing stops; otherwise one success result is recorded.
        /// </summary>
        private void ProcessEachPathPart(
            Dictionary<string,string> requirementPaths, 
            Dictionary<string, string> projectDictionary, 
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration,
            object projectName, 
            List<JiraProjectSummary> projectServiceResult,
            IProgressUpdater progressUpdater)
        {
            bool taskListContainsError ;
            var tasks = new List<Task<JiraIOResult<JiraIssue>>>();

            // True when every key is empty, which includes an empty dictionary. The path is then
            // processed as it currently stands on the issue, within its own project.
            if (requirementPaths.Keys.All(x => x == string.Empty))
            {
                this.ProcessRequirementPathValue(pathToExportConfiguration.Issue, progressUpdater, Convert.ToString(projectName), pathToExportConfiguration.Issue.GetValue("project.key").ToString(), projectServiceResult, tasks);
                taskListContainsError = tasks.Any(x => x.Result.Status == JiraIOStatus.Error);
                if (taskListContainsError)
                {
                    pathToExportConfiguration.TasksUpdateOrCreate.Add(tasks[0]);
                    return;
                }
            }
            else
            {
                // Entries with an empty key are skipped. An entry whose value is an empty string
                // has the issue removed from that project's tree by ProcessRequirementPathValue.
                foreach (var path in requirementPaths.Where(x => x.Key != string.Empty))
                {
                    pathToExportConfiguration.Issue["requirementPath"] = path.Value;

                    // Project key found by matching the project name, ignoring case and
                    // surrounding spaces; null when no project has that name.
                    string projectKeyFromDictinary = projectDictionary.FirstOrDefault(x => x.Value.ToLower().Trim() == path.Key.ToLower().Trim()).Key;

                    this.ProcessRequirementPathValue(pathToExportConfiguration.Issue, progressUpdater, path.Key, projectKeyFromDictinary, projectServiceResult, tasks);

                    taskListContainsError = tasks.Any(x => x.Result.Status == JiraIOStatus.Error);
                    if (taskListContainsError)
                    {
                        pathToExportConfiguration.TasksUpdateOrCreate.Add(tasks[0]);
                        return;
                    }
                }
            }
            
            pathToExportConfiguration.TasksUpdateOrCreate.Add(RequirementPathUpdatedSuccesfully(pathToExportConfiguration.Issue));
        }
        #endregion

        #region -- Check Task List --
        /// <summary>
        /// True when the shared tasks list holds an Error result whose issue key contains the key
        /// of the issue being processed. Each task's Result is read, so this blocks until every
        /// listed task has finished.
        /// </summary>
        private bool IsIssueTaskListHasError(RequirementPathToExportConfigurationDefinitions pathToExportConfiguration)
        {
            return pathToExportConfiguration.TasksUpdateOrCreate.Any(x => x.Result.Status == JiraIOStatus.Error) 
                        && pathToExportConfiguration.TasksUpdateOrCreate.Any(x => x.Result.Status == JiraIOStatus.Error && x.Result.Data.GetKey().Contains(pathToExportConfiguration.Issue.GetKey()));
        }
        #endregion

        #region -- Requirement Path Validation --
        /// <summary>
        /// Reduces each local path line to its project name and maps each name to the matching
        /// project name from the dictionary, lower-cased. Fewer distinct names than lines means two
        /// lines name the same project. Example: lines Alpha/F1 and alpha/F2 both map to alpha, so
        /// the check returns true.
        /// </summary>
        private bool HasDuplicateProjectNameInLocal(Dictionary<string, string> projectDictionary, string[] fromLocal)
        {
            fromLocal = GetProjectPath(projectDictionary, fromLocal);

            var duplicateChecker = fromLocal.Select(data => projectDictionary.FirstOrDefault(x => x.Value.ToLower().Trim() == data.ToLower().Trim()).Value?.ToLower().Trim()).Distinct();

            return fromLocal.Length > duplicateChecker.Count();
        }

        /// <summary>
        /// True when at least one local line has a non-blank project part and some project part
        /// matches no project name in the dictionary, comparing lower-cased and trimmed text.
        /// Example: Beta/F1 with no project named Beta returns true, while an empty path returns
        /// false.
        /// </summary>
        private bool HasInvalidProjectNameInLocal(Dictionary<string, string> projectDictionary, string[] fromLocal)
        {
            fromLocal = GetProjectPath(projectDictionary, fromLocal);

            return fromLocal.Any(x => x.Trim() != string.Empty) &&
                        fromLocal.Select(data => projectDictionary.Select(x => x.Value.ToLower().Trim()).Contains(data.ToLower().Trim())).Contains(false);
        }

        /// <summary>
        /// Turns each path line into its project name. That is a project name containing a slash
        /// that the line starts with, lower-cased, or otherwise the first slash-separated segment.
        /// Lines with no segments are dropped. Example: /Alpha/F1/ABC-3 gives Alpha, and
        /// Team/One/F1 gives team/one when a project is named Team/One.
        /// </summary>
        private static string[] GetProjectPath(Dictionary<string, string> projectDictionary, string[] fromRequirementPath)
        {
            var pathFromData = new List<string>();
            string pathProjectName = null;
            string localData = null;

            foreach (var t in fromRequirementPath)
            {
                localData = t;
                var requirementPath = GetRequirementPathList(projectDictionary, t, ref localData, ref pathProjectName);

                if (pathProjectName != null)
                {
                    requirementPath.Insert(0, pathProjectName);
                }

                if (requirementPath.Any())
                {
                    pathFromData.Add(requirementPath[0]);
                }

                // Reset so a match found for one line does not carry over to the next.
                pathProjectName = null;
            }
            fromRequirementPath = pathFromData.ToArray();
            return fromRequirementPath;
        }

        /// <summary>
        /// Checks project names that contain a slash, since splitting on slashes would cut them
        /// apart. When the text starts with such a name, ignoring case, pathData becomes the rest
        /// of the text and pathProjectName the lower-cased name; otherwise pathData keeps the value
        /// the caller put in. Returns pathData split on slashes without empty parts: Team/One/F1
        /// gives [F1] with pathProjectName team/one.
        /// </summary>
        private static List<string> GetRequirementPathList(Dictionary<string, string> projectDictionary, string pathFromData, ref string pathData, ref string pathProjectName)
        {
            foreach (var data in projectDictionary)
            {
                if (data.Value.Contains('/') && pathFromData.ToLower().StartsWith(data.Value.ToLower()))
                {
                    pathData = pathFromData.Substring(data.Value.Length);
                    pathProjectName = data.Value.ToLower();
                    break;
                }
            }
            return pathData.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Compares server and local path lines and returns, per project name, the path the issue
        /// should now have there. An empty value means the issue leaves that project's tree, and a
        /// project whose line is unchanged is left out. Validation errors are recorded on the
        /// shared tasks list, and an empty dictionary is returned. Example: server Alpha/F1/ABC-1
        /// and local Alpha/F2/ABC-1 give Alpha mapped to Alpha/F2/ABC-1.
        /// </summary>
        private Dictionary<string, string> GetChangedRequirementPath(
            Dictionary<string, string> projectDictionary,
            string[] fromServer,
            string[] fromLocal,
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration)
        {
            var dataDictionary = new Dictionary<string, string>();
            if (HasDuplicateProjectNameInLocal(projectDictionary, fromLocal))
            {
                pathToExportConfiguration.TasksUpdateOrCreate.Add(
                    InvalidRequirementPath(
                        pathToExportConfiguration.Issue,
                        "Duplicate Project Name Found"));
                return dataDictionary;
            }
            
            if (HasInvalidProjectNameInLocal(projectDictionary, fromLocal))
            {
                pathToExportConfiguration.TasksUpdateOrCreate.Add(
                    InvalidRequirementPath(
                        pathToExportConfiguration.Issue));
                return dataDictionary;
            }

            var hasMatchedProject = false;
            var projectPath = GetProjectPath(projectDictionary, fromLocal);
            string projectName = string.Empty;
            foreach (var data in fromServer)
            {                
                projectName = GetProjectName(projectDictionary, data, projectName);
                // Every server project starts out as a removal and is changed below when a local
                // line names the same project.
                dataDictionary.Add(projectName, "");
                // When no project names were found in the local lines, the first segment of each
                // local line is compared directly.
                if (projectPath.Length == 0)
                {
                    hasMatchedProject = fromLocal.Select(x => x.Split('/')[0].ToLower().Trim()).Contains(projectName.ToLower().Trim());
                }
                else
                {
                    hasMatchedProject = projectPath.Select(x => x.ToLower().Trim()).Contains(projectName.ToLower().Trim());
                }

                if (hasMatchedProject)
                {
                    // The server line is compared, case-sensitively, with the first local line
                    // that starts with the project name. An identical line needs no change, so its
                    // entry is removed.
                    if (data != fromLocal.FirstOrDefault(x => x.ToLower().Trim().StartsWith(projectName.ToLower().Trim())))
                    {
                        dataDictionary[projectName] = fromLocal.FirstOrDefault(x => x.ToLower().Trim().StartsWith(projectName.ToLower().Trim()));
                    }
                    else
                    {
                        dataDictionary.Remove(projectName);
                    }
                }
                projectName = string.Empty;
            }

            // Projects that appear only in the local lines are looked for when there are at least
            // as many local lines as server lines.
            if (fromLocal.Length >= fromServer.Length)
            {
                CheckNewRequirementPath(dataDictionary, projectDictionary, fromServer, fromLocal, pathToExportConfiguration);
            }

            return dataDictionary;
        }
        
        /// <summary>
        /// Returns the project-name part of one path line, as GetProjectPath does for a single
        /// line. Returns the incoming projectName unchanged when the line has no segments. Example:
        /// Alpha/F1/ABC-1 gives Alpha, and an empty line returns the passed value.
        /// </summary>
        private static string GetProjectName(Dictionary<string, string> projectDictionary, string data, string projectName)
        {
            var pathFromData = new List<string>();
            string dataFromLocal = data;
            List<string> dataListPath = GetRequirementPathList(projectDictionary, data, ref dataFromLocal, ref projectName);
            if (!string.IsNullOrEmpty(projectName))
            {
                dataListPath.Insert(0, projectName);
            }
            if (dataListPath.Any())
            {
                pathFromData.Add(dataListPath[0]);
            }
            else
            {
                return projectName;
            }
            projectName = pathFromData[0];
            return projectName;
        }

        /// <summary>
        /// Adds local lines whose project does not appear among the server lines. projectKey holds
        /// the dictionary value, which is a project name. A project already present in
        /// dataDictionary records a duplicate-name error and ends the scan.
        /// </summary>
        private void CheckNewRequirementPath(
            Dictionary<string, string> dataDictionary,
            Dictionary<string, string> projectDictionary,
            string[] fromServer,
            string[] fromLocal,
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration)
        {
            var projectPath = GetProjectPath(projectDictionary, fromServer);
            foreach (var data in fromLocal)
            {
                string dataLocal = string.Empty;
                dataLocal = GetProjectName(projectDictionary, data, dataLocal);
                
                string projectKey = projectDictionary.FirstOrDefault(
                    x => x.Value.ToLower().Trim() == dataLocal.ToLower().Trim()).Value ?? string.Empty;
                
                // Without project names from the server lines, the first segment of each server
                // line is compared instead.
                var isProjectExist = projectPath.Length == 0 
                    ? fromServer.Select(x => x.Split('/')[0].ToLower().Trim()).Contains(projectKey.ToLower().Trim()) 
                    : projectPath.Select(x => x.ToLower().Trim()).Contains(projectKey.ToLower().Trim());

                if (!string.IsNullOrEmpty(projectKey) && !isProjectExist)
                {
                    if (!dataDictionary.ContainsKey(projectKey))
                    {
                        dataDictionary.Add(projectKey, data);
                    }
                    
                    else
                    {
                        pathToExportConfiguration.TasksUpdateOrCreate.Add(
                            InvalidRequirementPath(
                                pathToExportConfiguration.Issue,
                                string.Format("Cannot Update Duplicate ProjectName \"{0}\"", projectKey)));
                        return;
                    }
                }
            }
        }
        #endregion

        #region -- Converters --
        /// <summary>
        /// Splits a multi-line cell into path lines. It uses CRLF when the text contains both a
        /// carriage return and a line feed, and LF otherwise. Empty entries are kept, so an empty
        /// string gives one empty line, and A/x then CRLF then B/y gives A/x and B/y.
        /// </summary>
        private static string[] StringToArrayConverter(string data)
        {
            const string lineFeed = "\n";
            if (data.Contains("\n") && data.Contains("\r"))
            {
                string carriageReturnLineFeed = "\r\n";
                return data.Split(new[] { carriageReturnLineFeed }, StringSplitOptions.None).ToArray();

            }
            return data.Split(new[] { lineFeed }, StringSplitOptions.None).ToArray();
        }
        #endregion

        #region -- ProcessExistingIssue --
        /// <summary>
        /// Validates the changed fields first; when validation fails, nothing is sent. Otherwise a
        /// field update task is queued only if something besides traces and requirement path
        /// differs. Links are handled in the later link phase, and paths by CheckForReqPathChanges,
        /// which runs synchronously here.
        /// </summary>
        private void ProcessExistingIssue(
                    RequirementPathToExportConfigurationDefinitions pathToExportConfiguration,
                    FieldsGlobal fieldsGlobal,
                    StepIncrementFn stepFnIssueUpdateOrCreate,
                    object projectName,
                    List<JiraProjectSummary> projectServiceResult,
                    IProgressUpdater progressUpdater)
        {
            if (this.IsValueValid(pathToExportConfiguration.Entry, pathToExportConfiguration.Issue, pathToExportConfiguration.IssueKey, pathToExportConfiguration.Result))
            {
                if (pathToExportConfiguration.Entry.FieldDifference.ExcludeTracesAndRequirementPath().Count > 0)
                {
                    pathToExportConfiguration.TasksUpdateOrCreate.Add(
                        UpdateIssueAsync(
                            pathToExportConfiguration.Client,
                            fieldsGlobal,
                            pathToExportConfiguration.Issue,
                            pathToExportConfiguration.Entry.IssueFromServer,
                            pathToExportConfiguration.ToExportConfiguration.Fields,
                            stepFnIssueUpdateOrCreate));
                }
                this.CheckForReqPathChanges(pathToExportConfiguration, projectName, projectServiceResult, progressUpdater, stepFnIssueUpdateOrCreate);
            }
        }
        #endregion

        /// <summary>
        /// Posts a comment to the issue on a new task. Any exception is turned into a failure
        /// message. The status is never set, so the two outcomes differ only by message.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> AddNewComment(
            RequirementPathToExportConfigurationDefinitions pathToExportConfiguration, string comment)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraIssue>();

                try
                {
                    if (WriteDebugLogs)
                    {
                        WriteRequestToLog("POST", string.Format("rest/api/2/issue/{0}/comment", pathToExportConfiguration.IssueKey), CommentTransformer.Create(new CreateComment(comment)));
                    }
                    pathToExportConfiguration.Client.CreateAsync(new CreateComment(comment), pathToExportConfiguration.IssueKey).Wait();
                    result.Message = LanguageHelper.GetString("Comment_Successfully_Added");
                }

                catch (Exception)
                {
                    result.Message = LanguageHelper.GetString("Comment_Failded");
                }
                return result;
            });
        }
        
        #region -- Validation --
        /// <summary>
        /// Returns false when a changed field must block the update. Each differing field that
        /// really changed according to FieldNeedsValidation is checked. An editable field is
        /// validated against the issue's edit metadata, and a changed read-only field that is not
        /// included in requests records an error.
        /// </summary>
        private bool IsValueValid(JiraIssueFieldComparisonItem entry, JiraIssue issue, string issueKey, JiraIOResult<JiraProjectExportResult> result)
        {
            var validationSuccessful = true;
            bool? checkedFieldsValid = null;
            foreach (JiraIssueFieldDefinition fieldDefinition in entry.FieldDifference)
            {
                bool needsValidation = this.FieldNeedsValidation(issue, entry.IssueFromServer, fieldDefinition);

                if (fieldDefinition.FieldType != FieldType.ReadOnly && needsValidation)
                {
                    // Edit metadata is requested again for each field needing validation. The meta
                    // field is matched by display name first and by field id second, and it is
                    // null when neither matches.
                    var issueMeta = _issueService.GetEditIssueMeta(issueKey).Result;
                    MetaField metaField =
                        issueMeta.FirstOrDefault(field => field.Field.DisplayName == fieldDefinition.FieldName) ??
                        issueMeta.FirstOrDefault(field => field.Field.Id == fieldDefinition.FieldPath);
                    ValidationResult validationResult = ValidationService.ValidateFieldValue(issue, fieldDefinition.FieldName, metaField);

                    validationSuccessful = GetValidationStatus(validationResult, result, issue, validationSuccessful);

                    // Once an editable field has been checked, the running outcome decides the
                    // result. A read-only change sets false only when no editable field was
                    // checked before it, and a later editable check replaces that false with its
                    // own outcome.
                    checkedFieldsValid = validationSuccessful;
                }

                else if (fieldDefinition.FieldType == FieldType.ReadOnly && needsValidation)
                {
                    if (!fieldDefinition.IncludeInRequest)
                    {
                        result.Data.IOResults.Add(IssueReadOnlyWasChanged(issue, fieldDefinition));
                        checkedFieldsValid = checkedFieldsValid ?? false;
                    }
                }
            }

            // When no field was checked, checkedFieldsValid stays null and the result is true.
            validationSuccessful = checkedFieldsValid ?? validationSuccessful;
            return validationSuccessful;
        }
        #endregion

        /// <summary>
        /// Only link results that failed or carry a message are reported; a successful result
        /// without a message is left out.
        /// </summary>
        private static void TaskIssueLinksIoResults(List<Task<JiraIOResult<JiraIssue>>> tasksIssueLinks, JiraIOResult<JiraProjectExportResult> result)
        {
            foreach (var task in tasksIssueLinks)
            {
                if (task.Result.Status != JiraIOStatus.Completed ||
                    !string.IsNullOrWhiteSpace(task.Result.Message))
                {
                    result.Data.IOResults.Add(task.Result);
                }
            }
        }

        #region --- IsuueLink ---
        /// <summary>
        /// Runs only when trace fields are selected. Link types are fetched once, on reaching the
        /// first item whose differences include traces. Every comparison item is then passed to
        /// UpdateOrCreateIssueLinksAsync, whether or not its own traces differ, and issueLinkTypes
        /// is still null for items met before that first fetch.
        /// </summary>
        private void CheckAndAddIssueLinks(
            JiraExportConfiguration toExportConfiguration,
            List<JiraIssueFieldComparisonItem> issueFieldsDiffResults,
            Client client,
            List<Task<JiraIOResult<JiraIssue>>> tasksIssueLinks,
            FieldsGlobal fieldsGlobal,
            StepIncrementFn stepFnIssueLinks)
        {
            IEnumerable<IssueLinkType> issueLinkTypes = null;
            if (_fieldDefinitions.ContainsTraces(toExportConfiguration.Fields))
            {
                foreach (JiraIssueFieldComparisonItem it in issueFieldsDiffResults)
                {
                    JiraIssue k = it.NewIssue;
                    if (it.FieldDifference.ContainsTraces(toExportConfiguration.Fields) && issueLinkTypes == null)
                    {
                        if (WriteDebugLogs)
                        {
                            WriteRequestToLog("GET", "rest/api/2/issueLinkType", null);
                        }
                        issueLinkTypes = client.GetIssueLinkTypesAsync().Result;
                        if (WriteDebugLogs)
                        {
                            WriteResponseToLog("GET", "rest/api/2/issueLinkType", issueLinkTypes);
                        }
                    }
                    tasksIssueLinks.AddRange(UpdateOrCreateIssueLinksAsync(client, fieldsGlobal, issueLinkTypes, k, it.IssueFromServer, stepFnIssueLinks));
                }
            }
        }

        /// <summary>
        /// Counts items whose differences include trace fields, added to the starting value passed
        /// in.
        /// </summary>
        private static int GetMaxIssueLinks(
            JiraExportConfiguration toExportConfiguration,
            List<JiraIssueFieldComparisonItem> issueFieldsDiffResults,
            int maxIssueLinks)
        {
            foreach (var cr in issueFieldsDiffResults)
            {
                if (cr.FieldDifference.ContainsTraces(toExportConfiguration.Fields))
                {
                    ++maxIssueLinks;
                }
            }
            return maxIssueLinks;
        }
        #endregion

        /// <summary>
        /// Records a validation failure message for Error and FatalError results and passes the
        /// success flag through IsValidationSuccessful. Other statuses leave the flag as it is.
        /// </summary>
        private bool GetValidationStatus(
            ValidationResult validationResult, 
            JiraIOResult<JiraProjectExportResult> result, 
            JiraIssue issue, 
            bool validationSuccessful)
        {
            if (validationResult.Status == Validationstatus.FatalError || validationResult.Status == Validationstatus.Error)
            {
                result.Data.IOResults.Add(IssueValidationFailed(issue, validationResult));
                validationSuccessful = IsValidationSuccessful(validationResult, validationSuccessful);
            }
            return validationSuccessful;
        }

        /// <summary>
        /// Turns the flag false only for FatalError. An Error keeps the flag unchanged, so such a
        /// field is reported but does not stop the update.
        /// </summary>
        private static bool IsValidationSuccessful(ValidationResult validationResult, 
            bool validationSuccessful)
        {
            if (validationResult.Status == Validationstatus.FatalError)
            {
                validationSuccessful = false;
            }
            return validationSuccessful;
        }

        /// <summary>
        /// Decides whether a differing field really changed. For both issues it takes the first
        /// entry whose lower-cased key occurs inside the field path; a missing entry yields a pair
        /// with a null value. Sprint fields compare the server's formatted sprint value with the
        /// document text, dictionary values compare their first entry, and every other field goes
        /// through FieldValidationChecker.
        /// </summary>
        private bool FieldNeedsValidation(JiraIssue issue, JiraIssue issueFromServer, JiraIssueFieldDefinition fieldDefinition)
        {
            bool needsValidation;
            var valueFromServer = issueFromServer.FirstOrDefault(x =>  fieldDefinition.FieldPath.Contains(x.Key.ToLower()));
            var valueFromIssue = issue.FirstOrDefault(x => fieldDefinition.FieldPath.Contains(x.Key.ToLower()));

            if (fieldDefinition.DataFormatter is SprintFormatter)
            {
                if (valueFromServer.Value != null)
                {
                    var jc = ((FieldComplexValue)valueFromServer.Value).Values.FirstOrDefault(x => x.Field.Schema.Custom.Contains("com.pyxis.greenhopper.jira:gh-sprint"));
                    // When the server holds no sprint value, any non-null document value counts as
                    // a change.
                    if (string.IsNullOrEmpty(jc?.Value.ToString()))
                    {
                        needsValidation = valueFromIssue.Value != null;
                    }
                    else
                    {
                        // Otherwise the server sprint is formatted with the field's own formatter
                        // and compared as text; a null formatting result compares as an empty
                        // string.
                        needsValidation = (fieldDefinition.DataFormatter.ConvertToString(jc.Value) ?? "") !=
                                          (Convert.ToString(valueFromIssue.Value));
                    }
                }
                else
                {
                    needsValidation = valueFromIssue.Value != null;
                }
            }
            else if (valueFromIssue.Value is Dictionary<string, object>)
            {
                var value = ((Dictionary<string, object>)valueFromIssue.Value).First();

                needsValidation = this.FieldValidationChecker(valueFromServer, value);
            }

            else
            {
                needsValidation = this.FieldValidationChecker(valueFromServer, valueFromIssue);
            }
            
            return needsValidation;
        }

        #region - Requirement Tree -
        /// <summary>
        /// Returns every folder of the project as one flat list, depth first with each parent
        /// before its children. An empty project key returns an empty list without asking the
        /// server.
        /// </summary>
        private List<RequirementFolder> GetAllFoldersInRequirementPath(string projectKey)
        {
            var allFoldersInRequirementPath = new List<RequirementFolder>();

            if (string.IsNullOrEmpty(projectKey))
            {
                return allFoldersInRequirementPath;
            }

            var allFolders = _requirementFolderService.GetCreatedFolders(projectKey).Result;

            foreach (var folder in allFolders)
            {
                allFoldersInRequirementPath.Add(folder);
                if (folder.Children.Any())
                {
                    GetChildrenFolders(folder, allFoldersInRequirementPath);
                }
            }
            return allFoldersInRequirementPath;
        }

        /// <summary>
        /// Appends the children of a folder, and recursively their children, in depth-first order.
        /// </summary>
        private void GetChildrenFolders(RequirementFolder folder, List<RequirementFolder> list)
        {
            foreach (var childFolder in folder.Children)
            {
                list.Add(childFolder);
                if (childFolder.Children.Any())
                {
                    GetChildrenFolders(childFolder, list);
                }
            }
        }

        /// <summary>
        /// Returns true when the server and document values differ as text. A server value wrapped
        /// in FieldComplexValue or FieldValue is compared through its inner Value. Null on either
        /// side counts as an empty string, so null and empty text are equal.
        /// </summary>
        private bool FieldValidationChecker(KeyValuePair<string, object> fieldValueFromServer, KeyValuePair<string, object> fieldValueFromIssue)
        {
            var valueFromServer = fieldValueFromServer.Value as FieldComplexValue;
            var valueFromServerCasted = fieldValueFromServer.Value as FieldValue;
            
            if (valueFromServer != null)
            {
                return (((FieldComplexValue)fieldValueFromServer.Value).Value?.ToString() ?? "") !=
                                            (fieldValueFromIssue.Value?.ToString() ?? "");
            }

            if (valueFromServerCasted != null)
            {
                return (((FieldValue)fieldValueFromServer.Value).Value?.ToString() ?? "") !=
                                            (fieldValueFromIssue.Value?.ToString() ?? "");
            }

            return (fieldValueFromServer.Value?.ToString() ?? "") !=
                                       (fieldValueFromIssue.Value?.ToString() ?? "");
        }

        /// <summary>
        /// Builds the virtual root folder, with id and ParentId both -1. Given the folder list, the
        /// folders whose ParentId is -1 become its children, so it can serve as the top of the path
        /// walk. Called without a list, it has no children and serves as the root destination for
        /// moves.
        /// </summary>
        private RequirementFolder GetParentFolder(List<RequirementFolder> allFoldersInRequirementPath = null)
        {
            var folder = new RequirementFolder();
            folder.ParentId = -1;
            folder.id = -1;

            if (allFoldersInRequirementPath == null)
            {
                return folder;
            }

            foreach (var requirementFolder in allFoldersInRequirementPath)
            {
                if (requirementFolder.ParentId == folder.id)
                {
                    folder.Children.Add(requirementFolder);
                }
            }

            return folder;
        }

        /// <summary>
        /// Puts an issue whose path names only its project into the root folder. An issue already
        /// in the tree is first detached from any parent issue whose child list holds it, then
        /// moved from its current folder to the root. An issue not yet in the tree is added to the
        /// root. The caller sets the issue's requirementPath to a slash first, so MoveIssueAsync
        /// adds or moves rather than removes. Any failure yields an error result.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> MoveCurrentIssueToRootFolder(
            string projectKey,
            JiraIssue issue,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath)
        {
            Task<JiraIOResult<JiraIssue>> task;
            var currentIssueInfo =
                allIssueInRequirementPath.FirstOrDefault(x => x.Key == issue.GetKey()).Value;
            try
            {
                if (allIssueInRequirementPath.ContainsKey(issue.GetKey()))
                {
                    if (allIssueInRequirementPath.Any(x => x.Value.ChildPathList.Any(i => i.issueKey == issue.GetKey())))
                    {
                        string parentIssueKey =
                            allIssueInRequirementPath.FirstOrDefault(
                                x => x.Value.ChildPathList.Any(y => y.issueKey == issue.GetKey())).Key;
                        // The parent's project key is the part of its issue key before the first
                        // hyphen, and the parent issue is looked up among that project's cached
                        // issues.
                        var project = parentIssueKey.Split('-')[0];
                        var parentIssue = this._serverIssuesByProject.GetIssueListByProjectKey(project).FirstOrDefault(x => x.ContainsKey("key") && x.ContainsValue(parentIssueKey));

                        if (!string.IsNullOrEmpty(parentIssueKey))
                        {
                            ChildRequirementAsync(Client.Method.DELETE, projectKey, parentIssue, issue).Wait();
                        }
                    }
                    task = MoveIssueAsync(projectKey, currentIssueInfo?.parentFolder, this.GetParentFolder(null), issue);
                    task.Wait();
                }
                else
                {
                    task = MoveIssueAsync(projectKey, null, this.GetParentFolder(null), issue);
                    task.Wait();
                }
            }
            catch (Exception)
            {
                task = InvalidRequirementPath(issue, string.Format("An Error Occured while Moving Issue {0} to Root Folder", issue.GetKey()));
            }
            return task;
        }

        /// <summary>
        /// Finds the first issue that has a key entry and any field value, not only the key, whose
        /// lower-cased trimmed text equals the node.
        /// </summary>
        private JiraIssue GetIssue(string node, List<JiraIssue> projectKeyIssues)
        {
            var issue = projectKeyIssues.FirstOrDefault(
                        x => x.ContainsKey("key") && x.Select(y => y.Value?.ToString().ToLower().Trim()).Contains(node?.ToLower().Trim()));
            return issue;
        }

        /// <summary>
        /// Handles a path node whose parent node is an issue. It resolves the current issue, the
        /// wanted parent issue and the issue that is currently its parent, fetching from other
        /// projects when needed. It then stamps the current issue with this level's path and lets
        /// ParentNodeIssueChecker change the child relations. Node texts arrive lower-cased, which
        /// the key comparisons here rely on. Exceptions become an error result.
        /// </summary>
        private async Task<JiraIOResult<JiraIssue>> ProcessParentNodeIssue(
            Dictionary<string, string> nodeData,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            List<JiraIssue> projectKeyIssues,
            List<string> projectKeyList)
        {
            var parentNodeIssueInfo =
                allIssueInRequirementPath.FirstOrDefault(x => x.Key.ToLower().Trim() == nodeData["ParentNode"]).Value;
            var currentNodeIssueInfo =
                allIssueInRequirementPath.FirstOrDefault(x => x.Key.ToLower().Trim() == nodeData["CurrentNode"]).Value;
            var currentIssue = this.GetIssue(nodeData["CurrentNode"], projectKeyIssues);
            var parentIssue = this.GetIssue(nodeData["ParentNode"], projectKeyIssues);
            var task = RequirementPathUpdatedSuccesfully(currentIssue);
            
            var currentNodeParentIssueKeyFromData = allIssueInRequirementPath.FirstOrDefault(
                x => x.Value.ChildPathList.Any(y => y.issueKey.ToLower().Trim() == nodeData["CurrentNode"])).Key;
            var currentParentIssue = this.GetIssue(currentNodeParentIssueKeyFromData, projectKeyIssues);

            string parentIssueProjectKey = currentNodeParentIssueKeyFromData?.Split('-')[0];
            string parentNodeProjectKey = nodeData["ParentNode"].Split('-')[0];
            string currentNodeProjectKey = nodeData["CurrentNode"].Split('-')[0];
            bool containsKey = projectKeyList.Select(x => x.ToLower()).Contains(parentNodeProjectKey);
            // A current issue from another project is not in the cached list, so it is fetched by
            // a key query.
            if (currentIssue == null && currentNodeProjectKey != nodeData["ProjectKey"].ToLower().Trim())
            {
                currentIssue = this._issueService.GetJiraIssuesListAsync($"Key={nodeData["CurrentNode"].ToUpper().Trim()}", null, false, true).Result.FirstOrDefault();
            }
            // A parent issue in another listed project is read from that project's cache.
            if (parentIssue == null & containsKey && !string.Equals(parentNodeProjectKey, currentNodeProjectKey, StringComparison.CurrentCultureIgnoreCase))
            {
                parentIssue = this._serverIssuesByProject.GetSingleJiraIssueByIssueKey(parentNodeProjectKey, nodeData["ParentNode"].ToUpper().Trim());
            }

            // When the current parent lives in a different listed project, it is looked up there
            // instead.
            containsKey = projectKeyList.Select(x => x.ToLower()).Contains((parentIssueProjectKey)?.ToLower());
            
            if (containsKey)
            {
                if (parentIssueProjectKey?.ToLower() != currentNodeProjectKey.ToLower())
                {
                    currentParentIssue = string.IsNullOrEmpty(currentNodeParentIssueKeyFromData) ? null : this._serverIssuesByProject.GetSingleJiraIssueByIssueKey(parentIssueProjectKey, currentNodeParentIssueKeyFromData);
                }
            }

            // The path for this level is written on the issue before any move, since
            // MoveIssueAsync chooses between add, move and remove from this value.
            if (currentIssue != null)
                currentIssue["requirementPath"] = nodeData["RequirementPath"];
            try
            {
                var nodeIssue = new Dictionary<string, JiraIssue>();
                nodeIssue.Add("CurrentNode", currentIssue);
                nodeIssue.Add("ParentNode", parentIssue);
                nodeIssue.Add("CurrentParentNode", currentParentIssue);

                var nodeIssueInfo = new Dictionary<string, RequirementPathIssueInfo>();
                nodeIssueInfo.Add("CurrentNodeInfo", currentNodeIssueInfo);
                nodeIssueInfo.Add("ParentNodeInfo", parentNodeIssueInfo);

                task = this.ParentNodeIssueChecker(nodeData, nodeIssue, nodeIssueInfo, allIssueInRequirementPath, task);
                await task;
            }
            catch (Exception ex)
            {
                task = InvalidRequirementPath(currentIssue, ex.Message);
            }
            return await task;
        }

        /// <summary>
        /// Collects the direct children of the parent, meaning the child entries whose
        /// backslash-separated path ends with the parent's own key, and tells whether the current
        /// issue is one of them. Example: an entry whose path is Alpha\F1\ABC-1 counts as a direct
        /// child of ABC-1. A null current info gives false.
        /// </summary>
        private bool IsParentHasChildInfo(RequirementPathIssueInfo parentInfo, RequirementPathIssueInfo curreIssueInfo)
        {
            var checkParentHasCurrentIssue = new List<string>();
            foreach (var childIssueOfParentIssue in parentInfo.ChildPathList)
            {
                var pathOfChildIssue = childIssueOfParentIssue.path.Split('\\');
                var lastPathOfChildIssue = pathOfChildIssue[pathOfChildIssue.Length - 1];
                if (lastPathOfChildIssue.ToLower().Trim() == parentInfo.issueKey.ToLower().Trim())
                {
                    checkParentHasCurrentIssue.Add(childIssueOfParentIssue.issueKey.ToLower().Trim());
                }
            }
            return checkParentHasCurrentIssue.Contains(curreIssueInfo?.issueKey.ToLower().Trim());
        }
        
        /// <summary>
        /// Changes child relations only when the parent is in the tree and the current issue is not
        /// already its direct child. A current issue that is another issue's child is detached,
        /// when the old parent key is known, and posted under the new parent. An issue outside the
        /// tree is posted directly. An issue sitting in a folder has its path cleared, leaves that
        /// folder and is attached with its own children through AddChildRequirements. In every
        /// other case the incoming task is returned unchanged.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ParentNodeIssueChecker(
            Dictionary<string, string> nodeData,
            Dictionary<string, JiraIssue> nodeIssue,
            Dictionary<string, RequirementPathIssueInfo> nodeIssueInfo,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            Task<JiraIOResult<JiraIssue>> task)
        {
            if (nodeIssueInfo["ParentNodeInfo"] != null)
            {
                if (!this.IsParentHasChildInfo(nodeIssueInfo["ParentNodeInfo"], nodeIssueInfo["CurrentNodeInfo"]))
                {
                    if (allIssueInRequirementPath.Any(x => x.Value.ChildPathList.Any(i =>
                    {
                        return i.issueKey == nodeIssue["CurrentNode"]?.GetKey();
                    })))
                    {
                        if (!string.IsNullOrEmpty(nodeData["ParentIssueKey"]))
                            this.ChildRequirementAsync(Client.Method.DELETE, nodeData["ProjectKey"], nodeIssue["CurrentParentNode"], nodeIssue["CurrentNode"]).Wait();

                        task = this.ChildRequirementAsync(Client.Method.POST, nodeData["ProjectKey"], nodeIssue["ParentNode"], nodeIssue["CurrentNode"]);
                    }
                    else
                    {
                        if (nodeIssueInfo["CurrentNodeInfo"] == null)
                        {
                            task = this.ChildRequirementAsync(Client.Method.POST, nodeData["ProjectKey"], nodeIssue["ParentNode"], nodeIssue["CurrentNode"]);
                            return task;
                        }
                        if (nodeIssue["CurrentNode"] != null) nodeIssue["CurrentNode"]["requirementPath"] = "";
                        _requirementFolderService.RemoveIssueAsync(nodeData["ProjectKey"],
                            nodeIssueInfo["CurrentNodeInfo"].parentFolder, nodeIssue["CurrentNode"]?.GetKey()).Wait();
                       
                        task = this.AddChildRequirements(nodeData["ProjectKey"], nodeIssue["ParentNode"], nodeIssue["CurrentNode"],
                            nodeIssueInfo["CurrentNodeInfo"], task);
                    }
                }
            }
            return task;
        }

        /// <summary>
        /// Attaches currentIssue under parentIssue. Before that, it re-attaches each of the issue's
        /// direct children (those whose path ends with the current key) to it, recursively down the
        /// child tree. Each child is fetched by key query. An incoming error result is returned as
        /// it is, which stops the recursion on that branch.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> AddChildRequirements(
            string projectKey,
            JiraIssue parentIssue,
            JiraIssue currentIssue,
            RequirementPathIssueInfo currentIssueInfo, 
            Task<JiraIOResult<JiraIssue>> task)
        {
            if (task.Result.Status == JiraIOStatus.Error)
            {
                return task;
            }
            if (currentIssueInfo.ChildPathList.Any())
            {
                foreach (var childIssuePath in currentIssueInfo.ChildPathList)
                {
                    var pathOfChildIssue = childIssuePath.path.Split('\\');
                    var lastPathOfChildIssue = pathOfChildIssue[pathOfChildIssue.Length - 1];
                    if (lastPathOfChildIssue.ToLower().Trim() == currentIssue.GetKey().ToLower().Trim())
                    {
                        var currentIssueFromOutsideProject = currentIssue;
                        var childOfChildIssue = this._issueService.GetJiraIssuesListAsync($"Key={childIssuePath.issueKey.ToUpper().Trim()}", null, false, true).Result.FirstOrDefault();
                        
                        task = this.AddChildRequirements(projectKey, currentIssueFromOutsideProject,
                            childOfChildIssue, childIssuePath, task);
                        
                        task.Wait();
                    }
                }
            }
            return this.ChildRequirementAsync(Client.Method.POST, projectKey, parentIssue, currentIssue);
        }

        #region - Folder -
        /// <summary>
        /// Handles a path node whose parent node is a folder. It resolves the current issue, its
        /// tree info and its current parent issue, and finds the parent folder by name. It then
        /// stamps the issue with this level's path and lets ParentNodeFolderChecker do the moves.
        /// Exceptions become an error result.
        /// </summary>
        private async Task<JiraIOResult<JiraIssue>> ProcessParentNodeFolder(
            Dictionary<string, string> nodeData,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            List<JiraIssue> projectKeyIssues,
            List<RequirementFolder> allFoldersInRequirementPath,
            List<string> projectKeyList,
            RequirementFolder lastFolder)
        {
            var currentNodeIssueInfo = allIssueInRequirementPath.FirstOrDefault(x => x.Key?.ToLower().Trim() == nodeData["CurrentNode"]).Value;
            var currentIssue = this.GetIssue(nodeData["CurrentNode"], projectKeyIssues);
            var currentNodeParentIssueKeyFromData =
                allIssueInRequirementPath.FirstOrDefault(
                    x => x.Value.ChildPathList.Any(y => y.issueKey?.ToLower().Trim() == nodeData["CurrentNode"])).Key;
            var currentParentIssue = this.GetIssue(currentNodeParentIssueKeyFromData, projectKeyIssues);
            var parentFolder =
                allFoldersInRequirementPath.FirstOrDefault(x => x.name.ToLower().Trim() == nodeData["ParentNode"]);

            var task = RequirementPathUpdatedSuccesfully(currentIssue);

            string parentIssueProjectKey = currentNodeParentIssueKeyFromData?.ToLower().Trim().Split('-')[0];
            string currentNodeProjectKey = nodeData["CurrentNode"].Split('-')[0];
            var containKey = projectKeyList.Select(x => x.ToLower().Trim()).Contains(parentIssueProjectKey);
            if (currentIssue == null && currentNodeProjectKey != nodeData["ProjectKey"].ToLower().Trim())
            {
                currentIssue =
                _issueService.GetJiraIssuesListAsync($"Key={nodeData["CurrentNode"].ToUpper().Trim()}", null, false, true).Result.FirstOrDefault();
            }
            // The current parent issue lives in another listed project, so it is read from the
            // cache using the target project key.
            if (containKey && (parentIssueProjectKey != currentNodeProjectKey))
            {
                currentParentIssue = this._serverIssuesByProject.GetSingleJiraIssueByIssueKey(nodeData["ProjectKey"], currentNodeParentIssueKeyFromData?.ToUpper().Trim(), null, true, true);
            }
            
            if (currentIssue != null)
                currentIssue["requirementPath"] = nodeData["RequirementPath"];
            try
            {
                var nodeIssue = new Dictionary<string, JiraIssue>();
                nodeIssue.Add("CurrentNode", currentIssue);
                nodeIssue.Add("CurrentParentNode", currentParentIssue);

                var nodeIssueInfo = new Dictionary<string, RequirementPathIssueInfo>();
                nodeIssueInfo.Add("CurrentNodeInfo", currentNodeIssueInfo);

                var nodeFolder = new Dictionary<string, RequirementFolder>();
                nodeFolder.Add("DestinationFolder", lastFolder);
                nodeFolder.Add("ParentFolder", parentFolder);

                task = this.ParentNodeFolderChecker(nodeData, nodeIssue, nodeIssueInfo, allIssueInRequirementPath, nodeFolder, allFoldersInRequirementPath, task);
                await task;
            }
            catch (Exception ex)
            {

                task = InvalidRequirementPath(currentIssue, ex.Message);
            }
            return await task;
        }

        /// <summary>
        /// First detaches the current issue from its parent issue when it has one and the old
        /// parent key is known. Then an issue already in the tree is added to the destination
        /// folder when it has no folder, or moved there when it is not already in it. A node naming
        /// a folder of the project is moved under the parent folder, and anything else is added to
        /// the destination folder. Failures give an error result.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ParentNodeFolderChecker(
            Dictionary<string, string> nodeData,
            Dictionary<string, JiraIssue> nodeIssue,
            Dictionary<string, RequirementPathIssueInfo> nodeIssueInfo,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            Dictionary<string, RequirementFolder> nodeFolder,
            List<RequirementFolder> allFoldersInRequirementPath,
            Task<JiraIOResult<JiraIssue>> task)
        {
            try
            {
                if (allIssueInRequirementPath.Any(x => x.Value.ChildPathList.Any(i =>
                {
                    return i.issueKey == nodeIssue["CurrentNode"]?.GetKey();
                })) && !string.IsNullOrEmpty(nodeData["ParentIssueKey"]))
                {
                    // remove the current issue from the current project
                    this.ChildRequirementAsync(Client.Method.DELETE, nodeData["ProjectKey"], nodeIssue["CurrentParentNode"],
                        nodeIssue["CurrentNode"]).Wait();
                }

                if (allIssueInRequirementPath.Select(x => x.Key?.ToLower().Trim()).Contains(nodeData["CurrentNode"]))
                {
                    if (nodeIssueInfo["CurrentNodeInfo"].parentFolder == null)
                    {
                        task = this.MoveIssueAsync(nodeData["ProjectKey"], nodeIssueInfo["CurrentNodeInfo"].parentFolder,
                        nodeFolder["DestinationFolder"], nodeIssue["CurrentNode"]);
                    }
                    else if (nodeFolder["DestinationFolder"] != null)
                    {
                        if (!nodeFolder["DestinationFolder"].Issues.Select(x => x.IssueKey.ToLower().Trim()).Contains(nodeData["CurrentNode"]))
                        {

                            task = this.MoveIssueAsync(nodeData["ProjectKey"], nodeIssueInfo["CurrentNodeInfo"].parentFolder,
                            nodeFolder["DestinationFolder"], nodeIssue["CurrentNode"]);
                        }
                    }
                }

                // check current folder is in other project
                else if (allFoldersInRequirementPath.Select(x => x.name?.ToLower().Trim()).Contains(nodeData["CurrentNode"]))
                {
                    this._requirementFolderService.MoveFolderAsync(nodeData["ProjectKey"], nodeData["CurrentNode"],
                        nodeFolder["ParentFolder"]).Wait();
                }

                else
                {
                    task = this.MoveIssueAsync(nodeData["ProjectKey"], null, nodeFolder["DestinationFolder"], nodeIssue["CurrentNode"]);
                }

                task.Wait();
            }
            catch (Exception)
            {
                task = InvalidRequirementPath(nodeIssue["CurrentNode"], string.Format("Error Occured While Checking Parent Folder"));
            }
            return task;
        }
        #endregion
        #endregion

        #region -- Process Refactoring --
        /// <summary>
        /// Issues of another project come from the cache, with progress and the two flags passed
        /// on; issues of the current project come from the list given.
        /// </summary>
        private List<JiraIssue> GetIssues(bool matchedOtherProjectKey, string currentNodeProjectKey, List<JiraIssue> currentProjectKeyIssues, IProgressUpdater progressUpdater)
        {
            List<JiraIssue> projectKeyIssues;
            if (matchedOtherProjectKey)
            {
                projectKeyIssues = this._serverIssuesByProject.GetIssueListByProjectKey(currentNodeProjectKey, progressUpdater, true, true);
            }
            else
            {
                projectKeyIssues = currentProjectKeyIssues;
            }
            return projectKeyIssues;
        }

        /// <summary>
        /// Drops the last segment and rebuilds the slash-prefixed path, moving one level up: [F1,
        /// ABC-1] becomes [F1] and the builder holds /F1. An empty list leaves the builder
        /// unchanged.
        /// </summary>
        private void UpdateRequirementPath(
           List<string> requirementPathList,
           StringBuilder requirementPath)
        {
            if (requirementPathList.Any())
            {
                requirementPathList.RemoveAt(requirementPathList.Count - 1);
                requirementPath.Clear();
                requirementPath.Append("/");
                requirementPath.Append(string.Join("/", requirementPathList));
            }
        }

        #region -- ProcessAndCheckParentNodeType --
        /// <summary>
        /// Resolves everything about one path node and dispatches on its parent node. A parent that
        /// is an issue key of the looked-up project goes to CheckParentNodeTypeIssue. An empty
        /// parent (the node right under the project) goes to ProcessParentNodeInRoot. Any other
        /// parent is a folder name and goes to ProcessParentNodeNotInRoot. The branch's task is
        /// waited on through Result, and only an Error result is added to the task list.
        /// </summary>
        private void ProcessAndCheckParentNodeType(
            Dictionary<string, string> nodeData,
            List<JiraIssue> projectKeyIssues,
            ref Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            ref List<RequirementFolder> allFoldersInRequirementPath,
            RequirementFolder lastFolder,
            List<string> projectKeyList,
            List<Task<JiraIOResult<JiraIssue>>> taskList,
            string[] requirementPathArray = null)
        {
            var currentIssue = this.GetIssue(nodeData["CurrentNode"], projectKeyIssues);
            var parentIssueFromCurrentIssue = this.GetIssue(nodeData["ParentIssueKey"], projectKeyIssues);
            var parentIssue = this.GetIssue(nodeData["ParentNode"], projectKeyIssues);
            
            var currentIssueInfo =
                allIssueInRequirementPath.FirstOrDefault(x => x.Key?.ToLower().Trim() == nodeData["CurrentNode"]).Value;

            var parentFolder =
                allFoldersInRequirementPath.FirstOrDefault(x => x.name.ToLower().Trim() == nodeData["ParentNode"]);

            Task<JiraIOResult<JiraIssue>> task;
            string parentIssueProjectKey = nodeData["ParentIssueKey"]?.Split('-')[0];
            // The parent node counts as an issue of a listed project only when it contains a
            // hyphen and the part before the hyphen is a listed project key.
            var containKey = (nodeData["ParentNode"].Contains('-')) 
                ? projectKeyList.Select(x => x.ToLower().Trim()).Contains(nodeData["ParentNode"].Split('-')[0]) 
                : false;
            string parentNodeProjectKey = nodeData["ParentNode"].Split('-')[0];
            string currentNodeProjectKey = nodeData["CurrentNode"].Split('-')[0];

            List<JiraIssue> projectKeyIssues2 = projectKeyIssues;
            if (currentIssue == null && currentNodeProjectKey != nodeData["ProjectKey"].ToLower().Trim())
            {
                currentIssue =
                this._issueService.GetJiraIssuesListAsync($"Key={nodeData["CurrentNode"].ToUpper().Trim()}", null, false, true).Result.FirstOrDefault();
            }
            // A parent issue from another project is looked up among that project's cached issues,
            // and those issues also decide the dispatch below.
            if (containKey && (parentNodeProjectKey) != currentNodeProjectKey)
            {
                projectKeyIssues2 = _serverIssuesByProject.GetIssueListByProjectKey(parentNodeProjectKey,null,true,true);
                parentIssue = GetIssue(nodeData["ParentNode"], projectKeyIssues2);
                if (nodeData["ParentIssueKey"]?.ToLower() == parentNodeProjectKey.ToLower())
                {
                    parentIssueFromCurrentIssue =
                        this.GetIssue(nodeData["ParentIssueKey"], projectKeyIssues2);
                }
            }
            containKey =
                projectKeyList.Select(x => x.ToLower())
                    .Contains(parentIssueProjectKey?.ToLower());

            // When the current parent issue belongs to yet another project, that project's issues
            // are fetched from the server to find it.
            if (containKey)
            {
                if (parentIssueProjectKey?.ToLower() != currentNodeProjectKey.ToLower())
                {
                    if (parentNodeProjectKey.ToLower() != parentIssueProjectKey?.ToLower())
                    {
                        projectKeyIssues2 = _issueService.GetAllIssuesByProjectKeyAsync(new List<string>{parentIssueProjectKey},null,false,true).Result;
                        parentIssueFromCurrentIssue =
                            this.GetIssue(nodeData["ParentIssueKey"], projectKeyIssues2);
                    }
                }
            }

            var nodeIssue = new Dictionary<string, JiraIssue>();
            nodeIssue.Add("CurrentNode", currentIssue);
            nodeIssue.Add("ParentNode", parentIssue);
            nodeIssue.Add("CurrentParentNode", parentIssueFromCurrentIssue);

            var nodeIssueInfo = new Dictionary<string, RequirementPathIssueInfo>();
            nodeIssueInfo.Add("CurrentNodeInfo", currentIssueInfo);

            var nodeFolder = new Dictionary<string, RequirementFolder>();
            nodeFolder.Add("LastFolder", lastFolder);
            nodeFolder.Add("ParentFolder", parentFolder);
            
            if (projectKeyIssues2.Select(x => x.GetKey().ToLower().Trim()).Contains(nodeData["ParentNode"]))
            {
                task = this.CheckParentNodeTypeIssue(nodeData, nodeIssue, ref allIssueInRequirementPath, projectKeyIssues, projectKeyList);
            }

            else if (String.IsNullOrEmpty(nodeData["ParentNode"]))
            {
                task = this.ProcessParentNodeInRoot(nodeData, nodeIssue, nodeIssueInfo, ref allIssueInRequirementPath, allFoldersInRequirementPath, requirementPathArray);
            }

            else
            {
                task = this.ProcessParentNodeNotInRoot(nodeData, nodeFolder, projectKeyIssues, projectKeyList, allIssueInRequirementPath, ref allFoldersInRequirementPath);
            }

            if (task.Result.Status == JiraIOStatus.Error)
            {
                taskList.Add(task);
            }
        }
        #endregion

        #region - Parent Node Type -
        /// <summary>
        /// A parent issue that is not yet in the tree is first given the root path and added to the
        /// root folder. The tree info is then reloaded so the parent is known. The node is
        /// processed next, and the tree info is reloaded again; both reloads reach the caller
        /// through the ref parameter. A failure while placing the parent yields an error result.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> CheckParentNodeTypeIssue(Dictionary<string, string> nodeData, Dictionary<string, JiraIssue> nodeIssue,
            ref Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath, List<JiraIssue> projectKeyIssues, List<string> projectKeyList)
        {
            try
            {
                if (!allIssueInRequirementPath.Select(x => x.Key?.ToLower().Trim()).Contains(nodeData["ParentNode"]))
                {
                    if (nodeIssue["ParentNode"] != null) nodeIssue["ParentNode"]["requirementPath"] = "/";
                    this.MoveIssueAsync(nodeData["ProjectKey"], null, this.GetParentFolder(), nodeIssue["ParentNode"]).Wait();
                    allIssueInRequirementPath =
                        this._requirementTreeService.GetFolderPathsAsync(nodeData["ProjectKey"], nodeData["ProjectName"]).Result;
                }
            }
            catch
            {
                return InvalidRequirementPath(nodeIssue["CurrentNode"], string.Format("An Error Occured While Moving Issue {0} in the root folder.", nodeData["ParentNode"]));
            }

            var task = ProcessParentNodeIssue(nodeData, allIssueInRequirementPath, projectKeyIssues, projectKeyList);
            task.Wait();
            allIssueInRequirementPath =
                this._requirementTreeService.GetFolderPathsAsync(nodeData["ProjectKey"], nodeData["ProjectName"]).Result;
            return task;
        }
        #endregion

        #region - Parent Node Not In Root -
        /// <summary>
        /// Places a node whose parent is the project itself, in three steps that each turn a
        /// failure into their own error result. It detaches the issue from its current parent
        /// issue, moves it to the root when it sits in a folder, and moves it to the root when no
        /// folder carries the name of the last path element. A null current info makes the middle
        /// check true, so an issue outside the tree is added to the root.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ProcessParentNodeInRoot(
            Dictionary<string, string> nodeData,
            Dictionary<string, JiraIssue> nodeIssue,
            Dictionary<string, RequirementPathIssueInfo> nodeIssueInfo,
            ref Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath, 
            List<RequirementFolder> allFoldersInRequirementPath = null, 
            string[] requirementPathArray = null)
        {
            var task = RequirementPathUpdatedSuccesfully(nodeIssue["CurrentNode"]);

            try
            {
                if (allIssueInRequirementPath.Any(x => x.Value.ChildPathList.Any(i =>
                {
                    return i.issueKey == nodeIssue["CurrentNode"]?.GetKey();
                })) && !string.IsNullOrEmpty(nodeData["ParentIssueKey"]))
                {
                    // remove the current issue from the current project
                    this.ChildRequirementAsync(Client.Method.DELETE, nodeData["ProjectKey"],
                        nodeIssue["CurrentParentNode"], nodeIssue["CurrentNode"]).Wait();
                }
            }
            catch
            {
                task = InvalidRequirementPath(nodeIssue["CurrentNode"], string.Format("An Error Occured While Temporarily Deleting Child Issue {0}.", nodeIssue["CurrentNode"]));
                return task;
            }

            try
            {
                if (nodeIssueInfo["CurrentNodeInfo"]?.parentFolder.ParentId != -1)
                {
                    if (nodeIssueInfo["CurrentNodeInfo"]?.parentFolder.id != 0)
                    {
                        this.MoveIssueAsync(nodeData["ProjectKey"], nodeIssueInfo["CurrentNodeInfo"]?.parentFolder, this.GetParentFolder(), nodeIssue["CurrentNode"]).Wait();
                        allIssueInRequirementPath =
                            this._requirementTreeService.GetFolderPathsAsync(nodeData["ProjectKey"], nodeData["ProjectName"]).Result;
                    }
                }
            }
            catch
            {
                task = InvalidRequirementPath(nodeIssue["CurrentNode"], string.Format("An Error Occured While Moving Issue {0}.", nodeIssue["CurrentNode"]));
                return task;
            }

            try
            {
                var folder = new RequirementFolder();

                // Each pass overwrites folder, so only the lookup for the last path element
                // counts.
                foreach (var localPathArray in requirementPathArray)
                {
                    folder = allFoldersInRequirementPath.FirstOrDefault(x => x.name.ToLower().Trim() == localPathArray.ToLower().Trim());
                }

                if (folder == null)
                {
                    this.MoveIssueAsync(nodeData["ProjectKey"], nodeIssueInfo["CurrentNodeInfo"]?.parentFolder, this.GetParentFolder(), nodeIssue["CurrentNode"]).Wait();

                }
            }
            catch
            {
                task = InvalidRequirementPath(nodeIssue["CurrentNode"], string.Format("An Error Occured While Moving Issue {0} To Root Folder.", nodeIssue["CurrentNode"]));
                return task;
            }
            return task;
        }

        /// <summary>
        /// When the last folder reached by the path walk is the parent node, the node is processed
        /// there. Otherwise the folder named by the parent node is first moved under its parent
        /// folder, the folder list is reloaded, and the node is processed; the project's tree cache
        /// is reloaded afterwards.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ProcessParentNodeNotInRoot(
            Dictionary<string, string> nodeData,
            Dictionary<string, RequirementFolder> nodeFolder,
            List<JiraIssue> projectKeyIssues,
            List<string> projectKeyList,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath,
            ref List<RequirementFolder> allFoldersInRequirementPath)
        {
            Task<JiraIOResult<JiraIssue>> task;
            if (nodeFolder["LastFolder"].name?.ToLower().Trim() == nodeData["ParentNode"])
            {
                task = this.ProcessParentNodeFolder(nodeData, allIssueInRequirementPath, projectKeyIssues, allFoldersInRequirementPath, projectKeyList, nodeFolder["LastFolder"]);
            }
            // Move the folder inside another folder
            else
            {
                this._requirementFolderService.MoveFolderAsync(nodeData["ProjectKey"], nodeData["ParentNode"],
                            nodeFolder["ParentFolder"]).Wait();

                allFoldersInRequirementPath = this.GetAllFoldersInRequirementPath(nodeData["ProjectKey"]);
                task = ProcessParentNodeFolder(nodeData, allIssueInRequirementPath, projectKeyIssues, allFoldersInRequirementPath, projectKeyList,
                    nodeFolder["LastFolder"]);
                this.UpdateTreeDictionaryFromServer(nodeData["ProjectName"], nodeData["ProjectKey"]);
            }
            task.Wait();
            return task;
        }
        #endregion
        #endregion
        
        /// <summary>
        /// Takes an issue out of the requirement tree. An issue that is another issue's child loses
        /// that relation; otherwise its path is cleared and it is removed from its folder. Any
        /// failure, including an issue with no tree info, gives an error result.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> RemoveRequirementPath(
            string projectKey,
            JiraIssue issue,
            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPath)
        {
            var task = RequirementPathUpdatedSuccesfully(issue);
            try
            {
                var currentIssueInfo = allIssueInRequirementPath.FirstOrDefault(x => x.Key == issue.GetKey()).Value;
                var parentIssueKey = allIssueInRequirementPath.FirstOrDefault(
                    x => x.Value.ChildPathList.Any(y => y.issueKey == issue.GetKey())).Key;
                // childIssueAsJiraIssue holds the parent issue, fetched by key query; it is null
                // when the issue has no parent.
                var childIssueAsJiraIssue = string.IsNullOrEmpty(parentIssueKey) ? null : this._issueService.GetJiraIssuesListAsync($"Key={parentIssueKey.ToUpper().Trim()}", null, false, true).Result.FirstOrDefault();

                if (allIssueInRequirementPath.Any(x => x.Value.ChildPathList.Any(i =>
                {
                    return i.issueKey == issue.GetKey();
                })))
                {
                    if (!string.IsNullOrEmpty(parentIssueKey))
                        this.ChildRequirementAsync(Client.Method.DELETE, projectKey, childIssueAsJiraIssue, issue).Wait();
                }
                else
                {
                    issue["requirementPath"] = "";
                    this.MoveIssueAsync(projectKey, currentIssueInfo.parentFolder, null, issue).Wait();
                }
            }
            catch (Exception)
            {
                task =  InvalidRequirementPath(issue, $"Error Removing Requirement Path In Issue {issue}.");
            }
            finally
            {
                task.Wait();
            }
            task.Wait();
            return task;
        }

        #region -- Path Validation and Update --
        /// <summary>
        /// Validates one issue node of the path. An issue key used before the last element must not
        /// be the issue's own key. The node must also exist among the known issues; it is searched
        /// in the node's project when the issue belongs to a different project than the path.
        /// Either failure returns an error result; otherwise the result is a success.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ValidateIssuePath(
            Dictionary<string, string> nodeKey,
            string[] requirementPathArray,
            int node,
            JiraIssue issue,
            string currentNode,
            List<JiraIssue> currentProjectKeyIssues)
        {
            var task = RequirementPathUpdatedSuccesfully(issue);
            if (node != requirementPathArray.Length - 1)
            {
                if (issue?.GetKey().ToLower().Trim() == currentNode.ToLower())
                {
                    task = InvalidRequirementPath(issue,
                        $"Cannot Create Folder Named {currentNode} Due to Issue Name Duplication.");
                    return task;
                }
            }
            var foundIssueInProjectKey =
                currentProjectKeyIssues.FirstOrDefault(
                    x => x.ContainsKey("key") && x.Select(y => y.Value?.ToString().ToLower().Trim()).Contains(currentNode.ToLower()));
            
            if (nodeKey["ProjectKey"].ToLower() != nodeKey["CurrentIssueProjectKey"].ToLower())
            {
                foundIssueInProjectKey =
                    this._serverIssuesByProject.GetIssueListByProjectKey(nodeKey["CurrentNodeProjectKey"],null,true,true).FirstOrDefault(
                    x => x.ContainsKey("key") && x.Select(y => y.Value?.ToString().ToLower().Trim()).Contains(currentNode.ToLower()));
            }

            if (foundIssueInProjectKey == null)
            {
                task = InvalidRequirementPath(issue,
                string.Format("Issue {0} does not exist.", currentNode));
                return task;
            }
            return task;
        }
        
        /// <summary>
        /// Makes sure a folder named currentNode hangs under parentFolder and points lastFolder at
        /// it. A folder already found among the children is taken as it is, unless its ParentId
        /// differs and no child name contains the node; then it is moved there first. When no such
        /// child exists, the folder service is asked to move a folder of that name under the
        /// parent. The folder list and tree cache are then reloaded before lastFolder is looked up
        /// by parent id and name.
        /// </summary>
        private void ValidateFolderPath(
            Dictionary<string, string> nodeKey,
            ref RequirementFolder lastFolder,
            RequirementFolder currentFolder,
            RequirementFolder parentFolder,
            string currentNode,
            ref List<RequirementFolder> allFoldersInRequirementPath)
        {
            
            if (currentFolder != null)
            {
                if (currentFolder.ParentId != parentFolder.id)
                {
                    // folder is on other project
                    if (!parentFolder.Children.Select(x => x.name.ToLower().Trim()).Any(x => x.Contains(currentNode.ToLower())))
                    {
                        this._requirementFolderService.MoveFolderAsync(nodeKey["ProjectKey"], currentNode, parentFolder).Wait();
                        allFoldersInRequirementPath = this.GetAllFoldersInRequirementPath(nodeKey["ProjectKey"]);
                        lastFolder =
                            allFoldersInRequirementPath.FirstOrDefault(
                                x => x.ParentId == parentFolder.id && x.name.ToLower().Trim() == currentNode.ToLower());
                        return;
                    }
                }
                lastFolder = currentFolder;
                return;
            }
            if ((parentFolder?.Children.Select(x => x.name.ToLower().Trim())
               .Contains(currentNode.ToLower()) == false))
            {
                this._requirementFolderService.MoveFolderAsync(nodeKey["ProjectKey"], currentNode, parentFolder).Wait();
                allFoldersInRequirementPath = this.GetAllFoldersInRequirementPath(nodeKey["ProjectKey"]);
                this.UpdateTreeDictionaryFromServer(nodeKey["ProjectName"], nodeKey["ProjectKey"]);
            }
            lastFolder =
                        allFoldersInRequirementPath.FirstOrDefault(
                            x => x.ParentId == parentFolder?.id && x.name.ToLower().Trim() == currentNode.ToLower());
        }

        /// <summary>
        /// Walks the path from index 1, since index 0 is the project name. A node that looks like a
        /// key of a listed project is validated as an issue. Any other node is a folder: it is made
        /// to exist under the previous folder and counted. A folder after an issue is an error, and
        /// the walk stops at the first error. Example: [Alpha, F1, F2, ABC-1] handles F1 and F2 as
        /// folders, leaving folderPathCount 2 and lastFolder at F2, then validates ABC-1.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> CheckAndCreatePathValidity(
            Dictionary<string, string> nodeKey,
            ref RequirementFolder lastFolder,
            ref int folderPathCount,
            string[] requirementPathArray,
            List<string> projectKeyList,
            ref List<RequirementFolder> allFoldersInRequirementPath,
            List<JiraIssue> currentProjectKeyIssues)
        {
            // Starts with the last element, normally the issue's own key, to find the issue being
            // placed.
            string currentNode = requirementPathArray[requirementPathArray.Length - 1].Trim();
            var currentIssue = this.GetIssue(currentNode, currentProjectKeyIssues);
            var task = RequirementPathUpdatedSuccesfully(currentIssue);
            nodeKey.Add("CurrentNodeProjectKey", "");
            int folderCount = folderPathCount;
            bool matchedIssue = false;
            
            for (int node = 1; node < requirementPathArray.Length; node++)
            {
                var parentNode = node > 1 ? requirementPathArray[node - 1].ToLower().Trim() : string.Empty;
                  currentNode = requirementPathArray[node].Trim();
                string currentNodeProjectKey = currentNode.Split('-')[0];
                bool containsKey = currentNode.Contains('-')
                    ? projectKeyList.Select(x => x.ToLower().Trim()).Contains(currentNodeProjectKey.ToLower())
                    : false;
                nodeKey["CurrentNodeProjectKey"] = currentNodeProjectKey;
                nodeKey["ProjectName"] = requirementPathArray[0];
                var currentFolder = lastFolder?.Children
                    .FirstOrDefault(x => x.name.ToLower().Trim() == currentNode.ToLower());
                var parentFolder = lastFolder;

                if (containsKey)
                {
                    task = ValidateIssuePath(nodeKey, requirementPathArray, node, currentIssue, currentNode,currentProjectKeyIssues);
                    matchedIssue = true;
                }
                else
                {
                    if (matchedIssue)
                    {
                        task = InvalidRequirementPath(currentIssue,
                            string.Format("Cannot Create Folder {0} Inside Issue {1}.", currentNode, parentNode));
                        break;
                    }

                    // Only a folder service failure wrapped twice, with
                    // FailedWithErrorMessagesException inside, becomes an error result; other
                    // exceptions propagate.
                    try
                    {
                        ValidateFolderPath(nodeKey, ref lastFolder, currentFolder, parentFolder, currentNode,
                            ref allFoldersInRequirementPath);
                    }
                    catch (AggregateException ae) when (ae.InnerException?.InnerException is FailedWithErrorMessagesException)
                    {
                        return InvalidRequirementPath(currentIssue, ae.InnerException.InnerException?.Message);
                    }
                    folderCount = folderCount + 1;
                }

                if (task.Result.Status == JiraIOStatus.Error)
                {
                    break;
                }
            }
            folderPathCount = folderCount;
            task.Wait();
            return task;
        }

        /// <summary>
        /// Returns the elements between the project name and the last element: [Alpha, F1, ABC-1,
        /// ABC-3] gives [F1, ABC-1].
        /// </summary>
        private List<string> GetRequirementPath(string[] requirementPathArray)
        {
            var requirementPathList = new List<string>();
            for (int node = 1; node < requirementPathArray.Length - 1; node++)
            {
                requirementPathList.Add(requirementPathArray[node]);
            }

            return requirementPathList;
        }

        /// <summary>
        /// Returns the issues to search for a node whose prefix is a listed project key, taken from
        /// the cache when it is another project. A folder node or an unknown prefix gives an empty
        /// list.
        /// </summary>
        private List<JiraIssue> GetProjectKeyIssues(
            string currentNodeProjectKey,
            string currentIssueProjectKey,
            List<string> projectKeyList,
            List<JiraIssue> currentProjectKeyIssues,
            IProgressUpdater progressUpdater)
        {
            var projectKeyIssues = new List<JiraIssue>();
            
            if (projectKeyList.Select(x => x.ToLower()).Contains(currentNodeProjectKey))
            {
                bool matchedOtherProjectKey = currentNodeProjectKey != currentIssueProjectKey.ToLower().Trim();
                projectKeyIssues = this.GetIssues(matchedOtherProjectKey, currentNodeProjectKey, currentProjectKeyIssues, progressUpdater);
            }
            return projectKeyIssues;
        }

        /// <summary>
        /// The first node after the project name has no parent node and gets an empty string; the
        /// others get the previous element, lower-cased.
        /// </summary>
        private string GetParentNode(int node, string[] requirementPathArray)
        {
            if (node > 1)
            {
                return requirementPathArray[node - 1].ToLower().Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// True when the path is not empty and its first element does not resolve to projectName. A
        /// first element that matches no project resolves to an empty string, so it also gives
        /// true.
        /// </summary>
        private bool IsMatchedAnotherProjectName(
            string[] requirementPathArray,
            string projectName,
            bool requirementPathEmpty,
            List<JiraProjectSummary> projectServiceResult)
        {
            return !requirementPathEmpty && (projectServiceResult.FirstOrDefault(
                    x => x.Name.ToLower().Trim() == requirementPathArray[0].ToLower().Trim())?.Name ?? "") != projectName;
        }

        /// <summary>
        /// Turns backslashes into slashes: Alpha\F1/ABC-1 becomes Alpha/F1/ABC-1.
        /// </summary>
        private string GetUpdatedRequirementPath(string currentRequirementPath)
        {
            if (!currentRequirementPath.Contains("\\"))
            {
                return currentRequirementPath;
            }
            return currentRequirementPath.Replace("\\", "/");
        }

        /// <summary>
        /// Places one issue in the requirement tree according to its requirementPath. The path plus
        /// the issue key becomes an array whose first element is the project name. An empty path
        /// removes the issue from the tree, and a path naming only the project puts it in the root
        /// folder. Otherwise the folders are validated or created, and each issue node is linked to
        /// its parent, working from the end of the path backwards. Results that matter go to
        /// taskList.
        /// </summary>
        private void ProcessRequirementPathValue(JiraIssue issue, 
            IProgressUpdater progressUpdater,
            string projectName,
            string currentProjectKey,
            List<JiraProjectSummary> projectServiceResult,
            List<Task<JiraIOResult<JiraIssue>>> taskList)
        {

            // Example: requirementPath Alpha/F1/ABC-1 on issue ABC-3 gives the array [Alpha, F1,
            // ABC-1, ABC-3].
            string currentRequirementPath = $"{Convert.ToString(issue["requirementPath"])}/{issue.GetKey()}";
            string updatedRequirementPath = this.GetUpdatedRequirementPath(currentRequirementPath);

            string projectFromDictionaryKey = null;

            // A project whose name contains a slash is matched as a prefix so that it stays one
            // element.
            foreach (var key in projectServiceResult)
            {
                if (key.Name.Contains('/'))
                {
                    if (updatedRequirementPath.ToLower().StartsWith(key.Name.ToLower()))
                    {
                        updatedRequirementPath = updatedRequirementPath.Substring(key.Name.Length);
                        projectFromDictionaryKey = key.Name.ToLower();
                        break;
                    }
                }
            }

            List<string> pathFromData = updatedRequirementPath.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (projectFromDictionaryKey != null)
            {
                pathFromData.Insert(0, projectFromDictionaryKey);
            }

            string[] requirementPathArray = pathFromData.ToArray();

            List<string> projectKeyList = projectServiceResult.Select(x => x.key).ToList();

            // Loads the tree of the issue's own project into the cache before it is read by key
            // below.
            this.AddToTreeDictionary(projectName, currentProjectKey);
            var allIssueInRequirementPath =  this._requirementTreeDictionary[currentProjectKey].Item1;
            var allFoldersInRequirementPath = this._requirementTreeDictionary[currentProjectKey].Item2;
            
            // Project key and name of the project named first in the path; both are empty when no
            // project has that name.
            string projectKeyFromRequirementPath = projectServiceResult.FirstOrDefault(x => x.Name.ToLower().Trim() == requirementPathArray[0].ToLower().Trim())?.key ??
                                                   string.Empty;

            string projectNameFromRequirementPath =
                projectServiceResult.FirstOrDefault(x => x.Name.ToLower().Trim() == requirementPathArray[0].ToLower().Trim())
                    ?.Name ?? "";

            Dictionary<string, RequirementPathIssueInfo> allIssueInRequirementPathFromData = null;
            var projectKeyIssueList = _serverIssuesByProject.GetListOfAllIssues();
            bool requirementPathEmpty = string.IsNullOrEmpty(Convert.ToString(issue["requirementPath"]));

            var matchedOtherProjectName = 
                this.IsMatchedAnotherProjectName(requirementPathArray, projectName, requirementPathEmpty, projectServiceResult);

            var projectKeyFromData = currentProjectKey;

            // A known project named in the path gets its tree loaded and becomes the target
            // project.
            if (projectNameFromRequirementPath != string.Empty)
            {
                this.AddToTreeDictionary(projectNameFromRequirementPath, projectKeyFromRequirementPath);
                allIssueInRequirementPathFromData = this._requirementTreeDictionary[projectKeyFromRequirementPath].Item1;
                projectKeyFromData = projectKeyFromRequirementPath;
            }
            
            // With no known project in the path, this asks for the folders of an empty key and so
            // gets an empty list.
            List<RequirementFolder> allFoldersInRequirementPathFromData = projectNameFromRequirementPath != string.Empty 
                ? this._requirementTreeDictionary[projectKeyFromData].Item2 
                : this.GetAllFoldersInRequirementPath(projectKeyFromRequirementPath);

            // The path points at a project other than the issue's own, so that project's tree data
            // replaces the issue's project tree for the rest of the work.
            if (matchedOtherProjectName)
            {
                projectKeyFromData = projectKeyFromRequirementPath;
                allFoldersInRequirementPath = allFoldersInRequirementPathFromData;
                allIssueInRequirementPath = allIssueInRequirementPathFromData;
            }

            // An empty path means the issue leaves the tree of the target project.
            if (requirementPathEmpty)
            {
                taskList.Add(RemoveRequirementPath(projectKeyFromData, issue, allIssueInRequirementPath));
                return;
            }

            StringBuilder requirementPath = new StringBuilder();
            requirementPath.Append("/");
            var fromData = Convert.ToString(issue["requirementPath"]);
            // The stored path is split the same way, keeping a slash-containing project name
            // whole.
            var requirementPathIssue = (projectFromDictionaryKey != null)
                ? GetRequirementList(fromData, projectFromDictionaryKey).ToArray()
                : fromData.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries).ToList().ToArray();
            // The path holds only the project name, such as Alpha, so the issue goes to the root
            // folder with path /.
            if (string.Compare(string.Join("", requirementPathIssue).Trim(), projectNameFromRequirementPath.Trim(),
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                issue["requirementPath"] = requirementPath.ToString();
                taskList.Add(this.MoveCurrentIssueToRootFolder(projectKeyFromData, issue, allIssueInRequirementPath));
                return;
            }

            // The walk starts at the virtual root, whose children are the top-level folders.
            var folder = this.GetParentFolder(allFoldersInRequirementPath);
            int folderPathCount = 0;

            var nodeKey = new Dictionary<string, string>();
            nodeKey.Add("CurrentIssueProjectKey", currentProjectKey);
            nodeKey.Add("ProjectKey", projectKeyFromData);
            
            var task = this.CheckAndCreatePathValidity(
                nodeKey,
                ref folder, 
                ref folderPathCount,
                requirementPathArray,
                projectKeyList,
                ref allFoldersInRequirementPath,
                projectKeyIssueList
            );

            if (task.Result.Status == JiraIOStatus.Error)
            {
                taskList.Add(task);
                return;
            }

            var requirementPathList = this.GetRequirementPath(requirementPathArray);
            requirementPath.Clear();
            requirementPath.Append("/");
            requirementPath.Append(string.Join("/", requirementPathList));

            // Walks back from the last element to the one right after the last folder, one node at
            // a time. For [Alpha, F1, ABC-1, ABC-3] with one folder: i = 3 places ABC-3 under
            // ABC-1 with path /F1/ABC-1, i = 2 places ABC-1 under folder F1 with path /F1, and i =
            // 1 stops.
            for (int i = requirementPathArray.Length - 1; i > 0; i--)
            {
                if (i <= folderPathCount)
                {
                    break;
                }
                string parentNode = this.GetParentNode(i, requirementPathArray);
                string currentNode = requirementPathArray[i].ToLower().Trim();
                var currentNodeProjectKey = currentNode.Split('-')[0];
                var projectKeyIssues = this.GetProjectKeyIssues(currentNodeProjectKey, currentProjectKey,
                    projectKeyList, projectKeyIssueList, progressUpdater);

                // Key of the issue whose child list currently holds this node, or null.
                var parentNodeIssue = allIssueInRequirementPath != null
                    ? allIssueInRequirementPath.FirstOrDefault(
                                x => x.Value.ChildPathList.Any(y => y.issueKey.ToLower().Trim() == currentNode)).Key
                    : null;
                
                var nodeData = new Dictionary<string, string>();
                nodeData.Add("ProjectKey", projectKeyFromData);
                nodeData.Add("ParentNode", parentNode);
                nodeData.Add("CurrentNode", currentNode);
                nodeData.Add("ProjectName", projectNameFromRequirementPath);
                nodeData.Add("ParentIssueKey", parentNodeIssue);
                // The current and parent node texts here are lower-cased, which the handlers'
                // comparisons expect.
                nodeData.Add("RequirementPath", requirementPath.ToString());

                this.ProcessAndCheckParentNodeType(nodeData, projectKeyIssues, ref allIssueInRequirementPath,
                    ref allFoldersInRequirementPath, folder, projectKeyList, taskList, requirementPathArray);
                // Stops at the first error so that no further nodes are moved.
                if (taskList.Any(x => x.Result.Status == JiraIOStatus.Error))
                {
                    return;
                }
                this.UpdateRequirementPath(requirementPathList, requirementPath);
            }

            this.CheckAndUpadteTaskList(taskList, issue);
        }

        /// <summary>
        /// Splits a stored path that starts with a slash-containing project name. It cuts that name
        /// off by its length and puts the name first: Team/One/F1 with team/one gives [team/one,
        /// F1].
        /// </summary>
        private static List<string> GetRequirementList(string requirementPathIssue, string pathProjectName)
        {
            requirementPathIssue = requirementPathIssue.Substring(pathProjectName.Length);
            List<string> requirementList = requirementPathIssue.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .ToList();
            requirementList.Insert(0, pathProjectName);
            return requirementList;
        }

        /// <summary>
        /// Loads a project's tree only once per export; later calls for the same key reuse the
        /// cached tuple.
        /// </summary>
        private void AddToTreeDictionary(string projectName, string currentProjectKey)
        {
            if (!this._requirementTreeDictionary.ContainsKey(currentProjectKey))
            {
                this._requirementTreeDictionary.Add(
                    currentProjectKey, 
                    this._requirementTreeService.GetFoldersAndIssuesPathsAsync(currentProjectKey, projectName).Result);
            }
        }

        /// <summary>
        /// Replaces the cached tuple with a fresh one from the server. Callers still holding Item1
        /// or Item2 of the old tuple keep the old objects.
        /// </summary>
        private void UpdateTreeDictionaryFromServer(string projectName, string currentProjectKey)
        {
            if (this._requirementTreeDictionary.ContainsKey(currentProjectKey))
            {
                this._requirementTreeDictionary.Remove(currentProjectKey);
            }
            this._requirementTreeDictionary.Add(
                currentProjectKey,
                this._requirementTreeService.GetFoldersAndIssuesPathsAsync(currentProjectKey, projectName).Result);
        }

        /// <summary>
        /// Adds a success result only when the list holds exactly one task and that task is not an
        /// error.
        /// </summary>
        private void CheckAndUpadteTaskList(List<Task<JiraIOResult<JiraIssue>>> taskList, JiraIssue issue)
        {
            if (taskList.Count == 1)
            {
                if (taskList.All(x => x.Result.Status != JiraIOStatus.Error))
                {
                    taskList.Add(RequirementPathUpdatedSuccesfully(issue));
                }
            }
        }
        #endregion

        #region -- Jira Send Data Formatter --
        /// <summary>
        /// Lists field paths written as object fields, whose id is the part before the dot.
        /// priority.name is included only for existing issues; for new issues the priority is set
        /// separately by CheckAndAddJiraIssue. Example: assignee.name returns true.
        /// </summary>
        private bool CheckComplexFieldPath(string fieldPath, bool newIssue = false)
        {
            var complexFieldPath = new List<string>();
            if (!newIssue)
            {
                complexFieldPath.Add("priority.name");
            }
            complexFieldPath.Add("assignee.name");
            complexFieldPath.Add("resolution.name");
            complexFieldPath.Add("reporter.name");
            return complexFieldPath.Contains(fieldPath);
        }

        /// <summary>
        /// Cascading select values arrive as text with the parent option on the first line and the
        /// child option on the second. Hardware, newline, Laptop sends value Hardware with child
        /// value Laptop. Lines after the second are ignored.
        /// </summary>
        private void FormatCascadingSelectValue(CreateIssue jiraIssue, Field field, object val)
        {
            var valFormatted = Convert.ToString(val);
            var fieldValue = field.CreateValueBuilder();

            var cur = valFormatted.Split('\n').ToList();
            if (cur.Count == 1)
            {
                fieldValue.Add("value", cur[0]);
            }
            else
            {
                fieldValue.Add("value", cur[0]);
                fieldValue.Add("child").Add("value", cur[1]).Add("nullable", null);
            }
            jiraIssue.Add(fieldValue, CreateIssue.WrapMode.None);
        }

        /// <summary>
        /// Builds a request holding only the fields that differ between the server copy and the
        /// document, limited to selected fields that are included in requests, and sends it as one
        /// update. The result is Completed unless the request throws.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> UpdateIssueAsync(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            JiraIssue origIssue,
            List<string> fields,
            StepIncrementFn stepFn)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraIssue>();
                result.Data = issue;
                result.Status = JiraIOStatus.Completed;
                List<JiraIssueFieldDefinition> fieldDefs = _fieldDefinitions.Where(o => fields.Contains(o.FieldName) && o.IncludeInRequest).ToList();

                CreateIssue jiraIssue = new CreateIssue();

                string fieldId = String.Empty;

                IEnumerable<JiraIssueFieldDifferenceItem> diffs = origIssue.GetDifferences(issue, fieldDefs);
                foreach (var diff in diffs)
                {
                    fieldId = GetFieldId(diff);

                    // Dotted paths and the issue type and project fields are never sent in an
                    // update.
                    if (InvalidFieldId(fieldId))
                        continue;

                    Field field = globalfields.FindField(fieldId);
                    JiraIssueFieldDefinition inDef = GetJiraIssueFieldDefinition(diff, fieldDefs, field);

                    if (field != null)
                    {
                        field.CreateValueBuilder();
                        object val;
                        // A field with a value is written. A field cleared in the document is sent
                        // as a removal, except components, which is sent as an empty array
                        // element.
                        if (issue.TryGetValue(fieldId, out val) && val != null)
                        {
                            object valPrototype = field.ValuePrototype;
                            Type vType = val.GetType();
                            this.FieldArrayDefinition(field, val, jiraIssue, inDef, vType, valPrototype);
                        }

                        else
                        {
                            if (diff.FieldDefinition.FieldPath == "components")
                            {
                                FieldValue fv = field.CreateValue(null);
                                jiraIssue.AddArrayElementByExplicitAdd(fv, inDef.DataFormatter.FieldWrapMode);
                                continue;
                            }
                            FieldValue fvRemoved = field.RemoveValue();
                            jiraIssue.Add(fvRemoved, inDef.DataFormatter.FieldWrapMode);
                        }
                    }
                }

                // fieldId holds the id of the last difference visited, so an issue with no
                // differences sends nothing and takes no progress step.
                this.UpdateAsyncJiraIssueExceptionByTask(client, globalfields, issue, stepFn, fieldId, jiraIssue, result);

                return result;
            });
        }

        /// <summary>
        /// Chooses how to write one value. Array fields are written element by element, and
        /// dictionary values entry by entry (recognised by a type name containing Dictionary).
        /// Single values are converted to text when the field prototype is text, and true or false
        /// is lower-cased.
        /// </summary>
        private void FieldArrayDefinition(Field field, object val, CreateIssue jiraIssue, JiraIssueFieldDefinition definition, Type currentType, object valuePrototype)
        {
            if (field.Array)
            {
                CreateArrayValueToJiraIssue(val, field, jiraIssue, definition);
                return;
            }

            if (Convert.ToString(currentType).Contains("Dictionary"))
            {
                ItemDictionaryArrayElement(val, field, jiraIssue, definition);
                return;
            }

            val = GetValueCurrentTypeOf(valuePrototype, currentType, val);

            val = GetValueToLowercase(val);

            FieldValue fieldValue = field.CreateValue(val);
            AddJiraIssueWrapMode( field, jiraIssue, fieldValue, val, definition);
        }

        /// <summary>
        /// For object fields the id is the part before the dot, so reporter.name gives reporter.
        /// Other paths are used as they are.
        /// </summary>
        private string GetFieldId(JiraIssueFieldDifferenceItem oItem)
        {
            if (this.CheckComplexFieldPath(oItem.FieldDefinition.FieldPath))
            {
                return oItem.FieldDefinition.FieldPath.Split('.')[0];
            }
            return oItem.FieldDefinition.FieldPath;
        }

        /// <summary>
        /// Object fields match their definition by full path, and other fields by field id; First
        /// throws when no definition matches.
        /// </summary>
        private JiraIssueFieldDefinition GetJiraIssueFieldDefinition(JiraIssueFieldDifferenceItem oItem,
            List<JiraIssueFieldDefinition> definitions, Field field)
        {
            if (this.CheckComplexFieldPath(oItem.FieldDefinition.FieldPath))
            {
                return definitions.First(c => c.FieldPath == oItem.FieldDefinition.FieldPath);
            }
            return definitions.First(c => c.FieldPath == field.Id);
        }
        
        /// <summary>
        /// Takes one progress step before the update request. Any failure is written into the
        /// result by ExceptionByTask instead of being thrown.
        /// </summary>
        private void UpdateAsyncJiraIssueExceptionByTask(Client client, FieldsGlobal globalfields, JiraIssue issue, StepIncrementFn stepFn, string fieldId, CreateIssue jiraIssue, JiraIOResult<JiraIssue> result)
        {
            try
            {
                if (!string.IsNullOrEmpty(fieldId))
                {
                    stepFn.Invoke();

                    if (this.WriteDebugLogs)
                    {
                        this.WriteRequestToLog("PUT", "rest/api/2/issue/" + (string) issue["key"], IssueTransformer.CreateIssue(jiraIssue));
                    }
                    client.UpdateAsync(jiraIssue, (string) issue["key"]).Wait();
                }
            }
            catch (Exception e)
            {
                ExceptionByTask.ToJiraIOResult(globalfields, this._lang, e, result);
            }
        }

        /// <summary>
        /// Example: True becomes true and FALSE becomes false; other values pass unchanged.
        /// </summary>
        private static object GetValueToLowercase(object val)
        {
            if (String.Compare(val.ToString(), "true", StringComparison.InvariantCultureIgnoreCase) == 0 || String.Compare(val.ToString(), "false", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                val = Convert.ToString(val).ToLower();
            }
            return val;
        }

        /// <summary>
        /// A non-text value for a text field, such as a number, is sent as its text form.
        /// </summary>
        private static object GetValueCurrentTypeOf(object valuePrototype, Type currentType, object val)
        {
            if ((valuePrototype is string) && (currentType != typeof(string)))
            {
                val = Convert.ToString(val);
            }
            return val;
        }

        /// <summary>
        /// Each dictionary entry adds array elements with the update-set mode, and an empty entry
        /// adds a null element.
        /// </summary>
        private static void ItemDictionaryArrayElement(object val, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition definition)
        {
            foreach (var item in (Dictionary<string, object>)val)
            {
                if (string.IsNullOrEmpty(Convert.ToString(item.Value)))
                {
                    FieldValue fvArrayRemoved = field.CreateValue(null);
                    jiraIssue.AddArrayElement(fvArrayRemoved, definition.DataFormatter.ValueWrapMode, CreateIssueFieldValueBase.OperationMode.UpdateSet);
                }
                else
                {
                    ForArrayItemValue(item, field, jiraIssue, definition);
                }
            }
        }

        /// <summary>
        /// An array value adds each element with the update-set mode; a single value is written as
        /// a whole field.
        /// </summary>
        private static void ForArrayItemValue(KeyValuePair<string, object> item, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition definition)
        {
            if (item.Value is Array)
            {
                foreach (object result in (object[])item.Value)
                {
                    FieldValue fieldValueArrayItem = field.CreateValue(result);
                    jiraIssue.AddArrayElement(fieldValueArrayItem, definition.DataFormatter.ValueWrapMode, CreateIssueFieldValueBase.OperationMode.UpdateSet);
                }
                return;
            }
            FieldValue fvArrayElement = field.CreateValue(item.Value);
            jiraIssue.Add(fvArrayElement, definition.DataFormatter.FieldWrapMode);
        }

        /// <summary>
        /// A sequence of objects adds each element as trimmed text. A string is not a sequence of
        /// objects, so text goes to the single-value branch.
        /// </summary>
        private static void CreateArrayValueToJiraIssue(object val, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition definition)
        {
            var valsFromArray = val as IEnumerable<object>;
            if (valsFromArray != null)
            {
                foreach (object item in valsFromArray)
                {
                    FieldValue fieldValue = field.CreateValue(item.ToString().Trim());
                    AddArrayElementToFieldIssue(field, jiraIssue, fieldValue, definition);
                }
            }
            else
            {
                FieldValue fieldValue = field.CreateValue(val);
                jiraIssue.AddArrayElement(fieldValue, definition.DataFormatter.FieldWrapMode);
            }
        }

        /// <summary>
        /// Multi-version custom fields wrap elements by name; other fields use the formatter's
        /// value wrap mode.
        /// </summary>
        private static void AddArrayElementToFieldIssue(Field field, CreateIssue jiraIssue, FieldValue fieldValue, JiraIssueFieldDefinition definition)
        {
            if (field.Schema.Custom.Contains("customfieldtypes:multiversion"))
            {
                jiraIssue.AddArrayElement(fieldValue, CreateIssue.WrapMode.Name);
                return;
            }
            jiraIssue.AddArrayElement(fieldValue, definition.DataFormatter.ValueWrapMode);
        }

        /// <summary>
        /// Version and group picker custom fields are wrapped by name, cascading selects are built
        /// from the raw value, and other fields use the formatter's field wrap mode.
        /// </summary>
        private void AddJiraIssueWrapMode(Field field, CreateIssue jiraIssue, FieldValue fieldValue, object val, JiraIssueFieldDefinition definition)
        {
            if (field.Schema.Custom.Contains("customfieldtypes:version") || field.Schema.Custom.Contains("customfieldtypes:grouppicker"))
            {
                jiraIssue.Add(fieldValue, CreateIssue.WrapMode.Name);
                return;
            }

            if (field.Schema.Custom.Contains("customfieldtypes:cascadingselect"))
            {
                this.FormatCascadingSelectValue(jiraIssue, field, val);
                return;
            }

            jiraIssue.Add(fieldValue, definition.DataFormatter.FieldWrapMode);
        }

        /// <summary>
        /// Example: issuetype and project are rejected by their prefixes, ignoring case, as is any
        /// id with a dot.
        /// </summary>
        private static bool InvalidFieldId(string fieldId)
        {
            return fieldId.Contains('.') || 
                   fieldId.StartsWith("issueType", StringComparison.OrdinalIgnoreCase) || 
                   fieldId.StartsWith("project", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the fields every new issue needs: project by key and issue type by name. When the
        /// document has a priority entry, it also adds the first value of that entry's first item,
        /// by name.
        /// </summary>
        private void CheckAndAddJiraIssue(CreateIssue jiraIssue, IssueType foundIssueType, Project foundProjectMeta, FieldsGlobal globalfields, JiraIssue issue)
        {
            if (foundProjectMeta != null)
            {
                jiraIssue.Add(globalfields.FindField("project").CreateValue(foundProjectMeta.Key), CreateIssue.WrapMode.Key);
            }

            if (foundIssueType != null)
            {
                jiraIssue.Add(globalfields.FindField("issuetype").CreateValue(foundIssueType.Name), CreateIssue.WrapMode.Name);
            }

            if (issue.Keys.Any(x => x.Contains("priority")))
            {
                var priorities = (Dictionary<string, object>)issue.GetValue("priority");
                var priorityValues = (object[])priorities.Values.Select(x => x).FirstOrDefault();
                string value = priorityValues?.FirstOrDefault()?.ToString();
                if (value != null)
                {
                    jiraIssue.Add(globalfields.FindField("priority").CreateValue(value), CreateIssue.WrapMode.Name);
                }
            }
        }

        /// <summary>
        /// Creates one issue. The project is found in the metadata by key, and the issue type by
        /// name, falling back to the project's first non-sub-task type when the name matches none.
        /// Without matching project metadata, neither is added. A failure is written into the
        /// result, which keeps the issue as its data.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> CreateIssueAsync(
            Client client,
            FieldsGlobal globalfields,
            IEnumerable<Project> projectMetas,
            JiraIssue issue,
            List<string> fields,
            StepIncrementFn stepFn)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraIssue>();
                result.Data = issue;
                result.Status = JiraIOStatus.Completed;
                var jiraIssue = new CreateIssue();

                var prjKey = (string)issue.GetValue("project.key");
                IssueType foundIssueType = null;
                Project foundProjectMeta = projectMetas.Where(p => p.Key == prjKey).FirstOrDefault();
                if (foundProjectMeta != null)
                {
                    var name = (string)issue.GetValue("issuetype.name");
                    foundIssueType = foundProjectMeta.IssueTypes.Where(i => i.Name == name).FirstOrDefault();
                    if (foundIssueType == null)
                    {
                        foundIssueType = foundProjectMeta.IssueTypes.Where(i => !i.SubTask).FirstOrDefault();
                    }
                }

                // now all fields we support in creation
                var fieldDefs = _fieldDefinitions.Where(o => fields.Contains(o.FieldName) && o.IncludeInRequest).ToList();

                this.CheckAndAddJiraIssue(jiraIssue, foundIssueType, foundProjectMeta, globalfields, issue);
                this.ForFieldDefinitions(globalfields, issue, fieldDefs, jiraIssue);
                
                try
                {
                    stepFn.Invoke();

                    if (this.WriteDebugLogs)
                    {
                        this.WriteRequestToLog("POST", "rest/api/2/issue", IssueTransformer.CreateIssue(jiraIssue));
                    }
                    CreateIssueResult response = client.CreateAsync(jiraIssue).Result;
                    if (this.WriteDebugLogs)
                    {
                        this.WriteResponseToLog("POST", "rest/api/2/issue", response);
                    }

                    result.Status = JiraIOStatus.Completed;
                    result.Message = string.Format(LanguageHelper.GetString("New_JIRA_Issue_Ceated_Formatted"), response.Key);

                    // Write back the new jira issue key & id onto the issue object
                    issue.SetValue("key", response.Key);
                    issue.SetValue("id", response.Id);
                }
                catch (Exception e)
                {
                    ExceptionByTask.ToJiraIOResult(globalfields, this._lang, e, result);
                }

                return result;
            });
        }

        /// <summary>
        /// Writes each selected field into the create request. It skips issue type, project and
        /// priority, which CheckAndAddJiraIssue handles, and resolution. A new issue is recognised
        /// by a null key.
        /// </summary>
        private void ForFieldDefinitions(FieldsGlobal globalfields, JiraIssue issue, List<JiraIssueFieldDefinition> definitions, CreateIssue jiraIssue )
        {
            foreach (var def in definitions)
            {
                string fieldId = this.CheckComplexFieldPath(def.FieldPath, issue["key"] == null)
                ? def.FieldPath.Split('.')[0]
                : def.FieldPath;

                if (fieldId.StartsWith("issueType", StringComparison.OrdinalIgnoreCase) ||
                    fieldId.StartsWith("project", StringComparison.OrdinalIgnoreCase) ||
                    fieldId.StartsWith("priority", StringComparison.OrdinalIgnoreCase) || fieldId == "resolution")
                {
                    continue;
                }

                Field field = globalfields.FindField(fieldId);
                if (field != null)
                {
                    this.SetFieldArrayIssue(issue, fieldId, field, jiraIssue, def);
                }
            }
        }

        /// <summary>
        /// Null values and blank text are not sent.
        /// </summary>
        private void SetFieldArrayIssue(JiraIssue issue, string fieldId, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition diff)
        {
            object val = null;
            issue.TryGetValue(fieldId, out val);
            
            if (val != null && !((val is string) && string.IsNullOrWhiteSpace(Convert.ToString(val))))
            {
                if (field.Array)
                {
                    FieldValueInArrayValue(val, field, jiraIssue, diff);
                    return;
                }

                if (val is Dictionary<string, object>)
                {
                    ForItemValDictionary(val, field, jiraIssue, diff);
                    return;
                }
                if (field.Schema.Custom.Contains("customfieldtypes:cascadingselect"))
                {
                    this.FormatCascadingSelectValue(jiraIssue, field, val);
                    return;
                }
                
                FieldValue fieldValue = field.CreateValue(val);
                jiraIssue.Add(fieldValue, diff.DataFormatter.FieldWrapMode);
            }
        }

        /// <summary>
        /// Unlike the update path, elements are passed as they are, without trimming.
        /// </summary>
        private static void FieldValueInArrayValue(object val, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition diff)
        {
            var valsFromArray = val as IEnumerable<object>;
            if (valsFromArray != null)
            {
                foreach (object item in valsFromArray)
                {
                    FieldValue fieldValue = field.CreateValue(item);
                    jiraIssue.AddArrayElement(fieldValue, diff.DataFormatter.ValueWrapMode);
                }
            }
            else
            {
                FieldValue fieldValue = field.CreateValue(val);
                jiraIssue.AddArrayElement(fieldValue, diff.DataFormatter.FieldWrapMode);
            }
        }

        /// <summary>
        /// For the reporter field, an empty entry ends the whole loop, so no reporter is sent.
        /// </summary>
        private static void ForItemValDictionary(object val, Field field, CreateIssue jiraIssue,
            JiraIssueFieldDefinition diff)
        {
            foreach (var item in (Dictionary<string, object>)val)
            {
                if (field?.Id == "reporter")
                {
                    if (string.IsNullOrEmpty(item.Value?.ToString())) return;
                }
                
                if (item.Value is object[])
                {
                    AddArrayElementInItemValue(item, field, jiraIssue, diff);
                    continue;
                }

                FieldValue fv = field.CreateValue(item.Value);
                jiraIssue.Add(fv, diff.DataFormatter.FieldWrapMode);
            }
        }

        /// <summary>
        /// A null entry value adds nothing.
        /// </summary>
        private static void AddArrayElementInItemValue(KeyValuePair<string, object> item, Field field, CreateIssue jiraIssue, JiraIssueFieldDefinition diff)
        {
            if (item.Value != null)
            {
                foreach (var result in (Object[])item.Value)
                {
                    FieldValue fieldValueArrayItem = field.CreateValue(result);
                    jiraIssue.AddArrayElement(fieldValueArrayItem, diff.DataFormatter.ValueWrapMode);
                }
            }
        }

        /// <summary>
        /// Turns raw link data into text lines of the form relationship:key. It takes the inward
        /// pair, else the outward pair, else the tag pair. Example: inward type "is blocked by"
        /// with inward key ABC-2 gives "is blocked by:ABC-2". Lines are joined with line feeds; a
        /// non-enumerable value or no usable link returns null.
        /// </summary>
        public string ConvertIssueLinkValuesToString(object value)
        {
            var enumerable = value as IEnumerable;

            if (enumerable == null)
            {
                return null;
            }

            List<string> returnList = new List<string>();

            foreach (Dictionary<string, object> link in enumerable)
            {
                string relationship = (string)link.GetValue("type.inward");
                string issueKey = (string)link.GetValue("inwardIssue.key");
                
                if (string.IsNullOrEmpty(issueKey))
                {
                    relationship = (string) link.GetValue("type.outward");
                    issueKey = (string) link.GetValue("outwardIssue.key");
                }
                if (string.IsNullOrEmpty(issueKey))
                {
                    relationship = (string)link.GetValue("tag.issueTypeName");
                    issueKey = (string)link.GetValue("tag.issueKey");
                }
                if (!string.IsNullOrEmpty(issueKey) && !string.IsNullOrEmpty(relationship))
                {   
                    returnList.Add($"{relationship}:{issueKey}");
                }
            }

            if (returnList.Count == 0)
            {
                return null;
            }

            return string.Join("\n", returnList);
        }

        /// <summary>
        /// Synchronises one issue's links. Server links with no matching document line are deleted,
        /// and document lines not on the server are created when the issue has a key. Returns the
        /// tasks to wait on, each ending in a JiraIOResult.
        /// </summary>
        private List<Task<JiraIOResult<JiraIssue>>> UpdateOrCreateIssueLinksAsync(
            Client client,
            FieldsGlobal globalfields,
            IEnumerable<IssueLinkType> issueLinkTypes,
            JiraIssue issue,
            JiraIssue issueFromServer,
            StepIncrementFn stepFnTop)
        {
            object theLock = new object();
            bool stepCalled = false;
            // Wraps the outer progress step so this issue advances link progress at most once,
            // however many link tasks call it.
            var stepFn = new StepIncrementFn(() =>
            {
                lock (theLock)
                {
                    if (stepCalled == false)
                    {
                        stepFnTop.Invoke();
                    }
                    stepCalled = true;
                }
            });

            bool success;
            string issueLinksFromServerAsString = string.Empty;
            if (issueFromServer != null)
            {
                var serverLinks = issueFromServer.IssueLinks;
                if (serverLinks != null)
                {
                    // Server links are rendered with their link ids, so the id can be cut from the
                    // end of each line when deleting.
                    issueLinksFromServerAsString = IssueLinkDataFormatter.ConvertFieldValueToString(serverLinks, IssueLinkDataFormatter.WithLinkId.Yes);
                }
            }

            string issueLinksFromDataAsString;
            object issueLinksObject;
            if (issue.TryGetValue("issuelinks", out issueLinksObject))
            {
                issueLinksFromDataAsString = IssueLinkDataFormatter.ConvertIssueLinkValuesToString(issueLinksObject);
            }
            else
            {
                issueLinksFromDataAsString = issue.GetValue("issuelinks") as string ?? string.Empty;
            }

            // fromServerData holds the document's link lines, and fromLocalData holds the
            // server's.
            var fromServerData = !string.IsNullOrEmpty(issueLinksFromDataAsString)
                ? new List<string>(issueLinksFromDataAsString.Split('\n'))
                : new List<string>();
            var fromLocalData = !string.IsNullOrEmpty(issueLinksFromServerAsString)
                ? new List<string>(issueLinksFromServerAsString.Split('\n'))
                : new List<string>();

            var result = new List<Task<JiraIOResult<JiraIssue>>>();

            // Matched document lines are removed from fromServerData here, so the list left
            // afterwards holds only links to create.
            FromDataEntriesToData(client, globalfields, issue, fromLocalData, fromServerData, result, stepFn);

            // Without a key no link can be created, and the step result below is still added.
            string issueExcelKey = issue.GetValue("key") as string;
            if (!string.IsNullOrWhiteSpace(issueExcelKey))
            {
                var links = new List<CreateIssueLink>();
                var messages = new List<string>();
                this.FromDataEntries(issueLinkTypes, fromServerData, messages, issueExcelKey, links);
                // success is true only when there were no unknown link types and no links to
                // create.
                success = this.AddStepTaskResult(client, globalfields, issue, messages, stepFn, result, links);
            }
            else
            {
                success = true;
            }

            if (success)
            {
                // if we didn't actually do a step, we need to add one otherwise it all goes wrong.
                result.Add(Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
                {
                    var returnResult = new JiraIOResult<JiraIssue>();
                    returnResult.Data = issue;
                    returnResult.Status = JiraIOStatus.Completed;
                    stepFn.Invoke();
                    return returnResult;
                }));
            }

            return result;
        }

        /// <summary>
        /// Any unknown link type name makes the whole issue fail with one combined message and one
        /// progress step; no link of that issue is created.
        /// </summary>
        private bool AddStepTaskResult(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            List<string> messages,
            StepIncrementFn stepFn,
            List<Task<JiraIOResult<JiraIssue>>> result,
            List<CreateIssueLink> links)
        {
            bool success = false;

            if (messages.Count > 0)
            {
                var returnResult = new JiraIOResult<JiraIssue>();
                returnResult.Data = issue;
                returnResult.Status = JiraIOStatus.Error;
                returnResult.Message = String.Join(", ", messages);
                stepFn.Invoke();
                result.Add(Task.FromResult(returnResult));
            }
            else
            {
                success = this.IsAddStepTask(client, globalfields, issue, stepFn, result, links);
            }
            return success;
        }

        /// <summary>
        /// With no links to create, returns true so that the caller adds a step result. Otherwise
        /// it posts the links, whose continuations take the step, and returns false.
        /// </summary>
        private bool IsAddStepTask(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            StepIncrementFn stepFn,
            List<Task<JiraIOResult<JiraIssue>>> result,
            List<CreateIssueLink> links)
        {
            var success = false;
            if (links.Count == 0)
            {
                success = true;
            }
            else
            {
                this.AddListIssueLinks(client, globalfields, issue, links, result, stepFn);
            }

            return success;
        }

        /// <summary>
        /// A server line matches a document line when the document line is its prefix followed
        /// directly by a colon. A matched document line is removed so it is not created again, and
        /// an unmatched server line is deleted. Example: server line blocks:ABC-2:10001 matches
        /// document line blocks:ABC-2.
        /// </summary>
        private void FromDataEntriesToData(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            List<string> fromServerEntries,
            List<string> fromDataEntries,
            List<Task<JiraIOResult<JiraIssue>>> result,
            StepIncrementFn stepFn)
        {
            foreach (string serverLines in fromServerEntries)
            {
                if (!string.IsNullOrWhiteSpace(serverLines))
                {
                    string toDataEntry =
                        fromDataEntries
                            .Where(
                                data => serverLines.IndexOf(data) == 0 && data.Length < serverLines.Length &&
                                        serverLines[data.Length] == ':')
                            .FirstOrDefault();
                    if (toDataEntry == null)
                    {
                        int idx = serverLines.LastIndexOf(':');
                        this.DataIssueServer(client, globalfields, issue, idx, serverLines, result, stepFn);
                    }

                    else
                    {
                        fromDataEntries.Remove(toDataEntry);
                    }
                }
            }
        }

        /// <summary>
        /// The link id is the text after the last colon, used only when that colon is not at the
        /// start and text follows it. Each id is deleted at most once by this instance, because it
        /// is remembered in ListIssueLinkID. The continuation takes the progress step and turns a
        /// delete failure into an error result.
        /// </summary>
        private void DataIssueServer(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            int idx,
            string server,
            List<Task<JiraIOResult<JiraIssue>>> result,
            StepIncrementFn stepFn)
        {
            // Found a link type, but no matching link on data spreadsheet so remove
            if (idx > 0 && (idx + 1) < server.Length)
            {
                string issueId = server.Substring(idx + 1);
                if (!this.ListIssueLinkID.Contains(issueId))
                {
                    result.Add(client.DeleteIssueLinkAsync(issueId).ContinueWith(
                        (Task t) =>
                        {
                            var resultJira = new JiraIOResult<JiraIssue>();
                            resultJira.Data = issue;
                            resultJira.Status = JiraIOStatus.Completed;
                            try
                            {
                                stepFn.Invoke();
                                t.Wait();
                            }
                            catch (Exception e)
                            {
                                ExceptionByTask.ToJiraIOResult(globalfields, this._lang, e, resultJira);
                            }
                            return resultJira;
                        }));
                    this.ListIssueLinkID.Add(issueId);
                }
            }
        }

        /// <summary>
        /// Each document line is split on colons into a link name and the other issue's key, so
        /// blocks:ABC-2 gives name blocks and key ABC-2. Lines with fewer than two parts are
        /// ignored. The name is matched against the inward and outward names of the link types.
        /// </summary>
        private void FromDataEntries(
            IEnumerable<IssueLinkType> issueLinkTypes,
            List<string> fromDataEntries,
            List<string> messages,
            string issueExcelKey,
            List<CreateIssueLink> links)
        {
            foreach (string data in fromDataEntries)
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    string[] issueLink = data.Split(':');
                    if (issueLink.Length >= 2)
                    {
                        string name = issueLink[0];
                        string key = issueLink[1];

                        var linkIn = issueLinkTypes.Where(t => t.InName == name).FirstOrDefault();
                        var linkOut = issueLinkTypes.Where(t => t.OutName == name).FirstOrDefault();

                        this.MessageAndAddLink(linkIn, linkOut, messages, name, key, issueExcelKey, links);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown name collects a message; a known name becomes a link to create.
        /// </summary>
        private void MessageAndAddLink(IssueLinkType linkIn, IssueLinkType linkOut, List<string> messages, string name, string key, string issueExcelKey, List<CreateIssueLink> links)
        {
            if (linkIn == null && linkOut == null)
            {
                messages.Add(
                    string.Format(
                        LanguageHelper.GetString("Issue_Link_Type_Not_Found_Formatted"), name));
            }

            else
            {
                AddIssueLink(linkIn, linkOut, key, issueExcelKey, links);
            }
        }

        /// <summary>
        /// When the name is an inward name, the other issue becomes the in issue and this issue the
        /// out issue; for an outward name the roles swap.
        /// </summary>
        private static void AddIssueLink(IssueLinkType linkIn, IssueLinkType linkOut, string key, string issueExcelKey, List<CreateIssueLink> links)
        {
            var createLink = new CreateIssueLink();
            createLink.LinkTypeName = linkIn != null ? linkIn.Name : linkOut.Name; // link names (type) are usually bidirectional, but not always
            createLink.InIssueKey = linkIn != null ? key : issueExcelKey;
            createLink.OutIssueKey = linkIn != null ? issueExcelKey : key;
            links.Add(createLink);
        }

        /// <summary>
        /// Posts each link on its own task. A successful continuation marks the link as Added and
        /// returns it in IssueLinksInvertedRelation, and every result is flagged as a link result.
        /// Failures are written into the result.
        /// </summary>
        private void AddListIssueLinks(
            Client client,
            FieldsGlobal globalfields,
            JiraIssue issue,
            List<CreateIssueLink> links,
            List<Task<JiraIOResult<JiraIssue>>> result,
            StepIncrementFn stepFn)
        {
            foreach (var link in links)
            {
                if (this.WriteDebugLogs)
                {
                    this.WriteRequestToLog("POST", "rest/api/2/issueLink", IssueLinkTransformer.CreateIssueLink(link));
                }
                result.Add(client.CreateAsync(link).ContinueWith(
                    (Task t) =>
                    {
                        var resultJira = new JiraIOResult<JiraIssue>();
                        resultJira.Data = issue;
                        resultJira.Status = JiraIOStatus.Completed;
                        resultJira.IsIssueLinkResult = true;
                        try
                        {
                            stepFn.Invoke();
                            t.Wait();
                            link.Comment = "Added";
                            resultJira.IssueLinksInvertedRelation = new List<CreateIssueLink> { link };
                        }
                        catch (Exception e)
                        {
                            ExceptionByTask.ToJiraIOResult(globalfields, this._lang, e, resultJira);
                        }
                        return resultJira;
                    }));
            }
        }
        #endregion

        #region -- statics --
        /// <summary>
        /// Task yielding a success result for the issue; many methods start with it and replace it
        /// only when something goes wrong.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> RequirementPathUpdatedSuccesfully(JiraIssue issue)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() => new JiraIOResult<JiraIssue>()
            {
                Data = issue,
                Status = JiraIOStatus.Completed,
                Message = LanguageHelper.GetString("Requirement_Path_Updated_Successfully")
            });
        }

        private Task<JiraIOResult<JiraIssue>> InvalidRequirementPath(JiraIssue issue, string errorMessage)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() => new JiraIOResult<JiraIssue>()
            {
                Data = issue,
                Status = JiraIOStatus.Error,
                Message = errorMessage
            });
        }

        /// <summary>
        /// Error used when a path names no known project.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> InvalidRequirementPath(JiraIssue issue)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() => new JiraIOResult<JiraIssue>()
            {
                Data = issue,
                Status = JiraIOStatus.Error,
                Message = LanguageHelper.GetString("Requirement_Path_Project_Is_Missing")
            });
        }

        /// <summary>
        /// Error for a key that appears on more than one document row.
        /// </summary>
        private JiraIOResult<JiraIssue> IssueIsDuplicate(JiraIssue issue)
        {
            return new JiraIOResult<JiraIssue>()
            {
                Status = JiraIOStatus.Error,
                Data = issue,
                Message = string.Format(LanguageHelper.GetString("Duplicate_Issue"), issue.GetValue("key"))
            };
        }

        /// <summary>
        /// The message quotes the issue id, since no server issue was found for the key.
        /// </summary>
        private JiraIOResult<JiraIssue> IssueNotFound(JiraIssue issue)
        {
            return new JiraIOResult<JiraIssue>()
            {
                Status = JiraIOStatus.Error,
                Data = issue,
                Message = string.Format(LanguageHelper.GetString("JIRA_Issue_With_Id_Not_Found_Formatted"), issue.GetValue("id"))
            };
        }

        /// <summary>
        /// Error for a changed read-only field, naming the issue key and the field.
        /// </summary>
        private JiraIOResult<JiraIssue> IssueReadOnlyWasChanged(JiraIssue issue, JiraIssueFieldDefinition field)
        {
            return new JiraIOResult<JiraIssue>()
            {
                Status = JiraIOStatus.Error,
                Data = issue,
                Message =
                    string.Format(LanguageHelper.GetString("Readonly_Field_Changed"), issue.GetValue("key"),
                        field.FieldName)
            };
        }

        /// <summary>
        /// All validation messages, one per line.
        /// </summary>
        private JiraIOResult<JiraIssue> IssueValidationFailed(JiraIssue issue, ValidationResult result)
        {
            return new JiraIOResult<JiraIssue>()
            {
                Status = JiraIOStatus.Error,
                Data = issue,
                Message = result.Messages.ToString("\n")
            };
        }
        
        /// <summary>
        /// Chooses the folder operation from the issue's requirementPath. An empty path removes the
        /// issue from sourceFolder, a null sourceFolder adds it to destinationFolder, and otherwise
        /// it moves between the two. A service failure faults the returned task, which callers see
        /// when they wait on it.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> MoveIssueAsync(string projectKey, RequirementFolder sourceFolder, RequirementFolder destinationFolder, JiraIssue issue)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraIssue>()
                {
                    Data = issue,
                    Status = JiraIOStatus.Completed
                };

                if (string.IsNullOrEmpty((string)issue.GetValue("requirementPath")))
                {
                    this._requirementFolderService.RemoveIssueAsync(projectKey, sourceFolder, issue.GetKey()).Wait();
                }

                else if (sourceFolder == null)
                {
                    this._requirementFolderService.AddIssueAsync(projectKey, destinationFolder, issue.GetKey()).Wait();
                }

                else
                {
                    this._requirementFolderService.MoveIssueAsync(projectKey, sourceFolder, destinationFolder, issue.GetKey()).Wait();
                }
                
                result.Message = LanguageHelper.GetString("Requirement_Path_Updated_Successfully"); 

                return result;
            });
        }

        /// <summary>
        /// Adds (POST) or removes (DELETE) the relation that makes childIssue a child requirement
        /// of parentIssue. A null child sends an empty key, and a null parent sends a null key.
        /// </summary>
        private Task<JiraIOResult<JiraIssue>> ChildRequirementAsync(Client.Method method, string projectKey,
            JiraIssue parentIssue, JiraIssue childIssue)
        {
            return Task<JiraIOResult<JiraIssue>>.Factory.StartNew(() =>
            {
                var result = new JiraIOResult<JiraIssue>()
                {
                    Data = childIssue,
                    Status = JiraIOStatus.Completed
                };

                string childKey = childIssue == null ? string.Empty : childIssue.GetKey();

                this._requirementFolderService.ChildRequirementAsync(method, projectKey, parentIssue?.GetKey(), childKey).Wait();

                return result;
            });
        }
        /// <summary>
        /// Progress callback invoked once per finished unit of work.
        /// </summary>
        private delegate void StepIncrementFn();
        #endregion
        #endregion
    }
}
