/*
 * Supplies the Japanese text shown by the main window, documents, ribbon panels, dialogs and
 * license checks as public const strings, grouped into nested classes of the partial class
 * LanguageText2. Nothing here runs or holds state, so no call order applies: code reads a value by
 * class and member name. Many values are String.Format templates, and their brace indexes set how
 * many arguments are needed. Others are fragments with separators, line breaks or parentheses at
 * their ends so they can be joined. File-type entries use the description|pattern layout of
 * file-dialog filters. Const values are copied into each assembly that uses them at compile time,
 * so an edited string reaches those assemblies only after they are rebuilt.
 */
using System;

namespace ValleLia
{
    /// <summary>
    /// ValvavanCADフォームの文言を格納するクラスです
    /// </summary>
    public partial class LanguageText2
    {
        /// <summary>
        /// ValvavanCADのメインフォームのメッセージ、テキスト文言を格納するクラスです
        /// </summary>
        public class MainForm
        {
            /// <summary>
            /// Too-long-path message whose wording states two limits: under 260 characters, or
            /// under 297 when each full-width character counts as two. Any length check shown
            /// alongside it has to keep the same figures, or the message will describe a rule that
            /// is not the one applied.
            /// </summary>
            public const String Error01 = "指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。";
            /// <summary>
            /// Holds a description only, with no '|' and no pattern, so it is not a complete
            /// description|pattern pair like filterText02 to filterText09. The '...' is literal
            /// text. A pattern has to be joined on with '|' before this can act as a filter entry.
            /// </summary>
            public const String filterText01 = "すべての図面 (*.reb;...)";
            /// <summary>
            /// filterText02 through filterText07, filterText08 and filterText09 each hold exactly
            /// one description|pattern pair with no leading or trailing '|'. To combine them, a '|'
            /// must be put between them: filterText02 + "|" + filterText09 gives two entries, and
            /// leaving out that bar merges the two pairs into one broken run of segments.
            /// </summary>
            public const String filterText02 = "図面ファイル (*.reb)|*.reb";
            public const String filterText03 = "AutoCADファイル (*.dwg;*.dxf)|*.dwg;*.dxf";
            public const String filterText04 = "JWWファイル (*.jww)|*.jww";
            public const String filterText05 = "BE-Bridgeファイル (*.ceq)|*.ceq";
            /// <summary>
            /// The pattern half lists two extensions separated by ';', so this one entry matches
            /// files with either extension.
            /// </summary>
            public const String filterText06 = "IFCファイル (*.ifc;*.ifczip)|*.ifc;*.ifczip";
            public const String filterText07 = "Revit専用レブロリンクファイル (*.RebroLinkFromRevit)|*.RebroLinkFromRevit";
            public const String filterText08 = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints";
            /// <summary>
            /// Holds three description|pattern pairs already joined, six segments in all, so it can
            /// be used on its own as a three-choice filter. Its first pair has the same text as
            /// filterText08, so joining both would list that entry twice.
            /// </summary>
            public const String filterText08DB = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)|*.RebroLinkFromInfiPoints|XMpLantファイル (*.xml)|*.xml|オルソ画像ファイル (*.png)|*.png";
            public const String filterText09 = "すべてのファイル (*.*)|*.*";
            /// <summary>
            /// Same description-only form as filterText01, but for the other drawing extension; it
            /// also needs a pattern appended after a '|'.
            /// </summary>
            public const String filterText10 = "すべての図面 (*.areb;...)";
            /// <summary>
            /// Format01, Format02 and Format04 each take four arguments in the order year, month,
            /// day, hour. They have no format specifiers, so each value prints exactly as given,
            /// with no zero padding. The leading space lets the result be appended directly after
            /// other text. Passing fewer than four arguments makes String.Format throw a
            /// FormatException.
            /// </summary>
            public const String Format01 = " [ 試用期限 : {0}年{1}月{2}日{3}時迄 ]";
            public const String Format02 = " [ 持ち出し期限 : {0}年{1}月{2}日{3}時迄 ]";
            /// <summary>
            /// Takes one argument, inserted as given: String.Format(Format03, "01:30") yields " [
            /// 自動終了までの持ち時間 : 01:30 ]".
            /// </summary>
            public const String Format03 = " [ 自動終了までの持ち時間 : {0} ]";
            public const String Format04 = " [ 使用期限 : {0}年{1}月{2}日{3}時迄 ]";
            /// <summary>
            /// A yes/no question whose text names the "はい" (yes) choice. Line breaks are bare \n
            /// characters, and a blank line (\n\n) separates the question from the explanation.
            /// </summary>
            public const String Message01 = "レブロ終了後に[ライセンス管理]を起動しますか？\n\n「はい」を選択した場合、レブロ終了後にライセンス管理画面を表示します。\n[ライセンス管理]は、ライセンスの返却を行い別のPCにライセンスを移動する際に使用します。\nこの設定は、[ライセンス管理]の[設定]で変更が可能です。";
            /// <summary>
            /// Offers to switch the graphics setting. The text itself says the switch only takes
            /// effect after the viewer restarts.
            /// </summary>
            public const String Message02 = "現在、DirectX12が選択されています。DirectX9に設定を切り替えますか？\n※DirectX9に設定を切り替える場合はレブロビューアを再起動してください。次回起動時に設定が有効になります。";
            public const String Message03 = "Revit (rvt) ファイルの保存中です。保存が完了するまで待機するか、保存の停止/取消をしてください。";
            /// <summary>
            /// Message04 and Message05 are the paired login and logout notices.
            /// </summary>
            public const String Message04 = "ログインしました。";
            public const String Message05 = "ログアウトしました。";

            public const String Text01 = "開く";
            /// <summary>
            /// Text02 to Text05, Text08, Text09 and Text12 are edition names. Text06 and Text07
            /// hold identical text, so telling them apart by displayed value is not possible.
            /// </summary>
            public const String Text02 = "スタンドアローン版";
            public const String Text03 = "ネットワーク版";
            public const String Text04 = "体験版";
            public const String Text05 = "ワンデイ版";
            public const String Text06 = "系統管理";
            public const String Text07 = "系統管理";
            public const String Text08 = "イベント版";
            public const String Text09 = "緊急版";
            /// <summary>
            /// Text10, Text11 and Text14 to Text17 begin with a space and a full-width opening
            /// parenthesis, so they read as suffixes after an edition name. For example, Text02 +
            /// Text10 gives "スタンドアローン版 （ポリ管オプション）".
            /// </summary>
            public const String Text10 = " （ポリ管オプション）";
            public const String Text11 = " （部材作成オプション）";
            public const String Text12 = "レンタル版";
            public const String Text13 = "HVACメジャー";
            public const String Text14 = " （海外使用許諾版）";
            public const String Text15 = " （電気版）";
            public const String Text16 = " （教育用）";
            public const String Text17 = " （アドインオプション）";
            public const String Text18 = "加工";
            /// <summary>
            /// Takes one number for the total line count of the script being run: 120 yields
            /// "実行スクリプトの総行数：120行".
            /// </summary>
            public const String Text19 = "実行スクリプトの総行数：{0}行";
            public const String Text20 = "Rebro D 統合版";
            public const String Text21 = "Rebro D 電気版";
            public const String Text22 = "図面マーカー";
            public const String Text23 = "進捗管理";
            public const String Text24 = "Catenda Hub";
            public const String Text25 = "部屋諸元";
            public const String Text26 = "排煙エリア";

            /// <summary>
            /// Format05 to Format07 each take one argument at {0}, placed before the rest of the
            /// sentence, such as the name of the file being opened.
            /// </summary>
            public const string Format05 = "{0} を開くには、アドインでInfiPoint連携を追加してください。";
            public const string Format06 = "{0} を開くには、アドインでRevit連携を追加してください。";
            public const string Format07 = "レンタル版で、{0} を開くことはできません。";

