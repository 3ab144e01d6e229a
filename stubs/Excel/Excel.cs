// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel), with only the members the add-in
// uses. Cells live in memory. Values Excel hands out untyped (VARIANT) are dynamic here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlMousePointer { xlDefault = -4143, xlIBeam = 3, xlNorthwestArrow = 1, xlWait = 2 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
    public enum XlRgbColor { rgbBlack = 0, rgbDarkGray = 11119017, rgbLightGray = 13882323, rgbYellow = 65535, rgbWhite = 16777215 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlLineStyle { xlContinuous = 1, xlLineStyleNone = -4142 }
    public enum XlFindLookIn { xlFormulas = -4123, xlComments = -4144, xlValues = -4163 }
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    /// <summary>The content and format of one cell.</summary>
    public class Cell
    {
        public object Value;
        public object NumberFormat = "General";
        public object InteriorColor = (int)XlColorIndex.xlColorIndexNone;
        public object BorderColor, BorderWeight, BorderLineStyle;
        public bool WrapText, Bold, Italic;
        public Comment Comment;
        public string Hyperlink;

        /// <summary>
        /// Formatting such as a number format, bold, italic or wrap counts as content in Excel's
        /// UsedRange, but here a cell counts only for its value, comment, hyperlink, fill or border
        /// colour.
        /// </summary>
        public bool IsEmpty => (Value == null || "".Equals(Value)) && Comment == null && Hyperlink == null
            && Equals(InteriorColor, (int)XlColorIndex.xlColorIndexNone) && BorderColor == null;
    }

    public class Application
    {
        public Application()
        {
            Workbooks = new List<Workbook>();
        }

        public List<Workbook> Workbooks { get; private set; }
        public Workbook ActiveWorkbook { get; set; }
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public XlMousePointer Cursor { get; set; } = XlMousePointer.xlDefault;
        public bool ScreenUpdating { get; set; } = true;
        public bool Interactive { get; set; } = true;

        /// <summary>Opens a new workbook with one sheet and makes it active.</summary>
        public Workbook AddWorkbook(string name)
        {
            var workbook = new Workbook(this, name);
            workbook.Sheets.Add();
            Workbooks.Add(workbook);
            ActiveWorkbook = workbook;
            return workbook;
        }
    }

    public class Workbook
    {
        internal Workbook(Application application, string name)
        {
            Application = application;
            Name = name;
            Sheets = new Sheets(this);
        }

        public Application Application { get; private set; }
        public string Name { get; set; }
        public Sheets Sheets { get; private set; }
        public Sheets Worksheets => Sheets;
        public Worksheet ActiveSheet { get; internal set; }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => _sheets.Count;

        /// <summary>By 1-based position or by name.</summary>
        public dynamic this[object index]
        {
            get
            {
                var name = index as string;
                // A sheet name that does not exist throws InvalidOperationException here, where
                // Excel raises a COM error.
                return name != null ? _sheets.First(s => s.Name == name) : _sheets[Convert.ToInt32(index) - 1];
            }
        }

        /// <summary>Adds a sheet (after the given one, else before the given one, else before the active one) and activates it.</summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Count and Type are ignored, so one worksheet is always added, where Excel adds Count
            // sheets of the given type.
            var sheet = new Worksheet(_workbook, NextName());
            int position = After is Worksheet after ? _sheets.IndexOf(after) + 1
                : Before is Worksheet before ? _sheets.IndexOf(before)
                : _workbook.ActiveSheet != null ? _sheets.IndexOf(_workbook.ActiveSheet) : 0;
            _sheets.Insert(position, sheet);
            _workbook.ActiveSheet = sheet;
            return sheet;
        }

        internal int IndexOf(Worksheet sheet) => _sheets.IndexOf(sheet) + 1;

        private string NextName()
        {
            int n = 1;
            while (_sheets.Any(s => s.Name == "Sheet" + n)) n++;
            return "Sheet" + n;
        }

        public IEnumerator GetEnumerator() => _sheets.GetEnumerator();
    }

    /// <summary>The worksheet members that callers reach through the <c>_Worksheet</c> interface type.</summary>
    public interface _Worksheet
    {
        string Name { get; set; }
        Application Application { get; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range UsedRange { get; }
        RangeIndexer Range { get; }
        Hyperlinks Hyperlinks { get; }
        bool AutoFilterMode { get; set; }
    }

    /// <summary>The indexed property Worksheet.Range[cell1, cell2]: addresses are Ranges or A1-style strings.</summary>
    public class RangeIndexer
    {
        private readonly Worksheet _sheet;

        internal RangeIndexer(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public dynamic this[object cell1, object cell2 = null]
        {
            get
            {
                var first = _sheet.Resolve(cell1);
                var last = cell2 == null || cell2 == System.Type.Missing ? first : _sheet.Resolve(cell2);
                return new Range(_sheet, Math.Min(first.Row, last.Row), Math.Min(first.Column, last.Column),
                    Math.Max(first.LastRow, last.LastRow), Math.Max(first.LastColumn, last.LastColumn));
            }
        }
    }

    public class Worksheet : _Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal readonly Dictionary<long, Cell> Store = new Dictionary<long, Cell>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Range = new RangeIndexer(this);
            Hyperlinks = new Hyperlinks(this);
        }

        public Workbook Workbook { get; private set; }
        public Application Application => Workbook.Application;
        public string Name { get; set; }
        public string name { get => Name; set => Name = value; }
        public int Index => Workbook.Sheets.IndexOf(this);
        public int index => Index;
        private XlSheetVisibility _visible = XlSheetVisibility.xlSheetVisible;

        /// <summary>Hiding the active sheet activates the next visible sheet (to the right, else to the left), as Excel does.</summary>
        public XlSheetVisibility Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                // Excel refuses to hide the last visible sheet. Here hiding it succeeds and the
                // hidden sheet stays active.
                if (value != XlSheetVisibility.xlSheetVisible && Workbook.ActiveSheet == this)
                {
                    var sheets = Workbook.Sheets.Cast<Worksheet>().ToList();
                    int at = sheets.IndexOf(this);
                    var next = sheets.Skip(at + 1).Concat(sheets.Take(at).Reverse()).FirstOrDefault(w => w.Visible == XlSheetVisibility.xlSheetVisible);
                    if (next != null) Workbook.ActiveSheet = next;
                }
            }
        }

        public bool AutoFilterMode { get; set; }
        public RangeIndexer Range { get; private set; }
        public Hyperlinks Hyperlinks { get; private set; }
        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);
        public Range Rows => new Range(this, 1, 1, MaxRows, MaxColumns, RangeMode.Rows);
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxColumns, RangeMode.Columns);

        /// <summary>From the first to the last cell that has content (A1 when the sheet is empty).</summary>
        public Range UsedRange
        {
            get
            {
                var used = Store.Where(c => !c.Value.IsEmpty).Select(c => c.Key).ToList();
                if (used.Count == 0) return new Range(this, 1, 1, 1, 1);
                return new Range(this, used.Min(k => RowOf(k)), used.Min(k => ColumnOf(k)), used.Max(k => RowOf(k)), used.Max(k => ColumnOf(k)));
            }
        }

        /// <summary>Makes the sheet the active one.</summary>
        public void Select(object Replace = null)
        {
            Workbook.ActiveSheet = this;
        }

        public void Activate() => Select();

        internal static long KeyOf(int row, int column) => (long)row * (MaxColumns + 1) + column;
        internal static int RowOf(long key) => (int)(key / (MaxColumns + 1));
        internal static int ColumnOf(long key) => (int)(key % (MaxColumns + 1));

        internal Cell Peek(int row, int column)
        {
            Cell cell;
            return Store.TryGetValue(KeyOf(row, column), out cell) ? cell : null;
        }

        internal Cell At(int row, int column)
        {
            Cell cell;
            if (!Store.TryGetValue(KeyOf(row, column), out cell)) Store[KeyOf(row, column)] = cell = new Cell();
            return cell;
        }

        internal Range Resolve(object address)
        {
            var range = address as Range;
            if (range != null) return range;
            var match = Regex.Match(Convert.ToString(address), "^\\$?([A-Za-z]+)\\$?([0-9]+)$");
            // Only single-cell addresses such as "$B$3" are read, so "A1:C5" throws
            // ArgumentException here, where Excel accepts a range address.
            if (!match.Success) throw new ArgumentException("Not a cell address: " + address);
            int column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            int row = int.Parse(match.Groups[2].Value);
            return new Range(this, row, column, row, column);
        }
    }

    public enum RangeMode { Cells, Rows, Columns }

    /// <summary>A block of cells; indexing is relative to its top-left cell, as in Excel.</summary>
    public class Range : IEnumerable
    {
        private readonly Worksheet _sheet;
        private readonly RangeMode _mode;

        public Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, RangeMode mode = RangeMode.Cells)
        {
            _sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            _mode = mode;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        internal int LastRow { get; private set; }
        internal int LastColumn { get; private set; }
        public Worksheet Worksheet => _sheet;
        public Application Application => _sheet.Application;

        public int Count => _mode == RangeMode.Rows ? LastRow - Row + 1 : _mode == RangeMode.Columns ? LastColumn - Column + 1 : (LastRow - Row + 1) * (LastColumn - Column + 1);

        public Range Cells => new Range(_sheet, Row, Column, LastRow, LastColumn);
        public Range Rows => new Range(_sheet, Row, Column, LastRow, LastColumn, RangeMode.Rows);
        public Range Columns => new Range(_sheet, Row, Column, LastRow, LastColumn, RangeMode.Columns);
        public Range EntireRow => new Range(_sheet, Row, 1, LastRow, Worksheet.MaxColumns, RangeMode.Rows);
        public Range EntireColumn => new Range(_sheet, 1, Column, Worksheet.MaxRows, LastColumn, RangeMode.Columns);

        /// <summary>[row, column] gives a cell; with one index: the n-th row, column or cell of the range.</summary>
        public dynamic this[object rowIndex, object columnIndex = null]
        {
            get
            {
                int first = Convert.ToInt32(rowIndex);
                if (columnIndex != null && columnIndex != System.Type.Missing)
                {
                    int row = Row + first - 1, column = Column + Convert.ToInt32(columnIndex) - 1;
                    return new Range(_sheet, row, column, row, column);
                }
                switch (_mode)
                {
                    case RangeMode.Rows: return new Range(_sheet, Row + first - 1, Column, Row + first - 1, LastColumn);
                    case RangeMode.Columns: return new Range(_sheet, Row, Column + first - 1, LastRow, Column + first - 1);
                    default:
                        int width = LastColumn - Column + 1;
                        int r = Row + (first - 1) / width, c = Column + (first - 1) % width;
                        return new Range(_sheet, r, c, r, c);
                }
            }
        }

        private bool IsSingle => Row == LastRow && Column == LastColumn;

        private IEnumerable<Cell> ExistingCells =>
            _sheet.Store.Where(c => InRange(Worksheet.RowOf(c.Key), Worksheet.ColumnOf(c.Key))).Select(c => c.Value).ToList();

        private bool InRange(int row, int column) => row >= Row && row <= LastRow && column >= Column && column <= LastColumn;

        /// <summary>The cells of the range; of a whole row or column only those within the used range.</summary>
        private IEnumerable<Cell> AllCells
        {
            get
            {
                int lastRow = LastRow, lastColumn = LastColumn;
                // A block of more than 100000 cells is cut to the used range. A value, format or
                // clear applied to whole columns or rows therefore reaches only cells up to the
                // last used row and column, unlike Excel.
                if ((long)(LastRow - Row + 1) * (LastColumn - Column + 1) > 100000)
                {
                    var used = _sheet.UsedRange;
                    lastRow = Math.Min(LastRow, used.LastRow);
                    lastColumn = Math.Min(LastColumn, used.LastColumn);
                }
                for (int r = Row; r <= lastRow; r++)
                    for (int c = Column; c <= lastColumn; c++)
                        yield return _sheet.At(r, c);
            }
        }

        private Cell First => _sheet.At(Row, Column);

        /// <summary>One cell's value, or an object[,] (1-based) of the block; setting an object[,] writes the block.</summary>
        public dynamic Value
        {
            get
            {
                if (IsSingle) return _sheet.Peek(Row, Column)?.Value;
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { LastRow - Row + 1, LastColumn - Column + 1 }, new[] { 1, 1 });
                foreach (var cell in _sheet.Store.Where(c => InRange(Worksheet.RowOf(c.Key), Worksheet.ColumnOf(c.Key))))
                    values[Worksheet.RowOf(cell.Key) - Row + 1, Worksheet.ColumnOf(cell.Key) - Column + 1] = cell.Value.Value;
                return values;
            }
            set
            {
                var block = value as object[,];
                if (block == null)
                {
                    foreach (var cell in AllCells.ToList()) cell.Value = value;
                    return;
                }
                for (int r = 0; r < block.GetLength(0); r++)
                    for (int c = 0; c < block.GetLength(1); c++)
                        _sheet.At(Row + r, Column + c).Value = block[r + block.GetLowerBound(0), c + block.GetLowerBound(1)];
            }
        }

        public dynamic Value2
        {
            // Value2 is exactly Value here, so a stored DateTime comes back as a DateTime, where
            // Excel's Value2 gives a serial number.
            get { return Value; }
            set { Value = value; }
        }

        /// <summary>
        /// The raw value is turned to a string and NumberFormat is ignored, where Excel gives the
        /// displayed text, for example "####" in a column that is too narrow.
        /// </summary>
        public dynamic Text => Convert.ToString(_sheet.Peek(Row, Column)?.Value) ?? string.Empty;

        public dynamic NumberFormat
        {
            // A block reports its top-left cell's format, where Excel gives null when the cells
            // differ. WrapText behaves the same way.
            get { return _sheet.Peek(Row, Column)?.NumberFormat ?? "General"; }
            set { foreach (var cell in AllCells.ToList()) cell.NumberFormat = value; }
        }

        public dynamic WrapText
        {
            get { return _sheet.Peek(Row, Column)?.WrapText ?? false; }
            set { foreach (var cell in AllCells.ToList()) cell.WrapText = value; }
        }

        public dynamic ColumnWidth
        {
            get { double width; return _sheet.ColumnWidths.TryGetValue(Column, out width) ? width : 8.43; }
            // At most 1001 columns, from the range's first column on, get the width. Excel sets
            // every column of the range.
            set { for (int c = Column; c <= Math.Min(LastColumn, Column + 1000); c++) _sheet.ColumnWidths[c] = Convert.ToDouble(value); }
        }

        public Interior Interior => new Interior(this);
        public Borders Borders => new Borders(this);
        public Font Font => new Font(this);

        internal void ForEachCell(Action<Cell> action)
        {
            foreach (var cell in AllCells.ToList()) action(cell);
        }

        internal Cell FirstCell => First;

        /// <summary>The address a hyperlink of the first cell leads to, or null (for the host window).</summary>
        public string Hyperlink => _sheet.Peek(Row, Column)?.Hyperlink;

        /// <summary>The comment of the first cell, or null.</summary>
        public Comment Comment => _sheet.Peek(Row, Column)?.Comment;

        public Comment AddComment(object Text = null)
        {
            var comment = new Comment(this);
            if (Text is string text) comment.Text(text);
            // An existing comment is replaced, where Excel raises an error when the cell already
            // has one.
            First.Comment = comment;
            return comment;
        }

        public void ClearComments()
        {
            foreach (var cell in ExistingCells) cell.Comment = null;
        }

        public dynamic Clear()
        {
            foreach (var key in _sheet.Store.Keys.Where(k => InRange(Worksheet.RowOf(k), Worksheet.ColumnOf(k))).ToList())
                _sheet.Store.Remove(key);
            return true;
        }

        public dynamic ClearContents()
        {
            foreach (var cell in ExistingCells) cell.Value = null;
            return true;
        }

        /// <summary>Removes the cells; the cells below move up.</summary>
        public dynamic Delete(object Shift = null)
        {
            // Shift is ignored and cells below always move up, where Excel, with no Shift, picks
            // the direction from the range's shape.
            Clear();
            int height = LastRow - Row + 1;
            foreach (var entry in _sheet.Store.Where(c => Worksheet.RowOf(c.Key) > LastRow && Worksheet.ColumnOf(c.Key) >= Column && Worksheet.ColumnOf(c.Key) <= LastColumn)
                .OrderBy(c => Worksheet.RowOf(c.Key)).ToList())
            {
                _sheet.Store.Remove(entry.Key);
                _sheet.Store[Worksheet.KeyOf(Worksheet.RowOf(entry.Key) - height, Worksheet.ColumnOf(entry.Key))] = entry.Value;
            }
            return true;
        }

        public dynamic AutoFilter()
        {
            // The flag is only set: no filter is built and a second call does not switch it off,
            // unlike Excel's argumentless AutoFilter, which toggles.
            _sheet.AutoFilterMode = true;
            return true;
        }

        /// <summary>The first cell (by rows) whose value, or comment with xlComments, holds What; null when none.</summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            object SearchDirection = null, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            // Matching is always case-sensitive. SearchOrder, SearchDirection and MatchCase are
            // ignored, and xlFormulas works like xlValues. Excel matches without case by default.
            _lastFind = Tuple.Create(Convert.ToString(What), LookIn is XlFindLookIn lookIn && lookIn == XlFindLookIn.xlComments, LookAt is XlLookAt at && at == XlLookAt.xlWhole);
            return FindFrom(After as Range);
        }

        public Range FindNext(object After = null)
        {
            // The search stops at the last match and gives null, where Excel's FindNext wraps
            // around to the start of the range.
            return _lastFind == null ? null : FindFrom(After as Range);
        }

        private Tuple<string, bool, bool> _lastFind;

        private Range FindFrom(Range after)
        {
            foreach (var entry in _sheet.Store.Where(c => InRange(Worksheet.RowOf(c.Key), Worksheet.ColumnOf(c.Key)))
                .OrderBy(c => Worksheet.RowOf(c.Key)).ThenBy(c => Worksheet.ColumnOf(c.Key)))
            {
                int row = Worksheet.RowOf(entry.Key), column = Worksheet.ColumnOf(entry.Key);
                if (after != null && (row < after.Row || row == after.Row && column <= after.Column)) continue;
                var text = _lastFind.Item2 ? entry.Value.Comment?.Text() : Convert.ToString(entry.Value.Value);
                if (text != null && (_lastFind.Item3 ? text == _lastFind.Item1 : text.Contains(_lastFind.Item1)))
                    return new Range(_sheet, row, column, row, column);
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Math.Min(Count, 100000); i++) yield return this[i];
        }
    }

    public class Interior
    {
        private readonly Range _range;

        internal Interior(Range range)
        {
            _range = range;
        }

        /// <summary>An OLE colour, an XlRgbColor, or xlColorIndexNone for no fill.</summary>
        public dynamic Color
        {
            get { return _range.FirstCell.InteriorColor; }
            set { _range.ForEachCell(c => c.InteriorColor = Convert.ToInt32(value)); }
        }

        /// <summary>A palette index; xlColorIndexNone clears the fill.</summary>
        public dynamic ColorIndex
        {
            // Color and ColorIndex share one stored value, so reading ColorIndex after setting
            // Color returns the colour itself, unlike Excel, which keeps them apart.
            get { return _range.FirstCell.InteriorColor; }
            set { _range.ForEachCell(c => c.InteriorColor = Convert.ToInt32(value)); }
        }
    }

    public class Borders
    {
        private readonly Range _range;

        internal Borders(Range range)
        {
            _range = range;
        }

        public dynamic Color
        {
            get { return _range.FirstCell.BorderColor; }
            set { _range.ForEachCell(c => c.BorderColor = value); }
        }

        public dynamic Weight
        {
            get { return _range.FirstCell.BorderWeight; }
            set { _range.ForEachCell(c => c.BorderWeight = value); }
        }

        public dynamic LineStyle
        {
            get { return _range.FirstCell.BorderLineStyle; }
            set { _range.ForEachCell(c => c.BorderLineStyle = value); }
        }
    }

    public class Font
    {
        private readonly Action<Action<Cell>> _forEach;
        private readonly Func<Cell> _first;

        internal Font(Range range)
        {
            _forEach = range.ForEachCell;
            _first = () => range.FirstCell;
        }

        internal Font(Action<Action<Cell>> forEach, Func<Cell> first)
        {
            _forEach = forEach;
            _first = first;
        }

        public dynamic Bold
        {
            get { return _first().Bold; }
            set { _forEach(c => c.Bold = value); }
        }

        public dynamic Italic
        {
            get { return _first().Italic; }
            set { _forEach(c => c.Italic = value); }
        }
    }

    public class Hyperlinks
    {
        private readonly Worksheet _sheet;

        internal Hyperlinks(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public dynamic Add(object Anchor, string Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            var range = (Range)Anchor;
            var cell = _sheet.At(range.Row, range.Column);
            cell.Hyperlink = Address;
            if (TextToDisplay != null) cell.Value = TextToDisplay;
            // The address string is returned, where Excel returns a Hyperlink object. SubAddress
            // and ScreenTip are dropped.
            return Address;
        }
    }

    public class Comment
    {
        private string _text = string.Empty;

        internal Comment(Range range)
        {
            Shape = new Shape(this);
        }

        public Shape Shape { get; private set; }
        public bool Visible { get; set; } = true;

        /// <summary>Sets the text (or inserts it at the 1-based Start) and returns the whole text.</summary>
        public string Text(object Text = null, object Start = null, object Overwrite = null)
        {
            var text = Text as string;
            if (text != null)
            {
                int start = Start == null || Start == System.Type.Missing ? 0 : Convert.ToInt32(Start);
                if (start > 0 && !(Overwrite is bool overwrite && overwrite))
                    _text = _text.Insert(Math.Min(start - 1, _text.Length), text);
                else
                    _text = text;
            }
            return _text;
        }

        /// <summary>Bold or italic spans of the text (start, length), as Characters(...).Font set them.</summary>
        public List<Tuple<int, int, bool, bool>> Formats { get; } = new List<Tuple<int, int, bool, bool>>();
    }

    public class Shape
    {
        internal Shape(Comment comment)
        {
            TextFrame = new TextFrame(comment);
        }

        public float Width { get; set; } = 100;
        public float Height { get; set; } = 60;
        public TextFrame TextFrame { get; private set; }

        public void ScaleHeight(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Height *= Factor;
        }

        public void ScaleWidth(float Factor, Microsoft.Office.Core.MsoTriState RelativeToOriginalSize, object Scale = null)
        {
            Width *= Factor;
        }
    }

    public class TextFrame
    {
        private readonly Comment _comment;

        internal TextFrame(Comment comment)
        {
            _comment = comment;
        }

        public bool AutoSize { get; set; }

        public Characters Characters(object Start = null, object Length = null)
        {
            return new Characters(_comment, Start == null || Start == System.Type.Missing ? 1 : Convert.ToInt32(Start),
                Length == null || Length == System.Type.Missing ? int.MaxValue : Convert.ToInt32(Length));
        }
    }

    public class Characters
    {
        internal Characters(Comment comment, int start, int length)
        {
            var format = new Cell();
            Font = new Font(apply =>
            {
                apply(format);
                // Each set records a span with both flags. Reading Font.Bold or Italic through
                // Characters gives this fresh format, not the comment's recorded spans.
                comment.Formats.Add(Tuple.Create(start, length, format.Bold, format.Italic));
            }, () => format);
        }

        public Font Font { get; private set; }
    }
}
