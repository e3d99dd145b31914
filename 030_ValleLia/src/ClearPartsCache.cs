/*
 * A title and a message, both about clearing the cached parts data.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class ClearPartsCache
				{
					public const string Text01 = "部材のキャッシュクリア";
					public const string Message01 = "部材のキャッシュをクリアします";
				}
			}
		}
	}
}
