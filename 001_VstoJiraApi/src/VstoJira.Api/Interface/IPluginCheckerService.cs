/*
 * Declares plugin checks: a simple validity test, a full validation that also outputs server info,
 * and a plugin lookup from a configuration.
 */
using System.Collections.Generic;

namespace VstoJira.Api.Interface
{
    public interface IPluginCheckerService
    {
        bool CheckForValidPlugin(bool stopOnValid = true);

        Helpers.Validators.ValidationResult ValidatePlugins(Configuration configuration, bool includeR4J, string deploymentType, bool includeT4J, out Dictionary<string, object> serverInfo);

        Dictionary<string, object> GetPlugins(Configuration dummyConfig);
    }
}
