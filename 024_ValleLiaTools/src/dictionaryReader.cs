/*
 * Typed read methods over the DictionaryIO key-value store; each returns false when the value
 * cannot be read. Signed integers are read with the unsigned getter of the same width and
 * reinterpreted bit for bit, which matches how DictionaryWriter stores them. Enums are read with
 * the getter that fits their underlying type. The constructors are protected, so only subclasses
 * create readers.
 */
using ValleLia.Math;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	public class DictionaryReader : DictionaryIO
	{
		protected DictionaryReader( DictionaryReader dictionaryReader ) : base( dictionaryReader )
		{
		}

		protected DictionaryReader( int format )
				: base( format )
		{
		}

		/// <summary>
		/// The parameterless form passes format 0 to DictionaryIO.
		/// </summary>
		protected DictionaryReader() : base( 0 )
		{
		}

		/// <summary>
		/// Methods like this one forward to the DictionaryIO getter of the same kind and return its
		/// success flag unchanged.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadID( string key, ref uint id )
		{
			bool result = GetID( key, ref id );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadString( string key, ref string value )
		{
			bool result = GetString( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadSingle( string key, ref float value )
		{
			bool result = GetSingle( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadDouble( string key, ref double value )
		{
			bool result = GetDouble( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadPointF( string key, ref PointF point )
		{
			bool result = GetPointF( key, ref point );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadVectorF( string key, ref PointF vector )
		{
			bool result = GetVectorF( key, ref vector );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadPoint( string key, ref Point point )
		{
			bool result = GetPoint( key, ref point );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadVector( string key, ref Point vector )
		{
			bool result = GetVector( key, ref vector );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadEntityKey( string key, ref EntityKey entityKey )
		{
			// The key is stored as one 64-bit number. A failed read returns false before entityKey
			// is assigned.
			ulong entityKeyValue = 0;

			if ( !GetUInt64( key, ref entityKeyValue ) )
				return false;

			// Rebuilt from the value that DictionaryWriter.WriteEntityKey stores from FullID.
			EntityKey fullEntityKey = new EntityKey( entityKeyValue );

			if ( entityKey != null )
				entityKey = EntityKey.Empty;

			entityKey = fullEntityKey;

			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadBoolean( string key, ref bool value )
		{
			bool result = GetBoolean( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadSByte( string key, ref sbyte value )
		{
			// Read through the byte getter and reinterpreted, so a stored 255 comes back as -1. On
			// failure the caller's value is left as it was.
			byte byteValue = 0;

			if ( !GetByte( key, ref byteValue ) )
				return false;

			value = unchecked((sbyte)byteValue);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadInt16( string key, ref Int16 value )
		{
			UInt16 uint16Value = 0;

			// Same reinterpretation at 16 bits: a stored 65535 comes back as -1.
			if ( !GetUInt16(key, ref uint16Value ) )
				return false;

			value = unchecked((Int16)uint16Value);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadInt32( string key, ref Int32 value )
		{
			UInt32 uint32Value = 0;

			if ( !GetUInt32( key, ref uint32Value ) )
				return false;

			// A stored 4294967294 comes back as -2.
			value = unchecked((Int32)uint32Value);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadInt64( string key, ref Int64 value )
		{
			UInt64 uint64Value = 0;

			if ( !GetUInt64( key, ref uint64Value ) )
				return false;

			value = unchecked((Int64)uint64Value);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadByte( string key, ref byte value )
		{
			bool result = GetByte( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt16( string key, ref UInt16 value )
		{
			bool result = GetUInt16( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt32( string key, ref UInt32 value )
		{
			bool result = GetUInt32( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt64( string key, ref UInt64 value )
		{
			bool result = GetUInt64( key, ref value );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadEnum<TInput>( string key, ref TInput value )
			where TInput : Enum
		{
			string stringValue;
			// For an enum type, Type.GetTypeCode gives the code of its underlying integer type, so
			// the branch depends on the enum's declared width; for example, an enum declared ":
			// byte" takes the Byte branch.
			switch ( Type.GetTypeCode( value.GetType() ) )
			{
				case TypeCode.SByte:
					{
						SByte sbyteValue = 0;

						if ( !ReadSByte( key, ref sbyteValue ) )
							return false;

						// Any exception from the conversion turns into a false return.
						try
						{
							// Widened to int before Enum.ToObject turns the number into the enum
							// value.
							int value2 = unchecked((int)sbyteValue);
							value = (TInput)Enum.ToObject( typeof( TInput ), value2 );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				// Every width follows the same pattern: read with the matching Read method, then
				// convert, returning false if either step fails.
				case TypeCode.Byte:
					{
						byte byteValue = 0;

						if ( !ReadByte( key, ref byteValue ) )
							return false;

						try
						{
							// Enum.ToObject accepts numbers that have no named member, so such
							// values still load.
							value = (TInput)Enum.ToObject( typeof( TInput ), byteValue );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.Int16:
					{
						Int16 int16Value = 0;

						if ( !ReadInt16( key, ref int16Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), int16Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.UInt16:
					{
						UInt16 uint16Value = 0;

						if ( !ReadUInt16( key, ref uint16Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), uint16Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.Int32:
					{
						int int32Value = 0;

						if ( !ReadInt32( key, ref int32Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), int32Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.UInt32:
					{
						UInt32 uint32Value = 0;

						if ( !ReadUInt32( key, ref uint32Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), uint32Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.Int64:
					{
						Int64 int64Value = 0;

						if ( !ReadInt64( key, ref int64Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), int64Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				case TypeCode.UInt64:
					{
						UInt64 uint64Value = 0;

						if ( !ReadUInt64( key, ref uint64Value ) )
							return false;

						try
						{
							value = (TInput)Enum.ToObject( typeof( TInput ), uint64Value );
						}
						catch ( Exception )
						{
							return false;
						}

						break;
					}
				default:
					{
						// Any other type code uses the text form that DictionaryWriter.WriteEnum
						// writes, and StringConvert.ToEnum turns that text back into a value.
						stringValue = null;

						if ( !ReadString( key, ref stringValue ) )
							return false;

						value = StringConvert.ToEnum<TInput>( stringValue );
						break;
					}
			}

			GC.KeepAlive( this );
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadObject ( string key, ref Object @object )
		{
			bool result = GetObject( key, ref @object );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadStringArray( string key, ref string[] valueArray )
		{
			// Array reads forward to the DictionaryIO getter of the same element type.
			bool result = GetStringArray( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadSingleArray( string key, ref float[] valueArray )
		{
			bool result = GetSingleArray( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadDoubleArray( string key, ref double[] valueArray )
		{
			bool result = GetDoubleArray( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadBooleanArray( string key, ref bool[] valueArray )
		{
			bool result = GetBooleanArray( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadByteArray( string key, ref byte[] valueArray )
		{
			bool result = GetByteArray( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt16Array( string key, ref UInt16[] valueArray )
		{
			bool result = GetUInt16Array( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt32Array( string key, ref UInt32[] valueArray )
		{
			bool result = GetUInt32Array( key, ref valueArray );
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReadUInt64Array( string key, ref UInt64[] valueArray )
		{
			bool result = GetUInt64Array( key, ref valueArray );
			return result;
		}
	}
}
