/*
 * Models a solid entity made of a lower circle (center, normal, in-plane vector, radius), a depth
 * along the normal, and a tilt angle for each end. All geometry and styling live in one wrapped
 * ValleLia.Primitives.CylinderPenne primitive; the upper center, the end outlines and the
 * mid-section points are read back from it, not stored. Setters compare first, call Backup() and
 * only then write, so each real change leaves one undo point. The reach rule (tan(angle)·radius
 * summed or differenced by sign) bounds depth against radius in CheckParameters, stretching, axis
 * dragging and radius dragging. Name-based parameter access, drawing, shading, snap points,
 * trackers and the edit interfaces all go through that primitive.
 */
namespace ValleLia.Entities.General
{
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Specialized;
    using System.Runtime.InteropServices;
    using Math = System.Math;
    using Point = ValleLia.Math.Point;
    using StringCollection = System.Collections.Specialized.StringCollection;

    /// <summary>
    /// Entity form of the shape. The primitive holds the geometry and style, and arrangeBaseID
    /// picks which center acts as BasePoint. The interfaces are served by the Move, Rotate, Scale,
    /// Reverse, MeasureMove, CreatePrimitiveList, ModifyOnAxis, ModifyRadiusOfCircle, ModifyAngle,
    /// PrimitiveHL_Flags, ShadingAlphaType and Stretch members further down.
    /// </summary>
    [System.Serializable]
    public class CylinderPenne : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyAngle, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        /// <summary>
        /// The only store of geometry and style. It is assigned in the constructor and never
        /// reassigned: Copy writes into it, and display code clones it before any temporary change
        /// so the stored state stays as edited.
        /// </summary>
        private ValleLia.Primitives.CylinderPenne primitive;
        /// <summary>
        /// Chooses the point BasePoint reports and moves: 0 is the lower center, 1 the upper
        /// center, 2 their midpoint, and any other value is read as the lower center. It lives
        /// outside the primitive, so Copy, Read and Write handle it on their own.
        /// </summary>
        private int arrangeBaseID;

        /// <summary>
        /// A fresh primitive and an arrangeBaseID of 0, so BasePoint starts as the lower center.
        /// </summary>
        public CylinderPenne()
        {
            this.primitive = new ValleLia.Primitives.CylinderPenne();
        }

        /// <summary>
        /// In-plane direction of the lower circle. YVector is derived from it, and the radius
        /// trackers and side stretching drag along it.
        /// </summary>
        public ValleLia.Math.Point Vector
        {
            get
            {
                return this.primitive.ShapeOfLower.Vector;
            }
            set
            {
                if (this.Vector == value)
                {
                    // GC.KeepAlive(this) only keeps the entity reachable up to this call; it
                    // changes no value, and the same call recurs throughout the class.
                    GC.KeepAlive(this);
                }
                else
                {
                    // Backup() runs before the write so the value held before the change is what
                    // gets recorded.
                    this.Backup();
                    this.primitive.ShapeOfLower.Vector = value;
                }
            }
        }