            /// <summary>
            /// Title and two messages for the restart prompt. Message01 introduces a list of the
            /// settings that wait for a restart; Message02 states the need without a list.
            /// </summary>
            public const string RequireRestartDialogTitle = "再起動";
            public const string RequireRestartDialogMessage01 = "以下の設定は再起動後に適用されます。";
            public const string RequireRestartDialogMessage02 = "適用するために再起動が必要な項目があります。";

            /// <summary>
            /// Confirmation, success and failure texts, in that order, for clearing the
            /// cloud-storage cache.
            /// </summary>
            public const String ClearCloudStorageCacheMessage01 = "クラウドストレージ連携のキャッシュを削除しますか？";
            public const String ClearCloudStorageCacheMessage02 = "クラウドストレージ連携のキャッシュを削除しました。";
            public const String ClearCloudStorageCacheMessage03 = "クラウドストレージ連携のキャッシュの削除に失敗しました。";
        }

        /// <summary>
        /// ライセンスチェック記述クラス
        /// </summary>
        public class ProtectorInfo
        {
            /// <summary>
            /// Message01 to Message10 are complete sentences. Message06 and Message07 contain one
            /// \n, so each shows as two lines.
            /// </summary>
            public const String Message01 = "ライセンスの更新は正常に行われました。";
            public const String Message02 = "インターネットに接続できません。";
            public const String Message03 = "使用されているライセンスは無効です。";
            public const String Message04 = "ライセンスの更新に失敗しました。";
            public const String Message05 = "ライセンスの有効期限が切れました。";
            public const String Message06 = "前回アクティベーション日時より現在の日時が古いため、\nライセンスの更新が必要です。";
            public const String Message07 = "前回起動した日時より現在の日時が古いため、\nライセンスの更新が必要です。";
            public const String Message08 = "ライセンスが無効なため、ライセンスの更新が必要です。";
            public const String Message09 = "ライセンスが無効なため、起動できません。";
            public const String Message10 = "ライセンスの有効期限が切れているため起動できません。";
            /// <summary>
            /// Format01 and Format02 take two values, printed inside full-width parentheses
            /// separated by a comma with no space: arguments 3 and 12 give "（3,12）".
            /// </summary>
            public const String Format01 = "ライセンス情報が取得できません。（{0},{1}）\nライセンスが破損している可能性があります。確認のためサポートにご連絡ください。";
            public const String Format02 = "ライセンス情報が更新できません。（{0},{1}）\nライセンスが破損している可能性があります。確認のためサポートにご連絡ください。";
            /// <summary>
            /// Takes one value, shown in full-width parentheses before the closing "。".
            /// </summary>
            public const String Format03 = "ライセンスが見つかりません（{0}）。";
            /// <summary>
            /// Format04 and Format05 differ only in argument count. Format05 needs two values, and
            /// its parentheses are half-width, unlike those in Format01 and Format02.
            /// </summary>
            public const String Format04 = "このライセンスは無効です。({0})";
            public const String Format05 = "このライセンスは無効です。({0},{1})";
            /// <summary>
            /// Uses its indexes out of order: {2} sits in the sentence, while {0} and {1} come
            /// last. Three arguments are always needed. For example, (3, 12, "X") yields
            /// "ご使用のライセンスは、Xのバージョンは起動できません。(3,12)".
            /// </summary>
            public const String Format06 = "ご使用のライセンスは、{2}のバージョンは起動できません。({0},{1})";
        }

        /// <summary>
        /// ドッキングバークラス
        /// </summary>
        public class DockingBar
        {
            public const String LayerBarText01 = "レイヤー";
        }

        /// <summary>
        /// Documentクラス
        /// </summary>
        public class Document
        {
            /// <summary>
            /// Text01 to Text04 are the undo, operation, redo and clear-history labels. Text04
            /// matches the "[履歴の削除]" wording quoted inside Message09.
            /// </summary>
            public const String Text01 = "元に戻す";
            public const String Text02 = "操作";
            public const String Text03 = "やり直し";
            public const String Text04 = "履歴の削除";
            /// <summary>
            /// Ends with a hyphen and no space, so it is a prefix: Text05 + "a.reb" gives
            /// "読み取り専用-a.reb".
            /// </summary>
            public const String Text05 = "読み取り専用-";
            public const String Text06 = "復元";
            /// <summary>
            /// Text07 opens a full-width parenthesis that Text08 closes, so auto-save text is built
            /// as Text07 + detail + Text08, for example "自動保存（5）".
            /// </summary>
            public const String Text07 = "自動保存（";
            public const String Text08 = "）";
            public const String Text09 = "仮登録";
            public const String Text10 = "ファイルのロック";
            public const String Text11 = "開く";
            /// <summary>
            /// Begins with a space and a hyphen, so it is a suffix on a name: "a" + Text12 gives "a
            /// - コピー".
            /// </summary>
            public const String Text12 = " - コピー";
            /// <summary>
            /// Text13 is the only entry in this block without a leading '|', so it starts the
            /// chain. Text14 to Text21, Text20ZIP, Text35, Text39, Text49 and Text51 each begin
            /// with '|' and add one pair when appended. For example, Text13 + Text14 + Text21 gives
            /// three entries. Putting a bar-led entry first would leave an empty first segment.
            /// </summary>
            public const String Text13 = "図面ファイル (*.reb)|*.reb";
            public const String Text14 = "|AutoCADファイル (*.dwg)|*.dwg";
            public const String Text15 = "|AutoCADファイル (*.dxf)|*.dxf";
            /// <summary>
            /// Text16 and Text17 use the same patterns as Text14 and Text15 with different
            /// descriptions. Only an entry's position in the joined filter, not its extension,
            /// tells the 3D form from the plain one.
            /// </summary>
            public const String Text16 = "|AutoCADファイル(３Ｄ) (*.dwg)|*.dwg";
            public const String Text17 = "|AutoCADファイル(３Ｄ) (*.dxf)|*.dxf";
            public const String Text18 = "|JWWファイル (*.jww)|*.jww";
            public const String Text19 = "|BE-Bridgeファイル (*.ceq)|*.ceq";
            public const String Text20 = "|IFCファイル (*.ifc)|*.ifc";
            public const String Text20ZIP = "|IFCZIPファイル (*.ifczip)|*.ifczip";
            public const String Text21 = "|PDFファイル (*.pdf)|*.pdf";
            public const String Text22 = "名前を付けて保存";
            public const String Text23 = "レイヤー";
            public const String Text24 = "サイズ";
            public const String Text25 = "図面設定（Database->DocumentSettings）";
            /// <summary>
            /// Text26 to Text30, ExtPDF and Ext3DPDF are standalone pairs without a leading '|'.
            /// Joining them needs an explicit '|'. ExtPDF and Ext3DPDF share the *.pdf pattern, so
            /// again only position tells them apart.
            /// </summary>
            public const String Text26 = "ビットマップ ファイル (*.bmp)|*.bmp";
            public const String Text27 = "JPEGファイル (*.jpg)|*.jpg";
            public const String Text28 = "GIFファイル (*.gif)|*.gif";
            public const String Text29 = "TIFFファイル (*.tif)|*.tif";
            public const String Text30 = "PNGファイル (*.png)|*.png";
            public const String ExtPDF = "PDFファイル (*.pdf)|*.pdf";
            public const String Ext3DPDF = "PDF(3D)ファイル (*.pdf)|*.pdf";
            /// <summary>
            /// Text31 to Text33 read "not set", "architecture" and "general"; Text32 holds the same
            /// text as EnvironmentalSetting.Text23.
            /// </summary>
            public const String Text31 = "未設定";
            public const String Text32 = "建築";
            public const String Text33 = "汎用";
            public const String Text34 = "保存";
            public const String Text35 = "|STLファイル (*.stl)|*.stl";
            /// <summary>
            /// Save-format labels are spread over members whose numbers do not follow the years:
            /// Text36, Text41 to Text45, Text48, Text50, Text76 and Text77 cover 2016 through 2025,
            /// including 2020SP1. Look them up by value, not by assuming a member range.
            /// </summary>
            public const String Text36 = "2016形式";
            public const String Text37 = "部材情報";
            public const String Text38 = "アラウンドビュー";
            public const String Text39 = "|Revit専用レブロリンクファイル (*.RebroLinkToRevit)|*.RebroLinkToRevit";
            public const String Text40 = "系統管理データの作成";
            public const String Text41 = "2017形式";
            public const String Text42 = "2018形式";
            public const String Text43 = "2020形式";
            public const String Text44 = "2020SP1形式";
            public const String Text45 = "2021形式";
            public const String Text46 = "図面マーカー";
            public const String Text47 = "カスタムプロパティ(参照)";
            public const String Text48 = "2022形式";
            public const String Text49 = "|Revit プロジェクトファイル (*.rvt)|*.rvt";
            public const String Text50 = "2023形式";
            public const String Text51 = "|PDF(3D)ファイル (*.pdf)|*.pdf";
            /// <summary>
            /// Text52 to Text66 are description-only counterparts of the filter entries, with no
            /// '|' or pattern, for places that show just the file-type name. Text52 names the .areb
            /// extension, which none of the bar-led pairs above cover.
            /// </summary>
            public const String Text52 = "図面ファイル (*.areb)";
            public const String Text53 = "図面ファイル (*.reb)";
            public const String Text54 = "AutoCADファイル (*.dwg)";
            public const String Text55 = "AutoCADファイル (*.dxf)";
            public const String Text56 = "AutoCADファイル(３Ｄ) (*.dwg)";
            public const String Text57 = "AutoCADファイル(３Ｄ) (*.dxf)";
            public const String Text58 = "JWWファイル (*.jww)";
            public const String Text59 = "BE-Bridgeファイル (*.ceq)";
            public const String Text60 = "IFCファイル (*.ifc)";
            public const String Text61 = "IFCZIPファイル (*.ifczip)";
            public const String Text62 = "STLファイル (*.stl)";
            public const String Text63 = "PDFファイル (*.pdf)";
            public const String Text64 = "PDF(3D)ファイル (*.pdf)";
            public const String Text65 = "Revit専用レブロリンクファイル (*.RebroLinkToRevit)";
            public const String Text66 = "Revitプロジェクトファイル (*.rvt)";
            /// <summary>
            /// Text67 to Text72 each name several extensions in one description, matching the
            /// combined entries at the top of MainForm. They carry no pattern part either.
            /// </summary>
            public const String Text67 = "図面ファイル (*.areb;*.reb)";
            public const String Text68 = "AutoCADファイル (*.dwg;*.dxf)";
            public const String Text69 = "IFCファイル (*.ifc;*.ifczip)";
            public const String Text70 = "画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)";
            public const String Text71 = "Revit専用レブロリンクファイル (*.RebroLinkFromRevit)";
            public const String Text72 = "InfiPoints専用レブロリンクファイル (*.RebroLinkFromInfiPoints)";

