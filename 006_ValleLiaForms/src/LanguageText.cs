/*
 * Holds the fixed Japanese user-interface text for the forms layer, grouped into nested classes
 * named after the screen, dialog or menu that shows them. Every member is a public const string,
 * so the compiler copies each value into every place that reads it, and a changed value reaches
 * another assembly only after that assembly is rebuilt. Several values are .NET composite format
 * strings whose {0} and {1} slots must be filled before display. Others are file-dialog filters of
 * the form description|pattern. Identical wording in different classes is kept as separate
 * constants, so editing one never changes the others.
 */
namespace ValleLia.Forms
{
    /// <summary>
    /// 本クラスはLanguageTextには持たせてない固定の文字列を持たせるクラスです。
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// リボンに表示する文字列定義
        /// </summary>
        public class Ribbon
        {
            /// <summary>
            /// Caption that asks to minimise the ribbon; Text21 below is a shorter minimise
            /// caption, so the two are separate strings and can be reworded independently.
            /// </summary>
            public const string Text01 = "リボンの最小化";
            /// <summary>
            /// Text02 and Text03 are the short design and construction labels, while Text04 and
            /// Text05 are the longer mode names that add a mechanical qualifier in parentheses.
            /// </summary>
            public const string Text02 = "設計";
            public const string Text03 = "施工";
            public const string Text04 = "設計(機械)モード";
            public const string Text05 = "施工(機械)モード";
            /// <summary>
            /// Close and restore captions; the same close wording is also held separately in
            /// QuickAccessToolBar.Text11.
            /// </summary>
            public const string Text06 = "閉じる";
            public const string Text07 = "元に戻す";
            public const string Text08 = "最小化";
            /// <summary>
            /// Electrical mode name, paired with the short label Text10, in the same way that
            /// Text04 and Text05 pair with Text02 and Text03.
            /// </summary>
            public const string Text09 = "電気モード";
            public const string Text10 = "電気";
            public const string Text11 = "リボン";
            /// <summary>
            /// Operating-environment label; QuickAccessToolBar.Text05 carries the same words as an
            /// independent constant. There is no space before the equals sign here, which the
            /// compiler ignores.
            /// </summary>
            public const string Text12= "操作環境";

            /// <summary>
            /// Tooltip explaining that the control switches between the design, construction and
            /// electrical modes listed above, using slashes to separate the three.
            /// </summary>
            public const string ToolTipText01 = "設計/施工/電気を切り替えます。";

        }

        /// <summary>
        /// Strings for a dialog that maps custom property values to colours, including loading and
        /// saving those mappings as files.
        /// </summary>
        public class CheckModeColorSettingDialog
        {
            /// <summary>
            /// Shown when a new entry would duplicate an existing name.
            /// </summary>
            public const string Error01 = "すでに同じ名称の項目があります。";
            /// <summary>
            /// File-dialog filter: the text before the pipe is what the user sees, and the text
            /// after it is the wildcard pattern that limits the listed files to the
            /// colour-definition extension. Keep the pipe and both halves, or the filter becomes
            /// unusable.
            /// </summary>
            public const string Text01 = "カスタムプロパティ色定義ファイル (*.RebroCustomPropertyColorDefine)|*.RebroCustomPropertyColorDefine";
            public const string Text02 = "カスタムプロパティ色定義の読み込み";
            /// <summary>
            /// Overwrite question used when a loaded definition has the same name as an existing
            /// custom property, so it needs a yes/no style prompt rather than a plain notice.
            /// </summary>
            public const string Text03 = "同じ名前のカスタムプロパティがあります。上書きしますか？";
            public const string Text04 = "指定されたカスタムプロパティ色定義ファイルが読み込めませんでした。";
            /// <summary>
            /// Text05 reports that there is nothing to save, Text06 is the save dialog title, and
            /// Text07 reports a failed write. Together they cover the three outcomes of the save
            /// path.
            /// </summary>
            public const string Text05 = "保存するカスタムプロパティの色定義がありません。";
            public const string Text06 = "カスタムプロパティ色定義の保存";
            public const string Text07 = "カスタムプロパティ色定義ファイルに保存できませんでした。";
            /// <summary>
            /// Caption for taking values and colours from the drawing itself, as opposed to loading
            /// them from a file.
            /// </summary>
            public const string Text08 = "図面から値と色を取得する";

        }

        /// <summary>
        /// Texts for a warning shown before a hyperlinked file is opened, including opt-outs that
        /// depend on the file's extension.
        /// </summary>
        public class HyperLinkWarningDialog
        {
            /// <summary>
            /// Starts with a space because it is a trailing fragment meaning "is being opened";
            /// whatever precedes it, such as a file name, stays separated by that space.
            /// </summary>
            public const string Text01 = " を開いています";
            /// <summary>
            /// {0} takes the extension. For example, filling it with ".pdf" yields a check-box
            /// caption that turns off this dialog for .pdf files from the next time onward.
            /// </summary>
            public const string Text02 = "拡張子が {0} の場合は次回からこのダイアログを表示しない";
            /// <summary>
            /// Counterpart of Text02 for files that have no extension, so there is no slot to fill
            /// here.
            /// </summary>
            public const string Text03 = "拡張子がないファイルの場合は次回からこのダイアログを表示しない";
        }


