/*
 * A link prompt, an error for dimension lines that cannot be joined, and a "remove link" label.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Link
				{
					/// <summary>
					/// The prompt says links can only attach to significant points.
					/// </summary>
					public const string Operation01 = "リンク先を変更します。リンクは有意点だけに張ることができます";

					public const string Error01 = "結合できない寸法線が選択されました。";

					public const string Text01 = "リンクを解除する";
				}
			}
		}
	}
}
