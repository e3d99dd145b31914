/*
 * Holds the program's fixed Japanese user-interface text as C# string constants: part names,
 * tooltips, error and exception messages, and pieces of text that get joined together or filled
 * in. The text is grouped in nested classes by the entity, form or control it belongs to, and a
 * caller reaches a value by its full path, for example LanguageText.Entities.Facility.Duct.Text01.
 * Nothing here keeps state or runs logic. Because each value is a const, it is copied into every
 * assembly that references it at compile time, so an edited value shows up in those assemblies
 * only after they are rebuilt.
 */
namespace ValleLia
{
    public partial class LanguageText
    {
        public partial class Entities
        {
            public partial class Facility
            {
                /// <summary>
                /// Names of airflow control devices. The text itself spells out VAV (variable air
                /// volume) and CAV (constant air volume). ToolTipMessageText01 is the "processing
                /// number:" label. It ends in a full-width colon, so the number can be appended
                /// directly, for example "加工番号：" + "12" gives "加工番号：12".
                /// </summary>
                public class AirVolume
                {
                    public const string Text01 = "可変風量装置(VAV)";
                    public const string Text02 = "定風量装置(CAV)";
                    public const string ToolTipMessageText01 = "加工番号：";
                }

                /// <summary>
                /// Labels for the canvas joint part. The outer Text01 and FormatedSize.Text01 hold
                /// the same name. SizeToString.Text01 is the bracketed "size undetermined"
                /// placeholder shown instead of dimensions.
                /// </summary>
                public class Canvas
                {
                    public const string Text01 = "キャンバス継手";
                    public class FormatedSize
                    {
                        public const string Text01 = "キャンバス継手";
                    }
                    public class SizeToString
                    {
                        public const string Text01 = "[サイズ未定]";
                    }
                }

                /// <summary>
                /// Duct part names. Text01 to Text13 name rectangular right-angle junctions and
                /// branches, with qualifiers in parentheses such as hopper, rounded hopper,
                /// straight-through or circular, along with sudden and gradual contraction and
                /// expansion and plain duct. Text03 and Text13 are the sudden forms and Text04 and
                /// Text05 the gradual forms. Size tooltips use ToolTipMessageText01, a wave dash,
                /// as a range mark: "300" + "～" + "500" gives "300～500".
                /// </summary>
                public class Duct
                {
                    public const string Text01 = "長方形直角合流(ホッパー)";
                    public const string Text02 = "長方形直角合流";
                    public const string Text03 = "急縮小";
                    public const string Text04 = "漸縮小";
                    public const string Text05 = "漸拡大";
                    public const string Text06 = "ダクト";
                    public const string Text07 = "長方形直角合流(直通)";
                    public const string Text08 = "長方形直角分岐(直通)";
                    public const string Text09 = "長方形直角分岐(ホッパー)";
                    public const string Text10 = "長方形直角分岐(角丸ホッパー)";
                    public const string Text11 = "長方形直角分岐";
                    public const string Text12 = "長方形直角分岐(円形)";
                    public const string Text13 = "急拡大";
                    public const string ToolTipMessageText01 = "～";
                    public const string ToolTipMessageText02 = "加工番号：";

                    /// <summary>
                    /// Name used for a short pipe when duct items are aggregated. It matches
                    /// Pipe.Text01.
                    /// </summary>
                    public class AggregateItem
                    {
                        public const string Text01 = "短管";
                    }

                    /// <summary>
                    /// The three nested classes below each hold the bracketed "size undetermined"
                    /// placeholder under a different size-formatting name. Each one can be edited
                    /// on its own without changing the others.
                    /// </summary>
                    public class AggregateSize
                    {
                        public const string Text01 = "[サイズ未定]";
                    }

                    public class FormatedSize
                    {
                        public const string Text01 = "[サイズ未定]";
                    }

                    public class FormatedSizeReverse
                    {
                        public const string Text01 = "[サイズ未定]";
                    }
                }

                /// <summary>
                /// Duct joint names and parameter-description pieces. Text01 to Text20 are full
                /// labels, each ending in the "[サイズ未定]" suffix so it reads correctly while no size
                /// is set. Text01 and Text18 are both the elbow label. Later constants are
                /// fragments meant to be joined, and the later groups name joint types without the
                /// size suffix.
                /// </summary>
                public class DuctJoint
                {
                    public const string Text01 = "エルボ [サイズ未定]";
                    public const string Text02 = "割込み [サイズ未定]";
                    public const string Text03 = "Ｔ字分岐 [サイズ未定]";
                    public const string Text04 = "二方分岐(直立て) [サイズ未定]";
                    public const string Text05 = "二方分岐 [サイズ未定]";
                    public const string Text06 = "二方分岐(エルボ片立て) [サイズ未定]";
                    public const string Text07 = "二方分岐(Ｔ字) [サイズ未定]";
                    public const string Text08 = "二方分岐(フタマタ) [サイズ未定]";
                    public const string Text09 = "三方分岐 [サイズ未定]";
                    public const string Text10 = "ホッパー [サイズ未定]";
                    public const string Text11 = "角丸ホッパー [サイズ未定]";
                    public const string Text12 = "S管 [サイズ未定]";
                    public const string Text13 = "タイコ [サイズ未定]";
                    public const string Text14 = "ドン付け(ホッパー) [サイズ未定]";
                    public const string Text15 = "ドン付け(角丸ホッパー) [サイズ未定]";
                    public const string Text16 = "フランジ止め [サイズ未定]";
                    public const string Text17 = "金網 [サイズ未定]";
                    public const string Text18 = "エルボ [サイズ未定]";
                    public const string Text19 = "チーズ [サイズ未定]";
                    public const string Text20 = "レデューサー [サイズ未定]";

