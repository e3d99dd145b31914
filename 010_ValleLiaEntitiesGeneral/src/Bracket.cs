/*
 * Models a steel bracket as a set of parametric steel pieces in a local frame (basePoint, Vector,
 * Normal and the derived YVector). Four shapes are supported: a horizontal wall bracket, a
 * double-sided vertical wall bracket, a stand with optional base plates, and a hanging frame.
 * Setters pass dimensions through Calc.RoundEntity and call Backup before they change a field.
 * Dozens of derived corner and centre points feed PointArray, snapping, trackers and script
 * parameters. GetPrimitives rebuilds the L, C and flat pieces on every call, and drawing,
 * hidden-line, shading, weight and report output all read from it. Dimension setters re-apply the
 * exposed BasePoint, so the point chosen by ArrangeBaseID stays fixed when sizes change.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// ブラケットを表します。
	///
	/// </summary>
	/// <pflag>Bracket</pflag>
	[Serializable()]
	public class Bracket : CommonEntity,
		IMove, IRotate, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IRouteInfomation, IBaseFloorName
	{
		/// <summary>
		/// ブラケットの土台の種類を表現してる
		/// </summary>
		public enum BracketType
		{
			/// <summary>
			/// 横壁用ブラケット
			/// </summary>
			WallHorizonBracket,

			/// <summary>
			/// 縦壁用ブラケット
			/// </summary>
			WallVerticalBracket,

			/// <summary>
			/// 下駄置き用
			/// </summary>
			Counter,

			/// <summary>
			/// 吊り金物
			/// </summary>
			HandingHardware,

			/// <summary>
			/// 受け替え用 / パイプシャフト用 (the kinds the create panel offers)
			/// </summary>
			Transfer,
			/// <summary>
			/// Transfer and PipeChase take the implicit values 4 and 5, and Floor to Wall are
			/// pinned to 6 to 9. No switch in this class handles any of these six, so they fall to
			/// default branches. Every outline point is then basePoint, GetPrimitives returns an
			/// empty list and EntityType reports General.Bracket.Bracket.
			/// </summary>
			PipeChase,
			Floor = 6,
			Hanger = 7,
			Parts = 8,
			Wall = 9,
		}

		/// <summary>
		/// Selects which of the four handled shapes the geometry properties, GetPrimitives,
		/// snapping and trackers produce. Changing it through Type leaves basePoint where it is, so
		/// the same raw origin is read under the new shape's offsets.
		/// </summary>
		private BracketType type;
		/// <summary>
		/// Raw local origin from which every corner, centre and primitive is offset. The BasePoint
		/// property may expose a different point, depending on ArrangeBaseID. Move, Rotate, the
		/// Interval setters and all geometry getters work on this field directly.
		/// </summary>
		private Math.Point basePoint;
		/// <summary>
		/// Stored floor name. When it is null or empty, BaseFloorName derives a name from the
		/// current height each time it is read, and stores nothing.
		/// </summary>
		private string baseFloorName;
		/// <summary>
		/// Local direction along which Width is measured. Together with normal it defines the
		/// frame; YVector is derived from both, and neither is normalised here.
		/// </summary>
		private Math.Point vector;
		/// <summary>
		/// Direction in which Height is measured. Wall and hanging shapes place their Lower part at
		/// -Normal*Height, and Counter places its Upper part at +Normal*Height, so the sign
		/// convention depends on Type.
		/// </summary>
		private Math.Point normal;
		#region 追加用
		/// <summary>
		/// 鋼材の種類。"L"[山形鋼] or "C"[溝形鋼]
		/// </summary>
		private string steelTypeOfBracket;
		/// <summary>
		/// 鋼材のHの値
		/// </summary>
		private double steelHeightA;
		/// <summary>
		/// 鋼材のBの値
		/// </summary>
		private double steelHeightB;
		/// <summary>
		/// 鋼材のT1の値
		/// </summary>
		private double steelThicknessA;
		/// <summary>
		/// 鋼材のT2の値
		/// </summary>
		private double steelThicknessB;
		/// <summary>
		/// 鋼材の1mあたりのKg値
		/// </summary>
		private double steelUnitWeight;
		#endregion
		/// <summary>
		/// Shape dimensions. Width runs along Vector and Height along Normal for all four shapes.
		/// Length is the across-YVector depth, used only by WallVerticalBracket. Width2 sets the
		/// length of the two top pieces of HandingHardware.
		/// </summary>
		private double width;
		private double height;
		private double length;
		private double width2;
		/// <summary>
		/// The three plate dimensions are used only by Counter, for its two base plates, the
		/// indexer corners, the bounding box and IsNearShape. A value of 0 in any of them turns the
		/// plates off.
		/// </summary>
		private double plateWidth;
		private double plateHeight;
		private double plateThickness;
		/// <summary>
		/// Multiplier used only for flat-bar weight, in Weight and in GetAggregateData. The L and C
		/// pieces use steelUnitWeight instead.
		/// </summary>
		private double steelBasicWeight;
		/// <summary>
		/// When false, GetPrimitives mirrors every steel piece across YVector and swaps its end
		/// cuts. When true, the pieces keep their as-built placement. Reverse toggles it for every
		/// shape except WallVerticalBracket.
		/// </summary>
		private bool reverseAxis;
		private PaintFlags paint;
		private short penColor;
		private short penWidth;
		private short penPattern;
		private short hatchStyle;
		/// <summary>
		/// A stored pitch below 0.1 means unset. The HatchPitch getter then falls back to the
		/// default pitch of the current style.
		/// </summary>
		private float hatchPitch;
		/// <summary>
		/// A stored 0 is reported as 1 by HatchWidth, and a 0 assignment is rejected.
		/// </summary>
		private short hatchWidth;
		/// <summary>
		/// Read fills this from the pen colour table when the file has no CGColor key.
		/// </summary>
		private uint cgColor;
		/// <summary>
		/// Chooses which point BasePoint exposes. 0 is the raw basePoint, and 1 and 2 are
		/// shape-specific side or corner points. Any other value is read as 0.
		/// </summary>
		private int arrangeBaseID;
		/// <summary>
		/// Copied onto every L and C piece in GetPrimitives, but not onto the flat plates.
		/// </summary>
		private bool haveBrokenLine;


		/// <summary>
		/// 標準値による要素を作成します。
		/// </summary>
		public Bracket() : base()
		{
		}

		#region 必ず含むもの
		/// <summary>
		/// Stored as given, with no normalisation. Like every simple setter below, it calls Backup
		/// only when the value actually changes, so assigning the same value leaves nothing to
		/// undo.
		/// </summary>
		public Math.Point Normal
		{
			get
			{
				return this.normal;
			}
			set
			{
				if (this.normal == value)
				{
					// 変更なし
				}
				else
				{
					this.Backup();
					this.normal = value;
				}
			}
		}

		/// <summary>
		/// Changing Vector turns the whole shape, because every offset along Width, and YVector
		/// through the cross product, depends on it.
		/// </summary>
		public Math.Point Vector
		{
			get
			{
				return this.vector;
			}
			set
			{
				if (this.vector == value)
				{
					// 変更なし
				}
				else
				{
					this.Backup();

					this.vector = value;
				}
			}
		}

		/// <summary>
		/// Third axis of the local frame: the unit cross product Normal × Vector. Every offset that
		/// uses SteelHeightB, Length or plate height runs along it. The frame needs Normal and
		/// Vector to be non-parallel, otherwise the cross product has no length to normalise.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point v0 = this.Vector;
				Math.Point v1 = Math.Point.Cross(this.Normal, v0);
				Math.Point retVal = v1.UnitVector();
				return retVal;
			}
		}

		public override short PenColor
		{
			get
			{
				return this.penColor;
			}
			set
			{
				if (this.penColor != value)
				{
					this.Backup();

					this.penColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return this.penWidth;
			}
			set
			{
				if (this.penWidth != value)
				{
					this.Backup();

					this.penWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return this.penPattern;
			}
			set
			{
				if (this.penPattern != value)
				{
					this.Backup();

					this.penPattern = value;
				}
			}
		}

		public override short HatchStyle
		{
			get
			{
				return this.hatchStyle;
			}
			set
			{
				// Changing the style also resets the stored pitch to that style's default from
				// Application.HatchStyles, so any custom pitch set earlier is dropped.
				if (this.hatchStyle != value)
				{
					this.Backup();

					this.hatchStyle = value;
					this.hatchPitch = Application.HatchStyles.GetHatchPitch(value);
				}
			}
		}

		public override short HatchStyleType
		{
			get
			{
				// Not stored. The type is looked up from the current style ID each time it is
				// read.
				short retVal = Application.HatchStyles.GetHatchStyleType(this.hatchStyle);

				return retVal;
			}
			set
			{
				// The requested type and the current effective pitch are resolved to the nearest
				// style ID. The pitch is filled in only when none was stored (below 0.1), so a
				// custom pitch survives a change of hatch type.
				short newID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.hatchStyle != newID)
				{
					this.Backup();

					this.hatchStyle = newID;
					if (newID > 0 && this.hatchPitch < 0.1f)
					{
						this.hatchPitch = Application.HatchStyles.GetHatchPitch(newID);
					}
				}
			}
		}

		public override float HatchPitch
		{
			get
			{
				float retVal = this.hatchPitch;
				// A pitch below 0.1 counts as unset, and the style's default pitch is reported in
				// its place without being stored.
				if (retVal < 0.1f)
				{
					retVal = Application.HatchStyles.GetHatchPitch(this.hatchStyle);
				}

				return retVal;
			}
			set
			{
				// Values below 0.1 are ignored because that range means unset. The new pitch is
				// stored before GetNearID runs, so the lookup sees it through HatchPitch. The
				// style ID is then re-chosen for the same hatch type at that pitch.
				if ((double)this.hatchPitch != (double)value && value >= 0.1f)
				{
					this.Backup();
					this.hatchPitch = value;

					this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
				}
			}
		}

		public override short HatchWidth
		{
			get
			{
				// Stored width 0 is treated as 1, so primitives built from HatchWidth never
				// receive 0.
				short retVal = this.hatchWidth == 0 ? (short)1 : this.hatchWidth;

				return retVal;
			}
			set
			{
				// Zero is rejected so that the stored width can never become 0 through this
				// setter.
				if (this.hatchWidth != value && value != 0)
				{
					this.Backup();

					this.hatchWidth = value;
				}
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				return this.paint;
			}
			set
			{
				if (this.paint != value)
				{
					this.Backup();

					this.paint = value;
				}
			}
		}

		public override uint CGColor
		{
			get
			{
				return this.cgColor;
			}
			set
			{
				if (this.cgColor != value)
				{
					this.Backup();

					this.cgColor = value;
				}
			}
		}
		#endregion

		#region ブラケット用
		/// <summary>
		/// 壁側に入れるものなのか、金物に吊り下げるものか
		/// </summary>
		public BracketType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				// Only the field changes. basePoint stays put, so the outline jumps to the new
				// shape's offsets around the same raw origin.
				if (this.type != value)
				{
					this.Backup();

					this.type = value;
				}
			}
		}
		/// <summary>
		/// 鋼材の型番
		/// </summary>
		public string SteelTypeOfBracket
		{
			get
			{
				return this.steelTypeOfBracket;
			}
			set
			{
				// GetPrimitives compares this with exactly "L" and "C". Counter and
				// HandingHardware build no geometry for any other string, and the wall shapes cast
				// their pieces to L sections.
				if (this.steelTypeOfBracket == value)
				{
					// 変更なし
				}
				else
				{
					this.Backup();
					this.steelTypeOfBracket = value;
				}
			}
		}
		/// <summary>
		/// 鋼材のH
		/// </summary>
		public double SteelHeightA
		{
			get
			{
				return this.steelHeightA;
			}
			set
			{
				// The value is passed through Calc.RoundEntity before comparison, so values that
				// round alike cause no backup. The exposed BasePoint is read before the change and
				// assigned back after it. When ArrangeBaseID picks a point that depends on this
				// dimension, the raw basePoint shifts so that point stays where it was.
				value = Calc.RoundEntity(value);
				if (this.steelHeightA != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;
					this.steelHeightA = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 鋼材のB
		/// </summary>
		public double SteelHeightB
		{
			get
			{
				return this.steelHeightB;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.steelHeightB != value)
				{
					this.Backup();
					// Example: a WallHorizonBracket with ArrangeBaseID 1 exposes basePoint +
					// YVector*B/2. Raising B from 75 to 90 gives exposed - YVector*45, which moves
					// the raw basePoint by YVector*-7.5 and leaves the exposed point unmoved.
					Math.Point basePoint = this.BasePoint;
					this.steelHeightB = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 鋼材のT1
		/// </summary>
		public double SteelThicknessA
		{
			get
			{
				// This property is stored in the steelThicknessB field, and SteelThicknessB in
				// steelThicknessA. Write stores the property value under the "SteelThicknessA"
				// key, and Read loads that key back into the same field. Each steel primitive's
				// ThicknessA receives the SteelThicknessB property.
				return this.steelThicknessB;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.steelThicknessB != value)
				{
					this.Backup();

					Math.Point basePoint = this.BasePoint;
					this.steelThicknessB = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 鋼材のT2
		/// </summary>
		public double SteelThicknessB
		{
			get
			{
				return this.steelThicknessA;
			}
			set
			{
				// Same crossing as SteelThicknessA: this property lives in steelThicknessA, and
				// the anchor is preserved in the same way.
				value = Calc.RoundEntity(value);
				if (this.steelThicknessA != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;
					this.steelThicknessA = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 鋼材の単位重量
		/// </summary>
		public double SteelUnitWeight
		{
			get
			{
				return this.steelUnitWeight;
			}
			set
			{
				// Read as weight per metre of piece length. Weight and GetAggregateData multiply
				// it by each L or C piece's Depth and divide by 1000.
				value = Calc.RoundEntity(value);
				if (this.steelUnitWeight != value)
				{
					this.Backup();

					this.steelUnitWeight = value;
				}
			}
		}
		/// <summary>
		/// 横方向の長さ。
		/// ここで使ってるのは、ValvavanCADで定義している横方向を指す仮の名称。
		/// また、Widthは、指定した鋼材の反対側のフランジ部の幅を定義する。
		/// たとえば、横向きのブラケットの場合のWidthは、垂直方向にたつ鋼材のW線が基準点。壁につけたとき
		/// 仕上り面心からW線までの寸法となる。1,000を指定した場合、Join Bracketで指定される
		/// 仕上り面心のBracket端部から反対側まで1,000ある鋼材となる。
		/// 吊りがねの場合は、天井面から指定した仕上り面心までの寸法となり、W線で接続して使用する
		/// </summary>
		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// Same anchor-preserving pattern. For Counter and HandingHardware with
				// ArrangeBaseID 1 or 2 the exposed point sits Width/2 from the raw origin along
				// Vector, so resizing shifts basePoint by half the change and keeps that end
				// fixed.
				value = Calc.RoundEntity(value);
				if (this.width != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;
					this.width = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 垂直方向の長さ。
		/// </summary>
		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.height != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;

					this.height = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 奥行きを表す。溝型の場合は、括弧で囲まれた数値という風に定義してて、
		/// Heightの鋼と、Lengthの鋼の端が合う位置で機材が作られてる。
		/// HeightとLengthの鋼材の中心線に対して、正確に取り付けてやる。
		/// 90度でくっついてるので、LengthはHeightより大きな数値に設定しなければならない。
		/// </summary>
		public double Length
		{
			get
			{
				return this.length;
			}
			set
			{
				// Length affects the exposed point only for WallVerticalBracket with ArrangeBaseID
				// 1 or 2, which sit Length/2 across YVector. Re-applying BasePoint keeps that edge
				// in place while the bracket grows or shrinks toward the other side.
				value = Calc.RoundEntity(value);
				if (this.length != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;

					this.length = value;
					this.BasePoint = basePoint;
				}
			}
		}
		/// <summary>
		/// 板付き金物専用の片流れの横幅の寸法。
		/// </summary>
		public double Width2
		{
			get
			{
				return this.width2;
			}
			set
			{
				// No BasePoint re-application is needed here, because none of the points BasePoint
				// can expose depends on Width2.
				value = Calc.RoundEntity(value);
				if (this.width2 != value)
				{
					this.Backup();

					this.width2 = value;
				}
			}
		}
		/// <summary>
		/// W:(幅) 板のW　たて方向の長さ
		/// プレートの縦長さを設定する。
		/// 横長さから°度方向に延ばして、プレートの板を作り、ブラケットを火打ち状に固定するのに使われる。
		/// </summary>
		/// <example>
		/// W=測鉄の縦長さ－鋼材の高さ
		///
		/// または
		/// 高さから板のHの長さをひいて、2でわった数値
		///
		/// C=直角に曲がる点から下駄の横面までの直線距離
		/// </example>
		public double PlateWidth
		{
			get
			{
				return this.plateWidth;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Near-zero and negative values are stored as 0. For Counter, GetPrimitives treats
				// any plate dimension of 0 or less as no plates at all, and drops both flat
				// pieces.
				if (Calc.IsNearZero(value) || value < 0)
				{
					value = 0;
				}
				if (this.plateWidth != value)
				{
					this.Backup();

					this.plateWidth = value;
				}
			}
		}
		/// <summary>
		/// プレートの横長さと、溝型鋼材入の寸法。
		/// 溝型鋼材の長さを規定してるんじゃなくて、それ以外の規定。板の高さと溝型鋼材の
		/// 横方向の配置を決める。
		/// 板の高さをした位置で、板の横方向に当たらない範囲で配置される。
		/// 板が壁側にあって、外側にプレートと控え付けのブレースを引っ掛ける板があるんだけど、
		/// ブレースを引っ掛ける板を避けて、溝型を配置する。
		/// 意味を変えて、板の横寸法になってしまった。。。
		/// </summary>
		/// <example>
		/// 指定したプレートから溝型鋼材までの間隔。
		/// </example>
		public double PlateHeight
		{
			get
			{
				return this.plateHeight;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Same clamp to 0 as PlateWidth. This value is the plate extent across YVector in
				// the indexer corners and the Counter bounding box.
				if (Calc.IsNearZero(value) || value < 0)
				{
					value = 0;
				}
				if (this.plateHeight != value)
				{
					this.Backup();

					this.plateHeight = value;
				}
			}
		}
		/// <summary>
		/// プレートの厚み
		/// </summary>
		public double PlateThickness
		{
			get
			{
				return this.plateThickness;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Same clamp. A thickness of 0 also removes the plate allowance that GetPrimitives
				// subtracts from the Counter legs.
				if (Calc.IsNearZero(value) || value < 0)
				{
					value = 0;
				}
				if (this.plateThickness != value)
				{
					this.Backup();

					this.plateThickness = value;
				}
			}
		}
		/// <summary>
		/// 鋼材の基準重量
		/// </summary>
		public double SteelBasicWeight
		{
			get
			{
				return this.steelBasicWeight;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.steelBasicWeight != value)
				{
					this.Backup();

					this.steelBasicWeight = value;
				}
			}
		}
		/// <summary>
		/// 重さの計算結果
		/// </summary>
		public double Weight
		{
			get
			{
				// Weight is rebuilt from a fresh GetPrimitives call on every read, so each read
				// rebuilds all pieces. L and C pieces add SteelUnitWeight × Depth / 1000. Flat
				// pieces add SteelBasicWeight × Thickness × Width × Depth / 100000. Pieces of
				// other kinds add nothing.
				PrimitiveList primitives = this.GetPrimitives(null);
				double weight = 0;

				foreach (ValleLia.Primitives.Primitive primitive in primitives)
				{
					Primitives.SteelOfLType l = primitive as Primitives.SteelOfLType;
					Primitives.SteelOfCType c = primitive as Primitives.SteelOfCType;
					Primitives.SteelOfFlatType f = primitive as Primitives.SteelOfFlatType;

					if (l != null)
					{
						double depth = l.Depth;
						// Example: a 600 long L piece with SteelUnitWeight 10.1 adds 10.1 × 600 /
						// 1000 = 6.06.
						weight = this.SteelUnitWeight * depth / 1000 + weight;
					}
					else if (c != null)
					{
						double depth = c.Depth;
						weight = this.SteelUnitWeight * depth / 1000 + weight;
					}
					else if (f != null)
					{
						// Example: a flat plate 9 thick, 75 wide and 600 deep with
						// SteelBasicWeight 7.85 adds 7.85 × 405000 / 100000 ≈ 31.79.
						double depth = f.Thickness * f.Width * f.Depth;
						weight = this.SteelBasicWeight * depth / (100 * 1000) + weight;
					}
				}
				return weight;
			}
		}
		/// <summary>
		/// 施工時のブラケットの並び方の逆転させる
		/// </summary>
		public bool ReverseAxis
		{
			get
			{
				return this.reverseAxis;
			}
			set
			{
				// The flag is read only by GetPrimitives. The outline points, snaps and trackers
				// do not change with it.
				if (this.reverseAxis != value)
				{
					this.Backup();

					this.reverseAxis = value;
				}
			}
		}
		/// <summary>
		/// 破線表示するかどうか
		/// </summary>
		public bool HaveBrokenLine
		{
			get
			{
				return this.haveBrokenLine;
			}
			set
			{
				if(this.haveBrokenLine != value)
				{
					this.Backup();
					this.haveBrokenLine = value;
				}
			}
		}
		#endregion





		#region パラメータ
		#region 基準中心点の高さ調整
		/// <summary>
		/// 基準点の高さを設定する
		/// </summary>
		public double Interval
		{
			get
			{
				// The meaning depends on orientation. If Vector is tilted away from the Z axis (an
				// angle other than 0 or 180), the value is IntervalFromTop. Otherwise it is the
				// height that FloorHeightSetting.GetReviceHeightFromFloor returns for the exposed
				// BasePoint's Z on BaseFloorName.
				double az = 0;
				Math.Point normalz = Math.Point.ZVector;
				az = Math.Point.Angle(this.Vector, normalz);

				if (!Calc.IsNearZero(az) && !Calc.IsNearValue(az, 180))
				{
					return this.IntervalFromTop;
				}

				double retVal = this.FloorHeightSetting.GetReviceHeightFromFloor(this.BasePoint.Z, this.BaseFloorName);
				return retVal;
			}
			set
			{
				// Backup is taken unconditionally, even when the new value equals the current one.
				this.Backup();
				double az = 0;
				Math.Point normalz = Math.Point.ZVector;
				az = Math.Point.Angle(this.Vector, normalz);

				// The setter uses the same orientation test as the getter, so each branch writes
				// the quantity that the getter reads.
				if (!Calc.IsNearZero(az) && !Calc.IsNearValue(az, 180))
				{
					this.IntervalFromTop = value;
				}
				else
				{
					// Only basePoint.Z moves, by the difference, so every derived point follows.
					// Example: a current Interval of 2500 set to 2700 adds 200 to basePoint.Z.
					double v = value - this.Interval;
					this.basePoint.Z += v;
				}
			}
		}

		/// <summary>
		/// 要素の最上部Z座標から、指定された値の位置をZ座標の基準点に移動する
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				// Scans the twelve outline points from PointArray for the highest Z, whatever the
				// bracket's orientation. If Type is one of the unhandled values, all twelve are
				// basePoint.
				Math.Point boundBoxTopCenterPoint = this.PointArray[0];
				foreach (Math.Point v in this.PointArray)
				{
					if (boundBoxTopCenterPoint.Z < v.Z)
					{
						boundBoxTopCenterPoint = v;
					}
				}
				return this.FloorHeightSetting.GetReviceHeightFromFloor(boundBoxTopCenterPoint.Z, this.BaseFloorName);
			}
			set
			{
				value = Calc.RoundEntity(value);
				this.Backup();
				// The value is rounded first. basePoint.Z is then shifted by the gap to the
				// current top height, so the top of the outline lands on the requested height.
				double v = value - this.IntervalFromTop;
				this.basePoint.Z += v;
			}
		}

		public double IntervalFromBottom
		{
			get
			{
				// Mirror of IntervalFromTop: the lowest Z among the twelve outline points,
				// measured the same way.
				Math.Point boundBoxTopCenterPoint = this.PointArray[0];
				foreach (Math.Point v in this.PointArray)
				{
					if (boundBoxTopCenterPoint.Z > v.Z)
					{
						boundBoxTopCenterPoint = v;
					}
				}
				return this.FloorHeightSetting.GetReviceHeightFromFloor(boundBoxTopCenterPoint.Z, this.BaseFloorName);
			}
			set
			{
				value = Calc.RoundEntity(value);
				this.Backup();
				// Example: a bottom currently at 1200 set to 1150 lowers basePoint.Z by 50, and
				// the top of the outline moves down by 50 as well.
				double v = value - this.IntervalFromBottom;
				this.basePoint.Z += v;
			}
		}
		#endregion
		/// <summary>
		/// 基準点の参照先の床の名前を取得する
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				// An explicit name wins. Otherwise GetReviceHeight picks a floor for the current
				// BasePoint Z into the local copy. The field stays empty, so the derived floor
				// follows later height changes. The height it also returns is discarded.
				string floor = this.baseFloorName;
				if (string.IsNullOrEmpty(floor))
				{
					double height = 0d;
					this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref floor, ref height);
				}
				return floor;
			}
			set
			{
				if (this.baseFloorName == value)
				{
					// 変更なし
				}
				else
				{
					this.Backup();
					this.baseFloorName = value;
				}
			}
		}
		/// <summary>
		/// Y方向へ装備する鋼材の型番と断面係数など
		///
		/// A90×B75×T9×Kg10.1のように鋼材の型番はあらかじめ決められたものを選択しなければならない
		/// </summary>
		public string SteelSize
		{
			get
			{
				// The five stored steel properties are packed into a SteelSizeTable.Item, and the
				// Item's own ToString formats them. GetSteelSize builds the same item.
				SteelSizeTable.Item item = new SteelSizeTable.Item();
				item.H = this.SteelHeightA;
				item.B = this.SteelHeightB;
				item.T1 = this.SteelThicknessA;
				item.T2 = this.SteelThicknessB;
				item.Kg = this.SteelUnitWeight;
				return item.ToString();
			}
			set
			{
				// Each assignment goes through its property, so each value is rounded and may take
				// its own backup. H and B also re-apply the exposed BasePoint.
				Tools.SteelSizeTable.Item item = Tools.SteelSizeTable.Item.Parse(value);
				this.SteelHeightA = item.H;
				this.SteelHeightB = item.B;
				this.SteelThicknessA = item.T1;
				this.SteelThicknessB = item.T2;
				this.SteelUnitWeight = item.Kg;
			}
		}
		/// <summary>
		/// 品番で使うブラケットのサイズ。
		/// 横はWidth×Height
		/// 縦はWidth×Height×Length
		/// 縦はWidthを横の寸法を、Lengthを縦の寸法にする。水平に使う長さは、Widthを使う。
		/// 戸枠の縦には、Widthは関係ないので、ほとんどの場合Heightと同じ寸法になる。
		/// </summary>
		public string FormatedSize
		{
			get
			{
				string retVal;

				// Doubles are concatenated with their default ToString. Example: Width 600 and
				// Height 400 give "600×400". A WallVerticalBracket with Length 300 gives
				// "600×400×300". Counter, HandingHardware and the unhandled types all use the
				// two-part form.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						string a = "×";
						retVal = Width + a + Height;
						break;
					case BracketType.WallVerticalBracket:
						string b = "×";
						string c = "×";
						retVal = Width + b + Height + c + Length;
						break;
					case BracketType.Counter:
						string d = "×";
						retVal = Width + d + Height;
						break;
					case BracketType.HandingHardware:
						string e = "×";
						retVal = Width + e + Height;
						break;
					default:
						retVal = Width + "×" + Height;
						break;
				}

				return retVal;
			}
		}
		/// <summary>
		/// 配置基準点
		/// </summary>
		public int ArrangeBaseID
		{
			get
			{
				return this.arrangeBaseID;
			}
			set
			{
				if (this.arrangeBaseID != value)
				{
					this.Backup();

					this.arrangeBaseID = value;
				}
			}
		}
		/// <summary>
		/// 基本点を示す
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				// ArrangeBaseID table. Wall shapes expose the top or bottom corner of the Upper
				// left edge. Counter exposes the left or right middle of Lower. HandingHardware
				// exposes the left or right middle of Upper. Any other ID, or any other Type,
				// returns the raw basePoint.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
					case BracketType.WallVerticalBracket:
						switch (this.ArrangeBaseID)
						{
							case 0:
								return this.basePoint;
							case 1:
								return this.LeftTopPointOfUpper;
							case 2:
								return this.LeftBottomPointOfUpper;
							default:
								break;
						}
						break;
					case BracketType.Counter:
						switch (this.ArrangeBaseID)
						{
							case 0:
								return this.basePoint;
							case 1:
								return this.LeftPointOfLower;
							case 2:
								return this.RightPointOfLower;
							default:
								break;
						}
						break;
					case BracketType.HandingHardware:
						switch (this.ArrangeBaseID)
						{
							case 0:
								return this.basePoint;
							case 1:
								return this.LeftPointOfUpper;
							case 2:
								return this.RightPointOfUpper;
							default:
								break;
						}
						break;
					default:
						break;
				}

				return this.basePoint;
			}
			set
			{
				// The comparison is against the exposed point, not the raw field, so assigning
				// what the getter just returned changes nothing.
				if (this.BasePoint == value)
				{
					// 変更なし
				}
				else
				{
					this.Backup();

					switch (this.Type)
					{
						case BracketType.WallHorizonBracket:
							// Each case inverts the getter. ID 1 exposes basePoint + YVector*B/2,
							// so basePoint becomes value - YVector*B/2. ID 2 uses the opposite
							// sign.
							switch (this.ArrangeBaseID)
							{
								case 0:
									this.basePoint = value; break;
								case 1:
									Math.Point v1;
									v1 = this.YVector * this.SteelHeightB * 0.5;
									this.basePoint = value - v1;
									break;
								case 2:
									Math.Point v2 = this.YVector * this.SteelHeightB * 0.5;
									this.basePoint = value + v2;
									break;
								default:
									break;
							}
							break;
						case BracketType.WallVerticalBracket:
							// The same inversion, but the vertical wall bracket's exposed corners
							// are Length/2 across YVector instead of SteelHeightB/2.
							switch (this.ArrangeBaseID)
							{
								case 0:
									this.basePoint = value; break;
								case 1:
									Math.Point v1 = this.YVector * this.Length * 0.5;
									this.basePoint = value - v1;
									break;
								case 2:
									Math.Point v2 = this.YVector * this.Length * 0.5;
									this.basePoint = value + v2;
									break;
								default:
									break;
							}
							break;
						case BracketType.Counter:
							// Counter's ID 1 exposes LeftPointOfLower, which is basePoint -
							// Vector*Width/2, hence the plus here. ID 2 exposes the right side,
							// hence the minus.
							switch (this.ArrangeBaseID)
							{
								case 0:
									this.basePoint = value; break;
								case 1:
									Math.Point v1 = this.Vector * this.Width * 0.5;
									this.basePoint = value + v1;
									break;
								case 2:
									Math.Point v2 = this.Vector * this.Width * 0.5;
									this.basePoint = value - v2;
									break;
								default:
									break;
							}
							break;
						case BracketType.HandingHardware:
							// HandingHardware's exposed side midpoints of Upper are also Width/2
							// along Vector from the raw origin, so the inversion matches
							// Counter's.
							switch (this.ArrangeBaseID)
							{
								case 0:
									this.basePoint = value; break;
								case 1:
									Math.Point v1 = this.Vector * this.Width * 0.5;
									this.basePoint = value + v1;
									break;
								case 2:
									Math.Point v2 = this.Vector * this.Width * 0.5;
									this.basePoint = value - v2;
									break;
								default:
									break;
							}
							break;
						default:
							break;
					}
				}
			}
		}
		#region ブラック用構造体
		/// <summary>
		/// 外形の頂点の一覧
		/// </summary>
		public PointArray PointArray
		{
			get
			{
				Math.Point point;
				// Twelve points in a fixed order: the Upper corners, the PassUpper right pair, the
				// Lower corners, then the PassLower left pair. For shapes that lack a pass point,
				// the fallback property repeats an ordinary corner. IntervalFromTop and
				// IntervalFromBottom read only the Z of these points.
				PointArray retVal = new PointArray();

				point = this.LeftTopPointOfUpper;
				retVal.Add(point);

				point = this.LeftBottomPointOfUpper;
				retVal.Add(point);

				point = this.RightTopPointOfUpper;
				retVal.Add(point);

				point = this.RightBottomPointOfUpper;
				retVal.Add(point);

				point = this.RightTopPointOfPassUpper;
				retVal.Add(point);

				point = this.RightBottomPointOfPassUpper;
				retVal.Add(point);

				point = this.LeftTopPointOfLower;
				retVal.Add(point);

				point = this.LeftBottomPointOfLower;
				retVal.Add(point);

				point = this.RightTopPointOfLower;
				retVal.Add(point);

				point = this.RightBottomPointOfLower;
				retVal.Add(point);

				point = this.LeftTopPointOfPassLower;
				retVal.Add(point);

				point = this.LeftBottomPointOfPassLower;
				retVal.Add(point);

				return retVal;
			}
		}
		public Math.Point LeftBottomPointOfLower
		{
			get
			{
				// Wall shapes hang Lower Height below basePoint along -Normal, with its left edge
				// under basePoint. Counter's Lower sits at basePoint level, centred ±Width/2.
				// HandingHardware's Lower sits Height + SteelHeightA below a centred basePoint.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal = this.basePoint - v0;
						Math.Point v1 = this.Normal * this.Height;
						retVal = retVal - v1;
						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2;
						v2 = this.Normal * this.Height;
						Math.Point v3 = this.YVector * (this.Length / 2);
						Math.Point retVal2 = this.basePoint - v3 - v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v4;
						v4 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point retVal3 = this.basePoint - v5 - v4;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v8;
						Math.Point v9 = this.Normal * (this.Height + this.SteelHeightA);
						v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point retVal4 = this.basePoint - v10 - v8 - v9;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point LeftTopPointOfLower
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal = this.basePoint + v0;
						Math.Point v1 = this.Normal * this.Height;
						retVal = retVal - v1;
						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2;
						v2 = this.Normal * this.Height;
						Math.Point v3 = this.YVector * (this.Length / 2);
						Math.Point retVal2 = this.basePoint + v3 - v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v4;
						v4 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point retVal3 = this.basePoint - v5 + v4;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v8;
						Math.Point v9 = this.Normal * (this.Height + this.SteelHeightA);
						v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point retVal4 = this.basePoint - v10 + v8 - v9;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point RightBottomPointOfLower
		{
			get
			{
				// For the wall shapes the right side of Lower is the inner face of the vertical
				// leg, so these corners reuse the PassLower points, SteelHeightA along Vector from
				// the left edge.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
					case BracketType.WallVerticalBracket:
						return this.LeftBottomPointOfPassLower;
					case BracketType.Counter:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector * (this.Width / 2);
						Math.Point retVal = this.basePoint + v1 - v0;

						return retVal;
					case BracketType.HandingHardware:
						Math.Point v2;
						Math.Point v3 = this.Normal * (this.Height + this.SteelHeightA);
						v2 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v4 = this.Vector * (this.Width / 2);
						Math.Point retVal2 = this.basePoint + v4 - v2 - v3;

						return retVal2;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point RightTopPointOfLower
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
					case BracketType.WallVerticalBracket:
						return this.LeftTopPointOfPassLower;
					case BracketType.Counter:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector * (this.Width / 2);
						Math.Point retVal = this.basePoint + v1 + v0;

						return retVal;
					case BracketType.HandingHardware:
						Math.Point v2;
						Math.Point v3 = this.Normal * (this.Height + this.SteelHeightA);
						v2 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v4 = this.Vector * (this.Width / 2);
						Math.Point retVal2 = this.basePoint + v4 + v2 - v3;

						return retVal2;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point LeftBottomPointOfUpper
		{
			get
			{
				// Wall shapes keep the Upper left edge at basePoint, spanning SteelHeightB
				// (horizontal) or Length (vertical) across YVector. Counter lifts Upper by Height
				// along Normal and centres it. HandingHardware centres it at basePoint level.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal = this.basePoint - v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v1 = this.YVector * (this.Length / 2);
						Math.Point retVal2 = this.basePoint - v1;

						return retVal2;
					case BracketType.Counter:
						Math.Point v2;
						v2 = this.Vector * (this.Width / 2);
						Math.Point v3 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v7 = this.Normal * this.Height;
						Math.Point retVal3 = this.basePoint - v2 - v3 + v7;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v4;
						v4 = this.Vector * (this.Width / 2);
						Math.Point v5 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint - v4 - v5;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal = this.basePoint + v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v1 = this.YVector * (this.Length / 2);
						Math.Point retVal2 = this.basePoint + v1;

						return retVal2;
					case BracketType.Counter:
						Math.Point v2;
						v2 = this.Vector * (this.Width / 2);
						Math.Point v3 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v7 = this.Normal * this.Height;
						Math.Point retVal3 = this.basePoint - v2 + v3 + v7;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v4;
						v4 = this.Vector * (this.Width / 2);
						Math.Point v5 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint - v4 + v5;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point RightBottomPointOfUpper
		{
			get
			{
				// Wall shapes measure the full Width from basePoint along Vector. Counter and
				// HandingHardware measure ±Width/2 around a centred basePoint, so the same Width
				// puts the right edge at different places.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector * (this.Width);
						Math.Point retVal = this.basePoint + v1 - v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2 = this.YVector * (this.Length / 2);
						Math.Point v3 = this.Vector * (this.Width);
						Math.Point retVal2 = this.basePoint + v3 - v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v4 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point v9 = this.Normal * this.Height;
						Math.Point retVal3 = this.basePoint + v5 - v4 + v9;

						return retVal3;
					case BracketType.HandingHardware:

						Math.Point v6;
						v6 = this.Vector * (this.Width / 2);
						Math.Point v7 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint + v6 - v7;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point RightTopPointOfUpper
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector * (this.Width);
						Math.Point retVal = this.basePoint + v1 + v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2 = this.YVector * (this.Length / 2);
						Math.Point v3 = this.Vector * (this.Width);
						Math.Point retVal2 = this.basePoint + v3 + v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v4 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point v9 = this.Normal * this.Height;
						Math.Point retVal3 = this.basePoint + v5 + v4 + v9;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v6;
						v6 = this.Vector * (this.Width / 2);
						Math.Point v7 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint + v6 + v7;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
		}
		public Math.Point LeftTopPointOfPassLower
		{
			get
			{
				// Inner top corner of the wall bracket's vertical leg, SteelHeightA along Vector
				// from the Lower left edge. The other shapes have no such leg and reuse
				// LeftTopPointOfLower.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1;
						v1 = this.Vector * this.SteelHeightA;
						Math.Point v2 = this.Normal * this.Height;
						Math.Point retVal = this.basePoint + v1 + v0 - v2;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v3;
						v3 = this.Normal * this.Height;
						Math.Point v4 = this.YVector * (this.Length / 2);
						Math.Point v5 = this.Vector * this.SteelHeightA;
						Math.Point retVal2 = this.basePoint + v5 + v4 - v3;

						return retVal2;
					default:
						return this.LeftTopPointOfLower;
				}
			}
		}
		public Math.Point LeftBottomPointOfPassLower
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1;
						v1 = this.Vector * this.SteelHeightA;
						Math.Point v2 = this.Normal * this.Height;
						Math.Point retVal = this.basePoint + v1 - v0 - v2;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v3;
						v3 = this.Normal * this.Height;
						Math.Point v4 = this.YVector * (this.Length / 2);
						Math.Point v5 = this.Vector * this.SteelHeightA;
						Math.Point retVal2 = this.basePoint + v5 - v4 - v3;

						return retVal2;
					default:
						return this.LeftBottomPointOfLower;
				}
			}
		}
		public Math.Point LeftTopPointOfPassUpper
		{
			get
			{
				// Inner end of HandingHardware's left top piece, which spans from -Width/2 to
				// -(Width/2 - Width2) along Vector. Example: Width 600 and Width2 150 put this
				// point 150 left of centre.
				switch (this.Type)
				{
					case BracketType.HandingHardware:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						double v1 = this.Width / 2;
						Math.Point v2;
						v2 = this.Vector * (v1 - this.Width2);
						Math.Point retVal = this.basePoint - v2 + v0;
						return retVal;
					default:
						return this.LeftTopPointOfUpper;
				}
			}
		}
		public Math.Point LeftBottomPointOfPassUpper
		{
			get
			{
				switch (this.Type)
				{
					case BracketType.HandingHardware:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						double v1 = this.Width / 2;
						Math.Point v2;
						v2 = this.Vector * (v1 - this.Width2);
						Math.Point retVal = this.basePoint - v2 - v0;
						return retVal;
					default:
						return this.LeftBottomPointOfUpper;
				}
			}
		}
		public Math.Point RightTopPointOfPassUpper
		{
			get
			{
				Math.Point retVal;
				// Wall shapes: the underside of the horizontal arm at its far end, SteelHeightA
				// below Upper along -Normal. HandingHardware: the inner end of the right top
				// piece. Counter and other shapes reuse the Upper right corner.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						retVal = this.basePoint + this.Vector * this.Width + this.YVector * (this.SteelHeightB / 2) -
							this.Normal * this.SteelHeightA;
						return retVal;
					case BracketType.WallVerticalBracket:
						retVal = this.basePoint - this.Normal * this.SteelHeightA + this.Vector * this.Width + this.YVector * (this.Length / 2);
						return retVal;
					case BracketType.HandingHardware:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector;
						double v2 = this.Width / 2;
						Math.Point v3;
						v3 = v1 * (v2 - this.Width2);
						Math.Point retVal2 = this.basePoint + v3 + v0;
						return retVal2;
					default:
						return this.RightTopPointOfUpper;
				}
			}
		}
		public Math.Point RightBottomPointOfPassUpper
		{
			get
			{
				Math.Point retVal;
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						retVal = this.basePoint + this.Vector * this.Width - this.YVector * (this.SteelHeightB / 2) -
							this.Normal * this.SteelHeightA;
						return retVal;
					case BracketType.WallVerticalBracket:
						retVal = this.basePoint - this.Normal * this.SteelHeightA + this.Vector * this.Width - this.YVector * (this.Length / 2);
						return retVal;
					case BracketType.HandingHardware:
						Math.Point v0;
						v0 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v1 = this.Vector;
						double v2 = this.Width / 2;
						Math.Point v3;
						v3 = v1 * (v2 - this.Width2);
						Math.Point retVal2 = this.basePoint + v3 - v0;
						return retVal2;
					default:
						return this.RightBottomPointOfUpper;
				}
			}
		}
		#endregion
		/// <summary>
		/// 入隅の左側中央
		/// </summary>
		public Math.Point CenterPoint
		{
			get
			{
				// Wall shapes: midway along Width and half Height down. Counter: half Height up
				// from its bottom-centre origin. HandingHardware: half of Height + SteelHeightA
				// down.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.Normal * (this.Height / 2);
						Math.Point v1;
						v1 = this.Vector * (this.Width / 2);

						Math.Point retVal = this.basePoint + v1 - v0;
						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2;
						v2 = this.Normal * this.Height / 2;
						Math.Point v3;
						v3 = this.Vector * (this.Width / 2);
						Math.Point retVal2 = this.basePoint + v3 - v2;
						return retVal2;
					case BracketType.Counter:
						Math.Point v4;
						v4 = this.Normal * this.Height / 2;
						Math.Point retVal3 = this.basePoint + v4;
						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v5;
						v5 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point retVal4 = this.basePoint - v5;
						return retVal4;
					default:
						return this.basePoint;
				}
			}
			set
			{
				// Exact inverse of the getter for each shape, using the current axes and sizes.
				// Reverse relies on this to rebuild basePoint after it has mirrored the axes.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.Normal * this.Height / 2;
						Math.Point v1;
						v1 = this.Vector * this.Width / 2;
						Math.Point v2 = value - v1 + v0;
						this.basePoint = v2;
						break;
					case BracketType.WallVerticalBracket:
						Math.Point v3;
						v3 = this.Normal * this.Height / 2;
						Math.Point v4;
						v4 = this.Vector * (this.Width / 2);
						Math.Point v5 = value - v4 + v3;
						this.basePoint = v5;
						break;
					case BracketType.Counter:
						Math.Point v6 = this.Normal * (this.Height / 2);
						Math.Point v8 = value - v6;
						this.basePoint = v8;
						break;
					case BracketType.HandingHardware:
						Math.Point v9 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point v10 = value + v9;
						this.basePoint = v10;
						break;
					default:
						this.basePoint = value;
						break;
				}
			}
		}
		/// <summary>
		/// 入隅Upperの上面入隅の左側中央
		/// </summary>
		public Math.Point TopCenterPoint
		{
			get
			{
				// Like CenterPoint, but moved to the +YVector face: +SteelHeightB/2, or +Length/2
				// for the vertical wall bracket. The setter below inverts it.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.Normal * (this.Height / 2);
						Math.Point v1 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point retVal = this.basePoint + v10 + v1 - v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2 = this.Normal * (this.Height / 2);
						Math.Point v3 = this.YVector * (this.Length / 2);
						Math.Point v4 = this.Vector * (this.Width / 2);
						Math.Point retVal2 = this.basePoint + v4 + v3 - v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v5 = this.Normal * (this.Height / 2);
						Math.Point v6 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal3 = this.basePoint + v6 + v5;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v7;
						v7 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint + v8 - v7;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
			set
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.Normal * (this.Height / 2);
						Math.Point v1;
						v1 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point v2 = value - v10 - v1 + v0;
						this.basePoint = v2;
						break;
					case BracketType.WallVerticalBracket:
						Math.Point v3 = this.Normal * (this.Height / 2);
						Math.Point v4 = this.YVector * (this.Length / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point v6 = value - v5 - v4 + v3;
						this.basePoint = v6;
						break;
					case BracketType.Counter:
						Math.Point v7 = this.Normal * (this.Height / 2);
						Math.Point v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v9 = value - v8 - v7;
						this.basePoint = v9;
						break;
					case BracketType.HandingHardware:
						Math.Point v11 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point v12 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v13 = value - v12 + v11;
						this.basePoint = v13;
						break;
					default:
						this.basePoint = value;
						break;
				}
			}
		}
		/// <summary>
		/// 入隅Upperの下面入隅の左側中央
		/// </summary>
		public Math.Point BottomCenterPoint
		{
			// The -YVector counterpart of TopCenterPoint. MeasureMove centres its measuring
			// rectangle here and writes the result back through the setter.
			get
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0 = this.Normal * (this.Height / 2);
						Math.Point v1 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point retVal = this.basePoint + v10 - v1 - v0;

						return retVal;
					case BracketType.WallVerticalBracket:
						Math.Point v2 = this.Normal * (this.Height / 2);
						Math.Point v3 = this.YVector * (this.Length / 2);
						Math.Point v4 = this.Vector * (this.Width / 2);
						Math.Point retVal2 = this.basePoint + v4 - v3 - v2;

						return retVal2;
					case BracketType.Counter:
						Math.Point v5 = this.Normal * (this.Height / 2);
						Math.Point v6 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal3 = this.basePoint - v6 + v5;

						return retVal3;
					case BracketType.HandingHardware:
						Math.Point v7;
						v7 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point retVal4 = this.basePoint - v8 - v7;

						return retVal4;
					default:
						return this.basePoint;
				}
			}
			set
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						Math.Point v0;
						v0 = this.Normal * (this.Height / 2);
						Math.Point v1;
						v1 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v10 = this.Vector * (this.Width / 2);
						Math.Point v2 = value - v10 + v1 + v0;
						this.basePoint = v2;
						break;
					case BracketType.WallVerticalBracket:
						Math.Point v3 = this.Normal * (this.Height / 2);
						Math.Point v4 = this.YVector * (this.Length / 2);
						Math.Point v5 = this.Vector * (this.Width / 2);
						Math.Point v6 = value - v5 + v4 + v3;
						this.basePoint = v6;
						break;
					case BracketType.Counter:
						Math.Point v7 = this.Normal * (this.Height / 2);
						Math.Point v8 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v9 = value + v8 - v7;
						this.basePoint = v9;
						break;
					case BracketType.HandingHardware:
						Math.Point v11 = this.Normal * (this.Height + this.SteelHeightA) * 0.5;
						Math.Point v12 = this.YVector * (this.SteelHeightB / 2);
						Math.Point v13 = value + v12 + v11;
						this.basePoint = v13;
						break;
					default:
						this.basePoint = value;
						break;
				}
			}
		}
		/// <summary>
		/// 入隅Lowerの中心線の拡張線上の中央
		/// </summary>
		public Math.Point CenterPointOfLower
		{
			get
			{
				// Midpoint of the left and right middles of Lower. For Counter this is exactly
				// basePoint. For the wall shapes it is basePoint + Vector*A/2 - Normal*Height,
				// because the right side of Lower is the pass line.
				Math.Point retVal = this.LeftPointOfLower + this.RightPointOfLower;
				retVal = retVal * 0.5;

				return retVal;
			}
		}
		/// <summary>
		/// 入隅Upperの中心線の拡張線上の中央
		/// </summary>
		public Math.Point CenterPointOfUpper
		{
			get
			{
				// The Upper counterpart. For the wall shapes this is basePoint + Vector*Width/2.
				// For Counter and HandingHardware the ±Width/2 sides cancel around basePoint.
				Math.Point retVal = this.LeftPointOfUpper + this.RightPointOfUpper;
				retVal = retVal * 0.5;

				return retVal;
			}
		}
		/// <summary>
		/// 入隅Lowerの左の中央を示す
		/// </summary>
		public Math.Point LeftPointOfLower
		{
			get
			{
				return (this.LeftTopPointOfLower + this.LeftBottomPointOfLower) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Lowerの右の中央を示す
		/// </summary>
		public Math.Point RightPointOfLower
		{
			get
			{
				return (this.RightTopPointOfLower + this.RightBottomPointOfLower) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Lowerの上の中央を示す
		/// </summary>
		public Math.Point TopPointOfLower
		{
			get
			{
				return (this.LeftTopPointOfLower + this.RightTopPointOfLower) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Lowerの下の中央を示す
		/// </summary>
		public Math.Point BottomPointOfLower
		{
			get
			{
				return (this.LeftBottomPointOfLower + this.RightBottomPointOfLower) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Upperの左の中央を示す
		/// </summary>
		public Math.Point LeftPointOfUpper
		{
			get
			{
				return (this.LeftTopPointOfUpper + this.LeftBottomPointOfUpper) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Upperの右の中央を示す
		/// </summary>
		public Math.Point RightPointOfUpper
		{
			get
			{
				return (this.RightTopPointOfUpper + this.RightBottomPointOfUpper) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Upperの上の中央を示す
		/// </summary>
		public Math.Point TopPointOfUpper
		{
			get
			{
				return (this.LeftTopPointOfUpper + this.RightTopPointOfUpper) * 0.5;
			}
		}
		/// <summary>
		/// 入隅Upperの下の中央を示す
		/// </summary>
		public Math.Point BottomPointOfUpper
		{
			get
			{
				return (this.LeftBottomPointOfUpper + this.RightBottomPointOfUpper) * 0.5;
			}
		}
		#region 入隅Inのプロパティ
		#region UpperのIn
		/// <summary>
		/// 入隅Inの左側の最下点を求める
		/// </summary>
		public Math.Point LeftBottomPointOfUpperIn
		{
			get
			{
				// Inner corner of the Upper member: SteelHeightA in along Vector and SteelHeightA
				// down along -Normal. The same offset applies to every Type.
				Math.Point v0 = this.Normal * this.SteelHeightA;
				Math.Point v1 = this.Vector * this.SteelHeightA;
				Math.Point retVal = this.LeftBottomPointOfUpper + v1 - v0;
				return retVal;
			}
		}
		public Math.Point LeftTopPointOfUpperIn
		{
			get
			{
				Math.Point v0 = this.Normal * this.SteelHeightA;
				Math.Point v1 = this.Vector * this.SteelHeightA;
				Math.Point retVal = this.LeftTopPointOfUpper + v1 - v0;
				return retVal;
			}
		}
		public Math.Point RightBottomPointOfUpperIn
		{
			get
			{
				Math.Point retVal;
				// Counter and HandingHardware step back SteelHeightA along both axes. The wall
				// shapes follow the diagonal brace instead. With w = Width - A and h = Height - A,
				// the step along Vector is A / cos(atan2(w, h)) = A·√(w²+h²)/h.
				if (this.Type != BracketType.WallHorizonBracket
					&& this.Type != BracketType.WallVerticalBracket)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.RightBottomPointOfUpper - v1 - v0;

					return retVal;
				}
				else
				{
					Math.Point v0;
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					// Example: Width 600, Height 400 and A 50 give w 550 and h 350, √(550²+350²) ≈
					// 651.9, and a step of 50 × 651.9 / 350 ≈ 93.1.
					double length = this.SteelHeightA / System.Math.Cos((System.Math.Atan2(width, height)));
					v0 = this.Normal * (this.SteelHeightA);
					Math.Point v1;
					v1 = this.Vector * (length);
					retVal = this.RightBottomPointOfUpper - v1 - v0;

					return retVal;
				}
			}
		}
		public Math.Point RightTopPointOfUpperIn
		{
			get
			{
				Math.Point retVal;
				if (this.Type != BracketType.WallHorizonBracket
					&& this.Type != BracketType.WallVerticalBracket)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.RightTopPointOfUpper - v1 - v0;
					return retVal;
				}
				else
				{
					Math.Point v0;
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					double length = this.SteelHeightA / System.Math.Cos((System.Math.Atan2(width, height)));
					v0 = this.Normal * (this.SteelHeightA);
					Math.Point v1;
					v1 = this.Vector * (length);
					retVal = this.RightTopPointOfUpper - v1 - v0;
					return retVal;
				}
			}
		}
		#endregion
		#region Lowerのin
		public Math.Point LeftBottomPointOfLowerIn
		{
			get
			{
				Math.Point retVal;
				// Counter steps A inward along Vector only. HandingHardware steps A inward along
				// Vector and A up along Normal. The wall shapes rise from the PassLower corner
				// along Normal by A / sin(atan2(w, h)) = A·√(w²+h²)/w, about 59.3 for the example
				// sizes used above.
				if (this.Type == BracketType.Counter)
				{
					Math.Point v0;
					v0 = this.Vector * (this.SteelHeightA);
					retVal = this.LeftBottomPointOfLower + v0;
					return retVal;
				}
				else if (this.Type == BracketType.HandingHardware)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.LeftBottomPointOfLower + v1 + v0;
					return retVal;
				}
				else
				{
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					double cal = System.Math.Atan2(width, height);
					double length = this.SteelHeightA / (System.Math.Sin(cal));
					Math.Point v1;
					v1 = this.Normal * (length);
					retVal = this.LeftBottomPointOfPassLower + v1;
					return retVal;
				}
			}
		}
		public Math.Point LeftTopPointOfLowerIn
		{
			get
			{
				Math.Point retVal;
				if (this.Type == BracketType.Counter)
				{
					Math.Point v0;
					v0 = this.Vector * (this.SteelHeightA);
					retVal = this.LeftTopPointOfLower + v0;
					return retVal;
				}
				else if (this.Type == BracketType.HandingHardware)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.LeftTopPointOfLower + v1 + v0;
					return retVal;
				}
				else
				{
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					double cal = System.Math.Atan2(width, height);
					double length = this.SteelHeightA / (System.Math.Sin(cal));
					Math.Point v1;
					v1 = this.Normal * (length);
					retVal = this.LeftTopPointOfPassLower + v1;
					return retVal;
				}
			}
		}
		public Math.Point RightBottomPointOfLowerIn
		{
			get
			{
				Math.Point retVal;
				// Right-side counterpart. Counter and HandingHardware step back along -Vector. The
				// wall shapes reuse the diagonal step along -Vector from the Upper-In case,
				// applied here to the Lower right corner, which for them is the PassLower point.
				if (this.Type == BracketType.Counter)
				{
					Math.Point v0;
					v0 = this.Vector * (this.SteelHeightA);
					retVal = this.RightBottomPointOfLower - v0;
					return retVal;
				}
				else if (this.Type == BracketType.HandingHardware)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.RightBottomPointOfLower - v1 + v0;

					return retVal;
				}
				else
				{
					Math.Point v0;
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					double length = this.SteelHeightA / System.Math.Cos((System.Math.Atan2(width, height)));
					v0 = this.Normal * (this.SteelHeightA);
					Math.Point v1;
					v1 = this.Vector * (length);
					retVal = this.RightBottomPointOfLower - v1 - v0;
					return retVal;
				}
			}
		}
		public Math.Point RightTopPointOfLowerIn
		{
			get
			{
				Math.Point retVal;
				if (this.Type == BracketType.Counter)
				{
					Math.Point v0;
					v0 = this.Vector * (this.SteelHeightA);
					retVal = this.RightTopPointOfLower - v0;
					return retVal;
				}
				else if (this.Type == BracketType.HandingHardware)
				{
					Math.Point v1;
					Math.Point v0 = this.Normal * (this.SteelHeightA);
					v1 = this.Vector * (this.SteelHeightA);
					retVal = this.RightTopPointOfLower - v1 + v0;
					return retVal;
				}
				else
				{
					Math.Point v0;
					double width = this.Width - this.SteelHeightA;
					double height = this.Height - this.SteelHeightA;
					double length = this.SteelHeightA / System.Math.Cos((System.Math.Atan2(width, height)));
					v0 = this.Normal * (this.SteelHeightA);
					Math.Point v1;
					v1 = this.Vector * (length);
					retVal = this.RightTopPointOfLower - v1 - v0;
					return retVal;
				}
			}
		}
		#endregion
		#endregion
		#region 以下は断面に使う入隅Inのもの
		/// <summary>
		/// Inの左側で手前右側にはみ出てる部分を示す
		/// </summary>
		public Math.Point LeftInBottomInPointOfUpperIn
		{
			get
			{
				// These In-In points shift the In corners by the full SteelHeightB across YVector,
				// toward the inside face. Only WallVerticalBracket snap lines and parameters use
				// them.
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.LeftBottomPointOfUpperIn + v0;
				return retVal;
			}
		}
		public Math.Point LeftInTopInPointOfUpperIn
		{
			get
			{
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.LeftTopPointOfUpperIn - v0;
				return retVal;
			}
		}
		public Math.Point RightInBottomInPointOfUpperIn
		{
			get
			{
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.RightBottomPointOfUpperIn + v0;
				return retVal;
			}
		}
		public Math.Point RightInTopInPointOfUpperIn
		{
			get
			{
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.RightTopPointOfUpperIn - v0;
				return retVal;
			}
		}
		public Math.Point LeftInBottomInPointOfLowerIn
		{
			get
			{
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.LeftBottomPointOfLowerIn + v0;
				return retVal;
			}
		}
		public Math.Point LeftInTopInPointOfLowerIn
		{
			get
			{
				Math.Point v0 = this.YVector * this.SteelHeightB;
				Math.Point retVal = this.LeftTopPointOfLowerIn - v0;
				return retVal;
			}
		}

		public Math.Point LeftInBottomInPointOfUpperIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				// The "2" variants start from the plain Upper or Lower corners and combine offsets
				// of SteelHeightA and SteelHeightB along Vector and Normal, so they do not follow
				// the diagonal correction used by the In points.
				v0 = this.Vector * this.SteelHeightB;
				Math.Point v2 = this.Normal * this.SteelHeightA;
				Math.Point retVal = this.LeftBottomPointOfUpper + v1 + v0 - v2;
				return retVal;
			}
		}
		public Math.Point LeftInTopInPointOfUpperIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				v0 = this.Vector * this.SteelHeightB;
				Math.Point v2 = this.Normal * this.SteelHeightA;
				Math.Point retVal = this.LeftTopPointOfUpper - v1 + v0 - v2;
				return retVal;
			}
		}
		public Math.Point RightInBottomInPointOfUpperIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				v0 = this.Vector * this.SteelHeightB;
				Math.Point v2 = this.Normal * this.SteelHeightA;
				Math.Point retVal = this.RightBottomPointOfUpper + v1 - v0 - v2;
				return retVal;
			}
		}
		public Math.Point RightInTopInPointOfUpperIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				v0 = this.Vector * this.SteelHeightB;
				Math.Point v2 = this.Normal * this.SteelHeightA;
				Math.Point retVal = this.RightTopPointOfUpper - v1 - v0 - v2;
				return retVal;
			}
		}
		public Math.Point LeftInBottomInPointOfLowerIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				v0 = this.Vector * this.SteelHeightA;
				Math.Point v2 = this.Normal * this.SteelHeightB;
				Math.Point retVal = this.LeftBottomPointOfLower + v1 + v0 + v2;
				return retVal;
			}
		}
		public Math.Point LeftInTopInPointOfLowerIn2
		{
			get
			{
				Math.Point v0;
				Math.Point v1 = this.YVector * this.SteelHeightB;
				v0 = this.Vector * this.SteelHeightA;
				Math.Point v2 = this.Normal * this.SteelHeightB;
				Math.Point retVal = this.LeftTopPointOfLower - v1 + v0 + v2;
				return retVal;
			}
		}
		#endregion
		/// <summary>
		/// 下駄置き用の板の角の点を取得する。下駄置き用以外は基準点を返す。
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PassPointsOfLower")]
		public Math.Point this[int index]
		{
			get
			{
				// Only Counter has plate corners. Indices below 4 belong to the left plate and all
				// others to the right plate. Every other Type returns basePoint for any index.
				if (this.Type == BracketType.Counter)
				{
					Math.Point centerPoint = new Math.Point();
					// Counter's CenterPointOfLower is basePoint, so each plate is centred (Width -
					// A)/2 to either side. Example: Width 600 and A 50 put the plate centres 275
					// left and 275 right of basePoint.
					if (index < 4)
					{
						Math.Point v0 = this.Vector * (this.Width - this.SteelHeightA) * 0.5;
						centerPoint = this.CenterPointOfLower - v0;
					}
					else
					{
						Math.Point v0 = this.Vector * (this.Width - this.SteelHeightA) * 0.5;
						centerPoint = this.CenterPointOfLower + v0;
					}
					// Corners run 0/4 → (+V, +Y), 1/5 → (+V, -Y), 2/6 → (-V, -Y), 3/7 → (-V, +Y),
					// each half of PlateWidth along Vector and half of PlateHeight along YVector.
					// Out-of-range indices reuse the 3/7 corner of the side chosen above.
					switch (index)
					{
						case 0:
						case 4:
							{
								Math.Point v1 = this.YVector * (this.PlateHeight / 2);
								Math.Point v2 = this.Vector * (this.PlateWidth / 2);
								Math.Point retVal = centerPoint + v2 + v1;
								return retVal;
							}
						case 1:
						case 5:
							{
								Math.Point v1 = this.YVector * (this.PlateHeight / 2);
								Math.Point v2 = this.Vector * (this.PlateWidth / 2);
								Math.Point retVal = centerPoint + v2 - v1;
								return retVal;
							}
						case 2:
						case 6:
							{
								Math.Point v1 = this.YVector * (this.PlateHeight / 2);
								Math.Point v2 = this.Vector * (this.PlateWidth / 2);
								Math.Point retVal = centerPoint - v2 - v1;
								return retVal;
							}
						case 3:
						case 7:
						default:
							{
								Math.Point v1 = this.YVector * (this.PlateHeight / 2);
								Math.Point v2 = this.Vector * (this.PlateWidth / 2);
								Math.Point retVal = centerPoint - v2 + v1;
								return retVal;
							}
					}
				}

				return this.basePoint;
			}
		}
		#endregion

		#region 基本的なメソッド
		/// <summary>
		/// 描画と判定された要素をCreatePrimitiveListに渡して、当該クラスにてLocal座標系のPrimitiveListを作り前述して、
		/// そのまま返す
		///
		/// ここでプリミティブ作ってから、基準Pointのベクトルと末端のベクトルを使って、Matrix4を作って、プリミティブの配置をしてから
		/// CreateDrawEntityメソッドへ渡す
		///
		/// 引数はDrawingSurface.
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			Primitives.SteelOfLType p;
			Primitives.SteelOfCType c;
			Primitives.SteelOfLType p2;
			Primitives.SteelOfLType p3;
			Primitives.SteelOfFlatType[] pF;
			Primitives.SteelOfCType c2;
			Primitives.SteelOfLType p4;
			Primitives.SteelOfLType p5;
			Primitives.SteelOfCType c3;
			Primitives.SteelOfLType p6;
			Primitives.SteelOfLType p7;
			Primitives.SteelOfLType p8;
			Primitives.SteelOfLType p9;

			int count = 0;
			// Steel piece count per shape: 3 for the horizontal bracket and Counter, 9 for the
			// double-sided vertical bracket, 5 for the hanging frame. Unhandled types get 0, and
			// the method returns an empty list.
			switch (this.Type)
			{
				case BracketType.WallHorizonBracket:
					count = 3;
					break;
				case BracketType.WallVerticalBracket:
					count = 9;
					break;
				case BracketType.Counter:
					count = 3;
					break;
				case BracketType.HandingHardware:
					count = 5;
					break;
				default:
					break;
			}

			#region 初期化
			// Every slot is filled with an L or C section carrying the entity's display settings
			// and section sizes. Any other SteelTypeOfBracket string leaves the slots null.
			ValleLia.Primitives.Primitive[] primitive = new ValleLia.Primitives.Primitive[count];
			string l = "L";
			if (this.SteelTypeOfBracket == l)
			{
				for (int i = 0; i < count; i++)
				{
					primitive[i] = new Primitives.SteelOfLType();
					p = primitive[i] as Primitives.SteelOfLType;
					p.PenColor = this.PenColor;
					p.PenPattern = this.PenPattern;
					p.PenWidth = this.PenWidth;
					p.Paint = this.Paint;
					p.HatchStyle = this.HatchStyle;
					p.HatchPitch = this.HatchPitch;
					p.HatchWidth = this.HatchWidth;
					p.CGColor = this.CGColor;
					p.HaveBrokenLine = this.HaveBrokenLine;

					p.HeightA = this.SteelHeightA;
					p.HeightB = this.SteelHeightB;
					// The thickness properties are handed over crossed: ThicknessA takes the
					// SteelThicknessB property, which is the steelThicknessA field.
					p.ThicknessA = this.SteelThicknessB;
					p.ThicknessB = this.SteelThicknessA;
				}
			}
			else
			{
				string c1 = "C";
				if (this.SteelTypeOfBracket == c1)
				{
					for (int i = 0; i < count; i++)
					{
						primitive[i] = new Primitives.SteelOfCType();
						c = primitive[i] as Primitives.SteelOfCType;
						c.PenColor = this.PenColor;
						c.PenPattern = this.PenPattern;
						c.PenWidth = this.PenWidth;
						c.Paint = this.Paint;
						c.HatchStyle = this.HatchStyle;
						c.HatchPitch = this.HatchPitch;
						c.HatchWidth = this.HatchWidth;
						c.CGColor = this.CGColor;
						c.HaveBrokenLine = this.HaveBrokenLine;

						c.HeightA = this.SteelHeightA;
						c.HeightB = this.SteelHeightB;
						c.ThicknessA = this.SteelThicknessB;
						c.ThicknessB = this.SteelThicknessA;
					}
				}
			}
			#endregion

			#region 板の生成
			// Flat-bar plate counts per shape: 2 end plates for the horizontal bracket, 4 for the
			// vertical bracket, 2 base plates for Counter, none for the hanging frame.
			int bkCount = 0;
			switch (this.Type)
			{
				case BracketType.WallHorizonBracket:
					bkCount = 2;
					break;
				case BracketType.WallVerticalBracket:
					bkCount = 4;
					break;
				case BracketType.Counter:
					bkCount = 2;
					break;
				case BracketType.HandingHardware:
					bkCount = 0;
					break;
				default:
					break;
			}

			pF = new Primitives.SteelOfFlatType[bkCount];
			for (int i = 0; i < bkCount; i++)
			{
				pF[i] = new Primitives.SteelOfFlatType();
				pF[i].PenColor = this.PenColor;
				pF[i].PenPattern = this.PenPattern;
				pF[i].PenWidth = this.PenWidth;
				pF[i].Paint = this.Paint;
				pF[i].HatchStyle = this.HatchStyle;
				pF[i].HatchPitch = this.HatchPitch;
				pF[i].HatchWidth = this.HatchWidth;
				pF[i].CGColor = this.CGColor;
			}
			#endregion

			switch (this.Type)
			{
				case BracketType.WallHorizonBracket:
					// Piece 0 is the horizontal arm: Width long, centred Width/2 out along Vector,
					// with a 45-degree cut at its lower end where it meets the leg.
					p = primitive[0] as Primitives.SteelOfLType;	//	横方向
					p.Normal = this.Vector;
					p.Vector = this.YVector;
					p.Depth = this.Width;
					Math.Point v2;
					v2 = this.YVector * (this.SteelHeightB / 2);
					Math.Point v3;
					v3 = this.Vector * (this.Width / 2);
					p.BasePoint = this.basePoint + v3 - v2;
					p.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfLower = 45d;

					// Piece 1 is the vertical leg: Height long, centred Height/2 below basePoint,
					// with a 45-degree cut at its upper end.
					p = primitive[1] as Primitives.SteelOfLType;	//	縦方向
					p.Normal = this.Normal;
					p.Vector = this.YVector;
					p.Depth = this.Height;
					Math.Point v4;
					v4 = this.Normal * (this.Height / 2);
					Math.Point v5;
					v5 = this.YVector * (this.SteelHeightB / 2);
					p.BasePoint = this.basePoint - v5 - v4;
					p.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfUpper = 45d;

					Math.Point v6 = this.basePoint;

					Math.Point v7 = this.YVector * (this.SteelHeightB / 2);
					Math.Point v8 = this.Normal * (this.SteelHeightA);
					Math.Point v9 = this.Vector * (this.Width);

					// Piece 2 is the diagonal brace. It runs from under the arm's far end (A
					// below) to the leg's inner face at its foot (A in). Its two end cuts are
					// computed from the brace's Vector and Normal components, so they change with
					// Width and Height.
					Math.Point point1 = v6 + v9 - v8 - v7;

					Math.Point v10 = this.YVector * (this.SteelHeightB / 2);
					Math.Point v11 = this.Vector * (this.SteelHeightA);
					Math.Point v12;
					v12 = this.Normal * (this.Height);

					Math.Point point2 = v6 - v12 + v11 - v10;

					Math.Point pointSub = point1 - point2;
					// widthH and heightH are the results of Math.Point.Valvavan on the brace span
					// with Vector and with Normal. When both are positive, the two atan2 cut
					// angles below add to 90 degrees.
					double widthH = Math.Point.Valvavan(pointSub, this.Vector);
					double heightH = Math.Point.Valvavan(pointSub, this.Normal);

					p2 = primitive[2] as Primitives.SteelOfLType;
					Math.Line lineH = new Math.Line(point1, point2);
					p2.Normal = lineH.Vector;
					p2.Vector = Math.Point.Cross(this.Vector, p2.Normal).UnitVector();
					p2.Depth = point1.Distance(point2);
					Math.Point v13 = (point2 + point1) * 0.5;
					p2.BasePoint = v13;
					p2.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p2.CutAngleOfUpper = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(heightH, widthH)));
					p2.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p2.CutAngleOfLower = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(widthH, heightH)));

					// The two end plates close the section ends at the arm tip and at the leg
					// foot. Their Width and Depth are the section sizes less the thicknesses, and
					// they are half a thickness in from the edges.
					pF[0].BasePoint = this.basePoint + this.Vector * this.Width + this.YVector * (this.SteelThicknessA) * 0.5 - this.Normal * (this.SteelHeightA + this.SteelThicknessB) * 0.5;
					pF[0].Normal = this.Normal;
					pF[0].Vector = -this.YVector;
					pF[0].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[0].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[0].Thickness = this.SteelThicknessB;

					pF[1].BasePoint = this.basePoint - this.Normal * this.Height + this.YVector * (this.SteelThicknessA) * 0.5 + this.Vector * (this.SteelHeightA + this.SteelThicknessB) * 0.5;
					pF[1].Normal = this.Vector;
					pF[1].Vector = -this.YVector;
					pF[1].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[1].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[1].Thickness = this.SteelThicknessB;

					// Default placement: every steel piece flips Normal and Vector, shifts by
					// SteelHeightB along YVector and swaps its end cut types and angles, and the
					// plates shift back by SteelThicknessA. ReverseAxis true skips this block. The
					// loop casts every piece to an L section.
					if (!this.ReverseAxis)
					{
						for (int i = 0; i < primitive.Length; i++)
						{
							p3 = (Primitives.SteelOfLType)primitive[i];
							p3.Normal = -p3.Normal;
							p3.Vector = -p3.Vector;
							p3.BasePoint += this.YVector * this.SteelHeightB;
							Primitives.SteelOfLType.CutTypeFlag temp;
							temp = p3.CutTypeOfLower;
							p3.CutTypeOfLower = p3.CutTypeOfUpper;
							p3.CutTypeOfUpper = temp;

							double temp2;
							temp2 = p3.CutAngleOfLower;
							p3.CutAngleOfLower = p3.CutAngleOfUpper;
							p3.CutAngleOfUpper = temp2;
						}

						for (int i = 0; i < pF.Length; i++)
						{
							pF[i].BasePoint += -this.YVector * this.SteelThicknessA;
						}
					}
					break;
				case BracketType.WallVerticalBracket:
					// The vertical bracket is two horizontal-bracket frames at ∓Length/2 across
					// YVector. Pieces 0 to 2 are on one side and 3 to 5 are mirrored on the other,
					// with Normal and Vector negated.
					p = primitive[0] as Primitives.SteelOfLType;					//	横方向
					p.Normal = this.Vector;
					p.Vector = this.YVector;
					p.Depth = this.Width;
					Math.Point v14;
					Math.Point v15;
					v15 = this.YVector * (this.Length / 2);
					v14 = this.Vector * (this.Width / 2);
					p.BasePoint = this.basePoint + v14 - v15;
					p.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfLower = 45d;

					p = primitive[3] as Primitives.SteelOfLType;					//	横方向
					p.Normal = -this.Vector;
					p.Vector = -this.YVector;
					p.Depth = this.Width;
					Math.Point v16;
					Math.Point v17;
					v17 = this.YVector * (this.Length / 2);
					v16 = this.Vector * (this.Width / 2);
					p.BasePoint = this.basePoint + v16 + v17;
					p.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfUpper = 45d;

					p = primitive[1] as Primitives.SteelOfLType;
					p.Normal = this.Normal;
					p.Vector = this.YVector;
					p.Depth = this.Height;
					Math.Point v18;
					v18 = this.YVector * (this.Length / 2);
					Math.Point v19 = this.Normal * (this.Height / 2);
					p.BasePoint = this.basePoint - v19 - v18;
					p.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfUpper = 45d;

					p = primitive[4] as Primitives.SteelOfLType;
					p.Normal = -this.Normal;
					p.Vector = -this.YVector;
					p.Depth = this.Height;
					Math.Point v20;
					v20 = this.YVector * (this.Length / 2);
					Math.Point v21 = this.Normal * (this.Height / 2);
					p.BasePoint = this.basePoint - v21 + v20;
					p.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p.CutAngleOfLower = 45d;

					//	近似値計算用
					Math.Point v22 = this.basePoint;

					// The diagonal end points are taken in the basePoint plane. Pieces 2 and 5
					// then shift by ∓Length/2, so both sides share one span and one pair of cut
					// angles.
					Math.Point v23 = this.Normal * (this.SteelHeightA);
					Math.Point v24 = this.Vector * (this.Width);

					Math.Point point3 = v22 + v24 - v23;

					Math.Point v25 = this.Vector * (this.SteelHeightA);
					Math.Point v26 = this.Normal * (this.Height);

					Math.Point point4 = v22 - v26 + v25;

					Math.Point pointSub2 = point3 - point4;
					double widthH2 = Math.Point.Valvavan(pointSub2, this.Vector);
					double heightH2 = Math.Point.Valvavan(pointSub2, this.Normal);

					p3 = primitive[2] as Primitives.SteelOfLType;
					Math.Line lineH2 = new Math.Line(point3, point4);
					p3.Normal = lineH2.Vector;
					p3.Vector = Math.Point.Cross(this.Vector, p3.Normal).UnitVector();
					p3.Depth = point3.Distance(point4);
					Math.Point v27 = this.YVector * (this.Length / 2);
					Math.Point v28 = (point4 + point3) * 0.5 - v27;
					p3.BasePoint = v28;
					p3.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p3.CutAngleOfUpper = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(heightH2, widthH2)));
					p3.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p3.CutAngleOfLower = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(widthH2, heightH2)));

					// The second diagonal uses the reversed line direction and the swapped angles,
					// so it mirrors piece 2.
					p4 = primitive[5] as Primitives.SteelOfLType;
					Math.Line lineH4 = new Math.Line(point3, point4);
					p4.Normal = -lineH4.Vector;
					p4.Vector = Math.Point.Cross(this.Vector, p4.Normal).UnitVector();
					p4.Depth = point3.Distance(point4);
					Math.Point v29 = this.YVector * (this.Length / 2);
					Math.Point v30 = (point4 + point3) * 0.5 + v29;
					p4.BasePoint = v30;
					p4.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p4.CutAngleOfUpper = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(widthH2, heightH2)));
					p4.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
					p4.CutAngleOfLower = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(heightH2, widthH2)));

					// Pieces 6 to 8 tie the two frames across YVector at the inner corner, the
					// foot and the arm tip. Each is Length - 2·SteelHeightB long, so it fits
					// between the side members. Example: Length 500 and B 75 give 350.
					p5 = primitive[6] as Primitives.SteelOfLType;					//	横方向
					p5.Normal = -this.YVector;
					p5.Vector = this.Vector;
					p5.Depth = (this.Length - this.SteelHeightB * 2);
					p5.BasePoint = this.basePoint;

					p6 = primitive[7] as Primitives.SteelOfLType;					//	上の面
					p6.Normal = -this.YVector;
					p6.Vector = this.Normal;
					p6.Depth = (this.Length - this.SteelHeightB * 2);
					p6.BasePoint = this.basePoint - this.Normal * this.Height;

					p7 = primitive[8] as Primitives.SteelOfLType;					//	下の面
					p7.Normal = this.YVector;
					p7.Vector = -this.Vector;
					p7.Depth = (this.Length - this.SteelHeightB * 2);
					p7.BasePoint = this.basePoint + this.Vector * this.Width;

					// The four end plates sit at the arm tips and leg feet of both frames, about
					// (Length - B - T)/2 to either side of basePoint across YVector.
					pF[0].BasePoint = this.basePoint - this.Normal * (this.SteelHeightA + this.SteelThicknessB) * 0.5 - this.YVector * (((this.Length - this.SteelHeightB) - this.SteelThicknessA) * 0.5) + this.Vector * (this.Width);
					pF[0].Normal = this.Normal;
					pF[0].Vector = -this.YVector;
					pF[0].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[0].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[0].Thickness = this.SteelThicknessB;

					pF[1].BasePoint = this.basePoint - this.Normal * (this.SteelHeightA + this.SteelThicknessB) * 0.5 + this.YVector * (((this.Length - this.SteelHeightB) - this.SteelThicknessA) * 0.5) + this.Vector * (this.Width);
					pF[1].Normal = this.Normal;
					pF[1].Vector = -this.YVector;
					pF[1].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[1].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[1].Thickness = this.SteelThicknessB;

					pF[2].BasePoint = this.basePoint - this.Normal * this.Height - this.YVector * (((this.Length - this.SteelHeightB) - this.SteelThicknessA) * 0.5) + this.Vector * (this.SteelHeightA + this.SteelThicknessB) * 0.5;
					pF[2].Normal = this.Vector;
					pF[2].Vector = -this.YVector;
					pF[2].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[2].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[2].Thickness = this.SteelThicknessB;

					pF[3].BasePoint = this.basePoint - this.Normal * this.Height + this.YVector * (((this.Length - this.SteelHeightB) - this.SteelThicknessA) * 0.5) + this.Vector * (this.SteelHeightA + this.SteelThicknessB) * 0.5;
					pF[3].Normal = this.Vector;
					pF[3].Vector = -this.YVector;
					pF[3].Width = this.SteelHeightB - this.SteelThicknessA;
					pF[3].Depth = this.SteelHeightA - this.SteelThicknessB;
					pF[3].Thickness = this.SteelThicknessB;

					// Only the six side pieces are mirrored here. The first three move +B and the
					// last three -B along YVector, which keeps each side inside Length. The cross
					// pieces 6 to 8 are left untouched.
					if (!this.ReverseAxis)
					{
						for (int i = 0; i < 6; i++)
						{
							p8 = primitive[i] as Primitives.SteelOfLType;
							p8.Normal = -p8.Normal;
							p8.Vector = -p8.Vector;

							if (i < 3)
							{
								p8.BasePoint += this.YVector * this.SteelHeightB;
							}
							else
							{
								p8.BasePoint += -this.YVector * this.SteelHeightB;
							}

							Primitives.SteelOfLType.CutTypeFlag temp;
							temp = p8.CutTypeOfLower;
							p8.CutTypeOfLower = p8.CutTypeOfUpper;
							p8.CutTypeOfUpper = temp;

							double temp2;
							temp2 = p8.CutAngleOfLower;
							p8.CutAngleOfLower = p8.CutAngleOfUpper;
							p8.CutAngleOfUpper = temp2;
						}

						// Each plate moves by one thickness toward its own side, matching the side
						// pieces it closes.
						pF[0].BasePoint += -this.YVector * this.SteelThicknessA;
						pF[1].BasePoint += this.YVector * this.SteelThicknessA;
						pF[2].BasePoint += -this.YVector * this.SteelThicknessA;
						pF[3].BasePoint += this.YVector * this.SteelThicknessA;
					}

					break;
				case BracketType.Counter:
					// Counter builds the top beam at +Normal*Height and two legs at ±Width/2
					// standing on basePoint level.
					string l1 = "L";
					if (this.SteelTypeOfBracket == l1)
					{
						p4 = primitive[0] as Primitives.SteelOfLType;
						p4.Normal = this.Vector;
						p4.Vector = this.YVector;
						p4.Depth = this.Width;
						Math.Point v31;
						Math.Point v32;
						v32 = this.YVector * (this.SteelHeightB / 2);
						v31 = this.Normal * this.Height;
						p4.BasePoint = this.basePoint - v32 + v31;
						p4.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p4.CutAngleOfUpper = 45d;
						p4.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p4.CutAngleOfLower = 45d;

						// The plate thickness counts only when all three plate dimensions are
						// positive. The legs then shorten by that thickness and start on top of
						// the plates.
						double thickness = this.PlateThickness;
						if (this.PlateHeight <= 0 || this.PlateWidth <= 0 || this.PlateThickness <= 0)
						{
							thickness = 0;
						}

						p5 = primitive[1] as Primitives.SteelOfLType;
						p5.Normal = this.Normal;
						p5.Vector = this.YVector;
						// Example: Height 400 and a 12 plate give 388-long legs, centred (400 +
						// 12)/2 = 206 above basePoint, so they span 12 to 400.
						p5.Depth = this.Height - thickness;
						Math.Point v33 = this.Vector * (this.Width / 2);
						Math.Point v34 = this.Normal * (this.Height + thickness) * 0.5;
						Math.Point v35 = this.YVector * (this.SteelHeightB / 2);
						p5.BasePoint = this.basePoint - v35 + v34 - v33;
						p5.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p5.CutAngleOfUpper = 45d;

						p5 = primitive[2] as Primitives.SteelOfLType;
						p5.Normal = -this.Normal;
						p5.Vector = this.YVector;
						p5.Depth = this.Height - thickness;
						Math.Point v36 = this.Vector * (this.Width / 2);
						Math.Point v37 = this.Normal * (this.Height + thickness) * 0.5;
						Math.Point v38 = this.YVector * (this.SteelHeightB / 2);
						p5.BasePoint = this.basePoint - v38 + v37 + v36;
						p5.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p5.CutAngleOfLower = 45d;

						if (!this.ReverseAxis)
						{
							for (int i = 0; i < primitive.Length; i++)
							{
								p2 = (Primitives.SteelOfLType)primitive[i];
								p2.Normal = -p2.Normal;
								p2.Vector = -p2.Vector;
								p2.BasePoint += this.YVector * this.SteelHeightB;
								Primitives.SteelOfLType.CutTypeFlag temp;
								temp = p2.CutTypeOfLower;
								p2.CutTypeOfLower = p2.CutTypeOfUpper;
								p2.CutTypeOfUpper = temp;

								double temp2;
								temp2 = p2.CutAngleOfLower;
								p2.CutAngleOfLower = p2.CutAngleOfUpper;
								p2.CutAngleOfUpper = temp2;
							}
						}
					}
					else
					{
						string c1 = "C";
						if (this.SteelTypeOfBracket == c1)
						{
							c2 = primitive[0] as Primitives.SteelOfCType;
							c2.Normal = this.Vector;
							c2.Vector = this.YVector;
							c2.Depth = this.Width;
							Math.Point v39 = this.Normal * (this.Height);
							Math.Point v40 = this.YVector * (this.SteelHeightB / 2);
							c2.BasePoint = this.basePoint - v40 + v39;

							double thickness = this.PlateThickness;
							if (this.PlateHeight <= 0 || this.PlateWidth <= 0 || this.PlateThickness <= 0)
							{
								thickness = 0;
							}

							c2 = primitive[1] as Primitives.SteelOfCType;
							c2.Normal = this.Normal;
							c2.Vector = this.YVector;
							// C-section legs also stop SteelHeightA short of the top, so they end
							// under the beam's depth instead of being mitred into it.
							c2.Depth = this.Height - (this.SteelHeightA) - thickness;
							Math.Point v41 = this.Vector * (this.Width / 2);
							Math.Point v42 = this.Normal * (this.Height - (this.SteelHeightA) + thickness) * 0.5;
							Math.Point v43 = this.YVector * (this.SteelHeightB / 2);
							c2.BasePoint = this.basePoint - v43 + v42 - v41;

							c2 = primitive[2] as Primitives.SteelOfCType;
							c2.Normal = -this.Normal;
							c2.Vector = this.YVector;
							c2.Depth = this.Height - (this.SteelHeightA) - thickness;
							Math.Point v44 = this.Vector * (this.Width / 2);
							Math.Point v45 = this.Normal * (this.Height - (this.SteelHeightA) + thickness) * 0.5;
							Math.Point v46 = this.YVector * (this.SteelHeightB / 2);
							c2.BasePoint = this.basePoint - v46 + v45 + v44;

							if (!this.ReverseAxis)
							{
								for (int i = 0; i < primitive.Length; i++)
								{
									c3 = (Primitives.SteelOfCType)primitive[i];
									c3.Normal = -c3.Normal;
									c3.Vector = -c3.Vector;
									c3.BasePoint += this.YVector * this.SteelHeightB;
									Primitives.SteelOfCType.CutTypeFlag temp;
									temp = c3.CutTypeOfLower;
									c3.CutTypeOfLower = c3.CutTypeOfUpper;
									c3.CutTypeOfUpper = temp;

									double temp2;
									temp2 = c3.CutAngleOfLower;
									c3.CutAngleOfLower = c3.CutAngleOfUpper;
									c3.CutAngleOfUpper = temp2;
								}
							}
						}
					}

					// Plates are made only when all three plate dimensions are positive. Each sits
					// (Width - A)/2 out along Vector, and the second is rotated half a turn about
					// Normal.
					if (!(this.PlateHeight <= 0 || this.PlateWidth <= 0 || this.PlateThickness <= 0))
					{
						pF[0].BasePoint = this.basePoint + this.Normal * this.PlateThickness + this.Vector * (this.Width - this.SteelHeightA) * 0.5;
						pF[0].Normal = this.Vector;
						pF[0].Vector = this.YVector;
						pF[0].Width = this.PlateHeight;
						pF[0].Depth = this.PlateWidth;
						pF[0].Thickness = this.PlateThickness;

						pF[1].BasePoint = this.basePoint + this.Normal * this.PlateThickness - this.Vector * (this.Width - this.SteelHeightA) * 0.5;
						pF[1].Normal = -this.Vector;
						pF[1].Vector = -this.YVector;
						pF[1].Width = this.PlateHeight;
						pF[1].Depth = this.PlateWidth;
						pF[1].Thickness = this.PlateThickness;
					}
					else
					{
						// Null plates are left in the array on purpose: the list-assembly loop
						// skips null entries.
						pF[0] = null;
						pF[1] = null;
					}

					break;
				case BracketType.HandingHardware:
					// The hanging frame has two Width2-long top pieces at the outer ends, two
					// Height-long hangers at ±Width/2, and a full Width bottom member at
					// -Normal*Height.
					string l2 = "L";
					if (this.SteelTypeOfBracket == l2)
					{
						p9 = primitive[0] as Primitives.SteelOfLType;
						p9.Normal = this.Vector;
						p9.Vector = this.YVector;
						p9.Depth = this.Width2;
						// Example: Width 600 and Width2 150 centre the left top piece at -225
						// along Vector, so it spans -300 to -150.
						Math.Point v47 = this.Vector * (this.Width2 - this.Width) * 0.5;
						Math.Point v48 = this.YVector * (this.SteelHeightB / 2);
						p9.BasePoint = this.basePoint - v48 + v47;
						p9.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p9.CutAngleOfLower = 45d;

						p9 = primitive[1] as Primitives.SteelOfLType;
						p9.Normal = this.Vector;
						p9.Vector = this.YVector;
						p9.Depth = this.Width2;
						Math.Point v49 = this.Vector * (this.Width - this.Width2) * 0.5;
						Math.Point v50 = this.YVector * (this.SteelHeightB / 2);
						p9.BasePoint = this.basePoint - v50 + v49;
						p9.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p9.CutAngleOfUpper = 45d;

						p9 = primitive[2] as Primitives.SteelOfLType;
						p9.Normal = this.Normal;
						p9.Vector = this.YVector;
						p9.Depth = this.Height;
						Math.Point v51 = this.Vector * (this.Width / 2);
						Math.Point v52 = this.Normal * (this.Height / 2);
						Math.Point v53 = this.YVector * (this.SteelHeightB / 2);
						p9.BasePoint = this.basePoint - v53 - v52 - v51;
						p9.CutTypeOfUpper = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p9.CutAngleOfUpper = 45d;

						p9 = primitive[3] as Primitives.SteelOfLType;
						p9.Normal = -this.Normal;
						p9.Vector = this.YVector;
						p9.Depth = this.Height;
						Math.Point v54 = this.Vector * (this.Width / 2);
						Math.Point v55 = this.Normal * (this.Height / 2);
						Math.Point v56 = this.YVector * (this.SteelHeightB / 2);
						p9.BasePoint = this.basePoint - v56 - v55 + v54;
						p9.CutTypeOfLower = Primitives.SteelOfLType.CutTypeFlag.Angle45;
						p9.CutAngleOfLower = 45d;

						p9 = primitive[4] as Primitives.SteelOfLType;
						p9.Normal = this.Vector;
						p9.Vector = this.YVector;
						p9.Depth = this.Width;
						Math.Point v57 = this.Normal * (this.Height);
						Math.Point v58 = this.YVector * (this.SteelHeightB / 2);
						p9.BasePoint = this.basePoint - v58 - v57;

						if (!this.ReverseAxis)
						{
							for (int i = 0; i < primitive.Length; i++)
							{
								p9 = (Primitives.SteelOfLType)primitive[i];
								p9.Normal = -p9.Normal;
								p9.Vector = -p9.Vector;
								p9.BasePoint += this.YVector * this.SteelHeightB;
								Primitives.SteelOfLType.CutTypeFlag temp;
								temp = p9.CutTypeOfLower;
								p9.CutTypeOfLower = p9.CutTypeOfUpper;
								p9.CutTypeOfUpper = temp;

								double temp2;
								temp2 = p9.CutAngleOfLower;
								p9.CutAngleOfLower = p9.CutAngleOfUpper;
								p9.CutAngleOfUpper = temp2;
							}
						}
					}
					else
					{
						string c1 = "C";
						if (this.SteelTypeOfBracket == c1)
						{
							c = primitive[0] as Primitives.SteelOfCType;
							c.Normal = this.Vector;
							c.Vector = this.YVector;
							c.Depth = this.Width2;
							Math.Point v59 = this.Vector * (this.Width2 - this.Width) * 0.5;
							Math.Point v60 = this.YVector * (this.SteelHeightB / 2);
							c.BasePoint = this.basePoint - v60 + v59;

							c = primitive[1] as Primitives.SteelOfCType;
							c.Normal = this.Vector;
							c.Vector = this.YVector;
							c.Depth = this.Width2;
							Math.Point v61 = this.Vector * (this.Width - this.Width2) * 0.5;
							Math.Point v62 = this.YVector * (this.SteelHeightB / 2);
							c.BasePoint = this.basePoint - v62 + v61;

							c = primitive[2] as Primitives.SteelOfCType;
							c.Normal = this.Normal;
							c.Vector = this.YVector;
							c.Depth = this.Height - (this.SteelHeightA);
							Math.Point v63 = this.Vector * (this.Width / 2);
							Math.Point v64 = this.Normal * (this.Height + (this.SteelHeightA)) * 0.5;
							Math.Point v65 = this.YVector * (this.SteelHeightB / 2);
							c.BasePoint = this.basePoint - v65 - v64 - v63;

							c = primitive[3] as Primitives.SteelOfCType;
							c.Normal = -this.Normal;
							c.Vector = this.YVector;
							c.Depth = this.Height - (this.SteelHeightA);
							Math.Point v66 = this.Vector * (this.Width / 2);
							Math.Point v67 = this.Normal * (this.Height + (this.SteelHeightA)) * 0.5;
							Math.Point v68 = this.YVector * (this.SteelHeightB / 2);
							c.BasePoint = this.basePoint - v68 - v67 + v66;

							c = primitive[4] as Primitives.SteelOfCType;
							c.Normal = this.Vector;
							c.Vector = this.YVector;
							c.Depth = this.Width;
							Math.Point v69 = this.Normal * (this.Height);
							Math.Point v70 = this.YVector * (this.SteelHeightB / 2);
							c.BasePoint = this.basePoint - v70 - v69;

							if (!this.ReverseAxis)
							{
								for (int i = 0; i < primitive.Length; i++)
								{
									c = (Primitives.SteelOfCType)primitive[i];
									c.Normal = -c.Normal;
									c.Vector = -c.Vector;
									c.BasePoint += this.YVector * this.SteelHeightB;
									Primitives.SteelOfCType.CutTypeFlag temp;
									temp = c.CutTypeOfLower;
									c.CutTypeOfLower = c.CutTypeOfUpper;
									c.CutTypeOfUpper = temp;

									double temp2;
									temp2 = c.CutAngleOfLower;
									c.CutAngleOfLower = c.CutAngleOfUpper;
									c.CutAngleOfUpper = temp2;
								}
							}
						}
					}
					break;
				default:
					break;
			}

			// Steel pieces come first and then plates, and null plates are skipped. The list is
			// new on each call, so callers may change the pieces freely.
			PrimitiveList primitives = new PrimitiveList();
			for (int i = 0; i < primitive.Length; i++)
			{
				primitives.Add(primitive[i]);
			}

			for (int i = 0; i < pF.Length; i++)
			{
				ValleLia.Primitives.Primitive p_f = pF[i];
				if (p_f != null)
				{
					primitives.Add(pF[i]);
				}
			}

			return primitives;
		}
		#region 帳票
		/// <summary>
		/// 帳票用構造体の取得
		/// </summary>
		/// <returns></returns>
		private AggregateData[] GetAggregateDataForProperty()
		{
			// Property-mode report: one Steel record whose Item is EntityName. Size is whatever
			// follows the first space in Appellation; with no space, IndexOf gives -1 and the
			// whole string is kept.
			AggregateData[] retVal = new AggregateData[1];
			AggregateDataSteel data = null;
			data = new AggregateDataSteel();
			retVal[0] = data;
			data.GroupKey = "Steel";
			data.Item = this.EntityName;
			string item = this.Appellation;
			data.Size = item.Substring(item.IndexOf(" ") + 1);
			return retVal;
		}
		/// <summary>
		/// 鋼材のサイズなどをSteelSizeTable.Item形式で返す
		/// </summary>
		/// <returns></returns>
		public SteelSizeTable.Item GetSteelSize()
		{
			// Returns the same five values as SteelSize, as an item rather than text.
			SteelSizeTable.Item item = new SteelSizeTable.Item();
			item.H = this.SteelHeightA;
			item.B = this.SteelHeightB;
			item.T1 = this.SteelThicknessA;
			item.T2 = this.SteelThicknessB;
			item.Kg = this.SteelUnitWeight;
			return item;
		}
		#endregion
		#endregion

		#region 要素のプロパティ
		/// <summary>
		/// 要素が定義されているクラスの名前を取得する
		/// </summary>
		public override string EntityType
		{
			get
			{
				// Type-qualified names. GetExpSelGroup and the 名称 lookup in GetParameter key on
				// these strings.
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
						return "General.Bracket.WallHorizonBracket";
					case BracketType.WallVerticalBracket:
						return "General.Bracket.WallVerticalBracket";
					case BracketType.Counter:
						return "General.Bracket.Counter";
					case BracketType.HandingHardware:
						return "General.Bracket.HandingHardware";
					default:
						return "General.Bracket.Bracket";
				}
			}
		}

		/// <summary>
		/// 帳票出力処理の評価対象かどうか
		/// </summary>
		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// カスタムプロパティの集約計算処理対象かどうか
		/// </summary>
		public override bool EnableZoneProperty
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region 帳票各項目の定義
		/// <summary> 帳票集計処理 </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			// Property mode returns the single summary record. Otherwise, a report file that lacks
			// the Steel group gets null. With no file, every piece is reported.
			if (arg.IsProperty)
			{
				return this.GetAggregateDataForProperty();
			}

			string prmGroup = "Steel";
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey(prmGroup))
			{
				return null;
			}

			PrimitiveList primitives = this.GetPrimitives(null);
			// One record per piece from a fresh GetPrimitives call, so the record count follows
			// the shape, section type and plate settings.
			AggregateData[] retVal = new AggregateData[primitives.Count];
			for (int i = 0; i < primitives.Count; i++)
			{
				AggregateDataSteel data = new AggregateDataSteel();
				Primitives.SteelOfLType lType = primitives[i] as Primitives.SteelOfLType;

				// The layer is looked up again for every piece. A missing layer leaves an empty
				// name.
				Layer layer = this.FindLayer(this.LayerID);
				string layerName = "";
				if (layer != null)
				{
					layerName = layer.Name;
				}
				data.Layer = layerName;
				data.Floor = this.BaseFloorName;
				if (lType != null)
				{
					data.GroupKey = "Steel.LType";
					data.AssortGroup = this.GetAggregateGroupName(prmGroup, "Steel.LType");
					data.Item = "山形鋼";
					data.Size = this.SteelSize;
					data.Length = Calc.Round(lType.Depth, 2);
					// The value is weight per metre times Depth/1000, as in the Weight property.
					// Length is the piece depth rounded to two places.
					data.Value = this.SteelUnitWeight * lType.Depth / 1000d;
				}
				Primitives.SteelOfCType cType = primitives[i] as Primitives.SteelOfCType;
				if (cType != null)
				{
					data.GroupKey = "Steel.CType";
					data.AssortGroup = this.GetAggregateGroupName(prmGroup, "Steel.CType");
					data.Item = "溝形鋼";
					data.Size = this.SteelSize;
					data.Length = Calc.Round(cType.Depth, 2);
					data.Value = this.SteelUnitWeight * cType.Depth / 1000d;
				}
				Primitives.SteelOfFlatType flatType = primitives[i] as Primitives.SteelOfFlatType;
				if (flatType != null)
				{
					// Flat pieces get their own size item: H is the thickness, B the width, and Kg
					// is SteelBasicWeight × width × thickness / 100. The value then scales that Kg
					// by Depth/1000, matching the flat-bar term in Weight.
					SteelSizeTable.Item temp = new SteelSizeTable.Item();
					temp.H = flatType.Thickness;
					temp.B = flatType.Width;
					temp.T1 = 0;
					temp.T2 = 0;
					double temp2 = flatType.Width * flatType.Thickness;
					temp.Kg = this.SteelBasicWeight * temp2 / 100;

					data.GroupKey = "Steel.FlatType";
					data.AssortGroup = this.GetAggregateGroupName(prmGroup, "Steel.FlatType");
					data.Item = "平鋼";
					data.Size = temp.ToString();
					data.Length = Calc.Round(flatType.Depth, 2);
					data.Value = temp.Kg * flatType.Depth / 1000d;
				}

				// Each record gets the zone and custom-property data before it is stored.
				this.SetAggregateCustomPropertyZoneData(arg, data);
				retVal[i] = data;
			}

			return retVal;
		}
		#endregion

		/// <summary>
		/// 要素を複製する
		/// </summary>
		/// <returns></returns>
		public override Databases.DbEntity Clone()
		{
			// The clone is built through Copy, so it carries every field, and the base-class state
			// comes along through base.Copy.
			Bracket entity = new Bracket();
			entity.Copy(this);
			return entity;
		}
		/// <summary>
		/// 要素を複製する
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(Databases.DbEntity sourceEntity)
		{
			// Fields are copied directly, bypassing the setters, so there is no backup, no
			// rounding and no BasePoint re-application. A source that is not a Bracket copies only
			// the base part.
			base.Copy(sourceEntity);

			Bracket from = sourceEntity as Bracket;
			if (from != null)
			{
				this.type = from.type;
				this.basePoint = from.basePoint;
				this.baseFloorName = from.baseFloorName;
				this.vector = from.vector;
				this.normal = from.normal;
				this.steelTypeOfBracket = from.steelTypeOfBracket;
				this.steelHeightA = from.steelHeightA;
				this.steelHeightB = from.steelHeightB;
				this.steelThicknessA = from.steelThicknessA;
				this.steelThicknessB = from.steelThicknessB;
				this.steelUnitWeight = from.steelUnitWeight;
				this.width = from.width;
				this.height = from.height;
				this.length = from.length;
				this.width2 = from.width2;
				this.plateWidth = from.plateWidth;
				this.plateHeight = from.plateHeight;
				this.plateThickness = from.plateThickness;
				this.steelBasicWeight = from.steelBasicWeight;
				this.reverseAxis = from.reverseAxis;
				this.haveBrokenLine = from.haveBrokenLine;
				this.arrangeBaseID = from.arrangeBaseID;
				this.paint = from.paint;
				this.penColor = from.penColor;
				this.penWidth = from.penWidth;
				this.penPattern = from.penPattern;
				this.hatchStyle = from.hatchStyle;
				this.hatchPitch = from.hatchPitch;
				this.hatchWidth = from.hatchWidth;
				this.cgColor = from.cgColor;
			}
		}

		/// <summary>
		/// ブラケットの内容を読み込む
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			
			// Keys match the property names, and each value is read into the backing field of that
			// property, as the next two thickness lines show.
			reader.ReadEnum<BracketType>("Type", ref this.type);
			reader.ReadPoint("BasePoint", ref this.basePoint);
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadVector("Vector", ref this.vector);
			reader.ReadVector("Normal", ref this.normal);
			reader.ReadString("SteelTypeOfBracket", ref this.steelTypeOfBracket);
			reader.ReadDouble("SteelHeightA", ref this.steelHeightA);
			reader.ReadDouble("SteelHeightB", ref this.steelHeightB);
			// The crossing mirrors the property mapping: the "SteelThicknessA" key feeds the field
			// that the SteelThicknessA property returns.
			reader.ReadDouble("SteelThicknessA", ref this.steelThicknessB);// thickness反転対応
			reader.ReadDouble("SteelThicknessB", ref this.steelThicknessA);// thickness反転対応
			reader.ReadDouble("SteelUnitWeight", ref this.steelUnitWeight);
			reader.ReadDouble("Width", ref this.width);
			reader.ReadDouble("Height", ref this.height);
			reader.ReadDouble("Length", ref this.length);
			reader.ReadDouble("Width2", ref this.width2);
			reader.ReadDouble("PlateWidth", ref this.plateWidth);
			reader.ReadDouble("PlateHeight", ref this.plateHeight);
			reader.ReadDouble("PlateThickness", ref this.plateThickness);
			reader.ReadDouble("SteelBasicWeight", ref this.steelBasicWeight);
			reader.ReadBoolean("ReverseAxis", ref this.reverseAxis);
			reader.ReadBoolean("HaveBrokenLine", ref this.haveBrokenLine);
			reader.ReadEnum<PaintFlags>("Paint", ref this.paint);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadInt16("HatchStyle", ref this.hatchStyle);
			reader.ReadSingle("HatchPitch", ref this.hatchPitch);
			reader.ReadInt16("HatchWidth", ref this.hatchWidth);
			// When CGColor is missing, the colour is taken from the pen colour's entry in the
			// Colors table if that index is valid; otherwise it is 0.
			if (!reader.ReadUInt32("CGColor", ref this.cgColor))
			{
				int penColor = this.penColor;
				if (Colors.IsEnableIndex(penColor))
				{
					int index = this.penColor;
					this.cgColor = (uint)Colors[index].Color.ToArgb();
				}
				else
				{
					this.cgColor =0;
				}
			}
		}
		/// <summary>
		/// ブラケットを書き込む
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// Writes the same key set that Read expects, with the thickness fields crossed the
			// same way, so a write followed by a read restores the same property values.
			writer.WriteEnum("Type", this.type);
			writer.WritePoint("BasePoint", this.basePoint);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteVector("Vector", this.vector);
			writer.WriteVector("Normal", this.normal);
			writer.WriteString("SteelTypeOfBracket", this.steelTypeOfBracket);
			writer.WriteDouble("SteelHeightA", this.steelHeightA);
			writer.WriteDouble("SteelHeightB", this.steelHeightB);
			writer.WriteDouble("SteelThicknessA", this.steelThicknessB);// thickness反転対応
			writer.WriteDouble("SteelThicknessB", this.steelThicknessA);// thickness反転対応
			writer.WriteDouble("SteelUnitWeight", this.steelUnitWeight);
			writer.WriteDouble("Width", this.width);
			writer.WriteDouble("Height", this.height);
			writer.WriteDouble("Length", this.length);
			writer.WriteDouble("Width2", this.width2);
			writer.WriteDouble("PlateWidth", this.plateWidth);
			writer.WriteDouble("PlateHeight", this.plateHeight);
			writer.WriteDouble("PlateThickness", this.plateThickness);
			writer.WriteDouble("SteelBasicWeight", this.steelBasicWeight);
			writer.WriteBoolean("ReverseAxis", this.reverseAxis);
			writer.WriteBoolean("HaveBrokenLine", this.haveBrokenLine);
			writer.WriteEnum("Paint", this.paint);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteInt16("HatchStyle", this.hatchStyle);
			writer.WriteSingle("HatchPitch", this.hatchPitch);
			writer.WriteInt16("HatchWidth", this.hatchWidth);
			writer.WriteUInt32("CGColor", this.cgColor);
		}

		#region パラメータ取得
		/// <summary>
		/// スクリプトパラメータを名前で取得します
		/// </summary>
		/// <param name="name">スクリプトパラメータの名前を表します。</param>
		/// <param name="value">スクリプトパラメータの値を出力します。</param>
		/// <returns></returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Base-class names are checked first. After that the name is reduced by
			// GetParameterName, and all comparisons below use the reduced form p.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			string p = Math.StringConvert.GetParameterName(name);
			if (p == "Normal")
			{
				value = this.Normal.ToString();
				return true;
			}
			if (p == "Vector")
			{
				value = this.Vector.ToString();
				return true;
			}
			if (p == "YVector")
			{
				value = this.YVector.ToString();
				return true;
			}
			if (p == "PenColor")
			{
				value = this.PenColor.ToString();
				return true;
			}
			if (p == "PenWidth")
			{
				value = this.PenWidth.ToString();
				return true;
			}
			if (p == "PenPattern")
			{
				value = this.PenPattern.ToString();
				return true;
			}
			if (p == "HatchStyleType")
			{
				value = this.HatchStyleType.ToString();
				return true;
			}
			if (p == "HatchPitch")
			{
				value = this.HatchPitch.ToString();
				return true;
			}
			if (p == "HatchWidth")
			{
				value = this.HatchWidth.ToString();
				return true;
			}
			if (p == "Paint")
			{
				value = ((PaintFlags)this.Paint).ToString();
				return true;
			}
			if (p == "CGColor")
			{
				value = this.CGColor.ToString();
				return true;
			}
			if (p == "SteelHeightA")
			{
				value = this.SteelHeightA.ToString();
				return true;
			}
			if (p == "SteelHeightB")
			{
				value = this.SteelHeightB.ToString();
				return true;
			}
			if (p == "SteelThicknessA")
			{
				value = this.SteelThicknessA.ToString();
				return true;
			}
			if (p == "SteelThicknessB")
			{
				value = this.SteelThicknessB.ToString();
				return true;
			}
			if (p == "Width")
			{
				value = this.Width.ToString();
				return true;
			}
			// Width1 is an alias for Width. The link and property lists use it for
			// HandingHardware.
			if (p == "Width1")
			{
				value = this.Width.ToString();
				return true;
			}
			// HeightSize is the Height dimension. The parameter named Height, handled later, is
			// the Interval placement height, not the dimension.
			if (p == "HeightSize")
			{
				value = this.Height.ToString();
				return true;
			}
			if (p == "Length")
			{
				value = this.Length.ToString();
				return true;
			}
			if (p == "Width2")
			{
				value = this.Width2.ToString();
				return true;
			}
			if (p == "PlateWidth")
			{
				value = this.PlateWidth.ToString();
				return true;
			}
			if (p == "PlateHeight")
			{
				value = this.PlateHeight.ToString();
				return true;
			}
			if (p == "PlateThickness")
			{
				value = this.PlateThickness.ToString();
				return true;
			}
			if (p == "SteelBasicWeight")
			{
				value = this.SteelBasicWeight.ToString();
				return true;
			}
			if (p == "Weight")
			{
				value = this.Weight.ToString();
				return true;
			}
			if (p == "ReverseAxis")
			{
				value = this.ReverseAxis.ToString();
				return true;
			}
			if (p == "Height")
			{
				// Height, TopHeight and BottomHeight report the rounded Interval values. The
				// _Meter variants multiply them by 0.001.
				double height = Calc.RoundEntity(this.Interval);
				value = height.ToString();
				return true;
			}
			if (p == "TopHeight")
			{
				double topHeight = Calc.RoundEntity(this.IntervalFromTop);
				value = topHeight.ToString();
				return true;
			}
			if (p == "BottomHeight")
			{
				double bottomHeight = Calc.RoundEntity(this.IntervalFromBottom);
				value = bottomHeight.ToString();
				return true;
			}
			if (p == "Height_Meter")
			{
				double height = Calc.RoundEntity(this.Interval) * 0.001;
				value = height.ToString();
				return true;
			}
			if (p == "TopHeight_Meter")
			{
				double topHeight = Calc.RoundEntity(this.IntervalFromTop) * 0.001;
				value = topHeight.ToString();
				return true;
			}
			if (p == "BottomHeight_Meter")
			{
				double bottomHeight = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
				value = bottomHeight.ToString();
				return true;
			}
			if (p == "BaseFloorName")
			{
				value = this.BaseFloorName;
				return true;
			}
			if (p == "SteelTypeOfBracket")
			{
				value = this.SteelTypeOfBracket;
				return true;
			}
			if (p == "SteelSizeL")
			{
				value = this.SteelSize;
				return true;
			}
			// SteelSizeL and SteelSizeC both report the same SteelSize text, whatever section type
			// is set.
			if (p == "SteelSizeC")
			{
				value = this.SteelSize;
				return true;
			}
			if (p == "HaveBrokenLine")
			{
				value = this.HaveBrokenLine.ToString();
				return true;
			}
			if (p == "OldFormatedSize")
			{
				value = this.FormatedSize;
				return true;
			}
			if (p == "FormatedSize")
			{
				value = this.FormatedSize;
				return true;
			}
			if (p == "名称")
			{
				// The display name is looked up in Application.EntityInfos by the type-qualified
				// EntityType.
				value = Application.EntityInfos[this.EntityType].Name;
				return true;
			}
			if (p == "型番")
			{
				value = this.FormatedSize;
				return true;
			}
			if (p == "BasePoint")
			{
				value = this.BasePoint.ToString();
				return true;
			}
			if (p == "ArrangeBaseOfBracket")
			{
				value = this.ArrangeBaseID.ToString();
				return true;
			}
			if (p == "ArrangeBaseOfCounter")
			{
				value = this.ArrangeBaseID.ToString();
				return true;
			}
			if (p == "ArrangeBaseOfHanding")
			{
				value = this.ArrangeBaseID.ToString();
				return true;
			}


			// ps is read from the full name by GetParameterBracketToDouble, with 0 as the default.
			// It is the Lerp parameter for every OnLine name below.
			double ps = Math.StringConvert.GetParameterBracketToDouble(name, 0);
			if (p == "CenterPoint")
			{
				Math.Point v = this.CenterPoint;
				value = v.ToString();
				return true;
			}
			if (p == "CenterPointOfLower")
			{
				Math.Point v = this.CenterPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "CenterPointOfUpper")
			{
				Math.Point v = this.CenterPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "LeftTopPointOfUpper")
			{
				Math.Point v = this.LeftTopPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "LeftBottomPointOfUpper")
			{
				Math.Point v = this.LeftBottomPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightTopPointOfUpper")
			{
				Math.Point v = this.RightTopPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightBottomPointOfUpper")
			{
				Math.Point v = this.RightBottomPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "LeftTopPointOfLower")
			{
				Math.Point v = this.LeftTopPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "LeftBottomPointOfLower")
			{
				Math.Point v = this.LeftBottomPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "LeftTopPointOfPassLower")
			{
				Math.Point v = this.LeftTopPointOfPassLower;
				value = v.ToString();
				return true;
			}
			if (p == "LeftBottomPointOfPassLower")
			{
				Math.Point v = this.LeftBottomPointOfPassLower;
				value = v.ToString();
				return true;
			}
			if (p == "LeftTopPointOfPassUpper")
			{
				Math.Point v = this.LeftTopPointOfPassUpper;
				value = v.ToString();
				return true;
			}
			if (p == "LeftBottomPointOfPassUpper")
			{
				Math.Point v = this.LeftBottomPointOfPassUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightTopPointOfPassUpper")
			{
				Math.Point v = this.RightTopPointOfPassUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightBottomPointOfPassUpper")
			{
				Math.Point v = this.RightBottomPointOfPassUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightTopPointOfLower")
			{
				Math.Point v = this.RightTopPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "RightBottomPointOfLower")
			{
				Math.Point v = this.RightBottomPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "LeftPointOfUpper")
			{
				Math.Point v = this.LeftPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "RightPointOfUpper")
			{
				Math.Point v = this.RightPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "TopPointOfUpper")
			{
				Math.Point v = this.TopPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "BottomPointOfUpper")
			{
				Math.Point v = this.BottomPointOfUpper;
				value = v.ToString();
				return true;
			}
			if (p == "LeftPointOfLower")
			{
				Math.Point v = this.LeftPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "RightPointOfLower")
			{
				Math.Point v = this.RightPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "TopPointOfLower")
			{
				Math.Point v = this.TopPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "BottomPointOfLower")
			{
				Math.Point v = this.BottomPointOfLower;
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopOfUpper")
			{
				// Each OnLine name Lerps between two derived points by ps, so ps 0 gives the first
				// point and ps 1 the second.
				Math.Point v = Math.Line.Lerp(this.RightTopPointOfUpper, this.LeftTopPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftOfUpper")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomOfUpper")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineRightOfUpper")
			{
				Math.Point v = Math.Line.Lerp(this.RightBottomPointOfUpper, this.RightTopPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftOfLower")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftBottomPointOfLower, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftTop")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftTopPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftBottom")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineCenterOfUpper")
			{
				Math.Point v = Math.Line.Lerp(this.LeftPointOfUpper, this.RightPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopOfUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.RightTopPointOfUpperIn, this.LeftTopPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomOfUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfUpperIn, this.RightBottomPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftTopIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLowerIn, this.LeftTopPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftBottomIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLowerIn, this.LeftBottomPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			// The OnXline centre line depends on the shape: the Upper middle line for the
			// horizontal bracket and Counter, the arm mid-thickness for the vertical bracket, and
			// the Lower-In mid line for the hanging frame. It matches the OnXline snap line in
			// CreateSearchPoints.
			if (p == "OnXline")
			{
				switch (this.Type)
				{
					case BracketType.WallHorizonBracket:
					case BracketType.Counter:
						{
							Math.Point v = Math.Line.Lerp(this.LeftPointOfUpper, this.RightPointOfUpper, ps);
							value = v.ToString();
						}
						break;
					case BracketType.WallVerticalBracket:
						{
							Math.Point v1 = (this.RightTopPointOfUpper + this.RightTopPointOfPassUpper) * 0.5;
							Math.Point v2 = (this.RightBottomPointOfUpper + this.RightBottomPointOfPassUpper) * 0.5;
							Math.Point v3;
							v3 = Math.Line.Lerp(v2, v1, ps);
							value = v3.ToString();
						}
						break;
					case BracketType.HandingHardware:
						{
							Math.Point v4 = (this.RightTopPointOfLowerIn + this.RightBottomPointOfLowerIn) * 0.5;
							Math.Point v5 = (this.LeftTopPointOfLowerIn + this.LeftBottomPointOfLowerIn) * 0.5;
							Math.Point v6;
							v6 = Math.Line.Lerp(v5, v4, ps);
							value = v6.ToString();
						}
						break;
					default:
						break;
				}
				return true;
			}

			// Counter and HandingHardware use their real right-side corners here. The wall shapes
			// skip this block and use the pass points further down.
			if (this.Type != BracketType.WallHorizonBracket
				&& this.Type != BracketType.WallVerticalBracket)
			{
				if (p == "OnLineRightTop")
				{
					Math.Point v = Math.Line.Lerp(this.RightTopPointOfLower, this.RightTopPointOfUpper, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineRightBottom")
				{
					Math.Point v = Math.Line.Lerp(this.RightBottomPointOfLower, this.RightBottomPointOfUpper, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineTopOfLower")
				{
					Math.Point v = Math.Line.Lerp(this.RightTopPointOfLower, this.LeftTopPointOfLower, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineBottomOfLower")
				{
					Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLower, this.RightBottomPointOfLower, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineRightOfLower")
				{
					Math.Point v = Math.Line.Lerp(this.RightBottomPointOfLower, this.RightTopPointOfLower, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineRightTopIn")
				{
					Math.Point v = Math.Line.Lerp(this.RightTopPointOfLowerIn, this.RightTopPointOfUpperIn, ps);
					value = v.ToString();
					return true;
				}
				if (p == "OnLineRightBottomIn")
				{
					Math.Point v = Math.Line.Lerp(this.RightBottomPointOfLowerIn, this.RightBottomPointOfUpperIn, ps);
					value = v.ToString();
					return true;
				}
				// The hanging frame adds only its two Lower-In edges and then stops, so the plate
				// names below are Counter-only.
				if (this.Type == BracketType.HandingHardware)
				{
					if (p == "OnLineTopOfLowerIn")
					{
						Math.Point v = Math.Line.Lerp(this.RightTopPointOfLowerIn, this.LeftTopPointOfLowerIn, ps);
						value = v.ToString();
						return true;
					}
					if (p == "OnLineBottomOfLowerIn")
					{
						Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLowerIn, this.RightBottomPointOfLowerIn, ps);
						value = v.ToString();
						return true;
					}
					return false;
				}

				// The index in the name selects a plate corner through the indexer.
				int i = Math.StringConvert.GetParameterParenthesisToInt(name, 0);
				if (p == "PassPointOfLower")
				{
					Math.Point v = this[i];
					value = v.ToString();
					return true;
				}
				if (p == "OnLineOfLower")
				{
					// The edges wrap around each plate: i pairs with i+1, except 3 with 0 and 7
					// with 4. Example: OnLineOfLower(7) runs from corner 7 to corner 4.
					int j;
					switch (i)
					{
						case 3:
							j = i - 3;
							break;
						case 7:
							j = i - 3;
							break;
						default:
							j = i + 1;
							break;
					}
					Math.Point v = Math.Line.Lerp(this[i], this[j], ps);
					value = v.ToString();
					return true;
				}
				return false;
			}

			// The wall shapes' right and Lower edges run between the pass points and the outer
			// corners, because their Lower right side is the leg's inner face.
			if (p == "OnLineRightTop")
			{
				Math.Point v = Math.Line.Lerp(this.RightTopPointOfPassUpper, this.RightTopPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineRightBottom")
			{
				Math.Point v = Math.Line.Lerp(this.RightBottomPointOfPassUpper, this.RightBottomPointOfUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopOfLower")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfPassLower, this.LeftTopPointOfLower, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomOfLower")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLower, this.LeftBottomPointOfPassLower, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftOfLowerIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfPassLower, this.LeftBottomPointOfPassLower, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineRightOfUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.RightBottomPointOfPassUpper, this.RightTopPointOfPassUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopCenter")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfPassLower, this.RightTopPointOfPassUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomCenter")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfPassLower, this.RightBottomPointOfPassUpper, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopCenterIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftTopPointOfLowerIn, this.RightTopPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomCenterIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftBottomPointOfLowerIn, this.RightBottomPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}

			// The In-In names exist only for the double-sided vertical bracket. The horizontal
			// bracket returns false here.
			if (this.Type != BracketType.WallVerticalBracket)
			{
				return false;
			}

			if (p == "OnLineTopInCenterIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInTopInPointOfLowerIn, this.RightInTopInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomInCenterIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInBottomInPointOfLowerIn, this.RightInBottomInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineTopInUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.RightInTopInPointOfUpperIn, this.LeftInTopInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineBottomInUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInBottomInPointOfUpperIn, this.RightInBottomInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftInTopIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInTopInPointOfLowerIn, this.LeftInTopInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftInBottomIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInBottomInPointOfLowerIn, this.LeftInBottomInPointOfUpperIn, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftInOfUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInTopInPointOfUpperIn2, this.LeftInBottomInPointOfUpperIn2, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineRightInOfUpperIn")
			{
				Math.Point v = Math.Line.Lerp(this.RightInBottomInPointOfUpperIn2, this.RightInTopInPointOfUpperIn2, ps);
				value = v.ToString();
				return true;
			}
			if (p == "OnLineLeftInOfLowerIn")
			{
				Math.Point v = Math.Line.Lerp(this.LeftInTopInPointOfLowerIn2, this.LeftInBottomInPointOfLowerIn2, ps);
				value = v.ToString();
				return true;
			}
			return false;
		}
		#endregion

		#region パラメータ設定

		/// <summary>
		/// スクリプトパラメータを名前、値で設定
		/// </summary>
		/// <param name="name">スクリプトパラメータの名前</param>
		/// <param name="value">スクリプトパラメータの値</param>
		/// <returns>対象のパラメータがあり、値を有効化する場合は true。それ以外は false。</returns>
		public override bool SetParameter(string name, string value)
		{
			// Matching is against the raw name, unlike GetParameter, which first reduces it with
			// GetParameterName. Every assignment goes through a property, so rounding, clamping,
			// backups and anchor preservation all apply.
			if (base.SetParameter(name, value))
			{
				return true;
			}

			if (name == "Vector")
			{
				this.Vector = Math.Point.Parse(value);
				return true;
			}
			if (name == "Normal")
			{
				this.Normal = Math.Point.Parse(value);
				return true;
			}
			if (name == "PenColor")
			{
				this.PenColor = Math.StringConvert.ToInt16(value);
				return true;
			}
			if (name == "PenWidth")
			{
				this.PenWidth = Math.StringConvert.ToInt16(value);
				return true;
			}
			if (name == "PenPattern")
			{
				this.PenPattern = Math.StringConvert.ToInt16(value);
				return true;
			}
			if (name == "HatchStyleType")
			{
				this.HatchStyleType = Math.StringConvert.ToInt16(value);
				return true;
			}
			if (name == "HatchPitch")
			{
				this.HatchPitch = Math.StringConvert.ToSingle(value);
				return true;
			}
			if (name == "HatchWidth")
			{
				this.HatchWidth = Math.StringConvert.ToInt16(value);
				return true;
			}
			if (name == "Paint")
			{
				this.Paint = Math.StringConvert.ToEnum<PaintFlags>(value);
				return true;
			}
			if (name == "CGColor")
			{
				this.CGColor = Math.StringConvert.ToUInt32(value);
				return true;
			}
			if (name == "SteelHeightA")
			{
				this.SteelHeightA = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "SteelHeightB")
			{
				this.SteelHeightB = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "SteelThicknessA")
			{
				this.SteelThicknessA = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "SteelThicknessB")
			{
				this.SteelThicknessB = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "Width")
			{
				this.Width = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "Width1")
			{
				this.Width = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "HeightSize")
			{
				this.Height = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "Length")
			{
				this.Length = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "Width2")
			{
				this.Width2 = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "PlateWidth")
			{
				this.PlateWidth = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "PlateHeight")
			{
				this.PlateHeight = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "PlateThickness")
			{
				this.PlateThickness = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "SteelBasicWeight")
			{
				this.SteelBasicWeight = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "ReverseAxis")
			{
				this.ReverseAxis = Math.StringConvert.ToBoolean(value);
				return true;
			}
			// Height sets the Interval placement height, and HeightSize sets the dimension.
			// TopHeight and BottomHeight move the outline's top or bottom to the value.
			if (name == "Height")
			{
				this.Interval = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "TopHeight")
			{
				this.IntervalFromTop = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "BottomHeight")
			{
				this.IntervalFromBottom = Math.StringConvert.ToDouble(value);
				return true;
			}
			if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
				return true;
			}
			if (name == "SteelTypeOfBracket")
			{
				this.SteelTypeOfBracket = value;
				return true;
			}
			if (name == "SteelSizeL")
			{
				this.SteelSize = value;
				return true;
			}
			if (name == "SteelSizeC")
			{
				this.SteelSize = value;
				return true;
			}
			if (name == "HaveBrokenLine")
			{
				this.HaveBrokenLine = Math.StringConvert.ToBoolean(value);
				return true;
			}
			if (name == "BasePoint")
			{
				// The value is applied through the BasePoint property, so it is read as the point
				// selected by ArrangeBaseID.
				Math.Point v = Math.Point.Parse(value);
				this.BasePoint = v;
				return true;
			}
			if (name == "ArrangeBaseOfBracket")
			{
				// All three ArrangeBase names write the same ID. The shape decides what the ID
				// means.
				this.ArrangeBaseID = Math.StringConvert.ToInt32(value);
				return true;
			}
			if (name == "ArrangeBaseOfCounter")
			{
				this.ArrangeBaseID = Math.StringConvert.ToInt32(value);
				return true;
			}
			if (name == "ArrangeBaseOfHanding")
			{
				this.ArrangeBaseID = Math.StringConvert.ToInt32(value);
				return true;
			}

			return false;
		}
		#endregion

		#region パラメータのエラーチェック
		/// <summary>
		/// スクリプトパラメータのエラーチェックをします
		/// </summary>
		/// <param name="errs">エラー報告</param>
		/// <returns></returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool CheckParameters(
			System.Collections.Specialized.StringCollection errs
			)
		{
			// 特になし

			return true;
		}
		#endregion

		#region パラメータリンク用メソッド
		/// <summary>
		/// パラメータリンクで扱うパラメータ名の一覧を取得します。
		/// </summary>
		/// <returns>パラメータ名のコレクション</returns>
		public override System.Collections.Specialized.StringCollection
			GetParameterNamesOfParameterLink()
		{
			System.Collections.Specialized.StringCollection retVal
				= base.GetParameterNamesOfParameterLink();

			// Parameter-link names. HandingHardware exposes its width as Route.Width1 and the
			// other shapes as Route.Width; both reach Width through Get/SetParameter. The Interval
			// parameter Height is not listed, but TopHeight and BottomHeight are.
			retVal.Add("Design.PenColor");
			retVal.Add("Design.PenWidth");
			retVal.Add("Design.PenPattern");
			retVal.Add("Design.HatchStyleType");
			retVal.Add("Design.HatchPitch");
			retVal.Add("Design.HatchWidth");
			retVal.Add("Design.Paint");
			retVal.Add("Design.CGColor");
			if (this.Type == Bracket.BracketType.HandingHardware)
			{
				retVal.Add("Route.Width1");
			}
			else
			{
				retVal.Add("Route.Width");
			}
			retVal.Add("Route.HeightSize");
			retVal.Add("Route.Length");
			retVal.Add("Route.Width2");
			retVal.Add("Route.PlateWidth");
			retVal.Add("Route.PlateHeight");
			retVal.Add("Route.PlateThickness");
			retVal.Add("Route.SteelBasicWeight");
			retVal.Add("Route.Weight");
			retVal.Add("Route.ReverseAxis");
			retVal.Add("Route.TopHeight");
			retVal.Add("Route.BottomHeight");
			retVal.Add("Route.BaseFloorName");
			retVal.Add("Route.SteelTypeOfBracket");
			retVal.Add("Route.SteelSizeL");
			retVal.Add("Route.SteelSizeC");
			retVal.Add("Display.HaveBrokenLine");
			retVal.Add("Geometry.ArrangeBaseOfBracket");
			retVal.Add("Geometry.ArrangeBaseOfCounter");
			retVal.Add("Geometry.ArrangeBaseOfHanding");

			return retVal;
		}
		#endregion

		#region プロパティ一覧文字列処理
		/// <summary>
		/// プロパティ一覧を編集するときのIDとして、当該要素が持つIDをすべて取得する
		/// </summary>
		/// <returns>IDの配列</returns>
		public override System.Collections.Specialized.StringCollection
			GetPropertyIDs(GetPropertyIDsArg arg)
		{
			System.Collections.Specialized.StringCollection retVal
				= base.GetPropertyIDs(arg);

			// Same list as the parameter links, followed by Geometry.BasePoint. The hanging frame
			// again gets Width1 in place of Width.
			retVal.Add("Design.PenColor");
			retVal.Add("Design.PenWidth");
			retVal.Add("Design.PenPattern");
			retVal.Add("Design.HatchStyleType");
			retVal.Add("Design.HatchPitch");
			retVal.Add("Design.HatchWidth");
			retVal.Add("Design.Paint");
			retVal.Add("Design.CGColor");
			if (this.Type == Bracket.BracketType.HandingHardware)
			{
				retVal.Add("Route.Width1");
			}
			else
			{
				retVal.Add("Route.Width");
			}
			retVal.Add("Route.HeightSize");
			retVal.Add("Route.Length");
			retVal.Add("Route.Width2");
			retVal.Add("Route.PlateWidth");
			retVal.Add("Route.PlateHeight");
			retVal.Add("Route.PlateThickness");
			retVal.Add("Route.SteelBasicWeight");
			retVal.Add("Route.Weight");
			retVal.Add("Route.ReverseAxis");
			retVal.Add("Route.TopHeight");
			retVal.Add("Route.BottomHeight");
			retVal.Add("Route.BaseFloorName");
			retVal.Add("Route.SteelTypeOfBracket");
			retVal.Add("Route.SteelSizeL");
			retVal.Add("Route.SteelSizeC");
			retVal.Add("Display.HaveBrokenLine");
			retVal.Add("Geometry.ArrangeBaseOfBracket");
			retVal.Add("Geometry.ArrangeBaseOfCounter");
			retVal.Add("Geometry.ArrangeBaseOfHanding");

			// 常時追加
			retVal.Add("Geometry.BasePoint");

			return retVal;
		}
		#endregion

		#region 画面表示用
		/// <summary>
		/// BasePointからDrawEntityを作って返す
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(
			ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// 基本描画要素を作る
			DrawEntity retVal = this.CreateBasicDrawEntity(drawingSurface);
			// A null basic entity means there is nothing to draw, and no primitives are built.
			if (retVal == null)
			{
				return null;
			}

			// プリミティブを作る
			#region 検査モードのとき検査色にする
			System.Drawing.Color checkColor = new System.Drawing.Color();
			// In check mode the colour is computed once from the exposed BasePoint and applied to
			// every piece.
			if (this.CheckMode)
			{
				Math.Point position = this.BasePoint;
				checkColor = this.GetDisplayCheckColor(position);
			}
			#endregion

            // The primitives are fresh copies, so changing their Paint or pen colour here does not
            // touch the entity's own settings.
            foreach(Primitive primitive in this.GetPrimitives(drawingSurface))
            {
				//「図面－図面比較でＢ案を表示」で塗りが指定されてない場合は、塗りつぶしにする。
				if(this.DrawingsComparison && primitive.Paint == 0)
				{
					// In drawing comparison, pieces with no paint flag are drawn filled.
					primitive.Paint = ValleLia.Drawing.PaintFlags.Fill;
				}
                
				#region 検査モードのとき検査色にする
                if (this.CheckMode)
                {
                    primitive.SetPenColor(checkColor);
                }
				#endregion

                primitive.AddDrawItemsToDrawEntity(retVal, drawingSurface);
            }

			return retVal;
		}
		#endregion

		#region 画面座標オブジェクトスナップ用構造のリストを返す
		/// <summary>
		/// 画面座標オブジェクトスナップ用構造のリストを返す
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Snap points and lines are named after the matching GetParameter names, so a snap on
			// one of them can be resolved to the same point later.
			SearchPoints retVal = new SearchPoints();

			#region 特殊スナップポイント
			Math.Point v0 = this.LeftTopPointOfUpper;
			retVal.AddPoint("LeftTopPointOfUpper", v0, drawingSurface);

			Math.Point v2 = this.LeftBottomPointOfUpper;
			retVal.AddPoint("LeftBottomPointOfUpper", v2, drawingSurface);

			Math.Point v4 = this.RightTopPointOfUpper;
			retVal.AddPoint("RightTopPointOfUpper", v4, drawingSurface);

			Math.Point v6 = this.RightBottomPointOfUpper;
			retVal.AddPoint("RightBottomPointOfUpper", v6, drawingSurface);

			Math.Point v8 = this.LeftPointOfUpper;
			retVal.AddPoint("LeftPointOfUpper", v8, drawingSurface);

			Math.Point v10 = this.RightPointOfUpper;
			retVal.AddPoint("RightPointOfUpper", v10, drawingSurface);

			Math.Point v12 = this.TopPointOfUpper;
			retVal.AddPoint("TopPointOfUpper", v12, drawingSurface);

			Math.Point v14 = this.BottomPointOfUpper;
			retVal.AddPoint("BottomPointOfUpper", v14, drawingSurface);

			Math.Point v16 = this.LeftTopPointOfLower;
			retVal.AddPoint("LeftTopPointOfLower", v16, drawingSurface);

			Math.Point v18 = this.LeftBottomPointOfLower;
			retVal.AddPoint("LeftBottomPointOfLower", v18, drawingSurface);
			// The wall shapes add their pass corners. Counter and HandingHardware add their real
			// right-hand Lower corners.
			if (this.Type == BracketType.WallHorizonBracket || this.Type == BracketType.WallVerticalBracket)
			{
				Math.Point v20;
				v20 = this.LeftTopPointOfPassLower;
				retVal.AddPoint("LeftTopPointOfPassLower", v20, drawingSurface);

				Math.Point v22;
				v22 = this.LeftBottomPointOfPassLower;
				retVal.AddPoint("LeftBottomPointOfPassLower", v22, drawingSurface);

				Math.Point v24;
				v24 = this.RightTopPointOfPassUpper;
				retVal.AddPoint("RightTopPointOfPassUpper", v24, drawingSurface);

				Math.Point v26;
				v26 = this.RightBottomPointOfPassUpper;
				retVal.AddPoint("RightBottomPointOfPassUpper", v26, drawingSurface);
			}
			else if (this.Type == BracketType.Counter || this.Type == BracketType.HandingHardware)
			{
				Math.Point v28 = this.RightTopPointOfLower;
				retVal.AddPoint("RightTopPointOfLower", v28, drawingSurface);

				Math.Point v30 = this.RightBottomPointOfLower;
				retVal.AddPoint("RightBottomPointOfLower", v30, drawingSurface);

				if (this.Type == Bracket.BracketType.HandingHardware)
				{
					Math.Point v32 = this.LeftTopPointOfPassUpper;
					retVal.AddPoint("LeftTopPointOfPassUpper", v32, drawingSurface);

					Math.Point v34 = this.LeftBottomPointOfPassUpper;
					retVal.AddPoint("LeftBottomPointOfPassUpper", v34, drawingSurface);

					Math.Point v36 = this.RightTopPointOfPassUpper;
					retVal.AddPoint("RightTopPointOfPassUpper", v36, drawingSurface);

					Math.Point v38 = this.RightBottomPointOfPassUpper;
					retVal.AddPoint("RightBottomPointOfPassUpper", v38, drawingSurface);
				}
				else
				{
					// 接続可能な子要素を追加する
					for (int i = 0; i < 8; i++)
					{
						// Counter exposes its eight plate corners, named by
						// PrmName.get_PassPointsOfLower.
						Math.Point v40 = this[i];
						retVal.AddPoint(PrmName.get_PassPointsOfLower(i), v40, drawingSurface);
					}
				}
			}
			#endregion

			#region スナップ可能線分
			// The OnXline snap line per shape, built from the same points as the OnXline
			// parameter.
			switch (this.Type)
			{
				case BracketType.WallVerticalBracket:
					{
						Math.Point v170 = (this.RightTopPointOfUpper + this.RightTopPointOfPassUpper) * 0.5;
						Math.Point v172 = (this.RightBottomPointOfUpper + this.RightBottomPointOfPassUpper) * 0.5;
						Math.Line line = new Math.Line(v172, v170);
						retVal.AddOnLine("OnXline", line, drawingSurface);
					}
					break;
				case BracketType.HandingHardware:
					{
						Math.Point v174 = (this.RightTopPointOfLowerIn + this.RightBottomPointOfLowerIn) * 0.5;
						Math.Point v176 = (this.LeftTopPointOfLowerIn + this.LeftBottomPointOfLowerIn) * 0.5;
						Math.Line line = new Math.Line(v176, v174);
						retVal.AddOnLine("OnXline", line, drawingSurface);
					}
					break;
				case BracketType.WallHorizonBracket:
				case BracketType.Counter:
					{
						Math.Point v178 = this.RightPointOfUpper;
						Math.Point v180 = this.LeftPointOfUpper;
						Math.Line line = new Math.Line(v180, v178);
						retVal.AddOnLine("OnXline", line, drawingSurface);
					}
					break;
				default:
					break;
			}
			#region UpperNomalの線分
			// The four Upper edges are added for every shape.
			Math.Point v42 = this.LeftTopPointOfUpper;
			Math.Point v44 = this.RightTopPointOfUpper;
			Math.Line lineSSTopUpper = new Math.Line(v44, v42);
			retVal.AddOnLine("OnLineTopOfUpper", lineSSTopUpper, drawingSurface);

			Math.Point v46_4 = this.RightBottomPointOfUpper;
			Math.Point v48 = this.LeftBottomPointOfUpper;
			Math.Line lineSEBottomUpper = new Math.Line(v48, v46_4);
			retVal.AddOnLine("OnLineBottomOfUpper", lineSEBottomUpper, drawingSurface);

			Math.Point v50_4 = this.LeftBottomPointOfUpper;
			Math.Point v52_3 = this.LeftTopPointOfUpper;
			Math.Line lineSSLeftUpper = new Math.Line(v52_3, v50_4);
			retVal.AddOnLine("OnLineLeftOfUpper", lineSSLeftUpper, drawingSurface);

			Math.Point v54 = this.RightTopPointOfUpper;
			Math.Point v56 = this.RightBottomPointOfUpper;
			Math.Line lineSERightUpper = new Math.Line(v56, v54);
			retVal.AddOnLine("OnLineRightOfUpper", lineSERightUpper, drawingSurface);
			#endregion

			#region Lowerのnomalの線分
			Math.Point v58 = this.LeftBottomPointOfLower;
			Math.Point v60 = this.LeftTopPointOfLower;
			Math.Line lineSSLeftLower = new Math.Line(v60, v58);
			retVal.AddOnLine("OnLineLeftOfLower", lineSSLeftLower, drawingSurface);

			Math.Point v62 = this.LeftTopPointOfUpper;
			Math.Point v64 = this.LeftTopPointOfLower;
			Math.Line lineSSLeftTop = new Math.Line(v64, v62);
			retVal.AddOnLine("OnLineLeftTop", lineSSLeftTop, drawingSurface);

			Math.Point v66 = this.LeftBottomPointOfUpper;
			Math.Point v68 = this.LeftBottomPointOfLower;
			Math.Line lineSSLeftBottom = new Math.Line(v68, v66);
			retVal.AddOnLine("OnLineLeftBottom", lineSSLeftBottom, drawingSurface);

			// The wall shapes snap to the pass-point edges: the arm and leg inner faces and the
			// two centre diagonals.
			if (this.Type == BracketType.WallHorizonBracket
				|| this.Type == BracketType.WallVerticalBracket)
			{
				Math.Point v70 = this.RightTopPointOfUpper;
				Math.Point v72 = this.RightTopPointOfPassUpper;
				Math.Line lineSSRightTop = new Math.Line(v72, v70);
				retVal.AddOnLine("OnLineRightTop", lineSSRightTop, drawingSurface);

				Math.Point v74 = this.RightBottomPointOfUpper;
				Math.Point v76 = this.RightBottomPointOfPassUpper;
				Math.Line lineSSRightBottom = new Math.Line(v76, v74);
				retVal.AddOnLine("OnLineRightBottom", lineSSRightBottom, drawingSurface);

				Math.Point v78 = this.LeftTopPointOfPassLower;
				Math.Point v80 = this.LeftTopPointOfLower;
				Math.Line lineSSTopLower = new Math.Line(v78, v80);
				retVal.AddOnLine("OnLineTopOfLower", lineSSTopLower, drawingSurface);

				Math.Point v82 = this.LeftBottomPointOfPassLower;
				Math.Point v84 = this.LeftBottomPointOfLower;
				Math.Line lineSSBottomLower = new Math.Line(v84, v82);
				retVal.AddOnLine("OnLineBottomOfLower", lineSSBottomLower, drawingSurface);

				Math.Point v86 = this.LeftBottomPointOfPassLower;
				Math.Point v88 = this.LeftTopPointOfPassLower;
				Math.Line lineSSLeftLowerIn = new Math.Line(v88, v86);
				retVal.AddOnLine("OnLineLeftOfLowerIn", lineSSLeftLowerIn, drawingSurface);

				Math.Point v90 = this.RightTopPointOfPassUpper;
				Math.Point v92 = this.RightBottomPointOfPassUpper;
				Math.Line lineSSRightUpperIn = new Math.Line(v92, v90);
				retVal.AddOnLine("OnLineRightOfUpperIn", lineSSRightUpperIn, drawingSurface);

				Math.Point v94 = this.RightTopPointOfPassUpper;
				Math.Point v96 = this.LeftTopPointOfPassLower;
				Math.Line lineSSTopCenter = new Math.Line(v96, v94);
				retVal.AddOnLine("OnLineTopCenter", lineSSTopCenter, drawingSurface);

				Math.Point v98 = this.RightBottomPointOfPassUpper;
				Math.Point v100 = this.LeftBottomPointOfPassLower;
				Math.Line lineSSBottomCenter = new Math.Line(v100, v98);
				retVal.AddOnLine("OnLineBottomCenter", lineSSBottomCenter, drawingSurface);
			}
			else
			{
				Math.Point v70 = this.RightTopPointOfUpper;
				Math.Point v72 = this.RightTopPointOfLower;
				Math.Line lineSSRightTop = new Math.Line(v72, v70);
				retVal.AddOnLine("OnLineRightTop", lineSSRightTop, drawingSurface);

				Math.Point v74 = this.RightBottomPointOfUpper;
				Math.Point v76 = this.RightBottomPointOfLower;
				Math.Line lineSSRightBottom = new Math.Line(v76, v74);
				retVal.AddOnLine("OnLineRightBottom", lineSSRightBottom, drawingSurface);

				// 接続可能な子要素を追加する
				if (this.Type == Bracket.BracketType.HandingHardware)
				{
					Math.Point v78 = this.LeftTopPointOfLower;
					Math.Point v80 = this.RightTopPointOfLower;
					Math.Line lineSSTopLower = new Math.Line(v80, v78);
					retVal.AddOnLine("OnLineTopOfLower", lineSSTopLower, drawingSurface);

					Math.Point v82 = this.RightBottomPointOfLower;
					Math.Point v84 = this.LeftBottomPointOfLower;
					Math.Line lineSSBottomLower = new Math.Line(v84, v82);
					retVal.AddOnLine("OnLineBottomOfLower", lineSSBottomLower, drawingSurface);
				}

				Math.Point v102 = this.RightTopPointOfLower;
				Math.Point v104 = this.RightBottomPointOfLower;
				Math.Line lineSSRightLower = new Math.Line(v104, v102);
				retVal.AddOnLine("OnLineRightOfLower", lineSSRightLower, drawingSurface);
			}
			#endregion

			#region In
			// Inner-face edges. The wall shapes get the diagonal-corrected In points, and the
			// other shapes get plain inset corners.
			Math.Point v106 = this.LeftTopPointOfUpperIn;
			Math.Point v108 = this.RightTopPointOfUpperIn;
			Math.Line lineSSTopIn = new Math.Line(v108, v106);
			retVal.AddOnLine("OnLineTopOfUpperIn", lineSSTopIn, drawingSurface);

			Math.Point v110 = this.RightBottomPointOfUpperIn;
			Math.Point v112 = this.LeftBottomPointOfUpperIn;
			Math.Line lineSSBottomIn = new Math.Line(v112, v110);
			retVal.AddOnLine("OnLineBottomOfUpperIn", lineSSBottomIn, drawingSurface);

			Math.Point v114 = this.LeftTopPointOfUpperIn;
			Math.Point v116 = this.LeftTopPointOfLowerIn;
			Math.Line lineSSLeftTopIn = new Math.Line(v116, v114);
			retVal.AddOnLine("OnLineLeftTopIn", lineSSLeftTopIn, drawingSurface);

			Math.Point v118 = this.LeftBottomPointOfUpperIn;
			Math.Point v120 = this.LeftBottomPointOfLowerIn;
			Math.Line lineSSLeftBottomIn = new Math.Line(v120, v118);
			retVal.AddOnLine("OnLineLeftBottomIn", lineSSLeftBottomIn, drawingSurface);
			if (this.Type != BracketType.WallHorizonBracket
				&& this.Type != BracketType.WallVerticalBracket)
			{
				Math.Point v122 = this.RightTopPointOfUpperIn;
				Math.Point v124 = this.RightTopPointOfLowerIn;
				Math.Line lineSSRightTopIn = new Math.Line(v124, v122);
				retVal.AddOnLine("OnLineRightTopIn", lineSSRightTopIn, drawingSurface);

				Math.Point v126 = this.RightBottomPointOfUpperIn;
				Math.Point v128 = this.RightBottomPointOfLowerIn;
				Math.Line lineSSRightBottomIn = new Math.Line(v128, v126);
				retVal.AddOnLine("OnLineRightBottomIn", lineSSRightBottomIn, drawingSurface);

				// 接続可能な子要素を追加する
				if (this.Type == Bracket.BracketType.HandingHardware)
				{
					Math.Point v130 = this.LeftTopPointOfLowerIn;
					Math.Point v132 = this.RightTopPointOfLowerIn;
					Math.Line lineSSTopLowerIn = new Math.Line(v132, v130);
					retVal.AddOnLine("OnLineTopOfLowerIn", lineSSTopLowerIn, drawingSurface);

					Math.Point v134 = this.RightBottomPointOfLowerIn;
					Math.Point v136 = this.LeftBottomPointOfLowerIn;
					Math.Line lineSSBottomLowerIn = new Math.Line(v136, v134);
					retVal.AddOnLine("OnLineBottomOfLowerIn", lineSSBottomLowerIn, drawingSurface);
				}
				else
				{
					// The Counter plate edges wrap within each plate, as in GetParameter: 3 links
					// back to 0 and 7 back to 4.
					for (int i = 0; i < 8; i++)
					{
						int ii;
						if (i == 3 || i == 7)
						{
							ii = i - 3;
						}
						else
						{
							ii = i + 1;
						}

						Math.Point v138 = this[ii];
						Math.Point v140 = this[i];
						Math.Line lineSS = new Math.Line(v140, v138);
						retVal.AddOnLine(PrmName.get_OnLinesOfLower(i), lineSS, drawingSurface);
					}
				}
			}
			else
			{
				// The wall shapes add In diagonals. Only the vertical bracket adds the In-In and
				// "2" edges.
				Math.Point v122 = this.RightTopPointOfUpperIn;
				Math.Point v124 = this.LeftTopPointOfLowerIn;
				Math.Line lineSSRightTopIn = new Math.Line(v124, v122);
				retVal.AddOnLine("OnLineTopCenterIn", lineSSRightTopIn, drawingSurface);

				Math.Point v126 = this.RightBottomPointOfUpperIn;
				Math.Point v128 = this.LeftBottomPointOfLowerIn;
				Math.Line lineSSRightBottomIn = new Math.Line(v128, v126);
				retVal.AddOnLine("OnLineBottomCenterIn", lineSSRightBottomIn, drawingSurface);

				// 接続可能な子要素を追加する
				if (this.Type == Bracket.BracketType.WallVerticalBracket)
				{
					Math.Point v130 = this.RightInTopInPointOfUpperIn;
					Math.Point v132 = this.LeftInTopInPointOfLowerIn;
					Math.Line lineSSTopLowerIn = new Math.Line(v132, v130);
					retVal.AddOnLine("OnLineTopInCenterIn", lineSSTopLowerIn, drawingSurface);

					Math.Point v134 = this.RightInBottomInPointOfUpperIn;
					Math.Point v136 = this.LeftInBottomInPointOfLowerIn;
					Math.Line lineSSBottomLowerIn = new Math.Line(v136, v134);
					retVal.AddOnLine("OnLineBottomInCenterIn", lineSSBottomLowerIn, drawingSurface);

					Math.Point v131 = this.LeftInTopInPointOfUpperIn;
					Math.Point v133 = this.RightInTopInPointOfUpperIn;
					Math.Line lineSSTopUpperIn = new Math.Line(v133, v131);
					retVal.AddOnLine("OnLineTopInUpperIn", lineSSTopUpperIn, drawingSurface);

					Math.Point v135 = this.RightInBottomInPointOfUpperIn;
					Math.Point v137 = this.LeftInBottomInPointOfUpperIn;
					Math.Line lineSSBottomUpperIn = new Math.Line(v137, v135);
					retVal.AddOnLine("OnLineBottomInUpperIn", lineSSBottomUpperIn, drawingSurface);

					Math.Point v139 = this.LeftInTopInPointOfUpperIn;
					Math.Point v141 = this.LeftInTopInPointOfLowerIn;
					Math.Line lineSSLeftTopUpperIn = new Math.Line(v141, v139);
					retVal.AddOnLine("OnLineLeftInTopIn", lineSSLeftTopUpperIn, drawingSurface);

					Math.Point v143 = this.LeftInBottomInPointOfUpperIn;
					Math.Point v145 = this.LeftInBottomInPointOfLowerIn;
					Math.Line lineSSLeftBottomUpperIn = new Math.Line(v145, v143);
					retVal.AddOnLine("OnLineLeftInBottomIn", lineSSLeftBottomUpperIn, drawingSurface);

					Math.Point v147 = this.LeftInBottomInPointOfUpperIn2;
					Math.Point v149 = this.LeftInTopInPointOfUpperIn2;
					Math.Line lineSSLeftUpperIn = new Math.Line(v149, v147);
					retVal.AddOnLine("OnLineLeftInOfUpperIn", lineSSLeftUpperIn, drawingSurface);

					Math.Point v151 = this.RightInTopInPointOfUpperIn2;
					Math.Point v153 = this.RightInBottomInPointOfUpperIn2;
					Math.Line lineSSRightUpperIn = new Math.Line(v153, v151);
					retVal.AddOnLine("OnLineRightInOfUpperIn", lineSSRightUpperIn, drawingSurface);

					Math.Point v155 = this.LeftInBottomInPointOfLowerIn2;
					Math.Point v157 = this.LeftInTopInPointOfLowerIn2;
					Math.Line lineSSLeftLowerIn = new Math.Line(v157, v155);
					retVal.AddOnLine("OnLineLeftInOfLowerIn", lineSSLeftLowerIn, drawingSurface);
				}

			}
			#endregion

			#endregion

			return retVal;
		}
		#endregion

		#region トラッカ取得用メソッド
		/// <summary>
		/// トラッカを構築する
		/// </summary>
		/// <returns>構築されたトラッカ</returns>
		public override ValleLia.Drawing.Trackers CreateTrackers(
			ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			Trackers retVal = new Trackers();

			// トラッカを構築する
			Tracker trackerSSLeft = null;
			// The left and right handles move along ∓Vector, and their names map to the width
			// cases in ModifyOnAxis.
			Math.Point sSAxisLeft = -Vector;
			Math.Point sSPtLeft = this.LeftPointOfUpper;
			Math.Point sSP1Left = this.LeftPointOfUpper;
			trackerSSLeft = base.CreateModifyOnAxisTracker(drawingSurface,
				"LeftPointOfUpper", sSP1Left, sSPtLeft, sSAxisLeft);
			if (trackerSSLeft != null)
			{
				retVal.Add(trackerSSLeft);
			}

			Tracker trackerSERight = null;
			Math.Point sSAxisRight = Vector;
			Math.Point sSPtRight = this.RightPointOfUpper;
			Math.Point sSP1Right = this.RightPointOfUpper;
			trackerSERight = base.CreateModifyOnAxisTracker(drawingSurface,
				"RightPointOfUpper", sSP1Right, sSPtRight, sSAxisRight);
			if (trackerSERight != null)
			{
				retVal.Add(trackerSERight);
			}
			// Only the vertical bracket gets depth handles along ±YVector. They drive the Length
			// cases in ModifyOnAxis.
			if (this.Type == BracketType.WallVerticalBracket)
			{
				Tracker trackerBottom = null;
				Math.Point sSAxisBottom = -YVector;
				Math.Point sSPtBottom = this.BottomPointOfUpper;
				Math.Point sSP1Bottom = this.BottomPointOfUpper;
				trackerBottom = base.CreateModifyOnAxisTracker(drawingSurface,
					"BottomPointOfUpper", sSP1Bottom, sSPtBottom, sSAxisBottom);
				if (trackerBottom != null)
				{
					retVal.Add(trackerBottom);
				}

				Tracker trackerTop = null;
				Math.Point sSAxisTop = YVector;
				Math.Point sSPtTop = this.TopPointOfUpper;
				Math.Point sSP1Top = this.TopPointOfUpper;
				trackerTop = base.CreateModifyOnAxisTracker(drawingSurface,
					"TopPointOfUpper", sSP1Top, sSPtTop, sSAxisTop);
				if (trackerTop != null)
				{
					retVal.Add(trackerTop);
				}
			}

			// 移動トラッカを作る
			Tracker moveTracker;
			{
				// Height handles: one at the Upper centre moving along Normal, and one at the
				// Lower centre moving along -Normal. Both map to the Height cases in ModifyOnAxis.
				Math.Point sp0 = (this.LeftPointOfUpper + this.RightPointOfUpper) * 0.5;
				Math.Point sp1 = sp0;
				Math.Point sp2 = this.Normal;
				moveTracker = base.CreateModifyOnAxisTracker(drawingSurface,
					"CenterPointOfUpper", sp0, sp1, sp2);
				if (moveTracker != null)
				{
					retVal.Add(moveTracker);
				}
			}

			Math.Point axis = new Math.Point();
			// For the wall shapes, the Lower handle sits midway between the Lower left middle and
			// the pass-line middle, on the leg's cross-section.
			if (this.Type != BracketType.WallHorizonBracket && this.Type != BracketType.WallVerticalBracket)
			{
				Math.Point v0 = (this.LeftPointOfLower + this.RightPointOfLower) * 0.5;
				axis = v0;
			}
			else
			{
				Math.Point v2 = (this.LeftBottomPointOfPassLower + this.LeftTopPointOfPassLower) * 0.5;
				Math.Point v4 = (this.LeftPointOfLower + v2) * 0.5;
				axis = v4;
			}
			Tracker moveTracker2;
			{
				Math.Point sp0 = axis;
				Math.Point sp1 = axis;
				Math.Point sp2 = -this.Normal;
				moveTracker2 = base.CreateModifyOnAxisTracker(drawingSurface,
					"CenterPointOfLower", sp0, sp1, sp2);
				if (moveTracker2 != null)
				{
					retVal.Add(moveTracker2);
				}
			}

			// 回転トラッカを作る
			Tracker rotateTracker;
			{
				Math.Point p0;
				Math.Point p1;
				Math.Point p2;
				// Rotation pivots on the exposed BasePoint. Its start angle comes from the current
				// Normal and Vector.
				p0 = this.BasePoint;
				p1 = this.Normal;
				p2 = this.Vector;
				rotateTracker = base.CreateRotateTracker(
					drawingSurface, p0, base.GetRotateTrackerAngle(p1, p2, null));
				if (rotateTracker != null)
				{
					rotateTracker.Mode = ValleLia.Drawing.TrackerMode.MouseDrag;
					retVal.Add(rotateTracker);
				}
			}

			// 基準高さ変更トラッカを構築する
			Tracker tracker;
			{
				// The final move handle, also at the exposed BasePoint, is a drag handle.
				Math.Point sp0 = this.BasePoint;
				tracker = base.CreateMoveTracker(drawingSurface, sp0);
				if (tracker != null)
				{
					tracker.Mode = ValleLia.Drawing.TrackerMode.MouseDrag;
					retVal.Add(tracker);
				}
			}

			return retVal;
		}
		#endregion

		#region 隠線用データの構造体作成
		/// <summary>
		/// 隠線用の要素を作って返す
		/// </summary>
		/// <returns></returns>
		public override HiddenEntity CreateHiddenEntity(
			ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
		{
			#region 投影面上の交点を求める
			// 基本描画要素を作る
			HiddenEntity retVal = base.CreateBasicHiddenEntity(drawingSurface, gap);
			// A null base entity stops the build. Otherwise each piece adds its own hidden-line
			// items.
			if (retVal == null)
			{
				return null;
			}

			// プリミティブを作る
			PrimitiveList primitives = this.GetPrimitives(drawingSurface);
			foreach (Primitive primitive in primitives)
			{
                primitive.AddHiddenItemsToHiddenEntity(retVal, drawingSurface);
			}
			#endregion

			return retVal;
		}
		#endregion

		/// <summary>
		/// 影付き画像用のLayerShadingEntityを作って返す
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <returns></returns>
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(
			ValleLia.Shading.ShadingDocument shadingDocument)
		{
			// 基本描画要素を作る
			Shading.ShadingEntity retVal = this.CreateBasicShadingEntity(shadingDocument);
			// Shading follows the drawing path, but in check mode it overrides the CG colour
			// rather than the pen colour.
			if (retVal == null)
			{
				return null;
			}

			#region 検査モードのとき検査色にする
			System.Drawing.Color checkColor = new System.Drawing.Color();
			if (this.CheckMode)
			{
				Math.Point position = this.BasePoint;
				checkColor = this.GetDisplayCheckColor(position);
			}
			#endregion

            foreach(Primitive primitive in this.GetPrimitives(null))
			{
				#region 検査モードのとき検査色にする
				if (this.CheckMode)
				{
					primitive.SetCGColor(checkColor);
				}
				#endregion

				primitive.AddShadingItemsToShadingEntity(retVal, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
			}

			return retVal;
		}

		#region パフォーマンス最適化
		/// <summary>
		/// バウンディングボックスを求める
		/// </summary>
		/// <returns></returns>
		public virtual Box GetBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// The drawing surface is ignored; the box does not depend on the view.
			return this.GetBoundingBox();
		}
		public override Box GetBoundingBox()
		{
			Box retVal = new Box();

			#region 中心位置を決める
			Math.Point normal;
			Math.Point vector;

			Math.Point v0 = this.Normal * this.Height;
			// The centre starts at CenterPointOfUpper moved Height along -Normal. The local axes
			// are the entity's own Vector and Normal.
			retVal.Center = this.CenterPointOfUpper - v0;
			#endregion

			#region 幅高さ深さを決める
			if (this.Type == BracketType.WallHorizonBracket)
			{
				retVal.Width = this.Width;
				retVal.Height = this.SteelHeightB;
				retVal.Depth = this.Height;
			}
			else if (this.Type == BracketType.WallVerticalBracket)
			{
				retVal.Width = this.Width;
				retVal.Height = this.Length;
				retVal.Depth = this.Height;
			}
			else if (this.Type == BracketType.Counter)
			{
				// Counter's width adds one plate width and removes one section height: Width 600,
				// PlateWidth 100 and A 50 give 650. Its height across YVector is the plate height.
				double width = this.Width + this.PlateWidth;
				retVal.Width = width - this.SteelHeightA;
				retVal.Height = this.PlateHeight;
				retVal.Depth = this.Height;
			}
			else if (this.Type == BracketType.HandingHardware)
			{
				retVal.Width = this.Width;
				retVal.Height = this.SteelHeightB;
				retVal.Depth = this.Height + this.SteelHeightA;
				// HandingHardware is one section deeper, so its centre also moves SteelHeightA
				// along -Normal.
				Math.Point v1 = -this.Normal * this.SteelHeightA;
				retVal.Center += v1;
			}
			#endregion

			// ローカル座標系の軸
			normal = this.Normal;
			vector = this.Vector;
			retVal.Vector = vector;
			retVal.Normal = normal;

			return retVal;
		}

		/// <summary>
		/// 描画要素がビューポートビュー立方体に重なっているかどうかを調べる
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(
			ValleLia.Drawing.Viewport viewport)
		{
			bool retVal;

			// The viewport test uses a flat Width × Height rectangle at CenterPoint in the Vector
			// and Normal plane. It ignores the YVector depth.
			Math.Rectangle rectangle = new Math.Rectangle();
			rectangle.Center = this.CenterPoint;
			rectangle.Normal = this.YVector;
			rectangle.Vector = this.Vector;
			rectangle.Width = this.Width;
			rectangle.Height = this.Height;

			retVal = viewport.ClipBox.Intersects(rectangle, true);

			return retVal;
		}
		#endregion

		#region フレーム干渉管理用
		/// <summary>
		/// フレーム干渉管理用法線ベクトルを取得する
		/// </summary>
		/// <returns></returns>
		public override Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}
		/// <summary>
		/// フレーム干渉管理用面方向ベクトルを取得する
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}
		#endregion

		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();

			// Only the raw origin moves. Every derived point and piece follows from it.
			this.basePoint += arg.MoveVector;
		}

		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();

			// The origin is turned about the pivot by translating, rotating and translating back.
			// Normal and Vector are rotated with the same matrix, so the frame stays consistent.
			this.basePoint -= arg.BasePoint;
			this.basePoint *= arg.RotateMatrix;
			this.normal *= arg.RotateMatrix;
			this.vector *= arg.RotateMatrix;
			this.basePoint += arg.BasePoint;
		}
		/// <summary>
		/// 軸反転する
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();

			// The mirror is taken on CenterPoint rather than basePoint. After the axes are
			// mirrored, the CenterPoint setter rebuilds basePoint from the new axes, so the
			// visible centre lands on the mirrored position.
			Math.Point centerPoint = this.CenterPoint;
			centerPoint -= arg.BasePoint;
			centerPoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			centerPoint += arg.BasePoint;
			this.CenterPoint = centerPoint;

			// The other shapes toggle ReverseAxis so their pieces mirror with the axes. The
			// vertical bracket builds pieces on both sides of basePoint along YVector and keeps
			// its flag.
			if (this.type != BracketType.WallVerticalBracket)
			{
				this.reverseAxis = this.reverseAxis ? false : true;
			}
		}

		#region 距離測定
		/// <summary>
		/// MeasureArg を用いて、長さ、部材位置を決定する
		/// </summary>
		/// <param name="arg">座標指定</param>
		/// <returns>計算が終了したら true。</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Measuring from a point to itself is refused before any backup.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}

			double depth = 0;
			string value = null;

			// Backup is taken before the parameter lookups, so a later false return still leaves a
			// backup.
			this.Backup();

			#region 基準になる座標と、移動対象の座標
			value = null;
			if (!this.GetParameter(arg.BasePointName, ref value))
			{
				return false;
			}
			Math.Point basePoint = Math.Point.Parse(value);

			if(!this.GetParameter(arg.MovePointName, ref value))
			{
				return false;
			}
			Math.Point movePoint = Math.Point.Parse(value);
			#endregion

			#region 対象になる要素の幅高さ寸法ベクトルなど
			Math.Rectangle rect = new Math.Rectangle();
			// The measuring rectangle is Width × Height, centred on BottomCenterPoint and lying in
			// the Vector and Normal plane.
			rect.Center = this.BottomCenterPoint;
			rect.Width = this.Width;
			rect.Height = this.Height;
			rect.Normal = this.YVector;
			rect.Vector = this.Vector;

			Math.Point normal = this.Normal;
			Math.Point vec = this.Vector;
			#endregion

			#region 衝突方向を決定
			// The measured axis is classified against this entity's Normal and Vector. Only single
			// in-plane axes, and the depth axis for the vertical bracket, are supported.
			MeasureArg.AxisTypes axType = arg.GetAxisType(normal, vec);
			switch (axType)
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					{
						#region 衝突方向指定
						if (!arg.MeasureMoveRectangle(ref rect, basePoint, movePoint))
						{
							return false;
						}

						// The sizes are written to the fields directly, then the rectangle's new
						// centre is applied through the BottomCenterPoint setter with the new
						// sizes.
						this.width = Calc.RoundEntity(rect.Width);
						this.height = Calc.RoundEntity(rect.Height);

						this.BottomCenterPoint = rect.Center;
						#endregion
					}
					break;
				case MeasureArg.AxisTypes.AXIS_Z:
					{

						// Depth measuring applies only to the vertical bracket's Length.
						if (this.Type != BracketType.WallVerticalBracket)
						{
							return false;
						}
						if (!arg.MeasureMoveDepth(rect, ref depth, basePoint, movePoint, false))
						{
							return false;
						}

						string strBottom = "Bottom";
						// If the moved point's label contains "Bottom", basePoint shifts
						// +YVector·(Length - depth)/2 so the top edge stays. Otherwise it shifts
						// the other way and the bottom edge stays.
						if (arg.MovePointLabel.IndexOf(strBottom) != -1)
						{
							Math.Point v0 = this.YVector * (this.Length - depth) * 0.5;
							this.basePoint += v0;
						}
						else
						{
							Math.Point v1 = this.YVector * (this.Length - depth) * 0.5;
							this.basePoint -= v1;
						}
						this.length = Calc.RoundEntity(depth);
					}
					break;
				case MeasureArg.AxisTypes.AXIS_3D:
				case MeasureArg.AxisTypes.AXIS_XY:
				case MeasureArg.AxisTypes.AXIS_XZ:
				case MeasureArg.AxisTypes.AXIS_YZ:
				default:
					return false;
			}
			#endregion
			return true;
		}
		#endregion

		/// <summary>
		/// 一つ要素としてのプリミティブを編集し、プリミティブリストを再構築して、プリミティブリストを出力する
		/// </summary>
		/// <returns></returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// Returns the same freshly built list as GetPrimitives, without a drawing surface.
			return this.GetPrimitives(null);
		}

		/// <summary>
		/// 1軸型制御機能
		/// トラッカによる1軸型制御で、幅・高さ・奥行きと基準点を変更する
		/// </summary>
		/// <param name="arg">
		/// 制御機能の名前、値、基準点が中心かどうか
		/// </param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Backup is taken for every call, even for names that change nothing. The names match
			// the handles built in CreateTrackers.
			this.Backup();
			switch (arg.Name)
			{
				case "LeftPointOfUpper":
					if (arg.basePointIsCenter == true)
					{
						// In centre mode the handle value is a half extent, so it is doubled. The
						// wall shapes, whose basePoint is their left end, shift by half the change
						// so both ends move symmetrically.
						double width = arg.Value * 2;
						double calcWidth = Calc.GetAboveMinimumValue(false, this.Width, width);
						calcWidth = Calc.RoundEntity(calcWidth);
						if (this.Type == BracketType.WallHorizonBracket ||
							this.Type == BracketType.WallVerticalBracket)
						{
							Math.Point v0 = this.Vector * (this.Width - calcWidth) * 0.5;
							this.basePoint += v0;
						}
						this.width = calcWidth;
					}
					else
					{
						double width = arg.Value;
						double calcWidth = Calc.GetAboveMinimumValue(false, this.Width, width);
						calcWidth = Calc.RoundEntity(calcWidth);
						if (arg.Name == "LeftPointOfUpper")
						{
							// Dragging the left end keeps the right end fixed. The centred shapes
							// shift basePoint by half the change and the wall shapes by all of it.
							// Example: a wall bracket going from Width 600 to 500 shifts by
							// Vector*100.
							if (this.Type == BracketType.Counter || this.Type == BracketType.HandingHardware)
							{
								Math.Point v0 = this.Vector * (this.Width - calcWidth) * 0.5;
								this.basePoint += v0;
							}
							else
							{
								Math.Point v0 = this.Vector * (this.Width - calcWidth);
								this.basePoint += v0;
							}
						}
						else if (this.Type == BracketType.Counter || this.Type == BracketType.HandingHardware)
						{
							Math.Point v0 = -this.Vector * (this.Width - calcWidth) * 0.5;
							this.basePoint += v0;
						}

						this.width = calcWidth;
					}
					break;
				case "RightPointOfUpper":
					if (arg.basePointIsCenter == true)
					{
						double width = arg.Value * 2;
						double calcWidth = Calc.GetAboveMinimumValue(false, this.Width, width);
						calcWidth = Calc.RoundEntity(calcWidth);
						if (this.Type == BracketType.WallHorizonBracket ||
							this.Type == BracketType.WallVerticalBracket)
						{
							// Centre mode behaves as for the left handle.
							Math.Point v0 = this.Vector * (this.Width - calcWidth) * 0.5;
							this.basePoint += v0;
						}
						this.width = calcWidth;
					}
					else
					{
						double width = arg.Value;
						double calcWidth = Calc.GetAboveMinimumValue(false, this.Width, width);
						calcWidth = Calc.RoundEntity(calcWidth);
						if (arg.Name == "LeftPointOfUpper")
						{
							if (this.Type == BracketType.Counter || this.Type == BracketType.HandingHardware)
							{
								Math.Point v0 = this.Vector * (this.Width - calcWidth) * 0.5;
								this.basePoint += v0;
							}
							else
							{
								Math.Point v0 = this.Vector * (this.Width - calcWidth);
								this.basePoint += v0;
							}
						}
						else if (this.Type == BracketType.Counter || this.Type == BracketType.HandingHardware)
						{
							// Dragging the right end keeps the left end fixed. Only the centred
							// shapes need to shift, by -Vector·(old - new)/2, and the wall shapes
							// already hold their left end at basePoint.
							Math.Point v0 = -this.Vector * (this.Width - calcWidth) * 0.5;
							this.basePoint += v0;
						}

						this.width = calcWidth;
					}
					break;
				case "CenterPointOfUpper":
				case "CenterPointOfLower":
					if (arg.basePointIsCenter == true)
					{
						double height = arg.Value * 2;
						double calcHeight = Calc.GetAboveMinimumValue(false, this.Height, height);
						calcHeight = Calc.RoundEntity(calcHeight);
						// In centre mode Counter grows upward from basePoint, so it shifts
						// +Normal·(old - new)/2. The others grow downward and shift the opposite
						// way.
						if (this.Type == BracketType.Counter)
						{
							Math.Point v0 = this.Normal * (this.Height - calcHeight) * 0.5;
							this.basePoint += v0;
						}
						else
						{
							Math.Point v0 = -this.Normal * (this.Height - calcHeight) * 0.5;
							this.basePoint += v0;
						}
						this.height = calcHeight;
					}
					else
					{
						double height = arg.Value;
						double calcHeight = Calc.GetAboveMinimumValue(false, this.Height, height);
						calcHeight = Calc.RoundEntity(calcHeight);
						// The Upper handle keeps Lower fixed: the shapes that hang below basePoint
						// shift -Normal·(old - new), and Counter, which stands on basePoint, does
						// not. The Lower handle is the reverse: only Counter shifts.
						if (arg.Name == "CenterPointOfUpper")
						{
							if (this.Type != BracketType.Counter)
							{
								Math.Point v0 = -this.Normal * (this.Height - calcHeight);
								this.basePoint += v0;
							}
						}
						else
						{
							if (this.Type == BracketType.Counter)
							{
								Math.Point v0 = this.Normal * (this.Height - calcHeight);
								this.basePoint += v0;
							}
						}
						this.height = calcHeight;
					}
					break;
				case "TopPointOfUpper":
				case "BottomPointOfUpper":
					if (arg.basePointIsCenter == true)
					{
						// basePoint is centred in Length, so a symmetric change needs no shift.
						double length = arg.Value * 2;
						double calcLength = Calc.GetAboveMinimumValue(false, this.Length, length);
						calcLength = Calc.RoundEntity(calcLength);
						this.length = calcLength;
					}
					else
					{
						double length = arg.Value;
						double calcLength = Calc.GetAboveMinimumValue(false, this.Length, length);
						calcLength = Calc.RoundEntity(calcLength);
						// The top handle keeps the bottom edge: basePoint moves -YVector·(old -
						// new)/2. The bottom handle moves it the other way.
						if (arg.Name == "TopPointOfUpper")
						{
							Math.Point v0 = -this.YVector * (this.Length - calcLength) * 0.5;
							this.basePoint += v0;
						}
						else
						{
							Math.Point v0 = this.YVector * (this.Length - calcLength) * 0.5;
							this.basePoint += v0;
						}

						this.length = calcLength;
					}
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 接続情報 設備要素に対して付帯情報を追加する機能
		/// </summary>
		/// <returns>配線情報を使う基準点</returns>
		public virtual ValleLia.Math.Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// Route information always attaches at CenterPoint. connectCenter is not used.
			return this.CenterPoint;
		}
		#region 選択集合作るとき必須
		/// <summary>
		/// 検索可能かどうかの設定
		/// </summary>
		/// <returns></returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool IsExpSelItem()
		{
			return true;
		}
		/// <summary>
		/// 層名返す
		/// </summary>
		/// <returns></returns>
		public override string GetExpSelFloor()
		{
			// Grouping by floor uses BaseFloorName, which may be derived from the height.
			return this.BaseFloorName;
		}
		/// <summary>
		/// 要素の種類を返す
		/// </summary>
		/// <returns></returns>
		public override string GetExpSelGroup()
		{
			return this.EntityType;
		}
		/// <summary>
		/// 要素の型番を返す
		/// </summary>
		/// <returns></returns>
		public override string GetExpSelItem()
		{
			// The key is EntityType, a backslash, then Width×Height, with ×Length added for the
			// vertical bracket.
			string b = "×";

			if (this.Type == BracketType.WallVerticalBracket)
			{
				string c;
				string d;
				string e = "×";
				d = "×";
				c = "\\";

				return this.EntityType + c + this.Width + d + this.Height + e + this.Length;
			}
			else
			{
				string c;
				c = "\\";

				return this.EntityType + c + this.Width + b + this.Height;
			}
		}
		#endregion

		/// <summary>
		/// エンティティが近似形状であるかどうか
		/// </summary>
		/// <param name="entity">比較対象のエンティティ</param>
		/// <returns>近似形状であるかどうか</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			Bracket br = entity as Bracket;
			if (br == null)
			{
				return false;
			}

			// 基準値があってるか調べる
			Math.Point p1 = basePoint;
			// External instances are compared in absolute position by adding each one's
			// ExternalBasePoint to its raw origin.
			Math.Point p2 = br.basePoint;
			if (this.IsExternal == true)
			{
				p1 += this.ExternalBasePoint;
			}
			if (br.IsExternal == true)
			{
				p2 += br.ExternalBasePoint;
			}
			if (p1.IsNear(p2) == false)
			{
				return false;
			}

			// 方向が合ってるか調べる
			Math.Point sp1 = br.Vector;
			// Direction vectors must match as given; no normalisation is applied here.
			Math.Point sp2 = this.Vector;
			if (sp2.IsNear(sp1) == false)
			{
				return false;
			}
			Math.Point np1 = br.Normal;
			Math.Point np2 = this.Normal;
			if (np2.IsNear(np1) == false)
			{
				return false;
			}

			// 設定されてる数値が合ってるか調べる
			if (this.Type != br.Type)
			{
				return false;
			}

			// The dimensions are compared with Calc.IsNearValue rather than exact equality.
			if (Calc.IsNearValue(this.Height, br.Height) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.Width, br.Width) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.SteelHeightA, br.SteelHeightA) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.SteelHeightB, br.SteelHeightB) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.SteelThicknessA, br.SteelThicknessA) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.SteelThicknessB, br.SteelThicknessB) == false)
			{
				return false;
			}
			if (Calc.IsNearValue(this.SteelUnitWeight, br.SteelUnitWeight) == false)
			{
				return false;
			}
			if (this.ReverseAxis != br.ReverseAxis)
			{
				return false;
			}
			// The top heights are made absolute: floor level when GetFloorLevel returns 0 or more,
			// plus the external Z for external entities. This lets brackets on different floors be
			// compared.
			double height1 = this.IntervalFromTop;
			double height3 = 0d;
			if (this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref height3) >= 0)
			{
				height1 += height3;
				if (this.IsExternal == true)
				{
					height1 += this.ExternalBasePoint.Z;
				}
			}
			double height2 = br.IntervalFromTop;
			height3 = 0d;
			if (br.FloorHeightSetting.GetFloorLevel(br.BaseFloorName, ref height3) >= 0)
			{
				height2 += height3;
				if (br.IsExternal == true)
				{
					height2 += br.ExternalBasePoint.Z;
				}
			}
			if (Calc.IsNearValue(height1, height2) == false)
			{
				return false;
			}
			// The bottom heights are compared the same way.
			height1 = this.IntervalFromBottom;
			height3 = 0d;
			if (this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref height3) >= 0)
			{
				height1 += height3;
				if (this.IsExternal == true)
				{
					height1 += this.ExternalBasePoint.Z;
				}
			}
			height2 = br.IntervalFromBottom;
			height3 = 0d;
			if (br.FloorHeightSetting.GetFloorLevel(br.BaseFloorName, ref height3) >= 0)
			{
				height2 += height3;
				if (br.IsExternal == true)
				{
					height2 += br.ExternalBasePoint.Z;
				}
			}
			if (Calc.IsNearValue(height1, height2) == false)
			{
				return false;
			}
			// 条件の一致を調べる
			if (this.Type == BracketType.HandingHardware)
			{
				// The remaining checks depend on the shape: the hanging frame checks Width again,
				// Counter its plates, and the vertical bracket its Length.
				if (Calc.IsNearValue(this.Width, br.Width) == false)
				{
					return false;
				}
			}
			if (this.Type == BracketType.Counter)
			{
				if (Calc.IsNearValue(this.PlateHeight, br.PlateHeight) == false)
				{
					return false;
				}
				if (Calc.IsNearValue(this.PlateWidth, br.PlateWidth) == false)
				{
					return false;
				}
				if (Calc.IsNearValue(this.PlateThickness, br.PlateThickness) == false)
				{
					return false;
				}
			}
			if (this.Type == BracketType.WallVerticalBracket)
			{
				if (Calc.IsNearValue(this.Length, br.Length) == false)
				{
					return false;
				}
			}
			// Weight comes last because it builds both entities' primitives, so it runs only when
			// every cheaper check has passed.
			if (Calc.IsNearValue(this.Weight, br.Weight) == false)
			{
				return false;
			}
			return true;
		}
	}
}
