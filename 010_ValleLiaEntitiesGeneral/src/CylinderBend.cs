/*
 * Wraps a bent-cylinder primitive and exposes its geometry and display attributes as editable
 * entity properties. The shape is a lower circle, a lower straight part, an arc of Theta degrees
 * whose centreline radius is Deflection, an upper straight part and an upper circle. Position is
 * carried by ShapeOfLower.Center: BasePoint and the point setters move the whole shape by shifting
 * that centre, and several shape setters save BasePoint and write it back so the end chosen by
 * arrangeBaseID stays in place. Setters call Backup() only when the value actually changes, and
 * parameters travel as strings through GetParameter and SetParameter. Drawing, hidden-line,
 * shading, snap points and trackers are built from the primitive, and tracker edits come back
 * through ModifyOnAxis, ModifyRadiusOfCircle, ModifyAngle, MeasureMove and Stretch.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General;

/// <summary>
///     CylinderBend クラスです。
/// </summary>
/// <remarks>
///     このクラスは、 General.CylinderBend.CylinderBend を定義するクラスです。
///     Primitive.CylinderBend を内蔵しており、取得・変更などのアクセスを行うメソッドは
///     このクラスに実装しています。
///     Entity 、 CommonEntity クラスから派生しています。
/// </remarks>
[Serializable]
public class CylinderBend : CommonEntity
    , IMove
    , IRotate
    , IScale
    , IReverse
    , IMeasure
    , ICreatePrimitiveList
    , IModifyOnAxis
    , IModifyRadiusOfCircle
    , IModifyAngle
    , IDeleteRange
    , IPrimitiveHL_Flags
    , IShadingAlphaType
    , IStretch
{
    /// <summary>
    /// The wrapped primitive holds the geometric and display values other than the anchor choice.
    /// It is created once in the constructor. Copy overwrites its contents through primitive.Copy
    /// and does not replace the reference, so a Clone gets a primitive of its own.
    /// </summary>
    private Primitives.CylinderBend primitive;

    /// <summary>
    /// モデル配置時の基点の設定です。 0: 下部側円の中心　1: 上部側円の中心　2: 偏差の焦点
    /// </summary>
    private int arrangeBaseID;

    /// <summary>
    ///     CylinderBend オブジェクトを初期化します。
    /// </summary>
    public CylinderBend()
    {
        // A fresh primitive starts with its own defaults. arrangeBaseID keeps its default of 0, so
        // BasePoint starts as the lower circle centre.
        primitive = new Primitives.CylinderBend();
    }

    /// <summary>
    /// Reads and writes the lower circle's Normal directly, and no other value is adjusted
    /// alongside it. An equal value returns early without calling Backup().
    /// </summary>
    public Math.Point Normal
    {
        get => primitive.ShapeOfLower.Normal;
        set
        {
            if (primitive.ShapeOfLower.Normal == value)
            {
                // GC.KeepAlive(this) only keeps this object reachable up to that call; it changes
                // no value. The same call recurs throughout the class.
                GC.KeepAlive(this);
                return;
            }

            Backup();
            primitive.ShapeOfLower.Normal = value;
        }
    }

    /// <summary>
    /// Reads and writes the lower circle's Vector directly. It feeds the left and right tracker
    /// directions, the rotate-tracker angle and the interference vector. This setter changes
    /// nothing on the lower circle except its Vector.
    /// </summary>
    public Math.Point Vector
    {
        get => primitive.ShapeOfLower.Vector;
        set
        {
            if (primitive.ShapeOfLower.Vector == value)
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            primitive.ShapeOfLower.Vector = value;
        }
    }

    /// <summary>
    /// This is the read-only third axis of the lower circle. The trackers use it as the top/bottom
    /// direction, and the Deflection construction rotates about its negation.
    /// </summary>
    public Math.Point YVector
    {
        get
        {
            var ret = primitive.ShapeOfLower.YVector;
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// The pen properties pass straight through to the primitive. Backup() runs only when the new
    /// value differs, so assigning the current value again leaves no backup.
    /// </summary>
    public override short PenColor
    {
        get => primitive.PenColor;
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
        get => primitive.PenWidth;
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
        get => primitive.PenPattern;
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
    /// Setting a hatch style id always replaces the stored pitch with that style's default pitch
    /// from Application.HatchStyles. The pitch is looked up for the id just stored, so a custom
    /// pitch is lost whenever the style id changes.
    /// </summary>
    public override short HatchStyle
    {
        get => primitive.HatchStyle;
        set
        {
            if (primitive.HatchStyle != value)
            {
                Backup();

                primitive.HatchStyle = value;
                var p = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                primitive.HatchPitch = p;

                GC.KeepAlive(this);
            }
        }
    }

    /// <summary>
    /// The getter maps the stored style id to its style type. The setter receives a type, not an
    /// id: it picks the nearest id for that type and the current HatchPitch and stores it. It fills
    /// in a default pitch only when the resulting id is above 0 and no pitch is stored.
    /// </summary>
    public override short HatchStyleType
    {
        get
        {
            var ret = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            // From this line on, value holds a style id, so the equality test below compares ids.
            // HatchPitch is read through its getter, which substitutes the style's default pitch
            // when the stored pitch is below 0.1.
            value = Application.HatchStyles.GetNearID(value, HatchPitch);
            if (primitive.HatchStyle == value)
                return;

            Backup();
            primitive.HatchStyle = value;
            var P = primitive;
            short id = P.HatchStyle;
            // A stored pitch of 0.1 or more is kept; only a missing one is filled in. For example,
            // a stored pitch of 0 with a new id of 3 takes the default pitch of id 3, while a
            // stored pitch of 2.5 stays 2.5.
            if (id > 0 && P.HatchPitch < 0.1f)
            {
                var p = Application.HatchStyles.GetHatchPitch(id);
                primitive.HatchPitch = p;
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Pitches below 0.1 count as unset. The getter then reports the default pitch of the current
    /// style instead of the stored value.
    /// </summary>
    public override float HatchPitch
    {
        get
        {
            var ret = primitive.HatchPitch;
            var p = primitive;
            if (ret < 0.1f)
            {
                var id = p.HatchStyle;
                ret = Application.HatchStyles.GetHatchPitch(id);
            }

            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            // Values below 0.1 are ignored silently, without Backup(). The equality check reads
            // the raw stored pitch, so explicitly setting the default pitch over an unset one
            // still counts as a change.
            if (primitive.HatchPitch == value || value < 0.1f)
                return;

            Backup();
            primitive.HatchPitch = value;
            // HatchStyleType is evaluated from the style id still stored, and HatchPitch now
            // returns the value just written. The id therefore moves to the entry of the same type
            // nearest the new pitch. The HatchStyleType setter is not involved, so the pitch is
            // not reset.
            primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// A stored width of 0 is reported as 1, and the setter ignores 0. Negative widths pass through
    /// unchanged.
    /// </summary>
    public override short HatchWidth
    {
        get
        {
            short ret = primitive.HatchWidth;
            return (short)(ret == 0 ? 1 : ret);
        }
        set
        {
            if (primitive.HatchWidth == value || value == 0)
                return;

            Backup();
            primitive.HatchWidth = value;
        }
    }

    public override PaintFlags Paint
    {
        get
        {
            var ret = primitive.Paint;
            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            if (primitive.Paint == value)
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            primitive.Paint = value;
            GC.KeepAlive(this);
        }
    }

    public override uint CGColor
    {
        get => primitive.CGColor;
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
    /// Whether a base floor is used follows IsModel from the base class; this class keeps no flag
    /// of its own for it.
    /// </summary>
    public override bool UsedBaseFloor => IsModel;

    /// <summary>
    /// Both hide flags compare through their own getter and write straight to the primitive. They
    /// touch neither BasePoint nor any length.
    /// </summary>
    public bool HideShapeOfUpper
    {
        get => primitive.HideShapeOfUpper;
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
        get => primitive.HideShapeOfLower;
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
    /// The angle is rounded with Calc.RoundEntity before the comparison, so a value that rounds to
    /// the stored angle causes no Backup(). Unlike Deflection and the straight lengths, BasePoint
    /// is not saved and restored here.
    /// </summary>
    public double Theta
    {
        get => primitive.Theta;
        set
        {
            value = Calc.RoundEntity(value);
            if (primitive.Theta != value)
            {
                Backup();
                primitive.Theta = value;
            }
        }
    }

    /// <summary>
    /// Rounded like Theta. BasePoint is read before the change and written back after it, so the
    /// anchor chosen by ArrangeBaseID stays fixed and the lower centre shifts to compensate. Values
    /// below Radius are accepted here; CheckParameters reports them later.
    /// </summary>
    public double Deflection
    {
        get => primitive.Deflection;
        set
        {
            value = Calc.RoundEntity(value);
            if (primitive.Deflection != value)
            {
                Backup();
                var o = BasePoint;
                primitive.Deflection = value;
                BasePoint = o;
            }
        }
    }

    /// <summary>
    /// Diameter has no storage of its own: it is twice the lower radius. The setter halves the
    /// rounded value, so 25 becomes a radius of 12.5, and the comparison uses the stored radius
    /// times two.
    /// </summary>
    public double Diameter
    {
        get => primitive.ShapeOfLower.Radius * 2;
        set
        {
            value = Calc.RoundEntity(value);
            if (primitive.ShapeOfLower.Radius * 2 != value)
            {
                Backup();
                primitive.ShapeOfLower.Radius = value * 0.5;
            }
        }
    }

    /// <summary>
    /// Unlike the length setters, the radius setters do not restore BasePoint. They also do not
    /// compare the value against Deflection.
    /// </summary>
    public double Radius
    {
        get => primitive.ShapeOfLower.Radius;
        set
        {
            value = Calc.RoundEntity(value);
            if (primitive.ShapeOfLower.Radius != value)
            {
                Backup();
                primitive.ShapeOfLower.Radius = value;
            }
        }
    }

    /// <summary>
    /// Returns the centreline length: the arc part Deflection × 2π × Theta/360 plus both straight
    /// parts. With Deflection 100, Theta 90, StraightOfLower 20 and StraightOfUpper 30, this is
    /// 157.08 + 20 + 30 = 207.08. It is computed on every read and has no setter.
    /// </summary>
    public double Length
    {
        get
        {
            var P = primitive;
            return P.Deflection * System.Math.PI * 2 * (P.Theta / 360) + P.StraightOfLower + P.StraightOfUpper;
        }
    }

    /// <summary>
    /// tan(Theta/2) × Deflection is the tangent length of the arc, so DepthOfLower is the lower
    /// straight part plus that length. With Theta 90 and Deflection 100, tan 45° = 1 gives 100, and
    /// StraightOfLower 20 yields 120. The term grows without bound as Theta nears 180.
    /// </summary>
    public double DepthOfLower
    {
        get
        {
            var h = System.Math.Tan(Angle.ToRadian(Theta * 0.5)) * Deflection;
            return primitive.StraightOfLower + h;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (DepthOfLower != value)
            {
                Backup();
                var o = BasePoint;
                // The setter inverts the getter: the straight part becomes the requested depth
                // minus the tangent length, so depth 150 with a tangent length of 100 stores 50. A
                // depth below the tangent length gives a negative straight part, which is stored
                // as is and later reported by CheckParameters. BasePoint is restored around the
                // change.
                var h = value - System.Math.Tan(Angle.ToRadian(Theta * 0.5)) * Deflection;
                primitive.StraightOfLower = h;
                BasePoint = o;
            }
        }
    }

    /// <summary>
    /// The upper end uses the same tangent-length relation: DepthOfUpper equals StraightOfUpper
    /// plus tan(Theta/2) × Deflection. The setter stores the depth minus that length into
    /// StraightOfUpper and also keeps BasePoint fixed.
    /// </summary>
    public double DepthOfUpper
    {
        get
        {
            var h = System.Math.Tan(Angle.ToRadian(Theta * 0.5)) * Deflection;
            return primitive.StraightOfUpper + h;
        }
        set
        {
            value = Calc.RoundEntity(value);
            if (DepthOfUpper != value)
            {
                Backup();
                var o = BasePoint;
                var h = value - System.Math.Tan(Angle.ToRadian(Theta * 0.5)) * Deflection;
                primitive.StraightOfUpper = h;
                BasePoint = o;
            }
        }
    }

    /// <summary>
    /// The straight lengths are rounded and, like Deflection, preserve BasePoint. With
    /// ArrangeBaseID 1 the upper centre is written back after the change, so the lower centre
    /// absorbs it.
    /// </summary>
    public double StraightOfLower
    {
        get => primitive.StraightOfLower;
        set
        {
            value = Calc.RoundEntity(value);
            if (StraightOfLower != value)
            {
                Backup();
                var o = BasePoint;
                primitive.StraightOfLower = value;
                BasePoint = o;
            }
        }
    }

    public double StraightOfUpper
    {
        get => primitive.StraightOfUpper;
        set
        {
            value = Calc.RoundEntity(value);
            if (StraightOfUpper != value)
            {
                Backup();
                var o = BasePoint;
                primitive.StraightOfUpper = value;
                BasePoint = o;
            }
        }
    }

    /// <summary>
    /// Choosing the anchor only changes which point BasePoint reports and sets; no geometry moves.
    /// Values 0, 1 and 2 select the lower centre, the upper centre and the focus. Any other value
    /// makes the getter fall back to the lower centre and makes the setter move nothing after its
    /// Backup().
    /// </summary>
    public int ArrangeBaseID
    {
        get => arrangeBaseID;
        set
        {
            if (arrangeBaseID != value)
            {
                Backup();
                arrangeBaseID = value;
            }
        }
    }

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
                    return FocusPoint;
            }

            return CenterPointOfLower;
        }
        // The whole shape moves by placing the lower centre. For anchor 1 or 2, the current offset
        // from the lower centre to the anchor is subtracted from the target. For anchor 1 with
        // lower (0,0,0), upper (100,100,0) and target (110,100,0), the offset is (100,100,0) and
        // the new lower centre is (10,0,0). Equality here is exact, unlike the IsNear tests in the
        // point setters.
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
                case 1:
                {
                    var o = CenterPointOfLower;
                    var v = CenterPointOfUpper - o;
                    var p = value - v;
                    primitive.ShapeOfLower.Center = p;
                    break;
                }
                case 2:
                {
                    var o = CenterPointOfLower;
                    var v = FocusPoint - o;
                    var p = value - v;
                    primitive.ShapeOfLower.Center = p;
                    break;
                }
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// The focus point is the primitive's bend centre. The setter, like the other point setters
    /// below, moves the entire shape through BasePoint by the difference between the target and the
    /// current point. A target for which IsNear is true is ignored.
    /// </summary>
    public Math.Point FocusPoint
    {
        get
        {
            var ret = primitive.GetBendCenterPoint();
            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            var curV = FocusPoint;
            if (curV.IsNear(value))
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            var v = value - FocusPoint;
            var p = BasePoint + v;
            BasePoint = p;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Reads the same GetBendCenterPoint as FocusPoint, so both names report and move the same
    /// point. CreateDrawEntity and the Deflection tracker use this name.
    /// </summary>
    public Math.Point CenterPoint
    {
        get
        {
            var ret = primitive.GetBendCenterPoint();
            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            var curV = CenterPoint;
            if (curV.IsNear(value))
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            var v = value - CenterPoint;
            var p = BasePoint + v;
            BasePoint = p;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// For Theta up to 90, this point is the lower centre moved along Normal by DepthOfLower; for
    /// larger angles it is the pass-lower circle centre. GetParameter and CreateSearchPoints expose
    /// it only when Theta is 90 or less, while SetParameter accepts it at any angle.
    /// </summary>
    public Math.Point DeflectionPoint
    {
        get
        {
            if (primitive.Theta <= 90)
            {
                var v = primitive.ShapeOfLower.Normal * DepthOfLower;
                var ret = primitive.ShapeOfLower.Center + v;
                GC.KeepAlive(this);
                return ret;
            }

            GC.KeepAlive(this);
            return CenterPointOfPassLower;
        }

        set
        {
            var curV = DeflectionPoint;
            if (curV.IsNear(value))
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            var v = value - DeflectionPoint;
            var p = BasePoint + v;
            BasePoint = p;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Setting the lower centre translates the whole shape by the same delta through BasePoint. It
    /// never changes a length or the radius.
    /// </summary>
    public Math.Point CenterPointOfLower
    {
        get => primitive.ShapeOfLower.Center;
        set
        {
            var curV = CenterPointOfLower;
            if (curV.IsNear(value))
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            var v = value - CenterPointOfLower;
            var p = BasePoint + v;
            BasePoint = p;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Edge indices 0 to 3 of a circle are read as right, top, left and bottom, here and for every
    /// circle below. GetCylinderBendEdgePoints and the stretch logic rely on this order.
    /// </summary>
    public Math.Point RightPointOfLower
    {
        get
        {
            var ret = primitive.ShapeOfLower.get_Edge(0);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point TopPointOfLower
    {
        get
        {
            var ret = primitive.ShapeOfLower.get_Edge(1);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point LeftPointOfLower
    {
        get
        {
            var ret = primitive.ShapeOfLower.get_Edge(2);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point BottomPointOfLower
    {
        get
        {
            var ret = primitive.ShapeOfLower.get_Edge(3);
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// Like the lower centre, setting the upper centre translates the whole shape. It does not
    /// change the straight lengths or the angle.
    /// </summary>
    public Math.Point CenterPointOfUpper
    {
        get
        {
            var p = primitive.ShapeOfUpper;
            var ret = p.Center;
            GC.KeepAlive(this);
            return ret;
        }
        set
        {
            var curV = CenterPointOfUpper;
            if (curV.IsNear(value))
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();
            var v = value - CenterPointOfUpper;
            var p = BasePoint + v;
            BasePoint = p;
            GC.KeepAlive(this);
        }
    }

    public Math.Point RightPointOfUpper
    {
        get
        {
            var p = primitive.ShapeOfUpper;
            var ret = p.get_Edge(0);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point TopPointOfUpper
    {
        get
        {
            var P = primitive.ShapeOfUpper;
            var ret = P.get_Edge(1);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point LeftPointOfUpper
    {
        get
        {
            var P = primitive.ShapeOfUpper;
            var ret = P.get_Edge(2);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point BottomPointOfUpper
    {
        get
        {
            var p = primitive.ShapeOfUpper;
            var ret = p.get_Edge(3);
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// The pass-lower and pass-upper points are read-only. They can be snapped to and reported by
    /// GetParameter, but they have no setter and SetParameter does not accept them.
    /// </summary>
    public Math.Point CenterPointOfPassLower
    {
        get
        {
            var c = primitive.ShapeOfPassLower;
            var ret = c.Center;
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point RightPointOfPassLower
    {
        get
        {
            var c = primitive.ShapeOfPassLower;
            var ret = c.get_Edge(0);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point TopPointOfPassLower
    {
        get
        {
            var c = primitive.ShapeOfPassLower;
            var ret = c.get_Edge(1);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point LeftPointOfPassLower
    {
        get
        {
            var c = primitive.ShapeOfPassLower;
            var ret = c.get_Edge(2);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point BottomPointOfPassLower
    {
        get
        {
            var c = primitive.ShapeOfPassLower;
            var ret = c.get_Edge(3);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point CenterPointOfPassUpper
    {
        get
        {
            var c = primitive.ShapeOfPassUpper;
            var ret = c.Center;
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point RightPointOfPassUpper
    {
        get
        {
            var c = primitive.ShapeOfPassUpper;
            var ret = c.get_Edge(0);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point TopPointOfPassUpper
    {
        get
        {
            var c = primitive.ShapeOfPassUpper;
            var ret = c.get_Edge(1);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point LeftPointOfPassUpper
    {
        get
        {
            var c = primitive.ShapeOfPassUpper;
            var ret = c.get_Edge(2);
            GC.KeepAlive(this);
            return ret;
        }
    }

    public Math.Point BottomPointOfPassUpper
    {
        get
        {
            var c = primitive.ShapeOfPassUpper;
            var ret = c.get_Edge(3);
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// IndexerName makes this indexer appear as OnLineCircumOfUpper. It returns the point of the
    /// upper circle at the given angle and serves the OnLineOfUpper parameter.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("OnLineCircumOfUpper")]
    public Math.Point this[double angle]
    {
        get
        {
            var c = primitive.ShapeOfUpper;
            var ret = c.GetPointInCircumference(angle);
            GC.KeepAlive(this);
            return ret;
        }
    }

    /// <summary>
    /// This is the lower-circle counterpart of the indexer, written as a get_ method marked
    /// SpecialName. GetParameter uses it for OnLineOfLower.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public Math.Point get_OnLineCircumOfLower(double angle)
    {
        var ret = primitive.ShapeOfLower.GetPointInCircumference(angle);
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Collects eight points in a fixed order: indices 0–3 are the lower circle's right, top, left
    /// and bottom edges, and 4–7 are the same edges of the upper circle. GetStretchType reads the
    /// selection flags in this order, and CylinderBendStretch takes its direction vectors from
    /// these indices.
    /// </summary>
    private PointArray GetCylinderBendEdgePoints()
    {
        var pg = new PointArray();
        for (var i = 0; i < 4; i++)
        {
            var p = primitive.ShapeOfLower.get_Edge(i);
            pg.Add(p);
        }

        for (var i = 0; i < 4; i++)
        {
            var p = primitive.ShapeOfUpper;
            var pt = p.get_Edge(i);
            pg.Add(pt);
        }

        GC.KeepAlive(this);

        return pg;
    }

    /// <summary>
    /// Turns the selection flags of the eight edge points into stretch codes: 4 whole lower end, 5
    /// whole upper end, 0/1 lower left/right, 2/3 upper left/right, 6 top side, 7 bottom side.
    /// Fewer than eight flags, or all eight selected, give an empty list, and Stretch then does
    /// nothing. Each code is added at most once, so a single Remove clears it completely.
    /// </summary>
    private Int32Collection GetStretchType(bool[] cornerFlag)
    {
        var pt = new Int32Collection();
        if (cornerFlag.Length >= 8)
        {
            var c0 = cornerFlag[0];
            if (c0 && cornerFlag[1] && cornerFlag[2] && cornerFlag[3] && cornerFlag[4] && cornerFlag[5] &&
                cornerFlag[6] && cornerFlag[7])
                return pt;

            // A whole lower end wins over a whole upper end: code 5 is considered only when the
            // lower end is not fully selected.
            if (c0 && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
                pt.Add(4);
            else if (cornerFlag[4] && cornerFlag[5] && cornerFlag[6] && cornerFlag[7])
                pt.Add(5);

            // Side codes of one end are suppressed when the other end is selected whole. Lower
            // left (flag 2) gives 0 and lower right (flag 0) gives 1; upper left (flag 6) gives 2
            // and upper right (flag 4) gives 3.
            if (!pt.Contains(5))
            {
                if (cornerFlag[2])
                    pt.Add(0);

                if (cornerFlag[0])
                    pt.Add(1);
            }

            if (!pt.Contains(4))
            {
                if (cornerFlag[6])
                    pt.Add(2);

                if (cornerFlag[4])
                    pt.Add(3);
            }

            // Top and bottom codes are added only when nothing else was chosen. This check runs
            // before the cancellations below, so a list emptied by them stays empty.
            if (pt.Count == 0)
            {
                if (cornerFlag[1] || cornerFlag[5])
                    pt.Add(6);

                if (cornerFlag[3] || cornerFlag[7])
                    pt.Add(7);
            }

            // Opposite sides selected together cancel. For flags 0 and 2 alone, codes 1 and 0 are
            // added and then removed here, leaving an empty result. With the whole lower end
            // selected (flags 0–3), code 4 blocks this removal and the result is {4, 0, 1}.
            if (!pt.Contains(4) && pt.Contains(0) && pt.Contains(1))
            {
                pt.Remove(0);
                pt.Remove(1);
            }

            if (!pt.Contains(5) && pt.Contains(2) && pt.Contains(3))
            {
                pt.Remove(2);
                pt.Remove(3);
            }

            // Lower left with upper right cancel, as do lower right with upper left, and top with
            // bottom.
            if (pt.Contains(0) && pt.Contains(3))
            {
                pt.Remove(0);
                pt.Remove(3);
            }

            if (pt.Contains(1) && pt.Contains(2))
            {
                pt.Remove(1);
                pt.Remove(2);
            }

            if (pt.Contains(6) && pt.Contains(7))
            {
                pt.Remove(6);
                pt.Remove(7);
            }
        }

        GC.KeepAlive(this);
        return pt;
    }

    /// <summary>
    /// Applies the codes in one of three ways. With 4 or 5 present, each code is applied in list
    /// order, and later codes read values already changed by earlier ones. Without 4 or 5, codes
    /// 6/7 alone change only the radius, while side codes 0–3 change radius and Deflection
    /// together. Deleting the entity returns at once, skipping the remaining codes and the final
    /// rounding.
    /// </summary>
    private void CylinderBendStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
    {
        if (stretchTypes.Contains(4) || stretchTypes.Contains(5))
        {
            foreach (var stretchType in stretchTypes)
                if (stretchType == 0 || stretchType == 1 || stretchType == 2 || stretchType == 3)
                {
                    // upVector points from the lower right edge to the lower left edge. Codes 2
                    // and 3 measure the stretch along the matching upper direction, but the centre
                    // moves below still use upVector.
                    var p0 = solid[0];
                    var p2 = solid[2];
                    var cuVector = p2 - p0;
                    var upVector = cuVector.UnitVector();
                    var unitV = upVector;
                    if (stretchType == 2 || stretchType == 3)
                    {
                        var p4 = solid[4];
                        var p6 = solid[6];
                        var clVector = p6 - p4;
                        unitV = clVector.UnitVector();
                    }

                    // Half the stretch distance is used, negated for the right-side codes 1 and 3.
                    // This branch writes Deflection and the lower centre only; r is a working
                    // value.
                    var v = arg.GetStretchValue(unitV);
                    v *= 0.5;
                    if (stretchType == 1 || stretchType == 3)
                        v = -v;

                    var r = Radius + v;
                    double d = Deflection;
                    switch (stretchType)
                    {
                        case 0:
                        case 2:
                            // For left codes, Deflection shrinks by v. For example, Radius 10,
                            // Deflection 50 and a stretch of 8 give v 4, r 14 and d 46. Since 14 <
                            // 46, the lower centre moves 4 along upVector.
                            d = Radius - r + d;
                            if (r >= d)
                            {
                                d = primitive.ShapeOfLower.Radius * 0.5;
                                var diruV = primitive.ShapeOfLower.Radius;
                                var addV = upVector * (Deflection - diruV);
                                primitive.ShapeOfLower.Center += addV;
                            }
                            else
                            {
                                var subV = upVector * (Radius - r);
                                primitive.ShapeOfLower.Center -= subV;
                            }

                            break;
                        case 1:
                        case 3:
                            // For right codes, d becomes Deflection + v, with v already negated. A
                            // stretch of 8 gives v −4, r 6 and d 46, and the centre moves 4 along
                            // upVector. When r reaches d, Deflection is set to Radius and the
                            // centre stays.
                            d -= Radius - r;
                            if (r >= d)
                            {
                                d = Radius;
                            }
                            else
                            {
                                var addV = upVector * (Radius - r);
                                primitive.ShapeOfLower.Center += addV;
                            }

                            break;
                    }

                    d = Calc.Round(d);
                    primitive.Deflection = d;
                }
                else if (stretchType == 4 || stretchType == 5)
                {
                    // Code 4 stretches along the reversed lower normal and code 5 along the upper
                    // normal.
                    Math.Point stretchV;
                    if (stretchType == 4)
                        stretchV = -primitive.ShapeOfLower.Normal;
                    else
                        stretchV = primitive.ShapeOfUpper.Normal;

                    var v = arg.GetStretchValue(stretchV);
                    if (stretchType == 4)
                    {
                        // The new lower straight length comes from Calc.GetAboveMinimumValue,
                        // applied to the current length and the stretch. If the lower straight
                        // part plus the stretch falls below 0.01, Theta is near zero, and the
                        // upper straight part plus the new value is also below 0.01, the entity is
                        // deleted instead.
                        var sol = Calc.GetAboveMinimumValue(true, StraightOfLower, v);
                        if (StraightOfLower + v < 0.01 &&
                            Calc.IsNearZero(Theta, 0.01) &&
                            StraightOfUpper + sol < 0.01)
                        {
                            Delete();
                            GC.KeepAlive(this);
                            return;
                        }

                        sol = Calc.Round(sol);
                        // The lower centre moves along the stretch direction by the change in
                        // length. Growing the lower straight part from 20 to 35 moves the centre
                        // 15 along stretchV.
                        var moveV = stretchV * (sol - StraightOfLower);
                        primitive.ShapeOfLower.Center += moveV;
                        primitive.StraightOfLower = sol;
                    }
                    else
                    {
                        var sou = Calc.GetAboveMinimumValue(true, StraightOfUpper, v);
                        if (StraightOfUpper + v < 0.01 &&
                            Calc.IsNearZero(Theta, 0.01) &&
                            StraightOfLower + sou < 0.01)
                        {
                            Delete();
                            GC.KeepAlive(this);
                            return;
                        }

                        sou = Calc.Round(sou);
                        // For the upper end only the new length is stored; the lower centre is not
                        // moved.
                        primitive.StraightOfUpper = sou;
                    }
                }
        }
        else if (!stretchTypes.Contains(0) && !stretchTypes.Contains(1) &&
                 !stretchTypes.Contains(2) && !stretchTypes.Contains(3))
        {
            // Top/bottom stretching: sideU points from the lower bottom edge to the lower top
            // edge, and v is half the stretch, negated for the bottom code 7. A resulting radius
            // under 0.01 deletes the entity.
            if (stretchTypes.Contains(6) || stretchTypes.Contains(7))
            {
                var p1 = solid[1];
                var p3 = solid[3];
                var sideVector = p1 - p3;
                var sideU = sideVector.UnitVector();
                var v = arg.GetStretchValue(sideU);
                v *= 0.5;
                if (stretchTypes.Contains(7))
                    v = -v;

                var r = Radius + v;
                if (r < 0.01)
                {
                    Delete();
                    GC.KeepAlive(this);
                    return;
                }

                // The radius is capped at Deflection, and the centre moves by the radius change so
                // the opposite side stays put. For example, Radius 10 with a stretch of 8 on code
                // 6 gives r 14. The centre moves 4 along sideU, which keeps the bottom at the old
                // centre − 10·sideU.
                if (stretchTypes.Contains(6))
                {
                    if (r >= Deflection)
                        r = Deflection;

                    var moveV = sideU * (Radius - r);
                    primitive.ShapeOfLower.Center -= moveV;
                }
                else if (stretchTypes.Contains(7))
                {
                    if (r >= Deflection)
                        r = Deflection;

                    var moveV = sideU * (Radius - r);
                    primitive.ShapeOfLower.Center += moveV;
                }

                r = Calc.Round(r);
                primitive.ShapeOfLower.Radius = r;
            }
        }
        else
        {
            // Side stretching without a whole end works as follows. Left or right codes on both
            // circles (0 with 2, or 1 with 3) use the unit sum of the lower and upper
            // across-directions. Otherwise the stretch is measured along the direction of the
            // single end involved.
            var p0 = solid[0];
            var p2 = solid[2];
            var cuVector = p2 - p0;
            var upVector = cuVector.UnitVector();
            var p4 = solid[4];
            var p6 = solid[6];
            var clVector = p6 - p4;
            var clU = clVector.UnitVector();
            double v;
            if (stretchTypes.Contains(0) && stretchTypes.Contains(2) ||
                stretchTypes.Contains(1) && stretchTypes.Contains(3))
            {
                var all = upVector + clU;
                var tU = all.UnitVector();
                v = arg.GetStretchValue(tU);
                v *= 0.5;
                if (stretchTypes.Contains(1) && stretchTypes.Contains(3))
                    v = -v;
            }
            else
            {
                var dirV = upVector;
                if (stretchTypes.Contains(2) || stretchTypes.Contains(3))
                    dirV = clU;

                v = arg.GetStretchValue(dirV);
                v *= 0.5;
                if (stretchTypes.Contains(1) || stretchTypes.Contains(3))
                    v = -v;
            }

            var r = Radius + v;
            if (r < 0.01)
            {
                Delete();
                GC.KeepAlive(this);
                return;
            }

            var d = Deflection;
            // For left codes the right edge stays put. Radius 10, Deflection 50 and a stretch of 8
            // give v 4, r 14 and d 46. The centre moves 4 along upVector, so the right edge stays
            // at the old centre − 10·upVector. If r reaches d, both become their average: Radius
            // 10 and Deflection 20 with v 6 give 15 and 15.
            if (!stretchTypes.Contains(1) && !stretchTypes.Contains(3))
            {
                d = Radius - r + d;
                if (r >= d)
                {
                    d = (Radius + Deflection) * 0.5;
                    r = (Radius + Deflection) * 0.5;
                    var normV = -upVector * (Radius - r);
                    primitive.ShapeOfLower.Center += normV;
                }
                else
                {
                    var normV = -upVector * (Radius - r);
                    primitive.ShapeOfLower.Center += normV;
                }
            }
            else
            {
                // For right codes, Deflection drops by the radius loss. A stretch of 8 gives v −4,
                // r 6 and d 46, and the centre moves 4 along upVector, which keeps the left edge
                // at the old centre + 10·upVector.
                d -= Radius - r;
                var addV = upVector * (Radius - r);
                primitive.ShapeOfLower.Center += addV;
            }

            // Both values are rounded with Calc.Round before they are stored.
            d = Calc.Round(d);
            r = Calc.Round(r);
            primitive.ShapeOfLower.Radius = r;
            primitive.Deflection = d;
        }

        // The lower centre is rounded last; paths that delete the entity return before reaching
        // this line.
        primitive.ShapeOfLower.Center.Round();
        GC.KeepAlive(this);
    }

    public override string EntityType => "General.CylinderBend.CylinderBend";

    /// <summary>
    /// A new entity is filled through Copy, so the clone receives its own primitive holding the
    /// source's values and the same anchor choice.
    /// </summary>
    public override DbEntity Clone()
    {
        var ret = new CylinderBend();
        ret.Copy(this);
        return ret;
    }

    /// <summary>
    /// Base data is always copied. The primitive and the anchor choice are copied only when the
    /// source is a CylinderBend, so copying from another entity type leaves the shape unchanged.
    /// </summary>
    public override void Copy(DbEntity sourceEntity)
    {
        base.Copy(sourceEntity);
        if (sourceEntity is CylinderBend ce)
        {
            primitive.Copy(ce.primitive);
            arrangeBaseID = ce.arrangeBaseID;
        }
    }

    /// <summary>
    /// Reading goes straight to the fields and the primitive, bypassing the setters. No Backup(),
    /// rounding or BasePoint preservation happens, and the primitive's keys use an empty prefix.
    /// </summary>
    public override void Read(DictionaryReader reader)
    {
        string valStr = null;
        // BaseFloorName is stored into the base-class field baseFloor before base.Read runs.
        reader.ReadString("BaseFloorName", ref valStr);
        baseFloor = valStr;
        base.Read(reader);
        primitive.Read(reader, "");
        reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes the same keys that Read reads, in a different order.
    /// </summary>
    public override void Write(DictionaryWriter writer)
    {
        base.Write(writer);
        primitive.Write(writer, "");
        writer.WriteString("BaseFloorName", baseFloor);
        writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The base class gets the first chance to answer. Remaining names are normalised by
    /// StringConvert.GetParameterName before matching. Lengths and angles are rounded with
    /// Calc.RoundEntity before formatting, points are formatted with ToString, and an unmatched
    /// name returns false. The names are the strings CreateSearchPoints registers, and MeasureMove
    /// fetches points through this method.
    /// </summary>
    public override bool GetParameter(string name, ref string value)
    {
        if (base.GetParameter(name, ref value))
            return true;

        var n = StringConvert.GetParameterName(name);
        if (n == "Normal")
        {
            value = Normal.ToString();
        }
        else if (n == "Vector")
        {
            value = Vector.ToString();
        }
        else if (n == "YVector")
        {
            value = YVector.ToString();
        }
        else if (n == "PenColor")
        {
            var val = PenColor;
            value = val.ToString();
        }
        else if (n == "PenWidth")
        {
            var val = PenWidth;
            value = val.ToString();
        }
        else if (n == "PenPattern")
        {
            var val = PenPattern;
            value = val.ToString();
        }
        else if (n == "HatchStyleType")
        {
            var val = HatchStyleType;
            value = val.ToString();
        }
        else if (n == "HatchPitch")
        {
            var val = HatchPitch;
            value = val.ToString();
        }
        else if (n == "HatchWidth")
        {
            var val = HatchWidth;
            value = val.ToString();
        }
        else if (n == "Paint")
        {
            var val = Paint;
            value = val.ToString();
        }
        else if (n == "CGColor")
        {
            var val = CGColor;
            value = val.ToString();
        }
        else if (n == "Diameter")
        {
            var val = Calc.RoundEntity(Diameter);
            value = val.ToString();
        }
        else if (n == "Radius")
        {
            var val = Calc.RoundEntity(Radius);
            value = val.ToString();
        }
        else if (n == "Length")
        {
            var val = Calc.RoundEntity(Length);
            value = val.ToString();
        }
        else if (n == "DepthOfLower")
        {
            var val = Calc.RoundEntity(DepthOfLower);
            value = val.ToString();
        }
        else if (n == "DepthOfUpper")
        {
            var val = Calc.RoundEntity(DepthOfUpper);
            value = val.ToString();
        }
        else if (n == "StraightOfLower")
        {
            var val = Calc.RoundEntity(StraightOfLower);
            value = val.ToString();
        }
        else if (n == "StraightOfUpper")
        {
            var val = Calc.RoundEntity(StraightOfUpper);
            value = val.ToString();
        }
        else if (n == "Theta")
        {
            var val = Calc.RoundEntity(Theta);
            value = val.ToString();
        }
        else if (n == "Deflection")
        {
            var val = Calc.RoundEntity(Deflection);
            value = val.ToString();
        }
        else if (n == "HideShapeOfUpper")
        {
            var val = HideShapeOfUpper;
            value = val.ToString();
        }
        else if (n == "HideShapeOfLower")
        {
            var val = HideShapeOfLower;
            value = val.ToString();
        }
        else if (n == "ArrangeBaseOfBend")
        {
            // ArrangeBaseOfBend is the parameter name for ArrangeBaseID, here and in SetParameter.
            var val = ArrangeBaseID;
            value = val.ToString();
        }
        else if (n == "BasePoint")
        {
            var val = BasePoint;
            value = val.ToString();
        }
        else if (n == "FocusPoint")
        {
            var val = FocusPoint;
            value = val.ToString();
        }
        else if (n == "CenterPoint")
        {
            var val = CenterPoint;
            value = val.ToString();
        }
        else if (n == "DeflectionPoint" && Theta <= 90)
        {
            // DeflectionPoint answers only when Theta is 90 or less. For larger angles the name
            // falls through to the last branch and the call returns false.
            var val = DeflectionPoint;
            value = val.ToString();
        }
        else if (n == "CenterPointOfLower")
        {
            var val = CenterPointOfLower;
            value = val.ToString();
        }
        else if (n == "RightPointOfLower")
        {
            var val = RightPointOfLower;
            value = val.ToString();
        }
        else if (n == "TopPointOfLower")
        {
            var val = TopPointOfLower;
            value = val.ToString();
        }
        else if (n == "LeftPointOfLower")
        {
            var val = LeftPointOfLower;
            value = val.ToString();
        }
        else if (n == "BottomPointOfLower")
        {
            var val = BottomPointOfLower;
            value = val.ToString();
        }
        else if (n == "CenterPointOfUpper")
        {
            var val = CenterPointOfUpper;
            value = val.ToString();
        }
        else if (n == "RightPointOfUpper")
        {
            var val = RightPointOfUpper;
            value = val.ToString();
        }
        else if (n == "TopPointOfUpper")
        {
            var val = TopPointOfUpper;
            value = val.ToString();
        }
        else if (n == "LeftPointOfUpper")
        {
            var val = LeftPointOfUpper;
            value = val.ToString();
        }
        else if (n == "BottomPointOfUpper")
        {
            var val = BottomPointOfUpper;
            value = val.ToString();
        }
        else if (n == "CenterPointOfPassLower")
        {
            var val = CenterPointOfPassLower;
            value = val.ToString();
        }
        else if (n == "RightPointOfPassLower")
        {
            var val = RightPointOfPassLower;
            value = val.ToString();
        }
        else if (n == "TopPointOfPassLower")
        {
            var val = TopPointOfPassLower;
            value = val.ToString();
        }
        else if (n == "LeftPointOfPassLower")
        {
            var val = LeftPointOfPassLower;
            value = val.ToString();
        }
        else if (n == "BottomPointOfPassLower")
        {
            var val = BottomPointOfPassLower;
            value = val.ToString();
        }
        else if (n == "CenterPointOfPassUpper")
        {
            var val = CenterPointOfPassUpper;
            value = val.ToString();
        }
        else if (n == "RightPointOfPassUpper")
        {
            var val = RightPointOfPassUpper;
            value = val.ToString();
        }
        else if (n == "TopPointOfPassUpper")
        {
            var val = TopPointOfPassUpper;
            value = val.ToString();
        }
        else if (n == "LeftPointOfPassUpper")
        {
            var val = LeftPointOfPassUpper;
            value = val.ToString();
        }
        else if (n == "BottomPointOfPassUpper")
        {
            var val = BottomPointOfPassUpper;
            value = val.ToString();
        }
        else
        {
            // Any other name may carry an angle in brackets, read from the raw name with 0 as the
            // default. Only OnLineOfLower and OnLineOfUpper use it.
            var angle = StringConvert.GetParameterBracketToDouble(name, 0);
            if (n == "OnLineOfLower")
            {
                var pt = get_OnLineCircumOfLower(angle);
                value = pt.ToString();
            }
            else if (n == "OnLineOfUpper")
            {
                var pt = this[angle];
                value = pt.ToString();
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
    /// After the base class, names are matched as given, without GetParameterName. Each value goes
    /// through the matching property setter, so rounding, Backup() and BasePoint preservation apply
    /// just as for direct assignment. Names without a branch here, such as Length, Normal, Vector
    /// and the edge points, return false.
    /// </summary>
    public override bool SetParameter(string name, string value)
    {
        if (base.SetParameter(name, value))
            return true;

        if (name == "PenColor")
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
        else if (name == "Diameter")
        {
            Diameter = StringConvert.ToDouble(value);
        }
        else if (name == "Radius")
        {
            Radius = StringConvert.ToDouble(value);
        }
        else if (name == "DepthOfLower")
        {
            DepthOfLower = StringConvert.ToDouble(value);
        }
        else if (name == "DepthOfUpper")
        {
            DepthOfUpper = StringConvert.ToDouble(value);
        }
        else if (name == "StraightOfLower")
        {
            StraightOfLower = StringConvert.ToDouble(value);
        }
        else if (name == "StraightOfUpper")
        {
            StraightOfUpper = StringConvert.ToDouble(value);
        }
        else if (name == "Theta")
        {
            Theta = StringConvert.ToDouble(value);
        }
        else if (name == "Deflection")
        {
            Deflection = StringConvert.ToDouble(value);
        }
        else if (name == "HideShapeOfUpper")
        {
            HideShapeOfUpper = StringConvert.ToBoolean(value);
        }
        else if (name == "HideShapeOfLower")
        {
            HideShapeOfLower = StringConvert.ToBoolean(value);
        }
        else if (name == "ArrangeBaseOfBend")
        {
            ArrangeBaseID = StringConvert.ToInt32(value);
        }
        else if (name == "BasePoint")
        {
            // Points are parsed with Math.Point.Parse; MeasureMove parses the output of
            // GetParameter with the same method.
            var v = Math.Point.Parse(value);
            BasePoint = v;
        }
        else if (name == "CenterPointOfLower")
        {
            var v = Math.Point.Parse(value);
            CenterPointOfLower = v;
        }
        else if (name == "CenterPointOfUpper")
        {
            var v = Math.Point.Parse(value);
            CenterPointOfUpper = v;
        }
        else if (name == "FocusPoint")
        {
            var v = Math.Point.Parse(value);
            FocusPoint = v;
        }
        else if (name == "CenterPoint")
        {
            var v = Math.Point.Parse(value);
            CenterPoint = v;
        }
        else if (name == "DeflectionPoint")
        {
            var v = Math.Point.Parse(value);
            DeflectionPoint = v;
        }
        else
        {
            GC.KeepAlive(this);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks every rule and collects all messages instead of stopping at the first failure. The
    /// rules are: radius at least 0.01, Deflection at least 0.01 and not below Radius, Theta from 0
    /// to 360, and neither straight length negative. errs may be null, in which case only the
    /// result is returned.
    /// </summary>
    public override bool CheckParameters(StringCollection errs)
    {
        var ret = true;
        if (Radius < 0.01)
        {
            ret = false;
            if (errs != null)
                errs.Add("直径、もしくは半径に0以下の数値は指定できません");
        }

        if (Deflection < 0.01)
        {
            ret = false;
            if (errs != null)
                errs.Add("偏差に0以下の数値は指定できません");
        }

        if (Deflection < Radius)
        {
            ret = false;
            if (errs != null)
                errs.Add("半径と偏差の関係は、偏差が半径以上である必要があります");
        }

        if (Theta > 360)
        {
            ret = false;
            if (errs != null)
                errs.Add("傾き角度に360より大きい数値は指定できません");
        }

        if (Theta < 0)
        {
            ret = false;
            if (errs != null)
                errs.Add("傾き角度に0未満の数値は指定できません");
        }

        if (StraightOfLower < 0)
        {
            ret = false;
            if (errs != null)
                errs.Add("下部側の直部長さに0未満の数値は指定できません");
        }

        if (StraightOfUpper < 0)
        {
            ret = false;
            if (errs != null)
                errs.Add("上部側の直部長さに0未満の数値は指定できません");
        }

        // With the debug flag CheckParametersPass set, a failing check is logged and forced to
        // pass. The pen colour is also set to 1 through its setter, which can call Backup().
        if (Application.Debug)
        {
            if (Application.get_Debug("CheckParametersPass"))
            {
                if (!ret)
                {
                    Message.Debug("CheckParametersPass", "CheckParametersErr:CylinderBend");
                    PenColor = 1;
                    ret = true;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Parameter-link names carry a category prefix. The list includes Length and the individual
    /// geometry points, and omits BasePoint, Normal and Vector, which GetPropertyIDs does list.
    /// </summary>
    public override StringCollection GetParameterNamesOfParameterLink()
    {
        var ret = base.GetParameterNamesOfParameterLink();
        ret.Add("Design.PenColor");
        ret.Add("Design.PenWidth");
        ret.Add("Design.PenPattern");
        ret.Add("Design.HatchStyleType");
        ret.Add("Design.HatchPitch");
        ret.Add("Design.HatchWidth");
        ret.Add("Design.Paint");
        ret.Add("Design.CGColor");
        ret.Add("Shape.Diameter");
        ret.Add("Shape.Radius");
        ret.Add("Shape.DepthOfLower");
        ret.Add("Shape.DepthOfUpper");
        ret.Add("Shape.StraightOfLower");
        ret.Add("Shape.StraightOfUpper");
        ret.Add("Shape.Length");
        ret.Add("Shape.Theta");
        ret.Add("Shape.Deflection");
        ret.Add("Display.HideShapeOfUpper");
        ret.Add("Display.HideShapeOfLower");
        ret.Add("Geometry.ArrangeBaseOfBend");
        ret.Add("Geometry.CenterPointOfLower");
        ret.Add("Geometry.CenterPointOfUpper");
        ret.Add("Geometry.FocusPoint");
        ret.Add("Geometry.CenterPoint");
        ret.Add("Geometry.DeflectionPoint");
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Property IDs add BasePoint, Normal and Vector but not the individual geometry points.
    /// GetPropertyState marks Length, Normal and Vector read-only.
    /// </summary>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        var ret = base.GetPropertyIDs(arg);
        ret.Add("Design.PenColor");
        ret.Add("Design.PenWidth");
        ret.Add("Design.PenPattern");
        ret.Add("Design.HatchStyleType");
        ret.Add("Design.HatchPitch");
        ret.Add("Design.HatchWidth");
        ret.Add("Design.Paint");
        ret.Add("Design.CGColor");
        ret.Add("Shape.Diameter");
        ret.Add("Shape.Radius");
        ret.Add("Shape.DepthOfLower");
        ret.Add("Shape.DepthOfUpper");
        ret.Add("Shape.StraightOfLower");
        ret.Add("Shape.StraightOfUpper");
        ret.Add("Shape.Length");
        ret.Add("Shape.Theta");
        ret.Add("Shape.Deflection");
        ret.Add("Display.HideShapeOfUpper");
        ret.Add("Display.HideShapeOfLower");
        ret.Add("Geometry.ArrangeBaseOfBend");
        ret.Add("Geometry.BasePoint");
        ret.Add("Geometry.Normal");
        ret.Add("Geometry.Vector");
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Only IDs that the base class leaves as None are decided here. Hatch pitch and width are
    /// editable only while HatchStyleType is above 0. Length, Normal and Vector are read-only, and
    /// unknown IDs stay None.
    /// </summary>
    public override PropertyState GetPropertyState(string propertyID)
    {
        var ret = base.GetPropertyState(propertyID);
        if (ret == PropertyState.None)
            switch (propertyID)
            {
                case "Design.PenColor":
                    ret = PropertyState.Normal;
                    break;
                case "Design.PenWidth":
                    ret = PropertyState.Normal;
                    break;
                case "Design.PenPattern":
                    ret = PropertyState.Normal;
                    break;
                case "Design.HatchStyleType":
                    ret = PropertyState.Normal;
                    break;
                case "Design.HatchPitch":
                    ret = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                    break;
                case "Design.HatchWidth":
                    ret = HatchStyleType > 0 ? PropertyState.Normal : PropertyState.ReadOnly;
                    break;
                case "Design.Paint":
                    ret = PropertyState.Normal;
                    break;
                case "Design.CGColor":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.Diameter":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.Radius":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.DepthOfLower":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.DepthOfUpper":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.StraightOfLower":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.StraightOfUpper":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.Length":
                    ret = PropertyState.ReadOnly;
                    break;
                case "Shape.Theta":
                    ret = PropertyState.Normal;
                    break;
                case "Shape.Deflection":
                    ret = PropertyState.Normal;
                    break;
                case "Display.HideShapeOfUpper":
                    ret = PropertyState.Normal;
                    break;
                case "Display.HideShapeOfLower":
                    ret = PropertyState.Normal;
                    break;
                case "Geometry.ArrangeBaseOfBend":
                    ret = PropertyState.Normal;
                    break;
                case "Geometry.BasePoint":
                    ret = PropertyState.Normal;
                    break;
                case "Geometry.Normal":
                    ret = PropertyState.ReadOnly;
                    break;
                case "Geometry.Vector":
                    ret = PropertyState.ReadOnly;
                    break;
            }

        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// A null base draw entity means nothing is drawn. In drawings-comparison mode an unpainted
    /// primitive is cloned and given Paint 1; in check mode a clone gets the check colour. At most
    /// one clone is made, and this method does not alter the stored primitive.
    /// </summary>
    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
        var drawEntity = CreateBasicDrawEntity(drawingSurface);
        if (drawEntity == null)
            return null;

        Primitive prim = primitive;
        var isEqualize = false;
        if (DrawingsComparison)
            if (prim.Paint == 0)
            {
                isEqualize = true;
                prim = prim.Clone();
                prim.Paint = (PaintFlags)1;
            }

        if (CheckMode)
        {
            if (!isEqualize)
                prim = prim.Clone();

            var col = GetDisplayCheckColor();
            prim.SetPenColor(col);
        }

        prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
        // The search range point is the bend centre, passed through the surface's transform matrix
        // and then its scale. With no surface it stays in model coordinates.
        var p = CenterPoint;
        if (drawingSurface != null)
        {
            var matrix = drawingSurface.TransformMatrix;
            p *= matrix;
            p *= drawingSurface.TransformScale;
        }

        var basePt = p;
        drawEntity.AddSearchRange((System.Drawing.PointF)basePt);
        GC.KeepAlive(this);
        return drawEntity;
    }

    /// <summary>
    /// Snap points use the same names GetParameter accepts: the centre and four edges of each of
    /// the four circles, plus CenterPoint. DeflectionPoint is added only while Theta is 90 or less,
    /// and on-line entries cover both end circles.
    /// </summary>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
        var ret = new SearchPoints();
        var p = CenterPointOfLower;
        ret.AddPoint(@"CenterPointOfLower", p, drawingSurface);
        p = RightPointOfLower;
        ret.AddPoint(@"RightPointOfLower", p, drawingSurface);
        p = LeftPointOfLower;
        ret.AddPoint(@"LeftPointOfLower", p, drawingSurface);
        p = TopPointOfLower;
        ret.AddPoint(@"TopPointOfLower", p, drawingSurface);
        p = BottomPointOfLower;
        ret.AddPoint(@"BottomPointOfLower", p, drawingSurface);
        p = CenterPointOfUpper;
        ret.AddPoint(@"CenterPointOfUpper", p, drawingSurface);
        p = RightPointOfUpper;
        ret.AddPoint(@"RightPointOfUpper", p, drawingSurface);
        p = LeftPointOfUpper;
        ret.AddPoint(@"LeftPointOfUpper", p, drawingSurface);
        p = TopPointOfUpper;
        ret.AddPoint(@"TopPointOfUpper", p, drawingSurface);
        p = BottomPointOfUpper;
        ret.AddPoint(@"BottomPointOfUpper", p, drawingSurface);
        p = CenterPointOfPassLower;
        ret.AddPoint(@"CenterPointOfPassLower", p, drawingSurface);
        p = RightPointOfPassLower;
        ret.AddPoint(@"RightPointOfPassLower", p, drawingSurface);
        p = LeftPointOfPassLower;
        ret.AddPoint(@"LeftPointOfPassLower", p, drawingSurface);
        p = TopPointOfPassLower;
        ret.AddPoint(@"TopPointOfPassLower", p, drawingSurface);
        p = BottomPointOfPassLower;
        ret.AddPoint(@"BottomPointOfPassLower", p, drawingSurface);
        p = CenterPointOfPassUpper;
        ret.AddPoint(@"CenterPointOfPassUpper", p, drawingSurface);
        p = RightPointOfPassUpper;
        ret.AddPoint(@"RightPointOfPassUpper", p, drawingSurface);
        p = LeftPointOfPassUpper;
        ret.AddPoint(@"LeftPointOfPassUpper", p, drawingSurface);
        p = TopPointOfPassUpper;
        ret.AddPoint(@"TopPointOfPassUpper", p, drawingSurface);
        p = BottomPointOfPassUpper;
        ret.AddPoint(@"BottomPointOfPassUpper", p, drawingSurface);
        p = CenterPoint;
        ret.AddPoint(@"CenterPoint", p, drawingSurface);
        if (Theta <= 90)
        {
            p = DeflectionPoint;
            ret.AddPoint(@"DeflectionPoint", p, drawingSurface);
        }

        ret.AddOnLine(@"OnLineOfLower", primitive.ShapeOfLower, drawingSurface);
        var c = primitive.ShapeOfUpper;
        ret.AddOnLine(@"OnLineOfUpper", c, drawingSurface);
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Trackers are built in a fixed order. First come four radius handles on the lower circle
    /// edges, then axis handles for the upper end, the lower end and Deflection. The angle handle
    /// follows, then rotate and move handles at BasePoint. The tracker names are the names the
    /// Modify methods dispatch on.
    /// </summary>
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
        var trackers = new Trackers();
        Tracker tracker;

        var vU = YVector;
        var nU = Normal;
        var p = CenterPointOfLower;
        var t = TopPointOfLower;
        var name = "TopPointOfLower";
        // Each radius handle gets the outward direction of its edge: YVector for top, −YVector for
        // bottom, −Vector for left and Vector for right.
        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface, name, t, p, nU, vU, Radius, true, false);
        trackers.Add(tracker);
        vU = YVector * -1;
        nU = Normal;
        p = CenterPointOfLower;
        t = BottomPointOfLower;
        name = "BottomPointOfLower";
        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface, name, t, p, nU, vU, Radius, true, false);
        trackers.Add(tracker);
        vU = Vector * -1;
        nU = Normal;
        p = CenterPointOfLower;
        t = LeftPointOfLower;
        name = "LeftPointOfLower";
        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface, name, t, p, nU, vU, Radius, true, false);
        trackers.Add(tracker);
        vU = Vector;
        nU = Normal;
        p = CenterPointOfLower;
        t = RightPointOfLower;
        name = "RightPointOfLower";
        tracker = CreateModifyRadiusOfCircleTracker(drawingSurface, name, t, p, nU, vU, Radius, true, false);
        trackers.Add(tracker);
        ValleLia.Math.Point fromP;
        ValleLia.Math.Point toP;
        var c = primitive.ShapeOfUpper;
        toP = CenterPointOfUpper;
        fromP = CenterPointOfUpper;
        tracker =
            CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", fromP, toP, c.Normal);
        // For a looped primitive, the handle is shifted by a 24-unit offset turned by the
        // rotate-tracker angle plus 180 degrees. With angle 0 the offset is (−24, 0), giving Width
        // −24 and Height 0. An infinite or NaN angle is treated as 0.
        if (tracker != null)
            if (primitive.IsLoop())
            {
                var v = Vector;
                var normV = Normal;
                double angle = GetRotateTrackerAngle(normV, v, null);
                if (double.IsInfinity(angle) || double.IsNaN(angle))
                    angle = 0;

                var wPt = new Math.Point(24.0, 0.0, 0.0);
                wPt.RotateZ(angle + 180);
                wPt.Round(0);
                tracker.Offset.Width = (int)wPt.X;
                tracker.Offset.Height = (int)-wPt.Y;
            }

        trackers.Add(tracker);
        nU = Normal * -1;
        p = CenterPointOfLower;
        t = CenterPointOfLower;
        tracker = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", t, p, nU);
        trackers.Add(tracker);
        // The Deflection handle starts at the bend centre. Its reference point pL is the
        // pass-lower centre rotated about the bend centre by Theta/2 around −YVector, and the axis
        // runs from pL toward the centre. ModifyOnAxis repeats this construction.
        var o = CenterPoint;
        var pL = CenterPointOfPassLower - o;
        var v2U = Matrix.RotationV(-YVector, Theta * 0.5);
        pL *= v2U;
        var oB = CenterPoint;
        pL += oB;
        var vN = CenterPoint - pL;
        var nP = vN.UnitVector();
        p = CenterPoint;
        tracker = CreateModifyOnAxisTracker(drawingSurface, "Deflection", p, pL, nP);
        trackers.Add(tracker);

        {
            // c0, c1 and c2 all refer to ShapeOfTheta. The handle sits at its edge 4 and turns
            // about its centre using its normal and vector. It is named CenterPointOfPassUpper,
            // the name ModifyAngle responds to.
            var c2 = primitive.ShapeOfTheta;
            var c1 = primitive.ShapeOfTheta;
            var c0 = primitive.ShapeOfTheta;
            var angle = 0d;
            var oP = c0.Center;
            var n = c1.Normal;
            var v2 = c2.Vector;
            var p2 = c0.get_Edge(4);
            var pE = p2;
            var nR = n;
            var vR = v2;
            var pE2 = oP;
            tracker = CreateModifyAngleTracker(drawingSurface, "CenterPointOfPassUpper", pE, pE2, nR, vR, angle);
            if (tracker != null)
            {
                if (primitive.IsLoop())
                {
                    var v = Vector;
                    var normV = Normal;
                    angle = GetRotateTrackerAngle(normV, v, null);
                    if (double.IsInfinity(angle) || double.IsNaN(angle))
                        angle = 0;

                    var wPt = new Math.Point(24.0, 0.0, 0.0);
                    wPt.RotateZ(angle + 180);
                    wPt.Round(0);
                    tracker.Offset.Width = (int)wPt.X;
                    tracker.Offset.Height = (int)-wPt.Y;
                }

                tracker.Mode = TrackerMode.ANGLE;
            }

            trackers.Add(tracker);
        }

        var v3 = Vector;
        var n3 = Normal;
        var oM = BasePoint;
        // The rotate handle's angle comes from Normal and Vector. Both the rotate and move handles
        // sit at BasePoint, so they follow the anchor choice.
        tracker = CreateRotateTracker(drawingSurface, oM, GetRotateTrackerAngle(n3, v3, null));
        trackers.Add(tracker);
        var oN = BasePoint;
        tracker = CreateMoveTracker(drawingSurface, oN);
        trackers.Add(tracker);
        GC.KeepAlive(this);
        return trackers;
    }

    /// <summary>
    /// Hidden-line items come straight from the primitive once the base hidden entity exists.
    /// </summary>
    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
        var hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
        if (hiddenEntity == null)
            return null;

        primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
        GC.KeepAlive(this);
        return hiddenEntity;
    }

    /// <summary>
    /// In check mode a clone receives the check colour as its CG colour, so the stored primitive
    /// keeps its own. The settings are cast to ShadingCreateSettings in both paths.
    /// </summary>
    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
        var shadingEntity = CreateBasicShadingEntity(shadingDocument);
        if (shadingEntity == null)
            return null;

        if (CheckMode)
        {
            var prim = primitive.Clone();
            var col = GetDisplayCheckColor();
            prim.SetCGColor(col);
            prim.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
        }
        else
        {
            primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
        }

        GC.KeepAlive(this);
        return shadingEntity;
    }

    public override Box GetBoundingBox()
    {
        var ret = primitive.GetBoundingBox();
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// The clip test uses BasePoint alone.
    /// </summary>
    public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
    {
        var p = BasePoint;
        var ret = clipBox.Intersects(p);
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Only another CylinderBend can match. External entities are compared through clones shifted
    /// by their ExternalBasePoint, so the stored primitives are not moved. Shapes count as near
    /// within a tolerance of 0.001.
    /// </summary>
    public override bool IsNearShape(Entity entity)
    {
        if (entity is not CylinderBend eBend)
            return false;

        var prim = primitive;
        var eP = eBend.primitive;
        if (IsExternal)
        {
            prim = (Primitives.CylinderBend)prim.Clone();
            var eBasePt = ExternalBasePoint;
            prim.Move(eBasePt);
        }

        if (eBend.IsExternal)
        {
            eP = (Primitives.CylinderBend)eP.Clone();
            var eBasePt = eBend.ExternalBasePoint;
            eP.Move(eBasePt);
        }

        if (!prim.IsNear(eP, 0.001))
        {
            GC.KeepAlive(this);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The interference normal and vector are the lower circle's Normal and Vector.
    /// </summary>
    public override Math.Point GetInterferenceNormal()
    {
        return Normal;
    }

    public override Math.Point GetInterferenceVector()
    {
        return Vector;
    }

    /// <summary>
    /// Shifts the primitive by the move vector; the anchor choice is unaffected.
    /// </summary>
    public virtual void Move(MoveArg arg)
    {
        Backup();
        primitive.Move(arg.MoveVector);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Rotation is about arg.BasePoint: the primitive is moved so the base point sits at the
    /// origin, rotated by the matrix, and moved back. With base (10,0,0), a point at (20,0,0) and a
    /// matrix turning +X into +Y, the point ends at (10,10,0).
    /// </summary>
    public virtual void Rotate(RotateArg arg)
    {
        Backup();
        var v = -arg.BasePoint;
        primitive.Move(v);
        primitive.Rotate(arg.RotateMatrix);
        primitive.Move(arg.BasePoint);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Uses the same move, transform and move-back sequence as Rotate, so scaling is about
    /// arg.BasePoint rather than the origin.
    /// </summary>
    public virtual void Scale(ScaleArg arg)
    {
        Backup();
        var v = -arg.BasePoint;
        primitive.Move(v);
        primitive.Scale(arg.Scale);
        primitive.Move(arg.BasePoint);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Mirrors along each axis whose flag is set, with the same sequence about arg.BasePoint.
    /// </summary>
    public virtual void Reverse(ReverseArg arg)
    {
        Backup();
        var v = -arg.BasePoint;
        primitive.Move(v);
        primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
        primitive.Move(arg.BasePoint);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Changes one dimension from a measured pair of named points. Identical names fail at once;
    /// otherwise Backup() runs before either point is fetched, so a later failure still leaves a
    /// backup. Both points come from GetParameter and are parsed back, and the label endings decide
    /// which dimension changes.
    /// </summary>
    public virtual bool MeasureMove(MeasureArg arg)
    {
        var val = 0d;
        var s2 = 0d;
        var l2 = 0d;

        string valStr = null;
        if (arg.BasePointName == arg.MovePointName)
        {
            GC.KeepAlive(this);
            return false;
        }

        Backup();
        valStr = null;
        if (!GetParameter(arg.BasePointName, ref valStr))
        {
            GC.KeepAlive(this);
            return false;
        }

        var basePt = Math.Point.Parse(valStr);
        if (!GetParameter(arg.MovePointName, ref valStr))
        {
            GC.KeepAlive(this);
            return false;
        }

        var movePt = Math.Point.Parse(valStr);
        // For two lower-circle points, MeasureMoveCircle adjusts a working circle, and its radius
        // and centre are written back to the lower circle.
        if (arg.BasePointLabel.EndsWith(@"OfLower") &&
            arg.MovePointLabel.EndsWith(@"OfLower"))
        {
            var c = primitive.ShapeOfLower;
            if (!arg.MeasureMoveCircle(ref c, basePt, movePt))
            {
                GC.KeepAlive(this);
                return false;
            }

            primitive.ShapeOfLower.Radius = c.Radius;
            primitive.ShapeOfLower.Center = c.Center;
        }
        else if (arg.BasePointLabel.EndsWith(@"OfUpper") &&
                 arg.MovePointLabel.EndsWith(@"OfUpper"))
        {
            // For two upper-circle points, the measured radius is written to the lower circle,
            // whose radius is the class's Radius. The whole shape then shifts by the upper
            // centre's displacement.
            var c = primitive.ShapeOfUpper;
            if (!arg.MeasureMoveCircle(ref c, basePt, movePt))
            {
                GC.KeepAlive(this);
                return false;
            }

            primitive.ShapeOfLower.Radius = c.Radius;
            var lC = primitive.ShapeOfUpper;
            var addV = c.Center - lC.Center;
            primitive.ShapeOfLower.Center += addV;
        }
        else if (arg.BasePointLabel.EndsWith(@"OfLower") &&
                 arg.MovePointLabel.EndsWith(@"OfPassLower") ||
                 arg.BasePointLabel.EndsWith(@"OfPassLower") &&
                 arg.MovePointLabel.EndsWith(@"OfLower"))
        {
            // For the lower circle against the pass-lower circle, s2 is the new lower straight
            // length. When the moved point is on the lower circle, the lower centre shifts along
            // Normal by the old length minus the new one, so 50 to 30 moves it 20. Otherwise only
            // the length changes.
            var lC = primitive.ShapeOfLower;
            if (!arg.MeasureMoveDepth(lC, ref s2, basePt, movePt, false))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (arg.MovePointLabel.EndsWith(@"OfLower"))
            {
                var addV = Normal * (StraightOfLower - s2);
                primitive.ShapeOfLower.Center += addV;
            }

            primitive.StraightOfLower = s2;
        }
        else if (arg.BasePointLabel.EndsWith(@"OfUpper") &&
                 arg.MovePointLabel.EndsWith(@"OfPassUpper") ||
                 arg.BasePointLabel.EndsWith(@"OfPassUpper") &&
                 arg.MovePointLabel.EndsWith(@"OfUpper"))
        {
            // For the upper circle against the pass-upper circle, l2 is the new upper straight
            // length. When the pass-upper point is the one moved, the whole shape shifts along the
            // upper normal by the old length minus the new one.
            var uC = primitive.ShapeOfUpper;
            if (!arg.MeasureMoveDepth(uC, ref l2, basePt, movePt, false))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (arg.MovePointLabel.EndsWith(@"OfPassUpper"))
            {
                var addV = StraightOfUpper - l2;
                var p = uC.Normal * addV;
                primitive.ShapeOfLower.Center += p;
            }

            primitive.StraightOfUpper = l2;
        }
        else if (Calc.IsNearValue(Theta, 90) &&
                 (arg.BasePointLabel.EndsWith(@"OfLower") &&
                  arg.MovePointLabel.EndsWith(@"OfUpper") ||
                  arg.BasePointLabel.EndsWith(@"OfUpper") &&
                  arg.MovePointLabel.EndsWith(@"OfLower")))
        {
            // At a right-angle bend, a lower-to-upper measurement changes one straight part. A
            // measure direction parallel to Vector changes the upper straight part, and one
            // parallel to Normal changes the lower one. Any other direction changes nothing and
            // still returns true.
            if (Math.Point.IsParallel(Vector, arg.Vector))
            {
                var uC = primitive.ShapeOfUpper;
                if (!arg.MeasureMoveDepth(uC, ref val, basePt, movePt, false))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                // The measured value becomes val × (1 − 1/AfterRate) and is added to the straight
                // part: 100 with AfterRate 2 gives 50, and 80 with AfterRate 4 gives 60.
                val -= 1d / arg.AfterRate * val;
                if (arg.MovePointLabel.EndsWith(@"OfLower"))
                {
                    // When the lower point is the one moved, the lower centre shifts by the same
                    // amount: along Vector here, and against Normal in the next branch.
                    var addV = Vector * val;
                    primitive.ShapeOfLower.Center += addV;
                }

                primitive.StraightOfUpper += val;
            }
            else if (Math.Point.IsParallel(Normal, arg.Vector))
            {
                var lC = primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(lC, ref val, basePt, movePt, false))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                val -= 1d / arg.AfterRate * val;
                if (arg.MovePointLabel.EndsWith(@"OfLower"))
                {
                    var addV = Normal * val;
                    primitive.ShapeOfLower.Center -= addV;
                }

                primitive.StraightOfLower += val;
            }
        }
        else
        {
            // Unmatched label pairs return false after the Backup() above.
            return false;
        }

        return true;
    }

    /// <summary>
    /// The list holds a single clone, so callers can change it without touching this entity.
    /// </summary>
    public virtual PrimitiveList CreatePrimitiveList()
    {
        var ret = new PrimitiveList();
        ret.Add(primitive.Clone());
        GC.KeepAlive(this);
        return ret;
    }

    /// <summary>
    /// Applies axis-handle edits. For CenterPointOfLower, the new length comes from
    /// Calc.GetAboveMinimumValue and the lower centre moves against Normal by the growth, so 20 to
    /// 35 moves it 15 and the upper end stays. CenterPointOfUpper stores only the upper length.
    /// Other names leave just a Backup().
    /// </summary>
    public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
    {
        Backup();
        if (arg.Name == "CenterPointOfLower")
        {
            var d = arg.Value;
            var sol = Calc.GetAboveMinimumValue(true, StraightOfLower, d);
            var wV = Normal * (sol - StraightOfLower);
            primitive.ShapeOfLower.Center -= wV;
            primitive.StraightOfLower = sol;
        }
        else if (arg.Name == "CenterPointOfUpper")
        {
            var d = arg.Value;
            var sou = Calc.GetAboveMinimumValue(true, StraightOfUpper, d);
            primitive.StraightOfUpper = sou;
        }
        else if (arg.Name == "Deflection")
        {
            // p is the same rotated pass-lower point the Deflection tracker uses. The bend centre
            // is first put back where it was by shifting the lower centre. The shape then moves by
            // the Deflection change v0 along the direction from p to the old centre, for example
            // 10 units when Deflection goes from 50 to 60.
            var oP = CenterPoint;
            var p = CenterPointOfPassLower - oP;
            var slM = Matrix.RotationV(-YVector, Theta * 0.5);
            p *= slM;
            var oP2 = CenterPoint;
            p += oP2;
            // GetAboveMinimumValue is called with false and 0, and the result is then raised to at
            // least Radius. Through this handle, Deflection never ends below the radius.
            var val = Calc.GetAboveMinimumValue(false, 0, arg.Value);
            if (val < Radius)
                val = Radius;

            var oN = CenterPoint;
            var v0 = val - Deflection;
            primitive.Deflection = val;
            var oO = CenterPoint;
            var v = oN - oO;
            primitive.ShapeOfLower.Center += v;
            var tN = oN - p;
            var v2 = tN.UnitVector() * v0;
            primitive.ShapeOfLower.Center += v2;
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Only the four lower edge handles are handled. Without IsBaseOppositePoint, the rounded
    /// radius is capped at Deflection and the centre stays where it is. With it, the centre moves
    /// by the radius change toward the dragged side so the opposite edge keeps its place, and
    /// Deflection may change.
    /// </summary>
    public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
    {
        Backup();
        if (arg.Name == "TopPointOfLower" ||
            arg.Name == "BottomPointOfLower" ||
            arg.Name == "RightPointOfLower" ||
            arg.Name == "LeftPointOfLower")
        {
            if (arg.IsBaseOppositePoint)
            {
                var r = Calc.RoundEntity(arg.Radius);
                var d = Deflection;
                // Top and bottom keep Deflection and cap the radius at it. Growing the radius from
                // 10 to 14 moves the centre 4 along YVector for top, or 4 against it for bottom.
                if (arg.Name == "TopPointOfLower")
                {
                    if (r > Deflection)
                        r = Deflection;

                    var diruV = YVector * (Radius - r);
                    primitive.ShapeOfLower.Center -= diruV;
                }
                else if (arg.Name == "BottomPointOfLower")
                {
                    if (r > Deflection)
                        r = Deflection;

                    var upVector = YVector * (Radius - r);
                    primitive.ShapeOfLower.Center += upVector;
                }
                else if (arg.Name == "RightPointOfLower")
                {
                    // Right lowers Deflection by the radius gain, or raises it by the loss: 10 to
                    // 6 with Deflection 50 gives 46, and the centre moves 4 against Vector. There
                    // is no cap against Deflection here.
                    d -= Radius - r;
                    var addV = Vector * (Radius - r);
                    primitive.ShapeOfLower.Center -= addV;
                }
                else if (arg.Name == "LeftPointOfLower")
                {
                    // Left adds the radius loss to Deflection: 10 to 14 with Deflection 50 gives
                    // 46, and the centre moves 4 against Vector. If Deflection would fall below
                    // the radius, both become their average. For example, 10 to 16 with Deflection
                    // 20 gives 14, then both become 15, and the centre moves 5 against Vector.
                    d = Radius - r + d;
                    if (d < r)
                    {
                        r = (d + r) * 0.5;
                        d = r;
                    }

                    var addV = Vector * (Radius - r);
                    primitive.ShapeOfLower.Center += addV;
                }

                primitive.ShapeOfLower.Radius = r;
                primitive.Deflection = d;
            }
            else
            {
                var r = Calc.RoundEntity(arg.Radius);
                if (r > Deflection)
                    r = Deflection;

                primitive.ShapeOfLower.Radius = r;
            }
        }
    }

    /// <summary>
    /// Adds the dragged angle for the CenterPointOfPassUpper handle, without rounding. Above 360 in
    /// magnitude, whole turns are removed using the integer part, so 350 + 30 = 380 becomes 20 and
    /// 725.5 becomes 5.5. A result of 0 or less gets 360 added, so 10 − 40 = −30 becomes 330 and 0
    /// becomes 360.
    /// </summary>
    public virtual void ModifyAngle(ModifyAngleArg arg)
    {
        Backup();
        if (arg.Name == "CenterPointOfPassUpper")
        {
            primitive.Theta += arg.Angle;
            if (System.Math.Abs(Theta) > 360)
            {
                double cir;
                var p = primitive;
                cir = (int)System.Math.Abs(Theta) / 360 * 360;
                primitive.Theta = p.Theta - cir;
            }

            if (Theta <= 0)
                primitive.Theta += 360;
        }
    }

    /// <summary>
    /// The HL_Flags value passes through to the primitive, with Backup() only when it changes.
    /// </summary>
    public virtual ushort PrimitiveHL_Flags
    {
        get
        {
            var ret = primitive.HL_Flags;
            GC.KeepAlive(this);
            return ret;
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

    public virtual ShadingSettings.AlphaTypes ShadingAlphaType
    {
        get
        {
            var ret = primitive.ShadingAlphaType;
            GC.KeepAlive(this);
            return ret;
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
    /// A shape with no bend and no straight parts is left alone. Otherwise the eight edge points
    /// are tested against the selection range and converted to stretch codes. Backup() runs only
    /// when at least one code results, just before the stretch is applied.
    /// </summary>
    public virtual void Stretch(StretchArg arg)
    {
        if (Calc.IsNearZero(Theta) &&
            Calc.IsNearZero(StraightOfLower) &&
            Calc.IsNearZero(StraightOfUpper))
        {
            GC.KeepAlive(this);
            return;
        }

        var pg = GetCylinderBendEdgePoints();
        var bools = arg.SelectRange.GetIndexOfInsideEdgePoints(pg);
        var iC = GetStretchType(bools);
        if (iC.Count > 0)
        {
            Backup();
            CylinderBendStretch(arg, pg, iC);
        }
    }
}
