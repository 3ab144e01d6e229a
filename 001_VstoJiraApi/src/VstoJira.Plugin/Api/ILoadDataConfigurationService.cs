/*
 * Declares reading and writing the plugin's load-data configuration.
 */
using VstoJira.Plugin.Models;

namespace VstoJira.Plugin.Api
{
    public interface ILoadDataConfigurationService
    {
        LoadDataConfiguration ReadConfiguration();

        void WriteConfiguration(LoadDataConfiguration configuration);
    }
}
