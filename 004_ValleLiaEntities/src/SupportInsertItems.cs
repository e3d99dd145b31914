/*
 * Holds records of a named point with three vectors, readable only through getters once
 * constructed, plus static helpers that parse an id, a name and a frame class out of a key string.
 * SupportInsertItems keeps the records in a dictionary keyed by id and enumerates their values.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Entities
{
	public class SupportInsertItem
	{
		private short id;
		private SupportInsertFrameClass frameClass;
		private string name;
		private Point point;
		private Point xv;
		private Point yv;
		private Point zv;
		public SupportInsertItem( short id , SupportInsertFrameClass frameClass , string name , Point point , Point xv , Point yv , Point zv )
		{
			this.id = id;
			this.frameClass = frameClass;
			this.name = name;
			this.point = point;
			this.xv = xv;
			this.yv = yv;
			this.zv = zv;
		}
		public short ID
		{
			get { return id; }
		}

		public SupportInsertFrameClass FrameClass
		{
			get { return frameClass; }
		}
		public string Name
		{
			get { return name; }
		}
		public Point Point
		{
			get { return point; }
		}
		public Point XVector
		{
			get { return xv; }
		}
		public Point YVector
		{
			get { return yv; }
		}
		public Point ZVector
		{
			get { return zv; }
		}
		/// <summary>
		/// Takes the text between the last '_' and the last '(' after it: for "AB_12(C)", k=5 and
		/// i=2, so Substring(3,2) is "12" and the result is 12. If '(' is missing or at index 0, or
		/// no '_' precedes it, the result stays 0. The short cast is unchecked by default and wraps
		/// larger values.
		/// </summary>
		public static short CreateID( string key )
		{
			int i , k;
			short id = 0;
			k = key.LastIndexOf( "(" );
			if( k >= 1 )
			{
				string str = "_";
				i = key.Substring( 0 , k ).LastIndexOf( str );
				if( i >= 0 )
				{
					id = (short)StringConvert.ToInt32( key.Substring( i + 1 , k - i - 1 ) );
				}
			}
			return id;
		}
		public static string CreateName( string key )
		{
			// Returns an empty string when the key has no '['.
			string name = "";
			if( key.IndexOf( "[" ) >= 0 )
			{
				name = StringConvert.GetParameterBracket( key , 0 );
			}
			return name;
		}
		/// <summary>
		/// The tests run in order and are case-sensitive, so the first match wins: "FloorBeam"
		/// gives Beam, and a key holding none of the words gives Unknown.
		/// </summary>
		public static SupportInsertFrameClass CreateFrameClass( string key )
		{
			return (
				key.Contains("Beam") ? SupportInsertFrameClass.Beam :
				key.Contains("Floor") ? SupportInsertFrameClass.Floor : 
				key.Contains("Wall") ? SupportInsertFrameClass.Wall : SupportInsertFrameClass.Unknown
				);
		}
	}

	public class SupportInsertItems :System.Collections.IEnumerable
	{
		private Dictionary<short , SupportInsertItem> items;
		
		public SupportInsertItems()
		{
			this.items = new Dictionary<short , SupportInsertItem>();
		}
		
		/// <summary>
		/// An unknown id returns null instead of throwing.
		/// </summary>
		public SupportInsertItem this[short id]
		{
			get
			{
				SupportInsertItem item = null;
				if( items.TryGetValue( id , out item ) ) { 	return item; } 
				GC.KeepAlive( this );
				return null;
			} 
		}

		public int ItemCount
		{
			get
			{
				int count = items.Count;
				GC.KeepAlive( this );
				return count;
			}
		}

		/// <summary>
		/// Index assignment replaces any record with the same id instead of throwing.
		/// </summary>
		public void Add( short id , SupportInsertFrameClass frameClass , string name , Point point , Point xv , Point yv , Point zv )
		{
			items[id] = new SupportInsertItem( id , frameClass , name , point , xv , yv , zv );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Yields the stored records; Dictionary promises no order, and calling Add during
		/// enumeration makes the next MoveNext throw.
		/// </summary>
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.IEnumerator enumerator = ( System.Collections.IEnumerator ) items.Values.GetEnumerator();
			GC.KeepAlive( this );
			return enumerator;
		}
	}
}
