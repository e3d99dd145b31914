/*
 * Orders arrays by the single element at a fixed position, using a supplied comparer for that
 * element or the default one. A null array sorts before everything, and an array too short to hold
 * the position sorts before one that holds it.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	public sealed class ArrayValueComparer<T> : System.Collections.Generic.IComparer<T[]>
	{
		private int index;
		private System.Collections.Generic.IComparer<T> valueComparer;

		public ArrayValueComparer( int index ) : this( index, null )
		{
		}

		public ArrayValueComparer( int index, System.Collections.Generic.IComparer<T> valueComparer )
		{
			if ( index < 0 )
				throw new ArgumentOutOfRangeException();

			this.index = index;
			this.valueComparer = ( valueComparer != null ) ? valueComparer : Comparer<T>.Default;
			GC.KeepAlive( this );
		}

		public int Compare( T[] x, T[] y )
		{
			if ( object.ReferenceEquals( x, y ) )
				return 0;

			if ( x == null )
				return -1;

			if ( y == null )
				return 1;

			int index = this.index;

			// ~0 is -1. With index 1, {5} against {3, 4} gives -1, and two arrays that are both
			// too short compare equal.
			if ( x.Length <= index )
				return ( y.Length > index ) ? ~0 : 0;

			if ( y.Length <= index )
				return 1;

			int result = this.valueComparer.Compare( x[index], y[index] );
			GC.KeepAlive( this );
			return result;
		}
	}
}
