// Stand-in for Excel: the host window. It creates the Application with a workbook, loads the add-in the way
// Excel loads a VSTO add-in (creates its AddInBase, hands it the Application, starts it, shows its ribbons),
// and shows the active sheet as an editable grid. It holds none of the add-in's logic.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ExcelHost
{
    public class HostForm : Form
    {
        private readonly Application _excel = new Application();
        private readonly ToolStrip _ribbon = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(1, 1) };
        private readonly ToolStrip _tabs = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, ShowCellToolTips = true };
        private readonly Timer _timer = new Timer { Interval = 500 };
        private AddInBase _addIn;
        private bool _refreshing;

        [STAThread]
        public static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            string addInPath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VstoJira.dll");
            System.Windows.Forms.Application.Run(new HostForm(addInPath));
        }

        public HostForm(string addInPath)
        {
            Text = "Excel stand-in";
            Size = new Size(1100, 700);
            Controls.Add(_grid);
            Controls.Add(_tabs);
            Controls.Add(_ribbon);
            _excel.AddWorkbook("Book1");
            _grid.CellEndEdit += (s, e) => WriteCell(e.RowIndex, e.ColumnIndex);
            // The toolbar copies each button's Enabled and Label, and the wait cursor, only on
            // this half-second tick, so a change can show up to 500 ms late. VSTO ribbon controls
            // update Office's ribbon as soon as they are set.
            _timer.Tick += (s, e) => SyncRibbon();
            Load += (s, e) => LoadAddIn(addInPath);
            FormClosed += (s, e) => _addIn?.Stop();
            ShowSheet();
        }

        /// <summary>The add-in this window loaded (for a look from tests).</summary>
        public AddInBase AddIn => _addIn;

        public Application ExcelApplication => _excel;

        private void LoadAddIn(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            var type = Assembly.LoadFrom(path).GetTypes().FirstOrDefault(t => typeof(AddInBase).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
            {
                return;
            }
            _addIn = (AddInBase)Activator.CreateInstance(type, true);
            var member = type.GetMember("Application", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault();
            (member as FieldInfo)?.SetValue(_addIn, _excel);
            (member as PropertyInfo)?.SetValue(_addIn, _excel);
            foreach (var ribbon in _addIn.Start())
            {
                foreach (var button in ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>())
                {
                    var item = new ToolStripButton(button.Label) { Tag = button, ToolTipText = button.ScreenTip };
                    item.Click += (s, e) => Press(button);
                    _ribbon.Items.Add(item);
                }
            }
            _timer.Start();
            ShowSheet();
        }

        private void Press(RibbonButton button)
        {
            try
            {
                button.PerformClick();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.ToString(), "Add-in error");
            }
            ShowSheet();
        }

        private void SyncRibbon()
        {
            foreach (ToolStripItem item in _ribbon.Items)
            {
                var button = (RibbonButton)item.Tag;
                item.Enabled = button.Enabled;
                item.Text = button.Label;
            }
            Cursor = _excel.Cursor == XlMousePointer.xlWait ? Cursors.WaitCursor : Cursors.Default;
        }

        /// <summary>Shows the sheet tabs and the active sheet: values, fill colours, hyperlinks and comments (as tool tips).</summary>
        public void ShowSheet()
        {
            _refreshing = true;
            var book = _excel.ActiveWorkbook;
            _tabs.Items.Clear();
            foreach (Worksheet sheet in book.Sheets)
            {
                if (sheet.Visible != XlSheetVisibility.xlSheetVisible) continue;
                var tab = new ToolStripButton(sheet.Name) { Checked = sheet == book.ActiveSheet };
                tab.Click += (s, e) => { sheet.Select(); ShowSheet(); };
                _tabs.Items.Add(tab);
            }
            Worksheet active = book.ActiveSheet;
            Range used = active.UsedRange;
            // Only the used range plus a margin is drawn, with at least 30 rows and 12 columns. A
            // used range A1:E40 gives 1+40+10 = 51 rows and max(1+5+3, 12) = 12 columns, where
            // Excel shows the whole sheet grid.
            int rows = Math.Max(used.Row + used.Rows.Count + 10, 30), columns = Math.Max(used.Column + used.Columns.Count + 3, 12);
            _grid.Rows.Clear();
            _grid.ColumnCount = columns;
            for (int c = 0; c < columns; c++)
            {
                _grid.Columns[c].HeaderText = ColumnName(c + 1);
                _grid.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                _grid.Columns[c].Width = (int)(7 * (double)active.Cells[1, c + 1].ColumnWidth) + 10;
            }
            _grid.RowCount = rows;
            for (int r = 0; r < rows; r++)
            {
                _grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
                for (int c = 0; c < columns; c++)
                {
                    Range range = active.Cells[r + 1, c + 1];
                    var view = _grid.Rows[r].Cells[c];
                    view.Value = Convert.ToString(range.Value);
                    int color = Convert.ToInt32(range.Interior.Color);
                    if (color != (int)XlColorIndex.xlColorIndexNone)
                        view.Style.BackColor = Color.FromArgb(color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
                    view.ToolTipText = range.Comment?.Text();
                    if (range.Comment != null) view.Style.ForeColor = Color.DarkRed;
                    if (range.Hyperlink != null)
                    {
                        view.Style.ForeColor = Color.Blue;
                        view.Style.Font = new System.Drawing.Font(_grid.Font, FontStyle.Underline);
                    }
                    if ((bool)range.WrapText) view.Style.WrapMode = DataGridViewTriState.True;
                }
            }
            _refreshing = false;
        }

        private void WriteCell(int row, int column)
        {
            if (_refreshing) return;
            var text = Convert.ToString(_grid.Rows[row].Cells[column].Value);
            Worksheet active = _excel.ActiveWorkbook.ActiveSheet;
            // An edited cell stores the typed text as a string, and an empty edit stores null.
            // Excel turns typed numbers and dates into values, so a 12 typed here stays the text
            // "12".
            active.Cells[row + 1, column + 1].Value = string.IsNullOrEmpty(text) ? null : text;
        }

        private static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }
    }
}
