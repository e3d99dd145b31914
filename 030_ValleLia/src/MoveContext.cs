/*
 * Five axis and direction labels, each with a leading space: horizontal, vertical, X, Y and Z in
 * full-width form.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MoveContext
				{
					public const string Text01 = " 横";
					public const string Text02 = " 縦";
					/// <summary>
					/// Text03 to Text05 use full-width X, Y and Z letters.
					/// </summary>
					public const string Text03 = " Ｘ";
					public const string Text04 = " Ｙ";
					public const string Text05 = " Ｚ";
				}
			}
		}
	}
}
