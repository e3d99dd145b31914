/*
 * Supplies the program's fixed Japanese user-interface text as public const strings, grouped into
 * nested public classes named after the command, dialog or panel that shows them, and read by
 * callers as LanguageText.Group.Name. There is no state and no method. Some values are finished
 * captions. Some are composite format strings whose {0}, {1} items need string.Format with at
 * least that many arguments, or it throws FormatException. Others are fragments that read
 * correctly only when joined in a set order. Because they are const, each value is copied into the
 * calling code at compile time, so assemblies that use an edited value must be rebuilt to see the
 * change.
 */
namespace ValleLia.Commands
{
    /// <summary>
    /// Has no members of its own; every text sits in one of the nested classes. The group name
    /// becomes part of each reference, which lets several groups reuse member names such as Text01,
    /// Error01 or Format01 without clashing. Renaming this class or a group therefore changes every
    /// reference to it.
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// Collects texts shared across many commands: captions, result and warning messages,
        /// prompts, layer names, parts-subset names and fire-compartment labels. Some values
        /// repeat. PartsSubSetName30 and PartsSubSetName73 hold identical text. DataLinkText01 (列幅)
        /// equals DataLinkText03 plus DataLinkText04, and DataLinkText02 (行高さ) equals
        /// DataLinkText05 plus DataLinkText06. Yet each is an independent constant, so a wording
        /// change has to be repeated in every copy.
        /// </summary>
        public class Command
        {
            /// <summary>
            /// 建築 also appears as PartsSearch.Text65, RouteInfomationFormatEditDialog.TypeName06
            /// and LayerPanel.Text02. These are separate constants, so changing one leaves the
            /// others as they are, and an equality test between any two of them would then fail.
            /// </summary>
            public const string Name01 = "建築";

            /// <summary>
            /// The brackets here are ASCII ( ), whereas the fire-compartment names further down use
            /// full-width （ ）. An ordinal comparison treats the two widths as different characters,
            /// so a stored name must be matched with exactly the width written here.
            /// </summary>
            public const string Name02 = "通り芯(変換済)";

            /// <summary>
            /// Name03 and Name04 share the prefix その他 and differ only inside the brackets (ダクト
            /// against 空調). A StartsWith test on その他 matches both, and only a full comparison
            /// separates them.
            /// </summary>
            public const string Name03 = "その他(ダクト)";

            public const string Name04 = "その他(空調)";

            /// <summary>
            /// The square brackets are part of the value, so text that displays it needs no extra
            /// brackets; adding them again would show them doubled.
            /// </summary>
            public const string Text01 = "[Revitリンク入力]";

            /// <summary>
            /// Ends with an ASCII colon and no space, so a detail appended directly runs on without
            /// a gap: concatenating it with "E1" gives 作成エラー:E1. CommandError06 ends with a
            /// full-width colon ： instead, so the two endings are not interchangeable when output
            /// text is matched.
            /// </summary>
            public const string Text02 = "作成エラー:";

            /// <summary>
            /// The embedded \n followed by four ASCII spaces puts the bracketed remark on a second,
            /// indented line. It writes ＳＵ with full-width letters, while PartsSubSetName69 spells
            /// SU in ASCII, so a search for one spelling does not find the other.
            /// </summary>
            public const string Text03 = "・ＳＵ継手のラップジョイントスタブエンド\n    (サイズ記入文字の型番が変わります)";

            /// <summary>
            /// Has no leading space, so appending it to a name "A" yields A(コピー). Its brackets are
            /// ASCII, like those of Name02.
            /// </summary>
            public const string Text04 = "(コピー)";

            /// <summary>
            /// Starts with the bullet ・ and has no trailing newline, as do the bulleted CommandText
            /// items below. A list built from several of them therefore needs separators added
            /// between the items.
            /// </summary>
            public const string Text05 = "・プレート、ボルト穴、配管架台、支持金物";

            public const string Text06 = "縦";

            /// <summary>
            /// CellSpecName01 to 04 name four kinds of 桝, and all of them end in that character, so
            /// a suffix test cannot tell them apart. The distinguishing part is the word before it:
            /// インバート, トラップ, ドロップ or ため.
            /// </summary>
            public const string CellSpecName01 = "インバート桝";

            public const string CellSpecName02 = "トラップ桝";

            public const string CellSpecName03 = "ドロップ桝";

            public const string CellSpecName04 = "ため桝";

            /// <summary>
            /// Has no placeholder, so it is shown as written, without string.Format.
            /// </summary>
            public const string Error01 = "部材がないため、ルートを作図できません";

            /// <summary>
            /// Holds exactly the same text as PropertyCommand.DependOnLayoutName. The two constants
            /// are independent, so both must change together, or code comparing a value from one
            /// against the other stops matching.
            /// </summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";

            /// <summary>
            /// LorvolinText2 is a leading part of LorvolinText. A StartsWith test against
            /// LorvolinText2 therefore accepts both values, while an equality test separates them.
            /// </summary>
            public const string LorvolinText = "パナソニック株式会社";

            public const string LorvolinText2 = "パナソニック";

            public const string CommandText01 = "システムエラー";

            /// <summary>
            /// CommandText02, 03, 53 and 54 read as command titles, and CommandOperation02 to 07
            /// read as the matching step prompts. For example, 基準角度の取得 (get reference angle) goes
            /// with CommandOperation02 and 03, which ask for two points or for a segment.
            /// </summary>
            public const string CommandText02 = "基準角度の取得";

            public const string CommandText03 = "距離の取得";

            /// <summary>
            /// The same phrase 複合図形に変換 opens CommandMessage03 and CommandMessage08. Those messages
            /// add a failure or success ending and a trailing \n, so the next fragment starts on a
            /// new line.
            /// </summary>
            public const string CommandText07 = "複合図形に変換";

            public const string CommandText08 = "全体";

            public const string CommandText09 = "図枠";

            public const string CommandText10 = "レイアウトの新規作成";

            /// <summary>
            /// CommandText11 and 12 use the なし (none) suffix for the off state of automatic
            /// enveloping and hidden lines. The related CommandMessage15 and 18 instead carry the
            /// current values through placeholders.
            /// </summary>
            public const string CommandText11 = "自動包絡なし";

            public const string CommandText12 = "自動隠線なし";

            /// <summary>
            /// CommandText13 to 25 name fittings and valves. The 90° and 45° entries use the degree
            /// sign °, so a name typed with another symbol or with the word 度 does not compare
            /// equal.
            /// </summary>
            public const string CommandText13 = "90°エルボ";

            public const string CommandText14 = "45°エルボ";

            /// <summary>
            /// CommandText15 and 16 differ only in the bracketed word (分流 against 直流), and both use
            /// ASCII brackets.
            /// </summary>
            public const string CommandText15 = "90°T字管(分流)";

            public const string CommandText16 = "90°T字管(直流)";

            /// <summary>
            /// 径違いソケット contains ソケット (CommandText18), so a Contains test for ソケット matches both.
            /// Only an equality test tells the reducing socket from the plain one.
            /// </summary>
            public const string CommandText17 = "径違いソケット";

            public const string CommandText18 = "ソケット";

            public const string CommandText19 = "アングル弁";

            /// <summary>
            /// CommandText20 and 21 share the prefix 逆止弁 and differ only in the type that follows
            /// it.
            /// </summary>
            public const string CommandText20 = "逆止弁スイング型";

            public const string CommandText21 = "逆止弁衝撃吸収式";

            public const string CommandText22 = "仕切弁";

            public const string CommandText23 = "玉形弁";

            /// <summary>
            /// The Y here is a full-width Ｙ, not ASCII Y, so an ordinal comparison with a name
            /// typed in ASCII fails unless the text is width-normalised first.
            /// </summary>
            public const string CommandText24 = "Ｙ形ストレーナー";

            public const string CommandText25 = "フート弁";

            /// <summary>
            /// CommandText26 and CommandText37 hold the same words, with and without the leading ・.
            /// The pairs CommandText40/41, 42/43 and 44/45 follow the same pattern. In each pair
            /// the bulleted form is its own constant and is not built from the plain one.
            /// </summary>
            public const string  CommandText26 = "・機器、器具";

            public const string CommandText27 = "・フレキシブルダクト、冷媒用銅管、ポリ管、可とう管";

            public const string CommandText28 = "・機器ライブラリ";

            public const string CommandText29 = "・梁、柱、壁、床、天井、フーチング";

            public const string CommandText30 = "・桝";

            public const string CommandText31 = "・ダンパー、梁巻き、エルボ、ホッパー、Ｓ管";

            public const string CommandText32 = "・給水・給湯ヘッダー、給水・給湯ヘッダー継手";

            /// <summary>
            /// The value t1.6 is fixed text, so a culture that uses a comma as its decimal
            /// separator does not alter the point.
            /// </summary>
            public const string CommandText33 = "・t1.6短管";

            public const string CommandText34 = "・機器とキャンバスで接続されているダクト(単線)";

            public const string CommandText35 = "・フレキシブルダクト(曲部)";

            public const string CommandText36 = "・ベンド配管(曲部)";

            public const string CommandText37 = "機器、器具";

            /// <summary>
            /// CommandText38 combines the wording of CommandText26 and CommandText39 into one
            /// bulleted item. It is a separate constant, not a concatenation of the two.
            /// </summary>
            public const string CommandText38 = "・機器、器具、ユーザー部材";

            public const string CommandText39 = "・ユーザー部材";

            public const string CommandText40 = "スイッチ、コンセント";

            public const string CommandText41 = "・スイッチ、コンセント";

            public const string CommandText42 = "継手";

            public const string CommandText43 = "・継手";

            public const string CommandText44 = "レジューサ";

            public const string CommandText45 = "・レジューサ";

            /// <summary>
            /// Unlike the neighbouring ・ items, this is a full sentence that ends in 。 and has no
            /// bullet.
            /// </summary>
            public const string CommandText46 = "桝リストの並び替え方法を変更したため、桝リストの並びが変わりました。";

            public const string CommandText47 = "・ヘルール接続用の継手及び弁類を含む系統";

            public const string CommandText48 = "・遊合形フランジ20K";

            public const string CommandText49 = "・流量、風量の設定された配管、ダクトの一部";

            public const string CommandText50 = "・単線の絵を追加した径違いソケット";

            /// <summary>
            /// The size in CommandText51 uses the multiplication sign ×, not the letter x, so a
            /// search typed with x will not match it.
            /// </summary>
            public const string CommandText51 = "・ブッシュロックII継手のコネクターチーズ KCT16×13×16J";