            /// <summary>
            /// Text73 and Text74 are fixed cloud save/load labels. Format08 and Format09 below
            /// build the same phrases around a supplied name.
            /// </summary>
            public const String Text73 = "クラウドに保存";
            public const String Text74 = "クラウドから読み込み";
            public const String Text75 = "すべてのファイル (*.*)";
            public const String Text76 = "2024形式";
            public const String Text77 = "2025形式";

            /// <summary>
            /// Two lines joined by \n: the first explains that clearing undo history frees memory,
            /// and the second asks whether to clear it.
            /// </summary>
            public const String Message01 = "[元に戻す]の履歴情報を削除するとメモリが解放され、\nＰＣの負荷が軽減されます。履歴情報を削除しますか？";
            /// <summary>
            /// Same sentence as Message11, except that Message11 ends with \n so other text can
            /// follow on a new line.
            /// </summary>
            public const String Message02 = "自動保存を行うためのフォルダが作成できません。";
            public const String Message03 = "自動保存をOFFにします。";
            /// <summary>
            /// Begins with a full-width closing parenthesis that matches the "（" at the end of
            /// Message14 and MessageFormat09. The text reads as one notice assembled in the order:
            /// Message14 or MessageFormat09, detail, Message05, Message06 to Message09, Message10.
            /// Message06 to Message08 each end with one \n; Message09 ends with two, leaving a
            /// blank line before Message10.
            /// </summary>
            public const String Message05 = "）\n\n下記の操作でメモリを解放し、図面を保存してください。\n";
            public const String Message06 = "・ＣＧウィンドウを開いている場合は、閉じてください。\n";
            public const String Message07 = "・複数の図面を開いている場合は、使用しない図面を閉じてください。\n";
            public const String Message08 = "・複数のウィンドウを開いている場合は、２つ目以降のウィンドウを閉じてください。\n";
            public const String Message09 = "・[元に戻す]アイコンのドロップダウンにある、[履歴の削除]を行ってください。\n\n";
            public const String Message10 = "保存後に、レブロを再起動してください。";
            /// <summary>
            /// Message11 and Message12 end with \n, and Message13 states the follow-up of saving
            /// without the backup move. Together they read as a two-line notice.
            /// </summary>
            public const String Message11 = "自動保存を行うためのフォルダが作成できません。\n";
            public const String Message12 = "上書き先のファイルを退避できません。\n";
            public const String Message13 = "退避を行わずに保存を続行します。";
            /// <summary>
            /// Ends with an unclosed full-width parenthesis. The reason text and Message05 are
            /// expected to follow and close it.
            /// </summary>
            public const String Message14 = "仮登録中にメモリ不足またはシステムエラーが発生したため、仮登録ができません。\n（";
            public const String Message15 = "読み取り専用で開きますか？";
            /// <summary>
            /// Starts with \n and speaks of "these files", so it reads after text that names the
            /// files that a save will delete or overwrite.
            /// </summary>
            public const String Message16 = "\n保存を行うとこれらのファイルは削除または上書きされます。\nよろしいですか？\n\n削除または上書きしない場合は、「いいえ」を選択して別の名前を指定してください。";
            public const String Message17 = "別の名前を指定してください。";
            public const String Message18 = "PDFファイルの自動保存フォルダが作成できません。";
            public const String Message19 = "ファイルの読み取り権限がありません。";

            /// <summary>
            /// Takes two arguments: the item that cannot be restored at {0}, and a reason at {1}
            /// printed on its own line inside parentheses.
            /// </summary>
            public const String MessageFormat01 = "元図面が開けないため、{0}は復元できません。\n({1})";
            /// <summary>
            /// Wraps the name in single quotes, for example 'a.reb', in a save-changes prompt.
            /// </summary>
            public const String MessageFormat02 = "'{0}'への変更を保存しますか？";
            /// <summary>
            /// Puts the lock error text from {0} on its own line in parentheses, then a blank line
            /// and the note that the drawing becomes read-only.
            /// </summary>
            public const String MessageFormat03 = "ファイルのロックでエラーが発生しました。\n({0})\n\n現在の図面は読み取り専用になります。";
            public const String MessageFormat04 = "一時ファイルの作成ができません。\n({0})";
            public const String MessageFormat05 = "{0} に付属される画像ファイルが既に存在します。";
            public const String MessageFormat06 = "保存ファイル({0})の作成ができません。\n({1})";
            /// <summary>
            /// MessageFormat07 and MessageFormat08 end with \n, so several results can be stacked,
            /// one file per line.
            /// </summary>
            public const String MessageFormat07 = "{0}は、読み取り専用です。\n";
            public const String MessageFormat08 = "{0}は、使用中かアクセス権がありません。\n";
            /// <summary>
            /// Puts {0} alone on the first line and ends with an unclosed "（", so it pairs with the
            /// Message05 chain described above.
            /// </summary>
            public const String MessageFormat09 = "{0}\nの自動保存中にメモリ不足またはシステムエラーが発生したため、バックアップファイルの作成ができません。\n（";
            /// <summary>
            /// Needs three arguments, each on its own line: {0} the file, {1} the computer name,
            /// {2} the user name. The result ends with \n for further text.
            /// </summary>
            public const String MessageFormat10 = "{0} は、下記のユーザーで使用されています。\nコンピューター名：{1}\nユーザー名：{2}\n";
            public const String MessageFormat11 = "{0} は、別のユーザーで編集された可能性があります。\n";

