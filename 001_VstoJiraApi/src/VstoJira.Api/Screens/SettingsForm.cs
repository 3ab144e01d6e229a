/*
 * The dialog loads the stored Jira connections into a list box, shows the selected one in the
 * fields, and writes edits back through the configuration helper. Selecting a row fills the fields
 * through ShowConnection. ReadConnection builds a new Configuration from the fields, on top of the
 * selected connection's other settings, and Save, Save As and Test each start from that read.
 * _connections and the list box items must keep the same order, because one selection index is
 * used on both. After each successful save or delete, the list is reloaded from the helper so the
 * two stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VstoJira.Api.Helpers;
using VstoJira.Api.Helpers.Validators;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Screens
{
    /// <summary>
    /// The Jira connections: edit, save, save as, delete, test, and select the one the session uses,
    /// with the display and compare options of each.
    /// </summary>
    public partial class SettingsForm : Form
    {
        private readonly IConfigurationHelper _configurationHelper;
        private readonly ILanguageHelper _languageHelper;
        private readonly IConfigurationValidator _validator;
        private readonly IMessageBoxHelper _messageBox;
        /// <summary>
        /// The whole list is replaced on each LoadConnections, and its indices match
        /// lbxConnections.Items one to one.
        /// </summary>
        private List<Configuration> _connections = new List<Configuration>();

        public SettingsForm(IConfigurationHelper configurationHelper, ILanguageHelper languageHelper, IConfigurationValidator validator, IMessageBoxHelper messageBox)
        {
            _configurationHelper = configurationHelper;
            _languageHelper = languageHelper;
            _validator = validator;
            _messageBox = messageBox;
            // InitializeComponent must run first, because TranslateControls sets texts on the
            // controls it creates.
            InitializeComponent();
            TranslateControls();
        }

        private void TranslateControls()
        {
            Text = _languageHelper.GetString("Settings");
            lblHeader.Text = _languageHelper.GetString("SettingsHeader");
            lblConnectionDescription.Text = _languageHelper.GetString("SettingsConnectionDescription");
            lblName.Text = _languageHelper.GetString("Name_For_Instance_Bookmark");
            grpOptions.Text = _languageHelper.GetString("Options");
            chkShowIssueKeyHyperlink.Text = _languageHelper.GetString("Txt_Show_Issue_Key_Hyperlink");
            chkShowChangesAsComments.Text = _languageHelper.GetString("Txt_Show_Changed_Values_As_Excel_Comments");
            chkWriteDebugLogs.Text = _languageHelper.GetString("Txt_Write_Debug_Logs");
            btnTest.Text = _languageHelper.GetString("Test");
            btnSave.Text = _languageHelper.GetString("Save");
            btnSaveAs.Text = _languageHelper.GetString("Save_As");
            btnDelete.Text = _languageHelper.GetString("Delete");
            btnOk.Text = _languageHelper.GetString("OK");
            btnCancel.Text = _languageHelper.GetString("Cancel");
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            // Preselects the last-used connection. An index out of range leaves no row selected.
            LoadConnections(_configurationHelper.GetIndexOfLastUsedConfiguration());
        }

        /// <summary>
        /// Returns the current list instance. LoadConnections replaces it, so a reference held
        /// across a save or delete still points at the old list.
        /// </summary>
        internal IList<Configuration> Connections => _connections;

        private void LoadConnections(int selected)
        {
            _connections = _configurationHelper.LoadConfigurations().ToList();
            lbxConnections.Items.Clear();
            // Only names go into the list box. The Configuration objects stay in _connections at
            // the same index.
            lbxConnections.Items.AddRange(_connections.Select(c => (object)c.ConfigurationName).ToArray());
            // Setting SelectedIndex raises SelectedIndexChanged, which fills the fields. With an
            // index of -1 or one equal to Count, nothing is selected and the fields keep what they
            // showed.
            if (selected >= 0 && selected < _connections.Count)
            {
                lbxConnections.SelectedIndex = selected;
            }
        }

        private void lbxConnections_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 after Items.Clear or when no row is selected, and indexing
            // _connections with it would throw.
            if (lbxConnections.SelectedIndex >= 0)
            {
                ShowConnection(_connections[lbxConnections.SelectedIndex]);
            }
        }

        /// <summary>Shows a connection's fields and asks its server for the credentials it takes.</summary>
        internal void ShowConnection(Configuration connection)
        {
            txtName.Text = connection.ConfigurationName;
            accountControl.txtServer.Text = connection.JiraServer;
            accountControl.txtUsername.Text = connection.User;
            accountControl.txtPassword.Text = connection.Password;
            accountControl.chkSavePassword.Checked = connection.StorePassword;
            accountControl.jiraServerCredentials1.txtApiKey.Text = connection.APIKey;
            chkShowIssueKeyHyperlink.Checked = connection.Display.ShowIssueKeyHyperlink;
            chkShowChangesAsComments.Checked = connection.Compare.ShowChangesAsExcelComments;
            chkWriteDebugLogs.Checked = connection.WriteDebugLogs;
            // NumericUpDown throws when Value is out of range, so the stored count is clamped
            // first. For example, 5000 becomes the Maximum of 1000, and a negative count becomes
            // the Minimum.
            numMaxComments.Value = Math.Max(numMaxComments.Minimum, Math.Min(numMaxComments.Maximum, connection.MaxComments));
            // The server is asked only when an address is given and the form is visible.
            if (!string.IsNullOrWhiteSpace(connection.JiraServer) && Visible)
            {
                accountControl.jiraServerFieldControl1.CheckDeploymentType();
            }
        }

        /// <summary>The connection as the fields show it; the load selections stay those of the connection shown.</summary>
        internal Configuration ReadConnection()
        {
            var connection = new Configuration();
            // Map copies the selected connection first, so settings this form does not edit carry
            // over. With no selection, they keep the defaults of a new Configuration.
            if (lbxConnections.SelectedIndex >= 0)
            {
                _configurationHelper.Map(_connections[lbxConnections.SelectedIndex], connection);
            }
            connection.ConfigurationName = txtName.Text.Trim();
            connection.JiraServer = accountControl.txtServer.Text.Trim();
            // When the server control has no deployment type, the copied one is kept.
            connection.JiraServerDeploymentType = accountControl.jiraServerFieldControl1.DeploymentType ?? connection.JiraServerDeploymentType;
            connection.User = accountControl.txtUsername.Text.Trim();
            // Password and API key are taken as typed, with no Trim.
            connection.Password = accountControl.txtPassword.Text;
            connection.StorePassword = accountControl.chkSavePassword.Checked;
            // GetIsCloudConnection reads the server and deployment type set just above, so this
            // line must stay after them. A cloud connection gets a null API key.
            connection.APIKey = connection.GetIsCloudConnection() ? null : accountControl.jiraServerCredentials1.txtApiKey.Text;
            // Display and Compare are rebuilt from the check boxes alone. Their properties not set
            // here take the defaults of new instances.
            connection.Display = new DisplayConfiguration { ShowIssueKeyHyperlink = chkShowIssueKeyHyperlink.Checked };
            connection.Compare = new CompareConfiguration { ShowChangesAsExcelComments = chkShowChangesAsComments.Checked };
            connection.WriteDebugLogs = chkWriteDebugLogs.Checked;
            connection.MaxComments = (int)numMaxComments.Value;
            return connection;
        }

        /// <summary>
        /// Saves the connection shown; as a new one, a connection of the same name must not exist.
        /// The saved connection becomes the one the session uses.
        /// </summary>
        internal bool SaveConnection(bool asNew)
        {
            var connection = ReadConnection();
            // The name is already trimmed, so a name of only spaces fails here too.
            if (string.IsNullOrEmpty(connection.ConfigurationName))
            {
                _messageBox.Show(_languageHelper.GetString("Name_For_Instance_Bookmark"), _languageHelper.GetString("Unable_To_Save"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Only a new save checks for a duplicate name.
            if (asNew && _configurationHelper.DoesConfigAlreadyExist(connection, _connections))
            {
                _messageBox.Show(string.Format(_languageHelper.GetString("Configuration_Already_Exists"), connection.ConfigurationName),
                    _languageHelper.GetString("Unable_To_Save"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // An existing connection is overwritten at its index, and SetLastUsed is handed the
            // whole list with that index. Save with no selection falls through to SaveConfig like
            // a new one.
            if (!asNew && lbxConnections.SelectedIndex >= 0)
            {
                _connections[lbxConnections.SelectedIndex] = connection;
                _configurationHelper.SetLastUsed(_connections, lbxConnections.SelectedIndex);
            }
            else
            {
                _configurationHelper.SaveConfig(connection, true);
            }
            // The saved connection becomes the session's, and the reload selects whichever index
            // the helper now reports as last used.
            _configurationHelper.MapToCurrentConfigInstance(connection);
            LoadConnections(_configurationHelper.GetIndexOfLastUsedConfiguration());
            return true;
        }

        /// <summary>Deletes the connection selected, when the user agrees.</summary>
        internal bool DeleteConnection()
        {
            int index = lbxConnections.SelectedIndex;
            // When nothing is selected, the short-circuit returns before _connections[index] is
            // read, and no question is asked.
            if (index < 0 || _messageBox.Show(string.Format(_languageHelper.GetString("Really_Delete_Bookmark"), _connections[index].ConfigurationName),
                    _languageHelper.GetString("Delete"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }
            _connections.RemoveAt(index);
            // After a delete, the first connection becomes the last used.
            _configurationHelper.SetLastUsed(_connections, 0);
            LoadConnections(0);
            if (_connections.Count == 0)
            {
                // With no connection left, nothing is selected, so an empty Configuration clears
                // the fields.
                ShowConnection(new Configuration());
            }
            return true;
        }

        /// <summary>Checks the connection shown against its server; returns the verdict shown to the user.</summary>
        internal ValidationResult TestConnection()
        {
            // The validation runs without cancellation, and the UI thread waits for it before
            // Result is read.
            var task = _validator.Validate(ReadConnection(), CancellationToken.None);
            UIWaitForTask.WaitWithUIPolling(task);
            var result = task.Result;
            if (result.Status == Validationstatus.Ok)
            {
                _messageBox.Show(_languageHelper.GetString("Connection_Successfully_Tested"), _languageHelper.GetString("Connection_Succeeded"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // A failure shows each validator message on its own line.
                _messageBox.Show(string.Join("\n", result.Messages), _languageHelper.GetString("Connection_Failed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            TestConnection();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveConnection(false);
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            SaveConnection(true);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteConnection();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With no selection, OK saves as new, so the duplicate check applies. The dialog
            // closes only when the save succeeds; otherwise its warning shows and the form stays
            // open.
            if (SaveConnection(lbxConnections.SelectedIndex < 0))
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
