/*
 * Supplies ordinal text comparison for natural sorting, optionally ignoring case, and breaks ties
 * between digit runs of equal value by comparing them as text.
 */
using System;
namespace ValleLia.Tools
{
	/// <summary>文字数、文字コード順での数値比較を行うコンパレータ</summary>
	public sealed class OrdinalNumericalSortComparer : NumericalSortComparer
	{
		private readonly bool ignoreCase;

		public OrdinalNumericalSortComparer(bool ignoreCase)
		{
			this.ignoreCase = ignoreCase;
		}

		/// <summary>
		/// Compares the shared prefix of the two runs first. If the prefix matches, the shorter run
		/// comes first, so "ab" against "abc" gives 2-3=-1.
		/// </summary>
		protected override sealed int CompareString(string x, int xOffset, int xLength, string y, int yOffset, int yLength)
		{
			int min = System.Math.Min(xLength, yLength);

			int result;
			if (this.ignoreCase)
			{
				result = string.Compare(x, xOffset, y, yOffset, min, StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				result = string.CompareOrdinal(x, xOffset, y, yOffset, min);
			}

			if (result != 0)
			{
				return result;
			}

			return xLength - yLength;
		}

		/// <summary>
		/// Equal values such as "007" and "7" fall back to text order. '0' precedes '7', so "007"
		/// sorts first.
		/// </summary>
		protected override sealed int CompareNumber(string x, int xOffset, int xLength, string y, int yOffset, int yLength)
		{
			int result = base.CompareNumber(x, xOffset, xLength, y, yOffset, yLength);
			if (result != 0)
			{
				return result;
			}

			return this.CompareString(x, xOffset, xLength, y, yOffset, yLength);
		}
	}
}