                    /// <summary>
                    /// Parameter fragments. Text21, the opening one, starts with "(" and ends with
                    /// "=". The ones that follow start with a comma and also end with "=", so each
                    /// value is placed right after its own label. Trace: "(長さ=" + "500" + ",曲率=" +
                    /// "1.5" gives "(長さ=500,曲率=1.5". The labels are length, curvature, maximum
                    /// curvature, straight part lengths 1 and 2, and "display symbol".
                    /// </summary>
                    public const string Text21 = "(長さ=";
                    public const string Text22 = ",曲率=";
                    public const string Text23 = ",曲率最大=";
                    public const string Text24 = ",直部長さ1=";
                    public const string Text25 = ",直管部長さ2=";
                    public const string Text26 = "記号の表示";

                    /// <summary>
                    /// A second opening set: Text27 starts a parameter list with "type=", and
                    /// Text29 and Text30 continue it with inner radius and outer radius. Any Text28
                    /// joined here would have to come from another declaration of the class.
                    /// </summary>
                    public const string Text27 = "(タイプ=";
                    public const string Text29 = ",内半径=";
                    public const string Text30 = ",外半径=";

                    /// <summary>
                    /// Labels that start with no comma: guide vane blade count, symbol display,
                    /// side-note size and the inlet and outlet end lengths. They end in "=" so a
                    /// value follows. Text36 to Text41 go back to the comma-first pattern for
                    /// angle, bulge, short-pipe length, direction, bulge on the thickness side and
                    /// main duct thickness.
                    /// </summary>
                    public const string Text31 = "ガイドベーンの羽根数=";
                    public const string Text32 = "記号の表示=";
                    public const string Text33 = "傍記サイズ=";
                    public const string Text34 = "端部長さ(入)=";
                    public const string Text35 = "端部長さ(出)=";
                    public const string Text36 = ",角度=";
                    public const string Text37 = ",膨らみ=";
                    public const string Text38 = ",短管長さ=";
                    public const string Text39 = ",向き=";
                    public const string Text40 = ",膨らみ(厚み側)=";
                    public const string Text41 = ",メインダクトの厚み=";

                    /// <summary>
                    /// Bend-style set. Text42 opens with "(曲率=" (curvature) and is followed by
                    /// straight pipe length, layout width and actual layout width. Example: Text42
                    /// + "1.0" + Text43 + "200" gives "(曲率=1.0,直管長さ=200".
                    /// </summary>
                    public const string Text42 = "(曲率=";
                    public const string Text43 = ",直管長さ=";
                    public const string Text44 = ",割付幅=";
                    public const string Text45 = ",割付幅実寸値=";

                    /// <summary>
                    /// Numbered variants for joints with two bends: curvature 1 and 2, inner and
                    /// outer radius 1 and 2, and actual layout widths 1 and 2. The numeral sits
                    /// just before "=", so the values must be joined in matching order.
                    /// </summary>
                    public const string Text46 = ",曲率1=";
                    public const string Text47 = ",曲率2=";
                    public const string Text48 = ",内半径1=";
                    public const string Text49 = ",外半径1=";
                    public const string Text50 = ",内半径2=";
                    public const string Text51 = ",外半径2=";
                    public const string Text52 = ",割付幅実寸1=";
                    public const string Text53 = ",割付幅実寸2=";

                    /// <summary>
                    /// Text54 is an opening fragment, as the "(" shows, and starts the list with
                    /// curvature 1. Text55 and Text56 follow with actual layout widths 1 and 2, and
                    /// Text57 adds curvature 3 for joints with a third bend.
                    /// </summary>
                    public const string Text54 = "(曲率1=";
                    public const string Text55 = ",割付幅実寸値1=";
                    public const string Text56 = ",割付幅実寸値2=";

                    public const string Text57 = ",曲率3=";

                    /// <summary>
                    /// Labels for how a branch is sized: cross-section area ratio, airflow ratio,
                    /// actual size, and "unknown" (Text61) as the fallback wording.
                    /// </summary>
                    public const string Text58 = "断面積比";
                    public const string Text59 = "風量比";
                    public const string Text60 = "実寸";
                    public const string Text61 = "不明";

