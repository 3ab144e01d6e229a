using System;
using System.Windows.Forms;

namespace VstoJira.Plugin.Excel.Controls.Listbox
{
    /// <summary>A list box that selects the first item starting with the letters typed.</summary>
    public class AutoSearchListBox : ListBox
    {
        private string _typed = string.Empty;
        private DateTime _lastKey;

        /// <summary>The items are being loaded in the background.</summary>
        public bool IsDataLoadingAsync { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (char.IsControl(e.KeyChar))
            {
                return;
            }
            _typed = (DateTime.Now - _lastKey).TotalSeconds > 1 ? e.KeyChar.ToString() : _typed + e.KeyChar;
            _lastKey = DateTime.Now;
            int index = FindString(_typed);
            if (index >= 0)
            {
                ClearSelected();
                SelectedIndex = index;
            }
            e.Handled = true;
        }
    }
}
