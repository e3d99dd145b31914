/*
 * Shows a resizable two-tab dialog where the user picks route layers for each main-line branch row
 * and each board wire row before automatic routing. The caller hands in row lists through
 * SetMainLineRows and SetWireRows, which rebuild the grids, and afterwards reads each row's chosen
 * layer keys back through GetMainLineRouteLayers or GetWireRouteLayers. Candidate layers are
 * gathered once at construction from the current database and each external reference, keyed by
 * external ID with 0 for the current drawing. The layer cell's Tag holds the row's EntityKeys and
 * also serves as its enabled flag: a null Tag means the row cannot take layers. Layers are set
 * through a drop-down, Delete, Ctrl+C/Ctrl+V and drag auto-fill, and the main-line tab also paints
 * a small system diagram in each row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using ValleLia.Tools;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Electric {
    /// <summary>
    /// 電線管理配線自動のダイアログ
    /// </summary>
    public class ElectricWireManagementAutoRoutingDialog : Form {
        /// <summary>
        /// Tab 0 holds the main-line grid and tab 1 the wire grid; MainLineMode reads its
        /// SelectedIndex, and every handler shared by both grids uses that to pick which grid and
        /// which row list it works on.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage mainLineTabPage;
        private ValleLia.Forms.Controls.DataGridView mainLineDataGridView;
        private System.Windows.Forms.TabPage wireTabPage;
        private ValleLia.Forms.Controls.DataGridView wireDataGridView;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Stays null unless something assigns it; Dispose only disposes it when it is non-null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// MainLineMode and WireMode compare SelectedIndex against the literals 0 and 1, which
        /// match these values.
        /// </summary>
        private const int MainLineTabIndex = 0;
        private const int WireTabIndex = 1;

        /// <summary>
        /// These indexes must match the order in which InitializeMainLineDataGridView adds the
        /// columns and the slots filled in the seven-element row array built by
        /// UpdateMainLineDataGridView.
        /// </summary>
        private const int MainLineParentBoardColumnIndex = 0;
        private const int MainLineMainLineColumnIndex = 1;
        private const int MainLineDiagramColumnIndex = 2;
        private const int MainLineNumberColumnIndex = 3;
        private const int MainLineStartColumnIndex = 4;
        private const int MainLineEndColumnIndex = 5;
        private const int MainLineLayerColumnIndex = 6;
        private const int MainLineDummyColumnIndex = 7;

        /// <summary>
        /// These indexes must match the order in which InitializeWireDataGridView adds the columns
        /// and the slots filled in the five-element row array built by UpdateWireDataGridView.
        /// </summary>
        private const int WireElBoardColumnIndex = 0;
        private const int WireFloorColumnIndex = 1;
        private const int WireStartColumnIndex = 2;
        private const int WireEndColumnIndex = 3;
        private const int WireLayerColumnIndex = 4;
        private const int WireDummyColumnIndex = 5;

        /// <summary>
        /// Supplies the Database used to collect route layers, to check whether start and end
        /// entities exist, and to look up their names.
        /// </summary>
        private Command command;
        /// <summary>
        /// Built once in the constructor, with key 0 for the current drawing and each external
        /// reference's ID for its layers; it is not rebuilt when rows are set later.
        /// </summary>
        private Dictionary<uint, List<Layer>> layerDictionary;
        /// <summary>
        /// Stored by reference, not copied; the diagram painter and GetSystemDiagramAltColor index
        /// it by grid row number, so it must stay in step with the grid rows that
        /// UpdateMainLineDataGridView adds one per item in list order.
        /// </summary>
        private List<MainLineRow> mainLineRows;
        private List<WireRow> wireRows;
        /// <summary>
        /// The copy area recorded by Ctrl+C, as a start row, a row count, a start column and a
        /// column count; ClearCopy sets all four to -1. Only the coordinates are kept, so PasteCell
        /// reads the source values as they are at paste time.
        /// </summary>
        private int copyAreaRowIndex;
        private int copyAreaRowCount;
        private int copyAreaColumnIndex;
        private int copyAreaColumnCount;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="command"> コマンド </param>
        public ElectricWireManagementAutoRoutingDialog(Command command) {
            // If any step below throws, the finally block disposes the half-built form before the
            // exception leaves the constructor.
            bool constructed = false;
            try {
                this.InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // The designer sets FormBorderStyle to None; this switches it to Sizable and fixes
                // the designer size as the minimum, so the user can only enlarge the dialog.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                var currentSize = this.Size;
                this.MinimumSize = currentSize;

                // The grids only need their columns here. The command must be stored before
                // GetRouteLayerDictionary runs, because that method reads this.command.Database.
                this.InitializeMainLineDataGridView();
                this.InitializeWireDataGridView();

                this.command = command;
                this.layerDictionary = this.GetRouteLayerDictionary();
                this.mainLineRows = new List<MainLineRow>();
                this.wireRows = new List<WireRow>();
                constructed = true;
            } finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// ディスポーサ
        /// </summary>
        /// <param name="disposing">管理オブジェクトを解放するかどうかを指定</param>
        protected override void Dispose(bool disposing) {
            // Managed components are disposed first, and the finally block makes sure the base
            // form is disposed even if that throws.
            if (disposing) {
                try {
                    if (this.components != null) {
                        this.components.Dispose();
                    }
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
            // 状態を破壊しかねないアクセスを抑止
            GC.KeepAlive(this);
        }

        #region Windows フォームデザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireManagementAutoRoutingDialog));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.mainLineTabPage = new System.Windows.Forms.TabPage();
            this.mainLineDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.wireTabPage = new System.Windows.Forms.TabPage();
            this.wireDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.mainLineTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.mainLineDataGridView)).BeginInit();
            this.wireTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.wireDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.mainLineTabPage);
            this.tabControl.Controls.Add(this.wireTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
            // 
            // mainLineTabPage
            // 
            this.mainLineTabPage.Controls.Add(this.mainLineDataGridView);
            resources.ApplyResources(this.mainLineTabPage, "mainLineTabPage");
            this.mainLineTabPage.Name = "mainLineTabPage";
            this.mainLineTabPage.UseVisualStyleBackColor = true;
            // 
            // mainLineDataGridView
            // 
            this.mainLineDataGridView.AllowUserToAddRows = false;
            this.mainLineDataGridView.AllowUserToDeleteRows = false;
            this.mainLineDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.mainLineDataGridView, "mainLineDataGridView");
            this.mainLineDataGridView.DisplayDisabled = false;
            this.mainLineDataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.ColumnOnly;
            this.mainLineDataGridView.Name = "mainLineDataGridView";
            this.mainLineDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.mainLineDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.MainLineDataGridView_CellFormatting);
            this.mainLineDataGridView.DragAutoFill += new DataGridViewDragAutoFillEventHandler(this.DragAutoFillMainLine);
            // 
            // wireTabPage
            // 
            this.wireTabPage.Controls.Add(this.wireDataGridView);
            resources.ApplyResources(this.wireTabPage, "wireTabPage");
            this.wireTabPage.Name = "wireTabPage";
            this.wireTabPage.UseVisualStyleBackColor = true;
            // 
            // wireDataGridView
            // 
            this.wireDataGridView.AllowUserToAddRows = false;
            this.wireDataGridView.AllowUserToDeleteRows = false;
            this.wireDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.wireDataGridView, "wireDataGridView");
            this.wireDataGridView.DisplayDisabled = false;
            this.wireDataGridView.EnabledDragAutoFillMode = DataGridViewDragAutoFillMode.ColumnOnly;
            this.wireDataGridView.Name = "wireDataGridView";
            this.wireDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.wireDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.WireDataGridView_CellFormatting);
            this.wireDataGridView.DragAutoFill += new DataGridViewDragAutoFillEventHandler(this.DragAutoFillWire);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ElectricWireManagementAutoRoutingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElectricWireManagementAutoRoutingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControl.ResumeLayout(false);
            this.mainLineTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.mainLineDataGridView)).EndInit();
            this.wireTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.wireDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// 選択されているタブのインデックス
        /// </summary>
        public int SelectedTabIndex {
            // Setting a different index switches tabs, and the tab change runs
            // TabControl_SelectedIndexChanged, which clears the recorded copy area.
            get {
                var value = this.tabControl.SelectedIndex;
                GC.KeepAlive(this);
                return value;
            }
            set {
                this.tabControl.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 主配線モードか
        /// </summary>
        public bool MainLineMode {
            // True only for tab 0; the handlers treat every other index as wire mode by taking the
            // else branch.
            get {
                bool value = (this.tabControl.SelectedIndex == 0);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 分電盤配線モードかどうか
        /// </summary>
        public bool WireMode {
            // True only for tab 1.
            get {
                bool value = (this.tabControl.SelectedIndex == 1);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// 主配線の行を設定する
        /// </summary>
        /// <param name="mainLineRows"> 主配線の行のリスト </param>
        public void SetMainLineRows(List<MainLineRow> mainLineRows) {
            // The list is stored as given and the grid is rebuilt, which clears the rows and their
            // Tags, so any layers chosen earlier in this grid are lost.
            this.mainLineRows = mainLineRows;
            this.UpdateMainLineDataGridView();
        }

        /// <summary>
        /// 分電盤配線の行を設定する
        /// </summary>
        /// <param name="wireRows"> 分電盤配線の行のリスト </param> 
        public void SetWireRows(List<WireRow> wireRows) {
            // Same as SetMainLineRows: the list is stored as given and the wire grid is rebuilt,
            // which resets every layer choice in it.
            this.wireRows = wireRows;
            this.UpdateWireDataGridView();
        }

        /// <summary>
        /// 主配線ルートのレイヤータグを取得する
        /// </summary>
        /// <param name="index"> 行インデックス </param>
        /// <returns> ルートのレイヤータグ </returns>
        public EntityKeys GetMainLineRouteLayers(int index) {
            // Returns null for an index outside the grid and also for a row whose layer cell was
            // never enabled. An enabled row with nothing picked gives an empty EntityKeys. The
            // object returned is the cell's Tag itself.
            if (0 <= index && index < this.mainLineDataGridView.RowCount) {
                return this.GetMainLineLayers(index);
            } else {
                GC.KeepAlive(this); 
                return null;
            }
        }

        /// <summary>
        /// 分電盤配線ルートのレイヤータグを取得する
        /// </summary>
        /// <param name="index"> 行インデックス </param>
        /// <returns> ルートのレイヤータグ </returns>
        public EntityKeys GetWireRouteLayers(int index) {
            // Same contract as GetMainLineRouteLayers: null for an out-of-range or disabled row,
            // otherwise the cell's EntityKeys, which may be empty.
            if (0 <= index && index < this.wireDataGridView.RowCount) {
                return this.GetWireLayers(index);
            } else {
                GC.KeepAlive(this);
                return null;
            }
        }
        
        /// <summary>
        /// ルートレイヤー辞書を取得する
        /// </summary>
        /// <returns> 外部参照ID、ルートレイヤーのリストの一対多の辞書</returns>
        private Dictionary<uint, List<Layer>> GetRouteLayerDictionary() {
            // Dictionary.Add throws if an external reference has ID 0, which is reserved here for
            // the current database, or if two external references share an ID.
            var dictionary = new Dictionary<uint, List<Layer>>();
            // カレントデータベースの分を追加する。
            dictionary.Add(0, this.GetRouteLayers(this.command.Database));
            // 外部参照の分を追加する。
            foreach (ExternalReferenceDatabases.Item item in command.Database.ExternalReferenceDatabases) {
                // The external reference's setting ID becomes the key, and GetLayerName(EntityKey)
                // later matches it against EntityKey.ExternalID.
                var externalID = item.SettingItem.ID;
                dictionary.Add(externalID, this.GetRouteLayers(item.Database));
            }
            // 状態を破壊しかねないアクセスを抑止
            GC.KeepAlive(this);
            return dictionary;
        }
        
        /// <summary>
        /// Returns the facility layers of one database whose purpose entity answers IsElRack,
        /// sorted by name; these are the choices offered in the drop-down for that database.
        /// </summary>
        private List<Layer> GetRouteLayers(Database database) {
            var layers = new List<Layer>();
            UInt32Counter instancingGroupIdCounter;
            // For an external database, entities are counted per layer so that layers with nothing
            // on them are skipped. For the current database the counter stays null, and every
            // qualifying layer is kept whether or not it holds entities.
            if (database.IsExternal) {
                instancingGroupIdCounter = Command.GetEntityCountEveryLayer(database);
            } else {
                instancingGroupIdCounter = null;
            }
            foreach (var layer in database.Layers.LayerCollection) {
                if (layer.Category == ValleLia.Drawing.Layer.LayerCategory.FacilityLayer) {
                    // 配管のレイヤーだけを対象とする
                    if (instancingGroupIdCounter == null || instancingGroupIdCounter.GetCount(layer.ID) != 0) {
                        // データベースにそのレイヤー配置されているかを調べる。
                        var purpose = database.FindEntity(layer.PurposeID) as Entities.Facility.Purpose;
                        if (purpose != null && purpose.IsElRack()) {
                            layers.Add(layer);
                        }
                    }
                }
            }
            // string.Compare without options is culture-sensitive; the resulting order is the
            // order in which each database's layers appear in the drop-down.
            layers.Sort((a, b) => string.Compare(a.Name, b.Name));
            GC.KeepAlive(this);
            return layers;
        }
        
        /// <summary>
        /// 外部参照ファイル名を取得する。
        /// </summary>
        /// <param name="externalID"> 外部参照ID </param>
        private string GetExternalName(uint externalID) {
            // ID 0 is the key GetRouteLayerDictionary uses for the current database, so no lookup
            // is made for it.
            if (externalID == 0) {
                return "Current drawing";
            }
            var externalReferenceDatabase = this.command.Database.ExternalReferenceDatabases.Find(externalID);
            if (externalReferenceDatabase != null) {
                GC.KeepAlive(this);
                return externalReferenceDatabase.SettingItem.Name;
            } else {
                // Fallback when the ID is not found among the external references: the text is
                // built from the ID instead of a name.
                var name = $"{externalID}" + "]";
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// Adds the main-line columns in the order fixed by the MainLine*ColumnIndex constants.
        /// Every column is read-only, and all columns except the layer column are put in
        /// DragAutoFillDisableColumns, so drag auto-fill can only act on the layer column, which is
        /// also the only column AutoFillMainLine handles.
        /// </summary>
        private void InitializeMainLineDataGridView() {
            // The header style is fetched, changed and assigned back so that every header is
            // centred.
            var columnHeadersDefaultCellStyle = this.mainLineDataGridView.ColumnHeadersDefaultCellStyle;
            columnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.mainLineDataGridView.ColumnHeadersDefaultCellStyle = columnHeadersDefaultCellStyle;
            // 親になる盤の名称列
            var parentBoardColumn = new DataGridViewTextBoxColumn();
            parentBoardColumn.Name = "ParentBoard";
            parentBoardColumn.HeaderText = "Switchboard";
            parentBoardColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
            parentBoardColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            parentBoardColumn.ReadOnly = true;
            this.mainLineDataGridView.Columns.Add(parentBoardColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(parentBoardColumn);
            // 子になる幹線の名称列
            var mainLineColumn = new DataGridViewTextBoxColumn();
            mainLineColumn.Name = "MainLine";
            mainLineColumn.HeaderText = "Main line number";
            mainLineColumn.DefaultCellStyle.ForeColor = Color.DarkGreen;
            mainLineColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            mainLineColumn.ReadOnly = true;
            this.mainLineDataGridView.Columns.Add(mainLineColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(mainLineColumn);
            // 系統図の列
            var diagramColumn = new DataGridViewCustomTextColumn();
            diagramColumn.Name = "Diagram";
            diagramColumn.HeaderText = "System";
            diagramColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            diagramColumn.ReadOnly = true;
            // The diagram column holds no text; SystemDiagramCellContentPainting draws its content
            // from mainLineRows.
            diagramColumn.CellContentPainting += this.SystemDiagramCellContentPainting;
            this.mainLineDataGridView.Columns.Add(diagramColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(diagramColumn);
            // 番号の列
            var numberColumn = new DataGridViewTextBoxColumn();
            numberColumn.Name = "Number";
            numberColumn.HeaderText = "No";
            numberColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            numberColumn.ReadOnly = true;
            this.mainLineDataGridView.Columns.Add(numberColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(numberColumn);
            // 始点の列
            var startColumn = new DataGridViewCustomTextColumn();
            startColumn.Name = "Start";
            startColumn.HeaderText = "Start";
            startColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            startColumn.ReadOnly = true;
            this.mainLineDataGridView.Columns.Add(startColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(startColumn);
            // 終点の列
            var endColumn = new DataGridViewCustomTextColumn();
            endColumn.Name = "End";
            endColumn.HeaderText = "End";
            endColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            endColumn.ReadOnly = true;
            this.mainLineDataGridView.Columns.Add(endColumn);
            this.mainLineDataGridView.DragAutoFillDisableColumns.Add(endColumn);
            // ルートレイヤーの列
            var layerColumn = new DataGridViewCustomTextColumn();
            layerColumn.Name = "Layer";
            layerColumn.HeaderText = "Route (Layer)";
            layerColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            layerColumn.ReadOnly = true;
            // The layer column is read-only text. Its value changes only through the drop-down
            // button (DropDownLayer), Delete, paste and auto-fill. CellIndividualAttribute locks
            // rows whose Tag is null.
            layerColumn.ShowDropDownButton = true;
            layerColumn.DropDownButtonClicked += DropDownLayer;
            layerColumn.CellIndividualAttribute += CellIndividualAttribute;
            this.mainLineDataGridView.Columns.Add(layerColumn);

            // Widths are set by index 0 to 6, so this must run after all seven columns are added.
            InitializeMainLineDataGridViewColumnWidths();
        }

        private void InitializeMainLineDataGridViewColumnWidths() {
            // Each width is read from Parameters under its own key, with defaults of 60, 60, 80,
            // 30, 100 and 100 for columns 0 to 5. The layer column fills the remaining width but
            // never drops below 200.
            var PARENT_BOARD_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.ParentBoard";
            this.mainLineDataGridView.Columns[0].Width = Parameters.GetDots(PARENT_BOARD_COLUMN_WIDTH_KEY, 60, true);
            var MAIN_LINE_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.MainLine";
            this.mainLineDataGridView.Columns[1].Width = Parameters.GetDots(MAIN_LINE_COLUMN_WIDTH_KEY, 60, true);
            var SYSTEM_DIAGRAM_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.Diagram";
            this.mainLineDataGridView.Columns[2].Width = Parameters.GetDots(SYSTEM_DIAGRAM_COLUMN_WIDTH_KEY, 80, true);
            var NUMBER_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.Number";
            this.mainLineDataGridView.Columns[3].Width = Parameters.GetDots(NUMBER_COLUMN_WIDTH_KEY, 30, true);
            var START_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.Start";
            this.mainLineDataGridView.Columns[4].Width = Parameters.GetDots(START_COLUMN_WIDTH_KEY, 100, true);
            var END_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.MainLine.End";
            this.mainLineDataGridView.Columns[5].Width = Parameters.GetDots(END_COLUMN_WIDTH_KEY, 100, true);
            this.mainLineDataGridView.Columns[6].MinimumWidth = 200;
            this.mainLineDataGridView.Columns[6].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the wire grid the same way as the main-line grid, with five columns in the order
        /// of the Wire*ColumnIndex constants; only the layer column (index 4) is left out of
        /// DragAutoFillDisableColumns and has a drop-down button.
        /// </summary>
        private void InitializeWireDataGridView() {
            var columnHeadersDefaultCellStyle = this.wireDataGridView.ColumnHeadersDefaultCellStyle;
            columnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.wireDataGridView.ColumnHeadersDefaultCellStyle = columnHeadersDefaultCellStyle;
            // 分電盤名の列
            var elBoardColumn = new DataGridViewCustomTextColumn();
            elBoardColumn.Name = "ElBoard";
            elBoardColumn.HeaderText = "Board name";
            elBoardColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            elBoardColumn.ReadOnly = true;
            this.wireDataGridView.Columns.Add(elBoardColumn);
            this.wireDataGridView.DragAutoFillDisableColumns.Add(elBoardColumn);
            // 階の列
            var floorColumn = new DataGridViewCustomTextColumn();
            floorColumn.Name = "Floor";
            floorColumn.HeaderText = "Floor";
            floorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            floorColumn.ReadOnly = true;
            this.wireDataGridView.Columns.Add(floorColumn);
            this.wireDataGridView.DragAutoFillDisableColumns.Add(floorColumn);
            // 始点の列
            var startColumn = new DataGridViewCustomTextColumn();
            startColumn.Name = "Start";
            startColumn.HeaderText = "Start";
            startColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            startColumn.ReadOnly = true;
            this.wireDataGridView.Columns.Add(startColumn);
            this.wireDataGridView.DragAutoFillDisableColumns.Add(startColumn);
            // 終点の列
            var endColumn = new DataGridViewCustomTextColumn();
            endColumn.Name = "End";
            endColumn.HeaderText = "End";
            endColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            endColumn.ReadOnly = true;
            this.wireDataGridView.Columns.Add(endColumn);
            this.wireDataGridView.DragAutoFillDisableColumns.Add(endColumn);
            // ルートレイヤーの列
            var layerColumn = new DataGridViewCustomTextColumn();
            layerColumn.Name = "Layer";
            layerColumn.HeaderText = "Route (Layer)";
            layerColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            layerColumn.ReadOnly = true;
            layerColumn.ShowDropDownButton = true;
            layerColumn.DropDownButtonClicked += DropDownLayer;
            layerColumn.CellIndividualAttribute += CellIndividualAttribute;
            this.wireDataGridView.Columns.Add(layerColumn);

            // Widths are set by index 0 to 4, so this must run after the columns are added.
            InitializeWireDataGridViewColumnWidths();
        }

        private void InitializeWireDataGridViewColumnWidths() {
            // Defaults are 60 for the board column and 100 for floor, start and end; the layer
            // column fills the rest with a minimum of 200.
            var ELBOARD_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.Wire.ElBoard";
            this.wireDataGridView.Columns[0].Width = Parameters.GetDots(ELBOARD_COLUMN_WIDTH_KEY, 60, true);
            var floor_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.Wire.Floor";
            this.wireDataGridView.Columns[1].Width = Parameters.GetDots(floor_COLUMN_WIDTH_KEY, 100, true);
            var START_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.Wire.Start";
            this.wireDataGridView.Columns[2].Width = Parameters.GetDots(START_COLUMN_WIDTH_KEY, 100, true);
            var END_COLUMN_WIDTH_KEY = "Cmd.Electric.ElectricWireManagementAutoRoutingDialog.Width.Wire.End";
            this.wireDataGridView.Columns[3].Width = Parameters.GetDots(END_COLUMN_WIDTH_KEY, 100, true);
            this.wireDataGridView.Columns[4].MinimumWidth = 200;
            this.wireDataGridView.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 主配線のデータグリッドビューを更新する
        /// </summary>
        private void UpdateMainLineDataGridView() {
            // Clearing the rows discards every layer cell Tag, so each rebuild starts all rows
            // with no layers chosen.
            this.mainLineDataGridView.Rows.Clear();
            foreach (var row in this.mainLineRows) {
                object[] rowValues = new object[7];
                string parentBoardName;
                // Board and main-line names are shown only on the row with SequenceNumber 1. For a
                // group numbered 1, 2, 3 the names appear on the first row and the other two rows
                // are blank, so each group reads as one block.
                if (row.SequenceNumber == 1) {
                    parentBoardName = row.BoardManagementInfoBoardItem.Name;
                } else {
                    parentBoardName = "";
                }
                rowValues[MainLineParentBoardColumnIndex] = parentBoardName;
                string mainLineName;
                if (row.SequenceNumber == 1) {
                    mainLineName = row.BoardManagementInfoMainLineItem.Name;
                } else {
                    mainLineName = "";
                }
                rowValues[MainLineMainLineColumnIndex] = mainLineName;
                // Left empty because the diagram is painted rather than shown as text.
                rowValues[MainLineDiagramColumnIndex] = "";
                rowValues[MainLineNumberColumnIndex] = row.SequenceNumber;
                string startText;
                // A non-zero StartEntityID shows the name of the start entity; zero means the
                // start is a free point, shown as its coordinates. The end column below follows
                // the same rule.
                if (row.MainLineManagementInfoBranchItem.StartEntityID != 0) {
                    startText = this.GetEdgeEntityName(row.MainLineManagementInfoBranchItem.StartEntityKey);
                } else {
                    startText = this.GetPointText(row.MainLineManagementInfoBranchItem.StartPoint);
                }
                rowValues[MainLineStartColumnIndex] = startText;
                string endText;
                if (row.MainLineManagementInfoBranchItem.EndEntityID != 0) {
                    endText = this.GetEdgeEntityName(row.MainLineManagementInfoBranchItem.EndEntityKey);
                } else {
                    endText = this.GetPointText(row.MainLineManagementInfoBranchItem.EndPoint);
                }
                rowValues[MainLineEndColumnIndex] = endText;
                // The layer text starts empty; SetMainLineLayers fills it once layers are chosen.
                rowValues[MainLineLayerColumnIndex] = "";
                int rowIndex = this.mainLineDataGridView.Rows.Add(rowValues);
                // Only enabled rows get an empty EntityKeys as their Tag. Disabled rows keep a
                // null Tag with an explanatory tooltip, and that null is what
                // EnableMainLineLayers(int), the cell formatting and CellIndividualAttribute test
                // from then on.
                if (this.EnableMainLineLayers(row)) {
                    this.mainLineDataGridView.Rows[rowIndex].Cells[MainLineLayerColumnIndex].Tag = new EntityKeys();
                } else {
                    var toolTipText = "Automatic selection is not possible because no elements are specified at the start or end.";
                    this.mainLineDataGridView.Rows[rowIndex].Cells[MainLineLayerColumnIndex].ToolTipText = toolTipText;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 分電盤配線のデータグリッドビューを更新する。
        /// </summary>
        private void UpdateWireDataGridView() {
            // Clearing the rows discards the layer Tags, so every wire row starts with no layers
            // chosen.
            this.wireDataGridView.Rows.Clear();
            foreach (var row in this.wireRows) {
                object[] rowValues = new object[5];
                // Unlike the main-line grid, there is no grouping by sequence number: every wire
                // row shows its own board name and floor.
                rowValues[WireElBoardColumnIndex] = row.WireManagementInfo.ParentBoardName;
                rowValues[WireFloorColumnIndex] = row.WireManagementInfo.BaseFloorName;
                string startText;
                if (row.WireManagementInfo.StartEntityID != 0) {
                    startText = this.GetEdgeEntityName(row.WireManagementInfo.StartEntityKey);
                } else {
                    startText = this.GetPointText(row.WireManagementInfo.StartPoint);
                }
                rowValues[WireStartColumnIndex] = startText;
                string endText;
                if (row.WireManagementInfo.EndEntityID != 0) {
                    endText = this.GetEdgeEntityName(row.WireManagementInfo.EndEntityKey);
                } else {
                    endText = this.GetPointText(row.WireManagementInfo.EndPoint);
                }
                rowValues[WireEndColumnIndex] = endText;
                rowValues[WireLayerColumnIndex] = "";
                int rowIndex = this.wireDataGridView.Rows.Add(rowValues);
                // A wire row is enabled only when both its start and end entities exist in the
                // database; see EnableWireLayers(WireRow).
                if (this.EnableWireLayers(row)) {
                    this.wireDataGridView.Rows[rowIndex].Cells[WireLayerColumnIndex].Tag = new EntityKeys();
                } else {
                    var toolTipText = "Automatic selection is not possible because no elements are specified at the start or end.";
                    this.wireDataGridView.Rows[rowIndex].Cells[WireLayerColumnIndex].ToolTipText = toolTipText;
                }
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 主配線ルートのレイヤータグを取得する
        /// </summary>
        /// <param name="rowIndex"> 行インデックス </param>
        /// <returns> ルートのレイヤータグ </returns>
        private EntityKeys GetMainLineLayers(int rowIndex) {
            // The cast yields null when the Tag is null, which is how disabled rows are reported.
            var layers = this.mainLineDataGridView.Rows[rowIndex].Cells[MainLineLayerColumnIndex].Tag as EntityKeys;
            GC.KeepAlive(this);
            return layers;
        }
        
        /// <summary>
        /// 分電盤配線ルートのレイヤータグを取得する
        /// </summary>
        /// <param name="rowIndex"> 行インデックス </param>
        /// <returns> ルートのレイヤータグ </returns>
        private EntityKeys GetWireLayers(int rowIndex) {
            var layers = this.wireDataGridView.Rows[rowIndex].Cells[WireLayerColumnIndex].Tag as EntityKeys;
            GC.KeepAlive(this);
            return layers;
        }
        
        /// <summary>
        /// 主配線ルートのレイヤーを設定する
        /// </summary>
        /// <param name="rowIndex"> 行インデックス </param>
        /// <param name="layers"> ルートのレイヤー </param>
        private void SetMainLineLayers(int rowIndex, EntityKeys layers) {
            // Writes only to enabled rows. A null layers argument clears the cell to empty text
            // and an empty EntityKeys. The Tag always gets a new copy, so rows filled from the
            // same source by paste or auto-fill do not share one EntityKeys object.
            if (this.EnableMainLineLayers(rowIndex)) {
                this.mainLineDataGridView.Rows[rowIndex].Cells[MainLineLayerColumnIndex].Value = GetLayerName(layers);
                this.mainLineDataGridView.Rows[rowIndex].Cells[MainLineLayerColumnIndex].Tag =
                    layers != null ? new EntityKeys(layers) : new EntityKeys();
                // Drops the recorded copy area if this cell lies inside it, so a later Ctrl+V
                // cannot read a source cell that has changed since it was copied.
                this.ClearCopy(MainLineLayerColumnIndex, rowIndex);
            }
        }

        /// <summary>
        /// 分電盤配線ルートのレイヤーを設定する
        /// </summary>
        /// <param name="rowIndex"> 行インデックス </param>
        /// <param name="layers"> ルートのレイヤー </param>
        private void SetWireLayers(int rowIndex, EntityKeys layers) {
            // Same as SetMainLineLayers for the wire grid: enabled rows only, a copied EntityKeys,
            // and the copy area is dropped if this cell lies inside it.
            if (this.EnableWireLayers(rowIndex)) {
                this.wireDataGridView.Rows[rowIndex].Cells[WireLayerColumnIndex].Value = GetLayerName(layers);
                this.wireDataGridView.Rows[rowIndex].Cells[WireLayerColumnIndex].Tag =
                    layers != null ? new EntityKeys(layers) : new EntityKeys();
                this.ClearCopy(WireLayerColumnIndex, rowIndex);
            }
        }
        
        /// <summary>
        /// A main-line row is enabled when both its start and end entities exist, or when one end
        /// exists and another branch of the same main line supplies the other. For branches A, B, C
        /// with the row on B, a found start and a missing end, B is enabled if C's end entity
        /// exists.
        /// </summary>
        private bool EnableMainLineLayers(MainLineRow row) {
            var startKey = row.MainLineManagementInfoBranchItem.StartEntityKey;
            bool startFind = this.command.Database.ContainsEntity(startKey);
            var endKey = row.MainLineManagementInfoBranchItem.EndEntityKey;
            bool endFind = this.command.Database.ContainsEntity(endKey);
            if (startFind && endFind) {
                GC.KeepAlive(this);
                return true;
            }
            // 始点から自動配線
            // 分岐情報のインデックスを取得する
            var currentBranch = row.MainLineManagementInfoBranchItem;
            // A branch that is not in its main line's branch list cannot be matched with
            // neighbouring branches, so the row is disabled.
            var currentBranchIndex = row.MainLineManagementInfoMainLineItem.Branches.IndexOf(currentBranch);
            if (currentBranchIndex < 0) {
                GC.KeepAlive(this);
                return false;
            }
            // 後ろの分岐が存在するかを調べる
            if (startFind) {
                // With the start found, any later branch whose end entity exists gives the route a
                // reachable end.
                for (int branchIndex = currentBranchIndex + 1; branchIndex < row.MainLineManagementInfoMainLineItem.Branches.Count; branchIndex++) {
                    var nextBranch = row.MainLineManagementInfoMainLineItem.Branches[branchIndex];
                    if (nextBranch.EndEntityID != 0) {
                        var nextEndKey = nextBranch.EndEntityKey;
                        if (this.command.Database.ContainsEntity(nextEndKey)) {
                            return true;
                        }
                    }
                }
            }
            // 前の分岐が存在するかを調べる
            if (endFind) {
                // With the end found, any earlier branch whose start entity exists gives the route
                // a reachable start.
                for (int branchIndex = 0; branchIndex < currentBranchIndex; branchIndex++) {
                    var prevBranch = row.MainLineManagementInfoMainLineItem.Branches[branchIndex];
                    if (prevBranch.StartEntityID != 0) {
                        var prevStartKey = prevBranch.StartEntityKey;
                        if (this.command.Database.ContainsEntity(prevStartKey)) {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// After the grid is built, enablement is read from the Tag alone, not recomputed from the
        /// row data.
        /// </summary>
        private bool EnableMainLineLayers(int rowIndex) {
            return (this.GetMainLineLayers(rowIndex) != null);
        }
        
        /// <summary>
        /// Wire rows have no neighbouring branches to fall back on, so both ends must exist in the
        /// database.
        /// </summary>
        private bool EnableWireLayers(WireRow row) {
            var startKey = row.WireManagementInfo.StartEntityKey;
            if (!this.command.Database.ContainsEntity(startKey)) {
                GC.KeepAlive(this);
                return false;
            }
            var endKey = row.WireManagementInfo.EndEntityKey;
            if (!this.command.Database.ContainsEntity(endKey)) {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// As with main-line rows, enablement after the build is read from whether the layer cell's
        /// Tag is non-null.
        /// </summary>
        private bool EnableWireLayers(int rowIndex) {
            return (this.GetWireLayers(rowIndex) != null);
        }

        /// <summary>
        /// レイヤー名を取得する
        /// </summary>
        /// <param name="layer"> レイヤー </param>
        /// <returns> レイヤー名 </returns>
        private string GetLayerName(Layer layer) {
            // A null layer gives an empty name instead of throwing.
            if (layer == null) {
                return "";
            }
            return layer.Name;
        }

        /// <summary>
        /// レイヤー名を取得する
        /// </summary>
        /// <param name="layerKey"> レイヤーのキー </param>
        /// <returns> レイヤー名 </returns>
        private string GetLayerName(EntityKey layerKey) {
            // The key's ExternalID picks the database's layer list and its EntityID picks the
            // layer. An unknown database or a layer that is not among the route layers gives an
            // empty name.
            List<Layer> routeLayers = null;
            if (!this.layerDictionary.TryGetValue(layerKey.ExternalID, out routeLayers)) {
                GC.KeepAlive(this); 
                return "";
            }
            for (int i = 0; i < routeLayers.Count; i++) {
                if (routeLayers[i].ID == layerKey.EntityID) {
                    string name = this.GetLayerName(routeLayers[i]);
                    GC.KeepAlive(this);
                    return name;
                }
            }
            GC.KeepAlive(this); 
            return "";
        }

        /// <summary>
        /// レイヤー名を取得する
        /// </summary>
        /// <param name="layerKeys"> レイヤーのキー </param>
        /// <returns> レイヤー名 </returns>
        private string GetLayerName(EntityKeys layerKeys) {
            // Names are resolved one by one and joined with ", ", and unresolved keys are skipped.
            // Keys for layers named R1, an unknown layer and R2 give "R1, R2". A null or empty key
            // set gives "".
            if (layerKeys != null && layerKeys.Count > 0) {
                List<string> names = new List<string>(layerKeys.Count);
                for (int i = 0; i < layerKeys.Count; i++) {
                    var layerKey = layerKeys[i];
                    string name = this.GetLayerName(layerKey);
                    if (!String.IsNullOrEmpty(name)) {
                        names.Add(name);
                    }
                }
                string text = String.Join(", ", names);
                GC.KeepAlive(this);
                return text;
            }
            GC.KeepAlive(this);
            return "";
        }

        /// <summary>
        /// 始点または終点となっている図形の名称を取得する。
        /// </summary>
        /// <param name="entity"> 始点または終点となっている図形 </param>
        /// <returns> 図形の名称 </returns>
        private string GetEdgeEntityName(FacilityEntity entity) {
            // Returns "" for null, which covers a key that does not resolve and an entity that is
            // not a FacilityEntity. An electric board shows its board name; any other entity shows
            // its AggregateGroup2 value.
            if (entity == null) {
                return "";
            }
            if (entity.IsElBoard()) {
                var text = entity.ElBoardName;
                GC.KeepAlive(this);
                return text;
            } else {
                var network = entity.AggregateGroup2;
                GC.KeepAlive(this);
                return network;
            }
        }

        /// <summary>
        /// 始点または終点となっている図形の名称を取得する。
        /// </summary>
        /// <param name="entityKey"> 始点または終点となっている図形のキー </param>
        /// <returns> 図形の名称 </returns>
        private string GetEdgeEntityName(EntityKey entityKey) {
            // The result of FindEntity is cast with as, so an entity that is not a FacilityEntity
            // becomes null and shows as "".
            return this.GetEdgeEntityName(this.command.Database.FindEntity(entityKey) as FacilityEntity);
        }

        /// <summary>
        /// 座標の文字列を取得する
        /// </summary>
        /// <param name="point"> 座標 </param>
        /// <returns> 座標の文字列 </returns>
        private string GetPointText(ValleLia.Math.Point point) {
            // Each coordinate is rounded to a whole number: (1234.6, 0, -5.2) becomes "(1235 , 0 ,
            // -5)".
            string text = String.Format("({0:F0} , {1:F0} , {2:F0})", point.X, point.Y, point.Z);
            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// 座標の文字列を取得する
        /// </summary>
        /// <param name="point"> 座標 </param>
        /// <returns> 座標の文字列 </returns>
        private string GetPointText(ValleLia.Math.Point? point) {
            // A point without a value gives an empty string.
            if (point.HasValue) {
                var value = point.Value;
                string text = this.GetPointText(value);
                GC.KeepAlive(this);
                return text;
            }
            GC.KeepAlive(this);
            return "";
        }
        
        /// <summary>
        /// 選択されている行のインデックスを取得する
        /// </summary>
        /// <returns> 選択されている行のインデックス  </returns>
        private int GetSelectedRowIndex() {
            // Returns -1 unless the selection covers exactly one distinct row; several selected
            // cells in the same row still count as one row.
            var rowIndices = GetSelectedRowIndices();
            if (rowIndices.Length != 1) {
                return -1;
            }
            return rowIndices[0];
        }
        
        /// <summary>
        /// 選択されている行のインデックスを取得する
        /// </summary>
        /// <returns> 選択されている行のインデックス  </returns>
        private int[] GetSelectedRowIndices() {
            // Reads the selection of the grid on the active tab.
            if (this.MainLineMode) {
                var indices = this.GetRowIndices(this.mainLineDataGridView.SelectedCells);
                GC.KeepAlive(this);
                return indices;
            } else {
                var indices = this.GetRowIndices(this.wireDataGridView.SelectedCells);
                GC.KeepAlive(this);
                return indices;
            }
        }

        private int[] GetRowIndices(DataGridViewSelectedCellCollection cells) {
            // Row indexes are made distinct with a HashSet and sorted ascending, and header cells
            // with RowIndex -1 are skipped. A null or empty collection gives an empty array.
            if (cells != null && cells.Count > 0) {
                var indexSet = new HashSet<int>();
                foreach (DataGridViewCell cell in cells) {
                    if (cell.RowIndex >= 0) {
                        indexSet.Add(cell.RowIndex);
                    }
                }
                var array = new int[indexSet.Count];
                indexSet.CopyTo(array);
                Array.Sort(array);
                GC.KeepAlive(this);
                return array;
            }
            GC.KeepAlive(this);
            return new int[] {};
        }

        /// <summary>
        /// 選択されているセルにデフォルト値を設定する。
        /// </summary>
        private void ClearCell() {
            // Runs on the Delete key. Only selected cells in the active grid's layer column are
            // reset, each to an empty EntityKeys through SetMainLineLayers or SetWireLayers, which
            // leave disabled rows unchanged.
            DataGridViewSelectedCellCollection cells;
            if (this.MainLineMode) {
                cells = this.mainLineDataGridView.SelectedCells;
            } else {
                cells = this.wireDataGridView.SelectedCells;
            }
            if (cells.Count > 0) {
                if (this.MainLineMode) {
                    foreach (DataGridViewCell cell in cells) {
                        if (cell.RowIndex >= 0 && cell.ColumnIndex >= 0) {
                            if (cell.ColumnIndex == MainLineLayerColumnIndex) {
                                this.SetMainLineLayers(cell.RowIndex, null);
                            }
                        }
                    }
                } else {
                    foreach (DataGridViewCell cell in cells) {
                        if (cell.RowIndex >= 0 && cell.ColumnIndex >= 0) {
                            if (cell.ColumnIndex == WireLayerColumnIndex) {
                                this.SetWireLayers(cell.RowIndex, null);
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            } else {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Runs on Ctrl+C. It records only the active grid's selected area; no values are copied,
        /// so PasteCell reads the source Tags when it runs.
        /// </summary>
        private void CopyCell() {
            DataGridViewSelectedArea selectedArea;
            if (this.MainLineMode) {
                selectedArea = this.mainLineDataGridView.SelectedArea;
            } else {
                selectedArea = this.wireDataGridView.SelectedArea;
            }
            this.copyAreaRowIndex = selectedArea.RowIndex;
            this.copyAreaRowCount = selectedArea.RowCount;
            this.copyAreaColumnIndex = selectedArea.ColumnIndex;
            this.copyAreaColumnCount = selectedArea.ColumnCount;
            GC.KeepAlive(this);
        }

        private void PasteCell() {
            // ClearCopy sets the row index to -1, which means no area is recorded, and then the
            // paste does nothing.
            if (this.copyAreaRowIndex != -1) {
                DataGridViewSelectedArea selectedArea;
                if (this.MainLineMode) {
                    selectedArea = this.mainLineDataGridView.SelectedArea;
                }
                else {
                    selectedArea = this.wireDataGridView.SelectedArea;
                }
                // An empty target selection pastes nothing.
                if (selectedArea.IsEmpty) {
                    GC.KeepAlive(this);
                } else {
                    int selectedAreaColumnIndex = selectedArea.ColumnIndex;
                    int selectedAreaColumnCount = selectedArea.ColumnCount;
                    int selectedAreaRowIndex = selectedArea.RowIndex;
                    int selectedAreaRowCount = selectedArea.RowCount;
                    // The copy area is read into locals first because SetMainLineLayers and
                    // SetWireLayers may call ClearCopy during the loops below, which resets the
                    // fields to -1.
                    int copyAreaColumnIndex = this.copyAreaColumnIndex;
                    int copyAreaColumnCount = this.copyAreaColumnCount;
                    int copyAreaRowIndex = this.copyAreaRowIndex;
                    int copyAreaRowCount = this.copyAreaRowCount;
                    // A paste into a different column is accepted only when source and target are
                    // each a single column and both are the start or end column; any other column
                    // mismatch aborts. The loops below write only the layer column, so a start/end
                    // paste changes nothing.
                    if (copyAreaColumnIndex != selectedAreaColumnIndex) {
                        if (copyAreaColumnCount != 1 || selectedAreaColumnCount != 1) {
                            // 異なるカラムを複数選択してコピー＆＆貼り付けしているので、中断。
                            GC.KeepAlive(this);
                            return;
                        }
                        if (this.MainLineMode) {
                            if (copyAreaColumnIndex == MainLineStartColumnIndex ||
                                copyAreaColumnIndex == MainLineEndColumnIndex) {
                                // 始点と終点で相互にコピー＆＆貼り付け可能とする。
                                if (selectedAreaColumnIndex != MainLineStartColumnIndex &&
                                    selectedAreaColumnIndex != MainLineEndColumnIndex) {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            } else {
                                // 異なるカラムでコピー＆＆貼り付けしているので、中断。
                                GC.KeepAlive(this); 
                                return;
                            }
                        } else {
                            if (copyAreaColumnIndex == WireStartColumnIndex ||
                                copyAreaColumnIndex == WireEndColumnIndex) {
                                // 始点と終点で相互にコピー＆＆貼り付け可能とする。
                                if (selectedAreaColumnIndex != WireStartColumnIndex &&
                                    selectedAreaColumnIndex != WireEndColumnIndex) {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            } else {
                                // 異なるカラムでコピー＆＆貼り付けしているので、中断。
                                GC.KeepAlive(this); 
                                return;
                            }
                        }
                    }
                    // With a one-row target, the paste spans as many rows as were copied: copying
                    // rows 2 to 4 and selecting only row 7 pastes into rows 7 to 9.
                    if (selectedAreaRowCount == 1) {
                        // 貼り付け先のセルを単一選択している場合は、コピー元の行数でコピーする。
                        selectedAreaRowCount = copyAreaRowCount;
                    }
                    // If the pasted rows would run past the end of the grid, the whole paste is
                    // abandoned rather than cut short.
                    if (this.MainLineMode) {
                        if (selectedAreaRowIndex + selectedAreaRowCount > this.mainLineDataGridView.RowCount) {
                            GC.KeepAlive(this); 
                            return;
                        }
                    } else {
                        if (selectedAreaRowIndex + selectedAreaRowCount > this.wireDataGridView.RowCount) {
                            GC.KeepAlive(this); 
                            return;
                        }
                    }
                    if (this.MainLineMode) {
                        // Only the layer column is written. Source rows repeat cyclically through
                        // the modulo: copying rows 2 and 3 and pasting into rows 5 to 8 writes the
                        // layers of rows 2, 3, 2, 3.
                        for (int columnIndex = copyAreaColumnIndex; columnIndex < copyAreaColumnCount + copyAreaColumnIndex; columnIndex++) {
                            if (columnIndex == MainLineLayerColumnIndex) {
                                for (int rowIndex = 0; rowIndex < selectedAreaRowCount; rowIndex++) {
                                    this.SetMainLineLayers(rowIndex + selectedAreaRowIndex, this.GetMainLineLayers(rowIndex % copyAreaRowCount + copyAreaRowIndex));
                                }
                            }
                        }
                    } else {
                        for (int columnIndex = copyAreaColumnIndex; columnIndex < copyAreaColumnCount + copyAreaColumnIndex; columnIndex++) {
                            if (columnIndex == WireLayerColumnIndex) {
                                for (int rowIndex = 0; rowIndex < selectedAreaRowCount; rowIndex++) {
                                    this.SetWireLayers(rowIndex + selectedAreaRowIndex, this.GetWireLayers(rowIndex % copyAreaRowCount + copyAreaRowIndex));
                                }
                            }
                        }
                    }
                }
            } else {
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// A row count of -1 means no area is recorded. Otherwise the recorded area is dropped when
        /// the given cell falls inside it: for an area starting at row 2 with 3 rows and at column
        /// 6 with 1 column, cell (6, 3) clears it but (6, 5) does not.
        /// </summary>
        private void ClearCopy(int columnIndex, int rowIndex) {
            var rowCount = this.copyAreaRowCount;
            if (rowCount != -1) {
                var copyAreaColumnIndex = this.copyAreaColumnIndex;
                if (copyAreaColumnIndex <= columnIndex && columnIndex < this.copyAreaColumnCount + copyAreaColumnIndex) {
                    var copyAreaRowIndex = this.copyAreaRowIndex;
                    if (copyAreaRowIndex <= rowIndex && rowIndex < copyAreaRowIndex + rowCount) {
                        this.ClearCopy();
                    }
                }
            }
        }
        
        /// <summary>
        /// -1 in all four fields marks that nothing is recorded, which PasteCell and ClearCopy(int,
        /// int) both test.
        /// </summary>
        private void ClearCopy() {
            this.copyAreaRowIndex = -1;
            this.copyAreaRowCount = -1;
            this.copyAreaColumnIndex = -1;
            this.copyAreaColumnCount = -1;
        }

        /// <summary>
        /// Opens the layer picker under the clicked layer cell, pre-selected with that row's
        /// current keys, and applies the choice when the picker closes.
        /// </summary>
        private void DropDownLayer(object sender, DataGridViewCellEventArgs e) {
            var column = sender as DataGridViewCustomTextColumn;
            if (column != null) {
                // GetCellDisplayRectangle is relative to the grid, and the grid's Location is in
                // its parent's coordinates, so converting that Location through the parent gives
                // the grid's screen origin; the offset turns the cell rectangle into screen
                // coordinates.
                Rectangle dropDownButtonRect = column.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                var location = column.DataGridView.Location;
                System.Drawing.Point point = column.DataGridView.Parent.PointToScreen(location);
                dropDownButtonRect.Offset(point);
                EntityKeys selectedLayerKeys;
                if (this.MainLineMode) {
                    selectedLayerKeys = this.GetMainLineLayers(e.RowIndex);
                }
                else {
                    selectedLayerKeys = this.GetWireLayers(e.RowIndex);
                }
                // One group is added per database, with its route layers and a display name from
                // GetExternalName, in the dictionary's order.
                var dropDown = new ElectricWireManagementLayerSelectDropDown();
                foreach (var item in this.layerDictionary) {
                    dropDown.AddLayers(item.Key, GetExternalName(item.Key), item.Value);
                }
                // A disabled row passes a null key set here.
                dropDown.SetSelectedLayerKeys(selectedLayerKeys);
                var size = dropDown.Size;
                var drapDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(dropDownButtonRect, size);
                dropDown.Bounds = drapDownBounds;
                // Show does not wait for a choice; the result is applied in LayerSelected when the
                // picker closes.
                dropDown.Closed += LayerSelected;
                dropDown.Show();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Applies the picker's keys to the single selected row of the active grid, not to the row
        /// whose button was clicked. With no row or several rows selected nothing is applied, and a
        /// disabled row is left unchanged by the Set method.
        /// </summary>
        private void LayerSelected(object sender, EventArgs e) {
            var dropDown = sender as ElectricWireManagementLayerSelectDropDown;
            if (dropDown != null) {
                var rowIndex = this.GetSelectedRowIndex();
                if (rowIndex >= 0) {
                    var layerKeys = dropDown.GetSelectedLayerKeys();
                    if (this.MainLineMode) {
                        this.SetMainLineLayers(rowIndex, layerKeys);
                    } else {
                        this.SetWireLayers(rowIndex, layerKeys);
                    }
                }
            }
        }
        
        /// <summary>
        /// Attached to the layer columns only. A row whose Tag is null is made read-only and the
        /// event is marked handled.
        /// </summary>
        private void CellIndividualAttribute(object sender, DataGridViewCellIndividualAttributeEventArgs e) {
            bool enable;
            if (this.MainLineMode) {
                enable = this.EnableMainLineLayers(e.RowIndex);
            } else {
                enable = this.EnableWireLayers(e.RowIndex);
            }
            if (!enable) {
                e.Handled = true;
                e.ReadOnly = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Paints the diagram cell of a main-line row: the row's shapes are laid out side by side
        /// across the cell. Vertical segments may take a colour found in neighbouring rows through
        /// GetSystemDiagramAltColor. Rows with no shapes, and header cells, fall through to default
        /// painting.
        /// </summary>
        private void SystemDiagramCellContentPainting(object sender, DataGridViewCellContentPaintingEventArgs e) {
            if (e.RowIndex >= 0) {
                var rows = this.mainLineRows;
                if (e.RowIndex < rows.Count) {
                    var row = rows[e.RowIndex];
                    // The shapes come from each row's secondary-table row; the line colour is the
                    // branch item's colour number.
                    var shapes = row.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    var color = row.MainLineManagementInfoBranchItem.Color;
                    if (shapes.Length == 0) {
                        GC.KeepAlive(this);
                    } else {
                        var selected = e.State.HasFlag(DataGridViewElementStates.Selected);
                        // The drawing area is inset by one device-scaled pixel on every side, so
                        // the width shrinks by two of those units.
                        var deviceNum1 = DpiHelper.ToDevice(1);
                        var deviceNum2 = deviceNum1 * 2;
                        var bounds00 = e.CellBounds;
                        var w = bounds00.Width - deviceNum2;
                        var h = bounds00.Height - deviceNum2;
                        var x = bounds00.X + deviceNum1;
                        var y = bounds00.Y + deviceNum1;
                        var bounds = new Rectangle(x, y, w, h);
                        var savedState = e.Graphics.Save();
                        var drawingBounds = e.Bounds;
                        // The graphics state is saved before clipping and restored after the loop,
                        // so the clip does not leak into later painting of other cells.
                        e.Graphics.IntersectClip(drawingBounds);
                        var itemCount = shapes.Length;
                        // The width is split evenly and the remainder goes one pixel each to the
                        // first slots. For width 100 and 3 shapes, the base width is 33 with 1
                        // left over, so the slots are 34, 33 and 33 wide at offsets 0, 34 and 67.
                        var cellItemWidth = bounds.Width / itemCount;
                        var itemCount1a = shapes.Length;
                        var itemCount1b = bounds.Width % itemCount1a;
                        for (int i = 0, bx = 0; i < shapes.Length; i++, bx += cellItemWidth) {
                            var diagramShape = shapes[i];
                            // -1 means no alternate colour, and DrawSystemDiagram then uses the
                            // row's own colour.
                            var altColor1 = (short) (-1);
                            var altColor2 = (short) (-1);
                            if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.DOWN) &&
                                diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP)) {
                                // A vertical line crossing the slot with a branch to the right
                                // uses a searched colour for the lower half and a colour searched
                                // upward only for the upper half.
                                if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.RIGHT)) {
                                    altColor1 = this.GetSystemDiagramAltColor(e.RowIndex, i, true, true);
                                    altColor2 = this.GetSystemDiagramAltColor(e.RowIndex, i, false, true);
                                } else {
                                    // Without a right branch, a searched colour is used for both
                                    // halves, but only when some later slot in this row is
                                    // non-empty; otherwise both stay at the row colour.
                                    for (int j = i + 1; j < shapes.Length; j++) {
                                        if (shapes[j] != 0) {
                                            altColor1 = this.GetSystemDiagramAltColor(e.RowIndex, i, true, true);
                                            altColor2 = altColor1;
                                            break;
                                        }
                                    }
                                }
                            } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.TRIANGLE)) {
                                altColor1 = this.GetSystemDiagramAltColor(e.RowIndex, i, true, true);
                                altColor2 = this.GetSystemDiagramAltColor(e.RowIndex, i, false, true);
                            }
                            // Slots before the remainder count are one pixel wider, so each slot
                            // is shifted right by min(i, remainder): with remainder 1, slot 2
                            // starts at 66 + 1 = 67.
                            var itemX2 = System.Math.Min(i, itemCount1b) + bounds.X + bx;
                            int itemWidth;
                            if (i < itemCount1b) {
                                itemWidth = cellItemWidth + 1;
                            } else {
                                itemWidth = cellItemWidth;
                            }
                            var itemBounds = new Rectangle(itemX2, bounds.Y, itemWidth, bounds.Height);
                            this.DrawSystemDiagram(e.Graphics, itemBounds, diagramShape, color, altColor1, altColor2, selected);
                        }
                        // Handled stops the grid from painting its own content over the diagram.
                        e.Graphics.Restore(savedState);
                        e.Handled = true;
                        GC.KeepAlive(this);
                        return;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Fills the slot with the highlight or window colour, then draws segments from the centre
        /// out to each edge flagged in the shape. Left and right use the row colour, down uses
        /// altColor1 and up uses altColor2, where -1 falls back to the row colour. A zero shape
        /// draws only the background.
        /// </summary>
        private void DrawSystemDiagram(Graphics graphics, Rectangle bounds, ElectricBoardManagementSystemDiagramShape diagramShape, short color, short altColor1, short altColor2, bool selected) {
            if (selected) {
                graphics.FillRectangle(SystemBrushes.Highlight, bounds);
            }
            else {
                graphics.FillRectangle(SystemBrushes.Window, bounds);
            }
            if (diagramShape == 0) {
                GC.KeepAlive(this);
            } else {
                // The lines are two device-scaled units wide, and the circle and the board mark
                // below are sized from this width.
                var lineWidth = (float) DpiHelper.ToDevice(2.0);
                var left = new PointF((float) bounds.X, (float) (bounds.Y + bounds.Height * 0.5));
                var center = new PointF((float) (bounds.X + bounds.Width * 0.5), (float) (bounds.Y + bounds.Height * 0.5));
                var top = new PointF((float) (bounds.X + bounds.Width * 0.5), bounds.Y);
                var bottom = new PointF((float) (bounds.X + bounds.Width * 0.5), bounds.Y + bounds.Height);
                var right = new PointF((float) bounds.X + bounds.Width, (float) (bounds.Y + bounds.Height * 0.5));
                Pen pen = null, altPen1 = null, altPen2 = null;
                Brush brush = null;
                Font font = null;
                try {
                    pen = new Pen(this.GetColor(color), lineWidth);
                    var altColor11 = (altColor1 >= 0 ? altColor1 : color);
                    altPen1 = new Pen(this.GetColor(altColor11), lineWidth);
                    var altColor2b = (altColor2 >= 0 ? altColor2 : color);
                    altPen2 = new Pen(this.GetColor(altColor2b), lineWidth);
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.RIGHT)) {
                        graphics.DrawLine(pen, center, right);
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.LEFT)) {
                        graphics.DrawLine(pen, center, left);
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.DOWN)) {
                        graphics.DrawLine(altPen1, center, bottom);
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP)) {
                        graphics.DrawLine(altPen2, center, top);
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.TRIANGLE)) {
                        // The valvavan is three line widths across, centred on the middle of the slot.
                        var triangleWidth = lineWidth * 3;
                        var triangleAdjust = triangleWidth * 0.5;
                        var x = (float) (center.X - triangleAdjust);
                        var y = (float) (center.Y - triangleAdjust);
                        // The brush is created lazily and shared with the board mark below, and it
                        // is disposed only once in the finally block.
                        if (brush == null) {
                            brush = new SolidBrush(this.GetColor(color));
                        }
                        graphics.FillEllipse(brush, x, y, triangleWidth, triangleWidth);
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.BOARD)) {
                        // The mark is a square whose side is two thirds of the height, capped at
                        // half the width minus three line widths and never below 1.5 line widths.
                        // For width 30, height 20 and line width 2 the cap is 9, so the side is 9
                        // and the square is centred at 4.5 from the centre.
                        var boardKeyFontSizeMax = (float) (bounds.Width * 0.5 - lineWidth * 3);
                        var boardKeyFontSize = System.Math.Max(System.Math.Min((float) (bounds.Height / 3.0 * 2.0), boardKeyFontSizeMax), lineWidth * 1.5f);
                        var boardKeyFontSizeAdjust = boardKeyFontSize * 0.5;
                        float boardKeyX = (float) (center.X - boardKeyFontSizeAdjust), boardKeyY = (float) (center.Y - boardKeyFontSizeAdjust);
                        // The square moves away from the centre depending on which lines are
                        // drawn: right of the vertical line when right and up are set, against the
                        // right edge for right with down, against the left edge for left with
                        // right or for left alone, and to the top edge for up without right.
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.RIGHT)) {
                            if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP)) {
                                boardKeyX = (float) (center.X + lineWidth * 2);
                            } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.DOWN)) {
                                boardKeyX = (float) (right.X - boardKeyFontSize);
                            } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.LEFT)) {
                                boardKeyX = left.X;
                            }
                        } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP)) {
                            boardKeyY = top.Y;
                        } else if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.LEFT)) {
                            boardKeyX = left.X;
                        }
                        if (brush == null) {
                            brush = new SolidBrush(this.GetColor(color));
                        }
                        // The font is sized in pixels to match the square and is disposed in the
                        // finally block after each call.
                        font = new Font("MS UI Gothic", boardKeyFontSize, GraphicsUnit.Pixel);
                        // The square is blanked with the window colour first so the lines beneath
                        // it do not show, then the letter is drawn and outlined with the
                        // row-colour pen.
                        graphics.FillRectangle(SystemBrushes.Window, boardKeyX, boardKeyY, boardKeyFontSize, boardKeyFontSize);
                        const string boardKey = "B";
                        var boardKeyBounds = new RectangleF(boardKeyX, boardKeyY, boardKeyFontSize, boardKeyFontSize);
                        graphics.DrawString(boardKey, font, brush, boardKeyBounds);
                        graphics.DrawRectangle(pen, boardKeyX, boardKeyY, boardKeyFontSize, boardKeyFontSize);
                    }
                } finally {
                    // Every pen, brush and font created above is disposed here even if drawing
                    // throws.
                    if (pen != null) {
                        pen.Dispose();
                    }
                    if (altPen1 != null) {
                        altPen1.Dispose();
                    }
                    if (altPen2 != null) {
                        altPen2.Dispose();
                    }
                    if (brush != null) {
                        brush.Dispose();
                    }
                    if (font != null) {
                        font.Dispose();
                    }
                }
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// Follows the vertical line in slot shapeIndex through rows below and, if needed, above,
        /// and returns the branch colour of the row where that line ends. Each visited row must
        /// have at least shapeIndex + 1 shapes. It returns -1 when no end row is found, and the
        /// caller then keeps the row's own colour.
        /// </summary>
        private short GetSystemDiagramAltColor(int rowIndex, int shapeIndex, bool searchDown, bool searchUp) {
            if (searchDown) {
                var bY = false;
                for (var rI = rowIndex + 1; rI < this.mainLineRows.Count; rI++) {
                    var rV = this.mainLineRows[rI];
                    var shapes = rV.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    // Each visited row's shapes are fetched anew, and the slot at the same index
                    // is examined.
                    var diagramShape = shapes[shapeIndex];
                    // The walk downward stops at a row that the line does not enter from above, or
                    // at a junction valvavan.
                    if (!diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP) || diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.TRIANGLE)) {
                        break;
                    }
                    // The line passes through this row. A branch to the right marks bY. Without
                    // one, if nothing lies to the right in this row, that row's colour is
                    // returned.
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.DOWN)) {
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.RIGHT)) {
                            bY = true;
                        } else {
                            var found = false;
                            for (int iI = shapeIndex + 1; iI < shapes.Length; iI++) {
                                if (shapes[iI] != 0) {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) {
                                var c = rV.MainLineManagementInfoBranchItem.Color;
                                GC.KeepAlive(this);
                                return c;
                            }
                        }
                    } else {
                        // The line enters from above but does not go on down, so it ends in this
                        // row. Its colour is returned unless a right branch was passed earlier, in
                        // which case the downward search gives up.
                        if (!bY) {
                            var c = rV.MainLineManagementInfoBranchItem.Color;
                            GC.KeepAlive(this);
                            return c;
                        }
                        break;
                    }
                }
            }
            // The upward search mirrors the downward one, with DOWN and UP swapped. A left branch
            // sets tY, and a pass-through with a right branch continues without marking anything.
            if (searchUp) {
                var tY = false;
                for (var rI = rowIndex - 1; rI >= 0; rI--) {
                    var rV = this.mainLineRows[rI];
                    var shapes = rV.BoardManagementSecondaryTableRow.GetSystemDiagramShapes();
                    var diagramShape = shapes[shapeIndex];
                    if (!diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.DOWN) ||
                        diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.TRIANGLE)) {
                        break;
                    }
                    if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.UP)) {
                        if (diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.LEFT)) {
                            tY = true;
                        } else if (!diagramShape.HasFlag(ElectricBoardManagementSystemDiagramShape.RIGHT)) {
                            var found = false;
                            for (int iI = shapeIndex + 1; iI < shapes.Length; iI++) {
                                if (shapes[iI] != 0) {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) {
                                var c = rV.MainLineManagementInfoBranchItem.Color;
                                GC.KeepAlive(this);
                                return c;
                            }
                        }
                    } else {
                        if (!tY) {
                            var c = rV.MainLineManagementInfoBranchItem.Color;
                            GC.KeepAlive(this);
                            return c;
                        }
                        break;
                    }
                }
            }
            // No end row was found in either direction; -1 tells DrawSystemDiagram to use the row
            // colour.
            GC.KeepAlive(this);
            return -1;
        }
        
        /// <summary>
        /// A colour number outside the application's table draws in black.
        /// </summary>
        private Color GetColor(short colorNo) {
            if (ValleLia.Application.Colors.IsEnableIndex(colorNo)) {
                var color = ValleLia.Application.Colors[colorNo].Color;
                GC.KeepAlive(this);
                return color;
            } else {
                var color = Color.Black;
                GC.KeepAlive(this);
                return color;
            }
        }

        /// <summary>
        /// A Right drag copies the first dragged row's layers upward into the e.Count rows above
        /// it. A Left drag copies the last dragged row's layers downward into the rows after it.
        /// For RowIndex 3, RowCount 2 and Count 4, a Left drag fills rows 5 to 8 from row 4, and a
        /// Right drag with Count 2 fills rows 2 and 1 from row 3.
        /// </summary>
        private void DragAutoFillMainLine(object sender, DataGridViewDragAutoFillEventArgs e) {
            try {
                if (e.Direction == DataGridViewDragAutoFillDirection.Right) {
                    for (int columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
                        this.AutoFillMainLine(columnIndex, e.RowIndex, e.Count, false);
                    }
                } else if (e.Direction == DataGridViewDragAutoFillDirection.Left) {
                    for (int columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
                        var prevRowIndex = (e.RowIndex - 1);
                        var lastRowIndex = e.RowCount + prevRowIndex;
                        this.AutoFillMainLine(columnIndex, lastRowIndex, e.Count, true);
                    }
                }
            } finally {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Only the layer column is filled. Forward writes rows rowIndex+1 onward and backward
        /// writes rowIndex-1 downward, each through SetMainLineLayers, so disabled target rows are
        /// skipped and each target gets its own copy.
        /// </summary>
        private void AutoFillMainLine(int columnIndex, int rowIndex, int count, bool forward) {
            if (columnIndex == MainLineLayerColumnIndex) {
                var layers1 = this.GetMainLineLayers(rowIndex);
                if (forward) {
                    for (int i = 0; i < count; i++) {
                        this.SetMainLineLayers(rowIndex + 1 + i, layers1);
                    }
                } else {
                    for (int i = 0, rowIndex2 = (rowIndex - 1), n = count; i < n; i++, rowIndex2--) {
                        this.SetMainLineLayers(rowIndex2, layers1);
                    }
                }
            }
        }

        /// <summary>
        /// Same direction handling as DragAutoFillMainLine, applied to the wire grid.
        /// </summary>
        private void DragAutoFillWire(object sender, DataGridViewDragAutoFillEventArgs e) {
            try {
                if (e.Direction == DataGridViewDragAutoFillDirection.Right) {
                    for (int columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
                        this.AutoFillWire(columnIndex, e.RowIndex, e.Count, false);
                    }
                } else if (e.Direction == DataGridViewDragAutoFillDirection.Left) {
                    for (int columnIndex = e.ColumnIndex; columnIndex < e.ColumnIndex + e.ColumnCount; columnIndex++) {
                        var prevRowIndex = (e.RowIndex - 1);
                        var lastRowIndex = e.RowCount + prevRowIndex;
                        this.AutoFillWire(columnIndex, lastRowIndex, e.Count, true);
                    }
                }
            } finally {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same as AutoFillMainLine for the wire grid: only the layer column is filled, forward
        /// below the source row and backward above it.
        /// </summary>
        private void AutoFillWire(int columnIndex, int rowIndex, int count, bool forward) {
            if (columnIndex == WireLayerColumnIndex) {
                var layers1 = this.GetWireLayers(rowIndex);
                if (forward) {
                    for (int i = 0; i < count; i++) {
                        this.SetWireLayers(rowIndex + 1 + i, layers1);
                    }
                } else {
                    for (int i = 0, rowIndex2 = (rowIndex - 1), n = count; i < n; i++, rowIndex2--) {
                        this.SetWireLayers(rowIndex2, layers1);
                    }
                }
            }
        }
        
        /// <summary>
        /// The designer sets KeyPreview, so the form sees Delete, Ctrl+C and Ctrl+V before the
        /// grids. These keys are only handled while neither grid is editing a cell, and the base
        /// handler always runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) {
            if (!this.mainLineDataGridView.IsCurrentCellInEditMode && !this.wireDataGridView.IsCurrentCellInEditMode) {
                if (e.KeyCode == Keys.Delete) {
                    this.ClearCell();
                    e.Handled = true;
                } else if (e.Control) {
                    if (e.KeyCode == Keys.C) {
                        this.CopyCell();
                        e.Handled = true;
                    } else if (e.KeyCode == Keys.V) {
                        this.PasteCell();
                        e.Handled = true;
                    }
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// A recorded area's indexes mean different columns in the other grid (index 4 is End in
        /// the main-line grid but Layer in the wire grid), so switching tabs drops it.
        /// </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e) {
            this.ClearCopy();
        }

        /// <summary>
        /// Greys out the layer cell of every disabled row; other columns and the header row keep
        /// their normal style.
        /// </summary>
        private void MainLineDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.ColumnIndex != MainLineLayerColumnIndex) {
                GC.KeepAlive(this);
            } else if (e.RowIndex < 0) {
                GC.KeepAlive(this);
            } else {
                if (!this.EnableMainLineLayers(e.RowIndex)) {
                    e.CellStyle.BackColor = Color.LightGray;
                }
                GC.KeepAlive(this);
            }
        }
       
        /// <summary>
        /// Greys out the layer cell of every wire row whose Tag is null, matching the read-only
        /// state set in CellIndividualAttribute.
        /// </summary>
        private void WireDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.ColumnIndex != WireLayerColumnIndex) {
                GC.KeepAlive(this);
            } else if (e.RowIndex < 0) {
                GC.KeepAlive(this);
            } else {
                if (!this.EnableWireLayers(e.RowIndex)) {
                    e.CellStyle.BackColor = Color.LightGray;
                }
                GC.KeepAlive(this);
            }
        }
    }
}
