using dotNETApiForJiraLib.Atlassian;
using dotNETApiForJiraLib.Jira.Analyse;
using dotNETApiForJiraLib.Jira.CreateData;
using dotNETApiForJiraLib.Jira.Data;
using dotNETApiForJiraLib.Jira.Transform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace dotNETApiForJiraLib.Jira
{
    /// <summary>
    /// client for communication with JIRA service.
    /// </summary>
	public class Client
	{
		#region constants
		/// <summary>
		/// All paths are relative and have no leading slash. Uri resolution against _baseUrl then
		/// appends them to the base path, whereas a leading slash would drop a base path such as
		/// /jira.
		/// </summary>
		private const string cPathAttachmentFormat = @"rest/api/2/attachment/{0}";
		/// <summary>
		/// The download path lies outside rest/api; its {0} takes the attachment id as given.
		/// </summary>
		private const string cPathAttachmentDownloadFormat = @"secure/attachment/{0}/general";
		private const string cPathProject = @"rest/api/2/project";
		private const string cPathBacklog = @"rest/agile/1.0/backlog";
		private const string cPathFields = @"rest/api/2/field";
		private const string cPathFilter = @"rest/api/2/filter";
		private const string cPathSearch = @"rest/api/2/search";
		private const string cPathCreateMeta = @"rest/api/2/issue/createmeta";
		private const string cPathIssueAttachmentFormat = @"rest/api/2/issue/{0}/attachments";
		private const string cPathIssueLinkType = @"rest/api/2/issueLinkType";
		private const string cPathIssueType = @"rest/api/2/issuetype";
		private const string cPathIssueLink = @"rest/api/2/issueLink";
		private const string cPathIssue = @"rest/api/2/issue";
		private const string cPathPriority = @"rest/api/2/priority";
		private const string cPathBoard = @"rest/agile/1.0/board";
		private const string cPathSprint = @"rest/agile/1.0/sprint";
		private const string cPathAgileIssue = @"rest/agile/1.0/issue";
		private const string cPathServerInfo = @"rest/api/2/serverInfo";
		private const string cPathUser = @"rest/api/2/user";
		private const string cPathVersion = @"rest/api/2/version";
		private const string cPathComponent = @"rest/api/2/component";
		private const string cPathSuggestions = @"rest/api/2/jql/autocompletedata/suggestions";
		/// <summary>
		/// Remote links whose Type equals this text exactly are returned as Confluence links.
		/// Everything else, including links with no Type, counts as a web link.
		/// </summary>
		private const string cConfluenceApplicationType = "com.atlassian.confluence";
		#endregion constants

		/// <summary>
        /// type of method used for for HTTP communication
        /// </summary>
        public enum Method
        {
            /// <summary>
            /// Public mirror of Atlassian.Client.Method. A member added here also needs a case in
            /// MapMethodToAtlassianMethod, or calls using it throw ArgumentException.
            /// </summary>
            DELETE,
            GET,
            POST,
            PUT
        }
        /// <summary>
        /// Built on first use by GetClient and kept for the life of this object. It takes UserName
        /// and Password as they are at that moment; later changes to them do not reach it.
        /// </summary>
        private dotNETApiForJiraLib.Atlassian.Client _client;
        /// <summary>
        /// Used only for the deletes done through HttpClient. It is built lazily in GetHttpClient
        /// and, like _client, keeps the credentials of its first use.
        /// </summary>
        private HttpClient _HttpClient;
        private readonly Uri _baseUrl;
        /// <summary>
        /// Guards the lazy creation of both clients, so concurrent first calls still share one
        /// instance of each.
        /// </summary>
        private readonly object _theLock = new Object();
        /// <summary>
        /// Both start empty, and the setters refuse empty or whitespace values, so once set they
        /// cannot be cleared.
        /// </summary>
        private string _userName = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// An empty restriction list. GetIssueAsync then adds no fields parameter, so the whole
        /// issue is requested. It is shared and read-only, so no caller can add to it.
        /// </summary>
        private readonly IEnumerable<Field> _noFields =
            new System.Collections.ObjectModel.ReadOnlyCollection<Field>(new Field[0]);

        /// <summary>
        /// creates instance of Client used for communication with JIRA with base URL specified.
        /// </summary>
        /// <param name="baseUrl">base URL for JIRA server, basically http://host/</param>
        public Client(Uri baseUrl)
        {
            if (baseUrl == null)
                throw new ArgumentNullException("baseUrl");
            // The trailing slash is required because Uri resolution replaces the last path segment
            // of a base without one. Example: base path /jira plus rest/api/2/project gives
            // /rest/api/2/project, while /jira/ gives /jira/rest/api/2/project.
            if (!baseUrl.PathAndQuery.EndsWith(@"/"))
                throw new ArgumentException("baseUrl must end with /");
            _baseUrl = baseUrl;
            // Created on demand in GetHttpClient, after the credentials have had a chance to be
            // set.
            _HttpClient = null;
        }
        /// <summary>
        /// JIRA user name
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Null, empty or whitespace names are refused. The stored value is read only when
                // a client is first built.
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("UserName");
                _userName = value;
            }
        }
        /// <summary>
        /// password for JIRA user name
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                // Same rule as UserName; the password reaches the server only through the clients
                // built from it.
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException("Password");
                _password = value;
            }
        }
        /// <summary>
        /// gets JIRA projects that are visible for the user
        /// </summary>
        /// <returns>projects</returns>
        public Task<IEnumerable<Project>> GetProjectsAsync()
		{
			// Nearly every call follows this pattern: fetch an (encoding, stream) pair, turn it
			// into an XML document, then analyse it. Each step reads Result of the one before, and
			// the continuations run whatever the earlier state. A failed request therefore
			// surfaces from the returned task as an AggregateException, possibly nested.
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathProject))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ProjectAnalyser.AnalyseProjects(tXDoc.Result));
		}

		/// <summary>
		/// gets JIRA projects that are visible for the user with expand=description,lead
		/// </summary>
		/// <returns>projects</returns>
		public Task<IEnumerable<Project>> GetProjectsWithPropertiesAsync()
		{
			// expand asks for description and lead on each project; the same analyser reads both
			// forms.
			var relUrl = $"{cPathProject}/?expand=description,lead";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => ProjectAnalyser.AnalyseProjects(tXDoc.Result));
		}

		/// <summary>
		/// gets JIRA project issue types that are visible for the user
		/// </summary>
		/// <returns>projects</returns>
		public Task<IEnumerable<Project>> GetProjectsWithIssueTypesAsync()
		{
			// Only issue types are expanded, not their fields, and no global field list is passed
			// to the analyser.
			var relUrl = $"{cPathCreateMeta}/?expand=projects.issuetypes";
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(
                    tPair.Result.Key,tPair.Result.Value))
                .ContinueWith(tXDoc => ProjectAnalyser.AnalyseIssueMeta(null, tXDoc.Result));
		}

		/// <summary>
		/// gets JIRA fields that are visible for the user
		/// </summary>
		/// <returns>fields</returns>
		public Task<FieldsGlobal> GetFieldsGlobalAsync()
        {
			// Fields go through ConvertToXDocument instead of ConvertToXmlDocument. The filter
			// calls do the same, while all other analysers take an XmlDocument.
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathFields))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FieldsGlobalAnalyser.Analyse(tXDoc.Result));
        }

		/// <summary>
		/// gets project detail
		/// </summary>
		/// <param name="idOrKey">id or key of the project</param>
		/// <returns>project</returns>
		public Task<Project> GetProjectDetailAsync(string idOrKey)
		{
			if (string.IsNullOrWhiteSpace(idOrKey))
				throw new ArgumentException("idOrKey");
			// idOrKey is put into the path as given, without URL encoding. The same holds for the
			// other ids placed in paths below.
			var relUrl = $"{cPathProject}/{idOrKey}";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => ProjectAnalyser.AnalyseProject(tXDoc.Result));
		}

		/// <summary>
		/// gets project component
		/// </summary>
		/// <param name="idOrKey">id or key of the project</param>
		/// <returns>components</returns>
		/// bare component information (id, name, description, lead)
		public Task<IEnumerable<Component>> GetProjectComponentsAsync(string idOrKey)
		{
			if (string.IsNullOrWhiteSpace(idOrKey))
				throw new ArgumentException("idOrKey");
			var relUrl = $"{cPathProject}/{idOrKey}/components";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => ComponentAnalyser.AnalyseComponents(tXDoc.Result));
		}

		/// <summary>
		/// gets project versions
		/// </summary>
		/// <param name="idOrKey">id or key of the project</param>
		/// <returns>versions</returns>
		public Task<IEnumerable<Data.Version>> GetProjectVersionsAsync(string idOrKey)
		{
			if (string.IsNullOrWhiteSpace(idOrKey))
				throw new ArgumentException("idOrKey");
			var relUrl = $"{cPathProject}/{idOrKey}/versions";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => VersionAnalyser.AnalyseVersions(tXDoc.Result));
		}

		/// <summary>
		/// gets issue
		/// </summary>
		/// <param name="fields">fields that can appear int he issue</param>
		/// <param name="issueIdOrKey">id or key of the issue to be obtained</param>
		/// <returns>issue</returns>
		/// this method tries to get all possible fields (typically BIG information)
		public Task<Issue> GetIssueAsync(FieldsGlobal fields, string issueIdOrKey)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentNullException("issueIdOrKey");

            // The empty _noFields list makes the overload below add no fields parameter, so the
            // whole issue is requested.
            return GetIssueAsync(fields, _noFields, issueIdOrKey);
        }

        /// <summary>
        /// gets issue
        /// </summary>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="restricted">fields that should appear in the issue read</param>
        /// <param name="issueIdOrKey">id or key of the issue to be obtained</param>
        /// <returns>issue</returns>
        public Task<Issue> GetIssueAsync(
            FieldsGlobal fields, IEnumerable<Field> restricted, string issueIdOrKey)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (restricted == null)
                throw new ArgumentNullException("restricted");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var sb = new StringBuilder();
            sb.Append(cPathIssue); 
            sb.Append(@"/");
            sb.Append(issueIdOrKey);
            // With no restricted fields the query is omitted entirely. Example: ids summary and
            // status give ?fields=summary,status; the ids are not URL encoded.
            if (restricted.Any())
            {
                sb.Append(@"?fields=");
                var i = -1;
                foreach (var r in restricted)
                {
                    // The counter is -1 before the first field, so a comma is written before every
                    // field except the first.
                    if ((++i) > 0)
                        sb.Append(@",");
                    sb.Append(r.Id);
                }
            }

			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, sb.ToString()))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => IssueAnalyser.Analyse(fields, tXDoc.Result));

        }
        /// <summary>
        /// gets issue link types
        /// </summary>
        /// <returns>issue link types</returns>
        public Task<IEnumerable<IssueLinkType>> GetIssueLinkTypesAsync()
        {
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathIssueLinkType))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => IssueLinkTypeAnalyser.Analyse(tXDoc.Result));

        }
        /// <summary>
        /// gets issue types
        /// </summary>
        /// <returns>issue types</returns>
        /// bare information about issue types without fields
        public Task<IEnumerable<IssueType>> GetIssueTypesAsync()
        {
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathIssueType))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => IssueTypeAnalyser.Analyse(tXDoc.Result));
		}
		/// <summary>
		/// gets issue priorities
		/// </summary>
		/// <returns>priorities</returns>
		public Task<IEnumerable<Priority>> GetPrioritiesAsync()
        {
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathPriority))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => PriorityAnalyser.AnalysePriorities(tXDoc.Result));

		}
		/// <summary>
		/// gets issue priority
		/// </summary>
		/// <param name="id">id of the issue priority</param>
		/// <returns>priority</returns>
		public Task<Priority> GetPriorityAsync(string id)
        {
            // id is appended to the priority path as given, without a check or encoding.
            var relativeUrl = $"{cPathPriority}/{id}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => PriorityAnalyser.AnalysePriority(tXDoc.Result));
        }
        /// <summary>
        /// gets filter according to its id
        /// </summary>
        /// <param name="id">id of the filter</param>
        /// <returns>filter</returns>
        public Task<Filter> GetFilterAsync(int id)
        {
			var relativeUrl = $"{cPathFilter}/{id}";
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FilterAnalyser.AnalyseFilter(tXDoc.Result));
		}

		/// <summary>
		/// gets favourites filters
		/// </summary>
		/// <returns>filters</returns>
		public Task<IEnumerable<Filter>> GetFilterFavouritesAsync()
		{
			var relativeUrl = $"{cPathFilter}/favourite";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => FilterAnalyser.AnalyseFilters(tXDoc.Result));
		}

		/// <summary>
		/// Returns all boards. This only includes boards that the user has permission to view.
		/// </summary>
		/// <param name="projectKeyOrId">filters results to boards that are relevant to a project key or id</param>
		/// <param name="type">filters results to boards of specified types {scrum,kanban}</param>
		/// <param name="name">filters results to boards that match or partially match a certain name</param>
		/// <param name="maxResults">integer for limiting maximum results</param>
		/// <param name="startAt">integer flag to control at what element of the collection the result set starts</param>
		/// <returns>boards</returns>
		public Task<SearchResult<Board>> GetBoardsAsync(
			string projectKeyOrId = null, string type = null, string name = null,
			int maxResults = -1, int startAt = -1)
        {
            // Each parameter is added only when set, with ? before the first and & before the
            // rest. Example: type scrum and startAt 10 give ?type=scrum&startAt=10. A startAt or
            // maxResults of zero or less is left out. type is not URL encoded; the project and
            // name are.
            var queryUrl = string.Empty;
            if (!string.IsNullOrWhiteSpace(projectKeyOrId))
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl)?"?":"&")}projectKeyOrId={System.Web.HttpUtility.UrlEncode(projectKeyOrId)}";
            if (!string.IsNullOrWhiteSpace(type))
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}type={type}";
            if (!string.IsNullOrWhiteSpace(name))
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}name={System.Web.HttpUtility.UrlEncode(name)}";
            if (startAt > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}startAt={startAt}";
            if (maxResults > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}maxResults={maxResults}";

            var relativeUrl = $"{cPathBoard}{queryUrl}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SearchResultAnalyser.AnalyseBoards(tXDoc.Result));
        }

        /// <summary>
        /// Returns all sprints from a board, for a given board Id. This only includes sprints that the user has permission to view.
        /// </summary>
        /// <param name="boardId">the id of the board</param>
        /// <param name="states">optional; specifies that only sprints in provides states should be returned {future,active,closed}</param>
        /// <param name="maxResults">integer for limiting maximum results</param>
        /// <param name="startAt">integer flag to control at what element of the collection the result set starts</param>
        /// <returns>sprints</returns>
        public Task<SearchResult<Sprint>> GetSprintsAsync(
            int boardId, IEnumerable<string> states = null, int maxResults = -1,
            int startAt = -1)
        {
            // Same query scheme as GetBoardsAsync, so a startAt of 0 is not sent.
            var relativeUrl = $"{cPathBoard}/{boardId}/sprint";
            var queryUrl = string.Empty;
            if (startAt > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}startAt={startAt}";
            if (maxResults > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}maxResults={maxResults}";
            // Null or empty states send no state filter. Example: active and future give
            // state=active,future, unencoded.
            if ((states != null)&&(states.Any()))
            {
                var sb = new StringBuilder();
                foreach (var resolution in states)
                {
                    if (sb.Length > 0)
                        sb.Append(@",");
                    sb.Append(resolution);
                }
                queryUrl +=
                    $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}state={sb.ToString()}";
            }
            relativeUrl += queryUrl;
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SearchResultAnalyser.AnalyseSprints(tXDoc.Result));
        }

        /// <summary>
        /// Returns issues in a sprint, for a given sprint Id. This only includes sprints that the user has permission to view.
        /// </summary>
        /// <param name="sprintId">the id of the sprint</param>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="restrictedFields">fields that should appear in the issue read</param>
        /// <param name="jql">optional additional filter using JQL</param>
        /// <param name="maxResults">integer for limiting maximum results</param>
        /// <param name="startAt">integer flag to control at what element of the collection the result set starts</param>
        /// <returns>sprint issues</returns>
        public Task<SearchResult<Issue>> GetSprintIssuesAsync(
            int sprintId, FieldsGlobal fields, IEnumerable<Field> restrictedFields = null,
            string jql = null, int maxResults = -1, int startAt = -1)
        {
            var relativeUrl = $"{cPathSprint}/{sprintId}/issue";
            var queryUrl = string.Empty;
            // Any non-null list adds fields, even an empty one, which then sends fields= with no
            // value. Null leaves the parameter out.
            if (restrictedFields != null)
            {
                var sb = new StringBuilder();
                foreach (var field in restrictedFields)
                {
                    if (sb.Length > 0)
                        sb.Append(@",");
                    sb.Append(field.Id);
                }
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}fields={sb.ToString()}";
            }
            // Only the JQL is URL encoded; field ids and numbers are used as they are.
            if (!string.IsNullOrWhiteSpace(jql))
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}jql={System.Web.HttpUtility.UrlEncode(jql)}";
            if (startAt > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}startAt={startAt}";
            if (maxResults > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}maxResults={maxResults}";
            relativeUrl += queryUrl;
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SearchResultAnalyser.AnalyseIssues(fields, tXDoc.Result));
        }

        /// <summary>
        /// Returns all issues from the board's backlog, for the given board Id. This only includes issues that the user has permission to view.
        /// </summary>
        /// <param name="boardId">the id of the board</param>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="restrictedFields">fields that should appear in the issue read</param>
        /// <param name="jql">optional additional filter using JQL</param>
        /// <param name="maxResults">integer for limiting maximum results</param>
        /// <param name="startAt">integer flag to control at what element of the collection the result set starts</param>
        /// <returns>backlog issues</returns>
        public Task<SearchResult<Issue>> GetBacklogIssuesAsync(
			int boardId, FieldsGlobal fields, IEnumerable<Field> restrictedFields = null,
			string jql = null, int maxResults = -1, int startAt = -1)
        {
            // Built the same way as GetSprintIssuesAsync, against the backlog path of the board.
            var relativeUrl = $"{cPathBoard}/{boardId}/backlog";
            var queryUrl = string.Empty;
            if (restrictedFields != null)
            {
                var sb = new StringBuilder();
                foreach (var field in restrictedFields)
                {
                    if (sb.Length > 0)
                        sb.Append(@",");
                    sb.Append(field.Id);
                }
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}fields={sb.ToString()}";
            }
            if (!string.IsNullOrWhiteSpace(jql))
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}jql={System.Web.HttpUtility.UrlEncode(jql)}";
            if (startAt > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}startAt={startAt}";
            if (maxResults > 0)
                queryUrl += $"{(string.IsNullOrWhiteSpace(queryUrl) ? "?" : "&")}maxResults={maxResults}";
            relativeUrl += queryUrl;
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => SearchResultAnalyser.AnalyseIssues(fields, tXDoc.Result));
		}

		/// <summary>
		/// Move issues to backlog
		/// </summary>
		/// <param name="issueKeysOrIds">the list of issue keys or ids</param>
		/// <returns>result of the task</returns>
		public Task MoveIssuesToBacklogAsync(IEnumerable<string> issueKeysOrIds)
        {
            // The body is built by BacklogTransformer. The response is still parsed, so the task
            // ends only after the body has been read, but its content is dropped.
            var content = dotNETApiForJiraLib.Jira.Transform.BacklogTransformer.MoveIssuesToBacklog(issueKeysOrIds);
            var relativeUrl = $"{cPathBacklog}/issue";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), content)
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

        /// <summary>
        /// Move issues to sprint
        /// </summary>
        /// <param name="sprintId">the id of the sprint</param>
        /// <param name="issueKeysOrIds">the list of issue keys or ids</param>
        /// <returns>result of the task</returns>
        public Task MoveIssuesToSprintAsync(int sprintId, IEnumerable<string> issueKeysOrIds)
        {
            // Same as MoveIssuesToBacklogAsync, posted to the issue path of the sprint.
            var content = dotNETApiForJiraLib.Jira.Transform.SprintTransformer.MoveIssuesToSprint(issueKeysOrIds);
            var relativeUrl = $"{cPathSprint}/{sprintId}/issue";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), content)
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

        /// <summary>
        /// gets issues that are stored in the result of search
        /// </summary>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="jql">search query language (JQL), http://confluence.atlassian.com/display/JIRA/Advanced+Searching</param>
        /// <param name="maxResults">maximum of results that should be obtained</param>
        /// <returns>issues</returns>
        /// this method tries to obtain all possible fields, typically very large information
        public Task<SearchResult<Issue>> GetIssuesAsync(
            FieldsGlobal fields, string jql, int maxResults)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (jql == null)
                throw new ArgumentNullException("jql");
            // -1 for startAt makes the overload it calls leave the parameter out.
            return GetIssuesAsync(fields, jql, maxResults, -1);
        }
        /// <summary>
        /// gets issues that are stored in the result of search
        /// </summary>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="restricted">fields that should appear in the issues read</param>
        /// <param name="jql">search query language (JQL), http://confluence.atlassian.com/display/JIRA/Advanced+Searching</param>
        /// <param name="maxResults">maximum of results that should be obtained</param>
        /// <returns>issues</returns>
        public Task<SearchResult<Issue>> GetIssuesAsync(
            FieldsGlobal fields, IEnumerable<Field> restricted, string jql, int maxResults)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (restricted == null)
                throw new ArgumentNullException("restricted");
            if (jql == null)
                throw new ArgumentNullException("jql");
            // -1 for startAt is passed on to SearchTransformer, which decides how it appears in
            // the body.
            return GetIssuesAsync(fields, restricted, jql, maxResults, -1);
        }
        /// <summary>
        /// gets issues that are stored in the result of search
        /// </summary>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="jql">search query language (JQL), http://confluence.atlassian.com/display/JIRA/Advanced+Searching</param>
        /// <param name="maxResults">maximum of results that should be obtained</param>
        /// <param name="startAt">number of records to be skipped</param>
        /// <returns>issues</returns>
        /// this method tries to obtain all possible fields, typically very large information
        public Task<SearchResult<Issue>> GetIssuesAsync(
            FieldsGlobal fields, string jql, int maxResults, int startAt)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (jql == null)
                throw new ArgumentNullException("jql");
            var sb = new StringBuilder();
            sb.Append(cPathSearch);
            // The JQL is URL encoded. maxResults is sent only above 0, and startAt from 0 up, so 0
            // is sent here although the board and sprint calls skip it.
            sb.AppendFormat(@"?jql={0}", System.Web.HttpUtility.UrlEncode(jql));
            if (maxResults > 0)
                sb.AppendFormat(@"&maxResults={0}", maxResults);
            if (startAt >= 0)
                sb.AppendFormat(@"&startAt={0}", startAt);

            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, sb.ToString()))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SearchResultAnalyser.AnalyseIssues(fields, tXDoc.Result));
        }
        /// <summary>
        /// gets issues that are stored in the result of search
        /// </summary>
        /// <param name="fields">fields that can appear int he issue</param>
        /// <param name="restricted">fields that should appear in the issues read</param>
        /// <param name="jql">search query language (JQL), http://confluence.atlassian.com/display/JIRA/Advanced+Searching</param>
        /// <param name="maxResults">maximum of results that should be obtained</param>
        /// <param name="startAt">number of records to be skipped</param>
        /// <returns>issues</returns>
        public Task<SearchResult<Issue>> GetIssuesAsync(
            FieldsGlobal fields, IEnumerable<Field> restricted,
            string jql, int maxResults, int startAt)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (restricted == null)
                throw new ArgumentNullException("restricted");
            if (jql == null)
                throw new ArgumentNullException("jql");
            // With a restriction list the search goes out as a POST with a JSON body from
            // SearchTransformer, not as a GET query; both use the same search path.
            var json = SearchTransformer.CreateSearch(restricted, jql, maxResults, startAt);
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathSearch), json)
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SearchResultAnalyser.AnalyseIssues(fields, tXDoc.Result));
        }
		/// <summary>
		/// gets issue attachments' info
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <returns>attachment info</returns>
		public Task<AttachmentResult> GetIssueAttachmentsInfoAsync(string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            // Attachments are read through a search limited to one key and the attachment field.
            // The whole JQL is encoded once. Example: ABC-1 gives jql=key+%3d+ABC-1.
            var relativeUrl = $"{cPathSearch}?jql={System.Web.HttpUtility.UrlEncode($"key = {issueIdOrKey}")}&fields=attachment";
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => AttachmentAnalyser.Analyse(tXDoc.Result));
        }
        /// <summary>
        /// gets issue changelog
        /// </summary>
        /// <param name="issueIdOrKey">id or key of the issue</param>
        /// <returns>issue changelog</returns>
        public Task<ChangeLog> GetIssueChangeLogAsync(string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            // fields=key keeps the issue body to its key, while expand=changelog adds the history
            // the analyser reads.
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/?fields=key&expand=changelog";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ChangeLogAnalyser.Analyse(tXDoc.Result));
        }
        /// <summary>
        /// gets issue comments
        /// </summary>
        /// <param name="issueIdOrKey">id or key of the issue</param>
        /// <returns>issue comments</returns>
        public Task<CommentsResult> GetIssueCommentsAsync(string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/comment";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => CommentAnalyser.Analyse(tXDoc.Result));
        }

		/// <summary>
		/// gets issue comment
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="commentId">id of the comment</param>
		/// <returns>issue comment</returns>
		public Task<Comment> GetIssueCommentAsync(string issueIdOrKey, string commentId)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            if (string.IsNullOrWhiteSpace(commentId))
                throw new ArgumentException("commentId");
            var relativeUrl = UrlForComment(issueIdOrKey, commentId);
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => CommentAnalyser.AnalyseComment(tXDoc.Result));
        }

        /// <summary>
        /// Gets project/issue type/field meta for all projects that the user has permission to create issues in.
        /// </summary>
        /// <param name="fields">global fields in JIRA</param>
        /// <returns>list of projects with only some fields filled</returns>
        public Task<IEnumerable<Project>> GetIssueMetaAsync(FieldsGlobal fields)
        {
            // Unlike GetProjectsWithIssueTypesAsync, this expands the fields of each issue type
            // and passes the global field list to the analyser.
            var relativeUrl = $"{cPathCreateMeta}/?expand=projects.issuetypes.fields";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ProjectAnalyser.AnalyseIssueMeta(fields, tXDoc.Result));
        }

		/// <summary>
		/// Gets project/issue type/field meta for a specific project that the user has permission to create issues in.
		/// </summary>
		/// <param name="fields">global fields in JIRA</param>
		/// <param name="projectIdOrKey">id or key of the project</param>
		/// <returns>project with only some fields filled</returns>
		public Task<Project> GetIssueMetaAsync(FieldsGlobal fields, string projectIdOrKey)
        {
            // projectIdOrKey goes into projectKeys unencoded. When no project comes back,
            // FirstOrDefault makes the result null instead of throwing.
            var relativeUrl = $"{cPathCreateMeta}/?expand=projects.issuetypes.fields&projectKeys={projectIdOrKey}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ProjectAnalyser.AnalyseIssueMeta(fields, tXDoc.Result))
                .ContinueWith(tEnum => tEnum.Result.FirstOrDefault());
        }

        /// <summary>
        /// Returns the meta for editing an issue.
        /// This API will returned the editable fields for an issue. 
        /// That is, the fields that the currently authenticated user has permission to edit.
        /// </summary>
        /// <param name="fields">global fields in JIRA</param>
        /// <param name="issueIdOrKey">issue id or key</param>
        /// <returns>project with fields that can be read from client</returns>
        public Task<IEnumerable<MetaField>> GetIssueEditMetaAsync(FieldsGlobal fields, string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/editmeta";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => MetaFieldAnalyser.Analyse(fields, tXDoc.Result));
        }
        /// <summary>
        /// gets current issue transitions
        /// </summary>
        /// <param name="issueIdOrKey">id or key of the issue</param>
        /// <returns>available issue transitions</returns>
        public Task<IEnumerable<Transition>> GetIssueTransitionsAsync(string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/transitions";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => TransitionAnalyser.Analyse(tXDoc.Result));
        }
        /// <summary>
        /// gets current issue transitions with required fields
        /// </summary>
        /// <param name="fields">global fields for JIRA</param>
        /// <param name="issueIdOrKey">id or key of the issue</param>
        /// <returns>available issue transitions with required fields</returns>
        public Task<IEnumerable<Transition>> GetIssueTransitionsDetailAsync(
            FieldsGlobal fields, string issueIdOrKey)
        {
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            // expand=transitions.fields adds the field data read by the analyser overload that
            // takes fields; GetIssueTransitionsAsync asks without it.
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/transitions?expand=transitions.fields";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => TransitionAnalyser.Analyse(fields, tXDoc.Result));
        }

        /// <summary>
        /// gets current component
        /// </summary>
        /// <param name="componentId">id of the component</param>
        /// <returns>available component</returns>
        public Task<Component> GetComponentAsync(string componentId)
        {
            if (string.IsNullOrWhiteSpace(componentId))
                throw new ArgumentException("componentId");
            var relativeUrl = $"{cPathComponent}/{componentId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ComponentAnalyser.AnalyseComponent(tXDoc.Result));
        }

		/// <summary>
		/// gets current version
		/// </summary>
		/// <param name="versionId">id of the version</param>
		/// <returns>available version</returns>
		public Task<Data.Version> GetVersionAsync(string versionId)
        {
            if (string.IsNullOrWhiteSpace(versionId))
                throw new ArgumentException("versionId");
            var relativeUrl = $"{cPathVersion}/{versionId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => VersionAnalyser.AnalyseVersion(tXDoc.Result));
        }

		/// <summary>
		/// delete the board with the ID of the boardId
		/// </summary>
		/// <param name="boardId">id of the board</param>
		/// <returns>result of the task</returns>
		public Task DeleteBoardAsync(string boardId)
        {
            if (string.IsNullOrWhiteSpace(boardId))
                throw new ArgumentException("boardId");
            var relativeUrl = $"{cPathBoard}/{boardId}";
			return
				GetClient()
					.ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
					.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		/// <summary>
		/// executes transition on existing JIRA issue
		/// </summary>
		/// <param name="transition">transition to be executed</param>
		/// <param name="data">data for the transition</param>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <returns>result of the task</returns>
		public Task TransitionIssueAsync(
			Transition transition, TransitionData.TransitionIssue data, string issueIdOrKey)
        {
            if (transition == null)
                throw new ArgumentNullException("transition");
            if (data == null)
                throw new ArgumentNullException("data");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentNullException("issueIdOrKey");
            var url = $"{cPathIssue}/{issueIdOrKey}/transitions";
			// The JSON is built in a task from Task.Factory.StartNew. The next step then blocks
			// its thread on ExecuteAsync(...).Result until the response arrives. Errors from the
			// transformer or the request come out as an AggregateException when the following step
			// reads Result.
			var result = Task.Factory.StartNew(
				() => TransitionTransformer.CreateIssueTransition(transition, data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.POST, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}

		/// <summary>
		/// creates a new issue link between two issues
		/// </summary>
		/// <param name="data">data to create the issue</param>
		/// <returns>result of the task</returns>
		public Task CreateAsync(CreateIssueLink data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
			// The link body is built before the request starts; the response is parsed but not
			// returned.
			return
				GetClient()
					.ExecuteAsync(
						Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathIssueLink),
						IssueLinkTransformer.CreateIssueLink(data))
					.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		/// <summary>
		/// add comment to the issue
		/// </summary>
		/// <param name="data">comment to be created</param>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <returns>comment</returns>
		public Task<Comment> CreateAsync(CreateComment data, string issueIdOrKey)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/comment";
            // The created comment is read back from the response body, not taken from data.
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), CommentTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => CommentAnalyser.AnalyseComment(tXDoc.Result));
        }
		/// <summary>
		/// add component to the issue
		/// </summary>
		/// <param name="data">component to be created</param>
		/// <returns>comment</returns>
		public Task<Component> CreateAsync(CreateComponent data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            var relativeUrl = $"{cPathComponent}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), ComponentTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ComponentAnalyser.AnalyseComponent(tXDoc.Result));
        }
		/// <summary>
		/// add version to the issue
		/// </summary>
		/// <param name="data">component to be created</param>
		/// <returns>comment</returns>
		public Task<Data.Version> CreateAsync(CreateVersion data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            var relativeUrl = $"{cPathVersion}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), VersionTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => VersionAnalyser.AnalyseVersion(tXDoc.Result));
        }
		/// <summary>
		/// add project to the issue
		/// </summary>
		/// <param name="data">project to be created</param>
		/// <returns>project</returns>
		public Task<Project> CreateAsync(CreateProject data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            // The analysed project is handed to data.ProcessResponse, and whatever that returns
            // becomes the result of the task.
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathProject), ProjectTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => data.ProcessResponse(ProjectAnalyser.AnalyseProject(tXDoc.Result)));
        }
		/// <summary>
		/// add sprint to the board
		/// </summary>
		/// <param name="data">sprint to be created</param>
		/// <returns>sprint</returns>
		public Task<Sprint> CreateAsync(CreateSprint data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            // The created sprint is read back from the response body.
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathSprint), SprintTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => SprintAnalyser.AnalyseSprint(tXDoc.Result));
        }

        /// <summary>
        /// Rank issues before given issue.
        /// </summary>
        /// <param name="rankedIssueKeysOrIds">Keys or IDs of issues to be ranked before given issue.</param>
        /// <param name="issueKeyOrId">Key or ID of issue.</param>
        /// <param name="rankCustomFieldId">ID of rank field.</param>
        /// <returns>result of the task</returns>
        public Task RankIssuesBeforeIssueAsync(
            IEnumerable<string> rankedIssueKeysOrIds, string issueKeyOrId, int rankCustomFieldId = -1)
        {
            // rankCustomFieldId is forwarded unchanged, so IssueTransformer decides how -1 is
            // treated. Both rank calls PUT to the same path; only the transformer differs.
            var relativeUrl = $"{cPathAgileIssue}/rank";
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.PUT,
                new Uri(_baseUrl, relativeUrl),
                IssueTransformer.RankIssuesBeforeIssue(rankedIssueKeysOrIds, issueKeyOrId, rankCustomFieldId))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		/// <summary>
		/// Rank issues after given issue.
		/// </summary>
		/// <param name="rankedIssueKeysOrIds">Keys or IDs of issues to be ranked after given issue.</param>
		/// <param name="issueKeyOrId">Key or ID of issue.</param>
		/// <param name="rankCustomFieldId">ID of rank field.</param>
		/// <returns>result of the task</returns>
		public Task RankIssuesAfterIssueAsync(
            IEnumerable<string> rankedIssueKeysOrIds, string issueKeyOrId, int rankCustomFieldId = -1)
        {
            var relativeUrl = $"{cPathAgileIssue}/rank";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.PUT,
                new Uri(_baseUrl, relativeUrl),
                IssueTransformer.RankIssuesAfterIssue(rankedIssueKeysOrIds, issueKeyOrId, rankCustomFieldId))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }
		/// <summary>
		/// add filter to JIRA
		/// </summary>
		/// <param name="data">filter to be created</param>
		/// <returns>created filter</returns>
		public Task<Filter> CreateAsync(CreateFilter data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            // The new filter is read back through ConvertToXDocument, like the other filter calls.
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathFilter), FilterTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FilterAnalyser.AnalyseFilter(tXDoc.Result));
        }
		/// <summary>
		/// Adding Filter Global Share Permission.
		/// </summary>
		/// <param name="filterId">filter ID</param>
		/// <param name="data">data for share permission</param>
		/// <returns>list of filter share permissions</returns>
		public Task<IEnumerable<FilterSharePermission>> AddFilterSharePermissionAsync(
            int filterId, CreateFilterSharePermission data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            var relativeUrl = $"{cPathFilter}/{filterId}/permission";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST,
                new Uri(_baseUrl, relativeUrl),
                FilterTransformer.CreateFilterSharePermission(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FilterAnalyser.AnalyseFilterSharePermissions(tXDoc.Result));
        }
		/// <summary>
		/// Adding Filter Global Share Permission.
		/// </summary>
		/// <param name="filterId">ID of filter</param>
		/// <param name="data">data for share permission</param>
		/// <returns>list of filter share permissions</returns>
		public Task<IEnumerable<FilterSharePermission>> AddFilterSharePermissionAsync(
            int filterId, FilterSharePermission data)
        {
            // This overload re-sends an existing permission; UpdateAsync(Filter) uses it to put
            // permissions back.
            if (data == null)
                throw new ArgumentNullException("data");
            var relativeUrl = $"{cPathFilter}/{filterId}/permission";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.POST,
                new Uri(_baseUrl, relativeUrl),
                FilterTransformer.FilterSharePermission(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FilterAnalyser.AnalyseFilterSharePermissions(tXDoc.Result));

        }

		/// <summary>
		/// Deleting Filter Global Share Permission.
		/// </summary>
		/// <param name="filterId">ID of filter</param>
		/// <param name="sharePermissionId">ID of share permission to delete</param>
		/// <returns>result of the task</returns>
		public Task RemoveFilterSharePermissionAsync(int filterId, int sharePermissionId)
        {
            var relativeUrl = $"{cPathFilter}/{filterId}/permission/{sharePermissionId}";
            // This goes through HttpClient, not the Atlassian client. The relative path resolves
            // against BaseAddress, and EnsureSuccessStatusCode turns a non-success status into an
            // HttpRequestException inside the returned task.
            return GetHttpClient().DeleteAsync(relativeUrl).ContinueWith(t => t.Result.EnsureSuccessStatusCode());
        }

		/// <summary>
		/// Blocks the calling thread. It deletes the first permission and reads the filter again
		/// each time, instead of walking one list, so the loop ends only once the server reports
		/// none left. A failed delete or read ends it with an AggregateException.
		/// </summary>
		private void RemoveAllFilterSharePermissions(int filterId)
		{
			var filter = GetFilterAsync(filterId).Result;
			while (filter.SharePermissions.Any())
			{
				RemoveFilterSharePermissionAsync(filterId, filter.SharePermissions.First().Id).Wait();
				filter = GetFilterAsync(filterId).Result;
			}
		}

		/// <summary>
		/// updates existing comment in JIRA
		/// </summary>
		/// <param name="data">comment to be updated</param>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="commentId">id of the comment</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(CreateComment data, string issueIdOrKey, string commentId)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            if (string.IsNullOrWhiteSpace(commentId))
                throw new ArgumentException("commentId");
            var url = UrlForComment(issueIdOrKey, commentId);
			var result = Task.Factory.StartNew(
				() => CommentTransformer.Create(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.PUT, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}
		/// <summary>
		/// updates existing component in JIRA
		/// </summary>
		/// <param name="data">component to be created</param>
		/// <param name="componentId">id of the component</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(CreateComponent data, string componentId)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (componentId == null)
                throw new ArgumentNullException("componentId");
            var url = $"{cPathComponent}/{componentId}";
			// Same blocking chain as TransitionIssueAsync, with the body from ComponentTransformer
			// sent by PUT.
			var result = Task.Factory.StartNew(
				() => ComponentTransformer.Create(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.PUT, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}

		/// <summary>
		/// updates version
		/// </summary>
		/// <param name="data">version to be created</param>
		/// <param name="versionId">id of the version</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(CreateVersion data, string versionId)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (versionId == null)
                throw new ArgumentNullException("versionId");
            var url = $"{cPathVersion}/{versionId}";
			var result = Task.Factory.StartNew(
				() => VersionTransformer.Create(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.PUT, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}
		/// <summary>
		/// updates existing project in JIRA
		/// </summary>
		/// <param name="data">project to be created</param>
		/// <param name="projectId">id of the project</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(CreateProject data, string projectId)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (string.IsNullOrWhiteSpace(projectId))
                throw new ArgumentException("projectId");
            var url = $"{cPathProject}/{projectId}";
			var result = Task.Factory.StartNew(
				() => ProjectTransformer.Create(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.PUT, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}
		/// <summary>
		/// updates existing filter in JIRA
		/// </summary>
		/// <param name="data">filter to be updated</param>
		/// <param name="filterId">id of the filter</param>
		/// <returns>updated filter</returns>
		public Task<Filter> UpdateAsync(Filter data, string filterId)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (string.IsNullOrWhiteSpace(filterId))
                throw new ArgumentException("filterId");
            var relativeUrl = $"{cPathFilter}/{filterId}";
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.PUT, new Uri(_baseUrl, relativeUrl), FilterTransformer.Create(data))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => FilterAnalyser.AnalyseFilter(tXDoc.Result))
                .ContinueWith(tFilter =>
                {
					// Null SharePermissions leaves the permissions of the filter alone. Any other
					// list, even an empty one, replaces them: all current ones are removed, then
					// each given one is added, one blocking call at a time.
					if (data.SharePermissions != null)
					{
						RemoveAllFilterSharePermissions(Convert.ToInt32(tFilter.Result.Id));
						data.SharePermissions.ToList().ForEach(permission => AddFilterSharePermissionAsync(Convert.ToInt32(tFilter.Result.Id), permission).Wait());
					}
					// The filter returned is the one read from the PUT response, before
					// permissions were removed and re-added, so its SharePermissions can differ
					// from the final state on the server.
					return tFilter.Result;
				});
        }
		/// <summary>
		/// updates sprint
		/// </summary>
		/// <param name="data">sprint to be updated</param>
		/// <param name="sprintId">id of the sprint</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(Sprint data, string sprintId)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (string.IsNullOrWhiteSpace(sprintId))
                throw new ArgumentException("sprintId");
            var url = $"{cPathSprint}/{sprintId}";

			// This update is sent with POST, while the other updates here use PUT.
			var result = Task.Factory.StartNew(
				() => SprintTransformer.Update(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.POST, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}

		/// <summary>
		/// Delete an issue.
		/// </summary>
		/// <param name="issueIdOrKey">ID or Key of issue to delete.</param>
		/// <returns>result of the task</returns>
		public Task DeleteIssue(string issueIdOrKey)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            var relativeUrl = $"{cPathIssue}/{issueIdOrKey}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// delete comment in the issue
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="commentId">id of the comment</param>
		/// <returns>result of the task</returns>
		public Task DeleteIssueCommentAsync(string issueIdOrKey, string commentId)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            if (string.IsNullOrWhiteSpace(commentId))
                throw new ArgumentException("commentId");
            var relativeUrl = UrlForComment(issueIdOrKey, commentId);
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// deletes componnet in the issue
		/// </summary>
		/// <param name="componentId">id of the component</param>
		/// <returns>result of the task</returns>
		public Task DeleteComponentAsync(string componentId)
        {
            if (string.IsNullOrWhiteSpace(componentId))
                throw new ArgumentException("componentId");
            var relativeUrl = $"{cPathComponent}/{componentId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// deletes version in the issue
		/// </summary>
		/// <param name="versionId">id of the version</param>
		/// <returns>result of the task</returns>
		public Task DeleteVersionAsync(string versionId)
        {
            if (string.IsNullOrWhiteSpace(versionId))
                throw new ArgumentException("versionId");
            var relativeUrl = $"{cPathVersion}/{versionId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// deletes sprint from the board
		/// </summary>
		/// <param name="sprintId">id of the sprint</param>
		/// <returns>result of the task</returns>
		public Task DeleteSprintAsync(string sprintId)
        {
            if (string.IsNullOrWhiteSpace(sprintId))
                throw new ArgumentException("sprintId");
            var relativeUrl = $"{cPathSprint}/{sprintId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }
		/// <summary>
		/// deletes issue link in the issue
		/// </summary>
		/// <param name="issueLinkId">id of the issue link</param>
		/// <returns>result of the task</returns>
		public Task DeleteIssueLinkAsync(string issueLinkId)
        {
            if (string.IsNullOrWhiteSpace(issueLinkId))
                throw new ArgumentException("issueLinkId");
            var relativeUrl = $"{cPathIssueLink}/{issueLinkId}";
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, relativeUrl))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// creates new issue
		/// </summary>
		/// <param name="data">issue to be created</param>
		/// <returns>created issue</returns>
		public Task<CreateIssueResult> CreateAsync(CreateIssue data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

			// Same blocking chain as TransitionIssueAsync; the response is analysed into a
			// CreateIssueResult.
			var result = Task.Factory.StartNew(
				() => IssueTransformer.CreateIssue(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.POST, new Uri(_baseUrl, cPathIssue), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value)).
				ContinueWith(tXDoc => IssueAnalyser.AnalyseIssueCreateModify(tXDoc.Result));
			return result;
		}
		/// <summary>
		/// updates existing JIRA issue
		/// </summary>
		/// <param name="data">issue to be updated</param>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <returns>result of the task</returns>
		public Task UpdateAsync(CreateIssue data, string issueIdOrKey)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (issueIdOrKey == null)
                throw new ArgumentNullException("issueIdOrKey");
            var url = $"{cPathIssue}/{issueIdOrKey}";
			// The update body comes from the same CreateIssue transformer as creation.
			// issueIdOrKey is only checked for null.
			var result = Task.Factory.StartNew(
				() => IssueTransformer.CreateIssue(data)).
				ContinueWith(
					tJson => GetClient().ExecuteAsync(
						Atlassian.Client.Method.PUT, new Uri(_baseUrl, url), tJson.Result).Result).
				ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
			return result;
		}
		/// <summary>
		/// uploads attachment to JIRA
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="content">content to be uploaded</param>
		/// <param name="mimeType">mime type of the content</param>
		/// <param name="fileName">name of the file</param>
		/// <returns>result of the task</returns>
		public Task UploadAttachmentAsync(
            string issueIdOrKey, Stream content, string mimeType, string fileName)
        {
            if (string.IsNullOrWhiteSpace(issueIdOrKey))
                throw new ArgumentException("issueIdOrKey");
            if (content == null)
                throw new ArgumentNullException("content");
            if (string.IsNullOrWhiteSpace(mimeType))
                throw new ArgumentException("mimeType");
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("fileName");
            var relativeUrl = string.Format(cPathIssueAttachmentFormat, issueIdOrKey);
            return GetClient()
                .ExecuteUploadAsync(Atlassian.Client.Method.POST, new Uri(_baseUrl, relativeUrl), content, mimeType, fileName)
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
        }
        /// <summary>
        /// deletes attachment from JIRA
        /// </summary>
        /// <param name="attachmentId">id of the attachment to be deleted</param>
        /// <returns>result of the task</returns>
        public Task DeleteAttachmentAsync(long attachmentId)
        {
            // Ids of zero or less are refused before any request.
            if (attachmentId <= 0)
                throw new ArgumentException("attachmentId");
            var relativeResult = string.Format(cPathAttachmentFormat, attachmentId);
            // Like RemoveFilterSharePermissionAsync, this uses HttpClient and faults on a
            // non-success status.
            return GetHttpClient().DeleteAsync(relativeResult).ContinueWith(t => t.Result.EnsureSuccessStatusCode());
        }
        /// <summary>
        /// downloads attachment from JIRA
        /// </summary>
        /// <param name="attachmentId">id of the attachment to be downloaded</param>
        /// <returns>attachment encoding and stream</returns>
        public Task<KeyValuePair<Encoding, Stream>> DownloadAttachmentAsync(string attachmentId)
        {
            if (string.IsNullOrWhiteSpace(attachmentId))
                throw new ArgumentException("attachmentId");
            var relativeResult = string.Format(cPathAttachmentDownloadFormat, attachmentId);
            // The raw pair is returned without parsing. The caller receives the stream and must
            // dispose of it.
            return GetClient().ExecuteAsync(
                Atlassian.Client.Method.GET,
                new Uri(_baseUrl, relativeResult));
        }
		/// <summary>
		/// gets server information
		/// </summary>
		/// <returns>server information</returns>
		public Task<ServerInfo> GetServerInfoAsync()
        {
			return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathServerInfo))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc => ServerInfoAnalyser.Analyse(tXDoc.Result));
        }
        /// <summary>
		/// gets user according to its unique name
		/// </summary>
		/// <param name="name">unique user name</param>
		/// <returns>user</returns>
		public Task<User> GetUserByNameAsync(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            // Trim followed by IsNullOrEmpty rejects whitespace names, as IsNullOrWhiteSpace does
            // elsewhere.
            if (string.IsNullOrEmpty(name.Trim()))
                throw new ArgumentException("name");
            var url = string.Format("{0}?username={1}", cPathUser, System.Web.HttpUtility.UrlEncode(name));
            return GetClient()
                .ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, url))
                .ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
                .ContinueWith(tXDoc =>
                    UserAnalyser.AnalyseUser(tXDoc.Result.SelectSingleNode("atlassian/data")));
        }

		/// <summary>
		/// gets issue comments from the given position on; the result names the issue
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="startAt">index of the first comment</param>
		/// <param name="isCloud">whether the server is a Jira Cloud</param>
		/// <returns>issue comments</returns>
		public Task<CommentsResult> GetIssueCommentsAsync(string issueIdOrKey, int startAt, bool isCloud)
		{
			if (string.IsNullOrWhiteSpace(issueIdOrKey))
				throw new ArgumentException("issueIdOrKey");
			// startAt is always sent, 0 included, and its range is not checked.
			var relativeUrl = $"{cPathIssue}/{issueIdOrKey}/comment?startAt={startAt}";
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, relativeUrl))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc =>
				{
					var result = CommentAnalyser.Analyse(tXDoc.Result);
					// IssueKey is set to the argument as passed, so it holds an id when the method
					// is called with an id.
					result.IssueKey = issueIdOrKey;
					return result;
				});
		}

		/// <summary>
		/// gets the remote links of an issue, split into web links and Confluence links
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <returns>the links</returns>
		public Task<RemoteLink> GetIssueWebLinksAsync(string issueIdOrKey)
		{
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, UrlForRemoteLink(issueIdOrKey, null)))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc =>
				{
					// Each atlassian/data node becomes one link. The type comparisons are exact
					// and case-sensitive, and every link lands in exactly one of the two lists.
					var links = tXDoc.Result.SelectNodes("atlassian/data").Cast<XmlNode>().Select(IssueWebLinkAnalyser.Analyse).ToList();
					return new RemoteLink
					{
						WebLinks = links.Where(l => l.Type != cConfluenceApplicationType).ToList(),
						ConfluenceLinks = links.Where(l => l.Type == cConfluenceApplicationType).ToList()
					};
				});
		}

		/// <summary>
		/// adds a remote link to an issue
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="link">the link</param>
		/// <param name="isConfluenceLink">whether the link is a Confluence page</param>
		/// <returns>result of the task</returns>
		public Task AddIssueWebLinkAsync(string issueIdOrKey, IssueWebLink link, bool isConfluenceLink)
		{
			// A null linkId gives the collection path, so the POST adds a new link.
			return SendIssueWebLinkAsync(Atlassian.Client.Method.POST, issueIdOrKey, null, link, isConfluenceLink);
		}

		/// <summary>
		/// changes a remote link of an issue
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="link">the link, with its id</param>
		/// <param name="isConfluenceLink">whether the link is a Confluence page</param>
		/// <returns>result of the task</returns>
		public Task UpdateIssueWebLinkAsync(string issueIdOrKey, IssueWebLink link, bool isConfluenceLink)
		{
			if (link == null)
				throw new ArgumentNullException("link");
			return SendIssueWebLinkAsync(Atlassian.Client.Method.PUT, issueIdOrKey, link.Id, link, isConfluenceLink);
		}

		/// <summary>
		/// deletes a remote link of an issue
		/// </summary>
		/// <param name="issueIdOrKey">id or key of the issue</param>
		/// <param name="linkId">id of the link</param>
		/// <returns>result of the task</returns>
		public Task DeleteIssueWebLinkAsync(string issueIdOrKey, string linkId)
		{
			if (string.IsNullOrWhiteSpace(linkId))
				throw new ArgumentException("linkId");
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.DELETE, new Uri(_baseUrl, UrlForRemoteLink(issueIdOrKey, linkId)))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		private Task SendIssueWebLinkAsync(Atlassian.Client.Method method, string issueIdOrKey, string linkId, IssueWebLink link, bool isConfluenceLink)
		{
			if (link == null)
				throw new ArgumentNullException("link");
			// The null check also covers AddIssueWebLinkAsync, which passes link on unchecked.
			return GetClient()
				.ExecuteAsync(method, new Uri(_baseUrl, UrlForRemoteLink(issueIdOrKey, linkId)), IssueWebLinkTransformer.CreateIssueWebLink(link, isConfluenceLink))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		private static string UrlForRemoteLink(string issueIdOrKey, string linkId)
		{
			if (string.IsNullOrWhiteSpace(issueIdOrKey))
				throw new ArgumentException("issueIdOrKey");
			// Example: ABC-1 with no link id gives rest/api/2/issue/ABC-1/remotelink; with id 10
			// it gives .../remotelink/10. Both ids go in unencoded.
			return string.IsNullOrEmpty(linkId) ? $"{cPathIssue}/{issueIdOrKey}/remotelink" : $"{cPathIssue}/{issueIdOrKey}/remotelink/{linkId}";
		}

		/// <summary>
		/// gets the labels in use, as the JQL auto completion suggests them
		/// </summary>
		/// <returns>the labels</returns>
		public Task<IEnumerable<Labels>> GetLabelsAsync()
		{
			// Labels and assignee suggestions share one endpoint and one analyser, so both come
			// back as Labels.
			return GetSuggestionsAsync("fieldName=labels");
		}

		/// <summary>
		/// gets the users the JQL auto completion suggests as assignee for the text typed
		/// </summary>
		/// <param name="query">the text typed</param>
		/// <returns>the suggested users</returns>
		public Task<IEnumerable<Labels>> GetAssingneeListsAsync(string query)
		{
			// A null query is sent as an empty value; the typed text is URL encoded.
			return GetSuggestionsAsync("fieldName=assignee&fieldValue=" + System.Web.HttpUtility.UrlEncode(query ?? string.Empty));
		}

		private Task<IEnumerable<Labels>> GetSuggestionsAsync(string query)
		{
			// query is appended after ? as it is, so callers must pass it already encoded.
			return GetClient()
				.ExecuteAsync(Atlassian.Client.Method.GET, new Uri(_baseUrl, cPathSuggestions + "?" + query))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value))
				.ContinueWith(tXDoc => LabelAnalyser.AnalyseLabels(tXDoc.Result));
		}

		/// <summary>
		/// calles any JIRA API through received URL expecting XML response
		/// </summary>
		/// <param name="method">method used</param>
		/// <param name="urlAddon">url addon to the base</param>
		/// <returns>XML document obtained</returns>
		public Task<XmlDocument> GenericForXmlAsync(
			Method method,  string urlAddon)
		{
			// A null or whitespace urlAddon resolves to the base URL itself. urlAddon is not
			// encoded and may carry its own query. An absolute URL replaces the base entirely, as
			// Uri resolution does.
			var url = string.IsNullOrWhiteSpace(urlAddon) ? string.Empty : urlAddon;
			return GetClient().ExecuteAsync(MapMethodToAtlassianMethod(method), new Uri(_baseUrl, url))
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));

		}

		/// <summary>
		/// Calls any JIRA API expecting string response.
		/// </summary>
		/// <param name="method">method used</param>
		/// <param name="urlAddon">url addon to the base</param>
		/// <returns>response as string</returns>
		public Task<string> GenericForStringAsync(
	        Method method, string urlAddon)
        {
            var url = string.IsNullOrWhiteSpace(urlAddon) ? string.Empty : urlAddon;
            return GetClient().ExecuteAsync(MapMethodToAtlassianMethod(method), new Uri(_baseUrl, url))
                                    .ContinueWith(tPair => StreamToString.ConvertToString(tPair.Result.Key, tPair.Result.Value));
        }

		/// <summary>
		/// calles any JIRA API through received URL expecting XML response and with a body
		/// </summary>
		/// <param name="method">method used</param>
		/// <param name="urlAddon">url addon to the base</param>
		/// <param name="bodyContent">content to be transferred in the body</param>
		/// <returns>XML document obtained</returns>
		public Task<XmlDocument> GenericWithBodyForXmlAsync(
			Method method, string urlAddon, string bodyContent)
		{
			var url = string.IsNullOrWhiteSpace(urlAddon) ? string.Empty : urlAddon;
			// A null body is sent as an empty string rather than as no body.
			var content = bodyContent ?? string.Empty;
			return GetClient().ExecuteAsync(MapMethodToAtlassianMethod(method), new Uri(_baseUrl, url), content)
				.ContinueWith(tPair => JsonStreamToXml.ConvertToXmlDocument(tPair.Result.Key, tPair.Result.Value));
		}

		/// <summary>
		/// Calls any JIRA API expecting string response and with a body.
		/// </summary>
		/// <param name="method">method used</param>
		/// <param name="urlAddon">url addon to the base</param>
		/// <param name="bodyContent">content to be transferred in the body</param>
		/// <returns>response as string</returns>
		public Task<string> GenericWithBodyForStringAsync(
			Method method, string urlAddon, string bodyContent)
		{
			var url = string.IsNullOrWhiteSpace(urlAddon) ? string.Empty : urlAddon;
			var content = bodyContent ?? string.Empty;
			// Same as GenericWithBodyForXmlAsync, but returns the response text.
			var ret =  GetClient().ExecuteAsync(MapMethodToAtlassianMethod(method), new Uri(_baseUrl, url), content)
				.ContinueWith(tPair => StreamToString.ConvertToString(tPair.Result.Key, tPair.Result.Value));
			return ret;
		}

		private static Atlassian.Client.Method MapMethodToAtlassianMethod(Method m)
		{
			switch (m)
			{
				case Method.DELETE:
					return Atlassian.Client.Method.DELETE;
				case Method.GET:
					return Atlassian.Client.Method.GET;
				case Method.POST:
					return Atlassian.Client.Method.POST;
				case Method.PUT:
					return Atlassian.Client.Method.PUT;
				default:
					// Reached only for values outside the enum, such as a cast integer, since
					// every declared member has a case.
					throw new ArgumentException("unmapped JiraClient method to Atlassian method");
			}
		}
		private dotNETApiForJiraLib.Atlassian.Client GetClient()
		{
			// Under the lock, concurrent first callers get the same instance. The credentials are
			// copied at creation, so setting UserName or Password later has no effect on this
			// client.
			lock (_theLock)
			{
				if (_client != null)
					return _client;
				_client = new dotNETApiForJiraLib.Atlassian.Client
				{
					UserName = _userName,
					Password = _password
				};
				return _client;
			}
		}

		/// <summary>
		/// Implemented in order to support delete on collections, provide a common way to delete
		/// a plethora of different things from the server requires use of the HttpClient object
		/// which needs to support async/await, etc.  Current client was constucted to populare
		/// collections and its methods do not support these capabilities (no delete or get lists available)
		/// </summary>
		/// <returns>HTTP client with basic authorization set</returns>
		private HttpClient GetHttpClient()
		{
			lock (_theLock)
			{
				if (_HttpClient == null)
				{
					// The Basic header is built once from UserName:Password as UTF-8 in Base64.
					// Example: user a and password b give a:b, sent as Basic YTpi.
					var pair = string.Format("{0}:{1}", UserName, Password);

					_HttpClient = new HttpClient();
					// BaseAddress ends with /, as the constructor enforces, so relative delete
					// paths are appended to it.
					_HttpClient.BaseAddress = _baseUrl;
					_HttpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Basic {0}", Convert.ToBase64String(Encoding.UTF8.GetBytes(pair))));

				}
				return _HttpClient;
			}
		}

		private static string UrlForComment(string issueIdOrKey, string commentId)
		{
			// No checks here; every caller validates both ids first.
			return $"{cPathIssue}/{issueIdOrKey}/comment/{commentId}";
		}
	}
}