            /// <summary>
            /// Standard overwrite confirmation; {0} is the file name, and the question follows on a
            /// second line.
            /// </summary>
            public const String WarningFormat01 = "ファイル {0} は既に存在します。\n置き換えますか？";
            public const String WarningFormat02 = "開く({0})が中止されました";
            /// <summary>
            /// Ends with \n so several lock failures can be listed one per line.
            /// </summary>
            public const String WarningFormat03 = "{0}を、ロックできませんでした。\n";

            public const String ErrorFormat01 = "{0}は、開けません。";
            /// <summary>
            /// Takes the requested and the reduced resolution as numbers: (600, 300) yields
            /// "現在のウィンドウサイズでは、600dpiの画像が作成できません。300dpiに下げて作成します。".
            /// </summary>
            public const String ErrorFormat02 = "現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。";
            public const String ErrorFormat03 = "{0}は、教育用レブロで保存された図面ファイルのため、開けません。";

            /// <summary>
            /// Ends with \r\n rather than the bare \n used by most messages here.
            /// </summary>
            public const String ExceptionError01 = "保存したファイルのサイズが０になっています。\r\n";
            public const String Error01 = "画像の作成に失敗しました。";
            public const String Error02 = "ユーザー情報を入力してください。";
            public const String Error03 = "ファイルの保存に失敗しました。";
            public const String Error04 = "ファイルのロック解除に失敗しました。";
            public const String Error05 = "S+BIMの色情報の読み込みに失敗しました。";

            public const String ToolTipMessage01 = "ドラッグでＣＧウィンドウの視点を回転します。";
            public const String ToolTipMessage02 = "ドラッグでＣＧウィンドウの視点を移動します。";
            public const String ToolTipMessage03 = "作図画面でパーン(平行移動)を行った時、ＣＧウィンドウの視点も移動する/しないを切り替えます。";

            /// <summary>
            /// Format01 uses half-width parentheses after a space: ("X", 2) gives "X (新規図面2)".
            /// Format02 with 3 gives "新規図面3". Format03 joins two values as "{0} ({1})".
            /// </summary>
            public const String Format01 = "{0} (新規図面{1})";
            public const String Format02 = "新規図面{0}";
            public const String Format03 = "{0} ({1})";
            /// <summary>
            /// Format04 to Format06 use full-width parentheses. A DateTime at {3} in Format04, or
            /// at {1} in Format06, prints as eight digits: four-digit year, then two-digit month
            /// and day, with no separators. Format05 is Format04 without the date part.
            /// </summary>
            public const String Format04 = "{0}（{1} - {2} - {3:yyyyMMdd}）";
            public const String Format05 = "{0}（{1} - {2}）";
            public const String Format06 = "{0}（{1:yyyyMMdd}）";
            /// <summary>
            /// The template is only "{0}", so the result is the argument's string form, and a null
            /// argument gives an empty string.
            /// </summary>
            public const String Format07 = "{0}";
            /// <summary>
            /// Format08 to Format10 take one name at {0}, such as a storage service name, and add
            /// "save to", "load from" or "open from".
            /// </summary>
            public const String Format08 = "{0}に保存";
            public const String Format09 = "{0}から読み込み";
            public const String Format10 = "{0}から開く";
        }

        /// <summary>
        /// DocumentSaveCheckDialogクラス
        /// </summary>
        public class DocumentSaveCheckDialog
        {
            /// <summary>
            /// Despite the MessageFormat names, neither string contains braces, so they can be
            /// shown as they are. Passing them through String.Format also returns them unchanged.
            /// </summary>
            public const String MessageFormat01 = "シーンが編集されています。\nシーンファイルを保存しますか？";
            public const String MessageFormat02 = "図面マーカーが編集されています。\n図面マーカーファイルを保存しますか？";
        }

        /// <summary>
        /// ExportMultipleProcessingクラス
        /// </summary>
        public class ExportMultipleProcessing
        {
            /// <summary>
            /// Error01 and Error02 end with \r\n\r\n, leaving a blank line before any appended
            /// text; Error03 has no trailing break.
            /// </summary>
            public const String Error01 = "マルチランゲージ対応のレブロで保存されていないため、一括保存できません。\r\n図面を一括保存するには作図した言語のマルチランゲージ対応のレブロで保存してから一括保存してください。\r\n\r\n";
            public const String Error02 = "このRebroファイルのバージョンは一括保存に対応していません。\r\nRebro 2008 SP3より前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n";
            public const String Error03 = "外部参照図面が、マルチランゲージ対応のレブロで保存されていないため、一括保存できません。";
            /// <summary>
            /// Takes the error count: 3 yields "[ エラー 3件 ]".
            /// </summary>
            public const String Format01 = "[ エラー {0}件 ]";
            /// <summary>
            /// Prefixes the batch-save label with {0}: "PDF" yields "PDF一括保存".
            /// </summary>
            public const String Format02 = "{0}一括保存";
        }

        /// <summary>
        /// PrintMultipleProcessingクラス
        /// </summary>
        public class PrintMultipleProcessing
        {
            /// <summary>
            /// Print-side counterparts of the ExportMultipleProcessing errors, with the same
            /// \r\n\r\n endings on Error01 and Error02.
            /// </summary>
            public const String Error01 = "マルチランゲージ対応のレブロで保存されていないため、連続印刷できません。\r\n図面を連続印刷するには作図した言語のマルチランゲージ対応のレブロで保存してから連続印刷してください。\r\n\r\n";
            public const String Error02 = "このRebroファイルのバージョンは連続印刷に対応していません。\r\nRebro 2008 SP3より前のファイルは現在のバージョンで保存しなおしてください。\r\n\r\n";
            public const String Error03 = "外部参照図面が、マルチランゲージ対応のレブロで保存されていないため、連続印刷できません。";
            /// <summary>
            /// A two-line message that asks the user to choose another printer.
            /// </summary>
            public const String Error04 = "プリンタの情報が取得できませんでした。\n別のプリンタを選択してください。";
            public const String Format01 = "[ エラー {0}件 ]";
            /// <summary>
            /// The text tells the user that margins fall back to 0mm and that any shift should be
            /// corrected with the offset setting.
            /// </summary>
            public const String Warning01 = "プリンタのマージン（余白）が取得できませんでした。\nマージンは0mmで印刷します。印刷がずれる場合、オフセットで調整してください。";
        }

        /// <summary>
        /// Versionダイヤログオプション用クラス（MainForm.VersionDialog.cs）
        /// </summary>
        public class VersionDialog
        {
            public const String Text01 = "ホームページ";
            public const String Text02 = "Rebro D ポータル";
        }

