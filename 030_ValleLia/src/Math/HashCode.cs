/*
 * Folds values into one int: start at 17, then for each value in order multiply by 31 and add its
 * default-comparer hash, wrapping on overflow; Combine(1, 2) gives 17*31+1 = 528, then 528*31+2 =
 * 16370.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Math
{
	/// <summary>
	/// 複数の値からハッシュ値を作る (GetHashCode の実装用)。値の順番も結果に効く。
	/// </summary>
	public static class HashCode
	{
		public static int Combine<T1, T2>( T1 value1, T2 value2 )
		{
			return Add( Add( 17, value1 ), value2 );
		}

		public static int Combine<T1, T2, T3, T4>( T1 value1, T2 value2, T3 value3, T4 value4 )
		{
			return Add( Add( Combine( value1, value2 ), value3 ), value4 );
		}

		private static int Add<T>( int hash, T value )
		{
			unchecked
			{
				return hash * 31 + EqualityComparer<T>.Default.GetHashCode( value );
			}
		}
	}
}
