// SpreadsheetGear stand-in (not the vendor's library), written for this project from the calls its parts make.
// The view's sheet layout: which cell lies under a point of the control and where a cell is drawn,
// from the active sheet's row heights, column widths, zoom, scroll position and frozen rows and
// columns (one pane a sheet). Nothing is drawn; the cells' places are computed as a drawn sheet
// would show them at 96 dpi with no headings.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpreadsheetGear.Controls;

namespace SpreadsheetGear.Controls
{
    /// <summary>How a cell's location is measured: a frozen flag measures rows (or columns) from
    /// the sheet's top (or left) edge, as the frozen part of the window shows them, whatever the
    /// scroll position; None measures them as the control shows them.</summary>
    [Flags]
    public enum RangeLocationFlags { None = 0, FrozenRows = 1, FrozenColumns = 2 }
}

namespace SpreadsheetGear.Advanced.Cells
{
    /// <summary>Fast access to a worksheet's values by row and column: cast the worksheet to it.</summary>
    public interface IValues
    {
        /// <summary>The value stored at the cell; null for an empty cell.</summary>
        object this[int row, int column] { get; }
    }
}

namespace SpreadsheetGear
{
    internal sealed partial class Workbook
    {
        /// <summary>Raised when another sheet becomes the active one.</summary>
        internal event EventHandler ActiveSheetChanged;

        public ISheet ActiveSheet { get { return ActiveWorksheet; } }

        /// <summary>Raised when a range of the workbook is selected.</summary>
        internal event EventHandler SelectionChanged;

