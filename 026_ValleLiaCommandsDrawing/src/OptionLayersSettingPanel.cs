/*
 * A user control for editing drawing layer settings in a grid. Its constructor builds the designer
 * controls and fixes the panel's minimum size. It then creates empty containers for parts subsets
 * and purposes, seeding the purpose order from the application's purpose list, and takes colors,
 * widths and patterns from application settings. Next it sets the on-screen order of the ten grid
 * columns from the index constants and gives each column a Tag. Last it creates a backup settings
 * provider, runs InitializeMember and hooks the grid's editing-control event.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using SpreadsheetGear;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Databases;
using Colors = ValleLia.Tools.Colors;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Layout = ValleLia.Drawing.Layout;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
    {
        public const int GroupTabIndex = 3;

        #region コントロール
        private DataGridViewTextBoxColumn searchEntityColumn;
        private DataGridViewTextBoxColumn searchPointColumn;
        private FlatButton createLayerButton;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private ContextMenuStrip dataGridViewContextMenuStrip;
        private ToolStripMenuItem editLayerMenuItem;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem CopyToolStripMenuItem;
        private ToolStripMenuItem PastetoolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem ArchitectrueToolStripMenuItem;
        private ToolStripMenuItem AirDuctToolStripMenuItem;
        private ToolStripMenuItem AirPipeToolStripMenuItem;
        private ToolStripMenuItem SanitaryPipeToolStripMenuItem;
        private ToolStripMenuItem ExtinctionToolStripMenuItem;
        private ToolStripMenuItem ElectricToolStripMenuItem;
        private ToolStripMenuItem GeneralToolStripMenuItem;
        private ToolStripMenuItem GasToolStripMenuItem;
        private ToolStripMenuItem ToolStripMenuItemGroup;
        private FlatRadioButton radioButtonGeneral;
        private FlatRadioButton radioButtonArchitecture;
        private FlatRadioButton radioButtonFacility;
        private FlatRadioButton radioButtonGroup;
        private FlatRadioButton radioButtonAir;
        private FlatRadioButton radioButtonSanitary;
        private FlatRadioButton radioButtonElectric;
        private FlatButton buttonPlus;
        private FlatButton buttonMinus;
        private FlatButton buttonEditGroup;
        private FlatButton flatButtonDel;
        private ComboBoxWithHeadline comboBoxWithHeadline1;
        private Panel panel1;
        private GroupBox groupBox1;
        private ContextMenuStrip layerSetContextMenuStrip;
        private ToolStripMenuItem loadSetToolStripMenuItem;
        private ToolStripMenuItem saveSetToolStripMenuItem;
        private SplitFlatButton addSetButton;
        private ToolStripMenuItem copySetToolStripMenuItem;
        private ToolStripMenuItem editSetToolStripMenuItem;
        private ToolStripMenuItem deleteSetToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem sortSetToolStripMenuItem;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column9;
        private DataGridViewTextBoxColumn Column14;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column7;
        private DataGridViewTextBoxColumn Column16;
        private DataGridViewTextBoxColumn Column17;
        private DataGridViewTextBoxColumn Column12;
        #endregion

        private Dictionary<uint, ExternalItem> externalItems;
        private List<LayerItem> layerItems;
        private List<TabSetting> tabSettings;

        string folderKey1;

        #region メンバ変数
        LayerCreateItems layerCreateItems;    // 図面レイヤ情報
        UInt32Counter entityCounter;
        FolderItem rootFolder;
        FolderItem externalRootFolder;
        MaskItem allMask;
        List<MaskItem> layoutMasks;
        List<MaskItem> viewMasks;
        private MaskItem copyMask;
        MaskItem activeMask;
        bool updateDrawEntity;
        #endregion

        #region プロパティ
        public bool NotSaveLoadTreeState;

        /// <summary>
        /// 図面の色を保持する
        /// </summary>
        public Colors Colors;

        /// <summary>
        /// 図面の線種を保持する
        /// </summary>
        public Widths Widths;

        /// <summary>
        /// 図面のパターンを保持する
        /// </summary>
        public PatternsEx Patterns;

        /// <summary>
        /// 図面の様式を保持する
        /// </summary>
        public Layout Layout;

        // 以下は定義、実体の二つを保持する
        public PartsSubSetInfos partsSubSetInfos;
        public PartsSubSetOrder partsSubSetOrder;
        public PurposeInfos purposeInfos;
        public PurposeOrder purposeOrder;

        #endregion
        UInt32Collection deleteIDs;
        UInt32Collection updatePurposeIDs;
        /// <summary>
        /// These ten constants run 0 to 9 and are used in the constructor as DisplayIndex values,
        /// so the layer name column is leftmost and the CG color column is rightmost on screen.
        /// </summary>
        public const int NameColumnIndex = 0;
        public const int GroupNameColumnIndex = 1;      // レイヤ：グループ名
        public const int PurposeColumnIndex = 2;
        public const int PartsSubsetColumnIndex = 3;
        public const int ColorColumnIndex = 4;
        public const int WidthColumnIndex= 5;
        public const int PatternColumnIndex = 6;
        public const int CategoryColumnIndex = 7;
        public const int DivisionColumnIndex = 8;
        public const int CGColorColumnIndex = 9;
        private DataGridViewCell dropTargetCell;
        private Dictionary<int, int> columnMaxWidths;
        private CopyData copyData;
        private int currentTabIndex;
        /// <summary>
        /// Starts false for every new panel.
        /// </summary>
        private bool initializing = false;   // 初期化中かどうかを示すフラグ
        public  bool Exporting = false;        // 個別エクスポート中
        public bool Importing = false;        // 個別インポート中
        public bool ExportingAll = false;    // 全体エクスポート中
        PreviewKeyDownEventHandler previewKeyDownDelegate;
        bool noSelectionEvent = false;
        private PartsSheets sheets;
        private SettingsProvider backupSetting;
        private ILocalSettingsDialog parentDialog;


        /// <summary>
        /// Every column, menu and grid field used below is created by InitializeComponent, so that
        /// call has to stay first.
        /// </summary>
        public OptionLayersSettingPanel()
        {
            InitializeComponent();

            // This runs before the size is read on the next lines, so the minimum size taken
            // afterwards is the size after this font setup.
            Application.DpiHelper.SetupDefaultFont(this);

            // 現在のサイズを最小サイズにする
            var size = this.Size;
            // The panel can be enlarged from here but not made smaller than the size it has at
            // this point.
            this.MinimumSize = size;

            sheets = new PartsSheets();
            layerCreateItems = new LayerCreateItems();

            // The parts subset infos, parts subset order and purpose infos start out empty here,
            // while the purpose order is built from the application's purpose list.
            partsSubSetInfos = new PartsSubSetInfos();
            partsSubSetOrder = new PartsSubSetOrder();
            purposeInfos = new PurposeInfos();
            purposeOrder = new PurposeOrder(Application.PurposeList);

            // Colors and widths are assigned from the application's objects as they are, while
            // patterns are wrapped in a new PatternsEx built from the application's patterns.
            Colors = Application.ColorSettings.DisplayColors;
            Widths = Application.Widths;
            Patterns = new PatternsEx(Application.Patterns);

            // 列表示位置の設定
            this.Column1.DisplayIndex = NameColumnIndex;
            this.Column17.DisplayIndex = GroupNameColumnIndex;
            this.Column5.DisplayIndex = PurposeColumnIndex;
            this.Column9.DisplayIndex = PartsSubsetColumnIndex;
            this.Column14.DisplayIndex = ColorColumnIndex;
            this.Column6.DisplayIndex = WidthColumnIndex;
            this.Column7.DisplayIndex = PatternColumnIndex;
            this.Column12.DisplayIndex = CategoryColumnIndex;
            this.Column16.DisplayIndex = DivisionColumnIndex;
            this.Column4.DisplayIndex = CGColorColumnIndex;
            
            // 列ヘッダー名の設定
            this.Column1.Tag = "レイヤー名";
            // Each column's Tag is its key for sorting and for the hidden-column lists, not its
            // header text. The Tag stays with the column, whatever its display position.
            this.Column17.Tag = "区分";
            this.Column5.Tag = "用途";
            this.Column9.Tag = "材料";
            this.Column14.Tag = "色";
            this.Column6.Tag = "太さ";
            this.Column7.Tag = "線種";
            this.Column12.Tag = "ＣＧ色";
            this.Column16.Tag = "分類";
            this.Column4.Tag = "グループ";

            // The backup provider starts empty and is created before InitializeMember is called,
            // so it already exists when that method runs.
            backupSetting = new SettingsProvider();
            // Called only after the containers, the application-derived settings and the column
            // order and Tags have all been set up.
            InitializeMember();
            // 編集コントロール表示時のイベントハンドラを追加
            this.dataGridView.EditingControlShowing += dataGridView_EditingControlShowing;
        }
    }
}
