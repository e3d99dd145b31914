/*
 * Wraps one luminaire primitive (a circle plus an optional rectangle, with flags that hide the
 * circle or either rectangle side) as an editable drawing-database entity. Most property setters
 * compare the new value with the primitive's current one and call Backup() only on a change, then
 * write straight into the primitive. Persistence, cloning, name-based parameter access, drawing,
 * hidden-line and shading output, search points and bounding boxes all delegate to that primitive.
 * Move, rotate, scale and reverse shift the primitive so the operation's base point sits at the
 * origin, apply the operation, then shift it back. PaperModel converts the circle between model
 * and paper coordinates using the drawing surface or current viewport transforms.
 */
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

namespace ValleLia.Entities.General;

/// <summary>
/// Entity whose geometry and style live entirely in the wrapped primitive; the implemented
/// interfaces expose transform, primitive-list, hide-line flag and shading-alpha operations to the
/// surrounding editor.
/// </summary>
[Serializable()]
public class Luminaire : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
{
    #region   (インスタンス変数)

    /// <summary>
    /// Created once in the constructor and never reassigned; Copy and SetPrimitive copy values into
    /// it. Every getter reads it and every mutating path writes it, so it is the only state this
    /// class adds to its base.
    /// </summary>
    private ValleLia.Primitives.Luminaire primitive;

    #endregion

    #region プロパティ

