/*
 * Contains the Japanese caption "drawing method".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class PillarCubeCreate
				{
					public const string Text01 = "作図方法";
				}
			}
		}
	}
}
