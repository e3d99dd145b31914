/*
 * Supplies Japanese UI text for part commands: search-highlight markers, connection ports, a part
 * tree with search and user-part management, user part and symbol registration, and the size
 * fields of parametric duct, pipe and box fittings. Each nested class is a bag of const strings
 * that the compiler inlines into reading code. Member prefixes do not reliably tell content: the
 * Error members of the duct and pipe classes hold bare field labels, not sentences. Parts is
 * partial, so more nested classes may be declared alongside these.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class Parts
            {
                /// <summary>
                /// Its nested classes hold only constants, which are read through the type name
                /// without an instance.
                /// </summary>
                public Parts() { }

                /// <summary>
                /// 検索結果ハイライト表示の作成
                /// </summary>
                public class PartsSearchPointCreate
                {
                    /// <summary>
                    /// Text02 to Text07 are the marker styles for a highlight point (dot, circle,
                    /// rectangle, diagonal cross, plus sign, circle with plus), and Text01 heads
                    /// that choice.
                    /// </summary>
                    public const string Text01 = "作図方法";
                    public const string Text02 = "ドット";
                    public const string Text03 = "丸";
                    public const string Text04 = "矩形";
                    public const string Text05 = "クロス";
                    public const string Text06 = "十字";
                    public const string Text07 = "丸・十字";

                    public const string Operation01 = "点を配置する位置を指定します";
                }
                public class DesignSymbolConnectingPortCreate
                {
                    public const string Text01 = "接続口の設定";

                    public const string Operation01 = "接続口の位置を指定します。";
                }
                public class RouteInfomationTextCreateArg
                {
                    public const string Text01 = "サイズ";
                }
                public class SpotPartsCtrlTree
                {
                    /// <summary>
                    /// Text11 and Text13 both hold ガス (gas), beside Text12 liquid and Text14
                    /// high/low-pressure gas. Duplicate values are separate constants, so editing
                    /// one leaves the other unchanged.
                    /// </summary>
                    public const string Text01 = "単線";
                    public const string Text02 = "共有の設定";
                    public const string Text03 = "雨水桝";
                    public const string Text04 = "汚水桝";
                    public const string Text05 = "その他";
                    public const string Text06 = "検索";
                    public const string Text07 = "部材の検索";
                    public const string Text08 = "部材情報のリセット";
                    public const string Text09 = "型番の登録";
                    public const string Text10 = "型番の編集";
                    public const string Text11 = "ガス";
                    public const string Text12 = "液";
                    public const string Text13 = "ガス";
                    public const string Text14 = "高低圧ガス";
                    public const string Text15 = "φ";
                    public const string Text16 = "プロパティの削除";
                    public const string Text17 = "フォルダの削除";
                    public const string Text18 = "ユーザー部材の編集";
                    public const string Text19 = "ユーザー部材の削除";
                    public const string Text20 = "型番の削除";
                    public const string Text21 = "ライブラリに登録";
                    /// <summary>
                    /// Text22 and Text23 already include their full-width parentheses, so appending
                    /// one to a name needs no extra brackets.
                    /// </summary>
                    public const string Text22 = "（共有）";
                    public const string Text23 = "（ローカル）";
                    public const string Text24 = "桝深さ";
                    public const string Text25 = "フォルダ";
                    /// <summary>
                    /// Text26 and Text27 are the full-width letters Ｗ and Ｈ, so an ordinal
                    /// comparison with ASCII W or H does not match.
                    /// </summary>
                    public const string Text26 = "Ｗ";
                    public const string Text27 = "Ｈ";
                    /// <summary>
                    /// Text28 and Text29 hold the 26 full-width capital and small Latin letters in
                    /// order, each a single UTF-16 char. Index n gives letter n+1: Text28[2] is Ｃ
                    /// and Text29[25] is ｚ.
                    /// </summary>
                    public const string Text28 = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";
                    public const string Text29 = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ";

                    /// <summary>
                    /// Each tooltip prefix ends with a full-width colon between spaces, so a value
                    /// appended after it reads as common name, name, abbreviation or product
                    /// number.
                    /// </summary>
                    public const string ToolTipText01 = "通称 ： ";
                    public const string ToolTipText02 = "名称 ： ";
                    public const string ToolTipText03 = "略号 ： ";
                    public const string ToolTipText04 = "品番 ： ";

                    /// <summary>
                    /// Message03 to Message07 ask for confirmation before resetting parametric
                    /// values or deleting a saved user part, folder, user part or model number.
                    /// Message08 tells the user to clear the option that fits the size to the
                    /// insertion target before entering parameters.
                    /// </summary>
                    public const string Message03 = "パラメトリックのパラメータ値をリセットしますか？";
                    public const string Message04 = "ユーザー部材が保存されていますが削除しますか？";
                    public const string Message05 = "フォルダを削除しますか？";
                    public const string Message06 = "ユーザー部材を削除しますか？";
                    public const string Message07 = "型番を削除しますか？";
                    public const string Message08 = "パラメータを入力するには、「サイズを挿入先に合わせる」のチェックを外して、サイズを選んでください。";

                    /// <summary>
                    /// Error05 ends with " = ", so whatever text is appended reads as the item
                    /// missing from PropertyPartsOrder.xml.
                    /// </summary>
                    public const string Error01 = "部材が選択されていません。";
                    public const string Error02 = "不正な入力値が存在します。\n";
                    public const string Error03 = "すでに存在する型番は登録できません。";
                    public const string Error04 = "すでに存在する型番に編集できません。";
                    public const string Error05 = "PropertyPartsOrder.xmlに設定がありません。 = ";

                    /// <summary>
                    /// Warning02 refuses to edit a read-only user part and points to editing a copy
                    /// instead, and Warning03 refuses to delete system model numbers.
                    /// </summary>
                    public const string Warning01 = "プロパティを削除しますか？";
                    public const string Warning02 = "読み取り専用のユーザー部材のため編集できません。\n「ユーザー部材のコピー」をした部材を編集してください。";
                    public const string Warning03 = "システムの型番は削除できません。";
                    /// <summary>
                    /// Format01 puts the search term {0} inside corner brackets to report that
                    /// nothing matched.
                    /// </summary>
                    public const string Format01 =  "「{0}」に一致する部材は見つかりませんでした。";
                }

                /// <summary>
                /// UserPartsResetDlg.Error01 and SpotPartsCtrlResetDlg.Error01 hold the same
                /// sentence in separate classes, so a change to one does not reach the other.
                /// </summary>
                public class UserPartsResetDlg
                {
                    public const string Error01 = "リセットする項目にチェックを入れてください";
                }
                public class SpotPartsCommandArg
                {
                    /// <summary>
                    /// Message01 asks whether to overwrite an existing name, while Error01 reports
                    /// the same clash as an error. Error02 states that provided tab lists cannot be
                    /// overwritten.
                    /// </summary>
                    public const string Text01 = "部材の配置";
                    public const string Text02 = "共有の設定";
                    public const string Text03 = "上書き確認";
                    public const string Message01 = "既に同じ名前が存在しますが上書きしますか？";
                    public const string Error01 = "既に同じ名前が存在します。";
                    public const string Error02 = "提供されたタブ・リストは上書きできません。";
                }
                public class SpotPartsCtrlImage
                {
                    public const string Text01 = "システムエラー";
                    /// <summary>
                    /// Format01 puts the command name in {0} and ends with a newline and a space,
                    /// so appended detail starts on a new line after one space.
                    /// </summary>
                    public const string Format01 = "コマンド（{0}）の作成ができませんでした。\n ";
                }
                public class UserPartsCreateItem
                {
                    /// <summary>
                    /// Text01 and Text03 are the add and edit captions, paired with Text02
                    /// (creation date) and Text04 (last updated).
                    /// </summary>
                    public const string Text01 = "ユーザー部材の追加";
                    public const string Text02 = "新規作成日";
                    public const string Text03 = "ユーザー部材の編集";
                    public const string Text04 = "最終更新日";
                    public const string Text05 = "ガス";
                    public const string Text06 = "液";
                    public const string Text07 = "ガス";
                    public const string Text08 = "高低圧ガス";
                    public const string Text09 = "ユーザー部材の登録";
                    public const string Text10 = "プロパティの削除";
                    public const string Text11 = "Ｗ";
                    public const string Text12 = "Ｈ";
                    public const string Text13 = "メーカー名";
                    public const string Text14 = "備考";

                    /// <summary>
                    /// valueListText01 to valueListText08 list view faces: plan, underside, right,
                    /// left, front, back and right front. Entries 01 and 08 both hold 平面 (plan),
                    /// just as Text05 and Text07 both hold ガス.
                    /// </summary>
                    public const string valueListText01 = "平面";
                    public const string valueListText02 = "裏面";
                    public const string valueListText03 = "右面";
                    public const string valueListText04 = "左面";
                    public const string valueListText05 = "正面";
                    public const string valueListText06 = "背面";
                    public const string valueListText07 = "右前面";
                    public const string valueListText08 = "平面";

                    /// <summary>
                    /// Message01 reports that switching between real size and on-paper size reset
                    /// the port position adjustments.
                    /// </summary>
                    public const string Message01 = "実寸と用紙上が切り替えられたので、口の位置調整情報を初期化しました。";

                    public const string Error01 = "Partsの読み込みに失敗しました";
                    public const string Error02 = "型番が入力されていません。";
                    public const string Error03 = "名称が入力されていません。";

                    public const string Warning01 = "プロパティを削除しますか？";
                }
                public class SpotPartsCtrlResetDlg
                {
                    public const string Error01 = "リセットする項目にチェックを入れてください";
                }
                public class SprayWaterCircleDisplay
                {
                    public const string Operation01 = "放水円を非表示にするスプリンクラーヘッドを選択します";
                    public const string Operation02 = "放水円を表示するスプリンクラーヘッドを選択します";
                }
                public class PartsConnectingPort
                {
                    /// <summary>
                    /// Members are bound by name, so the numbers in these names need not be
                    /// consecutive. Text03 and Text09 both hold ガス, and Text06 and Text07 label the
                    /// W and H sizes.
                    /// </summary>
                    public const string Text03 = "ガス";
                    public const string Text04 = "液";
                    public const string Text06 = "サイズW";
                    public const string Text07 = "サイズH";
                    public const string Text09 = "ガス";
                    public const string Text10 = "高低圧ガス";
                    public const string Text11 = "サイズ";
                    
                }
                public class MachineCtrlHeader
                {
                    /// <summary>
                    /// Format01 fills {0} with a tapping number, so 3 gives No.3のタッピング. Error01
                    /// reports a position where drawing is not possible.
                    /// </summary>
                    public const string Text02 = "空調配管";
                    public const string Text03 = "冷温水(往)";
                    public const string Text04 = "鉄ソケット";
                    public const string Text05 = "タッピングの追加";
                    public const string Text10 = "その他の配管";
                    public const string Text12 = "左端";
                    public const string Format01 = "No.{0}のタッピング";
                    public const string Error01 = "作図できない位置が指定されました";

                }
                public class UserPartsCreate
                {
                    public const string Text01 = "フォルダの追加";
                    public const string Text02 = "フォルダ名の変更";
                    public const string Text03 = "￥";
                    public const string Text04 = "移動";
                    /// <summary>
                    /// Text05 to Text24 hold the circled numbers ① to ⑳, so TextN holds circled
                    /// N−4: Text14 is ⑩ and Text24 is ⑳.
                    /// </summary>
                    public const string Text05 = "①";
                    public const string Text06 = "②";
                    public const string Text07 = "③";
                    public const string Text08 = "④";
                    public const string Text09 = "⑤";
                    public const string Text10 = "⑥";
                    public const string Text11 = "⑦";
                    public const string Text12 = "⑧";
                    public const string Text13 = "⑨";
                    public const string Text14 = "⑩";
                    public const string Text15 = "⑪";
                    public const string Text16 = "⑫";
                    public const string Text17 = "⑬";
                    public const string Text18 = "⑭";
                    public const string Text19 = "⑮";
                    public const string Text20 = "⑯";
                    public const string Text21 = "⑰";
                    public const string Text22 = "⑱";
                    public const string Text23 = "⑲";
                    public const string Text24 = "⑳";
                    public const string Text25 = "ユーザー部材の登録";
                    public const string Text26 = "部材の登録";

                    public const string Message01 = "フォルダが選択されていません。";

                    /// <summary>
                    /// Error01 to Error05 reject an empty folder name, a failed parts load, an
                    /// empty item, a duplicate item and an item the system already uses.
                    /// </summary>
                    public const string Error01 = "フォルダ名が入力されていません。";
                    public const string Error02 = "Partsの読み込みに失敗しました";
                    public const string Error03 = "項目が入力されていません。";
                    public const string Error04 = "すでに存在する項目は設定できません。";
                    public const string Error05 = "システムで使用している項目は設定できません。";

                    /// <summary>
                    /// Operation01 matches DesignSymbolCreate.Operation02 character for character
                    /// but is a separate constant. Both use half-width corner brackets ｢｣ around
                    /// 確定（Enter）, while DesignSymbolCreate.Operation03 uses 「」 with ASCII
                    /// parentheses.
                    /// </summary>
                    public const string Operation01 = "図形を選択して、右クリックの｢確定（Enter）｣を選択します";
                    public const string Operation02 = "部材の基準位置を指定します";
                }
                public class PartsRegist
                {
                    /// <summary>
                    /// PartsRegist holds the completion notices for output and registration and the
                    /// failure notice for saving a file.
                    /// </summary>
                    public const string Message01 = "出力完了";
                    public const string Message02 = "登録完了";

                    public const string Error01 = "ファイルの保存に失敗しました。";
                }
                public class SpotPartsControl
                {
                    public const string Text01 = "～";
                }
                public class UserPartsCreateTab
                {
                    public const string Text01 = "タブの追加";
                    public const string Text02 = "タブ名の変更";

                    public const string Error01 = "タブ名が入力されていません。";
                }
                public class DesignSymbolCreate
                {
                    /// <summary>
                    /// Text01 and Text02 are the add and edit captions for single-line symbols, and
                    /// Format01 puts a single-line distance in {0}. Error04 explains that only user
                    /// parts registered on this PC can be registered.
                    /// </summary>
                    public const string PanelText01 = "部材の登録";

                    public const string Text01 = "単線記号の追加";
                    public const string Text02 = "単線記号の編集";

                    public const string Operation01 = "基準点を指定します";
                    public const string Operation02 = "図形を選択して、右クリックの｢確定（Enter）｣を選択します";
                    public const string Operation03 = "隠線範囲の図形を選択して、右クリックの「確定(Enter)」を選択します";
                    public const string Format01 = "単線距離{0}";

                    public const string Error01 = "単線記号の設定ファイルが読み込めませんでした。";
                    public const string Error02 = "編集する記号が見つかりません。";
                    public const string Error03 = "記号の登録中にエラーが起きました。";
                    public const string Error04 = "選択された部材はこの図面にのみ存在するユーザー部材です。このPCに登録されたユーザー部材以外を登録することはできません。";

                }
                public class SymbolCreate
                {
                    public const string PanelText01 = "記号サイズ";
                }
                public class PipeCtrlCell
                {
                    /// <summary>
                    /// Error01 to Error08 hold only field names (box size, depth, sloped part,
                    /// bottom thickness, step, mud pocket, lid size, connecting pipe size).
                    /// ComboBoxText01 to ComboBoxText11 list box and marker types.
                    /// </summary>
                    public const string Text01 = "角";
                    public const string Text02 = "人孔桝";
                    public const string Text03 = "小口径塩ビ桝";
                    public const string ComboBoxText01 = "インバート桝";
                    public const string ComboBoxText02 = "ため桝";
                    public const string ComboBoxText03 = "トラップ桝";
                    public const string ComboBoxText04 = "ドロップ桝";
                    public const string ComboBoxText05 = "雨水桝";
                    public const string ComboBoxText06 = "汚水桝";
                    public const string ComboBoxText07 = "丸印1";
                    public const string ComboBoxText08 = "人孔鉄蓋";
                    public const string ComboBoxText09 = "バツ印";
                    public const string ComboBoxText10 = "雑排水桝";
                    public const string ComboBoxText11 = "丸印2";

                    public const string Error01 = "桝サイズ";
                    public const string Error02 = "桝深さ";
                    public const string Error03 = "傾斜部";
                    public const string Error04 = "底厚";
                    public const string Error05 = "ステップ";
                    public const string Error06 = "泥だまり";
                    public const string Error07 = "蓋寸法";
                    public const string Error08 = "接続管サイズ";
                }
                public class PipeCtrlBox
                {
                    /// <summary>
                    /// Error01 to Error05 are field names: W (across), H (vertical), D (depth),
                    /// number of ports and model number.
                    /// </summary>
                    public const string Text01 = "BSユニット";
                    public const string Text02 = "分流コントローラー";
                    public const string Text03 = "冷媒ヘッダー";
                    public const string Error01 = "W(横)";
                    public const string Error02 = "H(縦)";
                    public const string Error03 = "D(厚み)";
                    public const string Error04 = "接続口数";
                    public const string Error05 = "型番";
                }
                public class DuctCtrlDuct
                {
                    /// <summary>
                    /// DuctCtrlDuct and DuctCtrlShortPipe carry the same three labels W(幅), H(厚み)
                    /// and L(長さ) as separate constants. The short pipe adds inner and outer flange
                    /// names.
                    /// </summary>
                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "L(長さ)";
                }
                public class DuctCtrlShortPipe
                {
                    public const string Text01 = "内フランジ";
                    public const string Text02 = "外フランジ";

                    public const string Error01 = "W(幅)";
                    public const string Error02 = "H(厚み)";
                    public const string Error03 = "L(長さ)";
                }
                public class DuctCtrlElbow
                {
                    public const string Text01 = "揃え(平面)";
                    public const string Text02 = "揃え(断面)";
                    public const string ComboBoxText01 = "X(振り幅)";
                    public const string ComboBoxText02 = "Z(高さ)";
                    /// <summary>
                    /// Labels follow letter(meaning), with 1 and 2 for the two ends. Error07 ends
                    /// with a full-width colon, 最大 and a space, so an appended limit reads
                    /// directly, as in RO(外半径)：最大 600.
                    /// </summary>
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "R(曲率)";
                    public const string Error06 = "RI(内半径)";
                    public const string Error07 = "RO(外半径)：最大 ";
                    public const string Error08 = "L1(端部長さ)";
                    public const string Error09 = "L2(端部長さ)";
                    public const string Error10 = "曲がり形状";
                    public const string Error11 = "ガイドベーン";
                    public const string Error12 = "Z(高さ)";
                    public const string Error13 = "X(振り幅)";

                }
                public class DuctCtrlElbow45
                {
                    public const string Text01 = "揃え(平面)";
                    public const string Text02 = "揃え(断面)";
                    public const string ComboBoxText01 = "X(振り幅)";
                    public const string ComboBoxText02 = "Z(高さ)";

                    /// <summary>
                    /// A(角度) takes Error08 here, which shifts every later label one number along.
                    /// L1 is Error08 in DuctCtrlElbow but Error09 in this class, so members with
                    /// the same number in the two classes differ.
                    /// </summary>
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "R(曲率)";
                    public const string Error06 = "RI(内半径)";
                    public const string Error07 = "RO(外半径)：最大 ";
                    public const string Error08 = "A(角度)";
                    public const string Error09 = "L1(端部長さ)";
                    public const string Error10 = "L2(端部長さ)";
                    public const string Error11 = "曲がり形状";
                    public const string Error12 = "ガイドベーン";
                    public const string Error13 = "Z(高さ)";
                    public const string Error14 = "X(振り幅)";
                }
                public class DuctCtrlBranch
                {
                    /// <summary>
                    /// ComboBoxText01 and ComboBoxText02 choose sizing by area ratio or by real
                    /// size. S2 and S3 are the allocation widths, and Error15 appends a minimum
                    /// after an ASCII colon and a trailing space.
                    /// </summary>
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "Y2(振り幅)";
                    public const string Error06 = "Z2(高さ)";
                    public const string Error07 = "W3(幅)";
                    public const string Error08 = "H3(厚み)";
                    public const string Error09 = "R3(曲率)";
                    public const string Error10 = "RI3(内半径)";
                    public const string Error11 = "X3(長さ)";
                    public const string Error12 = "Y3(長さ)";
                    public const string Error13 = "Z3(高さ)";
                    public const string Error14 = "L(長さ)";
                    public const string Error15 = "L(長さ):最小 ";
                    public const string Error16 = "S2(割付幅)";
                    public const string Error17 = "S3(割付幅)";
                }
                public class DuctCtrlBranch2
                {
                    /// <summary>
                    /// DuctCtrlBranch2 labels R2 as 半径 (radius) and gives separate LX and LY
                    /// lengths.
                    /// </summary>
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "X2(長さ)";
                    public const string Error06 = "Y2(長さ)";
                    public const string Error07 = "R2(半径)";
                    public const string Error08 = "LX(長さ)";
                    public const string Error09 = "LY(長さ)";
                    public const string Error10 = "Z2(高さ)";
                    public const string Error11 = "L(長さ)";
                    public const string Error12 = "L(長さ):最小 ";
                }
                public class DuctCtrlBranch3
                {
                    /// <summary>
                    /// DuctCtrlBranch3 has no minimum-length label, so its S2 and S3 sit at Error15
                    /// and Error16 rather than Error16 and Error17 as in DuctCtrlBranch.
                    /// </summary>
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "Y2(振り幅)";
                    public const string Error06 = "Z2(高さ)";
                    public const string Error07 = "W3(幅)";
                    public const string Error08 = "H3(厚み)";
                    public const string Error09 = "R3(曲率)";
                    public const string Error10 = "R3(内半径)";
                    public const string Error11 = "X3(長さ)";
                    public const string Error12 = "Z3(長さ)";
                    public const string Error13 = "Y3(高さ)";
                    public const string Error14 = "L(長さ)";
                    public const string Error15 = "S2(割付幅)";
                    public const string Error16 = "S3(割付幅)";
                }
                public class DuctCtrlSeparater
                {
                    /// <summary>
                    /// Outlets 2 and 3 each get W, H, R, RI, X, Y and Z labels (Error03 to
                    /// Error16), followed by the allocation widths S2 and S3.
                    /// </summary>
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "R2(曲率)";
                    public const string Error06 = "RI2(内半径)";
                    public const string Error07 = "X2(長さ)";
                    public const string Error08 = "Y2(長さ)";
                    public const string Error09 = "Z2(高さ)";
                    public const string Error10 = "W3(幅)";
                    public const string Error11 = "H3(厚み)";
                    public const string Error12 = "R3(曲率)";
                    public const string Error13 = "RI3(内半径)";
                    public const string Error14 = "X3(長さ)";
                    public const string Error15 = "Y3(長さ)";
                    public const string Error16 = "Z3(高さ)";
                    public const string Error17 = "S2(割付幅)";
                    public const string Error18 = "S3(割付幅)";
                }
                public class DuctCtrlSeparater2
                {
                    /// <summary>
                    /// DuctCtrlSeparater2 matches DuctCtrlSeparater through Error14. Then Error15
                    /// is Z3(長さ) and Error16 is Y3(振り幅), the reverse of DuctCtrlSeparater's Y3 then
                    /// Z3.
                    /// </summary>
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "R2(曲率)";
                    public const string Error06 = "RI2(内半径)";
                    public const string Error07 = "X2(長さ)";
                    public const string Error08 = "Y2(長さ)";
                    public const string Error09 = "Z2(高さ)";
                    public const string Error10 = "W3(幅)";
                    public const string Error11 = "H3(厚み)";
                    public const string Error12 = "R3(曲率)";
                    public const string Error13 = "RI3(内半径)";
                    public const string Error14 = "X3(長さ)";
                    public const string Error15 = "Z3(長さ)";
                    public const string Error16 = "Y3(振り幅)";
                    public const string Error17 = "S2(割付幅)";
                    public const string Error18 = "S3(割付幅)";
                }
                public class DuctCtrlSeparater3
                {
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "Y2(長さ)";
                    public const string Error06 = "R2(半径)";
                    public const string Error07 = "Z2(高さ)";
                    public const string Error08 = "W3(幅)";
                    public const string Error09 = "H3(厚み)";
                    public const string Error10 = "Y3(長さ)";
                    public const string Error11 = "R3(半径)";
                    public const string Error12 = "Z3(高さ)";
                    public const string Error13 = "L(長さ)";
                    /// <summary>
                    /// Unlike DuctCtrlBranch.Error15, Error14 has no trailing space, so anything
                    /// appended follows the colon directly.
                    /// </summary>
                    public const string Error14 = "L(長さ):最小";
                }
                public class DuctCtrlSeparater4
                {
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(幅)";
                    /// <summary>
                    /// Each outlet has a length (L2, L3) and a swing width (Y2, Y3) in place of the
                    /// X, R and RI labels of the other separaters.
                    /// </summary>
                    public const string Error05 = "L2(長さ)";
                    public const string Error06 = "Y2(振り幅)";
                    public const string Error07 = "Z2(高さ)";
                    public const string Error08 = "W3(幅)";
                    public const string Error09 = "H3(幅)";
                    public const string Error10 = "L3(長さ)";
                    public const string Error11 = "Y3(振り幅)";
                    public const string Error12 = "Z3(高さ)";
                    public const string Error13 = "S2(割付幅)";
                    public const string Error14 = "S3(割付幅)";
                }
                public class DuctCtrlSplitter
                {
                    public const string ComboBoxText01 = "断面積比";
                    public const string ComboBoxText02 = "実寸";
                    /// <summary>
                    /// DuctCtrlSplitter covers three outlets (2, 3 and 4), with radius and X/Y/Z
                    /// labels for outlets 3 and 4 and allocation widths S2 to S4. At 25 Error
                    /// labels it is the largest duct class here.
                    /// </summary>
                    public const string Error01 = "W1(幅)";
                    public const string Error02 = "H1(厚み)";
                    public const string Error03 = "W2(幅)";
                    public const string Error04 = "H2(厚み)";
                    public const string Error05 = "Y2(振り幅)";
                    public const string Error06 = "Z2(高さ)";
                    public const string Error07 = "W3(幅)";
                    public const string Error08 = "H3(厚み)";
                    public const string Error09 = "R3(曲率)";
                    public const string Error10 = "RI3(内半径)";
                    public const string Error11 = "X3(長さ)";
                    public const string Error12 = "Y3(長さ)";
                    public const string Error13 = "Z3(高さ)";
                    public const string Error14 = "W4(幅)";
                    public const string Error15 = "H4(厚み)";
                    public const string Error16 = "R4(曲率)";
                    public const string Error17 = "RI4(内半径)";
                    public const string Error18 = "X4(長さ)";
                    public const string Error19 = "Y4(長さ)";
                    public const string Error20 = "Z4(高さ)";
                    public const string Error21 = "L(長さ)";
                    public const string Error22 = "L(長さ):最小 ";
                    public const string Error23 = "S2(割付幅)";
                    public const string Error24 = "S3(割付幅)";
                    public const string Error25 = "S4(割付幅)";
                }
            }
        }
    }
}
