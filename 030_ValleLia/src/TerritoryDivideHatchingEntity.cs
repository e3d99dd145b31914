/*
 * A single label meaning "target".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class TerritoryDivideHatchingEntity
				{
					public const string Text01 = "対象";
				}
			}
		}
	}
}
