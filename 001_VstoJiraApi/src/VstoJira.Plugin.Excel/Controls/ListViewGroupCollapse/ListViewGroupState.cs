using System;

namespace VstoJira.Plugin.Excel.Controls.ListViewGroupCollapse
{
    /// <summary>The states of a list view group (the Windows LVGS_* values).</summary>
    [Flags]
    public enum ListViewGroupState
    {
        Normal = 0,
        Collapsed = 1,
        Hidden = 2,
        NoHeader = 4,
        Collapsible = 8
    }
}
