/*
 * Exposes a bent solid with a rectangular section as an editable drawing entity by wrapping one
 * CubeBend primitive and passing shape, style, geometry and persistence requests through to it.
 * The primitive holds a lower rectangle (center, Normal, Vector, Width, Height), two straight
 * lengths, a bend angle Theta in degrees and a Deflection radius, and the upper, pass and angle
 * shapes are read back from it. Setters round numeric input with Calc.RoundEntity, return early on
 * unchanged values and call Backup before writing. Most size setters capture BasePoint first and
 * reassign it afterwards, so the anchor chosen by ArrangeBaseID stays in place. Interactive edits
 * arrive as named parameters, tracker drags, measured moves and stretches, and mostly work by
 * shifting the lower center and rewriting the primitive's sizes.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Marked serializable, so its instance fields, including primitive and arrangeBaseID, take
    /// part in runtime binary serialization along with the base class state.
    /// </summary>
    [Serializable]
    public class CubeBend : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyAngle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        /// <summary>
        /// Holds all geometry and style for the entity; every shape and design property reads from
        /// or writes into it. Copy copies from another instance's primitive instead of replacing
        /// this reference.
        /// </summary>
        private ValleLia.Primitives.CubeBend primitive;

        /// <summary>
        /// Selects which point BasePoint reports and keeps fixed: 0 the lower face center, 1 the
        /// upper face center, 2 the bend center from GetBendCenterPoint. It is persisted under
        /// ArrangeBaseID and exposed as the ArrangeBaseOfBend parameter.
        /// </summary>
        private int arrangeBaseID;

        /// <summary>
        /// Starts with a default primitive and arrangeBaseID 0, so BasePoint initially follows the
        /// lower face center.
        /// </summary>
        public CubeBend()
        {
            primitive = new ValleLia.Primitives.CubeBend();
        }

        /// <summary>
        /// In-plane direction of the lower rectangle. Setting it reorients the lower face around
        /// its center without the BasePoint save and restore that the size setters use.
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return primitive.ShapeOfLower.Vector;
            }
            set
            {
                // Equal values return before Backup, so reassigning the current direction produces
                // no backup.
                if (Vector == value)
                    return;

                Backup();
                primitive.ShapeOfLower.Vector = value;
            }
        }
        /// <summary>
        /// Second in-plane axis, recomputed on every read as the cross product of Normal and
        /// Vector. With Normal (0,0,1) and Vector (1,0,0) it gives (0,1,0). It is the Top/Bottom
        /// tracker direction and the shift axis for height edits in ModifyOnAxis.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point vector = Vector;
                Math.Point yvector = Math.Point.Cross(Normal, vector);
                return yvector;
            }
        }
        /// <summary>
        /// Facing direction of the lower rectangle. The lower straight runs along it:
        /// DeflectionPoint adds Normal times DepthOfLower to the lower center, and lengthening the
        /// lower straight pushes the center back along minus Normal.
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
                    return;

                Backup();
                primitive.ShapeOfLower.Normal = value;
            }
        }
        /// <summary>
        /// Pen settings live only on the primitive; each setter returns on an equal value and
        /// otherwise calls Backup before assigning.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            set
            {
                if (PenColor == value)
                    return;

                Backup();
                primitive.PenColor = value;
            }
        }
        /// <summary>
        /// Same pattern as PenColor: no backup when the width is unchanged.
        /// </summary>
        public override short PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                if (PenWidth == value)
                    return;

                Backup();
                primitive.PenWidth = value;
            }
        }
        /// <summary>
        /// Same pattern as PenColor for the line pattern code.
        /// </summary>
        public override short PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (PenPattern == value)
                    return;

                Backup();
                primitive.PenPattern = value;
            }
        }
        /// <summary>
        /// Concrete hatch style ID; HatchStyleType and HatchPitch are both derived from it through
        /// the HatchStyles table.
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
            {
                if (primitive.HatchStyle == value)
                    return;

                Backup();
                primitive.HatchStyle = value;

                // Changing the style also overwrites the stored pitch with that style's pitch from
                // the table, so any custom pitch set earlier is lost.
                primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
            }
        }
        /// <summary>
        /// The type is not stored; each read looks it up from the current style ID.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short hatchStyle = primitive.HatchStyle;
                short type = ValleLia.Application.HatchStyles.GetHatchStyleType(hatchStyle);
                return type;
            }
            set
            {
                // Maps the requested type plus the current effective pitch to a concrete style ID.
                // The early return compares IDs, so a type that maps back to the current style
                // changes nothing.
                short hatchStyle = ValleLia.Application.HatchStyles.GetNearID(value, HatchPitch);
                if (primitive.HatchStyle == hatchStyle)
                    return;

                Backup();
                primitive.HatchStyle = hatchStyle;

                ValleLia.Primitives.CubeBend part = (ValleLia.Primitives.CubeBend)primitive;
                short style = part.HatchStyle;
                // A default pitch is filled in only when a real style (ID above 0) is set and the
                // stored pitch is below the 0.1 floor that HatchPitch treats as unset.
                if (style > 0 && part.HatchPitch < 0.1f)
                {
                    float pitch = ValleLia.Application.HatchStyles.GetHatchPitch(style);
                    primitive.HatchPitch = pitch;
                }
            }
        }
        /// <summary>
        /// Effective pitch: a stored value below 0.1 counts as unset and is replaced by the current
        /// style's table pitch. For example a stored 0 with style 3 returns GetHatchPitch(3).
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float pitch = primitive.HatchPitch;
                if (pitch < 0.1f)
                {
                    short style = primitive.HatchStyle;
                    pitch = ValleLia.Application.HatchStyles.GetHatchPitch(style);
                }
                return pitch;
            }
            set
            {
                // Values under 0.1 are ignored, matching the getter's threshold for an unset
                // pitch.
                if (primitive.HatchPitch == value || value < 0.1f)
                    return;

                Backup();
                primitive.HatchPitch = value;

                // HatchStyleType here is still derived from the old style ID, while HatchPitch
                // already returns the value just stored, so the style is re-picked for the same
                // type at the new pitch.
                primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
            }
        }
        /// <summary>
        /// A stored 0 is reported as 1, and the setter refuses 0, so callers only ever see a width
        /// of at least 1 from this property.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = primitive.HatchWidth;
                int width;
                if (hatchWidth == 0)
                    width = 1;
                else
                    width = hatchWidth;
                return (short)width;
            }
            set
            {
                if (primitive.HatchWidth == value || value == 0)
                    return;

                Backup();
                primitive.HatchWidth = value;
            }
        }
        /// <summary>
        /// Fill flags of the primitive; CreateDrawEntity checks for the value 0 when drawing
        /// comparisons.
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                return primitive.Paint;
            }
            set
            {
                if (primitive.Paint == value)
                    return;

                Backup();
                primitive.Paint = value;
            }
        }
        /// <summary>
        /// Color used for shading; check mode overrides it on a clone, never on this primitive.
        /// </summary>
        public override uint CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            set
            {
                if (primitive.CGColor == value)
                    return;

                Backup();
                primitive.CGColor = value;
            }
        }
        /// <summary>
        /// Reports base floor use exactly when the base class marks this entity as a model
        /// (IsModel).
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return IsModel;
            }
        }
        /// <summary>
        /// Bend angle in degrees, as Length divides it by 360. Input is rounded before the equality
        /// check, so the comparison is against the rounded value. BasePoint is not restored here,
        /// so with ArrangeBaseID 1 or 2 the reported anchor moves when Theta changes.
        /// </summary>
        public double Theta
        {
            get
            {
                return primitive.Theta;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.Theta == value)
                    return;

                Backup();
                primitive.Theta = value;
            }
        }
        /// <summary>
        /// Bend radius used by Length, the depth terms and the width limit in CheckParameters.
        /// </summary>
        public double Deflection
        {
            get
            {
                return primitive.Deflection;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (primitive.Deflection == value)
                    return;

                Backup();

                // Unlike Theta, this setter keeps BasePoint fixed: it saves BasePoint, writes the
                // radius, then reassigns BasePoint, which shifts the lower center to compensate.
                Math.Point basepoint = BasePoint;
                primitive.Deflection = value;
                BasePoint = basepoint;
            }
        }
        /// <summary>
        /// Height of the lower rectangle; rounded and written directly, with no BasePoint restore.
        /// </summary>
        public double Height
        {
            get
            {
                return primitive.ShapeOfLower.Height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (Height == value)
                    return;

                Backup();
                primitive.ShapeOfLower.Height = value;
            }
        }
        /// <summary>
        /// Width of the lower rectangle, rounded and written directly. CheckParameters reports a
        /// Width above twice Deflection, while this setter writes any rounded value; ModifyOnAxis
        /// uses it as the cap step for symmetric width drags.
        /// </summary>
        public double Width
        {
            get
            {
                return primitive.ShapeOfLower.Width;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (Width == value)
                    return;

                Backup();
                primitive.ShapeOfLower.Width = value;
            }
        }
        /// <summary>
        /// Centerline length: the arc of radius Deflection over Theta degrees plus both straights.
        /// Example: Deflection 100 and Theta 90 give 100*2*PI*0.25 = 157.08, and straights 50 and
        /// 30 bring the result to 237.08. It has no setter, and GetPropertyState marks Shape.Length
        /// ReadOnly.
        /// </summary>
        public double Length
        {
            get
            {
                ValleLia.Primitives.CubeBend part = primitive;
                double length = part.Deflection * System.Math.PI * 2 * (part.Theta / 360.0) + part.StraightOfLower + part.StraightOfUpper;
                return length;
            }
        }
        /// <summary>
        /// Straight length on the lower side plus the arc's tangent length Deflection*tan(Theta/2).
        /// Example: Theta 90, Deflection 100, StraightOfLower 50 gives 50 + 100*1 = 150. The
        /// tangent term grows very fast as Theta approaches 180.
        /// </summary>
        public double DepthOfLower
        {
            get
            {
                double theta = Theta * 0.5;
                double dep = System.Math.Tan(Angle.ToRadian(theta)) * Deflection;
                return primitive.StraightOfLower + dep;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (DepthOfLower == value)
                    return;

                Backup();
                // BasePoint is captured before the straight changes and reassigned afterwards, so
                // the configured anchor stays where it was.
                Math.Point base_point = BasePoint;

                double theta = Theta * 0.5;
                double dep = System.Math.Tan(Angle.ToRadian(theta)) * Deflection;
                // Inverts the getter: the stored straight is the requested depth minus the tangent
                // term, rounded. Example: Theta 90, Deflection 100, value 150 stores 50. A value
                // smaller than the tangent term stores a negative straight, which CheckParameters
                // reports.
                primitive.StraightOfLower = Calc.RoundEntity(value - dep);

                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Same tangent construction as DepthOfLower, applied to the upper straight.
        /// </summary>
        public double DepthOfUpper
        {
            get
            {
                double theta = Theta * 0.5;
                double dep = System.Math.Tan(Angle.ToRadian(theta)) * Deflection;
                return primitive.StraightOfUpper + dep;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (DepthOfUpper == value)
                    return;

                Backup();
                Math.Point base_point = BasePoint;

                double theta = Theta * 0.5;
                double dep = System.Math.Tan(Angle.ToRadian(theta)) * Deflection;
                // Stores the requested depth minus the tangent term, with the same BasePoint save
                // and restore around it.
                primitive.StraightOfUpper = Calc.RoundEntity(value - dep);

                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Raw lower straight length; rounded and anchored through BasePoint like DepthOfLower, but
        /// without the tangent term.
        /// </summary>
        public double StraightOfLower
        {
            get
            {
                return primitive.StraightOfLower;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (StraightOfLower == value)
                    return;

                Backup();
                Math.Point base_point = BasePoint;
                primitive.StraightOfLower = value;
                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Raw upper straight length, rounded and anchored the same way.
        /// </summary>
        public double StraightOfUpper
        {
            get
            {
                return primitive.StraightOfUpper;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (StraightOfUpper == value)
                    return;

                Backup();
                Math.Point base_point = BasePoint;
                primitive.StraightOfUpper = value;
                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Display flag for the upper end face; even this flag is wrapped in the BasePoint save and
        /// restore used by the size setters.
        /// </summary>
        public bool HideShapeOfUpper
        {
            get
            {
                return primitive.HideShapeOfUpper;
            }
            set
            {
                if (HideShapeOfUpper == value)
                    return;

                Backup();
                Math.Point base_point = BasePoint;
                primitive.HideShapeOfUpper = value;
                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Display flag for the lower end face, with the same BasePoint save and restore.
        /// </summary>
        public bool HideShapeOfLower
        {
            get
            {
                return primitive.HideShapeOfLower;
            }
            set
            {
                if (HideShapeOfLower == value)
                    return;

                Backup();
                Math.Point base_point = BasePoint;
                primitive.HideShapeOfLower = value;
                BasePoint = base_point;
            }
        }
        /// <summary>
        /// Changing the anchor ID moves no geometry; it only changes which point BasePoint reports
        /// and keeps fixed from then on.
        /// </summary>
        public int ArrangeBaseID
        {
            get
            {
                return arrangeBaseID;
            }
            set
            {
                if (arrangeBaseID == value)
                    return;

                Backup();
                arrangeBaseID = value;
            }
        }
        /// <summary>
        /// Center of the upper rectangle as reported by the primitive. Setting it translates the
        /// whole body: the difference from the current center is added to BasePoint. Example:
        /// current (0,0,200) and new value (10,0,200) move BasePoint by (10,0,0). IsNear, not exact
        /// equality, decides the no-op case.
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point center = upper.Center;
                return center;
            }
            set
            {
                if (CenterPointOfUpper.IsNear(value))
                    return;
                Backup();
                Math.Point mpoint = CenterPointOfUpper;
                Math.Point move = value - mpoint;
                Math.Point basep = BasePoint + move;
                BasePoint = basep;
            }
        }
        /// <summary>
        /// Center of the lower rectangle, the one point every position change finally writes.
        /// Setting it translates the body through BasePoint exactly like CenterPointOfUpper.
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                return primitive.ShapeOfLower.Center;
            }
            set
            {
                if (CenterPointOfLower.IsNear(value))
                    return;
                Backup();
                Math.Point mpoint = CenterPointOfLower;
                Math.Point move = value - mpoint;
                Math.Point basep = BasePoint + move;
                BasePoint = basep;
            }
        }
        /// <summary>
        /// Center of ShapeOfPassUpper; read-only here and offered to GetParameter and the snap
        /// points.
        /// </summary>
        public Math.Point CenterPointOfPassUpper
        {
            get
            {
                Math.Rectangle rectangle = primitive.ShapeOfPassUpper;
                Math.Point center = rectangle.Center;
                return center;
            }
        }
        /// <summary>
        /// Center of ShapeOfPassLower; read-only, used by GetParameter, the snap points and the
        /// Deflection tracker construction.
        /// </summary>
        public Math.Point CenterPointOfPassLower
        {
            get
            {
                Math.Rectangle rectangle = primitive.ShapeOfPassLower;
                Math.Point center = rectangle.Center;
                return center;
            }
        }
        /// <summary>
        /// Anchor chosen by ArrangeBaseID. Any ID other than 1 or 2 falls back to the lower face
        /// center.
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                int id = ArrangeBaseID;
                switch (id)
                {
                    case 0:
                        return CenterPointOfLower;
                    case 1:
                        return CenterPointOfUpper;
                    case 2:
                        return FocusPoint;
                }
                return CenterPointOfLower;
            }
            set
            {
                // Only the lower center is ever written; the other anchors are reached by keeping
                // their current offset from the lower center.
                if (BasePoint == value)
                    return;

                Backup();

                int id = ArrangeBaseID;
                switch (id)
                {

                    case 0:
                        primitive.ShapeOfLower.Center = value;
                        break;
                    // The offset is read from the current geometry before the move; a pure
                    // translation keeps the shape, so the same offset holds afterwards. Example
                    // with ID 1: lower (0,0,0), upper (0,0,200), value (10,0,200) gives offset
                    // (0,0,200) and a new lower center (10,0,0).
                    case 1:
                        {
                            Math.Point mpoint = CenterPointOfLower;
                            Math.Point move = CenterPointOfUpper - mpoint;
                            Math.Point basep = value - move;
                            primitive.ShapeOfLower.Center = basep;
                        }
                        break;
                    // Same offset method with the bend center as anchor. IDs outside 0 to 2 match
                    // no case, so the primitive is left as it was after Backup.
                    case 2:
                        {
                            Math.Point mpoint = CenterPointOfLower;
                            Math.Point move = FocusPoint - mpoint;
                            Math.Point basep = value - move;
                            primitive.ShapeOfLower.Center = basep;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Bend center from GetBendCenterPoint, the same point CenterPoint returns. Setting it
        /// translates the body through BasePoint like the center setters above.
        /// </summary>
        public Math.Point FocusPoint
        {
            get
            {
                Math.Point focus_point = primitive.GetBendCenterPoint();
                return focus_point;
            }
            set
            {
                if (FocusPoint.IsNear(value))
                    return;
                Backup();
                Math.Point mpoint = FocusPoint;
                Math.Point move = value - mpoint;
                Math.Point basep = BasePoint + move;
                BasePoint = basep;
            }
        }
        /// <summary>
        /// Also GetBendCenterPoint. It becomes the draw entity's search range point and is the
        /// pivot for the Deflection tracker and the Deflection drag.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point center = primitive.GetBendCenterPoint();
                return center;
            }
            set
            {
                if (CenterPoint.IsNear(value))
                    return;
                Backup();
                Math.Point mpoint = CenterPoint;
                Math.Point move = value - mpoint;
                Math.Point basep = BasePoint + move;
                BasePoint = basep;
            }
        }
        /// <summary>
        /// For Theta up to 90 it is the lower center pushed DepthOfLower along Normal; above 90 it
        /// collapses to the lower center. Example: Theta 90, Deflection 100, StraightOfLower 50
        /// gives lower center + 150*Normal. GetParameter and CreateSearchPoints only expose it when
        /// Theta is at most 90.
        /// </summary>
        public Math.Point DeflectionPoint
        {
            get
            {
                if (primitive.Theta <= 90)
                {
                    Math.Point depth = primitive.ShapeOfLower.Normal * DepthOfLower;
                    Math.Point deflect = primitive.ShapeOfLower.Center + depth;
                    return deflect;
                }
                return primitive.ShapeOfLower.Center;
            }
            set
            {
                // Translates the body so this point lands on value; above 90 degrees that is the
                // same as moving the lower center.
                if (DeflectionPoint.IsNear(value))
                    return;
                Backup();
                Math.Point mpoint = DeflectionPoint;
                Math.Point move = value - mpoint;
                Math.Point basep = BasePoint + move;
                BasePoint = basep;
            }
        }
        /// <summary>
        /// Corners of the lower rectangle by get_Edge index: 0 right-top, 1 left-top, 2
        /// left-bottom, 3 right-bottom, following the property names.
        /// </summary>
        public Math.Point RightTopPointOfLower
        {
            get
            {
                Math.Point rt_lower = primitive.ShapeOfLower.get_Edge(0);
                return rt_lower;
            }
        }
        public Math.Point LeftTopPointOfLower
        {
            get
            {
                Math.Point lt_lower = primitive.ShapeOfLower.get_Edge(1);
                return lt_lower;
            }
        }
        public Math.Point RightBottomPointOfLower
        {
            get
            {
                Math.Point rb_lower = primitive.ShapeOfLower.get_Edge(3);
                return rb_lower;
            }
        }
        public Math.Point LeftBottomPointOfLower
        {
            get
            {
                Math.Point lb_lower = primitive.ShapeOfLower.get_Edge(2);
                return lb_lower;
            }
        }
        /// <summary>
        /// Same get_Edge index mapping, applied to ShapeOfUpper.
        /// </summary>
        public Math.Point RightTopPointOfUpper
        {
            get
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point rt_upper = upper.get_Edge(0);
                return rt_upper;
            }
        }
        public Math.Point LeftTopPointOfUpper
        {
            get
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point lt_upper = upper.get_Edge(1);
                return lt_upper;
            }
        }
        public Math.Point RightBottomPointOfUpper
        {
            get
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point rb_upper = upper.get_Edge(3);
                return rb_upper;
            }
        }
        public Math.Point LeftBottomPointOfUpper
        {
            get
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point lb_upper = upper.get_Edge(2);
                return lb_upper;
            }
        }
        /// <summary>
        /// Same index mapping on the pass-lower rectangle.
        /// </summary>
        public Math.Point RightTopPointOfPassLower
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassLower;
                Math.Point rt_pass = pass.get_Edge(0);
                return rt_pass;
            }
        }
        public Math.Point LeftTopPointOfPassLower
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassLower;
                Math.Point lt_pass = pass.get_Edge(1);
                return lt_pass;
            }
        }
        public Math.Point RightBottomPointOfPassLower
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassLower;
                Math.Point rb_pass = pass.get_Edge(3);
                return rb_pass;
            }
        }
        public Math.Point LeftBottomPointOfPassLower
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassLower;
                Math.Point lb_pass = pass.get_Edge(2);
                return lb_pass;
            }
        }
        /// <summary>
        /// Same index mapping on the pass-upper rectangle.
        /// </summary>
        public Math.Point RightTopPointOfPassUpper
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassUpper;
                Math.Point rt_pass = pass.get_Edge(0);
                return rt_pass;
            }
        }
        public Math.Point LeftTopPointOfPassUpper
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassUpper;
                Math.Point lt_pass = pass.get_Edge(1);
                return lt_pass;
            }
        }
        public Math.Point RightBottomPointOfPassUpper
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassUpper;
                Math.Point rb_pass = pass.get_Edge(3);
                return rb_pass;
            }
        }
        public Math.Point LeftBottomPointOfPassUpper
        {
            get
            {
                Math.Rectangle pass = primitive.ShapeOfPassUpper;
                Math.Point lb_pass = pass.get_Edge(2);
                return lb_pass;
            }
        }
        /// <summary>
        /// Midpoints of the lower rectangle's edge lines, indexed 0 top, 1 left, 2 bottom, 3 right.
        /// The four size trackers in CreateTrackers sit on these points.
        /// </summary>
        public Math.Point TopPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(0);
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point LeftPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(1);
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point BottomPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(2);
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point RightPointOfLower
        {
            get
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        /// <summary>
        /// Midpoints of the upper rectangle's edge lines, using the same edge index order.
        /// </summary>
        public Math.Point TopPointOfUpper
        {
            get
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(0);
                }
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point LeftPointOfUpper
        {
            get
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(1);
                }
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point BottomPointOfUpper
        {
            get
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(2);
                }
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        public Math.Point RightPointOfUpper
        {
            get
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(3);
                }
                Math.Point middle = line.Middle;
                return middle;
            }
        }
        /// <summary>
        /// Point on the lower top edge at parameter interpolater, found with Line.Lerp.
        /// GetParameter calls these methods with the number parsed from the bracket of the
        /// requested name.
        /// </summary>
        public Math.Point get_OnLineTopOfLower(double interpolater)
        {
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(0);
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        /// <summary>
        /// Upper top edge counterpart of get_OnLineTopOfLower.
        /// </summary>
        public Math.Point get_OnLineTopOfUpper(double interpolater)
        {
            Math.Line line;
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                line = upper.get_EdgeLine(0);
            }
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        public Math.Point get_OnLineLeftOfLower(double interpolater)
        {
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(1);
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        public Math.Point get_OnLineLeftOfUpper(double interpolater)
        {
            Math.Line line;
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                line = upper.get_EdgeLine(1);
            }
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        public Math.Point get_OnLineBottomOfLower(double interpolater)
        {
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(2);
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        public Math.Point get_OnLineBottomOfUpper(double interpolater)
        {
            Math.Line line;
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                line = upper.get_EdgeLine(2);
            }
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        public Math.Point get_OnLineRightOfLower(double interpolater)
        {
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
            Math.Point point = line.Lerp(interpolater);
            return point;
        }
        [System.Runtime.CompilerServices.IndexerName("OnLineRightOfUpper")]
        public Math.Point this[double interpolater]
        {
            get
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(3);
                }
                Math.Point point = line.Lerp(interpolater);
                return point;
            }
        }
        /// <summary>
        /// Collects the eight corners: indices 0 to 3 from the lower rectangle and 4 to 7 from the
        /// upper, each in get_Edge order (right-top, left-top, left-bottom, right-bottom).
        /// GetStretchType's corner flags and CubeBendStretch's solid indexing both rely on this
        /// order.
        /// </summary>
        private PointArray GetCubeBendEdgePoints()
        {
            PointArray solid = new PointArray();
            for (int i = 0; i < 4; i++)
            {
                Math.Point point = primitive.ShapeOfLower.get_Edge(i);
                solid.Add(point);
            }
            for (int i = 0; i < 4; i++)
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                Math.Point point = upper.get_Edge(i);
                solid.Add(point);
            }
            return solid;
        }
        /// <summary>
        /// Turns per-corner inside flags into stretch codes: 4 whole lower face, 5 whole upper
        /// face, 0 lower left side, 1 lower right side, 2 upper left side, 3 upper right side, 6 a
        /// top pair, 7 a bottom pair. An empty result means there is nothing to stretch: fewer than
        /// eight flags, all eight inside, or no recognised pair.
        /// </summary>
        private ValleLia.Tools.Int32Collection GetStretchType(bool[] cornerFlag)
        {
            ValleLia.Tools.Int32Collection stretchType = new ValleLia.Tools.Int32Collection();
            if (cornerFlag.Length >= 8)
            {
                // All eight corners inside returns the empty list before any code is added.
                bool isAllInside = cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3] && cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7];
                if (isAllInside)
                    return stretchType;

                bool isLowerAllInside = cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3];
                bool isUpperAllInside = cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7];

                // A fully enclosed lower face takes priority: 5 is tested only when 4 is not set.
                if (isLowerAllInside)
                    stretchType.Add(4);
                else if (isUpperAllInside)
                    stretchType.Add(5);
                // When 4 is set this block still runs, and because corners 0 to 3 are all inside
                // it adds both 0 and 1. Example: selecting only the four lower corners yields {4,
                // 0, 1}.
                if (!stretchType.Contains(5))
                {
                    if (cornerFlag[1] && cornerFlag[2])
                        stretchType.Add(0);

                    if (cornerFlag[0] && cornerFlag[3])
                        stretchType.Add(1);
                }
                // Upper side pairs are skipped when the lower face is whole, just as lower side
                // pairs are skipped when the upper face is whole.
                if (!stretchType.Contains(4))
                {
                    if (cornerFlag[5] && cornerFlag[6])
                        stretchType.Add(2);

                    if (cornerFlag[4] && cornerFlag[7])
                        stretchType.Add(3);
                }
                // Top and bottom pairs are considered only when nothing else matched, and either
                // face can supply them.
                if (stretchType.Count == 0)
                {
                    if ((cornerFlag[0] && cornerFlag[1]) || (cornerFlag[4] && cornerFlag[5]))
                        stretchType.Add(6);

                    if ((cornerFlag[2] && cornerFlag[3]) || (cornerFlag[6] && cornerFlag[7]))
                        stretchType.Add(7);
                }
                // Opposite combinations cancel out: lower-left with upper-right (0 and 3),
                // lower-right with upper-left (1 and 2), and top with bottom (6 and 7). Example:
                // corners 1, 2, 4 and 7 inside give 0 and 3, which cancel to an empty list.
                if (stretchType.Contains(0) && stretchType.Contains(3))
                {
                    stretchType.Remove(0);
                    stretchType.Remove(3);
                }
                if (stretchType.Contains(1) && stretchType.Contains(2))
                {
                    stretchType.Remove(1);
                    stretchType.Remove(2);
                }
                if (stretchType.Contains(6) && stretchType.Contains(7))
                {
                    stretchType.Remove(6);
                    stretchType.Remove(7);
                }
            }
            return stretchType;
        }

        /// <summary>
        /// Applies the codes from GetStretchType. Without 4 or 5 it makes a single resize: Height
        /// for a top or bottom pair, otherwise Width together with Deflection. With 4 or 5 it loops
        /// over every code, changing the straights for 4 and 5 and Deflection for 0 to 3. A result
        /// below 0.01 calls Delete instead.
        /// </summary>
        private void CubeBendStretch(StretchArg arg, PointArray solid, ValleLia.Tools.Int32Collection stretchTypes)
        {
            if (!stretchTypes.Contains(4) && !stretchTypes.Contains(5))
            {
                if (!stretchTypes.Contains(0) && !stretchTypes.Contains(1) && !stretchTypes.Contains(2) && !stretchTypes.Contains(3))
                {
                    if (stretchTypes.Contains(6) || stretchTypes.Contains(7))
                    {
                        // Code 6 stretches along the lower face's YVector, code 7 against the
                        // upper face's YVector. Both together were cancelled earlier, so only one
                        // of them is present.
                        Math.Point yvector = new Math.Point();
                        if (stretchTypes.Contains(6))
                        {
                            yvector = primitive.ShapeOfLower.YVector;
                        }
                        else
                        {
                            Math.Rectangle upper = primitive.ShapeOfUpper;
                            yvector = -upper.YVector;
                        }
                        // width is the stretch measured along that direction by GetStretchValue.
                        double width = arg.GetStretchValue(yvector);
                        double height = Height + width;

                        // A resulting height under 0.01 deletes the entity instead of resizing it.
                        if (height < 0.01)
                        {
                            Delete();
                        }
                        else
                        {
                            {
                                // The lower center moves by half the stretch so the unselected
                                // edge stays in place. Example: Height 100 and a stretch of 20
                                // give Height 120 and a 10 unit shift along the direction.
                                Math.Point support = yvector * (width * 0.5);
                                support.Round();
                                primitive.ShapeOfLower.Center += support;
                            }
                            height = Calc.Round(height);
                            primitive.ShapeOfLower.Height = height;
                        }
                    }
                }
                else
                {
                    // Unit vector from the midpoint of lower corners 0 and 3 (the right-side
                    // corners in the property names) to the midpoint of corners 1 and 2 (the left
                    // side). The local variable names here do not follow that corner mapping.
                    Math.Point support;
                    {
                        Math.Point rt_lower = solid[3];
                        Math.Point lt_lower = solid[0];
                        Math.Point rb_lower = solid[2];
                        Math.Point lb_lower = solid[1];
                        Math.Point u_middle = (lb_lower + rb_lower) / 2 - (lt_lower + rt_lower) / 2;
                        support = u_middle.UnitVector();
                    }
                    Math.Point yvector = support;
                    double width;
                    // When a lower side and the matching upper side are both selected (0 with 2,
                    // or 1 with 3), the two faces' side directions are averaged into one unit
                    // vector. The right-side pair 1 with 3 negates the measured value.
                    if (stretchTypes.Contains(0) && stretchTypes.Contains(2) || stretchTypes.Contains(1) && stretchTypes.Contains(3))
                    {
                        Math.Point rt_upper = solid[7];
                        Math.Point lt_upper = solid[4];
                        Math.Point rb_upper = solid[6];
                        Math.Point lb_upper = solid[5];
                        Math.Point u_middle = (lb_upper + rb_upper) / 2 - (lt_upper + rt_upper) / 2;
                        Math.Point support2 = u_middle.UnitVector();
                        Math.Point support3 = support + support2;
                        Math.Point support4 = support3.UnitVector();
                        width = arg.GetStretchValue(support4);
                        if (stretchTypes.Contains(1) && stretchTypes.Contains(3))
                        {
                            width = -width;
                        }
                    }
                    else
                    {
                        // Otherwise a single face direction is used: the upper one for codes 2 or
                        // 3, the lower one for 0 or 1. Right-side codes negate the value.
                        Math.Point support5 = support;
                        if (stretchTypes.Contains(2) || stretchTypes.Contains(3))
                        {
                            Math.Point rt_upper = solid[7];
                            Math.Point lt_upper = solid[4];
                            Math.Point rb_upper = solid[6];
                            Math.Point lb_upper = solid[5];
                            Math.Point u_middle = (lb_upper + rb_upper) / 2 - (lt_upper + rt_upper) / 2;
                            support5 = u_middle.UnitVector();
                        }
                        width = arg.GetStretchValue(support5);
                        if (stretchTypes.Contains(1) || stretchTypes.Contains(3))
                        {
                            width = -width;
                        }
                    }
                    // Despite its name, height holds the new lower Width.
                    double height = primitive.ShapeOfLower.Width + width;
                    // The entity is deleted when the new width would fall under 0.01.
                    if (Width + width < 0.01)
                    {
                        Delete();
                    }
                    else
                    {
                        double deflect = Deflection;
                        // Left-side codes (0 and 2) also feed the width change into Deflection.
                        // When Deflection would drop to half the new width or less, it is set to
                        // exactly half of an adjusted width. Example: Width 100, Deflection 60,
                        // stretch 20 give width 120 and deflect 50; since 50 <= 60 the width
                        // becomes 110, Deflection 55, and the center moves 5 along yvector.
                        if (!stretchTypes.Contains(1) && !stretchTypes.Contains(3))
                        {
                            double result = primitive.ShapeOfLower.Width - height;
                            double support3 = result * 0.5;
                            deflect += support3;
                            double support4 = height * 0.5;
                            if (deflect <= support4)
                            {
                                height = deflect + support4;
                                deflect = height * 0.5;
                                Math.Point support5 = yvector * ((Width - height) / 2.0);
                                support5.Round();
                                primitive.ShapeOfLower.Center -= support5;
                            }
                            else
                            {
                                // Unclamped case: Deflection grows by half the narrowing and the
                                // center moves by the same half against yvector. Example: Width
                                // 100, Deflection 80, stretch -20 give Width 80, Deflection 90 and
                                // a shift of 10 against yvector.
                                double support6 = support3;
                                Math.Point support7 = yvector * (result / 2.0);
                                support6 = Calc.Round(support6);
                                support7.Round();
                                deflect = Deflection + support6;
                                primitive.ShapeOfLower.Center -= support7;
                            }
                        }
                        else
                        {
                            // Right-side codes (1 and 3): Deflection changes by half the width
                            // change in the same direction, and the center moves by that half.
                            // Example: Width 100, Deflection 60, new width 120 give support3 -20,
                            // Deflection 70 and a shift of 10 against yvector.
                            double support3 = primitive.ShapeOfLower.Width - height;
                            double result = support3 * 0.5;
                            Math.Point support5 = yvector * (support3 / 2.0);
                            result = Calc.Round(result);
                            support5.Round();
                            deflect = deflect - result;
                            primitive.ShapeOfLower.Center += support5;
                        }
                        // Deflection and Width are written last, after the center shift has been
                        // computed from the old Width.
                        primitive.Deflection = deflect;
                        primitive.ShapeOfLower.Width = height;
                    }
                }
            }
            else
            {
                // Codes are handled in list order, so with {4, 0, 1} the straight changes first
                // and then Deflection is adjusted twice. Delete breaks out of the loop, so no
                // later code touches a deleted entity.
                foreach (int type in stretchTypes)
                {
                    double height;
                    if (type == 4 || type == 5)
                    {
                        Math.Point vector = new Math.Point();
                        if (type == 4)
                        {
                            // Code 4 measures along minus Normal, away from the bend at the lower
                            // end; code 5 measures along the upper face's Normal.
                            vector = -primitive.ShapeOfLower.Normal;
                        }
                        else
                        {
                            Math.Rectangle upper = primitive.ShapeOfUpper;
                            vector = upper.Normal;
                        }
                        double straight = arg.GetStretchValue(vector);

                        if (type == 4)
                        {
                            // The new straight length comes from Calc.GetAboveMinimumValue, given
                            // the current lower straight and the stretch.
                            height = Calc.GetAboveMinimumValue(true, StraightOfLower, straight);

                            // Delete happens only when all three tested values are near zero: the
                            // stretched lower straight, Theta within 0.01, and StraightOfUpper
                            // plus the new length.
                            if ((StraightOfLower + straight < 0.01) && (Calc.IsNearZero(Theta, 0.01)) && (StraightOfUpper + height < 0.01))
                            {
                                Delete();
                                break;
                            }
                            height = Calc.Round(height);
                            // A longer lower straight moves the lower center back along Normal by
                            // the growth, so the upper end stays where it was. Example:
                            // StraightOfLower 50 becoming 70 moves the center 20 against Normal.
                            Math.Point support6 = Normal * (height - StraightOfLower);
                            primitive.ShapeOfLower.Center -= support6;
                            primitive.StraightOfLower = height;
                        }
                        else
                        {
                            height = Calc.GetAboveMinimumValue(true, StraightOfUpper, straight);
                            if ((StraightOfUpper + straight < 0.01) && (Calc.IsNearZero(Theta, 0.01)) && (StraightOfLower + height < 0.01))
                            {
                                Delete();
                                break;
                            }
                            height = Calc.Round(height);
                            // The upper straight changes without moving the lower center, so only
                            // the upper end moves.
                            primitive.StraightOfUpper = height;
                        }
                    }
                    else if (type <= 3)
                    {
                        // Side codes inside the face loop build the same side direction as the
                        // branch above, but they change only Deflection and the lower center.
                        double width;
                        Math.Point support;
                        {
                            Math.Point rt_lower = solid[3];
                            Math.Point lt_lower = solid[0];
                            Math.Point rb_lower = solid[2];
                            Math.Point lb_lower = solid[1];
                            Math.Point u_middle = (lb_lower + rb_lower) / 2 - (lt_lower + rt_lower) / 2;
                            support = u_middle.UnitVector();
                        }
                        Math.Point support2 = support;

                        if (type == 2 || type == 3)
                        {
                            Math.Point rt_upper = solid[7];
                            Math.Point lt_upper = solid[4];
                            Math.Point rb_upper = solid[6];
                            Math.Point lb_upper = solid[5];
                            Math.Point u_middle = (lb_upper + rb_upper) / 2 - (lt_upper + rt_upper) / 2;
                            support2 = u_middle.UnitVector();
                        }
                        width = arg.GetStretchValue(support2);

                        // Right-side codes negate the measured value, as in the single-resize
                        // branch.
                        if (type == 1 || type == 3)
                        {
                            width = -width;
                        }
                        height = primitive.ShapeOfLower.Width + width;
                        double deflect = Deflection;
                        // Left-side codes (0 and 2): Deflection first gets half the width change.
                        // If that leaves it at or below half the computed width, Deflection
                        // becomes half the old Width and the center moves by support times the old
                        // Deflection minus that half.
                        if (type != 1 && type != 3)
                        {
                            double old_width = primitive.ShapeOfLower.Width;
                            double result = old_width - height;
                            deflect += result * 0.5;
                            if (deflect <= height * 0.5)
                            {
                                deflect = old_width * 0.5;
                                double support4 = primitive.ShapeOfLower.Width * 0.5;
                                Math.Point support5 = support * (Deflection - support4);
                                support5.Round();
                                primitive.ShapeOfLower.Center += support5;
                            }
                            else
                            {
                                // Otherwise Deflection becomes the old value plus the full width
                                // change, rounded, and the center moves by that change against
                                // support. Example: Width 100, computed width 80, Deflection 80
                                // give result 20; 90 is above 40, so Deflection becomes 100 and
                                // the center moves 20 against support.
                                double support6 = result;
                                Math.Point support7 = support * result;
                                support6 = Calc.Round(support6);
                                support7.Round();
                                deflect = Deflection + support6;
                                primitive.ShapeOfLower.Center -= support7;
                            }
                        }
                        else
                        {
                            // Right-side codes only raise Deflection to at least half the current
                            // Width, with rounding.
                            double support3 = primitive.ShapeOfLower.Width * 0.5;
                            if (deflect <= support3)
                            {
                                deflect = support3;
                                deflect = Calc.Round(deflect);
                            }
                        }
                        primitive.Deflection = deflect;
                    }
                }
            }
        }
        /// <summary>
        /// Fixed type key returned for every instance of this entity class.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "General.CubeBend.CubeBend";
            }
        }
        /// <summary>
        /// New instance filled through Copy, so a clone holds exactly what Copy transfers.
        /// </summary>
        public override DbEntity Clone()
        {
            CubeBend clone = new CubeBend();
            clone.Copy(this);
            return clone;
        }
        /// <summary>
        /// Base state is copied first. The primitive and anchor ID come across only when the source
        /// is also this CubeBend type; the primitive is copied into this entity's existing object,
        /// so each entity keeps its own instance.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            CubeBend part = sourceEntity as CubeBend;
            if (part != null)
            {
                primitive.Copy(part.primitive);
                arrangeBaseID = part.arrangeBaseID;
            }
        }
        /// <summary>
        /// Reads BaseFloorName into the inherited baseFloor field before base.Read, then the
        /// primitive with an empty key prefix, and finally ArrangeBaseID. Write uses the same keys
        /// in a different order, storing BaseFloorName after the primitive.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            string str = null;
            reader.ReadString("BaseFloorName", ref str);
            baseFloor = str;

            base.Read(reader);

            primitive.Read(reader, "");

            reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
        }
        /// <summary>
        /// Base state, then the primitive's own values with an empty prefix, then the floor name
        /// and the anchor ID.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", baseFloor);
            writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
        }
        /// <summary>
        /// Base class names are tried first. Names are reduced with StringConvert.GetParameterName
        /// before comparing, and lengths and the angle go through Calc.RoundEntity before
        /// formatting. Returns false when no name matches.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            string el_name = StringConvert.GetParameterName(name);
            if (el_name == "Normal")
            {
                Math.Point normal = Normal;
                value = normal.ToString();
                return true;
            }
            if (el_name == "Vector")
            {
                Math.Point vector = Vector;
                value = vector.ToString();
                return true;
            }
            if (el_name == "YVector")
            {
                Math.Point vector = YVector;
                value = vector.ToString();
                return true;
            }
            if (el_name == "PenColor")
            {
                Int16 color = PenColor;
                value = color.ToString();
                return true;
            }
            if (el_name == "PenWidth")
            {
                Int16 width = PenWidth;
                value = width.ToString();
                return true;
            }
            if (el_name == "PenPattern")
            {
                Int16 pattern = PenPattern;
                value = pattern.ToString();
                return true;
            }
            if (el_name == "HatchStyleType")
            {
                Int16 stype = HatchStyleType;
                value = stype.ToString();
                return true;
            }
            if (el_name == "HatchPitch")
            {
                Single pitch = HatchPitch;
                value = pitch.ToString();
                return true;
            }
            if (el_name == "HatchWidth")
            {
                Int16 width = HatchWidth;
                value = width.ToString();
                return true;
            }
            if (el_name == "Paint")
            {
                PaintFlags paint = Paint;
                value = paint.ToString();
                return true;
            }
            if (el_name == "CGColor")
            {
                uint col = CGColor;
                value = col.ToString();
                return true;
            }
            // Shape values are rounded again before ToString, so reported text matches what the
            // setters would store.
            if (el_name == "Height")
            {
                double height = Calc.RoundEntity(Height);
                value = height.ToString();
                return true;
            }
            if (el_name == "Width")
            {
                double width = Calc.RoundEntity(Width);
                value = width.ToString();
                return true;
            }
            if (el_name == "DepthOfLower")
            {
                double depth = Calc.RoundEntity(DepthOfLower);
                value = depth.ToString();
                return true;
            }
            if (el_name == "DepthOfUpper")
            {
                double depth = Calc.RoundEntity(DepthOfUpper);
                value = depth.ToString();
                return true;
            }
            if (el_name == "StraightOfLower")
            {
                double straight = Calc.RoundEntity(StraightOfLower);
                value = straight.ToString();
                return true;
            }
            if (el_name == "StraightOfUpper")
            {
                double straight = Calc.RoundEntity(StraightOfUpper);
                value = straight.ToString();
                return true;
            }
            if (el_name == "Length")
            {
                double length = Calc.RoundEntity(Length);
                value = length.ToString();
                return true;
            }
            if (el_name == "Theta")
            {
                double theta = Calc.RoundEntity(Theta);
                value = theta.ToString();
                return true;
            }
            if (el_name == "Deflection")
            {
                double dep = Calc.RoundEntity(Deflection);
                value = dep.ToString();
                return true;
            }
            if (el_name == "HideShapeOfUpper")
            {
                bool hide = HideShapeOfUpper;
                value = hide.ToString();
                return true;
            }
            if (el_name == "HideShapeOfLower")
            {
                bool hide = HideShapeOfLower;
                value = hide.ToString();
                return true;
            }
            // The anchor ID is published under the name ArrangeBaseOfBend, not ArrangeBaseID.
            if (el_name == "ArrangeBaseOfBend")
            {
                int id = ArrangeBaseID;
                value = id.ToString();
                return true;
            }
            if (el_name == "BasePoint")
            {
                Math.Point point = BasePoint;
                value = point.ToString();
                return true;
            }
            if (el_name == "FocusPoint")
            {
                Math.Point point = FocusPoint;
                value = point.ToString();
                return true;
            }
            if (el_name == "CenterPoint")
            {
                Math.Point point = CenterPoint;
                value = point.ToString();
                return true;
            }
            if (el_name == "DeflectionPoint")
            {
                // DeflectionPoint is reported only for Theta up to 90; for larger angles the name
                // falls through the remaining checks and the method returns false.
                if (Theta <= 90)
                {
                    Math.Point point = DeflectionPoint;
                    value = point.ToString();
                    return true;
                }
            }
            // Corner and center names below are the same strings CreateSearchPoints uses, so a
            // snapped point name can be resolved back to coordinates here.
            if (el_name == "CenterPointOfLower")
            {
                Math.Point point = CenterPointOfLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightTopPointOfLower")
            {
                Math.Point point = RightTopPointOfLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightBottomPointOfLower")
            {
                Math.Point point = RightBottomPointOfLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftBottomPointOfLower")
            {
                Math.Point point = LeftBottomPointOfLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftTopPointOfLower")
            {
                Math.Point point = LeftTopPointOfLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "CenterPointOfUpper")
            {
                Math.Point point = CenterPointOfUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightTopPointOfUpper")
            {
                Math.Point point = RightTopPointOfUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightBottomPointOfUpper")
            {
                Math.Point point = RightBottomPointOfUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftBottomPointOfUpper")
            {
                Math.Point point = LeftBottomPointOfUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftTopPointOfUpper")
            {
                Math.Point point = LeftTopPointOfUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "CenterPointOfPassUpper")
            {
                Math.Point point = CenterPointOfPassUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightTopPointOfPassUpper")
            {
                Math.Point point = RightTopPointOfPassUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightBottomPointOfPassUpper")
            {
                Math.Point point = RightBottomPointOfPassUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftBottomPointOfPassUpper")
            {
                Math.Point point = LeftBottomPointOfPassUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftTopPointOfPassUpper")
            {
                Math.Point point = LeftTopPointOfPassUpper;
                value = point.ToString();
                return true;
            }
            if (el_name == "CenterPointOfPassLower")
            {
                Math.Point point = CenterPointOfPassLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightTopPointOfPassLower")
            {
                Math.Point point = RightTopPointOfPassLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "RightBottomPointOfPassLower")
            {
                Math.Point point = RightBottomPointOfPassLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftBottomPointOfPassLower")
            {
                Math.Point point = LeftBottomPointOfPassLower;
                value = point.ToString();
                return true;
            }
            if (el_name == "LeftTopPointOfPassLower")
            {
                Math.Point point = LeftTopPointOfPassLower;
                value = point.ToString();
                return true;
            }
            // The edge parameter is parsed from the full name, not el_name, with 0 as the second
            // argument; only the OnLine names below use it.
            double t = StringConvert.GetParameterBracketToDouble(name, 0);
            if (el_name == "OnLineTopOfLower")
            {
                Math.Point point = get_OnLineTopOfLower(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineLeftOfLower")
            {
                Math.Point point = get_OnLineLeftOfLower(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineBottomOfLower")
            {
                Math.Point point = get_OnLineBottomOfLower(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineRightOfLower")
            {
                Math.Point point = get_OnLineRightOfLower(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineTopOfUpper")
            {
                Math.Point point = get_OnLineTopOfUpper(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineLeftOfUpper")
            {
                Math.Point point = get_OnLineLeftOfUpper(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineBottomOfUpper")
            {
                Math.Point point = get_OnLineBottomOfUpper(t);
                value = point.ToString();
                return true;
            }
            if (el_name == "OnLineRightOfUpper")
            {
                // OnLineRightOfUpper is served by the indexer.
                Math.Point point = this[t];
                value = point.ToString();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares the full name, unlike GetParameter. Values go through the public setters, so
        /// rounding, the equal-value check, Backup and the BasePoint restore all apply. Length and
        /// the corner points have no branch here.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Height")
            {
                Height = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "Width")
            {
                Width = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "DepthOfLower")
            {
                DepthOfLower = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "DepthOfUpper")
            {
                DepthOfUpper = StringConvert.ToDouble(value);
                return true;
            }
            // Theta changes do not restore BasePoint, so the order in which Theta and the anchored
            // values are set affects where the body ends up when the anchor is not the lower
            // center.
            if (name == "Theta")
            {
                Theta = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "Deflection")
            {
                Deflection = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "StraightOfLower")
            {
                StraightOfLower = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "StraightOfUpper")
            {
                StraightOfUpper = StringConvert.ToDouble(value);
                return true;
            }
            if (name == "PenColor")
            {
                PenColor = StringConvert.ToInt16(value);
                return true;
            }
            if (name == "PenWidth")
            {
                PenWidth = StringConvert.ToInt16(value);
                return true;
            }
            if (name == "PenPattern")
            {
                PenPattern = StringConvert.ToInt16(value);
                return true;
            }
            if (name == "HatchStyleType")
            {
                HatchStyleType = StringConvert.ToInt16(value);
                return true;
            }
            if (name == "HatchPitch")
            {
                HatchPitch = StringConvert.ToSingle(value);
                return true;
            }
            if (name == "HatchWidth")
            {
                HatchWidth = StringConvert.ToInt16(value);
                return true;
            }
            if (name == "Paint")
            {
                Paint = StringConvert.ToEnum<PaintFlags>(value);
                return true;
            }
            if (name == "CGColor")
            {
                CGColor = StringConvert.ToUInt32(value);
                return true;
            }
            if (name == "HideShapeOfUpper")
            {
                HideShapeOfUpper = StringConvert.ToBoolean(value);
                return true;
            }
            if (name == "HideShapeOfLower")
            {
                HideShapeOfLower = StringConvert.ToBoolean(value);
                return true;
            }
            // ArrangeBaseOfBend only switches the anchor; a BasePoint set afterwards is then
            // interpreted against the new anchor.
            if (name == "ArrangeBaseOfBend")
            {
                ArrangeBaseID = StringConvert.ToInt32(value);
                return true;
            }
            // Point names translate the whole body through their setters; the body's shape is
            // unchanged.
            if (name == "BasePoint")
            {
                Math.Point new_val = Math.Point.Parse(value);
                BasePoint = new_val;
                return true;
            }
            if (name == "CenterPointOfLower")
            {
                Math.Point new_val = Math.Point.Parse(value);
                CenterPointOfLower = new_val;
                return true;
            }
            if (name == "CenterPointOfUpper")
            {
                Math.Point new_val = Math.Point.Parse(value);
                CenterPointOfUpper = new_val;
                return true;
            }
            if (name == "FocusPoint")
            {
                Math.Point new_val = Math.Point.Parse(value);
                FocusPoint = new_val;
                return true;
            }
            if (name == "CenterPoint")
            {
                Math.Point new_val = Math.Point.Parse(value);
                CenterPoint = new_val;
                return true;
            }
            if (name == "DeflectionPoint")
            {
                Math.Point new_val = Math.Point.Parse(value);
                DeflectionPoint = new_val;
                return true;
            }
            // Normal and Vector can be set by name and reorient the lower face around its center.
            if (name == "Normal")
            {
                Math.Point new_val = Math.Point.Parse(value);
                Normal = new_val;
                return true;
            }
            if (name == "Vector")
            {
                Math.Point new_val = Math.Point.Parse(value);
                Vector = new_val;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs every check and collects one message per failed rule when errs is not null: Width,
        /// Height and Deflection at least 0.01, Deflection at least half of Width, Theta within 0
        /// to 360, and both straights not negative. Example: Width 100 and Deflection 40 fail the
        /// half-width rule since 40 &lt; 50.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool check = true;
            if (Width < 0.01)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("横に0以下の数値は指定できません");
                }
            }
            if (Height < 0.01)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("縦に0以下の数値は指定できません");
                }
            }
            if (Deflection < 0.01)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("偏差に0以下の数値は指定できません");
                }
            }
            // This rule matches the MaxWidth limit of twice Deflection used by MeasureMove and the
            // Width cap in ModifyOnAxis.
            double width = Width * 0.5;
            if (Deflection < width)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("横と偏差の関係は、偏差が横の半分以上である必要があります");
                }
            }
            if (Theta > 360.0)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に360より大きい数値は指定できません");
                }
            }
            if (Theta < 0.0)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に0未満の数値は指定できません");
                }
            }
            if (StraightOfLower < 0.0)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("下部側の直部長さに0未満の数値は指定できません");
                }
            }
            if (StraightOfUpper < 0.0)
            {
                check = false;
                if (errs != null)
                {
                    errs.Add("上部側の直部長さに0未満の数値は指定できません");
                }
            }
            // In debug mode with the CheckParametersPass switch on, a failing entity is accepted
            // anyway: a debug message is logged and PenColor is set to 1 through its setter, which
            // also calls Backup.
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("CheckParametersPass") && check == false)
            {
                ValleLia.Application.Message.Debug("CheckParametersPass", "CheckParametersErr:CubeBend");
                PenColor = 1;
                check = true;
            }
            return check;
        }
        /// <summary>
        /// Parameter-link names: the design and shape entries plus the Geometry points that have
        /// setters. BasePoint, Normal and Vector are not in this list.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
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
            names.Add("Shape.DepthOfLower");
            names.Add("Shape.DepthOfUpper");
            names.Add("Shape.StraightOfLower");
            names.Add("Shape.StraightOfUpper");
            names.Add("Shape.Length");
            names.Add("Shape.Theta");
            names.Add("Shape.Deflection");
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfLower");
            names.Add("Geometry.ArrangeBaseOfBend");
            names.Add("Geometry.CenterPointOfLower");
            names.Add("Geometry.CenterPointOfUpper");
            names.Add("Geometry.FocusPoint");
            names.Add("Geometry.CenterPoint");
            names.Add("Geometry.DeflectionPoint");
            return names;
        }
        /// <summary>
        /// Property panel IDs: the same design and shape entries as the link list, but Geometry
        /// lists BasePoint, Normal and Vector instead of the individual points.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection names = base.GetPropertyIDs(arg);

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
            names.Add("Shape.DepthOfLower");
            names.Add("Shape.DepthOfUpper");
            names.Add("Shape.StraightOfLower");
            names.Add("Shape.StraightOfUpper");
            names.Add("Shape.Length");
            names.Add("Shape.Theta");
            names.Add("Shape.Deflection");
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfLower");
            names.Add("Geometry.ArrangeBaseOfBend");
            names.Add("Geometry.BasePoint");
            names.Add("Geometry.Normal");
            names.Add("Geometry.Vector");
            return names;
        }
        /// <summary>
        /// Decides only states the base class left as None; unknown IDs stay None.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);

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
                    // Hatch pitch and width are editable only when HatchStyleType is above 0, that
                    // is, when a hatch is actually selected.
                    state = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    state = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Height")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Width")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.DepthOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.DepthOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.StraightOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.StraightOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Length")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Shape.Theta")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Deflection")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.ArrangeBaseOfBend")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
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
            return state;
        }
        /// <summary>
        /// Builds draw items from the primitive and swaps in a clone whenever display settings must
        /// change, so drawing never alters the stored primitive.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity entity = CreateBasicDrawEntity(drawingSurface);
            if (entity == null)
            {
                return null;
            }

            ValleLia.Primitives.Primitive prim = primitive;
            bool temporaryFlag = false;
            // In drawing comparison mode an unpainted primitive (Paint 0) is cloned and drawn with
            // PaintForeColorAlpha.
            if (DrawingsComparison && prim.Paint == 0)
            {
                temporaryFlag = true;
                prim = prim.Clone();
                prim.Paint = PaintFlags.PaintForeColorAlpha;
            }

            //色付けする
            if (CheckMode)
            {
                // Reuses the clone from the comparison step when there is one, so at most one
                // clone is made.
                if (!temporaryFlag)
                {
                    prim = prim.Clone();
                }
                System.Drawing.Color color = GetDisplayCheckColor();
                prim.SetPenColor(color);
            }
            prim.AddDrawItemsToDrawEntity(entity, drawingSurface);

            // The bend center, mapped through the surface transform and scale, becomes the
            // entity's search range point. Without a surface the untransformed center is used.
            Math.Point center = CenterPoint;
            if (drawingSurface != null)
            {
                Matrix mat = drawingSurface.TransformMatrix;
                center *= mat;
                center *= drawingSurface.TransformScale;
            }
            System.Drawing.PointF sp = (System.Drawing.PointF)center;
            entity.AddSearchRange(sp);
            return entity;
        }
        /// <summary>
        /// Snap points are named with the same strings GetParameter accepts, so MeasureMove can
        /// turn a picked name back into coordinates. Edge lines are added with AddOnLine under the
        /// OnLine parameter names.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints points = new SearchPoints();

            {
                Math.Point center_lower = CenterPointOfLower;
                points.AddPoint("CenterPointOfLower", center_lower, drawingSurface);
            }
            {
                Math.Point rt_lower = RightTopPointOfLower;
                points.AddPoint("RightTopPointOfLower", rt_lower, drawingSurface);
            }
            {
                Math.Point rb_lower = RightBottomPointOfLower;
                points.AddPoint("RightBottomPointOfLower", rb_lower, drawingSurface);
            }
            {
                Math.Point lt_lower = LeftTopPointOfLower;
                points.AddPoint("LeftTopPointOfLower", lt_lower, drawingSurface);
            }
            {
                Math.Point lb_lower = LeftBottomPointOfLower;
                points.AddPoint("LeftBottomPointOfLower", lb_lower, drawingSurface);
            }
            {
                Math.Point center_upper = CenterPointOfUpper;
                points.AddPoint("CenterPointOfUpper", center_upper, drawingSurface);
            }
            {
                Math.Point rt_upper = RightTopPointOfUpper;
                points.AddPoint("RightTopPointOfUpper", rt_upper, drawingSurface);
            }
            {
                Math.Point rb_upper = RightBottomPointOfUpper;
                points.AddPoint("RightBottomPointOfUpper", rb_upper, drawingSurface);
            }
            {
                Math.Point lt_upper = LeftTopPointOfUpper;
                points.AddPoint("LeftTopPointOfUpper", lt_upper, drawingSurface);
            }
            {
                Math.Point lb_upper = LeftBottomPointOfUpper;
                points.AddPoint("LeftBottomPointOfUpper", lb_upper, drawingSurface);
            }
            {
                Math.Point center_pass = CenterPointOfPassLower;
                points.AddPoint("CenterPointOfPassLower", center_pass, drawingSurface);
            }
            {
                Math.Point rt_pass = RightTopPointOfPassLower;
                points.AddPoint("RightTopPointOfPassLower", rt_pass, drawingSurface);
            }
            {
                Math.Point rb_pass = RightBottomPointOfPassLower;
                points.AddPoint("RightBottomPointOfPassLower", rb_pass, drawingSurface);
            }
            {
                Math.Point lt_pass = LeftTopPointOfPassLower;
                points.AddPoint("LeftTopPointOfPassLower", lt_pass, drawingSurface);
            }
            {
                Math.Point lb_pass = LeftBottomPointOfPassLower;
                points.AddPoint("LeftBottomPointOfPassLower", lb_pass, drawingSurface);
            }
            {
                Math.Point center_pass = CenterPointOfPassUpper;
                points.AddPoint("CenterPointOfPassUpper", center_pass, drawingSurface);
            }
            {
                Math.Point rt_pass = RightTopPointOfPassUpper;
                points.AddPoint("RightTopPointOfPassUpper", rt_pass, drawingSurface);
            }
            {
                Math.Point rb_pass = RightBottomPointOfPassUpper;
                points.AddPoint("RightBottomPointOfPassUpper", rb_pass, drawingSurface);
            }
            {
                Math.Point lt_pass = LeftTopPointOfPassUpper;
                points.AddPoint("LeftTopPointOfPassUpper", lt_pass, drawingSurface);
            }
            {
                Math.Point lb_pass = LeftBottomPointOfPassUpper;
                points.AddPoint("LeftBottomPointOfPassUpper", lb_pass, drawingSurface);
            }
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(3);
                points.AddOnLine("OnLineRightOfLower", line, drawingSurface);
            }
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(1);
                points.AddOnLine("OnLineLeftOfLower", line, drawingSurface);
            }
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(0);
                points.AddOnLine("OnLineTopOfLower", line, drawingSurface);
            }
            {
                Math.Line line = primitive.ShapeOfLower.get_EdgeLine(2);
                points.AddOnLine("OnLineBottomOfLower", line, drawingSurface);
            }
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(3);
                }
                points.AddOnLine("OnLineRightOfUpper", line, drawingSurface);
            }
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(1);
                }
                points.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);
            }
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(0);
                }
                points.AddOnLine("OnLineTopOfUpper", line, drawingSurface);
            }
            {
                Math.Line line;
                {
                    Math.Rectangle upper = primitive.ShapeOfUpper;
                    line = upper.get_EdgeLine(2);
                }
                points.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);
            }
            {
                Math.Point center = CenterPoint;
                points.AddPoint("CenterPoint", center, drawingSurface);
            }
            // DeflectionPoint is offered only for Theta up to 90, the same condition GetParameter
            // uses.
            if (Theta <= 90)
            {
                Math.Point deflect = DeflectionPoint;
                points.AddPoint("DeflectionPoint", deflect, drawingSurface);
            }
            return points;
        }
        /// <summary>
        /// Each tracker name matches a branch of ModifyOnAxis or ModifyAngle, which applies the
        /// drag. Four trackers sit on the lower edge midpoints and point outward (YVector, minus
        /// YVector, minus Vector, Vector); the two face centers move along their face normals; the
        /// rest adjust Deflection, Theta, rotation and position.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            {
                Math.Point op_point = TopPointOfLower;
                Math.Point inline_point = TopPointOfLower;
                Math.Point direction = YVector;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", inline_point, op_point, direction);
                trackers.Add(tracker);
            }
            {
                Math.Point op_point = BottomPointOfLower;
                Math.Point inline_point = BottomPointOfLower;
                Math.Point direction = YVector * -1;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", inline_point, op_point, direction);
                trackers.Add(tracker);
            }
            {
                Math.Point op_point = LeftPointOfLower;
                Math.Point inline_point = LeftPointOfLower;
                Math.Point direction = Vector * -1;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", inline_point, op_point, direction);
                trackers.Add(tracker);
            }
            {
                Math.Point op_point = RightPointOfLower;
                Math.Point inline_point = RightPointOfLower;
                Math.Point direction = Vector;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", inline_point, op_point, direction);
                trackers.Add(tracker);
            }
            {
                Math.Point op_point = CenterPointOfUpper;
                Math.Point inline_point = CenterPointOfUpper;
                Math.Point direction = primitive.ShapeOfUpper.Normal;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", inline_point, op_point, direction);
                trackers.Add(tracker);
                // For a looping bend the upper-center tracker gets an offset of 24 units rotated
                // to the tracker angle plus 180 degrees and rounded, with Y negated when written.
                // A NaN or infinite angle is treated as 0.
                if (tracker != null)
                {
                    if (primitive.IsLoop())
                    {
                        Math.Point vector = Vector;
                        Math.Point normal = Normal;
                        double angle = GetRotateTrackerAngle(normal, vector, null);
                        if (Double.IsInfinity(angle) || Double.IsNaN(angle))
                            angle = 0;

                        Math.Point loopsupport = new Math.Point(24, 0, 0);
                        loopsupport.RotateZ(angle + 180);
                        loopsupport.Round(0);
                        tracker.Offset.Width = (int)loopsupport.X;
                        tracker.Offset.Height = (int)-loopsupport.Y;
                    }
                }
            }
            {
                Math.Point op_point = CenterPointOfLower;
                Math.Point inline_point = CenterPointOfLower;
                // The lower-face tracker points along minus Normal, the direction a longer lower
                // straight grows in ModifyOnAxis.
                Math.Point direction = Normal * -1;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", inline_point, op_point, direction);
                trackers.Add(tracker);
            }
            {
                // Deflection handle: the vector from CenterPoint to the pass-lower center is
                // rotated by Theta * 0.5 about minus YVector and added back to CenterPoint. The
                // drag axis is the unit vector from that handle toward CenterPoint; ModifyOnAxis
                // rebuilds the same point for the Deflection name.
                Math.Point supportnormal = CenterPoint;
                Math.Point support = (CenterPointOfPassLower - supportnormal);
                Matrix mat = Matrix.RotationV(-YVector, Theta * 0.5);
                support *= mat;
                Math.Point supportpoint = CenterPoint;
                support += supportpoint;
                Math.Point mpoint = support;
                Math.Point support2 = CenterPoint - support;
                Math.Point direction = support2.UnitVector();
                Math.Point inline_point = CenterPoint;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, "Deflection", inline_point, mpoint, direction);
                trackers.Add(tracker);
            }
            {
                // Angle tracker on the ShapeOfTheta circle: the handle is its edge point 4 and the
                // pivot its center. The loop offset and CenterMove mode are applied only when a
                // tracker was created; ModifyAngle handles the CenterPointOfPassUpper name.
                ValleLia.Math.Circle upper = primitive.ShapeOfTheta;
                Math.Point op_point = upper.get_Edge(4);
                ValleLia.Math.Circle lower = primitive.ShapeOfTheta;
                Math.Point inline_point = lower.Center;
                ValleLia.Math.Circle circle_normal = primitive.ShapeOfTheta;
                ValleLia.Math.Circle circle_vector = primitive.ShapeOfTheta;
                Tracker tracker = CreateModifyAngleTracker(drawingSurface, "CenterPointOfPassUpper", op_point, inline_point, circle_normal.Normal, circle_vector.Vector, 0);
                if (tracker != null)
                {
                    if (primitive.IsLoop())
                    {
                        Math.Point vector = Vector;
                        Math.Point normal = Normal;
                        double angle = GetRotateTrackerAngle(normal, vector, null);
                        if (Double.IsInfinity(angle) || Double.IsNaN(angle))
                            angle = 0;

                        Math.Point loopsupport = new Math.Point(24, 0, 0);
                        loopsupport.RotateZ(angle + 180);
                        loopsupport.Round(0);
                        tracker.Offset.Width = (int)loopsupport.X;
                        tracker.Offset.Height = (int)-loopsupport.Y;
                    }
                    tracker.Mode = TrackerMode.CenterMove;
                }
                trackers.Add(tracker);
            }
            {
                // Rotation and move trackers both work from BasePoint, so the ArrangeBaseID anchor
                // is also the rotation pivot.
                Math.Point vector = Vector;
                Math.Point normal = Normal;
                Math.Point basePoint = BasePoint;
                Tracker tracker = CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector, null));
                trackers.Add(tracker);
            }
            {
                Math.Point base_point = BasePoint;
                Tracker tracker = CreateMoveTracker(drawingSurface, base_point);
                trackers.Add(tracker);
            }
            return trackers;
        }
        /// <summary>
        /// Hidden-line items come straight from the primitive, with no check-mode color change.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity entity = CreateBasicHiddenEntity(drawingSurface, gap);
            if (entity == null)
            {
                return null;
            }

            primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);
            return entity;
        }
        /// <summary>
        /// In check mode the CG color is set on a clone, so the stored primitive keeps its own
        /// color.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity entity = CreateBasicShadingEntity(shadingDocument);
            if (entity == null)
            {
                return null;
            }

            if (CheckMode)
            {
                ValleLia.Primitives.Primitive prim = primitive.Clone();
                System.Drawing.Color color = GetDisplayCheckColor();
                prim.SetCGColor(color);
                prim.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
            }
            return entity;
        }
        /// <summary>
        /// The box comes entirely from the primitive, so it includes whatever shapes the primitive
        /// reports.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box box = primitive.GetBoundingBox();
            return box;
        }
        /// <summary>
        /// The clip test uses the single BasePoint, not the bounding box.
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            Math.Point position = BasePoint;
            bool check = clipBox.Intersects(position);
            return check;
        }
        /// <summary>
        /// Compares primitives within 0.001. For an external entity a clone is shifted by its
        /// ExternalBasePoint first, so the stored primitives are not moved.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            CubeBend ent = entity as CubeBend;
            if (ent == null)
            {
                return false;
            }

            ValleLia.Primitives.CubeBend p1 = primitive;
            ValleLia.Primitives.CubeBend p2 = ent.primitive;
            if (IsExternal)
            {
                p1 = (ValleLia.Primitives.CubeBend)p1.Clone();
                Math.Point deltaP = ExternalBasePoint;
                p1.Move(deltaP);
            }
            if (ent.IsExternal)
            {
                p2 = (ValleLia.Primitives.CubeBend)p2.Clone();
                Math.Point deltaP = ent.ExternalBasePoint;
                p2.Move(deltaP);
            }
            if (!p1.IsNear(p2, 0.001))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Interference checks use the lower face's Normal and Vector as the entity's orientation.
        /// </summary>
        public override Math.Point GetInterferenceNormal()
        {
            Math.Point normal = Normal;
            return normal;
        }
        public override Math.Point GetInterferenceVector()
        {
            Math.Point normal = Vector;
            return normal;
        }
        /// <summary>
        /// Translates the primitive by the move vector; BasePoint needs no handling because every
        /// point moves by the same amount.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            primitive.Move(arg.MoveVector);
        }
        /// <summary>
        /// Rotation about arg.BasePoint: shift the pivot to the origin, apply the matrix, shift
        /// back. Example: with pivot (100,0,0) a corner at (200,0,0) is rotated as (100,0,0) and
        /// then returned relative to the pivot.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            Math.Point move = -arg.BasePoint;
            primitive.Move(move);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// Same pivot steps for scaling. Example: a factor of 2 about (100,0,0) sends (150,0,0) to
        /// (200,0,0).
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            Math.Point move = -arg.BasePoint;
            primitive.Move(move);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// Mirrors along the flagged axes about arg.BasePoint with the same shift, transform and
        /// shift-back steps.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Math.Point move = -arg.BasePoint;
            primitive.Move(move);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// Edits the shape from a measured dimension between two named points. Both names are
        /// resolved to coordinates through GetParameter, and the label suffixes choose which size
        /// changes. Backup is called before the points are resolved, ahead of every false return
        /// that follows.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double length = 0;
            double depth = 0;
            double straight = 0;
            Math.Point p1;
            Math.Point p2;
            string str = null;

            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            Backup();
            if (!GetParameter(arg.BasePointName, ref str))
            {
                return false;
            }
            p1 = Math.Point.Parse(str);
            if (!GetParameter(arg.MovePointName, ref str))
            {
                return false;
            }
            p2 = Math.Point.Parse(str);
            // EndsWith("OfLower") does not match labels ending in OfPassLower, because the text
            // before Lower there is Pass, so pass-face pairs reach their own branches below.
            if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfLower"))
            {
                Math.Rectangle lower = primitive.ShapeOfLower;
                var option = new MeasureMoveOption();
                // MaxWidth of twice Deflection keeps the measured width within the limit
                // CheckParameters enforces.
                option.MaxWidth = Deflection * 2.0;
                if (!arg.MeasureMoveRectangle(ref lower, p1, p2, option))
                {
                    return false;
                }
                primitive.ShapeOfLower.Width = lower.Width;
                primitive.ShapeOfLower.Height = lower.Height;
                primitive.ShapeOfLower.Center = lower.Center;
            }
            else if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                if (!arg.MeasureMoveRectangle(ref upper, p1, p2))
                {
                    return false;
                }
                // The measured upper rectangle's size is written to the lower rectangle. The lower
                // center then shifts by the difference between the measured upper center and the
                // upper center read again after the resize.
                primitive.ShapeOfLower.Width = upper.Width;
                primitive.ShapeOfLower.Height = upper.Height;
                Math.Rectangle upper2 = primitive.ShapeOfUpper;
                Math.Point mpoint = upper.Center - upper2.Center;
                primitive.ShapeOfLower.Center += mpoint;
            }
            else if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfPassLower") || (arg.BasePointLabel.EndsWith("OfPassLower") && arg.MovePointLabel.EndsWith("OfLower")))
            {
                Math.Rectangle lower = primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(lower, ref depth, p1, p2, false))
                {
                    return false;
                }
                // When the moving point is on the lower face, the lower center shifts along Normal
                // by the old straight minus the new one, keeping the pass face fixed. Otherwise
                // the lower face stays and the pass face moves.
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    Math.Point support = Normal * (primitive.StraightOfLower - depth);
                    primitive.ShapeOfLower.Center += support;
                }
                primitive.StraightOfLower = depth;
            }
            else if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfPassUpper") || (arg.BasePointLabel.EndsWith("OfPassUpper") && arg.MovePointLabel.EndsWith("OfUpper")))
            {
                Math.Rectangle upper = primitive.ShapeOfUpper;
                if (!arg.MeasureMoveDepth(upper, ref straight, p1, p2, true))
                {
                    return false;
                }
                // The body shifts only when the pass face is the moving point, along the upper
                // normal by the old straight minus the new one.
                if (arg.MovePointLabel.EndsWith("OfPassUpper"))
                {
                    Math.Point support2 = upper.Normal * (primitive.StraightOfUpper - straight);
                    primitive.ShapeOfLower.Center += support2;
                }
                primitive.StraightOfUpper = straight;
            }
            else if (Calc.IsNearValue(Theta, 90) && ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) || (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower"))))
            {
                if (Math.Point.IsParallel(Vector, arg.Vector))
                {
                    Math.Rectangle upper2 = primitive.ShapeOfUpper;
                    if (!arg.MeasureMoveDepth(upper2, ref length, p1, p2, true))
                    {
                        return false;
                    }
                    // The measured length is reduced to length*(1 - 1/AfterRate) before use.
                    // Example: length 200 with AfterRate 2 becomes 100; AfterRate 1 gives 0.
                    length -= 1.0 / arg.AfterRate * length;
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        Math.Point dimension = Vector * length;
                        primitive.ShapeOfLower.Center += dimension;
                    }
                    primitive.StraightOfUpper += length;
                }
                else if (Math.Point.IsParallel(Normal, arg.Vector))
                {
                    Math.Rectangle lower2 = primitive.ShapeOfLower;
                    if (!arg.MeasureMoveDepth(lower2, ref length, p1, p2, true))
                    {
                        return false;
                    }
                    // Same reduction for the lower straight. A moving point on the lower face
                    // pulls the lower center back along Normal so the upper side stays.
                    length -= 1.0 / arg.AfterRate * length;
                    if (arg.MovePointLabel.EndsWith("OfLower"))
                    {
                        Math.Point vector = Normal * length;
                        primitive.ShapeOfLower.Center -= vector;
                    }
                    primitive.StraightOfLower += length;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns a clone, so changes made through the list do not reach this entity's primitive.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList list = new PrimitiveList();
            list.Add(primitive.Clone());
            return list;
        }
        /// <summary>
        /// Applies a tracker drag by name. arg.Value, doubled when basePointIsCenter is set, goes
        /// through Calc.GetAboveMinimumValue together with the current size to give the new size.
        /// Backup runs on every call, even for names that match no branch.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    double d = arg.Value * 2.0;
                    double height = Calc.GetAboveMinimumValue(false, Height, d);
                    primitive.ShapeOfLower.Height = height;
                }
                else
                {
                    double value = arg.Value;
                    double height = Calc.GetAboveMinimumValue(false, Height, value);
                    if (arg.Name == "TopPointOfLower")
                    {
                        // The center moves by half the size change so the opposite edge stays put.
                        // Example: Height 100 to 140 through TopPointOfLower moves the center 20
                        // along YVector and keeps the bottom edge.
                        Math.Point support = YVector * ((Height - height) * 0.5);
                        primitive.ShapeOfLower.Center -= support;
                    }
                    else
                    {
                        Math.Point support2 = YVector * ((Height - height) * 0.5);
                        primitive.ShapeOfLower.Center += support2;
                    }
                    primitive.ShapeOfLower.Height = height;
                }
            }
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    double d = arg.Value * 2.0;
                    double width = Calc.GetAboveMinimumValue(false, Width, d);
                    primitive.ShapeOfLower.Width = width;
                    // After a symmetric width change the Width setter caps the result at twice
                    // Deflection; that second assignment also rounds and calls Backup again.
                    double result = Deflection * 2.0;
                    if (Width > result)
                    {
                        Width = Deflection * 2.0;
                    }
                }
                else
                {
                    double value = arg.Value;
                    double width = Calc.GetAboveMinimumValue(false, Width, value);
                    double deflect = Deflection;
                    // Right drag: Deflection follows half the width change and the center shifts
                    // with it. Example: Width 100 to 120 takes Deflection from 60 to 70 and moves
                    // the center 10 along Vector.
                    if (arg.Name == "RightPointOfLower")
                    {
                        deflect -= (Width - width) * 0.5;
                        Math.Point support = Vector * ((Width - width) * 0.5);
                        primitive.ShapeOfLower.Center -= support;
                    }
                    else
                    {
                        // Left drag: Deflection changes by half the width change in the opposite
                        // sense, and the width is reduced when Deflection would drop below half of
                        // it. Example: Width 100 to 120 with Deflection 60 gives deflect 50 < 60,
                        // so width 110, Deflection 55, and the center moves 5 against Vector.
                        deflect += (Width - width) * 0.5;
                        double support2 = width * 0.5;
                        if (deflect < support2)
                        {
                            width = support2 + deflect;
                            deflect = width * 0.5;
                        }
                        Math.Point support3 = Vector * ((Width - width) * 0.5);
                        primitive.ShapeOfLower.Center += support3;
                    }
                    primitive.Deflection = deflect;
                    primitive.ShapeOfLower.Width = width;
                }
            }
            else if (arg.Name == "CenterPointOfLower")
            {
                // Lower face drag: a longer straight pushes the lower center back along minus
                // Normal by the growth, keeping the bend where it is.
                double value = arg.Value;
                double straight = Calc.GetAboveMinimumValue(true, StraightOfLower, value);
                Math.Point support = Normal * (straight - StraightOfLower);
                primitive.ShapeOfLower.Center -= support;
                primitive.StraightOfLower = straight;
            }
            else if (arg.Name == "CenterPointOfUpper")
            {
                // Upper face drag changes only the upper straight, so the lower face stays fixed.
                double value = arg.Value;
                double straight = Calc.GetAboveMinimumValue(true, StraightOfUpper, value);
                primitive.StraightOfUpper = straight;
            }
            else if (arg.Name == "Deflection")
            {
                // Deflection drag: rebuilds the tracker's handle point, takes the new radius,
                // restores CenterPoint after the radius change, then moves the body along the
                // tracker axis by the radius change. Example: Width 100, Deflection 60 dragged to
                // 80 moves the lower center 20 units along the axis from the handle toward the old
                // CenterPoint.
                Math.Point supportcenter1 = CenterPoint;
                Math.Point supportcenter2 = (CenterPointOfPassLower - supportcenter1);
                Matrix mat = Matrix.RotationV(-YVector, Theta * 0.5);
                supportcenter2 *= mat;
                Math.Point support = CenterPoint;
                supportcenter2 += support;
                // GetAboveMinimumValue is given 0 as the current value; the half-Width floor is
                // then applied so the radius never falls below half the section width.
                double deflect_value = Calc.GetAboveMinimumValue(false, 0, arg.Value);
                if (deflect_value < Width * 0.5)
                {
                    deflect_value = Width * 0.5;
                }
                Math.Point supportnormalpoint = CenterPoint;
                double value_ = deflect_value - Deflection;
                primitive.Deflection = deflect_value;
                Math.Point supportpoint = CenterPoint;
                Math.Point supportpoint2 = supportnormalpoint - supportpoint;
                primitive.ShapeOfLower.Center += supportpoint2;
                Math.Point supportnormal2 = supportnormalpoint - supportcenter2;
                Math.Point move = supportnormal2.UnitVector() * value_;
                primitive.ShapeOfLower.Center += move;
            }
        }
        /// <summary>
        /// Adds the dragged angle to Theta through its setter, which rounds and calls Backup, then
        /// folds the result back into range. Example: 350 + 30 = 380 loses one full turn and
        /// becomes 20; 10 - 30 = -20 becomes 340; exactly 0 becomes 360.
        /// </summary>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
            Backup();
            if (arg.Name == "CenterPointOfPassUpper")
            {
                double value = arg.Angle;
                Theta += value;
                if (System.Math.Abs(Theta) > 360)
                {
                    // Integer division keeps only whole turns: 380 gives 1 * 360 = 360 to
                    // subtract.
                    double supportvalue = (int)System.Math.Abs(Theta) / 360 * 360;
                    Theta -= supportvalue;
                }
                if (Theta <= 0)
                {
                    Theta += 360;
                }
            }
        }
        /// <summary>
        /// Hidden-line flags stored on the primitive; Backup runs only when the value actually
        /// changes.
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort flags = primitive.HL_Flags;
                return flags;
            }
            set
            {
                if (this.PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags = value;
                }
            }
        }
        /// <summary>
        /// Shading alpha type stored on the primitive, with the same change-only Backup.
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes flags = primitive.ShadingAlphaType;
                return flags;
            }
            set
            {
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
            }
        }
        /// <summary>
        /// Rubber-band stretch. A shape with no bend angle and no straights is left alone.
        /// Otherwise the eight corners are tested against the selection range and turned into
        /// codes, and only a non-empty code list leads to Backup and a change.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            if (Calc.IsNearZero(Theta) && Calc.IsNearZero(StraightOfLower) && Calc.IsNearZero(StraightOfUpper))
                return;

            // The same corner array is passed on, so CubeBendStretch reads the corner positions
            // from before the stretch.
            PointArray solid = GetCubeBendEdgePoints();
            bool[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(solid);
            ValleLia.Tools.Int32Collection stretchType = GetStretchType(cornerFlag);
            
            if (stretchType.Count > 0)
            {
                Backup();
                CubeBendStretch(arg, solid, stretchType);
            }
        }
    }
}
