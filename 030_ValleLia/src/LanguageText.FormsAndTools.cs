/*
 * Supplies the program's fixed Japanese user-interface text as public string constants, grouped
 * into nested classes under the partial LanguageText class: Forms for settings dialogs and panels,
 * Tools for data helpers, Drawing for drawing features and Shading for the shading view. No member
 * holds state or logic, and every value is a compile-time const reached through a nested path such
 * as LanguageText.Forms.LocalSettings.Text01. C# copies const values into each assembly that uses
 * them when that assembly is compiled, so an edited string only reaches other assemblies once they
 * are rebuilt. Several values carry format placeholders, leading or trailing newlines, or
 * full-width padding, and text that joins or formats them depends on these.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Forms
        {
            /// <summary>
            /// Text for the local settings dialog: headings, the open and save file filters, the
            /// pick lists of items to load, save or reset, and error and status messages.
            /// </summary>
            public class LocalSettings
            {
                /// <summary>
                /// Text01 means 'drawing defaults', Text02 means 'shared settings' and Text03 means
                /// 'not set'.
                /// </summary>
                public const string Text01 = "図面の初期値";
                public const string Text02 = "共有の設定";
                public const string Text03 = "未設定";
                /// <summary>
                /// File dialog filter in the 'description|patterns' form that .NET file dialogs
                /// read. The pattern half lists three extensions separated by semicolons, so
                /// opening can pick any of the three kinds of settings file. A second '|' inside
                /// the description would shift how descriptions and patterns pair up.
                /// </summary>
                public const string Text04 = @"設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings;*.RebroMasterSettings;*.RebroEnvironment";
                public const string Text05 = "設定の読み込み";
                /// <summary>
                /// Save filter with a single extension, unlike Text04. Its one '|' must stay the
                /// only separator so the dialog reads exactly one description and one pattern.
                /// </summary>
                public const string Text06 = @"設定ファイル (*.RebroLocalSettings)|*.RebroLocalSettings";

                public const string Text07 = "Rebro設定ファイル";
                public const string Text08 = "共有設定の保存";
                public const string Text09 = "設定をリセットする";

                /// <summary>
                /// The pageDialogText strings build the item pick lists: a prompt to select the
                /// items to load, then notes that the items listed below take effect at once and
                /// that current content is then lost.
                /// </summary>
                public const string pageDialogText01 = "読み込む項目を選択してください。";
                public const string pageDialogText03 = "※下記の設定は読み込みと同時に反映されます。\n";
                public const string pageDialogText04 = "※反映されると現在の内容は失われます。";
                /// <summary>
                /// From here on, odd-numbered entries start with a newline and three U+3000
                /// ideographic spaces and wrap the item name in 「」, and the even-numbered entry
                /// after each holds the same name bare. Example: pageDialogText03 +
                /// pageDialogText05 + pageDialogText07 puts 「図枠集」 and 「レイアウト集」 on their own
                /// indented lines under the note.
                /// </summary>
                public const string pageDialogText05 = "\n\u3000\u3000\u3000「図枠集」";
                public const string pageDialogText06 = "図枠集";
                public const string pageDialogText07 = "\n\u3000\u3000\u3000「レイアウト集」";
                public const string pageDialogText08 = "レイアウト集";
                public const string pageDialogText09 = "\n\u3000\u3000\u3000「ライブラリの設定」";
                public const string pageDialogText10 = "ライブラリの設定";
                public const string pageDialogText11 = "\n\u3000\u3000\u3000「拾い集計の設定」";
                public const string pageDialogText12 = "拾い集計の設定";
                public const string pageDialogText13 = "\n\u3000\u3000\u3000「プロパティの保存の設定」";
                public const string pageDialogText14 = "プロパティの保存の設定";
                public const string pageDialogText15 = "\n\u3000\u3000\u3000「加工テンプレートの設定」";
                public const string pageDialogText16 = "加工テンプレートの設定";
                public const string pageDialogText17 = "\n\u3000\u3000\u3000「ポリ管帳票出力テンプレートの設定」";
                public const string pageDialogText18 = "ポリ管帳票出力テンプレートの設定";
                public const string pageDialogText19 = "\n\u3000\u3000\u3000「印刷ペン設定」";
                public const string pageDialogText20 = "印刷ペン設定";
                /// <summary>
                /// Prompt to choose which items are saved to a file. pageDialogText22 and
                /// pageDialogText23 are the reset forms of the prompt and of the take-effect note,
                /// and each ends in a newline so that further text starts on a new line.
                /// </summary>
                public const string pageDialogText21 = "ファイルに保存する項目を選択してください。";
                public const string pageDialogText22 = "リセットする項目を選択してください。\n";
                public const string pageDialogText23 = "※下記の設定はリセットと同時に反映されます。\n";

                /// <summary>
                /// Errors for a failed file read (Error01) and a failed file save (Error02).
                /// </summary>
                public const string Error01 = "ファイルの読み込みでエラーが発生しました。";
                public const string Error02 = "ファイルの保存でエラーが発生しました。";

                /// <summary>
                /// Status notes shown when a settings file in an earlier product format is picked;
                /// Message03 says that library settings are loaded locally.
                /// </summary>
                public const string Message01 = "Rebro2011 BETA1 の設定ファイルが選択されました。";
                public const string Message02 = "Rebro2008 の設定ファイルが選択されました。";
                public const string Message03 = "ライブラリの設定はローカルに読み込まれます。";

                /// <summary>
                /// Composite format with two arguments: {0} follows 'page panel' and {1} sits in
                /// full-width parentheses on a second line. Example: "A" and "x" give
                /// 'ページパネルAの作成ができませんでした。' then '（x）'. Passing fewer than two arguments makes
                /// string.Format throw FormatException.
                /// </summary>
                public const string Format01 = "ページパネル{0}の作成ができませんでした。\n（{1}）";
            }
            
            public class ColorSetting
            {
                public const string Text01 = "色の明るさ";
            }
            
            /// <summary>
            /// Heading 'auto save settings' and the prompt to choose the auto save folder.
            /// </summary>
            public class AutoBackupSetting
            {
                public const string Text01 = "自動保存の設定";
                public const string Text02 = "自動保存のフォルダを選択してください";
            }
            
            public class MouseSetting
            {
                public const string Text01 = "マウス・キー";
            }
            
            public class DockingSetting
            {
                public const string Text01 = "ウィンドウ・パネル";
                /// <summary>
                /// Message reporting that all confirmation dialogs will be shown again.
                /// </summary>
                public const string Message01 = @"全ての確認ダイアログが表示されるようになりました。";
            }
            
            public class OperationSetting
            {
                public const string Text01 = @"元に戻す(アンドゥ)";
            }
            
            public class ControlPaint
            {
                /// <summary>
                /// Display names meaning 'layer CG colour' and 'layer colour', for colour choices
                /// that follow the layer.
                /// </summary>
                public const string ByLayerCGColorName = "レイヤーＣＧ色";
                public const string ByLayerColorName = "レイヤー色";
            }
            
            public class InternetSetting
            {
                public const string Text01 = "プロキシサーバー";
            }
            
            /// <summary>
            /// Folder prompt, heading and error text for choosing the shared settings folder.
            /// </summary>
            public class SharingSettings
            {
                public const string Text01 = "フォルダを選択してください";
                public const string Text02 = @"共有の設定";
                /// <summary>
                /// Each error ends in a newline so that a detail line can follow it. They report,
                /// in order, a folder that may not work as a shared folder, a folder that was not
                /// found, and a failed folder creation.
                /// </summary>
                public const string Error01 = "指定されているフォルダは、共有フォルダとして使用できない可能性があります。\n";
                public const string Error02 = "指定されているフォルダが見つかりませんでした。\n";
                public const string Error03 = "共有フォルダの作成に失敗しました。\n";
            }
            
            public class SystemColorsSetting
            {
                public const string Text01 = "システム色";
            }
            
            public class ShortcutKeySetting
            {
                /// <summary>
                /// Text for shortcut key settings: the heading, 'unknown command', a prompt to
                /// enter a key, and a notice that a key used by the system cannot be set.
                /// </summary>
                public const string Text01 = "ショートカットキー";
                public const string Text02 = "不明なコマンド";
                public const string Text03 = "ショートカットキーを入力してください。";
                public const string Text04 = "このキーはシステムで使用されているため、設定できません";
                /// <summary>
                /// Asks whether to overwrite a command already assigned to the key. Format01
                /// instead states, through {0}, what already uses the shortcut.
                /// </summary>
                public const string Message01 = "既にこのキーにはコマンドが割り当てられています。上書きしますか？";
                public const string Format01 = "このショートカットキーは既に {0} で使用されています";
            }
            
            public class ContextMenuSetting
            {
                public const string Text01 = "コンテキストメニュー";
                /// <summary>
                /// A run of U+2500 box-drawing characters that acts as a separator entry. Text03 to
                /// Text05 mean below, above, and one level under the selected position.
                /// </summary>
                public const string Text02 = "───────────";
                public const string Text03 = "選択位置の下側";
                public const string Text04 = "選択位置の上側";
                public const string Text05 = "選択位置の下層";
            }
            
            /// <summary>
            /// Labels meaning 'property' and 'kind'.
            /// </summary>
            public class DropDownCheckMode
            {
                public const string Text01 = "プロパティ";
                public const string Text02 = "種類";
            }
            
            public class SelectPoint
            {
                public const string PanelText01 = "座標指定";
            }
            
            public class DebugFlagSet
            {
                public const string Text01 = "デバッグフラグの設定";
                /// <summary>
                /// Message meaning 'already defined'.
                /// </summary>
                public const string Message01 = "すでに定義されています";
            }
            
            public partial class ShortcutPanel
            {
                /// <summary>
                /// Messages for adding a file item to the shortcut panel library.
                /// </summary>
                public class AddFileShortcut
                {
                     public const string Text01 = "ライブラリ";
                     public const string Text02 = "確認";
                     /// <summary>
                     /// Message01 asks whether to overwrite a single item that has the same name.
                     /// Warning01 covers several same-named items and asks for another name or a
                     /// rename first, so it offers no overwrite.
                     /// </summary>
                     public const string Message01 = "既に同名のアイテムがあります。上書きしますか？";
                     public const string Warning01 = "既に同名のアイテムが複数あります。別の名前を指定するか、既存アイテムの名前を変更してから再度行ってください。";
                     public const string Error01 = "すでに同名のシートが存在します。";
                     public const string Error02 = "名前が入力されていません。";
                }
                
                public class AddShortcut
                {
                     public const string Text01 = "ライブラリ";
                     public const string Text02 = "アイテムのプロパティ";
                     /// <summary>
                     /// Same text as AddFileShortcut.Error02 but kept as its own constant, so
                     /// changing one leaves the other as it is.
                     /// </summary>
                     public const string Error01 = "名前が入力されていません。";
                     public const string Error02 = "既に同名のアイテムがあります。";
                }
                
                /// <summary>
                /// Labels for the shortcut panel's sheet and library commands, local and shared
                /// modes, editing states and file dialogs.
                /// </summary>
                public class Shortcut
                {
                     public const string Text01 = "共有の設定";
                     public const string Text02 = "シートの削除";
                     public const string Text03 = "シートの読み込み";
                     public const string Text04 = "すべてのシートの置き換え";
                     public const string Text05 = "ライブラリの編集";
                     public const string Text06 = "ローカル";
                     public const string Text07 = "共有";
                     public const string Text08 = "編集の開始";
                     public const string Text09 = "共有を参照して更新";
                     /// <summary>
                     /// Notice that the shared settings are being edited. Like other notes here, it
                     /// opens with the reference mark ※.
                     /// </summary>
                     public const string Text10 = "※共有の設定を編集中";
                     public const string Text11 = "登録";
                     public const string Text12 = "設定";
                     public const string Text13 = "アイテムの追加";
                     public const string Text14 = "シート";
                     public const string Text15 = "シート名の変更";
                     public const string Text16 = "グループの表示順";
                     public const string Text17 = "背景の読み込み";
                     public const string Text18 = "背景の削除";
                     public const string Text19 = "アイコンの登録・削除";
                     public const string Text20 = "シートの保存";
                     public const string Text21 = "シートの読み込み";
                     public const string Text22 = "すべてのシートの保存";
                     public const string Text23 = "すべてのシートの置き換え";
                     /// <summary>
                     /// Image filter for sheet backgrounds: five extensions joined by semicolons
                     /// after the single '|'. IconSetting.Text02 is a separate filter that also
                     /// accepts .ico.
                     /// </summary>
                     public const string Text24 = @"イメージファイル (*.bmp;*.png;*.gif;*.tif;*.jpg)|*.bmp;*.png;*.gif;*.tif;*.jpg";
                     public const string Text25 = "シート背景の読み込み";
                     /// <summary>
                     /// Library sheet filter; Text29 is the library file filter. Each pairs one
                     /// description with one extension, and Text27 and Text30 are the matching
                     /// names.
                     /// </summary>
                     public const string Text26 = @"ライブラリシートファイル(*.RebroLibrarySheet)|*.RebroLibrarySheet";
                     public const string Text27 = "ライブラリシート";
                     public const string Text28 = "編集の終了";
                     public const string Text29 = @"ライブラリファイル(*.RebroLibrary)|*.RebroLibrary";
                     public const string Text30 = "ライブラリファイル";

                    /// <summary>
                    /// Confirms deleting the current sheet. Message02 warns that all library sheets
                    /// are deleted before loading.
                    /// </summary>
                    public const string Message01 = "現在のシートを削除します。よろしいですか？";
                    public const string Message02 = "ライブラリシートをすべて削除してから、読み込みます。\nよろしいですか？";
                    /// <summary>
                    /// Warnings that a library sheet file (Warning01) or a library file (Warning02)
                    /// of a different version cannot be loaded.
                    /// </summary>
                    public const string Warning01 = "バージョンの違うライブラリシートファイルは読み込みできません。";
                    public const string Warning02 = "バージョンの違うライブラリファイルは読み込みできません。";
                }
                
                public class ShortcutListView
                {
                     public const string Text01 = "削除";
                     public const string Text02 = "アイテム";
                     public const string Text03 = "追加";
                     public const string Text04 = "コピー";
                     public const string Text05 = "切り取り";
                     public const string Text06 = "貼り付け";
                     public const string Text07 = "プロパティ";
                     /// <summary>
                     /// Delete confirmation that takes one argument, the thing being deleted.
                     /// Example: 'アイテム' (Text02) gives 'アイテムを削除します。よろしいですか？'.
                     /// </summary>
                     public const string Format01 = "{0}を削除します。よろしいですか？";
                }
                
                public class IconSetting
                {
                    public const string Text01 = "アイコンの削除";
                    public const string Text02 = @"イメージファイル (*.bmp;*.ico;*.png;*.gif;*.tif;*.jpg)|*.bmp;*.ico;*.png;*.gif;*.tif;*.jpg";
                    public const string Text03 = "アイコンの登録";
                    /// <summary>
                    /// Ends in a blank line so that a note such as Message02, which says items
                    /// using the icon go back to the default, can follow it. Format01 does the same
                    /// after {0}, the count of unused icons: 3 gives '使用していないアイコンが3個あります。全て削除しますか？'
                    /// plus two newlines.
                    /// </summary>
                    public const string Message01 = "このアイコンは使用されています。削除しますか？\n\n";
                    public const string Message02 = "※使用しているアイテムのアイコンはデフォルトになります。";
                    public const string Warning01 = "使用していないアイコンはありません。";
                    public const string Format01 = "使用していないアイコンが{0}個あります。全て削除しますか？\n\n";
                }
            }
            
            public class Docking
            {
                /// <summary>
                /// Hints that moving a panel while holding Ctrl docks it (Message01) or makes it
                /// float (Message02).
                /// </summary>
                public const string Message01 = "Ctrlキーを押しながらパネルを移動するとドッキングができます。";
                public const string Message02 = "Ctrlキーを押しながらパネルを移動するとフローティングにできます。";
            }
            
            public class StackSelect
            {
                public const string Text01 = "履歴の削除";
            }
            
            public class FontScale
            {
                 public const string Text01 = "フォント名";
                 /// <summary>
                 /// Quotes the option label in FontScaleDialog.DefaltFont.Text01 word for word, as
                 /// does FontScaleAdd.Error03. If that label changes and these messages do not, the
                 /// messages name an option the dialog no longer shows.
                 /// </summary>
                 public const string Error01 = "shxフォントの場合、「元のフォントのまま読み込む」以外を指定して下さい。";
            }
            
            public class FontScaleAdd
            {
                 public const string Text01 = "編集";
                 public const string Text02 = "フォント名";
                 /// <summary>
                 /// Errors saying that the original font (Error01) or the replacement font
                 /// (Error02) cannot be left blank.
                 /// </summary>
                 public const string Error01 = "元のフォントに空白は指定できません。";
                 public const string Error02 = "置換するフォントに空白は指定できません。";
                 public const string Error03 = "shxフォントの場合、「元のフォントのまま読み込む」以外を指定して下さい。";
            }
            
            public class FontScaleDialog
            {
                /// <summary>
                /// Option labels of the font dialog: keep the original font, 'other', and 'other
                /// (.shx)'. The FontScale and FontScaleAdd errors quote the first of these.
                /// </summary>
                public class DefaltFont
                {
                    public const string Text01 = "元のフォントのまま読み込む";
                }

                public class OtherFont
                {
                    public const string Text01 = "その他";
                }

                public class OtherShxFont
                {
                    public const string Text01 = "その他(.shx)";
                }
            }
        }
        
        public partial class Tools
        {
            /// <summary>
            /// Default names for a new measure style or a new text size, plus 'copy' for
            /// duplicates. MeasureStyleSetting.Text01 and TextFormatSetting.Text01 hold the
            /// 'custom' names.
            /// </summary>
            public const string MeasureStyleText01 = "新規スタイル";
            public const string MeasureStyleText02 = "コピー";
            public const string TextFormatText01 = "新規サイズ";
            public const string TextFormatText02 = "コピー";
            
            /// <summary>
            /// Titles and column headers for CSV files that switch part numbers for each part
            /// category.
            /// </summary>
            public class ExchangeNameSettings
            {
                /// <summary>
                /// The CsvHeader1 values are one-cell titles: 'part number switch' with the
                /// category in parentheses, covering pipe, joint, valve, sheath pipe, sheath pipe
                /// members, sheath pipe joints, fireproof section kit and UB penetration kit.
                /// </summary>
                public const string CsvHeader1Pipe = "品番切り替え(配管)";
                public const string CsvHeader1Joint = "品番切り替え(継手)";
                public const string CsvHeader1Valve = "品番切り替え(弁類)";
                public const string CsvHeader1SayaKan = "品番切り替え(さや管)";
                public const string CsvHeader1CeilingCap = "品番切り替え(さや管部材)";
                /// <summary>
                /// Holds the 'joints' wording of the sheath pipe title, while CsvHeader1CeilingCap
                /// holds the 'members' wording.
                /// </summary>
                public const string CsvHeader1CeilingCapOld = "品番切り替え(さや管継手)";
                public const string CsvHeader1Fireproof = "品番切り替え(防火区画処理キット)";
                public const string CsvHeader1UBpenet = "品番切り替え(UB貫通キット)";

                /// <summary>
                /// The CsvHeader2 values are comma-separated column rows. The first column is
                /// PartsID with a note not to change it, followed by the standard name and the
                /// editable columns. A column name must not gain a comma, because each comma starts
                /// a new column. The rows have these column counts: pipe 5, joint 5, valve 6,
                /// sheath pipe 4, ceiling cap 5, fireproof 4, UB 5.
                /// </summary>
                public const string CsvHeader2Pipe = "PartsID(変更しないでください),レブロの標準名称,名称,品番,付属品1";
                public const string CsvHeader2Joint = "PartsID(変更しないでください),レブロの標準名称,通称,名称,品番";
                /// <summary>
                /// Only the pipe and valve rows end with an 'accessory 1' column, and only the
                /// valve row has an abbreviation column.
                /// </summary>
                public const string CsvHeader2Valve = "PartsID(変更しないでください),レブロの標準名称,名称,略号,品番,付属品1";
                public const string CsvHeader2SayaKan = "PartsID(変更しないでください),レブロの標準名称,名称,品番";
                public const string CsvHeader2CeilingCap = "PartsID(変更しないでください),レブロの標準名称,通称,名称,品番";
                public const string CsvHeader2Fireproof = "PartsID(変更しないでください),レブロの標準名称,名称,品番";
                public const string CsvHeader2UBpenet = "PartsID(変更しないでください),レブロの標準名称,通称,名称,品番";

                /// <summary>
                /// Extra column labels meaning remarks, accessory name and accessory part number.
                /// </summary>
                public const string Text01 = "備考";
                public const string Text02 = "付属品の名称";
                public const string Text03 = "付属品の品番";
            }
            
            public class ValueList
            {
                /// <summary>
                /// Label meaning 'custom'.
                /// </summary>
                public const string ValueNotFoundName = "カスタム";
            }
            
            public partial class AggregateFiles
            {
                /// <summary>
                /// Exception text for a file that is not an aggregate takeoff file of this product.
                /// Text01 to Text10 are takeoff sheet names such as valves, basins, actual-length
                /// and centre-to-centre takeoffs.
                /// </summary>
                public const string ExceptionError01 = "Rebroの拾い集計でないファイルが指定されました。";
                public const string Text01 = "弁類･特殊継手";
                public const string Text02 = "桝類";
                public const string Text03 = "実長拾い";
                public const string Text04 = "芯々拾い";
                public const string Text05 = "本数拾い - 実長";
                public const string Text06 = "電気";
                public const string Text07 = "電気配線";
                public const string Text08 = "機器・器具";
                public const string Text09 = "実長拾い・施工区分あり";
                public const string Text10 = "芯々拾い・施工区分あり";
            }
            
            public class DocumentSettingsData
            {
                /// <summary>
                /// DocumentSettingsData, LocalSettingsData, and the section and design symbol
                /// readers and writers each keep their own copy of their exception text ('unknown
                /// file' or 'seek error'). Editing one class's copy leaves the others unchanged.
                /// </summary>
                public const string ExceptionError01 = "不明なファイル";
            }
            
            public class LocalSettingsData
            {
                public const string ExceptionError01 = "不明なファイル";
            }
            
            public class SectionFileReader
            {
                public const string ExceptionError01 = "シークエラー";
            }
            
            public class SectionFileWriter
            {
                public const string ExceptionError01 = "シークエラー";
            }
            
            /// <summary>
            /// Text for shared settings access: the heading, bullet lines for the three shared
            /// areas (new drawing defaults, library, user parts), and read and write failure
            /// messages.
            /// </summary>
            public class SharingSettings
            {
                public const string Text01 = "共有の設定";
                public const string Text02 = "・新規図面の初期値";
                public const string Text03 = "・ライブラリ";
                public const string Text04 = "・ユーザー部材";

                /// <summary>
                /// Message01 to Message03 are read failures, one for each area in the bullet order
                /// above, each caused by another user writing that area.
                /// </summary>
                public const string Message01 = "他のユーザーが設定(図面の初期値)を書込み中のため、\n読込みに失敗しました。";
                public const string Message02 = "他のユーザーが設定(ライブラリ)を書込み中のため、\n読込みに失敗しました。";
                public const string Message03 = "他のユーザーが設定(ユーザー部材)を書込み中のため、\n読込みに失敗しました。";

                /// <summary>
                /// Write failures alternate by area. Message04, 06 and 08 report that the shared
                /// folder cannot be reached and end in a blank line so that detail can follow.
                /// Message05, 07 and 09 report that another user is reading.
                /// </summary>
                public const string Message04 = "設定(図面の初期値)の書込みに失敗しました。\n共有フォルダに接続ができません。\n\n";
                public const string Message05 = "他のユーザーが設定(図面の初期値)を読込み中のため、\n書込みに失敗しました。";
                public const string Message06 = "設定(ライブラリ)の書込みに失敗しました。\n共有フォルダの接続ができません。\n\n";
                public const string Message07 = "他のユーザーが設定(ライブラリ)を読込み中のため、\n書込みに失敗しました。";
                public const string Message08 = "設定(ユーザー部材)の書込みに失敗しました。\n共有フォルダの接続ができません。\n\n";
                public const string Message09 = "他のユーザーが設定(ユーザー部材)を読込み中のため、\n書込みに失敗しました。";

            }
            
            public class AggregateData
            {
                public const string Text01 = "電線管";
            }
            
            /// <summary>
            /// Takeoff category names: pipe, pipe accessories, joints, joint accessories, valves,
            /// valve accessories, separator, refrigerant unit, other, meter unit, steel and plate.
            /// </summary>
            public class AggregateFileBunrui
            {
                public const string Text01 = "配管";
                public const string Text02 = "配管付属品";
                public const string Text03 = "継手";
                public const string Text04 = "継手付属品";
                public const string Text05 = "弁類";
                public const string Text06 = "弁類付属品";
                public const string Text07 = "セパレータ";
                public const string Text08 = "冷媒ユニット";
                public const string Text09 = "その他";
                public const string Text10 = "メータユニット";
                public const string Text11 = "鋼材";
                public const string Text12 = "プレート";
            }
            
            /// <summary>
            /// Length unit labels in mm (Text01) or m (Text02).
            /// </summary>
            public class AggregateFile
            {
                public const string Text01 = "長さ ( mm )";
                public const string Text02 = "長さ ( m )";
                /// <summary>
                /// Text03 to Text17 form a grid of sample values with 0 to 4 decimal places under
                /// three modes, in order: round half up (四捨五入), round up (切上げ) and truncate (切捨て).
                /// The text number is 3 + mode × 5 + decimals, counting modes from 0. Example: mode
                /// 1 with 2 decimals gives Text10, '1,000.01 (切上げ)'.
                /// </summary>
                public const string Text03 = "1,000 (四捨五入)";
                public const string Text04 = "1,000.1 (四捨五入)";
                public const string Text05 = "1,000.01 (四捨五入)";
                public const string Text06 = "1,000.001 (四捨五入)";
                public const string Text07 = "1,000.0001 (四捨五入)";
                public const string Text08 = "1,000 (切上げ)";
                public const string Text09 = "1,000.1 (切上げ)";
                public const string Text10 = "1,000.01 (切上げ)";
                public const string Text11 = "1,000.001 (切上げ)";
                public const string Text12 = "1,000.0001 (切上げ)";
                public const string Text13 = "1,000 (切捨て)";
                public const string Text14 = "1,000.1 (切捨て)";
                public const string Text15 = "1,000.01 (切捨て)";
                public const string Text16 = "1,000.001 (切捨て)";
                public const string Text17 = "1,000.0001 (切捨て)";
            }
            
            public class ArticleMarkGroups
            {
                public const string Text01 = "未分類";
            }
            
            public class LiftingHeightSet
            {
                /// <summary>
                /// Range format with a full-width tilde between the bounds: 10 and 20 give '10～20'.
                /// StaticPressureSet.Format01 holds the same pattern as its own constant.
                /// </summary>
                public const string Format01 = "{0}～{1}";
            }
            
            public class LiftingHeightResultSum
            {
                /// <summary>
                /// Multiplication marker with a leading space, ' ×'.
                /// </summary>
                public const string Text01 = " ×";
            }
            
            public class StaticPressureSet
            {
                public const string Format01 = "{0}～{1}";
            }
            
            public class StaticPressureResultSum
            {
                /// <summary>
                /// Result labels. Format01 marks the size as undecided. Format02 adds two sizes
                /// joined by ×, so 'A', 300, 200 give 'A (300×200)'. Format03 adds a diameter, so
                /// 'A', 150 give 'A (150φ)'. Format04 appends a space, '×' and a second value.
                /// </summary>
                public const string Format01 = "{0} (サイズ未定)";
                public const string Format02 = "{0} ({1}×{2})";
                public const string Format03 = "{0} ({1}φ)";
                public const string Format04 = "{0} ×{1}";
            }
            
            public class DesignSymbolReader
            {
                public const string ExceptionError01 = "シークエラー";
            }
            
            /// <summary>
            /// Fitting symbol names (flange, blind flange, socket, canvas, flange stop, wire mesh,
            /// wall cleanout, butterfly valve) and messages about user symbol files.
            /// </summary>
            public class DesignSymbolTable
            {
                public const string Text01 = "フランジ";
                public const string Text02 = "閉止フランジ";
                public const string Text03 = "ソケット";
                public const string Text04 = "キャンバス";
                public const string Text05 = "フランジ止め";
                public const string Text06 = "金網";
                public const string Text07 = "壁付掃除口";
                public const string Text08 = "バタフライ弁";

                /// <summary>
                /// Format01 reports that user symbol file {0} was deleted. Format02 reports a
                /// failed deletion with the reason {1} in parentheses. Both end in a newline so
                /// that several results can be joined into one message. Format03 reports a failed
                /// file name lookup in the user symbol folder and has no trailing newline.
                /// </summary>
                public const string Format01 = "ユーザー記号ファイル({0})を削除しました。\n";
                public const string Format02 = "ユーザー記号ファイル({0})の削除に失敗しました。({1})\n";
                public const string Format03 = "ユーザー記号フォルダ内のファイル名の取得に失敗しました。({0})";
            }
            
            /// <summary>
            /// Nineteen entity category names in Text01 to Text19, from system elements through
            /// text, dimensions, images, piping, electrical, ducts, symbols, equipment, steel,
            /// sleeves, architecture, interference checks, tables, shape data and zones. '２Ｄ' and
            /// '３Ｄ' use full-width characters.
            /// </summary>
            public class EntityInfos
            {
                public const string Text01 = "システム要素";
                public const string Text02 = "文字";
                public const string Text03 = "寸法線";
                public const string Text04 = "仮線";
                public const string Text05 = "画像";
                public const string Text06 = "２Ｄ図形";
                public const string Text07 = "３Ｄ図形";
                public const string Text08 = "配管";
                public const string Text09 = "電気";
                public const string Text10 = "ダクト";
                public const string Text11 = "記号";
                public const string Text12 = "機器・器具";
                public const string Text13 = "鋼材";
                public const string Text14 = "スリーブ・インサート";
                public const string Text15 = "建築";
                public const string Text16 = "干渉検査";
                public const string Text17 = "表";
                public const string Text18 = "形状データ";
                public const string Text19 = "ゾーン";
            }
            
            public class DesignSymbolWriter
            {
                public const string ExceptionError01 = "シークエラー";
            }
            
            public class FabricateTemplates
            {
                /// <summary>
                /// Template name with {0} in parentheses, so 2 gives 'テンプレート(2)'.
                /// </summary>
                public const string Format01 = "テンプレート({0})";
            }
            
            public class FlexibleRouteSettingsComparer
            {
                /// <summary>
                /// Text meaning 'or more', for an open upper range.
                /// SleeveSizeSettingComparer.Text01 holds the same text separately.
                /// </summary>
                public const string Text01 = "それ以上";
            }
            
            /// <summary>
            /// Default names meaning 'layer set 1' and, in LayoutCreateItems, 'layout set 1'.
            /// </summary>
            public class LayerCreateItems
            {
                public const string Text01 = "レイヤーセット1";
            }
            
            public class LayoutCreateItems
            {
                public const string Text01 = "レイアウトセット1";
            }
            
            public class CheckModeSetting
            {
                public const string Text01 = "施工区分";
            }
            
            public class HiddenLinePurposeItem
            {
                /// <summary>
                /// Relative position labels meaning above, below and same.
                /// </summary>
                public const string Text01 = "上";
                public const string Text02 = "下";
                public const string Text03 = "同じ";
            }
            
            public class MeasureStyleSetting
            {
                public const string Text01 = "カスタムスタイル";
            }
            
            public class LayerInfos
            {
                /// <summary>
                /// Text01 and Text02 mean wiring and fixtures. Text03 to Text34 are verbatim
                /// strings that each start with a backslash, so appending one to a name gives a
                /// backslash-separated path, such as '配線' + Text15 giving '配線\電灯(電線管)'. The @
                /// prefix makes the backslash literal rather than an escape.
                /// </summary>
                public const string Text01 = "配線";
                public const string Text02 = "器具";
                public const string Text03 = @"\施工区分";
                public const string Text04 = @"\換気(往)";
                public const string Text05 = @"\換気(還)";
                public const string Text06 = @"\電灯(ケーブルラック)";
                public const string Text07 = @"\電話・情報(ケーブルラック)";
                public const string Text08 = @"\幹線(ケーブルダクト)";
                public const string Text09 = @"\受変電(ケーブルダクト)";
                public const string Text10 = @"\電力引込(ケーブルダクト)";
                public const string Text11 = @"\動力(ケーブルダクト)";
                public const string Text12 = @"\電灯(レースウェイ)";
                public const string Text13 = @"\幹線(バスダクト)";
                public const string Text14 = @"\動力(バスダクト)";
                public const string Text15 = @"\電灯(電線管)";
                public const string Text16 = @"\幹線(電線管)";
                public const string Text17 = @"\コンセント(配線)";
                public const string Text18 = @"\幹線(配線)";
                public const string Text19 = @"\自動火災報知(配線)";
                public const string Text20 = @"\受変電(配線)";
                public const string Text21 = @"\電灯(配線)";
                public const string Text22 = @"\電力引込(配線)";
                public const string Text23 = @"\電話・情報(配線)";
                public const string Text24 = @"\動力(配線)";
                public const string Text25 = @"\非常照明・誘導灯(配線)";
                public const string Text26 = @"\コンセント";
                public const string Text27 = @"\幹線";
                public const string Text28 = @"\自動火災報知";
                public const string Text29 = @"\受変電";
                public const string Text30 = @"\電灯";
                public const string Text31 = @"\電力引込";
                public const string Text32 = @"\電話・情報";
                public const string Text33 = @"\動力";
                public const string Text34 = @"\非常照明・誘導灯";
            }
            
            public class PartsSubSetCreateItem
            {
                public const string Text01 = "配線";
                public const string Text02 = "器具";
            }
            
            public class PurposeCreateItem
            {
                public const string Text01 = "配線";
                public const string Text02 = "器具";
            }
            
            public class RouteInfomationFormats
            {
                /// <summary>
                /// Height reference labels: height, top height, bottom height, top and bottom
                /// height with insulation, and base floor.
                /// </summary>
                public const string Text01 = "高さ";
                public const string Text02 = "天端高さ";
                public const string Text03 = "下端高さ";
                public const string Text04 = "天端高さ(保温含む)";
                public const string Text05 = "下端高さ(保温含む)";
                public const string Text06 = "基準フロア";
            }
            
            public class SharingLockInfo
            {
                /// <summary>
                /// Message01 and Message03 end in '、' and read as the first half of a sentence.
                /// Message02, 'editing cannot be started', completes it. Message01 gives a lack of
                /// access rights as the cause and Message03 gives editing by another user.
                /// </summary>
                public const string Message01 = "共有設定のフォルダにアクセス権限がないため、";
                public const string Message02 = "編集を開始することができません。";

                public const string Message03 = "共有設定が他のユーザーにより編集中のため、";
                public const string Message04 = "<編集中のユーザー>";
                /// <summary>
                /// Row labels for the PC name and the account of the user who is editing, padded
                /// with U+3000 ideographic spaces. Message07 is a single such space. Changing the
                /// padding moves where the values that follow appear.
                /// </summary>
                public const string Message05 = "\u3000PC名\u3000\u3000\u3000\u3000";
                public const string Message06 = "\u3000アカウント\u3000";
                public const string Message07 = "\u3000";
            }
            
            public class SleeveSizeSettingComparer
            {
                public const string Text01 = "それ以上";
            }
            
            public class SpotPartsInfos
            {
                /// <summary>
                /// Labels for tab and list views. SpotPartsItems gives the folder and part labels.
                /// </summary>
                public const string Text01 = "タブ";
                public const string Text02 = "リスト";
            }
            
            public class SpotPartsItems
            {
                public const string Text01 = "フォルダ";
                public const string Text02 = "部材";
            }
            
            public class TextFormatSetting
            {
                public const string Text01 = "カスタムサイズ";
            }
            
            public class TiltValueListComparer
            {
                /// <summary>
                /// Comparison labels meaning 'or less' and 'greater than that', for the two sides
                /// of a threshold.
                /// </summary>
                public const string Text01 = "以下";
                public const string Text02 = "それより大きい";
            }
            
            public class RefrigerantSizeSetting
            {
                /// <summary>
                /// Size labels: 'φ×' joins two diameters and 'φ' ends one. Text03 and Text04 both
                /// hold 'gas', followed by high and low pressure gas and liquid.
                /// </summary>
                public const string Text01 = "φ×";
                public const string Text02 = "φ";
                public const string Text03 = "ガス";
                public const string Text04 = "ガス";
                public const string Text05 = "高低圧ガス";
                public const string Text06 = "液";
            }
            
            public class SleeveSizeSetting
            {
                /// <summary>
                /// Label for refrigerant outer diameter size, insulation included.
                /// </summary>
                public const string Text01 = "冷媒外径サイズ（保温含む）";
            }
            
            public class StemTable
            {
                /// <summary>
                /// Twenty-seven equipment category names in Text01 to Text27, from boiler, chiller,
                /// cooling tower, pump and fan through sanitary fixtures, septic tanks, city gas,
                /// fire extinguishing, kitchen and other special equipment.
                /// </summary>
                public const string Text01 = "ボイラー";
                public const string Text02 = "冷凍機";
                public const string Text03 = "冷却塔";
                public const string Text04 = "ポンプ";
                public const string Text05 = "送風機";
                public const string Text06 = "空調機";
                public const string Text07 = "暖房機";
                public const string Text08 = "乾燥機";
                public const string Text09 = "コイル";
                public const string Text10 = "ヒーター";
                public const string Text11 = "熱交換器";
                public const string Text12 = "加湿器";
                public const string Text13 = "エアフィルター";
                public const string Text14 = "クリーンルーム機器";
                public const string Text15 = "湯沸器・給湯暖房機";
                public const string Text16 = "製缶類・ヘッダー";
                public const string Text17 = "水処理装置";
                public const string Text18 = "水槽類";
                public const string Text19 = "その他空調機器";
                public const string Text20 = "プロパンガス器具";
                public const string Text21 = "衛生器具";
                public const string Text22 = "浄化槽設備";
                public const string Text23 = "都市ガス設備";
                public const string Text24 = "消火設備";
                public const string Text25 = "厨房器具設備";
                public const string Text26 = "中水濾過設備";
                public const string Text27 = "その他特殊設備";
            }
            
            public class DestinationData
            {
                /// <summary>
                /// Label meaning 'none'.
                /// </summary>
                public const string Text01 = "なし";
            }
        }
        
        public partial class Drawing
        {
            public class AssemblyInfo
            {
                /// <summary>
                /// Description text meaning 'CAD dedicated to building services'.
                /// </summary>
                public const string Text01 = "建築設備専用ＣＡＤ";
            }
            
            public class DrawingSetting
            {
                /// <summary>
                /// Display precision heading, with a note that the setting is used for drawing,
                /// printing and hidden-line processing.
                /// </summary>
                public const string Text01 = "表示精度";
                public const string Text02 = "描画、印刷、隠線処理で使用されます。";
            }
            
            public class PrintSetting
            {
                public const string Text01 = "印刷";
            }
            
            public class ArchiBaseLine
            {
                public const string Text01 = "通り芯";
            }
            
            /// <summary>
            /// Filter labels for filtering by layer and by name.
            /// </summary>
            public class InterferenceNameFilterDlg
            {
                public const string Text01 = "レイヤーでのフィルタ";
                public const string Text02 = "名前でのフィルタ";
            }
            
            public class Simulation
            {
                /// <summary>
                /// Text for pump head and duct static pressure calculations: a prompt to add a
                /// system and select its route, system names, section editing and result labels.
                /// </summary>
                public const string Text01 = "系統を追加して、図面上のルートを選択してください。";
                public const string Text02 = "追加";
                public const string Text03 = "系統名";
                /// <summary>
                /// Save filter for .xls workbooks, with one description and one pattern.
                /// </summary>
                public const string Text04 = @"Microsoft Office Excel ブック (*.xls)|*.xls";
                /// <summary>
                /// Text05 and Text09 end in an opening full-width parenthesis, and Text25 supplies
                /// the closing one plus a dash. A title is therefore Text05 + name + Text25, so
                /// '揚程計算（' + '系統1' + '）- ' gives '揚程計算（系統1）- '.
                /// </summary>
                public const string Text05 = "揚程計算（";
                public const string Text06 = "配管(全揚程)の算定";
                public const string Text07 = "サイズ未定";
                public const string Text08 = "配管抵抗計算";
                public const string Text09 = "静圧計算（";
                public const string Text10 = "ダクトの算定";
                public const string Text11 = "吸込口";
                public const string Text12 = "吹出口";
                public const string Text13 = "削除";
                public const string Text14 = "リセット";
                public const string Text15 = "編集";
                public const string Text16 = "個";
                public const string Text17 = "流量が設定されていません";
                public const string Text18 = "局部抵抗の種類";
                public const string Text19 = "相当長";
                public const string Text20 = "管径 (サイズ未定)";
                /// <summary>
                /// Pipe diameter label with a trailing space so that a size can follow directly.
                /// Text20 is the undecided-size form.
                /// </summary>
                public const string Text21 = "管径 ";
                public const string Text22 = "風量が設定されていません";
                public const string Text23 = "風速";
                public const string Text24 = "抵抗";
                public const string Text25 = "）- ";
                public const string Text26 = "圧力損失計算";

                /// <summary>
                /// Custom numeric format '#,##0.00' always shows two decimals and at least one
                /// integer digit, so 1234.5 gives '全揚程 1,234.50 m' and 0 gives '0.00'. Group and
                /// decimal marks follow the current culture.
                /// </summary>
                public const string Format01 = "全揚程 {0:#,##0.00} m";
                public const string Format02 = "送風機全圧 {0:#,##0.00} Pa";
                public const string Format03 = "{0}×{1}";
                /// <summary>
                /// '#,###' has no required digit, so a value of 0 prints as an empty number and
                /// 1500 prints as '1,500'. {1} takes the velocity with no format. Format05 uses the
                /// superscript '³'.
                /// </summary>
                public const string Format04 = "流量 {0:#,###} L/min 流速 {1} m/s";
                public const string Format05 = "風量 {0:#,###} m³/h";

                public const string Message01 = "選択された系統を削除します。よろしいですか。";
                /// <summary>
                /// Delete and reset confirmations with {0} for the checked sections.
                /// MessageFormat01 breaks lines with CR LF and adds that section names are
                /// reassigned after deletion.
                /// </summary>
                public const string MessageFormat01 = "チェックの入った区間({0})を削除します。よろしいですか。\r\n※削除後、区間名は新たに付け直されます。";
                public const string MessageFormat02 = "チェックの入った区間({0})の設定をリセットします。よろしいですか。";
                /// <summary>
                /// Warnings shown when no section is checked for deletion (Warning01) or for reset
                /// (Warning02).
                /// </summary>
                public const string Warning01 = "削除する区間が選択されていません。削除する区間にチェックを入れてから削除を選択してください。";
                public const string Warning02 = "リセットする区間が選択されていません。リセットする区間にチェックを入れてからリセットを選択してください。";
                public const string Error01 = "すでに同名の系統があります。";
                public const string Error02 = "ファイルの保存に失敗しました。";
            }
            
            public class BitmapImageItem
            {
                 /// <summary>
                 /// Text shown for an image item with no data (Text01) or with a resolution too
                 /// high to display (Text02).
                 /// </summary>
                 public const string Text01 = "画像データがありません";
                 public const string Text02 = "高解像度のため表示できません。";
            }

            public class PDFImageItem
            {
                /// <summary>
                /// Text shown for a PDF item with no data.
                /// </summary>
                public const string Text01 = "PDFデータがありません";
            }
            
            public class SearchPoints
            {
                 /// <summary>
                 /// Snap point names: end point, auxiliary point, point on an auxiliary line,
                 /// auxiliary, grid point, intersection and auxiliary intersection.
                 /// </summary>
                 public const string Text02 = "端点";
                 public const string Text03 = "補助点";
                 public const string Text04 = "補助線上点";
                 public const string Text05 = "補助";
                 public const string Text06 = "グリッド点";
                 public const string Text07 = "交点";
                 public const string Text08 = "補助交点";
                 /// <summary>
                 /// Format01 appends 'intersection' to {0}, so '補助' gives '補助交点'. Format02 and
                 /// Format03 append the possessive 'の' to one name or to two comma-joined names, so
                 /// '端点' and '交点' give '端点,交点の'.
                 /// </summary>
                 public const string Format01 = "{0}交点";
                 public const string Format02 = "{0}の";
                 public const string Format03 = "{0},{1}の";
            }
            
            public class RubberOfTiltText
            {
                 /// <summary>
                 /// Label meaning 'no slope'.
                 /// </summary>
                 public const string Text01 = "勾配なし";
            }
            
            public class Layout
            {
                public const string Text01 = "未設定";
            }
        }
        
        public partial class Shading
        {
            /// <summary>
            /// Error saying that section cuts cannot be set on more than six faces; here the limit
            /// of six appears only as text.
            /// </summary>
            public const string Error01 = "断面カットは６面を超えて指定できません。";
            
            /// <summary>
            /// Setting page headings meaning shading, motion, interference position and other.
            /// </summary>
            public class ViewSetting
            {
                public const string Text01 = "シェーディング";
            }
            
            public class MoveSetting
            {
                public const string Text01 = "動作";
            }
            
            public class DivideSetting
            {
                public const string Text01 = "干渉位置";
            }
            
            public class ShadingSetting
            {
                public const string Text01 = "その他";
            }
            
            public class ShadingPanelWarningDlg
            {
                /// <summary>
                /// Warnings that no object has been chosen to sweep (Text01) or to rotate (Text03).
                /// Each is followed by a mouse instruction naming the left button (Text02) or the
                /// right button (Text04), and these use the half-width comma '､'.
                /// </summary>
                public const string Text01 = "スイープするオブジェクトが指定されていません。";
                public const string Text02 = "マウスの位置をオブジェクトに合わせて､左ボタンを押してください。";
                public const string Text03 = "回転するオブジェクトが指定されていません。";
                public const string Text04 = "マウスの位置をオブジェクトに合わせて､右ボタンを押してください。";
            }
            
            public class PrintScreen
            {
                /// <summary>
                /// Resolution label, so 300 gives '解像度 300dpi'.
                /// </summary>
                public const string Format01 = @"解像度 {0}dpi";
            }
            
            public class ShadingScene
            {
                public const string Text01 = "シーンの追加";
                public const string Text02 = "シーンの削除";
                /// <summary>
                /// Scene delete confirmation with the scene name {0} inside 「」, warning that text
                /// and lines drawn on the scene are lost. Warning01 says thumbnails cannot be
                /// updated while drawing is in progress.
                /// </summary>
                public const string Format01 = "「{0}」を削除します。\nシーンを削除すると、書き込まれた文字や線はなくなります。\nよろしいですか？";
                public const string Warning01 = "描画中はサムネイルを更新することができません。\n描画が終了してから再度行ってください。";
            }
            
            public partial class ShadingScenePanel
            {
            }
        }
    }
}
