/*
 * A wizard page on which the user picks where imported Jira issues come from: a project, a saved
 * filter, or a typed JQL query, with one tab for each. On first entry, projects and filters are
 * fetched on background tasks that hand UI updates back through Invoke and BeginInvoke, and the
 * session configuration reselects the earlier choice. Each relevant UI event calls
 * OnCompleteChanged so the wizard re-reads IsComplete, which depends on the active tab. On
 * leaving, the choice is written both to Manager.Globals, under keys prefixed with PageName, and
 * to the session configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Models;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Excel.Controls.Listbox;
using VstoJira.Plugin.Models;

namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    public class SelectProjectPage : WizardPage
    {
        /// <summary>
        /// The values must match the tab order set in InitializeComponent (project, filters, JQL),
        /// because IsComplete, LeavePage and Configuration.SelectedTab cast between this enum and
        /// tabSelectProject.SelectedIndex.
        /// </summary>
        private enum SourceSelection
        {
            Project = 0,
            Filter = 1,
            Jql = 2
        }

        private IConfigurationHelper _ConfigurationService;
        private IJiraRestProjectService _JiraProjectService;
        private IJiraRestFilterService _JiraFilterService;
        private IJiraRestIssueService _JiraIssueService;



        /// <summary>
        /// Typing sets this true for any non-empty text, so until ValidateJQL runs it only means
        /// text is present. Whitespace-only text also counts as present here.
        /// </summary>
        private bool _IsValidJql = false;

        private System.ComponentModel.IContainer components;
        private TabControl tabSelectProject;
        private TabPage tpgProject;
        private TabPage tpgFilters;
        private TabPage tpgJql;
        private AutoSearchListBox lbxProjects;
        private Button btnRefreshProjects;
        private TextBox tbxProjectFilter;
        private Label lblProjectFilter;
        private BindingSource bdsProjects;
        private Button btnFilter;
        private Button btnRefreshFilters;
        private AutoSearchListBox lbxFilters;
        private Button btnClear;
        private TextBox tbxJql;
        private Button btnValidateJql;

        protected IConfigurationHelper ConfigurationService => _ConfigurationService;
        protected IJiraRestProjectService JiraProjectService => _JiraProjectService;
        protected IJiraRestFilterService JiraFilterService => _JiraFilterService;
        protected IJiraRestIssueService JiraIssueService => _JiraIssueService;
        protected VstoJira.Api.Configuration Configuration { get; set; }


        /// <summary>
        /// Holds the full sorted list from the last load and is null before a load. FilterProjects
        /// binds either this list or a filtered copy to bdsProjects.
        /// </summary>
        protected List<JiraProjectSummary> CurrentProjects { get; set; }

        /// <summary>
        /// Both flags are set and cleared on the UI thread by the load methods, so this stays false
        /// while either fetch is still running.
        /// </summary>
        public bool IsDataLoaded => !lbxProjects.IsDataLoadingAsync && !lbxFilters.IsDataLoadingAsync;

        /// <summary>
        /// For example, on the filter tab with filters still loading this is false even if an item
        /// is selected. The JQL tab ignores load state and uses only the text flag.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                switch (tabSelectProject.SelectedIndex)
                {
                    case (int)SourceSelection.Project: return IsDataLoaded && lbxProjects.SelectedItem != null;
                    case (int)SourceSelection.Filter: return IsDataLoaded && lbxFilters.SelectedItem != null;
                    case (int)SourceSelection.Jql: return IsValidJql;
                    default: return false;
                }
            }
        }

        protected bool IsValidJql => _IsValidJql;

        /// <summary>
        /// The services are stored before InitializeComponent, and the button and label texts are
        /// then replaced from the resource service, overwriting the bracketed designer
        /// placeholders.
        /// </summary>
        public SelectProjectPage(string pageName, VstoJira.Api.Interface.ILanguageHelper resourceManagerService, IMessageBoxHelper messageService
            , IConfigurationHelper configurationService, IJiraRestProjectService jiraProjectService, IJiraRestFilterService jiraFilterService
            , IJiraRestIssueService jiraIssueService)
            : base(pageName, resourceManagerService, messageService)
        {
            _ConfigurationService = configurationService;
            _JiraProjectService = jiraProjectService;
            _JiraFilterService = jiraFilterService;
            _JiraIssueService = jiraIssueService;

            InitializeComponent();

            lblProjectFilter.Text = ResourceManagerService.GetString("Filter");
            btnFilter.Text = ResourceManagerService.GetString("CmdFilter");
            btnRefreshProjects.Text = ResourceManagerService.GetString("Refresh");
            btnRefreshFilters.Text = ResourceManagerService.GetString("Refresh");
            btnValidateJql.Text = ResourceManagerService.GetString("Validate");
            btnClear.Text = ResourceManagerService.GetString("CmdClear");
        }

        /// <summary>
        /// Fill docking is skipped in the designer so the page keeps its fixed design size there.
        /// </summary>
        private void SelectProjectPage_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                tabSelectProject.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Runs on a task that is created unstarted and started at the end. The synchronous Invoke
        /// clears the list and marks it loading before the fetch begins, so IsComplete is already
        /// false while the worker waits. The finally block always posts the UI reset, so the wait
        /// cursor and loading flag are cleared even if the fetch throws. The exception then reaches
        /// the outer catch and is reported on the UI thread. initialLoad only controls whether the
        /// saved project is reselected.
        /// </summary>
        private void LoadProjectData(bool initialLoad = false)
        {
            var task = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    // When the user switches to another page or hasn't finished loading yet before going back, the control may raise a null 
                    // exception, which will be caught below.
                    this.Invoke(new MethodInvoker(delegate
                    {
                        bdsProjects.Clear();
                        lbxProjects.IsDataLoadingAsync = true;
                        lbxProjects.Cursor = Cursors.WaitCursor;
                        // Tells the wizard that IsComplete has just become false because the list
                        // is loading and empty.
                        OnCompleteChanged();

                    }));

                    try
                    {
                        // Reloaded here because the finally block reads Configuration.SelectedTab.
                        // If the fetch below throws, CurrentProjects keeps its earlier value, and
                        // the finally block rebinds that older list.
                        Configuration = this.ConfigurationService.GetCurrentlySelectedConfigurationFromSession();

                        CurrentProjects = VstoJira.Api.Helpers.LoggingHelper.ExecuteFunc(delegate
                        {
                            // Blocks this worker thread on .Result, not the UI thread.
                            return this.JiraProjectService.GetProjectSummaryListAsync().Result;
                        }, "Loading project summary list from Jira", LogLevel.Debug, true);
                    }
                    finally
                    {
                        // BeginInvoke posts the update without making the worker wait for the UI
                        // thread.
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            if (CurrentProjects != null)
                            {
                                // Order the items by name
                                CurrentProjects.Sort((x, y) => string.Compare(
                                    (x as JiraProjectSummary).Name,
                                    (y as JiraProjectSummary).Name, true));

                                // Reapplies any text already in the filter box to the freshly
                                // loaded list.
                                FilterProjects();

                                SourceSelection SelectedTab = (SourceSelection)this.Configuration.SelectedTab;
                                // Select the project when specified in the configuration
                                if (initialLoad && SelectedTab == SourceSelection.Project && Configuration.SelectedProject > 0)
                                {
                                    // FirstOrDefault yields null when the saved project id is no
                                    // longer in the list, which leaves nothing selected.
                                    lbxProjects.SelectedItem = CurrentProjects.FirstOrDefault(p => p.id == Configuration.SelectedProject);
                                }
                            }

                            // Runs whether or not the fetch succeeded, so the page never stays
                            // stuck in the loading state.
                            lbxProjects.IsDataLoadingAsync = false;
                            lbxProjects.Cursor = Cursors.Default;
                            OnCompleteChanged();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        ExceptionMessenger.Report(this.MessageService, this.ResourceManagerService, ex, "");
                    }));
                }
            });

            task.Start();
        }

        /// <summary>
        /// Follows the same pattern as LoadProjectData, except that filters go straight into Items
        /// with no binding source, and no OnCompleteChanged is raised at the start.
        /// </summary>
        private void LoadFilterData(bool initialLoad = false)
        {
            var task = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate
                    {
                        lbxFilters.Items.Clear();
                        lbxFilters.IsDataLoadingAsync = true;
                        lbxFilters.Cursor = Cursors.WaitCursor;
                    }));

                    // Kept local so that a failed fetch leaves it null, and the finally block then
                    // adds nothing, leaving the list empty.
                    List<JiraFilter> lstFilters = null;
                    try
                    {
                        Configuration = this.ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
                        lstFilters = LoggingHelper.ExecuteFunc(delegate
                        {
                            return JiraFilterService.GetFiltersAsync().Result;
                        }, "loading favorite filters from Jira", LogLevel.Debug, true);
                    }
                    finally
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            if (lstFilters != null)
                            {
                                // Order the items by name
                                lstFilters.Sort((x, y) => string.Compare(x.name, y.name, true));
                                // The items are JiraFilter objects, and LeavePage casts
                                // SelectedItem back to that type.
                                this.lbxFilters.Items.AddRange(lstFilters.ToArray());

                                SourceSelection SelectedTab = (SourceSelection)this.Configuration.SelectedTab;
                                // Select the filter when specified in the configuration
                                if (initialLoad && SelectedTab == SourceSelection.Filter && this.Configuration.SelectedFilter > 0)
                                {
                                    // Gives null, and so no selection, if the saved filter id is
                                    // not among the returned filters.
                                    this.lbxFilters.SelectedItem = lstFilters.FirstOrDefault(f => f.id == this.Configuration.SelectedFilter);
                                }
                            }

                            lbxFilters.IsDataLoadingAsync = false;
                            lbxFilters.Cursor = Cursors.Default;
                            OnCompleteChanged();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    this.BeginInvoke(new MethodInvoker(delegate
                    {
                        ExceptionMessenger.Report(this.MessageService, this.ResourceManagerService, ex, "");
                    }));
                }
            });

            task.Start();
        }

        /// <summary>
        /// Blank or whitespace text binds the whole list, which may be null. Otherwise it keeps
        /// projects whose Name or key contains the text, ignoring case. For example, "abc" keeps a
        /// project named "Project ABC" and one keyed "XABCY". A null list yields an empty result.
        /// </summary>
        private void FilterProjects()
        {
            if (String.IsNullOrWhiteSpace(this.tbxProjectFilter.Text))
            {
                bdsProjects.DataSource = CurrentProjects;
            }
            else
            {
                bdsProjects.DataSource = (from JiraProjectSummary Project in CurrentProjects ?? new List<JiraProjectSummary>()
                                          where
                                              Project.Name.IndexOf(tbxProjectFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                              Project.key.IndexOf(tbxProjectFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0
                                          select Project).ToList();
            }
        }

        /// <summary>
        /// Resets the page from the saved configuration. Setting SelectedIndex raises
        /// tabSelectProject_SelectedIndexChanged. Setting the JQL text raises TextChanged when the
        /// text differs, which marks saved non-empty JQL as present without validating it.
        /// </summary>
        protected internal override void InitPage()
        {
            base.InitPage();
            this.Configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();

            tabSelectProject.SelectedIndex = (int)this.Configuration.SelectedTab;
            CurrentProjects = null;
            tbxProjectFilter.Text = String.Empty;
            lbxFilters.Items.Clear();
            tbxJql.Text = this.Configuration.SelectedJql ?? String.Empty;
        }

        /// <summary>
        /// Both lists load concurrently and only on the first entry, so later entries keep whatever
        /// the lists hold. Each list can be reloaded with its Refresh button.
        /// </summary>
        protected internal override void EnterPage()
        {
            if (this.IsFirstPageEntry)
            {
                this.LoadProjectData(initialLoad: this.IsFirstPageEntry);
                this.LoadFilterData(initialLoad: this.IsFirstPageEntry);
            }

            base.EnterPage();
        }

        /// <summary>
        /// All four selection fields are cleared first, so only the active tab's choice survives in
        /// the configuration.
        /// </summary>
        protected internal override void LeavePage()
        {
            base.LeavePage();

            Configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
            Configuration.SelectedProject = 0;
            Configuration.SelectedFilter = 0;
            Configuration.SelectedJqlFilter = string.Empty;
            Configuration.SelectedJql = string.Empty;
            Configuration.SelectedTab = tabSelectProject.SelectedIndex;

            switch (tabSelectProject.SelectedIndex)
            {
                case (int)SourceSelection.Project:
                    SelectFieldsPage.itemShowList();// show list of custom fields
                    WizardPageManagerForm.btnFinishTrue();
                    Manager.Globals[PageName + ".ConfigurationType"] = LoadDataConfigurationType.Project;
                    Manager.Globals[PageName + ".Project"] = lbxProjects.SelectedItem;
                    // The cast assumes a selected project, which IsComplete requires on this tab.
                    Configuration.SelectedProject = (lbxProjects.SelectedItem as JiraProjectSummary).id;
                    break;
                case (int)SourceSelection.Filter:
                    SelectFieldsPage.itemShowList();
                    WizardPageManagerForm.btnFinishTrue();
                    Manager.Globals[PageName + ".ConfigurationType"] = LoadDataConfigurationType.Filter;
                    Manager.Globals[PageName + ".Filter"] = lbxFilters.SelectedItem;
                    // The filter's id and its jql text are both stored, so the query is kept
                    // alongside the reference.
                    Configuration.SelectedFilter = (lbxFilters.SelectedItem as JiraFilter).id;
                    Configuration.SelectedJqlFilter = (lbxFilters.SelectedItem as JiraFilter).jql;
                    break;
                case (int)SourceSelection.Jql:
                    // Revalidates against the server with false, so success shows no message box
                    // but updates the field list and Finish button. The text is stored below even
                    // when validation fails.
                    ValidateJQL(false);
                    Manager.Globals[PageName + ".ConfigurationType"] = LoadDataConfigurationType.Jql;
                    Manager.Globals[PageName + ".Jql"] = tbxJql.Text;
                    Configuration.SelectedJql = tbxJql.Text;
                    break;
            }
        }

        private void tabSelectProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnCompleteChanged();
        }

        /// <summary>
        /// Double-clicking empty space does nothing, because advancing needs a selection.
        /// </summary>
        private void lbxProject_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lbxProjects.SelectedItem != null)
            {
                Manager.NextPage();
            }
        }

        private void lbxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnCompleteChanged();
        }

        private void btnRefreshProjects_Click(object sender, EventArgs e)
        {
            LoadProjectData();
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            FilterProjects();
        }

        /// <summary>
        /// Only Enter applies the filter. Typing alone does not refilter.
        /// </summary>
        private void tbxProjectFilter_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                FilterProjects();
            }
        }

        private void btnRefreshFilters_Click(object sender, EventArgs e)
        {
            LoadFilterData();
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Setting the text raises tbxJql_TextChanged, which clears the JQL flag before this
            // call repeats the notification.
            tbxJql.Text = String.Empty;
            OnCompleteChanged();
        }

        /// <summary>
        /// Checks only whether text is present. The server is consulted only in ValidateJQL.
        /// </summary>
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
            // Skips the notification while the list is empty, for example during the Items.Clear
            // at the start of a reload.
            if (lbxFilters.Items.Count > 0)
            {
                OnCompleteChanged();
            }
        }

        /// <summary>
        /// Blank text returns at once, leaving the flag and wizard state as they were. Otherwise
        /// the check runs synchronously from the UI thread. With validateJQLBtn true (the button),
        /// success shows a message box. With false (leaving the page), the outcome shows or hides
        /// the field list and the Finish button instead. Failure always shows the server messages.
        /// </summary>
        private void ValidateJQL(bool validateJQLBtn)
        {
            if (!string.IsNullOrWhiteSpace(tbxJql.Text))
            {
                //
                // Validate the JQL.
                //
                var t = JiraIssueService.ValidateJqlAsync(tbxJql.Text, null);
                // Waits on the task before reading Result, so Result does not block on an
                // unfinished task.
                UIWaitForTask.WaitWithUIPolling(t, null);
                JiraServiceResult ValidateResult = t.Result;

                // Report result
                if (ValidateResult.Status == JiraServiceResultStatus.Successful ||
                    ValidateResult.Status == JiraServiceResultStatus.Empty)
                {
                    if (validateJQLBtn)
                        MessageBox.Show("JQL is valid.", "JQL Validation Result", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                    {
                        SelectFieldsPage.itemShowList();
                        WizardPageManagerForm.btnFinishTrue();
                    }
                    _IsValidJql = true;
                }
                else
                {
                    if (!validateJQLBtn)
                    {
                        SelectFieldsPage.itemHideList();
                        WizardPageManagerForm.btnFinishFalse();
                    }
                    
                    _IsValidJql = false;
                    var MessageBuilder = new System.Text.StringBuilder();
                    MessageBuilder.AppendLine("JQL validation failed:\n");

                    // Each server message goes on its own line under the heading.
                    foreach (string message in ValidateResult.Messages)
                    {
                        MessageBuilder.AppendLine(message);
                    }

                    MessageBox.Show(MessageBuilder.ToString(), "JQL Validation Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                OnCompleteChanged();
            }
        }


        private void lbxProject_Format(object sender, ListControlConvertEventArgs e)
        {
            // Each item is displayed as name then key in parentheses. For example, name "Sales"
            // and key "SAL" show as "Sales (SAL)".
            JiraProjectSummary item = (JiraProjectSummary)e.ListItem;
            string name = item.Name;
            string key = item.key;
            e.Value = name + " (" + key + ")";
        }

        protected override void Dispose(bool disposing)
        {
            // components owns bdsProjects, which was created with this container, so disposing it
            // releases the binding source.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tabs in the order project, filters, JQL, which the SourceSelection
        /// values rely on. It also wires every handler above, binds lbxProjects to bdsProjects and
        /// sets the page Title and Description.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabSelectProject = new TabControl();
            this.tpgProject = new TabPage();
            this.btnFilter = new Button();
            this.lbxProjects = new AutoSearchListBox();
            this.bdsProjects = new BindingSource(this.components);
            this.btnRefreshProjects = new Button();
            this.tbxProjectFilter = new TextBox();
            this.lblProjectFilter = new Label();
            this.tpgFilters = new TabPage();
            this.lbxFilters = new AutoSearchListBox();
            this.btnRefreshFilters = new Button();
            this.tpgJql = new TabPage();
            this.btnValidateJql = new Button();
            this.tbxJql = new TextBox();
            this.btnClear = new Button();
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
            this.tabSelectProject.Margin = new Padding(0);
            this.tabSelectProject.Name = "tabSelectProject";
            this.tabSelectProject.Padding = new System.Drawing.Point(0, 0);
            this.tabSelectProject.SelectedIndex = 0;
            this.tabSelectProject.Size = new System.Drawing.Size(396, 205);
            this.tabSelectProject.TabIndex = 0;
            this.tabSelectProject.SelectedIndexChanged += new EventHandler(this.tabSelectProject_SelectedIndexChanged);
            // 
            // tpgProject
            // 
            this.tpgProject.Controls.Add(this.btnFilter);
            this.tpgProject.Controls.Add(this.lbxProjects);
            this.tpgProject.Controls.Add(this.btnRefreshProjects);
            this.tpgProject.Controls.Add(this.tbxProjectFilter);
            this.tpgProject.Controls.Add(this.lblProjectFilter);
            this.tpgProject.Location = new System.Drawing.Point(4, 22);
            this.tpgProject.Margin = new Padding(2);
            this.tpgProject.Name = "tpgProject";
            this.tpgProject.Padding = new Padding(2);
            this.tpgProject.Size = new System.Drawing.Size(388, 179);
            this.tpgProject.TabIndex = 0;
            this.tpgProject.Text = "Project";
            this.tpgProject.UseVisualStyleBackColor = true;
            // 
            // btnFilter
            // 
            this.btnFilter.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnFilter.Location = new System.Drawing.Point(266, 4);
            this.btnFilter.Margin = new Padding(2);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(58, 23);
            this.btnFilter.TabIndex = 4;
            this.btnFilter.Text = "[Apply]";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new EventHandler(this.btnFilter_Click);
            // 
            // lbxProjects
            // 
            this.lbxProjects.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbxProjects.DataSource = this.bdsProjects;
            this.lbxProjects.FormattingEnabled = true;
            this.lbxProjects.IsDataLoadingAsync = false;
            this.lbxProjects.Location = new System.Drawing.Point(5, 35);
            this.lbxProjects.Margin = new Padding(2);
            this.lbxProjects.Name = "lbxProjects";
            this.lbxProjects.Size = new System.Drawing.Size(379, 147);
            this.lbxProjects.TabIndex = 3;
            this.lbxProjects.SelectedIndexChanged += new EventHandler(this.lbxProjects_SelectedIndexChanged);
            this.lbxProjects.MouseDoubleClick += new MouseEventHandler(this.lbxProject_MouseDoubleClick);
            this.lbxProjects.Format += new ListControlConvertEventHandler(this.lbxProject_Format);
            // 
            // btnRefreshProjects
            // 
            this.btnRefreshProjects.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnRefreshProjects.Location = new System.Drawing.Point(326, 4);
            this.btnRefreshProjects.Margin = new Padding(2);
            this.btnRefreshProjects.Name = "btnRefreshProjects";
            this.btnRefreshProjects.Size = new System.Drawing.Size(58, 23);
            this.btnRefreshProjects.TabIndex = 2;
            this.btnRefreshProjects.Text = "[Refresh]";
            this.btnRefreshProjects.UseVisualStyleBackColor = true;
            this.btnRefreshProjects.Click += new EventHandler(this.btnRefreshProjects_Click);
            // 
            // tbxProjectFilter
            // 
            this.tbxProjectFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbxProjectFilter.Location = new System.Drawing.Point(43, 6);
            this.tbxProjectFilter.Margin = new Padding(2);
            this.tbxProjectFilter.Name = "tbxProjectFilter";
            this.tbxProjectFilter.Size = new System.Drawing.Size(221, 20);
            this.tbxProjectFilter.TabIndex = 1;
            this.tbxProjectFilter.KeyUp += new KeyEventHandler(this.tbxProjectFilter_KeyUp);
            // 
            // lblProjectFilter
            // 
            this.lblProjectFilter.AutoSize = true;
            this.lblProjectFilter.Location = new System.Drawing.Point(4, 9);
            this.lblProjectFilter.Margin = new Padding(2, 0, 2, 0);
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
            this.tpgFilters.Margin = new Padding(2);
            this.tpgFilters.Name = "tpgFilters";
            this.tpgFilters.Padding = new Padding(2);
            this.tpgFilters.Size = new System.Drawing.Size(388, 179);
            this.tpgFilters.TabIndex = 1;
            this.tpgFilters.Text = "Filters";
            this.tpgFilters.UseVisualStyleBackColor = true;
            // 
            // lbxFilters
            // 
            this.lbxFilters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbxFilters.FormattingEnabled = true;
            this.lbxFilters.IsDataLoadingAsync = false;
            this.lbxFilters.Location = new System.Drawing.Point(5, 35);
            this.lbxFilters.Margin = new Padding(2);
            this.lbxFilters.Name = "lbxFilters";
            this.lbxFilters.Size = new System.Drawing.Size(379, 147);
            this.lbxFilters.TabIndex = 2;
            this.lbxFilters.SelectedIndexChanged += new EventHandler(this.lbxFilters_SelectedIndexChanged);
            // 
            // btnRefreshFilters
            // 
            this.btnRefreshFilters.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnRefreshFilters.Location = new System.Drawing.Point(326, 4);
            this.btnRefreshFilters.Margin = new Padding(2);
            this.btnRefreshFilters.Name = "btnRefreshFilters";
            this.btnRefreshFilters.Size = new System.Drawing.Size(58, 23);
            this.btnRefreshFilters.TabIndex = 1;
            this.btnRefreshFilters.Text = "[Refresh]";
            this.btnRefreshFilters.UseVisualStyleBackColor = true;
            this.btnRefreshFilters.Click += new EventHandler(this.btnRefreshFilters_Click);
            // 
            // tpgJql
            // 
            this.tpgJql.Controls.Add(this.btnValidateJql);
            this.tpgJql.Controls.Add(this.tbxJql);
            this.tpgJql.Controls.Add(this.btnClear);
            this.tpgJql.Location = new System.Drawing.Point(4, 22);
            this.tpgJql.Margin = new Padding(2);
            this.tpgJql.Name = "tpgJql";
            this.tpgJql.Size = new System.Drawing.Size(388, 179);
            this.tpgJql.TabIndex = 2;
            this.tpgJql.Text = "JQL";
            this.tpgJql.UseVisualStyleBackColor = true;
            // 
            // btnValidateJql
            // 
            this.btnValidateJql.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnValidateJql.Location = new System.Drawing.Point(257, 4);
            this.btnValidateJql.Margin = new Padding(2);
            this.btnValidateJql.Name = "btnValidateJql";
            this.btnValidateJql.Size = new System.Drawing.Size(65, 23);
            this.btnValidateJql.TabIndex = 2;
            this.btnValidateJql.Text = "[Validate]";
            this.btnValidateJql.UseVisualStyleBackColor = true;
            this.btnValidateJql.Click += new EventHandler(this.btnValidateJql_Click);
            // 
            // tbxJql
            // 
            this.tbxJql.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tbxJql.Location = new System.Drawing.Point(5, 35);
            this.tbxJql.Margin = new Padding(2);
            this.tbxJql.Multiline = true;
            this.tbxJql.Name = "tbxJql";
            this.tbxJql.ScrollBars = ScrollBars.Both;
            this.tbxJql.Size = new System.Drawing.Size(379, 147);
            this.tbxJql.TabIndex = 1;
            this.tbxJql.TextChanged += new EventHandler(this.tbxJql_TextChanged);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClear.Location = new System.Drawing.Point(326, 4);
            this.btnClear.Margin = new Padding(2);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(58, 23);
            this.btnClear.TabIndex = 3;
            this.btnClear.Text = "[Clear]";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // SelectProjectPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabSelectProject);
            this.Description = "There are 3 available options to import Jira Issues. You can import by selecting a Jira project, or you can import from one of your Jira filters, and another way is to write your own JQL.";
            this.Name = "SelectProjectPage";
            this.Size = new System.Drawing.Size(398, 205);
            this.Title = "Jira issues source for import";
            this.Load += new EventHandler(this.SelectProjectPage_Load);
            this.tabSelectProject.ResumeLayout(false);
            this.tpgProject.ResumeLayout(false);
            this.tpgProject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bdsProjects)).EndInit();
            this.tpgFilters.ResumeLayout(false);
            this.tpgJql.ResumeLayout(false);
            this.tpgJql.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
