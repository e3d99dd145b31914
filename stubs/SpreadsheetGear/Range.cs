// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SpreadsheetGear
{
    /// <summary>One or more rectangles of cells on a worksheet.</summary>
    internal sealed class Range : IRange
    {
        private enum Mode { Cells, Rows, Columns }

        internal readonly Worksheet Sheet;
        internal readonly List<Area> Areas;
        private readonly Mode mode;

        public Range(Worksheet sheet, Area area) : this(sheet, new List<Area> { area }, Mode.Cells) { }

        private Range(Worksheet sheet, List<Area> areas, Mode mode)
        {
            Sheet = sheet;
            Areas = areas;
            this.mode = mode;
        }

        private Area First { get { return Areas[0]; } }

        private IEnumerable<KeyValuePair<int, int>> Positions()
        {
            foreach (Area area in Areas)
                for (int r = area.Row; r <= area.LastRow; r++)
                    for (int c = area.Column; c <= area.LastColumn; c++)
                        yield return new KeyValuePair<int, int>(r, c);
        }

        /// <summary>Positions of stored cells only (fast on whole rows, columns or sheets).</summary>
        private List<KeyValuePair<int, int>> StoredPositions()
        {
            List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>();
            foreach (KeyValuePair<Area, Cell> pair in Sheet.StoredCells())
            {
                foreach (Area area in Areas)
                {
                    if (area.Contains(pair.Key.Row, pair.Key.Column)) { list.Add(new KeyValuePair<int, int>(pair.Key.Row, pair.Key.Column)); break; }
                }
            }
            return list;
        }

        private long CellTotal()
        {
            long total = 0;
            foreach (Area area in Areas) total += (long)area.RowCount * area.ColumnCount;
            return total;
        }

        /// <summary>Formats of every cell in the range, created where missing (used for setting).</summary>
        internal IEnumerable<CellFormat> FormatsForWrite()
        {
            // In this stub, formatting more than 1,000,000 cells throws, so whole rows or columns
            // cannot be formatted; SpreadsheetGear formats entire rows and columns. For example,
            // column A alone is 1,048,576 cells and already throws.
            if (CellTotal() > 1000000) throw new NotSupportedException("Formatting whole rows or columns is not supported.");
            foreach (KeyValuePair<int, int> p in Positions()) yield return Sheet.GetCell(p.Key, p.Value, true).Format;
        }

        /// <summary>Format of the top-left cell (used for reading).</summary>
        internal CellFormat FirstFormat
        {
            get
            {
                Cell cell = Sheet.GetCell(First.Row, First.Column, false);
                return cell != null ? cell.Format : new CellFormat();
            }
        }

        // Indexers: positions are relative to the range's top-left cell.
        public IRange this[int row, int column] { get { return new Range(Sheet, new Area(First.Row + row, First.Column + column, 1, 1)); } }

        /// <summary>The rectangle from (row, column) to (row2, column2), both included.</summary>
        public IRange this[int row, int column, int row2, int column2]
        {
            get
            {
                int top = Math.Min(row, row2), left = Math.Min(column, column2);
                return new Range(Sheet, new Area(First.Row + top, First.Column + left, Math.Abs(row2 - row) + 1, Math.Abs(column2 - column) + 1));
            }
        }

        public IRange this[string address]
        {
            get
            {
                List<Area> areas = new List<Area>();
                foreach (string part in address.Split(','))
                {
                    Area area = ParseAddress(part.Trim());
                    areas.Add(new Area(area.Row + First.Row, area.Column + First.Column, area.RowCount, area.ColumnCount));
                }
                return new Range(Sheet, areas, Mode.Cells);
            }
        }

        public IWorksheet Worksheet { get { return Sheet; } }
        public IWorkbookSet WorkbookSet { get { return Sheet.Workbook.WorkbookSet; } }
        public IRange Cells { get { return new Range(Sheet, Areas, Mode.Cells); } }
        public IRange Rows { get { return new Range(Sheet, Areas, Mode.Rows); } }
        public IRange Columns { get { return new Range(Sheet, Areas, Mode.Columns); } }
        public IRange EntireRow { get { return new Range(Sheet, Areas.ConvertAll(a => new Area(a.Row, 0, a.RowCount, Limits.Columns)), mode); } }
        public IRange EntireColumn { get { return new Range(Sheet, Areas.ConvertAll(a => new Area(0, a.Column, Limits.Rows, a.ColumnCount)), mode); } }

        /// <summary>The merged area holding the top-left cell, or that cell when it is not merged.</summary>
        public IRange MergeArea
        {
            get
            {
                Area? merge = Sheet.FindMerge(First.Row, First.Column);
                return new Range(Sheet, merge ?? new Area(First.Row, First.Column, 1, 1));
            }
        }

        /// <summary>The range grown until no merged area crosses its edge.</summary>
        public IRange EntireMergeArea
        {
            get
            {
                Area area = First;
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    foreach (Area merge in Sheet.Merges)
                    {
                        if (!merge.Intersects(area)) continue;
                        int top = Math.Min(area.Row, merge.Row), left = Math.Min(area.Column, merge.Column);
                        int bottom = Math.Max(area.LastRow, merge.LastRow), right = Math.Max(area.LastColumn, merge.LastColumn);
                        if (top != area.Row || left != area.Column || bottom != area.LastRow || right != area.LastColumn)
                        {
                            area = new Area(top, left, bottom - top + 1, right - left + 1);
                            grown = true;
                        }
                    }
                }
                return new Range(Sheet, area);
            }
        }

        private bool IsEmptyAt(int row, int column)
        {
            Cell cell = Sheet.GetCell(row, column, false);
            return cell == null || cell.Value == null || (cell.Value is string && ((string)cell.Value).Length == 0);
        }

        /// <summary>As Ctrl+Down: to the end of the filled block, or to the next filled cell, or to the last row.</summary>
        public IRange EndDown
        {
            get
            {
                int row = First.Row, column = First.Column, last = Limits.Rows - 1;
                if (row < last && !IsEmptyAt(row, column) && !IsEmptyAt(row + 1, column))
                {
                    while (row < last && !IsEmptyAt(row + 1, column)) row++;
                }
                else
                {
                    int next = int.MaxValue;
                    foreach (KeyValuePair<Area, Cell> pair in Sheet.StoredCells())
                    {
                        if (pair.Key.Column == column && pair.Key.Row > row && pair.Key.Row < next && !IsEmptyAt(pair.Key.Row, column)) next = pair.Key.Row;
                    }
                    row = next == int.MaxValue ? last : next;
                }
                return new Range(Sheet, new Area(row, column, 1, 1));
            }
        }

        /// <summary>As Ctrl+Right, along the row.</summary>
        public IRange EndRight
        {
            get
            {
                int row = First.Row, column = First.Column, last = Limits.Columns - 1;
                if (column < last && !IsEmptyAt(row, column) && !IsEmptyAt(row, column + 1))
                {
                    while (column < last && !IsEmptyAt(row, column + 1)) column++;
                }
                else
                {
                    int next = int.MaxValue;
                    foreach (KeyValuePair<Area, Cell> pair in Sheet.StoredCells())
                    {
                        if (pair.Key.Row == row && pair.Key.Column > column && pair.Key.Column < next && !IsEmptyAt(row, pair.Key.Column)) next = pair.Key.Column;
                    }
                    column = next == int.MaxValue ? last : next;
                }
                return new Range(Sheet, new Area(row, column, 1, 1));
            }
        }

        public int Row { get { return First.Row; } }
        public int Column { get { return First.Column; } }
        public int RowCount { get { return First.RowCount; } }
        public int ColumnCount { get { return First.ColumnCount; } }

        /// <summary>Number of cells, rows or columns, as the range was taken.</summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (Area area in Areas) count += mode == Mode.Rows ? area.RowCount : mode == Mode.Columns ? area.ColumnCount : area.RowCount * area.ColumnCount;
                return count;
            }
        }

        public int CellCount { get { return (int)Math.Min(int.MaxValue, CellTotal()); } }
        public int AreaCount { get { return Areas.Count; } }
        public bool IsEntireRows { get { return Areas.TrueForAll(a => a.Column == 0 && a.ColumnCount == Limits.Columns); } }
        public bool IsEntireColumns { get { return Areas.TrueForAll(a => a.Row == 0 && a.RowCount == Limits.Rows); } }

        public string Address
        {
            get
            {
                StringBuilder text = new StringBuilder();
                foreach (Area area in Areas)
                {
                    if (text.Length > 0) text.Append(',');
                    // Whole rows or columns are written cell to cell in this stub, so rows 1 to 3
                    // give $A$1:$XFD$3. SpreadsheetGear writes such ranges as $1:$3 or $A:$C.
                    text.Append(CellAddress(area.Row, area.Column));
                    if (area.RowCount > 1 || area.ColumnCount > 1) text.Append(':').Append(CellAddress(area.LastRow, area.LastColumn));
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// One cell gives its value (double, string, bool or null); several give object[,]. Setting an
        /// object[,] fills the cells from it; any other value goes into every cell. Numbers are kept as double.
        /// </summary>
        public object Value
        {
            get
            {
                if (Areas.Count == 1 && First.RowCount == 1 && First.ColumnCount == 1)
                {
                    Cell cell = Sheet.GetCell(First.Row, First.Column, false);
                    return cell == null ? null : cell.Value;
                }
                object[,] values = new object[First.RowCount, First.ColumnCount];
                foreach (KeyValuePair<int, int> p in StoredPositions())
                {
                    if (First.Contains(p.Key, p.Value)) values[p.Key - First.Row, p.Value - First.Column] = Sheet.GetCell(p.Key, p.Value, false).Value;
                }
                return values;
            }
            set
            {
                object[,] values = value as object[,];
                if (values != null)
                {
                    for (int r = 0; r < Math.Min(values.GetLength(0), First.RowCount); r++)
                        for (int c = 0; c < Math.Min(values.GetLength(1), First.ColumnCount); c++)
                            SetValue(First.Row + r, First.Column + c, values[r, c]);
                    return;
                }
                if (value == null)
                {
                    foreach (KeyValuePair<int, int> p in StoredPositions()) SetValue(p.Key, p.Value, null);
                    return;
                }
                // As with formatting, a value other than null or object[,] throws here for more
                // than 1,000,000 cells. SpreadsheetGear fills entire rows and columns.
                if (CellTotal() > 1000000) throw new NotSupportedException("Setting whole rows or columns is not supported.");
                foreach (KeyValuePair<int, int> p in Positions()) SetValue(p.Key, p.Value, value);
            }
        }

        private void SetValue(int row, int column, object value)
        {
            if (value == null)
            {
                Cell existing = Sheet.GetCell(row, column, false);
                if (existing != null) existing.Value = null;
                return;
            }
            Sheet.GetCell(row, column, true).Value = Normalize(value);
        }

        internal static object Normalize(object value)
        {
            if (value is string || value is bool || value is double) return value;
            if (value is DateTime) return ((DateTime)value).ToOADate();
            if (value is IConvertible && !(value is char)) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>The top-left value as shown with its number format.</summary>
        public string Text
        {
            get
            {
                object value = Sheet.GetCell(First.Row, First.Column, false)?.Value;
                if (value == null) return string.Empty;
                if (value is bool) return (bool)value ? "TRUE" : "FALSE";
                if (value is double) return Workbook.FormatNumber((double)value, FirstFormat.NumberFormat);
                return value.ToString();
            }
        }

        public ValueType ValueType
        {
            get
            {
                object value = Sheet.GetCell(First.Row, First.Column, false)?.Value;
                if (value == null) return ValueType.Empty;
                if (value is double) return ValueType.Number;
                if (value is bool) return ValueType.Logical;
                return ValueType.Text;
            }
        }

        public string NumberFormat { get { return FirstFormat.NumberFormat; } set { foreach (CellFormat f in FormatsForWrite()) f.NumberFormat = value; } }
        public HAlign HorizontalAlignment { get { return FirstFormat.HAlign; } set { foreach (CellFormat f in FormatsForWrite()) f.HAlign = value; } }
        public VAlign VerticalAlignment { get { return FirstFormat.VAlign; } set { foreach (CellFormat f in FormatsForWrite()) f.VAlign = value; } }
        public bool WrapText { get { return FirstFormat.WrapText; } set { foreach (CellFormat f in FormatsForWrite()) f.WrapText = value; } }
        public bool ShrinkToFit { get { return FirstFormat.ShrinkToFit; } set { foreach (CellFormat f in FormatsForWrite()) f.ShrinkToFit = value; } }
        public int Orientation { get { return FirstFormat.Orientation; } set { foreach (CellFormat f in FormatsForWrite()) f.Orientation = value; } }
        public bool Locked { get { return FirstFormat.Locked; } set { foreach (CellFormat f in FormatsForWrite()) f.Locked = value; } }

        /// <summary>False when the cells differ in their locked state.</summary>
        public bool LockedDefined
        {
            get
            {
                bool first = FirstFormat.Locked;
                foreach (KeyValuePair<int, int> p in Positions())
                {
                    Cell cell = Sheet.GetCell(p.Key, p.Value, false);
                    if ((cell == null ? true : cell.Format.Locked) != first) return false;
                }
                return true;
            }
        }

        /// <summary>True when the top-left cell is merged; setting merges or unmerges.</summary>
        public bool MergeCells
        {
            get { return Sheet.FindMerge(First.Row, First.Column).HasValue; }
            set { if (value) Merge(); else UnMerge(); }
        }

        /// <summary>False when the range is partly merged and partly not.</summary>
        public bool MergeCellsDefined
        {
            get
            {
                bool first = MergeCells;
                foreach (KeyValuePair<int, int> p in Positions())
                {
                    if (Sheet.FindMerge(p.Key, p.Value).HasValue != first) return false;
                }
                return true;
            }
        }

        private bool ColumnsWise { get { return mode == Mode.Columns || (mode == Mode.Cells && IsEntireColumns && !IsEntireRows); } }

        /// <summary>Hidden state of the range's rows (or columns, for Columns or whole columns).</summary>
        public bool Hidden
        {
            get { return ColumnsWise ? Sheet.HiddenColumns.Contains(First.Column) : Sheet.HiddenRows.Contains(First.Row); }
            set
            {
                foreach (Area area in Areas)
                {
                    if (ColumnsWise)
                        for (int c = area.Column; c <= area.LastColumn; c++) { if (value) Sheet.HiddenColumns.Add(c); else Sheet.HiddenColumns.Remove(c); }
                    else
                        for (int r = area.Row; r <= area.LastRow; r++) { if (value) Sheet.HiddenRows.Add(r); else Sheet.HiddenRows.Remove(r); }
                }
            }
        }

        public double Height { get { double h = 0; for (int r = First.Row; r <= First.LastRow; r++) h += Sheet.GetRowHeight(r); return h; } }
        public double Width { get { double w = 0; for (int c = First.Column; c <= First.LastColumn; c++) w += Sheet.GetColumnWidth(c); return w; } }

        /// <summary>Height in points of the first row; setting sets every row.</summary>
        public double RowHeight
        {
            get { return Sheet.GetRowHeight(First.Row); }
            set { for (int r = First.Row; r <= First.LastRow; r++) Sheet.RowHeights[r] = value; }
        }

        /// <summary>Width in characters of the first column; setting sets every column.</summary>
        public double ColumnWidth
        {
            get { return Workbook.PointsToCharacters(Sheet.GetColumnWidth(First.Column)); }
            set { for (int c = First.Column; c <= First.LastColumn; c++) Sheet.ColumnWidths[c] = Workbook.CharactersToPoints(value); }
        }

        public IFont Font { get { return new RangeFont(this); } }
        public IBorders Borders { get { return new RangeBorders(this, null); } }
        public IInterior Interior { get { return new RangeInterior(this); } }
        public IValidation Validation { get { return new RangeValidation(this); } }
        public IFormatConditions FormatConditions { get { return new RangeFormatConditions(this); } }

        public IRange GetArea(int index) { return new Range(Sheet, Areas[index]); }

        /// <summary>
        /// The first cell of the range, after the cell given (or from the start), whose shown value
        /// is the text (Whole) or holds it (Part); null when none does.
        /// </summary>
        public IRange Find(object what, IRange after, FindLookIn lookIn, LookAt lookAt, SearchOrder searchOrder, SearchDirection searchDirection, bool matchCase)
        {
            string text = Convert.ToString(what, CultureInfo.InvariantCulture) ?? string.Empty;
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            List<KeyValuePair<int, int>> cells = StoredPositions();
            cells.Sort((a, b) => searchOrder == SearchOrder.ByRows
                ? (a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value))
                : (a.Value != b.Value ? a.Value.CompareTo(b.Value) : a.Key.CompareTo(b.Key)));
            if (searchDirection == SearchDirection.Previous)
                cells.Reverse();
            // With no after cell, this stub starts at the first stored cell in search order.
            // SpreadsheetGear starts after the range's top-left cell and so checks that cell last.
            int start = 0;
            if (after != null)
                start = cells.FindIndex(p => p.Key == after.Row && p.Value == after.Column) + 1;
            for (int i = 0; i < cells.Count; i++)
            {
                KeyValuePair<int, int> p = cells[(start + i) % cells.Count];
                string value = new Range(Sheet, new Area(p.Key, p.Value, 1, 1)).Text ?? string.Empty;
                if (lookAt == LookAt.Whole ? string.Equals(value, text, comparison) : value.IndexOf(text, comparison) >= 0)
                    return new Range(Sheet, new Area(p.Key, p.Value, 1, 1));
            }
            return null;
        }

        /// <summary>
        /// Sorts the range's rows by the keys (columns counted from the range's first; with
        /// Rows orientation its columns by rows): numbers before text, numbers by value, text
        /// alphabetically; equal rows keep their order.
        /// </summary>
        public void Sort(SortOrientation orientation, bool matchCase, SortKey[] keys)
        {
            Area area = First;
            bool rows = orientation == SortOrientation.Columns;
            int lines = rows ? area.RowCount : area.ColumnCount;
            int width = rows ? area.ColumnCount : area.RowCount;
            Func<int, int, Cell> get = (line, i) => rows ? Sheet.GetCell(area.Row + line, area.Column + i, false) : Sheet.GetCell(area.Row + i, area.Column + line, false);
            List<Cell[]> list = new List<Cell[]>();
            for (int line = 0; line < lines; line++)
            {
                Cell[] cells = new Cell[width];
                for (int i = 0; i < width; i++) cells[i] = get(line, i);
                list.Add(cells);
            }
            StringComparer comparer = matchCase ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            Comparison<Cell[]> compare = (a, b) =>
            {
                foreach (SortKey key in keys)
                {
                    object x = key.Key < width ? a[key.Key]?.Value : null, y = key.Key < width ? b[key.Key]?.Value : null;
                    int result;
                    if (x == null || y == null) result = (x == null ? 1 : 0) - (y == null ? 1 : 0);
                    else if (x is string || y is string) result = x is string && y is string ? comparer.Compare((string)x, (string)y) : (x is string ? 1 : -1);
                    else result = Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
                    if (result != 0) return key.Order == SortOrder.Descending && x != null && y != null ? -result : result;
                }
                return 0;
            };
            List<Cell[]> sorted = list.Select((cells, index) => new { cells, index })
                .OrderBy(e => e.cells, Comparer<Cell[]>.Create(compare)).ThenBy(e => e.index).Select(e => e.cells).ToList();
            for (int line = 0; line < lines; line++)
                for (int i = 0; i < width; i++)
                {
                    if (rows) Sheet.SetCell(area.Row + line, area.Column + i, sorted[line][i]);
                    else Sheet.SetCell(area.Row + i, area.Column + line, sorted[line][i]);
                }
        }

        public IRange Union(IRange range)
        {
            List<Area> areas = new List<Area>(Areas);
            areas.AddRange(((Range)range).Areas);
            return new Range(Sheet, areas, Mode.Cells);
        }

        /// <summary>The overlap of the two ranges, or null when they do not meet.</summary>
        public IRange Intersect(IRange range)
        {
            List<Area> areas = new List<Area>();
            foreach (Area a in Areas)
            {
                foreach (Area b in ((Range)range).Areas)
                {
                    if (!a.Intersects(b)) continue;
                    int top = Math.Max(a.Row, b.Row), left = Math.Max(a.Column, b.Column);
                    areas.Add(new Area(top, left, Math.Min(a.LastRow, b.LastRow) - top + 1, Math.Min(a.LastColumn, b.LastColumn) - left + 1));
                }
            }
            return areas.Count == 0 ? null : new Range(Sheet, areas, Mode.Cells);
        }

        public IRange Offset(int rowOffset, int columnOffset)
        {
            return new Range(Sheet, Areas.ConvertAll(a => new Area(a.Row + rowOffset, a.Column + columnOffset, a.RowCount, a.ColumnCount)), mode);
        }

        /// <summary>
        /// Fits the columns (for Columns or whole columns) to their longest shown text, else the rows
        /// to their largest font and line count.
        /// </summary>
        public void AutoFit()
        {
            Dictionary<int, double> sizes = new Dictionary<int, double>();
            bool columns = ColumnsWise;
            foreach (KeyValuePair<Area, Cell> pair in Sheet.StoredCells())
            {
                Area at = pair.Key;
                if (!Areas.Exists(a => columns ? at.Column >= a.Column && at.Column <= a.LastColumn : at.Row >= a.Row && at.Row <= a.LastRow)) continue;
                if (Sheet.FindMerge(at.Row, at.Column).HasValue) continue;
                string text = new Range(Sheet, at).Text;
                if (text.Length == 0) continue;
                CellFormat format = pair.Value.Format;
                string[] lines = text.Split('\n');
                // In this stub, sizes are estimated from character count and font size, not
                // measured. A 10-character line in 11-point type gives 10*11/11+1 = 11 characters
                // of width, and two lines of 11-point type give 2*11*1.3+2 = 30.6 points of
                // height. Rows or columns with no text keep their size. SpreadsheetGear measures
                // the rendered text.
                double size = columns
                    ? Workbook.CharactersToPoints(Array.ConvertAll(lines, l => l.Length).Max() * format.FontSize / 11.0 + 1)
                    : lines.Length * format.FontSize * 1.3 + 2;
                int key = columns ? at.Column : at.Row;
                double current;
                if (!sizes.TryGetValue(key, out current) || current < size) sizes[key] = size;
            }
            foreach (KeyValuePair<int, double> pair in sizes)
            {
                if (columns) Sheet.ColumnWidths[pair.Key] = pair.Value; else Sheet.RowHeights[pair.Key] = pair.Value;
            }
        }

        public void Merge()
        {
            UnMerge();
            foreach (Area area in Areas)
            {
                if (area.RowCount > 1 || area.ColumnCount > 1) Sheet.Merges.Add(area);
            }
        }

        public void UnMerge()
        {
            Sheet.Merges.RemoveAll(merge => Areas.Exists(area => area.Intersects(merge)));
        }

        public void Clear()
        {
            foreach (KeyValuePair<int, int> p in StoredPositions()) Sheet.SetCell(p.Key, p.Value, null);
            UnMerge();
        }

        public void ClearContents()
        {
            foreach (KeyValuePair<int, int> p in StoredPositions()) Sheet.GetCell(p.Key, p.Value, false).Value = null;
        }

        /// <summary>Copies values, formats and merges to the cells starting at the destination's top-left.</summary>
        public void Copy(IRange destination)
        {
            Range target = (Range)destination;
            int rowShift = target.First.Row - First.Row, columnShift = target.First.Column - First.Column;
            List<KeyValuePair<Area, Cell>> copies = new List<KeyValuePair<Area, Cell>>();
            // A source over 1,000,000 cells copies no cells in this stub, though merges lying
            // inside it are still copied. SpreadsheetGear copies entire rows and columns.
            for (int r = First.Row; r <= First.LastRow && (long)First.RowCount * First.ColumnCount <= 1000000; r++)
            {
                for (int c = First.Column; c <= First.LastColumn; c++)
                {
                    Cell cell = Sheet.GetCell(r, c, false);
                    copies.Add(new KeyValuePair<Area, Cell>(new Area(r + rowShift, c + columnShift, 1, 1), cell == null ? null : cell.Clone()));
                }
            }
            List<Area> merges = Sheet.Merges.FindAll(m => m.Intersects(First) && First.Contains(m.Row, m.Column) && First.Contains(m.LastRow, m.LastColumn));
            foreach (KeyValuePair<Area, Cell> pair in copies) target.Sheet.SetCell(pair.Key.Row, pair.Key.Column, pair.Value);
            foreach (Area merge in merges)
            {
                Range mergeTarget = new Range(target.Sheet, new Area(merge.Row + rowShift, merge.Column + columnShift, merge.RowCount, merge.ColumnCount));
                mergeTarget.Merge();
            }
        }

        /// <summary>Inserts blank cells here: whole columns shift right, anything else shifts the cells below down.</summary>
        public void Insert()
        {
            Area area = First;
            if (IsEntireColumns && !IsEntireRows)
                Sheet.MoveCells((r, c) => c >= area.Column ? new Area(r, c + area.ColumnCount, 1, 1) : new Area(r, c, 1, 1));
            else
                Sheet.MoveCells((r, c) => r >= area.Row && c >= area.Column && c <= area.LastColumn ? new Area(r + area.RowCount, c, 1, 1) : new Area(r, c, 1, 1));
        }

        /// <summary>Removes the cells: whole columns shift left, anything else shifts the cells below up.</summary>
        public void Delete()
        {
            Area area = First;
            if (IsEntireColumns && !IsEntireRows)
                Sheet.MoveCells((r, c) => c < area.Column ? new Area(r, c, 1, 1) : c <= area.LastColumn ? (Area?)null : new Area(r, c - area.ColumnCount, 1, 1));
            else
                Sheet.MoveCells((r, c) => r < area.Row || c < area.Column || c > area.LastColumn ? new Area(r, c, 1, 1) : r <= area.LastRow ? (Area?)null : new Area(r - area.RowCount, c, 1, 1));
        }

        public void Select() { Sheet.Select(); Sheet.ActiveArea = new Area(First.Row, First.Column, 1, 1); Sheet.Selection = new List<Area>(Areas); ((Workbook)Sheet.Workbook).RaiseSelectionChanged(); }
        public void Activate() { Select(); }

        /// <summary>Cells (or rows or columns, as taken) in reading order.</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (Area area in Areas)
            {
                if (mode == Mode.Rows)
                    for (int r = area.Row; r <= area.LastRow; r++) yield return new Range(Sheet, new Area(r, area.Column, 1, area.ColumnCount));
                else if (mode == Mode.Columns)
                    for (int c = area.Column; c <= area.LastColumn; c++) yield return new Range(Sheet, new Area(area.Row, c, area.RowCount, 1));
                else
                    for (int r = area.Row; r <= area.LastRow; r++)
                        for (int c = area.Column; c <= area.LastColumn; c++) yield return new Range(Sheet, new Area(r, c, 1, 1));
            }
        }

        public override string ToString() { return Address; }

        // Addresses
        internal static string ColumnName(int column)
        {
            string name = string.Empty;
            for (column++; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        internal static string CellAddress(int row, int column) { return "$" + ColumnName(column) + "$" + (row + 1).ToString(CultureInfo.InvariantCulture); }

        /// <summary>Parses "A1", "$A$1:$B$2", "A:C" or "3:5" (zero-based result).</summary>
        internal static Area ParseAddress(string address)
        {
            // Only plain A1-style references are read in this stub. A sheet-qualified reference
            // such as Sheet1!A1 throws, and defined names are not looked up, where SpreadsheetGear
            // resolves both.
            string[] ends = address.Replace("$", string.Empty).Split(':');
            int r1, c1, r2, c2;
            ParseReference(ends[0], out r1, out c1);
            if (ends.Length > 1) ParseReference(ends[1], out r2, out c2); else { r2 = r1; c2 = c1; }
            if (c1 < 0) { c1 = 0; c2 = Limits.Columns - 1; }
            if (r1 < 0) { r1 = 0; r2 = Limits.Rows - 1; }
            return new Area(Math.Min(r1, r2), Math.Min(c1, c2), Math.Abs(r2 - r1) + 1, Math.Abs(c2 - c1) + 1);
        }

        private static void ParseReference(string reference, out int row, out int column)
        {
            int i = 0;
            column = 0;
            while (i < reference.Length && char.IsLetter(reference[i])) column = column * 26 + (char.ToUpperInvariant(reference[i++]) - 'A' + 1);
            column--;
            string digits = reference.Substring(i);
            if (digits.Length == 0) { row = -1; return; }
            if (!int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out row)) throw new ArgumentException("Bad cell reference: " + reference);
            row--;
        }
    }
}
