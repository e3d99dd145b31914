/*
 * Typed write methods over the DictionaryIO store; each returns the success flag of the matching
 * Add method. Signed integers are cast to the unsigned type of the same width before storing, and
 * DictionaryReader reverses that cast. Enums are stored by their underlying integer type, or as
 * text for any other type code. Only subclasses can create writers.
 */
using ValleLia.Math;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	public class DictionaryWriter : DictionaryIO
	{
		protected DictionaryWriter( DictionaryWriter dictionaryWriter ) : base( dictionaryWriter )
		{
		}

		protected DictionaryWriter( int format )
				: base( format )
		{
		}

		protected DictionaryWriter() : base( 0 )
		{
		}

		/// <summary>
		/// Methods like this one forward to the DictionaryIO Add method of the same kind.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteID( string key, uint id )
		{
			bool result = AddID( key, id );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteString( string key, string value )
		{
			bool result = AddString( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteSingle( string key, float value )
		{
			bool result = AddSingle( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteDouble( string key, double value )
		{
			bool result = AddDouble( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WritePointF( string key, PointF point )
		{
			bool result = AddPointF( key, point );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteVectorF( string key, PointF vector )
		{
			bool result = AddVectorF( key, vector );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WritePoint( string key, Point point )
		{
			bool result = AddPoint( key, point );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteVector( string key, Point vector )
		{
			bool result = AddVector( key, vector );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteEntityKey( string key, EntityKey entityKey )
		{
			// Only FullID is stored, and DictionaryReader.ReadEntityKey rebuilds the key from it.
			bool result = AddUInt64( key, entityKey.FullID );
			GC.KeepAlive( this );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteBoolean( string key, [MarshalAs(UnmanagedType.U1)] bool value )
		{
			bool result = AddBoolean( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteSByte( string key, sbyte value )
		{
			// The bits are kept unchanged: -1 is stored as byte 255, and ReadSByte reads it back
			// as -1.
			bool result = AddByte( key, unchecked((byte)value) );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteInt16( string key, Int16 value )
		{
			// Same cast at 16 bits: -1 is stored as 65535.
			bool result = AddUInt16( key, unchecked((UInt16)value ) );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteInt32( string key, Int32 value )
		{
			// At 32 bits, -2 is stored as 4294967294.
			bool result = AddUInt32( key, unchecked((UInt32)value) );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteInt64( string key, Int64 value )
		{
			bool result = AddUInt64( key, unchecked((UInt64)value) );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteByte( string key, byte value )
		{
			bool result = AddByte( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt16( string key, UInt16 value )
		{
			bool result = AddUInt16( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt32( string key, UInt32 value )
		{
			bool result = AddUInt32( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt64( string key, UInt64 value )
		{
			bool result = AddUInt64( key, value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteEnum<TInput>( string key, TInput value )
			where TInput : Enum
		{
			bool result;
			// Branches on the enum's underlying type. The boxed value is unboxed to that type,
			// which the runtime allows for enums, so an enum declared ": short" with value 3 is
			// stored as 3 by WriteInt16.
			switch ( Type.GetTypeCode( value.GetType() ) )
			{
				case TypeCode.SByte:
					result = WriteSByte( key, unchecked((sbyte)(object)value ));
					break;
				case TypeCode.Byte:
					result = WriteByte( key, unchecked( (byte)(object)value ) );
					break;
				case TypeCode.Int16:
					result = WriteInt16( key, unchecked((Int16)(object)value ) );
					break;
				case TypeCode.UInt16:
					result = WriteUInt16( key, unchecked((UInt16)(object)value ) );
					break;
				case TypeCode.Int32:
					result = WriteInt32( key, unchecked((int)(object)value ) );
					break;
				case TypeCode.UInt32:
					result = WriteUInt32( key, unchecked((UInt32)(object)value ) );
					break;
				case TypeCode.Int64:
					result = WriteInt64( key, unchecked((Int64)(object)value ) );
					break;
				case TypeCode.UInt64:
					result = WriteUInt64( key, unchecked((UInt64)(object)value ) );
					break;
				default:
					// Fallback text form, which ReadEnum's default branch reads back.
					result = WriteString( key, value.ToString() );
					break;
			}

			GC.KeepAlive( this );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteObject( string key, object @object )
		{
			// Object and array writes forward to the DictionaryIO Add method of the same kind.
			bool result = AddObject( key, @object );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteStringArray( string key, string[] valueArray )
		{
			bool result = AddStringArray( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteSingleArray( string key, float[] valueArray )
		{
			bool result = AddSingleArray( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteDoubleArray( string key, double[] valueArray )
		{
			bool result = AddDoubleArray( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteBooleanArray( string key, bool[] valueArray )
		{
			bool result = AddBooleanArray( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteByteArray( string key, byte[] valueArray )
		{
			bool result = AddByteArray( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt16Array( string key, UInt16[] valueArray )
		{
			bool result = AddUInt16Array( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt32Array( string key, UInt32[] valueArray )
		{
			bool result = AddUInt32Array( key, valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WriteUInt64Array( string key, UInt64[] valueArray )
		{
			bool result = AddUInt64Array( key, valueArray );
			return result;
		}
	}
}
