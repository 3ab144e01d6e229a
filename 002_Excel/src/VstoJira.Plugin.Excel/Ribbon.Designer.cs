namespace VstoJira.Plugin.Excel
{
    partial class Ribbon
    {
        private void InitializeComponent()
        {
            this.tab = this.Factory.CreateRibbonTab();
            this.group = this.Factory.CreateRibbonGroup();
            this.btnLoadData = this.Factory.CreateRibbonButton();
            this.btnUploadData = this.Factory.CreateRibbonButton();
            this.btnCheck = this.Factory.CreateRibbonButton();
            this.btnRefresh = this.Factory.CreateRibbonButton();
            this.btnSettings = this.Factory.CreateRibbonButton();
            this.btnAbout = this.Factory.CreateRibbonButton();
            this.btnHelp = this.Factory.CreateRibbonButton();
            // 
            // tab
            // 
            this.tab.Groups.Add(this.group);
            this.tab.Label = "JIRA";
            this.tab.Name = "tab";
            // 
            // group
            // 
            this.group.Items.Add(this.btnLoadData);
            this.group.Items.Add(this.btnUploadData);
            this.group.Items.Add(this.btnCheck);
            this.group.Items.Add(this.btnRefresh);
            this.group.Items.Add(this.btnSettings);
            this.group.Items.Add(this.btnAbout);
            this.group.Items.Add(this.btnHelp);
            this.group.Label = "JIRA";
            this.group.Name = "group";
            // 
            // buttons: their names select their texts in the add-in's strings (Load_Data_Label, ...)
            // 
            this.btnLoadData.Name = "Load_Data";
            this.btnUploadData.Name = "Upload_Data";
            this.btnCheck.Name = "Check";
            this.btnCheck.Enabled = false;
            this.btnRefresh.Name = "Refresh";
            this.btnRefresh.Enabled = false;
            this.btnSettings.Name = "Settings";
            this.btnAbout.Name = "About";
            this.btnHelp.Name = "Help";
            // 
            // Ribbon
            // 
            this.Tabs.Add(this.tab);
            this.Load += new System.EventHandler<Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs>(this.Ribbon_Load);
        }

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLoadData;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnUploadData;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnCheck;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRefresh;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSettings;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAbout;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnHelp;
    }
}
