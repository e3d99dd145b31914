// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SpreadsheetGear
{
    /// <summary>Format of one cell.</summary>
    internal sealed class CellFormat
    {
        public string NumberFormat = "General";
        public HAlign HAlign = HAlign.General;
        public VAlign VAlign = VAlign.Bottom;
        public bool WrapText, ShrinkToFit, Locked = true;
        public int Orientation;
        public string FontName = "Calibri";
        public double FontSize = 11;
        public bool Bold, Italic;
        public UnderlineStyle Underline;
        public Color FontColor = Colors.Black;
        public readonly BorderLine[] Borders = { new BorderLine(), new BorderLine(), new BorderLine(), new BorderLine() };
        public Color? Interior;

        public CellFormat Clone()
        {
            CellFormat clone = (CellFormat)MemberwiseClone();
            for (int i = 0; i < 4; i++) clone.Borders[i] = Borders[i].Clone();
            return clone;
        }

        /// <summary>Slot of an edge in Borders (left, top, bottom, right); -1 for the others.</summary>
        public static int Slot(BordersIndex index)
        {
            switch (index)
            {
                case BordersIndex.EdgeLeft: return 0;
                case BordersIndex.EdgeTop: return 1;
                case BordersIndex.EdgeBottom: return 2;
                case BordersIndex.EdgeRight: return 3;
                default: return -1;
            }
        }
    }

    internal sealed class BorderLine
    {
        public LineStyle LineStyle = LineStyle.None;
        public BorderWeight Weight = BorderWeight.Thin;
        public Color Color = Colors.Black;
        public BorderLine Clone() { return (BorderLine)MemberwiseClone(); }
    }

    /// <summary>One cell: its value (double, string, bool or null) and format.</summary>
    internal sealed class Cell
    {
        public object Value;
        public CellFormat Format = new CellFormat();
        public Cell Clone() { return new Cell { Value = Value, Format = Format.Clone() }; }
    }

    /// <summary>A rectangle of cells, zero-based.</summary>
    internal struct Area
    {
        public int Row, Column, RowCount, ColumnCount;

        public Area(int row, int column, int rowCount, int columnCount) { Row = row; Column = column; RowCount = rowCount; ColumnCount = columnCount; }

        public int LastRow { get { return Row + RowCount - 1; } }
        public int LastColumn { get { return Column + ColumnCount - 1; } }
        public bool Contains(int row, int column) { return row >= Row && row <= LastRow && column >= Column && column <= LastColumn; }
        public bool Intersects(Area other) { return other.Row <= LastRow && other.LastRow >= Row && other.Column <= LastColumn && other.LastColumn >= Column; }
    }

    /// <summary>
    /// The window reports one pane whatever SplitRows, SplitColumns or FreezePanes hold. In
    /// SpreadsheetGear, a split or frozen window has two or four panes, so IPanes.Count and its
    /// indexer can differ from this stub there.
    /// </summary>
    internal sealed class Worksheet : IWorksheet, IWorksheetWindowInfo, IPanes, IPane, SpreadsheetGear.Advanced.Cells.IValues
    {
        internal const double DefaultRowHeight = 15;
        internal const double DefaultColumnWidth = 48;
        private readonly Workbook workbook;
        private readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();
        internal readonly List<Area> Merges = new List<Area>();
        internal readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        internal readonly HashSet<int> HiddenRows = new HashSet<int>();
        internal readonly HashSet<int> HiddenColumns = new HashSet<int>();
        internal readonly List<ValidationRule> Validations = new List<ValidationRule>();
        internal readonly List<TextCondition> TextConditions = new List<TextCondition>();

        public Worksheet(Workbook workbook, string name) { this.workbook = workbook; Name = name; }

        private static long Key(int row, int column) { return (long)row * Limits.Columns + column; }

        internal Cell GetCell(int row, int column, bool create)
        {
            Cell cell;
            if (!cells.TryGetValue(Key(row, column), out cell) && create)
            {
                cell = new Cell();
                cells[Key(row, column)] = cell;
            }
            return cell;
        }

        internal void SetCell(int row, int column, Cell cell)
        {
            if (cell == null) cells.Remove(Key(row, column)); else cells[Key(row, column)] = cell;
        }

        /// <summary>Stored cells with their positions.</summary>
        internal IEnumerable<KeyValuePair<Area, Cell>> StoredCells()
        {
            foreach (KeyValuePair<long, Cell> pair in cells)
            {
                yield return new KeyValuePair<Area, Cell>(new Area((int)(pair.Key / Limits.Columns), (int)(pair.Key % Limits.Columns), 1, 1), pair.Value);
            }
        }

        /// <summary>Moves every stored cell for which move gives a new place; cells moved to null are dropped.</summary>
        internal void MoveCells(Func<int, int, Area?> move)
        {
            List<KeyValuePair<Area, Cell>> all = new List<KeyValuePair<Area, Cell>>(StoredCells());
            cells.Clear();
            foreach (KeyValuePair<Area, Cell> pair in all)
            {
                Area? target = move(pair.Key.Row, pair.Key.Column);
                if (target.HasValue) cells[Key(target.Value.Row, target.Value.Column)] = pair.Value;
            }
            for (int i = Merges.Count - 1; i >= 0; i--)
            {
                Area merge = Merges[i];
                Area? first = move(merge.Row, merge.Column);
                Area? last = move(merge.LastRow, merge.LastColumn);
                if (first.HasValue && last.HasValue)
                    Merges[i] = new Area(first.Value.Row, first.Value.Column, last.Value.Row - first.Value.Row + 1, last.Value.Column - first.Value.Column + 1);
                else
                    Merges.RemoveAt(i);
            }
        }

        internal Area? FindMerge(int row, int column)
        {
            foreach (Area merge in Merges)
            {
                if (merge.Contains(row, column)) return merge;
            }
            return null;
        }

        internal double GetRowHeight(int row)
        {
            double height;
            if (HiddenRows.Contains(row)) return 0;
            return RowHeights.TryGetValue(row, out height) ? height : DefaultRowHeight;
        }

        internal double GetColumnWidth(int column)
        {
            double width;
            if (HiddenColumns.Contains(column)) return 0;
            return ColumnWidths.TryGetValue(column, out width) ? width : DefaultColumnWidth;
        }

        // ISheet / IWorksheet
        public string Name { get; set; }
        public int Index { get { return workbook.Sheets.IndexOf(this); } }
        public SheetVisibility Visible { get; set; }
        public IWorkbook Workbook { get { return workbook; } }
        public bool ProtectContents { get; set; }
        public IRange Cells { get { return new Range(this, new Area(0, 0, Limits.Rows, Limits.Columns)); } }
        public IWorksheetWindowInfo WindowInfo { get { return this; } }

        /// <summary>The names the sheet's ranges go by (kept with the workbook's).</summary>
        public INames Names { get { return workbook.Names; } }

        /// <summary>The selected cells.</summary>
        public IRange RangeSelection { get { return new Range(this, Selection[0]); } }
        private SpreadsheetGear.Shapes.ShapeList shapes;
        public SpreadsheetGear.Shapes.IShapes Shapes { get { return shapes ?? (shapes = new SpreadsheetGear.Shapes.ShapeList(this)); } }

        /// <summary>The smallest rectangle holding every stored cell; A1 for an empty sheet.</summary>
        public IRange UsedRange
        {
            get
            {
                int top = int.MaxValue, left = int.MaxValue, bottom = -1, right = -1;
                foreach (KeyValuePair<Area, Cell> pair in StoredCells())
                {
                    top = Math.Min(top, pair.Key.Row); left = Math.Min(left, pair.Key.Column);
                    bottom = Math.Max(bottom, pair.Key.Row); right = Math.Max(right, pair.Key.Column);
                }
                foreach (Area merge in Merges)
                {
                    top = Math.Min(top, merge.Row); left = Math.Min(left, merge.Column);
                    bottom = Math.Max(bottom, merge.LastRow); right = Math.Max(right, merge.LastColumn);
                }
                if (bottom < 0) return new Range(this, new Area(0, 0, 1, 1));
                return new Range(this, new Area(top, left, bottom - top + 1, right - left + 1));
            }
        }

        public void Select() { workbook.Activate(Index); }

        public ISheet CopyAfter(ISheet sheet) { return CopyTo(((Worksheet)sheet).Index + 1); }
        public ISheet CopyBefore(ISheet sheet) { return CopyTo(((Worksheet)sheet).Index); }

        /// <summary>
        /// The copy takes cells, merges, row heights, column widths, hidden rows and columns, and
        /// the freeze and split settings. It leaves out Validations, TextConditions, shapes, Zoom,
        /// scrolling and selection, whereas SpreadsheetGear's CopyAfter and CopyBefore carry
        /// validation, conditional formats and shapes over with the sheet.
        /// </summary>
        private Worksheet CopyTo(int index)
        {
            string baseName = Name, name = baseName + " (2)";
            for (int number = 3; workbook.FindSheet(name) != null; number++) name = baseName + " (" + number + ")";
            Worksheet copy = new Worksheet(workbook, name) { Visible = Visible, ProtectContents = ProtectContents };
            foreach (KeyValuePair<Area, Cell> pair in StoredCells()) copy.SetCell(pair.Key.Row, pair.Key.Column, pair.Value.Clone());
            copy.Merges.AddRange(Merges);
            foreach (KeyValuePair<int, double> pair in RowHeights) copy.RowHeights[pair.Key] = pair.Value;
            foreach (KeyValuePair<int, double> pair in ColumnWidths) copy.ColumnWidths[pair.Key] = pair.Value;
            copy.HiddenRows.UnionWith(HiddenRows);
            copy.HiddenColumns.UnionWith(HiddenColumns);
            copy.FreezePanes = FreezePanes; copy.SplitRows = SplitRows; copy.SplitColumns = SplitColumns;
            workbook.Sheets.Insert(index, copy);
            return copy;
        }

        public void MoveAfter(ISheet sheet)
        {
            workbook.Sheets.Remove(this);
            workbook.Sheets.Insert(((Worksheet)sheet).Index + 1, this);
        }

        public void Delete() { workbook.Sheets.Remove(this); }

        // IWorksheetWindowInfo
        public bool FreezePanes { get; set; }
        public int SplitRows { get; set; }
        public int SplitColumns { get; set; }
        public int ScrollRow { get; set; }
        public int ScrollColumn { get; set; }
        public bool DisplayHeadings { get; set; } = true;
        public double Zoom { get; set; } = 100;
        public IPanes Panes { get { return this; } }

        /// <summary>The cell selected last (Range.Select); A1 at first.</summary>
        public IRange ActiveCell { get { return new Range(this, ActiveArea); } }
        internal Area ActiveArea = new Area(0, 0, 1, 1);
        /// <summary>The areas selected last (Range.Select); A1 at first.</summary>
        internal List<Area> Selection = new List<Area> { new Area(0, 0, 1, 1) };

        /// <summary>Distance in points from the sheet's left edge to column (fractions allowed).</summary>
        public double ColumnToPoints(double column)
        {
            double points = 0;
            int whole = (int)Math.Floor(column);
            for (int c = 0; c < whole; c++) points += GetColumnWidth(c);
            return points + (column - whole) * GetColumnWidth(whole);
        }

        public double RowToPoints(double row)
        {
            double points = 0;
            int whole = (int)Math.Floor(row);
            for (int r = 0; r < whole; r++) points += GetRowHeight(r);
            return points + (row - whole) * GetRowHeight(whole);
        }

        // IPanes / IPane: a sheet window shows one pane.
        int IPanes.Count { get { return 1; } }
        IPane IPanes.this[int index] { get { return this; } }
        IEnumerator IEnumerable.GetEnumerator() { yield return this; }
        int IPane.Index { get { return 0; } }

        object SpreadsheetGear.Advanced.Cells.IValues.this[int row, int column] { get { Cell cell = GetCell(row, column, false); return cell == null ? null : cell.Value; } }

        public override string ToString() { return Name; }
    }
}
