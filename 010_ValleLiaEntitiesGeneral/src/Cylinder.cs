/*
 * Presents a cylinder as an editable drawing entity. All geometry and display state lives in a
 * Primitives.Cylinder: a lower circle (center, radius, normal, in-plane vector) plus a depth along
 * that normal, from which the primitive reports the upper circle. Property setters compare the new
 * value with the current one, call Backup() only when it differs, and then write into the
 * primitive. GetParameter and SetParameter map string names to those properties, and the
 * measuring, snapping and tracker code resolves points through those names. Edit operations (move,
 * rotate, scale, reverse, stretch, on-axis and radius drags) change only the lower center, the
 * radius and the depth, so the upper circle always follows from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Because the class is marked Serializable, its four instance fields (the primitive, the
    /// arrangement id and the two beam number strings) take part in runtime serialization. The
    /// dictionary-based Read and Write below handle the document format separately.
    /// </summary>
    [Serializable]
    public class Cylinder : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyRadiusOfCircle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch, IBeamPenetrationAreaTarget, IBeamNumber, IRouteInfomation
    {
        /// <summary>
        /// Owned by this entity and created in the constructor. Copy overwrites it through
        /// primitive.Copy instead of replacing the reference. The drawing and shading paths clone
        /// it before changing colours, so display tweaks never reach the stored shape.
        /// </summary>
        private Primitives.Cylinder primitive;
        /// <summary>
        /// Chooses which point BasePoint reports and moves: 0 is the lower center, 1 the upper
        /// center and 2 the midpoint of the axis. Any other value makes the getter fall back to the
        /// lower center and makes the setter move nothing.
        /// </summary>
        private int arrangeBaseID;

        /// <summary>
        /// The beam number is kept on the entity, not in the primitive. It is serialized under its
        /// own keys and is shown in the tooltip only when EnableBeamNumber is true.
        /// </summary>
        private string beamNumberCode;
        private string beamNumberSubCode;

        /// <summary>
        /// Starts with a fresh primitive so that every property can read primitive without a null
        /// check.
        /// </summary>
        public Cylinder()
        {
            primitive = new Primitives.Cylinder();
        }

        /// <summary>
        /// Adds a second tooltip line holding the beam number when this cylinder counts as a beam.
        /// The code and the sub-code are joined with a hyphen; for example code "B1" and sub-code
        /// "2" give base text + "\nB1-2". A sub-code without a code adds nothing.
        /// </summary>
        public override string ToolTipIfcName
        {
            get
            {
                string str = base.ToolTipIfcName;
                if (!EnableBeamNumber)
                {
                    return str;
                }
                string str2 = "";
                if (!string.IsNullOrEmpty(BeamNumberCode))
                {
                    str2 = BeamNumberCode;
                    if (!string.IsNullOrEmpty(BeamNumberSubCode))
                    {
                        string text = "-";
                        str2 += text + BeamNumberSubCode;
                    }
                }
                if (!string.IsNullOrEmpty(str2))
                {
                    str += "\n" + str2;
                }
                // GC.KeepAlive only keeps this instance reachable up to this call; it does not
                // change the returned value. The same call recurs throughout the class.
                GC.KeepAlive(this);
                return str;
            }
        }

        /// <summary>
        /// Axis direction of the cylinder, stored as the lower circle's normal. The depth extends
        /// from the lower circle along this vector. The comparison is exact ==, unlike the center
        /// setters, which use IsNear.
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                return primitive.ShapeOfLower.Normal;
            }
            set
            {
                if (Normal == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();
                    primitive.ShapeOfLower.Normal = value;
                }
            }
        }

        /// <summary>
        /// In-plane reference direction of the lower circle. It fixes where the right and left edge
        /// points lie, and it feeds the rotate tracker angle and the default ridge direction in
        /// CreateSearchPoints.
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return primitive.ShapeOfLower.Vector;
            }
            set
            {
                if (Vector == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();
                    primitive.ShapeOfLower.Vector = value;
                }
            }
        }

        /// <summary>
        /// Read-only and supplied by the lower circle. It is the second in-plane axis, used by the
        /// top and bottom radius trackers.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point yVector = primitive.ShapeOfLower.YVector;
                GC.KeepAlive(this);
                return yVector;
            }
        }

        /// <summary>
        /// Image does not overload the != operator, so this is a reference comparison. Assigning a
        /// different Image object with the same pixels still counts as a change and calls Backup.
        /// </summary>
        public System.Drawing.Image Bitmap
        {
            get
            {
                return primitive.Bitmap;
            }
            set
            {
                if (primitive.Bitmap != value)
                {
                    Backup();
                    primitive.Bitmap = value;
                }
            }
        }

        /// <summary>
        /// The pen properties follow the same pattern: they change only on a real difference, with
        /// Backup before the write.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            set
            {
                if (primitive.PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }

        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                if (primitive.PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }

        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (primitive.PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// Choosing a style also replaces the stored pitch with that style's default pitch from
        /// Application.HatchStyles, so any custom pitch is dropped.
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                if (primitive.HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle = value;
                    float stylePitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    primitive.HatchPitch = stylePitch;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The getter derives the style type from the current style id. The setter asks the hatch
        /// table for the style id of the requested type that is nearest the current effective
        /// pitch, which is the HatchPitch getter below and so falls back to the default when unset.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short styleType = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return styleType;
            }
            set
            {
                short nearId = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle != nearId)
                {
                    Backup();
                    primitive.HatchStyle = nearId;
                    Primitives.Cylinder obj = primitive;
                    short hatchStyle = obj.HatchStyle;
                    // A stored pitch below 0.1 is treated as unset. When a real style (id above 0)
                    // is chosen over such a pitch, the style's default pitch is written so the
                    // stored value becomes explicit.
                    if ((hatchStyle > 0) && (obj.HatchPitch < 0.1f))
                    {
                        float hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                        primitive.HatchPitch = hatchPitch;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The getter reports the style's default pitch whenever the stored pitch is below 0.1. For
        /// example, a stored 0 together with style 3 returns GetHatchPitch(3).
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                Primitives.Cylinder cylinder = primitive;
                float hatchPitch = cylinder.HatchPitch;
                if (hatchPitch < 0.1f)
                {
                    short hatchStyle = cylinder.HatchStyle;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values under 0.1 are silently refused, which keeps "below 0.1 means unset"
                // consistent. The pitch is stored first so that the GetNearID call below sees the
                // new pitch through the HatchPitch getter while HatchStyleType still reads the old
                // style's type. The style id is then moved to the nearest entry of the same type.
                if ((primitive.HatchPitch != value) && !(value < 0.1f))
                {
                    Backup();
                    primitive.HatchPitch = value;
                    primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// A stored width of 0 is shown as 1, and the setter refuses 0. An entity loaded with width
        /// 0 therefore reports 1 until some other width is set.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = primitive.HatchWidth;
                int shownWidth = hatchWidth == 0 ? 1 : hatchWidth;
                return (short)shownWidth;
            }
            set
            {
                if ((primitive.HatchWidth != value) && (value != 0))
                {
                    Backup();
                    primitive.HatchWidth = value;
                }
            }
        }

        /// <summary>
        /// Fill and edge mode flags of the primitive. CreateDrawEntity checks them for
        /// PaintFlags.None in drawing-comparison mode.
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags paint = primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
            {
                if (primitive.Paint == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();
                    primitive.Paint = value;
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Colour used for shading. In check mode the shading path overrides it on a clone.
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            set
            {
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// Whether the base floor applies follows IsModel from the base class.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return IsModel;
            }
        }

        /// <summary>
        /// The two hide flags control whether the primitive shows its upper and lower end faces.
        /// They are change-checked like the other setters.
        /// </summary>
        public bool HideShapeOfUpper
        {
            get
            {
                return primitive.HideShapeOfUpper;
            }
            set
            {
                if (HideShapeOfUpper != value)
                {
                    Backup();
                    primitive.HideShapeOfUpper = value;
                }
            }
        }

        public bool HideShapeOfLower
        {
            get
            {
                return primitive.HideShapeOfLower;
            }
            set
            {
                if (HideShapeOfLower != value)
                {
                    Backup();
                    primitive.HideShapeOfLower = value;
                }
            }
        }

        /// <summary>
        /// Beam penetration areas, beam-or-pillar status and beam numbering are all decided by the
        /// IFC classification helpers inherited from the base class.
        /// </summary>
        public virtual bool IsBeamPenetrationAreaTarget
        {
            get
            {
                return IsIfcBeam();
            }
        }

        public virtual bool IsBeamAndPillar
        {
            get
            {
                return IsIfcBeam() || IsIfcColumn();
            }
        }

        public virtual bool EnableBeamNumber
        {
            get
            {
                return IsIfcBeam();
            }
        }

        /// <summary>
        /// Null and empty are treated as the same value, so switching between them does not call
        /// Backup. Any other difference is an ordinal string comparison.
        /// </summary>
        public virtual string BeamNumberCode
        {
            get
            {
                return beamNumberCode;
            }
            set
            {
                if (string.IsNullOrEmpty(beamNumberCode) && string.IsNullOrEmpty(value))
                {
                    GC.KeepAlive(this);
                }
                else if (beamNumberCode == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();
                    beamNumberCode = value;
                }
            }
        }

        /// <summary>
        /// Uses the same null/empty equivalence as BeamNumberCode. The sub-code appears in the
        /// tooltip only after a non-empty code.
        /// </summary>
        public virtual string BeamNumberSubCode
        {
            get
            {
                return beamNumberSubCode;
            }
            set
            {
                if (string.IsNullOrEmpty(beamNumberSubCode) && string.IsNullOrEmpty(value))
                {
                    GC.KeepAlive(this);
                }
                else if (beamNumberSubCode == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();
                    beamNumberSubCode = value;
                }
            }
        }

        /// <summary>
        /// The incoming radius is rounded with Calc.RoundEntity before the comparison. A value that
        /// differs only below that rounding therefore counts as unchanged.
        /// </summary>
        public double Radius
        {
            get
            {
                return primitive.ShapeOfLower.Radius;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (Radius != value)
                {
                    Backup();
                    primitive.ShapeOfLower.Radius = value;
                }
            }
        }

        /// <summary>
        /// No diameter is stored. The getter doubles the radius, and the setter rounds the diameter
        /// and hands half of it to the Radius setter, which rounds again. For example, setting 100
        /// stores a radius of 50.
        /// </summary>
        public double Diameter
        {
            get
            {
                return Radius * 2.0;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (Radius * 2.0 != value)
                {
                    Backup();
                    Radius = value * 0.5;
                }
            }
        }

        /// <summary>
        /// The base point is captured before the depth changes and restored afterwards, so the
        /// point chosen by ArrangeBaseID stays put. With id 0 the lower center is fixed and the
        /// upper end moves. With id 1 and a depth going from 100 to 150, the lower center shifts 50
        /// against the normal so the upper center keeps its place.
        /// </summary>
        public double Depth
        {
            get
            {
                return primitive.Depth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.Depth != value)
                {
                    Backup();
                    Math.Point basePoint = BasePoint;
                    primitive.Depth = value;
                    BasePoint = basePoint;
                }
            }
        }

        /// <summary>
        /// Divides the radius by 1000 before squaring, so the result is in squared thousands of the
        /// drawing unit. For example, a radius of 500 gives 0.5 × 0.5 × π ≈ 0.785.
        /// </summary>
        public double Area
        {
            get
            {
                double radiusM = Radius / 1000.0;
                return radiusM * radiusM * System.Math.PI;
            }
        }

        /// <summary>
        /// Multiplies the scaled area by the depth, also divided by 1000. For example, radius 500
        /// and depth 2000 give 0.785 × 2 ≈ 1.571.
        /// </summary>
        public double Volume
        {
            get
            {
                double depthM = Depth / 1000.0;
                return Area * depthM;
            }
        }

        /// <summary>
        /// Changing the id moves no geometry. It only changes which point BasePoint reports and
        /// which point later Depth and BasePoint changes keep fixed.
        /// </summary>
        public int ArrangeBaseID
        {
            get
            {
                return arrangeBaseID;
            }
            set
            {
                if (arrangeBaseID != value)
                {
                    Backup();
                    arrangeBaseID = value;
                }
            }
        }

        /// <summary>
        /// The getter returns the lower center, the upper center or their midpoint according to
        /// ArrangeBaseID, and falls back to the lower center for unknown ids.
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                switch (ArrangeBaseID)
                {
                    case 0:
                        return CenterPointOfLower;
                    case 1:
                        return CenterPointOfUpper;
                    case 2:
                        {
                            Math.Point centerPointOfUpper = CenterPointOfUpper;
                            Math.Point result = (CenterPointOfLower + centerPointOfUpper) / 2.0;
                            GC.KeepAlive(this);
                            return result;
                        }
                }
                GC.KeepAlive(this);
                return CenterPointOfLower;
            }
            // Moves the whole cylinder without resizing it. Only the lower center is written; the
            // offset is chosen so the selected point lands on value, and the upper circle follows.
            set
            {
                if (BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                switch (ArrangeBaseID)
                {
                    case 0:
                        primitive.ShapeOfLower.Center = value;
                        break;
                    // The offset is the full axis from the lower to the upper center. For example,
                    // lower (0,0,0), upper (0,0,100) and target (10,0,100) give a new lower center
                    // of (10,0,0).
                    case 1:
                        {
                            Math.Point point = CenterPointOfLower;
                            Math.Point point2 = CenterPointOfUpper - point;
                            Math.Point center = value - point2;
                            primitive.ShapeOfLower.Center = center;
                            break;
                        }
                    // Here the offset is half the axis, so the midpoint lands on value. For
                    // example, a target of (0,0,80) on an axis of length 100 along +Z puts the
                    // lower center at (0,0,30).
                    case 2:
                        {
                            Math.Point point = CenterPointOfLower;
                            Math.Point point3 = (CenterPointOfUpper - point) / 2.0;
                            Math.Point center2 = value - point3;
                            primitive.ShapeOfLower.Center = center2;
                            break;
                        }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Always the midpoint of the two end centers, whatever ArrangeBaseID is.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point result = (primitive.ShapeOfLower.Center + shapeOfUpper.Center) / 2.0;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Setting the lower center does not stretch the cylinder. The difference between the new
        /// and old center is added to BasePoint, which translates the whole body. For example,
        /// moving from (0,0,0) to (5,0,0) shifts both ends by (5,0,0). Moves within IsNear
        /// tolerance are ignored without Backup.
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                return primitive.ShapeOfLower.Center;
            }
            set
            {
                Math.Point centerPointOfLower = CenterPointOfLower;
                if (centerPointOfLower.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point centerPointOfLower2 = CenterPointOfLower;
                Math.Point value2 = value - centerPointOfLower2;
                Math.Point basePoint = BasePoint + value2;
                BasePoint = basePoint;
                GC.KeepAlive(this);
            }
        }

        public Math.Point RightPointOfLower
        {
            get
            {
                // Edge indices 0 to 3 give the right, top, left and bottom points of the lower
                // circle. The four diagonal points below use GetPointInCircumference with degree
                // angles 45, 135, 225 and 315 in the same order.
                Math.Point safe = primitive.ShapeOfLower.get_Edge(0);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point TopPointOfLower
        {
            get
            {
                Math.Point safe = primitive.ShapeOfLower.get_Edge(1);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point LeftPointOfLower
        {
            get
            {
                Math.Point safe = primitive.ShapeOfLower.get_Edge(2);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point BottomPointOfLower
        {
            get
            {
                Math.Point safe = primitive.ShapeOfLower.get_Edge(3);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point RightTopPointOfLower
        {
            get
            {
                Math.Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point LeftTopPointOfLower
        {
            get
            {
                Math.Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(135.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point LeftBottomPointOfLower
        {
            get
            {
                Math.Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(225.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point RightBottomPointOfLower
        {
            get
            {
                Math.Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(315.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        /// <summary>
        /// Like the lower-center setter, this translates the whole cylinder by the requested offset
        /// through BasePoint. It does not change the depth.
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point center = shapeOfUpper.Center;
                GC.KeepAlive(this);
                return center;
            }
            set
            {
                Math.Point centerPointOfUpper = CenterPointOfUpper;
                if (centerPointOfUpper.IsNear(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point centerPointOfUpper2 = CenterPointOfUpper;
                Math.Point value2 = value - centerPointOfUpper2;
                Math.Point basePoint = BasePoint + value2;
                BasePoint = basePoint;
                GC.KeepAlive(this);
            }
        }

        public Math.Point RightPointOfUpper
        {
            get
            {
                // The upper-circle edge points mirror the lower ones, with indices 0 to 3 for
                // right, top, left and bottom and the diagonals at 45, 135, 225 and 315 degrees.
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point safe = shapeOfUpper.get_Edge(0);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point TopPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point safe = shapeOfUpper.get_Edge(1);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point LeftPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point safe = shapeOfUpper.get_Edge(2);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point BottomPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point safe = shapeOfUpper.get_Edge(3);
                GC.KeepAlive(this);
                return safe;
            }
        }

        public Math.Point RightTopPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(45.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point LeftTopPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(135.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point LeftBottomPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(225.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        public Math.Point RightBottomPointOfUpper
        {
            get
            {
                Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
                Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(315.0);
                GC.KeepAlive(this);
                return pointInCircumference;
            }
        }

        /// <summary>
        /// Point on the lower circle at a degree angle, using the same angle convention as the
        /// fixed diagonal points. GetParameter uses it for "OnLineOfLower".
        /// </summary>
        public Math.Point get_OnLineCircumOfLower(double angle)
        {
            Math.Point pointInCircumference = primitive.ShapeOfLower.GetPointInCircumference(angle);
            GC.KeepAlive(this);
            return pointInCircumference;
        }

        /// <summary>
        /// Upper-circle counterpart used for "OnLineOfUpper" and for the ridge lines.
        /// </summary>
        public Math.Point get_OnLineCircumOfUpper(double angle)
        {
            Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
            Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference(angle);
            GC.KeepAlive(this);
            return pointInCircumference;
        }

        /// <summary>
        /// Interpolates linearly between the lower and upper circle points at the same angle, which
        /// walks along one straight ridge of the side surface. An interpolater of 0.5 gives the
        /// middle of that ridge. GetParameter resolves "OnLineRidge" through this indexer.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRidge")]
        public Math.Point this[double angle, double interpolater]
        {
            get
            {
                Math.Point onLineCircumOfLower = get_OnLineCircumOfLower(angle);
                Math.Point onLineCircumOfUpper = get_OnLineCircumOfUpper(angle);
                Math.Point result = Math.Line.Lerp(onLineCircumOfLower, onLineCircumOfUpper, interpolater);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Builds eight points for stretch selection. The normal is taken into view space, its
        /// perpendicular there is taken, and the result is brought back, which gives the in-plane
        /// direction that runs across the screen. Indices 0 to 3 are on the lower circle and 4 to 7
        /// are the same points moved by Normal × Depth, so index i and i + 4 always lie on one
        /// ridge. Points 1 and 3 are the two silhouette sides along that direction, and 0 and 2 are
        /// a quarter turn away.
        /// </summary>
        private PointArray GetCylinderEdgePoints(Viewport viewport)
        {
            PointArray pointArray = new PointArray();
            Matrix transformMatrix = viewport.TransformMatrix;
            Math.Point point = primitive.ShapeOfLower.Normal * transformMatrix;
            point = point.Vertical();
            Matrix transformReverseMatrix2 = viewport.TransformReverseMatrix;
            point *= transformReverseMatrix2;
            Math.Point point2 = primitive.ShapeOfLower.Center - point * primitive.ShapeOfLower.Radius;
            Math.Point point3 = primitive.ShapeOfLower.Center + point * primitive.ShapeOfLower.Radius;
            Math.Point point4 = point3 + primitive.ShapeOfLower.Normal * Depth;
            Math.Point point5 = point2 + primitive.ShapeOfLower.Normal * Depth;
            Math.Point point6 = point;
            point6.RotateV(primitive.ShapeOfLower.Normal, 90.0);
            Math.Point point7 = primitive.ShapeOfLower.Center + point6 * primitive.ShapeOfLower.Radius;
            Math.Point point8 = point7 + primitive.ShapeOfLower.Normal * Depth;
            Math.Point point9 = primitive.ShapeOfLower.Center - point6 * primitive.ShapeOfLower.Radius;
            Math.Point point10 = point9 + primitive.ShapeOfLower.Normal * Depth;
            pointArray.Add(point7);
            pointArray.Add(point2);
            pointArray.Add(point9);
            pointArray.Add(point3);
            pointArray.Add(point8);
            pointArray.Add(point5);
            pointArray.Add(point10);
            pointArray.Add(point4);
            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Turns the selection flags for the eight edge points into stretch codes. Code 2 means the
        /// whole lower end is selected and code 3 the whole upper end; the lower end wins if both
        /// are. With fewer than eight flags the list stays empty.
        /// </summary>
        private Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag)
        {
            Int32Collection int32Collection = new Int32Collection();
            if (cornerFlag.Length >= 8)
            {
                if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
                {
                    int32Collection.Add(2);
                }
                else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
                {
                    int32Collection.Add(3);
                }
                // Side stretching is considered only when no end was taken and the axis lies
                // within 45° of the screen plane. For example, a normal at 90° to the view normal
                // gives 0 and qualifies, while 30° gives 60 and does not. Code 0 is the ridge
                // through points 1 and 5, and code 1 is the ridge through points 3 and 7.
                if (int32Collection.Count == 0)
                {
                    Math.Point point = Normal;
                    Math.Point normal = viewport.Normal;
                    double angleToScreen = (90.0 - normal.Angle(point));
                    if ((angleToScreen > -45.0) && (angleToScreen < 45.0))
                    {
                        if (cornerFlag[1] && cornerFlag[5])
                        {
                            int32Collection.Add(0);
                        }
                        if (cornerFlag[3] && cornerFlag[7])
                        {
                            int32Collection.Add(1);
                        }
                    }
                }
                // When both side ridges are inside the selection, both codes are dropped, so
                // neither side changes the radius.
                if (int32Collection.Contains(0) && int32Collection.Contains(1))
                {
                    int32Collection.Remove(0);
                    int32Collection.Remove(1);
                }
            }
            GC.KeepAlive(this);
            return int32Collection;
        }

        /// <summary>
        /// Applies each stretch code to the primitive. A result below 0.01 deletes the entity and
        /// ends the method immediately, skipping any remaining codes.
        /// </summary>
        private void CylinderStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
        {
            using (IEnumerator<int> enumerator = stretchTypes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int current = enumerator.Current;
                    switch (current)
                    {
                        case 0:
                        case 1:
                            {
                                // For a side stretch, the unit vector points from the ridge at
                                // index 3 toward the ridge at index 1. Half the stretch along it
                                // becomes the radius change, and the sign is flipped for the ridge
                                // at index 3.
                                Math.Point point = solid[3];
                                Math.Point point2 = solid[1] - point;
                                Math.Point unitVector = point2.UnitVector();
                                double radiusChange = arg.GetStretchValue(unitVector) * 0.5;
                                if (current == 1)
                                {
                                    radiusChange = (0.0 - radiusChange);
                                }
                                double radius = Radius + radiusChange;
                                if (radius < 0.01)
                                {
                                    Delete();
                                    GC.KeepAlive(this);
                                    return;
                                }
                                // The center moves by the same half amount, so the ridge opposite
                                // the dragged one stays fixed. For example, radius 50 with code 0
                                // and a stretch of 20 gives radius 60 and moves the center 10
                                // along the unit vector, leaving the far ridge where it was. The
                                // offset is rounded before it is applied.
                                Math.Point point3 = unitVector * (Radius - radius);
                                point3.Round();
                                if (current == 0)
                                {
                                    point3 = -point3;
                                }
                                primitive.ShapeOfLower.Center += point3;
                                radius = Calc.Round(radius);
                                primitive.ShapeOfLower.Radius = radius;
                                break;
                            }
                        case 2:
                        case 3:
                            {
                                // For an end stretch, the stretch amount along the normal changes
                                // the depth. For the lower end (code 2) the amount is negated, and
                                // the lower center is moved by Normal × (old − new depth) so the
                                // upper end stays. For example, pulling the lower end 30 against
                                // the normal turns depth 100 into 130 and moves the center 30 back
                                // along −Normal.
                                Math.Point normal = primitive.ShapeOfLower.Normal;
                                double value = arg.GetStretchValue(normal);
                                if (current == 2)
                                {
                                    value = (0.0 - value);
                                }
                                double newDepth = Depth + value;
                                if (newDepth < 0.01)
                                {
                                    Delete();
                                    GC.KeepAlive(this);
                                    return;
                                }
                                if (current == 2)
                                {
                                    Math.Point point4 = Normal * (Depth - newDepth);
                                    point4.Round();
                                    primitive.ShapeOfLower.Center += point4;
                                }
                                newDepth = Calc.Round(newDepth);
                                primitive.Depth = newDepth;
                                break;
                            }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the primitive's beam box. For an entity marked IsExternal, the box is offset by
        /// ExternalBasePoint.
        /// </summary>
        public virtual Box GetBeamPenetrationAreaBaseBox()
        {
            Box beamBox = primitive.GetBeamBox();
            if (IsExternal)
            {
                Math.Point externalBasePoint = ExternalBasePoint;
                beamBox += externalBasePoint;
            }
            GC.KeepAlive(this);
            return beamBox;
        }

        /// <summary>
        /// Switches the primitive to animation alpha and sets the four HL_None flags to true.
        /// Unlike the property setters, this method does not call Backup.
        /// </summary>
        public void SetShadingPreviewMode()
        {
            primitive.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Animation;
            primitive.HL_NoneHiddenLine = true;
            primitive.HL_NoneHideMesh = true;
            primitive.HL_NoneGapHideMesh = true;
            primitive.HL_NoneCrossLineMesh = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Type key string for this entity kind.
        /// </summary>
        public override string EntityType => "General.Cylinder.Cylinder";

        /// <summary>
        /// Creates an empty cylinder and lets Copy carry over all state, so the copying logic lives
        /// in one place.
        /// </summary>
        public override DbEntity Clone()
        {
            Cylinder cylinder = new Cylinder();
            cylinder.Copy(this);
            return cylinder;
        }

        /// <summary>
        /// The base state is always copied. The primitive, arrangement id and beam number fields
        /// are copied only when the source is also a Cylinder; otherwise they keep their current
        /// values.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            Cylinder cylinder = sourceEntity as Cylinder;
            if (cylinder != null)
            {
                primitive.Copy(cylinder.primitive);
                arrangeBaseID = cylinder.arrangeBaseID;
                beamNumberCode = cylinder.beamNumberCode;
                beamNumberSubCode = cylinder.beamNumberSubCode;
            }
        }

        /// <summary>
        /// The floor name is read into the inherited baseFloor field before base.Read runs. The
        /// primitive is read with an empty key prefix, followed by the entity's own keys.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            string value = null;
            reader.ReadString("BaseFloorName", ref value);
            baseFloor = value;
            base.Read(reader);
            primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
            reader.ReadString("BeamNumberCode", ref beamNumberCode);
            reader.ReadString("BeamNumberSubCode", ref beamNumberSubCode);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the same keys that Read consumes, with the primitive again stored under an empty
        /// prefix.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", baseFloor);
            writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
            writer.WriteString("BeamNumberCode", beamNumberCode);
            writer.WriteString("BeamNumberSubCode", beamNumberSubCode);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The base class is asked first, and its answers take priority. Otherwise the name is
        /// reduced by StringConvert.GetParameterName and compared against the cylinder's own
        /// readable properties. Radius, diameter and depth are rounded with RoundEntity before
        /// being turned into text.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                value = Normal.ToString();
            }
            else if (parameterName == "Vector")
            {
                value = Vector.ToString();
            }
            else if (parameterName == "YVector")
            {
                value = YVector.ToString();
            }
            else if (parameterName == "PenColor")
            {
                value = PenColor.ToString();
            }
            else if (parameterName == "PenWidth")
            {
                value = PenWidth.ToString();
            }
            else if (parameterName == "PenPattern")
            {
                value = PenPattern.ToString();
            }
            else if (parameterName == "HatchStyleType")
            {
                value = HatchStyleType.ToString();
            }
            else if (parameterName == "HatchPitch")
            {
                value = HatchPitch.ToString();
            }
            else if (parameterName == "HatchWidth")
            {
                value = HatchWidth.ToString();
            }
            else if (parameterName == "Paint")
            {
                value = Paint.ToString();
            }
            else if (parameterName == "CGColor")
            {
                value = CGColor.ToString();
            }
            else if (parameterName == "BeamNumberCode")
            {
                value = BeamNumberCode;
            }
            else if (parameterName == "BeamNumberSubCode")
            {
                value = BeamNumberSubCode;
            }
            else if (parameterName == "Radius")
            {
                value = Calc.RoundEntity(Radius).ToString();
            }
            else if (parameterName == "Diameter")
            {
                value = Calc.RoundEntity(Diameter).ToString();
            }
            else if (parameterName == "Depth")
            {
                value = Calc.RoundEntity(Depth).ToString();
            }
            else if (parameterName == "Area")
            {
                value = Area.ToString();
            }
            else if (parameterName == "Volume")
            {
                value = Volume.ToString();
            }
            else if (parameterName == "HideShapeOfUpper")
            {
                value = HideShapeOfUpper.ToString();
            }
            else if (parameterName == "HideShapeOfLower")
            {
                value = HideShapeOfLower.ToString();
            }
            else if (parameterName == "ArrangeBaseOfCylinder")
            {
                value = ArrangeBaseID.ToString();
            }
            else if (parameterName == "BasePoint")
            {
                value = BasePoint.ToString();
            }
            else if (parameterName == "CenterPoint")
            {
                value = CenterPoint.ToString();
            }
            else if (parameterName == "CenterPointOfLower")
            {
                value = CenterPointOfLower.ToString();
            }
            else if (parameterName == "RightPointOfLower")
            {
                value = RightPointOfLower.ToString();
            }
            else if (parameterName == "TopPointOfLower")
            {
                value = TopPointOfLower.ToString();
            }
            else if (parameterName == "LeftPointOfLower")
            {
                value = LeftPointOfLower.ToString();
            }
            else if (parameterName == "BottomPointOfLower")
            {
                value = BottomPointOfLower.ToString();
            }
            else if (parameterName == "RightTopPointOfLower")
            {
                value = RightTopPointOfLower.ToString();
            }
            else if (parameterName == "LeftTopPointOfLower")
            {
                value = LeftTopPointOfLower.ToString();
            }
            else if (parameterName == "LeftBottomPointOfLower")
            {
                value = LeftBottomPointOfLower.ToString();
            }
            else if (parameterName == "RightBottomPointOfLower")
            {
                value = RightBottomPointOfLower.ToString();
            }
            else if (parameterName == "CenterPointOfUpper")
            {
                value = CenterPointOfUpper.ToString();
            }
            else if (parameterName == "RightPointOfUpper")
            {
                value = RightPointOfUpper.ToString();
            }
            else if (parameterName == "TopPointOfUpper")
            {
                value = TopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftPointOfUpper")
            {
                value = LeftPointOfUpper.ToString();
            }
            else if (parameterName == "BottomPointOfUpper")
            {
                value = BottomPointOfUpper.ToString();
            }
            else if (parameterName == "RightTopPointOfUpper")
            {
                value = RightTopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftTopPointOfUpper")
            {
                value = LeftTopPointOfUpper.ToString();
            }
            else if (parameterName == "LeftBottomPointOfUpper")
            {
                value = LeftBottomPointOfUpper.ToString();
            }
            else if (parameterName == "RightBottomPointOfUpper")
            {
                value = RightBottomPointOfUpper.ToString();
            }
            else
            {
                // Names not matched above may carry numeric arguments. Argument 0 is the angle for
                // the circle points, and argument 1 is the interpolater for "OnLineRidge". Any
                // other name returns false and leaves value unchanged.
                double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                double parameterBracketToDouble2 = StringConvert.GetParameterBracketToDouble(name, 1);
                if (parameterName == "OnLineOfLower")
                {
                    value = get_OnLineCircumOfLower(parameterBracketToDouble).ToString();
                }
                else if (parameterName == "OnLineOfUpper")
                {
                    value = get_OnLineCircumOfUpper(parameterBracketToDouble).ToString();
                }
                else if (parameterName == "OnLineRidge")
                {
                    value = this[parameterBracketToDouble, parameterBracketToDouble2].ToString();
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike GetParameter, the raw name is matched here without normalisation. Derived or
        /// read-only values such as YVector, Area, Volume and the edge points are not settable and
        /// return false. Each assignment goes through the property setter, so its rounding, change
        /// check and Backup still apply.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Normal")
            {
                Math.Point normal = Math.Point.Parse(value);
                Normal = normal;
            }
            else if (name == "Vector")
            {
                Math.Point vector = Math.Point.Parse(value);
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
            else if (name == "BeamNumberCode")
            {
                BeamNumberCode = value;
            }
            else if (name == "BeamNumberSubCode")
            {
                BeamNumberSubCode = value;
            }
            else if (name == "Radius")
            {
                Radius = StringConvert.ToDouble(value);
            }
            else if (name == "Diameter")
            {
                Diameter = StringConvert.ToDouble(value);
            }
            else if (name == "Depth")
            {
                Depth = StringConvert.ToDouble(value);
            }
            else if (name == "ArrangeBaseOfCylinder")
            {
                ArrangeBaseID = StringConvert.ToInt32(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                HideShapeOfUpper = StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfLower")
            {
                HideShapeOfLower = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point basePoint = Math.Point.Parse(value);
                BasePoint = basePoint;
            }
            else if (name == "CenterPointOfLower")
            {
                Math.Point center = Math.Point.Parse(value);
                CenterPointOfLower = center;
            }
            else if (name == "CenterPointOfUpper")
            {
                Math.Point center2 = Math.Point.Parse(value);
                CenterPointOfUpper = center2;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Radius and depth below 0.01 each fail the check. Both tests run, so both error messages
        /// can be added. The messages are added only when errs is not null, while the boolean
        /// result is returned either way.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool result = true;
            if (Radius < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            if (Depth < 0.01)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Lists the linkable parameters grouped by prefix. The beam number entries appear only
        /// when EnableBeamNumber is true. The list includes the two end centers but not BasePoint,
        /// Normal or Vector, while GetPropertyIDs does the reverse.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
            parameterNamesOfParameterLink.Add("Design.PenColor");
            parameterNamesOfParameterLink.Add("Design.PenWidth");
            parameterNamesOfParameterLink.Add("Design.PenPattern");
            parameterNamesOfParameterLink.Add("Design.HatchStyleType");
            parameterNamesOfParameterLink.Add("Design.HatchPitch");
            parameterNamesOfParameterLink.Add("Design.HatchWidth");
            parameterNamesOfParameterLink.Add("Design.Paint");
            parameterNamesOfParameterLink.Add("Design.CGColor");
            if (EnableBeamNumber)
            {
                parameterNamesOfParameterLink.Add("BeamNumber.BeamNumberCode");
                parameterNamesOfParameterLink.Add("BeamNumber.BeamNumberSubCode");
            }
            parameterNamesOfParameterLink.Add("Shape.Diameter");
            parameterNamesOfParameterLink.Add("Shape.Radius");
            parameterNamesOfParameterLink.Add("Shape.Depth");
            parameterNamesOfParameterLink.Add("Shape.Area");
            parameterNamesOfParameterLink.Add("Shape.Volume");
            parameterNamesOfParameterLink.Add("Display.HideShapeOfUpper");
            parameterNamesOfParameterLink.Add("Display.HideShapeOfLower");
            parameterNamesOfParameterLink.Add("Geometry.ArrangeBaseOfCylinder");
            parameterNamesOfParameterLink.Add("Geometry.CenterPointOfLower");
            parameterNamesOfParameterLink.Add("Geometry.CenterPointOfUpper");
            GC.KeepAlive(this);
            return parameterNamesOfParameterLink;
        }

        /// <summary>
        /// Property grid ids use the same prefixes. Geometry is exposed here as the arrangement id,
        /// base point, normal and vector.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.HatchStyleType");
            propertyIDs.Add("Design.HatchPitch");
            propertyIDs.Add("Design.HatchWidth");
            propertyIDs.Add("Design.Paint");
            propertyIDs.Add("Design.CGColor");
            if (EnableBeamNumber)
            {
                propertyIDs.Add("BeamNumber.BeamNumberCode");
                propertyIDs.Add("BeamNumber.BeamNumberSubCode");
            }
            propertyIDs.Add("Shape.Diameter");
            propertyIDs.Add("Shape.Radius");
            propertyIDs.Add("Shape.Depth");
            propertyIDs.Add("Shape.Area");
            propertyIDs.Add("Shape.Volume");
            propertyIDs.Add("Display.HideShapeOfUpper");
            propertyIDs.Add("Display.HideShapeOfLower");
            propertyIDs.Add("Geometry.ArrangeBaseOfCylinder");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("Geometry.Normal");
            propertyIDs.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return propertyIDs;
        }

        /// <summary>
        /// The local variable shadows the field so that a modified clone can be drawn in its place.
        /// In drawing-comparison mode an unpainted primitive is drawn as an edge-line clone so it
        /// stays visible.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            Primitives.Primitive primitive = this.primitive;
            bool isCopy = false;
            if (DrawingsComparison && (primitive.Paint == PaintFlags.None))
            {
                isCopy = true;
                primitive = primitive.Clone();
                primitive.Paint = PaintFlags.EdgeLine;
            }
            // Check mode recolours the pen. It clones only if the comparison branch has not
            // already cloned, so the stored primitive is never recoloured.
            if (CheckMode)
            {
                if (!isCopy)
                {
                    primitive = primitive.Clone();
                }
                Color displayCheckColor = GetDisplayCheckColor();
                primitive.SetPenColor(displayCheckColor);
            }
            primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// Snap points are registered under the same names GetParameter accepts, so a snapped name
        /// can later be resolved back to a point. The list holds eighteen circle points, the
        /// overall center, and both circles as snap lines.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Math.Point center = CenterPointOfLower;
            searchPoints.AddPoint("CenterPointOfLower", center, drawingSurface);
            Math.Point rightPointOfLower = RightPointOfLower;
            searchPoints.AddPoint("RightPointOfLower", rightPointOfLower, drawingSurface);
            Math.Point leftPointOfLower = LeftPointOfLower;
            searchPoints.AddPoint("LeftPointOfLower", leftPointOfLower, drawingSurface);
            Math.Point topPointOfLower = TopPointOfLower;
            searchPoints.AddPoint("TopPointOfLower", topPointOfLower, drawingSurface);
            Math.Point bottomPointOfLower = BottomPointOfLower;
            searchPoints.AddPoint("BottomPointOfLower", bottomPointOfLower, drawingSurface);
            Math.Point rightTopPointOfLower = RightTopPointOfLower;
            searchPoints.AddPoint("RightTopPointOfLower", rightTopPointOfLower, drawingSurface);
            Math.Point leftTopPointOfLower = LeftTopPointOfLower;
            searchPoints.AddPoint("LeftTopPointOfLower", leftTopPointOfLower, drawingSurface);
            Math.Point leftBottomPointOfLower = LeftBottomPointOfLower;
            searchPoints.AddPoint("LeftBottomPointOfLower", leftBottomPointOfLower, drawingSurface);
            Math.Point rightBottomPointOfLower = RightBottomPointOfLower;
            searchPoints.AddPoint("RightBottomPointOfLower", rightBottomPointOfLower, drawingSurface);
            Math.Point centerPointOfUpper = CenterPointOfUpper;
            searchPoints.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);
            Math.Point rightPointOfUpper = RightPointOfUpper;
            searchPoints.AddPoint("RightPointOfUpper", rightPointOfUpper, drawingSurface);
            Math.Point leftPointOfUpper = LeftPointOfUpper;
            searchPoints.AddPoint("LeftPointOfUpper", leftPointOfUpper, drawingSurface);
            Math.Point topPointOfUpper = TopPointOfUpper;
            searchPoints.AddPoint("TopPointOfUpper", topPointOfUpper, drawingSurface);
            Math.Point bottomPointOfUpper = BottomPointOfUpper;
            searchPoints.AddPoint("BottomPointOfUpper", bottomPointOfUpper, drawingSurface);
            Math.Point rightTopPointOfUpper = RightTopPointOfUpper;
            searchPoints.AddPoint("RightTopPointOfUpper", rightTopPointOfUpper, drawingSurface);
            Math.Point leftTopPointOfUpper = LeftTopPointOfUpper;
            searchPoints.AddPoint("LeftTopPointOfUpper", leftTopPointOfUpper, drawingSurface);
            Math.Point leftBottomPointOfUpper = LeftBottomPointOfUpper;
            searchPoints.AddPoint("LeftBottomPointOfUpper", leftBottomPointOfUpper, drawingSurface);
            Math.Point rightBottomPointOfUpper = RightBottomPointOfUpper;
            searchPoints.AddPoint("RightBottomPointOfUpper", rightBottomPointOfUpper, drawingSurface);
            Math.Point centerPoint = CenterPoint;
            searchPoints.AddPoint("CenterPoint", centerPoint, drawingSurface);
            searchPoints.AddOnLine("OnLineOfLower", primitive.ShapeOfLower, drawingSurface);
            Math.Circle shapeOfUpper = primitive.ShapeOfUpper;
            searchPoints.AddOnLine("OnLineOfUpper", shapeOfUpper, drawingSurface);
            // The ridge direction defaults to Vector. With a drawing surface, it becomes the
            // on-screen perpendicular of the normal mapped back to model space, so the two ridges
            // added below are the silhouette lines seen in that view.
            Math.Point point = Vector;
            if (drawingSurface != null)
            {
                Math.Point point2 = Normal;
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                point2 = (point2 * transformMatrix);
                point = point2.Vertical();
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                point = (point * transformReverseMatrix);
            }
            Math.Point point3 = point + primitive.ShapeOfLower.Center;
            // The ridge angle is normalised to 0–360 and paired with the opposite side. For
            // example, 30 gives 210, and 270 gives 450, which is revised to 90. Both angles are
            // rounded before they go into the ridge snap names built by PrmName.
            double ridgeAngle = primitive.ShapeOfLower.GetAngle(point3);
            ridgeAngle = Angle.Revise360(ridgeAngle);
            double oppositeAngle = Angle.Revise360(ridgeAngle + 180.0);
            ridgeAngle = Calc.Round(ridgeAngle);
            oppositeAngle = Calc.Round(oppositeAngle);
            Math.Point onLineCircumOfUpper = get_OnLineCircumOfUpper(ridgeAngle);
            Math.Point onLineCircumOfLower = get_OnLineCircumOfLower(ridgeAngle);
            Math.Line line = new Math.Line(onLineCircumOfLower, onLineCircumOfUpper);
            searchPoints.AddOnLine(PrmName.get_OnLineRidges(ridgeAngle), line, drawingSurface);
            Math.Point onLineCircumOfUpper2 = get_OnLineCircumOfUpper(oppositeAngle);
            Math.Point onLineCircumOfLower2 = get_OnLineCircumOfLower(oppositeAngle);
            Math.Line line2 = new Math.Line(onLineCircumOfLower2, onLineCircumOfUpper2);
            searchPoints.AddOnLine(PrmName.get_OnLineRidges(oppositeAngle), line2, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// When the transformed normal has nearly zero Z, the axis lies in the screen plane. In
        /// that case only two radius trackers are created, placed on the visible silhouette sides,
        /// and the call passes two extra flags.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Math.Point normal = Normal;
            Matrix transformMatrix = drawingSurface.TransformMatrix;
            Math.Point point = normal * transformMatrix;
            if (Calc.IsNearZero(point.Z))
            {
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                Math.Point vector = point.Vertical() * transformReverseMatrix;
                double radius = Radius;
                Math.Point left;
                Math.Point centerPointOfLower = CenterPointOfLower;
                left = centerPointOfLower - vector * radius;
                double radius2 = Radius;
                Math.Point right;
                Math.Point centerPointOfLower2 = CenterPointOfLower;
                right = centerPointOfLower2 + vector * radius2;
                Math.Point reverseVector = -vector;
                Math.Point normal2 = Normal;
                Math.Point centerPointOfLower3 = CenterPointOfLower;
                string name3 = "LeftPointOfLower";
                Tracker tracker5 = CreateModifyRadiusOfCircleTracker(drawingSurface, name3, left, centerPointOfLower3, normal2, reverseVector, Radius, true, false);
                trackers.Add(tracker5);
                Math.Point vector2 = vector;
                Math.Point normal3 = Normal;
                Math.Point centerPointOfLower4 = CenterPointOfLower;
                string name4 = "RightPointOfLower";
                Tracker tracker6 = CreateModifyRadiusOfCircleTracker(drawingSurface, name4, right, centerPointOfLower4, normal3, vector2, Radius, true, false);
                trackers.Add(tracker6);
            }
            else
            {
                Math.Point yVector = YVector;
                Math.Point normal4 = Normal;
                Math.Point centerPointOfLower5 = CenterPointOfLower;
                Math.Point topPointOfLower = TopPointOfLower;
                string name5 = "TopPointOfLower";
                Tracker tracker7 = CreateModifyRadiusOfCircleTracker(drawingSurface, name5, topPointOfLower, centerPointOfLower5, normal4, yVector, Radius);
                trackers.Add(tracker7);
                Math.Point reverseVector2 = -YVector;
                Math.Point normal5 = Normal;
                Math.Point centerPointOfLower6 = CenterPointOfLower;
                Math.Point bottomPointOfLower = BottomPointOfLower;
                string name6 = "BottomPointOfLower";
                Tracker tracker8 = CreateModifyRadiusOfCircleTracker(drawingSurface, name6, bottomPointOfLower, centerPointOfLower6, normal5, reverseVector2, Radius);
                trackers.Add(tracker8);
                Math.Point reverseVector3 = -Vector;
                Math.Point normal6 = Normal;
                Math.Point centerPointOfLower7 = CenterPointOfLower;
                Math.Point leftPointOfLower = LeftPointOfLower;
                string name7 = "LeftPointOfLower";
                Tracker tracker9 = CreateModifyRadiusOfCircleTracker(drawingSurface, name7, leftPointOfLower, centerPointOfLower7, normal6, reverseVector3, Radius);
                trackers.Add(tracker9);
                Math.Point vector3 = Vector;
                Math.Point normal7 = Normal;
                Math.Point centerPointOfLower8 = CenterPointOfLower;
                Math.Point rightPointOfLower = RightPointOfLower;
                string name8 = "RightPointOfLower";
                Tracker tracker10 = CreateModifyRadiusOfCircleTracker(drawingSurface, name8, rightPointOfLower, centerPointOfLower8, normal7, vector3, Radius);
                trackers.Add(tracker10);
            }
            // The upper-center tracker drags along +Normal and the lower-center tracker along
            // −Normal; ModifyOnAxis handles both names. Rotate and move trackers are placed at
            // BasePoint, so they follow ArrangeBaseID.
            Math.Point normal8 = Normal;
            Math.Point centerPointOfUpper = CenterPointOfUpper;
            Tracker tracker4 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", CenterPointOfUpper, centerPointOfUpper, normal8);
            trackers.Add(tracker4);
            Math.Point reverseNormal = Normal * -1.0;
            Math.Point centerPointOfLower9 = CenterPointOfLower;
            Tracker tracker3 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", CenterPointOfLower, centerPointOfLower9, reverseNormal);
            trackers.Add(tracker3);
            Math.Point basePoint2 = BasePoint;
            Tracker tracker2 = CreateRotateTracker(drawingSurface, basePoint2, GetRotateTrackerAngle(Normal, Vector, null));
            trackers.Add(tracker2);
            Math.Point basePoint = BasePoint;
            Tracker tracker = CreateMoveTracker(drawingSurface, basePoint);
            trackers.Add(tracker);
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// Returns null when the base class creates no hidden entity; otherwise the primitive adds
        /// its hidden-line items.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
            {
                return null;
            }
            primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            GC.KeepAlive(this);
            return hiddenEntity;
        }

        /// <summary>
        /// Check mode recolours only a clone's CG colour, and only for this shading pass.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }
            if (CheckMode)
            {
                Primitives.Primitive primitive = this.primitive.Clone();
                Color displayCheckColor = GetDisplayCheckColor();
                primitive.SetCGColor(displayCheckColor);
                primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// The surface argument does not affect the box; the result is the same as the
        /// parameterless overload.
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            return GetBoundingBox();
        }

        public override Box GetBoundingBox()
        {
            Box boundingBox = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// A clip box flagged IsCheckClipByBasePoint tests only BasePoint. Otherwise the IFC helper
        /// decides when it reports that it handled the case. If it does not, the test falls back to
        /// BasePoint.
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            if (clipBox.IsCheckClipByBasePoint)
            {
                Math.Point basePoint = BasePoint;
                bool result = clipBox.Intersects(basePoint);
                GC.KeepAlive(this);
                return result;
            }
            bool somePoint = false;
            if (IntersectsViewportClipBoxOnIfcEntity(clipBox, ref somePoint))
            {
                return somePoint;
            }
            Math.Point basePoint2 = BasePoint;
            bool result2 = clipBox.Intersects(basePoint2);
            GC.KeepAlive(this);
            return result2;
        }

        /// <summary>
        /// When the route direction is not parallel to the box normal, the box's in-plane vector is
        /// turned toward the route. A point 10 units along the route is projected onto the box
        /// plane, and the direction from the box center to that projection becomes the new vector.
        /// </summary>
        public override Box GetSleeveBoundingBox(Math.Point routeVector, Math.Point routePoint, bool isMaxBox)
        {
            Box boundingBox = primitive.GetBoundingBox();
            if (!boundingBox.Normal.IsParallel(routeVector))
            {
                Math.Point normal = routeVector * 10.0;
                Math.Point point = boundingBox.Center + normal;
                Math.Point point2 = Plane.Project(boundingBox.Center, boundingBox.Normal, point) - boundingBox.Center;
                Math.Point vector = point2.UnitVector();
                boundingBox.Vector = vector;
            }
            GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// Only another Cylinder can match. External entities are compared on clones moved by their
        /// ExternalBasePoint, so both shapes are compared in placed positions without changing
        /// either stored primitive. The comparison tolerance is 0.001.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            Primitives.Cylinder cylinder = primitive;
            Cylinder cylinder2 = entity as Cylinder;
            if (cylinder2 == null)
            {
                return false;
            }
            Primitives.Cylinder cylinder3 = cylinder2.primitive;
            if (IsExternal)
            {
                cylinder = (Primitives.Cylinder)cylinder.Clone();
                Math.Point externalBasePoint = ExternalBasePoint;
                cylinder.Move(externalBasePoint);
            }
            if (cylinder2.IsExternal)
            {
                cylinder3 = (Primitives.Cylinder)cylinder3.Clone();
                Math.Point externalBasePoint2 = cylinder2.ExternalBasePoint;
                cylinder3.Move(externalBasePoint2);
            }
            if (!cylinder.IsNear(cylinder3, 0.001))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns BasePoint, so the result depends on ArrangeBaseID.
        /// </summary>
        public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            return BasePoint;
        }

        public override Math.Point GetInterferenceNormal()
        {
            return Normal;
        }

        public override Math.Point GetInterferenceVector()
        {
            return Vector;
        }

        /// <summary>
        /// Translates the primitive by the move vector after a Backup.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shifting by −BasePoint, rotating and shifting back rotates the primitive about
        /// arg.BasePoint instead of the origin. Scale and Reverse below use the same sandwich.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            Math.Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Scaling about arg.BasePoint changes the distance of every point from that base as well
        /// as the size.
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            Math.Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors about arg.BasePoint along whichever of the X, Y and Z flags are set.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Math.Point basePoint = -arg.BasePoint;
            primitive.Move(basePoint);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 測定移動: a measure along the normal changes the depth, one across it scales the base shape
        /// about the measure's base point (MeasureArg.AfterRate); any other direction is refused.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Both points are resolved through GetParameter, so any name it understands can serve
            // as a measure end. Two identical names, or a name it cannot resolve, return false
            // before anything changes.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            string s = null;
            if (!this.GetParameter(arg.BasePointName, ref s))
            {
                return false;
            }
            Math.Point basePoint = Math.Point.Parse(s);
            if (!this.GetParameter(arg.MovePointName, ref s))
            {
                return false;
            }
            Math.Point movePoint = Math.Point.Parse(s);
            Math.Circle shape = this.primitive.ShapeOfLower;
            double depth = this.primitive.Depth;
            // The primitive is changed, after a Backup, only when the MeasureArg helper accepts
            // the measurement. A rejected measurement leaves the entity untouched and returns
            // false.
            switch (arg.GetAxisType(shape.Normal))
            {
                case MeasureArg.AxisTypes.AXIS_Z:
                    if (!arg.MeasureMoveDepth(shape, ref depth, basePoint, movePoint, false))
                    {
                        return false;
                    }
                    this.Backup();
                    this.primitive.Depth = depth;
                    break;
                case MeasureArg.AxisTypes.AXIS_X:
                    if (!arg.MeasureMoveCircle(ref shape, basePoint, movePoint))
                    {
                        return false;
                    }
                    this.Backup();
                    this.primitive.ShapeOfLower = shape;
                    break;
                default:
                    return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The list holds a clone, so callers can transform it without touching this entity.
        /// </summary>
        public virtual Primitives.PrimitiveList CreatePrimitiveList()
        {
            Primitives.PrimitiveList primitiveList = new Primitives.PrimitiveList();
            primitiveList.Add(primitive.Clone());
            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>
        /// Backup runs before the name check. Tracker names other than the two centers then return
        /// with no geometric change.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();
            if ((!(arg.Name == "CenterPointOfUpper")) && (!(arg.Name == "CenterPointOfLower")))
            {
                return;
            }
            // For an end drag the value adds to the depth. Dragging the upper center leaves the
            // lower center in place. Dragging the lower center moves it by Normal × (old − new
            // depth) so the upper end stays. For example, depth 100 and value 20 on the lower
            // center give depth 120, with the center moved 20 along −Normal. A result between 0
            // and 0.01 is clamped to 0.01.
            if (!arg.basePointIsCenter)
            {
                double newDepth = Depth + arg.Value;
                if (newDepth >= 0.0)
                {
                    newDepth = System.Math.Max(newDepth, 0.01);
                    if (arg.Name == "CenterPointOfLower")
                    {
                        Math.Point normal = Normal * (Depth - newDepth);
                        primitive.ShapeOfLower.Center += normal;
                    }
                }
                else
                {
                    // A negative result means the drag passed the other end, so the cylinder
                    // flips. For example, depth 100 and value −130 on the lower center give depth
                    // 30, with the lower center moved to the old upper center. The same value on
                    // the upper center moves the lower center 30 back along −Normal, so the body
                    // ends at the old lower center.
                    newDepth = System.Math.Max(System.Math.Abs(newDepth), 0.01);
                    if (arg.Name == "CenterPointOfLower")
                    {
                        Math.Point normal2 = Normal * Depth;
                        primitive.ShapeOfLower.Center += normal2;
                    }
                    else if (arg.Name == "CenterPointOfUpper")
                    {
                        Math.Point normal3 = Normal * newDepth;
                        primitive.ShapeOfLower.Center -= normal3;
                    }
                }
                primitive.Depth = newDepth;
                return;
            }
            // When the drag is about the center, both ends move, so the value is doubled. Whatever
            // depth Calc.GetAboveMinimumValue returns, shifting the lower center by half the depth
            // change keeps the midpoint of the axis fixed.
            double value = arg.Value * 2.0;
            double aboveMinimumValue = Calc.GetAboveMinimumValue(false, Depth, value);
            Math.Point normal4 = Normal * ((Depth - aboveMinimumValue) * 0.5);
            primitive.ShapeOfLower.Center += normal4;
            primitive.Depth = aboveMinimumValue;
        }

        /// <summary>
        /// Only tracker names ending in "Lower" change the radius, which covers every radius
        /// tracker CreateTrackers creates. The new radius is rounded with RoundEntity first.
        /// </summary>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            Backup();
            double newRadius = Calc.RoundEntity(arg.Radius);
            if (arg.Name.EndsWith("Lower"))
            {
                // When the opposite point is the base, the center moves with the dragged edge by
                // the radius change, with a correction along the lower normal computed by
                // Valvavan. For example, radius 50 growing to 60 moves the center 10 toward the
                // dragged side, so the opposite edge stays where it was.
                if (arg.IsBaseOppositePoint)
                {
                    Math.Point vector2 = arg.Vector * (newRadius - primitive.ShapeOfLower.Radius);
                    Math.Point point = primitive.ShapeOfLower.Normal * Math.Point.Valvavan(primitive.ShapeOfLower.Normal, vector2);
                    vector2 -= point;
                    primitive.ShapeOfLower.Center += vector2;
                }
                primitive.ShapeOfLower.Radius = newRadius;
            }
        }

        /// <summary>
        /// Hidden-line flag bits of the primitive, change-checked like the other setters.
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort hL_Flags = primitive.HL_Flags;
                GC.KeepAlive(this);
                return hL_Flags;
            }
            set
            {
                if (PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Shading transparency type. SetShadingPreviewMode also writes it directly, bypassing this
        /// setter's Backup.
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes alphaType = primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return alphaType;
            }
            set
            {
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The edge points are built in view orientation and tested against the selection range,
        /// and the flags are turned into stretch codes. Backup runs once, and the stretch is
        /// applied only when at least one code results, so a selection that matches nothing leaves
        /// the entity unchanged.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            Int32Collection stretchType;
            PointArray cylinderEdgePoints;
            Viewport viewport = arg.DrawingSurface as Viewport;
            cylinderEdgePoints = GetCylinderEdgePoints(viewport);
            bool[] insideEdgePoints = arg.SelectRange.GetIndexOfInsideEdgePoints(cylinderEdgePoints);
            stretchType = GetStretchType(viewport, insideEdgePoints);
            if (stretchType.Count > 0)
            {
                Backup();
                CylinderStretch(arg, cylinderEdgePoints, stretchType);
            }
        }
    }
}
