using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestSuggestionsService
    {
        /// <summary>
        /// Used to get the assignee list.
        /// </summary>
        /// <param name="query">The first characters to filter the assignees.</param>
        /// <returns>The list of assignees.</returns>
        Task<List<JiraLabels>> GetAssingeeListAsync(string query);

        /// <summary>
        /// Takes no query, unlike GetAssingeeListAsync; both return JiraLabels.
        /// </summary>
        Task<List<JiraLabels>> GetIssueLabelsListAsync();
    }
}
