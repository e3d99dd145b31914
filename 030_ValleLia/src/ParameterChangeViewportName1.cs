/*
 * Two formats for the rename dialog: a count of view-only elements and an option to reassign them.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ParameterChangeViewportName1
				{

					public const string Format01 = "このビューでのみ使用されているビュー専用の要素が {0}個存在します。";
					/// <summary>
					/// The escaped quotes put the view name in double quotes: 平面 gives
					/// "平面"ビュー専用に変更する.
					/// </summary>
					public const string Format02 = "これらの要素を\"{0}\"ビュー専用に変更する";
				}
			}
		}
	}
}
