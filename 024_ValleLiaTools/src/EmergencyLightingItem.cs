/*
 * Holds one lighting fixture entry (number, type code, mounting height, unit, distance and two
 * flags) and converts it to and from a six-field comma text, keyed dictionary entries and a
 * settings value. Parse, ToString and the DesignSymbol pair share the field order No, Type,
 * Height, Distance, Disable, Unset. Unit is not part of that text and is set to "m" on reading.
 * GetPlacementMethod and the sort key both classify an item by the leading characters of Type.
 * CompareTo orders items by descending Height, then by that key.
 */
using System;
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// J020 照明器具アイテムクラスです。
	/// </summary>
	public class EmergencyLightingItem : IComparable
	{
		/// <summary>
		/// The text forms join fields with commas, so No and Type must not contain a comma, or
		/// every later field shifts by one on reading.
		/// </summary>
		public string No;
		public string Type;
		public float Height;
		public string Unit;
		public double Distance;
		public bool Disable;
		public bool Unset;

		/// <summary>
		/// Numbers are formatted with the current culture, matching the culture-dependent TryParse
		/// calls in Parse; Unit is left out of the text.
		/// </summary>
		public override string ToString()
		{
			List<string> v = new List<string>();
			v.Add( No );
			v.Add( Type );
			v.Add( Height.ToString() );
			v.Add( Distance.ToString() );
			v.Add( Disable.ToString() );
			v.Add( Unset.ToString() );
			string s = string.Join( ",", v );
			GC.KeepAlive( this );
			return s;
		}

		/// <summary>
		/// Returns null for empty input, for fewer than six fields, or for any field that fails to
		/// parse; fields beyond the sixth are ignored. Example: "3,A12,2.5,10,False,False" yields
		/// No "3", Type "A12", Height 2.5, Distance 10 and both flags false.
		/// </summary>
		public static EmergencyLightingItem Parse( string str )
		{
			if( string.IsNullOrEmpty( str ) ) 
			{
				return null;
			}
			string[] tokens = str.Split( ',' );
			if( tokens.Length < 6 )
			{
				return null;
			}
			
			EmergencyLightingItem item = new EmergencyLightingItem();

			// 照明器具番号

			item.Unit = "m";

			item.No = tokens[ 0 ];

			// 照明器具記号の取得

			item.Type = tokens[ 1 ];

			// 照明器具の取り付け高さ

			float height;
			if( !float.TryParse( tokens[ 2 ], out height ) )
			{
				return null;
			}
			item.Height = height;

			// 照明器具の離隔値
			double distanceValueWord;
			if( !double.TryParse( tokens[ 3 ], out distanceValueWord ) )
			{
				return null;
			}
			item.Distance = distanceValueWord;

			// ドミノ式配置無効化フラグ

			bool parsedValue = false;
			// bool.TryParse accepts "True" and "False" in any letter case, which covers what
			// ToString writes.
			if( !bool.TryParse( tokens[ 4 ], out parsedValue ) ) 
			{
				return null;
			}
			item.Disable = parsedValue;

			// 計算対象外のとき on

			parsedValue = false;
			if( !bool.TryParse( tokens[ 5 ], out parsedValue ) ) 
			{
				return null;
			}
			item.Unset = parsedValue;

			return item;
		}

		/// <summary>
		/// Copies every field, Unit included, into a new instance.
		/// </summary>
		public EmergencyLightingItem Clone()
		{
			EmergencyLightingItem item = new EmergencyLightingItem();
			item.No = this.No;
			item.Type = this.Type;
			item.Height = this.Height;
			item.Unit = this.Unit;
			item.Distance = this.Distance;
			item.Disable = this.Disable;
			item.Unset = this.Unset;
			return item;
		}

		public enum Method
		{
			Unknown = 0,
			Single = 1,
			Line = 2,
			Square = 3,
		}

		/// <summary>
		/// Type must be non-null. Prefixes are tested in this order, and a Type that matches none
		/// of them, such as one starting with "A3", yields Unknown.
		/// </summary>
		public Method GetPlacementMethod()
		{
			if( this.Type.StartsWith( "A1" ) || 
				this.Type.StartsWith( "A'1" ) || 
				this.Type.StartsWith( "B1" ) || 
				this.Type.StartsWith( "B'1" ) )
			{
				return Method.Single;
			}
			else if( this.Type.StartsWith( "A2" ) || this.Type.StartsWith( "B2" ) ) 
			{
				return Method.Line;
			}
			else if( this.Type.StartsWith( "A4" ) || this.Type.StartsWith( "B4" ) ||
				this.Type.StartsWith( "A0" ) || this.Type.StartsWith( "B0" ) )
			{
				return Method.Square;
			}
			return Method.Unknown;
		}


		/// <summary>
		/// Each field is stored under key plus a fixed suffix, and ReadForConvert must use the same
		/// suffixes for the pair to round-trip.
		/// </summary>
		public void WriteForConvert( DictionaryWriter writer, string key )
		{
			writer.WriteString( key + ".No", No );
			writer.WriteString( key + ".Type", Type );
			writer.WriteSingle( key + ".Height", Height );
			writer.WriteString( key + ".Unit", Unit );
			writer.WriteDouble( key + ".Distance", Distance );
			writer.WriteBoolean( key + ".Disable", Disable );
			writer.WriteBoolean( key + ".Unset", Unset );
		}

		public void ReadForConvert( DictionaryReader reader, string key )
		{
			reader.ReadString( key + ".No", ref No );
			reader.ReadString( key + ".Type", ref Type );
			reader.ReadSingle( key + ".Height", ref Height );
			reader.ReadString( key + ".Unit", ref Unit );
			reader.ReadDouble( key + ".Distance", ref Distance );
			reader.ReadBoolean( key + ".Disable", ref Disable );
			reader.ReadBoolean( key + ".Unset", ref Unset );
		}

		public void WriteForDesignSymbol( SettingsProvider settings, string key )
		{
			// Uses the same field order as ToString and also leaves Unit out.
			string str = No + "," + Type + "," + Height + "," + Distance + "," + Disable + "," + Unset;
			settings.SetValue( key, str );
		}

		public void ReadForDesignSymbol( SettingsProvider settings, string key )
		{
			string value = ",,0,,0,false,false";
			settings.GetValue( key, ref value );
			// Missing trailing fields fall back to "0" or "false", so a short value still fills
			// every field; Unit is always reset to "m".
			string[] tokens = value.Split( ',' );
			No = ( tokens.Length > 0 ? tokens[ 0 ] : "" );
			Type = ( tokens.Length > 1 ? tokens[ 1 ] : "" );
			string str = ( tokens.Length > 2 ? tokens[ 2 ] : "0" );
			Height = StringConvert.ToSingle( str );
			Unit = "m";
			str = ( tokens.Length > 3 ? tokens[ 3 ] : "0" );
			Distance = StringConvert.ToDouble( str );
			str = ( tokens.Length > 4 ? tokens[ 4 ] : "false" );
			Disable = StringConvert.ToBoolean( str );
			str = ( tokens.Length > 5 ? tokens[ 5 ] : "false" );
			Unset = StringConvert.ToBoolean( str );
		}

		/// <summary>
		/// No is not compared, so two items with different numbers but the same settings count as
		/// equal. Height must match exactly, while Distance is checked with Calc.IsNearValue.
		/// Returns false for null.
		/// </summary>
		public bool IsEqual( EmergencyLightingItem item )
		{
			if( item == null ) 
			{
				return false;
			}
			if( this.Type != item.Type ) 
			{
				return false;
			}
			if( this.Height != item.Height ) 
			{
				return false;
			}
			if( this.Unit != item.Unit ) 
			{
				return false;
			}
			if( Calc.IsNearValue( this.Distance, item.Distance ) == false ) 
			{
				return false;
			}
			if( this.Disable != item.Disable ) 
			{
				return false;
			}
			if( this.Unset != item.Unset ) 
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 他のインスタンスとの比較結果を取得します。
		/// [IComparable メンバ]
		/// </summary>
		/// <param name="obj">比較するインスタンスを指定します。</param>
		/// <returns>比較結果。-1 または 0 または 1 が返される。</returns>
		public virtual int CompareTo( object obj )
		{
			// 同じ型でない場合は 0 を返す。
			EmergencyLightingItem item = obj as EmergencyLightingItem;
			if( item == null ) 
			{
				return 0;
			}
			int myNo, itemNo;

			// 光源高さの大きいほうが値が小さい。
			if( this.Height != item.Height ) 
			{
				if( this.Height > item.Height ) 
				{
					return -1;
				} 
				else 
				{
					return 1;
				}
			}
			// Only reached when the heights are equal. Items with equal height and an equal key
			// compare as 0, whatever their No.
			myNo = ToNumericForSort( this.Type );
			itemNo = ToNumericForSort( item.Type );
			if( myNo < itemNo ) 
			{
				return -1;
			}
			else if( myNo > itemNo ) 
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Builds the key as tag number × 100 + prefix rank, so the digits after the prefix
		/// outweigh the prefix itself. Example: "A2" gives 0 × 100 + 21 = 21 and "A12" gives 2 ×
		/// 100 + 11 = 211, so A2 sorts first. The "A'1" and "B'1" prefixes are cut after three
		/// characters, the others after two.
		/// </summary>
		private int ToNumericForSort( string type )
		{
			string tag = null;
			int rank = 0;
			if( type.StartsWith( "A1" ) )
			{
				rank = 11;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "A'1" ) )
			{
				rank = 12;
				tag = type.Substring( 3 );
			}
			else if( type.StartsWith( "B1" ) )
			{
				rank = 13;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "B'1" ) )
			{
				rank = 14;
				tag = type.Substring( 3 );
			}
			else if( type.StartsWith( "A2" ) )
			{
				rank = 21;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "B2" ) )
			{
				rank = 22;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "A4" ) )
			{
				rank = 41;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "B4" ) )
			{
				rank = 42;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "A0" ) )
			{
				rank = 43;
				tag = type.Substring( 2 );
			}
			else if( type.StartsWith( "B0" ) )
			{
				rank = 44;
				tag = type.Substring( 2 );
			}
			// An unknown prefix or a non-numeric tag leaves tagNumber at 0. An unknown Type gets key 0
			// and sorts before every known type.
			int tagNumber = 0;
			if( !string.IsNullOrEmpty( tag ) ) 
			{
				int.TryParse( tag, out tagNumber );
			}
			return tagNumber * 100 + rank;
		}
	}
}
