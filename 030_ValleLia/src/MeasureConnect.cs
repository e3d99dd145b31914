/*
 * One prompt to pick two dimension lines to join, and an error when they cannot be joined.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MeasureConnect
				{
					public const string Operation01 = "結合する寸法線を２つ指定します。";

					public const string Error01 = "結合できない寸法線が選択されました。";
				}
			}
		}
	}
}
