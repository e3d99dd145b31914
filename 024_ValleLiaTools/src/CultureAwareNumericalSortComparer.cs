/*
 * Compares strings in natural order using the base class's run splitting, with culture rules from
 * a CompareInfo for text runs and for breaking ties between digit runs of equal value. The four
 * constructors differ only in whether they take a CompareInfo or a CultureInfo, and whether they
 * take explicit CompareOptions or a case flag.
 */
using System;
using System.Globalization;
namespace ValleLia.Tools
{
	/// <summary>文化圏に配慮した数値比較を行うコンパレータ</summary>
	public sealed class CultureAwareNumericalSortComparer : NumericalSortComparer
	{
		private readonly CompareInfo compareInfo;
		private readonly CompareOptions compareOptions;

		public CultureAwareNumericalSortComparer(CompareInfo compareInfo, CompareOptions compareOptions)
		{
			if (compareInfo == null)
			{
				throw new ArgumentNullException();
			}

			this.compareInfo = compareInfo;
			this.compareOptions = compareOptions;
		}

		/// <summary>
		/// A true case flag maps to CompareOptions.IgnoreCase and false maps to
		/// CompareOptions.None. A null argument throws ArgumentNullException, as in every
		/// constructor here.
		/// </summary>
		public CultureAwareNumericalSortComparer(CompareInfo compareInfo, bool ignoreCase)
		{
			if (compareInfo == null)
			{
				throw new ArgumentNullException();
			}

			this.compareInfo = compareInfo;
			this.compareOptions = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
		}

		public CultureAwareNumericalSortComparer(CultureInfo culture, CompareOptions compareOptions)
		{
			if (culture == null)
			{
				throw new ArgumentNullException();
			}

			this.compareInfo = culture.CompareInfo;
			this.compareOptions = compareOptions;
		}

		public CultureAwareNumericalSortComparer(CultureInfo culture, bool ignoreCase)
		{
			if (culture == null)
			{
				throw new ArgumentNullException();
			}

			this.compareInfo = culture.CompareInfo;
			this.compareOptions = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
		}

		protected override sealed int CompareString(string x, int xOffset, int xLength, string y, int yOffset, int yLength)
		{
			return this.compareInfo.Compare(x, xOffset, xLength, y, yOffset, yLength, this.compareOptions);
		}

		/// <summary>
		/// When the digit values are equal, as for "07" and "7", the runs are compared again as
		/// culture-aware text, so the two do not count as equal.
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
