/*
 * Two panel captions, "placement method" and "edit method", and two prompts: the elements to
 * mirror, then the mirror base position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Reverse
				{
					public const string PanelText01 = "配置方法";
					public const string PanelText02 = "編集方法";
					public const string Operation01 = "反転する要素を指定します";
					public const string Operation02 = "反転の基準となる位置を指定します";
				}
			}
		}
	}
}
