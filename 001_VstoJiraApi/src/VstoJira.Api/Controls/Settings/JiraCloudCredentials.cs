using System.Windows.Forms;

namespace VstoJira.Api.Controls.Settings
{
    /// <summary>The credentials of a Jira Cloud: user (e-mail) with an API token.</summary>
    public partial class JiraCloudCredentials : UserControl
    {
        public JiraCloudCredentials()
        {
            InitializeComponent();
        }
    }
}
