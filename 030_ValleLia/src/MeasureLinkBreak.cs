/*
 * One prompt asking for the dimension lines whose link is removed.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MeasureLinkBreak
				{
					public const string Operation01 = "リンクを解除する寸法線を選択します";
				}
			}
		}
	}
}
