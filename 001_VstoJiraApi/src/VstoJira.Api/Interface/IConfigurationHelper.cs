/*
 * Defines how Configuration objects are loaded, saved, copied and checked. It has synchronous and
 * asynchronous loaders for one or all configurations and saving of single entries or whole lists.
 * It maps one instance's values onto another and tracks the last used entry by index. It also runs
 * validity checks, formats a server-info dictionary as text and reports whether the connection is
 * cloud-based.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Interface
{
   public interface IConfigurationHelper
   {
      bool SaveConfig(Configuration config, bool overrideExisting = false);
      void Map(Configuration source, Configuration destination);
      void MapSelected(Configuration source, Configuration destination);
      ConfigurationValidity IsValidConfig();
      Task<IEnumerable<Configuration>> LoadConfigurationsAsync();
      void SaveConfigurations(List<Configuration> config);
      void MapToCurrentConfigInstance(Configuration newConfig);
      Configuration LoadConfig();
      IList<Configuration> LoadConfigurations();
      Task<Configuration> LoadLastUsedConfigurationAsync();
      int GetIndexOfLastUsedConfiguration();
      void SetLastUsed(List<Configuration> configurations, int index = 0);
      bool DoesConfigAlreadyExist(Configuration newConfig, List<Configuration> configurations);
      Configuration GetCurrentlySelectedConfigurationFromSession();
      bool GetIsCloudConnection();
      string FormatServerInfo(Dictionary<string, object> serverInfo);
      ConfigurationValidity CheckCurrentConfigurationFieldsValidity();
   }
}