        public class LayoutTabPanel
        {
            /// <summary>
            /// Placeholder for "not set" and caption for creating a new layout;
            /// LocalSettings.Text03 repeats the same "not set" wording.
            /// </summary>
            public const string Text01 = "未設定";
            public const string Text02 = "新規作成";

            /// <summary>
            /// Nested under LayoutTabPanel, so callers reach it as
            /// LanguageText.LayoutTabPanel.LayoutGroupComboBox.Text01.
            /// </summary>
            public class LayoutGroupComboBox
            {
                /// <summary>
                /// Heading for the list of layouts and views.
                /// </summary>
                public const string Text01 = "レイアウト・ビュー一覧";
            }
        }

        /// <summary>
        /// Button captions for an information dialog.
        /// </summary>
        public class InfomationDialog
        {
            /// <summary>
            /// Despite its position as Text01, this holds the "No" caption; Text02 is "OK" and
            /// Text03 is "Cancel", so match by value, not by number.
            /// </summary>
            public const string Text01 = "いいえ";
            public const string Text02 = "OK";
            public const string Text03 = "キャンセル";

        }

        public class InfomationYesNoDialog
        {
            /// <summary>
            /// The yes/no dialog's captions are only OK and Cancel, numbered from 01 independently
            /// of InfomationDialog.
            /// </summary>
            public const string Text01 = "OK";
            public const string Text02 = "キャンセル";

        }

        /// <summary>
        /// ShortcutListView
        /// </summary>
        public class ShortcutListView
        {
            /// <summary>
            /// Numbering starts at Text08 in this class. The value and Message01 match
            /// ShortcutPanelAddShortcutDialog.Text01 and Message01 word for word but are separate
            /// constants.
            /// </summary>
            public const string Text08 = "アイコンの変更";
            /// <summary>
            /// Tells the user the change cannot be made while no layout exists.
            /// </summary>
            public const string Message01 = "レイアウトがない状態で、変更できません";

        }

        /// <summary>
        /// ShortcutKeySettingDialog
        /// </summary>
        public class ShortcutKeySettingDialog
        {
            /// <summary>
            /// Rejects assigning a command that is already bound to a registered key.
            /// </summary>
            public const string Error01 = "登録済みのキーと同じコマンドを割り当てることはできません。";
        }

        /// <summary>
        /// ShortcutPanelIconSettingDialog
        /// </summary>
        public class ShortcutPanelIconSettingDialog
        {
            /// <summary>
            /// Notice that the chosen icon is already in use.
            /// </summary>
            public const string Message01 = "このアイコンは使用されています。";

        }

        /// <summary>
        /// ShortcutPanelAddShortcutDialog
        /// </summary>
        public class ShortcutPanelAddShortcutDialog
        {
            public const string Text01 = "アイコンの変更";
            public const string Message01 = "レイアウトがない状態で、変更できません";
            /// <summary>
            /// The C# escape "\\" produces one backslash, so the user sees that the backslash
            /// character cannot be used. The same message is repeated in the two dialogs below.
            /// </summary>
            public const string Error01 = "「\\」は使用できません。";

        }

        /// <summary>
        /// ShortcutPanelAddFileShortcutDialog
        /// </summary>
        public class ShortcutPanelAddFileShortcutDialog
        {
            /// <summary>
            /// Same backslash rejection as ShortcutPanelAddShortcutDialog.Error01, kept as its own
            /// constant.
            /// </summary>
            public const string Error01 = "「\\」は使用できません。";

        }

        /// <summary>
        /// ShortcutPanelAddSheetDialog
        /// </summary>
        public class ShortcutPanelAddSheetDialog
        {
            /// <summary>
            /// Error01 rejects the backslash character and Error02 reports an empty name, so a
            /// sheet name is checked both for a missing value and for a forbidden character.
            /// </summary>
            public const string Error01 = "「\\」は使用できません。";
            public const string Error02 = "名前が入力されていません。";

        }

        /// <summary>
        /// ShortcutPanel
        /// </summary>
        public class ShortcutPanel
        {
            /// <summary>
            /// Error01 covers a failed file save. Warning01 and Warning02 say that library sheet
            /// files and library files that are not education-use files cannot be loaded.
            /// </summary>
            public const string Error01 = "ファイルの保存に失敗しました。";
            public const string Warning01 = "教育用以外のライブラリシートファイルは読み込みできません。";
            public const string Warning02 = "教育用以外のライブラリファイルは読み込みできません。";
        }

        /// <summary>
        /// StatusPanel
        /// </summary>
        public class StatusPanel
        {
            /// <summary>
            /// Labels for the toggles and states shown in the status panel, from distance key-in
            /// through view direction and fit modes to the management and display modes that
            /// follow.
            /// </summary>
            public const string Text01 = "距離キーイン";
            /// <summary>
            /// Look-up and look-down view directions, followed in Text04 and Text05 by two fit
            /// modes: one to the element range and one to the outside.
            /// </summary>
            public const string Text02 = "見上げ";
            public const string Text03 = "見下げ";
            public const string Text04 = "フィット（要素範囲）";
            public const string Text05 = "フィット（外）";
            /// <summary>
            /// Text06 to Text10 name data categories shown in the status panel: system management,
            /// floor, room, custom property and zone.
            /// </summary>
            public const string Text06 = "系統管理";
            public const string Text07 = "フロア";
            public const string Text08 = "部屋";
            public const string Text09 = "カスタムプロパティ";
            public const string Text10 = "ゾーン";
            /// <summary>
            /// Caption for leaving check mode.
            /// </summary>
            public const string Text11= "確認モードの終了";
            /// <summary>
            /// Text12 to Text16 name further panel modes, covering board management range, fire and
            /// smoke compartments, progress management and numeric entry, plus one label kept as a
            /// literal.
            /// </summary>
            public const string Text12 = "盤の管理範囲";
            public const string Text13 = "防火・防煙区画";
            public const string Text14 = "進捗管理";
            public const string Text15 = "数値指定";
            public const string Text16 = "S+BIM";

