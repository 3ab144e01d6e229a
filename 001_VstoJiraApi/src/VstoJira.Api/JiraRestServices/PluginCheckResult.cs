/*
 * Groups a plugin, its display name and a pending task that yields its version check.
 */
using System.Threading.Tasks;

namespace VstoJira.Api.JiraRestServices
{
#pragma warning disable 1591
    public struct PluginCheckResult
    {
        public Task<VersionCheckResult> taskToGetVersion;

        public Plugin plugin;

        public string friendlyName;
    }
}
