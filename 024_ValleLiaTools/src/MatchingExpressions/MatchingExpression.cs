/*
 * Abstract base for predicates on strings, plus a parser that builds them from prefix-call text
 * such as eq("x") or and(a,b). Subclasses supply IsMatch, Clone and the typed Equals, which
 * Equals(object) forwards to. Parse works recursively: leaf forms unquote a string or read an
 * integer, and not( parses its inner text. The and( and or( forms split their argument list at the
 * first top-level comma found by GetLeftExpressionLength.
 */
using System;
using System.Linq;

namespace ValleLia.Tools.MatchingExpressions
{
	/// <summary>
	/// 照合式クラスです。
	/// </summary>
	public abstract class MatchingExpression
	{
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public MatchingExpression()
		{
		}

		/// <summary>
		/// 文字列が照合式に一致するかを判定します。
		/// </summary>
		/// <param name="value">文字列</param>
		/// <returns>判定結果</returns>
		public abstract bool IsMatch( string value );

		/// <summary>
		/// 照合式をコピーします。
		/// </summary>
		/// <returns>コピーした照合式</returns>
		public abstract MatchingExpression Clone();

		/// <summary>
		/// 指定した照合式との等価性を判定します。
		/// </summary>
		/// <param name="expression">照合式</param>
		/// <returns>判定結果</returns>
		public abstract bool Equals( MatchingExpression expression );

		/// <summary>
		/// 指定したオブジェクトとの等価性を判定します。
		/// </summary>
		/// <param name="object">オブジェクト</param>
		/// <returns>判定結果</returns>
		public override bool Equals( object @object )
		{
			// Null and objects that aren't MatchingExpression are unequal; everything else goes to
			// the subclass's typed Equals.
			MatchingExpression expression = @object as MatchingExpression;
			if( expression == null )
			{
				return false;
			}
			else
			{
				return Equals( expression );
			}
		}
		#region static Parse

