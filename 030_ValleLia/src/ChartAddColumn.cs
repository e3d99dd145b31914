/*
 * One Japanese prompt asking for the position in the table where a column is added.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartAddColumn
				{
					public const string Operation01 = "列を追加する表の位置を指定します";
				}
			}
		}
	}
}
