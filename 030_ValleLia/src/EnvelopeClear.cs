/*
 * Two hints for removing joins, one for the whole drawing and one for selected structural
 * elements.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class EnvelopeClear
				{
					public const string Operation01 = "[開始する]ボタンを押して、図面全体の躯体の包絡を解除します";
					/// <summary>
					/// For a selection, only manual joins in the current view are removed, and
					/// automatic joins are removed too when that view is a plan.
					/// </summary>
					public const string Operation02 = "包絡を解除する躯体を選択し、[開始する]ボタンを押します。選択した要素のカレントビューでの手動包絡を解除し、カレントビューが平面図の場合は自動包絡も解除します";
				}
			}
		}
	}
}