            /// <summary>
            /// Uses full-width parentheses and tells the user that the ESC key cancels the
            /// operation.
            /// </summary>
            public const string Message01 = "（ESCキーで中止します）";
            /// <summary>
            /// Tooltip explaining that, while distance key-in is on, numbers can be typed directly
            /// from the keyboard. The embedded "\n" is a fixed line break that controls where the
            /// text wraps.
            /// </summary>
            public const string Message02 = "距離キーインが有効の時、キーボードから直接\n数値を入力することができます。";
            /// <summary>
            /// Begins with two line breaks, so if it is appended after Message02 a blank line
            /// separates the explanation from these examples: entering a move distance in the move
            /// command, or a pipe length in the piping command.
            /// </summary>
            public const string Message03 = "\n\n例えば、移動コマンドで移動距離を入力したり、\n配管作図コマンドで配管の長さを入力することが\nできます。";

        }

        /// <summary>
        /// Category and item names offered by the property selection dialog. They cover totals,
        /// attribute values, counts, paper coordinates, sleeve-list positions and several
        /// fire-compartment penetration fields, plus one error for an item that does not exist.
        /// </summary>
        public class PropertySelectDialog
        {
            // 合計値
            public const string Text01 = "合計値";
            // 属性値
            public const string Text02 = "属性値";
            /// <summary>
            /// Label for items that are not properties; Text23 below is the same wording with an
            /// image qualifier added.
            /// </summary>
            public const string Text03 = "プロパティ以外の項目";
            // 個数
            public const string Text04 = "個数";
            // カスタム
            public const string Text05 = "カスタム";
            // スペース
            public const string Text06 = "スペース";
            // 系統管理
            public const string Text07 = "系統管理";
            // プロパティ項目

            public const string Text08 = "プロパティ項目";
            // ハイパーリンク
            public const string Text09 = "ハイパーリンク";
            // 部材パラメータ
            public const string Text10 = "部材パラメータ";
            // 部材情報
            public const string Text11 = "部材情報";
            // 用紙上の座標（左上基準）
            public const string Text12 = "用紙上の座標（左上基準）";
            // 用紙上の座標（左下基準）
            public const string Text13 = "用紙上の座標（左下基準）";
            // 用紙上の座標X（左上基準）
            public const string Text14 = "用紙上の座標X（左上基準）";
            // 用紙上の座標Y（左上基準）
            public const string Text15 = "用紙上の座標Y（左上基準）";
            // 用紙上の座標X（左下基準）
            public const string Text16 = "用紙上の座標X（左下基準）";
            // 用紙上の座標Y（左下基準）
            public const string Text17 = "用紙上の座標Y（左下基準）";
            // スリーブリストの位置（X）
            public const string Text18 = "スリーブリストの位置（X）";
            // スリーブリストの位置（Y）
            public const string Text19 = "スリーブリストの位置（Y）";
            // スリーブリストの高さ
            public const string Text20 = "スリーブリストの高さ";
            // イメージ
            public const string Text22 = "イメージ";
            // プロパティ以外の項目(イメージ)
            public const string Text23 = "プロパティ以外の項目(イメージ)";
            // 拾い集計
            public const string Text24 = "拾い集計";
            // サイズとルート
            public const string Text25 = "サイズとルート";
            // サイズ
            public const string Text26 = "サイズ";
            // 防火区画貫通の区画
            public const string Text27 = "防火区画貫通の区画";
            // 防火区画貫通の建築種類
            public const string Text28 = "防火区画貫通の建築種類";
            // 防火区画貫通の建築情報
            public const string Text29 = "防火区画貫通の建築情報";
            // 防火区画貫通の用途種別
            public const string Text30 = "防火区画貫通の用途種別";
            // 防火区画貫通の用途区分
            public const string Text31 = "防火区画貫通の用途区分";
            // 防火区画貫通の用途
            public const string Text32 = "防火区画貫通の用途";
            // 防火区画貫通のルートサイズ
            public const string Text33 = "防火区画貫通のルートサイズ";
            // 防火区画貫通の材料サブセット
            public const string Text34 = "防火区画貫通の材料サブセット";
            // カスタム(
            public const string Text35 = "カスタム(";
            // カスタム[
            public const string Text36 = "カスタム[";
            // 親の盤情報 (2次側)
            public const string TextParentBoardManagementSecondaryTable = "親の盤情報 (2次側)";
            // 盤情報 (1次側)
            public const string TextBoardManagementPrimaryTable = "盤情報 (1次側)";

            // 存在しないプロパティ項目は、設定できません。
            public const string Error01 = "存在しないプロパティ項目は、設定できません。";


        }

