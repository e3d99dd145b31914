/*
 * Holds the Japanese text shown by the drawing, DXF/DWG and electric-wiring commands: captions,
 * column headings, prompts, file-dialog filters, warnings, errors and composite format patterns.
 * Each value is a C# const inside nested classes, so it is reached by a dotted path such as
 * LanguageText.Commands.Drawing.PolyPipeListup.Text01. There are no methods and no shared state.
 * Because const values are copied into every compiled caller, a change here reaches other
 * assemblies only after they are rebuilt. Commands holds three groups: Drawing, DWGdirect and
 * Electric.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class Drawing
            {
                /// <summary>
                /// Text for the poly-pipe list command: captions, a save filter, sheet and category
                /// labels, underscore-prefixed keys, and warnings for a detail-sheet section whose
                /// output area is too small to hold every entry. The numbers are not in declaration
                /// order (Text47 and Text48 come before Text45). That has no effect, because
                /// constants are referenced by name.
                /// </summary>
                public class PolyPipeListup
                {
                    public const string PanelText01 = "開始";

                    public const string Text01 = "ポリ管リスト";

                    /// <summary>
                    /// A file-dialog filter. The part before the pipe is the shown description and
                    /// the part after it is the pattern, so the pipe must stay between them, and
                    /// any added pair needs one more pipe.
                    /// </summary>
                    public const string Text02 = "Microsoft Office Excel ブック (*.xls)|*.xls";

                    public const string Text03 = "ポリ管帳票の保存";

                    /// <summary>
                    /// Text04 and Text05 are fragments rather than whole phrases. Text04 ends with
                    /// a full-width opening parenthesis and Text05 closes it and adds a dash, so
                    /// Text04 + "X" + Text05 yields "ポリ管帳票（X）- ".
                    /// </summary>
                    public const string Text04 = "ポリ管帳票（";
                    public const string Text05 = "）- ";
                    public const string Text06 = "バックデータ";
                    public const string Text07 = "テンプレートナンバー";
                    public const string Text08 = "明細表";
                    /// <summary>
                    /// Text09 to Text11 start with a double asterisk, while Text40 to Text42 hold
                    /// the same words without it. They are separate values and must stay distinct.
                    /// </summary>
                    public const string Text09 = "**システム用途";
                    public const string Text10 = "**用途";
                    public const string Text11 = "**日付";
                    public const string Text12 = "加工図";
                    public const string Text13 = "模式図";
                    public const string Text14 = "配管";
                    public const string Text15 = "配管付属品";
                    public const string Text16 = "さや管";
                    public const string Text17 = "さや管付属品";
                    public const string Text18 = "部分さや管";
                    public const string Text19 = "部分さや管付属品";
                    public const string Text20 = "継手付属品";
                    public const string Text21 = "弁付属品";
                    public const string Text22 = "継手";
                    public const string Text23 = "弁";
                    public const string Text24 = "ヘッダー";
                    public const string Text25 = "ヘッダーパーツ";
                    public const string Text26 = "ヘッダー付属品";
                    public const string Text27 = "防火区画処理キット";
                    public const string Text28 = "UB貫通キット";
                    /// <summary>
                    /// From here to Text39 the values are identifiers that join a Clm_ or Rng_
                    /// prefix to a word with an underscore, not prose. Their exact spelling,
                    /// including the full-width digits in Text29 and Text30, is part of the value.
                    /// </summary>
                    public const string Text29 = "Clm_品名１";
                    public const string Text30 = "Clm_品名２";
                    public const string Text31 = "Clm_品番";
                    public const string Text32 = "Rng_行き先";
                    public const string Text33 = "Rng_配管類";
                    public const string Text34 = "Rng_さや管類";
                    public const string Text35 = "Rng_ヘッダー類";
                    public const string Text36 = "Rng_ヘッダー付属品";
                    public const string Text37 = "Rng_継手類";
                    public const string Text38 = "Rng_付属品";
                    public const string Text39 = "Rng_キーワード";
                    public const string Text40 = "用途";
                    public const string Text41 = "システム用途";
                    public const string Text42 = "日付";
                    public const string Text43 = "図枠";
                    public const string Text44 = "主管";
                    /// <summary>
                    /// Text47 and Text48 extend the Text32 key: each is the Text32 value followed
                    /// by an underscore and a word for cold-water or hot-water supply.
                    /// </summary>
                    public const string Text47 = "Rng_行き先_給水";
                    public const string Text48 = "Rng_行き先_給湯";
                    public const string Text45 = "種類不明";
                    public const string Text46 = "明細表(給水・給湯)";
                    /// <summary>
                    /// Error01 and Error02 are full sentences about failing to create the list or
                    /// save the file. Error03 is only the reference mark ※.
                    /// </summary>
                    public const string Error01 = "ポリ管リストの作成に失敗しました。";
                    public const string Error02 = "ファイルの保存に失敗しました。";
                    public const string Error03 = "※";
                    /// <summary>
                    /// Warning01 to Warning07 share one shape: a bracketed heading, a newline, then
                    /// a sentence naming the section whose output area could not hold all of its
                    /// entries. The \n is part of each value.
                    /// </summary>
                    public const string Warning01 = "【明細表出力】\n「行き先」の出力領域が足りないため、全ての行き先を出力することが出来ませんでした。";
                    public const string Warning02 = "【明細表出力】\n「配管類」の出力領域が足りないため、全ての配管を出力することが出来ませんでした。";
                    public const string Warning03 = "【明細表出力】\n「さや管」の出力領域が足りないため、全てのさや管を出力することが出来ませんでした。";
                    public const string Warning04 = "【明細表出力】\n「ヘッダー」の出力領域が足りないため、全てのヘッダーを出力することが出来ませんでした。";
                    public const string Warning05 = "【明細表出力】\n「ヘッダー付属品」の出力領域が足りないため、全てのヘッダー付属品を出力することが出来ませんでした。";
                    public const string Warning06 = "【明細表出力】\n「継手類」の出力領域が足りないため、全ての継手を出力することが出来ませんでした。";
                    public const string Warning07 = "【明細表出力】\n「付属品」の出力領域が足りないため、全ての付属品を出力することが出来ませんでした。";
                    /// <summary>
                    /// Warning09 and Warning10 are joined from literals with +, which C# folds into
                    /// one constant when it compiles. Unlike Warning01 to Warning07, their second
                    /// line starts with a space.
                    /// </summary>
                    public const string Warning09 = "【明細表出力】" +
                                                     "\n" +
                                                     " 給水の「行き先」の出力領域が足りないため、全ての行き先を出力することが出来ませんでした。";
                    public const string Warning10 = "【明細表出力】" +
                                                     "\n" +
                                                     " 給湯の「行き先」の出力領域が足りないため、全ての行き先を出力することが出来ませんでした。";
                    /// <summary>
                    /// Warning08 has no bracketed heading. It asks for the pipe flow to be set
                    /// correctly before running the command again.
                    /// </summary>
                    public const string Warning08 = "配管の流れの設定が不正です。\n正しく流れを設定してから実行して下さい。";
                    /// <summary>
                    /// Operation01 and Operation02 are alternative prompts. Operation02 adds a
                    /// first step of selecting pipes before pressing the start button.
                    /// </summary>
                    public const string Operation01 = "[開始する]ボタンを押して、ポリ管リストを作成します";
                    public const string Operation02 = "ポリ管を選択して､[開始する]ボタンを押して、ポリ管リストを作成します";

                    /// <summary>
                    /// Format01 and Format02 take one argument each, wrapped in full-width
                    /// parentheses: string.Format(Format01, "A") gives "加工図（A）".
                    /// </summary>
                    public const string Format01 = "加工図（{0}）";
                    public const string Format02 = "明細表（{0}）";

                    /// <summary>
                    /// Takes two arguments, length first and count second: string.Format(Format03,
                    /// 1500, 4) gives "1500mm×4本".
                    /// </summary>
                    public const string Format03 = "{0}mm×{1}本";
                }

                /// <summary>
                /// Text for the poly-pipe template dialog. Text04 and Text05 repeat the fragments
                /// in PolyPipeListup but are separate constants, so editing one pair leaves the
                /// other unchanged.
                /// </summary>
                public class PolyPipeListupDlg
                {
                    public const string Text01 = "テンプレートの削除";

                    /// <summary>
                    /// The shown description differs from PolyPipeListup.Text02, while the pattern
                    /// after the pipe is the same *.xls.
                    /// </summary>
                    public const string Text02 = "Microsoft Excelファイル (*.xls)|*.xls";

                    public const string Text03 = "ファイルから読み込み";

                    public const string Text04 = "ポリ管帳票（";

                    public const string Text05 = "）- ";

                    public const string Text06 = "ファイルに保存";

                    public const string Error01 = "基となるテンプレートをコピーすることができませんでした。";

                    public const string Error02 = "ファイルに保存できませんでした。";

                    /// <summary>
                    /// Takes the template name as its one argument: string.Format(Format01, "T1")
                    /// gives "T1を削除します。よろしいですか", a confirmation before deleting.
                    /// </summary>
                    public const string Format01 = "{0}を削除します。よろしいですか";
                }

                /// <summary>
                /// Labels for the table-creation command: column headings, decimal-place choices
                /// and three prompts for placing the table or starting.
                /// </summary>
                public class CellListCreate
                {
                    public const string Text01 = "開始";

                    public const string Text02 = "表の設定";

                    public const string Text03 = "少数";

                    public const string Text04 = "小数";

                    public const string Text05 = "番号";

                    public const string Text06 = "名称";

                    public const string Text07 = "種別";

                    public const string Text08 = "大きさ";

                    /// <summary>
                    /// Text09, Text10 and Text12 contain \n, so each heading spans two lines with a
                    /// parenthetical qualifier on the second. Text11 is the one-line form of
                    /// Text12.
                    /// </summary>
                    public const string Text09 = "地盤高さ\n(設計GL±)";

                    public const string Text10 = "管底高さ\n(設計GL±)";

                    public const string Text11 = "桝深さ";

                    public const string Text12 = "桝深さ\n(設計GL±)";

                    public const string Text13 = "区間距離";

                    public const string Text14 = "蓋仕様";

                    public const string Text15 = "蓋寸法";

                    public const string Text16 = "備考";

                    /// <summary>
                    /// Text17 and Text18 differ only in precision: one decimal place versus two.
                    /// </summary>
                    public const string Text17 = "m(小数一位)";

                    public const string Text18 = "m(小数二位)";

                    /// <summary>
                    /// Operation01 asks where to place the table. Operation02 and Operation03 are
                    /// alternative start prompts, and Operation03 asks for elements to be selected
                    /// first.
                    /// </summary>
                    public const string Operation01 = "表を配置する位置を指定します";

                    public const string Operation02 = "[開始する]ボタンを押します";

                    public const string Operation03 = "要素を選択して､[開始する]ボタンを押します";
                }

                /// <summary>
                /// Headings for the refrigerant size table. Text05 and Text07 hold the same text
                /// but are distinct constants, so either can change without the other.
                /// </summary>
                public class RefrigerantSizeListCreate
                {
                    public const string Text01 = "表の設定";
                    public const string Text02 = "タイプ1";
                    public const string Text03 = "タイプ2";
                    public const string Text04 = "冷媒サイズ";
                    public const string Text05 = "ガス管";
                    public const string Text06 = "液管";
                    public const string Text07 = "ガス管";
                    public const string Text08 = "高低圧ガス管";
                    public const string Text09 = "記号";
                    public const string Text10 = "サイズ";

                    /// <summary>
                    /// States that the refrigerant size setting is empty and that no list will be
                    /// created.
                    /// </summary>
                    public const string Error01 = "冷媒サイズの設定が空です。冷媒リストは作成されません。";

                    public const string Operation01 = "表を配置する位置を指定します。";
                }

                /// <summary>
                /// Names of line styles and roles, the legend label, and bracket fragments for
                /// building labels.
                /// </summary>
                public class DrawingSet
                {
                    public const string Text01 = "二重線";
                    public const string Text02 = "破線";
                    public const string Text03 = "一点鎖線";
                    public const string Text04 = "二点鎖線";
                    public const string Text05 = "主管";
                    public const string Text06 = "給湯器";
                    public const string Text07 = "流入口";
                    public const string Text08 = "凡例";
                    /// <summary>
                    /// Text09 and Text10 surround a heading: Text09 + "X" + Text10 gives "【X】 "
                    /// with a trailing half-width space. Text11 closes a count with "個)" and has no
                    /// opening parenthesis of its own.
                    /// </summary>
                    public const string Text09 = "【";
                    public const string Text10 = "】 ";
                    public const string Text11 = "個)";
                    public const string Text12 = "\u3000\u3000【";
                    public const string Text13 = "\u3000【付属品】";
                }

                public class PolyPipeListupPanel2
                {
                    public const string PanelText01 = "テンプレート";
                }

                /// <summary>
                /// Format01 wraps its first argument in parentheses and Format02 does not. With the
                /// arguments "A+B" and 2, Format01 gives "(A+B)×2" and Format02 gives "A+B×2".
                /// </summary>
                public class SystematicPipe
                {
                    public const string Format01 = "({0})×{1}";
                    public const string Format02 = "{0}×{1}";
                }
                
                /// <summary>
                /// Text02 and NameWithOverlap.Text01 both hold the enumeration comma 、, yet they
                /// are distinct constants.
                /// </summary>
                public class Systematic
                {
                    public const string Text01 = "ベンド";
                    public const string Text02 = "、";

                    /// <summary>
                    /// Nested inside Systematic, so it is reached as
                    /// Systematic.NameWithOverlap.Text01.
                    /// </summary>
                    public class NameWithOverlap
                    {
                        public const string Text01 = "、";
                    }
                }

                public class YFabricateDuct
                {
                    public const string Text01 = "直管";
                }

                /// <summary>
                /// Holds the same 、 as the Systematic constants, but as a separate value that can
                /// change on its own.
                /// </summary>
                public class YFabricateJoint
                {
                    public const string Text01 = "、";
                }

                /// <summary>
                /// Text for comparing drawings: labels that mark the current drawing and an
                /// external reference, a search caption, a progress caption, a warning and the
                /// pieces of a settings error.
                /// </summary>
                public class DrawingsComparison
                {
                    public const string Text02 = "(現在の図面)";

                    public const string Text03 = "部材検索";

                    public const string Text04 = "(外部参照)";

                    public const string ProgressBarText01 = "図面の比較";

                    /// <summary>
                    /// Spans two lines. The first says which saved drawings cannot be compared, and
                    /// the second asks for the referenced drawing to be saved again.
                    /// </summary>
                    public const string Warning01 = "Rebro2015以前で保存した図面を比較対象にすることはできません。\n外部参照する図面をRebro2016以降で保存してください。";

                    /// <summary>
                    /// Error01 to Error03 fit ErrorFormat01. string.Format(ErrorFormat01, Error01 +
                    /// Error02 + Error03) gives "比較元・比較先の設定が正しくありません。", and passing Error01 alone
                    /// names only the source side.
                    /// </summary>
                    public const string Error01 = "比較元";

                    public const string Error02 = "・";

                    public const string Error03 = "比較先";

                    /// <summary>
                    /// A whole sentence refusing the same file name for both sides.
                    /// </summary>
                    public const string Error04 = "同じファイル名は指定できません。";

                    public const string ErrorFormat01 = "{0}の設定が正しくありません。";
                    
                }

                /// <summary>
                /// Text for writing a .rmc link file: captions, the save filter, assignment labels,
                /// dotted property paths, prompts and errors.
                /// </summary>
                public class RmcExport
                {
                    public const string PanelText01 = "開始";
                    public const string Text01 = "レブロ・みつもりくん連携ファイル (*.rmc)|*.rmc";

                    public const string Text02 = "レブロ・みつもりくん連携";

                    public const string Text03 = "レブロ・みつもりくん連携ファイルの保存";

                    public const string Text04 = "施工区分";

                    /// <summary>
                    /// Text05 to Text09 number the five assignment labels with the full-width
                    /// digits １ to ５, the same digits used in Text11 to Text20.
                    /// </summary>
                    public const string Text05 = "工事割振１";
                    public const string Text06 = "工事割振２";
                    public const string Text07 = "工事割振３";
                    public const string Text08 = "工事割振４";
                    public const string Text09 = "工事割振５";

                    /// <summary>
                    /// Text10 to Text21 are dotted paths of the form Group.Name, not prose. From
                    /// Text11 to Text20 they come in pairs: the Zone.ZoneProperty_ form, then the
                    /// Custom.CustomProperty_ form of the same numbered label.
                    /// </summary>
                    public const string Text10 = "Zone.ZoneProperty_施工区分";

                    public const string Text11 = "Zone.ZoneProperty_工事割振１";
                    public const string Text12 = "Custom.CustomProperty_工事割振１";
                    public const string Text13 = "Zone.ZoneProperty_工事割振２";
                    public const string Text14 = "Custom.CustomProperty_工事割振２";
                    public const string Text15 = "Zone.ZoneProperty_工事割振３";
                    public const string Text16 = "Custom.CustomProperty_工事割振３";
                    public const string Text17 = "Zone.ZoneProperty_工事割振４";
                    public const string Text18 = "Custom.CustomProperty_工事割振４";
                    public const string Text19 = "Zone.ZoneProperty_工事割振５";
                    public const string Text20 = "Custom.CustomProperty_工事割振５";
                    /// <summary>
                    /// The unit in square brackets is part of this name, so [mm] belongs to the
                    /// value.
                    /// </summary>
                    public const string Text21 = "Parts.板厚[mm]";

                    public const string ProgressBarText01 = "レブロ・みつもりくん連携ファイルの保存";

                    public const string Operation01 = "[開始する]ボタンを押します";

                    public const string Operation02 = "要素を選択して､[開始する]ボタンを押します";

                    public const string Error01 = "ファイルの保存に失敗しました。";

                    /// <summary>
                    /// Reports that no file can be written when the five assignment labels are set
                    /// both on zones and as custom properties, the two sources named by the paired
                    /// paths above.
                    /// </summary>
                    public const string Error02 = "ゾーンとカスタムプロパティの両方で「工事割振１～５」が設定されているため、ファイルの出力ができません。";

                    public const string Error03 = "アドインの追加を行ってください。";
                }

                /// <summary>
                /// Holds the same text as LayoutDownConvert.Text01 and LayoutSaveDocument.Text01,
                /// but each is an independent constant.
                /// </summary>
                public class RmcLayout
                {
                    public const string Text01 = "レイアウトグループ1";
                }

                /// <summary>
                /// Text for saving as PDF: captions, column labels, progress text, warnings, and
                /// fragments for building file names.
                /// </summary>
                public class ExportPDF
                {
                    public const string Text01 = "PDF形式で保存";

                    public const string Text02 = "レイアウトグループ名";

                    public const string Text03 = "レイアウト名";

                    public const string Message01 = "保存中にエラーが発生しました。";

                    public const string Message02 = "PDF形式で保存が、中止されました";

                    public const string Message03 = "下記のファイルは既に存在します。\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\nすべて上書きしますか？";

                    /// <summary>
                    /// Text05 and Text04 enclose a suffix: "A" + Text05 + "B" + Text04 gives
                    /// "A（B）.pdf", full-width parentheses followed by the .pdf extension.
                    /// </summary>
                    public const string Text04 = "）.pdf";

                    public const string Text05 = "（";

                    public const string ProgressMessage01 = "PDF形式で保存";

                    /// <summary>
                    /// Warns that full-width characters are not allowed in the password.
                    /// </summary>
                    public const string Warning01 = "パスワードに全角文字が使用されています。全角文字は使用できません。";

                    public const string Warning02 = "レイアウトが選択されていません。";
                }
                    
                    /// <summary>
                    /// Although it is indented further, this class and every class after it up to
                    /// OptionDocumentProperty sit inside Drawing. They are reached as
                    /// LanguageText.Commands.Drawing.AggregateElectricWireSepDlg and so on.
                    /// </summary>
                    public class AggregateElectricWireSepDlg
                    {
                        /// <summary>
                        /// Text01 to Text03 name three ways of picking up wire lengths: at right
                        /// angles, by the shortest path, or in straight lines.
                        /// </summary>
                        public const string Text01 = "直角で拾う";

                        public const string Text02 = "最短で拾う";

                        public const string Text03 = "直線で拾う";

                        /// <summary>
                        /// Refuses the same layer name on more than one row.
                        /// </summary>
                        public const string Error01 = "同じレイヤー名を複数行追加することはできません。";
                    }

                    public class LayoutDownConvert
                    {
                        public const string Text01 = "レイアウトグループ1";
                    }

                    public class LayoutCreate
                    {
                        public const string Operation01 = "レイアウトを作成します";
                    }

                    public class LayoutSaveDocument
                    {
                        public const string Text01 = "レイアウトグループ1";
                    }

                    public class LayoutSizeChange
                    {
                        /// <summary>
                        /// States that a scale of zero or less cannot be entered.
                        /// </summary>
                        public const string Message01 = "縮尺に0以下の数値は指定できません";
                    }

                    /// <summary>
                    /// OptionLayersSetting and ShadingLayersSetting hold the same Text01 to Text07
                    /// values, and ShadingLayersSetting adds Text08. Each copy must be edited on
                    /// its own.
                    /// </summary>
                    public class OptionLayersSetting
                    {
                        public const string Text01 = "汎用";

                        public const string Text02 = "建築";

                        public const string Text03 = "設備";

                        public const string Text04 = "グループ";

                        public const string Text05 = "空調";

                        public const string Text06 = "衛生";

                        public const string Text07 = "電気";
                    }

                    /// <summary>
                    /// Five template choices, each a name followed by a parenthetical description:
                    /// Text01 with Text02, Text03 with Text04, and so on to Text09 with Text10. The
                    /// 複合 choices, Text07 to Text10, describe cold-water and hot-water totals
                    /// gathered on one sheet.
                    /// </summary>
                    public class PolyPipeTemplate
                    {
                        public const string Text01 = "明細表と加工図";

                        public const string Text02 = "(数量集計と繋がりの模式図)";

                        public const string Text03 = "明細表";

                        public const string Text04 = "(数量集計のみ)";

                        public const string Text05 = "加工図";

                        public const string Text06 = "(繋がりの模式図のみ)";

                        public const string Text07 = "明細表(複合)と加工図";

                        public const string Text08 = "(数量集計(給水・給湯を１つのシートに集計)と繋がりの模式図)";

                        public const string Text09 = "明細表(複合)";

                        public const string Text10 = "(数量集計のみ(給水・給湯を１つのシートに集計))";
                    }

                    public class ShadingLayersSetting
                    {
                        public const string Text01 = "汎用";

                        public const string Text02 = "建築";

                        public const string Text03 = "設備";

                        public const string Text04 = "グループ";

                        public const string Text05 = "空調";

                        public const string Text06 = "衛生";

                        public const string Text07 = "電気";

                        public const string Text08 = "一覧";
                    }

                    /// <summary>
                    /// Text for saving as STL: a caption, a message for a missing layout or view,
                    /// and errors for nothing to save or a failed save.
                    /// </summary>
                    public class STLExport
                    {
                        public const string Text01 = "STL形式で保存";

                        public const string Message01 = "レイアウトまたは、ビューが存在しません。";

                        public const string Error01 = "保存する要素が存在しません。";

                        public const string Error02 = "ファイルの保存に失敗しました。";
                    }

                    /// <summary>
                    /// Error01 asks for an integer greater than zero as the row count. Error02 asks
                    /// for a number greater than zero as the row height, with no integer rule.
                    /// </summary>
                    public class UnitChartSaveDetail
                    {
                        public const string Error01 = "行数には0より大きな整数を指定してください。";

                        public const string Error02 = "一行の高さには0より大きな数値を指定してください。";
                    }

                    public class PlanimetryTextFormat
                    {
                        public const string PanelText01 = "文字の書式";
                        public const string Text01 = "スポイト";
                        public const string Text02 = "スポイト(書式､装飾)";
                    }

                    /// <summary>
                    /// Error01 covers an empty item name and Error02 a name that already exists.
                    /// </summary>
                    public class DocumentPropertyCreate
                    {
                        public const string Text01 = "図面のプロパティの編集";

                        public const string Error01 = "項目名が設定されていません。";

                        public const string Error02 = "入力された項目名は既に存在します。";
                    }

                    /// <summary>
                    /// The #region directives only group lines for the editor and have no effect on
                    /// the constants.
                    /// </summary>
                    public class OptionDocumentProperty
                    {
                        #region 図面属性

                        public const string PanelText01 = "図面のプロパティ";

                        public const string Text01 = "「図面の初期値」に保存する";

                        public const string Text02 = "図面のプロパティ項目ファイルの保存";

                        public const string Text03 = "図面のプロパティ項目ファイルの読み込み";

                        /// <summary>
                        /// A filter whose pattern uses a custom extension. The description and the
                        /// pattern repeat the same extension on either side of the pipe.
                        /// </summary>
                        public const string Text04 = "図面のプロパティ項目ファイル(*.RebroFileProperty)|*.RebroFileProperty";

                        /// <summary>
                        /// Starts with a space, so it can be appended straight to a name: "Name" +
                        /// Text05 gives "Name - コピー".
                        /// </summary>
                        public const string Text05 = " - コピー";

                        public const string Text06 = "「図面の初期値」から読み込む";

                        public const string Message01 = "図面のプロパティの設定を「図面の初期値」に保存します。";

                        public const string Message02 = "図面のプロパティの設定を「図面の初期値」から読み込みます。";

                        #endregion

                        #region 追加

                        public const string Error01 = "図面のプロパティの設定がありませんでした。";

                        public const string Error02 = "図面のプロパティ項目ファイルの保存に失敗しました。";

                        public const string Error03 = "図面のプロパティ項目ファイルの読み込みに失敗しました。";

                        /// <summary>
                        /// The argument follows the label with no space: string.Format(Format01, 2)
                        /// gives "図面のプロパティ項目2".
                        /// </summary>
                        public const string Format01 = "図面のプロパティ項目{0}";

                        #endregion
                    }
                }
            
            /// <summary>
            /// Nested directly in Commands, beside Drawing rather than inside it, so its classes
            /// are reached as LanguageText.Commands.DWGdirect.Export and so on. Holds text for
            /// DXF/DWG import and export, layer grids, color labels and font scaling.
            /// </summary>
            public class DWGdirect
            {
                /// <summary>
                /// Errors for a scale of zero or less, a blank font name and a font name that
                /// already exists.
                /// </summary>
                public class FontScale
                {
                    public const string Text01 = "その他";

                    public const string Error01 = "倍率に０以下の値は指定できません。";

                    public const string Error02 = "フォント名に空白は指定できません。";

                    public const string Error03 = "指定したフォント名は既に存在しています。";
                }

                public class Export
                {
                    public const string Text01 = "DXF/DWG形式で保存";

                    public const string Text02 = "保存";

                    public const string Text03 = "名称なし";

                    /// <summary>
                    /// Text04 to Text06 are endings placed after a format name: "DXF" + Text04
                    /// gives "DXF形式で保存", and Text06 gives the 3D variant.
                    /// </summary>
                    public const string Text04 = "形式で保存";

                    public const string Text05 = "の画層";

                    public const string Text06 = "(3D)形式で保存";

                    public const string Text07 = "ビュー";

                    /// <summary>
                    /// Message01 ends with two newlines and Message02 starts with two, so text
                    /// placed between them, such as a list of line types, has a blank line on each
                    /// side. Together they say that line types with more than twelve pitch entries
                    /// are turned into solid lines.
                    /// </summary>
                    public const string Message01 = "下記の線種でピッチが12個を越えています。\n\n";

                    public const string Message02 = "\n\nAutoCADではピッチの上限が12個のため、これらの線種は実線に変換されます。";

                    public const string Message03 = "ファイルの書き出し]";

                    /// <summary>
                    /// Ends with a full-width space so that a version value can follow directly.
                    /// </summary>
                    public const string Message04 = "バージョン\u3000";

                    /// <summary>
                    /// Message05, Message07 and Message08 end with a full-width opening
                    /// parenthesis, and Message06 closes it. Message05 + detail + Message06
                    /// therefore puts the detail in parentheses on its own line after \r\n.
                    /// </summary>
                    public const string Message05 = "ファイルへの書き出しに失敗しました。ファイルが正常な状態でないか使用中の可能性があります。\r\n（";

                    public const string Message06 = "）";

                    public const string Message07 = "ファイルへの書き出しに失敗しました。ファイルが正常な状態でないかメモリ不足の可能性があります。\r\n（";

                    public const string Message08 = "ファイルへの書き込みに失敗しました。\r\n（";

                    /// <summary>
                    /// Takes the format name: string.Format(Format01, "DWG") gives "DWG形式で保存".
                    /// </summary>
                    public const string Format01 = "{0}形式で保存";

                    /// <summary>
                    /// Rejects an invalid base scale and asks for only the denominator of the
                    /// scale.
                    /// </summary>
                    public const string Error01 = "基準となる縮尺の値が不正です。縮尺の分母のみを入力してください。";

                    public const string Operation01 = "基準座標を指定します";
                }

                public class Import
                {
                    /// <summary>
                    /// The pattern after the pipe lists two patterns separated by a semicolon, and
                    /// both are matched by the one filter entry.
                    /// </summary>
                    public const string Text01 = "AutoCADファイル (*.dwg;*.dxf)|*.dwg;*dxf";

                    public const string Text02 = "読み込み";

                    public const string Text03 = "DXF読み込み";

                    /// <summary>
                    /// A .NET custom numeric format with a literal counter suffix:
                    /// 12345.ToString(Text04) gives "12,345個" under a culture whose group separator
                    /// is a comma, and 0 gives "0個" because of the final 0 placeholder.
                    /// </summary>
                    public const string Text04 = "#,##0個";

                    public const string Text05 = "開く";

                    /// <summary>
                    /// Text06 and Text07 start with a space, so they can be appended directly after
                    /// a layer or item name.
                    /// </summary>
                    public const string Text06 = " [未変換]";

                    public const string Text07 = " [元データ]";

                    /// <summary>
                    /// One argument, followed by "になります。": string.Format(Text08, "A") gives "A
                    /// になります。".
                    /// </summary>
                    public const string Text08 = "{0} になります。";

                    public const string Text09 = "半透明";

                    public const string Text10 = "ベタ塗り";

                    /// <summary>
                    /// Text11 to Text13 each take one argument in front of a fixed ending, for
                    /// example a format name for Text11 and Text12.
                    /// </summary>
                    public const string Text11 = "{0}形式を開く";

                    public const string Text12 = "{0}形式の読み込み";

                    public const string Text13 = "{0}の画層";

                    /// <summary>
                    /// Message01 and Message03 use the same parenthesis pattern as the export
                    /// messages and are closed by Message02. Message17 and Message18 are
                    /// DXF-specific forms of the same two texts.
                    /// </summary>
                    public const string Message01 = "ファイルの読み込みに失敗しました。ファイルが正常な状態でない可能性があります。\r\n（";

                    public const string Message02 = "）";

                    public const string Message03 = "ファイルの読み込みに失敗しました。ファイルが正常な状態でないかメモリ不足の可能性があります。\r\n（";

                    /// <summary>
                    /// Message04 starts with a newline, and Message05 and Message06 end with a tab,
                    /// so a file name or version placed after them starts at the next tab stop.
                    /// </summary>
                    public const string Message04 = "\n[DXFファイルの読み込み]";

                    public const string Message05 = "ファイル名\t";

                    public const string Message06 = "バージョン\t";

                    /// <summary>
                    /// Message07 to Message12 form a report on simplifying polylines. Message10 and
                    /// Message11 surround the point count before simplification and leave the count
                    /// after it to follow; Message12 is used when nothing can be simplified.
                    /// </summary>
                    public const string Message07 = "ポリラインの通過点を簡略化しました。\n";

                    public const string Message08 = "・簡略化したポリラインの要素数 = ";

                    public const string Message09 = "・簡略化したポリラインの通過点総数" + "\n";
                    
                    public const string Message10 = "      処理前( ";

                    public const string Message11 = " )\u3000⇒\u3000処理後( ";

                    public const string Message12 = "簡略化できるポリラインはありません。\n\n";

                    /// <summary>
                    /// Message13 takes one argument inside its brackets, and Message14 and
                    /// Message15 end with a full-width space before a version or code-page value.
                    /// </summary>
                    public const string Message13 = "[{0}ファイルの読み込み]";

                    public const string Message14 = "バージョン\u3000";

                    public const string Message15 = "コードページ\u3000";

                    /// <summary>
                    /// Two arguments: string.Format(Message16, "a.png", "E") gives
                    /// "ラスタイメージ（a.png）の読み込みでエラーが発生しました。（E）".
                    /// </summary>
                    public const string Message16 = "ラスタイメージ（{0}）の読み込みでエラーが発生しました。（{1}）";

                    public const string Message17 = "DXFファイルの読み込みに失敗しました。ファイルが正常な状態でない可能性があります。\r\n（";
                    
                    public const string Message18 = "DXFファイルの読み込みに失敗しました。ファイルが正常な状態でないかメモリ不足の可能性があります。\r\n（";
                }

                /// <summary>
                /// Column headings for the grid that maps drawing layers to layers, colors and
                /// widths.
                /// </summary>
                public class LayerDataGrid
                {
                    public const string Text01 = "DXFの画層";

                    public const string Text02 = "Rebroのレイヤー";

                    public const string Text03 = "DWGの色";

                    public const string Text04 = "太さ";
                }

                public class OptionDWGFile
                {
                    public const string Text01 = "AutoCADの設定";
                }

                public class ColorSettings
                {
                    /// <summary>
                    /// One argument in front of "の色": string.Format(Format01, "A") gives "Aの色".
                    /// </summary>
                    public const string Format01 = "{0}の色";
                }
            }

            public partial class Electric
            {
                /// <summary>
                /// Like DWGdirect, the Electric class sits directly in Commands. This class holds
                /// text for the wiring-note table: a method caption, a format-source prompt, a
                /// heading sentence, a placement prompt and two scope choices, one for a chosen
                /// view and one for the whole drawing.
                /// </summary>
                public class ArticleMarkListCreate
                {
                    public const string Text01 = "作図方法";

                    public const string Message01 = "書式を参照する文字を選択します";

                    public const string Text02 = "特記なき配線は下記による。";

                    public const string Operation01 = "配線注記表を配置する位置を指定します";

                    public const string Text03 = "図面の記号のみ(指定ビュー)";

                    public const string Text04 = "図面の記号のみ(全体)";
                }

                public class ArticleMarkListCreateSize
                {
                    public const string Text01 = "サイズ";
                }

                /// <summary>
                /// Three prompts: select wiring to hide, pick where the hiding direction changes,
                /// and select wiring whose hiding is removed.
                /// </summary>
                public class HiddenLine
                {
                    public const string Text01 = "作図方法";

                    public const string Operation01 = "隠線処理する電気配線を選択してください。";

                    public const string Operation02 = "隠線する向きを変更する箇所を指定してください。";

                    public const string Operation03 = "隠線処理を解除する電気配線を選択してください。";
                }

                public class HiddenLineSetting
                {
                    /// <summary>
                    /// A filter with a custom extension. Text05 and Text06 differ only in the final
                    /// verb form, and Text07 is the matching save caption.
                    /// </summary>
                    public const string Text01 = "隠線処理(電気配線)の設定ファイル (*.RebroWiringHiddenLineSetting)|*.RebroWiringHiddenLineSetting";

                    public const string Text02 = "隠線処理(電気配線)の設定の読み込み";

                    public const string Text03 = "隠線処理(電気配線)の設定";

                    public const string Text04 = "隠線処理(電気配線)の設定の保存";
                    
                    public const string Text05 = "「図面の初期値」から読み込む";

                    public const string Text06 = "「図面の初期値」から読み込み";

                    public const string Text07 = "「図面の初期値」に保存する";

                    public const string Error01 = "読み込みに失敗";

                    public const string Error02 = "保存に失敗しました。";

                    public const string Error03 = "「図面の初期値」から読み込み中にエラーが発生しました。";

                    public const string Error04 = "「図面の初期値」に保存中にエラーが発生しました。";

                    public const string Message01 = "隠線処理(電気配線)の設定を「図面の初期値」から読み込みます。";

                    public const string Message02 = "隠線処理(電気配線)の設定を「図面の初期値」に保存します。";
                }

                public class HiddenLineManual
                {
                    public const string Text01 = "作図方法";

                    /// <summary>
                    /// Range omission is refused outside plan views.
                    /// </summary>
                    public const string Error01 = "平面ビュー以外では範囲省略できません。";

                    public const string Operation01 = "範囲省略する電気配線を選択してください。";

                    public const string Operation02 = "省略する範囲を指定してください。";

                    public const string Operation03 = "範囲省略を解除する電気配線を選択してください。";
                }

                public class DivideOnePoint
                {
                    /// <summary>
                    /// Operation01 and Operation02 are consecutive prompts: first choose the wiring
                    /// and confirm from the context menu, then pick the split point.
                    /// </summary>
                    public const string Operation01 = "分割する電気配線を選択して、右クリックの｢確定（Enter）｣を選択します";

                    public const string Operation02 = "分割する位置を指定します";
                }

                public class ElectricWireConnect
                {
                    /// <summary>
                    /// Refuses to join an end point that is connected to a single-line symbol.
                    /// </summary>
                    public const string Error01 = "単線記号と接続している端点は、結合できません。";
                }

                /// <summary>
                /// Matches the load and save text of HiddenLineSetting with its own extension. The
                /// values are kept separately in each class.
                /// </summary>
                public class WiringMarkSetting
                {
                    public const string Text01 = "配線表現ファイル (*.RebroWiringMarkSetting)|*.RebroWiringMarkSetting";

                    public const string Text02 = "配線表現の読み込み";

                    public const string Text03 = "配線表現";

                    public const string Text04 = "配線表現の保存";

                    public const string Text06 = "「図面の初期値」から読み込む";

                    public const string Text07 = "「図面の初期値」から読み込み";

                    public const string Text08 = "「図面の初期値」に保存する";

                    public const string Error01 = "読み込みに失敗";

                    public const string Error02 = "保存に失敗しました。";

                    public const string Error03 = "「図面の初期値」から読み込み中にエラーが発生しました。";

                    public const string Error04 = "「図面の初期値」に保存中にエラーが発生しました。";
                }

                public class CircuitNumber
                {
                    public const string Text01 = "作図方法";

                    public const string Operation01 = "回路番号を設定する配線を選択します。";

                    public const string Operation02 = "盤名称を設定する配線を選択します。";
                }

                public class ArticleMarkSetting
                {
                    public const string Text01 = "条数記号の削除";

                    public const string Text02 = "条数記号の設定";

                    public const string Text03 = "新規分類";

                    public const string Text04 = "分類を追加";

                    public const string Text05 = "分類名";

                    public const string Text06 = "分類名を変更";

                    public const string Text07 = "条数記号の編集";

                    public const string Text08 = "条数記号の追加";

                    public const string Text09 = "条数記号ファイル (*.RebroArticleMarks)|*.RebroArticleMarks";

                    public const string Text10 = "条数記号の読み込み";

                    public const string Text11 = "同名の「条数記号」または、「材料」が設定されています";

                    public const string Text12 = "条数記号";

                    public const string Text13 = "条数記号の保存";

                    public const string Text14 = "「図面の初期値」から読み込む";

                    public const string Text15 = "「図面の初期値」に保存する";

                    /// <summary>
                    /// Message01 and Message02 wrap a name in corner brackets: Message01 + "N" +
                    /// Message02 gives "「N」は図面で使用されているため削除できません。", which refuses to delete an item
                    /// the drawing uses.
                    /// </summary>
                    public const string Message01 = "「";

                    public const string Message02 = "」は図面で使用されているため削除できません。";

                    /// <summary>
                    /// Says that article marks cannot be set while no laying method is defined.
                    /// </summary>
                    public const string Message03 = "敷設方法が設定されていないため条数記号の設定はできません。";

                    public const string Message04 = "条数記号の設定を「図面の初期値」から読み込みます。";

                    public const string Message05 = "条数記号の設定を「図面の初期値」に保存します。";

                    public const string Error01 = "読み込みに失敗";

                    public const string Error02 = "保存する条数記号がありません。";

                    public const string Error03 = "保存に失敗しました。";

                    public const string Error04 = "「図面の初期値」から読み込み中にエラーが発生しました。";

                    public const string Error05 = "「図面の初期値」に保存中にエラーが発生しました。";
                }

                public class ConstructDivisionSetting
                {
                    public const string Text01 = "敷設方法の削除";

                    public const string Text02 = "名前の変更";

                    public const string Text03 = "敷設方法の追加";

                    public const string Text04 = "敷設方法の編集";

                    public const string Text05 = "敷設方法ファイル (*.RebroConstructDivisions)|*.RebroConstructDivisions";

                    public const string Text06 = "敷設方法の読み込み";

                    public const string Text07 = "同名の「敷設方法」が設定されています";

                    public const string Text08 = "ファイルの読み込み";

                    public const string Text09 = "ファイルに保存";

                    public const string Text10 = "敷設方法";

                    public const string Text11 = "敷設方法の保存";

                    public const string Text12 = "「図面の初期値」から読み込む";

                    public const string Text13 = "「図面の初期値」に読み込む";

                    public const string Text14 = "「図面の初期値」に保存する";

                    /// <summary>
                    /// Message01 is the opening bracket for both Message02 and Message03, which
                    /// give two different reasons an item cannot be deleted: it is used in the
                    /// drawing, or it is used by an article mark.
                    /// </summary>
                    public const string Message01 = "「";

                    public const string Message02 = "」は図面で使用されているため削除できません。";

                    public const string Message03 = "」は条数記号で使用されているため削除できません。";

                    public const string Message04 = "敷設方法の設定を「図面の初期値」から読み込みます。";

                    public const string Message05 = "敷設方法の設定を「図面の初期値」に保存します。";

                    /// <summary>
                    /// Error01 + name + Error02 gives "「N」は既に使用されています。" for a name that is already
                    /// taken.
                    /// </summary>
                    public const string Error01 = "「";

                    public const string Error02 = "」は既に使用されています。";

                    public const string Error03 = "読み込みに失敗しました。";

                    public const string Error04 = "保存する敷設方法がありません。";

                    public const string Error05 = "保存に失敗しました。";

                    public const string Error06 = "「図面の初期値」から読み込み中にエラーが発生しました。";

                    public const string Error07 = "「図面の初期値」に保存中にエラーが発生しました。";

                    /// <summary>
                    /// One argument after a space: string.Format(Format01, 3500) gives "階高 3500".
                    /// </summary>
                    public const string Format01 = "階高 {0}";
                }

                public class ModifyLineOfWire
                {
                    /// <summary>
                    /// The same prompt text appears as Operation01 in ModifyPointOfWire and
                    /// ArchiBaseLineModifyLength, each as its own constant.
                    /// </summary>
                    public const string Operation01 = "変更先の位置を指定します";
                }

                public class ModifyPointOfWire
                {
                    public const string Text01 = "基準点の変更";

                    public const string Operation01 = "変更先の位置を指定します";
                }

                public class AddPointOfWire
                {
                    public const string Operation01 = "追加する点の位置を指定します";
                }

                public class ArticleMarkCreateConstruct
                {
                    public const string PanelText01 = "敷設方法";
                }

                public class ArchiBaseLineModifyLength
                {
                    public const string Operation01 = "変更先の位置を指定します";
                }

                /// <summary>
                /// Headings and prompts for the fixture legend table. Text01 marks an unset value,
                /// and Text02 to Text05 are its column headings.
                /// </summary>
                public class DesignSymbolListCreate
                {
                    public const string Text01 = "未設定";

                    public const string Text02 = "記号";

                    public const string Text03 = "名称";

                    public const string Text04 = "高さ";

                    public const string Text05 = "備考";

                    public const string PanelText01 = "作図方法";

                    public const string Message01 = "書式を参照する文字を選択します";

                    public const string Text06 = "特記なき記号は下記による。";

                    public const string Operation01 = "器具凡例表を配置する位置を指定します。";

                    public const string Operation02 = "器具凡例表の対象にする要素を選択します。";
                }

                public class DesignSymbolListCreateSize
                {
                    public const string PanelText01 = "サイズ";
                }

                public class PartsConnectDirection
                {
                    public const string PanelText01 = "接続";
                }

                public class WiringCreateArticleMark
                {
                    public const string PanelText01 = "条数記号";

                    public const string Text01 = "未設定";
                }

                public class ArticleMarkComboBox
                {
                    public const string Text01 = "設定なし";
                }

                /// <summary>
                /// Message01 to Message05 each end with \n, Message01 also has one inside, and
                /// Message05 ends with two. Joined in order, they describe converting wiring
                /// drawings read from DWG, DXF or JWW files and list three numbered steps, with a
                /// blank line after the last.
                /// </summary>
                public class ElectricReplace
                {
                    public const string Text01 = "変換設定";

                    public const string Text02 = "実寸";

                    public const string Text03 = "用紙";

                    public const string Text04 = "電気器具";

                    public const string ProgressBarText01 = "シンボル、配線の検索";

                    public const string ProgressBarText02 = "添字の検索";

                    public const string Error01 = "変換対象がありません。";

                    public const string Message01 = "DWG、DXF、JWWファイルで読み込んだ電気配線図に、属性を付け、\n電気配線要素、単線記号要素に変換します。" + "\n";

                    public const string Message02 = "以下の設定を行った後、変換が始まります。" + "\n";

                    public const string Message03 = "1) 変換対象のレイヤーを選択します。" + "\n";

                    public const string Message04 = "2) 図面に作図された記号に名称、高さなどを設定します。" + "\n";

                    public const string Message05 = "3) 図面に作図された配線に条数記号を割り当てます。" + "\n" + "\n";
                }

                /// <summary>
                /// Text01 to Text09 name the center and eight directions, and Text10 means unknown.
                /// string.Format(Format01, 3, Text02) gives "記号3(左)", and Format02 gives "記号3" when
                /// there is no position.
                /// </summary>
                public class ElectricReplaceSymbol
                {
                    public const string Text01 = "中心";

                    public const string Text02 = "左";

                    public const string Text03 = "上";

                    public const string Text04 = "右";

                    public const string Text05 = "下";

                    public const string Text06 = "左下";

                    public const string Text07 = "左上";

                    public const string Text08 = "右下";

                    public const string Text09 = "右上";

                    public const string Text10 = "不明";

                    public const string Format01 = "記号{0}({1})";
                    
                    public const string Format02 = "記号{0}";
                }

                /// <summary>
                /// The three conversion choices for a layer: convert to symbols, convert to wiring,
                /// or no conversion.
                /// </summary>
                public class ElectricReplaceLayer
                {
                    public const string Text01 = "記号に変換";

                    public const string Text02 = "配線に変換";

                    public const string Text03 = "変換なし";
                }

                public class ElectricReplaceProgress
                {
                    public const string Text01 = "変換終了";

                    /// <summary>
                    /// Counter suffixes with a leading space: 5 + Text02 gives "5 個" and 5 + Text03
                    /// gives "5 本".
                    /// </summary>
                    public const string Text02 = " 個";

                    public const string Text03 = " 本";
                }
            }
        }
    }
}
