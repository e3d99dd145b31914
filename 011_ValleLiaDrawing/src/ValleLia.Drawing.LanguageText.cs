/*
 * Holds the fixed Japanese display strings for the drawing-related forms, panels, dialogs and
 * menus. They are grouped into one nested public class per screen, so callers reach a string by
 * its full path, such as LanguageText.Viewport.MenuItemText01. Every member is a public const
 * string, so its value is compiled into each referencing assembly at build time. Editing a string
 * therefore reaches another assembly only after that assembly is rebuilt. Some strings carry
 * composite-format placeholders such as {0} and {1} that the caller fills, while others are
 * fragments meant to be joined with a number or a name. The same wording often appears under
 * several classes as separate constants, so changing one copy leaves the others unchanged.
 */
using static ValleLia.Application;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Drawing関連フォーム類に表示する文字列 (多言語対応用)
    /// </summary>
    public class LanguageText
    {
        #region -- Text Class -----

        // 検索点
        #region SearchPoints
        public class SearchPoints
        {
            // 余白
            public const string Text01 = "余白";

            // 端点
            public const string Text02 = "端点";

            // 線上点
            public const string Text03 = "線上点";

            // 中点
            public const string Text04 = "中点";
        }
        #endregion
        #region Simulation

        /// <summary>
        /// Caption strings for the simulation screens. Text01 to Text03 are independent labels with
        /// no placeholders, and Message01 is a complete notice sentence that can be shown as it
        /// stands without formatting.
        /// </summary>
        public class Simulation
        {
            // 帳票出力には Microsoft Excel が必要です。
            public const string Message01 = "帳票出力には Microsoft Excel が必要です。";

            // シミュレーション
            public const string Text01 = "シミュレーション";

            // 配管・ダクト・電気共通
            public const string Text02 = "配管・ダクト・電気共通";

            // 技術計算
            public const string Text03 = "技術計算";
        }
        #endregion
        #region SimulationMainSystemAddDialog

        /// <summary>
        /// Strings for adding a system. Message03 takes two arguments in fixed order: {0} is the
        /// system name and {1} is the group name. For example, string.Format(Message03, "A-1",
        /// "G1") yields 系統[A-1]は、グループ[G1]に既に存在します。 Passing fewer than two arguments makes
        /// string.Format throw a FormatException, because index 1 would have no value.
        /// NewSystemName is plain text with no placeholder.
        /// </summary>
        public class SimulationMainSystemAddDialog
        {
            // 新規系統 初期名称
            public const string NewSystemName = "新規系統";

            // 追加対象のフロアを最低１つは選択してください。
            public const string Message01 = "追加対象のフロアを最低１つは選択してください。";

            // 系統名を入力してください。
            public const string Message02 = "系統名を入力してください。";

            // 系統[{0}]は、グループ[{1}]に既に存在します。
            public const string Message03 = "系統[{0}]は、グループ[{1}]に既に存在します。";
        }
        #endregion
        #region SimulationMainSystemNameDialog

        /// <summary>
        /// Text01 and Text02 are the two titles of one name dialog: Text01 for adding a system and
        /// Text02 for editing one. Message01 has the same text and the same argument order ({0}
        /// system, {1} group) as SimulationMainSystemAddDialog.Message03. It is a separate
        /// constant, though, so each copy must be edited on its own to keep the wording aligned.
        /// </summary>
        public class SimulationMainSystemNameDialog
        {
            // MainSystem:新規系統追加のダイアログタイトル
            public const string Text01 = "系統の追加";

            // MainSystem:既存系統名更新のダイアログタイトル
            public const string Text02 = "系統の編集";

            // 系統[{0}]は、グループ[{1}]に既に存在します。
            public const string Message01 = "系統[{0}]は、グループ[{1}]に既に存在します。";

            // 系統名を入力してください。
            public const string Message02 = "系統名を入力してください。";
        }
        #endregion
        #region SimulationMainSystemEditDialog

        /// <summary>
        /// NewSystemName repeats SimulationMainSystemAddDialog.NewSystemName as an independent
        /// constant. MessageGroupDelete takes the group name as {0} inside the brackets and uses
        /// \r\n to split the confirmation into two lines. The first line names the group and the
        /// second warns that every system in it is deleted as well. MessageSystemDelete and the
        /// menu labels have no placeholders.
        /// </summary>
        public class SimulationMainSystemEditDialog
        {
            // 新規系統 初期名称
            public const string NewSystemName = "新規系統";

            #region Control TextPanel With PopupMenu

            // グループの編集
            public const string GroupEdit = "グループの編集";

            // グループの削除
            public const string GroupDelete = "グループの削除";

            // ポップアップメニューのグループ名に表示する文作
            public const string GroupNameTitle = "グループ名";

            #endregion

            #region PopupMenuText

            // 系統の削除
            public const string SystemDelete = "系統の削除";

            // 選択グループの削除を確認するメッセージ
            public const string MessageGroupDelete = "選択されたグループ [{0}] を削除します。\r\n所属している系統すべてが削除されますがよろしいですか？";

            // 選択系統の削除を確認するメッセージ
            public const string MessageSystemDelete = "選択された系統を削除しますがよろしいですか？";

            #endregion
        }
        #endregion
        #region SimulationMainSystemMultiAddDialog

        /// <summary>
        /// Holds only the floor-selection message. Its wording is identical to
        /// SimulationMainSystemAddDialog.Message01, but it is kept as its own constant, so an edit
        /// to one does not reach the other.
        /// </summary>
        public class SimulationMainSystemMultiAddDialog
        {
            // 追加対象のフロアを最低１つは選択してください。
            public const string Message01 = "追加対象のフロアを最低１つは選択してください。";
        }
        #endregion
        #region SimulationMainSystemPanel

        /// <summary>
        /// Interval delete and reset texts. The two MessageFormat strings take {0} as the checked
        /// intervals, shown inside parentheses. The two ErrorMessage strings have no placeholders
        /// and cover the case where nothing is checked.
        /// </summary>
        public class SimulationMainSystemPanel
        {
            /// <summary>
            /// {0} lands inside the parentheses, so an argument of "1, 3" yields 区間(1, 3). The \r\n
            /// starts a second line, marked with ※, stating that interval names are reassigned
            /// after deletion.
            /// </summary>
            public const string MessageFormatIntervalDelete = "チェックの入った区間({0})を削除します。よろしいですか。\r\n※削除後、区間名は新たに付け直されます。";
            /// <summary>
            /// Same shape as the delete format but on a single line, with {0} again the checked
            /// intervals, for example "2" gives 区間(2).
            /// </summary>
            public const string MessageFormatIntervalReset = "チェックの入った区間({0})の設定をリセットします。よろしいですか。";
            /// <summary>
            /// Complete sentence with no placeholders, worded for an empty selection when deletion
            /// is requested.
            /// </summary>
            public const string ErrorMessageIntervalDelete = "削除する区間が選択されていません。削除する区間にチェックを入れてから削除を選択してください。";
            /// <summary>
            /// Reset counterpart of ErrorMessageIntervalDelete. It also has no placeholders and is
            /// worded for an empty selection.
            /// </summary>
            public const string ErrorMessageIntervalReset = "リセットする区間が選択されていません。リセットする区間にチェックを入れてからリセットを選択してください。";
        }
        #endregion
        #region SimulationMainSystemGroupListPanel

        /// <summary>
        /// Unit suffixes, popup menu texts, list labels and column headers for the system group
        /// list. The unit suffixes are fragments joined after numbers, while the remaining members
        /// are whole labels.
        /// </summary>
        public class SimulationMainSystemGroupListPanel
        {
            /// <summary>
            /// Each unit suffix begins with a space so it can be appended directly to a number. For
            /// example, 120 + TextPascal concatenates to "120 Pa" without any further formatting.
            /// </summary>
            public const string TextPascal = " Pa";
            /// <summary>
            /// Length suffix, appended the same way: 35.5 + TextMeter gives "35.5 m".
            /// </summary>
            public const string TextMeter = " m";
            /// <summary>
            /// Duct flow volume suffix. It holds the superscript character ³ (U+00B3) rather than a
            /// plain 3, so the source file's encoding must preserve that character for the unit to
            /// display correctly.
            /// </summary>
            public const string TextDuctFlowVolume = " m³/h";
            /// <summary>
            /// Flow speed suffix in metres per second, with the same leading space as the other
            /// units.
            /// </summary>
            public const string TextFlowSpeed = " m/s";
            /// <summary>
            /// Kilopascal suffix, distinct from TextPascal, which is plain pascal. A value must be
            /// paired with the suffix that matches the unit it is actually expressed in.
            /// </summary>
            public const string TextKiloPascal = " kPa";
            /// <summary>
            /// Pipe flow volume in litres per minute. This is a different unit from
            /// TextDuctFlowVolume in cubic metres per hour, so the two suffixes are not
            /// interchangeable.
            /// </summary>
            public const string TextPipeFlowVolume = " L/min";

            #region PopupMenu

            // 系統の削除
            public const string SystemDelete = "系統の削除";

            // 選択系統全てを削除することの確認メッセジー
            public const string MessageSystemDelete = "選択された系統を削除します。よろしいですか。";

            #endregion

            #region SystemListPopupMenu

            // 正常に解析された系統に表示する項目名
            public const string Label01 = "最大抵抗";

            // 正常に解析された系統に表示する項目名
            public const string Label02 = "最大流量";

            // 正常に解析された系統に表示する項目名
            public const string Label03 = "最大流速";

            // Column Text
            public const string ColumnText01 = "配管抵抗";
            /// <summary>
            /// Total-head column header. ColumnText01 to ColumnText03 are separate whole headers
            /// with no placeholders.
            /// </summary>
            public const string ColumnText02 = "全揚程";
            /// <summary>
            /// Flow-rate column header. It differs from Label02, which adds 最大 for the maximum flow
            /// rate shown on analysed systems.
            /// </summary>
            public const string ColumnText03 = "流量";

            #endregion
        }
        #endregion
        #region SimulationMainSystemEditOverlapDialog

        /// <summary>
        /// MessageOverlapName takes only {0}, the group name, unlike the two-argument duplicate
        /// messages elsewhere that name both system and group. A system name passed here would
        /// appear where the group name belongs.
        /// </summary>
        public class SimulationMainSystemEditOverlapDialog
        {
            // グループ[{0}]には、既に同名の系統が存在します。
            public const string MessageOverlapName = "グループ[{0}]には、既に同名の系統が存在します。";
        }
        #endregion
        #region SimulationMainSystemGroupListFilterDropDown

        /// <summary>
        /// Text01 and Text02 repeat the wording of SimulationMainSystemGroupListPanel.Label01 and
        /// Label02 as separate constants. The filter list and the panel labels can therefore drift
        /// apart if only one side is edited.
        /// </summary>
        public class SimulationMainSystemGroupListFilterDropDown
        {
            public const string Text01 = "最大抵抗";

            public const string Text02 = "最大流量";
        }
        #endregion
        #region LayersPanel

        /// <summary>
        /// Layer panel labels. Text09 to Text18 spell out a category hierarchy joined with the
        /// full-width dash －, as in 設備, then 設備－空調, then 設備－空調－配管. Each level is a complete string
        /// of its own rather than being assembled from parts, so renaming a parent level means
        /// editing every string beneath it as well.
        /// </summary>
        public class LayersPanel
        {
            // 現在のレイアウト
            public const string Text01 = "現在のレイアウト";

            // 現在のビュー
            public const string Text02 = "現在のビュー";

            // 区分
            public const string Text03 = "区分";

            // グループ
            public const string Text04 = "グループ";

            // 外部参照
            public const string Text05 = "外部参照";

            // すべて
            public const string Text06 = "すべて";

            // 一覧
            public const string Text07 = "一覧";

            // 汎用
            public const string Text08 = "汎用";

            // 建築
            public const string Text09 = "建築";

            // 設備
            public const string Text10 = "設備";

            // 設備－空調
            public const string Text11 = "設備－空調";

            // 設備－空調－配管
            public const string Text12 = "設備－空調－配管";

            // 設備－空調－ダクト
            public const string Text13 = "設備－空調－ダクト";

            // 設備－衛生
            public const string Text14 = "設備－衛生";

            // 設備－衛生－給排水
            public const string Text15 = "設備－衛生－給排水";

            // 設備－衛生－消火
            public const string Text16 = "設備－衛生－消火";

            // 設備－衛生－ガス
            public const string Text17 = "設備－衛生－ガス";

            // 設備－電気
            public const string Text18 = "設備－電気";
        }
        #endregion
        #region PartsSearchPanel

        /// <summary>
        /// Labels for the parts search panel.
        /// </summary>
        public class PartsSearchPanel
        {
            public const string Text01 = "部材検索結果の表示";
            /// <summary>
            /// Starts with a space so it can follow a count directly: 12 + Text02 gives "12 件".
            /// </summary>
            public const string Text02 = " 件";
            /// <summary>
            /// Whole zero-result text. It matches 0 + Text02 character for character, so the two
            /// stay consistent only while both keep the space before 件.
            /// </summary>
            public const string Text03 = "0 件";
            // AG03-0029対応
            public const string Text04 = "[梁貫通の確認]";
            /// <summary>
            /// Text04 and Text05 are whole labels that already include their ASCII square brackets,
            /// so no extra brackets are needed around them.
            /// </summary>
            public const string Text05 = "[防火区画貫通部の確認]";
        }
        #endregion
        #region EntityTreePanel

        /// <summary>
        /// Texts for the entity tree panel, covering its save and load commands, colour-coding
        /// options and element add/remove items.
        /// </summary>
        public class EntityTreePanel
        {
            public const string Error01 = "保存に失敗しました。";

            public const string Text01 = "全体";

            /// <summary>
            /// Follows the file dialog filter form description|pattern. The part before | is the
            /// name shown in the file-type list, and the *. pattern after it limits which files are
            /// listed. A second file type would be added as another description|pattern pair after
            /// a further |.
            /// </summary>
            public const string Text02 = "系統管理ファイル (*.RebroSystemList)|*.RebroSystemList";
            public const string Text03 = "系統管理";
            public const string Text04 = "系統管理の保存";
            public const string Text05 = "系統管理の読み込み";
            public const string Text06 = "系統管理の設定の削除";
            /// <summary>
            /// Text07 and Text08 wrap a classification name in corner brackets: Text07 + "A" +
            /// Text08 gives 「A」の分類を削除しますか？. Both fragments are needed, or the brackets come out
            /// unbalanced.
            /// </summary>
            public const string Text07 = "「";
            public const string Text08 = "」の分類を削除しますか？";
            public const string Text09 = "系統管理の設定の保存";
            public const string Text10 = "系統管理の設定の読み込み";
            public const string Text11 = "画面上で要素を選択する";
            /// <summary>
            /// Text12 to Text15 are the colour-coding choices. Text14 and Text15 are options that
            /// differ in whether only end folders, or all folders, receive colours.
            /// </summary>
            public const string Text12 = "色分け";
            public const string Text13 = "色なし";
            public const string Text14 = "末端以外のフォルダを色なしにする";
            public const string Text15 = "すべてのフォルダを色分けする";
            /// <summary>
            /// Text16 and Text17 are short status words for values that are not set and not
            /// supported, and they carry no placeholders.
            /// </summary>
            public const string Text16 = "未設定";
            public const string Text17 = "非対応";
            public const string Text18 = "分類の追加は、レブロで行う必要があります";
            public const string Text19 = "詳細表示";
            /// <summary>
            /// Opens with (合計) and ends with a full-width colon, so a total value appended after it
            /// reads as a labelled figure, for example (合計)：25.
            /// </summary>
            public const string Text20 = "(合計)：";
            public const string Text21 = "要素の追加";
            public const string Text22 = "要素の解除";
        }
        #endregion
        #region EntityTreeSettingsDialog

        /// <summary>
        /// Texts for the entity tree settings dialog. Error04 and Text09 are format strings with
        /// one placeholder each, and the tooltips are complete sentences.
        /// </summary>
        public class EntityTreeSettingsDialog
        {
            public const string Error01 = "分類名を入力してください。";
            public const string Error02 = "すでに存在する分類です。";
            public const string Error03 = "１つ以上のフォルダを登録してください。";
            /// <summary>
            /// {0} is the item already configured. For example, string.Format(Error04, "(ゾーン)")
            /// yields すでに(ゾーン)は、設定されています。
            /// </summary>
            public const string Error04 = "すでに{0}は、設定されています。";

            public const string Text01 = "系統管理のフォルダ";
            public const string Text02 = "フォルダ名";
            /// <summary>
            /// Text03 has the same text as EntityTreePanel.Text01 but is kept as an independent
            /// constant.
            /// </summary>
            public const string Text03 = "全体";
            // AG02-164 ゾーンを分類管理対象にする
            public const string Text04 = "(ゾーン)";
            // AG02-164 カスタムプロパティを分類管理対象にする
            public const string Text05 = "(カスタムプロパティ)";
            /// <summary>
            /// Text06 to Text08 share their wording with
            /// EntityTreeSettingsEditPropertyCategoryDialog.Text02, Text03 and Text05. They are
            /// separate constants, so the two dialogs can diverge.
            /// </summary>
            public const string Text06 = "カスタム";
            public const string Text07 = "スペース";
            public const string Text08 = "部材情報";

            // 【カスタムプロパティ参照呼び出し】
            /*
                --直下に必要な要素
                ・アイテムタイプ(範囲リンク／手入力)
                ・[範囲リンク]参照先の列            
                ・[範囲リンク]アドレスを決定するパラメータ(フォルダ名を作る要素を選択した場合）
                ・[範囲リンク]項目名
                ・[手入力]アドレス(フォルダ名を作る要素を選択した場合）
                ・[手入力]最大ページ
                --ツールチップに表示するとき
                ・参照先Excelファイル
                ・シート名
                ・参照列
                ・項目名
            */
            /// <summary>
            /// 表記名 “カスタムプロパティ”({0}が置き換えられる）
            /// </summary>
            public const string Text09 = "（カスタムプロパティ({0})）";

            /// <summary>
            /// ToolTipText01 to ToolTipText07 pair add, delete and reorder actions for 仕分け and for
            /// フォルダ. ToolTipText06 notes inside its own parentheses that lower levels are deleted
            /// too.
            /// </summary>
            public const string ToolTipText01 = "仕分けを追加します";
            public const string ToolTipText02 = "仕分けを削除します";
            public const string ToolTipText03 = "仕分けの階層を変更します";
            public const string ToolTipText04 = "フォルダを追加します";
            public const string ToolTipText05 = "フォルダ名を変更します";
            public const string ToolTipText06 = "フォルダを削除します(下の階層を含む)";
            public const string ToolTipText07 = "フォルダの並びを変更します";

            /// <summary>
            /// TreeView上で選択している分類を編集するダイアログを開く
            /// </summary>
            public const string ToolTipText08 = "仕分けを編集します";
        }

        #endregion
        #region ZoneAndCustomPropertyCategorySelectDlg
        /// <summary>
        /// Texts for the zone and custom-property category selection dialog. Format01 carries the
        /// same wording and the same {0} as EntityTreeSettingsDialog.Error04, stored separately.
        /// </summary>
        public class ZoneAndCustomPropertyCategorySelectDlg
        {
            public const string Format01 = "すでに{0}は、設定されています。";

            /// <summary>
            /// Whole error sentence with no placeholder, for an item name left unset.
            /// </summary>
            public const string Error01 = "項目名が設定されていません。";

            /// <summary>
            /// Text01 to Text03 are three add-dialog titles. Text03 differs from Text02 only by the
            /// (参照) marker.
            /// </summary>
            public const string Text01 = "ゾーンの追加";
            public const string Text02 = "カスタムプロパティの追加";
            public const string Text03 = "カスタムプロパティ(参照)の追加";
        }
        #endregion

        #region EntityTreeSettingsEditPropertyCategoryDialog

        /// <summary>
        /// Property-category labels for the edit dialog. Text02 to Text07 are category names, while
        /// Text01 is the duplicate-name error.
        /// </summary>
        public class EntityTreeSettingsEditPropertyCategoryDialog
        {
            /// <summary>
            /// Stored under a Text name even though it is an error sentence. It sits alongside the
            /// category labels below.
            /// </summary>
            public const string Text01 = "同じ名称のプロパティがすでに存在します。";
            // ST00-010
            public const string Text02 = "カスタム";
            public const string Text03 = "スペース";
            public const string Text04 = "ハイパーリンク";
            public const string Text05 = "部材情報";
            public const string Text06 = "部材パラメータ";
            public const string Text07 = "イメージ";
        }
        #endregion
        #region Viewport

        /// <summary>
        /// Viewport tooltips, panel captions and context-menu texts. Every member is a whole label
        /// with no placeholders.
        /// </summary>
        public class Viewport
        {
            public const string ToolTipText01 = "メニューを表示します。";

            /// <summary>
            /// Tooltip for the button that sets both the reference angle and the drawing plane.
            /// </summary>
            public const string ToolTipText02 = "基準角度と作図面を設定します。";

            public const string PanelText01 = "角度指定";

            /// <summary>
            /// ToolTipText03 to ToolTipText08 name six view directions: top, bottom, left, right,
            /// front and back.
            /// </summary>
            public const string ToolTipText03 = "平面";

            public const string ToolTipText04 = "裏面";

            public const string ToolTipText05 = "左面";

            public const string ToolTipText06 = "右面";

            public const string ToolTipText07 = "正面";

            public const string ToolTipText08 = "背面";

            /// <summary>
            /// ToolTipText09 and ToolTipText10 are the two rotation directions, left and right.
            /// </summary>
            public const string ToolTipText09 = "左回転";

            public const string ToolTipText10 = "右回転";

            /// <summary>
            /// Tooltip for obtaining the reference azimuth from a line segment picked on the
            /// drawing.
            /// </summary>
            public const string ToolTipText11 = "図面上の線分を指定して基準の方位角を取得します。";

            public const string ToolTipText12 = "アラウンドビューの視点を指定します。";

            /// <summary>
            /// Long tooltip explaining that only view-specific elements are shown in the margin
            /// area.
            /// </summary>
            public const string ToolTipText13 = "余白を編集します。余白部分にはビュー専用要素のみ表示されます。";

            public const string PanelText02 = "ビューの作成(汎用図形に変換)";

            public const string MenuItemPanelText01 = "グリッド";

            /// <summary>
            /// The slash in 表示/非表示 is an ordinary character. MenuItemText34 holds the same label
            /// separately, as do MenuItemText01 with MenuItemText33 and MenuItemText03 with
            /// MenuItemText35.
            /// </summary>
            public const string MenuItemPanelText02 = "グリッドの表示/非表示";

            public const string MenuItemPanelText03 = "グリッドの設定";

            public const string MenuItemPanelText04 = "通り芯";

            public const string MenuItemPanelText05 = "フロア線";

            /// <summary>
            /// MenuItemPanelText06 to MenuItemPanelText09 are the save and send destinations: file,
            /// clipboard, mail, and mail recipient settings.
            /// </summary>
            public const string MenuItemPanelText06 = "ファイルに保存";

            public const string MenuItemPanelText07 = "クリップボードに保存";

            public const string MenuItemPanelText08 = "メールで送信";

            public const string MenuItemPanelText09 = "メール送信先の設定";

            /// <summary>
            /// MenuItemPanelText10 to MenuItemPanelText12 are three display choices: double line,
            /// single line, and unchanged.
            /// </summary>
            public const string MenuItemPanelText10 = "複線表示";

            public const string MenuItemPanelText11 = "単線表示";

            public const string MenuItemPanelText12 = "元のまま";

            public const string MenuItemPanelText13 = "解像度の設定";

            /// <summary>
            /// MenuItemPanelText14 and MenuItemPanelText15 differ only by the (3D) marker.
            /// </summary>
            public const string MenuItemPanelText14 = "PDFファイルとして保存";

            public const string MenuItemPanelText15 = "PDF(3D)ファイルとして保存";

            // ⑭原点表示
            public const string SearchPointText01 = "原点";
            
            /// <summary>
            /// Same text as MenuItemText08 and SearchPoints.Text01, but each is an independent
            /// constant.
            /// </summary>
            public const string DrawLineText01 = "余白";
            public const string PopupText01 = "重ね順";
            /// <summary>
            /// MenuItemText02 to MenuItemText04 are the scale-change choices under MenuItemText01:
            /// numeric entry, area selection and fit.
            /// </summary>
            public const string MenuItemText01 = "縮尺の変更";
            public const string MenuItemText02 = "数値指定";

            public const string MenuItemText03 = "範囲指定";

            public const string MenuItemText04 = "フィット";

            /// <summary>
            /// MenuItemText06 and MenuItemText07 qualify MenuItemText05 with the input method in
            /// parentheses, using ASCII parentheses around a full-width digit.
            /// </summary>
            public const string MenuItemText05 = "スクロール";

            public const string MenuItemText06 = "スクロール(ドラッグ)";

            public const string MenuItemText07 = "スクロール(２点指定)";

            public const string MenuItemText08 = "余白";

            public const string MenuItemText09 = "余白の編集";

            public const string MenuItemText10 = "余白の解除";

            public const string MenuItemText11 = "オービット";

            public const string MenuItemText12 = "平面角の調整";

            public const string MenuItemText13 = "他のビューに位置揃え";

            /// <summary>
            /// MenuItemText15 fixes the view and MenuItemText17 releases it, so they form a pair.
            /// </summary>
            public const string MenuItemText15 = "ビューを固定する";

            public const string MenuItemText17 = "固定の解除";

            /// <summary>
            /// MenuItemText18 and MenuItemText19 move the view to the front and to the back,
            /// matching the 重ね順 popup in PopupText01.
            /// </summary>
            public const string MenuItemText18 = "最前面に移動";

            public const string MenuItemText19 = "最背面に移動";

            public const string MenuItemText21 = "隠線処理";

            /// <summary>
            /// MenuItemText25 to MenuItemText27 create, edit and release a clip under the
            /// MenuItemText24 heading. MenuItemText48 adds splitting.
            /// </summary>
            public const string MenuItemText24 = "クリップ";

            public const string MenuItemText25 = "ビューのクリップ";

            public const string MenuItemText26 = "クリップの編集";

            public const string MenuItemText27 = "クリップの解除";

            /// <summary>
            /// MenuItemText28 to MenuItemText30 show or hide selected elements, and undo both.
            /// </summary>
            public const string MenuItemText28 = "選択要素を追加表示";

            public const string MenuItemText29 = "選択要素を非表示";

            public const string MenuItemText30 = "追加表示・非表示の解除";

            public const string MenuItemText31 = "クリップ外の一時表示";

            public const string MenuItemText32 = "フロアの表示/非表示";

            public const string MenuItemText33 = "グリッド";

            public const string MenuItemText34 = "グリッドの表示/非表示";

            public const string MenuItemText35 = "グリッドの設定";

            public const string MenuItemText36 = "フロア線";

            public const string MenuItemText37 = "原点";

            public const string MenuItemText38 = "コピー";

            public const string MenuItemText39 = "削除";

            /// <summary>
            /// Padded after the word with five ideographic spaces (U+3000). The padding is part of
            /// the value and widens the item's text, so trimming it changes how wide the label
            /// renders.
            /// </summary>
            public const string MenuItemText40 = "プロパティ\u3000\u3000\u3000\u3000\u3000";

            /// <summary>
            /// MenuItemText41 stores a scroll position and MenuItemText42 returns to it.
            /// </summary>
            public const string MenuItemText41 = "スクロール位置の記憶";

            public const string MenuItemText42 = "スクロールを戻す";

            /// <summary>
            /// MenuItemText43 to MenuItemText46 cover automatic hidden-line processing with its
            /// settings, and manual hidden-line processing with its release.
            /// </summary>
            public const string MenuItemText43 = "自動隠線";

            public const string MenuItemText44 = "自動隠線の設定";

            public const string MenuItemText45 = "手動隠線";

            public const string MenuItemText46 = "手動隠線の解除";

            // AG08-043 メニュー「断面図記号の作図」追加
            public const string MenuItemText47 = "断面図記号の作図";

            // AG965
            public const string MenuItemText48 = "クリップの分割";

            // AG09-080 ワイプ機能実装
            public const string MenuItemText49 = "ワイプの設定";

            // ビュー編集ワイプ(フロア線)
            /// <summary>
            /// フロア線の表示/非表示
            /// </summary>
            public const string MenuItemText50 = "フロア線の表示/非表示";

            /// <summary>
            /// フロア線の作図
            /// </summary>
            public const string MenuItemText51 = "フロア線の作図";
        }
        #endregion
        #region NonSearchLayerColorPanel

        /// <summary>
        /// Single caption for the non-search layer colour panel.
        /// </summary>
        public class NonSearchLayerColorPanel
        {
            public const string Text01 = "コンバート時の非検索レイヤー";
        }
        #endregion
        #region ViewportPanel

        /// <summary>
        /// LayoutName holds the around-view name. It repeats the 아 wording of ViewportPanel alone
        /// and is not shared with any other constant.
        /// </summary>
        public class ViewportPanel
        {
            // アラウンドビュー
            public const string LayoutName = "アラウンドビュー";
        }

        #endregion
        #region PartsSearchTerget

        /// <summary>
        /// Search-target labels. The identifiers skip numbers, so each member is referenced by its
        /// own name rather than by position.
        /// </summary>
        public class PartsSearchTerget
        {
            public const string Text01 = "フロア";
            public const string Text04 = "電気";
            public const string Text11 = "建築";
            public const string Text14 = "現在の図面";
            public const string Text15 = "外部参照図面\u3000「";
            public const string Text16 = "」";
            public const string Text17 = "汎用";
            /// <summary>
            /// Text18 to Text22 use the full-width dash －, as in LayersPanel, but omit the leading
            /// 設備 level.
            /// </summary>
            public const string Text18 = "空調－配管";
            public const string Text19 = "空調－ダクト";
            public const string Text20 = "衛生－給排水";
            public const string Text21 = "衛生－消火";
            public const string Text22 = "衛生－ガス";
            /// <summary>
            /// Text23 to Text26 separate user connection points and significant points from the
            /// ones used for single-line symbols.
            /// </summary>
            public const string Text23 = "ユーザー接続口";
            public const string Text24 = "ユーザー有意点";
            public const string Text25 = "単線記号用接続口";
            public const string Text26 = "単線記号用有意点";
            public const string Text27 = "対象とする要素";
            public const string Text28 = "要素";
            /// <summary>
            /// Text39 to Text41 label the target for deletion, comparison and placement
            /// respectively.
            /// </summary>
            public const string Text39 = "削除対象";
            public const string Text40 = "比較対象";
            public const string Text41 = "配置対象";
        }
        #endregion
        #region CalculationPipeDialog

        /// <summary>
        /// Single label for the pipe calculation dialog.
        /// </summary>
        public class CalculationPipeDialog
        {
            /// <summary>
            /// The trailing ASCII spaces after 流速係数 are part of the value and pad the label's
            /// width.
            /// </summary>
            public const string Text01 = "流速係数     ";
        }
        #endregion
        #region PartsSearchTergetDialog

        /// <summary>
        /// label1 and label2 are captions for keyword search and comparison. Each nested class
        /// supplies its own caption for the same target-selection dialog when it is used by another
        /// feature.
        /// </summary>
        public class PartsSearchTergetDialog
        {
            public const string label1 = "キーワード検索の対象とする要素";
            public const string label2 = "比較の対象とする要素";

            // 【DataLink】絞り込み項目設定
            public class DataLink
            {
                /// <summary>
                /// Caption used when the dialog selects refinement targets.
                /// </summary>
                public const string Text01 = "絞り込み対象";
            }

            // 系統管理の分類設定
            public class EntityTree
            {
                /// <summary>
                /// Caption used when the dialog selects elements for entity tree classification.
                /// </summary>
                public const string Text01 = "対象要素";
            }

            // PropertyImport インポート項目設定
            // AG03-0397機能仕様で下記2択に限定
            //    ・すべて
            //    ・部材情報
            //    とりあえず文字列のみ変更して運用する
            public class PropertyImport
            {
                public const string Text01 = "読み込みの対象とする要素";
            }

            // 外部プロパティ参照項目設定
            public class ExternalProperty
            {
                /// <summary>
                /// Caption used when the dialog selects elements for external property reference.
                /// </summary>
                public const string Text01 = "参照の対象とする要素";
            }

        }


        #endregion
        #region EntityTreeSettingsSelectDialog

        /// <summary>
        /// Single error text for when no classification is configured.
        /// </summary>
        public class EntityTreeSettingsSelectDialog
        {
            public const string Error01 = "分類が設定されていません。";
        }
        #endregion
        #region EntityTreePropertySelectDialog

        /// <summary>
        /// Two error sentences without placeholders: one for a property item that does not exist,
        /// and one for a badly set condition.
        /// </summary>
        public class EntityTreePropertySelectDialog
        {
            public const string Error01 = "存在しないプロパティ項目は、設定できません。";

            public const string Error02 = "条件が正しく設定されていません。";
        }
        #endregion
        #region EntityTreeColorCodingDialog

        /// <summary>
        /// Warning01 states the colour-coding rule that an end node cannot be set to 色なし, so the
        /// dialog's end folders must carry a colour.
        /// </summary>
        public class EntityTreeColorCodingDialog
        {
            public const string Warning01 = "末端には[色なし]を設定できません。";
        }
        #endregion
        #region PartsPropertySelectDlg

        public class PartsPropertySelectDlg
        {
            public const string Text01 = "部材情報";
        }
        #endregion
        #region Interference

        /// <summary>
        /// Interference check texts: counts, filter tooltips, result kinds, material names for
        /// avoidance, and context-menu items.
        /// </summary>
        public class Interference
        {
            /// <summary>
            /// Text01 is the number shown and Text02 is the number of interferences. They are
            /// separate labels.
            /// </summary>
            public const string Text01 = "表示数";
            public const string Text02 = "干渉数";
            public const string ToolTipText01 = "選択行のみ表示する";
            public const string ToolTipText02 = "指定した名前のみ表示する";
            public const string ToolTipText03 = "指定したレイヤーのみ表示する";
            public const string ToolTipText04 = "選択したフロアのみ表示する";
            /// <summary>
            /// ToolTipText05 to ToolTipText09 name the kinds of interference checked: between
            /// equipment, within the same work section, and against structure, ceiling surfaces and
            /// fixtures.
            /// </summary>
            public const string ToolTipText05 = "設備同士の干渉";
            public const string ToolTipText06 = "同じ工事区分";
            public const string ToolTipText07 = "構造との干渉";
            public const string ToolTipText08 = "天井面との干渉";
            public const string ToolTipText09 = "機器器具との干渉";
            public const string ToolTipText10 = "要素名を選択して除外する";

            // 不具合修正　No.809
            public const string TextInterference = "干渉";
            /// <summary>
            /// TextInterference and TextLackOfSeparation name the two result kinds, an actual clash
            /// and insufficient clearance.
            /// </summary>
            public const string TextLackOfSeparation = "離隔不足";

            // 部材障害物設定値
            public const string AvoidingMaterialPathPipe = "配管材料";
            /// <summary>
            /// AvoidingMaterialPath values name material categories. AvoidingMaterialPathElectric3D
            /// adds (3D) in ASCII parentheses to distinguish it from AvoidingMaterialPathElectric.
            /// </summary>
            public const string AvoidingMaterialPathDuct = "ダクト材料";
            public const string AvoidingMaterialPathElectric = "電気材料";
            public const string AvoidingMaterialPathElectric3D = "電気(3D)";
            /// <summary>
            /// The AvoidingSkip values list duct and electrical item names grouped under the skip
            /// prefix. Their numbering restarts at 01 for each category.
            /// </summary>
            public const string AvoidingSkipMaterialPathDuct01 = "円形ダクト";
            public const string AvoidingSkipMaterialPathDuct02 = "ダンボールダクト";
            public const string AvoidingSkipMaterialPathElectric01 = "レースウェイ";
            public const string AvoidingSkipMaterialPathElectric02 = "バスダクト";
            public const string AvoidingSkipMaterialPathElectric03 = "配線";
            public const string AvoidingSkipMaterialPathElectric04 = "器具";
            /// <summary>
            /// Folder names are shorter than the matching path values: 配管 rather than 配管材料, for
            /// example.
            /// </summary>
            public const string AvoidingMaterialFolderNamePipe = "配管";
            public const string AvoidingMaterialFolderNameDuct = "ダクト";
            public const string AvoidingMaterialFolderNameElectric = "電気";

            // ACT-2
            public const string ContextMenuShadingFit = "CG画面でフィット";
            public const string ContextMenuReProc = "最新の設定で再検査";
            public const string ContextMenuAvoiding = "干渉を回避";
            /// <summary>
            /// Target1 and Target2 use the circled digits ① and ②, which ContextMenuExchange also
            /// uses to describe swapping the two.
            /// </summary>
            public const string ContextMenuAvoidingTarget1 = "①を回避";
            public const string ContextMenuAvoidingTarget2 = "②を回避";
            public const string ContextMenuAvoidingSetting = "回避の設定";
            public const string ContextMenuExchange = "①と②を入れ替え";
            /// <summary>
            /// ContextMenuExcludeAdd and ContextMenuExcludeDel are opposites: one removes an item
            /// from the check and the other returns it.
            /// </summary>
            public const string ContextMenuExcludeAdd = "干渉検査から除外";
            public const string ContextMenuDelete = "削除";
            public const string ContextMenuExcludeDel = "干渉検査へ戻す";

        }
        #endregion
        #region MarkerPanel

        /// <summary>
        /// Marker panel texts. Text09, Format02 and Format03 take placeholders, and the rest are
        /// whole labels.
        /// </summary>
        public class MarkerPanel
        {
            /// <summary>
            /// Uses a bare \n to break the line, unlike the \r\n used in the simulation messages.
            /// The second line warns that markers registered on the tab are deleted with it.
            /// </summary>
            public const string Warning01 = "タブを削除しますか？\n削除するとタブに登録されている図面マーカーも削除されます。";

            public const string Error01 = "クリップボードへの保存に失敗しました";

            public const string Text01 = "タブ名";

            public const string Text02 = "タブの削除";

            public const string Text03 = "複写";

            public const string Text04 = "CGシーンから追加";

            public const string Text05 = "マーカーの保存";

            public const string Text06 = "マーカーの読み込み";

            public const string Text07 = "Excelファイルに保存";

            public const string Text08 = "Excelファイルから読み込み";

            /// <summary>
            /// Format string rather than a fragment: string.Format(Text09, 12) gives "12 件". By
            /// contrast, PartsSearchPanel.Text02 is appended after the number.
            /// </summary>
            public const string Text09 = "{0} 件";

            public const string Text10 = "Microsoft Office Excel ブック";

            public const string Text11 = "タブの追加";

            public const string Text12 = "タブ名の変更";

            public const string Text13 = "図面マーカーファイル";

            public const string Text14 = "分類の複写";

            public const string Text15 = "分類名の変更";

            public const string Text16 = "分類の並び替え";

            public const string Text17 = "分類の削除";

            public const string Text18 = "マーカーの一括追加";

            public const string Format01 = "図面マーカー";

            /// <summary>
            /// Takes two numbers in order. For example, string.Format(Format02, 3, 10) gives "( 3 /
            /// 10 )", with spaces kept inside the parentheses.
            /// </summary>
            public const string Format02 = "( {0} / {1} )";

            /// <summary>
            /// {0} is the creator, so string.Format(Format03, name) puts the name after 作成者 and a
            /// space.
            /// </summary>
            public const string Format03 = "作成者 {0}";
        }
        #endregion
        #region MarkerAddDlg

        /// <summary>
        /// Texts for the marker add dialog. Warning01 and Warning02 pair with Text01 and Text02 as
        /// the question and the title for deleting a pin or a target element.
        /// </summary>
        public class MarkerAddDlg
        {
            public const string Warning01 = "ピンを削除しますか？";

            public const string Warning02 = "対象要素を削除しますか？";

            public const string Text01 = "ピンの削除";

            public const string Text02 = "対象要素の削除";

            public const string Text03 = "未設定";

            /// <summary>
            /// {0} is the element ID. For example, string.Format(Format01, 42) gives "要素ID : 42",
            /// with spaces on both sides of the colon.
            /// </summary>
            public const string Format01 = "要素ID : {0}";
        }
        #endregion
        #region MarkerLoadDialog

        /// <summary>
        /// Three tab-name validation errors: empty, duplicate, and containing the | character.
        /// </summary>
        public class MarkerLoadDialog
        {
            public const string Error01 = "タブ名を入力してください。";

            public const string Error02 = "すでに同じ名前が存在します。";

            public const string Error03 = "タブ名に'|'は使用できません。";
        }
        #endregion
        #region MarkerSelectDialog

        /// <summary>
        /// Marker select dialog texts. The Error, Title and GroupText members each come in save and
        /// load variants.
        /// </summary>
        public class MarkerSelectDialog
        {
            public const string Error01 = "保存する図面マーカーが選択されていません。";

            public const string Error02 = "読み込む図面マーカーが選択されていません。";

            public const string Title01 = "Excelファイルに保存";

            public const string Title02 = "図面マーカーの保存";

            public const string Title03 = "図面マーカーの読み込み";

            /// <summary>
            /// Check-box caption for showing the file after output.
            /// </summary>
            public const string CheckBoxText01 = "出力後、Excelファイルを表示する";

            public const string GroupText01 = "保存する図面マーカー";

            public const string GroupText02 = "読み込む図面マーカー";
        }
        #endregion
        #region ProgressManagementPanel

        /// <summary>
        /// Date-range choices. In and Out in the names line up with inclusive and exclusive
        /// wording. InBeforeText (以前) includes the date itself, while OutBeforeText (より前) excludes
        /// it. Likewise InAfterText (以降) includes the date and OutAfterText (より後) excludes it.
        /// </summary>
        public class ProgressManagementPanel
        {
            /// <summary>
            /// RangeBeforeText and RangeAfterText refer to the whole period rather than a single
            /// date.
            /// </summary>
            public const string RangeBeforeText = "期間より前";
            public const string RangeAfterText = "期間より後";
            public const string InBeforeText = "日付以前";
            public const string OutBeforeText = "日付より前";
            public const string InAfterText = "日付以降";
            public const string OutAfterText = "日付より後";

            /// <summary>
            /// Whole error sentence for a drawing with no date information.
            /// </summary>
            public const string ErrorMessage01 = "図面中に日付情報は見つかりませんでした。";
        }
        #endregion
        #region Tracker

        /// <summary>
        /// Single hint text telling the user that the Space key hides the handles.
        /// </summary>
        public class Tracker
        {
            public const string Text01 = "(Space=ハンドルの非表示)";
        }
        #endregion
        #region RoomSpecificationPanel

        /// <summary>
        /// Room specification panel texts. Text04 repeats MarkerPanel.Text10 as its own constant.
        /// </summary>
        public class RoomSpecificationPanel
        {
            public const string Text01 = "フィルタ";
            /// <summary>
            /// Subtotal marker written with ASCII parentheses.
            /// </summary>
            public const string Text02 = "(小計)";
            public const string Text03 = "部屋諸元";
            public const string Text04 = "Microsoft Office Excel ブック";
            // XML上で使われる値であり、表示言語も兼ねている
            public const string Text05 = "出力する部屋";
            public const string Message01 = "出力する部屋が選択されていません。";
        }
        #endregion
        #region RoomSpecificationSettingDialog

        /// <summary>
        /// Room specification settings texts. Message05 takes {0} as a forbidden character, while
        /// the other messages have no placeholders.
        /// </summary>
        public class RoomSpecificationSettingDialog
        {
            public const string Message01 = "分類名を入力してください。";

            public const string Message02 = "指定された分類名は既に使用されています。";

            public const string Message03 = "指定されたタイトル表示名は既に使用されています。";

            public const string Message04 = "タイトル表示名を入力してください。";

            /// <summary>
            /// {0} is the rejected character wrapped in single quotes. For example,
            /// string.Format(Message05, "/") gives 分類名に'/'は使用できません。
            /// </summary>
            public const string Message05 = "分類名に'{0}'は使用できません。";

            /// <summary>
            /// Text01 to Text31 are item-type and header labels. Text09 and Text16, and Text10 and
            /// Text17, hold equal text under different names within this class.
            /// </summary>
            public const string Text01 = "自由文字列";
            public const string Text02 = "部屋の天井高さ";
            public const string Text03 = "部屋の面積";
            public const string Text04 = "部屋の体積";
            public const string Text05 = "部屋のカスタム";
            public const string Text06 = "機器番号";
            public const string Text07 = "計算式";
            public const string Text08 = "条件式";
            public const string Text09 = "フロア名";
            public const string Text10 = "部屋名";
            public const string Text11 = "型番";
            public const string Text12 = "名称";
            public const string Text13 = "機器器具の部材情報";
            public const string Text14 = "機器器具のカスタム";
            public const string Text15 = "台数";
            public const string Text16 = "フロア名";
            public const string Text17 = "部屋名";
            public const string Text18 = "タイトル表示名";
            public const string Text19 = "項目タイプ";
            public const string Text21 = "タイトル";
            public const string Text22 = "項目名";
            public const string Text23 = "部屋諸元";
            public const string Text24 = "合計";
            public const string Text25 = "グループ";
            /// <summary>
            /// Text26 and Text28 append the (参照) marker to the custom-property labels Text05 and
            /// Text14.
            /// </summary>
            public const string Text26 = "部屋のカスタム(参照)";
            public const string Text28 = "機器器具のカスタム(参照)";
            public const string Text29 = "風量";
            public const string Text30 = "部屋のIFC情報";
            public const string Text31 = "IFC情報";
        }
        #endregion
        #region RoomSpecificationFloorAndRoomSelectDialog

        /// <summary>
        /// Single error text for when no room name is selected.
        /// </summary>
        public class RoomSpecificationFloorAndRoomSelectDialog
        {
            public const string Error01 = "部屋名が選択されていません。";
        }
        #endregion
        #region RoomSpecificationSortSettingDialog

        /// <summary>
        /// Text01 is the label for choosing no sort key.
        /// </summary>
        public class RoomSpecificationSortSettingDialog
        {
            public const string Text01 = "なし";
        }
        #endregion
        #region RoomSpecificationEquipmentSettingDialog

        /// <summary>
        /// Equipment-number validation: Warning01 covers an empty entry and Warning02 a duplicate.
        /// </summary>
        public class RoomSpecificationEquipmentSettingDialog
        {
            public const string Warning01 = "機器番号を入力してください。";

            public const string Warning02 = "指定された機器番号は既に使用されています。";
        }
        #endregion
        #region RoomSpecificationFormulaSettingDialog

        /// <summary>
        /// Formula settings texts. Message01 to Message04 validate the title and the formula, and
        /// Text01 to Text15 are rounding-format choices.
        /// </summary>
        public class RoomSpecificationFormulaSettingDialog
        {
            public const string Message01 = "タイトル表示名を入力してください。";

            public const string Message02 = "指定されたタイトル表示名は既に使用されています。";

            public const string Message03 = "計算式を入力してください。";

            public const string Message04 = "不正な計算式です。";

            /// <summary>
            /// Text01 to Text15 form a three-by-five grid. Texts 01 to 05 round half up, 06 to 10
            /// round up, and 11 to 15 truncate. Within each group, the sample 1,000 gains one
            /// decimal place per step, from zero to four. Text08, for example, shows two decimals
            /// rounded up.
            /// </summary>
            public const string Text01 = "1,000 (四捨五入)";
            public const string Text02 = "1,000.1 (四捨五入)";
            public const string Text03 = "1,000.01 (四捨五入)";
            public const string Text04 = "1,000.001 (四捨五入)";
            public const string Text05 = "1,000.0001 (四捨五入)";
            public const string Text06 = "1,000 (切上げ)";
            public const string Text07 = "1,000.1 (切上げ)";
            public const string Text08 = "1,000.01 (切上げ)";
            public const string Text09 = "1,000.001 (切上げ)";
            public const string Text10 = "1,000.0001 (切上げ)";
            public const string Text11 = "1,000 (切捨て)";
            public const string Text12 = "1,000.1 (切捨て)";
            public const string Text13 = "1,000.01 (切捨て)";
            public const string Text14 = "1,000.001 (切捨て)";
            public const string Text15 = "1,000.0001 (切捨て)";
            /// <summary>
            /// Text16 is a button label unrelated to the rounding grid above it.
            /// </summary>
            public const string Text16 = "項目を追加";
        }
        #endregion
        #region RoomSpecificationConditionSettingDialog

        /// <summary>
        /// Condition settings validation messages. Message04 rejects a condition that refers to a
        /// title name which in turn refers back to the current one.
        /// </summary>
        public class RoomSpecificationConditionSettingDialog
        {
            public const string Message01 = "タイトル表示名を入力してください。";

            public const string Message02 = "指定されたタイトル表示名は既に使用されています。";

            public const string Message03 = "条件が正しく設定されていません。";

            public const string Message04 = "このタイトル表示名を参照するタイトル表示名は条件に設定できません。";
        }
        #endregion
        #region SimulationMainSystemGroupPanel

        /// <summary>
        /// Error01 has no closing period, unlike most other messages in this class.
        /// </summary>
        public class SimulationMainSystemGroupPanel
        {
            /// <summary>
            /// 系統の出力対象を一つも選択していない時に表示するメッセージ
            /// </summary>
            public const string Error01 = "出力する系統を一つ以上選択してください";
        }
        #endregion

        // 排煙エリア
        #region 排煙エリアパネル（コンポーネント）

        public class SmokeExhaustAreaPanel
        {
            /// <summary>
            /// パネル名
            /// </summary>
            public const string PanelTitle = "排煙エリア";
            /// <summary>
            /// 列名「フロア名」
            /// </summary>
            public const string ColumnTitle01 = "フロア名";
            /// <summary>
            /// 列名「エリア名」
            /// </summary>
            public const string ColumnTitle02 = "エリア名";
            /// <summary>
            /// 列名「隣接するエリア」
            /// </summary>
            public const string ColumnTitle03 = "隣接するエリア";
            /// <summary>
            /// 列名「同時開放エリア」
            /// </summary>
            public const string ColumnTitle04 = "同時開放エリア";
            /// <summary>
            /// 列名「参照先の部屋」
            /// </summary>
            public const string ColumnTitle05 = "参照先の部屋";
            /// <summary>
            /// 列名「面積」
            /// </summary>
            public const string ColumnTitle06 = "面積";
            /// <summary>
            /// 列名「風量」
            /// </summary>
            public const string ColumnTitle07 = "風量";
            /// <summary>
            /// 列名「設置」
            /// </summary>
            public const string ColumnTitle08 = "設置";
            /// <summary>
            /// 列名「風速」
            /// </summary>
            public const string ColumnTitle09 = "風速";
            /// <summary>
            /// 列名「有効面積」
            /// </summary>
            public const string ColumnTitle10 = "有効面積";
            /// <summary>
            /// 列名「開口率」
            /// </summary>
            public const string ColumnTitle11 = "開口率";
            /// <summary>
            /// 列名「排煙口サイズ」
            /// </summary>
            public const string ColumnTitle12 = "排煙口サイズ";
            /// <summary>
            /// 列名「設置数」
            /// </summary>
            public const string ColumnTitle13 = "設置数";

            /// <summary>
            /// 兄弟列：名前
            /// </summary>
            public const string ParentColumnTitle01 = "名前";
            /// <summary>
            /// 兄弟列：排煙エリア
            /// </summary>
            public const string ParentColumnTitle02 = "排煙エリア";
            /// <summary>
            /// 兄弟列：排煙口選定
            /// </summary>
            public const string ParentColumnTitle03 = "排煙口選定";
            /// <summary>
            /// 兄弟列：排煙口
            /// </summary>
            public const string ParentColumnTitle04 = "排煙口";

            /// <summary>
            /// エリアグループ名
            /// </summary>
            public const string AreaGroupName = "エリアグループ名";
            /// <summary>
            /// 新規エリア名
            /// </summary>
            public const string NewAreaName = "新規エリア";
            /// <summary>
            /// 排煙口選定するエリアをドロップダウンで選択する対象を示す文言
            /// </summary>
            public const string DropperMessage = "エリアを取得する排煙口を選択してください。";

            /// <summary>
            /// エリア編集ダイアログのタイトル
            /// </summary>
            public const string EditAreaTitle = "エリアの編集";
            /// <summary>
            /// エリア名編集欄の名称
            /// </summary>
            public const string EditAreaLabel = "エリア名";
            // エリア名 入力欄に関するバリデーションエラーメッセージ
            /// <summary>
            /// 未入力
            /// </summary>
            public const string ErrorMessage01 = "エリア名を入力してください";
            /// <summary>
            /// エリア名の重複
            /// </summary>
            public const string ErrorMessage02 = "既に同じ名前のエリアが存在します。";
            /// <summary>
            /// 通過風速の必須チェック
            /// <para>通過風速が0にどこかしらの計算に使われるため、ゼロは設定不可となる</para>
            /// </summary>
            public const string ErrorMessage03 = "通過風速Vは0にできません。";

            /// <summary>
            /// 重複：エリアグループ名
            /// </summary>
            public const string ErrorMessage04 = "既に同じ名前のエリアグループが存在します。";
            /// <summary>
            /// 未入力：エリアグループ
            /// </summary>
            public const string ErrorMessage05 = "エリアグループ名を入力してください";
            #region "参照先の部屋に部屋が存在しない場合に表示するメッセージ"
            // バグID1554
            // 要件①
            // 排煙口選定ダイアログを開いた時点で上記注意文を表示
            // 参照先の部屋に部屋が存在しないエリアを列挙して表示
            public const string ErrorMessage06 = "下記のエリアは部屋への参照が無い、もしくはその他の理由により、排煙口は配置できません。";
            #endregion

            /// <summary>
            /// テキスト「しない」
            /// </summary>
            public const string NotPlacement = "しない";
            /// <summary>
            /// テキスト「する」
            /// </summary>
            public const string DoPlacement = "する";
            /// <summary>
            /// 配置数表示末尾「 個」
            /// </summary>
            public const string PlacementCount = " 個";
            /// <summary>
            /// リンクなし
            /// </summary>
            public const string NotLink = "なし";
            /// <summary>
            /// リンク切れ
            /// </summary>
            public const string LostLink = "なし (リンク切れ)";
            /// <summary>
            /// 未設置
            /// </summary>
            public const string NotPlacementDiffuser = "未設置";
            /// <summary>
            /// 未設定
            /// </summary>
            public const string UnsetPairArea = "未設定";

            /// <summary>
            /// テーブルの行削除の確認ダイアログの文言
            /// </summary>
            public const string RemoveAreaMessage = "次の排煙エリアを削除します。よろしいですか？";
            /// <summary>
            /// テーブルのグループ削除の確認ダイアログの文言
            /// </summary>
            public const string RemoveAreaGroupMessage = "次の排煙エリアグループを削除します。よろしいですか？";

        }
        #endregion

        #region 排煙エリアダイアログ（画面）
        /// <summary>
        /// Texts for the diffuser selection dialog. None of the four members has a placeholder, so
        /// each can be shown without formatting.
        /// </summary>
        public class SmokeExhaustAreaDiffuserSelectionDialog
        {
            /// <summary>
            /// 標準画面のタイトル
            /// </summary>
            public const string Title01 = "排煙口の設定";
            /// <summary>
            /// 一括画面のタイトル
            /// </summary>
            public const string Title02 = "排煙口の選定";

            /// <summary>
            /// 欄長さと欄幅の同時混在禁止のエラーメッセージ
            /// </summary>
            public const string ErrorMessage01 = "横と縦の片方のみ混ざった状態にはできません。";

            /// <summary>
            /// 設定画面で変更があって「台数設定」か「OK」ボタンを押し忘れて閉じるとする
            /// 誤って編集したものが反映されてしまうのを防止するため、最終確認を求める
            /// </summary>
            public const string WarningMessage01 = "表が編集されています。変更を破棄してダイアログを閉じますか？";
        }
        #endregion
        #endregion
    }
}