                    /// <summary>
                    /// Joint type names without the size suffix. The parenthesised qualifiers
                    /// Text67 (divided flow), Text68 (straight flow), Text72 (branch), Text79 (T
                    /// shape), Text80 (one-side elbow) and Text88 (straight-through) have no
                    /// leading text. They are added after a base name: Text64 + Text67 gives
                    /// "T字分岐(分流)". Text63 to Text66, Text69 to Text71 and Text73 to Text82 pair
                    /// split (分岐) names with merge (合流) names.
                    /// </summary>
                    public const string Text62 = "突付エルボ";
                    public const string Text63 = "ベンド";
                    public const string Text64 = "T字分岐";
                    public const string Text65 = "二方分岐(直立て)";
                    public const string Text66 = "割込み分岐";
                    public const string Text67 = "(分流)";
                    public const string Text68 = "(直流)";
                    public const string Text69 = "T字合流";
                    public const string Text70 = "二方合流(直立て)";
                    public const string Text71 = "割込み合流";
                    public const string Text72 = "(枝)";
                    public const string Text73 = "二方分岐(フタマタ)";
                    public const string Text74 = "二方合流(フタマタ)";
                    public const string Text75 = "漸縮小";
                    public const string Text76 = "漸拡大";
                    public const string Text77 = "二方分岐";
                    public const string Text78 = "二方合流";
                    public const string Text79 = "(T字)";
                    public const string Text80 = "(エルボ片立て)";
                    public const string Text81 = "三方分岐";
                    public const string Text82 = "三方合流";
                    public const string Text83 = "Ｓ管";
                    public const string Text84 = "タイコ";
                    public const string Text85 = "金網";

                    /// <summary>
                    /// Names for round duct fittings: round bend, round branch and merge, round
                    /// gradual contraction and expansion. Text90 is the "(merge)" qualifier and
                    /// Text93 the bracketed size placeholder.
                    /// </summary>
                    public const string Text86 = "円形ベンド";
                    public const string Text87 = "円形分岐";
                    public const string Text88 = "(直通)";
                    public const string Text89 = "円形合流";
                    public const string Text90 = "(合流)";
                    public const string Text91 = "円形漸縮小";
                    public const string Text92 = "円形漸拡大";
                    public const string Text93 = "[サイズ未定]";

                    /// <summary>
                    /// Alignment words: Text94 means top-flat and Text95 bottom-flat. DodgeBeam
                    /// keeps the same two words in the opposite order (Text10 is 地平, Text11 is 天平),
                    /// so the two classes cannot be matched by number.
                    /// </summary>
                    public const string Text94 = "天平";
                    public const string Text95 = "地平";

                    /// <summary>
                    /// Pieces for the duct tooltip. Text01, Text03 and Text04 end with a space so
                    /// the value that follows stays apart from them: Text01 + "1.5" gives "曲率 1.5".
                    /// Text02 is the diameter sign with no space, so Text02 + "200" gives "φ200".
                    /// </summary>
                    public class ToolTipMessage
                    {
                        public const string Text01 = "曲率 ";
                        public const string Text02 = "φ";
                        public const string Text03 = "漸縮小 ";
                        public const string Text04 = "漸拡大 ";
                    }
                }

                /// <summary>
                /// Tooltips for the handles of an electrical wire: change the start lead-out angle,
                /// change the end lead-out angle, and move an edge of the wiring.
                /// </summary>
                public class ElWireOfRegularType
                {
                    public const string ToolTipText01 = "引出し角度(始点)を変更します。";
                    public const string ToolTipText02 = "引出し角度(終点)を変更します。";

                    public const string ToolTipText03 = "電気配線の辺を移動します。";
                }

                /// <summary>
                /// Gasket labels. Text03 opens a width fragment, "(幅=", so a value follows right
                /// after it, for example "(幅=" + "30" gives "(幅=30".
                /// </summary>
                public class Gasket
                {
                    public const string Text01 = "ガスケット";
                    public const string Text02 = "[サイズ未定]";
                    public const string Text03 = "(幅=";
                }

                public class Packing
                {
                    public const string Text03 = "サイズ未定";
                }

                /// <summary>
                /// Single-placeholder tooltip format. string.Format(Format01, "10, 20") gives "基準点(
                /// 10, 20 )" (reference point). Giving no argument makes string.Format throw
                /// FormatException.
                /// </summary>
                public class PartsRotatePoint
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "基準点( {0} )";
                    }
                }

                /// <summary>
                /// Pipe-family names: short pipe, round duct, spiral duct, ventilation piping,
                /// flexible duct, duct, sudden contraction and expansion, and conduit (Text17).
                /// Text10 to Text14 are "unknown" wording for name, part number, common name,
                /// material and product name. Text05 and Text15 give the size placeholder with and
                /// without brackets, so the caller picks the form by whether brackets are wanted.
                /// </summary>
                public class Pipe
                {
                    public const string Text01 = "短管";
                    public const string Text02 = "円形ダクト";
                    public const string Text03 = "スパイラルダクト";
                    public const string Text04 = "換気用配管";
                    public const string Text05 = "[サイズ未定]";
                    public const string Text06 = "急縮小";
                    public const string Text07 = "フレキシブルダクト";
                    public const string Text08 = "ダクト";
                    public const string Text09 = "急拡大";
                    public const string Text10 = "名称不明";
                    public const string Text11 = "品番不明";
                    public const string Text12 = "通称不明";
                    public const string Text13 = "材料不明";
                    public const string Text14 = "品名不明";
                    public const string Text15 = "サイズ未定";
                    public const string Text16 = "切放し";
                    public const string Text17 = "電線管";

                    public const string ToolTipText01 = "加工番号：";

                    /// <summary>
                    /// Holds the same "processing number:" label as the outer ToolTipText01, under
                    /// a separate path that can be edited on its own.
                    /// </summary>
                    public class ToolTipMessage
                    {
                        public const string ToolTipText01 = "加工番号：";
                    }

                    public class FormatedSize
                    {
                        public const string Text01 = "[サイズ未定]";
                    }

