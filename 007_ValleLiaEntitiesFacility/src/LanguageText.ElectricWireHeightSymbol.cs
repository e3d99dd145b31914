/*
 * Placeholder texts for an unset board name, circuit number and other value, and the height and
 * tilt tracker tooltips, in the same wording ElectricWireHeightSymbol writes as literals.
 */
namespace ValleLia.Entities.Facility
{
    public partial class LanguageText
    {
        public class ElectricWireHeightSymbol
        {
            public const string Text02 = "[盤名称未設定]";
            public const string Text03 = "[回路番号未設定]";
            public const string Text04 = "未設定";

            public const string ToolTipTracker01 = "高さを変更します。";
            public const string ToolTipTracker02 = "傾きを変更します。";
        }
    }
}
