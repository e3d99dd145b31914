/*
 * Five short Japanese labels: door, window, parent, width and child.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FixtureCreateParameter
				{
					public const string Text01 = "扉";
					public const string Text02 = "窓";
					public const string Text03 = "親";
					public const string Text04 = "幅";
					public const string Text05 = "子";
				}
			}
		}
	}
}