                    /// <summary>
                    /// A one-character marker meaning "not yet", used under a refrigerant size
                    /// name.
                    /// </summary>
                    public class RefrigerantSizeName
                    {
                        public const string Text01 = "未";
                    }
                }

                /// <summary>
                /// Separator labels: "not set", the part name, and the unbracketed size
                /// placeholder. FormatedSize holds the bracketed placeholder.
                /// </summary>
                public class Separator
                {
                    public const string Text01 = "未設定";
                    public const string Text02 = "セパレータ";
                    public const string Text03 = "サイズ未定";

                    public class FormatedSize
                    {
                        public const string Text01 = "[サイズ未定]";
                    }
                }

                /// <summary>
                /// Duct name for short pipes. SizeToString gives the bracketed placeholder.
                /// </summary>
                public class ShortPipe
                {
                    public const string Text03 = "ダクト";

                    public class SizeToString
                    {
                        public const string Text01 = "[サイズ未定]";
                    }
                }

                /// <summary>
                /// Sound-absorbing elbow labels. Appellation.Text01 is the whole display name with
                /// the size placeholder already in it, so nothing needs to be joined.
                /// </summary>
                public class SilentElbow
                {
                    public const string Text01 = "消音エルボ";
                    public const string Text02 = "[サイズ未定]";

                    public class Appellation
                    {
                        public const string Text01 = "消音エルボ [サイズ未定]";
                    }
                }

                /// <summary>
                /// Text01 is the short-pipe name with the thickness in parentheses.
                /// Appellation.Text01 puts the thickness first and ends with a space, so a size
                /// joined after it stays separate: "t1.6短管 " + "200" gives "t1.6短管 200".
                /// </summary>
                public class t16
                {
                    public const string Text01 = "短管(t1.6)";

                    public class Appellation
                    {
                        public const string Text01 = "t1.6短管 ";
                    }
                }

                /// <summary>
                /// Caption for the valve selection drop-down editor.
                /// </summary>
                public class DropDownValveSelectEditor
                {
                    public const string Text01 = "弁類の選択";
                }

                public class OptionDuctFlange
                {
                    public const string Text01 = "ダクト-フランジ";
                }

                /// <summary>
                /// Product description text; General.AssemblyInfo holds the same words.
                /// </summary>
                public class AssemblyInfo
                {
                    public const string Text01 = "建築設備専用ＣＡＤ";
                }

                /// <summary>
                /// Damper labels: the part name, "other", and the size placeholder.
                /// FormatedSize.Text01 is the "material abbreviation" label, and its Text02 repeats
                /// the placeholder.
                /// </summary>
                public class Damper
                {
                    public const string Text01 = "ダンパー";
                    public const string Text02 = "その他";
                    public const string Text03 = "[サイズ未定]";

                    public const string ToolTipMessageText01 = "加工番号：";

                    public class FormatedSize
                    {
                        public const string Text01 = "材料の略号";
                        public const string Text02 = "[サイズ未定]";
                    }
                }

                /// <summary>
                /// Beam-dodge labels. Text02 opens a parameter list with total length, and the
                /// comma-led fragments add straight length, centre offset, curvature, maximum
                /// curvature, straight width and height, and symbol display. Text02 to Text06 end
                /// in "=", but Text07 to Text09 do not, so the caller must add any separator.
                /// ToolTipMessageText01 opens a "(top of ..." fragment.
                /// </summary>
                public class DodgeBeam
                {
                    public const string Text01 = "梁巻き";
                    public const string Text02 = "(全長=";
                    public const string Text03 = ",直部長さ=";
                    public const string Text04 = ",芯ずれ=";
                    public const string Text05 = ",曲率=";
                    public const string Text06 = ",曲率最大=";
                    public const string Text07 = ",直部幅";
                    public const string Text08 = ",直部高さ";
                    public const string Text09 = ",記号の表示";
                    public const string Text10 = "地平";
                    public const string Text11 = "天平";

                    public const string ToolTipMessageText01 = "(天端 ";
                    public const string ToolTipMessageText02 = "加工番号：";

                    public class Appellation
                    {
                        public const string Text01 = "梁巻き [サイズ未定]";
                    }
                }

                /// <summary>
                /// Range mark for electrical rack tooltips, the same wave dash as
                /// Duct.ToolTipMessageText01.
                /// </summary>
                public class ElRack
                {
                    public const string ToolTipMessageText01 = "～";
                }

                public class Cell
                {
                    public const string Text02 = "インバート桝";
                }

                /// <summary>
                /// Valve direction words: upward, downward, near side, far side. Text05 is the
                /// unbracketed size placeholder, and the nested classes give the bracketed one
                /// along with material-abbreviation and part-number labels.
                /// </summary>
                public class Valve
                {
                    public const string Text01 = "上向き";
                    public const string Text02 = "下向き";
                    public const string Text03 = "手前";
                    public const string Text04 = "奥";
                    public const string Text05 = "サイズ未定";

                    public class PartsItemName
                    {
                        public const string Text01 = "[サイズ未定]";
                    }

                    public class FormatedSize
                    {
                        public const string Text01 = "材料の略号";
                        public const string Text02 = "品番";
                        public const string Text03 = "[サイズ未定]";
                    }

                    public class ToolTipMessage
                    {
                        public const string Text01 = "加工番号：";
                    }
                }

