/*
 * A resizable Windows Forms layer-settings dialog, declared as a partial class, whose constructor
 * builds the form and then restores persisted layout values from Parameters: the main splitter
 * position, the thumbnail size and the purpose column width. It then fixes the grid's
 * left-to-right column order from the index constants, labels and freezes the leading columns, and
 * gives the mask tree its icons. Next it allocates the selection lists and layer-state store,
 * snapshots each column's starting width and creates the name-filter history. nw releases the
 * designer component container.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Web;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Drawing;
using static ValleLia.Application;
using SpreadsheetGear;
using SS = SpreadsheetGear.Shapes;
using EF=ValleLia.Entities.Facility;
using SG = System.Collections.Specialized;
using WF = System.Windows.Forms;
using System.Collections.Generic;
using Path = System.IO.Path;
using Stream = System.IO.Stream;
using File = System.IO.File;
using Point = ValleLia.Math.Point;
using DataTable = System.Data.DataTable;
using Colors = ValleLia.Tools.Colors;

namespace ValleLia.Commands.Drawing {
	public partial class LayersSettingDialog : WF.Form,IMoveFocusByEnterKey {
		/// <summary>
		/// Child controls, grid columns, menus and separators of the form, typed with the ValleLia
		/// control library or aliased Windows Forms types.
		/// </summary>
		ValleLia.Forms.Controls.DataGridView dataGridView;
		ValleLia.Forms.Controls.ExternalReferenceComboBox externalReferenceComboBox;
		ValleLia.Forms.Controls.FlatButton buttonEditGroup;
		ValleLia.Forms.Controls.FlatButton buttonMinus;
		ValleLia.Forms.Controls.FlatButton buttonPlus;
		ValleLia.Forms.Controls.FlatButton buttonSelectEntity;
		ValleLia.Forms.Controls.FlatButton createLayerButton;
		ValleLia.Forms.Controls.FlatButton flatButtonClearFilter;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp1;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp2;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp3;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp4;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp5;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp6;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp7;
		ValleLia.Forms.Controls.FlatButton flatButtonDisp8;
		ValleLia.Forms.Controls.FlatButton flatButtonDisplay;
		ValleLia.Forms.Controls.FlatButton flatButtonEtc;
		ValleLia.Forms.Controls.FlatButton flatButtonFilter;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint1;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint2;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint3;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint4;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint5;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint6;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint7;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint8;
		ValleLia.Forms.Controls.FlatButton flatButtonPaint;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint1;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint2;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint3;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint4;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint5;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint6;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint7;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint8;
		ValleLia.Forms.Controls.FlatButton flatButtonPrint;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch1;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch2;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch3;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch4;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch5;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch6;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch7;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch8;
		ValleLia.Forms.Controls.FlatButton flatButtonSearch;
		ValleLia.Forms.Controls.FlatButton layerMaskStatesStoreButton;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonAir;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonArchitecture;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonElectric;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonExternal;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonFacility;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonGeneral;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonGroup;
		ValleLia.Forms.Controls.FlatRadioButton radioButtonSanitary;
		ValleLia.Forms.Controls.HelpIcon helpIcon2;
		ValleLia.Forms.Controls.Label label1;
		ValleLia.Forms.Controls.LayerThumbnailListView listView;
		ValleLia.Forms.Controls.SplitContainer mainSplitContainer;
		ValleLia.Forms.Controls.SplitContainer splitContainer1;
		ValleLia.Forms.Controls.SplitFlatButton layerMaskStatesRestoreButton;
		ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonDelete;
		ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonExcelInOut;
		ValleLia.Forms.Controls.SplitFlatButton thumbnailButton;
		ValleLia.Forms.Controls.TreeView treeViewMask;
		ValleLia.Forms.Controls.ValueBox textBoxFilter;
		WF.Button cancelButton;
		WF.Button okButton;
		WF.CheckBox checkBoxHideNoEntity;
		WF.CheckBox checkBoxHideNoEntityFloor;
		WF.ContextMenuStrip contextMenuStripDelete;
		WF.ContextMenuStrip contextMenuStripEtc;
		WF.ContextMenuStrip contextMenuStripExcelInOut;
		WF.ContextMenuStrip dataGridViewContextMenuStrip;
		WF.ContextMenuStrip layerMaskStatesContextMenuStrip;
		WF.ContextMenuStrip maskContextMenuStrip;
		WF.ContextMenuStrip thumbnailContextMenuStrip;
		WF.DataGridViewImageColumn Column10;
		WF.DataGridViewImageColumn Column11;
		WF.DataGridViewImageColumn Column13;
		WF.DataGridViewImageColumn Column2;
		WF.DataGridViewImageColumn Column3;
		WF.DataGridViewTextBoxColumn Column12;
		WF.DataGridViewTextBoxColumn Column14;
		WF.DataGridViewTextBoxColumn Column15;
		WF.DataGridViewTextBoxColumn Column16;
		WF.DataGridViewTextBoxColumn Column17;
		WF.DataGridViewTextBoxColumn Column1;
		WF.DataGridViewTextBoxColumn Column4;
		WF.DataGridViewTextBoxColumn Column5;
		WF.DataGridViewTextBoxColumn Column6;
		WF.DataGridViewTextBoxColumn Column7;
		WF.DataGridViewTextBoxColumn Column8;
		WF.DataGridViewTextBoxColumn Column9;
		WF.DataGridViewTextBoxColumn searchEntityColumn;
		WF.DataGridViewTextBoxColumn searchPointColumn;
		WF.GroupBox groupBox3;
		WF.Label label10;
		WF.Label label2;
		WF.Label label4;
		WF.Label label5;
		WF.Label label6;
		WF.Label label7;
		WF.Label label8;
		WF.Label label9;
		WF.Label labelRedrawMask;
		WF.Panel mainSplitContainerPanel1;
		WF.Panel mainSplitContainerPanel2;
		WF.Panel panelFilter;
		WF.Panel splitContainer1InnerPanel1;
		WF.Panel splitContainer1Panel2;
		WF.ToolStripMenuItem AirDuctToolStripMenuItem;
		WF.ToolStripMenuItem AirPipeToolStripMenuItem;
		WF.ToolStripMenuItem ArchitectrueToolStripMenuItem;
		WF.ToolStripMenuItem CopyToolStripMenuItem;
		WF.ToolStripMenuItem ElectricToolStripMenuItem;
		WF.ToolStripMenuItem ExtinctionToolStripMenuItem;
		WF.ToolStripMenuItem GasToolStripMenuItem;
		WF.ToolStripMenuItem GeneralToolStripMenuItem;
		WF.ToolStripMenuItem MaskCopyToolStripMenuItem;
		WF.ToolStripMenuItem MaskDisplayReverseToolStripMenuItem;
		WF.ToolStripMenuItem MaskPasteToolStripMenuItem;
		WF.ToolStripMenuItem PastetoolStripMenuItem;
		WF.ToolStripMenuItem SanitaryPipeToolStripMenuItem;
		WF.ToolStripMenuItem StateReflectToolStripMenuItem;
		WF.ToolStripMenuItem StateRegisterToolStripMenuItem;
		WF.ToolStripMenuItem ToolStripMenuItemFloor;
		WF.ToolStripMenuItem ToolStripMenuItemGroup;
		WF.ToolStripMenuItem ToolStripMenuItemLoadMaster;
		WF.ToolStripMenuItem ToolStripMenuItemSaveMaster;
		WF.ToolStripMenuItem deleteMenuItem;
		WF.ToolStripMenuItem editFileToolStripMenuItem;
		WF.ToolStripMenuItem editLayerMenuItem;
		WF.ToolStripMenuItem excelToolStripMenuItem;
		WF.ToolStripMenuItem exportToolStripMenuItem;
		WF.ToolStripMenuItem importToolStripMenuItem;
		WF.ToolStripMenuItem layerMaskStatesClearMenuItem;
		WF.ToolStripMenuItem layerMaskStatesDeleteMenuItem;
		WF.ToolStripMenuItem setFloorHideToolStripMenuItem;
		WF.ToolStripMenuItem thumbnailLargeMenuItem;
		WF.ToolStripMenuItem thumbnailMediumMenuItem;
		WF.ToolStripMenuItem thumbnailSmallMenuItem;
		WF.ToolStripMenuItem toolStripMenuExcelIn;
		WF.ToolStripMenuItem toolStripMenuExcelOut;
		WF.ToolStripMenuItem toolStripMenuItemDeleteEmptyLayer;
		WF.ToolStripSeparator toolStripSeparator1;
		WF.ToolStripSeparator toolStripSeparator2;
		WF.ToolStripSeparator toolStripSeparator3;
		WF.ToolStripSeparator toolStripSeparator4;
		WF.ToolStripSeparator toolStripSeparator5;
		WF.ToolStripSeparator toolStripSeparator6;
		WF.ToolStripSeparator toolStripSeparator7;
		WF.ToolTip toolTip1;
		/// <summary>
		/// Container for non-visual designer components; stays null unless InitializeComponent
		/// assigns it, which is why nw checks it before disposing.
		/// </summary>
		System.ComponentModel.IContainer components = null;
		public bool Initializing = false;
		public Colors Colors = null;
		public Widths Widths = null;
		public PatternsEx Patterns = null;
		public LayersSetting Command = null;
		public Layout Layout = null;
		public List<EF.Purpose> Purposes = null;
		public Dictionary<UInt32,EF.Purpose> PurposesDic = null;
		public Dictionary<UInt32,EF.PartsSubSet> PartsSubSetDic = null;
		public PartsSubSetOrder PartsSubSetOrder = null;
		Dictionary<uint, ExternalItem> externalItems = null;
		Dictionary<string, ExternalGroupItem> externalGroups = null;
		List<LayerItem> layerItems = null;
		public bool NotSaveLoadTreeState = false;
		public uint StartUpExternalID = 0;
		public SG.StringCollection StartUpNames = null;
		public UInt32Collection SelectedLayerIDs = null;
		public UInt32CollectionDictionary SelectedExternalLayerIDs = null;
		List<TabSetting> tabSettings = null;
		public const int GroupTabIndex = 3;
		public const int AllExternalTabIndex = 7;
		/// <summary>
		/// Display positions for the grid columns, applied to DisplayIndex in the constructor;
		/// together they run 0 to 16 with no gaps, so the grid shows exactly these 17 columns in
		/// this order.
		/// </summary>
		public const int NameColumnIndex = 0;//０ 名称
		public const int DisplayColumnIndex = 1;//１ 表示
		public const int SearchColumnIndex = 2;//２ 検索
		public const int GroupNameColumnIndex = 3;//３ グループ名
		public const int PurposeColumnIndex = 4;//４ 用途
		public const int PartsSubsetColumnIndex = 5;//５ 部材
		public const int ColorColumnIndex = 6;//６ 色
		public const int WidthColumnIndex = 7;//７ 太さ
		public const int PatternColumnIndex = 8;//８ 線種
		public const int EntityCountColumnIndex = 9;//９ 要素数
		public const int FilenameColumnIndex = 10;//１０ ファイル名
		public const int CategoryColumnIndex = 11;//１１ 分類
		public const int DivisionColumnIndex = 12;//１２ 区分
		public const int PrintColumnIndex = 13;//１３ 印刷
		public const int PaintColumnIndex = 14;//１４ 塗り
		public const int CGColorColumnIndex = 15;//１５ CG
		public const int FloorColumnIndex = 16;//１６ フロア
		/// <summary>
		/// Default purpose (name) column width in logical units. It is the fallback when no width
		/// is stored, and its DPI-scaled value becomes the first entry of initColumnWidthList.
		/// </summary>
		public const int DefaultNameColumnWidth = 200;
		public bool Exporting = false;
		public bool Importing = false;
		public bool ExportingAll = false;
		string folderKey1 = null;
		public bool IsSetDirty = false;
		/// <summary>
		/// Column widths as they stand when construction finishes, stored by each column's
		/// collection index, not its display position; filled in the constructor.
		/// </summary>
		public int[] initColumnWidthList = null;
		Layers layers = null;
		UInt32Counter entityCounter = null;
		FolderItem rootFolder = null;
		FolderItem externalRootFolder = null;
		MaskItem allMask = null;
		List<MaskItem> layoutTabGroupMasks = null;
		List<MaskItem> layoutMasks = null;
		List<MaskItem> viewMasks = null;
		AllFloorMaskItem allFloorMask = null;
		List<LayoutTabGroupFloorMaskItem> layoutTabGroupFloorMasks = null;
		List<LayoutFloorMaskItem> layoutFloorMasks = null;
		List<ViewportFloorMaskItem> viewFloorMasks = null;
		MaskItem copyMask = null;
		MaskItem activeMask = null;
		List<MaskItem> selectedMasks = null;
		List<FloorMaskItem> selectedFloorMasks = null;
		LayerStateInfos stateInfos = null;
		Dictionary<int, LayerMaskStatesCollection> layerMaskStatesCollectionDictionary = null;
		Dictionary<uint, LayerMaskStatesCollection> layerMaskStatesCollectionExternalDictionary = null;
		bool updatedDrawEntityByLayerThumbnail = false;
		UInt32Dictionary replaceIDs = null;
		UInt32Collection deleteIDs = null;
		UInt32Collection updatePurposeIDs = null;
		WF.DataGridViewCell dropTargetCell = null;
		Dictionary<int, int> columnMaxWidths = null;
		LayerGroups layerGroups = null;
		CopyData copyData = null;
		int currentTabIndex = 0;
		bool selectLayerEntity = false;
		WF.PreviewKeyDownEventHandler previewKeyDownDelegate = null;
		bool noSelectionEvent = false;
		List<FloorCellCheckBoxPos> floorCellCheckBoxPosList = null;
		string[] usedFloors = null;
		string[] floors = null;
		bool suspendDataGridHide = false;
		bool shownInformation = false;
		bool skipClearTreeNodeChecked = false;
		bool skipChangeTreeNode = false;
		WF.TreeNode selectionBeginTreeNode = null;
		bool beforeShown = false;
		TextFilter textFilter = null;
		/// <summary>
		/// Remembers recent name-filter texts under the "Layers.NameFilterHistory" parameter key,
		/// created in the constructor with a limit argument of 20.
		/// </summary>
		TextFilterHistory textFilterHistory = null;
		public LayersSettingDialog() {
			InitializeComponent();
			// Set after InitializeComponent so it replaces whatever border style the designer code
			// gave the form.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			DpiHelper.SetupDefaultFont(this);
			// Both flags are raised before any grid or tree setup runs, so the whole constructor
			// runs with them set.
			beforeShown = true;
			suspendDataGridHide = true;
			{
				string key = "LayersSettingDialog.MainSplitterDistance";
				// Each persisted setting follows the same pattern: a fixed Parameters key, with
				// the control's current designer value as the fallback when nothing is stored.
				mainSplitContainer.SplitterDistance = Parameters.GetDots(key,mainSplitContainer.SplitterDistance);
			}
			{
				string key = "LayersSettingDialog.ThumbnailSizeType";
				// Falls back to the list view's current SizeType when the key holds no stored
				// value.
				listView.SizeType =Parameters.GetEnum<LayerThumbnailListView.ThumbnailSizeType >(key, listView.SizeType);
			}
			{
				string key = "LayersSettingDialog.Column1Width";
				// Unlike the two reads above, the fallback here is the constant default rather
				// than the designer width, so a missing key always gives the standard name-column
				// width.
				this.Column1.Width = Parameters.GetDots(key, DefaultNameColumnWidth, true);
			}
			// Assignments run in ascending DisplayIndex order, 0 through 16. Moving a column to
			// slot n only shifts columns already at n or beyond, so columns placed earlier keep
			// their slots. For example, once Column2 is at 0 and Column3 at 1, placing Column10 at
			// 2 cannot move them, and every column ends at its constant's position.
			this.Column2.DisplayIndex = NameColumnIndex;
			this.Column3.DisplayIndex = DisplayColumnIndex;
			this.Column10.DisplayIndex = SearchColumnIndex;
			this.Column11.DisplayIndex = GroupNameColumnIndex;
			this.Column1.DisplayIndex = PurposeColumnIndex;
			this.Column17.DisplayIndex = PartsSubsetColumnIndex;
			this.Column5.DisplayIndex = ColorColumnIndex;
			this.Column9.DisplayIndex = WidthColumnIndex;
			this.Column14.DisplayIndex = PatternColumnIndex;
			this.Column6.DisplayIndex = EntityCountColumnIndex;
			this.Column7.DisplayIndex = FilenameColumnIndex;
			this.Column12.DisplayIndex = CategoryColumnIndex;
			this.Column16.DisplayIndex = DivisionColumnIndex;
			this.Column13.DisplayIndex = PrintColumnIndex;
			this.Column4.DisplayIndex = PaintColumnIndex;
			this.Column15.DisplayIndex = CGColorColumnIndex;
			this.Column8.DisplayIndex = FloorColumnIndex;
			// Each column gets a Japanese label string as its Tag, kept apart from the HeaderText.
			Column2.Tag = "表示";
			Column3.Tag = "検索";
			Column10.Tag = "印刷";
			Column11.Tag = "塗り";
			Column1.Tag = "レイヤー名";
			Column17.Tag = "区分";
			Column5.Tag = "用途";
			Column9.Tag = "材料";
			Column14.Tag = "色";
			Column6.Tag = "太さ(単線/複線)";
			Column7.Tag = "線種(単線/複線)";
			Column12.Tag = "ＣＧ色";
			Column16.Tag = "分類";
			Column13.Tag = "フロア";
			Column4.Tag = "グループ";
			Column15.Tag = "ファイル名";
			Column8.Tag = "要素数";
			// These five columns occupy display positions 0 to 4, so freezing them pins everything
			// from the first column through the purpose column at the left edge while the rest
			// scroll horizontally.
			Column2.Frozen = true;
			Column3.Frozen = true;
			Column10.Frozen = true;
			Column11.Frozen = true;
			Column1.Frozen = true;
			// Stops the purpose column being dragged narrower than 50 logical units, converted to
			// device pixels for the current DPI.
			Column1.MinimumWidth = DpiHelper.ToDevice(50);
			// Builds 16-by-16 images for the mask tree; each image's index follows its position in
			// this argument order, from 0 for the first name to 3 for the last.
			treeViewMask.ImageList = SmallImages.CreateImageList(16,16,
								"file_reb"
								,"LayoutTabGroup"
								,"Layout"
								,"Viewport"
								);
			// Runs after the columns and image list are configured but before the editing handler
			// is attached and the working collections below are allocated.
			InitializeMember();
			// Subscribes to the grid's EditingControlShowing event so
			// dataGridView_EditingControlShowing runs each time a cell editor is shown.
			this.dataGridView.EditingControlShowing+=new WF.DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);
			stateInfos = new LayerStateInfos();
			selectedMasks = new List<MaskItem>();
			selectedFloorMasks = new List<FloorMaskItem>();
			// Sized from ColumnCount and filled in collection order. Widths are captured after the
			// stored purpose-column width was applied, so that column's entry reflects the
			// restored value.
			initColumnWidthList = new int[dataGridView.ColumnCount];
			int initColumnWidthIndex = 0;
			foreach(WF.DataGridViewColumn column in dataGridView.Columns) {
				initColumnWidthList[initColumnWidthIndex] =column.Width;
				initColumnWidthIndex++;
			}
			// Entry 0 is then overwritten with the device-pixel equivalent of
			// DefaultNameColumnWidth, whatever width the column at collection index 0 had just
			// been given.
			initColumnWidthList[0] = DpiHelper.ToDevice(DefaultNameColumnWidth);
			// Turning off wrapping keeps each column header to a single line regardless of label
			// length.
			dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = WF.DataGridViewTriState.False;
			string nameFilterKey = "Layers.NameFilterHistory";
			// Constructed after Parameters has supplied the other settings, and reads its history
			// under this key.
			textFilterHistory = new TextFilterHistory(Parameters,nameFilterKey,20);
			
			// Keeps the dialog object reachable by the garbage collector at least until this call
			// returns.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Disposes the designer component container when one was created and leaves it untouched
		/// when the field is still null; the form itself is not disposed here.
		/// </summary>
		void nw(){
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
