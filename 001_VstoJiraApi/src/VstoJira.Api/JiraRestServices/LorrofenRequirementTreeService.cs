/*
 * Reads requirement trees and requirement paths from a Jira plugin's REST resources and turns the
 * XML replies into folder and issue objects and into lookups keyed by issue key. GetTreeAsync and
 * GetRequirementTreeAsync request a project's tree, then FillFoldersByXml and FillIssuesByXml
 * recurse through folders, issues and nested child requirements. GetFolderPathsAsync and
 * GetFoldersAndIssuesPathsAsync run WalkTree over that tree, building backslash-separated paths
 * for every issue and child requirement into one dictionary. GetRequirementPathByJql instead asks
 * the server for paths matching a JQL query and builds slash-separated paths per issue key.
 * Parsing runs in ContinueWith continuations, so a failed request surfaces as a faulted returned
 * task when t.Result is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using dotNETApiForJiraLib.Jira;
using Jira = dotNETApiForJiraLib.Jira;
using log4net;

namespace VstoJira.Api.JiraRestServices
{
    public class LorrofenRequirementTreeService : JiraRestBase, ILorrofenRequirementTreeService
    {
        private readonly ILog _log;
        /// <summary>
        /// The same log is also passed to the base class, which keeps it as _logBase.
        /// </summary>
        public LorrofenRequirementTreeService(ILog log, VstoJira.Api.Configuration configuration, ILanguageHelper languageHelper, JiraIssueFieldDefinitions jiraIssueFieldDefinitions, IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }
            _log = log;
        }

        /// <summary>
        /// The project key is taken as the text before the first '-' of each issue key, e.g. keys
        /// ABC-1, ABC-7 and XY-3 give "project=ABC or project=XY"; an empty issue list gives an
        /// empty string.
        /// </summary>
        private string CreateJqlFromIssueList(List<JiraIssue> issues)
        {
            List<string> jqlList = new List<string>();
            var distinctProjects = issues.Select(x =>
            {
                return x.GetValue("key").ToString().Split('-')[0];
            }).Distinct();

            foreach (var project in distinctProjects)
            {
                jqlList.Add(string.Format("project={0}", project));
            }
            return string.Join(" or ", jqlList);
        }

        /// <summary>
        /// Get the requirement paths from a jql, or from a list of issues if a jql is not explicitly specified.
        /// If the jql is null or empty, one is created to get all issues from the projects to which the 
        /// specified issues belong.
        /// </summary>
        /// <param name="projectDictionary"></param>
        /// <param name="issues"></param>
        /// <param name="updater"></param>
        /// <param name="userJql"></param>
        /// <returns></returns>
        /// <exception cref="FormatException"></exception>
        public Task<Dictionary<string, List<string>>> GetRequirementPathByJql(Dictionary<String, String> projectDictionary, List<JiraIssue> issues, IProgressUpdater updater, string userJql)
        {
            string jql = string.IsNullOrEmpty(userJql) ? this.CreateJqlFromIssueList(issues) : userJql;
            Version curVersion = Configuration.R4JVersion;
            // A '/' in the JQL needs the POST form, which is only tried when
            // Configuration.R4JVersion is at least 4.2; a missing version or e.g. 4.1 throws
            // FormatException synchronously, before any task is created.
            bool containsDelimiters = jql.Contains("/");
            if (containsDelimiters)
            {
                if (curVersion == null || curVersion.CompareTo(new Version(4,2)) < 0)
                {
                    throw new FormatException("Skipped due to path delimiters in JQL. Please update on your Jira server to R4J version 4.2 to get the requirement path.");
                }                
            }
             
            // Without '/', the escaped JQL becomes the last URL path segment of a GET; with '/',
            // it is sent as the escaped jql query parameter of a POST.
            var task = containsDelimiters ? GenericRequestForXmlAsync(Jira.Client.Method.POST, string.Format("rest/com.easesolutions.jira.plugins.requirements/1.0/issue/req-path?jql={0}", Uri.EscapeDataString(jql))) : GenericRequestForXmlAsync(Jira.Client.Method.GET, string.Format("rest/com.easesolutions.jira.plugins.requirements/1.0/issue/req-path/{0}", Uri.EscapeDataString(jql)));
            return task.ContinueWith(t =>
            {
                XmlDocument document = t.Result;
                Dictionary<string,List<string>> issueList = new Dictionary<string, List<string>>();
                // Each atlassian/data element carries one issue's result; if there are none, the
                // returned dictionary is empty.
                XmlNodeList returnedData = document.SelectNodes("atlassian/data");
                if (returnedData != null)
                {
                    ProcessSelectedNodePathJql(returnedData, projectDictionary, issueList, updater);
                }
                return issueList;
            });
        }

        /// <summary>
        /// E.g. project name "Alpha" with path children "Specs" and "UI" gives "Alpha/Specs/UI";
        /// with no path children the result is just the project name.
        /// </summary>
        private string GetPaths(String projectName, XmlNode node)
        {
            XmlNodeList pathList = node.SelectNodes("path");
            List<string> pathLs = new List<string>();
            pathLs.Add(projectName);
            if (pathList != null)
            {
                foreach (XmlNode path in pathList)
                {
                    pathLs.Add(path.InnerText);
                }
            }
            return string.Join("/", pathLs);
        }

        /// <summary>
        /// Reports progress as i+1 of the element count and adds one entry per data element that
        /// has both paths and issueKey children. A repeated issue key makes Dictionary.Add throw,
        /// and a prjKey missing from projectDictionary throws KeyNotFoundException; either one
        /// faults the task returned by GetRequirementPathByJql.
        /// </summary>
        private void ProcessSelectedNodePathJql(XmlNodeList data, Dictionary<String, String> projectDictionary, Dictionary<string, List<string>> requirementPaths, IProgressUpdater updater)
        {
            int max = (data != null) ? data.Count : 0;
            for(int i = 0; i < max; i++)
            {
                if (updater != null)
                {
                    updater.UpdateProgress(i + 1, max, "Preparing Requirement Path", false, true);
                }
                if (data?.Item(i) != null)
                {
                    // Elements lacking a paths or issueKey child are skipped and get no entry.
                    if (data.Item(i).ChildNodes.Cast<XmlNode>().Any(x => x.Name.Contains("paths")))
                    {
                        if (data.Item(i).ChildNodes.Cast<XmlNode>().Any(x => x.Name.Contains("issueKey")))
                        {
                            XmlNode keyNode = data.Item(i).SelectSingleNode("issueKey");
                            XmlNodeList pathListForNode = data.Item(i).SelectNodes("paths");
                            if (keyNode != null && pathListForNode != null)
                            {
                                requirementPaths.Add(keyNode.InnerText, new List<String>());
                                foreach (XmlNode path in pathListForNode)
                                {
                                    XmlNode prjKey = path.SelectSingleNode("prjKey");
                                    // A paths node without prjKey adds nothing, so an issue can
                                    // end up with an empty list.
                                    if (prjKey != null)
                                    { 
                                        requirementPaths[keyNode.InnerText].Add(GetPaths(projectDictionary[prjKey.InnerText],path));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an unnamed root folder whose Children are the top-level folders and whose Issues
        /// are the issues directly under atlassian/data; a reply without that element gives an
        /// empty root.
        /// </summary>
        public Task<RequirementFolder> GetTreeAsync(string projectKey)
        {
            Task<XmlDocument> task = GenericRequestForXmlAsync(Jira.Client.Method.GET, string.Format("rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{0}", projectKey));

            return task.ContinueWith(t =>
            {
                XmlDocument document = t.Result;
                RequirementFolder mainFolder = new RequirementFolder();
                mainFolder.name = string.Empty;
                XmlNode returnedData = document.SelectSingleNode("atlassian/data");
                if (returnedData != null)
                {
                    FillFoldersByXml(returnedData, mainFolder);
                    FillIssuesByXml(returnedData, mainFolder);
                }
                return mainFolder;
            });
        }

        public Task<Dictionary<String, RequirementPathIssueInfo>> GetFolderPathsAsync(string projectKey, string ProjectName)
        {
            Task<RequirementFolder> task = GetTreeAsync(projectKey);

            return task.ContinueWith(t => {
                Dictionary<String, RequirementPathIssueInfo> result = new Dictionary<string, RequirementPathIssueInfo>();
                // The root is walked with path "\" and the project name, so root issues get paths
                // such as "Proj\" and deeper levels build on that prefix.
                this.WalkTree(result, t.Result, "\\", ProjectName);
                return result;
            });
        }

        /// <summary>
        /// Same walk as GetFolderPathsAsync, also returning GetRequirementTreeAsync's folder list
        /// as Item2.
        /// </summary>
        public Task<Tuple<Dictionary<string, RequirementPathIssueInfo>, List<RequirementFolder>>> GetFoldersAndIssuesPathsAsync(string projectKey, string projectName)
        {
            Task<Tuple<RequirementFolder, List<RequirementFolder>>> task = GetRequirementTreeAsync(projectKey);

            return task.ContinueWith(t => {
                Dictionary<String, RequirementPathIssueInfo> result = new Dictionary<string, RequirementPathIssueInfo>();
                this.WalkTree(result, t.Result.Item1, "\\", projectName);
                return new Tuple<Dictionary<String, RequirementPathIssueInfo>, List<RequirementFolder>>(result, t.Result.Item2);
            });
        }

        /// <summary>
        /// The reply is parsed twice: once into the full tree for Item1, and once more into a
        /// second tree without root-level issues, from which the folder list for Item2 is taken.
        /// </summary>
        private Task<Tuple<RequirementFolder, List<RequirementFolder>>> GetRequirementTreeAsync(string projectKey)
        {
            Task<System.Xml.XmlDocument> task = GenericRequestForXmlAsync(Jira.Client.Method.GET, string.Format("rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{0}", projectKey));
            return task.ContinueWith(t =>
            {
                XmlDocument document = t.Result;
                RequirementFolder mainFolder = new RequirementFolder();
                mainFolder.name = string.Empty;
                XmlNode returnedData = document.SelectSingleNode("atlassian/data");
                if (returnedData != null)
                {
                    FillFoldersByXml(returnedData, mainFolder);
                    FillIssuesByXml(returnedData, mainFolder);
                }
                List<RequirementFolder> parentFolderList = new List<RequirementFolder>();
                RequirementFolder parentFolder = new RequirementFolder();
                XmlNode node = t.Result.SelectSingleNode("atlassian/data"); 
                if (node != null)
                {
                    FillFoldersByXml(node, parentFolder);
                }
                // fillFolders collects the second root and then only the first child at each level
                // down the chain; Item2 is the Children of the first collected folder whose
                // ParentId is -1, or null if none matches.
                FillFoldersFn fillFolders = null;
                fillFolders = delegate (List<RequirementFolder> result, RequirementFolder folder, FillFoldersFn fn)
                {
                    result.Add(folder);
                    if (folder.Children.Count > 0)
                    {
                        fn(result, folder.Children[0], fn);
                    }
                };
                fillFolders(parentFolderList, parentFolder, fillFolders);
                // Return tuple
                return new Tuple<RequirementFolder, List<RequirementFolder>>(mainFolder, parentFolderList.FirstOrDefault(x => x.ParentId == -1)?.Children);
            });
        }

        /// <summary>
        /// Lets the anonymous method recurse by receiving itself as fn.
        /// </summary>
        private delegate void FillFoldersFn(List<RequirementFolder> result, RequirementFolder folder, FillFoldersFn fn);

        /// <summary>
        /// Each 'folders' child becomes a RequirementFolder that is filled with its own subfolders
        /// and issues before being added to folder.Children, so the whole subtree is built
        /// depth-first; a null root or folder throws ArgumentException.
        /// </summary>
        public void FillFoldersByXml(XmlNode root, RequirementFolder folder)
        {
            if (root == null)
            {
                throw new ArgumentException("root");
            }

            if(folder == null)
            {
                throw new ArgumentException("folder");
            }
             
            XmlNodeList folders = root.SelectNodes("folders");
            
            foreach (XmlNode folderNode in folders)
            {
                RequirementFolder rFolder = FolderByXml(folderNode);
                FillFoldersByXml(folderNode, rFolder);
                FillIssuesByXml(folderNode, rFolder);
                folder.Children.Add(rFolder);
            } 
        }

        /// <summary>
        /// Reads the id, name and parent child elements; a missing element raises
        /// NullReferenceException and non-integer text raises FormatException from XmlConvert.
        /// </summary>
        public RequirementFolder FolderByXml(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentException("node");
            }

            return new RequirementFolder() { 
                id =  XmlConvert.ToInt32(node.SelectSingleNode("id").InnerText),
                name = node.SelectSingleNode("name").InnerText,
                ParentId = XmlConvert.ToInt32(node.SelectSingleNode("parent").InnerText)
            };
        }

        /// <summary>
        /// Nested child requirements are read only when childReqs holds at least one childReq.
        /// </summary>
        private void FillIssuesByXml(XmlNode root, RequirementFolder folder)
        {
            XmlNodeList issuesXml = root.SelectNodes("issues");
            foreach (XmlNode issueNode in issuesXml)
            {
                RequirementIssue issue = new RequirementIssue();
                issue.Id = XmlConvert.ToInt32(issueNode.SelectSingleNode("id").InnerText);
                issue.IssueId = XmlConvert.ToInt32(issueNode.SelectSingleNode("issueId").InnerText);
                issue.IssueKey = issueNode.SelectSingleNode("key").InnerText;
                if (issueNode.SelectSingleNode("childReqs")?.SelectSingleNode("childReq") != null)
                {
                    XmlNode childrenNode = issueNode.SelectSingleNode("childReqs");
                    List<ChildRequirementIssue> childList = new List<ChildRequirementIssue>();
                    issue.ChildList.AddRange(GetChildRequirementsList(childrenNode, childList));
                }
                folder.Issues.Add(issue);
            }
        }

        /// <summary>
        /// Appends one ChildRequirementIssue per childReq to childlist, first recursing into that
        /// child's own childReqs to fill its ChildList, and returns the same list object it was
        /// given.
        /// </summary>
        private List<ChildRequirementIssue> GetChildRequirementsList(XmlNode root, List<ChildRequirementIssue> childlist)
        {
            XmlNodeList childrenNodelist = root.SelectNodes("childReq");
            foreach (XmlNode childNode in childrenNodelist)
            {
                ChildRequirementIssue child = new ChildRequirementIssue();
                if (childNode.SelectSingleNode("childReqs") != null)
                {
                    GetChildRequirementsList(childNode.SelectSingleNode("childReqs"), child.ChildList);
                }
                child.IssueId = XmlConvert.ToInt32(childNode.SelectSingleNode("issueId").InnerText);
                child.IssueKey = childNode.SelectSingleNode("key").InnerText;
                childlist.Add(child);
            }
            return childlist;
        }

        /// <summary>
        /// Adds entries for parent and every descendant to infList, each descendant before its
        /// ancestor. E.g. called with "Proj\Specs\REQ-1" for REQ-2, whose child is REQ-3: REQ-3 is
        /// added with path "Proj\Specs\REQ-1\REQ-2", then REQ-2 with path "Proj\Specs\REQ-1" and a
        /// ChildPathList holding REQ-3.
        /// </summary>
        private void SetPathList(string parentPath, ChildRequirementIssue parent, ref List<RequirementPathIssueInfo> infList)
        {
            RequirementPathIssueInfo rpii = new RequirementPathIssueInfo();
            rpii.path = parentPath;
            rpii.issueKey = parent.IssueKey;
            foreach (var child in parent.ChildList)
            {
                if (parent.ChildList.Any())
                {
                    SetPathList(string.Format("{0}\\{1}", parentPath, parent.IssueKey), child, ref infList);
                }
                RequirementPathIssueInfo childInfo = new RequirementPathIssueInfo();
                childInfo.path = string.Format("{0}\\{1}", parentPath, parent.IssueKey);
                childInfo.issueKey = child.IssueKey;
                rpii.ChildPathList.Add(childInfo);
            }
            infList.Add(rpii);
        }

        /// <summary>
        /// Example: project "Proj", a top-level folder "Specs" (parent not positive) holding folder
        /// "UI" (positive parent). Root issues get "Proj\", Specs gives "Proj\" + "Specs" =
        /// "Proj\Specs", and UI gives "Proj\Specs\UI". projectName is passed as "" on recursion
        /// because it is already part of path.
        /// </summary>
        private void WalkTree(Dictionary<String, RequirementPathIssueInfo> result, RequirementFolder folder, String path = "", String projectName = "")
        {
            foreach (var issue in folder.Issues)
            {
                this.SetPathInChildRequirements(result, folder, path, projectName, issue);
            }
            foreach (var childFolder in folder.Children)
            {
                var subpath = projectName + path;
                if (childFolder.ParentId > 0)
                {
                    subpath = subpath + @"\";
                }
                subpath = subpath + childFolder.name;
                this.WalkTree(result, childFolder, subpath, "");
            }
        }
        /// <summary>
        /// Records an issue and its nested child requirements in result. If the issue key is
        /// already present, nothing is written and an error is logged. Because child entries share
        /// the same dictionary, an issue that already appeared as another issue's child also takes
        /// that branch.
        /// </summary>
        private void SetPathInChildRequirements(Dictionary<String, RequirementPathIssueInfo> result, RequirementFolder folder, String path, String projectName, RequirementIssue issue)
        {
            if (!result.ContainsKey(issue.IssueKey))
            {
                RequirementPathIssueInfo rpii = new RequirementPathIssueInfo();
                rpii.issueKey = issue.IssueKey;
                rpii.parentFolder = folder;
                rpii.path = projectName + path;
                if (issue.ChildList.Any())
                {
                    List<RequirementPathIssueInfo> childRequirementPathIssueInfoList = new List<RequirementPathIssueInfo>();
                    foreach (var child in issue.ChildList)
                    {
                        SetPathList(string.Format("{0}\\{1}", projectName + path, issue.IssueKey), child, ref childRequirementPathIssueInfoList);
                    }
                    rpii.ChildPathList = childRequirementPathIssueInfoList;
                    // The list holds every descendant, deepest first, so each gets its own entry;
                    // the indexer overwrites any entry already stored under the same key.
                    foreach (var childs in rpii.ChildPathList)
                    {
                        result[childs.issueKey] = childs;
                    }
                }
                // The issue's own entry is written after its children, so it wins if a child
                // carries the same key.
                result[issue.IssueKey] = rpii;
            } else
            {
                _log.ErrorFormat("Issue with key {0} exists multiple times in project", issue.IssueKey);
            }
        }
    }
}