                /// <summary>
                /// Placement words for straight electrical racks: on top, below, near side, far
                /// side. Text03 and Text04 match Valve.Text03 and Text04.
                /// </summary>
                public class ElRackStraight
                {
                    public const string Text01 = "上置き";
                    public const string Text02 = "下置き";
                    public const string Text03 = "手前";
                    public const string Text04 = "奥";
                }

                /// <summary>
                /// Shared facility text. Text01 is a "destination:" label with a full-width colon.
                /// Text02 to Text05 name pipe-end work (flaring, grooving, expanding, threading),
                /// and Text06 means cut off, the same as Pipe.Text16.
                /// </summary>
                public class FacilityEntity
                {
                    public const string Text01 = "行き先：";
                    public const string Text02 = "管端つば出し加工";
                    public const string Text03 = "溝加工";
                    public const string Text04 = "拡管加工";
                    public const string Text05 = "ねじ切り加工";
                    public const string Text06 = "切放し";

                    /// <summary>
                    /// Message saying that numbering is cleared because the same system number is
                    /// in use on another pipe.
                    /// </summary>
                    public const string Error01 = "同じ系統番号を他の管でも使用しているため、ナンバリングをクリアします。";

                    public class GetUnfixedSizeText
                    {
                        public const string Text01 = "サイズ未定";
                    }
                }


                /// <summary>
                /// Free joint labels: the size placeholder and the tooltip's processing-number
                /// label.
                /// </summary>
                public class FreeJoint
                {
                    public const string Text01 = "サイズ未定";

                    public class ToolTipMessage
                    {
                        public const string Text01 = "加工番号：";
                    }
                }


                /// <summary>
                /// Validation messages, each stating that a dimension must be greater than zero:
                /// diameter, vertical and horizontal diameter, vertical and horizontal length, and
                /// circumscribed-circle diameter. A value of 0 is rejected by this wording, not
                /// only negative values.
                /// </summary>
                public class MachineNumberLinked
                {
                    public const string Text01 = "直径に0以下の数値は指定できません";
                    public const string Text02 = "縦直径に0以下の数値は指定できません";
                    public const string Text03 = "横直径に0以下の数値は指定できません";
                    public const string Text04 = "縦の長さに0以下の数値は指定できません";
                    public const string Text05 = "横の長さに0以下の数値は指定できません";
                    public const string Text06 = "外接円の直径に0以下の数値は指定できません";
                }

                /// <summary>
                /// Pipe bend size placeholder in both forms: Text01 in brackets, Text02 without.
                /// </summary>
                public class PipeBend
                {
                    public const string Text01 = "[サイズ未定]";
                    public const string Text02 = "サイズ未定";
                }

                /// <summary>
                /// Format with one placeholder inside full-width parentheses, saying that
                /// information for the named item could not be read correctly.
                /// string.Format(Format01, "A") gives "（A）の情報が正しく取得できません。". UserPart.Format01 is
                /// the same text.
                /// </summary>
                public class Stem
                {
                    public const string Format01 = "（{0}）の情報が正しく取得できません。";
                }

                public class UserPart
                {
                    public const string Format01 = "（{0}）の情報が正しく取得できません。";
                }

                public class PartsSubSetAssemblyFile
                {
                    public const string Text01 = "備考";
                }

                /// <summary>
                /// Column labels for the refrigerant size symbol, plain and circled.
                /// </summary>
                public class RouteInfomationText
                {
                    public const string Text01 = "冷媒サイズ記号";
                    public const string Text02 = "冷媒サイズ記号(円)";
                }
                /// <summary>
                /// Marker put after a value that was set automatically.
                /// </summary>
                public class StandPipeLance
                {
                    public const string Text01 = "(自動)";
                }
            }

            /// <summary>
            /// Text for general drawing objects: steel, plates, charts, diffuser lists, search
            /// tooltips and shape validation.
            /// </summary>
            public class General
            {
                public class AssemblyInfo
                {
                    public const string Text01 = "建築設備専用ＣＡＤ";
                }

                /// <summary>
                /// Steel settings: the steel caption, the settings title and "edit size". Error01
                /// rejects a size that already exists. Error02 says sizes defined by the system
                /// cannot be deleted.
                /// </summary>
                public class OptionSteel
                {
                    public const string Text01 = "鋼材";
                    public const string Text02 = "鋼材の設定";
                    public const string Text03 = "サイズの編集";

                    public const string Error01 = "すでに同じサイズが定義されています。";
                    public const string Error02 = "システムで定義されたサイズは削除できません。";
                }

                /// <summary>
                /// Field labels for adding a steel size. Text01 to Text04 pair section names with
                /// symbols (web height H, flange width B, web thickness t1, flange thickness t2),
                /// and Text05 to Text11 are "サイズ" plus a symbol. ErrorFormat01 reports a zero
                /// field: string.Format(ErrorFormat01, Text09) gives "サイズ Hに0が設定されています。".
                /// </summary>
                public class OptionSteelAdd
                {
                    public const string Text01 = "ウェブ高さ H";
                    public const string Text02 = "フランジ幅 B";
                    public const string Text03 = "ウェブ厚 t1";
                    public const string Text04 = "フランジ厚 t2";
                    public const string Text05 = "サイズ A";
                    public const string Text06 = "サイズ B";
                    public const string Text07 = "サイズ t1";
                    public const string Text08 = "サイズ t2";
                    public const string Text09 = "サイズ H";
                    public const string Text10 = "サイズ t";
                    public const string Text11 = "サイズ D";
                    public const string Text12 = "鋼材の設定";
                    public const string Error01 = "すでに同じサイズが定義されています。";
                    public const string ErrorFormat01 = "{0}に0が設定されています。";
                }


