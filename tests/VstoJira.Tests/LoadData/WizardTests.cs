/*
 * Drives the load-data wizard form and its list controls directly, with services from an
 * AddInContainer, reaching private fields and methods by reflection. The constructor runs the
 * plugin check on the container's Configuration before it shows the wizard. The tests then work
 * the pages in order (project choice, field selection, sorting) and read Result after Finish.
 * DialogCloser closes the message boxes the pages raise and records their texts, so the tests can
 * assert what was shown; Dispose closes the wizard before the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VstoJira.Api;
using VstoJira.Api.Interface;
using VstoJira.Api.JiraModels;
using VstoJira.Plugin.Excel.Controls.Base;
using VstoJira.Plugin.Excel.Controls.ListViewGroupCollapse;
using VstoJira.Plugin.Excel.Controls.Listbox;
using VstoJira.Plugin.Excel.Forms;
using VstoJira.Plugin.Models;
using Xunit;

namespace VstoJira.Tests.LoadData
{
    [Collection("AddIn")]
    public class WizardTests : IDisposable
    {
        private readonly AddInContainer _addIn = new AddInContainer();
        private readonly LoadDataWizardForm _wizard;

        public WizardTests()
        {
            Dictionary<string, object> serverInfo;
            var session = _addIn.Get<Configuration>();
            // The plugin check runs on the session before the wizard opens; the server info it
            // puts out is not used afterwards.
            _addIn.Get<IPluginCheckerService>().ValidatePlugins(session, true, "Server", true, out serverInfo);
            _wizard = _addIn.Get<LoadDataWizardForm>();
            _wizard.Show();
        }

        public void Dispose()
        {
            _wizard.Dispose();
            _addIn.Dispose();
        }

        /// <summary>
        /// Static is in the flags so static fields are found too; GetField searches the runtime
        /// type, where the controls are declared.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(owner);

        private static void Call(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);

        private WizardPage Page => _wizard.CurrentPage;

        [Fact]
        public void WizardGivesTheChosenProjectFieldsAndSorting()
        {
            var projects = Field<AutoSearchListBox>(Page, "lbxProjects");
            AddInContainer.PumpUntil(() => !projects.IsDataLoadingAsync && projects.Items.Count == 2);
            projects.SelectedItem = projects.Items.Cast<JiraProjectSummary>().Single(p => p.key == "TP");
            // Choosing a project completes the first page.
            Assert.True(Page.IsComplete);

            _wizard.NextPage();
            var fieldsPage = Page;
            var source = Field<ListViewExtended>(fieldsPage, "lvwSourceFields");
            var selected = Field<DragDropListBox>(fieldsPage, "lbxSelectedFields");
            // The source fields load asynchronously; the selected list already holds the four
            // required fields.
            AddInContainer.PumpUntil(() => !source.IsDataLoadingAsync && source.Items.Count > 0);
            Assert.Equal(new[] { "Key", "Project Key", "Issue Type", "Summary" }, selected.Items.Cast<JiraIssueFieldDefinition>().Select(d => d.FieldName));
            using (var bitmap = new System.Drawing.Bitmap(10, 10))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                // Draws the first source item into a small bitmap, and the list view has to leave
                // the drawing to the default.
                var draw = new DrawListViewItemEventArgs(graphics, source.Items[0], source.Items[0].Bounds, 0, 0);
                Call(source, "OnDrawItem", draw);
                Assert.True(draw.DrawDefault);
            }
            foreach (ListViewItem item in source.Items.Cast<ListViewItem>().Where(i => i.Text == "Priority" || i.Text == "Severity"))
            {
                item.Selected = true;
            }
            // Priority and Severity are appended at indices 4 and 5, Priority first.
            Call(fieldsPage, "AddSelectedFields");
            selected.ClearSelected();
            selected.SetSelected(5, true);
            // Moves the item at index 5 above the one at index 4, so Severity comes before
            // Priority.
            Call(fieldsPage, "MoveFieldsUp");

            using (var dialogs = new DialogCloser())
            {
                selected.ClearSelected();
                selected.SetSelected(1, true);
                // Project Key is required, so trying to remove it raises a dialog and the list
                // keeps the field, as the final order shows.
                Call(fieldsPage, "RemoveSelectedFields");
                AddInContainer.PumpUntil(() => dialogs.Closed.Count == 1);
            }
            selected.ClearSelected();
            selected.SetSelected(0, true);
            selected.SetSelected(1, true);
            Call(fieldsPage, "MoveFieldsUp"); // the first ones stay, in their order
            selected.ClearSelected();
            selected.SetSelected(4, true);
            selected.SetSelected(5, true);
            // Moving the last two items down leaves them, and their selection, where they are.
            Call(fieldsPage, "MoveFieldsDown");
            Assert.Equal(new[] { 4, 5 }, selected.SelectedIndices.Cast<int>());
            Assert.Equal(new[] { "Key", "Project Key", "Issue Type", "Summary", "Severity", "Priority" }, selected.Items.Cast<JiraIssueFieldDefinition>().Select(d => d.FieldName));

            _wizard.NextPage();
            // Descending key sort is chosen on the sorting page; after Finish, the Configuration
            // holds it as a SortingType name.
            Field<RadioButton>(Page, "rdbJiraKeyDescending").Checked = true;
            _wizard.Finish();

            var result = _wizard.Result;
            Assert.Equal(LoadDataConfigurationType.Project, result.ConfigurationType);
            // Choosing a project becomes a JQL on its key, ordered by key.
            Assert.Equal("project = \"TP\" ORDER BY key", result.Jql);
            Assert.Equal(new[] { "Key", "Project Key", "Issue Type", "Summary", "Severity", "Priority" }, result.IncludedFields);
            Assert.Equal("JiraKeyDescending", Enum.Parse(typeof(VstoJira.Api.Models.SortingType), _addIn.Get<Configuration>().SortingType).ToString());
        }

        [Fact]
        public void DroppedFieldsLandWhereTheyAreLetGoAndCopyOnlyListsKeepTheirs()
        {
            using (var form = new Form())
            {
                var from = new DragDropListBox { SelectionMode = SelectionMode.MultiExtended, IsDragDropCopySource = true };
                var to = new DragDropListBox { Top = 150 };
                from.Items.AddRange(new object[] { "a", "b", "c" });
                to.Items.AddRange(new object[] { "x", "y", "z" });
                form.Controls.AddRange(new Control[] { from, to });
                form.Show();
                from.SetSelected(0, true);
                from.SetSelected(1, true);
                // The drop point is on the target's last client row, below its three items, so the
                // dropped items are appended rather than inserted.
                var belowTheItems = to.PointToScreen(new System.Drawing.Point(5, to.ClientSize.Height - 1));
                // The data object carries the source list under the IDragDropSource type name,
                // with both Move and Copy allowed.
                var drag = new DragEventArgs(new DataObject(typeof(IDragDropSource).FullName, from), 0, belowTheItems.X, belowTheItems.Y,
                    DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.Move);
                Call(to, "OnDragDrop", drag);
                // The two selected items land after x, y and z, in their original order.
                Assert.Equal(new object[] { "x", "y", "z", "a", "b" }, to.Items.Cast<object>());

                from.IsDragDropMoveSource = false;
                // Once the source is no longer a move source, drag-over offers Copy only.
                Call(to, "OnDragOver", drag);
                Assert.Equal(DragDropEffects.Copy, drag.Effect);
            }
        }

        [Fact]
        public void JqlTabAcceptsOnlyAValidJql()
        {
            var projects = Field<AutoSearchListBox>(Page, "lbxProjects");
            Field<TextBox>(Page, "tbxProjectFilter").Text = "test";
            // The filter is applied before the project list has loaded, yet the list still ends up
            // with only the one matching project.
            Field<Button>(Page, "btnFilter").PerformClick(); // before the projects have loaded
            AddInContainer.PumpUntil(() => !projects.IsDataLoadingAsync && projects.Items.Count == 1);

            // Tab index 2 is the one that holds the JQL text box.
            Field<TabControl>(Page, "tabSelectProject").SelectedIndex = 2;
            var jql = Field<TextBox>(Page, "tbxJql");
            using (var dialogs = new DialogCloser())
            {
                jql.Text = "project = = TP";
                Call(Page, "ValidateJQL", true);
                // A malformed query leaves the page incomplete; the valid one afterwards completes
                // it.
                Assert.False(Page.IsComplete);

                jql.Text = "project = TP AND issuetype = Bug";
                Call(Page, "ValidateJQL", true);
                Assert.True(Page.IsComplete);
                Assert.Equal(new[] { "JQL Validation Result: OK", "JQL Validation Result: OK" }, dialogs.Closed);
            }
            _wizard.Finish();
            // With the JQL tab active, Finish yields a Jql configuration carrying the query as
            // typed.
            Assert.Equal(LoadDataConfigurationType.Jql, _wizard.Result.ConfigurationType);
            Assert.Equal("project = TP AND issuetype = Bug", _wizard.Result.Jql);
        }
    }
}