    // 用紙モデルのエンティティ
    public bool PaperModel
    {
        // Does nothing unless the requested value differs from the current one, which the getter
        // derives from LayoutID. Backup runs before either conversion so the geometry change can
        // be reverted.
        set
        {
            if (PaperModel != value)
            {
                Backup();

                // The true branch maps the circle into the drawing surface's space: it applies the
                // transform matrix, then the scale, then the offset. Width and height are
                // multiplied by the same scale. For example, a TransformScale of 2 turns a width
                // of 10 into 20.
                if (value)
                {
                    // モデルの座標に変換

                    var drawingSurface = OwnerDrawingSurface;
                    // Paintで表示する場合はOwnerDrawingSurfaceが無い
                    if (drawingSurface is object)
                    {
                        // The matrix and scale are applied before the offset move so the offset
                        // itself is not rotated or scaled; moving first would shift the circle by
                        // a scaled offset.
                        var matrix = drawingSurface.TransformMatrix;
                        primitive.Circle *= matrix;
                        primitive.Circle *= drawingSurface.TransformScale;
                        ValleLia.Math.Point point = drawingSurface.TransformOffset;
                        primitive.Circle.Move(point);

                        {
                            var withBlock1 = primitive;
                            double width = withBlock1.Width;
                            withBlock1.Width = drawingSurface.TransformScale * width;
                            double height = withBlock1.Height;
                            withBlock1.Height = drawingSurface.TransformScale * height;
                        }
                    }

                    // LayoutID is set even when there is no drawing surface and the geometry was
                    // left untouched. If CurrentLayoutID is 0, the getter still reports false
                    // afterwards.
                    LayoutID = CurrentLayoutID;
                }
                else
                {
                    // 紙モデルの座標に変換

                    var currentViewport = CurrentViewport;
                    // Without a current viewport nothing is converted and LayoutID keeps its
                    // non-zero value, so PaperModel keeps reading true after the call.
                    if (currentViewport is object)
                    {
                        // This undoes the true branch in reverse order: remove the offset, apply
                        // the reverse matrix, then divide by the scale. With a viewport Scale of
                        // 0.5, the factor 1 / 0.5 = 2 turns a width of 20 back into 40.
                        ValleLia.Math.Point point = -currentViewport.TransformOffset;
                        primitive.Circle.Move(point);
                        var matrix = currentViewport.TransformReverseMatrix;
                        primitive.Circle *= matrix;
                        primitive.Circle *= 1 / currentViewport.Scale;

                        {
                            var withBlock1 = primitive;
                            withBlock1.Width = 1 / currentViewport.Scale * withBlock1.Width;
                            withBlock1.Height = 1 / currentViewport.Scale * withBlock1.Height;
                        }

                        // LayoutID 0 is what makes the getter report false. The viewport name is
                        // kept because IsNearShapeForOverlapEntity only compares entities whose
                        // ViewportName matches.
                        LayoutID = 0;
                        ViewportName = currentViewport.Name;
                    }
                }
            }
        }
        get
        {
            // Any non-zero LayoutID counts as a paper-model entity.
            return (LayoutID != 0);
        }
    }
    public ValleLia.Math.Point Normal
    {
        set
        {
            // The empty branch skips the Backup call when the vector is unchanged; only a
            // different value is backed up and stored.
            if (primitive.Normal == value)
            {
            }
            else
            {
                Backup();
                primitive.Normal = value;
            }
        }
        get
        {
            return primitive.Normal;
        }
    }
    public ValleLia.Math.Point Vector
    {
        set
        {
            if (primitive.Vector == value)
            {
            }
            else
            {
                Backup();
                primitive.Vector = value;
            }
        }
        get
        {
            return primitive.Vector;
        }
    }
    /// <summary>
    /// Computed by the primitive. There is no setter, so SetParameter does not accept "YVector",
    /// although GetParameter reports it.
    /// </summary>
    public ValleLia.Math.Point YVector  // 読み取り専用のプロパティ
    {
        get
        {
            return primitive.YVector;
        }
    }
    /// <summary>
    /// The pen, paint, colour and enum-valued properties below follow one pattern. They compare
    /// with the primitive's field and call Backup() only when the value changes, so assigning the
    /// same value twice records no undo step.
    /// </summary>
    public override short PenColor
    {
        set
        {
            if (primitive.PenColor != value)
            {
                Backup();
                primitive.PenColor = value;
            }
        }
        get
        {
            return primitive.PenColor;
        }
    }
    public override short PenWidth
    {
        set
        {
            if (primitive.PenWidth != value)
            {
                Backup();
                primitive.PenWidth = value;
            }
        }
        get
        {
            return primitive.PenWidth;
        }
    }
    public override short PenPattern
    {
        set
        {
            if (primitive.PenPattern != value)
            {
                Backup();
                primitive.PenPattern = value;
            }
        }
        get
        {
            return primitive.PenPattern;
        }
    }
    /// <summary>
    /// Storing a new style ID also resets HatchPitch to that style's default pitch from the global
    /// hatch-style table, discarding any custom pitch.
    /// </summary>
    public override short HatchStyle
    {
        set
        {
            if (primitive.HatchStyle != value)
            {
                Backup();
                primitive.HatchStyle = value;
                // 単位寸法も変更
                float pitch;
                var style = primitive.HatchStyle;
                pitch = Application.HatchStyles.GetHatchPitch(style);
                primitive.HatchPitch = pitch;
            }
        }
        get
        {
            // The getter does not return the stored ID. It returns that ID's style type, the same
            // value the HatchStyleType getter gives, so setting an ID and reading it back need not
            // return the same number.
            short style;
            var argprimitive = primitive;
            style = Application.HatchStyles.GetHatchStyleType(argprimitive.HatchStyle);
            return style;
        }
    }
    public override short HatchStyleType
    {
        set
        {
            // The requested style type is turned into a concrete ID by GetNearID, using the
            // current effective pitch. Changing the type can therefore land on different IDs
            // depending on the pitch already set.
            var id = Application.HatchStyles.GetNearID(value, HatchPitch);
            if (primitive.HatchStyle != id)
            {
                Backup();
                primitive.HatchStyle = id;
                // 単位寸法が0.1未満の場合はデフォルトを割り当てる
                var style = primitive.HatchStyle;
                float pitch;
                pitch = primitive.HatchPitch;
                // The default pitch is substituted only when a real style is chosen (ID above 0)
                // and the stored pitch is below 0.1. For example, a stored pitch of 0 with new ID
                // 5 becomes GetHatchPitch(5). With ID 0 the pitch is left as it is.
                if (0 < style && pitch < 0.1f)
                {
                    pitch = Application.HatchStyles.GetHatchPitch(style);
                    primitive.HatchPitch = pitch;
                }
            }
        }
        get
        {
            short style, id;
            var argprimitive = primitive;
            id = argprimitive.HatchStyle;
            style = Application.HatchStyles.GetHatchStyleType(id);
            return style;
        }
    }
    public override float HatchPitch
    {
        set
        {
            // Values below 0.1 and unchanged values are ignored, so 0.1 is the smallest pitch that
            // can be stored through this setter.
            if ((double)primitive.HatchPitch != (double)value && value >= 0.1f)
            {
                Backup();
                primitive.HatchPitch = value;
                // The pitch must be stored first, because GetNearID reads the HatchPitch getter
                // and should see the new pitch. HatchStyleType still reflects the old ID at this
                // point, so the type is kept while the ID is re-chosen for the new pitch.
                primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
            }
        }
        get
        {
            float pitch;
            var argprimitive = primitive;
            pitch = argprimitive.HatchPitch;
            // A stored pitch below 0.1, such as 0 on a new primitive, is reported as the current
            // style's default pitch instead.
            if ((double)pitch < 0.1f)
            {
                var id = argprimitive.HatchStyle;
                pitch = Application.HatchStyles.GetHatchPitch(id);
            }

            return pitch;
        }
    }
    public override short HatchWidth
    {
        set
        {
            // Zero is rejected; negative widths are not filtered here.
            if (primitive.HatchWidth != value && value != 0)
            {
                Backup();
                primitive.HatchWidth = value;
            }
        }
        get
        {
            short width;
            {
                width = primitive.HatchWidth;
            }
            // A stored width of 0 reads as 1, matching the setter's refusal to store 0.
            if (width == 0)
            {
                width = 1;
            }

            return width;
        }
    }
    // 常に描画するか
    public override bool AlwaysPaint
    {
        // Toggled only on a real change, like the other style setters.
        set
        {
            if (primitive.AlwaysPaint != value)
            {
                Backup();
                primitive.AlwaysPaint = value;
            }
        }
        get
        {
            return primitive.AlwaysPaint;
        }
    }
    // 表示色
    public override uint CGColor
    {
        set
        {
            if (primitive.CGColor != value)
            {
                Backup();
                primitive.CGColor = value;
            }
        }
        get
        {
            return primitive.CGColor;
        }
    }
    public ValleLia.Primitives.Luminaire.CircleHatchStyles CircleStyle
    {
        set
        {
            if (primitive.CircleStyle != value)
            {
                Backup();
                primitive.CircleStyle = value;
            }
        }
        get
        {
            return primitive.CircleStyle;
        }
    }
    public ValleLia.Primitives.Luminaire.RectHatchStyles RectStyle
    {
        set
        {
            if (primitive.RectStyle != value)
            {
                Backup();
                primitive.RectStyle = value;
            }
        }
        get
        {
            return primitive.RectStyle;
        }
    }
    /// <summary>
    /// WallSide and HideAreaType are plain pass-throughs to the primitive's enums, with the usual
    /// change check and Backup.
    /// </summary>
    public ValleLia.Primitives.Luminaire.WallSides WallSide
    {
        set
        {
            if (primitive.WallSide != value)
            {
                Backup();
                primitive.WallSide = value;
            }
        }
        get
        {
            return primitive.WallSide;
        }
    }
    public ValleLia.Primitives.Luminaire.HideAreaTypes HideAreaType
    {
        set
        {
            if (primitive.HideAreaType != value)
            {
                Backup();
                primitive.HideAreaType = value;
            }
        }
        get
        {
            return primitive.HideAreaType;
        }
    }
    /// <summary>
    /// The three hide flags decide which parts exist. CreateSearchPoints reads them to choose which
    /// snap points to offer, and ShapeType encodes them as a single string.
    /// </summary>
    public bool HideCircle
    {
        set
        {
            if (primitive.HideCircle != value)
            {
                Backup();
                primitive.HideCircle = value;
            }
        }
        get
        {
            return primitive.HideCircle;
        }
    }
    public bool HideLeft
    {
        set
        {
            if (primitive.HideLeft != value)
            {
                Backup();
                primitive.HideLeft = value;
            }
        }
        get
        {
            return primitive.HideLeft;
        }
    }
    public bool HideRight
    {
        set
        {
            if (primitive.HideRight != value)
            {
                Backup();
                primitive.HideRight = value;
            }
        }
        get
        {
            return primitive.HideRight;
        }
    }
    public string ShapeType
    {
        set
        {
            // Each flag goes through its own setter, so Backup may run up to three times for one
            // call. Traces: "Rectangle" hides only the circle. "Circle" hides both rectangle
            // sides. "CircleR" hides the left side. "CircleL" hides the right side. "All" and any
            // unrecognised string clear all three flags.
            HideCircle = (value == "Rectangle");
            HideLeft = (value == "Circle" || value == "CircleR");
            HideRight = (value == "Circle" || value == "CircleL");
        }
        get
        {
            // HideCircle is checked first, so it wins over the side flags. A flag combination the
            // setter never produces, such as a hidden circle together with a hidden left side,
            // still reads back as "Rectangle".
            if (HideCircle)
            {
                return "Rectangle";
            }
            else if (HideLeft)
            {
                if (HideRight)
                {
                    return "Circle";
                }
                else
                {
                    return "CircleR";
                }
            }
            else if (HideRight)
            {
                return "CircleL";
            }
            else
            {
                return "All";
            }
        }
    }
    public double Diameter
    {
        set
        {
            // The diameter is rounded before the half is taken, so the stored radius is half of a
            // rounded value rather than a rounded radius. A rounded diameter of 3 stores a radius
            // of 1.5.
            value = Calc.RoundEntity(value);
            if (Diameter != value)
            {
                Backup();
                primitive.Circle.Radius = value * 0.5;
            }
        }
        get
        {
            return primitive.Circle.Radius * 2;
        }
    }
    public double Radius
    {
        set
        {
            // Rounds the radius itself. Unlike Diameter, it compares against the raw stored
            // radius.
            value = Calc.RoundEntity(value);
            if (primitive.Circle.Radius != value)
            {
                Backup();
                primitive.Circle.Radius = value;
            }
        }
        get
        {
            return primitive.Circle.Radius;
        }
    }
    public double Width
    {
        set
        {
            // Width and Height are rounded with the same entity rounding as Radius before the
            // change check.
            value = Calc.RoundEntity(value);
            if (primitive.Width != value)
            {
                Backup();
                primitive.Width = value;
            }
        }
        get
        {
            return primitive.Width;
        }
    }
    public double Height
    {
        set
        {
            value = Calc.RoundEntity(value);
            if (primitive.Height != value)
            {
                Backup();
                primitive.Height = value;
            }
        }
        get
        {
            return primitive.Height;
        }
    }

