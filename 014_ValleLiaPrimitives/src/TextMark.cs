using System;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Primitives;

/// <summary>
/// Text mark primitive.
/// </summary>
[Serializable]
public class TextMark : Primitive
{
    /// <summary>
    /// Returns whether the primitive is 2D primitive.
    /// </summary>
    public override bool Is2D => true;

    /// <summary>
    /// The base point.
    /// </summary>
    public Math.Point BasePoint;

    /// <summary>
    /// The normal.
    /// </summary>
    public Math.Point Normal;

    /// <summary>
    /// The vector.
    /// </summary>
    public Math.Point Vector;

    /// <summary>
    /// The text.
    /// </summary>
    public string? Text;

    /// <summary>
    /// The lead line vector.
    /// </summary>
    public Math.Point LeadLineVector;

    /// <summary>
    /// The length of the lead line.
    /// </summary>
    public double Length;

    /// <summary>
    /// The alignment of the text.
    /// </summary>
    public Alignment Alignment;

    /// <summary>
    /// Copies the container of this TextMark.
    /// </summary>
    /// <returns>Copy of the container of this TextMark.</returns>
    public override Primitive Clone()
    {
        TextMark textMark = new();
        textMark.Copy(this);
        return textMark;
    }

    /// <summary>
    /// Copies the settings from the input TextMark to this TextMark.
    /// </summary>
    /// <param name="sourcePrimitive">TextMark to be copied</param>
    public override void Copy(Primitive sourcePrimitive)
    {
        // The base class settings are copied first. If the source is not a TextMark, only those
        // shared settings are taken and every text field keeps its current value.
        base.Copy(sourcePrimitive);
        if (sourcePrimitive is TextMark textMark)
        {
            BasePoint = textMark.BasePoint;
            Normal = textMark.Normal;
            Vector = textMark.Vector;
            Text = textMark.Text;
            LeadLineVector = textMark.LeadLineVector;
            Length = textMark.Length;
            Alignment = textMark.Alignment;
        }
    }

