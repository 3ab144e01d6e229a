/*
 * Declares an asynchronous contract that returns the list of Jira issue priorities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestIssuePriorityService
    {
        Task<List<JiraIssuePriority>> GetIssuePriorityListAsync();
    }
}
