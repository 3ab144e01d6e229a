/*
 * Asynchronously loads the custom field definitions as one JiraIssueFieldDefinitions object.
 */
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
	public interface ICustomFieldHelper
	{
		Task<JiraIssueFieldDefinitions> GetCustomFieldsAsync();
	}
}
