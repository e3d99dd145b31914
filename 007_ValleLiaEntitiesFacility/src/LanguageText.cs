/*
 * Fixed Japanese texts for machine foundations, diffuser dimensions, support steel and
 * accessories, steel plates, silencers and linked stem properties, each group a class nested in
 * LanguageText.
 */
namespace ValleLia.Entities.Facility
{
    public partial class LanguageText
    {
        public class MachineFoundation
        {
            public const string Text01 = "機械基礎";
        }

        public class Diffuser
        {
            /// <summary>
            /// Each label pairs a dimension letter with its meaning, such as W for width and L for
            /// the height of the cut part.
            /// </summary>
            public const string Text01 = "W(幅)";
            public const string Text02 = "H(高さ)";
            public const string Text03 = "D(厚み)";
            public const string Text04 = "L(カット部の高さ)";
            public const string Text05 = "W2(外枠の幅)";
            public const string Text06 = "H2(外枠の高さ)";
        }

        public class Support
        {
            /// <summary>
            /// Steel section names: angle, channel, lipped channel, H-section and flat steel, plus
            /// two further section names.
            /// </summary>
            public const string SteelOfLType = "山形鋼";
            public const string SteelOfCType = "溝形鋼";
            public const string SteelOfLipType = "リップ溝形鋼";
            public const string SteelOfHType = "H形鋼";
            public const string SteelOfFlatType = "平鋼";
            public const string SteelOfDactorType = "ダクター";
            public const string SteelOfBolt = "全ねじボルト";

            public const string SteadyRestUnit = "セット";
            public const string SteadyRestForHanger = "ハンガー振止め金具";
            public const string SteadyRestForAirConditioningEquipment = "空調機器振止め金具";

            /// <summary>
            /// Direction words: right, left, front and back.
            /// </summary>
            public const string DirectionRight = "右";
            public const string DirectionLeft = "左";
            public const string DirectionFront = "手前";
            public const string DirectionBack = "奥";

            /// <summary>
            /// Reported for a size not found in the selection table; ReselectionError01 heads a
            /// list of materials that could not be reselected.
            /// </summary>
            public const string Error01 = "選定表に存在しないサイズです";

            public const string ReselectionError01 = "次の材料は再選定できませんでした。";

            public const string AggregateNoteForHanger = "長さ";
        }

        public class SteelPlate
        {
            public const string Text01 = "ガセットプレート";
            public const string Text02 = "リブプレート(四角)";
            public const string Text03 = "リブプレート(三角)";
        }

        public class Silencer
        {
            public const string Text01 = "消音器";
            public const string Text02 = "[サイズ未定]";

            public class Appellation
            {
                /// <summary>
                /// Combines Silencer.Text01 and Text02 with a space between them.
                /// </summary>
                public const string Text01 = "消音器 [サイズ未定]";
            }
        }

        public class StemLinkProperties
        {
            public const string Text01 = "(部材情報とリンク)";
        }
    }
}
