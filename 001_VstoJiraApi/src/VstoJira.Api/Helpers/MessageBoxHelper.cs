/*
 * Shows Windows Forms message boxes and turns a row and column number into an Excel cell address.
 */
using System.Windows.Forms;
using VstoJira.Api.Interface;

namespace VstoJira.Api.Helpers
{
    public class MessageBoxHelper : IMessageBoxHelper
    {
        public DialogResult Show(string msg, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBox.Show(msg, caption, buttons, icon);
        }

        /// <summary>The Excel address of a cell, e.g. (1, 28) gives "AB1".</summary>
        public string GetCellAddress(int row, int col)
        {
            var column = string.Empty;
            // Base 26 without a zero: for col 28, (27 % 26) gives "B" and col becomes 1, then "A";
            // col 0 or less gives the row number alone.
            for (; col > 0; col = (col - 1) / 26)
            {
                column = (char)('A' + (col - 1) % 26) + column;
            }
            return column + row;
        }
    }
}
