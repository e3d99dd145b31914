/*
 * Implements a sphere drawing entity as a thin layer over a primitive whose Shape is a circle: a
 * center, a radius, a normal and an in-plane vector. Every property, parameter, tracker and
 * transform reads or writes that single primitive. The text accessors GetParameter and
 * SetParameter route through the typed properties, so parsed values get the same rounding and
 * no-change checks. Drawing, hidden-line and shading output each delegate to the primitive. They
 * work on a clone whenever the check or comparison display needs a different colour or paint mode,
 * so the stored primitive is not altered.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General;

/// <summary>
/// Sphere entity wrapping a ValleLia.Primitives.Sphere; every setter that changes state calls
/// Backup() first so the change can be undone, and returns early when the value is unchanged so no
/// empty undo step is recorded.
/// </summary>
[Serializable]
public class Sphere : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyRadiusOfCircle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
{
    /// <summary>
    /// Holds all geometry and styling for this entity. Center, Radius, Normal and Vector all live
    /// on primitive.Shape, so BasePoint and CenterPoint are two names for the same stored value.
    /// </summary>
    private ValleLia.Primitives.Sphere primitive;

    public Sphere()
    {
        primitive = new ValleLia.Primitives.Sphere();
    }

    public ValleLia.Math.Point Normal
    {
        get
        {
            return primitive.Shape.Normal;
        }

        set
        {
            // Uses exact equality, unlike the upper and lower center setters, which use IsNear.
            if (primitive.Shape.Normal == value)
            {
                return;
            }

            Backup();
            primitive.Shape.Normal = value;
        }
    }

    public ValleLia.Math.Point Vector
    {
        get
        {
            return primitive.Shape.Vector;
        }

        set
        {
            if (primitive.Shape.Vector == value)
            {
                return;
            }

            Backup();
            primitive.Shape.Vector = value;
        }
    }

    /// <summary>
    /// Read-only; it comes from the circle's own frame, and only GetParameter exposes it.
    /// </summary>
    public ValleLia.Math.Point YVector
    {
        get
        {
            return primitive.Shape.YVector;
        }
    }

    public override short PenColor
    {
        get
        {
            return primitive.PenColor;
        }

        set
        {
            if (primitive.PenColor == value)
            {
                return;
            }

            Backup();
            primitive.PenColor = value;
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
            if (primitive.PenWidth == value)
            {
                return;
            }

            Backup();
            primitive.PenWidth = value;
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
            if (primitive.PenPattern == value)
            {
                return;
            }

            Backup();
            primitive.PenPattern = value;
        }
    }

    public override short HatchStyle
    {
        get
        {
            return primitive.HatchStyle;
        }

        set
        {
            if (primitive.HatchStyle == value)
            {
                return;
            }

            Backup();
            primitive.HatchStyle = value;
            // Changing the style resets the pitch to that style's default, so a pitch chosen for
            // the old style does not carry over.
            float hatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
            primitive.HatchPitch = hatchPitch;
        }
    }

    public override short HatchStyleType
    {
        get
        {
            return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
        }

        set
        {
            // Maps the requested style type plus the current effective pitch to a concrete style
            // ID; if that ID equals the stored one, nothing is recorded.
            short stID = Application.HatchStyles.GetNearID(value, HatchPitch);
            if (primitive.HatchStyle == stID)
            {
                return;
            }

            Backup();
            primitive.HatchStyle = stID;
            ValleLia.Primitives.Sphere current = primitive;
            short hatchStyle = current.HatchStyle;
            // A default pitch is filled in only when a real style is set (ID above 0) and the
            // stored pitch is below the 0.1 minimum; a valid custom pitch is kept.
            if (hatchStyle > 0 && current.HatchPitch < 0.1f)
            {
                float hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                primitive.HatchPitch = hatchPitch;
            }
        }
    }

    public override float HatchPitch
    {
        get
        {
            // A stored pitch below 0.1 counts as unset. For example, a stored 0.05 makes the
            // getter return the default pitch of the current HatchStyle instead.
            float hatchPitch = primitive.HatchPitch;
            if (hatchPitch >= 0.1f)
            {
                return hatchPitch;
            }
            short hatchStyle = primitive.HatchStyle;
            return Application.HatchStyles.GetHatchPitch(hatchStyle);
        }

        set
        {
            // Values under 0.1 are ignored outright, which keeps the stored pitch from falling
            // back into the unset range through this setter.
            if (primitive.HatchPitch == value || value < 0.1f)
            {
                return;
            }

            Backup();
            primitive.HatchPitch = value;
            // Reselects the style ID for the new pitch. HatchStyleType is still derived from the
            // old style here, and HatchPitch now returns the value just stored because it is at
            // least 0.1.
            primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
        }
    }

    public override short HatchWidth
    {
        get
        {
            short hatchWidth = primitive.HatchWidth;
            // A stored width of 0 is reported as 1; the setter rejects 0, so only an unset
            // primitive holds it.
            short HatchWidth = ((hatchWidth == 0) ? ((short)1) : hatchWidth);
            return (short)HatchWidth;
        }

        set
        {
            if (primitive.HatchWidth == value || value == 0)
            {
                return;
            }

            Backup();
            primitive.HatchWidth = value;
        }
    }

    public override PaintFlags Paint
    {
        get
        {
            return primitive.Paint;
        }

        set
        {
            if (primitive.Paint == value)
            {
                return;
            }

            Backup();
            primitive.Paint = value;
        }
    }

    public override uint CGColor
    {
        get
        {
            return primitive.CGColor;
        }

        set
        {
            if (primitive.CGColor == value)
            {
                return;
            }

            Backup();
            primitive.CGColor = value;
        }
    }

    public override bool UsedBaseFloor
    {
        get
        {
            // A sphere counts as using a base floor exactly when it is a model entity.
            return IsModel;
        }
    }

    public double Diameter
    {
        get
        {
            // Diameter is derived, not stored: a radius of 2.5 reads as 5.0.
            return primitive.Shape.Radius * 2.0;
        }

        set
        {
            // Rounds first and then compares with the current diameter, so a value that rounds to
            // the present size records no undo step. Setting 10.0 stores a radius of 5.0.
            value = Calc.RoundEntity(value);
            if (Diameter != value)
            {
                Backup();
                primitive.Shape.Radius = value * 0.5;
            }
        }
    }

    public double Radius
    {
        get
        {
            return primitive.Shape.Radius;
        }

        set
        {
            // Same rounding rule as Diameter, compared directly against the stored radius.
            value = Calc.RoundEntity(value);
            if (primitive.Shape.Radius != value)
            {
                Backup();
                primitive.Shape.Radius = value;
            }
        }
    }

    public ValleLia.Math.Point CenterPoint
    {
        get
        {
            return primitive.Shape.Center;
        }

        set
        {
            if (primitive.Shape.Center == value)
            {
                return;
            }

            Backup();
            primitive.Shape.Center = value;
        }
    }

    public ValleLia.Math.Point CenterPointOfUpper
    {
        get
        {
            ValleLia.Primitives.Sphere primitive = this.primitive;
            // The upper center is the pole along the normal. Center (0,0,0), normal (0,0,1) and
            // radius 5 give (0,0,5).
            ValleLia.Math.Point point = primitive.Shape.Normal * primitive.Shape.Radius;
            return this.primitive.Shape.Center + point;
        }

        set
        {
            ValleLia.Math.Point pt = CenterPointOfUpper;
            // Compares with a tolerance, so tiny floating differences from parsed text do not
            // create an undo step.
            if (pt.IsNear(value))
            {
                return;
            }

            Backup();
            ValleLia.Math.Point point2 = CenterPointOfUpper;
            // Moves the whole sphere rather than resizing it. Setting the upper point from (0,0,5)
            // to (0,0,8) shifts the center by (0,0,3).
            ValleLia.Math.Point moveVector = value - point2;
            ValleLia.Math.Point basePoint = BasePoint + moveVector;
            BasePoint = basePoint;
        }
    }

    public ValleLia.Math.Point CenterPointOfLower
    {
        get
        {
            ValleLia.Primitives.Sphere primitive = this.primitive;
            ValleLia.Math.Point point = primitive.Shape.Normal * primitive.Shape.Radius;
            // Mirror of the upper point: center minus normal times radius, so (0,0,-5) in the
            // example above.
            return this.primitive.Shape.Center - point;
        }

        set
        {
            ValleLia.Math.Point pt = CenterPointOfLower;
            if (pt.IsNear(value))
            {
                return;
            }

            Backup();
            ValleLia.Math.Point point2 = CenterPointOfLower;
            // Same translation logic as the upper setter; the radius never changes.
            ValleLia.Math.Point moveVector = value - point2;
            ValleLia.Math.Point basePoint = BasePoint + moveVector;
            BasePoint = basePoint;
        }
    }

    public override ValleLia.Math.Point BasePoint
    {
        get
        {
            return primitive.Shape.Center;
        }

        set
        {
            if (primitive.Shape.Center == value)
            {
                return;
            }

            Backup();
            primitive.Shape.Center = value;
        }
    }

    public ValleLia.Math.Point TopPoint
    {
        get
        {
            // Edge indices go 0 right, 1 top, 2 left and 3 bottom around the circle; the four
            // point properties below depend on that order.
            return primitive.Shape.get_Edge(1);
        }
    }

    public ValleLia.Math.Point BottomPoint
    {
        get
        {
            return primitive.Shape.get_Edge(3);
        }
    }

    public ValleLia.Math.Point LeftPoint
    {
        get
        {
            return primitive.Shape.get_Edge(2);
        }
    }

    public ValleLia.Math.Point RightPoint
    {
        get
        {
            return primitive.Shape.get_Edge(0);
        }
    }

    public ValleLia.Math.Point RightTopPoint
    {
        get
        {
            // The diagonal points are taken at 45-degree steps on the circumference: 45 for
            // right-top, 135 left-top, 225 left-bottom and 315 right-bottom.
            return primitive.Shape.GetPointInCircumference(45.0);
        }
    }

    public ValleLia.Math.Point LeftTopPoint
    {
        get
        {
            return primitive.Shape.GetPointInCircumference(135.0);
        }
    }

    public ValleLia.Math.Point LeftBottomPoint
    {
        get
        {
            return primitive.Shape.GetPointInCircumference(225.0);
        }
    }

    public ValleLia.Math.Point RightBottomPoint
    {
        get
        {
            return primitive.Shape.GetPointInCircumference(315.0);
        }
    }

    public void SetShadingPreviewMode()
    {
        // Writes the primitive directly without Backup(), unlike the setters, and switches off
        // each of the four hidden-line flags at once.
        primitive.ShadingAlphaType = Tools.ShadingSettings.AlphaTypes.Preview;
        primitive.HL_NoneHiddenLine = true;
        primitive.HL_NoneHideMesh = true;
        primitive.HL_NoneGapHideMesh = true;
        primitive.HL_NoneCrossLineMesh = true;
    }

    public override string EntityType
    {
        get
        {
            return "General.Sphere.Sphere";
        }
    }

    public override DbEntity Clone()
    {
        // Creates an empty sphere and fills it through Copy, so base-entity state and the
        // primitive are both duplicated.
        Sphere sphere = new Sphere();
        sphere.Copy(this);
        return sphere;
    }

    public override void Copy(DbEntity sourceEntity)
    {
        base.Copy(sourceEntity);
        // The primitive is copied only from another Sphere; any other source entity contributes
        // only the base-class state.
        if (sourceEntity is Sphere sphere)
        {
            primitive.Copy(sphere.primitive);
        }
    }

    public override void Read(DictionaryReader reader)
    {
        string value = null;
        // The base floor name is read into the field before the base and primitive data, under the
        // same "BaseFloorName" key that Write uses.
        reader.ReadString("BaseFloorName", ref value);
        baseFloor = value;
        base.Read(reader);
        primitive.Read(reader, "");
    }

    public override void Write(DictionaryWriter writer)
    {
        base.Write(writer);
        primitive.Write(writer, "");
        writer.WriteString("BaseFloorName", baseFloor);
    }

    public override bool GetParameter(string name, ref string value)
    {
        if (base.GetParameter(name, ref value))
        {
            return true;
        }

        // Normalizes the incoming name before matching, so the lookup works on the short parameter
        // name. SetParameter below compares the name exactly as passed.
        string parameterName = StringConvert.GetParameterName(name);
        if (parameterName == "Normal")
        {
            ValleLia.Math.Point point = Normal;
            value = point.ToString();
        }
        else if (parameterName == "Vector")
        {
            ValleLia.Math.Point point = Vector;
            value = point.ToString();
        }
        else if (parameterName == "YVector")
        {
            ValleLia.Math.Point point = YVector;
            value = point.ToString();
        }
        else if (parameterName == "PenColor")
        {
            short penColorValue = PenColor;
            value = penColorValue.ToString();
        }
        else if (parameterName == "PenWidth")
        {
            short penWidthValue = PenWidth;
            value = penWidthValue.ToString();
        }
        else if (parameterName == "PenPattern")
        {
            short penPatternValue = PenPattern;
            value = penPatternValue.ToString();
        }
        else if (parameterName == "HatchStyleType")
        {
            short styleTypeValue = HatchStyleType;
            value = styleTypeValue.ToString();
        }
        else if (parameterName == "HatchPitch")
        {
            float pitchValue = HatchPitch;
            value = pitchValue.ToString();
        }
        else if (parameterName == "HatchWidth")
        {
            short hatchWidthValue = HatchWidth;
            value = hatchWidthValue.ToString();
        }
        else if (parameterName == "Paint")
        {
            PaintFlags paintFlags = Paint;
            value = paintFlags.ToString();
        }
        else if (parameterName == "CGColor")
        {
            uint cgColorValue = CGColor;
            value = cgColorValue.ToString();
        }
        else if (parameterName == "Diameter")
        {
            // Diameter and radius are rounded again when turned into text, so the string matches
            // what the setters would store.
            double roundedDiameter = Calc.RoundEntity(Diameter);
            value = roundedDiameter.ToString();
        }
        else if (parameterName == "Radius")
        {
            double roundedRadius = Calc.RoundEntity(Radius);
            value = roundedRadius.ToString();
        }
        else if (parameterName == "CenterPoint")
        {
            ValleLia.Math.Point point = CenterPoint;
            value = point.ToString();
        }
        else if (parameterName == "BasePoint")
        {
            ValleLia.Math.Point point = BasePoint;
            value = point.ToString();
        }
        else if (parameterName == "TopPoint")
        {
            ValleLia.Math.Point point = TopPoint;
            value = point.ToString();
        }
        else if (parameterName == "BottomPoint")
        {
            ValleLia.Math.Point point = BottomPoint;
            value = point.ToString();
        }
        else if (parameterName == "LeftPoint")
        {
            ValleLia.Math.Point point = LeftPoint;
            value = point.ToString();
        }
        else if (parameterName == "RightPoint")
        {
            ValleLia.Math.Point point = RightPoint;
            value = point.ToString();
        }
        else if (parameterName == "RightTopPoint")
        {
            ValleLia.Math.Point point = RightTopPoint;
            value = point.ToString();
        }
        else if (parameterName == "LeftTopPoint")
        {
            ValleLia.Math.Point point = LeftTopPoint;
            value = point.ToString();
        }
        else if (parameterName == "LeftBottomPoint")
        {
            ValleLia.Math.Point point = LeftBottomPoint;
            value = point.ToString();
        }
        else if (parameterName == "RightBottomPoint")
        {
            ValleLia.Math.Point point = RightBottomPoint;
            value = point.ToString();
        }
        else if (parameterName == "CenterPointOfUpper")
        {
            ValleLia.Math.Point point = CenterPointOfUpper;
            value = point.ToString();
        }
        else
        {
            // Anything left unmatched, including unknown names, falls through here and returns
            // false so callers can try other handlers.
            if (!(parameterName == "CenterPointOfLower"))
                return false;
            ValleLia.Math.Point point = CenterPointOfLower;
            value = point.ToString();
        }
        return true;
    }

    public override bool SetParameter(string name, string value)
    {
        // Base-class parameters win; only names the base rejects reach the sphere-specific cases.
        if (base.SetParameter(name, value))
        {
            return true;
        }

        // Normal, Vector, YVector and the edge or diagonal points have no case here, so setting
        // them as text returns false.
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
        else if (name == "BasePoint")
        {
            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
            BasePoint = point;
        }
        else if (name == "CenterPoint")
        {
            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
            // CenterPoint is written through BasePoint; both address the same stored center.
            BasePoint = point;
        }
        else if (name == "CenterPointOfLower")
        {
            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(value);
            // Lower and upper center points translate the sphere via their own setters and never
            // change the radius.
            CenterPointOfLower = point;
        }
        else
        {
            if (!(name == "CenterPointOfUpper"))
                return false;
            ValleLia.Math.Point point2 = ValleLia.Math.Point.Parse(value);
            CenterPointOfUpper = point2;
        }

        return true;
    }

    public override bool CheckParameters(StringCollection errs)
    {
        bool valid = true;
        // Rejects any radius under 0.01, which also covers a diameter under 0.02. One message is
        // added when a collection is supplied, and null errs is allowed.
        if (Radius < 0.01)
        {
            valid = false;
            errs?.Add("直径、もしくは半径に0以下の数値は指定できません");
        }

        return valid;
    }

    public override StringCollection GetParameterNamesOfParameterLink()
    {
        // Adds to the base list of linkable parameters. These entries match the sphere names that
        // SetParameter handles under their short names, while BasePoint and the other base names
        // come from the base lists.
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
        parameterNamesOfParameterLink.Add("Geometry.CenterPoint");
        parameterNamesOfParameterLink.Add("Geometry.CenterPointOfLower");
        parameterNamesOfParameterLink.Add("Geometry.CenterPointOfUpper");
        return parameterNamesOfParameterLink;
    }

    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        // Property IDs shown to the user. Normal and Vector appear here but are marked read-only
        // by GetPropertyState.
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
        propertyIDs.Add("Geometry.BasePoint");
        propertyIDs.Add("Geometry.Normal");
        propertyIDs.Add("Geometry.Vector");
        return propertyIDs;
    }

    public override global::ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
    {
        global::ValleLia.Databases.DbEntity.PropertyState propertyState = base.GetPropertyState(propertyID);
        // Sphere-specific states are decided only when the base class leaves the ID unresolved;
        // IDs unknown to both stay None.
        if (propertyState == global::ValleLia.Databases.DbEntity.PropertyState.None)
        {
            if (propertyID == "Design.PenColor")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Design.PenWidth")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Design.PenPattern")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Design.HatchStyleType")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Design.HatchPitch")
            {
                global::ValleLia.Databases.DbEntity.PropertyState propertyState2;
                // Pitch and width stay editable only while a hatch style type above 0 is in use;
                // with no hatch they are shown read-only.
                if (HatchStyleType <= 0)
                {
                    propertyState2 = global::ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else
                {
                    propertyState2 = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
                }

                propertyState = propertyState2;
            }
            else if (propertyID == "Design.HatchWidth")
            {
                global::ValleLia.Databases.DbEntity.PropertyState propertyState4;
                if (HatchStyleType <= 0)
                {
                    propertyState4 = global::ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
                }
                else
                {
                    propertyState4 = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
                }

                propertyState = propertyState4;
            }
            else if (propertyID == "Design.Paint")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Design.CGColor")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Shape.Diameter")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Shape.Radius")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Geometry.BasePoint")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Geometry.Normal")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Geometry.Vector")
            {
                propertyState = global::ValleLia.Databases.DbEntity.PropertyState.ReadOnly;
            }
        }

        return propertyState;
    }

    public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
    {
        DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
        if (drawEntity == null)
        {
            return null;
        }
        ValleLia.Primitives.Primitive primitive = this.primitive;
        bool isCopy = false;
        // In drawings-comparison mode an unpainted sphere is drawn from a clone set to GDI paint,
        // so the stored Paint flag stays None.
        if (DrawingsComparison && primitive.Paint == PaintFlags.None)
        {
            isCopy = true;
            primitive = primitive.Clone();
            primitive.Paint = PaintFlags.Gdi;
        }

        if (CheckMode)
        {
            // Reuses the comparison clone when there is one; otherwise it clones here so the check
            // colour never reaches the stored primitive.
            if (!isCopy)
            {
                primitive = primitive.Clone();
            }

            global::System.Drawing.Color displayCheckColor = GetDisplayCheckColor();
            primitive.SetPenColor(displayCheckColor);
        }

        primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
        return drawEntity;
    }

    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
        SearchPoints searchPoints = new SearchPoints();
        // The center is added as a plain point and the axis and pole points as edge points. The
        // diagonal points are added as plain points again.
        ValleLia.Math.Point point = CenterPoint;
        searchPoints.AddPoint("CenterPoint", point, drawingSurface);
        point = CenterPointOfLower;
        searchPoints.AddEdgePoint("CenterPointOfLower", point, drawingSurface);
        point = CenterPointOfUpper;
        searchPoints.AddEdgePoint("CenterPointOfUpper", point, drawingSurface);
        point = RightPoint;
        searchPoints.AddEdgePoint("RightPoint", point, drawingSurface);
        point = LeftPoint;
        searchPoints.AddEdgePoint("LeftPoint", point, drawingSurface);
        point = TopPoint;
        searchPoints.AddEdgePoint("TopPoint", point, drawingSurface);
        point = BottomPoint;
        searchPoints.AddEdgePoint("BottomPoint", point, drawingSurface);
        point = RightTopPoint;
        searchPoints.AddPoint("RightTopPoint", point, drawingSurface);
        point = LeftTopPoint;
        searchPoints.AddPoint("LeftTopPoint", point, drawingSurface);
        point = LeftBottomPoint;
        searchPoints.AddPoint("LeftBottomPoint", point, drawingSurface);
        point = RightBottomPoint;
        searchPoints.AddPoint("RightBottomPoint", point, drawingSurface);
        return searchPoints;
    }

    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
        Trackers trackers = new Trackers();
        // Maps the screen X, Y and Z directions back into model space, so the handles sit at the
        // view's up, down, left and right on the silhouette, whatever the sphere's own
        // orientation.
        ValleLia.Math.Point axisX = ValleLia.Math.Point.XVector * drawingSurface.TransformReverseMatrix;
        ValleLia.Math.Point axisY = ValleLia.Math.Point.YVector * drawingSurface.TransformReverseMatrix;
        ValleLia.Math.Point axisZ = ValleLia.Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
        ValleLia.Math.Point point = CenterPoint + (axisY * Radius);
        ValleLia.Math.Point point2 = CenterPoint - (axisY * Radius);
        ValleLia.Math.Point point3 = CenterPoint - (axisX * Radius);
        ValleLia.Math.Point point4 = CenterPoint + (axisX * Radius);
        ValleLia.Math.Point pickPoint = CenterPoint;
        string name = "TopPoint";
        // Each radius tracker receives the direction from the center to its handle, with the view
        // Z as its axis; the bottom and left handles use the negated Y and X axes.
        trackers.Add(CreateModifyRadiusOfCircleTracker(drawingSurface, name, point, pickPoint, axisZ, axisY, Radius));
        ValleLia.Math.Point point6 = -axisY;
        ValleLia.Math.Point pickPoint2 = CenterPoint;
        name = "BottomPoint";
        trackers.Add(CreateModifyRadiusOfCircleTracker(drawingSurface, name, point2, pickPoint2, axisZ, point6, Radius));
        ValleLia.Math.Point point7 = -axisX;
        ValleLia.Math.Point pickPoint3 = CenterPoint;
        name = "LeftPoint";
        trackers.Add(CreateModifyRadiusOfCircleTracker(drawingSurface, name, point3, pickPoint3, axisZ, point7, Radius));
        ValleLia.Math.Point pickPoint4 = CenterPoint;
        name = "RightPoint";
        trackers.Add(CreateModifyRadiusOfCircleTracker(drawingSurface, name, point4, pickPoint4, axisZ, axisX, Radius));
        ValleLia.Math.Point vector = Vector;
        ValleLia.Math.Point normal = Normal;
        ValleLia.Math.Point basePoint = BasePoint;
        // The rotate tracker sits at the center and takes its angle from the sphere's normal and
        // vector. The move tracker is added last, also at the center.
        trackers.Add(CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector, null)));
        ValleLia.Math.Point movePoint = BasePoint;
        trackers.Add(CreateMoveTracker(drawingSurface, movePoint));
        return trackers;
    }

    public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
    {
        HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
        if (hiddenEntity == null)
        {
            return null;
        }

        primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
        return hiddenEntity;
    }

    public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
    {
        ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
        if (shadingEntity == null)
        {
            return null;
        }
        if (CheckMode)
        {
            ValleLia.Primitives.Primitive primitive = this.primitive.Clone();
            global::System.Drawing.Color displayCheckColor = GetDisplayCheckColor();
            primitive.SetCGColor(displayCheckColor);
            primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
        }
        else
        {
            primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
        }

        return shadingEntity;
    }

    public override Box GetBoundingBox()
    {
        return primitive.GetBoundingBox();
    }

    public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
    {
        // Only the center point is tested, so a sphere whose center lies outside the clip box
        // counts as outside even if its surface reaches into it.
        ValleLia.Math.Point basePoint = BasePoint;
        return clipBox.Intersects(basePoint);
    }

    public override bool IsNearShape(Entity entity)
    {
        if (!(entity is Sphere sphere))
        {
            return false;
        }
        ValleLia.Primitives.Sphere primitive = this.primitive;
        ValleLia.Primitives.Sphere sphere2 = sphere.primitive;
        // External entities are compared at their placed position: a clone is shifted by
        // ExternalBasePoint, while the shared primitive stays in local coordinates.
        if (IsExternal)
        {
            primitive = (ValleLia.Primitives.Sphere)primitive.Clone();
            ValleLia.Math.Point externalBasePoint = ExternalBasePoint;
            primitive.Move(externalBasePoint);
        }

        if (sphere.IsExternal)
        {
            sphere2 = (ValleLia.Primitives.Sphere)sphere2.Clone();
            ValleLia.Math.Point externalBasePoint = sphere.ExternalBasePoint;
            sphere2.Move(externalBasePoint);
        }

        // The two shapes count as the same only within a tolerance of 0.001.
        if (!primitive.IsNear(sphere2, 0.001))
        {
            return false;
        }

        return true;
    }

    public override ValleLia.Math.Point GetInterferenceNormal()
    {
        return Normal;
    }

    public override ValleLia.Math.Point GetInterferenceVector()
    {
        return Vector;
    }

    public virtual void Move(MoveArg arg)
    {
        Backup();
        primitive.Move(arg.MoveVector);
    }

    public virtual void Rotate(RotateArg arg)
    {
        Backup();
        // Translating to the origin, rotating, then translating back makes the rotation pivot on
        // arg.BasePoint rather than the world origin. Scale and Reverse below use the same
        // pattern.
        ValleLia.Math.Point offset = -arg.BasePoint;
        primitive.Move(offset);
        primitive.Rotate(arg.RotateMatrix);
        primitive.Move(arg.BasePoint);
    }

    public virtual void Scale(ScaleArg arg)
    {
        Backup();
        ValleLia.Math.Point offset = -arg.BasePoint;
        primitive.Move(offset);
        primitive.Scale(arg.Scale);
        primitive.Move(arg.BasePoint);
    }

    public virtual void Reverse(ReverseArg arg)
    {
        Backup();
        ValleLia.Math.Point offset = -arg.BasePoint;
        primitive.Move(offset);
        primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
        primitive.Move(arg.BasePoint);
    }

    public virtual bool MeasureMove(MeasureArg arg)
    {
        // Measuring from a point to itself has no distance, so the call is refused before any
        // primitive state changes.
        if (arg.BasePointName == arg.MovePointName)
        {
            return false;
        }

        Backup();
        string value = null;
        // Both named points are fetched as text through GetParameter and parsed back, so any name
        // GetParameter knows can serve as a measure end.
        if (!GetParameter(arg.BasePointName, ref value))
        {
            return false;
        }
        ValleLia.Math.Point p0 = ValleLia.Math.Point.Parse(value);
        if (!GetParameter(arg.MovePointName, ref value))
        {
            return false;
        }
        ValleLia.Math.Point p2 = ValleLia.Math.Point.Parse(value);
        // Measuring between the two poles edits the depth along the normal; every other pair is
        // treated as a circle measurement in the plane.
        if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) || (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
        {
            ValleLia.Math.Circle shape = primitive.Shape;
            double d = 0.0;
            if (!arg.MeasureMoveDepth(shape, ref d, p0, p2, false))
            {
                return false;
            }

            // The measured depth is a diameter, so halving it gives the new radius.
            d *= 0.5;
            if (arg.MovePointLabel.EndsWith("OfLower"))
            {
                // The center shifts by the size change so the pole used as the measure base stays
                // fixed. Radius 5 and depth 6 give d = 3, and the center moves 2 toward the moved
                // pole, so the fixed pole stays 5 from the old center.
                ValleLia.Math.Point point = Normal * (Radius - d);
                ValleLia.Math.Point basePoint = BasePoint + point;
                BasePoint = basePoint;
            }
            else
            {
                ValleLia.Math.Point point2 = Normal * (Radius - d);
                ValleLia.Math.Point basePoint = BasePoint - point2;
                BasePoint = basePoint;
            }

            // Must run after the center shift, because that shift reads the old Radius.
            Radius = d;
        }
        else
        {
            ValleLia.Math.Circle shape2 = primitive.Shape;
            // The measure routine edits a copy of the circle in place; its new radius and center
            // are then written back through the recording setters.
            if (!arg.MeasureMoveCircle(ref shape2, p0, p2))
            {
                return false;
            }

            Radius = shape2.Radius;
            BasePoint = shape2.Center;
        }

        return true;
    }

    public virtual PrimitiveList CreatePrimitiveList()
    {
        PrimitiveList primitiveList = new PrimitiveList();
        // A clone is handed out so changes to the list do not reach this entity.
        primitiveList.Add(primitive.Clone());
        return primitiveList;
    }

    public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
    {
        Backup();
        // The new radius gets the same rounding as the Radius property.
        double newRadius = Calc.RoundEntity(arg.Radius);
        // Only the four radius trackers created in CreateTrackers are accepted; any other name
        // leaves the shape unchanged.
        if (!(arg.Name == "TopPoint") && !(arg.Name == "BottomPoint") && !(arg.Name == "LeftPoint") && !(arg.Name == "RightPoint"))
        {
            return;
        }

        if (arg.IsBaseOppositePoint)
        {
            // When the opposite point is the anchor, the center moves along the handle direction
            // by the change in radius. Growing from 5 to 7 with a unit Vector along +X moves the
            // center 2 along +X, so the point at -X stays put.
            ValleLia.Math.Point point = arg.Vector * (newRadius - primitive.Shape.Radius);
            primitive.Shape.Center += point;
        }

        primitive.Shape.Radius = newRadius;
    }

    public virtual ushort PrimitiveHL_Flags
    {
        get
        {
            return primitive.HL_Flags;
        }

        set
        {
            // Compares through the getter and records only a real change, the same pattern as the
            // style setters.
            if (PrimitiveHL_Flags != value)
            {
                Backup();
                primitive.HL_Flags = value;
            }
        }
    }

    public virtual ShadingSettings.AlphaTypes ShadingAlphaType
    {
        get
        {
            return primitive.ShadingAlphaType;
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
}
