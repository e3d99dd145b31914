/*
 * Declares the parts search dialog, a Windows Forms dialog that lists parts with thumbnails, a
 * property grid and a grid of search conditions. The constructor builds the controls, sets the
 * loading and arrow images, stores the command and key, and prepares empty history lists, a page
 * index and a thread-safe dictionary for search results. If any constructor step throws, the
 * form's base resources are disposed before the exception leaves. The fields keep separate
 * databases, image stores and settings for system, user and maker sources, along with task,
 * cancellation and queue state for background searching and image creation. DisposeComponents
 * releases the container of designer components.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;
using DialogResult = System.Windows.Forms.DialogResult;
using Image = System.Drawing.Image;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// パーツ検索ダイアログのクラス
    /// </summary>
    public partial class PartsSearchDialog : Form, ValleLia.Forms.IMoveFocusByEnterKey
    {
        #region コントロール

        /// <summary>
        /// Its DefaultImage is set to the large loading animation in the constructor, so items
        /// whose thumbnails are not ready yet show that animation.
        /// </summary>
        private ValleLia.Forms.Controls.PartsListView partsListView;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.PictureBox thumbnailPictureBox;
        private ValleLia.Forms.Controls.SplitContainer mainSplitContainer;
        private ValleLia.Forms.Controls.DataGridView propertiesDataGridView;
        private System.Windows.Forms.GroupBox samePartsReplaceGroupBox;
        private System.Windows.Forms.RadioButton selectPartsReplaceRadioButton;
        private System.Windows.Forms.RadioButton samePartsReplaceRadioButton;
        private ValleLia.Forms.Controls.Label pageLabel;
        private System.Windows.Forms.Label completeLabel;
        private System.Windows.Forms.Label resultCountLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label runningLabel;
        /// <summary>
        /// Shows the small loading animation loaded in the constructor.
        /// </summary>
        private System.Windows.Forms.PictureBox progressPictureBox;
        private ValleLia.Forms.Controls.ValueBox keywordValueBox;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.DataGridView conditionDataGridView;
        private ValleLia.Forms.Controls.ValueBox columnCountValueBox;
        private ValleLia.Forms.Controls.FlatButton prevEntityButton;
        private ValleLia.Forms.Controls.FlatButton nextEntityButton;
        private ValleLia.Forms.Controls.FlatButton searchButton;
        private ValleLia.Forms.Controls.FlatButton settingButton;
        private ValleLia.Forms.Controls.FlatButton addKeywordButton;
        private ValleLia.Forms.Controls.FlatButton addConditionButton;
        private ValleLia.Forms.Controls.FlatButton deleteConditionButton;
        private ValleLia.Forms.Controls.FlatButton displayModeButton;
        /// <summary>
        /// Filled from Application.OtherImages using a fixed key in the constructor.
        /// </summary>
        private System.Windows.Forms.PictureBox arrowPictureBox;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyValueColumn;
        private ValleLia.Forms.Controls.FlatButton clearButton;
        private System.Windows.Forms.ContextMenuStrip propertyContextMenu;
        private System.Windows.Forms.ToolStripMenuItem allCopyContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nameCopyContextMenuItem;
        private System.Windows.Forms.ToolStripMenuItem valueCopyContextMenuItem;
        /// <summary>
        /// Starts as null, and DisposeComponents disposes it only after checking that it is not
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region フィールド

        /// <summary>
        /// 条件グリッドの条件名列インデックス。
        /// </summary>
        private static int ConditionNameColumnIndex;

        /// <summary>
        /// 条件グリッドの条件値列インデックス。
        /// </summary>
        private static int ConditionValueColumnIndex;

        /// <summary>
        /// 条件グリッドの条件値種別列インデックス。
        /// </summary>
        private static int ConditionTypeColumnIndex;

        /// <summary>
        /// 条件名、条件値の履歴のリストの上限数。
        /// </summary>
        private static int MaxHistoryCount;

        /// <summary>
        /// 条件値種別の名称。
        /// </summary>
        private static readonly string[] ConditionTypeNames;

        /// <summary>
        /// コマンドオブジェクト。
        /// </summary>
        private Command command;

        /// <summary>
        /// 操作を識別するキー。
        /// </summary>
        private string parameterKey;

        /// <summary>
        /// パーツ検索データベースのオブジェクト。
        /// </summary>
        private PartsSearchDatabase partsSearchDatabaseSystemJP;
        /// <summary>
        /// System sources have one database per language (JP, CN, EN), while user and maker sources
        /// are split into local and sharing databases instead.
        /// </summary>
        private PartsSearchDatabase partsSearchDatabaseSystemCN;
        private PartsSearchDatabase partsSearchDatabaseSystemEN;
        private PartsSearchDatabase partsSearchDatabaseUserLocal;
        private PartsSearchDatabase partsSearchDatabaseMakerLocal;
        private PartsSearchDatabase partsSearchDatabaseUserSharing;
        private PartsSearchDatabase partsSearchDatabaseMakerSharing;

        /// <summary>
        /// イメージ格納のオブジェクト。
        /// </summary>
        private ImageStore imageStoreSystemJP;
        /// <summary>
        /// Each image store pairs with the database field of the same suffix.
        /// </summary>
        private ImageStore imageStoreSystemCN;
        private ImageStore imageStoreSystemEN;
        private ImageStore imageStoreUserLocal;
        private ImageStore imageStoreMakerLocal;
        private ImageStore imageStoreUserSharing;
        private ImageStore imageStoreMakerSharing;

        /// <summary>
        /// メモリ格納用の部品帳のオブジェクト。
        /// </summary>
        private PartsSheets loadPartsSheetsSystem;
        /// <summary>
        /// Unlike the databases and image stores, the system sheets are held in one field with no
        /// language variants.
        /// </summary>
        private PartsSheets loadPartsSheetsUserLocal;
        private PartsSheets loadPartsSheetsMakerLocal;
        private PartsSheets loadPartsSheetsUserSharing;
        private PartsSheets loadPartsSheetsMakerSharing;

        /// <summary>
        /// 前回値の設定情報のオブジェクト。
        /// </summary>
        private SettingsProvider previousValuesMachineJP;
        /// <summary>
        /// Machine and parametric previous values each have one object per language, but user parts
        /// have a single object.
        /// </summary>
        private SettingsProvider previousValuesMachineCN;
        private SettingsProvider previousValuesMachineEN;
        private SettingsProvider previousValuesUserParts;
        private SettingsProvider previousValuesParametricJP;
        private SettingsProvider previousValuesParametricCN;
        private SettingsProvider previousValuesParametricEN;

        /// <summary>
        /// 検索履歴のオブジェクトのリスト。
        /// </summary>
        private List<SearchHistory> searchHistories;

        /// <summary>
        /// 条件名の履歴のリスト。
        /// </summary>
        private List<string> conditionNameHistories;

        /// <summary>
        /// 条件値の履歴のリスト。
        /// </summary>
        private List<string> conditionValueHistories;

        /// <summary>
        /// 置き換えのためにダイアログを開いた際の検索履歴。
        /// </summary>
        private SearchHistory searchHistoryByReplace;

        /// <summary>
        /// 置き換えのためにダイアログを開いた際に指定された集約部品グループのキーのリスト。
        /// </summary>
        private List<string> aggregateGroupKeysByReplace;

        /// <summary>
        /// エンティティのプロパティ情報のリスト。
        /// </summary>
        private List<List<KeyValuePair<string, string>>> entityProperties;

        /// <summary>
        /// エンティティの集約部品グループキーのリスト。
        /// </summary>
        private List<string> entityAggregateGroupKeys;

        /// <summary>
        /// エンティティの画像のリスト。
        /// </summary>
        private List<Image> entityImages;

        /// <summary>
        /// 現在のページのインデックス。
        /// </summary>
        private int pageIndex;

        /// <summary>
        /// 画像生成用のタスク。
        /// </summary>
        private Task imageCreateTask;

        /// <summary>
        /// 画像生成用のキャンセルトークン。
        /// </summary>
        private CancellationTokenSource imageCreateCancelTokenSource;

        /// <summary>
        /// エンティティ項目の画像を生成する際に作業対象として保持しておくキューのオブジェクト。
        /// </summary>
        private BlockingCollection<ImageCreateArgs> entityImageCreateQueue;

        /// <summary>
        /// パーツ項目の画像を生成する際に作業対象として保持しておくキューのオブジェクト。
        /// </summary>
        private BlockingCollection<ImageCreateArgs> partsImageCreateQueue;

        /// <summary>
        /// 検索処理のタスク。
        /// </summary>
        private Task searchTask;

        /// <summary>
        /// 検索完了通知処理のタスク。
        /// </summary>
        private Task searchCompletedTask;

        /// <summary>
        /// 検索処理のキャンセルトークン。
        /// </summary>
        private CancellationTokenSource searchCancelTokenSource;

        /// <summary>
        /// 実行中の検索処理の引数。
        /// </summary>
        private SearchArgs currentSearchArgs;

        /// <summary>
        /// パーツデータベースから検索された情報を格納するコンカレントディクショナリオブジェクト。
        /// </summary>
        private ConcurrentDictionary<string, SearchItem> searchItems;

        /// <summary>
        /// 配光データのパネル。
        /// </summary>
        private LightDistributionDataPanel lightPanel;

        private SpotPartsTreeLanguage spotPartsTreeLanguage;

        private bool stateFlag;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="command">コマンドオブジェクト</param>
        /// <param name="parameterKey">操作を識別するキー</param>
        public PartsSearchDialog(Command command, string parameterKey)
        {
            // Becomes true only after every setup step has finished, so the finally block can tell
            // whether construction failed partway.
            var success = false;
            try
            {
                // Controls must exist first, because the later steps assign images to the picture
                // boxes and the list view and would throw NullReferenceException while those
                // fields were still null.
                InitializeComponent();
                InitializeDataGridView();

                // Runs after the controls are built, so the default font is applied to a form that
                // already holds its controls.
                Application.DpiHelper.SetupDefaultFont(this);

                const string arrowPictureKey = "Cmd.Parts.PartsSearchDialog.Arrow";
                // The key is a constant, so every dialog instance takes the same arrow image from
                // the shared image collection.
                arrowPictureBox.Image = Application.OtherImages[arrowPictureKey];

                // The relative path starts with a backslash because it is appended directly to the
                // images directory. For example, a directory of X gives X\96\loading_small.gif.
                string path_Small = @"\96\loading_small.gif";
                progressPictureBox.Image = LoadImage(Application.Directories.Images.Others + path_Small, true);
                string path_Large = @"\96\loading_large.gif";
                partsListView.DefaultImage = LoadImage(Application.Directories.Images.Others + path_Large, true);

                // The command and key are stored only after the controls and images are set up, so
                // a failure in those steps leaves them unassigned on a form that is being
                // disposed.
                this.command = command;
                this.parameterKey = parameterKey;

                // The value 20 sets only the starting capacity, so the lists can still grow past
                // 20 entries. Any limit on history length is held separately in MaxHistoryCount.
                searchHistories = new List<SearchHistory>(20);
                conditionNameHistories = new List<string>(20);
                conditionValueHistories = new List<string>(20);

                // -1 lies outside every zero-based page index, so it marks that no result page is
                // shown yet.
                pageIndex = -1;

                // A ConcurrentDictionary allows entries to be added and read from several threads
                // without an outer lock, which suits the separate search and image tasks kept in
                // the fields.
                searchItems = new ConcurrentDictionary<string, SearchItem>();

                // Set as the last statement, so any earlier exception leaves it false.
                success = true;
            }
            finally
            {
                // base.Dispose(true) calls Form's own Dispose(bool) directly and skips any
                // override in this class. The half-built form's handles are released, and the
                // original exception then continues to the caller.
                if (!success)
                    base.Dispose(true);
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// コンポーネントを破棄する。
        /// </summary>
        private void DisposeComponents()
        {
            // components can still be null here, since its field starts as null, so it is checked
            // before use.
            if (components != null)
                components.Dispose();
            // Keeps the dialog reachable until this point, so it cannot be finalized while its
            // components are still being disposed.
            GC.KeepAlive(this);
        }
        #endregion
    }
}
