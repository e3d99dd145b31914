namespace ValleLia.Entities.General
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using Point = ValleLia.Math.Point;
    using StringCollection = System.Collections.Specialized.StringCollection;

    /// <summary>
    /// 円錐台
    /// </summary>
    [Serializable()]
    public class CubeCylinder : CommonEntity, IMove, IRotate, IScale,
        IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis,
        IModifyRadiusOfCircle, IModifyOnPlane, IDeleteRange,
        IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        #region インスタンス変数

        /// <summary>
        /// プリミティブ
        /// </summary>
        private ValleLia.Primitives.CubeCylinder primitive;

        /// <summary>
        /// 基点の配置ID
        /// </summary>
        private int arrangeBaseID;

        #endregion

        #region コンストラクタ・デストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CubeCylinder()
        {
            // The entity creates its own primitive here, and Copy later fills that same instance
            // in place instead of swapping the reference, so code elsewhere in the class can
            // dereference the field without a null check.
            this.primitive = new ValleLia.Primitives.CubeCylinder();
        }

        #endregion

        #region プロパティ（エンティティの特定）

        /// <summary>
        /// 正面または法線に垂直なベクトル
        /// </summary>
        public ValleLia.Math.Point Vector
        {
            get
            {
                // Vector, Normal and the lower rectangle share one orientation, so reading Vector
                // reads the lower face's front direction; the upper circle's own Vector and
                // YVector are used separately by the stretch code.
                return this.primitive.ShapeOfLower.Vector;
            }
            set
            {
                // An assignment equal to the current value returns before Backup, so setting a
                // property to what it already holds leaves no entry in the backup history; the
                // same guard appears in most setters below.
                if (this.Vector == value)
                {
                    // GC.KeepAlive(this) only keeps the entity reachable up to this point and
                    // changes no state; it appears on most return paths in this class and can be
                    // ignored when reading the logic.
                    GC.KeepAlive(this);
                    return;
                }
                // Backup must run before the write so the saved state is the one before the edit;
                // moving it after the assignment would record the already changed value.
                this.Backup();
                this.primitive.ShapeOfLower.Vector = value;
            }
        }

        /// <summary>
        /// Z軸と正面が成す面から垂直に伸びる軸
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get
            {
                ValleLia.Math.Point vector = this.Vector;
                // YVector is not stored but computed as Cross(Normal, Vector) on every read, so it
                // follows any change to Normal or Vector; swapping the operands would return the
                // opposite direction.
                ValleLia.Math.Point yvector = ValleLia.Math.Point.Cross(this.Normal, vector);
                GC.KeepAlive(this);
                return yvector;
            }
        }

        /// <summary>
        /// 厚さ方向を向く単位ベクトル
        /// </summary>
        public ValleLia.Math.Point Normal
        {
            get
            {
                return this.primitive.ShapeOfLower.Normal;
            }
            set
            {
                if (this.Normal == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.ShapeOfLower.Normal = value;
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// ペンの色番号
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {

                // Each pen setter compares with the current value first, so repeated assignments
                // of the same color, width or pattern do not add backup entries.
                if (this.PenColor != value)
                {
                    this.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// ペンの線幅
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.PenWidth != value)
                {
                    this.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// ペンの線種番号
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.PenPattern != value)
                {
                    this.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// ハッチング種類番号
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle != value)
                {
                    // Changing the hatch style also overwrites the stored pitch with that style's
                    // default from the application hatch table, so a custom pitch set earlier is
                    // lost whenever the style itself changes.
                    this.Backup();
                    this.primitive.HatchStyle = value;
                    this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチング種類種別番号、種類寸法から設定する場合は、
        /// 種類寸法に 0.0 以下を指定する
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // The style type is not stored on the entity; it is looked up from the current
                // HatchStyle number on every read, so setting HatchStyle directly also changes
                // what this returns.
                short hatchStyleType =
                    ValleLia.Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
                GC.KeepAlive(this);
                return hatchStyleType;
            }
            set
            {
                // The setter turns the requested type into a concrete style by asking GetNearID
                // for the style nearest to that type at the current effective pitch (the getter
                // below, which falls back to the table default). If that nearest style equals the
                // current one, nothing is changed and no backup is taken.
                short hatchStyle =
                    ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle != hatchStyle)
                {
                    this.Backup();
                    this.primitive.HatchStyle = hatchStyle;
                    ValleLia.Primitives.CubeCylinder p = this.primitive;
                    short hatchStyle2 = p.HatchStyle;
                    // After the style changes, a stored pitch under 0.1 counts as unset, so it is
                    // replaced by the new style's default; a style number of 0 or less leaves the
                    // stored pitch untouched.
                    if (hatchStyle2 > 0 && p.HatchPitch < 0.1f)
                    {
                        float hatchPitch =
                            ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle2);
                        this.primitive.HatchPitch = hatchPitch;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチング種類寸法
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float hatchPitch = this.primitive.HatchPitch;
                // A stored pitch below 0.1 is treated as unset and the getter substitutes the
                // table default for the current style; for example a stored 0.0 with style 5
                // returns GetHatchPitch(5) rather than 0.0.
                if (hatchPitch < 0.1f)
                {
                    short hatchStyle = this.primitive.HatchStyle;
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values under 0.1 are ignored without a backup, matching the threshold the getter
                // uses, so this setter cannot clear the pitch back to the unset state.
                if (this.primitive.HatchPitch != value &&
                    value >= 0.1f
               )
                {
                    this.Backup();
                    this.primitive.HatchPitch = value;
                    // The arguments are evaluated before the assignment, so HatchStyleType is
                    // looked up from the old style while HatchPitch now returns the new value; the
                    // style is then re-chosen as the nearest match for that type at the new pitch.
                    this.primitive.HatchStyle =
                        ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// ハッチング線幅
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short w = this.primitive.HatchWidth;
                int width;
                // A stored width of 0 is reported as 1, so callers never see a zero hatch width
                // even though the setter is the only place that refuses 0.
                if (w == 0)
                {
                    width = 1;
                }
                else
                {
                    width = w;
                }
                return (short)width;
            }
            set
            {
                // 線幅0指定を禁止する
                if (this.primitive.HatchWidth != value && value != 0)
                {
                    this.Backup();
                    this.primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// 塗り指定フラグ
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags rv = this.primitive.Paint;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                // Paint is compared with the stored flags as a whole, so any difference in the
                // flag combination counts as a change and triggers Backup.
                if (this.primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.Paint = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// CG用色情報
        /// </summary>
        public override UInt32 CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor != value)
                {
                    this.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }
        /// <summary>
        /// 基準面（座標空間の底面）の影響を受けるかどうかを取得する
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                // Whether the base floor applies is not a separate field; it is the inherited
                // IsModel value, so it has no setter here.
                return this.IsModel;
            }
        }

        /// <summary>
        /// 上側の直径
        /// </summary>
        public double DiameterOfUpper
        {
            get
            {
                ValleLia.Primitives.CubeCylinder p = this.primitive;
                // The diameter is derived from the stored radius on each read; for example
                // RadiusOfUpper 2.5 gives 5.0, and setting the diameter writes half the value back
                // as the radius.
                return p.RadiusOfUpper * 2.0;
            }
            set
            {
                // Rounding with RoundEntity happens before the equality test, so a value that
                // rounds to the current one is treated as unchanged and causes no backup.
                value = Calc.RoundEntity(value);
                if (this.DiameterOfUpper != value)
                {
                    this.Backup();
                    // BasePoint is read before the resize and written back after it, so whichever
                    // point ArrangeBaseID selects stays where it was and the lower center is
                    // shifted to compensate; with ArrangeBaseID 0 the write-back sees an equal
                    // point and returns at once.
                    ValleLia.Math.Point baseP = this.BasePoint;
                    this.primitive.RadiusOfUpper = value * 0.5;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// 上側の半径
        /// </summary>
        public double RadiusOfUpper
        {
            get
            {
                return this.primitive.RadiusOfUpper;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.RadiusOfUpper != value)
                {
                    this.Backup();
                    ValleLia.Math.Point baseP = this.BasePoint;
                    // Radius changes use the same capture-and-restore of BasePoint as the diameter
                    // setter, so both routes leave the selected anchor point in place.
                    this.primitive.RadiusOfUpper = value;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// 下側の縦
        /// </summary>
        public double HeightOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.HeightOfLower != value)
                {
                    this.Backup();
                    // Height changes keep BasePoint fixed by the same capture and write-back, so
                    // with ArrangeBaseID 1 or 2 the lower center is moved to hold the upper or
                    // middle point still.
                    ValleLia.Math.Point baseP = this.BasePoint;
                    this.primitive.ShapeOfLower.Height = value;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// 下側の横
        /// </summary>
        public double WidthOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Width;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.WidthOfLower != value)
                {
                    this.Backup();
                    ValleLia.Math.Point baseP = this.BasePoint;
                    this.primitive.ShapeOfLower.Width = value;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// 奥行き
        /// </summary>
        public double Depth
        {
            get
            {
                return this.primitive.Depth;
            }
            set
            {
                // Depth is rounded and compared first, then the anchor chosen by ArrangeBaseID is
                // restored after the primitive's Depth changes, so with ID 1 the lower face moves
                // and the upper center stays put.
                value = Calc.RoundEntity(value);
                if (this.Depth != value)
                {
                    this.Backup();
                    ValleLia.Math.Point baseP = this.BasePoint;
                    this.primitive.Depth = value;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// X軸方向へのオフセット
        /// </summary>
        public double OffsetOfXVector
        {
            get
            {
                return this.primitive.OffsetOfXVector;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.OffsetOfXVector != value)
                {
                    this.Backup();
                    // This setter writes the X offset straight into the primitive without the
                    // BasePoint capture and write-back that the Y offset setter below performs.
                    this.primitive.OffsetOfXVector = value;
                }
            }
        }

        /// <summary>
        /// Y軸方向へのオフセット
        /// </summary>
        public double OffsetOfYVector
        {
            get
            {
                return this.primitive.OffsetOfYVector;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.OffsetOfYVector != value)
                {
                    this.Backup();
                    // The Y offset change is wrapped in the same BasePoint capture and restore as
                    // the size setters, so the point selected by ArrangeBaseID does not move.
                    ValleLia.Math.Point baseP = this.BasePoint;
                    this.primitive.OffsetOfYVector = value;
                    this.BasePoint = baseP;
                }
            }
        }

        /// <summary>
        /// 下側の形状を表示するかどうか
        /// </summary>
        public bool HideShapeOfLower
        {
            get
            {
                return this.primitive.HideShapeOfLower;
            }
            set
            {
                // The hide flags only change what the primitive reports, not the geometry, but
                // they still take a backup so undo restores them.
                if (this.HideShapeOfLower != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfLower = value;
                }
            }
        }

        /// <summary>
        /// 上側の形状を表示するかどうか
        /// </summary>
        public bool HideShapeOfUpper
        {
            get
            {
                return this.primitive.HideShapeOfUpper;
            }
            set
            {
                if (this.HideShapeOfUpper != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfUpper = value;
                }
            }
        }

        /// <summary>
        /// 基点の配置ID
        /// </summary>
        public int ArrangeBaseID
        {
            get
            {
                return this.arrangeBaseID;
            }
            set
            {
                // Changing the ID moves no geometry; it only changes which point BasePoint reports
                // and writes. The getter treats any value other than 0, 1 or 2 like 0, while the
                // setter writes nothing for such values.
                if (this.arrangeBaseID != value)
                {
                    this.Backup();
                    this.arrangeBaseID = value;
                }
            }
        }

        /// <summary>
        /// 傾き角
        /// </summary>
        public double LeanAngle
        {
            get
            {
                ValleLia.Primitives.CubeCylinder p = this.primitive;
                double oy = p.OffsetOfYVector;
                double ox = p.OffsetOfXVector;
                // l is the length of the sideways shift between the faces; for offsets (3, 4), l =
                // 5.
                double l = System.Math.Sqrt(ox * ox + oy * oy);
                // The angle is atan(Depth / l) converted to degrees, so with Depth 5 and l 5 it is
                // 45. With zero offsets and positive Depth the division gives +Infinity and the
                // result is 90; with both zero it is NaN.
                double r = System.Math.Atan(this.Depth / l);
                double rv = Angle.ToDegree(r);
                GC.KeepAlive(this);
                return rv;
            }
        }

        /// <summary>
        /// 基点、主に移動時などに使用する。
        /// 基点の配置IDにより、下面の中心点、上面の中心点、
        /// またはその中間点となる。
        /// </summary>
        public override ValleLia.Math.Point BasePoint
        {
            get
            {
                int arrangeBaseID = this.ArrangeBaseID;
                // ID 0 returns the lower face center, 1 the upper circle center, 2 the midpoint of
                // the two, and any other value falls through to the lower center at the end.
                if (arrangeBaseID == 0)
                {
                    return this.CenterPointOfLower;
                }
                else if (arrangeBaseID == 1)
                {
                    return this.CenterPointOfUpper;
                }
                else if (arrangeBaseID == 2)
                {
                    ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
                    ValleLia.Math.Point p = (this.CenterPointOfLower + centerPointOfUpper) / 2.0;
                    GC.KeepAlive(this);
                    return p;
                }
                GC.KeepAlive(this);
                return this.CenterPointOfLower;
            }
            set
            {
                // This guard uses exact equality, unlike the IsNear check in the center point
                // setters, so a point that differs only by rounding still passes on and takes a
                // backup.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                // Every branch writes only the lower face center, keeping the current vector from
                // the lower to the upper center, so the whole solid is translated rather than
                // reshaped.
                int arrangeBaseID = this.ArrangeBaseID;
                if (arrangeBaseID == 0)
                {
                    this.primitive.ShapeOfLower.Center = value;
                }
                else if (arrangeBaseID == 1)
                {
                    // For ID 1 the lower center is placed at value minus the lower-to-upper
                    // vector; for example lower (0,0,0), upper (1,0,10) and value (5,5,10) give a
                    // new lower center of (4,5,0).
                    ValleLia.Math.Point p1 = this.CenterPointOfLower;
                    ValleLia.Math.Point c13 = this.CenterPointOfUpper - p1;
                    ValleLia.Math.Point c14 = value - c13;
                    this.primitive.ShapeOfLower.Center = c14;
                }
                else if (arrangeBaseID == 2)
                {
                    // For ID 2 only half the lower-to-upper vector is subtracted; with lower
                    // (0,0,0), upper (2,0,10) and value (3,3,3) the half vector is (1,0,5) and the
                    // new lower center is (2,3,-2).
                    ValleLia.Math.Point p2 = this.CenterPointOfLower;
                    ValleLia.Math.Point c15 = (this.CenterPointOfUpper - p2) / 2.0;
                    ValleLia.Math.Point c16 = value - c15;
                    this.primitive.ShapeOfLower.Center = c16;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// CubeCylinder の中心点を取得する
        /// </summary>
        public ValleLia.Math.Point CenterPoint
        {
            get
            {
                ValleLia.Math.Circle upper = this.primitive.ShapeOfUpper;
                // CenterPoint is always the midpoint of the two face centers, independent of
                // ArrangeBaseID, so it equals BasePoint only when ArrangeBaseID is 2.
                ValleLia.Math.Point p = (this.primitive.ShapeOfLower.Center + upper.Center) / 2.0;
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の中心点
        /// </summary>
        public ValleLia.Math.Point CenterPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Center;
            }
            set
            {
                ValleLia.Math.Point c = this.CenterPointOfLower;
                // A tolerance comparison (IsNear) decides whether the point has changed, so tiny
                // differences are ignored here even though BasePoint uses exact equality.
                if (c.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                ValleLia.Math.Point p1 = this.CenterPointOfLower;
                // The move is applied as a delta through BasePoint, so the arrangement-specific
                // logic is reused and the solid is translated as a whole. For example, lower
                // (0,0,0) and value (2,0,0) give delta (2,0,0), and the lower center ends at
                // (2,0,0) for any ID. Backup runs here and again inside the BasePoint setter.
                ValleLia.Math.Point delta = value - p1;
                ValleLia.Math.Point basePoint = this.BasePoint + delta;
                this.BasePoint = basePoint;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 上面円の中心点
        /// </summary>
        public ValleLia.Math.Point CenterPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.Center;
                GC.KeepAlive(this);
                return p;
            }
            set
            {
                // Setting the upper center translates the whole solid by the difference between
                // the requested and current upper centers; depth, radius and offsets are left as
                // they are.
                ValleLia.Math.Point cp = this.CenterPointOfUpper;
                if (cp.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                ValleLia.Math.Point pt = this.CenterPointOfUpper;
                // As with the lower center, the delta is routed through BasePoint so all three
                // arrangement modes end with the upper center at value.
                ValleLia.Math.Point delta = value - pt;
                ValleLia.Math.Point basePoint = this.BasePoint + delta;
                this.BasePoint = basePoint;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 底面矩形の中央下辺
        /// </summary>
        public ValleLia.Math.Point BottomPointOfLower
        {
            get
            {
                // In this class edge lines are indexed 0 top, 1 left, 2 bottom and 3 right of the
                // lower rectangle, and Lerp(0.5) takes the midpoint; the four midpoint properties
                // below follow the same mapping.
                ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(2);
                ValleLia.Math.Point p = el.Lerp(0.5);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の中央上辺
        /// </summary>
        public ValleLia.Math.Point TopPointOfLower
        {
            get
            {
                ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(0);
                ValleLia.Math.Point p = el.Lerp(0.5);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の中央右辺
        /// </summary>
        public ValleLia.Math.Point RightPointOfLower
        {
            get
            {
                ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(3);
                ValleLia.Math.Point p = el.Lerp(0.5);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の中央左辺
        /// </summary>
        public ValleLia.Math.Point LeftPointOfLower
        {
            get
            {
                ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(1);
                ValleLia.Math.Point p = el.Lerp(0.5);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の左下の点
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfLower
        {
            get
            {
                // Corner indices of the lower rectangle are used as 0 right-top, 1 left-top, 2
                // left-bottom and 3 right-bottom; GetStretchType's flag pairs depend on this
                // order.
                ValleLia.Math.Point p = this.primitive.ShapeOfLower.get_Edge(2);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の左上の点
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfLower
        {
            get
            {
                ValleLia.Math.Point p = this.primitive.ShapeOfLower.get_Edge(1);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の右下の点
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfLower
        {
            get
            {
                ValleLia.Math.Point p = this.primitive.ShapeOfLower.get_Edge(3);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 底面矩形の右上の点
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfLower
        {
            get
            {
                ValleLia.Math.Point p = this.primitive.ShapeOfLower.get_Edge(0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の下辺
        /// </summary>
        public ValleLia.Math.Point BottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                // On the upper circle get_Edge is used as 0 right, 1 top, 2 left and 3 bottom, a
                // different order from the rectangle's corner indices.
                ValleLia.Math.Point p = c.get_Edge(3);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の上辺
        /// </summary>
        public ValleLia.Math.Point TopPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.get_Edge(1);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の右辺
        /// </summary>
        public ValleLia.Math.Point RightPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.get_Edge(0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の左辺
        /// </summary>
        public ValleLia.Math.Point LeftPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.get_Edge(2);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の右上の点
        /// </summary>
        public ValleLia.Math.Point RightTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                // The diagonal points use GetPointInCircumference with 45, 135, 225 and 315, so
                // the indexer below takes its angle in the same units.
                ValleLia.Math.Point p = c.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の左上の点
        /// </summary>
        public ValleLia.Math.Point LeftTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.GetPointInCircumference(90.0 + 45.0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の左下の点
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.GetPointInCircumference(180.0 + 45.0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上面の円周の右下の点
        /// </summary>
        public ValleLia.Math.Point RightBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point p = c.GetPointInCircumference(270.0 + 45.0);
                GC.KeepAlive(this);
                return p;
            }
        }

        /// <summary>
        /// 上辺線上の点
        /// </summary>
        /// <param name="interpolater">補完値</param>
        /// <returns>点</returns>
        public ValleLia.Math.Point get_OnLineTopOfLower(double interpolater)
        {
            ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(0);
            // The interpolater is handed straight to Lerp on the chosen edge; 0.5 gives the
            // midpoint as TopPointOfLower uses, and the string form is reached through
            // GetParameter with a bracketed argument.
            ValleLia.Math.Point p = el.Lerp(interpolater);
            GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 左辺線上の点
        /// </summary>
        /// <param name="interpolater">補完値</param>
        /// <returns>点</returns>
        public ValleLia.Math.Point get_OnLineLeftOfLower(double interpolater)
        {
            ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(1);
            ValleLia.Math.Point p = el.Lerp(interpolater);
            GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 下辺線上の点
        /// </summary>
        /// <param name="interpolater">補完値</param>
        /// <returns>点</returns>
        public ValleLia.Math.Point get_OnLineBottomOfLower(double interpolater)
        {
            ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(2);
            ValleLia.Math.Point p = el.Lerp(interpolater);
            GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 右辺線上の点
        /// </summary>
        /// <param name="interpolater">補完値</param>
        /// <returns>点</returns>
        public ValleLia.Math.Point get_OnLineRightOfLower(double interpolater)
        {
            ValleLia.Math.Line el = this.primitive.ShapeOfLower.get_EdgeLine(3);
            ValleLia.Math.Point p = el.Lerp(interpolater);
            GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// 上面円周線上の点
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns>点</returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineCircumOfUpper")]
        public ValleLia.Math.Point this[double angle]
        {
            get
            {
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                // The IndexerName attribute publishes this indexer under the name
                // OnLineCircumOfUpper instead of the default, while GetParameter exposes the same
                // lookup under the name OnLineOfUpper.
                ValleLia.Math.Point p = c.GetPointInCircumference(angle);
                GC.KeepAlive(this);
                return p;
            }
        }
        #endregion

        #region プロパティ用メソッド

        /// <summary>
        /// CubeCylinder の引出点を取得する
        /// </summary>
        /// <returns>引出点配列</returns>
        PointArray GetCubeCylinderEdgePoints(Viewport viewport)
        {
            // The ten points are added in a fixed order that GetStretchType relies on: indexes 0-3
            // are the lower corners, 4-7 the upper circle's top, left, bottom and right points,
            // and 8-9 two view-dependent points on the upper circle.
            PointArray edgePoints = new PointArray();
            int id = 0;
            while (id < 4)
            {
                // Corners are taken by get_Edge index 0 to 3, so flag index i in GetStretchType
                // refers to lower corner i.
                ValleLia.Math.Point q1 = this.primitive.ShapeOfLower.get_Edge(id);
                edgePoints.Add(q1);
                id++;
            }
            // The upper points go in as top, left, bottom, right, which becomes flags 4, 5, 6 and
            // 7; reordering these lines would change which stretch types each selected point
            // enables.
            ValleLia.Math.Point topPoint = this.TopPointOfUpper;
            ValleLia.Math.Point leftPoint = this.LeftPointOfUpper;
            ValleLia.Math.Point BottomPoint = this.BottomPointOfUpper;
            ValleLia.Math.Point rightPoint = this.RightPointOfUpper;
            // 円の左右点
            edgePoints.Add(topPoint);
            edgePoints.Add(leftPoint);
            edgePoints.Add(BottomPoint);
            edgePoints.Add(rightPoint);

            // The lower normal is taken into view coordinates, turned by Vertical() there and
            // mapped back with the reverse matrix, so the resulting direction depends on the
            // current view rather than only on the solid.
            Matrix transformMatrix = viewport.TransformMatrix;

            ValleLia.Math.Point normal =
                this.primitive.ShapeOfLower.Normal * transformMatrix;
            normal = normal.Vertical();
            Matrix transformReverseMatrix =
                viewport.TransformReverseMatrix;
            normal *= transformReverseMatrix;

            // Scaling that direction by RadiusOfUpper and adding it to and subtracting it from the
            // upper center yields points 8 and 9, which the same view-dependent construction in
            // CreateTrackers also uses for its edge-on radius handles.
            ValleLia.Math.Point vNormal =
                normal *
                this.primitive.RadiusOfUpper;
            ValleLia.Math.Point p1 = this.primitive.ShapeOfUpper.Center - vNormal;
            ValleLia.Math.Point p2 = this.primitive.ShapeOfUpper.Center + vNormal;
            // 円中心の上下点
            edgePoints.Add(p1);
            edgePoints.Add(p2);
            GC.KeepAlive(this);
            return edgePoints;
        }

        /// <summary>
        /// 伸縮する位置を取得する
        /// </summary>
        /// <param name="cornerFlag">角のフラグ</param>
        /// <param name="axisStretch">軸の伸縮座標空間の平面、CubeCylinder の位置によって下底面か上底面のいずれか</param>
        /// <returns>伸縮する位置</returns>
        Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag, ref AxisStretch axisStretch)
        {
            // The result lists stretch type numbers, while axisStretch is a ref value that both
            // this method and CubeCylinderStretch read; the caller starts it at None.
            Int32Collection stretchTypes = new Int32Collection();
            // With fewer than ten flags nothing is added, so Stretch sees an empty list and
            // neither backs up nor changes the entity.
            if (cornerFlag.Length >= 10)
            {
                // All four lower corners inside the selection add type 10 with axis Lower; all six
                // upper points add type 11 with axis Upper. If both hold, axis ends as Upper
                // because the second assignment overwrites the first.
                if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
                {
                    stretchTypes.Add(10);
                    axisStretch = AxisStretch.Lower;
                }
                if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7] &&
                    cornerFlag[8] && cornerFlag[9]
                   )
                {
                    stretchTypes.Add(11);
                    axisStretch = AxisStretch.Upper;
                }
                // Each pair of neighboring lower corners adds an edge type: corners 0 and 1 give
                // 0, 1 and 2 give 1, 2 and 3 give 2, and 3 and 0 give 3. When the whole upper face
                // is already selected, axis becomes Upper_LwEdge.
                if (cornerFlag[0] && cornerFlag[1])
                {
                    stretchTypes.Add(0);
                    if (axisStretch == AxisStretch.Upper)
                    {
                        axisStretch = AxisStretch.Upper_LwEdge;
                    }
                }
                if (cornerFlag[1] && cornerFlag[2])
                {
                    stretchTypes.Add(1);
                    if (axisStretch == AxisStretch.Upper)
                    {
                        axisStretch = AxisStretch.Upper_LwEdge;
                    }
                }
                if (cornerFlag[2] && cornerFlag[3])
                {
                    stretchTypes.Add(2);
                    if (axisStretch == AxisStretch.Upper)
                    {
                        axisStretch = AxisStretch.Upper_LwEdge;
                    }
                }
                if (cornerFlag[3] && cornerFlag[0])
                {
                    stretchTypes.Add(3);
                    if (axisStretch == AxisStretch.Upper)
                    {
                        axisStretch = AxisStretch.Upper_LwEdge;
                    }
                }

                // Upper circle types 4-7 are considered only while axis is still None, that is,
                // when neither whole face was selected, and each needs its matching lower edge
                // type plus the upper point; for example flags 0, 1 and 4 give {0, 4}.
                if (axisStretch == AxisStretch.None)
                {
                    if (stretchTypes.Contains(0) && cornerFlag[4])
                    {
                        stretchTypes.Add(4);
                    }
                    if (stretchTypes.Contains(1) && cornerFlag[5])
                    {
                        stretchTypes.Add(5);
                    }
                    if (stretchTypes.Contains(2) && cornerFlag[6])
                    {
                        stretchTypes.Add(6);
                    }
                    if (stretchTypes.Contains(3) && cornerFlag[7])
                    {
                        stretchTypes.Add(7);
                    }
                }

                // This check decides whether the front and back points 8 and 9 may be used, based
                // on how the solid's normal lies relative to the viewing direction.
                ValleLia.Math.Point normal = this.Normal;
                ValleLia.Math.Point vNormal = viewport.Normal;
                // viewSeenAngle is 90 minus the angle between the view normal and the solid's
                // normal, so the test passes when that angle is between 45 and 135, which is when
                // the faces are seen more from the side than from the front.
                double viewSeenAngle = 90.0 - vNormal.Angle(normal);
                if ((viewSeenAngle > -45.0) && (viewSeenAngle < 45.0))
                {
                    bool islw = false;
                    if ((axisStretch == AxisStretch.Lower_UpEdge) &&
                        stretchTypes.Contains(4) && stretchTypes.Contains(5) &&
                        stretchTypes.Contains(6) &&
                        stretchTypes.Contains(7)
                       )
                    {
                        islw = true;
                    }
                    if (!(stretchTypes.Contains(4) || stretchTypes.Contains(5) ||
                          stretchTypes.Contains(6) ||
                          stretchTypes.Contains(7)) ||
                        islw
                       )
                    {
                        // Points 8 and 9 are added only when no upper type 4-7 was chosen. For a
                        // full selection the result is {10, 11, 0, 1, 2, 3, 8, 9} with axis
                        // Upper_LwEdge, and with only the lower face selected axis turns from
                        // Lower into Lower_UpEdge here.
                        if (cornerFlag[8])
                        {
                            stretchTypes.Add(8);
                            if (axisStretch == AxisStretch.Lower)
                            {
                                axisStretch = AxisStretch.Lower_UpEdge;
                            }
                        }
                        if (cornerFlag[9])
                        {
                            stretchTypes.Add(9);
                            if (axisStretch == AxisStretch.Lower)
                            {
                                axisStretch = AxisStretch.Lower_UpEdge;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return stretchTypes;
        }

        /// <summary>
        /// CubeCylinder 伸縮のメソッド
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        /// <param name="viewport">ビューポート</param>
        /// <param name="axisStretch">軸の伸縮座標空間の平面、CubeCylinder の位置によって下底面か上底面のいずれか</param>
        /// <param name="stretchTypes">伸縮する位置</param>
        void CubeCylinderStretch(StretchArg arg, Viewport viewport, AxisStretch axisStretch,
                                 Int32Collection stretchTypes)
        {
            // The same view-dependent direction as points 8 and 9 is rebuilt here so types 8 and 9
            // move along exactly the line those points lie on.
            Matrix transformMatrix = viewport.TransformMatrix;
            ValleLia.Math.Point viewNormal =
                this.primitive.ShapeOfLower.Normal * transformMatrix;
            viewNormal = viewNormal.Vertical();
            Matrix transformReverseMatrix =
                viewport.TransformReverseMatrix;
            viewNormal *= transformReverseMatrix;
            // Three direction sums are built: slot 0 from the lower edge types 0-3, slot 1 from
            // the upper types 4-9, and slot 2 from the face types 10 and 11. Each sum becomes one
            // unit move vector for its stretch routine.
            ValleLia.Math.Point[] planeNormals = new ValleLia.Math.Point[3];
            planeNormals[0] = ValleLia.Math.Point.Empty;
            // Lower edge types add or subtract the lower face's YVector and Vector. Two opposite
            // types, such as 0 and 2 together, cancel to a zero sum.
            if (
                stretchTypes.Contains(0)      // 左底面アウトラインを伸縮する
               )
            {
                ValleLia.Math.Point lyv = this.primitive.ShapeOfLower.YVector;
                planeNormals[0] += lyv;          // 上方向
            }
            if (stretchTypes.Contains(1))      // 下底面アウトラインを伸縮する
            {
                planeNormals[0] -=
                    this.primitive.ShapeOfLower.Vector; // 右方向
            }
            if (stretchTypes.Contains(2))      // 右底面アウトラインを伸縮する
            {
                ValleLia.Math.Point lyv = this.primitive.ShapeOfLower.YVector;
                planeNormals[0] -= lyv;          // 下方向
            }
            if (stretchTypes.Contains(3))      // 上底面アウトラインを伸縮する
            {
                planeNormals[0] +=
                    this.primitive.ShapeOfLower.Vector; // 左方向
            }
            // 上側アウトラインを伸縮する（4, 5, 6, 7）
            planeNormals[1] = ValleLia.Math.Point.Empty;
            // Upper types use the upper circle's own Vector and YVector rather than the lower
            // face's, so the two can differ if the primitive orients the circle differently.
            if (
                stretchTypes.Contains(4)      // 左面アウトラインを伸縮する
               )
            {
                ValleLia.Math.Circle s = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point uyv = s.YVector;
                planeNormals[1] += uyv;           // 上方向
            }
            if (stretchTypes.Contains(5))      // 下面アウトラインを伸縮する
            {
                ValleLia.Math.Circle s = this.primitive.ShapeOfUpper;
                planeNormals[1] -=
                    s.Vector;  // 右方向
            }
            if (stretchTypes.Contains(6))      // 右面アウトラインを伸縮する
            {
                ValleLia.Math.Circle s = this.primitive.ShapeOfUpper;
                ValleLia.Math.Point uyv = s.YVector;
                planeNormals[1] -= uyv;           // 下方向
            }
            if (stretchTypes.Contains(7))      // 上面アウトラインを伸縮する
            {
                ValleLia.Math.Circle s = this.primitive.ShapeOfUpper;
                planeNormals[1] +=
                    s.Vector; // 左方向
            }
            // 奥行き伸縮
            if (
                stretchTypes.Contains(8))      // 脚部伸縮する
            {
                // Types 8 and 9 add to the same slot as the upper outline, so they are handled by
                // CircleStretch, moving along the view-dependent direction instead of the face
                // axes.
                planeNormals[1] -= viewNormal; // 後方向
            }
            if (
                stretchTypes.Contains(9))      // 脚面伸縮する
            {
                planeNormals[1] += viewNormal; // 前方向
            }
            // 中心伸縮
            if (
                stretchTypes.Contains(10))     // 下底面中心伸縮する
            {
                // Type 10 pulls along the negative lower normal and type 11 along the upper
                // circle's normal; with both selected and the normals equal the two contributions
                // cancel.
                planeNormals[2] -=
                    this.primitive.ShapeOfLower.Normal; // 法線方向
            }
            if (
                stretchTypes.Contains(11))     // 上面中心伸縮する
            {
                ValleLia.Math.Circle s = this.primitive.ShapeOfUpper;
                planeNormals[2] +=
                    s.Normal; // 法線方向
            }
            // The radius is read before any stretch runs, so CenterStretch gets the pre-stretch
            // value even if CircleStretch has just changed RadiusOfUpper.
            double radius = this.RadiusOfUpper;
            bool rv = true;
            if (stretchTypes.Contains(0) ||    // 左底面アウトラインを伸縮する
                stretchTypes.Contains(1) ||    // 下底面アウトラインを伸縮する
                stretchTypes.Contains(2) ||    // 右底面アウトラインを伸縮する
                stretchTypes.Contains(3)       // 上底面アウトラインを伸縮する
               )
            {
                // The lower rectangle is stretched first; a false return means RectangleStretch
                // deleted the entity, so the method stops before touching the deleted geometry.
                ValleLia.Math.Point moveVector = planeNormals[0].UnitVector();
                rv =
                    this.RectangleStretch(arg, axisStretch, moveVector);
                if (!rv)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            // 上側アウトラインを伸縮する（4, 5, 6, 7）
            if (
                stretchTypes.Contains(4) ||     // 左面アウトラインを伸縮する
                stretchTypes.Contains(5) ||     // 下面アウトラインを伸縮する
                stretchTypes.Contains(6) ||     // 右面アウトラインを伸縮する
                stretchTypes.Contains(7) ||     // 上面アウトラインを伸縮する
                stretchTypes.Contains(8) ||     // 脚部伸縮する
                stretchTypes.Contains(9)        // 脚面伸縮する
               )
            {
                // Types 4-9 share the CircleStretch call, and its result decides whether the
                // center stretch may still run.
                ValleLia.Math.Point moveVector = planeNormals[1].UnitVector();
                rv =
                    this.CircleStretch(arg, axisStretch, moveVector);
            }
            // rv remains true when the rectangle stretch succeeded and no circle stretch ran, so
            // the face stretch can follow either routine.
            if (rv)
            {
                if (
                    stretchTypes.Contains(10) || // 下面中心伸縮する
                    stretchTypes.Contains(11)    // 上面中心伸縮する
                   )
                {
                    ValleLia.Math.Point moveVector = planeNormals[2].UnitVector();
                    this.CenterStretch(arg, axisStretch, moveVector, radius);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 四角形の伸縮
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        /// <param name="axisStretch">軸の伸縮座標空間の平面、CubeCylinder の位置によって下底面か上底面のいずれか</param>
        /// <param name="moveVector">ベクトル</param>
        bool RectangleStretch(StretchArg arg, AxisStretch axisStretch,
                              ValleLia.Math.Point moveVector)
        {
            // by is the stretch amount along moveVector from the argument, and ox and oy are the
            // width and height changes it implies along the lower face's Vector and YVector.
            double by = arg.GetStretchValue(moveVector);
            double ox =
                moveVector.ComponentsOfVector(this.primitive.ShapeOfLower.Vector)
                * by;
            ValleLia.Math.Point ly = this.primitive.ShapeOfLower.YVector;
            double oy =
                moveVector.ComponentsOfVector(ly) * by;
            // When moveVector points against an axis (Valvavan below zero), the change is negated
            // so that dragging either side outward grows the rectangle.
            double d1 = ValleLia.Math.Point.Valvavan(moveVector, this.primitive.ShapeOfLower.Vector);
            ValleLia.Math.Point ly2 = this.primitive.ShapeOfLower.YVector;
            double d2 = ValleLia.Math.Point.Valvavan(moveVector, ly2);
            if (d1 < 0.0)
            {
                ox = -ox;
            }
            if (d2 < 0.0)
            {
                oy = -oy;
            }
            // Only when the rectangle would shrink below 0.01 and the upper radius equals 0.01 is
            // the entity deleted; a false return tells CubeCylinderStretch to stop.
            if ((this.primitive.ShapeOfLower.Height + oy < 0.01) &&
                (this.RadiusOfUpper == 0.01)
               )
            {
                this.Delete();
                return false;
            }
            if ((this.primitive.ShapeOfLower.Width + ox < 0.01) &&
                (this.RadiusOfUpper == 0.01)
               )
            {
                this.Delete();
                return false;
            }
            // The new width and height come from Calc.GetAboveMinimumValue on the current size and
            // change, then Calc.Round, and are only written below for axis None or Upper_LwEdge.
            double height = Calc.GetAboveMinimumValue(
    false, this.primitive.ShapeOfLower.Height, oy
);
            double width = Calc.GetAboveMinimumValue(
    false, this.primitive.ShapeOfLower.Width, ox
);
            width = Calc.Round(width);
            height = Calc.Round(height);
            ValleLia.Primitives.CubeCylinder p = this.primitive;
            // Offsets are half the size change, computed from the old sizes before they are
            // overwritten; for example width 10 growing to 12 gives an X offset of -1.
            double offsetOfXVector =
                (p.ShapeOfLower.Width - width) * 0.5;
            double offsetOfYVector =
                (p.ShapeOfLower.Height - height) * 0.5;
            if (
                axisStretch == AxisStretch.None ||
                axisStretch == AxisStretch.Upper_LwEdge
               )
            {
                p.ShapeOfLower.Width = width;
                this.primitive.ShapeOfLower.Height = height;
            }
            ValleLia.Math.Point v = ValleLia.Math.Point.Empty;
            if (d1 < 0.0)
            {
                offsetOfXVector = -offsetOfXVector;
            }
            if (d2 < 0.0)
            {
                offsetOfYVector = -offsetOfYVector;
            }
            // The center shift is the negated offset vector along the upper circle's axes. In the
            // example the center moves +1 toward the dragged side while the far edge stays, and
            // the X offset of -1 added below moves the upper circle back by the same amount.
            ValleLia.Math.Circle up = this.primitive.ShapeOfUpper;
            ValleLia.Math.Point d3 =
                up.Vector * offsetOfXVector;
            v += d3;
            ValleLia.Math.Circle up2 = this.primitive.ShapeOfUpper;
            ValleLia.Math.Point d4 =
                up2.YVector * offsetOfYVector;
            v += d4;
            v = -v;
            v.Round();
            // The center shift is rounded before it is applied, and the offsets are rounded
            // separately before they are added, so both keep values rounded.
            this.primitive.ShapeOfLower.Center += v;
            offsetOfXVector = Calc.Round(offsetOfXVector);
            offsetOfYVector = Calc.Round(offsetOfYVector);
            p.OffsetOfXVector += offsetOfXVector;
            p.OffsetOfYVector += offsetOfYVector;
            return true;
        }

        /// <summary>
        /// 円の伸縮
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        /// <param name="axisStretch">軸の伸縮座標空間の平面、CubeCylinder の位置によって下底面か上底面のいずれか</param>
        /// <param name="moveVector">移動ベクトル</param>
        bool CircleStretch(StretchArg arg, AxisStretch axisStretch,
                           ValleLia.Math.Point moveVector)
        {
            // by is halved because a radius change is half the change of the circle's width; a
            // stretch of 2 changes the radius by 1.
            double by = arg.GetStretchValue(moveVector) * 0.5;
            ValleLia.Math.Circle up = this.primitive.ShapeOfUpper;
            double d5 = moveVector.ComponentsOfVector(up.Vector);
            ValleLia.Math.Circle up2 = this.primitive.ShapeOfUpper;
            ValleLia.Math.Point uyv = up2.YVector;
            double d6 = moveVector.ComponentsOfVector(uyv);
            ValleLia.Math.Circle up3 = this.primitive.ShapeOfUpper;
            double d1 = ValleLia.Math.Point.Valvavan(moveVector, up3.Vector);
            ValleLia.Math.Circle up4 = this.primitive.ShapeOfUpper;
            ValleLia.Math.Point uyv2 = up4.YVector;
            double d2 = ValleLia.Math.Point.Valvavan(moveVector, uyv2);
            // The new radius comes from Calc.GetAboveMinimumValue on the current radius and by; it
            // is computed even when the axis mode later keeps the stored radius.
            double radius =
                Calc.GetAboveMinimumValue(
                    false, this.RadiusOfUpper, by
                );
            // Deletion is checked only when axis is None: a radius pushed below 0.01 while the
            // lower width or height equals 0.01 deletes the entity and ends the stretch.
            if (axisStretch == AxisStretch.None)
            {
                if ((this.RadiusOfUpper + by < 0.01) && (this.WidthOfLower == 0.01))
                {
                    this.Delete();
                    return false;
                }
                if ((this.RadiusOfUpper + by < 0.01) && (this.HeightOfLower == 0.01))
                {
                    this.Delete();
                    return false;
                }
            }
            Calc.Round(by);
            // The offset shifts the upper center by the radius change along d1 and d2, so the
            // opposite side of the circle stays; for example radius 5 growing to 6 with d1 = 1
            // gives ox = 1.
            double ox =
                (radius - this.RadiusOfUpper) * d1;
            double oy = (radius - this.RadiusOfUpper) * d2;
            ox = Calc.Round(ox);
            oy = Calc.Round(oy);
            ValleLia.Primitives.CubeCylinder p = this.primitive;
            p.OffsetOfXVector += ox;
            p.OffsetOfYVector += oy;
            // The offsets are applied in every mode, but the radius itself is written only for
            // axis None or Lower_UpEdge, so in Upper modes the circle shifts without resizing.
            if (
                axisStretch == AxisStretch.None ||
                axisStretch == AxisStretch.Lower_UpEdge
               )
            {
                radius = Calc.Round(radius);
                this.primitive.RadiusOfUpper = radius;
            }
            return true;
        }

        /// <summary>
        /// 中心伸縮
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        /// <param name="axisStretch">軸の伸縮座標空間の平面、CubeCylinder の位置によって下底面か上底面のいずれか</param>
        /// <param name="moveVector">移動ベクトル</param>
        /// <param name="radius">半径</param>
        bool CenterStretch(StretchArg arg, AxisStretch axisStretch,
                           ValleLia.Math.Point moveVector, double radius)
        {
            // ms is the drag amount along moveVector, and the new depth is the current depth plus
            // ms; for example depth 10 and a drag of -12 give -2, which is below 0.01 and deletes
            // the entity.
            double ms = arg.MoveVector.ComponentsOfVector(moveVector);
            double depth = this.Depth + ms;
            if (depth < 0.01)
            {
                this.Delete();
                return false;
            }
            depth = Calc.Round(depth);
            this.primitive.Depth = depth;
            // ox and oy are the in-plane parts of the drag along the lower face's Vector and
            // YVector, used to keep the upper circle where it was when the lower face moves.
            double ox =
                arg.MoveVector.ComponentsOfVector(
                    this.primitive.ShapeOfLower.Vector
                );
            ValleLia.Math.Point lyv = this.primitive.ShapeOfLower.YVector;
            double oy =
                arg.MoveVector.ComponentsOfVector(lyv);
            ox = Calc.Round(ox);
            oy = Calc.Round(oy);
            // With axis Lower the lower face follows the full drag and the offsets are reduced by
            // its in-plane part, so the upper circle does not move sideways.
            if (axisStretch == AxisStretch.Lower)
            {
                ValleLia.Primitives.CubeCylinder p;
                p = this.primitive;
                p.OffsetOfXVector -= ox;
                p.OffsetOfYVector -= oy;
                this.primitive.ShapeOfLower.Center
                    += arg.MoveVector;
            }
            else if (axisStretch == AxisStretch.Lower_UpEdge)
            {
                // In Lower_UpEdge mode with a radius of exactly 0.01, the offsets are recomputed
                // from the drag direction and the radius passed in (the pre-stretch value) instead
                // of being shifted.
                if (this.RadiusOfUpper == 0.01)
                {
                    double oz =
                        arg.MoveVector.ComponentsOfVector(
                            this.primitive.ShapeOfLower.Normal
                        );
                    ValleLia.Math.Point normalProj =
                        this.primitive.ShapeOfLower.Normal * oz;
                    ValleLia.Math.Point v = arg.MoveVector - normalProj;
                    double dx =
                        ValleLia.Math.Point.Valvavan(v.UnitVector(), this.primitive.ShapeOfLower.Vector);
                    ox = dx * radius - ox;
                    ValleLia.Math.Point lyv2 = this.primitive.ShapeOfLower.YVector;
                    double dy =
                        ValleLia.Math.Point.Valvavan(v.UnitVector(), lyv2) * radius;
                    oy = dy - oy;
                    ox = Calc.Round(ox);
                    oy = Calc.Round(oy);
                    this.primitive.OffsetOfXVector = ox;
                    this.primitive.OffsetOfYVector = oy;
                }
                else
                {
                    ValleLia.Primitives.CubeCylinder p;
                    p = this.primitive;
                    p.OffsetOfXVector -= ox;
                    p.OffsetOfYVector -= oy;
                }
                this.primitive.ShapeOfLower.Center
                    += arg.MoveVector;
            }
            else if (axisStretch == AxisStretch.Upper ||
                     axisStretch == AxisStretch.Upper_LwEdge)
            {
                // For Upper and Upper_LwEdge the lower face stays put and the upper circle follows
                // the drag through the offsets, while the depth change above covers the drag along
                // the normal.
                ValleLia.Primitives.CubeCylinder p = this.primitive;
                p.OffsetOfXVector += ox;
                p.OffsetOfYVector += oy;
            }
            return true;
        }
        #endregion

        #region 列挙
        /// <summary>
        /// 伸縮する位置
        /// </summary>
        public enum AxisStretch
        {
            /// <summary>
            /// 不定
            /// </summary>
            None,
            /// <summary>
            /// 上方向に伸ばす
            /// </summary>
            Upper,
            /// <summary>
            /// 下方向に伸ばす
            /// </summary>
            Lower,
            /// <summary>
            /// 上方向( <see cref="Upper"> )に伸ばして、
            /// 四角形の下辺が左右に伸び変わる
            /// </summary>
            Upper_LwEdge,
            /// <summary>
            /// 下方向(<see cref="Lower"> )に伸ばして、
            /// 円の直径が左右に伸び変わる
            /// </summary>
            Lower_UpEdge
        }
        #endregion

        #region エンティティ（Entity から継承）

        #region エンティティ型名（Entity から継承）

        /// <summary>
        /// エンティティ型名
        /// </summary>
        public override string EntityType => "General.CubeCylinder.CubeCylinder";

        #endregion

        #region エンティティの複製（Entity から継承）

        /// <summary>
        /// 自分自身を複製して、新しいエンティティを生成する。
        /// </summary>
        /// <returns>新しいエンティティ</returns>
        public override DbEntity Clone()
        {
            // Clone builds a fresh entity and delegates all state transfer to Copy, so any new
            // field must be added there to reach clones.
            CubeCylinder entity = new CubeCylinder();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// エンティティをコピーする。
        /// </summary>
        /// <param name="sourceEntity">コピー元エンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied for any source, but the primitive and ArrangeBaseID are copied
            // only when the source is also a CubeCylinder; for other entity types only the
            // inherited part changes.
            base.Copy(sourceEntity);
            if (sourceEntity is CubeCylinder entity)
            {
                this.primitive.Copy(entity.primitive);
                this.arrangeBaseID = entity.arrangeBaseID;
            }
        }

        #endregion

        #region 読込・書込（Entity から継承）

        /// <summary>
        /// 辞書からエンティティを読み込む
        /// </summary>
        /// <param name="reader">辞書リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            // BaseFloorName is read into a local and stored in the inherited baseFloor field
            // before base.Read runs.
            string tag = null;
            reader.ReadString("BaseFloorName", ref tag);
            this.baseFloor = tag;                           // 基準線別名
            base.Read(reader);
            // The primitive reads its own keys from the same dictionary reader, and ArrangeBaseID
            // is passed by ref so the reader writes into the field directly.
            this.primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 辞書へエンティティを書き込む
        /// </summary>
        /// <param name="writer">辞書ライター</param>
        public override void Write(DictionaryWriter writer)
        {
            // Write stores base state, the primitive, BaseFloorName and ArrangeBaseID under the
            // same keys Read looks up.
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
            GC.KeepAlive(this);
        }

        #endregion

        #region 属性文字列（Entity から継承）

        /// <summary>
        /// 属性文字列を取得する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値（コール側で初期化する）</param>
        public override bool GetParameter(string name, ref string value)
        {
            // Inherited parameter names are tried first, so a name the base class knows never
            // reaches the lookups below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // The name is normalized before matching so bracketed forms such as OnLineTopOfLower
            // with an argument still match; the argument is then read from the original name by
            // GetParameterBracketToDouble.
            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                value = this.Normal.ToString();
            }
            else if (parameterName == "Vector")
            {
                value = this.Vector.ToString();
            }
            else if (parameterName == "YVector")
            {
                value = this.YVector.ToString();
            }
            else if (parameterName == "PenColor")
            {
                value = this.PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = this.PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = this.PenPattern.ToString();
            }
            else if (parameterName == "HatchStyleType")
            {
                value = this.HatchStyleType.ToString();  // 種類種別番号
            }
            else if (parameterName == "HatchPitch")
            {
                value = this.HatchPitch.ToString();      // 種類寸法
            }
            else if (parameterName == "HatchWidth")
            {
                value = this.HatchWidth.ToString();
            }
            else if (parameterName == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = this.CGColor.ToString();
            }
            else if (parameterName == "DiameterOfUpper")
            {
                // Sizes are rounded with RoundEntity again before formatting, so the text matches
                // what the setters would store.
                value = Calc.RoundEntity(this.DiameterOfUpper).ToString();
            }
            else if (parameterName == "RadiusOfUpper")
            {
                value = Calc.RoundEntity(this.RadiusOfUpper).ToString();
            }
            else if (parameterName == "HeightOfLower")
            {
                value = Calc.RoundEntity(this.HeightOfLower).ToString();
            }
            else if (parameterName == "WidthOfLower")
            {
                value = Calc.RoundEntity(this.WidthOfLower).ToString();
            }
            else if (parameterName == "Depth")
            {
                value = Calc.RoundEntity(this.Depth).ToString();
            }
            else if (parameterName == "LeanAngle")
            {
                value = this.LeanAngle.ToString();
            }
            else if (parameterName == "HideShapeOfUpper")
            {
                value = this.HideShapeOfUpper.ToString();
            }
            else if (parameterName == "HideShapeOfLower")
            {
                value = this.HideShapeOfLower.ToString();
            }
            else if (parameterName == "ArrangeBaseOfCylinder")
            {
                value = this.ArrangeBaseID.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                value = this.BasePoint.ToString();
            }
            else if (parameterName == "CenterPoint")
            {
                value = this.CenterPoint.ToString();
            }
            else if (parameterName == "CenterPointOfLower")
            {
                value = this.CenterPointOfLower.ToString();
            }
            else if (parameterName == "RightTopPointOfLower")
            {
                value = this.RightTopPointOfLower.ToString();
            }
            else if (parameterName == "RightBottomPointOfLower")
            {
                value = this.RightBottomPointOfLower.ToString();
            }
            else if (parameterName == "LeftBottomPointOfLower")
            {
                value = this.LeftBottomPointOfLower.ToString();
            }
            else if (parameterName == "LeftTopPointOfLower")
            {
                value = this.LeftTopPointOfLower.ToString();
            }
            else if (parameterName == "RightPointOfLower")
            {
                value = this.RightPointOfLower.ToString();
            }
            else if (parameterName == "TopPointOfLower")
            {
                value = this.TopPointOfLower.ToString();
            }
            else if (parameterName == "LeftPointOfLower")
            {
                value = this.LeftPointOfLower.ToString();
            }
            else if (parameterName == "BottomPointOfLower")
            {
                value = this.BottomPointOfLower.ToString();
            }
            else if (parameterName == "OnLineTopOfLower")
            {
                // The bracket value is used as the interpolater on the chosen lower edge, the same
                // call the matching search point name leads back to.
                double v = StringConvert.GetParameterBracketToDouble(name, 0);
                ValleLia.Math.Point v1 = this.get_OnLineTopOfLower(v);
                value = v1.ToString();
            }
            else if (parameterName == "OnLineLeftOfLower")
            {
                double v = StringConvert.GetParameterBracketToDouble(name, 0);
                ValleLia.Math.Point v1 = this.get_OnLineLeftOfLower(v);
                value = v1.ToString();
            }
            else if (parameterName == "OnLineBottomOfLower")
            {
                double v = StringConvert.GetParameterBracketToDouble(name, 0);
                ValleLia.Math.Point v1 = this.get_OnLineBottomOfLower(v);
                value = v1.ToString();
            }
            else if (parameterName == "OnLineRightOfLower")
            {
                double v = StringConvert.GetParameterBracketToDouble(name, 0);
                ValleLia.Math.Point v1 = this.get_OnLineRightOfLower(v);
                value = v1.ToString();
            }
            else if (parameterName == "CenterPointOfUpper")
            {
                value = this.CenterPointOfUpper.ToString();
            }
            else if (parameterName == "RightPointOfUpper")
            {
                value = this.RightPointOfUpper.ToString();
            }
            else if (parameterName == "TopPointOfUpper")
            {
                value = this.TopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftPointOfUpper")
            {
                value = this.LeftPointOfUpper.ToString();
            }
            else if (parameterName == "BottomPointOfUpper")
            {
                value = this.BottomPointOfUpper.ToString();
            }
            else if (parameterName == "RightTopPointOfUpper")
            {
                value = this.RightTopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftTopPointOfUpper")
            {
                value = this.LeftTopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftBottomPointOfUpper")
            {
                value = this.LeftBottomPointOfUpper.ToString();
            }
            else if (parameterName == "RightBottomPointOfUpper")
            {
                value = this.RightBottomPointOfUpper.ToString();
            }
            else if (parameterName == "OnLineOfUpper")   // 円錐の上の円周線上の点
            {
                // For OnLineOfUpper the bracket value is passed to the indexer as the angle on the
                // upper circle.
                double index = StringConvert.GetParameterBracketToDouble(name, 0);
                ValleLia.Math.Point v1 = this[index];
                value = v1.ToString();
            }
            else
            {
                // Unknown names return false and leave value as the caller initialized it.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 属性文字列を設定する
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="value">属性値</param>
        public override bool SetParameter(string name, string value)
        {
            // SetParameter matches the raw name without normalization, and only the names listed
            // here are writable; derived values such as YVector, LeanAngle and the edge points are
            // read-only through this route.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            // Each branch goes through the property setter, so rounding, BasePoint preservation
            // and Backup apply just as for direct assignment.
            if (name == "DiameterOfUpper")
            {
                this.DiameterOfUpper = StringConvert.ToDouble(value);
            }
            else if (name == "RadiusOfUpper")
            {
                this.RadiusOfUpper = StringConvert.ToDouble(value);
            }
            else if (name == "HeightOfLower")
            {
                this.HeightOfLower = StringConvert.ToDouble(value);
            }
            else if (name == "WidthOfLower")
            {
                this.WidthOfLower = StringConvert.ToDouble(value);
            }
            else if (name == "Depth")
            {
                this.Depth = StringConvert.ToDouble(value);
            }
            else if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                this.HideShapeOfUpper = StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfLower")
            {
                this.HideShapeOfLower = StringConvert.ToBoolean(value);
            }
            else if (name == "ArrangeBaseOfCylinder")
            {
                this.ArrangeBaseID = StringConvert.ToInt32(value);
            }
            else if (name == "BasePoint")
            {
                // Point values are parsed from text and assigned through the setters, so BasePoint
                // follows ArrangeBaseID and the center setters translate the whole solid.
                var p = ValleLia.Math.Point.Parse(value);
                this.BasePoint = p;
            }
            else if (name == "CenterPointOfLower")
            {
                var p = ValleLia.Math.Point.Parse(value);
                this.CenterPointOfLower = p;
            }
            else if (name == "CenterPointOfUpper")
            {
                var p = ValleLia.Math.Point.Parse(value);
                this.CenterPointOfUpper = p;
            }
            else if (name == "Normal")
            {
                var p = ValleLia.Math.Point.Parse(value);
                this.Normal = p;
            }
            else if (name == "Vector")
            {
                var p = ValleLia.Math.Point.Parse(value);
                this.Vector = p;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 属性文字列からエンティティに指示するオブジェクトを設定して、
        /// setter が例外を投げるか投げないかでデータの整合性をチェックする
        /// </summary>
        /// <param name="errs">エラー文字列</param>
        /// <returns>Check に合格した場合は true</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // Every check runs even after one fails, so errs collects all messages at once; errs
            // may be null when only the result is wanted. The 0.01 threshold matches the one the
            // stretch routines use for deletion.
            bool rv = true;
            if (this.Depth < 0.01)
            {
                rv = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            if (this.RadiusOfUpper < 0.01)
            {
                rv = false;
                if (errs != null)
                {
                    errs.Add("上面の直径、もしくは上面の半径に0以下の数値は指定できません");
                }
            }
            if (this.HeightOfLower < 0.01)
            {
                rv = false;
                if (errs != null)
                {
                    errs.Add("下面の縦に0以下の数値は指定できません");
                }
            }
            if (this.WidthOfLower < 0.01)
            {
                rv = false;
                if (errs != null)
                {
                    errs.Add("下面の横に0以下の数値は指定できません");
                }
            }
            GC.KeepAlive(this);
            return rv;
        }

        /// <summary>
        /// パラメータ連動対象の属性名文字列のコレクションを取得する
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // The list of linked parameters holds the two face centers instead of BasePoint,
            // Normal and Vector, unlike the property ID list below.
            StringCollection a = base.GetParameterNamesOfParameterLink();
            a.Add("Design.PenColor");
            a.Add("Design.PenWidth");
            a.Add("Design.PenPattern");
            a.Add("Design.HatchStyleType");
            a.Add("Design.HatchPitch");
            a.Add("Design.HatchWidth");
            a.Add("Design.Paint");
            a.Add("Design.CGColor");
            a.Add("Shape.DiameterOfUpper");
            a.Add("Shape.RadiusOfUpper");
            a.Add("Shape.HeightOfLower");
            a.Add("Shape.WidthOfLower");
            a.Add("Shape.Depth");
            a.Add("Shape.LeanAngle");
            a.Add("Display.HideShapeOfUpper");
            a.Add("Display.HideShapeOfLower");
            a.Add("Geometry.ArrangeBaseOfCylinder");
            a.Add("Geometry.CenterPointOfLower");
            a.Add("Geometry.CenterPointOfUpper");
            GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// プロパティ ID のコレクションを取得する
        /// </summary>
        /// <param name="arg">プロパティ ID 取得引数</param>
        /// <returns>プロパティ ID を追加したプロパティ ID のコレクション</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // These IDs are the property names shown for the entity; each needs a matching case in
            // GetPropertyState to become editable.
            StringCollection a = base.GetPropertyIDs(arg);
            a.Add("Design.PenColor");
            a.Add("Design.PenWidth");
            a.Add("Design.PenPattern");
            a.Add("Design.HatchStyleType");
            a.Add("Design.HatchPitch");
            a.Add("Design.HatchWidth");
            a.Add("Design.Paint");
            a.Add("Design.CGColor");
            a.Add("Shape.DiameterOfUpper");
            a.Add("Shape.RadiusOfUpper");
            a.Add("Shape.HeightOfLower");
            a.Add("Shape.WidthOfLower");
            a.Add("Shape.Depth");
            a.Add("Shape.LeanAngle");
            a.Add("Display.HideShapeOfUpper");
            a.Add("Display.HideShapeOfLower");
            a.Add("Geometry.ArrangeBaseOfCylinder");
            a.Add("Geometry.BasePoint");
            a.Add("Geometry.Normal");
            a.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return a;
        }

        /// <summary>
        /// プロパティ ID の状態を取得する
        /// </summary>
        /// <param name="propertyID">プロパティ ID</param>
        /// <returns>プロパティ状態</returns>
        public override DbEntity.PropertyState GetPropertyState(
               string propertyID)
        {
            // Only IDs the base class reports as None are decided here, and IDs not listed stay
            // None.
            DbEntity.PropertyState rv = base.GetPropertyState(propertyID);
            if (rv == DbEntity.PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width can be edited only while HatchStyleType is positive;
                    // otherwise they are shown read-only.
                    rv = (this.HatchStyleType > 0) ?
                        DbEntity.PropertyState.Normal :
                        DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    rv = (this.HatchStyleType > 0) ?
                        DbEntity.PropertyState.Normal :
                        DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.Paint")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.DiameterOfUpper")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.RadiusOfUpper")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.HeightOfLower")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.WidthOfLower")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.Depth")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Shape.LeanAngle")
                {
                    // LeanAngle, Normal and Vector are shown but cannot be edited here, since
                    // LeanAngle has no setter and orientation changes go through rotation.
                    rv = DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfLower")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Geometry.ArrangeBaseOfCylinder")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    rv = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    rv = DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    rv = DbEntity.PropertyState.ReadOnly;
                }
            }
            GC.KeepAlive(this);
            return rv;
        }

        #endregion

        #region 描画（Entity から継承）

        /// <summary>
        /// 描画エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>描画エンティティ</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic draw entity means nothing is drawn, and the primitive is not touched.
            DrawEntity rv = base.CreateBasicDrawEntity(drawingSurface);
            if (rv == null)
            {
                return null;
            }
            Primitive prim = this.primitive;
            bool cp = false;
            // For drawing comparison an unpainted primitive is cloned and filled on the copy, so
            // the entity's stored paint flags stay unchanged.
            if (this.DrawingsComparison && prim.Paint == PaintFlags.None)
            {
                cp = true;
                prim = (ValleLia.Primitives.CubeCylinder)prim.Clone();
                prim.Paint = PaintFlags.FillNotTransparent;
            }
            // Check mode recolors a clone as well; cp prevents cloning a second time when the
            // comparison branch has already made one.
            if (this.CheckMode)
            {
                if (!cp)
                {
                    prim = (ValleLia.Primitives.CubeCylinder)prim.Clone();
                }
                Color checkColor = this.GetDisplayCheckColor();
                prim.SetPenColor(checkColor);
            }
            prim.AddDrawItemsToDrawEntity(rv, drawingSurface);
            GC.KeepAlive(this);
            return rv;
        }

        /// <summary>
        /// 探索点を作成する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>探索点</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Each search point is registered under the same name GetParameter accepts, so a
            // snapped point can be resolved back to a position by name.
            SearchPoints rv = new SearchPoints();
            {
                ValleLia.Math.Point p1 = this.CenterPointOfLower;
                rv.AddPoint("CenterPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightTopPointOfLower;
                rv.AddPoint("RightTopPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightBottomPointOfLower;
                rv.AddPoint("RightBottomPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftTopPointOfLower;
                rv.AddPoint("LeftTopPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftBottomPointOfLower;
                rv.AddPoint("LeftBottomPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightPointOfLower;
                rv.AddPoint("RightPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftPointOfLower;
                rv.AddPoint("LeftPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.TopPointOfLower;
                rv.AddPoint("TopPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.BottomPointOfLower;
                rv.AddPoint("BottomPointOfLower", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.CenterPointOfUpper;
                rv.AddPoint("CenterPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightPointOfUpper;
                rv.AddPoint("RightPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftPointOfUpper;
                rv.AddPoint("LeftPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.TopPointOfUpper;
                rv.AddPoint("TopPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.BottomPointOfUpper;
                rv.AddPoint("BottomPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightTopPointOfUpper;
                rv.AddPoint("RightTopPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftTopPointOfUpper;
                rv.AddPoint("LeftTopPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.LeftBottomPointOfUpper;
                rv.AddPoint("LeftBottomPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.RightBottomPointOfUpper;
                rv.AddPoint("RightBottomPointOfUpper", p1, drawingSurface);
            }
            {
                ValleLia.Math.Point p1 = this.CenterPoint;
                rv.AddPoint("CenterPoint", p1, drawingSurface);
            }
            {
                // On-line entries are registered for the upper circle and the four lower edges;
                // their names match the bracketed GetParameter forms.
                ValleLia.Math.Circle c = this.primitive.ShapeOfUpper;
                rv.AddOnLine("OnLineOfUpper", c, drawingSurface);
            }
            {
                ValleLia.Math.Line l1 = this.primitive.ShapeOfLower.get_EdgeLine(0);
                rv.AddOnLine("OnLineTopOfLower", l1, drawingSurface);
            }
            {
                ValleLia.Math.Line l1 = this.primitive.ShapeOfLower.get_EdgeLine(1);
                rv.AddOnLine("OnLineLeftOfLower", l1, drawingSurface);
            }
            {
                ValleLia.Math.Line l1 = this.primitive.ShapeOfLower.get_EdgeLine(2);
                rv.AddOnLine("OnLineBottomOfLower", l1, drawingSurface);
            }
            {
                ValleLia.Math.Line l1 = this.primitive.ShapeOfLower.get_EdgeLine(3);
                rv.AddOnLine("OnLineRightOfLower", l1, drawingSurface);
            }
            GC.KeepAlive(this);
            return rv;
        }

        /// <summary>
        /// トラッカー（ハンドル冶具）を作成する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <returns>トラッカー</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Each tracker's tag is the name that the matching Modify method checks, so
            // ModifyOnPlane, ModifyRadiusOfCircle and ModifyOnAxis dispatch on these strings.
            Trackers trackers = new Trackers();
            Tracker tracker;
            {
                ValleLia.Math.Point p1 = this.CenterPointOfUpper;
                ValleLia.Math.Point p2 = this.CenterPointOfUpper;
                ValleLia.Math.Point yVector = this.Vector;
                ValleLia.Math.Point normal = this.Normal;
                // The on-plane tracker at the upper center uses Normal as the plane normal and
                // Vector as the up direction, and ModifyOnPlane turns its X and Y values into
                // offset changes.
                tracker =
                    this.CreateModifyOnPlaneTracker(
                        drawingSurface,               // ドローイングサーフェース
                        "CenterPointOfUpper",         // 問合せ名
                        p2,                           // 点
                        p1,                           // 基準点
                        normal,                       // 法線
                        yVector                       // 上向き
                    );
                trackers.Add(tracker);
            }
            {
                // When the normal mapped into view coordinates has a Z component near zero, two
                // radius handles are built along the view-dependent direction; otherwise four
                // handles sit on the circle's quadrant points.
                Matrix t = drawingSurface.TransformMatrix;
                ValleLia.Math.Point v = this.Normal * t;
                bool b = Calc.IsNearZero(v.Z);
                if (b)
                {
                    // The edge-on handles use the same direction as points 8 and 9 of the stretch
                    // edge points, and set the flag that controls the opposite side, which
                    // ModifyRadiusOfCircle reads as IsBaseOppositePoint.
                    Matrix tr = drawingSurface.TransformReverseMatrix;
                    ValleLia.Math.Point n = v.Vertical();
                    n *= tr;
                    double r = this.RadiusOfUpper;
                    ValleLia.Math.Point v1 = n * r;
                    ValleLia.Math.Point p1 = this.CenterPointOfUpper - v1;
                    ValleLia.Math.Point v2 = n * r;
                    ValleLia.Math.Point p2 = this.CenterPointOfUpper + v2;
                    ValleLia.Math.Point vl = -n;
                    {
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        string nm1 = "LeftPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,          // ドローイングサーフェース
                                nm1,                     // タグ
                                p1,                      // 移動先位置
                                cp,                      // 基準点
                                nm,                      // 法線ベクトル
                                vl,                      // 移動方向
                                r,                       // 半径
                                true,                    // 基準点の円周の反対側を制御するかどうか
                                false                    // 制御点を線状に配置するかどうか
                            );
                        trackers.Add(tracker);
                    }
                    {
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        string nm1 = "RightPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,          // ドローイングサーフェース
                                nm1,                     // タグ
                                p2,                      // 移動先位置
                                cp,                      // 基準点
                                nm,                      // 法線ベクトル
                                n,                       // 移動方向
                                r,                       // 半径
                                true,                    // 基準点の円周の反対側を制御するかどうか
                                false                    // 制御点を線状に配置するかどうか
                            );
                        trackers.Add(tracker);
                    }
                }
                else
                {
                    {
                        // The four face-on handles move along YVector, -YVector, -Vector and
                        // Vector from the quadrant points, using the current radius.
                        ValleLia.Math.Point yv = this.YVector;
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        ValleLia.Math.Point tp = this.TopPointOfUpper;
                        string g = "TopPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,
                                g,
                                tp,
                                cp,
                                nm,
                                yv,
                                this.RadiusOfUpper
                            );
                        trackers.Add(tracker);
                    }
                    {
                        ValleLia.Math.Point ym = this.YVector * -1.0;
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        ValleLia.Math.Point bm = this.BottomPointOfUpper;
                        string g = "BottomPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,
                                g,
                                bm,
                                cp,
                                nm,
                                ym,
                                this.RadiusOfUpper
                            );
                        trackers.Add(tracker);
                    }
                    {
                        ValleLia.Math.Point vm = this.Vector * -1.0;
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        ValleLia.Math.Point lm = this.LeftPointOfUpper;
                        string g = "LeftPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,
                                g,
                                lm,
                                cp,
                                nm,
                                vm,
                                this.RadiusOfUpper
                            );
                        trackers.Add(tracker);
                    }
                    {
                        ValleLia.Math.Point v2 = this.Vector;
                        ValleLia.Math.Point nm = this.Normal;
                        ValleLia.Math.Point cp = this.CenterPointOfUpper;
                        ValleLia.Math.Point rp = this.RightPointOfUpper;
                        string g = "RightPointOfUpper";
                        tracker =
                            this.CreateModifyRadiusOfCircleTracker(
                                drawingSurface,
                                g,
                                rp,
                                cp,
                                nm,
                                v2,
                                this.RadiusOfUpper
                            );
                        trackers.Add(tracker);
                    }
                }
            }
            {
                // The axis trackers on the lower edge midpoints carry the names ModifyOnAxis
                // handles, each moving outward from its edge.
                ValleLia.Math.Point yv = this.YVector;
                ValleLia.Math.Point tp = this.TopPointOfLower;
                ValleLia.Math.Point tp1 = this.TopPointOfLower;
                tracker = this.CreateModifyOnAxisTracker(
                    drawingSurface, "TopPointOfLower", tp1, tp, yv);
                trackers.Add(tracker);
            }
            {
                ValleLia.Math.Point ym = this.YVector * -1.0;
                ValleLia.Math.Point bm = this.BottomPointOfLower;
                ValleLia.Math.Point bm1 = this.BottomPointOfLower;
                tracker = this.CreateModifyOnAxisTracker(
                    drawingSurface, "BottomPointOfLower", bm1, bm, ym);
                trackers.Add(tracker);
            }
            {
                ValleLia.Math.Point vm = this.Vector * -1.0;
                ValleLia.Math.Point lm = this.LeftPointOfLower;
                ValleLia.Math.Point lm1 = this.LeftPointOfLower;
                tracker = this.CreateModifyOnAxisTracker(
                    drawingSurface, "LeftPointOfLower", lm1, lm, vm);
                trackers.Add(tracker);
            }
            {
                ValleLia.Math.Point v = this.Vector;
                ValleLia.Math.Point rp = this.RightPointOfLower;
                ValleLia.Math.Point rp1 = this.RightPointOfLower;
                tracker = this.CreateModifyOnAxisTracker(
                    drawingSurface, "RightPointOfLower", rp1, rp, v);
                trackers.Add(tracker);
            }
            {
                // The upper center gets a second tracker along the normal under the same tag as
                // the on-plane one, marked AddKeyOnly when it is created.
                ValleLia.Math.Point nm = this.Normal;
                ValleLia.Math.Point cp = this.CenterPointOfUpper;
                ValleLia.Math.Point cp1 = this.CenterPointOfUpper;
                tracker =
                    this.CreateModifyOnAxisTracker(   // ドラッガー型追加
                    drawingSurface,                // ドローイングサーフェース
                    "CenterPointOfUpper",          // タグ
                    cp1,                           // 移動先位置
                    cp,                            // 基準位置
                    nm                             // ベクトル
                );
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.AddKeyOnly;
                }
                trackers.Add(tracker);
            }
            {
                ValleLia.Math.Point nm = this.Normal * -1.0;
                ValleLia.Math.Point cp = this.CenterPointOfLower;
                ValleLia.Math.Point cp1 = this.CenterPointOfLower;
                tracker =
                    this.CreateModifyOnAxisTracker(   // ドラッガー型追加
                    drawingSurface,                // ドローイングサーフェース
                    "CenterPointOfLower",          // タグ
                    cp1,                           // 移動先位置
                    cp,                            // 基準位置
                    nm                              // ベクトル
                );
                trackers.Add(tracker);
            }
            {
                // Rotation and move trackers are anchored at BasePoint, so ArrangeBaseID decides
                // the pivot and the drag origin.
                ValleLia.Math.Point bp1 = this.BasePoint;
                ValleLia.Math.Point n = this.Normal;
                ValleLia.Math.Point v = this.Vector;
                tracker =
                    this.CreateRotateTracker(    // ドラッガー型追加
                        drawingSurface,                // ドローイングサーフェース
                        bp1,                           // 回転基準の点
                        this.GetRotateTrackerAngle(    // 回転ベクトル
                            n, // 回転面の法線
                            v,                         // 正面
                            null
                        )
                    );
                trackers.Add(tracker);
            }
            {
                ValleLia.Math.Point bp1 = this.BasePoint;
                tracker =
                    this.CreateMoveTracker(      // ドラッガー型追加
                        drawingSurface,                // ドローイングサーフェース
                        bp1                            // 移動基準の点
                    );
                trackers.Add(tracker);
            }
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// 破線エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描画サーフェース</param>
        /// <param name="gap">破線の間隔</param>
        /// <returns>破線エンティティ</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // Hidden-line items come straight from the primitive after the basic hidden entity is
            // created; a null basic entity returns null.
            HiddenEntity rv = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (rv == null)
            {
                return null;
            }
            this.primitive.AddHiddenItemsToHiddenEntity(rv, drawingSurface);
            GC.KeepAlive(this);
            return rv;
        }

        #endregion

        #region 陰影付け（Entity から継承）

        /// <summary>
        /// 陰影付けエンティティを作成する
        /// </summary>
        /// <param name="shadingDocument">陰影付けドキュメント</param>
        /// <returns>陰影付けエンティティ</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity rv = base.CreateBasicShadingEntity(shadingDocument);
            if (rv == null)
            {
                return null;
            }
            // In check mode a clone receives the check color, so the stored CG color is not
            // overwritten by shading.
            if (this.CheckMode)
            {
                ValleLia.Primitives.Primitive prim = this.primitive.Clone();
                Color checkColor = this.GetDisplayCheckColor();
                prim.SetCGColor(checkColor);
                prim.AddShadingItemsToShadingEntity(rv, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(rv, (ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return rv;
        }
        #endregion

        #region 幾何計算（Entity から継承）

        /// <summary>
        /// 外接する矩形を取得する
        /// </summary>
        /// <returns>矩形</returns>
        public override Box GetBoundingBox()
        {
            // The bounding box is taken entirely from the primitive.
            Box rv =
                this.primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return rv;
        }

        /// <summary>
        /// 表示クリップボックスに交差するかを取得する
        /// </summary>
        /// <param name="clipBox">表示クリップボックス</param>
        /// <returns>交差する場合は true</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only BasePoint is tested against the clip box.
            ValleLia.Math.Point p = this.BasePoint;
            bool b = clipBox.Intersects(p);
            GC.KeepAlive(this);
            return b;
        }

        /// <summary>
        /// 指定したエンティティと形状がほぼ一致するかどうかを取得する
        /// </summary>
        /// <param name="entity">比較するエンティティ</param>
        /// <returns>ほぼ一致する場合は true</returns>
        public override bool IsNearShape(Entity entity)
        {
            // Any entity that is not a CubeCylinder counts as a different shape.
            if (!(entity is CubeCylinder e))
            {
                return false;
            }
            ValleLia.Primitives.CubeCylinder prim = this.primitive;
            ValleLia.Primitives.CubeCylinder prim1 = e.primitive;
            // External entities are compared on clones moved by ExternalBasePoint, so both shapes
            // are in the same coordinates while the stored primitives stay unchanged.
            if (this.IsExternal)
            {
                prim = (ValleLia.Primitives.CubeCylinder)prim.Clone();
                ValleLia.Math.Point d = this.ExternalBasePoint;
                prim.Move(d);
            }
            if (e.IsExternal)
            {
                prim1 = (ValleLia.Primitives.CubeCylinder)prim1.Clone();
                ValleLia.Math.Point d = e.ExternalBasePoint;
                prim1.Move(d);
            }
            // Shapes match within a tolerance of 0.001.
            if (!(prim.IsNear(prim1, 0.001)))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// TG の形状法線ベクトルを取得する
        /// </summary>
        /// <returns>法線ベクトル</returns>
        public override ValleLia.Math.Point GetInterferenceNormal()
        {
            // The interference normal and front vector are the entity's Normal and Vector
            // properties.
            ValleLia.Math.Point rv = this.Normal;
            return rv;
        }

        /// <summary>
        /// TG の正面ベクトルを取得する
        /// </summary>
        /// <returns>正面ベクトル</returns>
        public override ValleLia.Math.Point GetInterferenceVector()
        {
            ValleLia.Math.Point rv = this.Vector;
            return rv;
        }

        #endregion

        #endregion

        #region IMove の実装

        /// <summary>
        /// 移動のメソッド。
        /// </summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Move translates the whole primitive by the move vector, so all points and offsets
            // keep their relation.
            this.Backup();
            this.primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        #endregion

        #region IRotate の実装

        /// <summary>
        /// 回転のメソッド。
        /// </summary>
        /// <param name="arg">回転引数</param>
        public virtual void Rotate(RotateArg arg)
        {
            // Rotation is done about the base point by moving it to the origin, rotating and
            // moving back; for example base (1,0,0) with a 180 degree turn about Z sends (2,0,0)
            // to (0,0,0).
            this.Backup();
            ValleLia.Math.Point v = -arg.BasePoint;
            this.primitive.Move(v);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IScale の実装

        /// <summary>
        /// 拡大縮小のメソッド。
        /// </summary>
        /// <param name="arg">拡大縮小引数</param>
        public virtual void Scale(ScaleArg arg)
        {
            // Scaling uses the same translate, transform and translate-back order, so the base
            // point stays fixed; with base (1,0,0) and scale 2, (2,0,0) becomes (3,0,0).
            this.Backup();
            ValleLia.Math.Point v = -arg.BasePoint;
            this.primitive.Move(v);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IReverse の実装

        /// <summary>
        /// 反転のメソッド。
        /// </summary>
        /// <param name="arg">反転引数</param>
        public virtual void Reverse(ReverseArg arg)
        {
            // Mirroring also happens about the base point, with each axis reversed only when its
            // flag is set.
            this.Backup();
            ValleLia.Math.Point v = -arg.BasePoint;
            this.primitive.Move(v);
            this.primitive.Reverse(
                arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        #endregion

        #region IMeasure の実装

        /// <summary>
        /// 計測移動のメソッド。
        /// </summary>
        /// <param name="arg">計測移動引数</param>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double d = 0.0;
            double r = 0.0;
            string t = null;
            // Equal point names return false before Backup, so this case leaves no history entry.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }
            // From here on Backup has run, so later failures still leave a backup of the unchanged
            // state.
            this.Backup();
            t = null;
            // Both names are resolved through GetParameter, which normalizes them, so any point
            // name that GetParameter answers can be measured; t is reused for the second lookup.
            if (!this.GetParameter(arg.BasePointName, ref t))
            {
                GC.KeepAlive(this);
                return false;
            }
            ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(t);
            if (!this.GetParameter(arg.MovePointName, ref t))
            {
                GC.KeepAlive(this);
                return false;
            }
            ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(t);
            // The labels' suffixes choose the case: both OfLower resize the rectangle, both
            // OfUpper resize the circle, a mix changes depth, and CenterPoint names change depth
            // about a center.
            if ((arg.BasePointLabel.EndsWith("OfLower")) &&
                (arg.MovePointLabel.EndsWith("OfLower"))
               )
            {
                ValleLia.Math.Rectangle rect = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveRectangle(ref rect, basePoint, movePoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                this.primitive.ShapeOfLower.Width = rect.Width;
                this.primitive.ShapeOfLower.Height = rect.Height;
                this.primitive.ShapeOfLower.Center = rect.Center;
            }
            else if ((arg.BasePointLabel.EndsWith("OfUpper")) &&
                     (arg.MovePointLabel.EndsWith("OfUpper"))
                    )
            {
                // The circle is measured, its radius stored, and the lower center moved by how far
                // the circle's center moved, so the whole solid follows the measured center.
                ValleLia.Math.Circle circle = this.primitive.ShapeOfUpper;
                if (!arg.MeasureMoveCircle(ref circle, basePoint, movePoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                this.primitive.RadiusOfUpper = circle.Radius;
                ValleLia.Primitives.CubeCylinder p = this.primitive;
                ValleLia.Math.Circle up = p.ShapeOfUpper;
                // This delta compares the measured center with the upper center recomputed after
                // the radius change.
                ValleLia.Math.Point detal = circle.Center - up.Center;
                this.primitive.ShapeOfLower.Center += detal;
            }
            else if ((arg.BasePointLabel.EndsWith("OfLower") &&
                      arg.MovePointLabel.EndsWith("OfUpper")) ||
                     (arg.BasePointLabel.EndsWith("OfUpper") &&
                      arg.MovePointLabel.EndsWith("OfLower")
                     )
                    )
            {
                // For a depth measurement with the moved point on the lower face, the lower center
                // shifts by Depth - d along the normal so the upper face stays; depth 10 measured
                // as 8 moves it 2 toward the upper face.
                ValleLia.Math.Rectangle c1 = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(c1, ref d, basePoint, movePoint, false))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    ValleLia.Math.Point detal = this.Normal * (this.Depth - d);
                    this.primitive.ShapeOfLower.Center += detal;
                }
                this.primitive.Depth = d;
            }
            else if ((arg.BasePointLabel.EndsWith("CenterPoint") &&
                      arg.MovePointLabel.StartsWith("CenterPointO")) ||
                     (arg.BasePointLabel.StartsWith("CenterPointO") &&
                      arg.MovePointLabel.EndsWith("CenterPoint")
                     )
                    )
            {
                ValleLia.Math.Rectangle c = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(c, ref r, basePoint, movePoint, false))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // The measured distance r is half the new depth. With CenterPoint as base the
                // lower face moves by half the change, so the middle stays; with an upper base it
                // moves by the full change; with a lower base it does not move.
                if (arg.BasePointLabel.EndsWith("CenterPoint"))
                {
                    ValleLia.Math.Point detal = this.Normal * (this.Depth - (r * 2.0)) / 2.0;
                    this.primitive.ShapeOfLower.Center += detal;
                }
                else if (arg.BasePointLabel.EndsWith("OfUpper"))
                {
                    ValleLia.Math.Point detal = this.Normal * (this.Depth - (r * 2.0));
                    this.primitive.ShapeOfLower.Center += detal;
                }
                this.primitive.Depth = r * 2.0;
            }
            else
            {
                // Label combinations outside these cases return false, after the backup already
                // taken above.
                return false;
            }
            return true;
        }
        #endregion

        #region ICreatePrimitiveList の実装

        /// <summary>
        /// プリミティブのリストを作成する
        /// </summary>
        /// <returns>プリミティブのリスト</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // A clone is listed, so changes made to the returned list do not reach this entity.
            PrimitiveList primitiveList = new PrimitiveList();
            primitiveList.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return primitiveList;
        }
        #endregion

        #region IModifyOnAxis の実装

        /// <summary>
        /// 指示したコントロールポイントを軸上の一点に移動して、
        /// エンティティに加える変更を許可する。
        /// </summary>
        /// <param name="arg">軸修正引数</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup runs for every name, including names none of the branches handle, which then
            // change nothing.
            this.Backup();
            ValleLia.Primitives.CubeCylinder p;
            if (arg.Name == "TopPointOfLower" ||
                arg.Name == "BottomPointOfLower"
               )
            {
                // For center-based drags, arg.Value is doubled as the size change and the center
                // is left alone, so both sides move equally.
                if (arg.basePointIsCenter)
                {
                    double l = arg.Value * 2.0;
                    double h =
                        Calc.GetAboveMinimumValue(
                            false, this.HeightOfLower, l
                        );
                    this.primitive.ShapeOfLower.Height = h;
                }
                else
                {
                    // For a one-sided drag, HeightOfLower is read before the new height is
                    // written, so the half-change uses the old size. If height 10 becomes 12,
                    // TopPointOfLower moves the center +1 along YVector; the bottom stays at -5,
                    // the top reaches +7, and OffsetOfYVector's -1 keeps the circle still.
                    double v = arg.Value;
                    double ry =
                        Calc.GetAboveMinimumValue(
                            false, this.HeightOfLower, v
                        );
                    if (arg.Name == "TopPointOfLower")
                    {
                        ValleLia.Math.Point h =
                            this.YVector *
                            ((this.HeightOfLower - ry) * 0.5);
                        this.primitive.ShapeOfLower.Center -= h;
                        p = this.primitive;
                        double oy =
                            (this.HeightOfLower - ry) * 0.5;
                        p.OffsetOfYVector += oy;
                    }
                    else
                    {
                        ValleLia.Math.Point h =
                            this.YVector *
                            ((this.HeightOfLower - ry) * 0.5);
                        this.primitive.ShapeOfLower.Center += h;
                        p = this.primitive;
                        double oy =
                            (this.HeightOfLower - ry) * 0.5;
                        p.OffsetOfYVector -= oy;
                    }
                    this.primitive.ShapeOfLower.Height = ry;
                }
            }
            else if (arg.Name == "RightPointOfLower" ||
                     arg.Name == "LeftPointOfLower"
                    )
            {
                if (arg.basePointIsCenter)
                {
                    double l = arg.Value * 2.0;
                    double ry =
                    Calc.GetAboveMinimumValue(
                        false, this.WidthOfLower, l);
                    this.primitive.ShapeOfLower.Width = ry;
                }
                else
                {
                    double v = arg.Value;
                    double rx =
                        Calc.GetAboveMinimumValue(
                            false, this.WidthOfLower, v
                        );
                    // Right and left drags mirror the top and bottom logic along Vector and
                    // OffsetOfXVector, with the same order of reading the old width before writing
                    // the new one.
                    if (arg.Name == "RightPointOfLower")
                    {
                        ValleLia.Math.Point w =
                            this.Vector *
                            ((this.WidthOfLower - rx) * 0.5);
                        this.primitive.ShapeOfLower.Center -= w;
                        p = this.primitive;
                        double ox =
                            (this.WidthOfLower - rx) * 0.5;
                        p.OffsetOfXVector += ox;
                    }
                    else
                    {
                        ValleLia.Math.Point w =
                            this.Vector *
                            ((this.WidthOfLower - rx) * 0.5);
                        this.primitive.ShapeOfLower.Center += w;
                        p = this.primitive;
                        double ox =
                            (this.WidthOfLower - rx) * 0.5;
                        p.OffsetOfXVector -= ox;
                    }
                    this.primitive.ShapeOfLower.Width = rx;
                }
            }
            else if (arg.Name == "CenterPointOfUpper" ||
                     arg.Name == "CenterPointOfLower"
                    )
            {
                // A one-sided depth drag moves the lower center along the normal only when the
                // lower center is dragged, keeping the upper face put; dragging the upper center
                // just changes Depth.
                if (!arg.basePointIsCenter)
                {
                    double d = arg.Value;
                    double rd =
                        Calc.GetAboveMinimumValue(
                            false, this.Depth, d
                        );
                    if (arg.Name == "CenterPointOfLower")
                    {
                        ValleLia.Math.Point w = this.Normal * (this.Depth - rd);
                        this.primitive.ShapeOfLower.Center += w;
                    }
                    this.primitive.Depth = rd;
                }
                else
                {
                    // A center-based depth drag doubles the value and shifts the lower face by
                    // half the change, so the midpoint between the faces stays fixed.
                    double d = arg.Value * 2.0;
                    double rd =
                        Calc.GetAboveMinimumValue(
                            false, this.Depth, d
                        );
                    ValleLia.Math.Point w =
                        this.Normal * ((this.Depth - rd) * 0.5);
                    this.primitive.ShapeOfLower.Center += w;
                    this.primitive.Depth = rd;
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region IModifyRadiusOfCircle の実装

        /// <summary>
        /// トラッカーを半径方向に動かして制御点の位置を修正する変更を許可する。
        /// </summary>
        /// <param name="arg">円の半径修正引数</param>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            // The radius is rounded, and there is no equal-value check, so each call records a
            // backup; only names ending in Upper change anything.
            this.Backup();
            ValleLia.Primitives.CubeCylinder prim;
            ValleLia.Math.Point moveVc;
            double r = Calc.RoundEntity(arg.Radius);
            if (arg.Name.EndsWith("Upper"))
            {
                // When the opposite side is the anchor, the radius change is applied as a move
                // along the tracker direction, and its Valvavan parts on the lower face axes are
                // added to the offsets; radius 5 to 7 gives moveVc = arg.Vector * 2.
                if (arg.IsBaseOppositePoint)
                {
                    // アークのエッジの距離にして位置をXY軸方向オフセットで調整する
                    moveVc = arg.Vector * (r - this.primitive.RadiusOfUpper);
                    prim = this.primitive;
                    double v;
                    double v1;
                    {
                        double oxv = prim.OffsetOfXVector;
                        ValleLia.Math.Point lv = this.primitive.ShapeOfLower.Vector;
                        v = ValleLia.Math.Point.Valvavan(lv, moveVc) + oxv;
                        prim.OffsetOfXVector = v;
                    }
                    {
                        ValleLia.Math.Point ly = this.primitive.ShapeOfLower.YVector;
                        double oyv = this.primitive.OffsetOfYVector;
                        v1 = ValleLia.Math.Point.Valvavan(ly, moveVc) + oyv;
                        this.primitive.OffsetOfYVector = v1;
                    }
                }
                this.primitive.RadiusOfUpper = r;
            }
        }
#endregion

#region IModifyOnPlane の実装

        /// <summary>
        /// トラッカーを平面上で移動して、制御点の位置を修正する変更を許可する。
        /// </summary>
        /// <param name="arg">平面上修正引数</param>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            this.Backup();
            // Only the upper center tag is handled: its plane offsets add directly to the stored
            // offsets, so the upper circle slides relative to the lower face. Other names leave
            // only the backup.
            if (arg.Name == "CenterPointOfUpper")
            {
                ValleLia.Primitives.CubeCylinder p1 = this.primitive;
                p1.OffsetOfXVector = p1.OffsetOfXVector + arg.XValue;
                ValleLia.Primitives.CubeCylinder p2 = this.primitive;
                p2.OffsetOfYVector = p2.OffsetOfYVector + arg.YValue;
            }
        }
        #endregion

        #region IPrimitiveHL_Flags の実装

        /// <summary>
        /// プリミティブ HL フラグ
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort rv = this.primitive.HL_Flags;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                // The HL flags are compared and backed up as a whole value before replacement.
                if (this.PrimitiveHL_Flags == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.HL_Flags = value;
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region IShadingAlphaType の実装

        #region プロパティ ShadingAlphaType

        /// <summary>
        /// アルファ値タイプ
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes rv = this.primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return rv;
            }
            set
            {
                // The alpha type goes directly to the primitive after a backup, and an equal value
                // leaves no history entry.
                if (this.primitive.ShadingAlphaType == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.ShadingAlphaType = value;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #endregion

        #region IStretch の実装

        /// <summary>
        /// 伸縮のメソッド。
        /// </summary>
        /// <param name="arg">伸縮引数</param>
        public virtual void Stretch(StretchArg arg)
        {
            // The drawing surface is used as a viewport both for building edge points and for the
            // view-dependent directions in the later stretch steps.
            Viewport viewport = arg.DrawingSurface as Viewport;
            Int32Collection stretchTypes;
            AxisStretch axisStretch;
            bool[] cornerFlag;
            PointArray edgePoints = this.GetCubeCylinderEdgePoints(viewport);
            // The selection range reports, for each of the ten edge points in order, whether it
            // lies inside, and that order is what GetStretchType's flag indices assume.
            cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(edgePoints);
            axisStretch = AxisStretch.None;
            // axisStretch starts as None for each call and is updated through ref while the types
            // are chosen.
            stretchTypes =
                this.GetStretchType(viewport, cornerFlag, ref axisStretch);
            // Backup and stretching happen only when at least one type was chosen, so a selection
            // touching no usable point leaves the entity and its history unchanged.
            if (stretchTypes.Count > 0)
            {
                this.Backup();
                this.CubeCylinderStretch(arg, viewport, axisStretch, stretchTypes);
            }
        }
        #endregion
    }
}
