/*
 * An "edit method" caption, a tooltip for changing the base route, and a prompt to pick it.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Rearrange
				{
					public const string Text01 = "編集方法";

					public const string ToolTipText01 = "基準となるルートを変更します。";

					public const string Operation01 = "基準となるルートを選びます。";
				}
			}
		}
	}
}
