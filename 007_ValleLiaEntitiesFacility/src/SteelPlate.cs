/*
 * Models a steel plate part, which is a gusset, a square rib or a triangular rib, and derives all
 * of its geometry on demand. The sizes are kept in named string parameters, and every point is
 * computed from BasePoint, the alignment vectors and those sizes. The dimension setters write a
 * parameter and then put BasePoint back, so the lower face's right-top corner stays where it was
 * while the opposite edges move. GetParameter turns point names and on-line names into strings,
 * and CreateSearchPoints and CreateTrackers publish the same names; MeasureMove and ModifyOnAxis
 * then use them to resize the plate. Weight, the aggregate row, the selection strings and the
 * reshaped primitives all reuse these sizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;

using ValleLia;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 図形クラスを定義します。
	/// </summary>
	[Serializable]
	public class SteelPlate : SteelParts, IModifyOnAxis, IMeasure
	{
		#region are

		/// <summary>
		/// The plate kind is not stored; the Type getter derives it from PartsID. The geometry,
		/// weight, naming and lookup code all switch on it.
		/// </summary>
		public enum PlateType
		{
			/// <summary>ガセットプレート</summary>
			Gusset,
			/// <summary>リブプレート(四角)</summary>
			RibRectangle,
			/// <summary>リブプレート(三角)</summary>
			RibTriangle,
		}

		/// <summary>名称プレフィックス</summary>
		const string ItemNamePrefix = "PL ";

		#endregion are

		/// <summary>
		/// 初期化付きのコンストラクタです。
		/// </summary>
		public SteelPlate()
		{
		}

		#region IAggregate の実装

		/// <summary>数量表の集計処理用のグループキーを取得します。</summary>
		public override string AggregateGroupKey
		{
			// The fixed key "Plate" also becomes AggregateDataSteel.GroupKey in GetAggregateData,
			// where it is passed to GetAggregateGroupName together with "Steel".
			get { GC.KeepAlive(this); return "Plate"; }
		}

		/// <summary>部品IDを数量表のグループ区分に設定できるかどうかを示します。</summary>
		public override bool EnablePropertySingleID
		{
			// This is false in every case, so plates never offer the part ID as a quantity-table
			// group.
			get { GC.KeepAlive(this); return false; }
		}

		#endregion IAggregate の実装

		#region 形状属性

		/// <summary>
		/// 板の種類を取得します。
		/// </summary>
		public PlateType Type
		{
			get
			{
				// The gusset test runs first and the square-rib test second. A PartsID that
				// matches neither is reported as RibTriangle, so there is no "unknown" result.
				if (PartsID.IsPlateGusset())
				{
					GC.KeepAlive(this);
					return PlateType.Gusset;
				}
				if (PartsID.IsPlateRibRectangle())
				{
					GC.KeepAlive(this);
					return PlateType.RibRectangle;
				}
				GC.KeepAlive(this);
				return PlateType.RibTriangle;
			}
		}

		/// <summary>
		/// Overall width, stored in "パラメータＹ", while Height1 uses "パラメータＸ". ModifyOnAxis and
		/// MeasureMove keep Width2 at least 0.01 below this value, but this setter does not check
		/// that.
		/// </summary>
		public double Width1
		{
			get { return GetParameterDouble("パラメータＹ"); }
			set
			{
				// The value is rounded before the comparison, so a value that rounds to the stored
				// one causes no Backup and no write.
				value = Calc.RoundEntity(value);
				if (Width1 != value)
				{
					// Backup runs before anything changes. BasePoint is saved and assigned again
					// after SetParameter, so the lower face's right-top corner keeps its place and
					// the left edge is the one that moves.
					Backup();
					Point p = BasePoint;
					SetParameter("パラメータＹ", value.ToString());
					BasePoint = p;
				}
			}
		}

		public double Height1
		{
			get { return GetParameterDouble("パラメータＸ"); }
			set
			{
				// Same pattern as Width1: round, skip when unchanged, Backup, write "パラメータＸ", then
				// restore BasePoint so the bottom edge moves instead of the top.
				value = Calc.RoundEntity(value);
				if (Height1 != value)
				{
					Backup();
					Point p = BasePoint;
					SetParameter("パラメータＸ", value.ToString());
					BasePoint = p;
				}
			}
		}

		public double Width2
		{
			get
			{
				// For RibRectangle the cut width reads as a constant 0.01. The later "Width2 +
				// 0.01" minimums therefore come out as 0.02 for that type.
				if (Type == PlateType.RibRectangle)
				{
					return 0.01;
				}
				return GetParameterDouble("パラメータ①");
			}
			set
			{
				// Writes are ignored for RibRectangle, because that type has no cut width to
				// store.
				if (Type != PlateType.RibRectangle)
				{
					value = Calc.RoundEntity(value);
					if (Width2 != value)
					{
						Backup();
						Point p = BasePoint;
						SetParameter("パラメータ①", value.ToString());
						BasePoint = p;
					}
				}
			}
		}

		public double Height2
		{
			get
			{
				// For RibRectangle this reads 0.01 instead of "パラメータＺ", because that type keeps
				// its thickness in "パラメータＺ" (see Thickness).
				if (Type == PlateType.RibRectangle)
				{
					return 0.01;
				}
				return GetParameterDouble("パラメータＺ");
			}
			set
			{
				// Writes are ignored for RibRectangle, so they cannot overwrite the thickness that
				// shares "パラメータＺ".
				if (Type != PlateType.RibRectangle)
				{
					value = Calc.RoundEntity(value);
					if (Height2 != value)
					{
						Backup();
						Point p = BasePoint;
						SetParameter("パラメータＺ", value.ToString());
						BasePoint = p;
					}
				}
			}
		}

		public double Thickness
		{
			get
			{
				// RibRectangle stores its thickness in "パラメータＺ"; the other types use "パラメータ②".
				if (Type == PlateType.RibRectangle)
				{
					return GetParameterDouble("パラメータＺ");
				}
				return GetParameterDouble("パラメータ②");
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (Thickness != value)
				{
					Backup();
					Point p = BasePoint;
					// The setter picks the same parameter as the getter, so a written thickness
					// reads back unchanged after rounding.
					if (Type == PlateType.RibRectangle)
					{
						SetParameter("パラメータＺ", value.ToString());
					}
					else
					{
						SetParameter("パラメータ②", value.ToString());
					}
					BasePoint = p;
				}
			}
		}

		// 重量 kg
		public double Weight
		{
			get
			{
				double s = 0;
				// The plan area is computed per type and then scaled by
				// StaticSettings.SteelBasicWeight × Thickness ÷ 100000. If Type matched none of
				// the cases, s would stay 0.
				switch (Type)
				{
				case PlateType.Gusset:
					// The full rectangle minus the right triangle with legs (Height1 − Height2)
					// and (Width1 − Width2). Example: Width1 200, Height1 300, Width2 100, Height2
					// 150 gives 60000 − 150×100×0.5 = 52500.
					s = Width1 * Height1 - (Height1 - Height2) * (Width1 - Width2) * 0.5;
					s = StaticSettings.SteelBasicWeight * Thickness * s / 100000;
					break;
				case PlateType.RibRectangle:
					// The square rib has no cut, so the whole Width1 × Height1 area counts.
					s = Width1 * Height1;
					s = StaticSettings.SteelBasicWeight * Thickness * s / 100000;
					break;
				case PlateType.RibTriangle:
					// Half of (Width1 × Height1 − Width2 × Height2). Example: 200, 300, 20, 30
					// gives (60000 − 600) ÷ 2 = 29700.
					s = Width1 * Height1;
					double m = s - Width2 * Height2;
					m = m * 0.5;
					s = m;
					s = StaticSettings.SteelBasicWeight * Thickness * s / 100000;
					break;
				}
				return s;
			}
		}

		#endregion 形状属性

		#region 図形属性

		/// <summary>
		/// ローカルの配置先ベクトルを取得します。
		/// </summary>
		public Point Vector
		{
			get
			{
				// The alignment vector is negated when ReverseX is set, so mirrored plates lay out
				// their width the other way. Every corner property goes through this property,
				// while YVector and Normal are used as the base class gives them.
				Point v = PartsAlignmentInfo.Vector;
				if (PartsAlignmentInfo.ReverseX)
				{
					v *= -1;
				}
				GC.KeepAlive(this);
				return v;
			}
		}

		/// <summary>
		/// 底面の中心点を取得します。
		/// </summary>
		public Point CenterPointOfLower
		{
			get
			{
				// Half the width is subtracted along Vector and half the height along YVector, so
				// BasePoint is the lower face's right-top corner. Example: BasePoint (0,0,0),
				// Vector +X, YVector +Y, Width1 200 and Height1 300 give (−100,−150,0); the
				// corners below use the same numbers.
				Point vy = YVector * (Height1 * 0.5);
				Point vx = Vector * (Width1 * 0.5);
				Point p = BasePoint - vx - vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の左側面の中心点を取得します。
		/// </summary>
		public Point LeftPointOfLower
		{
			get
			{
				// Left-edge midpoint; in the example (−200,−150,0).
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower - vx;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の右側面の中心点を取得します。
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				// Right-edge midpoint; in the example (0,−150,0).
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower + vx;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の上の面の中心点を取得します。
		/// </summary>
		public Point TopPointOfLower
		{
			get
			{
				// Top-edge midpoint; in the example (−100,0,0).
				Point vy = YVector * (Height1 * 0.5);
				Point p = CenterPointOfLower + vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の下の面の中心点を取得します。
		/// </summary>
		public Point BottomPointOfLower
		{
			get
			{
				// Bottom-edge midpoint; in the example (−100,−300,0).
				Point vy = YVector * (Height1 * 0.5);
				Point p = CenterPointOfLower - vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の左上の点を取得します。
		/// </summary>
		public Point LeftTopPointOfLower
		{
			get
			{
				// In the example (−200,0,0). This corner is one end of the diagonal that
				// RibTriangle uses for OnLineCenterOfLower.
				Point vy = YVector * (Height1 * 0.5);
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower - vx + vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の左下の点を取得します。
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			get
			{
				// In the example (−200,−300,0). LeftPointOfPassLower and BottomPointOfPassLower
				// fall back to this corner for the types they do not cut.
				Point vy = YVector * (Height1 * 0.5);
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower - vx - vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の右上の点を取得します。
		/// </summary>
		public Point RightTopPointOfLower
		{
			get
			{
				// This corner is BasePoint itself, (0,0,0) in the example. TopPointOfPassLower and
				// RightPointOfPassLower fall back to it for the types they do not cut.
				Point vy = YVector * (Height1 * 0.5);
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower + vx + vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面の右下の点を取得します。
		/// </summary>
		public Point RightBottomPointOfLower
		{
			get
			{
				// In the example (0,−300,0). It is the other end of the RibTriangle diagonal.
				Point vy = YVector * (Height1 * 0.5);
				Point vx = Vector * (Width1 * 0.5);
				Point p = CenterPointOfLower + vx - vy;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底面(通し)の上部の点を取得します。
		/// </summary>
		public Point TopPointOfPassLower
		{
			get
			{
				// For RibTriangle this is Width2 in from the right-top corner along the top edge;
				// Width2 20 gives (−20,0,0) in the example. Other types collapse to the corner, so
				// lines built on it become plain corner lines.
				if (Type == PlateType.RibTriangle)
				{
					Point vx = Vector * Width2;
					Point p = RightTopPointOfLower - vx;
					GC.KeepAlive(this);
					return p;
				}
				GC.KeepAlive(this);
				return RightTopPointOfLower;
			}
		}

		/// <summary>
		/// 底面(通し)の右部の点を取得します。
		/// </summary>
		public Point RightPointOfPassLower
		{
			get
			{
				// For RibTriangle this is Height2 down the right edge from the right-top corner;
				// Height2 30 gives (0,−30,0). Other types return the corner itself.
				if (Type == PlateType.RibTriangle)
				{
					Point vy = YVector * Height2;
					Point p = RightTopPointOfLower - vy;
					GC.KeepAlive(this);
					return p;
				}
				GC.KeepAlive(this);
				return RightTopPointOfLower;
			}
		}

		/// <summary>
		/// 底面(通し)の左部の点を取得します。
		/// </summary>
		public Point LeftPointOfPassLower
		{
			get
			{
				// For Gusset this is Height2 below the left-top corner; Height2 150 gives
				// (−200,−150,0). Other types return the left-bottom corner.
				if (Type == PlateType.Gusset)
				{
					Point vy = YVector * Height2;
					Point p = LeftTopPointOfLower - vy;
					GC.KeepAlive(this);
					return p;
				}
				GC.KeepAlive(this);
				return LeftBottomPointOfLower;
			}
		}

		/// <summary>
		/// 底面(通し)の下部の点を取得します。
		/// </summary>
		public Point BottomPointOfPassLower
		{
			get
			{
				// For Gusset this is Width2 left of the right-bottom corner; Width2 100 gives
				// (−100,−300,0). It is the other end of the gusset's cut edge. Other types return
				// the left-bottom corner.
				if (Type == PlateType.Gusset)
				{
					Point vx = Vector * Width2;
					Point p = RightBottomPointOfLower - vx;
					GC.KeepAlive(this);
					return p;
				}
				GC.KeepAlive(this);
				return LeftBottomPointOfLower;
			}
		}

		/// <summary>
		/// 上面の中心点を取得します。
		/// </summary>
		public Point CenterPointOfUpper
		{
			get
			{
				// Each upper-face point is its lower-face counterpart moved by Thickness along
				// Normal. With Normal +Z and Thickness 9 the center becomes (−100,−150,9).
				Point vz = Normal * Thickness;
				Point p = CenterPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の左面の点を取得します。
		/// </summary>
		public Point LeftPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = LeftPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の右面の点を取得します。
		/// </summary>
		public Point RightPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = RightPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の上の面の点を取得します。
		/// </summary>
		public Point TopPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = TopPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の下の面の点を取得します。
		/// </summary>
		public Point BottomPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = BottomPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の左上の点を取得します。
		/// </summary>
		public Point LeftTopPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = LeftTopPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の左下の点を取得します。
		/// </summary>
		public Point LeftBottomPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = LeftBottomPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の右上の点を取得します。
		/// </summary>
		public Point RightTopPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = RightTopPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面の右下の点を取得します。
		/// </summary>
		public Point RightBottomPointOfUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = RightBottomPointOfLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面(通し)の上部の点を取得します。
		/// </summary>
		public Point TopPointOfPassUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				// The upper pass points follow their lower counterparts, so they also collapse to
				// corners for types without that cut.
				Point p = TopPointOfPassLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面(通し)の右部の点を取得します。
		/// </summary>
		public Point RightPointOfPassUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = RightPointOfPassLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面(通し)の下部の点を取得します。
		/// </summary>
		public Point BottomPointOfPassUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = BottomPointOfPassLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上面(通し)の左部の点を取得します。
		/// </summary>
		public Point LeftPointOfPassUpper
		{
			get
			{
				Point vz = Normal * Thickness;
				Point p = LeftPointOfPassLower + vz;
				GC.KeepAlive(this);
				return p;
			}
		}

		public string FormatedSize
		{
			get
			{
				// Produces "Width1×Height1×Thickness" with default double formatting, such as
				// "200×300×9". Width2 and Height2 are left out even for cut plates, unlike
				// GetExpSelItem and the aggregate Size.
				string s = "×";
				string s2 = "×";
				string s4 = Width1 + s + Height1 + s2 + Thickness;
				GC.KeepAlive(this);
				return s4;
			}
		}

		public string FormatedItemName
		{
			get
			{
				// The text is a settings key that is looked up with the default link text as
				// fallback, and the result is expanded by GetPropertyTextByFormat. GetParameter
				// returns this for "名称".
				string format = "StaticSettings.General.NameFormatPlate";
				format = Settings.GetString(format, GetDefaultItemNameLinkText());
				GC.KeepAlive(this);
				return GetPropertyTextByFormat(format);
			}
		}

		public string PlateTypeName
		{
			get
			{
				// The gusset name is the default, and only the two rib types replace it.
				string s = "ガセットプレート";
				switch (Type)
				{
				case PlateType.RibRectangle:
					s = "リブプレート(四角)";
					break;
				case PlateType.RibTriangle:
					s = "リブプレート(三角)";
					break;
				}
				return s;
			}
		}

		/// <summary>
		/// 既定の名称のリンク文字列を取得します。
		/// </summary>
		public static string GetDefaultItemNameLinkText()
		{
			string format = "";
			PropertyInfo property = Application.PropertyInfos["Parts.型番"];
			// Without a "Parts.型番" property info the result is just ItemNamePrefix, "PL ".
			// Otherwise it is, for example, "PL {#Link#}:0:Parts.型番:c0:" followed by the property
			// name and "{#/Link#}".
			if (property != null)
			{
				string end = "{#/Link#}";
				string name = property.Name;
				string divider = ":";
				string lower = "c0";
				format = "{#Link#}:0:" + "Parts.型番" + divider
					+ lower + divider + name + end;
			}
			return ItemNamePrefix + format;
		}

		#endregion 図形属性

		#region 図形処理

		/// <summary>
		/// 形状を作成します。
		/// </summary>
		/// <param name="primitives">プリミティブ</param>
		public Primitives.Primitives CreatePrimitivesOfGusset(Primitives.Primitives primitives, bool reverse)
		{
			// Merges three cubes into one five-point PolyfaceSolid. Entries that are not Cube are
			// skipped, and cubes after the third are counted but not used. It returns a new
			// collection holding only "prim1", or null when fewer than three cubes exist;
			// GetPrimitives takes null to mean keep the base primitives.
			Cube cube1 = null;
			Cube cube2 = null;
			Cube cube3 = null;
			int index = 0;

			// プリミティブから３個のキューブを取得します。
			{
				Cube cube;
				// The order of Keys decides which cube comes first, and the second cube is placed
				// relative to it.
				foreach (string key in primitives.Keys)
				{
					cube = primitives[key] as Cube;
					if (cube != null)
					{
						if (index == 0)
						{
							cube1 = cube;
						}
						else if (index == 1)
						{
							// v is the offset from the first cube's lower-face center to the
							// second's. dx and dy are the Point.Valvavan results of v against the
							// first cube's Vector and YVector, and YVector is flipped first when
							// reverse is set. Their signs pick the slots.
							Point v = cube.ShapeOfLower.Center - cube1.ShapeOfLower.Center;
							Point vx = cube1.ShapeOfLower.Vector;
							Point vy = cube1.ShapeOfLower.YVector;
							if (reverse)
							{
								vy.Reverse();
							}
							double dx = Point.Valvavan(vx, v);
							double dy = Point.Valvavan(vy, v);
							// dx near zero means the cubes lie along YVector. A positive dy makes
							// the second cube cube1 and the first cube3; otherwise the second cube
							// becomes cube3.
							if (Calc.IsNearZero(dx))
							{
								if (dy > 0)
								{
									cube3 = cube1;
									cube1 = cube;
								}
								else
								{
									cube3 = cube;
								}
							}
							else if (Calc.IsNearZero(dy))
							{
								// dy near zero means the cubes lie along Vector. A positive dx
								// makes the second cube cube1 and the first cube2; otherwise the
								// second cube becomes cube2.
								if (dx > 0)
								{
									cube2 = cube1;
									cube1 = cube;
								}
								else
								{
									cube2 = cube;
								}
							}
							else
							{
								// When neither is near zero the two cubes are diagonal, so neither
								// is cube1. The sign of dx splits them between cube2 and cube3,
								// and cube1 is cleared for the third cube.
								if (dx > 0)
								{
									cube2 = cube1;
									cube3 = cube;
								}
								else
								{
									cube2 = cube;
									cube3 = cube1;
								}
								cube1 = null;
							}
						}
						else if (index == 2)
						{
							// Each branch above leaves exactly one slot null, so the third cube
							// fills it and all three slots are set once index reaches 3.
							if (cube1 == null)
							{
								cube1 = cube;
							}
							else if (cube2 == null)
							{
								cube2 = cube;
							}
							else if (cube3 == null)
							{
								cube3 = cube;
							}
						}
						index++;
					}
				}
			}

			if (index >= 3)
			{
				PolyfaceSolid w = new PolyfaceSolid();
				// The placement and both cap planes come from cube1: the lower plane sits at its
				// lower-face center, the upper at its upper rectangle's center, and both use
				// cube1's normal.
				w.Point = cube1.ShapeOfLower.Center;
				w.Vector = cube1.ShapeOfLower.Vector;
				w.Normal = cube1.ShapeOfLower.Normal;
				Rectangle rect = cube1.ShapeOfUpper;
				w.PlaneOfUpper.Point = rect.Center;
				w.PlaneOfUpper.Normal = cube1.ShapeOfLower.Normal;
				w.PlaneOfLower.Point = cube1.ShapeOfLower.Center;
				w.PlaneOfLower.Normal = cube1.ShapeOfLower.Normal;
				// Five lower-face edge points trace the outline from cube1 through cube2 to cube3.
				// With reverse the walk starts at cube1's edge 3 and visits cube3 before cube2.
				if (!reverse)
				{
					w.AddPoint(cube1.ShapeOfLower.get_Edge(0));
					w.AddPoint(cube2.ShapeOfLower.get_Edge(1));
					w.AddPoint(cube2.ShapeOfLower.get_Edge(2));
					w.AddPoint(cube3.ShapeOfLower.get_Edge(2));
					w.AddPoint(cube3.ShapeOfLower.get_Edge(3));
				}
				else
				{
					w.AddPoint(cube1.ShapeOfLower.get_Edge(3));
					w.AddPoint(cube3.ShapeOfLower.get_Edge(0));
					w.AddPoint(cube3.ShapeOfLower.get_Edge(1));
					w.AddPoint(cube2.ShapeOfLower.get_Edge(1));
					w.AddPoint(cube2.ShapeOfLower.get_Edge(2));
				}
				Primitives.Primitives prims = new Primitives.Primitives();
				prims.Add("prim1", w);
				GC.KeepAlive(this);
				return prims;
			}
			GC.KeepAlive(this);
			return null;
		}

		#endregion 図形処理

		#region DbEntity の実装

		/// <summary>
		/// サブアセンブリの集計データを作成します。
		/// </summary>
		/// <returns>作成できなかったときは Null を返します。</returns>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
		{
			// Without a parts item no row is produced, and null is returned instead of an empty
			// array.
			if (GetPartsItem() == null)
			{
				return null;
			}
			// A plate always yields exactly one steel row.
			AggregateData[] datas = new AggregateData[1];
			// 部品
			AggregateDataSteel af = new AggregateDataSteel();
			datas[0] = af;
			af.GroupKey = this.AggregateGroupKey;
			af.AssortGroup = GetAggregateGroupName("Steel", this.AggregateGroupKey);
			// レイヤ名
			Layer layer = FindLayer(this.LayerID);
			// If LayerID matches no layer, the row gets an empty layer name.
			string layerName = "";
			if (layer != null)
			{
				layerName = layer.Name;
			}
			af.Layer = layerName;
			// 階層名
			af.Floor = BaseFloorName;
			// The item text matches PlateTypeName. Size includes Width2 and Height2 only for the
			// two cut types, for example "200×300×100×150×9" for a gusset.
			switch (Type)
			{
			case PlateType.Gusset:
				af.Item = "ガセットプレート";
				af.Size = Width1 + "×" + Height1 + "×" + Width2 + "×" + Height2 + "×" + Thickness;
				break;
			case PlateType.RibRectangle:
				af.Item = "リブプレート(四角)";
				af.Size = Width1 + "×" + Height1 + "×" + Thickness;
				break;
			case PlateType.RibTriangle:
				af.Item = "リブプレート(三角)";
				af.Size = Width1 + "×" + Height1 + "×" + Width2 + "×" + Height2 + "×" + Thickness;
				break;
			}
			// The row's value is the computed Weight.
			af.Value = Weight;
			SetAggregateCustomPropertyZoneData(arg, af);
			return datas;
		}

		/// <summary>
		/// この DbEntity のクローンを作成します。
		/// </summary>
		/// <returns>クローンが作成されたときはクローン図形、作成できなかったときは Null を返します。</returns>
		public override DbEntity Clone()
		{
			// The plate holds no fields of its own, so Clone, Copy, Read and Write all rely on the
			// base-class state.
			SteelPlate entity = new SteelPlate();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// 指定した DbEntity の内容をコピーします。
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
		}

		/// <summary>
		/// 図形をファイルから読み出します。
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
		}

		/// <summary>
		/// 図形をファイルに書き込みます。
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
		}

		/// <summary>
		/// パラメータを文字列型で参照します。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">文字列</param>
		/// <returns>正常に終了したときは true、終了しなかったときは false を返します。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// The name is normalised first. "名称" and "型番" are answered before the base class, so
			// these override whatever the base would return. Names the base resolves come next,
			// and only then the plate's own points.
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "名称")
			{
				value = FormatedItemName;
				return true;
			}
			if (parameterName == "型番")
			{
				value = FormatedSize;
				return true;
			}
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			// p is the fraction for the OnLine names, read from the name by
			// StringConvert.GetParameterBracketToDouble with 0 as its default. Line.Lerp(p1, p2,
			// p) with p 0.5 on "OnLineLeftTop" gives (−200,0,4.5) in the running example.
			double p = StringConvert.GetParameterBracketToDouble(name, 0);
			if (parameterName == "Width1")
			{
				value = Width1.ToString();
			}
			else if (parameterName == "HeightSize1")
			{
				value = Height1.ToString();
			}
			else if (parameterName == "Thickness")
			{
				value = Thickness.ToString();
			}
			else if (parameterName == "Weight")
			{
				value = Weight.ToString();
			}
			else if (parameterName == "BasePoint")
			{
				value = BasePoint.ToString();
			}
			else if (parameterName == "OldFormatedSize")
			{
				// "OldFormatedSize", "FormatedSize" and "PartsItemName" all return the same
				// FormatedSize text.
				value = FormatedSize;
			}
			else if (parameterName == "FormatedSize")
			{
				value = FormatedSize;
			}
			else if (parameterName == "PartsItemName")
			{
				value = FormatedSize;
			}
			else if (parameterName == "PlateTypeName")
			{
				value = PlateTypeName;
			}
			// Center
			else if (parameterName == "CenterPointOfLower")
			{
				value = CenterPointOfLower.ToString();
			}
			else if (parameterName == "CenterPointOfUpper")
			{
				value = CenterPointOfUpper.ToString();
			}
			else if (parameterName == "LeftTopPointOfLower")
			{
				value = LeftTopPointOfLower.ToString();
			}
			else if (parameterName == "LeftTopPointOfUpper")
			{
				value = LeftTopPointOfUpper.ToString();
			}
			else if (parameterName == "RightBottomPointOfLower")
			{
				value = RightBottomPointOfLower.ToString();
			}
			else if (parameterName == "RightBottomPointOfUpper")
			{
				value = RightBottomPointOfUpper.ToString();
			}
			// OnLine
			else if (parameterName == "OnLineLeftTop")
			{
				Point p1 = LeftTopPointOfLower;
				Point p2 = LeftTopPointOfUpper;
				value = Line.Lerp(p1, p2, p).ToString();
			}
			else if (parameterName == "OnLineRightBottom")
			{
				Point p1 = RightBottomPointOfLower;
				Point p2 = RightBottomPointOfUpper;
				value = Line.Lerp(p1, p2, p).ToString();
			}
			else
			{
				// Any name not matched above depends on Type. An unknown name returns false, and
				// every recognised name falls through to return true.
				switch (Type)
				{
				case PlateType.Gusset:
				case PlateType.RibRectangle:
					// p
					if (parameterName == "RightTopPointOfLower")
					{
						value = RightTopPointOfLower.ToString();
					}
					else if (parameterName == "RightTopPointOfUpper")
					{
						value = RightTopPointOfUpper.ToString();
					}
					// OnLine
					else if (parameterName == "OnLineRightOfLower")
					{
						Point p1 = RightBottomPointOfLower;
						Point p2 = RightTopPointOfLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineTopOfLower")
					{
						Point p1 = RightTopPointOfLower;
						Point p2 = LeftTopPointOfLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineRightOfUpper")
					{
						Point p1 = RightBottomPointOfUpper;
						Point p2 = RightTopPointOfUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineTopOfUpper")
					{
						Point p1 = RightTopPointOfUpper;
						Point p2 = LeftTopPointOfUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineRightTop")
					{
						Point p1 = RightTopPointOfLower;
						Point p2 = RightTopPointOfUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else
					{
						// Gusset adds its cut-edge points and lines, while RibRectangle gets the
						// left-bottom corner and full-edge lines under the same line names.
						if (Type == PlateType.Gusset)
						{
							// p
							if (parameterName == "BottomPointOfPassLower")
							{
								value = BottomPointOfPassLower.ToString();
							}
							else if (parameterName == "LeftPointOfPassLower")
							{
								value = LeftPointOfPassLower.ToString();
							}
							else if (parameterName == "BottomPointOfPassUpper")
							{
								value = BottomPointOfPassUpper.ToString();
							}
							else if (parameterName == "LeftPointOfPassUpper")
							{
								value = LeftPointOfPassUpper.ToString();
							}
							// OnLine
							else if (parameterName == "OnLineLeft")
							{
								Point p1 = LeftPointOfPassLower;
								Point p2 = LeftPointOfPassUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineBottom")
							{
								Point p1 = BottomPointOfPassLower;
								Point p2 = BottomPointOfPassUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineOfLower")
							{
								Point p1 = LeftPointOfPassLower;
								Point p2 = BottomPointOfPassLower;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineOfUpper")
							{
								Point p1 = LeftPointOfPassUpper;
								Point p2 = BottomPointOfPassUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineLeftOfLower")
							{
								Point p1 = LeftTopPointOfLower;
								Point p2 = LeftPointOfPassLower;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineBottomOfLower")
							{
								Point p1 = BottomPointOfPassLower;
								Point p2 = RightBottomPointOfLower;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineLeftOfUpper")
							{
								Point p1 = LeftTopPointOfUpper;
								Point p2 = LeftPointOfPassUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineBottomOfUpper")
							{
								Point p1 = BottomPointOfPassUpper;
								Point p2 = RightBottomPointOfUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else
							{
								GC.KeepAlive(this);
								return false;
							}
						}
						else
						{
							// p
							if (parameterName == "LeftBottomPointOfLower")
							{
								value = LeftBottomPointOfLower.ToString();
							}
							else if (parameterName == "LeftBottomPointOfUpper")
							{
								value = LeftBottomPointOfUpper.ToString();
							}
							// OnLine
							else if (parameterName == "OnLineLeftBottom")
							{
								Point p1 = LeftBottomPointOfLower;
								Point p2 = LeftBottomPointOfUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineLeftOfLower")
							{
								Point p1 = LeftTopPointOfLower;
								Point p2 = LeftBottomPointOfLower;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineBottomOfLower")
							{
								Point p1 = LeftBottomPointOfLower;
								Point p2 = RightBottomPointOfLower;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineLeftOfUpper")
							{
								Point p1 = LeftTopPointOfUpper;
								Point p2 = LeftBottomPointOfUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else if (parameterName == "OnLineBottomOfUpper")
							{
								Point p1 = LeftBottomPointOfUpper;
								Point p2 = RightBottomPointOfUpper;
								value = Line.Lerp(p1, p2, p).ToString();
							}
							else
							{
								GC.KeepAlive(this);
								return false;
							}
						}
					}
					break;
				case PlateType.RibTriangle:
					// p
					if (parameterName == "RightTopPointOfLower")
					{
						value = RightTopPointOfLower.ToString();
					}
					else if (parameterName == "RightTopPointOfUpper")
					{
						value = RightTopPointOfUpper.ToString();
					}
					else if (parameterName == "TopPointOfPassLower")
					{
						value = TopPointOfPassLower.ToString();
					}
					else if (parameterName == "RightPointOfPassLower")
					{
						value = RightPointOfPassLower.ToString();
					}
					else if (parameterName == "TopPointOfPassUpper")
					{
						value = TopPointOfPassUpper.ToString();
					}
					else if (parameterName == "RightPointOfPassUpper")
					{
						value = RightPointOfPassUpper.ToString();
					}
					// OnLine
					else if (parameterName == "OnLineRightOfLower")
					{
						Point p1 = RightBottomPointOfLower;
						Point p2 = RightPointOfPassLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineTopOfLower")
					{
						Point p1 = TopPointOfPassLower;
						Point p2 = LeftTopPointOfLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineRightOfUpper")
					{
						Point p1 = RightBottomPointOfUpper;
						Point p2 = RightPointOfPassUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineTopOfUpper")
					{
						Point p1 = TopPointOfPassUpper;
						Point p2 = LeftTopPointOfUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineTop")
					{
						Point p1 = TopPointOfPassLower;
						Point p2 = TopPointOfPassUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineRight")
					{
						Point p1 = RightPointOfPassLower;
						Point p2 = RightPointOfPassUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineOfLower")
					{
						Point p1 = RightPointOfPassLower;
						Point p2 = TopPointOfPassLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineOfUpper")
					{
						Point p1 = RightPointOfPassUpper;
						Point p2 = TopPointOfPassUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineCenterOfLower")
					{
						Point p1 = LeftTopPointOfLower;
						Point p2 = RightBottomPointOfLower;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else if (parameterName == "OnLineCenterOfUpper")
					{
						Point p1 = LeftTopPointOfUpper;
						Point p2 = RightBottomPointOfUpper;
						value = Line.Lerp(p1, p2, p).ToString();
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// パラメータを文字列型で設定します。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">文字列</param>
		/// <returns>正常に終了したときは true、終了しなかったときは false を返します。</returns>
		public override bool SetParameter(string name, string value)
		{
			// The dimension setters write through this method, which passes every name straight to
			// the base class.
			return base.SetParameter(name, value);
		}

		/// <summary>
		/// プロパティIDリストを取得します。
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Starts from the base list, drops the pen and aggregate grouping items, adds
			// Route.Weight, and then merges in the external parts IDs. Removing an ID that is not
			// in a StringCollection does nothing.
			StringCollection enableList = base.GetPropertyIDs(arg);

			enableList.Remove("Design.DoublePenWidth");
			enableList.Remove("Design.DoublePenPattern");
			enableList.Remove("Design.SinglePenWidth");
			enableList.Remove("Design.SinglePenPattern");
			enableList.Add("Route.Weight");
			enableList.Remove("Aggregate.AggregateGroup1");
			enableList.Remove("Aggregate.AggregateGroup2");
			enableList.Remove("Aggregate.AggregateGroup3");
			enableList.Remove("Aggregate.AggregateMachineName");
			enableList.Remove("Aggregate.AggregateModelNumber");
			enableList.Remove("SingleMark.DoubleSingle");
			GC.KeepAlive(this);
			return UnionExternalPartsPropertyIDs(enableList);
		}

		/// <summary>
		/// プロパティ状態を取得します。
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID)
		{
			// Weight and the three steel aggregate items are lifted from ReadOnly to None.
			// "Parts.名称" becomes None whenever the base state is not ReadOnly. Other Parts.* IDs
			// in the Normal state are handed to GetExternalPartsPropertyState.
			PropertyState state = base.GetPropertyState(propertyID);
			if (state == PropertyState.ReadOnly)
			{
				if (propertyID == "Route.Weight")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "Aggregate.AggregateItemSteel")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "Aggregate.AggregateSizeSteel")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "Aggregate.AggregateLengthSteel")
				{
					state = PropertyState.None;
				}
			}
			else if (propertyID == "Parts.名称")
			{
				state = PropertyState.None;
			}
			else if (state == PropertyState.Normal && propertyID.StartsWith("Parts."))
			{
				state = GetExternalPartsPropertyState(propertyID, state);
			}
			return state;
		}

		/// <summary>
		/// グループ文字列を取得します。
		/// </summary>
		public override string GetExpSelGroup()
		{
			string div = "\\";
			// Builds the group string as PartsID.FullID and AggregateMachineName joined by a
			// backslash. GetExpSelItem starts with the same prefix.
			string s = PartsID.FullID + div + AggregateMachineName;
			GC.KeepAlive(this);
			return s;
		}

		/// <summary>
		/// 項目文字列を取得します。
		/// </summary>
		public override string GetExpSelItem()
		{
			// The group prefix is followed by a backslash and the size list, in the same order as
			// the aggregate Size, for example "…\200×300×100×150×9" for a gusset.
			switch (Type)
			{
			case PlateType.Gusset:
				string ss = "×";
				string s = "\\";
				string div = "\\";
				string s01 = PartsID.FullID + div + AggregateMachineName + s + Width1 + ss + Height1 + ss + Width2 + ss + Height2 + ss + Thickness;
				GC.KeepAlive(this);
				return s01;
			case PlateType.RibRectangle:
				string ss7 = "×";
				string s5 = "\\";
				string div2 = "\\";
				string s06 = PartsID.FullID + div2 + AggregateMachineName + s5 + Width1 + ss7 + Height1 + ss7 + Thickness;
				GC.KeepAlive(this);
				return s06;
			case PlateType.RibTriangle:
				string ss2 = "×";
				string ss3 = "×";
				string ss4 = "×";
				string ss5 = "×";
				string div3 = "\\";
				string s4 = "\\";
				string s003 = PartsID.FullID + div3 + AggregateMachineName + s4 + Width1 + ss2 + Height1 + ss3 + Width2 + ss4 + Height2 + ss5 + Thickness;
				GC.KeepAlive(this);
				return s003;
			default:
				string s6 = "\\";
				string div4 = "\\";
				string s007 = PartsID.FullID + div4 + AggregateMachineName + s6 + FormatedSize;
				GC.KeepAlive(this);
				return s007;
			}
		}

		/// <summary>
		/// 指定した表面属性によって新しい図形表示クラスを作成します。
		/// </summary>
		/// <param name="drawingSurface">表面属性</param>
		/// <returns>新しく作成された図形表示クラスを返します。</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// The base result is returned unchanged, null included.
			DrawEntity drawEntity = base.CreateDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			return drawEntity;
		}

		/// <summary>
		/// 指定した図形表面に属する検索点を作成します。
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Snap points are built only for Drawing surfaces; other surfaces get null. Each name
			// added here is also resolved by GetParameter for the same Type, which lets
			// MeasureMove turn a picked name back into a point.
			if (drawingSurface.Type != DrawingSurfaceType.Drawing)
			{
				GC.KeepAlive(this);
				return null;
			}
			SearchPoints searchPoints = new SearchPoints();
			{
				Point p = CenterPointOfLower;
				searchPoints.AddPoint("CenterPointOfLower", p, drawingSurface);
				p = CenterPointOfUpper;
				searchPoints.AddPoint("CenterPointOfUpper", p, drawingSurface);
				p = LeftTopPointOfLower;
				searchPoints.AddPoint("LeftTopPointOfLower", p, drawingSurface);
				p = LeftTopPointOfUpper;
				searchPoints.AddPoint("LeftTopPointOfUpper", p, drawingSurface);
				p = RightBottomPointOfLower;
				searchPoints.AddPoint("RightBottomPointOfLower", p, drawingSurface);
				p = RightBottomPointOfUpper;
				searchPoints.AddPoint("RightBottomPointOfUpper", p, drawingSurface);
			}
			// The type-specific points mirror the Type branches of GetParameter.
			switch (Type)
			{
			case PlateType.Gusset:
			case PlateType.RibRectangle:
				{
					Point p = RightTopPointOfLower;
					searchPoints.AddPoint("RightTopPointOfLower", p, drawingSurface);
					p = RightTopPointOfUpper;
					searchPoints.AddPoint("RightTopPointOfUpper", p, drawingSurface);
				}
				if (Type == PlateType.Gusset)
				{
					Point p = BottomPointOfPassLower;
					searchPoints.AddPoint("BottomPointOfPassLower", p, drawingSurface);
					p = LeftPointOfPassLower;
					searchPoints.AddPoint("LeftPointOfPassLower", p, drawingSurface);
					p = BottomPointOfPassUpper;
					searchPoints.AddPoint("BottomPointOfPassUpper", p, drawingSurface);
					p = LeftPointOfPassUpper;
					searchPoints.AddPoint("LeftPointOfPassUpper", p, drawingSurface);
				}
				else
				{
					Point p = LeftBottomPointOfLower;
					searchPoints.AddPoint("LeftBottomPointOfLower", p, drawingSurface);
					p = LeftBottomPointOfUpper;
					searchPoints.AddPoint("LeftBottomPointOfUpper", p, drawingSurface);
				}
				break;
			case PlateType.RibTriangle:
				{
					Point p = TopPointOfPassLower;
					searchPoints.AddPoint("TopPointOfPassLower", p, drawingSurface);
					p = RightPointOfPassLower;
					searchPoints.AddPoint("RightPointOfPassLower", p, drawingSurface);
					p = TopPointOfPassUpper;
					searchPoints.AddPoint("TopPointOfPassUpper", p, drawingSurface);
					p = RightPointOfPassUpper;
					searchPoints.AddPoint("RightPointOfPassUpper", p, drawingSurface);
				}
				break;
			}
			{
				// Each segment has the same endpoints, in the same order, that GetParameter lerps
				// between, so a fraction there gives a point on the line registered here.
				Line line;
				Point p1, p2;
				{
					p1 = LeftTopPointOfLower;
					p2 = LeftTopPointOfUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineLeftTop", line, drawingSurface);
					p1 = RightBottomPointOfLower;
					p2 = RightBottomPointOfUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineRightBottom", line, drawingSurface);
				}
				switch (Type)
				{
				case PlateType.Gusset:
				case PlateType.RibRectangle:
					{
						p1 = RightTopPointOfLower;
						p2 = RightTopPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineRightTop", line, drawingSurface);
						p1 = RightBottomPointOfLower;
						p2 = RightTopPointOfLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineRightOfLower", line, drawingSurface);
						p1 = RightTopPointOfLower;
						p2 = LeftTopPointOfLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineTopOfLower", line, drawingSurface);
						p1 = RightBottomPointOfUpper;
						p2 = RightTopPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
						p1 = RightTopPointOfUpper;
						p2 = LeftTopPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
					}
					if (Type == PlateType.Gusset)
					{
						p1 = LeftPointOfPassLower;
						p2 = LeftPointOfPassUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeft", line, drawingSurface);
						p1 = BottomPointOfPassLower;
						p2 = BottomPointOfPassUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineBottom", line, drawingSurface);
						p1 = LeftPointOfPassLower;
						p2 = BottomPointOfPassLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineOfLower", line, drawingSurface);
						p1 = LeftPointOfPassUpper;
						p2 = BottomPointOfPassUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineOfUpper", line, drawingSurface);
						p1 = LeftTopPointOfLower;
						p2 = LeftPointOfPassLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
						p1 = BottomPointOfPassLower;
						p2 = RightBottomPointOfLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
						p1 = LeftTopPointOfUpper;
						p2 = LeftPointOfPassUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
						p1 = BottomPointOfPassUpper;
						p2 = RightBottomPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
					}
					else
					{
						p1 = LeftBottomPointOfLower;
						p2 = LeftBottomPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeftBottom", line, drawingSurface);
						p1 = LeftTopPointOfLower;
						p2 = LeftBottomPointOfLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
						p1 = LeftBottomPointOfLower;
						p2 = RightBottomPointOfLower;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
						p1 = LeftTopPointOfUpper;
						p2 = LeftBottomPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
						p1 = LeftBottomPointOfUpper;
						p2 = RightBottomPointOfUpper;
						line = new Line(p1, p2);
						searchPoints.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
					}
					break;
				case PlateType.RibTriangle:
					p1 = RightBottomPointOfLower;
					p2 = RightPointOfPassLower;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineRightOfLower", line, drawingSurface);
					p1 = TopPointOfPassLower;
					p2 = LeftTopPointOfLower;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineTopOfLower", line, drawingSurface);
					p1 = RightBottomPointOfUpper;
					p2 = RightPointOfPassUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
					p1 = TopPointOfPassUpper;
					p2 = LeftTopPointOfUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
					p1 = TopPointOfPassLower;
					p2 = TopPointOfPassUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineTop", line, drawingSurface);
					p1 = RightPointOfPassLower;
					p2 = RightPointOfPassUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineRight", line, drawingSurface);
					p1 = RightPointOfPassLower;
					p2 = TopPointOfPassLower;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineOfLower", line, drawingSurface);
					p1 = RightPointOfPassUpper;
					p2 = TopPointOfPassUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineOfUpper", line, drawingSurface);
					p1 = LeftTopPointOfLower;
					p2 = RightBottomPointOfLower;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineCenterOfLower", line, drawingSurface);
					p1 = LeftTopPointOfUpper;
					p2 = RightBottomPointOfUpper;
					line = new Line(p1, p2);
					searchPoints.AddOnLine("OnLineCenterOfUpper", line, drawingSurface);
					break;
				}
			}
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// 指定した図形表面に属するトラッカーを作成します。
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// The on-axis resize handles are added only at alignment scale 1. Their names match
			// the branches of ModifyOnAxis, and the base trackers are appended after them in every
			// case.
			Trackers trackers = new Trackers();
			if (PartsAlignmentInfo.Scale == 1)
			{
				// OnAxis
				switch (Type)
				{
				case PlateType.Gusset:
					{
						Point p2 = BottomPointOfPassLower;
						// The gusset handle sits at the midpoint of the cut edge, and its
						// direction is the edge vector turned by RotateV about Normal by 90. With
						// the example cut, pc is (−150,−225,0).
						Point pc = (LeftPointOfPassLower + p2) * 0.5;
						Point p1 = LeftPointOfPassLower;
						p2 = BottomPointOfPassLower;
						Point v = new Line(p2, p1).Vector;
						Point vz = Normal;
						v.RotateV(vz, 90);
						Tracker tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "PassCenterPointOfLower", pc, pc, v);
						trackers.Add(tracker);
					}
					break;
				case PlateType.RibTriangle:
					{
						// The triangle gets the same kind of handle on its cut edge, plus a
						// CenterPointOfLower handle aimed across the LeftTop–RightBottom diagonal.
						Point p2 = TopPointOfPassLower;
						Point pc = (RightPointOfPassLower + p2) * 0.5;
						Point p1 = RightPointOfPassLower;
						p2 = TopPointOfPassLower;
						Point v = new Line(p2, p1).Vector;
						Point vz = Normal;
						v.RotateV(vz, 90);
						Tracker tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "PassCenterPointOfLower", pc, pc, v);
						trackers.Add(tracker);
						p1 = LeftTopPointOfLower;
						p2 = RightBottomPointOfLower;
						v = new Line(p2, p1).Vector;
						vz = Normal;
						v.RotateV(vz, 90);
						Point p = CenterPointOfLower;
						tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", p, p, v);
						trackers.Add(tracker);
					}
					break;
				}

				{
					// These handles are added for all types. For non-triangle plates
					// RightPointOfPassLower and TopPointOfPassLower are the right-top corner, so
					// the handles sit mid-edge, for example (0,−150,0). For a triangle with
					// Height2 30, the right handle sits between (0,−300,0) and (0,−30,0), at
					// (0,−165,0).
					Point v = Vector;
					Point p = RightBottomPointOfLower;
					Point pc = (RightPointOfPassLower + p) * 0.5;
					Tracker tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfLower", pc, pc, v);
					trackers.Add(tracker);

					v = YVector;
					Point p1 = LeftTopPointOfLower;
					Point p2 = TopPointOfPassLower;
					Point pc2 = (p1 + p2) * 0.5;
					tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "TopPointOfLower", pc2, pc2, v);
					trackers.Add(tracker);
				}
				// Left and bottom handles point along −Vector and −YVector. For a gusset they sit
				// on the uncut part of each edge, for example (−200,−75,0); a triangle plate gets
				// neither.
				if (Type != PlateType.RibTriangle)
				{
					Point v = -Vector;
					Point p2 = LeftTopPointOfLower;
					Point p1 = LeftPointOfPassLower;
					Point pc = (p1 + p2) * 0.5;
					Tracker tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfLower", pc, pc, v);
					trackers.Add(tracker);

					v = -YVector;
					p2 = RightBottomPointOfLower;
					p1 = BottomPointOfPassLower;
					Point pc2 = (p1 + p2) * 0.5;
					tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "BottomPointOfLower", pc2, pc2, v);
					trackers.Add(tracker);
				}
			}
			foreach (Tracker tracker in base.CreateTrackers(drawingSurface).List)
			{
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 渡された図形と形状が近いかどうかを取得します。
		/// </summary>
		public override bool IsNearShape(Entity entity)
		{
			// Only another SteelPlate can count as near; the base class decides beyond that.
			if (!(entity is SteelPlate))
			{
				return false;
			}
			return base.IsNearShape(entity) ? true : false;
		}

		/// <summary>
		/// 渡された図形と形状が近いかどうかを取得します。
		/// </summary>
		/// <remarks>重なり図形用</remarks>
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
		{
			if (!(dbEntity is SteelPlate))
			{
				return false;
			}
			return base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) ? true : false;
		}

		/// <summary>
		/// この DbEntity のプリミティブを取得します。
		/// </summary>
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives prims = base.GetPrimitives(drawingSurface);
			Primitive prim;
			Primitives.Primitives ret;

			// Without a parts item the product string is empty, so neither branch matches and the
			// base primitives are returned.
			string product = GetPartsItem() == null ? "" : PartsID.RemoveSheetIDLanguagePrifix(GetPartsItem().SheetID);
			if (product == "2-03-13-02-003")
			{
				// These read the raw "パラメータＺ" and "パラメータ①" values scaled by
				// PartsAlignmentInfo.Scale, not Height2 and Width2.
				double height = GetParameterDouble("パラメータＺ") * PartsAlignmentInfo.Scale;
				double width = GetParameterDouble("パラメータ①") * PartsAlignmentInfo.Scale;
				Primitives.Primitives pos_prims = new Primitives.Primitives();
				foreach (string key1 in prims.Keys)
				{
					prim = prims[key1];
					// Each TrianglePrism is replaced under the same key by a four-point
					// PolyfaceSolid. The points are the first two edges of the prism's lower
					// triangle, then the third edge moved by height along YVector (added when
					// ReverseX is set, subtracted otherwise), then the third edge moved back by
					// width along Vector. Any other primitive is kept as it is.
					if (typeof(TrianglePrism).IsInstanceOfType(prim))
					{
						TrianglePrism p = (TrianglePrism)prim;
						PolyfaceSolid cutBlock = new PolyfaceSolid();
						cutBlock.Copy(p);
						cutBlock.Point = p.ShapeOfLower.BasePoint;
						cutBlock.Vector = p.ShapeOfLower.Vector;
						cutBlock.Normal = p.ShapeOfLower.Normal;
						cutBlock.AddPoint(p.ShapeOfLower.get_Edge(0));
						cutBlock.AddPoint(p.ShapeOfLower.get_Edge(1));
						if (PartsAlignmentInfo.ReverseX)
						{
							Point v = p.ShapeOfLower.YVector * height;
							cutBlock.AddPoint(p.ShapeOfLower.get_Edge(2) + v);
						}
						else
						{
							Point v = p.ShapeOfLower.YVector * height;
							cutBlock.AddPoint(p.ShapeOfLower.get_Edge(2) - v);
						}
						{
							Point v = p.ShapeOfLower.Vector * width;
							cutBlock.AddPoint(p.ShapeOfLower.get_Edge(2) - v);
						}
						cutBlock.NotHideConnection = true;
						{
							// Both cap planes take their points from the prism's triangles but
							// their normal from the plate's Normal.
							Triangle tri = p.ShapeOfUpper;
							cutBlock.PlaneOfUpper.Point = tri.BasePoint;
							Point normal;
							normal = Normal;
							cutBlock.PlaneOfUpper.Normal = normal;
							cutBlock.PlaneOfLower.Point = p.ShapeOfLower.BasePoint;
							normal = Normal;
							cutBlock.PlaneOfLower.Normal = normal;
						}
						pos_prims[key1] = cutBlock;
					}
					else
					{
						pos_prims[key1] = prim;
					}
				}
				GC.KeepAlive(this);
				return pos_prims;
			}
			else if (product == "2-03-13-02-001")
			{
				// Base primitives are merged into the gusset outline; if fewer than three cubes
				// come back as null, the unmerged primitives are used.
				ret = CreatePrimitivesOfGusset(prims, PartsAlignmentInfo.ReverseX);
				if (ret != null)
				{
					return ret;
				}
			}
			return prims;
		}

		/// <summary>
		/// 四角が接触しているかどうかを検査します。
		/// </summary>
		/// <param name="viewport">表示領域</param>
		/// <returns>接触しているときは true 、接触していないときは false を返します。</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// The viewport is tested only against the Width1 × Height1 lower-face rectangle,
			// ignoring thickness and cuts.
			bool b;
			Rectangle r;
			r = new Rectangle();
			r.Center = CenterPointOfLower;
			r.Width = Width1;
			r.Height = Height1;
			r.Vector = Vector;
			r.Normal = Normal;
			b = viewport.ClipBox.Intersects(r);
			GC.KeepAlive(this);
			return b;
		}

		#endregion DbEntity の実装

		#region IModify の実装（メニューのみ）

		/// <summary>
		/// Handles a handle drag from CreateTrackers by name. Each resize rounds the new size and
		/// clamps it so that a cut stays at least 0.01 inside the outline, with Width2 &lt; Width1
		/// and Height2 &lt; Height1.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			double ox, oy;

			// A handle name that matches none of the branches changes nothing.
			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				oy = Calc.GetAboveMinimumValue(false, Height1, arg.Value);
				oy = Calc.RoundEntity(oy);
				// The height cannot drop below Height2 + 0.01. For RibRectangle that limit is
				// 0.02, because Height2 reads as 0.01.
				if (oy < Height2 + 0.01)
				{
					oy = Height2 + 0.01;
				}
				// The top edge is anchored at BasePoint, so dragging it moves BasePoint down by
				// the old height minus the new one before Height1 changes. Example: 300 → 250
				// moves BasePoint 50 along −YVector and the bottom edge stays put. Dragging the
				// bottom edge leaves BasePoint alone.
				if (arg.Name == "TopPointOfLower")
				{
					Point vy = YVector * (Height1 - oy);
					BasePoint = BasePoint - vy;
				}
				Height1 = oy;
			}
			else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
			{
				ox = Calc.GetAboveMinimumValue(false, Width1, arg.Value);
				ox = Calc.RoundEntity(ox);
				if (ox < Width2 + 0.01)
				{
					ox = Width2 + 0.01;
				}
				// This mirrors the height case: the right edge carries BasePoint and must shift
				// before Width1 is written, while a left drag keeps BasePoint.
				if (arg.Name == "RightPointOfLower")
				{
					Point vx = Vector * (Width1 - ox);
					Point p = BasePoint - vx;
					BasePoint = p;
				}
				Width1 = ox;
			}
			else if (arg.Name == "PassCenterPointOfLower")
			{
				// On a gusset, the cut-edge handle rescales the overall Height1 and Width1. The
				// dragged value is divided by the Point.Valvavan results of the edge's turned
				// vector with −YVector and −Vector.
				if (Type == PlateType.Gusset)
				{
					Point vv = new Line(BottomPointOfPassLower, LeftPointOfPassLower).Vector;
					vv.RotateV(Normal, 90);
					double x = arg.Value / Point.Valvavan(vv, -YVector);
					Point vx = -Vector;
					double y = arg.Value / Point.Valvavan(vv, vx);
					x = Calc.GetAboveMinimumValue(false, Height1, x);
					y = Calc.GetAboveMinimumValue(false, Width1, y);
					x = Calc.RoundEntity(x);
					double m = Height2 + 0.01;
					if (x < m)
					{
						x = m;
					}
					y = Calc.RoundEntity(y);
					double n = Width2 + 0.01;
					if (y < n)
					{
						y = n;
					}
					Height1 = x;
					Width1 = y;
				}
				else
				{
					// On a triangle, the same handle changes the cut itself. Height2 and Width2
					// are capped at 0.01 below Height1 and Width1.
					Point vv = new Line(TopPointOfPassLower, RightPointOfPassLower).Vector;
					vv.RotateV(Normal, 90);
					double x = arg.Value / Point.Valvavan(vv, -YVector);
					Point vx = -Vector;
					double y = arg.Value / Point.Valvavan(vv, vx);
					x = Calc.GetAboveMinimumValue(false, Height2, x);
					y = Calc.GetAboveMinimumValue(false, Width2, y);
					x = Calc.RoundEntity(x);
					if (x + 0.01 > Height1)
					{
						x = Height1 - 0.01;
					}
					y = Calc.RoundEntity(y);
					if (y + 0.01 > Width1)
					{
						y = Width1 - 0.01;
					}
					Height2 = x;
					Width2 = y;
				}
			}
			else if (arg.Name == "CenterPointOfLower")
			{
				// The diagonal handle sets Height1 and Width1 the same way as the gusset branch,
				// with BasePoint unchanged so the left and bottom edges move.
				Point vv = new Line(RightBottomPointOfLower, LeftTopPointOfLower).Vector;
				vv.RotateV(Normal, 90);
				double x = arg.Value / Point.Valvavan(vv, -YVector);
				Point vx = -Vector;
				double y = arg.Value / Point.Valvavan(vv, vx);
				x = Calc.GetAboveMinimumValue(false, Height1, x);
				y = Calc.GetAboveMinimumValue(false, Width1, y);
				x = Calc.RoundEntity(x);
				double m = Height2 + 0.01;
				if (x < m)
				{
					x = m;
				}
				y = Calc.RoundEntity(y);
				double n = Width2 + 0.01;
				if (y < n)
				{
					y = n;
				}
				Height1 = x;
				Width1 = y;
			}
		}

		public override void Scale(ScaleArg arg)
		{
			// Backup runs before the base class scales anything.
			Backup();
			base.Scale(arg);
			// When parts are scaled too, PartsAlignmentInfo is read, its scale multiplied, and the
			// result assigned back. For example 2 × 1.5 gives 3, and CreateTrackers then stops
			// adding resize handles.
			if (arg.PartsScale)
			{
				PartsAlignmentInfo pa = PartsAlignmentInfo;
				pa.Scale = arg.Scale * pa.Scale;
				PartsAlignmentInfo = pa;
			}
		}

		public override void Reverse(ReverseArg arg)
		{
			Backup();
			// The alignment point is reversed with BasePoint expressed relative to arg.BasePoint,
			// and BasePoint is moved back afterwards.
			Point p = BasePoint - arg.BasePoint;
			BasePoint = p;
			{
				PartsAlignmentInfo info = PartsAlignmentInfo;
				info.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				PartsAlignmentInfo = info;
			}
			p = BasePoint + arg.BasePoint;
			BasePoint = p;
			if (arg.PartsReverse)
			{
				Matrix mat = Matrix.Identity;
				PartsAlignmentInfo pa = PartsAlignmentInfo;
				if (arg.ReverseX)
				{
					// Each reversed axis flag toggles ReverseX once, so two flags cancel out. mat
					// is recomputed for each flag, and only the last one is applied to Vector and
					// Normal.
					pa.ReverseX = !pa.ReverseX ? true : false;
					mat = pa.GetReverseMatrix(pa.YVector, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseY)
				{
					pa.ReverseX = !pa.ReverseX ? true : false;
					mat = pa.GetReverseMatrix(pa.YVector, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseZ)
				{
					pa.ReverseX = !pa.ReverseX ? true : false;
					mat = pa.GetReverseMatrix(pa.YVector, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				pa.Vector *= mat;
				pa.Normal *= mat;
				PartsAlignmentInfo = pa;
			}
		}

		#endregion IModify の実装（メニューのみ）

		/// <summary>
		/// 寸法測定処理
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Resizes the plate from a measured distance between two named points. Both names are
			// resolved through GetParameter and parsed back with Point.Parse. It returns false for
			// identical names, for names GetParameter does not know, or for an axis other than
			// width, height or thickness.
			double obj;
			double sel = 0;
			double x = 0, y;
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			bool val;
			// Backup is called before the point lookups, so it also runs on the paths that later
			// return false.
			Backup();
			MeasureArg.AxisTypes ax;
			Point p2;
			Point p1;
			string sv = null;
			val = GetParameter(arg.BasePointName, ref sv);
			if (!val)
			{
				GC.KeepAlive(this);
				return false;
			}
			p2 = Point.Parse(sv);
			val = GetParameter(arg.MovePointName, ref sv);
			if (!val)
			{
				GC.KeepAlive(this);
				return false;
			}
			p1 = Point.Parse(sv);
			// rect is the lower face, Width1 × Height1 around CenterPointOfLower, handed to
			// MeasureMoveRectangle and MeasureMoveDepth.
			Rectangle rect;
			rect = new Rectangle();
			rect.Center = CenterPointOfLower;
			rect.Width = Width1;
			rect.Height = Height1;
			rect.Normal = Normal;
			rect.Vector = Vector;
			ax = arg.GetAxisType(Normal, Vector);
			switch (ax)
			{
			case MeasureArg.AxisTypes.AxisOfWidth:
			case MeasureArg.AxisTypes.AxisOfHeight:
				// The measured length is rounded and kept at least 0.01.
				obj = Calc.RoundEntity(arg.MoveLength);
				if (obj < 0.01)
				{
					obj = 0.01;
				}
				if (ax == MeasureArg.AxisTypes.AxisOfWidth)
				{
					if (Type == PlateType.RibRectangle)
					{
						sel = 0.01;
					}
					else
					{
						sel = Width2;
					}
					// A pass point paired with a right-side point means the distance spans the cut
					// width. If the right point moved, the right edge and BasePoint shift by the
					// growth and Width2 becomes the new length, so the pass point stays put.
					// Example: Width1 200, Width2 50, length 80 gives x 30, Width1 230 and Width2
					// 80. If the pass point moved, only Width2 changes, capped at Width1 − 0.01.
					if (arg.BasePointName.StartsWith("TopPointOfPass")
						&& arg.MovePointName.IndexOf("Right") >= 0
						|| arg.MovePointName.StartsWith("TopPointOfPass")
						&& arg.BasePointName.IndexOf("Right") >= 0
						|| arg.BasePointName.StartsWith("BottomPointOfPass")
						&& arg.MovePointName.IndexOf("Right") >= 0
						|| arg.MovePointName.StartsWith("BottomPointOfPass")
						&& arg.BasePointName.IndexOf("Right") >= 0
						)
					{
						x = obj - sel;
						if (arg.MovePointName.IndexOf("Right") >= 0)
						{
							Point v = Vector * x;
							Point p = BasePoint + v;
							BasePoint = p;
							Width1 = Width1 + x;
						}
						else if (Width1 < obj + 0.01)
						{
							obj = Width1 - 0.01;
						}
						Width2 = obj;
					}
					else if (arg.MovePointName.StartsWith("TopPointOfPass")
						&& arg.BasePointName.IndexOf("Left") >= 0
						|| arg.BasePointName.StartsWith("TopPointOfPass")
						&& arg.MovePointName.IndexOf("Left") >= 0
						|| arg.MovePointName.StartsWith("BottomPointOfPass")
						&& arg.BasePointName.IndexOf("Left") >= 0
						|| arg.BasePointName.StartsWith("BottomPointOfPass")
						&& arg.MovePointName.IndexOf("Left") >= 0
						)
					{
						// Paired with a left-side point, the distance is Width1 − Width2. Moving
						// the left point grows Width1 and then keeps the cut width. Example: 200,
						// 50 and length 180 give x 30, Width1 230, Width2 50. Moving the pass
						// point sets Width2 to Width1 minus the length.
						x = obj - (Width1 - sel);
						if (arg.MovePointName.IndexOf("Left") >= 0)
						{
							Width1 = Width1 + x;
						}
						else if (Width1 < obj + 0.01)
						{
							obj = Width1 - 0.01;
						}
						Width2 = Width1 - obj;
					}
					else if (arg.MeasureMoveRectangle(ref rect, p2, p1))
					{
						// Other pairs are resized by MeasureMoveRectangle. If the new width falls
						// under Width2 + 0.01, the center is shifted by half the shortfall toward
						// the moved side before clamping.
						p2 = rect.Center;
						x = Calc.RoundEntity(rect.Width);
						if (Type == PlateType.RibRectangle)
						{
							sel = 0.01;
						}
						else
						{
							sel = Width2;
						}
						y = sel + 0.01;
						if (x < y)
						{
							if (arg.MovePointName.IndexOf("Right") >= 0)
							{
								Point v = Vector * (sel - x) * 0.5;
								p2 = p2 + v;
							}
							else if (arg.MovePointName.IndexOf("Left") >= 0)
							{
								Point v = Vector * (x - sel) * 0.5;
								p2 = p2 + v;
							}
							x = y;
						}
						// Width1 must be written before CenterPointOfLower is read again. The
						// BasePoint update then moves the new center onto p2.
						Width1 = x;
						Point p = p2 - CenterPointOfLower + BasePoint;
						BasePoint = p;
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				else if (ax == MeasureArg.AxisTypes.AxisOfHeight)
				{
					if (Type == PlateType.RibRectangle)
					{
						sel = 0.01;
					}
					else
					{
						sel = Height2;
					}
					// These cases mirror the width ones, using Top and Bottom names, the pass
					// points on the left and right edges, Height2 and YVector.
					if (arg.BasePointName.StartsWith("RightPointOfPass") && arg.MovePointName.IndexOf("Top") >= 0
						|| arg.MovePointName.StartsWith("RightPointOfPass") && arg.BasePointName.IndexOf("Top") >= 0
						|| arg.BasePointName.StartsWith("LeftPointOfPass") && arg.MovePointName.IndexOf("Top") >= 0
						|| arg.MovePointName.StartsWith("LeftPointOfPass") && arg.BasePointName.IndexOf("Top") >= 0
						)
					{
						y = obj - sel;
						if (arg.MovePointName.IndexOf("Top") >= 0)
						{
							Point v = YVector * y;
							Point p = BasePoint + v;
							BasePoint = p;
							Height1 = Height1 + y;
						}
						else if (Height1 < obj + 0.01)
						{
							obj = Height1 - 0.01;
						}
						Height2 = obj;
					}
					else if (arg.MovePointName.StartsWith("RightPointOfPass") && arg.BasePointName.IndexOf("Bottom") >= 0
						 || arg.BasePointName.StartsWith("RightPointOfPass") && arg.MovePointName.IndexOf("Bottom") >= 0
						 || arg.MovePointName.StartsWith("LeftPointOfPass") && arg.BasePointName.IndexOf("Bottom") >= 0
						 || arg.BasePointName.StartsWith("LeftPointOfPass") && arg.MovePointName.IndexOf("Bottom") >= 0
						 )
					{
						y = obj - (Height1 - sel);
						if (arg.MovePointName.IndexOf("Bottom") >= 0)
						{
							Height1 = Height1 + y;
						}
						else if (Height1 < obj + 0.01)
						{
							obj = Height1 - 0.01;
						}
						Height2 = Height1 - obj;
					}
					else if (arg.MeasureMoveRectangle(ref rect, p2, p1))
					{
						// Here the roles of the variables are swapped: p1 holds the new center,
						// obj the new height and x the minimum.
						p1 = rect.Center;
						obj = Calc.RoundEntity(rect.Height);
						if (Type == PlateType.RibRectangle)
						{
							sel = 0.01;
						}
						else
						{
							sel = Height2;
						}
						x = sel + 0.01;
						if (obj < x)
						{
							if (arg.MovePointName.IndexOf("Top") >= 0)
							{
								Point v = YVector * (sel - obj) * 0.5;
								p1 = p1 + v;
							}
							else if (arg.MovePointName.IndexOf("Bottom") >= 0)
							{
								Point v = YVector * (obj - sel) * 0.5;
								p1 = p1 + v;
							}
							obj = x;
						}
						Height1 = obj;
						Point p = p1 - CenterPointOfLower + BasePoint;
						BasePoint = p;
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
				}
				break;
			case MeasureArg.AxisTypes.AxisOfThickness:
				// MeasureMoveDepth puts the new thickness in x. When the moved point is on the
				// lower face, BasePoint shifts by Thickness − x along Normal so the upper face
				// stays put. Example: thickness 9 → 12 moves BasePoint by −3 and the top stays at
				// +9.
				if (!arg.MeasureMoveDepth(rect, ref x, p2, p1, false))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (arg.MovePointLabel.EndsWith("OfLower"))
				{
					Point v = Normal * (Thickness - x);
					Point p = BasePoint + v;
					BasePoint = p;
				}
				Thickness = Calc.RoundEntity(x);
				break;
			case MeasureArg.AxisTypes.AxisOfBasePoint:
			case MeasureArg.AxisTypes.AxisOfDegree:
			case MeasureArg.AxisTypes.AxisOfRadius:
			case MeasureArg.AxisTypes.AxisOfChamferRadius:
			default:
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

	}
}
