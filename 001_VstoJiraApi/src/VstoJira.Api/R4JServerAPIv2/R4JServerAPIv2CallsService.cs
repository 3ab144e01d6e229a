using JiraRestServices.Dto;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using R4JCloudLibrary.OpenAPITools.Model;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Net;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraRestServices;

namespace VstoJira.Api.R4JServerAPIv2
{
    /// <summary>
    /// Wraps the R4J server v2 REST calls under "rest/.../2.0/projects/{projectKey}/...".
    /// </summary>
    public class R4JServerAPIv2CallsService : IR4JServerApiv2CallsService
    {
        private readonly IConfigurationHelper _configurationHelper;
        private readonly ILanguageHelper _languageHelper;
        private const long failedSearchForFolderIdCode = -2;
        private const string urlBaseForV2APICall = "rest/com.easesolutions.jira.plugins.requirements/2.0/";
        private const string urlBaseForV2APICallForProjects = "rest/com.easesolutions.jira.plugins.requirements/2.0/projects/";
        private readonly ILog _log;

        public R4JServerAPIv2CallsService(IConfigurationHelper configurationHelper, ILanguageHelper languageHelper, ILog logHelper)
        {
            _configurationHelper = configurationHelper;
            _languageHelper = languageHelper;
            _log = logHelper;
        }

        /// <summary>
        /// An API key takes precedence and is sent as a bearer header; otherwise basic auth is set
        /// on the client, so the client passed in is changed.
        /// </summary>
        private static RestRequest NewRequestWithAuthentication(Method method, Configuration currentConfig, RestClient client)
        {
            var request = new RestRequest(method);
            if (!string.IsNullOrEmpty(currentConfig.APIKey))
            {
                request.AddHeader("Authorization", "Bearer " + currentConfig.APIKey);
            }
            else
            {
                client.Authenticator = new HttpBasicAuthenticator(currentConfig.User, currentConfig.Password);
            }

            return request;
        }

        /// <summary>
        /// Throws an exception if response is unauthorized / forbidden.
        /// </summary>
        /// <param name="response">R4J response.</param>
        /// <param name="json">Content of response as a JSON object.</param>
        private static void CheckIfResponseIsForbiddenOrUnauthorized(IRestResponse response, JObject json)
        {
            // Request is supposed to be successful
            // Unauthorized and Forbidden responses won't be catched by rest services, so we check manually
            // This is because R4J might be disabled on that project (in which case Rest_Api_Enabled returns Forbidden instead of Ok)
            // or the user doesn't have right permissions
            // Without checking we would process Forbidden response as if it was successful
            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                string reason = response.StatusCode.ToString();
                if (json != null)
                {
                    // Error message structure received from R4J differ between JIRA versions (for example on Jira 7.12, we get { "error": ... })
                    // If there's an error message, we want to display it instead of Unauthorized / Forbidden
                    if (json["error"] != null)
                    {
                        reason = json["error"].ToString();
                    }
                    else if (json["message"] != null)
                    {
                        reason = json["message"].ToString();
                    }
                }

                throw new Exception("Error on R4J request: " + reason + "\nCheck if your R4J is active. The requirement path will not load.");
            }
        }

        /// <summary>
        /// Searches for the last element folder from the path.
        /// Returns the folderId if it exists or the last element id to existing path and the error code to 
        /// first folder non existent.
        /// </summary>
        /// <param name="isCreation">True if the Search is called to create a folder.</param>
        /// <param name="parentName"> Name of the searched folder.</param>
        /// <param name="projectKey">Project key.</param>
        /// <param name="localRequirementPath">The local requirement path, that contains the full path to the folder.</param>
        /// <returns>Folder id.</returns>
        public List<long> SearchForFolderId(bool isCreation, string parentName, string projectKey, List<string> localRequirementPath)
        {
            var rootOfTreeStructure = GetTreeStructure(projectKey);
            List<long> localFolderParentId = new List<long>
            {
                -1
            };

            // The first entry stays -1 when the searched name is the root itself or the root has
            // no folder list.
            if (rootOfTreeStructure.name == parentName)
            {
                return localFolderParentId;
            }
            else if (rootOfTreeStructure.folders == null)
            {
                return localFolderParentId;
            }
            localFolderParentId = CheckFoldersCompletePath(rootOfTreeStructure.folders, localRequirementPath, localFolderParentId);           
            return localFolderParentId;
        }

