/*
 * Builds a resizable dialog whose grid lists page layouts under group header rows, and gives
 * callers the resulting viewports, entities and selection through properties. Each grid row
 * carries its meaning in its Tag: group headers hold a LayoutGroupData, and layout rows hold the
 * LayoutData built in AddLayout. AddLayout looks up or creates its group's header with
 * GetLayoutInsertIndex, then inserts its row at the end of that group's block. Layouts added this
 * way are also recorded by ID in the layouts dictionary and in itemIDSet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class LayoutTabSettingDialog : Form
    {
        #region -Columns-

        /// <summary>
        /// Column positions in the grid. They must match the order of Columns.AddRange in
        /// InitializeComponent and the order in which CreateGroupRow adds cells, or values land
        /// under the wrong header.
        /// </summary>
        public const int NameColumnIndex = 0;
        public const int ColorColumnIndex = 1;
        public const int HideColumnIndex = 2;
        public const int PaperSizeColumnIndex = 3;
        public const int ViewScaleColumnIndex = 4;
        public const int ViewOnlyColumnIndex = 5;
        public const int ViewCenterColumnIndex = 6;
        public const int FramePrintColumnIndex = 7;
        public const int ViewportNamePrintColumnIndex = 8;

        #endregion

        #region -Variable/Constant-

        /// <summary>
        /// Command passed in by the caller; its Database is read once in the constructor to count
        /// private viewport entities per viewport name.
        /// </summary>
        private Command cmd;
        private Viewports viewports = null;
        private DbEntities dbEntities = null;
        private DbEntities deleteEntities;
        /// <summary>
        /// Maps each added layout's ID to its Layout object. A repeated ID replaces the earlier
        /// entry here.
        /// </summary>
        private Dictionary<uint, Layout> layouts;
        private UInt32Collection itemIDSet;
        private ValleLia.Tools.StringCounter privateViewportEntity_Counter;
        private ContextMenuCommands contextMenuCommand;
        private List<ItemData> selectedItems;
        private List<ItemData> backupItems;
        private string documentName;

        /// <summary>
        /// Value list looked up under "BooleanDoCancel", replaced by an empty ValueList when the
        /// lookup returns null, so later code always has a list to read.
        /// </summary>
        private ValueList booleanDoCancelValueList;

        #endregion

        #region -Constructor-

        public LayoutTabSettingDialog(Command cmd, string documentName)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // rethrown, so the caller never receives a partly initialized dialog.
            try
            {
                InitializeComponent();

                // Runs after InitializeComponent, which sets the border style to None, so this
                // assignment is the one that takes effect and makes the dialog resizable.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                // The minimum of 650 by 250 is given in logical units and scaled through
                // DpiHelper, so the limit keeps its proportion on high-DPI screens.
                Size minimumSize = new Size(DpiHelper.ToDevice(650), DpiHelper.ToDevice(250));
                this.MinimumSize = minimumSize;

                DpiHelper.SetupDefaultFont(this);

                this.cmd = cmd;
                this.dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

                // Created empty here and exposed read-only through DeleteEntities, so callers
                // always get a non-null collection even when nothing was deleted.
                this.deleteEntities = new DbEntities();
                this.layouts = new Dictionary<uint, Layout>();

                UpdateButtonStatus();

                this.itemIDSet = new UInt32Collection();
                // The context menu result starts as None, so a caller reading ContextMenuCommand
                // after no menu action sees that value.
                this.contextMenuCommand = ContextMenuCommands.None;
                this.selectedItems = new List<ItemData>();
                this.privateViewportEntity_Counter = Command.GetPrivateViewportEntityCountEveryViewportName(cmd.Database);

                ValueList valueList = (ValueList)ValleLia.Application.ValueLists["BooleanDoCancel"];
                this.booleanDoCancelValueList = (valueList != null) ? valueList : new ValueList();

                this.documentName = documentName;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on the explicit disposal path. The finalizer
            // path skips them and goes straight to the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region -Property-

        /// <summary>
        /// Set by the caller. The field starts as null and is not filled anywhere in this code.
        /// </summary>
        public Viewports Viewports
        {
            set { this.viewports = value; }
            get { return this.viewports; }
        }

        public DbEntities DBEntities
        {
            set { this.dbEntities = value; }
            get { return this.dbEntities; }
        }

        public DbEntities DeleteEntities
        {
            get { return this.deleteEntities; }
        }

        public ContextMenuCommands ContextMenuCommand
        {
            get { return this.contextMenuCommand; }
        }

        public List<ItemData> SelectedItems
        {
            get { return this.selectedItems; }
        }

        #endregion

        #region -Non Public Method-

        #region {Manipulation Group}

        /// <summary>
        /// Appends a collapsed-false header row at the bottom of the grid. It does not check for an
        /// existing group of the same name.
        /// </summary>
        private void AddGroup(String group)
        {
            DataGridViewRow row = CreateGroupRow(group, false);

            this.dataGridView.Rows.Add(row);
        }

        /// <summary>
        /// Adds headers in array order. A null array throws on groups.Length.
        /// </summary>
        public void AddGroup(String[] groups)
        {
            for (int i = 0; i < groups.Length; i++)
            {
                AddGroup(groups[i]);
            }
        }

        /// <summary>
        /// Builds a header row with one empty text cell per column, nine in all. The row is
        /// recognized as a group only by the LayoutGroupData in its Tag, not by any cell text. A
        /// null or empty group name falls back to the same default name that AddLayout uses, so
        /// both paths agree on the group for layouts with no group.
        /// </summary>
        private DataGridViewRow CreateGroupRow(String group, Boolean isCollapse)
        {
            if (String.IsNullOrEmpty(group))
            {
                group = "未設定";
            }

            DataGridViewRow row = new DataGridViewRow();

            DataGridViewTextBoxCell nameCell = new DataGridViewTextBoxCell();
            nameCell.Value = String.Empty;
            row.Cells.Add(nameCell);

            DataGridViewTextBoxCell colorCell = new DataGridViewTextBoxCell();
            colorCell.Value = String.Empty;
            row.Cells.Add(colorCell);

            DataGridViewTextBoxCell visibleCell = new DataGridViewTextBoxCell();
            visibleCell.Value = String.Empty;
            row.Cells.Add(visibleCell);

            DataGridViewTextBoxCell paperSizeCell = new DataGridViewTextBoxCell();
            paperSizeCell.Value = String.Empty;
            row.Cells.Add(paperSizeCell);

            DataGridViewTextBoxCell scaleCell = new DataGridViewTextBoxCell();
            scaleCell.Value = String.Empty;
            row.Cells.Add(scaleCell);

            DataGridViewTextBoxCell viewOnlyCell = new DataGridViewTextBoxCell();
            viewOnlyCell.Value = String.Empty;
            row.Cells.Add(viewOnlyCell);

            DataGridViewTextBoxCell centerPosCell = new DataGridViewTextBoxCell();
            centerPosCell.Value = String.Empty;
            row.Cells.Add(centerPosCell);

            DataGridViewTextBoxCell framePrintCell = new DataGridViewTextBoxCell();
            framePrintCell.Value = String.Empty;
            row.Cells.Add(framePrintCell);

            DataGridViewTextBoxCell viewportNamePrintCell = new DataGridViewTextBoxCell();
            viewportNamePrintCell.Value = String.Empty;
            row.Cells.Add(viewportNamePrintCell);

            LayoutGroupData groupDate = new LayoutGroupData();
            groupDate.Name = group;
            groupDate.Collapse = isCollapse;

            row.Tag = groupDate;

            return row;
        }

        /// <summary>
        /// Does nothing for a null layout. The row index is found before the row is built, because
        /// finding it may first append a new group header.
        /// </summary>
        public void AddLayout(Layout layout)
        {
            if (layout != null)
            {
                string group = layout.TabGroup;
                if (String.IsNullOrEmpty(group))
                {
                    group = "未設定";
                }

                int index = GetLayoutInsertIndex(group);

                LayoutData data = new LayoutData();
                data.ID = layout.ID;
                data.Name = layout.Name;
                data.Color = layout.TabColor;
                data.Hide = layout.TabHide;
                data.Group = group;
                data.PaperSize = layout.PaperName;
                data.PaperWidth = layout.Size.Width;
                data.PaperHeight = layout.Size.Height;
                data.ViewScales = GetViewScales(layout);
                // The change ratios start at 1.0 and the changed view size starts as a new
                // ViewRangeSizeF.
                data.ChangeRatio = 1.0;
                data.ChangeViewSize = new ViewRangeSizeF();
                data.ChangeViewRatio = 1.0;

                this.layouts[layout.ID] = layout;

                DataGridViewRow row = CreateLayoutRow(data);
                this.dataGridView.Rows.Insert(index, row);

                this.itemIDSet.Add(layout.ID);
            }
        }

        /// <summary>
        /// Returns the index of the first group header after the matching one, which places the
        /// layout at the end of its group. Example with rows [A header, L1, B header, L2]: for "A",
        /// the match at 0 and the next header at 2 give index 2. For "B", no later header exists,
        /// so the result is the row count, 4. For "C", no match is found, a header is appended, and
        /// the result is the new count, 5, which places the layout just under that header. Every
        /// row Tag is cast to ItemData, so rows with another Tag type throw here.
        /// </summary>
        private int GetLayoutInsertIndex(string group)
        {
            int index = -1;
            bool isInsert = false;

            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                DataGridViewRow row = this.dataGridView.Rows[i];
                ItemData itemData = (ItemData)row.Tag;

                if (itemData is LayoutGroupData)
                {
                    if (isInsert)
                    {
                        index = i;
                        break;
                    }

                    // Only the first header whose name matches is used. When two headers share a
                    // name, the second one ends the block.
                    if (itemData.Name == group)
                    {
                        isInsert = true;
                    }
                }
            }

            if (!isInsert)
            {
                AddGroup(group);
            }

            // Still negative when the group is the last one or was just created. The count is read
            // after AddGroup, so it includes the new header.
            if (index < 0)
            {
                index = this.dataGridView.Rows.Count;
            }

            return index;
        }

        #endregion

        #region {Common}

        /// <summary>
        /// Turns each viewport's scale into its reciprocal rounded to three decimals, keyed by
        /// viewport ID. For example, a scale of 0.01 gives 100, and a scale of 0.003 gives 333.333.
        /// A repeated ID keeps the last value.
        /// </summary>
        private Dictionary<uint, double> GetViewScales(Layout layout)
        {
            var result = new Dictionary<uint, double>();

            foreach (var viewport in layout.ViewportList.List)
            {
                var id = viewport.ID;

                result[id] = System.Math.Round(1 / viewport.Scale, 3);
            }

            return result;
        }

        #endregion

        #endregion

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutTabSettingDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.visibleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.paperSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scaleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewOnlyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.centerPosColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.framePrintColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.viewportNamePrintColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.collapseButton = new ValleLia.Forms.Controls.FlatButton();
            this.expandButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new ValleLia.Forms.Controls.FlatButton();
            this.delButton = new ValleLia.Forms.Controls.FlatButton();
            this.editButton = new ValleLia.Forms.Controls.FlatButton();
            this.copyButton = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectViewOnlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectCommonTopPlaneViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.delToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectViewOnlyButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.outputButton = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.dataGridViewContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.colorColumn,
            this.visibleColumn,
            this.paperSizeColumn,
            this.scaleColumn,
            this.viewOnlyColumn,
            this.centerPosColumn,
            this.framePrintColumn,
            this.viewportNamePrintColumn});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.dataGridView_RowsMoveInserted);
            this.dataGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.dataGridView_RowsMoveInsert);
            this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.dataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseClick);
            this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseUp);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colorColumn
            // 
            resources.ApplyResources(this.colorColumn, "colorColumn");
            this.colorColumn.Name = "colorColumn";
            this.colorColumn.ReadOnly = true;
            this.colorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // visibleColumn
            // 
            resources.ApplyResources(this.visibleColumn, "visibleColumn");
            this.visibleColumn.Name = "visibleColumn";
            this.visibleColumn.ReadOnly = true;
            this.visibleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // paperSizeColumn
            // 
            resources.ApplyResources(this.paperSizeColumn, "paperSizeColumn");
            this.paperSizeColumn.Name = "paperSizeColumn";
            this.paperSizeColumn.ReadOnly = true;
            this.paperSizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scaleColumn
            // 
            resources.ApplyResources(this.scaleColumn, "scaleColumn");
            this.scaleColumn.Name = "scaleColumn";
            this.scaleColumn.ReadOnly = true;
            this.scaleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // viewOnlyColumn
            // 
            resources.ApplyResources(this.viewOnlyColumn, "viewOnlyColumn");
            this.viewOnlyColumn.Name = "viewOnlyColumn";
            this.viewOnlyColumn.ReadOnly = true;
            this.viewOnlyColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // centerPosColumn
            // 
            resources.ApplyResources(this.centerPosColumn, "centerPosColumn");
            this.centerPosColumn.Name = "centerPosColumn";
            this.centerPosColumn.ReadOnly = true;
            this.centerPosColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // framePrintColumn
            // 
            resources.ApplyResources(this.framePrintColumn, "framePrintColumn");
            this.framePrintColumn.Name = "framePrintColumn";
            this.framePrintColumn.ReadOnly = true;
            this.framePrintColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // viewportNamePrintColumn
            // 
            this.viewportNamePrintColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.viewportNamePrintColumn, "viewportNamePrintColumn");
            this.viewportNamePrintColumn.Name = "viewportNamePrintColumn";
            this.viewportNamePrintColumn.ReadOnly = true;
            this.viewportNamePrintColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            this.downButton.ButtonClick += new System.EventHandler(this.DownButton_Click);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            this.upButton.ButtonClick += new System.EventHandler(this.UpButton_Click);
            // 
            // collapseButton
            // 
            resources.ApplyResources(this.collapseButton, "collapseButton");
            this.collapseButton.ButtonImageKey = "FolderMinus";
            this.collapseButton.FlatStyle = false;
            this.collapseButton.Name = "collapseButton";
            this.collapseButton.ShowImage = true;
            this.collapseButton.ShowText = false;
            this.collapseButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.collapseButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.collapseButton.ButtonClick += new System.EventHandler(this.CollapseButton_Click);
            // 
            // expandButton
            // 
            resources.ApplyResources(this.expandButton, "expandButton");
            this.expandButton.ButtonImageKey = "FolderPlus";
            this.expandButton.FlatStyle = false;
            this.expandButton.Name = "expandButton";
            this.expandButton.ShowImage = true;
            this.expandButton.ShowText = false;
            this.expandButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.expandButton.ButtonClick += new System.EventHandler(this.ExpandButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addButton.ButtonClick += new System.EventHandler(this.AddButton_Click);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.FlatStyle = false;
            this.delButton.Name = "delButton";
            this.delButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.delButton.ButtonClick += new System.EventHandler(this.DelButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editButton.ButtonClick += new System.EventHandler(this.EditButton_Click);
            // 
            // copyButton
            // 
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.FlatStyle = false;
            this.copyButton.Name = "copyButton";
            this.copyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.copyButton.ButtonClick += new System.EventHandler(this.CopyButton_Click);
            // 
            // dataGridViewContextMenuStrip
            // 
            resources.ApplyResources(this.dataGridViewContextMenuStrip, "dataGridViewContextMenuStrip");
            this.dataGridViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectViewOnlyToolStripMenuItem,
            this.selectCommonTopPlaneViewToolStripMenuItem,
            this.toolStripSeparator1,
            this.editToolStripMenuItem,
            this.delToolStripMenuItem,
            this.propertyToolStripMenuItem});
            this.dataGridViewContextMenuStrip.Name = "contextMenuStrip";
            this.dataGridViewContextMenuStrip.ShowImageMargin = false;
            this.dataGridViewContextMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.DataGridViewContextMenuStrip_Closed);
            this.dataGridViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.DataGridViewContextMenuStrip_Opening);
            // 
            // selectViewOnlyToolStripMenuItem
            // 
            resources.ApplyResources(this.selectViewOnlyToolStripMenuItem, "selectViewOnlyToolStripMenuItem");
            this.selectViewOnlyToolStripMenuItem.Name = "selectViewOnlyToolStripMenuItem";
            this.selectViewOnlyToolStripMenuItem.Click += new System.EventHandler(this.SelectViewOnlyToolStripMenuItem_Click);
            // 
            // selectCommonTopPlaneViewToolStripMenuItem
            // 
            resources.ApplyResources(this.selectCommonTopPlaneViewToolStripMenuItem, "selectCommonTopPlaneViewToolStripMenuItem");
            this.selectCommonTopPlaneViewToolStripMenuItem.AutoToolTip = true;
            this.selectCommonTopPlaneViewToolStripMenuItem.Name = "selectCommonTopPlaneViewToolStripMenuItem";
            this.selectCommonTopPlaneViewToolStripMenuItem.Click += new System.EventHandler(this.SelectCommonTopPlaneViewToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // editToolStripMenuItem
            // 
            resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.EditToolStripMenuItem_Click);
            // 
            // delToolStripMenuItem
            // 
            resources.ApplyResources(this.delToolStripMenuItem, "delToolStripMenuItem");
            this.delToolStripMenuItem.Name = "delToolStripMenuItem";
            this.delToolStripMenuItem.Click += new System.EventHandler(this.DelToolStripMenuItem_Click);
            // 
            // propertyToolStripMenuItem
            // 
            resources.ApplyResources(this.propertyToolStripMenuItem, "propertyToolStripMenuItem");
            this.propertyToolStripMenuItem.Name = "propertyToolStripMenuItem";
            this.propertyToolStripMenuItem.Click += new System.EventHandler(this.PropertyToolStripMenuItem_Click);
            // 
            // selectViewOnlyButton
            // 
            resources.ApplyResources(this.selectViewOnlyButton, "selectViewOnlyButton");
            this.selectViewOnlyButton.FlatStyle = false;
            this.selectViewOnlyButton.HelpTopic = null;
            this.selectViewOnlyButton.Name = "selectViewOnlyButton";
            this.selectViewOnlyButton.DropDownButtonClick += new System.EventHandler(this.SelectViewOnlyButton_DropDownButtonClick);
            this.selectViewOnlyButton.ButtonClick += new System.EventHandler(this.SelectViewOnlyButton_ButtonClick);
            // 
            // outputButton
            // 
            resources.ApplyResources(this.outputButton, "outputButton");
            this.outputButton.FlatStyle = false;
            this.outputButton.Name = "outputButton";
            this.outputButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.outputButton.ButtonClick += new System.EventHandler(this.OutputButton_Click);
            // 
            // LayoutTabSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.outputButton);
            this.Controls.Add(this.selectViewOnlyButton);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.collapseButton);
            this.Controls.Add(this.expandButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimizeBox = false;
            this.Name = "LayoutTabSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.dataGridViewContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// OK and Cancel close the dialog through their DialogResult. Cancel is also the form's
        /// CancelButton, so the Escape key triggers it.
        /// </summary>
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// A grid from the product's control library with drag-and-drop row moves turned on. Its
        /// move events are handled by the dataGridView_RowsMove handlers wired in
        /// InitializeComponent.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private ValleLia.Forms.Controls.FlatButton collapseButton;
        private ValleLia.Forms.Controls.FlatButton expandButton;
        private ValleLia.Forms.Controls.FlatButton addButton;
        private ValleLia.Forms.Controls.FlatButton delButton;
        private ValleLia.Forms.Controls.FlatButton editButton;
        private ValleLia.Forms.Controls.FlatButton copyButton;
        private ValleLia.Forms.Controls.FlatButton outputButton;
        private System.Windows.Forms.ContextMenuStrip dataGridViewContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem selectViewOnlyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectCommonTopPlaneViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertyToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private ValleLia.Forms.Controls.SplitFlatButton selectViewOnlyButton;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn colorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn visibleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn paperSizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn scaleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewOnlyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn centerPosColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn framePrintColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn viewportNamePrintColumn;
        private System.Windows.Forms.ToolStripMenuItem delToolStripMenuItem;
    }
}
