/*
 * Holds the command layer's fixed Japanese user-interface text as compile-time constants, grouped
 * into nested public classes named after the commands, panels and dialogs they serve, so a caller
 * writes LanguageText.ClassName.Member. Nothing executes and nothing is shared at run time: every
 * member is a public const string, so its literal is copied into the referencing code when that
 * code is compiled, and a changed value only takes effect once the referencing assemblies are
 * rebuilt. The values come in a few shapes: plain sentences, composite format strings whose {0},
 * {1} placeholders set how many arguments a String.Format call must supply, file-dialog filters in
 * the description|pattern form, and fragments such as an unclosed bracket that need more text
 * appended. The same wording often appears in several classes as separate constants, so editing
 * one copy leaves the others as they were.
 */
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 「ValleLia.Commands.Drawing」で使用されている、日本語文字列の定義クラス
    /// ＜注＞
    /// ・日本語文字列で定義される情報は、恒常的な値以外を含むことはできない
    /// 　日本語文字列の定数名は短くし、半角８０文字以内で記述できる定数名を定義する
    /// ・コメントを入れること
    /// </summary>
    public class LanguageText
    {
        #region "定数定義"


        #region "DatabaseCreate"
        /// <summary>
        /// 「DatabaseCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DatabaseCreate
        {
            /// <summary>"新規図面"</summary>
            public const string Text01 = "新規図面";
            /// <summary>"図枠"</summary>
            public const string Text02 = "図枠";
            /// <summary>"用途「{0}」に設定されている、材料サブセット「{1}」がないため、この用途は作成されません。"</summary>
            public const string Format01 = "用途「{0}」に設定されている、材料サブセット「{1}」がないため、この用途は作成されません。";
            /// <summary>"レイヤー「{0}」に設定されている、用途「{1}」がないため、このレイヤーは作成されません。"</summary>
            public const string Format02 = "レイヤー「{0}」に設定されている、用途「{1}」がないため、このレイヤーは作成されません。";
            /// <summary>"レイヤー「{0}」に設定されている、材料サブセット「{1}」がないため、このレイヤーは作成されません。"</summary>
            public const string Format03 = "レイヤー「{0}」に設定されている、材料サブセット「{1}」がないため、このレイヤーは作成されません。";

        }
        #endregion

        #region "DatabaseConvert"
        /// <summary>
        /// 「DatabaseConvert」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DatabaseConvert
        {
            /// <summary>"隠線処理を解除し、新しい仕様に置き換えます。\n"</summary>
            public const string Message01 = "隠線処理を解除し、新しい仕様に置き換えます。\n";
            /// <summary>"\nお手数ですが手動隠線処理を行っている場合、印刷の際には再度、隠線処理をおこなってください。\nまた、干渉検査されている場合は、再度おこなってください。"</summary>
            public const string Message02 = "\nお手数ですが手動隠線処理を行っている場合、印刷の際には再度、隠線処理をおこなってください。\nまた、干渉検査されている場合は、再度おこなってください。";
            /// <summary>"中国版、英語版の材料が使用されています。続きを作図するには、その言語の基本部材パックの登録が必要です。"</summary>
            public const string Warning01 = "中国版、英語版の材料が使用されています。続きを作図するには、その言語の基本部材パックの登録が必要です。";
            /// <summary>"「{0}」は下位バージョンのレブロで保存されています。図面をコンバートしました。"</summary>
            public const string Format01 = "「{0}」は下位バージョンのレブロで保存されています。図面をコンバートしました。";
            /// <summary>"下記のユーザー記号にエラーが発生していました。複線部材に登録された標準の単線表現に変換して読み込みます。"</summary>
            public const string Error01 = "下記のユーザー記号にエラーが発生していました。複線部材に登録された標準の単線表現に変換して読み込みます。";
            /// <summary>"単線記号ID"</summary>
            public const string Error02 = "単線記号ID";
            /// <summary>"要素ID"</summary>
            public const string Error03 = "要素ID";
            /// <summary>"整合性が取れていなかったので、幹線管理データを修復しました。"</summary>
            public const string Error04 = "整合性が取れていなかったので、幹線管理データを修復しました。";

        }
        #endregion

        #region "DownConvert"
        /// <summary>
        /// 「DownConvert」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DownConvert
        {
            /// <summary>"(2013形式)"</summary>
            public const string Text01 = "(2013形式)";
            /// <summary>"(2015形式)"</summary>
            public const string Text02 = "(2015形式)";
            /// <summary>"(2016形式)"</summary>
            public const string Text03 = "(2016形式)";
            /// <summary>"参照図枠"</summary>
            public const string Text04 = "参照図枠";
            /// <summary>"図面ファイル (*.reb)|*.reb"</summary>
            public const string Text05 = "図面ファイル (*.reb)|*.reb";
            /// <summary>"Rebro2013形式に変換"</summary>
            public const string Text06 = "Rebro2013形式に変換";
            /// <summary>"Rebro2013形式に変換(元図形状) - "</summary>
            public const string Text07 = "Rebro2013形式に変換(元図形状) - ";
            /// <summary>"Rebro2015形式に変換"</summary>
            public const string Text08 = "Rebro2015形式に変換";
            /// <summary>"Rebro2015形式に変換(元図形状) - "</summary>
            public const string Text09 = "Rebro2015形式に変換(元図形状) - ";
            /// <summary>"Rebro2016形式に変換"</summary>
            public const string Text10 = "Rebro2016形式に変換";
            /// <summary>"Rebro2016形式に変換(元図形状) - "</summary>
            public const string Text11 = "Rebro2016形式に変換(元図形状) - ";
            /// <summary>"(元図形状)"</summary>
            public const string Text12 = "(元図形状)";
            /// <summary>"(2017形式)"</summary>
            public const string Text13 = "(2017形式)";
            /// <summary>"Rebro2017形式に変換"</summary>
            public const string Text14 = "Rebro2017形式に変換";
            /// <summary>"Rebro2017形式に変換(元図形状) - "</summary>
            public const string Text15 = "Rebro2017形式に変換(元図形状) - ";
            /// <summary>"外部参照の設定で取り込みしている図面が失われます。\n2017形式以前の場合、取り込みしている図面の過去バージョンへの変換は非対応です。"</summary>
            public const string Text16 = "外部参照の設定で取り込みしている図面が失われます。\n2017形式以前の場合、取り込みしている図面の過去バージョンへの変換は非対応です。";
            /// <summary>"Rebro2018形式に変換(元図形状) - "</summary>
            public const string Text17 = "Rebro2018形式に変換(元図形状) - ";
            /// <summary>"(2018形式)"</summary>
            public const string Text18 = "(2018形式)";
            /// <summary>"Rebro2019形式に変換(元図形状) - "</summary>
            public const string Text19 = "Rebro2019形式に変換(元図形状) - ";
            /// <summary>"(2019形式)"</summary>
            public const string Text20 = "(2019形式)";
            /// <summary>"(2020形式)"</summary>
            public const string Text21 = "(2020形式)";
            /// <summary>"Rebro2020形式に変換(元図形状) - "</summary>
            public const string Text22 = "Rebro2020形式に変換(元図形状) - ";
            /// <summary>"(2020SP1形式)"</summary>
            public const string Text23 = "(2020SP1形式)";
            /// <summary>"Rebro2020SP1形式に変換(元図形状) - "</summary>
            public const string Text24 = "Rebro2020SP1形式に変換(元図形状) - ";
            /// <summary>"(2021形式)"</summary>
            public const string Text25 = "(2021形式)";
            /// <summary>"Rebro2021形式に変換(元図形状) - "</summary>
            public const string Text26 = "Rebro2021形式に変換(元図形状) - ";
            /// <summary>"(2022形式)"</summary>
            public const string Text27 = "(2022形式)";
            /// <summary>"Rebro2022形式に変換(元図形状) - "</summary>
            public const string Text28 = "Rebro2022形式に変換(元図形状) - ";
            /// <summary>"(2023形式)"</summary>
            public const string Text29 = "(2023形式)";
            /// <summary>"Rebro2023形式に変換(元図形状) - "</summary>
            public const string Text30 = "Rebro2023形式に変換(元図形状) - ";
            /// <summary>"(2024形式)"</summary>
            public const string Text31 = "(2024形式)";
            /// <summary>"Rebro2024形式に変換(元図形状) - "</summary>
            public const string Text32 = "Rebro2024形式に変換(元図形状) - ";
            /// <summary>"(2025形式)"</summary>
            public const string Text33 = "(2025形式)";
            /// <summary>"Rebro2025形式に変換(元図形状) - "</summary>
            public const string Text34 = "Rebro2025形式に変換(元図形状) - ";
            /// <summary>"新しい材料"</summary>
            public const string Name01 = "新しい材料";
            /// <summary>"共板ダクト(低圧) 亜鉛鉄板"</summary>
            public const string partsSubsetName01 = "共板ダクト(低圧) 亜鉛鉄板";
            /// <summary>"バスダクト"</summary>
            public const string partsSubsetName02 = "バスダクト";
            /// <summary>"三相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)"</summary>
            public const string partsSubsetName03 = "三相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
            /// <summary>"三相・４線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)"</summary>
            public const string partsSubsetName04 = "三相・４線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
            /// <summary>"単相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)"</summary>
            public const string partsSubsetName05 = "単相・３線式-E-BD型絶縁バスダクト(屋外型・アルミ導体)";
            /// <summary>"外部参照図面の過去バージョンへの変換に失敗しました。： {0}"</summary>
            public const string Warning01 = "外部参照図面の過去バージョンへの変換に失敗しました。： {0}";
            /// <summary>"エラーが発生したため、取り込み図面を破棄しました。： {0}"</summary>
            public const string Warning02 = "エラーが発生したため、取り込み図面を破棄しました。： {0}";

        }
        #endregion

        #region "ExportPDF"
        /// <summary>
        /// 「ExportPDF」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExportPDF
        {
            /// <summary>"範囲を変更します。"</summary>
            public const string Text01 = "範囲を変更します。";
            /// <summary>"範囲"</summary>
            public const string Text02 = "範囲";
            /// <summary>"PDF保存の詳細設定"</summary>
            public const string Text06 = "PDF保存の詳細設定";
            /// <summary>"出力するレイアウト"</summary>
            public const string Text07 = "出力するレイアウト";
            /// <summary>"図面を保存するレイアウトの選択"</summary>
            public const string Text08 = "図面を保存するレイアウトの選択";
            /// <summary>"レイアウトに設定された用紙サイズに合わせる"</summary>
            public const string Text09 = "レイアウトに設定された用紙サイズに合わせる";
            /// <summary>"レイアウトに設定された用紙サイズ"</summary>
            public const string Text10 = "レイアウトに設定された用紙サイズ";
            /// <summary>"レイアウトが選択されていないため保存できません。"</summary>
            public const string Error01 = "レイアウトが選択されていないため保存できません。";
            /// <summary>"{0}（{1} - {2}）.pdf"</summary>
            public const string Format01 = "{0}（{1} - {2}）.pdf";
            /// <summary>"横 {0}mm × 縦 {1}mm"</summary>
            public const string Format02 = "横 {0}mm × 縦 {1}mm";
            /// <summary>"青い範囲の大きさ､位置を変更します。右クリックの[確定 (Enter)]でPDF形式で保存ダイアログに戻ります。"</summary>
            public const string Operation01 = "青い範囲の大きさ､位置を変更します。右クリックの[確定 (Enter)]でPDF形式で保存ダイアログに戻ります。";

        }
        #endregion

        #region "ExportPDFFromAroundViewDialog"
        /// <summary>
        /// 「ExportPDFFromAroundViewDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExportPDFFromAroundViewDialog
        {
            /// <summary>"アラウンドビューのサイズに合わせて出力する"</summary>
            public const string ValueListItem01 = "アラウンドビューのサイズに合わせて出力する";

        }
        #endregion

        #region "HiddenLine"
        /// <summary>
        /// 「HiddenLine」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class HiddenLine
        {
            /// <summary>"隠線処理"</summary>
            public const string ProgressBarText01 = "隠線処理";
            /// <summary>"手動隠線を解除するビューを選択します"</summary>
            public const string Operation01 = "手動隠線を解除するビューを選択します";
            /// <summary>"隠線処理で隠す側(上)の要素を選択します。"</summary>
            public const string Operation02 = "隠線処理で隠す側(上)の要素を選択します。";
            /// <summary>"隠線処理で隠される側(下)の要素を選択します。"</summary>
            public const string Operation03 = "隠線処理で隠される側(下)の要素を選択します。";
            /// <summary>"[開始する]ボタンを押して､図面全体の要素を隠線処理します"</summary>
            public const string Operation04 = "[開始する]ボタンを押して､図面全体の要素を隠線処理します";
            /// <summary>"要素を選択し､[開始する]ボタンを押します。選択した要素内で隠線処理します"</summary>
            public const string Operation05 = "要素を選択し､[開始する]ボタンを押します。選択した要素内で隠線処理します";
            /// <summary>"[開始する]ボタンを押して､レイアウト全体を隠線処理します"</summary>
            public const string Operation06 = "[開始する]ボタンを押して､レイアウト全体を隠線処理します";
            /// <summary>"[開始する]ボタンを押して､カレントビューに対して隠線処理します"</summary>
            public const string Operation07 = "[開始する]ボタンを押して､カレントビューに対して隠線処理します";
            /// <summary>"手動隠線を解除する要素を選択します。"</summary>
            public const string Operation08 = "手動隠線を解除する要素を選択します。";
            /// <summary>"※隠線処理に失敗しました。"</summary>
            public const string Error01 = "※隠線処理に失敗しました。";
            /// <summary>"※自動隠線がオンになっています。手動隠線を行う場合は、自動隠線をオフにしてから行ってください。"</summary>
            public const string Error02 = "※自動隠線がオンになっています。手動隠線を行う場合は、自動隠線をオフにしてから行ってください。";
            /// <summary>"※自動隠線を解除する場合は、自動隠線をオフにしてください。"</summary>
            public const string Error03 = "※自動隠線を解除する場合は、自動隠線をオフにしてください。";
            /// <summary>"{0}の自動隠線がタイムアウトしました。自動隠線をオフにします。"</summary>
            public const string Error04 = "{0}の自動隠線がタイムアウトしました。自動隠線をオフにします。";
            /// <summary>"処理の開始"</summary>
            public const string Panel1_PanelText = "処理の開始";
            /// <summary>"処理の対象"</summary>
            public const string Panel2_PanelText = "処理の対象";
            /// <summary>"隠線の表現"</summary>
            public const string Panel3_PanelText = "隠線の表現";
            /// <summary>"隙間"</summary>
            public const string Panel4_PanelText = "隙間";
            /// <summary>"処理の開始"</summary>
            public const string Panel5_PanelText = "処理の開始";
            /// <summary>"作図方法"</summary>
            public const string Panel6_PanelText = "作図方法";
            /// <summary>"処理の対象"</summary>
            public const string SelectOrderProssesingPanel_PanelText = "処理の対象";

        }
        #endregion

        #region "AutoHiddenLine"
        /// <summary>
        /// 「AutoHiddenLine」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class AutoHiddenLine
        {
            /// <summary>"前回タイムアウトしています。タイムアウトなしで自動隠線を行いますか？\n※タイムアウト時間は[設定]-[表示]-[自動隠線]で変更できます。"</summary>
            public const string Message01 = "前回タイムアウトしています。タイムアウトなしで自動隠線を行いますか？\n※タイムアウト時間は[設定]-[表示]-[自動隠線]で変更できます。";

        }
        #endregion

        #region "OptionAutoHiddenLineGeneralPanel"
        /// <summary>
        /// 「OptionAutoHiddenLineGeneralPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class OptionAutoHiddenLineGeneralPanel
        {
            /// <summary>"自動隠線"</summary>
            public const string Text01 = "自動隠線";

        }
        #endregion

        #region "PrintProcessing"
        /// <summary>
        /// 「PrintProcessing」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PrintProcessing
        {
            /// <summary>"太さ"</summary>
            public const string Text03 = "太さ";
            /// <summary>"Rebro ペン設定ファイル (*.RebroPenSetting)|*.RebroPenSetting"</summary>
            public const string Text04 = "Rebro ペン設定ファイル (*.RebroPenSetting)|*.RebroPenSetting";
            /// <summary>"ペン設定の読み込み"</summary>
            public const string Text05 = "ペン設定の読み込み";
            /// <summary>"ペン設定の保存"</summary>
            public const string Text06 = "ペン設定の保存";
            /// <summary>"ペン設定"</summary>
            public const string Text07 = "ペン設定";
            /// <summary>"青い印刷範囲の大きさ､位置を変更します。右クリックの[確定 (Enter)]で印刷ダイアログに戻ります"</summary>
            public const string Operation01 = "青い印刷範囲の大きさ､位置を変更します。右クリックの[確定 (Enter)]で印刷ダイアログに戻ります";
            /// <summary>"現在のセットを削除します。よろしいですか？"</summary>
            public const string Message01 = "現在のセットを削除します。よろしいですか？";
            /// <summary>"同名のセットがあります。上書きしますか？\n｢いいえ｣を押すとセット名に番号が追加されます。"</summary>
            public const string Message02 = "同名のセットがあります。上書きしますか？\n｢いいえ｣を押すとセット名に番号が追加されます。";
            /// <summary>"プリンタのマージン（余白）が取得できませんでした。\nマージンは0mmで印刷します。印刷がずれる場合、オフセットで調整してください。"</summary>
            public const string Warning01 = "プリンタのマージン（余白）が取得できませんでした。\nマージンは0mmで印刷します。印刷がずれる場合、オフセットで調整してください。";
            /// <summary>"プリンタの情報が取得できませんでした。\n別のプリンタを選択してください。"</summary>
            public const string Error01 = "プリンタの情報が取得できませんでした。\n別のプリンタを選択してください。";

        }
        #endregion

        #region "OptionHiddenLineExpressPanel"
        /// <summary>
        /// 「OptionHiddenLineExpressPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class OptionHiddenLineExpressPanel
        {
            /// <summary>"上"</summary>
            public const string Text01 = "上";
            /// <summary>"下"</summary>
            public const string Text02 = "下";
            /// <summary>"同じ"</summary>
            public const string Text03 = "同じ";

        }
        #endregion

        #region "ChangeBasePoint"

        /// <summary>
        /// 「ChangeBasePoint」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ChangeBasePoint
        {
            /// <summary>移動量</summary>
            public const string PanelText01 = "移動量";
            /// <summary>変更先の原点位置を指定します。原点を変更すると見た目は変わりませんが､すべての要素の基準座標が内部的に変更されます。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]を入力します</summary>

            public const string Operation01 = "変更先の原点位置を指定します。原点を変更すると見た目は変わりませんが､すべての要素の基準座標が内部的に変更されます。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]を入力します";
            /// <summary>回転の中心位置を平面で指定します。</summary>
            public const string Operation02 = "回転の中心位置を平面で指定します。";
            /// <summary>回転の角度を指定します。</summary>
            public const string Operation03 = "回転の角度を指定します。";
            /// <summary>リボンの[移動量 Ｘ､Ｙ､Ｚ][角度]を入力し確定(Enter)します</summary>
            public const string Operation04 = "リボンの[移動量 Ｘ､Ｙ､Ｚ][角度]を入力し確定(Enter)します";
            /// <summary>回転の中心位置の指定は平面で行ってください。</summary>
            public const string Error01 = "回転の中心位置の指定は平面で行ってください。";
        }

        #endregion

        #region "PolyPipeListup"
        /// <summary>
        /// 「PolyPipeListup」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PolyPipeListup
        {
            /// <summary>"帳票の保存ができませんでした。"</summary>
            public const string Error01 = "帳票の保存ができませんでした。";
            /// <summary>"[{0}]{1}…{2}個"</summary>
            public const string Format01 = "[{0}]{1}…{2}個";
            /// <summary>"[{0}]{1:#,##0}mm…{2}本"</summary>
            public const string Format02 = "[{0}]{1:#,##0}mm…{2}本";
            /// <summary>"【継手】"</summary>
            public const string Text01 = "【継手】";

        }
        #endregion

        #region "IntrefenceEdit"
        /// <summary>
        /// 「InterferenceEdit」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class InterferenceEdit
        {
            /// <summary>"干渉位置"</summary>
            public const string Text01 = "干渉位置";
            /// <summary>"干渉検査"</summary>
            public const string Text02 = "干渉検査";
            /// <summary>"干渉位置を編集します"</summary>
            public const string Operation01 = "干渉位置を編集します";

        }
        #endregion

        #region "InterferenceOutput"
        /// <summary>
        /// 「InterferenceOutput」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class InterferenceOutput
        {
            /// <summary>"CGのシーンに出力します。"</summary>
            public const string Operation01 = "CGのシーンに出力します。";
            /// <summary>"タブ名が入力されていません。"</summary>
            public const string Error01 = "タブ名が入力されていません。";
            /// <summary>"出力する干渉位置がありません。"</summary>
            public const string Error02 = "出力する干渉位置がありません。";
            /// <summary>"干渉リスト"</summary>
            public const string Text01 = "干渉リスト";
            /// <summary>"訂正"</summary>
            public const string Text02 = "訂正";
            /// <summary>"ＣＧのシーンに出力"</summary>
            public const string Text03 = "ＣＧのシーンに出力";
            /// <summary>"干渉位置 No.{0}"</summary>
            public const string Format01 = "干渉位置 No.{0}";

        }
        #endregion

        #region "ViewportAlignment"
        /// <summary>
        /// 「ViewportAlignment」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportAlignment
        {
            /// <summary>"位置を揃える他のビューを選択します"</summary>
            public const string Operation01 = "位置を揃える他のビューを選択します";
            /// <summary>"他のビューと位置を揃えるビューを選択します"</summary>
            public const string Operation02 = "他のビューと位置を揃えるビューを選択します";
            /// <summary>"固定されたビューは指定できません。"</summary>
            public const string Error01 = "固定されたビューは指定できません。";
            /// <summary>"アイソメや回転したビューは指定できません。"</summary>
            public const string Error02 = "アイソメや回転したビューは指定できません。";
            /// <summary>"このビューに対しては、位置を揃えることができません。"</summary>
            public const string Error03 = "このビューに対しては、位置を揃えることができません。";
            /// <summary>"縮尺が異なる場合は、位置を揃えることができません。"</summary>
            public const string Error04 = "縮尺が異なる場合は、位置を揃えることができません。";
            /// <summary>"ビューの情報が取得できませんでした。"</summary>
            public const string Error05 = "ビューの情報が取得できませんでした。";
            /// <summary>"アイソメビューと位置を揃えることはできません。"</summary>
            public const string Error06 = "アイソメビューと位置を揃えることはできません。";
            /// <summary>"ビューの表示範囲が完全に外れています。両方のビューで一部でも表示範囲が重なる部分が必要です。"</summary>
            public const string Error07 = "ビューの表示範囲が完全に外れています。両方のビューで一部でも表示範囲が重なる部分が必要です。";

        }
        #endregion

        #region "ViewportCreate"
        /// <summary>
        /// 「ViewportCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportCreate
        {
            /// <summary>"設定"</summary>
            public const string PanelText01 = "設定";
            /// <summary>"ビューを作成する範囲を指定します"</summary>
            public const string Operation01 = "ビューを作成する範囲を指定します";
            /// <summary>"ビューを作成する位置を指定します"</summary>
            public const string Operation02 = "ビューを作成する位置を指定します";
            /// <summary>"既存のビューと同名のビューが作成されました。"</summary>
            public const string Warning01 = "既存のビューと同名のビューが作成されました。";
            /// <summary>"表示範囲が求められないため作成できません。"</summary>
            public const string Error01 = "表示範囲が求められないため作成できません。";
            /// <summary>"既存のビューが求められません。"</summary>
            public const string Error02 = "既存のビューが求められません。";
            /// <summary>"寸法線"</summary>
            public const string MeasureLayerName = "寸法線";
            /// <summary>"文字"</summary>
            public const string TextLayerName = "文字";
            /// <summary>"(レイアウト名と同じ)"</summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";

        }
        #endregion

        #region "ViewportCreateOfPlane"
        /// <summary>
        /// 「ViewportCreateOfPlane」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportCreateOfPlane
        {
            /// <summary>"設定"</summary>
            public const string PanelText01 = "設定";
            /// <summary>"範囲の頂点を平面で指定します"</summary>
            public const string Operation01 = "範囲の頂点を平面で指定します";
            /// <summary>"対角にあたる､もう一方の頂点を平面で指定します"</summary>
            public const string Operation02 = "対角にあたる､もう一方の頂点を平面で指定します";
            /// <summary>"ビューを作成する位置を指定します"</summary>
            public const string Operation03 = "ビューを作成する位置を指定します";
            /// <summary>"平面({0})"</summary>
            public const string Format01 = "平面({0})";
            /// <summary>"既存のビューと同名のビューが作成されました。"</summary>
            public const string Warning01 = "既存のビューと同名のビューが作成されました。";
            /// <summary>"範囲の指定は平面で行ってください。"</summary>
            public const string Error01 = "範囲の指定は平面で行ってください。";
            /// <summary>"アラウンドビューで範囲の指定はできません。"</summary>
            public const string Error02 = "アラウンドビューで範囲の指定はできません。";
            /// <summary>"(レイアウト名と同じ)"</summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";

        }
        #endregion

        #region "ViewportCreateToShape"
        /// <summary>
        /// 「ViewportCreateToShape」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportCreateToShape
        {
            /// <summary>"設定"</summary>
            public const string PanelText01 = "設定";
            /// <summary>"平面"</summary>
            public const string PanelText02 = "平面";
            /// <summary>"部分図"</summary>
            public const string PanelText03 = "部分図";
            /// <summary>"ビューを作成する基準点を指定します。"</summary>
            public const string Operation01 = "ビューを作成する基準点を指定します。";
            /// <summary>"(レイアウト名と同じ)"</summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";

        }
        #endregion

        #region "ViewportResize"
        /// <summary>
        /// 「ViewportResize」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportResize
        {
            /// <summary>"ドラッグ操作"</summary>
            public const string PanelText01 = "ドラッグ操作";
            /// <summary>"サイズ変更ハンドル"</summary>
            public const string PanelText02 = "サイズ変更ハンドル";
            /// <summary>"ビュー枠の編集"</summary>
            public const string PanelText03 = "ビュー枠の編集";
            /// <summary>"ビューの編集"</summary>
            public const string PanelText04 = "ビューの編集";
            /// <summary>"ビューの選択"</summary>
            public const string PanelText05 = "ビューの選択";
            /// <summary>"ビューの追加選択/選択解除でビューを複数選択。マウスの左ボタンのドラッグ or ハンドルをクリック or 編集ボタンを押して下さい。"</summary>
            public const string Operation01 = "ビューの追加選択/選択解除でビューを複数選択。マウスの左ボタンのドラッグ or ハンドルをクリック or 編集ボタンを押して下さい。";
            /// <summary>"変更位置を指定してください"</summary>
            public const string Operation03 = "変更位置を指定してください";
            /// <summary>"回転角を指定します。ビューの回転角は90°固定です。"</summary>
            public const string Operation04 = "回転角を指定します。ビューの回転角は90°固定です。";
            /// <summary>"左クリックでビューを追加選択。移動/スクロールする場合、追加選択を解除してください。"</summary>
            public const string Operation05 = "左クリックでビューを追加選択。移動/スクロールする場合、追加選択を解除してください。";
            /// <summary>"左クリックでビューを選択解除。移動/スクロールする場合、選択解除を解除してください。"</summary>
            public const string Operation06 = "左クリックでビューを選択解除。移動/スクロールする場合、選択解除を解除してください。";
            /// <summary>"基準点を指定します"</summary>
            public const string Operation07 = "基準点を指定します";
            /// <summary>"ビューを作成する位置を指定します"</summary>
            public const string Operation08 = "ビューを作成する位置を指定します";
            /// <summary>"ビューが固定されているため編集できません。"</summary>
            public const string Warning01 = "ビューが固定されているため編集できません。";
            /// <summary>"ビューのサイズを変更します。"</summary>
            public const string ToolTipText01 = "ビューのサイズを変更します。";
            /// <summary>"余白を変更します。"</summary>
            public const string ToolTipText02 = "余白を変更します。";
            /// <summary>"ビューを移動します。"</summary>
            public const string ToolTipText03 = "ビューを移動します。";
            /// <summary>"ビューを回転します。"</summary>
            public const string ToolTipText04 = "ビューを回転します。";
            /// <summary>"回転の中心位置を変更します。"</summary>
            public const string ToolTipText05 = "回転の中心位置を変更します。";
            /// <summary>"基準点を変更します。"</summary>
            public const string ToolTipText06 = "基準点を変更します。";

        }
        #endregion

        #region "ViewportScale"
        /// <summary>
        /// 「ViewportScale」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportScale
        {
            /// <summary>"縮尺に1未満の数値は指定できません"</summary>
            public const string Error01 = "縮尺に1未満の数値は指定できません";

        }
        #endregion

        #region "ViewportDeleteDialog"
        /// <summary>
        /// 「ViewportDeleteDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportDeleteDialog
        {
            /// <summary>"このレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。"</summary>
            public const string Format01 = "このレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。";
            /// <summary>"このビューでのみ使用されているビュー専用の要素が {0}個存在します。"</summary>
            public const string Format02 = "このビューでのみ使用されているビュー専用の要素が {0}個存在します。";
            /// <summary>"選択されたレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。"</summary>
            public const string Format03 = "選択されたレイアウトでのみ使用されているビュー専用の要素が {0}個存在します。";

        }
        #endregion

        #region "ViewportClipCommandPanel"
        /// <summary>
        /// 「ViewportClipCommandPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportClipCommandPanel
        {
            /// <summary>"編集方法"</summary>
            public const string PanelText01 = "編集方法";

        }
        #endregion

        #region "ViewportClipDivide"
        /// <summary>
        /// 「ViewportClipDivide」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportClipDivide
        {
            /// <summary>"分割するクリップを指定します"</summary>
            public const string Operation01 = "分割するクリップを指定します";
            /// <summary>"分割するクリップ､もしくは分割するハンドルをクリックします"</summary>
            public const string Operation02 = "分割するクリップ､もしくは分割するハンドルをクリックします";
            /// <summary>"分割する位置を指定します"</summary>
            public const string Operation03 = "分割する位置を指定します";
            /// <summary>"分割できない形状です"</summary>
            public const string Error01 = "分割できない形状です";

        }
        #endregion

        #region "ViewportPolygonise"
        /// <summary>
        /// 「ViewportPolygonise」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportPolygonise
        {
            /// <summary>"編集方法"</summary>
            public const string RibbonCaption01 = "編集方法";
            /// <summary>"作図方法"</summary>
            public const string RibbonCaption02 = "作図方法";
            /// <summary>"ワイプの作図"</summary>
            public const string Context01 = "ワイプの作図";
            /// <summary>"ワイプの編集"</summary>
            public const string Context02 = "ワイプの編集";
            /// <summary>"ワイプの削除"</summary>
            public const string Context03 = "ワイプの削除";
            /// <summary>"ワイプのサイズを変更します。"</summary>
            public const string Tooltip01 = "ワイプのサイズを変更します。";
            /// <summary>"ワイプを移動します。"</summary>
            public const string Tooltip02 = "ワイプを移動します。";
            /// <summary>"移動元となる基準点を変更します。"</summary>
            public const string Tooltip03 = "移動元となる基準点を変更します。";
            /// <summary>"ワイプを削除します。"</summary>
            public const string Tooltip04 = "ワイプを削除します。";
            /// <summary>"ワイプの頂点を指定します"</summary>
            public const string OperationMessage01 = "ワイプの頂点を指定します";
            /// <summary>"対角にあたる､もう一方の頂点を指定します"</summary>
            public const string OperationMessage02 = "対角にあたる､もう一方の頂点を指定します";
            /// <summary>"ワイプを配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります"</summary>
            public const string OperationMessage03 = "ワイプを配置する位置を指定します。リボンの[基準位置]で指定した位置が基準になります";
            /// <summary>"移動先を指定します"</summary>
            public const string OperationMessage04 = "移動先を指定します";
            /// <summary>"移動元となる基準点を指定します"</summary>
            public const string OperationMessage05 = "移動元となる基準点を指定します";
            /// <summary>"変更先の位置を指定します"</summary>
            public const string OperationMessage06 = "変更先の位置を指定します";
            /// <summary>"削除するワイプを指定します"</summary>
            public const string OperationMessage07 = "削除するワイプを指定します";
            /// <summary>"移動やサイズ変更をするワイプを指定します"</summary>
            public const string OperationMessage08 = "移動やサイズ変更をするワイプを指定します";
            /// <summary>"ビューの範囲外にワイプを作成する事はできません。"</summary>
            public const string Error01 = "ビューの範囲外にワイプを作成する事はできません。";
            /// <summary>"ワイプの中を抜く事はできません。"</summary>
            public const string Error02 = "ワイプの中を抜く事はできません。";
            /// <summary>"横に0以下の数値は指定できません。"</summary>
            public const string Error03 = "横に0以下の数値は指定できません。";
            /// <summary>"縦に0以下の数値は指定できません。"</summary>
            public const string Error04 = "縦に0以下の数値は指定できません。";
            /// <summary>"ビューがすべて抜かれる座標は指定できません。"</summary>
            public const string Error05 = "ビューがすべて抜かれる座標は指定できません。";
            /// <summary>"ワイプでビューがすべて抜かれるため、移動/編集できません。"</summary>
            public const string Error06 = "ワイプでビューがすべて抜かれるため、移動/編集できません。";

        }
        #endregion

        #region "FlamePrintDetailDialog"
        /// <summary>
        /// 「FlamePrintDetailDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class FlamePrintDetailDialog
        {
            /// <summary>"「図面の初期値」から読み込みます。"</summary>
            public const string Message01 = "「図面の初期値」から読み込みます。";

        }
        #endregion

        #region "LayoutTabSettingPaperSizeDropDownDialog"
        /// <summary>
        /// 「LayoutTabSettingPaperSizeDropDownDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayoutTabSettingPaperSizeDropDownDialog
        {
            /// <summary>"カスタム"</summary>
            public const string Text01 = "カスタム";
            /// <summary>"縮尺を変更しない"</summary>
            public const string Text02 = "縮尺を変更しない";
            /// <summary>"用紙サイズに合わせて拡大/縮小する"</summary>
            public const string Text03 = "用紙サイズに合わせて拡大/縮小する";

        }
        #endregion

        #region "OptionPolyPipeBackData"
        /// <summary>
        /// 「OptionPolyPipeBackData」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class OptionPolyPipeBackData
        {
            /// <summary>"項目を選択してください。"</summary>
            public const string Error01 = "項目を選択してください。";
            /// <summary>"タイトルを入力してください。"</summary>
            public const string Error02 = "タイトルを入力してください。";
            /// <summary>"並び順の優先順位の指定は1以上の数値もしくは空欄にしてください。"</summary>
            public const string Error03 = "並び順の優先順位の指定は1以上の数値もしくは空欄にしてください。";

        }
        #endregion

        #region "PolyBackDataSettings"
        /// <summary>
        /// 「PolyBackDataSettings」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PolyBackDataSettings
        {
            /// <summary>"キー"</summary>
            public const string Text01 = "キー";
            /// <summary>"システム用途"</summary>
            public const string Text02 = "システム用途";
            /// <summary>"用途"</summary>
            public const string Text03 = "用途";
            /// <summary>"行き先"</summary>
            public const string Text04 = "行き先";
            /// <summary>"種類"</summary>
            public const string Text05 = "種類";
            /// <summary>"名称"</summary>
            public const string Text06 = "名称";
            /// <summary>"略号"</summary>
            public const string Text07 = "略号";
            /// <summary>"サイズ"</summary>
            public const string Text08 = "サイズ";
            /// <summary>"長さ"</summary>
            public const string Text09 = "長さ";
            /// <summary>"個数"</summary>
            public const string Text10 = "個数";

        }
        #endregion

        #region "LayoutPaperSizeSelectedCustomDialog"
        /// <summary>
        /// 「LayoutPaperSizeSelectedCustomDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayoutPaperSizeSelectedCustomDialog
        {
            /// <summary>"幅、高さに0以下の値を設定することはできません。"</summary>
            public const string Error01 = "幅、高さに0以下の値を設定することはできません。";

        }
        #endregion

        #region "FloorHide"
        /// <summary>
        /// 「FloorHide」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class FloorHide
        {
            /// <summary>"区分"</summary>
            public const string Div01 = "区分";
            /// <summary>"グループ"</summary>
            public const string Div02 = "グループ";

            /// <summary>"汎用"</summary>
            public const string Kbn01 = "汎用";
            /// <summary>"建築"</summary>
            public const string Kbn02 = "建築";
            /// <summary>"設備"</summary>
            public const string Kbn03 = "設備";
            /// <summary>"空調"</summary>
            public const string Kbn04 = "空調";
            /// <summary>"配管"</summary>
            public const string Kbn05 = "配管";
            /// <summary>"ダクト"</summary>
            public const string Kbn06 = "ダクト";
            /// <summary>"衛生"</summary>
            public const string Kbn07 = "衛生";
            /// <summary>"給排水"</summary>
            public const string Kbn08 = "給排水";
            /// <summary>"消火"</summary>
            public const string Kbn09 = "消火";
            /// <summary>"ガス"</summary>
            public const string Kbn10 = "ガス";
            /// <summary>"電気"</summary>
            public const string Kbn11 = "電気";
            /// <summary>"[外部参照]"</summary>
            public const string ExternalKey = "[外部参照]";
        }
        #endregion

        #region "Aggregate"
        /// <summary>
        /// 「Aggregate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class Aggregate
        {
            /// <summary>"空調機器振止め金具"</summary>
            public const string Text01 = "空調機器振止め金具";
            /// <summary>"セット"</summary>
            public const string Text02 = "セット";
            /// <summary>"ハンガー振止め金具"</summary>
            public const string Text03 = "ハンガー振止め金具";
            /// <summary>"全ねじボルト"</summary>
            public const string Text04 = "全ねじボルト";
            /// <summary>"カスタムプロパティの追加"</summary>
            public const string Text05 = "カスタムプロパティの追加";
            /// <summary>"カスタムプロパティ(参照)の追加"</summary>
            public const string Text06 = "カスタムプロパティ(参照)の追加";
            /// <summary>"ゾーンの追加"</summary>
            public const string Text07 = "ゾーンの追加";
            /// <summary>"（カスタムプロパティ）"</summary>
            public const string Text08 = "（カスタムプロパティ）";
            /// <summary>"（カスタムプロパティ({0})）"</summary>
            public const string Text09 = "（カスタムプロパティ({0})）";
            /// <summary>"（ゾーン）"</summary>
            public const string Text10 = "（ゾーン）";
            /// <summary>"Microsoft Office Excel ブック (*.xlsx)|*.xlsx"</summary>
            public const string Text11 = "Microsoft Office Excel ブック (*.xlsx)|*.xlsx";
            /// <summary>"拾い集計（"</summary>
            public const string Text12 = "拾い集計（";
            /// <summary>"拾い集計"</summary>
            public const string Text13 = "拾い集計";
            /// <summary>"集計方法"</summary>
            public const string Text14 = "集計方法";
            /// <summary>"開始"</summary>
            public const string Text15 = "開始";
            /// <summary>"本数 ( 本 )"</summary>
            public const string Text16 = "本数 ( 本 )";
            /// <summary>"本/"</summary>
            public const string Text17 = "本/";
            /// <summary>"長さ ( mm )"</summary>
            public const string Text18 = "長さ ( mm )";
            /// <summary>"長さ ( m )"</summary>
            public const string Text19 = "長さ ( m )";
            /// <summary>"コピー ～ "</summary>
            public const string Text20 = "コピー ～ ";
            /// <summary>"Rebro 拾い集計ファイル (*.RebroAggregate)|*.RebroAggregate"</summary>
            public const string Text21 = "Rebro 拾い集計ファイル (*.RebroAggregate)|*.RebroAggregate";
            /// <summary>"設定の読み込み"</summary>
            public const string Text22 = "設定の読み込み";
            /// <summary>"設定の保存"</summary>
            public const string Text23 = "設定の保存";
            /// <summary>"　"</summary>
            public const string Text24 = "\u3000";
            /// <summary>"未設定の配管"</summary>
            public const string Text25 = "未設定の配管";
            /// <summary>"未設定のダクト"</summary>
            public const string Text26 = "未設定のダクト";
            /// <summary>"分類"</summary>
            public const string Text27 = "分類";
            /// <summary>"　　"</summary>
            public const string Text28 = "\u3000\u3000";
            /// <summary>"本"</summary>
            public const string Text29 = "本";
            /// <summary>"部材情報の追加"</summary>
            public const string Text30 = "部材情報の追加";
            /// <summary>"部材情報"</summary>
            public const string Text31 = "部材情報";
            /// <summary>"（カスタムプロパティ[{0}]）"</summary>
            public const string Text32 = "（カスタムプロパティ[{0}]）";
            /// <summary>"分類名"</summary>
            public const string Text33 = "分類名";
            /// <summary>"[設定]で重量が設定できない要素に重量が設定されていました。\nこれらの重量は計上されていませんのでご注意ください。"</summary>
            public const string Warning01 = "[設定]で重量が設定できない要素に重量が設定されていました。\nこれらの重量は計上されていませんのでご注意ください。";
            /// <summary>"※拾い集計データ作成に失敗しました("</summary>
            public const string Error01 = "※拾い集計データ作成に失敗しました(";
            /// <summary>"拾い集計データ作成に失敗しました。\n"</summary>
            public const string Error02 = "拾い集計データ作成に失敗しました。\n";
            /// <summary>"※拾い集計データ作成に失敗しました。\n"</summary>
            public const string Error03 = "※拾い集計データ作成に失敗しました。\n";
            /// <summary>"ファイルの保存に失敗しました。"</summary>
            public const string Error04 = "ファイルの保存に失敗しました。";
            /// <summary>"すでに登録されている項目名は追加できません"</summary>
            public const string Error05 = "すでに登録されている項目名は追加できません";
            /// <summary>"集計項目に存在する部材情報は追加できません"</summary>
            public const string Error06 = "集計項目に存在する部材情報は追加できません";
            /// <summary>"[開始する]ボタンを押します"</summary>
            public const string Operation01 = "[開始する]ボタンを押します";
            /// <summary>"要素を選択して､[開始する]ボタンを押します"</summary>
            public const string Operation02 = "要素を選択して､[開始する]ボタンを押します";
            /// <summary>"仕分けたい部材情報をもつ機器器具を選択します。"</summary>
            public const string Operation03 = "仕分けたい部材情報をもつ機器器具を選択します。";

        }
        #endregion

        #region "LayersSettingGroup"
        /// <summary>
        /// 「LayersSettingGroup」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayersSettingGroup
        {
            /// <summary>"グループを「グループ未設定」に変更する"</summary>
            public const string Text01 = "グループを「グループ未設定」に変更する";
            /// <summary>"レイヤーグループ名の編集"</summary>
            public const string Text02 = "レイヤーグループ名の編集";
            /// <summary>"レイヤーグループ名の追加"</summary>
            public const string Text03 = "レイヤーグループ名の追加";
            /// <summary>"レイヤーグループ名を入力してください。"</summary>
            public const string Error01 = "レイヤーグループ名を入力してください。";
            /// <summary>"このレイヤーグループ名は既に使用されています。"</summary>
            public const string Error02 = "このレイヤーグループ名は既に使用されています。";
            /// <summary>"レイヤーグループ名に「\」は使用できません。"</summary>
            public const string Error03 = "レイヤーグループ名に「\\」は使用できません。";
            /// <summary>"グループ名を空白にすることはできません。変更できませんでした。"</summary>
            public const string Error04 = "グループ名を空白にすることはできません。変更できませんでした。";
            /// <summary>"グループ名に「\」は使用できません。変更できませんでした。"</summary>
            public const string Error05 = "グループ名に「\\」は使用できません。変更できませんでした。";
            /// <summary>"同じグループ名があります。変更できませんでした。"</summary>
            public const string Error06 = "同じグループ名があります。変更できませんでした。";

        }
        #endregion

        #region "LayersSettingState"
        /// <summary>
        /// 「LayersSettingState」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayersSettingState
        {
            /// <summary>"全体"</summary>
            public const string Text01 = "全体";
            /// <summary>"レイアウトグループ名 ： "</summary>
            public const string Text02 = "レイアウトグループ名 ： ";
            /// <summary>"レイアウト名 ： "</summary>
            public const string Text03 = "レイアウト名 ： ";
            /// <summary>"ビュー名 ： "</summary>
            public const string Text04 = "ビュー名 ： ";
            /// <summary>"レイヤー状態の新規登録"</summary>
            public const string Text05 = "レイヤー状態の新規登録";
            /// <summary>"レイヤー状態の上書き登録"</summary>
            public const string Text06 = "レイヤー状態の上書き登録";
            /// <summary>"レイヤー状態の編集"</summary>
            public const string Text07 = "レイヤー状態の編集";
            /// <summary>"レイヤー状態の削除"</summary>
            public const string Text08 = "レイヤー状態の削除";
            /// <summary>"レイヤー状態の読み込み"</summary>
            public const string Text09 = "レイヤー状態の読み込み";
            /// <summary>"レイヤー状態の保存"</summary>
            public const string Text10 = "レイヤー状態の保存";
            /// <summary>"状態"</summary>
            public const string Text11 = "状態";
            /// <summary>"同名の設定が存在します。\n読み込み方法を選択してください。"</summary>
            public const string Text12 = "同名の設定が存在します。\n読み込み方法を選択してください。";
            /// <summary>"「{0}」"</summary>
            public const string Format01 = "「{0}」";
            /// <summary>"「{0}」-「{1}」"</summary>
            public const string Format02 = "「{0}」-「{1}」";
            /// <summary>"yyyy年MM月dd日 HH時mm分"</summary>
            public const string Format03 = "yyyy年MM月dd日 HH時mm分";
            /// <summary>"レイヤー状態{0:yyMMdd}"</summary>
            public const string Format04 = "レイヤー状態{0:yyMMdd}";
            /// <summary>"レイヤー状態ファイル (*.RebroLayerState)|*.RebroLayerState"</summary>
            public const string Filter01 = "レイヤー状態ファイル (*.RebroLayerState)|*.RebroLayerState";
            /// <summary>"レイヤーの状態を削除しますか？"</summary>
            public const string Message01 = "レイヤーの状態を削除しますか？";
            /// <summary>"同名のレイヤー状態が登録されています。上書きしますか？"</summary>
            public const string Message02 = "同名のレイヤー状態が登録されています。上書きしますか？";
            /// <summary>"名前が設定されていません。"</summary>
            public const string Error01 = "名前が設定されていません。";
            /// <summary>"入力された名前は既に存在します。"</summary>
            public const string Error02 = "入力された名前は既に存在します。";
            /// <summary>"状態が設定されていません。"</summary>
            public const string Error03 = "状態が設定されていません。";
            /// <summary>"ファイルの読み込みに失敗しました。"</summary>
            public const string Error04 = "ファイルの読み込みに失敗しました。";
            /// <summary>"ファイルの保存に失敗しました。"</summary>
            public const string Error05 = "ファイルの保存に失敗しました。";

        }
        #endregion

        #region "LayoutTabSettingDialog"
        /// <summary>
        /// 「LayoutTabSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayoutTabSettingDialog
        {
            /// <summary>"レイアウトグループを削除すると、レイアウトグループに含まれるレイアウトもすべて削除されます。\n\n削除してよろしいですか？"</summary>
            public const string Message01 = "レイアウトグループを削除すると、レイアウトグループに含まれるレイアウトもすべて削除されます。\n\n削除してよろしいですか？";
            /// <summary>"設定を確定し、ダイアログを閉じます。"</summary>
            public const string Message02 = "設定を確定し、ダイアログを閉じます。";
            /// <summary>"ファイルの出力が完了しました。"</summary>
            public const string Message03 = "ファイルの出力が完了しました。";
            /// <summary>"削除"</summary>
            public const string Text01 = "削除";
            /// <summary>"Excelファイルに保存"</summary>
            public const string Text02 = "Excelファイルに保存";
            /// <summary>"一覧"</summary>
            public const string Text03 = "一覧";
            /// <summary>"Excelブックの作成に失敗しました({0})"</summary>
            public const string Error01 = "Excelブックの作成に失敗しました({0})";
            /// <summary>"(レイアウト名と同じ)"</summary>
            public const string DependOnLayoutName = "(レイアウト名と同じ)";
            /// <summary>"レイアウト・ビューの一覧"</summary>
            public const string Title01 = "レイアウト・ビューの一覧";
            /// <summary>"レイアウト・ビュー一覧"</summary>
            public const string Title02 = "レイアウト・ビュー一覧";

        }
        #endregion

        #region "EntityTree"
        /// <summary>
        /// 「EntityTree」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class EntityTree
        {
            /// <summary>"階層(フォルダ)と追加する要素を選択して、右クリックの「確定(Enter)」をクリックします。"</summary>
            public const string Operation01 = "階層(フォルダ)と追加する要素を選択して、右クリックの「確定(Enter)」をクリックします。";
            /// <summary>"階層(フォルダ)と解除する要素を選択して、右クリックの「確定(Enter)」をクリックします。"</summary>
            public const string Operation02 = "階層(フォルダ)と解除する要素を選択して、右クリックの「確定(Enter)」をクリックします。";
            /// <summary>"系統管理"</summary>
            public const string Text01 = "系統管理";
            /// <summary>"Microsoft Ofiice Excel ブック (*.xlsx)|*.xlsx"</summary>
            public const string Text02 = "Microsoft Ofiice Excel ブック (*.xlsx)|*.xlsx";
            /// <summary>"Excelファイルの保存"</summary>
            public const string Text03 = "Excelファイルの保存";
            /// <summary>"階層"</summary>
            public const string Text04 = "階層";
            /// <summary>"色"</summary>
            public const string Text05 = "色";
            /// <summary>"要素数"</summary>
            public const string Text06 = "要素数";
            /// <summary>"全体"</summary>
            public const string Text07 = "全体";
            /// <summary>"系統管理（{0} - {1}）- "</summary>
            public const string Format01 = "系統管理（{0} - {1}）- ";
            /// <summary>"ファイルの保存に失敗しました。"</summary>
            public const string Error01 = "ファイルの保存に失敗しました。";
        }
        #endregion

        #region "CheckModeLegendCreate"
        /// <summary>
        /// 「CheckModeLegendCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CheckModeLegendCreate
        {
            /// <summary>"書式を参照する文字を選択します"</summary>
            public const string Operation01 = "書式を参照する文字を選択します";
            /// <summary>"部屋"</summary>
            public const string Text01 = "部屋";
            /// <summary>"フロア"</summary>
            public const string Text02 = "フロア";
            /// <summary>"サイズ"</summary>
            public const string Text03 = "サイズ";
            /// <summary>"盤の管理範囲"</summary>
            public const string Text04 = "盤の管理範囲";
            /// <summary>"防火・防煙区画"</summary>
            public const string Text05 = "防火・防煙区画";
            /// <summary>"進捗管理"</summary>
            public const string Text06 = "進捗管理";
            /// <summary>"S+BIM"</summary>
            public const string Text07 = "S+BIM";
            /// <summary>
            /// Reads 'before the period'. With the next two constants it names the three bands that
            /// a start and end date split time into, in the order before, within, after. None of
            /// the three has a placeholder, so the text never carries the dates themselves.
            /// </summary>
            public const string RangeBeforeText = "期間より前";
            /// <summary>
            /// Reads 'within the period'. The wording does not say whether the start and end days
            /// count as inside. Only the four single-date texts below spell out an inclusive versus
            /// an exclusive boundary.
            /// </summary>
            public const string RangeMiddleText = "期間内";
            /// <summary>
            /// Reads 'after the period', the last of the three bands. With RangeBeforeText and
            /// RangeMiddleText, the labels cover all of time around one period with no gap in
            /// wording.
            /// </summary>
            public const string RangeAfterText = "期間より後";
            /// <summary>
            /// Reads 'on or before the date'. The In/Out prefixes pair by whether the boundary day
            /// is included: 以前 includes it and より前 excludes it. With a boundary of the 10th, this
            /// label covers the 10th itself, while OutBeforeText stops at the 9th.
            /// </summary>
            public const string InBeforeText = "日付以前";
            /// <summary>
            /// Reads 'before the date', the exclusive partner of InBeforeText. For a boundary of
            /// the 10th the wording covers the 9th and earlier but not the 10th.
            /// </summary>
            public const string OutBeforeText = "日付より前";
            /// <summary>
            /// Reads 'on or after the date', where 以降 includes the boundary day. For a boundary of
            /// the 10th the wording covers the 10th onward, while OutAfterText starts at the 11th.
            /// </summary>
            public const string InAfterText = "日付以降";
            /// <summary>
            /// Reads 'after the date', excluding the boundary day. The four single-date labels
            /// differ only in wording, so swapping an In constant with its Out partner would show
            /// text that misstates whether the boundary day counts.
            /// </summary>
            public const string OutAfterText = "日付より後";
        }
        #endregion

        #region "DataLink"
        /// <summary>
        /// 「DataLink」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLink
        {
            /// <summary>"表(データリンク)を配置する位置を指定します({0}/{1})"</summary>
            public const string Message01 = "表(データリンク)を配置する位置を指定します({0}/{1})";
            /// <summary>"「{0}」のタイプを削除しますか？"</summary>
            public const string Message02 = "「{0}」のタイプを削除しますか？";
            /// <summary>"追加するプロパティを参照する要素を選択します"</summary>
            public const string Message03 = "追加するプロパティを参照する要素を選択します";
            /// <summary>"｢Excelのセル位置指定｣のExcelファイルを上書きしますか？"</summary>
            public const string Message04 = "｢Excelのセル位置指定｣のExcelファイルを上書きしますか？";
            /// <summary>"現在の絞り込み条件で台数が更新されました。"</summary>
            public const string Message05 = "現在の絞り込み条件で台数が更新されました。";
            /// <summary>"図面に配置している要素の回路番号、種類、添字も変更しますか？\n変更前の盤の管理の行がリンクしていた要素を更新します。"</summary>
            public const string Message06 = "図面に配置している要素の回路番号、種類、添字も変更しますか？\n変更前の盤の管理の行がリンクしていた要素を更新します。";
            /// <summary>"建築.通り芯"</summary>
            public const string Text01 = "建築.通り芯";
            /// <summary>"新規タイプ"</summary>
            public const string Text02 = "新規タイプ";
            /// <summary>"タイプの追加"</summary>
            public const string Text03 = "タイプの追加";
            /// <summary>"タイプ"</summary>
            public const string Text04 = "タイプ";
            /// <summary>"Excelファイルの選択"</summary>
            public const string Text05 = "Excelファイルの選択";
            /// <summary>"タイプの編集"</summary>
            public const string Text06 = "タイプの編集";
            /// <summary>"部材情報"</summary>
            public const string Text07 = "部材情報";
            /// <summary>"台"</summary>
            public const string Text08 = "台";
            /// <summary>"タイプの複写"</summary>
            public const string Text09 = "タイプの複写";
            /// <summary>"データリンク"</summary>
            public const string Text10 = "データリンク";
            /// <summary>"タイプの削除"</summary>
            public const string Text11 = "タイプの削除";
            /// <summary>"データリンク設定ファイル (*.RebroDataLinkSettings)|*.RebroDataLinkSettings"</summary>
            public const string Text12 = "データリンク設定ファイル (*.RebroDataLinkSettings)|*.RebroDataLinkSettings";
            /// <summary>"データリンク設定ファイルの読み込み"</summary>
            public const string Text13 = "データリンク設定ファイルの読み込み";
            /// <summary>"データリンク設定"</summary>
            public const string Text14 = "データリンク設定";
            /// <summary>"データリンク設定ファイルの保存"</summary>
            public const string Text15 = "データリンク設定ファイルの保存";
            /// <summary>"カスタム"</summary>
            public const string Text16 = "カスタム";
            /// <summary>"スペース"</summary>
            public const string Text17 = "スペース";
            /// <summary>"ハイパーリンク"</summary>
            public const string Text20 = "ハイパーリンク";
            /// <summary>"準備中"</summary>
            public const string Text21 = "準備中";
            /// <summary>"[プロパティ以外の項目]-[台数]"</summary>
            public const string Text22 = "[プロパティ以外の項目]-[台数]";
            /// <summary>"表の設定"</summary>
            public const string Text23 = "表の設定";
            /// <summary>"データリンク更新日時"</summary>
            public const string Text24 = "データリンク更新日時";
            /// <summary>"データリンク更新ファイル"</summary>
            public const string Text25 = "データリンク更新ファイル";
            /// <summary>"合計"</summary>
            public const string Text26 = "合計";
            /// <summary>"小計"</summary>
            public const string Text27 = "小計";
            /// <summary>"盤名称"</summary>
            public const string Text28 = "盤名称";
            /// <summary>"親の幹線番号"</summary>
            public const string Text29 = "親の幹線番号";
            /// <summary>"ファイルから読み込み"</summary>
            public const string Text30 = "ファイルから読み込み";
            /// <summary>"1次側"</summary>
            public const string Text31 = "1次側";
            /// <summary>"2次側"</summary>
            public const string Text32 = "2次側";
            /// <summary>"Excelブックの読み込みに失敗しました({0})"</summary>
            public const string Error01 = "Excelブックの読み込みに失敗しました({0})";
            /// <summary>"Excelブックの保存に失敗しました({0})"</summary>
            public const string Error02 = "Excelブックの保存に失敗しました({0})";
            /// <summary>"記入する範囲が不足しているため、一部の項目が出力できませんでした。"</summary>
            public const string Error03 = "記入する範囲が不足しているため、一部の項目が出力できませんでした。";
            /// <summary>"Excelブックの作成に失敗しました({0})"</summary>
            public const string Error04 = "Excelブックの作成に失敗しました({0})";
            /// <summary>"Excelファイルが見つかりません。"</summary>
            public const string Error05 = "Excelファイルが見つかりません。";
            /// <summary>"保存するデータリンク設定がありません。"</summary>
            public const string Error06 = "保存するデータリンク設定がありません。";
            /// <summary>"データリンク設定ファイルの保存に失敗しました。"</summary>
            public const string Error07 = "データリンク設定ファイルの保存に失敗しました。";
            /// <summary>"カテゴリが「カスタム」、「部材情報」以外の時、任意のプロパティ項目を入力することはできません。"</summary>
            public const string Error08 = "カテゴリが「カスタム」、「部材情報」以外の時、任意のプロパティ項目を入力することはできません。";
            /// <summary>"空白のプロパティ項目を設定することはできません。"</summary>
            public const string Error09 = "空白のプロパティ項目を設定することはできません。";
            /// <summary>"選択されたプロパティ項目は既に設定されています。"</summary>
            public const string Error10 = "選択されたプロパティ項目は既に設定されています。";
            /// <summary>"キーがすべて設定されていません。\n「Excelのセル位置指定」でプロパティ項目の設定を行ってください。"</summary>
            public const string Error11 = "キーがすべて設定されていません。\n「Excelのセル位置指定」でプロパティ項目の設定を行ってください。";
            /// <summary>"キーが設定されていません。"</summary>
            public const string Error12 = "キーが設定されていません。";
            /// <summary>"繰り返し範囲が足りないため、下記の「盤の管理」の情報がすべて出力できませんでした。"</summary>
            public const string Error13 = "繰り返し範囲が足りないため、下記の「盤の管理」の情報がすべて出力できませんでした。";
            /// <summary>"表(データリンク)が作成できませんでした。"</summary>
            public const string Error15 = "表(データリンク)が作成できませんでした。";
            /// <summary>"Excelブックの読み込みに失敗しました。\n({0})"</summary>
            public const string Error16 = "Excelブックの読み込みに失敗しました。\n({0})";
            /// <summary>"ファイル名またはパスは有効ではありません。\n使用できない文字が含まれています。\n"</summary>
            public const string Error17 = "ファイル名またはパスは有効ではありません。\n使用できない文字が含まれています。\n";
            /// <summary>"指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。"</summary>
            public const string Error18 = "指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。";
            /// <summary>"「盤の項目の設定」に、古いレブロバージョンの形式が含まれています。\n「Excelのセル位置指定」から「盤の項目の設定」を設定しなおしてください。"</summary>
            public const string Error19 = "「盤の項目の設定」に、古いレブロバージョンの形式が含まれています。\n「Excelのセル位置指定」から「盤の項目の設定」を設定しなおしてください。";
            /// <summary>"「Excelのセル位置指定」で設定された盤のタイプが図面に存在しません。\n[盤のタイプ]を確認してください。"</summary>
            public const string Error20 = "「Excelのセル位置指定」で設定された盤のタイプが図面に存在しません。\n[盤のタイプ]を確認してください。";
            /// <summary>"「Excelのセル位置指定」で設定された盤の項目が図面に存在しません。\n[盤のタイプ]を確認してください。"</summary>
            public const string Error21 = "「Excelのセル位置指定」で設定された盤の項目が図面に存在しません。\n[盤のタイプ]を確認してください。";
            /// <summary>"検索に失敗しました。"</summary>
            public const string Error22 = "検索に失敗しました。";
            /// <summary>"Excelファイルにセル位置指定の設定をしたシート名のシートがありません。\nExcelファイルにセル位置指定をしたシートがあるか確認してください。"</summary>
            public const string Error23 = "Excelファイルにセル位置指定の設定をしたシート名のシートがありません。\nExcelファイルにセル位置指定をしたシートがあるか確認してください。";
            /// <summary>"GUIDが「{0}」の要素のプロパティ情報が読み込めませんでした。{1}"</summary>
            public const string Error24 = "GUIDが「{0}」の要素のプロパティ情報が読み込めませんでした。{1}";
            /// <summary>"1次側項目に重複しているタイトル表示名が存在します。"</summary>
            public const string Error25 = "1次側項目に重複しているタイトル表示名が存在します。";
            /// <summary>"2次側項目に項目タイプ・タイトル表示名が重複している項目が存在します。"</summary>
            public const string Error26 = "2次側項目に項目タイプ・タイトル表示名が重複している項目が存在します。";
            /// <summary>"2次側項目の項目タイプ「系統」の列が連続で設定されていません。"</summary>
            public const string Error27 = "2次側項目の項目タイプ「系統」の列が連続で設定されていません。";
            /// <summary>"この機能は教育用でご利用になれません。"</summary>
            public const string Error28 = "この機能は教育用でご利用になれません。";
            /// <summary>"下記の部材情報の読み込みができませんでした。"</summary>
            public const string Warning01 = "下記の部材情報の読み込みができませんでした。";
            /// <summary>"下記のカスタムプロパティの読み込みができませんでした。"</summary>
            public const string Warning02 = "下記のカスタムプロパティの読み込みができませんでした。";
            /// <summary>"、"</summary>
            public const string Warning06 = "、";
            /// <summary>"下記のハイパーリンクの読み込みができませんでした。"</summary>
            public const string Warning07 = "下記のハイパーリンクの読み込みができませんでした。";
            /// <summary>"下記の部材情報(BLCJ標準 仕様属性項目)の読み込みができませんでした。"</summary>
            public const string Warning08 = "下記の部材情報(BLCJ標準 仕様属性項目)の読み込みができませんでした。";
            /// <summary>"下記の部材情報(BLCJ標準)の読み込みができませんでした。"</summary>
            public const string Warning09 = "下記の部材情報(BLCJ標準)の読み込みができませんでした。";
            /// <summary>"{0}点の要素に対し、プロパティ項目を設定しました。\r\n更新した要素は「検索パネル」で更新日時や更新ファイル名で検索できます。(キーワードの「カスタムプロパティ」にチェックを入れてください)"</summary>
            public const string Format01 = "{0}点の要素に対し、プロパティ項目を設定しました。\r\n更新した要素は「検索パネル」で更新日時や更新ファイル名で検索できます。(キーワードの「カスタムプロパティ」にチェックを入れてください)";
            /// <summary>"盤の管理情報と{0}点の要素に対し、プロパティ項目を設定しました。\r\n更新した要素は「検索パネル」で更新日時や更新ファイル名で検索できます。(キーワードの「カスタムプロパティ」にチェックを入れてください)"</summary>
            public const string Format02 = "盤の管理情報と{0}点の要素に対し、プロパティ項目を設定しました。\r\n更新した要素は「検索パネル」で更新日時や更新ファイル名で検索できます。(キーワードの「カスタムプロパティ」にチェックを入れてください)";
            /// <summary>"盤の管理情報に対し、プロパティ項目を設定しました。"</summary>
            public const string Format03 = "盤の管理情報に対し、プロパティ項目を設定しました。";
            /// <summary>"Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls;*.csv)|*.xlsx;*.xlsm;*.xls;*.csv"</summary>
            public const string DlgFilter01 = "Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls;*.csv)|*.xlsx;*.xlsm;*.xls;*.csv";
            /// <summary>"Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls|CSV (カンマ区切り)(*.csv)|*.csv"</summary>
            public const string DlgFilter02 = "Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls|CSV (カンマ区切り)(*.csv)|*.csv";
            /// <summary>"Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls"</summary>
            public const string DlgFilter03 = "Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls";
           
        }
        #endregion

        #region "DataLinkPanel"
        /// <summary>
        /// 「DataLinkPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLinkPanel
        {
            /// <summary>"透明"</summary>
            public const string Text01 = "透明";
            /// <summary>"用紙色"</summary>
            public const string Text02 = "用紙色";
        }
        #endregion

        #region "DataLinkMultipleProcessingDialog"
        /// <summary>
        /// 「DataLinkMultipleProcessingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLinkMultipleProcessingDialog
        {
            /// <summary>"Excelから読み込み"</summary>
            public const string Text01 = "Excelから読み込み";
            /// <summary>"Excelに保存"</summary>
            public const string Text02 = "Excelに保存";
            /// <summary>"絶対"</summary>
            public const string Text03 = "絶対";
            /// <summary>"相対"</summary>
            public const string Text04 = "相対";
            /// <summary>"(保存・読み込みの連続処理)"</summary>
            public const string Text05 = "(保存・読み込みの連続処理)";
            /// <summary>"データリンク一括保存・読み込み設定"</summary>
            public const string Text06 = "データリンク一括保存・読み込み設定";
            /// <summary>"データリンク一括保存・読み込み設定ファイル"</summary>
            public const string Text07 = "データリンク一括保存・読み込み設定ファイル";
            /// <summary>"存在しないタイプ名です"</summary>
            public const string Text08 = "存在しないタイプ名です";
            /// <summary>"実行中"</summary>
            public const string Text09 = "実行中";
            /// <summary>"正常終了"</summary>
            public const string Text10 = "正常終了";
            /// <summary>"エラー終了"</summary>
            public const string Text11 = "エラー終了";
            /// <summary>"データリンク一括保存・読み込み設定ファイルの読み込み"</summary>
            public const string Title01 = "データリンク一括保存・読み込み設定ファイルの読み込み";
            /// <summary>"データリンク一括保存・読み込み設定ファイルの保存"</summary>
            public const string Title02 = "データリンク一括保存・読み込み設定ファイルの保存";
            /// <summary>"追加可能なタイプ名が存在しません。"</summary>
            public const string Error01 = "追加可能なタイプ名が存在しません。";
        }
        #endregion

        #region "DataLinkMultipleProcessingItemDialog"
        /// <summary>
        /// 「DataLinkMultipleProcessingItemDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLinkMultipleProcessingItemDialog
        {
            /// <summary>"Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls"</summary>
            public const string Filter01 = "Microsoft Excelファイル(*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls";
            /// <summary>"Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls"</summary>
            public const string Filter02 = "Excel ブック (*.xlsx)|*.xlsx|Excel マクロ有効ブック (*.xlsm)|*.xlsm|Excel 97-2003 ブック (*.xls)|*.xls";
            /// <summary>"フォルダが見つかりません。"</summary>
            public const string Error01 = "フォルダが見つかりません。";
            /// <summary>"フォルダは指定できません。"</summary>
            public const string Error02 = "フォルダは指定できません。";
        }
        #endregion

        #region "DataLinkPreviewEdit"
        /// <summary>
        /// 「DataLinkPreviewEdit」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLinkPreviewEdit
        {
            /// <summary>"利用可能なデータリンクのタイプがありません。"</summary>
            public const string Error01 = "利用可能なデータリンクのタイプがありません。";
        }
        #endregion

        #region "DataLinkPreviewEditDialog"
        /// <summary>
        /// 「DataLinkPreviewEditDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DataLinkPreviewEditDialog
        {
            /// <summary>"(データリンクのプレビュー・編集)"</summary>
            public const string Text01 = "(データリンクのプレビュー・編集)";
            /// <summary>"プレビューが編集されています。\nレブロ図面に反映しますか？"</summary>
            public const string Message01 = "プレビューが編集されています。\nレブロ図面に反映しますか？";
            /// <summary>"このシートは保護されているため、プレビュー・編集が行えない可能性があります。"</summary>
            public const string Warning01 = "このシートは保護されているため、プレビュー・編集が行えない可能性があります。";
            /// <summary>"このセルは保護されているため編集できません。"</summary>
            public const string Error01 = "このセルは保護されているため編集できません。";
        }
        #endregion

        #region "Capture"
        /// <summary>
        /// 「Capture」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class Capture
        {
            /// <summary>"解像度"</summary>
            public const string Text01 = "解像度";
            /// <summary>"キャプチャ"</summary>
            public const string Text02 = "キャプチャ";
            /// <summary>"保存方法"</summary>
            public const string Text03 = "保存方法";
            /// <summary>"ファイルサイズ: "</summary>
            public const string Text04 = "ファイルサイズ: ";
            /// <summary>"画像の作成に失敗しました。"</summary>
            public const string Error01 = "画像の作成に失敗しました。";
            /// <summary>"PDFファイルの保存中にエラーが起きました。"</summary>
            public const string Error02 = "PDFファイルの保存中にエラーが起きました。";
            /// <summary>"現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。"</summary>
            public const string ErrorFormat01 = "現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。";
            /// <summary>"キャプチャする画面内の範囲を指定します"</summary>
            public const string Operation01 = "キャプチャする画面内の範囲を指定します";
            /// <summary>"ビットマップ ファイル (*.bmp)|*.bmp"</summary>
            public const string Filter01 = "ビットマップ ファイル (*.bmp)|*.bmp";
            /// <summary>"JPEGファイル (*.jpg)|*.jpg"</summary>
            public const string Filter02 = "JPEGファイル (*.jpg)|*.jpg";
            /// <summary>"GIFファイル (*.gif)|*.gif"</summary>
            public const string Filter03 = "GIFファイル (*.gif)|*.gif";
            /// <summary>"TIFFファイル (*.tif)|*.tif"</summary>
            public const string Filter04 = "TIFFファイル (*.tif)|*.tif";
            /// <summary>"PNGファイル (*.png)|*.png"</summary>
            public const string Filter05 = "PNGファイル (*.png)|*.png";
            /// <summary>"PDFファイル (*.pdf)|*.pdf"</summary>
            public const string Filter06 = "PDFファイル (*.pdf)|*.pdf";

        }
        #endregion

        #region "PropertyExport"
        /// <summary>
        /// 「PropertyExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PropertyExport
        {
            /// <summary>"保存方法"</summary>
            public const string Text01 = "保存方法";
            /// <summary>"開始"</summary>
            public const string Text02 = "開始";
            /// <summary>"追加するプロパティを参照する要素を選択します"</summary>
            public const string Text03 = "追加するプロパティを参照する要素を選択します";
            /// <summary>"プロパティの保存"</summary>
            public const string Text04 = "プロパティの保存";
            /// <summary>"建築.通り芯"</summary>
            public const string Text05 = "建築.通り芯";
            /// <summary>"合計値"</summary>
            public const string Text06 = "合計値";
            /// <summary>"属性値"</summary>
            public const string Text07 = "属性値";
            /// <summary>"コピー ～ "</summary>
            public const string Text08 = "コピー ～ ";
            /// <summary>"Rebro プロパティの出力設定ファイル (*.RebroPropertyExport)|*.RebroPropertyExport"</summary>
            public const string Text09 = "Rebro プロパティの出力設定ファイル (*.RebroPropertyExport)|*.RebroPropertyExport";
            /// <summary>"設定の読み込み"</summary>
            public const string Text10 = "設定の読み込み";
            /// <summary>"設定の保存"</summary>
            public const string Text11 = "設定の保存";
            /// <summary>"プロパティ情報（"</summary>
            public const string Text12 = "プロパティ情報（";
            /// <summary>"プロパティ以外の項目"</summary>
            public const string Text13 = "プロパティ以外の項目";
            /// <summary>"個数"</summary>
            public const string Text14 = "個数";
            /// <summary>"プロパティ以外の項目.個数"</summary>
            public const string Text15 = "プロパティ以外の項目.個数";
            /// <summary>"カンマ区切りテキストファイル(*.csv)|*.csv|タブ区切りテキストファイル(*.txt)|*.txt"</summary>
            public const string Text16 = "カンマ区切りテキストファイル(*.csv)|*.csv|タブ区切りテキストファイル(*.txt)|*.txt";
            /// <summary>"(合計)"</summary>
            public const string Text17 = "(合計)";
            /// <summary>"保存項目の設定"</summary>
            public const string Text18 = "保存項目の設定";
            /// <summary>"系統管理"</summary>
            public const string Text19 = "系統管理";
            /// <summary>"CheX連携"</summary>
            public const string Text22 = "CheX連携";
            /// <summary>"カンマ区切りテキストファイル(*.csv)|*.csv"</summary>
            public const string Text23 = "カンマ区切りテキストファイル(*.csv)|*.csv";
            /// <summary>"Rebro CheX連携設定ファイル (*.RebroCheXExport)|*.RebroCheXExport"</summary>
            public const string Text24 = "Rebro CheX連携設定ファイル (*.RebroCheXExport)|*.RebroCheXExport";
            /// <summary>"用紙上の座標（左上基準）"</summary>
            public const string Text25 = "用紙上の座標（左上基準）";
            /// <summary>"用紙上の座標（左下基準）"</summary>
            public const string Text26 = "用紙上の座標（左下基準）";
            /// <summary>"用紙上の座標X（左上基準）"</summary>
            public const string Text27 = "用紙上の座標X（左上基準）";
            /// <summary>"用紙上の座標Y（左上基準）"</summary>
            public const string Text28 = "用紙上の座標Y（左上基準）";
            /// <summary>"用紙上の座標X（左下基準）"</summary>
            public const string Text29 = "用紙上の座標X（左下基準）";
            /// <summary>"用紙上の座標Y（左下基準）"</summary>
            public const string Text30 = "用紙上の座標Y（左下基準）";
            /// <summary>"CheX連携（"</summary>
            public const string Text31 = "CheX連携（";
            /// <summary>"スリーブリストの位置（X）"</summary>
            public const string Text32 = "スリーブリストの位置（X）";
            /// <summary>"スリーブリストの位置（Y）"</summary>
            public const string Text33 = "スリーブリストの位置（Y）";
            /// <summary>"スリーブリストの高さ"</summary>
            public const string Text34 = "スリーブリストの高さ";
            /// <summary>"固定文字列"</summary>
            public const string Text35 = "固定文字列";
            /// <summary>"電気器具"</summary>
            public const string Text36 = "電気器具";
            /// <summary>"電気属性"</summary>
            public const string Text37 = "電気属性";
            /// <summary>"防火区画貫通の区画"</summary>
            public const string Text38 = "防火区画貫通の区画";
            /// <summary>"防火区画貫通の建築種類"</summary>
            public const string Text39 = "防火区画貫通の建築種類";
            /// <summary>"防火区画貫通の建築情報"</summary>
            public const string Text40 = "防火区画貫通の建築情報";
            /// <summary>"防火区画貫通の用途種別"</summary>
            public const string Text41 = "防火区画貫通の用途種別";
            /// <summary>"防火区画貫通の用途区分"</summary>
            public const string Text42 = "防火区画貫通の用途区分";
            /// <summary>"防火区画貫通の用途"</summary>
            public const string Text43 = "防火区画貫通の用途";
            /// <summary>"防火区画貫通のルートサイズ"</summary>
            public const string Text44 = "防火区画貫通のルートサイズ";
            /// <summary>"防火区画貫通の材料サブセット"</summary>
            public const string Text45 = "防火区画貫通の材料サブセット";
           
            /// <summary>"同じ名称のプロパティがすでに存在します。追加しますか？"</summary>
            public const string Message01 = "同じ名称のプロパティがすでに存在します。追加しますか？";
            /// <summary>"出力する情報がありません。"</summary>
            public const string Message02 = "出力する情報がありません。";
            /// <summary>"プロパティ保存項目のセットを削除します。よろしいですか？"</summary>
            public const string Message03 = "プロパティ保存項目のセットを削除します。よろしいですか？";
            /// <summary>"同名の保存セットがあります。上書きしますか？"</summary>
            public const string Message04 = "同名の保存セットがあります。上書きしますか？";
            /// <summary>"同じ名称のプロパティがすでに存在します。変更しますか？"</summary>
            public const string Message05 = "同じ名称のプロパティがすでに存在します。変更しますか？";
            /// <summary>"ファイルの保存に失敗しました。\n"</summary>
            public const string Error01 = "ファイルの保存に失敗しました。\n";
            /// <summary>"すでに同名の保存セットがあります"</summary>
            public const string Error02 = "すでに同名の保存セットがあります";
            /// <summary>"ファイルのアップロードに失敗しました。"</summary>
            public const string Error03 = "ファイルのアップロードに失敗しました。";
            /// <summary>"タイトル表示名が重複しています。"</summary>
            public const string Error04 = "タイトル表示名が重複しています。";
            /// <summary>プロパティ設定ファイルの読み込みに失敗しました。</summary>
            public const string BatchError01 = "プロパティ設定ファイルの読み込みに失敗しました。";
            /// <summary>レブロ図面が読み込めませんでした。</summary>
            public const string BatchError02 = "レブロ図面が読み込めませんでした。";
            /// <summary>レブロ図面が存在していません。</summary>
            public const string BatchError03 = "レブロ図面が存在していません。";
            /// <summary>指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。</summary>
            public const string BatchError04 = "指定されたパスが長すぎます。パスは260文字未満にしてください。ただし、全角文字が含まれる場合は、全角文字を２文字として297文字未満にしてください。";
            /// <summary>プロパティの保存の設定ファイルが存在していません。</summary>
            public const string BatchError05 = "プロパティの保存の設定ファイルが存在していません。";
            /// <summary>出力ファイル名を指定してください。</summary>
            public const string BatchError06 = "出力ファイル名を指定してください。";
            /// <summary>出力先のフォルダが見つかりません。</summary>
            public const string BatchError07 = "出力先のフォルダが見つかりません。";
            /// <summary>出力ファイル名に使用できない文字が含まれています。</summary>
            public const string BatchError08 = "出力ファイル名に使用できない文字が含まれています。";
            /// <summary>出力ファイル名は絶対パスで指定してください。</summary>
            public const string BatchError09 = "出力ファイル名は絶対パスで指定してください。";
            /// <summary>レブロ図面は絶対パスで指定してください。</summary>
            public const string BatchError10 = "レブロ図面は絶対パスで指定してください。";
            /// <summary>プロパティの保存の設定ファイルは絶対パスで指定してください。</summary>
            public const string BatchError11 = "プロパティの保存の設定ファイルは絶対パスで指定してください。";
            /// <summary>"要素を選択して､[開始する]ボタンを押します"</summary>
            public const string Operation01 = "要素を選択して､[開始する]ボタンを押します";
            /// <summary>"[開始する]ボタンを押します"</summary>
            public const string Operation02 = "[開始する]ボタンを押します";
        }
        #endregion

        #region "PropertyImport"
        /// <summary>
        /// 「PropertyImport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PropertyImport
        {
            /// <summary>"CSV（カンマ区切り）(*.csv)|*.csv"</summary>
            public const string Filter01 = "CSV（カンマ区切り）(*.csv)|*.csv";

            /// <summary>"SPIDER+専用レブロリンクファイル (*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson)|*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson"</summary>
            public const string Filter02 = "SPIDER+専用レブロリンクファイル (*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson)|*.RebroLinkFromDordeNo;*.RebroLinkFromDordeNoJson";

            /// <summary>"Rebroプロパティの読み込み設定ファイル (*.RebroPropertyImport)|*.RebroPropertyImport"</summary>
            public const string Filter03 = "Rebroプロパティの読み込み設定ファイル (*.RebroPropertyImport)|*.RebroPropertyImport";
            /// <summary>"RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoImport)|*.RebroDordeNoImport"</summary>
            public const string Filter04 = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoImport)|*.RebroDordeNoImport";
            /// <summary>"RebroCheXからの読み込み設定ファイル (*.RebroCheXImport)|*.RebroCheXImport"</summary>
            public const string Filter05 = "RebroCheXからの読み込み設定ファイル (*.RebroCheXImport)|*.RebroCheXImport";

            /// <summary>"RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport"</summary>
            public const string Filter06 = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport";

            /// <summary>"RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoCSVImport)|*.RebroDordeNoCSVImport"</summary>
            public const string Filter07 = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoCSVImport)|*.RebroDordeNoCSVImport";

            /// <summary>"RebroANDPADからの読み込み設定ファイル (*.RebroANDPADImport)|*.RebroANDPADImport"</summary>
            public const string Filter08 = "RebroANDPADからの読み込み設定ファイル (*.RebroANDPADImport)|*.RebroANDPADImport";

            /// <summary>"プロパティの読み込み"</summary>
            public const string Title01 = "プロパティの読み込み";
            /// <summary>"SPIDER+からの読み込み"</summary>
            public const string Title02 = "SPIDER+からの読み込み";
            /// <summary>"読み込み項目"</summary>
            public const string Title03 = "読み込み項目";
            /// <summary>"SPIDER+の項目"</summary>
            public const string Title04 = "SPIDER+の項目";
            /// <summary>"プロパティカテゴリ"</summary>
            public const string Title05 = "プロパティカテゴリ";
            /// <summary>"プロパティ項目"</summary>
            public const string Title06 = "プロパティ項目";
            /// <summary>"読み込み方法の追加"</summary>
            public const string Title07 = "読み込み方法の追加";
            /// <summary>"読み込み方法の変更"</summary>
            public const string Title08 = "読み込み方法の変更";
            /// <summary>"読み込み方法の複写"</summary>
            public const string Title09 = "読み込み方法の複写";
            /// <summary>"読み込み方法の削除"</summary>
            public const string Title10 = "読み込み方法の削除";
            /// <summary>"設定の読み込み"</summary>
            public const string Title11 = "設定の読み込み";
            /// <summary>"設定の保存"</summary>
            public const string Title12 = "設定の保存";

            /// <summary>"CheXからの読み込み"</summary>
            public const string Title13 = "CheXからの読み込み";
            /// <summary>"CheXの項目"</summary>
            public const string Title14 = "CheXの項目";
            /// <summary>"キー"</summary>
            public const string Title15 = "キー";

            /// <summary>"CSVの読み込み"</summary>
            public const string Title16 = "CSVの読み込み";

            /// <summary>"ANDPADからの読み込み"</summary>
            public const string Title17 = "ANDPADからの読み込み";
            /// <summary>"ANDPADの項目"</summary>
            public const string Title18 = "ANDPADの項目";

            /// <summary>"名前"</summary>
            public const string Text01 = "名前";
            /// <summary>"現在の読み込み方法を削除します。よろしいですか？"</summary>
            public const string Text02 = "現在の読み込み方法を削除します。よろしいですか？";
            /// <summary>"部材情報"</summary>
            public const string Text03 = "部材情報";
            /// <summary>"空白のプロパティ項目があります。"</summary>
            public const string Text04 = "空白のプロパティ項目があります。";
            /// <summary>"プロパティ項目が重複しています。"</summary>
            public const string Text05 = "プロパティ項目が重複しています。";
            /// <summary>"システムで使用している項目がプロパティ項目に設定されています。"</summary>
            public const string Text06 = "システムで使用している項目がプロパティ項目に設定されています。";
            /// <summary>"{0}個の要素を更新しました。"</summary>
            public const string Text07 = "{0}個の要素を更新しました。";
            /// <summary>"「{0}」のGUIDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。"</summary>
            public const string Text08 = "「{0}」のGUIDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。";
            /// <summary>"読み込み可能な情報が存在しません。"</summary>
            public const string Text09 = "読み込み可能な情報が存在しません。";
            /// <summary>"「{0}」のGUIDの要素が存在しません。"</summary>
            public const string Text10 = "「{0}」のGUIDの要素が存在しません。";
            /// <summary>"SPIDER+読み込み設定"</summary>
            public const string Text11 = "SPIDER+読み込み設定";
            /// <summary>"「{0}」はシステムで使用している項目のため更新できませんでした。"</summary>
            public const string Text12 = "「{0}」はシステムで使用している項目のため更新できませんでした。";
            /// <summary>"プロパティの読み込み設定"</summary>
            public const string Text13 = "プロパティの読み込み設定";
            /// <summary>"読み込み項目に重複が存在します。先頭の項目のみ読み込まれます。"</summary>
            public const string Text14 = "読み込み項目に重複が存在します。先頭の項目のみ読み込まれます。";
            /// <summary>"CheX読み込み設定"</summary>
            public const string Text15 = "CheX読み込み設定";
            /// <summary>"SPIDER+読み込み設定(照度測定(一般照明))"</summary>
            public const string Text16 = "SPIDER+読み込み設定(照度測定(一般照明))";
            /// <summary>"「{0}」の要素IDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。"</summary>
            public const string Text17 = "「{0}」の要素IDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。";
            /// <summary>"値"</summary>
            public const string Text18 = "値";
            /// <summary>"キー"</summary>
            public const string Text19 = "キー";
            /// <summary>"空白のプロパティカテゴリがあります。"</summary>
            public const string Text20 = "空白のプロパティカテゴリがあります。";
            /// <summary>"未設定"</summary>
            public const string Text21 = "未設定";
            /// <summary>"ANDPAD読み込み設定"</summary>
            public const string Text22 = "ANDPAD読み込み設定";

            /// <summary>"カスタム"</summary>
            public const string Item01 = "カスタム";
            /// <summary>"梁番号"</summary>
            public const string Item02 = "梁番号";
            /// <summary>"計算"</summary>
            public const string Item03 = "計算";
            /// <summary>"ハイパーリンク"</summary>
            public const string Item04 = "ハイパーリンク";
            /// <summary>"部材パラメータ"</summary>
            public const string Item05 = "部材パラメータ";
            /// <summary>"配光データ"</summary>
            public const string Item06 = "配光データ";
            /// <summary>"拾い集計"</summary>
            public const string Item07 = "拾い集計";
            /// <summary>"接続先"</summary>
            public const string Item08 = "接続先";
            /// <summary>"配線"</summary>
            public const string Item09 = "配線";
            /// <summary>"電気属性"</summary>
            public const string Item10 = "電気属性";
            /// <summary>"識別情報"</summary>
            public const string Item11 = "識別情報";
            /// <summary>"イメージ"</summary>
            public const string Item12 = "イメージ";
            /// <summary>"カスタム["</summary>
            public const string Item13 = "カスタム[";

            /// <summary>"SPIDER+からの読み込み設定ファイルの保存に失敗しました。"</summary>
            public const string Error01 = "SPIDER+からの読み込み設定ファイルの保存に失敗しました。";
            /// <summary>"プロパティの読み込み設定ファイルの保存に失敗しました。"</summary>
            public const string Error02 = "プロパティの読み込み設定ファイルの保存に失敗しました。";

            /// <summary>"CheXからの読み込み設定ファイルの保存に失敗しました。"</summary>
            public const string Error03 = "CheXからの読み込み設定ファイルの保存に失敗しました。";
            /// <summary>"キーとなる項目を選択してください。"</summary>
            public const string Error04 = "キーとなる項目を選択してください。";
            /// <summary>"キーが重複しています。"</summary>
            public const string Error05 = "キーが重複しています。";

            /// <summary>"ANDPADからの読み込み設定ファイルの保存に失敗しました。"</summary>
            public const string Error06 = "ANDPADからの読み込み設定ファイルの保存に失敗しました。";
        }
        #endregion

        #region "CheXExport"
        /// <summary>
        /// 「CheXExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CheXExport
        {
            /// <summary>"CheX連携"</summary>
            public const string Text01 = "CheX連携";
            /// <summary>"カンマ区切りテキストファイル(*.csv)|*.csv"</summary>
            public const string Text02 = "カンマ区切りテキストファイル(*.csv)|*.csv";
            /// <summary>"CheX連携（"</summary>
            public const string Text03 = "CheX連携（";
            /// <summary>"Rebro CheX連携設定ファイル (*.RebroCheXExport)|*.RebroCheXExport"</summary>
            public const string Text04 = "Rebro CheX連携設定ファイル (*.RebroCheXExport)|*.RebroCheXExport";
        }
        #endregion

        #region "ANDPADExport"
        /// <summary>
        /// 「ANDPADExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ANDPADExport
        {
            /// <summary>"ANDPAD連携"</summary>
            public const string Text01 = "ANDPAD連携";
            /// <summary>"カンマ区切りテキストファイル(*.csv)|*.csv"</summary>
            public const string Text02 = "カンマ区切りテキストファイル(*.csv)|*.csv";
            /// <summary>"ANDPAD連携（"</summary>
            public const string Text03 = "ANDPAD連携（";
            /// <summary>"Rebro ANDPAD連携設定ファイル (*.RebroANDPADExport)|*.RebroANDPADExport"</summary>
            public const string Text04 = "Rebro ANDPAD連携設定ファイル (*.RebroANDPADExport)|*.RebroANDPADExport";
        }
        #endregion

        #region "RmcExport"
        /// <summary>
        /// 「RmcExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RmcExport
        {
            /// <summary>電気 / 電気配線</summary>
            public const string Text01 = "電気 / 電気配線";

            /// <summary>電気 / 配線管理(幹線)</summary>
            public const string Text02 = "電気 / 配線管理(幹線)";

            /// <summary>電気 / 配線管理(配線)</summary>
            public const string Text03 = "電気 / 配線管理(配線)";

            /// <summary>重複したGUIDの要素が既に出力されているので次の要素のStem仕様属性は出力されませんでした。要素ID=</summary>
            public const string WarningMessageForDuplicateGuid = "重複したGUIDの要素が既に出力されているので次の要素のStem仕様属性は出力されませんでした。要素ID=";

        }
        #endregion

        #region "FloorHeightSetting"
        /// <summary>
        /// 「FloorHeightSetting」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class FloorHeightSetting
        {
            /// <summary>"フロアファイル(*.RebroFloor)|*.RebroFloor"</summary>
            public const string Text01 = "フロアファイル(*.RebroFloor)|*.RebroFloor";
            /// <summary>"フロア情報の読み込み"</summary>
            public const string Text02 = "フロア情報の読み込み";
            /// <summary>"読み込みに失敗"</summary>
            public const string Text03 = "読み込みに失敗";
            /// <summary>"フロア"</summary>
            public const string Text04 = "フロア";
            /// <summary>"フロアファイルの保存"</summary>
            public const string Text05 = "フロアファイルの保存";
            /// <summary>"保存に失敗しました。"</summary>
            public const string Text06 = "保存に失敗しました。";
            /// <summary>"フロアの設定を「図面の初期値」に保存します。"</summary>
            public const string Text07 = "フロアの設定を「図面の初期値」に保存します。";
            /// <summary>"「図面の初期値」に保存する"</summary>
            public const string Text08 = "「図面の初期値」に保存する";
            /// <summary>"「図面の初期値」に保存中にエラーが発生しました。"</summary>
            public const string Text09 = "「図面の初期値」に保存中にエラーが発生しました。";
            /// <summary>"図面の初期値"</summary>
            public const string Text10 = "図面の初期値";
            /// <summary>"⇒"</summary>
            public const string Text11 = "⇒";
            /// <summary>"外部参照の設定で使用しているフロアの名称が変更したため、外部参照の設定を変更する必要があります。\n変更を行わなかった場合、外部参照要素のフロアは元のフロアで表示されます。"</summary>
            public const string Warning01 = "外部参照の設定で使用しているフロアの名称が変更したため、外部参照の設定を変更する必要があります。\n変更を行わなかった場合、外部参照要素のフロアは元のフロアで表示されます。";
            /// <summary>"基準フロアで使用されているため、削除できません。\n・要素の基準フロア\n・サイズ記入文字の基準フロア\n・外部参照の設定の基準フロア"</summary>
            public const string Error01 = "基準フロアで使用されているため、削除できません。\n・要素の基準フロア\n・サイズ記入文字の基準フロア\n・外部参照の設定の基準フロア";
        }
        #endregion

        #region "DeleteOfOverlapEntity"
        /// <summary>
        /// 「DeleteOfOverlapEntity」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DeleteOfOverlapEntity
        {
            /// <summary>"開始"</summary>
            public const string Text01 = "開始";
            /// <summary>"削除条件"</summary>
            public const string Text02 = "削除条件";
            /// <summary>"現在の図面"</summary>
            public const string Text03 = "現在の図面";
            /// <summary>"点"</summary>
            public const string Text04 = "点";
            /// <summary>"外部参照図面「"</summary>
            public const string Text05 = "外部参照図面「";
            /// <summary>"」"</summary>
            public const string Text06 = "」";
            /// <summary>"準備中"</summary>
            public const string Text07 = "準備中";
            /// <summary>"重複要素の削除"</summary>
            public const string Text08 = "重複要素の削除";
            /// <summary>"削除中"</summary>
            public const string Text09 = "削除中";

            /// <summary>"要素を選択して､[開始する]ボタンを押します"</summary>
            public const string Operation01 = "要素を選択して､[開始する]ボタンを押します";
            /// <summary>"[開始する]ボタンを押します"</summary>
            public const string Operation02 = "[開始する]ボタンを押します";

            /// <summary>
            /// Reads 'No duplicate elements were found.' It has no placeholder and no trailing line
            /// break, so it is complete as it stands. The other members of this class are labels
            /// such as start, delete conditions, current drawing, preparing and deleting, plus two
            /// prompts, and this is the one that reports an outcome.
            /// </summary>
            public const string Message01 = "重複要素が見つかりませんでした。";
        }
        #endregion

        #region "ExternalReferenceDialog"
        /// <summary>
        /// 「ExternalReferenceDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalReferenceDialog
        {
            /// <summary>"OK後に取り込みます"</summary>
            public const string Text01 = "OK後に取り込みます";
            /// <summary>"現在の図面に取り込み済み"</summary>
            public const string Text02 = "現在の図面に取り込み済み";
            /// <summary>"参照されていません"</summary>
            public const string Text03 = "参照されていません";
            /// <summary>"OK後に解除します"</summary>
            public const string Text04 = "OK後に解除します";
            /// <summary>"取り込んだ図面は表示されていません"</summary>
            public const string Text05 = "取り込んだ図面は表示されていません";
            /// <summary>"取り込み解除中"</summary>
            public const string Text06 = "取り込み解除中";
            /// <summary>"グループ名"</summary>
            public const string Text07 = "グループ名";
            /// <summary>"上書きする"</summary>
            public const string Text08 = "上書きする";
            /// <summary>"追加する"</summary>
            public const string Text09 = "追加する";
            /// <summary>"無視する"</summary>
            public const string Text10 = "無視する";

            /// <summary>"選択したフォルダに同名のファイルが既に存在します。\n上書きしますか？"</summary>
            public const string Query01 = "選択したフォルダに同名のファイルが既に存在します。\n上書きしますか？";
            /// <summary>グループを削除すると、グループに含まれる参照もすべて削除されます。\n削除してよろしいですか？</summary>
            public const string Query02 = "グループを削除すると、グループに含まれる参照もすべて削除されます。\n削除してよろしいですか？";
            /// <summary>同名の設定を上書きしますか？</summary>
            public const string Query03 = "同名の設定を上書きしますか？";
            /// <summary>外部参照の表示状態を上書きしますか？</summary>
            public const string Query04 = "外部参照の表示状態を上書きしますか？";

            /// <summary>"取り込んだファイルの保存"</summary>
            public const string Title01 = "取り込んだファイルの保存";
            /// <summary>"保存するフォルダを選択"</summary>
            public const string Title02 = "保存するフォルダを選択";
            /// <summary>"解除"</summary>
            public const string Title03 = "解除";
            /// <summary>"グループの追加"</summary>
            public const string Title04 = "グループの追加";
            /// <summary>"グループの削除"</summary>
            public const string Title05 = "グループの削除";
            /// <summary>"外部参照設定の読み込み"</summary>
            public const string Title06 = "外部参照設定の読み込み";
            /// <summary>"外部参照設定の保存"</summary>
            public const string Title07 = "外部参照設定の保存";

            /// <summary>"外部参照設定 - {0:yyMMdd}"</summary>
            public const string Format01 = "外部参照設定 - {0:yyMMdd}";
            /// <summary>"外部参照設定ファイル (*.RebroReference)|*.RebroReference"</summary>
            public const string Filter01 = "外部参照設定ファイル (*.RebroReference)|*.RebroReference";

            /// <summary>"保存ファイル({0})の作成ができません。"</summary>
            public const string Error01 = "保存ファイル({0})の作成ができません。";
            /// <summary>"入力されたグループ名は既に存在します。"</summary>
            public const string Error02 = "入力されたグループ名は既に存在します。";
            /// <summary>
            /// Reads: relative entries are included, so loading cannot be done in a new drawing;
            /// save the drawing first. The refusal rests on two conditions together: a relative
            /// path among the references, and a drawing that has no saved file yet. A relative path
            /// is resolved against a location, and the text asks for that location to exist first.
            /// ExternalProperty.Text08 holds the same text as its own constant, so an edit here
            /// does not reach it.
            /// </summary>
            public const string Error03 = "相対が含まれているため新規図面で読み込みはできません。図面を保存してから行ってください。";
            /// <summary>
            /// States the same condition as Error03, but for saving instead of loading. The two
            /// messages differ only in 読み込み (loading) versus 保存 (saving). ExternalProperty.Text09
            /// repeats this exact text as a separate constant, so keeping the wording aligned means
            /// changing both.
            /// </summary>
            public const string Error04 = "相対が含まれているため新規図面で保存はできません。図面を保存してから行ってください。";

            /// <summary>"ファイル"</summary>
            public const string SettingCategory = "ファイル";

            /// <summary>"外部参照ファイルの設定"</summary>
            public const string SettingPage = "外部参照ファイルの設定";
            /// <summary>"フロアが一致しないため、[読み込み設定]-[要素の基準フロアの変更]をリセットしました。"</summary>
            public const string Info01 = "フロアが一致しないため、[読み込み設定]-[要素の基準フロアの変更]をリセットしました。";
        }
        #endregion

        #region "ExternalReferenceRebSettingDialog"
        /// <summary>
        /// 「ExternalReferenceRebSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalReferenceRebSettingDialog
        {
            /// <summary>"元のフロアが選択されていません。"</summary>
            public const string Warning01 = "元のフロアが選択されていません。";
            /// <summary>"変更後のフロアが選択されていません。"</summary>
            public const string Warning02 = "変更後のフロアが選択されていません。";
        }
        #endregion

        #region "ExternalReferenceFloorSettingDialog"
        /// <summary>
        /// 「ExternalReferenceFloorSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalReferenceFloorSettingDialog
        {
            /// <summary>"元のフロア"</summary>
            public const string Text01 = "元のフロア";
            /// <summary>"変更後のフロア"</summary>
            public const string Text02 = "変更後のフロア";
            /// <summary>"変更後のフロアが選択されていません。"</summary>
            public const string Warning01 = "変更後のフロアが選択されていません。";
        }
        #endregion

        #region "ExternalReference"
        /// <summary>
        /// 「ExternalReference」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalReference
        {
            /// <summary>"絶対"</summary>
            public const string Text01 = "絶対";
            /// <summary>"相対"</summary>
            public const string Text02 = "相対";
            /// <summary>"参照中"</summary>
            public const string Text03 = "参照中";
            /// <summary>"OK後に参照を更新します"</summary>
            public const string Text04 = "OK後に参照を更新します";
            /// <summary>"参照を解除します"</summary>
            public const string Text05 = "参照を解除します";
            /// <summary>"参照されていません"</summary>
            public const string Text06 = "参照されていません";
            /// <summary>"すべての図面 (*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip)|*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip|"</summary>
            public const string Text07 = "すべての図面 (*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip)|*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip|";
            /// <summary>"図面ファイル (*.reb)|*.reb|"</summary>
            public const string Text08 = "図面ファイル (*.reb)|*.reb|";
            /// <summary>"AutoCADファイル (*.dwg;*.dxf)|*.dwg;*.dxf|"</summary>
            public const string Text09 = "AutoCADファイル (*.dwg;*.dxf)|*.dwg;*.dxf|";
            /// <summary>"JWWファイル (*.jww)|*.jww|"</summary>
            public const string Text10 = "JWWファイル (*.jww)|*.jww|";
            /// <summary>"参照ファイルの追加"</summary>
            public const string Text11 = "参照ファイルの追加";
            /// <summary>"（同じフォルダ）"</summary>
            public const string Text12 = "（同じフォルダ）";
            /// <summary>"設定"</summary>
            public const string Text13 = "設定";
            /// <summary>"AutoCADファイル (*.dxf)|*dxf"</summary>
            public const string Text14 = "AutoCADファイル (*.dxf)|*dxf";
            /// <summary>"AutoCADファイル (*.dwg)|*dwg"</summary>
            public const string Text15 = "AutoCADファイル (*.dwg)|*dwg";
            /// <summary>"図面ファイル (*.reb)|*.reb"</summary>
            public const string Text16 = "図面ファイル (*.reb)|*.reb";
            /// <summary>"参照ファイルの変更"</summary>
            public const string Text17 = "参照ファイルの変更";
            /// <summary>"元図面の色"</summary>
            public const string Text18 = "元図面の色";
            /// <summary>"平面図"</summary>
            public const string Text19 = "平面図";
            /// <summary>"基準点を変更します。"</summary>
            public const string Text20 = "基準点を変更します。";
            /// <summary>"基準点の変更"</summary>
            public const string Text21 = "基準点の変更";
            /// <summary>"基準点の変更をキャンセル"</summary>
            public const string Text22 = "基準点の変更をキャンセル";
            /// <summary>"外部参照図面"</summary>
            public const string Text23 = "外部参照図面";
            /// <summary>"（パスが長すぎます）"</summary>
            public const string Text24 = "（パスが長すぎます）";
            /// <summary>"取り込み中"</summary>
            public const string Text25 = "取り込み中";
            /// <summary>"JWWファイル (*.jww)|*.jww"</summary>
            public const string Text26 = "JWWファイル (*.jww)|*.jww";
            /// <summary>"IFCファイル (*.ifc;*.ifczip)|*.ifc;*.ifczip"</summary>
            public const string Text27 = "IFCファイル (*.ifc;*.ifczip)|*.ifc;*.ifczip";
            /// <summary>"IFCファイル (*.ifc)|*.ifc"</summary>
            public const string Text28 = "IFCファイル (*.ifc)|*.ifc";
            /// <summary>"IFCファイル (*.ifczip)|*.ifczip"</summary>
            public const string Text29 = "IFCファイル (*.ifczip)|*.ifczip";

            /// <summary>
            /// Reads 'All drawings' followed by an extension list that includes *.areb. Text07
            /// carries both halves of a filter, description and patterns, with a trailing '|'. This
            /// constant and the ones down to Text42 hold only the description half. The .NET
            /// FileDialog.Filter format expects description|pattern pairs, so a '|' and a pattern
            /// list must be added before the text is a usable filter. A lone description gives an
            /// odd number of parts, which the Filter setter rejects.
            /// </summary>
            public const string Text30 = "すべての図面 (*.areb;*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip)";
            /// <summary>
            /// Reads 'Drawing files (*.areb;*.reb)'. It widens Text33's single extension to two, in
            /// the same way Text30 widens Text32: in each pair, one description lists *.areb and
            /// the other does not.
            /// </summary>
            public const string Text31 = "図面ファイル (*.areb;*.reb)";
            /// <summary>
            /// Reads 'All drawings' without *.areb. Its text matches the description half of Text07
            /// character for character. Changing the extensions listed here without changing Text07
            /// would let the two disagree.
            /// </summary>
            public const string Text32 = "すべての図面 (*.reb;*.dwg;*.dxf;*.jww;*.ifc;*.ifczip)";
            /// <summary>
            /// Reads 'Drawing files (*.reb)', the description half of Text08 and Text16 without any
            /// pattern.
            /// </summary>
            public const string Text33 = "図面ファイル (*.reb)";
            /// <summary>
            /// Description for the dwg/dxf pair, the same text as the first half of Text09. The
            /// extensions inside the parentheses are display text only. Matching uses whatever
            /// pattern list follows a '|', so the two can drift apart without any error.
            /// </summary>
            public const string Text34 = "AutoCADファイル (*.dwg;*.dxf)";
            /// <summary>
            /// Description for *.jww, matching the first half of Text10 and Text26. Text10 ends in
            /// '|', Text26 does not, and this constant has no '|' at all, so three forms of the
            /// same filter exist side by side.
            /// </summary>
            public const string Text35 = "JWWファイル (*.jww)";
            /// <summary>
            /// Description covering both *.ifc and *.ifczip, the first half of Text27. Text40 and
            /// Text41 split it into one extension each.
            /// </summary>
            public const string Text36 = "IFCファイル (*.ifc;*.ifczip)";
            /// <summary>
            /// Description for *.dxf alone, the same text as the first half of Text14.
            /// </summary>
            public const string Text37 = "AutoCADファイル (*.dxf)";
            /// <summary>
            /// Description for *.dwg alone, the same text as the first half of Text15.
            /// </summary>
            public const string Text38 = "AutoCADファイル (*.dwg)";
            /// <summary>
            /// Description for *.ifc alone, the first half of Text28. The member names jump from
            /// Text38 to Text40, but members are reached by name, so the skipped number has no
            /// effect.
            /// </summary>
            public const string Text40 = "IFCファイル (*.ifc)";
            /// <summary>
            /// Description for *.ifczip alone, the first half of Text29. Together with Text40 it
            /// splits Text36 into its two extensions.
            /// </summary>
            public const string Text41 = "IFCファイル (*.ifczip)";
            /// <summary>
            /// Description for *.areb alone. Text44 below is the complete description|pattern pair
            /// built on this same description.
            /// </summary>
            public const string Text42 = "図面ファイル (*.areb)";
            /// <summary>
            /// Reads 'File ID', a plain label set among the filter texts, with no extension or '|'
            /// in it.
            /// </summary>
            public const string Text43 = "ファイルID";
            /// <summary>
            /// The complete filter for *.areb: description, '|', pattern. It is the counterpart of
            /// Text16 for *.reb. It has no trailing separator, unlike Text08, so joining it after
            /// or before another filter needs a '|' between the two.
            /// </summary>
            public const string Text44 = "図面ファイル (*.areb)|*.areb";
            /// <summary>
            /// Reads: the file name contains characters that cannot be used; check the file name
            /// and enter it again. Messages 01 to 09 each name the field to correct (file name or
            /// path name) and what to do next. This one and Message05 differ only in whether the
            /// file name or the path holds the bad characters.
            /// </summary>
            public const string Message01 = "ファイル名に使用できない文字が含まれています。\nファイル名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: the extension cannot be changed; check the file name and enter it again. It
            /// states a renaming rule: the entered name may change, but the extension must stay the
            /// same. DocumentPropertyCreate.Error04 carries the identical text as a separate
            /// constant.
            /// </summary>
            public const string Message02 = "拡張子を変更することはできません。\nファイル名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: file not found; check the file name and enter it again. Message07 has the
            /// same first sentence but asks the user to check the path name instead. The two differ
            /// only in which input the user is told to look at.
            /// </summary>
            public const string Message03 = "ファイルが見つかりません。\nファイル名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: the file name is already in use, and the same file name cannot be given even
            /// when the path differs; change it and enter it again. The rule in the text is that
            /// names must be unique by file name alone, so folder1\x.reb and folder2\x.reb would
            /// clash. Message08 states the same rule but ends with 'then add' instead of 'enter
            /// again'.
            /// </summary>
            public const string Message04 = "指定されたファイル名は既に使用されています。\nパスが違う場合でも同じファイル名は指定できません。\nファイル名を変更してから再度入力を行ってください。";
            /// <summary>
            /// Reads: the path name contains characters that cannot be used; check the path name
            /// and enter it again. It is the path-side twin of Message01.
            /// </summary>
            public const string Message05 = "パス名に使用できない文字が含まれています。\nパス名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: path not found; check the path name and enter it again. It speaks of the path
            /// itself not existing, while Message07 speaks of the file not existing under a given
            /// path.
            /// </summary>
            public const string Message06 = "パスが見つかりません。\nパス名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: file not found; check the path name and enter it again. Its first sentence is
            /// shared with Message03, and its second sentence is shared with Message06.
            /// </summary>
            public const string Message07 = "ファイルが見つかりません。\nパス名を確認して再度入力を行ってください。";
            /// <summary>
            /// States the same rule as Message04: file names must be unique even across different
            /// paths. Its closing instruction is to change the name and then add, so it fits the
            /// add step rather than re-entering an existing entry.
            /// </summary>
            public const string Message08 = "指定されたファイル名は既に使用されています。\nパスが違う場合でも同じファイル名は指定できません。\nファイル名を変更してから追加を行ってください。";
            /// <summary>
            /// Reads: the path name is invalid; check the path name and enter it again. It is
            /// broader than Message05, which names invalid characters as the cause; this text gives
            /// no cause at all.
            /// </summary>
            public const string Message09 = "パス名が無効です。\nパス名を確認して再度入力を行ってください。";
            /// <summary>
            /// Reads: this URL is not supported. The same sentence also exists as
            /// ExternalProperty.Error10 and DocumentPropertyCreate.Message04, and each copy is its
            /// own constant.
            /// </summary>
            public const string Message10 = "このURLには対応していません。";
            /// <summary>
            /// Reads: the file's information could not be obtained. It matches
            /// ExternalProperty.Error11 and DocumentPropertyCreate.Message05 word for word. Like
            /// Message10, it has no closing 'check and enter again' sentence, unlike Message01 to
            /// Message09.
            /// </summary>
            public const string Message11 = "ファイルの情報を取得できませんでした。";
            /// <summary>"外部参照の設定を行います"</summary>
            public const string Operation01 = "外部参照の設定を行います";
            /// <summary>移動量を指定します</summary>
            public const string Operation02 = "移動量を指定します";
            /// <summary>基準座標を指定してください</summary>
            public const string Operation03 = "基準座標を指定してください";
        }
        #endregion

        #region "FileSaveWithEmbeddedReferences"
        /// <summary>
        /// 「FileSaveWithEmbeddedReferences」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class FileSaveWithEmbeddedReferences
        {
            /// <summary>"図面の取り込みに失敗しました。"</summary>
            public const string Error01 = "図面の取り込みに失敗しました。";
            /// <summary>"外部参照がありません。"</summary>
            public const string Error02 = "外部参照がありません。";
        }
        #endregion

        #region "CustomPropertyCreateDialog"
        /// <summary>
        /// 「CustomPropertyCreateDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyCreateDialog 
        {
            /// <summary>"1,000 (四捨五入)"</summary>
            public const string Text01 = "1,000 (四捨五入)";
            /// <summary>"1,000.1 (四捨五入)"</summary>
            public const string Text02 = "1,000.1 (四捨五入)";
            /// <summary>"1,000.01 (四捨五入)"</summary>
            public const string Text03 = "1,000.01 (四捨五入)";
            /// <summary>"1,000.001 (四捨五入)"</summary>
            public const string Text04 = "1,000.001 (四捨五入)";
            /// <summary>"1,000.0001 (四捨五入)"</summary>
            public const string Text05 = "1,000.0001 (四捨五入)";

            /// <summary>"1,000 (切上げ)"</summary>
            public const string Text06 = "1,000 (切上げ)";
            /// <summary>"1,000.1 (切上げ)"</summary>
            public const string Text07 = "1,000.1 (切上げ)";
            /// <summary>"1,000.01 (切上げ)"</summary>
            public const string Text08 = "1,000.01 (切上げ)";
            /// <summary>"1,000.001 (切上げ)"</summary>
            public const string Text09 = "1,000.001 (切上げ)";
            /// <summary>"1,000.0001 (切上げ)"</summary>
            public const string Text10 = "1,000.0001 (切上げ)";

            /// <summary>"1,000 (切捨て)"</summary>
            public const string Text11 = "1,000 (切捨て)";
            /// <summary>"1,000.1 (切捨て)"</summary>
            public const string Text12 = "1,000.1 (切捨て)";
            /// <summary>"1,000.01 (切捨て)"</summary>
            public const string Text13 = "1,000.01 (切捨て)";
            /// <summary>"1,000.001 (切捨て)"</summary>
            public const string Text14 = "1,000.001 (切捨て)";
            /// <summary>"1,000.0001 (切捨て)"</summary>
            public const string Text15 = "1,000.0001 (切捨て)";

            /// <summary>"項目を追加"</summary>
            public const string Text16 = "項目を追加";

            /// <summary>"計算式を入力してください。"</summary>
            public const string Message01 = "計算式を入力してください。";

            /// <summary>"不正な計算式です。"</summary>
            public const string Message02 = "不正な計算式です。";
        }
        #endregion

        #region "CustomPropertyNumberTargetPanel"
        /// <summary>
        /// 「CustomPropertyNumberTargetPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberTargetPanel
        {
            /// <summary>"項目"</summary>
            public const string Text01 = "項目";
        }
        #endregion

        #region "CustomPropertyNumberPanel"
        /// <summary>
        /// 「CustomPropertyNumberPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberPanel
        {
            /// <summary>"番号"</summary>
            public const string Text01 = "番号";
            /// <summary>"1,2,3"</summary>
            public const string Text02 = "1,2,3";
            /// <summary>"a,b,c"</summary>
            public const string Text03 = "a,b,c";
            /// <summary>"A,B,C"</summary>
            public const string Text04 = "A,B,C";
        }
        #endregion

        #region "CustomPropertyNumberMethodPanel"
        /// <summary>
        /// 「CustomPropertyNumberMethodPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberMethodPanel
        {
            /// <summary>"方法"</summary>
            public const string Text01 = "方法";
        }
        #endregion

        #region "CustomPropertyNumberOrderPanel"
        /// <summary>
        /// 「CustomPropertyNumberOrderPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberOrderPanel
        {
            /// <summary>"順序"</summary>
            public const string Text01 = "順序";
            /// <summary>"横方向"</summary>
            public const string Text02 = "横方向";
            /// <summary>"縦方向"</summary>
            public const string Text03 = "縦方向";
        }
        #endregion

        #region "CustomPropertyNumberTargetEntityDialog"
        /// <summary>
        /// 「CustomPropertyNumberTargetEntityDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberTargetEntityDialog
        {
            /// <summary>"対象要素が設定されていません。"</summary>
            public const string Error01 = "対象要素が設定されていません。";
        }
        #endregion

        #region "CustomPropertyNumberTargetFilterDialog"
        /// <summary>
        /// 「CustomPropertyNumberTargetFilterDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumberTargetFilterDialog
        {
            /// <summary>"項目が未登録の要素"</summary>
            public const string Text01 = "項目が未登録の要素";
            /// <summary>"未設定"</summary>
            public const string Text02 = "未設定";
        }
        #endregion

        #region "CustomPropertyNumber"
        /// <summary>
        /// 「CustomPropertyNumber」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyNumber
        {
            /// <summary>"番号を設定する要素を選択します。"</summary>
            public const string Operation01 = "番号を設定する要素を選択します。";
            /// <summary>
            /// カスタムプロパティの項目を追加してください。
            /// </summary>
            public const string Error01 = "カスタムプロパティの項目を追加してください。";
        }

        #endregion

        #region "SectionViewMarkCreate"

        /// <summary>
        /// 「SectionViewMarkCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class SectionViewMarkCreate
        {
            /// <summary>"断面図記号を作図するビューを選択します"</summary>
            public const string OperationMessage01 = "断面図記号を作図するビューを選択します";
            /// <summary>"サイズ"</summary>
            public const string Panel01 = "サイズ";
            /// <summary>"文字の書式"</summary>
            public const string Panel02 = "文字の書式";
            /// <summary>"平面ビューを選択してください。"</summary>
            public const string ErrorMessage01 = "平面ビューを選択してください。";
            /// <summary>"選択したビューには既に断面図記号が作図されています。"</summary>
            public const string ErrorMessage02 = "選択したビューには既に断面図記号が作図されています。";
        }

        #endregion


        #region "PartsSearch"
        /// <summary>
        /// 「PartsSearch」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PartsSearch
        {
            /// <summary>"要素名"</summary>
            public const string SearchText01 = "要素名";
        }

        #endregion


        #region "LayoutCreateInfosPanel"
        /// <summary>
        /// 「LayoutCreateInfosPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayoutCreateInfosPanel
        {
            /// <summary>"共有の設定"</summary>
            public const string Text01 = "共有の設定";
            /// <summary>"未設定"</summary>
            public const string Text02 = "未設定";
            /// <summary>"空のレイアウト"</summary>
            public const string Text03 = "空のレイアウト";
            /// <summary>"グループの編集"</summary>
            public const string Text04 = "グループの編集";
            /// <summary>"グループの削除"</summary>
            public const string Text05 = "グループの削除";
            /// <summary>"レイアウトセットの追加"</summary>
            public const string Text06 = "レイアウトセットの追加";
            /// <summary>"セット名"</summary>
            public const string Text07 = "セット名";
            /// <summary>"レイアウトセットの複写"</summary>
            public const string Text08 = "レイアウトセットの複写";
            /// <summary>"レイアウトセット名の変更"</summary>
            public const string Text09 = "レイアウトセット名の変更";
            /// <summary>"レイアウトセットの削除"</summary>
            public const string Text10 = "レイアウトセットの削除";
            /// <summary>"レイアウトセットファイル (*.RebroLayoutSet)|*.RebroLayoutSet"</summary>
            public const string Text11 = "レイアウトセットファイル (*.RebroLayoutSet)|*.RebroLayoutSet";
            /// <summary>"レイアウトセットの読み込み"</summary>
            public const string Text12 = "レイアウトセットの読み込み";
            /// <summary>"レイアウトセット"</summary>
            public const string Text13 = "レイアウトセット";
            /// <summary>"レイアウトセットの保存"</summary>
            public const string Text14 = "レイアウトセットの保存";
            /// <summary>"、"</summary>
            public const string Text15 = "、";
            /// <summary>"ファイルの保存"</summary>
            public const string Text16 = "ファイルの保存";
            /// <summary>"なし"</summary>
            public const string Text17 = "なし";
            /// <summary>"レイアウトの設定"</summary>
            public const string Text18 = "レイアウトの設定";

            /// <summary>"未設定のグループは、レイアウトが存在すると削除できません。レイアウトを別のグループに移動してから削除してください。"</summary>
            public const string Message01 = "未設定のグループは、レイアウトが存在すると削除できません。レイアウトを別のグループに移動してから削除してください。";
            /// <summary>"指定されたグループに属しているレイアウトは未設定のグループになります。"</summary>
            public const string Message02 = "指定されたグループに属しているレイアウトは未設定のグループになります。";
            /// <summary>"現在のレイアウトセットを削除します。よろしいですか"</summary>
            public const string Message03 = "現在のレイアウトセットを削除します。よろしいですか";
            /// <summary>"[レイアウト集]\n"</summary>
            public const string Message04 = "[レイアウト集]\n";
            /// <summary>"[図枠集]\n"</summary>
            public const string Message05 = "[図枠集]\n";
            /// <summary>"レイアウトセットファイルから以下の"</summary>
            public const string Message06 = "レイアウトセットファイルから以下の";
            /// <summary>"レイアウト集"</summary>
            public const string Message07 = "レイアウト集";
            /// <summary>"と"</summary>
            public const string Message08 = "と";
            /// <summary>"図枠集"</summary>
            public const string Message09 = "図枠集";
            /// <summary>"を追加しました。\n追加されたデータは設定ダイアログをキャンセルしても残ります。\n"</summary>
            public const string Message10 = "を追加しました。\n追加されたデータは設定ダイアログをキャンセルしても残ります。\n";

            /// <summary>"参照しているレイアウトが既に存在しません。\n設定を共有している場合、他のユーザーによってレイアウト集が変更されている可能性があります。"</summary>
            public const string Error01 = "参照しているレイアウトが既に存在しません。\n設定を共有している場合、他のユーザーによってレイアウト集が変更されている可能性があります。";
            /// <summary>"参照している図枠が既に存在しません。\n設定を共有している場合、他のユーザーによって図枠集が変更されている可能性があります。"</summary>
            public const string Error02 = "参照している図枠が既に存在しません。\n設定を共有している場合、他のユーザーによって図枠集が変更されている可能性があります。";
        }
        #endregion

        #region "LayoutMove"
        /// <summary>
        /// 「LayoutMove」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayoutMove
        {
            /// <summary>
            /// 用紙を移動します。
            /// </summary>
            public const string ToolTipText01 = "用紙を移動します。";

            /// <summary>
            /// 移動元となる基準点と移動先を指定します。
            /// </summary>
            public const string Operation01 = "移動元となる基準点と移動先を指定します。";

            /// <summary>
            /// 移動先を指定します。
            /// </summary>
            public const string Operation02 = "移動先を指定します。";
        }
        #endregion

        #region "DiffuserList"
        /// <summary>
        /// 「DiffuserList」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DiffuserList
        {
            /// <summary>
            /// 内容を更新する制気口リストを指定します
            /// </summary>
            public const string Operation01 = "内容を更新する制気口リストを指定します";

        }
        #endregion

        #region "DiffuserListEditAirVolume"
        /// <summary>
        /// 「DiffuserListEditAirVolume」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DiffuserListEditAirVolume
        {
            /// <summary>
            /// 風量を変更する表のセルを指定します。
            /// </summary>
            public const string Operation01 = "風量を変更する表のセルを指定します。";
            /// <summary>
            /// 風量を数値で入力してください。
            /// </summary>
            public const string Operation02 = "風量を数値で入力してください。";


        }
        #endregion

        #region "DiffuserListRelink"
        /// <summary>
        /// 「DiffuserListRelink」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DiffuserListRelink
        {
            /// <summary>
            /// 制気口リストにリンクする制気口を選択します。選択解除するとリンクから外れます。
            /// </summary>
            public const string Operation01 = "制気口リストにリンクする制気口を選択します。選択解除するとリンクから外れます。";
        }
        #endregion

        #region "InterferenceCreate"
        /// <summary>
        /// 「InterferenceCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class InterferenceCreate
        {
            /// <summary>"干渉位置"</summary>
            public const string Text01 = "干渉位置";
            /// <summary>"干渉検査"</summary>
            public const string Text02 = "干渉検査";
            /// <summary>"干渉位置(離隔距離)"</summary>
            public const string Text03 = "干渉位置(離隔距離)";
            /// <summary>"再干渉検査"</summary>
            public const string Text04 = "再干渉検査";
            /// <summary>"干渉検査をします"</summary>
            public const string Operation01 = "干渉検査をします";
            /// <summary>"干渉検査に失敗しました"</summary>
            public const string Error01 = "干渉検査に失敗しました";
            /// <summary>
            /// EntityInfo::CategoryTypesに\n設定されていないカテゴリです\n
            /// </summary>
            public const string Error02 = "EntityInfo::CategoryTypesに\n設定されていないカテゴリです\n";
        }
        #endregion

        #region "InterferenceAvoiding"
        /// <summary>
        /// 「InterferenceAvoiding」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class InterferenceAvoiding
        {
            /// <summary>
            /// エラーメッセージ書式日本語文字列（移動不可能な用途のとき）
            /// </summary>
            public const string ErrorMessageDisabledPurpose = "[{0}]は、移動可能な用途ではありません。";

            /// <summary>
            /// エラーメッセージ日本語文字列（ルートが斜めの場合）
            /// </summary>
            public const string ErrorMessageTiltedRoute = "勾配がかかったルートは移動できません。";

            /// <summary>
            /// エラーメッセージ日本語文字列（原因不明の失敗）
            /// </summary>
            public const string ErrorMessageUnknown = "不明なエラーが発生しました。";

            /// <summary>
            /// エラーメッセージ日本語文字列（選択部材がモジュールの場合）
            /// </summary>
            public const string ErrorMessageModule = "配管モジュールは移動できません。";

            /// <summary>
            /// エラーメッセージ日本語文字列（選択部材が外部参照の場合）
            /// </summary>
            public const string ErrorMessageExternal = "外部参照のルートは移動できません。";
        }
        #endregion

        #region "LightingEquipmentFigureCreate"
        /// <summary>
        /// 「LightingEquipmentFigureCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LightingEquipmentFigureCreate
        {
            /// <summary>"基準点の変更"</summary>
            public const string Text01 = "基準点の変更";
            /// <summary>"基準点のリセット"</summary>
            public const string Text02 = "基準点のリセット";

            /// <summary>"作図方法"</summary>
            public const string Text03 = "作図方法";
        }
        #endregion

        #region "Marker"
        /// <summary>
        /// 「Marker」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class Marker
        {
            /// <summary>図面マーカー(ピン)</summary>
            public const string Text01 = "図面マーカー(ピン)";
            /// <summary>図面マーカー(雲)</summary>
            public const string Text02 = "図面マーカー(雲)";
            /// <summary>図面マーカー(文字)</summary>
            public const string Text03 = "図面マーカー(文字)";
            /// <summary>図面マーカー(矢印)</summary>
            public const string Text04 = "図面マーカー(矢印)";
            /// <summary>分類名</summary>
            public const string Text05 = "分類名";
            /// <summary>分類の追加</summary>
            public const string Text06 = "分類の追加";
            /// <summary>図面マーカー</summary>
            public const string Text07 = "図面マーカー";
            /// <summary>分類の複写</summary>
            public const string Text08 = "分類の複写";
            /// <summary>分類名の変更</summary>
            public const string Text09 = "分類名の変更";
            /// <summary>分類の並び替え</summary>
            public const string Text10 = "分類の並び替え";
            /// <summary>分類の削除</summary>
            public const string Text11 = "分類の削除";
            /// <summary>ファイルの読み込みに失敗しました。({0})</summary>
            public const string Error01 = "ファイルの読み込みに失敗しました。({0})";
            /// <summary>ファイルの保存に失敗しました。({0})</summary>
            public const string Error02 = "ファイルの保存に失敗しました。({0})";
            /// <summary>ユーザー情報を入力してください。</summary>
            public const string Error03 = "ユーザー情報を入力してください。";
            /// <summary>図面マーカーに設定されているシーンが見つからなかったため、表示できませんでした。</summary>
            public const string Error04 = "図面マーカーに設定されているシーンが見つからなかったため、表示できませんでした。";
            /// <summary>分類を削除しますか？\n削除すると分類に登録されている図面マーカーも削除されます。</summary>
            public const string Warning01 = "分類を削除しますか？\n削除すると分類に登録されている図面マーカーも削除されます。";
        }
        #endregion

        #region "MarkerBulkPlacementPanel"
        /// <summary>
        /// 「MarkerBulkPlacementPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class MarkerBulkPlacementPanel
        {
            /// <summary>開始</summary>
            public const string Text01 = "開始";
        }
        #endregion

        #region "MarkerBulkPlacementOrderPanel"
        /// <summary>
        /// 「MarkerBulkPlacementOrderPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class MarkerBulkPlacementOrderPanel
        {
            /// <summary>順序</summary>
            public const string Text01 = "順序";
            /// <summary>横方向</summary>
            public const string Text02 = "横方向";
            /// <summary>縦方向</summary>
            public const string Text03 = "縦方向";
        }
        #endregion

        #region "MarkerBulkPlacementSettingDialog"
        /// <summary>
        /// 「MarkerBulkPlacementSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class MarkerBulkPlacementSettingDialog
        {
            /// <summary>開始</summary>
            public const string Text01 = "開始";
            /// <summary>名称</summary>
            public const string Text02 = "名称";
            /// <summary>基準フロア</summary>
            public const string Text03 = "基準フロア";
            /// <summary>レイヤー</summary>
            public const string Text04 = "レイヤー";
            /// <summary>分類が入力されていません。</summary>
            public const string Error01 = "分類が入力されていません。";
            /// <summary>タブが入力されていません。</summary>
            public const string Error02 = "タブが入力されていません。";
            /// <summary>{0}に'{1}'は使用できません。</summary>
            public const string Error03 = "{0}に'{1}'は使用できません。";
        }
        #endregion

        #region "MarkerBulkPlacement"
        /// <summary>
        /// 「MarkerBulkPlacement」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class MarkerBulkPlacement
        {
            /// <summary>図面マーカーの一括追加</summary>
            public const string Text01 = "図面マーカーの一括追加";
            /// <summary>図面マーカーを{0}個追加しました。</summary>
            public const string Text02 = "図面マーカーを{0}個追加しました。";
            /// <summary>処理を中止しました。</summary>
            public const string Text03 = "処理を中止しました。";
            /// <summary>[開始する]ボタンを押して、図面全体に図面マーカーを一括追加します。</summary>
            public const string Operation01 = "[開始する]ボタンを押して、図面全体に図面マーカーを一括追加します。";
            /// <summary>[開始する]ボタンを押して、カレントビューに図面マーカーを一括追加します。</summary>
            public const string Operation02 = "[開始する]ボタンを押して、カレントビューに図面マーカーを一括追加します。";
            /// <summary>対象要素を選択し、[開始する]ボタンを押します。選択した要素内で図面マーカーを一括追加します。</summary>
            public const string Operation03 = "対象要素を選択し、[開始する]ボタンを押します。選択した要素内で図面マーカーを一括追加します。";
            /// <summary>プロパティが選択されていません。</summary>
            public const string Error01 = "プロパティが選択されていません。";
            /// <summary>図面マーカーの一括追加ができませんでした。\r\n追加する対象の要素が見つかりません。\r\n配置対象を確認してください。</summary>
            public const string Error02 = "図面マーカーの一括追加ができませんでした。\r\n追加する対象の要素が見つかりません。\r\n配置対象を確認してください。";
        }
        #endregion

        #region "DradaVanExport"
        /// <summary>
        /// 「DradaVanExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DradaVanExport
        {
            /// <summary>"[開始する]ボタンを押します。"</summary>
            public const string OperationMessage01 = "[開始する]ボタンを押します。";
            /// <summary>"冷媒系統を選択して、[開始する]ボタンを押します。"</summary>
            public const string OperationMessage02 = "冷媒系統を選択して、[開始する]ボタンを押します。";
            /// <summary>"対象範囲"</summary>
            public const string RibbonCaption01 = "対象範囲";
            /// <summary>"連携ファイルを保存"</summary>
            public const string DlgTitle01 = "連携ファイルを保存";
            /// <summary>"Microsoft Excelファイル"</summary>
            public const string DlgFilterText01 = "Microsoft Excelファイル";
            /// <summary>"空調-室情報"</summary>
            public const string Sheet01 = "空調-室情報";
            /// <summary>"換気-室情報"</summary>
            public const string Sheet02 = "換気-室情報";
            /// <summary>"冷媒配管"</summary>
            public const string Text01 = "冷媒配管";
            /// <summary>"Excelファイルを出力しました。"</summary>
            public const string Message01 = "Excelファイルを出力しました。";
            /// <summary>"アドインの追加を行ってください。"</summary>
            public const string Error01 = "アドインの追加を行ってください。";
            /// <summary>"テンプレートファイルのオープンに失敗しました。"</summary>
            public const string Error02 = "テンプレートファイルのオープンに失敗しました。";
            /// <summary>"Excelの書き込みに失敗しました。"</summary>
            public const string Error03 = "Excelの書き込みに失敗しました。";
            /// <summary>"Excelの保存に失敗しました。: {0}"</summary>
            public const string Error04 = "Excelの保存に失敗しました。: {0}";
            /// <summary>"出力する系統がありません。"</summary>
            public const string Error05 = "出力する系統がありません。";
            /// <summary>"「{0}」系統は出力できませんでした。GUIDが{1}より先に室内機がつながっていません。"</summary>
            public const string Format01 = "「{0}」系統は出力できませんでした。GUIDが{1}より先に室内機がつながっていません。";
        }
        #endregion

        #region "OptionLayersInitialSetting"
        /// <summary>
        /// 「OptionLayersInitialSetting」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class OptionLayersInitialSetting
        {
            /// <summary>"レイヤーの初期値ファイル (*.RebroLayersInitialSetting)|*.RebroLayersInitialSetting"</summary>
            public const string Text01 = "レイヤーの初期値ファイル (*.RebroLayersInitialSetting)|*.RebroLayersInitialSetting";
            /// <summary>"レイヤーの初期値の読み込み"</summary>
            public const string Text02 = "レイヤーの初期値の読み込み";
            /// <summary>"ファイルの読み込み"</summary>
            public const string Text03 = "ファイルの読み込み";
            /// <summary>"ファイルに保存"</summary>
            public const string Text04 = "ファイルに保存";
            /// <summary>"レイヤーの初期値"</summary>
            public const string Text05 = "レイヤーの初期値";
            /// <summary>"レイヤーの初期値の保存"</summary>
            public const string Text06 = "レイヤーの初期値の保存";
            /// <summary>"「図面の初期値」から読み込む"</summary>
            public const string Text07 = "「図面の初期値」から読み込む";
            /// <summary>"「図面の初期値」に保存する"</summary>
            public const string Text08 = "「図面の初期値」に保存する";
            /// <summary>"レイヤー前回値のリセット"</summary>
            public const string Text09 = "レイヤー前回値のリセット";
            /// <summary>レイヤーの初期値の設定を「図面の初期値」から読み込みます。</summary>
            public const string Message01 = "レイヤーの初期値の設定を「図面の初期値」から読み込みます。";
            /// <summary>レイヤーの初期値の設定を「図面の初期値」に保存します。</summary>
            public const string Message02 = "レイヤーの初期値の設定を「図面の初期値」に保存します。";
            /// <summary>レイヤーの前回値をリセットしますか？</summary>
            public const string Message03 = "レイヤーの前回値をリセットしますか？";
            /// <summary>ファイルの読み込みに失敗しました。</summary>
            public const string Error01 = "ファイルの読み込みに失敗しました。";
            /// <summary>ファイルの保存に失敗しました。</summary>
            public const string Error02 = "ファイルの保存に失敗しました。";
            /// <summary>「図面の初期値」から読み込み中にエラーが発生しました。</summary>
            public const string Error03 = "「図面の初期値」から読み込み中にエラーが発生しました。";
            /// <summary>「図面の初期値」に保存中にエラーが発生しました。</summary>
            public const string Error04 = "「図面の初期値」に保存中にエラーが発生しました。";
        }
        #endregion

        #region "LayersSetting"
        /// <summary>
        /// 「LayersSetting」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LayersSetting
        {
            /// <summary>"レイヤー名"</summary>
            public const string Text01 = "レイヤー名";
            /// <summary>"外部参照ファイル名"</summary>
            public const string Text02 = "外部参照ファイル名";
            /// <summary>"フロア"</summary>
            public const string Text03 = "フロア";
            /// <summary>"グループ"</summary>
            public const string Text04 = "グループ";
            /// <summary>"汎用"</summary>
            public const string Text05 = "汎用";
            /// <summary>"建築"</summary>
            public const string Text06 = "建築";
            /// <summary>"設備"</summary>
            public const string Text07 = "設備";
            /// <summary>"(既存のレイアウトは、選択したレイアウト以外が非表示になります)"</summary>
            public const string Text08 = "(既存のレイアウトは、選択したレイアウト以外が非表示になります)";
            /// <summary>"削除"</summary>
            public const string Text09 = "削除";
            /// <summary>"移動"</summary>
            public const string Text10 = "移動";
            /// <summary>"      －ダクト"</summary>
            public const string Text11 = "      －ダクト";
            /// <summary>"      －消火"</summary>
            public const string Text12 = "      －消火";
            /// <summary>"      －ガス"</summary>

            public const string Text13 = "      －ガス";
            /// <summary>"空調－配管"</summary>

            public const string Text14 = "空調－配管";
            /// <summary>"衛生－給排水"</summary>
            public const string Text15 = "衛生－給排水";
            /// <summary>"電気"</summary>
            public const string Text16 = "電気";
            /// <summary>"複写"</summary>
            public const string Text17 = "複写";
            /// <summary>"空調－ダクト"</summary>
            public const string Text18 = "空調－ダクト";
            /// <summary>"衛生－消火"</summary>
            public const string Text19 = "衛生－消火";
            /// <summary>"衛生－ガス"</summary>
            public const string Text20 = "衛生－ガス";
            /// <summary>"名称変更"</summary>
            public const string Text21 = "名称変更";
            /// <summary>"グループ名の変更"</summary>
            public const string Text22 = "グループ名の変更";
            /// <summary>"ファイル名の変更"</summary>
            public const string Text23 = "ファイル名の変更";
            /// <summary>"レイヤー名の変更"</summary>
            public const string Text24 = "レイヤー名の変更";
            /// <summary>"レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet"</summary>
            public const string Text25 = "レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet";
            /// <summary>"レイヤーセット"</summary>
            public const string Text26 = "レイヤーセット";
            /// <summary>"レイヤーセットの保存"</summary>
            public const string Text27 = "レイヤーセットの保存";
            /// <summary>"レイヤーの保存"</summary>
            public const string Text28 = "レイヤーの保存";
            /// <summary>"レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet;*.RebroLayer"</summary>
            public const string Text29 = "レイヤーセットファイル (*.RebroLayerSet)|*.RebroLayerSet;*.RebroLayer";
            /// <summary>"レイヤーの読み込み"</summary>
            public const string Text30 = "レイヤーの読み込み";
            /// <summary>"以下のレイヤーを読み込みませんでした。\nカテゴリ、材料や用途の種類（配管、ダクト、電気）が異なるレイヤーは上書きできません。"</summary>
            public const string Text31 = "以下のレイヤーを読み込みませんでした。\nカテゴリ、材料や用途の種類（配管、ダクト、電気）が異なるレイヤーは上書きできません。";
            /// <summary>"レイヤーセットの追加"</summary>
            public const string Text32 = "レイヤーセットの追加";
            /// <summary>"セット名"</summary>
            public const string Text33 = "セット名";
            /// <summary>"レイヤーセットの複写"</summary>
            public const string Text34 = "レイヤーセットの複写";
            /// <summary>"レイヤーセット名の変更"</summary>
            public const string Text35 = "レイヤーセット名の変更";
            /// <summary>"レイヤーセットの削除"</summary>
            public const string Text36 = "レイヤーセットの削除";
            /// <summary>"レイヤーセットの読み込み"</summary>
            public const string Text37 = "レイヤーセットの読み込み";
            /// <summary>"空調"</summary>
            public const string Text38 = "空調";
            /// <summary>"衛生"</summary>
            public const string Text39 = "衛生";
            /// <summary>"一覧"</summary>
            public const string Text40 = "一覧";
            /// <summary>"全体"</summary>
            public const string Text41 = "全体";
            /// <summary>"未設定"</summary>
            public const string Text42 = "未設定";
            /// <summary>"レイヤー一覧"</summary>
            public const string Text43 = "レイヤー一覧";
            /// <summary>"サムネイル"</summary>
            public const string Text44 = "サムネイル";
            /// <summary>"表示"</summary>
            public const string Text45 = "表示";
            /// <summary>"検索"</summary>
            public const string Text46 = "検索";
            /// <summary>"印刷"</summary>
            public const string Text47 = "印刷";
            /// <summary>"塗り"</summary>
            public const string Text48 = "塗り";
            /// <summary>"分類"</summary>
            public const string Text49 = "分類";
            /// <summary>"区分"</summary>
            public const string Text50 = "区分";
            /// <summary>"用途"</summary>
            public const string Text51 = "用途";
            /// <summary>"材料"</summary>
            public const string Text52 = "材料";
            /// <summary>"色"</summary>
            public const string Text53 = "色";
            /// <summary>"太さ"</summary>
            public const string Text54 = "太さ";
            /// <summary>"線種"</summary>
            public const string Text55 = "線種";
            /// <summary>"線種(単線)"</summary>
            public const string Text56 = "線種(単線)";
            /// <summary>"ＣＧ色"</summary>
            public const string Text57 = "ＣＧ色";
            /// <summary>"ファイル名"</summary>
            public const string Text58 = "ファイル名";
            /// <summary>"要素数"</summary>
            public const string Text59 = "要素数";
            /// <summary>"太さ(単線)"</summary>
            public const string Text60 = "太さ(単線)";
            /// <summary>"**レイヤー名"</summary>
            public const string Text61 = "**レイヤー名";
            /// <summary>"すべて非表示"</summary>
            public const string Text62 = "すべて非表示";
            /// <summary>"すべて表示"</summary>
            public const string Text63 = "すべて表示";
            /// <summary>"すべて非検索"</summary>
            public const string Text64 = "すべて非検索";
            /// <summary>"すべて検索"</summary>
            public const string Text65 = "すべて検索";
            /// <summary>"すべて非印刷"</summary>
            public const string Text66 = "すべて非印刷";
            /// <summary>"すべて印刷"</summary>
            public const string Text67 = "すべて印刷";
            /// <summary>"すべて塗らない"</summary>
            public const string Text68 = "すべて塗らない";
            /// <summary>"すべて塗る"</summary>
            public const string Text69 = "すべて塗る";
            /// <summary>"レイヤー名の変更"</summary>
            public const string Text70 = "レイヤー名の変更";
            /// <summary>"ファイル名の変更"</summary>
            public const string Text71 = "ファイル名の変更";
            /// <summary>"ファイルから読み込む"</summary>
            public const string Text72 = "ファイルから読み込む";
            /// <summary>"非検索時の色"</summary>
            public const string Text73 = "非検索時の色";
            /// <summary>"レイヤーが非検索でも座標指定できるようにする"</summary>
            public const string Text74 = "レイヤーが非検索でも座標指定できるようにする";
            /// <summary>"新しくレイアウトを作成したとき､レイヤーを非表示にする"</summary>
            public const string Text75 = "新しくレイアウトを作成したとき､レイヤーを非表示にする";

            /// <summary>汎用</summary>
            public const string CategoryGeneral = "汎用";
            /// <summary>建築</summary>
            public const string CategoryArchitecture = "建築";
            /// <summary>設備</summary>
            public const string CategoryFacility = "設備";

            /// <summary>"（"</summary>
            public const string Format01 = "（";
            /// <summary>"）"</summary>
            public const string Format02 = "）";
            /// <summary>"レイヤーが参照している{0}を追加しました。\n"</summary>
            public const string Format03 = "レイヤーが参照している{0}を追加しました。\n";
            /// <summary>"選択されているレイヤーには要素が存在します。\nレイヤーを削除すると、これらの要素も削除されます。\n\n削除してよろしいですか？"</summary>
            public const string Message01 = "選択されているレイヤーには要素が存在します。\nレイヤーを削除すると、これらの要素も削除されます。\n\n削除してよろしいですか？";
            /// <summary>"レイヤーを削除すると、これらの要素も削除されます。\n\n"</summary>
            public const string Message02 = "レイヤーを削除すると、これらの要素も削除されます。\n\n";
            /// <summary>"削除してよろしいですか？"</summary>
            public const string Message03 = "削除してよろしいですか？";
            /// <summary>"用途"</summary>
            public const string Message05 = "用途";
            /// <summary>"・"</summary>
            public const string Message06 = "・";
            /// <summary>"材料"</summary>
            public const string Message07 = "材料";
            /// <summary>"[用途]\n"</summary>
            public const string Message09 = "[用途]\n";
            /// <summary>"[材料]\n"</summary>
            public const string Message10 = "[材料]\n";
            /// <summary>"線種"</summary>
            public const string Message11 = "線種";
            /// <summary>"、"</summary>
            public const string Message12 = "、";
            /// <summary>"[線種]\n"</summary>
            public const string Message13 = "[線種]\n";
            /// <summary>"現在のレイヤーセットを削除します。よろしいですか"</summary>
            public const string Message14 = "現在のレイヤーセットを削除します。よろしいですか";
            /// <summary>すでに同じレイヤー名があります。\nレイヤーを統合しますか？</summary>
            public const string Message15 = "すでに同じレイヤー名があります。\nレイヤーを統合しますか？";
            /// <summary>"レイヤー区分、用途名、システム用途が異なるレイヤーの統合は行えません。"</summary>
            public const string Message16 = "レイヤー区分、用途名、システム用途が異なるレイヤーの統合は行えません。";
            /// <summary>すでに同じファイル名があります。\nレイヤーを統合しますか？</summary>
            public const string Message17 = "すでに同じファイル名があります。\nレイヤーを統合しますか？";
            /// <summary>"移動先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。\n"</summary>
            public const string Error01 = "移動先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。\n";
            /// <summary>"移動先のフォルダに同じ名前のフォルダが既に存在しています。\n"</summary>
            public const string Error02 = "移動先のフォルダに同じ名前のフォルダが既に存在しています。\n";
            /// <summary>"移動先のフォルダは、選択されたフォルダのサブフォルダです。\n"</summary>
            public const string Error03 = "移動先のフォルダは、選択されたフォルダのサブフォルダです。\n";
            /// <summary>"移動先のフォルダと選択されたフォルダが同じです。\n"</summary>
            public const string Error04 = "移動先のフォルダと選択されたフォルダが同じです。\n";
            /// <summary>"\n{0}つのレイヤーと {1}つのフォルダが、移動できませんでした。"</summary>
            public const string Error05 = "\n{0}つのレイヤーと {1}つのフォルダが、移動できませんでした。";
            /// <summary>"\n{0}つのフォルダが、移動できませんでした。"</summary>
            public const string Error06 = "\n{0}つのフォルダが、移動できませんでした。";
            /// <summary>"\n{0}つのレイヤーが、移動できませんでした。"</summary>
            public const string Error07 = "\n{0}つのレイヤーが、移動できませんでした。";
            /// <summary>"\n移動できませんでした。"</summary>
            public const string Error08 = "\n移動できませんでした。";
            /// <summary>"ファイルの保存に失敗しました。"</summary>
            public const string Error09 = "ファイルの保存に失敗しました。";
            /// <summary>"複写先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。\n\n"</summary>
            public const string Error10 = "複写先に変更できない項目が含まれています。分類、区分、ファイル名等は変更できません。\n\n";
            /// <summary>"複写先のフォルダに同じ名前のフォルダが既に存在しています。\n"</summary>
            public const string Error11 = "複写先のフォルダに同じ名前のフォルダが既に存在しています。\n";
            /// <summary>"複写先のフォルダは、選択されたフォルダのサブフォルダです。\n"</summary>
            public const string Error12 = "複写先のフォルダは、選択されたフォルダのサブフォルダです。\n";
            /// <summary>"複写先のフォルダと選択されたフォルダが同じです。\n"</summary>
            public const string Error13 = "複写先のフォルダと選択されたフォルダが同じです。\n";
            /// <summary>"\n{0}つのレイヤーと {1}つのフォルダが、複写できませんでした。"</summary>
            public const string Error14 = "\n{0}つのレイヤーと {1}つのフォルダが、複写できませんでした。";
            /// <summary>"\n{0}つのフォルダが、複写できませんでした。"</summary>
            public const string Error15 = "\n{0}つのフォルダが、複写できませんでした。";
            /// <summary>"\n{0}つのレイヤーが、複写できませんでした。"</summary>
            public const string Error16 = "\n{0}つのレイヤーが、複写できませんでした。";
            /// <summary>"\n複写できませんでした。"</summary>
            public const string Error17 = "\n複写できませんでした。";
            /// <summary>"名称を入力してください。"</summary>
            public const string Error18 = "名称を入力してください。";
            /// <summary>"名称に「\」は使用できません。"</summary>
            public const string Error19 = "名称に「\\」は使用できません。";
            /// <summary>"既に同じグループ名があります。"</summary>
            public const string Error20 = "既に同じグループ名があります。";
            /// <summary>"既に同じファイル名があります。"</summary>
            public const string Error21 = "既に同じファイル名があります。";
            /// <summary>"すでに同名のレイヤーが存在します。"</summary>
            public const string Error22 = "すでに同名のレイヤーが存在します。";
            /// <summary>レイヤーセットの保存中にエラーが発生しました。</summary>
            public const string Error23 = "レイヤーセットの保存中にエラーが発生しました。";
            /// <summary>ファイルが破損しているか、メモリ不足のため、読み込むことができません。</summary>
            public const string Error24 = "ファイルが破損しているか、メモリ不足のため、読み込むことができません。";
            /// <summary>上位バージョンで保存されたため、読み込むことができません。</summary>
            public const string Error25 = "上位バージョンで保存されたため、読み込むことができません。";
            /// <summary>"ファイルが破損しているか、メモリ不足のため、読み込むことができません。（"</summary>
            public const string Error26 = "ファイルが破損しているか、メモリ不足のため、読み込むことができません。（";
            /// <summary>"）"</summary>
            public const string Error27 = "）";
            /// <summary>"レイヤーの読み込み("</summary>
            public const string Error28 = "レイヤーの読み込み(";
            /// <summary>")が中止されました"</summary>
            public const string Error29 = ")が中止されました";
            /// <summary>以下のレイヤーが上書きできませんでした。カテゴリ、材料や用途の種類（配管、ダクト、電気）が異なるレイヤーは上書きできません。\n</summary>
            public const string Error30 = "以下のレイヤーが上書きできませんでした。カテゴリ、材料や用途の種類（配管、ダクト、電気）が異なるレイヤーは上書きできません。\n";
            /// <summary>"レイヤー情報の出力に失敗しました。"</summary>
            public const string Error31 = "レイヤー情報の出力に失敗しました。";
            /// <summary>"レイヤー情報の読み込みに失敗しました。"</summary>
            public const string Error32 = "レイヤー情報の読み込みに失敗しました。";
            /// <summary>"読み込んだExcelファイルに[{0}]シートがありません。"</summary>
            public const string Error33 = "読み込んだExcelファイルに[{0}]シートがありません。";
            /// <summary>"Excelファイルからレイヤー情報が取得できませんでした。"</summary>
            public const string Error34 = "Excelファイルからレイヤー情報が取得できませんでした。";
            /// <summary>"Excelファイルの列が不足しています。"</summary>
            public const string Error35 = "Excelファイルの列が不足しています。";
            /// <summary>"{0}レイヤー名が重複しています({1}行目)"</summary>
            public const string Error36 = "{0}レイヤー名が重複しています({1}行目)";
            /// <summary>"レイヤー名が不正です。({0}行目)"</summary>
            public const string Error37 = "レイヤー名が不正です。({0}行目)";
            /// <summary>"分類が不正です。({0}行目)"</summary>
            public const string Error38 = "分類が不正です。({0}行目)";
            /// <summary>"既存レイヤーの分類は変更できません。({0}行目)"</summary>
            public const string Error39 = "既存レイヤーの分類は変更できません。({0}行目)";
            /// <summary>"設備以外の分類のレイヤーに用途は設定できません。({0}行目)"</summary>
            public const string Error40 = "設備以外の分類のレイヤーに用途は設定できません。({0}行目)";
            /// <summary>"設備以外の分類のレイヤーに材料は設定できません。({0}行目)"</summary>
            public const string Error41 = "設備以外の分類のレイヤーに材料は設定できません。({0}行目)";
            /// <summary>"太さは空に設定できません。({0}行目)"</summary>
            public const string Error42 = "太さは空に設定できません。({0}行目)";
            /// <summary>"指定された太さは存在しません。({0}行目)"</summary>
            public const string Error43 = "指定された太さは存在しません。({0}行目)";
            /// <summary>"分類が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)"</summary>
            public const string Error44 = "分類が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)";
            /// <summary>"指定された線種は存在しません。({0}行目)"</summary>
            public const string Error45 = "指定された線種は存在しません。({0}行目)";
            /// <summary>"分類が{0}のレイヤーに線種(単線)は設定できません。({1}行目)"</summary>
            public const string Error46 = "分類が{0}のレイヤーに線種(単線)は設定できません。({1}行目)";
            /// <summary>"指定された用途は存在しません。({0}行目)"</summary>
            public const string Error47 = "指定された用途は存在しません。({0}行目)";
            /// <summary>"指定された材料は存在しません。({0}行目)"</summary>
            public const string Error48 = "指定された材料は存在しません。({0}行目)";
            /// <summary>"分類が設備のレイヤーの用途は空に設定できません。({0}行目)"</summary>
            public const string Error49 = "分類が設備のレイヤーの用途は空に設定できません。({0}行目)";
            /// <summary>"分類が設備のレイヤーの材料は空に設定できません。({0}行目)"</summary>
            public const string Error50 = "分類が設備のレイヤーの材料は空に設定できません。({0}行目)";
            /// <summary>"用途を{0}から{1}に変更することはできません。({2}行目)"</summary>
            public const string Error51 = "用途を{0}から{1}に変更することはできません。({2}行目)";
            /// <summary>"用途が{0}のレイヤーの材料を{1}に設定することはできません。({2}行目)"</summary>
            public const string Error52 = "用途が{0}のレイヤーの材料を{1}に設定することはできません。({2}行目)";
            /// <summary>"用途が{0}のレイヤーの太さ(単線)は空に設定できません。({1}行目)"</summary>
            public const string Error53 = "用途が{0}のレイヤーの太さ(単線)は空に設定できません。({1}行目)";
            /// <summary>"指定された太さ(単線)は存在しません。({0}行目)"</summary>
            public const string Error54 = "指定された太さ(単線)は存在しません。({0}行目)";
            /// <summary>"用途が{0}のレイヤーの線種(単線)は空に設定できません。({1}行目)"</summary>
            public const string Error55 = "用途が{0}のレイヤーの線種(単線)は空に設定できません。({1}行目)";
            /// <summary>"指定された線種(単線)は存在しません。({0}行目)"</summary>
            public const string Error56 = "指定された線種(単線)は存在しません。({0}行目)";
            /// <summary>"現在のファイル以外へのレイヤー追加はできません。({0}行目)"</summary>
            public const string Error58 = "現在のファイル以外へのレイヤー追加はできません。({0}行目)";
            /// <summary>"出力するレイヤーがありません。"</summary>
            public const string Error59 = "出力するレイヤーがありません。";
            /// <summary>"{0}に｢{1}｣は使用できません。({2}行目)"</summary>
            public const string Error60 = "{0}に｢{1}｣は使用できません。({2}行目)";
            /// <summary>"改行文字"</summary>
            public const string Error61 = "改行文字";
            /// <summary>"用途が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)"</summary>
            public const string Error62 = "用途が{0}のレイヤーに太さ(単線)は設定できません。({1}行目)";
            /// <summary>"用途が{0}のレイヤーに線種(単線)は設定できません。({1}行目)"</summary>
            public const string Error63 = "用途が{0}のレイヤーに線種(単線)は設定できません。({1}行目)";
            /// <summary>"レイヤー一覧ファイル (*.xlsx)|*.xlsx"</summary>
            public const string Excel01 = "レイヤー一覧ファイル (*.xlsx)|*.xlsx";
            /// <summary>"レイヤー一覧"</summary>
            public const string Excel02 = "レイヤー一覧";
            /// <summary>"Excelに出力"</summary>
            public const string Excel03 = "Excelに出力";
            /// <summary>"はい"</summary>
            public const string Yes = "はい";
            /// <summary>"いいえ"</summary>
            public const string No = "いいえ";

            /// <summary>"用途一覧"</summary>
            public const string ExcelSheetNamePurposeList = "用途一覧";
            /// <summary>"材料一覧"</summary>
            public const string ExcelSheetNamePartsSubSetList = "材料一覧";
            /// <summary>"グループ一覧"</summary>
            public const string ExcelSheetNameGroupList = "グループ一覧";
            /// <summary>"太さ一覧"</summary>
            public const string ExcelSheetNameWidthsList = "太さ一覧";
            /// <summary>"線種一覧"</summary>
            public const string ExcelSheetNamePatternsList = "線種一覧";
            /// <summary>"色の凡例"</summary>
            public const string ExcelSheetNameColor = "色の凡例";

            /// <summary>"色"</summary>
            public const string Color = "色";
            /// <summary>"色番号"</summary>
            public const string ColorNumber = "色番号";
            /// <summary>"色名"</summary>
            public const string ColorName = "色名";
        }
        #endregion

        #region "PropertyRebroCloudDialog"
        /// <summary>
        /// 「PropertyRebroCloudDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class PropertyRebroCloudDialog
        {
            /// <summary>"レブロクラウド ファイルの参照"</summary>
            public const string Text01 = "レブロクラウド ファイルの参照";
            /// <summary>"ファイル名が入力されていません。"</summary>
            public const string Error01 = "ファイル名が入力されていません。";
        }
        #endregion
    
        #region "ExternalProperty"
        /// <summary>
        /// 「ExternalProperty」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalProperty
        {
            /// <summary>
            /// Reads 'Edit file'. Text20 below reads 'Change file'. The two differ only in the
            /// verb, 編集 (edit) versus 変更 (change), so picking the wrong one changes what the label
            /// says but nothing else in this class.
            /// </summary>
            public const string Text01 = "ファイルの編集";

            /// <summary>"参照されていません"</summary>
            public const string Text02 = "参照されていません";

            /// <summary>"名前"</summary>
            public const string Text03 = "名前";

            /// <summary>"カスタムプロパティ(参照)設定ファイル(*.RebroPropertyExternalSettings)|*.RebroPropertyExternalSettings"</summary>
            public const string Text04 = "カスタムプロパティ(参照)設定ファイル(*.RebroPropertyExternalSettings)|*.RebroPropertyExternalSettings";

            /// <summary>
            /// Reads 'Custom property (reference)'. The same phrase opens the descriptions in
            /// Text04, Text13 and Text14 and appears in Aggregate.Text06, each as a separate
            /// literal. Renaming the feature therefore means editing every one of them.
            /// </summary>
            public const string Text05 = "カスタムプロパティ(参照)";
            /// <summary>
            /// Reads: relative entries are included, so loading cannot be done in a new drawing;
            /// save the drawing first. It is the same text as ExternalReferenceDialog.Error03, held
            /// as a separate constant. The member names go from Text05 to Text08 with no Text06 or
            /// Text07, but lookups are by name, so the gap changes nothing.
            /// </summary>
            public const string Text08 = "相対が含まれているため新規図面で読み込みはできません。図面を保存してから行ってください。";
            /// <summary>
            /// The saving counterpart of Text08, word for word the same as
            /// ExternalReferenceDialog.Error04. Text08 and Text09 differ only in 読み込み (loading)
            /// versus 保存 (saving).
            /// </summary>
            public const string Text09 = "相対が含まれているため新規図面で保存はできません。図面を保存してから行ってください。";

            /// <summary>"現在の読み込み方法を削除します。よろしいですか？"</summary>
            public const string Text10 = "現在の読み込み方法を削除します。よろしいですか？";

            /// <summary>"設定の読み込み"</summary>
            public const string Text11 = "設定の読み込み";

            /// <summary>"設定の保存"</summary>
            public const string Text12 = "設定の保存";

            /// <summary>"カスタムプロパティ(参照)読み込み方法設定ファイル(*.RebroExternalPropertyImport)|*.RebroExternalPropertyImport"</summary>
            public const string Text13 = "カスタムプロパティ(参照)読み込み方法設定ファイル(*.RebroExternalPropertyImport)|*.RebroExternalPropertyImport";
            /// <summary>
            /// Reads 'Custom property (reference) import method'. It matches the description text
            /// at the start of Text13 up to the opening parenthesis. It holds no extension or '|',
            /// so it is a label and not a filter.
            /// </summary>
            public const string Text14 = "カスタムプロパティ(参照)読み込み方法";

            /// <summary>"レブロクラウド"</summary>
            public const string Text15 = "レブロクラウド";
            /// <summary>"参照中"</summary>
            public const string Text16 = "参照中";
            /// <summary>"ロードできませんでした"</summary>
            public const string Text17 = "ロードできませんでした";
            /// <summary>"OK後に参照を更新します"</summary>
            public const string Text18 = "OK後に参照を更新します";

            /// <summary>"CSV（カンマ区切り）(*.csv)|*.csv"</summary>
            public const string Text19 = "CSV（カンマ区切り）(*.csv)|*.csv";

            /// <summary>
            /// Reads 'Change file', the partner of Text01 'Edit file'. The two are separate
            /// constants with different verbs.
            /// </summary>
            public const string Text20 = "ファイルの変更";
            /// <summary>
            /// Reads 'Not referenced', the same value as Text02 in this class and as
            /// ExternalReference.Text06. Two constants in one class hold equal text, so either can
            /// be changed without the other following.
            /// </summary>
            public const string Text21 = "参照されていません";
            /// <summary>
            /// Reads 'Key not set'. Error07 (set the key used to reference properties) and Error09
            /// (files without a key cannot be referenced) report the same condition as errors. This
            /// one is a short status phrase.
            /// </summary>
            public const string Text22 = "キー未設定";
            /// <summary>
            /// Reads 'Custom', the same value as PropertyImport.Item01, DordeNoImport.Item01 and
            /// DataLink.Text16. Each class holds its own copy, so keeping the copies equal is done
            /// by hand.
            /// </summary>
            public const string Text23 = "カスタム";
            /// <summary>
            /// Reads 'Member information', equal to PropertyImport.Text03, DordeNoImport.Item02 and
            /// DataLink.Text07. Like Text23, it is a short category word with no placeholder.
            /// </summary>
            public const string Text24 = "部材情報";
            /// <summary>
            /// Reads 'CSV file (*.csv)', a description only. Text19 in this class is a full filter
            /// for the same extension but with different wording, 'CSV (comma-separated)'. The two
            /// therefore name the same file type differently.
            /// </summary>
            public const string Text25 = "CSVファイル (*.csv)";
            /// <summary>
            /// Reads 'Add import method'. Title01 to Title03 hold the same values as
            /// PropertyImport.Title07, Title09 and Title10. This class has no counterpart to
            /// PropertyImport.Title08, 'Change import method'.
            /// </summary>
            public const string Title01 = "読み込み方法の追加";
            /// <summary>
            /// Reads 'Copy import method', the same value as PropertyImport.Title09 and
            /// DordeNoImport.Title09.
            /// </summary>
            public const string Title02 = "読み込み方法の複写";
            /// <summary>
            /// Reads 'Delete import method'. Text10 above, a confirmation asking whether to delete
            /// the current import method, is the question whose wording pairs with this title.
            /// </summary>
            public const string Title03 = "読み込み方法の削除";

            /// <summary>"プロパティ項目が重複しています。"</summary>
            public const string Error01 = "プロパティ項目が重複しています。";
            /// <summary>"名前に'.'は使用できません。"</summary>
            public const string Error02 = "名前に'.'は使用できません。";
            /// <summary>"すでに同じ名前が存在します。"</summary>
            public const string Error03 = "すでに同じ名前が存在します。";

            /// <summary>"CSVファイルが読み込めません。"</summary>
            public const string Error04 = "CSVファイルが読み込めません。";
            /// <summary>"ファイルの保存に失敗しました。"</summary>
            public const string Error05 = "ファイルの保存に失敗しました。";
            /// <summary>"ファイルの読み込みに失敗しました。"</summary>
            public const string Error06 = "ファイルの読み込みに失敗しました。";
            /// <summary>"プロパティを参照するキーを設定してください。"</summary>
            public const string Error07 = "プロパティを参照するキーを設定してください。";
            /// <summary>"キーが重複しています。"</summary>
            public const string Error08 = "キーが重複しています。";
            /// <summary>以下のファイルにキーが設定されていないため参照できません。</summary>
            public const string Error09 = "以下のファイルにキーが設定されていないため参照できません。";
            /// <summary>このURLには対応していません。</summary>
            public const string Error10 = "このURLには対応していません。";
            /// <summary>ファイルの情報を取得できませんでした。</summary>
            public const string Error11 = "ファイルの情報を取得できませんでした。";
        }
        #endregion

        #region "ExternalPropertyKeySettingDialog"
        /// <summary>
        /// 「ExternalPropertyKeySettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ExternalPropertyKeySettingDialog
        {
            /// <summary>キーの追加</summary>
            public const string Title01 = "キーの追加";
            /// <summary>キーの編集</summary>
            public const string Title02 = "キーの編集";
        }
        #endregion

        #region "LinkedChartCreate"
        /// <summary>
        /// 「LinkedChartCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class LinkedChartCreate
        {
            /// <summary>"[開始する]ボタンを押します"</summary>
            public const string OperationMessage01 = "[開始する]ボタンを押します";
            /// <summary>"要素を選択して、[開始する]ボタンを押します"</summary>
            public const string OperationMessage02 = "要素を選択して、[開始する]ボタンを押します";
            /// <summary>"器具リストを作図する位置を指定します"</summary>
            public const string OperationMessage03 = "器具リストを作図する位置を指定します";
            /// <summary>"参照する部屋を選択します"</summary>
            public const string OperationMessage04 = "参照する部屋を選択します";
            /// <summary>追加するプロパティを参照する要素を選択します</summary>
            public const string OperationMessage05 = "追加するプロパティを参照する要素を選択します";
            /// <summary>"表の設定を削除します。よろしいですか？"</summary>
            public const string QuestionMessage01 = "表の設定を削除します。よろしいですか？";
            /// <summary>"同名の設定があります。上書きしますか？"</summary>
            public const string QuestionMessage02 = "同名の設定があります。上書きしますか？";
            /// <summary>"対象要素が設定されていません。"</summary>
            public const string ErrorMessage01 = "対象要素が設定されていません。";
            /// <summary>"項目が設定されていません。"</summary>
            public const string ErrorMessage02 = "項目が設定されていません。";
            /// <summary>"すでに同名の設定が存在します。"</summary>
            public const string ErrorMessage03 = "すでに同名の設定が存在します。";
            /// <summary>"対象の要素がありません。"</summary>
            public const string ErrorMessage04 = "対象の要素がありません。";
            /// <summary>"開始"</summary>
            public const string PanelText01 = "開始";
            /// <summary>"作図方法"</summary>
            public const string PanelText02 = "作図方法";
            /// <summary>"タイトル"</summary>
            public const string ColumnTitle01 = "タイトル";
            /// <summary>"カテゴリ"</summary>
            public const string ColumnTitle02 = "カテゴリ";
            /// <summary>"プロパティ項目"</summary>
            public const string ColumnTitle03 = "プロパティ項目";
            /// <summary>"幅"</summary>
            public const string ColumnTitle04 = "幅";
            /// <summary>"設定の読み込み"</summary>
            public const string DialogTitle01 = "設定の読み込み";
            /// <summary>"設定の保存"</summary>
            public const string DialogTitle02 = "設定の保存";
            /// <summary>"Rebro 器具リスト設定ファイル (*.RebroPartsList)|*.RebroPartsList"</summary>
            public const string FileFilter01 = "Rebro 器具リスト設定ファイル (*.RebroPartsList)|*.RebroPartsList";
            /// <summary>"器具リスト（{0}） - {1:yyMMdd}"</summary>
            public const string FileNameFormat01 = "器具リスト（{0}） - {1:yyMMdd}";
            /// <summary>" - コピー"</summary>
            public const string CopySettingSuffix = " - コピー";
        }
        #endregion
    
        #region "BeamPenetrationViewportCreate"
        /// <summary>
        /// 「BeamPenetrationViewportCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class BeamPenetrationViewportCreate
        {
            /// <summary>"No."</summary>
            public const string Text01 = "No.";
            /// <summary>"梁番号"</summary>
            public const string Text02 = "梁番号";
            /// <summary>"貫通可能高さ(上端)"</summary>
            public const string Text03 = "貫通可能高さ(上端)";
            /// <summary>"ルート上端高さ"</summary>
            public const string Text04 = "ルート上端高さ";
            /// <summary>"ルート中心高さ"</summary>
            public const string Text05 = "ルート中心高さ";
            /// <summary>"ルート下端高さ"</summary>
            public const string Text06 = "ルート下端高さ";
            /// <summary>"貫通可能高さ(下端)"</summary>
            public const string Text07 = "貫通可能高さ(下端)";
            /// <summary>"梁貫通確認"</summary>
            public const string Text08 = "梁貫通確認";
            /// <summary>"通り芯からの位置(X)"</summary>
            public const string Text09 = "通り芯からの位置(X)";
            /// <summary>"通り芯からの位置(Y)"</summary>
            public const string Text10 = "通り芯からの位置(Y)";
            /// <summary>"備考"</summary>
            public const string Text11 = "備考";
            /// <summary>"断面図"</summary>
            public const string Text12 = "断面図";
            /// <summary>"スリーブ"</summary>
            public const string Text13 = "スリーブ";
            /// <summary>"梁貫通"</summary>
            public const string Text14 = "梁貫通";

            /// <summary>"梁貫通箇所が見つかりませんでした。"</summary>
            public const string Error01 = "梁貫通箇所が見つかりませんでした。";

            /// <summary>"梁貫通断面図を作成するルートを選択します"</summary>
            public const string Operation01 = "梁貫通断面図を作成するルートを選択します";
            /// <summary>"梁貫通断面図を作成する位置を指定します"</summary>
            public const string Operation02 = "梁貫通断面図を作成する位置を指定します";

            /// <summary>"作図方法"</summary>
            public const string Panel01 = "作図方法";
            /// <summary>"ビューの設定"</summary>
            public const string Panel02 = "ビューの設定";
            /// <summary>"番号"</summary>
            public const string Panel03 = "番号";
            /// <summary>"梁貫通の設定"</summary>
            public const string Panel04 = "梁貫通の設定";

        }
        #endregion

        #region "GyroEyeHoloExport"

        /// <summary>
        /// 「GyroEyeHoloExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class GyroEyeHoloExport
        {
            /// <summary>
            /// 文字列「開始」
            /// </summary>
            public const string Text01 = "開始";


            /// <summary>
            /// 文字列「GyroEyeインサート連携」
            /// </summary>
            public const string Text02 = "GyroEyeインサート連携";

            /// <summary>
            /// 文字列「GyroEyeインサート専用レブロリンクファイル(*.RebroLinkToGyroEye)|*.RebroLinkToGyroEye」
            /// </summary>
            public const string Text03 = "GyroEyeインサート専用レブロリンクファイル(*.RebroLinkToGyroEye)|*.RebroLinkToGyroEye";

            /// <summary>
            /// 文字列「GyroEyeインサート連携ファイルの保存」
            /// </summary>
            public const string Text04 = "GyroEyeインサート連携ファイルの保存";

            /// <summary>
            /// 文字列「RebroLinkToGyroEye」
            /// </summary>
            public const string Text05 = "RebroLinkToGyroEye";

            /// <summary>
            /// 文字列「Ver.,2,0」
            /// </summary>
            public const string Text06 = "Ver.,2,0";


            /// <summary>
            /// 文字列「要素名,名前,始点,終点,基準点,RGB値,横,縦,ベクトル,GUID,プロパティ1,プロパティ2」
            /// </summary>
            public const string Text07 = "要素名,名前,始点,終点,基準点,RGB値,横,縦,ベクトル,GUID,プロパティ1,プロパティ2";

            /// <summary>
            /// 文字列「GyroEyeインサートに出力」
            /// </summary>
            public const string Text08 = "GyroEyeインサートに出力";

            /// <summary>
            /// 文字列「保存する要素の検索」
            /// </summary>
            public const string Text09 = "保存する要素の検索";
            /// <summary>
            /// 文字列「保存する要素が存在しません。」
            /// </summary>
            public const string Message01 = "保存する要素が存在しません。";

            /// <summary>
            /// インサートの情報を
            /// </summary>
            public const string Message02 = "インサートの情報を";

            /// <summary>
            /// 件出力しました。
            /// </summary>
            public const string Message03 = "件出力しました。";

            /// <summary>
            /// ファイルの保存に失敗しました。
            /// </summary>
            public const string Error01 = "ファイルの保存に失敗しました。\n";

            /// <summary>
            /// "[開始する]ボタンを押します"
            /// </summary>
            public const string Operation01 = "[開始する]ボタンを押します";

            /// <summary>
            /// "要素を選択して､[開始する]ボタンを押します"
            /// </summary>
            public const string Operation02 = "要素を選択して､[開始する]ボタンを押します";


        }

        #endregion

        #region DordeNoImport
        /// <summary>
        /// 「DordeNoImport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DordeNoImport
        {
            /// <summary>"RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport"</summary>
            public const string Filter01 = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport";

            /// <summary>測定結果を{0}件、測定ポイントを{1}件読み込みました。</summary>
            public const string Message01 = "測定結果を{0}件、測定ポイントを{1}件読み込みました。";
            /// <summary>処理を中止しました。</summary>
            public const string Message02 = "処理を中止しました。";
            /// <summary>"現在の読み込み方法を削除します。よろしいですか？"</summary>
            public const string Message03 = "現在の読み込み方法を削除します。よろしいですか？";
            /// <summary>空白のプロパティ項目があります。</summary>
            public const string Message04 = "空白のプロパティ項目があります。";
            /// <summary>プロパティ項目が重複しています。</summary>
            public const string Message05 = "プロパティ項目が重複しています。";
            /// <summary>図面マーカーを{0}点更新しました。</summary>
            public const string Message06 = "図面マーカーを{0}点更新しました。";


            /// <summary>読み込み可能な情報が存在しません。</summary>
            public const string Error01 = "読み込み可能な情報が存在しません。";
            /// <summary>測定結果の追加ができませんでした。\r\n追加する対象の情報が見つかりません。</summary>
            public const string Error02 = "測定結果の追加ができませんでした。\r\n追加する対象の情報が見つかりません。";
            /// <summary>SPIDER+からの読み込み設定ファイルの保存に失敗しました。</summary>
            public const string Error03 = "SPIDER+からの読み込み設定ファイルの保存に失敗しました。";
            /// <summary>ファイルの読み込みに失敗しました。</summary>
            public const string Error04 = "ファイルの読み込みに失敗しました。";
            /// <summary>ファイル種別が未対応です。</summary>
            public const string Error05 = "ファイル種別が未対応です。";

            /// <summary>読み込み可能な測定結果が存在しません。</summary>
            public const string Error06 = "読み込み可能な測定結果が存在しません。";
            /// <summary>読み込み可能な試験結果が存在しません。</summary>
            public const string Error07 = "読み込み可能な試験結果が存在しません。";
            /// <summary>図面マーカーの更新ができませんでした。\r\n更新する対象の情報が見つかりません。</summary>
            public const string Error08 = "図面マーカーの更新ができませんでした。\r\n更新する対象の情報が見つかりません。";


            /// <summary>その他項目文字列「カスタム」</summary>
            public const string Item01 = "カスタム";
            /// <summary>その他項目文字列「部材情報」</summary>
            public const string Item02 = "部材情報";
            /// <summary>その他項目文字列「ハイパーリンク」</summary>
            public const string Item03 = "ハイパーリンク";

            /// <summary>タイトル文字列「SPIDER+からの読み込み」</summary>
            public const string Title01 = "SPIDER+からの読み込み";
            /// <summary>"SPIDER+読み込み設定(照度測定(一般照明))"</summary>
            public const string Title02 = "SPIDER+読み込み設定(照度測定(一般照明))";
            /// <summary>"名前"</summary>
            public const string Title03 = "名前";
            /// <summary>"SPIDER+の項目"</summary>
            public const string Title04 = "SPIDER+の項目";
            /// <summary>"プロパティカテゴリ"</summary>
            public const string Title05 = "プロパティカテゴリ";
            /// <summary>"プロパティ項目"</summary>
            public const string Title06 = "プロパティ項目";
            /// <summary>"読み込み方法の追加"</summary>
            public const string Title07 = "読み込み方法の追加";
            /// <summary>"読み込み方法の変更"</summary>
            public const string Title08 = "読み込み方法の変更";
            /// <summary>"読み込み方法の複写"</summary>
            public const string Title09 = "読み込み方法の複写";
            /// <summary>"読み込み方法の削除"</summary>
            public const string Title10 = "読み込み方法の削除";
            /// <summary>"設定の読み込み"</summary>
            public const string Title11 = "設定の読み込み";
            /// <summary>"設定の保存"</summary>
            public const string Title12 = "設定の保存";
            /// <summary>"SPIDER+読み込み設定(圧力試験)"</summary>
            public const string Title13 = "SPIDER+読み込み設定(圧力試験)";

        }
        #endregion

        #region DordeNoMakerSettingDialog
        /// <summary>
        /// 「DordeNoMakerSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DordeNoMakerSettingDialog
        {
            /// <summary>分類が入力されていません。</summary>
            public const string Error01 = "分類が入力されていません。";
            /// <summary>タブが入力されていません。</summary>
            public const string Error02 = "タブが入力されていません。";
            /// <summary>{0}に'{1}'は使用できません。</summary>
            public const string Error03 = "{0}に'{1}'は使用できません。";
        }
        #endregion

        #region CaltanoBimReferenceColor
        /// <summary>
        /// 「CaltaNoBimReferenceColor」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CaltaNoBimReferenceColor
        {
            /// <summary>{0}の色塗り情報を更新しました。</summary>
            public const string Message01 = "{0}の色塗り情報を更新しました。";
            /// <summary>{0}から色情報を参照できませんでした({1})</summary>
            public const string Error01 = "{0}から色情報を参照できませんでした({1})";
            /// <summary>アクセスコードの有効期限が切れているか、無効なアクセスコードです。</summary>
            public const string ErrorReason01 = "アクセスコードの有効期限が切れているか、無効なアクセスコードです。";
            /// <summary>S+BIMの色情報の読み込みに失敗しました。</summary>
            public const string ErrorReason02 = "S+BIMの色情報の読み込みに失敗しました。";
            /// <summary>色情報の取得中</summary>
            public const string TaskWaitDialogMessage = "色情報の取得中";
        }
        #endregion

        #region DordeNoCSVExport
        /// <summary>
        /// 「DordeNoCSVExport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DordeNoCSVExport
        {
            /// <summary>"SPIDER+連携"</summary>
            public const string Text01 = "SPIDER+連携";
            /// <summary>"SPIDER+連携（"</summary>
            public const string Text02 = "SPIDER+連携（";
            /// <summary>"カンマ区切りテキストファイル(*.csv)|*.csv"</summary>
            public const string Filter01 = "カンマ区切りテキストファイル(*.csv)|*.csv";
            /// <summary>"Rebro SPIDER+連携設定ファイル (*.RebroDordeNoCSVExport)|*.RebroDordeNoCSVExport"</summary>
            public const string Filter02 = "Rebro SPIDER+連携設定ファイル (*.RebroDordeNoCSVExport)|*.RebroDordeNoCSVExport";
            /// <summary>アドインの追加を行ってください。</summary>
            public const string Message01 = "アドインの追加を行ってください。";
        }
        #endregion

        #region DordeNoCSVImport
        /// <summary>
        /// 「DordeNoCSVImport」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DordeNoCSVImport
        {
            /// <summary>"SPIDER+連携"</summary>
            public const string Text01 = "SPIDER+連携";
            /// <summary>"SPIDER+連携（"</summary>
            public const string Text02 = "SPIDER+連携（";
            /// <summary>"CSV（カンマ区切り）(*.csv)|*.csv"</summary>
            public const string Filter01 = "CSV（カンマ区切り）(*.csv)|*.csv";
            /// <summary>アドインの追加を行ってください。</summary>
            public const string Message01 = "アドインの追加を行ってください。";
        }
        #endregion

        #region AggregateTemplatePanel

        /// <summary>
        /// 「AggregateTemplatePanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class AggregateTemplatePanel
        {
            /// <summary>テンプレート</summary>
            public const string Text01 = "テンプレート";
            /// <summary>テンプレート1</summary>
            public const string Text02 = "テンプレート1";
            /// <summary>テンプレート2</summary>
            public const string Text03 = "テンプレート2";
            /// <summary>拾い集計テンプレート</summary>
            public const string Text04 = "拾い集計テンプレート";
        }
        #endregion

        #region CutOutDocument
        /// <summary>
        /// 「CutOutDocument」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CutOutDocument
        {        
            /// <summary>切り出し対象</summary>
            public const string Text01 = "切り出し対象";

            /// <summary>図面の切り出し</summary>
            public const string Text02 = "図面の切り出し";

            /// <summary>追加</summary>
            public const string Text03 = "追加";

            /// <summary>編集</summary>
            public const string Text04 = "編集";

            /// <summary>分割</summary>
            public const string Text05 = "分割";

            /// <summary>解除</summary>
            public const string Text06 = "解除";

            /// <summary>"切り出し範囲を指定してください。"</summary>
            public const string Operation01 = "切り出し範囲を指定してください。";
            /// <summary>"変更する切り出し範囲、もしくは変更するハンドルをクリックします。"</summary>
            public const string Operation02 = "変更する切り出し範囲、もしくは変更するハンドルをクリックします。";
            /// <summary>"変更する位置を指定します。"</summary>
            public const string Operation03 = "変更する位置を指定します。";

            /// <summary>"分割する切り出し範囲、もしくは分割するハンドルをクリックします。"</summary>
            public const string Operation04 = "分割する切り出し範囲、もしくは分割するハンドルをクリックします。";
            /// <summary>"分割する位置を指定します。"</summary>
            public const string Operation05 = "分割する位置を指定します。";

            /// <summary>"解除する切り出し範囲を選択します。"</summary>
            public const string Operation06 = "解除する切り出し範囲を選択します。";

            /// <summary>"切り出し範囲の縦・横を0にすることはできません。"</summary>
            public const string Error01 = "切り出し範囲の縦・横を0にすることはできません。";
            /// <summary>"高さ以外の値を0にすることはできません。"</summary>
            public const string Error02 = "高さ以外の値を0にすることはできません。";
            /// <summary>"縦・横・高さの値を0未満にすることはできません。"</summary>
            public const string Error03 = "縦・横・高さの値を0未満にすることはできません。";

            /// <summary>"分割できない形状です。"</summary>
            public const string Error04 = "分割できない形状です。";

            /// <summary>"切り出したファイルの保存に失敗しました。"</summary>
            public const string Error05 = "切り出したファイルの保存に失敗しました。";

            /// <summary>"切り出し範囲を設定してください。"</summary>
            public const string Information01 = "切り出し範囲を設定してください。";

            /// <summary>"新規図面では「図面の切り出し」は行えません。\n現在の図面を保存してください。"</summary>
            public const string Information02 = "新規図面では「図面の切り出し」は行えません。\n現在の図面を保存してください。";

            /// <summary>"「図面の切り出し」を反映するため、現在の図面を上書きしますか？"</summary>
            public const string Information03 = "「図面の切り出し」を反映するため、現在の図面を上書きしますか？";

            /// <summary>辺を移動します。</summary>
            public const string ToolTipText01 = "辺を移動します。";

            /// <summary>高さを変更します。</summary>
            public const string ToolTipText02 = "高さを変更します。";

            /// <summary>切り出し範囲を移動します。</summary>
            public const string ToolTipText03 = "切り出し範囲を移動します。";

            /// <summary>切り出し範囲を回転します。</summary>
            public const string ToolTipText04 = "切り出し範囲を回転します。";

            /// <summary>切り出し範囲を分割します。</summary>
            public const string ToolTipText05 = "切り出し範囲を分割します。";

            /// <summary>切り出しをキャンセルしました。</summary>
            public const string Message01 = "切り出しをキャンセルしました。";



        }
        #endregion

        #region DocumentPropertyCreate
        /// <summary>
        /// 「DocumentPropertyCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class DocumentPropertyCreate
        {
            //データリンクのフィルター文字列は使い回すので実行時に書き換えないこと
            /// <summary>"Excel ブック (*.xlsx)|*.xlsx"</summary>
            public const string CommonDlgFilter01 = "Excel ブック (*.xlsx)|*.xlsx";
            /// <summary>"Microsoft Excelファイル(*.xlsx;*.xlsm)|*.xlsx;*.xlsm"</summary>
            public const string CommonDlgFilter02 = "Microsoft Excelファイル(*.xlsx;*.xlsm)|*.xlsx;*.xlsm";
            /// <summary>"Microsoft Excelファイル(*.xlsx;*.xlsm)|*.xlsx;*.xlsm"</summary>
            public const string CommonDlgFilter03 = "Microsoft Excelファイル(*.xlsx;*.xlsm)|*.xlsx;*.xlsm";
            /// <summary>"Excelブックの読み込みに失敗しました({0})"</summary>
            public const string Error01 = "Excelブックの読み込みに失敗しました({0})";
            /// <summary>"Excelブックの保存に失敗しました({0})"</summary>
            public const string Error02 = "Excelブックの保存に失敗しました({0})";
            /// <summary>"パスが見つかりません。\nパス名を確認して再度入力を行ってください。"</summary>
            public const string Error03 = "パスが見つかりません。\nパス名を確認して再度入力を行ってください。";
            /// <summary>"拡張子を変更することはできません。\nファイル名を確認して再度入力を行ってください。"</summary>
            public const string Error04 = "拡張子を変更することはできません。\nファイル名を確認して再度入力を行ってください。";
            /// <summary>参照中</summary>
            public const string Message01 = "参照中";
            /// <summary>ロードできませんでした</summary>
            public const string Message02 = "ロードできませんでした";
            /// <summary>OK後に参照を更新します</summary>
            public const string Message03 = "OK後に参照を更新します";
            /// <summary>このURLには対応していません。</summary>
            public const string Message04 = "このURLには対応していません。";
            /// <summary>ファイルの情報を取得できませんでした。</summary>
            public const string Message05 = "ファイルの情報を取得できませんでした。";
            /// <summary>"物件情報"</summary>
            public const string Tab01 = "物件情報";
            /// <summary>"図面情報"</summary>
            public const string Tab02 = "図面情報";
            /// <summary>"設計用屋外条件"</summary>
            public const string Tab03 = "設計用屋外条件";
            /// <summary>ファイル名</summary>
            public const string Title01 = "ファイル名";
            /// <summary>レイアウトグループ名</summary>
            public const string Title02 = "レイアウトグループ名";
            /// <summary>レイアウト名</summary>
            public const string Title03 = "レイアウト名";
        }
        #endregion

        #region "CustomPropertyCreate"

        /// <summary>
        /// 「CustomPropertyCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CustomPropertyCreate
        {
            /// <summary>"カスタムプロパティの編集"</summary>
            public const string Text01 = "カスタムプロパティの編集";
            /// <summary>"テキスト"</summary>
            public const string Text02 = "テキスト";
            /// <summary>"条件式"</summary>
            public const string Text03 = "条件式";
            /// <summary>"組み合わせ"</summary>
            public const string Text04 = "組み合わせ";
            /// <summary>"カスタムプロパティの組み合わせ項目"</summary>
            public const string Text05 = "カスタムプロパティの組み合わせ項目";
            /// <summary>"カスタムプロパティの読み込み"</summary>
            public const string Text06 = "カスタムプロパティの読み込み";
            /// <summary>"同名のカスタムプロパティが存在します。\n読み込み方法を選択してください。"</summary>
            public const string Text07 = "同名のカスタムプロパティが存在します。\n読み込み方法を選択してください。";
            /// <summary>"電気"</summary>
            public const string Text08 = "電気";
            /// <summary>"それ以外"</summary>
            public const string Text09 = "それ以外";
            /// <summary>"、または"</summary>
            public const string Text10 = "、または";
            /// <summary>"、かつ"</summary>
            public const string Text11 = "、かつ";
            /// <summary>"条件の追加"</summary>
            public const string Text12 = "条件の追加";
            /// <summary>"条件の編集"</summary>
            public const string Text13 = "条件の編集";
            /// <summary>"値"</summary>
            public const string Text14 = "値";
            /// <summary>"分類の追加"</summary>
            public const string Text15 = "分類の追加";
            /// <summary>"分類の複写"</summary>
            public const string Text16 = "分類の複写";
            /// <summary>"分類名の変更"</summary>
            public const string Text17 = "分類名の変更";
            /// <summary>"分類の並び替え"</summary>
            public const string Text18 = "分類の並び替え";
            /// <summary>"分類の削除"</summary>
            public const string Text19 = "分類の削除";
            /// <summary>"分類名"</summary>
            public const string Text20 = "分類名";
            /// <summary>"計算式"</summary>
            public const string Text21 = "計算式";
            /// <summary>[{0}]が[{1}]以上</summary>
            public const string TextFormat01 = "[{0}]が[{1}]以上";
            /// <summary>[{0}]が[{1}]以下</summary>
            public const string TextFormat02 = "[{0}]が[{1}]以下";
            /// <summary>[{0}]が[{1}]より大きい</summary>
            public const string TextFormat03 = "[{0}]が[{1}]より大きい";
            /// <summary>[{0}]が[{1}]より小さい</summary>
            public const string TextFormat04 = "[{0}]が[{1}]より小さい";
            /// <summary>[{0}]が[{1}]を含む</summary>
            public const string TextFormat05 = "[{0}]が[{1}]を含む";
            /// <summary>[{0}]が[{1}]を含まない</summary>
            public const string TextFormat06 = "[{0}]が[{1}]を含まない";
            /// <summary>[{0}]が[{1}]と等しい</summary>
            public const string TextFormat07 = "[{0}]が[{1}]と等しい";
            /// <summary>[{0}]が[{1}]と等しくない</summary>
            public const string TextFormat08 = "[{0}]が[{1}]と等しくない";
            /// <summary>[{0}]が今日と同じ</summary>
            public const string TextFormat09 = "[{0}]が今日と同じ";
            /// <summary>[{0}]が今日より[{1}]日後</summary>
            public const string TextFormat10 = "[{0}]が今日より[{1}]日後";
            /// <summary>[{0}]が今日より[{1}]日後以降</summary>
            public const string TextFormat11 = "[{0}]が今日より[{1}]日後以降";
            /// <summary>[{0}]が今日より[{1}]日後以前</summary>
            public const string TextFormat12 = "[{0}]が今日より[{1}]日後以前";
            /// <summary>[{0}]が未設定</summary>
            public const string TextFormat13 = "[{0}]が未設定";
            /// <summary>Excelファイルを出力しました。</summary>
            public const string Message01 = "Excelファイルを出力しました。";
            /// <summary>現在の分類を削除します。よろしいですか？</summary>
            public const string Message02 = "現在の分類を削除します。よろしいですか？";
            /// <summary>項目のない分類は削除されます。よろしいですか？</summary>
            public const string Message03 = "項目のない分類は削除されます。よろしいですか？";
            /// <summary>"下記の制限で一部の項目が読み込めませんでした。\r\n空の分類は読み込めません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は分類名に使用できません。\r\n分類名の末尾に「_」は使用できません。"</summary>
            public const string Warning01 = "下記の制限で一部の項目が読み込めませんでした。\r\n空の分類は読み込めません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は分類名に使用できません。\r\n分類名の末尾に「_」は使用できません。";
            /// <summary>項目名が設定されていません。</summary>
            public const string Error01 = "項目名が設定されていません。";
            /// <summary>入力された項目名は既に分類「{0}」に存在します。</summary>
            public const string Error02 = "入力された項目名は既に分類「{0}」に存在します。";
            /// <summary>追加する要素が設定されていません。</summary>
            public const string Error03 = "追加する要素が設定されていません。";
            /// <summary>条件が正しく設定されていません。</summary>
            public const string Error04 = "条件が正しく設定されていません。";
            /// <summary>このカスタムプロパティを参照するカスタムプロパティは条件に設定できません。</summary>
            public const string Error05 = "このカスタムプロパティを参照するカスタムプロパティは条件に設定できません。";
            /// <summary>組み合わせが設定されていません。</summary>
            public const string Error06 = "組み合わせが設定されていません。";
            /// <summary>"値が設定されていません。"</summary>
            public const string Error07 = "値が設定されていません。";
            /// <summary>"Excelの保存に失敗しました。"</summary>
            public const string Error08 = "Excelの保存に失敗しました。";
            /// <summary>"Excelの読み込みに失敗しました。: {0}"</summary>
            public const string Error09 = "Excelの読み込みに失敗しました。: {0}";
            /// <summary>"入力された値は既に存在します。"</summary>
            public const string Error10 = "入力された値は既に存在します。";
            /// <summary>"分類名が設定されていません。"</summary>
            public const string Error11 = "分類名が設定されていません。";
            /// <summary>"入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。"</summary>
            public const string Error12 = "入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。";
            /// <summary>"入力された分類名は使用できません。\r\n循環参照になるため設定できません。"</summary>
            public const string Error13 = "入力された分類名は使用できません。\r\n循環参照になるため設定できません。";
            /// <summary>選択された項目名「{0}」は既に分類「{1}」に存在します。</summary>
            public const string Error14 = "選択された項目名「{0}」は既に分類「{1}」に存在します。";

        }
        #endregion

        #region ViewportPrint
        /// <summary>
        /// 「ViewportPrint」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ViewportPrint
        {
            /// <summary>"印刷"</summary>
            public const string PanelText01 = "印刷";
        }
        #endregion

        #region ConnectInspect

        /// <summary>
        /// 「ConnectInspect」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ConnectInspect
        {
            /// <summary>外部参照図面</summary>
            public const string Text01 = "外部参照図面";

            /// <summary>接続・サイズ検査エラー未接続</summary>
            public const string InspectError01 = "【未接続】";
            /// <summary>接続・サイズ検査エラーずれ</summary>
            public const string InspectError02 = "【ずれ】";
            /// <summary>接続・サイズ検査エラー用途</summary>
            public const string InspectError03 = "【用途】";
            /// <summary>接続・サイズ検査エラーサイズ</summary>
            public const string InspectError04 = "【サイズ】";
            /// <summary>接続・サイズ検査エラー材料</summary>
            public const string InspectError05 = "【材料】";
            /// <summary>接続・サイズ検査エラー媒介</summary>
            public const string InspectError06 = "【媒介】";
            /// <summary>接続・サイズ検査エラー桝</summary>
            public const string InspectError07 = "【桝】";
            /// <summary>接続・サイズ検査エラーその他</summary>
            public const string InspectError08 = "【その他】";

            /// <summary>接続・サイズ検査エラーメッセージ媒介</summary>
            public const string InspectMessage01 = "媒介が必要なため接続できません。";
            /// <summary>接続・サイズ検査エラーメッセージ桝</summary>
            public const string InspectMessage02 = "桝高さが維持できません。";
            /// <summary>"ずれ {0}mm、離れ {1}mm"</summary>
            public const string InspectFormat01 = "ずれ {0}mm、離れ {1}mm";
            /// <summary>"ずれ {0}mm"</summary>
            public const string InspectFormat02 = "ずれ {0}mm";
            /// <summary>"離れ {0}mm"</summary>
            public const string InspectFormat03 = "離れ {0}mm";

            /// <summary>"[開始する]ボタンを押して、図面全体の端部に対して接続位置、サイズ、用途、材料を検査します。"</summary>
            public const string OperationMessage01 = "[開始する]ボタンを押して、図面全体の端部に対して接続位置、サイズ、用途、材料を検査します。";
            /// <summary>"[開始する]ボタンを押して、カレントビューの端部に対して接続位置、サイズ、用途、材料を検査します。"</summary>
            public const string OperationMessage02 = "[開始する]ボタンを押して、カレントビューの端部に対して接続位置、サイズ、用途、材料を検査します。";
            /// <summary>"要素を選択し、[開始する]ボタンを押します。選択した要素内の端部に対して接続位置、サイズ、用途、材料を検査します。"</summary>
            public const string OperationMessage03 = "要素を選択し、[開始する]ボタンを押します。選択した要素内の端部に対して接続位置、サイズ、用途、材料を検査します。";

            /// <summary>"開始"</summary>
            public const string PanelText01 = "開始";
            /// <summary>"組み合わせ"</summary>
            public const string PanelText02 = "組み合わせ";
            /// <summary>"検査対象"</summary>
            public const string PanelText03 = "検査対象";

            /// <summary>"[ルート端部の接続確認]"</summary>
            public const string SearchKeyword = "[ルート端部の接続確認]";
        }
        #endregion

        #region IlluminanceDistribution

        /// <summary>
        /// 「IlluminanceDistributionCalculationTermsPanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class IlluminanceDistributionCalculationTermsPanel
        {
            /// <summary>"計算条件"</summary>
            public const string PanelText = "計算条件";
        }

        /// <summary>
        /// 「IlluminanceDistributionRoomShapePanel」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class IlluminanceDistributionRoomShapePanel
        {
            /// <summary>"部屋形状"</summary>
            public const string PanelText = "部屋形状";
            /// <summary>"対角の２点を指定"</summary>
            public const string Text01 = "対角の２点を指定";
            /// <summary>"任意の端点を指定"</summary>
            public const string Text02 = "任意の端点を指定";
            /// <summary>"部屋を選択"</summary>
            public const string Text03 = "部屋を選択";
            /// <summary>"天井高さ"</summary>
            public const string Text04 = "天井高さ";
            /// <summary>"作業面高さ"</summary>
            public const string Text05 = "作業面高さ";
        }

        /// <summary>
        /// 「IlluminanceDistribution」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class IlluminanceDistribution
        {
            /// <summary>アドインの追加を行ってください。</summary>
            public const string Text01 = "アドインの追加を行ってください。";
            /// <summary>3点未満の部屋を設定することはできません。</summary>
            public const string Text02 = "3点未満の部屋を設定することはできません。";
            /// <summary>照度分布図を出力することができませんでした。</summary>
            public const string Text03 = "照度分布図を出力することができませんでした。";
            /// <summary>エリアの点数が制限を超えています。端点を240点以上指定することはできません。</summary>
            public const string Text04 = "エリアの点数が制限を超えています。端点を240点以上指定することはできません。";
            /// <summary>他の辺と交差した部屋を設定することはできません。</summary>
            public const string Text05 = "他の辺と交差した部屋を設定することはできません。";
            /// <summary>照明器具表・計算結果表を出力することができませんでした。</summary>
            public const string Text06 = "照明器具表・計算結果表を出力することができませんでした。";
            /// <summary>"ルミナスプランナーが見つかりません。( {0} )"</summary>
            public const string Text07 = "ルミナスプランナーが見つかりません。( {0} )";

            /// <summary>"部屋の対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)"</summary>
            public const string Text08 = "部屋の対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
            /// <summary>"部屋の頂点を指定します。反時計周りで稜線が交差しないように指定してください。(断面ビューからの指定はできません)"</summary>
            public const string Text09 = "部屋の頂点を指定します。反時計周りで稜線が交差しないように指定してください。(断面ビューからの指定はできません)";
            /// <summary>"部屋を選択します。"</summary>
            public const string Text10 = "部屋を選択します。";

            /// <summary>"照明器具表、計算結果表を配置する位置を指定します"</summary>
            public const string Text11 = "照明器具表、計算結果表を配置する位置を指定します";
            /// <summary>"照明器具表、計算結果表を作成しています"</summary>
            public const string Text12 = "照明器具表、計算結果表を作成しています";
            /// <summary>"照度分布図を作成しています"</summary>
            public const string Text13 = "照度分布図を作成しています";
            /// <summary>"照度分布図"</summary>
            public const string Text14 = "照度分布図";
            /// <summary>"汎用"</summary>
            public const string Text15 = "汎用";
        }

        /// <summary>
        /// 「IlluminanceCalculation」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class IlluminanceCalculation
        {
            /// <summary>指定された部屋の中に照明器具がありません。照度分布図は正しく作成されません。</summary>
            public const string Error01 = "指定された部屋の中に照明器具がありません。照度分布図は正しく作成されません。";
            /// <summary>部屋の指定が正しく行われませんでした。照度分布図は正しく作成されません。</summary>
            public const string Error02 = "部屋の指定が正しく行われませんでした。照度分布図は正しく作成されません。";
            /// <summary>指定された部屋の高さに照明器具がありません。照度分布図は正しく作成されません。</summary>
            public const string Error03 = "指定された部屋の高さに照明器具がありません。照度分布図は正しく作成されません。";
            /// <summary>出力可能な要素がありません。</summary>
            public const string Error04 = "出力可能な要素がありません。";
            /// <summary>以下の照明器具に配光データが設定されていません。\n</summary>
            public const string Error05 = "以下の照明器具に配光データが設定されていません。\n";
            /// <summary>計算フォーマットの作成ができませんでした。</summary>
            public const string Error06 = "計算フォーマットの作成ができませんでした。";
            /// <summary>"(名称なし)"</summary>
            public const string Error07 = "(名称なし)";
            /// <summary>以下の照明器具に配光データが設定されていません。</summary>
            public const string Error08 = "以下の照明器具に配光データが設定されていません。";
        }

        #endregion

        #region CatendaHub
        /// <summary>
        /// 「CatendaHub」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class CatendaHub
        {
            /// <summary>"アラウンドビュー"</summary>
            public const string Text01 = "アラウンドビュー";

            /// <summary>"画像の作成に失敗しました。"</summary>
            public const string Error01 = "画像の作成に失敗しました。";

            /// <summary>"現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。"</summary>
            public const string ErrorFormat01 = "現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。";
        }
        #endregion

        #region RoomSpecificationSetting
        /// <summary>
        /// 「RoomSpecificationSetting」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecificationSetting
        {
            /// <summary>"分類の複写"</summary>
            public const string Text01 = "分類の複写";
            /// <summary>"分類"</summary>
            public const string Text02 = "分類";
            /// <summary>"分類の削除"</summary>
            public const string Text03 = "分類の削除";
            /// <summary>"分類の保存"</summary>
            public const string Text04 = "分類の保存";
            /// <summary>"分類の一覧"</summary>
            public const string Text05 = "分類の一覧";
            /// <summary>"Rebro部屋諸元設定ファイル"</summary>
            public const string Text06 = "Rebro部屋諸元設定ファイル";
            /// <summary>"部屋諸元"</summary>
            public const string Text07 = "部屋諸元";
            /// <summary>"分類の読み込み"</summary>
            public const string Text08 = "分類の読み込み";
            /// <summary>"追加するプロパティを参照する要素を選択します"</summary>
            public const string Text09 = "追加するプロパティを参照する要素を選択します";

            /// <summary>"「{0}」の分類を削除しますか？"</summary>
            public const string Warning01 = "「{0}」の分類を削除しますか？";

            /// <summary>"部屋諸元設定設定ファイルの保存に失敗しました。"</summary>
            public const string Error01 = "部屋諸元設定設定ファイルの保存に失敗しました。";

        }
        #endregion

        #region RoomSpecification
        /// <summary>
        /// 「RoomSpecification」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecification
        {
            /// <summary>"図面から部屋名の取得"</summary>
            public const string Text01 = "図面から部屋名の取得";

            /// <summary>"機器の追加"</summary>
            public const string Text02 = "機器の追加";

            /// <summary>"機器の編集"</summary>
            public const string Text03 = "機器の編集";

            /// <summary>"参照する機器器具を選択します"</summary>
            public const string Text04 = "参照する機器器具を選択します";

            /// <summary>"機器番号"</summary>
            public const string Text05 = "機器番号";

            /// <summary>"基準フロア"</summary>
            public const string Text06 = "基準フロア";

            /// <summary>"部屋名"</summary>
            public const string Text07 = "部屋名";

            /// <summary>"部材"</summary>
            public const string Text08 = "部材";

            /// <summary>"機器番号"</summary>
            public const string Text09 = "機器番号";

            /// <summary>"レイヤー"</summary>
            public const string Text10 = "レイヤー";

            /// <summary>"台数"</summary>
            public const string Text11 = "台数";

            /// <summary>"(小計)"</summary>
            public const string Text12 = "(小計)";
            /// <summary>分類の追加</summary>
            public const string Text13 = "分類の追加";
            /// <summary>分類名</summary>
            public const string Text14 = "分類名";
            /// <summary>グループ</summary>
            public const string Text15 = "グループ";
            /// <summary>フロア名</summary>
            public const string Text16 = "フロア名";
            /// <summary>部屋名</summary>
            public const string Text17 = "部屋名";

            /// <summary>"部屋が見つかりませんでした。"</summary>
            public const string Error01 = "部屋が見つかりませんでした。";
            /// <summary>ファイルの読み込みに失敗しました。({0})</summary>
            public const string Error02 = "ファイルの読み込みに失敗しました。({0})";
        }
        #endregion

        #region RoomSpecificationLoadFromExcelDialog
        /// <summary>
        /// 「RoomSpecificationLoadFromExcelDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecificationLoadFromExcelDialog
        {
            /// <summary>"タイトル表示名"</summary>
            public const string Text01 = "タイトル表示名";
            /// <summary>"指定なし"</summary>
            public const string Text02 = "指定なし";
            /// <summary>"読み取り専用"</summary>
            public const string Text03 = "読み取り専用";
            /// <summary>"キー"</summary>
            public const string Text04 = "キー";

            /// <summary>"種類"</summary>
            public const string Text05 = "種類";
            /// <summary>"Excelのタイトル"</summary>
            public const string Text06 = "Excelのタイトル";
            /// <summary>"Excelの値"</summary>
            public const string Text07 = "Excelの値";
            /// <summary>"Excelファイルの参照"</summary>
            public const string Text08 = "Excelファイルの参照";

          
            /// <summary>"Microsoft Office Excel ブック"</summary>
            public const string Text09 = "Microsoft Office Excel ブック";
            /// <summary>"タイトル"</summary>
            public const string Text10 = "タイトル";
            /// <summary>"値"</summary>
            public const string Text11 = "値";
            /// <summary>"ファイルの参照"</summary>
            public const string Text12 = "ファイルの参照";

            /// <summary>"分類名を入力してください。"</summary>
            public const string Message01 = "分類名を入力してください。";
          
            /// <summary>"指定された分類名は既に使用されています。"</summary>
            public const string Message02 = "指定された分類名は既に使用されています。";
           
            /// <summary>"分類名に'{0}'は使用できません。"</summary>
            public const string Message03 = "分類名に'{0}'は使用できません。";
        }
        #endregion

        #region RoomSpecificationFromBLoop
        /// <summary>
        /// 「RoomSpecificationFromBLoop」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecificationFromBLoop
        {
            /// <summary>"連携元参照領域"</summary>
            public const string Text01 = "連携元参照領域";
            /// <summary>"番号"</summary>
            public const string Text02 = "番号";
            /// <summary>"室用途居室区分"</summary>
            public const string Text03 = "室用途居室区分";
            /// <summary>"天井高[mm]"</summary>
            public const string Text04 = "天井高[mm]";
            /// <summary>"床高[mm]"</summary>
            public const string Text05 = "床高[mm]";
            /// <summary>"床面積[㎡]"</summary>
            public const string Text06 = "床面積[㎡]";
            /// <summary>"容積[㎥]"</summary>
            public const string Text07 = "容積[㎥]";
            /// <summary>"空調非空調"</summary>
            public const string Text08 = "空調非空調";
            /// <summary>"空調"</summary>
            public const string Text09 = "空調";
            /// <summary>"非空調(換気なし)"</summary>
            public const string Text10 = "非空調(換気なし)";
            /// <summary>"空調負荷区分"</summary>
            public const string Text11 = "空調負荷区分";

            /// <summary>"部屋諸元(B-LOOP)"</summary>
            public const string Text12 = "部屋諸元(B-LOOP)";
            /// <summary>"夏期 乾球温度[℃]"</summary>
            public const string Text13 = "夏期 乾球温度[℃]";
            /// <summary>"夏期 相対湿度[%]"</summary>
            public const string Text14 = "夏期 相対湿度[%]";
            /// <summary>"冬期 乾球温度[℃]"</summary>
            public const string Text15 = "冬期 乾球温度[℃]";
            /// <summary>"冬期 相対湿度[%]"</summary>
            public const string Text16 = "冬期 相対湿度[%]";
            /// <summary>"照明負荷[W/㎡]"</summary>
            public const string Text17 = "照明負荷[W/㎡]";
            /// <summary>"照明負荷[W/室]"</summary>
            public const string Text18 = "照明負荷[W/室]";
            /// <summary>"人員密度[人/㎡]"</summary>
            public const string Text19 = "人員密度[人/㎡]";
            /// <summary>"人員[人/室]"</summary>
            public const string Text20 = "人員[人/室]";
            /// <summary>"人体負荷 顕熱SH[W/人]"</summary>
            public const string Text21 = "人体負荷 顕熱SH[W/人]";
            /// <summary>"人体負荷 潜熱LH[W/人]"</summary>
            public const string Text22 = "人体負荷 潜熱LH[W/人]";
            /// <summary>"事務OA機器 消費電力[W/㎡]"</summary>
            public const string Text23 = "事務OA機器 消費電力[W/㎡]";
            /// <summary>"事務OA機器 負荷率[%]"</summary>
            public const string Text24 = "事務OA機器 負荷率[%]";
            /// <summary>"複写機大型機器 消費電力[W]"</summary>
            public const string Text25 = "複写機大型機器 消費電力[W]";
            /// <summary>"複写機大型機器 負荷率[%]"</summary>
            public const string Text26 = "複写機大型機器 負荷率[%]";
            /// <summary>"その他 顕熱[W]"</summary>
            public const string Text27 = "その他 顕熱[W]";
            /// <summary>"その他 潜熱[W]"</summary>
            public const string Text28 = "その他 潜熱[W]";
            /// <summary>"外気負荷 外気量[㎥/人]"</summary>
            public const string Text29 = "外気負荷 外気量[㎥/人]";
            /// <summary>"外気負荷 外気量[㎥/室]"</summary>
            public const string Text30 = "外気負荷 外気量[㎥/室]";
            /// <summary>"全熱交換効率 夏期[%]"</summary>
            public const string Text31 = "全熱交換効率 夏期[%]";
            /// <summary>"全熱交換効率 冬期[%]"</summary>
            public const string Text32 = "全熱交換効率 冬期[%]";
            /// <summary>"換気回数[回/h]"</summary>
            public const string Text33 = "換気回数[回/h]";
            /// <summary>"必要換気量[㎥/h]"</summary>
            public const string Text34 = "必要換気量[㎥/h]";
            /// <summary>"換気方法"</summary>
            public const string Text35 = "換気方法";

            /// <summary>"空調諸元(B-LOOP)"</summary>
            public const string Text36 = "空調諸元(B-LOOP)";
            /// <summary>"外皮＋内部＋外気"</summary>
            public const string Text37 = "外皮＋内部＋外気";
            /// <summary>"夏期 室内顕熱負荷SH 09時[W]"</summary>
            public const string Text38 = "夏期 室内顕熱負荷SH 09時[W]";
            /// <summary>"夏期 室内顕熱負荷SH 12時[W]"</summary>
            public const string Text39 = "夏期 室内顕熱負荷SH 12時[W]";
            /// <summary>"夏期 室内顕熱負荷SH 14時[W]"</summary>
            public const string Text40 = "夏期 室内顕熱負荷SH 14時[W]";
            /// <summary>"夏期 室内顕熱負荷SH 16時[W]"</summary>
            public const string Text41 = "夏期 室内顕熱負荷SH 16時[W]";
            /// <summary>"夏期 室内潜熱負荷LH 09時[W]"</summary>
            public const string Text42 = "夏期 室内潜熱負荷LH 09時[W]";
            /// <summary>"夏期 室内潜熱負荷LH 12時[W]"</summary>
            public const string Text43 = "夏期 室内潜熱負荷LH 12時[W]";
            /// <summary>"夏期 室内潜熱負荷LH 14時[W]"</summary>
            public const string Text44 = "夏期 室内潜熱負荷LH 14時[W]";
            /// <summary>"夏期 室内潜熱負荷LH 16時[W]"</summary>
            public const string Text45 = "夏期 室内潜熱負荷LH 16時[W]";
            /// <summary>"夏期 室内全熱負荷TH 09時[W]"</summary>
            public const string Text46 = "夏期 室内全熱負荷TH 09時[W]";
            /// <summary>"夏期 室内全熱負荷TH 12時[W]"</summary>
            public const string Text47 = "夏期 室内全熱負荷TH 12時[W]";
            /// <summary>"夏期 室内全熱負荷TH 14時[W]"</summary>
            public const string Text48 = "夏期 室内全熱負荷TH 14時[W]";
            /// <summary>"夏期 室内全熱負荷TH 16時[W]"</summary>
            public const string Text49 = "夏期 室内全熱負荷TH 16時[W]";
            /// <summary>"冬期 室内顕熱負荷SH[W]"</summary>
            public const string Text50 = "冬期 室内顕熱負荷SH[W]";
            /// <summary>"冬期 室内潜熱負荷LH[W]"</summary>
            public const string Text51 = "冬期 室内潜熱負荷LH[W]";
            /// <summary>"冬期 室内全熱負荷TH[W]"</summary>
            public const string Text52 = "冬期 室内全熱負荷TH[W]";
            /// <summary>"夏期 外気顕熱負荷 09時[W]"</summary>
            public const string Text53 = "夏期 外気顕熱負荷 09時[W]";
            /// <summary>"夏期 外気顕熱負荷 12時[W]"</summary>
            public const string Text54 = "夏期 外気顕熱負荷 12時[W]";
            /// <summary>"夏期 外気顕熱負荷 14時[W]"</summary>
            public const string Text55 = "夏期 外気顕熱負荷 14時[W]";
            /// <summary>"夏期 外気顕熱負荷 16時[W]"</summary>
            public const string Text56 = "夏期 外気顕熱負荷 16時[W]";
            /// <summary>"夏期 外気潜熱負荷 09時[W]"</summary>
            public const string Text57 = "夏期 外気潜熱負荷 09時[W]";
            /// <summary>"夏期 外気潜熱負荷 12時[W]"</summary>
            public const string Text58 = "夏期 外気潜熱負荷 12時[W]";
            /// <summary>"夏期 外気潜熱負荷 14時[W]"</summary>
            public const string Text59 = "夏期 外気潜熱負荷 14時[W]";
            /// <summary>"夏期 外気潜熱負荷 16時[W]"</summary>
            public const string Text60 = "夏期 外気潜熱負荷 16時[W]";
            /// <summary>"夏期 外気全熱負荷 09時[W]"</summary>
            public const string Text61 = "夏期 外気全熱負荷 09時[W]";
            /// <summary>"夏期 外気全熱負荷 12時[W]"</summary>
            public const string Text62 = "夏期 外気全熱負荷 12時[W]";
            /// <summary>"夏期 外気全熱負荷 14時[W]"</summary>
            public const string Text63 = "夏期 外気全熱負荷 14時[W]";
            /// <summary>"夏期 外気全熱負荷 16時[W]"</summary>
            public const string Text64 = "夏期 外気全熱負荷 16時[W]";
            /// <summary>"冬期 外気顕熱負荷[W]"</summary>
            public const string Text65 = "冬期 外気顕熱負荷[W]";
            /// <summary>"冬期 外気潜熱負荷[W]"</summary>
            public const string Text66 = "冬期 外気潜熱負荷[W]";
            /// <summary>"冬期 外気全熱負荷[W]"</summary>
            public const string Text67 = "冬期 外気全熱負荷[W]";

            /// <summary>"空調負荷計算結果(B-LOOP)"</summary>
            public const string Text68 = "空調負荷計算結果(B-LOOP)";
            /// <summary>"地名"</summary>
            public const string Text69 = "地名";
            /// <summary>"夏期 最多風向"</summary>
            public const string Text70 = "夏期 最多風向";
            /// <summary>"冬期 最多風向"</summary>
            public const string Text71 = "冬期 最多風向";
            /// <summary>"夏期 乾球温度 日最高[℃]"</summary>
            public const string Text72 = "夏期 乾球温度 日最高[℃]";
            /// <summary>"夏期 乾球温度 09時[℃]"</summary>
            public const string Text73 = "夏期 乾球温度 09時[℃]";
            /// <summary>"夏期 乾球温度 12時[℃]"</summary>
            public const string Text74 = "夏期 乾球温度 12時[℃]";
            /// <summary>"夏期 乾球温度 14時[℃]"</summary>
            public const string Text75 = "夏期 乾球温度 14時[℃]";
            /// <summary>"夏期 乾球温度 16時[℃]"</summary>
            public const string Text76 = "夏期 乾球温度 16時[℃]";
            /// <summary>"夏期 絶対湿度 09時[kg/kg(DA)]"</summary>
            public const string Text77 = "夏期 絶対湿度 09時[kg/kg(DA)]";
            /// <summary>"夏期 絶対湿度 12時[kg/kg(DA)]"</summary>
            public const string Text78 = "夏期 絶対湿度 12時[kg/kg(DA)]";
            /// <summary>"夏期 絶対湿度 14時[kg/kg(DA)]"</summary>
            public const string Text79 = "夏期 絶対湿度 14時[kg/kg(DA)]";
            /// <summary>"夏期 絶対湿度 16時[kg/kg(DA)]"</summary>
            public const string Text80 = "夏期 絶対湿度 16時[kg/kg(DA)]";
            /// <summary>"夏期 相対湿度 09時[%]"</summary>
            public const string Text81 = "夏期 相対湿度 09時[%]";
            /// <summary>"夏期 相対湿度 12時[%]"</summary>
            public const string Text82 = "夏期 相対湿度 12時[%]";
            /// <summary>"夏期 相対湿度 14時[%]"</summary>
            public const string Text83 = "夏期 相対湿度 14時[%]";
            /// <summary>"夏期 相対湿度 16時[%]"</summary>
            public const string Text84 = "夏期 相対湿度 16時[%]";
            /// <summary>"夏期 比エンタルピー 09時[kJ/kg(DA)]"</summary>
            public const string Text85 = "夏期 比エンタルピー 09時[kJ/kg(DA)]";
            /// <summary>"夏期 比エンタルピー 12時[kJ/kg(DA)]"</summary>
            public const string Text86 = "夏期 比エンタルピー 12時[kJ/kg(DA)]";
            /// <summary>"夏期 比エンタルピー 14時[kJ/kg(DA)]"</summary>
            public const string Text87 = "夏期 比エンタルピー 14時[kJ/kg(DA)]";
            /// <summary>"夏期 比エンタルピー 16時[kJ/kg(DA)]"</summary>
            public const string Text88 = "夏期 比エンタルピー 16時[kJ/kg(DA)]";
            /// <summary>"夏期 湿球温度 09時[℃]"</summary>
            public const string Text89 = "夏期 湿球温度 09時[℃]";
            /// <summary>"夏期 湿球温度 12時[℃]"</summary>
            public const string Text90 = "夏期 湿球温度 12時[℃]";
            /// <summary>"夏期 湿球温度 14時[℃]"</summary>
            public const string Text91 = "夏期 湿球温度 14時[℃]";
            /// <summary>"夏期 湿球温度 16時[℃]"</summary>
            public const string Text92 = "夏期 湿球温度 16時[℃]";
            /// <summary>"冬期 乾球温度[℃]"</summary>
            public const string Text93 = "冬期 乾球温度[℃]";
            /// <summary>"冬期 絶対湿度[kg/kg(DA)]"</summary>
            public const string Text94 = "冬期 絶対湿度[kg/kg(DA)]";
            /// <summary>"冬期 相対湿度[%]"</summary>
            public const string Text95 = "冬期 相対湿度[%]";
            /// <summary>"冬期 比エンタルピー[kJ/kg(DA)]"</summary>
            public const string Text96 = "冬期 比エンタルピー[kJ/kg(DA)]";
            /// <summary>"冬期 湿球温度[℃]"</summary>
            public const string Text97 = "冬期 湿球温度[℃]";

            /// <summary>"部屋名"</summary>
            public const string Text98 = "部屋名";

            /// <summary>
            /// Reads 'Please add the add-in.' The same sentence also exists as
            /// DradaVanExport.Error01, DordeNoCSVExport.Message01, DordeNoCSVImport.Message01,
            /// IlluminanceDistribution.Text01 and InfiPointsSetting.Error01, under member names of
            /// different kinds (Error, Message, Text). Each is its own constant, so a reworded
            /// prompt must be changed in every class that should show it.
            /// </summary>
            public const string Message01 = "アドインの追加を行ってください。";
            /// <summary>"未対応のバージョンのため、読み込むことができません。"</summary>
            public const string Message02 = "未対応のバージョンのため、読み込むことができません。";

            /// <summary>"[開始する]ボタンを押します。"</summary>
            public const string OperationMessage01 = "[開始する]ボタンを押します。";

            /// <summary>"諸元データ"</summary>
            public const string FilterText01 = "諸元データ";
        }
        #endregion

        #region RoomSpecificationFromBLoopLoadRoomSettingDialog
        /// <summary>
        /// 「RoomSpecificationFromBLoopLoadRoomSettingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecificationFromBLoopLoadRoomSettingDialog
        {
            /// <summary>"部屋(B-LOOP)"</summary>
            public const string Text01 = "部屋(B-LOOP)";
        }
        #endregion

        #region RoomSpecificationFromBLoopFloorAndRoomMappingDialog
        /// <summary>
        /// 「RoomSpecificationFromBLoopFloorAndRoomMappingDialog」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class RoomSpecificationFromBLoopFloorAndRoomMappingDialog
        {
            /// <summary>"フロア(B-LOOP)"</summary>
            public const string Text01 = "フロア(B-LOOP)";
            /// <summary>"部屋(B-LOOP)"</summary>
            public const string Text02 = "部屋(B-LOOP)";
            /// <summary>"フロア(レブロ)"</summary>
            public const string Text03 = "フロア(レブロ)";
            /// <summary>"部屋(レブロ)"</summary>
            public const string Text04 = "部屋(レブロ)";
            /// <summary>"フロア(レブロ)、部屋(レブロ)の組み合わせが重複しています。({0}、{1})"</summary>
            public const string Message01 = "フロア(レブロ)、部屋(レブロ)の組み合わせが重複しています。({0}、{1})";
        }

        #endregion

        #region ArchitectureBaseLineCreate
        /// <summary>
        /// 「ArchitectureBaseLineCreate」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class ArchitectureBaseLineCreate
        {
            /// <summary>
            /// フロア線を作成する範囲を指定します
            /// </summary>
            public const string Operation01 = "フロア線を作成する範囲を指定します";

            /// <summary>指定された範囲内にフロア線がありません。</summary>
            public const string Warning01 = "指定された範囲内にフロア線がありません。";
        }
        #endregion

        #region InfiPointsSetting
        /// <summary>
        /// 「InfiPointsSetting」クラスで使用されている、日本語文字列の定義クラス
        /// </summary>
        public class InfiPointsSetting
        {
            /// <summary>"InfiPointsプロジェクト (*.ifprojx)|*.ifprojx"</summary>
            public const string Text01 = "InfiPointsプロジェクト (*.ifprojx)|*.ifprojx";

            /// <summary>"InfiPointsプロジェクトの選択"</summary>
            public const string Text02 = "InfiPointsプロジェクトの選択";

            /// <summary>"アドインの追加を行ってください。"</summary>
            public const string Error01 = "アドインの追加を行ってください。";

            /// <summary>"DirectXのバージョンの設定がDirectX9のため、CGウィンドウに点群を表示できません。"</summary>
            public const string Warning01 = "DirectXのバージョンの設定がDirectX9のため、CGウィンドウに点群を表示できません。";
        }
        #endregion
        #endregion
    }
}
