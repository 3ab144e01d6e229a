/*
 * Declares a parameterless, void callback type that takes no data and returns nothing.
 */
namespace VstoJira.Plugin.Excel.Controls.Base
{
    public delegate void OnCompleteChanged();
}
