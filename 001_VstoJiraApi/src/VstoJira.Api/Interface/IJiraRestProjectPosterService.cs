using System.Threading;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
    public interface IJiraRestProjectPosterService
    {
        Task<JiraIOResult<JiraProjectExportResult>> SaveToJiraAsync(JiraExportConfiguration toExportConfiguration, CancellationToken cancelToken, IProgressUpdater progressUpdater = null);
    }
}
