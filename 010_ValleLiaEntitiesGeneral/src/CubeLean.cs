/*
 * Models a solid that spans a lower rectangle and an upper face. The upper face has its own width
 * and height, is shifted in its plane by two offsets and is separated from the lower face by Depth
 * along the lower face's normal. Each end also has a straight length. All geometry and style live
 * in one wrapped primitive, and every setter compares, calls Backup, then writes. Tracker drags
 * reach ModifyOnAxis, ModifyOnPlane and ModifyRectangleEdge, and box selections reach Stretch,
 * which classifies corners and hands off to per-face routines. Parameters travel as text through
 * GetParameter and SetParameter, and Read and Write persist the primitive, the anchor ID and the
 * beam-number fields.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Entity wrapper around a primitive of the same name. The interface members below all work on
    /// that one primitive. Methods that change geometry call Backup before their first write,
    /// except where noted.
    /// </summary>
    [Serializable]
    public class CubeLean : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis, IModifyOnPlane, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch, IModifyRectangleEdge, IBeamPenetrationAreaTarget, IBeamNumber, IRouteInfomation
    {
        /// <summary>
        /// Holds the lower rectangle, upper sizes, offsets, Depth, straight lengths and every style
        /// value; getters read straight through to it. Copy fills it with primitive.Copy instead of
        /// replacing the reference, so the field set in the constructor stays the same object for
        /// the instance's life.
        /// </summary>
        private ValleLia.Primitives.CubeLean primitive;
        /// <summary>
        /// Selects which of eleven points BasePoint reports and moves: 0 the lower center, 1 the
        /// upper center, 2 their midpoint, 3 to 6 the lower corners and 7 to 10 the upper corners.
        /// The getter treats any other value like 0.
        /// </summary>
        private int arrangeBaseID;
        /// <summary>
        /// Main part of the beam number. It is shown and offered as a parameter only while
        /// EnableBeamNumber is true, but it is stored and copied regardless.
        /// </summary>
        private string beamNumberCode;
        /// <summary>
        /// Secondary part of the beam number; ToolTipIfcName appends it after a hyphen, and only
        /// when the main code is not empty.
        /// </summary>
        private string beamNumberSubCode;
        /// <summary>
        /// Creates a fresh primitive so every instance owns its geometry from the start; Clone
        /// depends on this before it calls Copy.
        /// </summary>
        public CubeLean()
        {
            this.primitive = new ValleLia.Primitives.CubeLean();
        }
        /// <summary>
        /// Adds a beam-number line to the base tooltip only for IFC beams. With code B1 and subcode
        /// 2 the result is the base text, a newline, then B1-2. With only a subcode set, nothing is
        /// added, because the subcode is attached only after a non-empty code.
        /// </summary>
        public override string ToolTipIfcName
        {
            get
            {
                string toolTip = base.ToolTipIfcName;
                if (!this.EnableBeamNumber)
                {
                    return toolTip;
                }
                string beamNumber = "";
                if (!string.IsNullOrEmpty(this.BeamNumberCode))
                {
                    beamNumber = this.BeamNumberCode;
                    if (!string.IsNullOrEmpty(this.BeamNumberSubCode))
                    {
                        beamNumber = string.Concat(beamNumber, "-" + this.BeamNumberSubCode);
                    }
                }
                if (!string.IsNullOrEmpty(beamNumber))
                {
                    toolTip = string.Concat(toolTip, "\n" + beamNumber);
                }
                return toolTip;
            }
        }
        /// <summary>
        /// Normal of the lower rectangle. The depth edits in MeasureMove and ModifyOnAxis shift the
        /// lower center by Normal times a change of Depth, so this is the direction in which Depth
        /// separates the two faces.
        /// </summary>
        public ValleLia.Math.Point Normal
        {
            get
            {
                return this.primitive.ShapeOfLower.Normal;
            }
            set
            {
                // An equal value falls into the empty branch, so assigning the current normal
                // records no backup.
                if (this.primitive.ShapeOfLower.Normal == value)
                {
                }
                else
                {
                    this.Backup();
                    this.primitive.ShapeOfLower.Normal = value;
                }
            }
        }
        /// <summary>
        /// Exposes the lower rectangle's in-plane Y axis. This entity has no setter for it;
        /// heights, OffsetOfYVector and the top and bottom trackers are all measured along it.
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get
            {
                ValleLia.Math.Point yVector = this.primitive.ShapeOfLower.YVector;
                return yVector;
            }
        }
        /// <summary>
        /// In-plane X axis of the lower rectangle. Widths and OffsetOfXVector are measured along
        /// it, and CreateTrackers derives the rotate tracker's angle from it together with Normal.
        /// </summary>
        public ValleLia.Math.Point Vector
        {
            get
            {
                return this.primitive.ShapeOfLower.Vector;
            }
            set
            {
                // Same no-op rule as Normal: an unchanged vector leaves the entity and its backups
                // untouched.
                if (this.primitive.ShapeOfLower.Vector == value)
                {
                }
                else
                {
                    this.Backup();
                    this.primitive.ShapeOfLower.Vector = value;
                }
            }
        }
        /// <summary>
        /// The style properties from here on share one pattern: compare with the primitive's value
        /// and, only on a change, call Backup before writing. Repeating the same assignment
        /// therefore records nothing.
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
        /// <summary>
        /// Changing the style also resets the pitch to that style's default from the application
        /// hatch table, so a custom pitch set earlier is discarded.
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
                    this.Backup();
                    this.primitive.HatchStyle = value;
                    // The pitch is looked up from the style just stored, so the pitch always
                    // matches the new style after this setter runs.
                    float hatchPitch;
                    short hatchStyle = this.primitive.HatchStyle;
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                    this.primitive.HatchPitch = hatchPitch;
                }
            }
        }
        /// <summary>
        /// The primitive stores a style ID, and the type is looked up from it. Setting a type picks
        /// the nearest style ID for that type at the current effective pitch, which is HatchPitch
        /// including its fallback.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short hatchStyle = this.primitive.HatchStyle;
                return ValleLia.Application.HatchStyles.GetHatchStyleType(hatchStyle);
            }
            set
            {
                // When the nearest ID equals the stored one, nothing changes and no backup is
                // made, even if the caller asked for a different type.
                short nearID = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle != nearID)
                {
                    this.Backup();
                    this.primitive.HatchStyle = nearID;
                    short hatchStyle = this.primitive.HatchStyle;
                    // A style ID of 0 or less gets no pitch. A stored pitch of at least 0.1 is
                    // kept, so a custom spacing survives a type change; only an unset pitch is
                    // filled with the style's default.
                    if (hatchStyle > 0 && this.primitive.HatchPitch < 0.1f)
                    {
                        this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
                    }
                }
            }
        }
        /// <summary>
        /// Pitches below 0.1 count as unset: the getter falls back to the current style's default
        /// instead of returning the tiny stored value.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float hatchPitch = this.primitive.HatchPitch;
                if (hatchPitch < 0.1f)
                {
                    hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                }
                return hatchPitch;
            }
            set
            {
                // Values below 0.1 are ignored, like an unchanged value, so an unset pitch cannot
                // be stored through this setter.
                if (this.primitive.HatchPitch != value && !(value < 0.1f))
                {
                    this.Backup();
                    this.primitive.HatchPitch = value;
                    // HatchStyleType here still reads the old style ID, while HatchPitch already
                    // returns the new value. The style is therefore re-matched to the new pitch
                    // within the same type.
                    this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                }
            }
        }
        /// <summary>
        /// A stored 0 reads as 1, and assigning 0 is ignored, so this property never reports a
        /// width of 0.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = this.primitive.HatchWidth;
                if (hatchWidth == 0)
                {
                    return 1;
                }
                return hatchWidth;
            }
            set
            {
                if (this.primitive.HatchWidth != value && value != 0)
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
                return this.primitive.Paint;
            }
            set
            {
                if (this.primitive.Paint != value)
                {
                    this.Backup();
                    this.primitive.Paint = value;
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
        /// <summary>
        /// Whether a base floor applies follows IsModel, not a stored flag of this entity.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return this.IsModel;
            }
        }
        /// <summary>
        /// The six HideShapeOf flags map one to one onto primitive flags; each setter compares
        /// through its own getter before it backs up.
        /// </summary>
        public bool HideShapeOfLower
        {
            get
            {
                return this.primitive.HideShapeOfLower;
            }
            set
            {
                if (this.HideShapeOfLower != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfLower = value;
                }
            }
        }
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
        public bool HideShapeOfFront
        {
            get
            {
                return this.primitive.HideShapeOfFront;
            }
            set
            {
                if (this.HideShapeOfFront != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfFront = value;
                }
            }
        }
        public bool HideShapeOfBack
        {
            get
            {
                return this.primitive.HideShapeOfBack;
            }
            set
            {
                if (this.HideShapeOfBack != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfBack = value;
                }
            }
        }
        public bool HideShapeOfLeft
        {
            get
            {
                return this.primitive.HideShapeOfLeft;
            }
            set
            {
                if (this.HideShapeOfLeft != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfLeft = value;
                }
            }
        }
        public bool HideShapeOfRight
        {
            get
            {
                return this.primitive.HideShapeOfRight;
            }
            set
            {
                if (this.HideShapeOfRight != value)
                {
                    this.Backup();
                    this.primitive.HideShapeOfRight = value;
                }
            }
        }
        /// <summary>
        /// One flag drives two primitive flags. The getter reads only the lower pass edge flag,
        /// while the setter writes both the lower and the upper one, so after any assignment
        /// through here the two agree.
        /// </summary>
        public bool HideStraightPartRidgeLine
        {
            get
            {
                return this.primitive.HideEdgeLineOfPassLower;
            }
            set
            {
                if (this.HideStraightPartRidgeLine != value)
                {
                    this.Backup();
                    this.primitive.HideEdgeLineOfPassLower = value;
                    this.primitive.HideEdgeLineOfPassUpper = value;
                }
            }
        }
        /// <summary>
        /// Dimension setters round with RoundEntity before comparing, so a value that rounds to the
        /// current one is a no-op. They capture BasePoint before the change and restore it
        /// afterwards, keeping the anchor chosen by ArrangeBaseID fixed while the solid resizes
        /// around it.
        /// </summary>
        public double WidthOfUpper
        {
            get
            {
                return this.primitive.WidthOfUpper;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.WidthOfUpper != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.WidthOfUpper = value;
                    // Restoring goes through the BasePoint setter, which only ever moves the lower
                    // center. With ArrangeBaseID 0 the anchor is the lower center, which a change
                    // of upper width does not move, so the setter returns at once.
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Width of the lower rectangle itself. It is independent of WidthOfUpper, so the two faces
        /// may differ in size.
        /// </summary>
        public double WidthOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Width;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Width != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.ShapeOfLower.Width = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Height of the upper face, measured along YVector like HeightOfLower; it follows the same
        /// round, compare and re-anchor pattern.
        /// </summary>
        public double HeightOfUpper
        {
            get
            {
                return this.primitive.HeightOfUpper;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.HeightOfUpper != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.HeightOfUpper = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Height of the lower rectangle; the re-anchoring matters here when the anchor is a lower
        /// corner, which moves as the height changes.
        /// </summary>
        public double HeightOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Height;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Height != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.ShapeOfLower.Height = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Separation of the faces along Normal. Because BasePoint is restored, an upper anchor
        /// (IDs 1 and 7 to 10) makes a depth change shift the lower face instead of the upper one.
        /// </summary>
        public double Depth
        {
            get
            {
                return this.primitive.Depth;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.Depth != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.Depth = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Shift of the upper face along YVector. The setter keeps BasePoint fixed, so with the
        /// default lower-center anchor only the upper face moves, while with an upper anchor the
        /// lower face moves the opposite way.
        /// </summary>
        public double OffsetOfYVector
        {
            get
            {
                return this.primitive.OffsetOfYVector;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                // Compared through the getter after rounding, so a value such as 2.0000001 that
                // rounds to the stored 2 does nothing.
                if (this.OffsetOfYVector != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.OffsetOfYVector = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Shift of the upper face along Vector, handled exactly like OffsetOfYVector.
        /// </summary>
        public double OffsetOfXVector
        {
            get
            {
                return this.primitive.OffsetOfXVector;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.OffsetOfXVector != value)
                {
                    this.Backup();
                    ValleLia.Math.Point basePoint = this.BasePoint;
                    this.primitive.OffsetOfXVector = value;
                    this.BasePoint = basePoint;
                }
            }
        }
        /// <summary>
        /// Angle in degrees from atan(Depth / hypot(OffsetOfXVector, OffsetOfYVector)). Offsets 3
        /// and 4 give 5; with Depth 5 that is atan(1), which is 45 degrees. With both offsets 0 and
        /// a positive Depth, the division gives infinity and the result is 90 degrees. It has no
        /// setter, so SetParameter cannot change it.
        /// </summary>
        public double LeanAngle
        {
            get
            {
                double offsetY = this.primitive.OffsetOfYVector;
                double offsetX = this.primitive.OffsetOfXVector;
                double offset = System.Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
                double angle = System.Math.Atan(this.Depth / offset);
                return ValleLia.Math.Angle.ToDegree(angle);
            }
        }
        /// <summary>
        /// Straight lengths are rounded, but unlike the size setters they do not re-anchor
        /// BasePoint. CheckParameters requires each to be non-negative and their sum to be no more
        /// than Depth.
        /// </summary>
        public double StraightOfLower
        {
            get
            {
                return this.primitive.StraightOfLower;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.StraightOfLower != value)
                {
                    this.Backup();
                    this.primitive.StraightOfLower = value;
                }
            }
        }
        /// <summary>
        /// Upper straight length; Convert05000100 trims this one first when the two lengths
        /// together exceed Depth.
        /// </summary>
        public double StraightOfUpper
        {
            get
            {
                return this.primitive.StraightOfUpper;
            }
            set
            {
                value = ValleLia.Math.Calc.RoundEntity(value);
                if (this.primitive.StraightOfUpper != value)
                {
                    this.Backup();
                    this.primitive.StraightOfUpper = value;
                }
            }
        }
        /// <summary>
        /// Only entities classified as IFC beams take part in beam penetration areas; the member is
        /// virtual, so subclasses can change this.
        /// </summary>
        public virtual bool IsBeamPenetrationAreaTarget
        {
            get
            {
                return this.IsIfcBeam();
            }
        }
        /// <summary>
        /// True for IFC beams and IFC columns alike.
        /// </summary>
        public virtual bool IsBeamAndPillar
        {
            get
            {
                return this.IsIfcBeam() || this.IsIfcColumn();
            }
        }
        /// <summary>
        /// Controls the beam-number tooltip line and whether the beam-number names are listed in
        /// GetParameterNamesOfParameterLink and GetPropertyIDs.
        /// </summary>
        public virtual bool EnableBeamNumber
        {
            get
            {
                return this.IsIfcBeam();
            }
        }
        /// <summary>
        /// Null and empty count as the same value, so switching between them records no backup; any
        /// other change backs up first.
        /// </summary>
        public virtual string BeamNumberCode
        {
            get
            {
                return this.beamNumberCode;
            }
            set
            {
                if (string.IsNullOrEmpty(this.beamNumberCode) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                if (this.beamNumberCode == value)
                {
                    return;
                }
                this.Backup();
                this.beamNumberCode = value;
            }
        }
        /// <summary>
        /// Same null-versus-empty rule as BeamNumberCode.
        /// </summary>
        public virtual string BeamNumberSubCode
        {
            get
            {
                return this.beamNumberSubCode;
            }
            set
            {
                if (string.IsNullOrEmpty(this.beamNumberSubCode) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                if (this.beamNumberSubCode == value)
                {
                    return;
                }
                this.Backup();
                this.beamNumberSubCode = value;
            }
        }
        /// <summary>
        /// Changing the ID only re-selects the anchor. The geometry stays where it is, and
        /// BasePoint reports a different point afterwards.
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
        /// Reports the anchor selected by ArrangeBaseID. Trackers for move and rotate, route
        /// information and the base-point clip test all use this point.
        /// </summary>
        public override ValleLia.Math.Point BasePoint
        {
            get
            {
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        return this.CenterPointOfLower;
                    case 1:
                        return this.CenterPointOfUpper;
                    case 2:
                        // ID 2 is the midpoint of the two face centers, the same point CenterPoint
                        // returns.
                        return (this.CenterPointOfLower + this.CenterPointOfUpper) / 2d;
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
                    default:
                        return this.CenterPointOfLower;
                }
            }
            // Every case moves only the lower center: the anchor's current offset from the lower
            // center is subtracted from the target. For ID 1, with the upper center 100 above the
            // lower center, a target of (5, 5, 100) places the lower center at (5, 5, 0).
            set
            {
                // Exact equality avoids a backup when the dimension setters restore an unchanged
                // anchor.
                if (this.BasePoint == value)
                {
                    return;
                }
                this.Backup();
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        this.primitive.ShapeOfLower.Center = value;
                        break;
                    case 1:
                        this.primitive.ShapeOfLower.Center = value - (this.CenterPointOfUpper - this.CenterPointOfLower);
                        break;
                    case 2:
                        // Half the vector from the lower to the upper center is the midpoint's
                        // offset, matching the getter's case 2.
                        this.primitive.ShapeOfLower.Center = value - (this.CenterPointOfUpper - this.CenterPointOfLower) / 2d;
                        break;
                    case 3:
                        this.primitive.ShapeOfLower.Center = value - (this.LeftTopPointOfLower - this.CenterPointOfLower);
                        break;
                    case 4:
                        this.primitive.ShapeOfLower.Center = value - (this.RightTopPointOfLower - this.CenterPointOfLower);
                        break;
                    case 5:
                        this.primitive.ShapeOfLower.Center = value - (this.LeftBottomPointOfLower - this.CenterPointOfLower);
                        break;
                    case 6:
                        this.primitive.ShapeOfLower.Center = value - (this.RightBottomPointOfLower - this.CenterPointOfLower);
                        break;
                    case 7:
                        this.primitive.ShapeOfLower.Center = value - (this.LeftTopPointOfUpper - this.CenterPointOfLower);
                        break;
                    case 8:
                        this.primitive.ShapeOfLower.Center = value - (this.RightTopPointOfUpper - this.CenterPointOfLower);
                        break;
                    case 9:
                        this.primitive.ShapeOfLower.Center = value - (this.LeftBottomPointOfUpper - this.CenterPointOfLower);
                        break;
                    case 10:
                        this.primitive.ShapeOfLower.Center = value - (this.RightBottomPointOfUpper - this.CenterPointOfLower);
                        break;
                }
            }
        }
        /// <summary>
        /// Average of the lower and upper face centers, computed from the primitive directly rather
        /// than through BasePoint.
        /// </summary>
        public ValleLia.Math.Point CenterPoint
        {
            get
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                return (this.primitive.ShapeOfLower.Center + shapeOfUpper.Center) / 2d;
            }
        }
        /// <summary>
        /// get_Edge indices name the corners as 0 right-top, 1 left-top, 2 left-bottom and 3
        /// right-bottom. The upper and pass rectangles, get_MiddlePoint and the eight stretch
        /// points use the same order.
        /// </summary>
        public ValleLia.Math.Point LeftBottomPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(2);
            }
        }
        public ValleLia.Math.Point LeftTopPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(1);
            }
        }
        public ValleLia.Math.Point RightBottomPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(3);
            }
        }
        public ValleLia.Math.Point RightTopPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.get_Edge(0);
            }
        }
        /// <summary>
        /// Center of the lower rectangle, which is the point the BasePoint setter actually moves.
        /// </summary>
        public ValleLia.Math.Point CenterPointOfLower
        {
            get
            {
                return this.primitive.ShapeOfLower.Center;
            }
            set
            {
                // Compares with IsNear instead of exact equality, so moves too small to matter
                // record nothing.
                ValleLia.Math.Point centerPoint = this.CenterPointOfLower;
                if (centerPoint.IsNear(value))
                {
                    return;
                }
                this.Backup();
                // The move is routed through BasePoint, which shifts the lower center by the same
                // vector whatever ArrangeBaseID is; ModifyRectangleEdge relies on this.
                ValleLia.Math.Point moveVector = value - this.CenterPointOfLower;
                this.BasePoint = this.BasePoint + moveVector;
            }
        }
        /// <summary>
        /// Side midpoints come from get_EdgeLine, with 1 as left, 3 as right, 2 as bottom and 0 as
        /// top.
        /// </summary>
        public ValleLia.Math.Point LeftPointOfLower
        {
            get
            {
                ValleLia.Math.Line edgeLine = this.primitive.ShapeOfLower.get_EdgeLine(1);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point RightPointOfLower
        {
            get
            {
                ValleLia.Math.Line edgeLine = this.primitive.ShapeOfLower.get_EdgeLine(3);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point BottomPointOfLower
        {
            get
            {
                ValleLia.Math.Line edgeLine = this.primitive.ShapeOfLower.get_EdgeLine(2);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point TopPointOfLower
        {
            get
            {
                ValleLia.Math.Line edgeLine = this.primitive.ShapeOfLower.get_EdgeLine(0);
                return edgeLine.Middle;
            }
        }
        /// <summary>
        /// Upper-face points copy ShapeOfUpper into a local, as the primitive hands the rectangle
        /// out through a property instead of a field here.
        /// </summary>
        public ValleLia.Math.Point LeftPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                ValleLia.Math.Line edgeLine = shape.get_EdgeLine(1);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point RightPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                ValleLia.Math.Line edgeLine = shape.get_EdgeLine(3);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point BottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                ValleLia.Math.Line edgeLine = shape.get_EdgeLine(2);
                return edgeLine.Middle;
            }
        }
        public ValleLia.Math.Point TopPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                ValleLia.Math.Line edgeLine = shape.get_EdgeLine(0);
                return edgeLine.Middle;
            }
        }
        /// <summary>
        /// Upper face center; the CenterPointOfUpper trackers and ModifyOnPlane address the offsets
        /// through this point's name.
        /// </summary>
        public ValleLia.Math.Point CenterPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                return shape.Center;
            }
        }
        public ValleLia.Math.Point LeftBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                return shape.get_Edge(2);
            }
        }
        public ValleLia.Math.Point LeftTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                return shape.get_Edge(1);
            }
        }
        public ValleLia.Math.Point RightBottomPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                return shape.get_Edge(3);
            }
        }
        public ValleLia.Math.Point RightTopPointOfUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                return shape.get_Edge(0);
            }
        }
        /// <summary>
        /// Points of the primitive's lower pass rectangle. CreateSearchPoints offers them only when
        /// StraightOfLower is non-zero.
        /// </summary>
        public ValleLia.Math.Point CenterPointOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassLower;
                return shape.Center;
            }
        }
        public ValleLia.Math.Point LeftBottomPointOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassLower;
                return shape.get_Edge(2);
            }
        }
        public ValleLia.Math.Point LeftTopPointOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassLower;
                return shape.get_Edge(1);
            }
        }
        public ValleLia.Math.Point RightBottomPointOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassLower;
                return shape.get_Edge(3);
            }
        }
        public ValleLia.Math.Point RightTopPointOfPassLower
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassLower;
                return shape.get_Edge(0);
            }
        }
        /// <summary>
        /// Points of the upper pass rectangle, offered as snaps only when StraightOfUpper is
        /// non-zero.
        /// </summary>
        public ValleLia.Math.Point CenterPointOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassUpper;
                return shape.Center;
            }
        }
        public ValleLia.Math.Point LeftBottomPointOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassUpper;
                return shape.get_Edge(2);
            }
        }
        public ValleLia.Math.Point LeftTopPointOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassUpper;
                return shape.get_Edge(1);
            }
        }
        public ValleLia.Math.Point RightBottomPointOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassUpper;
                return shape.get_Edge(3);
            }
        }
        public ValleLia.Math.Point RightTopPointOfPassUpper
        {
            get
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfPassUpper;
                return shape.get_Edge(0);
            }
        }
        /// <summary>
        /// Midpoint of the vertical edge at a corner index, the average of the lower and upper
        /// corners with that index, so index 0 gives the middle of the right-top edge. GetParameter
        /// passes the index parsed from MiddlePoint(n).
        /// </summary>
        public ValleLia.Math.Point get_MiddlePoint(int index)
        {
            ValleLia.Math.Point lowerEdge = this.primitive.ShapeOfLower.get_Edge(index);
            ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
            return (shapeOfUpper.get_Edge(index) + lowerEdge) / 2d;
        }
        /// <summary>
        /// Each OnLine getter passes two corners to Line.Lerp with the given interpolater. Top
        /// edges run right to left, left edges top to bottom, bottom edges left to right and right
        /// edges bottom to top, the same direction as the search lines of the same name.
        /// </summary>
        public ValleLia.Math.Point get_OnLineTopOfLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightTopPointOfLower, this.LeftTopPointOfLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineLeftOfLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftBottomPointOfLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineBottomOfLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftBottomPointOfLower, this.RightBottomPointOfLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineRightOfLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightBottomPointOfLower, this.RightTopPointOfLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineTopOfUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightTopPointOfUpper, this.LeftTopPointOfUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineRightOfUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightBottomPointOfUpper, this.RightTopPointOfUpper, interpolater);
        }
        /// <summary>
        /// Pass-rectangle variants of the same edge interpolation, in the same corner order as the
        /// lower and upper faces.
        /// </summary>
        public ValleLia.Math.Point get_OnLineTopOfPassLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightTopPointOfPassLower, this.LeftTopPointOfPassLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineLeftOfPassLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftTopPointOfPassLower, this.LeftBottomPointOfPassLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineBottomOfPassLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftBottomPointOfPassLower, this.RightBottomPointOfPassLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineRightOfPassLowerPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightBottomPointOfPassLower, this.RightTopPointOfPassLower, interpolater);
        }
        public ValleLia.Math.Point get_OnLineTopOfPassUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightTopPointOfPassUpper, this.LeftTopPointOfPassUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineLeftOfPassUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftTopPointOfPassUpper, this.LeftBottomPointOfPassUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineBottomOfPassUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftBottomPointOfPassUpper, this.RightBottomPointOfPassUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineRightOfPassUpperPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightBottomPointOfPassUpper, this.RightTopPointOfPassUpper, interpolater);
        }
        /// <summary>
        /// Vertical edges interpolate from the lower corner to the upper corner with the same
        /// index.
        /// </summary>
        public ValleLia.Math.Point get_OnLineLeftBottomPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineLeftTopPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.LeftTopPointOfLower, this.LeftTopPointOfUpper, interpolater);
        }
        public ValleLia.Math.Point get_OnLineRightBottomPoint(double interpolater)
        {
            return ValleLia.Math.Line.Lerp(this.RightBottomPointOfLower, this.RightBottomPointOfUpper, interpolater);
        }
        /// <summary>
        /// The right-top vertical edge is exposed as an indexer, named OnLineRightTopPoint in
        /// metadata through IndexerName; GetParameter reaches it as this[interpolater].
        /// </summary>
        [IndexerName("OnLineRightTopPoint")]
        public ValleLia.Math.Point this[double interpolater]
        {
            get
            {
                return ValleLia.Math.Line.Lerp(this.RightTopPointOfLower, this.RightTopPointOfUpper, interpolater);
            }
        }
        /// <summary>
        /// Returns eight points in a fixed order, lower corners 0 to 3 then upper corners 4 to 7,
        /// each group in get_Edge order. GetStretchType depends on this index layout.
        /// </summary>
        private ValleLia.Math.PointArray GetCubeLeanEdgePoints()
        {
            ValleLia.Math.PointArray edgePoints = new ValleLia.Math.PointArray();
            for (int i = 0; i < 4; i++)
            {
                edgePoints.Add(this.primitive.ShapeOfLower.get_Edge(i));
            }
            for (int i = 0; i < 4; i++)
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                edgePoints.Add(shapeOfUpper.get_Edge(i));
            }
            return edgePoints;
        }
        /// <summary>
        /// Turns inside flags for the eight corners into stretch types: 0 to 3 move the lower top,
        /// left, bottom and right sides, 4 to 7 the same upper sides, 8 the lower face and 9 the
        /// upper face along the normal. It also sets axisStretch, which decides later which face is
        /// resized. An array of fewer than eight flags gives an empty list, so Stretch does
        /// nothing.
        /// </summary>
        private ValleLia.Tools.Int32Collection GetStretchType(bool[] cornerFlag, ref CubeLean.AxisStretch axisStretch)
        {
            ValleLia.Tools.Int32Collection stretchTypes = new ValleLia.Tools.Int32Collection();
            if (cornerFlag.Length < 8)
            {
                return stretchTypes;
            }
            // Counts the selected corners; the count decides between whole-face handling and edge
            // handling.
            int insideCount = 0;
            for (int i = 0; i < cornerFlag.Length; i++)
            {
                if (cornerFlag[i])
                {
                    insideCount++;
                }
            }
            // With four or more corners inside, a fully selected face counts as a whole. If both
            // faces are inside, types 8 and 9 are both added and axisStretch ends as Upper because
            // that check runs second. Four scattered corners meet neither test and rely only on
            // the side loops below.
            if (insideCount > 3)
            {
                if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
                {
                    stretchTypes.Add(8);
                    axisStretch = CubeLean.AxisStretch.Lower;
                }
                if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
                {
                    stretchTypes.Add(9);
                    axisStretch = CubeLean.AxisStretch.Upper;
                }
            }
            else
            {
                // With three or fewer, a selected vertical edge (lower corner i with upper corner
                // i + 4) marks both adjacent sides on both faces. Corners 0 and 4, the right-top
                // edge, give 0, 3, 4 and 7: top and right, lower and upper.
                if (cornerFlag[0] && cornerFlag[4])
                {
                    stretchTypes.Add(0);
                    stretchTypes.Add(3);
                    stretchTypes.Add(4);
                    stretchTypes.Add(7);
                }
                if (cornerFlag[1] && cornerFlag[5])
                {
                    stretchTypes.Add(0);
                    stretchTypes.Add(1);
                    stretchTypes.Add(4);
                    stretchTypes.Add(5);
                }
                if (cornerFlag[2] && cornerFlag[6])
                {
                    stretchTypes.Add(2);
                    stretchTypes.Add(1);
                    stretchTypes.Add(6);
                    stretchTypes.Add(5);
                }
                if (cornerFlag[3] && cornerFlag[7])
                {
                    stretchTypes.Add(2);
                    stretchTypes.Add(3);
                    stretchTypes.Add(6);
                    stretchTypes.Add(7);
                }
            }
            // A lower side whose two corners are both inside is added if it is not already there;
            // corners i and (i + 1) mod 4 bound side i. Selecting only corners 0 and 1 gives the
            // list {0} with axisStretch still None.
            for (int i = 0; i < 4; i++)
            {
                if (cornerFlag[i] && cornerFlag[(i + 1) % 4] && !stretchTypes.Contains(i))
                {
                    stretchTypes.Add(i);
                    // A whole upper face plus a lower side becomes Upper_LwEdge, which later lets
                    // LowerSideStretch resize the lower face as well.
                    if (axisStretch == CubeLean.AxisStretch.Upper)
                    {
                        axisStretch = CubeLean.AxisStretch.Upper_LwEdge;
                    }
                }
            }
            for (int i = 4; i < 8; i++)
            {
                // Upper corners wrap from 7 back to 4, so corners 7 and 4 bound side 7, the upper
                // right side.
                int next = i == 7 ? 4 : i + 1;
                if (cornerFlag[i] && cornerFlag[next] && !stretchTypes.Contains(i))
                {
                    stretchTypes.Add(i);
                    // The mirror case: a whole lower face plus an upper side becomes Lower_UpEdge.
                    if (axisStretch == CubeLean.AxisStretch.Lower)
                    {
                        axisStretch = CubeLean.AxisStretch.Lower_UpEdge;
                    }
                }
            }
            return stretchTypes;
        }
        /// <summary>
        /// Sums one direction per group: lower sides into slot 0, upper sides into slot 1 and face
        /// moves into slot 2. Each group uses its own rectangle's axes: top +YVector, left -Vector,
        /// bottom -YVector, right +Vector. Selecting top and right together gives YVector plus
        /// Vector, which is then normalised into a diagonal.
        /// </summary>
        private void CubeLeanStretch(StretchArg arg, CubeLean.AxisStretch axisStretch, ValleLia.Tools.Int32Collection stretchTypes)
        {
            ValleLia.Math.Point[] moveVectors = new ValleLia.Math.Point[3];
            moveVectors[0] = ValleLia.Math.Point.Empty;
            if (stretchTypes.Contains(0))
            {
                moveVectors[0] += this.primitive.ShapeOfLower.YVector;
            }
            if (stretchTypes.Contains(1))
            {
                moveVectors[0] -= this.primitive.ShapeOfLower.Vector;
            }
            if (stretchTypes.Contains(2))
            {
                moveVectors[0] -= this.primitive.ShapeOfLower.YVector;
            }
            if (stretchTypes.Contains(3))
            {
                moveVectors[0] += this.primitive.ShapeOfLower.Vector;
            }
            if (stretchTypes.Contains(4))
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                moveVectors[1] += shapeOfUpper.YVector;
            }
            if (stretchTypes.Contains(5))
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                moveVectors[1] -= shapeOfUpper.Vector;
            }
            if (stretchTypes.Contains(6))
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                moveVectors[1] -= shapeOfUpper.YVector;
            }
            if (stretchTypes.Contains(7))
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                moveVectors[1] += shapeOfUpper.Vector;
            }
            if (stretchTypes.Contains(8))
            {
                moveVectors[2] -= this.primitive.ShapeOfLower.Normal;
            }
            if (stretchTypes.Contains(9))
            {
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                moveVectors[2] += shapeOfUpper.Normal;
            }
            // Lower sides run first, and a deletion there ends the method at once. The depth pass
            // runs only if the upper pass has not reported a deletion.
            bool continued = true;
            if (stretchTypes.Contains(0) || stretchTypes.Contains(1) || stretchTypes.Contains(2) || stretchTypes.Contains(3))
            {
                continued = this.LowerSideStretch(arg, axisStretch, moveVectors[0].UnitVector());
                if (!continued)
                {
                    return;
                }
            }
            if (stretchTypes.Contains(4) || stretchTypes.Contains(5) || stretchTypes.Contains(6) || stretchTypes.Contains(7))
            {
                continued = this.UpperSideStretch(arg, axisStretch, moveVectors[1].UnitVector());
            }
            if (continued && (stretchTypes.Contains(8) || stretchTypes.Contains(9)))
            {
                this.CenterStretch(arg, axisStretch, moveVectors[2].UnitVector());
            }
        }
        /// <summary>
        /// Resizes the lower face for a drag along moveVector and returns false once it has deleted
        /// the entity. The stretch amount is split into width and height parts along the lower
        /// axes.
        /// </summary>
        private bool LowerSideStretch(StretchArg arg, CubeLean.AxisStretch axisStretch, ValleLia.Math.Point moveVector)
        {
            double stretchValue = arg.GetStretchValue(moveVector);
            double widthValue = moveVector.ComponentsOfVector(this.primitive.ShapeOfLower.Vector) * stretchValue;
            double heightValue = moveVector.ComponentsOfVector(this.primitive.ShapeOfLower.YVector) * stretchValue;
            double valvavanOfVector = ValleLia.Math.Point.Valvavan(moveVector, this.primitive.ShapeOfLower.Vector);
            double valvavanOfYVector = ValleLia.Math.Point.Valvavan(moveVector, this.primitive.ShapeOfLower.YVector);
            // ComponentsOfVector gives a length, so the sign comes from the valvavan product. Dragging
            // toward -Vector must still widen the face when the drag points outward.
            if (valvavanOfVector < 0d)
            {
                widthValue = -widthValue;
            }
            if (valvavanOfYVector < 0d)
            {
                heightValue = -heightValue;
            }
            // Deletion is considered only in a plain side stretch: when the lower size would fall
            // below 0.01 while the matching upper size is exactly 0.01, the entity deletes itself
            // and the caller stops.
            if (axisStretch == CubeLean.AxisStretch.None)
            {
                if (this.primitive.ShapeOfLower.Height + heightValue < 0.01 && this.HeightOfUpper == 0.01)
                {
                    this.Delete();
                    return false;
                }
                if (this.primitive.ShapeOfLower.Width + widthValue < 0.01 && this.WidthOfUpper == 0.01)
                {
                    this.Delete();
                    return false;
                }
            }
            // GetAboveMinimumValue applies the change to the current size with a lower bound, and
            // the result is rounded. The offsets are half of the shrink: growing from 10 to 12
            // gives (10 - 12) * 0.5 = -1.
            double height = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.primitive.ShapeOfLower.Height, heightValue);
            double width = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.primitive.ShapeOfLower.Width, widthValue);
            width = ValleLia.Math.Calc.Round(width);
            height = ValleLia.Math.Calc.Round(height);
            double offsetX = (this.primitive.ShapeOfLower.Width - width) * 0.5;
            double offsetY = (this.primitive.ShapeOfLower.Height - height) * 0.5;
            // A plain stretch or Upper_LwEdge resizes the lower face. For Lower and Lower_UpEdge
            // the size is left as it is, but the center and offsets below are still adjusted.
            if (axisStretch == CubeLean.AxisStretch.None || axisStretch == CubeLean.AxisStretch.Upper_LwEdge)
            {
                this.primitive.ShapeOfLower.Width = width;
                this.primitive.ShapeOfLower.Height = height;
            }
            ValleLia.Math.Point centerMove = ValleLia.Math.Point.Empty;
            // The offsets take the same sign flips as the width and height parts, so a drag
            // against an axis moves the center the other way.
            if (valvavanOfVector < 0d)
            {
                offsetX = -offsetX;
            }
            if (valvavanOfYVector < 0d)
            {
                offsetY = -offsetY;
            }
            // The center move is built on the upper face's axes, negated and rounded, then the
            // offsets grow by the rounded half shrink. In the 10 to 12 case with no flip, the
            // lower center moves +1 along Vector and OffsetOfXVector drops by 1.
            ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
            centerMove += shapeOfUpper.Vector * offsetX;
            shapeOfUpper = this.primitive.ShapeOfUpper;
            centerMove += shapeOfUpper.YVector * offsetY;
            centerMove = -centerMove;
            centerMove.Round();
            this.primitive.ShapeOfLower.Center += centerMove;
            offsetX = ValleLia.Math.Calc.Round(offsetX);
            offsetY = ValleLia.Math.Calc.Round(offsetY);
            this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + offsetX;
            this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + offsetY;
            return true;
        }
        /// <summary>
        /// Same width and height split as the lower routine, but the upper face has no center of
        /// its own to move, so its placement shifts only through the offsets. Here the offsets are
        /// flipped when the valvavan value is positive: growing 10 to 12 gives -1, which becomes
        /// +1.
        /// </summary>
        private bool UpperSideStretch(StretchArg arg, CubeLean.AxisStretch axisStretch, ValleLia.Math.Point moveVector)
        {
            double stretchValue = arg.GetStretchValue(moveVector);
            ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
            double widthValue = moveVector.ComponentsOfVector(shapeOfUpper.Vector) * stretchValue;
            double heightValue = moveVector.ComponentsOfVector(shapeOfUpper.YVector) * stretchValue;
            double valvavanOfVector = ValleLia.Math.Point.Valvavan(moveVector, shapeOfUpper.Vector);
            double valvavanOfYVector = ValleLia.Math.Point.Valvavan(moveVector, shapeOfUpper.YVector);
            if (valvavanOfVector < 0d)
            {
                widthValue = -widthValue;
            }
            if (valvavanOfYVector < 0d)
            {
                heightValue = -heightValue;
            }
            // Deletion mirrors the lower routine: an upper size falling below 0.01 while the lower
            // one is exactly 0.01.
            if (axisStretch == CubeLean.AxisStretch.None)
            {
                if (this.HeightOfUpper + heightValue < 0.01 && this.primitive.ShapeOfLower.Height == 0.01)
                {
                    this.Delete();
                    return false;
                }
                if (this.WidthOfUpper + widthValue < 0.01 && this.primitive.ShapeOfLower.Width == 0.01)
                {
                    this.Delete();
                    return false;
                }
            }
            double height = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.primitive.HeightOfUpper, heightValue);
            double width = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.primitive.WidthOfUpper, widthValue);
            width = ValleLia.Math.Calc.Round(width);
            height = ValleLia.Math.Calc.Round(height);
            double offsetX = (this.primitive.WidthOfUpper - width) * 0.5;
            double offsetY = (this.primitive.HeightOfUpper - height) * 0.5;
            // Resizes only in a plain stretch or when the whole lower face is also selected
            // (Lower_UpEdge); for Upper and Upper_LwEdge only the offsets change.
            if (axisStretch == CubeLean.AxisStretch.None || axisStretch == CubeLean.AxisStretch.Lower_UpEdge)
            {
                this.primitive.WidthOfUpper = width;
                this.primitive.HeightOfUpper = height;
            }
            if (valvavanOfVector > 0d)
            {
                offsetX = -offsetX;
            }
            if (valvavanOfYVector > 0d)
            {
                offsetY = -offsetY;
            }
            offsetX = ValleLia.Math.Calc.Round(offsetX);
            offsetY = ValleLia.Math.Calc.Round(offsetY);
            this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + offsetX;
            this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + offsetY;
            return true;
        }
        /// <summary>
        /// Moves a whole face along the normal. Depth grows by the component of arg.MoveVector
        /// along moveVector, and the drag's parts along the lower axes become offset changes. A
        /// result below 0.01 deletes the entity and returns false; CubeLeanStretch ignores that
        /// value because this is its last step.
        /// </summary>
        private bool CenterStretch(StretchArg arg, CubeLean.AxisStretch axisStretch, ValleLia.Math.Point moveVector)
        {
            double depthValue = arg.MoveVector.ComponentsOfVector(moveVector);
            double offsetX = arg.MoveVector.ComponentsOfVector(this.primitive.ShapeOfLower.Vector);
            double offsetY = arg.MoveVector.ComponentsOfVector(this.primitive.ShapeOfLower.YVector);
            // Depth 100 with a drag component of 20 gives 120, which is then rounded and stored.
            double depth = this.Depth + depthValue;
            if (depth < 0.01)
            {
                this.Delete();
                return false;
            }
            depth = ValleLia.Math.Calc.Round(depth);
            this.primitive.Depth = depth;
            offsetX = ValleLia.Math.Calc.Round(offsetX);
            offsetY = ValleLia.Math.Calc.Round(offsetY);
            // When the lower face is the one moved, its center follows the full drag and the
            // offsets are reduced by the in-plane parts it gained. Otherwise only the offsets
            // grow: a drag with 5 along Vector raises OffsetOfXVector by 5.
            if (axisStretch == CubeLean.AxisStretch.Lower || axisStretch == CubeLean.AxisStretch.Lower_UpEdge)
            {
                this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector - offsetX;
                this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector - offsetY;
                this.primitive.ShapeOfLower.Center += arg.MoveVector;
            }
            else
            {
                this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + offsetX;
                this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + offsetY;
            }
            return true;
        }
        /// <summary>
        /// Box used for beam penetration areas, taken from the primitive and shifted by
        /// ExternalBasePoint for external entities, as IsNearShape also does.
        /// </summary>
        public virtual ValleLia.Math.Box GetBeamPenetrationAreaBaseBox()
        {
            ValleLia.Math.Box box = this.primitive.GetBeamBox();
            if (this.IsExternal)
            {
                box += this.ExternalBasePoint;
            }
            return box;
        }
        /// <summary>
        /// Brings stored straight lengths within the rules CheckParameters enforces: negative
        /// lengths become 0, and a sum exceeding Depth is trimmed from the upper length first. It
        /// uses the public setters, so every change is rounded and backed up.
        /// </summary>
        public void Convert05000100()
        {
            if (this.StraightOfLower < 0d)
            {
                this.StraightOfLower = 0d;
            }
            if (this.StraightOfUpper < 0d)
            {
                this.StraightOfUpper = 0d;
            }
            if (this.StraightOfLower + this.StraightOfUpper > this.Depth)
            {
                double over = this.StraightOfLower + this.StraightOfUpper - this.Depth;
                // Depth 100 with lower 70 and upper 50 gives an excess of 20, so upper becomes 30.
                // With lower 110 and upper 5 the excess of 15 exceeds the upper length, so lower
                // drops by 10 to 100 and upper becomes 0.
                if (over <= this.StraightOfUpper)
                {
                    this.StraightOfUpper = this.StraightOfUpper - over;
                }
                else
                {
                    double overOfLower = over - this.StraightOfUpper;
                    this.StraightOfLower = this.StraightOfLower - overOfLower;
                    this.StraightOfUpper = 0d;
                }
            }
        }
        public override string EntityType
        {
            get
            {
                return "General.CubeLean.CubeLean";
            }
        }
        /// <summary>
        /// New instance plus Copy, so the clone gets its own primitive with copied contents instead
        /// of sharing this one.
        /// </summary>
        public override ValleLia.Databases.DbEntity Clone()
        {
            CubeLean entity = new CubeLean();
            entity.Copy(this);
            return entity;
        }
        /// <summary>
        /// Copies base state first, then, only when the source is also this entity type, the
        /// primitive contents and the three fields. Other entity types contribute base state only.
        /// </summary>
        public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            CubeLean source = sourceEntity as CubeLean;
            if (source != null)
            {
                this.primitive.Copy(source.primitive);
                this.arrangeBaseID = source.arrangeBaseID;
                this.beamNumberCode = source.beamNumberCode;
                this.beamNumberSubCode = source.beamNumberSubCode;
            }
        }
        /// <summary>
        /// BaseFloorName is read into baseFloor before base.Read runs; the primitive then reads its
        /// values with an empty key prefix, followed by the anchor ID and the beam number.
        /// </summary>
        public override void Read(ValleLia.Tools.DictionaryReader reader)
        {
            string baseFloorName = null;
            reader.ReadString("BaseFloorName", ref baseFloorName);
            this.baseFloor = baseFloorName;
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
            reader.ReadString("BeamNumberCode", ref this.beamNumberCode);
            reader.ReadString("BeamNumberSubCode", ref this.beamNumberSubCode);
        }
        /// <summary>
        /// Writes the same keys Read looks up, with the base floor name written after the primitive
        /// rather than first.
        /// </summary>
        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
            writer.WriteString("BeamNumberCode", this.beamNumberCode);
            writer.WriteString("BeamNumberSubCode", this.beamNumberSubCode);
        }
        /// <summary>
        /// Resolves a parameter name to text, trying the base class first. The name is reduced with
        /// GetParameterName for the switch, while MiddlePoint reads its index from the parentheses
        /// of the full name.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            string parameterName = ValleLia.Math.StringConvert.GetParameterName(name);
            switch (parameterName)
            {
                case "Normal":
                    value = this.Normal.ToString();
                    return true;
                case "Vector":
                    value = this.Vector.ToString();
                    return true;
                case "YVector":
                    value = this.YVector.ToString();
                    return true;
                case "PenColor":
                    value = this.PenColor.ToString();
                    return true;
                case "PenWidth":
                    value = this.PenWidth.ToString();
                    return true;
                case "PenPattern":
                    value = this.PenPattern.ToString();
                    return true;
                case "HatchStyleType":
                    value = this.HatchStyleType.ToString();
                    return true;
                case "HatchPitch":
                    value = this.HatchPitch.ToString();
                    return true;
                case "HatchWidth":
                    value = this.HatchWidth.ToString();
                    return true;
                case "Paint":
                    value = this.Paint.ToString();
                    return true;
                case "CGColor":
                    value = this.CGColor.ToString();
                    return true;
                case "BeamNumberCode":
                    value = this.BeamNumberCode;
                    return true;
                case "BeamNumberSubCode":
                    value = this.BeamNumberSubCode;
                    return true;
                case "WidthOfUpper":
                    // Sizes are re-rounded with RoundEntity on the way out; vectors, style values,
                    // flags and LeanAngle use plain ToString.
                    value = ValleLia.Math.Calc.RoundEntity(this.WidthOfUpper).ToString();
                    return true;
                case "WidthOfLower":
                    value = ValleLia.Math.Calc.RoundEntity(this.WidthOfLower).ToString();
                    return true;
                case "HeightOfUpper":
                    value = ValleLia.Math.Calc.RoundEntity(this.HeightOfUpper).ToString();
                    return true;
                case "HeightOfLower":
                    value = ValleLia.Math.Calc.RoundEntity(this.HeightOfLower).ToString();
                    return true;
                case "Depth":
                    value = ValleLia.Math.Calc.RoundEntity(this.Depth).ToString();
                    return true;
                case "LeanAngle":
                    value = this.LeanAngle.ToString();
                    return true;
                case "OffsetOfYVector":
                    value = ValleLia.Math.Calc.RoundEntity(this.OffsetOfYVector).ToString();
                    return true;
                case "OffsetOfXVector":
                    value = ValleLia.Math.Calc.RoundEntity(this.OffsetOfXVector).ToString();
                    return true;
                case "StraightOfLower":
                    value = ValleLia.Math.Calc.RoundEntity(this.StraightOfLower).ToString();
                    return true;
                case "StraightOfUpper":
                    value = ValleLia.Math.Calc.RoundEntity(this.StraightOfUpper).ToString();
                    return true;
                case "HideShapeOfLower":
                    value = this.HideShapeOfLower.ToString();
                    return true;
                case "HideShapeOfUpper":
                    value = this.HideShapeOfUpper.ToString();
                    return true;
                case "HideShapeOfFront":
                    value = this.HideShapeOfFront.ToString();
                    return true;
                case "HideShapeOfBack":
                    value = this.HideShapeOfBack.ToString();
                    return true;
                case "HideShapeOfLeft":
                    value = this.HideShapeOfLeft.ToString();
                    return true;
                case "HideShapeOfRight":
                    value = this.HideShapeOfRight.ToString();
                    return true;
                // The parameter key spells Ridgeline in lower case while the property uses
                // RidgeLine; SetParameter and the name lists use the same lower-case key.
                case "HideStraightPartRidgeline":
                    value = this.HideStraightPartRidgeLine.ToString();
                    return true;
                case "ShowEdgeLineOfPassAlways":
                    value = this.primitive.ShowEdgeLineOfPassAlways.ToString();
                    return true;
                // The anchor ID is exposed under the key ArrangeBaseOfCube, not under its property
                // name.
                case "ArrangeBaseOfCube":
                    value = this.ArrangeBaseID.ToString();
                    return true;
                case "BasePoint":
                    value = this.BasePoint.ToString();
                    return true;
                case "CenterPoint":
                    value = this.CenterPoint.ToString();
                    return true;
                case "CenterPointOfLower":
                    value = this.CenterPointOfLower.ToString();
                    return true;
                case "LeftBottomPointOfLower":
                    value = this.LeftBottomPointOfLower.ToString();
                    return true;
                case "LeftTopPointOfLower":
                    value = this.LeftTopPointOfLower.ToString();
                    return true;
                case "RightBottomPointOfLower":
                    value = this.RightBottomPointOfLower.ToString();
                    return true;
                case "RightTopPointOfLower":
                    value = this.RightTopPointOfLower.ToString();
                    return true;
                case "CenterPointOfUpper":
                    value = this.CenterPointOfUpper.ToString();
                    return true;
                case "LeftBottomPointOfUpper":
                    value = this.LeftBottomPointOfUpper.ToString();
                    return true;
                case "LeftTopPointOfUpper":
                    value = this.LeftTopPointOfUpper.ToString();
                    return true;
                case "RightBottomPointOfUpper":
                    value = this.RightBottomPointOfUpper.ToString();
                    return true;
                case "RightTopPointOfUpper":
                    value = this.RightTopPointOfUpper.ToString();
                    return true;
                case "CenterPointOfPassUpper":
                    value = this.CenterPointOfPassUpper.ToString();
                    return true;
                case "LeftBottomPointOfPassUpper":
                    value = this.LeftBottomPointOfPassUpper.ToString();
                    return true;
                case "LeftTopPointOfPassUpper":
                    value = this.LeftTopPointOfPassUpper.ToString();
                    return true;
                case "RightBottomPointOfPassUpper":
                    value = this.RightBottomPointOfPassUpper.ToString();
                    return true;
                case "RightTopPointOfPassUpper":
                    value = this.RightTopPointOfPassUpper.ToString();
                    return true;
                case "CenterPointOfPassLower":
                    value = this.CenterPointOfPassLower.ToString();
                    return true;
                case "LeftBottomPointOfPassLower":
                    value = this.LeftBottomPointOfPassLower.ToString();
                    return true;
                case "LeftTopPointOfPassLower":
                    value = this.LeftTopPointOfPassLower.ToString();
                    return true;
                case "RightBottomPointOfPassLower":
                    value = this.RightBottomPointOfPassLower.ToString();
                    return true;
                case "RightTopPointOfPassLower":
                    value = this.RightTopPointOfPassLower.ToString();
                    return true;
                case "RightPointOfLower":
                    value = this.RightPointOfLower.ToString();
                    return true;
                case "TopPointOfLower":
                    value = this.TopPointOfLower.ToString();
                    return true;
                case "LeftPointOfLower":
                    value = this.LeftPointOfLower.ToString();
                    return true;
                case "BottomPointOfLower":
                    value = this.BottomPointOfLower.ToString();
                    return true;
                case "RightPointOfUpper":
                    value = this.RightPointOfUpper.ToString();
                    return true;
                case "TopPointOfUpper":
                    value = this.TopPointOfUpper.ToString();
                    return true;
                case "LeftPointOfUpper":
                    value = this.LeftPointOfUpper.ToString();
                    return true;
                case "BottomPointOfUpper":
                    value = this.BottomPointOfUpper.ToString();
                    return true;
                case "MiddlePoint":
                    int index = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(name, 0);
                    value = this.get_MiddlePoint(index).ToString();
                    return true;
            }
            // Names not matched above are tried as OnLine names, whose bracket value is the
            // interpolater; unmatched names fall through to false.
            double interpolater = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
            switch (parameterName)
            {
                case "OnLineTopOfLower":
                    value = this.get_OnLineTopOfLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftOfLower":
                    value = this.get_OnLineLeftOfLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineBottomOfLower":
                    value = this.get_OnLineBottomOfLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineRightOfLower":
                    value = this.get_OnLineRightOfLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineTopOfUpper":
                    value = this.get_OnLineTopOfUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftOfUpper":
                    value = this.get_OnLineLeftOfUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineBottomOfUpper":
                    value = this.get_OnLineBottomOfUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineRightOfUpper":
                    value = this.get_OnLineRightOfUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftBottom":
                    value = this.get_OnLineLeftBottomPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftTop":
                    value = this.get_OnLineLeftTopPoint(interpolater).ToString();
                    return true;
                case "OnLineRightBottom":
                    value = this.get_OnLineRightBottomPoint(interpolater).ToString();
                    return true;
                case "OnLineRightTop":
                    value = this[interpolater].ToString();
                    return true;
                case "OnLineTopOfPassLower":
                    value = this.get_OnLineTopOfPassLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftOfPassLower":
                    value = this.get_OnLineLeftOfPassLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineBottomOfPassLower":
                    value = this.get_OnLineBottomOfPassLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineRightOfPassLower":
                    value = this.get_OnLineRightOfPassLowerPoint(interpolater).ToString();
                    return true;
                case "OnLineTopOfPassUpper":
                    value = this.get_OnLineTopOfPassUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineLeftOfPassUpper":
                    value = this.get_OnLineLeftOfPassUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineBottomOfPassUpper":
                    value = this.get_OnLineBottomOfPassUpperPoint(interpolater).ToString();
                    return true;
                case "OnLineRightOfPassUpper":
                    value = this.get_OnLineRightOfPassUpperPoint(interpolater).ToString();
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike GetParameter, this switch uses the raw name, so only exact names match. YVector,
        /// LeanAngle and every point except BasePoint cannot be set here. Values go through the
        /// public setters, so rounding, no-op detection, backups and BasePoint anchoring all apply.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            switch (name)
            {
                case "Normal":
                    this.Normal = ValleLia.Math.Point.Parse(value);
                    return true;
                case "Vector":
                    this.Vector = ValleLia.Math.Point.Parse(value);
                    return true;
                case "PenColor":
                    this.PenColor = ValleLia.Math.StringConvert.ToInt16(value);
                    return true;
                case "PenWidth":
                    this.PenWidth = ValleLia.Math.StringConvert.ToInt16(value);
                    return true;
                case "PenPattern":
                    this.PenPattern = ValleLia.Math.StringConvert.ToInt16(value);
                    return true;
                case "HatchStyleType":
                    this.HatchStyleType = ValleLia.Math.StringConvert.ToInt16(value);
                    return true;
                case "HatchPitch":
                    this.HatchPitch = ValleLia.Math.StringConvert.ToSingle(value);
                    return true;
                case "HatchWidth":
                    this.HatchWidth = ValleLia.Math.StringConvert.ToInt16(value);
                    return true;
                case "Paint":
                    this.Paint = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
                    return true;
                case "CGColor":
                    this.CGColor = ValleLia.Math.StringConvert.ToUInt32(value);
                    return true;
                case "BeamNumberCode":
                    this.BeamNumberCode = value;
                    return true;
                case "BeamNumberSubCode":
                    this.BeamNumberSubCode = value;
                    return true;
                case "WidthOfUpper":
                    this.WidthOfUpper = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "WidthOfLower":
                    this.WidthOfLower = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "HeightOfUpper":
                    this.HeightOfUpper = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "HeightOfLower":
                    this.HeightOfLower = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "Depth":
                    this.Depth = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "OffsetOfYVector":
                    this.OffsetOfYVector = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "OffsetOfXVector":
                    this.OffsetOfXVector = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "StraightOfLower":
                    this.StraightOfLower = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "StraightOfUpper":
                    this.StraightOfUpper = ValleLia.Math.StringConvert.ToDouble(value);
                    return true;
                case "HideShapeOfLower":
                    this.HideShapeOfLower = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideShapeOfUpper":
                    this.HideShapeOfUpper = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideShapeOfFront":
                    this.HideShapeOfFront = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideShapeOfBack":
                    this.HideShapeOfBack = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideShapeOfLeft":
                    this.HideShapeOfLeft = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideShapeOfRight":
                    this.HideShapeOfRight = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "HideStraightPartRidgeline":
                    this.HideStraightPartRidgeLine = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                // This flag has no wrapper property, so the code backs up unconditionally and
                // writes the primitive directly, even when the value does not change.
                case "ShowEdgeLineOfPassAlways":
                    this.Backup();
                    this.primitive.ShowEdgeLineOfPassAlways = ValleLia.Math.StringConvert.ToBoolean(value);
                    return true;
                case "ArrangeBaseOfCube":
                    this.ArrangeBaseID = ValleLia.Math.StringConvert.ToInt32(value);
                    return true;
                case "BasePoint":
                    this.BasePoint = ValleLia.Math.Point.Parse(value);
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Checks every rule instead of stopping at the first failure and adds one message per
        /// failed rule when errs is not null; passing null just returns the verdict. Sizes and
        /// Depth must be at least 0.01, straight lengths non-negative, and their sum no more than
        /// Depth.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool isValid = true;
            if (this.WidthOfLower < 0.01)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("下面の横に0以下の数値は指定できません");
                }
            }
            if (this.WidthOfUpper < 0.01)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("上面の横に0以下の数値は指定できません");
                }
            }
            if (this.HeightOfLower < 0.01)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("下面の縦に0以下の数値は指定できません");
                }
            }
            if (this.HeightOfUpper < 0.01)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("上面の縦に0以下の数値は指定できません");
                }
            }
            if (this.Depth < 0.01)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }
            if (this.StraightOfUpper < 0d)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("上部側の直部長さに0未満の数値は指定できません");
                }
            }
            if (this.StraightOfLower < 0d)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("下部側の直部長さに0未満の数値は指定できません");
                }
            }
            if (this.StraightOfLower + this.StraightOfUpper > this.Depth)
            {
                isValid = false;
                if (errs != null)
                {
                    errs.Add("高さは上部側の直部長さと下部側の直部長さの合計値以上である必要があります");
                }
            }
            return isValid;
        }
        /// <summary>
        /// Lists linkable parameters as group-qualified names; the beam-number entries appear only
        /// while EnableBeamNumber is true. The list matches GetPropertyIDs, except that the latter
        /// also adds BasePoint, Normal and Vector.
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
            if (this.EnableBeamNumber)
            {
                names.Add("BeamNumber.BeamNumberCode");
                names.Add("BeamNumber.BeamNumberSubCode");
            }
            names.Add("Shape.HeightOfUpper");
            names.Add("Shape.HeightOfLower");
            names.Add("Shape.WidthOfUpper");
            names.Add("Shape.WidthOfLower");
            names.Add("Shape.Depth");
            names.Add("Shape.LeanAngle");
            names.Add("Shape.OffsetOfYVector");
            names.Add("Shape.OffsetOfXVector");
            names.Add("Shape.StraightOfLower");
            names.Add("Shape.StraightOfUpper");
            names.Add("Display.HideShapeOfLower");
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfFront");
            names.Add("Display.HideShapeOfBack");
            names.Add("Display.HideShapeOfLeft");
            names.Add("Display.HideShapeOfRight");
            names.Add("Display.HideStraightPartRidgeline");
            names.Add("Geometry.ArrangeBaseOfCube");
            return names;
        }
        /// <summary>
        /// Property IDs shown for this entity, built on the base list in the same group order as
        /// the parameter-link names.
        /// </summary>
        public override StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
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
            if (this.EnableBeamNumber)
            {
                propertyIDs.Add("BeamNumber.BeamNumberCode");
                propertyIDs.Add("BeamNumber.BeamNumberSubCode");
            }
            propertyIDs.Add("Shape.HeightOfUpper");
            propertyIDs.Add("Shape.HeightOfLower");
            propertyIDs.Add("Shape.WidthOfUpper");
            propertyIDs.Add("Shape.WidthOfLower");
            propertyIDs.Add("Shape.Depth");
            propertyIDs.Add("Shape.LeanAngle");
            propertyIDs.Add("Shape.OffsetOfYVector");
            propertyIDs.Add("Shape.OffsetOfXVector");
            propertyIDs.Add("Shape.StraightOfLower");
            propertyIDs.Add("Shape.StraightOfUpper");
            propertyIDs.Add("Display.HideShapeOfLower");
            propertyIDs.Add("Display.HideShapeOfUpper");
            propertyIDs.Add("Display.HideShapeOfFront");
            propertyIDs.Add("Display.HideShapeOfBack");
            propertyIDs.Add("Display.HideShapeOfLeft");
            propertyIDs.Add("Display.HideShapeOfRight");
            propertyIDs.Add("Display.HideStraightPartRidgeline");
            propertyIDs.Add("Geometry.ArrangeBaseOfCube");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("Geometry.Normal");
            propertyIDs.Add("Geometry.Vector");
            return propertyIDs;
        }
        /// <summary>
        /// Draws the stored primitive unless the output must differ: comparison drawings force an
        /// unpainted solid to paint, and check mode changes the pen color. Each case works on a
        /// clone made at most once, so drawing never alters the stored primitive.
        /// </summary>
        public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Drawing.DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            ValleLia.Primitives.Primitive drawPrimitive = this.primitive;
            bool cloned = false;
            if (this.DrawingsComparison && drawPrimitive.Paint == 0)
            {
                cloned = true;
                drawPrimitive = drawPrimitive.Clone();
                drawPrimitive.Paint = ValleLia.Drawing.PaintFlags.Paint;
            }
            if (this.CheckMode)
            {
                if (!cloned)
                {
                    drawPrimitive = drawPrimitive.Clone();
                }
                System.Drawing.Color checkColor = this.GetDisplayCheckColor();
                drawPrimitive.SetPenColor(checkColor);
            }
            drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            return drawEntity;
        }
        /// <summary>
        /// Builds named snap points and snap lines. Pass-face points and the straight end segments
        /// appear only when the matching straight length is non-zero, while the four middle edges
        /// between the pass faces are always added.
        /// </summary>
        public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Drawing.SearchPoints searchPoints = new ValleLia.Drawing.SearchPoints();
            searchPoints.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
            searchPoints.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
            searchPoints.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
            searchPoints.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);
            searchPoints.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
            searchPoints.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
            searchPoints.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
            searchPoints.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
            searchPoints.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);
            if (this.StraightOfLower != 0d)
            {
                searchPoints.AddPoint("CenterPointOfPassLower", this.CenterPointOfPassLower, drawingSurface);
                searchPoints.AddPoint("RightTopPointOfPassLower", this.RightTopPointOfPassLower, drawingSurface);
                searchPoints.AddPoint("RightBottomPointOfPassLower", this.RightBottomPointOfPassLower, drawingSurface);
                searchPoints.AddPoint("LeftTopPointOfPassLower", this.LeftTopPointOfPassLower, drawingSurface);
                searchPoints.AddPoint("LeftBottomPointOfPassLower", this.LeftBottomPointOfPassLower, drawingSurface);
            }
            if (this.StraightOfUpper != 0d)
            {
                searchPoints.AddPoint("CenterPointOfPassUpper", this.CenterPointOfPassUpper, drawingSurface);
                searchPoints.AddPoint("RightTopPointOfPassUpper", this.RightTopPointOfPassUpper, drawingSurface);
                searchPoints.AddPoint("RightBottomPointOfPassUpper", this.RightBottomPointOfPassUpper, drawingSurface);
                searchPoints.AddPoint("LeftTopPointOfPassUpper", this.LeftTopPointOfPassUpper, drawingSurface);
                searchPoints.AddPoint("LeftBottomPointOfPassUpper", this.LeftBottomPointOfPassUpper, drawingSurface);
            }
            searchPoints.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);
            // The four vertical-edge midpoints are named through PrmName.get_MiddlePoints, using
            // the same indices get_MiddlePoint takes.
            for (int i = 0; i < 4; i++)
            {
                searchPoints.AddPoint(PrmName.get_MiddlePoints(i), this.get_MiddlePoint(i), drawingSurface);
            }
            if (this.StraightOfLower != 0d)
            {
                searchPoints.AddOnLine("OnLineRightTopOfLower", new ValleLia.Math.Line(this.RightTopPointOfLower, this.RightTopPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineRightBottomOfLower", new ValleLia.Math.Line(this.RightBottomPointOfLower, this.RightBottomPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftTopOfLower", new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftTopPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftBottomOfLower", new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.LeftBottomPointOfPassLower), drawingSurface);
            }
            searchPoints.AddOnLine("OnLineRightTopOfMiddle", new ValleLia.Math.Line(this.RightTopPointOfPassLower, this.RightTopPointOfPassUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineRightBottomOfMiddle", new ValleLia.Math.Line(this.RightBottomPointOfPassLower, this.RightBottomPointOfPassUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftTopOfMiddle", new ValleLia.Math.Line(this.LeftTopPointOfPassLower, this.LeftTopPointOfPassUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftBottomOfMiddle", new ValleLia.Math.Line(this.LeftBottomPointOfPassLower, this.LeftBottomPointOfPassUpper), drawingSurface);
            if (this.StraightOfUpper != 0d)
            {
                searchPoints.AddOnLine("OnLineRightTopOfUpper", new ValleLia.Math.Line(this.RightTopPointOfPassUpper, this.RightTopPointOfUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineRightBottomOfUpper", new ValleLia.Math.Line(this.RightBottomPointOfPassUpper, this.RightBottomPointOfUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftTopOfUpper", new ValleLia.Math.Line(this.LeftTopPointOfPassUpper, this.LeftTopPointOfUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftBottomOfUpper", new ValleLia.Math.Line(this.LeftBottomPointOfPassUpper, this.LeftBottomPointOfUpper), drawingSurface);
            }
            searchPoints.AddOnLine("OnLineRightOfLower", new ValleLia.Math.Line(this.RightBottomPointOfLower, this.RightTopPointOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfLower", new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftBottomPointOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfLower", new ValleLia.Math.Line(this.RightTopPointOfLower, this.LeftTopPointOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfLower", new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.RightBottomPointOfLower), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfUpper", new ValleLia.Math.Line(this.RightBottomPointOfUpper, this.RightTopPointOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfUpper", new ValleLia.Math.Line(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfUpper", new ValleLia.Math.Line(this.RightTopPointOfUpper, this.LeftTopPointOfUpper), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfUpper", new ValleLia.Math.Line(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper), drawingSurface);
            if (this.StraightOfLower != 0d)
            {
                searchPoints.AddOnLine("OnLineRightOfPassLower", new ValleLia.Math.Line(this.RightBottomPointOfPassLower, this.RightTopPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftOfPassLower", new ValleLia.Math.Line(this.LeftTopPointOfPassLower, this.LeftBottomPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineTopOfPassLower", new ValleLia.Math.Line(this.RightTopPointOfPassLower, this.LeftTopPointOfPassLower), drawingSurface);
                searchPoints.AddOnLine("OnLineBottomOfPassLower", new ValleLia.Math.Line(this.LeftBottomPointOfPassLower, this.RightBottomPointOfPassLower), drawingSurface);
            }
            if (this.StraightOfUpper != 0d)
            {
                searchPoints.AddOnLine("OnLineRightOfPassUpper", new ValleLia.Math.Line(this.RightBottomPointOfPassUpper, this.RightTopPointOfPassUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineLeftOfPassUpper", new ValleLia.Math.Line(this.LeftTopPointOfPassUpper, this.LeftBottomPointOfPassUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineTopOfPassUpper", new ValleLia.Math.Line(this.RightTopPointOfPassUpper, this.LeftTopPointOfPassUpper), drawingSurface);
                searchPoints.AddOnLine("OnLineBottomOfPassUpper", new ValleLia.Math.Line(this.LeftBottomPointOfPassUpper, this.RightBottomPointOfPassUpper), drawingSurface);
            }
            return searchPoints;
        }
        /// <summary>
        /// Creates the drag handles. The normal is transformed into the view, and the eight corner
        /// trackers are added only when its Z component is not near zero. Upper-face handles are
        /// marked Secondary. CenterPointOfUpper gets both an on-plane tracker, which ModifyOnPlane
        /// turns into offsets, and an axis tracker, which ModifyOnAxis turns into depth.
        /// </summary>
        public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            ValleLia.Drawing.Trackers trackers = new ValleLia.Drawing.Trackers();
            ValleLia.Drawing.Tracker tracker;
            ValleLia.Math.Point viewNormal = this.Normal;
            if (drawingSurface != null)
            {
                viewNormal *= drawingSurface.TransformMatrix;
            }
            trackers.Add(this.CreateModifyOnPlaneTracker(drawingSurface, "CenterPointOfUpper", this.CenterPointOfUpper, this.CenterPointOfUpper, this.Normal, this.Vector));
            if (!ValleLia.Math.Calc.IsNearZero(viewNormal.Z))
            {
                // Each corner tracker is paired with its diagonally opposite corner;
                // ModifyRectangleEdge receives the result under the tracker's name.
                trackers.Add(this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPointOfLower", this.LeftTopPointOfLower, this.RightBottomPointOfLower, this.Normal, this.Vector));
                trackers.Add(this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPointOfLower", this.LeftBottomPointOfLower, this.RightTopPointOfLower, this.Normal, this.Vector));
                trackers.Add(this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPointOfLower", this.RightTopPointOfLower, this.LeftBottomPointOfLower, this.Normal, this.Vector));
                trackers.Add(this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPointOfLower", this.RightBottomPointOfLower, this.LeftTopPointOfLower, this.Normal, this.Vector));
                // The null check guards only the mode change; the tracker is added either way.
                tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPointOfUpper", this.LeftTopPointOfUpper, this.RightBottomPointOfUpper, this.Normal, this.Vector);
                if (tracker != null)
                {
                    tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
                }
                trackers.Add(tracker);
                tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, this.RightTopPointOfUpper, this.Normal, this.Vector);
                if (tracker != null)
                {
                    tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
                }
                trackers.Add(tracker);
                tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPointOfUpper", this.RightTopPointOfUpper, this.LeftBottomPointOfUpper, this.Normal, this.Vector);
                if (tracker != null)
                {
                    tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
                }
                trackers.Add(tracker);
                tracker = this.CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPointOfUpper", this.RightBottomPointOfUpper, this.LeftTopPointOfUpper, this.Normal, this.Vector);
                if (tracker != null)
                {
                    tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
                }
                trackers.Add(tracker);
            }
            // Side trackers carry the outward axis of their side: top +YVector, bottom -YVector,
            // left -Vector and right +Vector.
            trackers.Add(this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", this.TopPointOfLower, this.TopPointOfLower, this.YVector));
            trackers.Add(this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", this.BottomPointOfLower, this.BottomPointOfLower, this.YVector * -1d));
            trackers.Add(this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", this.LeftPointOfLower, this.LeftPointOfLower, this.Vector * -1d));
            trackers.Add(this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", this.RightPointOfLower, this.RightPointOfLower, this.Vector));
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfUpper", this.TopPointOfUpper, this.TopPointOfUpper, this.YVector);
            if (tracker != null)
            {
                tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
            }
            trackers.Add(tracker);
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfUpper", this.BottomPointOfUpper, this.BottomPointOfUpper, this.YVector * -1d);
            if (tracker != null)
            {
                tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
            }
            trackers.Add(tracker);
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfUpper", this.LeftPointOfUpper, this.LeftPointOfUpper, this.Vector * -1d);
            if (tracker != null)
            {
                tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
            }
            trackers.Add(tracker);
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfUpper", this.RightPointOfUpper, this.RightPointOfUpper, this.Vector);
            if (tracker != null)
            {
                tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
            }
            trackers.Add(tracker);
            tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", this.CenterPointOfUpper, this.CenterPointOfUpper, this.Normal);
            if (tracker != null)
            {
                tracker.Mode = ValleLia.Drawing.TrackerMode.Secondary;
            }
            trackers.Add(tracker);
            // The lower center's axis tracker points along -Normal, away from the upper face.
            trackers.Add(this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", this.CenterPointOfLower, this.CenterPointOfLower, this.Normal * -1d));
            // Rotate and move handles both sit at BasePoint, so ArrangeBaseID also chooses the
            // pivot shown to the user.
            trackers.Add(this.CreateRotateTracker(drawingSurface, this.BasePoint, this.GetRotateTrackerAngle(this.Normal, this.Vector, null)));
            trackers.Add(this.CreateMoveTracker(drawingSurface, this.BasePoint));
            return trackers;
        }
        /// <summary>
        /// Hidden-line output comes from the primitive; a null basic entity returns null before
        /// anything is added.
        /// </summary>
        public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
        {
            ValleLia.Drawing.HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
            {
                return null;
            }
            this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            return hiddenEntity;
        }
        /// <summary>
        /// Check mode shades a recoloured clone, so the stored CG color is left as it is.
        /// </summary>
        public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
        {
            ValleLia.Shading.ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }
            if (this.CheckMode)
            {
                ValleLia.Primitives.Primitive checkPrimitive = this.primitive.Clone();
                System.Drawing.Color checkColor = this.GetDisplayCheckColor();
                checkPrimitive.SetCGColor(checkColor);
                checkPrimitive.AddShadingItemsToShadingEntity(shadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
            }
            return shadingEntity;
        }
        /// <summary>
        /// The drawing surface is not used; the box is the same as the surface-free overload.
        /// </summary>
        public virtual ValleLia.Math.Box GetBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            return this.GetBoundingBox();
        }
        public override ValleLia.Math.Box GetBoundingBox()
        {
            return this.primitive.GetBoundingBox();
        }
        /// <summary>
        /// A base-point clip test takes priority. Otherwise an IFC-specific test decides when it
        /// reports that it handled the box, and the base point is the final fallback.
        /// </summary>
        public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
        {
            if (clipBox.IsCheckClipByBasePoint)
            {
                return clipBox.Intersects(this.BasePoint);
            }
            bool intersects = false;
            if (this.IntersectsViewportClipBoxOnIfcEntity(clipBox, ref intersects))
            {
                return intersects;
            }
            return clipBox.Intersects(this.BasePoint);
        }
        /// <summary>
        /// Only entities of this type can match. External entities are compared through clones
        /// moved by their ExternalBasePoint, so neither stored primitive is shifted, and the
        /// primitives must agree within 0.001.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            CubeLean other = entity as CubeLean;
            if (other == null)
            {
                return false;
            }
            ValleLia.Primitives.CubeLean thisPrimitive = this.primitive;
            ValleLia.Primitives.CubeLean otherPrimitive = other.primitive;
            if (this.IsExternal)
            {
                thisPrimitive = (ValleLia.Primitives.CubeLean)thisPrimitive.Clone();
                thisPrimitive.Move(this.ExternalBasePoint);
            }
            if (other.IsExternal)
            {
                otherPrimitive = (ValleLia.Primitives.CubeLean)otherPrimitive.Clone();
                otherPrimitive.Move(other.ExternalBasePoint);
            }
            return thisPrimitive.IsNear(otherPrimitive, 0.001);
        }
        /// <summary>
        /// Route information always starts at BasePoint; connectCenter does not change the result.
        /// </summary>
        public virtual ValleLia.Math.Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            return this.BasePoint;
        }
        public override ValleLia.Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }
        public override ValleLia.Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }
        /// <summary>
        /// Translates the whole primitive by the move vector, after a backup.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            this.primitive.Move(arg.MoveVector);
        }
        /// <summary>
        /// Rotates about arg.BasePoint by moving that point to the origin, applying the matrix and
        /// moving back; Scale and Reverse below use the same three steps.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            this.primitive.Move(-arg.BasePoint);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
        }
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            this.primitive.Move(-arg.BasePoint);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
        }
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            this.primitive.Move(-arg.BasePoint);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
        }
        /// <summary>
        /// Applies a dimension typed between two named points. Labels ending in OfLower or OfUpper
        /// pick the face, and mixed labels mean depth. It returns false for identical names, for
        /// unknown points and for label pairs it does not handle, though the backup is already
        /// taken by then.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            this.Backup();
            string pointText = null;
            // Point names are resolved through GetParameter and parsed back, so any point name
            // GetParameter knows can be used.
            if (!this.GetParameter(arg.BasePointName, ref pointText))
            {
                return false;
            }
            ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(pointText);
            if (!this.GetParameter(arg.MovePointName, ref pointText))
            {
                return false;
            }
            ValleLia.Math.Point movePoint = ValleLia.Math.Point.Parse(pointText);
            // Both points on the lower face: the rectangle is re-measured and its width, height
            // and center copied back.
            if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfLower"))
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveRectangle(ref shape, basePoint, movePoint))
                {
                    return false;
                }
                this.primitive.ShapeOfLower.Width = shape.Width;
                this.primitive.ShapeOfLower.Height = shape.Height;
                this.primitive.ShapeOfLower.Center = shape.Center;
                return true;
            }
            // Both points on the upper face: after resizing, the lower center shifts by the gap
            // between the measured center and the resized upper center, so the upper face lands
            // where it was measured.
            if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
            {
                ValleLia.Math.Rectangle shape = this.primitive.ShapeOfUpper;
                if (!arg.MeasureMoveRectangle(ref shape, basePoint, movePoint))
                {
                    return false;
                }
                this.primitive.WidthOfUpper = shape.Width;
                this.primitive.HeightOfUpper = shape.Height;
                ValleLia.Math.Rectangle shapeOfUpper = this.primitive.ShapeOfUpper;
                this.primitive.ShapeOfLower.Center += shape.Center - shapeOfUpper.Center;
                return true;
            }
            // One point on each face: the measured value becomes Depth. If the moving point is on
            // the lower face, the lower center shifts by the old minus the new depth, so a change
            // from 100 to 80 moves it 20 along Normal and the upper face stays.
            if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper"))
                || (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
            {
                double depth = 0d;
                if (!arg.MeasureMoveDepth(this.primitive.ShapeOfLower, ref depth, basePoint, movePoint, false))
                {
                    return false;
                }
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    this.primitive.ShapeOfLower.Center += this.Normal * (this.Depth - depth);
                }
                this.primitive.Depth = depth;
                return true;
            }
            // CenterPoint paired with a face center: the measurement is half the depth. With Depth
            // 100 and a measured 40, the new Depth is 80. A CenterPoint base shifts the lower face
            // by 10 so the midpoint stays; an upper-center base shifts it by 20 so the upper face
            // stays; a lower-center base leaves it in place.
            if ((arg.BasePointLabel.EndsWith("CenterPoint") && arg.MovePointLabel.StartsWith("CenterPointO"))
                || (arg.BasePointLabel.StartsWith("CenterPointO") && arg.MovePointLabel.EndsWith("CenterPoint")))
            {
                double halfDepth = 0d;
                if (!arg.MeasureMoveDepth(this.primitive.ShapeOfLower, ref halfDepth, basePoint, movePoint, false))
                {
                    return false;
                }
                if (arg.BasePointLabel.EndsWith("CenterPoint"))
                {
                    this.primitive.ShapeOfLower.Center += this.Normal * (this.Depth - halfDepth * 2d) / 2d;
                }
                else if (arg.BasePointLabel.EndsWith("OfUpper"))
                {
                    this.primitive.ShapeOfLower.Center += this.Normal * (this.Depth - halfDepth * 2d);
                }
                this.primitive.Depth = halfDepth * 2d;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns a clone, so callers can change the list's primitive without affecting this
        /// entity.
        /// </summary>
        public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
        {
            ValleLia.Primitives.PrimitiveList primitiveList = new ValleLia.Primitives.PrimitiveList();
            primitiveList.Add(this.primitive.Clone());
            return primitiveList;
        }
        /// <summary>
        /// Applies a single-axis tracker drag; arg.Name picks the dimension. When the base point is
        /// the center, the size changes by twice the value and stays centred. Otherwise one side
        /// stays fixed and the other moves.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.Backup();
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    this.primitive.ShapeOfLower.Height = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.HeightOfLower, arg.Value * 2d);
                }
                else
                {
                    // Lower height 10 growing to 14 from the top gives offset (10 - 14) * 0.5 =
                    // -2. The center moves 2 along YVector and OffsetOfYVector drops by 2, so the
                    // bottom edge and the upper face stay where they were.
                    double height = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.HeightOfLower, arg.Value);
                    double offset = (this.HeightOfLower - height) * 0.5;
                    if (arg.Name == "TopPointOfLower")
                    {
                        this.primitive.ShapeOfLower.Center -= this.YVector * offset;
                        this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + offset;
                    }
                    else
                    {
                        this.primitive.ShapeOfLower.Center += this.YVector * offset;
                        this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector - offset;
                    }
                    this.primitive.ShapeOfLower.Height = height;
                }
            }
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    this.primitive.ShapeOfLower.Width = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.WidthOfLower, arg.Value * 2d);
                }
                else
                {
                    // Same one-sided rule for the lower width, with the offset applied along
                    // Vector.
                    double width = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.WidthOfLower, arg.Value);
                    double offset = (this.WidthOfLower - width) * 0.5;
                    if (arg.Name == "RightPointOfLower")
                    {
                        this.primitive.ShapeOfLower.Center -= this.Vector * offset;
                        this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + offset;
                    }
                    else
                    {
                        this.primitive.ShapeOfLower.Center += this.Vector * offset;
                        this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector - offset;
                    }
                    this.primitive.ShapeOfLower.Width = width;
                }
            }
            else if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
            {
                if (arg.basePointIsCenter)
                {
                    this.primitive.HeightOfUpper = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.HeightOfUpper, arg.Value * 2d);
                }
                else
                {
                    // The upper face moves only through its offset. Upper height 10 growing to 14
                    // from the top adds 2 to OffsetOfYVector, so the upper bottom edge stays.
                    double height = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.HeightOfUpper, arg.Value);
                    double offset = (this.HeightOfUpper - height) * 0.5;
                    if (arg.Name == "TopPointOfUpper")
                    {
                        this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector - offset;
                    }
                    else
                    {
                        this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + offset;
                    }
                    this.primitive.HeightOfUpper = height;
                }
            }
            else if (arg.Name == "RightPointOfUpper" || arg.Name == "LeftPointOfUpper")
            {
                if (arg.basePointIsCenter)
                {
                    this.primitive.WidthOfUpper = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.WidthOfUpper, arg.Value * 2d);
                }
                else
                {
                    double width = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.WidthOfUpper, arg.Value);
                    double offset = (this.WidthOfUpper - width) * 0.5;
                    if (arg.Name == "RightPointOfUpper")
                    {
                        this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector - offset;
                    }
                    else
                    {
                        this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + offset;
                    }
                    this.primitive.WidthOfUpper = width;
                }
            }
            else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                // Depth may not drop below the sum of the straight lengths. With straight lengths
                // of 30 and 30, a request for 40 becomes 60. Dragging the lower center shifts the
                // lower face by the old minus the new depth so the upper face stays.
                if (!arg.basePointIsCenter)
                {
                    double depth = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, arg.Value);
                    if (depth < this.StraightOfLower + this.StraightOfUpper)
                    {
                        depth = this.StraightOfLower + this.StraightOfUpper;
                    }
                    if (arg.Name == "CenterPointOfLower")
                    {
                        this.primitive.ShapeOfLower.Center += this.Normal * (this.Depth - depth);
                    }
                    this.primitive.Depth = depth;
                }
                else
                {
                    // Centre-based depth changes split the difference: from 100 to 80 the lower
                    // face moves 10 along Normal and the upper face 10 back.
                    double depth = ValleLia.Math.Calc.GetAboveMinimumValue(false, this.Depth, arg.Value * 2d);
                    if (depth < this.StraightOfLower + this.StraightOfUpper)
                    {
                        depth = this.StraightOfLower + this.StraightOfUpper;
                    }
                    this.primitive.ShapeOfLower.Center += this.Normal * ((this.Depth - depth) * 0.5);
                    this.primitive.Depth = depth;
                }
            }
        }
        /// <summary>
        /// Only the upper-center tracker is handled here; its in-plane X and Y values add to the
        /// offsets and shift the upper face across the lower one. Any other name still records a
        /// backup.
        /// </summary>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            this.Backup();
            if (arg.Name == "CenterPointOfUpper")
            {
                this.primitive.OffsetOfXVector = this.primitive.OffsetOfXVector + arg.XValue;
                this.primitive.OffsetOfYVector = this.primitive.OffsetOfYVector + arg.YValue;
            }
        }
        /// <summary>
        /// Flags held by the primitive; the setter compares through the getter before backing up.
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                return this.primitive.HL_Flags;
            }
            set
            {
                if (this.PrimitiveHL_Flags != value)
                {
                    this.Backup();
                    this.primitive.HL_Flags = value;
                }
            }
        }
        /// <summary>
        /// Alpha type used when shading, stored on the primitive with the usual compare-and-backup
        /// rule.
        /// </summary>
        public virtual ValleLia.Tools.ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                return this.primitive.ShadingAlphaType;
            }
            set
            {
                if (this.primitive.ShadingAlphaType != value)
                {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
            }
        }
        /// <summary>
        /// Entry for box stretching: it flags the eight corners inside the selection and classifies
        /// them. A backup is recorded and the entity edited only when at least one stretch type
        /// applies, so a selection touching no suitable corners records no backup.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            ValleLia.Math.PointArray edgePoints = this.GetCubeLeanEdgePoints();
            bool[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(edgePoints);
            CubeLean.AxisStretch axisStretch = CubeLean.AxisStretch.None;
            ValleLia.Tools.Int32Collection stretchTypes = this.GetStretchType(cornerFlag, ref axisStretch);
            if (stretchTypes.Count > 0)
            {
                this.Backup();
                this.CubeLeanStretch(arg, axisStretch, stretchTypes);
            }
        }
        /// <summary>
        /// Resizes a face from a dragged corner. The corner name fixes the signs that turn XValue
        /// and YValue into new sizes; unknown names return before any backup.
        /// </summary>
        public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
        {
            double xSign;
            double ySign;
            if (arg.Name == "LeftTopPointOfLower" || arg.Name == "LeftTopPointOfUpper")
            {
                xSign = -1d;
                ySign = 1d;
            }
            else if (arg.Name == "LeftBottomPointOfLower" || arg.Name == "LeftBottomPointOfUpper")
            {
                xSign = -1d;
                ySign = -1d;
            }
            else if (arg.Name == "RightTopPointOfLower" || arg.Name == "RightTopPointOfUpper")
            {
                xSign = 1d;
                ySign = 1d;
            }
            else if (arg.Name == "RightBottomPointOfLower" || arg.Name == "RightBottomPointOfUpper")
            {
                xSign = 1d;
                ySign = -1d;
            }
            else
            {
                return;
            }
            this.Backup();
            // The floor is 0.01. For the right-top lower corner, XValue 14 on a width of 10 gives
            // offsetX (14 - 10) * 0.5 = 2, so the center moves 2 along Vector.
            double width = System.Math.Max(arg.XValue * xSign, 0.01);
            double height = System.Math.Max(arg.YValue * ySign, 0.01);
            if (arg.Name == "LeftTopPointOfLower" || arg.Name == "LeftBottomPointOfLower" || arg.Name == "RightTopPointOfLower" || arg.Name == "RightBottomPointOfLower")
            {
                double offsetX = (width - this.WidthOfLower) * 0.5 * xSign;
                double offsetY = (height - this.HeightOfLower) * 0.5 * ySign;
                // This branch uses the public setters, so values are rounded, backed up again and
                // anchored to BasePoint. The offsets shrink by what the center gained, and the new
                // sizes are set last.
                this.CenterPointOfLower = this.CenterPointOfLower + (this.Vector * offsetX + this.YVector * offsetY);
                this.OffsetOfXVector = this.OffsetOfXVector - offsetX;
                this.OffsetOfYVector = this.OffsetOfYVector - offsetY;
                this.WidthOfLower = width;
                this.HeightOfLower = height;
            }
            else if (arg.Name == "LeftTopPointOfUpper" || arg.Name == "LeftBottomPointOfUpper" || arg.Name == "RightTopPointOfUpper" || arg.Name == "RightBottomPointOfUpper")
            {
                // The upper face moves only through its offsets: growing the upper width from 10
                // to 14 at a right corner adds 2 to OffsetOfXVector before the sizes are set.
                double offsetX = (width - this.WidthOfUpper) * 0.5 * xSign;
                double offsetY = (height - this.HeightOfUpper) * 0.5 * ySign;
                this.OffsetOfXVector = this.OffsetOfXVector + offsetX;
                this.OffsetOfYVector = this.OffsetOfYVector + offsetY;
                this.WidthOfUpper = width;
                this.HeightOfUpper = height;
            }
        }
        /// <summary>
        /// Records which face a stretch treats as wholly selected: None for side-only selections,
        /// Upper or Lower for a whole face, and Upper_LwEdge or Lower_UpEdge when a whole face is
        /// selected together with a side of the other face.
        /// </summary>
        public enum AxisStretch
        {
            None = 0,
            Upper = 1,
            Lower = 2,
            Upper_LwEdge = 3,
            Lower_UpEdge = 4,
        }
    }
}
