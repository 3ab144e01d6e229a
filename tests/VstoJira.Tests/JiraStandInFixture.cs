/*
 * Starts a JiraStandIn server loaded from the seed.json file beside the test binaries, and hands
 * out clients for it with the fixed admin credentials; Dispose shuts the server down. Each fixture
 * owns its own server, so every test that creates one starts from freshly seeded data.
 */
using System;
using System.IO;
using JiraServer;

namespace VstoJira.Tests
{
    /// <summary>Starts the Jira stand-in with its seed on a free loopback port; each test gets its own.</summary>
    public class JiraStandInFixture : IDisposable
    {
        public const string User = "admin";
        public const string Password = "admin";

        public JiraStandInFixture()
        {
            // seed.json is read from the test output directory, so it has to be there when the
            // tests run.
            Server = new JiraStandIn(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"))).Start();
        }

        public JiraStandIn Server { get; private set; }

        /// <summary>
        /// A new Uri is built from Server.BaseUrl on every access.
        /// </summary>
        public Uri BaseUri => new Uri(Server.BaseUrl);

        public dotNETApiForJiraLib.Jira.Client Client(string user = User, string password = Password)
        {
            return new dotNETApiForJiraLib.Jira.Client(BaseUri) { UserName = user, Password = password };
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
