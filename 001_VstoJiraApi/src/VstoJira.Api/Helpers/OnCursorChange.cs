/*
 * Declares a parameterless cursor-change callback and a language-switch callback.
 */
namespace VstoJira.Api.Helpers
{
   public delegate void OnCursorChange();

   public delegate void SwitchLanguangeEvent(SwitchlanguageEventArgs eventArgs);
}
