/*
 * One Japanese prompt asking for the destination position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ModifyLineOfPolygon
				{
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
