namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    partial class SelectProjectPage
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
            this.components = new System.ComponentModel.Container();
            this.tabSelectProject = new System.Windows.Forms.TabControl();
            this.tpgProject = new System.Windows.Forms.TabPage();
            this.btnFilter = new System.Windows.Forms.Button();
            this.lbxProjects = new VstoJira.Plugin.Excel.Controls.Listbox.AutoSearchListBox();
            this.bdsProjects = new System.Windows.Forms.BindingSource(this.components);
            this.btnRefreshProjects = new System.Windows.Forms.Button();
            this.tbxProjectFilter = new System.Windows.Forms.TextBox();
            this.lblProjectFilter = new System.Windows.Forms.Label();
            this.tpgFilters = new System.Windows.Forms.TabPage();
            this.lbxFilters = new VstoJira.Plugin.Excel.Controls.Listbox.AutoSearchListBox();
            this.btnRefreshFilters = new System.Windows.Forms.Button();
            this.tpgJql = new System.Windows.Forms.TabPage();
            this.btnValidateJql = new System.Windows.Forms.Button();
            this.tbxJql = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.tabSelectProject.SuspendLayout();
            this.tpgProject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bdsProjects)).BeginInit();
            this.tpgFilters.SuspendLayout();
            this.tpgJql.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSelectProject
            // 
            this.tabSelectProject.Controls.Add(this.tpgProject);
            this.tabSelectProject.Controls.Add(this.tpgFilters);
            this.tabSelectProject.Controls.Add(this.tpgJql);
            this.tabSelectProject.Location = new System.Drawing.Point(2, 0);
            this.tabSelectProject.Margin = new System.Windows.Forms.Padding(0);
            this.tabSelectProject.Name = "tabSelectProject";
            this.tabSelectProject.Padding = new System.Drawing.Point(0, 0);
            this.tabSelectProject.SelectedIndex = 0;
            this.tabSelectProject.Size = new System.Drawing.Size(396, 205);
            this.tabSelectProject.TabIndex = 0;
            this.tabSelectProject.SelectedIndexChanged += new System.EventHandler(this.tabSelectProject_SelectedIndexChanged);
            // 
            // tpgProject
            // 
            this.tpgProject.Controls.Add(this.btnFilter);
            this.tpgProject.Controls.Add(this.lbxProjects);
            this.tpgProject.Controls.Add(this.btnRefreshProjects);
            this.tpgProject.Controls.Add(this.tbxProjectFilter);
            this.tpgProject.Controls.Add(this.lblProjectFilter);
            this.tpgProject.Location = new System.Drawing.Point(4, 22);
            this.tpgProject.Margin = new System.Windows.Forms.Padding(2);
            this.tpgProject.Name = "tpgProject";
            this.tpgProject.Padding = new System.Windows.Forms.Padding(2);
            this.tpgProject.Size = new System.Drawing.Size(388, 179);
            this.tpgProject.TabIndex = 0;
            this.tpgProject.Text = "Project";
            this.tpgProject.UseVisualStyleBackColor = true;
            // 
            // btnFilter
            // 
            this.btnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFilter.Location = new System.Drawing.Point(266, 4);
            this.btnFilter.Margin = new System.Windows.Forms.Padding(2);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(58, 23);
            this.btnFilter.TabIndex = 4;
            this.btnFilter.Text = "[Filter]";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // lbxProjects
            // 
            this.lbxProjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxProjects.DataSource = this.bdsProjects;
            this.lbxProjects.FormattingEnabled = true;
            this.lbxProjects.IsDataLoadingAsync = false;
            this.lbxProjects.Location = new System.Drawing.Point(5, 35);
            this.lbxProjects.Margin = new System.Windows.Forms.Padding(2);
            this.lbxProjects.Name = "lbxProjects";
            this.lbxProjects.Size = new System.Drawing.Size(379, 147);
            this.lbxProjects.TabIndex = 3;
            this.lbxProjects.SelectedIndexChanged += new System.EventHandler(this.lbxProjects_SelectedIndexChanged);
            this.lbxProjects.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbxProject_MouseDoubleClick);
            this.lbxProjects.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.lbxProject_Format);
            // 
            // btnRefreshProjects
            // 
            this.btnRefreshProjects.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshProjects.Location = new System.Drawing.Point(326, 4);
            this.btnRefreshProjects.Margin = new System.Windows.Forms.Padding(2);
            this.btnRefreshProjects.Name = "btnRefreshProjects";
            this.btnRefreshProjects.Size = new System.Drawing.Size(58, 23);
            this.btnRefreshProjects.TabIndex = 2;
            this.btnRefreshProjects.Text = "[Refresh]";
            this.btnRefreshProjects.UseVisualStyleBackColor = true;
            this.btnRefreshProjects.Click += new System.EventHandler(this.btnRefreshProjects_Click);
            // 
            // tbxProjectFilter
            // 
            this.tbxProjectFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxProjectFilter.Location = new System.Drawing.Point(43, 6);
            this.tbxProjectFilter.Margin = new System.Windows.Forms.Padding(2);
            this.tbxProjectFilter.Name = "tbxProjectFilter";
            this.tbxProjectFilter.Size = new System.Drawing.Size(221, 20);
            this.tbxProjectFilter.TabIndex = 1;
            this.tbxProjectFilter.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbxProjectFilter_KeyUp);
            // 
            // lblProjectFilter
            // 
            this.lblProjectFilter.AutoSize = true;
            this.lblProjectFilter.Location = new System.Drawing.Point(4, 9);
            this.lblProjectFilter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblProjectFilter.Name = "lblProjectFilter";
            this.lblProjectFilter.Size = new System.Drawing.Size(35, 13);
            this.lblProjectFilter.TabIndex = 0;
            this.lblProjectFilter.Text = "[Filter]";
            // 
            // tpgFilters
            // 
            this.tpgFilters.Controls.Add(this.lbxFilters);
            this.tpgFilters.Controls.Add(this.btnRefreshFilters);
            this.tpgFilters.Location = new System.Drawing.Point(4, 22);
            this.tpgFilters.Margin = new System.Windows.Forms.Padding(2);
            this.tpgFilters.Name = "tpgFilters";
            this.tpgFilters.Padding = new System.Windows.Forms.Padding(2);
            this.tpgFilters.Size = new System.Drawing.Size(388, 179);
            this.tpgFilters.TabIndex = 1;
            this.tpgFilters.Text = "Filters";
            this.tpgFilters.UseVisualStyleBackColor = true;
            // 
            // lbxFilters
            // 
            this.lbxFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbxFilters.FormattingEnabled = true;
            this.lbxFilters.IsDataLoadingAsync = false;
            this.lbxFilters.Location = new System.Drawing.Point(5, 35);
            this.lbxFilters.Margin = new System.Windows.Forms.Padding(2);
            this.lbxFilters.Name = "lbxFilters";
            this.lbxFilters.Size = new System.Drawing.Size(379, 147);
            this.lbxFilters.TabIndex = 2;
            this.lbxFilters.SelectedIndexChanged += new System.EventHandler(this.lbxFilters_SelectedIndexChanged);
            // 
            // btnRefreshFilters
            // 
            this.btnRefreshFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshFilters.Location = new System.Drawing.Point(326, 4);
            this.btnRefreshFilters.Margin = new System.Windows.Forms.Padding(2);
            this.btnRefreshFilters.Name = "btnRefreshFilters";
            this.btnRefreshFilters.Size = new System.Drawing.Size(58, 23);
            this.btnRefreshFilters.TabIndex = 1;
            this.btnRefreshFilters.Text = "[Refresh]";
            this.btnRefreshFilters.UseVisualStyleBackColor = true;
            this.btnRefreshFilters.Click += new System.EventHandler(this.btnRefreshFilters_Click);
            // 
            // tpgJql
            // 
            this.tpgJql.Controls.Add(this.btnValidateJql);
            this.tpgJql.Controls.Add(this.tbxJql);
            this.tpgJql.Controls.Add(this.btnClear);
            this.tpgJql.Location = new System.Drawing.Point(4, 22);
            this.tpgJql.Margin = new System.Windows.Forms.Padding(2);
            this.tpgJql.Name = "tpgJql";
            this.tpgJql.Size = new System.Drawing.Size(388, 179);
            this.tpgJql.TabIndex = 2;
            this.tpgJql.Text = "JQL";
            this.tpgJql.UseVisualStyleBackColor = true;
            // 
            // btnValidateJql
            // 
            this.btnValidateJql.Location = new System.Drawing.Point(5, 4);
            this.btnValidateJql.Margin = new System.Windows.Forms.Padding(2);
            this.btnValidateJql.Name = "btnValidateJql";
            this.btnValidateJql.Size = new System.Drawing.Size(65, 23);
            this.btnValidateJql.TabIndex = 2;
            this.btnValidateJql.Text = "[Validate]";
            this.btnValidateJql.UseVisualStyleBackColor = true;
            this.btnValidateJql.Click += new System.EventHandler(this.btnValidateJql_Click);
            // 
            // tbxJql
            // 
            this.tbxJql.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxJql.Location = new System.Drawing.Point(5, 35);
            this.tbxJql.Margin = new System.Windows.Forms.Padding(2);
            this.tbxJql.Multiline = true;
            this.tbxJql.Name = "tbxJql";
            this.tbxJql.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbxJql.Size = new System.Drawing.Size(379, 147);
            this.tbxJql.TabIndex = 1;
            this.tbxJql.TextChanged += new System.EventHandler(this.tbxJql_TextChanged);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(326, 4);
            this.btnClear.Margin = new System.Windows.Forms.Padding(2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(58, 23);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "[Clear]";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // SelectProjectPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabSelectProject);
            this.Description = "There are 3 available options to import JIRA Issues. You can import by selecting" +
    " a JIRA project, or you can import from one of your JIRA filters, and another w" +
    "ay is to write your own JQL.";
            this.Name = "SelectProjectPage";
            this.Size = new System.Drawing.Size(398, 205);
            this.Title = "JIRA issues source for import";
            this.Load += new System.EventHandler(this.SelectProjectPage_Load);
            this.tabSelectProject.ResumeLayout(false);
            this.tpgProject.ResumeLayout(false);
            this.tpgProject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bdsProjects)).EndInit();
            this.tpgFilters.ResumeLayout(false);
            this.tpgJql.ResumeLayout(false);
            this.tpgJql.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabSelectProject;
        private System.Windows.Forms.TabPage tpgProject;
        private System.Windows.Forms.TabPage tpgFilters;
        private System.Windows.Forms.TabPage tpgJql;
        private Listbox.AutoSearchListBox lbxProjects;
        private System.Windows.Forms.Button btnRefreshProjects;
        private System.Windows.Forms.TextBox tbxProjectFilter;
        private System.Windows.Forms.Label lblProjectFilter;
        private System.Windows.Forms.BindingSource bdsProjects;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.Button btnRefreshFilters;
        private Listbox.AutoSearchListBox lbxFilters;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.TextBox tbxJql;
        private System.Windows.Forms.Button btnValidateJql;
    }
}
