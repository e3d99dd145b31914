/*
 * Reverses any comparer by swapping its arguments; NumericalSortComparer uses it for its reversed
 * variants.
 */
using System;
using System.Collections.Generic;
namespace ValleLia.Tools
{
	/// <summary>比較条件を逆にする</summary>
	/// <typeparam name="T">比較する型</typeparam>
	public sealed class ReverseComparer<T> : IComparer<T>
	{
		private IComparer<T> comparer;

		/// <summary>比較条件を指定してインスタンスを生成する</summary>
		/// <param name="comparer">比較条件</param>
		public ReverseComparer(IComparer<T> comparer)
		{
			this.comparer = comparer;
		}

		/// <summary>比較ブロックから比較条件を作成し、指定してインスタンスを生成する</summary>
		/// <param name="comparison">比較ブロック</param>
		public ReverseComparer(Comparison<T> comparison)
		{
			this.comparer = Comparer<T>.Create(comparison);
		}

		/// <summary>比較する</summary>
		/// <param name="x">左辺の値</param>
		/// <param name="y">右辺の値</param>
		/// <returns>比較結果</returns>
		public int Compare(T x, T y)
		{
			// Swapping the arguments instead of negating the result avoids overflow when the inner
			// comparer returns int.MinValue. It also moves nulls, which the numeric comparers put
			// first, to the end.
			int result = this.comparer.Compare(y, x);
			return result;
		}
	}
}
