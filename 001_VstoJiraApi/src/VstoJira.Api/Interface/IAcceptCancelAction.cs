/*
 * Exposes the WinForms buttons that accept or cancel an action.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Interface
{
   public interface IAcceptCancelAction
   {
      Button AcceptButton { get; }
      Button CancelButton { get; }
   }
}
