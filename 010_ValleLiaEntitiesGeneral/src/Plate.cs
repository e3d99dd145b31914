/*
 * Models a steel plate as a slab whose lower face is a rectangle centred on basePoint, spanned by
 * Vector for width and YVector (Normal × Vector) for height, with the upper face offset by Normal
 * times Thickness. Gusset and RibTriangle plates cut one corner from that rectangle, sized by
 * Width2 and Height2. Every corner and edge point is computed from these fields on each read; none
 * is stored. The size setters round the value, call Backup and keep the ArrangeBaseID corner
 * fixed, while Move, Rotate, Scale, Reverse, MeasureMove and ModifyOnAxis call Backup and then
 * write the fields directly. The derived points feed drawing, hidden-line and shading output, snap
 * points, trackers, parameter text, weight aggregation and shape comparison, and Read and Write
 * persist the raw fields under matching keys.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml.Serialization;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Databases;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 板
	/// </summary>
	[Serializable()]
	public class Plate : CommonEntity,
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis,
        IDeleteRange, IRouteInfomation, IBaseFloorName
    {

		/// <summary>
		/// 板の種別
		/// </summary>
		public enum PlateType
		{
			/// <summary>ガセットプレート</summary>
			Gusset = 0,
			/// <summary>リブプレート（四角）</summary>
			RibRectangle = 1,
			/// <summary>リブプレート（三角）</summary>
			RibTriangle = 2,
			/// <summary>プレート (the plate the create command places)</summary>
			Plate = 3,
			/// <summary>
			/// Plate and RectifyingFlux get no solid from GetPrimitives and a weight of 0 from
			/// Weight. EntityType reports them under the gusset key, and they share the
			/// non-RibRectangle branches of BasePoint and CheckParameters.
			/// </summary>
			RectifyingFlux = 4,
		}

		/// <summary>
		/// 板の種別
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private PlateType type;
		/// <summary>
		/// 下面を基準にした基本位置
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private Math.Point basePoint;
		/// <summary>
		/// 板が属する基準の階の名前
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private string baseFloorName;

		/// <summary>
		/// 基準線のベクトル
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private Math.Point vector;
		/// <summary>
		/// 法線ベクトル
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private Math.Point normal;
		/// <summary>
		/// 横方向１の幅
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private double width1;
		/// <summary>
		/// 縦方向１の幅
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private double height1;
		/// <summary>
		/// 横方向２の幅
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private double width2;
		/// <summary>
		/// 縦方向２の幅
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private double height2;
		/// <summary>
		/// 厚さの寸法
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private double thickness;
		/// <summary>
		/// 線の描画属性
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private PaintFlags paint;
		/// <summary>
		/// 線の色
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private short penColor;
		/// <summary>
		/// 線の太さ
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private short penWidth;
		/// <summary>
		/// 線の線種
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private short penPattern;
		/// <summary>
		/// ハッチングの種類
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private short hatchStyle;
		/// <summary>
		/// ハッチングのピッチ
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private float hatchPitch;
		/// <summary>
		/// ハッチングの線の幅
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		private short hatchWidth;
		/// <summary>
		/// CGにおける色
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		private uint cgColor;
		/// <summary>
		/// 配置点の種別ＩＤ
		/// </summary>
		/// <remarks>[New_114]新規作成(2002/11/9)</remarks>
		private int arrangeBaseID;
		/// <summary>
		/// 基本重量[kg/m2]
		/// </summary>
		/// <remarks>[New_114]新規作成(2002/11/9)</remarks>
		private double basicWeight;

		/// <summary>
		/// 標準アイテム名のプレフィックス
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		private const string ItemNamePrefix = "PL ";


        //--------------------------------------------------------------------------------

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <remarks>[New_114]新規作成(2006/10/20)</remarks>
        public Plate() { }


        //--------------------------------------------------------------------------------

        /// <summary>
        /// 板の面の法線ベクトル
        /// </summary>
        /// <remarks>[New_114]新規作成(2006/10/20)</remarks>
        public Math.Point Normal
		{
			// GC.KeepAlive(this) appears throughout the class. It only keeps this instance
			// reachable up to that call and never changes a returned value. Normal scales the
			// thickness offsets (Normal * Thickness), so the distance between the two faces equals
			// Thickness only when Normal is a unit vector.
			get
			{
				Math.Point result = normal;
				GC.KeepAlive(this);
				return result;
			}
			// An equal value returns before Backup, so Backup is called only when the stored
			// normal really changes. The new normal also changes YVector, so every point built
			// from YVector turns with it.
			set
			{
				if (normal == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				normal = value;
			}		
		}

		/// <summary>
		/// 基準線のベクトル
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public Math.Point Vector
		{
			// Vector is used unscaled as the Width1 direction, while YVector is normalised. A
			// Vector that is not unit length therefore stretches the plate in width but not in
			// height.
			get
			{
				Math.Point result = vector;
				GC.KeepAlive(this);
				return result;
			}
			// Same early return as Normal. A new Vector turns the lower-face outline about
			// basePoint, because every corner is rebuilt from Vector and YVector.
			set
			{
				if (vector == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				vector = value;
			}		
		}

		/// <summary>
		/// Y軸ベクトル
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public Math.Point YVector
		{
			// The in-plane height direction is Normal × Vector, normalised. For example, Normal
			// (0,0,1) and Vector (1,0,0) give (0,1,0), so the "top" of the lower face lies toward
			// +Y. Flipping Normal flips YVector, which Reverse must take into account.
			get
			{
				Math.Point Vector = this.Vector;
				Math.Point crossProduct = Math.Point.Cross(Normal, Vector);
				Math.Point result = crossProduct.UnitVector();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 線の色を取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short PenColor
		{
			get
			{
				short result = penColor;
				GC.KeepAlive(this);
				return result;
			}
			// Like the other pen and paint setters, this one calls Backup only when the value
			// differs.
			set
			{
				if (penColor != value) {
					Backup();
					penColor = value;
				}
			}
		}

		/// <summary>
		/// 線の太さを取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short PenWidth
		{
			get
			{
				short result = penWidth;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (penWidth != value) {
					Backup();
					penWidth = value;
				}
			}
		}

		/// <summary>
		/// 線の線種を取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short PenPattern
		{
			get
			{
				short result = penPattern;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (penPattern != value) {
					Backup();
					penPattern = value;
				}
			}
		}

		/// <summary>
		/// ハッチングの種類を取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short HatchStyle
		{
			get
			{
				short result = hatchStyle;
				GC.KeepAlive(this);
				return result;
			}
			// Changing the style also overwrites hatchPitch with the pitch from
			// Application.HatchStyles for the new style, which discards any pitch set by hand.
			set
			{
				if (hatchStyle != value) {
					Backup();
					hatchStyle = value;
					hatchPitch = Application.HatchStyles.GetHatchPitch(value);
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチングのスタイルタイプを取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short HatchStyleType
		{
			// The style type is not stored. It is looked up from hatchStyle in the style table on
			// every read.
			get
			{
				short result = Application.HatchStyles.GetHatchStyleType(hatchStyle);
				GC.KeepAlive(this);
				return result;
			}
			// The new style id is the table entry nearest to the requested type at the current
			// effective pitch (HatchPitch, which falls back to the table). The pitch is refreshed
			// only when the new id is positive and the stored pitch is below 0.1, so a pitch set
			// by hand survives a change of type.
			set
			{
				short id = Application.HatchStyles.GetNearID(value, HatchPitch);
				if (hatchStyle != id) {
					Backup();
					hatchStyle = id;
					if (id > 0 && (double)hatchPitch < 0.1) {
						hatchPitch = Application.HatchStyles.GetHatchPitch(id);
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチングのピッチを取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override float HatchPitch
		{
			// A stored pitch below 0.1, including the 0 of a new plate, counts as unset, and the
			// table pitch for hatchStyle is returned instead. The field itself is not changed.
			get
			{
				float result = hatchPitch;
				if (result < 0.1) {
					result = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
				return result;
			}
			// Values below 0.1 are ignored, matching the threshold the getter treats as unset.
			// After the pitch is stored, hatchStyle is chosen again as the id nearest to the
			// current type at the new pitch. HatchStyleType is read before hatchStyle changes, so
			// the type is kept.
			set
			{
				if (hatchPitch != value && !(value < 0.1)) {
					Backup();
					hatchPitch = value;
					hatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチングの線の幅を取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override short HatchWidth
		{
			// A stored zero is reported as 1, so every consumer, including the primitives built in
			// GetPrimitives, sees a width of at least 1.
			get
			{
				if (hatchWidth == 0) {
					return 1;
				} else {
					return hatchWidth;
				}
			}

			// Zero is rejected, so this setter can never store the value that the getter maps to
			// 1.
			set
			{
				if (hatchWidth != value && value != 0) {
					Backup();
					hatchWidth = value;
				}
			}
		}

		/// <summary>
		/// 線の描画属性を取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public override PaintFlags Paint
		{
			get
			{
				return paint;
			}
			set
			{
				if (paint != value) {
					Backup();
					paint = value;
				}
			}
		}

		/// <summary>
		/// CGにおける色を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public override uint CGColor
		{
			get
			{
				uint result = cgColor;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (cgColor != value) {
					Backup();
					cgColor = value;
				}
			}
		}

		/// <summary>
		/// 板の種別を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public PlateType Type
		{
			get
			{
				PlateType result = type;
				GC.KeepAlive(this);
				return result;
			}
			// Changing Type does not move basePoint. BasePoint's getter, however, switches between
			// the 8-case RibRectangle table and the 6-case table for other types, so the same
			// ArrangeBaseID can resolve to a different corner, or to the centre, after the change.
			set
			{
				if (type != value) {
					Backup();
					type = value;
				}
			}		
		}

		/// <summary>
		/// 中心位置からWidth1方向への幅を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public double Width1
		{
			get
			{
				double result = width1;
				GC.KeepAlive(this);
				return result;
			}
			// The value is rounded with Calc.RoundEntity before comparison, so an assignment that
			// rounds to the current width does nothing. BasePoint is captured before the field
			// changes and written back afterwards, so the plate resizes around its arrangement
			// corner rather than its lower-face centre. Example: RibRectangle, ArrangeBaseID 0
			// (RightTopPointOfLower), Width1 from 100 to 200: the corner stays put and basePoint
			// moves by −Vector*50.
			set
			{
				value = Calc.RoundEntity(value);
				if (width1 != value) {
					Backup();
					Math.Point basePoint = BasePoint;
					width1 = value;
					BasePoint = basePoint;
					GC.KeepAlive(this);
				}
			}		
		}

		/// <summary>
		/// 中心位置からHeight1方向への幅を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public double Height1
		{
			get
			{
				double result = height1;
				GC.KeepAlive(this);
				return result;
			}
			// Same rounding and anchoring as Width1, applied along YVector. Changing Height1 also
			// moves the cut points, because each is measured from a top corner.
			set
			{
				value = Calc.RoundEntity(value);
				if (height1 != value) {
					Backup();
					Math.Point basePoint = BasePoint;
					height1 = value;
					BasePoint = basePoint;
					GC.KeepAlive(this);
				}
			}		
		}

		/// <summary>
		/// 中心位置からWidth2方向への幅を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public double Width2
		{
			get
			{
				double result = width2;
				GC.KeepAlive(this);
				return result;
			}
			// No corner that BasePoint can resolve to depends on Width2. The capture and restore
			// therefore leave basePoint unchanged, and only the cut-corner points
			// (TopPointOfPassLower for RibTriangle, BottomPointOfPassLower for Gusset) move.
			set
			{
				value = Calc.RoundEntity(value);
				if (width2 != value) {
					Backup();
					Math.Point basePoint = BasePoint;
					width2 = value;
					BasePoint = basePoint;
					GC.KeepAlive(this);
				}
			}		
		}

		/// <summary>
		/// 中心位置からHeight2方向への幅を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public double Height2
		{
			get
			{
				double result = height2;
				GC.KeepAlive(this);
				return result;
			}
			// As with Width2, basePoint stays and only the cut-corner points move:
			// RightPointOfPassLower for RibTriangle and LeftPointOfPassLower for Gusset.
			set
			{
				value = Calc.RoundEntity(value);
				if (height2 != value) {
					Backup();
					Math.Point basePoint = BasePoint;
					height2 = value;
					BasePoint = basePoint;
					GC.KeepAlive(this);
				}
			}		
		}

		/// <summary>
		/// 厚さの寸法を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public double Thickness
		{
			get
			{
				double result = thickness;
				GC.KeepAlive(this);
				return result;
			}
			// When the arrangement point is on the upper face (ids 3–5 for most types, 4–7 for
			// RibRectangle), the restore shifts basePoint along −Normal by the change, so the
			// upper face stays and the lower face moves. Lower-face corners and the centre
			// fallback leave basePoint unchanged.
			set
			{
				value = Calc.RoundEntity(value);
				if (thickness != value) {
					Backup();
					Math.Point basePoint = BasePoint;
					thickness = value;
					BasePoint = basePoint;
					GC.KeepAlive(this);
				}
			}		
		}

		/// <summary>
		/// 基本重量 [kg/m2] を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public double BasicWeight
		{
			get
			{
				double result = basicWeight;
				GC.KeepAlive(this);
				return result;
			}
			// Rounded like the sizes. Weight multiplies this value by thickness times face area
			// and divides the product by 100000.
			set
			{
				value = Calc.RoundEntity(value);
				if (basicWeight != value) {
					Backup();
					basicWeight = value;
				}
			}
		}

		/// <summary>
		/// 重量[kg]を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public double Weight
		{
			// Weight is thickness times the face area for the type, then multiplied by BasicWeight
			// and divided by 100000. Gusset: rectangle W1×H1 minus the cut triangle with legs
			// W1−W2 and H1−H2. RibRectangle: the full rectangle. RibTriangle: half of W1×H1 minus
			// half of W2×H2. For Plate and RectifyingFlux, result stays 0, so their weight is 0.
			get
			{
				double result = 0;
				double area;
				double baseArea;
				double diffSize;
				double diffArea;
				double totalArea;
				double deleteArea;
				PlateType plateType = Type;
				if (plateType == PlateType.Gusset) {
					// Example: W1 200, H1 150, W2 50, H2 30, thickness 9. Area 30000, diffSize
					// 150, diffArea 120×150 = 18000, baseArea 30000 − 9000 = 21000, result 189000,
					// so the weight is 1.89 × BasicWeight.
					area = Width1 * Height1;
					diffSize = Width1 - Width2;
					diffArea = (Height1 - Height2) * diffSize;
					baseArea = area - diffArea * 0.5;
					result = Thickness * baseArea;
				} else if (plateType == PlateType.RibRectangle) {
					totalArea = Width1 * Height1;
					result = Thickness * totalArea;
				} else if (plateType == PlateType.RibTriangle) {
					// With the same sizes: 30000 − 1500 = 28500, halved to 14250, times 9 gives
					// 128250, so the weight is 1.2825 × BasicWeight.
					totalArea = Width1 * Height1;
					deleteArea = Width2 * Height2;
					diffArea = totalArea - deleteArea;
					baseArea = diffArea * 0.5;
					result = Thickness * baseArea;
				}
				return BasicWeight * result / 100000d;
			}
		}

		/// <summary>
		/// 階が属する基準の階からの天端間隔[mm]を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public double Interval
		{
			// When Vector is not parallel to the Z axis (angle neither near 0 nor near 180
			// degrees), the plate's height is its top: IntervalFromTop. When Vector is vertical,
			// the Z of the arrangement point relative to BaseFloorName is used instead. For
			// example, Vector (1,0,0) is 90 degrees from Z, so the highest point is measured.
			get
			{
				double result;
				Math.Point vertical = Math.Point.ZVector;
				double angle = Math.Point.Angle(Vector, vertical);
				if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180d)) {
					result = IntervalFromTop;
					GC.KeepAlive(this);
					return result;
				} else {
					result = FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
					GC.KeepAlive(this);
					return result;
				}
			}
			// Backup is taken before the branch. A non-vertical Vector delegates to
			// IntervalFromTop, which takes its own Backup. A vertical Vector shifts basePoint.Z by
			// the gap between the requested and current value; every derived point is built from
			// basePoint, so all of them move by the same Z.
			set
			{
				Backup();
				Math.Point vertical = Math.Point.ZVector;
				double angle = Math.Point.Angle(Vector, vertical);
				if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180d)) {
					IntervalFromTop = value;
					return;
				}
				double offsetZ = value - Interval;
				basePoint.Z = basePoint.Z + offsetZ;
			}
		}

		/// <summary>
		/// 階が属する基準の階からの天端間隔[mm]を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public double IntervalFromTop
		{
			// Scans PointArray for the highest Z and converts it into a height above BaseFloorName
			// through FloorHeightSetting. PointArray always holds at least four points, so index 0
			// exists.
			get
			{
				Math.Point topPoint = PointArray[0];
				foreach (Math.Point point in PointArray) {
					if (topPoint.Z < point.Z) {
						topPoint = point;
					}
				}
				double result = FloorHeightSetting.GetReviceHeightFromFloor(topPoint.Z, BaseFloorName);
				GC.KeepAlive(this);
				return result;
			}
			// The value is rounded, then the gap to the current top height is added to
			// basePoint.Z. For example, a current top of 2950 and a value of 3000 raise basePoint,
			// and with it every corner, by 50.
			set
			{
				value = Calc.RoundEntity(value);
				Backup();
				double offsetZ = value - IntervalFromTop;
				basePoint.Z = basePoint.Z + offsetZ;
			}
		}

		/// <summary>
		/// 階が属する基準の階からの下端間隔[mm]を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public double IntervalFromBottom
		{
			// Same scan as IntervalFromTop but keeping the lowest Z, so for a plate with Normal
			// along Z this is the lower face.
			get
			{
				Math.Point bottomPoint = PointArray[0];
				foreach (Math.Point point in PointArray) {
					if (bottomPoint.Z > point.Z) {
						bottomPoint = point;
					}
				}
				double result = FloorHeightSetting.GetReviceHeightFromFloor(bottomPoint.Z, BaseFloorName);
				GC.KeepAlive(this);
				return result;
			}
			// Moves the whole plate vertically by the gap to the current bottom height. Thickness
			// and sizes are unchanged, so the top moves by the same amount.
			set
			{
				value = Calc.RoundEntity(value);
				Backup();
				double offsetZ = value - IntervalFromBottom;
				basePoint.Z = basePoint.Z + offsetZ;
			}
		}

		/// <summary>
		/// 板が属する基準の階の名前を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public virtual string BaseFloorName
		{
			// When no name is stored, the floor is looked up from BasePoint.Z on every read and is
			// not cached. Moving the plate can therefore change the reported floor until a name is
			// set.
			get
			{
				string result = baseFloorName;
				if (string.IsNullOrEmpty(result)) {
					Math.Point basePoint = BasePoint;
					double reviceHeight = 0;
					FloorHeightSetting.GetReviceHeight(basePoint.Z, ref result, ref reviceHeight);
				}
				GC.KeepAlive(this);
				return result;
			}
			// Storing null or an empty string brings back the Z-based lookup in the getter.
			set
			{
				if (baseFloorName == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				baseFloorName = value;
			}
		}

		/// <summary>
		/// 配置点の種別ＩＤを取得・設定します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public int ArrangeBaseID
		{
			get
			{
				return arrangeBaseID;
			}
			// The id only selects which corner BasePoint reports and anchors. Changing it does not
			// move basePoint.
			set
			{
				if (arrangeBaseID != value) {
					Backup();
					arrangeBaseID = value;
				}
			}
		}

		/// <summary>
		/// 部材の作図上の配置上の基準位置を取得・設定します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public override Math.Point BasePoint
		{
			// ArrangeBaseID picks a corner. For RibRectangle, 0–3 are the lower right-top,
			// left-top, left-bottom and right-bottom corners and 4–7 the matching upper corners.
			// Other types use only 0–2 (right-top, left-top, right-bottom) and 3–5 on the upper
			// face. Any other id falls through to CenterPointOfLower.
			get
			{
				if (Type == PlateType.RibRectangle) {
					switch (ArrangeBaseID) {
						case 0:
							return RightTopPointOfLower;
						case 1:
							return LeftTopPointOfLower;
						case 2:
							return LeftBottomPointOfLower;
						case 3:
							return RightBottomPointOfLower;
						case 4:
							return RightTopPointOfUpper;
						case 5:
							return LeftTopPointOfUpper;
						case 6:
							return LeftBottomPointOfUpper;
						case 7:
							return RightBottomPointOfUpper;
					}
				} else {
					switch (ArrangeBaseID) {
						case 0:
							return RightTopPointOfLower;
						case 1:
							return LeftTopPointOfLower;
						case 2:
							return RightBottomPointOfLower;
						case 3:
							return RightTopPointOfUpper;
						case 4:
							return LeftTopPointOfUpper;
						case 5:
							return RightBottomPointOfUpper;
					}
				}
				return CenterPointOfLower;
			}

			// Each case subtracts the chosen corner's offset from the lower centre, so that the
			// corner lands on value. Example: ArrangeBaseID 1, W1 200, H1 100: LeftTopPointOfLower
			// − CenterPointOfLower is −Vector*100 + YVector*50, so basePoint = value + Vector*100
			// − YVector*50. Both terms of each offset move with basePoint, so the offset depends
			// only on sizes and directions.
			set
			{
				if (BasePoint == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				if (Type == PlateType.RibRectangle) {
					switch (ArrangeBaseID) {
						case 0:
							basePoint = value - (RightTopPointOfLower - CenterPointOfLower);
							break;
						case 1:
							basePoint = value - (LeftTopPointOfLower - CenterPointOfLower);
							break;
						case 2:
							basePoint = value - (LeftBottomPointOfLower - CenterPointOfLower);
							break;
						case 3:
							basePoint = value - (RightBottomPointOfLower - CenterPointOfLower);
							break;
						case 4:
							basePoint = value - (RightTopPointOfUpper - CenterPointOfLower);
							break;
						case 5:
							basePoint = value - (LeftTopPointOfUpper - CenterPointOfLower);
							break;
						case 6:
							basePoint = value - (LeftBottomPointOfUpper - CenterPointOfLower);
							break;
						case 7:
							basePoint = value - (RightBottomPointOfUpper - CenterPointOfLower);
							break;
					}
				} else {
					switch (ArrangeBaseID) {
						case 0:
							basePoint = value - (RightTopPointOfLower - CenterPointOfLower);
							break;
						case 1:
							basePoint = value - (LeftTopPointOfLower - CenterPointOfLower);
							break;
						case 2:
							basePoint = value - (RightBottomPointOfLower - CenterPointOfLower);
							break;
						case 3:
							basePoint = value - (RightTopPointOfUpper - CenterPointOfLower);
							break;
						case 4:
							basePoint = value - (LeftTopPointOfUpper - CenterPointOfLower);
							break;
						case 5:
							basePoint = value - (RightBottomPointOfUpper - CenterPointOfLower);
							break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 基本形状を表わす点の配列を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public PointArray PointArray
		{
			// Collects the corners used by the top and bottom scans: four corners every type has,
			// the left-bottom pair for Gusset and RibRectangle, the right-top pair for
			// RibRectangle, and the lower cut points for Gusset and RibTriangle. For Gusset those
			// cut points both equal RightTopPointOfLower.
			get
			{
				PointArray pointArray = new PointArray();
				pointArray.Add(LeftTopPointOfLower);
				pointArray.Add(RightBottomPointOfLower);
				pointArray.Add(LeftTopPointOfUpper);
				pointArray.Add(RightBottomPointOfUpper);
				if (Type == PlateType.Gusset || Type == PlateType.RibRectangle) {
					pointArray.Add(LeftBottomPointOfLower);
					pointArray.Add(LeftBottomPointOfUpper);
				}
				if (Type == PlateType.RibRectangle) {
					pointArray.Add(RightTopPointOfLower);
					pointArray.Add(RightTopPointOfUpper);
				}
				if (Type == PlateType.Gusset || Type == PlateType.RibTriangle) {
					pointArray.Add(TopPointOfPassLower);
					pointArray.Add(RightPointOfPassLower);
				}
				GC.KeepAlive(this);
				return pointArray;
			}
		}

		/// <summary>
		/// 中心の位置を取得・設定します。
		/// </summary>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public Math.Point CenterPoint
		{
			// The centre at mid-thickness is basePoint plus half the thickness along Normal. For
			// example, basePoint (0,0,0), Normal (0,0,1) and Thickness 12 give (0,0,6).
			get
			{
				Math.Point offsetPoint = Normal * (Thickness / 2);
				Math.Point result = basePoint + offsetPoint;
				GC.KeepAlive(this);
				return result;
			}
			// Inverse of the getter, with no Backup of its own. Reverse calls Backup before it
			// uses this setter.
			set
			{
				Math.Point offsetPoint = Normal * (Thickness / 2);
				basePoint = value - offsetPoint;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// [下]中心の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point CenterPointOfLower
		{
			// Returns the raw field, which is the anchor every other point is built from.
			get
			{
				return basePoint;
			}
		}

		/// <summary>
		/// [下]左の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftPointOfLower
		{
			get
			{
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint - widthVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]右の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightPointOfLower
		{
			get
			{
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint + widthVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point TopPointOfLower
		{
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point result = basePoint + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point BottomPointOfLower
		{
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point result = basePoint - heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]左上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftTopPointOfLower
		{
			// Lower corners are basePoint ± Vector*W1/2 ± YVector*H1/2. For example, W1 200 and H1
			// 100 with Vector +X, YVector +Y and basePoint at the origin give LeftTop (−100, 50).
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint - widthVector + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]左下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftBottomPointOfLower
		{
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint - widthVector - heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]右上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightTopPointOfLower
		{
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint + widthVector + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]右下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightBottomPointOfLower
		{
			get
			{
				Math.Point heightVector = YVector * (Height1 / 2);
				Math.Point widthVector = Vector * (Width1 / 2);
				Math.Point result = basePoint + widthVector - heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]角の上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point TopPointOfPassLower
		{
			// Only RibTriangle cuts the right-top corner, and this point lies Width2 back along
			// the top edge from RightTopPointOfLower. For other types it falls onto that corner,
			// so shared code such as CreateTrackers can use it for every type. Example: RightTop
			// (100,50) and Width2 30 give (70,50).
			get
			{
				if (Type != PlateType.RibTriangle) {
					return RightTopPointOfLower;
				}
				Math.Point widthVector = Vector * Width2;
				Math.Point result = RightTopPointOfLower - widthVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]角の右の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightPointOfPassLower
		{
			// For RibTriangle this point lies Height2 down the right edge from
			// RightTopPointOfLower; for other types it is that corner. Example: RightTop (100,50)
			// and Height2 20 give (100,30). Together with TopPointOfPassLower it bounds the cut
			// edge of the triangle rib.
			get
			{
				if (Type != PlateType.RibTriangle) {
					return RightTopPointOfLower;
				}
				Math.Point heightVector = YVector * Height2;
				Math.Point result = RightTopPointOfLower - heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]角の左の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftPointOfPassLower
		{
			// Gusset cuts the left-bottom corner. This point is Height2 below LeftTopPointOfLower,
			// so Height2 is what remains of the left edge. Other types fall back to
			// LeftBottomPointOfLower.
			get
			{
				if (Type != PlateType.Gusset) {
					return LeftBottomPointOfLower;
				}
				Math.Point heightVector = YVector * Height2;
				Math.Point result = LeftTopPointOfLower - heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [下]角の下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point BottomPointOfPassLower
		{
			// For Gusset this point is Width2 left of RightBottomPointOfLower, so Width2 is what
			// remains of the bottom edge. The legs of the cut triangle are therefore
			// Height1−Height2 and Width1−Width2, as the Weight formula assumes.
			get
			{
				if (Type != PlateType.Gusset) {
					return LeftBottomPointOfLower;
				}
				Math.Point widthVector = Vector * Width2;
				Math.Point result = RightBottomPointOfLower - widthVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]中心の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point CenterPointOfUpper
		{
			// Each upper point is its lower counterpart shifted by Normal*Thickness, so the two
			// outlines always match in shape and lie Thickness apart along Normal.
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = CenterPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]左の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = LeftPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]右の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = RightPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point TopPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = TopPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point BottomPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = BottomPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]左上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = LeftTopPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]左下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftBottomPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = LeftBottomPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]右上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightTopPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = RightTopPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]右下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightBottomPointOfUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = RightBottomPointOfLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]角の上の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point TopPointOfPassUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = TopPointOfPassLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]角の右の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point RightPointOfPassUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = RightPointOfPassLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]角の下の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point BottomPointOfPassUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = BottomPointOfPassLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// [上]角の左の位置を取得します。
		/// </summary>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public Math.Point LeftPointOfPassUpper
		{
			get
			{
				Math.Point heightVector = Normal * Thickness;
				Math.Point result = LeftPointOfPassLower + heightVector;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 板の型番を [H×W×t] の形式で取得します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public string FormatedSize
		{
			// Height comes first, then width, then thickness, joined by ×. For example, H1 150, W1
			// 200 and t 9 give "150×200×9". The doubles are turned into text by plain string
			// concatenation, which follows the current culture's number format.
			get
			{
				string formatedSize =
					Convert.ToString(
						Height1 + "×" +
						 Width1 + "×" +
						Thickness
					);
				GC.KeepAlive(this);
				return formatedSize;
			}
		}

		/// <summary>
		/// 要素の整形された JIS アイテム名を取得します。
		/// </summary>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public string FormatedItemName
		{
			// The format comes from the StaticSettings.General.NameFormatPlate setting, with
			// GetDefaultItemNameLinkText as the fallback, and is filled in from this entity by
			// GetPropertyTextByFormat.
			get
			{
				const string PropName = "StaticSettings.General.NameFormatPlate";
				string itemNameFormat = Settings.GetString(PropName, GetDefaultItemNameLinkText());
				GC.KeepAlive(this);
				return GetPropertyTextByFormat(itemNameFormat);
			}
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// プリミティブの配列を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		/// <remarks>[New_134]新規作成(2000/07/25)</remarks>
		public PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Builds one solid per type from the derived points. drawingSurface is not read, so
			// shading, bounding-box and CreatePrimitiveList callers pass null. Plate and
			// RectifyingFlux match no case and get an empty list.
			PrimitiveList list = new PrimitiveList();
			switch (type) {
				// The gusset is a polyface extruded between the lower and upper planes. Its
				// outline runs right-top (RightPointOfPassLower equals that corner for a gusset),
				// left-top, left cut point, bottom cut point, right-bottom: a rectangle with its
				// left-bottom corner cut off.
				case PlateType.Gusset:
					Primitives.PolyfaceSolid gussetPlate = new Primitives.PolyfaceSolid();
					gussetPlate.PenColor = PenColor;
					gussetPlate.PenWidth = PenWidth;
					gussetPlate.PenPattern = PenPattern;
					gussetPlate.HatchStyle = HatchStyle;
					gussetPlate.HatchPitch = HatchPitch;
					gussetPlate.HatchWidth = HatchWidth;
					gussetPlate.Paint = Paint;
					gussetPlate.CGColor = CGColor;
					gussetPlate.Point = CenterPointOfLower;
					gussetPlate.Vector = Vector;
					gussetPlate.Normal = Normal;
					gussetPlate.AddPoint(RightPointOfPassLower);
					gussetPlate.AddPoint(LeftTopPointOfLower);
					gussetPlate.AddPoint(LeftPointOfPassLower);
					// RightBottomPointOfLower − Vector*Width2 is the same point that
					// BottomPointOfPassLower returns for a gusset.
					gussetPlate.AddPoint(RightBottomPointOfLower - Vector * Width2);
					gussetPlate.AddPoint(RightBottomPointOfLower);
					gussetPlate.NotHideConnection = true;
					gussetPlate.PlaneOfUpper.Point = CenterPointOfUpper;
					gussetPlate.PlaneOfUpper.Normal = Normal;
					gussetPlate.PlaneOfLower.Point = CenterPointOfLower;
					gussetPlate.PlaneOfLower.Normal = Normal;
					list.Add(gussetPlate);
					break;
				case PlateType.RibRectangle:
					// A RibRectangle needs no corner list. The cube is described by the lower-face
					// rectangle (centre, size, Vector, Normal) and a Depth equal to the thickness.
					Primitives.Cube ribRectanglePlate = new Primitives.Cube();
					ribRectanglePlate.PenColor = PenColor;
					ribRectanglePlate.PenWidth = PenWidth;
					ribRectanglePlate.PenPattern = PenPattern;
					ribRectanglePlate.HatchStyle = HatchStyle;
					ribRectanglePlate.HatchPitch = HatchPitch;
					ribRectanglePlate.HatchWidth = HatchWidth;
					ribRectanglePlate.Paint = Paint;
					ribRectanglePlate.CGColor = CGColor;
					ribRectanglePlate.Depth = Thickness;
					ribRectanglePlate.ShapeOfLower.Height = Height1;
					ribRectanglePlate.ShapeOfLower.Width = Width1;
					ribRectanglePlate.ShapeOfLower.Normal = Normal;
					ribRectanglePlate.ShapeOfLower.Vector = Vector;
					ribRectanglePlate.ShapeOfLower.Center = CenterPointOfLower;
					list.Add(ribRectanglePlate);
					break;
				case PlateType.RibTriangle:
					// Outline: right cut point, top cut point, left-top, right-bottom. The side
					// from left-top to right-bottom is the long diagonal, and the right-top corner
					// is trimmed by Width2 and Height2.
					Primitives.PolyfaceSolid ribTrianglePlate = new Primitives.PolyfaceSolid();
					ribTrianglePlate.PenColor = PenColor;
					ribTrianglePlate.PenWidth = PenWidth;
					ribTrianglePlate.PenPattern = PenPattern;
					ribTrianglePlate.HatchStyle = HatchStyle;
					ribTrianglePlate.HatchPitch = HatchPitch;
					ribTrianglePlate.HatchWidth = HatchWidth;
					ribTrianglePlate.Paint = Paint;
					ribTrianglePlate.CGColor = CGColor;
					ribTrianglePlate.Point = CenterPointOfLower;
					ribTrianglePlate.Vector = Vector;
					ribTrianglePlate.Normal = Normal;
					ribTrianglePlate.AddPoint(RightPointOfPassLower);
					ribTrianglePlate.AddPoint(TopPointOfPassLower);
					ribTrianglePlate.AddPoint(LeftTopPointOfLower);
					ribTrianglePlate.AddPoint(RightBottomPointOfLower);
					ribTrianglePlate.NotHideConnection = true;
					ribTrianglePlate.PlaneOfUpper.Point = CenterPointOfUpper;
					ribTrianglePlate.PlaneOfUpper.Normal = Normal;
					ribTrianglePlate.PlaneOfLower.Point = CenterPointOfLower;
					ribTrianglePlate.PlaneOfLower.Normal = Normal;
					list.Add(ribTrianglePlate);
					break;
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// デフォルトのアイテム名リンクテキストを取得します。（表示用文字列）
		/// </summary>
		/// <returns>アイテム名リンクテキスト</returns>
		/// <remarks>[New_151]新規作成(2007/10/29)</remarks>
		public static string GetDefaultItemNameLinkText()
		{
			// Static and independent of instance state. FormatedItemName uses it as the fallback
			// format when the setting is absent, and the result always starts with the "PL "
			// prefix.
			return ItemNamePrefix + GetLinkText("Parts.型番", "c0");
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// エンティティのタイプマップキーを取得します。
		/// </summary>
		/// <returns>タイプマップキー</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override string EntityType
		{
			get
			{
				// Gusset and every type without its own case (Plate, RectifyingFlux) share the
				// GussetPlate key. Wherever the key is used, for example GetExpSelGroup and
				// GetExpSelItem, these types are grouped with gussets.
				switch (Type) {
					case PlateType.Gusset:
						return "General.Plate.GussetPlate";		// タイプマップキー
					case PlateType.RibRectangle:
						return "General.Plate.RibRectanglePlate";	// タイプマップキー
					case PlateType.RibTriangle:
						return "General.Plate.RibTrianglePlate";	// タイプマップキー
				}
				return "General.Plate.GussetPlate";		// タイプマップキー
			}
		}

		/// <summary>
		/// メンバーアセンブリに含めるかどうかを取得します。
		/// </summary>
		/// <returns>true の場合はメンバーアセンブリに含めます。</returns>
		/// <remarks>[ACT1.1.74]新規作成(2007/12/17)</remarks>
		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// ゾーンプロパティを作成するかどうかを取得します。
		/// </summary>
		/// <returns>true の場合はゾーンプロパティを作成します。</returns>
		/// <remarks>[ACT1.1.74]新規作成(2007/12/17)</remarks>
		public override bool EnableZoneProperty
		{
			get
			{
				return true;
			}
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// 集計データを取得します。
		/// </summary>
		/// <param name="arg">集計情報</param>
		/// <param name="aggregateFile">集計ファイル</param>
		/// <returns>集計データの配列</returns>
		/// <remarks>[ACT1.1.74]新規作成(2007/12/17)</remarks>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			// A non-null aggregate file without a "Plate" group suppresses output by returning
			// null. When no file is given, a record is always produced.
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Plate")) {
				GC.KeepAlive(this);
				return null;
			}
			AggregateDataSteel aggregateData = new AggregateDataSteel();
			AggregateData[] aggregateDataArray = { aggregateData };
			aggregateData.GroupKey = "Plate";
			aggregateData.AssortGroup = GetAggregateGroupName("Steel", "Plate");

			// The layer name stays empty when the layer id finds no layer.
			Layer layer = FindLayer(LayerID);
			string layerName = "";
			if (layer != null) {
				layerName = layer.Name;
			}
			aggregateData.Layer = layerName;
			aggregateData.Floor = BaseFloorName;
			// The size text differs per type: Gusset and RibTriangle list W1×H1×W2×H2×t and
			// RibRectangle lists W1×H1×t. Width comes first here, unlike FormatedSize. Plate and
			// RectifyingFlux leave Item and Size unset.
			switch (type) {
				case PlateType.Gusset:
					aggregateData.Item = "ガセットプレート";
					aggregateData.Size =
						Width1 + "×" +
						Height1 + "×" +
						Width2 + "×" +
						Height2 + "×" +
						Thickness;
					break;
				case PlateType.RibRectangle:
					aggregateData.Item = "リブプレート(四角)";
					aggregateData.Size =
						Width1 + "×" +
						Height1 + "×" +
						Thickness;
					break;
				case PlateType.RibTriangle:
					aggregateData.Item = "リブプレート(三角)";
					aggregateData.Size =
						Width1 + "×" +
						Height1 + "×" +
						Width2 + "×" +
						Height2 + "×" +
						Thickness;
					break;
			}
			SetAggregateCustomPropertyZoneData(arg, aggregateData);
			// The aggregated value is Weight, which is 0 for types without an area formula.
			aggregateData.Value = Weight;
			GC.KeepAlive(this);
			return aggregateDataArray;
		}

		/// <summary>
		/// エンティティのクローン（複製）を作成します。
		/// </summary>
		/// <returns>クローンしたエンティティ</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override DbEntity Clone()
		{
			// A new empty Plate is filled by Copy, so the clone carries every field that Copy
			// handles.
			Plate entity = new Plate();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// エンティティの内容をコピーします。
		/// </summary>
		/// <param name="sourceEntity">コピー元のエンティティ</param>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base data is copied first. Plate fields are copied only when the source really is a
			// Plate; otherwise they keep their current values. Fields are assigned directly, so no
			// Backup, rounding or anchoring takes place.
			base.Copy(sourceEntity);
			Plate entity = (sourceEntity as Plate);
			if (entity != null) {
				type = entity.type;
				basePoint = entity.basePoint;
				arrangeBaseID = entity.arrangeBaseID;
				baseFloorName = entity.baseFloorName;
				vector = entity.vector;
				normal = entity.normal;
				width1 = entity.width1;
				width2 = entity.width2;
				height1 = entity.height1;
				height2 = entity.height2;
				thickness = entity.thickness;
				paint = entity.paint;
				penColor = entity.penColor;
				penWidth = entity.penWidth;
				penPattern = entity.penPattern;
				hatchStyle = entity.hatchStyle;
				hatchPitch = entity.hatchPitch;
				hatchWidth = entity.hatchWidth;
				cgColor = entity.cgColor;
				basicWeight = entity.basicWeight;
			}
		}


		/// <summary>
		/// データベースからエンティティの内容を読み込みます。
		/// </summary>
		/// <param name="reader">辞書リーダー</param>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override void Read(DictionaryReader reader)
		{
			// Keys must match Write exactly. The two heights use HeightSize1 and HeightSize2, the
			// same names that GetParameter and SetParameter accept.
			base.Read(reader);
			reader.ReadEnum<PlateType>("Type", ref type);
			reader.ReadPoint("BasePoint", ref basePoint);
			reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
			reader.ReadString("BaseFloorName", ref baseFloorName);
			reader.ReadVector("Vector", ref vector);
			reader.ReadVector("Normal", ref normal);
			reader.ReadDouble("Width1", ref width1);
			reader.ReadDouble("Width2", ref width2);
			reader.ReadDouble("HeightSize1", ref height1);
			reader.ReadDouble("HeightSize2", ref height2);
			reader.ReadDouble("Thickness", ref thickness);
			reader.ReadEnum<PaintFlags>("Paint", ref paint);
			reader.ReadInt16("PenColor", ref penColor);
			reader.ReadInt16("PenWidth", ref penWidth);
			reader.ReadInt16("PenPattern", ref penPattern);
			reader.ReadInt16("HatchStyle", ref hatchStyle);
			reader.ReadSingle("HatchPitch", ref hatchPitch);
			reader.ReadInt16("HatchWidth", ref hatchWidth);
			// When the CGColor key is missing, the shading colour is taken as ARGB from the
			// palette entry of the pen colour, or set to 0 when that index is not valid.
			if (!reader.ReadUInt32("CGColor", ref cgColor)) {
				if (Colors.IsEnableIndex(penColor)) {
					cgColor = (uint)Colors[penColor].Color.ToArgb();
				} else {
					cgColor = 0;
				}
			}
			reader.ReadDouble("BasicWeight", ref basicWeight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// データベースにエンティティの内容を書き込みます。
		/// </summary>
		/// <param name="writer">辞書ライター</param>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override void Write(DictionaryWriter writer)
		{
			// Writes raw fields, not derived properties. An unset hatch pitch or zero hatch width
			// is therefore stored as-is, and the getters apply their fallbacks again after
			// reading.
			base.Write(writer);
			writer.WriteEnum<PlateType>("Type", type);
			writer.WritePoint("BasePoint", basePoint);
			writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
			writer.WriteString("BaseFloorName", baseFloorName);
			writer.WriteVector("Vector", vector);
			writer.WriteVector("Normal", normal);
			writer.WriteDouble("Width1", width1);
			writer.WriteDouble("Width2", width2);
			writer.WriteDouble("HeightSize1", height1);
			writer.WriteDouble("HeightSize2", height2);
			writer.WriteDouble("Thickness", thickness);
			writer.WriteEnum<PaintFlags>("Paint", paint);
			writer.WriteInt16("PenColor", penColor);
			writer.WriteInt16("PenWidth", penWidth);
			writer.WriteInt16("PenPattern", penPattern);
			writer.WriteInt16("HatchStyle", hatchStyle);
			writer.WriteSingle("HatchPitch", hatchPitch);
			writer.WriteInt16("HatchWidth", hatchWidth);
			writer.WriteUInt32("CGColor", cgColor);
			writer.WriteDouble("BasicWeight", basicWeight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータ属性名でパラメータの値を取得します。（任意の単位形式）
		/// </summary>
		/// <param name="name">パラメータ属性名</param>
		/// <param name="value">単位形式で変換されたパラメータの値</param>
		/// <returns>true の場合は対象のパラメータ属性名がありました。</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override bool GetParameter(string name, ref string value)
		{
			// The base class is asked first, so a name it knows never reaches the plate cases. The
			// name is reduced by StringConvert.GetParameterName before matching. Several names
			// give the same value: Width and Width1, HeightSize and HeightSize1, both ArrangeBase
			// names, and FormatedSize, OldFormatedSize, PartsItemName and 型番.
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			switch (parameterName) {
				// Point型
				case "Normal":
					value = this.Normal.ToString();
					break;
				case "Vector":
					value = this.Vector.ToString();
					break;
				case "YVector":
					value = this.YVector.ToString();
					break;
				case "PenColor":
					value = this.PenColor.ToString();
					break;
				case "PenWidth":
					value = this.PenWidth.ToString();
					break;
				case "PenPattern":
					value = this.PenPattern.ToString();
					break;
				case "HatchStyleType":
					value = this.HatchStyleType.ToString();
					break;
				case "HatchPitch":
					value = this.HatchPitch.ToString();
					break;
				case "HatchWidth":
					value = this.HatchWidth.ToString();
					break;
				case "Paint":
					value = ((PaintFlags)this.Paint).ToString();
					break;
				case "CGColor":
					value = this.CGColor.ToString();
					break;
				case "Width":
					value = this.Width1.ToString();
					break;
				case "Width1":
					value = this.Width1.ToString();
					break;
				case "Width2":
					value = this.Width2.ToString();
					break;
				case "HeightSize":
					value = this.Height1.ToString();
					break;
				case "HeightSize1":
					value = this.Height1.ToString();
					break;
				case "HeightSize2":
					value = this.Height2.ToString();
					break;
				case "Thickness":
					value = this.Thickness.ToString();
					break;
				case "BasicWeight":
					value = this.BasicWeight.ToString();
					break;
				case "Weight":
					value = this.Weight.ToString();
					break;
				// Height, TopHeight and BottomHeight are rounded with Calc.RoundEntity. The _Meter
				// forms multiply that result by 0.001, so 2950 becomes 2.95.
				case "Height":
					value = Calc.RoundEntity(this.Interval).ToString();
					break;
				case "TopHeight":
					value = Calc.RoundEntity(this.IntervalFromTop).ToString();
					break;
				case "BottomHeight":
					value = Calc.RoundEntity(this.IntervalFromBottom).ToString();
					break;
				case "Height_Meter":
					value = (Calc.RoundEntity(this.Interval) * 0.001).ToString();
					break;
				case "TopHeight_Meter":
					value = (Calc.RoundEntity(this.IntervalFromTop) * 0.001).ToString();
					break;
				case "BottomHeight_Meter":
					value = (Calc.RoundEntity(this.IntervalFromBottom) * 0.001).ToString();
					break;
				// string型
				case "BaseFloorName":
					value = BaseFloorName;
					break;
				case "名称":
					value = FormatedItemName;
					break;
				case "型番":
					value = FormatedSize;
					break;
				// Point型
				case "BasePoint":
					value = this.BasePoint.ToString();
					break;
				// int型
				case "ArrangeBaseOfGussetPlate":
					value = this.ArrangeBaseID.ToString();
					break;
				case "ArrangeBaseOfRibRectanglePlate":
					value = this.ArrangeBaseID.ToString();
					break;
				// string型
				case "OldFormatedSize":
					value = FormatedSize;
					break;
				case "FormatedSize":
					value = FormatedSize;
					break;
				case "PartsItemName":
					value = FormatedSize;
					break;
				default:
					// （ブラケットパラメータインデックス有り）
					double distanceRate = StringConvert.GetParameterBracketToDouble(name, 0);
					switch (parameterName) {
						// Point型
						case "CenterPointOfLower":
							value = this.CenterPointOfLower.ToString();
							break;
						case "CenterPointOfUpper":
							value = this.CenterPointOfUpper.ToString();
							break;
						case "LeftTopPointOfLower":
							value = this.LeftTopPointOfLower.ToString();
							break;
						case "LeftTopPointOfUpper":
							value = this.LeftTopPointOfUpper.ToString();
							break;
						case "RightBottomPointOfLower":
							value = this.RightBottomPointOfLower.ToString();
							break;
						case "RightBottomPointOfUpper":
							value = this.RightBottomPointOfUpper.ToString();
							break;
						case "OnLineLeftTop":
							value = Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftTopPointOfUpper, distanceRate).ToString();
							break;
						case "OnLineRightBottom":
							value = Math.Line.Lerp(this.RightBottomPointOfLower, this.RightBottomPointOfUpper, distanceRate).ToString();
							break;
						default:
							// The remaining point and edge names depend on Type and match the
							// names CreateSearchPoints registers for that type. For Gusset,
							// RibRectangle and RibTriangle, a name listed only for another type
							// returns false.
							if (Type == PlateType.Gusset || Type == PlateType.RibRectangle) {
								// Point型
								switch (parameterName) {
									case "RightTopPointOfLower":
										value = this.RightTopPointOfLower.ToString();
										break;
									case "RightTopPointOfUpper":
										value = this.RightTopPointOfUpper.ToString();
										break;
									case "OnLineRightOfLower":
										value = Math.Line.Lerp(this.RightBottomPointOfLower, this.RightTopPointOfLower, distanceRate).ToString();
										break;
									case "OnLineTopOfLower":
										value = Math.Line.Lerp(this.RightTopPointOfLower, this.LeftTopPointOfLower, distanceRate).ToString();
										break;
									case "OnLineRightOfUpper":
										value = Math.Line.Lerp(this.RightBottomPointOfUpper, this.RightTopPointOfUpper, distanceRate).ToString();
										break;
									case "OnLineTopOfUpper":
										value = Math.Line.Lerp(this.RightTopPointOfUpper, this.LeftTopPointOfUpper, distanceRate).ToString();
										break;
									case "OnLineRightTop":
										value = Math.Line.Lerp(this.RightTopPointOfLower, this.RightTopPointOfUpper, distanceRate).ToString();
										break;
									default:
										if (Type == PlateType.Gusset) {
											// Gusset-only names cover the cut edge between
											// LeftPointOfPass and BottomPointOfPass, the vertical
											// edges at those points, and the shortened left and
											// bottom edges next to the cut.
											switch (parameterName) {
												// Point型
												case "BottomPointOfPassLower":
													value = this.BottomPointOfPassLower.ToString();
													break;
												case "LeftPointOfPassLower":
													value = this.LeftPointOfPassLower.ToString();
													break;
												case "BottomPointOfPassUpper":
													value = this.BottomPointOfPassUpper.ToString();
													break;
												case "LeftPointOfPassUpper":
													value = this.LeftPointOfPassUpper.ToString();
													break;
												case "OnLineLeft":
													value = Math.Line.Lerp(this.LeftPointOfPassLower, this.LeftPointOfPassUpper, distanceRate).ToString();
													break;
												case "OnLineBottom":
													value = Math.Line.Lerp(this.BottomPointOfPassLower, this.BottomPointOfPassUpper, distanceRate).ToString();
													break;
												case "OnLineOfLower":
													value = Math.Line.Lerp(this.LeftPointOfPassLower, this.BottomPointOfPassLower, distanceRate).ToString();
													break;
												case "OnLineOfUpper":
													value = Math.Line.Lerp(this.LeftPointOfPassUpper, this.BottomPointOfPassUpper, distanceRate).ToString();
													break;
												case "OnLineLeftOfLower":
													value = Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftPointOfPassLower, distanceRate).ToString();
													break;
												case "OnLineBottomOfLower":
													value = Math.Line.Lerp(this.BottomPointOfPassLower, this.RightBottomPointOfLower, distanceRate).ToString();
													break;
												case "OnLineLeftOfUpper":
													value = Math.Line.Lerp(this.LeftTopPointOfUpper, this.LeftPointOfPassUpper, distanceRate).ToString();
													break;
												case "OnLineBottomOfUpper":
													value = Math.Line.Lerp(this.BottomPointOfPassUpper, this.RightBottomPointOfUpper, distanceRate).ToString();
													break;
												default:
													GC.KeepAlive(this);
													return false;
											}
										} else {
											// RibRectangle-only names cover the left-bottom corner
											// pair, its vertical edge and the full left and bottom
											// edges of both faces.
											switch (parameterName) {
												// Point型
												case "LeftBottomPointOfLower":
													value = this.LeftBottomPointOfLower.ToString();
													break;
												case "LeftBottomPointOfUpper":
													value = this.LeftBottomPointOfUpper.ToString();
													break;
												case "OnLineLeftBottom":
													value = Math.Line.Lerp(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper, distanceRate).ToString();
													break;
												case "OnLineLeftOfLower":
													value = Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftBottomPointOfLower, distanceRate).ToString();
													break;
												case "OnLineBottomOfLower":
													value = Math.Line.Lerp(this.LeftBottomPointOfLower, this.RightBottomPointOfLower, distanceRate).ToString();
													break;
												case "OnLineLeftOfUpper":
													value = Math.Line.Lerp(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper, distanceRate).ToString();
													break;
												case "OnLineBottomOfUpper":
													value = Math.Line.Lerp(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper, distanceRate).ToString();
													break;
												default:
													GC.KeepAlive(this);
													return false;
											}
										}
										break;
								}
							} else if (Type == PlateType.RibTriangle) {
								// RibTriangle names cover the two cut points on both faces, the
								// edges of the trimmed corner and the long diagonal from left-top
								// to right-bottom.
								switch (parameterName) {
									// Point型
									case "RightTopPointOfLower":
										value = this.RightTopPointOfLower.ToString();
										break;
									case "RightTopPointOfUpper":
										value = this.RightTopPointOfUpper.ToString();
										break;
									case "TopPointOfPassLower":
										value = this.TopPointOfPassLower.ToString();
										break;
									case "RightPointOfPassLower":
										value = this.RightPointOfPassLower.ToString();
										break;
									case "TopPointOfPassUpper":
										value = this.TopPointOfPassUpper.ToString();
										break;
									case "RightPointOfPassUpper":
										value = this.RightPointOfPassUpper.ToString();
										break;
									case "OnLineRightOfLower":
										value = Math.Line.Lerp(this.RightBottomPointOfLower, this.RightPointOfPassLower, distanceRate).ToString();
										break;
									case "OnLineTopOfLower":
										value = Math.Line.Lerp(this.TopPointOfPassLower, this.LeftTopPointOfLower, distanceRate).ToString();
										break;
									case "OnLineRightOfUpper":
										value = Math.Line.Lerp(this.RightBottomPointOfUpper, this.RightPointOfPassUpper, distanceRate).ToString();
										break;
									case "OnLineTopOfUpper":
										value = Math.Line.Lerp(this.TopPointOfPassUpper, this.LeftTopPointOfUpper, distanceRate).ToString();
										break;
									case "OnLineTop":
										value = Math.Line.Lerp(this.TopPointOfPassLower, this.TopPointOfPassUpper, distanceRate).ToString();
										break;
									case "OnLineRight":
										value = Math.Line.Lerp(this.RightPointOfPassLower, this.RightPointOfPassUpper, distanceRate).ToString();
										break;
									case "OnLineOfLower":
										value = Math.Line.Lerp(this.RightPointOfPassLower, this.TopPointOfPassLower, distanceRate).ToString();
										break;
									case "OnLineOfUpper":
										value = Math.Line.Lerp(this.RightPointOfPassUpper, this.TopPointOfPassUpper, distanceRate).ToString();
										break;
									case "OnLineCenterOfLower":
										value = Math.Line.Lerp(this.LeftTopPointOfLower, this.RightBottomPointOfLower, distanceRate).ToString();
										break;
									case "OnLineCenterOfUpper":
										value = Math.Line.Lerp(this.LeftTopPointOfUpper, this.RightBottomPointOfUpper, distanceRate).ToString();
										break;
									default:
										GC.KeepAlive(this);
										return false;
								}
							}
							break;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// パラメータ属性名でパラメータの値を設定します。（任意の単位形式）
		/// </summary>
		/// <param name="name">パラメータ属性名</param>
		/// <param name="value">単位形式のパラメータの値</param>
		/// <returns>true の場合は対象のパラメータ属性名がありました。</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override bool SetParameter(string name, string value)
		{
			// Assigns through the public properties, so each value gets that property's rounding,
			// Backup and arrangement-point handling. Names are compared exactly as given. Height
			// goes through Interval, whose meaning depends on whether Vector is vertical.
			if (base.SetParameter(name, value)) {
				return true;
			}

			// Point型
			if (name == "Vector") {
				Math.Point vector = Math.Point.Parse(value);
				Vector = vector;
			} else if (name == "Normal") {
				Math.Point normal = Math.Point.Parse(value);
				Normal = normal;
			} else if (name == "PenColor") {
				PenColor = StringConvert.ToInt16(value);
			} else if (name == "PenWidth") {
				PenWidth = StringConvert.ToInt16(value);
			} else if (name == "PenPattern") {
				PenPattern = StringConvert.ToInt16(value);
			} else if (name == "HatchStyleType") {
				HatchStyleType = StringConvert.ToInt16(value);
			} else if (name == "HatchPitch") {
				HatchPitch = StringConvert.ToSingle(value);
			} else if (name == "HatchWidth") {
				HatchWidth = StringConvert.ToInt16(value);
			} else if (name == "Paint") {
				Paint = StringConvert.ToEnum<PaintFlags>(value);
			} else if (name == "CGColor") {
				CGColor = StringConvert.ToUInt32(value);
			} else if (name == "Width") {
				Width1 = StringConvert.ToDouble(value);
			} else if (name == "Width1") {
				Width1 = StringConvert.ToDouble(value);
			} else if (name == "Width2") {
				Width2 = StringConvert.ToDouble(value);
			} else if (name == "HeightSize") {
				Height1 = StringConvert.ToDouble(value);
			} else if (name == "HeightSize1") {
				Height1 = StringConvert.ToDouble(value);
			} else if (name == "HeightSize2") {
				Height2 = StringConvert.ToDouble(value);
			} else if (name == "Thickness") {
				Thickness = StringConvert.ToDouble(value);
			} else if (name == "BasicWeight") {
				BasicWeight = StringConvert.ToDouble(value);
			} else if (name == "Height") {
				Interval = StringConvert.ToDouble(value);
			} else if (name == "TopHeight") {
				IntervalFromTop = StringConvert.ToDouble(value);
			} else if (name == "BottomHeight") {
				IntervalFromBottom = StringConvert.ToDouble(value);
			} else if (name == "BaseFloorName") {
				BaseFloorName = value;
			} else if (name == "BasePoint") {
				Math.Point basePoint = Math.Point.Parse(value);
				BasePoint = basePoint;
			} else if (name == "ArrangeBaseOfGussetPlate") {
				ArrangeBaseID = StringConvert.ToInt32(value);
			} else if (name == "ArrangeBaseOfRibRectanglePlate") {
				ArrangeBaseID = StringConvert.ToInt32(value);
			} else {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// プロパティの値が範囲内かどうかをチェックします。
		/// </summary>
		/// <param name="errs">エラーメッセージを格納する StringCollection を指定します。</param>
		/// <returns>プロパティ値が範囲内なら true を、範囲外なら false を返します。</returns>
		/// <remarks>[New_100]新規作成(2005/1/13)</remarks>
		public override bool CheckParameters(StringCollection errs)
		{
			// Collects every failing rule instead of stopping at the first one, and errs may be
			// null when only the verdict is needed. Width1 and Height1 need at least 0.02 and
			// Thickness at least 0.01.
			bool isSuccess = true;
			if (Width1 < 0.02) {
				isSuccess = false;
				if (errs != null) {
					if (Type != PlateType.RibRectangle) {
						errs.Add("横1に0以下の数値は指定できません");
					} else {
						errs.Add("横に0以下の数値は指定できません");
					}
				}
			}
			if (Height1 < 0.02) {
				isSuccess = false;
				if (errs != null) {
					if (Type != PlateType.RibRectangle) {
						errs.Add("縦1に0以下の数値は指定できません");
					} else {
						errs.Add("縦に0以下の数値は指定できません");
					}
				}
			}
			if (Thickness < 0.01) {
				isSuccess = false;
				if (errs != null) {
					errs.Add("厚みに0以下の数値は指定できません");
				}
			}
			// Every type except RibRectangle, including Plate and RectifyingFlux, must keep Width1
			// at least 0.01 above Width2 and Height1 at least 0.01 above Height2, with both second
			// sizes at least 0.01. For example, Width1 100 and Width2 99.995 fail, because 100 <
			// 100.005.
			if (Type != PlateType.RibRectangle) {
				if (Width1 < Width2 + 0.01) {
					isSuccess = false;
					if (errs != null) {
						errs.Add("横1と横2の関係は、横1が横2以上である必要があります");
					}
				}
				if (Height1 < Height2 + 0.01) {
					isSuccess = false;
					if (errs != null) {
						errs.Add("縦1と縦2の関係は、縦1が縦2以上である必要があります");
					}
				}
				if (Width2 < 0.01) {
					isSuccess = false;
					if (errs != null) {
						errs.Add("横2に0以下の数値は指定できません");
					}
				}
				if (Height2 < 0.01) {
					isSuccess = false;
					if (errs != null) {
						errs.Add("縦2に0以下の数値は指定できません");
					}
				}
			}
			GC.KeepAlive(this);
			return isSuccess;
		}

		/// <summary>
		/// パラメータリンクを取得するパラメータ名のリストを取得します。（任意の単位形式）
		/// </summary>
		/// <returns>パラメータ名（任意の単位形式）の StringCollection を返します。</returns>
		/// <remarks>[New_100]新規作成(2005/1/13)</remarks>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Appends the linkable plate parameters to the base list. GetPropertyIDs below adds
			// the same names plus Geometry.BasePoint.
			StringCollection paramNames = base.GetParameterNamesOfParameterLink();
			paramNames.Add("Design.PenColor");
			paramNames.Add("Design.PenWidth");
			paramNames.Add("Design.PenPattern");
			paramNames.Add("Design.HatchStyleType");
			paramNames.Add("Design.HatchPitch");
			paramNames.Add("Design.HatchWidth");
			paramNames.Add("Design.Paint");
			paramNames.Add("Design.CGColor");
			paramNames.Add("Route.Width");
			paramNames.Add("Route.Width1");
			paramNames.Add("Route.Width2");
			paramNames.Add("Route.HeightSize");
			paramNames.Add("Route.HeightSize1");
			paramNames.Add("Route.HeightSize2");
			paramNames.Add("Route.Thickness");
			paramNames.Add("Route.BasicWeight");
			paramNames.Add("Route.Weight");
			paramNames.Add("Route.TopHeight");
			paramNames.Add("Route.BottomHeight");
			paramNames.Add("Route.BaseFloorName");
			paramNames.Add("Geometry.ArrangeBaseOfGussetPlate");
			paramNames.Add("Geometry.ArrangeBaseOfRibRectanglePlate");
			GC.KeepAlive(this);
			return paramNames;
		}

		/// <summary>
		/// プロパティ値に関連するパラメータリンクのIDリストを取得します。（任意の単位形式）
		/// </summary>
		/// <param name="arg">プロパティ用IDリスト取得のための引数</param>
		/// <returns>プロパティ値に関連するパラメータリンクのIDリスト</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ids = base.GetPropertyIDs(arg);
			ids.Add("Design.PenColor");
			ids.Add("Design.PenWidth");
			ids.Add("Design.PenPattern");
			ids.Add("Design.HatchStyleType");
			ids.Add("Design.HatchPitch");
			ids.Add("Design.HatchWidth");
			ids.Add("Design.Paint");
			ids.Add("Design.CGColor");
			ids.Add("Route.Width");
			ids.Add("Route.Width1");
			ids.Add("Route.Width2");
			ids.Add("Route.HeightSize");
			ids.Add("Route.HeightSize1");
			ids.Add("Route.HeightSize2");
			ids.Add("Route.Thickness");
			ids.Add("Route.BasicWeight");
			ids.Add("Route.Weight");
			ids.Add("Route.TopHeight");
			ids.Add("Route.BottomHeight");
			ids.Add("Route.BaseFloorName");
			ids.Add("Geometry.ArrangeBaseOfGussetPlate");
			ids.Add("Geometry.ArrangeBaseOfRibRectanglePlate");
			ids.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return ids;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// 描画用エンティティを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <remarks>新規作成(2005/8/4)</remarks>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// Returns null when the base class creates no draw entity. In check mode, one colour
			// chosen from BasePoint replaces every primitive's pen. In drawings comparison,
			// primitives with Normal paint switch to EraseDraw. The default Color is used only
			// after CheckMode has replaced it.
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) {
				return null;
			}
			System.Drawing.Color penColor = new System.Drawing.Color(); // 確認モードで使うチェック色
			if (CheckMode) {
				Math.Point point = BasePoint;
				penColor = GetDisplayCheckColor(point);
			}
			foreach (Primitive primitive in GetPrimitives(drawingSurface)) {
				if (DrawingsComparison && primitive.Paint == PaintFlags.Normal) {
					primitive.Paint = PaintFlags.EraseDraw;
				}
				if (CheckMode) {
					primitive.SetPenColor(penColor);
				}
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// 見つけ点・線を作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>見つけ点・線</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Registers snap points and edge lines under the names that GetParameter resolves, so
			// MeasureMove can read a snapped point back through GetParameter. Plate and
			// RectifyingFlux get only the six shared points and two shared edge lines.
			SearchPoints searchPoints = new SearchPoints();
			searchPoints.AddPoint("CenterPointOfLower", CenterPointOfLower, drawingSurface);
			searchPoints.AddPoint("CenterPointOfUpper", CenterPointOfUpper, drawingSurface);
			searchPoints.AddPoint("LeftTopPointOfLower", LeftTopPointOfLower, drawingSurface);
			searchPoints.AddPoint("LeftTopPointOfUpper", LeftTopPointOfUpper, drawingSurface);
			searchPoints.AddPoint("RightBottomPointOfLower", RightBottomPointOfLower, drawingSurface);
			searchPoints.AddPoint("RightBottomPointOfUpper", RightBottomPointOfUpper, drawingSurface);
			if (Type == PlateType.Gusset || Type == PlateType.RibRectangle) {
				searchPoints.AddPoint("RightTopPointOfLower", RightTopPointOfLower, drawingSurface);
				searchPoints.AddPoint("RightTopPointOfUpper", RightTopPointOfUpper, drawingSurface);
				if (Type == PlateType.Gusset) {
					searchPoints.AddPoint("BottomPointOfPassLower", BottomPointOfPassLower, drawingSurface);
					searchPoints.AddPoint("LeftPointOfPassLower", LeftPointOfPassLower, drawingSurface);
					searchPoints.AddPoint("BottomPointOfPassUpper", BottomPointOfPassUpper, drawingSurface);
					searchPoints.AddPoint("LeftPointOfPassUpper", LeftPointOfPassUpper, drawingSurface);
				} else {
					searchPoints.AddPoint("LeftBottomPointOfLower", LeftBottomPointOfLower, drawingSurface);
					searchPoints.AddPoint("LeftBottomPointOfUpper", LeftBottomPointOfUpper, drawingSurface);
				}
			} else if (Type == PlateType.RibTriangle) {
				searchPoints.AddPoint("TopPointOfPassLower", TopPointOfPassLower, drawingSurface);
				searchPoints.AddPoint("RightPointOfPassLower", RightPointOfPassLower, drawingSurface);
				searchPoints.AddPoint("TopPointOfPassUpper", TopPointOfPassUpper, drawingSurface);
				searchPoints.AddPoint("RightPointOfPassUpper", RightPointOfPassUpper, drawingSurface);
			}
			// The two vertical edges through LeftTop and RightBottom exist for every type. The
			// edge lines that follow are chosen by Type, like the points above.
			searchPoints.AddOnLine("OnLineLeftTop", new Math.Line(LeftTopPointOfLower, LeftTopPointOfUpper), drawingSurface);
			searchPoints.AddOnLine("OnLineRightBottom", new Math.Line(RightBottomPointOfLower, RightBottomPointOfUpper), drawingSurface);
			if (Type == PlateType.Gusset || Type == PlateType.RibRectangle) {
				searchPoints.AddOnLine("OnLineRightTop", new Math.Line(RightTopPointOfLower, RightTopPointOfUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineRightOfLower", new Math.Line(RightBottomPointOfLower, RightTopPointOfLower), drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfLower", new Math.Line(RightTopPointOfLower, LeftTopPointOfLower), drawingSurface);
				searchPoints.AddOnLine("OnLineRightOfUpper", new Math.Line(RightBottomPointOfUpper, RightTopPointOfUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfUpper", new Math.Line(RightTopPointOfUpper, LeftTopPointOfUpper), drawingSurface);
				if (Type == PlateType.Gusset) {
					searchPoints.AddOnLine("OnLineLeft", new Math.Line(LeftPointOfPassLower, LeftPointOfPassUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineBottom", new Math.Line(BottomPointOfPassLower, BottomPointOfPassUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineOfLower", new Math.Line(LeftPointOfPassLower, BottomPointOfPassLower), drawingSurface);
					searchPoints.AddOnLine("OnLineOfUpper", new Math.Line(LeftPointOfPassUpper, BottomPointOfPassUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineLeftOfLower", new Math.Line(LeftTopPointOfLower, LeftPointOfPassLower), drawingSurface);
					searchPoints.AddOnLine("OnLineBottomOfLower", new Math.Line(BottomPointOfPassLower, RightBottomPointOfLower), drawingSurface);
					searchPoints.AddOnLine("OnLineLeftOfUpper", new Math.Line(LeftTopPointOfUpper, LeftPointOfPassUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineBottomOfUpper", new Math.Line(BottomPointOfPassUpper, RightBottomPointOfUpper), drawingSurface);
				} else {
					searchPoints.AddOnLine("OnLineLeftBottom", new Math.Line(LeftBottomPointOfLower, LeftBottomPointOfUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineLeftOfLower", new Math.Line(LeftTopPointOfLower, LeftBottomPointOfLower), drawingSurface);
					searchPoints.AddOnLine("OnLineBottomOfLower", new Math.Line(LeftBottomPointOfLower, RightBottomPointOfLower), drawingSurface);
					searchPoints.AddOnLine("OnLineLeftOfUpper", new Math.Line(LeftTopPointOfUpper, LeftBottomPointOfUpper), drawingSurface);
					searchPoints.AddOnLine("OnLineBottomOfUpper", new Math.Line(LeftBottomPointOfUpper, RightBottomPointOfUpper), drawingSurface);
				}
			} else if (Type == PlateType.RibTriangle) {
				searchPoints.AddOnLine("OnLineRightOfLower", new Math.Line(RightBottomPointOfLower, RightPointOfPassLower), drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfLower", new Math.Line(TopPointOfPassLower, LeftTopPointOfLower), drawingSurface);
				searchPoints.AddOnLine("OnLineRightOfUpper", new Math.Line(RightBottomPointOfUpper, RightPointOfPassUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfUpper", new Math.Line(TopPointOfPassUpper, LeftTopPointOfUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineTop", new Math.Line(TopPointOfPassLower, TopPointOfPassUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineRight", new Math.Line(RightPointOfPassLower, RightPointOfPassUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineOfLower", new Math.Line(RightPointOfPassLower, TopPointOfPassLower), drawingSurface);
				searchPoints.AddOnLine("OnLineOfUpper", new Math.Line(RightPointOfPassUpper, TopPointOfPassUpper), drawingSurface);
				searchPoints.AddOnLine("OnLineCenterOfLower", new Math.Line(LeftTopPointOfLower, RightBottomPointOfLower), drawingSurface);
				searchPoints.AddOnLine("OnLineCenterOfUpper", new Math.Line(LeftTopPointOfUpper, RightBottomPointOfUpper), drawingSurface);
			}
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>トラッカー</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Tracker names are the ModifyOnAxis cases they drive. A gusset gets a handle at the
			// middle of its cut edge; a triangle rib gets one there and one on the diagonal. Each
			// handle moves along its edge direction turned 90 degrees about Normal, that is,
			// perpendicular to that edge within the plate.
			Trackers trackers = new Trackers();
			if (Type == PlateType.Gusset) {
				Math.Point passCenterPoint = (LeftPointOfPassLower + BottomPointOfPassLower) * 0.5;
				Math.Point passCenterPointVector = new Math.Line(BottomPointOfPassLower, LeftPointOfPassLower).Vector;
				passCenterPointVector.RotateV(Normal, 90);
				Tracker passCenterPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "PassCenterPointOfLower", passCenterPoint, passCenterPoint, passCenterPointVector);
				trackers.Add(passCenterPointOfLower);
			} else if (Type == PlateType.RibTriangle) {
				Math.Point passCenterPoint = (RightPointOfPassLower + TopPointOfPassLower) * 0.5;
				Math.Point passCenterPointVector = new Math.Line(TopPointOfPassLower, RightPointOfPassLower).Vector;
				passCenterPointVector.RotateV(Normal, 90);
				Tracker passCenterPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "PassCenterPointOfLower", passCenterPoint, passCenterPoint, passCenterPointVector);
				trackers.Add(passCenterPointOfLower);

				Math.Point centerPoint = CenterPointOfLower;
				Math.Point centerPointVector = new Math.Line(RightBottomPointOfLower, LeftTopPointOfLower).Vector;
				centerPointVector.RotateV(Normal, 90);
				Tracker centerPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPoint, centerPoint, centerPointVector);
				trackers.Add(centerPointOfLower);
			}
			// The right and top handles sit at the middle of the uncut part of those edges. Where
			// a side has no cut, the cut point equals the corner, and the handle sits at the
			// middle of the full edge. Example: RibTriangle with RightTop (100,50), RightBottom
			// (100,−50) and Height2 20 gives RightPass (100,30) and a handle at (100,−10).
			Math.Point rightCenterPoint = (RightPointOfPassLower + RightBottomPointOfLower) * 0.5;
			Math.Point rightCenterPointVector = Vector;
			Tracker rightPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "RightPointOfLower", rightCenterPoint, rightCenterPoint, rightCenterPointVector);
			trackers.Add(rightPointOfLower);
			Math.Point topCenterPoint = (LeftTopPointOfLower + TopPointOfPassLower) * 0.5;
			Math.Point topCenterPointVector = YVector;
			Tracker topPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "TopPointOfLower", topCenterPoint, topCenterPoint, topCenterPointVector);
			trackers.Add(topPointOfLower);
			// A triangle rib has only the diagonal in place of left and bottom edges, so these two
			// handles are skipped for it.
			if (Type != PlateType.RibTriangle) {
				Math.Point leftCenterPoint = (LeftTopPointOfLower + LeftPointOfPassLower) * 0.5;
				Math.Point leftCenterPointVecotr = -Vector;
				Tracker leftPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LeftPointOfLower", leftCenterPoint, leftCenterPoint, leftCenterPointVecotr);
				trackers.Add(leftPointOfLower);
				Math.Point bottomCenterPoint = (RightBottomPointOfLower + BottomPointOfPassLower) * 0.5;
				Math.Point bottomCenterPointVector = -YVector;
				Tracker bottomPointOfLower = CreateModifyNoMenuOnAxisTracker(drawingSurface, "BottomPointOfLower", bottomCenterPoint, bottomCenterPoint, bottomCenterPointVector);
				trackers.Add(bottomPointOfLower);
			}
			// Rotate and move handles are added only when the base class creates them, and both
			// are marked SecondaryOperation.
			Math.Point angleVecotr = Vector;
			Math.Point angleNormal = Normal;
			Math.Point angleOrigin = BasePoint;
			Tracker rotateTracker = CreateRotateTracker(drawingSurface, angleOrigin, GetRotateTrackerAngle(angleNormal, angleVecotr, null));
			if (rotateTracker != null) {
				rotateTracker.Mode = TrackerMode.SecondaryOperation;
				trackers.Add(rotateTracker);
			}
			Math.Point basePoint = BasePoint;
			Tracker moveTracker = CreateMoveTracker(drawingSurface, basePoint);
			if (moveTracker != null) {
				moveTracker.Mode = TrackerMode.SecondaryOperation;
				trackers.Add(moveTracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 隠線用図形要素を作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="gap">隠線表示のときの視線方向のオフセット距離</param>
		/// <returns>隠線用図形要素</returns>
		/// <remarks>新規作成(2007/5/20)</remarks>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Uses the same primitives as drawing but without the check-mode and comparison
			// overrides.
			HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null) {
				return null;
			}
			foreach (Primitive primitive in GetPrimitives(drawingSurface)) {
				primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		/// <summary>
		/// シェーディング用エンティティを作成します。
		/// </summary>
		/// <param name="shadingDocument">シェーディングドキュメント</param>
		/// <returns>シェーディング用エンティティ</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// Primitives are built with a null surface. In check mode they are recoloured through
			// SetCGColor, the shading colour, rather than through the pen.
			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) {
				return null;
			}
			System.Drawing.Color penColor = new System.Drawing.Color(); // 確認モードで使うチェック色
			if (CheckMode) {
				Math.Point point = BasePoint;
				penColor = GetDisplayCheckColor(point);
			}
			foreach (Primitive primitive in GetPrimitives(null)) {
				if (CheckMode) {
					primitive.SetCGColor(penColor);
				}
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		/// <summary>
		/// エンティティを囲む直方体を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>エンティティを囲む直方体</returns>
		/// <remarks>[New_134]新規作成(2000/07/25)
		/// (2003/3/1)削除
		/// </remarks>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			return GetBoundingBox();
		}

		/// <summary>
		/// エンティティを囲む直方体を取得します。
		/// </summary>
		/// <returns>エンティティを囲む直方体</returns>
		/// <remarks>[ACT1.1.35]新規作成(2006/6/19)</remarks>
		public override Box GetBoundingBox()
		{
			// Takes the bounding box of the first primitive. GetPrimitives makes exactly one
			// primitive for Gusset, RibRectangle and RibTriangle.
			Box boundingBox = GetPrimitives(null)[0].GetBoundingBox();
			GC.KeepAlive(this);
			return boundingBox;
		}

		/// <summary>
		/// エンティティが表示するビューポートの中心点を囲む直方体と共通部分を持つかどうかを取得します。
		/// </summary>
		/// <param name="clipBox">ビューポートの中心点を囲む直方体</param>
		/// <returns>共通部分を持つとき true</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Tests the full W1×H1 lower-face rectangle, so thickness and any cut corner play no
			// part in the intersection result.
			bool isIntersects;
			Math.Rectangle rect = new Math.Rectangle();
			rect.Center = CenterPointOfLower;
			rect.Width = Width1;
			rect.Height = Height1;
			rect.Vector = Vector;
			rect.Normal = Normal;
			isIntersects = clipBox.Intersects(rect);
			GC.KeepAlive(this);
			return isIntersects;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// エンティティが探索対象かどうかを取得します。
		/// </summary>
		/// <returns>true の場合は探索対象です</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override bool IsExpSelItem()
		{
			return true;
		}

		/// <summary>
		/// [探索用]板の階の名前を取得します。
		/// </summary>
		/// <returns>階の名前</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override string GetExpSelFloor()
		{
			return BaseFloorName;
		}

		/// <summary>
		/// [探索用]部材の名前を取得します。
		/// </summary>
		/// <returns>部材の名前</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override string GetExpSelGroup()
		{
			return EntityType;
		}

		/// <summary>
		/// [探索用]板のサイズを形状のサイズ形式の情報で取得します。
		/// </summary>
		/// <returns>板のサイズを形状のサイズ形式で組み立てます</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override string GetExpSelItem()
		{
			// For example, a RibRectangle with W1 200 and thickness 9 gives
			// "General.Plate.RibRectanglePlate\200×9". Height does not appear in this text.
			string setData = EntityType + @"\" + Width1 + "×" + Thickness;
			GC.KeepAlive(this);
			return setData;
		}

		/// <summary>
		/// 干渉チェック用の法線ベクトルを取得します。
		/// </summary>
		/// <returns>法線ベクトル</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override Math.Point GetInterferenceNormal()
		{
			return Normal;
		}

		/// <summary>
		/// 干渉チェック用の基準線のベクトルを取得します。
		/// </summary>
		/// <returns>基準線のベクトル</returns>
		/// <remarks>[New_114]新規作成(2006/10/20)</remarks>
		public override Math.Point GetInterferenceVector()
		{
			return Vector;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// オブジェクトを移動します。
		/// </summary>
		/// <param name="arg">オブジェクトの移動に必要な情報</param>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual void Move(MoveArg arg)
		{
			// Only basePoint moves; every derived point follows because all are computed from it.
			Backup();
			basePoint += arg.MoveVector;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// オブジェクトを回転します。
		/// </summary>
		/// <param name="arg">オブジェクトの回転に必要な情報</param>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual void Rotate(RotateArg arg)
		{
			// basePoint is taken relative to arg.BasePoint, rotated and moved back. normal and
			// vector are rotated as directions, without translation, and YVector follows from
			// their cross product.
			Backup();
			basePoint -= arg.BasePoint;
			basePoint *= arg.RotateMatrix;
			normal *= arg.RotateMatrix;
			vector *= arg.RotateMatrix;
			basePoint += arg.BasePoint;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// オブジェクトを拡大縮小します。
		/// </summary>
		/// <param name="arg">オブジェクトの拡大縮小に必要な情報</param>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual void Scale(ScaleArg arg)
		{
			// Scales only the in-plane sizes. Thickness and basePoint stay, so the plate grows
			// about its lower-face centre. For example, scale 2 on W1 100 gives 200, with the left
			// and right edges each moving 50. The scaled values are not rounded.
			Backup();
			width1 = arg.Scale * width1;
			height1 = arg.Scale * height1;
			width2 = arg.Scale * width2;
			height2 = arg.Scale * height2;
		}

		/// <summary>
		/// オブジェクトを反転します。
		/// </summary>
		/// <param name="arg">オブジェクトの反転に必要な情報</param>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual void Reverse(ReverseArg arg)
		{
			// The mirror is applied to the mid-thickness CenterPoint, so the slab stays where it
			// was when the normal flips. Normal is negated before mirroring: for a reflection in
			// one axis, Normal × Vector changes sign, and the extra negation makes the new YVector
			// the mirror of the old one. CenterPoint is assigned last because its setter places
			// basePoint using the new normal.
			Backup();
			Math.Point point = CenterPoint;
			point -= arg.BasePoint;
			point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			normal.Reverse();
			normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			point += arg.BasePoint;
			CenterPoint = point;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// エンティティをマウスで移動し終えた時のエンティティ同士の関連性の計測を行います。
		/// </summary>
		/// <param name="arg">計測情報を格納する MeasureArg クラスのインスタンス</param>
		/// <returns>計測できたときは true/何も処理できなかったら false</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)
		/// 寸法拘束情報入力時のエンティティ内の計測を行うように修正
		/// (2002/12/25)</remarks>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Sets one size from the distance measured between two named snap points, both read
			// back through GetParameter and parsed as points. Points with the same name, or names
			// GetParameter does not know, return false. Backup is taken once the names differ,
			// even if a later step fails.
			double newSize;
			// 点が一緒？
			if (arg.BasePointName == arg.MovePointName) {
				GC.KeepAlive(this);
				return false;
			}
			Backup();
			string value = null;
			// 移動基準点のパラメータ値を取得
			if (!GetParameter(arg.BasePointName, ref value)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point measureBasePoint = Math.Point.Parse(value);
			// 移動先点のパラメータ値を取得
			if (!GetParameter(arg.MovePointName, ref value)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point movePoint = Math.Point.Parse(value);
			Math.Rectangle rect = new Math.Rectangle(); // 拘束を記入するための四角
			// 板を含む四角を作成
			rect.Center = CenterPointOfLower;
			rect.Width = Width1;
			rect.Height = Height1;
			rect.Normal = Normal;
			rect.Vector = Vector;
			// The axis is classified against Normal and Vector: X changes widths, Y changes
			// heights and Z changes thickness.
			MeasureArg.AxisTypes axisType = arg.GetAxisType(Normal, Vector);
			switch (axisType) {
				// 横方向の計測
				case MeasureArg.AxisTypes.AXIS_X:
				// 縦方向の計測
				case MeasureArg.AxisTypes.AXIS_Y:
					double surfaceWidthSize;	// 横2の値
					double surfaceHeightSize;	// 縦2の値
					// The measured length is rounded and raised to at least 0.01.
					newSize = Calc.RoundEntity(arg.MoveLength);
					if (newSize < 0.01) {
						newSize = 0.01;
					}
					if (axisType == MeasureArg.AxisTypes.AXIS_X) {
						// For RibRectangle the lower limit for the remaining width is 0.01 instead
						// of Width2.
						if (Type == PlateType.RibRectangle) {
							surfaceWidthSize = 0.01;
						} else {
							surfaceWidthSize = Width2;
						}
						if ((arg.BasePointName.StartsWith("TopPointOfPass") && arg.MovePointName.IndexOf("Right") >= 0) ||
							(arg.MovePointName.StartsWith("TopPointOfPass") && arg.BasePointName.IndexOf("Right") >= 0) ||
							(arg.BasePointName.StartsWith("BottomPointOfPass") && arg.MovePointName.IndexOf("Right") >= 0) ||
							(arg.MovePointName.StartsWith("BottomPointOfPass") && arg.BasePointName.IndexOf("Right") >= 0)) {
							// A cut point paired with a Right point measures Width2 itself. Moving
							// the Right point keeps the left edge: Width1 grows by the change and
							// basePoint shifts by half of it. Example: W1 200, W2 50, measured 80
							// while moving a Right point: offset 30, basePoint += Vector*15, W1
							// 230, W2 80. Moving the cut point instead caps W2 at W1 − 0.01.
							double sizeOffset = newSize - surfaceWidthSize;
							if (arg.MovePointName.IndexOf("Right") >= 0) {
								basePoint += Vector * (sizeOffset * 0.5);
								width1 += sizeOffset;
							} else if (Width1 < newSize + 0.01) {
								newSize = Width1 - 0.01;
							}
							width2 = newSize;
						} else if ((arg.MovePointName.StartsWith("TopPointOfPass") && arg.BasePointName.IndexOf("Left") >= 0) ||
							(arg.BasePointName.StartsWith("TopPointOfPass") && arg.MovePointName.IndexOf("Left") >= 0) ||
							(arg.MovePointName.StartsWith("BottomPointOfPass") && arg.BasePointName.IndexOf("Left") >= 0) ||
							(arg.BasePointName.StartsWith("BottomPointOfPass") && arg.MovePointName.IndexOf("Left") >= 0)) {
							// A cut point paired with a Left point measures the remaining Width1 −
							// Width2. Example: W1 200, W2 50, measured 120 while moving the Left
							// point: offset −30, basePoint moves +Vector*15, W1 becomes 170 and W2
							// = 170 − 120 = 50, so the cut keeps its size and the right edge
							// stays.
							double sizeOffset = newSize - (Width1 - surfaceWidthSize);
							if (arg.MovePointName.IndexOf("Left") >= 0) {
								basePoint += -Vector * (sizeOffset * 0.5);
								width1 += sizeOffset;
							} else if (Width1 < newSize + 0.01) {
								newSize = Width1 - 0.01;
							}
							width2 = Width1 - newSize;
						} else {
							// 二点間の長さを横方向の長さに代入し、それに合うように長方形をキャラクタライズを行う。
							if (arg.MeasureMoveRectangle(ref rect, measureBasePoint, movePoint)) {
								// In other cases the arg reshapes rect from the two points. If the
								// width falls below Width2 + 0.01, it is raised to that value and
								// the centre shifts by about half the difference, so the edge
								// opposite the moved point stays in place.
								Math.Point countedCenterPoint = rect.Center;
								double countedWidth = Calc.RoundEntity(rect.Width);
								double minWidth1Size = surfaceWidthSize + 0.01;
								if (countedWidth < minWidth1Size) {
									if (arg.MovePointName.IndexOf("Right") >= 0) {
										countedCenterPoint += Vector * (surfaceWidthSize - countedWidth) * 0.5;
									} else if (arg.MovePointName.IndexOf("Left") >= 0) {
										countedCenterPoint += Vector * (countedWidth - surfaceWidthSize) * 0.5;
									}
									countedWidth = minWidth1Size;
								}
								width1 = countedWidth;
								basePoint = countedCenterPoint;
							} else {
								GC.KeepAlive(this);
								return false;
							}
						}
					} else if (axisType == MeasureArg.AxisTypes.AXIS_Y) {
						// Y follows the same three cases as X, using Top and Bottom,
						// RightPointOfPass and LeftPointOfPass, Height2 and YVector in place of
						// Right and Left, the top and bottom cut points, Width2 and Vector.
						if (Type == PlateType.RibRectangle) {
							surfaceHeightSize = 0.01;
						} else {
							surfaceHeightSize = Height2;
						}
						if ((arg.BasePointName.StartsWith("RightPointOfPass") && arg.MovePointName.IndexOf("Top") >= 0) ||
							(arg.MovePointName.StartsWith("RightPointOfPass") && arg.BasePointName.IndexOf("Top") >= 0) ||
							(arg.BasePointName.StartsWith("LeftPointOfPass") && arg.MovePointName.IndexOf("Top") >= 0) ||
							(arg.MovePointName.StartsWith("LeftPointOfPass") && arg.BasePointName.IndexOf("Top") >= 0)) {
							double sizeOffset = newSize - surfaceHeightSize;
							if (arg.MovePointName.IndexOf("Top") >= 0) {
								basePoint += YVector * (sizeOffset * 0.5);
								height1 += sizeOffset;
							} else if (Height1 < newSize + 0.01) {
								newSize = Height1 - 0.01;
							}
							height2 = newSize;
						} else if ((arg.MovePointName.StartsWith("RightPointOfPass") && arg.BasePointName.IndexOf("Bottom") >= 0) ||
							(arg.BasePointName.StartsWith("RightPointOfPass") && arg.MovePointName.IndexOf("Bottom") >= 0) ||
							(arg.MovePointName.StartsWith("LeftPointOfPass") && arg.BasePointName.IndexOf("Bottom") >= 0) ||
							(arg.BasePointName.StartsWith("LeftPointOfPass") && arg.MovePointName.IndexOf("Bottom") >= 0)) {
							double sizeOffset = newSize - (Height1 - surfaceHeightSize);
							if (arg.MovePointName.IndexOf("Bottom") >= 0) {
								basePoint += -YVector * (sizeOffset * 0.5);
								height1 += sizeOffset;
							} else if (Height1 < newSize + 0.01) {
								newSize = Height1 - 0.01;
							}
							height2 = Height1 - newSize;
						} else {
							// 二点間の長さを縦方向の長さに代入し、それに合うように長方形をキャラクタライズを行う。
							if (arg.MeasureMoveRectangle(ref rect, measureBasePoint, movePoint)) {
								Math.Point countedCenterPoint = rect.Center;
								double countedHeight = Calc.RoundEntity(rect.Height);
								double minHeight1Size = surfaceHeightSize + 0.01;
								if (countedHeight < minHeight1Size) {
									if (arg.MovePointName.IndexOf("Top") >= 0) {
										countedCenterPoint += YVector * (surfaceHeightSize - countedHeight) * 0.5;
									} else if (arg.MovePointName.IndexOf("Bottom") >= 0) {
										countedCenterPoint += YVector * (countedHeight - surfaceHeightSize) * 0.5;
									}
									countedHeight = minHeight1Size;
								}
								height1 = countedHeight;
								basePoint = countedCenterPoint;
							} else {
								GC.KeepAlive(this);
								return false;
							}
						}
					}
					break;
				// 厚さ方向の計測
				case MeasureArg.AxisTypes.AXIS_Z:
					double size = 0;
					// MeasureMoveDepth returns the new thickness, and a failed measurement returns
					// false with the plate unchanged after Backup.
					if (!arg.MeasureMoveDepth(rect, ref size, measureBasePoint, movePoint, false)) {
						GC.KeepAlive(this);
						return false;
					}
					// 下面の点を動かしたときは上面を固定する
					if (arg.MovePointLabel.EndsWith("OfLower")) {
						// Moving a lower-face point keeps the upper face by moving basePoint by
						// Normal*(Thickness − size). Example: thickness 9 and size 12 move
						// basePoint −3 along Normal, so the upper face stays at the old basePoint
						// + 9·Normal.
						Math.Point calcPoint = Normal * (Thickness - size);
						basePoint += calcPoint;
					}
					// The rounded size goes straight into the field, so the arrangement-point
					// restore done by the Thickness setter does not happen here.
					thickness = Calc.RoundEntity(size);
					break;
				default:
					GC.KeepAlive(this);
					return false;
			}
			return true;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// プリミティブ群からなるプリミティブリストを作成します。
		/// </summary>
		/// <returns>プリミティブリスト</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// The same list as for drawing, built with no surface.
			return GetPrimitives(null);
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// 基準位置から軸に平行な線上の値を変更し、その値を設定します。
		/// </summary>
		/// <param name="arg">基準位置から軸に平行な線上の値を変更するのに必要な情報</param>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Driven by the tracker names from CreateTrackers. Backup is taken first, even when
			// the name matches no case. New sizes come from Calc.GetAboveMinimumValue applied to
			// the current size and arg.Value. They are then rounded and kept at least 0.01 above
			// Height2 or Width2, or above 0.01 for RibRectangle.
			Backup();
			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower") {
				double height = Calc.GetAboveMinimumValue(false, this.Height1, arg.Value);
				double minHeight1Size = 0;
				if (Type == PlateType.RibRectangle) {
					minHeight1Size = 0.01;
				} else {
					minHeight1Size = this.Height2;
				}
				height = Calc.RoundEntity(height);
				if (height < minHeight1Size + 0.01) {
					height = minHeight1Size + 0.01;
				}
				// Dragging the top keeps the bottom edge, because basePoint moves by half the
				// change along YVector. Example: H1 100 dragged to 140 moves basePoint +20 along
				// YVector, and the bottom edge stays at the old basePoint − 50·YVector.
				if (arg.Name == "TopPointOfLower") {
					Math.Point heightVector = YVector * (Height1 - height) * 0.5;
					basePoint -= heightVector;
				} else {
					Math.Point heightVector = YVector * (Height1 - height) * 0.5;
					basePoint += heightVector;
				}
				height1 = height;
			} else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower") {
				double width = Calc.GetAboveMinimumValue(false, this.Width1, arg.Value);
				double minWidth1Size = 0;
				if (Type == PlateType.RibRectangle) {
					minWidth1Size = 0.01;
				} else {
					minWidth1Size = this.Width2;
				}
				width = Calc.RoundEntity(width);
				if (width < minWidth1Size + 0.01) {
					width = minWidth1Size + 0.01;
				}
				// Dragging the right handle keeps the left edge, and dragging the left handle
				// keeps the right edge, by moving basePoint half the width change along Vector.
				if (arg.Name == "RightPointOfLower") {
					Math.Point widthVector = Vector * (Width1 - width) * 0.5;
					basePoint -= widthVector;
				} else {
					Math.Point widthVector = Vector * (Width1 - width) * 0.5;
					basePoint += widthVector;
				}
				width1 = width;
			} else if (arg.Name == "CenterPointOfLower") {
				// The diagonal handle resizes both directions from one drag value. arg.Value is
				// divided by Math.Point.Valvavan of the handle direction with −YVector to give the
				// height input, and with −Vector to give the width input.
				Math.Point moveLine = (new Math.Line(RightBottomPointOfLower, LeftTopPointOfLower)).Vector;
				moveLine.RotateV(Normal, 90);
				double modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -YVector);
				double height = Calc.GetAboveMinimumValue(false, this.Height1, modifyCalc);
				double minHeight1Size = 0;
				if (Type == PlateType.RibRectangle) {
					minHeight1Size = 0.01;
				} else {
					minHeight1Size = this.Height2;
				}
				modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -Vector);
				double width = Calc.GetAboveMinimumValue(false, this.Width1, modifyCalc);
				double minWidth1Size = 0;
				if (Type == PlateType.RibRectangle) {
					minWidth1Size = 0.01;
				} else {
					minWidth1Size = this.Width2;
				}
				height = Calc.RoundEntity(height);
				if (height < minHeight1Size + 0.01) {
					height = minHeight1Size + 0.01;
				}
				width = Calc.RoundEntity(width);
				if (width < minWidth1Size + 0.01) {
					width = minWidth1Size + 0.01;
				}
				// The shift keeps the right and top edges, so the right-top corner stays while the
				// left and bottom edges move. Example: W1 200 shrunk to 160 moves basePoint +20
				// along Vector, and the right edge stays at the old basePoint + 100·Vector.
				Math.Point moveVector = Vector * (Width1 - width) * 0.5;
				moveVector += YVector * (Height1 - height) * 0.5;
				basePoint += moveVector;
				height1 = height;
				width1 = width;
			} else if (arg.Name == "PassCenterPointOfLower") {
				// For Gusset, the cut-edge handle resizes Width1 and Height1 the same way as the
				// diagonal handle, keeping the right-top corner. Width2 and Height2 keep their
				// values.
				if (Type == PlateType.Gusset) {
					Math.Point moveLine = (new Math.Line(BottomPointOfPassLower, LeftPointOfPassLower)).Vector;
					moveLine.RotateV(Normal, 90);
					double modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -YVector);
					double height = Calc.GetAboveMinimumValue(false, this.Height1, modifyCalc);
					double minHeight1Size = 0;
					if (Type == PlateType.RibRectangle) {
						minHeight1Size = 0.01;
					} else {
						minHeight1Size = this.Height2;
					}
					modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -Vector);
					double width = Calc.GetAboveMinimumValue(false, this.Width1, modifyCalc);
					double minWidth1Size = 0;
					if (Type == PlateType.RibRectangle) {
						minWidth1Size = 0.01;
					} else {
						minWidth1Size = this.Width2;
					}
					height = Calc.RoundEntity(height);
					if (height < minHeight1Size + 0.01) {
						height = minHeight1Size + 0.01;
					}
					width = Calc.RoundEntity(width);
					if (width < minWidth1Size + 0.01) {
						width = minWidth1Size + 0.01;
					}
					Math.Point moveVector = Vector * (Width1 - width) * 0.5;
					moveVector += YVector * (Height1 - height) * 0.5;
					basePoint += moveVector;
					height1 = height;
					width1 = width;
				} else {
					// For non-Gusset types the handle resizes the cut itself. Height2 and Width2
					// follow the drag but stay at least 0.01 below Height1 and Width1, and
					// basePoint does not move.
					Math.Point moveLine = (new Math.Line(TopPointOfPassLower, RightPointOfPassLower)).Vector;
					moveLine.RotateV(Normal, 90);
					double modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -YVector);
					double height = Calc.GetAboveMinimumValue(false, this.Height2, modifyCalc);
					modifyCalc = arg.Value / Math.Point.Valvavan(moveLine, -Vector);
					double width = Calc.GetAboveMinimumValue(false, this.Width2, modifyCalc);
					height = Calc.RoundEntity(height);
					if (height + 0.01 > Height1) {
						height = Height1 - 0.01;
					}
					width = Calc.RoundEntity(width);
					if (width + 0.01 > Width1) {
						width = Width1 - 0.01;
					}
					height2 = height;
					width2 = width;
				}
			}
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// 指定したルートの基準となる中心位置を取得します。
		/// </summary>
		/// <param name="connectCenter">中心の位置を返答するとき true/配置の位置を返答するとき false</param>
		/// <returns>基準となる位置</returns>
		/// <remarks>[New_151]新規作成(2002/11/9)</remarks>
		public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			// connectCenter is not read; the mid-thickness CenterPoint is returned in both cases.
			return CenterPoint;
		}

		//--------------------------------------------------------------------------------

		/// <summary>
		/// 指定した要素が形状的にほぼ等しいかどうかを判定します。
		/// </summary>
		/// <param name="entity">判定対象の要素</param>
		/// <returns>形状がほぼ等しいなら true を、等しくないなら false を返します。</returns>
		/// <remarks>新規作成 (2007/05/07)</remarks>
		public override bool IsNearShape(Entity entity)
		{
			// Checks in order: placement (basePoint plus ExternalBasePoint for an external
			// entity), Vector, Normal, Type, sizes, absolute top and bottom heights, then weight.
			// The first mismatch returns false, and Width2 and Height2 are skipped for
			// RibRectangle.
			Plate plate = entity as Plate; // 比較対象の板
			if (plate == null) {
				return false;
			}
			double thisValue;	// この要素の高さ
			double comparValue;	// 比較対象の高さ
			double floorLevel;	// 階の高さ
			// 起点同士が等しいかどうか
			Math.Point thisBasePoint = this.basePoint;
			Math.Point comparBasePoint = plate.basePoint;
			if (this.IsExternal) {
				Math.Point outsideBasePoint = this.ExternalBasePoint;
				thisBasePoint += outsideBasePoint;
			}
			if (plate.IsExternal) {
				Math.Point comparOusideBasePont = plate.ExternalBasePoint;
				comparBasePoint += comparOusideBasePont;
			}
			if (!thisBasePoint.IsNear(comparBasePoint)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point comparVector = plate.Vector;
			Math.Point thisVector = Vector;
			if (!thisVector.IsNear(comparVector)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point comparNormal = plate.Normal;
			Math.Point thisNormal = Normal;
			if (!thisNormal.IsNear(comparNormal)) {
				GC.KeepAlive(this);
				return false;
			}

			//形状が等しいかどうか
			if (Type != plate.Type) {
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(Height1, plate.Height1)) {
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(Width1, plate.Width1)) {
				GC.KeepAlive(this);
				return false;
			}
			//リブが四角でないのなら
			if (Type != PlateType.RibRectangle) {
				if (!Calc.IsNearValue(Height2, plate.Height2)) {
					GC.KeepAlive(this);
					return false;
				}
				if (!Calc.IsNearValue(Width2, plate.Width2)) {
					GC.KeepAlive(this);
					return false;
				}
			}
			if (!Calc.IsNearValue(Thickness, plate.Thickness)) {
				GC.KeepAlive(this);
				return false;
			}
			// 板の天端間隔を取得
			thisValue = IntervalFromTop;
			// Absolute top is floor level plus IntervalFromTop, plus the external Z for an
			// external entity. For example, floor 3000, interval 250 and external Z 100 give 3350.
			// When GetFloorLevel returns a negative result, the bare interval is compared.
			floorLevel = 0;
			// 階の高さを取得できたら
			if (FloorHeightSetting.GetFloorLevel(BaseFloorName, ref floorLevel) >= 0) {
				//上端高さを計算
				thisValue = floorLevel + thisValue;
				// 外部宣言されているか
				if (this.IsExternal) {
					//外部で宣言されている高さを上端高さに足す
					double objectHeight = ExternalBasePoint.Z;
					thisValue = objectHeight + thisValue;
				}
			}
			// 比較対象の板の天端間隔を取得
			comparValue = plate.IntervalFromTop;
			floorLevel = 0;
			// 階の高さを取得できたら
			if (plate.FloorHeightSetting.GetFloorLevel(plate.BaseFloorName, ref floorLevel) >= 0) {
				//上端高さを計算
				comparValue = comparValue + floorLevel;
				// 外部宣言されているか
				if (plate.IsExternal) {
					//外部で宣言されている高さを上端高さに足す
					double objectHeight = plate.ExternalBasePoint.Z;
					comparValue = objectHeight + comparValue;
				}
			}
			//計算のために取得した天端高さが等しいかどうか
			if (!Calc.IsNearValue(thisValue, comparValue)) {
				GC.KeepAlive(this);
				return false;
			}
			// 板の下端間隔を取得
			thisValue = IntervalFromBottom;
			// The bottom heights are built the same way from IntervalFromBottom, so two plates at
			// equal tops but different thickness or tilt are told apart here.
			floorLevel = 0;
			// 階の高さを取得できたら
			if (base.FloorHeightSetting.GetFloorLevel(BaseFloorName, ref floorLevel) >= 0) {
				//下端高さを計算
				thisValue = floorLevel + thisValue;
				// 外部宣言されているか
				if (this.IsExternal) {
					//外部で宣言されている高さを下端高さに足す
					double offset = ExternalBasePoint.Z;
					thisValue = offset + thisValue;
				}
			}
			// 比較対象の板の下端間隔を取得
			comparValue = plate.IntervalFromBottom;
			floorLevel = 0;
			// 階の高さを取得できたら
			if (plate.FloorHeightSetting.GetFloorLevel(plate.BaseFloorName, ref floorLevel) >= 0) {
				//下端高さを計算
				comparValue = comparValue + floorLevel;
				// 外部宣言されているか
				if (plate.IsExternal) {
					//外部で宣言されている高さを下端高さに足す
					double offset = plate.ExternalBasePoint.Z;
					comparValue = offset + comparValue;
				}
			}
			//計算のために取得した下端の高さが等しいかどうか
			if (!Calc.IsNearValue(thisValue, comparValue)) {
				GC.KeepAlive(this);
				return false;
			}
			//重量が等しいかどうか
			if (!Calc.IsNearValue(Weight, plate.Weight)) {
				GC.KeepAlive(this);
				return false;
			}
			// Type and sizes already match when weight is compared, so a mismatch here comes down
			// to BasicWeight, within the tolerance of Calc.IsNearValue.
			return true;
		}
	} // class
} // namespace
