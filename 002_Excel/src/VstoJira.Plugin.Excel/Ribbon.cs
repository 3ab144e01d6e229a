using System;
using Microsoft.Office.Tools.Ribbon;
using VstoJira.Api.Language;

namespace VstoJira.Plugin.Excel
{
    /// <summary>The add-in's ribbon tab: load, upload, check, refresh, settings, about and help.</summary>
    public partial class Ribbon : RibbonBase
    {
        private const double MaxColumnWidth = 60;
        private const double MinColumnWidth = 10;

        public Ribbon() : base(new RibbonFactory())
        {
            InitializeComponent();
        }

        private void Ribbon_Load(object sender, RibbonUIEventArgs e)
        {
            foreach (var button in new[] { btnLoadData, btnUploadData, btnCheck, btnRefresh, btnSettings, btnAbout, btnHelp })
            {
                button.Label = Strings.ResourceManager.GetString(button.Name + "_Label");
                button.ScreenTip = Strings.ResourceManager.GetString(button.Name + "_ScreenTip");
                button.SuperTip = Strings.ResourceManager.GetString(button.Name + "_SuperTip");
            }
        }

        /// <summary>
        /// Fits the width of the first columns of the active sheet to their longest line (within bounds);
        /// the rows grow with their wrapped text.
        /// </summary>
        public static void SetColumnWidthAndHeight(int columnCount)
        {
            var sheet = Globals.ThisAddIn.Application.ActiveSheet;
            var used = sheet.UsedRange;
            for (int column = 1; column <= columnCount; column++)
            {
                double width = MinColumnWidth;
                for (int row = 1; row <= used.Rows.Count; row++)
                {
                    foreach (var line in Convert.ToString(used.Cells[row, column].Value ?? string.Empty).Split('\n'))
                    {
                        width = Math.Max(width, line.Length + 2);
                    }
                }
                sheet.Cells[1, column].EntireColumn.ColumnWidth = Math.Min(width, MaxColumnWidth);
            }
        }
    }
}