        public TreeStructure GetTreeStructure(string projectKey)
        {
            //OUTPUT LOG
            DateTime startTimeGetTree = DateTime.Now;
            var config = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var client = new RestClient(_configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri() + urlBaseForV2APICallForProjects + projectKey + "/folders")
            {
                Timeout = -1
            };
            var request = NewRequestWithAuthentication(Method.GET, config, client);
            IRestResponse response = client.Execute(request);

            // Only bodies starting with "{" are parsed, so non-JSON error pages leave json null
            // for the permission check.
            JObject json = response.Content.TrimStart().StartsWith("{") ? JObject.Parse(response.Content) : null;
            CheckIfResponseIsForbiddenOrUnauthorized(response, json);

            // The root comes back in the same shape as a folder node, so the whole tree is
            // deserialized in one call.
            TreeStructure rootFolder = json.ToObject<TreeStructure>();

            DateTime endTimeGetTree = DateTime.Now;
            TimeSpan duraGetTree = endTimeGetTree.Subtract(startTimeGetTree);
            _log.Info("Get complete tree structure: " + duraGetTree.TotalSeconds.ToString() + " s");

            return rootFolder;
        }

        public RestApiErrorMessage AddOrUpdateIssueInR4JTree(string projectKey,
            string keyOfissueToAddOrUpdate,
            string keyOfTargetParentIssue,
            bool issueAlreadyInTree,
            JiraRestProjectPosterService.TypeOfR4JModification typeOfR4JModification)
        {
            var config = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var baseUrl = _configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri().ToString();

            // Issues already in the tree are moved; others are added. Example URL:
            // ".../projects/PRJ/issues/PRJ-1/move/folder".
            string addOrMove = issueAlreadyInTree ? "move" : "add";
            // Adding to the root also uses the folder endpoint, with the target folder id in the
            // body.
            string issueOrFolder = typeOfR4JModification.addToRoot || typeOfR4JModification.targetTypeIsFolder ? "folder" : "issue";
          
            var client = new RestClient(
                                baseUrl 
                              + urlBaseForV2APICallForProjects 
                              + projectKey 
                              + "/issues/" 
                              + keyOfissueToAddOrUpdate 
                              + "/" 
                              + addOrMove 
                              + "/" 
                              + issueOrFolder)
            {
                Timeout = -1
            };

            var request = NewRequestWithAuthentication(Method.POST, config, client);


            string jsonBody;
            if (typeOfR4JModification.addToRoot || typeOfR4JModification.targetTypeIsFolder)
            {
                // Project folder (= root) must not be specified in request body, else R4J returns Forbidden error (even if parameter is null or 0).
                jsonBody = JsonConvert.SerializeObject(new IssueToFolderMovingDataR4JServerQuery(typeOfR4JModification.targetFolderId));
            }
            else
            {
                jsonBody = JsonConvert.SerializeObject(new IssueTargetForR4JServerQuery(keyOfTargetParentIssue));
            }

            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

            IRestResponse response = client.Execute(request);

            JObject json = response.Content.TrimStart().StartsWith("{") ? JObject.Parse(response.Content) : null;

            // Check authorization
            // User might not have permission to do this operation
            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                string restErrorContent = string.Empty;

                //Extract the content of JSON error. Content displayed in Messagebox is the same as displayed in error from rest https call, that can't be extracted from RestApiErrorMessage
                if (json?["error"] != null)
                {
                    restErrorContent = json["error"].ToString();
                }
                else if (json?["message"] != null)
                {
                    restErrorContent = json["message"].ToString();
                }

                // restErrorContent stays empty when the body carries neither "error" nor
                // "message".
                return new RestApiErrorMessage(String.Format(_languageHelper.GetString("Error_Forbidden_Unauthorized_R4J"), restErrorContent), null);
            }

