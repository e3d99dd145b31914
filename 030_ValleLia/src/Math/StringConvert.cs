/*
 * Converts between strings and values without ever throwing. Each ToXxx reader parses its type
 * with the invariant culture and falls back to zero, false or the type's default. The Split and
 * array helpers apply those readers to each element, and Join writes values back in the same
 * invariant form so the arrays round-trip. A small evaluator computes arithmetic text, with
 * CalcAdd, CalcMul and CalcUnary sharing one position index. Other helpers split names into text
 * and number runs for natural ordering, and read or edit the "(…)" and "[…]" parameters attached
 * to names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ValleLia.Math
{
	/// <summary>
	/// 文字列と値の変換。読めない文字列・空文字列・null は例外にせず 0 (false, 既定値) を返す。
	/// 数値は前後の空白を除き、小数点は '.' で読む (カルチャに依らない、桁区切りの ',' は読まない)。
	/// </summary>
	public static partial class StringConvert
	{
		/// <summary>
		/// Every parse and format here goes through this culture, so results do not change with the
		/// machine's regional settings.
		/// </summary>
		private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		//------------------------------------------------------------------
		// 数値
		public static double ToDouble( this string value )
		{
			double result;
			// NumberStyles.Float allows a sign, an exponent and a decimal point but no thousands
			// separator, so "1,000" fails and gives 0 while " -1.5e3 " gives -1500.
			if( value != null && double.TryParse( value.Trim(), NumberStyles.Float, Invariant, out result ) )
			{
				return result;
			}
			return 0.0;
		}

		// 負の値は 0 にする
		public static double ToDoublePositive( string value )
		{
			// An unreadable string already gives 0, so "abc" and "-5" both end as 0.
			return System.Math.Max( ToDouble( value ), 0.0 );
		}

		// "20A", "φ100", "100x50" のような設備サイズの先頭の数値 ("サイズ未定" などは 0)
		public static double ToDoubleFacilitySize( string value )
		{
			if( string.IsNullOrEmpty( value ) ) return 0.0;
			// Skips everything before the first digit or '.', then takes the run of digits and
			// dots: "φ100" reads "100" and "100x50" stops at 'x' and gives 100. A run such as
			// "1.2.3" does not parse and gives 0.
			int start = 0;
			while( start < value.Length && !char.IsDigit( value[start] ) && value[start] != '.' ) start++;
			int end = start;
			while( end < value.Length && ( char.IsDigit( value[end] ) || value[end] == '.' ) ) end++;
			return ToDouble( value.Substring( start, end - start ) );
		}

		public static float ToSingle( this string value )
		{
			// A double outside the float range becomes infinity, and extra precision is rounded
			// away.
			return (float)ToDouble( value );
		}

		/// <summary>
		/// Both helpers leave result at 0 when value is null or parsing fails. NumberStyles.Integer
		/// allows only a sign and surrounding whitespace, so "1.0" and "1e3" fail.
		/// </summary>
		private static bool TryInteger( string value, out long result )
		{
			result = 0;
			return value != null && long.TryParse( value.Trim(), NumberStyles.Integer, Invariant, out result );
		}

		private static bool TryUnsigned( string value, out ulong result )
		{
			result = 0;
			return value != null && ulong.TryParse( value.Trim(), NumberStyles.Integer, Invariant, out result );
		}

		// 整数は整数の表記だけを読み、型の範囲を超える値も 0 にする（ToUInt16 だけは short の表記も同じ 16 ビットとして読む）
		public static short ToInt16( this string value )
		{
			long v;
			// Parsing as long first and then checking the range turns overflow into 0, so "40000"
			// gives 0 rather than wrapping.
			return ( TryInteger( value, out v ) && v >= short.MinValue && v <= short.MaxValue ) ? (short)v : (short)0;
		}

		public static int ToInt32( this string value )
		{
			long v;
			return ( TryInteger( value, out v ) && v >= int.MinValue && v <= int.MaxValue ) ? (int)v : 0;
		}

		public static long ToInt64( string value )
		{
			long v;
			return TryInteger( value, out v ) ? v : 0L;
		}

		public static byte ToByte( string value )
		{
			ulong v;
			// A leading '-' fails the unsigned parse, so "-1" gives 0 here.
			return ( TryUnsigned( value, out v ) && v <= byte.MaxValue ) ? (byte)v : (byte)0;
		}

		// A short's text reads as the same 16 bits: callers cast it back, so "-1" (a default pen) stays -1
		public static ushort ToUInt16( string value )
		{
			long v;
			// The accepted range runs from short.MinValue to ushort.MaxValue, so "-1" becomes
			// 65535 while "-32769" and "65536" give 0.
			return ( TryInteger( value, out v ) && v >= short.MinValue && v <= ushort.MaxValue ) ? (ushort)v : (ushort)0;
		}

		public static uint ToUInt32( this string value )
		{
			ulong v;
			return ( TryUnsigned( value, out v ) && v <= uint.MaxValue ) ? (uint)v : 0u;
		}

		public static ulong ToUInt64( string value )
		{
			ulong v;
			return TryUnsigned( value, out v ) ? v : 0ul;
		}

		// 16進数 ("FF", "0xFF", "#FF")
		public static uint ToUInt32Hex( string value )
		{
			if( value == null ) return 0u;
			string s = value.Trim();
			// Only one prefix is removed, so "#0xFF" keeps "0xFF", which the hex parse rejects,
			// giving 0.
			if( s.StartsWith( "#" ) ) s = s.Substring( 1 );
			else if( s.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) ) s = s.Substring( 2 );
			uint result;
			// AllowHexSpecifier takes hex digits only, with no sign or prefix. More than eight
			// significant digits overflow and give 0.
			return uint.TryParse( s, NumberStyles.AllowHexSpecifier, Invariant, out result ) ? result : 0u;
		}

		public static int ToInt32Hex( string value )
		{
			// Reinterprets the bits, so "FFFFFFFF" gives -1 and "80000000" gives int.MinValue.
			return unchecked( (int)ToUInt32Hex( value ) );
		}

		// "True"/"False" (大文字小文字を問わない) と数値 (0 以外が true)。それ以外は false
		public static bool ToBoolean( this string value )
		{
			if( value == null ) return false;
			string s = value.Trim();
			bool result;
			// The words are tried first. After that any number counts, so "1" and "-0.5" are true
			// while "0", "0.0" and "yes" are false.
			if( bool.TryParse( s, out result ) ) return result;
			double d;
			return double.TryParse( s, NumberStyles.Float, Invariant, out d ) && d != 0.0;
		}

		// 列挙子の名前 (大文字小文字を問わない、"A, B" の組み合わせや数値も可)。読めなければ既定値
		public static T ToEnum<T>( this string value )
		{
			if( !string.IsNullOrWhiteSpace( value ) )
			{
				try
				{
					// With ignoreCase, Enum.Parse accepts names, comma-joined names and numeric
					// strings, even a number no member has. For View.Axis, "plan" gives Z because
					// Plan is an alias of Z.
					return (T)Enum.Parse( typeof( T ), value.Trim(), true );
				}
				catch( ArgumentException )
				{
				}
				catch( OverflowException )
				{
				}
			}
			// Unknown names, a T that is not an enum (ArgumentException) and numbers too large for
			// the underlying type (OverflowException) all land here.
			return default( T );
		}

		// 日付 ("yyyy/MM/dd HH:mm:ss" など)。読めなければ DateTime.MinValue
		public static DateTime ToDateTime( string value )
		{
			DateTime result = DateTime.MinValue;
			// The return value can be ignored because result keeps MinValue whenever parsing
			// fails.
			TryToDateTime( value, ref result, true );
			return result;
		}

		// allowCurrentCulture が false のときは "yyyy/MM/dd HH:mm:ss" と "yyyy/MM/dd" だけを読む
		public static bool TryToDateTime( string value, ref DateTime result, bool allowCurrentCulture )
		{
			if( string.IsNullOrWhiteSpace( value ) ) return false;
			DateTime d;
			// The two exact patterns are always tried first. The loose parse uses the current
			// culture, so when allowCurrentCulture is true the same text can read differently on
			// machines with different regional settings.
			if( DateTime.TryParseExact( value.Trim(), new string[] { "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd" }, Invariant, DateTimeStyles.None, out d )
				|| ( allowCurrentCulture && DateTime.TryParse( value.Trim(), out d ) ) )
			{
				// result is written only on success, so a caller can preload a default that
				// survives a failed parse.
				result = d;
				return true;
			}
			return false;
		}

		//------------------------------------------------------------------
		// 区切り文字列と配列
		private static string[] SplitValues( string value, char separator )
		{
			// Without this check, splitting "" would yield one empty element and the array readers
			// would return {0} instead of an empty array. "1,,2" still gives three elements, with
			// the middle one read as 0.
			if( string.IsNullOrEmpty( value ) ) return new string[0];
			return value.Split( separator );
		}

		public static double[] SplitToDouble( string value, char separator ) { return SplitValues( value, separator ).Select( ToDouble ).ToArray(); }
		public static short[] SplitToInt16( string value, char separator ) { return SplitValues( value, separator ).Select( ToInt16 ).ToArray(); }
		public static int[] SplitToInt32( string value, char separator ) { return SplitValues( value, separator ).Select( ToInt32 ).ToArray(); }
		public static uint[] SplitToUInt32( string value, char separator ) { return SplitValues( value, separator ).Select( ToUInt32 ).ToArray(); }

		// ',' 区切りの配列
		public static double[] ToDoubleArray( string value ) { return SplitToDouble( value, ',' ); }
		public static float[] ToSingleArray( string value ) { return SplitValues( value, ',' ).Select( ToSingle ).ToArray(); }
		public static short[] ToInt16Array( string value ) { return SplitToInt16( value, ',' ); }
		public static int[] ToInt32Array( string value ) { return SplitToInt32( value, ',' ); }
		public static long[] ToInt64Array( string value ) { return SplitValues( value, ',' ).Select( ToInt64 ).ToArray(); }
		public static byte[] ToByteArray( string value ) { return SplitValues( value, ',' ).Select( ToByte ).ToArray(); }
		public static ushort[] ToUInt16Array( string value ) { return SplitValues( value, ',' ).Select( ToUInt16 ).ToArray(); }
		public static uint[] ToUInt32Array( string value ) { return SplitToUInt32( value, ',' ); }
		public static ulong[] ToUInt64Array( string value ) { return SplitValues( value, ',' ).Select( ToUInt64 ).ToArray(); }
		public static bool[] ToBooleanArray( string value ) { return SplitValues( value, ',' ).Select( ToBoolean ).ToArray(); }

		/// <summary>
		/// Unlike the string overloads, a null sequence is not turned into an empty array.
		/// </summary>
		public static double[] ToDoubleArray( IEnumerable<string> values ) { return values.Select( ToDouble ).ToArray(); }

		// 値を ',' 区切りで並べる (ToXxxArray で読み戻せる)
		public static string ToString<T>( IEnumerable<T> values )
		{
			return Join( values, ',' );
		}

		public static string ToString( params double[] values )
		{
			return Join( values, ',' );
		}

		public static string Join<T>( IEnumerable<T> values, char separator )
		{
			if( values == null ) return string.Empty;
			return string.Join( separator.ToString(), values.Select( v => Convert.ToString( v, Invariant ) ) );
		}

		// separator で最大 count 個に分ける
		public static string[] Split( string value, char separator, int count )
		{
			// With count 2, "a,b,c" gives "a" and "b,c": the last element keeps any remaining
			// separators.
			return ( value ?? string.Empty ).Split( new char[] { separator }, count );
		}

		// "AxB" の 'x' (全角・大文字を含む) で分ける
		public static string[] SplitX( string value )
		{
			return ( value ?? string.Empty ).Split( 'x', 'X', '×', 'ｘ', 'Ｘ' );
		}

		public static string[] SplitByWhiteSpace( string value )
		{
			// A null separator array splits on any whitespace, and empty entries are dropped. Runs
			// of spaces or tabs therefore count as one break, and leading spaces add nothing.
			return ( value ?? string.Empty ).Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
		}

		// 3 桁区切り
		public static string ConvertToCommaSeparated( double value )
		{
			// Rounds to at most three decimals and drops trailing zeros, so 1234567.5 gives
			// "1,234,567.5" and 0.0004 gives "0".
			return value.ToString( "#,0.###", Invariant );
		}

		public static string ConvertToCommaSeparated( long value )
		{
			return value.ToString( "#,0", Invariant );
		}

		//------------------------------------------------------------------
		// 四則演算 (+ - * / と括弧、全角の数字・記号も可)。式が読めなければ 0 で error = true
		public static double Calculate( string expression, out bool error )
		{
			error = false;
			try
			{
				// Full-width operators and parentheses are mapped to ASCII, and only ASCII spaces
				// are removed. Any other whitespace stays and makes the parse fail.
				string s = ToHalfNumber( expression ?? string.Empty, NumberType.Real ).Replace( "×", "*" ).Replace( "＊", "*" ).Replace( "÷", "/" ).Replace( "／", "/" ).Replace( "（", "(" ).Replace( "）", ")" ).Replace( " ", "" );
				int pos = 0;
				// Parsing starts at the lowest precedence level. pos is shared by ref, so each
				// level resumes where the inner one stopped.
				double result = CalcAdd( s, ref pos );
				// pos must reach the end, so trailing text such as "2)" or "3a" is an error. A
				// division by zero that yields infinity or NaN is also reported as an error.
				if( pos == s.Length && !double.IsNaN( result ) && !double.IsInfinity( result ) )
				{
					return result;
				}
			}
			catch( FormatException )
			{
			}
			// Also reached through a FormatException for an empty operand or an unclosed '(', so
			// "" and "(1+2" both give 0 with error set.
			error = true;
			return 0.0;
		}

		public static double Calculate( string expression )
		{
			bool error;
			return Calculate( expression, out error );
		}

		private static double CalcAdd( string s, ref int pos )
		{
			// Terms are folded left to right, so "8-2-1" is (8-2)-1 = 5. For "2+3*4", CalcMul
			// first returns 2, then returns 12 after the '+', giving 14.
			double value = CalcMul( s, ref pos );
			while( pos < s.Length && ( s[pos] == '+' || s[pos] == '-' ) )
			{
				char op = s[pos++];
				double right = CalcMul( s, ref pos );
				value = ( op == '+' ) ? value + right : value - right;
			}
			return value;
		}

		private static double CalcMul( string s, ref int pos )
		{
			// The same left fold happens at this level, so "8/2/2" is 2.
			double value = CalcUnary( s, ref pos );
			while( pos < s.Length && ( s[pos] == '*' || s[pos] == '/' ) )
			{
				char op = s[pos++];
				double right = CalcUnary( s, ref pos );
				value = ( op == '*' ) ? value * right : value / right;
			}
			return value;
		}

		private static double CalcUnary( string s, ref int pos )
		{
			// Signs recurse, so "--3" is 3, and "-2*3" negates only the 2 before multiplying,
			// giving -6.
			if( pos < s.Length && ( s[pos] == '-' || s[pos] == '+' ) )
			{
				char op = s[pos++];
				double v = CalcUnary( s, ref pos );
				return ( op == '-' ) ? -v : v;
			}
			if( pos < s.Length && s[pos] == '(' )
			{
				pos++;
				double v = CalcAdd( s, ref pos );
				// The inner CalcAdd stops at the first character it cannot use, and that character
				// must be the closing ')'.
				if( pos >= s.Length || s[pos] != ')' ) throw new FormatException();
				pos++;
				return v;
			}
			// A number is a run of digits and dots. An empty run, such as an operator where an
			// operand is expected, or "1.2.3" fails to parse and throws.
			int start = pos;
			while( pos < s.Length && ( char.IsDigit( s[pos] ) || s[pos] == '.' ) ) pos++;
			double number;
			if( !double.TryParse( s.Substring( start, pos - start ), NumberStyles.AllowDecimalPoint, Invariant, out number ) ) throw new FormatException();
			return number;
		}

		//------------------------------------------------------------------
		// 文字と数字の並び
		// 文字列を文字の部分 (string) と数字の部分 (long) に分ける。"A10-2" → "A", 10, "-", 2
		public static List<object> DivideString( string value )
		{
			List<object> result = new List<object>();
			foreach( string piece in DividePieces( value ) )
			{
				long number;
				// DividePieces returns runs of only digits or only non-digits, so a digit first
				// character means an all-digit run. A run too long for long stays a string, and
				// "007" becomes 7.
				if( char.IsDigit( piece[0] ) && long.TryParse( piece, NumberStyles.None, Invariant, out number ) ) result.Add( number );
				else result.Add( piece );
			}
			return result;
		}

		// 数字の部分を小数点を含めて double にする。"L1.5m" → "L", 1.5, "m"
		public static List<object> DivideStringToDecimal( string value )
		{
			List<object> result = new List<object>();
			string s = value ?? string.Empty;
			int i = 0;
			while( i < s.Length )
			{
				int start = i;
				// A digit run continues over a '.' only when a digit follows it. So "1.5m" gives
				// 1.5 and "m", "1.m" gives 1 and ".m", and "1.2.3" becomes one run that does not
				// parse and is kept as a string.
				bool digit = char.IsDigit( s[i] );
				while( i < s.Length && ( char.IsDigit( s[i] ) || ( digit && s[i] == '.' && i + 1 < s.Length && char.IsDigit( s[i + 1] ) ) ) == digit ) i++;
				string piece = s.Substring( start, i - start );
				double number;
				if( digit && double.TryParse( piece, NumberStyles.AllowDecimalPoint, Invariant, out number ) ) result.Add( number );
				else result.Add( piece );
			}
			return result;
		}

		private static List<string> DividePieces( string value )
		{
			List<string> pieces = new List<string>();
			string s = value ?? string.Empty;
			int i = 0;
			while( i < s.Length )
			{
				int start = i;
				// Uses an ASCII range rather than char.IsDigit, so digits from other scripts stay
				// in the text pieces.
				bool digit = s[i] >= '0' && s[i] <= '9';
				while( i < s.Length && ( s[i] >= '0' && s[i] <= '9' ) == digit ) i++;
				pieces.Add( s.Substring( start, i - start ) );
			}
			return pieces;
		}

		// 末尾の数字を分ける。"ABC12" → "ABC", 12, true。末尾が数字でなければ value, 0, false
		public static bool DivideStringNumber( string value, ref string name, ref int number )
		{
			string s = value ?? string.Empty;
			// Walks back over trailing ASCII digits, so "R2D2" gives "R2D" and 2.
			int i = s.Length;
			while( i > 0 && s[i - 1] >= '0' && s[i - 1] <= '9' ) i--;
			int n;
			// Fails when no digits trail the text or when they exceed int. "A9999999999" keeps the
			// whole text as name with number 0, while "123" succeeds with an empty name.
			if( i == s.Length || !int.TryParse( s.Substring( i ), NumberStyles.None, Invariant, out n ) )
			{
				name = s;
				number = 0;
				return false;
			}
			name = s.Substring( 0, i );
			number = n;
			return true;
		}

		// 数字の部分を数値として比べる (例 "A2" < "A10")
		public static int CompareDivideNumber( string a, string b )
		{
			// Divides both strings on every call. The four-argument overload lets a caller divide
			// each string once and reuse the pieces across many comparisons.
			return CompareDivideNumber( a, DivideString( a ), b, DivideString( b ) );
		}

		public static int CompareDivideNumber( string a, List<object> aPieces, string b, List<object> bPieces )
		{
			int count = System.Math.Min( aPieces.Count, bPieces.Count );
			for( int i = 0; i < count; i++ )
			{
				object x = aPieces[i];
				object y = bPieces[i];
				int c;
				// Text pieces compare ordinally, and a number sorts before text at the same
				// position. Numbers compare by value through decimal, so long and double pieces
				// can be mixed.
				if( x is string && y is string ) c = string.CompareOrdinal( (string)x, (string)y );
				else if( x is string ) c = 1;
				else if( y is string ) c = -1;
				else c = Convert.ToDecimal( x ).CompareTo( Convert.ToDecimal( y ) );
				if( c != 0 ) return c;
			}
			// When the shared pieces are equal, the list with fewer pieces sorts first. After that
			// the whole strings compare ordinally, so "A02" and "A2", which divide the same, still
			// get a fixed order with "A02" first.
			int result = aPieces.Count.CompareTo( bPieces.Count );
			return ( result != 0 ) ? result : string.CompareOrdinal( a, b );
		}

		public static int CompareIndexString( string a, string b )
		{
			return CompareDivideNumber( a, b );
		}

		// null と空文字列を同じとみなす
		public static bool IsEqualString( string a, string b )
		{
			return string.Equals( a ?? string.Empty, b ?? string.Empty, StringComparison.Ordinal );
		}

		public static bool IsEqualStringArray( IList<string> a, IList<string> b )
		{
			// A null list counts as empty, and within the lists a null entry equals an empty
			// string.
			int countA = ( a == null ) ? 0 : a.Count;
			int countB = ( b == null ) ? 0 : b.Count;
			if( countA != countB ) return false;
			for( int i = 0; i < countA; i++ )
			{
				if( !IsEqualString( a[i], b[i] ) ) return false;
			}
			return true;
		}

		// names にない名前を返す。重なるときは "name(2)", "name(3)" ...
		public static string GetUniqueName( string name, IEnumerable<string> names )
		{
			// Comparison is ordinal and case-sensitive. With "Pipe" and "Pipe(2)" taken, the loop
			// rejects "Pipe(2)" and returns "Pipe(3)". It always ends because the set is finite.
			HashSet<string> used = new HashSet<string>( names ?? new string[0] );
			if( !used.Contains( name ) ) return name;
			for( int i = 2; ; i++ )
			{
				string candidate = name + "(" + i + ")";
				if( !used.Contains( candidate ) ) return candidate;
			}
		}

		//------------------------------------------------------------------
		// パラメータ付きの名前 "Name(p0)(p1)[b0][b1]"
		// 名前の部分 (最初の '(' か '[' の前)
		public static string GetParameterName( this string value )
		{
			if( value == null ) return null;
			// A '[' that comes before any '(' also ends the name, so "Name[b0](p0)" gives "Name".
			int i = value.IndexOfAny( new char[] { '(', '[' } );
			return ( i < 0 ) ? value : value.Substring( 0, i );
		}

		// index 番目の open～close の中身。なければ空文字列
		private static bool FindParameter( string value, char open, char close, int index, out int start, out int length )
		{
			start = length = 0;
			if( value == null || index < 0 ) return false;
			int pos = 0;
			// Each round searches from just past the previous close. For "N(a)(bc)" with index 1,
			// the first round finds "a" and the second sets start 5, length 2 for "bc". An open is
			// paired with the first close after it, so nesting is not tracked.
			for( int i = 0; i <= index; i++ )
			{
				int s = value.IndexOf( open, pos );
				if( s < 0 ) return false;
				int e = value.IndexOf( close, s + 1 );
				if( e < 0 ) return false;
				start = s + 1;
				length = e - s - 1;
				pos = e + 1;
			}
			return true;
		}

		public static string GetParameterParenthesis( string value, int index )
		{
			int start, length;
			return FindParameter( value, '(', ')', index, out start, out length ) ? value.Substring( start, length ) : string.Empty;
		}

		public static string GetParameterBracket( string value, int index )
		{
			int start, length;
			return FindParameter( value, '[', ']', index, out start, out length ) ? value.Substring( start, length ) : string.Empty;
		}

		public static int GetParameterParenthesisToInt( string value, int index )
		{
			return ToInt32( GetParameterParenthesis( value, index ) );
		}

		public static int GetParameterBracketToInt( string value, int index )
		{
			return ToInt32( GetParameterBracket( value, index ) );
		}

		public static int GetParameterParenthesisToInt( string value )
		{
			return GetParameterParenthesisToInt( value, 0 );
		}

		public static double GetParameterBracketToDouble( string value )
		{
			return GetParameterBracketToDouble( value, 0 );
		}

		public static int GetParameterBracketToInt( string value )
		{
			return GetParameterBracketToInt( value, 0 );
		}

		public static double GetParameterBracketToDouble( this string value, int index )
		{
			return ToDouble( GetParameterBracket( value, index ) );
		}

		public static int CountParameterParenthesis( string value )
		{
			int count = 0, start, length;
			while( FindParameter( value, '(', ')', count, out start, out length ) ) count++;
			return count;
		}

		// index 番目の ( ) の中身を value にする。その ( ) がなければ何もしない
		public static void SetParameterParenthesis( ref string text, int index, object value )
		{
			int start, length;
			if( FindParameter( text, '(', ')', index, out start, out length ) )
			{
				// Only the text between the parentheses is replaced, so "N(1)(2)" with index 1 and
				// value 5 becomes "N(1)(5)". Numbers are written with the invariant culture.
				text = text.Substring( 0, start ) + Convert.ToString( value, Invariant ) + text.Substring( start + length );
			}
		}

		// "[Size] [Common.Annotation]" → { "{0} {1}", "Size", "Common.Annotation" }。[ ] の中が引数のキーになる
		public static string[] CreateParameterFormat( string text )
		{
			// Slot 0 is reserved for the format string and filled after the loop. Keys are
			// appended after it, so the key at result[k] matches placeholder {k-1}.
			List<string> result = new List<string> { string.Empty };
			StringBuilder format = new StringBuilder();
			string s = text ?? string.Empty;
			int pos = 0;
			while( pos < s.Length )
			{
				int start = s.IndexOf( '[', pos );
				int end = ( start < 0 ) ? -1 : s.IndexOf( ']', start + 1 );
				string literal = ( end < 0 ) ? s.Substring( pos ) : s.Substring( pos, start - pos );
				// Literal braces are doubled so that string.Format prints them instead of reading
				// them as placeholders.
				format.Append( literal.Replace( "{", "{{" ).Replace( "}", "}}" ) );
				// A '[' with no later ']', or no '[' at all, ends the scan with the rest kept as
				// literal text, so "a[b" gives just {"a[b"}.
				if( end < 0 ) break;
				// The count is taken before the key is added, so "[Size] [Common.Annotation]" gets
				// {0} for Size and {1} for the second key.
				format.Append( "{" ).Append( result.Count - 1 ).Append( "}" );
				result.Add( s.Substring( start + 1, end - start - 1 ) );
				pos = end + 1;
			}
			result[0] = format.ToString();
			return result.ToArray();
		}

		// "A3-15" のような "外部ID-ID"。外部IDがなければ 0
		public static uint GetEntityIDAndExternalID( string value, ref uint externalID )
		{
			string[] parts = ( value ?? string.Empty ).Split( '-' );
			// "3-15" sets externalID to 3 and returns 15. Text with more than one '-' falls
			// through to the whole-string read, which fails and returns 0.
			if( parts.Length == 2 )
			{
				externalID = ToUInt32( parts[0] );
				return ToUInt32( parts[1] );
			}
			externalID = 0;
			return ToUInt32( value );
		}

		// "1.2.3.4" を各 1 バイトにまとめる (0x01020304)。大小比較に使う
		public static uint GetVersion( string value )
		{
			string[] parts = ( value ?? string.Empty ).Split( '.' );
			uint result = 0;
			// Four parts are always packed, with the first part in the top byte. "1.2" gives
			// 0x01020000, parts past the fourth are ignored, a part above 255 is clamped to 255,
			// and an unreadable part counts as 0.
			for( int i = 0; i < 4; i++ )
			{
				uint part = ( i < parts.Length ) ? ToUInt32( parts[i] ) : 0u;
				result = ( result << 8 ) | System.Math.Min( part, 255u );
			}
			return result;
		}
	}
}
