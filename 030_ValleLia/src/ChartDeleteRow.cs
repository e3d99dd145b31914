/*
 * Prompt for the row to delete, with dragging selecting several rows, and an error that the whole
 * table cannot be deleted.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartDeleteRow
				{
					public const string Operation01 = "行を削除する表の位置を指定します。　ドラッグで複数選択することが出来ます。";

					public const string Error01 = "表全体を削除することは出来ません。";
				}
			}
		}
	}
}