    /// <summary>
    /// Reads the TextMark from reader.
    /// </summary>
    /// <param name="reader">Input reader.</param>
    /// <param name="key">Keyword written in front of all items of this container.</param>
    public override void Read(DictionaryReader reader, string key)
    {
        // Each item is stored under the caller's key followed by the field name. BasePoint is read
        // as a point, while Normal, Vector and LeadLineVector are read as vectors.
        base.Read(reader, key);
        reader.ReadPoint($"{key}BasePoint", ref BasePoint);
        reader.ReadVector($"{key}Normal", ref Normal);
        reader.ReadVector($"{key}Vector", ref Vector);
        reader.ReadString($"{key}Text", ref Text);
        reader.ReadVector($"{key}LeadLineVector", ref LeadLineVector);
        reader.ReadDouble($"{key}Length", ref Length);
        reader.ReadEnum<Alignment>($"{key}Alignment", ref Alignment);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds DrawItems to DrawContainer.
    /// </summary>
    /// <param name="drawEntity">DrawContainer to add DrawItem.</param>
    /// <param name="drawingSurface">Used to conver position.</param>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
        // The base point goes through the surface's transform matrix first and its scale second.
        // Swapping these two steps would also scale the translation part of the matrix.
        Math.Point tempPoint = BasePoint;
        tempPoint *= drawingSurface.TransformMatrix;
        tempPoint *= drawingSurface.TransformScale;
        // Only the XY direction of the leader matters here, so a leader pointing purely along Z
        // counts as no leader at all.
        Math.Point tempVector = LeadLineVector.UnitVectorXY();
        TextMarkItem textMarkItem = new();
        // With a nonzero leader direction the label is drawn at the end of a leader line and
        // Length sets how long that line is. With no direction it falls back to placement by
        // Alignment, and Length is ignored.
        if (!tempVector.IsEmptyXY())
        {
            // Point converts to PointF here, so the leader direction is passed in single
            // precision.
            PointF tempVectorF = tempVector;
            PointF tempPointF = tempPoint;
            textMarkItem.Set(tempPointF, Text, tempVectorF, Length);
        }
        else
        {
            PointF tempPointF2 = tempPoint;
            textMarkItem.Set(tempPointF2, Text, Alignment);
        }

        // The text is always added as a mark item, never as hidden or shading items. Those methods
        // are left empty for this primitive.
        drawEntity.AddMarkItem(textMarkItem);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Adds HiddenItems to HiddenContainer.
    /// </summary>
    /// <param name="hiddenEntity">HiddenContainer to add HiddenItem.</param>
    /// <param name="drawingSurface">Used to conver position.</param>
    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
    {
    }

    /// <summary>
    /// Adds HiddenItems and ShadingItems to ShadingContainer.
    /// </summary>
    /// <param name="shadingEntity">ShadingContainer to add HiddenItem and ShadingItem.</param>
    /// <param name="createSettings">A class having Create settings of shading primitive.</param>
    public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
    {
    }

    /// <summary>
    /// Explodes this primitives into 2D primitives depending on flags.
    /// </summary>
    /// <param name="explode2DSettings">Used to explode primitives.</param>
    /// <param name="envelopeData">The EnvelopeData used to select, copy,
    /// move and explode primitives.</param>
    /// <returns>2D primitives.</returns>
    public override PrimitiveList? Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
    {
        // A text mark does not break into simpler 2D primitives, so no list is returned.
        return null;
    }

    /// <summary>
    /// Moves the coordinates of primitive.
    /// </summary>
    /// <param name="vector">Moving vector.</param>
    public override void Move(Math.Point vector)
    {
        // Only the base point is shifted, because Normal, Vector and LeadLineVector are directions
        // and a move must not change them.
        BasePoint += vector;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Rotates the coordinates of primitive.
    /// </summary>
    /// <param name="mat">Rotation matrix.</param>
    public override void Rotate(Matrix mat)
    {
        // The base point and all three direction vectors turn together. This keeps the leader and
        // orientation consistent with the rotated position.
        BasePoint *= mat;
        Normal *= mat;
        Vector *= mat;
        LeadLineVector *= mat;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Scales the size of primitive.
    /// </summary>
    /// <param name="scale">Scaling rate.</param>
    public override void Scale(double scale)
    {
        // Only the position is scaled, so the base point moves relative to the origin.
        BasePoint *= scale;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Reverses the coordinates of primitive.
    /// </summary>
    /// <param name="x">True if the X coordinate will be reversed.</param>
    /// <param name="y">True if the Y coordinate will be reversed.</param>
    /// <param name="z">True if the Z coordinate will be reversed.</param>
    public override void Reverse(bool x, bool y, bool z)
    {
        // Mirroring flips the base point and all direction vectors on the same axes, so the leader
        // stays pointed the same way relative to the label.
        BasePoint.Reverse(x, y, z);
        Normal.Reverse(x, y, z);
        Vector.Reverse(x, y, z);
        LeadLineVector.Reverse(x, y, z);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Gets the box, boundary of coordinates of this primitive.
    /// </summary>
    /// <returns>Boundary box of this primitive.</returns>
    public override Box GetBoundingBox()
    {
        // The box has zero width, height and depth, centered on the base point. The text extent is
        // not part of the bounds, so fitting and selection treat the mark as a single point.
        Box box = new Box();
        box.Width = 0.0;
        box.Height = 0.0;
        box.Depth = 0.0;
        box.Center = BasePoint;
        box.Normal = Normal;
        box.Vector = Vector;
        return box;
    }

    /// <summary>
    /// Sets parametric parameters.
    /// </summary>
    /// <param name="targetName">Input name of the target to set.</param>
    /// <param name="parameter">Input settings provider.</param>
    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
        // The same keys that SetParameter reads.
        parameter.SetValue($"{targetName}BasePoint", BasePoint);
        parameter.SetValue($"{targetName}Normal", Normal);
        parameter.SetValue($"{targetName}Vector", Vector);
        parameter.SetValue($"{targetName}LeadLineVector", LeadLineVector);
        parameter.SetValue($"{targetName}Length", Length);
        parameter.SetValue($"{targetName}Alignment", Alignment);
    }

    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
        // Each value is looked up under the target name followed by the field name, the same
        // suffixes used when reading.
        parameter.GetValue($"{targetName}BasePoint", ref BasePoint);
        parameter.GetValue($"{targetName}Normal", ref Normal);
        parameter.GetValue($"{targetName}Vector", ref Vector);
        parameter.GetValue($"{targetName}LeadLineVector", ref LeadLineVector);
        parameter.GetValue($"{targetName}Length", ref Length);
        parameter.GetValue<Alignment>($"{targetName}Alignment", ref Alignment);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Gets parametric point parameters.
    /// </summary>
    /// <param name="targetName">Input name of the target to get.</param>
    /// <param name="parameter">Input settings provider.</param>
    public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
    {
        // Only the base point is published as a parametric point, so this is the one location
        // parameters can drive.
        parameter.SetValue<Math.Point>($"{targetName}BasePoint", BasePoint);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Gets parametric axis parameters.
    /// </summary>
    /// <param name="vectorBaseAxis">Array of vectors representing the axis.</param>
    /// <param name="axis">Axis type.</param>
    /// <param name="targetName">Input name of the target to get.</param>
    /// <param name="parameter">Input settings provider.</param>
    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
    }

    /// <summary>
    /// Gets PenColor.
    /// </summary>
    /// <returns>PenColor.</returns>
    public override short GetPenColor()
    {
        // A text mark has no pen or hatch settings, so each getter reports 0 and each setter
        // ignores its value.
        return 0;
    }

    /// <summary>
    /// Gets PenWidth.
    /// </summary>
    /// <returns>PenWidth.</returns>
    public override short GetPenWidth()
    {
        return 0;
    }

    /// <summary>
    /// Gets PenPattern.
    /// </summary>
    /// <returns>PenPattern.</returns>
    public override short GetPenPattern()
    {
        return 0;
    }

    /// <summary>
    /// Gets HatchStyle.
    /// </summary>
    /// <returns>HatchStyle.</returns>
    public override short GetHatchStyle()
    {
        return 0;
    }

    /// <summary>
    /// Gets HatchPitch.
    /// </summary>
    /// <returns>HatchPitch.</returns>
    public override float GetHatchPitch()
    {
        return 0;
    }

    /// <summary>
    /// Gets HatchWidth.
    /// </summary>
    /// <returns>HatchWidth.</returns>
    public override short GetHatchWidth()
    {
        return 0;
    }

    /// <summary>
    /// Gets CGColor.
    /// </summary>
    /// <returns>CGColor.</returns>
    public override uint GetCGColor()
    {
        return 0;
    }

    /// <summary>
    /// Sets PenColor.
    /// </summary>
    /// <param name="penColor">PenColor.</param>
    public override void SetPenColor(short penColor)
    {
    }

    /// <summary>
    /// Sets PenWidth.
    /// </summary>
    /// <param name="penWidth">PenWidth.</param>
    public override void SetPenWidth(short penWidth)
    {
    }

    /// <summary>
    /// Sets PenPattern.
    /// </summary>
    /// <param name="penPattern">PenPattern.</param>
    public override void SetPenPattern(short penPattern)
    {
    }

    /// <summary>
    /// Sets HatchStyle.
    /// </summary>
    /// <param name="hatchStyle">HatchStyle.</param>
    public override void SetHatchStyle(short hatchStyle)
    {
    }

    /// <summary>
    /// Sets HatchPitch.
    /// </summary>
    /// <param name="hatchPitch">HatchPitch.</param>
    public override void SetHatchPitch(float hatchPitch)
    {
    }

    /// <summary>
    /// Sets HatchWidth.
    /// </summary>
    /// <param name="hatchWidth">HatchWidth.</param>
    public override void SetHatchWidth(short hatchWidth)
    {
    }

    /// <summary>
    /// Sets CGColor.
    /// </summary>
    /// <param name="cgColor">CGColor.</param>
    public override void SetCGColor(uint cgColor)
    {
    }

    /// <summary>
    /// Gets parametric base point of primitive.
    /// </summary>
    /// <returns>Parametric base point of primitive.</returns>
    public override Math.Point GetBasePoint()
    {
        // The parametric base point is the label's anchor position.
        return BasePoint;
    }
}
