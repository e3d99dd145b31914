/*
 * Holds the program's Japanese user-interface text as compile-time string constants, grouped into
 * nested classes under LanguageText by command, database area and drawing element, so a caller
 * reaches a string through its path, such as LanguageText.Commands.Layer.PanelText01. No type here
 * has methods, changeable fields or shared state, and nothing depends on call order. Every member
 * is const, so its value is compiled into each place that uses it, and an edited string appears
 * only in code rebuilt against this file. LanguageText, Commands, SpotPartsHeight, Entities and
 * Facility are partial, so other files can add groups under the same nesting.
 */
using Microsoft.Win32;

namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Commands
        {
            public partial class SpotPartsHeight
            {
            }

            /// <summary>
            /// Holds the same text as StandardScaleDialog.StandardScale.Text01 below. The two are
            /// separate constants, so changing one wording leaves the other as it was.
            /// </summary>
            public class StandardScale
            {
                public const string Text01 = "今から作図するビュー";
            }

            public class StandardScaleDialog
            {
                /// <summary>
                /// Shares its name with the outer StandardScale. Inside StandardScaleDialog the
                /// bare name StandardScale binds to this nested class, and outside code has to
                /// write StandardScaleDialog.StandardScale to reach it.
                /// </summary>
                public class StandardScale
                {
                    public const string Text01 = "今から作図するビュー";
                }

                public class SymbolSize
                {
                    /// <summary>
                    /// Format01 takes one argument, the size in millimetres; for example 2.5 gives
                    /// "( どの縮尺でも2.5mmの大きさで表示 )", which reads as shown at 2.5 mm at any scale.
                    /// </summary>
                    public const string Format01 = "( どの縮尺でも{0}mmの大きさで表示 )";
                    /// <summary>
                    /// Format02 starts in mid-sentence with "で" and closes a parenthesis it never
                    /// opens, so it reads correctly only after text that supplies the opening part.
                    /// </summary>
                    public const string Format02 = "で{0}mmの大きさで表示 )";
                }
            }

            public class HatchStyle
            {
                public const string Text01 = "ハッチング";
            }

            public class SpotPartsAlignment
            {
                /// <summary>
                /// Text01 is the heading for the group. Text02 to Text06 name placement methods:
                /// continuous, along one straight line, by rectangle, polygon by coordinates and
                /// polygon by selecting elements. Text07 means best value.
                /// </summary>
                public const string Text01 = "配置方法";
                public const string Text02 = "連続配置";
                public const string Text03 = "一直線上に配置";
                public const string Text04 = "矩形指定";
                public const string Text05 = "多角形(座標指定)";
                public const string Text06 = "多角形(要素選択)";
                public const string Text07 = "最適値";
            }


            public class SelectFacilityMode
            {
                public const string Text01 = "動作条件";
            }

            /// <summary>
            /// 共通で使う文字
            /// </summary>
            public class Design
            {
                /// <summary>
                /// Text01 means display, and the three button texts mean colour, line width and
                /// line type.
                /// </summary>
                public const string Text01 = "表示";

                public const string ButtonText01 = "色";
                public const string ButtonText02 = "太さ";
                public const string ButtonText03 = "線種";
            }   // public class Design

            public class SaveLayout
            {
                public const string Text01 = "共有の設定";
                /// <summary>
                /// Format01 puts the name inside curly single quotes and breaks the line before the
                /// question. For example "A" gives "‘A’は既に存在します。" on one line and "置き換えますか？" on the
                /// next, asking whether to replace it.
                /// </summary>
                public const string Format01 = "‘{0}’は既に存在します。\n置き換えますか？";
                /// <summary>
                /// Error01 has the same wording as EditLayoutName.Error01, but each is its own
                /// constant.
                /// </summary>
                public const string Error01 = "名前が入力されていません。";
            }   // public class SaveLayout

            public class SelectAngle
            {
                public const string Text01 = "開始位置";
                public const string Text02 = "補助点の追加";

                /// <summary>
                /// The three prompts ask for two points to divide, two lines for a virtual
                /// intersection, and the position of the added auxiliary point. SelectAngleOnPlane,
                /// SelectPointBase, SelectVectorOnAxis and SelectVectorOnPlane repeat the same
                /// three texts as separate constants, so a change in wording has to be made in all
                /// five classes to keep them alike.
                /// </summary>
                public const string Operation01 = "等分点を取得する２点を指定します";
                public const string Operation02 = "仮想交点を取得する２本の線を選択します";
                public const string Operation03 = "追加する補助点の位置を指定します";
            }   // public class SelectAngle

            public class SelectAngleOnPlane
            {
                public const string Text01 = "補助点の追加";

                public const string Operation01 = "等分点を取得する２点を指定します";
                public const string Operation02 = "仮想交点を取得する２本の線を選択します";
                public const string Operation03 = "追加する補助点の位置を指定します";
            }   // public class SelectAngleOnPlane

            public class SelectPointBase
            {
                public const string Text01 = "補助点の追加";
                /// <summary>
                /// Text02 is the distance label on its own, and Format01 is the label followed by a
                /// value. For example, 150 gives "距離=150". When Format01 goes through string.Format
                /// without a format provider, the number is written in the current culture's style.
                /// </summary>
                public const string Text02 = "距離=";

                public const string Operation01 = "等分点を取得する２点を指定します";
                public const string Operation02 = "仮想交点を取得する２本の線を選択します";
                public const string Operation03 = "追加する補助点の位置を指定します";

                public const string Format01 = "距離={0}";
            }   // public class SelectPointBase

            public class SelectVectorOnAxis
            {
                public const string Text01 = "補助点の追加";
                public const string Text02 = "距離=";

                public const string Operation01 = "等分点を取得する２点を指定します";
                public const string Operation02 = "仮想交点を取得する２本の線を選択します";
                public const string Operation03 = "追加する補助点の位置を指定します";

                /// <summary>
                /// Same label-and-value pair as SelectPointBase. For example, Format01 with 20.5
                /// gives "距離=20.5".
                /// </summary>
                public const string Format01 = "距離={0}";
            }   // public class SelectVectorOnAxis

            public class SelectVectorOnPlane
            {
                public const string Text01 = "補助点の追加";
                public const string Text02 = "距離=";

                public const string Operation01 = "等分点を取得する２点を指定します";
                public const string Operation02 = "仮想交点を取得する２本の線を選択します";
                public const string Operation03 = "追加する補助点の位置を指定します";

                public const string Format01 = "距離={0}";
            }   // public class SelectVectorOnPlane

            public class Command
            {
                /// <summary>
                /// Text01 and Text02 are bracketed headings for two import sources. Text03 and
                /// Text05 to Text09 are category labels that start with a black square and end with
                /// a tab, so the counts that follow line up. Text04 (" 点"), Text10 and Text11 ("
                /// 件") are count suffixes with a leading space. For example Text03, then "12", then
                /// Text04 gives "■配管部材数\t12 点".
                /// </summary>
                public const string Text01 = "[設備IFCデータ利用標準の読み込み]";
                public const string Text02 = "[BE-Bridgeファイルの読み込み]";
                public const string Text03 = "■配管部材数\t";
                public const string Text04 = " 点";
                public const string Text05 = "■ダクト部材数\t";
                public const string Text06 = "■空調器具(制気口)\t";
                public const string Text07 = "■電気部材\t";
                public const string Text08 = "■機器部材\t";
                public const string Text09 = "■建築部材\t";
                public const string Text10 = " 種類 ";
                public const string Text11 = " 件";
                /// <summary>
                /// Text12 and Text27 hold the same word. Text13 onward name element kinds such as
                /// equipment, columns, beams, walls, floors and openings.
                /// </summary>
                public const string Text12 = "通り芯";
                public const string Text13 = "機器・器具";
                public const string Text14 = "鉄骨柱";
                public const string Text15 = "柱";
                public const string Text16 = "鉄骨梁";
                public const string Text17 = "梁";
                public const string Text18 = "壁";
                public const string Text19 = "床";
                public const string Text20 = "天井";
                public const string Text21 = "屋根";
                public const string Text22 = "フーチング";
                public const string Text23 = "窓";
                public const string Text24 = "ドア";
                public const string Text25 = "点検口";
                public const string Text26 = "開口";
                public const string Text27 = "通り芯";
                public const string Text28 = "スリーブ(床)";
                public const string Text29 = "スリーブ";
                public const string Text30 = "制気口";
                public const string Text31 = " [その他]";
                /// <summary>
                /// Text32 and Text33 are file-type labels: an extension followed by a category in
                /// full-width parentheses.
                /// </summary>
                public const string Text32 = ".ifc（設備）";
                public const string Text33 = ".RebroLinkFromRevit（設備）";

                public const string Warning01 = "\u3000\u3000機器部材の読み込みには現在対応しておりません。\n";
                public const string Warning02 = "\u3000○変換できなかった部材(？ﾏｰｸ)\t";
                public const string Warning03 = "\u3000\u3000レブロの部材に置き換えましたが､サイズや継手角度が合致しないため表示されません\n";
                public const string Warning04 = "\u3000○変換できなかった部材\t";
                public const string Warning05 = "\u3000\u3000レブロの部材に相応しいものがなかったため、元図で表示されています";
                public const string Warning06 = "\u3000○類似製品に置換された部材\t";
                public const string Warning07 = "\u3000\u3000レブロに合致する部材がなかったため、類似した部材に置き換えました";
                /// <summary>
                /// Built by joining two literals with +. The result is still a compile-time
                /// constant and ends in two tabs.
                /// </summary>
                public const string Warning08 = "\u3000○変換時のエラー" + "\t\t";
                public const string Warning09 = "\u3000\u3000変換時に予期しないエラーが発生しました";
            }   // public class Command

            public class CreateLayout
            {
                public const string Text01 = "共有の設定";
                /// <summary>
                /// Follows the same quote-and-newline pattern as SaveLayout.Format01, but asks
                /// whether to enter a different name instead of replacing the existing one.
                /// </summary>
                public const string Format01 = "‘{0}’は既に使用されています。\n別の名前を入力しますか？";
                public const string Warning01 = "レイアウトが選択されていません。";
                /// <summary>
                /// These texts state limits: scale must be above zero, view names must not contain
                /// commas, and paper width or height must not exceed 4000. Nothing in this file
                /// ties the texts to any check, so changing a limit elsewhere means editing the
                /// wording here by hand.
                /// </summary>
                public const string Warning02 = "縮尺に0以下の数値は指定できません";
                public const string Warning03 = "ビューの名前に','は使用できません";
                public const string Warning04 = "用紙の幅・高さに4000を超える値を指定できません。";
            }   // public class CreateLayout

            public class EditLayoutName
            {
                public const string Warning01 = "同名のレイアウトが存在します。別の名前をつけてください。";
                public const string Error01 = "名前が入力されていません。";
            }   // public class EditLayoutName

            public class EditLayouts
            {
                public const string Text01 = "レイアウトの保存";
                public const string Text02 = "レイアウトの削除";
                /// <summary>
                /// Message01 and Message02 end in a newline, so any detail appended after them
                /// starts on its own line.
                /// </summary>
                public const string Message01 = "レイアウトの読み込み中にエラーが発生しました。\n";
                public const string Message02 = "レイアウトの保存中にエラーが発生しました。\n";
                /// <summary>
                /// Error01 refers to a settings location written as two bracketed menu names joined
                /// by a hyphen.
                /// </summary>
                public const string Error01 = "設定の[新規図面]-[レイアウト]で使用されているため、削除できません。";
                public const string Error02 = "次の設定を保存中にエラーが発生しました。";
                public const string Error03 = "指定されたファイルはレブロのレイアウトファイルではありません。";
            }   // public class EditLayouts

            public class SelectLayouts
            {
                public const string Error01 = "読み込むレイアウトがありません。";
                public const string Error02 = "保存するレイアウトがありません。";
            }   // public class SelectLayouts


            public class PartsSubSetMasterImport
            {
                public const string Text01 = "共有の設定";
                public const string Error01 = "読み込む項目が選択されていません。";
                public const string Error02 = "読み込む材料サブセットがありません。";
            }


            public class SelectLine
            {
                /// <summary>
                /// Format01 takes two numbers. For example 2 and 5 give "2/5 (Space=次候補,
                /// Ctrl+Space=前候補)", where the hint names Space for the next candidate and
                /// Ctrl+Space for the previous one.
                /// </summary>
                public const string Format01 = "{0}/{1} (Space=次候補, Ctrl+Space=前候補)";
            }   // public class SelectLine

            public class SelectSearchPointItem
            {
                /// <summary>
                /// Message01 is the hint alone, and Format02 matches SelectLine.Format01. Format01
                /// joins two names with "の". For example "梁" and "端点" give "梁の端点", meaning the
                /// endpoint of the beam.
                /// </summary>
                public const string Message01 = "(Space=次候補, Ctrl+Space=前候補)";
                public const string Format01 = "{0}の{1}";
                public const string Format02 = "{0}/{1} (Space=次候補, Ctrl+Space=前候補)";

                public class ItemsArray
                {
                    /// <summary>
                    /// Three kinds of auxiliary point: auxiliary point, auxiliary intersection, and
                    /// point on an auxiliary line.
                    /// </summary>
                    public const string Text01 = "補助点";
                    public const string Text02 = "補助交点";
                    public const string Text03 = "補助線上点";
                }   // public class ItemsArray
            }   // public class SelectSearchPointItem


            public class DumpObject
            {
                public const string Text01 = "要素の情報出力";
                public const string Text02 = "メソッドの実行";
                public const string Error01 = "クリップボードへの保存に失敗しました";
                public const string Error02 = "検索開始ポタンを押してください。";
            }   // public class DumpObject

            #region CWorkbench関係

            public class LayerComboBox
            {
                /// <summary>
                /// Text01 means layout and Text02 means view.
                /// </summary>
                public const string Text01 = "レイアウト";
                public const string Text02 = "ビュー";
            }   // public class LayerComboBox

            public class Layer
            {
                public const string Text01 = "部材";
                /// <summary>
                /// Text02 is a parenthesised note saying that existing layouts other than the
                /// chosen one become hidden.
                /// </summary>
                public const string Text02 = "(既存のレイアウトは、選択したレイアウト以外が非表示になります)";
                public const string Text03 = "建築";
                public const string PanelText01 = "レイヤー";
            }   // public class Layer

            public class LoadFrame
            {
                public const string Text01 = "図枠";
            }   // public class LoadFrame

            public class LoadFrameTextReplace
            {
                public const string Text01 = "文字";
                public const string Text02 = "タイトル";
            }   // public class LoadFrameTextReplace


            public class PartsSubSetJointConditionFunctions
            {
                /// <summary>
                /// Text01 to Text04 are size, size 1, size 2 and unknown. Text05 to Text10 are
                /// comparison phrases placed after a value: same as, differs from, smaller than,
                /// larger than, or less, or more. Entities.Facility.PartsSubSet holds the same
                /// words as Text09 to Text20 in a different order, so the same number points to
                /// different words in the two classes.
                /// </summary>
                public const string Text01 = "サイズ";
                public const string Text02 = "サイズ1";
                public const string Text03 = "サイズ2";
                public const string Text04 = "不明";

                public const string Text05 = "と同じ";
                public const string Text06 = "と異なる";
                public const string Text07 = "より小さい";
                public const string Text08 = "より大きい";
                public const string Text09 = "以下";
                public const string Text10 = "以上";

            }   // public class PartsSubSetJointConditionFunctions


            public class PropertyDataGridViewHatchStyleValueCell
            {
                /// <summary>
                /// Text01 means none and Text02 means not set, which are two distinct states.
                /// </summary>
                public const string Text01 = "なし";
                public const string Text02 = "未設定";
            }   // public class PropertyDataGridViewHatchStyleValueCell


            /// <summary>
            /// 色に使用できる色を、文字列化したもの。
            /// </summary>
            public class PropertyDataGridViewColorValueCell
            {
                /// <summary>
                /// Text01 means element colour. The width and pattern cell classes below hold
                /// element width and element line type in the same style.
                /// </summary>
                public const string Text01 = "要素色";
            }   // public class PropertyDataGridViewColorValueCell


            /// <summary>
            /// 線の太さに使用できる幅を、文字列化したもの
            /// </summary>
            public class PropertyDataGridViewWidthValueCell
            {
                public const string Text01 = "要素太さ";
            }   // public class PropertyDataGridViewWidthValueCell


            /// <summary>
            /// 線の種類
            /// </summary>
            public class PropertyDataGridViewPatternValueCell
            {
                public const string Text01 = "要素線種";
            }   // public class PropertyDataGridViewPatternValueCell

            public class PropertyDataGridViewArticleMarkValueCell
            {
                /// <summary>
                /// Same "未設定" wording as PropertyDataGridViewConstructDivisionValueCell.Text01 and
                /// PropertyDataGridViewHatchStyleValueCell.Text02, each a separate constant.
                /// </summary>
                public const string Text01 = "未設定";
            }   // public class PropertyDataGridViewArticleMarkValueCell

            public class PropertyDataGridViewConstructDivisionValueCell
            {
                public const string Text01 = "未設定";
            }   // public class PropertyDataGridViewConstructDivisionValueCell

            #endregion

            public class SelectScale
            {
                /// <summary>
                /// Labels for the centre of enlargement, the base position at a factor of one, and
                /// the enlarged position.
                /// </summary>
                public const string Text01 = "拡大の中心位置";
                public const string Text02 = "基準位置(倍率１倍のときの位置)";
                public const string Text03 = "拡大位置";
            }   // public class SelectScale

            public class SelectViewportClipBox
            {
                /// <summary>
                /// Format01 takes a name and a clip label. For example "平面図" and "上" give
                /// "平面図のクリップ(上)". Format02 is the candidate counter from SelectLine with a leading
                /// newline, so it can follow Format01 on the next line.
                /// </summary>
                public const string Format01 = "{0}のクリップ({1})";
                public const string Format02 = "\n{0}/{1} (Space=次候補, Ctrl+Space=前候補)";
            }   // public class SelectViewportClipBox

            public class PropertyDataGridViewDrawingInfoCategoryValueCell
            {
                public const string Message01 = "図面情報を変更した場合に、対象となるレイアウトを選択します。";
            }   // public class PropertyDataGridViewDrawingInfoCategoryValueCell 

            /// <summary>
            /// 機器番号(符号)
            /// </summary>
            public class SpotPartsPartsCode
            {
                public const string PanelText01 = "機器番号";
            }   // public class SpotPartsPartsCode


            public class DropDownLayer
            {
                /// <summary>
                /// Text01 means general, Text02 architecture and Text08 electrical. Text03 to
                /// Text07 pair a discipline with a subsystem using a full-width dash (－), such as
                /// air conditioning–piping and sanitary–fire fighting.
                /// </summary>
                public const string Text01 = "汎用";
                public const string Text02 = "建築";
                public const string Text03 = "空調－配管";
                public const string Text04 = "空調－ダクト";
                public const string Text05 = "衛生－給排水";
                public const string Text06 = "衛生－消火";
                public const string Text07 = "衛生－ガス";
                public const string Text08 = "電気";
            }   // public class DropDownLayer

        }   // public class Commands

        public class Databases
        {
            public class AssemblyInfo
            {
                /// <summary>
                /// The same text sits in four AssemblyInfo classes: Databases, Entities,
                /// Entities.Architecture and Entities.Drawing. Each is its own constant.
                /// </summary>
                public const string Text01 = "建築設備専用ＣＡＤ";
            }   // public class AssemblyInfo

            public class Database
            {
                /// <summary>
                /// Text01 opens and Text02 closes a full-width parenthesis around inserted text.
                /// Text03 is the bare autosave word.
                /// </summary>
                public const string Text01 = "自動保存（";
                public const string Text02 = "）";
                public const string Text03 = "自動保存";
                public const string Text04 = "保存";
                public const string Text05 = "開く";
                public const string Text06 = "外部参照の更新";
                public const string Text07 = "Rebro2013形式に変換";
                public const string Text08 = "復元（元図面の読み込み）";
                public const string Text09 = "復元";
                public const string Text10 = "復元（変更の復元）";
                public const string Text11 = "描画データの作成";
                public const string Text12 = "描画データの再作成";
                public const string Text13 = "ＣＧデータの作成";
                public const string Text14 = "システムエラー";
                /// <summary>
                /// Text15 ends in "\r\n" through constant concatenation, so text written after it
                /// starts on a new line.
                /// </summary>
                public const string Text15 = "要素の更新履歴" + "\r\n";
                public const string Text16 = "図枠の参照";
                /// <summary>
                /// Format01 takes one value; for example 8 gives "コア数 = 8", meaning core count = 8.
                /// </summary>
                public const string Format01 = "コア数 = {0}";
                /// <summary>
                /// Messages cover several operations: Message01 to Message05 for opening a drawing,
                /// Message07 to Message10 for external references, Message11 to Message15 for
                /// reading in, and Message16 to Message18 for restoring. Message04, Message10,
                /// Message13, Message15 and Message18 end in an unclosed full-width parenthesis.
                /// Message04 and Message13 are built by adding "\n（" to the text of Message01 and
                /// Message11.
                /// </summary>
                public const string Message01 = "ファイルが破損しているか、メモリ不足のため\nこの図面を開くことができません。";
                public const string Message02 = "上位バージョンで保存された図面のため、開くことができません。";
                public const string Message03 = "Rebro2008の図面は、開くことができません。";
                public const string Message04 = "ファイルが破損しているか、メモリ不足のため\nこの図面を開くことができません。" + "\n（";
                /// <summary>
                /// Message05 has the same wording as Warning06 below.
                /// </summary>
                public const string Message05 = "マルチランゲージ対応のレブロで保存されていないため、図面が開けません。\n図面を開くには作図した言語のマルチランゲージ対応のレブロで保存しなおしてください。";
                public const string Message07 = "ファイルが破損しているか、メモリ不足のため、外部参照できません。";
                public const string Message08 = "上位バージョンで保存された図面のため、外部参照できません。";
                public const string Message09 = "Rebro2008の図面は、外部参照できません。";
                public const string Message10 = "ファイルが破損しているか、メモリ不足のため、外部参照できません。（";
                public const string Message11 = "ファイルが破損しているか、メモリ不足のため\nこの図面を読み込むことができません。";
                public const string Message12 = "上位バージョンで保存された図面のため、読み込むことができません。";
                public const string Message13 = "ファイルが破損しているか、メモリ不足のため\nこの図面を読み込むことができません。" + "\n（";
                public const string Message14 = "ファイルが破損しているか、メモリ不足のため、この図面を読み込むことができません。";
                public const string Message15 = "ファイルが破損しているか、メモリ不足のため、この図面を読み込むことができません。（";
                public const string Message16 = "ファイルが破損しているか、メモリ不足のため、復元できません。";
                public const string Message17 = "上位バージョンで保存された図面のため、復元できません。";
                public const string Message18 = "ファイルが破損しているか、メモリ不足のため、復元できません。（";
                public const string Message19 = "無効な要素に対してバックアップが行われました。";
                public const string Message20 = "ロードできませんでした";
                /// <summary>
                /// Message21 to Message24 break lines with "\r\n", while the earlier messages use
                /// "\n".
                /// </summary>
                public const string Message21 = "参照された図枠用のレブロファイルが見つからないため、図枠は表示されません。\r\n図枠コマンドで指定した場所に、正しいファイルを配置してください。";
                public const string Message22 = "参照された図枠用のレブロファイルは以下のレイアウトが不足しているため図枠は\r\n表示されません。図枠用のレブロファイルにレイアウトを追加してください。";
                public const string Message23 = "図枠用のレブロファイルを参照していないため、図枠は表示されません。\r\n図枠コマンドで図枠用のレブロファイルを指定してください。";
                public const string Message24 = "参照している図枠用のレブロファイルに以下のレイアウトが不足しているため図枠は\r\n表示されません。図枠用のレブロファイルにレイアウトを追加してください。";
                /// <summary>
                /// Warning01 with Warning02, and Warning03 with Warning04, form two halves around
                /// an inserted name. For example Warning01, then "a.dwg", then Warning02 gives
                /// "開く(a.dwg)が中止されました", meaning opening a.dwg was cancelled. Warning05 is the
                /// ending alone.
                /// </summary>
                public const string Warning01 = "開く(";
                public const string Warning02 = ")が中止されました";
                public const string Warning03 = "外部参照の読み込み(";
                public const string Warning04 = ")が中止されました";
                public const string Warning05 = "が中止されました";
                public const string Warning06 = "マルチランゲージ対応のレブロで保存されていないため、図面が開けません。\n図面を開くには作図した言語のマルチランゲージ対応のレブロで保存しなおしてください。";
                public const string Error01 = "このレブロファイルのバージョンは外部参照に対応していません。\nマルチランゲージ対応のレブロで保存しなおしてください。";
                /// <summary>
                /// Error02 takes one value placed inside full-width parentheses. For example "X"
                /// gives "上位バージョン（X）で保存された図面を開きました。…", saying that data added by that newer version
                /// is not carried over.
                /// </summary>
                public const string Error02 = "上位バージョン（{0}）で保存された図面を開きました。上位で追加されている情報は、引き継がれません。";
                /// <summary>
                /// Error03 joins two literals, each ending in "\r\n", so the whole text ends with a
                /// line break.
                /// </summary>
                public const string Error03 = "図面のバージョンが「Rebro 2008 SP3」より古いため、読み込むことができません。\r\n" + "現在のRebroで保存しなおしてから読み込んでください。\r\n";
                public const string Error04 = "メモリ不足のため描画できません。";
                public const string Error05 = "システムエラーのため描画できません。";
                public const string Error06 = "描画データの作成中にエラーが発生しました。";
                public const string Error07 = "ＣＧデータの作成中にエラーが発生しました。";
                public const string Error08 = "メモリ不足のためＣＧの表示ができません。";
                public const string Error09 = "システムエラーのためＣＧ表示ができません。";
                /// <summary>
                /// Error10 takes a count; for example 3 gives "デバッグ用の検証で、3個のエラーがありました。".
                /// </summary>
                public const string Error10 = "デバッグ用の検証で、{0}個のエラーがありました。";
                /// <summary>
                /// Exception texts for state problems: backup already made, dummy backup already
                /// made, element rubber left from the previous command, no backup made, invalid
                /// element in the database, element still being updated, and deleted element in the
                /// database.
                /// </summary>
                public const string ExceptionError01 = "既にバックアップは作成されています。";
                public const string ExceptionError02 = "既にダミーバックアップは作成されています。";
                public const string ExceptionError03 = "前回コマンドでの要素ラバーが残っています。";
                public const string ExceptionError04 = "バックアップが作成されていません。";
                public const string ExceptionError05 = "データベースに不正な要素が存在しています。";
                public const string ExceptionError06 = "更新中の要素が存在します。";
                public const string ExceptionError07 = "データベースに削除されている要素が存在しています。";
            }   // public class Database

            public class DatabaseFile
            {

                /// <summary>
                /// Message01 names a missing text file. Format01 takes the count of unknown
                /// elements that will not be read; for example 4 gives "不明な要素が
                /// 4個ありました。これらは、読み込まれません。".
                /// </summary>
                public const string Message01 = "Parametric.txt がみつかりません。";
                /// <summary>
                /// "シークエラー" (seek error) appears as a separate constant in seven classes: here,
                /// EntityReader, EntityWriter, PartsAssemblyReader, PartsAssemblyWriter,
                /// PartsSheetReader and PartsSheetWriter.
                /// </summary>
                public const string ExceptionError01 = "シークエラー";
                public const string ExceptionError02 = "セクションエラー";
                public const string Format01 = "不明な要素が {0}個ありました。これらは、読み込まれません。";
            }   // public class DatabaseFile

            public class EntityReader
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class EntityReader

            public class EntityWriter
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class EntityWriter

            public class PartsAssembly
            {
                public const string ExceptionError01 = "Rebroの部品でないファイルが指定されました。";
            }   // public class PartsAssembly

            public class PartsAssemblyReader
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class PartsAssemblyReader

            public class PartsAssemblyWriter
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class PartsAssemblyWriter

            public class PartsSheetReader
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class PartsSheetReader

            public class PartsSheetWriter
            {
                public const string ExceptionError01 = "シークエラー";
            }   // public class PartsSheetWriter

            public class TemporaryEntities
            {
                /// <summary>
                /// Text01 means temporary registration.
                /// </summary>
                public const string Text01 = "仮登録";
            }   // public class TemporaryEntities

            #region バックアップ関係

            public class BackupDbEntities
            {
                /// <summary>
                /// Format01 takes a label and three counts for added, updated and deleted. "#,##0"
                /// groups thousands with the current culture's separator and still prints 0 for
                /// zero. For example ("L", 1234, 0, 5) gives "L \t( 追加=1,234 : 更新=0 : 削除=5 )"
                /// followed by "\r\n".
                /// </summary>
                public const string Format01 = "{0} \t( 追加={1:#,##0} : 更新={2:#,##0} : 削除={3:#,##0} )\r\n";
            }   // public class BackupDbEntities

            public class BackupDbEntitiesStack
            {
                /// <summary>
                /// The same three counts as BackupDbEntities.Format01 without the leading label, so
                /// the indexes start at {0}.
                /// </summary>
                public const string Format01 = "( 追加={0:#,##0} : 更新={1:#,##0} : 削除={2:#,##0} )\r\n";
            }   // public class BackupDbEntitiesStack

            #endregion


            #region データベース

            /// <summary>
            /// Format01 writes {0} as 0x followed by eight upper-case hex digits, then {1} in
            /// parentheses and {2} after a space. For example (255, "A", "B") gives "検証エラー
            /// 0x000000FF(A) B".
            /// </summary>
            public class DbEntity
            {
                /// <summary>
                /// デバッグ用の検証メッセージ
                /// </summary>
                public const string Format01 = "検証エラー 0x{0:X8}({1}) {2}";

                /// <summary>
                /// ツールチップ
                /// </summary>
                public class ToolTipText
                {
                    /// <summary>
                    /// Text01 ends with a full-width colon. Text02 opens a square bracket that
                    /// nothing in this class closes.
                    /// </summary>
                    public const string Text01 = "レイヤー：";
                    public const string Text02 = "外部参照[";
                }   // public class ToolTipText
            }   // public class DbEntity


            public class PartsSpotInfo
            {
                /// <summary>
                /// Text01 means member, and DefaultSymbolInfo.Text01 means symbol.
                /// </summary>
                public const string Text01 = "部材";

                public class DefaultSymbolInfo
                {
                    public const string Text01 = "記号";
                }
            }

            #endregion
        }   // public class Databases

        public partial class Entities
        {
            #region DLLの作者用

            public class AssemblyInfo
            {
                public const string Text01 = "建築設備専用ＣＡＤ";
            }   // public class AssemblyInfo

            #endregion

            #region 図面

            public class Entity
            {
                /// <summary>
                /// Message01 and Message02 are notes marked with ※ saying that view design or
                /// layout design overrides the setting. Error01 reports that zone splitting has
                /// different numbers of colour settings and area settings.
                /// </summary>
                public const string Message01 = "※ビュー用デザインで上書きされています";
                public const string Message02 = "※レイアウト用デザインで上書きされています";
                public const string Error01 = "ゾーンによる分割で色の設定と領域の設定の数が異なる";
            }   // public class Entity


            public class Architecture
            {
                #region DLLの作者用

                public class AssemblyInfo
                {
                    public const string Text01 = "建築設備専用ＣＡＤ";
                }   // public class AssemblyInfo

                #endregion

                #region 共用設定(建築要素等)

                public class OptionEnvelope
                {
                    /// <summary>
                    /// Text01 joins two words with an ASCII space, hyphen and space, unlike the
                    /// full-width dash in DropDownLayer.
                    /// </summary>
                    public const string Text01 = "建築 - 包絡";
                }   // public class OptionEnvelope

                #endregion

                #region スリーブ・開口・インサートの共用設定(建築要素等)

                public class SleeveSettingPanelExpress
                {
                    public const string Text01 = "図面表現";
                }   // public class SleeveSettingPanelExpress


                #endregion　共用設定(建築要素等)

                #region 図面要素の名前

                public class ABeam
                {
                    /// <summary>
                    /// Text01 means change the end angle, and matches APillar.ToolTipText01 and
                    /// AWall.ToolTipText01. In ToolTipMessage, Text01 opens a half-width
                    /// parenthesis that only Text03 closes, so text placed between them sits inside
                    /// one bracketed note.
                    /// </summary>
                    public const string Text01 = "端部の角度を変更します。";

                    public class ToolTipMessage
                    {
                        public const string Text01 = "(梁下";
                        public const string Text02 = " 耐火被覆";
                        public const string Text03 = "mm含む)";
                    }   // public class ToolTipMessage
                }   // public class ABeam

                public class Beam
                {
                    public class ToolTipMessage
                    {
                        /// <summary>
                        /// Holds only the opening piece, "(梁下", with no closing text in this class.
                        /// </summary>
                        public const string Text01 = "(梁下";
                    }   // public class ToolTipMessage
                }   // public class Beam

                public class Insert
                {
                    public const string Text01 = "インサート";
                }   // public class Insert

                public class APillar
                {
                    public const string ToolTipText01 = "端部の角度を変更します。";

                    public class ArchitectureTypeName
                    {
                        /// <summary>
                        /// Type names for square column, round column, H-steel column and square
                        /// steel column.
                        /// </summary>
                        public const string Text01 = "角柱";
                        public const string Text02 = "円柱";
                        public const string Text03 = "H鋼柱";
                        public const string Text04 = "角鋼柱";
                    }
                }   // public class APillar

                public class AWall
                {
                    public const string ToolTipText01 = "端部の角度を変更します。";

                    public class ArchitectureTypeName
                    {
                        public const string Text01 = "壁";
                        public const string Text02 = "円弧壁";
                    }
                }   // public class AWall

                public class ArchiBaseLine
                {
                    /// <summary>
                    /// Each text begins with "の", so it follows an element name. For example "X1"
                    /// plus Text01 gives "X1の端点", meaning the endpoint of X1. ArchiBaseLineArc adds
                    /// "の中心" as its Text01, so the same wordings sit one number higher there.
                    /// </summary>
                    public const string Text01 = "の端点";
                    public const string Text02 = "の記号の中心";
                    public const string Text03 = "の記号の中点";
                }   // public class ArchiBaseLine

                public class ArchiBaseLineArc
                {
                    public const string Text01 = "の中心";
                    public const string Text02 = "の端点";
                    public const string Text03 = "の記号の中心";
                    public const string Text04 = "の記号の中点";
                }   // public class ArchiBaseLineArc

                public class ACeiling
                {
                    public class ArchitectureTypeName
                    {
                        /// <summary>
                        /// Ceiling and ceiling of varying thickness. AFloor and ARoof below follow
                        /// the same plain and varying-thickness pattern.
                        /// </summary>
                        public const string Text01 = "天井";
                        public const string Text02 = "変厚天井";
                    }
                }   // public class ACeiling

                public class AFloor
                {
                    public class ArchitectureTypeName
                    {
                        public const string Text01 = "床";
                        public const string Text02 = "変厚床";
                    }
                }   // public class AFloor

                public class AFooting
                {
                    public class ArchitectureTypeName
                    {
                        /// <summary>
                        /// Footing types: square, H-steel and square trapezoidal.
                        /// </summary>
                        public const string Text01 = "角フーチング";
                        public const string Text02 = "H鋼フーチング";
                        public const string Text03 = "角台形フーチング";
                    }
                }   // public class AFooting

                public class ARoof
                {
                    public class ArchitectureTypeName
                    {
                        public const string Text01 = "屋根";
                        public const string Text02 = "変厚屋根";
                    }
                }   // public class ARoof

                public class Fixture
                {
                    public class FixtureTypeName
                    {
                        /// <summary>
                        /// Text01 uses "扉" for door, while Commands.Command.Text24 uses "ドア". The
                        /// two words are kept apart.
                        /// </summary>
                        public const string Text01 = "扉";
                        public const string Text02 = "窓";
                    }
                }   // public class Fixture

                #endregion　図面要素の名前
            }   // public class Architecture


            public class Drawing
            {
                #region DLLの作者用

                public class AssemblyInfo
                {
                    public const string Text01 = "建築設備専用ＣＡＤ";
                }   // public class AssemblyInfo

                #endregion　DLLの作者用

                #region 図面要素の名前

                public class Interference
                {
                    public class ToolTipMessage
                    {
                        /// <summary>
                        /// Text01 starts with two spaces, so it can follow other tooltip text. For
                        /// example Text01, then "10", then Text02, then "5" gives "  干渉量 上:10 下:5",
                        /// the interference amount above and below.
                        /// </summary>
                        public const string Text01 = "  干渉量 上:";
                        public const string Text02 = " 下:";
                    }   // public class ToolTipMessage
                }   // public class Interference

                public class Viewport
                {
                    /// <summary>
                    /// Text01 to Text04 reject an empty name, a comma or a vertical bar in the
                    /// name, and a scale of zero or less. Error01 says a drawing whose scale would
                    /// be 1/10000 or smaller cannot be fitted. BasePlaneName numbers the planes YZ,
                    /// XZ and XY in that order.
                    /// </summary>
                    public const string Text01 = "名前に空文字列は指定できません";
                    public const string Text02 = "名前に','は使用できません";
                    public const string Text03 = "名前に'|'は使用できません";
                    public const string Text04 = "縮尺に０以下の数値は指定できません";
                    public const string Error01 = "1/10000以下の縮尺になる図面はフィットできません。";

                    public class BasePlaneName
                    {
                        public const string Text01 = "YZ面";
                        public const string Text02 = "XZ面";
                        public const string Text03 = "XY面";
                    }   // public class BasePlaneName
                }   // public class Viewport

                public class Aggregate
                {
                    /// <summary>
                    /// Text01 names the take-off tally. The errors report a failure to build the
                    /// tally data and a failure to save the file.
                    /// </summary>
                    public const string Text01 = "拾い集計";
                    public const string Error01 = "拾い集計データ作成に失敗しました";
                    public const string Error02 = "ファイルの保存に失敗しました。";
                }   // public class Aggregate

                public class DropDownViewportNamesEditor
                {
                    public const string Text01 = "なし";
                }   // public class DropDownViewportNamesEditor


                public class Layout
                {
                    /// <summary>
                    /// Same wording as Viewport.Text01, held separately.
                    /// </summary>
                    public const string Text01 = "名前に空文字列は指定できません";
                }   // public class Layout


                public class Layer
                {
                    /// <summary>
                    /// Unlike the numbered members elsewhere, these names describe their use: no
                    /// group set, the current drawing, and externally referenced drawings.
                    /// </summary>
                    public const string GroupEmpty = "グループ未設定";
                    public const string RootLayerText = "現在の図面";
                    public const string ExternalLayerText = "外部参照の図面";
                }   // public class Layer

                #endregion 図面要素の名前


            }   // public class Drawing

            #endregion

            #region 機器

            public partial class Facility
            {
                #region DLL作者用

                public class FacilityItems
                {
                    /// <summary>
                    /// Both texts start with a space and are bracketed, so they read as suffixes.
                    /// For example "P1" plus Text01 gives "P1 [未変換]" (not converted), and "P1" plus
                    /// Text02 gives "P1 [元データ]" (source data).
                    /// </summary>
                    public const string Text01 = " [未変換]";
                    public const string Text02 = " [元データ]";

                    public class CEQImportFile
                    {
                        /// <summary>
                        /// Message01 and Message02 end in a colon and Message03 in " : ", so a
                        /// detail is expected to follow each.
                        /// </summary>
                        public const string Message01 = "接続エラー:";
                        public const string Message02 = "結合エラー:";
                        public const string Message03 = "未対応の部材コード : ";
                    }// public class CEQImportFile
                }   // public class FacilityItems

                #endregion

                /// <summary>
                /// 材料サブセットで使用
                /// </summary>
                public class PartsSubSet
                {
                    /// <summary>
                    /// Text01 to Text08 are electrical material categories such as thin and thick
                    /// steel conduit, cable duct, raceway, bus duct, cable rack, wiring and
                    /// fixtures.
                    /// </summary>
                    public const string Text01 = "薄鋼電線管";
                    public const string Text02 = "厚鋼電線管";
                    public const string Text03 = "ケーブルダクト";
                    public const string Text04 = "レースウェイ";
                    public const string Text05 = "バスダクト";
                    public const string Text06 = "ケーブルラック";
                    public const string Text07 = "配線";
                    public const string Text08 = "器具";

                    /// <summary>
                    /// Text15 and Text20 hold the same word, "不明" (unknown), as separate constants.
                    /// </summary>
                    public const string Text09 = "以下";
                    public const string Text10 = "以上";
                    public const string Text11 = "と同じ";
                    public const string Text12 = "と異なる";
                    public const string Text13 = "より小さい";
                    public const string Text14 = "より大きい";
                    public const string Text15 = "不明";

                    public const string Text17 = "サイズ";
                    public const string Text18 = "サイズ1";
                    public const string Text19 = "サイズ2";
                    public const string Text20 = "不明";

                    /// <summary>
                    /// Text21 to Text24 are material names. Text25 and Text26 mean high and low
                    /// pressure, and Text27 and Text28 name two duct construction methods.
                    /// </summary>
                    public const string Text21 = "円形フランジダクト(低圧) 亜鉛鉄板";
                    public const string Text22 = "薄鋼電線管用附属品";
                    public const string Text23 = "厚鋼電線管用附属品";
                    public const string Text24 = "冷媒継手(2管式)";

                    public const string Text25 = "高圧";
                    public const string Text26 = "低圧";

                    public const string Text27 = "アングル工法";
                    public const string Text28 = "共板工法";

                    /// <summary>
                    /// Format1 orders subject, value and comparison. For example "サイズ", "100" and
                    /// Text10 "以上" give "サイズが100以上", meaning size is 100 or more.
                    /// </summary>
                    public const string Format1 = "{0}が{1}{2}";
                }

                public class OptionDiffuser
                {
                    public const string Text01 = "図面表現";
                }   // public class OptionDiffuser

                public class OptionCenterLine
                {
                    public const string Text01 = "複線の表現";
                }   // public class OptionCenterLine

                public class OptionQuestionDisplay
                {
                    public const string Text01 = "禁則処理";
                }   // public class OptionQuestionDisplay

                public class OptionSingleLine
                {
                    public const string Text01 = "単線の表現";
                    /// <summary>
                    /// Text02 means times, the suffix written after a multiplier.
                    /// </summary>
                    public const string Text02 = "倍";
                }   // public class OptionSingleLine

                public class SingleLineSetting
                {
                    /// <summary>
                    /// Text01 is in file-dialog filter form, a description and a pattern split by
                    /// "|", so the dialog shows the description and lists only files with that one
                    /// extension.
                    /// </summary>
                    public const string Text01 = "単線表現ファイル (*.RebroSingleLineSetting)|*.RebroSingleLineSetting";
                    public const string Text02 = "単線表現の読み込み";
                    public const string Text03 = "単線表現";
                    public const string Text04 = "単線表現の保存";
                    /// <summary>
                    /// Text05 and Text06 put the drawing-defaults name in corner brackets.
                    /// Message01 and Message02 are the matching confirmations for loading and
                    /// saving the single-line symbol settings.
                    /// </summary>
                    public const string Text05 = "「図面の初期値」から読み込む";
                    public const string Text06 = "「図面の初期値」に保存する";
                    public const string Text07 = "単線記号の設定";
                    public const string Message01 = "単線記号の設定を「図面の初期値」から読み込みます。";
                    public const string Message02 = "単線記号の設定を「図面の初期値」に保存します。";
                    /// <summary>
                    /// Message03 breaks the line with "\r\n" between its condition and its result.
                    /// </summary>
                    public const string Message03 = "手動隠線されている場合\r\n解除すると、記号の設定が反映されます。";
                }   // public class SingleLineSetting

                public class Container
                {
                    /// <summary>
                    /// Messages about route conversion. Message21 ends in "\n", and Message22 is a
                    /// spaced arrow between an old and a new value; for example "100", Message22,
                    /// "200" gives "100 ⇒ 200".
                    /// </summary>
                    public const string Message01 = "竪管途中にあった弁類や、ダンパーなどが削除されました";

                    public const string Message02 = "経路が、補正されました";

                    public const string Message20 = "変換エラー:";

                    public const string Message21 = "高さが変わりました\n";

                    public const string Message22 = " ⇒ ";

                    public const string Message23 = "経路が、補正されました(Z方向)";

                    public const string Message24 = "経路が、補正されました(XY方向)";


                    /// <summary>
                    /// Errors for flow setting, elbow editing, joining, missing figures and missing
                    /// materials. Error11 and Error12 tell the user to add the missing refrigerant
                    /// or duct material in the material settings.
                    /// </summary>
                    public const string Error01 = "指定のルートから流れを設定できません。末端のルートを選んでください";

                    public const string Error02 = "流れを設定できません。ダクトのドン付けや、配管のサドルで取り出されたルートからは設定できません";

                    public const string Error03 = "変更するエルボが特定できません";

                    public const string Error04 = "エルボ間に削除できない要素があります";

                    public const string Error05 = "Ｓ管の長さが求められません";

                    public const string Error06 = "材料が求められません";

                    public const string Error07 = "接続できない方向に作図された為、接続できませんでした";

                    public const string Error08 = "ルートが反転するため、結合できません。";


                    public const string Error09 = "図形が登録されていません";

                    public const string Error10 = "アプリケーションエラー";

                    public const string Error11 = "指定された冷媒の材料が見つからなかったため、処理を中断しました。[材料の設定]で追加してください。";

                    public const string Error12 = "指定されたダクトの材料が見つからなかったため、処理を中断しました。[材料の設定]で追加してください。";

                    public const string Error13 = "枝の作図ができませんでした。流れ方向を確認して下さい。";

                    /// <summary>
                    /// Error14 has Error09's wording with an unclosed "(", so a detail can be
                    /// written inside the parenthesis.
                    /// </summary>
                    public const string Error14 = "図形が登録されていません(";

                    public const string Warning01 = "結合により分岐の重なった部分があります。";

                    public const string Warning02 = "結合により無理のある形状の局部が作成されました。";


                    /// <summary>
                    /// Both formats end in "ため" (because of), a reason clause that needs a sentence
                    /// after it. For example "A12" gives "[コード:A12]に相当する部材がないため", meaning because
                    /// no member matches code A12.
                    /// </summary>
                    public const string Format01 = "[コード:{0}]に相当する部材がないため";

                    public const string Format02 = "[{0}]の部材データがないため";
                }   // public class Container

                public class Diffuser
                {
                    /// <summary>
                    /// Text01 to Text04 are directions: up, down, front and back. Text05 to Text10
                    /// are air outlet kinds, and Text11 to Text20 are other terminal fittings.
                    /// Text17 leaves its parenthesis open and ends in a space, while Text18 is
                    /// closed.
                    /// </summary>
                    public const string Text01 = "上向き";
                    public const string Text02 = "下向き";
                    public const string Text03 = "手前";
                    public const string Text04 = "奥";

                    public const string Text05 = "アネモ";
                    public const string Text06 = "パン";
                    public const string Text07 = "レジスター";
                    public const string Text08 = "ラインディフューザ";
                    public const string Text09 = "ノズル";
                    public const string Text10 = "パンカールーバー";

                    public const string Text11 = "ベントキャップ";
                    public const string Text12 = "排煙口";
                    public const string Text13 = "ガラリ";
                    public const string Text14 = "テーパ型フード";
                    public const string Text15 = "箱型フード";
                    public const string Text16 = "ウェザーカバー";
                    public const string Text17 = "ボックス(内貼り ";
                    public const string Text18 = "ボックス(保温なし)";
                    public const string Text19 = "短管";
                    public const string Text20 = "ガラリチャンバー";

                    public class FormatedSize
                    {
                        /// <summary>
                        /// Text01 repeats Diffuser.Text12 as a separate constant.
                        /// </summary>
                        public const string Text01 = "排煙口";
                        public const string Text02 = "フード";
                    }   // public class FormatedSize

                    public class ToolTipMessage
                    {
                        /// <summary>
                        /// ToolTipText01 opens a parenthesis it does not close. ToolTipText02 is a
                        /// label ending in a full-width colon, ready for a processing number after
                        /// it.
                        /// </summary>
                        public const string ToolTipText01 = "(ボックス下端";
                        public const string ToolTipText02 = "加工番号：";
                    }   // public class ToolTipMessage

                }   // public class Diffuser
            }   // public class Facility

            #endregion
        }   // public class Entities
    }   // public class LanguageText
}
