/*
 * Chains several IComparer<T> instances into one that compares lexicographically. Compare asks
 * each comparer in the order given and returns the first nonzero result, so later comparers only
 * break ties left by earlier ones. The constructors for one to five comparers reject null with
 * ArgumentNullException. The array and sequence forms reject an empty list or a null entry with
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
	/// <summary>複数の IComparer&lt;T> を受け取り、それらから構成される比較関数を提供します。</summary>
	/// <typeparam name="T">比較対象のオブジェクトの型。</typeparam>
	/// <remarks>SortしやすいようにIComparerクラスの結合クラスを作った。</remarks>
	public sealed class CombinedComparer<T>:IComparer<T>
	{
		/// <summary>クラスの結合配列コレクション。</summary>
		private IComparer<T>[] comparers;

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IComparer<T> comparer1 )
		{
			// With one to five arguments these fixed overloads win over the params form, so a null
			// argument gives ArgumentNullException rather than ArgumentException.
			if( comparer1 == null ) {
				throw new ArgumentNullException();
			}
			this.comparers = new IComparer<T>[] { comparer1 };
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IComparer<T> comparer1, IComparer<T> comparer2 )
		{
			if( comparer1 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer2 == null ) {
				throw new ArgumentNullException();
			}
			this.comparers = new IComparer<T>[] { comparer1, comparer2 };
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IComparer<T> comparer1, IComparer<T> comparer2, IComparer<T> comparer3 )
		{
			if( comparer1 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer2 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer3 == null ) {
				throw new ArgumentNullException();
			}
			this.comparers = new IComparer<T>[] { comparer1, comparer2, comparer3 };
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IComparer<T> comparer1, IComparer<T> comparer2, IComparer<T> comparer3, IComparer<T> comparer4 )
		{
			if( comparer1 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer2 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer3 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer4 == null ) {
				throw new ArgumentNullException();
			}
			this.comparers = new IComparer<T>[] { comparer1, comparer2, comparer3, comparer4 };
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IComparer<T> comparer1, IComparer<T> comparer2, IComparer<T> comparer3, IComparer<T> comparer4, IComparer<T> comparer5 )
		{
			if( comparer1 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer2 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer3 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer4 == null ) {
				throw new ArgumentNullException();
			}
			if( comparer5 == null ) {
				throw new ArgumentNullException();
			}
			this.comparers = new IComparer<T>[] { comparer1, comparer2, comparer3, comparer4, comparer5 };
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( params IComparer<T>[] comparers )
		{
			if( comparers == null ) {
				throw new ArgumentNullException();
			}
			var length = comparers.Length;
			if( length == 0 ) {
				throw new ArgumentException();
			}
			for( int i = 0; i < length; i++ ) {
				if( comparers[i] == null ) {
					throw new ArgumentException();
				}
			}
			// A copy is kept, so changing the caller's array afterwards does not alter the
			// comparers Compare uses.
			this.comparers = comparers.ToArray();
		}

		/// <summary>コンストラクタ。</summary>
		public CombinedComparer( IEnumerable<IComparer<T>> comparers )
		{
			if( comparers == null ) {
				throw new ArgumentNullException();
			}
			// The sequence is enumerated once here, and the checks below run on that snapshot.
			var array = comparers.ToArray();

			// 配列コレクションにセット
			this.comparers = array;
			var length = array.Length;
			if( length == 0 ) {
				// An empty list is rejected; with no comparers, Compare would return 0 for every
				// pair.
				throw new ArgumentException();
			}

			for( int i = 0; i < length; i++ ) {
				if( array[i] == null ) {
					throw new ArgumentException();
				}
			}
		}
		#region メソッド

		/// <summary>比較を行う。</summary>
		public int Compare( T x, T y )
		{
			// For example, with a length comparer followed by an ordinal string comparer, "ab" and
			// "ba" tie on length 2. The ordinal comparer then decides and returns a negative
			// result.
			var compares = this.comparers;
			for( int i = 0; i < compares.Length; i++ ) {
				var result = compares[i].Compare( x, y );
				if( result != 0 ) {
					return result;
				}
			}
			// Reached only when every comparer reports the two values as equal.
			return 0;
		}
		#endregion
	}
}