        /// <summary>
        /// Criteria offered when selecting drawing elements, such as same kind, same size, same
        /// slope, straight parts only, excluding branches, or following a run to its ends.
        /// PanelText01 is the panel heading, separate from the numbered criteria.
        /// </summary>
        public class SelectEntity
        {
            // 要素選択
            public const string PanelText01 = "要素選択";
            // 同じ種類
            public const string Text01 = "同じ種類";
            // 直管部分
            public const string Text02 = "直管部分";
            // 枝管除く
            public const string Text03 = "枝管除く";
            // 竪管まで
            public const string Text04 = "竪管まで";
            // 同じ用途
            public const string Text05 = "同じ用途";
            // 同じサイズ
            public const string Text06 = "同じサイズ";
            // 同じ高さ
            public const string Text07 = "同じ高さ";
            // 同じ勾配
            public const string Text08 = "同じ勾配";
            // 末端まで
            public const string Text09 = "末端まで";
            // 機器器具含め末端まで
            public const string Text10 = "機器器具含め末端まで";
            // 追加表示
            public const string Text11 = "追加表示";
            // サイズ未定
            public const string Text12 = "サイズ未定";
            // 同じ部材(系統内)
            public const string Text13 = "同じ部材(系統内)";
            // 同じ種類(系統内)
            public const string Text14 = "同じ種類(系統内)";
            // 系統選択(機器器具をまたいで同じ用途)
            public const string Text15 = "系統選択(機器器具をまたいで同じ用途)";

        }

        /// <summary>
        /// Show-more and hide captions for the viewport bar menu; the show-more wording matches
        /// SelectEntity.Text11.
        /// </summary>
        public class ViewportBarMenuPanel
        {
            // 追加表示
            public const string Text01 = "追加表示";
            // 非表示
            public const string Text02 = "非表示";

        }

        /// <summary>
        /// Settings import, export and reset texts. The filter Text04 lists three extensions joined
        /// by semicolons in one pattern, so the open dialog accepts any of them, while Text06
        /// allows only one. The pageDialogText entries that start with "\n" and full-width spaces
        /// are indented list lines, each paired with a bare version of the same name.
        /// </summary>
        public class LocalSettings
        {
            // 図面の初期値
            public const string Text01 = "図面の初期値";
            // 共有の設定
            public const string Text02 = "共有の設定";
            // 未設定
            public const string Text03 = "未設定";
            // 設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings;*.RebroMasterSettings;*.RebroEnvironment
            public const string Text04 = "設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings;*.RebroMasterSettings;*.RebroEnvironment";
            // 設定の読み込み
            public const string Text05 = "設定の読み込み";
            // 設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings
            public const string Text06 = "設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings";
            // Rebro設定ファイル
            public const string Text07 = "Rebro設定ファイル";
            // 共有設定の保存
            public const string Text08 = "共有設定の保存";
            // 設定をリセットする
            public const string Text09 = "設定をリセットする";
            // コマンドの初期値
            public const string Text10 = "コマンドの初期値";
            // 図面の表現
            public const string Text11 = "図面の表現";
            // 図面表現設定ファイル (*.RebroDrawingExpressionSettings)|*.RebroDrawingExpressionSettings
            public const string Text12 = "図面表現設定ファイル (*.RebroDrawingExpressionSettings)|*.RebroDrawingExpressionSettings";
            // Rebro図面表現設定ファイル
            public const string Text13 = "Rebro図面表現設定ファイル";
            // テンプレート・コマンド設定
            public const string Text14 = "テンプレート・コマンド設定";
            // アドインの設定
            public const string Text15 = "アドインの設定";
            // 部材の設定
            public const string Text16 = "部材の設定";
            // 設定の保存
            public const string Text17 = "設定の保存";

            // 読み込む項目を選択してください。
            public const string pageDialogText01 = "読み込む項目を選択してください。";
            // ※一部の設定は読み込みと同時に反映されます。\n
            public const string pageDialogText03 = "※一部の設定は読み込みと同時に反映されます。\n";
            // ※反映されると現在の内容は失われます。
            public const string pageDialogText04 = "※反映されると現在の内容は失われます。";
            // \n　　　「図枠集」
            public const string pageDialogText05 = "\n　　　「図枠集」";
            // 図枠集
            public const string pageDialogText06 = "図枠集";
            // \n　　　「レイアウト集」
            public const string pageDialogText07 = "\n　　　「レイアウト集」";
            // レイアウト集
            public const string pageDialogText08 = "レイアウト集";
            // \n　　　「ライブラリの設定」
            public const string pageDialogText09 = "\n　　　「ライブラリの設定」";
            // ライブラリの設定
            public const string pageDialogText10 = "ライブラリの設定";
            // \n　　　「拾い集計の設定」
            public const string pageDialogText11 = "\n　　　「拾い集計の設定」";
            // 拾い集計の設定
            public const string pageDialogText12 = "拾い集計の設定";
            // \n　　　「プロパティの保存の設定」
            public const string pageDialogText13 = "\n　　　「プロパティの保存の設定」";
            // プロパティの保存の設定
            public const string pageDialogText14 = "プロパティの保存の設定";
            // \n　　　「加工テンプレートの設定」
            public const string pageDialogText15 = "\n　　　「加工テンプレートの設定」";
            // 加工テンプレートの設定
            public const string pageDialogText16 = "加工テンプレートの設定";
            // \n　　　「ポリ管帳票出力テンプレートの設定」
            public const string pageDialogText17 = "\n　　　「ポリ管帳票出力テンプレートの設定」";
            // ポリ管帳票出力テンプレートの設定
            public const string pageDialogText18 = "ポリ管帳票出力テンプレートの設定";
            // \n　　　「印刷ペン設定」
            public const string pageDialogText19 = "\n　　　「印刷ペン設定」";
            // 印刷ペン設定
            public const string pageDialogText20 = "印刷ペン設定";

