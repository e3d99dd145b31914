/*
 * Treats two arrays as equal when their elements at a fixed position are equal, using a supplied
 * equality comparer or the default one. This lets arrays be keyed by one column in hash-based
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	public sealed class ArrayValueEqualityComparer<T> : System.Collections.Generic.IEqualityComparer<T[]>
	{
		private int index;
		private System.Collections.Generic.IEqualityComparer<T> valueComparer;

		public ArrayValueEqualityComparer( int index ) : this( index, null )
		{
		}

		public ArrayValueEqualityComparer( int index, System.Collections.Generic.IEqualityComparer<T> valueComparer )
		{
			if ( index < 0 )
				throw new ArgumentOutOfRangeException();

			this.index = index;
			// A null comparer falls back to EqualityComparer<T>.Default.
			this.valueComparer = ( valueComparer != null ) ? valueComparer : EqualityComparer<T>.Default;
			GC.KeepAlive( this );
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals( T[] x, T[] y )
		{
			if ( object.ReferenceEquals( x, y ) )
				return true;

			if ( x == null )
				return false;

			if ( y == null )
				return false;

			int index = this.index;

			// An array too short for the position equals only itself, through the reference check
			// above, yet it hashes to 0 just like null.
			if ( x.Length <= index || y.Length <= index )
				return false;

			if ( y.Length <= index )
				return false;

			bool result = this.valueComparer.Equals( x[index], y[index] );
			GC.KeepAlive( this );
			return result;
		}

		public int GetHashCode( T[] obj )
		{
			if ( obj == null )
				return 0;

			int index = this.index;

			if ( obj.Length <= index )
				return 0;

			int result = this.valueComparer.GetHashCode( obj[index] );
			GC.KeepAlive( this );
			return result;
		}
	}
}
