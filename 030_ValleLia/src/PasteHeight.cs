/*
 * A single label meaning "height".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class PasteHeight
				{
					public const string Text01 = "高さ";
				}
			}
		}
	}
}
