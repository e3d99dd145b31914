/*
 * Japanese text for repeated copying: a base-position tooltip, caption, six direction labels, four
 * prompts and a placement caption.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class MultiReproduce
				{
					public const string ToolTipText01 = "基準位置の変更";

					public const string Text01 = "基準点の変更";
					/// <summary>
					/// Text02 to Text06 match MoveContext's labels, each starting with a space.
					/// </summary>
					public const string Text02 = " 横";
					public const string Text03 = " 縦";
					public const string Text04 = " Ｘ";
					public const string Text05 = " Ｙ";
					public const string Text06 = " Ｚ";

					public const string Operation01 = "基準点を指定します";
					/// <summary>
					/// Operation02 and Operation03 name the same ribbon fields as the move command
					/// for typed values, while Operation04 asks only for typed entry confirmed with
					/// Enter.
					/// </summary>
					public const string Operation02 = "基準点を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
					public const string Operation03 = "複写先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
					public const string Operation04 = "リボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力し確定(Enter)します";

					public const string PanelText01 = "配置方法";
				}
			}
		}
	}
}
