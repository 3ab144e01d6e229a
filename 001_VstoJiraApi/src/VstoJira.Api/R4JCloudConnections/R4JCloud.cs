/*
 * Reads and changes where Jira issues sit in R4J cloud requirement trees, using the R4J tree
 * service and the Jira Cloud search API. In the main path, GetRequirementPathByJqlR4JC runs a
 * paged JQL search through the generated TreeApi client and turns each hit into lookup tables
 * keyed by R4J tree id. It then asks the tree service, one node at a time, about path nodes that
 * came back without data. Finally it resolves Jira ids to keys and folder summaries through Jira
 * Cloud and joins everything into path strings per issue key. The caller creates those tables and
 * private helpers fill them in place in a fixed order, so each helper relies on what the earlier
 * ones added. The other public methods page through projects, list children, add, move or remove
 * tree items and check a token, each with its own RestSharp client or TreeApi carrying a JWT
 * header.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using R4JCloudLibrary.OpenAPITools.Api;
using R4JCloudLibrary.OpenAPITools.Client;
using R4JCloudLibrary.OpenAPITools.Model;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api.Interface;
using VstoJira.Api.R4JCloudConnections;
using VstoJira.Api.Requirements;
using VstoJira.Api.Utils;
using static VstoJira.Api.R4JCloudConnections.R4JCloudCalls;

namespace VstoJira.Api.R4JCloudConnections
{
    /// <summary>
    /// Holds only constants and nested types, so nothing carries over from one call to the next;
    /// every request builds a fresh client.
    /// </summary>
    public static class R4JCloudCalls
    {
        /// <summary>
        /// Base address for every R4J request here, both the hand-built RestSharp URLs and the
        /// BasePath given to TreeApi in InitializeTreeAPI.
        /// </summary>
        public const string r4jcProductionURL = "https://eu.r4j-cloud.easesolutions.com";
        public const string r4jcDemoURL = "https://demo.r4j-cloud.easesolutions.com/";
        /// <summary>
        /// R4J calls send this header as "JWT " plus the token, while Jira Cloud calls send the
        /// Basic prefix below with base64 of "username:apiKey".
        /// </summary>
        private const string authorizationHeaderKey = "Authorization";
        private const string authorizationValuePrefixBasic = "Basic ";
        /// <summary>
        /// The JQL text is appended directly after "jql=", so callers pass the condition only, for
        /// example "id in (1,2)".
        /// </summary>
        private const string urlExtensionForSearchingBySQLInJiraCloudAPI = "/rest/api/3/search?jql=";

        /// <summary>
        /// Envelope of a paged R4J list response; isLast and total are what a caller needs to
        /// decide whether to request another page.
        /// </summary>
        public class R4JCResponse<T>
        {
            public List<T> values { get; set; }
            public long total { get; set; }
            public bool isLast { get; set; }
        }

        /// <summary>
        /// One R4J search hit: a Jira issue and every place (item) where it appears in a tree,
        /// possibly more than one.
        /// </summary>
        public class R4JCResponseIssue
        {
            public long jiraIssueId { get; set; }
            public List<R4JCResponseIssueItems> items { get; set; }
        }

        /// <summary>
        /// Same shape as R4JCResponseIssue but with hasChildren on each item; filled only by
        /// DeserializeSearchRequestDto.
        /// </summary>
        public class R4JCResponseIssueWithHasChildrenField
        {
            public long jiraIssueId { get; set; }
            public List<R4JCResponseIssueItemsWithHasChildrenField> items { get; set; }
        }

        /// <summary>
        /// Shape of one entry returned by GetR4JChildrenOfIssue, with the child references and the
        /// node's own path.
        /// </summary>
        public class R4JCIssueWithListOfChildren
        {
            public long id {  get; set; }
            public long jiraIssueId { get; set; }
            public bool hasChildren { get; set; }
            public bool isFolder { get; set; }
            public List<IssueReference> children { get; set; }
            public List<long> path {  get; set; }
        }

        public class IssueReference
        {
            public long id { get; set; }
            public long jiraIssueId { get; set; }
            public bool hasChildren { get; set; }
        }

        public class R4JFolderData
        {
            public long id { get; set; }
            public long jiraIssueId { get; set; }
            public string key { get; set; }
            public bool hasChildren { get; set; }
        }


        /// <summary>
        /// One occurrence of an issue in a tree. id is the R4J tree id, not the Jira id, and
        /// treeProjectId is the Jira project id of that tree.
        /// </summary>
        public class R4JCResponseIssueItems
        {
            public long id { get; set; }
            /// <summary>
            /// R4J tree ids as strings, from the root down to and including this item; every
            /// consumer runs long.Parse on them, so a non-numeric entry throws FormatException.
            /// </summary>
            public List<string> path { get; set; }
            public long treeProjectId { get; set; }
            public bool isFolder { get; set; }
        }

        public class R4JCResponseIssueItemsWithHasChildrenField : R4JCResponseIssueItems
        {
            public bool hasChildren { get; set; }
        }

        /// <summary>
        /// Only the issues array of a Jira search response is mapped; Newtonsoft drops paging
        /// fields such as total, so callers get just the issues of that single request.
        /// </summary>
        public class JiraCloudResponse<T>
        {
            public List<T> issues { get; set; }
        }

        public class IssueDetails
        {
            public long id { get; set; }
            public string key { get; set; }
        }

        /// <summary>
        /// id is a string because FetchIssuesWithSummaryWithJQLFromJiraCloud fills it with
        /// JsonElement.GetString.
        /// </summary>
        public class IssueDetailsWithSummary
        {
            public string id { get; set; }
            public string key { get; set; }
            public SummaryField fields { get; set; }
        }

        public class SummaryField
        {
            public string summary { get; set; }
        }

        /// <summary>
        /// Value type of the map from R4J tree id to the Jira issue it shows, the project of its
        /// tree, and whether R4J marks it as a folder.
        /// </summary>
        public class ProjectAndIssueId
        {
            public long jiraId { get; set; }
            public long jiraProjectId { get; set; }
            public bool isFolder { get; set; }

            public ProjectAndIssueId(long newJiraId, long newJiraProjectId, bool newIsFolder)
            {
                this.jiraId = newJiraId;
                this.jiraProjectId = newJiraProjectId;
                this.isFolder = newIsFolder;
            }
        }

        /// <summary>
        /// Keyed by project key in GetEnabledProjectKeysR4JC; AddProjectNameToPath later searches
        /// these values by id to turn a project id into a name.
        /// </summary>
        public class ProjectDetails
        {
            public string name { get; set; }
            public long id { get; set; }

            public ProjectDetails(string newName, long newId)
            {
                this.name = newName;
                this.id = newId;
            }
        }

        /// <summary>
        /// Builds the project key to details map by reading R4J's project list page by page: one
        /// first request, then as many follow-ups as total requires.
        /// </summary>
        public static Dictionary<string, ProjectDetails> GetEnabledProjectKeysR4JC(string R4JCToken)
        {
            var result = new Dictionary<string, ProjectDetails>();
            // Page size 10. With total = 25 the first request uses startAt=0, then the loop asks
            // for startAt=10 (25 > 10) and startAt=20 (25 > 20), and stops at i = 3 because 25 >
            // 30 is false.
            int maxResult = 10;

            int startAt = 0;

            var clientFirstRequest = new RestClient($"{r4jcProductionURL}/rest/api/1/projects?startAt={startAt}&maxResults={maxResult}");
            clientFirstRequest.Timeout = -1;
            var requestFirst = new RestRequest(RestSharp.Method.GET);
            requestFirst.AddHeader(authorizationHeaderKey, "JWT " + R4JCToken);
            IRestResponse rr = clientFirstRequest.Execute(requestFirst);
            // The body is parsed before the status is checked, so a body that is not JSON throws
            // from JObject.Parse before any status handling.
            JObject responseValues = JObject.Parse(rr.Content);

            // On 401 or 403 on the first page the user sees a warning box and then the exception,
            // which stops the whole listing.
            if (rr.StatusCode == HttpStatusCode.Forbidden || rr.StatusCode == HttpStatusCode.Unauthorized)
            {
                MessageBox.Show("R4JCloud: " + responseValues["error"].ToString(), "R4J Connection not allowed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                throw new Exception("R4JCloud: " + responseValues["error"].ToString() + "\nCheck if your R4J Cloud Token is active. The requirement path will not load.");
            }

            var deserializedResponse = responseValues;
            // Dictionary.Add throws ArgumentException if a project key repeats across pages.
            foreach (var response in (JArray)deserializedResponse["values"])
            {
                result.Add(response["key"].ToString(), new ProjectDetails(response["name"].ToString(),
                                                                    long.Parse(response["id"].ToString())));
            }

            int total = int.Parse(deserializedResponse["total"].ToString());
            for (int i = 1; total > i * maxResult; i++)
            {
                var clientFollowingRequest = new RestClient($"{r4jcProductionURL}/rest/api/1/projects?startAt={i * maxResult}&maxResults={maxResult}");
                clientFollowingRequest.Timeout = -1;
                requestFirst = new RestRequest(RestSharp.Method.GET);
                requestFirst.AddHeader(authorizationHeaderKey, "JWT " + R4JCToken);
                rr = clientFollowingRequest.Execute(requestFirst);
                responseValues = JObject.Parse(rr.Content);
                // Follow-up pages treat only 403 as an error, and throw without showing a message
                // box.
                if (rr.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new Exception("R4JCloud: " + responseValues["error"].ToString());
                }

                deserializedResponse = responseValues;
                foreach (var response in (JArray)deserializedResponse["values"])
                {
                    result.Add(response["key"].ToString(), new ProjectDetails(response["name"].ToString(),
                                                                        long.Parse(response["id"].ToString())));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the raw search values as untyped objects; callers such as
        /// DeserializeSearchRequestDto turn them into typed records.
        /// </summary>
        public static List<object> GetCloudRequirementPathsMatchingJql(string jql, string R4JCToken)
        {
            TreeApi api = InitializeTreeAPI(R4JCToken);

            List<object> searchResults = SearchAndPaginateWithJql(jql, R4JCToken, api);
            return searchResults;
        }

        /// <summary>
        /// Collects every page of a JQL search through TreeApi.SearchItems into one list, so memory
        /// grows with the total hit count.
        /// </summary>
        private static List<object> SearchAndPaginateWithJql(string jql, string R4JCToken, TreeApi api)
        {
            SearchRequestDto rri = new SearchRequestDto(0, null, jql);

            int maxResult = 50;
            int startAt = 0;
            List<object> addedResponses = new List<object>();

            // The first page is fetched before the loop so IsLast can be tested. With 120 hits,
            // pages start at 0, 50 and 100, and the third page should report IsLast.
            PaginatedResponseDto paginatedResponse = api.SearchItems(rri, startAt, maxResult, 0);
            addedResponses.AddRange(paginatedResponse.Values);
            startAt += maxResult;
            while (!paginatedResponse.IsLast)
            {
                paginatedResponse = api.SearchItems(rri, startAt, maxResult, 0);
                addedResponses.AddRange(paginatedResponse.Values);
                startAt += maxResult;
            }
            return addedResponses;
        }



        /// <summary>
        /// Returns, for each Jira issue key matching the JQL, one path string per tree occurrence.
        /// It also returns Jira details with summaries for every item R4J marks as a folder. The
        /// steps must run in this order because each one reads tables filled by the one before.
        /// </summary>
        public static Dictionary<string, List<string>> GetRequirementPathByJqlR4JC(
            string jiraCloudInstanceURL,
            string username,
            string apiKey,
            string jql,
            Dictionary<string, ProjectDetails> projectKeyToNameDictionary,
            string R4JCToken,
            Dictionary<long, string> projectIdToKeyDictionary,
            bool isCloud,
            out JiraCloudResponse<IssueDetailsWithSummary> jiraCloudResponse
            )
        {
            TreeApi api = InitializeTreeAPI(R4JCToken);

            List<object> addedResponses = SearchAndPaginateWithJql(jql, R4JCToken, api);

            // These tables are filled in place by the helpers below. listOfIssueIds collects every
            // Jira id whose key is needed. The "without data" map holds path node id to project
            // id. The hash set lists tree ids already described by a search hit.
            // r4JCIdToJiraIdsDictionary maps tree id to ProjectAndIssueId. r4JIdsForFolders gets
            // nodes that have no Jira issue to name them.
            List<long> listOfIssueIds = new List<long>();
            Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject = new Dictionary<long, long>();
            HashSet<long> listOfR4JCIdsWithJiraIssueIdData = new HashSet<long>();
            Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary = new Dictionary<long, ProjectAndIssueId>();
            List<R4JCResponseIssue> deserializedR4JCResponseList = new List<R4JCResponseIssue>();
            HashSet<long> r4JIdsForFolders = new HashSet<long>();
            //Retrieving necessary data from R4JC and filling in data structures
            DeserializeAndFillSupportStructures(addedResponses,
                listOfIssueIds,
                DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject,
                listOfR4JCIdsWithJiraIssueIdData,
                r4JCIdToJiraIdsDictionary,
                deserializedR4JCResponseList);

            // After this call the "without data" map keeps only ancestor nodes that appeared in
            // some path but were not themselves search hits; the next step looks up each of those.
            ExtractIssuesWitDataFromTheIssuesWithoutDataDictionary(DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, listOfR4JCIdsWithJiraIssueIdData);

            // Makes one tree request per remaining ancestor, so the cost grows with the number of
            // distinct ancestor nodes.
            GetNecessaryInfoForAPICall(projectIdToKeyDictionary, isCloud, api, listOfIssueIds, DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, r4JCIdToJiraIdsDictionary, r4JIdsForFolders);

            //retrieving jira keys for fetched jira ids from jira
            Dictionary<long, string> jiraIdToKeyDictionary = GetJiraIdToKeyDictionary(listOfIssueIds, jiraCloudInstanceURL, username, apiKey);
            //retrieving the list of requirement categories ie folders and their key
            List<long> jiraIdListOfRequirementCategories = r4JCIdToJiraIdsDictionary.Values.Where(i => i.isFolder).Select(i => i.jiraId).ToList();
            // Only items flagged isFolder are sent to Jira for summaries; their Jira ids were
            // added to the map either from search hits or from the ancestor lookups.
            jiraCloudResponse = GetIssueDetailsWithSummary(jiraIdListOfRequirementCategories, jiraCloudInstanceURL, username, apiKey);

            // Needs all earlier tables complete: every non-folder path node must by now have a
            // Jira id and a key, or the lookups in ParseResponseFromServerAsReqPathString throw
            // KeyNotFoundException.
            return GetIssueKeyToPathsDictionary(deserializedR4JCResponseList, jiraIdToKeyDictionary, r4JCIdToJiraIdsDictionary, projectKeyToNameDictionary, r4JIdsForFolders);
        }

        /// <summary>
        /// Removes every tree id that already came with data from a search hit. Ids that are not
        /// present are ignored by Dictionary.Remove.
        /// </summary>
        private static void ExtractIssuesWitDataFromTheIssuesWithoutDataDictionary(Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, HashSet<long> listOfR4JCIdsWithJiraIssueIdData)
        {
            foreach (long issueId in listOfR4JCIdsWithJiraIssueIdData)
            {
                DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject.Remove(issueId);
            }
        }

        private static void GetNecessaryInfoForAPICall(Dictionary<long, string> projectIdToKeyDictionary, bool isCloud, TreeApi api, List<long> listOfIssueIds, Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary, HashSet<long> r4JIdsForFolders)
        {
            foreach (long r4jcIssueId in DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject.Keys)
            {
                // The stored value is a Jira project id, turned into the project key the tree
                // endpoint needs; a project missing from projectIdToKeyDictionary throws
                // KeyNotFoundException. The final argument 1 is passed through to the client as
                // given.
                var response = api.GetTreeStructureByIdWithHttpInfo(projectIdToKeyDictionary[DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject[r4jcIssueId]], r4jcIssueId.ToString(), 1);

                // Only the first entry of the paged response is used, read as the tree item for
                // the requested id; an empty Values list throws ArgumentOutOfRangeException.
                TreeItemDto r4JCInfoForTreeItem = JsonConvert.DeserializeObject<TreeItemDto>(((JToken)((JObject)JsonConvert.DeserializeObject<PaginatedResponseDto>(response.RawContent).Values[0])).ToString(Newtonsoft.Json.Formatting.None));

                FillDictionariesIssueIdsAndFolders(isCloud, listOfIssueIds, DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, r4JCIdToJiraIdsDictionary, r4JIdsForFolders, r4JCInfoForTreeItem);
            }
        }

        /// <summary>
        /// Picks the cloud or server rule for telling a real issue node from a folder-like node;
        /// both rules add to the same tables.
        /// </summary>
        private static void FillDictionariesIssueIdsAndFolders(bool isCloud, List<long> listOfIssueIds, Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary, HashSet<long> r4JIdsForFolders, TreeItemDto r4JCInfoForTreeItem)
        {
            if (!isCloud)
            {
                FillServerRelatedStructures(listOfIssueIds, DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, r4JCIdToJiraIdsDictionary, r4JIdsForFolders, r4JCInfoForTreeItem);
                return;
            }
            FillCloudRelatedStructures(listOfIssueIds, DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, r4JCIdToJiraIdsDictionary, r4JIdsForFolders, r4JCInfoForTreeItem);
        }

        private static void FillCloudRelatedStructures(List<long> listOfIssueIds, Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary, HashSet<long> r4JIdsForFolders, TreeItemDto r4JCInfoForTreeItem)
        {
            // On cloud, a JiraIssueId of -1 marks a node with no Jira issue behind it. Such a node
            // goes to r4JIdsForFolders and is later shown as a project name instead of an issue
            // key.
            if (r4JCInfoForTreeItem.JiraIssueId != -1)
            {
                listOfIssueIds.Add(r4JCInfoForTreeItem.JiraIssueId);
                // Looks up the project by the returned Id, so that Id must match the requested
                // tree id. Add throws if the Id is already in the map.
                r4JCIdToJiraIdsDictionary.Add(r4JCInfoForTreeItem.Id, new ProjectAndIssueId(r4JCInfoForTreeItem.JiraIssueId,
                                                                                            DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject[r4JCInfoForTreeItem.Id],
                                                                                            r4JCInfoForTreeItem.IsFolder));
            }
            else
            {
                r4JIdsForFolders.Add(r4JCInfoForTreeItem.Id);
            }
        }

        private static void FillServerRelatedStructures(List<long> listOfIssueIds, Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary, HashSet<long> r4JIdsForFolders, TreeItemDto r4JCInfoForTreeItem)
        {
            // On server the IsFolder flag decides instead of the -1 marker, so a folder never has
            // its Jira id resolved here.
            if (!r4JCInfoForTreeItem.IsFolder)
            {
                listOfIssueIds.Add(r4JCInfoForTreeItem.JiraIssueId);
                r4JCIdToJiraIdsDictionary.Add(r4JCInfoForTreeItem.Id, new ProjectAndIssueId(r4JCInfoForTreeItem.JiraIssueId,
                                                                                            DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject[r4JCInfoForTreeItem.Id],
                                                                                            r4JCInfoForTreeItem.IsFolder));
            }
            else
            {
                r4JIdsForFolders.Add(r4JCInfoForTreeItem.Id);
            }
        }

        /// <summary>
        /// Turns each raw search hit into an R4JCResponseIssue, keeps it for the final path
        /// building, and seeds the tables: item ids with their Jira and project ids, the hit's Jira
        /// id, and every path node with its project.
        /// </summary>
        private static void DeserializeAndFillSupportStructures(List<object> addedResponses, List<long> listOfIssueIds, Dictionary<long, long> DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject, HashSet<long> listOfR4JCIdsWithJiraIssueIdData, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdsDictionary, List<R4JCResponseIssue> deserializedR4JCResponseList)
        {
            foreach (object response in addedResponses)
            {
                //this atrocity is because we have to change the return types and other things from the autogenerated code,
                //which i'm avoiding becasue for now they only have unimportant changes like json deserialization and return types,
                //therefore, for the importer we must serialize, then deserialize
                R4JCResponseIssue r4JCResponseIssue = JsonConvert.DeserializeObject<R4JCResponseIssue>(((JToken)((JObject)response)).ToString(Newtonsoft.Json.Formatting.None));
                deserializedR4JCResponseList.Add(r4JCResponseIssue);

                //building the structure for the items retrieved from the API call
                foreach (var item in r4JCResponseIssue.items)
                {
                    // Every occurrence of the same issue maps to that issue's Jira id. A tree id
                    // seen twice makes Add throw ArgumentException.
                    r4JCIdToJiraIdsDictionary.Add(item.id, new ProjectAndIssueId(r4JCResponseIssue.jiraIssueId, item.treeProjectId, item.isFolder));
                }

                // Added once per hit, whatever its number of items, since all items share the same
                // Jira issue.
                listOfIssueIds.Add(r4JCResponseIssue.jiraIssueId);

                foreach (var item in r4JCResponseIssue.items)
                {
                    // Marks the item as already described, so
                    // ExtractIssuesWitDataFromTheIssuesWithoutDataDictionary can later drop it
                    // from the lookup list.
                    listOfR4JCIdsWithJiraIssueIdData.Add(item.id);

                    foreach (string id in item.path)
                    {
                        // The first item that names a path node decides its project. For example,
                        // node 7 met first under project 100 stays mapped to 100 even if a later
                        // item in project 200 also lists 7.
                        if (!DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject.ContainsKey(long.Parse(id)))
                        {
                            DictionaryOfR4JCIdsWithoutJiraIssueIdDataToExpectedProject.Add(long.Parse(id), item.treeProjectId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public form of the same raw-to-typed conversion, keeping hasChildren and building no
        /// lookup tables.
        /// </summary>
        public static List<R4JCResponseIssueWithHasChildrenField> DeserializeSearchRequestDto(List<object> addedResponses)
        {
            List<R4JCResponseIssueWithHasChildrenField> deserializedR4JCResponseList = new List<R4JCResponseIssueWithHasChildrenField>();
            foreach (object response in addedResponses)
            {
                //this atrocity is because we have to change the return types and other things from the autogenerated code,
                //which i'm avoiding becasue for now they only have unimportant changes like json deserialization and return types,
                //therefore, for the importer we must serialize, then deserialize
                R4JCResponseIssueWithHasChildrenField r4JCResponseIssue = JsonConvert.DeserializeObject<R4JCResponseIssueWithHasChildrenField>(((JToken)((JObject)response)).ToString(Newtonsoft.Json.Formatting.None));
                deserializedR4JCResponseList.Add(r4JCResponseIssue);
            }
            return deserializedR4JCResponseList;
        }

        /// <summary>
        /// Each call builds a new TreeApi whose default headers carry the JWT for every generated
        /// request. The ApiKey and ApiKeyPrefix dictionaries are set empty rather than left unset.
        /// </summary>
        private static TreeApi InitializeTreeAPI(string R4JCToken)
        {
            Configuration configuration = new Configuration();
            configuration.DefaultHeaders = new Dictionary<string, string>();
            configuration.DefaultHeaders.Add(authorizationHeaderKey, "JWT " + R4JCToken);
            configuration.ApiKey = new Dictionary<string, string>();
            configuration.ApiKeyPrefix = new Dictionary<string, string>();
            configuration.BasePath = r4jcProductionURL;
            TreeApi api = new TreeApi(configuration);
            return api;
        }

        /// <summary>
        /// Resolves Jira ids to issue keys with Jira Cloud searches of at most 50 ids each. Ids
        /// that Jira does not return are simply missing from the result.
        /// </summary>
        public static Dictionary<long, string> GetJiraIdToKeyDictionary(List<long> jiraidList, string jiraCloudInstanceURL, string username, string apiKey)
        {
            List<IssueDetails> issueDetailList = new List<IssueDetails>();

            int maxIssueNumberPerJql = 50;
            // The last chunk shrinks to the remainder. With 120 ids, chunks start at 0 and 50 with
            // 50 ids each, then at 100 the size becomes 120 % 50 = 20 and i moves to 120, ending
            // the loop. With exactly 100 ids the remainder of 0 is never used, because 100 stops
            // the loop first.
            int remainderIssues = jiraidList.Count % maxIssueNumberPerJql;

            //Pagination utilizing the range function in the list to split it into chunks
            for (int i = 0; i < jiraidList.Count; i += maxIssueNumberPerJql)
            {
                //Adjusting max number of issues to be retrieved per query to remainder in the last split
                maxIssueNumberPerJql = i + maxIssueNumberPerJql > jiraidList.Count ? remainderIssues : maxIssueNumberPerJql;

                // GetRange takes the adjusted count, so the ids go into the JQL as a comma list
                // such as "id in (10001,10002)".
                string idsForQuery = $"id in ({string.Join(",", jiraidList.GetRange(i, maxIssueNumberPerJql))})";
                
                JiraCloudResponse<IssueDetails> temp = FetchIssuesWithJQLFromJiraCloud(jiraCloudInstanceURL, username, apiKey, idsForQuery);

                issueDetailList.AddRange(temp.issues);
            }
            Dictionary<long, string> result = new Dictionary<long, string>();

            foreach (var issue in issueDetailList)
            {
                // Add throws ArgumentException if two fetched issues share an id.
                result.Add(issue.id, issue.key);
            }

            return result;
        }

        /// <summary>
        /// Joins the search hits with the resolved keys and tables into issue key to path strings;
        /// it makes no network calls.
        /// </summary>
        public static Dictionary<string, List<string>> GetIssueKeyToPathsDictionary(List<R4JCResponseIssue> r4JCResponsevalues, Dictionary<long, string> idToKeyDictionary, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdDictionary, Dictionary<string, ProjectDetails> projectKeyToNameDictionary, HashSet<long> r4JIdsForFolders)
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();

            foreach (R4JCResponseIssue values in r4JCResponsevalues)
            {
                SetPathEntryInDictionaryForGivenIssue(idToKeyDictionary, r4JCIdToJiraIdDictionary, projectKeyToNameDictionary, r4JIdsForFolders, result, values);
            }
            return result;
        }

        private static void SetPathEntryInDictionaryForGivenIssue(Dictionary<long, string> idToKeyDictionary, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdDictionary, Dictionary<string, ProjectDetails> projectKeyToNameDictionary, HashSet<long> r4JIdsForFolders, Dictionary<string, List<string>> result, R4JCResponseIssue issue)
        {
            //Retrieving path and formatting it according to the format to represent folders in the folder 2 category mapping
            string issueKey = idToKeyDictionary[issue.jiraIssueId];
            // Holds one path string per tree occurrence of the issue, in the order of issue.items;
            // the issue's own key comes from idToKeyDictionary, which throws if that Jira id was
            // not resolved.
            List<string> pathsForCategories = new List<string>();

            foreach (var item in issue.items)
            {
                ParseResponseFromServerAsReqPathString(idToKeyDictionary, r4JCIdToJiraIdDictionary, projectKeyToNameDictionary, r4JIdsForFolders, pathsForCategories, item);
            }

            // Add throws ArgumentException if two search hits carry the same Jira issue id.
            result.Add(issueKey, pathsForCategories);
        }

        /// <summary>
        /// Builds one path string from an item's path ids. A folder-like node adds the project name
        /// with no separator, any other ancestor adds "/" plus its Jira key, and the item itself is
        /// skipped. For path 10, 20, 30 with item 30, folder node 10 and node 20 resolving to key
        /// ABC-5 in project Alpha, the result is "Alpha/ABC-5".
        /// </summary>
        private static void ParseResponseFromServerAsReqPathString(Dictionary<long, string> idToKeyDictionary, Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdDictionary, Dictionary<string, ProjectDetails> projectKeyToNameDictionary, HashSet<long> r4JIdsForFolders, List<string> listOfPaths, R4JCResponseIssueItems item)
        {
            string pathAsString = "";
            foreach (string id in item.path)
            {
                // The name is appended once for each folder-like node in the path, so two such
                // nodes give the name twice.
                if (r4JIdsForFolders.Contains(long.Parse(id)))
                {
                    //fetching project name out of the earlier project call and the project id on the branch
                    pathAsString = AddProjectNameToPath(r4JCIdToJiraIdDictionary, projectKeyToNameDictionary, item, pathAsString);
                }
                else if (item.id != long.Parse(id))//We don't add the issue id to the path itself here, so we discard where issue id and id match
                {
                    // Two lookups: tree id to Jira id, then Jira id to key; a node missing from
                    // either table throws KeyNotFoundException.
                    pathAsString += "/" + idToKeyDictionary[r4JCIdToJiraIdDictionary[long.Parse(id)].jiraId];
                }
                
            }
            // A path that holds only the item itself yields an empty string, which is still added.
            listOfPaths.Add(pathAsString);
        }

        /// <summary>
        /// The name comes from the project of the item being described, not of the folder node. It
        /// is found by a linear scan of the project details by numeric id.
        /// </summary>
        private static string AddProjectNameToPath(Dictionary<long, ProjectAndIssueId> r4JCIdToJiraIdDictionary, Dictionary<string, ProjectDetails> projectKeyToNameDictionary, R4JCResponseIssueItems item, string path)
        {
            string projectName = "";
            long projectId = r4JCIdToJiraIdDictionary[item.id].jiraProjectId;
            // If no project matches, the name stays empty and the path is unchanged; if several
            // match, the last one in enumeration order wins.
            foreach (KeyValuePair<string, ProjectDetails> element in projectKeyToNameDictionary)
            {
                if (element.Value.id == projectId)
                {
                    projectName = element.Value.name;
                }
            }
            path += projectName;
            return path;
        }

        /// <summary>
        /// Runs one synchronous Jira Cloud search with Basic authentication and maps the body to
        /// ids and keys. No status check is made, so an error body reaches the deserializer as is.
        /// </summary>
        public static JiraCloudResponse<IssueDetails> FetchIssuesWithJQLFromJiraCloud(string jiraCloudURL, string username, string apiKey, string jqlForRetrievingIssueKeys)
        {
            // The JQL is escaped with Uri.EscapeDataString, so commas, spaces and parentheses are
            // safe inside the query string.
            var clientCloud = new RestClient($"{jiraCloudURL}{urlExtensionForSearchingBySQLInJiraCloudAPI}{Uri.EscapeDataString(jqlForRetrievingIssueKeys)}");
            clientCloud.Timeout = -1;
            var requestCloud = new RestRequest(RestSharp.Method.GET);

            string connection = $"{username}:{apiKey}";
            string encodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes(connection));
            requestCloud.AddHeader(authorizationHeaderKey, authorizationValuePrefixBasic + encodedString);
            IRestResponse response = clientCloud.Execute(requestCloud);

            // An empty body makes DeserializeObject return null, and callers that read .issues
            // then throw NullReferenceException.
            return JsonConvert.DeserializeObject<JiraCloudResponse<IssueDetails>>(response.Content);
        }


        /// <summary>
        /// Fetches id, key and summary for the given Jira ids in batches of 50 and merges them into
        /// one response.
        /// </summary>
        private static JiraCloudResponse<IssueDetailsWithSummary> GetIssueDetailsWithSummary(List<long> jiraidList, string jiraCloudURL, string username, string apiKey)
        {
            JiraCloudResponse<IssueDetailsWithSummary> result = new JiraCloudResponse<IssueDetailsWithSummary>();
            result.issues = new List<IssueDetailsWithSummary>();

            int batchSize = 50;
            for (int i = 0; i < jiraidList.Count; i += batchSize)
            {
                // With 120 ids the batches hold 50, 50 and 20 ids; Skip and Take handle the short
                // last batch without arithmetic.
                List<long> batch = jiraidList.Skip(i).Take(batchSize).ToList();
                string query = string.Join(",", batch);
                if (!string.IsNullOrEmpty(query))
                {
                    // Blocks on .Result for each batch, so batches run one after another on the
                    // calling thread, and a failure arrives wrapped in an AggregateException.
                    result.issues.AddRange(FetchIssuesWithSummaryWithJQLFromJiraCloud(jiraCloudURL, username, apiKey, $"id in ({query})").Result.issues);
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike FetchIssuesWithJQLFromJiraCloud, the JQL is appended without
        /// Uri.EscapeDataString, and the response is read field by field with System.Text.Json
        /// instead of Newtonsoft.
        /// </summary>
        public static async Task<JiraCloudResponse<IssueDetailsWithSummary>> FetchIssuesWithSummaryWithJQLFromJiraCloud(string jiraCloudURL, string username, string apiKey, string jqlForRetrievingIssueKeys)
        {
            var client = new RestClient($"{jiraCloudURL}{urlExtensionForSearchingBySQLInJiraCloudAPI}{jqlForRetrievingIssueKeys}");
            client.Timeout = -1;
            var request = new RestRequest(RestSharp.Method.GET);

            string connection = $"{username}:{apiKey}";
            string encodedString = Convert.ToBase64String(Encoding.UTF8.GetBytes(connection));
            request.AddHeader(authorizationHeaderKey, authorizationValuePrefixBasic + encodedString);

            RestSharp.IRestResponse response = await client.ExecuteAsync(request);

            //Verifying proper Json (HTML error from Jira can lead to exceptions)
            System.Text.Json.JsonDocument jsonValidator = null;
            // A non-JSON body, for example an HTML error page, is rethrown with the "R4JCloud: "
            // prefix and the parser error as inner exception.
            try
            {
                jsonValidator = System.Text.Json.JsonDocument.Parse(response.Content);
            }
            catch (Exception ex) { throw new Exception("R4JCloud: " + ex.Message, ex); }
            
            JiraCloudResponse<IssueDetailsWithSummary> result = new JiraCloudResponse<IssueDetailsWithSummary>();
            result.issues = new List<IssueDetailsWithSummary>();

            System.Text.Json.JsonElement rootElement = jsonValidator.RootElement;

            // GetProperty throws KeyNotFoundException when the body is valid JSON but has no
            // issues property.
            var issuesElement = rootElement.GetProperty("issues");

            //Filling up the list manually, as we're not supposed to have other values than id/key/summary, and the deserialization needs the database adapter of the old type
            foreach (var issueElement in issuesElement.EnumerateArray())
            {
                IssueDetailsWithSummary issue = new IssueDetailsWithSummary();

                // Extracting the "id" property, key and summary
                if (issueElement.TryGetProperty("id", out System.Text.Json.JsonElement idElement))
                {
                    issue.id = idElement.GetString();
                }

                if (issueElement.TryGetProperty("key", out System.Text.Json.JsonElement keyElement))
                {
                    issue.key = keyElement.GetString();
                }

                if (issueElement.TryGetProperty("fields", out System.Text.Json.JsonElement fieldsElement))
                {
                    // Extracting "summary" field from "fields" property
                    issue.fields = GetSummaryField(fieldsElement);
                }

                result.issues.Add(issue);
            }

            // Releases the JsonDocument's pooled buffers; this is safe here because every value
            // has already been copied into strings.
            jsonValidator.Dispose();
            return result;
        }

        /// <summary>
        /// Returns an empty SummaryField, not null, when fields has no summary property.
        /// </summary>
        private static SummaryField GetSummaryField(System.Text.Json.JsonElement property)
        {
            SummaryField fields = new SummaryField();
            if (property.TryGetProperty("summary", out System.Text.Json.JsonElement summary))
            {
                fields.summary = summary.GetString();
            }
            return fields;
        }

        /// <summary>
        /// Requests one page of a tree node's entries by project key and either tree id or issue
        /// key. The continuation deserializes the body without checking the status, and
        /// response.Result rethrows if the request task failed.
        /// </summary>
        public static Task<R4JCResponse<R4JCIssueWithListOfChildren>> GetR4JChildrenOfIssue(string R4JCToken, string projectKey, string idOrIssueKey, uint startAt = 0, uint maxResult = 50)
        {
            var clientFirstRequest = new RestClient($"{r4jcProductionURL}/rest/api/1/tree/projects/{projectKey}/items/{idOrIssueKey}/?startAt={startAt}&maxResults={maxResult}");
            clientFirstRequest.Timeout = -1;
            var requestFirst = new RestRequest(RestSharp.Method.GET);
            requestFirst.AddHeader(authorizationHeaderKey, "JWT " + R4JCToken);

            return clientFirstRequest.ExecuteAsync(requestFirst)
           .ContinueWith(response =>
           {
               return JsonConvert.DeserializeObject<R4JCResponse<R4JCIssueWithListOfChildren>>(response.Result.Content);
           });
        }

        /// <summary>
        /// Uses PUT when the issue is already in the tree and POST otherwise. The body lists one
        /// item by issue key. It returns null on success and a localized message when the target is
        /// not found; 401 and 403 throw.
        /// </summary>
        public static RestApiErrorMessage AddOrUpdateIssueInR4JCTree(string R4JCToken, string keyOfissueToAdd, string projectKey, string keyOfTargetParentIssue, bool addToRoot, bool issueAlreadyInTree, ILanguageHelper languageHelper)
        {
            var client = new RestClient($"{r4jcProductionURL}/rest/api/1/tree/projects/{projectKey}/items");
            client.Timeout = -1;
            RestRequest request;
            if (issueAlreadyInTree)
            {
                request = new RestRequest(RestSharp.Method.PUT);
            }
            else
            {
                request = new RestRequest(RestSharp.Method.POST);
            }

            request.AddHeader(authorizationHeaderKey, "JWT " + R4JCToken);
            string jsonRequest;
            if (addToRoot)
            {
                List<R4JIssueToMove> itemsToAdd = new List<R4JIssueToMove>();
                itemsToAdd.Add(new R4JIssueToMove(null, keyOfissueToAdd, null));

                // For the root case the first constructor argument is -1 and no parent key is
                // given; the other case passes keyOfTargetParentIssue in the third position
                // instead.
                jsonRequest = JsonConvert.SerializeObject(new R4JIssueToAddOrUpdate(-1, null, null, itemsToAdd));
            }
            else
            {
                List<R4JIssueToMove> itemsToAdd = new List<R4JIssueToMove>();
                itemsToAdd.Add(new R4JIssueToMove(null, keyOfissueToAdd, null));

                jsonRequest = JsonConvert.SerializeObject(new R4JIssueToAddOrUpdate(null, null, keyOfTargetParentIssue, itemsToAdd));
            }

            request.AddParameter("application/json", jsonRequest, ParameterType.RequestBody);

            IRestResponse rr = client.Execute(request);
            // Parsing comes first, so a body that is not JSON throws before the status checks
            // below.
            JObject responseValues = JObject.Parse(rr.Content);
            
            //Verifying if requiring permission, as it's mandatory before accessing the api
            if (rr.StatusCode == HttpStatusCode.Forbidden || rr.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Exception("R4JCloud: " + responseValues["error"].ToString() + "\nCheck if your R4J Cloud Token is active. The requirement path will not load.");
            }
            // The format string gets the added issue key as {0} and the target parent key as {1}.
            if (rr.StatusCode == HttpStatusCode.NotFound)
            {
                return new RestApiErrorMessage(string.Format(languageHelper.GetString("Error_While_Adding_Node_To_R4JC"), keyOfissueToAdd, keyOfTargetParentIssue), null);
            }

            // Any status other than 401, 403 or 404, including other error codes, returns null.
            return null;
        }

        /// <summary>
        /// Removes the given issue key from the project's tree through TreeApi and hands back the
        /// client's result unchanged.
        /// </summary>
        public static RemovedItemsDto DeleteIssueFromTree(string R4JCToken, string keyOfissueToRemove, string projectKey)
        {
            TreeApi api = InitializeTreeAPI(R4JCToken);
            RemovedItemsDto responseFromDelete = api.RemoveItems(projectKey, keyOfissueToRemove);

            return responseFromDelete;
        }

        /// <summary>
        /// Checks a token by asking for one tree node and discarding the answer; returning normally
        /// is the only success signal.
        /// </summary>
        public static void ValidateR4JCToken(string R4JCToken, string projectKey, string issueKey)
        {
            try
            {
                var response = InitializeTreeAPI(R4JCToken).GetTreeStructureByIdWithHttpInfo(projectKey, issueKey, 1);
            }
            catch (ApiException ex)
            {
                // 400 and 401 count as a bad token and 500 as a server fault. Any other
                // ApiException status is caught and ignored, so the method returns as if the check
                // passed.
                if (ex.ErrorCode == 400 || ex.ErrorCode == 401)
                {
                    throw new Exception("R4J: Invalid token");
                }
                else if (ex.ErrorCode == 500)
                {
                    throw new Exception("R4J: Issues with server, not able to proceed");
                }
            }
        }
    }
}
