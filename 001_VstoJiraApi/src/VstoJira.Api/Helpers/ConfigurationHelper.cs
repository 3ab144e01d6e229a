/*
 * Stores the list of Jira connections in one serialized file and keeps one session instance,
 * _current, that the rest of the add-in reads. Loading decrypts a password only for entries with
 * StorePassword set and nulls the rest, while saving writes copies so that the in-memory list
 * keeps its clear passwords. Saving a connection flags one entry of the list as last used and
 * rewrites the whole file, and the constructor loads that entry into the session. Entries are
 * matched by ConfigurationName, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;

namespace VstoJira.Api.Helpers
{
    /// <summary>
    /// Keeps the Jira connections in the add-in's configuration file and the one in use in the session
    /// (the <see cref="Configuration"/> singleton). Passwords are stored encrypted, and only when asked to.
    /// </summary>
    public class ConfigurationHelper : IConfigurationHelper
    {
        /// <summary>
        /// The instance handed in from outside; it is filled in place and never replaced, so every
        /// holder of the same reference sees each change.
        /// </summary>
        private readonly Configuration _current;
        private readonly ISerializer _serializer;
        private readonly IAppDataProvider _appDataProvider;
        private readonly ICrypto _crypto;

        public ConfigurationHelper(Configuration current, ISerializer serializer, IAppDataProvider appDataProvider, ICrypto crypto)
        {
            _current = current;
            _serializer = serializer;
            _appDataProvider = appDataProvider;
            _crypto = crypto;
            LoadConfig(); // the session starts with the connection used last
        }

        public Configuration GetCurrentlySelectedConfigurationFromSession()
        {
            return _current;
        }

        public bool GetIsCloudConnection()
        {
            return _current.GetIsCloudConnection();
        }

        public ConfigurationValidity CheckCurrentConfigurationFieldsValidity()
        {
            // Server and user are checked before the credentials, so a configuration missing both
            // kinds of values reports Insufficient.
            if (string.IsNullOrWhiteSpace(_current.JiraServer) || string.IsNullOrWhiteSpace(_current.User))
            {
                return ConfigurationValidity.Insufficient;
            }
            // Either a password or an API key is enough; since passwords not stored are loaded as
            // null, a reloaded entry without StorePassword and without a key ends up here.
            if (string.IsNullOrEmpty(_current.Password) && string.IsNullOrEmpty(_current.APIKey))
            {
                return ConfigurationValidity.NoPassword;
            }
            return ConfigurationValidity.AllGood;
        }

        public ConfigurationValidity IsValidConfig()
        {
            return CheckCurrentConfigurationFieldsValidity();
        }

        public string FormatServerInfo(Dictionary<string, object> serverInfo)
        {
            // One "key: value" line per entry; a null dictionary gives an empty string.
            return serverInfo == null ? string.Empty : string.Join(Environment.NewLine, serverInfo.Select(p => $"{p.Key}: {p.Value}"));
        }

        public bool SaveConfig(Configuration config, bool overrideExisting = false)
        {
            var configurations = LoadConfigurations().ToList();
            // The match ignores case, so "Prod" and "prod" are the same connection.
            int index = configurations.FindIndex(c => SameName(c, config));
            // An existing name is refused, leaving the file untouched, unless the caller asks to
            // override it.
            if (index >= 0 && !overrideExisting)
            {
                return false;
            }
            if (index >= 0)
            {
                configurations[index] = config;
            }
            else
            {
                configurations.Add(config);
                // A new entry goes to the end, and that index is the one SetLastUsed flags.
                index = configurations.Count - 1;
            }
            // This both flags the saved entry as last used and writes the whole list back to the
            // file.
            SetLastUsed(configurations, index);
            return true;
        }

        public void Map(Configuration source, Configuration destination)
        {
            destination.ConfigurationName = source.ConfigurationName;
            destination.JiraServer = source.JiraServer;
            destination.JiraServerDeploymentType = source.JiraServerDeploymentType;
            destination.User = source.User;
            destination.Password = source.Password;
            destination.StorePassword = source.StorePassword;
            destination.APIKey = source.APIKey;
            destination.WriteDebugLogs = source.WriteDebugLogs;
            destination.MaxComments = source.MaxComments;
            destination.Compare = source.Compare;
            destination.Display = source.Display;
            destination.LastUsed = source.LastUsed;
            MapSelected(source, destination);
        }

        public void MapSelected(Configuration source, Configuration destination)
        {
            destination.SelectedTab = source.SelectedTab;
            destination.SelectedProject = source.SelectedProject;
            destination.SelectedFilter = source.SelectedFilter;
            destination.SelectedJql = source.SelectedJql;
            destination.SelectedJqlFilter = source.SelectedJqlFilter;
            destination.SelectedFields = source.SelectedFields;
            destination.SortingType = source.SortingType;
            destination.ProjectKeyR4JSelectedForSorting = source.ProjectKeyR4JSelectedForSorting;
            destination.ProjectNameR4JSelectedForSorting = source.ProjectNameR4JSelectedForSorting;
        }

        public void MapToCurrentConfigInstance(Configuration newConfig)
        {
            if (!SameName(newConfig, _current) || newConfig.JiraServer != _current.JiraServer)
            {
                // another server: what was read from the old one no longer holds
                _current.Globals = null;
                _current.ServerInfo = null;
                _current.R4JVersion = null;
                _current.T4JVersion = null;
            }
            // Map leaves the XmlIgnore members alone, so they survive when name and server stay
            // the same.
            Map(newConfig, _current);
        }

        public Task<IEnumerable<Configuration>> LoadConfigurationsAsync()
        {
            // The file read and the decryption run on the thread pool.
            return Task.Run(() => (IEnumerable<Configuration>)LoadConfigurations());
        }

        public IList<Configuration> LoadConfigurations()
        {
            var path = _appDataProvider.GetConfigPath();
            if (!File.Exists(path))
            {
                // A missing file means no connections yet, not an error.
                return new List<Configuration>();
            }
            var configurations = _serializer.Load<List<Configuration>>(path);
            foreach (var config in configurations)
            {
                // Entries saved without StorePassword hold no password, so they come back with
                // null.
                config.Password = config.StorePassword ? _crypto.Decrypt(config.Password) : null;
            }
            return configurations;
        }

        public void SaveConfigurations(List<Configuration> config)
        {
            var stored = config.Select(c =>
            {
                // A fresh copy is written so that encrypting does not overwrite the clear password
                // of the caller's entry.
                var copy = new Configuration();
                Map(c, copy);
                copy.Password = c.StorePassword ? _crypto.Encrypt(c.Password) : null;
                return copy;
            }).ToList();
            _serializer.Save(_appDataProvider.GetConfigPath(), stored);
        }

        /// <summary>The session's configuration; while the session has no connection yet, the one used last is loaded into it.</summary>
        public Configuration LoadConfig()
        {
            // Once the session has a server and a user it is kept as it is, so a connection set
            // during the session is not replaced by the file's.
            if (!string.IsNullOrWhiteSpace(_current.JiraServer) && !string.IsNullOrWhiteSpace(_current.User))
            {
                return _current;
            }
            var configurations = LoadConfigurations();
            // The index is -1 only for an empty list; the session then stays as it was.
            int index = GetIndexOfLastUsed(configurations);
            if (index >= 0)
            {
                MapToCurrentConfigInstance(configurations[index]);
            }
            return _current;
        }

        public Task<Configuration> LoadLastUsedConfigurationAsync()
        {
            return Task.Run(() =>
            {
                var configurations = LoadConfigurations();
                int index = GetIndexOfLastUsed(configurations);
                // Unlike LoadConfig, this returns the stored entry itself and leaves the session
                // untouched; it gives null when no connections are stored.
                return index >= 0 ? configurations[index] : null;
            });
        }

        public int GetIndexOfLastUsedConfiguration()
        {
            return GetIndexOfLastUsed(LoadConfigurations());
        }

        public void SetLastUsed(List<Configuration> configurations, int index = 0)
        {
            for (int i = 0; i < configurations.Count; i++)
            {
                // Exactly one entry is flagged when index is in range; an index out of range
                // clears every flag.
                configurations[i].LastUsed = i == index;
            }
            SaveConfigurations(configurations);
        }

        public bool DoesConfigAlreadyExist(Configuration newConfig, List<Configuration> configurations)
        {
            return configurations.Any(c => SameName(c, newConfig));
        }

        private static int GetIndexOfLastUsed(IList<Configuration> configurations)
        {
            for (int i = 0; i < configurations.Count; i++)
            {
                if (configurations[i].LastUsed)
                {
                    return i;
                }
            }
            // Example: three entries with none flagged give 0, the first; an empty list gives -1.
            return configurations.Count > 0 ? 0 : -1;
        }

        private static bool SameName(Configuration a, Configuration b)
        {
            // Ordinal comparison ignoring case; two null names count as equal.
            return string.Equals(a.ConfigurationName, b.ConfigurationName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
