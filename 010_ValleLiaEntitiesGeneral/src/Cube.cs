/// <summary>
/// 直方体を対象とする立体オブジェクトクラスの実装ファイル。
/// </summary>
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.General
{
	/// <summary>
	/// 直方体を対象とする立体オブジェクトクラスです。
	/// </summary>
	[Serializable]
	public class Cube : CommonEntity,
		IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, 
		IModifyOnAxis, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, 
		IStretch, IModifyRectangleEdge, IBeamPenetrationAreaTarget
	{
		/// <summary>
		/// Holds every piece of geometry and display state for this entity; each property below
		/// reads or writes through it. The solid is defined by ShapeOfLower (center, Width, Height,
		/// Normal, Vector) plus Depth. ShapeOfUpper is only read in this class and never assigned.
		/// Geometry changes go through ShapeOfLower, Depth, or the primitive's own Move, Rotate,
		/// Scale and Reverse.
		/// </summary>
		private Primitives.Cube primitive;	// 立体の情報

		/// <summary>
		/// 床適用範囲で作成した図形オブジェクトかどうか。
		/// </summary>
		[NonSerialized]
		public bool IsCutOutRange;	// 床適用範囲で作成した図形オブジェクトかどうか
		/// <summary>
		/// Selects which point BasePoint reports and moves. The BasePoint switch also handles 3 to
		/// 10 (the four lower and four upper corners), not only the three values listed here, and
		/// reads any other value as the lower center. Copy, Read and Write carry it along with the
		/// primitive.
		/// </summary>
		private int arrangeBaseID;	// 配置基点 0:下面、1:上面、2:中心


		/// <summary>
		/// 立体オブジェクトクラスのインスタンスを作成します。
		/// </summary>
		public Cube()
		{
			// This is the only assignment of primitive in the class. Copy and Read fill the
			// existing instance in place instead of replacing it, so the field stays non-null for
			// the object's lifetime.
			this.primitive = new Primitives.Cube();
		}

		/// <summary>
		/// 直方体の法線ベクトルです。
		/// </summary>
		public Math.Point Normal
		{
			get
			{
				// The normal comes from the lower face, so rotating the lower rectangle reorients
				// the whole solid.
				return this.primitive.ShapeOfLower.Normal;
			}
			set
			{
				// Assigning the current value returns before Backup, so a no-op assignment never
				// calls Backup.
				if(this.primitive.ShapeOfLower.Normal == value)
				{
					// GC.KeepAlive(this) keeps this object reachable up to this point, as it does
					// throughout the class; it never affects the returned or stored values.
					GC.KeepAlive(this);
					return;
				}
				// Backup runs before the change, so anything it captures from this entity reflects
				// the old normal.
				this.Backup();
				this.primitive.ShapeOfLower.Normal = value;
			}
		}

		/// <summary>
		/// 直方体の横方向のベクトルです。
		/// </summary>
		public Math.Point Vector
		{
			get
			{
				return this.primitive.ShapeOfLower.Vector;
			}
			set
			{
				if(this.primitive.ShapeOfLower.Vector == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.ShapeOfLower.Vector = value;
			}
		}

		/// <summary>
		/// 直方体の縦方向のベクトルです。
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				// YVector has no setter; it can only change as a consequence of changing Normal or
				// Vector on the lower rectangle.
				Math.Point ret = this.primitive.ShapeOfLower.YVector;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <inheritdoc/>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				// This follows the same pattern as the other pen and colour setters: compare, then
				// Backup, then store, so an unchanged value skips Backup.
				if(this.primitive.PenColor != (short) value)
				{
					this.Backup();
					this.primitive.PenColor = value;
				}
			}
		}

		/// <inheritdoc/>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if(this.primitive.PenWidth != (short) value)
				{
					this.Backup();
					this.primitive.PenWidth = value;
				}
			}
		}

		/// <inheritdoc/>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if(this.primitive.PenPattern != (short) value)
				{
					this.Backup();
					this.primitive.PenPattern = value;
				}
			}
		}

		/// <inheritdoc/>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if(this.primitive.HatchStyle != (short) value)
				{
					this.Backup();
					this.primitive.HatchStyle = value;
					// Changing the style also resets the stored pitch to the standard pitch of the
					// new style, so a custom pitch is lost whenever the style ID changes.
					this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(
						this.primitive.HatchStyle);
					GC.KeepAlive(this);
				}
			}
		}

		/// <inheritdoc/>
		public override short HatchStyleType
		{
			get
			{
				// The type is not stored anywhere; it is derived each time from the stored style
				// ID through the HatchStyles table.
				short ret = Application.HatchStyles.GetHatchStyleType(
					this.primitive.HatchStyle);
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// The local `pitch` holds a style ID, not a pitch: GetNearID picks the style of
				// the requested type closest to the current effective pitch. The HatchPitch getter
				// already substitutes the standard pitch when none is stored.
				short pitch = Application.HatchStyles.GetNearID((short) value, this.HatchPitch);
				if(this.primitive.HatchStyle != pitch)
				{
					this.Backup();
					this.primitive.HatchStyle = pitch;
					
					Primitives.Cube c = this.primitive;
					short s = c.HatchStyle;
					// This fills in a standard pitch only when the new style is positive and no
					// valid pitch (0.1 or more) is stored. Example: stored pitch 0 and new style 5
					// give pitch GetHatchPitch(5); style 0 leaves the pitch untouched.
					if(s > 0 && c.HatchPitch < 0.1F)
					{
						float f = Application.HatchStyles.GetHatchPitch(s);
						this.primitive.HatchPitch = f;		// 有効値がセットされていない場合、標準の間隔
					}
					GC.KeepAlive(this);
				}
			}
		}

		/// <inheritdoc/>
		public override float HatchPitch
		{
			get
			{
				Primitives.Cube c = this.primitive;
				float f = c.HatchPitch;
				// A stored pitch below 0.1 counts as unset. The standard pitch of the current
				// style is returned instead, without being written back.
				if(f < 0.1F)
				{
					short s = c.HatchStyle;
					f = Application.HatchStyles.GetHatchPitch(s);
				}
				GC.KeepAlive(this);
				return f;
			}
			set
			{
				// Values below 0.1 are silently ignored, matching the getter's threshold. After
				// storing, the style is re-picked from the old type (read from the old style) and
				// the new pitch, so the style ID follows the pitch.
				if(this.primitive.HatchPitch != value && value >= 0.1F)
				{
					this.Backup();
					this.primitive.HatchPitch = value;
					this.primitive.HatchStyle = Application.HatchStyles.GetNearID(
						this.HatchStyleType, this.HatchPitch);
					GC.KeepAlive(this);
				}
			}
		}

		/// <inheritdoc/>
		public override short HatchWidth
		{
			get
			{
				// 0は設定されていない状態を表す
				int h = this.primitive.HatchWidth;
				// Callers never see 0: an unset width is reported as 1.
				return (short) (h == 0 ? 1 : h);
			}
			set
			{
				// Assigning 0 is ignored, so the setter can never return the width to the unset
				// state.
				if(this.primitive.HatchWidth != (short) value && value != 0)
				{
					this.Backup();
					this.primitive.HatchWidth = value;
				}
			}
		}

		/// <inheritdoc/>
		public override PaintFlags Paint
		{
			get
			{
				PaintFlags ret = this.primitive.Paint;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Same compare-then-Backup pattern as Normal, so an unchanged paint mode does not
				// call Backup.
				if(this.primitive.Paint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.Paint = value;
				GC.KeepAlive(this);
			}
		}

		/// <inheritdoc/>
		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if(this.primitive.CGColor != value)
				{
					this.Backup();
					this.primitive.CGColor = value;
				}
			}
		}

		/// <summary>
		/// 下面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfLower
		{
			get
			{
				return this.primitive.HideShapeOfLower;
			}
			set
			{
				// The six face-visibility setters compare through their own getter, which reads
				// the same primitive flag. Only an actual change calls Backup.
				if(this.HideShapeOfLower != value)
				{
					this.Backup();
					this.primitive.HideShapeOfLower = value;
				}
			}
		}

		/// <summary>
		/// 上面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfUpper
		{
			get
			{
				return this.primitive.HideShapeOfUpper;
			}
			set
			{
				if(this.HideShapeOfUpper != value)
				{
					this.Backup();
					this.primitive.HideShapeOfUpper = value;
				}
			}
		}

		/// <summary>
		/// 前面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfFront
		{
			get
			{
				return this.primitive.HideShapeOfFront;
			}
			set
			{
				if(this.HideShapeOfFront != value)
				{
					this.Backup();
					this.primitive.HideShapeOfFront = value;
				}
			}
		}

		/// <summary>
		/// 後面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfBack
		{
			get
			{
				return this.primitive.HideShapeOfBack;
			}
			set
			{
				if(this.HideShapeOfBack != value)
				{
					this.Backup();
					this.primitive.HideShapeOfBack = value;
				}
			}
		}

		/// <summary>
		/// 左面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfLeft
		{
			get
			{
				return this.primitive.HideShapeOfLeft;
			}
			set
			{
				if(this.HideShapeOfLeft != value)
				{
					this.Backup();
					this.primitive.HideShapeOfLeft = value;
				}
			}
		}

		/// <summary>
		/// 右面の表示/非表示を取得または設定します。
		/// </summary>
		public bool HideShapeOfRight
		{
			get
			{
				return this.primitive.HideShapeOfRight;
			}
			set
			{
				if(this.HideShapeOfRight != value)
				{
					this.Backup();
					this.primitive.HideShapeOfRight = value;
				}
			}
		}

		/// <summary>
		/// 直方体の横幅を取得または設定します。
		/// </summary>
		public double Width
		{
			get
			{
				return this.primitive.ShapeOfLower.Width;
			}
			set
			{
				// The value is rounded before the comparison, so inputs that round to the current
				// width are not a change. The BasePoint is saved before the resize and restored
				// after it, which keeps the point chosen by ArrangeBaseID fixed. With ID 0 the
				// lower center stays; with a corner ID that corner stays and the opposite side
				// moves by the full change.
				value = Calc.RoundEntity(value);
				if(this.primitive.ShapeOfLower.Width != value)
				{
					this.Backup();
					Math.Point p = this.BasePoint;
					this.primitive.ShapeOfLower.Width = value;
					this.BasePoint = p;
				}
			}
		}

		/// <summary>
		/// 立体の高さを取得または設定します。
		/// </summary>
		public double Height
		{
			get
			{
				return this.primitive.ShapeOfLower.Height;
			}
			set
			{
				// Same as Width: round, then keep BasePoint fixed across the change of the lower
				// rectangle's height.
				value = Calc.RoundEntity(value);
				if(this.primitive.ShapeOfLower.Height != value)
				{
					this.Backup();
					Math.Point basePoint = this.BasePoint;
					this.primitive.ShapeOfLower.Height = value;
					this.BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// 立体の奥行を取得または設定します。
		/// </summary>
		public double Depth
		{
			get
			{
				return this.primitive.Depth;
			}
			set
			{
				// Depth is stored on the primitive rather than on the lower rectangle. BasePoint
				// is still restored afterwards, so with ID 0 the lower face stays and with ID 1
				// the upper face stays while the other face moves.
				value = Calc.RoundEntity(value);
				if(this.primitive.Depth != value)
				{
					this.Backup();
					Math.Point p = this.BasePoint;
					this.primitive.Depth = value;
					this.BasePoint = p;
				}
			}
		}


		/// <summary>
		/// 床面積を取得します。 m2 単位
		/// </summary>
		public double Area
		{
			get
			{
				// Multiplies the lower face's Width and Height, each divided by 1000. Example:
				// 2000 by 3000 gives 2 × 3 = 6, the square-metre figure the summary names.
				double h = this.Height / 1000;
				return this.Width / 1000 * h;
			}
		}

		/// <summary>
		/// 体積を取得します。 m3 単位
		/// </summary>
		public double Volume
		{
			get
			{
				// Area times Depth/1000. Example: an area of 6 and a depth of 2500 give 6 × 2.5 =
				// 15.
				double h = this.Depth / 1000;
				return this.Area * h;
			}
		}

		/// <inheritdoc/>
		public virtual bool IsBeamPenetrationAreaTarget
		{
			get
			{
				// Whether this solid takes part in beam penetration checks depends only on
				// IsIfcBeam.
				return this.IsIfcBeam();
			}
		}

		/// <summary>梁か柱に使われる可能性があるかどうか。 </summary>
		public virtual bool IsBeamAndPillar
		{
			get
			{
				// This is true when either IFC check succeeds.
				return this.IsIfcBeam() || this.IsIfcColumn();
			}
		}

		/// <summary>
		/// 配置基点を取得または設定します。
		/// </summary>
		public int ArrangeBaseID
		{
			get
			{
				// Changing the ID does not move the solid. It only changes which point BasePoint
				// reads and writes afterwards.
				return this.arrangeBaseID;
			}
			set
			{
				if(this.arrangeBaseID != value)
				{
					this.Backup();
					this.arrangeBaseID = value;
				}
			}
		}
		
		/// <summary>
		/// 基点の取得設定の接続先を定義するプロパティ
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				// Mapping: 0 is the lower face center, 1 the upper face center, 2 the midpoint
				// between them, 3 to 6 the lower corners and 7 to 10 the upper corners. Any other
				// value falls through to the lower center below.
				switch(this.ArrangeBaseID)
				{
					case 0:
						return this.CenterPointOfLower;
					case 1:
						return this.CenterPointOfUpper;
					case 2:
						Math.Point pt = this.CenterPointOfUpper;
						// Example: lower center (0,0,0) and upper center (0,0,500) give (0,0,250).
						Math.Point ptCenter = (this.CenterPointOfLower + pt) / 2;
						GC.KeepAlive(this);
						return ptCenter;
					case 3:
						return this.LeftTopPointOfLower;
					case 4:
						return this.RightTopPointOfLower;
					case 5:
						return this.LeftBottomPointOfLower;
					case 6:
						return this.RightBottomPointOfLower;
					case 7:
						return this.LeftTopPointOfUpper;
					case 8:
						return this.RightTopPointOfUpper;
					case 9:
						return this.LeftBottomPointOfUpper;
					case 10:
						return this.RightBottomPointOfUpper;
				}
				return this.CenterPointOfLower;
			}
			set
			{
				// Assigning the current base point returns before Backup.
				if(this.BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				// Every case moves the solid rigidly by setting only ShapeOfLower.Center. The new
				// center is value minus the current offset from the lower center to the reference
				// point. Example for ID 1: lower center (0,0,0), upper center (0,0,500), value
				// (100,0,500) give center1 = (100,0,500) − (0,0,500) = (100,0,0).
				switch(this.ArrangeBaseID)
				{
					case 0:
						this.primitive.ShapeOfLower.Center = value;
						break;

					case 1:
						Math.Point offset = this.CenterPointOfLower;
						Math.Point center1 = value - (this.CenterPointOfUpper - offset);
						this.primitive.ShapeOfLower.Center = center1;
						break;

					case 2:
						Math.Point off2 = this.CenterPointOfLower;
						// The midpoint lies half the lower-to-upper offset above the lower center,
						// so only half of that offset is subtracted.
						Math.Point center2 = value - (this.CenterPointOfUpper - off2)/2;
						this.primitive.ShapeOfLower.Center = center2;
						break;

					case 3:
						Math.Point off3 = this.CenterPointOfLower;
						// Corner cases use the same rule, with the corner's current offset from
						// the lower center. The size and orientation stay unchanged and the chosen
						// corner lands on value.
						Math.Point center3 = value - (this.LeftTopPointOfLower - off3);
						this.primitive.ShapeOfLower.Center = center3;
						break;

					case 4:
						Math.Point off4 = this.CenterPointOfLower;
						Math.Point center4 = value - (this.RightTopPointOfLower - off4);
						this.primitive.ShapeOfLower.Center = center4;
						break;

					case 5:
						Math.Point off5 = this.CenterPointOfLower;
						Math.Point center5 = value - (this.LeftBottomPointOfLower - off5);
						this.primitive.ShapeOfLower.Center = center5;
						break;

					case 6:
						Math.Point off6 = this.CenterPointOfLower;
						Math.Point center6 = value - (this.RightBottomPointOfLower - off6);
						this.primitive.ShapeOfLower.Center = center6;
						break;

					case 7:
						Math.Point off7 = this.CenterPointOfLower;
						Math.Point center7 = value - (this.LeftTopPointOfUpper - off7);
						this.primitive.ShapeOfLower.Center = center7;
						break;

					case 8:
						Math.Point off8 = this.CenterPointOfLower;
						Math.Point center8 = value - (this.RightTopPointOfUpper - off8);
						this.primitive.ShapeOfLower.Center = center8;
						break;

					case 9:
						Math.Point off9 = this.CenterPointOfLower;
						Math.Point center9 = value - (this.LeftBottomPointOfUpper - off9);
						this.primitive.ShapeOfLower.Center = center9;
						break;

					case 10:
						Math.Point off10 = this.CenterPointOfLower;
						Math.Point center10 = value - (this.RightBottomPointOfUpper - off10);
						this.primitive.ShapeOfLower.Center = center10;
						break;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 中心の点を取得します。
		/// </summary>
		public Math.Point CenterPoint
		{
			get
			{
				// This gives the same point as BasePoint with ID 2, but it does not depend on
				// ArrangeBaseID.
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ptCenter = (this.primitive.ShapeOfLower.Center + upper.Center)/2;
				GC.KeepAlive(this);
				return ptCenter;
			}
		}

		/// <summary>
        /// 下面の左下点を取得します
        /// </summary>
        public Math.Point LeftBottomPointOfLower
        {
			get
			{
				// Corner numbering used by get_Edge in these properties: 0 right top, 1 left top,
				// 2 left bottom, 3 right bottom. The upper-face properties use the same numbers.
				Math.Point ret = this.primitive.ShapeOfLower.get_Edge(2);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
        /// 下面の左上点を取得します
        /// </summary>
        public Math.Point LeftTopPointOfLower
        {
            get
            {
				Math.Point ret = this.primitive.ShapeOfLower.get_Edge(1);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
        /// 下面の右下点を取得します
        /// </summary>
        public Math.Point RightBottomPointOfLower
        {
			get
			{
				Math.Point ret = this.primitive.ShapeOfLower.get_Edge(3);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
        /// 下面の右上点を取得します
        /// </summary>
        public Math.Point RightTopPointOfLower
        {
			get
			{
				Math.Point ret = this.primitive.ShapeOfLower.get_Edge(0);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
		/// 下面の中心点を取得します
		/// </summary>
		public Math.Point CenterPointOfLower
		{
			get
			{
				// Reads the stored center directly; every other point of the solid is derived from
				// it.
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				Math.Point center = this.CenterPointOfLower;
				// IsNear is used instead of equality, so a value within its tolerance of the
				// current center is treated as no move.
				if(center.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				// Converts the request into a BasePoint shift. Adding the desired lower-center
				// displacement to the base point and assigning it moves the solid rigidly, so the
				// lower center ends at value whatever ArrangeBaseID is. Backup is called here and
				// again inside the BasePoint setter.
				this.Backup();
				Math.Point off = this.CenterPointOfLower;
				Math.Point off2 = value - off;
                // Example: lower center (0,0,0), target (10,20,0), ArrangeBaseID 1 with base
                // (0,0,500). The new base is (10,20,500), and the solid moves so the lower center
                // is (10,20,0).
                Math.Point center2 = this.BasePoint + off2;
				this.BasePoint = center2;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
        /// 上面の左下点を取得します
        /// </summary>
        public Math.Point LeftBottomPointOfUpper
        {
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_Edge(2);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
        /// 上面の左上点を取得します
        /// </summary>
        public Math.Point LeftTopPointOfUpper
        {
            get
            {
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_Edge(1);
				GC.KeepAlive(this);
				return ret;
            }
        }

		/// <summary>
        /// 上面の右下点を取得します
        /// </summary>
        public Math.Point RightBottomPointOfUpper
        {
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_Edge(3);
				GC.KeepAlive(this);
				return ret;
			}
        }

		/// <summary>
        /// 上面の右上点を取得します
        /// </summary>
        public Math.Point RightTopPointOfUpper
        {
            get
            {
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_Edge(0);
				GC.KeepAlive(this);
				return ret;
            }
        }

		/// <summary>
		/// 上面の中心点を取得します
		/// </summary>
		public Math.Point CenterPointOfUpper
		{
			get
			{
				// Every upper-face property reads ShapeOfUpper afresh, so it always reflects the
				// current lower rectangle and Depth.
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.Center;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Works like the CenterPointOfLower setter: the displacement of the upper center
				// is applied through BasePoint, so the whole solid translates and Depth does not
				// change.
				Math.Point center = this.CenterPointOfUpper;
				if(center.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				Math.Point off = this.CenterPointOfUpper;
				Math.Point off2 = value - off;
                Math.Point center2 = this.BasePoint + off2;
				this.BasePoint = center2;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 下面右辺の中間点を取得します
		/// </summary>
		public Math.Point RightPointOfLower
		{
			get
			{
				// Edge-line numbering used by these midpoint properties: 3 right side, 0 top side,
				// 1 left side, 2 bottom side.
				Math.Point ret = this.primitive.ShapeOfLower.get_EdgeLine(3).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 下面上辺の中間点を取得します
		/// </summary>
		public Math.Point TopPointOfLower
		{
			get
			{
				Math.Point ret = this.primitive.ShapeOfLower.get_EdgeLine(0).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 下面左辺の中間点を取得します
		/// </summary>
		public Math.Point LeftPointOfLower
		{
			get
			{
				Math.Point ret = this.primitive.ShapeOfLower.get_EdgeLine(1).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 下面下辺の中間点を取得します
		/// </summary>
		public Math.Point BottomPointOfLower
		{
			get
			{
				Math.Point ret = this.primitive.ShapeOfLower.get_EdgeLine(2).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 上面右辺の中間点を取得します
		/// </summary>
		public Math.Point RightPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_EdgeLine(3).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 上面上辺の中間点を取得します
		/// </summary>
		public Math.Point TopPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_EdgeLine(0).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 上面左辺の中間点を取得します
		/// </summary>
		public Math.Point LeftPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_EdgeLine(1).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 上面下辺の中間点を取得します
		/// </summary>
		public Math.Point BottomPointOfUpper
		{
			get
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				Math.Point ret = upper.get_EdgeLine(2).Middle;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// index に指定された中間点を取得します
		/// </summary>
		public Math.Point get_MiddlePoint(int index)
		{
			// Averages lower corner index and upper corner index, which gives the middle of the
			// vertical edge at that corner. The numbering is get_Edge's (0 right top to 3 right
			// bottom). CreateSearchPoints passes 0 to 3; GetParameter passes the parsed index
			// unchecked.
			Math.Point pt1 = this.primitive.ShapeOfLower.get_Edge(index);
			Math.Rectangle upper = this.primitive.ShapeOfUpper;
			Math.Point ret = (upper.get_Edge(index) + pt1) / 2;
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
        /// 下面の上辺線上の指定された位置の点を取得します。開始点は左上。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineTopOfLowerPoint(double interpolater)
        {
			// Interpolates between the lower face's right-top and left-top corners. interpolater
			// is passed straight to Line.Lerp, with no clamping to 0..1 in this class.
			Math.Point pt1 = this.LeftTopPointOfLower;
			Math.Point pt = Math.Line.Lerp(this.RightTopPointOfLower, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 下面の左辺線上の指定された位置の点を取得します。開始点は左上。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
			// Uses left top and left bottom of the lower face, with the same unclamped
			// interpolater.
			Math.Point pt1 = this.LeftBottomPointOfLower;
			Math.Point pt = Math.Line.Lerp(this.LeftTopPointOfLower, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 下面の下辺線上の指定された位置の点を取得します。開始点は左下。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
			Math.Point pt1 = this.RightBottomPointOfLower;
			Math.Point pt = Math.Line.Lerp(this.LeftBottomPointOfLower, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 下面の右辺線上の指定された位置の点を取得します。開始点は右上。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineRightOfLowerPoint(double interpolater)
        {
			Math.Point pt1 = this.RightTopPointOfLower;
			Math.Point pt = Math.Line.Lerp(this.RightBottomPointOfLower, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

		/// <summary>
        /// 上面の上辺線上の指定された位置の点を取得します。開始点は左上。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineTopOfUpperPoint(double interpolater)
        {
			Math.Point pt1 = this.LeftTopPointOfUpper;
			Math.Point pt = Math.Line.Lerp(this.RightTopPointOfUpper, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 上面の左辺線上の指定された位置の点を取得します。開始点は左上。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
			Math.Point pt1 = this.LeftBottomPointOfUpper;
			Math.Point pt = Math.Line.Lerp(this.LeftTopPointOfUpper, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 上面の下辺線上の指定された位置の点を取得します。開始点は左下。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
			Math.Point pt1 = this.RightBottomPointOfUpper;
			Math.Point pt = Math.Line.Lerp(this.LeftBottomPointOfUpper, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 上面の右辺線上の指定された位置の点を取得します。開始点は右下。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineRightOfUpperPoint(double interpolater)
        {
			Math.Point pt1 = this.RightTopPointOfUpper;
			Math.Point pt = Math.Line.Lerp(this.RightBottomPointOfUpper, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 左下の縦辺線上の指定された位置の点を取得します。開始点は下面。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineLeftBottomPoint(double interpolater)
        {
			// Vertical-edge variants pass the lower corner to Lerp first and the upper corner
			// second.
			Math.Point pt1 = this.LeftBottomPointOfUpper;
			Math.Point pt2 = this.LeftBottomPointOfLower;
			Math.Point pt = Math.Line.Lerp(pt2, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 左上の縦辺線上の指定された位置の点を取得します。開始点は下面。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineLeftTopPoint(double interpolater)
        {
			Math.Point pt1 = this.LeftTopPointOfUpper;
			Math.Point pt2 = this.LeftTopPointOfLower;
			Math.Point pt = Math.Line.Lerp(pt2, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 右下の縦辺線上の指定された位置の点を取得します。開始点は下面。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        public Math.Point get_OnLineRightBottomPoint(double interpolater)
        {
			Math.Point pt1 = this.RightBottomPointOfUpper;
			Math.Point pt2 = this.RightBottomPointOfLower;
			Math.Point pt = Math.Line.Lerp(pt2, pt1, interpolater);
			GC.KeepAlive(this);
			return pt;
		}

        /// <summary>
        /// 右上の縦辺線上の指定された位置の点を取得します。開始点は下面。
        /// </summary>
        /// <param name="interpolater">指定位置。0 から 1 の間</param>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
        public Math.Point this[double interpolater]
		{
			// The IndexerName attribute makes this indexer the OnLineRightTopPoint member for the
			// runtime. GetParameter reaches it for the name OnLineRightTop, which stands alongside
			// the other get_OnLine… methods.
			get
			{
				Math.Point pt1 = this.RightTopPointOfUpper;
				Math.Point pt2 = this.RightTopPointOfLower;
				Math.Point pt = Math.Line.Lerp(pt2, pt1, interpolater);
				GC.KeepAlive(this);
				return pt;
			}
		}


		/// <summary>
		/// 下面と上面の頂点を取得する
		/// </summary>
		/// <returns>下面の4点、上面の4点の順に並んだ点配列</returns>
		private Math.PointArray GetCubeEdgePoints()
		{
			// Order: lower corners 0 to 3, then upper corners 0 to 3. Indices i and i+4 are the
			// same corner on the two faces, and GetStretchType depends on this layout.
			int i;
			Math.PointArray pts = new Math.PointArray();
			for(i = 0; i < 4; i++)
			{
				Math.Point pt = this.primitive.ShapeOfLower.get_Edge(i);
				pts.Add(pt);
			}
			for(i = 0; i < 4; i++)
			{
                Math.Rectangle upper = this.primitive.ShapeOfUpper;
                Math.Point pt = upper.get_Edge(i);
				pts.Add(pt);
			}
			GC.KeepAlive(this);
			return pts;
		}

		/// <summary>
		/// ストレッチの種類を取得する
		/// </summary>
		/// <param name="cornerFlag">角フラグ</param>
		/// <returns>ストレッチの種類の一覧</returns>
		private Int32Collection GetStretchType(bool[] cornerFlag)
		{
			int i, j, co;
			Int32Collection rets = new Int32Collection();

			// Fewer than 8 flags return an empty list, and Stretch then does nothing.
			if(cornerFlag.Length >= 8)
			{
				// 選択の個数を集計する
				co = 0;
				for(i = 0, j = cornerFlag.Length; i < j; i++)
				{
					if(cornerFlag[i])
					{
						co++;
					}
				}

				// With four or more corners selected, a face type is chosen only when all four of
				// its corners are inside. 0 uses corners 0,1,4,5 (the top side), 1 uses 1,2,5,6
				// (left), 2 uses 2,3,6,7 (bottom), 3 uses 0,3,4,7 (right), 4 the lower face and 5
				// the upper face. CubeStretch gives each type its outward direction.
				if(co > 3)
				{
					if(cornerFlag[0] && cornerFlag[1] && cornerFlag[4] && cornerFlag[5])
					{
						rets.Add(0);
					}

					if(cornerFlag[1] && cornerFlag[2] && cornerFlag[5] && cornerFlag[6])
					{
						rets.Add(1);
					}

					if(cornerFlag[2] && cornerFlag[3] && cornerFlag[6] && cornerFlag[7])
					{
						rets.Add(2);
					}

					if(cornerFlag[0] && cornerFlag[3] && cornerFlag[4] && cornerFlag[7])
					{
						rets.Add(3);
					}

					if(cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
					{
						rets.Add(4);
					}

					if(cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
					{
						rets.Add(5);
					}
				}
				else
				{
                    // With three or fewer corners, one edge is enough: any two adjacent corners of
                    // a face select it. Example: only corners 0 and 1 give types 4 and 0, the two
                    // faces sharing that edge. A single corner selects nothing. The order of
                    // adding does not matter, because CubeStretch only uses Contains.
                    if((cornerFlag[0] && cornerFlag[1]) || 
                        (cornerFlag[1] && cornerFlag[2]) ||
                        (cornerFlag[2] && cornerFlag[3]) ||
                        (cornerFlag[3] && cornerFlag[0]))
                    {
						rets.Add(4);
					}

					if((cornerFlag[4] && cornerFlag[5]) ||
                        (cornerFlag[5] && cornerFlag[6]) ||
                        (cornerFlag[6] && cornerFlag[7]) ||
                        (cornerFlag[7] && cornerFlag[4]))
                    {
						rets.Add(5);
					}

					if(
                        (cornerFlag[0] && cornerFlag[1]) ||
						(cornerFlag[4] && cornerFlag[5]) ||
						(cornerFlag[0] && cornerFlag[4]) ||
						(cornerFlag[1] && cornerFlag[5])
						)
                    {
						rets.Add(0);
					}

					if(
						(cornerFlag[1] && cornerFlag[2]) ||
						(cornerFlag[5] && cornerFlag[6]) ||
						(cornerFlag[1] && cornerFlag[5]) ||
						(cornerFlag[2] && cornerFlag[6])
						)
                    {
						rets.Add(1);
					}

					if(
						(cornerFlag[2] && cornerFlag[3]) ||
						(cornerFlag[6] && cornerFlag[7]) ||
						(cornerFlag[2] && cornerFlag[6]) ||
						(cornerFlag[3] && cornerFlag[7])
						)
                    {
						rets.Add(2);
					}

					if(
						(cornerFlag[3] && cornerFlag[0]) ||
						(cornerFlag[4] && cornerFlag[7]) ||
						(cornerFlag[3] && cornerFlag[7]) ||
						(cornerFlag[0] && cornerFlag[4])
						)
                    {
						rets.Add(3);
					}
				}
			}

			GC.KeepAlive(this);
			return rets;
		}

		/// <summary>
		/// 直方体のストレッチをする
		/// </summary>
		/// <param name="arg">ストレッチの情報</param>
		/// <param name="stretchTypes">ストレッチの種類</param>
		private void CubeStretch(StretchArg arg, Int32Collection stretchTypes)
		{
			double width, height, depth;
			// Builds `move` as the sum of the outward directions of the selected faces: +YVector
			// top, −Vector left, −YVector bottom, +Vector right, −Normal lower, +upper normal
			// upper.
			Math.Point move = Math.Point.Empty;

			if(stretchTypes.Contains(0))
			{
				Math.Point yvector = this.primitive.ShapeOfLower.YVector;
				move += yvector;
			}

			if(stretchTypes.Contains(1))
			{
				move -= this.primitive.ShapeOfLower.Vector;
			}

			if(stretchTypes.Contains(2))
			{
				Math.Point yvector = this.primitive.ShapeOfLower.YVector;
				move -= yvector;
			}

			if(stretchTypes.Contains(3))
			{
				move += this.primitive.ShapeOfLower.Vector;
			}

			if(stretchTypes.Contains(4))
			{
				move -= this.primitive.ShapeOfLower.Normal;
			}

			if(stretchTypes.Contains(5))
			{
				Math.Rectangle upper = this.primitive.ShapeOfUpper;
				move += upper.Normal;
			}

			// The stretch amount for this direction comes from arg. It is then split into per-axis
			// size changes using the components of move along Vector, YVector and Normal.
			double d = arg.GetStretchValue(move);

			double ad1 = move.ComponentsOfVector(this.primitive.ShapeOfLower.Vector);
			double ad2 = move.ComponentsOfVector(this.primitive.ShapeOfLower.YVector);
			double ad3 = move.ComponentsOfVector(this.primitive.ShapeOfLower.Normal);

			double value2 = d * ad1;
			double value3 = d * ad2;
			double value4 = d * ad3;

			double v1 = Math.Point.Valvavan(move, this.primitive.ShapeOfLower.Vector);
			double v2 = Math.Point.Valvavan(move, this.primitive.ShapeOfLower.YVector);
			double v3 = Math.Point.Valvavan(move, this.primitive.ShapeOfLower.Normal);

			// ComponentsOfVector is paired with the sign of the valvavan product, so a face that points
			// against an axis adds size when dragged outward instead of subtracting.
			if(v1 < 0)
			{
				value2 = -value2;
			}

			if(v2 < 0)
			{
				value3 = -value3;
			}

			if(v3 < 0)
			{
				value4 = -value4;
			}

			// New sizes are the old sizes plus the signed per-axis changes.
			height = this.Height + value3;
			width = this.Width + value2;
			depth = this.Depth + value4;

			// If any dimension would fall below 0.01, the entity is deleted instead of resized.
			// Stretch has already called Backup by this point.
			if(height < 0.01 || width < 0.01 || depth < 0.01)
			{
				this.Delete();
				return;
			}

			// Width and height shift the lower center by half their change, which keeps the
			// opposite side in place. Depth uses the full change, and only when the lower face is
			// stretched, because moving the lower face moves the base. Stretching the upper face
			// changes Depth alone. Example: width 1000 stretched by 200 on the right, with a
			// Vector component of 1, gives width 1200 and value5 −100, so the center moves +100
			// along Vector and the left side stays.
			double value5 = (this.Width - width)/2;
			double value6 = (this.Height - height)/2;
			double value7 = this.Depth - depth;

			if(v1 < 0)
			{
				value5 = -value5;
			}

			if(v2 < 0)
			{
				value6 = -value6;
			}

			if(v3 < 0)
			{
				value7 = -value7;
			}

			Math.Point m1 = this.YVector*value6;
			Math.Point m2 = this.Vector*value5;
			Math.Point offset1 = m1 + m2;

			if(stretchTypes.Contains(4))
			{
				Math.Point m3 = this.Normal*value7;
				offset1 = offset1 + m3;
			}

			// Center and sizes are written directly to the primitive, bypassing the Width, Height
			// and Depth setters. BasePoint is therefore not re-anchored, and Calc.Round is used
			// instead of RoundEntity.
			this.primitive.ShapeOfLower.Center -= offset1;
			this.primitive.ShapeOfLower.Center.Round();
			height = Calc.Round(height);
			width = Calc.Round(width);
			depth = Calc.Round(depth);
			this.primitive.ShapeOfLower.Width = width;
			this.primitive.ShapeOfLower.Height = height;
			this.primitive.Depth = depth;
			return;
		}

        /// <summary>
        /// 梁貫通判定に使われる直方体の直方体を取得します。(グローバル座標系)
        /// 複製作成されて取得されます。
        /// </summary>
        /// <returns>直方体データ</returns>
        public virtual Math.Box GetBeamPenetrationAreaBaseBox()
        {
			// For external entities the box is shifted by ExternalBasePoint, so it is expressed in
			// the same coordinates as the summary's global system.
			Math.Box b = this.primitive.GetBeamBox();
			if(this.IsExternal)
			{
				Math.Point p = this.ExternalBasePoint;
				b += p;
			}

			GC.KeepAlive(this);
			return b;
		}

		/// <summary>
		/// 切り抜き範囲用想定の表示設定を行う
		/// </summary>
		public void SetShadingForCutOut()
		{
			// Sets the alpha type and the HL_* flags directly on the primitive, without Backup.
			this.primitive.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.琥珀;
			this.primitive.HL_NoneHiddenLine = true;
			this.primitive.HL_NoneHideMesh = true;
			this.primitive.HL_NoneGapHideMesh = true;
			this.primitive.HL_NoneCrossLineMesh = true;
			this.primitive.HL_NoneHideMeshInEntity = true;
			this.primitive.HL_NoneCrossLineMeshInEntity = true;
			this.primitive.HL_NotHiddenInEntity = true;
			this.primitive.HL_RouteCenterLine = true;
			GC.KeepAlive(this);
		}




		// IEntity プロパティーセット
		/// <inheritdoc/>
		public override string EntityType
		{
			get
			{
				// The entity type string is chosen only from IsCutOutRange.
				if(this.IsCutOutRange)
				{
					return "General.Cube.CutOutRange";
				}
				else
				{
					return "General.Cube.Cube";
				}
			}
		}

		/// <inheritdoc/>
		public override bool UsedBaseFloor
		{
			get
			{
				// The base floor is used exactly when IsModel is true.
				return this.IsModel;
			}
		}

		/// <inheritdoc/>
		public override bool NotFitForViewportBar
		{
			get
			{
				// Cut-out ranges are always excluded. Otherwise the base class decides.
				return this.IsCutOutRange || base.NotFitForViewportBar;
			}
		}

		/// <summary>
		/// 複製作成して返す
		/// </summary>
		/// <returns>複製作成されたオブジェクト</returns>
		public override DbEntity Clone()
		{
			// The clone gets its own primitive, filled by Copy through primitive.Copy, so editing
			// the clone does not touch this entity's geometry.
			Cube newEntity = new Cube();
			newEntity.Copy(this);
			return newEntity;
		}

		/// <inheritdoc/>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied first. Cube-specific state is copied only when the source is a
			// Cube; any other DbEntity supplies base state alone.
			base.Copy(sourceEntity);
			Cube source = sourceEntity as Cube;
			if(source != null)
			{
				this.primitive.Copy(source.primitive);
				this.arrangeBaseID = source.arrangeBaseID;
			}
		}

		/// <inheritdoc/>
		public override void Read(DictionaryReader reader)
		{
			// BaseFloorName is read into baseFloor before base.Read runs. The primitive is then
			// read with an empty key prefix, followed by ArrangeBaseID.
			string str = null;
			reader.ReadString("BaseFloorName", ref str);
            this.baseFloor = str;
			base.Read(reader);
			this.primitive.Read(reader, "");
			reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public override void Write(DictionaryWriter writer)
		{
			// Writes the same keys Read expects: base data, the primitive under an empty prefix,
			// BaseFloorName and ArrangeBaseID. Renaming a key here requires the same change in
			// Read.
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloor);
			writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class recognises are answered there and never reach the Cube branches
			// below.
			if(base.GetParameter(name, ref value))
			{
				return true;
			}

			// s is the normalised name used for matching. The full name is still passed to the
			// parenthesis and bracket parsers for MiddlePoint and the OnLine… names.
			string s = StringConvert.GetParameterName(name);

			// 法線
			if(s == "Normal")
			{
				Math.Point p = this.Normal;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ベクトル
			if(s == "Vector")
			{
				Math.Point p = this.Vector;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// Ｙベクトル
			if(s == "YVector")
			{
				Math.Point p = this.YVector;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ペン色
			if(s == "PenColor")
			{
				short sw = this.PenColor;
				value = sw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ペン太さ
			if(s == "PenWidth")
			{
				short sw = this.PenWidth;
				value = sw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ペンパターン
			if(s == "PenPattern")
			{
				short sw = this.PenPattern;
				value = sw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ハッチング種類
			if(s == "HatchStyleType")
			{
				short sw = this.HatchStyleType;
				value = sw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ハッチング間隔
			if(s == "HatchPitch")
			{
				float fw = this.HatchPitch;
				value = fw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// ハッチングライン太さ
			if(s == "HatchWidth")
			{
				short sw = this.HatchWidth;
				value = sw.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 塗りつぶし
			if(s == "Paint")
			{
				// The int round-trip converts back to PaintFlags, so the value is the enum's
				// ToString text.
				int i = (int) this.Paint;
				value = ((PaintFlags) i).ToString();
				GC.KeepAlive(this);
				return true;
			}

			// CG色
			if(s == "CGColor")
			{
				UInt32 col = this.CGColor;
				value = col.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 横
			if(s == "Width")
			{
				// Sizes are rounded again with RoundEntity before being formatted.
				double d = Calc.RoundEntity(this.Width);
				value = d.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 縦
			if(s == "Height")
			{
				double d = Calc.RoundEntity(this.Height);
				value = d.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 高さ
			if(s == "Depth")
			{
				double d = Calc.RoundEntity(this.Depth);
				value = d.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 床面積
			if(s == "Area")
			{
				double d = this.Area;
				value = d.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 体積
			if(s == "Volume")
			{
				double d = this.Volume;
				value = d.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の表示/非表示
			if(s == "HideShapeOfLower")
			{
				bool b = this.HideShapeOfLower;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の表示/非表示
			if(s == "HideShapeOfUpper")
			{
				bool b = this.HideShapeOfUpper;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 前面の表示/非表示
			if(s == "HideShapeOfFront")
			{
				bool b = this.HideShapeOfFront;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 後面の表示/非表示
			if(s == "HideShapeOfBack")
			{
				bool b = this.HideShapeOfBack;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 左面の表示/非表示
			if(s == "HideShapeOfLeft")
			{
				bool b = this.HideShapeOfLeft;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 右面の表示/非表示
			if(s == "HideShapeOfRight")
			{
				bool b = this.HideShapeOfRight;
				value = b.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 配置基点
			if(s == "ArrangeBaseOfCube")
			{
				int n = this.ArrangeBaseID;
				value = n.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 基点
			if(s == "BasePoint")
			{
				Math.Point p = this.BasePoint;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// CenterPoint
			if(s == "CenterPoint")
			{
				Math.Point p = this.CenterPoint;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の中心点
			if(s == "CenterPointOfLower")
			{
				Math.Point p = this.CenterPointOfLower; 
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の左下点
			if(s == "LeftBottomPointOfLower")
			{
				Math.Point p = this.LeftBottomPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の左上点
			if(s == "LeftTopPointOfLower")
			{
				Math.Point p = this.LeftTopPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の右下点
			if(s == "RightBottomPointOfLower")
			{
				Math.Point p = this.RightBottomPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の右上点
			if(s == "RightTopPointOfLower")
			{
				Math.Point p = this.RightTopPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の中心点
			if(s == "CenterPointOfUpper")
			{
				Math.Point p = this.CenterPointOfUpper; 
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の左下点
			if(s == "LeftBottomPointOfUpper")
			{
				Math.Point p = this.LeftBottomPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の左上点
			if(s == "LeftTopPointOfUpper")
			{
				Math.Point p = this.LeftTopPointOfUpper; 
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の右下点
			if(s == "RightBottomPointOfUpper")
			{
				Math.Point p = this.RightBottomPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の右上点
			if(s == "RightTopPointOfUpper")
			{
				Math.Point p = this.RightTopPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面右辺の中間点
			if(s == "RightPointOfLower")
			{
				Math.Point p = this.RightPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面上辺の中間点
			if(s == "TopPointOfLower")
			{
				Math.Point p = this.TopPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面左辺の中間点
			if(s == "LeftPointOfLower")
			{
				Math.Point p = this.LeftPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面下辺の中間点
			if(s == "BottomPointOfLower")
			{
				Math.Point p = this.BottomPointOfLower;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面右辺の中間点
			if(s == "RightPointOfUpper")
			{
				Math.Point p = this.RightPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面上辺の中間点
			if(s == "TopPointOfUpper")
			{
				Math.Point p = this.TopPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面左辺の中間点
			if(s == "LeftPointOfUpper")
			{
				Math.Point p = this.LeftPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面下辺の中間点
			if(s == "BottomPointOfUpper")
			{
				Math.Point p = this.BottomPointOfUpper;
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 中間点
			if(s == "MiddlePoint")
			{
				// The corner index comes from the parenthesised part of the full name and goes to
				// get_MiddlePoint unchecked.
				int i = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point p = this.get_MiddlePoint(i);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// The bracketed interpolater is parsed once for all OnLine… names below. This happens
			// even when s matches none of them.
			double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);

			// interpolater の指定位置の点

			// 下面の上辺
			if(s == "OnLineTopOfLower")
			{
				Math.Point p = this.get_OnLineTopOfLowerPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の左辺
			if(s == "OnLineLeftOfLower")
			{
				Math.Point p = this.get_OnLineLeftOfLowerPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の下辺
			if(s == "OnLineBottomOfLower")
			{
				Math.Point p = this.get_OnLineBottomOfLowerPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 下面の右辺
			if(s == "OnLineRightOfLower")
			{
				Math.Point p = this.get_OnLineRightOfLowerPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の上辺
			if(s == "OnLineTopOfUpper")
			{
				Math.Point p = this.get_OnLineTopOfUpperPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の左辺
			if(s == "OnLineLeftOfUpper")
			{
				Math.Point p = this.get_OnLineLeftOfUpperPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の下辺
			if(s == "OnLineBottomOfUpper")
			{
				Math.Point p = this.get_OnLineBottomOfUpperPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// 上面の右辺
			if(s == "OnLineRightOfUpper")
			{
				Math.Point p = this.get_OnLineRightOfUpperPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// その左下点
			if(s == "OnLineLeftBottom")
			{
				Math.Point p = this.get_OnLineLeftBottomPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// その左上点
			if(s == "OnLineLeftTop")
			{
				Math.Point p = this.get_OnLineLeftTopPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// その右下点
			if(s == "OnLineRightBottom")
			{
				Math.Point p = this.get_OnLineRightBottomPoint(interpolater);
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// その右上点
			if(s == "OnLineRightTop")
			{
				Math.Point p = this[interpolater];
				value = p.ToString();
				GC.KeepAlive(this);
				return true;
			}

			// An unknown name returns false and leaves value as passed in.
			GC.KeepAlive(this);
			return false;
		}

		/// <inheritdoc/>
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, this compares the raw name. Each value is assigned through its
			// property setter, so Backup, rounding and BasePoint re-anchoring apply. Derived
			// values such as Area, Volume, YVector and the corner points are not handled here.
			if(base.SetParameter(name, value))
			{
				return true;
			}

			// 法線
			if(name == "Normal")
			{
				Math.Point normal = Math.Point.Parse(value);
				this.Normal = normal;
				return true;
			}

			// ベクトル
			if(name == "Vector")
			{
				Math.Point vector = Math.Point.Parse(value);
				this.Vector = vector;
				return true;
			}

			// ペン色
			if(name == "PenColor")
			{
				this.PenColor = (StringConvert.ToInt16(value));
				return true;
			}

			// ペン太さ
			if(name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
				return true;
			}

			// ペンパターン
			if(name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
				return true;
			}

			// ハッチング種類
			if(name == "HatchStyleType")
			{
				// This goes through the HatchStyleType setter, so the stored style becomes the
				// nearest ID of that type for the current pitch.
				this.HatchStyleType = StringConvert.ToInt16(value);
				return true;
			}

			// ハッチング間隔
			if(name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
				return true;
			}

			// ハッチングライン太さ
			if(name == "HatchWidth")
			{
				this.HatchWidth =  StringConvert.ToInt16(value);
				return true;
			}

			// 塗りつぶし
			if(name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
				return true;
			}

			// CG色
			if(name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
				return true;
			}

			// 横
			if(name == "Width")
			{
				this.Width = StringConvert.ToDouble(value);
				return true;
			}

			// 縦
			if(name == "Height")
			{
				this.Height = StringConvert.ToDouble(value);
				return true;
			}

			// 高さ
			if(name == "Depth")
			{
				this.Depth = StringConvert.ToDouble(value);
				return true;
			}

			// 下面の表示/非表示
			if(name == "HideShapeOfLower")
			{
				this.HideShapeOfLower = StringConvert.ToBoolean(value);
				return true;
			}

			// 上面の表示/非表示
			if(name == "HideShapeOfUpper")
			{
				this.HideShapeOfUpper = StringConvert.ToBoolean(value);
				return true;
			}

			// 前面の表示/非表示
			if(name == "HideShapeOfFront")
			{
				this.HideShapeOfFront = StringConvert.ToBoolean(value);
				return true;
			}

			// 後面の表示/非表示
			if(name == "HideShapeOfBack")
			{
				this.HideShapeOfBack = StringConvert.ToBoolean(value);
				return true;
			}

			// 左面の表示/非表示
			if(name == "HideShapeOfLeft")
			{
				this.HideShapeOfLeft = StringConvert.ToBoolean(value);
				return true;
			}

			// 右面の表示/非表示
			if(name == "HideShapeOfRight")
			{
				this.HideShapeOfRight = StringConvert.ToBoolean(value);
				return true;
			}

			// 配置基点
			if(name == "ArrangeBaseOfCube")
			{
				// The parameter name ArrangeBaseOfCube maps to ArrangeBaseID.
				this.ArrangeBaseID = StringConvert.ToInt32(value);
				return true;
			}

			// 基点
			if(name == "BasePoint")
			{
				// The point is read as whichever point the current ArrangeBaseID selects. Setting
				// ArrangeBaseOfCube before or after BasePoint therefore places the solid
				// differently.
				Math.Point p = Math.Point.Parse(value);
				this.BasePoint = p;
				return true;
			}

			// 下面の中心点
			if(name == "CenterPointOfLower")
			{
				Math.Point p = Math.Point.Parse(value);
				this.CenterPointOfLower = p;
				return true;
			}

			// 上面の中心点
			if(name == "CenterPointOfUpper")
			{
				Math.Point p = Math.Point.Parse(value);
				this.CenterPointOfUpper = p;
				return true;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <inheritdoc/>
		public override bool CheckParameters(StringCollection errs)
		{
			// All three checks run even after one fails, so errs collects every problem. The 0.01
			// threshold is the same one CubeStretch uses to delete the entity. errs may be null,
			// in which case only the result is returned.
			bool ret = true;

			// 横
			if(this.Width < 0.01)
			{
				ret = false;
				if(errs != null)
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}

			// 縦
			if(this.Height < 0.01)
			{
				ret = false;
				if(errs != null)
				{
					errs.Add("縦に0以下の数値は指定できません");
				}
			}

			// 高さ
			if(this.Depth < 0.01)
			{
				ret = false;
				if(errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Adds the cube's names to the base list. This list includes CenterPointOfLower and
			// CenterPointOfUpper but not BasePoint, Normal or Vector, which appear only in
			// GetPropertyIDs.
			StringCollection names = base.GetParameterNamesOfParameterLink();

			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");
			names.Add("Shape.Height");
			names.Add("Shape.Width");
			names.Add("Shape.Depth");
			names.Add("Shape.Area");
			names.Add("Shape.Volume");
			names.Add("Display.HideShapeOfLower");
			names.Add("Display.HideShapeOfUpper");
			names.Add("Display.HideShapeOfFront");
			names.Add("Display.HideShapeOfBack");
			names.Add("Display.HideShapeOfLeft");
			names.Add("Display.HideShapeOfRight");
			names.Add("Geometry.ArrangeBaseOfCube");
			names.Add("Geometry.CenterPointOfLower");
			names.Add("Geometry.CenterPointOfUpper");
			GC.KeepAlive(this);
			return names;
		}

		/// <inheritdoc/>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);

			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Design.HatchStyleType");
			ret.Add("Design.HatchPitch");
			ret.Add("Design.HatchWidth");
			ret.Add("Design.Paint");
			ret.Add("Design.CGColor");
			ret.Add("Shape.Height");
			ret.Add("Shape.Width");
			ret.Add("Shape.Depth");
			ret.Add("Shape.Area");
			ret.Add("Shape.Volume");
			ret.Add("Display.HideShapeOfLower");
			ret.Add("Display.HideShapeOfUpper");
			ret.Add("Display.HideShapeOfFront");
			ret.Add("Display.HideShapeOfBack");
			ret.Add("Display.HideShapeOfLeft");
			ret.Add("Display.HideShapeOfRight");
			ret.Add("Geometry.ArrangeBaseOfCube");
			ret.Add("Geometry.BasePoint");
			ret.Add("Geometry.Normal");
			ret.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override PropertyState GetPropertyState(string propertyID)
		{
			// A state is assigned here only when the base class returns None. Pitch and hatch
			// width become read-only when HatchStyleType is 0 or below. Area and Volume, which are
			// computed, are always read-only.
			PropertyState ret = base.GetPropertyState(propertyID);

			if(ret == PropertyState.None)
			{
				if(propertyID == "Design.PenColor")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Design.PenWidth")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Design.PenPattern")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Design.HatchStyleType")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Design.HatchPitch")
				{
					ret = this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
				}
				else if(propertyID == "Design.HatchWidth")
				{
					ret = this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal;
				}
				else if(propertyID == "Design.Paint")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Design.CGColor")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Shape.Height")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Shape.Width")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Shape.Depth")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Shape.Area")
				{
					ret = PropertyState.ReadOnly;
				}
				else if(propertyID == "Shape.Volume")
				{
					ret = PropertyState.ReadOnly;
				}
				else if(propertyID == "Display.HideShapeOfLower")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Display.HideShapeOfUpper")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Display.HideShapeOfFront")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Display.HideShapeOfBack")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Display.HideShapeOfLeft")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Display.HideShapeOfRight")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Geometry.ArrangeBaseOfCube")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Geometry.BasePoint")
				{
					ret = PropertyState.Normal;
				}
				else if(propertyID == "Geometry.Normal")
				{
					ret = PropertyState.ReadOnly;
				}
				else if(propertyID == "Geometry.Vector")
				{
					ret = PropertyState.ReadOnly;
				}
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// A null base draw entity means nothing is drawn for this entity.
			DrawEntity ret = base.CreateBasicDrawEntity(drawingSurface);
			if(ret == null)
			{
				return null;
			}

			Primitive pr = this.primitive;
			bool bDrawingsComparison = false;
			// The primitive is cloned before Paint or the pen colour is changed, so the stored
			// primitive is never altered by drawing. When Paint is ペン色で描画してかつ塗りつぶし it becomes
			// ペン色で描画 on the clone.
			if(this.DrawingsComparison
				&& pr.Paint == PaintFlags.ペン色で描画してかつ塗りつぶし)
			{
				// 重ね表示の場合
				bDrawingsComparison = true;
				pr = (Primitive) pr.Clone();
				pr.Paint = PaintFlags.ペン色で描画;
			}

			// チェックモード中　（３D表示用）
			if(this.CheckMode)
			{
				// If the comparison branch already cloned, that clone is reused, so the primitive
				// is cloned at most once.
				if(!bDrawingsComparison)
				{
					pr = (Primitive) pr.Clone();
				}
				System.Drawing.Color color = this.GetDisplayCheckColor();		// チェックモードの表示色
				pr.SetPenColor(color);
			}

			pr.AddDrawItemsToDrawEntity(ret, drawingSurface);

			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Search-point names match GetParameter names. A point picked here can be read back by
			// name, as MeasureMove does through GetParameter.
			SearchPoints ret = new SearchPoints();

			ret.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
			ret.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
			ret.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
			ret.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
			ret.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
			ret.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
			ret.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
			ret.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
			ret.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);

			ret.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
			ret.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
			ret.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
			ret.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
			ret.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
			ret.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
			ret.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
			ret.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
			ret.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);

			ret.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);

			int i;
			for(i = 0; i < 4; i++)
			{
				Math.Point ptMiddle = this.get_MiddlePoint(i);
				// Middle-point names come from PrmName for indexes 0 to 3, matching
				// get_MiddlePoint's numbering.
				ret.AddPoint(PrmName.get_MiddlePoints(i), ptMiddle, drawingSurface);
			}

			// 面線上の点
			Math.Point pt4;
			Math.Point pt3;
			Math.Line l0;
			Math.Point pt6;
			Math.Point pt5;
			Math.Line l1;
			Math.Point pt8;
			Math.Point pt7;
			Math.Line l2;
			Math.Point pt10;
			Math.Point pt9;
			Math.Line l3;
			Math.Point pt12;
			Math.Point pt11;
			Math.Line l4;
			Math.Point pt14;
			Math.Point pt13;
			Math.Line l5;
			Math.Point pt16;
			Math.Point pt15;
			Math.Line l6;
			Math.Point pt18;
			Math.Point pt17;
			Math.Line l7;
			Math.Point pt20;
			Math.Point pt19;
			Math.Line l8;
			Math.Point pt22;
			Math.Point pt21;
			Math.Line l9;

			// 右上の縦辺
			pt4 = this.RightTopPointOfUpper;
			// Each line is registered under the same OnLine… name GetParameter accepts, with the
			// lower or right-hand end first, as the Lerp calls use.
			pt3 = this.RightTopPointOfLower;
			l0 = new Math.Line(pt3, pt4);
			ret.AddOnLine("OnLineRightTop", l0, drawingSurface);

			// 右下の縦辺
			pt6 = this.RightBottomPointOfUpper;
			pt5 = this.RightBottomPointOfLower;
			l1 = new Math.Line(pt5, pt6);
			ret.AddOnLine("OnLineRightBottom", l1, drawingSurface);

			// 左上の縦辺
			pt8 = this.LeftTopPointOfUpper;
			pt7 = this.LeftTopPointOfLower;
			l2 = new Math.Line(pt7, pt8);
			ret.AddOnLine("OnLineLeftTop", l2, drawingSurface);

			// 左下の縦辺
			pt10 = this.LeftBottomPointOfUpper;
			pt9 = this.LeftBottomPointOfLower;
			l3 = new Math.Line(pt9, pt10);
			ret.AddOnLine("OnLineLeftBottom", l3, drawingSurface);

			// 下面の右辺
			pt12 = this.RightTopPointOfLower;
			pt11 = this.RightBottomPointOfLower;
			l4 = new Math.Line(pt11, pt12);
			ret.AddOnLine("OnLineRightOfLower", l4, drawingSurface);

			// 下面の左辺
			pt14 = this.LeftBottomPointOfLower;
			pt13 = this.LeftTopPointOfLower;
			l5 = new Math.Line(pt13, pt14);
			ret.AddOnLine("OnLineLeftOfLower", l5, drawingSurface);

			// 下面の上辺
			pt16 = this.LeftTopPointOfLower;
			pt15 = this.RightTopPointOfLower;
			l6 = new Math.Line(pt15, pt16);
			ret.AddOnLine("OnLineTopOfLower", l6, drawingSurface);

			// 下面の下辺
			pt18 = this.RightBottomPointOfLower;
			pt17 = this.LeftBottomPointOfLower;
			l7 = new Math.Line(pt17, pt18);
			ret.AddOnLine("OnLineBottomOfLower", l7, drawingSurface);

			// 上面の右辺
			pt20 = this.RightTopPointOfUpper;
			pt19 = this.RightBottomPointOfUpper;
			l8 = new Math.Line(pt19, pt20);
			ret.AddOnLine("OnLineRightOfUpper", l8, drawingSurface);

			// 上面の左辺
			pt22 = this.LeftBottomPointOfUpper;
			pt21 = this.LeftTopPointOfUpper;
			l9 = new Math.Line(pt21, pt22);
			ret.AddOnLine("OnLineLeftOfUpper", l9, drawingSurface);

			// 上面の上辺
			Math.Point pt2 = this.LeftTopPointOfUpper;
			Math.Point pt1 = this.RightTopPointOfUpper;
			Math.Line l10 = new Math.Line(pt1, pt2);
			ret.AddOnLine("OnLineTopOfUpper", l10, drawingSurface);

			// 上面の下辺
			Math.Point pt24 = this.RightBottomPointOfUpper;
			Math.Point pt23 = this.LeftBottomPointOfUpper;
			Math.Line l11 = new Math.Line(pt23, pt24);
			ret.AddOnLine("OnLineBottomOfUpper", l11, drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers ret = new Trackers();

			Math.Matrix transformMatrix;
			// The normal is transformed by the surface matrix when a surface is given. With a null
			// surface the untransformed normal is used for the Z test below.
			Math.Point normal = this.Normal;
			if(drawingSurface != null)
			{
				transformMatrix = drawingSurface.TransformMatrix;
				normal *= transformMatrix;
			}

			// 下面の角のトラッカー
			// 変換後の法線にZ成分がある場合のみ作成する
			if(!Calc.IsNearZero(normal.Z))
			{
				// 面の左上点を基準点にして右下点に動かす
				Tracker trk0 = this.CreateModifyRectangleEdgeTracker(
					drawingSurface,
					"LeftTopPointOfLower",
					this.LeftTopPointOfLower,
					this.RightBottomPointOfLower,
					this.Normal,
					this.Vector);
				// The tracker names are the four names ModifyRectangleEdge accepts. Any other name
				// makes that method return without changes.
				ret.Add(trk0);

				// 面の左下点を基準点にして右上点に動かす
				Tracker trk1 = this.CreateModifyRectangleEdgeTracker(
					drawingSurface,
					"LeftBottomPointOfLower",
					this.LeftBottomPointOfLower,
					this.RightTopPointOfLower,
					this.Normal,
					this.Vector);
				ret.Add(trk1);

				// 面の右上点を基準点にして左下点に動かす
				Tracker trk2 = this.CreateModifyRectangleEdgeTracker(
					drawingSurface,
					"RightTopPointOfLower",
					this.RightTopPointOfLower,
					this.LeftBottomPointOfLower,
					this.Normal,
					this.Vector);
				ret.Add(trk2);

				// 面の右下点を基準点にして左上点に動かす
				Tracker trk3 = this.CreateModifyRectangleEdgeTracker(
					drawingSurface,
					"RightBottomPointOfLower",
					this.RightBottomPointOfLower,
					this.LeftTopPointOfLower,
					this.Normal,
					this.Vector);
				ret.Add(trk3);
			}

			// 線を伸展する
			Tracker trk = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"TopPointOfLower",
				this.TopPointOfLower,
				this.TopPointOfLower,
				this.YVector);
			ret.Add(trk);

			Tracker trk5 = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"BottomPointOfLower",
				this.BottomPointOfLower,
				this.BottomPointOfLower,
				this.YVector*-1);
			ret.Add(trk5);

			Tracker trk6 = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"LeftPointOfLower",
				this.LeftPointOfLower,
				this.LeftPointOfLower,
				this.Vector*-1);
			ret.Add(trk6);

			Tracker trk7 = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"RightPointOfLower",
				this.RightPointOfLower,
				this.RightPointOfLower,
				this.Vector);
			ret.Add(trk7);

			Tracker trk8 = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"CenterPointOfUpper",
				this.CenterPointOfUpper,
				this.CenterPointOfUpper,
				this.Normal);
			ret.Add(trk8);

			Tracker trk9 = this.CreateModifyOnAxisTracker(
				drawingSurface,
				"CenterPointOfLower",
				this.CenterPointOfLower,
				this.CenterPointOfLower,
				this.Normal*-1);
			ret.Add(trk9);

			// 回転トラッカーを作成する
			Tracker trk10 = this.CreateRotateTracker(
				drawingSurface,
				this.BasePoint,
				this.GetRotateTrackerAngle(this.Normal, this.Vector, null));
			ret.Add(trk10);

			// 移動トラッカーを作成する
			Tracker trk11 = this.CreateMoveTracker(drawingSurface, this.BasePoint);
			ret.Add(trk11);
			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity ret = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if(ret == null)
			{
				return null;
			}

			// A null base hidden entity returns before any items are added.
			this.primitive.AddHiddenItemsToHiddenEntity(ret, drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity ret = base.CreateBasicShadingEntity(shadingDocument);
			if(ret == null)
			{
				return null;
			}

			// チェックモード中　（３D表示用）
			if(this.CheckMode)
			{
				// In check mode a clone receives the check colour, and the stored primitive keeps
				// its own CGColor.
				Primitive pr = this.primitive.Clone();
				System.Drawing.Color color = this.GetDisplayCheckColor();		// チェックモードの表示色
				pr.SetCGColor(color);
				pr.AddShadingItemsToShadingEntity(ret, (ShadingCreateSettings) shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(ret, (ShadingCreateSettings) shadingDocument.Settings);
			}

			GC.KeepAlive(this);
			return ret;
		}

		/// <inheritdoc/>
		public override Math.Box GetBoundingBox()
		{
			Math.Box b = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return b;
		}

		/// <inheritdoc/>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// 配置基点が対象となる（IFCエンティティかどうかに関わらず）
			if(clipBox.IsCheckClipByBasePoint)
			{
				Math.Point p = this.BasePoint;
				bool b = clipBox.Intersects(p);
				GC.KeepAlive(this);
				return b;
			}

			{
				bool bIntersect = false;
				// The IFC helper gets the first chance. When it returns true its answer is used;
				// otherwise the base point decides.
				if(this.IntersectsViewportClipBoxOnIfcEntity(clipBox, ref bIntersect))
				{
					return bIntersect;
				}
				Math.Point p = this.BasePoint;
				bool b = clipBox.Intersects(p);
				GC.KeepAlive(this);
				return b;
			}
		}

		/// <inheritdoc/>
		public override bool IsNearShape(Entity entity)
		{
			// Anything that is not a Cube is never near.
			Cube cube2 = entity as Cube;
			if(cube2 == null)
			{
				return false;
			}

			Primitives.Cube p1 = this.primitive;
			Primitives.Cube p2 = cube2.primitive;

			// 外部原点を適用しているエンティティかどうか
			if(this.IsExternal)
			{
				// External entities are compared in shifted coordinates. The clones are moved by
				// ExternalBasePoint, so the stored primitives stay unchanged.
				p1 = (Primitives.Cube) p1.Clone();
				Math.Point pt = this.ExternalBasePoint;
				p1.Move(pt);
			}

			// 外部原点を適用しているエンティティかどうか
			if(cube2.IsExternal)
			{
				p2 = (Primitives.Cube) p2.Clone();
                Math.Point pt = cube2.ExternalBasePoint;
				p2.Move(pt);
			}

			// Shapes count as near when the primitive comparison succeeds within a tolerance of
			// 0.001.
			if(!p1.IsNear(p2, 0.001))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <inheritdoc/>
		public override Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		/// <inheritdoc/>
		public override Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}

		/// <inheritdoc/>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			// Translation is delegated wholly to the primitive after Backup.
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// Moving the base point to the origin, rotating, and moving back rotates the solid
			// about arg.BasePoint rather than about the world origin.
			Math.Point pt = -arg.BasePoint;
			this.primitive.Move(pt);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Scales about arg.BasePoint, with the same translate, apply, translate-back sequence.
			Math.Point pt = -arg.BasePoint;
			this.primitive.Move(pt);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Mirrors about the planes through arg.BasePoint for the chosen axes.
			Math.Point pt = -arg.BasePoint;
			this.primitive.Move(pt);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <inheritdoc/>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Identical point names return false before Backup. The later failures below return
			// false after Backup has already been called.
			if(arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			this.Backup();

			string s = null;
			// 基点
			if(!this.GetParameter(arg.BasePointName, ref s))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Both points are resolved by name through GetParameter and parsed back from their
			// string form.
			Math.Point pt = Math.Point.Parse(s);

			// 移動点
			if(!this.GetParameter(arg.MovePointName, ref s))
			{
                GC.KeepAlive(this);
                return false;
			}

			Math.Point offset = Math.Point.Parse(s);
			Math.Point normal = this.Normal;
			Math.Point yvector = this.Vector;

			// 移動する方向
			switch(arg.GetAxisType(normal, yvector))
			{
				case MeasureArg.AxisTypes.AXIS_X:	// 高さを移動
				case MeasureArg.AxisTypes.AXIS_Y:	// 高さを移動（ただし計測情報の中身が上面の点）
					// X and Y resize the lower rectangle through arg, then copy back its width,
					// height and center. Depth is not changed.
					Math.Rectangle rect = this.primitive.ShapeOfLower;
					if(!arg.MeasureMoveRectangle(ref rect, pt, offset))
					{
						GC.KeepAlive(this);
						return false;
					}
					this.primitive.ShapeOfLower.Width = rect.Width;
					this.primitive.ShapeOfLower.Height = rect.Height;
					this.primitive.ShapeOfLower.Center = rect.Center;
					break;

				case MeasureArg.AxisTypes.AXIS_Z:	// 奥行を移動
					Math.Rectangle rect2 = this.primitive.ShapeOfLower;
					double depth = 0;
					if(arg.MeasureMoveDepth(rect2, ref depth, pt, offset, false))
					{
						// 下面の点を移動した場合は下面の中心を移動する
						string sLower = "OfLower";
						// When the moved point is on the lower face, the lower center shifts by
						// Normal times the depth reduction, which keeps the upper face where it
						// was. Example: depth 500 to 300 moves the center +200 along Normal, and
						// the upper face stays at the old center + 500.
						if(arg.MovePointLabel.EndsWith(sLower))
						{
							Math.Point move = this.Normal*(this.Depth - depth);
							this.primitive.ShapeOfLower.Center += move;
						}
						this.primitive.Depth = depth;
					}
					break;
				default:
					GC.KeepAlive(this);
					return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <inheritdoc/>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitives = new PrimitiveList();
			// A clone is returned, so callers cannot change this entity's primitive through the
			// list.
			primitives.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return primitives;
		}

		/// <inheritdoc/>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Backup runs for every name, including names that match no branch below.
			this.Backup();
			// 下辺の点を短くする
			if(arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				// 基点は中心
				if(arg.basePointIsCenter)
				{
					// When the base point is the center, the value is doubled before the minimum
					// check and only Height changes, which keeps the lower center fixed.
					double v = 2 * arg.Value;
					double value = Calc.GetAboveMinimumValue(false, this.Height, v);
					this.primitive.ShapeOfLower.Height = value;
				}
				else
				{
					double v0 = arg.Value;
					double value = Calc.GetAboveMinimumValue(false, this.Height, v0);
					if(arg.Name == "TopPointOfLower")
					{
						// The center moves by half the size change, which keeps the opposite edge
						// fixed. Example: height 1000 to 1400 through TopPointOfLower moves the
						// center +200 along YVector, so the bottom edge stays at old center − 500.
						Math.Point pt2 = this.YVector * ((this.Height - value)/2);
						this.primitive.ShapeOfLower.Center -= pt2;
					}
					else
					{
						Math.Point pt1 = this.YVector * ((this.Height - value)/2);
						this.primitive.ShapeOfLower.Center += pt1;
					}
					this.primitive.ShapeOfLower.Height = value;
				}
			}
			else if(arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
			{
				// 基点は中心
				if(arg.basePointIsCenter)
				{
					double v = arg.Value * 2;
					double value = Calc.GetAboveMinimumValue(false, this.Width, v);
					this.primitive.ShapeOfLower.Width = value;
				}
				else
				{
					double v = arg.Value;
					double value = Calc.GetAboveMinimumValue(false, this.Width, v);
					if(arg.Name == "RightPointOfLower")
					{
						Math.Point pt = this.Vector*((this.Width - value)/2);
						this.primitive.ShapeOfLower.Center -= pt;
					}
					else
					{
						Math.Point pt1 = this.Vector*((this.Width - value)/2);
						this.primitive.ShapeOfLower.Center += pt1;
					}
					this.primitive.ShapeOfLower.Width = value;
				}
			}
			else if(arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				// 基点は中心
				if(arg.basePointIsCenter)
				{
					// 立体 高さだから２倍
					double v = arg.Value * 2;
					double value = Calc.GetAboveMinimumValue(false, this.Depth, v);

					// Shifting the lower center by half the depth change keeps the middle of the
					// solid fixed. Example: depth 500 to 700 moves the lower face 100 down and the
					// upper face 100 up.
					Math.Point p = this.Normal*((this.Depth - value)/2);
					this.primitive.ShapeOfLower.Center += p;
					this.primitive.Depth = value;
				}
				else
				{
					double v0 = arg.Value;
					// Here arg.Value is added to Depth, so it acts as a change rather than a new
					// size. Results are kept at 0.01 or more.
					double value = this.Depth + v0;
					if(value >= 0)
					{
						value = System.Math.Max(value, 0.01);
						// 下面の中心を動かす
						if(arg.Name == "CenterPointOfLower")
						{
							// When the lower face is dragged, the base moves by the depth
							// difference, so the upper face stays.
							Math.Point p = this.Normal*(this.Depth - value);
							this.primitive.ShapeOfLower.Center += p;
						}
					}
					else
					{
						// 反対側まで動かした場合
						value = System.Math.Max(System.Math.Abs(value), 0.01);
						// 下面の中心を動かす
						if(arg.Name == "CenterPointOfLower")
						{
							Math.Point p = this.Normal*this.Depth;
							this.primitive.ShapeOfLower.Center += p;
						}
						// 上面の中心を動かす
						else if(arg.Name == "CenterPointOfUpper")
						{
							Math.Point p = this.Normal*value;
							this.primitive.ShapeOfLower.Center -= p;
						}
					}
					this.primitive.Depth = value;
				}
			}
		}

		/// <inheritdoc/>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				ushort u = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return u;
			}
			set
			{
				// Only a real change calls Backup and stores the flags.
				if(this.PrimitiveHL_Flags != value)
				{
					this.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <inheritdoc/>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				ShadingSettings.AlphaTypes sat = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return sat;
			}
			set
			{
				// Only a real change calls Backup and stores the alpha type.
				if(this.primitive.ShadingAlphaType != value)
				{
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <inheritdoc/>
		public virtual void Stretch(StretchArg arg)
		{
			// The corner order from GetCubeEdgePoints must match the indices GetStretchType tests.
			Math.PointArray pts = this.GetCubeEdgePoints();
			// 直方体 内側に選択範囲の辺り判定
			bool[] flags = arg.SelectRange.GetIndexOfInsideEdgePoints(pts);
			Int32Collection stretchTypes = this.GetStretchType(flags);
			// Backup and the stretch run only when at least one face type was selected. Otherwise
			// the entity is untouched.
			if(stretchTypes.Count > 0)
			{
				this.Backup();
				this.CubeStretch(arg, stretchTypes);
			}
		}

		/// <inheritdoc/>
		public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
		{
			// 横方向の矢印の設定
			double dir1;
			// 縦方向の矢印の設定
			double dir2;

			// dir1 is the sign of the dragged corner along Vector and dir2 its sign along YVector.
			// Any other name returns before Backup.
			if(arg.Name == "LeftTopPointOfLower")
			{
				dir1 = -1;
				dir2 = 1;
			}
			else if(arg.Name == "LeftBottomPointOfLower")
			{
				dir1 = -1;
				dir2 = -1;
			}
			else if(arg.Name == "RightTopPointOfLower")
			{
				dir1 = 1;
				dir2 = 1;
			}
			else if(arg.Name == "RightBottomPointOfLower")
			{
				dir1 = 1;
				dir2 = -1;
			}
			else
			{
				return;
			}

			this.Backup();
	
			double v1, v2;
			// 横
			v1 = System.Math.Max(arg.XValue * dir1, 0.01);
			// 縦
			v2 = System.Math.Max(arg.YValue * dir2, 0.01);
			// The center moves half the size change toward the dragged corner, so the opposite
			// corner stays. Example: LeftTopPointOfLower with width 1000 to 1400 moves the center
			// −200 along Vector, so the right side stays at the old center + 500.
			Math.Point pt2 = this.YVector*((v2 - this.Height)/2)*dir2;
			Math.Point offset = this.Vector*((v1 - this.Width)/2)*dir1 + pt2;
			Math.Point pt1 = this.CenterPointOfLower + offset;
			// Unlike CubeStretch and ModifyOnAxis, this path uses the public setters. The setters'
			// comparisons, Backup calls, rounding and BasePoint handling therefore apply in this
			// order: center first, then width, then height.
			this.CenterPointOfLower = pt1;
			this.Width = v1;
			this.Height = v2;
		}
	}
}
