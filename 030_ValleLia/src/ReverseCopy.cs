/*
 * One caption meaning "edit method".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ReverseCopy
				{
					public const string PanelText01 = "編集方法";
				}
			}
		}
	}
}
