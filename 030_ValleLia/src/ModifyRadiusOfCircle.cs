/*
 * A "radius" caption and two prompts, one for typed entry confirmed with Enter and one for picking
 * the position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyRadiusOfCircle
				{
					public const string PanelText01 = "半径";
					/// <summary>
					/// Operation01 asks for the ribbon value only, while Operation02 also allows
					/// picking a position.
					/// </summary>
					public const string Operation01 = "リボンの[半径]を入力し確定(Enter)します";
					public const string Operation02 = "変更先の位置を指定します。半径を数値で指定する場合はリボンの[半径]を入力します";
				}
			}
		}
	}
}
