/*
 * Japanese text for moving elements: a base-point tooltip and caption, direction labels, seven
 * prompts and a panel caption.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Move
				{

					public const string ToolTipText01 = "移動元となる基準点を変更します。";

					public const string Text01 = "基準点の変更";
					/// <summary>
					/// Text02 and Text03 begin with a space before the horizontal and vertical
					/// labels.
					/// </summary>
					public const string Text02 = " 横";
					public const string Text03 = " 縦";

					public const string Operation01 = "移動する要素を選択します";
					/// <summary>
					/// Operation02 and Operation04 serve alignment, while Operation03, 05 and 07
					/// name the ribbon fields [移動量 Ｘ､Ｙ､Ｚ] and [距離 横､縦] for typed values.
					/// </summary>
					public const string Operation02 = "揃えの基準位置と移動先を指定します。";
					public const string Operation03 = "移動元となる基準点と移動先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
					public const string Operation04 = "揃える位置を指定します。";
					public const string Operation05 = "移動先を指定します。数値で指定する場合はリボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力します";
					public const string Operation06 = "移動元となる基準点を指定します";
					/// <summary>
					/// Operation07 is the hint for typed entry only, finished with Enter.
					/// </summary>
					public const string Operation07 = "リボンの[移動量 Ｘ､Ｙ､Ｚ]または[距離 横､縦]を入力し確定(Enter)します";

					public const string PanelText01 = "編集方法";
				}
			}
		}
	}
}
