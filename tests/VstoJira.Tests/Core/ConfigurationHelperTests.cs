/*
 * Exercises ConfigurationHelper on a temporary install folder: saving connections to
 * Data/Configuration.xml, loading them back into the one session object, and judging whether the
 * session's fields are enough to connect. xUnit creates a new instance per test, so each test gets
 * its own folder, session and helper. Dispose deletes the folder only if saving created it.
 */
using System;
using System.IO;
using System.Linq;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Provider;
using Xunit;

namespace VstoJira.Tests.Core
{
    public class ConfigurationHelperTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps runs from sharing a folder.
        /// </summary>
        private readonly string _installPath = Path.Combine(Path.GetTempPath(), "vstojira-" + Guid.NewGuid());
        private readonly Configuration _session = new Configuration();
        private readonly ConfigurationHelper _helper;

        public ConfigurationHelperTests()
        {
            _helper = new ConfigurationHelper(_session, new XmlSeralization(), new AppDataPathProvider(_installPath), new ProtectedDataWrapper());
        }

        public void Dispose()
        {
            if (Directory.Exists(_installPath)) Directory.Delete(_installPath, true);
        }

        private static Configuration Connection(string name, string password, bool store) => new Configuration
        {
            ConfigurationName = name, JiraServer = "http://127.0.0.1:8321", User = "admin", Password = password, StorePassword = store
        };

        [Fact]
        public void ConnectionIsSavedAndLoadedWithItsPasswordEncrypted()
        {
            var config = Connection("Test server", "s3cret-pw", true);
            config.Display.ShowIssueKeyHyperlink = true;
            config.SelectedJql = "project = TP";
            Assert.True(_helper.SaveConfig(config));
            // A second save whose name differs only in letter case returns false.
            Assert.False(_helper.SaveConfig(Connection("test SERVER", "other", true)));

            var file = File.ReadAllText(Path.Combine(_installPath, "Data", "Configuration.xml"));
            // The password is written in protected form, never as plain text.
            Assert.DoesNotContain("s3cret-pw", file);

            var loaded = _helper.LoadConfig();
            // LoadConfig fills and returns the session given to the constructor, not a new object.
            Assert.Same(_session, loaded);
            Assert.Equal("s3cret-pw", loaded.Password);
            Assert.True(loaded.Display.ShowIssueKeyHyperlink);
            Assert.Equal("project = TP", loaded.SelectedJql);
            Assert.Equal("http://127.0.0.1:8321/", loaded.JiraUri().AbsoluteUri);
        }

        [Fact]
        public void PasswordStaysOutOfTheFileWhenNotToBeStored()
        {
            _helper.SaveConfig(Connection("A", "first-pw", false));
            _helper.SaveConfig(Connection("B", "second-pw", true));
            // With StorePassword false the password is left out of the file.
            Assert.DoesNotContain("first-pw", File.ReadAllText(Path.Combine(_installPath, "Data", "Configuration.xml")));

            var all = _helper.LoadConfigurations();
            // Connections come back in save order; the last one saved counts as last used, index
            // 1.
            Assert.Equal(new[] { "A", "B" }, all.Select(c => c.ConfigurationName));
            // A connection saved without its password loads with a null password.
            Assert.Null(all[0].Password);
            Assert.Equal(1, _helper.GetIndexOfLastUsedConfiguration());

            // Marking A as last used makes LoadConfig pick it, and with no stored password the
            // session reports NoPassword.
            _helper.SetLastUsed(all.ToList(), 0);
            Assert.Equal(ConfigurationValidity.NoPassword, ValidityAfterLoad());
        }

        [Fact]
        public void ValidityFollowsTheSessionsFields()
        {
            // An empty session is Insufficient; server and user without a password give
            // NoPassword; an empty user drops back to Insufficient even with a password.
            Assert.Equal(ConfigurationValidity.Insufficient, _helper.CheckCurrentConfigurationFieldsValidity());
            _helper.MapToCurrentConfigInstance(Connection("A", null, false));
            Assert.Equal(ConfigurationValidity.NoPassword, _helper.CheckCurrentConfigurationFieldsValidity());
            _session.Password = "pw";
            Assert.Equal(ConfigurationValidity.AllGood, _helper.CheckCurrentConfigurationFieldsValidity());
            _session.User = "";
            Assert.Equal(ConfigurationValidity.Insufficient, _helper.CheckCurrentConfigurationFieldsValidity());
        }

        private ConfigurationValidity ValidityAfterLoad()
        {
            _helper.LoadConfig();
            return _helper.CheckCurrentConfigurationFieldsValidity();
        }
    }
}
