namespace VstoJira.Api.Screens
{
    partial class SettingsForm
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
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblConnectionDescription = new System.Windows.Forms.Label();
            this.lbxConnections = new System.Windows.Forms.ListBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.accountControl = new VstoJira.Api.Screens.controls.AccountControl();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.chkShowIssueKeyHyperlink = new System.Windows.Forms.CheckBox();
            this.chkShowChangesAsComments = new System.Windows.Forms.CheckBox();
            this.chkWriteDebugLogs = new System.Windows.Forms.CheckBox();
            this.lblMaxComments = new System.Windows.Forms.Label();
            this.numMaxComments = new System.Windows.Forms.NumericUpDown();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxComments)).BeginInit();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Location = new System.Drawing.Point(12, 9);
            this.lblHeader.Name = "lblHeader";
            // 
            // lblConnectionDescription
            // 
            this.lblConnectionDescription.Location = new System.Drawing.Point(12, 32);
            this.lblConnectionDescription.Name = "lblConnectionDescription";
            this.lblConnectionDescription.Size = new System.Drawing.Size(560, 20);
            // 
            // lbxConnections
            // 
            this.lbxConnections.Location = new System.Drawing.Point(12, 60);
            this.lbxConnections.Name = "lbxConnections";
            this.lbxConnections.Size = new System.Drawing.Size(180, 420);
            this.lbxConnections.TabIndex = 0;
            this.lbxConnections.SelectedIndexChanged += new System.EventHandler(this.lbxConnections_SelectedIndexChanged);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(204, 60);
            this.lblName.Name = "lblName";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(207, 78);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(330, 20);
            this.txtName.TabIndex = 1;
            // 
            // accountControl
            // 
            this.accountControl.Location = new System.Drawing.Point(204, 104);
            this.accountControl.Name = "accountControl";
            this.accountControl.Size = new System.Drawing.Size(392, 260);
            this.accountControl.TabIndex = 2;
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.chkShowIssueKeyHyperlink);
            this.grpOptions.Controls.Add(this.chkShowChangesAsComments);
            this.grpOptions.Controls.Add(this.chkWriteDebugLogs);
            this.grpOptions.Controls.Add(this.lblMaxComments);
            this.grpOptions.Controls.Add(this.numMaxComments);
            this.grpOptions.Location = new System.Drawing.Point(207, 370);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(365, 110);
            this.grpOptions.TabIndex = 3;
            // 
            // chkShowIssueKeyHyperlink
            // 
            this.chkShowIssueKeyHyperlink.AutoSize = true;
            this.chkShowIssueKeyHyperlink.Location = new System.Drawing.Point(10, 20);
            this.chkShowIssueKeyHyperlink.Name = "chkShowIssueKeyHyperlink";
            // 
            // chkShowChangesAsComments
            // 
            this.chkShowChangesAsComments.AutoSize = true;
            this.chkShowChangesAsComments.Location = new System.Drawing.Point(10, 42);
            this.chkShowChangesAsComments.Name = "chkShowChangesAsComments";
            // 
            // chkWriteDebugLogs
            // 
            this.chkWriteDebugLogs.AutoSize = true;
            this.chkWriteDebugLogs.Location = new System.Drawing.Point(10, 64);
            this.chkWriteDebugLogs.Name = "chkWriteDebugLogs";
            // 
            // lblMaxComments
            // 
            this.lblMaxComments.AutoSize = true;
            this.lblMaxComments.Location = new System.Drawing.Point(10, 88);
            this.lblMaxComments.Name = "lblMaxComments";
            this.lblMaxComments.Text = "Max. comments";
            // 
            // numMaxComments
            // 
            this.numMaxComments.Location = new System.Drawing.Point(120, 84);
            this.numMaxComments.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numMaxComments.Name = "numMaxComments";
            this.numMaxComments.Size = new System.Drawing.Size(60, 20);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(12, 492);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 4;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(93, 492);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 5;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Location = new System.Drawing.Point(174, 492);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(75, 23);
            this.btnSaveAs.TabIndex = 6;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(255, 492);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 7;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(416, 492);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(497, 492);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(600, 527);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.lblConnectionDescription);
            this.Controls.Add(this.lbxConnections);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.accountControl);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxComments)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblConnectionDescription;
        private System.Windows.Forms.ListBox lbxConnections;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        internal VstoJira.Api.Screens.controls.AccountControl accountControl;
        private System.Windows.Forms.GroupBox grpOptions;
        private System.Windows.Forms.CheckBox chkShowIssueKeyHyperlink;
        private System.Windows.Forms.CheckBox chkShowChangesAsComments;
        private System.Windows.Forms.CheckBox chkWriteDebugLogs;
        private System.Windows.Forms.Label lblMaxComments;
        private System.Windows.Forms.NumericUpDown numMaxComments;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
