/*
 * Packs four layer flags into the low four bits of one byte: display 0x01, search 0x02, print 0x04
 * and area paint 0x08. Each bool property tests, sets or clears only its own bit. The constructors
 * and casts convert between the four flags, the struct and a raw byte. Every path that accepts a
 * byte masks it with 0x0F, so the upper four bits always stay zero. The default value has no bits
 * set, which is the same as None.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	/****************************************************************************/
	/*! レイヤーマスク                                                          */
	/****************************************************************************/
	public struct LayerMaskState
	{
		/************************************************************************/
		/*! 表示マスクビット                                                    */
		/************************************************************************/
		private const byte	MASK_DISPLAY						= 0x01;
		/************************************************************************/
		/*! 検索マスクビット                                                    */
		/************************************************************************/
		private const byte	MASK_SEARCH							= 0x02;
		/************************************************************************/
		/*! 印刷マスクビット                                                    */
		/************************************************************************/
		private const byte	MASK_PRINT							= 0x04;
		/************************************************************************/
		/*! 領域塗りつぶしマスクビット                                          */
		/************************************************************************/
		private const byte	MASK_PAINT							= 0x08;
		/************************************************************************/
		/*! マスクなし                                                          */
		/************************************************************************/
		private const byte	MASK_NONE							= 0x00;
		/************************************************************************/
		/*! 全てのマスク                                                        */
		/************************************************************************/
		private const byte	MASK_ALL							= 0x0F;
		/************************************************************************/
		/*! マスク値を保持                                                      */
		/************************************************************************/
		private	byte				mask;

		/************************************************************************/
		/*! 表示マスクを行う                                                    */
		/************************************************************************/
		public bool Display 
		{ 
			get 
			{ 
				// A nonzero result after masking means the flag is set; the other bits do not
				// affect it.
				return ( ( mask  & MASK_DISPLAY ) != 0x00 ); 
			} 
			set 
			{ 
				// Clearing ANDs the mask with the bit's complement: ~0x01 is 0xFE after the byte
				// cast, which keeps every other bit. unchecked is needed because ~ works on int
				// and produces a negative value that is then narrowed to a byte.
				if ( value )
					mask |= MASK_DISPLAY;
				else
					mask &= unchecked(  (byte)~MASK_DISPLAY );
			} 
		}
		/************************************************************************/
		/*! 検索マスクを行う                                                    */
		/************************************************************************/
		public bool Search
		{ 
			get 
			{ 
				return ( ( mask  & MASK_SEARCH ) != 0x00 ); 
			} 
			set 
			{ 
				// Sets or clears bit 0x02 only; for example, mask 0x05 becomes 0x07 when this is
				// set to true.
				if ( value )
					mask |= MASK_SEARCH;
				else
					mask &= unchecked(  (byte)~MASK_SEARCH );
			} 
		}
		/************************************************************************/
		/*! 印刷マスクを行う                                                    */
		/************************************************************************/
		public bool Print
		{ 
			get 
			{ 
				return ( ( mask  & MASK_PRINT ) != 0x00 ); 
			} 
			set 
			{ 
				// Bit 0x04; clearing it from 0x0F leaves 0x0B.
				if ( value )
					mask |= MASK_PRINT;
				else
					mask &= unchecked(  (byte)~MASK_PRINT );
			} 
		}
		/************************************************************************/
		/*! 領域塗りつぶしマスクを行う                                          */
		/************************************************************************/
		public bool Paint
		{ 
			get 
			{ 
				return ( ( mask  & MASK_PAINT ) != 0x00 ); 
			} 
			set 
			{ 
				// Bit 0x08, the highest bit the mask can hold.
				if ( value )
					mask |= MASK_PAINT;
				else
					mask &= unchecked(  (byte)~MASK_PAINT );
			} 
		}
		/************************************************************************/
		/*! [None]レイヤーマスクデータ                                          */
		/************************************************************************/
		static public LayerMaskState None = new LayerMaskState( MASK_NONE );
		/************************************************************************/
		/*! [All]レイヤーマスク                                                 */
		/************************************************************************/
		static public LayerMaskState All = new LayerMaskState( MASK_ALL );
		/************************************************************************/
		/*! レイヤーマスク構造体を作成する                                      */
		/************************************************************************/
		public LayerMaskState( [MarshalAs(UnmanagedType.U1)] bool display, 
						   	   [MarshalAs(UnmanagedType.U1)] bool search, 
						       [MarshalAs(UnmanagedType.U1)] bool print, 
							   [MarshalAs(UnmanagedType.U1)] bool paint )
		{
			// The field must be assigned before the property setters can run on this inside a
			// struct constructor. Starting from zero also makes each bit match its argument
			// exactly. MarshalAs U1 on the parameters marshals each bool as a single byte for
			// interop.
			mask = MASK_NONE;
			Display = display;
			Search = search;
			Print = print;
			Paint = paint;
		}
		/************************************************************************/
		/*! レイヤーマスク構造体を作成する                                      */
		/************************************************************************/
		public LayerMaskState( byte value )
		{
			// The upper four bits are discarded: 0xF5 becomes 0x05, which means display and print.
			this.mask = (byte)( value & 0x0F );
		}
		/************************************************************************/
		/*! レイヤーマスク構造体からバイトにキャストする                        */
		/************************************************************************/
		public static explicit operator byte( LayerMaskState state )
		{
			// Returns the raw mask, always between 0x00 and 0x0F.
			return state.mask;
		}
		/************************************************************************/
		/*! バイトからレイヤーマスク構造体にキャストする                        */
		/************************************************************************/
		static public explicit operator LayerMaskState( byte value )
		{
			// Assigning the struct's only field makes this local definitely assigned, so no
			// constructor call is needed.
			LayerMaskState state;

			// Masked the same way as the byte constructor, so (LayerMaskState)0xFF has the same
			// mask as All, and casting it back gives 0x0F.
			state.mask = (byte)( value & 0x0F );

			return state;
		}
	}
}