        /// <summary>
        /// バージョン情報ダイアログオプション用プロダクション版クラス（AddinSetting.Dialog.cs）
        /// </summary>
        public class AddinSettingDialog
        {
            public const String Text05 = "https://www.vendor.example/privacypolicy";
            /// <summary>
            /// Tells the user to restart so that all features become active.
            /// </summary>
            public const String Text06 = "全ての機能を有効にするにはレブロを再起動してください。";
            public const String Licence01 = "ルミナスプランナーの使用許諾書";
            public const String Error01 = "ユーザー情報を入力してください。";
            public const String Error02 = "ユーザー情報の送信に失敗しました。";
            public const String AddinOptionDialogCaption = "アドインオプション";
            /// <summary>
            /// Uses \r\n line breaks; the caption to pair it with is AddinOptionDialogCaption,
            /// defined just above.
            /// </summary>
            public const String AddinOptionDialogText = "選択されたアドインは、\r\nアドインオプションの申込みが必要です。\r\n担当営業までお問い合わせください。";
        }

        /// <summary>
        /// ユーザー情報ダイアログオプション用クラス（AddinSetting.Dialog.cs）
        /// </summary>
        public class UserInfoDialog
        {
            public const String Error01 = "ユーザー情報にある必須の項目を入力してください。";
        }

        /// <summary>
        /// 電気配線ボタンクラス（MainForm.RibbonElectricWiring2D）
        /// </summary>
        public class RibbonElectricWiring2D
        {
            public const String PanelText01 = "配線(２Ｄ)";
            public const String Text06 = "隠線処理";
            public const String Text07 = "省略";
            public const String EndOfUseCreateText = "エンド伏せ";
            public const String Electric_CircuitNumberText = "回路番号の設定";
            public const String RouteInfomationTextCreate_CircuitNumberText = "回路番号の記入";
            /// <summary>
            /// The six ArticleMark entries label add, move, delete, change-symbol, change-direction
            /// and change-size operations on the same mark.
            /// </summary>
            public const String ArticleMarkCreateAdd = "条数記号の追加";
            public const String ArticleMarkCreateMove = "条数記号の移動";
            public const String ArticleMarkCreateDelete = "条数記号の削除";
            public const String ArticleMarkCreateModify = "条数記号の記号変更";
            public const String ArticleMarkCreateTurn = "条数記号の向き変更";
            public const String ArticleMarkCreateSize = "条数記号のサイズ変更";
            public const String WiringConnect = "結合";
        }

        /// <summary>
        /// 電気設定ボタンクラス（MainForm.RibbonElectricSetting）
        /// </summary>
        public class RibbonElectricSetting
        {
            public const String PanelText01 = "設定";
            public const String Text01 = "用途の設定";
            public const String Electric_HiddenLineSettingText = "隠線処理の設定(電気配線)";
            public const String Electric_WiringMaterialConfigureText = "配線材料の設定";
        }

        /// <summary>
        /// 保存ボタンクラス（MainForm.RibbonHomeSavePanel.cs）
        /// </summary>
        public class RibbonHomeSavePanel
        {
            public const String PanelText01 = "保存";
            /// <summary>
            /// Text01 to Text06, Text12 and Text13 follow one "save as ... file" pattern, one per
            /// output type.
            /// </summary>
            public const String Text01 = "DXF/DWGファイルとして保存";
            public const String Text02 = "JWWファイルとして保存";
            public const String Text03 = "BE-Bridgeファイルとして保存";
            public const String Text04 = "IFCファイルとして保存";
            public const String Text05 = "STLファイルとして保存";
            public const String Text06 = "PDFファイルとして保存";
            public const String Text07 = "レイアウトを別ファイルとして保存";
            public const String Text08 = "過去バージョンのRebro形式に変換";
            public const String Text09 = "Revitリンク出力";
            public const String Text10 = "一括保存";
            public const String Text11 = "出力するレイアウト";
            public const String Text12 = "Revit(rvt)ファイルとして保存";
            public const String Text13 = "PDF(3D)ファイルとして保存";
        }

        /// <summary>
        /// 管理ボタンクラス（MainForm.RibbonElectricManagementPanel）
        /// </summary>
        public class RibbonElectricManagementPanel
        {
            public const String Text01 = "管理";
            public const String Text02 = "盤のタイプ";
            public const String Text03 = "盤の管理範囲";
            public const String Text04 = "回路の種類";
            public const String Text05 = "点滅区分の記入";
            public const String Text06 = "点滅区分の削除";
        }

        /// <summary>
        /// 編集ボタンクラス(RibbonArchitecture)
        /// </summary>
        public class RibbonArchitectureEditPanel
        {
            public const String Text01 = "編集";
            public const String Text02 = "分割(複数点指定)";
        }

        /// <summary>
        /// ルミナスプランナーボタンクラス（RibbonAddinLuminousPlannerPanel）
        /// </summary>
        public class RibbonAddinLuminousPlannerPanel
        {
            public const String PanelText01 = "照度分布図";
            public const String Text01 = "ルミナスプランナー";
        }

        /// <summary>
        /// ダイキン工業ボタンクラス（RibbonAddinDorritorIndustriesPanel）
        /// </summary>
        public class RibbonAddinDorritorIndustriesPanel
        {
            public const String Text01 = "NORLETIA";
        }

        /// <summary>
        /// ダイキンボタンクラス（RibbonAddinDorritorPanel）
        /// </summary>
        public class RibbonAddinDorritorPanel
        {
            public const String Text01 = "ダイキン";
        }

        /// <summary>
        /// Mel-BIMボタンクラス（RibbonAddinDradaVanPanel）
        /// </summary>
        public class RibbonAddinDradaVanPanel
        {
            public const String Text01 = "DRADAVAN(空調・換気)";
        }

        /// <summary>
        /// 梁スリーブ挿入ボタンクラス（RibbonSleeveInsertBeamPenetrationArea）
        /// </summary>
        public class RibbonSleeveInsertBeamPenetrationArea
        {
            public const String Text01 = "梁貫通";
        }

        /// <summary>
        /// 補助線表示ボタンクラス（RibbonFigureInterimLinePanel）
        /// </summary>
        public class RibbonFigureInterimLinePanel
        {
            public const String Text01 = "すべて削除";
        }

        /// <summary>
        /// 復元ボタンクラス(MainForm.RibbonHomeOpenPanel)
        /// </summary>
        public class RibbonHomeOpenPanel
        {
            public const String Text01 = "最近使った図面の復元";
            public const String Text02 = "PDF読み込み";
            public const String Text03 = "画像読み込み";
        }

        /// <summary>
        /// レブロビューア版にダウンコンバートボタンクラス(RibbonViewerToolDownConvert)
        /// </summary>
        public class RibbonViewerToolDownConvert
        {
            /// <summary>
            /// Labels 2016 through 2025 in year order, one per member, including a 2019 form that
            /// the Document save-format labels do not have.
            /// </summary>
            public const String Text01 = "2016形式";
            public const String Text02 = "2017形式";
            public const String Text03 = "2018形式";
            public const String Text04 = "2019形式";
            public const String Text05 = "2020形式";
            public const String Text06 = "2020SP1形式";
            public const String Text07 = "2021形式";
            public const String Text08 = "2022形式";
            public const String Text09 = "2023形式";
            public const String Text10 = "2024形式";
            public const String Text11 = "2025形式";
        }

        /// <summary>
        /// RibbonElectricNoteManagementAdd.cs(ベタテキスト)
        /// </summary>
        public class RibbonCommonNote
        {
            public const String PanelText01 = "注記・図面表現";
            /// <summary>
            /// Text01 and Text11 hold identical text.
            /// </summary>
            public const String Text01 = "竪管記号(手動)";
            public const String Text02 = "引出し線";
            public const String Text03 = "引出し線(角度指定)";
            public const String Text04 = "中央";
            public const String Text05 = "線上";
            public const String Text06 = "任意の位置";
            public const String Text07 = "端部を省略";
            public const String Text08 = "省略の解除";
            public const String Text09 = "用途記号の一括削除";
            public const String Text10 = "用途記号のリセット";
            public const String Text11 = "竪管記号(手動)";
        }

