/*
 * One prompt asking for the dimension line whose value position is reset.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MeasureTextMoveReset
				{
					public const string Operation01 = "寸法値の位置をリセットする寸法線を指定します";
				}
			}
		}
	}
}
