/*
 * Pairs a menu name with a Windows Forms control; ToString returns the name for list display.
 */
using System.Windows.Forms;

namespace VstoJira.Api.Screens {
    public class ControlGroupNavigation
    {
        public string MenuName { get; set; }
        public Control Control { get; set; }

        public override string ToString()
        {
            return MenuName;
        }
    }
}
