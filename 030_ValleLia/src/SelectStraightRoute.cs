/*
 * A single panel caption meaning "processing target".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class SelectStraightRoute
				{
					public const string PanelText01 = "処理対象";
				}
			}
		}
	}
}
