/*
 * A caption plus two prompts: pick the new position of a ruled line, and click the handle to
 * change.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartLineMove
				{
					public const string Text01 = "編集方法";

					public const string Operation01 = "罫線の変更先の位置を指定します";
					public const string Operation02 = "変更するハンドルをクリックしてください";
				}
			}
		}
	}
}
