/*
 * Holds a chart as a grid of cells (a list of rows, each a list of cells) together with its row
 * and column sizes, a default cell style, its placement (base point, vector and normal) and,
 * optionally, a linked spreadsheet workbook with its data-link state. The grid is built by
 * CreateChart, by Read, or by the Excel entry points, which pick a range and hand it to
 * CreateChartByExcel. Clone, Read and Write cover the same fields. Whether a workbook is present
 * decides whether the data-link state is copied or stored at all, and whether cells are stored in
 * their CSV form. Several collections are created lazily by their getters and are kept by Read
 * only when non-empty.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Entities.General
{
    [Serializable]
    public partial class ChartForm
    {
        public const double MinimumHeight = 1.0;

        public const double MinimumWidth = 1.0;

        private const double SymbolMargin = 0.25;

        private const double SymbolInterval = 0.3;

        private const double SymbolRatio = 1.5;

        /// <summary>
        /// Origin of the form, persisted under "BasePoint" and copied by Clone.
        /// </summary>
        private Math.Point basePoint;

        /// <summary>
        /// Together with normal this gives YVector, which is their cross product.
        /// </summary>
        private Math.Point vector;

        private Math.Point normal;

        private bool scaling;

        /// <summary>
        /// Display scales start at 1.0 in the constructor and are only stored, copied and restored
        /// in this file; nothing shown here reads them for drawing.
        /// </summary>
        private double displayScaleX;

        private double displayScaleY;

        /// <summary>
        /// Starts at 1.0 and has only a getter, so in the code shown it changes only through Read
        /// or Clone.
        /// </summary>
        private double scaleByCommand;

        /// <summary>
        /// Indexed as cells[row][column]. CreateChart, Clone and Read build it so that its shape
        /// equals rows.Count by columns.Count, and the indexers rely on that shape only loosely
        /// because they bounds-check every level.
        /// </summary>
        private List<List<ChartCell>> cells;

        private ChartRows rows;

        private ChartColumns columns;

        private ChartCellStyle defaultCellStyle;

        /// <summary>
        /// Excluded from binary serialization. Write stores it instead as workbook bytes under
        /// "WorkBook". Its presence switches Clone, Read and Write into the mode that also handles
        /// the data-link fields and the CSV cell form.
        /// </summary>
        [NonSerialized]
        private IWorkbook workBook = null;

        [NonSerialized]
        private DataLinkSetting dataLinkSetting = null;

        /// <summary>
        /// Read keeps this second setting only when its Name is non-empty, so it stays null for
        /// forms written without one.
        /// </summary>
        [NonSerialized]
        private DataLinkSetting orgDataLinkSetting = null;

        /// <summary>
        /// The sheet name, top-left cell and size of the part of the workbook the chart shows.
        /// WorkBookRange and the page-number properties read it.
        /// </summary>
        [NonSerialized]
        private DataLinkCellRange displayWorkBookRange = null;

        private List<ChartDataLinkElBoardsInfo> elBoardsInfoList = null;

        /// <summary>
        /// Keyed by entity ID; each value maps a range index to the board IDs read for it, as
        /// rebuilt in Read from comma-separated ID strings.
        /// </summary>
        private Dictionary<uint, UInt32CollectionDictionary> elBoardInCellRangeDic = null;

        private DataLinkWorksheetCopyManager worksheetCopyManager = null;

        private DataLinkShapeManager shapeManager = null;

        /// <summary>
        /// Unlike the other data-link fields, this is cloned, read and written whether or not a
        /// workbook is present.
        /// </summary>
        private DataLinkElBoardCircuitTypeListMultiCols circuitTypes = null;

        /// <summary>
        /// This value and elBoardClassificationID have no setters. In this file they change only
        /// through Read or Clone, and both are persisted only when a workbook exists.
        /// </summary>
        private bool workBookOverwriteMode = false;

        private uint elBoardClassificationID = 0;

        private bool rowHeightFixed = false;

        [NonSerialized]
        private bool isSuspendUpdateDisplayText = false;

        /// <summary>
        /// Has only a getter here, and only Clone copies it, so its value comes from code outside
        /// this file.
        /// </summary>
        [NonSerialized]
        private bool isUpdateDisplayTextInSuspend = false;

        public Math.Point BasePoint
        {
            get { return this.basePoint; }
            set
            {
                if (this.basePoint == value)
                {
                    return;
                }

                this.basePoint = value;
            }
        }

        public Math.Point Vector
        {
            get { return this.vector; }
            set
            {
                if (this.vector == value)
                {
                    return;
                }

                this.vector = value;
            }
        }

        public Math.Point Normal
        {
            get { return this.normal; }
            set
            {
                if (this.normal == value)
                {
                    return;
                }

                this.normal = value;
            }
        }

        /// <summary>
        /// Not stored. It is recomputed on every read from Normal and Vector, so it follows changes
        /// to either.
        /// </summary>
        public Math.Point YVector
        {
            get { return Math.Point.Cross(this.normal, this.vector); }
        }

        public bool Scaling
        {
            get { return this.scaling; }
            set { this.scaling = value; }
        }

        /// <summary>
        /// The get_ form of the cell indexers, as the chart commands call it.
        /// </summary>
        public ChartCell get_Cells(int rowIndex, int columnIndex)
        {
            return this[rowIndex, columnIndex];
        }

        /// <summary>
        /// Same lookup through an address. It returns null in the same out-of-range cases as the
        /// row/column indexer.
        /// </summary>
        public ChartCell get_Cells(ChartCellAddress cellAddress)
        {
            return this[cellAddress];
        }

        public ChartCell this[ChartCellAddress cellAddress]
        {
            get { return this[cellAddress.RowIndex, cellAddress.ColumnIndex]; }
        }

        /// <summary>
        /// Never throws on bad indexes. It returns null when the grid is null, the row is out of
        /// range or null, or the column is out of range. On a 3 by 4 grid, both [3,0] and [0,4]
        /// give null, so callers must null-check the result.
        /// </summary>
        public ChartCell this[int rowIndex, int columnIndex]
        {
            get
            {
                if (this.cells == null)
                {
                    return null;
                }

                if (rowIndex < 0 || rowIndex >= this.cells.Count)
                {
                    return null;
                }

                if (this.cells[rowIndex] == null)
                {
                    return null;
                }

                if (columnIndex < 0 || columnIndex >= this.cells[rowIndex].Count)
                {
                    return null;
                }

                return this.cells[rowIndex][columnIndex];
            }
        }

        public ChartRows Rows
        {
            get { return this.rows; }
        }

        public ChartColumns Columns
        {
            get { return this.columns; }
        }

        public ChartCellStyle DefaultCellStyle
        {
            get { return this.defaultCellStyle; }
        }

        /// <summary>
        /// Recomputed on every call as the sum of all column widths, for example 10 + 20 + 5 = 35.
        /// It is 0.0 when there are no columns.
        /// </summary>
        public double Width
        {
            get
            {
                double width = 0.0;

                for (int index = 0; index < this.columns.Count; ++index)
                {
                    width = this.columns.get_Width(index) + width;
                }

                return width;
            }
        }

        /// <summary>
        /// Sum of all row heights, recomputed on every call. It is 0.0 for an empty grid.
        /// </summary>
        public double Height
        {
            get
            {
                double height = 0.0;

                for (int index = 0; index < this.rows.Count; ++index)
                {
                    height = this.rows.get_Height(index) + height;
                }

                return height;
            }
        }

        /// <summary>
        /// Assigning a workbook here does not touch displayWorkBookRange or the data-link settings,
        /// so WorkBookRange stays null until a display range is set.
        /// </summary>
        public IWorkbook WorkBook
        {
            get { return this.workBook; }
            set { this.workBook = value; }
        }

        public SpreadsheetGear.IRange WorkBookRange
        {
            // Null unless both a workbook and a display range are set.
            get
            {
                if (this.workBook != null)
                {
                    if (this.displayWorkBookRange != null)
                    {
                        // The last two arguments are the inclusive bottom-right position, so with
                        // a top-left of row 2, column 1 and 3 rows by 4 columns the range spans
                        // rows 2 to 4 and columns 1 to 4.
                        return this.workBook.Worksheets[this.displayWorkBookRange.SheetName].Cells[this.displayWorkBookRange.LeftTopCell.Row, this.displayWorkBookRange.LeftTopCell.Column, this.displayWorkBookRange.RowCount + this.displayWorkBookRange.LeftTopCell.Row - 1, this.displayWorkBookRange.ColumnCount + this.displayWorkBookRange.LeftTopCell.Column - 1];
                    }
                }

                return null;
            }
        }

        public DataLinkSetting DataLinkSetting
        {
            get
            {
                return this.dataLinkSetting;
            }
        }

        public DataLinkSetting OrgDataLinkSetting
        {
            get
            {
                return this.orgDataLinkSetting;
            }
        }

        public bool RowHeightFixed
        {
            get { return this.rowHeightFixed; }
            set { this.rowHeightFixed = value; }
        }

        public bool WorkBookOverwriteMode
        {
            get
            {
                return this.workBookOverwriteMode;
            }
        }

        /// <summary>
        /// 1-based position of the displayed sheet within the list from GetDataLinkUsedSheetNames.
        /// With the list [A, B, C] and sheet B displayed, the result is 2. It falls back to 1 when
        /// the list is null or does not contain the sheet.
        /// </summary>
        public int DataLinkPageNo
        {
            get
            {
                List<string> sheetNames = this.GetDataLinkUsedSheetNames();
                if (sheetNames != null)
                {
                    if (sheetNames.Contains(this.displayWorkBookRange.SheetName))
                    {
                        return sheetNames.IndexOf(this.displayWorkBookRange.SheetName) + 1;
                    }
                }

                return 1;
            }
        }

        /// <summary>
        /// Same 1-based lookup, but against GetDataLinkSheetNames instead of the used-sheet list,
        /// so the two page numbers can differ for the same sheet.
        /// </summary>
        public int DataLinkDisplayPageNo
        {
            get
            {
                List<string> sheetNames = this.GetDataLinkSheetNames();
                if (sheetNames != null)
                {
                    if (sheetNames.Contains(this.displayWorkBookRange.SheetName))
                    {
                        return sheetNames.IndexOf(this.displayWorkBookRange.SheetName) + 1;
                    }
                }

                return 1;
            }
        }

        /// <summary>
        /// Null when no display range has been set.
        /// </summary>
        public string DataLinkDisplaySheetName
        {
            get
            {
                var range = this.displayWorkBookRange;
                if (range == null)
                {
                    return null;
                }

                return range.SheetName;
            }
        }

        public SpreadsheetGear.IWorksheet DataLinkDisplayWorksheet
        {
            get
            {
                return this.workBook.Worksheets[this.DataLinkDisplaySheetName];
            }
        }

        public uint ElBoardClassificationID
        {
            get { return this.elBoardClassificationID; }
        }

        /// <summary>
        /// Created empty on first access, so this getter never returns null. Clone and Write still
        /// test the field itself and treat a null field and an empty list alike.
        /// </summary>
        public List<ChartDataLinkElBoardsInfo> ElBoardsInfoList
        {
            get
            {
                if (this.elBoardsInfoList == null)
                {
                    this.elBoardsInfoList = new List<ChartDataLinkElBoardsInfo>();
                }

                return this.elBoardsInfoList;
            }
        }

        public Dictionary<uint, UInt32CollectionDictionary> ElBoardInCellRangeDic
        {
            get
            {
                if (this.elBoardInCellRangeDic == null)
                {
                    this.elBoardInCellRangeDic = new Dictionary<uint, UInt32CollectionDictionary>();
                }

                return this.elBoardInCellRangeDic;
            }
        }

        /// <summary>
        /// Created on first access. Write writes the manager whenever the field is non-null, so
        /// merely reading this property makes an empty manager get written; Read then drops it
        /// again because it is empty.
        /// </summary>
        public DataLinkWorksheetCopyManager WorksheetCopyManager
        {
            get
            {
                if (this.worksheetCopyManager == null)
                {
                    this.worksheetCopyManager = new DataLinkWorksheetCopyManager();
                }

                return this.worksheetCopyManager;
            }
        }

        /// <summary>
        /// Lazily created in the same way as WorksheetCopyManager. Read keeps a loaded manager only
        /// when its Count is positive.
        /// </summary>
        public DataLinkShapeManager ShapeManager
        {
            get
            {
                if (this.shapeManager == null)
                {
                    this.shapeManager = new DataLinkShapeManager();
                }

                return this.shapeManager;
            }
        }

        public double ScaleByCommand
        {
            get { return this.scaleByCommand; }
        }

        public bool SuspendUpdateDisplayText
        {
            get { return this.isSuspendUpdateDisplayText; }
            set { this.isSuspendUpdateDisplayText = value; }
        }

        public bool UpdateDisplayTextInSuspend
        {
            get { return this.isUpdateDisplayTextInSuspend; }
        }

        /// <summary>
        /// Leaves the grid empty, with no rows or columns, and sets all three scales to 1.0. Rows,
        /// columns and the default style are given this form as their owner. The placement points
        /// keep their default values.
        /// </summary>
        public ChartForm()
        {
            this.cells = new List<List<ChartCell>>();
            this.rows = new ChartRows(this);
            this.columns = new ChartColumns(this);
            this.defaultCellStyle = new ChartCellStyle(this, true);
            this.displayScaleX = 1.0d;
            this.displayScaleY = 1.0d;
            this.scaleByCommand = 1.0d;
        }

        /// <summary>
        /// Builds a new form and copies into it, so the clone's rows, columns, cells and style
        /// belong to the clone rather than to this form. It assumes this.cells matches rows.Count
        /// by columns.Count, because it indexes this.cells by those counts.
        /// </summary>
        public ChartForm Clone()
        {
            var form = new ChartForm();
            form.basePoint = this.basePoint;
            form.vector = this.vector;
            form.normal = this.normal;
            form.scaling = this.scaling;
            form.displayScaleX = this.displayScaleX;
            form.displayScaleY = this.displayScaleY;
            form.scaleByCommand = this.scaleByCommand;

            form.rows.Copy(this.rows);
            form.columns.Copy(this.columns);

            // All row lists are created first so that the next loop can index form.cells[rId]
            // directly.
            for (int rId = 0; rId < this.rows.Count; ++rId)
            {
                form.cells.Add(new List<ChartCell>());
            }

            for (int rId = 0; rId < this.rows.Count; ++rId)
            {
                for (int cId = 0; cId < this.columns.Count; ++cId)
                {
                    // Each cell is constructed with the new form and its own row and column, and
                    // only its contents are copied from the source cell.
                    form.cells[rId].Add(new ChartCell(form, rId, cId));
                    form.cells[rId][cId].Copy(this.cells[rId][cId]);
                }
            }

            // The cloned style is reparented to the new form with SetParent.
            var cs = this.defaultCellStyle.Clone();
            form.defaultCellStyle = cs;
            cs.SetParent(form);

            // The workbook is copied by saving it as macro-enabled Open XML and reopening the
            // bytes in a new workbook set. The clone therefore gets its own workbook instead of
            // sharing this one's reference. If the in-memory path throws, the same format goes
            // through a temporary stream, which is deleted afterwards.
            if (this.workBook != null)
            {
                ParallelProcessing.Start();
                try
                {
                    var bytesArray = this.workBook.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);

                    var workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
                    form.workBook = workbookSet.Workbooks.OpenFromMemory(bytesArray);
                }
                catch (Exception) // 例外が発生する場合はファイルを使用します
                {
                    var st = Temporary.CreateStream();
                    this.workBook.SaveToStream(st, SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);
                    var workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
                    form.workBook = workbookSet.Workbooks.OpenFromStream(st);
                    Temporary.DeleteStream(st);
                }
                ParallelProcessing.End();

                // All data-link state is copied only inside this block. A source that has no
                // workbook but has settings or board data yields a clone where those fields are
                // null.
                var setting = this.dataLinkSetting;
                if (setting != null)
                {
                    form.dataLinkSetting = setting.Clone();
                }

                var orgSetting = this.orgDataLinkSetting;
                if (orgSetting != null)
                {
                    form.orgDataLinkSetting = orgSetting.Clone();
                }

                var workBookRange = this.displayWorkBookRange;
                if (workBookRange != null)
                {
                    form.displayWorkBookRange = workBookRange.Clone();
                }

                if (this.elBoardsInfoList != null)
                {
                    form.elBoardsInfoList = new List<ChartDataLinkElBoardsInfo>();
                    foreach (var elBdInfo in this.elBoardsInfoList)
                    {
                        form.elBoardsInfoList.Add(elBdInfo.Clone());
                    }
                }

                if (this.elBoardInCellRangeDic != null)
                {
                    form.elBoardInCellRangeDic = new Dictionary<uint, UInt32CollectionDictionary>();
                    foreach (var elBoardId in this.elBoardInCellRangeDic.Keys)
                    {
                        form.elBoardInCellRangeDic[elBoardId] = this.elBoardInCellRangeDic[elBoardId].Clone();
                    }
                }

                var worksheetCopyMgr = this.worksheetCopyManager;
                if (worksheetCopyMgr != null)
                {
                    form.worksheetCopyManager = worksheetCopyMgr.Clone();
                }

                var shapeMgr = this.shapeManager;
                if (shapeMgr != null)
                {
                    form.shapeManager = shapeMgr.Clone();
                }

                form.workBookOverwriteMode = this.workBookOverwriteMode;
                form.elBoardClassificationID = this.elBoardClassificationID;
            }

            // Circuit types are copied independently of the workbook, matching Read and Write.
            var types = this.circuitTypes;
            if (types != null)
            {
                form.circuitTypes = types.Clone();
            }

            form.rowHeightFixed = this.rowHeightFixed;

            // The suspend flags are copied so that the clone starts in the same display-text
            // suspend state.
            form.isSuspendUpdateDisplayText = this.isSuspendUpdateDisplayText;
            form.isUpdateDisplayTextInSuspend = this.isUpdateDisplayTextInSuspend;

            return form;
        }

        /// <summary>
        /// Restores what Write stored, under the same keys and prefixes. Cells are appended to
        /// this.cells without clearing it first, so this is meant for a form whose grid is still
        /// empty, as after the constructor. The workbook is read first because its presence decides
        /// which keys follow and which cell format is used.
        /// </summary>
        public void Read(DictionaryReader reader)
        {
            object bytesArray = null;
            string sheetPrefix = null;
            reader.ReadPoint("BasePoint", ref this.basePoint);
            reader.ReadPoint("Vector", ref this.vector);
            reader.ReadPoint("Normal", ref this.normal);
            reader.ReadBoolean("Scaling", ref this.scaling);
            reader.ReadDouble("ScaleX", ref this.displayScaleX);
            reader.ReadDouble("ScaleY", ref this.displayScaleY);
            reader.ReadDouble("ScaleByCmd", ref this.scaleByCommand);

            bytesArray = null;
            reader.ReadObject("WorkBook", ref bytesArray);

            // Any stored value that is not a byte array leaves workBook unchanged, which is null
            // on a fresh form. In that case the whole data-link block below is skipped.
            var bytes = (bytesArray as byte[]);

            if (bytes != null)
            {
                var workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
                this.workBook = workbookSet.Workbooks.OpenFromMemory(bytes);
            }

            if (this.workBook != null)
            {
                // A display range is created and read whenever a workbook exists, even if Write
                // skipped "DispRange" because the range was null.
                var displayRange = new DataLinkCellRange();
                this.displayWorkBookRange = displayRange;
                displayRange.Read("DispRange", reader);

                // Entry prefixes are "ElBoardsInfo" plus the index plus a dot, for example
                // "ElBoardsInfo2.". A count of 0 leaves the field null, and the getter creates the
                // list later.
                int elboardInfoCount = 0;
                reader.ReadInt32("ElBoardsInfo.Count", ref elboardInfoCount);
                if (elboardInfoCount > 0)
                {
                    this.elBoardsInfoList = new List<ChartDataLinkElBoardsInfo>();
                    for (int idx = 0; idx < elboardInfoCount; ++idx)
                    {
                        var dic = new ChartDataLinkElBoardsInfo();
                        sheetPrefix = "ElBoardsInfo" + idx + ".";
                        dic.Read(sheetPrefix, reader);
                        this.elBoardsInfoList.Add(dic);
                    }
                }

                elboardInfoCount = 0;
                reader.ReadInt32("ElBoardInCellRange.Count", ref elboardInfoCount);
                // Keys nest as, for example, "ElBoardInCellRange.0.EntID" and
                // "ElBoardInCellRange.0.Ranges", and for range 1 "ElBoardInCellRange.0.1.Idx" and
                // "ElBoardInCellRange.0.1.BoardIDs". An entity ID of 0 causes that entity's ranges
                // to be skipped entirely.
                if (elboardInfoCount > 0)
                {
                    this.elBoardInCellRangeDic = new Dictionary<uint, UInt32CollectionDictionary>();
                    for (int idx = 0; idx < elboardInfoCount; ++idx)
                    {
                        sheetPrefix = string.Format("ElBoardInCellRange.{0}", idx);
                        uint entId = 0;
                        reader.ReadID(sheetPrefix + ".EntID", ref entId);
                        if (entId != 0)
                        {
                            this.elBoardInCellRangeDic[entId] = new UInt32CollectionDictionary();
                            var rangeCount = 0;
                            reader.ReadInt32(sheetPrefix + ".Ranges", ref rangeCount);
                            for (int rangeIdx = 0; rangeIdx < rangeCount; ++rangeIdx)
                            {
                                var rangeLabel = string.Format("{0}.{1}", sheetPrefix, rangeIdx);
                                var rangeKey = 0;
                                reader.ReadInt32(rangeLabel + ".Idx", ref rangeKey);
                                var boardIdsStr = "";
                                reader.ReadString(rangeLabel + ".BoardIDs", ref boardIdsStr);
                                // Board IDs are a comma-separated list, and pieces that fail
                                // uint.TryParse are dropped. "12,,x,7" adds 12 and 7. An empty
                                // string splits into one empty piece, so no board is added and
                                // that range key never appears.
                                var convertedStrs = boardIdsStr.Split(new char[] { ',' });
                                for (int boardIdIdx = 0; boardIdIdx < convertedStrs.Length; ++boardIdIdx)
                                {
                                    uint boardId;
                                    if (uint.TryParse(convertedStrs[boardIdIdx], out boardId))
                                    {
                                        this.elBoardInCellRangeDic[entId].Add((uint)rangeKey, boardId);
                                    }
                                }
                            }
                        }
                    }
                }

                // The managers use the prefixes "" and "ShapeManager.", the same as Write. They
                // are kept only when they loaded something, so an absent section leaves the field
                // null.
                var worksheetCopyMgr = new DataLinkWorksheetCopyManager();
                worksheetCopyMgr.Read("", reader);
                if (!(worksheetCopyMgr.IsEmpty))
                {
                    this.worksheetCopyManager = worksheetCopyMgr;
                }

                var shapeMgr = new DataLinkShapeManager();
                shapeMgr.Read("ShapeManager.", reader);
                if (shapeMgr.Count > 0)
                {
                    this.shapeManager = shapeMgr;
                }

                // The main setting is always assigned when a workbook exists, even if Write stored
                // none. The "org." copy is kept only when it has a name.
                var setting = new DataLinkSetting();
                this.dataLinkSetting = setting;
                setting.Read("", reader);

                var origSetting = new DataLinkSetting();
                origSetting.Read("org.", reader);
                if (!(string.IsNullOrEmpty(origSetting.Name)))
                {
                    this.orgDataLinkSetting = origSetting;
                }

                reader.ReadBoolean("WorkBookOverwriteMode", ref this.workBookOverwriteMode);
                reader.ReadUInt32("ElBoardClassificationID", ref this.elBoardClassificationID);
            }

            // Read outside the workbook block because Write stores it unconditionally. It is kept
            // only when at least one entry was loaded.
            var types = new DataLinkElBoardCircuitTypeListMultiCols();
            types.Read("CircuitTypes", reader);
            if (types.Count > 0)
            {
                this.circuitTypes = types;
            }

            // Rows and columns must be read before the cells, because their counts give the grid
            // size used by the loops below.
            this.rows.Read(reader);
            this.columns.Read(reader);

            for (int rId = 0; rId < this.rows.Count; ++rId)
            {
                this.cells.Add(new List<ChartCell>());
            }

            for (int rId = 0; rId < this.rows.Count; ++rId)
            {
                for (int cId = 0; cId < this.columns.Count; ++cId)
                {
                    this.cells[rId].Add(new ChartCell(this, rId, cId));
                    // The cell format follows the same workBook test that Write used. Since the
                    // workbook was restored first, the two sides agree.
                    if (this.workBook != null)
                    {
                        this.cells[rId][cId].ReadCSV(reader);
                    }
                    else
                    {
                        this.cells[rId][cId].Read(reader);
                    }
                }
            }

            // The row-height flag and the default style come last, in the same order as Write.
            reader.ReadBoolean("RowHeightFixed", ref this.rowHeightFixed);

            this.defaultCellStyle.Read("", reader);
        }

        /// <summary>
        /// Mirrors Read. Every key and prefix here must stay in step with Read, and the data-link
        /// block is written only when a workbook exists.
        /// </summary>
        public void Write(DictionaryWriter writer)
        {
            writer.WritePoint("BasePoint", this.basePoint);
            writer.WritePoint("Vector", this.vector);
            writer.WritePoint("Normal", this.normal);
            writer.WriteBoolean("Scaling", this.scaling);
            writer.WriteDouble("ScaleX", this.displayScaleX);
            writer.WriteDouble("ScaleY", this.displayScaleY);
            writer.WriteDouble("ScaleByCmd", this.scaleByCommand);
            if (this.workBook != null)
            {
                // The workbook is saved as macro-enabled Open XML bytes, the same format Clone
                // uses, and Read reopens it from these bytes.
                var bytes = this.workBook.SaveToMemory(SpreadsheetGear.FileFormat.OpenXMLWorkbookMacroEnabled);
                writer.WriteObject("WorkBook", bytes);
                var displayRange = this.displayWorkBookRange;
                if (displayRange != null)
                {
                    displayRange.Write("DispRange", writer);
                }

                // A count of 0 is written when the list is null, so Read always finds a count.
                var elBoardsInfoList = this.elBoardsInfoList;
                if (elBoardsInfoList != null)
                {
                    int elboardInfoCount = elBoardsInfoList.Count;
                    writer.WriteInt32("ElBoardsInfo.Count", elboardInfoCount);
                    for (int idx = 0; idx < elboardInfoCount; ++idx)
                    {
                        var sheetPrefix = "ElBoardsInfo" + idx + ".";
                        this.elBoardsInfoList[idx].Write(sheetPrefix, writer);
                    }
                }
                else
                {
                    writer.WriteInt32("ElBoardsInfo.Count", 0);
                }

                var elBoardInCellRangeDic = this.elBoardInCellRangeDic;
                if (elBoardInCellRangeDic != null)
                {
                    int elboardInfoCount = elBoardInCellRangeDic.Count;
                    writer.WriteInt32("ElBoardInCellRange.Count", elboardInfoCount);
                    // The entity index and each entity's range index are only positions used to
                    // build keys. The entity ID and range key are written explicitly, so
                    // dictionary enumeration order does not affect what Read rebuilds.
                    int idx = 0;
                    foreach (var entityId in this.elBoardInCellRangeDic.Keys)
                    {
                        var sheetPrefix = string.Format("ElBoardInCellRange.{0}", idx);
                        idx += 1;
                        writer.WriteID(sheetPrefix + ".EntID", entityId);
                        var rangeDic = this.elBoardInCellRangeDic[entityId];
                        int rangeCount = rangeDic.Count;
                        writer.WriteInt32(sheetPrefix + ".Ranges", rangeCount);
                        int index = 0;
                        foreach (var rangeKey in rangeDic.Keys)
                        {
                            var rangeSheetPrefix = string.Format("{0}.{1}", sheetPrefix, index);
                            index += 1;
                            writer.WriteInt32(rangeSheetPrefix + ".Idx", (int)rangeKey);
                            // Board IDs are joined with commas, for example {12, 7} becomes
                            // "12,7", which Read splits and parses back.
                            var boardIdsStr = string.Join(",", rangeDic[rangeKey].ToArray());
                            writer.WriteString(rangeSheetPrefix + ".BoardIDs", boardIdsStr);
                        }
                    }
                }
                else
                {
                    writer.WriteInt32("ElBoardInCellRange.Count", 0);
                }

                var worksheetCopyMgr = this.worksheetCopyManager;
                if (worksheetCopyMgr != null)
                {
                    worksheetCopyMgr.Write("", writer);
                }

                var shapeMgr = this.shapeManager;
                if (shapeMgr != null)
                {
                    shapeMgr.Write("ShapeManager.", writer);
                }

                var setting = this.dataLinkSetting;
                if (setting != null)
                {
                    setting.Write("", writer);
                }

                var orgSetting = this.orgDataLinkSetting;
                if (orgSetting != null)
                {
                    orgSetting.Write("org.", writer);
                }

                writer.WriteBoolean("WorkBookOverwriteMode", this.workBookOverwriteMode);
                writer.WriteUInt32("ElBoardClassificationID", this.elBoardClassificationID);
            }

            // Written regardless of the workbook, matching Read.
            var types = this.circuitTypes;
            if (types != null)
            {
                types.Write("CircuitTypes", writer);
            }
            this.rows.Write(writer);
            this.columns.Write(writer);

            // Iterates the actual shape of this.cells, while Read rebuilds from rows.Count by
            // columns.Count. The two agree only while the grid shape matches those counts.
            for (int rId = 0; rId < this.cells.Count; ++rId)
            {
                for (int cId = 0; cId < this.cells[rId].Count; ++cId)
                {
                    if (this.workBook != null)
                    {
                        this.cells[rId][cId].WriteCSV(writer);
                    }
                    else
                    {
                        this.cells[rId][cId].Write(writer);
                    }
                }
            }

            writer.WriteBoolean("RowHeightFixed", this.rowHeightFixed);
            this.defaultCellStyle.Write("", writer);
        }

        /// <summary>
        /// Empties only the grid and its row and column lists. Placement, scales, the default
        /// style, the workbook and the data-link state are untouched.
        /// </summary>
        public void RemoveAll()
        {
            this.rows.Clear();
            this.columns.Clear();
            this.cells.Clear();
        }

        /// <summary>
        /// Discards the current grid and builds a new one of fresh cells. Counts below 1 are raised
        /// to 1, so (0, 3) gives 1 row by 3 columns. Columns are added only during the first row's
        /// pass so that each is added once. It always returns true.
        /// </summary>
        public bool CreateChart(int rowCount, int columnCount)
        {
            this.RemoveAll();

            rowCount = rowCount >= 1 ? rowCount : 1;
            columnCount = columnCount >= 1 ? columnCount : 1;

            for (int index = 0; index < rowCount; ++index)
            {
                this.rows.Add();
                this.cells.Add(new List<ChartCell>());
            }

            for (int rowIdx = 0; rowIdx < rowCount; ++rowIdx)
            {
                for (int colIdx = 0; colIdx < columnCount; ++colIdx)
                {
                    if (rowIdx == 0)
                    {
                        this.columns.Add();
                    }
                    this.cells[rowIdx].Add(new ChartCell(this, rowIdx, colIdx));
                }
            }

            return true;
        }

        /// <summary>
        /// The sheet is taken from the setting's main cell range. When the setting has cell ranges,
        /// the sheet's "Print_Area" named range is tried first, and any exception there is treated
        /// as no range. Otherwise the sheet's used range is used. It returns false when no range
        /// can be found.
        /// </summary>
        public bool CreateChartByExcelFirstSheet(Database database, IWorkbook workBook, DataLinkSetting dataLinkSetting, DataLinkKeyCategorize searchResults, bool overwriteMode, uint elBoardClsID, DataLinkSetting orgDataLinkSetting, bool isNoCreate)
        {
            if (workBook == null)
            {
                return false;
            }

            var sheetName = dataLinkSetting.ExcelSetting.CellRange.MainRange.SheetName;
            SpreadsheetGear.IRange range = null;
            try
            {
                if (dataLinkSetting != null && dataLinkSetting.ExcelSetting != null && dataLinkSetting.ExcelSetting.CellRange.Count > 0)
                {
                    var name_PrintArea = "Print_Area";
                    range = workBook.Worksheets[sheetName].Cells[name_PrintArea];
                }
            }
            catch (Exception)
            {
                range = null;
            }

            if (range == null)
            {
                if (workBook.Worksheets[sheetName] != null)
                {
                    range = workBook.Worksheets[sheetName].UsedRange;
                }
                if (range == null)
                {
                    return false;
                }
            }

            // The chosen range and all other arguments go unchanged to CreateChartByExcel, which
            // decides the result.
            return this.CreateChartByExcel(database, workBook, range, dataLinkSetting, searchResults, overwriteMode, elBoardClsID, orgDataLinkSetting, isNoCreate);
        }

        /// <summary>
        /// Same range choice as CreateChartByExcelFirstSheet, but on the named sheet, and the print
        /// area is tried only when that sheet exists. A null or empty name falls back to
        /// CreateChartByExcelFirstSheet, which uses the sheet from the setting's main range.
        /// </summary>
        public bool CreateChartByExcelSpecifySheet(Database database, IWorkbook workBook, DataLinkSetting dataLinkSetting, DataLinkKeyCategorize searchResults, bool overwriteMode, string sheetName, uint elBoardClsID, DataLinkSetting orgDataLinkSetting, bool isNoCreate)
        {
            if (workBook == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(sheetName))
            {
                return this.CreateChartByExcelFirstSheet(database, workBook, dataLinkSetting, searchResults, overwriteMode, elBoardClsID, orgDataLinkSetting, isNoCreate);
            }

            SpreadsheetGear.IRange range = null;
            try
            {
                if (dataLinkSetting != null && dataLinkSetting.ExcelSetting != null && dataLinkSetting.ExcelSetting.CellRange.Count > 0)
                {
                    if (workBook.Worksheets[sheetName] != null)
                    {
                        var name_PrintArea = "Print_Area";
                        range = workBook.Worksheets[sheetName].Cells[name_PrintArea];
                    }
                }
            }
            catch (Exception)
            {
                range = null;
            }

            if (range == null)
            {
                if (workBook.Worksheets[sheetName] != null)
                {
                    range = workBook.Worksheets[sheetName].UsedRange;
                }
                if (range == null)
                {
                    return false;
                }
            }

            return this.CreateChartByExcel(database, workBook, range, dataLinkSetting, searchResults, overwriteMode, elBoardClsID, orgDataLinkSetting, isNoCreate);
        }
    }
}
