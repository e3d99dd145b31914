/*
 * Holds one caption meaning "drawing method", named PanelText01 here.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class PillarOTypeCreate
				{
					public const string PanelText01 = "作図方法";
				}
			}
		}
	}
}
