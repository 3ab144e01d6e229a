/*
 * Lists the kinds of drop operation and the contract a control implements to join drag-and-drop:
 * its group, whether it allows copy or move, its selected items, their removal and drop
 * notification.
 */
using System.Windows.Forms;

namespace VstoJira.Plugin.Excel.Controls.Listbox
{
    public enum DropOperation
    {
        Reorder,
        MoveToHere,
        CopyToHere,
        MoveFromHere,
        CopyFromHere
    }
    public interface IDragDropSource
    {
        string DragDropGroup { get; }
        bool   IsDragDropCopySource { get; }
        bool   IsDragDropMoveSource { get; }
        object[] GetSelectedItems();
        void RemoveSelectedItems(ref int rowIndexToAjust);
        void OnDropped(DroppedEventArgs e);
    }
}