                /// <summary>
                /// Section-type names for the steel option pages: H-beam, angle, channel, T-beam,
                /// I-beam, square pipe, square bar, round bar, flat bar, and plate.
                /// </summary>
                public class OptionSteelH
                {
                    public const string Text01 = "H 形鋼";
                }

                public class OptionSteelL
                {
                    public const string Text01 = "山形鋼";
                }

                public class OptionSteelC
                {
                    public const string Text01 = "溝形鋼";
                }

                public class OptionSteelT
                {
                    public const string Text01 = "T 形鋼";
                }

                public class OptionSteelI
                {
                    public const string Text01 = "I 形鋼";
                }

                public class OptionSteelO
                {
                    public const string Text01 = "角パイプ";
                }

                public class OptionSteelCube
                {
                    public const string Text01 = "角鋼";
                }

                public class OptionSteelCylinder
                {
                    public const string Text01 = "丸鋼";
                }

                public class OptionSteelFlat
                {
                    public const string Text01 = "平鋼";
                }

                public class OptionPlate
                {
                    public const string Text01 = "プレート";
                }

                /// <summary>
                /// Chart resize tooltips: row height, column width, and both together.
                /// </summary>
                public class Chart
                {
                    public const string ToolTipText01 = "行の高さを変更します。";
                    public const string ToolTipText02 = "列の幅を変更します。";
                    public const string ToolTipText03 = "列の幅と行の高さを変更します。";
                }

                /// <summary>
                /// Diffuser list headers: room name, fixture name and airflow. Text01 and Text03
                /// have an ideographic full-width space between their two characters. Format01 and
                /// Format02 give the inner or outer lining thickness in millimetres:
                /// string.Format(Format01, 25) gives "(内貼り 25mm)".
                /// </summary>
                public class DiffuserList1
                {
                    public const string Text01 = "室　名";
                    public const string Text02 = "器具名";
                    public const string Text03 = "風　量";
                    public const string Text04 = "ボックス";
                    public const string Text05 = "(保温なし)";
                    public const string Format01 = "(内貼り {0}mm)";
                    public const string Format02 = "(外貼り {0}mm)";
                }

                /// <summary>
                /// Diffuser list formats that put the lining note after a name. Format01 has only
                /// {0}. Format02 and Format03 need two arguments: string.Format(Format02, "ボックス",
                /// 25) gives "ボックス (内貼り 25mm)". Leaving out the second argument makes string.Format
                /// throw FormatException.
                /// </summary>
                public class DiffuserList2
                {
                    public const string Text01 = "ボックス";
                    public const string Format01 = "{0} (保温なし)";
                    public const string Format02 = "{0} (内貼り {1}mm)";
                    public const string Format03 = "{0} (外貼り {1}mm)";
                }

                public class Bracket
                {
                    public const string Text01 = "山形鋼";
                    public const string Text02 = "溝形鋼";
                    public const string Text03 = "平鋼";
                }

