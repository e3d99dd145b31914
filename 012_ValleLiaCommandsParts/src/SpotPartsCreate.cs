/*
 * Sets up, runs and tears down a part-placement command. OnInitialize turns the command tokens
 * into a tab key and a sheet type, and may change the global sharing mode on the way. It then
 * resolves a tree path and a part ID from an explicit code in args[2], from saved parameters, or
 * from the single distinct part among the preselected entities, and passes them to Arg.SetDefault.
 * If no tree dialog matches, it reports the failure and returns false. Otherwise it settles the
 * command ID and builds the dialog, selectors, layer panel, command panel and rubber band. OnStart
 * uses those objects to open the dialog, and OnEnd saves values, releases locks and clears state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Commands.DWGdirect;
using Circle = ValleLia.Primitives.Circle;
using Rectangle = ValleLia.Primitives.Rectangle;

namespace ValleLia.Commands.Parts {
    /// <summary>部材配置</summary>
    public partial class SpotPartsCreate : Command {
        /// <summary>存在する機器リストの上限</summary>
        private const int MaxCount = 100;

        /// <summary>コマンドパネル</summary>
        private SpotPartsCreatePanel panel;

        /// <summary>ダイアログ</summary>
        private SpotPartsCreateDialog dialog;

        /// <summary>各タブの位置パネル</summary>
        private SpotPartsAlignmentPanel alignmentPanel;

        /// <summary>部材コードパネル</summary>
        private SpotPartsPartsCodePanel partsCodePanel;

        /// <summary>高さパネル</summary>
        private SpotPartsHeightPanel heightPanel;

        /// <summary>スプリンクラ設計タブの位置パネル　</summary>
        private SpotPartsCreateSprinklerDesignPanel sprinklerDesignPanel;

        /// <summary>設計記号タブの位置パネル</summary>
        private SpotPartsCreateDesignSymbolPanel designSymbolPanel;

        /// <summary>設計記号タブの高さ入力パネル</summary>
        private SpotPartsCreateDesignSymbolHeightPanel designSymbolHeightPanel;

        /// <summary>記号縮尺タブの位置パネル</summary>
        private SpotPartsCreateSymbolPanel symbolPanel;

        /// <summary>記号縮尺タブの隠線部分パネル</summary>
        private SpotPartsCreateSymbolHiddenLinePanel symbolHiddenLinePanel;

        /// <summary>高さ入力の状態</summary>
        private SpotPartsAlignmentPanel.SpotTypes spotType;

        /// <summary>スピーカー範囲設定パネル</summary>
        private SpotPartsSpeakerRangePanel speakerRangePanel;

        /// <summary>電気バッチボード盤タブの子盤パネル</summary>
        private SpotPartsCreateElBoardSubPanel elBoardSubPanel;

        /// <summary>照明配置タブのシミュレーション用拡散材パネル</summary>
        private SpotPartsCreateSimulationDiffuserPanel simulationDiffuserPanel;

        /// <summary>単一・複線パネル</summary>
        private SpotPartsSingleDoublePanel singleDoublePanel;

        /// <summary>配管接続パネル</summary>
        private PartsConnectPanel partsConnectPanel;

        /// <summary>範囲指定パネルのラバーバンド</summary>
        private RubberOfPrimitive rubberItem;

        /// <summary>右クリックメニュー（回転情報）</summary>
        private SpotPartsRotateControl contextControlRotate;

        /// <summary>右クリックメニュー（高さ）</summary>
        private SpotPartsHeightControl contextControlHeight;

        /// <summary>右クリックメニュー（置換テキスト）</summary>
        private SpotPartsReplacementTextControl contextControlReplacementText;

        /// <summary>右クリックメニュー（単一・複線）</summary>
        private SpotPartsSingleDoubleControl contextSingleDouble;

        /// <summary>右クリックメニュー（部材コード）</summary>
        private SpotPartsPartsCodeControl contextPartsCode;

        /// <summary>右クリックメニュー（照明配置タブのシミュレーション用拡散材）</summary>
        private SpotPartsCreateSimulationDiffuserControl contextSimulationDiffuser;

        /// <summary>右クリックメニュー（配管接続パネル）</summary>
        private PartsConnectPanel contextPartsConnectPanel;

        /// <summary>指定点の選択</summary>
        private SelectPoint cmdSelectPoint;

        /// <summary>指定点の選択（設計用部材コード） </summary>
        private SelectPoint cmdSelectPartsCodePoint;

        /// <summary>線分の選択</summary>
        private SelectLine cmdSelectLine;

        /// <summary>基準点選択</summary>
        private SelectPoint cmdSelectBasePoint;

        /// <summary>範囲選択</summary>
        private SelectPoint cmdSelectRangePoint;

        /// <summary>複数ポイント選択（スプレー類等）</summary>
        private MultiPoints multiPoints;

        /// <summary>選択点</summary>
        private SelectedPoint tempSelectedPoint;

        /// <summary>属性使用のビュー</summary>
        private Viewport tempViewport;

        /// <summary>新規登録前（保存確認無し）に削除した数量（椅子複数配置からの復帰処理に使用）</summary>
        private int lastFlushCount;

        /// <summary>部材選択時のフォーカス</summary>
        protected FacilityEntity fEntity = null;

        /// <summary>すべてのIDが同じかどうか</summary>
        private bool isAllIDMode = false;

        /// <summary>回転角度（入力値の保存用）</summary>
        private string anglePitchBak;

        /// <summary>作成候補とした渡り線</summary>
        private ChainedItem[] selectedChainedItems = null;

        /// <summary>作成候補とした経路</summary>
        private FacilityEntity[] selectedRoutes = null;

        /// <summary>反転作図するかどうか</summary>
        private bool flipVertical = false;

        /// <summary>コマンドの再起動をするかどうか</summary>
        private bool cmdRedirect = false;

        /// <summary>再表示をするかどうか</summary>
        private bool retryShowDlg = false;

        /// <summary>ダイアログの起動中にRibbonメニューをクリックしたときのリトライ時の強制的な送風逆転フラグ</summary>
        /// <remarks>部材配置ダイアログの起動中にRibbonメニューをクリックした場合、ダイアログを一回キャンセルして、再表示（リトライ）する仕様になっています。
        /// 再表示にて発生する flipVertical とは別に、送風種別を強制的に逆転させるフラグです。</remarks>
        private bool reverseAirVolume = false;

        /// <summary>部材配置を開始した直後のリボンページのインデックス</summary>
        /// <remarks>処理が終了したら元に戻す</remarks>
        private int startedRibbonSelectedIndex;

        /// <summary>範囲指定パネルで選択中にCtrlキーを押して、多角形で選択開始したかどうか</summary>
        private bool setRangePolygon = false;

        /// <summary>部材コード指定をする所属の始めの印を設けた移動を行ったかどうか</summary>
        private bool setPartsCode = false;

        /// <summary>☆多角形指定されたエリア</summary>
        private Polyline rubberPolygon;

        /// <summary>☆矩形指定されたエリア</summary>
        private Rectangle rubberRectangle;

        /// <summary>☆矩形指定されたエリア</summary>
        private Circle rubberCircle;

        /// <summary>全てのタブで基本設定の操作が終わったかどうか</summary>
        private bool finishAlignmentPanelSetting;

        /// <summary>設計記号付加情報入力パネル</summary>
        private DesignSymbolAddMarkPanel designSymbolAddMarkPanel = null;

        /// <summary>部材配置で使用される設定等</summary>
        public SpotPartsCommandArg Arg;

        /// <summary>照明配置「保安照明」のサブパネル</summary>
        private SpotPartsCreateIlluminationAreaSubDesignPanel emergencyLightingSubPanel;

        /// <summary>コマンドパネルの照明範囲リストの配置シンボル情報</summary>
        private EmergencyLightingItemList emergencyLightingItemList;

        /// <summary>部材配置「スピーカー範囲」のサブパネル</summary>
        private SpotPartsCreateSpeakerRangeSubDesignPanel speakerRangeSubPanel;

        /// <summary>部材データ名切替の表示ありかどうか</summary>
        private bool enabledLanguage;

        /// <summary>スプレー配置を行ったときのエラー</summary>
        /// <remarks>配置可能な個数を超えた際に使用される</remarks>
        private string addSpotError = null;

        /// <summary>照明の設定を保持する計算条件のダイアログ</summary>
        private IlluminationCalculationDialog calcDialogBak = null;

        /// <summary>機器番号リンクのエンティティ</summary>
        private MachineNumberLinked machineNumberEntity;

        /// <summary>選択した機器番号リンク</summary>
        private List<uint> machineNumberLinkedList;

        /// <summary>移動対象機器番号リンク</summary>
        private SelectedPoint machineNumberSelectedPoint;

        /// <summary>設計室名・場所選択で機器番号リンクに変更しているかどうか</summary>
        private bool isChangingCheckPlaceMachineNumberLinked = false;

        /// <summary>文字食い込みチェック時に保持する室名</summary>
        private string toolTipRoomName = null;

        /// <summary>鋼材レイヤ（初期名称）</summary>
        private const string SteelLayerInitialKey = @"機器器具\鋼材\";

        /// <summary>部材配置の設定</summary>
        protected SpotPartsCreateArg createArg;

        /// <summary>選択された点</summary>
        protected SelectedPoint cmdSelectedPoint;

        /// <summary>選択された点（設計用部材コード）</summary>
        private SelectedPoint cmdSelectedPartsCodePoint;

        /// <summary>最後に選択した項目の保存キー</summary>
        public const string KeyLastSelect = "Cmd.Parts.UserPartsCreate.LastSelect.";

        /// <summary>
        /// Only turns on EnabledUpdateAutoWiringHiddenLine. The dialog, selectors and panels are
        /// built later in OnInitialize, so those fields stay null until it succeeds.
        /// </summary>
        public SpotPartsCreate() {
            this.EnabledUpdateAutoWiringHiddenLine = true;
        }

        /// <summary>ダイアログ</summary>
        protected SpotPartsCreateDialog Dialog {
            // OnInitialize assigns the backing field and OnEnd closes the same instance.
            get { return dialog; }
            set { dialog = value; }
        }

        /// <summary>配置パネルのタイプが位置スプリンクラ指定かどうか</summary>
        /// <returns>配置パネルのタイプが位置(スプリンクラ)指定の場合 true それ以外  false</returns>
        protected bool IsSprinklerAlignmentPanel => ((SpotPartsAlignmentPanel.SpotTypes)createArg.SpotInfo.PanelTypeAlignment == SpotPartsAlignmentPanel.SpotTypes.SprinklerHeight);

        /// <summary>コマンド規定の処理部分で初期設定を行います。</summary>
        /// <param name="cmd">コマンド入力値</param>
        /// <param name="args">コマンドに続く引数</param>
        /// <param name="selectEntity">選択済みの物体</param>
        /// <returns>初期設定できたら true</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // Both start empty, and each branch below may overwrite them. Whatever they hold at
            // the end goes to Arg.SetDefault(path, id, "").
            string path = "";
            string id = "";

            // Arg is created in Normal mode with this command as owner. DlgFileType starts as
            // System and changes only when cmd[3] names a user, maker or design-symbol tab, or
            // when the resolved path starts with 単線記号[部材].
            this.Arg = new SpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes.Normal) {
                Command = this,
                DlgFileType = PartsSheetFileTypes.System,
                SelectedLanguage = Application.SpotPartsTreeLanguage
            };

            // cmd[3] is the optional tab key. Without it this whole block is skipped, so path
            // stays "" and DlgFileType stays System.
            if (3 < cmd.Length && cmd[3] != null) {
                // Runs first so that keys starting with TabElectricDesignSymbolUser or
                // TabDesignSymbolUser are rewritten into TabUserDesignSymbolSharing or
                // TabUserDesignSymbolLocal before the prefix tests below.
                this.OnInitialize_ConvertFrom2021Library(cmd, args);

                // User parts, maker parts and user design symbols follow the same rules. An "All"
                // key chooses sharing only when both SharingModeParts and EnabledSharingParts are
                // true. A bare or "Local" key forces local. A "Sharing" key uses sharing only when
                // it is enabled. cmd[3] is rewritten in place, so later tests see only the six
                // Local/Sharing keys. For example, "TabUserPartsAll" with sharing mode off gives
                // UserPartsForLocal, sets cmd[3] to "TabUserPartsLocal" and writes false to
                // SharingModeParts.
                if (cmd[3].StartsWith("TabUserParts")) {
                    if (cmd[3] == "TabUserPartsAll") {
                        // When both flags are true, the global SharingModeParts is left as it is.
                        // Every other outcome of an "All" key writes false to it, so this branch
                        // changes application-wide state.
                        if (Application.SharingSettings.SharingModeParts && Application.SharingSettings.EnabledSharingParts) {
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserPartsForSharing;
                            cmd[3] = "TabUserPartsSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserPartsForLocal;
                            cmd[3] = "TabUserPartsLocal";
                        }
                    } else if (cmd[3] == "TabUserParts" || cmd[3] == "TabUserPartsLocal") {
                        Application.SharingSettings.SharingModeParts = false;
                        this.Arg.DlgFileType = PartsSheetFileTypes.UserPartsForLocal;
                        cmd[3] = "TabUserPartsLocal";
                    } else if (cmd[3] == "TabUserPartsSharing") {
                        // An explicit sharing request turns SharingModeParts on globally when
                        // sharing is enabled. Otherwise it falls back to local and clears the
                        // mode.
                        if (Application.SharingSettings.EnabledSharingParts) {
                            Application.SharingSettings.SharingModeParts = true;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserPartsForSharing;
                            cmd[3] = "TabUserPartsSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserPartsForLocal;
                            cmd[3] = "TabUserPartsLocal";
                        }
                    }
                } else if (cmd[3].StartsWith("TabMakerParts")) {
                    // Same rules as the user-parts branch, applied to maker-part sheet types and
                    // keys.
                    if (cmd[3] == "TabMakerPartsAll") {
                        if (Application.SharingSettings.SharingModeParts && Application.SharingSettings.EnabledSharingParts) {
                            this.Arg.DlgFileType = PartsSheetFileTypes.MakerPartsForSharing;
                            cmd[3] = "TabMakerPartsSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.MakerPartsForLocal;
                            cmd[3] = "TabMakerPartsLocal";
                        }
                    } else if (cmd[3] == "TabMakerParts" || cmd[3] == "TabMakerPartsLocal") {
                        Application.SharingSettings.SharingModeParts = false;
                        this.Arg.DlgFileType = PartsSheetFileTypes.MakerPartsForLocal;
                        cmd[3] = "TabMakerPartsLocal";
                    } else if (cmd[3] == "TabMakerPartsSharing") {
                        if (Application.SharingSettings.EnabledSharingParts) {
                            Application.SharingSettings.SharingModeParts = true;
                            this.Arg.DlgFileType = PartsSheetFileTypes.MakerPartsForSharing;
                            cmd[3] = "TabMakerPartsSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.MakerPartsForLocal;
                            cmd[3] = "TabMakerPartsLocal";
                        }
                    }
                } else if (cmd[3].StartsWith("TabUserDesignSymbol")) {
                    // Same rules for user design symbols. After this chain, a key starting with
                    // TabDesignSymbol, or args[1] equal to 単線記号[部材], selects DesignSymbol. Because
                    // && binds tighter than ||, that args check needs at least two args, and the
                    // branch leaves SharingModeParts untouched.
                    if (cmd[3] == "TabUserDesignSymbolAll") {
                        if (Application.SharingSettings.SharingModeParts && Application.SharingSettings.EnabledSharingParts) {
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolForSharing;
                            cmd[3] = "TabUserDesignSymbolSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolForLocal;
                            cmd[3] = "TabUserDesignSymbolLocal";
                        }
                    } else if (cmd[3] == "TabUserDesignSymbol" || cmd[3] == "TabUserDesignSymbolLocal") {
                        Application.SharingSettings.SharingModeParts = false;
                        this.Arg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolForLocal;
                        cmd[3] = "TabUserDesignSymbolLocal";
                    } else if (cmd[3] == "TabUserDesignSymbolSharing") {
                        if (Application.SharingSettings.EnabledSharingParts) {
                            Application.SharingSettings.SharingModeParts = true;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolForSharing;
                            cmd[3] = "TabUserDesignSymbolSharing";
                        } else {
                            Application.SharingSettings.SharingModeParts = false;
                            this.Arg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolForLocal;
                            cmd[3] = "TabUserDesignSymbolLocal";
                        }
                    }
                } else if (cmd[3].StartsWith("TabDesignSymbol") || 1<args.Length && args[1] == "単線記号[部材]") {
                    // 設計記号のみ
                    this.Arg.DlgFileType = PartsSheetFileTypes.DesignSymbol;
                }

                // 共有部材が指定された場合
                if (Arg.DlgFileType == PartsSheetFileTypes.UserPartsForSharing
                    || Arg.DlgFileType == PartsSheetFileTypes.MakerPartsForSharing
                    || Arg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolForSharing) {
                    // 共有部材が有効で、再読込が必要な場合
                    if (Application.SharingSettings.EnabledSharingParts
                        && Application.SharingSettings.IsNeedReadParts()) {
                        // Only the three sharing sheet types reload, and only when sharing is
                        // enabled and IsNeedReadParts asks for it. The reset happens before the
                        // tree-path lookup below.
                        Application.ResetSpotPartsSharing();
                    }
                }
                // For keys containing "DesignSymbol", 単線記号[部材] becomes the hint passed to
                // FindInitTreePath. args[1] is used instead whenever it exists.
                string typeDesignSymbo = "";
                if (cmd[3].Contains("DesignSymbol")) {
                    typeDesignSymbo = "単線記号[部材]";
                }
                // cmd[4], when given, is both the lookup key and the stored CmdRibbonKey.
                // Otherwise the tab key itself is looked up.
                if (4 < cmd.Length) {
                    path = Arg.FindInitTreePath(cmd[4], (1 < args.Length) ? args[1] : typeDesignSymbo);
                    Arg.CmdRibbonKey = cmd[4];
                } else {
                    path = Arg.FindInitTreePath(cmd[3], (1 < args.Length) ? args[1] : typeDesignSymbo);
                }
                // FindInitTreePath may return null, so the test guards the StartsWith. A
                // design-symbol path found while the type is still System switches DlgFileType to
                // DesignSymbol.
                if (path != null) {
                    if (path.StartsWith("単線記号[部材]") && Arg.DlgFileType == PartsSheetFileTypes.System) {
                        Arg.DlgFileType = PartsSheetFileTypes.DesignSymbol;
                    }
                }
            }
            // Scratch string, used first for a saved path parameter and later for the failure
            // message.
            string line = "";
            // 部材IDが未指定の場合
            if (string.IsNullOrEmpty(id) && 3 < cmd.Length) {
                // Saved path and ID are restored only for the six normalized user, maker and
                // design-symbol keys, and only when the path resolved to the top-level 機器･器具[部材].
                if (cmd[3] == "TabUserPartsLocal" || cmd[3] == "TabMakerPartsLocal" || cmd[3] == "TabUserDesignSymbolLocal" || cmd[3] == "TabUserPartsSharing" || cmd[3] == "TabMakerPartsSharing" || cmd[3] == "TabUserDesignSymbolSharing") {
                    // パス指定がない場合
                    if (path == "機器･器具[部材]") {
                        // These two flags pick the parameter suffix under Arg.ParametersKey:
                        // UserDesignSymbolPath/ID, MakerPartsPath/ID, or otherwise
                        // UserPartsPath/ID.
                        bool isMakerPart = cmd[3].StartsWith("TabMaker");
                        bool isDesignSymbol = cmd[3].StartsWith("TabUserDesignSymbol");
                        // 機能別に保持するパスに、機器パス指定がある場合
                        if (isDesignSymbol) {
                            line = Application.Parameters.GetString(this.Arg.ParametersKey + ".UserDesignSymbolPath", path);
                        } else if (isMakerPart) {
                            line = Application.Parameters.GetString(this.Arg.ParametersKey + ".MakerPartsPath", path);
                        } else {
                            line = Application.Parameters.GetString(this.Arg.ParametersKey + ".UserPartsPath", path);
                        }
                        // A saved path is accepted only if it lies under 機器･器具[部材]; otherwise path
                        // stays at the top level. The saved ID below is read whether or not the
                        // path was accepted.
                        if (!string.IsNullOrEmpty(line) && line.StartsWith("機器･器具[部材]")) {
                            path = line;
                        }
                        // 機能別に保持するパーツコードがある場合
                        if (isDesignSymbol) {
                            id = Application.Parameters.GetString(this.Arg.ParametersKey + ".UserDesignSymbolID", "");
                        } else if (isMakerPart) {
                            id = Application.Parameters.GetString(this.Arg.ParametersKey + ".MakerPartsID", "");
                        } else {
                            id = Application.Parameters.GetString(this.Arg.ParametersKey + ".UserPartsID", "");
                        }
                    }
                }
            }
            // An explicit parts code in args[2] takes priority, and the preselected entities are
            // not consulted. Path and id are replaced only when the matching tree item has a
            // parent folder; otherwise the values found above remain.
            if (2 < args.Length) {
                // パーツコードを指定して本棚位置を特定する
                PartsID id1 = new PartsID(args[2]);
                var spotPartsTreeItem = this.OnInitialize_GetSpotPartsTreeItem(id1, null);
                if (spotPartsTreeItem != null) {
                    if (spotPartsTreeItem.Parent != null) {
                        path = spotPartsTreeItem.Parent.FullPath;
                        id = id1.FullID;
                    }
                }
            } else {
                // コマンドプレビューで先に部材選択が終わっていてる場合（リボンバーを含む）
                // 選択された物体から本棚位置を特定する(決定情報)
                int searchMode = 0;
                // searchMode 1 is used only for the three design-symbol sheet types. It makes the
                // entity lookup read DesignSymbolPartsID from design-symbol entities.
                switch (Arg.DlgFileType) {
                    case PartsSheetFileTypes.UserDesignSymbolForLocal:
                    case PartsSheetFileTypes.UserDesignSymbolForSharing:
                    case PartsSheetFileTypes.DesignSymbol: {
                            searchMode = 1;
                        }
                        break;
                }

                string partKey = null;
                // Yields a non-empty ID only when the preselected facility entities share exactly
                // one distinct ID; partKey receives that entity's sub key.
                string idStr = this.OnInitialize_GetSelectEntityPartsFullID(selectEntity, searchMode == 1, out partKey);

                if (!string.IsNullOrEmpty(idStr)) {
                    PartsID id1 = new PartsID(idStr);
                    var spotPartsTreeItem = this.OnInitialize_GetSpotPartsTreeItem(id1, partKey);
                    if (spotPartsTreeItem != null && spotPartsTreeItem.Parent != null) {
                        // For System and DesignSymbol, path is first cut to its first two
                        // segments. The found folder is then adopted only if it lies under that
                        // prefix. For example, "A\B\C" becomes "A\B", so an item in "A\B\D" is
                        // taken, while one in "A\X" leaves path as "A\B" and id unchanged. Other
                        // sheet types adopt the found folder unconditionally.
                        switch (Arg.DlgFileType) {
                            case PartsSheetFileTypes.System:
                            case PartsSheetFileTypes.DesignSymbol: {
                                    string[] splitLine = path.Split(new char[] { '\\' });
                                    if (2 < splitLine.Length) {
                                        string riben = splitLine[1];
                                        path = splitLine[0] + "\\" + riben;
                                    }
                                    if (spotPartsTreeItem.Parent.FullPath.StartsWith(path)) {
                                        path = spotPartsTreeItem.Parent.FullPath;
                                        id = id1.FullID;
                                    }
                                }
                                break;
                            default: {
                                    path = spotPartsTreeItem.Parent.FullPath;
                                    id = id1.FullID;
                                }
                                break;
                        }
                    } else if (id1.IsLpLuminousSheet() || id1.IsLpMachineSheet()) {
                        // （照明・機器の本来の）本棚ではないけど、部材IDがあるので更新する
                        string[] splitLine = path.Split(new char[] { '\\' });
                        // Lp luminous or machine IDs have no tree item, so only the ID is taken.
                        // Path is cut to its first segment when it has more than two segments:
                        // "A\B\C" becomes "A", while "A\B" is kept.
                        if (2 < splitLine.Length) {
                            path = splitLine[0];
                        }
                        id = id1.FullID;
                    }
                }
            }

            // Every resolution path ends here. A null SelectTreeDialog after SetDefault means no
            // dialog matches the resolved location, and initialization is aborted.
            Arg.SetDefault(path, id, "");
            Arg.SelectTreeDialogName = Arg.DefaultDialogName;
            if (Arg.SelectTreeDialog == null) {
                line = "";
                int argIndex;
                // Builds " . arg0 . arg1 …" from every arg for the error text. With no args, the
                // message ends after its first line.
                if (args.Length > 0) {
                    argIndex = 0;
                    do {
                        line += " . ";
                        line += args[argIndex];
                        argIndex++;
                    } while (argIndex < args.Length);
                }
                Application.MessageBox.Show("コマンドの起動に失敗しました。\n" + line, "部材配置");
                System.GC.KeepAlive(this);
                // Returns false before the dialog, selectors and panels are created.
                return false;
            }

            // Exchange-name settings come from the current document's settings, not from
            // application parameters.
            Arg.ExchangeNameSettings.Load(DocumentSettings);

            // While this.ID is not registered in CommandInfos, the loop tries the CmdID of the
            // tree list, then the tab, then the dialog, each prefixed with
            // "Cmd.Parts.SpotPartsCreate.". A null source leaves the ID unchanged. After the third
            // step the loop stops even if nothing matched, keeping the last ID set, or the
            // original one. For example, with a null list and a registered tab ID, step 1 sets it
            // and the next check exits.
            int fallbackStep = 0;
            // コマンドキーからコマンド選択に使用された、リボン、またはダイアログの本棚位置を更新する
            while (!Application.CommandInfos.Contains(this.ID)) {
                switch (fallbackStep) {
                    case 0: {
                            var spotPartsTree = Arg.SelectTreeList;
                            if (spotPartsTree != null) {
                                this.ID = "Cmd.Parts.SpotPartsCreate." + spotPartsTree.CmdID;
                            }
                            break;
                        }
                    case 1: {
                            var spotPartsTree = Arg.SelectTreeTab;
                            if (spotPartsTree != null) {
                                this.ID = "Cmd.Parts.SpotPartsCreate." + spotPartsTree.CmdID;
                            }
                            break;
                        }
                    case 2: {
                            if (Arg.SelectTreeDialog != null) {
                                this.ID = "Cmd.Parts.SpotPartsCreate." + Arg.SelectTreeDialog.CmdID;
                            }
                            break;
                        }
                }
                fallbackStep++;
                if (fallbackStep >= 3) {
                    //IDは設定済みと判定し、元のIDを使用する
                    break;
                }
            }

            // The dialog works on the same Arg object, so choices made in it are visible to this
            // command.
            dialog = new SpotPartsCreateDialog { Arg = this.Arg };

            // The preselection is cleared only after its part ID has been read above.
            selectEntity.Clear();

            // Every selector hides the mouse cursor. Line, base-point and range selection are
            // limited to the common top plane. The base-point and parts-code selectors get
            // separate parameter keys with the same default arguments, so their panel settings are
            // stored apart.
            cmdSelectPoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.HideMouseCursor };
            cmdSelectPartsCodePoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.HideMouseCursor };
            cmdSelectLine = new SelectLine { SelectBezier = true, SelectMode = SelectLine.SelectModeFlags.HideMouseCursor, CommonTopPlaneOnly = true };
            cmdSelectBasePoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.HideMouseCursor, CommonTopPlaneOnly = true };
            cmdSelectRangePoint = new SelectPoint { SelectMode = SelectPoint.SelectModeFlags.HideMouseCursor, CommonTopPlaneOnly = true };
            cmdSelectBasePoint.Panel.SetParameterKey("Cmd.Parts.SpotPartsCreate", true, true, 10.0, 10.0, @"45");
            cmdSelectPartsCodePoint.Panel.SetParameterKey("Cmd.Parts.SpotPartsCreate.PartsCode", true, true, 10.0, 10.0, @"45");

            multiPoints = new MultiPoints();
            tempSelectedPoint = new SelectedPoint();

            // The layer panel type and name follow DefaultDialogName. Any name not listed falls to
            // LayerPanelValueType.Default with "部材".
            if (Arg.DefaultDialogName == "機器･器具[部材]") {
                AddLayerPanel(LayerPanelValueType.Equipment, "部材");
            } else if (Arg.DefaultDialogName == "配管[部材]") {
                // path is reused here as a subfolder name. Only the exact default tree path
                // 配管[部材]\冷媒管ラック gets an Equipment layer panel with the extra arguments; other
                // piping paths get a Piping panel.
                path = "冷媒管ラック";
                if (Arg.DefaultTreePath == "配管[部材]" + @"\" + path) {
                    AddLayerPanel(LayerPanelValueType.Equipment, path, 31/*配管*/, 1, 1);
                } else {
                    AddLayerPanel(LayerPanelValueType.Piping, "部材");
                }
            } else if (Arg.DefaultDialogName == "ダクト[部材]") {
                AddLayerPanel(LayerPanelValueType.Duct, "部材");
            } else if (Arg.DefaultDialogName == "電気[部材]") {
                AddLayerPanel(LayerPanelValueType.Electric, "部材");
            } else if (Arg.DefaultDialogName == "建築[部材]") {
                AddLayerPanel(LayerPanelValueType.Architecture, "建築");
            } else if (Arg.DefaultDialogName == "汎用記号[部材]") {
                AddLayerPanel(LayerPanelValueType.Symbol, "記号");
            } else if (Arg.DefaultDialogName == "単線記号[部材]") {
                AddLayerPanel(LayerPanelValueType.Equipment, "部材");
            } else if (Arg.DefaultDialogName == "電気単線記号[部材]") {
                AddLayerPanel(LayerPanelValueType.Electric, "電灯");
            } else if (Arg.DefaultDialogName == "鋼材[部材]") {
                AddLayerPanel(LayerPanelValueType.Equipment, "部材");
            } else {
                AddLayerPanel(LayerPanelValueType.Default, "部材");
            }

            // The panel's open button is wired to the same ShowDialog handler that OnStart calls,
            // so the dialog can be reopened while placing.
            panel = new SpotPartsCreatePanel();
            panel.ButtonOpenClick += ShowDialog;
            AddPanel(panel, 10);

            // Both panels start null. OnEnd calls UpdateAnglePitch only when alignmentPanel has
            // been created by then.
            heightPanel = null;
            alignmentPanel = null;

            // The rubber band takes the system rubber color now, but it is added to the command
            // only in OnStart.
            rubberItem = new RubberOfPrimitive();
            System.Drawing.Color rubber = Application.SystemColors.Rubber;
            rubberItem.SetFixColor(rubber);

            // Chained-item and route candidates are cleared so that none carry over into this run.
            this.selectedChainedItems = null;
            this.selectedRoutes = null;

            // When args[3] is "ResetPreviousValue", the stored previous values for this part are
            // cleared. For sharing tab keys a suffix is appended to id first, so the reset targets
            // keys separate from the local ones.
            if (args.Length > 3) {
                if (args[3] == "ResetPreviousValue") {
                    if (cmd.Length > 3) {
                        if (cmd[3] == "TabUserPartsSharing") {
                            id = id + @"\UserSharing";
                        } else if (cmd[3] == "TabMakerPartsSharing") {
                            id = id + @"\MakerSharing";
                        } else if (cmd[3] == "TabUserDesignSymbolSharing") {
                            id = id + @"\MakerSharing";
                        }
                    }
                    // These resets use the adjusted id, not the id already passed to
                    // Arg.SetDefault above.
                    Arg.ResetUserPartsPreviousValue(id, "AggregateGroupKey");
                    Arg.ResetUserPartsPreviousValue(id, "NonAggregate");
                    Arg.ResetUserPartsPreviousValue(id, "AggregateGroup1");
                    Arg.ResetUserPartsPreviousValue(id, "AggregateGroup2");
                    Arg.ResetUserPartsPreviousValue(id, "AggregateGroup3");
                    Arg.ResetUserPartsPreviousValue(id, "AggregateModelNumber");
                    Arg.ResetUserPartsPreviousValue(id, "AggregateMachineName");
                    Arg.ResetUserPartsPreviousValue(id, "PartsCode");
                    Arg.ResetUserPartsPreviousValue(id, "Pro.");
                    Arg.ResetUserPartsPreviousValue(id, "ChainedSize.");
                    Arg.ResetUserPartsPreviousValue(id, "SymbolRatioByViewScale");
                    Arg.ResetUserPartsPreviousValue(id, "Lp_");
                    Arg.ResetUserPartsPreviousValue(id, "AttachmentAngle");
                    Arg.ResetUserPartsPreviousValue(id, "ElExtraLength");
                    Arg.ResetUserPartsPreviousValue(id, "UseElLoadCapacityW");
                    Arg.ResetUserPartsPreviousValue(id, "ElLoadCapacityKW");
                    Arg.ResetUserPartsPreviousValue(id, "UseElLoadCapacityKVA");
                    Arg.ResetUserPartsPreviousValue(id, "ElLoadCapacityVA");
                    Arg.ResetUserPartsPreviousValue(id, "ElPhase");
                    Arg.ResetUserPartsPreviousValue(id, "ElVoltage");
                    Arg.ResetUserPartsPreviousValue(id, "ElOpeRatedCurrent");
                    Arg.ResetUserPartsPreviousValue(id, "ElOpeMaxCurrent");
                    Arg.ResetUserPartsPreviousValue(id, "ElConstructionSection");
                    Arg.ResetUserPartsPreviousValue(id, "ElStartMethod");
                    Arg.ResetUserPartsPreviousValue(id, "MoveWithWire");
                    Arg.ResetUserPartsPreviousValue(id, "IsAutoOffsetForElectricWire");
                }
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Gathers distinct IDs from the FacilityEntity items in the selection and ignores other
        /// entities. In design-symbol mode, design-symbol entities contribute DesignSymbolPartsID.
        /// The ID and the sub key of its entity are returned only when exactly one distinct ID
        /// exists; otherwise both come back as "". For example, two entities with ID X and one with
        /// Y give two keys and return "". An empty selection also returns "".
        /// </summary>
        private string OnInitialize_GetSelectEntityPartsFullID(SelectEntity selectEntity, bool isDesignSymbol, out string subKey) {
            subKey = "";
            FacilityEntity fe;
            Dictionary<string, FacilityEntity> dic = new Dictionary<string, FacilityEntity>();

            if (0 < selectEntity.Count) {
                for (int i = 0; i < selectEntity.Count; i++) {
                    fe = selectEntity[i].Entity as FacilityEntity;
                    if (fe != null) {
                        string id = fe.PartsID.FullID;
                        if (isDesignSymbol) {
                            if (fe.IsDesignSymbol()) {
                                id = fe.DesignSymbolPartsID;
                            }
                        } else {
                            id = fe.PartsID.FullID;
                        }
                        if (!dic.ContainsKey(id)) {
                            // The first entity seen for an ID is kept and later duplicates do not
                            // replace it, so the sub key comes from that first entity.
                            dic[id] = fe;
                        }
                    }
                }
            }
            if (dic.Count == 1) {
                foreach (string key in dic.Keys) {
                    subKey = dic[key].GetSpotPartsSubKey();
                    System.GC.KeepAlive(this);
                    return key;
                }
            }
            return "";
        }

        /// <summary>
        /// Finds the tree item for the ID's folder in the tree that matches Arg.DlgFileType. An
        /// empty item ID, or a sheet type not listed, yields null. Only the System and DesignSymbol
        /// cases pass subKey. They use the system tree for the language taken from the ID, and on a
        /// hit they switch Arg.SelectedLanguage to that language.
        /// </summary>
        private SpotPartsTreeItem OnInitialize_GetSpotPartsTreeItem(PartsID partsID, string subKey) {
            SpotPartsTreeItem item = null;

            if (!partsID.IsEmptyItemID()) {
                switch (Arg.DlgFileType) {
                    case PartsSheetFileTypes.System:
                    case PartsSheetFileTypes.DesignSymbol: {
                            SpotPartsTreeLanguage splang = partsID.GetPartsLanguage();
                            // A null language tree leaves item null, so the language is not
                            // switched.
                            if (Application.get_SpotPartsTreeItemsSystem(splang) != null) {
                                item = Application.get_SpotPartsTreeItemsSystem(splang).FindParts(partsID.FolderFullID, subKey);
                            }
                            if (item != null) {
                                Arg.SelectedLanguage = splang;
                            }
                        }
                        break;
                    case PartsSheetFileTypes.UserPartsForLocal: {
                            item = Application.SpotPartsTreeItemsUserLocal.FindParts(partsID.FolderFullID);
                        }
                        break;
                    case PartsSheetFileTypes.MakerPartsForLocal: {
                            item = Application.SpotPartsTreeItemsMakerLocal.FindParts(partsID.FolderFullID);
                        }
                        break;
                    case PartsSheetFileTypes.UserDesignSymbolForLocal: {
                            item = Application.SpotPartsTreeItemsUserDesignSymbolLocal.FindParts(partsID.FolderFullID);
                        }
                        break;
                    case PartsSheetFileTypes.UserPartsForSharing: {
                            item = Application.SpotPartsTreeItemsUserSharing.FindParts(partsID.FolderFullID);
                        }
                        break;
                    case PartsSheetFileTypes.MakerPartsForSharing: {
                            item = Application.SpotPartsTreeItemsMakerSharing.FindParts(partsID.FolderFullID);
                        }
                        break;
                    case PartsSheetFileTypes.UserDesignSymbolForSharing: {
                            item = Application.SpotPartsTreeItemsUserDesignSymbolSharing.FindParts(partsID.FolderFullID);
                        }
                        break;
                }
            }
            System.GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// Rewrites tab keys starting with TabElectricDesignSymbolUser or TabDesignSymbolUser into
        /// TabUserDesignSymbolSharing or TabUserDesignSymbolLocal, choosing Sharing when the key
        /// contains "Sharing". For the electric key, 電気単線記号[部材] in args[1] also becomes 単線記号[部材].
        /// Both arrays are changed in place for the caller.
        /// </summary>
        private void OnInitialize_ConvertFrom2021Library(string[] cmd, string[] cmdArgs) {
            if (cmd[3].StartsWith("TabElectricDesignSymbolUser")) {
                if (cmd[3].Contains("Sharing")) {
                    cmd[3] = "TabUserDesignSymbolSharing";
                } else {
                    cmd[3] = "TabUserDesignSymbolLocal";
                }
                if (2 <= cmdArgs.Length) {
                    cmdArgs[1] = cmdArgs[1].Replace("電気単線記号[部材]", "単線記号[部材]");
                }
            } else if (cmd[3].StartsWith("TabDesignSymbolUser")) {
                if (cmd[3].Contains("Sharing")) {
                    cmd[3] = "TabUserDesignSymbolSharing";
                } else {
                    cmd[3] = "TabUserDesignSymbolLocal";
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>コマンドを開始します。</summary>
        public override void OnStart() {
            // Relies on rubberItem, dialog and cmdSelectPoint created in OnInitialize. The rubber
            // band is registered, emptied and made visible before any selection starts.
            base.AddRubberItem(rubberItem);
            rubberItem.Clear();
            rubberItem.Visible = true;

            // Restores the dialog's saved window size under the "Cmd.Parts.SpotPartsCreateDialog."
            // prefix before it is initialized and shown.
            Application.Parameters.GetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", dialog);

            (dialog as Form).Text = this.Name;
            // Runs after the title is set to the command name.
            dialog.OnInitialize();

            // Keeps the current angle pitch as a backup; when the panel is in "X,Y" mode, the
            // backup holds "45" instead.
            string aps = cmdSelectPoint.Panel.AnglePitch;
            anglePitchBak = aps;
            if (aps == "X,Y") {
                anglePitchBak = "45";
            }
            // Opens the dialog at once, through the same handler as the panel's open button.
            ShowDialog(this, null);
        }

        /// <summary>コマンドを終了します。</summary>
        public override void OnEnd() {
            // 配置パネル
            if (this.Arg != null) {
                // The parts code is saved only when a placement setting and a parts-code panel
                // exist, that is, once a part was chosen and its panel built.
                if (this.createArg != null) {
                    if (this.partsCodePanel != null) {
                        this.Arg.SavePreviousPartsCodeValue(this.createArg.PartsItem, this.partsCodePanel.PartsCode, this.partsCodePanel.PartsSubCode);
                    }
                }
                // Script-run commands do not overwrite the saved previous values.
                if (!this.IsScriptCommand) {
                    this.Arg.SavePreviousValues();
                }
            }

            // Custom folder mode is ended only when the dialog exists and the command is not being
            // redirected.
            if (this.dialog != null && !this.cmdRedirect) {
                if (this.Arg.IsFolderCustomMode) {
                    this.Arg.CustomModeEnd();
                }
            }
            // ダイアログ
            try {
                // Errors from closing are swallowed so that the lock release and clearing below
                // still run.
                if (dialog != null) {
                    dialog.Close();
                }
            } catch (System.Exception) {
            }
            // 共有部材のロック解除
            if (!cmdRedirect) {
                // The sharing lock is released only when this run holds it and the command is not
                // being redirected.
                if (Arg.LockedPartsInSharing) {
                    Application.SharingSettings.FinallyParts();
                }
            }

            // Pending entity updates are cancelled before the selection state is cleared.
            base.CancelUpdateEntities();

            // Enter-to-select is turned off and the point selector and rubber band are emptied, so
            // no selection state carries over.
            cmdSelectPoint.SelectByEnter = false;
            cmdSelectPoint.Clear();
            this.rubberItem.Clear();

            // UpdateAnglePitch runs only if an alignment panel was created during this run.
            if (alignmentPanel != null) {
                this.UpdateAnglePitch();
            }
        }
    }
}
