/*
 * Partial class for a Windows Forms dialog that edits main-line and wire management data in two
 * tabbed data grids. The constructor creates the working data objects, builds the designer layout,
 * sets up both grids and loads saved dialog parameters; if any step throws, it disposes the form
 * before the exception leaves. The management-info properties copy incoming values into the
 * dialog's own instances, for main lines and wires also into backup instances, and then rebuild
 * the grid rows; their getters return clones, so callers never hold the dialog's working objects.
 * The tab control's selected index decides whether the dialog is in main-line or wire mode. The
 * ElBoards and CircuitTypeSetting setters also change grid column dropdowns and the circuit-type
 * value list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;
using System.Collections.Specialized;
using ArticleMarkSetting = ValleLia.Tools.ArticleMarkSetting;
using ElectricBoardManagementInfo = ValleLia.Tools.ElectricBoardManagementInfo;
using ElectricBoardTypeSetting = ValleLia.Tools.ElectricBoardTypeSetting;
using ElectricMainLineManagementInfo = ValleLia.Tools.ElectricMainLineManagementInfo;
using ElectricWireManagementInfos = ValleLia.Tools.ElectricWireManagementInfos;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Electric
{
	///-------------------------------------------------------------------------------------------------
	/// <summary>
	/// ダイアログ。
	/// </summary>
	///-------------------------------------------------------------------------------------------------
	public partial class ElectricWireManagementDialog : Form
	{
		/// <summary>
		/// Designer-created controls. Each is constructed, given localized resources and, where
		/// needed, wired to a handler in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.DataGridView wireDataGridView;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonInsert;
		private System.Windows.Forms.Button buttonDelete;
		private ValleLia.Forms.Controls.FlatButton buttonUp;
		private ValleLia.Forms.Controls.FlatButton buttonDown;
		private System.Windows.Forms.Button buttonPreview;
		private System.Windows.Forms.Button buttonAddEntities;
		private System.Windows.Forms.Button buttonSelectRoutes;
		private ValleLia.Forms.Controls.ValueBox comboBoxElBoard;
		private ValleLia.Forms.Controls.ValueBox comboBoxFloor;
		private ValleLia.Forms.Controls.ValueBox comboBoxRemark;
		private System.Windows.Forms.Button buttonElectricBoardManagement;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage wireTabPage;
		private System.Windows.Forms.TabPage mainLineTabPage;
		private ValleLia.Forms.Controls.DataGridView mainLineDataGridView;
		private System.Windows.Forms.Button buttonSaveExcel;
		private System.Windows.Forms.Button buttonLoadExcel;
		private ValleLia.Forms.Controls.ValueBox valueBoxLengthType;
		private System.Windows.Forms.Button buttonAutoRouting;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Tab positions compared against tabControl.SelectedIndex. They match the order in which
		/// InitializeComponent adds the pages, main line first and wire second, so reordering those
		/// Add calls would swap the meaning of MainLineMode and WireMode.
		/// </summary>
		private const int MainLineTabIndex = 0;
		private const int WireTabIndex = 1;

		/// <summary>
		/// Column positions in mainLineDataGridView. Columns are reached by these numbers (for
		/// example, ElBoards reads Columns[12] and Columns[13] for start and end), so they must
		/// agree with the order in which the grid's columns are created.
		/// </summary>
		private const int MainLineParentBoardColumnIndex = 0;
		private const int MainLineMainLineColumnIndex = 1;
		private const int MainLineDiagramColumnIndex = 2;
		private const int MainLineNumberColumnIndex = 3;
		private const int MainLineBranchColumnIndex = 4;
		private const int MainLineBoardColumnIndex = 5;
		private const int MainLineFloorColumnIndex = 6;
		private const int MainLineLayerColumnIndex = 7;
		private const int MainLineMaterialColumnIndex = 8;
		private const int MainLineSizeColumnIndex = 9;
		private const int MainLinePipeColumnIndex = 10;
		private const int MainLineConstrColumnIndex = 11;
		private const int MainLineStartColumnIndex = 12;
		private const int MainLineEndColumnIndex = 13;
		private const int MainLineRouteColumnIndex = 14;
		private const int MainLineExtraLengthColumnIndex = 15;
		private const int MainLineLengthColumnIndex = 16;
		private const int MainLineLoadCapacityColumnIndex = 17;
		private const int MainLineLoadCapacityVAColumnIndex = 18;
		private const int MainLineRemarkColumnIndex = 19;
		private const int MainLineDummyColumnIndex = 20;

		/// <summary>
		/// Column positions in wireDataGridView, addressed by number in the same way as the
		/// main-line constants. ElBoards uses the board, start and end entries (0, 7 and 8).
		/// </summary>
		private const int WireElBoardColumnIndex = 0;
		private const int WireFloorColumnIndex = 1;
		private const int WireCTypeColumnIndex = 2;
        private const int WireCNumberColumnIndex = 3;
        private const int WireLayerColumnIndex = 4;
        private const int WireMaterialColumnIndex = 5;
        private const int WireConstrColumnIndex = 6;
		private const int WireStartColumnIndex = 7;
		private const int WireEndColumnIndex = 8;
		private const int WireRouteColumnIndex = 9;
		private const int WireExtraLengthColumnIndex = 10;
		private const int WireLengthColumnIndex = 11;
		private const int WireRemarkColumnIndex = 12;
		private const int WireDummyColumnIndex = 13;

		/// <summary>
		/// Command that opened the dialog, passed in through the constructor.
		/// </summary>
		private ElectricWireManagement command;

		/// <summary>
		/// Current action, read and written only through CurrentAction in this part of the class.
		/// </summary>
		private ElectricWireManagementDialogAction action;
		/// <summary>
		/// Working settings instance. It is never replaced after construction: the BoardTypeSetting
		/// setter copies into it. That keeps the reference handed to boardManagementInfo in the
		/// constructor pointing at live data.
		/// </summary>
		private ElectricBoardTypeSetting boardTypeSetting;
		private ElectricBoardManagementInfo boardManagementInfo;
		private ElectricMainLineManagementInfo mainLineManagementInfo;
		/// <summary>
		/// Second copy filled from the same value as mainLineManagementInfo whenever
		/// MainLineManagementInfo is assigned, so it keeps the values as they were received while
		/// the working copy is edited.
		/// </summary>
		private ElectricMainLineManagementInfo backupMainLineManagementInfo;
		private ElectricWireManagementInfos wireManagementInfos;
		/// <summary>
		/// Counterpart of the main-line backup, filled alongside wireManagementInfos by the
		/// WireManagementInfos setter.
		/// </summary>
		private ElectricWireManagementInfos backupWireManagementInfos;

        /// <summary>
        /// Supporting data supplied by the caller through plain properties; the setters store the
        /// values as given without checks.
        /// </summary>
        private Colors colors;
        private PatternsEx patterns;
        private Widths widths;
        private List<Purpose> purposes;
        private Dictionary<uint, PartsSubSet> partsSubSetDictionary;
        private StringCollection usedLayerNames;
        private List<string> layerGroupNames;
        private HashSet<uint> usedExternalIDs;
        private List<Layer> wireLayers;

		/// <summary>
		/// Row lists for both grids. Each grid has a full list and a separate display list, all
		/// created empty in the constructor.
		/// </summary>
		private List<MainLineRow> mainLineRows;
		private List<MainLineRow> mainLineDisplayRows;
		private List<WireRow> wireRows;
		private List<WireRow> wireDisplayRows;
		/// <summary>
		/// Starts null. The ElBoards setter uses it both to skip repeated assignments and to decide
		/// whether board dropdowns are shown.
		/// </summary>
		private List<FacilityEntity> elBoards;
		private ElectricCircuitTypeSetting circuitTypeSetting;
		/// <summary>
		/// Display-name and value pairs for circuit types, rebuilt each time CircuitTypeSetting is
		/// assigned.
		/// </summary>
		private ValueList circuitTypeList;
		private List<string> remarkHistory;
		/// <summary>
		/// Numeric format string, initialized to "0.0m" in the constructor.
		/// </summary>
		private string format;
		/// <summary>
		/// State flags, all false after construction.
		/// </summary>
		private bool isNonUserValueChanged;
		private bool isRowMoving;
		private bool isComboBoxUpdating;
		/// <summary>
		/// Copy-area bounds, set to -1 in the constructor, which is below any valid row or column
		/// index.
		/// </summary>
		private int copyAreaRowIndex;
		private int copyAreaRowCount;
		private int copyAreaColumnIndex;
		private int copyAreaColumnCount;
		private FloorHeightSetting floorHeightSetting;
		private ArticleMarkSetting articleMarkSetting;
		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ElectricWireManagementDialog ( ElectricWireManagement ownerCommand )
		{
			// Set true only as the final statement of the try block, so the finally block can tell
			// whether every step completed.
			bool isElectricWireManagementDialogConstructed = false; // コンストラクタ成功最終確認フラグ

			try {
				// 初期化
				command = ownerCommand;
				// The working objects are created before InitializeComponent, so they already
				// exist when the grid and parameter setup further down runs.
				boardTypeSetting = new ElectricBoardTypeSetting();
				boardManagementInfo = new ElectricBoardManagementInfo();
				mainLineManagementInfo = new ElectricMainLineManagementInfo();
				backupMainLineManagementInfo = new ElectricMainLineManagementInfo();
				wireManagementInfos = new ElectricWireManagementInfos();
				backupWireManagementInfos = new ElectricWireManagementInfos();
				mainLineRows = new List<MainLineRow>();
				mainLineDisplayRows = new List<MainLineRow>();
				wireRows = new List<WireRow>();
				wireDisplayRows = new List<WireRow>();
				elBoards = null;
				circuitTypeSetting = null;
				circuitTypeList = new ValueList();
				remarkHistory = new List<string>();
				format = "0.0m";
				isNonUserValueChanged = false;
				isRowMoving = false;
				isComboBoxUpdating = false;
				copyAreaRowIndex = -1;
				copyAreaRowCount = -1;
				copyAreaColumnIndex = -1;
				copyAreaColumnCount = -1;
				// 分電盤管理情報に分電盤種別設定への参照を設定する
				boardManagementInfo.SetReferenceBoardTypeSetting( boardTypeSetting );
				// InitializeComponent sets FormBorderStyle to None. The Sizable assignment below
				// must come after it, or the designer value would win.
				InitializeComponent();
				// 画面描画時間短縮化対策として、デフォルトフォントを設定する。
				DpiHelper.SetupDefaultFont( this );
				// 全画面で使用するフォームのみサイズ変更が可能にしておく必要がある
				FormBorderStyle = FormBorderStyle.Sizable;
				// データグリッドビューを初期化する
				InitializeMainLineDataGridView();
				// Both grid setups run after InitializeComponent, because that is where the grid
				// controls are created.
				InitializeWireDataGridView();
				// ダイアログパラメータを読み込む
				LoadDialogParameters();
				isElectricWireManagementDialogConstructed = true;
			} finally {
				// Reached when any step above threw. The finally block releases the form's
				// resources, and because nothing catches the exception, it still propagates to the
				// caller.
				if ( !isElectricWireManagementDialogConstructed ) { // コンストラクタ呼び出し失敗!
					base.Dispose( true ); // ダイアログリソースを解放する
				}
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		private void DisposeManagedResources ()
		{
			// components may be null when the designer created no container-owned components, so
			// it is checked before disposing. Dispose (ElectricWireManagementDialogWire.cs) calls this.
			if ( components != null ) {
				components.Dispose();
			}
		}

		/// <summary>
		/// Designer-style layout. It creates every control, applies localized text and geometry
		/// from the resource manager under each control's name, and attaches event handlers. Grid
		/// BeginInit and SuspendLayout calls at the top are paired with EndInit and ResumeLayout at
		/// the bottom, so layout runs once at the end instead of after each property change.
		/// </summary>
		private void InitializeComponent ()
		{
			// Looks up resources by control name (or "$this" for the form) in the resources
			// attached to this dialog type.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ElectricWireManagementDialog ) );
			this.label1 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonInsert = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
			this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
			this.wireDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.buttonPreview = new System.Windows.Forms.Button();
			this.buttonAddEntities = new System.Windows.Forms.Button();
			this.buttonSelectRoutes = new System.Windows.Forms.Button();
			this.comboBoxElBoard = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFloor = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxRemark = new ValleLia.Forms.Controls.ValueBox();
			this.buttonElectricBoardManagement = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.mainLineTabPage = new System.Windows.Forms.TabPage();
			this.valueBoxLengthType = new ValleLia.Forms.Controls.ValueBox();
			this.mainLineDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.wireTabPage = new System.Windows.Forms.TabPage();
			this.buttonSaveExcel = new System.Windows.Forms.Button();
			this.buttonLoadExcel = new System.Windows.Forms.Button();
			this.buttonAutoRouting = new System.Windows.Forms.Button();
			( (System.ComponentModel.ISupportInitialize)( this.wireDataGridView ) ).BeginInit();
			this.tabControl.SuspendLayout();
			this.mainLineTabPage.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.mainLineDataGridView ) ).BeginInit();
			this.wireTabPage.SuspendLayout();
			this.SuspendLayout();
			//
			// label1
			//
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			//
			// buttonCancel
			//
			resources.ApplyResources( this.buttonCancel, "buttonCancel" );
			// With DialogResult set and CancelButton pointing here (set further down), both a
			// click and the Esc key close a modal dialog with Cancel.
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// buttonOK
			//
			resources.ApplyResources( this.buttonOK, "buttonOK" );
			// No Click handler is attached, so a click closes a modal dialog with DialogResult.OK
			// through the button's DialogResult alone.
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			//
			// buttonInsert
			//
			resources.ApplyResources( this.buttonInsert, "buttonInsert" );
			this.buttonInsert.Name = "buttonInsert";
			this.buttonInsert.UseVisualStyleBackColor = true;
			this.buttonInsert.Click += new System.EventHandler( this.buttonInsert_Click );
			//
			// buttonDelete
			//
			resources.ApplyResources( this.buttonDelete, "buttonDelete" );
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler( this.buttonDelete_Click );
			//
			// buttonDown
			//
			resources.ApplyResources( this.buttonDown, "buttonDown" );
			this.buttonDown.ButtonImageKey = "ArrowDown";
			this.buttonDown.FlatStyle = false;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.ShowImage = true;
			this.buttonDown.ShowText = false;
			// FlatButton raises ButtonClick, so the arrow buttons subscribe to that event rather
			// than Click.
			this.buttonDown.ButtonClick += new System.EventHandler( this.buttonDown_Click );
			//
			// buttonUp
			//
			resources.ApplyResources( this.buttonUp, "buttonUp" );
			this.buttonUp.ButtonImageKey = "ArrowUp";
			this.buttonUp.FlatStyle = false;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.ShowImage = true;
			this.buttonUp.ShowText = false;
			this.buttonUp.ButtonClick += new System.EventHandler( this.buttonUp_Click );
			//
			// wireDataGridView
			//
			resources.ApplyResources( this.wireDataGridView, "wireDataGridView" );
			// The user cannot add or delete grid rows directly, so row count changes come only
			// from code such as the button handlers.
			this.wireDataGridView.AllowUserToAddRows = false;
			this.wireDataGridView.AllowUserToDeleteRows = false;
			this.wireDataGridView.AllowUserToResizeRows = false;
			this.wireDataGridView.DisplayDisabled = false;
			// Vertical drag auto-fill is enabled, and the fill is delivered to
			// wireDataGridView_DragAutoFill.
			this.wireDataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Vertical;
			this.wireDataGridView.Name = "wireDataGridView";
			this.wireDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.wireDataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler( this.wireDataGridView_DragAutoFill );
			this.wireDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler( this.wireDataGridView_CellValueChanged );
			this.wireDataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler( this.wireDataGridView_EditingControlShowing );
			this.wireDataGridView.SelectionChanged += new System.EventHandler( this.wireDataGridView_SelectionChanged );
			//
			// buttonPreview
			//
			resources.ApplyResources( this.buttonPreview, "buttonPreview" );
			this.buttonPreview.Name = "buttonPreview";
			this.buttonPreview.UseVisualStyleBackColor = true;
			this.buttonPreview.Click += new System.EventHandler( this.buttonPreview_Click );
			//
			// buttonAddEntities
			//
			resources.ApplyResources( this.buttonAddEntities, "buttonAddEntities" );
			this.buttonAddEntities.Name = "buttonAddEntities";
			this.buttonAddEntities.UseVisualStyleBackColor = true;
			this.buttonAddEntities.Click += new System.EventHandler( this.buttonAddEntities_Click );
			//
			// buttonSelectRoutes
			//
			resources.ApplyResources( this.buttonSelectRoutes, "buttonSelectRoutes" );
			this.buttonSelectRoutes.Name = "buttonSelectRoutes";
			this.buttonSelectRoutes.UseVisualStyleBackColor = true;
			this.buttonSelectRoutes.Click += new System.EventHandler( this.buttonSelectRoutes_Click );
			//
			// comboBoxElBoard
			//
			resources.ApplyResources( this.comboBoxElBoard, "comboBoxElBoard" );
			this.comboBoxElBoard.Name = "comboBoxElBoard";
			this.comboBoxElBoard.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// All three filter combo boxes share one SelectedIndexChanged handler.
			this.comboBoxElBoard.SelectedIndexChanged += new System.EventHandler( this.comboBox_SelectedValueChanged );
			//
			// comboBoxFloor
			//
			resources.ApplyResources( this.comboBoxFloor, "comboBoxFloor" );
			this.comboBoxFloor.Name = "comboBoxFloor";
			this.comboBoxFloor.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxFloor.SelectedIndexChanged += new System.EventHandler( this.comboBox_SelectedValueChanged );
			//
			// comboBoxRemark
			//
			resources.ApplyResources( this.comboBoxRemark, "comboBoxRemark" );
			this.comboBoxRemark.Name = "comboBoxRemark";
			this.comboBoxRemark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxRemark.SelectedIndexChanged += new System.EventHandler( this.comboBox_SelectedValueChanged );
			//
			// buttonElectricBoardManagement
			//
			resources.ApplyResources( this.buttonElectricBoardManagement, "buttonElectricBoardManagement" );
			this.buttonElectricBoardManagement.Name = "buttonElectricBoardManagement";
			this.buttonElectricBoardManagement.UseVisualStyleBackColor = true;
			this.buttonElectricBoardManagement.Click += new System.EventHandler( this.buttonElectricBoardManagement_Click );
			//
			// tabControl
			//
			resources.ApplyResources( this.tabControl, "tabControl" );
			// Page order here fixes the tab indices: mainLineTabPage becomes 0 and wireTabPage
			// becomes 1, as the tab constants expect.
			this.tabControl.Controls.Add( this.mainLineTabPage );
			this.tabControl.Controls.Add( this.wireTabPage );
			this.tabControl.Name = "tabControl";
			// The dialog opens on the main-line tab, so MainLineMode reads true until the
			// selection changes.
			this.tabControl.SelectedIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler( this.tabControl_SelectedIndexChanged );
			//
			// mainLineTabPage
			//
			resources.ApplyResources( this.mainLineTabPage, "mainLineTabPage" );
			this.mainLineTabPage.Controls.Add( this.valueBoxLengthType );
			this.mainLineTabPage.Controls.Add( this.mainLineDataGridView );
			this.mainLineTabPage.Name = "mainLineTabPage";
			this.mainLineTabPage.UseVisualStyleBackColor = true;
			//
			// valueBoxLengthType
			//
			resources.ApplyResources( this.valueBoxLengthType, "valueBoxLengthType" );
			// Two entries are loaded from resources, and SelectedIndex = 1 picks the second. The
			// handler is attached only afterwards, so this initial selection does not raise
			// valueBoxLengthType_SelectedIndexChanged.
			this.valueBoxLengthType.Items.Add( resources.GetString( "valueBoxLengthType.Items" ) );
			this.valueBoxLengthType.Items.Add( resources.GetString( "valueBoxLengthType.Items1" ) );
			this.valueBoxLengthType.Name = "valueBoxLengthType";
			this.valueBoxLengthType.SelectedIndex = 1;
			this.valueBoxLengthType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxLengthType.SelectedIndexChanged += new System.EventHandler( this.valueBoxLengthType_SelectedIndexChanged );
			//
			// mainLineDataGridView
			//
			resources.ApplyResources( this.mainLineDataGridView, "mainLineDataGridView" );
			this.mainLineDataGridView.AllowUserToAddRows = false;
			this.mainLineDataGridView.AllowUserToDeleteRows = false;
			this.mainLineDataGridView.AllowUserToResizeRows = false;
			this.mainLineDataGridView.DisplayDisabled = false;
			// Same row rules and vertical drag auto-fill as the wire grid, with main-line
			// handlers.
			this.mainLineDataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Vertical;
			this.mainLineDataGridView.Name = "mainLineDataGridView";
			this.mainLineDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.mainLineDataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler( this.mainLineDataGridView_DragAutoFill );
			this.mainLineDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler( this.mainLineDataGridView_CellValueChanged );
			this.mainLineDataGridView.SelectionChanged += new System.EventHandler( this.mainLineDataGridView_SelectionChanged );
			//
			// wireTabPage
			//
			resources.ApplyResources( this.wireTabPage, "wireTabPage" );
			this.wireTabPage.Controls.Add( this.wireDataGridView );
			this.wireTabPage.Name = "wireTabPage";
			this.wireTabPage.UseVisualStyleBackColor = true;
			//
			// buttonSaveExcel
			//
			resources.ApplyResources( this.buttonSaveExcel, "buttonSaveExcel" );
			this.buttonSaveExcel.Name = "buttonSaveExcel";
			this.buttonSaveExcel.UseVisualStyleBackColor = true;
			this.buttonSaveExcel.Click += new System.EventHandler( this.buttonSaveExcel_Click );
			//
			// buttonLoadExcel
			//
			resources.ApplyResources( this.buttonLoadExcel, "buttonLoadExcel" );
			this.buttonLoadExcel.Name = "buttonLoadExcel";
			this.buttonLoadExcel.UseVisualStyleBackColor = true;
			this.buttonLoadExcel.Click += new System.EventHandler( this.buttonLoadExcel_Click );
			//
			// buttonAutoRouting
			//
			resources.ApplyResources( this.buttonAutoRouting, "buttonAutoRouting" );
			this.buttonAutoRouting.Name = "buttonAutoRouting";
			this.buttonAutoRouting.UseVisualStyleBackColor = true;
			this.buttonAutoRouting.Click += new System.EventHandler( this.buttonAutoRouting_Click );
			//
			// ElectricWireManagementDialog
			//
			resources.ApplyResources( this, "$this" );
			// Scaling follows the display DPI.
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			// Windows Forms stacks controls in the order they are added, so the buttons and combo
			// boxes added first sit above tabControl, which is added last.
			this.Controls.Add( this.buttonAutoRouting );
			this.Controls.Add( this.buttonLoadExcel );
			this.Controls.Add( this.buttonSaveExcel );
			this.Controls.Add( this.buttonElectricBoardManagement );
			this.Controls.Add( this.comboBoxRemark );
			this.Controls.Add( this.comboBoxFloor );
			this.Controls.Add( this.comboBoxElBoard );
			this.Controls.Add( this.buttonSelectRoutes );
			this.Controls.Add( this.buttonAddEntities );
			this.Controls.Add( this.buttonPreview );
			this.Controls.Add( this.buttonDown );
			this.Controls.Add( this.buttonUp );
			this.Controls.Add( this.buttonDelete );
			this.Controls.Add( this.buttonInsert );
			this.Controls.Add( this.buttonOK );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.tabControl );
			// Overridden to Sizable by the constructor right after InitializeComponent returns.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			// The form receives key events before the focused control does.
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "ElectricWireManagementDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			( (System.ComponentModel.ISupportInitialize)( this.wireDataGridView ) ).EndInit();
			this.tabControl.ResumeLayout( false );
			this.mainLineTabPage.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize)( this.mainLineDataGridView ) ).EndInit();
			this.wireTabPage.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		/// <summary>
		/// Plain accessor for the action field, with no side effects.
		/// </summary>
		public ElectricWireManagementDialogAction CurrentAction {
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// 幹線モードフラグ
		/// </summary>
		public bool MainLineMode {
			// GC.KeepAlive(this) after the control access keeps the dialog reachable until the tab
			// index has been read.
			get {
				bool isMainLineMode = tabControl.SelectedIndex == MainLineTabIndex;
				GC.KeepAlive( this );
				return isMainLineMode;
			}
			set {
				// Assigning false selects the wire tab, because the dialog has only these two
				// modes. A change of SelectedIndex raises tabControl_SelectedIndexChanged.
				if ( value ) { // 幹線タブを選択する
					tabControl.SelectedIndex = MainLineTabIndex;
				} else { // 配線タブを選択する
					tabControl.SelectedIndex = WireTabIndex;
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// Mirror of MainLineMode: WireMode = true has the same effect as MainLineMode = false.
		/// </summary>
		public bool WireMode {
			get {
				bool isWireMode = tabControl.SelectedIndex == WireTabIndex;
				GC.KeepAlive( this );
				return isWireMode;
			}
			set {
				if ( value ) { // 配線タブを選択する
					tabControl.SelectedIndex = WireTabIndex;
				} else { // 幹線タブを選択する
					tabControl.SelectedIndex = MainLineTabIndex;
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 分電盤種別設定
		/// </summary>
		public ElectricBoardTypeSetting BoardTypeSetting {
			get {
				// Returns a clone, so changes by the caller do not reach the instance
				// boardManagementInfo refers to.
				ElectricBoardTypeSetting setting = boardTypeSetting.Clone();
				GC.KeepAlive( this );
				return setting;
			}
			set {
				// Copies into the existing instance instead of replacing the field, preserving the
				// reference set with SetReferenceBoardTypeSetting.
				boardTypeSetting.Copy( value );
				GC.KeepAlive( this );
			}
		}

		public ElectricBoardManagementInfo BoardManagementInfo {
			get {
				// Returns a clone, so the caller's copy is detached from the dialog's working
				// data.
				ElectricBoardManagementInfo info = boardManagementInfo.Clone();
				GC.KeepAlive( this );
				return info;
			}
			set {
				// Unlike the main-line and wire setters, this keeps no backup, but it still
				// rebuilds the main-line rows so the grid reflects the new board data.
				boardManagementInfo.Copy( value );
				UpdateMainLineRows();
			}
		}

		public ElectricMainLineManagementInfo MainLineManagementInfo {
			get {
				ElectricMainLineManagementInfo info = mainLineManagementInfo.Clone();
				GC.KeepAlive( this );
				return info;
			}
			set {
				// The working and backup copies receive the same value. The length type is updated
				// before the rows are rebuilt, and the rows are rebuilt last.
				mainLineManagementInfo.Copy( value );
				backupMainLineManagementInfo.Copy( value );
				UpdateMainLineLengthType();
				UpdateMainLineRows();
			}
		}

		public ElectricWireManagementInfos WireManagementInfos {
			get {
				ElectricWireManagementInfos infos = wireManagementInfos.Clone();
				GC.KeepAlive( this );
				return infos;
			}
			set {
				// Fills the working and backup copies from the same value, then rebuilds the wire
				// rows.
				wireManagementInfos.Copy( value );
				backupWireManagementInfos.Copy( value );
				UpdateWireRows();
			}
		}

		/// <summary>
		/// This and the following properties up to ElWireLayers store and return the assigned value
		/// as given, with no copying and no side effects.
		/// </summary>
		public Colors Colors {
			get { return colors; }
			set { colors = value; }
		}

		public PatternsEx Patterns {
			get { return patterns; }
			set { patterns = value; }
		}

		public Widths Widths {
			get { return widths; }
			set { widths = value; }
		}

		public List<Purpose> Purposes {
			get { return purposes; }
			set { purposes = value; }
		}

		public Dictionary<uint, PartsSubSet> PartsSubSetDictionary {
			get { return partsSubSetDictionary; }
			set { partsSubSetDictionary = value; }
		}

		public StringCollection UsedLayerNames {
			get { return usedLayerNames; }
			set { usedLayerNames = value; }
		}

		public List<string> LayerGroupNames {
			get { return layerGroupNames; }
			set { layerGroupNames = value; }
		}

		public HashSet<uint> UsedExternalIDs {
			get { return usedExternalIDs; }
			set { usedExternalIDs = value; }
		}

		public List<Layer> ElWireLayers {
			get { return wireLayers; }
			set { wireLayers = value; }
		}

		/// <summary>
		/// Assigning the same list reference again returns at once. Otherwise, five columns (start
		/// and end on the main-line grid; board, start and end on the wire grid) show dropdown
		/// buttons only when the new list holds at least one entry. A list with one board shows
		/// them; null or an empty list hides them.
		/// </summary>
		public List<FacilityEntity> ElBoards {
			get { return elBoards; }
			set {
				if ( elBoards == value ) return;

				elBoards = value;

				var srcColumn = mainLineDataGridView.Columns[MainLineStartColumnIndex] as DataGridViewCustomTextColumn;
				var dstColumn = mainLineDataGridView.Columns[MainLineEndColumnIndex] as DataGridViewCustomTextColumn;
				var contentColumn0 = wireDataGridView.Columns[WireElBoardColumnIndex] as DataGridViewCustomTextColumn;
				var startColumn = wireDataGridView.Columns[WireStartColumnIndex] as DataGridViewCustomTextColumn;
				var endColumn = wireDataGridView.Columns[WireEndColumnIndex] as DataGridViewCustomTextColumn;

				if ( ( value != null ) && ( value.Count >= 1 ) ) {
					srcColumn.ShowDropDownButton = true;
					dstColumn.ShowDropDownButton = true;
					contentColumn0.ShowDropDownButton = true;
					startColumn.ShowDropDownButton = true;
					endColumn.ShowDropDownButton = true;
				} else {
					srcColumn.ShowDropDownButton = false;
					dstColumn.ShowDropDownButton = false;
					contentColumn0.ShowDropDownButton = false;
					startColumn.ShowDropDownButton = false;
					endColumn.ShowDropDownButton = false;
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// The list is cleared before the null check, so assigning null leaves an empty
		/// circuit-type list. Otherwise it gets one entry per ElectricCircuitType member in enum
		/// order, pairing the setting's name for that member with the member's name string. For
		/// example, an enum with three members yields three entries.
		/// </summary>
		public ElectricCircuitTypeSetting CircuitTypeSetting {
			get { return circuitTypeSetting; }
			set {
				circuitTypeSetting = value;
				circuitTypeList.Clear();
				if ( value == null ) return;

				var values = Enum.GetValues( typeof( ElectricCircuitType ) );
				foreach ( var value1 in values ) {
					ElectricCircuitType value2 = (ElectricCircuitType)value1;
					string text = circuitTypeSetting.get_Name( value2 );
					circuitTypeList.Add( text, value2.ToString() );
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// フロア高さ設定
		/// </summary>
		public FloorHeightSetting FloorHeightSetting {
			// Plain accessors for the floor height, article mark and construct division settings,
			// stored as given.
			get { return floorHeightSetting; }
			set { floorHeightSetting = value; }
		}

		/// <summary>
		/// 記号位置情報
		/// </summary>
		public ArticleMarkSetting ArticleMarkSetting {
			get { return articleMarkSetting; }
			set { articleMarkSetting = value; }
		}

		/// <summary>
		/// 施工区分情報
		/// </summary>
		public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting {
			get { return constructDivisionSetting; }
			set { constructDivisionSetting = value; }
		}
	}
}
