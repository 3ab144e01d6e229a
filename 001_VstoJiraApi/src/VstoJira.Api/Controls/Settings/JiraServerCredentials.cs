using System.Windows.Forms;

namespace VstoJira.Api.Controls.Settings
{
    /// <summary>The credentials of a Jira Server: user name with password, or a personal access token.</summary>
    public partial class JiraServerCredentials : UserControl
    {
        public JiraServerCredentials()
        {
            InitializeComponent();
        }
    }
}