            // Check for error in response
            if (!response.IsSuccessful)
            {
                return new RestApiErrorMessage(String.Format(_languageHelper.GetString("Error_While_Adding_Node_To_R4JC"), keyOfissueToAddOrUpdate, keyOfTargetParentIssue), null);
            }
            // A null result means success.
            return null;
        }

        public long CreateFolder(string projectKey, string newFolderName, long parentFolderId)
        {
            //OUTPUT LOG
            DateTime createFolderStartTime = DateTime.Now;
            var config = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var client = new RestClient(_configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri() + urlBaseForV2APICallForProjects + projectKey + "/folders")
            {
                Timeout = -1
            };
            var request = NewRequestWithAuthentication(Method.POST, config, client);
            // The parent folder id goes in the body, and the server response holds the new folder
            // node.
            string jsonBody = JsonConvert.SerializeObject(new FolderCreationDataR4JServerQuery(newFolderName, parentFolderId));
            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            JObject json = response.Content.TrimStart().StartsWith("{") ? JObject.Parse(response.Content) : null;
            CheckIfResponseIsForbiddenOrUnauthorized(response, json);

            FolderNode newFolderCreation = json.ToObject<FolderNode>();

            DateTime createFolderEndTime = DateTime.Now;

            TimeSpan createFolderDuration = createFolderEndTime.Subtract(createFolderStartTime);

            //OUTPUT LOG
            _log.Info("Time it took to create the folder " + newFolderName + ": " + createFolderDuration.TotalSeconds.ToString() + " s");
            // Returns the server-assigned id of the created folder.
            return newFolderCreation.id;
        }

        /// <summary>
        /// Depth-first search that returns the first folder whose name matches, checking the folder
        /// itself before its children. Returns -2 when nothing matches.
        /// </summary>
        public long CheckFoldersForName(FolderNode folder, string parentName)
        {
            // Base case: if folder name is searched one, we found it
            if (folder.name == parentName)
            {
                return folder.id;
            }

            // Recursively look at each children
            foreach (FolderNode innerFolders in folder.folders)
            {
                long foundFolderId = CheckFoldersForName(innerFolders, parentName);
                // If we found it, returns id
                if (foundFolderId != failedSearchForFolderIdCode)
                {
                    return foundFolderId;
                }
            }

            // Searched one is not one of folder's children
            return failedSearchForFolderIdCode;
        }

        /// <summary>
        /// Walks the path one level at a time, appending one id per segment to the list passed in
        /// and returning that same list.
        /// </summary>
        public List<long> CheckFoldersCompletePath(List<FolderNode> foldersNodes, List<string> localRequirementPath, List<long> listFoldersIds)
        {
            DateTime startTimeCheckPath = DateTime.Now;
            var localFoldersIds = listFoldersIds;
            int segmentIndex = 0;
            foreach (var innerReqPath in localRequirementPath)
            {
                // The first segment is skipped because it names the root, which is already counted
                // as the -1 entry.
                if (segmentIndex++ != 0)
                {
                    // Only the current level is searched, by exact name. The first match wins if
                    // names repeat.
                    var folderFound = foldersNodes.Count > 0 ? foldersNodes.Find(f => f.name == innerReqPath) : null;

                    if (folderFound != null)
                    {
                        localFoldersIds.Add(folderFound.id);
                        if (folderFound.folders.Count > 0)
                        {
                            foldersNodes = folderFound.folders;
                        }
                        else 
                        {
                            // A leaf folder leaves nothing to search, so every deeper segment is
                            // recorded as -2.
                            foldersNodes = new List<FolderNode>();
                        }
                    }
                    else
                    {
                        // Example: path ["Root","A","B"] with A (id 10) present and B missing
                        // gives [-1, 10, -2].
                        localFoldersIds.Add(failedSearchForFolderIdCode);
                        foldersNodes = new List<FolderNode>();
                    }
                }
            }
            DateTime endTimeCheckPath = DateTime.Now;
            TimeSpan durationCheckPath = endTimeCheckPath.Subtract(startTimeCheckPath);
            _log.Info("Time it took to verify the complete path: " + durationCheckPath.TotalSeconds.ToString() + " s");
            return localFoldersIds;
        }

        public RestApiErrorMessage RemoveFromR4J(string projectKey, string keyOfissueToAddOrUpdate, string keyOfTargetParentIssue, JiraRestProjectPosterService.TypeOfR4JModification typeOfR4JModification)
        {
            var config = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var baseUrl = _configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri().ToString();

            // Unlike add or move, addToRoot is not checked here, so only targetTypeIsFolder
            // selects the folder endpoint.
            string issueOrFolder = typeOfR4JModification.targetTypeIsFolder ? "folder" : "issue";

            var client = new RestClient(
                                baseUrl
                              + urlBaseForV2APICallForProjects
                              + projectKey
                              + "/issues/"
                              + keyOfissueToAddOrUpdate
                              + "/remove/"
                              + issueOrFolder)
            {
                Timeout = -1
            };

            var request = NewRequestWithAuthentication(Method.POST, config, client);

            string jsonBody;
            if (typeOfR4JModification.targetTypeIsFolder)
            {
                // Project folder (= root) must not be specified in request body, else we will get a Forbidden message, even if parameter is null or 0
                jsonBody = JsonConvert.SerializeObject(new IssueToFolderMovingDataR4JServerQuery(typeOfR4JModification.targetFolderId));
            }
            else
            {
                jsonBody = JsonConvert.SerializeObject(new IssueTargetForR4JServerQuery(keyOfTargetParentIssue));
            }

            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);

            IRestResponse response = client.Execute(request);

            // A 204 response has no body to parse, so json is left null.
            JObject json = response.StatusCode == HttpStatusCode.NoContent ? null : JObject.Parse(response.Content);

            CheckIfResponseIsForbiddenOrUnauthorized(response, json);

            // Check for error in response
            if (!response.IsSuccessful)
            {
                // The same localized message as add or move is reused for removal failures.
                return new RestApiErrorMessage(String.Format(_languageHelper.GetString("Error_While_Adding_Node_To_R4JC"), keyOfissueToAddOrUpdate, keyOfTargetParentIssue), null);
            }
            // A null result means success.
            return null;
        }

        /// <summary>
        /// Call Jira's R4J API to know R4J version.
        /// </summary>
        public string GetVersion()
        {
            var config = _configurationHelper.GetCurrentlySelectedConfigurationFromSession();
            var client = new RestClient(_configurationHelper.GetCurrentlySelectedConfigurationFromSession().JiraUri() + urlBaseForV2APICall + "version")
            {
                Timeout = -1,
                ThrowOnAnyError = true
            };
            var request = NewRequestWithAuthentication(Method.GET, config, client);
            IRestResponse response = client.Execute(request);

            // Check authorization
            JObject json = response.Content.TrimStart().StartsWith("{") ? JObject.Parse(response.Content) : null;
            CheckIfResponseIsForbiddenOrUnauthorized(response, json);

            // Forbidden and Unauthorized were already handled above. Any other status of 400 or
            // higher is rethrown, preferring the captured exception.
            if ((int)response.StatusCode >= 400)
            {
                if (response.ErrorException != null)
                    throw response.ErrorException;
                else
                    throw new System.Web.HttpException((int)response.StatusCode, response.ErrorMessage ?? "HTTP Exception " + response.StatusCode);
            }

            // Reads the "version" field of a {"version": "..."} body.
            return json.ToObject<Version>().version;
        }
    }
}
