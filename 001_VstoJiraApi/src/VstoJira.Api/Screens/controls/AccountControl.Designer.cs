namespace VstoJira.Api.Screens.controls
{
    partial class AccountControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.LoadingLabel = new System.Windows.Forms.Label();
            this.jiraServerFieldControl1 = new VstoJira.Api.Controls.Settings.JiraServerFieldControl();
            this.jiraCloudCredentials1 = new VstoJira.Api.Controls.Settings.JiraCloudCredentials();
            this.jiraServerCredentials1 = new VstoJira.Api.Controls.Settings.JiraServerCredentials();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.jiraServerFieldControl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.jiraCloudCredentials1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.jiraServerCredentials1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.LoadingLabel, 0, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 78F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(343, 454);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // LoadingLabel
            // 
            this.LoadingLabel.AutoSize = true;
            this.LoadingLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LoadingLabel.Location = new System.Drawing.Point(3, 454);
            this.LoadingLabel.Name = "LoadingLabel";
            this.LoadingLabel.Size = new System.Drawing.Size(337, 13);
            this.LoadingLabel.TabIndex = 24;
            this.LoadingLabel.Text = "Loading...";
            this.LoadingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // jiraServerFieldControl1
            // 
            this.jiraServerFieldControl1.AutoSize = true;
            this.jiraServerFieldControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jiraServerFieldControl1.Location = new System.Drawing.Point(4, 4);
            this.jiraServerFieldControl1.Margin = new System.Windows.Forms.Padding(4);
            this.jiraServerFieldControl1.Name = "jiraServerFieldControl1";
            this.jiraServerFieldControl1.Size = new System.Drawing.Size(335, 70);
            this.jiraServerFieldControl1.TabIndex = 21;
            // 
            // jiraCloudCredentials1
            // 
            this.jiraCloudCredentials1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.jiraCloudCredentials1.Location = new System.Drawing.Point(4, 270);
            this.jiraCloudCredentials1.Margin = new System.Windows.Forms.Padding(4);
            this.jiraCloudCredentials1.Name = "jiraCloudCredentials1";
            this.jiraCloudCredentials1.Size = new System.Drawing.Size(335, 180);
            this.jiraCloudCredentials1.TabIndex = 23;
            // 
            // jiraServerCredentials1
            // 
            this.jiraServerCredentials1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.jiraServerCredentials1.Location = new System.Drawing.Point(4, 82);
            this.jiraServerCredentials1.Margin = new System.Windows.Forms.Padding(4);
            this.jiraServerCredentials1.Name = "jiraServerCredentials1";
            this.jiraServerCredentials1.Size = new System.Drawing.Size(335, 180);
            this.jiraServerCredentials1.TabIndex = 22;
            // 
            // AccountControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "AccountControl";
            this.Size = new System.Drawing.Size(343, 456);
            this.Load += new System.EventHandler(this.AccountControl_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public Controls.Settings.JiraServerFieldControl jiraServerFieldControl1;
        public Controls.Settings.JiraServerCredentials jiraServerCredentials1;
        public Controls.Settings.JiraCloudCredentials jiraCloudCredentials1;
        private System.Windows.Forms.Label LoadingLabel;
    }
}
