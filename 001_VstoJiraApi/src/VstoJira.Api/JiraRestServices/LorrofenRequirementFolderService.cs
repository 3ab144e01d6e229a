/*
 * Builds request paths for the requirements plugin's REST tree endpoints and sends them through
 * the base class's XML request helper. Issue and folder operations turn a folder with a positive
 * id into an id segment in the path. GetCreatedFolders reads the project tree back and fills it
 * through the injected tree service.
 */
using dotNETApiForJiraLib.Jira;
using System.Threading.Tasks;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using log4net;


namespace VstoJira.Api.JiraRestServices
{
	public class LorrofenRequirementFolderService : JiraRestBase, ILorrofenRequirementFolderService
	{
		/// <summary>
		/// Lets the recursive lambda in GetCreatedFolders call itself by receiving itself as an
		/// argument.
		/// </summary>
		private delegate void FillFoldersFn(List<RequirementFolder> result, RequirementFolder folder, FillFoldersFn fn);

		private readonly ILorrofenRequirementTreeService _treeService;
		private readonly ILog _log; 

		/// <summary>
		/// log and treeService fail fast with ArgumentNullException; the other arguments go
		/// straight to the base constructor.
		/// </summary>
		public LorrofenRequirementFolderService(ILog log, Configuration configuration, ILanguageHelper languageHelper, ILorrofenRequirementTreeService treeService, IConfigurationHelper configurationHelper) : base(configuration, languageHelper, configurationHelper, log)
		{
			if (log == null) { throw new System.ArgumentNullException(nameof(log)); }
			if (treeService == null) { throw new System.ArgumentNullException(nameof(treeService)); }
			_treeService = treeService;
			_log = log;
		}

		public Task AddIssueAsync(string prjKey, RequirementFolder dest, string issueKey)
		{
			string path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey}/folderissue";
			// A positive id adds a folder segment, a zero or negative id switches to the root
			// route, and a null folder keeps folderissue with no id; for example id 7 and key
			// ABC-1 give .../folderissue/7/?issuekey=ABC-1.
			if (dest != null && dest.id > 0)
			{
				path += string.Format("/{0}", dest.id);
			}
			if (dest != null && dest.id <= 0)
			{
				path = path.Replace("folderissue", "rootissue");
			}
			path += string.Format("/?issuekey={0}", issueKey);

			return GenericRequestForXmlAsync(Client.Method.POST, path);
		}

		public Task RemoveIssueAsync(string prjKey, RequirementFolder source, string issueKey)
		{
			string path = string.Empty;
			// Only a null folder or id zero targets the root, where the query is added only for a
			// non-empty key; a negative id takes the folder route without an id segment.
			if (source == null || source.id == 0)
			{
				path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey}/rootissue";
				if (!string.IsNullOrEmpty(issueKey))
				{
					path += $"?issuekey={issueKey}";
				}
			}
			else
			{
				path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey}/folderissue";
				if (source != null && source.id > 0)
				{
					path += $"/{source.id}";
				}
				path += $"/?issuekey={issueKey}";
			}

			return GenericRequestForXmlAsync(Client.Method.DELETE, path);
		}

		public Task MoveIssueAsync(string prjKey, RequirementFolder source, RequirementFolder dest, string issueKey)
		{
			string path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey}/moveissue?issuekey={issueKey}";
			// from and to are each left out unless their folder is non-null with a positive id.
			if (source != null && source.id > 0)
			{
				path += string.Format("&from={0}", source.id);
			}
			if (dest != null && dest.id > 0)
			{
				path += string.Format("&to={0}", dest.id);
			}

			return GenericRequestForXmlAsync(Client.Method.POST, path);
		}

		public Task MoveFolderAsync(string prjKey, string folderName, RequirementFolder destinationFolder)
		{
			string path = string.Empty;
			// Here the project key is upper-cased, and the name is URL-encoded so spaces or
			// ampersands survive in the query.
			if (destinationFolder == null || destinationFolder.id <= 0)
			{
				path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey.ToUpper()}/folder";
			}
			else
			{
				path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{prjKey.ToUpper()}/folder/{destinationFolder.id}";
			}
			if (!string.IsNullOrEmpty(folderName))
			{
				path += string.Format("?name={0}", HttpUtility.UrlEncode(folderName));
			}

			return GenericRequestForXmlAsync(Client.Method.POST, path);
		}

		public Task ChildRequirementAsync(Client.Method method, string prjKey, string parentIssueKey, string childIssueKey = "")
		{
			string path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/child-req/{prjKey}/{parentIssueKey}";

			// GET requests never carry the child key, even when one is passed.
			if (childIssueKey != string.Empty && method != Client.Method.GET)
			{
				path += $"?childKey={childIssueKey}";
			}

			return GenericRequestForXmlAsync(method, path);
		}

		public Task<List<RequirementFolder>> GetCreatedFolders(string projectKey)
		{
			string path = $"rest/com.easesolutions.jira.plugins.requirements/1.0/tree/{projectKey.ToUpper()}";

			return GenericRequestForXmlAsync(Client.Method.GET, path).ContinueWith(t =>
			{
				var result = new List<RequirementFolder>();
				var folder = new RequirementFolder();
				
				// Without a data node the root folder stays empty; reading t.Result rethrows when
				// the request failed.
				var node = t.Result.SelectSingleNode("atlassian/data");
				if (node != null)
				{
					_treeService.FillFoldersByXml(node, folder);
				}

				FillFoldersFn fillFolders = null;
				// Walks only the first-child chain, adding the root and then each first child in
				// turn.
				fillFolders = (r, f, fnRecurse) =>
				{
					r.Add(f);
					if (f.Children.Count > 0) { fnRecurse.Invoke(r, f.Children[0], fnRecurse); }
				};

				fillFolders.Invoke(result, folder, fillFolders);

				// Returns the children of the first collected folder whose ParentId is -1.
				return result.FirstOrDefault(x => x.ParentId == -1).Children;
			});
		}
	}
}
