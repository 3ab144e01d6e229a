namespace VstoJira.Api.Controls.Settings
{
    partial class JiraServerFieldControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.JiraServerLabel = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.btnCheck = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // JiraServerLabel
            // 
            this.JiraServerLabel.AutoSize = true;
            this.JiraServerLabel.Location = new System.Drawing.Point(3, 6);
            this.JiraServerLabel.Name = "JiraServerLabel";
            this.JiraServerLabel.Text = "JIRA Server";
            // 
            // txtServer
            // 
            this.txtServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtServer.Location = new System.Drawing.Point(6, 26);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(240, 20);
            this.txtServer.TabIndex = 0;
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCheck.Location = new System.Drawing.Point(252, 24);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(75, 23);
            this.btnCheck.TabIndex = 1;
            this.btnCheck.Text = "Check";
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // JiraServerFieldControl
            // 
            this.Controls.Add(this.JiraServerLabel);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.btnCheck);
            this.Name = "JiraServerFieldControl";
            this.Size = new System.Drawing.Size(335, 56);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Label JiraServerLabel;
        public System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Button btnCheck;
    }
}
