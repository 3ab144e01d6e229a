namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    partial class SortingPage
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
            this.tabSorting = new System.Windows.Forms.TableLayoutPanel();
            this.rdbJiraKeyDescending = new System.Windows.Forms.RadioButton();
            this.rdbJiraKeyAscending = new System.Windows.Forms.RadioButton();
            this.rdbR4JRequirementsTree = new System.Windows.Forms.RadioButton();
            this.cbProjects = new System.Windows.Forms.ComboBox();
            this.rdbNoSorting = new System.Windows.Forms.RadioButton();
            this.lblSelectR4JProject = new System.Windows.Forms.Label();
            this.tabSorting.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSorting
            // 
            this.tabSorting.ColumnCount = 1;
            this.tabSorting.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tabSorting.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tabSorting.Controls.Add(this.rdbR4JRequirementsTree, 0, 3);
            this.tabSorting.Controls.Add(this.rdbJiraKeyDescending, 0, 2);
            this.tabSorting.Controls.Add(this.rdbNoSorting, 0, 0);
            this.tabSorting.Controls.Add(this.rdbJiraKeyAscending, 0, 1);
            this.tabSorting.Controls.Add(this.cbProjects, 0, 5);
            this.tabSorting.Controls.Add(this.lblSelectR4JProject, 0, 4);
            this.tabSorting.Location = new System.Drawing.Point(2, 2);
            this.tabSorting.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tabSorting.Name = "tabSorting";
            this.tabSorting.RowCount = 6;
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tabSorting.Size = new System.Drawing.Size(418, 198);
            this.tabSorting.TabIndex = 6;
            // 
            // rdbJiraKeyDescending
            // 
            this.rdbJiraKeyDescending.AutoSize = true;
            this.rdbJiraKeyDescending.Location = new System.Drawing.Point(2, 50);
            this.rdbJiraKeyDescending.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rdbJiraKeyDescending.Name = "rdbJiraKeyDescending";
            this.rdbJiraKeyDescending.Size = new System.Drawing.Size(119, 17);
            this.rdbJiraKeyDescending.TabIndex = 1;
            this.rdbJiraKeyDescending.Text = "Jira key descending";
            this.rdbJiraKeyDescending.UseVisualStyleBackColor = true;
            this.rdbJiraKeyDescending.CheckedChanged += new System.EventHandler(this.rdbJiraKeyDescending_CheckedChanged);
            // 
            // rdbJiraKeyAscending
            // 
            this.rdbJiraKeyAscending.AutoSize = true;
            this.rdbJiraKeyAscending.Location = new System.Drawing.Point(2, 26);
            this.rdbJiraKeyAscending.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rdbJiraKeyAscending.Name = "rdbJiraKeyAscending";
            this.rdbJiraKeyAscending.Size = new System.Drawing.Size(113, 17);
            this.rdbJiraKeyAscending.TabIndex = 2;
            this.rdbJiraKeyAscending.Text = "Jira key ascending";
            this.rdbJiraKeyAscending.UseVisualStyleBackColor = true;
            this.rdbJiraKeyAscending.CheckedChanged += new System.EventHandler(this.rdbJiraKeyAscending_CheckedChanged);
            // 
            // rdbR4JRequirementsTree
            // 
            this.rdbR4JRequirementsTree.AutoSize = true;
            this.rdbR4JRequirementsTree.Location = new System.Drawing.Point(2, 74);
            this.rdbR4JRequirementsTree.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rdbR4JRequirementsTree.Name = "rdbR4JRequirementsTree";
            this.rdbR4JRequirementsTree.Size = new System.Drawing.Size(128, 17);
            this.rdbR4JRequirementsTree.TabIndex = 3;
            this.rdbR4JRequirementsTree.Text = "R4J requirements tree";
            this.rdbR4JRequirementsTree.UseVisualStyleBackColor = true;
            this.rdbR4JRequirementsTree.CheckedChanged += new System.EventHandler(this.rdbR4JRequirementsTree_CheckedChanged);
            // 
            // cbProjects
            // 
            this.cbProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbProjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProjects.Enabled = false;
            this.cbProjects.FormattingEnabled = true;
            this.cbProjects.Items.AddRange(new object[] {
            "select"});
            this.cbProjects.Location = new System.Drawing.Point(2, 122);
            this.cbProjects.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.cbProjects.Name = "cbProjects";
            this.cbProjects.Size = new System.Drawing.Size(234, 21);
            this.cbProjects.TabIndex = 5;
            this.cbProjects.SelectedIndexChanged += new System.EventHandler(this.cbProjects_SelectedIndexChanged);
            // 
            // rdbNoSorting
            // 
            this.rdbNoSorting.AutoSize = true;
            this.rdbNoSorting.Checked = true;
            this.rdbNoSorting.Location = new System.Drawing.Point(2, 2);
            this.rdbNoSorting.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rdbNoSorting.Name = "rdbNoSorting";
            this.rdbNoSorting.Size = new System.Drawing.Size(178, 17);
            this.rdbNoSorting.TabIndex = 6;
            this.rdbNoSorting.TabStop = true;
            this.rdbNoSorting.Text = "No sorting (use JQL/filter settings)";
            this.rdbNoSorting.UseVisualStyleBackColor = true;
            this.rdbNoSorting.CheckedChanged += new System.EventHandler(this.rdbNoSorting_CheckedChanged);
            // 
            // lblSelectR4JProject
            // 
            this.lblSelectR4JProject.AutoSize = true;
            this.lblSelectR4JProject.Location = new System.Drawing.Point(2, 96);
            this.lblSelectR4JProject.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSelectR4JProject.Name = "lblSelectR4JProject";
            this.lblSelectR4JProject.Size = new System.Drawing.Size(253, 13);
            this.lblSelectR4JProject.TabIndex = 4;
            this.lblSelectR4JProject.Text = "Select the R4J project which specfies the sort order:";
            // 
            // SortingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = false;
            this.Controls.Add(this.tabSorting);
            this.Description = "Please select any sorting option.";
            this.Name = "SortingPage";
            this.Size = new System.Drawing.Size(427, 208);
            this.Title = "Sorting configuration";
            this.tabSorting.ResumeLayout(false);
            this.tabSorting.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tabSorting;
        private System.Windows.Forms.RadioButton rdbJiraKeyDescending;
        private System.Windows.Forms.RadioButton rdbJiraKeyAscending;
        private System.Windows.Forms.RadioButton rdbR4JRequirementsTree;
        private System.Windows.Forms.Label lblSelectR4JProject;
        private System.Windows.Forms.ComboBox cbProjects;
        private System.Windows.Forms.RadioButton rdbNoSorting;
    }
}
