/*
 * Japanese prompt, list format and two error messages for moving elements to a different layer.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ChangeLayer
				{
					public const string Message01 = "レイヤーを変更する要素を指定します";
					/// <summary>
					/// Takes a name and a count: "Pipe" and 12 give "Pipe   (要素数：12)", with three
					/// spaces before the full-width colon label.
					/// </summary>
					public const string Format01 = "{0}   (要素数：{1})";

					/// <summary>
					/// One error covers equipment layers whose category cannot change, and the
					/// other covers elements that belong to a system.
					/// </summary>
					public const string Error01 = "設備のレイヤーで、変更できないものがありました。配管をダクトに変更したり、電気に変更することはできません。";
					public const string Error02 = "系統に含まれる要素のレイヤーを分類が異なるレイヤーに変更することはできません。";
				}
			}
		}
	}
}
