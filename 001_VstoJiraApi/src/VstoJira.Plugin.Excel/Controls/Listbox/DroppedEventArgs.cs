using System;

namespace VstoJira.Plugin.Excel.Controls.Listbox
{
    /// <summary>What a drag and drop between lists did.</summary>
    public class DroppedEventArgs : EventArgs
    {
        public DropOperation Operation { get; set; }
        public IDragDropSource Source { get; set; }
        public IDragDropSource Target { get; set; }
        public object[] DroppedItems { get; set; }
    }
}
