/*
 * Fixed Japanese texts, nested under LanguageText, for fabrication totals, size formats, parts
 * subset names, and chamber, duct, damper, wiring, machine, joint and numbering labels. Format
 * constants use composite format slots such as {0}; the plain Text constants are labels and
 * suffixes.
 */
namespace ValleLia.Entities.Facility
{
    public partial class LanguageText
    {
        /// <summary>
        /// Names for a fabrication total, a unit drawing, a group and a single item.
        /// </summary>
        public class YFabricateData
        {
            public const string Text01 = "加工集計";
            public const string Text02 = "ユニット図";
            public const string Text03 = "グループ";
            public const string Text04 = "単品";
        }

        public class FacilityItemsSize
        {
            /// <summary>
            /// Two sizes joined by ×: 300 and 200 give 300×200.
            /// </summary>
            public const string Format01 = "{0}×{1}";
            /// <summary>
            /// Diameters with φ after each: 100 and 50 give 100φ×50φ; Format03 adds a third
            /// diameter.
            /// </summary>
            public const string Format02 = "{0}φ×{1}φ";
            public const string Format03 = "{0}φ×{1}φ×{2}φ";
        }

        public class PartsSubSet
        {
            /// <summary>
            /// Parts subset names start with a 45° elbow, other, steel pipe and cardboard, followed
            /// by duct materials, electrical items and cardboard duct shapes.
            /// </summary>
            public const string Text01 = "45°エルボ";
            public const string Text32 = "その他";
            public const string Text33 = "鋼管";
            public const string Text34 = "ダンボール";

            /// <summary>
            /// Duct sheet materials: galvanized, stainless, aluminium-zinc coated and PVC-lined
            /// steel sheet, and cardboard duct.
            /// </summary>
            public const string DuctMaterialName1 = "亜鉛鉄板";
            public const string DuctMaterialName2 = "ステンレス鋼板";
            public const string DuctMaterialName3 = "ガルバリウム鋼板";
            public const string DuctMaterialName4 = "塩ビライニング鋼板";
            public const string DuctMaterialName5 = "ダンボールダクト";

            /// <summary>
            /// Electrical item names, from cable rack and cable duct through thin and thick steel
            /// conduit, flexible conduit, wiring and fixtures, to conduit fittings, bends and
            /// cable.
            /// </summary>
            public const string ElName01 = "ケーブルラック";
            public const string ElName02 = "ケーブルダクト";
            public const string ElName03 = "レースウェイ";
            public const string ElName04 = "バスダクト";
            public const string ElName05 = "薄鋼電線管";
            public const string ElName06 = "厚鋼電線管";
            public const string ElName07 = "電気可とう管";
            public const string ElName08 = "配線";
            public const string ElName09 = "器具";
            public const string ElName10 = "薄鋼電線管用附属品";
            public const string ElName11 = "厚鋼電線管用附属品";
            public const string ElName12 = "電気ベンド";
            public const string ElName13 = "ケーブル";

            /// <summary>
            /// Cardboard duct by cross-section: rectangular, hexagonal, octagonal and twelve-sided.
            /// </summary>
            public const string CardboardDuctName1 = "ダンボールダクト(矩形)";
            public const string CardboardDuctName2 = "ダンボールダクト(六角形)";
            public const string CardboardDuctName3 = "ダンボールダクト(八角形)";
            public const string CardboardDuctName4 = "ダンボールダクト(十二角形)";
        }

        public class Chamber
        {
            /// <summary>
            /// Chamber texts: a tracker tip for moving the midpoint, names of chamber, paddle plate
            /// and box with inner lining, and lining and insulation words.
            /// </summary>
            public const string Text01 = "中点の位置を変更します。";
            public const string Text02 = "チャンバー(内貼り)";
            public const string Text03 = "羽子板(内貼り)";
            public const string Text04 = "ボックス(内貼り)";
            public const string Text05 = "ボックス";
            /// <summary>
            /// Text06 and Text07 begin with an opening parenthesis and end with a space; no closing
            /// parenthesis is part of them. Text11 and Text12 are the same words without the
            /// parenthesis.
            /// </summary>
            public const string Text06 = "(外貼り ";
            public const string Text07 = "(内貼り ";
            public const string Text08 = "(保温なし)";
            public const string Text09 = "BSユニット";
            public const string Text10 = "分流コントローラー";
            public const string Text11 = "外貼り ";
            public const string Text12 = "内貼り ";
            public const string Text13 = "保温なし";

            public const string Text14 = "切り欠き";

            /// <summary>
            /// Dimension formats with a letter after each value: FormatLWH with 500, 300 and 200
            /// gives 500L×300W×200H.
            /// </summary>
            public const string FormatWL = "{0}W×{1}L";
            public const string FormatWH = "{0}W×{1}H";
            public const string FormatLH = "{0}L×{1}H";
            public const string FormatLWH = "{0}L×{1}W×{2}H";

            /// <summary>
            /// Prefixes ending in a space, to be set before a size text.
            /// </summary>
            public class FormatedSize
            {
                public const string Text01 = "ボックス ";
                public const string Text02 = "冷媒ヘッダー ";
                public const string Text03 = "羽子板 ";
                public const string Text04 = "チャンバー ";
            }

            public class ToolTipMessage
            {
                public const string ToolTipText01 = "保温";
            }

            public class PartsSubSetCode
            {
                public const string Text01 = "冷媒ヘッダー";
                public const string Text02 = "チャンバー";
            }

