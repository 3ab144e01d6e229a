using System.Collections.Generic;

namespace VstoJira.Api.Interface
{
    public interface IPluginCheckerService
    {
        bool CheckForValidPlugin();

        Dictionary<string, object> GetPlugins(Configuration dummyConfig);
    }
}
