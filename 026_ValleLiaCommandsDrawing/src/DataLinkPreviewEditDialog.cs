/*
 * Previews data-link output in an embedded SpreadsheetGear view, lets the user edit the marked
 * cells, and pushes those edits back through the RequestSaveExcel and RequestLoadExcel events.
 * Selecting a type or an electric-board class raises RequestSaveExcel to produce temporary
 * workbook files. Each file is backed up once and loaded into the view. The active sheet then gets
 * blue editable frames and pale reference frames, built from the setting's cell ranges.
 * Double-click edits and Delete mark the type dirty; switching away or closing asks whether to
 * apply them, and Update saves the view and raises RequestLoadExcel. The public BatchArgs field is
 * the shared channel that the handlers of both events read and fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Tools.DataLink;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using DpiHelper = ValleLia.Application.DpiHelper;
using TaskStatus = System.Threading.Tasks.TaskStatus;

namespace ValleLia.Commands.Drawing;

public partial class DataLinkPreviewEditDialog : Form
{
    /// <summary>
    /// Per-type state held as a combo item: the setting, the temporary workbook files produced for
    /// it keyed by class ID (0 when no board classes apply), and whether the preview has unapplied
    /// edits.
    /// </summary>
    private class TypeItem
    {
        /// <summary>
        /// Set by cell edits and Delete, and cleared when the update runs or the user leaves the
        /// type or class; it drives the Update button and the apply prompt.
        /// </summary>
        public bool IsDirty;

        private DataLinkSetting setting;

        private DataLinkBatchSaveInfoDict saveInfoDict;

        public DataLinkSetting DataLinkSetting => setting;

        public DataLinkBatchSaveInfoDict SaveInfoDict => saveInfoDict;

        public TypeItem(DataLinkSetting setting)
        {
            this.setting = setting;
            saveInfoDict = new DataLinkBatchSaveInfoDict();
        }

        /// <summary>
        /// Deletes the temporary file of one class and blanks its Filename. With keepDict the entry
        /// stays so the class remains known and can be regenerated, otherwise it is removed.
        /// Unknown IDs are ignored.
        /// </summary>
        public void DeleteFile(uint elClassID, bool keepDict)
        {
            if (saveInfoDict.ContainsKey(elClassID))
            {
                Temporary.DeleteFile(saveInfoDict[elClassID].Filename);
                saveInfoDict[elClassID].Filename = "";
                if (!keepDict)
                {
                    saveInfoDict.Remove(elClassID);
                }
            }
        }

        /// <summary>
        /// Deletes every temporary file of the type and empties the dictionary, which makes the
        /// next RunDatalinkSave request fresh files.
        /// </summary>
        public void DeleteFiles()
        {
            foreach (DataLinkBatchSaveInfo value in saveInfoDict.Values)
            {
                Temporary.DeleteFile(value.Filename);
            }
            saveInfoDict.Clear();
        }

        /// <summary>
        /// Replaces this item's setting and save info with clones of the source's and copies its
        /// dirty flag.
        /// </summary>
        public void Copy(TypeItem source)
        {
            setting = source.setting.Clone();
            saveInfoDict = source.saveInfoDict.Clone();
            IsDirty = source.IsDirty;
        }

        /// <summary>
        /// Builds a new item and lets Copy swap in clones, so the setting reference passed to the
        /// constructor is not kept.
        /// </summary>
        public TypeItem Clone()
        {
            TypeItem typeItem = new TypeItem(setting);
            typeItem.Copy(this);
            return typeItem;
        }

        /// <summary>
        /// Returns the setting name; the type combo shows it and CurrentType matches against it.
        /// </summary>
        public override string ToString()
        {
            string name = setting.Name;
            GC.KeepAlive(this);
            return name;
        }
    }

    /// <summary>
    /// Names the type and class being left, so an update started from a selection change works on
    /// them instead of on the new selection; FlatButtonUpdate_ButtonClick also treats its presence
    /// as a Recreate.
    /// </summary>
    private class UpdateButtonClickArgs : EventArgs
    {
        private TypeItem item;

        private uint elClassID;

        public TypeItem ChangingTypeItem => item;

        public uint ChangingElClassID => elClassID;

        public UpdateButtonClickArgs(TypeItem item, uint elClassID)
        {
            this.item = item;
            this.elClassID = elClassID;
        }
    }

    /// <summary>
    /// Passed when the type handler is called directly; Reload false regenerates files without
    /// loading them into the view, while ordinary events count as Reload true.
    /// </summary>
    private class TypeSelectedArgs : EventArgs
    {
        private bool reload;

        public bool Reload => reload;

        public TypeSelectedArgs(bool reload)
        {
            this.reload = reload;
        }
    }

    private partial class BackupFileDict : Dictionary<uint, string>
    {
        /// <summary>
        /// Keeps a copy of the original file of a class the first time it is opened, so Undo can
        /// put it back. A class already backed up keeps its first copy.
        /// </summary>
        public void Backup(DataLinkSetting setting, uint elClassID, string filename)
        {
            if (ContainsKey(elClassID) || string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename))
            {
                return;
            }
            // The backup takes the extension of the setting's Excel path, not that of the file
            // being copied.
            string backup = Temporary.CreateFileName(System.IO.Path.GetExtension(setting.ExcelFilePath).TrimStart('.'));
            System.IO.File.Copy(filename, backup, true);
            this[elClassID] = backup;
        }

        /// <summary>
        /// Writes the backed-up original of a class back over its file; the backup stays until Discard.
        /// </summary>
        public void Undo(uint elClassID, string filename)
        {
            if (ContainsKey(elClassID) && !string.IsNullOrEmpty(filename) && System.IO.File.Exists(this[elClassID]))
            {
                // Overwrites the working file with the backup, so the edits saved into that file
                // are lost; the backup remains for another Undo.
                System.IO.File.Copy(this[elClassID], filename, true);
            }
        }

        /// <summary>
        /// Drops one class's backup so the next Backup call records the file as it is at that time.
        /// </summary>
        public void Discard(uint elClassID)
        {
            if (ContainsKey(elClassID))
            {
                Temporary.DeleteFile(this[elClassID]);
                Remove(elClassID);
            }
        }

        /// <summary>
        /// Deletes all backup copies; called on type change and on close.
        /// </summary>
        public void Discard()
        {
            foreach (string value in Values)
            {
                Temporary.DeleteFile(value);
            }
            Clear();
        }
    }

    /// <summary>
    /// A framed cell or block in the preview, tied either to a property ID or to the board-link
    /// setting; Color and Width decide how its frame is drawn.
    /// </summary>
    private abstract class CellInfo
    {
        private IRange range;

        private string propertyID;

        private DataLinkElBoardLink elboardLink;

        public IRange Range => range;

        public string PropertyID => propertyID;

        public DataLinkElBoardLink ElBoardLink => elboardLink;

        public abstract System.Drawing.Color Color { get; }

        public abstract float Width { get; }

        /// <summary>
        /// Used by work cells, which carry neither a property ID nor a link.
        /// </summary>
        protected CellInfo(IRange range)
        {
            this.range = range;
            propertyID = "";
            elboardLink = null;
        }

        public CellInfo(IRange range, DataLinkElBoardLink elboardLink)
        {
            this.range = range;
            propertyID = "";
            this.elboardLink = elboardLink;
        }

        public CellInfo(IRange range, string propertyID)
        {
            this.range = range;
            // A null property ID is stored as empty, so the tooltip code can test it with
            // IsNullOrEmpty.
            this.propertyID = string.IsNullOrEmpty(propertyID) ? "" : propertyID;
            elboardLink = null;
        }

        /// <summary>
        /// Exact match on sheet name, top-left cell and size, unlike CellFrameCollection.Contains,
        /// which accepts any frame enclosing the cell.
        /// </summary>
        public bool IsSameCell(IRange cell)
        {
            bool result = cell.Worksheet.Name == range.Worksheet.Name && cell.Column == range.Column && cell.Row == range.Row && cell.ColumnCount == range.ColumnCount && cell.RowCount == range.RowCount;
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Frame around a cell the user may change: blue and three units wide. Double-click, Delete and
    /// the arrow cursor act only inside these frames.
    /// </summary>
    private class EditableCellInfo : CellInfo
    {
        public override System.Drawing.Color Color
        {
            get
            {
                System.Drawing.Color blue = System.Drawing.Color.Blue;
                GC.KeepAlive(this);
                return blue;
            }
        }

        public override float Width => 3f;

        public EditableCellInfo(IRange range, DataLinkElBoardLink elboardLink)
            : base(range, elboardLink)
        {
        }

        public EditableCellInfo(IRange range, string propertyID)
            : base(range, propertyID)
        {
        }
    }

    /// <summary>
    /// Frame around a cell shown for reference only: light steel blue and three units wide.
    /// </summary>
    private class ReferCellInfo : CellInfo
    {
        public override System.Drawing.Color Color
        {
            get
            {
                System.Drawing.Color lightSteelBlue = System.Drawing.Color.LightSteelBlue;
                GC.KeepAlive(this);
                return lightSteelBlue;
            }
        }

        public override float Width => 3f;

        public ReferCellInfo(IRange range, DataLinkElBoardLink elboardLink)
            : base(range, elboardLink)
        {
        }

        public ReferCellInfo(IRange range, string propertyID)
            : base(range, propertyID)
        {
        }
    }

    /// <summary>
    /// Intermediate block for a run of valid board-link columns. It is never added to the dialog's
    /// frame list; it becomes editable frames, or is folded into one reference frame when any block
    /// is Locked.
    /// </summary>
    private class WorkElBoardCellInfo : CellInfo
    {
        private bool locked;

        public override System.Drawing.Color Color => System.Drawing.Color.Empty;

        public override float Width => 0f;

        public bool Locked => locked;

        public WorkElBoardCellInfo(IRange range, bool locked)
            : base(range)
        {
            this.locked = locked;
        }
    }

    /// <summary>
    /// Holds the frames of the sheet on show. While Disable is set, Collection hands out a fresh
    /// empty list, so reads find nothing and any Add or Clear made then is lost.
    /// </summary>
    private class CellFrameCollection
    {
        public bool Disable;

        private List<CellInfo> cells;

        public List<CellInfo> Collection
        {
            get
            {
                if (Disable)
                {
                    return new List<CellInfo>();
                }
                return cells;
            }
        }

        public CellFrameCollection()
        {
            cells = new List<CellInfo>();
            Disable = false;
        }

        /// <summary>
        /// True when some frame's rectangle (column, row, column count, row count) encloses the
        /// whole checked range and, when type is given, the frame is of that type. Null input or
        /// Disable gives false. For example, cell C5 counts as inside a frame over B4:D6.
        /// </summary>
        public bool Contains(IRange checkCell, Type type)
        {
            if (Disable)
            {
                return false;
            }
            if (checkCell != null)
            {
                System.Drawing.Rectangle checkRange = new System.Drawing.Rectangle(checkCell.Column, checkCell.Row, checkCell.ColumnCount, checkCell.RowCount);
                foreach (CellInfo cell in cells)
                {
                    System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(cell.Range.Column, cell.Range.Row, cell.Range.ColumnCount, cell.Range.RowCount);
                    if (rectangle.Contains(checkRange) && (type == null || type.IsInstanceOfType(cell)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the frames whose range exactly equals the cell, in list order; the result is
        /// empty while disabled.
        /// </summary>
        public CellInfo[] GetCells(IRange cell)
        {
            if (Disable)
            {
                return new CellInfo[0];
            }
            List<CellInfo> list = new List<CellInfo>();
            foreach (CellInfo cell2 in cells)
            {
                if (cell2.IsSameCell(cell))
                {
                    list.Add(cell2);
                }
            }
            CellInfo[] result = list.ToArray();
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Maps page range indexes back onto data indexes when the same cell ranges are overwritten
    /// several times for room and floor mapping; it has no effect unless both counts are positive.
    /// </summary>
    private class RoomFloorAdjuster
    {
        public int CountCellRange;

        public int CountOverwrite;

        /// <summary>
        /// Adjusts indexRange in place to the part backed by data and reports whether any part is.
        /// The adjusted start opens a window of CountCellRange indexes. A window starting at or
        /// beyond hitCount yields false; one reaching hitCount is cut to hitCount minus one, and
        /// indexRange is shortened to the same length from its own start. With CountCellRange 4,
        /// CountOverwrite 3 and hitCount 6, a range starting at 12 maps to window 4..7, which is
        /// cut to 4..5, so indexRange ends at 13.
        /// </summary>
        public bool AdjustInt32Range(Int32Range indexRange, int hitCount)
        {
            if (CountCellRange > 0 && CountOverwrite > 0)
            {
                int newLeft = AdjustRangeIndex(indexRange.Start);
                Int32Range int32Range = new Int32Range(newLeft, CountCellRange + newLeft - 1);
                if (int32Range.Start < hitCount)
                {
                    if (int32Range.Contains(hitCount))
                    {
                        int32Range.End = hitCount - 1;
                        int start = indexRange.Start - 1;
                        indexRange.End = int32Range.Count + start;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whole blocks of CountOverwrite times CountCellRange indexes fold back onto one set of
        /// CountCellRange, keeping the position within the set. With 4 ranges and 3 overwrites,
        /// index 13 gives 13/12*4 + 13%4 = 5, and index 5 gives 0 + 1 = 1. Without positive counts
        /// the index is returned unchanged.
        /// </summary>
        public int AdjustRangeIndex(int rangeIndex)
        {
            if (CountCellRange > 0)
            {
                int countOverwrite = CountOverwrite;
                if (countOverwrite > 0)
                {
                    return rangeIndex / (countOverwrite * CountCellRange) * CountCellRange + rangeIndex % CountCellRange;
                }
            }
            return rangeIndex;
        }
    }

    /// <summary>
    /// What UpdateRebroDrawing does after a successful load: nothing more, regenerate the files
    /// without loading the view, or regenerate them and load the view.
    /// </summary>
    private enum UpdatedAct
    {
        None,
        Recreate,
        Reload
    }

    /// <summary>
    /// Win32 system-command ID for Close, and the menu-item flags used to enable or gray that item
    /// in the window's system menu.
    /// </summary>
    private const uint ScClose = 0xF060;

    private const uint MfEnabled = 0x0;

    private const uint MfGrayed = 0x1;

    [DllImport("user32.dll")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32.dll")]
    private static extern int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

    /// <summary>
    /// Supplies the board classification lookup, the database, workbook saving and board type text
    /// used by this dialog.
    /// </summary>
    public Command Command;

    /// <summary>
    /// Shared with the handlers of RequestSaveExcel and RequestLoadExcel: the dialog fills it
    /// before raising an event and reads Result and SaveInfoDict once the handlers return.
    /// </summary>
    public DataLinkBatchArgs BatchArgs;

    private DataLinkSettings dataLinkSettings;

    /// <summary>
    /// Type name set before the window handle exists; OnShown selects it.
    /// </summary>
    private string currentTypeNoWindow;

    /// <summary>
    /// The type and class on show before a selection change, used to offer applying or undoing
    /// their edits; prevElClassID is 0 when no class list applies.
    /// </summary>
    private TypeItem prevTypeItem;

    private uint prevElClassID;

    private CellFrameCollection cellFrames;

    private const int EditableCellFrameWidth = 3;

    /// <summary>
    /// First-seen copies of each class's file, used by Undo when the user declines to apply edits.
    /// </summary>
    private BackupFileDict backupOriginalFileDict;

    /// <summary>
    /// Non-null only when there is no class list, refine keys are defined, room and floor come from
    /// the drawing, and the overwrite count is above one.
    /// </summary>
    private RoomFloorAdjuster roomFloorAdjuster;

    private string backupExcelFile;

    private System.Windows.Forms.Timer blinkTimer;

    /// <summary>
    /// Name of the very hidden original sheet while the view is disabled; null otherwise.
    /// </summary>
    private string hiddenSheetname;

    /// <summary>
    /// Temporary copy opened in Excel. Closing it in Excel ends editing mode, and the next Excel
    /// session deletes it.
    /// </summary>
    private string excelEditFilename;

    private ExcelApp excelApp;

    /// <summary>
    /// Background check for an Excel installation. The Excel button waits for it, and the close
    /// button is enabled when it ends.
    /// </summary>
    private Task checkExcelInstallTask;

    /// <summary>
    /// Non-null while the cell input dialog is open; a second dialog and Escape-to-close are
    /// blocked meanwhile.
    /// </summary>
    private DataLinkPreviewEditInputDialog inputDialog;

    /// <summary>
    /// Set around programmatic selection or workbook changes so the handlers do not react to them.
    /// </summary>
    private bool skipTypeSelectedIndexChanged;

    private bool skipElClassSelectedIndexChanged;

    private bool skipActiveTabChanged;

    private System.EventHandler RequestLoadExcelEvent;

    private System.EventHandler RequestSaveExcelEvent;

    private System.ComponentModel.IContainer components;

    private DataLinkSpreadsheetGearView dataLinkSpreadsheetGearView;

    private System.Windows.Forms.Button buttonClose;

    private ValueBox valueBoxType;

    private System.Windows.Forms.Panel panel1;

    private System.Windows.Forms.Panel panelZoom;

    private FlatButton flatButtonValue;

    private FlatButton flatButtonZoomDown;

    private FlatButton flatButtonZoomUp;

    private System.Windows.Forms.TrackBar trackBarZoom;

    private ValueBox valueBoxElClass;

    private FlatButton flatButtonExcel;

    private FlatButton flatButtonUpdate;

    private System.Windows.Forms.Panel panelDisabled;

    public DataLinkSettings DataLinkSettings => dataLinkSettings;

    /// <summary>
    /// Before the handle exists the value is only stored. Afterwards the getter reads the combo,
    /// and the setter selects the first item whose text matches. An empty or unmatched name leaves
    /// the selection as it is.
    /// </summary>
    public string CurrentType
    {
        get
        {
            if (this.IsHandleCreated)
            {
                if (valueBoxType.SelectedItem != null)
                {
                    string result = valueBoxType.SelectedItem.ToString();
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return "";
            }
            if (string.IsNullOrEmpty(currentTypeNoWindow))
            {
                GC.KeepAlive(this);
                return "";
            }
            return currentTypeNoWindow;
        }
        set
        {
            if (this.IsHandleCreated)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    foreach (object current in valueBoxType.Items)
                    {
                        if (current != null && current.ToString() == value)
                        {
                            valueBoxType.SelectedItem = current;
                            break;
                        }
                    }
                }
            }
            else
            {
                currentTypeNoWindow = value;
            }
        }
    }

    /// <summary>
    /// Add and remove lock the dialog instance, so concurrent subscription changes do not lose
    /// handlers.
    /// </summary>
    public event System.EventHandler RequestLoadExcel
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            RequestLoadExcelEvent = (System.EventHandler)System.Delegate.Combine(RequestLoadExcelEvent, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            RequestLoadExcelEvent = (System.EventHandler)System.Delegate.Remove(RequestLoadExcelEvent, value);
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Invokes a local copy of the delegate, so a handler removed during the call does not affect
    /// it.
    /// </summary>
    protected void raise_RequestLoadExcel(object value0, EventArgs value1)
    {
        System.EventHandler requestLoadExcelEvent = RequestLoadExcelEvent;
        requestLoadExcelEvent?.Invoke(value0, value1);
    }

    public event System.EventHandler RequestSaveExcel
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            RequestSaveExcelEvent = (System.EventHandler)System.Delegate.Combine(RequestSaveExcelEvent, value);
            GC.KeepAlive(this);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            RequestSaveExcelEvent = (System.EventHandler)System.Delegate.Remove(RequestSaveExcelEvent, value);
            GC.KeepAlive(this);
        }
    }

    protected void raise_RequestSaveExcel(object value0, EventArgs value1)
    {
        System.EventHandler requestSaveExcelEvent = RequestSaveExcelEvent;
        requestSaveExcelEvent?.Invoke(value0, value1);
    }

    private void DisposeComponents()
    {
        System.ComponentModel.IContainer container = components;
        if (container != null)
        {
            container.Dispose();
        }
        GC.KeepAlive(this);
    }

    public DataLinkPreviewEditDialog()
    {
        // If any step below throws, the finally block disposes the half-built form before the
        // exception leaves.
        bool constructed = false;
        try
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // The designer sets no border, so the form is made resizable here. Its designer size
            // becomes the minimum, and it is then sized to 1000 by 450 scaled for DPI.
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            System.Drawing.Size minimumSize = (base.MinimumSize = base.Size);
            minimumSize = new System.Drawing.Size(DpiHelper.ToDevice(1000), DpiHelper.ToDevice(450));
            base.Size = minimumSize;
            excelApp = new ExcelApp();
            // Lets the dialog leave editing mode when Excel closes the book it opened.
            excelApp.WorkbookBeforeClose += ExceApp_WorkbookBeforeClose;
            prevTypeItem = null;
            prevElClassID = 0u;
            cellFrames = new CellFrameCollection();
            dataLinkSettings = new DataLinkSettings();
            backupOriginalFileDict = new BackupFileDict();
            dataLinkSpreadsheetGearView.ValueListID = "DataLinkPropertySetting";
            // Removing before adding keeps the handler attached only once.
            dataLinkSpreadsheetGearView.MouseCursorChanging -= DataLinkSpreadsheetGearView_MouseCursorChanging;
            dataLinkSpreadsheetGearView.MouseCursorChanging += DataLinkSpreadsheetGearView_MouseCursorChanging;
            dataLinkSpreadsheetGearView.RubberColorToolTipRequest += DataLinkSpreadsheetGearView_RubberColorToolTipRequest;
            // The continuation enables the close button whatever the task's outcome, including a
            // fault or cancellation.
            checkExcelInstallTask = Task.Factory.StartNew(CheckExcelInstallTask);
            checkExcelInstallTask.ContinueWith(CompleteExcelInstallTask);
            GC.KeepAlive(this);
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// base.Dispose(true) still runs if disposing the components throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                DisposeComponents();
            }
            finally
            {
                base.Dispose(true);
            }
            return;
        }
        base.Dispose(false);
    }

    /// <summary>
    /// Designer layout: builds the controls, applies localized resources, wires the events and sets
    /// the zoom track bar to 10..400 percent, starting at 100.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.DataLinkPreviewEditDialog));
        dataLinkSpreadsheetGearView = new DataLinkSpreadsheetGearView();
        buttonClose = new System.Windows.Forms.Button();
        valueBoxType = new ValueBox();
        panel1 = new System.Windows.Forms.Panel();
        panelDisabled = new System.Windows.Forms.Panel();
        panelZoom = new System.Windows.Forms.Panel();
        flatButtonValue = new FlatButton();
        flatButtonZoomDown = new FlatButton();
        flatButtonZoomUp = new FlatButton();
        trackBarZoom = new System.Windows.Forms.TrackBar();
        valueBoxElClass = new ValueBox();
        flatButtonExcel = new FlatButton();
        flatButtonUpdate = new FlatButton();
        panel1.SuspendLayout();
        panelZoom.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)trackBarZoom).BeginInit();
        SuspendLayout();
        resources.ApplyResources(dataLinkSpreadsheetGearView, "dataLinkSpreadsheetGearView");
        dataLinkSpreadsheetGearView.AllowChartExplorer = false;
        dataLinkSpreadsheetGearView.AllowEditCommands = false;
        dataLinkSpreadsheetGearView.AllowRangeExplorer = false;
        dataLinkSpreadsheetGearView.AllowShapeExplorer = false;
        dataLinkSpreadsheetGearView.AllowWorkbookDesigner = false;
        dataLinkSpreadsheetGearView.AllowWorkbookExplorer = false;
        dataLinkSpreadsheetGearView.FormulaBar = null;
        dataLinkSpreadsheetGearView.Name = "dataLinkSpreadsheetGearView";
        dataLinkSpreadsheetGearView.SheetProtect = false;
        dataLinkSpreadsheetGearView.WorkbookSetState = resources.GetString("dataLinkSpreadsheetGearView.WorkbookSetState");
        dataLinkSpreadsheetGearView.Zoom = 100;
        dataLinkSpreadsheetGearView.ActiveTabChanged += DataLinkSpreadsheetGearView_ActiveTabChanged;
        dataLinkSpreadsheetGearView.EnabledChanged += DataLinkSpreadsheetGearView_EnabledChanged;
        dataLinkSpreadsheetGearView.VisibleChanged += DataLinkSpreadsheetGearView_VisibleChanged;
        dataLinkSpreadsheetGearView.MouseDoubleClick += DataLinkSpreadsheetGearView_MouseDoubleClick;
        dataLinkSpreadsheetGearView.PreviewKeyDown += DataLinkSpreadsheetGearView_PreviewKeyDown;
        resources.ApplyResources(buttonClose, "buttonClose");
        buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonClose.Name = "buttonClose";
        buttonClose.UseVisualStyleBackColor = true;
        buttonClose.EnabledChanged += ButtonClose_EnabledChanged;
        buttonClose.VisibleChanged += ButtonClose_VisibleChanged;
        resources.ApplyResources(valueBoxType, "valueBoxType");
        valueBoxType.Name = "valueBoxType";
        valueBoxType.Style = ValueBoxStyle.DropDownList;
        valueBoxType.SelectedIndexChanged += new System.EventHandler(ValueBoxType_SelectedIndexChanged);
        resources.ApplyResources(panel1, "panel1");
        panel1.Controls.Add(panelDisabled);
        panel1.Controls.Add(panelZoom);
        panel1.Controls.Add(dataLinkSpreadsheetGearView);
        panel1.Name = "panel1";
        resources.ApplyResources(panelDisabled, "panelDisabled");
        System.Drawing.Color window = System.Drawing.SystemColors.Window;
        panelDisabled.BackColor = window;
        panelDisabled.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        panelDisabled.Name = "panelDisabled";
        resources.ApplyResources(panelZoom, "panelZoom");
        panelZoom.Controls.Add(flatButtonValue);
        panelZoom.Controls.Add(flatButtonZoomDown);
        panelZoom.Controls.Add(flatButtonZoomUp);
        panelZoom.Controls.Add(trackBarZoom);
        panelZoom.Name = "panelZoom";
        resources.ApplyResources(flatButtonValue, "flatButtonValue");
        flatButtonValue.Name = "flatButtonValue";
        flatButtonValue.ButtonClick += FlatButtonValue_ButtonClick;
        resources.ApplyResources(flatButtonZoomDown, "flatButtonZoomDown");
        flatButtonZoomDown.Name = "flatButtonZoomDown";
        flatButtonZoomDown.ButtonClick += FlatButtonZoomDown_ButtonClick;
        resources.ApplyResources(flatButtonZoomUp, "flatButtonZoomUp");
        flatButtonZoomUp.Name = "flatButtonZoomUp";
        flatButtonZoomUp.ButtonClick += FlatButtonZoomUp_ButtonClick;
        resources.ApplyResources(trackBarZoom, "trackBarZoom");
        trackBarZoom.LargeChange = 50;
        trackBarZoom.Maximum = 400;
        trackBarZoom.Minimum = 10;
        trackBarZoom.Name = "trackBarZoom";
        trackBarZoom.SmallChange = 10;
        trackBarZoom.TickFrequency = 0;
        trackBarZoom.Value = 100;
        trackBarZoom.ValueChanged += TrackBarZoom_ValueChanged;
        resources.ApplyResources(valueBoxElClass, "valueBoxElClass");
        valueBoxElClass.Name = "valueBoxElClass";
        valueBoxElClass.Style = ValueBoxStyle.DropDownList;
        valueBoxElClass.SelectedIndexChanged += new System.EventHandler(ValueBoxElClass_SelectedIndexChanged);
        resources.ApplyResources(flatButtonExcel, "flatButtonExcel");
        flatButtonExcel.FlatStyle = false;
        flatButtonExcel.Name = "flatButtonExcel";
        flatButtonExcel.TextHorizontalAlignment = FlatButton.TextAlignment.Left;
        flatButtonExcel.TextSingleLine = true;
        flatButtonExcel.ButtonClick += FlatButtonExcel_ButtonClick;
        resources.ApplyResources(flatButtonUpdate, "flatButtonUpdate");
        flatButtonUpdate.FlatStyle = false;
        flatButtonUpdate.Name = "flatButtonUpdate";
        flatButtonUpdate.TextHorizontalAlignment = FlatButton.TextAlignment.Left;
        flatButtonUpdate.TextSingleLine = true;
        flatButtonUpdate.ButtonClick += FlatButtonUpdate_ButtonClick;
        resources.ApplyResources(this, "$this");
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        base.CancelButton = buttonClose;
        base.Controls.Add(flatButtonUpdate);
        base.Controls.Add(flatButtonExcel);
        base.Controls.Add(valueBoxElClass);
        base.Controls.Add(panel1);
        base.Controls.Add(valueBoxType);
        base.Controls.Add(buttonClose);
        base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        base.MinimizeBox = false;
        base.Name = "DataLinkPreviewEditDialog";
        base.ShowIcon = false;
        base.ShowInTaskbar = false;
        base.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        panel1.ResumeLayout(false);
        panelZoom.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)trackBarZoom).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// The type list is filled only once the form is shown, and a type chosen earlier through
    /// CurrentType is applied then. Otherwise the first type is selected, which triggers the type
    /// handler and generates its files.
    /// </summary>
    protected override void OnShown(System.EventArgs e)
    {
        base.OnShown(e);
        foreach (DataLinkSetting value in dataLinkSettings.Setting.Values)
        {
            valueBoxType.Items.Add(new TypeItem(value));
        }
        if (!string.IsNullOrEmpty(currentTypeNoWindow))
        {
            CurrentType = currentTypeNoWindow;
        }
        if (string.IsNullOrEmpty(CurrentType))
        {
            valueBoxType.SelectedIndex = 0;
        }
        GC.KeepAlive(this);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);
        inputDialog?.Close();
        // While the close button is disabled, before the Excel check ends, closing is refused.
        if (base.DialogResult == System.Windows.Forms.DialogResult.OK || e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
        {
            if (!buttonClose.Enabled)
            {
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }
            // Unapplied edits: Yes applies them, No closes with the edits unapplied, and any other
            // answer keeps the dialog open. With the OK close button DialogResult is already OK,
            // so the update does not reload the view.
            if (((TypeItem)valueBoxType.SelectedItem).IsDirty)
            {
                System.Windows.Forms.DialogResult dialogResult = ValleLia.Application.MessageBox.ShowQuestionYesNoCancel("プレビューが編集されています。\nレブロ図面に反映しますか？", base.Text);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    FlatButtonUpdate_ButtonClick(this, System.EventArgs.Empty);
                }
                else if (dialogResult != System.Windows.Forms.DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
        GC.KeepAlive(this);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // Deletes every temporary file and backup made during the session, then releases Excel.
        foreach (TypeItem item in valueBoxType.Items.OfType<TypeItem>())
        {
            item.DeleteFiles();
        }
        backupOriginalFileDict.Discard();
        ((System.IDisposable)excelApp)?.Dispose();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Regenerates one class's file. A fresh BatchArgs, naming a new temporary file with the
    /// setting's extension and listing only this class ID, is handed to RequestSaveExcel. On
    /// success the returned save info is copied into the existing entry and the file is backed up
    /// if this class has none. With reload it is also loaded into the view. Class 0, an unknown
    /// class or a failed save return false; a successful save without this class still returns
    /// true.
    /// </summary>
    private bool RunDatalinkSave(TypeItem item, uint elClassID, bool reload)
    {
        if (elClassID != 0 && item.SaveInfoDict.ContainsKey(elClassID))
        {
            WaitCursor.Start();
            try
            {
                DataLinkBatchArgs dataLinkBatchArgs = new DataLinkBatchArgs(Temporary.CreateFileName(System.IO.Path.GetExtension(item.DataLinkSetting.ExcelFilePath).TrimStart('.')));
                BatchArgs = dataLinkBatchArgs;
                dataLinkBatchArgs.BatchItem.Enable = true;
                BatchArgs.BatchItem.TypeName = item.DataLinkSetting.Name;
                BatchArgs.BatchItem.LoadExcel = false;
                BatchArgs.BatchItem.FilePath = null;
                BatchArgs.Result = true;
                BatchArgs.SaveInfoDict.Clear();
                BatchArgs.ElClassIDs.Add(elClassID);
                raise_RequestSaveExcel(this, System.EventArgs.Empty);
                if (BatchArgs.Result)
                {
                    if (BatchArgs.SaveInfoDict.ContainsKey(elClassID))
                    {
                        DataLinkBatchArgs batchArgs = BatchArgs;
                        item.SaveInfoDict[elClassID].Copy(batchArgs.SaveInfoDict[elClassID]);
                        string filename = item.SaveInfoDict[elClassID].Filename;
                        backupOriginalFileDict.Backup(item.DataLinkSetting, elClassID, filename);
                        if (reload)
                        {
                            // The zoom is read before loading the file and written back to both
                            // the view and the track bar afterwards, with the track bar's drawing
                            // suspended meanwhile.
                            int value = trackBarZoom.Value;
                            ValleLia.Application.Windows.SuspendDrawing(trackBarZoom);
                            string filename2 = item.SaveInfoDict[elClassID].Filename;
                            dataLinkSpreadsheetGearView.ExcelFileName = filename2;
                            dataLinkSpreadsheetGearView.SelectSheet(item.DataLinkSetting.ExcelSetting.CellRange.MainRange.SheetName);
                            dataLinkSpreadsheetGearView.Zoom = value;
                            trackBarZoom.Value = value;
                            ValleLia.Application.Windows.ResumeDrawing(trackBarZoom, true);
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
                GC.KeepAlive(this);
                return false;
            }
            finally
            {
                WaitCursor.End();
            }
        }
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// Makes sure the type has files and shows them. RequestSaveExcel is raised only when the type
    /// has no files yet, with no class IDs, so the handlers decide which classes to produce; a
    /// failed save returns false. Board-linked settings list each known class and select the first,
    /// which loads its file through the class handler. Otherwise the single file is backed up, room
    /// and floor mapping is prepared, and with reload the file is loaded.
    /// </summary>
    private bool RunDatalinkSave(TypeItem item, bool reload)
    {
        WaitCursor.Start();
        try
        {
            if (item.SaveInfoDict.Count == 0)
            {
                DataLinkBatchArgs dataLinkBatchArgs = new DataLinkBatchArgs(Temporary.CreateFileName(System.IO.Path.GetExtension(item.DataLinkSetting.ExcelFilePath).TrimStart('.')));
                BatchArgs = dataLinkBatchArgs;
                dataLinkBatchArgs.BatchItem.Enable = true;
                BatchArgs.BatchItem.TypeName = item.DataLinkSetting.Name;
                BatchArgs.BatchItem.LoadExcel = false;
                BatchArgs.BatchItem.FilePath = null;
                BatchArgs.Result = true;
                BatchArgs.SaveInfoDict.Clear();
                raise_RequestSaveExcel(this, System.EventArgs.Empty);
                if (!BatchArgs.Result)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                item.SaveInfoDict.Copy(BatchArgs.SaveInfoDict);
            }
            if (item.SaveInfoDict.Count > 0)
            {
                if (item.DataLinkSetting.ExcelSetting.ElBoardLink != null)
                {
                    // Class IDs missing from the classification info are neither listed nor backed
                    // up; if none remain, nothing is selected.
                    valueBoxElClass.Items.Clear();
                    foreach (uint item2 in item.SaveInfoDict.Keys)
                    {
                        ElectricBoardClassificationItem electricBoardClassificationItem = Command.ElectricBoardManagementInfo[item2];
                        if (electricBoardClassificationItem != null)
                        {
                            valueBoxElClass.Items.Add(electricBoardClassificationItem);
                            string filename3 = item.SaveInfoDict[item2].Filename;
                            backupOriginalFileDict.Backup(item.DataLinkSetting, item2, filename3);
                        }
                    }
                    if (valueBoxElClass.Items.Count > 0)
                    {
                        valueBoxElClass.Visible = true;
                        // Selecting the first class raises the class handler, which loads that
                        // class's file into the view.
                        valueBoxElClass.SelectedIndex = 0;
                    }
                }
                else
                {
                    valueBoxElClass.Visible = false;
                    valueBoxElClass.Items.Clear();
                    prevElClassID = 0u;
                    // Depends on the entry being keyed 0: InitializeForRoomFloorMapping reads it
                    // under that key, and the other handlers use class 0 when the class list is
                    // hidden.
                    DataLinkBatchSaveInfo dataLinkBatchSaveInfo = item.SaveInfoDict.Values.First();
                    string filename2 = dataLinkBatchSaveInfo.Filename;
                    backupOriginalFileDict.Backup(item.DataLinkSetting, 0u, filename2);
                    InitializeForRoomFloorMapping(item);
                    if (reload)
                    {
                        int value = trackBarZoom.Value;
                        ValleLia.Application.Windows.SuspendDrawing(trackBarZoom);
                        string filename3 = dataLinkBatchSaveInfo.Filename;
                        dataLinkSpreadsheetGearView.ExcelFileName = filename3;
                        dataLinkSpreadsheetGearView.SelectSheet(item.DataLinkSetting.ExcelSetting.CellRange.MainRange.SheetName);
                        dataLinkSpreadsheetGearView.Zoom = value;
                        trackBarZoom.Value = value;
                        ValleLia.Application.Windows.ResumeDrawing(trackBarZoom, true);
                    }
                }
            }
            UpdateButtonStatus();
            GC.KeepAlive(this);
            return true;
        }
        finally
        {
            WaitCursor.End();
        }
    }

    /// <summary>
    /// Editable cells among the current selection, with merged areas split as the view reports
    /// them.
    /// </summary>
    private IRange[] GetSelectedEditableCells()
    {
        IRange[] editableCells = GetEditableCells(dataLinkSpreadsheetGearView.GetSelectedCell());
        GC.KeepAlive(this);
        return editableCells;
    }

    /// <summary>
    /// Keeps each merge-split cell that lies wholly inside an editable frame; reference-only cells
    /// and cells outside frames are dropped.
    /// </summary>
    private IRange[] GetEditableCells(IRange range)
    {
        List<IRange> list = new List<IRange>();
        IRange[] cellsByMergeCell = dataLinkSpreadsheetGearView.GetCellsByMergeCell(range);
        for (int i = 0; i < cellsByMergeCell.Length; i++)
        {
            IRange iRange = cellsByMergeCell[i];
            if (cellFrames.Contains(iRange, typeof(EditableCellInfo)))
            {
                list.Add(iRange);
            }
        }
        IRange[] result = list.ToArray();
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The class ID comes from the class list only while the list is visible; otherwise it is 0,
    /// the key used for settings without board classes.
    /// </summary>
    private void GetCurrentStatus(ref TypeItem item, ref uint elClassID)
    {
        item = (TypeItem)valueBoxType.SelectedItem;
        if (valueBoxElClass.Visible)
        {
            ElectricBoardClassificationItem electricBoardClassificationItem = (ElectricBoardClassificationItem)valueBoxElClass.SelectedItem;
            elClassID = electricBoardClassificationItem.ID;
        }
        else
        {
            elClassID = 0u;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Switches the view between live and grayed-out display. Disabling copies the active sheet in
    /// front of itself, very-hides the original under a unique timestamp name, and gives the copy
    /// the original name with gray fill, text and borders. Enabling shows and selects the original,
    /// deletes the copy and restores the name. Nothing happens when the workbook structure is
    /// protected, or when disabling a sheet whose contents are protected, so no hidden sheet is
    /// recorded then.
    /// </summary>
    private void UpdateSpreadsheetGearViewEnabled(bool enable)
    {
        dataLinkSpreadsheetGearView.BeginUpdate();
        try
        {
            if (enable)
            {
                if (string.IsNullOrEmpty(hiddenSheetname))
                {
                    return;
                }
                IWorkbook activeWorkbook = dataLinkSpreadsheetGearView.ActiveWorkbook;
                string name = activeWorkbook.ActiveWorksheet.Name;
                if (activeWorkbook.ProtectStructure)
                {
                    GC.KeepAlive(this);
                    return;
                }
                activeWorkbook.Worksheets[hiddenSheetname].Visible = SheetVisibility.Visible;
                activeWorkbook.Worksheets[hiddenSheetname].Select();
                activeWorkbook.Worksheets[name].Delete();
                activeWorkbook.Worksheets[hiddenSheetname].Name = name;
                hiddenSheetname = null;
            }
            else
            {
                IWorkbook activeWorkbook2 = dataLinkSpreadsheetGearView.ActiveWorkbook;
                if (activeWorkbook2.ProtectStructure)
                {
                    GC.KeepAlive(this);
                    return;
                }
                IWorksheet activeWorksheet = activeWorkbook2.ActiveWorksheet;
                if (activeWorksheet.ProtectContents)
                {
                    GC.KeepAlive(this);
                    return;
                }
                IWorksheet worksheet = (IWorksheet)activeWorksheet.CopyBefore(activeWorksheet);
                activeWorksheet.Visible = SheetVisibility.VeryHidden;
                hiddenSheetname = null;
                // Builds a millisecond timestamp name, sleeping a millisecond between tries until
                // no sheet has that name.
                while (true)
                {
                    if (!string.IsNullOrEmpty(hiddenSheetname))
                    {
                        Thread.Sleep(1);
                    }
                    DateTime now = System.DateTime.Now;
                    hiddenSheetname = now.ToString("yyyyMMddHHmmssfff");
                    if (activeWorkbook2.Worksheets[hiddenSheetname] == null)
                    {
                        break;
                    }
                }
                string name2 = activeWorksheet.Name;
                activeWorksheet.Name = hiddenSheetname;
                worksheet.Name = name2;
                SpreadsheetGear.Color spreadsheetGearColor = SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(System.Drawing.SystemColors.Control);
                worksheet.Cells.Interior.Color = spreadsheetGearColor;
                SpreadsheetGear.Color spreadsheetGearColor2 = SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(System.Drawing.SystemColors.GrayText);
                worksheet.Cells.Font.Color = spreadsheetGearColor2;
                // Borders are recolored only where a line already exists, so cells without borders
                // stay bare.
                foreach (IRange range in worksheet.UsedRange)
                {
                    foreach (BordersIndex key in System.Enum.GetValues(typeof(BordersIndex)))
                    {
                        if (range.Borders[key].LineStyle != LineStyle.None)
                        {
                            SpreadsheetGear.Color spreadsheetGearColor3 = SpreadsheetGear.Drawing.Color.GetSpreadsheetGearColor(System.Drawing.SystemColors.GrayText);
                            range.Borders[key].Color = spreadsheetGearColor3;
                        }
                    }
                }
            }
        }
        finally
        {
            dataLinkSpreadsheetGearView.EndUpdate();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Saves while holding the view's workbook lock for the duration of the write.
    /// </summary>
    private void SaveActiveWorkbook(string filename)
    {
        dataLinkSpreadsheetGearView.GetLock();
        IWorkbook activeWorkbook = dataLinkSpreadsheetGearView.ActiveWorkbook;
        Command.SaveWorkBookAsExcelFile(activeWorkbook, filename);
        dataLinkSpreadsheetGearView.ReleaseLock();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Shows an empty workbook after a failed save, clearing the frames first. The tab-change
    /// handler is skipped so it builds no frames for the empty book.
    /// </summary>
    private void ActiveBrandNewWorkbook()
    {
        dataLinkSpreadsheetGearView.GetLock();
        IWorkbook workbook = dataLinkSpreadsheetGearView.ActiveWorkbookSet.Workbooks.Add();
        cellFrames.Collection.Clear();
        dataLinkSpreadsheetGearView.RubberColor.Items.Clear();
        skipActiveTabChanged = true;
        dataLinkSpreadsheetGearView.ActiveWorkbook = workbook;
        skipActiveTabChanged = false;
        dataLinkSpreadsheetGearView.ReleaseLock();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Runs on a worker thread; UpdateButtonStatus marshals itself to the UI thread.
    /// </summary>
    private void CheckExcelInstallTask()
    {
        if (ExcelReportCtrl.IsExcelInstall())
        {
            UpdateButtonStatus();
        }
    }

    /// <summary>
    /// Continuation of the install check; it runs whether the task succeeded or failed.
    /// </summary>
    private void CompleteExcelInstallTask(Task task)
    {
        EnableCloseButton(enable: true);
    }

    /// <summary>
    /// A cell counts as protected only when its sheet protects contents. In that case a cell
    /// without an explicit Locked setting is treated as locked, matching the spreadsheet default.
    /// </summary>
    private bool IsCellUserProtected(IRange cell)
    {
        if (cell.Worksheet.ProtectContents)
        {
            cell.WorkbookSet.GetLock();
            bool isLocked = cell.LockedDefined ? cell.Locked : true;
            cell.WorkbookSet.ReleaseLock();
            GC.KeepAlive(this);
            return isLocked;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the frame list and its drawn frames for one sheet of one class. Nothing is framed
    /// when the class has no save info or no search hits. Each page range of the sheet is limited
    /// to the indexes that have data, through the room-floor adjuster when present. Each remaining
    /// index gets attribute cell frames, plus board-link frames where the setting has a board link.
    /// </summary>
    private void UpdateFrameCells(TypeItem typeItem, uint elClassID, IWorksheet worksheet)
    {
        cellFrames.Collection.Clear();
        dataLinkSpreadsheetGearView.RubberColor.Items.Clear();
        dataLinkSpreadsheetGearView.Invalidate();
        if (!typeItem.SaveInfoDict.ContainsKey(elClassID))
        {
            GC.KeepAlive(this);
            return;
        }
        int hitCount = typeItem.SaveInfoDict[elClassID].CategorizedSearchInfos.Count;
        if (hitCount == 0)
        {
            GC.KeepAlive(this);
            return;
        }
        DataLinkSetting updatedDataLinkSetting = typeItem.SaveInfoDict[elClassID].UpdatedDataLinkSetting;
        if (updatedDataLinkSetting.ExcelSetting.ElBoardLink != null)
        {
            DataLinkKeyCategorize categorizedSearchInfos = typeItem.SaveInfoDict[elClassID].CategorizedSearchInfos;
            // For board-linked settings, the hit count becomes the number of cell ranges returned
            // for this class instead of the category count.
            hitCount = ValleLia.Entities.General.Chart.GetRequestDataLinkCellRanges(Command.Database, worksheet.Workbook, typeItem.DataLinkSetting.ExcelSetting, categorizedSearchInfos, elClassID);
        }
        foreach (Int32Range pageRange in updatedDataLinkSetting.ExcelSetting.CellRange.GetPageRangeIndexList(worksheet.Name))
        {
            Int32Range item = pageRange;
            if (roomFloorAdjuster != null)
            {
                if (!roomFloorAdjuster.AdjustInt32Range(item, hitCount))
                {
                    continue;
                }
            }
            else
            {
                // Without an adjuster, ranges starting at or past the hit count are skipped and a
                // range spanning it is cut: with 7 hits, page range 5..9 becomes 5..6.
                if (item.Start >= hitCount)
                {
                    continue;
                }
                if (item.Contains(hitCount))
                {
                    item = new Int32Range(item.Start, hitCount - 1);
                }
            }
            foreach (int item2 in item.Sequence)
            {
                UpdateAttrItemCells(updatedDataLinkSetting, typeItem.SaveInfoDict[elClassID].CategorizedSearchInfos, worksheet, item2);
                if (updatedDataLinkSetting.ExcelSetting.ElBoardLink != null)
                {
                    UpdateEditableElBoardLinkCells(updatedDataLinkSetting.ExcelSetting, worksheet, item2);
                }
            }
        }
        // Frames are drawn only after the list is complete, each with its kind's color and width.
        dataLinkSpreadsheetGearView.RubberColor.Items.Clear();
        foreach (CellInfo item3 in cellFrames.Collection)
        {
            System.Drawing.Color color = item3.Color;
            dataLinkSpreadsheetGearView.RubberColor.AddFrame(item3.Range, color, item3.Width, true);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds a frame for each attribute cell of one range index on this sheet. The index picks the
    /// search category, mapped through the adjuster when present. An index outside the categories
    /// leaves the category null, which makes every property reference-only. Properties needing
    /// several values get one frame per value cell.
    /// </summary>
    private void UpdateAttrItemCells(DataLinkSetting setting, DataLinkKeyCategorize categorizedSearchInfos, IWorksheet worksheet, int rangeIndex)
    {
        DataLinkExcelSetting excelSetting = setting.ExcelSetting;
        DataLinkKeyCategory dataLinkKeyCategory = null;
        if (roomFloorAdjuster != null)
        {
            int adjustedIndex = roomFloorAdjuster.AdjustRangeIndex(rangeIndex);
            if (adjustedIndex >= 0 && adjustedIndex < categorizedSearchInfos.Count)
            {
                dataLinkKeyCategory = categorizedSearchInfos.DataLinkKeyWord[adjustedIndex];
            }
        }
        else if (rangeIndex >= 0 && rangeIndex < categorizedSearchInfos.Count)
        {
            dataLinkKeyCategory = categorizedSearchInfos.DataLinkKeyWord[rangeIndex];
        }
        Dictionary<string, DataLinkCellAddress> attrItems = excelSetting.GetAttrItemsInRange(rangeIndex, true);
        foreach (string item in attrItems.Keys)
        {
            DataLinkCellAddress dataLinkCellAddress = attrItems[item];
            if (!(dataLinkCellAddress.SheetName == worksheet.Name))
            {
                continue;
            }
            // Decided once per property, before the cells are examined.
            bool referOnly = IsReferOnlyTypePropertyID(item, setting, dataLinkKeyCategory);
            int requestCountExcelValues = excelSetting.GetRequestCountExcelValues(item);
            // A single-value property frames its own cell: a reference frame when the cell is
            // protected or the property is reference-only, an editable frame otherwise.
            if (requestCountExcelValues <= 1)
            {
                int column = dataLinkCellAddress.Column;
                int row = dataLinkCellAddress.Row;
                IRange range = worksheet.Cells[row, column];
                if (IsCellUserProtected(range) || referOnly)
                {
                    cellFrames.Collection.Add(new ReferCellInfo(range, item));
                }
                else
                {
                    cellFrames.Collection.Add(new EditableCellInfo(range, item));
                }
                continue;
            }
            int cellRow = dataLinkCellAddress.Row;
            int cellColumn = dataLinkCellAddress.Column;
            // Each later value cell follows the merge area of the previous one: across columns
            // when IsDirLeftRight is false, down rows when it is true. Starting at row 5, column
            // 3, with cells merged two columns wide, three values use columns 3, 5 and 7.
            for (int i = 0; i < requestCountExcelValues; i++)
            {
                IRange range = worksheet.Cells[cellRow, cellColumn];
                if (IsCellUserProtected(range))
                {
                    cellFrames.Collection.Add(new ReferCellInfo(range, item));
                }
                else if (referOnly)
                {
                    cellFrames.Collection.Add(new ReferCellInfo(range, item));
                }
                else
                {
                    cellFrames.Collection.Add(new EditableCellInfo(range, item));
                }
                // A failure reading the merge area is ignored, and the position stays where it
                // was.
                try
                {
                    if (!excelSetting.IsDirLeftRight)
                    {
                        cellColumn += range.MergeArea.ColumnCount;
                    }
                    else
                    {
                        cellRow += range.MergeArea.RowCount;
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// A property is reference-only when it is a search key or is not loadable. Otherwise it is
    /// reference-only when the category has no entity whose ExternalID is 0, which includes a null
    /// category.
    /// </summary>
    private bool IsReferOnlyTypePropertyID(string propertyID, DataLinkSetting setting, DataLinkKeyCategory categorizedSearchInfo)
    {
        if (setting.RebroSearch.KeyPropertyIDs.Contains(propertyID))
        {
            GC.KeepAlive(this);
            return true;
        }
        if (!DataLink.IsLoadableProperty(propertyID))
        {
            GC.KeepAlive(this);
            return true;
        }
        return !ExistsCurrentDrawingEntity(categorizedSearchInfo);
    }

    /// <summary>
    /// True only for a non-null category holding an entity with ExternalID 0.
    /// </summary>
    private bool ExistsCurrentDrawingEntity(DataLinkKeyCategory categorizedSearchInfo)
    {
        if (categorizedSearchInfo != null)
        {
            foreach (DataLinkKeyEntity dataLinkEntity in categorizedSearchInfo.DataLinkEntities)
            {
                if (dataLinkEntity.ExternalID == 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Frames the board-link block of one range index, placed at the link's offset plus the page
    /// range's offset and RowCount rows tall. Columns are walked left to right and grouped into
    /// runs: invalid columns become reference frames and valid ones become work blocks. If no work
    /// block is protected, all of them are added as editable frames alongside the reference runs.
    /// If any is protected, a single reference frame covering the first to the last block replaces
    /// them all.
    /// </summary>
    private void UpdateEditableElBoardLinkCells(DataLinkExcelSetting excelSetting, IWorksheet worksheet, int rangeIndex)
    {
        CellFrameCollection cellFrameCollection = new CellFrameCollection();
        DataLinkCellRange range = excelSetting.ElBoardLink.Range;
        DataLinkCellRange range2 = excelSetting.CellRange.GetRange(rangeIndex);
        int column = range.Column + range2.Column;
        int startRow = range.Row + range2.Row;
        Int32Range int32Range = null;
        Int32Range int32Range2 = null;
        // Only one run is open at a time; each branch closes the other kind's run before extending
        // its own. Validity T,T,F,T gives a work block for columns 0..1, a reference run for
        // column 2 and a work block for column 3.
        for (int i = 0; i < excelSetting.ElBoardLink.ColumnTypeItems.Count; i++)
        {
            if (excelSetting.ElBoardLink.ColumnTypeItems[i].Valid)
            {
                if (int32Range2 != null)
                {
                    int endColumn = int32Range2.End + column;
                    int endRow = range.RowCount + startRow - 1;
                    int startColumn = int32Range2.Start + column;
                    IRange items = worksheet.Cells[startRow, startColumn, endRow, endColumn];
                    cellFrameCollection.Collection.Add(new ReferCellInfo(items, excelSetting.ElBoardLink));
                    int32Range2 = null;
                }
                if (int32Range == null)
                {
                    int32Range = new Int32Range(i, i);
                }
                else
                {
                    int32Range.End = i;
                }
                continue;
            }
            if (int32Range != null)
            {
                int endColumn2 = int32Range.End + column;
                int endRow2 = range.RowCount + startRow - 1;
                int startColumn2 = int32Range.Start + column;
                IRange range3 = worksheet.Cells[startRow, startColumn2, endRow2, endColumn2];
                if (IsCellUserProtected(range3))
                {
                    cellFrameCollection.Collection.Add(new WorkElBoardCellInfo(range3, locked: true));
                }
                else
                {
                    cellFrameCollection.Collection.Add(new WorkElBoardCellInfo(range3, locked: false));
                }
                int32Range = null;
            }
            if (int32Range2 == null)
            {
                int32Range2 = new Int32Range(i, i);
            }
            else
            {
                int32Range2.End = i;
            }
        }
        // Closes whichever run is still open after the last column.
        if (int32Range != null)
        {
            int endColumn3 = int32Range.End + column;
            int endRow3 = range.RowCount + startRow - 1;
            int startColumn3 = int32Range.Start + column;
            IRange range4 = worksheet.Cells[startRow, startColumn3, endRow3, endColumn3];
            if (IsCellUserProtected(range4))
            {
                cellFrameCollection.Collection.Add(new WorkElBoardCellInfo(range4, locked: true));
            }
            else
            {
                cellFrameCollection.Collection.Add(new WorkElBoardCellInfo(range4, locked: false));
            }
        }
        else if (int32Range2 != null)
        {
            int endColumn4 = int32Range2.End + column;
            int endRow4 = range.RowCount + startRow - 1;
            int startColumn4 = int32Range2.Start + column;
            IRange items2 = worksheet.Cells[startRow, startColumn4, endRow4, endColumn4];
            cellFrameCollection.Collection.Add(new ReferCellInfo(items2, excelSetting.ElBoardLink));
        }
        bool anyLocked = false;
        foreach (WorkElBoardCellInfo workElBoardCellInfo in cellFrameCollection.Collection.OfType<WorkElBoardCellInfo>())
        {
            if (workElBoardCellInfo.Locked)
            {
                anyLocked = true;
                break;
            }
        }
        if (!anyLocked)
        {
            foreach (CellInfo collection in cellFrameCollection.Collection)
            {
                if (typeof(WorkElBoardCellInfo).IsInstanceOfType(collection))
                {
                    cellFrames.Collection.Add(new EditableCellInfo(collection.Range, excelSetting.ElBoardLink));
                }
                else
                {
                    cellFrames.Collection.Add(collection);
                }
            }
        }
        else if (cellFrameCollection.Collection.Count > 0)
        {
            // The bounding frame spans from the first block's top-left cell to the last block's
            // bottom-right cell; a last block at column 10, two columns wide, ends at column 11.
            CellInfo cellInfo = cellFrameCollection.Collection.First();
            CellInfo cellInfo2 = cellFrameCollection.Collection.Last();
            int column2 = cellInfo.Range.Column;
            int row2 = cellInfo.Range.Row;
            int start15 = cellInfo2.Range.Column - 1;
            int end = cellInfo2.Range.ColumnCount + start15;
            int start16 = cellInfo2.Range.Row - 1;
            int endRow = cellInfo2.Range.RowCount + start16;
            IRange items3 = worksheet.Cells[row2, column2, endRow, end];
            cellFrames.Collection.Add(new ReferCellInfo(items3, excelSetting.ElBoardLink));
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Callable from any thread; off the UI thread it queues itself with BeginInvoke.
    /// </summary>
    private void EnableCloseButton(bool enable)
    {
        if (base.InvokeRequired)
        {
            object[] args = new object[1] { enable };
            BeginInvoke(new System.Action<bool>(EnableCloseButton), args);
        }
        else
        {
            buttonClose.Enabled = enable;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Grays or enables Close in the window's system menu to keep it in step with the close button;
    /// nothing happens before the handle exists.
    /// </summary>
    private void EnableSystemCloseMenu(bool enable)
    {
        if (this.IsHandleCreated)
        {
            IntPtr systemMenu = GetSystemMenu(base.Handle, false);
            if (enable)
            {
                EnableMenuItem(systemMenu, ScClose, MfEnabled);
            }
            else
            {
                EnableMenuItem(systemMenu, ScClose, MfGrayed);
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Marshals itself to the UI thread. Update follows the selected type's dirty flag. Excel needs
    /// the install check finished with Excel present, and the type must have files. With no
    /// selected type, the buttons are left as they are.
    /// </summary>
    private void UpdateButtonStatus()
    {
        if (base.InvokeRequired)
        {
            BeginInvoke(new System.Action(UpdateButtonStatus));
            return;
        }
        if (valueBoxType.SelectedItem is TypeItem typeItem)
        {
            flatButtonUpdate.Enabled = typeItem.IsDirty;
            bool enabled = false;
            if (IsCompletedOkExcelInstallCheck())
            {
                enabled = typeItem.SaveInfoDict.Count > 0;
            }
            flatButtonExcel.Enabled = enabled;
        }
    }

    /// <summary>
    /// Excel is closing a book: when it is the book opened for editing, the dialog leaves the
    /// Excel editing mode and its controls are enabled again.
    /// </summary>
    private void ExceApp_WorkbookBeforeClose(ExcelWorkBook workBook, ref bool cancel)
    {
        // Paths are compared in full form and ignoring case, so a differently written path to the
        // same file still matches.
        if (workBook != null && excelEditFilename != null
            && string.Equals(System.IO.Path.GetFullPath(workBook.FullName), System.IO.Path.GetFullPath(excelEditFilename), System.StringComparison.OrdinalIgnoreCase))
        {
            UpdateExcelEditingMode(isWorking: false);
        }
    }

    /// <summary>
    /// While Excel edits, every top-level control except the close button is disabled; this also
    /// disables the view and grays its sheet. On return, the button states are recomputed.
    /// </summary>
    private void UpdateExcelEditingMode(bool isWorking)
    {
        if (base.InvokeRequired)
        {
            object[] args = new object[1] { isWorking };
            BeginInvoke(new System.Action<bool>(UpdateExcelEditingMode), args);
            return;
        }
        ValleLia.Application.Windows.SuspendDrawing(this);
        foreach (Control control in base.Controls)
        {
            if (control != buttonClose)
            {
                control.Enabled = !isWorking;
            }
        }
        if (!isWorking)
        {
            UpdateButtonStatus();
        }
        ValleLia.Application.Windows.ResumeDrawing(this, true);
    }

    /// <summary>
    /// True once the task has reached any terminal state.
    /// </summary>
    private bool IsCompletedExcelInstallCheck()
    {
        if (checkExcelInstallTask == null)
        {
            return false;
        }
        if (checkExcelInstallTask.Status != TaskStatus.RanToCompletion && checkExcelInstallTask.Status != TaskStatus.Canceled && checkExcelInstallTask.Status != TaskStatus.Faulted)
        {
            return false;
        }
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// Requires the task to have run to completion and Excel to be reported as installed when asked
    /// again at this moment.
    /// </summary>
    private bool IsCompletedOkExcelInstallCheck()
    {
        if (!IsCompletedExcelInstallCheck())
        {
            return false;
        }
        if (checkExcelInstallTask.Status == TaskStatus.RanToCompletion && ExcelReportCtrl.IsExcelInstall())
        {
            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether index mapping applies. It applies only when there is no class list, the
    /// updated setting defines refine keys and takes room and floor from the drawing, and the
    /// counted overwrites exceed one. CountCellRange comes from the type's own setting, while the
    /// overwrite count comes from the updated one.
    /// </summary>
    private void InitializeForRoomFloorMapping(TypeItem typeItem)
    {
        if (!valueBoxElClass.Visible)
        {
            DataLinkSetting updatedDataLinkSetting = typeItem.SaveInfoDict[0u].UpdatedDataLinkSetting;
            if (updatedDataLinkSetting.ExcelSetting.IsDefinedRefineKeys() && updatedDataLinkSetting.ExcelSetting.IsRoomFloorFromDrawing)
            {
                DataLinkKeyCategorize categorizedSearchInfos = typeItem.SaveInfoDict[0u].CategorizedSearchInfos;
                int countOverwrite = ValleLia.Entities.General.Chart.GetAllRoomsOfFloors(Command.Database, updatedDataLinkSetting, categorizedSearchInfos).GetOverwriteCount(updatedDataLinkSetting.ExcelSetting);
                // With an overwrite count of 1 or less, no adjuster is used.
                roomFloorAdjuster = null;
                if (countOverwrite > 1)
                {
                    roomFloorAdjuster = new RoomFloorAdjuster();
                    roomFloorAdjuster.CountCellRange = typeItem.DataLinkSetting.ExcelSetting.CellRange.Count;
                    roomFloorAdjuster.CountOverwrite = countOverwrite;
                }
            }
            else
            {
                roomFloorAdjuster = null;
            }
        }
        else
        {
            roomFloorAdjuster = null;
        }
    }

    /// <summary>
    /// Raises RequestLoadExcel with the class's file so the handlers apply it. Off the UI thread it
    /// only queues itself and returns false. On success, the class file is dropped with its entry
    /// kept or, without a class list, all files and entries are dropped. For Recreate or Reload the
    /// files are then regenerated, and Reload also shows them.
    /// </summary>
    private bool UpdateRebroDrawing(TypeItem item, uint elClassID, UpdatedAct act)
    {
        if (base.InvokeRequired)
        {
            object[] args = new object[3] { item, elClassID, act };
            BeginInvoke(new System.Func<TypeItem, uint, UpdatedAct, bool>(UpdateRebroDrawing), args);
            return false;
        }
        if (!item.SaveInfoDict.ContainsKey(elClassID))
        {
            GC.KeepAlive(this);
            return false;
        }
        WaitCursor.Start();
        try
        {
            DataLinkBatchArgs dataLinkBatchArgs = new DataLinkBatchArgs(item.SaveInfoDict[elClassID].Filename);
            BatchArgs = dataLinkBatchArgs;
            dataLinkBatchArgs.BatchItem.Enable = true;
            BatchArgs.BatchItem.TypeName = item.DataLinkSetting.Name;
            BatchArgs.BatchItem.LoadExcel = true;
            BatchArgs.BatchItem.FilePath = null;
            BatchArgs.Result = true;
            raise_RequestLoadExcel(this, System.EventArgs.Empty);
            if (BatchArgs.Result)
            {
                if (valueBoxElClass.Visible)
                {
                    // The entry is kept so the class stays known. Its backup is discarded so the
                    // regenerated file becomes the new baseline for Undo.
                    item.DeleteFile(elClassID, keepDict: true);
                    if (act != UpdatedAct.None)
                    {
                        backupOriginalFileDict.Discard(elClassID);
                        bool reload = act == UpdatedAct.Reload;
                        RunDatalinkSave(item, elClassID, reload);
                    }
                }
                else
                {
                    item.DeleteFiles();
                    if (act != UpdatedAct.None)
                    {
                        bool reload2 = act == UpdatedAct.Reload;
                        // Reruns the type handler for the selected type. The updated type was
                        // marked clean before the load, so no apply prompt appears for it; with no
                        // files left, RunDatalinkSave requests new ones.
                        ValueBoxType_SelectedIndexChanged(this, new TypeSelectedArgs(reload2));
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        finally
        {
            WaitCursor.End();
        }
    }

    /// <summary>
    /// Handles a type switch in two phases. First, a dirty type being left is settled: Yes applies
    /// it through the update with the old type and class, No restores the class file from its
    /// backup, and Cancel puts the old type back without rerunning this handler. Then the new type
    /// is shown: backups are discarded, the view is hidden while files are produced, and a failure
    /// leaves an empty workbook with the class state reset.
    /// </summary>
    private void ValueBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (skipTypeSelectedIndexChanged)
        {
            return;
        }
        inputDialog?.Close();
        if (prevTypeItem != null)
        {
            if (prevTypeItem.IsDirty)
            {
                System.Windows.Forms.DialogResult dialogResult = ValleLia.Application.MessageBox.ShowQuestionYesNoCancel("プレビューが編集されています。\nレブロ図面に反映しますか？", base.Text);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    FlatButtonUpdate_ButtonClick(this, new UpdateButtonClickArgs(prevTypeItem, prevElClassID));
                }
                else if (dialogResult == System.Windows.Forms.DialogResult.No)
                {
                    // The class list still shows the old type's classes here, so its selection
                    // names the class to undo.
                    uint elClassID = 0u;
                    if (valueBoxElClass.Visible)
                    {
                        elClassID = ((ElectricBoardClassificationItem)valueBoxElClass.SelectedItem).ID;
                    }
                    if (prevTypeItem.SaveInfoDict.ContainsKey(elClassID))
                    {
                        string filename = prevTypeItem.SaveInfoDict[elClassID].Filename;
                        backupOriginalFileDict.Undo(elClassID, filename);
                    }
                }
                else
                {
                    skipTypeSelectedIndexChanged = true;
                    valueBoxType.SelectedItem = prevTypeItem;
                    skipTypeSelectedIndexChanged = false;
                    return;
                }
            }
            // The old type's files stay in its dictionary and are reused when it is selected
            // again, which is why No restores them from the backup.
            cellFrames.Collection.Clear();
            prevTypeItem.IsDirty = false;
        }
        TypeItem typeItem = (TypeItem)valueBoxType.SelectedItem;
        prevTypeItem = typeItem;
        backupOriginalFileDict.Discard();
        UpdateButtonStatus();
        Refresh();
        dataLinkSpreadsheetGearView.Visible = false;
        // Plain events reload the view; TypeSelectedArgs can turn that off.
        bool reloadView = true;
        if (e is TypeSelectedArgs typeSelectedArgs)
        {
            reloadView = typeSelectedArgs.Reload;
        }
        if (!RunDatalinkSave(typeItem, reloadView))
        {
            ActiveBrandNewWorkbook();
            prevTypeItem = null;
            valueBoxElClass.Visible = false;
            valueBoxElClass.Items.Clear();
            prevElClassID = 0u;
            roomFloorAdjuster = null;
        }
        dataLinkSpreadsheetGearView.Visible = true;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Follows the same pattern for the class list: a dirty type with a previous class asks whether
    /// to apply, undo or cancel, and Cancel reselects the item with the previous ID under the skip
    /// flag. The selected class's file is then loaded, its main sheet selected and its ID recorded.
    /// A class without save info leaves the view and prevElClassID unchanged.
    /// </summary>
    private void ValueBoxElClass_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        if (skipElClassSelectedIndexChanged)
        {
            return;
        }
        inputDialog?.Close();
        if (prevElClassID != 0)
        {
            TypeItem typeItem = (TypeItem)valueBoxType.SelectedItem;
            if (typeItem.IsDirty)
            {
                System.Windows.Forms.DialogResult dialogResult = ValleLia.Application.MessageBox.ShowQuestionYesNoCancel("プレビューが編集されています。\nレブロ図面に反映しますか？", base.Text);
                switch (dialogResult)
                {
                    case System.Windows.Forms.DialogResult.Yes:
                        FlatButtonUpdate_ButtonClick(this, new UpdateButtonClickArgs(typeItem, prevElClassID));
                        break;
                    case System.Windows.Forms.DialogResult.No:
                        if (typeItem.SaveInfoDict.ContainsKey(prevElClassID))
                        {
                            string filename = typeItem.SaveInfoDict[prevElClassID].Filename;
                            backupOriginalFileDict.Undo(prevElClassID, filename);
                        }
                        break;
                    default:
                        {
                            foreach (ElectricBoardClassificationItem item in valueBoxElClass.Items.OfType<ElectricBoardClassificationItem>())
                            {
                                if (item.ID == prevElClassID)
                                {
                                    skipElClassSelectedIndexChanged = true;
                                    valueBoxElClass.SelectedItem = item;
                                    skipElClassSelectedIndexChanged = false;
                                    break;
                                }
                            }
                            GC.KeepAlive(this);
                            return;
                        }
                }
            }
            // Cleared whether the edits were applied or undone, since the next class starts from
            // its own file.
            typeItem.IsDirty = false;
        }
        dataLinkSpreadsheetGearView.Visible = false;
        if (valueBoxElClass.SelectedItem is ElectricBoardClassificationItem electricBoardClassificationItem)
        {
            TypeItem typeItem = (TypeItem)valueBoxType.SelectedItem;
            uint iD = electricBoardClassificationItem.ID;
            if (typeItem.SaveInfoDict.ContainsKey(iD))
            {
                uint iD2 = electricBoardClassificationItem.ID;
                string filename2 = typeItem.SaveInfoDict[iD2].Filename;
                dataLinkSpreadsheetGearView.ExcelFileName = filename2;
                dataLinkSpreadsheetGearView.SelectSheet(typeItem.DataLinkSetting.ExcelSetting.CellRange.MainRange.SheetName);
                prevElClassID = electricBoardClassificationItem.ID;
            }
        }
        dataLinkSpreadsheetGearView.Visible = true;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Follows the view's enabled state, which tracks its parent panel while that panel is disabled
    /// during Excel editing. Disabling hides the frames and shows a gray copy of the sheet.
    /// Enabling restores the original sheet and redraws the frames from the kept list.
    /// </summary>
    private void DataLinkSpreadsheetGearView_EnabledChanged(object sender, System.EventArgs e)
    {
        if (dataLinkSpreadsheetGearView.Enabled)
        {
            if (!string.IsNullOrEmpty(hiddenSheetname))
            {
                UpdateSpreadsheetGearViewEnabled(enable: true);
                hiddenSheetname = null;
            }
            cellFrames.Disable = false;
            foreach (CellInfo item in cellFrames.Collection)
            {
                System.Drawing.Color color = item.Color;
                dataLinkSpreadsheetGearView.RubberColor.AddFrame(item.Range, color, item.Width, true);
            }
            panelZoom.Enabled = true;
        }
        else
        {
            cellFrames.Disable = true;
            dataLinkSpreadsheetGearView.RubberColor.Items.Clear();
            dataLinkSpreadsheetGearView.Invalidate();
            panelZoom.Enabled = false;
            UpdateSpreadsheetGearViewEnabled(enable: false);
        }
    }

    private void DataLinkSpreadsheetGearView_VisibleChanged(object sender, System.EventArgs e)
    {
        if (dataLinkSpreadsheetGearView.Visible)
        {
            panelZoom.Enabled = true;
            panelDisabled.Visible = false;
        }
        else
        {
            // The placeholder panel takes the view's bounds and covers the area while the view is
            // hidden.
            System.Drawing.Rectangle bounds = dataLinkSpreadsheetGearView.Bounds;
            panelDisabled.Bounds = bounds;
            panelDisabled.Visible = true;
            panelZoom.Enabled = false;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Runs when the view switches sheet or loads a book. It syncs the zoom track bar, warns about
    /// a protected sheet, and rebuilds the frames for that sheet and the current class (0 without a
    /// class list).
    /// </summary>
    private void DataLinkSpreadsheetGearView_ActiveTabChanged(object sender, ActiveTabChangedEventArgs e)
    {
        if (skipActiveTabChanged)
        {
            return;
        }
        trackBarZoom.Value = dataLinkSpreadsheetGearView.Zoom;
        IWorksheet iWorksheet = null;
        if (e.TabIndex >= 0 && e.TabIndex < dataLinkSpreadsheetGearView.ActiveWorkbook.Worksheets.Count)
        {
            iWorksheet = dataLinkSpreadsheetGearView.ActiveWorkbook.Worksheets[e.TabIndex];
        }
        if (iWorksheet != null)
        {
            if (iWorksheet.ProtectContents)
            {
                ValleLia.Application.MessageBox.ShowWarning("このシートは保護されているため、プレビュー・編集が行えない可能性があります。", base.Text);
            }
            TypeItem typeItem = (TypeItem)valueBoxType.SelectedItem;
            if (valueBoxElClass.Visible)
            {
                if (valueBoxElClass.SelectedItem is ElectricBoardClassificationItem electricBoardClassificationItem)
                {
                    UpdateFrameCells(typeItem, electricBoardClassificationItem.ID, iWorksheet);
                }
            }
            else
            {
                UpdateFrameCells(typeItem, 0u, iWorksheet);
            }
        }
    }

    /// <summary>
    /// Escape closes the dialog as Cancel unless the cell input dialog is open. Delete empties each
    /// selected editable cell that holds text, under the view's lock, and marks the type dirty only
    /// if some cell actually changed.
    /// </summary>
    private void DataLinkSpreadsheetGearView_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
    {
        if (e.KeyCode == System.Windows.Forms.Keys.Escape)
        {
            if (inputDialog == null)
            {
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }
        else if (e.KeyCode == System.Windows.Forms.Keys.Delete)
        {
            TypeItem typeItem = (TypeItem)valueBoxType.SelectedItem;
            IRange[] selectedEditableCells = GetSelectedEditableCells();
            dataLinkSpreadsheetGearView.GetLock();
            for (int i = 0; i < selectedEditableCells.Length; i++)
            {
                IRange iRange = selectedEditableCells[i];
                if (iRange.Value != null && !string.IsNullOrEmpty(iRange.Value.ToString()))
                {
                    typeItem.IsDirty = true;
                    UpdateButtonStatus();
                    iRange.Value = "";
                }
            }
            dataLinkSpreadsheetGearView.ReleaseLock();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Shows the arrow cursor over editable cells; elsewhere the view keeps its own cursor choice.
    /// </summary>
    private void DataLinkSpreadsheetGearView_MouseCursorChanging(object sender, DataLinkSpreadsheetGearViewMouseCursorArgs e)
    {
        IRange cellRange = e.CellRange;
        if (cellFrames.Contains(cellRange, typeof(EditableCellInfo)))
        {
            e.CursorName = "Arrow";
            e.Result = true;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// A left double-click inside an editable frame opens the cell input dialog modelessly, unless
    /// one is already open or the cell is protected. The blink timer is created once and restarted
    /// with its phase at 0 degrees.
    /// </summary>
    private void DataLinkSpreadsheetGearView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            System.Drawing.Point pos = dataLinkSpreadsheetGearView.PointToClient(Control.MousePosition);
            if (dataLinkSpreadsheetGearView.GetPane(pos) != null)
            {
                IRange cellRange = dataLinkSpreadsheetGearView.GetCellRange(pos);
                if (cellFrames.Contains(cellRange, typeof(EditableCellInfo)) && inputDialog == null)
                {
                    if (IsCellUserProtected(cellRange))
                    {
                        ValleLia.Application.MessageBox.ShowError("このセルは保護されているため編集できません。", base.Text);
                        GC.KeepAlive(this);
                        return;
                    }
                    if (blinkTimer == null)
                    {
                        blinkTimer = new System.Windows.Forms.Timer();
                        blinkTimer.Interval = 100;
                        blinkTimer.Tick += OnBlinkTimer;
                    }
                    blinkTimer.Tag = 0.0;
                    blinkTimer.Start();
                    inputDialog = new DataLinkPreviewEditInputDialog();
                    inputDialog.EditingCell = cellRange;
                    inputDialog.FormClosed += InputDialog_OnFormClosed;
                    inputDialog.Show(this);
                }
            }
        }
    }

    /// <summary>
    /// Builds the tooltip for hovered frames from the frames that exactly match them. Board-link
    /// frames give a fixed label plus the board type text, and property frames give the property
    /// name. Duplicates are dropped and the lines are joined with newlines; no match leaves the
    /// text empty.
    /// </summary>
    private void DataLinkSpreadsheetGearView_RubberColorToolTipRequest(object sender, DataLinkSpreadsheetGearViewRubberColorToolTipArgs e)
    {
        e.Text = "";
        HashSet<string> hashSet = new HashSet<string>();
        foreach (DataLinkRubberColor.Item item2 in e.Items)
        {
            CellInfo[] cells = cellFrames.GetCells(item2.Range);
            for (int i = 0; i < cells.Length; i++)
            {
                CellInfo cellInfo = cells[i];
                string text = null;
                if (cellInfo.ElBoardLink != null)
                {
                    text = "盤の管理" + "\r\n" + Command.GetElBoardTypeText(cellInfo.ElBoardLink);
                }
                else if (!string.IsNullOrEmpty(cellInfo.PropertyID))
                {
                    text = dataLinkSpreadsheetGearView.GetToolTipPropertyName(cellInfo.PropertyID);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    hashSet.Add(text);
                }
            }
        }
        if (hashSet.Count > 0)
        {
            e.Text = string.Join("\n", hashSet);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Stops the blink and removes the filled overlay from the edited cell while re-adding its
    /// plain frames. Only an OK close that changed the value marks the type dirty. The dialog is
    /// disposed and the field cleared, allowing the next double-click.
    /// </summary>
    private void InputDialog_OnFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
        blinkTimer.Stop();
        IRange editingCell = inputDialog.EditingCell;
        DataLinkRubberColor.Item[] array = dataLinkSpreadsheetGearView.RubberColor.RemoveByRange(editingCell);
        for (int i = 0; i < array.Length; i++)
        {
            DataLinkRubberColor.Item item = array[i];
            if (!item.FillColor.HasValue)
            {
                dataLinkSpreadsheetGearView.RubberColor.Items.Add(item);
            }
        }
        dataLinkSpreadsheetGearView.Invalidate();
        if (inputDialog.DialogResult == System.Windows.Forms.DialogResult.OK && inputDialog.UpdateValue)
        {
            ((TypeItem)valueBoxType.SelectedItem).IsDirty = true;
            UpdateButtonStatus();
        }
        ((System.IDisposable)inputDialog)?.Dispose();
        inputDialog = null;
    }

    /// <summary>
    /// Opens the current class's preview in Excel. The view's workbook is saved to a new temporary
    /// file with the same extension, replacing the previous edit copy, and Excel opens it visibly.
    /// The dialog enters editing mode only when Excel starts and the book opens; a class without a
    /// file does nothing.
    /// </summary>
    private void FlatButtonExcel_ButtonClick(object sender, System.EventArgs e)
    {
        inputDialog?.Close();
        TypeItem item = null;
        uint elClassID = 0u;
        GetCurrentStatus(ref item, ref elClassID);
        string text = null;
        if (item.SaveInfoDict.ContainsKey(elClassID))
        {
            text = item.SaveInfoDict[elClassID].Filename;
        }
        if (string.IsNullOrEmpty(text))
        {
            GC.KeepAlive(this);
            return;
        }
        if (excelEditFilename != null)
        {
            Temporary.DeleteFile(excelEditFilename);
        }
        string fileName = Temporary.CreateFileName(System.IO.Path.GetExtension(text).TrimStart('.'));
        string editFileName = (excelEditFilename = fileName);
        SaveActiveWorkbook(editFileName);
        WaitCursor.Start();
        if (excelApp.Begin())
        {
            ExcelWorkBooks workbooks = excelApp.GetWorkbooks();
            if (workbooks != null && workbooks.Open(excelEditFilename))
            {
                excelApp.Visible = true;
                UpdateExcelEditingMode(isWorking: true);
            }
        }
        WaitCursor.End();
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The step is the track bar minimum, 10: 100 goes to 90, and 15 stops at the minimum of 10.
    /// </summary>
    private void FlatButtonZoomDown_ButtonClick(object sender, System.EventArgs e)
    {
        System.Windows.Forms.TrackBar trackBarZoom = this.trackBarZoom;
        int value = this.trackBarZoom.Value;
        int step = this.trackBarZoom.Minimum;
        trackBarZoom.Value = System.Math.Max(this.trackBarZoom.Minimum, value - step);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds the same step, capped at the maximum: 395 goes to 400.
    /// </summary>
    private void FlatButtonZoomUp_ButtonClick(object sender, System.EventArgs e)
    {
        System.Windows.Forms.TrackBar trackBarZoom = this.trackBarZoom;
        int value = this.trackBarZoom.Value;
        int step = this.trackBarZoom.Minimum;
        trackBarZoom.Value = System.Math.Min(this.trackBarZoom.Maximum, value + step);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Shows the value as a percent label and applies it to the view.
    /// </summary>
    private void TrackBarZoom_ValueChanged(object sender, System.EventArgs e)
    {
        string text = "{0}%";
        flatButtonValue.ButtonText = string.Format(text, trackBarZoom.Value);
        dataLinkSpreadsheetGearView.Zoom = trackBarZoom.Value;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Resets the zoom to 100 percent; the change handler updates the label and the view.
    /// </summary>
    private void FlatButtonValue_ButtonClick(object sender, System.EventArgs e)
    {
        trackBarZoom.Value = 100;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Applies the current preview to the drawing; a disabled button or a clean type does nothing.
    /// The dirty flag is cleared first, and the view's workbook is written over the class file. The
    /// load then runs with an action: Recreate when called for a selection being left, Reload for a
    /// normal click while DialogResult is None, and None when the dialog is closing.
    /// </summary>
    private void FlatButtonUpdate_ButtonClick(object sender, System.EventArgs e)
    {
        if (!flatButtonUpdate.Enabled)
        {
            GC.KeepAlive(this);
            return;
        }
        inputDialog?.Close();
        TypeItem item = null;
        uint elClassID = 0u;
        UpdateButtonClickArgs updateButtonClickArgs = e as UpdateButtonClickArgs;
        if (updateButtonClickArgs != null)
        {
            item = updateButtonClickArgs.ChangingTypeItem;
            elClassID = updateButtonClickArgs.ChangingElClassID;
        }
        else
        {
            GetCurrentStatus(ref item, ref elClassID);
        }
        if (!item.IsDirty)
        {
            return;
        }
        // Cleared before the load, so a rerun of the type handler during the load sees no pending
        // edits.
        item.IsDirty = false;
        UpdateButtonStatus();
        if (item.SaveInfoDict.ContainsKey(elClassID))
        {
            DataLinkBatchSaveInfo dataLinkBatchSaveInfo = item.SaveInfoDict[elClassID];
            SaveActiveWorkbook(dataLinkBatchSaveInfo.Filename);
            UpdatedAct act = UpdatedAct.None;
            if (updateButtonClickArgs != null)
            {
                act = UpdatedAct.Recreate;
            }
            else if (base.DialogResult == System.Windows.Forms.DialogResult.None)
            {
                act = UpdatedAct.Reload;
            }
            UpdateRebroDrawing(item, elClassID, act);
        }
    }

    /// <summary>
    /// Visibility and enabled changes both resync the system menu's Close item with the button.
    /// </summary>
    private void ButtonClose_VisibleChanged(object sender, System.EventArgs e)
    {
        EnableSystemCloseMenu(buttonClose.Enabled);
        GC.KeepAlive(this);
    }

    private void ButtonClose_EnabledChanged(object sender, System.EventArgs e)
    {
        EnableSystemCloseMenu(buttonClose.Enabled);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Pulses the edited cell in red on each tick. The phase advances 30 degrees and the opacity is
    /// the absolute cosine, so the fill alpha runs 255, 220, 127, 0, 127, 220 and repeats every six
    /// ticks, about 600 ms at 100 ms per tick. Only the filled overlay is replaced; frames without
    /// fill are put back.
    /// </summary>
    private void OnBlinkTimer(object sender, System.EventArgs e)
    {
        if (!(sender is System.Windows.Forms.Timer timer))
        {
            return;
        }
        if (inputDialog != null)
        {
            double r = ValleLia.Math.Angle.ReviseHalf180((double)timer.Tag);
            double alphaRatio = System.Math.Abs(System.Math.Cos(ValleLia.Math.Angle.ToRadian(r)));
            System.Drawing.Color fillColor = System.Drawing.Color.FromArgb((int)(alphaRatio * 255.0), System.Drawing.Color.Red);
            System.Drawing.Color lineColor = System.Drawing.Color.FromArgb((int)(alphaRatio * 32.0), System.Drawing.Color.Red);
            timer.Tag = r + 30.0;
            IRange editingCell = inputDialog.EditingCell;
            DataLinkRubberColor.Item[] array = dataLinkSpreadsheetGearView.RubberColor.RemoveByRange(editingCell);
            for (int i = 0; i < array.Length; i++)
            {
                DataLinkRubberColor.Item item = array[i];
                if (!item.FillColor.HasValue)
                {
                    dataLinkSpreadsheetGearView.RubberColor.Items.Add(item);
                }
            }
            IRange range = inputDialog.EditingCell;
            dataLinkSpreadsheetGearView.RubberColor.Add(range, lineColor, fillColor, 3f, true);
            dataLinkSpreadsheetGearView.Invalidate();
        }
        GC.KeepAlive(this);
    }
}
