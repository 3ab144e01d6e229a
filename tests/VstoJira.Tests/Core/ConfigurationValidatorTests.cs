/*
 * Checks the English texts LanguageHelper returns and how ConfigurationValidator judges a
 * connection: against a running Jira fixture, with a wrong password, against a port nothing
 * listens on, and with empty fields. Validate blocks on the validator's task through Result.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.Validators;
using Xunit;

namespace VstoJira.Tests.Core
{
    public class ConfigurationValidatorTests
    {
        private readonly LanguageHelper _language = new LanguageHelper();

        private ValidationResult Validate(string server, string user, string password) =>
            new ConfigurationValidator(_language).Validate(new Configuration { JiraServer = server, User = user, Password = password }, CancellationToken.None).Result;

        [Fact]
        public void LanguageHelperGivesTheEnglishTexts()
        {
            Assert.Equal("Test Connection failed", _language.GetString("Connection_Failed"));
            Assert.Equal("At least {0} should be selected to import this issues", _language.GetString("At_Least_RequiredKeys_Should_Be_Present_For_Import"));
        }

        [Fact]
        public void ConnectionIsCheckedAgainstTheServer()
        {
            using (var jira = new JiraStandInFixture())
            {
                // Right credentials give Ok; a wrong password gives Error with the credentials
                // message alone.
                Assert.Equal(Validationstatus.Ok, Validate(jira.Server.BaseUrl, "admin", "admin").Status);

                var wrong = Validate(jira.Server.BaseUrl, "admin", "wrong");
                Assert.Equal(Validationstatus.Error, wrong.Status);
                Assert.Equal(new[] { "Please verify your JIRA credentials" }, wrong.Messages);
            }

            // Binding to port 0 lets the system pick a free port; stopping the listener leaves it
            // unbound, so the server message is expected there.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int freePort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.Equal(new[] { "Please verify the provided JIRA server" }, Validate($"http://127.0.0.1:{freePort}", "admin", "admin").Messages);

            // Empty server and user are each reported; a password alone does not make up for them.
            var empty = Validate("", "", "x");
            Assert.Equal(Validationstatus.Error, empty.Status);
            Assert.Contains("JIRA Server Cannot Be Empty", empty.Messages);
            Assert.Contains("Username Cannot Be Empty", empty.Messages);
        }
    }
}
