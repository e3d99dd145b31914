/*
 * Two destination prompts; the first adds that text moves freely with snapping off or Ctrl held.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyOnPlane
				{
					public const string Operation01 = "変更先の位置を指定します。任意の位置に文字を移動するには、座標補正をオフにするかCtrlキーを押しながら移動します";
					public const string Operation02 = "変更先の位置を指定します";

				}
			}
		}
	}
}
