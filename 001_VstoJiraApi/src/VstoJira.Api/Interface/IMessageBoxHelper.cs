/*
 * Declares showing a Windows Forms message box and turning a row and column into a cell address.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Interface
{
    public interface IMessageBoxHelper
    {
        DialogResult Show(string msg, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None);

        string GetCellAddress(int row, int col);
    }
}
