/*
 * Text helpers for numbering, width conversion, cleanup, and simple CSV and command-line
 * splitting. Numbering works on the run of same-kind characters at the end of a string:
 * GetStringNumberType takes the kind from the last character, GetCounterStart finds where the run
 * begins, and CountText steps it as a decimal number or as a bijective base-26 letter sequence
 * through AlphaToInt and IntToAlpha, keeping the head text. The other members are independent and
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace ValleLia.Math
{
	public static partial class StringConvert
	{
		/// <summary>
		/// 番号の文字の種類。GetStringNumberType は末尾の番号の種類を返す。
		/// 同じ値の別名は呼び出し側ごとの呼び方。
		/// </summary>
		public enum NumberType
		{
			/// <summary>
			/// Real and HalfWithMinus are only options for ToHalfNumber and are never returned by
			/// GetCharNumberType; aliases share values, so a switch cannot list two names of one
			/// value.
			/// </summary>
			InvalidType = 0,
			NumberHalf,
			NumberFull,
			EnglishLargeHalf,
			EnglishSmallHalf,
			EnglishLargeFull,
			EnglishSmallFull,
			Real,
			HalfWithMinus,
			Number = NumberHalf,
			Integer = NumberHalf,
			HalfWidthNumber = NumberHalf,
			FullWidthNumber = NumberFull,
			Alphabet = EnglishLargeHalf,
			UpperNumber = EnglishLargeHalf,
			SmallAlphabet = EnglishSmallHalf,
			LowerNumber = EnglishSmallHalf,
		}

		private static NumberType GetCharNumberType( char c )
		{
			// Only ASCII and fullwidth digits and basic Latin letters count; symbols, kana and
			// accented letters are InvalidType.
			if( c >= '0' && c <= '9' ) return NumberType.NumberHalf;
			if( c >= '０' && c <= '９' ) return NumberType.NumberFull;
			if( c >= 'A' && c <= 'Z' ) return NumberType.EnglishLargeHalf;
			if( c >= 'a' && c <= 'z' ) return NumberType.EnglishSmallHalf;
			if( c >= 'Ａ' && c <= 'Ｚ' ) return NumberType.EnglishLargeFull;
			if( c >= 'ａ' && c <= 'ｚ' ) return NumberType.EnglishSmallFull;
			return NumberType.InvalidType;
		}

		// 種類ごとの先頭の文字 ('0', 'A' など)
		private static char GetFirstChar( NumberType type )
		{
			switch( type )
			{
				case NumberType.NumberHalf: return '0';
				case NumberType.NumberFull: return '０';
				case NumberType.EnglishLargeHalf: return 'A';
				case NumberType.EnglishSmallHalf: return 'a';
				case NumberType.EnglishLargeFull: return 'Ａ';
				// Only the four letter kinds reach here from CountText, so the default stands for
				// EnglishSmallFull.
				default: return 'ａ';
			}
		}

		// 末尾の番号の種類 ("A-12" は NumberHalf、"1-B" は EnglishLargeHalf)。なければ InvalidType
		public static NumberType GetStringNumberType( string text )
		{
			if( string.IsNullOrEmpty( text ) ) return NumberType.InvalidType;
			// An empty string or a last character outside the six kinds gives InvalidType, so A-1.
			// has no number.
			return GetCharNumberType( text[text.Length - 1] );
		}

		// 末尾の同じ種類の文字の並びの開始位置
		private static int GetCounterStart( string text, NumberType type )
		{
			// Starts past the end and walks left while the kind matches; B-012 with NumberHalf
			// gives 2, so the counter is 012.
			int i = text.Length;
			while( i > 0 && GetCharNumberType( text[i - 1] ) == type ) i--;
			return i;
		}

		// 末尾の番号を 1 進める。数字は桁数を保ち ("A09" → "A10")、英字は "Z" → "AA"。番号がなければそのまま
		public static string GetCountupText( string text )
		{
			return CountText( text, 1 );
		}

		// 末尾の番号を 1 戻す。0 ("A" の英字は "A") より小さくはしない
		public static string GetCountDownText( string text )
		{
			return CountText( text, -1 );
		}

		public static string GetNextText( string text )
		{
			return GetCountupText( text );
		}

		private static string CountText( string text, int step )
		{
			NumberType type = GetStringNumberType( text );
			// No trailing number: the text comes back unchanged.
			if( type == NumberType.InvalidType ) return text;
			int start = GetCounterStart( text, type );
			string counter = text.Substring( start );
			string head = text.Substring( 0, start );
			if( type == NumberType.NumberHalf || type == NumberType.NumberFull )
			{
				// Longer digit runs could overflow long after the step, so they are returned as
				// is; 18 nines plus 1 is 10^18, which still fits.
				if( counter.Length > 18 ) return text;
				// Fullwidth digits are made halfwidth so long.Parse can read them; halfwidth
				// digits pass through.
				long value = long.Parse( ToHalfNumber( counter, NumberType.NumberFull ) ) + step;
				// Clamped at 0 and left-padded to the old width: A09 up gives A10, 99 up gives
				// 100, A00 down stays A00.
				string digits = System.Math.Max( value, 0 ).ToString().PadLeft( counter.Length, '0' );
				return head + ( ( type == NumberType.NumberFull ) ? ToFullNumber( digits ) : digits );
			}
			// The first letter counts as 1, and clamping at 1 keeps A down at A; Z is 26, plus 1
			// is 27, which IntToAlpha writes as AA.
			int number = System.Math.Max( AlphaToInt( counter, GetFirstChar( type ) ) + step, 1 );
			return head + IntToAlpha( number, GetFirstChar( type ) );
		}

		// 大きい方の番号 (文字数が多い方、同じなら文字順で後の方)
		public static string GetMaxText( string a, string b )
		{
			if( string.IsNullOrEmpty( b ) ) return a;
			if( string.IsNullOrEmpty( a ) ) return b;
			// Length wins first, so A10 beats A9 even though ordinal order puts A9 after A10.
			if( a.Length != b.Length ) return ( a.Length > b.Length ) ? a : b;
			return ( string.CompareOrdinal( a, b ) >= 0 ) ? a : b;
		}

		//------------------------------------------------------------------
		// 英字の番号 ("A"=1, "Z"=26, "AA"=27 ...)。読めない文字列は 0、1 未満の値は空文字列
		private static int AlphaToInt( string text, char first )
		{
			if( string.IsNullOrEmpty( text ) ) return 0;
			int value = 0;
			foreach( char c in text )
			{
				int digit = c - first + 1;
				// Any character outside the 26 letters of this kind makes the whole value 0.
				if( digit < 1 || digit > 26 ) return 0;
				value = value * 26 + digit;
			}
			return value;
		}

		private static string IntToAlpha( int value, char first )
		{
			StringBuilder sb = new StringBuilder();
			// Zero or negative values give an empty string.
			while( value > 0 )
			{
				// Subtracting 1 first makes the digits run 1 to 26 with no zero: 27 gives 26 % 26
				// = 0, the first letter, then 26 / 26 = 1, the first letter again, so AA.
				int digit = ( value - 1 ) % 26;
				sb.Insert( 0, (char)( first + digit ) );
				value = ( value - 1 ) / 26;
			}
			return sb.ToString();
		}

		public static int GetHalfAlphaLToInt( string text ) { return AlphaToInt( text, 'A' ); }
		public static int GetHalfAlphaSToInt( string text ) { return AlphaToInt( text, 'a' ); }
		public static int GetFullAlphaLToInt( string text ) { return AlphaToInt( text, 'Ａ' ); }
		public static int GetFullAlphaSToInt( string text ) { return AlphaToInt( text, 'ａ' ); }
		public static string GetHalfAlphaLToString( int value ) { return IntToAlpha( value, 'A' ); }
		public static string GetHalfAlphaSToString( int value ) { return IntToAlpha( value, 'a' ); }
		public static string GetFullAlphaLToString( int value ) { return IntToAlpha( value, 'Ａ' ); }
		public static string GetFullAlphaSToString( int value ) { return IntToAlpha( value, 'ａ' ); }

		//------------------------------------------------------------------
		// 全角の数字を半角にする。Real と HalfWithMinus は符号・小数点・桁区切りも半角にする
		public static string ToHalfNumber( string text, NumberType type )
		{
			if( text == null ) return null;
			StringBuilder sb = new StringBuilder( text.Length );
			// Signs convert for Real and HalfWithMinus, while '+', '.' and ',' convert only for
			// Real; other types convert digits only.
			bool sign = type == NumberType.Real || type == NumberType.HalfWithMinus;
			foreach( char c in text )
			{
				// Fullwidth digits map by offset from '０', e.g. '７' becomes '7'.
				if( c >= '０' && c <= '９' ) sb.Append( (char)( c - '０' + '0' ) );
				else if( sign && ( c == '－' || c == '−' ) ) sb.Append( '-' );
				else if( type == NumberType.Real && c == '＋' ) sb.Append( '+' );
				else if( type == NumberType.Real && c == '．' ) sb.Append( '.' );
				else if( type == NumberType.Real && c == '，' ) sb.Append( ',' );
				else sb.Append( c );
			}
			return sb.ToString();
		}

		// 半角の数字を全角にする
		public static string ToFullNumber( string text )
		{
			if( text == null ) return null;
			StringBuilder sb = new StringBuilder( text.Length );
			foreach( char c in text )
			{
				// Only ASCII digits change; signs and points stay halfwidth.
				sb.Append( ( c >= '0' && c <= '9' ) ? (char)( c - '0' + '０' ) : c );
			}
			return sb.ToString();
		}

		// 半角カナを全角カナにする (濁点・半濁点は前の文字と合わせる)
		public static string ToFullKana( string text )
		{
			if( text == null ) return null;
			StringBuilder sb = new StringBuilder( text.Length );
			int i = 0;
			while( i < text.Length )
			{
				// Collects a run of U+FF61 to U+FF9F so NFKC sees each voiced mark next to the
				// kana before it and merges the pair into one fullwidth character.
				int start = i;
				while( i < text.Length && text[i] >= '\uff61' && text[i] <= '\uff9f' ) i++;
				if( i > start )
				{
					sb.Append( text.Substring( start, i - start ).Normalize( NormalizationForm.FormKC ) );
				}
				else
				{
					// Characters outside the range are copied untouched, so NFKC does not alter
					// fullwidth letters or other text.
					sb.Append( text[i++] );
				}
			}
			return sb.ToString();
		}

		// ASCII の表示文字と半角カナ
		public static bool IsHalfWidthCharacter( char c )
		{
			// Compares by code point: everything up to U+007E, control characters included, plus
			// U+FF61 to U+FF9F.
			return c <= '\u007e' || ( c >= '\uff61' && c <= '\uff9f' );
		}

		//------------------------------------------------------------------
		// 制御文字を取り除く
		public static string RemoveControl( string text )
		{
			if( text == null ) return null;
			// char.IsControl also matches tab, CR and LF, so line breaks go too.
			return new string( text.Where( c => !char.IsControl( c ) ).ToArray() );
		}

		// 改行文字を取り除く
		public static string RemoveReturnCode( string text )
		{
			if( text == null ) return null;
			return text.Replace( "\r", "" ).Replace( "\n", "" );
		}

		// 改行を CR LF にそろえる
		public static string ReplaceLFtoCRLF( string text )
		{
			if( text == null ) return null;
			// CRLF is first collapsed to LF so it does not become CR CR LF; a lone CR is left as
			// is.
			return text.Replace( "\r\n", "\n" ).Replace( "\n", "\r\n" );
		}

		// '\' と '¥' を空白にする
		public static string ConvertYenToSpace( string text )
		{
			if( text == null ) return null;
			return text.Replace( '\\', ' ' ).Replace( '¥', ' ' );
		}

		// zonesText の後ろに delimiter で "name外" を加える
		public static string AddOutsideZoneName( string name, string zonesText, string delimiter )
		{
			string outside = name + "外";
			// Empty zonesText gives just the outside name; name A with zonesText 1,2 gives 1,2,A外.
			return string.IsNullOrEmpty( zonesText ) ? outside : zonesText + delimiter + outside;
		}

		public static string AddOutsideZoneName( string name, string zonesText )
		{
			return AddOutsideZoneName( name, zonesText, "," );
		}

		public static string AddOutsideZoneName( string name )
		{
			return AddOutsideZoneName( name, null );
		}

		// "1FL+1000" のような基準階からの高さ
		public static string ToStringFromHeight( string baseFloorName, double height )
		{
			// Writes the magnitude with at most three decimals and no trailing zeros, sign
			// separately: 1FL with -250.5 gives 1FL-250.5, and 0 gives 1FL+0; the decimal
			// separator follows the current culture.
			return baseFloorName + ( ( height < 0 ) ? "-" : "+" ) + System.Math.Abs( height ).ToString( "0.###" );
		}

		public static string ToStringEntityList( string[] values )
		{
			// string.Join writes null elements as empty.
			return ( values == null ) ? string.Empty : string.Join( ",", values );
		}

		public static string GetTabString( string[] values )
		{
			return ( values == null ) ? string.Empty : string.Join( "\t", values );
		}

		//------------------------------------------------------------------
		// CSV の 1 行。',' '"' 改行を含む値は '"' で囲み、中の '"' は 2 つにする
		public static string GetCsvString( params string[] values )
		{
			if( values == null ) return string.Empty;
			return string.Join( ",", values.Select( v =>
			{
				v = v ?? string.Empty;
				// Only values holding a comma, quote or line break are quoted: a and b"c give
				// a,"b""c"; null becomes an empty field.
				return ( v.IndexOfAny( new char[] { ',', '"', '\r', '\n' } ) >= 0 ) ? "\"" + v.Replace( "\"", "\"\"" ) + "\"" : v;
			} ) );
		}

		// GetCsvString の逆。閉じていない '"' は行末までを値とする
		public static List<string> SplitCsvString( string line )
		{
			return SplitCsvString( line, ',' );
		}

		public static List<string> SplitCsvString( string line, char separator )
		{
			List<string> values = new List<string>();
			// Null gives an empty list, while an empty line gives one empty value.
			if( line == null ) return values;
			StringBuilder sb = new StringBuilder();
			bool quoted = false;
			for( int i = 0; i < line.Length; i++ )
			{
				char c = line[i];
				// Inside quotes a doubled quote is one literal quote and a single quote ends
				// quoting, so a,"b,c",d splits into a, b,c and d.
				if( quoted )
				{
					if( c == '"' && i + 1 < line.Length && line[i + 1] == '"' ) { sb.Append( '"' ); i++; }
					else if( c == '"' ) quoted = false;
					else sb.Append( c );
				}
				else if( c == '"' ) quoted = true;
				else if( c == separator ) { values.Add( sb.ToString() ); sb.Clear(); }
				else sb.Append( c );
			}
			// The last value is always added, so a trailing separator yields a final empty value.
			values.Add( sb.ToString() );
			return values;
		}

		// コマンドラインを引数に分ける。'"' で囲んだ部分は空白を含めて 1 つ
		public static string[] ParseRawCommandLine( string commandLine )
		{
			List<string> args = new List<string>();
			if( commandLine == null ) return args.ToArray();
			StringBuilder sb = new StringBuilder();
			bool quoted = false, any = false;
			foreach( char c in commandLine )
			{
				// Quotes toggle quoting and are dropped; setting any lets "" stand as an empty
				// argument.
				if( c == '"' ) { quoted = !quoted; any = true; }
				else if( !quoted && char.IsWhiteSpace( c ) )
				{
					// Whitespace outside quotes ends an argument only once one has begun, so runs
					// of spaces add nothing; run "C:\My Dir" x gives three arguments.
					if( any ) { args.Add( sb.ToString() ); sb.Clear(); any = false; }
				}
				else { sb.Append( c ); any = true; }
			}
			if( any ) args.Add( sb.ToString() );
			return args.ToArray();
		}

		// フォントファミリ名の比較 (英語名・日本語名のどちらでもよい、大文字小文字を問わない)
		public static bool IsEqualFontFamilyName( FontFamily family, string name )
		{
			if( family == null || name == null ) return false;
			// Matches the family's Name or either name GetName returns for the two language IDs,
			// ignoring case.
			return string.Equals( family.Name, name, StringComparison.OrdinalIgnoreCase )
				|| string.Equals( family.GetName( 1033 ), name, StringComparison.OrdinalIgnoreCase )
				|| string.Equals( family.GetName( 1041 ), name, StringComparison.OrdinalIgnoreCase );
		}

		/// <summary>
		/// 名前の並べ替えに使う文字の順番: [0] カタカナのいろは順, [1] カタカナの五十音順,
		/// [2] ひらがなのいろは順, [3] ひらがなの五十音順, [4] 全角英大文字, [5] 全角英小文字。
		/// </summary>
		public static Dictionary<int, List<string>> GetStringListBySpecificGroup()
		{
			const string irohaKatakana = "イロハニホヘトチリヌルヲワカヨタレソツネナラムウヰノオクヤマケフコエテアサキユメミシヱヒモセスン";
			const string aiueoKatakana = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲン";
			Func<string, List<string>> toList = text => text.Select( c => c.ToString() ).ToList();
			// Hiragana stand 0x60 below the katakana of the same sound.
			Func<string, string> toHiragana = text => new string( text.Select( c => (char)( c - 0x60 ) ).ToArray() );
			// A new dictionary and new lists are built on each call, so a caller's changes never
			// reach other callers.
			return new Dictionary<int, List<string>>
			{
				{ 0, toList( irohaKatakana ) },
				{ 1, toList( aiueoKatakana ) },
				{ 2, toList( toHiragana( irohaKatakana ) ) },
				{ 3, toList( toHiragana( aiueoKatakana ) ) },
				{ 4, Enumerable.Range( 'Ａ', 26 ).Select( c => ( (char)c ).ToString() ).ToList() },
				{ 5, Enumerable.Range( 'ａ', 26 ).Select( c => ( (char)c ).ToString() ).ToList() },
			};
		}
	}
}
