/*
 * Same two strings as the ChartAdd class: an "edit method" caption and a label for the column
 * count.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartAddContext
				{
					public const string Text01 = "編集方法";
					public const string Text02 = "追加する列数";
				}
			}
		}
	}
}
