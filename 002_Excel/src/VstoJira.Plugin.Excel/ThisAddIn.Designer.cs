using Microsoft.Office.Tools.Ribbon;

namespace VstoJira.Plugin.Excel
{
    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        /// <summary>The Excel the add-in runs in; the host hands it over before the start.</summary>
        public Microsoft.Office.Interop.Excel.Application Application;

        private Ribbon _ribbon;

        protected override void InternalStartup()
        {
            Globals.ThisAddIn = this;
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        protected override RibbonBase[] CreateRibbonObjects()
        {
            _ribbon = new Ribbon();
            return new RibbonBase[] { _ribbon };
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        /// <summary>The running add-in.</summary>
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
