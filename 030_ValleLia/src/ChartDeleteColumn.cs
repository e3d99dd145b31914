/*
 * Prompt for the column to delete, noting that dragging selects several columns, and an error that
 * the whole table cannot be deleted.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartDeleteColumn
				{
					public const string Operation01 = "列を削除する表の位置を指定します。　ドラッグで複数選択することが出来ます。";

					public const string Error01 = "表全体を削除することは出来ません。";
				}
			}
		}
	}
}
