/*
 * Declares an asynchronous, cancellable export of test steps to Jira that reports progress and
 * returns JiraIOResult entries wrapping issues.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IT4JExportService
    {
        Task<List<JiraIOResult<JiraIssue>>> ExportTestStepsToJira(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater, int apiVersion);
    }
}