            public class UnitName
            {
                /// <summary>
                /// Uses full-width letters, while Chamber.Text09 uses half-width BS, so the two
                /// strings are not equal; Text02 likewise has a trailing space that Text10 lacks.
                /// </summary>
                public const string Text01 = "ＢＳユニット";
                public const string Text02 = "分流コントローラー ";
            }
        }

        public class Duct
        {
            /// <summary>
            /// Wraps the size before contraction in parentheses; DuctJoint.FormatBeforeContract has
            /// the same text.
            /// </summary>
            public const string FormatBeforeContract = "縮小前({0})";
        }

        public class DuctJoint
        {
            /// <summary>
            /// Text96 and Text97 label abrupt contraction and abrupt expansion.
            /// </summary>
            public const string Text96 = "急縮小";
            public const string Text97 = "急拡大";
            public const string Text98 = "芯平";

            /// <summary>
            /// Angle and radius: 45 and 150 give 45° R=150.
            /// </summary>
            public const string FormatAngleRadius = "{0}° R={1}";
            public const string FormatBeforeContract = "縮小前({0})";
        }

        public class Damper
        {
            /// <summary>
            /// Single-blade, parallel-blade and opposed-blade dampers, each at θ=0°.
            /// </summary>
            public const string Text01 = "1枚羽根 θ=0°";
            public const string Text02 = "平行翼 θ=0°";
            public const string Text03 = "対向翼 θ=0°";

            public const string TextLeft = "左";
            public const string TextRight = "右";
        }

        public class RectJoint
        {
            public const string Text01 = "偏心距離";
        }

        public class ElectricWire
        {
            public const string Text01 = "電気配線の辺を移動します。";
            public const string Text02 = "[盤名称未設定]";
            public const string Text03 = "[回路番号未設定]";
            public const string Text04 = "未設定";
            public const string Text05 = "[未設定]";

            /// <summary>
            /// Each format takes one slot naming the part of the wire being moved, added or
            /// deleted.
            /// </summary>
            public const string Format01 = "電気配線の{0}を移動します。";
            public const string Format02 = "電気配線の{0}を追加します。";
            public const string Format03 = "電気配線の{0}を削除します。";

            public const string TrackerOffset = "電気配線のずれ距離を変更します。";
        }

        public class Machine
        {
            public const string Text01 = "全ねじボルト";
            public const string Text02 = "山形鋼";
            public const string Text03 = "溝形鋼";
            public const string Text04 = "平鋼";
            /// <summary>
            /// Rise, drop and pass-through labels.
            /// </summary>
            public const string Text05 = "立上り";
            public const string Text06 = "引下げ";
            public const string Text07 = "素通し";
            public const string Text08 = "[機器番号未設定]";
            public const string Text09 = "[回路番号未設定]";
            public const string Text10 = "[点滅区分未設定]";

            /// <summary>
            /// The wave dash joins a height range, as ElectricWireHeightSymbol.ToolTipMessage also
            /// does with a literal.
            /// </summary>
            public const string ToolTipMessageText01 = "～";
            public const string ToolTipTracker01 = "高さを変更します。";
        }

        public class ShortPipe
        {
            public const string Text01 = "内フランジ";
        }

        public class Joint
        {
            /// <summary>
            /// Round bend, branch, merge, reducer, expander, S pipe and cross variants, with
            /// parenthesised suffixes Text03, Text04 and Text06 for branched, straight-through and
            /// merged flow.
            /// </summary>
            public const string Text01 = "円形ベンド";
            public const string Text02 = "円形分岐";
            public const string Text03 = "(分流)";
            public const string Text04 = "(直通)";
            public const string Text05 = "円形合流";
            public const string Text06 = "(合流)";
            public const string Text07 = "円形漸縮小";
            public const string Text08 = "円形漸拡大";
            public const string Text09 = "Ｓ管";
            public const string Text10 = "円形分岐(クロス)";
            public const string Text11 = "円形合流(クロス)";
            public const string Text12 = "C(水抜き穴)";
            public const string Text22 = "サイズ未定";

            public class PartsItemName
            {
                public const string Text01 = "[サイズ未定]";
            }

            public class ToolTipMessage
            {
                public const string Text01 = "加工番号：";
            }
        }

        public class RouteInfomationText
        {
            /// <summary>
            /// Route information labels: size, old size, fabrication name and number, unit name and
            /// number.
            /// </summary>
            public const string Text01 = "サイズ";
            public const string Text02 = "サイズ(旧)";
            public const string Text03 = "加工名";
            public const string Text04 = "加工番号";
            public const string Text05 = "ユニット名";
            public const string Text06 = "ユニット番号";

            public const string ToolTipTracker01 = "添字の位置を変更します。";
            public const string ToolTipTracker02 = "添字を削除します。";
        }

        public class FabricateNumbering
        {
            /// <summary>
            /// Number labels end in a full-width colon so the number can follow directly.
            /// </summary>
            public const string Unit = "ユニット番号：";
            public const string Fabricate = "加工番号：";
            public const string Individual = "単品番号：";
            public const string Prefab = "プレハブ番号：";
        }

        public class StandPipeLance
        {
            /// <summary>
            /// One slot for the minimum length a stand pipe symbol accepts.
            /// </summary>
            public const string Format01 = "竪管記号の長さに{0}未満の数値は指定できません。";
        }
    }
}
