/*
 * Orders strings naturally by splitting them into alternating runs of digits and non-digits,
 * counting both half-width and full-width digits as digits. Compare walks both strings run by run,
 * sends digit runs to CompareNumber and other runs to the subclass's CompareString, and stops at
 * the first difference. The static properties provide ordinal and culture-aware variants, plain or
 * reversed through ReverseComparer. The current-culture variants are built on each access, so they
 * use the culture in effect at that moment; the rest are shared instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace ValleLia.Tools
{
	/// <summary>文字列による数値比較を行うコンパレータの基底クラス</summary>
	public abstract class NumericalSortComparer : IComparer<string>
	{
		static int HalfWidthDigitStart = '0';
		static int HalfWidthDigitEnd = '9';
		static int FullWidthDigitStart = '０';
		static int FullWidthDigitEnd = '９';

		static readonly IComparer<string> @default = new EmptyReduceComparer(new OrdinalNumericalSortComparer(false));

		static readonly IComparer<string> defaultReverse = new EmptyReduceComparer(new ReverseComparer<string>(new OrdinalNumericalSortComparer(false)));

		/// <summary>Ordinal（文字コード順）で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> Default
		{
			get { return @default; }
		}

		/// <summary>Ordinal（文字コード順）の逆順で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> Reverse
		{
			get { return defaultReverse; }
		}

		static readonly IComparer<string> ordinal = new OrdinalNumericalSortComparer(false);

		/// <summary>Ordinal（文字コード順）で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> Ordinal
		{
			get { return ordinal; }
		}

		static readonly IComparer<string> ordinalReverse = new ReverseComparer<string>(new OrdinalNumericalSortComparer(false));

		/// <summary>Ordinal（文字コード順）の逆順で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> OrdinalReverse
		{
			get { return ordinalReverse; }
		}

		static readonly IComparer<string> ordinalIgnoreCase = new OrdinalNumericalSortComparer(true);

		/// <summary>Ordinal（文字コード順）で大文字と小文字を区別せずに比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> OrdinalIgnoreCase
		{
			get { return ordinalIgnoreCase; }
		}

		static readonly IComparer<string> ordinalIgnoreCaseReverse = new ReverseComparer<string>(new OrdinalNumericalSortComparer(true));

		/// <summary>Ordinal（文字コード順）で大文字と小文字を区別せずに逆順で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> OrdinalIgnoreCaseReverse
		{
			get { return ordinalIgnoreCaseReverse; }
		}

		static readonly IComparer<string> invariantCulture = new CultureAwareNumericalSortComparer(CultureInfo.InvariantCulture, CompareOptions.None);

		/// <summary>国際化において推奨される規則で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> InvariantCulture
		{
			get { return invariantCulture; }
		}

		static readonly IComparer<string> invariantCultureReverse = new ReverseComparer<string>(new CultureAwareNumericalSortComparer(CultureInfo.InvariantCulture, CompareOptions.None));

		/// <summary>国際化において推奨される規則で逆順で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> InvariantCultureReverse
		{
			get { return invariantCultureReverse; }
		}

		static readonly IComparer<string> invariantCultureIgnoreCase = new CultureAwareNumericalSortComparer(CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);

		/// <summary>国際化において推奨される規則で比較し、大文字と小文字を区別しない <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> InvariantCultureIgnoreCase
		{
			get { return invariantCultureIgnoreCase; }
		}

		static readonly IComparer<string> invariantCultureIgnoreCaseReverse = new ReverseComparer<string>(new CultureAwareNumericalSortComparer(CultureInfo.InvariantCulture, CompareOptions.IgnoreCase));

		/// <summary>国際化において推奨される規則で比較し、大文字と小文字を区別しない設定で逆順で比較する <see cref="System.Collections.Generic.IComparer{System.String}"/> を取得します。</summary>
		public static IComparer<string> InvariantCultureIgnoreCaseReverse
		{
			get { return invariantCultureIgnoreCaseReverse; }
		}

		public static IComparer<string> CurrentCulture
		{
			get
			{
				return new CultureAwareNumericalSortComparer(CultureInfo.CurrentCulture, CompareOptions.None);
			}
		}

		public static IComparer<string> CurrentCultureReverse
		{
			get
			{
				return new ReverseComparer<string>(new CultureAwareNumericalSortComparer(CultureInfo.CurrentCulture, CompareOptions.None));
			}
		}

		public static IComparer<string> CurrentCultureIgnoreCase
		{
			get
			{
				return new CultureAwareNumericalSortComparer(CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
			}
		}

		public static IComparer<string> CurrentCultureIgnoreCaseReverse
		{
			get
			{
				return new ReverseComparer<string>(new CultureAwareNumericalSortComparer(CultureInfo.CurrentCulture, CompareOptions.IgnoreCase));
			}
		}

		/// <summary>文字列を比較する</summary>
		public int Compare(string x, string y)
		{
			// Null sorts before any string, and an empty string sorts before any non-empty one.
			// These checks run before any character is read, so the code below can safely index
			// position 0.
			if (object.ReferenceEquals(x, y))
			{
				return 0;
			}
			else if (x == null)
			{
				return -1;
			}
			else if (y == null)
			{
				return 1;
			}
			else if ((x.Length == 0) && (y.Length == 0))
			{
				return string.Compare(x, y);
			}
			else if (x.Length == 0)
			{
				return -1;
			}
			else if (y.Length == 0)
			{
				return 1;
			}

			// 文字列の先頭が数字かどうか
			bool isX = this.IsDigit(x, 0);
			bool isY = this.IsDigit(y, 0);

			// 種類が違う場合、どちらかが数字
			if (isX != isY)
			{
				// 数字の方が小さい
				int compareResult = (isX) ? -1 : 1;

				// A digit-led string comes first, so "5b" sorts before "a5". When both strings
				// start with the same kind of character, their runs stay aligned: digits against
				// digits and text against text.
				return compareResult;
			}

			int xLength = x.Length;
			int yLength = y.Length;
			// Position 0 is already classified, so scanning each run starts at index 1. xStart and
			// yStart mark where the current runs begin.
			int xNextIndex = 1;
			int yNextIndex = 1;
			int xStart = 0;
			int yStart = 0;
			bool isDigit = isX;
			int result = 0;
			// Each scan stops at the first character of the other kind or at the end of the
			// string, leaving the next index as the exclusive end of the current run. Example: in
			// "ab12" the first run ends at index 2.
			while (true)
			{
				// 文字が数値かどうかに関わらず、文字列を調べる位置を進める
				if (xNextIndex < xLength) { while (this.IsDigit(x, xNextIndex) == isDigit) { ++xNextIndex; if (xNextIndex >= xLength) { break; } } }
				if (yNextIndex < yLength) { while (this.IsDigit(y, yNextIndex) == isDigit) { ++yNextIndex; if (yNextIndex >= yLength) { break; } } }

				// 数値かどうかで比較メソッドを使い分ける
				if (isDigit)
				{
					result = this.CompareNumber(x, xStart, xNextIndex - xStart, y, yStart, yNextIndex - yStart);
				}
				else
				{
					result = this.CompareString(x, xStart, xNextIndex - xStart, y, yStart, yNextIndex - yStart);
				}

				if (result != 0)
				{
					// 比較した結果に差が出たら、そこで比較を終了する
					return result;
				}

				// 準備
				xStart = xNextIndex;
				yStart = yNextIndex;
				isDigit = !isDigit;

				// If x still has characters but y has none, x has more runs and sorts after. If x
				// has none left, the loop ends and y's remainder decides below.
				if (xNextIndex < xLength)
				{
					if (yNextIndex < yLength)
					{
						// 比較する文字列がまだあれば、比較を続行
						continue;
					}
					else
					{
						// 比較していない x が残っているから、 x の方が大きい
						return 1;
					}
				}
				else
				{
					// 比較していない x はない
					break;
				}
			}

			// 比較していない y が残っていれば y の方が大きい
			int lengthResult = (yNextIndex < yLength) ? -1 : 0;

			// Example: "a1" against "a1b" matches for two runs, then y's "b" remains, giving -1.
			return lengthResult;
		}

		protected abstract int CompareString(string x, int xOffset, int xLength, string y, int yOffset, int yLength);

		/// <summary>
		/// Compares digit runs by value without parsing, so runs of any length work. Digits are
		/// aligned from the right and walked leftward, and each difference overwrites result, so
		/// the leftmost aligned difference wins. Example: "25" against "19" first gives 5-9=-4,
		/// then 2-1=1, so the method returns 1. Leftover high digits of the longer run decide the
		/// result only if one of them is non-zero, so "007" equals "7" here.
		/// </summary>
		protected virtual int CompareNumber(string x, int xOffset, int xLength, string y, int yOffset, int yLength)
		{
			int xi = xOffset + xLength - 1;
			int yi = yOffset + yLength - 1;
			int result = 0;
			for (; (xOffset <= xi) && (yOffset <= yi); --xi, --yi)
			{
				int yy = this.ToDigit(y, yi);
				int xx = this.ToDigit(x, xi);
				if (xx != yy)
				{
					result = xx - yy;
				}
			}

			// Here y ran out first. A non-zero extra digit in x, such as the 1 in "10" against
			// "9", makes x larger whatever result holds.
			for (; xOffset <= xi; --xi)
			{
				if (this.ToDigit(x, xi) != 0)
				{
					return 1;
				}
			}

			for (; yOffset <= yi; --yi)
			{
				if (this.ToDigit(y, yi) != 0)
				{
					return -1;
				}
			}

			return result;
		}

		/// <summary>
		/// Only '0' through '9' and their full-width forms count as digits; other numeric
		/// characters count as text.
		/// </summary>
		protected bool IsDigit(string s, int index)
		{
			int c = (int)s[index];
			return (((HalfWidthDigitStart <= c) && (c <= HalfWidthDigitEnd)) || ((FullWidthDigitStart <= c) && (c <= FullWidthDigitEnd)));
		}

		/// <summary>
		/// Returns the digit's value for either width, and -1 for any other character. Compare
		/// passes only pure digit runs to CompareNumber, so -1 does not arise there.
		/// </summary>
		protected int ToDigit(string s, int index)
		{
			int c = (int)s[index];
			if ((HalfWidthDigitStart <= c) && (c <= HalfWidthDigitEnd))
			{
				return c - HalfWidthDigitStart;
			}

			if ((FullWidthDigitStart <= c) && (c <= FullWidthDigitEnd))
			{
				return (c - FullWidthDigitStart);
			}

			return -1;
		}
	}
}
