/*
 * Pairs the Wait and EndWait cursor events with the TriggerWait and TriggerEndWait methods.
 */
using VstoJira.Api.Helpers;

namespace VstoJira.Api.Interface
{
   public interface ICursorHelper
   {
      event OnCursorChange Wait;
      event OnCursorChange EndWait;

      void TriggerWait();
      
      void TriggerEndWait();
   }
}
