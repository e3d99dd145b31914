/*
 * {0} receives the count of unused view-only elements; 5 gives "... 5個存在します。" followed by a
 * deletion question on a new line.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class DeleteNotUsed
				{
					public const string Format01 = "使用されていないビュー専用の要素が {0}個存在します。\nこれらの要素を削除しますか？";
				}
			}
		}
	}
}
