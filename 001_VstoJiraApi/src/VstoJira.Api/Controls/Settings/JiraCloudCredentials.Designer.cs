namespace VstoJira.Api.Controls.Settings
{
    partial class JiraCloudCredentials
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
            this.lblJiraServerURL = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblJiraServerURL
            // 
            this.lblJiraServerURL.AutoSize = true;
            this.lblJiraServerURL.Location = new System.Drawing.Point(3, 4);
            this.lblJiraServerURL.Name = "lblJiraServerURL";
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(3, 26);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Text = "Username";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(6, 44);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(320, 20);
            this.txtUsername.TabIndex = 0;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(3, 70);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "API Token";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(6, 88);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(320, 20);
            this.txtPassword.TabIndex = 1;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.AutoSize = true;
            this.chkSavePassword.Location = new System.Drawing.Point(6, 118);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.TabIndex = 2;
            this.chkSavePassword.Text = "Save password";
            // 
            // JiraCloudCredentials
            // 
            this.Controls.Add(this.lblJiraServerURL);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSavePassword);
            this.Name = "JiraCloudCredentials";
            this.Size = new System.Drawing.Size(335, 150);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Label lblJiraServerURL;
        public System.Windows.Forms.Label lblUsername;
        public System.Windows.Forms.TextBox txtUsername;
        public System.Windows.Forms.Label lblPassword;
        public System.Windows.Forms.TextBox txtPassword;
        public System.Windows.Forms.CheckBox chkSavePassword;
    }
}
