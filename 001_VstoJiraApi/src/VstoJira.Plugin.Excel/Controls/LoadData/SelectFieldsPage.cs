/*
 * Lets the user choose which Jira fields an import includes and in what order, as one page of a
 * wizard. EnterPage reads the session configuration and decides whether requirement path fields
 * are hidden. It starts LoadProjectFieldData on first entry or when that decision changes. The
 * load reads the saved field names, fetches field definitions on a background task and, back on
 * the UI thread, splits them between a grouped source list view and an ordered selected list box.
 * Add, remove and move actions shift definitions between the two controls and then call
 * OnCompleteChanged. LeavePage stores the selected names in the wizard globals and, as JSON, in
 * the configuration the next load reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;

using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Api.Properties;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Excel.Controls.Listbox;
using VstoJira.Api.Extentions;

using static VstoJira.Api.VstoConstants;

namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    /// <summary>View model for the Jira fields page of Import Wizard</summary>
    public class SelectFieldsPage : WizardPage
    {
        /// <summary>
        /// The configuration service
        /// </summary>
        private IConfigurationHelper _ConfigurationService;

        /// <summary>
        /// Gets the configuration service.
        /// </summary>
        /// <value>
        /// The configuration service.
        /// </value>
        protected IConfigurationHelper ConfigurationService => _ConfigurationService;

        /// <summary>
        /// The list fields
        /// </summary>
        private JiraIssueFieldDefinitions LstFields { get; set; }

        /// <summary>
        /// The jira custom field service
        /// </summary>
        private ICustomFieldHelper _JiraCustomFieldService;

        /// <summary>Gets the jira custom field service.</summary>
        /// <value>
        /// The jira custom field service.
        /// </value>
        protected ICustomFieldHelper JiraCustomFieldService
        {
            get { return _JiraCustomFieldService; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is complete.
        /// </summary>
        /// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
        public override bool IsComplete
        {
            get
            {
                // Needs both loading flags clear and at least one entry in the selected list; when
                // LstFields is null, ReorderDefault adds nothing and the list cleared during the
                // load stays empty, so the page stays incomplete.
                return this.IsDataLoaded && this.lbxSelectedFields.Items.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is data loaded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is data loaded; otherwise, <c>false</c>.
        /// </value>
        public bool IsDataLoaded
        {
            get
            {
                // LoadProjectFieldData raises the source view's flag before the fetch and clears
                // it in the UI callback afterwards, so add, remove and move actions are ignored in
                // between.
                return !this.lvwSourceFields.IsDataLoadingAsync && !this.lbxSelectedFields.IsDataLoadingAsync;
            }
        }

        /// <summary>
        /// The current field names
        /// </summary>
        private List<string> CurrentFieldNames = new List<string>();

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        protected Configuration configuration { get; set; }

        /// <summary>
        /// Set by EnterPage when requirement path fields must be hidden; FillSelectableFieldBox
        /// then strips the requirementPath and requirementPathSplit fields from the fetched list.
        /// </summary>
        private bool _hideReqPath;
        /// <summary>
        /// True when the configuration has a T4JVersion; when false, FillSelectableFieldBox drops
        /// the field whose path is TestSteps.
        /// </summary>
        private bool _enableT4JFields;

        /// <summary>
        /// The default item height of lbxSelectedFields (in points)
        /// </summary>
        private float _initialListBoxFieldHeight = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectFieldsPage" /> class.
        /// </summary>
        /// <param name="pageName">Name of the page.</param>
        /// <param name="resourceManagerService">The resource manager service.</param>
        /// <param name="messageService">The message service.</param>
        /// <param name="configurationService">The configuration service.</param>
        /// <param name="jiraCustomFieldService">The jira custom field service.</param>
        public SelectFieldsPage(string pageName, ILanguageHelper resourceManagerService, IMessageBoxHelper messageService, IConfigurationHelper configurationService, ICustomFieldHelper jiraCustomFieldService) : base(pageName, resourceManagerService, messageService)
        {
            this._ConfigurationService = configurationService;
            this._JiraCustomFieldService = jiraCustomFieldService;
            InitializeComponent();

            // The labels are localized only after InitializeComponent because that call creates
            // the label controls.
            lblSourceFields.Text = this.ResourceManagerService.GetString("JIRA_Fields");
            lblSelectedFields.Text = this.ResourceManagerService.GetString("Selected_Fields");
        }

        /// <summary>
        /// Handles the Load event of the SelectFieldsPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void SelectFieldsPage_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode) // somehow the dock style is set wrong in design mode
            {
                tabProjectFields.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Loads the project field data.
        /// </summary>
        private void LoadProjectFieldData()
        {
            // The task body runs on a thread-pool thread, so every control access below goes
            // through Invoke or BeginInvoke, and both calls need the page's window handle to
            // exist.
            System.Threading.Tasks.Task loadProjectFieldsTask = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    // Runs first so CurrentFieldNames is ready before FillSelectableFieldBox
                    // decides which fields start out selected.
                    LoadConfiguration();

                    // Invoke blocks this thread until the reset below has run on the UI thread, so
                    // the controls are empty and flagged as loading before the slow fetch begins.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        // clear up everything
                        lvwSourceFields.Items.Clear();
                        if (lvwSourceFields.Columns.Count <= 0)
                        {
                            // The column is added only on the first load because this method can
                            // run on each entry into the page; its width follows the control width
                            // at that moment.
                            lvwSourceFields.Columns.Add(new ColumnHeader() { Width = lvwSourceFields.Width - 50 });
                        }
                        lvwSourceFields.View = System.Windows.Forms.View.Details;
                        lvwSourceFields.HeaderStyle = ColumnHeaderStyle.None;

                        // While set, IsDataLoaded is false, so IsComplete is false and the add,
                        // remove and move methods ignore user actions.
                        this.lvwSourceFields.IsDataLoadingAsync = true;
                        this.lvwSourceFields.Cursor = Cursors.WaitCursor;

                        lbxSelectedFields.Items.Clear();

                        // The designer height is captured once so later loads scale the original
                        // value and not an already scaled one; otherwise two loads at 144 DPI
                        // would give 18 × 1.5 = 27 and then 27 × 1.5 = 40.
                        if (this._initialListBoxFieldHeight == 0)
                        {
                            _initialListBoxFieldHeight = lbxSelectedFields.ItemHeight;
                        }
                        // do a quick and dirty correction on set item height based on the dpi ratio
                        float ratio;
                        // The ratio is horizontal DPI over 96, e.g. 144 DPI gives 1.5 and an item
                        // height of 18 becomes 27; the int cast truncates, so 120 DPI gives 18 ×
                        // 1.25 = 22.5, stored as 22.
                        using (var graphics = this.CreateGraphics()) ratio = graphics.DpiX / 96f;
                        int newListHeight = (int)(_initialListBoxFieldHeight * ratio);
                        lbxSelectedFields.ItemHeight = newListHeight;

                        // Lets the wizard re-read IsComplete, which is now false because the
                        // source view is flagged as loading.
                        this.OnCompleteChanged();

                    }));


                    // The finally block queues the UI callback even when the fetch throws, so the
                    // loading flag and wait cursor are reset; the exception still travels on to
                    // the outer catch.
                    try
                    {
                        // load the fields from the jira server
                        this.LstFields = LoggingHelper.ExecuteFunc(() =>
                        {
                            // Result blocks this background thread until the asynchronous call
                            // finishes; a fault surfaces as an AggregateException.
                            return JiraCustomFieldService.GetCustomFieldsAsync().Result;
                        }, "loading field list from Jira", LogLevel.Debug, true);
                    }
                    finally
                    {
                        // BeginInvoke queues the work without waiting, so this thread finishes, or
                        // reaches the catch block, at once.
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            if (this.LstFields != null)
                            {
                                // A case-insensitive sort by FieldName puts the source view in
                                // alphabetical order, since FillSelectableFieldBox adds items in
                                // list order.
                                this.LstFields.Sort((x, y) => string.Compare(x.FieldName, y.FieldName, true));
                                FillSelectableFieldBox();
                            }

                            // FillSelectableFieldBox has already put required and saved fields
                            // into the selected list in alphabetical order; ReorderDefault clears
                            // that list and refills it with the required fields first, then the
                            // saved fields in saved order.
                            this.ReorderDefault();

                            // the currently selected fields may not be dropped
                            object[] selectedFields = new object[lbxSelectedFields.Items.Cast<JiraIssueFieldDefinition>().Select(m => m.FieldName).ToList().Count];
                            lbxSelectedFields.Items.CopyTo(selectedFields, 0);
                            lvwSourceFields.DisallowDropItems = selectedFields;

                            this.lvwSourceFields.IsDataLoadingAsync = false;
                            this.lvwSourceFields.Cursor = Cursors.Default;
                            // Groups are collapsed again after the refill, matching the state set
                            // in InitializeComponent.
                            this.lvwSourceFields.SetGroupState(ListViewGroupCollapse.ListViewGroupState.Collapsed | ListViewGroupCollapse.ListViewGroupState.Collapsible);

                            // With the flag cleared, IsComplete turns true if the selected list is
                            // not empty.
                            this.OnCompleteChanged();

                        }));
                    }

                }
                catch (Exception exc)
                {
                    // show exceptions in UI-Thread
                    this.BeginInvoke((MethodInvoker)(() =>
                    {
                        // Any exception from the configuration read, the UI reset or the fetch
                        // ends here and is passed back to the UI thread for reporting, since this
                        // code runs on the background thread.
                        ExceptionMessenger.Report(this.MessageService, this.ResourceManagerService, exc, "");
                    }));
                }
            });
            // Start returns at once, so EnterPage carries on before any field is loaded.
            loadProjectFieldsTask.Start();
        }

        /// <summary>
        /// Fills the selectable field box.
        /// </summary>
        private void FillSelectableFieldBox()
        {
            if (_hideReqPath)
            {
                // With requirement paths hidden, the fetched list is copied into a new
                // JiraIssueFieldDefinitions built with the configuration's cloud flag, the two
                // requirement path fields are removed from the copy, and the copy replaces
                // LstFields.
                JiraIssueFieldDefinitions newLstFields = new JiraIssueFieldDefinitions(configuration.GetIsCloudConnection());
                newLstFields.Clear();
                newLstFields.AddRange(this.LstFields);

                newLstFields.RemoveAll(x => x.FieldPath == "requirementPath" || x.FieldPath == "requirementPathSplit");

                this.LstFields = newLstFields;
            }

            if (!_enableT4JFields)
            {
                // This removal and the next change LstFields itself, so later lookups by name in
                // ListSelectedFields, RemoveSelectedFields and ReorderDefault cannot find the
                // removed fields.
                this.LstFields.RemoveAll(x => x.FieldPath == "TestSteps"); 
            }

            // Compared in lower case, so a field named Development or DEVELOPMENT is dropped as
            // well.
            this.LstFields.RemoveAll(x => x.FieldName.ToLower() == "development");

            // load selectable fields
            foreach (JiraIssueFieldDefinition oDefinition in this.LstFields)
            {
                // Each remaining definition goes to exactly one of the two controls.
                this.AddRequiredFields(oDefinition);
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        private void LoadConfiguration()
        {
            // A null or empty value starts from an empty list; a whitespace-only value passes this
            // check but not the next one, so CurrentFieldNames keeps the list from the previous
            // load, minus required names.
            if (!string.IsNullOrEmpty(this.configuration.SelectedFields))
            {
                string selectedFields = configuration.SelectedFields;

                if (!string.IsNullOrWhiteSpace(selectedFields))
                {
                    // The value is a JSON array of names as written by LeavePage, e.g. ["A","B"].
                    this.CurrentFieldNames = (List<string>)JsonConvert.DeserializeObject(selectedFields, typeof(List<string>));
                }

                // Required names are stripped because ReorderDefault adds required fields on its
                // own; keeping them would list them twice, e.g. saved ["A","B"] with A required
                // leaves ["B"].
                foreach (var n in VstoConstants.requiredExcelFieldsNames)
                {
                    if (CurrentFieldNames.Contains(n)) CurrentFieldNames.Remove(n);
                }
            }
            else this.CurrentFieldNames = new List<string>();
        }

        /// <summary>
        /// Adds the required fields.
        /// </summary>
        /// <param name="oDefinition">The definition.</param>
        private void AddRequiredFields(JiraIssueFieldDefinition oDefinition)
        {
            // Required names are checked before saved names, and any field that is neither goes to
            // the source view. The test is by FieldName alone, so two definitions sharing a
            // required name both land in the selected list here, but ReorderDefault later keeps
            // only one.
            if (requiredExcelFieldsNames.Contains(oDefinition.FieldName))
            {
                this.lbxSelectedFields.Items.Add(oDefinition);
            }
            else if (this.CurrentFieldNames.Contains(oDefinition.FieldName))
            {
                this.lbxSelectedFields.Items.Add(oDefinition);
            }
            else
            {
                this.lvwSourceFields.Items.Add(this.CreateListViewItem(oDefinition));
            }            
        }

        /// <summary>
        /// Creates the ListViewItem
        /// </summary>
        /// <param name="oDefinition">definition</param>
        /// <returns></returns>
        private ListViewItem CreateListViewItem(JiraIssueFieldDefinition oDefinition)
        {
            // Groups are tested in a fixed order and the first match wins, e.g. a custom field
            // whose name is in jiraIssueFieldsNames goes to the Jira issue group, and a test step
            // field whose name is in requirementsFieldsNames goes to Requirements.
            string itemName = oDefinition.FieldName;
            ListViewItem result = new ListViewItem(itemName);
            bool isFromTestSteps = oDefinition.FieldType == FieldType.TestStepField;
            if (requirementsFieldsNames.Contains(itemName))
            {
                result.Group = lvgRequirements;
            }
            else if (issuelinksFieldsNames.Contains(itemName))
            {
                result.Group = lvgLinking;
            }
            else if (isFromTestSteps)
            {
                result.Group = lvgTesting;
            }
            else if (jiraSoftwareFieldsNames.Contains(itemName))
            {
                result.Group = lvgJiraSoftwareFields;
            }
            else if (jiraIssueFieldsNames.Contains(itemName))
            {
                result.Group = lvgJiraIssueFields;
            }
            else if (oDefinition.IsCustom)
            {
                result.Group = lvgJiraCustomFields;
            }
            else if (timeAccountingFieldsNames.Contains(itemName))
            {
                result.Group = lvgJiraTimeAccountingFields;
            }
            else
            {
                // A field matching no name list that is not custom goes to the Default group.
                result.Group = lvgDefault;
            }
            return result;
        }

        /// <summary>
        /// Puts always required fields at the top.
        /// </summary>
        private void ReorderDefault()
        {
            // With no field list loaded, the selected list is left as it is.
            if (this.LstFields != null)
            {
                this.lbxSelectedFields.Items.Clear();

                // add all required fields
                foreach (string fieldName in VstoConstants.requiredExcelFieldsNames)
                {
                    // For a required name, only a definition whose path does not contain
                    // customfield qualifies, so a custom field sharing a required field's name is
                    // never picked; a required field absent from the list is skipped.
                    JiraIssueFieldDefinition oDefinition = this.LstFields.FirstOrDefault(m => m.FieldName == fieldName && !m.FieldPath.Contains("customfield"));

                    if (oDefinition != null)
                    {
                        this.lbxSelectedFields.Items.Add(oDefinition);
                    }
                }

                // add all selected fields of the saved configurations
                foreach (string fieldName in CurrentFieldNames)
                {
                    // Saved names are matched by name only; names missing from the fetched list,
                    // such as fields removed by FillSelectableFieldBox, are skipped and so are not
                    // saved again at the next LeavePage.
                    JiraIssueFieldDefinition oDefinition = this.LstFields.FirstOrDefault(m => m.FieldName == fieldName);

                    if (oDefinition != null)
                    {
                        this.lbxSelectedFields.Items.Add(oDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the selected fields.
        /// </summary>
        private void AddSelectedFields()
        {
            // Nothing moves while loading, with no selection or without a field list;
            // OnCompleteChanged still runs at the end in every case.
            if (this.IsDataLoaded && this.lvwSourceFields.SelectedItems.Count > 0 && this.LstFields != null)
            {
                // create array with the size of the selected items
                JiraIssueFieldDefinition[] aoSelectedFields = new JiraIssueFieldDefinition[this.lvwSourceFields.SelectedItems.Count];

                // get the selected fields
                this.ListSelectedFields(aoSelectedFields);

                // remove all selected items in the source field
                int selectedIndex = -1;
                // The selection is taken out of the source view right after it is copied, so any
                // field rejected later must be put back, as OnlyAllowOneReqPathField does.
                this.lvwSourceFields.RemoveSelectedItems(ref selectedIndex);

                // create tempory array for fields to avoid duplicate selections
                JiraIssueFieldDefinition[] selectedItems = new JiraIssueFieldDefinition[aoSelectedFields.Length];

                // The new array holds only nulls, so count starts at 0 and
                // ListUniqueSelectedFields fills slots from the front.
                var count = selectedItems.Where(x => x != null).Select(x => x).Count();

                // take over each field only once
                count = ListUniqueSelectedFields(aoSelectedFields, selectedItems, count);

                // Null slots remain where duplicates were skipped, e.g. three selections with two
                // sharing a name give two items and one trailing null, which this filter drops.
                JiraIssueFieldDefinition[] items = selectedItems.Where(x => x != null).Select(x => x).ToArray();

                // The one-of-two rule needs checking only when a requirement path field is among
                // the new items.
                if (selectedItems.Any(m => m != null && (m.FieldPath == "requirementPathSplit" || m.FieldPath == "requirementPath")))
                {
                    items = this.OnlyAllowOneReqPathField(items.ToList()).ToArray();
                }

                // load the selected fields in the selected fields box
                this.lbxSelectedFields.Items.AddRange(items);

                // Highlights exactly the newly appended items.
                UpdatedHighlightsForSelectedFields(items);
            }

            this.OnCompleteChanged();
        }

        /// <summary>
        /// update highlight for newly added selected fields
        /// </summary>
        /// <param name="items"></param>
        private void UpdatedHighlightsForSelectedFields(JiraIssueFieldDefinition[] items)
        {
            for (int i = 0; i < this.lbxSelectedFields.Items.Count; i++)
            {
                // Index i is selected when it lies among the last items.Length entries: with 5
                // items of which 2 are new, i > 5 - 1 - 2 = 2 selects indices 3 and 4 and clears
                // the rest.
                this.lbxSelectedFields.SetSelected(i, i > this.lbxSelectedFields.Items.Count - 1 - items.Length);
            }
        }

        /// <summary>
        /// Lists the selected fields.
        /// </summary>
        /// <param name="aoSelectedFields">The ao selected fields.</param>
        private void ListSelectedFields(JiraIssueFieldDefinition[] aoSelectedFields)
        {
            for (int iPos = 0; iPos < this.lvwSourceFields.SelectedItems.Count; iPos++)
            {
                // Items are matched back to definitions by their text, which CreateListViewItem
                // set to FieldName.
                string fieldName = this.lvwSourceFields.SelectedItems[iPos].Text;

                JiraIssueFieldDefinition oJiraIssueFieldDefinition = this.LstFields.FirstOrDefault(x => x.FieldName.Equals(fieldName));

                if (oJiraIssueFieldDefinition != null)
                {
                    // A fresh copy goes into the selected list in place of the definition object
                    // held by LstFields.
                    aoSelectedFields[iPos] = new JiraIssueFieldDefinition
                    {
                        FieldName = oJiraIssueFieldDefinition.FieldName,
                        FieldPath = oJiraIssueFieldDefinition.FieldPath,
                        FieldType = oJiraIssueFieldDefinition.FieldType,
                        IsCustom = oJiraIssueFieldDefinition.IsCustom
                    };
                }
                else
                {
                    // A source item whose name is not in LstFields aborts the add with this
                    // exception, before anything is removed from the source view.
                    throw new JiraIssueFieldDefinitionIsNull($"Jira Issue field definition is null");
                }
            }
        }

        /// <summary>
        /// Thrown by ListSelectedFields when a selected source item has no matching definition in
        /// LstFields; the protected constructor and GetObjectData only forward to Exception, which
        /// gives the type serialization support.
        /// </summary>
        public class JiraIssueFieldDefinitionIsNull : Exception
        {
            public JiraIssueFieldDefinitionIsNull(string message) : base(message)
            { 
            }

            protected JiraIssueFieldDefinitionIsNull(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// List only unique selected fields into <c>selectedItems</c>, returns the new count.
        /// </summary>
        /// <param name="aoSelectedFields"></param>
        /// <param name="selectedItems"></param>
        /// <param name="count"></param>
        private static int ListUniqueSelectedFields(JiraIssueFieldDefinition[] aoSelectedFields, JiraIssueFieldDefinition[] selectedItems, int count)
        {
            // Each candidate is checked by FieldName against those already taken, so the first of
            // several same-named selections wins; count is the next free slot and ends equal to
            // the number taken.
            foreach (var item in aoSelectedFields)
            {
                if (!selectedItems.Any(x => x != null && x.FieldName == item.FieldName))
                {
                    selectedItems[count] = item;
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Allows only either requirementPath or requirementPathSplit both can't be selected
        /// </summary>
        /// <param name="selectedItems"></param>
        private List<JiraIssueFieldDefinition> OnlyAllowOneReqPathField(List<JiraIssueFieldDefinition> selectedItems)
        {
            // The new items are searched for each requirement path variant, and the selected list
            // below for what it already holds.
            var selectedPathSplit = selectedItems.FirstOrDefault(m => m.FieldPath == "requirementPathSplit");
            var selectedPath = selectedItems.FirstOrDefault(m => m.FieldPath == "requirementPath");

            JiraIssueFieldDefinition[] aoSelectedFields = new JiraIssueFieldDefinition[this.lbxSelectedFields.Items.Count];
            this.lbxSelectedFields.Items.CopyTo(aoSelectedFields, 0);

            // alreadyAddedReqPathSplit looks for an existing requirementPath item and
            // alreadyAddedReqPath for an existing requirementPathSplit item, so with the branches
            // below a new field is rejected when the other variant is already selected.
            var alreadyAddedReqPathSplit = aoSelectedFields.FirstOrDefault(m => m.FieldPath == "requirementPath");
            var alreadyAddedReqPath = aoSelectedFields.FirstOrDefault(m => m.FieldPath == "requirementPathSplit");

            // Choosing both variants at once rejects both; choosing one while the other is already
            // selected rejects the new one. Rejected fields go back to the source view with a
            // warning, and only the first matching branch runs.
            if (selectedPath != null && selectedPathSplit != null)
            {
                lvwSourceFields.Items.Add(this.CreateListViewItem(selectedPath));
                selectedItems.Remove(selectedPath);
                lvwSourceFields.Items.Add(this.CreateListViewItem(selectedPathSplit));
                selectedItems.Remove(selectedPathSplit);
                MessageBox.Show("Either \"Requirement Path\" or \"Requirement Path(split - up)\" can be selected", "Field Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (selectedPath != null && alreadyAddedReqPath != null)
            {
                lvwSourceFields.Items.Add(this.CreateListViewItem(selectedPath));
                selectedItems.Remove(selectedPath);
                MessageBox.Show("Either \"Requirement Path\" or \"Requirement Path(split - up)\" can be selected", "Field Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            else if (selectedPathSplit != null && alreadyAddedReqPathSplit != null)
            {
                lvwSourceFields.Items.Add(this.CreateListViewItem(selectedPathSplit));
                selectedItems.Remove(selectedPathSplit);
                MessageBox.Show("Either \"Requirement Path\" or \"Requirement Path(split - up)\" can be selected", "Field Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Returns the same list instance, minus any rejected fields.
            return selectedItems;
        }

        /// <summary>
        /// Removes the selected fields.
        /// </summary>
        private void RemoveSelectedFields()
        {
            // Same guards as adding; if any selected field is required, one warning is shown and
            // nothing at all is removed.
            if (this.IsDataLoaded && this.lbxSelectedFields.SelectedItems.Count > 0 && this.LstFields != null)
            {
                foreach (JiraIssueFieldDefinition oDefinition in this.lbxSelectedFields.SelectedItems)
                {
                    if (requiredExcelFieldsNames.Contains(oDefinition.FieldName))
                    {
                        MessageBox.Show($"The field \"{oDefinition.FieldName}\" is required and cannot be removed.", "Required Field", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // create tempory array for fields
                JiraIssueFieldDefinition[] aoSelectedFields = new JiraIssueFieldDefinition[this.lvwSourceFields.Items.Count + this.lbxSelectedFields.SelectedItems.Count];

                // The source view is rebuilt from scratch: its current items, looked up by name,
                // fill the front of the array and the removed items its tail, e.g. 3 source items
                // and 2 removed give 5 slots with the removed ones at indices 3 and 4.
                for (int iPos = 0; iPos < this.lvwSourceFields.Items.Count; iPos++)
                {
                    string fieldName = this.lvwSourceFields.Items[iPos].Text;
                    JiraIssueFieldDefinition oJiraIssueFieldDefinition = this.LstFields.FirstOrDefault(x => x.FieldName.Equals(fieldName));

                    if (oJiraIssueFieldDefinition != null)
                    {
                        // The copy keeps name, type and the custom flag, the three properties
                        // CreateListViewItem reads to choose a group.
                        aoSelectedFields[iPos] = new JiraIssueFieldDefinition
                        {
                            FieldName = oJiraIssueFieldDefinition.FieldName,
                            FieldType = oJiraIssueFieldDefinition.FieldType,
                            IsCustom = oJiraIssueFieldDefinition.IsCustom
                        };
                    }
                    else
                    {
                        // Thrown before any control is changed, so both lists stay as they were.
                        throw new DefinitionFieldNullException($"Jira Issue field definition for removing selected fields is null");
                    }
                }

                // The removed definitions go back as the same objects that sat in the selected
                // list.
                this.lbxSelectedFields.SelectedItems.CopyTo(aoSelectedFields, this.lvwSourceFields.Items.Count);

                int selectedIndex = -1;
                this.lbxSelectedFields.RemoveSelectedItems(ref selectedIndex);

                List<JiraIssueFieldDefinition> oJiraIssueFieldDefinitionList = aoSelectedFields.ToList();
                // The case-insensitive sort puts removed fields back in their alphabetical place
                // instead of at the end.
                oJiraIssueFieldDefinitionList.Sort((x, y) => string.Compare(x.FieldName, y.FieldName, true));

                this.lvwSourceFields.Items.Clear();
                foreach (JiraIssueFieldDefinition oJiraIssueFieldDefinition in oJiraIssueFieldDefinitionList)
                {
                    this.lvwSourceFields.Items.Add(this.CreateListViewItem(oJiraIssueFieldDefinition));
                }
            }

            this.OnCompleteChanged();
        }
        
        /// <summary>
        /// Thrown by RemoveSelectedFields when an item in the source view has no matching
        /// definition in LstFields; the serialization members only forward to Exception.
        /// </summary>
        public class DefinitionFieldNullException : Exception
        {
            public DefinitionFieldNullException(string message) : base(message)
            {
            }

            protected DefinitionFieldNullException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                base.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// Moves the selected fields up.
        /// </summary>
        private void MoveFieldsUp()
        {
            if (this.IsDataLoaded && this.lbxSelectedFields.SelectedItems.Count > 0)
            {
                this.lbxSelectedFields.BeginUpdate();
                try
                {
                    JiraIssueFieldDefinition[] selectedItems = new JiraIssueFieldDefinition[this.lbxSelectedFields.SelectedItems.Count];
                    // SelectedItems comes in index order, top first, so each move sees the list as
                    // left by the moves of the items above it.
                    this.lbxSelectedFields.SelectedItems.CopyTo(selectedItems, 0);

                    this.lbxSelectedFields.ClearSelected();
                    int nTop = 0; // fields already at the top stay there, and so do those right below them
                    foreach (JiraIssueFieldDefinition oDefinition in selectedItems)
                    {
                        int nPos = this.lbxSelectedFields.Items.IndexOf(oDefinition);

                        // With items A, B, C, D and A, B, D selected: A at 0 and B at 1 are
                        // blocked (nTop becomes 1, then 2), while D at 3 swaps with C, giving A,
                        // B, D, C with A, B and D still selected.
                        if (nPos > nTop)
                        {
                            this.lbxSelectedFields.Items[nPos] = this.lbxSelectedFields.Items[nPos - 1];
                            this.lbxSelectedFields.Items[nPos - 1] = oDefinition;

                            this.lbxSelectedFields.SetSelected(nPos - 1, true);
                        }
                        else
                        {
                            // A blocked item raises nTop to just below itself, so a run of
                            // selected items at the top keeps its order instead of swapping among
                            // itself.
                            nTop = nPos + 1;
                            this.lbxSelectedFields.SetSelected(nPos, true);
                        }
                    }
                }
                finally
                {
                    // Painting resumes even when a swap throws.
                    this.lbxSelectedFields.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Moves the selected fields down.
        /// </summary>
        private void MoveFieldsDown()
        {
            if (this.IsDataLoaded && this.lbxSelectedFields.SelectedItems.Count > 0)
            {
                this.lbxSelectedFields.BeginUpdate();

                try
                {
                    JiraIssueFieldDefinition[] selectedItems = new JiraIssueFieldDefinition[this.lbxSelectedFields.SelectedItems.Count];
                    this.lbxSelectedFields.SelectedItems.CopyTo(selectedItems, 0);

                    this.lbxSelectedFields.ClearSelected();
                    int bottom = this.lbxSelectedFields.Items.Count - 1; // fields already at the bottom stay there, and so do those right above them
                    // Items are processed bottom first, e.g. A, B, C, D with A, C, D selected: D
                    // at 3 is blocked (bottom becomes 2), C at 2 is blocked (bottom 1), and A at 0
                    // swaps with B, giving B, A, C, D.
                    foreach (var item in selectedItems.Reverse())
                    {
                        int position = this.lbxSelectedFields.Items.IndexOf(item);

                        if (position < bottom)
                        {
                            this.lbxSelectedFields.Items[position] = this.lbxSelectedFields.Items[position + 1];
                            this.lbxSelectedFields.Items[position + 1] = item;

                            this.lbxSelectedFields.SetSelected(position + 1, true);
                        }
                        else
                        {
                            bottom = position - 1;
                            this.lbxSelectedFields.SetSelected(position, true);
                        }
                    }
                }
                finally
                {
                    this.lbxSelectedFields.EndUpdate();
                }
            }
        }

        /// <summary>Enters the page.</summary>
        protected internal override void EnterPage()
        {
            // The non-short-circuit | runs IsReqPathVisibilityChange on every entry, so
            // configuration and both flags are refreshed even on the first entry; fields reload
            // only on first entry or when requirement path visibility flips.
            if (IsFirstPageEntry | IsReqPathVisibilityChange())
            {
                LoadProjectFieldData();
            }

            // The base logic runs while the load task is still in progress.
            base.EnterPage();

            #region Local Functions

            bool IsReqPathVisibilityChange()
            {
                // Also sets the configuration property that LoadConfiguration and
                // FillSelectableFieldBox read later.
                configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
                _enableT4JFields = configuration.T4JVersion != null;

                bool isReqPathVisibilityChange;
                
                // Requirement paths are hidden for a non-cloud connection whose JQL contains a
                // slash and whose R4JVersion is below 4.2 but not exactly 0.0.1, or when the
                // server info has no r4j entry; otherwise they are shown.
                if (!configuration.GetIsCloudConnection()
                    && configuration.SelectedJql.Contains('/')
                    && configuration.R4JVersion < new Version(4,2) 
                    && configuration.R4JVersion != new Version(0,0,1) )
                {
                    // Counts as a change only when switching from shown to hidden, so a later
                    // entry with the same JQL does not reload.
                    isReqPathVisibilityChange = !_hideReqPath;
                    _hideReqPath = true;

                    this.OptionalInfo = "\"Requirement Path\" excluded due to path delimiters in JQL. Please update R4J on your Jira server to version 4.2 (or later).";
                }
                else if (configuration.ServerInfo.GetValue("r4j") == null)
                {
                    isReqPathVisibilityChange = !_hideReqPath;
                    _hideReqPath = true;

                    this.OptionalInfo = "\"Requirement Path\" excluded due to invalid license.";
                }
                else
                {
                    // Here the change flag is the previous hidden state, so switching from hidden
                    // to shown triggers a reload while staying shown does not.
                    isReqPathVisibilityChange = _hideReqPath;
                    _hideReqPath = false;
                    this.OptionalInfo = null;
                }

                return isReqPathVisibilityChange;
            } 

            #endregion
        }

        /// <summary>Leaves the page.</summary>
        protected internal override void LeavePage()
        {
            // After the base call, the selected names are collected in display order, required
            // fields included; LoadConfiguration strips the required ones again on the next load.
            base.LeavePage();
            // add selected fields to selectedfield list
            List<string> SelectedFieldList = new List<string>();
            foreach (JiraIssueFieldDefinition oDefinition in this.lbxSelectedFields.Items)
            {
                SelectedFieldList.Add(oDefinition.FieldName);
            }

            var selectedFields = this.lbxSelectedFields.Items.Cast<JiraIssueFieldDefinition>().Select(m => m.FieldName).ToList();
            // update parameters
            this.Manager.Globals[this.PageName + ".SelectedFields"] = SelectedFieldList;

            // update curr config
            configuration = ConfigurationService.GetCurrentlySelectedConfigurationFromSession();
            // The configuration is read again from the session and given the JSON array of names,
            // e.g. ["A","B"], which LoadConfiguration parses on the next load.
            configuration.SelectedFields = JsonConvert.SerializeObject(SelectedFieldList);
        }

        /// <summary>Handles the SelectedIndexChanged event of the lvwSourceFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void lvwSourceFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The add button follows the source selection, and the space key handler below checks
            // this state.
            this.btnAddFields.Enabled = this.lvwSourceFields.SelectedIndices.Count > 0;
        }

        /// <summary>Handles the DoubleClick event of the lvwSourceFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void lvwSourceFields_DoubleClick(object sender, EventArgs e)
        {
            if (this.lvwSourceFields.SelectedIndices.Count > 0)
            {
                this.AddSelectedFields();
            }
        }

        /// <summary>
        /// Warns that required fields cannot be removed.
        /// </summary>
        private void lvwSourceFields_OnDisallowDropTrigger()
        {
            MessageBox.Show($"One or more selected fields are required and cannot be removed.", "Required Field", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Handles the SelectedIndexChanged event of the lbxSelectedFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void lbxSelectedFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 with nothing selected, which disables the remove button.
            this.btnRemoveFields.Enabled = this.lbxSelectedFields.SelectedIndex >= 0;
        }

        /// <summary>Handles the DoubleClick event of the lbxSelectedFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void lbxSelectedFields_DoubleClick(object sender, EventArgs e)
        {
            if (this.lbxSelectedFields.SelectedIndex >= 0)
            {
                this.RemoveSelectedFields();
            }
        }

        /// <summary>Handles the Click event of the btnAddFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnAddFields_Click(object sender, EventArgs e)
        {
            this.AddSelectedFields();
        }

        /// <summary>Handles the Click event of the btnRemoveFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnRemoveFields_Click(object sender, EventArgs e)
        {
            this.RemoveSelectedFields();
        }

        /// <summary>Handles the Click event of the btnMoveFieldsUp control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnMoveFieldsUp_Click(object sender, EventArgs e)
        {
            this.MoveFieldsUp();
        }

        /// <summary>Handles the Click event of the btnMoveFieldsDown control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnMoveFieldsDown_Click(object sender, EventArgs e)
        {
            this.MoveFieldsDown();
        }

        /// <summary>Handles the KeyDown event of the lvwSourceFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void lvwSourceFields_KeyDown(object sender, KeyEventArgs e)
        {
            // Key value 32 is the space bar; it adds the selection only while the add button is
            // enabled, that is, while something is selected.
            if (e.KeyValue == 32 && this.btnAddFields.Enabled)
            {
                this.AddSelectedFields();
            }
        }

        /// <summary>Handles the KeyDown event of the lbxSelectedFields control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void lbxSelectedFields_KeyDown(object sender, KeyEventArgs e)
        {
            // Space removes the selection under the same rule, through the remove button's enabled
            // state.
            if (e.KeyValue == 32 && this.btnRemoveFields.Enabled)
            {
                this.RemoveSelectedFields();
            }
        }

        /// <summary>
        /// Should be launched inside <c>MouseDown</c> event
        /// </summary>
        public static void itemHideList()
        {
            // Both helper list boxes are static fields, so they refer to the ones created by the
            // most recently initialized page; this brings both to the front of their parent's
            // z-order.
            lbxClearSourceFields.BringToFront();
            lbxClearSelectedFields.BringToFront();
        }

        /// <summary>
        /// Should be launched inside <c>DragDrop</c> event
        /// </summary>
        public static void itemShowList()
        {
            // Sends both helper list boxes behind the other controls of their parent again.
            lbxClearSourceFields.SendToBack();
            lbxClearSelectedFields.SendToBack();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when one exists, then the base control.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required for the Windows Form Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabProjectFields = new System.Windows.Forms.TableLayoutPanel();
            this.btnMoveFieldDown = new System.Windows.Forms.Button();
            this.btnMoveFieldUp = new System.Windows.Forms.Button();
            this.btnRemoveFields = new System.Windows.Forms.Button();
            this.btnAddFields = new System.Windows.Forms.Button();
            this.lblSourceFields = new System.Windows.Forms.Label();
            this.lblSelectedFields = new System.Windows.Forms.Label();
            this.lbxSelectedFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            this.lvwSourceFields = new VstoJira.Plugin.Excel.Controls.ListViewGroupCollapse.ListViewExtended();
            lbxClearSourceFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            lbxClearSelectedFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            this.lvgJiraIssueFields = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Jira Issue Fields", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgJiraSoftwareFields = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Jira Software Fields", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgJiraCustomFields = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Jira Custom Fields", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgJiraTimeAccountingFields = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Jira Time Accounting Fields", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgLinking = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Linking", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgRequirements = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Requirements", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgTesting = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Testing", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgDefault = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Default", System.Windows.Forms.HorizontalAlignment.Left)));
            this.lvgJiraServiceManagament = ((System.Windows.Forms.ListViewGroup)(new System.Windows.Forms.ListViewGroup("Jira Service Managament", System.Windows.Forms.HorizontalAlignment.Left)));
            this.tabProjectFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProjectFields
            // 
            this.tabProjectFields.ColumnCount = 4;
            this.tabProjectFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabProjectFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tabProjectFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tabProjectFields.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.tabProjectFields.Controls.Add(this.btnMoveFieldDown, 3, 2);
            this.tabProjectFields.Controls.Add(this.btnMoveFieldUp, 3, 1);
            this.tabProjectFields.Controls.Add(this.btnRemoveFields, 1, 2);
            this.tabProjectFields.Controls.Add(this.btnAddFields, 1, 1);
            this.tabProjectFields.Controls.Add(this.lblSourceFields, 0, 0);
            this.tabProjectFields.Controls.Add(this.lblSelectedFields, 2, 0);
            this.tabProjectFields.Controls.Add(this.lbxSelectedFields, 2, 1);
            this.tabProjectFields.Controls.Add(this.lvwSourceFields, 0, 1);
            this.tabProjectFields.Location = new System.Drawing.Point(2, 2);
            this.tabProjectFields.Margin = new System.Windows.Forms.Padding(2);
            this.tabProjectFields.Name = "tabProjectFields";
            this.tabProjectFields.RowCount = 4;
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 85F));
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 0F));
            this.tabProjectFields.Size = new System.Drawing.Size(418, 198);
            this.tabProjectFields.Dock = DockStyle.Fill;
            this.tabProjectFields.TabIndex = 6;
            // 
            // btnMoveFieldDown
            // 
            this.btnMoveFieldDown.BackgroundImage = VstoJira.Api.Properties.Resources.icon_arrow_down_b_48;
            this.btnMoveFieldDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnMoveFieldDown.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnMoveFieldDown.Location = new System.Drawing.Point(398, 35);
            this.btnMoveFieldDown.Margin = new System.Windows.Forms.Padding(2);
            this.btnMoveFieldDown.Name = "btnMoveFieldDown";
            this.btnMoveFieldDown.Size = new System.Drawing.Size(18, 16);
            this.btnMoveFieldDown.TabIndex = 9;
            this.btnMoveFieldDown.UseVisualStyleBackColor = true;
            this.btnMoveFieldDown.Click += new System.EventHandler(this.btnMoveFieldsDown_Click);
            // 
            // btnMoveFieldUp
            // 
            this.btnMoveFieldUp.BackgroundImage = VstoJira.Api.Properties.Resources.icon_arrow_up_b_48;
            this.btnMoveFieldUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnMoveFieldUp.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnMoveFieldUp.Location = new System.Drawing.Point(398, 15);
            this.btnMoveFieldUp.Margin = new System.Windows.Forms.Padding(2);
            this.btnMoveFieldUp.Name = "btnMoveFieldUp";
            this.btnMoveFieldUp.Size = new System.Drawing.Size(18, 16);
            this.btnMoveFieldUp.TabIndex = 8;
            this.btnMoveFieldUp.UseVisualStyleBackColor = true;
            this.btnMoveFieldUp.Click += new System.EventHandler(this.btnMoveFieldsUp_Click);
            // 
            // btnRemoveFields
            // 
            this.btnRemoveFields.BackgroundImage = VstoJira.Api.Properties.Resources.icon_arrow_left_b_48;
            this.btnRemoveFields.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnRemoveFields.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnRemoveFields.Location = new System.Drawing.Point(190, 35);
            this.btnRemoveFields.Margin = new System.Windows.Forms.Padding(2);
            this.btnRemoveFields.Name = "btnRemoveFields";
            this.btnRemoveFields.Size = new System.Drawing.Size(16, 16);
            this.btnRemoveFields.TabIndex = 7;
            this.btnRemoveFields.UseVisualStyleBackColor = true;
            this.btnRemoveFields.Click += new System.EventHandler(this.btnRemoveFields_Click);
            // 
            // btnAddFields
            // 
            this.btnAddFields.BackgroundImage = Resources.icon_arrow_right_b_48;
            this.btnAddFields.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnAddFields.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnAddFields.Location = new System.Drawing.Point(190, 15);
            this.btnAddFields.Margin = new System.Windows.Forms.Padding(2);
            this.btnAddFields.Name = "btnAddFields";
            this.btnAddFields.Size = new System.Drawing.Size(16, 16);
            this.btnAddFields.TabIndex = 6;
            this.btnAddFields.UseVisualStyleBackColor = true;
            this.btnAddFields.Click += new System.EventHandler(this.btnAddFields_Click);
            // 
            // lblSourceFields
            // 
            this.lblSourceFields.AutoSize = true;
            this.lblSourceFields.Location = new System.Drawing.Point(2, 0);
            this.lblSourceFields.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSourceFields.Name = "lblSourceFields";
            this.lblSourceFields.Size = new System.Drawing.Size(66, 13);
            this.lblSourceFields.TabIndex = 4;
            this.lblSourceFields.Text = "[JIRA Fields]";
            // 
            // lblSelectedFields
            // 
            this.lblSelectedFields.AutoSize = true;
            this.lblSelectedFields.Location = new System.Drawing.Point(210, 0);
            this.lblSelectedFields.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSelectedFields.Name = "lblSelectedFields";
            this.lblSelectedFields.Size = new System.Drawing.Size(85, 13);
            this.lblSelectedFields.TabIndex = 5;
            this.lblSelectedFields.Text = "[Selected Fields]";
            // 
            // lbxSelectedFields
            // 
            this.lbxSelectedFields.AllowDrop = true;
            this.lbxSelectedFields.DisallowDropItems = null;
            this.lbxSelectedFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxSelectedFields.FormattingEnabled = true;
            this.lbxSelectedFields.IsDataLoadingAsync = false;
            this.lbxSelectedFields.Location = new System.Drawing.Point(210, 15);
            this.lbxSelectedFields.Margin = new System.Windows.Forms.Padding(2, 2, 2, 0);
            this.lbxSelectedFields.Name = "lbxSelectedFields";
            this.tabProjectFields.SetRowSpan(this.lbxSelectedFields, 2);
            this.lbxSelectedFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxSelectedFields.Size = new System.Drawing.Size(184, 180);
            this.lbxSelectedFields.TabIndex = 2;
            this.lbxSelectedFields.SelectedIndexChanged += new System.EventHandler(this.lbxSelectedFields_SelectedIndexChanged);
            this.lbxSelectedFields.DoubleClick += new System.EventHandler(this.lbxSelectedFields_DoubleClick);
            this.lbxSelectedFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxSelectedFields_KeyDown);
            this.lbxSelectedFields.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbxSelectedFields.ItemHeight = 18; // set default item height (in points)
            // 
            // lbxClearSourceFields
            // 
            lbxClearSourceFields.AllowDrop = true;
            lbxClearSourceFields.DisallowDropItems = null;
            lbxClearSourceFields.FormattingEnabled = true;
            lbxClearSourceFields.IsDataLoadingAsync = false;
            lbxClearSourceFields.Location = new System.Drawing.Point(2, 19);
            lbxClearSourceFields.Margin = new System.Windows.Forms.Padding(2);
            lbxClearSourceFields.Name = "lbxClearSourceFields";
            lbxClearSourceFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            lbxClearSourceFields.Size = new System.Drawing.Size(182, 185);
            lbxClearSourceFields.TabIndex = 11;
            // 
            // lbxClearSelectedFields
            // 
            lbxClearSelectedFields.AllowDrop = true;
            lbxClearSelectedFields.DisallowDropItems = null;
            lbxClearSelectedFields.FormattingEnabled = true;
            lbxClearSelectedFields.IsDataLoadingAsync = false;
            lbxClearSelectedFields.Location = new System.Drawing.Point(302, 15);
            lbxClearSelectedFields.Margin = new System.Windows.Forms.Padding(2);
            lbxClearSelectedFields.Name = "lbxClearSelectedFields";
            lbxClearSelectedFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            lbxClearSelectedFields.Size = new System.Drawing.Size(276, 290);
            lbxClearSelectedFields.TabIndex = 12;
            // 
            // SelectFieldsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = false;
            this.Controls.Add(this.tabProjectFields);
            this.Controls.Add(lbxClearSelectedFields);
            this.Controls.Add(lbxClearSourceFields);
            this.Description = "Please select any JIRA fields to be included in this import.";
            this.Name = "SelectFieldsPage";
            this.Size = new System.Drawing.Size(427, 208);
            this.Title = "Configure JIRA fields for import";
            this.Load += new System.EventHandler(this.SelectFieldsPage_Load);
            this.tabProjectFields.ResumeLayout(false);
            this.tabProjectFields.PerformLayout();
            this.ResumeLayout(false);
            // 
            // lvwSourceFields
            // 
            this.lvwSourceFields.AllowDrop = true;
            this.lvwSourceFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwSourceFields.Location = new System.Drawing.Point(2, 15);
            this.lvwSourceFields.Margin = new System.Windows.Forms.Padding(2, 2, 2, 9);
            this.lvwSourceFields.Name = "lvwSourceFields";
            this.tabProjectFields.SetRowSpan(this.lvwSourceFields, 2);
            this.lvwSourceFields.Size = new System.Drawing.Size(184, 180);
            this.lvwSourceFields.TabIndex = 0;
            this.lvwSourceFields.View = System.Windows.Forms.View.Tile;
            this.lvwSourceFields.SetGroupState(ListViewGroupCollapse.ListViewGroupState.Collapsed | ListViewGroupCollapse.ListViewGroupState.Collapsible);
            this.lvwSourceFields.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            this.lvgJiraIssueFields,
            this.lvgJiraSoftwareFields,
            this.lvgJiraCustomFields,
            this.lvgJiraTimeAccountingFields,
            this.lvgLinking,
            this.lvgRequirements,
            this.lvgTesting,
            this.lvgJiraServiceManagament,
            this.lvgDefault});
            this.lvwSourceFields.TileSize = new System.Drawing.Size(184, 18);
            this.lvwSourceFields.HideSelection = false;
            this.lvwSourceFields.SetGroupState(ListViewGroupCollapse.ListViewGroupState.Collapsed | ListViewGroupCollapse.ListViewGroupState.Collapsible);
            this.lvwSourceFields.SelectedIndexChanged += new System.EventHandler(this.lvwSourceFields_SelectedIndexChanged);
            this.lvwSourceFields.DoubleClick += new System.EventHandler(this.lvwSourceFields_DoubleClick);
            this.lvwSourceFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwSourceFields_KeyDown);
            this.lvwSourceFields.OwnerDraw = true;

        }

        /// <summary>
        /// The tab project fields
        /// </summary>
        private TableLayoutPanel tabProjectFields;

        /// <summary>
        /// The LBX selected fields
        /// </summary>
        private DragDropListBox lbxSelectedFields;

        /// <summary>
        /// The LVW source fields
        /// </summary>
        private ListViewGroupCollapse.ListViewExtended lvwSourceFields;

        /// <summary>
        /// The LBL source fields
        /// </summary>
        private Label lblSourceFields;

        /// <summary>
        /// The LBL selected fields
        /// </summary>
        private Label lblSelectedFields;

        /// <summary>
        /// The BTN move field down
        /// </summary>
        private Button btnMoveFieldDown;

        /// <summary>
        /// The BTN move field up
        /// </summary>
        private Button btnMoveFieldUp;

        /// <summary>
        /// The BTN remove fields
        /// </summary>
        private Button btnRemoveFields;

        /// <summary>
        /// The BTN add fields
        /// </summary>
        private Button btnAddFields;

        /// <summary>
        /// The LBX clear source fields
        /// </summary>
        private static DragDropListBox lbxClearSourceFields;

        /// <summary>
        /// The LBX clear selected fields
        /// </summary>
        private static DragDropListBox lbxClearSelectedFields;

        /// <summary>
        /// The components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The LVG jira issue fields
        /// </summary>
        private ListViewGroup lvgJiraIssueFields;

        /// <summary>
        /// The LVG jira software fields
        /// </summary>
        private ListViewGroup lvgJiraSoftwareFields;

        /// <summary>
        /// The LVG jira custom fields
        /// </summary>
        private ListViewGroup lvgJiraCustomFields;

        /// <summary>
        /// The LVG jira time accounting fields
        /// </summary>
        private ListViewGroup lvgJiraTimeAccountingFields;

        /// <summary>
        /// The LVG linking
        /// </summary>
        private ListViewGroup lvgLinking;

        /// <summary>
        /// The LVG requirements
        /// </summary>
        private ListViewGroup lvgRequirements;

        /// <summary>
        /// The LVG testing
        /// </summary>
        private ListViewGroup lvgTesting;

        /// <summary>
        /// The LVG default
        /// </summary>
        private ListViewGroup lvgDefault;

        /// <summary>
        /// The LVG jira service management
        /// </summary>
        private ListViewGroup lvgJiraServiceManagament;
    }
}
