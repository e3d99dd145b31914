using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Drawing
{
    /// <summary>
    /// レイヤーの表示状態を制御するパネルです。
    /// </summary>
    public class LayersPanel : UserControl
    {
        private ValleLia.Forms.Controls.CommandButton commandButton;
        /// <summary>
        /// Target selector: index 0 is the current layout and index 1 the current view, exactly as
        /// IsCurrentLayout and IsCurrentViewport test them; its index is saved as BackupTarget.
        /// </summary>
        private ValueBox targetValueBox;
        /// <summary>
        /// List mode selector: index 0 is division mode, 1 group mode and 2 external reference
        /// mode; its index is saved as BackupDivisionType whenever it changes.
        /// </summary>
        private ValueBox division1ValueBox;
        /// <summary>
        /// Narrowing selector refilled by UpdateDivision2ValueBox with either the eleven fixed
        /// divisions or an all-groups entry followed by group names; it is hidden in external
        /// reference mode.
        /// </summary>
        private ValueBox division2ValueBox;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private FlatButton searchButton;
        private FlatButton displayButton;
        /// <summary>
        /// Grid whose rows each carry a LayersPanelDatabase item in Tag; columns 1 and 2 are listed
        /// as NotSelectColumns, so clicks there reach DataGridView_NotSelectColumnCellClick to
        /// toggle states.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ContextMenuStrip dataGridViewContextMenuStrip;
        private ToolStripMenuItem selectLayersToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem reverseDiplayToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem generalToolStripMenuItem;
        private ToolStripMenuItem architectrueToolStripMenuItem;
        private ToolStripMenuItem airPipeToolStripMenuItem;
        /// <summary>
        /// The two air duct items share one Click handler, as do the two extinction items and the
        /// two gas items; the context menu shows one of each pair depending on the list mode.
        /// </summary>
        private ToolStripMenuItem airDuct1ToolStripMenuItem;
        private ToolStripMenuItem sanitaryPipeToolStripMenuItem;
        private ToolStripMenuItem extinction1ToolStripMenuItem;
        private ToolStripMenuItem gas1ToolStripMenuItem;
        private ToolStripMenuItem electricToolStripMenuItem;
        private CheckBox hideNoEntityCheckBox;
        private ToolStripMenuItem airDuct2ToolStripMenuItem;
        private ToolStripMenuItem extinction2ToolStripMenuItem;
        private ToolStripMenuItem gas2ToolStripMenuItem;
        private Panel panel1;
        /// <summary>
        /// Picks one external reference or all of them; it is shown only in external reference
        /// mode, in place of division2ValueBox.
        /// </summary>
        private ValleLia.Forms.Controls.ExternalReferenceComboBox externalReferenceComboBox;
        /// <summary>
        /// Columns are added in the order Column1, Column2, Column3, Column8, giving name, display,
        /// search and entity count at indices 0 to 3; the constructor changes only their on-screen
        /// order.
        /// </summary>
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewImageColumn Column2;
        private DataGridViewImageColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        /// <summary>
        /// Both mask state buttons run their commands by name and are refreshed through
        /// UpdateLayerMaskStateButtons after each rebuild or state change.
        /// </summary>
        private ValleLia.Forms.Controls.CommandButton layerMaskStateRestoreButton;
        private ValleLia.Forms.Controls.CommandButton layerMaskStateStoreButton;
        private Label label1;
        /// <summary>
        /// Holds the name filter box and its two buttons; it is disabled while all external
        /// references are listed, because UpdateItems does not apply the filter in that mode.
        /// </summary>
        private Panel panelFilter;
        private FlatButton flatButtonClearFilter;
        private FlatButton flatButtonFilter;
        private ValueBox textBoxFilter;

        /// <summary>
        /// デザイナに使う部品の管理する変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        // データ

        private LayersPanelDatabase layersPanelDatabase;
        /// <summary>
        /// External reference items last loaded by UpdateDivision2ValueBox; SetSelectedItems
        /// searches it for a matching ID, and it stays null until external reference mode has been
        /// shown once.
        /// </summary>
        private List<ValleLia.Tools.ExternalReferenceSetting.Item> externalItems;
        /// <summary>
        /// Background used for the display and search cells, set by the target selector handler to
        /// the layout or the viewport mask color.
        /// </summary>
        private Color maskBackColor;
        /// <summary>
        /// Set by SetUpdateItemsInIdle and cleared at the end of UpdateItems; while it is set, the
        /// parameterless UpdateState does nothing because the rows are due to be replaced.
        /// </summary>
        private bool updateItemsInIdle;
        /// <summary>
        /// Copy of the database's EditingDatabase flag taken at the end of the last rebuild,
        /// exposed through IsUpdateItemsInEndBackup.
        /// </summary>
        private bool updateItemsInEndBackup;
        /// <summary>
        /// True only while code sets the check box, so its CheckedChanged handler neither writes
        /// the value back to the database nor rebuilds the list.
        /// </summary>
        private bool skipHideNoEntityChangeEvent;
        /// <summary>
        /// Scroll position kept while the panel is hidden and applied by OnVisibleChanged once it
        /// is shown; -1 means no position is waiting.
        /// </summary>
        private int backupFirstDisplayedScrollingRowIndex;
        /// <summary>
        /// Active name filter, or null when none; it hides non-matching layer rows but never folder
        /// rows.
        /// </summary>
        private ValleLia.Tools.TextFilter textFilter;
        /// <summary>
        /// Recent filter texts offered in the filter box's drop-down; FlatButtonFilter_ButtonClick
        /// adds to it.
        /// </summary>
        private ValleLia.Tools.TextFilterHistory textFilterHistory;

        // 定数

        private const int NameColumnIndex = 0;
        /// <summary>
        /// Indices into dataGridView.Columns, matching the order the columns are added in
        /// InitializeComponent, not their on-screen order.
        /// </summary>
        private const int DisplayColumnIndex = 1;
        private const int SearchColumnIndex = 2;
        private const int EntityCountColumnIndex = 3;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public LayersPanel(LayersPanelDatabase layersPanelDatabase)
        {
          // Any failure during setup disposes the control built so far before the exception
          // continues to the caller.
          try
          {
            // 初期化

            this.layersPanelDatabase = layersPanelDatabase;
            // InitializeComponent creates every child control, so it has to run before any of them
            // is touched below.
            this.InitializeComponent();

            // データベース接続時の初期化

            targetValueBox.Items.Add("現在のレイアウト");
            targetValueBox.Items.Add("現在のビュー");
            // One small icon per entry, in the same order as the two entries above.
            targetValueBox.Images = Application.Images.GetSmallIcons(
                new string[] { "Layout", "Viewport" });
            // Restoring the saved target goes through the selector's change handler, which also
            // sets maskBackColor; the grid is still empty here, so that handler skips UpdateState.
            targetValueBox.SelectedIndex = this.layersPanelDatabase.BackupTarget;
            // Indices 0, 1 and 2 are what IsDivision, IsGroup and IsExternal test; no entry is
            // selected yet, because Initialize selects the saved one later.
            division1ValueBox.Items.Add("区分");
            division1ValueBox.Items.Add("グループ");
            division1ValueBox.Items.Add("外部参照");
            // The flag stops HideNoEntityCheckBox_CheckedChanged from writing the same value back
            // to the database and rebuilding a list that is not loaded yet.
            this.skipHideNoEntityChangeEvent = true;
            this.hideNoEntityCheckBox.Checked = this.layersPanelDatabase.HideNoEntity;
            this.skipHideNoEntityChangeEvent = false;
            // Only the on-screen order changes, to display, search, name, entity count; the name
            // and entity count columns end up side by side, which folder rows rely on when
            // painting across both.
            this.Column2.DisplayIndex = 0;
            this.Column3.DisplayIndex = 1;
            this.Column1.DisplayIndex = 2;
            this.Column8.DisplayIndex = 3;
            // Keeps each column header on one line.
            dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            // Filter history is read from and stored in the application parameters under the key
            // Layers.NameFilterHistory, with 20 passed as the third argument.
            textFilterHistory = new TextFilterHistory(
                Application.Parameters, "Layers.NameFilterHistory", 20);

            // 再描画問題対策
            this.backupFirstDisplayedScrollingRowIndex = -1;
          }
          catch (Exception)
          {
            // Releases the partly built control, and the bare throw then passes the original
            // exception on with its stack trace.
            base.Dispose(true);
            throw;
          }
        }

        /// <summary>
        /// Creates every child control, applies localized texts, sizes and positions from the
        /// resources, and connects each control's events to the handlers in this class; the context
        /// menu items are added in the order they appear on screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersPanel));
            this.dataGridViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectLayersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.reverseDiplayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.generalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.architectrueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.airPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.airDuct1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.airDuct2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sanitaryPipeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extinction1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extinction2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gas1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gas2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.electricToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.searchButton = new ValleLia.Forms.Controls.FlatButton();
            this.displayButton = new ValleLia.Forms.Controls.FlatButton();
            this.division2ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.division1ValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.targetValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.commandButton = new ValleLia.Forms.Controls.CommandButton();
            this.hideNoEntityCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelFilter = new System.Windows.Forms.Panel();
            this.textBoxFilter = new ValleLia.Forms.Controls.ValueBox();
            this.flatButtonClearFilter = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonFilter = new ValleLia.Forms.Controls.FlatButton();
            this.layerMaskStateRestoreButton = new ValleLia.Forms.Controls.CommandButton();
            this.layerMaskStateStoreButton = new ValleLia.Forms.Controls.CommandButton();
            this.externalReferenceComboBox = new ValleLia.Forms.Controls.ExternalReferenceComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panel1.SuspendLayout();
            this.panelFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewContextMenuStrip
            // 
            resources.ApplyResources(this.dataGridViewContextMenuStrip, "dataGridViewContextMenuStrip");
            this.dataGridViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectLayersToolStripMenuItem,
            this.toolStripSeparator1,
            this.reverseDiplayToolStripMenuItem,
            this.toolStripSeparator2,
            this.generalToolStripMenuItem,
            this.architectrueToolStripMenuItem,
            this.airPipeToolStripMenuItem,
            this.airDuct1ToolStripMenuItem,
            this.airDuct2ToolStripMenuItem,
            this.sanitaryPipeToolStripMenuItem,
            this.extinction1ToolStripMenuItem,
            this.extinction2ToolStripMenuItem,
            this.gas1ToolStripMenuItem,
            this.gas2ToolStripMenuItem,
            this.electricToolStripMenuItem});
            this.dataGridViewContextMenuStrip.Name = "dataGridViewContextMenuStrip";
            this.dataGridViewContextMenuStrip.ShowImageMargin = false;
            this.dataGridViewContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.DataGridViewContextMenuStrip_Opening);
            // 
            // selectLayersToolStripMenuItem
            // 
            resources.ApplyResources(this.selectLayersToolStripMenuItem, "selectLayersToolStripMenuItem");
            this.selectLayersToolStripMenuItem.Name = "selectLayersToolStripMenuItem";
            this.selectLayersToolStripMenuItem.Click += new System.EventHandler(this.SelectLayersToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // reverseDiplayToolStripMenuItem
            // 
            resources.ApplyResources(this.reverseDiplayToolStripMenuItem, "reverseDiplayToolStripMenuItem");
            this.reverseDiplayToolStripMenuItem.Name = "reverseDiplayToolStripMenuItem";
            this.reverseDiplayToolStripMenuItem.Click += new System.EventHandler(this.ReverseDisplayToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // generalToolStripMenuItem
            // 
            resources.ApplyResources(this.generalToolStripMenuItem, "generalToolStripMenuItem");
            this.generalToolStripMenuItem.Name = "generalToolStripMenuItem";
            this.generalToolStripMenuItem.Click += new System.EventHandler(this.GeneralToolStripMenuItem_Click);
            // 
            // architectrueToolStripMenuItem
            // 
            resources.ApplyResources(this.architectrueToolStripMenuItem, "architectrueToolStripMenuItem");
            this.architectrueToolStripMenuItem.Name = "architectrueToolStripMenuItem";
            this.architectrueToolStripMenuItem.Click += new System.EventHandler(this.ArchitectrueToolStripMenuItem_Click);
            // 
            // airPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.airPipeToolStripMenuItem, "airPipeToolStripMenuItem");
            this.airPipeToolStripMenuItem.Name = "airPipeToolStripMenuItem";
            this.airPipeToolStripMenuItem.Click += new System.EventHandler(this.AirPipeToolStripMenuItem_Click);
            // 
            // airDuct1ToolStripMenuItem
            // 
            resources.ApplyResources(this.airDuct1ToolStripMenuItem, "airDuct1ToolStripMenuItem");
            this.airDuct1ToolStripMenuItem.Name = "airDuct1ToolStripMenuItem";
            this.airDuct1ToolStripMenuItem.Click += new System.EventHandler(this.AirDuctToolStripMenuItem_Click);
            // 
            // airDuct2ToolStripMenuItem
            // 
            resources.ApplyResources(this.airDuct2ToolStripMenuItem, "airDuct2ToolStripMenuItem");
            this.airDuct2ToolStripMenuItem.Name = "airDuct2ToolStripMenuItem";
            this.airDuct2ToolStripMenuItem.Click += new System.EventHandler(this.AirDuctToolStripMenuItem_Click);
            // 
            // sanitaryPipeToolStripMenuItem
            // 
            resources.ApplyResources(this.sanitaryPipeToolStripMenuItem, "sanitaryPipeToolStripMenuItem");
            this.sanitaryPipeToolStripMenuItem.Name = "sanitaryPipeToolStripMenuItem";
            this.sanitaryPipeToolStripMenuItem.Click += new System.EventHandler(this.SanitaryPipeToolStripMenuItem_Click);
            // 
            // extinction1ToolStripMenuItem
            // 
            resources.ApplyResources(this.extinction1ToolStripMenuItem, "extinction1ToolStripMenuItem");
            this.extinction1ToolStripMenuItem.Name = "extinction1ToolStripMenuItem";
            this.extinction1ToolStripMenuItem.Click += new System.EventHandler(this.ExtinctionToolStripMenuItem_Click);
            // 
            // extinction2ToolStripMenuItem
            // 
            resources.ApplyResources(this.extinction2ToolStripMenuItem, "extinction2ToolStripMenuItem");
            this.extinction2ToolStripMenuItem.Name = "extinction2ToolStripMenuItem";
            this.extinction2ToolStripMenuItem.Click += new System.EventHandler(this.ExtinctionToolStripMenuItem_Click);
            // 
            // gas1ToolStripMenuItem
            // 
            resources.ApplyResources(this.gas1ToolStripMenuItem, "gas1ToolStripMenuItem");
            this.gas1ToolStripMenuItem.Name = "gas1ToolStripMenuItem";
            this.gas1ToolStripMenuItem.Click += new System.EventHandler(this.GasToolStripMenuItem_Click);
            // 
            // gas2ToolStripMenuItem
            // 
            resources.ApplyResources(this.gas2ToolStripMenuItem, "gas2ToolStripMenuItem");
            this.gas2ToolStripMenuItem.Name = "gas2ToolStripMenuItem";
            this.gas2ToolStripMenuItem.Click += new System.EventHandler(this.GasToolStripMenuItem_Click);
            // 
            // electricToolStripMenuItem
            // 
            resources.ApplyResources(this.electricToolStripMenuItem, "electricToolStripMenuItem");
            this.electricToolStripMenuItem.Name = "electricToolStripMenuItem";
            this.electricToolStripMenuItem.Click += new System.EventHandler(this.ElectricToolStripMenuItem_Click);
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            System.Drawing.Color winWindow = System.Drawing.SystemColors.Window;
            this.dataGridView.BackgroundColor = winWindow;
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column8});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] {
        1,
        2};
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column8
            // 
            resources.ApplyResources(this.Column8, "Column8");
            this.Column8.Name = "Column8";
            this.Column8.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_Click);
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_Click);
            // 
            // searchButton
            // 
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.ButtonImageKey = "Search2";
            this.searchButton.Name = "searchButton";
            this.searchButton.ShowImage = true;
            this.searchButton.ShowText = false;
            this.searchButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.searchButton.ButtonClick += new System.EventHandler(this.SearchButton_ButtonClick);
            // 
            // displayButton
            // 
            resources.ApplyResources(this.displayButton, "displayButton");
            this.displayButton.ButtonImageKey = "DisplayOn";
            this.displayButton.Name = "displayButton";
            this.displayButton.ShowImage = true;
            this.displayButton.ShowText = false;
            this.displayButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.displayButton.ButtonClick += new System.EventHandler(this.DisplayButton_ButtonClick);
            // 
            // division2ValueBox
            // 
            resources.ApplyResources(this.division2ValueBox, "division2ValueBox");
            this.division2ValueBox.Name = "division2ValueBox";
            this.division2ValueBox.Style = ValueBoxStyle.DropDownList;
            this.division2ValueBox.SelectedIndexChanged += new System.EventHandler(this.Division2ValueBox_SelectedIndexChanged);
            // 
            // division1ValueBox
            // 
            resources.ApplyResources(this.division1ValueBox, "division1ValueBox");
            this.division1ValueBox.Name = "division1ValueBox";
            this.division1ValueBox.Style = ValueBoxStyle.DropDownList;
            this.division1ValueBox.SelectedIndexChanged += new System.EventHandler(this.Division1ValueBox_SelectedIndexChanged);
            // 
            // targetValueBox
            // 
            resources.ApplyResources(this.targetValueBox, "targetValueBox");
            this.targetValueBox.Name = "targetValueBox";
            this.targetValueBox.Style = ValueBoxStyle.DropDownList;
            this.targetValueBox.SelectedIndexChanged += new System.EventHandler(this.TargetValueBox_SelectedIndexChanged);
            // 
            // commandButton
            // 
            resources.ApplyResources(this.commandButton, "commandButton");
            this.commandButton.Command = "Cmd.Drawing.LayersSetting";
            this.commandButton.FlatStyle = false;
            this.commandButton.Name = "commandButton";
            this.commandButton.ShowImage = true;
            // 
            // hideNoEntityCheckBox
            // 
            resources.ApplyResources(this.hideNoEntityCheckBox, "hideNoEntityCheckBox");
            this.hideNoEntityCheckBox.Name = "hideNoEntityCheckBox";
            this.hideNoEntityCheckBox.UseVisualStyleBackColor = true;
            this.hideNoEntityCheckBox.CheckedChanged += new System.EventHandler(this.HideNoEntityCheckBox_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.panelFilter);
            this.panel1.Controls.Add(this.layerMaskStateRestoreButton);
            this.panel1.Controls.Add(this.layerMaskStateStoreButton);
            this.panel1.Controls.Add(this.externalReferenceComboBox);
            this.panel1.Controls.Add(this.hideNoEntityCheckBox);
            this.panel1.Controls.Add(this.commandButton);
            this.panel1.Controls.Add(this.dataGridView);
            this.panel1.Controls.Add(this.targetValueBox);
            this.panel1.Controls.Add(this.minusButton);
            this.panel1.Controls.Add(this.division1ValueBox);
            this.panel1.Controls.Add(this.plusButton);
            this.panel1.Controls.Add(this.division2ValueBox);
            this.panel1.Controls.Add(this.searchButton);
            this.panel1.Controls.Add(this.displayButton);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Name = "panel1";
            // 
            // panelFilter
            // 
            resources.ApplyResources(this.panelFilter, "panelFilter");
            this.panelFilter.Controls.Add(this.textBoxFilter);
            this.panelFilter.Controls.Add(this.flatButtonClearFilter);
            this.panelFilter.Controls.Add(this.flatButtonFilter);
            this.panelFilter.Name = "panelFilter";
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.DropDownMaximumHeight = 440;
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Style = ValueBoxStyle.DropDown;
            this.textBoxFilter.DropDownSelected += new System.EventHandler(this.TextBoxFilter_DropDownSelected);
            this.textBoxFilter.DropDown += new System.EventHandler(this.TextBoxFilter_DropDown);
            // 
            // flatButtonClearFilter
            // 
            resources.ApplyResources(this.flatButtonClearFilter, "flatButtonClearFilter");
            this.flatButtonClearFilter.FlatStyle = false;
            this.flatButtonClearFilter.Name = "flatButtonClearFilter";
            this.flatButtonClearFilter.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonClearFilter.ButtonClick += new System.EventHandler(this.FlatButtonClearFilter_ButtonClick);
            // 
            // flatButtonFilter
            // 
            resources.ApplyResources(this.flatButtonFilter, "flatButtonFilter");
            this.flatButtonFilter.FlatStyle = false;
            this.flatButtonFilter.Name = "flatButtonFilter";
            this.flatButtonFilter.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonFilter.ButtonClick += new System.EventHandler(this.FlatButtonFilter_ButtonClick);
            // 
            // layerMaskStateRestoreButton
            // 
            resources.ApplyResources(this.layerMaskStateRestoreButton, "layerMaskStateRestoreButton");
            this.layerMaskStateRestoreButton.Command = "Cmd.Drawing.LayersPanel.RestoreMask";
            this.layerMaskStateRestoreButton.FlatStyle = false;
            this.layerMaskStateRestoreButton.Name = "layerMaskStateRestoreButton";
            this.layerMaskStateRestoreButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // layerMaskStateStoreButton
            // 
            resources.ApplyResources(this.layerMaskStateStoreButton, "layerMaskStateStoreButton");
            this.layerMaskStateStoreButton.Command = "Cmd.Drawing.LayersPanel.StoreMask";
            this.layerMaskStateStoreButton.FlatStyle = false;
            this.layerMaskStateStoreButton.Name = "layerMaskStateStoreButton";
            this.layerMaskStateStoreButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            // 
            // externalReferenceComboBox
            // 
            resources.ApplyResources(this.externalReferenceComboBox, "externalReferenceComboBox");
            this.externalReferenceComboBox.Name = "externalReferenceComboBox";
            this.externalReferenceComboBox.SelectedAllExternal = false;
            this.externalReferenceComboBox.ShowAllExternal = true;
            this.externalReferenceComboBox.ShowToolTipWhenOverflow = true;
            this.externalReferenceComboBox.SelectedChanged += new System.EventHandler(this.ExternalReferenceComboBox_SelectedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // LayersPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "LayersPanel";
            this.dataGridViewContextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panelFilter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 現在のレイアウトが対象かどうかを取得します。
        /// </summary>
        public bool IsCurrentLayout
        {
            get
            {
                // Index 0 is the current layout; with no selection (-1) both this and
                // IsCurrentViewport are false.
                bool result = targetValueBox.SelectedIndex == 0;

                // GC.KeepAlive keeps this panel reachable until this point; the same call closes
                // most members of the class and changes no state.
                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 現在のビューが対象かどうかを取得します。
        /// </summary>
        public bool IsCurrentViewport
        {
            get
            {
                // Index 1 is the current view.
                bool result = targetValueBox.SelectedIndex == 1;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 表示区分かどうかを取得します。
        /// </summary>
        public bool IsDivision
        {
            get
            {
                // Division mode is index 0; with no selection none of IsDivision, IsGroup and
                // IsExternal is true.
                bool result = division1ValueBox.SelectedIndex == 0;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// グループモードかどうかを取得します。
        /// </summary>
        public bool IsGroup
        {
            get
            {
                // Group mode is index 1 of the list mode selector.
                bool result = division1ValueBox.SelectedIndex == 1;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// すべてのグループモードかどうかを取得します。
        /// </summary>
        public bool IsAllGroup
        {
            get
            {
                // In group mode index 0 of the narrowing selector is the all-groups entry that
                // UpdateDivision2ValueBox always adds first.
                bool result = division1ValueBox.SelectedIndex == 1 &&
                    division2ValueBox.SelectedIndex == 0;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 外部参照モードかどうかを取得します。
        /// </summary>
        public bool IsExternal
        {
            get
            {
                // External reference mode is index 2 of the list mode selector.
                bool result = division1ValueBox.SelectedIndex == 2;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// すべての外部参照モードかどうかを取得します。
        /// </summary>
        public bool IsAllExternal
        {
            get
            {
                // IsAllExternal implies IsExternal, so code that tells the two apart has to test
                // IsAllExternal first, as SaveExpand does.
                bool result = division1ValueBox.SelectedIndex == 2 &&
                    externalReferenceComboBox.SelectedAllExternal;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 区分番号を取得します。
        /// </summary>
        public int DivisionNumber
        {
            get
            {
                // The raw index of the narrowing selector; in group mode it is a position in the
                // group list, so callers use it as a division number only in division mode.
                int result = division2ValueBox.SelectedIndex;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// グループ名を取得します。
        /// </summary>
        public string GroupName
        {
            get
            {
                string result;

                // Index 0 is the all-groups entry and is reported as an empty name; e.g. with
                // entries all, "A", "B" and index 2 selected, the result is "B".
                if (division2ValueBox.SelectedIndex == 0)
                {
                    result = "";
                }
                else
                {
                    result = division2ValueBox.Value;
                }

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// 外部参照IDを取得します。
        /// </summary>
        public uint ExternalID
        {
            get
            {
                // All external references are reported as 0, the same key GetSelectedLayerIDs and
                // SetSelectedItems use for layers outside any external reference.
                if (externalReferenceComboBox.SelectedAllExternal)
                {
                    GC.KeepAlive(this);

                    // 仕様：すべてを選択した場合はID=0にします。
                    return 0;
                }

                // No mode check here; callers read it only after confirming external reference
                // mode.
                uint result = externalReferenceComboBox.SelectedExternalID;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// アイドル時のレイヤーパネルの更新が必要かどうかを取得します。
        /// </summary>
        public bool IsUpdateItemsInIdle
        {
            get
            {
                // True from SetUpdateItemsInIdle until the next UpdateItems call.
                return this.updateItemsInIdle;
            }
        }

        /// <summary>
        /// ロールバック時のレイヤーパネルの更新が必要かどうかを取得します。
        /// </summary>
        public bool IsUpdateItemsInEndBackup
        {
            get
            {
                // Set from the database's EditingDatabase flag each time UpdateItems finishes.
                return this.updateItemsInEndBackup;
            }
        }

        // 公開メソッド

        /// <summary>
        /// データベースによって初期化します。
        /// </summary>
        public void Initialize()
        {
            // Restores the saved list mode; the selector's change handler then saves it back and
            // refills the narrowing control, which in turn loads the rows.
            division1ValueBox.SelectedIndex = layersPanelDatabase.BackupDivisionType;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示内容を更新します。
        /// </summary>
        public void UpdateDivision()
        {
            // Re-syncs the panel with a list mode that may have been changed in the database.
            int divisionType = this.layersPanelDatabase.BackupDivisionType;

            // A different mode goes through the selector and its change handler; the same mode
            // calls UpdateDivision2ValueBox directly, so both paths end in the same refresh.
            if (divisionType != division1ValueBox.SelectedIndex)
            {
                division1ValueBox.SelectedIndex = divisionType;
            }
            else
            {
                this.UpdateDivision2ValueBox();
            }
        }

        /// <summary>
        /// 実体がないレイヤの非表示フラグの表示内容を更新します。
        /// </summary>
        public void UpdateHideNoEntityCheckBox()
        {
            // Sets the check box from the database without the write-back and rebuild done by
            // HideNoEntityCheckBox_CheckedChanged.
            this.skipHideNoEntityChangeEvent = true;
            this.hideNoEntityCheckBox.Checked = this.layersPanelDatabase.HideNoEntity;
            this.skipHideNoEntityChangeEvent = false;
        }

        /// <summary>
        /// 次のアイドル時にレイヤーパネルを更新するフラグをセットします。
        /// </summary>
        public void SetUpdateItemsInIdle()
        {
            // Only marks the rebuild as due; the rows change on the next UpdateItems call, and
            // UpdateState stays idle until then.
            this.updateItemsInIdle = true;
        }

        /// <summary>
        /// パネルを更新します。
        /// </summary>
        public void UpdateItems()
        {
            // 一覧項目の取得

            LayersPanelDatabase.Items items;

            // The database query follows the mode: group mode is tested first, then external
            // reference mode, and anything else, including no selection, is treated as division
            // mode.
            if (this.IsGroup)
            {
                if (this.IsAllGroup)
                {
                    // Each query is made for either the current layout or the current view,
                    // according to the target selector.
                    items = layersPanelDatabase.GetItemsOfAllGroup(this.IsCurrentLayout);
                }
                else
                {
                    items = layersPanelDatabase.GetItemsOfGroup(this.IsCurrentLayout, this.GroupName);
                }
            }
            else if (this.IsExternal)
            {
                if (this.IsAllExternal)
                {
                    items = layersPanelDatabase.GetItemsOfAllExternal(this.IsCurrentLayout);
                }
                else
                {
                    // A single external reference is addressed by its ID.
                    items = layersPanelDatabase.GetItemsOfExternal(this.IsCurrentLayout, this.ExternalID);
                }
            }
            else
            {
                // DivisionNumber is the narrowing selector's index, 0 through 10 in division mode.
                items = layersPanelDatabase.GetItemsOfDivision(this.IsCurrentLayout, this.DivisionNumber);
            }

            // レイアウトの更新準備

            int firstDisplayedScrollingRowIndex;

            // Rows are built off the grid first, so the grid's current selection can still be read
            // below before it is cleared.
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            this.CreateDataGridViewRows(items, rows);
            // The filter hides only layer rows; in all-external mode every row is a folder, so
            // filtering is skipped there.
            if (textFilter != null)
            {
                if (!(this.IsExternal && this.IsAllExternal))
                {
                    // 通常時（すべての外部参照以外）

                    this.UpdateRowsByFilter(rows);
                }
            }

            // The scroll position survives the rebuild; while the panel is hidden, a position
            // saved by an earlier rebuild takes precedence over the grid's own value.
            firstDisplayedScrollingRowIndex =
                this.dataGridView.FirstDisplayedScrollingRowIndex;
            if (this.backupFirstDisplayedScrollingRowIndex >= 0 &&
                !this.Visible)
            {
                firstDisplayedScrollingRowIndex =
                    this.backupFirstDisplayedScrollingRowIndex;
            }

            // レイアウトの更新

            UInt32Collection externalIDs = new UInt32Collection();
            UInt32Collection externalGroupIDs = new UInt32Collection();

            UInt32Collection layerIDs = new UInt32Collection();
            StringCollection folderNames = new StringCollection();
            // Selection is captured as IDs and folder names because the row objects are about to
            // be replaced; in all-external mode it is captured as external and group IDs instead.
            if (this.IsAllExternal)
            {
                GetSelectedExternalIDs(externalIDs, externalGroupIDs);
            }
            else
            {
                GetSelectedLayerIDsAndFolderName(layerIDs, folderNames);
            }

            // Replaces every row in one batch with the rows built above.
            dataGridView.Rows.Clear();
            dataGridView.Rows.AddRange(rows.ToArray());

            // Reapplies the captured selection to the new rows carrying the same IDs or names;
            // rows that are now hidden stay unselected.
            if (this.IsAllExternal)
            {
                UpdateSelectedRow(externalIDs, externalGroupIDs);
            }
            else
            {
                UpdateSelectedRow(layerIDs, folderNames);
            }

            // While the panel is hidden, the position is stored for OnVisibleChanged to apply when
            // the panel appears.
            if (this.Visible)
            {
                dataGridView.SetFirstDisplayedScrollingRowIndex(
                    firstDisplayedScrollingRowIndex);
            }
            else
            {
                this.backupFirstDisplayedScrollingRowIndex =
                    firstDisplayedScrollingRowIndex;
            }

            // The pending idle rebuild is now done; EditingDatabase is copied so
            // IsUpdateItemsInEndBackup reports whether the rows were built while the database was
            // being edited.
            this.updateItemsInIdle = false;
            this.updateItemsInEndBackup = this.layersPanelDatabase.EditingDatabase;

            // Header buttons and mask state buttons are refreshed to match the new rows.
            UpdateAllDisplayButtonImage();
            UpdateAllSearchButtonImage();
            UpdateLayerMaskStateButtons();

            // Called last, once the rows and their selection are final.
            layersPanelDatabase.UpdateSelectedItemsOfLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示・検索の状態を更新します。
        /// </summary>
        ///
        /// <param name="display">
        ///   表示状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        ///
        /// <param name="search">
        ///   検索状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        ///
        /// <param name="groupDisplay">
        ///   グループの表示状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        ///
        /// <param name="groupSearch">
        ///   グループの検索状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        public void UpdateState(Dictionary<uint, int> display, Dictionary<uint, int> search, Dictionary<uint, int> groupDisplay, Dictionary<uint, int> groupSearch)
        {
            // When both display and search are null there is nothing to apply; the group
            // dictionaries alone are never enough to act.
            if (display != null || search != null)
            {
                // Outside all-external mode the group dictionaries are ignored and the
                // two-argument overload updates the layer rows.
                if (!this.IsAllExternal)
                {
                    UpdateState(display, search);
                }
                else
                {
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        // In all-external mode every row is a folder: level 2 or deeper is an
                        // external reference, level 0 or 1 a group of them.
                        LayersPanelDatabase.FolderItem folderItem = row.Tag as LayersPanelDatabase.FolderItem;

                        if (folderItem != null)
                        {
                            if (folderItem.Level >= 2)
                            {
                                // Only IDs present in a dictionary change; every other row keeps
                                // its current value.
                                if (display != null && display.ContainsKey(folderItem.ID))
                                {
                                    folderItem.Display = display[folderItem.ID];
                                }

                                if (search != null && search.ContainsKey(folderItem.ID))
                                {
                                    folderItem.Search = search[folderItem.ID];
                                }
                            }
                            else
                            {
                                if (groupDisplay != null && groupDisplay.ContainsKey(folderItem.ID))
                                {
                                    folderItem.Display = groupDisplay[folderItem.ID];
                                }

                                if (groupSearch != null && groupSearch.ContainsKey(folderItem.ID))
                                {
                                    folderItem.Search = groupSearch[folderItem.ID];
                                }
                            }
                        }
                    }

                    // The header button and the column are repainted only for the kind of state
                    // actually passed, while the mask state buttons are refreshed in either case.
                    if (display != null)
                    {
                        UpdateAllDisplayButtonImage();

                        this.dataGridView.InvalidateColumn(DisplayColumnIndex);
                    }

                    if (search != null)
                    {
                        UpdateAllSearchButtonImage();

                        this.dataGridView.InvalidateColumn(SearchColumnIndex);
                    }

                    UpdateLayerMaskStateButtons();
                }
            }
        }

        /// <summary>
        /// 表示・検索の状態を更新します。
        /// </summary>
        ///
        /// <param name="display">
        ///   表示状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        ///
        /// <param name="search">
        ///   検索状態のハッシュテーブルです。<see langword="null"/>が指定された場合は何もしません。
        /// </param>
        public void UpdateState(Dictionary<uint, int> display, Dictionary<uint, int> search)
        {
            if (display != null || search != null)
            {
                // Routes to the four-argument overload with no group data; the two overloads call
                // each other only under opposite conditions, so they never loop.
                if (this.IsAllExternal)
                {
                    #region すべての外部参照

                    UpdateState(display, search, null, null);

                    #endregion
                }
                else
                {
                    #region 区分・単独の外部参照

                    // First pass updates layer rows by ID; folder rows are skipped here.
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        LayersPanelDatabase.LayerItem layerItem = row.Tag as LayersPanelDatabase.LayerItem;

                        if (layerItem != null)
                        {
                            if (display != null && display.ContainsKey(layerItem.ID))
                            {
                                layerItem.Display = display[layerItem.ID];
                            }

                            if (search != null && search.ContainsKey(layerItem.ID))
                            {
                                layerItem.Search = search[layerItem.ID];
                            }
                        }
                    }

                    // Second pass runs only after every layer row holds its new values, so folder
                    // rows recompute from final child states.
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        LayersPanelDatabase.FolderItem folderItem = row.Tag as LayersPanelDatabase.FolderItem;

                        if (folderItem != null)
                        {
                            folderItem.UpdateDisplayAndSearch();
                        }
                    }

                    if (display != null)
                    {
                        UpdateAllDisplayButtonImage();

                        // InvalidateColumn makes the grid repaint that column, so
                        // DataGridView_CellPainting draws the new icons.
                        this.dataGridView.InvalidateColumn(DisplayColumnIndex);
                    }

                    if (search != null)
                    {
                        UpdateAllSearchButtonImage();

                        this.dataGridView.InvalidateColumn(SearchColumnIndex);
                    }

                    UpdateLayerMaskStateButtons();

                    #endregion
                }
            }
        }

        /// <summary>
        /// パネルの状態を更新します。
        /// </summary>
        public void UpdateState()
        {
            // Skipped while a rebuild is pending, since the rows are about to be replaced anyway.
            if (!updateItemsInIdle)
            {
                if (this.IsAllExternal)
                {
                    #region すべての外部参照

                    // The dictionaries start out with each row's current values and are handed to
                    // the database for the current target; whatever they then hold is applied
                    // through the overloads above.
                    Dictionary<uint, int> externalDisplay = new Dictionary<uint, int>();
                    Dictionary<uint, int> externalSearch = new Dictionary<uint, int>();
                    Dictionary<uint, int> externalGroupDisplay = new Dictionary<uint, int>();
                    Dictionary<uint, int> externalGroupSearch = new Dictionary<uint, int>();

                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        LayersPanelDatabase.FolderItem folderItem = row.Tag as LayersPanelDatabase.FolderItem;

                        if (folderItem != null)
                        {
                            // Level 2 and deeper are external references; levels 0 and 1 are their
                            // groups.
                            if (folderItem.Level >= 2)
                            {
                                externalDisplay[folderItem.ID] = folderItem.Display;
                                externalSearch[folderItem.ID] = folderItem.Search;
                            }
                            else
                            {
                                externalGroupDisplay[folderItem.ID] = folderItem.Display;
                                externalGroupSearch[folderItem.ID] = folderItem.Search;
                            }
                        }
                    }

                    layersPanelDatabase.GetLayerMaskStateOfAllExternal(this.IsCurrentLayout,
                                                                       externalDisplay,
                                                                       externalSearch,
                                                                       externalGroupDisplay,
                                                                       externalGroupSearch);

                    UpdateState(externalDisplay, externalSearch, externalGroupDisplay, externalGroupSearch);

                    #endregion
                }
                else
                {
                    #region 区分および外部参照

                    Dictionary<uint, int> display = new Dictionary<uint, int>();
                    Dictionary<uint, int> search = new Dictionary<uint, int>();

                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        LayersPanelDatabase.LayerItem layerItem = row.Tag as LayersPanelDatabase.LayerItem;

                        if (layerItem != null)
                        {
                            display[layerItem.ID] = layerItem.Display;
                            search[layerItem.ID] = layerItem.Search;
                        }
                    }

                    // In division and group modes 0 stands for layers outside any external
                    // reference.
                    if (this.IsExternal)
                    {
                        layersPanelDatabase.GetLayerMaskState(this.IsCurrentLayout, this.ExternalID, display, search);
                    }
                    else
                    {
                        layersPanelDatabase.GetLayerMaskState(this.IsCurrentLayout, 0, display, search);
                    }

                    UpdateState(display, search);

                    #endregion
                }
            }
        }

        /// <summary>
        /// 指定されたレイヤを選択状態にします。呼び出し後は、選択行の端の最初の行が表示されます。
        /// </summary>
        ///
        /// <param name="layerIDsDictionary">
        ///   レイヤのIDを格納している辞書です。<see langword="null"/>を指定した場合はエラー例外が発生します。
        /// </param>
        ///
        /// <param name="changeCombobox">
        ///   アイテムが見つからない場合にコンボボックスを切り替えるかどうかを表す値です
        /// </param>
        public void SetSelectedItems(UInt32CollectionDictionary layerIDsDictionary, bool changeCombobox)
        {
            // Does nothing in all-external mode, where rows are external references rather than
            // layers.
            if (!this.IsAllExternal)
            {
                // 外部参照IDを取得する

                UInt32 externalID = 0;
                // Division and group modes use key 0, the same key GetSelectedLayerIDs produces
                // for them.
                if (this.IsExternal)
                {
                    externalID = this.ExternalID;
                }

                // 引数の外部参照IDに該当するレイヤIDをコレクションに格納する

                UInt32Collection layerIDs = null;
                // A missing key leaves layerIDs null, so no row matches and the fallback below may
                // switch the list; a null dictionary throws here.
                if (layerIDsDictionary.ContainsKey(externalID))
                {
                    layerIDs = layerIDsDictionary[externalID];
                }

                // 指定されたIDの行を選択する

                List<DataGridViewRow> selectRows = new List<DataGridViewRow>();

                if (layerIDs != null)
                {
                    foreach (DataGridViewRow selectRow in dataGridView.Rows)
                    {
                        LayersPanelDatabase.LayerItem item = selectRow.Tag as LayersPanelDatabase.LayerItem;

                        if (item != null)
                        {
                            if (layerIDs.Contains(item.ID))
                            {
                                // A matching layer under a collapsed folder is revealed by
                                // expanding its parent, which also saves that expand state.
                                if (!selectRow.Visible)
                                {
                                    Expand(item.Parent, true);
                                }

                                selectRows.Add(selectRow);
                            }
                        }
                    }
                }

                // 行が1行も見つからなかった場合は表示区分を切り替えて再検索

                if (changeCombobox &&
                    selectRows.Count == 0)
                {
                    // 表示区分の場合は、
                    //   ・表示するレイヤが存在する区分が見つかった場合は区分を変更
                    //   ・見つからない場合は一切選択しない
                    // グループ（すべて以外）の場合は、
                    //   ・区分を'すべて'に変更
                    // 外部参照（単独）の場合は、
                    //   ・レイヤを持っている外部参照が見つかった場合は外部参照を変更
                    //   ・見つからない場合は一切選択しない
                    if (this.IsDivision)
                    {
                        // When no row matched: in division mode the first other division that
                        // holds any of the layers is chosen, and if there is none (or layerIDs is
                        // null) nothing is selected.
                        if (layerIDs != null)
                        {
                            int result = this.GetDisplayableDivision(layerIDs);
                            if (result >= 0)
                            {
                                // Changing the division reloads the rows through the selector's
                                // handler; the retry passes false, so it cannot switch the list a
                                // second time.
                                division2ValueBox.SelectedIndex = result;

                                this.SetSelectedItems(layerIDsDictionary, false);

                                return;
                            }
                        }
                    }
                    else if (this.IsGroup && !this.IsAllGroup)
                    {
                        if (layerIDs != null)
                        {
                            // Index 0 lists all groups, so every layer listed anywhere should
                            // appear there.
                            division2ValueBox.SelectedIndex = 0;

                            this.SetSelectedItems(layerIDsDictionary, false);

                            return;
                        }
                    }
                    else if (this.IsExternal && !this.IsAllExternal)
                    {
                        // Tries each non-zero key in the dictionary's order and switches to the
                        // first external reference the combo box offers; key 0 is skipped because
                        // it means no external reference.
                        foreach (uint ID in layerIDsDictionary.Keys)
                        {
                            if (ID != 0)
                            {
                                for (int i = 0; i < externalItems.Count; i++)
                                {
                                    if (externalItems[i].ID == ID)
                                    {
                                        externalReferenceComboBox.SelectedExternalID = ID;
                                        this.SetSelectedItems(layerIDsDictionary, false);

                                        GC.KeepAlive(this);

                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // 対象行を選択する

                dataGridView.ClearSelection();
                // The current cell goes on the first visible match before any row is marked,
                // because moving the current cell changes the grid's selection.
                for (int i = 0; i < selectRows.Count; i++)
                {
                    if (selectRows[i].Visible)
                    {
                        dataGridView.CurrentCell = selectRows[i].Cells[NameColumnIndex];

                        break;
                    }
                }
                // Every match is marked selected, including any that are still hidden.
                for (int i = 0; i < selectRows.Count; i++)
                {
                    selectRows[i].Selected = true;
                }

                // When none of the selected rows is on screen, the grid scrolls so the current row
                // is the first one shown; e.g. a match at row 80 while rows 0 to 30 are displayed
                // puts row 80 at the top. With no visible match there is no current cell and no
                // scroll.
                if (selectRows.Count >= 1)
                {
                    // 表示範囲と一つも重ならない選択の場合
                    bool displayed = false;
                    for (int i = 0; i < selectRows.Count; i++)
                    {
                        if (selectRows[i].Displayed)
                        {
                            displayed = true;
                            break;
                        }
                    }

                    if (!displayed && dataGridView.CurrentCell != null)
                    {
                        dataGridView.SetFirstDisplayedScrollingRowIndex(
                            dataGridView.CurrentCell.RowIndex);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択されているレイヤのＩＤをコレクションとして取得します。
        /// </summary>
        ///
        /// <returns>
        /// レイヤのＩＤのディクショナリです。
        /// </returns>
        ///
        /// <remarks>
        /// index: 外部参照のＩＤ（存在しない場合は「0」）
        /// UInt32Collection: レイヤのIDの集合
        /// </remarks>
        public UInt32CollectionDictionary GetSelectedLayerIDs()
        {
            LayersPanelDatabase.Item item;
            UInt32CollectionDictionary layerIDsDictionary = new UInt32CollectionDictionary();

            // 外部参照を選択しているかどうかで処理を分ける

            if (this.IsAllExternal)
            {
                #region 外部参照（すべて）

                // 選択したレイヤの行をコレクションに格納する
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // 行列非表示対策
                    if (!selectedRow.Visible)
                    {
                        // A collapsed or filtered row can still be marked selected, so only
                        // visible rows count.
                        continue;
                    }

                    // 外部参照行

                    LayersPanelDatabase.FolderItem externalItem = selectedRow.Tag as LayersPanelDatabase.FolderItem;
                    // Rows that are not folders are ignored in this mode.
                    if (externalItem != null)
                    {
                        uint externalID = externalItem.ID;

                        // A non-zero ID contributes the layers the database reports for that ID,
                        // keyed by it; ID 0 instead adds each child folder's layers under the
                        // child's own ID.
                        if (externalID != 0)
                        {
                            layerIDsDictionary.AddRange(externalItem.ID, layersPanelDatabase.GetLayerIDs(externalID));
                        }
                        else
                        {
                            foreach (LayersPanelDatabase.FolderItem groupItem in externalItem.Items)
                            {
                                LayersPanelDatabase.FolderItem folder = groupItem;

                                if (folder != null)
                                {
                                    uint result = folder.ID;

                                    layerIDsDictionary.AddRange(result, layersPanelDatabase.GetLayerIDs(folder.ID));
                                }
                            }
                        }
                    }
                }

                GC.KeepAlive(this);

                return layerIDsDictionary;

                #endregion
            }
            else
            {
                #region 区分 or 外部参照（単独） or グループ（全て以外）

                // 外部参照ID
                UInt32 externalID = 0;
                // In division and group modes every collected layer goes under key 0.
                if (this.IsExternal)
                {
                    externalID = this.ExternalID;
                }

                UInt32Collection layerIDs = new UInt32Collection();

                // グループ（フォルダ）の場合は、グループを展開したレイヤの集合を求める

                // 選択したレイヤの行をコレクションに格納する
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // 行が非表示なら何もしない
                    if (!selectedRow.Visible)
                    {
                        continue;
                    }

                    item = selectedRow.Tag as LayersPanelDatabase.Item;

                    if (item != null)
                    {
                        // A layer is added once; a folder adds every layer beneath it at any
                        // depth, so selecting a folder row selects its whole subtree.
                        if (item.IsLayer)
                        {
                            LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;
                            if (!layerIDs.Contains(layerItem.ID))
                            {
                                layerIDs.Add(layerItem.ID);
                            }
                        }
                        else if (item.IsFolder)
                        {
                            LayersPanelDatabase.FolderItem groupItem = (LayersPanelDatabase.FolderItem)item;
                            this.GetLayerIDs(groupItem, layerIDs);
                        }
                    }
                }

                // まとめる
                layerIDsDictionary.AddRange(externalID, layerIDs);

                GC.KeepAlive(this);

                return layerIDsDictionary;
                #endregion
            }
        }

        /// <summary>
        /// 表示区分の表示内容を更新します。
        /// </summary>
        private void UpdateDivision2ValueBox()
        {
            // Both narrowing controls are emptied first; only the one for the current mode is
            // refilled and shown.
            division2ValueBox.Items.Clear();

            externalReferenceComboBox.ClearItems();

            if (this.IsGroup)
            {
                // グループ

                int selectedIndex = 0;

                // The saved group name chooses the entry; if that group no longer exists, the
                // all-groups entry at index 0 is selected.
                StringCollection groupNames = layersPanelDatabase.GetLayerGroups();
                string backupGroupName = layersPanelDatabase.BackupGroupName;
                division2ValueBox.Items.Add("すべて");
                foreach (string name in groupNames)
                {
                    division2ValueBox.Items.Add(name);

                    // Names are compared exactly; if a name appears twice, the later entry wins.
                    if (backupGroupName == name)
                    {
                        selectedIndex = division2ValueBox.Items.Count - 1;
                    }
                }

                // Always true, because the all-groups entry was added; setting the index lets the
                // selector's handler save the group name and call UpdateItems.
                if (division2ValueBox.Items.Count > 0)
                {
                    division2ValueBox.SelectedIndex = selectedIndex;
                }

                // ビューを切り替える

                division2ValueBox.Visible = true;
                externalReferenceComboBox.Visible = false;

                GC.KeepAlive(this);
            }
            else if (this.IsExternal)
            {
                // 外部参照

                List<ValleLia.Tools.ExternalReferenceSetting.Item> items = layersPanelDatabase.GetExternalItems();
                // Kept so SetSelectedItems can check whether an external reference ID is offered.
                externalItems = items;

                foreach (ValleLia.Tools.ExternalReferenceSetting.Item item in items)
                {
                    externalReferenceComboBox.AddItem(item);
                }

                // A saved ID of 0 means all external references.
                uint externalID = layersPanelDatabase.BackupExternalID;

                if (externalID == 0)
                {
                    externalReferenceComboBox.SelectedAllExternal = true;
                }
                else
                {
                    externalReferenceComboBox.SelectedExternalID = externalID;
                }

                // ビューを切り替える

                externalReferenceComboBox.Visible = true;
                division2ValueBox.Visible = false;

                GC.KeepAlive(this);
            }
            else
            {
                // 区分

                division2ValueBox.Items.Add("汎用");
                // Eleven fixed entries at indices 0 to 10; GetDisplayableDivision and the context
                // menu items rely on these same indices.
                division2ValueBox.Items.Add("建築");
                division2ValueBox.Items.Add("設備");
                division2ValueBox.Items.Add("設備－空調");
                division2ValueBox.Items.Add("設備－空調－配管");
                division2ValueBox.Items.Add("設備－空調－ダクト");
                division2ValueBox.Items.Add("設備－衛生");
                division2ValueBox.Items.Add("設備－衛生－給排水");
                division2ValueBox.Items.Add("設備－衛生－消火");
                division2ValueBox.Items.Add("設備－衛生－ガス");
                division2ValueBox.Items.Add("設備－電気");

                int divisionNumber = layersPanelDatabase.BackupDivisionNumber;
                // A saved number outside 0 to 10, e.g. 15 or -1, falls back to 0.
                if (divisionNumber < 0 || divisionNumber >= division2ValueBox.Items.Count)
                {
                    divisionNumber = 0;
                }

                division2ValueBox.SelectedIndex = divisionNumber;

                // ビューを切り替える

                division2ValueBox.Visible = true;
                externalReferenceComboBox.Visible = false;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 一覧項目からデータグリッドビュー行を作成します。
        /// </summary>
        ///
        /// <param name="items">
        /// 作成の起点となる項目のリストです。
        /// </param>
        ///
        /// <param name="addRows">
        /// 作成された行の追加先となるリストです。
        /// </param>
        private void CreateDataGridViewRows(List<LayersPanelDatabase.Item> items, List<DataGridViewRow> addRows)
        {
            // Depth first: each folder's row comes right before the rows of its contents, so the
            // grid lists the tree in order and each item's Level gives its indent.
            foreach (LayersPanelDatabase.Item item in items)
            {
                DataGridViewRow row = new DataGridViewRow();

                row.Tag = item;
                // Items flagged Hide start invisible; the name filter may hide more rows later.
                row.Visible = !item.Hide;

                // Only the name cell gets a value; the other columns are painted from the item in
                // DataGridView_CellPainting.
                object[] addValue = { item.Name };
                row.CreateCells(dataGridView, addValue);

                addRows.Add(row);

                if (item.IsFolder)
                {
                    LayersPanelDatabase.FolderItem folderItem = (LayersPanelDatabase.FolderItem)item;

                    this.CreateDataGridViewRows(folderItem.Items, addRows);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// グループを展開する状態を一時的なデータベースに保存します。
        /// </summary>
        ///
        /// 次のいずれかに該当する場合は、何もしません。
        ///
        ///  - <paramref name="folder"/> が<see langword="null"/> である場合
        ///
        /// <param name="folder">
        /// 保存対象のグループ
        /// </param>
        ///
        /// <param name="expand">
        /// 展開する場合は<see langword="true"/>
        /// </param>
        private void Expand(LayersPanelDatabase.FolderItem folder, bool expand)
        {
            // A null folder, such as the parent of a top-level layer, is ignored.
            if (folder != null)
            {
                folder.Expand = expand;

                // Visibility is recomputed right away so the folder's children appear or
                // disappear.
                UpdateHideRow();

                // The expand state is saved under the folder's name, not its ID, so it can be
                // matched again after the rows are rebuilt.
                SaveExpand(folder.Name, expand);
            }
        }

        /// <summary>
        /// フォルダを展開する状態を一時的なデータベースに保存します。
        /// </summary>
        ///
        /// <param name="names">
        /// 保存対象のフォルダ名（ツリー）
        /// </param>
        ///
        /// <param name="expand">
        /// 展開する場合は<see langword="true"/>
        /// </param>
        private void SaveExpand(string names, bool expand)
        {
            // IsAllExternal has to be tested before IsExternal, because every all-external case is
            // also an external case; with no mode selected nothing is saved.
            if (this.IsDivision)
            {
                layersPanelDatabase.SaveExpandOfDivision(this.DivisionNumber,
                                                      names,
                                                      expand);
            }
            else if (this.IsGroup)
            {
                layersPanelDatabase.SaveExpandOfGroup(names, expand);
            }
            else if (this.IsAllExternal)
            {
                layersPanelDatabase.SaveExpandOfAllExternal(names, expand);
            }
            else if (this.IsExternal)
            {
                layersPanelDatabase.SaveExpandOfExternal(this.ExternalID, names, expand);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示状態を更新します。
        /// </summary>
        private void UpdateHideRow()
        {
            // Scroll position, visible selection and current cell are captured first, because
            // every row is removed and added back below.
            int firstDisplayedScrollingRowIndex =
                this.dataGridView.FirstDisplayedScrollingRowIndex;
            DataGridViewRow[] rows = new DataGridViewRow[this.dataGridView.RowCount];
            this.dataGridView.Rows.CopyTo(rows, 0);

            List<DataGridViewRow> selects = new List<DataGridViewRow>();
            foreach (DataGridViewRow selectedRow in this.dataGridView.SelectedRows)
            {
                if (selectedRow.Visible)
                {
                    selects.Add(selectedRow);
                }
            }

            DataGridViewCell currentCell =
                dataGridView.CurrentCell;

            // The rows are detached, their Visible flags rewritten, and then added back as one
            // batch.
            this.dataGridView.Rows.Clear();
            int rowsIndex = 0;
            for (; rowsIndex < rows.Length; rowsIndex++)
            {
                LayersPanelDatabase.Item item =
                    rows[rowsIndex].Tag as LayersPanelDatabase.Item;
                if (item != null)
                {
                    // Visible is written only when it differs from the item's Hide flag.
                    if (rows[rowsIndex].Visible != !item.Hide)
                    {
                        rows[rowsIndex].Visible = !item.Hide;
                    }

                    // The filter applies to layer rows only; a folder row stays visible even when
                    // none of its layers match.
                    if (item.IsLayer)
                    {
                        // The field is read into a local once per row.
                        TextFilter tempTextFilter = textFilter;
                        if (tempTextFilter != null)
                        {
                            if (!tempTextFilter.IsMatch(item.Name))
                            {
                                rows[rowsIndex].Visible = false;
                            }
                        }
                    }
                }
            }
            dataGridView.Rows.AddRange(rows);
            this.dataGridView.ClearSelection();
            // The old current cell is kept only when it is still visible and its row was in the
            // kept selection; otherwise the first visible kept row becomes current.
            if (currentCell != null &&
                currentCell.Visible &&
                selects.Contains(currentCell.OwningRow))
            {
                dataGridView.CurrentCell = currentCell;
            }
            else if (selects.Count >= 1)
            {
                for (int i = 0; i < selects.Count; i++)
                {
                    if (selects[i].Visible)
                    {
                        dataGridView.CurrentCell = selects[i].Cells[NameColumnIndex];
                        break;
                    }
                }
            }

            // Rows are marked after the current cell is set, because setting it changes the
            // selection.
            int k;
            for (k = 0; k < selects.Count; k++)
            {
                selects[k].Selected = true;
            }

            // Returns to the scroll position captured at the start.
            dataGridView.SetFirstDisplayedScrollingRowIndex(
                firstDisplayedScrollingRowIndex);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全外部参照指定時のセル選択域の情報を復元します。
        /// </summary>
        ///
        /// <param name="externalIDs">
        /// 全外部参照指定時の外部ID情報です。
        /// </param>
        ///
        /// <param name="externalGroupIDs">
        /// 全外部参照指定時のグループ情報です。
        /// </param>
        private void UpdateSelectedRow(UInt32Collection externalIDs, UInt32Collection externalGroupIDs)
        {
            // Runs on freshly added rows: a visible level 2 or deeper row is selected when its ID
            // is among the external IDs, a shallower row when its ID is among the group IDs.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (!row.Visible)
                {
                    continue;
                }

                LayersPanelDatabase.FolderItem folderItem = row.Tag as LayersPanelDatabase.FolderItem;

                if (folderItem != null)
                {
                    if (folderItem.Level >= 2)
                    {
                        row.Selected = externalIDs.Contains(folderItem.ID);
                    }
                    else
                    {
                        row.Selected = externalGroupIDs.Contains(folderItem.ID);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// セル選択域の情報を復元します。
        /// </summary>
        ///
        /// <param name="layerIDs">
        /// 選択していたレイヤのIDです。
        /// </param>
        ///
        /// <param name="folderNames">
        /// 選択していたグループの名前です。
        /// </param>
        private void UpdateSelectedRow(UInt32Collection layerIDs, StringCollection folderNames)
        {
            // Layer rows are matched by ID and folder rows by name; hidden rows are left as they
            // are.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if (!row.Visible)
                {
                    continue;
                }

                LayersPanelDatabase.Item item = row.Tag as LayersPanelDatabase.Item;

                if (item != null)
                {
                    if (item.IsLayer)
                    {
                        LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                        // Assigning the test result also deselects rows that do not match.
                        row.Selected = layerIDs.Contains(layerItem.ID);
                    }
                    else if (item.IsFolder)
                    {
                        LayersPanelDatabase.FolderItem folderItem = (LayersPanelDatabase.FolderItem)item;

                        row.Selected = folderNames.Contains(folderItem.Name);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトにあるすべてのレイヤのIDを取得します。
        /// </summary>
        ///
        /// <returns>
        /// レイヤのIDの配列です。
        /// </returns>
        private UInt32Collection GetAllLayerIDs()
        {
            // Walks every row, hidden and filtered ones included, so the all-display and
            // all-search buttons act on every layer in the list.
            UInt32Collection result = new UInt32Collection();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.Item item = row.Tag as LayersPanelDatabase.Item;

                if (item != null)
                {
                    if (item.IsLayer)
                    {
                        LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                        // A layer is reached both as its own row and through its folder's
                        // recursion; the Contains test keeps a single copy.
                        if (!result.Contains(layerItem.ID))
                        {
                            result.Add(layerItem.ID);
                        }
                    }
                    else if (item.IsFolder)
                    {
                        GetLayerIDs((LayersPanelDatabase.FolderItem)item, result);
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// レイアウトにある外部参照全部のIDを取得します。
        /// </summary>
        ///
        /// <returns>
        /// 外部参照のIDの配列です。
        /// </returns>
        private UInt32Collection GetAllExternalIDs()
        {
            // Collects every external reference ID reachable from any folder row, each once, for
            // the all-display and all-search buttons.
            UInt32Collection result = new UInt32Collection();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.FolderItem item = row.Tag as LayersPanelDatabase.FolderItem;

                if (item != null)
                {
                    GetExternalIDs(item, result);
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// レイアウトにある外部参照のグループ全部のIDを取得します。
        /// </summary>
        ///
        /// <param name="emptyOnly">
        /// 空のグループに限定する場合は<see langword="true"/>。
        /// </param>
        ///
        /// <returns>
        /// 外部参照のグループのIDの配列です。
        /// </returns>
        private UInt32Collection GetAllExternalGroupIDs(bool emptyOnly)
        {
            UInt32Collection result = new UInt32Collection();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.FolderItem item = row.Tag as LayersPanelDatabase.FolderItem;
                // Only group rows, at level 0 or 1, are considered.
                if (item != null &&
                    item.Level <= 1)
                {
                    if (emptyOnly)
                    {
                        // A group counts as empty when every child folder has Display 4;
                        // non-folder children are ignored and a group with no child folders is
                        // empty. E.g. children showing 4 and 4 include the group, children showing
                        // 4 and 2 skip it.
                        bool empty = true;
                        foreach (LayersPanelDatabase.Item child in item.Items)
                        {
                            LayersPanelDatabase.FolderItem layerItem = child as LayersPanelDatabase.FolderItem;
                            if (layerItem == null)
                            {
                                continue;
                            }

                            if (layerItem.Display != 4)
                            {
                                empty = false;
                                break;
                            }
                        }
                        if (!empty)
                        {
                            continue;
                        }
                    }

                    if (!result.Contains(item.ID))
                    {
                        result.Add(item.ID);
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 選択されかつ表示しているレイヤのIDのコレクションを取得します。
        /// </summary>
        ///
        /// <param name="selectRowIndex">
        /// 操作の起点となった行のインデックスです。
        /// </param>
        ///
        /// <returns>
        /// 取得されたレイヤIDのコレクションです。
        /// </returns>
        private UInt32Collection GetTargetLayerIDs(int selectRowIndex)
        {
            UInt32Collection result = new UInt32Collection();

            // An index outside the grid yields an empty collection.
            if (selectRowIndex >= 0 &&
                selectRowIndex < dataGridView.Rows.Count)
            {
                // Clicking inside the selection acts on every visible selected row; clicking an
                // unselected row acts on that row alone.
                if (dataGridView.Rows[selectRowIndex].Selected)
                {
                    // 選択行を変更対象とする

                    foreach (DataGridViewRow selectRow in dataGridView.SelectedRows)
                    {
                        if (!selectRow.Visible)
                        {
                            continue;
                        }

                        LayersPanelDatabase.Item item = selectRow.Tag as LayersPanelDatabase.Item;

                        if (item != null)
                        {
                            if (item.IsLayer)
                            {
                                LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                                if (!result.Contains(layerItem.ID))
                                {
                                    result.Add(layerItem.ID);
                                }
                            }
                            else if (item.IsFolder)
                            {
                                LayersPanelDatabase.FolderItem folderItem = (LayersPanelDatabase.FolderItem)item;

                                // A folder contributes every layer beneath it.
                                this.GetLayerIDs(folderItem, result);
                            }
                        }
                    }
                }
                else
                {
                    // 起点となった行を変更対象とする

                    LayersPanelDatabase.Item item =
                        dataGridView.Rows[selectRowIndex].Tag as LayersPanelDatabase.Item;

                    if (item != null)
                    {
                        if (item.IsLayer)
                        {
                            LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                            if (!result.Contains(layerItem.ID))
                            {
                                result.Add(layerItem.ID);
                            }
                        }
                        else if (item.IsFolder)
                        {
                            LayersPanelDatabase.FolderItem folderItem = (LayersPanelDatabase.FolderItem)item;

                            this.GetLayerIDs(folderItem, result);
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 選択されかつ表示している外部参照IDのコレクションを取得します。
        /// </summary>
        ///
        /// <param name="selectRowIndex">
        /// 操作の起点となった行のインデックスです。
        /// </param>
        ///
        /// <returns>
        /// 取得された外部参照IDのコレクションです。
        /// </returns>
        private UInt32Collection GetTargetExternalIDs(int selectRowIndex)
        {
            UInt32Collection result = new UInt32Collection();

            if (selectRowIndex >= 0 &&
                selectRowIndex < dataGridView.Rows.Count)
            {
                // Same rule as GetTargetLayerIDs; a group row contributes the external references
                // beneath it.
                if (dataGridView.Rows[selectRowIndex].Selected)
                {
                    // 選択行を変更対象とする

                    foreach (DataGridViewRow selectRow in dataGridView.SelectedRows)
                    {
                        if (!selectRow.Visible)
                        {
                            continue;
                        }

                        LayersPanelDatabase.FolderItem folderItem = selectRow.Tag as LayersPanelDatabase.FolderItem;

                        if (folderItem != null)
                        {
                            this.GetExternalIDs(folderItem, result);
                        }
                    }
                }
                else
                {
                    // 起点となった行を変更対象とする

                    LayersPanelDatabase.FolderItem folderItem =
                        dataGridView.Rows[selectRowIndex].Tag as LayersPanelDatabase.FolderItem;

                    if (folderItem != null)
                    {
                        this.GetExternalIDs(folderItem, result);
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 選択されかつ表示している外部参照グループIDのコレクションを取得します。
        /// </summary>
        ///
        /// <param name="selectRowIndex">
        /// 操作の起点となった行のインデックスです。
        /// </param>
        ///
        /// <returns>
        /// 取得された外部参照グループIDのコレクションです。
        /// </returns>
        private UInt32Collection GetTargetExternalGroupIDs(int selectRowIndex)
        {
            UInt32Collection result = new UInt32Collection();

            if (selectRowIndex >= 0 &&
                selectRowIndex < dataGridView.Rows.Count)
            {
                if (dataGridView.Rows[selectRowIndex].Selected)
                {
                    // 選択行を変更対象とする

                    foreach (DataGridViewRow selectRow in dataGridView.SelectedRows)
                    {
                        if (!selectRow.Visible)
                        {
                            continue;
                        }

                        LayersPanelDatabase.FolderItem folderItem = selectRow.Tag as LayersPanelDatabase.FolderItem;

                        // Only group rows that pass the same emptiness test as
                        // GetAllExternalGroupIDs are returned.
                        if (folderItem != null &&
                            folderItem.Level <= 1)
                        {
                            bool empty = true;
                            foreach (LayersPanelDatabase.Item child in folderItem.Items)
                            {
                                LayersPanelDatabase.FolderItem item = child as LayersPanelDatabase.FolderItem;
                                if (item == null)
                                {
                                    continue;
                                }

                                if (item.Display != 4)
                                {
                                    empty = false;
                                    break;
                                }
                            }
                            if (empty && !result.Contains(folderItem.ID))
                            {
                                result.Add(folderItem.ID);
                            }
                        }
                    }
                }
                else
                {
                    // 起点となった行を変更対象とする

                    LayersPanelDatabase.FolderItem folderItem =
                        dataGridView.Rows[selectRowIndex].Tag as LayersPanelDatabase.FolderItem;

                    if (folderItem != null &&
                        folderItem.Level <= 1)
                    {
                        bool empty = true;
                        foreach (LayersPanelDatabase.Item child in folderItem.Items)
                        {
                            LayersPanelDatabase.FolderItem item = child as LayersPanelDatabase.FolderItem;
                            if (item == null)
                            {
                                continue;
                            }

                            if (item.Display != 4)
                            {
                                empty = false;
                                break;
                            }
                        }
                        if (empty && !result.Contains(folderItem.ID))
                        {
                            result.Add(folderItem.ID);
                        }
                    }
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// 配下のレイヤ項目のIDを取得します。
        /// </summary>
        ///
        /// <param name="folderItem">
        /// 操作の起点となるグループ項目です。
        /// </param>
        ///
        /// <param name="ids">
        /// レイヤIDが格納されるコレクションです。
        /// </param>
        private void GetLayerIDs(LayersPanelDatabase.FolderItem folderItem, UInt32Collection ids)
        {
            // Recurses into nested folders; each layer ID is added once.
            foreach (LayersPanelDatabase.Item item in folderItem.Items)
            {
                if (item.IsLayer)
                {
                    LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                    if (!ids.Contains(layerItem.ID))
                    {
                        ids.Add(layerItem.ID);
                    }
                }
                else if (item.IsFolder)
                {
                    GetLayerIDs((LayersPanelDatabase.FolderItem)item, ids);
                }
            }
        }

        /// <summary>
        /// 配下の外部参照項目のIDを取得します。
        /// </summary>
        ///
        /// <param name="folderItem">
        /// 外部参照項目です。
        /// </param>
        ///
        /// <param name="ids">
        /// 外部参照IDが格納されるコレクションです。
        /// </param>
        private void GetExternalIDs(LayersPanelDatabase.FolderItem folderItem, UInt32Collection ids)
        {
            // A level 2 or deeper folder is an external reference and adds its own ID; a shallower
            // folder is a group and recurses into its folder children. E.g. a level 1 group
            // holding external references 7 and 9 adds 7 and 9.
            if (folderItem.Level >= 2)
            {
                if (!ids.Contains(folderItem.ID))
                {
                    ids.Add(folderItem.ID);
                }
            }
            else
            {
                foreach (LayersPanelDatabase.Item item in folderItem.Items)
                {
                    if (item.IsFolder)
                    {
                        GetExternalIDs((LayersPanelDatabase.FolderItem)item, ids);
                    }
                }
            }
        }

        /// <summary>
        /// 選択されているレイヤのＩＤおよびグループ名を取得します。
        /// </summary>
        ///
        /// <param name="layerIDs">
        /// 選択されているレイヤの ID が格納されるコレクションです。
        /// </param>
        ///
        /// <param name="folderNames">
        /// グループ名が格納されるコレクションです。
        /// </param>
        ///
        /// <remarks>
        /// 外部参照のIDは取得されません。取得する場合は<see cref="GetSelectedExternalIDs"/>を利用してください。
        /// </remarks>
        private void GetSelectedLayerIDsAndFolderName(UInt32Collection layerIDs, StringCollection folderNames)
        {
            // Does nothing in all-external mode; UpdateItems calls GetSelectedExternalIDs there
            // instead.
            if (!this.IsAllExternal)
            {
                // すべての外部参照以外

                // 選択したレイヤの行をコレクションに格納する
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // 行列非表示対策
                    if (!selectedRow.Visible)
                    {
                        continue;
                    }

                    LayersPanelDatabase.Item item =
                        selectedRow.Tag as LayersPanelDatabase.Item;
                    if (item != null)
                    {
                        if (item.IsLayer)
                        {
                            LayersPanelDatabase.LayerItem layerItem =
                                (LayersPanelDatabase.LayerItem)item;
                            if (!layerIDs.Contains(layerItem.ID))
                            {
                                layerIDs.Add(layerItem.ID);
                            }
                        }
                        else if (item.IsFolder)
                        {
                            LayersPanelDatabase.FolderItem folderItem =
                                (LayersPanelDatabase.FolderItem)item;
                            // Folder names, not IDs, are captured because UpdateSelectedRow
                            // matches folder rows by name.
                            if (!folderNames.Contains(folderItem.Name))
                            {
                                folderNames.Add(folderItem.Name);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択されている外部参照のＩＤおよびグループＩＤを取得します。
        /// </summary>
        ///
        /// <param name="externalIDs">
        /// 選択されている外部参照の ID が格納されるコレクションです。
        /// </param>
        ///
        /// <param name="externalGroupIDs">
        /// 選択されている外部参照内のグループ ID が格納されるコレクションです。
        /// </param>
        private void GetSelectedExternalIDs(UInt32Collection externalIDs, UInt32Collection externalGroupIDs)
        {
            // Counterpart of GetSelectedLayerIDsAndFolderName for all-external mode; selected
            // visible folders are split by level.
            if (this.IsAllExternal)
            {
                // すべての外部参照

                foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // 行列非表示対策
                    if (!selectedRow.Visible)
                    {
                        continue;
                    }

                    LayersPanelDatabase.Item item = selectedRow.Tag as LayersPanelDatabase.Item;
                    if (item != null && item.IsLayer == false && item.IsFolder)
                    {
                        LayersPanelDatabase.FolderItem folder = (LayersPanelDatabase.FolderItem)item;

                        // Level 2 or deeper goes to the external IDs, shallower folders to the
                        // group IDs.
                        if (folder.Level >= 2)
                        {
                            if (!externalIDs.Contains(folder.ID))
                            {
                                externalIDs.Add(folder.ID);
                            }
                        }
                        else
                        {
                            if (!externalGroupIDs.Contains(folder.ID))
                            {
                                externalGroupIDs.Add(folder.ID);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// すべて表示項目のボタンの絵を更新します。
        /// </summary>
        private void UpdateAllDisplayButtonImage()
        {
            GetStateOfAllDisplay();

            // The combined state picks the icon: 0 DisplayOff, 1 DisplayOn_Question, 2 DisplayOn,
            // 3 DisplayOff_Invalid, and any other value, including 4 when no row has a state,
            // DisplayOn.
            int state = GetStateOfAllDisplay();

            switch (state)
            {
                case 0:

                    displayButton.ButtonImageKey = "DisplayOff";
                    // The button stays enabled in every case; DisplayButton_ButtonClick itself
                    // ignores state 4.
                    displayButton.Enabled = true;

                    break;

                case 1:

                    displayButton.ButtonImageKey = "DisplayOn_Question";
                    displayButton.Enabled = true;

                    break;

                case 2:

                    displayButton.ButtonImageKey = "DisplayOn";
                    displayButton.Enabled = true;

                    break;

                case 3:

                    displayButton.ButtonImageKey = "DisplayOff_Invalid";
                    displayButton.Enabled = true;

                    break;

                default:

                    displayButton.ButtonImageKey = "DisplayOn";
                    displayButton.Enabled = true;

                    break;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// すべて検索項目のボタンの絵を更新します。
        /// </summary>
        private void UpdateAllSearchButtonImage()
        {
            // Same mapping as the display button, using the search icons: 0 Search0, 1
            // Search2_Question, 2 Search2, 3 Search0_Invalid, otherwise Search2.
            int state = GetStateOfAllSearch();

            switch (state)
            {
                case 0:

                    searchButton.ButtonImageKey = "Search0";
                    searchButton.Enabled = true;

                    break;

                case 1:

                    searchButton.ButtonImageKey = "Search2_Question";
                    searchButton.Enabled = true;
                    break;

                case 2:

                    searchButton.ButtonImageKey = "Search2";
                    searchButton.Enabled = true;
                    break;

                case 3:

                    searchButton.ButtonImageKey = "Search0_Invalid";
                    searchButton.Enabled = true;

                    break;

                default:

                    searchButton.ButtonImageKey = "Search2";
                    searchButton.Enabled = true;

                    break;
            }

            GC.KeepAlive(this);
        }

        private void UpdateLayerMaskStateButtons()
        {
            // Both mask state command buttons refresh their own state.
            this.layerMaskStateStoreButton.UpdateState();
            this.layerMaskStateRestoreButton.UpdateState();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// すべての表示項目の状態を取得します。
        /// </summary>
        ///
        /// <returns>
        /// 表示項目の状態です。
        /// </returns>
        ///
        /// <remarks>
        /// 状態が4の項目は無視されます。残りの項目の状態が揃っている場合はその値、混在する場合は1、該当項目がない場合は4が返ります。
        /// </remarks>
        private int GetStateOfAllDisplay()
        {
            // Starts at 4 and takes the first state that is not 4; the first different state after
            // that ends the loop with 1. E.g. rows showing 4, 2, 2 give 2; rows showing 2, 0 give
            // 1; no rows give 4. Folder rows count as well as layer rows.
            int state = 4;

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.Item item = row.Tag as LayersPanelDatabase.Item;

                if (item != null)
                {
                    int bettewState = item.Display;

                    // A state of 4 is skipped entirely, so it never turns the result into 1.
                    if (bettewState == 4)
                    {
                    }
                    else if (state == 4)
                    {
                        state = bettewState;
                    }
                    else if (state != bettewState)
                    {
                        state = 1;

                        break;
                    }
                }
            }

            GC.KeepAlive(this);

            return state;
        }

        /// <summary>
        /// すべて検索項目の状態を取得します。
        /// </summary>
        ///
        /// <returns>
        /// 検索項目の状態です。
        /// </returns>
        ///
        /// <remarks>
        /// 状態が4の項目は無視されます。残りの項目の状態が揃っている場合はその値、混在する場合は1、該当項目がない場合は4が返ります。
        /// </remarks>
        private int GetStateOfAllSearch()
        {
            // Same rule as GetStateOfAllDisplay, applied to Search.
            int state = 4;

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.Item item = row.Tag as LayersPanelDatabase.Item;

                if (item != null)
                {
                    int bettewState = item.Search;

                    if (bettewState == 4)
                    {
                    }
                    else if (state == 4)
                    {
                        state = bettewState;
                    }
                    else if (state != bettewState)
                    {
                        state = 1;

                        break;
                    }
                }
            }

            GC.KeepAlive(this);

            return state;
        }

        private void ReverseDisplay()
        {
            // Inverts every row in the list, not only the selection: rows showing 2 are switched
            // off and all others on; e.g. layers showing 2, 0 and 3 become off, on and on.
            if (this.IsAllExternal)
            {
                // 外部参照（すべて）

                UInt32Collection offIDs = new UInt32Collection();
                UInt32Collection offGroupIDs = new UInt32Collection();

                UInt32Collection onIDs = new UInt32Collection();
                UInt32Collection onGroupIDs = new UInt32Collection();

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    LayersPanelDatabase.FolderItem item = row.Tag as LayersPanelDatabase.FolderItem;

                    if (item != null)
                    {
                        if (item.Level >= 2)
                        {
                            if (item.Display == 2)
                            {
                                if (!offIDs.Contains(item.ID))
                                {
                                    offIDs.Add(item.ID);
                                }
                            }
                            else
                            {
                                if (!onIDs.Contains(item.ID))
                                {
                                    onIDs.Add(item.ID);
                                }
                            }
                        }
                        else
                        {
                            // Group rows take part only when empty, by the same child-folder test
                            // used elsewhere.
                            bool empty = true;
                            foreach (LayersPanelDatabase.Item child in item.Items)
                            {
                                LayersPanelDatabase.FolderItem groupItem = child as LayersPanelDatabase.FolderItem;
                                if (groupItem == null)
                                {
                                    continue;
                                }

                                if (groupItem.Display != 4)
                                {
                                    empty = false;
                                    break;
                                }
                            }

                            if (empty)
                            {
                                if (item.Display == 2)
                                {
                                    if (!offGroupIDs.Contains(item.ID))
                                    {
                                        offGroupIDs.Add(item.ID);
                                    }
                                }
                                else
                                {
                                    if (!onGroupIDs.Contains(item.ID))
                                    {
                                        onGroupIDs.Add(item.ID);
                                    }
                                }
                            }
                        }
                    }
                }

                // The off set is sent before the on set, in two separate database calls.
                layersPanelDatabase.ChangeDisplayOfAllExternal(IsCurrentLayout, offIDs, offGroupIDs, false);
                layersPanelDatabase.ChangeDisplayOfAllExternal(IsCurrentLayout, onIDs, onGroupIDs, true);
            }
            else
            {
                // (外部参照を含む)通常の場合

                UInt32Collection offIDs = new UInt32Collection();
                UInt32Collection onIDs = new UInt32Collection();

                // Only layer rows are collected; folder rows follow from their layers.
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    LayersPanelDatabase.LayerItem item = row.Tag as LayersPanelDatabase.LayerItem;

                    if (item != null)
                    {
                        if (item.Display == 2)
                        {
                            if (!offIDs.Contains(item.ID))
                            {
                                offIDs.Add(item.ID);
                            }
                        }
                        else
                        {
                            if (!onIDs.Contains(item.ID))
                            {
                                onIDs.Add(item.ID);
                            }
                        }
                    }
                }

                if (this.IsExternal)
                {
                    layersPanelDatabase.ChangeDisplay(IsCurrentLayout, ExternalID, offIDs, false);
                    layersPanelDatabase.ChangeDisplay(IsCurrentLayout, ExternalID, onIDs, true);
                }
                else
                {
                    layersPanelDatabase.ChangeDisplay(IsCurrentLayout, 0, offIDs, false);
                    layersPanelDatabase.ChangeDisplay(IsCurrentLayout, 0, onIDs, true);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 区分を利用しレイヤを選択状態にします。
        /// </summary>
        ///
        /// <param name="divisionNumber">
        /// 区分番号です。
        /// </param>
        ///
        /// <param name="addSelect">
        /// 現在の選択を残す場合は<see langword="true"/>。
        /// </param>
        private void SelectDivision(int divisionNumber, bool addSelect)
        {
            // Ignored in all-external mode, where rows are not layers.
            if (!this.IsAllExternal)
            {
                // すべての外部参照以外

                #region すべての外部参照以外

                // 一覧項目のIDを取得する

                UInt32Collection allIDs = GetAllLayerIDs();

                // 区分に該当するレイヤIDを抽出する

                UInt32Collection layerIDs;


                // The database narrows the IDs of every listed layer to those in the requested
                // division, for the current external reference or for 0.
                if (this.IsExternal)
                {
                    layerIDs = layersPanelDatabase.ExtractLayerIDsByDivision(this.ExternalID, allIDs, divisionNumber);
                }
                else
                {
                    layerIDs = layersPanelDatabase.ExtractLayerIDsByDivision(0, allIDs, divisionNumber);
                }

                // Without Ctrl or Shift the old selection is dropped, even when no layer matches.
                if (!addSelect)
                {
                    dataGridView.ClearSelection();
                }

                if (layerIDs.Count == 0)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    // 区分のIDに該当するItemのIDに一致する項目があれば選択を変更する

                    List<DataGridViewRow> selectRows = new List<DataGridViewRow>();

                    foreach (DataGridViewRow selectRow in dataGridView.Rows)
                    {
                        LayersPanelDatabase.LayerItem item = selectRow.Tag as LayersPanelDatabase.LayerItem;
                        if (item == null)
                        {
                            continue;
                        }

                        if (!layerIDs.Contains(item.ID))
                        {
                            continue;
                        }

                        // Layers hidden by the name filter are never selected.
                        TextFilter tempTextFilter = textFilter;
                        if (tempTextFilter != null &&
                            !tempTextFilter.IsMatch(item.Name))
                        {
                            continue;
                        }

                        // 行展開の保存・復元には ID に依存せず、名前文字列が一致するかどうかで行う

                        LayersPanelDatabase.FolderItem parent = item.Parent;
                        // A collapsed parent is opened and saved so the selected layer can be
                        // seen; only the direct parent is opened.
                        if (parent != null &&
                            !parent.Expand)
                        {
                            parent.Expand = true;

                            SaveExpand(item.Parent.Name, true);
                        }

                        selectRows.Add(selectRow);
                    }

                    // UpdateHideRow restores only the selection it captured, so the matched rows
                    // are marked after it.
                    UpdateHideRow();

                    // 対象行を選択する

                    foreach (DataGridViewRow selectRow in selectRows)
                    {
                        selectRow.Selected = true;
                    }

                    GC.KeepAlive(this);
                }

                #endregion
            }
        }

        /// <summary>
        /// 引数に指定したレイヤが存在できる区分を選択します。
        /// </summary>
        ///
        /// <param name="layerIDs">
        /// チェック対象レイヤです。
        /// </param>
        ///
        /// <returns>
        /// 見つかった区分番号。見つからない場合は負の値。
        /// </returns>
        private int GetDisplayableDivision(UInt32Collection layerIDs)
        {
            int[] divisions;
            // Each division has a fixed order of other divisions to try, and the current division
            // is never in its own list; e.g. from 4 the order is 5, 7, 8, 9, 10, 1, 0.
            switch (this.DivisionNumber)
            {
                case 0: // 汎用

                    divisions = new int[] { 2, 1 };

                    break;
                case 1: // 建築

                    divisions = new int[] { 2, 0 };

                    break;
                case 2: // 設備

                    divisions = new int[] { 1, 0 };

                    break;
                case 3: // 設備－空調

                    divisions = new int[] { 6, 10, 1, 0 };

                    break;
                case 4: // 設備－空調－配管

                    divisions = new int[] { 5, 7, 8, 9, 10, 1, 0 };

                    break;
                case 5: // 設備－空調－ダクト

                    divisions = new int[] { 4, 7, 8, 9, 10, 1, 0 };

                    break;
                case 6: // 設備－衛生

                    divisions = new int[] { 3, 10, 1, 0 };

                    break;
                case 7: // 設備－衛生－給排水

                    divisions = new int[] { 4, 5, 8, 9, 10, 1, 0 };

                    break;
                case 8: // 設備－衛生－消火

                    divisions = new int[] { 4, 5, 7, 9, 10, 1, 0 };

                    break;
                case 9: // 設備－衛生－ガス

                    divisions = new int[] { 4, 5, 7, 8, 10, 1, 0 };

                    break;
                case 10: // 設備－電気

                    divisions = new int[] { 3, 6, 1, 0 };

                    break;
                default:

                    // A current index outside 0 to 10 finds nothing.
                    return -1;
            }

            for (int i = 0; i < divisions.Length; i++)
            {
                // The first division that holds any of the layers wins; if none does the result is
                // -1.
                if (layersPanelDatabase.DivisionContainsPartOfLayers(divisions[i], layerIDs))
                {
                    return divisions[i];
                }
            }

            GC.KeepAlive(this);

            return -1;
        }

        /// <summary>
        /// 表示項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="item">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="e">
        /// 対象セルのセルの描画イベントです。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        private void DrawDisplayCell(LayersPanelDatabase.Item item, System.Windows.Forms.DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            if (e != null && item != null)
            {
                // The whole cell is filled with maskBackColor whatever the row's selection colors.
                ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, this.maskBackColor);

                string imageKey;
                // A disabled display state always shows the off icon; otherwise 2 and 4 show the
                // on icon, 1 the question icon, 3 the invalid icon and any other value the off
                // icon.
                if (item.DisableDisplay)
                {
                    imageKey = "DisplayOff";
                }
                else
                {
                    switch (item.Display)
                    {
                        case 2:
                        case 4:

                            imageKey = "DisplayOn";
                            break;
                        case 1:

                            imageKey = "DisplayOn_Question";
                            break;
                        case 3:

                            imageKey = "DisplayOff_Invalid";
                            break;
                        default:

                            imageKey = "DisplayOff";
                            break;
                    }
                }
                Image image = Application.SmallImages[imageKey];
                if (image != null)
                {
                    // Centers the icon; e.g. a 24 by 20 cell with a 16 by 16 icon draws it 4
                    // pixels right and 2 pixels down from the cell corner.
                    int x = e.CellBounds.X + (e.CellBounds.Width - image.Width) / 2;
                    int y = e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2;

                    // When the item's display cannot be changed the same icon is drawn grayed on
                    // the mask color.
                    if (item.IsDisplayEnabled())
                    {
                        e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                    }
                    else
                    {
                        System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, image, x, y, this.maskBackColor);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 検索項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="item">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="e">
        /// 対象セルのセルの描画イベントです。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        private void DrawSearchCell(LayersPanelDatabase.Item item, System.Windows.Forms.DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            if (e != null && item != null)
            {
                // Same rules as DrawDisplayCell, using the search state, DisableSearch and the
                // search icons.
                ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, this.maskBackColor);

                string imageKey;
                if (item.DisableSearch)
                {
                    imageKey = "Search0";
                }
                else
                {
                    switch (item.Search)
                    {
                        case 2:
                        case 4:

                            imageKey = "Search2";
                            break;
                        case 1:

                            imageKey = "Search2_Question";
                            break;
                        case 3:

                            imageKey = "Search0_Invalid";
                            break;
                        default:

                            imageKey = "Search0";
                            break;
                    }
                }
                Image image = Application.Images.GetSmallIcon(imageKey);
                if (image != null)
                {
                    int x = e.CellBounds.X + (e.CellBounds.Width - image.Width) / 2;
                    int y = e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2;

                    if (item.IsSearchEnabled())
                    {
                        e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                    }
                    else
                    {
                        System.Windows.Forms.ControlPaint.DrawImageDisabled(e.Graphics, image, x, y, this.maskBackColor);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 名前項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="item">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="e">
        /// 対象セルのセルの描画イベントです。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        private void DrawNameCell(LayersPanelDatabase.Item item, System.Windows.Forms.DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            if (e != null && item != null)
            {
                // Layer rows are painted inside their own cell.
                LayersPanelDatabase.LayerItem layerItem = item as LayersPanelDatabase.LayerItem;
                if (layerItem != null)
                {
                    ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);

                    DrawLayerNameCell(layerItem, e, foreColor, backColor);
                }
                else
                {
                    LayersPanelDatabase.FolderItem folderItem = item as LayersPanelDatabase.FolderItem;
                    if (folderItem != null)
                    {
                        // グループ行は実体数列まで広げて描画する
                        int totalWidth = dataGridView.Columns[EntityCountColumnIndex].Width +
                            e.CellBounds.Width;
                        // A folder's rectangle starts at the name cell and spans the entity count
                        // column too, which sits beside it on screen after the constructor's
                        // reordering.
                        var bounds = new Rectangle(
                            e.CellBounds.X, e.CellBounds.Y, totalWidth, e.CellBounds.Height);

                        ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, bounds, backColor);

                        DrawFolderNameCell(folderItem, e.Graphics, bounds, foreColor, backColor, e.CellStyle.Font);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// レイヤ項目の名前項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="layerItem">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="e">
        /// 対象セルのセルの描画イベントです。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        private void DrawLayerNameCell(LayersPanelDatabase.LayerItem layerItem, System.Windows.Forms.DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            Color layerColor = Color.Empty;

            #region 表示色を取得

            // The pen color number picks an entry of the display color table; a number the table
            // does not accept falls back to entry 1.
            int penColor = (int)layerItem.PenColor;

            if (Application.ColorSettings.DisplayColors.IsEnableIndex(penColor))
            {
                layerColor = Application.ColorSettings.DisplayColors[(int)layerItem.PenColor].Color;
            }
            else
            {
                layerColor = Application.ColorSettings.DisplayColors[(int)1].Color;
            }

            #endregion

            // インデントの計算
            // インデントの幅

            int iconMargin = Application.DpiHelper.ToDevice(20);

            #region layerItemの項目名の矩形描画

            // テキスト項目の矩形
            Rectangle cellBounds = new Rectangle();
            // Each level beyond 1 indents by one margin; e.g. with a margin of 20, a level 3 layer
            // starts 40 pixels into the cell.
            cellBounds.X = e.CellBounds.X + ((layerItem.Level - 1) * iconMargin);
            cellBounds.Y = e.CellBounds.Y;
            // The width runs from the indented start to the cell's right edge.
            cellBounds.Width = e.CellBounds.X + (e.CellBounds.Width - cellBounds.X);
            cellBounds.Height = e.CellBounds.Height;

            // Nothing is drawn when the indent pushes the start past the cell.
            if (cellBounds.X < e.CellBounds.Right)
            {
                var name = layerItem.Name;
                ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, layerColor, name, false, e.CellStyle.Font, cellBounds, foreColor, backColor);
            }

            #endregion

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 実体数項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="item">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="e">
        /// 対象セルのセルの描画イベントです。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        private void DrawEntityCountCell(LayersPanelDatabase.Item item, System.Windows.Forms.DataGridViewCellPaintingEventArgs e, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            // Layer rows show the count with digit grouping, e.g. 12345 as "12,345" under a
            // culture that groups with commas.
            if (item.IsLayer)
            {
                LayersPanelDatabase.LayerItem layerItem = (LayersPanelDatabase.LayerItem)item;

                Rectangle cellBounds = e.CellBounds;
                string text = layerItem.EntityCount.ToString("#,##0");
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, cellBounds, foreColor, backColor, true);
            }
            else if (item.IsFolder)
            {
                LayersPanelDatabase.FolderItem folderItem = (LayersPanelDatabase.FolderItem)item;

                Rectangle cellBounds = e.CellBounds;

                // Folder rows rebuild the same rectangle DrawNameCell uses, starting one name
                // column width further left, so the folder name lands in the same place whichever
                // of the two cells is repainted.
                int totalWidth = dataGridView.Columns[NameColumnIndex].Width +
                    cellBounds.Width;
                ValleLia.Forms.Controls.DataGridView g = dataGridView;
                int x = cellBounds.X - g.Columns[NameColumnIndex].Width;
                var bounds = new Rectangle(
                    x, cellBounds.Y, totalWidth, cellBounds.Height);
                DrawFolderNameCell(folderItem, e.Graphics, bounds, foreColor, backColor, e.CellStyle.Font);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したグループ項目の名前項目のセルの絵を塗り替えます。
        /// </summary>
        ///
        /// <param name="folderItem">
        /// 状態を取得する一覧項目
        /// </param>
        ///
        /// <param name="g">
        /// 描画に使う<see cref="Graphics"/>。
        /// </param>
        ///
        /// <param name="bounds">
        /// 描画の対象となる矩形情報。
        /// </param>
        ///
        /// <param name="foreColor">
        /// 描画に使う文字列色です。
        /// </param>
        ///
        /// <param name="backColor">
        /// 描画に使う背景色です。
        /// </param>
        ///
        /// <param name="font">
        /// 描画に使う<see cref="Font"/>。
        /// </param>
        ///
        /// <remarks>
        /// グループ項目だけでなくルート項目（レイヤの取り纏め）の描画にも利用される可能性があります。
        /// </remarks>
        private void DrawFolderNameCell(LayersPanelDatabase.FolderItem folderItem, Graphics g, Rectangle bounds, Color foreColor, Color backColor, Font font)
        {
            // インデントの計算
            // インデントの幅

            int iconMargin = Application.DpiHelper.ToDevice(20);

            // Worked example with a margin of 20 and a 16-pixel icon: an expandable level 1 folder
            // at bounds.X 100 gets its box at 105, its icon at 122 and its text from 140.
            int indent = (folderItem.Level - 1) * iconMargin;

            // X位置
            int x = bounds.X + indent;

            #region 展開ボタンの描画

            // Only folders whose items can expand get a plus or minus box, and everything after it
            // moves one margin to the right.
            if (folderItem.Items.CanExpand())
            {
                // +、－ボタンの描画
                x += iconMargin;

                // ボックスサイズと描画位置
                int size = Application.DpiHelper.ToDevice(11);
                int marginSize = Application.DpiHelper.ToDevice(15);

                int boxX = x - marginSize;
                // The box is drawn only if it starts inside the bounds; narrow columns simply cut
                // off the parts that do not fit.
                if (boxX < bounds.Right)
                {
                    if (!folderItem.Expand)
                    {
                        // プラスボタンの描画

                        int boxY = (bounds.Height - size) / 2;

                        ValleLia.Forms.ControlPaint.DrawPlusBoxIcon(g, foreColor, backColor, boxX, bounds.Y + boxY, size);
                    }
                    else
                    {
                        // マイナスボタンの描画

                        int boxY = (bounds.Height - size) / 2;

                        ValleLia.Forms.ControlPaint.DrawMinusBoxIcon(g, foreColor, backColor, boxX, bounds.Y + boxY, size);
                    }
                }
            }

            #endregion

            #region アイコンの描画

            Image image;

            // In all-external mode external references use the icon looked up from their name and
            // groups use open or closed group icons; group and single external modes always use
            // group icons; division mode uses the icon looked up from the folder's name.
            if (IsAllExternal)
            {
                // すべて外部参照の場合

                if (folderItem.Level >= 2)
                {
                    image = Application.Images.GetFileIcon(folderItem.Name);
                }
                else
                {
                    if (folderItem.Expand)
                    {
                        image = Application.Images.GetSmallIcon("GroupOpen");
                    }
                    else
                    {
                        image = Application.Images.GetSmallIcon("Group");
                    }
                }
            }
            else if (IsGroup || IsExternal)
            {
                // グループ（個別） or 外部参照（個別）の場合

                if (folderItem.Expand)
                {
                    image = Application.Images.GetSmallIcon("GroupOpen");
                }
                else
                {
                    image = Application.Images.GetSmallIcon("Group");
                }
            }
            else
            {
                // 区分の場合（ルート項目の描画）
                image = Application.Images.GetFileIcon(folderItem.Name);
            }

            // アイコンの描画
            if (image != null)
            {
                // iconX is an offset within the margin slot that starts at x, centering the icon
                // horizontally.
                int iconX =
                    (iconMargin - image.Width) / 2;
                int iconY = (bounds.Height - image.Height) / 2;
                if (iconX + x < bounds.Right)
                {
                    g.DrawImage(image, iconX + x, bounds.Y + iconY, image.Width, image.Height);
                }
            }

            #endregion

            // アイコン & 間隔の分インデントをずらしてテキストを表示する
            x += iconMargin;

            Rectangle textBounds = new Rectangle();
            textBounds.X = x;
            textBounds.Y = bounds.Y;
            // The text runs from after the icon to the right edge of the bounds.
            textBounds.Width = bounds.X + (bounds.Width - x);
            textBounds.Height = bounds.Height;

            if (textBounds.X < bounds.Right)
            {
                ValleLia.Forms.ControlPaint.DrawTextItem(g, folderItem.Name, font, textBounds, foreColor, backColor);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列フィルタに応じてデータグリッドビュー行を更新します。
        /// </summary>
        ///
        /// <param name="rows">
        /// レイヤ情報を含むデータグリッドビュー行のコレクションです。
        /// </param>
        private void UpdateRowsByFilter(IEnumerable<DataGridViewRow> rows)
        {
            // Only layer rows are touched: a match follows the item's Hide flag, a mismatch is
            // hidden, and with no filter each layer row returns to its Hide flag.
            foreach (DataGridViewRow row in rows)
            {
                var item = row.Tag as LayersPanelDatabase.LayerItem;
                if (item == null) continue;
                var tempTextFilter = textFilter;
                if (tempTextFilter != null)
                {
                    // テキストフィルタがある場合、テキスト一致による表示切り替えが優先

                    if (tempTextFilter.IsMatch(item.Name))
                    {
                        row.Visible = !item.Hide;
                    }
                    else
                    {
                        row.Visible = false;
                    }
                }
                else
                {
                    // テキストフィルタがない場合、非表示判定が利用される
                    row.Visible = !item.Hide;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列フィルタに応じてデータグリッドビュー行一覧を更新します。
        /// </summary>
        private void UpdateRowsByFilter()
        {
            // Same snapshot, detach and re-add pattern as UpdateHideRow, without keeping the
            // scroll position.
            DataGridViewRow[] rows = new DataGridViewRow[dataGridView.RowCount];
            dataGridView.Rows.CopyTo(rows, 0);

            // The selected rows are copied into a list because clearing the grid empties its own
            // selected-row collection.
            List<DataGridViewRow> selectList = new List<DataGridViewRow>(
                dataGridView.SelectedRows.OfType<System.Windows.Forms.DataGridViewRow>());

            DataGridViewCell currentCell = dataGridView.CurrentCell;

            this.UpdateRowsByFilter(rows);

            dataGridView.Rows.Clear();
            dataGridView.Rows.AddRange(rows);
            dataGridView.ClearSelection();

            if (currentCell != null && currentCell.Visible && selectList.Contains(currentCell.OwningRow))
            {
                dataGridView.CurrentCell = currentCell;
            }
            else
            {
                foreach (var selectRow in selectList)
                {
                    if (selectRow.Visible)
                    {
                        dataGridView.CurrentCell = selectRow.Cells[NameColumnIndex];
                        break;
                    }
                }
            }
            // Only rows still visible after filtering are reselected, so a selected layer that no
            // longer matches leaves the selection.
            foreach (var selectRow in selectList)
            {
                if (selectRow.Visible)
                {
                    selectRow.Selected = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列フィルタを解除します。
        /// </summary>
        private void CancelFilter()
        {
            // Clears both the panel's filter and the one held by the database; callers recompute
            // row visibility afterwards.
            flatButtonClearFilter.Enabled = false;
            textBoxFilter.Text = "";
            layersPanelDatabase.TextFilter = null;
            textFilter = null;
        }

        /// <summary>
        /// 表示状態の切り替え時に呼び出される通知です。
        /// </summary>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);

            // When the panel appears, a scroll position saved by UpdateItems while it was hidden
            // is applied once and then cleared.
            if (this.Visible)
            {
                int index =
                    this.backupFirstDisplayedScrollingRowIndex;
                if (index >= 0)
                {
                    // 再描画を一回にするようにする

                    dataGridView.SetFirstDisplayedScrollingRowIndex(index);

                    this.backupFirstDisplayedScrollingRowIndex = -1;
                }
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter in the filter box applies the filter and reports the key handled, so it goes
            // no further; other keys get the default handling.
            if (keyData == Keys.Enter)
            {
                if (textBoxFilter.Focused)
                {
                    this.FlatButtonFilter_ButtonClick(this, EventArgs.Empty);
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// 対象データグリッドビューのセル表示の書き換えを行います。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="DataGridViewCellPaintingEventArgs"/>です。
        /// </param>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells (row index -1) keep the default painting.
            if (e.RowIndex < 0)
            {
                GC.KeepAlive(this);

                return;
            }

            LayersPanelDatabase.Item item = dataGridView.Rows[e.RowIndex].Tag as LayersPanelDatabase.Item;
            Color foreColor = Color.Empty;
            Color backColor = Color.Empty;
            // Selected rows use the cell style's selection colors in every mode.
            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                // 前色・背色はセルスタイルの選択時の色

                foreColor = e.CellStyle.SelectionForeColor;
                backColor = e.CellStyle.SelectionBackColor;
            }
            else
            {
                // 通常時の前色・背色はグループとレイヤ・外部参照とで指定を分ける

                foreColor = e.CellStyle.ForeColor;
                // Unselected folder rows are tinted by level: in division mode level 1 is
                // AliceBlue and deeper levels Honeydew, while in group and external modes the two
                // colors swap.
                if (item != null &&
                    item.IsFolder)
                {
                    // グループの場合

                    if (!IsGroup && !IsExternal && !IsAllExternal)
                    {
                        // 区分
                        if (item.Level == 1)
                        {
                            backColor = Color.AliceBlue;
                        }
                        else
                        {
                            backColor = Color.Honeydew;
                        }
                    }
                    else
                    {
                        if (item.Level == 1)
                        {
                            backColor = Color.Honeydew;
                        }
                        else
                        {
                            backColor = Color.AliceBlue;
                        }
                    }
                }
                else
                {
                    backColor = e.CellStyle.BackColor;
                }
            }

            // Each of the four known columns is drawn by its own method and marked handled so the
            // grid skips its default painting; any other column keeps the default.
            switch (e.ColumnIndex)
            {
                case NameColumnIndex:

                    this.DrawNameCell(item, e, foreColor, backColor);
                    break;

                case DisplayColumnIndex:

                    this.DrawDisplayCell(item, e, foreColor, backColor);
                    break;

                case SearchColumnIndex:

                    this.DrawSearchCell(item, e, foreColor, backColor);
                    break;

                case EntityCountColumnIndex:

                    this.DrawEntityCountCell(item, e, foreColor, backColor);
                    break;

                default:

                    e.Handled = false;

                    GC.KeepAlive(this);
                    return;
            }

            e.Handled = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 一覧のセルがクリックされた時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="DataGridViewCellMouseEventArgs"/>です。
        /// </param>
        private void DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if ((e.RowIndex >= 0) && (e.RowIndex < dataGridView.Rows.Count))
                {
                    if (e.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        // The menu opens at the mouse position converted to grid coordinates; the
                        // clicked row is not selected first.
                        System.Drawing.Point mousePos = Control.MousePosition;

                        // マウスポインタの座標を、コンテキストメニューを表示するコントロールのクライアント領域の座標に変換。
                        mousePos = dataGridView.PointToClient(mousePos);
                        dataGridViewContextMenuStrip.Show(dataGridView, mousePos);

                        GC.KeepAlive(this);
                    }
                    else if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        // Only the name column toggles a folder, and only when the click falls in
                        // the slot just left of its icon.
                        if (e.ColumnIndex == 0)
                        {
                            LayersPanelDatabase.FolderItem item =
                                dataGridView.Rows[e.RowIndex].Tag as LayersPanelDatabase.FolderItem;

                            if (item != null)
                            {
                                int iconMargin = Application.DpiHelper.ToDevice(20);

                                // The slot runs from Level-1 to Level margins; e.g. a level 2
                                // folder with a margin of 20 toggles for X from 20 to 40, where
                                // DrawFolderNameCell places its plus or minus box.
                                int indent = item.Level * iconMargin;

                                if (e.X >= indent - iconMargin && e.X <= indent)
                                {
                                    this.Expand(item, !item.Expand);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 状態列がクリックされたときに発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="DataGridViewCellMouseEventArgs"/>です。
        /// </param>
        private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Handles left clicks on the display and search columns; other buttons and header
            // clicks do nothing.
            if (e.RowIndex >= 0 &&
                e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                LayersPanelDatabase.Item item = dataGridView.Rows[e.RowIndex].Tag as LayersPanelDatabase.Item;

                if (item != null)
                {
                    if (e.ColumnIndex == DisplayColumnIndex)
                    {
                        // 表示の変更

                        if (item.IsDisplayEnabled())
                        {
                            // Disabled states ignore the click; otherwise the targets depend on
                            // the mode and on whether the clicked row is selected.
                            if (this.IsAllExternal)
                            {
                                // すべて外部参照

                                UInt32Collection externalIDs = GetTargetExternalIDs(e.RowIndex);
                                UInt32Collection externalGroupIDs =
                                    GetTargetExternalGroupIDs(e.RowIndex);

                                // The clicked row decides the direction for every target: 2
                                // switches them off, and any other state (0, 1, 3 or 4) switches
                                // them on; e.g. clicking a mixed folder turns all its layers on.
                                bool newDisplay = (item.Display == 2) ? false : true;
                                layersPanelDatabase.ChangeDisplayOfAllExternal(
                                    this.IsCurrentLayout,
                                    externalIDs,
                                    externalGroupIDs,
                                    newDisplay);
                            }
                            else if (this.IsExternal)
                            {
                                // 外部参照（個別）

                                UInt32Collection layerIDs = GetTargetLayerIDs(e.RowIndex);

                                bool newDisplay = (item.Display == 2) ? false : true;
                                layersPanelDatabase.ChangeDisplay(
                                    this.IsCurrentLayout,
                                    ExternalID,
                                    layerIDs,
                                    newDisplay);
                            }
                            else
                            {
                                // 区分（外部参照以外）

                                // クリックした行が選択行に含まれていれば選択行全体、含まれていなければその行だけを切り替える

                                UInt32Collection layerIDs =
                                    GetTargetLayerIDs(e.RowIndex);

                                bool newDisplay = (item.Display == 2) ? false : true;
                                layersPanelDatabase.ChangeDisplay(
                                    this.IsCurrentLayout,
                                    0,
                                    layerIDs,
                                    newDisplay);
                            }
                        }
                    }
                    else if (e.ColumnIndex == SearchColumnIndex)
                    {
                        // 検索の変更

                        if (item.IsSearchEnabled())
                        {
                            if (this.IsAllExternal)
                            {
                                // すべての外部参照

                                UInt32Collection externalIDs = GetTargetExternalIDs(e.RowIndex);
                                UInt32Collection externalGroupIDs =
                                    GetTargetExternalGroupIDs(e.RowIndex);

                                // Search follows the same direction rule as display, decided by
                                // the clicked row's search state.
                                bool newSearch = (item.Search == 2) ? false : true;
                                layersPanelDatabase.ChangeSearchOfAllExternal(
                                    this.IsCurrentLayout,
                                    externalIDs,
                                    externalGroupIDs,
                                    newSearch);
                            }
                            else if (this.IsExternal)
                            {
                                // 外部参照（個別）

                                UInt32Collection layerIDs = GetTargetLayerIDs(e.RowIndex);

                                bool newSearch = item.Search == 2 ? false : true;
                                layersPanelDatabase.ChangeSearch(
                                    this.IsCurrentLayout,
                                    this.ExternalID,
                                    layerIDs,
                                    newSearch);
                            }
                            else
                            {
                                // 区分（外部参照以外）

                                UInt32Collection layerIDs =
                                    GetTargetLayerIDs(e.RowIndex);

                                bool newSearch = (item.Search == 2) ? false : true;
                                layersPanelDatabase.ChangeSearch(
                                    this.IsCurrentLayout,
                                    0,
                                    layerIDs,
                                    newSearch);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// キーが押下げられている時に発生します。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="KeyEventArgs"/>。
        /// </param>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Left collapses and Right expands, for each visible selected row: the folder itself,
            // or a layer's parent folder.
            if (e.KeyCode == Keys.Left ||
                e.KeyCode == Keys.Right)
            {
                // カーソルキーの左右でグループの展開状態を切り替える

                LayersPanelDatabase.FolderItem group;

                // Marking the key handled keeps the grid from also moving its current cell left or
                // right.
                e.Handled = true;

                bool expand = (e.KeyCode == Keys.Right) ? true : false;

                // 選択時の行の状態をコレクションに格納する
                foreach (System.Windows.Forms.DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // 行非表示状態チェック
                    if (!selectedRow.Visible)
                    {
                        continue;
                    }

                    LayersPanelDatabase.Item item =
                        selectedRow.Tag as LayersPanelDatabase.Item;

                    if (item != null)
                    {
                        // グループであることを確認する

                        // リーフならその上のグループ、それ以外はグループ自身を求める

                        group = null;
                        if (item.IsFolder)
                        {
                            group = (LayersPanelDatabase.FolderItem)item;
                        }
                        else if (item.IsLayer)
                        {
                            group = ((LayersPanelDatabase.LayerItem)item).Parent;
                        }

                        // Folders already in the wanted state are left alone, so a folder is saved
                        // once even when several of its layers are selected.
                        if (group != null &&
                            group.Expand != expand)
                        {
                            group.Expand = expand;

                            SaveExpand(group.Name, expand);

                            // When collapsing, the folder row itself is marked selected, so it is
                            // among the visible selected rows that UpdateHideRow keeps.
                            if (!expand)
                            {
                                // グループが畳まれた場合はグループを選択する

                                foreach (System.Windows.Forms.DataGridViewRow selectRow in dataGridView.Rows)
                                {
                                    if (!selectRow.Visible)
                                    {
                                        continue;
                                    }

                                    LayersPanelDatabase.FolderItem folder =
                                        selectRow.Tag as LayersPanelDatabase.FolderItem;

                                    if (folder == null)
                                    {
                                        continue;
                                    }

                                    if (System.Object.ReferenceEquals(folder, group))
                                    {
                                        selectRow.Selected = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // One visibility pass runs after every folder has changed.
                UpdateHideRow();


                GC.KeepAlive(this);
            }
            else if (e.KeyCode == Keys.Space)
            {
                // Space toggles the current row's target: Shift with Space changes search, Space
                // alone changes display, with the same direction rule as a click.
                e.Handled = true;

                // Spaceの場合はセルの変更

                // 選択している行を取る

                DataGridViewRow row =
                    dataGridView.CurrentRow;
                // Nothing happens without a current row or an item behind it.
                if (row == null)
                {
                    GC.KeepAlive(this);

                    return;
                }

                LayersPanelDatabase.Item item = row.Tag as LayersPanelDatabase.Item;
                if (item == null)
                {
                    GC.KeepAlive(this);

                    return;
                }

                if (e.Shift == true)
                {
                    // 検索の変更

                    if (this.IsAllExternal)
                    {
                        // 外部参照（すべて）

                        UInt32Collection externalIDs = GetTargetExternalIDs(row.Index);
                        UInt32Collection externalGroupIDs =
                            GetTargetExternalGroupIDs(row.Index);

                        bool newSearch = (item.Search == 2) ? false : true;
                        layersPanelDatabase.ChangeSearchOfAllExternal(
                            this.IsCurrentLayout,
                            externalIDs,
                            externalGroupIDs,
                            newSearch);
                    }
                    else if (this.IsExternal)
                    {
                        // 外部参照（個別）

                        UInt32Collection layerIDs = GetTargetLayerIDs(row.Index);

                        bool newSearch = item.Search == 2 ? false : true;
                        layersPanelDatabase.ChangeSearch(
                            this.IsCurrentLayout,
                            this.ExternalID,
                            layerIDs,
                            newSearch);
                    }
                    else
                    {
                        // 区分（外部参照以外）

                        UInt32Collection layerIDs =
                            GetTargetLayerIDs(row.Index);

                        bool newSearch = (item.Search == 2) ? false : true;
                        layersPanelDatabase.ChangeSearch(
                            this.IsCurrentLayout,
                            0,
                            layerIDs,
                            newSearch);
                    }
                }
                else
                {
                    // 表示の変更

                    if (this.IsAllExternal)
                    {
                        // 外部参照（すべて）

                        UInt32Collection externalIDs = GetTargetExternalIDs(row.Index);
                        UInt32Collection externalGroupIDs =
                            GetTargetExternalGroupIDs(row.Index);

                        bool newDisplay = (item.Display == 2) ? false : true;
                        layersPanelDatabase.ChangeDisplayOfAllExternal(this.IsCurrentLayout,
                                                                       externalIDs,
                                                                       externalGroupIDs,
                                                                       newDisplay);
                    }
                    else if (this.IsExternal)
                    {
                        // 外部参照（個別）

                        UInt32Collection layerIDs = GetTargetLayerIDs(row.Index);

                        bool newDisplay = (item.Display == 2) ? false : true;
                        layersPanelDatabase.ChangeDisplay(this.IsCurrentLayout,
                                                          this.ExternalID,
                                                          layerIDs,
                                                          newDisplay);
                    }
                    else
                    {
                        // 区分（外部参照以外）

                        UInt32Collection layerIDs =
                            GetTargetLayerIDs(row.Index);

                        bool newDisplay = (item.Display == 2) ? false : true;
                        layersPanelDatabase.ChangeDisplay(
                            this.IsCurrentLayout,
                            0,
                            layerIDs,
                            newDisplay);
                    }
                }

                GC.KeepAlive(this);
            }
            else if (!e.Alt && e.Control && !e.Shift && e.KeyCode == Keys.A)
            {
                // Ctrl+A while filtering selects only visible layer rows; without a filter the key
                // is left to the grid's own select-all.
                if (textFilter != null)
                {
                    // テキストフィルタ中は表示されているレイヤ行だけを選択する

                    dataGridView.ClearSelection();

                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        if (!row.Visible)
                        {
                            continue;
                        }
                        var item = row.Tag as LayersPanelDatabase.Item;
                        if (item == null)
                        {
                            continue;
                        }
                        if (item.IsLayer)
                        {
                            row.Selected = true;
                        }
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// + ボタンを押された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void PlusButton_Click(object sender, System.EventArgs e)
        {
            #region すべてのグループを展開する

            // Every folder row, hidden nested ones included, is expanded and saved, and visibility
            // is then recomputed once.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.FolderItem folder = row.Tag as LayersPanelDatabase.FolderItem;

                if (folder != null)
                {
                    folder.Expand = true;

                    SaveExpand(folder.Name, true);
                }
            }

            #endregion

            UpdateHideRow();
        }

        /// <summary>
        /// - ボタンを押された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void MinusButton_Click(object sender, System.EventArgs e)
        {
            #region すべてのグループを縮小する

            // Every folder row is collapsed and saved, then visibility is recomputed once.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                LayersPanelDatabase.FolderItem folder = row.Tag as LayersPanelDatabase.FolderItem;

                if (folder != null)
                {
                    folder.Expand = false;

                    SaveExpand(folder.Name, false);
                }
            }

            #endregion

            UpdateHideRow();
        }

        /// <summary>
        /// すべて表示ボタンがクリックされた時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void DisplayButton_ButtonClick(object sender, EventArgs e)
        {
            // The combined state decides the direction: 2 switches everything off, 0, 1 or 3
            // switch everything on, and 4 (no row has a state) does nothing.
            int state = GetStateOfAllDisplay();

            if (state == 4)
            {
                // 何もしない

                GC.KeepAlive(this);

                return;
            }

            if (this.IsAllExternal)
            {
                // 外部参照（すべて）

                UInt32Collection layerIDs = GetAllExternalIDs();
                // In all-external mode every external reference is sent, but only the groups that
                // pass the emptiness test.
                UInt32Collection layerGroupIDs =
                    GetAllExternalGroupIDs(true);
                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeDisplayOfAllExternal(this.IsCurrentLayout,
                                                               layerIDs,
                                                               layerGroupIDs,
                                                               newValue);
            }
            else if (this.IsExternal)
            {
                // 外部参照（個別）

                UInt32Collection layerIDs = GetAllLayerIDs();

                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeDisplay(
                    this.IsCurrentLayout,
                    this.ExternalID,
                    layerIDs,
                    newValue);
            }
            else
            {
                // 区分（外部参照以外）

                UInt32Collection layerIDs = GetAllLayerIDs();

                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeDisplay(
                    this.IsCurrentLayout,
                    0,
                    layerIDs,
                    newValue);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// すべて検索ボタンがクリックされた時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void SearchButton_ButtonClick(object sender, EventArgs e)
        {
            // Same rules as the all-display button, applied to the search state.
            int state = GetStateOfAllSearch();

            if (state == 4)
            {
                // 何もしない

                GC.KeepAlive(this);

                return;
            }

            if (this.IsAllExternal)
            {
                // 外部参照（全部）
                UInt32Collection layerIDs = GetAllExternalIDs();
                UInt32Collection layerGroupIDs =
                    GetAllExternalGroupIDs(true);
                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeSearchOfAllExternal(this.IsCurrentLayout,
                                                               layerIDs,
                                                               layerGroupIDs,
                                                               newValue);
            }
            else if (this.IsExternal)
            {
                // 外部参照（個別）

                UInt32Collection layerIDs = GetAllLayerIDs();

                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeSearch(
                    this.IsCurrentLayout,
                    this.ExternalID,
                    layerIDs,
                    newValue);
            }
            else
            {
                // 区分（外部参照以外）

                UInt32Collection layerIDs = GetAllLayerIDs();

                bool newValue = (state == 2) ? false : true;
                layersPanelDatabase.ChangeSearch(
                    this.IsCurrentLayout,
                    0,
                    layerIDs,
                    newValue);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象の選択が変更された時に発生するイベントです。
        /// </summary>
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void TargetValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // No selection is ignored.
            if (targetValueBox.SelectedIndex < 0)
            {
                GC.KeepAlive(this);

                return;
            }

            // スイッチの切り替わりはデータベースに即反映
            layersPanelDatabase.BackupTarget = targetValueBox.SelectedIndex;

            if (IsCurrentLayout)
            {
                // The mask color used by the display and search cells follows the target.
                Color layoutBackColor = Application.SystemColors.LayerMaskLayout;
                this.maskBackColor = layoutBackColor;
            }
            else
            {
                Color viewPortBackColor = Application.SystemColors.LayerMaskViewport;
                this.maskBackColor = viewPortBackColor;
            }

            // With rows present their states are reloaded for the new target; the rows themselves
            // are not rebuilt.
            if (dataGridView.Rows.Count > 0)
            {
                UpdateState();
            }
        }

        /// <summary>
        /// 第1区分の選択が変更された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void Division1ValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // No selection is ignored; otherwise the mode is saved at once.
            if (division1ValueBox.SelectedIndex < 0)
            {
                GC.KeepAlive(this);

                return;
            }

            // スイッチの切り替わりはデータベースに即反映

            layersPanelDatabase.BackupDivisionType = division1ValueBox.SelectedIndex;

            // Refills the narrowing control for the new mode, which leads to the rows being
            // reloaded.
            this.UpdateDivision2ValueBox();
        }

        /// <summary>
        /// 第2区分の選択が変更された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void Division2ValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Enabled before the index check; only the all-external choice in the combo box
            // disables the filter panel, and this selector is used in the other modes.
            panelFilter.Enabled = true;

            if (division2ValueBox.SelectedIndex < 0)
            {
                GC.KeepAlive(this);

                return;
            }

            // In group mode the group name is saved (empty for all groups); otherwise the index is
            // saved as the division number.
            if (this.IsGroup)
            {
                layersPanelDatabase.BackupGroupName = this.GroupName;
            }
            else
            {
                layersPanelDatabase.BackupDivisionNumber = this.DivisionNumber;
            }

            this.UpdateItems();
        }

        /// <summary>
        /// 外部参照が変更された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void ExternalReferenceComboBox_SelectedChanged(object sender, System.EventArgs e)
        {
            // Ignored outside external reference mode.
            if (this.IsExternal)
            {
                // 外部参照（全部）も対象
                if (externalReferenceComboBox.SelectedAllExternal)
                {
                    layersPanelDatabase.BackupExternalID = 0;

                    // The filter panel is disabled because UpdateItems does not apply the name
                    // filter to the all-external list.
                    panelFilter.Enabled = false;
                }
                else
                {
                    layersPanelDatabase.BackupExternalID = externalReferenceComboBox.SelectedExternalID;

                    panelFilter.Enabled = true;
                }

                this.UpdateItems();
            }
        }

        /// <summary>
        /// コンテキストメニューが開かれる時に呼び出されます。メニューアイテムを切り替えます。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="CancelEventArgs"/>です。
        /// </param>
        private void DataGridViewContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Whether the select item is enabled is decided by the database each time the menu
            // opens.
            selectLayersToolStripMenuItem.Enabled =
                layersPanelDatabase.IsSelectFromLayersPanelEnabled();

            // All-external rows are not layers, so every division selection item and its separator
            // are hidden.
            if (this.IsAllExternal)
            {
                // すべての外部参照

                toolStripSeparator2.Visible = false;

                generalToolStripMenuItem.Visible = false;
                architectrueToolStripMenuItem.Visible = false;
                airPipeToolStripMenuItem.Visible = false;
                airDuct1ToolStripMenuItem.Visible = false;
                airDuct2ToolStripMenuItem.Visible = false;
                sanitaryPipeToolStripMenuItem.Visible = false;
                extinction1ToolStripMenuItem.Visible = false;
                extinction2ToolStripMenuItem.Visible = false;
                gas1ToolStripMenuItem.Visible = false;
                gas2ToolStripMenuItem.Visible = false;
                electricToolStripMenuItem.Visible = false;
            }
            else if (this.IsGroup == false &&
                     this.IsExternal == false)
            {
                // 区分（外部参照以外）

                #region メニューアイテム表示切り替え

                toolStripSeparator2.Visible = true;

                // In division mode an item shows only for the divisions it fits; e.g. division 2
                // shows air piping, the first air duct, sanitary piping, the first extinction
                // item, the first gas item and electric, while division 5 shows only the second
                // air duct item.
                generalToolStripMenuItem.Visible = (this.DivisionNumber == 0) ? true : false;
                architectrueToolStripMenuItem.Visible = (this.DivisionNumber == 1) ? true : false;
                airPipeToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                    this.DivisionNumber == 3 ||
                                                    this.DivisionNumber == 4) ? true : false;
                airDuct1ToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                     this.DivisionNumber == 3) ? true : false;
                airDuct2ToolStripMenuItem.Visible = (this.DivisionNumber == 5) ? true : false;
                sanitaryPipeToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                         this.DivisionNumber == 6 ||
                                                         this.DivisionNumber == 7) ? true : false;
                extinction1ToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                        this.DivisionNumber == 6) ? true : false;
                extinction2ToolStripMenuItem.Visible = (this.DivisionNumber == 8) ? true : false;
                gas1ToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                 this.DivisionNumber == 6) ? true : false;
                gas2ToolStripMenuItem.Visible = (this.DivisionNumber == 9) ? true : false;
                electricToolStripMenuItem.Visible = (this.DivisionNumber == 2 ||
                                                     this.DivisionNumber == 10) ? true : false;

                #endregion
            }
            else
            {
                // グループ, 外部参照（単独）

                #region メニューアイテム表示切り替え

                toolStripSeparator2.Visible = true;

                // Group and single external modes show every selection item once, using the first
                // item of each shared-handler pair.
                generalToolStripMenuItem.Visible = true;
                architectrueToolStripMenuItem.Visible = true;
                airPipeToolStripMenuItem.Visible = true;
                airDuct1ToolStripMenuItem.Visible = true;
                airDuct2ToolStripMenuItem.Visible = false;
                sanitaryPipeToolStripMenuItem.Visible = true;
                extinction1ToolStripMenuItem.Visible = true;
                extinction2ToolStripMenuItem.Visible = false;
                gas1ToolStripMenuItem.Visible = true;
                gas2ToolStripMenuItem.Visible = false;
                electricToolStripMenuItem.Visible = true;

                #endregion
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤ一覧からの選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void SelectLayersToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The selection itself is carried out by the database.
            layersPanelDatabase.SelectFromLayersPanel();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 表示・非表示を反転するツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void ReverseDisplayToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ReverseDisplay();
        }

        /// <summary>
        /// 汎用を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void GeneralToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Selects division 0; holding Ctrl or Shift keeps the current selection and adds to
            // it.
            SelectDivision(0,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 建築を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void ArchitectrueToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Selects division 1 with the same Ctrl or Shift rule.
            SelectDivision(1,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 空調配管を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void AirPipeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Selects division 4.
            SelectDivision(4,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 空調ダクトを選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void AirDuctToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Both air duct items select division 5.
            SelectDivision(5,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 給排水を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void SanitaryPipeToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Selects division 7.
            SelectDivision(7,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 消火を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void ExtinctionToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Both extinction items select division 8.
            SelectDivision(8,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ガスを選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void GasToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Both gas items select division 9.
            SelectDivision(9,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 電気を選択ツールが選択された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void ElectricToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Selects division 10.
            SelectDivision(10,
                           Application.ModifierKeys.Ctrl || Application.ModifierKeys.Shift);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 実体がないレイヤの非表示フラグが変更された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// 発生したイベントに関するデータが格納された<see cref="EventArgs"/>です。
        /// </param>
        private void HideNoEntityCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Changes made by code are ignored; a user change is saved and the list rebuilt, since
            // the database decides which items are hidden.
            if (!this.skipHideNoEntityChangeEvent)
            {
                this.layersPanelDatabase.HideNoEntity = this.hideNoEntityCheckBox.Checked;

                UpdateItems();
            }
        }

        /// <summary>
        /// 表示内容のフィルタのボタンがクリックされた時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void FlatButtonFilter_ButtonClick(object sender, EventArgs e)
        {
            // A filter is built from the box's text and stored before testing whether it is empty.
            string text = textBoxFilter.Text;

            TextFilter newFilter = new TextFilter(text);
            textFilter = newFilter;
            // An empty filter cancels filtering, which also clears the box and resets textFilter
            // to null; otherwise it is stored in the database, the clear button is enabled and the
            // text is added to the history.
            if (newFilter.Empty)
            {
                CancelFilter();
            }
            else
            {
                layersPanelDatabase.TextFilter = textFilter;

                flatButtonClearFilter.Enabled = true;

                textFilterHistory.Add(text);
            }
            // Row visibility is recomputed in both cases.
            UpdateRowsByFilter();
        }

        /// <summary>
        /// 表示内容のフィルタ解除のボタンがクリックされた時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void FlatButtonClearFilter_ButtonClick(object sender, EventArgs e)
        {
            // Removes the filter, then shows every layer row allowed by its Hide flag again.
            CancelFilter();

            UpdateRowsByFilter();
        }

        /// <summary>
        /// 文字列フィルタのドロップダウンが開かれる時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void TextBoxFilter_DropDown(object sender, EventArgs e)
        {
            // The list is reloaded each time it opens, so texts added since the last opening are
            // offered.
            textBoxFilter.Items.Clear();

            TextFilterHistory history = textFilterHistory;
            textBoxFilter.Items.AddRange(history.GetItems());

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列フィルタがドロップダウン項目から入力された時に発生するイベントです。
        /// </summary>
        ///
        /// <param name="sender">
        /// イベントの発生源オブジェクトです。
        /// </param>
        ///
        /// <param name="e">
        /// このイベントのデータを含む<see cref="EventArgs"/>。
        /// </param>
        private void TextBoxFilter_DropDownSelected(object sender, EventArgs e)
        {
            object select = textBoxFilter.SelectedItem;
            if (select != null)
            {
                // Choosing an entry applies it at once, as if the filter button were pressed.
                textBoxFilter.Text = select.ToString();

                FlatButtonFilter_ButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 使用中のリソースを解放します。
        /// </summary>
        ///
        /// <param name="disposing">
        /// マネージ リソースも解放する場合は<see langword="true"/>です。
        /// </param>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // デザイナで作成された部品を所有している場合は
            // それらを解放します。

            if (disposing)
            {
                // The components container holds what InitializeComponent created in it, including
                // the context menu; finally makes sure the base dispose runs even if disposing the
                // container throws.
                try
                {
                    IContainer tempComponents = components;
                    if (tempComponents != null)
                    {
                        tempComponents.Dispose();
                    }

                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Without managed disposal only the base class is released.
                base.Dispose(false);
            }
        }
    }
}
