/*
 * Declares three asynchronous operations that save a JiraExportConfiguration to Jira. Each takes a
 * CancellationToken and an optional progress updater, and returns a JiraIOResult wrapping a
 * JiraProjectExportResult.
 */
using System.Threading;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestProjectPosterService
    {
        Task<JiraIOResult<JiraProjectExportResult>> SaveToJiraAsync(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater = null);

        Task<JiraIOResult<JiraProjectExportResult>> SaveChangesFromTheDocumentToJira(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater = null);

        Task<JiraIOResult<JiraProjectExportResult>> SaveNewIssuesToJiraAsync(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater = null);
    }
}
