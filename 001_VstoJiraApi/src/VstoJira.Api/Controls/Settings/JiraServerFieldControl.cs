using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Controls.Settings
{
    /// <summary>
    /// The Jira server address and the button that asks the server for its deployment type (Server or Cloud).
    /// </summary>
    public partial class JiraServerFieldControl : UserControl
    {
        public JiraServerFieldControl()
        {
            InitializeComponent();
            txtServer.TextChanged += (s, e) => TextUpdated?.Invoke(this, txtServer.Text);
        }

        public event EventHandler CheckJiraServerDeploymentTypeButtonClicked;
        public event EventHandler<string> JiraServerDeploymentTypeFound;
        public event EventHandler<string> TextUpdated;

        /// <summary>Asks the server for its deployment type; without it, the type stays unknown (null).</summary>
        public IJiraServerVersionService VersionService { get; set; }

        /// <summary>The deployment type the server reported last, or null.</summary>
        public string DeploymentType { get; private set; }

        /// <summary>Asks the server in the field for its deployment type, as the button does.</summary>
        public void CheckDeploymentType()
        {
            CheckJiraServerDeploymentTypeButtonClicked?.Invoke(this, EventArgs.Empty);
            var server = txtServer.Text;
            var service = VersionService;
            Task.Run(() =>
            {
                try
                {
                    return service?.GetServerDeploymentType(server);
                }
                catch (Exception)
                {
                    return null;
                }
            }).ContinueWith(t =>
            {
                DeploymentType = t.Result;
                JiraServerDeploymentTypeFound?.Invoke(this, t.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            CheckDeploymentType();
        }
    }
}
