/*
 * Holds a fixed palette of 255 named colors, numbered 1 to 255 and stored at array positions 0 to
 * 254. Callers read and write entries through the indexer. They copy the palette with Clone or
 * CopyTo, optionally lightened or darkened by LightColor. They look up the entry nearest a given
 * RGB value either by L*a*b* distance (ToLab, GetLab) or by hue, saturation and brightness. Save
 * and Load exchange the palette as XML Color elements that carry the 1-based ID, the name and the
 * three channels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace ValleLia.Tools
{
	/// <summary>色のリストクラス。</summary>
	/// <remarks>色はインデックスで指定する。</remarks>
	[Serializable]
	public class Colors
	{
		/// <summary>補助線などが既定で使うペンの番号。</summary>
		public static class DefaultColor
		{
			/// <summary>色番号（7 は白：新しいレイヤーやラバーの既定の色）。</summary>
			public enum PenColor { WHITE = 7 }

			/// <summary>線種番号（1 は実線、2 は破線、3 は点線）。</summary>
			public enum PenPattern { CONTINUOUS = 1, DOTTED_LINE = 3 }
		}

		/// <summary>配列添え字１の色データ。</summary>
		/// <remarks>コンストラクタを参照してください。</remarks>
		private ColorItem[] items;

		/// <summary>コンストラクタ。</summary>
		public Colors()
		{
			//256色分だが配列の添え字を1から使う
			this.items = new ColorItem[255];
			// Every slot gets its own ColorItem, so Clone, CopyTo and Load can assign fields
			// without creating items.
			for( int i = 0; i < 255; i++ ) {
				this.items[i] = new ColorItem();
			}
		}

		/// <summary>配列サイズを戻す。</summary>
		public int Count
		{
			get { return 255; }
		}

		/// <summary>指定したインデックスの色データを設定、取得する。</summary>
		/// <param name="index">色データのインデックス(1～255)</param>
		public ColorItem this[int index]
		{
			// There is no range check: index 0 or 256 falls outside the array and throws
			// IndexOutOfRangeException. Check with IsEnableIndex first.
			get { return this.items[index - 1]; }
			set { this.items[index - 1] = value; }
		}

		/// <summary>指定したインデックスが有効かを戻す。</summary>
		/// <param name="index">色データのインデックス(1～255)</param>
		public bool IsEnableIndex( int index )
		{
			return ( ( index >= 1 ) && ( index <= 255 ) );
		}

		/// <summary>輝度を加えた複製を作る。</summary>
		/// <param name="brightness">輝度(-100 ～ 100)</param>
		public Colors Clone( int brightness )
		{
			var dest = this.Clone();
			// Brightness -100 to 100 becomes a ratio of -6 to 6, e.g. 50 becomes 3.0. The ratio
			// is limited to -1 to 1 so channels stay within the 0 to 255 range.
			dest.LightColor( System.Math.Max( -1d, System.Math.Min( 1d, brightness * 6 / 100d ) ) );
			return dest;
		}

		/// <summary>複製を作る。</summary>
		public Colors Clone()
		{
			// The copy gets fresh ColorItem objects with the same Name and Color, so editing the
			// clone's entries leaves this palette untouched.
			var dest = new Colors();
			for( int i = 0; i < this.Count; i++ ) {
				dest.items[i].Color = this.items[i].Color;
				dest.items[i].Name = this.items[i].Name;
			}
			return dest;
		}

		/// <summary>輝度を加えてコピーする。</summary>
		/// <param name="colors">コピー先のオブジェクト。</param>
		/// <param name="brightness">輝度(-100 ～ 100)</param>
		public void CopyTo( Colors colors, int brightness )
		{
			this.CopyTo( colors );
			// Uses the same -100..100 to -1..1 mapping as Clone(int), applied after the plain copy
			// so only the target's colors change.
			colors.LightColor( System.Math.Max( -1d, System.Math.Min( 1d, brightness * 6 / 100d ) ) );
		}

		/// <summary>インスタンスをコピーする。</summary>
		/// <param name="colors">コピー先のオブジェクト。</param>
		public void CopyTo( Colors colors )
		{
			// Fields are copied into the target's existing ColorItem objects; the target does not
			// share this palette's items.
			for( int i = 0; i < this.Count; i++ ) {
				colors.items[i].Color = this.items[i].Color;
				colors.items[i].Name = this.items[i].Name;
			}
		}

		/// <summary>指定した色に最も近い、インデックスを戻す。</summary>
		public int NearIndexOf( byte red, byte green, byte blue )
		{
			int found = 0;
			double distance;
			double min = 0;
			double L2 = 0, a2 = 0, b2 = 0;
			double temp1, temp2;
			double bL = 0, ba = 0, bb = 0;

			ToLab( red, green, blue, ref bL, ref ba, ref bb );
			// Uses straight-line distance between ToLab values. found stays 0 only before the
			// first entry, and the strict < keeps the lowest index on ties, so the result is
			// always 1 to 255.
			for( int i = 1; i <= this.Count; i++ ) {
				GetLab( i, ref L2, ref a2, ref b2 );
				temp1 = System.Math.Pow( bL - L2, 2 );
				temp2 = System.Math.Pow( ba - a2, 2 ) + temp1;
				distance = System.Math.Sqrt( System.Math.Pow( bb - b2, 2 ) + temp2 );

				if( ( found == 0 ) || ( distance < min ) ) {
					found = i;
					min = distance;
				}
			}
			return found;
		}

		/// <summary>指定した色に最も近い、インデックスを戻す。</summary>
		/// <remarks>HSB系で計算するので、明度の修正にはあまり向いていないかも…。</remarks>
		public int NearIndexOfByHSB( byte red, byte green, byte blue )
		{
			var src = Color.FromArgb( red, green, blue );
			// Hue is in degrees, while saturation and brightness (0 to 1) are scaled by 240. The
			// distance adds the absolute differences of all three.
			double srcH = src.GetHue();
			double srcS = src.GetSaturation() * 240d;
			double srcB = src.GetBrightness() * 240d;

			int found = -1;
			double min = 0;
			for( int i = 0; i < this.Count; i++ ) {
				double bH = this.items[i].Color.GetHue();
				double bS = this.items[i].Color.GetSaturation() * 240d;
				double bB = this.items[i].Color.GetBrightness() * 240d;
				var aH = ValleLia.Math.Angle.Revise( ValleLia.Math.Angle.GetSweepAngle( srcH, bH ) );
				var dH = System.Math.Abs( srcS - bS ) + System.Math.Abs( aH );
				var distance = System.Math.Abs( srcB - bB ) + dH;
				if( ( found == -1 ) || ( distance < min ) ) {
					found = i;
					min = distance;
				}
			}
			// Entries are scanned by array position from 0, so adding 1 turns the winner into a
			// palette number from 1 to 255.
			return found + 1;
		}

		/// <summary>L*a*b*色空間 <see cref="http://ja.wikipedia.org/wiki/L*a*b*%E8%89%B2%E7%A9%BA%E9%96%93"/> の値に変換する。</summary>
		public static void ToLab( short R, short G, short B, ref double L, ref double a, ref double b )
		{
			double fy;
			double X, Y, Z;

			// Channels are used as given in 0 to 255, not scaled to 0 to 1, so white (255, 255,
			// 255) gives Y = 255 and L near 720. Distances, and the limit passed to
			// GetNearIndexes, are in this same scale.
			X = ( ( ( (double)R ) * 0.412391 ) + ( ( (double)G ) * 0.357584 ) + ( ( (double)B ) * 0.180481 ) ) / 0.95045;
			Y = ( ( ( (double)G ) * 0.715169 ) + ( ( (double)R ) * 0.212639 ) + ( ( (double)B ) * 0.072192 ) );
			Z = ( ( ( (double)R ) * 0.019331 ) + ( ( (double)G ) * 0.119195 ) + ( ( (double)B ) * 0.950532 ) ) / 1.08892;

			// Cube roots are used only when X, Y and Z all exceed 0.008856; otherwise the linear
			// form is used for all three. Black (0, 0, 0) therefore gives L = 0, a = 0, b = 0.
			if( ( X > 0.008856 ) && ( Y > 0.008856 ) && ( Z > 0.008856 ) ) {
				fy = System.Math.Pow( Y, 1 / 3.0 );
				L = fy * 116 - 16;
				a = ( System.Math.Pow( X, 1 / 3.0 ) - fy ) * 500;
				b = ( fy - System.Math.Pow( Z, 1 / 3.0 ) ) * 200;
			}
			else {
				fy = Y * 7.787 + 16 / 116.0;
				L = fy * 116 - 16;
				a = ( X * 7.787 + 16 / 116.0 - fy ) * 500;
				b = ( fy - ( Z * 7.787 + 16 / 116.0 ) ) * 200;
			}
		}

		/// <summary>L*a*b*色空間 <see cref="http://ja.wikipedia.org/wiki/L*a*b*%E8%89%B2%E7%A9%BA%E9%96%93"/> の値を得る。</summary>
		public void GetLab( int index, ref double L, ref double a, ref double b )
		{
			short R = 0, G = 0, B = 0;
			// An index outside 1 to 255 is treated as black, which gives L, a and b of 0.
			if( this.IsEnableIndex( index ) ) {
				R = this.items[index - 1].Color.R;
				G = this.items[index - 1].Color.G;
				B = this.items[index - 1].Color.B;
			}
			ToLab( R, G, B, ref L, ref a, ref b );
		}

		/// <summary>指定した色に近い、インデックスリストを戻す。</summary>
		public List<int> GetNearIndexes( int index, double limit )
		{
			List<int> table = new List<int>();
			double L = 0, a = 0, b = 0;
			double destL = 0, desta = 0, destb = 0;
			double distance;
			double temp1, temp2;

			this.GetLab( index, ref destL, ref desta, ref destb );
			for( int i = 1; i <= this.Count; i++ ) {
				// The reference entry itself is skipped. Results come in ascending index order and
				// include only entries strictly closer than limit.
				if( i == index ) { continue; }
				this.GetLab( i, ref L, ref a, ref b );
				temp1 = System.Math.Pow( destL - L, 2 );
				temp2 = System.Math.Pow( desta - a, 2 ) + temp1;
				distance = System.Math.Sqrt( System.Math.Pow( destb - b, 2 ) + temp2 );

				if( distance < limit ) {
					table.Add( i );
				}
			}
			return table;
		}
		#region データファイル access

		/// <summary>XMLに書き込む。</summary>
		/// <param name="filename">保存するファイル名。</param>
		public bool Save( string filename )
		{
			XmlDocument xml = ValleLia.Tools.Xml.CreateXmlDocument();
			// Returns false without writing a file when the document or its root element is
			// missing.
			if( xml == null ) {
				return false;
			}
			var root = xml.DocumentElement;
			if( root == null ) {
				return false;
			}
			XmlElement element;
			for( int i = 0; i < this.Count; i++ ) {
				element = xml.CreateElement( "Color", root.NamespaceURI );
				if( element != null ) {
					root.AppendChild( element );
					// IDs are written 1-based, matching the indexer and the range Load accepts.
					element.SetAttribute( "ID", ( i + 1 ).ToString() );
					element.SetAttribute( "Name", this.items[i].Name );
					element.SetAttribute( "Red", this.items[i].Color.R.ToString() );
					element.SetAttribute( "Green", this.items[i].Color.G.ToString() );
					element.SetAttribute( "Blue", this.items[i].Color.B.ToString() );
				}
			}
			xml.Save( filename );
			return true;
		}

		/// <summary>データファイルから読み込む。</summary>
		/// <param name="filename">読み込むファイル名。</param>
		public bool Load( string filename )
		{
			XmlDocument xml = ValleLia.Tools.Xml.OpenXmlDocument( filename );
			if( xml == null ) {
				return false;
			}

			var root = xml.DocumentElement;
			if( root == null ) {
				return false;
			}
			// Only Color elements with an ID from 1 to 255 change anything. Slots absent from the
			// file keep their current name and color, and a later element with the same ID
			// overwrites an earlier one.
			foreach( var node in root.ChildNodes ) {
				var element = node as XmlElement;
				if( element != null ) {
					if( element.Name == "Color" ) {
						var id = ValleLia.Math.StringConvert.ToInt32( element.GetAttribute( "ID" ) );
						if( ( id > 0 ) && ( id <= 255 ) ) {
							this.items[id - 1].Name = element.GetAttribute( "Name" );
							int red = ValleLia.Math.StringConvert.ToInt32( element.GetAttribute( "Red" ) );
							int green = ValleLia.Math.StringConvert.ToInt32( element.GetAttribute( "Green" ) );
							int blue = ValleLia.Math.StringConvert.ToInt32( element.GetAttribute( "Blue" ) );
							// Alpha is forced to 255. Color.FromArgb throws ArgumentException if
							// any channel value is outside 0 to 255.
							var color = Color.FromArgb( 255, red, green, blue );
							this.items[id - 1].Color = color;
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region private メソッド

		/// <summary>色を明るくする / コピー先オブジェクト用</summary>
		private void LightColor( double lightRatio )
		{
			// A ratio of 0 leaves colors as they are. A positive ratio moves every channel toward
			// 255 and a negative one toward 0, by that fraction of the gap.
			if( lightRatio == 0 ) {
				return;
			}

			double baseRGB;
			if( lightRatio > 0 ) {
				baseRGB = 255;
			}
			else {
				lightRatio = -lightRatio;
				baseRGB = 0;
			}
			short red, green, blue;
			for( int i = 0; i < this.Count; i++ ) {
				red = this.items[i].Color.R;
				green = this.items[i].Color.G;
				blue = this.items[i].Color.B;
				// Adding 0.5 before the int cast rounds the step. Red 100 with ratio 0.5 gives
				// (255 - 100) * 0.5 + 0.5 = 78, so 178. With ratio -0.5, (int)(-49.5) is -49
				// because the cast truncates toward zero, so 51.
				var color = Color.FromArgb( 255, ( (int)( ( baseRGB - red ) * lightRatio + 0.5 ) ) + red, ( (int)( ( baseRGB - green ) * lightRatio + 0.5 ) ) + green, ( (int)( ( baseRGB - blue ) * lightRatio + 0.5 ) ) + blue );
				this.items[i].Color = color;
			}
		}

		/// <summary>色を明るくする / コピー先オブジェクト用</summary>
		private void LightColor( int lightRatio )
		{
			// Takes a percentage, so 50 becomes ratio 0.5.
			this.LightColor( lightRatio / 100.0 );
		}

		/// <summary>色を明るくする / Colorのクラスメソッド</summary>
		public static Color LightColor( Color color, int light )
		{
			// light is a percentage from -100 to 100; beyond that a channel leaves 0 to 255 and
			// Color.FromArgb throws. For any nonzero light the result is opaque, whatever the
			// input alpha.
			if( light == 0 ) {
				return color;
			}
			double lightRatio;
			double baseRGB;
			if( light > 0 ) {
				lightRatio = light / 100.0;
				baseRGB = 255;
			}
			else {
				lightRatio = -light / 100.0;
				baseRGB = 0;
			}
			short red, green, blue;
			red = color.R;
			green = color.G;
			blue = color.B;
			return Color.FromArgb( 255, ( (int)( ( baseRGB - red ) * lightRatio + 0.5 ) ) + red, ( (int)( ( baseRGB - green ) * lightRatio + 0.5 ) ) + green, ( (int)( ( baseRGB - blue ) * lightRatio + 0.5 ) ) + blue );
		}
		#endregion

		#region 内部クラス

		/// <summary>色データクラス。</summary>
		[Serializable]
		public class ColorItem
		{
			/// <summary>色名。</summary>
			public string Name;

			/// <summary>色の詳細。</summary>
			public Color Color;
		}
		#endregion
	}
}