            // ファイルに保存する項目を選択してください。
            public const string pageDialogText21 = "ファイルに保存する項目を選択してください。";
            // リセットする項目を選択してください。
            public const string pageDialogText22 = "リセットする項目を選択してください。\n";
            // ※一部の設定はリセットと同時に反映されます。
            public const string pageDialogText23 = "※一部の設定はリセットと同時に反映されます。\n";
            // \n　　　「自動接続の設定」
            public const string pageDialogText24 = "\n　　　「自動接続の設定」";
            // 自動接続の設定
            public const string pageDialogText25 = "自動接続の設定";
            // \n　　　「ダンパーを挿入する部屋の除外設定」
            public const string pageDialogText26 = "\n　　　「ダンパーを挿入する部屋の除外設定」";
            // ダンパーを挿入する部屋の除外設定
            public const string pageDialogText27 = "ダンパーを挿入する部屋の除外設定";

            // 「図面の初期値」から読み込む項目を選択してください。
            public const string pageDialogText28 = "「図面の初期値」から読み込む項目を選択してください。";
            // 「図面の初期値」に保存する項目を選択してください。
            public const string pageDialogText29 = "「図面の初期値」に保存する項目を選択してください。";
            // \n　　　「器具リストの設定」
            public const string pageDialogText30 = "\n　　　「器具リストの設定」";
            // 器具リストの設定
            public const string pageDialogText31 = "器具リストの設定";
            // プロパティの読み込みの設定
            public const string pageDialogText32 = "プロパティの読み込みの設定";
            // データリンクの設定
            public const string pageDialogText33 = "データリンクの設定";
            // Revitの設定
            public const string pageDialogText34 = "Revitの設定";

            // SPIDER+からの読み込みの設定
            public const string pageDialogText35 = "SPIDER+からの読み込みの設定";

            // CheX連携の設定
            public const string pageDialogText36 = "CheX連携の設定";
            // ユーザー部材
            public const string pageDialogText37 = "ユーザー部材";
            // システム部材情報
            public const string pageDialogText38 = "システム部材情報";
            // ユーザー記号
            public const string pageDialogText39 = "ユーザー記号";
            // システム記号情報
            public const string pageDialogText40 = "システム記号情報";
            // ライブラリ
            public const string pageDialogText41 = "ライブラリ";
            // 拾い集計テンプレートの設定
            public const string pageDialogText42 = "拾い集計テンプレートの設定";
            // 角ダクト加工帳票の絞り込み方法の設定
            public const string pageDialogText43 = "角ダクト加工帳票の絞り込み方法の設定";

            // 図面の設定に反映する項目を選択してください。
            public const string pageDialogText44 = "図面の設定に反映する項目を選択してください。";

            // 排煙口の選定表
            public const string pageDialogText45 = "排煙口の選定表";

            // ANDPAD連携の設定
            public const string pageDialogText46 = "ANDPAD連携の設定";

            // IFC出力の設定
            public const string pageDialogText47 = "IFC出力の設定";

            // BIMXD連携の設定
            public const string pageDialogText48 = "BIMXD連携の設定";

            // ファイルの読み込みでエラーが発生しました。
            public const string Error01 = "ファイルの読み込みでエラーが発生しました。";
            // ファイルの保存でエラーが発生しました。
            public const string Error02 = "ファイルの保存でエラーが発生しました。";

            // Rebro2011 BETA1 の設定ファイルが選択されました。
            public const string Message01 = "Rebro2011 BETA1 の設定ファイルが選択されました。";
            // Rebro2008 の設定ファイルが選択されました。
            public const string Message02 = "Rebro2008 の設定ファイルが選択されました。";

            // ライブラリの設定はローカルに読み込まれます
            public const string Message03 = "ライブラリの設定はローカルに読み込まれます。";

            //「部材の設定」を含めて一括で保存します。\n部材データが多い場合、保存に時間がかかります。
            public const string Message04 = "「部材の設定」を含めて一括で保存します。\n部材データが多い場合、保存に時間がかかります。";
            //「部材の設定」を含めて一括で読み込みます。\n部材データが多い場合、読み込みに時間がかかります。
            public const string Message05 = "「部材の設定」を含めて一括で読み込みます。\n部材データが多い場合、読み込みに時間がかかります。";

            // ページパネル{0}の作成ができませんでした。\n（{1}）
            public const string Format01 = "ページパネル{0}の作成ができませんでした。\n（{1}）";
        }

