/*
 * Wizard page where the user picks which Jira issue fields to import, using two drag-and-drop list
 * boxes: available fields on the left and chosen fields on the right. EnterPage reloads the last
 * used configuration. On first entry, or when the Requirement Path rule flips, it calls
 * LoadProjectFieldData, which fetches the field definitions on a worker task and then fills both
 * boxes on the UI thread, with the required fields first and the previously saved names after
 * them. The add, remove, move-up and move-down actions edit the boxes only while IsDataLoaded
 * holds. LeavePage writes the chosen names to the configuration as JSON, saves it, and publishes
 * the list in Manager.Globals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Helpers;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Excel.Controls.Listbox;
using VstoJira.Plugin.Excel.Properties;
using Newtonsoft.Json;


namespace VstoJira.Plugin.Excel.Controls.LoadData
{
    /// <summary>
    /// Overrides IsComplete, EnterPage and LeavePage from WizardPage, and calls OnCompleteChanged
    /// after each step that can change IsComplete.
    /// </summary>
    public class SelectFieldsPage : WizardPage
    {
        #region Properties

        private IConfigurationHelper _ConfigurationService;
        protected IConfigurationHelper ConfigurationService
        {
            get { return _ConfigurationService; }
        }

        private ICustomFieldHelper _JiraCustomFieldService;
        protected ICustomFieldHelper JiraCustomFieldService
        {
            get { return _JiraCustomFieldService; }
        }

        /// <summary>
        /// Reloaded from the configuration service in EnterPage and LeavePage; LoadConfiguration
        /// reads it on the worker task, so EnterPage must set it before loading starts.
        /// </summary>
        protected VstoJira.Api.Configuration Configuration { get; set; }

        /// <summary>
        /// Field names that always land in the selected box and that RemoveSelectedFields refuses
        /// to move back; ReorderDefault also uses this order for the top of the selected list.
        /// </summary>
        private static readonly IList<string> RequiredFieldNames = new ReadOnlyCollection<string>(
                    new List<string>
                        {
                            "Key",
                            "Project Key",
                            "Issue Type",
                            "Summary"
                        });

        /// <summary>
        /// Non-required field names from the saved configuration, in saved order; ReorderDefault
        /// appends them after the required fields.
        /// </summary>
        private List<String> CurrentFieldNames = new List<String>();

        /// <summary>
        /// The page instance is complete if at least one field is selected.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                // Both conditions are needed: while loading, the selected box is cleared and
                // refilled, so a count taken then would be meaningless.
                return IsDataLoaded && lbxSelectedFields.Items.Count > 0;
            }
        }

        /// <summary>
        /// Return true if the data has finished loading asynchronously in both list boxes.
        /// </summary>
        public bool IsDataLoaded
        {
            get
            {
                // LoadProjectFieldData only sets the flag on the source box, so in the shown code
                // the selected box's flag stays at the designer value false.
                return !lbxSourceFields.IsDataLoadingAsync && !lbxSelectedFields.IsDataLoadingAsync;
            }
        }

        /// <summary>
        /// True when "Requirement Path" must be left out of both boxes; EnterPage sets it and
        /// compares the old value to decide whether to reload.
        /// </summary>
        private bool _hideReqPath;

        #endregion

        #region Constructors
        /// <summary>
        /// Create a new select fields page.
        /// </summary>
        /// <param name="pageName">
        /// An application-unique name for the page instance that must be a valid identifier name.
        /// </param>
        /// <param name="resourceManagerService">Used for retrieving and applying current language strings to the page.</param>
        /// <param name="messageService">Used for displaying message boxes to the user.</param>
        /// <param name="configurationService">Used for saving and retrieving configuration settings.</param>
        /// <param name="jiraCustomFieldService">Used for retrieving JIRA custom fields.</param>
        public SelectFieldsPage(string pageName,
                                 ILanguageHelper resourceManagerService,
                                 IMessageBoxHelper messageService,
                                 IConfigurationHelper configurationService, 
                                 ICustomFieldHelper jiraCustomFieldService)
            : base(pageName, resourceManagerService, messageService)
        {
            _ConfigurationService = configurationService;

            _JiraCustomFieldService = jiraCustomFieldService;

            // Must run before the label texts are set, because the labels are created here.
            InitializeComponent();

            // Replaces the bracketed placeholder texts set in InitializeComponent with strings in
            // the current language.
            lblSourceFields.Text = ResourceManagerService.GetString("JIRA_Fields");
            lblSelectedFields.Text = ResourceManagerService.GetString("Selected_Fields");
        }


        #endregion

        #region Events
        private void SelectFieldsPage_Load(object sender, EventArgs e)
        {
            // The docking is applied at runtime only, leaving the designer layout with the fixed
            // size set in InitializeComponent.
            if (!DesignMode)
            {
                tabProjectFields.Dock = DockStyle.Fill;                
            }
        }

        #region Private Methods

        /// <summary>
        /// Asynchronously load the fields into their corresponding list boxes.
        /// When this is called from the main thread, it must not block the main thread
        /// until the field data is loaded.
        /// </summary>
        private void LoadProjectFieldData()
        {
            // Created unstarted and started at the end, so EnterPage returns at once while the
            // worker thread loads and the UI thread fills the boxes.
            Task loadDataTask = new Task(
                () =>
                {
                    try
                    {
                        // Runs on the worker thread and only reads Configuration and writes
                        // CurrentFieldNames, so it touches no control.
                        LoadConfiguration();

                        // Prepare to start loading the list box
                        Invoke(new MethodInvoker
                        {
                            Method = new Action(() =>
                                {
                                    lbxSourceFields.Items.Clear();
                                    lbxSourceFields.IsDataLoadingAsync = true;
                                    lbxSourceFields.Cursor = Cursors.WaitCursor;
                                    lbxSelectedFields.Items.Clear();

                                    OnCompleteChanged();
                            })
                        });

                        JiraIssueFieldDefinitions fields = null;
                        try
                        {
                            // Blocking on Result is acceptable here because this is the worker
                            // thread; a failed fetch throws, the finally block still runs, and
                            // then the outer catch reports the error.
                            fields = JiraCustomFieldService.GetCustomFieldsAsync().Result;
                        }
                        finally
                        {
                            // Runs whether or not the fetch succeeded, so the loading flag and
                            // wait cursor are always reset; if fields is null, ReorderDefault only
                            // empties the selected box.
                            BeginInvoke(new MethodInvoker
                            {
                                Method = new Action(() =>
                                {
                                    if (fields != null)
                                    {
                                        // Case-insensitive sort by FieldName, so for example
                                        // "assignee" comes before "Key" in the source box.
                                        fields.Sort(delegate (JiraIssueFieldDefinition x,
                                            JiraIssueFieldDefinition y) { return String.Compare(x.FieldName, y.FieldName, true); });

                                        if (_hideReqPath)
                                        {
                                            // Filters into a new list, so the list returned by the
                                            // service keeps its "Requirement Path" entries.
                                            JiraIssueFieldDefinitions tmp = new JiraIssueFieldDefinitions();
                                            tmp.Clear();
                                            tmp.AddRange(fields);
                                            tmp.RemoveAll(x => x.FieldName == "Requirement Path");

                                            fields = tmp;
                                        
                                        }

                                        foreach (JiraIssueFieldDefinition f in fields)
                                        {
                                            // Puts each field into one of the two boxes. The
                                            // selected box is rebuilt in order right after this,
                                            // so only the source box contents from this loop
                                            // remain.
                                            AddRequiredFields(f);                                            
                                        }
                                    }

                                    ReorderDefault(fields);

                                    // The array is sized to the number of items in the selected
                                    // box; the projection to names affects only the count.
                                    object[] tmpIDefs = new object[(from JiraIssueFieldDefinition m in lbxSelectedFields.Items
                                                          select m.FieldName).ToList().Count];

                                    lbxSelectedFields.Items.CopyTo(tmpIDefs, 0);
                                    // Gives the source box the current selected fields as its
                                    // disallowed-drop list; lbxSourceFields_OnDisallowDropTrigger
                                    // shows the warning for it.
                                    lbxSourceFields.DisallowDropItems = tmpIDefs;
                                    lbxSourceFields.IsDataLoadingAsync = false;
                                    lbxSourceFields.Cursor = Cursors.Default;

                                    OnCompleteChanged();
                                })
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        BeginInvoke(new MethodInvoker
                        {
                            Method = new Action(() =>
                            {
                                ExceptionMessenger.Report(MessageService, ResourceManagerService, ex);
                            })
                        });
                    }
                });

            loadDataTask.Start();
        }

        private void LoadConfiguration()
        {
            // An empty or missing setting resets CurrentFieldNames, so a page reused with a new
            // configuration keeps no stale names.
            if (!string.IsNullOrEmpty(Configuration.SelectedFields))
            {
                string oList = Configuration.SelectedFields;
                if (!string.IsNullOrWhiteSpace(oList))
                {
                    // The JSON is a plain array of names, as written by LeavePage, e.g.
                    // ["Key","Project Key","Issue Type","Summary","Priority"].
                    CurrentFieldNames = (List<String>)JsonConvert.DeserializeObject(oList, typeof(List<String>)) as List<String>;
                }

                // Required names are stripped because ReorderDefault always adds them first;
                // keeping them would list them twice. Only one occurrence of each is removed; in
                // the example above, only "Priority" remains.
                foreach (string fieldName in RequiredFieldNames)
                {
                    if (CurrentFieldNames.Contains(fieldName))
                    {
                        CurrentFieldNames.Remove(fieldName);
                    }
                }                
            }
            else
            {
                CurrentFieldNames = new List<String>();
            }
        }
        /// <summary>
        /// Add the field definition to either the selected or available list box.
        /// </summary>
        /// <param name="oDefinition"></param>
        private void AddRequiredFields(JiraIssueFieldDefinition oDefinition)
        {
            // Required names take precedence, then saved names; every other field goes to the
            // source box.
            if (RequiredFieldNames.Contains(oDefinition.FieldName))
            {
                lbxSelectedFields.Items.Add(oDefinition);
            }
            else if (CurrentFieldNames.Contains(oDefinition.FieldName))
            {                
                lbxSelectedFields.Items.Add(oDefinition);
            }
            else
            {
                lbxSourceFields.Items.Add(oDefinition);
            }
        }

        /// <summary>
        /// Reorder the Selected Field List for the last used configuration.
        /// </summary>
        /// <param name="lstFields">
        /// List containing all JIRA Fields in Proper Order
        /// </param>
        private void ReorderDefault(JiraIssueFieldDefinitions lstFields)
        {
            // Rebuilds the selected box from scratch, so the order is the required fields in
            // RequiredFieldNames order, then CurrentFieldNames in saved order.
            lbxSelectedFields.Items.Clear();
            if (lstFields == null)
            {
                return;
            }
            foreach (string fieldName in RequiredFieldNames)
            {
                // For required names, a field whose FieldPath contains "customfield" is skipped,
                // so a custom field that happens to be named "Summary" is not taken for the system
                // field.
                JiraIssueFieldDefinition tmpDef = lstFields.FirstOrDefault(m => ((m.FieldName == fieldName) && (!m.FieldPath.Contains("customfield"))));
                if (tmpDef != null)
                {
                    lbxSelectedFields.Items.Add(tmpDef);
                }
            }
            foreach (string fieldName in CurrentFieldNames)
            {
                // Takes the first definition with a matching name; saved names with no match in
                // the fetched list are silently dropped.
                JiraIssueFieldDefinition tmpDef = lstFields.FirstOrDefault(m => m.FieldName == fieldName);
                if (tmpDef != null)
                {
                    lbxSelectedFields.Items.Add(tmpDef);
                }
            }
        }


        /// <summary>
        /// Move selected fields to the selected fields list box.
        /// </summary>
        private void AddSelectedFields()
        {
            if (IsDataLoaded && lbxSourceFields.SelectedItems.Count > 0)
            {
                // Copied before removal, because RemoveSelectedItems changes SelectedItems.
                var allFields = new JiraIssueFieldDefinition[lbxSourceFields.SelectedItems.Count];
                lbxSourceFields.SelectedItems.CopyTo(allFields, 0);

                int index = -1;
                lbxSourceFields.RemoveSelectedItems(ref index);

                // Holds the fields without duplicates; cnt starts at 0 because the array is new
                // and all null, and it grows once for each distinct FieldName.
                JiraIssueFieldDefinition[] requiredFields = new JiraIssueFieldDefinition[allFields.Length];
                int cnt = (from x in requiredFields where x != null select x).Count();
                foreach (JiraIssueFieldDefinition f in (from allf in allFields select allf))
                {
                    // Drops a field whose FieldName is already taken. For example, two selected
                    // definitions named "Sprint" add only the first.
                    if (!requiredFields.Any(x => x != null && x.FieldName == f.FieldName))
                    {
                        requiredFields[cnt] = f;
                        cnt++;
                    }
                }

                // Appended after the existing selected fields, in selection order; the null tail
                // of the array is filtered out.
                lbxSelectedFields.Items.AddRange((from x in requiredFields where x != null select x).ToArray());
            }
            // Called even when nothing moved, so the wizard re-reads IsComplete after every
            // attempt.
            OnCompleteChanged();
        }

        /// <summary>
        /// Move selected fields to the available fields list box.
        /// </summary>
        private void RemoveSelectedFields()
        {
            if (IsDataLoaded && lbxSelectedFields.SelectedItems.Count > 0)
            {
                foreach (JiraIssueFieldDefinition m in lbxSelectedFields.SelectedItems)
                {
                    // A single required field in the selection cancels the whole move. The early
                    // return also skips OnCompleteChanged, which is harmless because nothing
                    // changed.
                    if (RequiredFieldNames.Contains(m.FieldName))
                    {
                        MessageBox.Show(String.Format("The field \"{0}\" is required and cannot be removed.", m.FieldName), "Required Field", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // The array is sized for the current source items plus the moved items. The items
                // are merged and re-sorted, so the source box stays alphabetical; for example,
                // moving "Due Date" into [Assignee, Priority] gives [Assignee, Due Date,
                // Priority].
                var allFields = new JiraIssueFieldDefinition[lbxSourceFields.Items.Count + lbxSelectedFields.SelectedItems.Count];
                lbxSourceFields.Items.CopyTo(allFields, 0);
                lbxSelectedFields.SelectedItems.CopyTo(allFields, lbxSourceFields.Items.Count);

                int index = -1;
                lbxSelectedFields.RemoveSelectedItems(ref index);

                // The merged array is sorted by FieldName, ignoring case, the same comparison used
                // when loading.
                List<JiraIssueFieldDefinition> sortOffenders = allFields.ToList();
                sortOffenders.Sort(delegate (JiraIssueFieldDefinition x,
                    JiraIssueFieldDefinition y) { return String.Compare(x.FieldName, y.FieldName, true); });

                lbxSourceFields.Items.Clear();
                lbxSourceFields.Items.AddRange(sortOffenders.ToArray());
            }
            OnCompleteChanged();
        }

        /// <summary>
        /// Move selected fields up in the selected fields list box.
        /// </summary>
        private void MoveFieldsUp()
        {
            if (IsDataLoaded && lbxSelectedFields.SelectedItems.Count > 0)
            {
                // BeginUpdate/EndUpdate suppress repainting during the swaps; the finally block
                // keeps the box from staying frozen if a swap throws.
                lbxSelectedFields.BeginUpdate();

                try
                {
                    var selectedFields = new JiraIssueFieldDefinition[lbxSelectedFields.SelectedItems.Count];
                    lbxSelectedFields.SelectedItems.CopyTo(selectedFields, 0);
                    // The selection is cleared and then rebuilt, because each moved item is
                    // re-selected at its new index.
                    lbxSelectedFields.ClearSelected();
                    int top = 0; // fields already at the top stay there, and so do those right below them

                    // Items are visited in list order. Those stuck at the top raise top, so a
                    // block at the top does not move. Example: with [A,B,C,D] and A, B, D
                    // selected, A and B stay (top becomes 2), and D swaps with C, giving
                    // [A,B,D,C].
                    foreach (JiraIssueFieldDefinition selectedField in selectedFields)
                    {
                        int index = lbxSelectedFields.Items.IndexOf(selectedField);
                        if (index > top)
                        {
                            lbxSelectedFields.Items[index] = lbxSelectedFields.Items[index - 1];
                            lbxSelectedFields.Items[index - 1] = selectedField;
                            lbxSelectedFields.SetSelected(index - 1, true);
                        }
                        else
                        {
                            top = index + 1;
                            lbxSelectedFields.SetSelected(index, true);
                        }
                    }
                }
                finally
                {
                    lbxSelectedFields.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Move selected fields down in the selected fields list box.
        /// </summary>
        private void MoveFieldsDown()
        {
            if (IsDataLoaded && lbxSelectedFields.SelectedItems.Count > 0)
            {
                lbxSelectedFields.BeginUpdate();

                try
                {
                    var selectedFields = new JiraIssueFieldDefinition[lbxSelectedFields.SelectedItems.Count];
                    lbxSelectedFields.SelectedItems.CopyTo(selectedFields, 0);
                    lbxSelectedFields.ClearSelected();

                    // Walks from the bottom up, so a moved item never lands on an item still
                    // waiting to move. Example: with [A,B,C,D] and B selected, B swaps with C,
                    // giving [A,C,B,D]; an item already last is left unselected.
                    foreach (JiraIssueFieldDefinition selectedField in selectedFields.Reverse())
                    {
                        int index = lbxSelectedFields.Items.IndexOf(selectedField);
                        if (index < lbxSelectedFields.Items.Count - 1)
                        {
                            lbxSelectedFields.Items[index] = lbxSelectedFields.Items[index + 1];
                            lbxSelectedFields.Items[index + 1] = selectedField;
                            lbxSelectedFields.SetSelected(index + 1, true);
                        }
                    }
                }
                finally
                {
                    lbxSelectedFields.EndUpdate();
                }
            }
        }

        #endregion

        #endregion

        #region Wizard methods

        /// <summary>
        /// Method to be run when the page has been reached
        /// </summary>
        protected internal override void EnterPage()
        {
            //Reload the config, because the last page could have modified it.
            Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;

            // hideReqPathUpdated records whether _hideReqPath flips on this entry, which forces
            // the fields to reload even when this is not the first entry.
            bool hideReqPathUpdated;
            // Hides the field when the JQL contains '/' and R4JVersion is below 4.2; for example,
            // 4.1 compared to 4.2 is negative.
            if (Configuration.SelectedJql.Contains('/') && Configuration.R4JVersion.CompareTo(new Version(4,2)) < 0)
            {
                hideReqPathUpdated = _hideReqPath == false;
                _hideReqPath = true;
                OptionalInfo = "\"Requirement Path\" excluded due to path delimiters in JQL. Please update R4J on your Jira server to version 4.2 (or later).";
            }
            else
            {
                hideReqPathUpdated = _hideReqPath == true;
                _hideReqPath = false;
                OptionalInfo = null;
            }

            // Update the This Page list if this is the first time this method
            // is called or the config has changed.
            if (IsFirstPageEntry | hideReqPathUpdated)
            {
                LoadProjectFieldData();
            }

            // Called after the reload has been started, so the base class runs while loading may
            // still be in progress.
            base.EnterPage();
        }

        /// <summary>
        /// Method to be run when leaving the page.
        /// </summary>
        protected internal override void LeavePage()
        {
            // Base handling runs first; the saved selection below is taken from the list box as it
            // stands now.
            base.LeavePage();

            var selectedFields = new List<string>();
            
            // Reloads the stored configuration, so only SelectedFields changes relative to what
            // other pages saved.
            Configuration = ConfigurationService.LoadLastUsedConfigurationAsync().Result;

            foreach (JiraIssueFieldDefinition oField in lbxSelectedFields.Items)
            {
                selectedFields.Add(oField.FieldName);
            }
            var tmpIDefs = (from JiraIssueFieldDefinition m in lbxSelectedFields.Items select m.FieldName).ToList();

            // Both lists hold the same names in display order; the JSON copy is what
            // LoadConfiguration reads on the next load.
            Configuration.SelectedFields = JsonConvert.SerializeObject(tmpIDefs);
            ConfigurationService.SaveConfig(Configuration, true);
            ConfigurationService.MapToCurrentConfigInstance(Configuration);

            // The key is built from PageName; for example, a page named "Fields" publishes under
            // "Fields.SelectedFields" for later wizard pages.
            Manager.Globals[String.Format("{0}.SelectedFields", PageName)] = selectedFields;
        }

        #endregion

        #region Control events

        #region lbxSourceFields events
        private void lbxSourceFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enable/disable add button
            btnAddFields.Enabled = lbxSourceFields.SelectedIndex >= 0;
        }

        private void lbxSourceFields_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on an empty area leaves SelectedIndex at -1, so nothing is added.
            if (lbxSourceFields.SelectedIndex >= 0)
            {
                // Add the selected fields
                AddSelectedFields();
            }
        }

        private void lbxSourceFields_OnDisallowDropTrigger()
        {
            // Raised by the source box for drops matching its DisallowDropItems, which
            // LoadProjectFieldData fills with the selected fields.
            MessageBox.Show("One or more selected fields are required and cannot be removed.", "Required Field", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        #region lbxSelectedFields events
        private void lbxSelectedFields_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Enable/disable remove button
            btnRemoveFields.Enabled = lbxSelectedFields.SelectedIndex >= 0;
        }

        private void lbxSelectedFields_DoubleClick(object sender, EventArgs e)
        {
            if (lbxSelectedFields.SelectedIndex >= 0)
            {
                // Remove the selected fields
                RemoveSelectedFields();
            }
        }
        #endregion

        #region Command buttons
        private void btnAddFields_Click(object sender, EventArgs e)
        {
            AddSelectedFields();
        }

        private void btnRemoveFields_Click(object sender, EventArgs e)
        {
            RemoveSelectedFields();
        }

        private void btnMoveFieldsUp_Click(object sender, EventArgs e)
        {
            MoveFieldsUp();
        }

        private void btnMoveFieldsDown_Click(object sender, EventArgs e)
        {
            MoveFieldsDown();
        }

        private void lbxSourceFields_KeyDown(object sender, KeyEventArgs e)
        {
            // Space key - add the selected fields
            if (e.KeyValue == 32)
            {
                // Checking the button state keeps the keyboard path under the same rule as the
                // click path.
                if (btnAddFields.Enabled)
                {
                    AddSelectedFields();
                }
            }
        }

        private void lbxSelectedFields_KeyDown(object sender, KeyEventArgs e)
        {
            // Space key - Remove the selected fields
            if (e.KeyValue == 32)
            {
                // As with the add key, Space does nothing unless the remove button is enabled.
                if (btnRemoveFields.Enabled)
                {
                    RemoveSelectedFields();
                }
            }
        }
        #endregion

        #region Hide and show list functions
        /// <summary>
        /// Brings the two static placeholder boxes to the front, covering the real lists;
        /// itemShowList sends them back.
        /// </summary>
        public static void itemHideList()
        {
            lbxClearSourceFields.BringToFront();
            lbxClearSelectedFields.BringToFront();                       
        }

        public static void itemShowList()
        {
            lbxClearSourceFields.SendToBack();
            lbxClearSelectedFields.SendToBack();
        }
        #endregion

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container only on explicit disposal; base.Dispose is
            // always called.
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
            this.tabProjectFields = new System.Windows.Forms.TableLayoutPanel();
            this.btnMoveFieldDown = new System.Windows.Forms.Button();
            this.btnMoveFieldUp = new System.Windows.Forms.Button();
            this.btnRemoveFields = new System.Windows.Forms.Button();
            this.btnAddFields = new System.Windows.Forms.Button();
            this.lblSourceFields = new System.Windows.Forms.Label();
            this.lblSelectedFields = new System.Windows.Forms.Label();
            this.lbxSelectedFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            this.lbxSourceFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            lbxClearSourceFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
            lbxClearSelectedFields = new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox();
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
            this.tabProjectFields.Controls.Add(this.btnMoveFieldDown, 2, 2);
            this.tabProjectFields.Controls.Add(this.btnMoveFieldUp, 2, 1);
            this.tabProjectFields.Controls.Add(this.btnRemoveFields, 1, 2);
            this.tabProjectFields.Controls.Add(this.btnAddFields, 1, 1);
            this.tabProjectFields.Controls.Add(this.lblSourceFields, 0, 0);
            this.tabProjectFields.Controls.Add(this.lblSelectedFields, 2, 0);
            this.tabProjectFields.Controls.Add(this.lbxSelectedFields, 2, 1);
            this.tabProjectFields.Controls.Add(this.lbxSourceFields, 0, 1);
            this.tabProjectFields.Location = new System.Drawing.Point(2, 2);
            this.tabProjectFields.Margin = new System.Windows.Forms.Padding(2);
            this.tabProjectFields.Name = "tabProjectFields";
            this.tabProjectFields.RowCount = 3;
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabProjectFields.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tabProjectFields.Size = new System.Drawing.Size(418, 198);
            this.tabProjectFields.TabIndex = 6;
            // 
            // btnMoveFieldDown
            // 
            this.btnMoveFieldDown.BackgroundImage = global::VstoJira.Plugin.Excel.Properties.Resources.Arrow_Down_48;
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
            this.btnMoveFieldUp.BackgroundImage = global::VstoJira.Plugin.Excel.Properties.Resources.Arrow_Up_48;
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
            this.btnRemoveFields.BackgroundImage = global::VstoJira.Plugin.Excel.Properties.Resources.Arrow_Left_48;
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
            this.btnAddFields.BackgroundImage = global::VstoJira.Plugin.Excel.Properties.Resources.Arrow_Right_48;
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
            this.lbxSelectedFields.Margin = new System.Windows.Forms.Padding(2);
            this.lbxSelectedFields.Name = "lbxSelectedFields";
            this.tabProjectFields.SetRowSpan(this.lbxSelectedFields, 2);
            this.lbxSelectedFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxSelectedFields.Size = new System.Drawing.Size(184, 187);
            this.lbxSelectedFields.TabIndex = 2;
            this.lbxSelectedFields.SelectedIndexChanged += new System.EventHandler(this.lbxSelectedFields_SelectedIndexChanged);
            this.lbxSelectedFields.DoubleClick += new System.EventHandler(this.lbxSelectedFields_DoubleClick);
            this.lbxSelectedFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxSelectedFields_KeyDown);
            // 
            // lbxSourceFields
            // 
            this.lbxSourceFields.AllowDrop = true;
            this.lbxSourceFields.DisallowDropItems = null;
            this.lbxSourceFields.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxSourceFields.FormattingEnabled = true;
            this.lbxSourceFields.IsDataLoadingAsync = false;
            this.lbxSourceFields.Location = new System.Drawing.Point(2, 15);
            this.lbxSourceFields.Margin = new System.Windows.Forms.Padding(2);
            this.lbxSourceFields.Name = "lbxSourceFields";
            this.tabProjectFields.SetRowSpan(this.lbxSourceFields, 2);
            this.lbxSourceFields.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxSourceFields.Size = new System.Drawing.Size(184, 187);
            this.lbxSourceFields.TabIndex = 0;
            this.lbxSourceFields.OnDisallowDropTrigger += new VstoJira.Plugin.Excel.Controls.Listbox.DragDropListBox.DisallowDropTrigger(this.lbxSourceFields_OnDisallowDropTrigger);
            this.lbxSourceFields.SelectedIndexChanged += new System.EventHandler(this.lbxSourceFields_SelectedIndexChanged);
            this.lbxSourceFields.DoubleClick += new System.EventHandler(this.lbxSourceFields_DoubleClick);
            this.lbxSourceFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbxSourceFields_KeyDown);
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
            lbxClearSourceFields.Size = new System.Drawing.Size(276, 290);
            lbxClearSourceFields.TabIndex = 11;
            // 
            // lbxClearSelectedFields
            // 
            lbxClearSelectedFields.AllowDrop = true;
            lbxClearSelectedFields.DisallowDropItems = null;
            lbxClearSelectedFields.FormattingEnabled = true;
            lbxClearSelectedFields.IsDataLoadingAsync = false;
            lbxClearSelectedFields.Location = new System.Drawing.Point(302, 19);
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

        }
        #endregion

        /// <summary>
        /// Checked in Dispose and released there when it is not null.
        /// </summary>
        private IContainer components;
        private TableLayoutPanel tabProjectFields;
        private DragDropListBox lbxSourceFields;
        private DragDropListBox lbxSelectedFields;
        private Label lblSourceFields;
        private Label lblSelectedFields;
        private Button btnMoveFieldDown;
        private Button btnMoveFieldUp;
        private Button btnRemoveFields;
        private Button btnAddFields;
        /// <summary>
        /// Static, so they are shared by all pages; each InitializeComponent call replaces them,
        /// and itemHideList and itemShowList act on the most recently created pair.
        /// </summary>
        private static DragDropListBox lbxClearSourceFields;
        private static DragDropListBox lbxClearSelectedFields;
    }
}
