namespace VstoJira.Plugin.Excel.Forms
{
    partial class BasicLoginForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.pbxHeader = new System.Windows.Forms.PictureBox();
            this.lblSettingSubHeader = new System.Windows.Forms.Label();
            this.lblSettingHeader = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.accountControl = new VstoJira.Api.Screens.controls.AccountControl();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.White;
            this.pnlHeader.Controls.Add(this.pbxHeader);
            this.pnlHeader.Controls.Add(this.lblSettingSubHeader);
            this.pnlHeader.Controls.Add(this.lblSettingHeader);
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(2);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Padding = new System.Windows.Forms.Padding(10, 5, 10, 0);
            this.pnlHeader.Size = new System.Drawing.Size(360, 70);
            this.pnlHeader.TabIndex = 13;
            // 
            // pbxHeader
            // 
            this.pbxHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbxHeader.Image = global::VstoJira.Plugin.Excel.Properties.Resources.jira_settings;
            this.pbxHeader.Location = new System.Drawing.Point(8, 0);
            this.pbxHeader.Name = "pbxHeader";
            this.pbxHeader.Size = new System.Drawing.Size(48, 48);
            this.pbxHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxHeader.TabIndex = 17;
            this.pbxHeader.TabStop = false;
            // 
            // lblSettingSubHeader
            // 
            this.lblSettingSubHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSettingSubHeader.Location = new System.Drawing.Point(61, 26);
            this.lblSettingSubHeader.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSettingSubHeader.Name = "lblSettingSubHeader";
            this.lblSettingSubHeader.Size = new System.Drawing.Size(299, 44);
            this.lblSettingSubHeader.TabIndex = 16;
            this.lblSettingSubHeader.Text = "<Tab-Text>";
            // 
            // lblSettingHeader
            // 
            this.lblSettingHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSettingHeader.Location = new System.Drawing.Point(61, 5);
            this.lblSettingHeader.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSettingHeader.Name = "lblSettingHeader";
            this.lblSettingHeader.Size = new System.Drawing.Size(178, 21);
            this.lblSettingHeader.TabIndex = 15;
            this.lblSettingHeader.Text = "Login";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(12, 342);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "[Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(272, 342);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(75, 23);
            this.btnContinue.TabIndex = 18;
            this.btnContinue.Text = "[Continue]";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // accountControl
            // 
            this.accountControl.Location = new System.Drawing.Point(11, 74);
            this.accountControl.Margin = new System.Windows.Forms.Padding(2);
            this.accountControl.Name = "accountControl";
            this.accountControl.Size = new System.Drawing.Size(392, 262);
            this.accountControl.TabIndex = 0;
            // 
            // BasicLoginForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 377);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.accountControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "BasicLoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbxHeader)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private VstoJira.Api.Screens.controls.AccountControl accountControl;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.PictureBox pbxHeader;
        private System.Windows.Forms.Label lblSettingSubHeader;
        private System.Windows.Forms.Label lblSettingHeader;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnContinue;
    }
}
