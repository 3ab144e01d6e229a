/*
 * Wizard page where the user picks how loaded Jira issues are sorted: no sorting, Jira key
 * ascending or descending, or the R4J requirements tree of a project chosen from a drop-down. On
 * entry it rebuilds the project list from the session's current configuration and restores the
 * saved choice. Radio and combo events keep SortingType and the chosen project key and name
 * current. On leave those three values are written to the wizard's Globals and to the session
 * configuration. The R4J option is offered only for non-cloud connections whose selected fields
 * include a requirements field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using VstoJira.Api;
using VstoJira.Api.Interface;
using VstoJira.Api.Models;
using VstoJira.Plugin.Excel.Controls.Base;

namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    public partial class SortingPage : WizardPage
    {
        private IConfigurationHelper _ConfigurationService;
        protected IConfigurationHelper ConfigurationService
        {
            get { return this._ConfigurationService; }
        }

        private ICustomFieldHelper _JiraCustomFieldService;
        protected ICustomFieldHelper JiraCustomFieldService
        {
            get { return this._JiraCustomFieldService; }
        }

        /// <summary>
        /// Source of the R4J project list, as a key-to-name dictionary.
        /// </summary>
        private IJiraRestProjectService _JiraRestProjectService;

        /// <summary>
        /// Reloaded from the session in FillR4JProjects, EnterPage and LeavePage, so edits made on
        /// other pages are seen.
        /// </summary>
        protected Configuration configuration { get; set; }

        public SortingType SortingType { get; set; }

        public string ProjectKeyR4JSelectedForSorting { get; set; }

        public string ProjectNameR4JSelectedForSorting { get; set; }

        /// <summary>
        /// The R4J choice counts as complete only once a project is selected; each of the other
        /// options is complete as soon as it is checked.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                return this.rdbNoSorting.Checked || this.rdbJiraKeyDescending.Checked || this.rdbJiraKeyAscending.Checked || (this.rdbR4JRequirementsTree.Checked && this.cbProjects.SelectedIndex > -1);
            }
        }

        public SortingPage(string pageName, ILanguageHelper resourceManagerService, IMessageBoxHelper messageService, IConfigurationHelper configurationService, ICustomFieldHelper jiraCustomFieldService, IJiraRestProjectService jiraRestProjectService)
            : base (pageName, resourceManagerService, messageService)
        {
            this._ConfigurationService = configurationService;
            this._JiraCustomFieldService = jiraCustomFieldService;
            this._JiraRestProjectService = jiraRestProjectService;
            // The services are stored before the designer code runs.
            InitializeComponent();
        }

        /// <summary>
        /// Shows or hides the R4J controls and binds the project list, depending on the current
        /// configuration.
        /// </summary>
        private void FillR4JProjects()
        {
            configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
            // If R4J requirements are selected and connection is no cloud then show the sort by R4J option
            bool showR4JSortingOption =
                VstoConstants.requirementsFieldsNames.Any(reqPathName =>
                    configuration.SelectedFields.Contains(reqPathName));
            if (!configuration.GetIsCloudConnection() && showR4JSortingOption)
            {
                // Waits on the async call with Result, so the page blocks until the project list
                // arrives.
                Dictionary<string, string> projects = _JiraRestProjectService.GetActiveProjectsInR4J().Result;
                // If the list is null or empty, the R4J controls are left in whatever state they
                // already had.
                if (projects != null && projects.Any())
                {
                    // The combo is enabled only when the R4J radio is already checked; its
                    // CheckedChanged handler enables it otherwise.
                    this.cbProjects.Enabled = this.rdbR4JRequirementsTree.Checked;
                    this.rdbR4JRequirementsTree.Enabled = true;
                    this.lblSelectR4JProject.Enabled = true;
                    this.ShowControlsR4J(true);
                    // Items are bound as KeyValuePair entries ordered by project name: the name is
                    // shown and the key is the value. SetLastSelectedProject and the combo handler
                    // rely on this item type.
                    this.cbProjects.DataSource = new BindingSource(projects.OrderBy(i => i.Value), null);
                    this.cbProjects.DisplayMember = "Value";
                    this.cbProjects.ValueMember = "Key";
                    // Binding a data source can select the first item, so the selection is cleared
                    // to make the user pick a project.
                    this.cbProjects.SelectedIndex = -1;
                }
            }
            else
            {
                this.cbProjects.DataSource = null;
                this.cbProjects.Items.Clear();
                this.cbProjects.SelectedIndex = -1;
                this.cbProjects.Enabled = false;
                this.rdbR4JRequirementsTree.Enabled = false;
                this.lblSelectR4JProject.Enabled = false;
                this.ShowControlsR4J(false);
                // Falls back to No sorting so the page stays complete while the R4J option is
                // hidden.
                this.rdbNoSorting.Checked = true;
            }
        }

        protected void ShowControlsR4J(bool isVisible)
        {
            this.cbProjects.Visible = isVisible;
            this.rdbR4JRequirementsTree.Visible = isVisible;
            this.lblSelectR4JProject.Visible = isVisible;
        }

        protected internal override void EnterPage()
        {
            // Fills the projects before the saved sorting is restored, so SetLastSelectedProject
            // can find the saved project among the bound items.
            FillR4JProjects();
            configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession(); // refetch configuration
            if (configuration != null && configuration.SortingType != null)
            {
                // Enum.Parse accepts either a member name or its numeric text. LeavePage stores
                // the value through JsonConvert, so either form can reach this line.
                SortingType selectedSortType = (SortingType)Enum.Parse(typeof(SortingType), configuration.SortingType);
                switch (selectedSortType)
                {
                    case SortingType.JiraKeyAscending:
                        this.rdbJiraKeyAscending.Checked = true;
                        break;
                    case SortingType.JiraKeyDescending:
                        this.rdbJiraKeyDescending.Checked = true;
                        break;
                    case SortingType.R4JRequirementsTree:
                        // If R4J requirements are selected and connection is no cloud then show the sort by R4J option
                        bool showR4JSortingOption =
                            VstoConstants.requirementsFieldsNames.Any(reqPathName =>
                                configuration.SelectedFields.Contains(reqPathName));
                        // This is the same test as in FillR4JProjects. When it fails, that method
                        // has already checked No sorting.
                        if (!configuration.GetIsCloudConnection() && showR4JSortingOption)
                        {
                            // Checking the radio also runs its CheckedChanged handler, which
                            // enables the combo and sets SortingType.
                            this.rdbR4JRequirementsTree.Checked = true;
                            SetLastSelectedProject();
                        }
                        break;
                    default:
                        this.rdbNoSorting.Checked = true;
                        break;
                }
            }
            base.EnterPage();
        }

        /// <summary>
        /// Reselects the saved R4J project by comparing keys with the bound KeyValuePair items. An
        /// empty saved key leaves the current selection as it is.
        /// </summary>
        private void SetLastSelectedProject()
        {
            if (!string.IsNullOrEmpty(configuration.ProjectKeyR4JSelectedForSorting))
            {
                bool selectionSet = false;
                foreach (object item in cbProjects.Items)
                {
                    if (item is KeyValuePair<string, string> project)
                    {
                        if (project.Key == configuration.ProjectKeyR4JSelectedForSorting)
                        {
                            // Setting SelectedItem raises SelectedIndexChanged, which copies the
                            // project key and name into the page properties.
                            cbProjects.SelectedItem = item;
                            selectionSet = true;
                            break;
                        }
                    }
                }
                if (!selectionSet)
                {
                    // A saved project that is no longer listed is cleared, so IsComplete stays
                    // false until the user picks another.
                    cbProjects.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Each value goes into Globals under a PageName-prefixed key and also onto the session
        /// configuration. The project key and name are saved even when the chosen sorting is not
        /// R4J.
        /// </summary>
        protected internal override void LeavePage()
        {
            configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
            // save global settings
            this.Manager.Globals[PageName + ".SortingType"] = SortingType;
            configuration.SortingType = JsonConvert.SerializeObject(SortingType);

            this.Manager.Globals[PageName + ".ProjectKeyR4JSelectedForSorting"] = ProjectKeyR4JSelectedForSorting;
            configuration.ProjectKeyR4JSelectedForSorting = ProjectKeyR4JSelectedForSorting;

            this.Manager.Globals[PageName + ".ProjectNameR4JSelectedForSorting"] = ProjectNameR4JSelectedForSorting;
            configuration.ProjectNameR4JSelectedForSorting = ProjectNameR4JSelectedForSorting;
            // super
            base.LeavePage();
        }

        /// <summary>
        /// CheckedChanged fires on both the button being checked and the one being unchecked, so
        /// each handler acts only for the checked one.
        /// </summary>
        private void rdbJiraKeyDescending_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbJiraKeyDescending.Checked)
            {
                // Clearing the selection does not reset the stored project key and name, because
                // the combo handler only copies values when the index is above -1.
                this.cbProjects.SelectedIndex = -1;
                this.cbProjects.Enabled = false;
                this.SortingType = SortingType.JiraKeyDescending;
                this.OnCompleteChanged();
            }
        }

        private void rdbJiraKeyAscending_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbJiraKeyAscending.Checked)
            {
                this.cbProjects.SelectedIndex = -1;
                this.cbProjects.Enabled = false;
                this.SortingType = SortingType.JiraKeyAscending;
                this.OnCompleteChanged();
            }
        }

        private void rdbR4JRequirementsTree_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbR4JRequirementsTree.Checked)
            {
                // SortingType changes before SetLastSelectedProject runs. Its selection can raise
                // the combo handler, which calls OnCompleteChanged.
                this.cbProjects.Enabled = true;
                this.SortingType = SortingType.R4JRequirementsTree;
                SetLastSelectedProject();
                this.OnCompleteChanged();
            }
        }

        private void rdbNoSorting_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rdbNoSorting.Checked)
            {
                this.cbProjects.SelectedIndex = -1;
                this.cbProjects.Enabled = false;
                this.SortingType = SortingType.None;
                this.OnCompleteChanged();
            }
        }

        /// <summary>
        /// OnCompleteChanged is called even when the selection is cleared, because an R4J choice
        /// without a project is incomplete.
        /// </summary>
        private void cbProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbProjects.SelectedIndex > -1)
            {
                this.ProjectKeyR4JSelectedForSorting = ((KeyValuePair<string, string>)this.cbProjects.SelectedItem).Key;
                this.ProjectNameR4JSelectedForSorting = ((KeyValuePair<string, string>)this.cbProjects.SelectedItem).Value;
            }
            this.OnCompleteChanged();
        }
    }
}
