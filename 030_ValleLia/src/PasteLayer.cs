/*
 * A single caption meaning "paste method".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class PasteLayer
				{
					public const string Text01 = "貼り付け方法";
				}
			}
		}
	}
}
