/*
 * Caption, panel label and two hints for converting lines, points and faces into composite shapes,
 * either across the whole drawing or only for the selected ones.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class Composition
				{
					public const string Text01 = "複合図形に変換";
					public const string PanelText01 = "変換";

					/// <summary>
					/// Operation01 covers the whole drawing and Operation02 only the selection;
					/// both start with the [開始する] button.
					/// </summary>
					public const string Operation01 = "[開始する]ボタンを押して､図面全体の線・点・面を複合図形に変換します";
					public const string Operation02 = "線・点・面を選択し､[開始する]ボタンを押します。選択した線・点・面を複合図形に変換します";
				}
			}
		}
	}
}