        /// <summary>
        /// 資材ボタンクラス（MainForm.RibbonParts）
        /// </summary>
        public class RibbonParts
        {
            public const String Text01 = "盤類";
            public const String Text02 = "照明";
            public const String Text03 = "スイッチ・計器";
            public const String Text04 = "防災・情報";
            public const String Text05 = "機械設備";
        }

        /// <summary>
        /// 資材単線記号ボタンクラス（RibbonPartsDesignSymbolPanel）
        /// </summary>
        public class RibbonPartsDesignSymbolPanel
        {
            public const String PanelText01 = "単線記号";
        }

        /// <summary>
        /// 資材電気ボタンクラス（MainForm.RibbonPartsElectric）
        /// </summary>
        public class RibbonPartsElectric
        {
            public const String PanelText01 = "電気";
            public const String Text01 = "スイッチ・コンセント";
            public const String Text02 = "リモコン・調整器";
            public const String Text03 = "自動火災報知設備";
            public const String Text04 = "ITVカメラ";
            public const String Text05 = "放送";
            public const String Text06 = "盤類";
            public const String Text07 = "受変電設備";
            public const String Text08 = "非常用発電機";
            public const String Text09 = "インターホン・電話機";
            public const String Text10 = "避雷針";
            public const String Text11 = "電極棒";
            public const String Text12 = "フロートスイッチ";
            public const String Text13 = "スマートメーター";
            public const String Text14 = "LED照明器具";
            public const String Text15 = "照明器具";
            public const String Text16 = "非常用照明";
            public const String Text17 = "誘導灯";
        }

        /// <summary>
        /// 資材その他ボタンクラス（RibbonPartsOutside）
        /// </summary>
        public class RibbonPartsOutside
        {
            public const String PanelText01 = "その他";
            public const String Text01 = "ユーザー接続口";
            public const String Text02 = "ユーザー有意点";
            public const String Text03 = "汎用図形に分解";
        }

        /// <summary>
        /// 資材鋼材ボタンクラス（MainForm.RibbonPartsSteel）
        /// </summary>
        public class RibbonPartsSteel
        {
            public const String Text01 = "プレート";
            public const String Text02 = "ボルト穴";
            public const String Text03 = "配置";
            public const String Text04 = "編集";
            public const String Text05 = "削除";
            public const String Text06 = "確認";
            public const String Text07 = "リンク";
            public const String SupportSteelMountFoundationBlockText = "架台基礎ブロック";
        }

        /// <summary>
        /// RibbonToolZone.cs(ベタテキスト)
        /// </summary>
        public class RibbonToolZone
        {
            public const String PanelText01 = "スペース";
        }

        /// <summary>
        /// 進捗管理ボタンクラス（MainForm.RibbonToolProgressManagement）
        /// </summary>
        public class RibbonToolProgressManagement
        {
            public const String PanelText01 = "進捗管理";
        }

        /// <summary>
        /// 情報ボタンクラス（MainForm.RibbonToolInformation）
        /// </summary>
        public class RibbonToolInformation
        {
            public const String PanelText01 = "情報";
            public const String Text01 = "部材情報の保存";
            public const String Text02 = "部材情報の読み込み";
            public const String Text03 = "プロパティの保存";
            public const String Text04 = "プロパティの読み込み";
        }

        /// <summary>
        /// RibbonToolDataLink.cs(ベタテキスト)
        /// </summary>
        public class RibbonToolDataLink
        {
            public const String PanelText01 = "データリンク";
        }

        /// <summary>
        /// 資材衛生器具・機器ボタンクラス（MainForm.RibbonPartsSanitary）
        /// </summary>
        public class RibbonPartsSanitaryPanel
        {
            public const String PanelText01 = "衛生器具・機器";
            public const String Text01 = "和風便器";
            public const String Text02 = "小便器";
            public const String Text03 = "ユーティリティー";
            public const String Text04 = "各種施設用";
            public const String Text05 = "アクセサリー";
            public const String Text06 = "水栓金具";
            public const String Text07 = "メーター類";
            public const String Text08 = "給水栓類";
            public const String Text09 = "水槽・タンク類";
            public const String Text10 = "給湯機器・湯沸器";
            public const String Text11 = "ボックス類";
        }

        /// <summary>
        /// 作図ボタンクラス（CommandElectric3D.cs）
        /// </summary>
        public class RibbonElectricCreate3DPanel
        {
            public const String PanelText01 = "作図";
            public const String VertElRackText = "ケーブルラック(竪)";
            public const String VertElDuctText = "ケーブルダクト(竪)";
            public const String VertElBusductText = "バスダクト(竪)";
            public const String VertElCablePipeText = "ケーブル(竪)";
        }

        /// <summary>
        /// ルート編集ボタンクラス（CommandElectric3D.cs）
        /// </summary>
        public class RibbonElectricRouteEditPanel
        {
            public const String PanelText01 = "ルート編集";
            /// <summary>
            /// Several values here match RibbonCommonNote and RibbonPipeEditPanel word for word.
            /// Editing one copy does not change the others.
            /// </summary>
            public const String Text01 = "端部を省略";
            public const String Text02 = "省略の解除";
            public const String Text05 = "勾配の解除";
            public const String Text07 = "高さ変更(２点指定)";
            public const String Text08 = "分割(複数点指定)";
            public const String Text09 = "引出し線";
            public const String Text10 = "引出し線(角度指定)";
            public const String Text11 = "中央";
            public const String Text12 = "線上";
            public const String Text13 = "任意の位置";
        }

        /// <summary>
        /// タブ電気ボタンクラス（MainForm.RibbonElectricMode）
        /// </summary>
        public class RibbonElectricMode
        {
            public const String TabText01 = "電気(2D)";
            public const String TabText02 = "電気(3D)";
            public const String TabText03 = "電気(ツール)";
        }

        /// <summary>
        /// 加工配管ボタンクラス（MainForm.RibbonFabricate.cs）
        /// </summary>
        public class RibbonFabricatePipePanel
        {
            public const String PanelText01 = "配管加工 (ユニット、加工名)";
            /// <summary>
            /// The same text also appears as ConvertCommandName in the duct and spiral-duct panels
            /// below.
            /// </summary>
            public const String ConvertCommandName = "系統名からナンバリングを取得";
        }

        /// <summary>
        /// 加工角ダクトボタンクラス（MainForm.RibbonFabricateDuct.cs）
        /// </summary>
        public class RibbonFabricateDuctPanel
        {
            public const String PanelText01 = "角ダクト加工";
            public const String Text01 = "ダクト部材図";
            public const String ConvertCommandName = "系統名からナンバリングを取得";
        }

        /// <summary>
        /// 加工丸ダクトボタンクラス（MainForm.RibbonFabricateSpiralDuct.cs）
        /// </summary>
        public class RibbonFabricateSpiralDuctPanel
        {
            public const String PanelText01 = "丸ダクト加工";
            public const String ConvertCommandName = "系統名からナンバリングを取得";
        }

        /// <summary>
        /// カスタムプロパティボタンクラス（MainForm.RibbonToolCustomPropertyPanel）
        /// </summary>
        public class RibbonToolCustomPropertyPanel
        {
            public const String PanelText01 = "カスタムプロパティ";
        }

        /// <summary>
        /// 資材鋼材ボタンクラス（MainForm.RibbonPartsSteelPanel）
        /// </summary>
        public class RibbonPartsSteelPanel
        {
            public const String PanelText01 = "鋼材・支持金物・基礎";
        }

        /// <summary>
        /// ビュー・クリップパネルクラス（MainForm.RibbonDisplayView）
        /// </summary>
        public class RibbonDisplayView
        {
            public const String PanelText01 = "ビュー・クリップ";
            public const String Text01 = "平面角の調整";
            public const String Text02 = "他のビューに位置揃え";
            public const String Text03 = "選択要素を追加表示";
            public const String Text04 = "追加表示・非表示の解除";
            public const String Text05 = "クリップの編集";
            public const String Text06 = "クリップの解除";
            public const String Text07 = "クリップの分割";
        }

