/*
 * Fills the About dialog's texts in the user's language and shows the version of the assembly that
 * holds the form.
 */
using System.Reflection;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Screens
{
    /// <summary>Name and version of the add-in, with its logo.</summary>
    public partial class AboutForm : Form
    {
        public AboutForm(ILanguageHelper languageHelper)
        {
            InitializeComponent();
            // GetExecutingAssembly gives the assembly holding this form, not the host application.
            var assembly = Assembly.GetExecutingAssembly().GetName();
            Text = languageHelper.GetString("About");
            lblName.Text = languageHelper.GetString("Office_to_JIRA_Integration");
            lblVersion.Text = $"{languageHelper.GetString("Version")} {assembly.Version}";
            btnOk.Text = languageHelper.GetString("OK");
        }
    }
}
