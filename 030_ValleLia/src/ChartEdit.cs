/*
 * Japanese text for editing table cells: four context-menu items (cut, copy, paste, insert link),
 * a non-editable-cell error, a link prompt and two operation hints.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChartEdit
				{
					public const string MenuText01 = "切り取り";
					public const string MenuText02 = "コピー";
					public const string MenuText03 = "貼り付け";
					public const string MenuText04 = "リンクの挿入";

					public const string Error01 = "指定されたセルは編集できません。";

					public const string Message01 = "リンクする要素を選択します";

					public const string Operation01 = "内容を変更する表のセルを指定します";
					/// <summary>
					/// Describes the keyboard flow: Enter moves to the cell below, Tab moves right,
					/// and Shift reverses each.
					/// </summary>
					public const string Operation02 = "変更する文字列を入力してください。Enterキーで下、Tabキーで右のセルを続けて編集します。(Shiftで逆になります)";
				}
			}
		}
	}
}
