using System;
using System.IO;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.IoC;
using Xunit;

// The add-in's container is static and the code reaches it from everywhere (logging, sorting): no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VstoJira.Tests
{
    /// <summary>
    /// The add-in's registry initialised as the add-in's start does, with a temporary install folder and a session
    /// connected to the Jira stand-in. Tests that use it run one after another (the container is static).
    /// </summary>
    public sealed class AddInContainer : IDisposable
    {
        public AddInContainer()
        {
            Jira = new JiraStandInFixture();
            // Each container gets its own install folder, named by a new Guid, and Dispose deletes
            // it.
            InstallPath = Path.Combine(Path.GetTempPath(), "vstojira-addin-" + Guid.NewGuid());
            Directory.CreateDirectory(InstallPath);
            // The static registry must be initialised before Get, because Get reads
            // VstoJiraApiIoC.Container.
            VstoJiraApiIoC.Initialize(InstallPath, null);
            var session = Get<Configuration>();
            session.ConfigurationName = "stand-in";
            session.JiraServer = Jira.Server.BaseUrl;
            session.User = JiraStandInFixture.User;
            session.Password = JiraStandInFixture.Password;
        }

        public JiraStandInFixture Jira { get; }
        public string InstallPath { get; }

        public T Get<T>() => VstoJiraApiIoC.Container.GetInstance<T>();

        /// <summary>Lets the window's queued work run until the condition holds (or 20 seconds pass).</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                // DoEvents runs the window messages queued on this thread; without it, work posted
                // to a window never runs while the test waits.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // The condition is checked once more, so a late success still passes after the
            // 20-second loop ends.
            Assert.True(condition(), "the window did not get there in time");
        }

        public void Dispose()
        {
            Jira.Dispose();
            Directory.Delete(InstallPath, true);
        }
    }

    /// <summary>
    /// The name matches the [Collection("AddIn")] attributes, so those tests share one collection
    /// and never run at once.
    /// </summary>
    [CollectionDefinition("AddIn", DisableParallelization = true)]
    public class AddInCollection
    {
    }
}
