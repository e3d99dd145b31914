/*
 * A single caption meaning "order".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class SleeveNumberOrder
				{
					public const string PanelText01 = "順序";
				}
			}
		}
	}
}
