/*
 * Caption meaning "edit method" and a label for how many columns to add.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartAdd
				{
					public const string Text01 = "編集方法";
					public const string Text02 = "追加する列数";
				}
			}
		}
	}
}
