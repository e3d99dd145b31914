/*
 * Models a box-shaped area, held in one Cube primitive with a lower and an upper rectangle, that
 * can be linked to a single overlapping target entity. Geometry, appearance and floor-relative
 * heights are properties that read or write that primitive, and each setter calls Backup only
 * before a real change. GetParameter and SetParameter map string names onto those properties.
 * Dimension and position edits made through SetParameter, ModifyOnAxis and ModifyRectangleEdge
 * then call ResettingLinkageItem, which drops the link once the linked entity no longer overlaps
 * and searches the viewport's targets for a new one. Drawing, shading, search points and trackers
 * are built from the same corner and edge-midpoint properties, and the tracker names are the names
 * the modify methods switch on.
 */
using System;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Primitives;
using System.Collections.Specialized;
using ValleLia.Shading;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Math.View;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 梁貫通エリアを表すクラスです
	/// </summary>
	[Serializable]
	public class BeamPenetrationArea :
		ArchitectureEntity,
		IMove,
		IRotate,
		IScale,
		IReverse,
		ICreatePrimitiveList,
		IMeasure,
		IModifyOnAxis,
		IBaseFloorName,
		IModifyRectangleEdge,
        IBeamPenetrationArea
	{
		/// <summary>
		/// Carries all geometry and display attributes. It is assigned only in the constructor;
		/// Copy and Read fill the existing instance in place, so every property reads the same
		/// object throughout the entity's life.
		/// </summary>
		private Cube primitive;
		/// <summary>
		/// Zero means unset, and the CGHeight getter then reports Height instead. The setter also
		/// stores zero whenever the requested value reaches or exceeds Height.
		/// </summary>
		private double cGHeight;
		private BeamPenetrationAreaType type;
		/// <summary>
		/// Null until the BaseFloorName getter first runs, which fills it with the floor that is
		/// current at that moment. Write stores the field as it stands.
		/// </summary>
		private string baseFloorName;

        #region コンストラクタ

		/// <summary>
		/// 新しいインスタンスを生成します
		/// </summary>
		public BeamPenetrationArea()
		{
			// A fresh Cube keeps every property usable on a new instance before Copy or Read
			// supplies real data.
			primitive = new Cube();
		}
		#endregion

        #region 種別

        /// <summary>
        /// 梁貫通エリアの詳細種別を表す列挙値です
        /// </summary>
       public enum BeamPenetrationAreaType
        {
            /// <summary>
            /// 一般を表します
            /// </summary>
            General = 0,

            /// <summary>
            /// 小さい径を表します
            /// </summary>
            Small = 1,
            /// <summary>
            /// Alias of General, so both names stand for 0 and Type cannot tell them apart.
            /// </summary>
            GeneralType = General,
            /// <summary>
            /// Stored and restored through the same enum read and write as the other members, and
            /// shown by name in GetParameter and GetExpSelGroup.
            /// </summary>
            PlanarType = 2,
        }
        #endregion

        #region 形状

        /// <summary>
        /// 法線ベクトル（座標系のZに当たるベクトル）を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point Normal
        {
            get
            {
                // 法線ベクトル
                ValleLia.Math.Point normal = primitive.ShapeOfLower.Normal;
                return normal;
            }
            set
            {
                // Equal values return before Backup, so assigning the current normal records
                // nothing. The same early return guards the other setters in this class.
                if (primitive.ShapeOfLower.Normal == value)
                    return;

                Backup();

                primitive.ShapeOfLower.Normal = value;
            }
        }

        /// <summary>
        /// ベクトル（横方向を示すベクトル）を取得または設定します。
        /// </summary>
        public ValleLia.Math.Point Vector
        {
            get
            {
                ValleLia.Math.Point vector = primitive.ShapeOfLower.Vector;
                return vector;
            }
            set
            {
                if (primitive.ShapeOfLower.Vector == value)
                    return;

                Backup();

                primitive.ShapeOfLower.Vector = value;
            }
        }

		/// <summary>
		/// YVectorを取得します
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			// There is no setter. YVector is read from the lower rectangle alongside Normal and
			// Vector; GetParameter answers "YVector", but SetParameter does not accept it.
			get
			{
				// Y軸方向ベクトル
				ValleLia.Math.Point yVector = primitive.ShapeOfLower.YVector;
				return yVector;
			}
		}
		#endregion

		#region 表示属性
		/// <summary>
		/// ペン色を取得または設定します。
		/// </summary>
		public override short PenColor
		{
			get
			{
				short penColor = primitive.PenColor;
				return penColor;
			}
			set
			{
				if ((primitive.PenColor == value))
					return;

				Backup();

				primitive.PenColor = value;
			}
		}

		/// <summary>
		/// ペン幅を取得または設定します
		/// </summary>
		public override short PenWidth
		{
			get
			{
				short penWidth = primitive.PenWidth;
				return penWidth;
			}
			set
			{
				if ((primitive.PenWidth == value))
					return;

				Backup();

				primitive.PenWidth = value;
			}
		}

		/// <summary>
		/// ペンパターンを取得または設定します。
		/// </summary>
		public override short PenPattern
		{
			get
			{
				short penPattern = primitive.PenPattern;
				return penPattern;
			}
			set
			{
				if ((primitive.PenPattern == value))
					return;

				Backup();
                
                primitive.PenPattern = value;
			}
		}

		/// <summary>
		/// ハッチングスタイルを取得または設定します。
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				short hatchStyle = primitive.HatchStyle;
				return hatchStyle;
			}
			set
			{
				if ((primitive.HatchStyle == value))
					return;

				Backup();

				// Changing the style always replaces the pitch with that style's default pitch,
				// discarding any custom pitch. The HatchStyleType and HatchPitch setters instead
				// keep a usable stored pitch.
				primitive.HatchStyle = value;

				float hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				primitive.HatchPitch = hatchPitch;
			}
		}
		
		/// <summary>
		/// ハッチング種別を取得または設定します。
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				// ハッチング種別
				short id = primitive.HatchStyle;
				// Only the style id is stored. The type is derived from it on every read, so it
				// always matches the current id.
				short hatchStyleType = ValleLia.Application.HatchStyles.GetHatchStyleType(id);

                System.GC.KeepAlive(this);
				return hatchStyleType;
			}
			set
			{
				// ハッチング種別
				short id = ValleLia.Application.HatchStyles.GetNearID(value, HatchPitch);

				// The requested type becomes a concrete style id for the current pitch, read
				// through the HatchPitch getter, which falls back to the style default when unset.
				// If the id does not change, the setter returns without Backup.
				if ((primitive.HatchStyle == id))
					return;

				Backup();

				primitive.HatchStyle = id;
                Cube newPrimitive = primitive;
				
				short hatchStyle = newPrimitive.HatchStyle;
				// The pitch is filled from the new style's default only when a real style (id
				// above 0) is chosen and no usable pitch (below 0.1) is stored. For example, a
				// stored pitch of 0 with new id 5 takes style 5's default, while a stored 2.5 is
				// kept.
				if (hatchStyle > 0 && newPrimitive.HatchPitch < 0.1f)
				{
					// ハッチ（ピッチ調整）
					float hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
					primitive.HatchPitch = hatchPitch;
				}

                System.GC.KeepAlive(this);
			}
		}

		public override float HatchPitch
		{
			get
			{
                Cube newPrimitive = primitive;
				float hatchPitch = newPrimitive.HatchPitch;
				// A stored pitch below 0.1 counts as unset, so callers get the style's default
				// pitch instead. The stored value itself is left unchanged.
				if (hatchPitch < 0.1f)
				{
					short hatchStyle = newPrimitive.HatchStyle;
					hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
				}

                System.GC.KeepAlive(this);
				return hatchPitch;
			}
			set
			{
				// Equal values return first. The next check then ignores anything below 0.1,
				// matching the getter's rule that such a pitch means unset.
				if ((primitive.HatchPitch == value))
					return;
				
				// 小さすぎるピッチは設定しない
				if (value < 0.1f)
					return;

				Backup();

				primitive.HatchPitch = value;

				// ハッチピッチ変更に伴い隣接スタイルに切り替える
				short hatchStyle = ValleLia.Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);

				// HatchStyleType still maps from the old style id here, while HatchPitch already
				// returns the new pitch, so the nearest id is looked up for the old type at the
				// new pitch. The id is written only if it changed.
				if ((primitive.HatchStyle != hatchStyle))
				{
					primitive.HatchStyle = hatchStyle;
				}

                System.GC.KeepAlive(this);
			}
		}

		public override short HatchWidth
		{
			get
			{
				// A stored 0 is reported as 1, and the setter refuses 0, so through this property
				// a width reads as at least 1.
				short hatchWidth = primitive.HatchWidth;
                // 0 の場合は 1を返します。
                if (hatchWidth == 0) hatchWidth = 1;
				return hatchWidth;
			}
			set
			{
                // 0 をセットしようとした場合は何もしません。
                if (primitive.HatchWidth == value || value == 0 ) return;

                Backup();

                primitive.HatchWidth = value ;
			}
		}

		/// <summary>
		/// 描画種別を取得または設定します。
		/// </summary>
		public override ValleLia.Drawing.PaintFlags Paint
		{
			get
			{
                PaintFlags paint = ((Primitive)primitive).Paint;

                System.GC.KeepAlive(this);
                return paint;
			}
			set
			{
                Primitive thisPrimitive = (Primitive)primitive;
				if (thisPrimitive.Paint == value)
					return;

				Backup();

                thisPrimitive.Paint = value;

                System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// CG表記時の色を取得します
		/// </summary>
		public override uint CGColor
		{
			get
			{
				uint color = primitive.CGColor;
				return color;
			}
			set
			{
				if ((primitive.CGColor == value))
					return;	

				Backup();

				primitive.CGColor = value;
			}
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			// The first end is RightTopPointOfLower and the second is LeftTopPointOfLower. This is
			// the same order as the OnLineTopOfLower line in CreateSearchPoints, so both describe
			// the edge in the same direction.
			ValleLia.Math.Point p1 = LeftTopPointOfLower;
			ValleLia.Math.Point p2 = RightTopPointOfLower;

			ValleLia.Math.Point middlePoint = Line.Lerp(p2, p1, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
		{
			// Runs from the lower face's left-top corner to its left-bottom corner, matching the
			// OnLineLeftOfLower line built in CreateSearchPoints.
			ValleLia.Math.Point p1 = LeftTopPointOfLower;
			ValleLia.Math.Point p2 = LeftBottomPointOfLower;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
		{
			// Runs from left-bottom to right-bottom on the lower face, matching
			// OnLineBottomOfLower in CreateSearchPoints.
			ValleLia.Math.Point p1 = LeftBottomPointOfLower;
			ValleLia.Math.Point p2 = RightBottomPointOfLower;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineRightOfLowerPoint(double interpolater)
		{
			// Runs from right-bottom to right-top on the lower face, matching OnLineRightOfLower
			// in CreateSearchPoints.
			ValleLia.Math.Point p1 = RightBottomPointOfLower;
			ValleLia.Math.Point p2 = RightTopPointOfLower;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			// Upper-face counterpart of the lower top edge, with the same right-top to left-top
			// order as OnLineTopOfUpper.
			ValleLia.Math.Point p1 = LeftTopPointOfUpper;
			ValleLia.Math.Point p2 = RightTopPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p2, p1, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			// Upper face, left-top to left-bottom, the same order as OnLineLeftOfUpper.
			ValleLia.Math.Point p1 = LeftTopPointOfUpper;
			ValleLia.Math.Point p2 = LeftBottomPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			// Upper face, left-bottom to right-bottom, the same order as OnLineBottomOfUpper.
			ValleLia.Math.Point p1 = LeftBottomPointOfUpper;
			ValleLia.Math.Point p2 = RightBottomPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			// Upper face, right-bottom to right-top, the same order as OnLineRightOfUpper.
			ValleLia.Math.Point p1 = RightBottomPointOfUpper;
			ValleLia.Math.Point p2 = RightTopPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineLeftBottomPoint(double interpolater)
		{
			// The four methods from here on interpolate between matching corners of the two faces,
			// starting at the lower face. This is the same direction as the OnLineLeftBottom,
			// OnLineLeftTop, OnLineRightBottom and OnLineRightTop lines in CreateSearchPoints.
			ValleLia.Math.Point p1 = LeftBottomPointOfLower;
			ValleLia.Math.Point p2 = LeftBottomPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineLeftTopPoint(double interpolater)
		{
			ValleLia.Math.Point p1 = LeftTopPointOfLower;
			ValleLia.Math.Point p2 = LeftTopPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		public ValleLia.Math.Point get_OnLineRightBottomPoint(double interpolater)
		{
			ValleLia.Math.Point p1 = RightBottomPointOfLower;
			ValleLia.Math.Point p2 = RightBottomPointOfUpper;

			ValleLia.Math.Point middlePoint = Line.Lerp(p1, p2, interpolater);

            System.GC.KeepAlive(this);

			return middlePoint;
		}

		/// <summary>
		/// ラインの中間にあるポイントを取得します。
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public ValleLia.Math.Point this[double interpolater]
		{
			get
			{
				// Exposed as an indexer named OnLineRightTopPoint rather than as a get_ method,
				// and GetParameter's OnLineRightTop branch calls this[interpolater]. Lerp takes
				// the lower corner first, so this edge also runs from the lower face to the upper
				// face.
				ValleLia.Math.Point p1 = RightTopPointOfUpper;
				ValleLia.Math.Point p2 = RightTopPointOfLower;

				ValleLia.Math.Point middlePoint = Line.Lerp(p2, p1, interpolater);

	            System.GC.KeepAlive(this);

				return middlePoint;
			}
		}
		#endregion

		#region Ａｒｃｈｉｔｅｃｔｕｒｅ
		/// <summary>
		/// 横寸法を取得または設定します。
		/// </summary>
		public double Width
		{
			get
			{
				double width = primitive.ShapeOfLower.Width;
				return width;
			}
			set
			{
                // 小数点以下の計算誤差の間違いを防ぐための丸め計算 
                value = Calc.RoundEntity(value);
                
				// The value is rounded before the comparison, so a change that only differs by a
				// rounding error does nothing. BasePoint is read before the change and reassigned
				// after it, so the midpoint between the two faces stays where it was.
				if (primitive.ShapeOfLower.Width != value)
				{
					Backup();

					Point basePoint = BasePoint;

					primitive.ShapeOfLower.Width = value;

					BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// 厚み寸法を取得または設定します。
		/// </summary>
		public double Height
		{
			get
			{
				double height = primitive.ShapeOfLower.Height;
				return height;
			}
			set
			{
                // 小数点以下の計算誤差の間違いを防ぐための丸め計算 
                value = Calc.RoundEntity(value);
                
				// This is the lower rectangle's extent along YVector, not an elevation; elevations
				// are BaseHeight, TopHeight and BottomHeight. The BasePoint restore works the same
				// way as in Width.
				if (primitive.ShapeOfLower.Height != value)
				{
					Backup();

					Point basePoint = BasePoint;

					primitive.ShapeOfLower.Height = value;

					BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// 奥行き寸法を取得または設定します。
		/// </summary>
		public double Depth
		{
			get
			{
				double depth = primitive.Depth;
				return depth;
			}
			set
			{
                // 小数点以下の計算誤差の間違いを防ぐための丸め計算 
                value = Calc.RoundEntity(value);
                
				// Depth is stored on the Cube rather than on the lower rectangle. It is the extent
				// that ModifyOnAxis and MeasureMove shift along Normal, as in Normal * Depth.
				if (primitive.Depth != value)
				{
					Backup();

					Point basePoint = BasePoint;

					primitive.Depth = value;

					BasePoint = basePoint;
				}
			}
		}
	
		/// <summary>
		/// CG表記の高さを取得または設定します。
		/// </summary>
		public double CGHeight
		{
			get
			{
				// An unset value falls back to Height. For example, with Height 300 and nothing
				// stored the getter returns 300, so a shading box built from it spans the full
				// height.
				if (Calc.IsNearZero(cGHeight))
				{
                    System.GC.KeepAlive(this);
					return Height;
				}
				return cGHeight;
			}
			set
			{
				if ((cGHeight != value))
				{
					Backup();

					cGHeight = value;

					double h = cGHeight;
					// A value that reaches Height is cleared back to 0. With Height 300, setting
					// 50 stores 50, while setting 300 or 400 stores 0 and the getter then reports
					// 300.
					if ((Height <= h))
					{
						cGHeight = 0;
					}
				}
			}
		}

		/// <summary>
		/// 梁貫通エリアの種別を取得または設定します。
		/// </summary>
		public BeamPenetrationAreaType Type
		{
			get
			{
				return type;
			}
			set
			{
                // Only a real change calls Backup. No geometry depends on Type, so nothing else is
                // recomputed.
                if (type != value)
                {
                    Backup();

                    type = value;
                }
			}
		}

		/// <summary>
		/// 高さを取得または設定します。
		/// </summary>
		public double BaseHeight
		{
			get
			{
				// Turns the absolute Z of BasePoint into a height relative to the BaseFloorName
				// floor through FloorHeightSetting.
				Point p = BasePoint;
				double height = FloorHeightSetting.GetReviceHeightFromFloor(p.Z, BaseFloorName);
                System.GC.KeepAlive(this);
				return height;
			}
			set
			{
                if (BaseHeight != value)
                {
                    Backup();
                    double d = value;

					double floorLevel = default(double);
					// When the floor level is found (the result is not -1), the value is taken as
					// relative to that floor. For example, level 3000 and value 500 give Z 3500.
					// Otherwise the value is used as an absolute Z.
					if (FloorHeightSetting.GetFloorLevel(BaseFloorName, ref floorLevel) != -1)
					{
						d = floorLevel + value;
					}

					Point p1 = BasePoint;
					Point p = new Point(
                        BasePoint.X,
                        BasePoint.Y,
						d);
					// X and Y come from the current BasePoint and only Z changes. Because the
					// BasePoint setter moves the whole body, this moves the area without resizing
					// it.
					BasePoint = p;
                    System.GC.KeepAlive(this);
				}
			}
		}


		public double TopHeight
		{
			get
			{
				// Measured at the upper face's center rather than at BasePoint, and reported
				// relative to the same base floor.
				double height = FloorHeightSetting.GetReviceHeightFromFloor(CenterPointOfUpper.Z, BaseFloorName);
                System.GC.KeepAlive(this);
				return height;
			}
			set
			{
				if ((TopHeight != value))
				{
					Backup();
					double d = value;

					double floorLevel = default(double);
					// Same conversion as BaseHeight: the floor level plus the value when the floor
					// is found, otherwise the value as an absolute Z.
					if (FloorHeightSetting.GetFloorLevel(BaseFloorName, ref floorLevel) != -1)
					{
						d = floorLevel + value;
					}

					Point p1 = CenterPointOfUpper;
					Point p = new Point(
						CenterPointOfUpper.X, 
						CenterPointOfUpper.Y,
						d);
					// Assigning CenterPointOfUpper shifts the whole body by the difference.
					// Raising TopHeight by 100 therefore lifts the lower face by 100 as well, and
					// Depth is unchanged.
					CenterPointOfUpper = p;
                    System.GC.KeepAlive(this);
				}
			}
		}

		public double BottomHeight
		{
			get
			{
				// Measured at the lower face's center and relative to the base floor.
				double height = FloorHeightSetting.GetReviceHeightFromFloor(CenterPointOfLower.Z, BaseFloorName);
                System.GC.KeepAlive(this);
				return height;
			}
			set
			{
				if ((BottomHeight != value))
				{
					Backup();
					double d = value;

					double floorLevel = default(double);
					if (FloorHeightSetting.GetFloorLevel(BaseFloorName, ref floorLevel) != -1)
					{
						d = floorLevel + value;
					}

					Point p1 = CenterPointOfLower;
					Point p = new Point(
						CenterPointOfLower.X, 
						CenterPointOfLower.Y,
						d);
					// Like TopHeight, this moves the entire area rather than stretching it.
					// BottomHeight and TopHeight keep their difference.
					CenterPointOfLower = p;
                    System.GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 基準階名を取得または設定します
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				// The first read fixes the floor that is current at that time, so later changes of
				// the current floor no longer affect this entity.
				if (baseFloorName == null)
				{
					baseFloorName = FloorHeightSetting.CurrentFloorName;
				}
                System.GC.KeepAlive(this);
				return baseFloorName;
			}
			set
			{
				// The comparison goes through the getter, so a first assignment fills the field
				// from the current floor before comparing. Assigning that same name then returns
				// without Backup.
				if ((BaseFloorName == value))
					return ;

				Backup();

				baseFloorName = value;
			}
		}
		#endregion

		#region 底辺
		/// <summary>
		/// ベースポイントを取得または設定します。
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				// Example: a lower center at (0,0,0) and an upper center at (0,0,200) give
				// BasePoint (0,0,100).
				Point upperCenter = CenterPointOfUpper;
				Point lowerCenter = CenterPointOfLower;
				
				Point point = (lowerCenter + upperCenter) / 2;

				System.GC.KeepAlive(this);
				return point;
			}
			set
			{
				if ((BasePoint == value))
					return;

				Backup();

				Point point;
				Point lowerCenter = CenterPointOfLower;
				// Half the offset from the lower to the upper center is subtracted from the
				// target. Continuing the example, setting BasePoint to (10,0,100) gives move
				// (0,0,100), and the lower center becomes (10,0,0).
				Point move = (CenterPointOfUpper - lowerCenter) / 2;

				point = value - move;

				// Only the lower rectangle's center is assigned. CenterPointOfLower,
				// CenterPointOfUpper, BaseHeight, TopHeight and BottomHeight all reach the
				// geometry through this setter.
				primitive.ShapeOfLower.Center = point;

                System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 中央の位置を取得します
		/// </summary>
		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				// Returns the same midpoint as the BasePoint getter, computed directly from the
				// two rectangles. It is read-only.
				ValleLia.Math.Rectangle upper = primitive.ShapeOfUpper;

				ValleLia.Math.Point lowerCenter = primitive.ShapeOfLower.Center;
				ValleLia.Math.Point upperCenter = upper.Center;

				ValleLia.Math.Point center = (lowerCenter + upperCenter) / 2d;

                System.GC.KeepAlive(this);
				return center;
			}
		}

		/// <summary>
		/// 底辺左下位置を取得します
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfLower
		{
			get
			{
				// As the corner properties label them, get_Edge index 0 is right-top, 1 is
				// left-top, 2 is left-bottom and 3 is right-bottom on both faces. get_MiddlePoint
				// pairs corners by the same index.
				Point p = primitive.ShapeOfLower.get_Edge(2);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺左上位置を取得します
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfLower
		{
			get
			{
				Point p = primitive.ShapeOfLower.get_Edge(1);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺右下位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfLower
		{
			get
			{
				Point p =  primitive.ShapeOfLower.get_Edge(3);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺右上位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfLower
		{
			get
			{
				Point p = primitive.ShapeOfLower.get_Edge(0);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		public Point CenterPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
			set
			{
				// Changes within IsNear of the current center are ignored. Otherwise the
				// difference is added to BasePoint: moving the center from (0,0,0) to (0,50,0)
				// moves the whole area 50 along Y.
				Point p0 = CenterPointOfLower;
				if (p0.IsNear(value))
					return ;
				
				Backup();

				Point p = CenterPointOfLower;

				Point v = (value - p);

				Point point = (BasePoint + v);

				BasePoint = point;

                System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 上辺左下位置を取得します。
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfUpper
		{
			get
			{
				Point p= primitive.ShapeOfUpper.get_Edge(2);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺左上位置を取得します。
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfUpper
		{
			get
			{
				Point p = primitive.ShapeOfUpper.get_Edge(1);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺右下位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfUpper
		{
			get
			{
				Point p = primitive.ShapeOfUpper.get_Edge(3);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺右上位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfUpper
		{
			get
			{
				Point p = primitive.ShapeOfUpper.get_Edge(0);
                System.GC.KeepAlive(this);
				return p;
			}
		}

		public Point CenterPointOfUpper
		{
			get
			{
				Point p = primitive.ShapeOfUpper.Center;
                System.GC.KeepAlive(this);
				return p;
			}
			set
			{
				// Same delta rule as CenterPointOfLower, but measured from the upper center, so
				// the area translates and keeps its size.
				Point p0 = CenterPointOfUpper;
				if (p0.IsNear(value))
					return ;
				

				Backup();

				Point p = CenterPointOfUpper;
				Point v = (value - p);
				Point point = (BasePoint + v);

				BasePoint = point;
                System.GC.KeepAlive(this);
			}
		}		
		#endregion

		#region 真横
		/// <summary>
		/// 底辺右位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightPointOfLower
		{
			get
			{
				// get_EdgeLine index 0 is the top edge, 1 the left, 2 the bottom and 3 the right,
				// and Middle is the edge's midpoint. The upper-face properties below use the same
				// indices.
				Line line = primitive.ShapeOfLower.get_EdgeLine(3);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺上位置を取得します。
		/// </summary>
		public ValleLia.Math.Point TopPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(0);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺左位置を取得します。
		/// </summary>
		public ValleLia.Math.Point LeftPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(1);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 底辺下位置を取得します。
		/// </summary>
		public ValleLia.Math.Point BottomPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(2);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺右位置を取得します。
		/// </summary>
		public ValleLia.Math.Point RightPointOfUpper
		{
			get
			{
				Rectangle r = primitive.ShapeOfUpper;
				Line line = r.get_EdgeLine(3);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺上位置を取得します。
		/// </summary>
		public ValleLia.Math.Point TopPointOfUpper
		{
			get
			{
				Rectangle r = primitive.ShapeOfUpper;
				Line line = r.get_EdgeLine(0);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺左位置を取得します。
		/// </summary>
		public ValleLia.Math.Point LeftPointOfUpper
		{
			get
			{
				Rectangle r = primitive.ShapeOfUpper;
				Line line = r.get_EdgeLine(1);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 上辺下位置を取得します。
		/// </summary>
		public ValleLia.Math.Point BottomPointOfUpper
		{
			get
			{
				Rectangle r = primitive.ShapeOfUpper;
				Line line = r.get_EdgeLine(2);
				Point p = line.Middle;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 中央上位置を取得します
		/// </summary>
		public ValleLia.Math.Point CenterPointOfTop
		{
			get
			{
				// Averages the top-edge midpoints of both faces, giving the point midway between
				// them. GetParameter reports it as StartPoint, and a ModifyOnAxis tracker sits on
				// it.
				Point p1 = TopPointOfUpper;
				Point p2 = TopPointOfLower;

				Point p = (p1 + p2) * 0.5;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 中央下位置を取得します
		/// </summary>
		public ValleLia.Math.Point CenterPointOfBottom
		{
			get
			{
				// Counterpart on the bottom edges, reported as EndPoint and used as the
				// CenterPointOfBottom tracker position.
				Point p1 = BottomPointOfUpper;
				Point p2 = BottomPointOfLower;

				Point p = (p1 + p2) * 0.5;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 中央左位置を取得します
		/// </summary>
		public ValleLia.Math.Point CenterPointOfLeft
		{
			get
			{
				Point p1 = LeftPointOfUpper;
				Point p2 = LeftPointOfLower;

				Point p = (p1 + p2) * 0.5;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 中央右位置を取得します
		/// </summary>
		public ValleLia.Math.Point CenterPointOfRight
		{
			get
			{
				Point p1 = RightPointOfUpper;
				Point p2 = RightPointOfLower;

				Point p = (p1 + p2) * 0.5;
                System.GC.KeepAlive(this);
				return p;
			}
		}

		/// <summary>
		/// 中間位置を取得します。
		/// </summary>
		public ValleLia.Math.Point get_MiddlePoint(int index)
		{
			// No range check is made here; the index goes straight to get_Edge on both faces.
			// Index 0 gives the midpoint of the two right-top corners. CreateSearchPoints calls
			// this for indices 0 to 3.
			ValleLia.Math.Point p1 = primitive.ShapeOfLower.get_Edge(index);
			ValleLia.Math.Point p2 = primitive.ShapeOfUpper.get_Edge(index);

			ValleLia.Math.Point middlePoint = (p2 + p1) / 2;
            System.GC.KeepAlive(this);

			return middlePoint;
		}
		#endregion

        #region 囲み時の選択用：貫通対象エンティティ取得

        /// <summary>
        /// 貫通対象エンティティを取得します
        /// </summary>
        private DbEntities GetBeamPenetrationAreaTargetEntities(Viewport viewport)
        {
            // Collects every entity implementing IBeamPenetrationAreaTarget whose
            // IsBeamPenetrationAreaTarget flag is set, so unflagged implementers never become link
            // candidates.
            DbEntities entities = new DbEntities();

            foreach (IBeamPenetrationAreaTarget entity in Database.get_Entities(typeof(IBeamPenetrationAreaTarget)))
            {
                if (entity.IsBeamPenetrationAreaTarget)
                {
                    DbEntity dbentity = entity as DbEntity;

					// Targets not drawn on this viewport are skipped, so the search only sees
					// entities the viewport shows.
					if (!dbentity.IsDraw((IDrawingSurface)viewport))
						continue;

                    entities.Add(dbentity);
                }
            }

            System.GC.KeepAlive(this);
            return entities;
        }
        #endregion

        #region リンク先の更新
        /// <summary>
        /// リンク先を更新します
        /// </summary>
        private void ResettingLinkageItem(Viewport viewport)
        {
            // リンク項目をリセットする必要を確認する
            bool isDelete = false;
            // If no link exists, or the linked entity no longer overlaps, the old link (if any) is
            // removed and a new search runs. A link that still overlaps is left alone, even if a
            // closer candidate exists.
            if (IsResettingLinkageItem(ref isDelete))
            {
                if (isDelete)
                {
                    // 旧リンク項目を消去する
                    DeleteBeamLinkageItem();
                }

                // 貫通する梁を検索する
                DbEntity beamEntity = FindArchitectureBeamEntity(viewport);
                // When nothing intersects, the area stays unlinked. The next call then treats it
                // as needing a link again and searches once more.
                if (beamEntity != null)
                {
                    // リンク項目を設定する
                    AddBeamLinkageItem(beamEntity);
                }
            }
        }

        /// <summary>
        /// リンク先を更新します
        /// </summary>
        private void ResettingLinkageItem()
        {
            ResettingLinkageItem(CurrentViewport);
        }

        /// <summary>
        /// リンク先のリセットが必要かどうかを判定します
        /// </summary>
        private bool IsResettingLinkageItem(ref bool isDelete)
        {
            isDelete = false;

            // A missing link always asks for a new search, with isDelete left false because there
            // is nothing to remove.
            if (GetLinkageItem("LinkedBeamPenetrationArea") == null)
            {
                // リンク先にまだ梁が設定されていない場合は、再設定が必要
                return true;
            }

            // With a link present, a search is requested only when IsDeleteBeamLinkageItem reports
            // lost overlap, and in that case the old link must also be deleted first.
            byte i = IsDeleteBeamLinkageItem() ? (byte)1 : (byte)0;
            isDelete = (i != 0);

            return (i != 0);
        }
        #endregion

        #region 貫通する梁を検索する

        /// <summary>
        /// 貫通する梁を検索して、取得します
        /// </summary>
        public DbEntity FindArchitectureBeamEntity(Viewport viewport, ref DbEntities entities)
        {
            // A null viewport returns null before any list is built, so a ref list passed in as
            // null stays null.
            if (viewport == null)
            {
                return null;
            }

            DbEntity entity;

            // 梁貫通エリア領域
            Box boundingBox = GetBoundingBox();
            double upperHeight = boundingBox.UpperHeight;
            double lowerHeight = boundingBox.LowerHeight;

            // The target list is gathered only when the caller passes null and is handed back
            // through ref. A caller testing several areas can therefore reuse one list instead of
            // scanning the database each time.
            if (entities == null)
            {
                // 貫通処理対象エンティティを取得する
                entities = GetBeamPenetrationAreaTargetEntities(viewport);
            }

            // Entities are tested in the order entities.Values yields them, and the first one that
            // passes returns immediately, so at most one link is ever proposed.
            foreach (DbEntity dbentity in entities.Values)
            {
                // Vertical ranges are compared first. For example, an area spanning 1000 to 1200
                // and a target spanning 1150 to 1500 pass on to the XY test, while a target
                // starting at 1250 is skipped. The candidate must then pass both the XY rectangle
                // intersection and IsOverlap.
                entity = dbentity;

                // 梁
                Box beamArea = entity.GetBoundingBox();

                // 最下部より小さい、または、最大高さより大きい場合は、交差していない
                if (beamArea.LowerHeight > upperHeight || beamArea.UpperHeight < lowerHeight)
                    continue;

                // 水平方向の範囲（X/Y）を取得します
                RectangleF rectangle1 = boundingBox.GetRangeOnXY();
                RectangleF rectangle2 = beamArea.GetRangeOnXY();

                // 梁貫通エリア領域と梁領域が、XY平面上で交差しているかを確認する
                if (rectangle1.IntersectsWith(rectangle2) && boundingBox.IsOverlap(beamArea))
                {
                    System.GC.KeepAlive(this);
                    return entity;
                }
            }
            return null;
        }

        /// <summary>
        /// 貫通する梁を検索して、取得します
        /// </summary>
        private DbEntity FindArchitectureBeamEntity(Viewport viewport)
        {
            // The list starts as null, so each call through this overload gathers the targets
            // afresh.
            DbEntities entities = null;
            return FindArchitectureBeamEntity(viewport, ref entities);
        }


        /// <summary>
        /// リンク先の梁が梁貫通エリアと重ならなくなり、リンク項目の削除が必要な場合は trueを返します。
        /// </summary>
        public bool IsDeleteBeamLinkageItem()
        {
            // The result is true only when a link exists, its entity is still found, and the two
            // bounding boxes no longer overlap. A missing link or a missing entity gives false.
            LinkageItem linkageItem = GetLinkageItem("LinkedBeamPenetrationArea");
            if (linkageItem != null)
            {
                DbEntity entity = FindEntity(linkageItem.ID);
                if (entity != null)
                {
                    Box boundingBox = GetBoundingBox();
                    Box boundingBox2 = entity.GetBoundingBox();
                    if (boundingBox.IsOverlap(boundingBox2))
                    {
                        System.GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
            }
			return false;
        }
		
		/// <summary>
		/// 梁貫通エリアのリンク項目を削除します
		/// </summary>
        public void DeleteBeamLinkageItem()
        {
            DeleteLinkageItem("LinkedBeamPenetrationArea");
        }

		/// <summary>
		/// Beamリンクを追加が必要な貫通対象エンティティかどうかを判定します
		/// </summary>
		public bool IsAddBeamLinkageItem(DbEntity dbEntity)
		{
			// Uses the same flag and bounding-box overlap test as the search, but on one given
			// entity and without the viewport or height filters.
			IBeamPenetrationAreaTarget penetrationArea = dbEntity as IBeamPenetrationAreaTarget;
			if (penetrationArea != null)
			{
				if (penetrationArea.IsBeamPenetrationAreaTarget)
				{
					Box boundingBox = GetBoundingBox();
					Box boundingBox2 = dbEntity.GetBoundingBox();

					if (boundingBox.IsOverlap(boundingBox2))
					{
                        System.GC.KeepAlive(this);
						return true;
					}
				}
			}

			return false;
		}

		public void AddBeamLinkageItem(DbEntity beamEntity)
		{
			// The link is stored under the same name that GetLinkageItem and DeleteLinkageItem
			// use, with empty strings for both expressions.
			string exp = "";
			AddLinkageItem("LinkedBeamPenetrationArea", beamEntity, exp, exp);

			ABeam beam = beamEntity as ABeam;
			if (beam != null)
			{
				// CGHeight is reset only when the target is an ABeam. An H-type beam's web
				// thickness then becomes CGHeight: thickness 9 with Height 300 stores 9, but it is
				// cleared to 0 if it reaches Height. Other targets keep their existing CGHeight.
				CGHeight = 0;
				if (beam.Type == ABeam.BeamType.HType)
				{
					CGHeight = beam.WebThickness;
				}
			}
            System.GC.KeepAlive(this);
		}		
		#endregion

        #region その他メソッド
        /// <summary>
		/// 指定された座標が、形状内にあるかどうかを判定します。
		/// </summary>
		/// <param name="interferencePoint">判定したい座標</param>
		/// <returns>指定された座標が形状内にある場合はtrue</returns>
		public virtual bool IsContainInterference(Point interferencePoint)
		{
			// 貫通判定
            double y, x, z, width, height, depth;

            // External instances are offset by ExternalBasePoint before testing; other entities
            // test at their stored position.
            Point point = new Point();

			if (IsExternal && ExternalID != 0)
			{
				point = ExternalBasePoint;
			}

			Point vector = Vector;
			// The lower rectangle and the point are both mapped into the plane defined by Normal
			// and Vector, so the box can be tested with plain coordinate ranges.
			Matrix mtx = Matrix.ToPlane(Normal, vector);

			// 当たり判定は垂直の状態で判定します
            Rectangle shape = primitive.ShapeOfLower;
            shape.Center += point;
			shape *= mtx;
			Point p = interferencePoint * mtx;

			z = p.Z;

			depth = shape.Center.Z;
			// The transformed point must lie between the rectangle's Z and that Z plus Depth,
			// within epsilonEnvAuto. For example, with the rectangle at Z 0 and Depth 200, a point
			// at Z 250 fails.
			if ((depth > z + epsilonEnvAuto || z > primitive.Depth + (depth + epsilonEnvAuto)))
				return false;
				
			// X must fall between the rectangle's left and right sides, with the same tolerance on
			// both ends.
			width = shape.Left.X;
			x = p.X;
			if ((width > x + epsilonEnvAuto || x > shape.Right.X + epsilonEnvAuto))
			{
                System.GC.KeepAlive(this);
				return false;
			}

			// Y is checked against bottom and top last. Only a point passing all three axis checks
			// counts as inside.
			height = shape.Bottom.Y;
			y =  p.Y	;
				if ((height > y + epsilonEnvAuto || y > shape.Top.Y + epsilonEnvAuto))
			{
                System.GC.KeepAlive(this);
				return false;
			}

            return true;						
		}
		#endregion

        #region エンティティ抽象メソッド

		/// <summary>
		/// エンティティの種別を取得します。
		/// </summary>
		public override string EntityType
		{
			// GetExpSelGroup and GetExpSelItem build their strings from this name.
			get{ return "Architecture.BeamPenetrationArea.BeamPenetrationArea"; }
		}

        /// <summary>
        /// ツールチップで表示するメッセージを取得します。
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // The floor name comes first, then the height with "mm" removed and an explicit
                // "+" for non-negative values. "2F" with "350mm" gives "2F+350", and "-120mm"
                // gives "2F-120".
                string message = GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName"]);

                string s = GetPropertyText(ValleLia.Application.PropertyInfos["Route.Height_NoCommand"]).Replace("mm", "");
                if (StringConvert.ToDouble(s) >= 0)
                {
                    message += "+" + s;
                }
                else
                {
                    message += s;
                }

                System.GC.KeepAlive(this);
                return message;
            }
        }

		/// <summary>
		/// 複写インスタンスを作成して返します。
		/// </summary>
		public override DbEntity Clone()
		{
			// The clone starts with its own new Cube and receives the data through Copy, so the
			// two instances do not share a primitive object.
			BeamPenetrationArea entity = new BeamPenetrationArea();
			entity.Copy(this);

			return entity;
		}

		/// <summary>
		/// 指定された、エンティティを複写します。
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base data is always copied. The primitive and the three fields are copied only when
			// the source is a BeamPenetrationArea; any other entity type leaves them unchanged.
			base.Copy(sourceEntity);

			BeamPenetrationArea entity = sourceEntity as BeamPenetrationArea;
			if (entity != null)
			{
				primitive.Copy(entity.primitive);

				cGHeight = entity.cGHeight;
				type = entity.type;
				baseFloorName = entity.baseFloorName;
			}
		}

		/// <summary>
		/// 辞書からデータを取り出します
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			// Read takes the base data, then the primitive with an empty key prefix, then the
			// three named values, in the same order Write stores them.
			base.Read(reader);

			primitive.Read(reader, "");

			reader.ReadDouble("CGHeight", ref cGHeight);
			reader.ReadEnum<BeamPenetrationAreaType>("Type", ref type);
			reader.ReadString("BaseFloorName", ref baseFloorName);

            System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 辞書にデータを格納します
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// Keys and order match Read. baseFloorName is written as stored, which can be null if
			// the getter has never filled it.
			primitive.Write(writer, "");

			writer.WriteDouble("CGHeight", cGHeight);
			writer.WriteEnum<BeamPenetrationAreaType>("Type", type);
			writer.WriteString("BaseFloorName", baseFloorName);

            System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 名前を指定して、パラメータを取得します。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータの値（文字列に変換したもの）</param>
		/// <returns>処理コード</returns>
        public override bool GetParameter(string name, ref string value)
		{
			// The base class gets the first chance, so a name it handles never reaches the
			// branches below.
			if (base.GetParameter(name, ref value))
				return true;

			string fullName = name;
			// The short name picks the branch, while fullName keeps the parenthesis or bracket
			// argument that MiddlePoint and the OnLine names read.
			name = StringConvert.GetParameterName(name);

			if (name == "Normal")
			{
				Point normal = Normal;
                value = normal.ToString();
			}
			else if (name == "Vector")
			{
                Point vector = Vector;
				value = vector.ToString();
			}
			else if (name == "YVector")
			{
				Point yVector = YVector;
				value = yVector.ToString();
			}
			else if (name == "PenColor")
			{
                short penColor = PenColor;
				value = penColor.ToString();
			}
			else if (name == "PenWidth")
			{
                short penWidth = PenWidth;
				value = penWidth.ToString();
			}
			else if (name == "PenPattern")
			{
                short penPattern = PenPattern;
				value = penPattern.ToString();
			}
			else if (name == "HatchStyleType")
			{
                short hatchStyleType = HatchStyleType;
				value = hatchStyleType.ToString();
			}
			else if (name == "HatchPitch")
			{
				float hatchPitch = HatchPitch;
				value = hatchPitch.ToString();
			}
			else if (name == "HatchWidth")
			{
                short hatchWidth = HatchWidth;
                value = hatchWidth.ToString();
            }
			else if (name == "Paint")
			{
				// 描画種別
				int i = (int)Paint;

				// Paint is passed through int and back to PaintFlags, so the text is the enum name
				// that SetParameter's ToEnum parses again.
				value = ((PaintFlags)i).ToString();
			}
			else if (name == "CGColor")
			{
                uint cGColor = CGColor;
				value = cGColor.ToString();
			}
			else if (name == "BeamPenetrationAreaType")
			{
				// Reported as the enum name, the same text SetParameter reads back with ToEnum.
				int i = (int)Type;
				value = ((BeamPenetrationAreaType)i).ToString();
			}
			else if (name == "BeamPenetrationAreaHeight")// 貫通エリアの寸法
			{
                // Names map across: BeamPenetrationAreaHeight reports Depth,
                // BeamPenetrationAreaWidth reports Width, and BeamPenetrationAreaDepth reports
                // Height, each rounded to 2 decimals. SetParameter uses the same mapping.
                double height = Calc.Round(Depth, 2);
                value = height.ToString();
			}
			else if (name == "BeamPenetrationAreaWidth")// 貫通エリアの寸法
			{
				double width = Calc.Round(Width, 2);
                value = width.ToString();
			}
			else if (name == "BeamPenetrationAreaDepth")// 貫通エリアの寸法
			{
                double depth = Calc.Round(Height, 2);
                value = depth.ToString();
			}
            else if (name == "BaseFloorName") // 基準階名
            {
                value = BaseFloorName;
            }
            else if (name == "Height")// 下階の床からの高さ
			{
				// "Height" and "Height_NoCommand" both report BaseHeight, the base point's height
				// relative to the base floor.
				double height = Calc.RoundEntity(BaseHeight);
                value = height.ToString();
			}
            else if (name == "Height_NoCommand") // Option項目用　下階の床からの高さ
            {
				double height = Calc.RoundEntity(BaseHeight);
                value = height.ToString();
            }
            else if (name == "TopHeight")// 上面中心の高さ
			{
				double height = Calc.RoundEntity(TopHeight);
                value = height.ToString();
			}
            else if (name == "BottomHeight")// 下面中心の高さ
			{
				double height = Calc.RoundEntity(BottomHeight);
				value = height.ToString();
			}
			else if (name == "StartPoint") // 始点（中央上位置）
			{
				// StartPoint and EndPoint are the centers of the top and bottom edges midway
				// between the faces. GetPropertyState marks them read-only.
				Point startPoint = CenterPointOfTop;
				value = startPoint.ToString();
			}
			else if (name == "EndPoint")// 終点（中央下位置）
			{
				Point endPoint = CenterPointOfBottom;
				value = endPoint.ToString();
			}
			else if (name == "BasePoint")//貫通エリアの基準座標
			{
				Point basePoint = BasePoint;
				value = basePoint.ToString();
			}
			else if (name == "CenterPoint")
			{
				Point centerPoint = CenterPoint;
				value = centerPoint.ToString();
			}
			else if (name == "CenterPointOfLower")
			{
				Point centerPoint = CenterPointOfLower;
				value = centerPoint.ToString();
			}
			else if (name == "LeftBottomPointOfLower")
			{
				Point leftBottomPoint = LeftBottomPointOfLower;
				value = leftBottomPoint.ToString();
			}
			else if (name == "LeftTopPointOfLower")
			{
				Point leftTopPoint = LeftTopPointOfLower;
				value = leftTopPoint.ToString();
			}
			else if (name == "RightBottomPointOfLower")
			{
				Point rightBottomPoint = RightBottomPointOfLower;
				value = rightBottomPoint.ToString();
			}
			else if (name == "RightTopPointOfLower")
			{
				Point rightTopPoint = RightTopPointOfLower;
				value = rightTopPoint.ToString();
			}
			else if (name == "CenterPointOfUpper")
			{
				Point centerPoint = CenterPointOfUpper;
				value = centerPoint.ToString();
			}
			else if (name == "LeftBottomPointOfUpper")
			{
				Point leftBottomPoint = LeftBottomPointOfUpper;
				value = leftBottomPoint.ToString();
			}
			else if (name == "LeftTopPointOfUpper")
			{
				Point leftTopPoint = LeftTopPointOfUpper;
				value = leftTopPoint.ToString();
			}
			else if (name == "RightBottomPointOfUpper")
			{
				Point rightBottomPoint = RightBottomPointOfUpper;
				value = rightBottomPoint.ToString();
			}
			else if (name == "RightTopPointOfUpper")
			{
				Point rightTopPoint = RightTopPointOfUpper;
				value = rightTopPoint.ToString();
			}
			else if (name == "RightPointOfLower")
			{
				Point rightPoint = RightPointOfLower;
				value = rightPoint.ToString();
			}
			else if (name == "TopPointOfLower")
			{
				Point topPoint = TopPointOfLower;
				value = topPoint.ToString();
			}
			else if (name == "LeftPointOfLower")
			{
				Point leftPoint = LeftPointOfLower;
				value = leftPoint.ToString();
			}
			else if (name == "BottomPointOfLower")
			{
				Point bottomPoint = BottomPointOfLower;
				value = bottomPoint.ToString();
			}
			else if (name == "RightPointOfUpper")
			{
				Point rightPoint = RightPointOfUpper;
				value = rightPoint.ToString();
			}
			else if (name == "TopPointOfUpper")
			{
				Point topPoint = TopPointOfUpper;
				value = topPoint.ToString();
			}
			else if (name == "LeftPointOfUpper")
			{
				Point leftPoint = LeftPointOfUpper;
				value = leftPoint.ToString();
			}
			else if (name == "BottomPointOfUpper")
			{
				Point bottomPoint = BottomPointOfUpper;
				value = bottomPoint.ToString();
			}
			else if (name == "MiddlePoint")
			{
				// The index comes from the parenthesis in fullName and is passed to
				// get_MiddlePoint as is.
				int index = StringConvert.GetParameterParenthesisToInt(fullName, 0);
				Point middlePoint = get_MiddlePoint(index);
				value = middlePoint.ToString();
			}
			else
			{
				// [](括弧内取得系
				double interpolater = StringConvert.GetParameterBracketToDouble(fullName, 0);

				// The bracket value is parsed before any name is matched. Each OnLine name then
				// interpolates along its edge with that value.
				if (name == "OnLineTopOfLower")
				{
					Point onLineTopOfLowerPoint = get_OnLineTopOfLowerPoint(interpolater);
					value = onLineTopOfLowerPoint.ToString();
				}
				else if (name == "OnLineLeftOfLower")
				{
					Point onLineLeftOfLowerPoint = get_OnLineLeftOfLowerPoint(interpolater);
					value = onLineLeftOfLowerPoint.ToString();
				}
				else if (name == "OnLineBottomOfLower")
				{
					Point onLineBottomOfLowerPoint = get_OnLineBottomOfLowerPoint(interpolater);
					value = onLineBottomOfLowerPoint.ToString();
				}
				else if (name == "OnLineRightOfLower")
				{
					Point onLineRightOfLowerPoint = get_OnLineRightOfLowerPoint(interpolater);
					value = onLineRightOfLowerPoint.ToString();
				}
				else if (name == "OnLineTopOfUpper")
				{
					Point onLineTopOfUpperPoint = get_OnLineTopOfUpperPoint(interpolater);
					value = onLineTopOfUpperPoint.ToString();
				}
				else if (name == "OnLineLeftOfUpper")
				{
					Point onLineLeftOfUpperPoint = get_OnLineLeftOfUpperPoint(interpolater);
					value = onLineLeftOfUpperPoint.ToString();
				}
				else if (name == "OnLineBottomOfUpper")
				{
					Point onLineBottomOfUpperPoint = get_OnLineBottomOfUpperPoint(interpolater);
					value = onLineBottomOfUpperPoint.ToString();
				}
				else if (name == "OnLineRightOfUpper")
				{
					Point onLineRightOfUpperPoint = get_OnLineRightOfUpperPoint(interpolater);
					value = onLineRightOfUpperPoint.ToString();
				}
				else if (name == "OnLineLeftBottom")
				{
					Point onLineLeftBottomPoint = get_OnLineLeftBottomPoint(interpolater);
					value = onLineLeftBottomPoint.ToString();
				}
				else if (name == "OnLineLeftTop")
				{
					Point onLineLeftTopPoint = get_OnLineLeftTopPoint(interpolater);
					value = onLineLeftTopPoint.ToString();
				}
				else if (name == "OnLineRightBottom")
				{
					Point onLineRightBottomPoint = get_OnLineRightBottomPoint(interpolater);
					value = onLineRightBottomPoint.ToString();
				}
				else if (name == "OnLineRightTop")
				{
					Point onLineRightTopPoint = this[interpolater];
					value = onLineRightTopPoint.ToString();
				}
				else
				{
					// Unknown names return false, so callers can tell unhandled names from handled
					// ones.
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 指定された名前のパラメータに、指定された値（文字列）を
		/// 設定します
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値（文字列に変換したもの</param>
		/// <returns>処理コード</returns>
        public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, the name is compared as given, without GetParameterName
			// normalizing it.
			if (base.SetParameter(name, value))
				return true;

			// Normal and Vector can be set here even though GetPropertyState marks them read-only
			// in the property box.
			if (name == "Normal")
			{
				Point normal = Point.Parse(value);
				Normal = normal;
			}
			else if (name == "Vector")
			{
				Point vector = Point.Parse(value);
				Vector = vector;
			}
			else if (name == "PenColor")
			{
				PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
                Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "BeamPenetrationAreaType")
			{
                Type = StringConvert.ToEnum<BeamPenetrationAreaType>(value);
			}
			else if (name == "BeamPenetrationAreaHeight") // 貫通エリアの寸法
			{
				// Dimension edits are followed by ResettingLinkageItem, because a resized box can
				// gain or lose overlap with its target. The name mapping matches GetParameter.
				Depth = StringConvert.ToDouble(value);

                ResettingLinkageItem();
			}
			else if (name == "BeamPenetrationAreaWidth") // 貫通エリアの寸法
			{
				Width = StringConvert.ToDouble(value);

                ResettingLinkageItem();
            }
			else if (name == "BeamPenetrationAreaDepth") // 貫通エリアの寸法
			{
				Height = StringConvert.ToDouble(value);

                ResettingLinkageItem();
			}
            else if (name == "BaseFloorName") // 基準階名
            {
                // Changing the floor name leaves Z untouched, so the area stays in place and
                // BaseHeight is then measured from the new floor. No link check follows.
                BaseFloorName = value;
            }
            else if (name == "Height")// 下階の床からの高さ
			{
				// Both height names move the whole area vertically and then check the link again.
				BaseHeight = StringConvert.ToDouble(value);

                ResettingLinkageItem();
			}
            else if (name == "Height_NoCommand")// 下階の床からの高さ（コマンドの実行なし）
            {
                BaseHeight = StringConvert.ToDouble(value);

                ResettingLinkageItem();
            }
            else if (name == "TopHeight")
			{
				TopHeight = StringConvert.ToDouble(value);

                ResettingLinkageItem();
			}
            else if (name == "BottomHeight")
			{
				BottomHeight = StringConvert.ToDouble(value);

                ResettingLinkageItem();
			}
			else if (name == "BasePoint")
			{
				Point p = Point.Parse(value);
				// The text is parsed into a point, the area is moved, and the link is checked
				// again.
				BasePoint = p;

                ResettingLinkageItem();
			}
			else
			{
				// Names not listed here, including YVector, StartPoint and the corner points,
				// return false.
				return false;
			}

			return true;
		}

		/// <summary>
		/// 各パラメータの値のチェックを行います。
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			// 戻り値
			bool isChecked = true;

			// 水平方向の長さ（１ｍｍ以下）
			if (Width < 0.01)
			{
				// Each failing dimension adds its own message. A box with Width 0.005 and Depth 0
				// gives two messages and false. errs may be null when only the result is needed.
				isChecked = false;
				if (errs != null)
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}

			// 厚み（１ｍｍ以下）
			if (Height < 0.01)
			{
				isChecked = false;
				if (errs != null)
				{
					errs.Add("厚みに0以下の数値は指定できません");
				}
			}

			// 垂直方向の長さ（１ｍｍ以下）
			if (Depth < 0.01)
			{
				isChecked = false;
				if (errs != null)
				{
					errs.Add("縦に0以下の数値は指定できません");
				}
			}

            System.GC.KeepAlive(this);
			return isChecked;
		}

		/// <summary>
		/// この図形に関連づけられた図形パラメータ名の一覧を取得します
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Matches the property list below, except that StartPoint and EndPoint are not link
			// parameters.
			StringCollection coll = base.GetParameterNamesOfParameterLink();
			coll.Add("Design.PenColor");
			coll.Add("Design.PenWidth");
			coll.Add("Design.PenPattern");
			coll.Add("Design.HatchStyleType");
			coll.Add("Design.HatchPitch");
			coll.Add("Design.HatchWidth");
			coll.Add("Design.Paint");
			coll.Add("Design.CGColor");
			coll.Add("Route.BeamPenetrationAreaType");
			coll.Add("Route.BeamPenetrationAreaHeight");
			coll.Add("Route.BeamPenetrationAreaWidth");
			coll.Add("Route.BeamPenetrationAreaDepth");
			coll.Add("Route.BaseFloorName");
            coll.Add("Route.Height_NoCommand");
            coll.Add("Route.TopHeight");
			coll.Add("Route.BottomHeight");
			coll.Add("Geometry.BasePoint");
			coll.Add("Geometry.Normal");
			coll.Add("Geometry.Vector");

            System.GC.KeepAlive(this);
			return coll;
		}

		/// <summary>
		/// エンティティを編集するために、プロパティボックスに表示するプロパティの一覧を取得します。
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Adds the same IDs as the link list plus StartPoint and EndPoint.
			StringCollection props = base.GetPropertyIDs(arg);

			props.Add("Design.PenColor");
			props.Add("Design.PenWidth");
			props.Add("Design.PenPattern");
			props.Add("Design.HatchStyleType");
			props.Add("Design.HatchPitch");
			props.Add("Design.HatchWidth");
			props.Add("Design.Paint");
			props.Add("Design.CGColor");
			props.Add("Route.BeamPenetrationAreaType");
			props.Add("Route.BeamPenetrationAreaHeight");
			props.Add("Route.BeamPenetrationAreaWidth");
			props.Add("Route.BeamPenetrationAreaDepth");
			props.Add("Route.BaseFloorName");
            props.Add("Route.Height_NoCommand");
            props.Add("Route.TopHeight");
			props.Add("Route.BottomHeight");
			props.Add("Geometry.BasePoint");
			props.Add("Geometry.StartPoint");
			props.Add("Geometry.EndPoint");
			props.Add("Geometry.Normal");
			props.Add("Geometry.Vector");

            System.GC.KeepAlive(this);
			return props;
		}

		/// <summary>
		/// 指定された図形特性の状態を取得します。
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState state = base.GetPropertyState(propertyID);

			// A state set by the base class is kept. Only IDs the base leaves at None are decided
			// here, and any ID not listed stays None.
			if (state == PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyleType")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchPitch")
				{
					state = PropertyState.Normal;
					// Pitch, and width below it, are editable only while a hatch type above 0 is
					// set.
					if (HatchStyleType <= 0)
					{
						// ハッチ種別無し
						state = PropertyState.ReadOnly;
					}
				}
				else if (propertyID == "Design.HatchWidth")
				{
					state = PropertyState.Normal;
					if (HatchStyleType <= 0)
					{
						// ハッチ種別無し
						state = PropertyState.ReadOnly;
					}
				}
				else if (propertyID == "Design.Paint")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BeamPenetrationAreaType")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BeamPenetrationAreaHeight")// 貫通エリアの寸法
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BeamPenetrationAreaWidth") // 貫通エリアの寸法
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BeamPenetrationAreaDepth") // 貫通エリアの寸法
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BaseFloorName") // 基準階名
				{
					state = PropertyState.Normal;
				}
                else if (propertyID == "Route.Height_NoCommand") // 下階の床からの高さ（Option項目用：コマンドの実行なし）
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.TopHeight")// 上面中心の高さ
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Route.BottomHeight")// 下面中心の高さ
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint") //貫通エリアの基準座標
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.StartPoint") // 始点（中央上位置）
				{
					// The derived points, Normal and Vector are read-only in the property box.
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.EndPoint")// 終点（中央下位置）
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Normal")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Vector")
				{
					state = PropertyState.ReadOnly;
				}
			}
            System.GC.KeepAlive(this);
			return state;
		}

		/// <summary>
		/// 指定されたリンクからの通知の場合は、
		/// 指定された情報に応じて、
		/// エンティティを変形させます。
		/// </summary>
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// 基本クラスで処理する
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
				return true;

            // After the base class declines, a notification only checks the overlap. Backup and
            // link removal happen only if the target no longer overlaps, and true is returned
            // either way.
            if (IsDeleteBeamLinkageItem())
            {
                Backup();

                DeleteBeamLinkageItem();
            }

			return true;
		}


		/// <summary>
		/// 指定されたリンクからの通知（リンク対象の図形叉は、
		/// リンクそのものが削除された場合の通知）の場合は、
		/// 指定された情報に応じて、エンティティを変形させます
		/// </summary>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// 基本クラスで処理する
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
				return true;

			// リンク元が削除されたエンティティは、自分も削除する
			Delete();

			// After the base class declines, the area deletes itself, so removing its target also
			// removes it.
			return true;
		}


		/// <summary>
		/// モデル描画に使うDrawEntityを生成して返します。
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// 基準図形
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
				return null;

			Primitive drawPrimitive = primitive;

			bool isPaintFlag = false;

			// In drawing comparison, a hidden primitive is drawn from a copy set to NonHidden,
			// which leaves the stored Paint unchanged.
			if (DrawingsComparison)
			{
				if (drawPrimitive.Paint == PaintFlags.Hidden)
				{
					// 図面比較時は、図形描画状態に応じて表示の状態を切り替える
					isPaintFlag = true;
					drawPrimitive = drawPrimitive.Clone();
					drawPrimitive.Paint = PaintFlags.NonHidden;
				}
			}

            // チェック対象
            if (CheckMode)
            {
                // isPaintFlag shows a copy already exists, so CheckMode recolors that copy instead
                // of cloning again. Either way, the stored primitive keeps its pen color.
                if (!isPaintFlag) drawPrimitive = (Primitive)drawPrimitive.Clone();

                Color checkColor = GetDisplayCheckColor();

                drawPrimitive.SetPenColor(checkColor);
            }
			
			// 図形の描画図形リストを作成して、DrawEntityに入れる
			drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

            System.GC.KeepAlive(this);
			return drawEntity;
		}


		/// <summary>
		/// このエンティティで使われる検索可能なポイントのリストを編集して返します。
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// The point names here are the same strings GetParameter answers, including the OnLine
			// edge names.
			SearchPoints searchPoints = new SearchPoints();

			Point p;

			// 底辺中央下
			p = CenterPointOfLower;
			searchPoints.AddPoint("CenterPointOfLower", p, drawingSurface);

			// 底辺右上
			p = RightTopPointOfLower;
			searchPoints.AddPoint("RightTopPointOfLower", p, drawingSurface);

			// 底辺右下
			p = RightBottomPointOfLower;
			searchPoints.AddPoint("RightBottomPointOfLower", p, drawingSurface);

			// 底辺左上 
			p = LeftTopPointOfLower;
			searchPoints.AddPoint("LeftTopPointOfLower", p, drawingSurface);

			// 底辺左下
			p = LeftBottomPointOfLower;
			searchPoints.AddPoint("LeftBottomPointOfLower", p, drawingSurface);

			// 底辺右
			p = RightPointOfLower;
			searchPoints.AddPoint("RightPointOfLower", p, drawingSurface);

			// 底辺上
			p = TopPointOfLower;
			searchPoints.AddPoint("TopPointOfLower", p, drawingSurface);

			// 底辺左 
			p = LeftPointOfLower;
			searchPoints.AddPoint("LeftPointOfLower", p, drawingSurface);

			// 底辺下
			p = BottomPointOfLower;
			searchPoints.AddPoint("BottomPointOfLower", p, drawingSurface);

			// 上辺中央上
			p = CenterPointOfUpper;
			searchPoints.AddPoint("CenterPointOfUpper", p, drawingSurface);

			// 上辺右上
			p = RightTopPointOfUpper;
			searchPoints.AddPoint("RightTopPointOfUpper", p, drawingSurface);

			// 上辺右下
			p = RightBottomPointOfUpper;
			searchPoints.AddPoint("RightBottomPointOfUpper", p, drawingSurface);

			// 上辺左上 
			p = LeftTopPointOfUpper;
			searchPoints.AddPoint("LeftTopPointOfUpper", p, drawingSurface);

			// 上辺左下
			p = LeftBottomPointOfUpper;
			searchPoints.AddPoint("LeftBottomPointOfUpper", p, drawingSurface);

			// 上辺右
			p = RightPointOfUpper;
			searchPoints.AddPoint("RightPointOfUpper", p, drawingSurface);

			// 上辺上
			p = TopPointOfUpper;
			searchPoints.AddPoint("TopPointOfUpper", p, drawingSurface);

			// 上辺左 
			p = LeftPointOfUpper;
			searchPoints.AddPoint("LeftPointOfUpper", p, drawingSurface);

			// 上辺下
			p = BottomPointOfUpper;
			searchPoints.AddPoint("BottomPointOfUpper", p, drawingSurface);

			// センター
			p = CenterPoint;
			searchPoints.AddPoint("CenterPoint", p, drawingSurface);

			// Adds the four corner-pair midpoints, indices 0 to 3 of get_MiddlePoint, under names
			// from PrmName.
			for (int index = 0; index < 4; index++)
			{
                p = get_MiddlePoint(index);
				searchPoints.AddPoint(PrmName.get_MiddlePoints(index), p, drawingSurface);
			}
			// 線分上１
			p = RightTopPointOfUpper;
			Point p2 = RightTopPointOfLower;
			// Each edge line takes its first end from the same corner that the matching get_OnLine
			// method passes first to Lerp, so both describe the edge in the same direction.
			Line line = new Line(p2, p);
			searchPoints.AddOnLine("OnLineRightTop", line, drawingSurface);

			// 線分上４
			Point p5 = RightBottomPointOfUpper;
			Point p6 = RightBottomPointOfLower;
			Line line7 = new Line(p6, p5);
			searchPoints.AddOnLine("OnLineRightBottom", line7, drawingSurface);

			// 線分下１
			Point p9 = LeftTopPointOfUpper;
			Point p10 = LeftTopPointOfLower;
			Line line11 = new Line(p10, p9);
			searchPoints.AddOnLine("OnLineLeftTop", line11, drawingSurface);

			// 線分下４
			Point p13 = LeftBottomPointOfUpper;
			Point p14 = LeftBottomPointOfLower;
			Line line15 = new Line(p14, p13);
			searchPoints.AddOnLine("OnLineLeftBottom", line15, drawingSurface);

			// 線分左３
			Point p17 = RightTopPointOfLower;
			Point p18 = RightBottomPointOfLower;
			Line line19 = new Line(p18, p17);
			searchPoints.AddOnLine("OnLineRightOfLower", line19, drawingSurface);
			
			// 線分左２
			Point p21 = LeftBottomPointOfLower;
			Point p22 = LeftTopPointOfLower;
			Line line23 = new Line(p22, p21);
			searchPoints.AddOnLine("OnLineLeftOfLower", line23, drawingSurface);

			// 線分左１
			Point p25 = LeftTopPointOfLower;
			Point p26 = RightTopPointOfLower;
			Line line27 = new Line(p26, p25);
			searchPoints.AddOnLine("OnLineTopOfLower", line27, drawingSurface);

			// 線分左４
			Point p29 = RightBottomPointOfLower;
			Point p30 = LeftBottomPointOfLower;
			Line line31 = new Line(p30, p29);
			searchPoints.AddOnLine("OnLineBottomOfLower", line31, drawingSurface);

			// 線分右３
			Point p33 = RightTopPointOfUpper;
			Point p34 = RightBottomPointOfUpper;
			Line line35 = new Line(p34, p33);
			searchPoints.AddOnLine("OnLineRightOfUpper", line35, drawingSurface);

			// 線分右２
			Point p37 = LeftBottomPointOfUpper;
			Point p38 = LeftTopPointOfUpper;
			Line line39 = new Line(p38, p37);
			searchPoints.AddOnLine("OnLineLeftOfUpper", line39, drawingSurface);

			// 線分右１
			Point p41 = LeftTopPointOfUpper;
			Point p42 = RightTopPointOfUpper;
			Line line43 = new Line(p42, p41);
			searchPoints.AddOnLine("OnLineTopOfUpper", line43, drawingSurface);

			// 線分右４
			Point p45 = RightBottomPointOfUpper;
			Point p46 = LeftBottomPointOfUpper;
			Line line47 = new Line(p46, p45);
			searchPoints.AddOnLine("OnLineBottomOfUpper", line47, drawingSurface);


            System.GC.KeepAlive(this);
			return searchPoints;
		}


		/// <summary>
		/// このエンティティに関連づけられたトラッカーのリストを作成して返します
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// トラッカー編集用の作成
			Trackers trackers = new Trackers();

			// ここからトラッカーを表示するための変数生成
			double valvavanM;
			double valvavanH;
			double valvavanV;

            // ビュー座標系で表示の場合は、Zベクトルで表示しないとトラッカーは正しく描画されません。
            Point viewPointVector = Point.ZVector;

            // With a view-coordinate axis, or with no viewport, the Z vector stands in for the
            // view direction; otherwise the viewport's normal is used.
            if (drawingSurface != null)
            {
                Viewport viewpoint = drawingSurface as Viewport;
                if (viewpoint != null)
                {
                    if (viewpoint.BaseAxis != Axis.ViewCoord)
                    {
                        viewPointVector = viewpoint.Normal;
                    }
                }
            }

			Point point25 = Normal;
			valvavanM = System.Math.Abs(viewPointVector.ComponentsOfVector(point25));

			Point point26 = YVector;
			valvavanH = System.Math.Abs(viewPointVector.ComponentsOfVector(point26));

			Point point27 = Vector;
			// The absolute components of the view direction along Normal, YVector and Vector pick
			// the view. Normal must strictly exceed both others to count as plan, and YVector to
			// count as side; ties fall through to the front branch.
			valvavanV = System.Math.Abs(viewPointVector.ComponentsOfVector(point27));

			// 現在表示しているビュー（正面図・側面図・平面図）によって表示するトラッカーのベクトルを決める

			if (valvavanM > valvavanV && valvavanM > valvavanH)
			{
				/* 平面図　上辺を編集可能にさせる */
				Point p1 = Vector;
				Point p2 = Normal;
				Point p3 = RightBottomPointOfLower;
				Point p5 = LeftTopPointOfLower;
				// In plan view, each of the eight face corners gets an edge tracker named after it
				// and paired with the diagonally opposite corner of the same face. These are
				// ModifyRectangleEdge's face 1 names, which change Width and Height.
				Tracker tracker6 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPointOfLower", p5, p3, p2, p1);
				trackers.Add(tracker6);

				Point p7 = Vector;
				Point p8 = Normal;
				Point p9 = RightTopPointOfLower;
				Point p11 = LeftBottomPointOfLower;
				Tracker tracker12 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPointOfLower", p11, p9, p8, p7);
				trackers.Add(tracker12);


				Point p13 = Vector;
				Point p14 = Normal;
				Point p15 = LeftBottomPointOfLower;
				Point p17 = RightTopPointOfLower;
				Tracker tracker18 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPointOfLower", p17, p15, p14, p13);
				trackers.Add(tracker18);
				
				Point p19 = Vector;
				Point p20 = Normal;
				Point p21 = LeftTopPointOfLower;
				Point p23 = RightBottomPointOfLower;
				Tracker tracker24 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPointOfLower", p23, p21, p20, p19);
				trackers.Add(tracker24);

				Point p25 = Vector;
				Point p26 = Normal;
				Point p27 = RightBottomPointOfUpper;
				Point p29 = LeftTopPointOfUpper;
				Tracker tracker30 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPointOfUpper", p29, p27, p26, p25);
				trackers.Add(tracker30);

				Point p31 = Vector;
				Point p32 = Normal;
				Point p33 = RightTopPointOfUpper;
				Point p35 = LeftBottomPointOfUpper;
				Tracker tracker36 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPointOfUpper", p35, p33, p32, p31);
				trackers.Add(tracker36);


				Point p37 = Vector;
				Point p38 = Normal;
				Point p39 = LeftBottomPointOfUpper;
				Point p41 = RightTopPointOfUpper;
				Tracker tracker42 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPointOfUpper", p41, p39, p38, p37);
				trackers.Add(tracker42);
				
				Point p43 = Vector;
				Point p44 = Normal;
				Point p45 = LeftTopPointOfUpper;
				Point p47 = RightBottomPointOfUpper;
				Tracker tracker48 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPointOfUpper", p47, p45, p44, p43);
				trackers.Add(tracker48);
			}
			else if (valvavanH > valvavanM && valvavanH > valvavanV)
			{
				/* 側面図　左辺を編集可にさせる */
				Point p49 = Vector;
				Point p50 = YVector;
				Point p51 = RightTopPointOfLower;
				Point p53 = LeftTopPointOfUpper;
				// Side view pairs corners across the two faces and across the sides:
				// LeftUpperPointOfTop joins LeftTopPointOfUpper with RightTopPointOfLower. These
				// names are ModifyRectangleEdge's face 2 cases, which change Width and Depth.
				Tracker tracker54 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftUpperPointOfTop", p53, p51, p50, p49);
				trackers.Add(tracker54);

				Point p55 = Vector;
				Point p56 = YVector;
				Point p57 = RightTopPointOfUpper;
				Point p59 = LeftTopPointOfLower;
				Tracker tracker60 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftLowerPointOfTop", p59, p57, p56, p55);
				trackers.Add(tracker60);

				Point p61 = Vector;
				Point p62 = YVector;
				Point p63 = LeftTopPointOfLower;
				Point p65 = RightTopPointOfUpper;
				Tracker tracker66 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightUpperPointOfTop", p65, p63, p62, p61);
				trackers.Add(tracker66);

				Point p67 = Vector;
				Point p68 = YVector;
				Point p69 = LeftTopPointOfUpper;
				Point p71 = RightTopPointOfLower;
				Tracker tracker72 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightLowerPointOfTop", p71, p69, p68, p67);
				trackers.Add(tracker72);

				Point p73 = Vector;
				Point p74 = YVector;
				Point p75 = RightBottomPointOfLower;
				Point p77 = LeftBottomPointOfUpper;
				Tracker tracker78 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftUpperPointOfBottom", p77, p75, p74, p73);
				trackers.Add(tracker78);

				Point p79 = Vector;
				Point p80 = YVector;
				Point p81 = RightBottomPointOfUpper;
				Point p83 = LeftBottomPointOfLower;
				Tracker tracker84 = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftLowerPointOfBottom", p83, p81, p80, p79);
				trackers.Add(tracker84);

				Point p85 = Vector;
				Point p86 = YVector;
				Point p87 = LeftBottomPointOfLower;
				Point p89 = RightBottomPointOfUpper;
				Tracker tracker90 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightUpperPointOfBottom", p89, p87, p86, p85);
				trackers.Add(tracker90);

				Point p91 = Vector;
				Point p92 = YVector;
				Point p93 = LeftBottomPointOfUpper;
				Point p95 = RightBottomPointOfLower;
				Tracker tracker96 = CreateModifyRectangleEdgeTracker(drawingSurface, "RightLowerPointOfBottom", p95, p93, p92, p91);
				trackers.Add(tracker96);
			}
			else
			{
				/* 正面図　底辺を編集可にさせる */
				Point p97 = YVector;
				Point p98 = Vector;
				Point p99 = LeftTopPointOfLower;
				Point p101 = LeftBottomPointOfUpper;
				// Front view uses YVector and Vector with cross-face pairs on the left and right
				// sides. The names are ModifyRectangleEdge's face 3 cases, which change Height and
				// Depth.
				Tracker tracker102 = CreateModifyRectangleEdgeTracker(drawingSurface, "BottomUpperPointOfLeft", p101, p99, p98, p97);
				trackers.Add(tracker102);

				Point p103 = YVector;
				Point p104 = Vector;
				Point p105 = LeftTopPointOfUpper;
				Point p107 = LeftBottomPointOfLower;
				Tracker tracker108 = CreateModifyRectangleEdgeTracker(drawingSurface, "BottomLowerPointOfLeft", p107, p105, p104, p103);
				trackers.Add(tracker108);

				Point p109 = YVector;
				Point p110 = Vector;
				Point p111 = LeftBottomPointOfLower;
				Point p113 = LeftTopPointOfUpper;
				Tracker tracker114 = CreateModifyRectangleEdgeTracker(drawingSurface, "TopUpperPointOfLeft", p113, p111, p110, p109);
				trackers.Add(tracker114);

				Point p115 = YVector;
				Point p116 = Vector;
				Point p117 = LeftBottomPointOfUpper;
				Point p119 = LeftTopPointOfLower;
				Tracker tracker120 = CreateModifyRectangleEdgeTracker(drawingSurface, "TopLowerPointOfLeft", p119, p117, p116, p115);
				trackers.Add(tracker120);
				
				Point p121 = YVector;
				Point p122 = Vector;
				Point p123 = RightTopPointOfLower;
				Point p125 = RightBottomPointOfUpper;
				Tracker tracker126 = CreateModifyRectangleEdgeTracker(drawingSurface, "BottomUpperPointOfRight", p125, p123, p122, p121);
				trackers.Add(tracker126);

				Point p127 = YVector;
				Point p128 = Vector;
				Point p129 = RightTopPointOfUpper;
				Point p131 = RightBottomPointOfLower;
				Tracker tracker132 = CreateModifyRectangleEdgeTracker(drawingSurface, "BottomLowerPointOfRight", p131, p129, p128, p127);
				trackers.Add(tracker132);

				Point p133 = YVector;
				Point p134 = Vector;
				Point p135 = RightBottomPointOfLower;
				Point p137 = RightTopPointOfUpper;
				Tracker tracker138 = CreateModifyRectangleEdgeTracker(drawingSurface, "TopUpperPointOfRight", p137, p135, p134, p133);
				trackers.Add(tracker138);

				Point p139 = YVector;
				Point p140 = Vector;
				Point p141 = RightBottomPointOfUpper;
				Point p143 = RightTopPointOfLower;
				Tracker tracker144 = CreateModifyRectangleEdgeTracker(drawingSurface, "TopLowerPointOfRight", p143, p141, p140, p139);
				trackers.Add(tracker144);
			}

			// 範囲指定
			Point yVector = YVector;
			Point p145 = CenterPointOfTop;
			Point p147 = CenterPointOfTop;
			// The six axis trackers push along plus or minus YVector, Vector and Normal, and their
			// names are exactly the branches ModifyOnAxis checks. Each tracker is given the same
			// point for both position arguments.
			Tracker tracker148 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfTop", p147, p145, yVector);
			trackers.Add(tracker148);

			Point yVector1 = YVector * -1;
			Point p149 = CenterPointOfBottom;
			Point p151 = CenterPointOfBottom;
			Tracker tracker152 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfBottom", p151, p149, yVector1);
			trackers.Add(tracker152);

			Point vector = Vector * -1;
			Point p153 = CenterPointOfLeft;
			Point p155 = CenterPointOfLeft;
			Tracker tracker156 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLeft", p155, p153, vector);
			trackers.Add(tracker156);

			Point vector1 = Vector;
			Point p157 = CenterPointOfRight;
			Point p159 = CenterPointOfRight;
			Tracker tracker160 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfRight", p159, p157, vector1);
			trackers.Add(tracker160);

			Point normal = Normal;
			Point p161 = CenterPointOfUpper;
			Point p163 = CenterPointOfUpper;
			Tracker tracker164 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", p163, p161, normal);
			trackers.Add(tracker164);

			Point normal1 = Normal * -1;
			Point p165 = CenterPointOfLower;
			Point p167 = CenterPointOfLower;
			Tracker tracker168 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", p167, p165, normal1);
			trackers.Add(tracker168);

			// 回転			
			Point p169 = Vector;
			Point p170 = Normal;
			Point p171 = BasePoint;
			// The rotate handle sits at BasePoint, the midpoint between the faces, with its angle
			// derived from Normal and Vector.
			Tracker tracker172 = CreateRotateTracker(drawingSurface, p171, GetRotateTrackerAngle(p170, p169, null));
			trackers.Add(tracker172);

			//移動
			Point p173 = BasePoint;
			// The move handle also sits at BasePoint, so every tracker is built from current
			// geometry on each call.
			Tracker tracker174 = CreateMoveTracker(drawingSurface, p173);
			trackers.Add(tracker174);

            System.GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 隠線処理用のエンティティは作成しません。
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Returning null means no hidden-line entity is built for this area.
			return null;
		}

		/// <summary>
		/// このエンティティの状態を示す図形シャドウを作成して返します。
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
				return null;

            Cube shadingPrimitive;

            // 図形を複製します。
            shadingPrimitive = (Cube)primitive.Clone();

            // Shading works on a clone whose lower height is CGHeight plus 1. With CGHeight unset
            // and Height 300 the shading box is 301 high; with 9 stored it is 10.
            shadingPrimitive.ShapeOfLower.Height = CGHeight + 1;

			// チェック対象の場合は、CG色をチェック色にする
			if (CheckMode)
			{
				Color color = GetDisplayCheckColor();

				// CheckMode recolors only the clone, so the stored CG color stays unchanged.
				if (shadingPrimitive != null)
					shadingPrimitive.SetCGColor(color);
			}
			
            shadingPrimitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);

            System.GC.KeepAlive(this);

			return shadingEntity;
		}


		/// <summary>
		/// このエンティティを囲む矩形を取得します。
		/// </summary>
		public override Box GetBoundingBox()
		{
			// This box feeds every overlap test in the linking code, both for this area and,
			// through GetBoundingBox, for its targets.
			Box box = primitive.GetBoundingBox();

            System.GC.KeepAlive(this);
			return box;
		}


		/// <summary>
		/// このエンティティの表示クリップ矩形が、指定されたクリップ矩形と交差しているかどうかを判定します。
		/// </summary>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// エンティティーの基礎座標クリップ矩形の判定
			Point p = BasePoint;
			// Only BasePoint is tested, so an area whose midpoint lies outside the clip box is
			// treated as not intersecting, even if part of it crosses.
			bool isFlag = viewport.ClipBox.Intersects(p);

            System.GC.KeepAlive(this);
			return isFlag;
		}

        /// <summary>
        /// エキスパン用選択集合へのコピー対象かどうかを判定します。
        /// </summary>
        public override bool IsExpSelItem()
        {
            return true;
        }

        /// <summary>
        /// エキスパン用選択集合で使用されるグループ名を取得します。
        /// </summary>
        public override string GetExpSelGroup()
        {
            int i = (int)Type;
            // Combines EntityType and the type name, so areas group by Type; General and
            // GeneralType share value 0.
            string s = EntityType + @"\" + ((BeamPenetrationAreaType)i).ToString();

            System.GC.KeepAlive(this);
            return s;
        }

        /// <summary>
        /// エキスパン用選択集合で使用される項目名を取得します。
        /// </summary>
        public override string GetExpSelItem()
        {
            int i = (int)Type;
            // Returns the same string as the group, so item and group coincide for this entity.
            string s = EntityType + @"\" + ((BeamPenetrationAreaType)i).ToString();

            System.GC.KeepAlive(this);
            return s;
        }

        /// <summary>
        /// ほぼ同一の図形かどうかを判定します。
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            Primitive p1;
            Primitive p2;

            // Anything that is not a BeamPenetrationArea is never a near match.
            BeamPenetrationArea beamPennetrationArea = entity as BeamPenetrationArea;
            if (beamPennetrationArea == null)
            {
                return false;
            }

            p1 = this.primitive;
            p2 = beamPennetrationArea.primitive;

            // External instances are compared at their placed position; a moved clone is used so
            // the stored primitive is untouched.
            if (IsExternal)
            {
                p1 = (Cube)p1.Clone();
                Point basePoint = ExternalBasePoint;
                p1.Move(basePoint);
            }

            if (beamPennetrationArea.IsExternal)
            {
                p2 = (Cube)p2.Clone();
                Point basePoint = beamPennetrationArea.ExternalBasePoint;
                p2.Move(basePoint);
            }

            // Primitives are compared with a tolerance of 0.001, passed to IsNear.
            double factor = 0.001;
            if (!(p1.IsNear(p2, factor)))
            {
                System.GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        #endregion

        #region インターフェース基本メソッド

		/// <summary>
		/// 指定された座標系でエンティティを移動します。
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			Backup();

			// Moves the primitive directly, without going through BasePoint, and without a link
			// check afterwards.
			primitive.Move(arg.MoveVector);

            System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定された座標系でエンティティを回転させます。
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

            // The pivot is moved to the origin, rotated and moved back. Rotating about (100,0,0)
            // first shifts the body by (-100,0,0), then restores that offset after the rotation.
            Point p = -arg.BasePoint;
			primitive.Move(p);
            
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定された座標系でエンティティの大きさを変更します。
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			// Scaling is relative to arg.BasePoint by the same move-apply-move sequence.
			Point p = -arg.BasePoint;
			primitive.Move(p);
			
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this);
		}


		/// <summary>
		/// 指定された座標系でエンティティを反転させます。
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			// Mirroring uses the same sequence, and each axis is flipped only when its flag asks
			// for it.
			Point p = -arg.BasePoint;
			primitive.Move(p);
			
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);

            System.GC.KeepAlive(this);
		}


		/// <summary>
		/// 寸法記入のために指定された座標系でエンティティを変形させます。
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Identical base and move point names return false before Backup runs.
			if (arg.BasePointName == arg.MovePointName)
			{
				// 処理終了
                System.GC.KeepAlive(this);
				return false;
			}

			double depth = 0;

			// Backup runs before the point lookups, so every false return below happens after it.
			Backup();

			// 基準点
			string basePointName = null;
			// Both names are resolved through GetParameter into point text and then parsed. Any
			// name that GetParameter does not know ends the measure with false.
			if (!(GetParameter(arg.BasePointName, ref basePointName)))
			{
                System.GC.KeepAlive(this);
				return false;
			}
			Point basePoint = Point.Parse(basePointName);

			// 移動点
			string movePointName = basePointName;
			if (!(GetParameter(arg.MovePointName, ref movePointName)))
			{
                System.GC.KeepAlive(this);
				return false;
			}
			Point movePoint = Point.Parse(movePointName);

			Point vector = Vector;
			Point normal = Normal;
			// The measure axis relative to Normal and Vector picks the dimension. X and Y edit the
			// lower rectangle, Z edits Depth, and every other axis returns false.
			switch (arg.GetAxisType(normal, vector))
			{
				// 厚み
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
					Rectangle lower = primitive.ShapeOfLower;
					if (!(arg.MeasureMoveRectangle(ref lower, basePoint, movePoint)))
					{
                        System.GC.KeepAlive(this);
						return false;
					}

					// The measured rectangle's width, height and center are copied back onto the
					// lower face one field at a time.
					primitive.ShapeOfLower.Width = lower.Width;
					primitive.ShapeOfLower.Height = lower.Height;
					primitive.ShapeOfLower.Center = lower.Center;

					break;
				// 縦
				case MeasureArg.AxisTypes.AXIS_Z:
					Rectangle shape2 = primitive.ShapeOfLower;
					if (arg.MeasureMoveDepth(shape2, ref depth, basePoint, movePoint, false))
					{
						string end = "OfLower";
						if (arg.MovePointLabel.EndsWith(end))
						{
							// When the moved point belongs to the lower face, the lower center
							// shifts by the change. For Depth 200 measured to 250 it moves by -50
							// along Normal.
							Point moveDepth = (Normal * (Depth - depth));
							primitive.ShapeOfLower.Center += moveDepth;
						}

						primitive.Depth = depth;
					}

					break;
				// 横
				case MeasureArg.AxisTypes.AXIS_YZ:
				case MeasureArg.AxisTypes.AXIS_XZ:
				case MeasureArg.AxisTypes.AXIS_XY:
				case MeasureArg.AxisTypes.AXIS_3D:
				// These axes are not measured, so the result is false even though Backup already
				// ran.
				default:
					// 横の寸法記入はなし（対象外）
                    System.GC.KeepAlive(this);
					return false;
			}
			return true;
		}
		#endregion

        #region 形状インターフェース基本メソッド
		/// <summary>
		/// 図形の配列を作成して返します
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// The list holds a clone, so a caller changing it does not touch this entity.
			PrimitiveList list = new PrimitiveList();

			list.Add(primitive.Clone());

            System.GC.KeepAlive(this);
			return list;
		}
		
		/// <summary>
		/// 指定された座標系でエンティティを変形させます。
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// エンティティを変更する前にバックアップを取る
			Backup();

			double value; // 値
			double depth; // 奥行き
			double width; // 横幅
			double height; // 縦幅
			Point vector;			
			double oldWidth; // 変更前の横
			double oldHeight; // 変更前の縦

			// Top and bottom handles change Height, left and right handles change Width, and upper
			// and lower handles change Depth. Any other name changes nothing, but Backup and the
			// link check still run.
			if ((arg.Name == "CenterPointOfTop") || (arg.Name == "CenterPointOfBottom"))
			{
				if (arg.basePointIsCenter)
				{
					// With a center base, the value is a half size, so it is doubled and the
					// center stays put.
					double height2 = arg.Value * 2;
					height = Calc.GetAboveMinimumValue(false,this.Height, height2); // 縦幅
					primitive.ShapeOfLower.Height = height;
				}
				else
				{
					value = arg.Value;
					oldHeight = Height;
					height = Calc.GetAboveMinimumValue(false, this.Height, value); // 縦幅
					
					if (arg.Name == "CenterPointOfTop")
					{
						// A one-sided drag moves the center by half the change. Height 300 set to
						// 400 from the top gives dv = -50 × YVector, so the center moves +50 along
						// YVector.
						Point dv =  YVector * ((oldHeight - height) * 0.5);
						primitive.ShapeOfLower.Center -= dv;
					}
					else
					{
						Point dv = YVector * ((oldHeight - height) * 0.5);
						primitive.ShapeOfLower.Center += dv;
					}

					primitive.ShapeOfLower.Height = height;
				}
			}
			else if ((arg.Name == "CenterPointOfRight") || (arg.Name == "CenterPointOfLeft"))
			{
				if (arg.basePointIsCenter)
				{
					double width2 = arg.Value * 2;
					width = Calc.GetAboveMinimumValue(false, this.Width, width2); // 横幅
					primitive.ShapeOfLower.Width = width;
				}
				else
				{
					value = arg.Value;
					oldWidth = Width;
					width = Calc.GetAboveMinimumValue(false, this.Width, value); // 横幅
					
					if (arg.Name == "CenterPointOfRight")
					{
						// Width follows the same half-shift rule along Vector, and the sign
						// depends on which side was dragged.
						vector = Vector * ((oldWidth - width) * 0.5);
						primitive.ShapeOfLower.Center -= vector;
					}
					else
					{
						vector = Vector * ((oldWidth - width) * 0.5);
						primitive.ShapeOfLower.Center += vector;
					}

					primitive.ShapeOfLower.Width = width;
				}
			}
			else if ((arg.Name == "CenterPointOfUpper") || (arg.Name == "CenterPointOfLower"))
			{
				if (arg.basePointIsCenter)
				{
					// Symmetric depth change: the center shifts along Normal by half the
					// difference.
					double depth2 = arg.Value * 2;
					double depth1 = Calc.GetAboveMinimumValue(false, Depth, depth2);
					vector = Normal * ((Depth - depth1) * 0.5);
					primitive.ShapeOfLower.Center += vector;
					primitive.Depth = depth1;
				}
				else
				{
					// arg.Value is added to the current Depth. A result of 0 or more is at least
					// 0.01; a negative result means the handle crossed the opposite face.
					depth = arg.Value + Depth;

					if (depth >= 0)
					{
						depth = System.Math.Max(depth, 0.01);

						if (arg.Name == "CenterPointOfLower")
						{
							// For the lower handle, Depth 200 plus 50 gives 250, and the lower
							// center moves by -50 along Normal.
							vector = Normal * (Depth - depth);
							
							primitive.ShapeOfLower.Center += vector;
						}
					}
					else // depth < 0
					{
						// The handle crossed over. For Depth 200 and value -300 from the upper
						// handle, depth becomes 100 and the lower center moves -100 along Normal.
						depth = System.Math.Max(System.Math.Abs(depth), 0.01);
					
						if (arg.Name == "CenterPointOfLower")
						{
							vector = (Normal * Depth);
							primitive.ShapeOfLower.Center += vector;
						}
						else if (arg.Name == "CenterPointOfUpper")
						{
							vector = Normal * depth;
							primitive.ShapeOfLower.Center -= vector;
						}
					}

					primitive.Depth = depth;
				}
			}

			// Any axis edit ends with a link check, because the resized box may no longer overlap
			// its target.
			ResettingLinkageItem();
		}
		#endregion

		#region 縦横方向配置インターフェース

		/// <summary>
		/// 指定された座標系でエンティティのエッジを変形させます。
		/// </summary>
		public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
		{
			double xDirection;
			double yDirection;
			int face;

            // Each tracker name sets the drag signs and the face: face 1 resizes Width and Height,
            // face 2 Width and Depth, and face 3 Height and Depth.
            if (arg.Name == "LeftTopPointOfLower" ||arg.Name == "LeftTopPointOfUpper")
			{
				xDirection = -1;
				yDirection = 1;
				face = 1;
			}
			else if (arg.Name == "LeftBottomPointOfLower" || arg.Name == "LeftBottomPointOfUpper")
			{
				xDirection = -1;
				yDirection = -1;
				face = 1;
			}
            else if (arg.Name == "RightTopPointOfLower" || arg.Name == "RightTopPointOfUpper")
			{
				xDirection = 1;
				yDirection = 1;
				face = 1;
			}
            else if (arg.Name == "RightBottomPointOfLower" || arg.Name == "RightBottomPointOfUpper")
			{
				xDirection = 1;
				yDirection = -1;
				face = 1;
			}
            else if (arg.Name == "LeftUpperPointOfTop" || arg.Name == "LeftUpperPointOfBottom")
			{
				xDirection = -1;
				yDirection = 1;
				face = 2;
			}
            else if (arg.Name == "LeftLowerPointOfTop" || arg.Name == "LeftLowerPointOfBottom")
			{
				xDirection = -1;
				yDirection = -1;
				face = 2;
			}
            else if (arg.Name == "RightUpperPointOfTop" || arg.Name == "RightUpperPointOfBottom")
			{
				xDirection = 1;
				yDirection = 1;
				face = 2;
			}
            else if (arg.Name == "RightLowerPointOfTop" || arg.Name == "RightLowerPointOfBottom")
			{
				xDirection = 1;
				yDirection = -1;
				face = 2;
			}
            else if (arg.Name == "BottomUpperPointOfLeft" || arg.Name == "BottomUpperPointOfRight")
			{
				xDirection = -1;
				yDirection = 1;
				face = 3;
			}
            else if (arg.Name == "BottomLowerPointOfLeft" || arg.Name == "BottomLowerPointOfRight")
			{
				xDirection = -1;
				yDirection = -1;
				face = 3;
			}
            else if (arg.Name == "TopUpperPointOfLeft" || arg.Name == "TopUpperPointOfRight")
			{
				xDirection = 1;
				yDirection = 1;
				face = 3;
			}
            else if (arg.Name == "TopLowerPointOfLeft" || arg.Name == "TopLowerPointOfRight")
			{
				xDirection = 1;
				yDirection = -1;
				face = 3;
			}
			else
			{
                // Unknown names return before Backup and leave both the shape and the link
                // unchanged.
                System.GC.KeepAlive(this);
				return;
			}

			// エンティティを変更する前にバックアップを取る
			Backup();

			double height; // 高さ
			double width; // 横幅 
			double depth; // 奥行き

			if (face == 1)
			{
				// The drag values are signed by direction and kept at 0.01 or more. For Width 100
				// and XValue -150 on a left corner, width is 150, and BasePoint moves 25 along
				// -Vector.
				width= System.Math.Max(arg.XValue * xDirection, 0.01);
				height = System.Math.Max(arg.YValue * yDirection, 0.01);

				Point p1 =Vector * ((width - Width) * 0.5) * xDirection;
				Point p2 =YVector * ((height - Height) * 0.5) * yDirection;
				Point p = BasePoint + (p1 + p2);

				// BasePoint is set first. The Width and Height setters then keep it fixed while
				// resizing, so the opposite edge stays in place.
				BasePoint = p;
				Width = width;
				Height = height;
			}
			else if (face == 2)
			{
				width = System.Math.Max(arg.XValue * xDirection, 0.01);
				// Depth reads YValue with the opposite sign, while the base-point shift still uses
				// yDirection.
				depth = System.Math.Max(arg.YValue * -yDirection, 0.01);

				Point p1 =Vector * ((width - Width) * 0.5) * xDirection;
				Point p2 =Normal * ((depth - Depth) * 0.5) * yDirection;
				Point p = BasePoint + (p1 + p2);

				BasePoint = p;
				Width = width;
				Depth = depth;
			}
			else if (face == 3)
			{
				// Here XValue drives Height along YVector and YValue drives Depth along Normal,
				// and both shifts are summed before the move.
				height = System.Math.Max(arg.XValue * xDirection, 0.01);
				depth = System.Math.Max(arg.YValue * yDirection, 0.01);

				Point p1 = Normal * (depth - Depth) * 0.5 * yDirection;
				Point p2 = YVector * ((height - Height) * 0.5 * xDirection) + p1;				
				Point p = BasePoint + p2;

				BasePoint = p;
				Height = height;
				Depth = depth;
			}
			
			// Like ModifyOnAxis, this ends with a link check once the new size is in place.
			ResettingLinkageItem();
		}

		#endregion
	}
}
