/*
 * One prompt asking which elements to group.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class GroupSet
				{
					public const string Operation01 = "グループにする要素を指定します";
				}
			}
		}
	}
}