            /// <summary>
            /// CommandText51 begins with the whole of CommandText52, so a StartsWith test on
            /// CommandText52 also matches CommandText51. The II here is two ASCII letters, while
            /// PartsSubSetName30 and 73 write Ⅱ as a single Roman-numeral character.
            /// </summary>
            public const string CommandText52 = "・ブッシュロックII継手";

            public const string CommandText53 = "基準の方位角の取得";

            public const string CommandText54 = "線分に向きを合わせる";

            /// <summary>
            /// コマンド作成時のエラーメッセージ
            /// {0}=コマンド名、{1}＝システムエラー
            /// </summary>
            public const string CommandMessage01 = "コマンド（{0}）の作成ができませんでした。\n{1}";

            /// <summary>
            /// CommandMessage03 ends in \n, and CommandMessage04 to 07 continue one explanation of
            /// which lines, points and faces can be converted. 05 and 06 use the half-width
            /// ideographic comma ､, and 06 ends in \n. Joining 03 to 07 in order therefore yields
            /// three lines of text.
            /// </summary>
            public const string CommandMessage03 = "複合図形に変換できませんでした\n";

            public const string CommandMessage04 = "複合図形に変換できる線、点、面は";

            public const string CommandMessage05 = "Rebroに読み込んだ後､";

            public const string CommandMessage06 = "グループ化されており､\n";

            public const string CommandMessage07 = "色､太さ､線種､ハッチング､ペイント､CG色､ポイントの形状(点のみ)が同じである必要があります。";

            /// <summary>
            /// Ends in \n, so the per-type results built from CommandMessage09 to 14 start on the
            /// next line.
            /// </summary>
            public const string CommandMessage08 = "複合図形に変換しました\n";

            /// <summary>
            /// CommandMessage09 to 14 are pieces of result lines and read correctly only in pairs.
            /// 09 opens ・線( ; 10 closes it and opens ) -&gt; 複合線( . No constant here closes that
            /// last bracket, so the caller must add " )". With the values 4 and 1, 09 + "4" + 10 +
            /// "1" + " )" gives ・線( 4 ) -&gt; 複合線( 1 ). The pairs 11/12 and 13/14 follow the same
            /// pattern for points and faces.
            /// </summary>
            public const string CommandMessage09 = "・線( ";

            public const string CommandMessage10 = " ) -> 複合線( ";

            public const string CommandMessage11 = "・点( ";

            public const string CommandMessage12 = " ) -> 複合点( ";

            public const string CommandMessage13 = "・面( ";

            public const string CommandMessage14 = " ) -> 複合面( ";

            /// <summary>
            /// Has four composite-format items. string.Format(CommandMessage15, 1, 2, 3, true)
            /// gives 自動包絡(1 , 2 , 3) = True, the bool printing as True. Passing fewer than four
            /// arguments throws FormatException. The spaces around each comma are part of the text.
            /// </summary>
            public const string CommandMessage15 = "自動包絡({0} , {1} , {2}) = {3}";

            /// <summary>
            /// CommandMessage16 and 17 differ only in 自動, while 19 and 20 differ only in the
            /// trailing の設定. The two pairs are not built from a shared pattern, so each must be
            /// edited on its own.
            /// </summary>
            public const string CommandMessage16 = "包絡の自動設定";

            public const string CommandMessage17 = "包絡の設定";

            /// <summary>
            /// Has the same layout as CommandMessage15 with 自動隠線 in front, so it takes four
            /// arguments in the same positions.
            /// </summary>
            public const string CommandMessage18 = "自動隠線({0} , {1} , {2}) = {3}";

            public const string CommandMessage19 = "配線の自動隠線";

            public const string CommandMessage20 = "配線の自動隠線の設定";

            /// <summary>
            /// コマンド警告メッセージ
            /// </summary>
            public const string CommandWarning01 = "処理可能な要素が選択されていません。";

            /// <summary>
            /// CommandWarning02 to 04 say drawing goes ahead on a hidden layer or floor, while
            /// CommandWarning07 to 09 say drawing is refused. Each set has one text for both, one
            /// for the layer only and one for the floor only. The first set is ordered both, layer,
            /// floor and the second layer, floor, both, so picking a message by its position
            /// instead of its name would mismatch.
            /// </summary>
            public const string CommandWarning02 = "非表示のレイヤー・フロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。";

            public const string CommandWarning03 = "非表示のレイヤーに作図しようとしています。作図されますが、表示されません。\n表示するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。";

            public const string CommandWarning04 = "非表示のフロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。";

            /// <summary>
            /// CommandWarning05 and 06 share one sentence shape, for interrupted automatic
            /// enveloping and automatic wiring hidden lines, matching the captions CommandMessage16
            /// and 19. Both state that the part done before the interruption is kept.
            /// </summary>
            public const string CommandWarning05 = "包絡の自動設定が中断されました。中断までに行われた部分は包絡されます。";

            public const string CommandWarning06 = "配線の自動隠線が中断されました。中断までに行われた部分は隠線されます。";

            public const string CommandWarning07 = "非表示のレイヤーに作図することはできません。\n作図するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。";

            public const string CommandWarning08 = "非表示のフロアに作図することはできません。\n作図するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。";

            public const string CommandWarning09 = "非表示のレイヤー・フロアに作図することはできません。\n作図するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。";

            /// <summary>
            /// コマンドエラーメッセージ
            /// </summary>
            public const string CommandError01 = "レイヤーが設定されていません。";

            /// <summary>
            /// CommandError02 to 05 share one sentence and differ only in the operation name in
            /// parentheses: FlushUpdateEntities, CancelUpdateEntities, RestoreUpdateEntities or
            /// Undo. A wording change has to be made in all four.
            /// </summary>
            public const string CommandError02 = "サブコマンドまたは割り込み実行でこの機能は使用できません。(FlushUpdateEntities)";

            public const string CommandError03 = "サブコマンドまたは割り込み実行でこの機能は使用できません。(CancelUpdateEntities)";

            public const string CommandError04 = "サブコマンドまたは割り込み実行でこの機能は使用できません。(RestoreUpdateEntities)";

            public const string CommandError05 = "サブコマンドまたは割り込み実行でこの機能は使用できません。(Undo)";

            /// <summary>
            /// Ends with the full-width colon ： and nothing after it, so an appended primitive name
            /// follows the colon directly. Appending "Arc" gives 未対応のプリミティブ：Arc.
            /// </summary>
            public const string CommandError06 = "未対応のプリミティブ：";

            /// <summary>
            /// Ends in 。 and refers to a list below (下記), so the property names are expected after
            /// this text.
            /// </summary>
            public const string CommandError07 = "下記のカスタムプロパティの読み込みができませんでした。";

            /// <summary>
            /// CommandOperation01 to 07 are prompts that end in します and have no placeholders. 02
            /// asks for two points and 03 for a segment, both to set the same reference angle.
            /// </summary>
            public const string CommandOperation01 = "参照する要素を選択します";

            public const string CommandOperation02 = "基準角度になる２点を指定します";

            public const string CommandOperation03 = "基準角度になる線分を指定します";

            public const string CommandOperation04 = "高さを取得する位置を指定します";

            public const string CommandOperation05 = "距離を取得する２点を指定します";

            public const string CommandOperation06 = "基準の方位角になる線分を指定します";

            public const string CommandOperation07 = "要素の向きを合わせる線分を指定します";

            /// <summary>
            /// 図面マーカーのプロパティ名
            /// </summary>
            public const string MarkerProperty01 = "図面マーカー";

            /// <summary>
            /// 図面マーカーのプロパティ名
            /// </summary>
            public const string MarkerProperty02 = "分類";

            /// <summary>
            /// 図面マーカーのプロパティ名
            /// </summary>
            public const string MarkerProperty03 = "タブ名";

            /// <summary>
            /// 図面マーカーのプロパティ名
            /// </summary>
            public const string MarkerProperty04 = "タイトル";

            /// <summary>
            /// 図面マーカーのプロパティ名
            /// </summary>
            public const string MarkerProperty05 = "内容";

            /// <summary>
            /// Excelデータ連携エラー
            /// </summary>
            public const string DataLinkError01 = "繰り返し範囲が足りないため、下記の「盤の管理」の情報がすべて出力できませんでした。";

            /// <summary>
            /// Excelデータ連携エラー
            /// </summary>
            public const string DataLinkError02 = "Excelブックの作成に失敗しました({0})";

            /// <summary>
            /// Excelデータ連携エラー
            /// </summary>
            public const string DataLinkError03 = "同じキーの盤が複数あります。";

            /// <summary>
            /// Excelデータ連携エラー
            /// </summary>
            public const string DataLinkError04 = "記入する範囲が不足しているため、一部の項目が出力できませんでした。";

            /// <summary>
            /// DataLinkWarning01 wraps one argument in corner brackets, so "A" gives 「A」.
            /// DataLinkWarning02 and 03 each take one argument inside the sentence.
            /// DataLinkWarning04 is a single ideographic comma 、, suited to joining several names
            /// into one such argument: 「A」、「B」.
            /// </summary>
            public const string DataLinkError05 = "ワークシートでないシートが含まれているExcelファイルは指定できません。";

            /// <summary>
            /// Excelデータ連携警告
            /// </summary>
            public const string DataLinkWarning01 = "「{0}」";

            /// <summary>
            /// Excelデータ連携警告
            /// </summary>
            public const string DataLinkWarning02 = "レブロのプロパティが「値変換の設定」にない値のため、Excelファイルに出力できない項目がありました。「値変換の設定」のプロパティ項目{0}を見直してください。";

            /// <summary>
            /// Excelデータ連携警告
            /// </summary>
            public const string DataLinkWarning03 = "Excelのセル値が「値変換の設定」にないため、一部の要素のプロパティが更新されませんでした。「値変換の設定」のプロパティ項目{0}を見直してください。";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkWarning04 = "、";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText01 = "列幅";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText02 = "行高さ";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText03 = "列";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText04 = "幅";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText05 = "行";

