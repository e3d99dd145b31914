/*
 * Japanese display text is grouped here as public const string fields inside nested public classes
 * under LanguageText, so callers refer to each value as LanguageText.ClassName.FieldName. Nothing
 * here holds state or runs code. Every field is a compile-time constant, so the C# compiler copies
 * each value into any assembly that references it, and a changed value reaches that assembly only
 * after it is rebuilt. Some values are composite format strings with {0} or {0} and {1}
 * placeholders, and some are file-dialog filters in description|pattern form, so a rewording has
 * to keep those placeholders and separators intact.
 */
namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 画面表示用文言集
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// アジャスト高さ(要素単位)
        /// </summary>
        public class AdjustHeight
        {
            /// <summary>
            /// 操作メッセージ(高さを取得する要素を選択)
            /// </summary>
            public const string Operation01 = "高さを取得する要素を選択します。";
            /// <summary>
            /// ツールチップテキスト(高さを変更する要素を変更します。)
            /// </summary>
            public const string ToolTipText01 = "高さを変更する要素を変更します。";
        }
        /// <summary>
        /// ルートの高さ変更(2点)
        /// </summary>
        public class AdjustHeight2Points
        {
            /// <summary>
            /// 操作メッセージ(高さ変更を終了するルート上の位置を指定)
            /// </summary>
            public const string Operation01 = "高さ変更を終了するルート上の位置を指定します。";
        }
        /// <summary>
        /// アジャスト高さ(ルート単位)
        /// </summary>
        public class AdjustHeight2PointsPanel
        {
            /// <summary>
            /// Reads "how to change the height". It has no placeholder, so if it is passed to
            /// string.Format any extra arguments are silently ignored and the text comes back
            /// unchanged.
            /// </summary>
            public const string Text01 = "高さの変更方法";
            /// <summary>
            /// Reads "slope between the two points". It differs from Message02 only in its closing
            /// verb phrase, so the two stay distinct values for any equality test that tells them
            /// apart.
            /// </summary>
            public const string Message01 = "2点間で傾斜します";
            /// <summary>
            /// Reads "change the height between the two points". Like Message01 it is plain text
            /// with no placeholders.
            /// </summary>
            public const string Message02 = "2点間で高さを変更します";
        }
        /// <summary>
        /// 自動接続設定ダイアログ
        /// </summary>
        public class AutomaticConnectionSettingsDialog
        {
            /// <summary>
            /// Reads "Copy ~ " and ends with a space after the full-width wave dash. Text joined on
            /// by concatenation follows that space directly: appending "A" gives "コピー ～ A".
            /// </summary>
            public const string CopyText = "コピー ～ ";
            /// <summary>
            /// Follows the description|pattern filter syntax that .NET file dialogs parse. The part
            /// before the bar is the visible label and the part after it is matched. Both halves
            /// list two extensions separated by ';', so files with either extension are offered
            /// when loading.
            /// </summary>
            public const string ImportFilter = "Rebro 自動接続ファイル (*.RebroAutomaticConnection;*.RebroAutoConnection)|*.RebroAutomaticConnection;*.RebroAutoConnection";
            /// <summary>
            /// Reads "load settings". It has no placeholders and can be used as a title as it
            /// stands.
            /// </summary>
            public const string ImportTitle = "設定の読み込み";
            /// <summary>
            /// Uses the same description|pattern syntax as ImportFilter but lists only the first of
            /// its two extensions. A file saved through this filter can therefore be chosen again
            /// through ImportFilter, while the second import extension is never offered when
            /// saving.
            /// </summary>
            public const string ExportFilter = "Rebro 自動接続ファイル (*.RebroAutomaticConnection)|*.RebroAutomaticConnection";
            /// <summary>
            /// Reads "save settings". It is the counterpart of ImportTitle and is likewise plain
            /// text.
            /// </summary>
            public const string ExportTitle = "設定の保存";
            /// <summary>
            /// Reads "automatic connection ({0})" with one placeholder. The parentheses are literal
            /// characters and are kept exactly as written, so string.Format with "A" yields
            /// "自動接続（A)".
            /// </summary>
            public const string ExportFileName = "自動接続（{0})";
            /// <summary>
            /// Reads "delete settings". It has no placeholders.
            /// </summary>
            public const string DeleteTitle = "設定の削除";
            /// <summary>
            /// Reads "Delete the settings?" and ends with a full-width question mark that is part
            /// of the value.
            /// </summary>
            public const string DeleteText = "設定を削除しますか？";
            /// <summary>
            /// Reads "Some input values are invalid." It has no placeholder, so it cannot name the
            /// offending field.
            /// </summary>
            public const string ErrorParameters = "不正な入力値が存在します。";
            /// <summary>
            /// Reads "The settings below were skipped because they are not supported." The value
            /// ends without a line break, so any list shown after it has to supply its own
            /// separator.
            /// </summary>
            public const string ImportErrorMessage = "下記の設定は未対応なので読み飛ばしました。";
        }
        /// <summary>
        /// 自動接続設定編集ダイアログ
        /// </summary>
        public class AutomaticConnectionSettingsEditDialog
        {
            /// <summary>
            /// Reads "The same name is already in use." It is plain text with no placeholder for
            /// the name.
            /// </summary>
            public const string Error01 = "すでに同じ名前が使用されています。";
        }
        /// <summary>
        /// 自動接続設定パネル
        /// </summary>
        public class AutomaticConnectionProcessPanel
        {
            /// <summary>
            /// Reads "settings". It is the same value as AutomaticShaftRouteCreate.PanelText02 and
            /// SetFlowVolume.PanelText01, but each is its own constant, so editing one leaves the
            /// others unchanged.
            /// </summary>
            public const string Text01 = "設定";
        }
        /// <summary>
        /// 自動接続設定パネル(冷媒ドレン)
        /// </summary>
        public class AutomaticConnectionRefrigerantOrDrainSettingPanel
        {
            /// <summary>
            /// Reads "air conditioning - piping". The dash is the full-width "－", not an ASCII
            /// hyphen, so a lookup written with "-" does not match this value.
            /// </summary>
            public const string Text01 = "空調－配管";
            /// <summary>
            /// Reads "ceiling". It is the same value as
            /// AutomaticConnectionGenericHeightPanel.Text02 and
            /// MachineToMachineRouteCreateHeightPanel.Text02, held separately so each can change on
            /// its own.
            /// </summary>
            public const string Text02 = "天井";
            /// <summary>
            /// Reads "floor". It has the same value as the Text03 fields of both height panels
            /// further down.
            /// </summary>
            public const string Text03 = "床";
            /// <summary>
            /// Reads "from the connection port". There is no Text04 in this class, so the numbering
            /// of field names does not match a position in any list.
            /// </summary>
            public const string Text05 = "接続口より";
            /// <summary>
            /// Reads "from the ceiling surface". It differs from Text02 ("ceiling") by the suffix,
            /// so the two are separate values.
            /// </summary>
            public const string Text06 = "天井面より";
        }
        /// <summary>
        /// 自動接続(衛生器具)
        /// </summary>
        public class AutomaticConnectionToiletCreate
        {
            /// <summary>
            /// 操作メッセージ(自動接続する竪管、衛生器具、掃除口を選択)
            /// </summary>
            public const string OperationMessage_Select = "自動接続する竪管、衛生器具、掃除口を選択し、右クリックの｢確定(Enter)｣を選択します。";
            /// <summary>
            /// Reads "switches the cleanout to another connection target. [{0}/{1}]" and needs two
            /// arguments. For example 2 and 5 give "...[2/5]". string.Format with only one argument
            /// throws FormatException.
            /// </summary>
            public const string MetalFittingTrackerToolTip = "掃除口を別の接続先に切り替えます。[{0}/{1}]";
            /// <summary>
            /// Reads "switches the fixture to another connection target" and uses the same
            /// "[{0}/{1}]" pair as MetalFittingTrackerToolTip, so it also needs two arguments.
            /// </summary>
            public const string OnlyOneEquipmentTrackerToolTip = "器具を別の接続先に切り替えます。[{0}/{1}]";
            /// <summary>
            /// Reads "reverses the water-supply take-off direction". Unlike the two tooltips above
            /// it has no placeholders, so it needs no arguments.
            /// </summary>
            public const string WaterSupplyVerticalRouteTrackerToolTip = "給水取り出し方向を反転します。";
            /// <summary>
            /// Reads "auto-connecting..." and ends with three ASCII dots that are part of the
            /// value.
            /// </summary>
            public const string ProgressMessage = "自動接続中...";
        }
        /// <summary>
        /// 自動接続設定パネル(衛生器具)
        /// </summary>
        public class AutomaticConnectionToiletSettingPanel
        {
            /// <summary>
            /// Reads "[Method]-[distance from water-supply riser] cannot be under 10 mm." The
            /// bracketed field names and the 10 mm are literal text, not placeholders, so a change
            /// to the limit has to be made in this string as well.
            /// </summary>
            public const string InvalidMessage01 = "[方式]-[給水竪管からの離れ距離]は10mm未満にできません。";
            /// <summary>
            /// Reads "Keep at least 10 mm between [Route]-[Water supply]-[main pipe height] and
            /// [Method]-[water-supply take-off height]." The 10 mm is literal text.
            /// </summary>
            public const string InvalidMessage02 = "[ルート]-[給水]-[メイン管の高さ]と[方式]-[給水取出し高さ]の差は10mm以上空けてください。";
            /// <summary>
            /// Reads "Keep at least 10 mm between the take-off height and the valve height." Both
            /// field paths are bracketed literal text.
            /// </summary>
            public const string InvalidMessage03 = "[方式]-[給水取出し高さ]と[方式]-[給水弁の高さ]の差は10mm以上空けてください。";
            /// <summary>
            /// Reads "Keep at least 10 mm between the main pipe height and the valve height."
            /// Together with InvalidMessage03 and 04 it names all three pairings of the same three
            /// heights.
            /// </summary>
            public const string InvalidMessage04 = "[ルート]-[給水]-[メイン管の高さ]と[方式]-[給水弁の高さ]の差は10mm以上空けてください。";
            /// <summary>
            /// Reads "[Route]-[{0}]-[main pipe size] cannot be under 0 mm" with one placeholder.
            /// Passing UseName01 gives "[ルート]-[給水]-[メイン管サイズ]は0mm未満にできません。"
            /// </summary>
            public const string InvalidMessage05 = "[ルート]-[{0}]-[メイン管サイズ]は0mm未満にできません。";
            /// <summary>
            /// Reads "[Route]-[{0}]-[draw-out distance from fixture] cannot be under 10 mm." The
            /// {0} is filled the same way as in InvalidMessage06, and the 10 is literal.
            /// </summary>
            public const string InvalidMessage06 = "[ルート]-[{0}]-[器具からの引き出し距離]は10mm未満にできません。";
            /// <summary>
            /// Reads "unknown". It starts the UseName00 to UseName05 run, whose index starts at
            /// zero rather than one.
            /// </summary>
            public const string UseName00 = "不明";
            /// <summary>
            /// Reads "water supply". Passed into InvalidMessage06 or 07 it fills the bracketed {0}
            /// slot.
            /// </summary>
            public const string UseName01 = "給水";
            /// <summary>
            /// Reads "hot water supply". It differs from UseName01 by one leading character, so the
            /// two stay distinct strings.
            /// </summary>
            public const string UseName02 = "給湯";
            /// <summary>
            /// Reads "sewage". Like every UseName value it is plain text with no placeholders.
            /// </summary>
            public const string UseName03 = "汚水";
            /// <summary>
            /// Reads "miscellaneous drainage". It is a separate value from UseName03.
            /// </summary>
            public const string UseName04 = "雑排水";
            /// <summary>
            /// Reads "vent". It is the last of the six UseName constants.
            /// </summary>
            public const string UseName05 = "通気";
        }
        /// <summary>
        /// 自動接続(総合ルート)
        /// </summary>
        public class AutomaticConnectionGenericPipeCreate
        {
            /// <summary>
            /// 操作メッセージ(自動接続する機器器具等を選択)
            /// </summary>
            public const string OperationMessage_SelectEquipment = "自動接続の基点とする機器器具、もしくは引き出し元とする配管を選択してください。";
            /// <summary>
            /// 操作メッセージ(接続する機器器具等を選択)
            /// </summary>
            public const string OperationMessage_SelectFixture = "接続する機器器具、端部の見える配管を選択してください。";
            /// <summary>
            /// トラッカーのツールチップ文言(接続方向切替)見出し
            /// </summary>
            public const string TrackerToolTipConnectDirectionHeader = "ルートを取り出す接続口を変更します。";
            /// <summary>
            /// トラッカーのツールチップ文言(接続方向切替)
            /// </summary>
            public const string TrackerToolTipConnectDirection = "ルートを取り出す接続口を変更します。\r\nシステム用途：{0}";
            /// <summary>
            /// トラッカーのツールチップ文言(経路鳥瞰切替)
            /// </summary>
            public const string TrackerToolTipToDrawingMode = "経路全体像を切り替えます。[{0}/{1}]";
        }
        /// <summary>
        /// 自動接続(排煙)
        /// </summary>
        public class AutomaticConnectionSmokeExhaustCreate
        {
            /// <summary>
            /// 操作メッセージ(自動接続する機器器具等を選択)
            /// </summary>
            public const string OperationMessage_SelectDuct = "自動接続の基点とする排煙の竪ダクト、もしくは引き出し元とする排煙のダクトを選択してください。";
            /// <summary>
            /// 操作メッセージ(接続する機器器具等を選択)
            /// </summary>
            public const string OperationMessage_SelectFixture = "排煙ダクトに接続する排煙口、金網、ダンパー、短管、羽子板、端部の見えるダクトを選択してください。";
            /// <summary>
            /// トラッカーのツールチップ文言(接続方向切替)
            /// </summary>
            public const string TrackerToolTipConnectDirection = "ダクトの取り出し方向を変更します。";
            /// <summary>
            /// トラッカーのツールチップ文言(経路鳥瞰切替)
            /// </summary>
            public const string TrackerToolTipToDrawingMode = "経路全体像を切り替えます。[{0}/{1}]";
        }
        /// <summary>
        /// 自動接続(高さ指定パネル)
        /// </summary>
        public class AutomaticConnectionGenericHeightPanel
        {
            /// <summary>
            /// Reads "height". It is the same value as
            /// MachineToMachineRouteCreateHeightPanel.Text01, but the two are separate constants.
            /// </summary>
            public const string Text01 = "高さ";
            /// <summary>
            /// Reads "ceiling". It repeats the value of
            /// AutomaticConnectionRefrigerantOrDrainSettingPanel.Text02.
            /// </summary>
            public const string Text02 = "天井";
            /// <summary>
            /// Reads "floor". It repeats the value of
            /// AutomaticConnectionRefrigerantOrDrainSettingPanel.Text03.
            /// </summary>
            public const string Text03 = "床";
        }
        /// <summary>
        /// 自動接続(表示指定パネル)
        /// </summary>
        public class AutomaticConnectionGenericDesignPanel
        {
            /// <summary>
            /// Reads "display". It is a single word with no placeholders.
            /// </summary>
            public const string Text01 = "表示";
        }
        /// <summary>
        /// 自動接続(作図先の部屋指定パネル)
        /// </summary>
        public class AutomaticConnectionGenericRoomPanel
        {
            /// <summary>
            /// Reads "room". It is plain text.
            /// </summary>
            public const string Text01 = "部屋";
        }
        /// <summary>
        /// 自動接続(動作条件パネル)
        /// </summary>
        public class AutomaticConnectionGenericEditModePanel
        {
            /// <summary>
            /// Reads "operating conditions". It is plain text with no placeholders.
            /// </summary>
            public const string PanelText01 = "動作条件";
        }
        /// <summary>
        /// 自動接続(デバッグパネル)
        /// </summary>
        public class AutomaticConnectionGenericDebugPanel
        {
            /// <summary>
            /// Reads "debug (for internal testing)". The parentheses are ASCII and part of the
            /// value.
            /// </summary>
            public const string Text01 = "デバッグ(社内テスト用)";
        }
        /// <summary>
        /// 自動シャフトルート
        /// </summary>
        public class AutomaticShaftRouteCreate
        {
            /// <summary>
            /// パネルテキスト(開始)
            /// </summary>
            public const string PanelText01 = "開始";
            /// <summary>
            /// パネルテキスト(設定)
            /// </summary>
            public const string PanelText02 = "設定";
            /// <summary>
            /// テキスト(なし)
            /// </summary>
            public const string Nothing = "なし";
            /// <summary>
            /// デフォルトのシャフト名インスタンス
            /// </summary>
            public const string DefaultShaftBaseName = "シャフト";
            /// <summary>
            /// 不明な部屋名
            /// </summary>
            public const string UnknownRoomName = "不明な部屋";
            /// <summary>
            /// 不明なレイヤー名
            /// </summary>
            public const string UnknownLayerName = "不明なレイヤー";
            /// <summary>
            /// 不明な竪系統名
            /// </summary>
            public const string UnknownFlowName = "不明な竪系統";
            /// <summary>
            /// すべての竪系統名
            /// </summary>
            public const string AllFlowsName = "すべての竪系統";
            /// <summary>
            /// 複数の竪系統名
            /// </summary>
            public const string MultipleFlowsName = "複数の竪系統";
            /// <summary>
            /// 新規竪系統名インスタンス
            /// </summary>
            public const string NewFlowBaseName = "新規系統";
            /// <summary>
            /// 新規シャフト名インスタンス
            /// </summary>
            public const string NewShaftBaseName = "新規シャフト";
            /// <summary>
            /// シャフトの追加名
            /// </summary>
            public const string ShaftAddDialogTitle = "シャフトの追加";
            /// <summary>
            /// シャフトの追加 入力メッセージ
            /// </summary>
            public const string ShaftAddDialogCaption = "シャフト名";
            /// <summary>
            /// シャフトの削除名
            /// </summary>
            public const string ShaftRemoveDialogTitle = "シャフトの削除";
            /// <summary>
            /// シャフトの削除 確認メッセージ 
            /// </summary>
            public const string ShaftRemoveMessage = "シャフトを削除します。対象のシャフトに描かれた竪系統も削除されますが続行しますか？";
            /// <summary>
            /// 操作メッセージ(シャフト設定)
            /// </summary>
            public const string OperationMessageDropper = "シャフトに設定する部屋を選択してください。";
            /// <summary>
            /// 操作メッセージ(閉じるインスタンス)
            /// </summary>
            public const string OperationMessageDisplay = "[戻る]や[キャンセル]で、[竪系統の設定]ダイアログに戻ります。";
            /// <summary>
            /// 不明な材料サブセット名
            /// </summary>
            public const string UnknownPartsSubSetName = "不明な材料";
            /// <summary>
            /// クリップボードエラータイトル01
            /// </summary>
            public const string ClipboardErrorTitle01 = "クリップボードへコピー";
            /// <summary>
            /// クリップボードエラータイトル02
            /// </summary>
            public const string ClipboardErrorTitle02 = "クリップボードから貼り付け";
            /// <summary>
            /// クリップボード再読み込みメッセージ01
            /// </summary>
            public const string ClipboardErrorMessage = "他のプロセスによってクリップボードがアクセスされている可能性があります。\r\n再試行をお試しください。";
            /// <summary>
            /// クローズ時の保存メッセージ
            /// </summary>
            public const string InformationMessageCloseSave = "変更されています。保存しますか？";
            /// <summary>
            /// 操作メッセージ01
            /// </summary>
            public const string Operation01 = "[開始する]ボタンを押して､対象の竪系統のフロー線を基に､図面上に竪管を一括作図します。";
            /// <summary>
            /// メッセージ01
            /// </summary>
            public const string Message01 = "下記の竪系統を作図しました。\n";
            /// <summary>
            /// メッセージ02
            /// </summary>
            public const string Message02 = "下記の竪系統は属性が見つからないので作図できませんでした。\n";
            /// <summary>
            /// メッセージ03
            /// </summary>
            public const string Message03 = "選択中の竪系統のフロー線をすべて削除します。続行しますか？";
            /// <summary>
            /// メッセージ04
            /// </summary>
            public const string Message04 = "下記の竪系統は部屋の割付ができていないため作図できませんでした。\n";
            /// <summary>
            /// デフォルトカスタムパラメータカテゴリ名
            /// </summary>
            public const string DefaultCustomPropertyCategory = "竪管の自動作図";
            /// <summary>
            /// デフォルトフロー線カスタムプロパティ(竪系統)
            /// </summary>
            public const string DefaultCustomPropertyName = "竪系統";
            /// <summary>
            /// エラー01
            /// </summary>
            public const string Error01 = "入力された名前は既に存在します。";
            /// <summary>
            /// エラー02
            /// </summary>
            public const string Error02 = "選択できるレイヤーが図面中に存在しません。";
            /// <summary>
            /// エラー03
            /// </summary>
            public const string Error03 = "横管高さをフロア高さ以上に設定することはできません。";
            /// <summary>
            /// エラー04
            /// </summary>
            public const string Error04 = "横管高さを0未満に設定することはできません。";
            /// <summary>
            /// エラー05
            /// </summary>
            public const string Error05 = "フロア高さを0未満に設定することはできません。";
        }
        /// <summary>
        /// 枝設備記号作図
        /// </summary>
        public class BranchDesignSymbolCreate
        {
            /// <summary>
            /// エラーメッセージ(部材、材料サブセットがない場合)
            /// </summary>
            public const string Error01 = "部材または材料サブセットがないため、ルートを作図できません";
        }
        /// <summary>
        /// 結合
        /// </summary>
        public class Connect
        {
            /// <summary>
            /// エラーメッセージ(部材、材料サブセットがない場合)
            /// </summary>
            public const string Error01 = "部材または材料サブセットがないため、結合できません";
        }
        /// <summary>
        /// オプション(配管作図パネル)
        /// </summary>
        public class OptionDrawingPipe
        {
            /// <summary>
            /// エラー(0以上ではない整数を入力)
            /// </summary>
            public const string Error01 = "0以上の整数を入力して下さい";
            /// <summary>
            /// エラー(浮動小数点数で0より小さい)
            /// </summary>
            public const string Error02 = "0以上の値を入力して下さい";
        }
        /// <summary>
        /// 部材単線
        /// </summary>
        public class PartsSingleLine
        {
            /// <summary>
            /// 操作メッセージ(要素を選択)
            /// </summary>
            public const string Message01 = "要素を選択します";
        }
        /// <summary>
        /// 配管作図
        /// </summary>
        public class PipingCreate
        {
            /// <summary>
            /// Reads "angle". It is the same value as Tilt45Angle.Text01, held as a separate
            /// constant.
            /// </summary>
            public const string Text01 = "角度";
            /// <summary>
            /// Reads "add cable". It is plain text.
            /// </summary>
            public const string Text02 = "ケーブルの追加";
            /// <summary>
            /// Reads "calculate cable rack size". It pairs with Message03, which describes the same
            /// calculation as a full sentence.
            /// </summary>
            public const string Text03 = "ケーブルラックサイズの計算";
            /// <summary>
            /// Reads "calculate conduit size". It pairs with Message04.
            /// </summary>
            public const string Text04 = "電線管サイズの計算";
            /// <summary>
            /// Reads "insulation / flow". The separator is the full-width middle dot "・", not a
            /// slash.
            /// </summary>
            public const string Text05 = "保温・流れ";
            /// <summary>
            /// Reads "(same height)". The ASCII parentheses are part of the value, so any text
            /// joined to it does not need to add them.
            /// </summary>
            public const string Text06 = "(高さ同じ)";
            /// <summary>
            /// Reads "refrigerant size symbol (circle)". It is the same value as
            /// BranchCreate.Text01 and BranchPointCreate.Text01, but each is its own constant.
            /// </summary>
            public const string Text07 = "冷媒サイズ記号(円)";
            /// <summary>
            /// 操作メッセージ({0}を作成する位置を指定)
            /// </summary>
            public const string Message01 = "{0}を作成する位置を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
            /// <summary>
            /// 操作メッセージ(敷設するケーブルの材料を選択)
            /// </summary>
            public const string Message02 = "敷設するケーブルの材料を選択します。";
            /// <summary>
            /// 操作メッセージ(ケーブルラック)
            /// </summary>
            public const string Message03 = "ケーブルラックに敷設したケーブルに併せて、ラックサイズを計算します。";
            /// <summary>
            /// 操作メッセージ(電線管)
            /// </summary>
            public const string Message04 = "電線管に敷設したケーブルに併せて、管サイズを計算します。";
            /// <summary>
            /// Reads "cable (laid)  {0} pieces" with two ASCII spaces before the placeholder. For
            /// example 3 gives "ケーブル(敷設)  3本".
            /// </summary>
            public const string Format01 = "ケーブル(敷設)  {0}本";
            /// <summary>
            /// Reads "The specified refrigerant material was not found." It has no placeholder for
            /// the material name.
            /// </summary>
            public const string Error01 = "指定された冷媒の材料が見つかりませんでした。";
            /// <summary>
            /// Reads "The outer diameter (Φ) of the wiring material is not set; drawn with an outer
            /// diameter of 10 mm." The 10 mm is literal text, so a different default size would
            /// have to be edited here too.
            /// </summary>
            public const string Error02 = "配線材料の外径サイズ(Φ)が設定されていません。外径サイズ(Φ)10mmで作図しました。";
            /// <summary>
            /// Reads "select material". It is plain text.
            /// </summary>
            public const string WiringMaterialText = "材料の選択";
            /// <summary>
            /// Reads "adds or changes material". It pairs with WiringMaterialText as a longer
            /// description of the same action.
            /// </summary>
            public const string WiringMaterialToolTipText = "材料の追加、変更を行います。";
        }
        /// <summary>
        /// 配管作図
        /// </summary>
        public class PipingCreateSelectCableMaterialDialog
        {
            /// <summary>
            /// Reads "No cable material is selected." It has no placeholders.
            /// </summary>
            public const string Message01 = "ケーブル材料が選択されていません。";
        }
        /// <summary>
        /// 枝管作図
        /// </summary>
        public class BranchCreate
        {
            /// <summary>
            /// Reads "refrigerant size symbol (circle)", the same value as PipingCreate.Text07 and
            /// BranchPointCreate.Text01.
            /// </summary>
            public const string Text01 = "冷媒サイズ記号(円)";
        }
        /// <summary>
        /// 枝管作図(サイズ枝)
        /// </summary>
        public class BranchPointCreate
        {
            /// <summary>
            /// Holds the same value again as PipingCreate.Text07 and BranchCreate.Text01. Changing
            /// only this one makes the three diverge.
            /// </summary>
            public const string Text01 = "冷媒サイズ記号(円)";
        }
        /// <summary>
        /// 再配置
        /// </summary>
        public class RealignmentParts
        {
            /// <summary>
            /// エラー01
            /// </summary>
            public const string Error01 = "断面から指定できません";
            /// <summary>
            /// 操作メッセージ01
            /// </summary>
            public const string Message01 = "再度、配置する機器・器具を選択します";
            /// <summary>
            /// 操作メッセージ02
            /// </summary>
            public const string Message02 = "配置する範囲を指定します";
            /// <summary>
            /// 操作メッセージ03
            /// </summary>
            public const string Message03 = "配置を確定します";
        }
        /// <summary>
        /// 再配置方法
        /// </summary>
        public class RealignmentPartsPanel
        {
            /// <summary>
            /// パネル名：配置方法
            /// </summary>
            public const string PanelText01 = "配置方法";
        }
        /// <summary>
        /// 加工情報の文字更新
        /// </summary>
        public class RouteInfomationTextUpdate
        {
            /// <summary>
            /// Reads "Specify the size text whose content is updated." It has no placeholders.
            /// </summary>
            public const string Operation01 = "内容を更新するサイズ記入文字を指定します";
            /// <summary>
            /// Reads "Specify the fabrication number whose content is updated." It parallels
            /// Operation01.
            /// </summary>
            public const string Operation02 = "内容を更新する加工番号を指定します";
        }
        /// <summary>
        /// Holds two refrigerant copper pipe labels. Text02 is an exact prefix of Text01, so a
        /// StartsWith or Contains test for Text02 also matches Text01, and an exact equality test
        /// is needed to tell them apart.
        /// </summary>
        public class SetSizeContext
        {
            /// <summary>
            /// Reads "copper pipe for refrigerant (2, 3-pipe type)". An ASCII space and ASCII
            /// parentheses surround the suffix, and the list inside uses the Japanese comma "、".
            /// </summary>
            public const string Text01 = "冷媒用銅管 (2、3管式)";
            /// <summary>
            /// Reads "copper pipe for refrigerant". It is Text01 without its parenthesised suffix.
            /// </summary>
            public const string Text02 = "冷媒用銅管";
        }
        /// <summary>
        /// 単線のオフセット
        /// </summary>
        public class SingleOffset
        {
            /// <summary>
            /// エラー(ビューごとにオフセットされていない)
            /// </summary>
            public const string Error01 = "ビューごとにオフセットされていません";
            /// <summary>
            /// パネル名(適用範囲)
            /// </summary>
            public const string Text01 = "適用範囲";
            /// <summary>
            /// パネル名(編集方法)
            /// </summary>
            public const string Text02 = "編集方法";
            /// <summary>
            /// 操作メッセージ(単線記号の表示位置を指定)
            /// </summary>
            public const string OperationMessage01 = "単線記号の表示位置を指定します";
        }
        /// <summary>
        /// 枝管サイズ作図
        /// </summary>
        public class BranchCreateSize
        {
            /// <summary>
            /// Reads "drawing method". It has the same value as TextCreate.Text19 and
            /// ElbowToScurvePanel.PanelText01.
            /// </summary>
            public const string Text01 = "作図方法";
        }
        /// <summary>
        /// 風量/流量
        /// </summary>
        public class SetFlowVolume
        {
            /// <summary>
            /// Reads "settings". It is the same value as AutomaticConnectionProcessPanel.Text01.
            /// </summary>
            public const string PanelText01 = "設定";
            /// <summary>
            /// Reads "air volume". It is plain text.
            /// </summary>
            public const string Text01 = "風量";
            /// <summary>
            /// Reads "automatically adjust the flow and set the air volume". It has no
            /// placeholders.
            /// </summary>
            public const string Text02 = "流れを自動調整して風量を設定する";
            /// <summary>
            /// A composite format whose custom numeric format "#,##0.#" groups thousands and keeps
            /// at most one decimal. 1234.56 gives "1,234.6 m³/h (入力値)", and 5 gives "5 m³/h (入力値)"
            /// because the optional "#" drops a zero fraction. The superscript ³ is one character.
            /// </summary>
            public const string Format01 = "{0:#,##0.#} m³/h (入力値)";
            /// <summary>
            /// Uses the same "#,##0.#" format as Format01 with the unit l/min. For example 12.04
            /// gives "12 l/min (入力値)", because the second decimal rounds away and the zero fraction
            /// is dropped.
            /// </summary>
            public const string Format02 = "{0:#,##0.#} l/min (入力値)";
            /// <summary>
            /// Reads "Specify the end of a duct route, piping near it, or a diffuser to set the air
            /// volume on." It has no placeholders.
            /// </summary>
            public const string Operation01 = "風量を設定する、ダクトルートの末端、もしくはその周辺の配管、または制気口を指定します。";
            /// <summary>
            /// Reads "Specify a duct within the system whose air volume is checked." It parallels
            /// Operation04 for piping.
            /// </summary>
            public const string Operation02 = "風量を確認する系統内のダクトを指定します。";
            /// <summary>
            /// Reads "Specify the end of a piping route, or piping near it, to set the flow rate
            /// on." It is the piping counterpart of Operation01.
            /// </summary>
            public const string Operation03 = "流量を設定する、配管ルートの末端、もしくはその周辺の配管を指定します。";
            /// <summary>
            /// Reads "Specify a pipe within the system whose flow rate is checked." It is plain
            /// text.
            /// </summary>
            public const string Operation04 = "流量を確認する系統内の配管を指定します。";
            /// <summary>
            /// Reads "Specify the duct route end, nearby piping, or diffuser whose air-volume
            /// setting is cleared." Its wording mirrors Operation01.
            /// </summary>
            public const string Operation05 = "風量の設定を解除する、ダクトルートの末端、もしくはその周辺の配管、または制気口を指定します。";
            /// <summary>
            /// Reads "Specify the piping route end or nearby piping whose flow-rate setting is
            /// cleared." It mirrors Operation03.
            /// </summary>
            public const string Operation06 = "流量の設定を解除する、配管ルートの末端、もしくはその周辺の配管を指定します。";
            /// <summary>
            /// Reads "To set the air volume, select the end on the terminal side." Unlike most
            /// messages here, it has no closing full stop.
            /// </summary>
            public const string Error01 = "風量を設定するには、末端側の端部を選択してください";
            /// <summary>
            /// Reads "To set the flow rate, select the end on the terminal side." It parallels
            /// Error01 for flow.
            /// </summary>
            public const string Error02 = "流量を設定するには、末端側の端部を選択してください";
        }
        /// <summary>
        /// 単複線の変更(リボン用)
        /// </summary>
        public class SingleChangeModePanel
        {
            /// <summary>
            /// パネル名：適用範囲
            /// </summary>
            public const string Text01 = "適用範囲";
            /// <summary>
            /// パネル名：すべてのビューで単線にする
            /// </summary>
            public const string Text02 = "すべてのビューで単線にする";
            /// <summary>
            /// パネル名：現在のビューだけで単線にする
            /// </summary>
            public const string Text03 = "現在のビューだけで単線にする";
            /// <summary>
            /// パネル名：すべてのビューで複線にする
            /// </summary>
            public const string Text04 = "すべてのビューで複線にする";
            /// <summary>
            /// パネル名：現在のビューだけで複線にする
            /// </summary>
            public const string Text05 = "現在のビューだけで複線にする";
            /// <summary>
            /// パネル名：平面ビューで単線にする
            /// </summary>
            public const string Text06 = "平面ビューで単線にする";
            /// <summary>
            /// パネル名：平面ビューで複線にする
            /// </summary>
            public const string Text07 = "平面ビューで複線にする";
        }
        /// <summary>
        /// 単複線の変更(右クリックメニュー用)
        /// </summary>
        public class SingleChangeContext
        {
            /// <summary>
            /// メニュー名：すべてのビューで単線にする
            /// </summary>
            public const string Text01 = "すべてのビューで単線にする";
            /// <summary>
            /// メニュー名：現在のビューだけで単線にする
            /// </summary>
            public const string Text02 = "現在のビューだけで単線にする";
            /// <summary>
            /// メニュー名：すべてのビューで複線にする
            /// </summary>
            public const string Text03 = "すべてのビューで複線にする";
            /// <summary>
            /// メニュー名：現在のビューだけで複線にする
            /// </summary>
            public const string Text04 = "現在のビューだけで複線にする";
            /// <summary>
            /// メニュー名：平面ビューで単線にする
            /// </summary>
            public const string Text05 = "平面ビューで単線にする";
            /// <summary>
            /// メニュー名：平面ビューで複線にする
            /// </summary>
            public const string Text06 = "平面ビューで複線にする";
        }
        /// <summary>
        /// 機器番号集約
        /// </summary>
        public class MachineNumberLinkedCreate
        {
            /// <summary>
            /// Reads "changes the equipment that machine numbers are gathered on". It has no
            /// placeholders.
            /// </summary>
            public const string ToolTipText01 = "機器番号を集約する機器を変更します";
            /// <summary>
            /// Reads "Select the equipment that machine numbers are gathered on." There are no
            /// Operation01 to 03 fields in this class, so the number in the name does not count the
            /// members.
            /// </summary>
            public const string Operation04 = "機器番号を集約する機器を選択してください。";
            /// <summary>
            /// Reads "A value below 0 cannot be given for the spacing." The zero is the full-width
            /// digit "０", so a search for the ASCII "0" does not find it.
            /// </summary>
            public const string Error01 = "間隔に０未満の数値は指定できません。";
        }
        /// <summary>
        /// 機器番号集約の方法
        /// </summary>
        public class MachineNumberLinkedMethodPanel
        {
            /// <summary>
            /// Reads "method of multiple placement". It is plain text.
            /// </summary>
            public const string PanelCaption01 = "複数配置の方法";
        }
        /// <summary>
        /// オプション(技術計算)
        /// </summary>
        public class OptionCalculation
        {
            /// <summary>
            /// Reads "engineering calculation". It is the same value as Sizing.Text02.
            /// </summary>
            public const string Text01 = "技術計算";
            /// <summary>
            /// A file-dialog filter in description|pattern form that matches only .xlsx. The
            /// description names the spreadsheet format, and the pattern after the bar is what is
            /// matched.
            /// </summary>
            public const string Text02 = "Microsoft Excelファイル(*.xlsx)|*.xlsx";
            /// <summary>
            /// Reads "equivalent length". Format02 and Error05 refer to equivalent-length sets.
            /// </summary>
            public const string Text03 = "相当長";
            /// <summary>
            /// Reads "basic settings". It is plain text.
            /// </summary>
            public const string Text04 = "基本設定";
            /// <summary>
            /// Reads "load". It has no placeholders.
            /// </summary>
            public const string Text05 = "読み込み";
            /// <summary>
            /// Reads "A set with the same name exists. Overwrite it or change the set name." Text07
            /// ("overwrite set") and Text08 ("change set name") carry the same two choices as short
            /// labels.
            /// </summary>
            public const string Text06 = "同じセット名が存在します。上書きするか、セット名を変更してください。";
            /// <summary>
            /// Reads "overwrite set". It is plain text.
            /// </summary>
            public const string Text07 = "セットを上書き";
            /// <summary>
            /// Reads "change set name". It is plain text.
            /// </summary>
            public const string Text08 = "セット名の変更";
            /// <summary>
            /// Reads "save". It is the same value as PartsInfoOutputCSV.Text09.
            /// </summary>
            public const string Text09 = "保存";
            /// <summary>
            /// Reads "make a copy". It is plain text.
            /// </summary>
            public const string Text10 = "コピーの作成";
            /// <summary>
            /// Reads "edit". It is plain text.
            /// </summary>
            public const string Text11 = "編集";
            /// <summary>
            /// Reads "resistance coefficient". Format03 and Error06 refer to resistance-coefficient
            /// sets.
            /// </summary>
            public const string Text12 = "抵抗係数";
            /// <summary>
            /// Reads "delete set". Format04 is a separate constant holding the confirmation
            /// sentence.
            /// </summary>
            public const string Text13 = "セットの削除";
            /// <summary>
            /// Reads "rectangular gradual reduction". It is plain text.
            /// </summary>
            public const string Text14 = "長方形漸縮小";
            /// <summary>
            /// Reads "The set name is empty." There is no Error04 in this class.
            /// </summary>
            public const string Error01 = "セット名が空です。";
            /// <summary>
            /// Reads "This set name is already in use." It is the same meaning as
            /// AutomaticConnectionSettingsEditDialog.Error01 but worded differently.
            /// </summary>
            public const string Error02 = "すでに、このセット名は使用されています。";
            /// <summary>
            /// Reads "Failed to save the file." It has no placeholder for the reason; Format05
            /// carries one.
            /// </summary>
            public const string Error03 = "ファイルの保存に失敗しました。";
            /// <summary>
            /// Reads "This is not an equivalent-length set file." It pairs with Error06 for the
            /// other set kind.
            /// </summary>
            public const string Error05 = "相当長セットのファイルではありません。";
            /// <summary>
            /// Reads "This is not a resistance-coefficient set file." It is plain text.
            /// </summary>
            public const string Error06 = "抵抗係数セットのファイルではありません。";
            /// <summary>
            /// Reads "Cannot overwrite." It is plain text.
            /// </summary>
            public const string Error07 = "上書きできません。";
            /// <summary>
            /// Reads "The settings file was saved by a higher version and cannot be loaded." No
            /// version is inserted; the text has no placeholder.
            /// </summary>
            public const string Error08 = "上位のバージョンで保存された設定ファイルのため読み込めません。";
            /// <summary>
            /// Reads that some resistance-coefficient values listed below could not be saved
            /// because of a format change for a design-standard edition. The edition is written
            /// into the literal, and the message ends without a line break before any list.
            /// </summary>
            public const string Error09 = "建築設備設計基準令和6年版へのフォーマットの変更により、以下の抵抗係数の値を保存できませんでした。";
            /// <summary>
            /// Reads "Could not be loaded. ({0})", with the placeholder inside ASCII parentheses.
            /// For example "x" gives "読み込むことができませんでした。(x)".
            /// </summary>
            public const string Format01 = "読み込むことができませんでした。({0})";
            /// <summary>
            /// Needs two arguments and puts a hyphen and space between them. For example "A" and
            /// "B" give "相当長設定(A)- B". With only one argument string.Format throws FormatException.
            /// </summary>
            public const string Format02 = "相当長設定({0})- {1}";
            /// <summary>
            /// Uses the same two-slot shape as Format02 for resistance-coefficient settings. "A"
            /// and "B" give "抵抗係数設定(A)- B".
            /// </summary>
            public const string Format03 = "抵抗係数設定({0})- {1}";
            /// <summary>
            /// Reads "{0} will be deleted. Is that all right", with no question mark. For example
            /// "X" gives "Xを削除します。よろしいですか".
            /// </summary>
            public const string Format04 = "{0}を削除します。よろしいですか";
            /// <summary>
            /// Reads "Could not be saved. ({0})". It has the same parenthesised-placeholder shape
            /// as Format01.
            /// </summary>
            public const string Format05 = "保存できませんでした。({0})";
        }
        /// <summary>
        /// オプション(技術計算　配管技術計　追加要素ダイアログ)
        /// </summary>
        public class OptionCalculationPipeDialog
        {
            /// <summary>
            /// Reads "flow velocity coefficient" followed by several ASCII spaces. The trailing
            /// spaces are part of the value, so trimming them changes both the string and its
            /// length.
            /// </summary>
            public const string Text01 = "流速係数     ";
        }
        /// <summary>
        /// 汎用流量計算
        /// </summary>
        public class FlowMeasure2Dialog
        {
            /// <summary>
            /// Reads "calculation conditions (Darcy–Weisbach equation)". The name of the equation
            /// is literal text inside the parentheses.
            /// </summary>
            public const string Text01 = "計算条件(ダルシー・ワイスバッハの式)";
            /// <summary>
            /// Reads "calculation conditions (Hazen–Williams equation)". It differs from Text01
            /// only in the equation name.
            /// </summary>
            public const string Text02 = "計算条件(ヘーゼン・ウィリアムスの式)";
        }
        /// <summary>
        /// サイジング
        /// </summary>
        public class Sizing
        {
            /// <summary>
            /// Reads "common to piping, duct and electrical", with "・" as the separator.
            /// </summary>
            public const string Text01 = "配管・ダクト・電気共通";
            /// <summary>
            /// Reads "engineering calculation". It is the same value as OptionCalculation.Text01.
            /// </summary>
            public const string Text02 = "技術計算";
            /// <summary>
            /// Reads "processing target". It is plain text.
            /// </summary>
            public const string PanelText01 = "処理の対象";
            /// <summary>
            /// 操作メッセージ(サイジングするダクトを指定)
            /// </summary>
            public const string Operation01 = "サイジングするダクトを指定します。";
            /// <summary>
            /// 操作メッセージ(サイジングする配管を指定します。)
            /// </summary>
            public const string Operation02 = "サイジングする配管を指定します。";
            /// <summary>
            /// Reads "Some parts could not be sized. Check the air volume or flow rate." It has no
            /// placeholder to say which parts.
            /// </summary>
            public const string Warning01 = "サイズを求めることができない部分がありました。風量または流量を確認してください。";
            /// <summary>
            /// Reads "A negative temperature was given; it is calculated at 0 ℃." The clamping is
            /// only stated in the text, and "℃" is a single character.
            /// </summary>
            public const string Warning02 = "温度にマイナスが指定されました。0℃で計算します。";
            /// <summary>
            /// Reads "A temperature above 100 ℃ was given; it is calculated at 100 ℃." Together
            /// with Warning02 the text describes a 0 to 100 ℃ range, and both limits are literal.
            /// </summary>
            public const string Warning03 = "100℃より高い温度が指定されました。100℃で計算します。";
            /// <summary>
            /// 操作メッセージ(区間を選択して、確定)
            /// </summary>
            public const string Operation03 = "区間を選択し、右クリックの｢確定（Enter）｣を選択します。";
        }
        /// <summary>
        /// 機器寸法変更
        /// </summary>
        public class MachineParamChange
        {
            /// <summary>
            /// Reads "changes the base point the deformation starts from". It is plain text.
            /// </summary>
            public const string ToolTipText01 = "変形元となる基準点を変更します。";
            /// <summary>
            /// Reads "Specify the destination position." It has no closing full stop.
            /// </summary>
            public const string Operation01 = "変更先の位置を指定します";
            /// <summary>
            /// Reads "Specify the base point the change starts from." With Operation01 it describes
            /// two prompts.
            /// </summary>
            public const string Operation02 = "変更元となる基準点を指定します";
        }
        /// <summary>
        /// Three prompt strings, one for each kind of item that can be reversed. There is no doc
        /// comment on the class.
        /// </summary>
        public class AxisReverse
        {
            /// <summary>
            /// Reads "Select the local part to reverse." It is plain text.
            /// </summary>
            public const string Operation01 = "反転する局部を選択します";
            /// <summary>
            /// Reads "Select the fitting to reverse." It is plain text.
            /// </summary>
            public const string Operation02 = "反転する継手を選択します";
            /// <summary>
            /// Reads "Select the cable rack, bend rack or universal joint fitting to reverse." The
            /// list uses the Japanese comma "、".
            /// </summary>
            public const string Operation03 = "反転するケーブルラック、ベンドラック、自在継ぎ金具を選択します";
        }
        /// <summary>
        /// オプション(作図パネル)
        /// </summary>
        public class OptionDrawingRulePanel
        {
            /// <summary>
            /// 作図規則
            /// </summary>
            public const string Text01 = "作図規則";
        }
        /// <summary>
        /// 部材情報CSV出力
        /// </summary>
        public class PartsInfoOutputCSV
        {
            /// <summary>
            /// Reads "save part information". It is plain text.
            /// </summary>
            public const string Text01 = "部材情報の保存";
            /// <summary>
            /// A file-dialog filter matching .csv, in description|pattern form. It is the same
            /// value as PartsInfoInputCSV.Text01, but the two are separate constants.
            /// </summary>
            public const string Text02 = "CSV（カンマ区切り）(*.csv)|*.csv";
            /// <summary>
            /// Reads "part information". HtmlOutText01 has the same words plus a trailing space.
            /// </summary>
            public const string Text03 = "部材情報";
            /// <summary>
            /// Reads "machine number". It is the same value as HtmlOutText02.
            /// </summary>
            public const string Text04 = "機器番号";
            /// <summary>
            /// Reads "branch number". It is the same value as HtmlOutText03.
            /// </summary>
            public const string Text05 = "枝番号";
            /// <summary>
            /// Reads "IFC information". It has no counterpart among the HtmlOutText fields.
            /// </summary>
            public const string Text06 = "IFC情報";
            /// <summary>
            /// Reads "hyperlink name". It is the same value as HtmlOutText04 and
            /// PartsInfoInputCSV.Text06.
            /// </summary>
            public const string Text07 = "ハイパーリンクの名称";
            /// <summary>
            /// Reads "hyperlink address". It is the same value as HtmlOutText05 and
            /// PartsInfoInputCSV.Text07.
            /// </summary>
            public const string Text08 = "ハイパーリンクのアドレス";
            /// <summary>
            /// Reads "save". It is plain text.
            /// </summary>
            public const string Text09 = "保存";
            /// <summary>
            /// Reads "start". It is the same value as AutomaticShaftRouteCreate.PanelText01.
            /// </summary>
            public const string PanelText01 = "開始";
            /// <summary>
            /// Reads "part information" with a trailing ASCII space, unlike Text03. An exact
            /// comparison with Text03 therefore fails.
            /// </summary>
            public const string HtmlOutText01 = "部材情報 ";
            /// <summary>
            /// Reads "machine number". It is a separate constant from Text04 with the same value.
            /// </summary>
            public const string HtmlOutText02 = "機器番号";
            /// <summary>
            /// Reads "branch number". It has the same value as Text05.
            /// </summary>
            public const string HtmlOutText03 = "枝番号";
            /// <summary>
            /// Reads "hyperlink name". It has the same value as Text07.
            /// </summary>
            public const string HtmlOutText04 = "ハイパーリンクの名称";
            /// <summary>
            /// Reads "hyperlink address". It has the same value as Text08.
            /// </summary>
            public const string HtmlOutText05 = "ハイパーリンクのアドレス";
            /// <summary>
            /// Reads "File {0} already exists.\nReplace it?". The escape is a line feed alone with
            /// no carriage return. For example "a.csv" gives "ファイルa.csvは既に存在します。" followed by a new
            /// line.
            /// </summary>
            public const string Format01 = "ファイル{0}は既に存在します。\n置き換えますか？";
            /// <summary>
            /// Reads "Select equipment or user parts and press [Start]; part information of the
            /// selected elements is saved." The "･" separators are half-width middle dots.
            /// </summary>
            public const string Operation01 = "機器器具･ユーザー部材を選択し､[開始する]ボタンを押します。選択した要素の部材情報を保存します";
            /// <summary>
            /// Reads "Press [Start] to save part information of equipment and user parts in the
            /// whole drawing." It differs from Operation03 only in scope.
            /// </summary>
            public const string Operation02 = "[開始する]ボタンを押して､図面全体の機器器具･ユーザー部材の部材情報を保存します";
            /// <summary>
            /// Reads "Press [Start] to save part information of equipment and user parts in the
            /// current view." It is plain text.
            /// </summary>
            public const string Operation03 = "[開始する]ボタンを押して､カレントビューの機器器具･ユーザー部材の部材情報を保存します";
            /// <summary>
            /// Reads "There was no equipment or user part." It is plain text.
            /// </summary>
            public const string Error01 = "機器器具、ユーザー部材がありませんでした。";
            /// <summary>
            /// Reads "Failed to save the CSV file." It uses ASCII "CSV".
            /// </summary>
            public const string Error02 = "CSVファイルの保存に失敗しました。";
            /// <summary>
            /// Reads "Failed to save the HTML file." It parallels Error02.
            /// </summary>
            public const string Error03 = "HTMLファイルの保存に失敗しました。";
            /// <summary>
            /// Reads "No equipment with a machine number set was found." It has no placeholders.
            /// </summary>
            public const string Error04 = "機器番号を設定している機器器具が見つかりませんでした。";
        }
        /// <summary>
        /// 部材情報CSV出力パネル(保存方法)
        /// </summary>
        public class PartsInfoOutputCSVPanel2
        {
            /// <summary>
            /// パネル名(保存方法)
            /// </summary>
            public const string PanelText01 = "保存方法";
        }
        /// <summary>
        /// 部材情報CSV読み込み
        /// </summary>
        public class PartsInfoInputCSV
        {
            /// <summary>
            /// The .csv filter in description|pattern form. It is the same value as
            /// PartsInfoOutputCSV.Text02.
            /// </summary>
            public const string Text01 = "CSV（カンマ区切り）(*.csv)|*.csv";
            /// <summary>
            /// Reads "load part information". There are no Text02 to Text04 fields in this class.
            /// </summary>
            public const string Text05 = "部材情報の読み込み";
            /// <summary>
            /// Reads "hyperlink name". It is the same value as PartsInfoOutputCSV.Text07.
            /// </summary>
            public const string Text06 = "ハイパーリンクの名称";
            /// <summary>
            /// Reads "hyperlink address". It is the same value as PartsInfoOutputCSV.Text08.
            /// </summary>
            public const string Text07 = "ハイパーリンクのアドレス";
            /// <summary>
            /// Reads "Failed to load the CSV file." Here CSV is written in full-width letters, so a
            /// search for ASCII "CSV" does not find this message.
            /// </summary>
            public const string Error01 = "ＣＳＶファイルの読み込みに失敗しました。";
        }
        /// <summary>
        /// 部材情報CSV読み込みダイアログ
        /// </summary>
        public class PartsInfoInputCSVDialog2
        {
            /// <summary>
            /// Reads "No part information with a matching machine number existed." It has no
            /// placeholders.
            /// </summary>
            public const string Text01 = "機器番号が一致する部材情報が存在しませんでした。";
            /// <summary>
            /// A two-column header, "machine number", a tab, "branch number", then CRLF. Rows
            /// appended after it should use the same tab separator to line up under the headings.
            /// </summary>
            public const string Text02 = "機器番号\t枝番号\r\n";
            public const string Format01 = "{0}件中\u3000{1}件の部材情報を読み込みました。";
        }
        /// <summary>
        /// 加工情報の文字列作成
        /// </summary>
        public class RouteInfomationTextCreate
        {
            /// <summary>
            /// Reads "length etc.". There is no Text01 in this class.
            /// </summary>
            public const string Text02 = "長さなど";
            /// <summary>
            /// Reads "joint number". It is the same value as TextCreate.Text48 and Text53.
            /// </summary>
            public const string JointNumber = "継手番号";
            /// <summary>
            /// ツールチップテキスト(基準要素を変更します。)
            /// </summary>
            public const string ToolTip01 = "基準要素を変更します。";
            /// <summary>
            /// 操作メッセージ(基準要素を選択してください)
            /// </summary>
            public const string OperationMessage01 = "基準要素を選択してください。";
            /// <summary>
            /// Reads "write only the system number". It is plain text.
            /// </summary>
            public const string YFabricateOnlyNum = "系統番号のみ記入する";
            /// <summary>
            /// Reads "fabrication totals / unit drawing". The three YFabricateRadioButton values
            /// are numbered from 0.
            /// </summary>
            public const string YFabricateRadioButton0 = "加工集計・ユニット図";
            /// <summary>
            /// Reads "group". It is plain text.
            /// </summary>
            public const string YFabricateRadioButton1 = "グループ";
            /// <summary>
            /// Reads "single item". It is plain text.
            /// </summary>
            public const string YFabricateRadioButton2 = "単品";
        }

        /// <summary>
        /// 加工情報の文字列作成
        /// </summary>
        public class RouteInfomationTextCreateCircuitNumber
        {
            /// <summary>
            /// パネル名(「内容」)
            /// </summary>
            public const string Text01 = "内容";
            /// <summary>
            /// Reads "diameter". It is plain text.
            /// </summary>
            public const string LabelText01 = "直径";
            /// <summary>
            /// Reads "horizontal". It is a single character.
            /// </summary>
            public const string LabelText02 = "横";
            /// <summary>
            /// Reads "Several circuit types were selected." It has no placeholder.
            /// </summary>
            public const string WarningMessage01 = "複数の回路の種類が選択されました。";
        }
        /// <summary>
        /// 加工情報の文字列補助移動
        /// </summary>
        public class RouteInfomationSubStringOffsetMove
        {
            /// <summary>
            /// 操作メッセージ(変更先の位置を指定します)
            /// </summary>
            public const string OperationMessage01 = "変更先の位置を指定します";
            /// <summary>
            /// 操作メッセージ(移動元となる基準点を指定)
            /// </summary>
            public const string OperationMessage02 = "移動元となる基準点を指定します";
            /// <summary>
            /// ツールチップテキスト(移動元となる基準点を変更します。)
            /// </summary>
            public const string ToolTipText01 = "移動元となる基準点を変更します。";
            /// <summary>
            /// パネルテキスト(適用範囲)
            /// </summary>
            public const string PanelText01 = "適用範囲";
        }
        /// <summary>
        /// 加工情報の文字列補助移動(編集)
        /// </summary>
        public class RouteInfomationSubStringOffsetMoveEdit
        {
            /// <summary>
            /// パネルテキスト(編集方法)
            /// </summary>
            public const string PanelText01 = "編集方法";
        }
        /// <summary>
        /// 記入方法パネル
        /// </summary>
        public class RouteInfomationTextCreateFabricateApproachPanel
        {
            /// <summary>
            /// Reads "writing method". It is plain text.
            /// </summary>
            public const string PanelText01 = "記入方法";
        }
        /// <summary>
        /// サイズ・名称記入
        /// </summary>
        public class TextCreate
        {
            /// <summary>
            /// Reads "size and similar text". It is plain text.
            /// </summary>
            public const string Text01 = "サイズなどの文字";
            /// <summary>
            /// Reads "piping, valves, fittings". The items are separated by the half-width "､".
            /// </summary>
            public const string Text02 = "配管､弁類､継手";
            /// <summary>
            /// Reads "duct, damper, chamber, box, diffuser". It uses the same "､" separator.
            /// </summary>
            public const string Text03 = "ダクト､ダンパー､チャンバー､ボックス､制気口";
            /// <summary>
            /// Reads "cable rack, cable duct, raceway, bus duct, conduit". The same list appears in
            /// several CutlengthM prompts.
            /// </summary>
            public const string Text04 = "ケーブルラック､ケーブルダクト､レースウェイ､バスダクト､電線管";
            /// <summary>
            /// Reads "equipment, steel, plate, bracket". It is plain text.
            /// </summary>
            public const string Text05 = "機器器具､鋼材､プレート､ブラケット";
            /// <summary>
            /// Reads "sleeve". It is plain text.
            /// </summary>
            public const string Text06 = "スリーブ";
            /// <summary>
            /// Reads "beam, column, floor, ceiling". It is plain text.
            /// </summary>
            public const string Text07 = "梁､柱､床､天井";
            /// <summary>
            /// Reads "duct". It is plain text.
            /// </summary>
            public const string Text08 = "ダクト";
            /// <summary>
            /// Reads "piping". It is the same value as PipingCreatePanel.Text01.
            /// </summary>
            public const string Text09 = "配管";
            /// <summary>
            /// Reads "catch basin". It is plain text.
            /// </summary>
            public const string Text10 = "桝";
            /// <summary>
            /// Reads "circuit number". It is plain text.
            /// </summary>
            public const string Text11 = "回路番号";
            /// <summary>
            /// Reads "wiring". It is the same value as OptionPurpose.Text03.
            /// </summary>
            public const string Text12 = "配線";
            /// <summary>
            /// 操作メッセージ(書式、引出し線を参照する文字を選択)
            /// </summary>
            public const string Text13 = "書式、引出し線を参照する文字を選択します";
            /// <summary>
            /// Reads "Select the text whose format, leader and decoration are referenced." It
            /// extends Text13 with "decoration".
            /// </summary>
            public const string Text14 = "書式、引出し線、装飾を参照する文字を選択します";
            /// <summary>
            /// Reads "content". It is the same value as
            /// RouteInfomationTextCreateCircuitNumber.Text01.
            /// </summary>
            public const string Text15 = "内容";
            /// <summary>
            /// Reads "base floor of the element". It is plain text.
            /// </summary>
            public const string Text16 = "要素の基準フロア";
            /// <summary>
            /// パネル名(サイズ・名称記入)
            /// </summary>
            public const string Text17 = "サイズ・名称記入";
            /// <summary>
            /// パネル名(記入内容)
            /// </summary>
            public const string Text18 = "記入内容";
            /// <summary>
            /// パネル名(作図方法)
            /// </summary>
            public const string Text19 = "作図方法";
            /// <summary>
            /// リンクダイアログ表記(引出し線)
            /// </summary>
            public const string Text20 = "引出し線";
            /// <summary>
            /// リンクダイアログ表記(引出し線角度指定)
            /// </summary>
            public const string Text21 = "引出し線 (角度指定)";
            /// <summary>
            /// リンクダイアログ表記(中央)
            /// </summary>
            public const string Text22 = "中央";
            /// <summary>
            /// リンクダイアログ表記(線上)
            /// </summary>
            public const string Text23 = "線上";
            /// <summary>
            /// リンクダイアログ表記(任意の位置)
            /// </summary>
            public const string Text24 = "任意の位置";
            /// <summary>
            /// Holds only "×", the multiplication sign U+00D7, not the letter x. Joining two sizes
            /// with it, 200 and 100 give "200×100".
            /// </summary>
            public const string Text25 = "×";
            /// <summary>
            /// NOTE 引出し線の作図(引出し線と書式)
            /// </summary>
            public const string Text26 = "書式を参照する文字を選択します";
            /// <summary>
            /// 竪管記号の余白(矢印)(上向き)
            /// </summary>
            public const string Text27 = "上向き";
            /// <summary>
            /// 竪管記号の余白(矢印)(下向き)
            /// </summary>
            public const string Text28 = "下向き";
            /// <summary>
            /// 竪管記号の余白(矢印)(なし)
            /// </summary>
            public const string Text29 = "なし";
            /// <summary>
            /// 竪管記号の余白(矢印)(竪管記号)
            /// </summary>
            public const string Text30 = "竪管記号";
            /// <summary>
            /// 竪管記号の余白(矢印)(矢印)
            /// </summary>
            public const string Text31 = "矢印";
            /// <summary>
            /// 竪管記号の余白(矢印)(三角)
            /// </summary>
            public const string Text32 = "三角";
            /// <summary>
            /// 竪管記号の余白(矢印)(傾斜付き三角)(傾斜付き三角)
            /// </summary>
            public const string Text33 = "傾斜付き三角";
            /// <summary>
            /// 記入内容(サイズ文字)
            /// </summary>
            public const string Text34 = "サイズ文字";
            /// <summary>
            /// 配管加工(系統名)
            /// </summary>
            public const string Text35 = "系統名";
            /// <summary>
            /// Reads "system number". It sits between Text35 ("system name") and Text37 and has no
            /// doc comment.
            /// </summary>
            public const string Text36 = "系統番号";
            /// <summary>
            /// 桝の加工(桝番号)
            /// </summary>
            public const string Text37 = "桝番号";
            /// <summary>
            /// 配管加工(配管加工)
            /// </summary>
            public const string Text38 = "配管加工";
            /// <summary>
            /// 配管加工(加工番号)
            /// </summary>
            public const string Text39 = "加工番号";
            /// <summary>
            /// Reads "duct fabrication". It is the same value as Text56 further down, but the two
            /// are separate constants.
            /// </summary>
            public const string Text40 = "ダクト加工";
            /// <summary>
            /// 配管加工(添字)
            /// </summary>
            public const string Text41 = "添字";
            /// <summary>
            /// 部屋追加情報
            /// </summary>
            public const string Text42 = "部屋やゾーンの属性";
            /// <summary>
            /// 配線器具(点滅区分)
            /// </summary>
            public const string Text43 = "点滅区分";
            /// <summary>
            /// 要素名を選択ボタン、記入内容
            /// </summary>
            public const string Text44 = "要素";
            /// <summary>
            /// 機器器具「名前」
            /// </summary>
            public const string Text45 = "配線・器具";
            /// <summary>
            /// スパイラルダクト加工「名前」
            /// </summary>
            public const string Text46 = "スパイラルダクト";
            /// <summary>
            /// スパイラルダクト加工「加工番号」
            /// </summary>
            public const string Text47 = "スパイラルダクト加工";
            /// <summary>
            /// グループ「継手番号」
            /// </summary>
            public const string Text48 = "継手番号";
            /// <summary>
            /// 単品「名前」
            /// </summary>
            public const string Text49 = "単品名";
            /// <summary>
            /// 単品「加工番号」
            /// </summary>
            public const string Text50 = "単品番号";
            /// <summary>
            /// グループ「名前」
            /// </summary>
            public const string Text51 = "グループ名";
            /// <summary>
            /// グループ「加工番号」
            /// </summary>
            public const string Text52 = "グループ番号";
            /// <summary>
            /// 記入内容「継手番号」
            /// </summary>
            public const string Text53 = "継手番号";
            /// <summary>
            /// 配管加工「配管加工」
            /// </summary>
            public const string Text54 = "配管加工";
            /// <summary>
            /// 配管加工「加工番号」
            /// </summary>
            public const string Text55 = "加工番号";
            /// <summary>
            /// Reads "duct fabrication". It repeats Text40, so changing only one makes the two
            /// diverge.
            /// </summary>
            public const string Text56 = "ダクト加工";
            /// <summary>
            /// 配管加工「添字(2)」
            /// </summary>
            public const string Text57 = "添字(2)";
            /// <summary>
            /// 配管加工「添字(3)」
            /// </summary>
            public const string Text58 = "添字(3)";

            /// <summary>
            /// 操作メッセージ(竪管記号の記入位置を指定する)
            /// </summary>
            public const string Operation01 = "竪管記号の記入位置を指定します。";
            /// <summary>
            /// 操作メッセージ(文字を編集)
            /// </summary>
            public const string Operation02 = "文字を編集します";
            /// <summary>
            /// Reads "Select the element to link." It is plain text.
            /// </summary>
            public const string Operation03 = "リンクする要素を選択します。";
            /// <summary>
            /// 操作メッセージ(刻み寸法を記入する基点要素を選択する)
            /// </summary>
            public const string Message01 = "{0}を記入する{1}を選択します";
            /// <summary>
            /// 操作メッセージ(引出し線の位置を指定)
            /// </summary>
            public const string Message02 = "引出し線の位置を指定します";
            /// <summary>
            /// 操作メッセージ({0}を記入する位置を指定)
            /// </summary>
            public const string Message03 = "{0}を記入する位置を指定します";
            /// <summary>
            /// 操作メッセージ(${0}の位置を指定します。)
            /// </summary>
            public const string Message04 = "{0}の位置を指定します";
            /// <summary>
            /// 操作メッセージ(竪管､竪ダクトを選択する)
            /// </summary>
            public const string Message05 = "竪管､竪ダクトを選択します";
            /// <summary>
            /// 操作メッセージ(引出し線の頂点を指定して、右クリックの「確定(Enter)」を選)
            /// </summary>
            public const string Message06 = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
            /// <summary>
            /// 操作メッセージ(引出し線の位置か頂点を指定します)
            /// </summary>
            public const string Message07 = "引出し線の位置か頂点を指定します";
            /// <summary>
            /// 操作メッセージ(刻み寸法を記入する基点要素を選択して、右クリックの「確定)
            /// </summary>
            public const string Message08 = "{0}を記入する{1}を選択して、右クリックの「確定(Enter)」を選択します。";
            /// <summary>
            /// Reads "Names could not be written for elements with the following element IDs." It
            /// has no placeholder and no trailing line break, so any ID list needs its own
            /// separator.
            /// </summary>
            public const string Message09 = "以下の要素IDの要素の名称記入ができませんでした。";
            /// <summary>
            /// Reads "No route has been numbered; number it with the [Numbering] command before
            /// running." It has no placeholder.
            /// </summary>
            public const string Error01 = "ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
            /// <summary>
            /// Reads "No catch basin has been numbered; number them with the [Numbering] command
            /// before running." It parallels Error01.
            /// </summary>
            public const string Error02 = "ナンバリングされた桝がありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
            /// <summary>
            /// Reads "No route numbered with 「{0}」…". The placeholder sits inside corner brackets,
            /// so "A" gives "「A」でナンバリングされたルートがありません。…".
            /// </summary>
            public const string Format01 = "「{0}」でナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。";
        }
        /// <summary>
        /// 勾配
        /// </summary>
        public class Tilt
        {
            /// <summary>
            /// エラー1
            /// </summary>
            public const string Error01 = "分岐のルートに対し、高さ指定は行えません。";
            /// <summary>
            /// エラー2
            /// </summary>
            public const string Error02 = "選択した要素が繋がっていません。";
            /// <summary>
            /// 操作メッセージ
            /// </summary>
            public const string Operation01 = "勾配を確認する系統の一部を選択します。";
            /// <summary>
            /// Reads "Select the duct whose slope is removed." It has no placeholders.
            /// </summary>
            public const string Operation02 = "勾配を解除するダクトを選択します";
            /// <summary>
            /// Reads "Select the cable rack, cable duct, raceway or bus duct whose slope is
            /// removed." It uses the "､" separator.
            /// </summary>
            public const string Operation03 = "勾配を解除するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
            /// <summary>
            /// Reads "Select the piping whose slope is removed." It is plain text.
            /// </summary>
            public const string Operation04 = "勾配を解除する配管を選択します";
            /// <summary>
            /// Reads "Select the piping whose slope is set." It pairs with Operation04.
            /// </summary>
            public const string Operation05 = "勾配を設定する配管を選択します";
            /// <summary>
            /// Reads "Check the base point (where the height does not change) shown by the orange
            /// handle and choose 'Confirm (Enter)' from the right-click menu." The brackets and
            /// parentheses are full-width.
            /// </summary>
            public const string Operation06 = "オレンジのハンドルで示された基準点(高さが変わらない位置)を確認して、右クリックの｢確定（Enter）｣を選択します";
            /// <summary>
            /// Reads "Enter the slope value and choose 'Confirm (Enter)'; the base point is shown
            /// by the orange handle." It is plain text.
            /// </summary>
            public const string Operation07 = "勾配値を入力して、右クリックの｢確定（Enter）｣を選択します。勾配の基準点(高さが変わらない位置)はオレンジのハンドルで示されています";
            /// <summary>
            /// Reads "Specify the two reference points; a reference point is where the height was
            /// entered as a number." The "２" is a full-width digit.
            /// </summary>
            public const string Operation08 = "基準となる２点を指定します。基準点は高さを数値で入力した位置です";
            /// <summary>
            /// Reads "Specify the position where the height does not change." It is plain text.
            /// </summary>
            public const string Operation09 = "高さが変わらない位置を指定します";
            /// <summary>
            /// Reads "Check the inclination and choose 'Confirm (Enter)' from the right-click
            /// menu." It has no placeholders.
            /// </summary>
            public const string Operation10 = "傾きを確認して、右クリックの｢確定（Enter）｣を選択します";
            /// <summary>
            /// Reads "Select the duct whose slope is set." It pairs with Operation02.
            /// </summary>
            public const string Operation11 = "勾配を設定するダクトを選択します";
            /// <summary>
            /// リボンインスタンス(「基準点の変更」)
            /// </summary>
            public const string Text01 = "基準点の変更";
            /// <summary>
            /// リボンインスタンス(「選択した部分だけを変更する」)
            /// </summary>
            public const string Text02 = "選択した部分だけを変更する";
            /// <summary>
            /// ツールチップ
            /// </summary>
            public const string Text03 = "勾配の基準点(高さが変わらない位置)を変更します";
            /// <summary>
            /// ツールチップ
            /// </summary>
            public const string Text04 = "高くなる方向を変更します";
            /// <summary>
            /// Reads "no slope". It is plain text.
            /// </summary>
            public const string Text05 = "勾配なし";
            /// <summary>
            /// Reads "link sleeves with the route". It is plain text.
            /// </summary>
            public const string Text06 = "スリーブとルートを連動する";
            /// <summary>
            /// Reads "disconnect equipment from the route". It is plain text.
            /// </summary>
            public const string Text07 = "機器とルートの接続を外す";
            /// <summary>
            /// 編集方法
            /// </summary>
            public const string PanelText01 = "編集方法";
            /// <summary>
            /// Reads "slope value". It is the same value as TiltContext.Text01.
            /// </summary>
            public const string PanelText02 = "勾配値";
            /// <summary>
            /// リボンドロップダウン自動
            /// </summary>
            public const string ComboBoxText01 = "自動";
            /// <summary>
            /// リボンドロップダウン天端
            /// </summary>
            public const string ComboBoxText02 = "天端";
            /// <summary>
            /// リボンドロップダウン中心
            /// </summary>
            public const string ComboBoxText03 = "中心";
            /// <summary>
            /// リボンドロップダウン下端
            /// </summary>
            public const string ComboBoxText04 = "下端";
            /// <summary>
            /// リボンドロップダウン天端(保温含む)
            /// </summary>
            public const string ComboBoxText05 = "天端(保温含む)";
            /// <summary>
            /// リボンドロップダウン下端(保温含む)
            /// </summary>
            public const string ComboBoxText06 = "下端(保温含む)";
        }
        /// <summary>
        /// 勾配
        /// </summary>
        public class TiltContext
        {
            /// <summary>
            /// 「勾配値」
            /// </summary>
            public const string Text01 = "勾配値";
            /// <summary>
            /// ドロップダウン用テキスト(自動)
            /// </summary>
            public const string ComboBoxText01 = "自動";
            /// <summary>
            /// ドロップダウン用テキスト(天端)
            /// </summary>
            public const string ComboBoxText02 = "天端";
            /// <summary>
            /// ドロップダウン用テキスト(中心)
            /// </summary>
            public const string ComboBoxText03 = "中心";
            /// <summary>
            /// ドロップダウン用テキスト(下端)
            /// </summary>
            public const string ComboBoxText04 = "下端";
            /// <summary>
            /// ドロップダウン用テキスト(天端(保温含む))
            /// </summary>
            public const string ComboBoxText05 = "天端(保温含む)";
            /// <summary>
            /// ドロップダウン用テキスト(下端(保温含む))
            /// </summary>
            public const string ComboBoxText06 = "下端(保温含む)";
        }
        /// <summary>
        /// 45°傾斜
        /// </summary>
        public class Tilt45
        {
            /// <summary>
            /// ツールチップ
            /// </summary>
            public const string ToolTipText01 = "基準点を変更します。";
            /// <summary>
            /// パネルテキスト
            /// </summary>
            public const string PanelText01 = "編集方法";
            /// <summary>
            /// リボンドロップダウン用テキスト(自動)
            /// </summary>
            public const string ComboBoxText01 = "自動";
            /// <summary>
            /// リボンドロップダウン用テキスト(天端)
            /// </summary>
            public const string ComboBoxText02 = "天端";
            /// <summary>
            /// リボンドロップダウン用テキスト(中心)
            /// </summary>
            public const string ComboBoxText03 = "中心";
            /// <summary>
            /// リボンドロップダウン用テキスト(下端)
            /// </summary>
            public const string ComboBoxText04 = "下端";
            /// <summary>
            /// リボンドロップダウン用テキスト(天端(保温含む))
            /// </summary>
            public const string ComboBoxText05 = "天端(保温含む)";
            /// <summary>
            /// リボンドロップダウン用テキスト(下端(保温含む))
            /// </summary>
            public const string ComboBoxText06 = "下端(保温含む)";
            /// <summary>
            /// Reads "Select the route." It has no doc comment, unlike Operation02.
            /// </summary>
            public const string Operation01 = "ルートを選択します";
            /// <summary>
            /// 操作インスタンス
            /// </summary>
            public const string Operation02 = "基準座標を指定してください";
            /// <summary>
            /// エラー
            /// </summary>
            public const string Error01 = "処理できない角度が入力されています。";
        }
        /// <summary>
        /// 45°傾斜の角度
        /// </summary>
        public class Tilt45Angle
        {
            /// <summary>
            /// Reads "angle". It is the same value as PipingCreate.Text01.
            /// </summary>
            public const string Text01 = "角度";
        }
        /// <summary>
        /// 45°傾斜
        /// </summary>
        public class Tilt45Context
        {
            /// <summary>
            /// ドロップダウン用テキスト(自動)
            /// </summary>
            public const string ComboBoxText01 = "自動";
            /// <summary>
            /// ドロップダウン用テキスト(天端)
            /// </summary>
            public const string ComboBoxText02 = "天端";
            /// <summary>
            /// ドロップダウン用テキスト(中心)
            /// </summary>
            public const string ComboBoxText03 = "中心";
            /// <summary>
            /// ドロップダウン用テキスト(下端)
            /// </summary>
            public const string ComboBoxText04 = "下端";
            /// <summary>
            /// ドロップダウン用テキスト(天端(保温含む))
            /// </summary>
            public const string ComboBoxText05 = "天端(保温含む)";
            /// <summary>
            /// ドロップダウン用テキスト(下端(保温含む))
            /// </summary>
            public const string ComboBoxText06 = "下端(保温含む)";
        }
        /// <summary>
        /// 高さ表記変更(平面での比較)
        /// </summary>
        public class OptionPlanHeightExpressPanel
        {
            public const string Format01 = "天井より\u3000{0}";
            public const string Format02 = "床\u3000より\u3000{0}";
        }
        /// <summary>
        /// サイズ変更
        /// </summary>
        public class SizeChange
        {
            /// <summary>
            /// リボンボタン「サイズ未定」
            /// </summary>
            public const string Text01 = "サイズ未定";
            /// <summary>
            /// リボンボタン「サイズ」
            /// </summary>
            public const string Text02 = "サイズ";
            /// <summary>
            /// リボンボタン「サイズアップ」
            /// </summary>
            public const string Text03 = "サイズアップ";
            /// <summary>
            /// リボンボタン「サイズダウン」
            /// </summary>
            public const string Text04 = "サイズダウン";
            /// <summary>
            /// リボンボタン「サイズ(W)アップ」
            /// </summary>
            public const string Text05 = "サイズ(W)アップ";
            /// <summary>
            /// リボンボタン「サイズ(W)ダウン」
            /// </summary>
            public const string Text06 = "サイズ(W)ダウン";
            /// <summary>
            /// リボンボタン「サイズ(H)アップ」
            /// </summary>
            public const string Text07 = "サイズ(H)アップ";
            /// <summary>
            /// リボンボタン「サイズ(H)ダウン」
            /// </summary>
            public const string Text08 = "サイズ(H)ダウン";
            /// <summary>
            /// のコンボボックスのアイテムリスト「自動」
            /// </summary>
            public const string ComboBoxText01 = "自動";
            /// <summary>
            /// のコンボボックスのアイテムリスト「天端」
            /// </summary>
            public const string ComboBoxText02 = "天端";
            /// <summary>
            /// のコンボボックスのアイテムリスト「中心」
            /// </summary>
            public const string ComboBoxText03 = "中心";
            /// <summary>
            /// のコンボボックスのアイテムリスト「下端」
            /// </summary>
            public const string ComboBoxText04 = "下端";
            /// <summary>
            /// のコンボボックスのアイテムリスト「天端(保温含む)」
            /// </summary>
            public const string ComboBoxText05 = "天端(保温含む)";
            /// <summary>
            /// のコンボボックスのアイテムリスト「下端(保温含む)」
            /// </summary>
            public const string ComboBoxText06 = "下端(保温含む)";
            /// <summary>
            /// のコンボボックスのアイテムリスト「左端」
            /// </summary>
            public const string ComboBoxText07 = "左端";
            /// <summary>
            /// のコンボボックスのアイテムリスト「右端」
            /// </summary>
            public const string ComboBoxText08 = "右端";
            /// <summary>
            /// Reads "left end (including insulation)". It continues the ComboBoxText07 and 08 pair
            /// with the insulation variants.
            /// </summary>
            public const string ComboBoxText09 = "左端(保温含む)";
            /// <summary>
            /// Reads "right end (including insulation)". It is plain text.
            /// </summary>
            public const string ComboBoxText10 = "右端(保温含む)";
            /// <summary>
            /// Reads "nominal diameter" with a leading ASCII space. The space stays part of any
            /// text this is appended to.
            /// </summary>
            public const string ToolTipText01 = " 呼径";
            /// <summary>
            /// Reads "gas" with a leading space. It is the same value as ToolTipText06.
            /// </summary>
            public const string ToolTipText02 = " ガス";
            /// <summary>
            /// Reads "liquid" with a leading space. It is plain text.
            /// </summary>
            public const string ToolTipText03 = " 液";
            /// <summary>
            /// Reads "width" with a leading space. It is plain text.
            /// </summary>
            public const string ToolTipText04 = " 幅";
            /// <summary>
            /// Reads "thickness" with a leading space. It is plain text.
            /// </summary>
            public const string ToolTipText05 = " 厚み";
            /// <summary>
            /// Reads " gas", identical to ToolTipText02. The two are separate constants, so an edit
            /// to one does not reach the other.
            /// </summary>
            public const string ToolTipText06 = " ガス";
            /// <summary>
            /// Reads "high/low pressure discharge gas" with a leading space. It is plain text.
            /// </summary>
            public const string ToolTipText07 = " 高低圧出ガス";
            /// <summary>
            /// ツールチップテキスト
            /// </summary>
            public const string ToolTipText08 = "サイズを変更する要素を変更します。";
            /// <summary>
            /// Reads "Select the element whose size is changed." It is plain text.
            /// </summary>
            public const string Operation01 = "サイズを変更する要素を選択します";
            /// <summary>
            /// Reads "Cannot change size in one go." It has no placeholder.
            /// </summary>
            public const string Error01 = "一度にサイズ変更できません";
        }
        /// <summary>
        /// 面の統一
        /// </summary>
        public class EqualSurface
        {
            /// <summary>
            /// 操作メッセージ(面を揃える継手を指定します)
            /// </summary>
            public const string Operation01 = "面を揃える継手を指定します";
            /// <summary>
            /// エラー01
            /// </summary>
            public const string Error01 = "ループしているルートに対して揃えができませんでした。";
        }
        /// <summary>
        /// メーカー提供部材の配置
        /// </summary>
        public class ConvertStemToUserParts
        {
            /// <summary>
            /// Reads "placement of manufacturer-supplied parts". It is plain text.
            /// </summary>
            public const string Text01 = "メーカー提供部材の配置";
            /// <summary>
            /// Reads "other". It is plain text.
            /// </summary>
            public const string Text02 = "その他";
            /// <summary>
            /// Reads "load equipment library (standard)" with the library's name in the literal.
            /// There is no Text03 in this class.
            /// </summary>
            public const string Text04 = "機器ライブラリ(BLCJ標準)の読み込み";
            /// <summary>
            /// エラー(読み込み中にエラーが発生しました。)
            /// </summary>
            public const string Error01 = "読み込み中にエラーが発生しました。";
            /// <summary>
            /// エラー(読み込む機器ライブラリ(BLCJ標準)が選択されていません。)
            /// </summary>
            public const string Error02 = "読み込む機器ライブラリ(BLCJ標準)が選択されていません。";
        }
        /// <summary>
        /// 機器番号
        /// </summary>
        public class StemCreate
        {
            /// <summary>
            /// 操作メッセージ(機器番号を配置する位置を指定します。)
            /// </summary>
            public const string Operation01 = "機器番号を配置する位置を指定します。";
        }
        /// <summary>
        /// 立管マーク
        /// </summary>
        public class StandPipeMarkCreate
        {
            /// <summary>
            /// メッセージ01(流れの自動調整が行えませんでした。)
            /// </summary>
            public const string Message01 = "流れの自動調整が行えませんでした。";
        }
        /// <summary>
        /// 機器間接続
        /// </summary>
        public class MachineToMachineRouteCreate
        {
            /// <summary>
            /// Reads "Select the start-side equipment or piping to auto-connect." It is plain text.
            /// </summary>
            public const string Operation01 = "自動接続する始点側の機器器具、配管を選択します。";
            /// <summary>
            /// Reads "Select the end-side equipment to auto-connect." Operation01 and Operation02
            /// name the start side and the end side.
            /// </summary>
            public const string Operation02 = "自動接続する終点側の機器器具を選択します。";
            /// <summary>
            /// Reads "The same room cannot be chosen for both the shaft and the main route." It is
            /// plain text.
            /// </summary>
            public const string Error01 = "シャフト、メインルートには、同じ部屋を選択できません。";
            /// <summary>
            /// Reads "A reverse slope has occurred on the auto-connected route." It is plain text.
            /// </summary>
            public const string Error02 = "自動接続したルートに、逆勾配が発生しています。";
            /// <summary>
            /// Reads "Connection failed." It has no placeholder for a reason.
            /// </summary>
            public const string Error03 = "接続に失敗しました。";
            /// <summary>
            /// ドロップダウン用テキスト(自動 (接続口の材料))
            /// </summary>
            public const string Text01 = "自動(接続口の材料)";
            /// <summary>
            /// Reads "drain hose". The field name starts lower case and is kept as written, so
            /// references must match that case.
            /// </summary>
            public const string subSetName01 = "ドレンホース";
        }
        /// <summary>
        /// 機器間接続タブ(高さ指定パネル)
        /// </summary>
        public class MachineToMachineRouteCreateHeightPanel
        {
            /// <summary>
            /// Reads "height". It repeats AutomaticConnectionGenericHeightPanel.Text01.
            /// </summary>
            public const string Text01 = "高さ";
            /// <summary>
            /// Reads "ceiling". It repeats AutomaticConnectionGenericHeightPanel.Text02.
            /// </summary>
            public const string Text02 = "天井";
            /// <summary>
            /// Reads "floor". It repeats AutomaticConnectionGenericHeightPanel.Text03.
            /// </summary>
            public const string Text03 = "床";
        }
        /// <summary>
        /// 機器間接続タブ(作図場所指定パネル)
        /// </summary>
        public class MachineToMachineRouteCreateSpacePanel
        {
            /// <summary>
            /// Reads "space". It is plain text.
            /// </summary>
            public const string Text01 = "スペース";
            /// <summary>
            /// Reads "PS, shaft" with an ASCII comma. It is plain text.
            /// </summary>
            public const string Text02 = "PS,シャフト";
            /// <summary>
            /// Reads "corridor". It is plain text.
            /// </summary>
            public const string Text03 = "廊下";
        }
        /// <summary>
        /// 部材厚みサイズ設定/追加
        /// </summary>
        public class RefrigerantSizeSettingAdd
        {
            /// <summary>
            /// Reads "gas pipe". It is the same value as Text03 and Text06.
            /// </summary>
            public const string Text01 = "ガス管";
            /// <summary>
            /// Reads "liquid pipe". It is the same value as Text07.
            /// </summary>
            public const string Text02 = "液管";
            /// <summary>
            /// Holds the same "gas pipe" value as Text01. It is a separate constant.
            /// </summary>
            public const string Text03 = "ガス管";
            /// <summary>
            /// Reads "high/low pressure gas pipe". It extends "ガス管" with a prefix, so a Contains
            /// test for Text01 also matches it.
            /// </summary>
            public const string Text04 = "高低圧ガス管";
            /// <summary>
            /// Reads "size". It is the same value as SizeChange.Text02.
            /// </summary>
            public const string Text05 = "サイズ";
            /// <summary>
            /// Reads "gas pipe" again, the third field in this class with that value.
            /// </summary>
            public const string Text06 = "ガス管";
            /// <summary>
            /// Reads "liquid pipe", the same value as Text02.
            /// </summary>
            public const string Text07 = "液管";
            /// <summary>
            /// Reads "0 cannot be given as a size." The zero is literal text.
            /// </summary>
            public const string Warning01 = "サイズに0を指定できません。";
            /// <summary>
            /// Reads "The same size exists." It is plain text.
            /// </summary>
            public const string Warning02 = "同じサイズがあります。";
            /// <summary>
            /// Reads "The same symbol exists." It is plain text.
            /// </summary>
            public const string Warning03 = "同じ記号があります。";
            /// <summary>
            /// Reads "The same symbol and size exist." It covers the case where both Warning02 and
            /// Warning03 would apply at once.
            /// </summary>
            public const string Warning04 = "同じ記号、サイズがあります。";
            /// <summary>
            /// Reads "Enter a symbol." It is plain text.
            /// </summary>
            public const string Warning05 = "記号を入力してください。";
        }
        /// <summary>
        /// 定尺割り
        /// </summary>
        public class CutlengthM
        {
            /// <summary>
            /// 操作メッセージ(定尺割りを行うスパイラルダクトを選択します)
            /// </summary>
            public const string Operation01 = "定尺の割付けを行うスパイラルダクトを選択します";
            /// <summary>
            /// 操作メッセージ(長さを変更するスパイラルダクトを選択します)
            /// </summary>
            public const string Operation02 = "長さを変更するスパイラルダクトを選択します";
            /// <summary>
            /// 操作メッセージ(定尺で割られている部分を結合するスパイラルダクトを選択します)
            /// </summary>
            public const string Operation03 = "定尺で割られた部分を結合するスパイラルダクトを選択します";
            /// <summary>
            /// 操作メッセージ(分割するスパイラルダクトを選択します)
            /// </summary>
            public const string Operation04 = "分割するスパイラルダクトを選択します";
            /// <summary>
            /// 操作メッセージ(定尺割をなくすスパイラルダクト系統の一部を選択する)
            /// </summary>
            public const string Operation05 = "定尺割りをなくすスパイラルダクト系統の一部を選択します";
            /// <summary>
            /// 操作メッセージ(長さを確認するスパイラルダクト系統の一部を選択する)
            /// </summary>
            public const string Operation06 = "長さを確認するスパイラルダクト系統の一部を選択します";
            /// <summary>
            /// 操作メッセージ(長さを変更するスパイラルダクトを指定します)
            /// </summary>
            public const string Operation07 = "長さを変更するスパイラルダクトを指定します";
            /// <summary>
            /// 操作メッセージ(長さを変更する角ダクトを指定します)
            /// </summary>
            public const string Operation08 = "長さを変更する角ダクトを指定します";
            /// <summary>
            /// 操作メッセージ(長さを変更するケーブルラック、バスダクトを指定します)
            /// </summary>
            public const string Operation09 = "長さを変更するケーブルラック、バスダクトを指定します";
            /// <summary>
            /// Reads "Select the cable rack, cable duct, raceway or bus duct to allot standard
            /// lengths to." It mirrors Operation01 for this group of items.
            /// </summary>
            public const string Operation10 = "定尺の割付けを行うケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
            /// <summary>
            /// Reads "Select the cable rack, cable duct, raceway or bus duct whose length is
            /// changed." It is plain text.
            /// </summary>
            public const string Operation11 = "長さを変更するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
            /// <summary>
            /// Reads "Select the … whose parts split at standard lengths are joined." It mirrors
            /// Operation03.
            /// </summary>
            public const string Operation12 = "定尺で割られた部分を結合するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
            /// <summary>
            /// Reads "Select the cable rack, cable duct, raceway or bus duct to split." It mirrors
            /// Operation04.
            /// </summary>
            public const string Operation13 = "分割するケーブルラック､ケーブルダクト､レースウェイ､バスダクトを選択します";
            /// <summary>
            /// Reads "Select part of the … system whose standard-length splitting is removed." It
            /// mirrors Operation05.
            /// </summary>
            public const string Operation14 = "定尺割りをなくすケーブルラック､ケーブルダクト､レースウェイ､バスダクト系統の一部を選択します";
            /// <summary>
            /// Reads "Select part of the … system whose length is checked." It mirrors Operation06.
            /// </summary>
            public const string Operation15 = "長さを確認するケーブルラック､ケーブルダクト､レースウェイ､バスダクト系統の一部を選択します";
            /// <summary>
            /// Reads "Select the rectangular duct to allot standard lengths to." The numbering
            /// jumps from 15 to 20, so the names do not form a continuous run.
            /// </summary>
            public const string Operation20 = "定尺の割付けを行う角ダクトを選択します";
            /// <summary>
            /// Reads "Select the rectangular duct whose length is changed." It says "select" where
            /// Operation08 says "specify".
            /// </summary>
            public const string Operation21 = "長さを変更する角ダクトを選択します";
            /// <summary>
            /// Reads "Select the rectangular duct whose split parts are joined." It is plain text.
            /// </summary>
            public const string Operation22 = "定尺で割られた部分を結合する角ダクトを選択します";
            /// <summary>
            /// Reads "Select the rectangular duct to split." It is plain text.
            /// </summary>
            public const string Operation23 = "分割する角ダクトを選択します";
            /// <summary>
            /// Reads "Select part of the rectangular duct system whose standard-length splitting is
            /// removed." It is plain text.
            /// </summary>
            public const string Operation24 = "定尺割りをなくす角ダクト系統の一部を選択します";
            /// <summary>
            /// Reads "Select part of the rectangular duct system whose length is checked." It ends
            /// the 20s group that parallels Operation01 to 06.
            /// </summary>
            public const string Operation25 = "長さを確認する角ダクト系統の一部を選択します";

            /// <summary>
            /// ボタンマウスホーバー時メッセージ(管材の定尺でルートを割りなおす)
            /// </summary>
            public const string ToolTipMessage01 = "管材の定尺でルートを割りなおします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを変更する)
            /// </summary>
            public const string ToolTipMessage02 = "配管の長さを変更します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(結合する)
            /// </summary>
            public const string ToolTipMessage03 = "２本の配管を１本に結合します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(分割する)
            /// </summary>
            public const string ToolTipMessage04 = "指定した長さで配管を分割します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(定尺割りをなくす)
            /// </summary>
            public const string ToolTipMessage05 = "指定した配管を含む系統の定尺割りをなくします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを確認する)
            /// </summary>
            public const string ToolTipMessage06 = "指定した配管を含む系統の長さを表示します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(管材の定尺でルートを割りなおす)
            /// </summary>
            public const string ToolTipMessage07 = "管材の定尺でルートを割りなおします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを変更する)
            /// </summary>
            public const string ToolTipMessage08 = "スパイラルダクトの長さを変更します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(結合する)
            /// </summary>
            public const string ToolTipMessage09 = "２本のスパイラルダクトを１本に結合します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(分割する)
            /// </summary>
            public const string ToolTipMessage10 = "指定した長さでスパイラルダクトを分割します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(定尺割りをなくす)
            /// </summary>
            public const string ToolTipMessage11 = "指定したスパイラルダクトを含む系統の定尺割りをなくします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを確認する)
            /// </summary>
            public const string ToolTipMessage12 = "指定したスパイラルダクトを含む系統の長さを表示します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(管材の定尺でルートを割りなおす)
            /// </summary>
            public const string ToolTipMessage13 = "管材の定尺でルートを割りなおします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを変更する)
            /// </summary>
            public const string ToolTipMessage14 = "ケーブルラック、バスダクトの長さを変更します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(結合する)
            /// </summary>
            public const string ToolTipMessage15 = "２本のケーブルラック、バスダクトを１本に結合します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(分割する)
            /// </summary>
            public const string ToolTipMessage16 = "指定した長さでケーブルラック、バスダクトを分割します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(定尺割りをなくす)
            /// </summary>
            public const string ToolTipMessage17 = "指定したケーブルラック、バスダクトを含む系統の定尺割りをなくします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを確認する)
            /// </summary>
            public const string ToolTipMessage18 = "指定したケーブルラック、バスダクトを含む系統の長さを表示します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(管材の定尺でルートを割りなおす)
            /// </summary>
            public const string ToolTipMessage19 = "管材の定尺でルートを割りなおします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを変更する)
            /// </summary>
            public const string ToolTipMessage20 = "角ダクトの長さを変更します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(結合する)
            /// </summary>
            public const string ToolTipMessage21 = "２本の角ダクトを１本に結合します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(分割する)
            /// </summary>
            public const string ToolTipMessage22 = "指定した長さで角ダクトを分割します。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(定尺割りをなくす)
            /// </summary>
            public const string ToolTipMessage23 = "指定した角ダクトを含む系統の定尺割りをなくします。";
            /// <summary>
            /// ボタンマウスホーバー時メッセージ(長さを確認する)
            /// </summary>
            public const string ToolTipMessage24 = "指定した角ダクトを含む系統の長さを表示します。";
        }
        /// <summary>
        /// 線図からの呼び出し
        /// </summary>
        public class CalcElPipeSizeCableListDialog
        {
            /// <summary>
            /// Reads "cable outer diameter". It is plain text.
            /// </summary>
            public const string Text01 = "ケーブル外径";
        }
        /// <summary>
        /// 中間点の材料変更
        /// </summary>
        public class WiringMaterialChange
        {
            /// <summary>
            /// 操作メッセージ
            /// </summary>
            public const string Operation01 = "材料を変更するケーブルを指定します";
        }
        /// <summary>
        /// 中間点の材料変更
        /// </summary>
        public class WiringMaterialChangePanel
        {
            /// <summary>
            /// Reads "material". It is plain text.
            /// </summary>
            public const string Text01 = "材料";
        }
        /// <summary>
        /// 用途記号の削除
        /// </summary>
        public class PurposeMarkDelete
        {
            /// <summary>
            /// 操作メッセージ(単線を選択します。)
            /// </summary>
            public const string Operation01 = "単線を選択します。";
        }
        /// <summary>
        /// 用途記号のリセット
        /// </summary>
        public class PurposeMarkReset
        {
            /// <summary>
            /// 操作メッセージ(単線を選択します。)
            /// </summary>
            public const string Operation01 = "単線を選択します。";
        }
        /// <summary>
        /// 機械基礎
        /// </summary>
        public class MachineFoundation
        {
            /// <summary>
            /// タブテキスト(機械基礎)
            /// </summary>
            public const string Text01 = "機械基礎";
            /// <summary>
            /// 矩形編集モードテキスト(機械基礎の横幅)
            /// </summary>
            public const string Text02 = "機械基礎の横幅";
            /// <summary>
            /// 矩形編集モードテキスト(機械基礎の縦幅)
            /// </summary>
            public const string Text03 = "機械基礎の縦幅";
            /// <summary>
            /// 操作インスタンス(四角指定1)
            /// </summary>
            public const string Text04 = "{0}の四辺になる位置を４ヶ所､指定します。１点目は{0}を描き出す位置を指定します。(断面ビューからの指定はできません)";
            /// <summary>
            /// 操作インスタンス(四角指定2)
            /// </summary>
            public const string Text05 = "２点目は､{0}を指定します";
            /// <summary>
            /// 操作インスタンス(四角指定3)
            /// </summary>
            public const string Text06 = "３点目は､{0}を指定します";
            /// <summary>
            /// 操作インスタンス(四角指定4)
            /// </summary>
            public const string Text07 = "４点目で､{0}を決定します。(この描き方は１､２点目で{0}を､３､４点目で{1}を指定してもかまいません)";
            /// <summary>
            /// 操作インスタンス(対角指定1)
            /// </summary>
            public const string Text08 = "{0}の対角点になる位置を２ヶ所､指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
            /// <summary>
            /// 操作インスタンス(対角指定2)
            /// </summary>
            public const string Text09 = "対角にあたる､もう一方の頂点を指定します";
            /// <summary>
            /// 操作インスタンス(配置指定)
            /// </summary>
            public const string Text10 = "{0}を配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";
            /// <summary>
            /// 操作インスタンス(編集指定)
            /// </summary>
            public const string Text11 = "{0}の端点になる位置を指定します。";
            /// <summary>
            /// 編集メニューテキスト(辺の移動)
            /// </summary>
            public const string Text12 = "辺の移動";
            /// <summary>
            /// Reads "add vertex". Unlike Text12 it has no doc comment, and ToolTipText02 is its
            /// longer form.
            /// </summary>
            public const string Text13 = "頂点の追加";
            /// <summary>
            /// Reads "move vertex". It pairs with ToolTipText04.
            /// </summary>
            public const string Text14 = "頂点の移動";
            /// <summary>
            /// Reads "delete vertex". It pairs with ToolTipText03.
            /// </summary>
            public const string Text15 = "頂点の削除";
            /// <summary>
            /// パネルテキスト(編集方法)
            /// </summary>
            public const string PanelText01 = "編集方法";
            /// <summary>
            /// ツールチップテキスト(辺の移動)
            /// </summary>
            public const string ToolTipText01 = "辺を移動します。";
            /// <summary>
            /// ツールチップテキスト(頂点の追加)
            /// </summary>
            public const string ToolTipText02 = "頂点を追加します。";
            /// <summary>
            /// ツールチップテキスト(頂点の削除)
            /// </summary>
            public const string ToolTipText03 = "頂点を削除します。";
            /// <summary>
            /// ツールチップテキスト(頂点の移動)
            /// </summary>
            public const string ToolTipText04 = "頂点を移動します。";
            /// <summary>
            /// 操作インスタンス(移動する辺を指定)
            /// </summary>
            public const string Operation01 = "移動する辺を指定します";
            /// <summary>
            /// 操作インスタンス(追加する頂点を指定)
            /// </summary>
            public const string Operation02 = "追加する辺上の頂点を指定します";
            /// <summary>
            /// 操作インスタンス(移動する頂点を指定)
            /// </summary>
            public const string Operation03 = "移動する頂点を指定します";
            /// <summary>
            /// 操作インスタンス(削除する頂点を指定)
            /// </summary>
            public const string Operation04 = "削除する頂点を指定します";
            /// <summary>
            /// エラー01
            /// </summary>
            public const string Error01 = "他の辺と交差した機械基礎を作成することはできません。";
            /// <summary>
            /// エラー02
            /// </summary>
            public const string Error02 = "機械基礎の頂点数を２個以下にすることは出来ません。";

            /// <summary>
            /// エラー03
            /// </summary>
            public const string Error03 = "機械基礎の辺の一部が他の辺と交差するため、移動させることはできません。";

            /// <summary>
            /// エラー04
            /// </summary>
            public const string Error04 = "機械基礎の一部が反転するため、移動させることはできません。";

        }
        /// <summary>
        /// NORLETIA　共通
        /// </summary>
        public class NorleTiaCommand
        {
            /// <summary>
            /// メールアドレスを入力してください。
            /// </summary>
            public const string Warning01 = "メールアドレスを入力してください。";
            /// <summary>
            /// パスワードを入力してください。
            /// </summary>
            public const string Warning02 = "パスワードを入力してください。";
            /// <summary>
            /// DK-BIMクライアントが見つかりません。パスを確認してください。
            /// </summary>
            public const string Warning03 = "DK-BIMクライアントが見つかりません。パスを確認してください。";
            /// <summary>
            /// 計算条件を選択してください。
            /// </summary>
            public const string Warning04 = "計算条件を選択してください。";
            /// <summary>
            /// DK-BIMサーバーとの通信中にエラーが発生しました。
            /// </summary>
            public const string NorleTiaServerError = "DK-BIMサーバーとの通信中にエラーが発生しました。";
            /// <summary>
            /// DK-BIMへのログインに失敗しました。
            /// </summary>
            public const string NorleTiaLoginError = "DK-BIMへのログインに失敗しました。";
            /// <summary>
            /// 不明なエラーです。
            /// </summary>
            public const string NorleTiaApiError01 = "不明なエラーです。";
            /// <summary>
            /// 利用規約が改定されています。{1001}
            /// </summary>
            public const string NorleTiaApiError02 = "利用規約が改定されています。(1001)";
            /// <summary>
            /// 他のPCでログインしています。{1002}
            /// </summary>
            public const string NorleTiaApiError03 = "他のPCでログインしています。(1002)";
            /// <summary>
            /// パスワードの有効期限が切れています。{1004}
            /// </summary>
            public const string NorleTiaApiError04 = "パスワードの有効期限が切れています。(1004)";
            /// <summary>
            /// このアカウントはロック中です。{1005}
            /// </summary>
            public const string NorleTiaApiError05 = "このアカウントはロック中です。(1005)";
            /// <summary>
            /// このアカウントは利用停止中です。{1006}
            /// </summary>
            public const string NorleTiaApiError06 = "このアカウントは利用停止中です。(1006)";
            /// <summary>
            /// メールアドレスまたはパスワードが正しくありません。{1007, 1008}
            /// </summary>
            public const string NorleTiaApiError07 = "メールアドレスまたはパスワードが正しくありません。(1007/1008)";
            /// <summary>
            /// 最新バージョンへのアップデートが必要です。{1009}
            /// </summary>
            public const string NorleTiaApiError08 = "最新バージョンへのアップデートが必要です。(1009)";
            /// <summary>
            /// 物件が見つかりません。{1101}
            /// </summary>
            public const string NorleTiaApiError09 = "物件が見つかりません。(1101)";
            /// <summary>
            /// 計算条件が見つかりません。{}
            /// </summary>
            public const string NorleTiaApiError10 = "計算条件が見つかりません。()";
            /// <summary>
            /// デフォルトの物件名
            /// </summary>
            public const string DefaultBuildingName = "新規物件1";
            /// <summary>
            /// デフォルトの計算条件名
            /// </summary>
            public const string DefaultCalcCondName = "新規計算条件1";
        }
        /// <summary>
        /// NORLETIA　冷媒選定
        /// </summary>
        public class NorleTiaCalcRefrigerant
        {
            /// <summary>
            /// 選定結果の反映
            /// </summary>
            public const string Text01 = "選定結果の反映";
            /// <summary>
            /// 冷媒選定の結果を反映しました。
            /// </summary>
            public const string Message01 = "冷媒選定の結果を反映しました。";
            /// <summary>
            /// アドインの追加を行ってください。
            /// </summary>
            public const string Warning01 = "アドインの追加を行ってください。";
            /// <summary>
            /// 室外機が1台以上接続された系統を選択してください。
            /// </summary>
            public const string Warning02 = "室外機が1台以上接続された系統を選択してください。";
            /// <summary>
            /// 室内機が1台以上接続された系統を選択してください。
            /// </summary>
            public const string Warning03 = "室内機が1台以上接続された系統を選択してください。";
            /// <summary>
            /// 出力する系統がありません。
            /// </summary>
            public const string Warning04 = "出力する系統がありません。";
            /// <summary>
            /// DK-BIMに物件名、計算条件が登録されていません。DK-BIMで登録してから計算を行ってください。
            /// </summary>
            public const string Warning05 = "DK-BIMに物件名、計算条件が登録されていません。\nDK-BIMで登録してから計算を行ってください。";
            /// <summary>
            /// 室外機「name」の系統は接続されていない配管(pipeId)があるため出力されません。
            /// {0} = 室外機部材名
            /// {1} = 配管要素ID
            /// </summary>
            public const string WarningFormat01 = "室外機「{0}」の系統は接続されていない配管({1})があるため出力されません。";
            /// <summary>
            /// 室外機「name」の系統は接続されていない冷媒ヘッダー(Id)があるため出力されません。
            /// {0} = 室外機部材名
            /// {1} = 冷媒ヘッダー要素ID
            /// </summary>
            public const string WarningFormat02 = "室外機「{0}」の系統は接続されていない冷媒ヘッダー({1})があるため出力されません。";
            /// <summary>
            /// 室外機「name」の系統は接続されていないBSユニット/マルチ冷媒制御ユニット(Id)があるため出力されません。
            /// {0} = 室外機部材名
            /// {1} = BSユニット/マルチ冷媒制御ユニット要素ID
            /// </summary>
            public const string WarningFormat03 = "室外機「{0}」の系統は接続されていないBSユニット/マルチ冷媒制御ユニット({1})があるため出力されません。";
            /// <summary>
            /// 室外機「name」の系統はBSユニット/マルチ冷媒制御ユニットの下流にBSユニット/マルチ冷媒制御ユニット(pipeId)が接続されているため出力されません。
            /// {0} = 室外機部材名
            /// {1} = BSユニット/マルチ冷媒制御ユニット要素ID
            /// </summary>
            public const string WarningFormat04 = "室外機「{0}」の系統はBSユニット/マルチ冷媒制御ユニットの下流にBSユニット/マルチ冷媒制御ユニット({1})が接続されているため出力されません。";
            /// <summary>
            /// 室外機「name」の系統は空調機器種別が設定されていない要素(Id)があるため出力されません。
            /// {0} = 室外機部材名
            /// {1} = 空調機器種別が設定されていない要素ID
            /// </summary>
            public const string WarningFormat05 = "室外機「{0}」の系統は空調機器種別が設定されていない要素({1})があるため出力されません。";
            /// <summary>
            /// 物件名または計算条件名が見つかりませんでした。DK-BIMクライアントが起動中の場合、[更新]を押下すると、新規物件名または新規計算条件名の内容が反映されます。
            /// </summary>
            public const string Error01 = "物件名または計算条件名が見つかりませんでした。DK-BIMクライアントが起動中の場合、[更新]を押下すると、新規物件名または新規計算条件名の内容が反映されます。";
            /// <summary>
            /// DK-BIMクライアントの呼び出しでエラーが発生しました。{0}
            /// {0} = エラー情報
            /// </summary>
            public const string ErrorFormat01 = "DK-BIMクライアントの呼び出しでエラーが発生しました。({0})";
            /// <summary>
            /// 計算結果の読み込み中にエラーが発生しました。{0}
            /// {0} = エラー情報
            /// </summary>
            public const string ErrorFormat02 = "計算結果の読み込み中にエラーが発生しました。({0})";
            /// <summary>
            /// 冷媒系統を選択してください
            /// </summary>
            public const string Operation01 = "冷媒系統を選択してください";
            /// <summary>
            /// 冷媒選定
            /// </summary>
            public const string PanelText01 = "冷媒選定";
            /// <summary>
            /// 対象範囲
            /// </summary>
            public const string PanelText02 = "対象範囲";
        }
        /// <summary>
        /// NORLETIA　機器選定
        /// </summary>
        public class NorleTiaSelectParts
        {
            /// <summary>
            /// 選定結果の読み込み
            /// </summary>
            public const string Text01 = "選定結果の読み込み";
            /// <summary>
            /// 選定結果の反映
            /// </summary>
            public const string Text02 = "選定結果の反映";
            /// <summary>
            /// 機器の選定結果を反映しました。
            /// </summary>
            public const string Message01 = "機器の選定結果を反映しました。";
            /// <summary>
            /// アドインの追加を行ってください。
            /// </summary>
            public const string Warning01 = "アドインの追加を行ってください。";
            /// <summary>
            /// DK-BIMに物件名、計算条件が登録されていません。DK-BIMで登録してから計算を行ってください。
            /// </summary>
            public const string Warning02 = "DK-BIMに物件名、計算条件が登録されていません。\nDK-BIMで登録してから計算を行ってください。";
            /// <summary>
            /// 物件名または計算条件名が見つかりませんでした。DK-BIMクライアントが起動中の場合、[更新]を押下すると、新規物件名または新規計算条件名の内容が反映されます。
            /// </summary>
            public const string Error01 = "物件名または計算条件名が見つかりませんでした。DK-BIMクライアントが起動中の場合、[更新]を押下すると、新規物件名または新規計算条件名の内容が反映されます。";
            /// <summary>
            /// DK-BIMクライアントの呼び出しでエラーが発生しました。{0}
            /// {0} = エラー情報
            /// </summary>
            public const string ErrorFormat01 = "DK-BIMクライアントの呼び出しでエラーが発生しました。({0})";
            /// <summary>
            /// 計算結果の読み込み中にエラーが発生しました。{0}
            /// {0} = エラー情報
            /// </summary>
            public const string ErrorFormat02 = "計算結果の読み込み中にエラーが発生しました。({0})";
            /// <summary>
            /// 冷媒系統を選択してください
            /// </summary>
            public const string Operation01 = "冷媒系統を選択してください";
            /// <summary>
            /// 機器の選定
            /// </summary>
            public const string PanelText01 = "機器の選定";
            /// <summary>
            /// 対象範囲
            /// </summary>
            public const string PanelText02 = "対象範囲";
            /// <summary>
            /// フロア（NORLETIA）
            /// </summary>
            public const string ColumnText01 = "フロア(NORLETIA)";
            /// <summary>
            /// 室名（NORLETIA）
            /// </summary>
            public const string ColumnText02 = "室名(NORLETIA)";
            /// <summary>
            /// 室記号（NORLETIA）
            /// </summary>
            public const string ColumnText03 = "室記号(NORLETIA)";
            /// <summary>
            /// フロア（配置）
            /// </summary>
            public const string ColumnText04 = "フロア(配置)";
            /// <summary>
            /// 部屋（配置）
            /// </summary>
            public const string ColumnText05 = "部屋(配置)";
            /// <summary>
            /// 型番（配置）
            /// </summary>
            public const string ColumnText06 = "型番(配置)";
            /// <summary>
            /// 台数（配置）
            /// </summary>
            public const string ColumnText07 = "台数(配置)";
            /// <summary>
            /// 型番（変更前）
            /// </summary>
            public const string ColumnText08 = "型番(変更前)";
            /// <summary>
            /// 台数（変更前）
            /// </summary>
            public const string ColumnText09 = "台数(変更前)";
            /// <summary>
            /// 部材が見つかりません
            /// </summary>
            public const string PartsTooltipText01 = "(部材が見つかりません)";
            /// <summary>
            /// メーカー提供部材
            /// </summary>
            public const string PartsTooltipText02 = "(メーカー提供部材)";
            /// <summary>
            /// ユーザー部材
            /// </summary>
            public const string PartsTooltipText03 = "(ユーザー部材)";
            /// <summary>
            /// 室外機
            /// </summary>
            public const string PartsTooltipText04 = "[室外機]";
            /// <summary>
            /// 室内機
            /// </summary>
            public const string PartsTooltipText05 = "[室内機]";
            /// <summary>
            /// 系統
            /// </summary>
            public const string DefaultSystemName = "系統";
            /// <summary>
            /// 室記号（NORLETIA）
            /// </summary>
            public const string RoomSymbolPropertyName = "室記号(NORLETIA)";
        }
        /// <summary>
        /// NORLETIA　騒音計算
        /// </summary>
        public class NorleTiaCalcNoise
        {
            /// <summary>
            /// DK-BIMに計算データを送信しました。
            /// </summary>
            public const string Message01 = "DK-BIMに計算データを送信しました。";
            /// <summary>
            /// {0}点の室外機が見つからなかったため選択を解除しました。
            /// {0}室外機の見つからなかったルート箇所
            /// </summary>
            public const string MessageFormat01 = "{0}点の室外機が見つからなかったため選択を解除しました。";
            /// <summary>
            /// {0}点の防音壁が見つからなかったため選択を解除しました。
            /// {0}防音壁の見つからなかったルート箇所
            /// </summary>
            public const string MessageFormat02 = "{0}点の防音壁が見つからなかったため選択を解除しました。";
            /// <summary>
            /// アドインの追加を行ってください。
            /// </summary>
            public const string Warning01 = "アドインの追加を行ってください。";
            /// <summary>
            /// 受音点は最大10点までしか登録できません。
            /// </summary>
            public const string Warning02 = "受音点は最大10点までしか登録できません。";
            /// <summary>
            /// DK-BIMに物件名、計算条件が登録されていません。DK-BIMで登録してから計算を行ってください。
            /// </summary>
            public const string Warning03 = "DK-BIMに物件名、計算条件が登録されていません。\nDK-BIMで登録してから計算を行ってください。";
            /// <summary>
            /// DK-BIMクライアントの呼び出しでエラーが発生しました。{0}
            /// {0} = エラー情報
            /// </summary>
            public const string ErrorFormat01 = "DK-BIMクライアントの呼び出しでエラーが発生しました。({0})";
            /// <summary>
            /// 受音点を指定してください
            /// </summary>
            public const string Operation01 = "受音点を指定してください";
            /// <summary>
            /// 室外機を選択してください
            /// </summary>
            public const string Operation02 = "室外機を選択してください";
            /// <summary>
            /// 防音壁を選択してください
            /// </summary>
            public const string Operation03 = "防音壁を選択してください";
            /// <summary>
            /// 騒音計算
            /// </summary>
            public const string PanelText01 = "騒音計算";
            /// <summary>
            /// 計算対象
            /// </summary>
            public const string PanelText02 = "計算対象";
            /// <summary>
            /// 一覧
            /// </summary>
            public const string PanelText03 = "一覧";
        }
        /// <summary>
        /// 重量算出用サイズ設定(板厚が指定されている場合)
        /// </summary>
        public class OptionWeightSettingPanel
        {
            /// <summary>
            /// Reads "weight". It is plain text.
            /// </summary>
            public const string Text01 = "重量";
            /// <summary>
            /// Reads "size". It is plain text.
            /// </summary>
            public const string Text02 = "サイズ";
            /// <summary>
            /// Reads "plate thickness [mm]". The unit in ASCII brackets is part of the value.
            /// </summary>
            public const string Text03 = "板厚[mm]";
            /// <summary>
            /// Reads "long side [mm]". It is plain text.
            /// </summary>
            public const string Text04 = "長辺[mm]";
            /// <summary>
            /// Reads "or more". It is the same value as Error03 and PurposeEditDialog.Text01.
            /// </summary>
            public const string Text05 = "それ以上";
            /// <summary>
            /// Reads "unit weight [kg/m]". It is plain text.
            /// </summary>
            public const string Text06 = "単位重量[kg/m]";
            /// <summary>
            /// Reads "unit weight [kg/㎡]". The "㎡" is one compatibility character, not "m²", so a
            /// text comparison against "m2" or "m²" fails.
            /// </summary>
            public const string Text07 = "単位重量[kg/㎡]";
            /// <summary>
            /// Reads "Enter a value greater than 0." It is the same value as
            /// PurposeEditThermalInsulationThicknessDialog.Error04.
            /// </summary>
            public const string Error01 = "0より大きい値を入力してください。";
            /// <summary>
            /// Reads "That size is already defined." It is the same value as
            /// PurposeEditThermalInsulationThicknessDialog.Error05.
            /// </summary>
            public const string Error02 = "そのサイズはすでに定義されています。";
            /// <summary>
            /// 「以上」
            /// </summary>
            public const string Error03 = "それ以上";
        }
        /// <summary>
        /// オプション(技術計算)流体重量
        /// </summary>
        public class OptionFluidWeightSettingPanel
        {
            /// <summary>
            /// Reads "fluid weight". It is plain text.
            /// </summary>
            public const string Text01 = "流体重量";
        }
        /// <summary>
        /// 保温厚の設定
        /// </summary>
        public class PurposeEditThermalInsulationThicknessDialog
        {
            /// <summary>
            /// 保温厚の設定
            /// </summary>
            public const string Text01 = "保温厚の設定";
            /// <summary>
            /// それ以上
            /// </summary>
            public const string Text02 = "それ以上";
            /// <summary>
            /// 長辺
            /// </summary>
            public const string Text03 = "長辺";
            /// <summary>
            /// エラーメッセージ(サイズが設定されていません。)
            /// </summary>
            public const string Error01 = "サイズが設定されていません。";
            /// <summary>
            /// エラーメッセージ(保温厚が設定されていません。)
            /// </summary>
            public const string Error02 = "保温厚が設定されていません。";
            /// <summary>
            /// エラーメッセージ(保温厚が0以上の値ではありません。)
            /// </summary>
            public const string Error03 = "0以上の値を入力して下さい。";
            /// <summary>
            /// エラーメッセージ(0より大きい値を入力してください。)
            /// </summary>
            public const string Error04 = "0より大きい値を入力してください。";
            /// <summary>
            /// エラーメッセージ(すでに指定されているサイズです)
            /// </summary>
            public const string Error05 = "そのサイズはすでに定義されています。";
        }
        /// <summary>
        /// 保温厚の設定の反映用ダイアログ
        /// </summary>
        public class PurposeSelectedTreeDialog
        {
            /// <summary>
            /// Reads "purposes to apply to". It is plain text.
            /// </summary>
            public const string Text01 = "反映する用途";
            /// <summary>
            /// Reads "electrical". It is plain text.
            /// </summary>
            public const string Text02 = "電気";
        }
        /// <summary>
        /// 用途別線作図
        /// </summary>
        public class PurposeConfigureDialog
        {
            /// <summary>
            /// Reads "yes / present". It is the paired opposite of Text02.
            /// </summary>
            public const string Text01 = "あり";
            /// <summary>
            /// Reads "none". It is the same value as several other "なし" fields, each held
            /// separately.
            /// </summary>
            public const string Text02 = "なし";
            /// <summary>
            /// Reads "Applies the settings to the layer.\n※ Applied when the [Purpose settings]
            /// dialog is closed with [OK]." The \n is a line feed alone, and ※ is a reference mark.
            /// </summary>
            public const string Message01 = "レイヤーに設定を反映します。\n※[用途の設定]ダイアログを[OK]で閉じると反映します。";
            /// <summary>
            /// Reads "Adds a layer." with the same line break and note as Message01.
            /// </summary>
            public const string Message02 = "レイヤーを追加します。\n※[用途の設定]ダイアログを[OK]で閉じると反映します。";
        }
        /// <summary>
        /// 用途の編集基本
        /// </summary>
        public class OptionPurposeConfigurePanel
        {
            /// <summary>
            /// Same shape as PurposeConfigureDialog.Message01, but the note names the [Settings]
            /// dialog instead.
            /// </summary>
            public const string Message01 = "レイヤーに設定を反映します。\n※[設定]ダイアログを[OK]で閉じると反映します。";
            /// <summary>
            /// Same shape as PurposeConfigureDialog.Message02, naming the [Settings] dialog.
            /// </summary>
            public const string Message02 = "レイヤーを追加します。\n※[設定]ダイアログを[OK]で閉じると反映します。";
        }
        /// <summary>
        /// 用途の編集
        /// </summary>
        public class PurposeEditDialog
        {
            /// <summary>
            /// Reads "or more". It is the same value as OptionWeightSettingPanel.Text05.
            /// </summary>
            public const string Text01 = "それ以上";
        }
        /// <summary>
        /// Holds one label for the bus duct drawing-rule section. The class has no doc comment.
        /// </summary>
        public class OptionDrawingElectricExpressPanel
        {
            /// <summary>
            /// Reads "drawing rules for bus ducts". It is plain text.
            /// </summary>
            public const string Text01 = "バスダクトの作図規則";
        }
        /// <summary>
        /// 用途の編集
        /// </summary>
        public class PurposeEdit
        {
            /// <summary>
            /// 給気
            /// </summary>
            public const string Text01 = "給気";
            /// <summary>
            /// 還気・排気
            /// </summary>
            public const string Text02 = "還気・排気";
            /// <summary>
            /// 外気
            /// </summary>
            public const string Text03 = "外気";
            /// <summary>
            /// 排煙
            /// </summary>
            public const string Text04 = "排煙";
            /// <summary>
            /// 対応する用途
            /// </summary>
            public const string Text05 = "対応する用途";
            /// <summary>
            /// 対応する工事項目
            /// </summary>
            public const string Text06 = "対応する工事項目";
            /// <summary>
            /// 冷媒
            /// </summary>
            public const string Text07 = "冷媒";
            /// <summary>
            /// なし
            /// </summary>
            public const string Text08 = "なし";
            /// <summary>
            /// すべての用途に設定を反映しました。
            /// </summary>
            public const string Message01 = "すべての用途に[パッキンを入れる]の設定を反映しました。";
        }
        /// <summary>
        /// オプション(用途の編集)
        /// </summary>
        public class OptionPurpose
        {
            /// <summary>
            /// 未設定
            /// </summary>
            public const string Text01 = "未設定";
            /// <summary>
            /// 用途の削除
            /// </summary>
            public const string Text02 = "用途の削除";
            /// <summary>
            /// 配線
            /// </summary>
            public const string Text03 = "配線";
            /// <summary>
            /// 器具
            /// </summary>
            public const string Text04 = "器具";
            /// <summary>
            /// 用途の編集
            /// </summary>
            public const string Text05 = "用途の編集";
            /// <summary>
            /// 用途の追加
            /// </summary>
            public const string Text06 = "用途の追加";
            /// <summary>
            /// 給気
            /// </summary>
            public const string Text07 = "給気";
            /// <summary>
            /// 還気・排気
            /// </summary>
            public const string Text08 = "還気・排気";
            /// <summary>
            /// 外気
            /// </summary>
            public const string Text09 = "外気";
            /// <summary>
            /// 排煙
            /// </summary>
            public const string Text10 = "排煙";
            /// <summary>
            /// 対応する用途
            /// </summary>
            public const string Text11 = "対応する用途";
            /// <summary>
            /// 対応する工事項目
            /// </summary>
            public const string Text12 = "対応する工事項目";
            /// <summary>
            /// 冷媒
            /// </summary>
            public const string Text13 = "冷媒";
            /// <summary>
            /// 用途ファイル (*.RebroPurpose)|*.RebroPurpose
            /// </summary>
            public const string Text14 = "用途ファイル (*.RebroPurpose)|*.RebroPurpose";
            /// <summary>
            /// 用途の読み込み
            /// </summary>
            public const string Text15 = "用途の読み込み";
            /// <summary>
            /// 用途
            /// </summary>
            public const string Text16 = "用途";
            /// <summary>
            /// 用途の保存
            /// </summary>
            public const string Text17 = "用途の保存";
            /// <summary>
            /// ダッシュ
            /// </summary>
            public const string Text18 = " ― ";
            /// <summary>
            /// 共有の設定
            /// </summary>
            public const string Text19 = "共有の設定";
            /// <summary>
            /// なし
            /// </summary>
            public const string Text20 = "なし";
            /// <summary>
            /// すべての用途に設定を反映しました。
            /// </summary>
            public const string Message01 = "すべての用途に[パッキンを入れる]の設定を反映しました。";
            /// <summary>
            /// 前文(参照)
            /// </summary>
            public const string Message03 = "材料";
            /// <summary>
            /// 中黒
            /// </summary>
            public const string Message04 = "・";
            /// <summary>
            /// 線種
            /// </summary>
            public const string Message05 = "線種";
            /// <summary>
            /// 改行
            /// </summary>
            public const string Message07 = "[材料]\n";
            /// <summary>
            /// 読点
            /// </summary>
            public const string Message08 = "、";
            /// <summary>
            /// 改行
            /// </summary>
            public const string Message09 = "[線種]\n";
            /// <summary>
            /// 用途が参照している{0}を追加しました。
            /// </summary>
            public const string Message10 = "用途が参照している{0}を追加しました。\n";
            /// <summary>
            /// {0}の用途を変えることができません。{1}の用途は最低ひとつ必要です。
            /// </summary>
            public const string Error01 = "{0}の用途を変えることができません。{1}の用途は最低ひとつ必要です。";
            /// <summary>
            /// {0}は削除できません。{1}の用途は最低ひとつ必要です。
            /// </summary>
            public const string Error02 = "{0}は削除できません。{1}の用途は最低ひとつ必要です。";
            /// <summary>
            /// 設定の[図面の初期値]-[レイヤー]で使用されているため、削除できません。
            /// </summary>
            public const string Error03 = "設定の[図面の初期値]-[レイヤー]で使用されているため、削除できません。";
            /// <summary>
            /// 前文(図面)
            /// </summary>
            public const string Error04 = "図面";
            /// <summary>
            /// 区切り記号
            /// </summary>
            public const string Error05 = "、";
            /// <summary>
            /// 文言(レイヤー)
            /// </summary>
            public const string Error06 = "レイヤー";
            /// <summary>
            /// {0}で使用されているため、削除できません。
            /// </summary>
            public const string Error07 = "{0}で使用されているため、削除できません。";
            /// <summary>
            /// エラーメッセージ(保存する用途がありません。)
            /// </summary>
            public const string Error08 = "保存する用途がありません。";
            /// <summary>
            /// エラーメッセージ(用途の保存中にエラーが発生しました。)
            /// </summary>
            public const string Error09 = "用途の保存中にエラーが発生しました。";
            /// <summary>
            /// エラーメッセージ(読み込む拡張線種がありません)
            /// </summary>
            public const string Error10 = "読み込む拡張線種がありません。";
        }
        /// <summary>
        /// ピースの移動
        /// </summary>
        public class RouteInfomationModifyPieceMove
        {
            /// <summary>
            /// Reads "Specify the destination position." It has a full stop, unlike
            /// MachineParamChange.Operation01.
            /// </summary>
            public const string Message01 = "変更先の位置を指定します。";
        }
        /// <summary>
        /// 保温
        /// </summary>
        public class InsulationWrap
        {
            /// <summary>
            /// Reads "insulation". It is the same value as InsulationDisplay.PanelText01.
            /// </summary>
            public const string PanelText01 = "保温";
        }
        /// <summary>
        /// 保温の表示/非表示
        /// </summary>
        public class InsulationDisplay
        {
            /// <summary>
            /// コンテキストテキスト(すべてのビューで保温を表示する)
            /// </summary>
            public const string Text01 = "すべてのビューで保温を表示する";
            /// <summary>
            /// コンテキストテキスト(平面ビューで保温を表示する)
            /// </summary>
            public const string Text02 = "平面ビューで保温を表示する";
            /// <summary>
            /// コンテキストテキスト(現在のビューのみで保温を表示する)
            /// </summary>
            public const string Text03 = "現在のビューのみで保温を表示する";
            /// <summary>
            /// コンテキストテキスト(すべてのビューで保温を非表示にする)
            /// </summary>
            public const string Text04 = "すべてのビューで保温を非表示にする";
            /// <summary>
            /// コンテキストテキスト(平面ビューで保温を非表示にする)
            /// </summary>
            public const string Text05 = "平面ビューで保温を非表示にする";
            /// <summary>
            /// コンテキストテキスト(現在のビューのみで保温を非表示にする)
            /// </summary>
            public const string Text06 = "現在のビューのみで保温を非表示にする";
            /// <summary>
            /// 保温
            /// </summary>
            public const string PanelText01 = "保温";
            /// <summary>
            /// 操作メッセージ
            /// </summary>
            public const string Operation01 = "保温の表示/非表示を変更する要素を選択します";
        }
        /// <summary>
        /// オプション(加工記入文字列作成)
        /// </summary>
        public class OptionRouteInfomationFormatPanel
        {
            /// <summary>
            /// Reads "Cannot delete all settings." It has no placeholders.
            /// </summary>
            public const string Error01 = "設定をすべて削除できません。";
        }
        /// <summary>
        /// ダクト工法ダイアログ
        /// </summary>
        public class FabricateDuctMethodChange
        {
            /// <summary>
            /// ドン付け工法
            /// </summary>
            public const string Text01 = "ドン付け工法";
            /// <summary>
            /// 工法
            /// </summary>
            public const string Text02 = "工法";
            /// <summary>
            /// 設定なし
            /// </summary>
            public const string Text03 = "なし";
            /// <summary>
            /// 設定に依存
            /// </summary>
            public const string Text04 = "設定に依存";
            /// <summary>
            /// 手入力
            /// </summary>
            public const string Text05 = "手入力";
            /// <summary>
            /// 操作メッセージ
            /// </summary>
            public const string Operation01 = "加工方法を変更する要素を選択します。";
            /// <summary>
            /// 操作メッセージ
            /// </summary>
            public const string Operation02 = "変更するハンドルをクリックします。";
        }
        /// <summary>
        /// ダクト工法パネル
        /// </summary>
        public class FabricateDuctMethodChangePanel
        {
            /// <summary>
            /// 加工方法
            /// </summary>
            public const string Text01 = "加工方法";
            /// <summary>
            /// 工法
            /// </summary>
            public const string Text02 = "工法";
            /// <summary>
            /// はぜ
            /// </summary>
            public const string Text03 = "はぜ";
            /// <summary>
            /// 補強リブ
            /// </summary>
            public const string Text04 = "補強リブ";
            /// <summary>
            /// シール
            /// </summary>
            public const string Text05 = "シール";
            /// <summary>
            /// 横補強
            /// </summary>
            public const string Text06 = "横補強";
            /// <summary>
            /// 縦補強
            /// </summary>
            public const string Text07 = "縦補強";
            /// <summary>
            /// 開口の拡張
            /// </summary>
            public const string Text08 = "開口の拡張";
        }
        /// <summary>
        /// 定尺割り(配管加工)
        /// </summary>
        public class CutlengthMPanel2
        {
            /// <summary>
            /// Reads "system". It is plain text.
            /// </summary>
            public const string PanelText01 = "系統";
            /// <summary>
            /// Reads "single unit". It pairs with PanelText01.
            /// </summary>
            public const string PanelText02 = "単体";
        }
        /// <summary>
        /// 定尺割り(パッキン)
        /// </summary>
        public class CutlengthMPanel3
        {
            /// <summary>
            /// パネル名(パッキンの設定)
            /// </summary>
            public const string PanelText01 = "パッキンの設定";
            /// <summary>
            /// パネル名
            /// </summary>
            public const string PanelText02 = "ガスケットの設定";
            /// <summary>
            /// コンボボックスのテキスト(配管加工)
            /// </summary>
            public const string Text01 = "配管加工";
            /// <summary>
            /// コンボボックスのテキスト(パッキン)
            /// </summary>
            public const string Text02 = "パッキン";
        }
        /// <summary>
        /// エルボSカーブ変換
        /// </summary>
        public class ElbowToScurvePanel
        {
            /// <summary>
            /// 作図方法
            /// </summary>
            public const string PanelText01 = "作図方法";
        }
        /// <summary>
        /// パッキン更新
        /// </summary>
        public class PackingUpdate
        {
            /// <summary>
            /// Reads "The gasket could not be inserted." It is plain text.
            /// </summary>
            public const string Error01 = "パッキンが挿入できませんでした。";
        }
        /// <summary>
        /// 排煙系統を追加
        /// </summary>
        public class SimulationSystemAdd
        {
            /// <summary>
            /// Reads "Select the first element of the section to add to the system." The digit 1 is
            /// literal.
            /// </summary>
            public const string OperationMessage01 = "系統に追加する区間の1要素目を選択します。";
            /// <summary>
            /// Reads "Select the second element of the section to add to the system." It follows
            /// OperationMessage01.
            /// </summary>
            public const string OperationMessage02 = "系統に追加する区間の2要素目を選択します。";
            /// <summary>
            /// Reads "Select the element to add to the system group." It is plain text.
            /// </summary>
            public const string OperationMessage03 = "系統グループに追加する要素を選択します。";
            /// <summary>
            /// Reads "Select the element to add to the system." It is plain text.
            /// </summary>
            public const string OperationMessage04 = "系統に追加する要素を選択します。";
            /// <summary>
            /// Reads "Adding systems..." and ends with three ASCII dots.
            /// </summary>
            public const string ProgressMessage = "系統を追加しています...";
            /// <summary>
            /// Reads "Adding systems was cancelled." It is plain text.
            /// </summary>
            public const string CancelMessage = "系統の追加はキャンセルされました。";
            /// <summary>
            /// Reads "No system that can be added was found." It is the same value as
            /// SimulationSystemAddBySmokeExhaust.ErrorMessage01.
            /// </summary>
            public const string ErrorMessage01 = "追加できる系統は見つかりませんでした。";
            /// <summary>
            /// Reads "The section could not be selected; equipment may lie between or the path may
            /// be broken." It has no placeholders.
            /// </summary>
            public const string ErrorMessage02 = "区間を選択することができませんでした。間に機器が含まれるか、経路が途切れている可能性があります。";
        }
        /// <summary>
        /// 配管(排煙要素)の自動割当
        /// </summary>
        public class SimulationSystemAddBySmokeExhaust
        {
            /// <summary>
            /// Reads "A system group with the same name exists. It will be replaced with the new
            /// one; continue?" It ends with a full-width question mark.
            /// </summary>
            public const string QuestionMessage01 = "既に同名の系統グループがあります。新しい系統グループに差し替えますが続行しますか？";
            /// <summary>
            /// Holds the same value as SimulationSystemAdd.ErrorMessage01, as a separate constant.
            /// </summary>
            public const string ErrorMessage01 = "追加できる系統は見つかりませんでした。";
        }
        /// <summary>
        /// シミュレーション系統選択ダイアログ
        /// </summary>
        public class SimulationSystemMultiSelectDialog
        {
            /// <summary>
            /// Reads "Check one or more systems." The "１" is a full-width digit.
            /// </summary>
            public const string ErrorMessage = "１個以上の系統にチェックを入れてください。";
        }
        /// <summary>
        /// 静圧エクセル出力
        /// </summary>
        public class StaticPressureExcelExport
        {
            /// <summary>
            /// Needs two arguments and ends with a hyphen and a trailing space. For example "A" and
            /// "B" give "圧力損失計算（A - B）- ", so anything appended follows that space. The field name
            /// spelling is kept as written.
            /// </summary>
            public const string FilrName = "圧力損失計算（{0} - {1}）- ";
            /// <summary>
            /// Same shape as FilrName with the prefix "smoke exhaust calculation". "A" and "B" give
            /// "排煙計算（A - B）- ".
            /// </summary>
            public const string FilrNameSmoke = "排煙計算（{0} - {1}）- ";
            /// <summary>
            /// Reads "Failed to output the report." It is the same value as
            /// LiftingHeightExcelExport.ErrorMessage.
            /// </summary>
            public const string ErrorMessage = "帳票の出力に失敗しました。";
            /// <summary>
            /// Reads "intake". It is plain text.
            /// </summary>
            public const string Text01 = "吸込口";
            /// <summary>
            /// Reads "outlet". It is plain text.
            /// </summary>
            public const string Text02 = "吹出口";
            /// <summary>
            /// Reads "size undetermined". It is the same value as SizeChange.Text01 and
            /// LiftingHeightExcelExport.Text01.
            /// </summary>
            public const string Text03 = "サイズ未定";
            /// <summary>
            /// Reads "room not set". It is plain text.
            /// </summary>
            public const string Text04 = "部屋未設定";
            /// <summary>
            /// Reads "louver". It is plain text.
            /// </summary>
            public const string Text05 = "ガラリ";
            /// <summary>
            /// Reads "ceiling outlet". It is plain text.
            /// </summary>
            public const string Text06 = "天井吹出";
        }
        /// <summary>
        /// 給排水エクセル出力
        /// </summary>
        public class LiftingHeightExcelExport
        {
            /// <summary>
            /// Reads "piping resistance calculation ({0} - {1}) - " and needs two arguments. Like
            /// StaticPressureExcelExport.FilrName it ends in a trailing space.
            /// </summary>
            public const string FilrName = "配管抵抗計算（{0} - {1}）- ";
            /// <summary>
            /// Holds the same value as StaticPressureExcelExport.ErrorMessage.
            /// </summary>
            public const string ErrorMessage = "帳票の出力に失敗しました。";
            /// <summary>
            /// Reads "size undetermined". It is the same value as StaticPressureExcelExport.Text03.
            /// </summary>
            public const string Text01 = "サイズ未定";
        }
        /// <summary>
        /// 排煙面積エクセル出力ダイアログ
        /// </summary>
        public class SmokeExhaustAreaExportExcelDialog
        {
            /// <summary>
            /// Reads "Select what to output." It is plain text.
            /// </summary>
            public const string ErrorMessage = "出力対象を選択してください。";
        }
        /// <summary>
        /// 管作図パネル
        /// </summary>
        public class PipingCreatePanel
        {
            /// <summary>
            /// 操作メッセージ(参照する要素を選択します)
            /// </summary>
            public const string Message02 = "参照する要素を選択します";
            /// <summary>
            /// Reads "piping". It is the same value as TextCreate.Text09.
            /// </summary>
            public const string Text01 = "配管";
            /// <summary>
            /// Reads "duct". It is the same value as TextCreate.Text08.
            /// </summary>
            public const string Text02 = "ダクト";
        }
        /// <summary>
        /// 線からの経路情報作図
        /// </summary>
        public class PipingCreateFromLines
        {
            /// <summary>
            /// Reads "search extended elements". It is the first of three short step labels.
            /// </summary>
            public const string Text01 = "拡張要素の検索";
            /// <summary>
            /// Reads "generate path information". It is plain text.
            /// </summary>
            public const string Text02 = "経路情報の生成";
            /// <summary>
            /// Reads "draw the path". It is plain text.
            /// </summary>
            public const string Text03 = "経路の作図";
            /// <summary>
            /// 操作メッセージ(経路を示す線を選択します)
            /// </summary>
            public const string Operation01 = "経路を示す線を選択します。";
        }
        /// <summary>
        /// 線からの経路情報作図
        /// </summary>
        public class PipingCreateFromLinesExpansionPanel
        {
            /// <summary>
            /// パネル名(拡張設定)
            /// </summary>
            public const string PanelText01 = "拡張設定";
        }
    }
}
