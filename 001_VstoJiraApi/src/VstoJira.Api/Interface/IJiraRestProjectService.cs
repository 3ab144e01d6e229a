/*
 * Declares asynchronous lookups of project summaries and of active R4J projects as a string
 * dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestProjectService
    {
        Task<List<JiraProjectSummary>> GetProjectSummaryListAsync();

        Task<Dictionary<string, string>> GetActiveProjectsInR4J();
    }
}
