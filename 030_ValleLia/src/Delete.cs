/*
 * One Japanese prompt asking which elements to delete.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Delete
				{
					public const string Operation01 = "削除する要素を指定します";
				}
			}
		}
	}
}