    // 基点
    public override ValleLia.Math.Point BasePoint
    {
        set
        {
            // BasePoint and CenterPoint both read and write the circle's centre, so they always
            // return the same point.
            if (primitive.Circle.Center == value)
            {
            }
            else
            {
                Backup();
                primitive.Circle.Center = value;
            }
        }
        get
        {
            return primitive.Circle.Center;
        }
    }
    // 中心点
    public ValleLia.Math.Point CenterPoint
    {
        set
        {
            // The comparison goes through the getter, which is the same circle centre that
            // BasePoint compares.
            if (CenterPoint == value)
            {
            }
            else
            {
                Backup();
                primitive.Circle.Center = value;
            }
        }
        get
        {
            return primitive.Circle.Center;
        }
    }
    // 円
    public ValleLia.Math.Point RightPoint
    {
        get
        {
            // Edge indices 0 to 3 are exposed in order as RightPoint, TopPoint, LeftPoint and
            // BottomPoint; the diagonal points below build on them.
            return primitive.Circle.get_Edge(0);
        }
    }
    public ValleLia.Math.Point TopPoint
    {
        get
        {
            return primitive.Circle.get_Edge(1);
        }
    }
    public ValleLia.Math.Point LeftPoint
    {
        get
        {
            return primitive.Circle.get_Edge(2);
        }
    }
    public ValleLia.Math.Point BottomPoint
    {
        get
        {
            return primitive.Circle.get_Edge(3);
        }
    }
    public ValleLia.Math.Point RightTopPoint
    {
        get
        {
            double angle;
            // Each diagonal point takes the angle of a cardinal point and adds 45 before asking
            // for the point on the circumference. RightTop starts from Right, LeftTop from Top,
            // LeftBottom from Left and RightBottom from Bottom.
            angle = primitive.Circle.GetAngle(RightPoint);
            angle += 45;
            return primitive.Circle.GetPointInCircumference(angle);
        }
    }
    public ValleLia.Math.Point LeftTopPoint
    {
        get
        {
            double angle;
            angle = primitive.Circle.GetAngle(TopPoint);
            angle += 45;
            return primitive.Circle.GetPointInCircumference(angle);
        }
    }
    public ValleLia.Math.Point LeftBottomPoint
    {
        get
        {
            double angle;
            angle = primitive.Circle.GetAngle(LeftPoint);
            angle += 45;
            return primitive.Circle.GetPointInCircumference(angle);
        }
    }
    public ValleLia.Math.Point RightBottomPoint
    {
        get
        {
            double angle;
            angle = primitive.Circle.GetAngle(BottomPoint);
            angle += 45;
            return primitive.Circle.GetPointInCircumference(angle);
        }
    }
    // 円周上の点
    [global::System.Runtime.CompilerServices.IndexerName("OnLineCircumPoint")]
    public ValleLia.Math.Point this[double angle]
    {
        get
        {
            return primitive.Circle.GetPointInCircumference(angle);
        }
    }
    #endregion

