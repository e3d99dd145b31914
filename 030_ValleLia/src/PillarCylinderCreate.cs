/*
 * One caption, "drawing method", in Japanese.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class PillarCylinderCreate
				{
					public const string Text01 = "作図方法";
				}
			}
		}
	}
}
