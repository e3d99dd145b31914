/*
 * Builds and prepares a dialog that links cells of a spreadsheet view to properties. The
 * constructor runs InitializeComponent, then uses the laid-out button positions and DPI to set
 * minimum sizes, creates the empty collections, sets button images, and fills and restores the
 * type combobox. It then wires the spreadsheet view's events, saves the result grid's colours and
 * restores two saved options. If any of this throws, the partly built form is disposed and the
 * exception is passed on. DisposeComponents disposes the component container when it exists.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities;
using static ValleLia.Drawing.Layouts;
using System.Linq;
using System.Collections.Concurrent;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;

namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Controls the constructor uses right after InitializeComponent, by reading their
        /// positions or setting their images, so each of those must exist by then.
        /// </summary>
        private System.Windows.Forms.Button buttonCellRange;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private DataLinkSpreadsheetGearView spreadsheetGearView;
        private System.Windows.Forms.Button buttonRemoveAttrItem;
        private System.Windows.Forms.Button buttonFlushCellRange;
        private ValleLia.Forms.Controls.FlatButton flatButtonZoomUp;
        private ValleLia.Forms.Controls.FlatButton flatButtonZoomDown;
        private System.Windows.Forms.Panel panelZoom;
        private System.Windows.Forms.TrackBar trackBarZoom;
        private ValleLia.Forms.Controls.FlatButton flatButtonValue;
        private System.Windows.Forms.Label labelOperationMsg;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Label labelDir;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonVerticalDir;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonHorizontalDir;
        private System.Windows.Forms.Panel panelDir;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxTypes;
        private ValleLia.Forms.Controls.FlatButton dropDownButtonOption;
        private ValleLia.Forms.Controls.HelpIcon helpIconType;
        private System.Windows.Forms.Button buttonSettingCopy;
        private ValleLia.Forms.Controls.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panelSearch;
        private ValleLia.Forms.Controls.FlatButton flatButtonSearch;
        private ValleLia.Forms.Controls.ValueBox comboBoxSearchMethod;
        private ValleLia.Forms.Controls.FlatButton flatButtonTerget;
        private ValleLia.Forms.Controls.FlatButton flatButtonKeyword;
        private ValleLia.Forms.Controls.ValueBox textBoxSearchWord;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label3;
        private ValleLia.Forms.Controls.FlatButton flatButtonOrder;
        private ValleLia.Forms.Controls.FlatButton flatButtonKey;
        private ValleLia.Forms.Controls.DataGridView dataGridViewResult;
        private System.Windows.Forms.Panel searchEntityIncrementPanel;
        private System.Windows.Forms.Button buttonDecrement;
        private System.Windows.Forms.Label searchEntityCount;
        private System.Windows.Forms.Button buttonIncrement;
        private ValleLia.Forms.Controls.Label labelCount;
        private System.Windows.Forms.DataGridViewImageColumn ColumnKey;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCell;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCategory;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnValue;
        private System.Windows.Forms.Panel panelSplit1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton flatButtonHiddenCells;
        private ValleLia.Forms.Controls.FlatButton buttonItemSpuit;
        private ValleLia.Forms.Controls.FlatButton buttonItemDown;
        private ValleLia.Forms.Controls.FlatButton buttonItemUp;
        private ValleLia.Forms.Controls.FlatButton buttonItemDelete;
        private ValleLia.Forms.Controls.FlatButton buttonItemEdit;
        private ValleLia.Forms.Controls.FlatButton buttonItemAdd;
        private ValleLia.Forms.Controls.FlatButton buttonItemAddFromList;
        private ValleLia.Forms.Controls.FlatButton flatButtonChartSetting;
        /// <summary>
        /// Container for components, disposed by DisposeComponents only when it is not null.
        /// </summary>
        private IContainer components;

        public Command Command;
        /// <summary>
        /// Holds the five type labels the constructor sets before it calls UpdateTypeItemCombobox.
        /// </summary>
        private string[] typeItems;
        private string excelFileName;
        /// <summary>
        /// Created empty in the constructor, so it is non-null once construction succeeds.
        /// </summary>
        private List<String> keyPropertyIDs;
        private DataLinkExcelSetting setting;
        private bool propertyIDSelectNextMode;
        /// <summary>
        /// Maps a string key to its list of value mappings; created empty in the constructor.
        /// </summary>
        private Dictionary<string, List<DataLinkValueMapping>> valueMappingDict;
        private DataLinkMarkerComments markerComments;
        /// <summary>
        /// Maps a string key to one image setting; created empty in the constructor, like the other
        /// collections.
        /// </summary>
        private Dictionary<string, DataLinkImageSetting> imageSettingDict;
        /// <summary>
        /// Is use floor?
        /// </summary>
        private bool isUseFloor;
        /// <summary>
        /// Is the room floor from the drawing?
        /// </summary>
        private bool isRoomFloorFromDrawing;
        /// <summary>
        /// This value specifies whether the dialog box is an arrangement mode dialog box for the parts.
        /// </summary>
        private bool isPartsArrangementMode;
        /// <summary>
        /// Is drawing marker design mode?
        /// </summary>
        private bool isDrawingMarkerDesignMode;
        /// <summary>
        /// Is skip dir click event?
        /// </summary>
        private bool isSkipDirClickEvent;
        /// <summary>
        /// Is in setting.
        /// </summary>
        private bool isInSetting;
        /// <summary>
        /// Is show static item warning?
        /// </summary>
        bool isShowStaticItemWarning;
        /// <summary>
        /// Is show added sheets warning?
        /// </summary>
        bool isShowAddedSheetsWarning;

        /// <summary>
        /// ComboBoxで表示する項目名とPropertyIDの対応表
        /// </summary>
        List<string> propertyItemsForComboBox;
        /// <summary>
        /// ComboBoxで表示するItemsのPropertyItemNameでの選択アイテムを、PropertyItemNameからIndexを引けるように持つ変数
        /// </summary>
        int selectedPropertyItemsForComboBox;

        string helpTopic;
        /// <summary>
        /// セル領域を選択した後に表示されるセル塗りや文字フォント等の細編集ダイアログ
        /// </summary>
        private DataLinkDefineExcelPropertySettingDialog spuitingDialog;
        /// <summary>
        /// プロパティ選択の設定データ詰め込み用
        /// </summary>
        private DataLinkExcelPropertySelectData propertySelectData;
        /// <summary>
        /// 属性項目リスト
        /// </summary>
        private List<PropertyIDItem> addPropertyIDItems;
        /// <summary>
        /// スポイトを配置したプロパティ項目
        /// </summary>
        private	string spuitKey;
        /// <summary>
        /// セル選択結果リスト表示管理
        /// </summary>
        private DataLinkDefineExcelDialog.DataGridViewResultManager dgvResultManager;
        private string dgvImageKey;
        private System.Drawing.Rectangle dgvImageRect;

        /// <summary>編集用具種情報</summary>
        private ValleLia.Tools.ElectricBoardTypeSetting elBoardSetting;
        /// <summary>
        /// 内線情報
        /// </summary>
        private DataLinkElBoardLinkDialog elBoardLinkDialog;
        /// <summary>現在の値書式</summary>
        private DataLinkElBoardLink elBoardLink;


        /// <summary>書き込みセルの情報</summary>
        private DataLinkCellLength wkCellLength;
        /// <summary>待避用の書き込みセルの情報</summary>
        private DataLinkCellLength backupCellLength;

        /// <summary>
        /// 項目順を保持する構造体
        /// </summary>
        private DataLinkValueOrder valueOrder;

        /// <summary>
        /// マーカー順を保持する構造体
        /// </summary>
        private DataLinkDrawingMarkerOrder markerOrder;

        /// <summary>
        /// 紐付け設定
        /// </summary>
        private DataLinkSetting dataLinkSetting;
        /// <summary>
        /// ドローイング紐付け設定
        /// </summary>
        private string dataLinkTypeName;
        #region プロパティ選択側
        /// <summary>
        /// 検索結果が無効か。
        /// </summary>
        private bool isDirtySearchResult;
        /// <summary>
        /// 検索結果
        /// </summary>
        private DataLinkSearchResults searchResults;
        /// <summary>
        /// 検索のプロパティidのHashset
        /// </summary>
        private HashSet<string> searchResultsPropertyIDs;
        /// <summary>
        /// 検索結果のエンティティのリスト
        /// </summary>
        private DbEntitiesDictionary searchEntities;
        /// <summary>
        /// 親チャートで配置対象になった要素
        /// </summary>
        private DbEntitiesDictionary markerTargetEntitiesDict;
        #endregion
        /// <summary>配置時に表示する拾い出し項目があるか</summary>
        private int displayPartsInfoIndex;
        /// <summary>配置項目の取得オプションとして拾い出し追加オプションを使う</summary>
        private bool initializeAddPartsPropertyInfoOnly;
        /// <summary>配置時初期化で使われる更新前の設定情報</summary>
        private bool initializeLoadBeforeSetting;
        /// <summary>検索ボタン押下で開いたかどうかのフラグ。ドローイングの配置ダイアログを見やすくするなどのために使用。</summary>
        private bool isShownWithSearch;
        /// <summary>
        /// プロパティID名と、項目の中心とサイズていると、画像の情報。
        /// </summary>
        private PropertyIDToCellsInfo propIDToCellsInfo;

        #region 画面表示の更新を抑制するdataGridViewResultメンバ変数バックアップ用
        /// <summary>
        /// Read from dataGridViewResult in the constructor right after InitializeComponent and the
        /// font setup, and before the result manager is created, so they hold the grid's look at
        /// that point.
        /// </summary>
        private System.Drawing.Color dgvBackgroundColor;
        private System.Drawing.Color dgvDefaultCellStyleBackColor;
        private System.Drawing.Color dgvDefaultCellStyleForeColor;
        private System.Drawing.Color dgvColumnHeadersDefaultCellStyleBackColor;
        private System.Drawing.Color dgvColumnHeadersDefaultCellStyleForeColor;
        private bool dgvEnableHeadersVisualStyles;
        #endregion

        /// <summary>
        /// ドローイング紐付け設定の外部プロパティリスト
        /// </summary>
        private ValleLia.Tools.LoadedExternalPropertyNames loadedExternalPropertyNames;

        /// <summary>
        /// ユーザー定義属性
        /// </summary>
        private CustomPropertySettings customPropertySettings;

        /// <summary>
        /// The constructor does not create this dictionary, so it stays null until something
        /// assigns it.
        /// </summary>
        private Dictionary<string, StringCollection> cachePropValues;

        public DataLinkDefineExcelDialog()
        {
            // Every setup step is inside this try so that a failure anywhere disposes the form
            // instead of leaving a half-built one.
            try
            {
                InitializeComponent();
                // Set after InitializeComponent, so this overrides whatever border style the
                // designer layout gave.
                FormBorderStyle = FormBorderStyle.Sizable;
                // Runs before the size calculations below, which read control positions and use
                // DpiHelper.
                Application.DpiHelper.SetupDefaultFont(this);

                //下にある操作メニューボタンが表示されなくなるのを防止する
                int minHeight = Application.DpiHelper.ToDevice(260) + SystemInformation.CaptionHeight;
                // Width and height both go through DpiHelper.ToDevice. The caption height is added
                // after conversion, so it is not scaled a second time.
                MinimumSize = new Size(Application.DpiHelper.ToDevice(1094), minHeight);

                // Gap between the spuit button's right edge and the right edge of its parent; for
                // example, a parent width of 600 and Right of 560 gives 40.
                int rightHideArea = (buttonItemSpuit.Parent.Width) - buttonItemSpuit.Right;
                // Adds the gap between the add-from-list and add buttons to the right gap, then
                // subtracts the up button's left; for example, Add.Left 100 and AddFromList.Right
                // 90 give 10, plus 40 is 50, and minus Up.Left 30 gives 20.
                int bottonAreaFirstGroupSize = (buttonItemAdd.Left - buttonItemAddFromList.Right) + rightHideArea - buttonItemUp.Left;
                // Continuing the example, a delete button Right of 200 gives 200 + 20 = 220.
                int bottonAreaSecondGroupSize = buttonItemDelete.Right + bottonAreaFirstGroupSize;
                // Continuing the example, 560 + 220 = 780 is the width the first panel needs to
                // show its buttons.
                int bottonAreaSecondBaseline = buttonItemSpuit.Right + bottonAreaSecondGroupSize;

                // The splitter cannot make the first panel narrower than this value; these
                // positions are read once here and are not recomputed if the layout changes later.
                splitContainer.Panel1MinSize = bottonAreaSecondBaseline;

                // All collections start empty, not null, so later code can add to them directly.
                setting = new DataLinkExcelSetting();
                valueMappingDict = new Dictionary<string, List<DataLinkValueMapping>>();
                imageSettingDict = new Dictionary<string, DataLinkImageSetting>();
                keyPropertyIDs = new List<String>();
                propertyItemsForComboBox = new List<string>();
                // Starts at -1, the usual index for no selection, until an item is chosen.
                selectedPropertyItemsForComboBox = -1;

                // Cmd.Drawing.DataLink.BaseLine = セルを指定
                string groupName = "Cmd.Drawing.DataLink.BaseLine";
                // Each image is looked up in Application.LargeImages by the group name; the same
                // variable is reused for all four buttons.
                buttonCellRange.Image = Application.LargeImages[groupName];
                // Cmd.Drawing.DataLink.AttrItem = 紐付け項目を追加
                groupName = "Cmd.Drawing.DataLink.AttrItem";
                buttonFlushCellRange.Image = Application.LargeImages[groupName];
                // Cmd.Drawing.DataLink.Remove = 解除
                groupName = "Cmd.Drawing.DataLink.Remove";
                buttonRemoveAttrItem.Image = Application.LargeImages[groupName];
                // Cmd.Drawing.DataLink.Clear = 全解除
                groupName = "Cmd.Drawing.DataLink.Clear";
                buttonClear.Image = Application.LargeImages[groupName];
                // These must be assigned before UpdateTypeItemCombobox on the next line runs.
                typeItems = new[] { "値のセルを指定",
                                    "値のセルを指定(値変換)",
                                    "固定文字のセルを指定",
                                    "器具数のセルを指定",
                                    "盤の項目を指定" };
                // Must run before the saved selection is restored, so the combobox has its items
                // when Selected is set.
                UpdateTypeItemCombobox();
                string paramName = "CmdPanel.DataLinkDefineExcelDialog.Type";
                // The saved type is an integer index read with 0 as the fallback argument.
                flatComboBoxTypes.Selected = Application.Parameters.GetInt32(paramName, 0);

                // The tracker overlap and the range frame move overlap share one handler, while
                // the cell frame move overlap uses a separate one.
                spreadsheetGearView.MouseWheel += SpreadsheetGearView_MouseWheel;
                spreadsheetGearView.BeforeAttrItemRemoving += SpreadsheetGearView_BeforeAttrItemRemoving;
                spreadsheetGearView.AttrItemRemoved += SpreadsheetGearView_AttrItemRemoved;
                spreadsheetGearView.StaticItemCreated += SpreadsheetGearView_StaticTextCreated;
                spreadsheetGearView.OverlappedByTracker += SpreadsheetGearView_OverlappedRangeFrames;
                spreadsheetGearView.OverlappedByRangeFrameMove += SpreadsheetGearView_OverlappedRangeFrames;
                spreadsheetGearView.OverlappedByCellFrameMove += SpreadsheetGearView_OverlappedFrames;
                spreadsheetGearView.FrameMoved += SpreadsheetGearView_FrameMoved;
                spreadsheetGearView.EndFrameResize += SpreadsheetGearView_EndFrameResize;
                spreadsheetGearView.BeginCellEdit += SpreadsheetGearView_BeginCellEdit;
                spreadsheetGearView.EndCellEdit += SpreadsheetGearView_EndCellEdit;
                spreadsheetGearView.RequestCellEditInProtect += SpreadsheetGearView_RequestCellEditInProtect;

                #region 画面表示の更新を抑制するdataGridViewResult設定バックアップ
                // Taken before the result manager is built, so the values come from the grid as
                // laid out rather than from any change the manager might make.
                dgvBackgroundColor = dataGridViewResult.BackgroundColor;
                dgvDefaultCellStyleBackColor = dataGridViewResult.DefaultCellStyle.BackColor;
                dgvDefaultCellStyleForeColor = dataGridViewResult.DefaultCellStyle.ForeColor;
                dgvColumnHeadersDefaultCellStyleBackColor = dataGridViewResult.ColumnHeadersDefaultCellStyle.BackColor;
                dgvColumnHeadersDefaultCellStyleForeColor = dataGridViewResult.ColumnHeadersDefaultCellStyle.ForeColor;
                dgvEnableHeadersVisualStyles = dataGridViewResult.EnableHeadersVisualStyles;
                #endregion
                // The manager is given both the result grid and the spreadsheet view, so it is
                // created only after both exist.
                dgvResultManager = new DataLinkDefineExcelDialog.DataGridViewResultManager(dataGridViewResult, spreadsheetGearView);


                string paramNameIsDirLeftRight = "CmdPanel.DataLinkDefineExcelDialog.IsDirLeftRight";
                // Restored only after the view, its events and the result manager are in place;
                // the fallback is false when no value is stored.
                IsDirLeftRight = Application.Parameters.GetBoolean(paramNameIsDirLeftRight, false);

                string paramNameShowHiddenCells = "CmdPanel.DataLinkDefineExcelDialog.ShowHiddenCells";
                // Also restored last, with false as the fallback argument.
                ShowHiddenCells = Application.Parameters.GetBoolean(paramNameShowHiddenCells, false);
                // Keeps the form reachable until the end of setup.
                GC.KeepAlive(this);
            }
            catch { base.Dispose(true); throw; }
        }

        /// <summary>
        /// Releases the component container; the rest of the form's disposal is not done here.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            // Keeps the form reachable until the container has been disposed.
            GC.KeepAlive(this);
        }
    }
}
