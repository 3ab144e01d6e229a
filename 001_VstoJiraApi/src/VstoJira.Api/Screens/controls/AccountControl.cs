/*
 * Collects a Jira server address and credentials, showing either a Server or a Cloud credentials
 * panel depending on the deployment type that the server field control reports. That field control
 * drives the screen through events: a check click shows the loading label, and a reported
 * deployment type swaps in the matching panel and sets _isCloud. The public text box and check box
 * properties read _isCloud to pick which panel's controls callers see.
 */
using System;
using System.Windows.Forms;
using VstoJira.Api.Controls.Settings;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.IoC;

namespace VstoJira.Api.Screens.controls
{
    public partial class AccountControl : UserControl
    {
        private readonly ILanguageHelper _languageHelper;
        private string _jiraAccessTokenString;
        private string _jiraApiKeyString;

        public AccountControl()
        {
            //Inicializar componentes
            InitializeComponent();

            // Every panel and the loading label stay hidden until a deployment type is reported,
            // so only the server address field shows at first.
            jiraServerCredentials1.Hide();
            jiraCloudCredentials1.Hide();
            LoadingLabel.Hide();

            jiraServerFieldControl1.CheckJiraServerDeploymentTypeButtonClicked += ShowLoadingForAuthPanel; //Accion visual de mostrar la etiqueta de carga

            jiraServerFieldControl1.JiraServerDeploymentTypeFound += ChangeAuthsMethodForServerType; //Accion visual de mostrar los campos de autenticación correspondientes (Server o Cloud)

            jiraServerFieldControl1.TextUpdated += UpdateJiraServerAndCloud;

            // With no container, no language helper or version service is set, so
            // TranslateControls returns early and labels keep their designer text.
            if (VstoJiraApiIoC.Container != null)
            {
                _languageHelper = VstoJiraApiIoC.Container.GetInstance<ILanguageHelper>();
                jiraServerFieldControl1.VersionService = VstoJiraApiIoC.Container.GetInstance<IJiraServerVersionService>();
            }
        }

        /// <summary>
        /// Keeps the Cloud panel's server label matching what the user types in the address field.
        /// </summary>
        private void UpdateJiraServerAndCloud(object sender, string newText)
        {
            jiraCloudCredentials1.lblJiraServerURL.Text = newText;
        }

        private void AccountControl_Load(object sender, EventArgs e)
        {
            TranslateControls();
            // Detection runs on load only when an address is already filled in, so a pre-filled
            // server shows its credentials panel without a click.
            if (!string.IsNullOrWhiteSpace(txtServer.Text))
            {
                jiraServerFieldControl1.CheckDeploymentType();
            }
        }

        /// <summary>The server address field.</summary>
        public TextBox txtServer => jiraServerFieldControl1.txtServer;

        /// <summary>The user field of the credentials shown (Server or Cloud).</summary>
        public TextBox txtUsername => _isCloud ? jiraCloudCredentials1.txtUsername : jiraServerCredentials1.txtUsername;

        /// <summary>The password (Server) or API token (Cloud) field of the credentials shown.</summary>
        public TextBox txtPassword => _isCloud ? jiraCloudCredentials1.txtPassword : jiraServerCredentials1.txtPassword;

        /// <summary>
        /// _isCloud starts false, so before any Cloud detection these properties return the Server
        /// panel's controls.
        /// </summary>
        public CheckBox chkSavePassword => _isCloud ? jiraCloudCredentials1.chkSavePassword : jiraServerCredentials1.chkSavePassword;

        private bool _isCloud;

        public void TranslateControls()
        {
            if (_languageHelper == null)
            {
                return;
            }

            jiraServerFieldControl1.JiraServerLabel.Text = _languageHelper.GetString("JIRA_Server");

            jiraCloudCredentials1.lblUsername.Text = _languageHelper.GetString("Username");
            jiraCloudCredentials1.lblPassword.Text = _languageHelper.GetString("JIRA_API_Key");
            jiraCloudCredentials1.chkSavePassword.Text = _languageHelper.GetString("SavePassword");

            jiraServerCredentials1.lblUsername.Text = _languageHelper.GetString("Username");
            jiraServerCredentials1.lblPassword.Text = _languageHelper.GetString("Password");
            jiraServerCredentials1.chkSavePassword.Text = _languageHelper.GetString("SavePassword");

            // Cached for ChangeAuthsMethodForServerType; they stay null if the helper was missing.
            _jiraApiKeyString = _languageHelper.GetString("JIRA_API_Key");
            _jiraAccessTokenString = _languageHelper.GetString("JIRA_Personal_Access_Token");
        }

        public void ShowLoadingForAuthPanel(object sender, EventArgs e)
        {
            ShowLoadingForAuthPanel();
        }

        public void ShowLoadingForAuthPanel()
        {
            jiraServerCredentials1.Hide();
            jiraCloudCredentials1.Hide();
            LoadingLabel.Show();
        }

        public void ShowServerAuthFields()
        {
            jiraServerCredentials1.Show();
            jiraCloudCredentials1.Hide();
            LoadingLabel.Hide();
        }

        public void ShowCloudAuthFields()
        {
            jiraServerCredentials1.Hide();
            jiraCloudCredentials1.Show();
            LoadingLabel.Hide();
        }

        public void ChangeAuthsMethodForServerType(object sender, string e)
        {
            // Copies the user name, its read-only state and the save-password choice from the
            // Server panel into the Cloud panel; the password is not copied.
            if (JiraServerDeploymentTypeHelper.IsJiraCloud(e))
            {
                jiraCloudCredentials1.txtUsername.Text = jiraServerCredentials1.txtUsername.Text;
                jiraCloudCredentials1.txtUsername.ReadOnly = jiraServerCredentials1.txtUsername.ReadOnly;
                jiraCloudCredentials1.chkSavePassword.Checked = jiraServerCredentials1.chkSavePassword.Checked;
                // Set before the panel is shown so the public properties already point at the
                // Cloud controls.
                _isCloud = true;
                jiraServerCredentials1.lblApiKey.Text = _jiraApiKeyString;
                ShowCloudAuthFields();
            }
            else
            {
                // Nothing is copied back from the Cloud panel when switching to Server.
                _isCloud = false;
                jiraServerCredentials1.lblApiKey.Text = _jiraAccessTokenString;
                ShowServerAuthFields();
            }
        }

    }
}
