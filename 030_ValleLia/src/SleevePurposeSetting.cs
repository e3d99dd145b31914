/*
 * Labels for insulation choices: four prefixes ending in an open parenthesis and two plain words.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class SleevePurposeSetting
				{
					/// <summary>
					/// Padding spaces put "(" after six characters in every prefix: 保温なし plus two
					/// spaces, and 保温あり1 plus one space.
					/// </summary>
					public const string Text01 = "保温なし  (";
					public const string Text02 = "保温あり1 (";
					public const string Text03 = "保温あり2 (";
					public const string Text04 = "保温あり  (";
					public const string Text05 = "保温なし";
					public const string Text06 = "保温あり";
				}
			}
		}
	}
}
