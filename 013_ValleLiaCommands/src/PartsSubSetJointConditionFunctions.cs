using Texts = ValleLia.LanguageText.Commands.PartsSubSetJointConditionFunctions;

namespace ValleLia.Commands
{
	/// <summary>
	/// Texts of the size conditions of parts-subset joints and pipes.
	/// </summary>
	public class PartsSubSetJointConditionFunctions
	{
		/// <summary>
		/// A format that puts the size ({0}) before the words of the comparison, e.g. "{0}以上"
		/// for "&gt;=". An operator not known gives the "unknown" text.
		/// </summary>
		public static string GetOperatorString(string comparisonOperator)
		{
			switch (comparisonOperator)
			{
				case "==":
					return "{0}" + Texts.Text05;
				case "!=":
					return "{0}" + Texts.Text06;
				case "<":
					return "{0}" + Texts.Text07;
				case ">":
					return "{0}" + Texts.Text08;
				case "<=":
					return "{0}" + Texts.Text09;
				case ">=":
					return "{0}" + Texts.Text10;
				default:
					return Texts.Text04;
			}
		}
	}
}