    #region コンストラクタ

    public Luminaire() : base()
    {
        // Every entity starts with its own new primitive; nothing else assigns this field.
        primitive = new ValleLia.Primitives.Luminaire();
    }

    #endregion

    #region メソッド

    public void SetRadiusWithoutRound(double radius)
    {
        // Backs up and stores unconditionally, with no rounding and no equality check, so a Backup
        // happens even when the radius is unchanged.
        Backup();
        primitive.Circle.Radius = radius;
    }

    // 規格化
    public void NormalizationRadius()
    {
        // Rounds the existing radius in place and backs up even if rounding changes nothing.
        Backup();
        primitive.Circle.Radius = ValleLia.Math.Calc.RoundEntity(primitive.Circle.Radius);
    }
    // プリミティブの設定
    public void SetPrimitive(ValleLia.Primitives.Luminaire prim)
    {
        Backup();
        // Copies the given primitive's values into the existing field instead of keeping a
        // reference to the caller's object.
        primitive.Copy(prim);
    }
    #endregion

    #region IDbEntityの実装

    // エンティティの種類
    public override string EntityType
    {
        get
        {
            return "General.Luminaire.Luminaire";
        }
    }

    // コピー
    public override ValleLia.Databases.DbEntity Clone()
    {
        // Creates a fresh entity, which already has its own primitive, and lets Copy fill in both
        // base and primitive state.
        var newEnt = new Luminaire();
        newEnt.Copy(this);
        return newEnt;
    }
    public override void Copy( ValleLia.Databases.DbEntity sourceEntity)
    {
        // Base state is copied first. Primitive data is copied only when the source is also a
        // Luminaire; for any other entity type the primitive keeps its current values.
        base.Copy(sourceEntity);
        var s = sourceEntity as Luminaire;
        if (s is object)
        {
            primitive.Copy(s.primitive);
        }
    }

    // DictionaryReader上の属性の書き込み及び読み取り
    public override void Read(DictionaryReader reader)
    {
        base.Read(reader);

        // Read and Write both pass an empty key prefix, so the primitive's values are read back
        // under the same keys they were written with.
        primitive.Read(reader, "");
    }
    public override void Write(DictionaryWriter writer)
    {
        base.Write(writer);

        primitive.Write(writer, "");
    }