		/// <summary>
		/// 文字列に対応する照合式をコンストラクトします。
		/// </summary>
		/// <param name="value">文字列</param>
		/// <returns>照合式</returns>
		public static MatchingExpression Parse( string value )
		{
			// Null throws ArgumentNullException and empty text FormatException; true and false are
			// matched exactly, and whitespace is never trimmed, so " true" fails.
			if( value == null )
			{
				throw new ArgumentNullException();
			}
			if( value.Length == 0 )
			{
				throw new FormatException();
			}
			if( value == "true" )
			{
				return new TrueExpression();
			}
			if( value == "false" )
			{
				return new FalseExpression();
			}
			// Every other form must end with ")", which lets each branch below drop its prefix and
			// that last character: eq("a") passes "a", quotes included, to Unquote.
			if( !value.EndsWith( ")" ) )
			{
				throw new FormatException();
			}
			if( value.StartsWith( "in(" ) )
			{
				return new ContainsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "ni(" ) )
			{
				return new NotContainsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "eq(" ) )
			{
				return new EqualsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "ne(" ) )
			{
				return new NotEqualsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "gt(" ) )
			{
				return new GreaterExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "ge(" ) )
			{
				return new GreaterOrEqualsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "lt(" ) )
			{
				return new LessExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "le(" ) )
			{
				return new LessOrEqualsExpression( Unquote( value.Substring( 3, value.Length - 4 ) ) );
			}
			else if( value.StartsWith( "days_eq(" ) )
			{
				// The day forms take a bare integer without quotes: days_eq(3) passes "3" to
				// int.Parse, which throws on non-digits or overflow.
				return new DaysLaterExpression( int.Parse( value.Substring( 8, value.Length - 9 ) ) );
			}
			else if( value.StartsWith( "days_le(" ) )
			{
				return new OnOrBeforeDaysExpression( int.Parse( value.Substring( 8, value.Length - 9 ) ) );
			}
			else if( value.StartsWith( "days_ge(" ) )
			{
				return new OnOrAfterDaysExpression( int.Parse( value.Substring( 8, value.Length - 9 ) ) );
			}
			else if( value.StartsWith( "not(" ) )
			{
				return new NotExpression( Parse( value.Substring( 4, value.Length - 5 ) ) );
			}
			else if( value.StartsWith( "and(" ) )
			{
				// For and(true,false), length 15, the inner text "true,false" has its top-level
				// comma at 4, so length2 = 15 - 6 - 4 = 5 and the halves are Substring(4, 4) =
				// "true" and Substring(9, 5) = "false". A space after the comma reaches Parse and
				// fails.
				int length = GetLeftExpressionLength( value.Substring( 4, value.Length - 5 ) );
				if( length < 0 )
				{
					throw new FormatException();
				}
				int length2 = value.Length - 6 - length;
				return new AndExpression( Parse( value.Substring( 4, length ) ), Parse( value.Substring( length + 5, length2 ) ) );
			}
			else if( value.StartsWith( "or(" ) )
			{
				// Same split with a three-character prefix: or(true,false), length 14, gives comma
				// index 4, right length 14 - 5 - 4 = 5, halves starting at 3 and 8.
				int length = GetLeftExpressionLength( value.Substring( 3, value.Length - 4 ) );
				if( length < 0 )
				{
					throw new FormatException();
				}
				int length2 = value.Length - 5 - length;
				return new OrExpression( Parse( value.Substring( 3, length ) ), Parse( value.Substring( length + 4, length2 ) ) );
			}
			else
			{
				throw new FormatException();
			}
		}
		/// <summary>
		/// Returns the index of the first comma outside quoted strings and nested parentheses.
		/// Inside quotes a backslash skips the next character, so an escaped quote doesn't end the
		/// string. A ')' without a matching '(' throws FormatException, as does text with no such
		/// comma.
		/// </summary>
		private static int GetLeftExpressionLength( string value )
		{
			if( value.Length == 0 )
			{
				throw new FormatException();
			}
			bool ignoring = false;
			bool string_ = false;
			int depth = 0;
			int index = 0;
			while( index < value.Length )
			{
				if( ignoring )
				{
					ignoring = false;
				}
				else
				{
					if( string_ )
					{
						if( value[ index ] == '"' )
						{
							string_ = false;
						}
						else if( value[ index ] == '\\' )
						{
							ignoring = true;
						}
					}
					else
					{
						if( value[ index ] == '"' )
						{
							string_ = true;
						}
						else if( value[ index ] == '(' )
						{
							depth++;
						}
						else if( value[ index ] == ')' )
						{
							if( depth > 0 )
							{
								depth--;
							}
							else
							{
								throw new FormatException();
							}
						}
						else if( ( value[ index ] == ',' ) && ( depth == 0 ) )
						{
							return index;
						}
					}
				}
				index++;
			}
			throw new FormatException();
		}

		/// <summary>
		/// Requires a quote at each end, so the shortest input is two quotes, giving an empty
		/// string. Inside, a backslash may escape only a quote or a backslash, and a bare quote
		/// throws: the input "a\"b" with its outer quotes becomes a"b.
		/// </summary>
		private static string Unquote( string value )
		{
			if( value.Length <= 1 )
			{
				throw new FormatException();
			}
			if( value[ 0 ] != '"' )
			{
				throw new FormatException();
			}
			if( value[ value.Length - 1 ] != '"' )
			{
				throw new FormatException();
			}
			int length = value.Length - 2;
			bool possiblyEscape = false;
			var result = new System.Text.StringBuilder( length );
			// Visits only the characters between the outer quotes, so a backslash just before the
			// closing quote leaves possiblyEscape set and is rejected after the loop.
			for( int index = 1; index <= length; ++index )
			{
				if( possiblyEscape )
				{
					if( ( value[ index ] == '"' ) || ( value[ index ] == '\\' ) )
					{
						result.Append( value[ index ] );
					}
					else
					{
						throw new FormatException();
					}
					possiblyEscape = false;
				}
				else
				{
					if( value[ index ] == '"' )
					{
						throw new FormatException();
					}
					else if( value[ index ] == '\\' )
					{
						possiblyEscape = true;
					}
					else
					{
						result.Append( value[ index ] );
					}
				}
			}
			if( possiblyEscape )
			{
				throw new FormatException();
			}
			return result.ToString();
		}
		#endregion
	}
}
