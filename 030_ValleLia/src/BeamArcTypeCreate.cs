/*
 * Holds one Japanese panel caption meaning "drawing method".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class BeamArcTypeCreate
				{
					public const string Text01 = "作図方法";
				}
			}
		}
	}
}