        /// <summary>
        /// クイックアクセスツールバー用のクラス
        /// </summary>
        public class QuickAccessToolBar
        {
            // クイックアクセスツールバー
            public const string Text01 = "クイックアクセスツールバー";
            // リボンの左上に表示
            public const string Text02 = "リボンの左上に表示";
            // リボンの左下に表示
            public const string Text03 = "リボンの左下に表示";
            // クイックアクセスツールバーのカスタマイズ
            public const string Text04 = "クイックアクセスツールバーのカスタマイズ";
            // 操作環境
            public const string Text05 = "操作環境";
            // 不明なコマンド
            public const string Text06 = "不明なコマンド";
            // セパレータの追加
            public const string Text07 = "セパレータの追加";
            // リボンの右上に表示
            public const string Text08 = "リボンの右上に表示";
            // リボンの右下に表示
            public const string Text09 = "リボンの右下に表示";
            // フローティング
            public const string Text10 = "フローティング";
            // 閉じる
            public const string Text11 = "閉じる";
            // フローティングクイックアクセスツールバーの表示
            public const string Text12 = "フローティングクイックアクセスツールバーの表示";
        }

        /// <summary>
        /// リボンのカスタマイズ用のクラス
        /// </summary>
        public class CustomRibbon
        {
            // リボンのカスタマイズ
            public const string Text01 = "リボンのカスタマイズ";
            // タブの追加
            public const string Text02 = "タブの追加";
            // タブの編集
            public const string Text03 = "タブの編集";
            // タブ名
            public const string Text04 = "タブ名";
            // コマンドボタンの追加
            public const string Text06 = "コマンドボタンの追加";
            // コマンドボタンの編集
            public const string Text07 = "コマンドボタンの編集";
            // メニューボタンの追加
            public const string Text08 = "メニューボタンの追加";
            // メニューボタンの編集
            public const string Text09 = "メニューボタンの編集";
            // サブメニューの追加
            public const string Text10 = "サブメニューの追加";
            // サブメニューの編集
            public const string Text11 = "サブメニューの編集";
            // セパレータの追加
            public const string Text12 = "セパレータの追加";
            // 不明なコマンド
            public const string Text13 = "不明なコマンド";
            // 小
            public const string Text14 = "小";
            // 中
            public const string Text15 = "中";
            // 大
            public const string Text16 = "大";
            // メニュー
            public const string Text17 = "メニュー";
            // グループの追加
            public const string Text18 = "グループの追加";
            // グループの編集
            public const string Text19 = "グループの編集";
            // 選択中のボタンに含まれるサブメニューも削除されますがよろしいですか？
            public const string Warning01 = "選択中のボタンに含まれるサブメニューも削除されますがよろしいですか？";
            // 選択中のタブに含まれるグループも削除されますがよろしいですか？
            public const string Warning02 = "選択中のタブに含まれるグループも削除されますがよろしいですか？";

        }

        /// <summary>
        /// Format01 to Format03 are filled with a field name in {0}. For example, filling Format01
        /// with "名前" gives "名前を入力してください。".
        /// </summary>
        public class NameInputDialog
        {
            // {0}を入力してください。
            public const string Format01 = "{0}を入力してください。";
            // 入力された{0}は既に存在します。
            public const string Format02 = "入力された{0}は既に存在します。";
            // {0}に'{1}'は使用できません。
            public const string Format03 = "{0}に'{1}'は使用できません。";
        }

        /// <summary>
        /// フロアの交換用のクラス
        /// </summary>
        public class FloorExchangeDialog
        {
            //元のフロア
            public const string Text01 = "元のフロア";
            //変更後のフロア
            public const string Text02 = "変更後のフロア";


            //変更後のフロアが選択されていません。
            public const string Warning01 = "変更後のフロアが選択されていません。";
            
        }

        /// <summary>
        /// Custom property labels whose wording matches the custom prefixes used in
        /// PropertySelectDialog.
        /// </summary>
        public class CustomPropertySelectDialog
        {
            public const string Text01 = "カスタム";
            /// <summary>
            /// Filling {0} with "A" gives "カスタム(A)", which starts with the same characters as
            /// PropertySelectDialog.Text35, so text built here and that prefix stay consistent only
            /// while both are edited together.
            /// </summary>
            public const string Format01 = "カスタム({0})";
        }

        /// <summary>
        /// Status labels for referenced drawings in the embed-reference selection dialog.
        /// </summary>
        public class EmbedReferenceSelectDialog
        {
            /// <summary>
            /// The five values describe distinct states of a reference: currently referenced,
            /// already embedded in the current drawing, failed to load, load skipped, and not
            /// referenced.
            /// </summary>
            public const string UnderReference = "参照中";
            public const string Embeded = "現在の図面に取り込み済み";
            public const string Error = "ロードできませんでした";
            public const string Skipped = "ロードをスキップしました";
            public const string Disable = "参照されていません";
        }

        /// <summary>
        /// BIMcloudメニュー関連
        /// </summary>
        public class BIMcloud
        {
            //  BIMcloudにIFCを保存
            public const string Text01 = "BIMcloudにIFCを保存";
            //  BIMcloudからIFCを開く
            public const string Text02 = "BIMcloudからIFCを開く";
            //  BIMcloudから図面に読み込み
            public const string Text03 = "BIMcloudから図面に読み込み";
            //  アップロード中です。しばらくお待ちください。
            public const string Text04 = "アップロード中です。しばらくお待ちください。";
            //  ダウンロード中です。しばらくお待ちください。
            public const string Text05 = "ダウンロード中です。しばらくお待ちください。";


            //  ファイルのアップロードが中断されました。
            public const string Info01 = "ファイルのアップロードが中断されました。";
            //  ファイルのダウンロードが中断されました。
            public const string Info02 = "ファイルのダウンロードが中断されました。";
            //  ファイルのアップロードが完了しました。
            public const string Info03 = "ファイルのアップロードが完了しました。";


