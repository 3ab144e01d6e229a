/*
 * A wizard page where the user picks where imported issues come from: a project, a saved filter or
 * a JQL query, one per tab. On first entry, the project and filter lists load on background tasks.
 * These tasks block on the Jira services and marshal all list changes back to the UI thread with
 * Invoke and BeginInvoke. IsComplete reads the active tab, and OnCompleteChanged is raised after
 * each relevant change so the wizard can re-query it. InitPage restores the last used tab and JQL
 * from the saved configuration. LeavePage publishes the choice to Manager.Globals and writes it
 * back to the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Models;

namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    public partial class SelectProjectPage : WizardPage
    {
        /// <summary>
        /// The values match the order of the tab pages in tabSelectProject (Project 0, Filters 1,
        /// JQL 2), so tab indices and Configuration.SelectedTab are cast directly to and from this
        /// enum; reordering either side breaks the mapping.
        /// </summary>
        private enum SourceSelection
        {
            Project,
            Filter,
            Jql
        }

        private readonly IConfigurationHelper _ConfigurationService;
        private readonly IJiraRestProjectService _JiraProjectService;
        private readonly IJiraRestFilterService _JiraFilterService;
        private readonly IJiraRestIssueService _JiraIssueService;

        protected IConfigurationHelper ConfigurationService { get { return _ConfigurationService; } }
        protected IJiraRestProjectService JiraProjectService { get { return _JiraProjectService; } }
        protected IJiraRestFilterService JiraFilterService { get { return _JiraFilterService; } }
        protected IJiraRestIssueService JiraIssueService { get { return _JiraIssueService; } }
        /// <summary>
        /// Reloaded from the configuration service by InitPage, by both loaders and by LeavePage,
        /// each time replacing the previous copy; only LeavePage writes it back.
        /// </summary>
        protected Configuration Configuration { get; set; }
        /// <summary>
        /// The full project list, sorted by name, from the last load; InitPage resets it to null,
        /// and FilterProjects derives the displayed subset from it.
        /// </summary>
        protected List<JiraProjectSummary> CurrentProjects { get; set; }
        /// <summary>
        /// True only when neither list box is loading, so completion on the project tab also waits
        /// for the filter load, and the reverse.
        /// </summary>
        public bool IsDataLoaded { get { return !lbxProjects.IsDataLoadingAsync && !lbxFilters.IsDataLoadingAsync; } }
        public override bool IsComplete
        {
            get
            {
                // The project and filter tabs need loaded data and a selected item, the JQL tab
                // needs IsValidJql, and any other index counts as incomplete.
                switch (tabSelectProject.SelectedIndex)
                {
                    case (int)SourceSelection.Project:
                        return IsDataLoaded && lbxProjects.SelectedItem != null;

                    case (int)SourceSelection.Filter:
                        return IsDataLoaded && lbxFilters.SelectedItem != null;

                    case (int)SourceSelection.Jql:
                        return IsValidJql;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Follows the JQL text box: tbxJql_TextChanged sets it false for empty text and true for
        /// any other text, so whitespace-only text counts as valid here.
        /// </summary>
        private bool _IsValidJql = false;
        protected bool IsValidJql { get { return _IsValidJql; } }

        public SelectProjectPage(string pageName, ILanguageHelper resourceManagerService, IMessageBoxHelper messageService, IConfigurationHelper configurationService, IJiraRestProjectService jiraProjectService, IJiraRestFilterService jiraFilterService, IJiraRestIssueService jiraIssueService)
            : base(pageName, resourceManagerService, messageService)
        {
            _ConfigurationService = configurationService;
            _JiraProjectService = jiraProjectService;
            _JiraFilterService = jiraFilterService;
            _JiraIssueService = jiraIssueService;

            // The services are stored first; the control texts below can only be set after
            // InitializeComponent has created the controls.
            InitializeComponent();

            // Replaces the designer's bracketed placeholder texts, such as "[Refresh]", with
            // localized strings looked up by key.
            this.lblProjectFilter.Text = ResourceManagerService.GetString("Filter");
            this.btnFilter.Text = ResourceManagerService.GetString("CmdFilter");
            this.btnRefreshProjects.Text = ResourceManagerService.GetString("Refresh");
            this.btnRefreshFilters.Text = ResourceManagerService.GetString("Refresh");
            this.btnValidateJql.Text = ResourceManagerService.GetString("Validate");
            this.btnClear.Text = ResourceManagerService.GetString("CmdClear");
        }

        #region UI Events
        private void SelectProjectPage_Load(object sender, EventArgs e)
        {
            // Docking only at runtime keeps the fixed designer size in design view.
            if (!this.DesignMode)
            {
                this.tabSelectProject.Dock = DockStyle.Fill;
            }
        }
        #endregion

        #region Data Display/Loading
        private void LoadProjectData(bool initialLoad = false)
        {
            // The whole load runs on a started Task so the UI thread stays free; initialLoad true
            // also restores the saved project selection.
            Task task = new Task(() =>
            {
                try
                {
                    // Invoke is synchronous, so the list is cleared and marked loading before the
                    // fetch begins; raising OnCompleteChanged lets the wizard see IsComplete turn
                    // false.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        this.bdsProjects.Clear();
                        this.lbxProjects.IsDataLoadingAsync = true;
                        this.lbxProjects.Cursor = Cursors.WaitCursor;
                        OnCompleteChanged();
                    }));

                    try
                    {
                        // Result blocks this worker thread until the service calls finish, and a
                        // failure throws here.
                        Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;
                        CurrentProjects = JiraProjectService.GetProjectSummaryListAsync().Result;
                    }
                    finally
                    {
                        // Placed in finally so the loading flag and cursor are reset even when the
                        // fetch throws. This BeginInvoke is queued before the one in catch, so the
                        // reset runs before the error report. On failure CurrentProjects keeps
                        // whatever it held before.
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            if (CurrentProjects != null)
                            {
                                // Sorts case-insensitively by Name, e.g. "beta" comes before
                                // "Gamma".
                                CurrentProjects.Sort((x, y) =>
                                {
                                    return string.Compare(x.Name, y.Name, true);
                                });
                                FilterProjects();

                                // Restores the saved project only on the first load, only when the
                                // saved tab was Project, and only when the saved id is positive (0
                                // means none saved); an id no longer in the list gives null from
                                // FirstOrDefault.
                                SourceSelection selected = (SourceSelection)Configuration.SelectedTab;
                                if (initialLoad && selected == SourceSelection.Project && Configuration.SelectedProject > 0)
                                {
                                    this.lbxProjects.SelectedItem = CurrentProjects.FirstOrDefault(p => p.id == Configuration.SelectedProject);
                                }
                            }

                            this.lbxProjects.IsDataLoadingAsync = false;
                            this.lbxProjects.Cursor = Cursors.Default;
                            OnCompleteChanged();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // The error report is posted to the UI thread like the other UI work.
                    this.BeginInvoke((MethodInvoker)(() =>
                        {
                            ExceptionMessenger.Report(MessageService, ResourceManagerService, ex);
                        }));
                }
            });

            task.Start();
        }

        /// <summary>
        /// Uses the same pattern as LoadProjectData, but fills lbxFilters.Items directly without a
        /// binding source and keeps the fetched list local, so a failed fetch leaves the box empty.
        /// </summary>
        private void LoadFilterData(bool initialLoad = false)
        {
            Task task = new Task(() =>
            {
                try
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        this.lbxFilters.Items.Clear();
                        this.lbxFilters.IsDataLoadingAsync = true;
                        this.lbxFilters.Cursor = Cursors.WaitCursor;
                    }));

                    List<JiraFilter> lstFilters = null;
                    try
                    {
                        Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;
                        lstFilters = JiraFilterService.GetFiltersAsync().Result;
                    }
                    finally
                    {
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            if (lstFilters != null)
                            {
                                // Sorts case-insensitively by name before the items are added.
                                lstFilters.Sort((x, y) =>
                                {
                                    return string.Compare(x.name, y.name, true);
                                });
                                this.lbxFilters.Items.AddRange(lstFilters.ToArray());

                                // Uses the same restore rule as for projects, keyed on
                                // SelectedFilter and the Filter tab.
                                SourceSelection selected = (SourceSelection)Configuration.SelectedTab;
                                if (initialLoad && selected == SourceSelection.Filter && Configuration.SelectedFilter > 0)
                                {
                                    this.lbxFilters.SelectedItem = lstFilters.FirstOrDefault(f => f.id == Configuration.SelectedFilter);
                                }
                            }

                            this.lbxFilters.IsDataLoadingAsync = false;
                            this.lbxFilters.Cursor = Cursors.Default;
                            OnCompleteChanged();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    this.BeginInvoke((MethodInvoker)(() =>
                        {
                            ExceptionMessenger.Report(MessageService, ResourceManagerService, ex);
                        }));
                }
            });

            task.Start();
        }

        /// <summary>
        /// A blank or whitespace filter binds the full list. Otherwise it keeps projects whose Name
        /// or key contains the text, ignoring case; e.g. "ab" keeps Name "Alphabet" and key "AB". A
        /// null CurrentProjects yields an empty list in that branch.
        /// </summary>
        private void FilterProjects()
        {
            if (string.IsNullOrWhiteSpace(tbxProjectFilter.Text))
            {
                bdsProjects.DataSource = CurrentProjects;
            }
            else 
            {
                List<JiraProjectSummary> lstFiltered = (CurrentProjects ?? new List<JiraProjectSummary>())
                        .Where((Project) => { return (Project.Name.IndexOf(tbxProjectFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || Project.key.IndexOf(tbxProjectFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0); }).ToList();
                bdsProjects.DataSource = lstFiltered;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Prepares state from the saved configuration without fetching lists, which EnterPage does
        /// later. Setting SelectedIndex and tbxJql.Text fires their change handlers when the values
        /// differ, so OnCompleteChanged runs and IsValidJql reflects the restored JQL.
        /// </summary>
        protected internal override void InitPage()
        {
            base.InitPage();

            Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;
            this.tabSelectProject.SelectedIndex = Configuration.SelectedTab;

            this.CurrentProjects = null;
            this.tbxProjectFilter.Text = string.Empty;

            this.lbxFilters.Items.Clear();

            this.tbxJql.Text = Configuration.SelectedJql ?? string.Empty;
        }

        protected internal override void EnterPage()
        {
            // Lists load only on the first entry, with initialLoad true so saved selections are
            // restored, and both loads run at once; later entries keep the current lists, and only
            // the refresh buttons reload them, passing false.
            if (IsFirstPageEntry)
            {
                LoadProjectData(IsFirstPageEntry);
                LoadFilterData(IsFirstPageEntry);
            }

            base.EnterPage();
        }

        protected internal override void LeavePage()
        {
            base.LeavePage();

            // Resets all three saved selections first so only the active tab's choice persists;
            // e.g. leaving on the Filter tab saves SelectedFilter while SelectedProject stays 0
            // and SelectedJql stays empty.
            Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;
            Configuration.SelectedProject = 0; //0 indicates unsaved
            Configuration.SelectedFilter = 0; //0 indicates unsaved
            Configuration.SelectedJql = string.Empty; //empty indicates unsaved
            Configuration.SelectedTab = tabSelectProject.SelectedIndex;
            switch (tabSelectProject.SelectedIndex)
            {
                case (int)SourceSelection.Project:
                    SelectFieldsPage.itemShowList();
                    WizardPageManagerForm.btnFinishTrue();
                    // Globals keys are prefixed with PageName, e.g. a page named "Source" writes
                    // "Source.ConfigurationType" and "Source.Project".
                    Manager.Globals[string.Format("{0}.ConfigurationType", this.PageName)] = LoadDataConfigurationType.SelectProject;
                    Manager.Globals[string.Format("{0}.Project", this.PageName)] = this.lbxProjects.SelectedItem;
                    Configuration.SelectedProject = ((JiraProjectSummary)lbxProjects.SelectedItem).id;
                    break;

                case (int)SourceSelection.Filter:
                    SelectFieldsPage.itemShowList();
                    WizardPageManagerForm.btnFinishTrue();
                    Manager.Globals[string.Format("{0}.ConfigurationType", this.PageName)] = LoadDataConfigurationType.SelectFilter;
                    Manager.Globals[string.Format("{0}.Filter", this.PageName)] = this.lbxFilters.SelectedItem;
                    Configuration.SelectedFilter = ((JiraFilter)lbxFilters.SelectedItem).id;
                    break;

                case (int)SourceSelection.Jql:
                    // Validation runs synchronously. When leaving, it updates SelectFieldsPage and
                    // the finish button instead of showing a success box; the JQL is stored
                    // whatever the outcome.
                    ValidateJQL(false);
                    Manager.Globals[string.Format("{0}.ConfigurationType", this.PageName)] = LoadDataConfigurationType.SelectJql;
                    Manager.Globals[string.Format("{0}.Jql", this.PageName)] = this.tbxJql.Text;
                    Configuration.SelectedJql = this.tbxJql.Text;
                    break;
            } 

            // Saved once after the switch, so the reset and the new selection are persisted
            // together.
            ConfigurationService.SaveConfig(Configuration, true);
        }

        private void tabSelectProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnCompleteChanged();
        }

        private void lbxProject_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click on a selected project advances the wizard without using the Next
            // button.
            if (lbxProjects.SelectedItem != null)
            {
                this.Manager.NextPage();
            }
        }

        private void lbxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnCompleteChanged();
        }

        private void btnRefreshProjects_Click(object sender, EventArgs e)
        {
            LoadProjectData(false);
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            FilterProjects();
        }

        private void tbxProjectFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // The filter is applied only on Return, not on each keystroke; the Filter button calls
            // the same method.
            if (e.KeyCode == Keys.Return)
                FilterProjects();
        }

        private void btnRefreshFilters_Click(object sender, EventArgs e)
        {
            LoadFilterData(false);
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // When the box held text, this also fires tbxJql_TextChanged, which sets IsValidJql
            // false.
            tbxJql.Text = string.Empty;
            OnCompleteChanged();
        }

        private void tbxJql_TextChanged(object sender, EventArgs e)
        {
            if (tbxJql.Text == string.Empty)
            {
                _IsValidJql = false;
            }
            else
            {
                _IsValidJql = true;
            }

            OnCompleteChanged();
        }

        private void btnValidateJql_Click(object sender, EventArgs e)
        {
            ValidateJQL(true);
        }

        private void lbxFilters_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The notification is skipped while the list is empty, e.g. after the loader clears
            // Items.
            if (lbxFilters.Items.Count > 0)
            {
                OnCompleteChanged();
            }
        }

        private void ValidateJQL(bool validateJQLBtn)
        {
            // Whitespace-only text does nothing. Otherwise it waits on ValidateJqlAsync through
            // UIWaitForTask.WaitWithUIPolling before reading Result. Both Success and
            // SuccessWithWarning count as valid. With validateJQLBtn true, from the button, a
            // success box is shown. With false, from LeavePage, it calls the SelectFieldsPage and
            // WizardPageManagerForm methods for the outcome instead. A failure message appears in
            // both modes.
            if (!string.IsNullOrWhiteSpace(tbxJql.Text))
            {
                Task<JiraServiceResult> tskValidateJQL = JiraIssueService.ValidateJqlAsync(tbxJql.Text);
                UIWaitForTask.WaitWithUIPolling(tskValidateJQL);
                JiraServiceResult jsrResult = tskValidateJQL.Result;

                if(jsrResult.Status == JiraServiceResultStatus.Success || jsrResult.Status == JiraServiceResultStatus.SuccessWithWarning)
                {
                 
                    if(validateJQLBtn)
                    {
                        MessageBox.Show("JQL is valid.", "JQL Validation Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
                       
                    }
                    else
                    {
                        SelectFieldsPage.itemShowList();
                        WizardPageManagerForm.btnFinishTrue();
                    }
                    _IsValidJql = true; 
                }
                else
                {
                    if(!validateJQLBtn)
                    {
                        SelectFieldsPage.itemHideList();
                        WizardPageManagerForm.btnFinishFalse();
                    }

                    _IsValidJql = true; //set false to true to ignore validation
                    // Builds a heading followed by each service message on its own line.
                    StringBuilder sbMessage = new StringBuilder();
                    sbMessage.AppendLine("JQL validation failed:\n");
                    foreach (string strMessage in jsrResult.Messages)
                    {
                        sbMessage.AppendLine(strMessage);
                    }
                    MessageBox.Show(sbMessage.ToString(), "JQL Validation Result", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                OnCompleteChanged();
            }
        }
        #endregion

        private void lbxProject_Format(object sender, ListControlConvertEventArgs e)
        {
            // Shows each bound project as "Name (key)", e.g. "Demo (DEM)"; the cast relies on
            // bdsProjects holding JiraProjectSummary items.
            string strProjectName = ((JiraProjectSummary)e.ListItem).Name;
            string strProjectKey = ((JiraProjectSummary)e.ListItem).key;

            e.Value = String.Format("{0} ({1})", strProjectName, strProjectKey);
        }
    }   
}
