/*
 * Fixed Japanese texts for facility entities: the unset-size marker, blink partition input errors,
 * a board trunk-line failure message, route drawing tooltips for piping, duct and electrical work,
 * and labels for size, use, construction method, air volume, velocity, flow and insulation.
 */
namespace ValleLia.Entities.Facility
{
    public partial class LanguageText
    {
        public class FacilityEntity
        {
            public const string UnfixedSizeText = "[サイズ未設定]";

            public const string BlinkPartitionError01 = "複数の点滅区分を入力する時、空文字は入力できません。";
            public const string BlinkPartitionError02 = "同じ点滅区分は入力できません。";
            /// <summary>
            /// The single format slot {0} sits inside the parentheses after the board word.
            /// </summary>
            public const string ElBoardManagementFormat01 = "盤類({0})の接続する幹線を変更できませんでした。";

            public const string Text01 = "、";
            public const string ToolTipText01 = "配管のルートを作図します。";
            public const string ToolTipText02 = "ダクトのルートを作図します。";
            public const string ToolTipText03 = "電気のルートを作図します。";
            public const string Text02 = "サイズ：";
            public const string Text03 = "用途：";
            public const string Text04 = "未設定";
            public const string Text05 = "工法";
            public const string Text06 = "ドン付け工法";
            public const string Text07 = "(設定に依存)";
            public const string Text08 = "風量：";
            public const string Text09 = "風速：";
            public const string Text10 = "流量：";
            public const string Text11 = "流速：";
            /// <summary>
            /// Text12 starts with a space so it can follow a value directly.
            /// </summary>
            public const string Text12 = " (入力値)";
            public const string Text13 = "対象室未設定";
            public const string Text14 = "(対象室に依存)";
            public const string Text15 = "保温あり";
            public const string Text16 = "保温なし";

            /// <summary>
            /// Labels ending in a full-width colon for fabrication, group and single-item numbers.
            /// </summary>
            public class ToolTipMessage
            {
                public const string Text01 = "加工番号：";
                public const string Text02 = "グループ番号：";
                public const string Text03 = "単品番号：";
            }
        }
    }
}