            //  対象のフォルダが存在しません。
            public const string Error01 = "対象のフォルダが存在しません。";
            //  ファイル名に使用できない文字が含まれています。
            public const string Error02 = "ファイル名に使用できない文字が含まれています。";
            //  対象のファイルが存在しません。
            public const string Error03 = "対象のファイルが存在しません。";
            //  ファイルのアップロードに失敗しました。
            public const string Error04 = "ファイルのアップロードに失敗しました。";
            //  ファイルのダウンロードに失敗しました。
            public const string Error05 = "ファイルのダウンロードに失敗しました。";
            //  ファイル名が長すぎます。
            public const string Error06 = "ファイル名が長すぎます。";
            //  BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。
            public const string Error07 = "BIMcloud上のファイル・フォルダ一覧取得処理に失敗しました。";
            /// <summary>
            /// Reports that the server entry is not filled in correctly and directs the user to the
            /// login settings.
            /// </summary>
            public const string Error08 = "サーバーが正しく入力されていません。BIMcloudログイン設定を行ってください。";
            /// <summary>
            /// Error09 to Error11 separate the missing-credential cases: both account and password,
            /// account only, or password only. All three end with the same instruction to set up
            /// the login.
            /// </summary>
            public const string Error09 = "アカウント、パスワードが入力されていません。BIMcloudログイン設定を行ってください。";
            public const string Error10 = "アカウントが入力されていません。BIMcloudログイン設定を行ってください。";
            public const string Error11 = "パスワードが入力されていません。BIMcloudログイン設定を行ってください。";
            /// <summary>
            /// Error12 is a connection failure that points only to the login settings. Error13 is
            /// an unreachable network. Error14 combines both, asking the user to check the network
            /// state as well as the login settings.
            /// </summary>
            public const string Error12 = "BIMcloudの接続に失敗しました。BIMcloudログイン設定を行ってください。";
            public const string Error13 = "ネットワークに接続できません。ネットワークの接続状態を確認してください。";
            public const string Error14 = "BIMcloudの接続に失敗しました。ネットワークの接続状態、BIMcloudログイン設定の内容を確認してください。";

            // ファイル名に拡張子が設定されておりません。
            public const string Error15 = "ファイル名に拡張子が設定されておりません。";
            // ファイル名に入力された拡張子は使用できません。
            public const string Error16 = "ファイル名に入力された拡張子は使用できません。";
            //  ファイル {0} は既に存在します。\n上書きしますか？
            public const string WarningFormat01 = "ファイル {0} は既に存在します。\n上書きしますか？";

        }

        /// <summary>
        /// アカウントログイン用のクラス
        /// </summary>
        public class OAuth2Dialog
        {
            //  「{0}」にログインします。\n自動でブラウザが開きます。\nブラウザでログイン後、レブロに戻ってください。\nログインを中止する場合はブラウザを閉じ、キャンセルボタンを押してください。
            public const string Text01 = "「{0}」にログインします。\n自動でブラウザが開きます。\nブラウザでログイン後、レブロに戻ってください。\nログインを中止する場合はブラウザを閉じ、キャンセルボタンを押してください。";
            //  「{0}」にログイン中です。\nブラウザでログインしてください。\nブラウザでログインすると本ダイアログは自動で閉じられます。
            public const string Text02 = "「{0}」にログイン中です。\nブラウザでログインしてください。\nブラウザでログインすると本ダイアログは自動で閉じられます。";
            //  {0}へのログイン中にエラーが発生しました。
            public const string ErrorMessageFormat01 = "{0}へのログイン中にエラーが発生しました。";
        }

