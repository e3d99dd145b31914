/*
 * Same two formats as the first rename dialog plus a warning that the new name is already used.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ParameterChangeViewportName2
				{
					public const string Format01 = "このビューでのみ使用されているビュー専用の要素が {0}個存在します。";
					public const string Format02 = "これらの要素を\"{0}\"ビュー専用に変更する";
					/// <summary>
					/// {0} is the name in use; the warning splits over two lines with \r\n.
					/// </summary>
					public const string Format03 = "\"{0}\"は既に使用されています。\r\n変更するとそれらのビューでも表示されるようになります。";
				}
			}
		}
	}
}
