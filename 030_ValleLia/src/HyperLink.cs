/*
 * Two Japanese option labels meaning relative and absolute.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class HyperLink
				{
					public const string Text01 = "相対";
					public const string Text02 = "絶対";
				}
			}
		}
	}
}
