/*
 * Japanese text for rotating elements: two tooltips, a caption and five prompts covering centre,
 * start angle, selection and angle entry.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Rotate
				{
					public const string ToolTipText01 = "回転の中心位置を変更します。";
					public const string ToolTipText02 = "回転の開始角度を変更します。";

					public const string PanelText01 = "編集方法";

					/// <summary>
					/// Prompts cover the centre, the start angle, the elements to rotate, the angle
					/// by picking or ribbon, and the ribbon angle alone confirmed with Enter.
					/// </summary>
					public const string Operation01 = "回転の中心位置を指定します";
					public const string Operation02 = "回転の開始角度を指定します";
					public const string Operation03 = "回転する要素を選択します";
					public const string Operation04 = "回転角を指定します。回転角を数値で指定する場合はリボンの[角度]を入力します";
					public const string Operation05 = "リボンの[角度]を入力し確定(Enter)します";
				}
			}
		}
	}
}
