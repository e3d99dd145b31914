/*
 * A view-rename caption, a "current drawing" label, a warning about view-only elements, and a
 * failure count format.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ParameterChange
				{
					public const string Text01 = "ビュー名の変更";
					public const string Text02 = "現在の図面";
					public const string Message01 = "ビュー専用の要素が存在します。\nビュー名を変更すると、これらの要素は表示されません。";

					/// <summary>
					/// {0} is the count of elements that failed: 4 gives "4個の要素が処理できませんでした。".
					/// </summary>
					public const string Format01 = "{0}個の要素が処理できませんでした。";
				}
			}
		}
	}
}
