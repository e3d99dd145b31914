/*
 * Two prompts issued in order: pick the dimension line, then the position of the new leader.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MeasureDivide
				{
					public const string Operation01 = "引出し線を追加する寸法線を指定します。";
					public const string Operation02 = "引出し位置を指定します。";
				}
			}
		}
	}
}
