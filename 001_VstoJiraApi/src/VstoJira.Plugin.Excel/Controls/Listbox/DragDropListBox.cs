/*
 * A list box that is both a source and a target of item drags among lists sharing the same
 * DragDropGroup text. A press on an item arms a drag box, and leaving that box with the left
 * button down starts a drag that carries this control under the IDragDropSource type name. On the
 * target, DragOver picks Move or Copy and tracks the insertion row, which OnPaint draws as a line.
 * DragDrop takes the source's selected items, removes them unless copying, inserts and selects
 * them at that row, then raises Dropped on the target and afterwards on the source.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace VstoJira.Plugin.Excel.Controls.Listbox
{
    /// <summary>
    /// A list box whose items can be reordered and moved to and from other lists of the same drag and drop group.
    /// It refuses the items in <see cref="DisallowDropItems"/> and raises <see cref="OnDisallowDropTrigger"/> then.
    /// It draws its items itself, and the line where dropped items will be inserted.
    /// </summary>
    public class DragDropListBox : ListBox, IDragDropSource
    {
        public delegate void DisallowDropTrigger();

        public event DisallowDropTrigger OnDisallowDropTrigger;

        public event EventHandler<DroppedEventArgs> Dropped;

        /// <summary>
        /// The DragSize rectangle centred on the last press over an item; Empty means no drag is
        /// armed.
        /// </summary>
        private Rectangle _dragBox = Rectangle.Empty;
        /// <summary>
        /// The row before which dropped items would go, drawn as a line; Items.Count means after
        /// the last row and -1 means no line.
        /// </summary>
        private int _insertIndex = -1;

        public DragDropListBox()
        {
            // Without AllowDrop the control receives none of the drag events handled below.
            AllowDrop = true;
        }

        /// <summary>The items are being loaded in the background.</summary>
        public bool IsDataLoadingAsync { get; set; }

        /// <summary>Items that may not be dropped here.</summary>
        public object[] DisallowDropItems { get; set; }

        public string DragDropGroup { get; set; } = string.Empty;
        /// <summary>
        /// A copy source gives Copy when Ctrl is held, or always when it is not also a move source
        /// (see OnDragOver).
        /// </summary>
        public bool IsDragDropCopySource { get; set; }
        public bool IsDragDropMoveSource { get; set; } = true;
        /// <summary>
        /// When false, OnDragOver answers None, so nothing can be dropped here.
        /// </summary>
        public bool IsDragDropTarget { get; set; } = true;

        public object[] GetSelectedItems()
        {
            return SelectedItems.Cast<object>().ToArray();
        }

        /// <summary>Removes the selected items; an index below them moves up with them.</summary>
        public void RemoveSelectedItems(ref int rowIndexToAjust)
        {
            // Rows are removed from the highest index down so the lower indices stay valid; each
            // removed row above the adjusted index shifts it up one, e.g. rows 1 and 3 with index
            // 4 give 3, then 2.
            foreach (int index in SelectedIndices.Cast<int>().OrderByDescending(i => i).ToList())
            {
                if (index < rowIndexToAjust)
                {
                    rowIndexToAjust--;
                }
                Items.RemoveAt(index);
            }
        }

        public void OnDropped(DroppedEventArgs e)
        {
            Dropped?.Invoke(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // Guards against an index outside the items, such as -1.
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                return;
            }
            e.DrawBackground();
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var size = SystemInformation.DragSize;
            // Only a press on an item arms a drag, and small movements inside the box do not start
            // one.
            _dragBox = IndexFromPoint(e.Location) >= 0 ? new Rectangle(new Point(e.X - size.Width / 2, e.Y - size.Height / 2), size) : Rectangle.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Clearing the box before DoDragDrop starts at most one drag per press.
            if (e.Button == MouseButtons.Left && _dragBox != Rectangle.Empty && !_dragBox.Contains(e.Location) && SelectedItems.Count > 0)
            {
                _dragBox = Rectangle.Empty;
                // SourceOf on the target reads this control back from the data object under the
                // same type name.
                DoDragDrop(new DataObject(typeof(IDragDropSource).FullName, this), DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var source = SourceOf(e);
            // Only a source of the same group over a target that accepts drops gets an effect.
            if (source == null || !IsDragDropTarget || source.DragDropGroup != DragDropGroup)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // KeyState bit 8 is Ctrl. A copy-and-move source gives Copy with Ctrl and Move without
            // it, a copy-only source always gives Copy, and any other source gives Move.
            e.Effect = source.IsDragDropCopySource && ((e.KeyState & 8) != 0 || !source.IsDragDropMoveSource) ? DragDropEffects.Copy : DragDropEffects.Move;
            int index = InsertIndexAt(PointToClient(new Point(e.X, e.Y)));
            // The list is repainted only when the insertion row changes, not on every DragOver.
            if (index != _insertIndex)
            {
                _insertIndex = index;
                Invalidate();
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            _insertIndex = -1;
            Invalidate();
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var source = SourceOf(e);
            // The row is read before the line is cleared, and the line is hidden whether or not
            // the drop goes through.
            int index = InsertIndexAt(PointToClient(new Point(e.X, e.Y)));
            _insertIndex = -1;
            Invalidate();
            if (source == null)
            {
                return;
            }
            var items = source.GetSelectedItems();
            // Only items from another list can be refused, matched with Equals by Contains.
            if (source != this && DisallowDropItems != null && items.Any(i => DisallowDropItems.Contains(i)))
            {
                OnDisallowDropTrigger?.Invoke();
                return;
            }
            // A drop from the same list is always Reorder, whatever the effect.
            var operation = source == this ? DropOperation.Reorder : e.Effect == DragDropEffects.Copy ? DropOperation.CopyToHere : DropOperation.MoveToHere;
            if (operation != DropOperation.CopyToHere)
            {
                // The source adjusts a copy of the row, and only a reorder takes it back, e.g.
                // moving rows 0 and 1 to row 3 leaves row 1 after removal, where the line was.
                int sourceIndex = index; // the source adjusts a row of its own list
                source.RemoveSelectedItems(ref sourceIndex);
                if (source == this) index = sourceIndex;
            }
            // Clamped into 0 to Items.Count so Insert stays in range.
            index = Math.Max(0, Math.Min(index, Items.Count));
            ClearSelected();
            // Inserting in reverse at one index keeps the order: a and b at row 2 go in as b, then
            // a before it.
            foreach (var item in items.Reverse())
            {
                Items.Insert(index, item);
            }
            for (int i = index; i < index + items.Length; i++)
            {
                SetSelected(i, true);
            }
            // The target is told first; the source is then told with the matching From operation.
            OnDropped(new DroppedEventArgs { Operation = operation, Source = source, Target = this, DroppedItems = items });
            if (source != this)
            {
                source.OnDropped(new DroppedEventArgs
                {
                    Operation = operation == DropOperation.CopyToHere ? DropOperation.CopyFromHere : DropOperation.MoveFromHere,
                    Source = source,
                    Target = this,
                    DroppedItems = items
                });
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after the base paint so the line lies over the items.
            DrawInsertionLine();
        }

        /// <summary>
        /// The row under the point, or the next one when the point is below its middle; empty space
        /// gives Items.Count. With ItemHeight 16 and row 2 at top 32, y 45 gives 3 and y 38 gives
        /// 2.
        /// </summary>
        private int InsertIndexAt(Point point)
        {
            int index = IndexFromPoint(point);
            if (index < 0)
            {
                return Items.Count;
            }
            return point.Y > GetItemRectangle(index).Top + ItemHeight / 2 ? index + 1 : index;
        }

        /// <summary>Draws the insertion line inverted over the items (Win32), where the system offers it.</summary>
        private void DrawInsertionLine()
        {
            if (_insertIndex < 0)
            {
                return;
            }
            // The top of the row at the index, the bottom of the last row for the end, or 0 in an
            // empty list.
            int y = _insertIndex < Items.Count ? GetItemRectangle(_insertIndex).Top : Items.Count > 0 ? GetItemRectangle(Items.Count - 1).Bottom : 0;
            try
            {
                IntPtr dc = Win32.GetDC(Handle);
                // The R2_NOT mode inverts the pixels it draws over, so the line shows on any
                // background.
                Win32.SetROP2(dc, Win32.R2_NOT);
                Win32.MoveToEx(dc, 0, y, IntPtr.Zero);
                Win32.LineTo(dc, ClientSize.Width, y);
                Win32.ReleaseDC(Handle, dc);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                using (var graphics = CreateGraphics())
                {
                    graphics.DrawLine(Pens.Black, 0, y, ClientSize.Width, y);
                }
            }
        }

        private static IDragDropSource SourceOf(DragEventArgs e)
        {
            // Null when the drag data holds no IDragDropSource under that name.
            return e.Data.GetData(typeof(IDragDropSource).FullName) as IDragDropSource;
        }
    }
}
