/*
 * Contains one Japanese prompt for the destination position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class ModifyTilt
				{
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
