/*
 * Drives add-in forms through their public methods and through private controls reached by
 * reflection, against the Jira server held by the AddInContainer. Each test gets a fresh
 * container, and xUnit disposes it after the test. The "AddIn" collection keeps these tests from
 * running in parallel with other classes in that collection. The tests check that connections are
 * tested, saved to Configuration.xml, deleted and copied, with their dialogs in order. They also
 * check that login input and a cancel click reach the session and the token, and that a form shown
 * from a worker task needs no Invoke from the test thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.Interface;
using VstoJira.Api.Screens;
using VstoJira.Plugin.Excel.Forms;
using Xunit;

namespace VstoJira.Tests.Screens
{
    [Collection("AddIn")]
    public class ScreenTests : IDisposable
    {
        private readonly AddInContainer _addIn = new AddInContainer();

        public void Dispose() => _addIn.Dispose();

        /// <summary>
        /// Reads a field by name, public or not, from the form's own type and casts it. For an
        /// unknown name GetField returns null and the call throws, so names must match the form's
        /// fields exactly.
        /// </summary>
        private static T Control<T>(object form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        [Fact]
        public void SettingsSaveSelectAndDeleteConnections()
        {
            using (var settings = _addIn.Get<SettingsForm>())
            {
                settings.Show();
                // Collects the dialogs raised from here on; its Closed list is read only after
                // Dispose at the end of the test.
                var dialogs = new DialogCloser();
                // The session configuration from the container; the assertion on "Other" shows a
                // successful SaveConnection makes the saved connection current in this instance.
                var session = _addIn.Get<Configuration>();
                settings.ShowConnection(new Configuration { ConfigurationName = "Test server", JiraServer = _addIn.Jira.Server.BaseUrl, User = "admin", Password = "admin", StorePassword = false });
                Assert.Equal(Validationstatus.Ok, settings.TestConnection().Status);
                Assert.True(settings.SaveConnection(true));

                // A wrong password makes TestConnection report a credential message, yet
                // SaveConnection still returns true. Saving "Other" again returns false, which
                // matches the third dialog, "Unable To Save".
                settings.ShowConnection(new Configuration { ConfigurationName = "Other", JiraServer = _addIn.Jira.Server.BaseUrl, User = "admin", Password = "wrong", StorePassword = true });
                Assert.Equal(new[] { "Please verify your JIRA credentials" }, settings.TestConnection().Messages);
                Assert.True(settings.SaveConnection(true));
                Assert.Equal("Other", session.ConfigurationName);
                Assert.False(settings.SaveConnection(true));

                // The file must name the first connection but hold no "admin" password element.
                // With StorePassword false, the first connection's Password is null after saving.
                var file = File.ReadAllText(Path.Combine(_addIn.InstallPath, "Data", "Configuration.xml"));
                Assert.Contains("Test server", file);
                Assert.DoesNotContain(">admin</Password>", file);
                Assert.Equal(new[] { "Test server", "Other" }, new[] { settings.Connections[0].ConfigurationName, settings.Connections[1].ConfigurationName });
                Assert.Null(settings.Connections[0].Password);

                // DeleteConnection raises a Yes/No dialog, the last one in the list, and leaves a
                // single connection.
                Assert.True(settings.DeleteConnection());
                Assert.Single(settings.Connections);

                // SelectedJql has no control on the form, so the assertion below shows that Save
                // As copies it from the connection selected in lbxConnections.
                settings.Connections[0].SelectedJql = "project = TP"; // a load selection, which the form does not show
                Control<ListBox>(settings, "lbxConnections").SelectedIndex = 0;
                Control<TextBox>(settings, "txtName").Text = "Copy";
                Control<Button>(settings, "btnSaveAs").PerformClick();
                Assert.Equal("project = TP", settings.Connections.Single(c => c.ConfigurationName == "Copy").SelectedJql);
                // Disposing first ends collection; Closed then holds caption and button texts in
                // the order the dialogs appeared.
                dialogs.Dispose();
                Assert.Equal(new[] { "Connection Successful: OK", "Test Connection failed: OK", "Unable To Save: OK", "Delete: Yes No" }, dialogs.Closed);
            }
        }

        [Fact]
        public void LoginFormFillsThePasswordOfTheSession()
        {
            // Clearing the password makes the login form its only source; the final assertion
            // checks that the typed value lands in this same session instance.
            var session = _addIn.Get<Configuration>();
            session.Password = null;
            using (var login = _addIn.Get<BasicLoginForm>())
            {
                // Fills the account fields from the session, as the server URL check shows, and
                // leaves the password empty.
                login.FillOutFieldsNoPw();
                login.Show();
                var account = Control<VstoJira.Api.Screens.controls.AccountControl>(login, "accountControl");
                Assert.Equal(_addIn.Jira.Server.BaseUrl, account.txtServer.Text);
                // The password box may turn visible only once messages are pumped, so the test
                // waits for that before measuring it.
                AddInContainer.PumpUntil(() => account.txtPassword.Visible);
                var bounds = account.txtPassword.Bounds;
                // Walks up from the password box to the form's parent, shifting the bounds into
                // each parent's coordinates by its Location, and requires each client area to hold
                // them. For example, bounds at (10,5) inside a panel at (20,30) become (30,35) in
                // the next parent.
                for (var parent = account.txtPassword.Parent; parent != login.Parent; bounds.Offset(parent.Location), parent = parent.Parent)
                {
                    Assert.True(parent.ClientRectangle.Contains(bounds), "the password box lies outside " + parent.Name);
                }
                account.txtPassword.Text = "admin";
                Control<Button>(login, "btnContinue").PerformClick();
                Assert.Equal(DialogResult.OK, login.DialogResult);
                Assert.Equal("admin", session.Password);
            }
        }

        [Fact]
        public void ProgressFormCancelSetsItsToken()
        {
            using (var progress = (ProgressForm)_addIn.Get<IProgressUpdater>())
            {
                // The token exists before the click, so the cancel must flag this token;
                // IsCancelled is checked as well.
                var token = progress.CreateNewCancelToken();
                progress.ShowUpdater();
                progress.UpdateProgress(1, 3, "Loading");
                Control<Button>(progress, "btnCancel").PerformClick();
                Assert.True(token.IsCancellationRequested);
                Assert.True(progress.IsCancelled);
            }
        }

        [Fact]
        public void ProgressReportedFromAWorkerShowsOnTheFormsThread()
        {
            using (var progress = (ProgressForm)_addIn.Get<IProgressUpdater>())
            {
                // ShowUpdater runs on a pool thread. With the form visible, InvokeRequired being
                // false on the test thread shows its handle belongs to this thread, not the
                // worker's.
                System.Threading.Tasks.Task.Run(() => progress.ShowUpdater()).Wait();
                AddInContainer.PumpUntil(() => progress.Visible);
                Assert.False(progress.InvokeRequired);
            }
        }
    }
}
