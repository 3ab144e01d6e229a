/*
 * Exposes an IWin32Window, the type Windows Forms accepts as a dialog owner.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Interface
{
    public interface IWindowHelper
    {
        IWin32Window Window { get; }
    }
}
