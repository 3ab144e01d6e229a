/*
 * Defines a delegate shaped like a message box call that returns a DialogResult.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Screens
{
    public delegate DialogResult ShowMessageDelegate(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
}
