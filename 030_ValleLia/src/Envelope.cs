/*
 * Panel caption, two hints and a format string for automatic joining of beams, columns and walls.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class Envelope
				{
					public const string PanelText01 = "処理の開始";

					public const string Operation01 = "[開始する]ボタンを押して、図面全体の梁、柱、壁を自動包絡します";
					/// <summary>
					/// The selection mode needs at least two elements, as the hint states.
					/// </summary>
					public const string Operation02 = "包絡を行う梁、柱、壁を２つ以上選択し、[開始する]ボタンを押します。選択した要素内で自動包絡します";

					/// <summary>
					/// Takes a setting name and value: "A" and "On" give "包絡の設定(A) = On".
					/// </summary>
					public const string Format01 = "包絡の設定({0}) = {1}";
				}
			}
		}
	}
}