            /// <summary>
            /// Excelデータ連携
            /// </summary>
            public const string DataLinkText06 = "高さ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName01 = "ステンレス管＋SUSメイト";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName02 = "フネンパイプ(VU)＋フネン管継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName03 = "フネンパイプ(VP)＋フネン管継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName04 = "塩ビ管(VP)＋透明DV継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName05 = "スパイラルダクト(低圧) 亜鉛鉄板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName06 = "スパイラルダクト(低圧) ステンレス鋼板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName07 = "スパイラルダクト(低圧) ガルバリウム鋼板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName08 = "スパイラルダクト(高圧) 亜鉛鉄板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName09 = "スパイラルダクト(高圧) ステンレス鋼板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName10 = "スパイラルダクト(高圧) ガルバリウム鋼板 - 栗本鐵工所";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName11 = "スパイラルダクト(低圧) 亜鉛鉄板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName12 = "スパイラルダクト(低圧) ステンレス鋼板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName13 = "スパイラルダクト(低圧) ガルバリウム鋼板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName14 = "スパイラルダクト(高圧) 亜鉛鉄板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName15 = "スパイラルダクト(高圧) ステンレス鋼板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName16 = "スパイラルダクト(高圧) ガルバリウム鋼板 - フカガワ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName17 = "ステンレス管＋コマ・サスフィット";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName18 = "耐火音ナイン(VP)+DV継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName19 = "塩ビ管(VP)＋DV継手/TS継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName20 = "スパイラルダクト(高圧) ガルバリウム鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName21 = "断熱ドレンパイプ＋断熱ドレン継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName22 = "ACドレンパイプ+ACドレン継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName23 = "耐熱性塩ビライニング鋼管(WHTLP)＋UXW継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName24 = "耐熱性塩ビライニング鋼管＋耐熱ねじ込み継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName25 = "バスダクト(シュナイダー)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName26 = "三相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName27 = "三相・４線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName28 = "単相・３線式-E-BD型絶縁バスダクト(屋内型・アルミ導体)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName30 = "ステンレス管＋BKジョイントⅡ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName31 = "ステンレス管＋ストロングジョイント";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName32 = "ステンレス管＋パワフルジョイント";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName33 = "水道配水用ポリエチレン管(EF受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName34 = "水道配水用ポリエチレン管(AW受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName35 = "三相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName36 = "単相・３線式-SS-T型シャフトスター(屋内型・アルミ導体)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName37 = "塗装仕上げ(ZM)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName38 = "溶融亜鉛メッキ(Z35)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName39 = "高耐食性メッキ鋼板(ZA)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName40 = "アルミニウム製(AL)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName41 = "ステンレス製(SUS)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName42 = "ステンレス管＋KKベスト";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName43 = "ガス用ポリエチレン管";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName44 = "消火用ポリエチレンパイプ+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName45 = "建築設備用ポリエチレンパイプ+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName46 = "建築設備用ポリエチレンパイプ(受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName47 = "フランジダクト(低圧) ガルバリウム鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName48 = "フランジダクト(低圧) 塩ビライニング鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName49 = "フランジダクト(高圧) ガルバリウム鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName50 = "フランジダクト(高圧) 塩ビライニング鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName51 = "共板ダクト(低圧) ガルバリウム鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName52 = "共板ダクト(低圧) 塩ビライニング鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName53 = "共板ダクト(高圧) ガルバリウム鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName54 = "共板ダクト(高圧) 塩ビライニング鋼板";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName55 = "エスロハイパーAW+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName56 = "エスロハイパーAW(EF受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName57 = "エスロハイパーAW(AW受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName58 = "エスロハイパーAWHP+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName59 = "エスロハイパーAWHP(受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName60 = "クウチョウハイパーCH+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName61 = "クウチョウハイパーCH(受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName62 = "エスロハイパーAW消火管+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName63 = "エスロハイパーAW消火管(受口付)+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName64 = "エスロハイパーAW高圧消火管+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName65 = "雨水ハイパーRD+EF継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName66 = "塩化ビニル管ダクト";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName67 = "塩ビ管(水道用VP)＋TS継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName68 = "耐衝撃塩ビ管(HIVP)＋HI-TS継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName69 = "ステンレス管＋SU継手";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName70 = "ステンレス管＋ナイスジョイント";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName71 = "ステンレス管＋モルコジョイント";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName72 = "ステンレス管＋BKジョイント";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName73 = "ステンレス管＋BKジョイントⅡ";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetName74 = "ステンレス管＋Zlok継手";

            /// <summary>
            /// Each LayerName is a verbatim @"" string, so the leading backslash is a literal
            /// character; LayerName01 has length 5, a backslash plus 機械基礎. Without the @, \機 would
            /// be an unrecognised escape sequence and compilation would stop.
            /// </summary>
            public const string LayerName01 = @"\機械基礎";

            public const string LayerName02 = @"\盤の管理範囲";

            public const string LayerName03 = @"\支持鋼材";

            public const string LayerName04 = @"\アンカーボルト";

            /// <summary>
            /// LayerName05 to 12 and LayerName14 equal FireCompartmentText07 to 14 and
            /// FireCompartmentText16 with a backslash in front; LayerName05 is a backslash followed
            /// by FireCompartmentText07. LayerName13 has no such partner: its bracket holds
            /// 31m超排煙免除, while FireCompartmentText15 holds その他.
            /// </summary>
            public const string LayerName05 = @"\防火区画（面積）";

            public const string LayerName06 = @"\防火区画（114条）";

            public const string LayerName07 = @"\防火区画（竪穴）";

            public const string LayerName08 = @"\防火区画（延焼エリア）";

            public const string LayerName09 = @"\防火区画（異種用途）";

            public const string LayerName10 = @"\防火区画（高層）";

            public const string LayerName11 = @"\防火区画（防火上主要な間仕切壁）";

            /// <summary>
            /// LayerName12 is a leading part of LayerName13, so a StartsWith test on LayerName12
            /// also matches LayerName13.
            /// </summary>
            public const string LayerName12 = @"\防煙区画";

            public const string LayerName13 = @"\防煙区画（31m超排煙免除）";

            public const string LayerName14 = @"\防火区画（その他）";

            /// <summary>
            /// LayerName15 shares the \防火区画 start with LayerName05 to 11 and 14 but has no bracket,
            /// so a prefix match on \防火区画 picks up this layer as well.
            /// </summary>
            public const string LayerName15 = @"\防火区画貫通";

            public const string LayerName16 = @"\干渉位置";

            /// <summary>
            /// LayerName17 extends LayerName16 with (離隔距離) in ASCII brackets, so a StartsWith test
            /// on LayerName16 accepts both.
            /// </summary>
            public const string LayerName17 = @"\干渉位置(離隔距離)";

            /// <summary>
            /// LayerName18 to 21 all begin with \図面マーカー( and differ only in the ASCII-bracketed
            /// kind. Without the backslash and bracket, the stem equals MarkerProperty01.
            /// </summary>
            public const string LayerName18 = @"\図面マーカー(ピン)";

            public const string LayerName19 = @"\図面マーカー(雲)";

            public const string LayerName20 = @"\図面マーカー(文字)";

            public const string LayerName21 = @"\図面マーカー(矢印)";

            public const string LayerName22 = @"\メンテナンススペース";

            /// <summary>
            /// ConvertError01 and 02 each take two items inside 「」: first the layer name, then the
            /// purpose or the material subset. string.Format(ConvertError01, "L1", "P1") gives
            /// レイヤー「L1」に設定されている、用途「P1」がないため、このレイヤーは作成されません。
            /// </summary>
            public const string ConvertError01 = "レイヤー「{0}」に設定されている、用途「{1}」がないため、このレイヤーは作成されません。";

            public const string ConvertError02 = "レイヤー「{0}」に設定されている、材料サブセット「{1}」がないため、このレイヤーは作成されません。";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string DatabaseConvertText01 = "バイパス";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string DatabaseConvertLayerName01 = "幹線(ケーブル)";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string DatabaseConvertPurposeName01 = "バスダクト";

            /// <summary>
            /// 部材サブセットライブラリデータベース更新
            /// </summary>
            public const string PartsSubSetPipeJoiningMethodName01 = "差込み(ゴム輪)接合";

            #region 防火区画

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText01 = "面積区画";

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText02 = "114条区画";

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText03 = "延焼エリア";

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText04 = "竪穴区画";

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText05 = "異種用途区画";

            /// <summary>
            /// 建築基は国交省の共通
            /// </summary>
            public const string FireCompartmentText06 = "その他区画";

            /// <summary>
            /// FireCompartmentText07 onward use full-width （ ）. The short labels
            /// FireCompartmentText01 to 06 carry no 防火区画 prefix, so 面積区画 and 防火区画（面積） are distinct
            /// strings and neither can be found from the other by equality.
            /// </summary>
            public const string FireCompartmentText07 = "防火区画（面積）";

            public const string FireCompartmentText08 = "防火区画（114条）";

            public const string FireCompartmentText09 = "防火区画（竪穴）";

            public const string FireCompartmentText10 = "防火区画（延焼エリア）";

            public const string FireCompartmentText11 = "防火区画（異種用途）";

            public const string FireCompartmentText12 = "防火区画（高層）";

            public const string FireCompartmentText13 = "防火区画（防火上主要な間仕切壁）";

            /// <summary>
            /// FireCompartmentText14 is a leading part of FireCompartmentText15.
            /// FireCompartmentText15 and 16 differ in one character (煙 against 火), so the smoke and
            /// fire compartments labelled その他 are told apart only by that character.
            /// </summary>
            public const string FireCompartmentText14 = "防煙区画";

            public const string FireCompartmentText15 = "防煙区画（その他）";

            public const string FireCompartmentText16 = "防火区画（その他）";

            #endregion 防火区画
        }

        /// <summary>
        /// Holds captions, a count message and errors for part editing. Error02 narrows Error01 by
        /// putting the reason 形状が異なるため in front of the same clause.
        /// </summary>
        public class SpotPartsEdit
        {
            public const string Text01 = "部材配置";

            public const string Text02 = "部材の編集";

            /// <summary>
            /// string.Format(Text03, 3) gives 3点の部材を編集しました。, with the count placed directly before
            /// 点 and no space.
            /// </summary>
            public const string Text03 = "{0}点の部材を編集しました。";

            public const string Error01 = "部材を変更できませんでした。";

            public const string Error02 = "形状が異なるため、部材を変更できませんでした。";

            public const string Error03 = "コマンドの起動に失敗しました。";

            /// <summary>
            /// The single placeholder sits inside ASCII square brackets, so string.Format(Error04,
            /// "X") shows [X]. The brackets come from this text, not from the argument.
            /// </summary>
            public const string Error04 = "設計ルートが繋がっている桝は、「設計(機械)モード」でのみ[{0}]が可能です。";
        }

        public class LoadFrameTextReplace
        {
            /// <summary>
            /// 置き換える文字を入力して下さい。
            /// </summary>
            public const string Text01 = "置き換える文字を入力して下さい。";
        }

        /// <summary>
        /// Message01 and Message02 differ only in the subject (レイヤー against 用途). ImportError01 and
        /// 02 differ only in the material kind (配管 against ダクト).
        /// </summary>
        public class PartsSubSet
        {
            public const string Error01 = "材料が見つかりません。";

            /// <summary>
            /// サブセットの複写
            /// </summary>
            public const string Text01 = "サブセットの複写";

            /// <summary>
            /// 部材サブセットで使用されているメッセージ
            /// </summary>
            public const string Message01 = "次のレイヤーに設定されている材料がないため、先頭の材料を設定しました。材料を再設定してください。";

            /// <summary>
            /// 部材サブセットで使用されているメッセージ
            /// </summary>
            public const string Message02 = "次の用途に設定されている材料がないため、先頭の材料を設定しました。材料を再設定してください。";

            /// <summary>
            /// 部材サブセットで使用されているメッセージ
            /// </summary>
            public const string Message03 = "同じ材料が選択されました、接合方法をリセットしますか？";

            /// <summary>
            /// 部材サブセットで使用されているメッセージ
            /// </summary>
            public const string Message04 = "同じ継手・ダクト局部が選択されました、配置方法をリセットしますか？";

            /// <summary>
            /// 部材サブセットで使用されているメッセージ
            /// </summary>
            public const string Message05 = "複数のフランジを設定できません。";

            /// <summary>
            /// 部材サブセットの読み込みエラー
            /// </summary>
            public const string ImportError01 = "レイヤー、用途に設定する材料がなくなります。配管材料を１つ以上選択して下さい。";

            /// <summary>
            /// 部材サブセットの読み込みエラー
            /// </summary>
            public const string ImportError02 = "レイヤー、用途に設定する材料がなくなります。ダクト材料を１つ以上選択して下さい。";
        }

        /// <summary>
        /// Holds one constant, Error05.
        /// </summary>
        public class BIMXD
        {
            /// <summary>
            /// BIMXDの接続に失敗しました
            /// </summary>
            public const string Error05 = "BIMXDの接続に失敗しました。";
        }

        /// <summary>
        /// Besides captions, this group holds two markup templates, Format01 and Format02, each
        /// made of three {#Link#}…{#/Link#} segments. After {#Link#}, each segment has
        /// colon-separated fields: the {#EntityID/#} token, a property path such as Route.Height, a
        /// format field (empty for the name, d0 for the height) and a label. There is a \r\n only
        /// after the first segment, so the floor and height segments share the second line. The
        /// braces are not numbered placeholders, so passing either template to string.Format throws
        /// FormatException.
        /// </summary>
        public class PropertyCommand
        {
            /// <summary>
            /// ゾーンに依存
            /// </summary>
            public const string DependOnZoneText = "(ゾーンに依存)";

            /// <summary>
            /// 部屋に依存
            /// </summary>
            public const string DependOnRoomText = "(部屋に依存)";

            /// <summary>
            /// 対象室に依存
            /// </summary>
            public const string DependOnTargetRoomsText = "(対象室に依存)";

            /// <summary>
            /// 管理範囲に依存
            /// </summary>
            public const string DependOnBoardTerritoryText = "(管理範囲に依存)";

            /// <summary>
            /// レイアウト名と同じ
            /// </summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";

            #region ---- 表示変更コマンド ----

            /// <summary>
            /// CG画面でフィット
            /// </summary>
            public const string Text01 = "CG画面でフィット";

            /// <summary>
            /// アラウンドビュー
            /// </summary>
            public const string Text02 = "アラウンドビュー";

            /// <summary>
            /// 追加表示
            /// </summary>
            public const string Text03 = "追加表示";

            /// <summary>
            /// ＣＧウィンドウ(視点指定)
            /// </summary>
            public const string Text04 = "ＣＧウィンドウ(視点指定)";

            /// <summary>
            /// Text06 is Text05 with レイヤー in front, so an EndsWith test for 非表示 matches both.
            /// </summary>
            public const string Text05 = "非表示";

            public const string Text06 = "レイヤー非表示";

            #endregion

            /// <summary>
            /// 開くコマンド
            /// </summary>
            public const string Text07 = "プロパティ";

            public const string Text08 = "選択の解除";

            /// <summary>
            /// 最近使ったコマンド
            /// </summary>
            public const string Text09 = "最近使ったコマンド";

            #region ---- 共通コマンド ----

            /// <summary>
            /// ビュー共通
            /// </summary>
            public const string Text10 = "ビュー共通";

            /// <summary>
            /// 平面ビュー共通
            /// </summary>
            public const string Text11 = "平面ビュー共通";

            /// <summary>
            /// ビュー専用
            /// </summary>
            public const string Text12 = "ビュー専用";

            /// <summary>
            /// 要素の基準フロア
            /// </summary>
            public const string Text13 = "要素の基準フロア";

            /// <summary>
            /// サイズ未定
            /// </summary>
            public const string Text14 = "サイズ未定";

            /// <summary>
            /// ゾーンに依存
            /// </summary>
            public const string Text15 = "(ゾーンに依存)";

            /// <summary>
            /// なし
            /// </summary>
            public const string Text16 = "なし";

            /// <summary>
            /// 自動(盤名称と同じ)
            /// </summary>
            public const string Text17 = "自動(盤名称と同じ)";

            public const string Text18 = "ロックウール";

            /// <summary>
            /// Text19 equals DropDownFormPurpose.Text01 as a separate constant. Text15 likewise
            /// duplicates DependOnZoneText, and Text10 to 12 duplicate NarrowDownDialog.Text01 to
            /// 03.
            /// </summary>
            public const string Text19 = "未定";

            public const string Text20 = "フロア指定なし";

            #endregion ---- 共通コマンド ----

            #region ---- 個別コマンド ----

            /// <summary>
            /// Text21 and Text25 both hold 編集, so code that maps a displayed caption back to a
            /// member by its text cannot tell these two apart.
            /// </summary>
            public const string Text21 = "編集";

            public const string Text22 = "文字のサイズ変更";

            public const string Text23 = "削除";

            public const string Text24 = "アクションを実行";

            public const string Text25 = "編集";

            public const string Text26 = "直下のフロア";

            #endregion ---- 個別コマンド ----

            /// <summary>
            /// 未設定です。
            /// </summary>
            public const string TextNotSet = "未設定";

            /// <summary>
            /// Uses a full-width ＋ in Ctrl＋ and Shift＋, so a search for "Ctrl+" with ASCII + will
            /// not find it. The Error01 that follows ends with an open bracket after _LANGUAGE, so
            /// whatever is appended to it has to supply the closing one.
            /// </summary>
            public const string Operation01 = "Ctrl＋左クリックで要素を追加選択､Shift＋左クリックで選択要素の解除。(要素選択後のShiftキーでハンドルの表示切り替え)";

            /// <summary>
            /// プロパティのリソース
            /// </summary>
            public const string Error01 = "PropertyPartsOrder.xmlに設定がありません。 = _LANGUAGE( ";

            /// <summary>
            /// フォーマット
            /// </summary>
            public const string Format01 = "{#Link#}:{#EntityID/#}:Common.Appellation::名称{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";

            /// <summary>
            /// フォーマット
            /// </summary>
            public const string Format02 = "{#Link#}:{#EntityID/#}:ElWire.ArticleMarkTypeName::条数記号{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";
        }

        /// <summary>
        /// Name01 and Name02 are tab captions. DrawingProperty01 to 05 share the stem 図面のプロパティの and
        /// change only the final verb: 追加, 編集, 参照, 保存 or 読み込み.
        /// </summary>
        public class PropertyPanel
        {
            #region ---- タブの名前 ----

            public const string Name01 = "物件情報";

            public const string Name02 = "図面情報";

            #endregion ---- タブの名前 ----

            #region ---- 図面のプロパティの追加と編集 ----

            public const string DrawingProperty01 = "図面のプロパティの追加";

            public const string DrawingProperty02 = "図面のプロパティの編集";

            public const string DrawingProperty03 = "図面のプロパティの参照";

            public const string DrawingProperty04 = "図面のプロパティの保存";

            public const string DrawingProperty05 = "図面のプロパティの読み込み";

            #endregion ---- 図面のプロパティの追加と編集 ----
        }

        /// <summary>
        /// ErrorFormat01 places its single argument inside full-width brackets, so
        /// string.Format(ErrorFormat01, "a.txt") ends with （a.txt）. Error01 has no placeholder.
        /// </summary>
        public class LoadExternalDocumentProperty
        {
            public const string Error01 = "参照ファイルが見つかりません。";

            public const string ErrorFormat01 = "図面のプロパティの参照ファイルの読み込みに失敗しました。（{0}）";
        }

        public class TextMeasureStyleDialog
        {
            public const string TextMeasureText01 = "設定";

            public const string TextMeasureText02 = "サイズ";

            public const string TextMeasureText03 = "今から作図するビュー";

            /// <summary>
            /// TextMeasureText04 is complete in itself. string.Format(TextMeasureText04, 2.5) gives
            /// ( どの縮尺でも 2.5mmの大きさで表示 ) under a culture that uses a period as its decimal point.
            /// TextMeasureText05 starts with で and has no opening bracket, so it reads correctly
            /// only after text that opens the bracket and names a scale.
            /// </summary>
            public const string TextMeasureText04 = "( どの縮尺でも {0}mmの大きさで表示 )";

            public const string TextMeasureText05 = "で {0}mmの大きさで表示 )";
        }

        public class SpotPartsCreatePanel
        {
            public const string Text01 = "部材の変更";
        }

        /// <summary>
        /// Many labels come in a plain form and a decorated form, such as Text17 レイヤー and Text05
        /// 【レイヤー】, or Text33 盤名称 and Text10 【盤名称】. The 【】 brackets are part of the value, so the
        /// two forms never compare equal.
        /// </summary>
        public class PartsSearch
        {
            public const string Text01 = "部材検索";

            /// <summary>
            /// Text03 joins 機器番号 and 枝番号 with a full-width hyphen －, as Text11 does for 盤名称 and
            /// 回路番号. A label typed with an ASCII hyphen would match neither.
            /// </summary>
            public const string Text02 = "【機器番号】";

            public const string Text03 = "【機器番号－枝番号】";

            public const string Text04 = "【メーカー名】";

            public const string Text05 = "【レイヤー】";

            /// <summary>
            /// Text06 and Text14 start with a full-width space, Text07 to 09 with an ASCII space,
            /// and Text02 to 05 with none. string.Trim removes both kinds of space, so trimmed and
            /// untrimmed values compare differently.
            /// </summary>
            public const string Text06 = "　【用途】";

            public const string Text07 = " 【削除】";

            public const string Text08 = " 【追加】";

            public const string Text09 = " 【変更】";

            public const string Text10 = "【盤名称】";

            public const string Text11 = "【盤名称－回路番号】";

            public const string Text12 = "【フォント】";

            public const string Text13 = "【文字サイズ】";

            public const string Text14 = "　【敷設方法】";

            public const string Text15 = "共通";

            public const string Text16 = "名称";

            public const string Text17 = "レイヤー";

            public const string Text18 = "用途";

            public const string Text19 = "材料";

            public const string Text20 = "材料サブセット";

            public const string Text21 = "部材情報";

            public const string Text22 = "機器番号";

            /// <summary>
            /// Text23 and Text35 start with a full-width space, so Text23 does not equal
            /// DataLinkDefineExcelDialog.Text06, although both read 枝番号.
            /// </summary>
            public const string Text23 = "　枝番号";

            public const string Text24 = "略号";

            public const string Text25 = "型式名称";

            public const string Text26 = "型番";

            public const string Text27 = "メーカー型番";

            public const string Text28 = "サイズとルート";

            public const string Text29 = "基準フロア";

            public const string Text30 = "配線";

            public const string Text31 = "条数記号";

            public const string Text32 = "敷設方法";

            public const string Text33 = "盤名称";

            public const string Text34 = "回路番号";

            public const string Text35 = "　添字";

            public const string Text36 = "テキスト";

            /// <summary>
            /// Text37 and Text42 both hold 寸法値, and Text72 and Text67 both hold 記号, so lookups by
            /// text cannot tell these pairs apart. Text67 being declared after Text73 has no effect
            /// on access by name.
            /// </summary>
            public const string Text37 = "寸法値";

            public const string Text38 = "文字列";

            public const string Text39 = "フォント";

            public const string Text40 = "サイズ";

            public const string Text41 = "基本";

            public const string Text42 = "寸法値";

            public const string Text43 = "識別情報";

            public const string Text44 = "GUID";

            public const string Text45 = "要素ID";

            public const string Text46 = "外部参照ID";

            public const string Text47 = "部材ID";

            public const string Text48 = "単線記号ID";

            public const string Text49 = "キーワード";

            public const string Text50 = "ユーザー接続口";

            public const string Text51 = "ユーザー有意点";

            public const string Text52 = "単線記号用接続口";

            public const string Text53 = "単線記号用有意点";

            public const string Text54 = "IFC情報";

            public const string Text55 = "要素名";

            /// <summary>
            /// Text56 to 58 hold the same words as DropDownFormPurpose.Text02 to 04. For 配管 and ダクト
            /// they also match RouteInfomationFormatEditDialog.TypeName01 and 02. All of these are
            /// separate constants.
            /// </summary>
            public const string Text56 = "配管";

            public const string Text57 = "ダクト";

            public const string Text58 = "電気";

            public const string Text59 = "機器・器具";

            public const string Text60 = "文字";

            public const string Text61 = "寸法線";

            public const string Text62 = "３Ｄ図形";

            public const string Text63 = "鋼材";

            public const string Text64 = "スリーブ・インサート";

            public const string Text65 = "建築";

            public const string Text66 = "スペース";

            public const string Text69 = "点滅区分";

            public const string Text70 = "電気属性";

            public const string Text71 = "梁番号";

            public const string Text72 = "記号";

            public const string Text73 = "枝番";

            public const string Text67 = "記号";

            public const string Text74 = "【梁番号】";

            public const string Text75 = "接続先";

            public const string Text76 = "【体積】";

            public const string Text77 = "【表面積】";

            public const string Text78 = "フロアと高さ";

            public const string Text79 = "【種別】";

            public const string Text80 = "モジュール";

            public const string Text81 = "接頭語";

            public const string Text82 = "接尾語";

            /// <summary>
            /// Text83 and 84 extend Text35 with (2) and (3) in ASCII brackets and keep its leading
            /// full-width space. The labels in SpotPartsAlignmentSubscriptSettingDialog use circled
            /// digits instead, so the two sets do not match.
            /// </summary>
            public const string Text83 = "　添字(2)";

            public const string Text84 = "　添字(3)";

            public const string Error01 = "部材の検索に失敗しました。";
        }

        /// <summary>
        /// TypeName03 and 08 mark 3D and 2D in ASCII brackets. Format02 and Error01 and 02 need no
        /// arguments, while Format01 and Format03 each need one.
        /// </summary>
        public class RouteInfomationFormatEditDialog
        {
            public const string Text01 = "長さ記入の設定";

            public const string Text02 = "設定を追加";

            public const string Text03 = "設定を上書き";

            public const string Text04 = "設定を複写";

            public const string TypeName01 = "配管";

            public const string TypeName02 = "ダクト";

            public const string TypeName03 = "電気(3D)";

            public const string TypeName04 = "機器器具";

            public const string TypeName05 = "スリーブ";

            public const string TypeName06 = "建築";

            public const string TypeName07 = "スペース";

            public const string TypeName08 = "電気配線(2D)";

            public const string TypeName09 = "配管加工";

            public const string TypeName10 = "角ダクト加工";

            public const string TypeName11 = "丸ダクト加工";

            /// <summary>
            /// The placeholder sits inside the last bracketed step of a menu path.
            /// string.Format(Format01, "配管") gives …-[記入内容]-[配管]に追加しますがよろしいですか？
            /// </summary>
            public const string Format01 = "現在の内容を設定の[サイズ・名称記入]-[記入内容]-[{0}]に追加しますがよろしいですか？";

            public const string Format02 = "現在の内容で設定を上書きしますがよろしいですか？";

            /// <summary>
            /// string.Format(Format03, "X") gives Xを含む内容は追加できません。, with no space between the value
            /// and を.
            /// </summary>
            public const string Format03 = "{0}を含む内容は追加できません。";

            public const string Error01 = "内容が入力されていません。";

            public const string Error02 = "既に同じ内容が登録されています。";
        }

        /// <summary>
        /// Format02 and Format03 differ only in 上 against 下 and take one count each.
        /// string.Format(Format02, 2) gives 基準フロアの 2 つ上のフロア, and the spaces around the number are
        /// part of the text. Format01 appends its value straight after ケーブル, so 3 gives ケーブル3.
        /// </summary>
        public class RouteInfomationSelectLinkDialog
        {
            public const string Text01 = "プロパティ項目";

            public const string Text02 = "桁数";

            public const string Text03 = "全てのケーブル";

            public const string Text04 = "プロパティの参照で追加した値が入ります。";

            public const string Text05 = "基準フロアと同じ";

            public const string Format01 = "ケーブル{0}";

            public const string Format02 = "基準フロアの {0} つ上のフロア";

            public const string Format03 = "基準フロアの {0} つ下のフロア";

            public const string Error01 = "プロパティ項目が入力されていません。";
        }

        /// <summary>
        /// 設備数量算出
        /// </summary>
        public class PropertyExport
        {
            /// <summary>
            /// 合計値
            /// </summary>
            public const string Text06 = "合計値";

            /// <summary>
            /// 属性値
            /// </summary>
            public const string Text07 = "属性値";

            /// <summary>
            /// プロパティ以外の項目
            /// </summary>
            public const string Text13 = "プロパティ以外の項目";

            /// <summary>
            /// 個数
            /// </summary>
            public const string Text14 = "個数";

            /// <summary>
            /// カスタム
            /// </summary>
            public const string Text19 = "カスタム";

            /// <summary>
            /// スペース
            /// </summary>
            public const string Text20 = "スペース";
        }

        /// <summary>
        /// Type01 to 05 name five cell-assignment modes. Operation03 to 07 mention the [セル枠の確定]
        /// button and follow the same order: values, converted values, fixed text, fixture count,
        /// then board items. Operation08 to 11 are shorter variants without the button.
        /// </summary>
        public class DataLinkDefineExcelDialog
        {
            /// <summary>
            /// Type02 is Type01 with (値変換) appended in ASCII brackets, so a StartsWith test on
            /// Type01 accepts both.
            /// </summary>
            public const string Type01 = "値のセルを指定";

            public const string Type02 = "値のセルを指定(値変換)";

            public const string Type03 = "固定文字のセルを指定";

            public const string Type04 = "器具数のセルを指定";

            public const string Type05 = "盤の項目を指定";

            public const string Text01 = "部屋";

            public const string Text02 = "フロア";

            public const string Text03 = "上";

            public const string Text04 = "左";

            public const string Text05 = "機器番号";

            public const string Text06 = "枝番号";

            public const string Text07 = "盤の項目の設定";

            public const string Text08 = "盤の管理";

            public const string Text09 = "キャンセル";

            public const string Text10 = "コメントの設定";

            public const string Text11 = "対象要素";

            public const string Text12 = "状態";

            public const string Text13 = "画像の設定";

            public const string Text14 = "プロパティ値";

            /// <summary>
            /// Spans two lines through \n, and the second line starts with the reference mark ※.
            /// </summary>
            public const string Info01 = "設定を反映するシートが見つかりません。仮のシートを追加し、設定を退避しました。\n※Excelファイルにシートは追加されません。";

            public const string Warning01 = "基準範囲が定義されています。すべて削除して再定義しますか？";

            public const string Warning02 = "基準範囲、セルの指定をすべて削除しますか？";

            public const string Warning03 = "手動で入力した固定文字のセルがロックされているため、手動で入力した固定文字が表現できません。緑枠のみ表示します。";

            /// <summary>
            /// Warning04 takes one argument and Warning05 takes two. string.Format(Warning05, "A",
            /// "右") gives Aの項目を設定するための領域がありません。, then a line break, then 器具数を設定する場合は、基準枠の右に領域が必要です。
            /// </summary>
            public const string Warning04 = "{0}の項目が基準範囲外になるため、項目がリセットされます。\nリセットしてよろしいですか？";

            public const string Warning05 = "{0}の項目を設定するための領域がありません。\n器具数を設定する場合は、基準枠の{1}に領域が必要です。";

            public const string Warning06 = "指定したセル枠が収まらないため、範囲を変更しました。";

            public const string Error01 = "プロパティ項目がすべて設定されていません。";

            public const string Error02 = "キーが設定されていません。";

            public const string Error04 = "キー列が属性項目に指定されていません。";

            public const string Error05 = "枠に重ねることは出来ません。";

            public const string Error06 = "セル枠が定義されています。";

            public const string Error07 = "指定した項目は対象の要素に無い項目です。";

            public const string Error08 = "固定文字を設定しようとしているセルはロックされています。設定するには、Excelファイルのロックを解除して下さい。";

            public const string Error09 = "台数と部屋のセルが一致しません。セルの結合の状態を確認してください。";

            public const string Error10 = "フロアの値が正しく取得できません。フロアの設定を確認してください。";

            public const string Error11 = "セル枠に重ねることは出来ません。";

            public const string Error12 = "Excelの範囲外にセル枠を作成することはできません。";

            public const string Operation01 = "１つ目のデータ範囲を選択し、[基準範囲の確定]ボタンを押します。";

            public const string Operation02 = "データを入出力する範囲のピンク枠のハンドルをドラッグ&ドロップで拡げてください。";

            public const string Operation03 = "プロパティとリンクするセルを指定し、[セル枠の確定]ボタンを押します。";

            public const string Operation04 = "プロパティとリンクするセルを指定し、[セル枠の確定]ボタンを押します。値を入出力する時、値を変換します。";

            public const string Operation05 = "プロパティと関連付けない固定文字(項目や単位など)のセルを指定し、[セル枠の確定]ボタンを押します。";

            public const string Operation06 = "器具数のセルを指定し、[セル枠の確定]ボタンを押します。";

            public const string Operation07 = "盤の管理とリンクするセルを指定し、[セル枠の確定]ボタンを押します。";

            public const string Operation08 = "プロパティとリンクするセルを指定します。";

            public const string Operation09 = "セルにリンクする項目のスポイトを選択します。";

            public const string Operation10 = "プロパティとリンクするセルを指定します。値を入出力する時、値を変換します。";

            public const string Operation11 = "セルにリンクする項目のスポイトを選択します。値を入出力する時、値を変換します。";

            /// <summary>
            /// string.Format(Format01, 12) gives 12 件, with a space before 件.
            /// </summary>
            public const string Format01 = "{0} 件";

            /// <summary>
            /// PropertyCountName equals DataLinkDefineExcelPropertySelectDialog.Text07, and its
            /// first bracketed part equals PropertyExport.Text13. The three are independent
            /// constants.
            /// </summary>
            public const string PropertyCountName = "[プロパティ以外の項目]-[台数]";
        }

        /// <summary>
        /// Error01 equals DataLinkDefineExcelPropertySettingDialog.Error02, and Category01 and 02
        /// equal DataLinkSpreadsheetGearView.Category01 and 02. These are separate copies that must
        /// be kept in step by hand.
        /// </summary>
        public class DataLinkDefineExcelPropertyDialog
        {
            public const string Error01 = "すでに存在するプロパティ項目です。";

            public const string Category01 = "カスタム";

            public const string Category02 = "部材情報";

            public const string TitleAdd = "項目の追加";

            public const string TitleEdit = "項目の編集";
        }

        /// <summary>
        /// AddArea and DelArea are single full-width characters, ＋ and －, so comparing them against
        /// ASCII + or - fails.
        /// </summary>
        public class DataLinkCellRangeFrame
        {
            public const string AddArea = "＋";

            public const string DelArea = "－";
        }

        public class DataLinkSpreadsheetGearView
        {
            public const string ToolTip01 = "基準範囲";

            /// <summary>
            /// ToolTip02 places its one argument in full-width brackets, so 2 gives データ範囲（2）.
            /// </summary>
            public const string ToolTip02 = "データ範囲（{0}）";

            /// <summary>
            /// Category01 to 05 equal DataLinkDefineExcelPropertySelectDialog Text03, 06, 05, 08
            /// and 09 respectively. Category05 begins with Category02, so a StartsWith test on
            /// Category02 also accepts Category05.
            /// </summary>
            public const string Category01 = "カスタム";

            public const string Category02 = "部材情報";

            public const string Category03 = "ハイパーリンク";

            public const string Category04 = "イメージ";

            public const string Category05 = "部材情報(BLCJ標準 仕様属性項目)";
        }

        public class DataLinkDefineExcelMappingDialog
        {
            /// <summary>
            /// This is a visible label, not an empty string. Comparing a cell value with it matches
            /// only the literal text (空白).
            /// </summary>
            public const string EmptyString = "(空白)";

            /// <summary>
            /// Error01 and Error02 differ only in which side of the mapping they name, right or
            /// left.
            /// </summary>
            public const string Error01 = "右側(レブロ列)に、同じ値が入力されています。";

            public const string Error02 = "左側(Excel列)に、同じ値が入力されています。";
        }

        public class DataLinkDefineExcelMappingChangeDialog
        {
            public const string CaptionAdd = "追加";

            public const string CaptionEdit = "編集";
        }

        /// <summary>
        /// Text02 なし equals PropertyCommand.Text16 and DataLinkDefineExcelSettingCopyDialog.Text03.
        /// Warning02 says unmatched items are shown as 「なし」, the same word as Text02.
        /// </summary>
        public class DataLinkElBoardLinkDialog
        {
            public const string Text01 = "項目";

            public const string Text02 = "なし";

            /// <summary>
            /// BOXの親
            /// </summary>
            public const string Text03 = "親の幹線番号";

            /// <summary>
            /// BOXの合計
            /// </summary>
            public const string Text04 = "合計";

            /// <summary>
            /// 負荷名称
            /// </summary>
            public const string Text05 = "回路番号(記号付き)";

            /// <summary>
            /// 盤情報(1次側)
            /// </summary>
            public const string Text06 = "1次側";

            /// <summary>
            /// 盤情報(2次側)
            /// </summary>
            public const string Text07 = "2次側";

            /// <summary>
            /// 盤情報(1次側)
            /// </summary>
            public const string Text08 = "盤情報(1次側)";

            /// <summary>
            /// 盤情報(2次側)
            /// </summary>
            public const string Text09 = "盤情報(2次側)";

            /// <summary>
            /// ErrorMsg01 to 04 name a column or setting that is duplicated or not set. ErrorMsg05
            /// and 06 share one sentence and differ only in the total they mention: 負荷容量 against
            /// 定格/最大電流.
            /// </summary>
            public const string ErrorMsg01 = "[盤の項目]列に重複している項目があります。";

            public const string ErrorMsg02 = "[幹線番号]列が指定されていません。";

            public const string ErrorMsg03 = "[負荷名称]列が指定されていません。";

            public const string ErrorMsg04 = "盤のタイプが指定されていません。";

            public const string ErrorMsg05 = "「表題の列」に、負荷容量(合計)を出力する列が指定されています。";

            public const string ErrorMsg06 = "「表題の列」に、定格/最大電流(合計)を出力する列が指定されています。";

            public const string Warning01 = "設定されていた盤のタイプが図面にありません。";

            public const string Warning02 = "図面にない盤の項目が設定されています。「なし」で表示します。";
        }

        /// <summary>
        /// Text02 is Text01 plus (基準範囲) in ASCII brackets, so a StartsWith test on Text01 accepts
        /// both.
        /// </summary>
        public class DataLinkDefineExcelSettingCopyDialog
        {
            public const string Text01 = "あり";

            public const string Text02 = "あり(基準範囲)";

            public const string Text03 = "なし";

            public const string Warning01 = "すでに設定のあるシートが選択されています。上書きしますか？";
        }

        /// <summary>
        /// Text07 duplicates DataLinkDefineExcelDialog.PropertyCountName. Text09 begins with
        /// Text06, so a StartsWith test on Text06 also accepts Text09.
        /// </summary>
        public class DataLinkDefineExcelPropertySelectDialog
        {
            public const string Text01 = "追加するプロパティ項目";

            public const string Text02 = "編集するプロパティ項目";

            public const string Text03 = "カスタム";

            public const string Text04 = "スペース";

            public const string Text05 = "ハイパーリンク";

            public const string Text06 = "部材情報";

            public const string Text07 = "[プロパティ以外の項目]-[台数]";

            public const string Text08 = "イメージ";

            public const string Text09 = "部材情報(BLCJ標準 仕様属性項目)";
        }

        public class DataLinkDefineExcelPropertySettingDialog
        {
            public const string Text01 = "項目の設定";

            public const string Error01 = "設定したプロパティ項目は正しくありません。";

            public const string Error02 = "すでに存在するプロパティ項目です。";
        }

        /// <summary>
        /// Text01 and 02 equal DataLinkText05 and 03 of the Command group. Error01 states a lower
        /// bound of 1, but nothing in this class checks it.
        /// </summary>
        public class DataLinkDefineMarkerCommentDialog
        {
            public const string Text01 = "行";

            public const string Text02 = "列";

            public const string Text03 = "なし(空)";

            public const string Error01 = "1以上の数を指定してください。";

            public const string Error02 = "行を指定してください。";

            public const string Error03 = "列を指定してください。";
        }

        public class DataLinkDefineMarkerCommentMappingDialog
        {
            public const string Error01 = "同じ値が入力されています。";
        }

        /// <summary>
        /// 出力ファイル名ダイアログ
        /// </summary>
        public class FilenameSettingDialog
        {
            /// <summary>
            /// 印刷ビューに保存ピンがないときに使われる。
            /// </summary>
            public const string Text01 = "単一保存";

            /// <summary>
            /// 印刷ビュー内にあるレイアウトの数の同じ数の名前を表すテキスト。印刷ビューに複数の保存ピンがあるときに
            /// </summary>
            public const string Text02 = "レイアウト別ファイル保存";

            /// <summary>
            /// 図面クラスビュークラスなどから呼び出された時に使われる単一保存を表すテキスト。
            /// </summary>
            public const string Text03 = "単一保存";

            /// <summary>
            /// 図面クラスビュークラスなどから呼び出された時に使われる図面ごとに保存を表すテキスト。
            /// </summary>
            public const string Text04 = "レイアウト別保存";

            /// <summary>
            /// Message01 and 02 differ only in 追加 against 上書き, and both break before よろしいですか with
            /// \n. Question01 differs from Question02 by adding that the text is registered after
            /// the line breaks are removed.
            /// </summary>
            public const string Message01 = "現在の内容を設定に追加します。\nよろしいですか？";

            public const string Message02 = "現在の内容を設定に上書きします。\nよろしいですか？";

            public const string Question01 = "改行を削除して登録しますがよろしいですか？";

            public const string Question02 = "改行を削除しますがよろしいですか？";
        }

        /// <summary>
        /// 出力ファイル名ダイアログで使用する
        /// </summary>
        public class FilenameSettingAddDialog
        {
            public const string Error01 = "名前が重複しています。";

            public const string Error02 = "名前が指定されていません。";
        }

        /// <summary>
        /// Each label carries a circled digit, ① to ⑥, rather than an ASCII number, so the six
        /// labels cannot be produced by formatting an integer into one pattern with the standard
        /// numeric formats.
        /// </summary>
        public class SpotPartsAlignmentSubscriptSettingDialog
        {
            public const string Text01 = "添字①";

            public const string Text02 = "添字②";

            public const string Text03 = "添字③";

            public const string Text04 = "添字④";

            public const string Text05 = "添字⑤";

            public const string Text06 = "添字⑥";
        }

        /// <summary>
        /// Text02 and 03 equal NarrowDown.Text01 and 02, and Text10 equals
        /// PropertyCommand.TextNotSet. Text01 and ToolTipText05 both hold すべて, which
        /// SameViewportListDialog.Text01 also holds.
        /// </summary>
        public class SelectEntity
        {
        #region SelectTabWindowの２つ目のタブ
            /// <summary>
            /// 要素タイプ名称登録済みリスト
            /// </summary>
            public const string Text01 = "すべて";
        #endregion
        #region SelectTabWindoの上部に配置する絞り込みラジオボタン
            /// <summary>
            /// ラジオボタンのテキスト
            /// </summary>
            public const string Text02 = "現在の図面";
            public const string Text03 = "外部参照図面";
            /// <summary>
            /// Starts with \n and carries no count. Format01 below puts {0}/{1} and a space in
            /// front of the same bracketed hint, and SelectSpace.Format01 repeats that hint again,
            /// so a change to the key hint must be made in all three.
            /// </summary>
            public const string Text04 = "\n(Space=次候補, Ctrl+Space=前候補)";
        #endregion
        #region SelectTabWindowの４つ目のタブ
            /// <summary>
            /// 要素選択Tabページのカスタム属性項目を持っていない要素名のリストのフォーマット
            /// </summary>
            public const string Text05 = "カスタムプロパティの項目が未登録の要素";
            /// <summary>
            /// 要素選択Tabページのフロアに未対応の要素名のリストのフォーマット
            /// </summary>
            public const string Text06 = "フロアに未対応の要素";
            /// <summary>
            /// 要素選択Tabページの部屋に未対応の要素名のリストのフォーマット
            /// </summary>
            public const string Text07 = "部屋に未対応の要素";
            /// <summary>
            /// 要素選択Tabページのゾーンに未対応の要素名のリストのフォーマット
            /// </summary>
            public const string Text08 = "ゾーンに未対応の要素";
            /// <summary>
            /// Ends in に未対応の要素, as Text06 to 08 and Text14 do; only the subject before it differs.
            /// </summary>
            public const string Text09 = "系統管理に未対応の要素";
        #endregion
        #region 要素選択Tabページの属性値リストの"未設定"属性値変換表のDisplayMemberテキスト
            /// <summary>
            /// DisplayMemberとして使用されるCSV文字列
            /// </summary>
            public const string Text10 = "未設定";
            /// <summary>
            /// DisplayMemberとして使用されるCSV文字列
            /// </summary>
            public const string Text11 = "未登録";
            /// <summary>
            /// DisplayMemberとして使用されるCSV文字列
            /// </summary>
            public const string Text12 = "未対応";
        #endregion
        #region 要素選択Tabページのカスタム属性項目を持っていない要素名のリストのフォーマット
            /// <summary>
            /// 要素選択Tabページのカスタム属性項目を持っていない要素名のリストのフォーマット
            /// </summary>
            public const string Text13 = "カスタムプロパティ(参照)の項目がない要素";
        #endregion
            /// <summary>
            /// 要素選択Tabページの共有ビューに未対応の要素名のリストのフォーマット
            /// </summary>
            public const string Text14 = "共有ビューに未対応の要素";

            /// <summary>
            /// 矢印
            /// </summary>
            public const string ToolTipText01 = "矢印方向";
            /// <summary>
            /// 両方
            /// </summary>
            public const string ToolTipText02 = "両方";
            /// <summary>
            /// 包含が選択されている時
            /// </summary>
            public const string ToolTipText03 = "範囲内/境界線上を含む\n(ドラッグ中のSpaceキー､または右クリックで切り替え)";

            /// <summary>
            /// 交差が選択されている時
            /// </summary>
            public const string ToolTipText04 = "範囲内/境界線上を含まない\n(ドラッグ中のSpaceキー､または右クリックで切り替え)";

            /// <summary>
            /// 全てが選択されている時
            /// </summary>
            public const string ToolTipText05 = "すべて";
            /// <summary>
            /// 全体、便と交差のいづれかが選択された時に、
            /// マウスカーソルが選択処理範囲上にある時に
            /// 出力される文字列フォーマット
            /// </summary>
            public const string Format01 = "\n{0}/{1} (Space=次候補, Ctrl+Space=前候補)";
        }
        /// <summary>
        /// Holds a copy of SelectEntity.Format01 with identical text, kept as a separate constant.
        /// </summary>
        public class SelectSpace
        {
            /// <summary>
            /// Two placeholders separated by a slash, after a leading \n. string.Format(Format01,
            /// 2, 5) gives a line break, then 2/5 (Space=次候補, Ctrl+Space=前候補).
            /// </summary>
            public const string Format01 = "\n{0}/{1} (Space=次候補, Ctrl+Space=前候補)";
        }

        public class Expand
        {
            /// <summary>
            /// Breaks after カレント with \n and indents the second line with a full-width space,
            /// giving a two-line caption.
            /// </summary>
            public const string Text01 = "カレント\n　レイアウト";

            public const string Text02 = "寸法線の選択";

            /// <summary>
            /// スペース・系統
            /// </summary>
            public const string Text03 = "スペース・系統";

            /// <summary>
            /// スペース
            /// </summary>
            public const string Text04 = "スペース";

            /// <summary>
            /// 系統
            /// </summary>
            public const string Text05 = "系統";

            /// <summary>
            /// Appends の選択 to its argument. string.Format(Format01, Text05) gives 系統の選択, and Text03
            /// gives スペース・系統の選択. Text02 reads the same as this pattern applied to 寸法線, but it is a
            /// separate constant.
            /// </summary>
            public const string Format01 = "{0}の選択";
        }

        /// <summary>
        /// 絞り込みダイアログのタブページ1
        /// </summary>
        public class NarrowDown
        {
            /// <summary>
            /// 絞り込みダイアログのラジオボタンの表示文字列
            /// </summary>
            public const string Text01 = "現在の図面";

            /// <summary>
            /// 絞り込みダイアログのラジオボタンの表示文字列
            /// </summary>
            public const string Text02 = "外部参照図面";
        }

        /// <summary>
        /// シートの絞り込みダイアログTab
        /// </summary>
        public class NarrowDownDialog
        {
            /// <summary>
            /// 素図のビュー名
            /// </summary>
            public const string Text01 = "ビュー共通";

            /// <summary>
            /// Text01 to 03 equal PropertyCommand.Text10 to 12, while Text04 ペーパー has no
            /// counterpart there.
            /// </summary>
            public const string Text02 = "平面ビュー共通";

            /// <summary>
            /// 素図のビュー名
            /// </summary>
            public const string Text03 = "ビュー専用";

            /// <summary>
            /// 素図のビュー名
            /// </summary>
            public const string Text04 = "ペーパー";
        }

        /// <summary>
        /// 新規の配線の開始終了時の、材料・材料サブセットを
        /// 前回設定時のものにするかのダイアログ
        /// </summary>
        public class WiringMaterialSelectingDialog
        {
            public const string DialogTitle01 = "配線材料の設定";
        }
        /// <summary>
        /// Format01 is Text03 with 「{0}」 inserted before ビュー専用. string.Format(Format01, "1F") gives
        /// これらの要素を「1F」ビュー専用に変更する.
        /// </summary>
        public class AdjustmentViewportNameDialog
        {
            public const string Text01 = "ビュー専用の要素が存在します。";

            /// <summary>
            /// Spans two lines through \n.
            /// </summary>
            public const string Text02 = "レイアウト名の変更にともないビュー名が変更されます。\n変更されるビューにビュー専用要素が存在します。";

            public const string Text03 = "これらの要素をビュー専用に変更する";

            public const string Format01 = "これらの要素を「{0}」ビュー専用に変更する";
        }
        public class SameViewportListDialog
        {
            public const string Text01 = "すべて";
        }
        /// <summary>
        /// Text02 建築 is also held by Command.Name01 as a separate constant.
        /// </summary>
        public class LayerPanel
        {
            /// <summary>
            /// 汎用レイヤータブの名称
            /// </summary>
            public const string Text01 = "汎用";

            /// <summary>
            /// 建築レイヤータブの名称
            /// </summary>
            public const string Text02 = "建築";
        }
        public class CalcTextCreate
        {
            public const string Text01 = "引出し線と装飾";
        }

        /// <summary>
        /// Text02 is Text01 without の読み込み. IfcImportSettingsFireProofStructureEditDialog.Text01
        /// uses the same stem with の設定.
        /// </summary>
        public class IfcImportSettingsFireProofStructureDialog
        {
            /// <summary>
            /// 防火・防煙区画の読み込みのタイトル名
            /// </summary>
            public const string Text01 = "防火・防煙区画の読み込み";
            /// <summary>
            /// 防火・防煙区画の集計表示の列表示名
            /// </summary>
            public const string Text02 = "防火・防煙区画";
        }

        /// <summary>
        /// Error01 to 03 share the ending が設定されていません。 and differ only in the subject: 分類, 項目 or 値.
        /// IfcImportSettingsInfoDialog Text07 to 09 hold those same three words.
        /// </summary>
        public class IfcImportSettingsFireProofStructureEditDialog
        {
            /// <summary>
            /// 防火・防煙区画の設定のタイトル名
            /// </summary>
            public const string Text01 = "防火・防煙区画の設定";

            /// <summary>
            /// 分類が設定されていない時エラーメッセージ名
            /// </summary>
            public const string Error01 = "分類が設定されていません。";

            /// <summary>
            /// 項目が設定されていない時エラーメッセージ名
            /// </summary>
            public const string Error02 = "項目が設定されていません。";

            /// <summary>
            /// 値が設定されていない時エラーメッセージ名
            /// </summary>
            public const string Error03 = "値が設定されていません。";
        }

        public class IfcImportSettingsInfoDialog
        {
            public const string Text01 = "CSV読み込み";

            /// <summary>
            /// Follows the FileDialog.Filter layout of description|pattern: the part before | is
            /// shown, and *.csv after it is the pattern. A filter string needs an even number of
            /// |-separated parts, here two; otherwise setting it raises ArgumentException.
            /// </summary>
            public const string Text02 = @"CSV（カンマ区切り）(*.csv)|*.csv";

            /// <summary>
            /// CSVの読込に失敗しました。
            /// </summary>
            public const string Text03 = "ＣＳＶファイルの読み込みに失敗しました。";

            /// <summary>
            /// 壁の材質の設定
            /// </summary>
            public const string Text04 = "壁の材質の設定";

            /// <summary>
            /// 床の材質の設定
            /// </summary>
            public const string Text05 = "床の材質の設定";

            /// <summary>
            /// CSV保存
            /// </summary>
            public const string Text06 = "CSV保存";

            /// <summary>
            /// Equals Command.MarkerProperty02 as a separate constant.
            /// </summary>
            public const string Text07 = "分類";

            /// <summary>
            /// 項目
            /// </summary>
            public const string Text08 = "項目";

            /// <summary>
            /// 値
            /// </summary>
            public const string Text09 = "値";

            /// <summary>
            /// 壁の材質
            /// </summary>
            public const string Text10 = "壁の材質";

            /// <summary>
            /// 床の材質
            /// </summary>
            public const string Text11 = "床の材質";

            /// <summary>
            /// In {0}件中{1}件, the first placeholder is the total and the second is the number read.
            /// string.Format(Message01, 10, 8) gives 10件中8件読み込みました。
            /// </summary>
            public const string Message01 = "{0}件中{1}件読み込みました。";
        }

        /// <summary>
        /// レブロ起動時の初期設定画面
        /// </summary>
        public class OptionLayersInitialSettingPanel
        {
            /// <summary>
            /// レイヤープルダウンの表示属性が「既存のレイヤー」または「用途とサブセットから固定的に作成」
            /// である階層の子供タブの名称
            /// </summary>
            public const string Text01 = "レイヤー";
        }

        /// <summary>
        /// レイヤー初期値
        /// </summary>
        public class OptionLayersInitialSettingForSpotPartsDialog
        {
            /// <summary>
            /// レイヤー初期値ダイアログのタイトル
            /// </summary>
            public const string Text01 = "レイヤー初期値";
        }

        /// <summary>
        /// 定尺長さ設定ダイアログ
        /// </summary>
        public class PartsSubsetThicknessDialog
        {
            /// <summary>
            /// DialogText01 to 03 belong to the standard-length setting and DialogText04 to 06 to
            /// the insulation outer-diameter setting. PartsSubsetDialog repeats DialogText06 and 03
            /// as its own DialogText01 and 02.
            /// </summary>
            public const string DialogText01 = "定尺長さの設定";

            public const string DialogText02 = "ダクト長辺寸法";

            public const string DialogText03 = "定尺長さ";

            public const string DialogText04 = "保温外径の設定";

            public const string DialogText05 = "管サイズ";

            public const string DialogText06 = "保温外径";

            /// <summary>
            /// A full-width wave dash ～, as used between two values in 100～200. The range warnings
            /// below use the same character.
            /// </summary>
            public const string Text02 = "～";

            /// <summary>
            /// string.Format(Format01, 1000) gives 1000mmを超えるサイズ, with the value placed directly
            /// before mm.
            /// </summary>
            public const string Format01 = "{0}mmを超えるサイズ";

            /// <summary>
            /// Warning01 states a range of 0.1 to 15.0 mm, and Warning02 asks for more than 0 mm.
            /// These are message texts only; this class checks neither limit.
            /// </summary>
            public const string Warning01 = "0.1mm～15.0mmの厚みで設定してください。";

            public const string Warning02 = "0mmより大きい値を設定してください。";
        }

        /// <summary>
        /// 定尺長さ設定ダイアログ
        /// </summary>
        public class PartsSubsetThicknessItemDialog
        {
            /// <summary>
            /// Warning02 and 03 repeat PartsSubsetThicknessDialog.Warning01 and 02 word for word,
            /// and Warning01 adds a size range of 1 to 3000 mm.
            /// </summary>
            public const string DialogText01 = "定尺長さの編集";

            public const string DialogText02 = "定尺長さ";

            /// <summary>
            /// string.Format(Format01, 500) gives 500mmのサイズはすでに設定されています。
            /// </summary>
            public const string Format01 = "{0}mmのサイズはすでに設定されています。";

            public const string Warning01 = "1mm～3000mmのサイズで設定してください。";

            public const string Warning02 = "0.1mm～15.0mmの厚みで設定してください。";

            public const string Warning03 = "0mmより大きい値を設定してください。";
        }

        /// <summary>
        /// Text01 未定 equals PropertyCommand.Text19 as a separate constant.
        /// </summary>
        public class DropDownFormPurpose
        {
            public const string Text01 = "未定";

            public const string Text02 = "配管";

            public const string Text03 = "ダクト";

            public const string Text04 = "電気";
        }

        public class PartsSubsetDialog
        {
            public const string DialogText01 = "保温外径";

            public const string DialogText02 = "定尺長さ";
        }

        /// <summary>
        /// 図枠読み込みダイアログ
        /// </summary>
        public class LoadFrameDialog
        {
            public const string Warning01 = "このURLには対応していません。";

            /// <summary>
            /// Filter01 and 02 below hold only a description, with no | and pattern part, unlike
            /// EditFramesDialog.EditFramesText02. Assigned alone to FileDialog.Filter they would
            /// raise ArgumentException, so a pattern part has to be joined to them. Filter01 lists
            /// two extensions, separated by ; inside one bracket.
            /// </summary>
            public const string Warning02 = "ファイルの情報を取得できませんでした。";

            /// <summary>
            /// ４０を超えるレイアウトのある図枠のフィルタメッセージ
            /// </summary>
            public const string Filter01 = "図面ファイル (*.areb;*.reb)";

            /// <summary>
            /// ４０を超えるレイアウトのない図枠のフィルタメッセージ
            /// </summary>
            public const string Filter02 = "図面ファイル (*.reb)";
        }

        /// <summary>
        /// 図枠管理ダイアログ
        /// </summary>
        public class EditFramesDialog
        {
            /// <summary>
            /// 削除タブのダイアログのタイトル
            /// Form.Text
            /// </summary>
            public const string EditFramesText01 = "登録図枠の削除";

            /// <summary>
            /// レブロ図枠保存フォームに設定するフィルター文字列
            /// saveFrameSetFileDialog
            /// </summary>
            public const string EditFramesText02 = "図枠ファイル (*.RebroFrame)|*.RebroFrame";

            /// <summary>
            /// EditFramesText03 and 05 share the stem 図枠の and differ in 読み込み against 保存.
            /// EditFramesMessage03 and 06 begin with these same two phrases.
            /// </summary>
            public const string EditFramesText03 = "図枠の読み込み";

            /// <summary>
            /// Equals Command.CommandText09 as a separate constant.
            /// </summary>
            public const string EditFramesText04 = "図枠";

            /// <summary>
            /// EditFramesMessage01 below opens a [ that no constant here closes.
            /// EditFramesMessage04 and 05 form a pair of full-width brackets.
            /// </summary>
            public const string EditFramesText05 = "図枠の保存";

            /// <summary>
            /// 読込タブの読込ステータスメッセージ部分文字列1
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage01 = "\n・図枠[";

            /// <summary>
            /// 読込タブの読込ステータスメッセージ部分文字列2
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage02 = "\n・並び順";

            /// <summary>
            /// 読込タブの読込ステータスメッセージ部分文字列3
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage03 = "図枠の読み込み中にエラーが発生しました。\n";

            /// <summary>
            /// 読込タブの読込ステータスメッセージ部分文字列4
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage04 = "（";

            /// <summary>
            /// 読込タブの読込ステータスメッセージ部分文字列5
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage05 = "）";

            /// <summary>
            /// 保存タブの保存ステータスメッセージ部分文字列
            /// Logger.Status.Message
            /// </summary>
            public const string EditFramesMessage06 = "図枠の保存中にエラーが発生しました。\n";

            /// <summary>
            /// delToolStripMenuItem_Clickフォームのメッセージ使用中によって図枠を削除できません。
            /// MessageBox.Show
            /// </summary>
            public const string EditFramesError01 = "設定の[新規図面]-[レイアウト]で使用されているため、削除できません。";

            /// <summary>
            /// delToolStripMenuItem_Clickフォームのエラーメッセージ図枠設定削除処理のカッコ内文字列
            /// MessageBox.Show
            /// </summary>
            public const string EditFramesError02 = "次の設定を保存中にエラーが発生しました。";

            /// <summary>
            /// Form_Loadフォームのエラーメッセージ指定されたファイルがシリアライズハッシュでないと判定された時のメッセージ
            /// MessageBox.Show
            /// </summary>
            public const string EditFramesError03 = "指定されたファイルはレブロの図枠ファイルではありません。";

            /// <summary>
            /// Form_Loadフォームのエラーメッセージ指定されたファイルがシリアライズハッシュオブジェクトなのにオブジェクトが図枠設定ファイルとして解釈できなかった時のメッセージ
            /// MessageBox.Show
            /// </summary>
            public const string EditFramesError04 = "上位のバージョンで保存された設定ファイルのため読み込めません。";
        }

        public class PartsConnectPanel
        {
            public const string Text01 = "接続方法";
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public class NotifyUsedShardViewportName
        {
            /// <summary>
            /// メッセージ
            /// </summary>
            public const string infomationDialogMessage = "これらの要素は共有ビューで表示されています。名前を変更すると表示されなくなります。";
        }
    }
}