        /// <summary>
        /// クラウドからWEBのファイルを開くダイアログ
        /// </summary>
        public class CloudOpenFileDialog 
        {
            //  フォルダを更新する
            public const string Text01 = "フォルダを更新する";
            //  フォルダを選択する
            public const string Text02 = "フォルダを選択する";
            //  ルート
            public const string Text03 = "ルート";
            //  最近使った図面
            public const string Text04 = "最近使った図面";
            //  パスを入力する
            public const string Text05 = "パスを入力する";
            //  共有URLを入力する
            public const string Text06 = "共有URLを入力する";
            //  クラウドから開く
            public const string Text07 = "クラウドから開く";
            //  パス
            public const string Text08 = "パス";
            //  ファイルIDを入力する
            public const string Text09 = "ファイルIDを入力する";
            //  クラウドの選択
            public const string Text10 = "クラウドの選択";
            //  利用可能な{0}が存在しません。
            public const string Error01 = "利用可能な{0}が存在しません。";
            //  ファイル名に使用できない文字が含まれています。
            public const string Warning01 = "ファイル名に使用できない文字が含まれています。";
            //  ファイルが見つかりませんでした。
            public const string Warning02 = "ファイルが見つかりませんでした。";
            //  フォルダが見つかりませんでした。
            public const string Warning03 = "フォルダが見つかりませんでした。";
            //  パスが見つかりませんでした。
            public const string Warning04 = "パスが見つかりませんでした。";
            //  ファイルの読み取り権限がありません。
            public const string Warning05 = "ファイルの読み取り権限がありません。";
            //  共有リンクの情報を取得できませんでした。
            public const string Warning06 = "共有リンクの情報を取得できませんでした。";
            //  以下のファイルが読み込めませんでした。選択を解除します。
            public const string Warning07 = "以下のファイルが読み込めませんでした。選択を解除します。";
        }
        /// <summary>
        /// クラウドからWEBのファイルを保存ダイアログ
        /// </summary>
        public class CloudSaveFileDialog
        {
            //  フォルダを更新する
            public const string Text01 = "フォルダを更新する";
            //  フォルダを選択する
            public const string Text02 = "フォルダを選択する";
            //  ルート
            public const string Text03 = "ルート";
            //  最近使った図面
            public const string Text04 = "最近使った図面";
            //  パスを入力する
            public const string Text05 = "パスを入力する";
            //  クラウドに保存
            public const string Text06 = "クラウドに保存";
            //  パス
            public const string Text07 = "パス";
            //  クラウドの選択
            public const string Text08 = "クラウドの選択";
            //  利用可能な{0}が存在しません。
            public const string Error01 = "利用可能な{0}が存在しません。";
            //  ファイル名に使用できない文字が含まれています。
            public const string Warning01 = "ファイル名に使用できない文字が含まれています。";
            //  ファイルが見つかりませんでした。
            public const string Warning02 = "ファイルが見つかりませんでした。";
            //  フォルダが見つかりませんでした。
            public const string Warning03 = "フォルダが見つかりませんでした。";
            //  パスが見つかりませんでした。
            public const string Warning04 = "パスが見つかりませんでした。";
            //  ファイルの書き込み権限がありません。
            public const string Warning05 = "ファイルの書き込み権限がありません。";
            //  ファイル {0} は既に存在します。\n上書きしますか？
            public const string WarningFormat01 = "ファイル {0} は既に存在します。\n上書きしますか？";

        }

        /// <summary>
        /// RoomSettingPanel 用の文字列です。
        /// </summary>
        public class RoomSettingPanel
        {
            /// <summary>
            /// Room label for the room settings panel, with the same wording as StatusPanel.Text08.
            /// </summary>
            public const string Text01 = "部屋";

        }

        /// <summary>
        /// LocalFileSaveDirectorySettingPanel 用の文字列です。
        /// </summary>
        public class LocalFileSaveDirectorySettingPanel
        {
            // パソコンアカウントごとの環境ファイルの保存先を選択して下さい
            public const string LocalDataDirectorySelect = "パソコンアカウントごとの環境ファイルの保存先を選択して下さい";
            // パソコンごとに共通の環境ファイルの保存先を選択して下さい
            public const string CommonDataDirectorySelect = "パソコンごとに共通の環境ファイルの保存先を選択して下さい";
            // キャッシュファイルの保存先を指定して下さい
            public const string TemporaryFileDirectorySelect = "キャッシュファイルの保存先を指定して下さい";

            // 初期設定
            public const string InitialSettingPlaceHolder = "初期設定";
        }

        /// <summary>
        /// RoomSpecificationFloorAndRoomSettingDialog 用の文字列です。
        /// </summary>
        public class RoomSpecificationFloorAndRoomSettingDialog
        {
            /// <summary>
            /// Titles for adding a room name, editing a room name and editing the link to room
            /// specifications.
            /// </summary>
            public const string Text01 = "部屋名の追加";
            public const string Text02 = "部屋名の編集";
            public const string Text03 = "部屋諸元のリンクの編集";

            /// <summary>
            /// Error01 and Error02 reject an empty floor name or an empty room name. Error03
            /// rejects a floor and room pair that is already in use.
            /// </summary>
            public const string Error01 = "フロア名が入力されていません。";
            public const string Error02 = "部屋名が入力されていません。";
            public const string Error03 = "指定されたフロア名・部屋名は既に使用されています。";
        }

        /// <summary>
        /// FilenameFormatPanel 用の文字列です。
        /// </summary>
        public class FilenameFormatPanel
        {
            /// <summary>
            /// Warning01 is the partial case, where only some rows stay undeleted. Error01 is the
            /// case where the deletion is refused outright. Both give the same reason: the rows are
            /// selected under the PDF auto-save item of the File menu.
            /// </summary>
            public const string Warning01 = "[ファイル]-[PDFファイルの自動保存]で選択中のため削除できない行がありました。";
            public const string Error01 = "[ファイル]-[PDFファイルの自動保存]で選択中のため削除できません。";
        }

        /// <summary>
        /// FilenameFormatItemDialog 用の文字列です。
        /// </summary>
        public class FilenameFormatItemDialog
        {
            /// <summary>
            /// Copy caption; Warning01 blocks renaming an entry that is selected under the same PDF
            /// auto-save setting.
            /// </summary>
            public const string Text01 = "コピー";
            public const string Warning01 = "[ファイル]-[PDFファイルの自動保存]で選択中のため名前の編集はできません。";
            /// <summary>
            /// Asks for confirmation before line breaks are removed from the entry and it is
            /// registered.
            /// </summary>
            public const string Question01 = "改行を削除して登録しますがよろしいですか？";
            /// <summary>
            /// Error01 to Error04 cover a duplicate name, a missing name, a missing link item and
            /// an empty format.
            /// </summary>
            public const string Error01 = "名前が重複しています。";
            public const string Error02 = "名前が指定されていません。";
            public const string Error03 = "リンク項目が指定されていません。";
            public const string Error04 = "フォーマットが空です。";
        }

    }
}
