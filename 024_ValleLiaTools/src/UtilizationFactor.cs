/*
 * Holds a 12 × 17 table of utilization factors. Rows follow the room index values from
 * GetRoomIndexArray, and columns follow the ceiling/wall/floor rows from GetreflectanceRatioArray.
 * The static lookups turn a room index or a reflectance triple into a row or column number. The
 * two GetLightingRate methods read one column and either interpolate between rows or take the
 * nearest row. NaN serves as a per-cell marker: CheckDifferent sets it where two tables disagree,
 * Overwrite copies only non-NaN cells, and NanToZero and ToNan reset the markers. The table is
 * stored as "{key}Util.{i}.{j}" entries or as comma-and-newline text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// 照明率データのクラスです。
	/// </summary>
	public class UtilizationFactor
	{
		/// <summary>
		/// Row count of factors, equal to the length of GetRoomIndexArray.
		/// </summary>
		public const int RoomIndexCount = 12;
		/// <summary>
		/// Column count of factors, equal to the row count of GetreflectanceRatioArray.
		/// </summary>
		public const int ReflectanceRatioIndexCount = 17;
		private double[,] factors;

		public UtilizationFactor()
		{
			factors = new double[ RoomIndexCount, ReflectanceRatioIndexCount ];
		}

		/// <summary>
		/// 添字アクセスです。
		/// </summary>
		/// <value>値。</value>
		[System.Runtime.CompilerServices.IndexerName( "Factors" )]
		public double this[ int roomIndex, int reflectanceRatioIndex ]
		{
			// Only the array's own bounds apply: roomIndex must be 0–11 and reflectanceRatioIndex
			// 0–16, or an IndexOutOfRangeException is thrown.
			get
			{
				return factors[ roomIndex, reflectanceRatioIndex ];
			}
			set
			{
				factors[ roomIndex, reflectanceRatioIndex ] = value;
			}
		}

		/// <summary>
		/// Builds a new array on each call, so callers may change it freely. The values ascend,
		/// which the search loops below rely on.
		/// </summary>
		public static double[] GetRoomIndexArray()
		{
			double[] values = new double[ RoomIndexCount ];
			values[ 0 ] = 0.6;
			values[ 1 ] = 0.8;
			values[ 2 ] = 1.0;
			values[ 3 ] = 1.25;
			values[ 4 ] = 1.5;
			values[ 5 ] = 2.0;
			values[ 6 ] = 2.5;
			values[ 7 ] = 3.0;
			values[ 8 ] = 4.0;
			values[ 9 ] = 5.0;
			values[ 10 ] = 7.0;
			values[ 11 ] = 10.0;
			return values;
		}

		/// <summary>
		/// 反射率の取得
		/// </summary>
		/// <returns>値。</returns>
		public static double[,] GetreflectanceRatioArray()
		{
			// Each row holds ceiling, wall and floor values in that column order, which is the
			// order GetReflectanceRatioNo compares them in.
			double[,] values = new double[ ReflectanceRatioIndexCount, 3 ];
			values[ 0, 0 ] = 80;
			values[ 0, 1 ] = 70 ;
			values[ 0, 2 ] = 10;
			values[ 1, 0 ] = 80;
			values[ 1, 1 ] = 50;
			values[ 1, 2 ] = 10;
			values[ 2, 0 ] = 80;
			values[ 2, 1 ] = 30;
			values[ 2, 2 ] = 10;
			values[ 3, 0 ] = 80;
			values[ 3, 1 ] = 10;
			values[ 3, 2] = 10;
			values[ 4, 0 ] = 70;
			values[ 4, 1 ] = 70;
			values[ 4, 2] = 10;
			values[ 5, 0 ] = 70;
			values[ 5, 1 ] = 50;
			values[ 5, 2] = 10;
			values[ 6, 0 ] = 70;
			values[ 6, 1] = 30;
			values[ 6, 2] = 10;
			values[ 7, 0 ] = 70;
			values[ 7, 1] = 10;
			values[ 7, 2] = 10;
			values[ 8, 0 ] = 50;
			values[ 8, 1] = 70;
			values[ 8, 2] = 10;
			values[ 9, 0 ] = 50;
			values[ 9, 1] = 50;
			values[ 9, 2] = 10;
			values[ 10, 0] = 50;
			values[ 10, 1] = 30;
			values[ 10, 2] = 10;
			values[ 11, 0] = 50;
			values[ 11, 1] = 10;
			values[ 11, 2] = 10;
			values[ 12, 0] = 30;
			values[ 12, 1] = 70;
			values[ 12, 2] = 10;
			values[ 13, 0] = 30;
			values[ 13, 1] = 50;
			values[ 13, 2] = 10;
			values[ 14, 0] = 30;
			values[ 14, 1] = 30;
			values[ 14, 2] = 10;
			values[ 15, 0] = 30;
			values[ 15, 1] = 10;
			values[ 15, 2] = 10;
			values[ 16, 0] = 0;
			values[ 16, 1] = 0;
			values[ 16, 2] = 0;
			return values;
		}

		/// <summary>
		/// Returns the row whose value Calc.IsNearValue matches, or -1 when none does; unlike
		/// GetNearRoomIndexNo, it never picks a neighbor.
		/// </summary>
		public int GetRoomIndexNo( double roomIndex )
		{
			double[] roomIndices = UtilizationFactor.GetRoomIndexArray();
			for( int i = 0; i < roomIndices.Length; i ++ ) 
			{
				if( Calc.IsNearValue( roomIndices[ i ], roomIndex ) ) 
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Stops at the first value near or above roomIndex. Below 0.6 gives 0, above 10 gives 11,
		/// and anything past 7.0 also gives 11. Otherwise the closer neighbor wins, with 0.001 of
		/// slack toward the higher one. For 1.1 the gaps are 0.15 above and 0.1 below, so the
		/// result is row 2 (1.0). For 1.125 the gaps are 0.125 and 0.125 + 0.001, so the result is
		/// row 3 (1.25).
		/// </summary>
		public static int GetNearRoomIndexNo( double roomIndex )
		{
			int i;
			double[] roomIndices = GetRoomIndexArray();
			for( i = 0; i < RoomIndexCount; i ++ )
			{
				if( Calc.IsNearValue( roomIndex, roomIndices[ i ] ) )
				{
					return i;
				}
				else if( roomIndex < roomIndices[ i ] ) 
				{
					break;
				}
			}
			if( i == RoomIndexCount ) 
			{
				return 11;
			}
			if( i == 0 ) 
			{
				return 0;
			}
			if( i == 11 ) 
			{	// 10 は含まない。
				return 11;
			}
			int before = i - 1;
			if( roomIndices[ i ] - roomIndex <= roomIndex - roomIndices[ before ] + 0.001 )
			{
				return i;
			}
			return before;
		}

		/// <summary>
		/// All three values must match one row; otherwise the result is -1, which is not a valid
		/// column for the lookups below.
		/// </summary>
		public static int GetReflectanceRatioNo( double reflectanceRatioCeil, 
			double reflectanceRatioWall, double reflectanceRatioFloor )
		{
			int i;
			double[,] reflectanceRatios = GetreflectanceRatioArray();
			for( i = 0; i < ReflectanceRatioIndexCount; i ++ ) 
			{
				if( Calc.IsNearValue( reflectanceRatios[ i, 0 ], reflectanceRatioCeil ) &&
					Calc.IsNearValue( reflectanceRatios[ i, 1 ], reflectanceRatioWall ) &&
					Calc.IsNearValue( reflectanceRatios[ i, 2 ], reflectanceRatioFloor ) ) 
				{
					break;
				}
			}
			if( i < ReflectanceRatioIndexCount ) 
			{
				return i;
			}
			return -1;
		}

		/// <summary>
		/// 指定した照明率と異なる値を NaN にする。
		/// </summary>
		/// <param name="factor">比較する照明率。</param>
		public void CheckDifferent( UtilizationFactor factor )
		{
			// factor must be non-null. Both values are rounded to two decimals before comparing,
			// so differences below that precision keep the cell. Cells that are already NaN are
			// skipped, so repeated calls mark every cell that differs from any table passed.
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					if( double.IsNaN( this.factors[ i, j ] ) == false )
					{
						double t1 = Calc.Round( factor.factors[ i, j ], 2 );
						double t2 = Calc.Round( this.factors[ i, j ], 2 );
						if( Calc.IsNearValue( t2, t1 ) == false )
						{
							this.factors[ i, j ] = double.NaN;
						}
					}
				}
			}
		}

		/// <summary>
		/// 指定した照明率の NaN 以外の値で上書きする。
		/// </summary>
		/// <param name="factor">上書きする照明率。</param>
		public void Overwrite( UtilizationFactor factor )
		{
			// A null factor zeroes the whole table instead of copying.
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					if( factor == null ) 
					{
						this.factors[ i, j ] = 0.0;
					} else if( double.IsNaN( factor.factors[ i, j ] ) == false )
					{
						this.factors[ i, j ] = factor.factors[ i, j ];
					}
				}
			}
		}

		public void NanToZero()
		{
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					if( double.IsNaN( this.factors[ i, j ] ) )
					{
						this.factors[ i, j ] = 0.0;
					}
				}
			}
		}

		/// <summary>
		/// Leaves every cell NaN.
		/// </summary>
		public void ToNan()
		{
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					if( double.IsNaN( this.factors[ i, j ] ) == false )
					{
						this.factors[ i, j ] = double.NaN;
					}
				}
			}
		}

		public UtilizationFactor Clone()
		{
			UtilizationFactor clone = new UtilizationFactor();
			// Array.Clone copies the doubles, so the clone's cells change independently of this
			// table.
			clone.factors = (double[,])this.factors.Clone();
			return clone;
		}

		public void Write( SettingsProvider settings, string key )
		{
			string subKey;
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					// key is used as a bare prefix, so a caller that wants a separator must
					// include it: key "X." gives "X.Util.3.16".
					subKey = string.Format( "{0}Util.{1}.{2}", key, i, j );
					settings.SetValue( subKey, factors[ i, j ] );
				}
			}
		}

		public void Write( DictionaryWriter writer, string key )
		{
			string subKey;
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					subKey = string.Format( "{0}Util.{1}.{2}", key, i, j );
					writer.WriteDouble( subKey, factors[ i, j ] );
				}
			}
		}

		public void Read( SettingsProvider settings, string key )
		{
			double value;
			string subKey;
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					subKey = string.Format( "{0}Util.{1}.{2}", key, i, j );
					// Each cell starts from 0.0 rather than the previous cell's value before its
					// key is read.
					value = 0.0;
					settings.GetValue( subKey, ref value );
					factors[ i, j ] = value;
				}
			}
		}

		public void Read( DictionaryReader reader, string key )
		{
			string subKey;
			double value = 0.0;
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					subKey = string.Format( "{0}Util.{1}.{2}", key, i, j );
					// A key the reader does not report as read becomes 0.0.
					if( reader.ReadDouble( subKey, ref value ) ) 
					{
						factors[ i, j ] = value;
					}
					else 
					{
						factors[ i, j ] = 0.0;
					}
				}
			}
		}

		public override string ToString()
		{
			string str = "";
			for( int i = 0; i < RoomIndexCount; i ++ )
			{
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ )
				{
					if( j != 0 ) 
					{
						str = str + ",";
					}
					// InvariantCulture keeps "." as the decimal mark, so the text does not depend
					// on the machine's culture.
					str = str + factors[ i, j ].ToString( CultureInfo.InvariantCulture );
				}
				// No newline follows the last row, so the text splits into exactly 12 lines as
				// Parse requires; a trailing newline would give 13 lines and Parse would return
				// null.
				if( i != 11 )
				{
					str = str + "\n";
				}
			}
			return str;
		}

		/// <summary>
		/// Returns null for empty text, for a line count other than 12, or for any line without
		/// exactly 17 comma-separated fields; a partly read table is never returned.
		/// </summary>
		public static UtilizationFactor Parse( string value )
		{
			if( string.IsNullOrEmpty( value ) ) 
			{
				return null;
			}
			string[] lines = value.Split( '\n' );
			if( lines.Length != RoomIndexCount )
			{
				return null;
			}
			string[] reflectanceRatios;

			UtilizationFactor factor = new UtilizationFactor();
			for( int i = 0; i < RoomIndexCount; i ++ ) 
			{
				reflectanceRatios = lines[ i ].Split( ',' );
				if( reflectanceRatios.Length != ReflectanceRatioIndexCount )
				{
					return null;
				}
				for( int j = 0; j < ReflectanceRatioIndexCount; j ++ ) 
				{
					double v = StringConvert.ToDouble( reflectanceRatios[ j ] );
					factor.factors[ i, j ] = v;
				}
			}
			return factor;
		}

		/// <summary>
		/// 指定した室指数の照明率を補間して取得する。
		/// </summary>
		/// <param name="roomIndex">室指数。</param>
		/// <param name="reflectanceRatioNo">反射率の Index No。</param>
		/// <returns>照明率。</returns>
		public double GetLightingRateDist( double roomIndex, int reflectanceRatioNo )
		{
			int i;
			double indexLow, indexHigh, indexRate, rateHigh, lightingRate;
			// reflectanceRatioNo must be a valid column from 0 to 16; -1 from
			// GetReflectanceRatioNo would throw here.
			List<double> ledFactors = new List<double>();
			for( i = 0; i < RoomIndexCount; i ++ )
			{
				ledFactors.Add( this.factors[ i, reflectanceRatioNo ] );
			}
			double[] roomIndices = UtilizationFactor.GetRoomIndexArray();
			for( i = 0; i < RoomIndexCount; i ++ )
			{
				if( Calc.IsNearValue( roomIndex, roomIndices[ i ] ) )
				{
					return ledFactors[ i ];
				}
				else if( roomIndex < roomIndices[ i ] ) 
				{
					break;
				}
			}
			// Above 10.0 the last row is returned and below 0.6 the first; values outside the
			// table are not extrapolated.
			if( i == RoomIndexCount ) 
			{
				return ledFactors[ 11 ];
			}
			if( i == 0 ) 
			{
				return ledFactors[ 0 ];
			}
			if( i == 11 ) 
			{	// 10 は含まない。
				return ledFactors[ 11 ];
			}
			// Interpolates linearly between the two bracketing rows. Example: roomIndex 1.1, with
			// row 2 (1.0) at 0.50 and row 3 (1.25) at 0.60, gives a slope of 0.10 / 0.25 = 0.4.
			// Adding 0.4 × 0.1 = 0.04 to 0.50 gives 0.54.
			int before = i - 1;
			rateHigh = ledFactors[ i ] - ledFactors[ before ];
			indexLow = roomIndices[ before ];
			indexHigh = roomIndices[ i ] - indexLow;
			indexRate = rateHigh / indexHigh;
			lightingRate = ( indexRate ) * ( roomIndex - indexLow );

			return ledFactors[ before ] + lightingRate;
		}

		/// <summary>
		/// 指定した室指数に最も近い照明率を取得する。
		/// </summary>
		/// <param name="roomIndex">室指数。</param>
		/// <param name="reflectanceRatioNo">反射率の Index No。</param>
		/// <returns>照明率。</returns>
		public double GetLightingRate( double roomIndex, int reflectanceRatioNo )
		{
			// Uses the same row search as GetNearRoomIndexNo but returns that row's factor. An
			// exact match stops with i at that row, and the distance test then picks i because its
			// gap is about 0.
			int i;
			List<double> ledFactors = new List<double>();
			for( i = 0; i < RoomIndexCount; i ++ )
			{
				ledFactors.Add( this.factors[ i, reflectanceRatioNo ] );
			}
			double[] roomIndices = UtilizationFactor.GetRoomIndexArray();
			for( i = 0; i < RoomIndexCount; i ++ )
			{
				if( Calc.IsNearValue( roomIndex, roomIndices[ i ] ) )
				{
					break;
				}
				else if( roomIndex < roomIndices[ i ] ) 
				{
					break;
				}
			}
			if( i == RoomIndexCount ) 
			{
				return ledFactors[ 11 ];
			}
			if( i == 0 ) 
			{
				return ledFactors[ 0 ];
			}
			if( i == 11 ) 
			{	// 10 は含まない。
				return ledFactors[ 11 ];
			}
			int before = i - 1;
			if( roomIndices[ i ] - roomIndex <= roomIndex - roomIndices[ before ] + 0.001 )
			{
				return ledFactors[ i ];
			}
			return ledFactors[ before ];
		}
	}
}