                /// <summary>
                /// Tooltips for a connecting port: the reference point in Format01 and the
                /// direction vector in Format02, each filled from {0}.
                /// </summary>
                public class ConnectingPort
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "基準点( {0} )";
                        public const string Format02 = "ベクトル( {0} )";
                    }
                }

                /// <summary>
                /// Error saying that a cross-shaped temporary line cannot be partly deleted.
                /// </summary>
                public class InterimLine
                {
                    public const string Error01 = "十字形の仮線は部分削除できません。";
                }

                public class PartsCenterPoint
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "基準点( {0} )";
                    }
                }

                public class PartsParametricPoint
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "基準点( {0} )";
                    }
                }

                /// <summary>
                /// Two-line tooltip. The "\n" splits the centre from the radii. {1:g} and {2:g} use
                /// general numeric format, so trailing zeros are dropped: center "0, 0" with radii
                /// 3.50 and 2.0 gives "中心( 0, 0 )" then "半径( 3.5, 2 )".
                /// </summary>
                public class PartsSearchEllipseArc
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "中心( {0} )\n半径( {1:g}, {2:g} )";
                    }
                }

                /// <summary>
                /// Line tooltip with start {0} and end {1}. string.Format(Format01, "0, 0", "10,
                /// 5") gives "線( 0, 0 ) - ( 10, 5 )".
                /// </summary>
                public class PartsSearchLine
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "線( {0} ) - ( {1} )";
                    }
                }

                public class PartsSearchPoint
                {
                    public class ToolTipMessage
                    {
                        public const string Format01 = "基準点( {0} )";
                    }
                }

                /// <summary>
                /// Plate names: gusset plate, square rib plate, triangular rib plate.
                /// </summary>
                public class Plate
                {
                    public const string Text01 = "ガセットプレート";
                    public const string Text02 = "リブプレート(四角)";
                    public const string Text03 = "リブプレート(三角)";
                }

                /// <summary>
                /// Display names for each steel shape. The ToolTipText01 entries all say "change
                /// the end angle". SteelOfCType also holds the same words as Text02.
                /// </summary>
                public class SteelOfCubeType
                {
                    public const string Text01 = "角鋼";
                }

                public class SteelOfCylinderType
                {
                    public const string Text01 = "丸鋼";
                }

                public class SteelOfFlatType
                {
                    public const string Text01 = "平鋼";

                    public const string ToolTipText01 = "端部の角度を変更します。";
                }

                public class SteelOfIType
                {
                    public const string Text01 = "I形鋼";
                }

                public class SteelOfTType
                {
                    public const string Text01 = "T形鋼";
                }

                public class SteelOfCType
                {
                    public const string Text01 = "溝形鋼";
                    public const string Text02 = "端部の角度を変更します。";

                    public const string ToolTipText01 = "端部の角度を変更します。";
                }

                public class SteelOfHType
                {
                    public const string Text01 = "H形鋼";

                    public const string ToolTipText01 = "端部の角度を変更します。";
                }

                public class SteelOfLType
                {
                    public const string Text01 = "山形鋼";

                    public const string ToolTipText01 = "端部の角度を変更します。";
                }

                public class SteelOfOType
                {
                    public const string Text01 = "角パイプ";
                    public const string ToolTipText01 = "端部の角度を変更します。";
                }

                /// <summary>
                /// Sample text of three lines, each starting with a space and mixing kana and
                /// kanji, digits and Latin letters, so changes in alignment are visible across
                /// scripts.
                /// </summary>
                public class DropDownTextAlignment
                {
                    public const string Text01 = " サンプルテキスト\n 12345\n This text is sample";
                }

                /// <summary>
                /// The nine alignment choices: left, centre, right, top, bottom, top-left,
                /// top-right, bottom-left, bottom-right.
                /// </summary>
                public class DropDownTextAlignmentEditor
                {
                    public const string Text01 = "左";
                    public const string Text02 = "中央";
                    public const string Text03 = "右";
                    public const string Text04 = "上";
                    public const string Text05 = "下";
                    public const string Text06 = "左上";
                    public const string Text07 = "右上";
                    public const string Text08 = "左下";
                    public const string Text09 = "右下";
                }

                /// <summary>
                /// Validation wording that sets the valid straight-part length as 0 up to, but not
                /// including, the height. With a height of 100, 0 is allowed and 100 is rejected.
                /// </summary>
                public class EllipsoidHalf
                {
                    public const string Text01 = "直部長さに0未満の数値は指定できません";
                    public const string Text02 = "直部長さに高さ以上の数値は指定できません";
                }

                /// <summary>
                /// Validation messages saying a rectangle's width and length must each be greater
                /// than zero.
                /// </summary>
                public class Luminaire
                {
                    public const string Text01 = "矩形の幅に0以下の数値は指定できません";
                    public const string Text02 = "矩形の縦に0以下の数値は指定できません";
                }

                /// <summary>
                /// Chamfer validation wording: the chamfer may be 0, but it may not be negative or
                /// reach half of either side. For a 200 by 120 octagon, the second message applies
                /// from 60 upward.
                /// </summary>
                public class OctagonPrism
                {
                    public const string Text01 = "面取りに0未満の数値は指定できません";
                    public const string Text02 = "面取りに縦または横の1/2以上の数値は指定できません";
                }

                /// <summary>
                /// Two halves that surround a shape name in corner brackets: Error01 + "X" +
                /// Error02 gives "特殊形状に変換できません。" on one line, then "「X」", then a trailing newline.
                /// </summary>
                public class SpecialShape
                {
                    public const string Error01 = "特殊形状に変換できません。\n「";
                    public const string Error02 = "」\n";
                }

                /// <summary>
                /// Bezier control point label with one placeholder, for example "制御点(3)".
                /// </summary>
                public class Bezier
                {
                    public const string Format01 = "制御点({0})";
                }
            }
            /// <summary>
            /// Exception wording for facility item collections and size accessors.
            /// </summary>
            public class FacilityItems
            {
                public class ChainedItems
                {
                    /// <summary>
                    /// Message for an attempt to add an item whose No is 0 to ChainedItems. The
                    /// identifiers are kept in English inside the Japanese sentence.
                    /// </summary>
                    public const string ExceptionError01 = "ChainedItemsにNo==0のアイテムが追加されようとしました";
                }

                /// <summary>
                /// Size accessor messages. In each nested class ExceptionError01 or
                /// ExceptionErrorFormat01 is the read ("取得") wording and the 02 member is the write
                /// ("設定") wording. Inside, MillimeterInside and Outside take no arguments. Every
                /// other class uses one {0} placeholder that comes before "ではないサイズで" (with a size
                /// that is not...).
                /// </summary>
                public class Size
                {
                    public class Inside
                    {
                        public const string ExceptionError01 = "配管ではないサイズで内径サイズを取得しようとしました";
                        public const string ExceptionError02 = "配管ではないサイズで内径サイズを設定しようとしました";
                    }

                    public class MillimeterInside
                    {
                        public const string ExceptionError01 = "配管、円形ダクトではないサイズで内径サイズを取得しようとしました";
                    }

                    public class Outside
                    {
                        public const string ExceptionError01 = "配管ではないサイズで外径サイズを取得しようとしました";
                        public const string ExceptionError02 = "配管ではないサイズで外径サイズを設定しようとしました";
                    }

                    /// <summary>
                    /// Width and height messages for rectangular ducts.
                    /// string.Format(ExceptionErrorFormat01, "X") gives "Xではないサイズでダクト幅を取得しようとしました".
                    /// H2 uses the same wording as H, so these messages do not show which of the
                    /// two was accessed.
                    /// </summary>
                    public class W
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズでダクト幅を取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズでダクト幅を設定しようとしました";
                    }

                    public class H
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズでダクト高さを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズでダクト高さを設定しようとしました";
                    }

                    public class H2
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズでダクト高さを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズでダクト高さを設定しようとしました";
                    }

                    public class Diameter
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで口径を取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで口径を設定しようとしました";
                    }

                    /// <summary>
                    /// Refrigerant pipe messages: the W classes mention width and the H classes
                    /// mention thickness, for the 2 and 3 variants alike.
                    /// </summary>
                    public class RefrigerantPipe2W
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで幅のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで幅のサイズを設定しようとしました";
                    }

                    public class RefrigerantPipe2H
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで厚みのサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで厚みのサイズを設定しようとしました";
                    }

                    public class RefrigerantPipe3W
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで幅のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで幅のサイズを設定しようとしました";
                    }

                    public class RefrigerantPipe3H
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで厚みのサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで厚みのサイズを設定しようとしました";
                    }

                    /// <summary>
                    /// Gas and liquid pipe messages. Inside and Outside classes use the same
                    /// wording, and the Gas2 pair names the discharge gas pipe.
                    /// </summary>
                    public class GasInside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズでガス管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズでガス管のサイズを設定しようとしました";
                    }

                    public class GasOutside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズでガス管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズでガス管のサイズを設定しようとしました";
                    }

                    public class LiquidInside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで液管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで液管のサイズを設定しようとしました";
                    }

                    public class LiquidOutside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで液管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで液管のサイズを設定しようとしました";
                    }

                    public class Gas2Inside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで吹出ガス管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで吹出ガス管のサイズを設定しようとしました";
                    }

                    public class Gas2Outside
                    {
                        public const string ExceptionErrorFormat01 = "{0}ではないサイズで吹出ガス管のサイズを取得しようとしました";
                        public const string ExceptionErrorFormat02 = "{0}ではないサイズで吹出ガス管のサイズを設定しようとしました";
                    }
                }
            }
        }

        public partial class Forms
        {
            /// <summary>
            /// Form control captions. Cut, Copy and Paste match Controls.TextBox. HigherHeight,
            /// CenterHeight and LowerHeight are top, centre and bottom height, and HeightText means
            /// "same as main pipe". Format01 is a complete parenthetical: string.Format(Format01,
            /// 3) gives "( どの縮尺でも 3mmの大きさで表示 )". Format02 starts with "で" and has only a closing
            /// parenthesis, so it has to follow text that supplies the opening one.
            /// </summary>
            public class Controls
            {
                public const string Radius = "半径";
                public const string Diameter = "直径";
                public const string Cut = "切り取り";
                public const string Copy = "コピー";
                public const string Paste = "貼り付け";
                public const string HeightText = "メイン管と同じ";
                public const string HigherHeight = "天端高さ";
                public const string CenterHeight = "中心高さ";
                public const string LowerHeight = "下端高さ";
                public const string Font = "フォント";
                public const string Size = "サイズ";
                public const string Ratio = "縦横比";
                public const string DeleteAll = "すべて削除";
                public const string Duct4 = "ダクト4";
                public const string Warikomi = "割込み";
                public const string Dontsuke = "ドン付け";
                public const string Text01 = "今から作図するビュー";
                public const string Text02 = "Ｘ方向";
                public const string Text03 = "Ｙ方向";
                public const string Format01 = "( どの縮尺でも {0}mmの大きさで表示 )";
                public const string Format02 = "で {0}mmの大きさで表示 )";

                /// <summary>
                /// Start point and end point labels for the balloon button on the architectural
                /// base line.
                /// </summary>
                public class ArchiBaseLineBalloonButton
                {
                    public const string Text01 = "始点";
                    public const string Text02 = "終点";
                }

                /// <summary>
                /// Colour palette labels: "no colour" for the zero entry and "other colours" for
                /// the extra box.
                /// </summary>
                public class RGBColorPalette
                {
                    public const string PaletteZeroText01 = "色なし";
                    public const string OtherBoxColorText01 = "その他の色";
                }

                public class TextBox
                {
                    public const string Text01 = "切り取り";
                    public const string Text02 = "コピー";
                    public const string Text03 = "貼り付け";
                }

                /// <summary>
                /// Excel export captions: the save-file dialog title and the output command.
                /// </summary>
                public class ExcelReportCtrl
                {
                    public const string Text01 = "Excelファイルの保存";
                    public const string Text02 = "Excel出力";
                }

                public class SpotPartsTreeView
                {
                    /// <summary>
                    /// Verbatim strings, so each backslash is kept as it is. Each value begins with
                    /// a separator and then one or two folder names, so it reads as a subpath to be
                    /// joined after a base folder.
                    /// </summary>
                    public const string Text01 = @"\ダクト材料\ネック";
                    public const string Text02 = @"\換気用配管部材";
                    public const string Text03 = @"\フレキベンド";
                }
            }
        }
    }
}
