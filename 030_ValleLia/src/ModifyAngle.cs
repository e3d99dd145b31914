/*
 * A panel caption meaning "angle" and a prompt for the destination position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyAngle
				{
					public const string PanelText01 = "角度";
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
