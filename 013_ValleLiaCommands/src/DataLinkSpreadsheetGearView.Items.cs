using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using SpreadsheetGear.Controls;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands
{
    using Math = System.Math;

    public delegate bool BeforeAttrItemRemovingEventHandler(string[] propertyIDList, string[] staticTextList);

    public delegate void AttrItemRemovedEventHandler(string[] propertyIDs);

    public delegate void FrameMovedEventHandler(string[] frameIDs);

    /// <summary>
    /// The data-link view's workbook, sheets and frames: the main and sub cell ranges, the
    /// attribute items placed in them (copied into every sub range at the same offset), the static
    /// text items, and the area (room) and group (floor) frames of the part counts.
    /// </summary>
    public partial class DataLinkSpreadsheetGearView
    {
        private const string MainRangeID = "CellRange.Main";
        private const string AreaRangeID = "AreaRange";
        private const string GroupForAreaRangeID = "GroupForAreaRange";

        private readonly Dictionary<string, bool> attrItemPropertyIDs = new Dictionary<string, bool>();
        private Dictionary<int, List<int>> hiddenRowLists = new Dictionary<int, List<int>>();
        private Dictionary<int, List<int>> hiddenColLists = new Dictionary<int, List<int>>();
        /// <summary>Texts the cells held before static items were written into them, by sheet, row and column.</summary>
        private readonly Dictionary<Tuple<int, int, int>, object> originalStaticTexts = new Dictionary<Tuple<int, int, int>, object>();
        /// <summary>The cell each static item frame wrote its text into, by frame ID.</summary>
        private readonly Dictionary<string, Tuple<int, int, int>> staticItemCells = new Dictionary<string, Tuple<int, int, int>>();
        private readonly ToolTip frameToolTip = new ToolTip();
        private DataLinkCellRangeFrame rubberSubRangeFrame;
        private bool showHiddenCells;

        public event BeforeAttrItemRemovingEventHandler BeforeAttrItemRemoving;
        public event AttrItemRemovedEventHandler AttrItemRemoved;
        public event FrameMovedEventHandler FrameMoved;
        public event EventHandler StaticItemCreated;
        public event EventHandler OverlappedByTracker;
        public event EventHandler OverlappedByRangeFrameMove;
        public event EventHandler OverlappedByCellFrameMove;
        public event EventHandler EndFrameResize;
        public event EventHandler BeginCellEdit;
        public event EventHandler EndCellEdit;
        public event EventHandler RequestCellEditInProtect;

        public DataLinkSpreadsheetGearView()
        {
            this.ValueListID = "DataLinkPropertySetting";
            this.CoexistPropertyIDsList = new List<StringCollection>();
            this.RangeSelectionChanged += (sender, e) => this.FinishCellEdit();
        }

        #region properties
        /// <summary>The placed attribute items by property ID; true while the item is highlighted.</summary>
        public Dictionary<string, bool> AttrItemPropertyIDs { get { return this.attrItemPropertyIDs; } }

        /// <summary>The value list that names the properties.</summary>
        public string ValueListID { get; set; }

        /// <summary>Only property values are put out (no static items or images).</summary>
        public bool PropertyValueOnly { get; set; }

        /// <summary>Cells locked in the workbook may not be edited.</summary>
        public bool SheetProtect { get; set; }

        /// <summary>Cells inside the main range may be edited (static text mode).</summary>
        public bool AllowCellEditInMainRange { get; set; }

        /// <summary>Groups of property IDs that may share one cell.</summary>
        public List<StringCollection> CoexistPropertyIDsList { get; set; }

        /// <summary>Whether a cell is being edited.</summary>
        public bool IsEditing { get; private set; }

        public bool IsExistAreaRange { get { return this.FrameList.GetAreaRangeFrame() != null; } }

        /// <summary>The zoom of the active sheet in percent.</summary>
        public int Zoom
        {
            get
            {
                IWorksheetWindowInfo info = this.ActiveWorksheetWindowInfo;
                return info == null ? 100 : (int)info.Zoom;
            }
            set
            {
                IWorksheetWindowInfo info = this.ActiveWorksheetWindowInfo;
                if (info == null)
                    return;
                info.Zoom = value;
                this.Invalidate();
            }
        }

        /// <summary>How each pane of the active sheet measures cell locations, by pane index.</summary>
        public RangeLocationFlags[] PaneFlags
        {
            get
            {
                IWorksheetWindowInfo info = this.ActiveWorksheetWindowInfo;
                int count = info == null ? 1 : info.Panes.Count;
                if (count == 4)
                    return new RangeLocationFlags[] { RangeLocationFlags.FrozenRows | RangeLocationFlags.FrozenColumns, RangeLocationFlags.FrozenRows, RangeLocationFlags.FrozenColumns, RangeLocationFlags.None };
                if (count == 2)
                    return info.SplitColumns == 0
                        ? new RangeLocationFlags[] { RangeLocationFlags.FrozenRows, RangeLocationFlags.None }
                        : new RangeLocationFlags[] { RangeLocationFlags.FrozenColumns, RangeLocationFlags.None };
                return new RangeLocationFlags[] { RangeLocationFlags.None };
            }
        }

        /// <summary>Opens the Excel file into the view.</summary>
        public string ExcelFileName
        {
            set
            {
                this.ActiveWorkbook = Factory.GetWorkbookSet().Workbooks.Open(value);
                this.ReadHiddenCells();
            }
        }

        /// <summary>Reads the CSV file into a one-sheet workbook shown in the view.</summary>
        public string CSVFileName
        {
            set
            {
                CSVDocument document = new CSVDocument();
                if (!document.Load(value, false))
                    return;
                IWorkbook workbook = Factory.GetWorkbook();
                IRange cells = workbook.Worksheets[0].Cells;
                for (int row = 0; row < document.LineCount; row++)
                {
                    List<string> line = document[row];
                    for (int column = 0; column < line.Count; column++)
                        cells[row, column].Value = line[column];
                }
                this.ActiveWorkbook = workbook;
                this.ReadHiddenCells();
            }
        }

        /// <summary>Shows the rows and columns the workbook hides, or hides them again.</summary>
        public bool ShowHiddenCells
        {
            get { return this.showHiddenCells; }
            set
            {
                this.showHiddenCells = value;
                IWorkbookSet set = this.ActiveWorkbookSet;
                set.GetLock();
                try
                {
                    foreach (KeyValuePair<int, List<int>> pair in this.hiddenRowLists)
                    {
                        IRange cells = this.GetSheetCells(pair.Key);
                        foreach (int row in pair.Value)
                            cells[row, 0].EntireRow.Hidden = !value;
                    }
                    foreach (KeyValuePair<int, List<int>> pair in this.hiddenColLists)
                    {
                        IRange cells = this.GetSheetCells(pair.Key);
                        foreach (int column in pair.Value)
                            cells[0, column].EntireColumn.Hidden = !value;
                    }
                }
                finally
                {
                    set.ReleaseLock();
                }
                this.Invalidate();
            }
        }

        /// <summary>Notes, sheet by sheet, the rows and columns of the used range that the workbook hides.</summary>
        private void ReadHiddenCells()
        {
            this.hiddenRowLists = new Dictionary<int, List<int>>();
            this.hiddenColLists = new Dictionary<int, List<int>>();
            this.showHiddenCells = false;
            IWorkbookSet set = this.ActiveWorkbookSet;
            set.GetLock();
            try
            {
                IWorksheets worksheets = this.ActiveWorkbook.Worksheets;
                for (int i = 0; i < worksheets.Count; i++)
                {
                    IWorksheet sheet = worksheets[i];
                    IRange used = sheet.UsedRange;
                    List<int> rows = new List<int>();
                    List<int> columns = new List<int>();
                    for (int row = used.Row; row < used.Row + used.RowCount; row++)
                    {
                        if (sheet.Cells[row, 0].EntireRow.Hidden)
                            rows.Add(row);
                    }
                    for (int column = used.Column; column < used.Column + used.ColumnCount; column++)
                    {
                        if (sheet.Cells[0, column].EntireColumn.Hidden)
                            columns.Add(column);
                    }
                    this.hiddenRowLists[sheet.Index] = rows;
                    this.hiddenColLists[sheet.Index] = columns;
                }
            }
            finally
            {
                set.ReleaseLock();
            }
        }
        #endregion

        #region events
        private bool raise_BeforeAttrItemRemoving(string[] propertyIDList, string[] staticTextList)
        {
            BeforeAttrItemRemovingEventHandler handler = this.BeforeAttrItemRemoving;
            return handler == null || handler(propertyIDList, staticTextList);
        }

        private void raise_OverlappedByTracker(object sender, EventArgs e)
        {
            this.OverlappedByTracker?.Invoke(sender, e);
        }

        private void raise_EndFrameResize(object sender, EventArgs e)
        {
            this.EndFrameResize?.Invoke(sender, e);
        }

        /// <summary>A cell edit may begin unless the sheet is protected and the cell locked, or
        /// the cell lies in the main range while that is not allowed.</summary>
        protected override void OnCellBeginEdit(SpreadsheetGear.Windows.Forms.CellBeginEditEventArgs e)
        {
            base.OnCellBeginEdit(e);
            IRange cell = this.GetSelectedCell();
            if (cell != null && this.SheetProtect && cell.Locked)
            {
                e.Cancel = true;
                this.RequestCellEditInProtect?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (cell != null && !this.AllowCellEditInMainRange && this.ContainsMainRangeMulti(cell))
            {
                e.Cancel = true;
                return;
            }
            this.IsEditing = true;
            this.BeginCellEdit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>An edit ends when the selection leaves the cell.</summary>
        private void FinishCellEdit()
        {
            if (!this.IsEditing)
                return;
            this.IsEditing = false;
            this.EndCellEdit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Turns the tool tips of the item frames on or off.</summary>
        public void ActiveToolTip(bool isActive)
        {
            this.frameToolTip.Active = isActive;
        }

        /// <summary>Draws the frames of the active sheet over the cells, each pane in its own area.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.updateCount > 0)
                return;
            int sheetIndex = this.GetActiveSheetIndex();
            Rectangle[] areas = this.GetPaneAreas();
            RangeLocationFlags[] flags = this.PaneFlags;
            for (int pane = 0; pane < areas.Length && pane < flags.Length; pane++)
            {
                e.Graphics.SetClip(areas[pane]);
                this.RubberColor.Draw(e.Graphics, flags[pane]);
                foreach (DataLinkFrameData frame in this.FrameList.Frames)
                {
                    if (frame.SheetIndex == sheetIndex)
                        frame.Draw(e.Graphics, flags[pane]);
                }
            }
            e.Graphics.ResetClip();
        }

        #endregion

        #region sheets and cells
        public bool TryGetSheetNameList(Dictionary<int, string> sheetsDic)
        {
            return this.TryGetSheetNameList(sheetsDic, false);
        }

        public bool IsVisibleSheet(int index)
        {
            ISheets sheets = this.ActiveWorkbook.Sheets;
            return index >= 0 && index < sheets.Count && sheets[index].Visible == SheetVisibility.Visible;
        }

        /// <summary>The index of the sheet of that name; -1 if there is none.</summary>
        public int GetSheetIndex(string sheetName)
        {
            ISheet sheet = string.IsNullOrEmpty(sheetName) ? null : this.ActiveWorkbook.Sheets[sheetName];
            return sheet == null ? -1 : sheet.Index;
        }

        public string GetSheetName(int sheetIndex)
        {
            ISheets sheets = this.ActiveWorkbook.Sheets;
            return sheetIndex >= 0 && sheetIndex < sheets.Count ? sheets[sheetIndex].Name : "";
        }

        public int GetActiveSheetIndex()
        {
            ISheet sheet = this.ActiveSheet;
            return sheet == null ? -1 : sheet.Index;
        }

        /// <summary>All cells of the sheet; null if there is no such sheet.</summary>
        public IRange GetSheetCells(int sheetIndex)
        {
            IWorksheets worksheets = this.ActiveWorkbook.Worksheets;
            return sheetIndex >= 0 && sheetIndex < worksheets.Count ? worksheets[sheetIndex].Cells : null;
        }

        public IRange GetCell(int sheetindex, int row, int column)
        {
            return this.GetCell(sheetindex, row, column, true);
        }

        /// <summary>Selects the block of cells on the sheet (which becomes the active one).</summary>
        public bool SelectCell(int sheetIndex, int row, int column, int rowCount, int columnCount)
        {
            IRange cells = this.GetSheetCells(sheetIndex);
            if (cells == null || rowCount <= 0 || columnCount <= 0)
                return false;
            this.ActiveWorkbook.Worksheets[sheetIndex].Select();
            return this.SelectCell(cells[row, column, row + rowCount - 1, column + columnCount - 1]);
        }

        /// <summary>Scrolls the active sheet so the row and column stand at the top left.</summary>
        public void ScrollActiveSheet(int row, int column)
        {
            IWorksheetWindowInfo info = this.ActiveWorksheetWindowInfo;
            if (info == null)
                return;
            info.ScrollRow = row;
            info.ScrollColumn = column;
            this.Invalidate();
        }

        /// <summary>Column letters of a column index: 0 is A, 26 is AA.</summary>
        private static string ColumnLetters(int column)
        {
            string name = "";
            for (int number = column + 1; number > 0; number = (number - 1) / 26)
                name = (char)('A' + (number - 1) % 26) + name;
            return name;
        }

        /// <summary>The A1 name of the range's top left cell, such as "C5".</summary>
        public string GetCellNameByReferenceStyleA1(IRange range)
        {
            return range == null ? "" : ColumnLetters(range.Column) + (range.Row + 1).ToString();
        }

        /// <summary>The (merged) cell of the A1 name on the sheet; null for a name that is no cell.</summary>
        public IRange GetCellByReferenceStyleA1(int sheetIndex, string cellName)
        {
            IRange cells = this.GetSheetCells(sheetIndex);
            if (cells == null || string.IsNullOrEmpty(cellName))
                return null;
            try
            {
                IRange cell = cells[cellName];
                return cell == null ? null : this.GetCell(sheetIndex, cell.Row, cell.Column, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>The columns the (merged) cell at the row and column covers, each with its letters.</summary>
        public SortedList<int, string> GetColumnNameByReferenceStyleA1(int sheetIndex, int row, int column)
        {
            SortedList<int, string> names = new SortedList<int, string>();
            IRange cell = this.GetCell(sheetIndex, row, column, true);
            int first = cell == null ? column : cell.Column;
            int count = cell == null ? 1 : cell.ColumnCount;
            for (int i = first; i < first + count; i++)
                names[i] = ColumnLetters(i);
            if (!names.ContainsKey(column))
                names[column] = ColumnLetters(column);
            return names;
        }

        /// <summary>
        /// The setting with each range's sheet name mended: a range whose sheet name the workbook
        /// lacks takes the name of the sheet at its defined index; the warning flag is set then.
        /// </summary>
        public DataLinkExcelSetting ReviseSettingSheetName(DataLinkExcelSetting setting, ref bool isShowAddedSheetsWarning)
        {
            DataLinkExcelSetting revised = setting.Clone();
            List<DataLinkCellRange> ranges = new List<DataLinkCellRange>();
            ranges.Add(revised.CellRange.MainRange);
            ranges.AddRange(revised.CellRange.SubRange);
            foreach (DataLinkCellRange range in ranges)
            {
                DataLinkCellAddress cell = range == null ? null : range.LeftTopCell;
                if (cell == null || this.GetSheetIndex(cell.SheetName) >= 0)
                    continue;
                string name = this.GetSheetName(cell.DefinedSheetIndex);
                if (name.Length == 0)
                    continue;
                cell.SheetName = name;
                isShowAddedSheetsWarning = true;
            }
            return revised;
        }
        #endregion

        #region panes
        /// <summary>The areas of the active sheet's panes on the control, in pane index order.</summary>
        public Rectangle[] GetPaneAreas()
        {
            Rectangle client = this.ClientRectangle;
            IWorksheetWindowInfo info = this.ActiveWorksheetWindowInfo;
            if (info == null || info.Panes.Count <= 1)
                return new Rectangle[] { client };
            double splitX, splitY;
            this.RangeToLocation(info.SplitRows, info.SplitColumns, out splitX, out splitY, RangeLocationFlags.FrozenRows | RangeLocationFlags.FrozenColumns);
            int x = (int)splitX, y = (int)splitY;
            Rectangle top = Rectangle.FromLTRB(client.Left, client.Top, client.Right, y);
            Rectangle bottom = Rectangle.FromLTRB(client.Left, y, client.Right, client.Bottom);
            Rectangle left = Rectangle.FromLTRB(client.Left, client.Top, x, client.Bottom);
            Rectangle right = Rectangle.FromLTRB(x, client.Top, client.Right, client.Bottom);
            if (info.Panes.Count == 2)
                return info.SplitColumns == 0 ? new Rectangle[] { top, bottom } : new Rectangle[] { left, right };
            return new Rectangle[] { Rectangle.Intersect(top, left), Rectangle.Intersect(top, right), Rectangle.Intersect(bottom, left), Rectangle.Intersect(bottom, right) };
        }

        public bool ContainsPane(int paneIndex, Rectangle rectangle)
        {
            Rectangle[] areas = this.GetPaneAreas();
            return paneIndex >= 0 && paneIndex < areas.Length && areas[paneIndex].Contains(rectangle);
        }

        /// <summary>The cell at the point as the pane measures it, even beyond the pane's edge.</summary>
        public IRange GetRange(Point point, int sheetIndex, IPane pane)
        {
            IRange cells = this.GetSheetCells(sheetIndex);
            if (cells == null)
                return null;
            double row, column;
            this.LocationToRange(point.X, point.Y, out row, out column);
            return cells[Math.Max(0, (int)Math.Floor(row)), Math.Max(0, (int)Math.Floor(column))];
        }

        /// <summary>
        /// How far the range lies outside the rows and columns the pane shows: negative above or
        /// left of it, positive below or right of it, zero inside.
        /// </summary>
        public void GetRangeDirection(IRange range, IPane pane, ref int rowDirection, ref int columnDirection)
        {
            rowDirection = 0;
            columnDirection = 0;
            Rectangle[] areas = this.GetPaneAreas();
            if (range == null || pane == null || pane.Index >= areas.Length)
                return;
            Rectangle area = areas[pane.Index];
            double lastRow, lastColumn;
            this.LocationToRange(area.Right - 1, area.Bottom - 1, out lastRow, out lastColumn);
            if (range.Row < pane.ScrollRow)
                rowDirection = range.Row - pane.ScrollRow;
            else if (range.Row > (int)lastRow)
                rowDirection = range.Row - (int)lastRow;
            if (range.Column < pane.ScrollColumn)
                columnDirection = range.Column - pane.ScrollColumn;
            else if (range.Column > (int)lastColumn)
                columnDirection = range.Column - (int)lastColumn;
        }
        #endregion

        #region cell range frames
        public string CreateSubRangeFrameID(int index)
        {
            return "CellRange.Sub" + index.ToString();
        }

        public void AddMainRangeFrame(int sheetIndex, int row, int column, int width, int height)
        {
            this.RemoveMainRangeFrame();
            this.FrameList.Add(new DataLinkCellRangeFrame(this, MainRangeID, sheetIndex, row, column, width, height, Color.Blue));
            this.Invalidate();
        }

        public void AddSubRangeFrame(string frameID, int sheetIndex, int row, int column, int width, int height)
        {
            DataLinkCellRangeFrame frame = new DataLinkCellRangeFrame(this, frameID, sheetIndex, row, column, width, height, Color.RoyalBlue);
            frame.Index = this.FrameList.GetSubCellRangeFrames().Length;
            // A sub range holds whole parts of the main range's size along the direction the
            // entities run.
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            if (main != null)
            {
                if (!this.IsDirLeftRight)
                    frame.PartsHeight = main.Height;
                else
                    frame.PartsWidth = main.Width;
            }
            this.FrameList.Add(frame);
            this.Invalidate();
        }

        public void RemoveMainRangeFrame()
        {
            DataLinkFrameData main = this.FrameList.GetMainCellRangeFrame();
            if (main != null)
                this.FrameList.Remove(main);
            this.Invalidate();
        }

        public void RemoveSubRangeFrames()
        {
            foreach (DataLinkCellRangeFrame frame in this.FrameList.GetSubCellRangeFrames())
                this.FrameList.Remove(frame);
            this.rubberSubRangeFrame = null;
            this.Invalidate();
        }

        public void RemoveFrame(string frameID)
        {
            DataLinkFrameData frame = this.FrameList.GetFrameData(frameID);
            if (frame != null)
                this.FrameList.Remove(frame);
            this.Invalidate();
        }

        /// <summary>Numbers the sub ranges again 0, 1, ... in their order, renaming their frames and item copies.</summary>
        public void RenumberIndexOfSubRanges()
        {
            List<DataLinkCellRangeFrame> subs = new List<DataLinkCellRangeFrame>(this.FrameList.GetSubCellRangeFrames());
            subs.Sort((a, b) => a.Index.CompareTo(b.Index));
            for (int i = 0; i < subs.Count; i++)
            {
                subs[i].Index = i;
                subs[i].ID = this.CreateSubRangeFrameID(i);
            }
            this.UpdateAttrItems();
            this.UpdateStaticItems();
        }

        /// <summary>The sub range with the highest index; the main range if there is none.</summary>
        public DataLinkCellRangeFrame GetLastRangeFrame()
        {
            DataLinkCellRangeFrame last = this.FrameList.GetMainCellRangeFrame();
            foreach (DataLinkCellRangeFrame frame in this.FrameList.GetSubCellRangeFrames())
            {
                if (last == null || last.MainRange || frame.Index > last.Index)
                    last = frame;
            }
            return last;
        }

        /// <summary>Puts the "+" button on the last range frame only.</summary>
        public void CreateAddAreaOnLastRange()
        {
            DataLinkCellRangeFrame last = this.GetLastRangeFrame();
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            if (main != null)
                main.RemoveAddArea();
            foreach (DataLinkCellRangeFrame frame in this.FrameList.GetSubCellRangeFrames())
                frame.RemoveAddArea();
            if (last == null)
                return;
            using (Graphics graphics = this.CreateGraphics())
            {
                last.CreateAddArea(graphics);
            }
            this.Invalidate();
        }

        /// <summary>Whether the first sub range follows straight on from the main range.</summary>
        public bool IsMainRangeConnectSubRange()
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            DataLinkCellRangeFrame sub = this.FrameList.GetCellRangeFrame(this.CreateSubRangeFrameID(0));
            if (main == null || sub == null || main.SheetIndex != sub.SheetIndex)
                return false;
            if (!this.IsDirLeftRight)
                return sub.Column == main.Column && sub.Row == main.Row + main.Height;
            return sub.Row == main.Row && sub.Column == main.Column + main.Width;
        }

        /// <summary>The sub range being drawn with the mouse; null when none is.</summary>
        public DataLinkCellRangeFrame GetRubberSubRangeFrame()
        {
            return this.rubberSubRangeFrame;
        }

        /// <summary>Stops drawing a new sub range.</summary>
        public void TerminateAddSubRangeFrame()
        {
            if (this.rubberSubRangeFrame == null)
                return;
            this.rubberSubRangeFrame = null;
            this.Invalidate();
        }

        /// <summary>Makes the selected cells the main range, after clearing every frame; false
        /// when nothing usable is selected.</summary>
        public bool SetDataLinkCellRange()
        {
            IRange selection = this.GetSelectedCell();
            if (selection == null || selection.IsEntireRows || selection.IsEntireColumns)
                return false;
            this.ClearFrame();
            this.RestoreAllOriginalStaticItems();
            this.AddMainRangeFrame(selection.Worksheet.Index, selection.Row, selection.Column, selection.ColumnCount, selection.RowCount);
            this.CreateAddAreaOnLastRange();
            return true;
        }

        /// <summary>Removes every frame.</summary>
        public void ClearFrame()
        {
            foreach (DataLinkFrameData frame in this.FrameList.Frames)
                this.FrameList.Remove(frame);
            this.attrItemPropertyIDs.Clear();
            this.rubberSubRangeFrame = null;
            this.Invalidate();
        }

        private bool InMainRange(int sheetIndex, int row, int column, int width, int height)
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            return main != null && main.SheetIndex == sheetIndex
                && row >= main.Row && column >= main.Column
                && row + height <= main.Row + main.Height && column + width <= main.Column + main.Width;
        }

        /// <summary>Whether the range is one block of cells inside the main range.</summary>
        public bool ContainsMainRangeSingle(IRange range)
        {
            return range != null && range.AreaCount == 1 && this.ContainsMainRangeMulti(range);
        }

        /// <summary>Whether every block of the range lies inside the main range.</summary>
        public bool ContainsMainRangeMulti(IRange range)
        {
            if (range == null || range.AreaCount == 0)
                return false;
            for (int i = 0; i < range.AreaCount; i++)
            {
                IRange area = range.GetArea(i);
                if (!this.InMainRange(area.Worksheet.Index, area.Row, area.Column, area.ColumnCount, area.RowCount))
                    return false;
            }
            return true;
        }

        public bool IsSelectedCellInMainRangeFrame()
        {
            return this.ContainsMainRangeMulti(this.RangeSelection);
        }

        /// <summary>
        /// Clips the block of cells to the main range; false if they share no cell. The block's
        /// size along the direction the entities run (rows when isVertical) is kept as far as it fits.
        /// </summary>
        public bool NormalizeRangeInMainRangeFrame(int sheetIndex, ref int row, ref int column, ref int rowCount, ref int columnCount, bool isVertical)
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            if (main == null || main.SheetIndex != sheetIndex || !main.Intersected(row, column, columnCount, rowCount))
                return false;
            int top = Math.Max(row, main.Row);
            int left = Math.Max(column, main.Column);
            int bottom = Math.Min(row + rowCount, main.Row + main.Height);
            int right = Math.Min(column + columnCount, main.Column + main.Width);
            bool changed = top != row || left != column || bottom - top != rowCount || right - left != columnCount;
            row = top;
            column = left;
            rowCount = bottom - top;
            columnCount = right - left;
            return changed;
        }
        #endregion

        #region attribute items
        private DataLinkAttrItemFrame NewAttrItemFrame(string id, string propertyID, int sheetIndex, int row, int column, int width, int height, bool inMainRange)
        {
            DataLinkAttrItemFrame frame = new DataLinkAttrItemFrame(this, id, sheetIndex, row, column, width, height, Color.Green);
            frame.PropertyID = propertyID;
            frame.InMainRange = inMainRange;
            frame.CanMove = inMainRange;
            return frame;
        }

        /// <summary>Puts the attribute item on the (merged) cell at the row and column of the main range.</summary>
        public void AddAttrItemInMainRangeFrame(string propertyID, int sheetIndex, int row, int column)
        {
            Size size = this.GetCellSize(sheetIndex, row, column);
            this.AddAttrItemInMainRangeFrame(propertyID, sheetIndex, row, column, Math.Max(1, size.Width), Math.Max(1, size.Height));
        }

        public void AddAttrItemInMainRangeFrame(string propertyID, int sheetIndex, int row, int column, int width, int height)
        {
            DataLinkFrameData old = this.FrameList.GetFrameData(propertyID);
            if (old != null)
                this.FrameList.Remove(old);
            DataLinkAttrItemFrame frame = this.NewAttrItemFrame(propertyID, propertyID, sheetIndex, row, column, width, height, true);
            frame.Index = this.FrameList.AttrItemFrames.Length;
            Size cells = this.GetMultiCellSize(sheetIndex, this.GetSheetCells(sheetIndex)[row, column, row + height - 1, column + width - 1]);
            frame.CellSizeInMerge = new Size(Math.Max(1, cells.Width), Math.Max(1, cells.Height));
            this.FrameList.Add(frame);
            this.Invalidate();
        }

        private string SubItemID(DataLinkCellRangeFrame sub, string propertyID)
        {
            return sub.ID + "/" + propertyID;
        }

        /// <summary>Copies the main range's item into the sub range (every sub range when null) at the same offset.</summary>
        public void AddAttrItemsInSubRangeFrame(string propertyID, DataLinkCellRangeFrame subRangeFrame)
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            DataLinkAttrItemFrame item = this.FrameList.GetAttrItemFrame(propertyID);
            if (main == null || item == null)
                return;
            DataLinkCellRangeFrame[] subs = subRangeFrame != null ? new DataLinkCellRangeFrame[] { subRangeFrame } : this.FrameList.GetSubCellRangeFrames();
            foreach (DataLinkCellRangeFrame sub in subs)
            {
                string id = this.SubItemID(sub, propertyID);
                DataLinkFrameData old = this.FrameList.GetFrameData(id);
                if (old != null)
                    this.FrameList.Remove(old);
                DataLinkAttrItemFrame copy = this.NewAttrItemFrame(id, propertyID, sub.SheetIndex, sub.Row + item.Row - main.Row, sub.Column + item.Column - main.Column, item.Width, item.Height, false);
                copy.CellSizeInMerge = item.CellSizeInMerge;
                copy.ToolTipText = item.ToolTipText;
                copy.Color = Color.LightGreen;
                this.FrameList.Add(copy);
            }
            this.Invalidate();
        }

        /// <summary>Builds the sub ranges' copies of every attribute item again from the main range.</summary>
        public void UpdateAttrItems()
        {
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
            {
                if (!frame.InMainRange)
                    this.FrameList.Remove(frame);
            }
            foreach (string propertyID in this.attrItemPropertyIDs.Keys)
                this.AddAttrItemsInSubRangeFrame(propertyID, null);
        }

        public void AddElBoardLinkInRangeFrame(int sheetIndex, int row, int column, int width, int height, string nameText)
        {
            this.AddAttrItemInMainRangeFrame("ElBoardLink", sheetIndex, row, column, width, height);
            this.FrameList.GetAttrItemFrame("ElBoardLink").ToolTipText = nameText;
        }

        /// <summary>Whether the two properties may share a cell: some coexistence group holds both.</summary>
        public bool CanCoexistPropertyIDs(string propertyID1, string propertyID2)
        {
            if (this.CoexistPropertyIDsList == null)
                return false;
            foreach (StringCollection group in this.CoexistPropertyIDsList)
            {
                if (group.Contains(propertyID1) && group.Contains(propertyID2))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the attribute item on the selected cells of the main range. Item frames the new one
        /// would cover (and may not share a cell with) are removed first, once the handler agrees;
        /// their IDs are added to removedIDs. False when the selection is outside the main range or
        /// the removal is refused.
        /// </summary>
        public bool SetDataLinkAttrItemRange(string propertyID, bool isUserDefined, bool isOutToExcel, string text, List<string> removedIDs)
        {
            IRange selection = this.GetSelectedCell();
            if (selection == null || !this.ContainsMainRangeSingle(selection))
                return false;
            int sheetIndex = selection.Worksheet.Index;
            List<string> overlapped = new List<string>();
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
            {
                if (frame.InMainRange && frame.PropertyID != propertyID && frame.SheetIndex == sheetIndex
                    && frame.Intersected(selection.Row, selection.Column, selection.ColumnCount, selection.RowCount)
                    && !this.CanCoexistPropertyIDs(frame.PropertyID, propertyID))
                    overlapped.Add(frame.PropertyID);
            }
            List<string> staticTexts = new List<string>();
            List<int> staticIndexes = new List<int>();
            foreach (DataLinkStaticItemFrame item in this.GetStaticItemsInMainRangeFrame())
            {
                if (item.SheetIndex == sheetIndex && item.Intersected(selection.Row, selection.Column, selection.ColumnCount, selection.RowCount))
                {
                    staticTexts.Add(item.ModifiedValue);
                    staticIndexes.Add(item.TextIndex);
                }
            }
            if (!this.raise_BeforeAttrItemRemoving(overlapped.ToArray(), staticTexts.ToArray()))
                return false;
            foreach (string id in overlapped)
            {
                this.RemoveDataLinkAttrItemRange(id);
                if (removedIDs != null && !removedIDs.Contains(id))
                    removedIDs.Add(id);
            }
            foreach (int index in staticIndexes)
                this.RemoveStaticItems(index);
            if (overlapped.Count > 0)
                this.AttrItemRemoved?.Invoke(overlapped.ToArray());
            this.RemoveDataLinkAttrItemRange(propertyID);
            this.AddAttrItemInMainRangeFrame(propertyID, sheetIndex, selection.Row, selection.Column, selection.ColumnCount, selection.RowCount);
            if (text != null)
                this.FrameList.GetAttrItemFrame(propertyID).ToolTipText = text;
            this.attrItemPropertyIDs[propertyID] = false;
            this.AddAttrItemsInSubRangeFrame(propertyID, null);
            return true;
        }

        /// <summary>Removes the attribute item from the main range and the sub ranges.</summary>
        public void RemoveDataLinkAttrItemRange(string propertyID)
        {
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
            {
                if (frame.PropertyID == propertyID)
                    this.FrameList.Remove(frame);
            }
            this.attrItemPropertyIDs.Remove(propertyID);
            this.Invalidate();
        }

        public void ClearDataLinkAttrItemRanges()
        {
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
                this.FrameList.Remove(frame);
            this.attrItemPropertyIDs.Clear();
            this.Invalidate();
        }

        /// <summary>The cells of the attribute item in the main range; null if it is not placed.</summary>
        public IRange GetAttrItemCellRange(string propertyID)
        {
            DataLinkAttrItemFrame frame = this.FrameList.GetAttrItemInMainRangeFrame(propertyID);
            IRange cells = frame == null ? null : this.GetSheetCells(frame.SheetIndex);
            return cells == null ? null : cells[frame.Row, frame.Column, frame.Row + frame.Height - 1, frame.Column + frame.Width - 1];
        }

        /// <summary>The main range's attribute items that share a cell with the range.</summary>
        public List<DataLinkAttrItemFrame> GetAttrItemInMainRangeFrames(int sheetIndex, IRange range)
        {
            List<DataLinkAttrItemFrame> list = new List<DataLinkAttrItemFrame>();
            if (range == null)
                return list;
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
            {
                if (frame.InMainRange && frame.SheetIndex == sheetIndex && frame.Intersected(range.Row, range.Column, range.ColumnCount, range.RowCount))
                    list.Add(frame);
            }
            return list;
        }

        public bool IsExistSelectCellAttrItemInMainRangeFrame()
        {
            IRange selection = this.RangeSelection;
            return selection != null && this.GetAttrItemInMainRangeFrames(selection.Worksheet.Index, selection).Count > 0;
        }

        /// <summary>Highlights the item of the property alone.</summary>
        public void ActiveAttrItems(string propertyID)
        {
            this.ActiveAttrItems(new string[] { propertyID });
        }

        /// <summary>Highlights no item.</summary>
        public void ActiveAttrItems()
        {
            this.ActiveAttrItems(new string[0]);
        }

        /// <summary>Highlights the items of the properties alone; true when every one of them is placed on a single cell.</summary>
        public bool ActiveAttrItems(ICollection<string> propertyIDs)
        {
            bool isAllSingle = propertyIDs.Count > 0;
            foreach (string key in new List<string>(this.attrItemPropertyIDs.Keys))
                this.attrItemPropertyIDs[key] = propertyIDs.Contains(key);
            foreach (string propertyID in propertyIDs)
            {
                DataLinkAttrItemFrame frame = this.FrameList.GetAttrItemInMainRangeFrame(propertyID);
                if (frame == null || !frame.IsSize1x1)
                    isAllSingle = false;
            }
            this.Invalidate();
            return isAllSingle;
        }

        /// <summary>Selects the cells of the property's item in the main range.</summary>
        public void ActiveCellInAttrItemOfMainRangeFrame(string propertyID)
        {
            DataLinkAttrItemFrame frame = this.FrameList.GetAttrItemInMainRangeFrame(propertyID);
            if (frame != null)
                this.SelectCell(frame.SheetIndex, frame.Row, frame.Column, frame.Height, frame.Width);
        }

        /// <summary>
        /// The values under an item that spans N cells along one line, entity by entity: for the
        /// item in the main range and its copy in each sub range, the texts of its N cells.
        /// </summary>
        public string[][] GetAttrItemValuesFor1xN(string propertyID)
        {
            List<string[]> values = new List<string[]>();
            foreach (DataLinkAttrItemFrame frame in this.FrameList.AttrItemFrames)
            {
                if (frame.PropertyID != propertyID)
                    continue;
                Size[] sizes = frame.GetCellSizeListFor1xN();
                string[] line = new string[sizes.Length];
                int row = frame.Row, column = frame.Column;
                for (int i = 0; i < sizes.Length; i++)
                {
                    line[i] = this.GetCellValue(this.GetCell(frame.SheetIndex, row, column, true));
                    if (!this.IsDirLeftRight)
                        column += sizes[i].Width;
                    else
                        row += sizes[i].Height;
                }
                values.Add(line);
            }
            return values.ToArray();
        }
        #endregion

        #region static items
        private string StaticItemID(DataLinkCellRangeFrame range, int textIndex)
        {
            return range.ID + "/StaticItem." + textIndex.ToString();
        }

        /// <summary>Writes the frame's text into its cell, keeping what the cell held first; false if the cell is locked on a protected sheet.</summary>
        private bool WriteStaticText(DataLinkStaticItemFrame frame)
        {
            IRange cell = this.GetCell(frame.SheetIndex, frame.Row, frame.Column, true);
            if (cell == null || (this.SheetProtect && cell.Locked))
                return false;
            Tuple<int, int, int> key = Tuple.Create(frame.SheetIndex, cell.Row, cell.Column);
            if (!this.originalStaticTexts.ContainsKey(key))
                this.originalStaticTexts[key] = cell.Value;
            cell.Value = frame.ModifiedValue;
            this.staticItemCells[frame.ID] = key;
            return true;
        }

        /// <summary>Gives the cell the frame wrote into its first text back.</summary>
        private void RestoreStaticText(DataLinkStaticItemFrame frame)
        {
            Tuple<int, int, int> key;
            if (!this.staticItemCells.TryGetValue(frame.ID, out key))
                return;
            this.staticItemCells.Remove(frame.ID);
            this.RestoreStaticText(key.Item1, key.Item2, key.Item3);
        }

        private void RestoreStaticText(int sheetIndex, int row, int column)
        {
            Tuple<int, int, int> key = Tuple.Create(sheetIndex, row, column);
            object value;
            if (!this.originalStaticTexts.TryGetValue(key, out value))
                return;
            IRange cells = this.GetSheetCells(sheetIndex);
            if (cells != null)
                cells[row, column].Value = value;
            this.originalStaticTexts.Remove(key);
        }

        /// <summary>Puts the static text on the (merged) cell of the main range; isFail is set
        /// when the text could not be written into the cell.</summary>
        public void AddStaticItemInMainRangeFrame(string text, int sheetIndex, int textIndex, int row, int column, ref bool isFail)
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            IRange cell = this.GetCell(sheetIndex, row, column, true);
            if (main == null || cell == null)
            {
                isFail = true;
                return;
            }
            DataLinkStaticItemFrame frame = new DataLinkStaticItemFrame(this, this.StaticItemID(main, textIndex), sheetIndex, cell.Row, cell.Column, cell.ColumnCount, cell.RowCount, Color.DarkOrange);
            frame.TextIndex = textIndex;
            frame.BackupText = this.GetCellValue(cell);
            frame.ModifiedValue = text;
            frame.InMainRange = true;
            frame.CanMove = true;
            isFail = !this.WriteStaticText(frame);
            this.FrameList.Add(frame);
            this.Invalidate();
        }

        /// <summary>Copies the static item of the main range into every sub range at the same offset.</summary>
        public void AddStaticItemsInSubRangeFrame(int textIndex)
        {
            DataLinkCellRangeFrame main = this.FrameList.GetMainCellRangeFrame();
            DataLinkStaticItemFrame item = main == null ? null : this.FrameList.GetFrameData(this.StaticItemID(main, textIndex)) as DataLinkStaticItemFrame;
            if (item == null)
                return;
            foreach (DataLinkCellRangeFrame sub in this.FrameList.GetSubCellRangeFrames())
            {
                DataLinkStaticItemFrame old = this.FrameList.GetFrameData(this.StaticItemID(sub, textIndex)) as DataLinkStaticItemFrame;
                if (old != null)
                {
                    this.RestoreStaticText(old);
                    this.FrameList.Remove(old);
                }
                int row = sub.Row + item.Row - main.Row;
                int column = sub.Column + item.Column - main.Column;
                DataLinkStaticItemFrame copy = new DataLinkStaticItemFrame(this, this.StaticItemID(sub, textIndex), sub.SheetIndex, row, column, item.Width, item.Height, Color.Orange);
                copy.TextIndex = textIndex;
                copy.BackupText = this.GetCellValue(this.GetCell(sub.SheetIndex, row, column, true));
                copy.ModifiedValue = item.ModifiedValue;
                this.WriteStaticText(copy);
                this.FrameList.Add(copy);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Moves the texts of main range items that were moved into their new cells, and builds
        /// the sub ranges' copies of every static item again from the main range.
        /// </summary>
        public void UpdateStaticItems()
        {
            foreach (DataLinkStaticItemFrame frame in this.FrameList.StaticItemFrames)
            {
                if (!frame.InMainRange)
                {
                    this.RestoreStaticText(frame);
                    this.FrameList.Remove(frame);
                }
                else
                {
                    Tuple<int, int, int> key;
                    if (this.staticItemCells.TryGetValue(frame.ID, out key) && !key.Equals(Tuple.Create(frame.SheetIndex, frame.Row, frame.Column)))
                    {
                        this.RestoreStaticText(frame);
                        this.WriteStaticText(frame);
                    }
                }
            }
            foreach (DataLinkStaticItemFrame frame in this.GetStaticItemsInMainRangeFrame())
                this.AddStaticItemsInSubRangeFrame(frame.TextIndex);
        }

        public DataLinkStaticItemFrame[] GetStaticItemsInMainRangeFrame()
        {
            return Array.FindAll(this.FrameList.StaticItemFrames, f => f.InMainRange);
        }

        /// <summary>Removes the static item of the index everywhere, giving the cells back their texts.</summary>
        public void RemoveStaticItems(int textIndex)
        {
            foreach (DataLinkStaticItemFrame frame in this.FrameList.StaticItemFrames)
            {
                if (frame.TextIndex != textIndex)
                    continue;
                this.RestoreStaticText(frame);
                this.FrameList.Remove(frame);
            }
            this.Invalidate();
        }

        /// <summary>Removes every static item frame; the texts stay in the cells.</summary>
        public void ClearStaticItemRanges()
        {
            foreach (DataLinkStaticItemFrame frame in this.FrameList.StaticItemFrames)
                this.FrameList.Remove(frame);
            this.Invalidate();
        }

        /// <summary>Gives every cell a static item was written into its first text back.</summary>
        public void RestoreAllOriginalStaticItems()
        {
            foreach (Tuple<int, int, int> key in new List<Tuple<int, int, int>>(this.originalStaticTexts.Keys))
                this.RestoreStaticText(key.Item1, key.Item2, key.Item3);
            this.staticItemCells.Clear();
            this.Invalidate();
        }

        /// <summary>Makes each filled cell of the selection in the main range a static item with its text.</summary>
        public void SetStaticItemRange()
        {
            IRange selection = this.RangeSelection;
            if (!this.ContainsMainRangeMulti(selection))
                return;
            int textIndex = 0;
            foreach (DataLinkStaticItemFrame frame in this.FrameList.StaticItemFrames)
                textIndex = Math.Max(textIndex, frame.TextIndex + 1);
            bool created = false;
            for (int a = 0; a < selection.AreaCount; a++)
            {
                IRange area = selection.GetArea(a);
                int sheetIndex = area.Worksheet.Index;
                for (int row = area.Row; row < area.Row + area.RowCount; row++)
                {
                    for (int column = area.Column; column < area.Column + area.ColumnCount; column++)
                    {
                        IRange cell = this.GetCell(sheetIndex, row, column, true);
                        if (cell == null || cell.Row != row || cell.Column != column)
                            continue;
                        string text = this.GetCellValue(cell);
                        if (text.Length == 0 || this.FrameList.GetFrameData(sheetIndex, row, column, 1, 1).Length > 1)
                            continue;
                        bool isFail = false;
                        this.AddStaticItemInMainRangeFrame(text, sheetIndex, textIndex, row, column, ref isFail);
                        this.AddStaticItemsInSubRangeFrame(textIndex);
                        textIndex++;
                        created = true;
                    }
                }
            }
            if (created)
                this.StaticItemCreated?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region area and group frames
        public void AddAreaRangeFrame(int sheetIndex, int row, int column, int width, int height)
        {
            this.ClearAreaRangeFrame();
            this.FrameList.Add(new DataLinkAreaRangeFrame { View = this, ID = AreaRangeID, SheetIndex = sheetIndex, Row = row, Column = column, Width = width, Height = height, Color = Color.Purple });
            this.Invalidate();
        }

        public void ClearAreaRangeFrame()
        {
            DataLinkAreaRangeFrame frame = this.FrameList.GetAreaRangeFrame();
            if (frame != null)
                this.FrameList.Remove(frame);
            this.Invalidate();
        }

        public void AddGroupForAreaFrame(int sheetIndex, int row, int column, int width, int height)
        {
            this.ClearGroupForAreaFrame();
            this.FrameList.Add(new DataLinkGroupForAreaRangeFrame { View = this, ID = GroupForAreaRangeID, SheetIndex = sheetIndex, Row = row, Column = column, Width = width, Height = height, Color = Color.Magenta });
            this.Invalidate();
        }

        public void ClearGroupForAreaFrame()
        {
            DataLinkGroupForAreaRangeFrame frame = this.FrameList.GetGroupForAreaRangeFrame();
            if (frame != null)
                this.FrameList.Remove(frame);
            this.Invalidate();
        }

        /// <summary>
        /// Where the room (area) line and, with floors, the floor (group) line go for count cells
        /// at the block given: the lines just before it (above it, or left of it when the entities
        /// run left to right), room first, as x = column, y = row; only those that lie in the main range.
        /// </summary>
        public Rectangle[] GetAreaRangeFrameRectangles(int row, int column, int width, int height, bool isUseFloor)
        {
            int sheetIndex = this.GetActiveSheetIndex();
            List<Rectangle> list = new List<Rectangle>();
            int lines = isUseFloor ? 2 : 1;
            for (int i = 1; i <= lines; i++)
            {
                Rectangle rect = !this.IsDirLeftRight
                    ? new Rectangle(column, row - i, width, 1)
                    : new Rectangle(column - i, row, 1, height);
                if (this.InMainRange(sheetIndex, rect.Y, rect.X, rect.Width, rect.Height))
                    list.Add(rect);
            }
            return list.ToArray();
        }

        /// <summary>Puts the part count on the selected cells and the room (and floor) lines before them.</summary>
        public void SetPartsCountRanges(bool isUseFloor, List<string> removedIDs)
        {
            IRange selection = this.GetSelectedCell();
            if (selection == null || !this.SetDataLinkAttrItemRange("DataLink.Count", false, true, null, removedIDs))
                return;
            DataLinkAttrItemFrame count = this.FrameList.GetAttrItemFrame("DataLink.Count");
            Size cells = this.GetMultiCellSize(count.SheetIndex, selection);
            count.CellSizeInMerge = new Size(Math.Max(1, cells.Width), Math.Max(1, cells.Height));
            if (!this.IsDirLeftRight)
                count.FixWidthOnCanMove = true;
            else
                count.FixHeightOnCanMove = true;
            Rectangle[] rectangles = this.GetAreaRangeFrameRectangles(count.Row, count.Column, count.Width, count.Height, isUseFloor);
            this.ClearAreaRangeFrame();
            this.ClearGroupForAreaFrame();
            if (rectangles.Length > 0)
                this.AddAreaRangeFrame(count.SheetIndex, rectangles[0].Y, rectangles[0].X, rectangles[0].Width, rectangles[0].Height);
            if (rectangles.Length > 1)
                this.AddGroupForAreaFrame(count.SheetIndex, rectangles[1].Y, rectangles[1].X, rectangles[1].Width, rectangles[1].Height);
        }

        public void ClearPartsCountRanges()
        {
            this.RemoveDataLinkAttrItemRange("DataLink.Count");
            this.ClearAreaRangeFrame();
            this.ClearGroupForAreaFrame();
        }
        #endregion
    }
}
