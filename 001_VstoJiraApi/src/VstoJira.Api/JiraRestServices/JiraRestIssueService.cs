/*
 * Runs the add-in's issue reads against Jira. Each public read builds on the global field list
 * from GetFieldsGlobal and a client from CreateLib4JClient, and blocks on their tasks inside
 * Task.Run or ContinueWith, so callers get one task. Every issue-list method goes through
 * GetJiraIssuesListAsync: Search pages through the results, ToJiraIssue converts each issue, and
 * requirement paths are added on request. Project and key lists become JQL through Quote. The
 * project list read for requirement paths is kept in ProjectServiceResult and reused by later
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Analyse;
using dotNETApiForJiraLib.Jira.Data;
using log4net;
using VstoJira.Api.Helpers.DataFormatter;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using Jira = dotNETApiForJiraLib.Jira;
using Version = System.Version;

namespace VstoJira.Api.JiraRestServices
{
    /// <summary>
    /// Reads issues from Jira into <see cref="JiraIssue"/>s: values that field definitions address by a path
    /// (such as "priority.name") stay the client's field values, the other values become the text the sheet shows.
    /// </summary>
    public class JiraRestIssueService : JiraRestBase, IJiraRestIssueService
    {
        /// <summary>
        /// Issues asked for per search request; Search keeps asking until it has the reported
        /// total.
        /// </summary>
        private const int PageSize = 100;
        /// <summary>
        /// Keys put into one "key in (...)" clause, so 120 keys make three searches of 50, 50 and
        /// 20.
        /// </summary>
        private const int KeysPerSearch = 50;
        /// <summary>
        /// Property names Display looks for, in this order. For {"id":"3","name":"Major"} it shows
        /// "Major", because name comes before id.
        /// </summary>
        private static readonly string[] MainValueNames = { "value", "name", "key", "displayName", "id" };

        private readonly JiraIssueFieldDefinitions _fieldDefinitions;
        private readonly ILorrofenRequirementTreeService _requirementTreeService;
        private readonly IJiraRestProjectService _projectService;

        public JiraRestIssueService(ILog log, Configuration configuration, ILanguageHelper languageHelper, IConfigurationHelper configurationHelper,
            JiraIssueFieldDefinitions fieldDefinitions, ILorrofenRequirementTreeService requirementTreeService, IJiraRestProjectService projectService)
            : base(configuration, languageHelper, configurationHelper, log)
        {
            _fieldDefinitions = fieldDefinitions;
            _requirementTreeService = requirementTreeService;
            _projectService = projectService;
        }

        /// <summary>The server's projects, kept by the poster once read.</summary>
        public List<JiraProjectSummary> ProjectServiceResult { get; set; }

        public Task<JiraServiceResult> ValidateJqlAsync(string jql, IProgressUpdater updater = null)
        {
            return GetFieldsGlobal().ContinueWith(fields =>
            {
                try
                {
                    // Asks for one issue from the first position, which is enough to see whether
                    // the JQL is accepted and matches anything. Null JQL is sent as empty text.
                    // Blocking on Result wraps failures in an AggregateException, hence the filter
                    // below.
                    var result = CreateLib4JClient().GetIssuesAsync(fields.Result, jql ?? string.Empty, 1, 0).Result;
                    return new JiraServiceResult(result.Items.Any() ? JiraServiceResultStatus.Successful : JiraServiceResultStatus.Empty, null);
                }
                catch (AggregateException e) when (e.GetBaseException() is FailedWithErrorMessagesException failure)
                {
                    // Only errors the server reported as messages become a Failed result, made of
                    // its messages followed by its field errors' texts. Any other exception faults
                    // the returned task.
                    return new JiraServiceResult(JiraServiceResultStatus.Failed, failure.Messages.Concat(failure.Errors.Select(x => x.Value)));
                }
            });
        }

        public Task<List<JiraIssue>> GetJiraIssuesListAsync(string jql, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false, bool useJqlParameterOnly = false)
        {
            return Task.Run(() =>
            {
                var issues = Search(jql, updater);
                // Requirement paths are looked up only when asked for and when the search found
                // something.
                if (includeRequirementPath && issues.Any())
                {
                    AddRequirementPaths(issues, updater, jql);
                }
                return issues;
            });
        }

        public Task<List<JiraIssue>> RefreshIssuesListAsync(string jql, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false)
        {
            return GetJiraIssuesListAsync(jql, updater, includeRequirementPath, includeAllIssues);
        }

        public Task<List<JiraIssue>> GetAllIssuesByProjectKeyAsync(List<string> projectKeys, IProgressUpdater updater, bool includeRequirementPath = false, bool includeAllIssues = false)
        {
            // For keys AB and C"D this builds: project in ("AB","C\"D") ORDER BY key.
            var jql = $"project in ({string.Join(",", projectKeys.Select(Quote))}) ORDER BY key";
            return GetJiraIssuesListAsync(jql, updater, includeRequirementPath, includeAllIssues);
        }

        public Task<List<JiraIssue>> GetIssuesByIssueKeyListAsync(List<string> issueKeys, IProgressUpdater updater, bool includeRequirementPath = false)
        {
            return Task.Run(() =>
            {
                var issues = new List<JiraIssue>();
                // Each batch is a blocking search of its own, with requirement paths added per
                // batch; results keep batch order.
                for (int i = 0; i < issueKeys.Count; i += KeysPerSearch)
                {
                    var keys = issueKeys.Skip(i).Take(KeysPerSearch).Select(Quote);
                    issues.AddRange(GetJiraIssuesListAsync($"key in ({string.Join(",", keys)})", updater, includeRequirementPath).Result);
                }
                return issues;
            });
        }

        public Task<IEnumerable<MetaField>> GetEditIssueMeta(string issueKey)
        {
            return GetFieldsGlobal().ContinueWith(fields => CreateLib4JClient().GetIssueEditMetaAsync(fields.Result, issueKey).Result);
        }

        /// <summary>The create meta data (issue types and their fields) of the given projects.</summary>
        public Task<IEnumerable<Project>> GetCreateIssueProjectMeta(List<string> projectKeys)
        {
            return GetFieldsGlobal().ContinueWith(fields =>
            {
                var client = CreateLib4JClient();
                // Each distinct key is read once, blocking, and projects the client returns as
                // null are left out. The cast makes the continuation a task of
                // IEnumerable<Project>.
                return (IEnumerable<Project>)projectKeys.Distinct().Select(key => client.GetIssueMetaAsync(fields.Result, key).Result).Where(p => p != null).ToList();
            });
        }

        /// <summary>Whether the server is Jira 8.4 or later, which has the create meta data per issue type.</summary>
        public bool CheckIfJiraIsPost8dot4Version(out Jira.Client client)
        {
            client = CreateLib4JClient();
            Version version;
            // Text from the first '-' on is cut off before parsing, so "8.13.0-m0001" gives
            // 8.13.0. That counts as at least 8.4, because Version compares part by part as
            // numbers, not as text; "8.3.4" gives false. A missing or unparsable version also
            // gives false.
            return Version.TryParse(client.GetServerInfoAsync().Result.Version?.Split('-')[0], out version) && version >= new Version(8, 4);
        }

        /// <summary>The fields of the create screen of an issue type (Jira 8.4 and later).</summary>
        public Task<List<IssueTypeField>> GetIssueTypeFieldsMeta(string projectId, string issueTypeId)
        {
            // The response's XML text is parsed again as an XDocument, the form
            // IssueTypeFieldsAnalyser takes.
            return GenericRequestForXmlAsync(Jira.Client.Method.GET, $"rest/api/2/issue/createmeta/{projectId}/issuetypes/{issueTypeId}")
                .ContinueWith(t => IssueTypeFieldsAnalyser.Analyse(XDocument.Parse(t.Result.OuterXml)));
        }

        private List<JiraIssue> Search(string jql, IProgressUpdater updater)
        {
            var fields = GetFieldsGlobal().Result;
            var client = CreateLib4JClient();
            var issues = new List<JiraIssue>();
            int total;
            do
            {
                // Asks for PageSize issues starting after those already read; the total is taken
                // anew from every page.
                var page = client.GetIssuesAsync(fields, jql, PageSize, issues.Count).Result;
                total = page.Total;
                var items = page.Items.ToList();
                issues.AddRange(items.Select(ToJiraIssue));
                // The total passed is at least 1, so an empty result reports 0 of 1.
                updater?.UpdateProgress(issues.Count, Math.Max(total, 1), LanguageHelper.GetString("Retrieving_Server_Issues"));
                // An empty page ends the loop even if fewer issues than the total arrived, so a
                // total the pages never reach cannot keep it running.
                if (items.Count == 0)
                {
                    break;
                }
            }
            while (issues.Count < total);
            return issues;
        }

        private JiraIssue ToJiraIssue(Issue issue)
        {
            // Key and id are set first; a value whose field id is key or id would overwrite them.
            var result = new JiraIssue { { "key", issue.Key }, { "id", issue.Id } };
            foreach (var value in issue.Values)
            {
                var id = value.Field.Id;
                // Issue links are kept twice: the raw value in IssueLinks and its text from
                // IssueLinkDataFormatter under the field id.
                if (id == "issuelinks")
                {
                    result.IssueLinks = value;
                    result[id] = IssueLinkDataFormatter.ConvertFieldValueToString(value);
                    continue;
                }
                // A field whose id begins a definition's path keeps its FieldValue: priority
                // matches "priority.name". The dot keeps priority from matching "priorityX.name".
                if (_fieldDefinitions.Any(d => d.FieldPath != null && d.FieldPath.StartsWith(id + ".")))
                {
                    result[id] = value;
                    continue;
                }
                var plain = Plain(value);
                // A value with nothing present gets no entry in the issue at all, rather than a
                // null one.
                if (plain != null)
                {
                    result[id] = Display(plain);
                }
            }
            return result;
        }

        /// <summary>A value as plain objects: text, number, date, dictionary of properties, or array of items.</summary>
        private static object Plain(FieldValue value)
        {
            var complex = value as FieldComplexValue;
            if (complex != null)
            {
                // An array field becomes an array of its items' plain values with missing items
                // dropped; an array with none left gives null.
                var items = complex.Values.Select(Plain).Where(v => v != null).ToArray();
                return items.Length > 0 ? items : null;
            }
            return value.PresentInResult ? PlainValue(value.Value) : null;
        }

        private static object PlainValue(object value)
        {
            var complex = value as FieldComplexValue;
            if (complex == null)
            {
                return value;
            }
            // A value made of parts becomes a dictionary from each part's field id to its plain
            // value, recursively.
            var result = new Dictionary<string, object>();
            foreach (var part in complex.Values)
            {
                result[part.Field.Id] = PlainValue(part.Value);
            }
            return result;
        }

        /// <summary>The text of a value as the sheet shows it: lists one item a line, objects by their value or name.</summary>
        private static object Display(object value)
        {
            var items = value as object[];
            if (items != null)
            {
                // Each item goes on its own line; nested arrays are joined the same way.
                return string.Join("\n", items.Select(Display));
            }
            var properties = value as Dictionary<string, object>;
            if (properties == null)
            {
                return value;
            }
            // The first of MainValueNames the object has, as text; null if it has none.
            var main = MainValueNames.Where(properties.ContainsKey).Select(n => Convert.ToString(properties[n])).FirstOrDefault();
            object child;
            if (properties.TryGetValue("child", out child))
            {
                // A child is shown on the next line: {"value":"A","child":{"value":"B"}} gives
                // "A\nB".
                main += "\n" + Display(child);
            }
            return main;
        }

        private void AddRequirementPaths(List<JiraIssue> issues, IProgressUpdater updater, string jql)
        {
            // The server's projects are read only while ProjectServiceResult is null, and a list
            // set there beforehand is used as it is. The paths service gets project keys mapped to
            // names.
            var projects = (ProjectServiceResult ?? (ProjectServiceResult = _projectService.GetProjectSummaryListAsync().Result))
                .ToDictionary(p => p.key, p => p.Name);
            var paths = _requirementTreeService.GetRequirementPathByJql(projects, issues, updater, jql).Result;
            foreach (var issue in issues)
            {
                List<string> issuePaths;
                // Issues without a path get no requirementPath entry; several paths go on separate
                // lines.
                if (paths.TryGetValue(issue.GetKey(), out issuePaths))
                {
                    issue["requirementPath"] = string.Join("\n", issuePaths);
                }
            }
        }

        private static string Quote(string value)
        {
            // Wraps a value in double quotes for JQL and escapes quotes inside it: C"D becomes
            // "C\"D".
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }
    }
}
