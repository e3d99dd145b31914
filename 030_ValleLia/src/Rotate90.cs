namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				/// <summary>
				/// A rotation-axis caption, a centre tooltip and prompts for 90-degree turns about
				/// X, Y or Z.
				/// </summary>
				public class Rotate90
				{
					public const string PanelText01 = "回転軸";

					public const string ToolTipText01 = "回転の中心位置を変更します。";

					public const string Operation01 = "回転する要素を指定します";
					/// <summary>
					/// Notes that with the [個別に回転する] option on, each element turns about its own
					/// position.
					/// </summary>
					public const string Operation02 = "Ｘ､Ｙ､Ｚ軸回りで90ﾟ回転します。リボンの[回転軸]ボタンを押してください。[個別に回転する]がONのとき､要素それぞれの位置で回転します";
					/// <summary>
					/// Operation03 speaks of moving, and Operation04 repeats the centre tooltip
					/// text.
					/// </summary>
					public const string Operation03 = "移動する要素を指定します";
					public const string Operation04 = "回転の中心位置を変更します。";
				}
			}
		}
	}
}
