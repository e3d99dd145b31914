/*
 * A "drawing method" caption and two hatch panel labels: base material width and hatch line
 * spacing.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class TerritoryDivideHatching
				{
					public const string Text01 = "作図方法";

					public const string HatchingPanelText01 = "下地材の幅";
					public const string HatchingPanelText02 = "斜線の間隔";
				}
			}
		}
	}
}
