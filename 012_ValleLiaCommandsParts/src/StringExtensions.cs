using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The string helpers the parts commands call on text.
	/// </summary>
	internal static class StringExtensions
	{
		/// <summary>True when the text is null or empty (the control texts the duct controls check).</summary>
		public static bool IsNullOrEmpty(this string text)
		{
			return string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// The parts of a size text such as "200x100" split at its "x" (also "X" or "×"): the parts
		/// tree compares item IDs by their first size.
		/// </summary>
		public static string[] SplitX(this string text)
		{
			if (text == null)
				return new string[0];
			return text.Split('x', 'X', '×');
		}
	}

	/// <summary>
	/// The value box helpers the diffuser and duct controls call on their boxes: the choices of a
	/// box from the parts' combo value table (SpotPartsControl.SetComboBoxItem).
	/// </summary>
	internal static class ValueBoxExtensions
	{
		public static void SetComboBoxItem(this ValueBox valueBox, string key)
		{
			SpotPartsControl.SetComboBoxItem(valueBox, key);
		}
	}
}