        /// <summary>
        /// テスト・リカバリパネルクラス（MainForm.RibbonTestDebugLookup.cs）
        /// </summary>
        public class RibbonTestDebugLookupPanel
        {
            public const String PanelText01 = "ルックアップ";
            public const String PanelText02 = "ドキュメント";
            public const String PanelText03 = "メインフォーム";
            public const String PanelText04 = "アプリケーション";
        }

        /// <summary>
        /// Y加工配管ボタンクラス（MainForm.RibbonFabricate.cs）
        /// </summary>
        public class RibbonYFabricatePipePanel
        {
            public const String PanelText01 = "配管加工";
        }

        /// <summary>
        /// Y加工角ダクトボタンクラス（MainForm.RibbonFabricateDuct.cs）
        /// </summary>
        public class RibbonYFabricateDuctPanel
        {
            public const String PanelText01 = "角ダクト加工";
        }

        /// <summary>
        /// Y加工丸ダクトボタンクラス（MainForm.RibbonFabricateSpiralDuct.cs）
        /// </summary>
        public class RibbonYFabricateSpiralDuctPanel
        {
            public const String PanelText01 = "スパイラルダクト加工";
        }

        /// <summary>
        /// EnvironmentalSettingボタンクラス
        /// </summary>
        public class EnvironmentalSetting
        {
            public const String Text01 = "配電盤・分電盤";
            public const String Text02 = "配電盤・分電盤(実寸)";
            public const String Text03 = "機器・器具";
            public const String Text04 = "支持金物";
            public const String Text05 = "Uボルト";
            public const String Text12 = "鋼材";
            public const String Text13 = "ガセットプレート";
            public const String Text14 = "リブプレート(四角)";
            public const String Text15 = "リブプレート(三角)";
            public const String Text16 = "プレート";
            public const String Text17 = "ブラケット";
            public const String Text18 = "竪管支持金具";
            public const String Text19 = "支持金具";
            public const String Text20 = "吊り金具";
            public const String Text21 = "支持鋼材";
            public const String Text22 = "防火区画貫通のみ";
            public const String Text23 = "建築";
            public const String Text24 = "防火区画";
            public const String Text25 = "スリーブ検査";
            public const String Text26 = "照度測定(非常照明)";
            public const String Text27 = "風量測定 Ver.2（VAV・CAV）";
            public const String Text28 = "風量測定 Ver.2（空調機）";
            public const String Text29 = "風量測定 Ver.2（制気口）";
            public const String Text30 = "コンセントチェック";
            public const String Text31 = "実長拾い";
            public const String Text32 = "芯々拾い";
            public const String Text33 = "スリーブリスト";
            public const String Text34 = "インサートリスト";
            /// <summary>
            /// Text37 and Text38 are the copy and delete questions shown after the folder for
            /// environment files has moved. There are no Text06 to Text11 members, and Text35 and
            /// Text36 are declared after Text40.
            /// </summary>
            public const String Text37 = "環境ファイルの保存先が変更されています。変更前のフォルダからファイルをコピーしますか？";
            public const String Text38 = "環境ファイルの保存先が変更されています。変更前のフォルダを削除しますか？";
            public const String Text39 = "ファイルのコピー";
            public const String Text40 = "設定";
            public const String Text35 = "冷媒(2管式)・保温20mm";
            public const String Text36 = "冷媒(3管式)・保温20mm";
            public const String AutomaticConnectionSettingSmokeExhaust = "排煙接続";
        }

        public class DkOptimizationService
        {
            /// <summary>
            /// Error01 to Error04 use \n for their second lines.
            /// </summary>
            public const String Error01 = "ライセンスシェアモジュールの初期化に失敗しました。";
            public const String Error02 = "ライセンスシェアモジュールがインストールされていない可能性があります。\nその場合、ライセンスシェアモジュールをインストールしてからRebro Dを起動してください。";
            public const String Error03 = "Rebro Dとライセンスシェアモジュールのバージョンが合いません。\n最新バージョンをご確認の上、お使いのものが古い場合はバージョンアップしてください。";
            public const String Error04 = "前回のRebro D の利用開始または終了処理が完了していないため、新たに利用開始できません。\nRebro D ライセンスシェア認証ダイアログまたは終了通知ダイアログを閉じてから、Rebro D を起動してください。";
            /// <summary>
            /// Takes two arguments: the message at {0} on a new line, then {1} in parentheses, for
            /// example ("X", -5) yields "...\nX (-5)".
            /// </summary>
            public const String ErrorFormat01 = "ライセンスシェアモジュールでエラーが発生しました。\n{0} ({1})";
        }

        /// <summary>
        /// HvacMeasurePanelボタンクラス
        /// </summary>
        public class HvacMeasurePanel
        {
            /// <summary>
            /// Labels naming the Darcy-Weisbach and Hazen-Williams formulas for the calculation
            /// conditions.
            /// </summary>
            public const String Text01 = "計算条件(ダルシー・ワイスバッハの式)";
            public const String Text02 = "計算条件(へーゼン・ウィリアムスの式)";
            public const String Text03 = "呼び径";
        }

        /// <summary>
        /// 子ウィンドウ（ChildForm.cs）の文言を格納するクラスです
        /// </summary>
        public class ChildForm
        {
            public const String Text01 = "閉じる";
            public const String Text02 = "新規作成";
            public const String Text03 = "削除";
            public const String Text04 = "コピー";
            public const String Text05 = "登録";
            public const String Text06 = "タブの色";
            public const String Text07 = "タブの非表示";
            public const String Text08 = "タブの再表示";
            public const String Text09 = "レイアウト・ビュー一覧";
            public const String Text10 = "用紙サイズ";
            public const String Text11 = "フロアの表示/非表示";
            public const String Text12 = "別ファイルを追加読み込み";
            public const String Text13 = "別ファイルとして保存";
            public const String Text14 = "プロパティ";
            public const String Text15 = "用紙の移動";
            public const String Text16 = "フローティング";
            /// <summary>
            /// A two-line warning shown when closing is refused while drawing is in progress.
            /// </summary>
            public const String Warning01 = "ＣＧの描画中は閉じる事ができません。\nＣＧの描画が終了してから再度ボタンをクリックしてください。";
        }

        /// <summary>
        /// FireCompartmentクラス
        /// </summary>
        public class FireCompartment
        {
            public const String PanelText01 = "防火・防煙区画";
        }

        /// <summary>
        /// 部材データベースクラス
        /// </summary>
        public class PartsSearchPanelDatabase
        {
            public const String Text01 = "すべて";
            /// <summary>
            /// Despite the Error names, Error01 to Error05 are short item labels, not sentences.
            /// </summary>
            public const String Error01 = "防火区画貫通";
            public const String Error02 = "貫通部の材料";
            public const String Error03 = "貫通部の長さ";
            public const String Error04 = "ダンパー";
            public const String Error05 = "ダンパーの長さ";
            public const String BeamMaterial01 = "RC梁";
            public const String BeamMaterial02 = "H鋼梁";
        }

        /// <summary>
        /// ダクト角加工ボタンクラス（MainForm.RibbonFabricateDuct.cs）
        /// </summary>
        public class RibbonFabricateElBusDuctPanel
        {
            public const String Text01 = "電気加工";
        }

        /// <summary>
        /// サブメニューライン：記号(２Ｄ)・避雷・屋外・通信・情報・防災・防犯・単線記号用接続口・単線記号用有意点
        /// </summary>
        public class RibbonElectricSymbol2DPanel
        {
            public const String PanelText01 = "記号(２Ｄ)";
            public const String Text01 = "避雷・屋外";
            public const String Text02 = "通信・情報";
            public const String Text03 = "防災・防犯";
            public const String Text04 = "単線記号用接続口";
            public const String Text05 = "単線記号用有意点";
            public const String Text06 = "一般配線・機器・記号";
        }

