/*
 * Static helpers for System.Drawing colors: they parse "r, g, b" text into a Color, reflect a
 * color within its own channel range, and choose black or white text for a background by its
 * luminance.
 */
using System;
using System.Drawing;

namespace ValleLia.Tools
{
	/// <summary>色操作用クラス。</summary>
	public class ColorUtils
	{
		/// <summary>文字列からColorに変換可能かどうかを判定。</summary>
		public static bool TryParseColorFromString( string input, ref Color result )
		{
			if( string.IsNullOrWhiteSpace( input ) ) {
				return false;
			}

			try {
				// Outer parentheses are stripped first, so "(10, 20, 30)" and "10,20,30" both give
				// RGB 10, 20, 30. Whenever false is returned, result is left unchanged.
				input = input.Trim( '(', ')' );
				string[] parts = input.Split( ',' );
				if( parts.Length != 3 )
					return false;
				int r = int.Parse( parts[0].Trim() );
				int g = int.Parse( parts[1].Trim() );
				int b = int.Parse( parts[2].Trim() );
				if( r >= 0 && r <= 255 && g >= 0 && g <= 255 && b >= 0 && b <= 255 ) {
					result = Color.FromArgb( r, g, b );
					return true;
				}
			}
			catch( FormatException ) {
				return false;
			}
			catch( System.OverflowException ) {
				return false;
			}
			return false;
		}

		/// <summary>基準色に対する補色を戻す。</summary>
		public static Color GetComplementaryColor( Color baseColor )
		{
			var r = baseColor.R;
			var g = baseColor.G;
			var b = baseColor.B;
			int max = ( System.Math.Max( r, System.Math.Max( g, b ) ) );
			int min = ( System.Math.Min( r, System.Math.Min( g, b ) ) );
			// Each channel becomes max + min minus itself, which keeps it between min and max. For
			// example, (200, 50, 100) gives gra 250 and the result (50, 200, 150).
			var gra = min + max;
			var hoko = Color.FromArgb( gra - r, gra - g, gra - b );
			return hoko;
		}
		/// <summary>該当色背景文字が可読になる白あるいは黒に対する色を戻す。</summary>
		public static Color GetReadableTextColor( Color baseColor )
		{
			double R = ( (double)baseColor.R / 255 );
			double G = ( (double)baseColor.G / 255 );
			double B = ( (double)baseColor.B / 255 );

			// Channels are linearised with the sRGB transfer curve, then weighted into relative
			// luminance. Yellow (255, 255, 0) scores about 0.93 and gets black; pure blue scores
			// 0.0722 and gets white.
			if( B <= 0.03928 ) {
				B = B / 12.92;
			}
			else {
				B = System.Math.Pow( ( ( B + 0.055 ) / 1.055 ), 2.4 );
			}
			if( G <= 0.03928 ) {
				G = G / 12.92;
			}
			else {
				G = System.Math.Pow( ( ( G + 0.055 ) / 1.055 ), 2.4 );
			}
			if( R <= 0.03928 ) {
				R = R / 12.92;
			}
			else {
				R = System.Math.Pow( ( ( R + 0.055 ) / 1.055 ), 2.4 );
			}

			return G * 0.7152 + R * 0.2126 + B * 0.0722 > 0.179 ?
				Color.FromArgb( 0, 0, 0 ) :
				Color.FromArgb( 255, 255, 255 );
		}
	}
}