        internal void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); }

        internal void Activate(int index)
        {
            if (ActiveIndex == index) return;
            ActiveIndex = index;
            ActiveSheetChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace SpreadsheetGear.Windows.Forms
{
    public class ActiveTabChangedEventArgs : EventArgs
    {
        public ActiveTabChangedEventArgs(int tabIndex) { TabIndex = tabIndex; }

        /// <summary>Index of the sheet whose tab became active.</summary>
        public int TabIndex { get; private set; }
    }

    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    public partial class WorkbookView
    {
        /// <summary>Raised when another sheet of the shown workbook becomes active.</summary>
        public event ActiveTabChangedEventHandler ActiveTabChanged;

        protected virtual void OnActiveTabChanged(ActiveTabChangedEventArgs e) { ActiveTabChanged?.Invoke(this, e); }

        private void SetActiveWorkbook(IWorkbook workbook)
        {
            Workbook old = activeWorkbook as Workbook;
            if (old != null) { old.ActiveSheetChanged -= Workbook_ActiveSheetChanged; old.SelectionChanged -= Workbook_SelectionChanged; }
            activeWorkbook = workbook;
            Workbook added = workbook as Workbook;
            if (added != null) { added.ActiveSheetChanged += Workbook_ActiveSheetChanged; added.SelectionChanged += Workbook_SelectionChanged; }
        }

        private void Workbook_SelectionChanged(object sender, EventArgs e)
        {
            OnRangeSelectionChanged(new RangeSelectionChangedEventArgs(RangeSelection));
            Invalidate();
        }

        private IRange selectionAnchor;

        /// <summary>A left click selects the cell under the mouse; dragging selects up to the cell under it.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            Focus();
            selectionAnchor = LocationToRange(e.Location);
            if (selectionAnchor != null) selectionAnchor.Select();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button != MouseButtons.Left || selectionAnchor == null) return;
            IRange cell = LocationToRange(e.Location);
            if (cell == null) return;
            int row = Math.Min(cell.Row, selectionAnchor.Row), column = Math.Min(cell.Column, selectionAnchor.Column);
            int lastRow = Math.Max(cell.Row, selectionAnchor.Row), lastColumn = Math.Max(cell.Column, selectionAnchor.Column);
            IRange current = RangeSelection;
            if (current != null && current.Row == row && current.Column == column && current.RowCount == lastRow - row + 1 && current.ColumnCount == lastColumn - column + 1) return;
            selectionAnchor.Worksheet.Cells[row, column, lastRow, lastColumn].Select();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) selectionAnchor = null;
        }

        private void Workbook_ActiveSheetChanged(object sender, EventArgs e)
        {
            OnActiveTabChanged(new ActiveTabChangedEventArgs(((Workbook)sender).ActiveIndex));
            Invalidate();
        }

        public IWorkbookSet ActiveWorkbookSet { get { return ActiveWorkbook.WorkbookSet; } }
        public IWorksheet ActiveWorksheet { get { return ActiveWorkbook.ActiveWorksheet; } }
        public ISheet ActiveSheet { get { return ActiveWorkbook.ActiveSheet; } }

        public IWorksheetWindowInfo ActiveWorksheetWindowInfo
        {
            get { IWorksheet sheet = ActiveWorksheet; return sheet == null ? null : sheet.WindowInfo; }
        }

        /// <summary>The cells selected on the active sheet (A1 until a range is selected).</summary>
        public IRange RangeSelection
        {
            get
            {
                Worksheet sheet = ActiveWorksheet as Worksheet;
                if (sheet == null) return null;
                IRange range = null;
                foreach (Area area in sheet.Selection)
                {
                    IRange part = new Range(sheet, area);
                    range = range == null ? part : range.Union(part);
                }
                return range;
            }
        }

        /// <summary>Pixels a point of the sheet takes at the active sheet's zoom.</summary>
        private static double Scale(Worksheet sheet) { return sheet.Zoom / 100.0 * 96.0 / 72.0; }

        public void RangeToLocation(double row, double column, out double x, out double y)
        {
            RangeToLocation(row, column, out x, out y, RangeLocationFlags.None);
        }

        /// <summary>The control location of the top left corner of (fractional) row and column;
        /// negative where it lies above or left of the scrolled window.</summary>
        public void RangeToLocation(double row, double column, out double x, out double y, RangeLocationFlags flags)
        {
            x = 0;
            y = 0;
            Worksheet sheet = ActiveWorksheet as Worksheet;
            if (sheet == null) return;
            double scale = Scale(sheet);
            int splitRows = sheet.FreezePanes ? sheet.SplitRows : 0;
            int splitColumns = sheet.FreezePanes ? sheet.SplitColumns : 0;
            y = scale * ToLocation(row, splitRows, sheet.ScrollRow, (flags & RangeLocationFlags.FrozenRows) != 0, sheet.RowToPoints);
            x = scale * ToLocation(column, splitColumns, sheet.ScrollColumn, (flags & RangeLocationFlags.FrozenColumns) != 0, sheet.ColumnToPoints);
        }

        private static double ToLocation(double index, int split, int scroll, bool frozen, Func<double, double> toPoints)
        {
            if (frozen || index < split) return toPoints(index);
            return toPoints(split) + toPoints(index) - toPoints(Math.Max(scroll, split));
        }

        /// <summary>The (fractional) row and column under a control location.</summary>
        public void LocationToRange(double x, double y, out double row, out double column)
        {
            row = 0;
            column = 0;
            Worksheet sheet = ActiveWorksheet as Worksheet;
            if (sheet == null) return;
            double scale = Scale(sheet);
            int splitRows = sheet.FreezePanes ? sheet.SplitRows : 0;
            int splitColumns = sheet.FreezePanes ? sheet.SplitColumns : 0;
            row = ToIndex(y / scale, splitRows, sheet.ScrollRow, Limits.Rows, sheet.RowToPoints, sheet.GetRowHeight);
            column = ToIndex(x / scale, splitColumns, sheet.ScrollColumn, Limits.Columns, sheet.ColumnToPoints, sheet.GetColumnWidth);
        }

        private static double ToIndex(double points, int split, int scroll, int limit, Func<double, double> toPoints, Func<int, double> size)
        {
            double frozenPoints = toPoints(split);
            int index = 0;
            if (points >= frozenPoints)
            {
                index = Math.Max(scroll, split);
                points = points - frozenPoints + toPoints(index);
            }
            double start = toPoints(index);
            if (points < start) return index + (points - start) / Math.Max(size(index), 1);
            while (index < limit - 1 && start + size(index) <= points)
            {
                start += size(index);
                index++;
            }
            double current = size(index);
            return current > 0 ? index + (points - start) / current : index;
        }

        /// <summary>The cell under a control point; null outside the control.</summary>
        public IRange LocationToRange(System.Drawing.Point point)
        {
            Worksheet sheet = ActiveWorksheet as Worksheet;
            if (sheet == null || !ClientRectangle.Contains(point)) return null;
            double row, column;
            LocationToRange(point.X, point.Y, out row, out column);
            if (row < 0 || column < 0) return null;
            return new Range(sheet, new Area((int)row, (int)column, 1, 1));
        }
    }
}
