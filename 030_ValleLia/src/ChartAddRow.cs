/*
 * One Japanese prompt asking for the table position where a row is added.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartAddRow
				{
					public const string Operation01 = "行を追加する表の位置を指定します";
				}
			}
		}
	}
}