        /// <summary>
        /// ウィンドウ
        /// </summary>
        public class RibbonDisplayWindowPanel
        {
            public const String PanelText01 = "ウィンドウ";
            public const String Text01 = "メッセージ";
            public const String Text02 = "ライブラリ";
            public const String Text03 = "検索";
            public const String Text04 = "シミュレーション";
            public const String Text05 = "ズーム";
            public const String Text06 = "プロパティ";
            public const String Text07 = "干渉検査";
            public const String Text08 = "図面マーカー";
            public const String Text09 = "進捗管理";
            public const String Text10 = "部屋諸元";
            public const String Text11 = "排煙エリア";
        }

        /// <summary>
        /// 配管トレースクラス
        /// </summary>
        public class RibbonPipeTracePanel
        {
            public const String Text01 = "トレース";
        }

        /// <summary>
        /// 配管属性クラス
        /// </summary>
        public class RibbonPipeAttributePanel
        {
            public const String PanelText01 = "属性";
            public const String Text01 = "複線に変更";
            public const String Text02 = "保温の表示/非表示";
        }

        /// <summary>
        /// 配管モジュールクラス
        /// </summary>
        public class RibbonPipeModulePanel
        {
            public const String PanelText01 = "配管モジュール";
        }

        /// <summary>
        /// ダクトトレースクラス（MainForm.RibbonDuct.cs）
        /// </summary>
        public class RibbonDuctTracePanel
        {
            public const String Text01 = "トレース";
        }

        /// <summary>
        /// ダクト属性クラス
        /// </summary>
        public class RibbonDuctAttributePanel
        {
            public const String PanelText01 = "属性";
            public const String Text01 = "複線に変更";
            public const String Text02 = "保温の表示/非表示";
        }

        /// <summary>
        /// 配管編集クラス
        /// </summary>
        public class RibbonPipeEditPanel
        {
            public const String PanelText01 = "ルート編集";
            public const String Text01 = "器具結合";
            public const String Text02 = "パターン作図";
            public const String Text03 = "勾配(角度)";
            public const String Text04 = "勾配の確認";
            public const String Text05 = "勾配の解除";
            public const String Text06 = "流れの設定";
            public const String Text07 = "向きの反転";
            public const String Text08 = "設定内容を参照して更新";
            public const String Text09 = "材料の変更";
            public const String Text10 = "高さ変更(２点指定)";
            public const String Text11 = "分割(複数点指定)";
        }

        /// <summary>
        /// ダクト編集クラス
        /// </summary>
        public class RibbonDuctEditPanel
        {
            /// <summary>
            /// Members are declared out of number order (Text10 and Text11 before Text03), so
            /// values should be found by name.
            /// </summary>
            public const String PanelText01 = "ルート編集";
            public const String Text01 = "器具結合";
            public const String Text02 = "パターン作図";
            public const String Text10 = "勾配(角度)";
            public const String Text11 = "勾配の確認";
            public const String Text03 = "勾配の解除";
            public const String Text04 = "流れの設定";
            public const String Text05 = "向きの反転";
            public const String Text06 = "設定内容を参照して更新";
            public const String Text07 = "高さ変更(２点指定)";
            public const String Text08 = "分割(複数点指定)";
            public const String Text09 = "フランジ表現";
        }

        /// <summary>
        /// クラウドストレージボタンクラス（MainForm.RibbonHomeOpenPanel.cs）
        /// </summary>
        public class RibbonHomeCloudStorage
        {
            /// <summary>
            /// Text02 to Text12 name the load actions offered for cloud files, one per source type.
            /// </summary>
            public const String Text01 = "クラウド";
            public const String Text02 = "DXF/DWG読み込み";
            public const String Text03 = "JWW読み込み";
            public const String Text04 = "BE-Bridge読み込み";
            public const String Text05 = "IFC読み込み";
            public const String Text06 = "PDF読み込み(CADデータ)";
            public const String Text07 = "PDF読み込み";
            public const String Text08 = "画像読み込み";
            public const String Text09 = "Revit専用レブロリンク読み込み";
            public const String Text10 = "InfiPoints専用レブロリンク読み込み";
            public const String Text11 = "Rebro読み込み";
            public const String Text12 = "Rebro読み込み(レイアウト追加)";
        }

        /// <summary>
        /// RebroCloudLoginDialogクラス
        /// </summary>
        public class RebroCloudLoginDialog
        {
            /// <summary>
            /// Error01 covers empty input, Error02 wrong credentials, and Error03 an unreachable
            /// server.
            /// </summary>
            public const String Error01 = "IDまたはパスワードが入力されていません。";
            public const String Error02 = "IDまたはパスワードが間違っています。";
            public const String Error03 = "サーバーが見つかりませんでした。";
        }

        /// <summary>
        /// RebroCloudLoginSettingDialogクラス
        /// </summary>
        public class RebroCloudLoginSettingDialog
        {
            public const String Error01 = "サーバーまたはポートが入力されていません。";
        }

        /// <summary>
        /// CloudStorageFileManagerクラス
        /// </summary>
        public class CloudStorageFileManager
        {
            /// <summary>
            /// Text01 to Text05 name each operation, and Error01 to Error05 give its failure
            /// message in the same order.
            /// </summary>
            public const String Text01 = "ダウンロード中";
            public const String Text02 = "アップロード中";
            public const String Text03 = "ファイルのロック";
            public const String Text04 = "ファイルのロック解除";
            public const String Text05 = "ファイル情報の取得";

            public const String Error01 = "ファイルのダウンロードに失敗しました。";
            public const String Error02 = "ファイルのアップロードに失敗しました。";
            public const String Error03 = "ファイルのロックに失敗しました。";
            public const String Error04 = "ファイルのロック解除に失敗しました。";
            public const String Error05 = "ファイル情報の取得に失敗しました。";

            /// <summary>
            /// Text for a button that skips the failed operation.
            /// </summary>
            public const String Button01 = "無視";
        }

        /// <summary>
        /// Functionsクラス
        /// </summary>
        public class Functions
        {
            /// <summary>
            /// Each line ends with \r\n, and Message04 and Message05 start with two spaces. Joined
            /// in order, they form one notice that lists the supported versions as indented lines.
            /// </summary>
            public const String Message01 = "ご使用されているOSまたはSPは動作保証外です。\r\n";
            public const String Message02 = "起動はできますが、動作は保証されません。\r\n";
            public const String Message03 = "対応OS、SP\r\n";
            public const String Message04 = "  Microsoft Windows 11\r\n";
            public const String Message05 = "  Microsoft Windows 10\r\n";
        }
        public class ToMultiExportInfo
        {
            /// <summary>
            /// {0, 4} right-aligns the first value in four characters: (7, "X", 12) yields "   7
            /// X(12行目)".
            /// </summary>
            public const String Format01 = "{0, 4} {1}({2}行目)";
            /// <summary>
            /// Ends with a space so the next text can follow directly.
            /// </summary>
            public const String Format02 = "{0}({1}行目) ";
            public const String Format03 = "不明なエラー: {0}";
            public const String Error01 = "図面出力コマンドラインが存在しません。";
            public const String Error02 = "図面出力コマンドラインの読み込みに失敗しました。";
            public const String Error03 = "実行可能なコマンドはありません。";
            public const String Error04 = "コマンドラインが不正です。";
            /// <summary>
            /// Begins with " : " and is appended after a command name.
            /// </summary>
            public const String Error05 = " : この機能はご利用になれません。";
            /// <summary>
            /// Takes the line number: 5 yields "対象外のコマンドです。（5行目）".
            /// </summary>
            public const String Error06 = "対象外のコマンドです。（{0}行目）";
            public const String Error07 = "テキストファイルがユニコード(UTF-8 BOM付)ではありません。";
        }
    }
}
