using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VstoJira.Plugin.Excel.Controls.Listbox;

namespace VstoJira.Plugin.Excel.Controls.ListViewGroupCollapse
{
    /// <summary>
    /// A list view whose groups can be collapsed (on Windows), whose selected items can be dragged to a
    /// <see cref="DragDropListBox"/>, and which refuses the items in <see cref="DisallowDropItems"/>.
    /// </summary>
    public class ListViewExtended : ListView, IDragDropSource
    {
        private const int LVM_SETGROUPINFO = 0x1000 + 147;
        private const int LVGF_STATE = 0x4;

        /// <summary>
        /// The field order must match the native structure; cbSize tells the system which layout is
        /// passed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LVGROUP
        {
            public int cbSize, mask;
            public IntPtr pszHeader;
            public int cchHeader;
            public IntPtr pszFooter;
            public int cchFooter, iGroupId, stateMask, state, uAlign;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref LVGROUP lParam);

        public delegate void DisallowDropTrigger();

        public event DisallowDropTrigger OnDisallowDropTrigger;

        public event EventHandler<DroppedEventArgs> Dropped;

        /// <summary>The items are being loaded in the background.</summary>
        public bool IsDataLoadingAsync { get; set; }

        /// <summary>Items that may not be dropped here (compared by their text).</summary>
        public object[] DisallowDropItems { get; set; }

        /// <summary>The state last given to the groups.</summary>
        public ListViewGroupState GroupState { get; private set; }

        public string DragDropGroup { get; set; } = string.Empty;
        public bool IsDragDropCopySource => false;
        public bool IsDragDropMoveSource => true;

        /// <summary>Gives every group the state; the system shows it where it can (Windows).</summary>
        public void SetGroupState(ListViewGroupState state)
        {
            GroupState = state;
            // Without a handle the state is only recorded; OnHandleCreated applies it.
            if (!IsHandleCreated)
            {
                return;
            }
            for (int i = 0; i < Groups.Count; i++)
            {
                // the id Windows Forms gave the group (an internal property; the position where there is none)
                int groupId = (int?)typeof(ListViewGroup).GetProperty("ID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(Groups[i]) ?? i;
                // The mask covers every state, so each state not in the value is cleared; passing
                // Collapsible alone expands a collapsed group.
                var allStates = ListViewGroupState.Collapsed | ListViewGroupState.Hidden | ListViewGroupState.NoHeader | ListViewGroupState.Collapsible;
                var group = new LVGROUP { cbSize = Marshal.SizeOf(typeof(LVGROUP)), mask = LVGF_STATE, iGroupId = groupId, stateMask = (int)allStates, state = (int)state };
                try
                {
                    SendMessage(Handle, LVM_SETGROUPINFO, groupId, ref group);
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
                {
                    return;
                }
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A new handle has no group states, so the recorded state is given again.
            SetGroupState(GroupState);
        }

        public object[] GetSelectedItems()
        {
            return SelectedItems.Cast<ListViewItem>().Select(i => (object)i.Text).ToArray();
        }

        /// <summary>Removes the selected items; an index below them moves up with them.</summary>
        public void RemoveSelectedItems(ref int rowIndexToAjust)
        {
            // Removing from the highest index down keeps the indices still to be removed valid;
            // with rows 2 and 5 selected and an index of 6, the index ends at 4.
            foreach (ListViewItem item in SelectedItems.Cast<ListViewItem>().OrderByDescending(i => i.Index).ToList())
            {
                if (item.Index < rowIndexToAjust)
                {
                    rowIndexToAjust--;
                }
                Items.Remove(item);
            }
        }

        public void OnDropped(DroppedEventArgs e)
        {
            Dropped?.Invoke(this, e);
        }

        /// <summary>The page turns owner drawing on; the items, sub-items and headers keep the system's drawing.</summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            // The data is keyed by the interface name, so a target of either list type can find
            // the source.
            DoDragDrop(new DataObject(typeof(IDragDropSource).FullName, this), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var source = e.Data.GetData(typeof(IDragDropSource).FullName) as IDragDropSource;
            // Only another source of the same drag and drop group may drop here, and always as a
            // move.
            e.Effect = source != null && source != this && source.DragDropGroup == DragDropGroup ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>Takes items dragged from another list, unless one of them may not be dropped here.</summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var source = e.Data.GetData(typeof(IDragDropSource).FullName) as IDragDropSource;
            if (source == null || source == this)
            {
                return;
            }
            var items = source.GetSelectedItems();
            // The comparison uses the text, since these items are strings while another source may
            // give other objects.
            if (DisallowDropItems != null && items.Any(i => DisallowDropItems.Any(d => d?.ToString() == i?.ToString())))
            {
                OnDisallowDropTrigger?.Invoke();
                return;
            }
            // An index of -1 is below every row, so the source never changes it.
            int index = -1;
            source.RemoveSelectedItems(ref index);
            foreach (var item in items)
            {
                // Dropped items are always added at the end as new items made from their text.
                Items.Add(new ListViewItem(item.ToString()));
            }
            var args = new DroppedEventArgs { Operation = DropOperation.MoveToHere, Source = source, Target = this, DroppedItems = items };
            // The target is told first, then the source.
            OnDropped(args);
            source.OnDropped(new DroppedEventArgs { Operation = DropOperation.MoveFromHere, Source = source, Target = this, DroppedItems = items });
        }
    }
}