    // パラメータの取得
    public override bool GetParameter(string name, ref string value)
    {
        // The base class gets the first chance at the name. Only names it does not handle reach
        // the luminaire-specific cases.
        if (base.GetParameter(name, ref value))
        {
            return true;
        }

        // The incoming name is reduced by GetParameterName before the switch, and a null result
        // falls to the default case. The full name is still used by the "OnLine" case to read its
        // bracketed angle.
        string valuename = StringConvert.GetParameterName(name);
        switch (valuename ?? "")
        {
            case "Normal":
                {
                    ValleLia.Math.Point point = Normal;
                    value = point.ToString();
                    break;
                }

            case "Vector":
                {
                    ValleLia.Math.Point point = Vector;
                    value = point.ToString();
                    break;
                }

            case "YVector":
                {
                    ValleLia.Math.Point point = YVector;
                    value = point.ToString();
                    break;
                }

            case "PenColor":
                {
                    short paramValue = PenColor;
                    value = paramValue.ToString();
                    break;
                }

            case "PenWidth":
                {
                    short paramValue = PenWidth;
                    value = paramValue.ToString();
                    break;
                }

            case "PenPattern":
                {
                    short paramValue = PenPattern;
                    value = paramValue.ToString();
                    break;
                }

            case "HatchStyleType":
                {
                    short paramValue = HatchStyleType;
                    value = paramValue.ToString();
                    break;
                }

            case "HatchPitch":
                {
                    float paramValue = HatchPitch;
                    value = paramValue.ToString();
                    break;
                }

            case "HatchWidth":
                {
                    short paramValue = HatchWidth;
                    value = paramValue.ToString();
                    break;
                }

            case "CGColor":
                {
                    uint paramValue = CGColor;
                    value = paramValue.ToString();
                    break;
                }

            // Parameter names differ from property names here: "CircleDiameter" maps to Diameter,
            // and "RectangleWidth" and "RectangleHeight" map to Width and Height.
            case "CircleDiameter":
                {
                    double paramValue = Diameter;
                    value = paramValue.ToString();
                    break;
                }

            case "Radius":
                {
                    double paramValue = Radius;
                    value = paramValue.ToString();
                    break;
                }

            case "RectangleWidth":
                {
                    double paramValue = Width;
                    value = paramValue.ToString();
                    break;
                }

            case "RectangleHeight":
                {
                    double paramValue = Height;
                    value = paramValue.ToString();
                    break;
                }

            case "LuminaireCircleStyle":
                {
                    ValleLia.Primitives.Luminaire.CircleHatchStyles paramValue = CircleStyle;
                    value = paramValue.ToString();
                    break;
                }

            case "LuminaireRectStyle":
                {
                    ValleLia.Primitives.Luminaire.RectHatchStyles paramValue = RectStyle;
                    value = paramValue.ToString();
                    break;
                }

            case "LuminaireShapeType":
                {
                    // Returns the encoded string from ShapeType ("Rectangle", "Circle", "CircleR",
                    // "CircleL" or "All") rather than an enum name.
                    value = ShapeType;
                    break;
                }

            case "LuminaireWallSide":
                {
                    ValleLia.Primitives.Luminaire.WallSides paramValue = WallSide;
                    value = paramValue.ToString();
                    break;
                }

            case "LuminaireHideArea":
                {
                    ValleLia.Primitives.Luminaire.HideAreaTypes paramValue = HideAreaType;
                    value = paramValue.ToString();
                    break;
                }

            case "BasePoint":
                {
                    ValleLia.Math.Point point = BasePoint;
                    value = point.ToString();
                    break;
                }

            case "CenterPoint":
                {
                    ValleLia.Math.Point point = CenterPoint;
                    value = point.ToString();
                    break;
                }

            case "RightPoint":
                {
                    ValleLia.Math.Point point = RightPoint;
                    value = point.ToString();
                    break;
                }

            case "TopPoint":
                {
                    ValleLia.Math.Point point = TopPoint;
                    value = point.ToString();
                    break;
                }

            case "LeftPoint":
                {
                    ValleLia.Math.Point point = LeftPoint;
                    value = point.ToString();
                    break;
                }

            case "BottomPoint":
                {
                    ValleLia.Math.Point point = BottomPoint;
                    value = point.ToString();
                    break;
                }

            case "RightTopPoint":
                {
                    ValleLia.Math.Point point = RightTopPoint;
                    value = point.ToString();
                    break;
                }

            case "LeftTopPoint":
                {
                    ValleLia.Math.Point point = LeftTopPoint;
                    value = point.ToString();
                    break;
                }

            case "LeftBottomPoint":
                {
                    ValleLia.Math.Point point = LeftBottomPoint;
                    value = point.ToString();
                    break;
                }

            case "RightBottomPoint":
                {
                    ValleLia.Math.Point point = RightBottomPoint;
                    value = point.ToString();
                    break;
                }

            case "OnLine":
                {
                    // The angle is taken from the bracketed part of the original name, so the same
                    // case serves any point on the circumference.
                    double angle = StringConvert.GetParameterBracketToDouble(name);
                    ValleLia.Math.Point point = this[angle];
                    value = point.ToString();
                    break;
                }

            // Unknown names return false so the caller can tell the parameter was not handled;
            // every matched case falls through to return true.
            default:
                {
                    return false;
                }
        }
        return true;
    }
    // パラメータの設定
    public override bool SetParameter(string name, string value)
    {
        // Unlike GetParameter, names are compared as given, without GetParameterName. Vector,
        // YVector and the circumference points are not accepted and fall through to false.
        if (base.SetParameter(name, value))
        {
            return true;
        }

        if (name == "Normal")
        {
            var newValue = ValleLia.Math.Point.Parse(value);
            Normal = newValue;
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
            // Goes through the HatchStyleType setter, so the stored value is the nearest ID for
            // the current pitch, not the number passed in.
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
        else if (name == "CGColor")
        {
            CGColor = StringConvert.ToUInt32(value);
        }
        else if (name == "CircleDiameter")
        {
            // Passes through the rounding setters, so a value set by name is rounded exactly as a
            // direct property assignment would be.
            Diameter = StringConvert.ToDouble(value);
        }
        else if (name == "Radius")
        {
            Radius = StringConvert.ToDouble(value);
        }
        else if (name == "RectangleWidth")
        {
            Width = StringConvert.ToDouble(value);
        }
        else if (name == "RectangleHeight")
        {
            Height = StringConvert.ToDouble(value);
        }
        else if (name == "LuminaireCircleStyle")
        {
            CircleStyle = StringConvert.ToEnum<ValleLia.Primitives.Luminaire.CircleHatchStyles>(value);
        }
        else if (name == "LuminaireRectStyle")
        {
            RectStyle = StringConvert.ToEnum<ValleLia.Primitives.Luminaire.RectHatchStyles>(value);
        }
        else if (name == "LuminaireWallSide")
        {
            WallSide = StringConvert.ToEnum<ValleLia.Primitives.Luminaire.WallSides>(value);
        }
        else if (name == "LuminaireHideArea")
        {
            HideAreaType = StringConvert.ToEnum<ValleLia.Primitives.Luminaire.HideAreaTypes>(value);
        }
        else if (name == "LuminaireShapeType")
        {
            // An unrecognised shape string clears all three hide flags, the same result as "All".
            ShapeType = value;
        }
        else if (name == "BasePoint")
        {
            var point = ValleLia.Math.Point.Parse(value);
            BasePoint = point;
        }
        else if (name == "CenterPoint")
        {
            var point = ValleLia.Math.Point.Parse(value);
            CenterPoint = point;
        }
        else
        {
            return false;
        }
        return true;
    }
    // パラメータのチェック
    public override bool CheckParameters(StringCollection errs)
    {
        bool ret;
        // Every check runs even after an earlier one fails, so all messages are collected in one
        // pass. When errs is null, only the boolean result is reported.
        ret = true;

        // 直径、もしくは半径のチェック
        if (Radius <= 0)
        {
            ret = false;
            if (errs is object)
            {
                errs.Add("直径、もしくは半径に0以下の数値は指定できません");  // ここでは日本語固定で良い
            }
        }

        // 幅のチェック
        if (Width <= 0)
        {
            ret = false;
            if (errs is object)
            {
                errs.Add("矩形の幅に0以下の数値は指定できません");  // ここでは日本語固定で良い
            }
        }

        // 高さのチェック
        if (Height <= 0)
        {
            ret = false;
            if (errs is object)
            {
                errs.Add("矩形の縦に0以下の数値は指定できません");  // ここでは日本語固定で良い
            }
        }

        return ret;
    }

    // パラメータ連結名の取得
    public override StringCollection GetParameterNamesOfParameterLink()
    {
        StringCollection names;
        // The link names extend the base list. They include Design.Paint and Geometry.CenterPoint,
        // which are not among the property IDs listed in GetPropertyIDs.
        names = base.GetParameterNamesOfParameterLink();

        names.Add("Design.PenColor");
        names.Add("Design.PenWidth");
        names.Add("Design.PenPattern");
        names.Add("Design.HatchStyleType");
        names.Add("Design.HatchPitch");
        names.Add("Design.HatchWidth");
        names.Add("Design.Paint");
        names.Add("Design.CGColor");
        names.Add("Shape.CircleDiameter");
        names.Add("Shape.RectangleWidth");
        names.Add("Shape.RectangleHeight");
        names.Add("Shape.LuminaireCircleStyle");
        names.Add("Shape.LuminaireRectStyle");
        names.Add("Shape.LuminaireShapeType");
        names.Add("Shape.LuminaireWallSide");
        names.Add("Shape.LuminaireHideArea");
        names.Add("Geometry.CenterPoint");
        return names;
    }
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        StringCollection propertyIDs;
        // These IDs extend the base list. Their states come from GetPropertyState below.
        propertyIDs = base.GetPropertyIDs(arg);

        propertyIDs.Add("Design.PenColor");
        propertyIDs.Add("Design.PenWidth");
        propertyIDs.Add("Design.PenPattern");
        propertyIDs.Add("Design.HatchStyleType");
        propertyIDs.Add("Design.HatchPitch");
        propertyIDs.Add("Design.HatchWidth");
        propertyIDs.Add("Design.CGColor");
        propertyIDs.Add("Shape.CircleDiameter");
        propertyIDs.Add("Shape.RectangleWidth");
        propertyIDs.Add("Shape.RectangleHeight");
        propertyIDs.Add("Shape.LuminaireCircleStyle");
        propertyIDs.Add("Shape.LuminaireRectStyle");
        propertyIDs.Add("Shape.LuminaireShapeType");
        propertyIDs.Add("Shape.LuminaireWallSide");
        propertyIDs.Add("Shape.LuminaireHideArea");
        propertyIDs.Add("Geometry.BasePoint");
        propertyIDs.Add("Geometry.Normal");
        propertyIDs.Add("Geometry.Vector");
        return propertyIDs;
    }
    public override DbEntity.PropertyState GetPropertyState(string propertyID)
    {
        var state = base.GetPropertyState(propertyID);
        // The base class's state takes precedence; only IDs for which it returns None are given a
        // luminaire-specific state here.
        if (state == DbEntity.PropertyState.None)
        {
            if (propertyID == "Design.PenColor")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.PenWidth")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.PenPattern")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.HatchStyleType")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Design.HatchPitch")
            {
                // Pitch and width are read-only while a hatch style type above 0 is set, and stay
                // editable when the type is 0 or less.
                state = (HatchStyleType > 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.None;
            }
            else if (propertyID == "Design.HatchWidth")
            {
                state = (HatchStyleType > 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.None;
            }
            else if (propertyID == "Design.CGColor")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.CircleDiameter")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.RectangleHeight")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.RectangleWidth")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.LuminaireCircleStyle")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.LuminaireRectStyle")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.LuminaireShapeType")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.LuminaireWallSide")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Shape.LuminaireHideArea")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Geometry.BasePoint")
            {
                state = DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Geometry.Normal")
            {
                // Normal and Vector are explicitly left at None even though most other listed
                // properties are read-only.
                state = DbEntity.PropertyState.None;
            }
            else if (propertyID == "Geometry.Vector")
            {
                state = DbEntity.PropertyState.None;
            }
        }
        return state;
    }

    // 描画関連
    public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
    {
        ValleLia.Drawing.DrawEntity drawEntity;
        drawEntity = CreateBasicDrawEntity(drawingSurface);
        // A null base draw entity means nothing is drawn, and the primitive is not consulted.
        if (drawEntity is null)
        {
            return null;
        }
        {
            if (CheckMode)
            {
                // In check mode a clone is recoloured, so the stored primitive's pen colour is not
                // changed by drawing.
                var prim = primitive.Clone();
                var color = GetDisplayCheckColor();

                prim.SetPenColor(color);

                prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            else
            {
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
        }
        return drawEntity;
    }
    // 探査点
    public override SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
    {
        SearchPoints searchPoints;
        searchPoints = new SearchPoints();

        // 中心
        ValleLia.Math.Point pt;
        // The centre is always offered as a snap point, whatever the hide flags say.
        pt = CenterPoint;

        searchPoints.AddPoint("CenterPoint", pt, drawingSurface);

        // 円
        if (!primitive.HideCircle)
        {
            // 端点1(R)、2(T)、3(L)、4(B)
            ValleLia.Math.Point right;
            ValleLia.Math.Point top;
            ValleLia.Math.Point left;
            ValleLia.Math.Point bottom;

            right = RightPoint;
            top = TopPoint;
            left = LeftPoint;
            bottom = BottomPoint;

            searchPoints.AddPoint("RightPoint", right, drawingSurface);
            searchPoints.AddPoint("TopPoint", top, drawingSurface);
            searchPoints.AddPoint("LeftPoint", left, drawingSurface);
            searchPoints.AddPoint("BottomPoint", bottom, drawingSurface);

            // 追加点
            ValleLia.Math.Point rightTop;
            ValleLia.Math.Point leftTop;
            ValleLia.Math.Point leftBottom;
            ValleLia.Math.Point rightBottom;

            rightTop = RightTopPoint;
            leftTop = LeftTopPoint;
            leftBottom = LeftBottomPoint;
            rightBottom = RightBottomPoint;

            searchPoints.AddPoint("RightTopPoint", rightTop, drawingSurface);
            searchPoints.AddPoint("LeftTopPoint", leftTop, drawingSurface);
            searchPoints.AddPoint("LeftBottomPoint", leftBottom, drawingSurface);
            searchPoints.AddPoint("RightBottomPoint", rightBottom, drawingSurface);
        }

        // 矩形

        var luminaire = primitive;

        // Counting example: "Circle" gives 1 + 8 = 9 points, "All" gives 1 + 8 + 6 = 15, and
        // "Rectangle" gives 1 + 6 = 7.
        if (luminaire.HideLeft == false || luminaire.HideRight == false)
        {
            // A temporary rectangle is built from the circle's centre, vector and normal and the
            // primitive's width and height, so the rectangle is centred and oriented like the
            // circle.
            var rectangle = new ValleLia.Math.Rectangle();

            rectangle.Center = luminaire.Circle.Center;
            rectangle.Vector = luminaire.Circle.Vector;
            rectangle.Normal = luminaire.Circle.Normal;
            rectangle.Width = luminaire.Width;
            rectangle.Height = luminaire.Height;

            var edges = rectangle.Edges;

            // 左辺
            if (primitive.HideLeft == false)
            {
                // The left side contributes edges 1 and 2 plus the rectangle's Left point; the
                // right side uses edges 0 and 3 plus Right. All six are registered under the name
                // "EdgePoint".
                searchPoints.AddPoint("EdgePoint", edges[1], drawingSurface);
                searchPoints.AddPoint("EdgePoint", edges[2], drawingSurface);

                ValleLia.Math.Point point;
                point = rectangle.Left;

                searchPoints.AddPoint("EdgePoint", point, drawingSurface);
            }
            // 右辺
            if (primitive.HideRight == false)
            {
                searchPoints.AddPoint("EdgePoint", edges[0], drawingSurface);
                searchPoints.AddPoint("EdgePoint", edges[3], drawingSurface);

                ValleLia.Math.Point point;
                point = rectangle.Right;

                searchPoints.AddPoint("EdgePoint", point, drawingSurface);
            }
        }

        return searchPoints;
    }
    // トラッカー
    public override Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
    {
        Trackers trackers;
        trackers = new Trackers();

        // 回転トラッカー
        ValleLia.Math.Point normal;
        ValleLia.Math.Point basePoint;
        ValleLia.Math.Point vector;

        vector = Vector;
        normal = Normal;
        basePoint = BasePoint;

        Tracker tracker;
        // The rotate tracker is added before the move tracker; both sit at the base point, and the
        // rotate tracker's angle comes from the normal and vector.
        tracker = CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector, drawingSurface));

        trackers.Add(tracker);

        // 移動トラッカー
        ValleLia.Math.Point position;

        position = BasePoint;

        tracker = CreateMoveTracker(drawingSurface, position);

        trackers.Add(tracker);

        return trackers;
    }

    // 隠線パース
    public override HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Tools.HiddenLineSettings hiddenLineSettings)
    {
        HiddenEntity hiddenEntity;
        // The base hidden entity is created with 0.0f; if it returns null, no hidden-line items
        // are produced.
        hiddenEntity = CreateBasicHiddenEntity(drawingSurface, 0.0f);
        if (hiddenEntity is null)
        {
            return null;
        }
        {
            primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
        }
        return hiddenEntity;
    }

    // 陰影設定
    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
        // Returns early, before any base shading entity is built, when the shading settings do not
        // ask for lines.
        if (shadingDocument.Settings.CreateLine == false)
            return null;

        ShadingEntity shadingEntity;
        shadingEntity = CreateBasicShadingEntity(shadingDocument);
        if (shadingEntity is null)
        {
            return null;
        }
        {
            if (CheckMode)
            {
                // As in CreateDrawEntity, check mode recolours a clone, here through its CG
                // colour, and leaves the stored primitive unchanged.
                var prim = primitive.Clone();

                prim.SetCGColor(GetDisplayCheckColor());
                prim.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
        }
        return shadingEntity;
    }
    // 外接矩形
    public override ValleLia.Math.Box GetBoundingBox()
    {
        ValleLia.Math.Box box;
        box = primitive.GetBoundingBox();
        return box;
    }
    // 矩形クリッピングでの交差チェック
    public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
    {
        bool ret;
        {
            var value = BasePoint;
            // Only the base point is tested, so an entity whose centre lies outside the clip box
            // is reported as not intersecting even if its circle or rectangle crosses the box.
            ret = clipBox.Intersects(value);
        }
        return ret;
    }
    // 重複エンティティ算出のための近傍チェック
    public override bool IsNearShapeForOverlapEntity(ValleLia.Databases.DbEntity dbEntity)
    {
        // Non-luminaire entities and luminaires from a different viewport are never treated as
        // near.
        var luminaire = dbEntity as Luminaire;

        if (luminaire is null)
            return false;
        if (this.ViewportName != luminaire.ViewportName)
            return false;

        ValleLia.Primitives.Luminaire side, other;

        side = primitive;
        other = luminaire.primitive;

        // External entities are compared at their placed positions: a clone is moved by
        // ExternalBasePoint, so the stored primitive is not shifted by the comparison.
        if (IsExternal)
        {
            side = (ValleLia.Primitives.Luminaire)side.Clone();
            ValleLia.Math.Point point;
            point = ExternalBasePoint;
            side.Move(point);
        }
        if (luminaire.IsExternal)
        {
            other = (ValleLia.Primitives.Luminaire)other.Clone();
            ValleLia.Math.Point point;
            point = luminaire.ExternalBasePoint;
            other.Move(point);
        }

        bool ret;
        ret = side.IsNearPrimitiveForOverlapEntity(other);

        return ret;
    }
    #endregion

    #region IMoveの実装

    public virtual void Move(MoveArg arg)
    {
        Backup();

        // A plain translation needs no base point; the primitive moves by the argument's vector.
        primitive.Move(arg.MoveVector);
    }
    #endregion

    #region IRotateの実装

    public virtual void Rotate(RotateArg arg)
    {
        // Backup comes before the three steps so the whole rotation can be reverted.
        Backup();

        ValleLia.Math.Point point;
        // The primitive is shifted so the base point sits at the origin, transformed, then shifted
        // back. Scale below uses the same pattern: base (10,0), point (12,0) and factor 2 give
        // (2,0), then (4,0), then (14,0).
        point = -arg.BasePoint;
        primitive.Move(point);
        primitive.Rotate(arg.RotateMatrix);
        primitive.Move(arg.BasePoint);
    }
    #endregion

    #region IScaleの実装
    public virtual void Scale(ScaleArg arg)
    {
        Backup();

        ValleLia.Math.Point point;
        point = -arg.BasePoint;
        primitive.Move(point);
        primitive.Scale(arg.Scale);
        primitive.Move(arg.BasePoint);
    }
    #endregion

    #region IReverseの実装

    public virtual void Reverse(ReverseArg arg)
    {
        // Mirroring uses the same shift-apply-shift order, so the selected axes are flipped
        // through the base point rather than through the origin.
        Backup();

        ValleLia.Math.Point point;
        point = -arg.BasePoint;

        primitive.Move(point);
        primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
        primitive.Move(arg.BasePoint);
    }
    #endregion

    #region ICreatePrimitiveListの実装

    public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
    {
        ValleLia.Primitives.PrimitiveList primitiveList;
        primitiveList = new ValleLia.Primitives.PrimitiveList();

        // The list holds a clone, so changes made to listed primitives do not reach this entity.
        primitiveList.Add(primitive.Clone());
        return primitiveList;
    }
    #endregion

    #region IPrimitiveHL_Flagsの実装
    public virtual ushort PrimitiveHL_Flags
    {
        set
        {
            // Compares through the getter, and Backup runs only when the flags change.
            if (PrimitiveHL_Flags != value)
            {
                Backup();
                primitive.HL_Flags = value;
            }
        }
        get
        {
            return primitive.HL_Flags;
        }
    }
    #endregion

    #region IShadingAlphaTypeの実装
    public virtual ShadingSettings.AlphaTypes ShadingAlphaType
    {
        set
        {
            // Stored on the primitive, which is also what the shading output path reads.
            if (primitive.ShadingAlphaType != value)
            {
                Backup();
                primitive.ShadingAlphaType = value;
            }
        }
        get
        {
            return primitive.ShadingAlphaType;
        }
    }
    #endregion
}
