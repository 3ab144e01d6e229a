/*
 * A modal dialog that asks only for the Jira password. The caller calls FillOutFieldsNoPw to show
 * the saved server and user as read-only, and the form then waits for a button click. Continue
 * checks for a password, writes it with the save-password choice into the loaded configuration,
 * saves that, and closes with OK. Cancel closes with Cancel and saves nothing.
 */
using System;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Interface;

namespace VstoJira.Plugin.Excel.Forms
{
    public partial class BasicLoginForm : Form
    {
        private readonly IConfigurationHelper _configurationHelper;
        private readonly ILanguageHelper _languageHelper;

        public BasicLoginForm(IConfigurationHelper configurationHelper, ILanguageHelper languageHelper)
        {
            // Both helpers are used after construction, in TranslateUI and the click handlers, so
            // a missing one is rejected here rather than later.
            if (configurationHelper == null)
            {
                throw new ArgumentNullException("configurationHelper");
            }

            if (languageHelper == null)
            {
                throw new ArgumentNullException("languageHelper");
            }

            _configurationHelper = configurationHelper;
            _languageHelper = languageHelper;
            InitializeComponent();
            // Must run after InitializeComponent, because the controls whose text it sets are
            // created there.
            TranslateUI();
        }

        private void TranslateUI()
        {
            btnCancel.Text = _languageHelper.GetString("Cancel");
            btnContinue.Text = _languageHelper.GetString("Continue");
            lblSettingHeader.Text = _languageHelper.GetString("Password_Field_Is_Empty");
            lblSettingSubHeader.Text = _languageHelper.GetString("SettingsConnectionDescription");
        }

        /// <summary>
        /// fills out the text fields for the jira server and the username but does not use any password.
        /// Text fields are locked as well.
        /// </summary>
        public void FillOutFieldsNoPw()
        {
            accountControl.txtServer.Text = _configurationHelper.LoadConfig().JiraServer;
            accountControl.txtServer.ReadOnly = true;
            // Matching the form's background makes the locked fields look like labels rather than
            // editable boxes.
            accountControl.txtServer.BackColor = BackColor;

            accountControl.txtUsername.Text = _configurationHelper.LoadConfig().User;
            accountControl.txtUsername.ReadOnly = true;
            accountControl.txtUsername.BackColor = BackColor;

            accountControl.chkSavePassword.Checked = false;
            // The password box is cleared and the save box unchecked, so a stored password is
            // never shown and must be entered again.
            accountControl.txtPassword.Clear();

            // Focus goes to the password box, the only field left to fill.
            ActiveControl = accountControl.txtPassword;
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(accountControl.txtPassword.Text))
            {
                // Returning without setting DialogResult keeps the dialog open so the user can try
                // again.
                MessageBox.Show(_languageHelper.GetString("Password_Field_Is_Empty"), _languageHelper.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            var c = _configurationHelper.LoadConfig();
            c.Password = accountControl.txtPassword.Text;
            c.StorePassword = accountControl.chkSavePassword.Checked;

            _configurationHelper.SaveConfig(c, true);
            // Setting DialogResult on a form shown modally closes it.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
