/*
 * One prompt asking which elements to ungroup.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class GroupReset
				{
					public const string Operation01 = "グループを解除する要素を指定します";
				}
			}
		}
	}
}
