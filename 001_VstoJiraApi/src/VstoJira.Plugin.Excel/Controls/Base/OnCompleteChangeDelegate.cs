namespace VstoJira.Plugin.Excel.Controls.Base
{
    /// <summary>
    ///     Represents the onCompleteChange delegate that is called whenever the complete status is changed.
    /// </summary>
    public delegate void OnCompleteChanged();
}
