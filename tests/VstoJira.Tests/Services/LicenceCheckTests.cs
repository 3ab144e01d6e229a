/*
 * Runs PluginCheckerService against the fixture. ValidatePlugins reads the r4j and t4j versions
 * and licence state into serverInfo and stores the parsed versions and that dictionary on the
 * Configuration. It still reports Ok while the licences are not active, and CheckForValidPlugin
 * then refuses with a "Plugin License Error" dialog. A wrong password makes ValidatePlugins return
 * Error with a credentials message.
 */
using System;
using System.Collections.Generic;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.JiraRestServices;
using Xunit;

namespace VstoJira.Tests.Services
{
    public class LicenceCheckTests : IDisposable
    {
        private readonly JiraStandInFixture _jira = new JiraStandInFixture();

        public void Dispose() => _jira.Dispose();

        /// <summary>
        /// Built from one CoreServices, so the checker writes to the same Configuration the
        /// assertions read back.
        /// </summary>
        private static PluginCheckerService Checker(CoreServices s) =>
            new PluginCheckerService(s.Log, s.FieldDefinitions, s.Configuration, s.Language, s.ConfigurationHelper);

        [Fact]
        public void LicenceIsRefusedAndPluginVersionsAreReported()
        {
            var services = new CoreServices(_jira);
            var checker = Checker(services);

            Dictionary<string, object> serverInfo;
            var result = checker.ValidatePlugins(services.Configuration, true, "Server", true, out serverInfo);
            Assert.Equal(Validationstatus.Ok, result.Status);
            Assert.Equal("Version: 4.10.0 | License: Not active", serverInfo["r4j"]);
            Assert.Equal("Version: 1.9.0 | License: Not active", serverInfo["t4j"]);
            Assert.Equal(new Version(4, 10, 0), services.Configuration.R4JVersion);
            Assert.Equal(new Version(1, 9, 0), services.Configuration.T4JVersion);
            // Same instance, not just equal content: the out dictionary is the one kept on the
            // Configuration.
            Assert.Same(serverInfo, services.Configuration.ServerInfo);

            using (var dialogs = new DialogCloser())
            {
                Assert.False(checker.CheckForValidPlugin(false));
                Assert.Contains(dialogs.Closed, text => text.StartsWith("Plugin License Error"));
            }
        }

        [Fact]
        public void WrongCredentialsAreReported()
        {
            var services = new CoreServices(_jira, password: "wrong");
            Dictionary<string, object> serverInfo;
            var result = Checker(services).ValidatePlugins(services.Configuration, true, "Server", true, out serverInfo);
            Assert.Equal(Validationstatus.Error, result.Status);
            Assert.Equal(new[] { "Verify your Jira username and password" }, result.Messages);
        }
    }
}