        /// <summary>
        /// Derived, not stored: Cross(Normal, Vector) turns with either input and has no setter.
        /// Stretch codes 0 and 2 and the top and bottom mid-section trackers drag along it.
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get
            {
                ValleLia.Math.Point vector = this.Vector;
                ValleLia.Math.Point point = ValleLia.Math.Point.Cross(this.Normal, vector);
                GC.KeepAlive(this);
                return point;
            }
        }

        /// <summary>
        /// Axis of the shape, taken from the lower circle. Depth, the axis trackers and the depth
        /// stretch all measure along it, and GetStretchType compares it with the view normal.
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
                }
                else
                {
                    this.Backup();
                    this.primitive.ShapeOfLower.Normal = value;
                }
            }
        }

        /// <summary>
        /// Each plain style setter follows one pattern: nothing happens for an unchanged value;
        /// otherwise Backup() first, then the write to the primitive.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                if (this.primitive.PenColor != value)
                {
                    this.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }

        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth != value)
                {
                    this.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }

        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern != value)
                {
                    this.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }

        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                // Choosing a style also resets HatchPitch to that style's default from
                // GetHatchPitch, so a custom pitch is dropped whenever the style ID changes.
                if (this.primitive.HatchStyle != value)
                {
                    this.Backup();
                    this.primitive.HatchStyle = value;
                    float defaultPitch;
                    short hatchStyle = this.primitive.HatchStyle;
                    defaultPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                    this.primitive.HatchPitch = defaultPitch;
                    GC.KeepAlive(this);
                }
            }
        }

        public override short HatchStyleType
        {
            // The type is not stored. It is looked up from the current style ID, and the setter
            // maps a type back to an ID, so both always describe the same style.
            get
            {
                short hatchStyleType;
                short hatchStyle = this.primitive.HatchStyle;
                hatchStyleType = ValleLia.Application.HatchStyles.GetHatchStyleType(hatchStyle);
                GC.KeepAlive(this);
                return hatchStyleType;
            }
            set
            {
                short newStyle;
                ValleLia.Primitives.CylinderPenne cylinderPenne;
                // this.HatchPitch is the effective pitch, already falling back to the style
                // default when the stored one is unset, so GetNearID sees the pitch that is drawn.
                short nearID = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle != nearID)
                {
                    this.Backup();
                    this.primitive.HatchStyle = nearID;
                    cylinderPenne = this.primitive;
                    newStyle = cylinderPenne.HatchStyle;
                    // A stored pitch under 0.1 counts as unset. Only then, and only for a positive
                    // style ID, is the default pitch filled in, so a custom pitch survives a type
                    // change.
                    if ((newStyle > 0) && (cylinderPenne.HatchPitch < 0.1f))
                    {
                        float hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(newStyle);
                        this.primitive.HatchPitch = hatchPitch;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public override float HatchPitch
        {
            get
            {
                float hatchPitch;
                ValleLia.Primitives.CylinderPenne cylinderPenne = this.primitive;
                hatchPitch = cylinderPenne.HatchPitch;
                // Stored pitches below 0.1 read as unset: stored 0 returns GetHatchPitch(style)
                // instead, so callers never see a pitch below the threshold unless the default
                // itself is below it.
                if (hatchPitch < 0.1f)
                {
                    short hatchStyle = cylinderPenne.HatchStyle;
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values under 0.1 are ignored without a Backup, the same threshold the getter
                // treats as unset. The casts compare the float values exactly, with no tolerance.
                if ((((double)this.primitive.HatchPitch) != ((double)value)) && (value >= 0.1f))
                {
                    this.Backup();
                    this.primitive.HatchPitch = value;
                    // Order matters: the new pitch is written first, HatchStyleType still reads
                    // the type of the old ID, and this.HatchPitch now returns the new pitch, so
                    // the ID becomes the nearest one of the same type for that pitch.
                    this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        public override short HatchWidth
        {
            get
            {
                // A stored 0 counts as unset and is reported as width 1.
                return (this.primitive.HatchWidth == 0) ? ((short)1) : ((short)this.primitive.HatchWidth);
            }
            set
            {
                // Zero is refused, so this setter never writes the unset value; other unchanged
                // values cause no Backup.
                if ((this.primitive.HatchWidth != value) && (value != 0))
                {
                    this.Backup();
                    this.primitive.HatchWidth = value;
                }
            }
        }

        public override ValleLia.Drawing.PaintFlags Paint
        {
            get
            {
                ValleLia.Drawing.PaintFlags paint = this.primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
            {
                // Equal flags skip both Backup and the write.
                if (this.primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    this.primitive.Paint = value;
                    GC.KeepAlive(this);
                }
            }
        }

        public override uint CGColor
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

        public override bool UsedBaseFloor
        {
            // Reports base.IsModel rather than a stored flag; there is no setter.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return base.IsModel;
            }
        }

        public bool HideShapeOfUpper
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.primitive.HideShapeOfUpper;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // The comparison goes through the getter, so only a real change records a Backup.
                if (this.HideShapeOfUpper != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfUpper = value;
                }
            }
        }

        public bool HideShapeOfLower
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.primitive.HideShapeOfLower;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.HideShapeOfLower != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfLower = value;
                }
            }
        }

        public double Radius
        {
            get
            {
                return this.primitive.ShapeOfLower.Radius;
            }
            set
            {
                // Rounding happens before the comparison, so a value that rounds to the current
                // radius causes no Backup and no write.
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Radius != value)
                {
                    this.Backup();
                    this.primitive.ShapeOfLower.Radius = value;
                }
            }
        }

        public double Diameter
        {
            get
            {
                // Derived from the lower circle's radius; there is no separate diameter field.
                return (this.primitive.ShapeOfLower.Radius * 2.0);
            }
            set
            {
                // Rounding applies to the diameter before halving: setting 10 stores radius 5, and
                // the comparison is made against that halved value.
                value = ValleLia.Math.Calc.RoundEntity(value);
                double newRadius = value * 0.5;
                if (this.primitive.ShapeOfLower.Radius != newRadius)
                {
                    this.Backup();
                    this.primitive.ShapeOfLower.Radius = newRadius;
                }
            }
        }

        public double Depth
        {
            get
            {
                return this.primitive.Depth;
            }
            set
            {
                // Rounded with RoundEntity like the other shape values before the comparison.
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.Depth != value)
                {
                    this.Backup();
                    // BasePoint is read before the depth changes and written back afterwards, so
                    // the point chosen by ArrangeBaseID stays fixed. With ArrangeBaseID 1 the
                    // lower center shifts so the upper center stays where it was; with 0 the
                    // restore changes nothing.
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.Depth = value;
                    this.BasePoint = basePoint;
                }
            }
        }

        public double AngleOfLower
        {
            get
            {
                return this.primitive.AngleOfLower;
            }
            set
            {
                // Angles are in degrees, rounded with RoundEntity. This setter does not clamp;
                // CheckParameters reports values beyond ±60 and ModifyAngle clamps its own edits.
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.AngleOfLower != value)
                {
                    this.Backup();
                    this.primitive.AngleOfLower = value;
                }
            }
        }

        public double AngleOfUpper
        {
            get
            {
                return this.primitive.AngleOfUpper;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.AngleOfUpper != value)
                {
                    this.Backup();
                    this.primitive.AngleOfUpper = value;
                }
            }
        }

        public int ArrangeBaseID
        {
            get
            {
                return this.arrangeBaseID;
            }
            set
            {
                // Changing the choice does not move the shape; it only changes which point
                // BasePoint reports and edits. Values outside 0 to 2 are stored as given.
                if (this.arrangeBaseID != value)
                {
                    this.Backup();
                    this.arrangeBaseID = value;
                }
            }
        }

        public override ValleLia.Math.Point BasePoint
        {
            get
            {
                // Case 2 example: lower center (0,0,0) and upper center (0,0,10) give (0,0,5).
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        return this.CenterPointOfLower;

                    case 1:
                        return this.CenterPointOfUpper;

                    case 2:
                        {
                            ValleLia.Math.Point centerPointOfUpper = this.CenterPointOfUpper;
                            ValleLia.Math.Point point = (this.CenterPointOfLower + centerPointOfUpper) / 2.0;
                            GC.KeepAlive(this);
                            return point;
                        }
                }
                GC.KeepAlive(this);
                // Fallback for IDs other than 0, 1 and 2.
                return this.CenterPointOfLower;
            }
            set
            {
                // Only the lower center is ever written, so the whole shape translates and the
                // upper end follows it. Equal points skip the Backup.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    switch (this.ArrangeBaseID)
                    {
                        case 0:
                            this.primitive.ShapeOfLower.Center = value;
                            break;

                        // Keeps the lower-to-upper offset: lower (0,0,0), upper (0,0,10) and a new
                        // value of (5,0,10) give a lower center of (5,0,0).
                        case 1:
                            {
                                ValleLia.Math.Point point2 = this.CenterPointOfLower;
                                ValleLia.Math.Point point3 = this.CenterPointOfUpper - point2;
                                ValleLia.Math.Point point4 = value - point3;
                                this.primitive.ShapeOfLower.Center = point4;
                                break;
                            }
                        // The same idea with half the offset, so the midpoint lands on the value:
                        // with the centers above, a new value of (5,0,5) also gives (5,0,0).
                        case 2:
                            {
                                ValleLia.Math.Point centerPointOfLower = this.CenterPointOfLower;
                                ValleLia.Math.Point point6 = (this.CenterPointOfUpper - centerPointOfLower) / 2.0;
                                ValleLia.Math.Point point7 = value - point6;
                                this.primitive.ShapeOfLower.Center = point7;
                                break;
                            }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        public ValleLia.Math.Point CenterPoint
        {
            get
            {
                // Computed by the primitive. The radius trackers and the CenterPoint snap point
                // are placed on it.
                ValleLia.Math.Point centerPoint = this.primitive.GetCenterPoint();
                GC.KeepAlive(this);
                return centerPoint;
            }
        }

        public ValleLia.Math.Point RightPointOfCenter
        {
            get
            {
                // Mid-section points come from ShapeOfCenter, a Circle. Edge indices 0 to 3 feed
                // the Right, Top, Left and Bottom properties, and the diagonal properties below
                // sample it at 45, 135, 225 and 315 degrees.
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point edge = shapeOfCenter.get_Edge(0);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point TopPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point edge = shapeOfCenter.get_Edge(1);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point LeftPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point edge = shapeOfCenter.get_Edge(2);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point BottomPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point edge = shapeOfCenter.get_Edge(3);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point RightTopPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point pointInCircumference = shapeOfCenter.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftTopPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point pointInCircumference = shapeOfCenter.GetPointInCircumference(135.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftBottomPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point pointInCircumference = shapeOfCenter.GetPointInCircumference(225.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point RightBottomPointOfCenter
        {
            get
            {
                ValleLia.Math.Circle shapeOfCenter = this.primitive.ShapeOfCenter;
                ValleLia.Math.Point pointInCircumference = shapeOfCenter.GetPointInCircumference(315.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point CenterPointOfLower
        {
            get
            {
                // The getter reads the lower circle directly. The setter does not resize: it
                // translates the whole shape by the requested displacement.
                return this.primitive.ShapeOfLower.Center;
            }
            set
            {
                ValleLia.Math.Point point2;
                ValleLia.Math.Point point3;
                ValleLia.Math.Point point = this.CenterPointOfLower;
                // IsNear absorbs tiny moves, so they cause no Backup and no change.
                if (point.IsNear(value))
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    point2 = this.CenterPointOfLower;
                    // The displacement is added to BasePoint and applied through the BasePoint
                    // setter, so the move is the same whatever ArrangeBaseID is. Example: lower
                    // center (0,0,0) set to (1,0,0) moves everything one unit along X.
                    point3 = value - point2;
                    ValleLia.Math.Point basePoint = this.BasePoint + point3;
                    this.BasePoint = basePoint;
                    GC.KeepAlive(this);
                }
            }
        }

        public ValleLia.Math.Point RightPointOfLower
        {
            get
            {
                // Lower-end points come from ShapeOfLowerEllipse, the outline of that end as an
                // Ellipse, rather than from the lower circle, so they trace the ellipse returned
                // by the primitive.
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point edge = shapeOfLowerEllipse.get_Edge(0);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point TopPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point edge = shapeOfLowerEllipse.get_Edge(1);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point LeftPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point edge = shapeOfLowerEllipse.get_Edge(2);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point BottomPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point edge = shapeOfLowerEllipse.get_Edge(3);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point RightTopPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfLowerEllipse.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftTopPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfLowerEllipse.GetPointInCircumference(135.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftBottomPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfLowerEllipse.GetPointInCircumference(225.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point RightBottomPointOfLower
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfLowerEllipse.GetPointInCircumference(315.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point CenterPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                // Read from the upper outline's center. The setter, like the lower one, translates
                // the whole shape by the requested displacement through BasePoint.
                ValleLia.Math.Point center = shapeOfUpperEllipse.Center;
                GC.KeepAlive(this);
                return center;
            }
            set
            {
                ValleLia.Math.Point point2;
                ValleLia.Math.Point point3;
                ValleLia.Math.Point point = this.CenterPointOfUpper;
                if (point.IsNear(value))
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    this.Backup();
                    // Same flow as CenterPointOfLower: the difference from the current upper
                    // center is added to BasePoint.
                    point2 = this.CenterPointOfUpper;
                    point3 = value - point2;
                    ValleLia.Math.Point basePoint = this.BasePoint + point3;
                    this.BasePoint = basePoint;
                    GC.KeepAlive(this);
                }
            }
        }

        public ValleLia.Math.Point RightPointOfUpper
        {
            get
            {
                // Upper-end points use the same edge indices (0 right, 1 top, 2 left, 3 bottom)
                // and diagonal angles on ShapeOfUpperEllipse.
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point edge = shapeOfUpperEllipse.get_Edge(0);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point TopPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point edge = shapeOfUpperEllipse.get_Edge(1);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point LeftPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point edge = shapeOfUpperEllipse.get_Edge(2);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point BottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point edge = shapeOfUpperEllipse.get_Edge(3);
                GC.KeepAlive(this);
                return edge;
            }
        }

        public ValleLia.Math.Point RightTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfUpperEllipse.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfUpperEllipse.GetPointInCircumference(135.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point LeftBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfUpperEllipse.GetPointInCircumference(225.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public ValleLia.Math.Point RightBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
                ValleLia.Math.Point pointInCircumference = shapeOfUpperEllipse.GetPointInCircumference(315.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        /// <summary>
        /// Point at the given angle in degrees on the lower outline. OnLineOfLower, the ridge
        /// indexer and the snap-point side lines all use it.
        /// </summary>
        public ValleLia.Math.Point get_OnLineCircumOfLower(double angle)
        {
            ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
            ValleLia.Math.Point pointInCircumference = shapeOfLowerEllipse.GetPointInCircumference(angle);
            GC.KeepAlive(this);
            return pointInCircumference;
        }

        /// <summary>
        /// Upper-outline counterpart, with the same angle meaning.
        /// </summary>
        public ValleLia.Math.Point get_OnLineCircumOfUpper(double angle)
        {
            ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
            ValleLia.Math.Point pointInCircumference = shapeOfUpperEllipse.GetPointInCircumference(angle);
            GC.KeepAlive(this);
            return pointInCircumference;
        }

        /// <summary>
        /// Exposed under the name OnLineRidge. It takes the points at one angle on the lower and
        /// upper outlines and passes interpolater to Line.Lerp between them, giving a point on the
        /// side line joining the two ends.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRidge")]
        public ValleLia.Math.Point this[double angle, double interpolater]
        {
            get
            {
                ValleLia.Math.Point point = this.get_OnLineCircumOfLower(angle);
                ValleLia.Math.Point point2 = this.get_OnLineCircumOfUpper(angle);
                ValleLia.Math.Point point3 = ValleLia.Math.Line.Lerp(point, point2, interpolater);
                GC.KeepAlive(this);
                return point3;
            }
        }

        /// <summary>
        /// Returns eight points in a fixed order that GetStretchType depends on. Indices 0 to 3 are
        /// the lower outline's edges 1, 2, 3 and 0; indices 4 to 7 are the upper outline's edges in
        /// the same order. Index i and index i+4 therefore lie on the same side of the shape.
        /// </summary>
        private PointArray GetCylinderPenneEdgePoints(ValleLia.Drawing.Viewport viewport)
        {
            PointArray array = new PointArray();
            ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
            ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
            ValleLia.Math.Point point = shapeOfLowerEllipse.get_Edge(2);
            ValleLia.Math.Point point2 = shapeOfUpperEllipse.get_Edge(2);
            ValleLia.Math.Point item = shapeOfLowerEllipse.get_Edge(0);
            ValleLia.Math.Point point4 = shapeOfUpperEllipse.get_Edge(0);
            ValleLia.Math.Point point5 = shapeOfLowerEllipse.get_Edge(1);
            ValleLia.Math.Point point6 = shapeOfUpperEllipse.get_Edge(1);
            ValleLia.Math.Point point7 = shapeOfLowerEllipse.get_Edge(3);
            ValleLia.Math.Point point8 = shapeOfUpperEllipse.get_Edge(3);
            array.Add(point5);
            array.Add(point);
            array.Add(point7);
            array.Add(item);
            array.Add(point6);
            array.Add(point2);
            array.Add(point8);
            array.Add(point4);
            GC.KeepAlive(this);
            return array;
        }

        /// <summary>
        /// Turns per-point inside flags into stretch codes. Code 4 means all four lower points are
        /// inside, 5 all four upper points; otherwise codes 0 to 3 mark each side whose lower and
        /// upper points are both inside. Fewer than eight flags, or all eight inside, give an empty
        /// list.
        /// </summary>
        private Int32Collection GetStretchType(ValleLia.Drawing.Viewport viewport, bool[] cornerFlag)
        {
            Int32Collection type = new Int32Collection();
            if (cornerFlag.Length < 8)
            {
                return type;
            }
            // With everything selected no code is produced, so Stretch returns without a Backup
            // and the shape is not resized.
            if ((((cornerFlag[0] && cornerFlag[1]) && (cornerFlag[2] && cornerFlag[3])) && ((cornerFlag[4] && cornerFlag[5]) && (cornerFlag[6] && cornerFlag[7]))))
            {
                return type;
            }
            // The lower end is tested first. The two end tests cannot both hold here because the
            // all-eight case already returned.
            if ((cornerFlag[0] && cornerFlag[1]) && (cornerFlag[2] && cornerFlag[3]))
            {
                type.Add(4);
            }
            else if ((cornerFlag[4] && cornerFlag[5]) && (cornerFlag[6] && cornerFlag[7]))
            {
                type.Add(5);
            }
            // Side codes are considered only when no end was fully selected, so codes 0 to 3 never
            // mix with 4 or 5 in one list.
            if (0 == type.Count)
            {
                ValleLia.Math.Point normal = this.Normal;
                ValleLia.Math.Point dir = viewport.Normal;
                // 90 minus the angle between view normal and shape normal: 0 when the axis lies in
                // the screen plane, 90 when it points at the viewer. An 80° angle gives 10, inside
                // the ±45 window, so sides may stretch; 20° gives 70 and no side code.
                double angleToScreen = 90.0 - dir.Angle(normal);
                double num2 = ValleLia.Math.Point.Valvavan(this.Normal, viewport.Normal);
                if ((angleToScreen > -45.0) && (angleToScreen < 45.0))
                {
                    // Each test pairs index i with i+4. Code 0 is the side at edge 1 of both
                    // outlines, 1 at edge 2, 2 at edge 3 and 3 at edge 0.
                    if (cornerFlag[0] && cornerFlag[4])
                    {
                        type.Add(0);
                    }
                    if (cornerFlag[1] && cornerFlag[5])
                    {
                        type.Add(1);
                    }
                    if (cornerFlag[2] && cornerFlag[6])
                    {
                        type.Add(2);
                    }
                    if (cornerFlag[3] && cornerFlag[7])
                    {
                        type.Add(3);
                    }
                }
            }
            GC.KeepAlive(this);
            return type;
        }

        /// <summary>
        /// Applies the codes from GetStretchType. Codes 0 to 3 change the radius and shift the
        /// lower center; 4 and 5 change the depth. Because GetStretchType never mixes the groups,
        /// only one of the two blocks below runs in a call. The entity may delete itself if the
        /// result would be degenerate.
        /// </summary>
        private void CylinderPenneStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
        {
            double faceReach;
            double newDepth;
            double newRadius;
            double upperAngle;
            double lowerAngle;
            double num6;
            ValleLia.Math.Point point6;
            ValleLia.Math.Point vector = ValleLia.Math.Point.Empty;
            ValleLia.Math.Point normal = ValleLia.Math.Point.Empty;
            // Builds one drag direction from the codes: 0 adds +YVector, 1 −Vector, 2 −YVector, 3
            // +Vector, matching the edge each code came from; 4 adds −Normal and 5 +Normal. Two
            // adjacent side codes add up to a diagonal before normalising.
            foreach (int stretchType in stretchTypes)
            {
                switch (stretchType)
                {
                    case 0:
                        {
                            ValleLia.Math.Point yVector = this.primitive.ShapeOfLower.YVector;
                            vector += yVector;
                            break;
                        }
                    case 1:
                        vector -= this.primitive.ShapeOfLower.Vector;
                        break;

                    case 2:
                        {
                            ValleLia.Math.Point point4 = this.primitive.ShapeOfLower.YVector;
                            vector -= point4;
                            break;
                        }
                    case 3:
                        vector += this.primitive.ShapeOfLower.Vector;
                        break;

                    case 4:
                        normal -= this.primitive.ShapeOfLower.Normal;
                        break;

                    case 5:
                        normal += this.primitive.ShapeOfLower.Normal;
                        break;
                }
            }
            if ((((stretchTypes.Contains(0) || stretchTypes.Contains(1)) || stretchTypes.Contains(2)) || stretchTypes.Contains(3)))
            {
                ValleLia.Math.Point point5 = vector.UnitVector();
                // Dragging one side changes the diameter by the stretch amount, so the radius
                // grows by half of it and the center moves the same half toward the drag. Example:
                // radius 10 and stretch 4 give radius 12 with the center shifted 2.
                num6 = arg.GetStretchValue(point5) * 0.5;
                newRadius = this.primitive.ShapeOfLower.Radius + num6;
                // Shrinking to below 0.01 deletes the entity instead of leaving a degenerate
                // shape, and the method returns at once.
                if (newRadius < 0.01)
                {
                    this.Delete();
                    return;
                }
                lowerAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfLower));
                upperAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfUpper));
                // Radius cap from the tilt angles. When the signs differ the reaches add, so max =
                // Depth / (tanL + tanU); otherwise max = Depth / (tanL − tanU). Example: depth 10,
                // lower 30°, upper −30° gives 10 / 1.1547 ≈ 8.66.
                faceReach = Math.Tan(upperAngle) + Math.Tan(lowerAngle);
                double maxRadius = this.Depth / faceReach;
                // Math.Abs(x) != x holds only for negative x, so this branch runs when both angles
                // are negative or both are zero or positive. Two equal same-sign angles make
                // tanDiff zero, and the double division then yields infinity.
                if (((Math.Abs(this.AngleOfLower) != this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) != this.AngleOfUpper)) || ((Math.Abs(this.AngleOfLower) == this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) == this.AngleOfUpper)))
                {
                    double tanDiff = Math.Tan(lowerAngle) - Math.Tan(upperAngle);
                    maxRadius = this.Depth / tanDiff;
                }
                maxRadius = ValleLia.Math.Calc.RoundEntity(Math.Abs(maxRadius));
                if (newRadius > maxRadius)
                {
                    newRadius = maxRadius;
                }
                // The center offset uses the radius change actually applied after the cap, along
                // the drag direction, minus Normal scaled by Valvavan(Normal, right). The offset
                // is then rounded before it is added.
                ValleLia.Math.Point right = point5 * (newRadius - this.primitive.ShapeOfLower.Radius);
                ValleLia.Math.Point point7 = this.primitive.ShapeOfLower.Normal * ValleLia.Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, right);
                right -= point7;
                right.Round();
                this.primitive.ShapeOfLower.Center += right;
                // Rounded and written directly to the lower circle, bypassing the Radius setter
                // and its Backup; Stretch has already recorded one.
                newRadius = ValleLia.Math.Calc.Round(newRadius);
                this.primitive.ShapeOfLower.Radius = newRadius;
            }
            if (stretchTypes.Contains(4) || stretchTypes.Contains(5))
            {
                point6 = normal.UnitVector();
                // The stretch value along the unit drag direction is added to the current Depth
                // below.
                newDepth = arg.GetStretchValue(point6);
                lowerAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfLower));
                upperAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfUpper));
                num6 = Math.Tan(upperAngle) * this.Radius;
                // The minimum depth is the tilt reach at the current radius, summed for
                // opposite-sign angles and differenced for same-sign ones, then made positive.
                // Example: radius 10, lower 30°, upper −30° gives 5.77 + 5.77 ≈ 11.55.
                faceReach = (Math.Tan(lowerAngle) * this.Radius) + num6;
                if (((Math.Abs(this.AngleOfLower) != this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) != this.AngleOfUpper)) || ((Math.Abs(this.AngleOfLower) == this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) == this.AngleOfUpper)))
                {
                    double lowerReach = Math.Tan(lowerAngle) * this.Radius;
                    faceReach = lowerReach - (Math.Tan(upperAngle) * this.Radius);
                }
                faceReach = Math.Abs(faceReach);
                newDepth = this.Depth + newDepth;
                // A depth that is too small is raised to the reach, not refused. Only when the
                // reach itself is under 0.01, as with both angles at 0, is the entity deleted.
                if ((newDepth < faceReach) || (newDepth < 0.01))
                {
                    newDepth = faceReach;
                    if (faceReach < 0.01)
                    {
                        this.Delete();
                        return;
                    }
                }
                // Code 4 drags the lower end, so the lower center moves by Normal·(old − new
                // depth) to keep the upper end in place: depth 10 to 15 moves it 5 against the
                // normal. Code 5 leaves the lower center, so the upper end moves.
                if (stretchTypes.Contains(4))
                {
                    ValleLia.Math.Point point10 = this.Normal * (this.Depth - newDepth);
                    point10.Round();
                    this.primitive.ShapeOfLower.Center += point10;
                }
                newDepth = ValleLia.Math.Calc.Round(newDepth);
                // Written straight to the primitive, not through the Depth setter, so its
                // BasePoint restore does not undo the center shift above.
                this.primitive.Depth = newDepth;
            }
        }

        public override string EntityType
        {
            get
            {
                // Fixed type identifier, the same for every instance.
                return "General.CylinderPenne.CylinderPenne";
            }
        }

        public override ValleLia.Databases.DbEntity Clone()
        {
            // A new instance gets its own primitive from the constructor, and Copy then fills that
            // object with primitive.Copy instead of handing over the source's object.
            CylinderPenne penne = new CylinderPenne();
            penne.Copy(this);
            return penne;
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
        {
            // Base state is copied for any entity; the primitive and arrangeBaseID are copied only
            // when the source is a CylinderPenne, otherwise they keep their current values.
            base.Copy(sourceEntity);
            CylinderPenne cone = sourceEntity as CylinderPenne;
            if (cone != null)
            {
                this.primitive.Copy(cone.primitive);
                this.arrangeBaseID = cone.arrangeBaseID;
            }
        }

        public override void Read(DictionaryReader reader)
        {
            // BaseFloorName is read into baseFloor before base.Read, and the primitive's keys use
            // an empty prefix. The key names must match Write's, which stores the same three
            // parts.
            string str = null;
            reader.ReadString("BaseFloorName", ref str);
            this.baseFloor = str;
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            // Writes base state, primitive fields with an empty prefix, the base floor name and
            // ArrangeBaseID, the same keys Read reads.
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            double angleOnFace;
            double num2;
            ValleLia.Math.Point point35;
            ValleLia.Math.Point point37;
            ValleLia.Math.Point point38;
            ValleLia.Math.Point point39;
            ValleLia.Math.Point point40;
            ValleLia.Math.Point point41;
            ValleLia.Math.Point point42;
            ValleLia.Math.Point point43;
            ValleLia.Math.Point point44;
            ValleLia.Math.Point point45;
            ValleLia.Math.Point point46;
            ValleLia.Math.Point point47;
            ValleLia.Math.Point point48;
            ValleLia.Math.Point point49;
            ValleLia.Math.Point point50;
            ValleLia.Math.Point point51;
            ValleLia.Math.Point point52;
            ValleLia.Math.Point point53;
            ValleLia.Math.Point point54;
            ValleLia.Math.Point point55;
            ValleLia.Math.Point point56;
            ValleLia.Math.Point point57;
            ValleLia.Math.Point point58;
            ValleLia.Math.Point point59;
            ValleLia.Math.Point point60;
            ValleLia.Math.Point point61;
            ValleLia.Math.Point point62;
            ValleLia.Math.Point point63;
            ValleLia.Math.Point point64;
            ValleLia.Math.Point point65;
            // Base parameters are tried first and win on a name clash.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            // The name is reduced with GetParameterName before matching, so names that carry
            // bracket arguments still reach the on-line branches at the end. Lengths and angles
            // are rounded with RoundEntity before formatting, and an unknown name returns false.
            string parameterName = ValleLia.Math.StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                ValleLia.Math.Point normal = this.Normal;
                value = normal.ToString();
            }
            else if (parameterName == "Vector")
            {
                point65 = this.Vector;
                value = point65.ToString();
            }
            else if (parameterName == "YVector")
            {
                point64 = this.YVector;
                value = point64.ToString();
            }
            else if (parameterName == "PenColor")
            {
                short penColor = this.PenColor;
                value = penColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                short penWidth = this.PenWidth;
                value = penWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                short penPattern = this.PenPattern;
                value = penPattern.ToString();
            }
            else if (parameterName == "HatchStyle")
            {
                short hatchStyle = this.HatchStyle;
                value = hatchStyle.ToString();
            }
            else if (parameterName == "HatchStyleType")
            {
                short hatchStyleType = this.HatchStyleType;
                value = hatchStyleType.ToString();
            }
            else if (parameterName == "HatchPitch")
            {
                float hatchPitch = this.HatchPitch;
                value = hatchPitch.ToString();
            }
            else if (parameterName == "HatchWidth")
            {
                short hatchWidth = this.HatchWidth;
                value = hatchWidth.ToString();
            }
            else if (parameterName == "Paint")
            {
                value = this.Paint.ToString();
            }
            else if (parameterName == "CGColor")
            {
                uint cGColor = this.CGColor;
                value = cGColor.ToString();
            }
            else if (parameterName == "Radius")
            {
                num2 = ValleLia.Math.Calc.RoundEntity(this.Radius);
                value = num2.ToString();
            }
            else if (parameterName == "Diameter")
            {
                num2 = ValleLia.Math.Calc.RoundEntity(this.Diameter);
                value = num2.ToString();
            }
            else if (parameterName == "Depth")
            {
                num2 = ValleLia.Math.Calc.RoundEntity(this.Depth);
                value = num2.ToString();
            }
            else if (parameterName == "AngleOfLower")
            {
                num2 = ValleLia.Math.Calc.RoundEntity(this.AngleOfLower);
                value = num2.ToString();
            }
            else if (parameterName == "AngleOfUpper")
            {
                num2 = ValleLia.Math.Calc.RoundEntity(this.AngleOfUpper);
                value = num2.ToString();
            }
            else if (parameterName == "HideShapeOfLower")
            {
                bool hideShapeOfLower = this.HideShapeOfLower;
                value = hideShapeOfLower.ToString();
            }
            else if (parameterName == "HideShapeOfUpper")
            {
                bool hideShapeOfUpper = this.HideShapeOfUpper;
                value = hideShapeOfUpper.ToString();
            }
            else if (parameterName == "ArrangeBaseOfCylinder")
            {
                int arrangeBaseID = this.ArrangeBaseID;
                value = arrangeBaseID.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                point63 = this.BasePoint;
                value = point63.ToString();
            }
            else if (parameterName == "CenterPoint")
            {
                point62 = this.CenterPoint;
                value = point62.ToString();
            }
            else if (parameterName == "CenterPointOfLower")
            {
                point61 = this.CenterPointOfLower;
                value = point61.ToString();
            }
            else if (parameterName == "RightPointOfLower")
            {
                point60 = this.RightPointOfLower;
                value = point60.ToString();
            }
            else if (parameterName == "TopPointOfLower")
            {
                point59 = this.TopPointOfLower;
                value = point59.ToString();
            }
            else if (parameterName == "LeftPointOfLower")
            {
                point58 = this.LeftPointOfLower;
                value = point58.ToString();
            }
            else if (parameterName == "BottomPointOfLower")
            {
                point57 = this.BottomPointOfLower;
                value = point57.ToString();
            }
            else if (parameterName == "RightTopPointOfLower")
            {
                point56 = this.RightTopPointOfLower;
                value = point56.ToString();
            }
            else if (parameterName == "LeftTopPointOfLower")
            {
                point55 = this.LeftTopPointOfLower;
                value = point55.ToString();
            }
            else if (parameterName == "LeftBottomPointOfLower")
            {
                point54 = this.LeftBottomPointOfLower;
                value = point54.ToString();
            }
            else if (parameterName == "RightBottomPointOfLower")
            {
                point53 = this.RightBottomPointOfLower;
                value = point53.ToString();
            }
            else if (parameterName == "RightPointOfCenter")
            {
                point52 = this.RightPointOfCenter;
                value = point52.ToString();
            }
            else if (parameterName == "TopPointOfCenter")
            {
                point51 = this.TopPointOfCenter;
                value = point51.ToString();
            }
            else if (parameterName == "LeftPointOfCenter")
            {
                point50 = this.LeftPointOfCenter;
                value = point50.ToString();
            }
            else if (parameterName == "BottomPointOfCenter")
            {
                point49 = this.BottomPointOfCenter;
                value = point49.ToString();
            }
            else if (parameterName == "RightTopPointOfCenter")
            {
                point48 = this.RightTopPointOfCenter;
                value = point48.ToString();
            }
            else if (parameterName == "LeftTopPointOfCenter")
            {
                point47 = this.LeftTopPointOfCenter;
                value = point47.ToString();
            }
            else if (parameterName == "LeftBottomPointOfCenter")
            {
                point46 = this.LeftBottomPointOfCenter;
                value = point46.ToString();
            }
            else if (parameterName == "RightBottomPointOfCenter")
            {
                point45 = this.RightBottomPointOfCenter;
                value = point45.ToString();
            }
            else if (parameterName == "CenterPointOfUpper")
            {
                point44 = this.CenterPointOfUpper;
                value = point44.ToString();
            }
            else if (parameterName == "RightPointOfUpper")
            {
                point43 = this.RightPointOfUpper;
                value = point43.ToString();
            }
            else if (parameterName == "TopPointOfUpper")
            {
                point42 = this.TopPointOfUpper;
                value = point42.ToString();
            }
            else if (parameterName == "LeftPointOfUpper")
            {
                point41 = this.LeftPointOfUpper;
                value = point41.ToString();
            }
            else if (parameterName == "BottomPointOfUpper")
            {
                point40 = this.BottomPointOfUpper;
                value = point40.ToString();
            }
            else if (parameterName == "RightTopPointOfUpper")
            {
                point39 = this.RightTopPointOfUpper;
                value = point39.ToString();
            }
            else if (parameterName == "LeftTopPointOfUpper")
            {
                point38 = this.LeftTopPointOfUpper;
                value = point38.ToString();
            }
            else if (parameterName == "LeftBottomPointOfUpper")
            {
                point37 = this.LeftBottomPointOfUpper;
                value = point37.ToString();
            }
            else if (parameterName == "RightBottomPointOfUpper")
            {
                point35 = this.RightBottomPointOfUpper;
                value = point35.ToString();
            }
            else
            {
                // Bracket arguments are parsed for every remaining name: argument 0 is the angle
                // in degrees, and argument 1 is the interpolater, read only by OnLineRidge.
                angleOnFace = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
                num2 = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 1);
                if (parameterName == "OnLineOfLower")
                {
                    ValleLia.Math.Point point36 = this.get_OnLineCircumOfLower(angleOnFace);
                    value = point36.ToString();
                }
                else if (parameterName == "OnLineOfUpper")
                {
                    ValleLia.Math.Point point34 = this.get_OnLineCircumOfUpper(angleOnFace);
                    value = point34.ToString();
                }
                else
                {
                    if (parameterName != "OnLineRidge")
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // Uses the OnLineRidge indexer, so the text is the point between the lower and
                    // upper outlines at that angle.
                    ValleLia.Math.Point point33 = this[angleOnFace, num2];
                    value = point33.ToString();
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // The raw name is compared here, without GetParameterName. Each branch goes through
            // the property setter, so rounding, Backup and the hatch rules all apply.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Normal")
            {
                ValleLia.Math.Point normal = ValleLia.Math.Point.Parse(value);
                this.Normal = normal;
            }
            else if (name == "PenColor")
            {
                this.PenColor = ValleLia.Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = ValleLia.Math.StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = ValleLia.Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                // There is no HatchStyle branch; a style is chosen through its type and GetNearID.
                this.HatchStyleType = ValleLia.Math.StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = ValleLia.Math.StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = ValleLia.Math.StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = ValleLia.Math.StringConvert.ToUInt32(value);
            }
            else if (name == "Radius")
            {
                this.Radius = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "Diameter")
            {
                this.Diameter = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "Depth")
            {
                this.Depth = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "AngleOfLower")
            {
                this.AngleOfLower = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "AngleOfUpper")
            {
                this.AngleOfUpper = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "HideShapeOfLower")
            {
                this.HideShapeOfLower = ValleLia.Math.StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                this.HideShapeOfUpper = ValleLia.Math.StringConvert.ToBoolean(value);
            }
            else if (name == "ArrangeBaseOfCylinder")
            {
                this.ArrangeBaseID = ValleLia.Math.StringConvert.ToInt32(value);
            }
            else if (name == "BasePoint")
            {
                // BasePoint, CenterPointOfLower and CenterPointOfUpper all translate the whole
                // shape; they differ only in which point lands on the parsed value.
                ValleLia.Math.Point point2 = ValleLia.Math.Point.Parse(value);
                this.BasePoint = point2;
            }
            else if (name == "CenterPointOfLower")
            {
                ValleLia.Math.Point point3 = ValleLia.Math.Point.Parse(value);
                this.CenterPointOfLower = point3;
            }
            else
            {
                // Any name not matched here returns false once the base has declined it.
                if (name != "CenterPointOfUpper")
                {
                    GC.KeepAlive(this);
                    return false;
                }
                ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
                this.CenterPointOfUpper = point;
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            double lowerReach;
            // Every check runs, and each failure adds its own message when errs is not null. The
            // result is still computed when errs is null.
            bool valid = true;
            // Radius and depth must be at least 0.01, the same floor stretching uses before it
            // deletes.
            if (this.Radius < 0.01)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            if (this.Depth < 0.01)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            // Each end's tilt must stay within ±60 degrees, the same bound ModifyAngle clamps to.
            if (Math.Abs(this.AngleOfLower) > 60.0)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に60より大きい数値は指定できません");
                }
            }
            if (Math.Abs(this.AngleOfUpper) > 60.0)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に60より大きい数値は指定できません");
                }
            }
            // The same reach rule as stretching and axis dragging. Example with radius 10 and
            // depth 10: lower 30° and upper −30° give 11.55 > 10 and fail, while both at 30° give
            // 0 and pass.
            double lowerAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfLower));
            double upperAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfUpper));
            double upperReach = Math.Tan(upperAngle) * this.Radius;
            double d = (Math.Tan(lowerAngle) * this.Radius) + upperReach;
            if (((Math.Abs(this.AngleOfLower) != this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) != this.AngleOfUpper)) || ((Math.Abs(this.AngleOfLower) == this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) == this.AngleOfUpper)))
            {
                lowerReach = Math.Tan(lowerAngle) * this.Radius;
                d = lowerReach - (Math.Tan(upperAngle) * this.Radius);
            }
            d = Math.Abs(d);
            // IsNearValue lets a reach equal to the depth within tolerance pass, so a depth
            // clamped to the reach by ModifyOnAxis or stretching is still valid.
            if ((d > this.Depth) && !ValleLia.Math.Calc.IsNearValue(d, this.Depth))
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("傾斜角度に比べて、高さの値が小さすぎます");
                }
            }
            // Debug pass-through: with the CheckParametersPass switch on, a failing entity is
            // logged, its PenColor is set to 1 through the setter (which records a Backup), and it
            // is reported as valid.
            if ((ValleLia.Application.Debug && ValleLia.Application.get_Debug("CheckParametersPass")) && !valid)
            {
                ValleLia.Application.Message.Debug("CheckParametersPass", "CheckParametersErr:CylinderPenne");
                this.PenColor = 1;
                valid = true;
            }
            return valid;
        }

        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Names offered for parameter links. Unlike GetPropertyIDs, this list has the lower
            // and upper centers instead of BasePoint, Normal and Vector.
            StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
            parameterNamesOfParameterLink.Add("Design.PenColor");
            parameterNamesOfParameterLink.Add("Design.PenWidth");
            parameterNamesOfParameterLink.Add("Design.PenPattern");
            parameterNamesOfParameterLink.Add("Design.HatchStyleType");
            parameterNamesOfParameterLink.Add("Design.HatchPitch");
            parameterNamesOfParameterLink.Add("Design.HatchWidth");
            parameterNamesOfParameterLink.Add("Design.Paint");
            parameterNamesOfParameterLink.Add("Design.CGColor");
            parameterNamesOfParameterLink.Add("Shape.Diameter");
            parameterNamesOfParameterLink.Add("Shape.Radius");
            parameterNamesOfParameterLink.Add("Shape.Depth");
            parameterNamesOfParameterLink.Add("Shape.AngleOfLower");
            parameterNamesOfParameterLink.Add("Shape.AngleOfUpper");
            parameterNamesOfParameterLink.Add("Display.HideShapeOfLower");
            parameterNamesOfParameterLink.Add("Display.HideShapeOfUpper");
            parameterNamesOfParameterLink.Add("Geometry.ArrangeBaseOfCylinder");
            parameterNamesOfParameterLink.Add("Geometry.CenterPointOfLower");
            parameterNamesOfParameterLink.Add("Geometry.CenterPointOfUpper");
            GC.KeepAlive(this);
            return parameterNamesOfParameterLink;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // IDs shown for editing; GetPropertyState decides the state of each one.
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.HatchStyleType");
            propertyIDs.Add("Design.HatchPitch");
            propertyIDs.Add("Design.HatchWidth");
            propertyIDs.Add("Design.Paint");
            propertyIDs.Add("Design.CGColor");
            propertyIDs.Add("Shape.Diameter");
            propertyIDs.Add("Shape.Radius");
            propertyIDs.Add("Shape.Depth");
            propertyIDs.Add("Shape.AngleOfLower");
            propertyIDs.Add("Shape.AngleOfUpper");
            propertyIDs.Add("Display.HideShapeOfLower");
            propertyIDs.Add("Display.HideShapeOfUpper");
            propertyIDs.Add("Geometry.ArrangeBaseOfCylinder");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("Geometry.Normal");
            propertyIDs.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return propertyIDs;
        }

        public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            ValleLia.Databases.DbEntity.PropertyState state = base.GetPropertyState(propertyID);
            // Only a Normal state from the base is refined; any other base state is returned
            // unchanged.
            if (state == ValleLia.Databases.DbEntity.PropertyState.Normal)
            {
                if (propertyID == "Design.PenColor")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    ValleLia.Databases.DbEntity.PropertyState state2;
                    // Pitch and width get the None state when HatchStyleType is 0 or less, and
                    // ReadOnly otherwise.
                    if (this.HatchStyleType <= 0)
                    {
                        state2 = ValleLia.Databases.DbEntity.PropertyState.None;
                    }
                    else
                    {
                        state2 = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                    }
                    state = state2;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    ValleLia.Databases.DbEntity.PropertyState state3;
                    if (this.HatchStyleType <= 0)
                    {
                        state3 = ValleLia.Databases.DbEntity.PropertyState.None;
                    }
                    else
                    {
                        state3 = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                    }
                    state = state3;
                }
                else if (propertyID == "Design.Paint")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.Diameter")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.Radius")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.Depth")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.AngleOfLower")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.AngleOfUpper")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Display.HideShapeOfLower")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.ArrangeBaseOfCylinder")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    // Normal and Vector are listed by GetPropertyIDs but get the None state here.
                    state = ValleLia.Databases.DbEntity.PropertyState.None;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    state = ValleLia.Databases.DbEntity.PropertyState.None;
                }
            }
            GC.KeepAlive(this);
            return state;
        }

        public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            Primitive primitive;
            System.Drawing.Color color;
            // A null basic draw entity from the base means nothing is drawn, and null is passed
            // on.
            DrawEntity basicDrawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (basicDrawEntity == null)
            {
                return null;
            }
            primitive = this.primitive;
            // The stored primitive is never changed for display. A clone is taken the first time a
            // temporary change is needed and reused for the second, so there is at most one clone
            // per call.
            bool isCopy = false;
            // In drawings-comparison mode an unpainted shape is drawn filled.
            if (this.DrawingsComparison && (primitive.Paint == ValleLia.Drawing.PaintFlags.None))
            {
                isCopy = true;
                primitive = primitive.Clone();
                primitive.Paint = ValleLia.Drawing.PaintFlags.Fill;
            }
            // Check mode recolours the pen with the display check color, reusing the comparison
            // clone if one already exists.
            if (base.CheckMode)
            {
                if (!isCopy)
                {
                    primitive = primitive.Clone();
                }
                color = base.GetDisplayCheckColor();
                primitive.SetPenColor(color);
            }
            primitive.AddDrawItemsToDrawEntity(basicDrawEntity, drawingSurface);
            GC.KeepAlive(this);
            return basicDrawEntity;
        }

        public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Registers named snap points for the lower, upper and mid-section outlines, the two
            // end outlines as on-line targets, and two side lines chosen from the view.
            ValleLia.Drawing.SearchPoints searchPoints = new ValleLia.Drawing.SearchPoints();
            searchPoints.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
            searchPoints.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
            searchPoints.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
            searchPoints.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);
            searchPoints.AddPoint("RightPointOfCenter", this.RightPointOfCenter, drawingSurface);
            searchPoints.AddPoint("LeftPointOfCenter", this.LeftPointOfCenter, drawingSurface);
            searchPoints.AddPoint("TopPointOfCenter", this.TopPointOfCenter, drawingSurface);
            searchPoints.AddPoint("BottomPointOfCenter", this.BottomPointOfCenter, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfCenter", this.RightTopPointOfCenter, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfCenter", this.LeftTopPointOfCenter, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfCenter", this.LeftBottomPointOfCenter, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfCenter", this.RightBottomPointOfCenter, drawingSurface);
            searchPoints.AddOnLine("OnLineOfLower", this.primitive.ShapeOfLowerEllipse, drawingSurface);
            searchPoints.AddOnLine("OnLineOfUpper", this.primitive.ShapeOfUpperEllipse, drawingSurface);
            // Side direction: with no surface it is Vector. With a surface, the normal is moved
            // into view space, turned with Vertical(), and moved back, so the lines chosen depend
            // on how the axis appears in that view.
            ValleLia.Math.Point reflectVector = this.Vector;
            if (drawingSurface != null)
            {
                ValleLia.Math.Point normal = this.Normal;
                normal *= drawingSurface.TransformMatrix;
                reflectVector = normal.Vertical();
                reflectVector *= drawingSurface.TransformReverseMatrix;
            }
            ValleLia.Math.Point local3 = reflectVector + this.primitive.ShapeOfLower.Center;
            ValleLia.Math.Ellipse local4 = this.primitive.ShapeOfLowerEllipse;
            // The angle on each outline of center + direction is normalised with Revise360, and
            // the opposite line uses angle + 180, so 350 pairs with 170.
            double angleOfLower = local4.GetAngle(local3);
            angleOfLower = ValleLia.Math.Angle.Revise360(angleOfLower);
            double oppositeLowerAngle = ValleLia.Math.Angle.Revise360(angleOfLower + 180.0);
            ValleLia.Math.Ellipse local5 = this.primitive.ShapeOfUpperEllipse;
            ValleLia.Math.Point point2 = reflectVector + local5.Center;
            ValleLia.Math.Ellipse local6 = this.primitive.ShapeOfUpperEllipse;
            double upperAngle = local6.GetAngle(point2);
            upperAngle = ValleLia.Math.Angle.Revise360(upperAngle);
            double oppositeUpperAngle = ValleLia.Math.Angle.Revise360(upperAngle + 180.0);
            // Only the lower angles are rounded. They also name each side line through
            // PrmName.get_OnLineRidges, while the upper angles place the line's other end
            // unrounded.
            angleOfLower = ValleLia.Math.Calc.Round(angleOfLower);
            oppositeLowerAngle = ValleLia.Math.Calc.Round(oppositeLowerAngle);
            ValleLia.Math.Point point3 = this.get_OnLineCircumOfUpper(upperAngle);
            ValleLia.Math.Point point4 = this.get_OnLineCircumOfLower(angleOfLower);
            ValleLia.Math.Line line = new ValleLia.Math.Line(point4, point3);
            searchPoints.AddOnLine(PrmName.get_OnLineRidges(angleOfLower), line, drawingSurface);
            ValleLia.Math.Point point5 = this.get_OnLineCircumOfUpper(oppositeUpperAngle);
            ValleLia.Math.Point point6 = this.get_OnLineCircumOfLower(oppositeLowerAngle);
            ValleLia.Math.Line line2 = new ValleLia.Math.Line(point6, point5);
            searchPoints.AddOnLine(PrmName.get_OnLineRidges(oppositeLowerAngle), line2, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // Adds, in order: radius trackers, axis trackers on both centers, angle trackers on
            // edges 0 and 2 of each outline, then rotate and move trackers.
            ValleLia.Drawing.Trackers trackers = new ValleLia.Drawing.Trackers();
            string name;
            ValleLia.Math.Point point7;
            ValleLia.Math.Matrix transformMatrix = drawingSurface.TransformMatrix;
            ValleLia.Math.Point viewNormal = this.Normal * transformMatrix;
            // A near-zero Z for the transformed normal means the axis lies in the screen plane.
            // Then only two radius trackers are built, at CenterPoint ± radius along the on-screen
            // perpendicular of the axis, using the longer CreateModifyRadiusOfCircleTracker call.
            if (ValleLia.Math.Calc.IsNearZero(viewNormal.Z))
            {
                ValleLia.Math.Point direction = viewNormal.Vertical() * drawingSurface.TransformReverseMatrix;
                ValleLia.Math.Point leftPoint = this.CenterPoint - (direction * this.Radius);
                ValleLia.Math.Point rightPoint = this.CenterPoint + (direction * this.Radius);
                name = "LeftPointOfCenter";
                ValleLia.Drawing.Tracker tracker = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, leftPoint, this.CenterPoint, this.Normal, -direction, this.Radius, true, false);
                trackers.Add(tracker);
                name = "RightPointOfCenter";
                ValleLia.Drawing.Tracker tracker2 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, rightPoint, this.CenterPoint, this.Normal, direction, this.Radius, true, false);
                trackers.Add(tracker2);
            }
            else
            {
                // Otherwise four trackers on the mid-section, dragging along +YVector, −YVector,
                // −Vector and +Vector. Their names are the ones ModifyRadiusOfCircle accepts.
                name = "TopPointOfCenter";
                ValleLia.Drawing.Tracker tracker3 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, this.TopPointOfCenter, this.CenterPoint, this.Normal, this.YVector, this.Radius);
                trackers.Add(tracker3);
                name = "BottomPointOfCenter";
                ValleLia.Drawing.Tracker tracker4 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, this.BottomPointOfCenter, this.CenterPoint, this.Normal, -this.YVector, this.Radius);
                trackers.Add(tracker4);
                name = "LeftPointOfCenter";
                ValleLia.Drawing.Tracker tracker5 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, this.LeftPointOfCenter, this.CenterPoint, this.Normal, -this.Vector, this.Radius);
                trackers.Add(tracker5);
                name = "RightPointOfCenter";
                ValleLia.Drawing.Tracker tracker6 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, name, this.RightPointOfCenter, this.CenterPoint, this.Normal, this.Vector, this.Radius);
                trackers.Add(tracker6);
            }
            // Axis trackers point outward, +Normal at the upper center and −Normal at the lower
            // center. Their names are the two ModifyOnAxis acts on.
            ValleLia.Math.Point point = this.Normal;
            point7 = this.CenterPointOfUpper;
            ValleLia.Math.Point center = this.CenterPointOfUpper;
            name = "CenterPointOfUpper";
            ValleLia.Drawing.Tracker tracker7 = base.CreateModifyOnAxisTracker(drawingSurface, name, center, point7, point);
            trackers.Add(tracker7);
            point = this.Normal * -1.0;
            point7 = this.CenterPointOfLower;
            center = this.CenterPointOfLower;
            name = "CenterPointOfLower";
            ValleLia.Drawing.Tracker tracker8 = base.CreateModifyOnAxisTracker(drawingSurface, name, center, point7, point);
            trackers.Add(tracker8);
            ValleLia.Math.Ellipse shapeOfUpperEllipse = this.primitive.ShapeOfUpperEllipse;
            ValleLia.Math.Ellipse shapeOfLowerEllipse = this.primitive.ShapeOfLowerEllipse;
            // Angle trackers for each end sit at edges 0 and 2. Each receives that outline's
            // −YVector and the unit direction from center to edge, and its name ends in Upper or
            // Lower so ModifyAngle can tell the ends apart.
            point7 = shapeOfUpperEllipse.get_Edge(0) - shapeOfUpperEllipse.Center;
            ValleLia.Math.Point unitVector = point7.UnitVector();
            ValleLia.Math.Point point17 = shapeOfUpperEllipse.YVector * -1.0;
            ValleLia.Math.Point reflectUpperEllipse0 = shapeOfUpperEllipse.get_Edge(0);
            ValleLia.Drawing.Tracker tracker9 = base.CreateModifyAngleTracker(drawingSurface, "RightPointOfUpper", reflectUpperEllipse0, shapeOfUpperEllipse.Center, point17, unitVector, 0.0);
            if (tracker9 != null)
            {
                // DragLine mode is set only on trackers the base actually created.
                tracker9.Mode = ValleLia.Drawing.TrackerMode.DragLine;
            }
            trackers.Add(tracker9);
            point7 = shapeOfUpperEllipse.get_Edge(2) - shapeOfUpperEllipse.Center;
            ValleLia.Math.Point point18 = point7.UnitVector();
            ValleLia.Math.Point point19 = shapeOfUpperEllipse.YVector * -1.0;
            ValleLia.Math.Point point20 = shapeOfUpperEllipse.get_Edge(2);
            ValleLia.Drawing.Tracker tracker10 = base.CreateModifyAngleTracker(drawingSurface, "LeftPointOfUpper", point20, shapeOfUpperEllipse.Center, point19, point18, 0.0);
            if (tracker10 != null)
            {
                tracker10.Mode = ValleLia.Drawing.TrackerMode.DragLine;
            }
            trackers.Add(tracker10);
            point7 = shapeOfLowerEllipse.get_Edge(0) - shapeOfLowerEllipse.Center;
            ValleLia.Math.Point direction2 = point7.UnitVector();
            ValleLia.Math.Point point22 = shapeOfLowerEllipse.YVector * -1.0;
            ValleLia.Math.Point point23 = shapeOfLowerEllipse.get_Edge(0);
            ValleLia.Drawing.Tracker tracker11 = base.CreateModifyAngleTracker(drawingSurface, "RightPointOfLower", point23, shapeOfLowerEllipse.Center, point22, direction2, 0.0);
            if (tracker11 != null)
            {
                tracker11.Mode = ValleLia.Drawing.TrackerMode.DragLine;
            }
            trackers.Add(tracker11);
            point7 = shapeOfLowerEllipse.get_Edge(2) - shapeOfLowerEllipse.Center;
            ValleLia.Math.Point point25 = point7.UnitVector();
            ValleLia.Math.Point point26 = shapeOfLowerEllipse.YVector * -1.0;
            ValleLia.Math.Point point27 = shapeOfLowerEllipse.get_Edge(2);
            ValleLia.Drawing.Tracker tracker12 = base.CreateModifyAngleTracker(drawingSurface, "LeftPointOfLower", point27, shapeOfLowerEllipse.Center, point26, point25, 0.0);
            if (tracker12 != null)
            {
                tracker12.Mode = ValleLia.Drawing.TrackerMode.DragLine;
            }
            trackers.Add(tracker12);
            ValleLia.Math.Point vector6 = this.Vector;
            ValleLia.Math.Point normal4 = this.Normal;
            ValleLia.Math.Point reflectBasePoint = this.BasePoint;
            // Rotate and move trackers are anchored at BasePoint, so ArrangeBaseID decides where
            // they appear.
            ValleLia.Drawing.Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, reflectBasePoint, base.GetRotateTrackerAngle(normal4, vector6, null));
            trackers.Add(rotateTracker);
            ValleLia.Math.Point reflectBasePoint1 = this.BasePoint;
            ValleLia.Drawing.Tracker tracker13 = base.CreateMoveTracker(drawingSurface, reflectBasePoint1);
            trackers.Add(tracker13);
            GC.KeepAlive(this);
            return trackers;
        }

        public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
        {
            // Returns null when the base declines; otherwise the primitive adds its own
            // hidden-line items.
            HiddenEntity basicHiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (basicHiddenEntity == null)
            {
                return null;
            }
            this.primitive.AddHiddenItemsToHiddenEntity(basicHiddenEntity, drawingSurface);
            GC.KeepAlive(this);
            return basicHiddenEntity;
        }

        public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
        {
            ShadingEntity basicShadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (basicShadingEntity == null)
            {
                return null;
            }
            // Check mode shades a clone recoloured with SetCGColor, leaving the stored CGColor
            // unchanged.
            if (base.CheckMode)
            {
                Primitive primitive = this.primitive.Clone();
                System.Drawing.Color displayCheckColor = base.GetDisplayCheckColor();
                primitive.SetCGColor(displayCheckColor);
                primitive.AddShadingItemsToShadingEntity(basicShadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(basicShadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return basicShadingEntity;
        }

        public override ValleLia.Math.Box GetBoundingBox()
        {
            // Delegated entirely to the primitive.
            ValleLia.Math.Box boundingBox = this.primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return boundingBox;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only BasePoint is tested against the clip box, so the result depends on
            // ArrangeBaseID.
            ValleLia.Math.Point basePoint = this.BasePoint;
            bool intersects = clipBox.Intersects(basePoint);
            GC.KeepAlive(this);
            return intersects;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            ValleLia.Primitives.CylinderPenne primitive = this.primitive;
            // Any entity that is not a CylinderPenne is never near.
            CylinderPenne penne2 = entity as CylinderPenne;
            if (penne2 == null)
            {
                return false;
            }
            ValleLia.Primitives.CylinderPenne objectPrimitive = penne2.primitive;
            // External entities are compared through a clone shifted by ExternalBasePoint, leaving
            // the stored primitives untouched.
            if (this.IsExternal)
            {
                primitive = (ValleLia.Primitives.CylinderPenne)primitive.Clone();
                ValleLia.Math.Point externalBasePoint = base.ExternalBasePoint;
                primitive.Move(externalBasePoint);
            }
            if (penne2.IsExternal)
            {
                objectPrimitive = (ValleLia.Primitives.CylinderPenne)objectPrimitive.Clone();
                ValleLia.Math.Point point = penne2.ExternalBasePoint;
                objectPrimitive.Move(point);
            }
            // Geometry must match within a tolerance of 0.001.
            if (!primitive.IsNear(objectPrimitive, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override ValleLia.Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }

        public override ValleLia.Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        public virtual void Move(MoveArg arg)
        {
            // Backup first, then the primitive translates itself; arrangeBaseID is unaffected.
            this.Backup();
            this.primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            // Rotation about a pivot: shift the pivot to the origin, apply the matrix, shift back.
            // If RotateMatrix turns 90° about Z with pivot (5,0,0), a point at (6,0,0) goes to
            // (1,0,0), then (0,1,0), then (5,1,0).
            ValleLia.Math.Point vector = -arg.BasePoint;
            this.primitive.Move(vector);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            // The same pivot pattern: scale 2 about (5,0,0) sends (6,0,0) to (1,0,0), (2,0,0),
            // then (7,0,0).
            ValleLia.Math.Point vector = -arg.BasePoint;
            this.primitive.Move(vector);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            // Mirroring about the pivot, one flag per axis, using the same shift, apply,
            // shift-back order.
            ValleLia.Math.Point vector = -arg.BasePoint;
            this.primitive.Move(vector);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 測定移動: a measure along the normal changes the depth, one across it scales the base shape
        /// about the measure's base point (MeasureArg.AfterRate); any other direction is refused.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // A point measured against itself gives no distance, so the measure is refused.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            string s = null;
            // Both points are looked up by name through GetParameter and parsed back, so any
            // readable point name can serve, including on-line names with bracket arguments.
            if (!this.GetParameter(arg.BasePointName, ref s))
            {
                return false;
            }
            ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(s);
            if (!this.GetParameter(arg.MovePointName, ref s))
            {
                return false;
            }
            ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(s);
            ValleLia.Math.Circle shape = this.primitive.ShapeOfLower;
            double depth = this.primitive.Depth;
            // The axis type is judged against the lower circle's normal.
            switch (arg.GetAxisType(shape.Normal))
            {
                case MeasureArg.AxisTypes.AXIS_Z:
                    if (!arg.MeasureMoveDepth(shape, ref depth, basePoint, movePoint, false))
                    {
                        return false;
                    }
                    // Backup comes only after the measure succeeds, so a refused measure records
                    // nothing. Depth goes straight to the primitive, so the lower center stays and
                    // the Depth setter's BasePoint restore does not apply.
                    this.Backup();
                    this.primitive.Depth = depth;
                    break;
                case MeasureArg.AxisTypes.AXIS_X:
                    if (!arg.MeasureMoveCircle(ref shape, basePoint, movePoint))
                    {
                        return false;
                    }
                    this.Backup();
                    // The measured circle replaces the whole lower circle.
                    this.primitive.ShapeOfLower = shape;
                    break;
                default:
                    return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        public virtual PrimitiveList CreatePrimitiveList()
        {
            // Hands out a clone, so callers cannot change the entity's own primitive through the
            // list.
            PrimitiveList list = new PrimitiveList();
            list.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return list;
        }

        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            double faceReach;
            double handleValue;
            double lowerReach;
            double newDepth;
            this.Backup();
            double lowerAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfLower));
            double upperAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfUpper));
            // Only the CenterPointOfUpper and CenterPointOfLower handles change anything.
            if ((arg.Name != "CenterPointOfUpper") && (arg.Name != "CenterPointOfLower"))
            {
                return;
            }
            double upperReach = Math.Tan(upperAngle) * this.Radius;
            // The minimum depth is the tilt reach at the current radius, the same rule
            // CheckParameters uses.
            faceReach = (Math.Tan(lowerAngle) * this.Radius) + upperReach;
            if (((Math.Abs(this.AngleOfLower) != this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) != this.AngleOfUpper)) || ((Math.Abs(this.AngleOfLower) == this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) == this.AngleOfUpper)))
            {
                lowerReach = Math.Tan(lowerAngle) * this.Radius;
                faceReach = lowerReach - (Math.Tan(upperAngle) * this.Radius);
            }
            faceReach = Math.Abs(faceReach);
            // End drag: the new depth comes from GetAboveMinimumValue and is raised to the reach
            // if needed. Dragging the lower end shifts the lower center by Normal·(old − new), so
            // depth 10 to 12 moves it 2 against the normal and the upper end stays.
            if (!arg.basePointIsCenter)
            {
                handleValue = arg.Value;
                newDepth = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, handleValue);
                if (newDepth < faceReach)
                {
                    newDepth = faceReach;
                }
                if (arg.Name == "CenterPointOfLower")
                {
                    ValleLia.Math.Point center = this.Normal * (this.Depth - newDepth);
                    this.primitive.ShapeOfLower.Center += center;
                }
                this.primitive.Depth = newDepth;
            }
            else
            {
                // Center-based drag: arg.Value is doubled before GetAboveMinimumValue, and the
                // lower center moves by half the depth change, so both ends share it. Example:
                // depth 10 to 14 shifts the lower center −2 along Normal.
                handleValue = arg.Value * 2.0;
                double num3p = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, handleValue);
                if (num3p < faceReach)
                {
                    num3p = faceReach;
                }
                ValleLia.Math.Point point2 = this.Normal * ((this.Depth - num3p) * 0.5);
                this.primitive.ShapeOfLower.Center += point2;
                this.primitive.Depth = num3p;
            }
        }

        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            double maxRadius;
            this.Backup();
            double radius = ValleLia.Math.Calc.RoundEntity(arg.Radius);
            // Only the four mid-section handle names resize. The requested radius is rounded and
            // then capped by the same tilt limit as stretching, so depth 10 with angles 30° and
            // −30° caps it near 8.66.
            if ((((arg.Name == "TopPointOfCenter") || (arg.Name == "BottomPointOfCenter")) || (arg.Name == "LeftPointOfCenter")) || (arg.Name == "RightPointOfCenter"))
            {
                ValleLia.Math.Point point;
                ValleLia.Math.Point point2;
                double angle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfLower));
                double upperAngle = ValleLia.Math.Angle.ToRadian(Math.Abs(this.AngleOfUpper));
                double tanSum = Math.Tan(upperAngle) + Math.Tan(angle);
                maxRadius = this.Depth / tanSum;
                if (((Math.Abs(this.AngleOfLower) != this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) != this.AngleOfUpper)) || ((Math.Abs(this.AngleOfLower) == this.AngleOfLower) && (Math.Abs(this.AngleOfUpper) == this.AngleOfUpper)))
                {
                    double tanDiff = Math.Tan(angle) - Math.Tan(upperAngle);
                    maxRadius = this.Depth / tanDiff;
                }
                maxRadius = ValleLia.Math.Calc.RoundEntity(Math.Abs(maxRadius));
                if (radius > maxRadius)
                {
                    radius = maxRadius;
                }
                // With IsBaseOppositePoint the center moves along arg.Vector by the radius change,
                // minus Normal times Valvavan of that offset, so radius 5 to 7 moves it 2. Without
                // it the center stays.
                if (arg.IsBaseOppositePoint)
                {
                    point = arg.Vector * (radius - this.primitive.ShapeOfLower.Radius);
                    point2 = this.primitive.ShapeOfLower.Normal * ValleLia.Math.Point.Valvavan(this.primitive.ShapeOfLower.Normal, point);
                    point -= point2;
                    this.primitive.ShapeOfLower.Center += point;
                }
                // Written directly to the lower circle, unlike Stretch, with no extra rounding
                // after RoundEntity.
                this.primitive.ShapeOfLower.Radius = radius;
            }
        }

        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            this.Backup();
            double angle = this.AngleOfUpper;
            double angleOfLower = this.AngleOfLower;
            double radius = this.Radius;
            double depth = this.Depth;
            // A name ending in Upper edits the upper angle and one ending in Lower edits the lower
            // angle; arg.Angle is a delta added to the current value.
            if (arg.Name.EndsWith("Upper"))
            {
                angle += arg.Angle;
                double lowerReach = Math.Tan(ValleLia.Math.Angle.ToRadian(angleOfLower)) * radius;
                // Limits come from the other end's reach at this radius: min = atan(−(depth −
                // reach)/radius) rounded up and max = atan((reach + depth)/radius) rounded down to
                // 0.1°, then held within ±60. Depth 10, radius 10 and the other angle 0 give −45
                // to 45, so 50 becomes 45.
                double minAngle = ValleLia.Math.Angle.ToDegree(Math.Atan(-(depth - lowerReach) / radius));
                minAngle = Math.Ceiling((double)(minAngle * 10.0)) / 10.0;
                double maxAngle = ValleLia.Math.Angle.ToDegree(Math.Atan((lowerReach + depth) / radius));
                maxAngle = Math.Floor((double)(maxAngle * 10.0)) / 10.0;
                if (angle < minAngle)
                {
                    angle = minAngle;
                }
                if (angle < -60.0)
                {
                    angle = -60.0;
                }
                if (angle > maxAngle)
                {
                    angle = maxAngle;
                }
                if (angle > 60.0)
                {
                    angle = 60.0;
                }
            }
            else if (arg.Name.EndsWith("Lower"))
            {
                angleOfLower += arg.Angle;
                double upperReach = Math.Tan(ValleLia.Math.Angle.ToRadian(angle)) * radius;
                // Mirror of the upper case, with the upper end's reach as the reference.
                double minAngle2 = ValleLia.Math.Angle.ToDegree(Math.Atan(-(depth - upperReach) / radius));
                minAngle2 = Math.Ceiling((double)(minAngle2 * 10.0)) / 10.0;
                double maxAngle2 = ValleLia.Math.Angle.ToDegree(Math.Atan((upperReach + depth) / radius));
                maxAngle2 = Math.Floor((double)(maxAngle2 * 10.0)) / 10.0;
                if (angleOfLower < minAngle2)
                {
                    angleOfLower = minAngle2;
                }
                if (angleOfLower < -60.0)
                {
                    angleOfLower = -60.0;
                }
                if (angleOfLower > maxAngle2)
                {
                    angleOfLower = maxAngle2;
                }
                if (angleOfLower > 60.0)
                {
                    angleOfLower = 60.0;
                }
            }
            // Both angles go straight to the primitive, skipping the setters' RoundEntity. The
            // clamped limits sit on 0.1° steps, but an in-range value keeps its full precision.
            this.primitive.AngleOfUpper = angle;
            this.primitive.AngleOfLower = angleOfLower;
        }

        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort hL_Flags = this.primitive.HL_Flags;
                GC.KeepAlive(this);
                return hL_Flags;
            }
            set
            {
                // The comparison goes through the getter; only a change records a Backup.
                if (this.PrimitiveHL_Flags != value)
                {
                    this.Backup();
                    this.primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }

        public virtual ValleLia.Tools.ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ValleLia.Tools.ShadingSettings.AlphaTypes shadingAlphaType = this.primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return shadingAlphaType;
            }
            set
            {
                // Backup only on a change, as with the style setters.
                if (this.primitive.ShadingAlphaType != value)
                {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }

        public virtual void Stretch(StretchArg arg)
        {
            Int32Collection stretchType;
            PointArray edgePoints;
            // DrawingSurface is cast with as, so a surface that is not a Viewport arrives as null.
            ValleLia.Drawing.Viewport viewport = arg.DrawingSurface as ValleLia.Drawing.Viewport;
            edgePoints = this.GetCylinderPenneEdgePoints(viewport);
            // The select range reports which of the eight ordered edge points fall inside it.
            bool[] insideOutsideFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(edgePoints);
            stretchType = this.GetStretchType(viewport, insideOutsideFlag);
            // No codes means no Backup and no change.
            if (stretchType.Count <= 0)
            {
                return;
            }
            // A single Backup covers the whole stretch, including a possible Delete.
            this.Backup();
            this.CylinderPenneStretch(arg, edgePoints, stretchType);
        }
    }
}
