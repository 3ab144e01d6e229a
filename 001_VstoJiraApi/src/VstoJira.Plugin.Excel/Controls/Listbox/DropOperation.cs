namespace VstoJira.Plugin.Excel.Controls.Listbox
{
    /// <summary>
    ///     A drop operation
    /// </summary>
    public enum DropOperation
    {
        /// <summary>
        ///     Reorder inside list
        /// </summary>
        Reorder,

        /// <summary>
        ///     Move to list
        /// </summary>
        MoveToHere,

        /// <summary>
        ///     Copy to list
        /// </summary>
        CopyToHere,

        /// <summary>
        ///     Move out of list
        /// </summary>
        MoveFromHere,

        /// <summary>
        ///     Copy out of list
        /// </summary>
        CopyFromHere
    }
}
