using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    /// <summary>The owner window for the add-in's dialogs: the window that is active.</summary>
    public class WindowHelper : IWindowHelper
    {
        public IWin32Window Window
        {
            get { return Form.ActiveForm; }
        }
    }
}
