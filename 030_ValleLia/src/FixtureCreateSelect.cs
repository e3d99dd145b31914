/*
 * One Japanese caption meaning "change part".
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FixtureCreateSelect
				{
					public const string Text01 = "部材の変更";
				}
			}
		}
	}
}
