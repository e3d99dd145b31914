/*
 * Models an architectural base line laid out as an arc, with optional circular balloons at either
 * end that hold the line's name, stretches cut out by hide areas, and a floating extension mark.
 * Geometry and pen settings sit in public fields, while display switches are packed into one
 * ushort bit mask, and text settings sit in private fields whose setters drop the cached text
 * layout. Read, Write and Copy move the same set of fields, either through key-prefixed
 * dictionaries or from another instance. The core CreatePrimitiveArchiBaseLineArc computes balloon
 * positions and text orientation once, then either feeds a DrawEntity with GDI, text and mark
 * items, or fills a PrimitiveList with Arc, Circle and Text primitives for explode. Hide areas,
 * held by the nested HideArea class, split the arc into visible pieces before anything is emitted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Primitives;

/// <summary>
/// Binary serialization covers every field except the cached drawingData; Read and Write give a
/// separate key-based format over the same fields.
/// </summary>
[Serializable]
public class ArchiBaseLineArc : Primitive
{
    /// <summary>
    /// Text layout built from TextSetting on the first read of DrawingData. Every setter that
    /// changes a value feeding TextSetting (scale, name, family, size, magnification, italic, bold,
    /// space) sets it to null, so the next read rebuilds it. Copy and Explode3D clear it as well.
    /// </summary>
    [NonSerialized] private DrawingData drawingData;

    /// <summary>
    /// Bit mask of display switches: 1 shape, 2 start balloon, 4 end balloon, 8 floating mark, 16
    /// lean text, 32 vertical text, 64 reversed text. Read and Write store it as one UInt16. The
    /// drawing code tests these bits directly as well as through the properties.
    /// </summary>
    private ushort baseLineFlags;

    /// <summary>
    /// Zero means the balloon radius and offsets are divided by the view scale, so they keep one
    /// drawn size at any zoom, and TextSetting asks for Scaling. A non-zero value multiplies those
    /// sizes instead and is applied to the text through Setting.Scale.
    /// </summary>
    private double standardScale;

    private string textFamilyName;

    private bool textBold;

    private bool textItalic;

    private double textSize;

    /// <summary>
    /// Text is emitted only when both textSize and this value are above zero; either one at zero or
    /// below suppresses both balloon names.
    /// </summary>
    private double textMagnification;

    private double textSpace;

    /// <summary>
    /// Zero means each balloon name takes PenColor; any other value is used as the text pen colour
    /// as is.
    /// </summary>
    private short textColor;

    /// <summary>
    /// Zero means the balloon circles take PenColor.
    /// </summary>
    private short balloonColor;

    /// <summary>
    /// Zero means the balloon circles take PenWidth.
    /// </summary>
    private short balloonWidth;

    /// <summary>
    /// The string drawn at each balloon centre. It is also passed as Name to the floating mark
    /// item.
    /// </summary>
    private string baseLineName;

    private const ushort showShape = 1;

    private const ushort showBalloonS = 2;

    private const ushort showBalloonE = 4;

    private const ushort showFloating = 8;

    private const ushort textLean = 16;

    private const ushort textVertical = 32;

    private const ushort textReverse = 64;

    /// <summary>
    /// Angular spans, in the arc's own angles, that are cut out of the drawn shape. The list stays
    /// null until SetHideArea, Copy or Read creates it, and the code that walks it treats null as
    /// having no hide areas.
    /// </summary>
    private List<HideArea> hideAreaList;

    public short PenColor;

    public short PenWidth;

    public short PenPattern;

    /// <summary>
    /// Packed ARGB colour. When a stored record lacks the CGColor key, Read derives it from the
    /// palette entry at PenColor, or sets 0 if that index is not enabled.
    /// </summary>
    public uint CGColor;

    /// <summary>
    /// Centre of the arc and of the circle used to place the balloons; Move, Rotate and Scale all
    /// act on it.
    /// </summary>
    public Math.Point BasePoint;

    /// <summary>
    /// Direction at angle zero. With the lean bit set, it is turned about Z by each balloon's angle
    /// to give that balloon's text direction.
    /// </summary>
    public Math.Point Vector;

    /// <summary>
    /// Plane normal of the arc. The balloon circles share it, and the text up vectors are built as
    /// Normal crossed with the text direction.
    /// </summary>
    public Math.Point Normal;

    public double Radius;

    /// <summary>
    /// Angles are in degrees, as the conversion from length to angle (length divided by
    /// circumference/360) in the core routine shows.
    /// </summary>
    public double StartAngle;

    /// <summary>
    /// A negative sweep runs the arc the other way; the balloon span, the offset angles and the
    /// floating mark angles all take their sign from it.
    /// </summary>
    public double SweepAngle;

    /// <summary>
    /// Balloon circle radius before standardScale or the view scale is applied. At zero or below no
    /// circle is drawn, but the name is still placed at the balloon centre.
    /// </summary>
    public double BalloonRadius;

    /// <summary>
    /// Distance along the arc between the arc start and the near edge of the start balloon,
    /// converted to degrees in the core routine.
    /// </summary>
    public double BalloonOffsetS;

    /// <summary>
    /// Distance along the arc between the arc end and the near edge of the end balloon.
    /// </summary>
    public double BalloonOffsetE;

    /// <summary>
    /// Length in drawn units by which the floating mark runs past each balloon; the core routine
    /// uses the same literal 10.0 when it turns this into an angle.
    /// </summary>
    public static double FloatingLength => 10.0;

    /// <summary>
    /// Each flag property sets or clears one bit of baseLineFlags and reads it back. The U1
    /// marshalling attributes make the bool cross native boundaries as one byte.
    /// </summary>
    public bool ShowShape
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= showShape;
            else
                baseLineFlags &= unchecked((ushort)~showShape);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & showShape) != 0;
    }

    public bool ShowFloating
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= showFloating;
            else
                baseLineFlags &= unchecked((ushort)~showFloating);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & showFloating) != 0;
    }

    /// <summary>
    /// Uses the literal 2, which equals showBalloonS; TextLean, TextVertical and TextReverse
    /// likewise use 16, 32 and 64, the values of textLean, textVertical and textReverse.
    /// </summary>
    public bool ShowBalloonS
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= 2;
            else
                baseLineFlags &= unchecked((ushort)~2);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & 2) != 0;
    }

    public bool ShowBalloonE
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= showBalloonE;
            else
                baseLineFlags &= unchecked((ushort)~showBalloonE);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & showBalloonE) != 0;
    }

    public bool TextLean
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= 16;
            else
                baseLineFlags &= unchecked((ushort)~16);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & 16) != 0;
    }

    public bool TextVertical
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= 32;
            else
                baseLineFlags &= unchecked((ushort)~32);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & 32) != 0;
    }

    public bool TextReverse
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
                baseLineFlags |= 64;
            else
                baseLineFlags &= unchecked((ushort)~64);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => (baseLineFlags & 64) != 0;
    }

    /// <summary>
    /// Built lazily from TextSetting and kept until a text-affecting setter, Copy or Explode3D
    /// clears it. The core routine passes it to each TextItem it makes for display.
    /// </summary>
    public DrawingData DrawingData
    {
        get
        {
            if (this.drawingData == null)
            {
                Setting textSetting = this.TextSetting;
                this.drawingData = textSetting.CreateDrawingData();
            }

            GC.KeepAlive(this);
            return this.drawingData;
        }
    }

    /// <summary>
    /// Assembles a fresh Setting on each read from the private text fields; nothing is cached here,
    /// so repeated reads cost a rebuild each time.
    /// </summary>
    public Setting TextSetting
    {
        get
        {
            Setting result = default;
            result.FamilyName = this.textFamilyName;
            result.Bold = this.textBold;
            result.Italic = this.textItalic;
            result.Vertical = false;
            // Example: standardScale 0 gives Scaling true and no Scale call; standardScale 100
            // gives Scaling false and a Scale(100) call. That call runs after Size, Magnification
            // and Space are filled in, so it sees those values.
            double stdScale = this.standardScale;
            result.Scaling = stdScale == 0.0;
            result.ScalingReviseNumber = 0;
            result.Size = this.textSize;
            result.Magnification = this.textMagnification;
            result.Space = this.textSpace;
            result.LineSpace = 0.0;
            result.LeftRightMargin = 0.0;
            result.TopBottomMargin = 0.0;
            if (stdScale != 0.0)
                result.Scale(stdScale);

            // Centred position and fitting, so the name is centred on the anchor point, which the
            // core routine sets to the balloon centre.
            result.Position = Alignment.Center;
            result.Fitting = Alignment.Center;
            result.String = this.baseLineName;
            return result;
        }
    }

    /// <summary>
    /// This setter and the ones down to TextSpace clear drawingData, so the next DrawingData read
    /// rebuilds the layout from the new value.
    /// </summary>
    public double StandardScale
    {
        get => this.standardScale;
        set
        {
            this.standardScale = value;
            this.drawingData = null;
        }
    }

    public string BaseLineName
    {
        get => this.baseLineName;
        set
        {
            this.baseLineName = value;
            this.drawingData = null;
        }
    }

    public string TextFamilyName
    {
        get => this.textFamilyName;
        set
        {
            this.textFamilyName = value;
            this.drawingData = null;
        }
    }

    public double TextSize
    {
        get => this.textSize;
        set
        {
            this.textSize = value;
            this.drawingData = null;
        }
    }

    public double TextMagnification
    {
        get => this.textMagnification;
        set
        {
            this.textMagnification = value;
            this.drawingData = null;
        }
    }

    public bool TextItalic
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.textItalic = value;
            this.drawingData = null;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => this.textItalic;
    }

    public bool TextBold
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this.textBold = value;
            this.drawingData = null;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        get => this.textBold;
    }

    public double TextSpace
    {
        get => this.textSpace;
        set
        {
            this.textSpace = value;
            this.drawingData = null;
        }
    }

    /// <summary>
    /// Colour and balloon settings are not part of TextSetting, so changing them leaves drawingData
    /// in place.
    /// </summary>
    public short TextColor
    {
        get => this.textColor;
        set => this.textColor = value;
    }

    public short BalloonColor
    {
        get => this.balloonColor;
        set => this.balloonColor = value;
    }

    public short BalloonWidth
    {
        get => this.balloonWidth;
        set => this.balloonWidth = value;
    }

    public override bool Is2D
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get => true;
    }

    /// <summary>
    /// Builds an empty instance and fills it through Copy, so the hide areas are duplicated one by
    /// one rather than shared between the two objects.
    /// </summary>
    public override Primitive Clone()
    {
        ArchiBaseLineArc archiBaseLineArc = new ArchiBaseLineArc();
        archiBaseLineArc.Copy(this);
        return archiBaseLineArc;
    }

    /// <summary>
    /// Base fields are always copied. The rest are copied only when the source is an
    /// ArchiBaseLineArc; otherwise this object's own fields stay as they were.
    /// </summary>
    public override void Copy(Primitive sourcePrimitive)
    {
        base.Copy(sourcePrimitive);
        if (sourcePrimitive is ArchiBaseLineArc archiBaseLineArc)
        {
            this.PenColor = archiBaseLineArc.PenColor;
            this.PenWidth = archiBaseLineArc.PenWidth;
            this.PenPattern = archiBaseLineArc.PenPattern;
            this.CGColor = archiBaseLineArc.CGColor;
            this.BasePoint = archiBaseLineArc.BasePoint;
            this.Vector = archiBaseLineArc.Vector;
            this.Normal = archiBaseLineArc.Normal;
            this.Radius = archiBaseLineArc.Radius;
            this.StartAngle = archiBaseLineArc.StartAngle;
            this.SweepAngle = archiBaseLineArc.SweepAngle;
            this.BalloonRadius = archiBaseLineArc.BalloonRadius;
            this.BalloonOffsetS = archiBaseLineArc.BalloonOffsetS;
            this.BalloonOffsetE = archiBaseLineArc.BalloonOffsetE;
            this.baseLineFlags = archiBaseLineArc.baseLineFlags;
            this.standardScale = archiBaseLineArc.standardScale;
            this.textFamilyName = archiBaseLineArc.textFamilyName;
            this.textBold = archiBaseLineArc.textBold;
            this.textItalic = archiBaseLineArc.textItalic;
            this.textSize = archiBaseLineArc.textSize;
            this.textMagnification = archiBaseLineArc.textMagnification;
            this.textSpace = archiBaseLineArc.textSpace;
            this.textColor = archiBaseLineArc.textColor;
            this.balloonColor = archiBaseLineArc.balloonColor;
            this.balloonWidth = archiBaseLineArc.balloonWidth;
            this.baseLineName = archiBaseLineArc.baseLineName;
            this.drawingData = null;
            // The target list is reused and cleared rather than replaced, and each HideArea is
            // duplicated, so later edits to either object's hide areas do not reach the other. If
            // the source has none, the target ends with an empty list, not null.
            if (this.hideAreaList == null)
                this.hideAreaList = new List<HideArea>();

            this.hideAreaList.Clear();
            if (archiBaseLineArc.hideAreaList != null)
            {
                foreach (HideArea hideArea in archiBaseLineArc.hideAreaList)
                {
                    HideArea item = new HideArea();
                    item.Copy(hideArea);
                    this.hideAreaList.Add(item);
                }
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Each value is stored under the prefix key followed by its field name; for example, key "B."
    /// gives "B.Radius". Only the CGColor read checks the result the reader returns.
    /// </summary>
    public override void Read(DictionaryReader reader, string key)
    {
        base.Read(reader, key);
        reader.ReadInt16(key + "PenColor", ref this.PenColor);
        reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
        reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
        // When ReadUInt32 returns false, the colour is derived from the palette entry at PenColor,
        // which is why PenColor has to be read first. An index the palette does not enable gives
        // 0.
        if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
        {
            short penColor = this.PenColor;
            if (Application.Colors.IsEnableIndex(penColor))
            {
                int index = this.PenColor;
                this.CGColor = (uint)Application.Colors[index].Color.ToArgb();
            }
            else
            {
                this.CGColor = 0u;
            }
        }

        reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
        reader.ReadVector(key + "Vector", ref this.Vector);
        reader.ReadVector(key + "Normal", ref this.Normal);
        reader.ReadDouble(key + "Radius", ref this.Radius);
        reader.ReadDouble(key + "StartAngle", ref this.StartAngle);
        reader.ReadDouble(key + "SweepAngle", ref this.SweepAngle);
        reader.ReadDouble(key + "BalloonRadius", ref this.BalloonRadius);
        reader.ReadDouble(key + "BalloonOffsetS", ref this.BalloonOffsetS);
        reader.ReadDouble(key + "BalloonOffsetE", ref this.BalloonOffsetE);
        reader.ReadUInt16(key + "BaseLineFlags", ref this.baseLineFlags);
        reader.ReadDouble(key + "StandardScale", ref this.standardScale);
        reader.ReadString(key + "TextFamilyName", ref this.textFamilyName);
        reader.ReadBoolean(key + "TextBold", ref this.textBold);
        reader.ReadBoolean(key + "TextItalic", ref this.textItalic);
        reader.ReadDouble(key + "TextSize", ref this.textSize);
        reader.ReadDouble(key + "TextMagnification", ref this.textMagnification);
        reader.ReadDouble(key + "TextSpace", ref this.textSpace);
        reader.ReadInt16(key + "TextColor", ref this.textColor);
        reader.ReadInt16(key + "BalloonColor", ref this.balloonColor);
        reader.ReadInt16(key + "BalloonWidth", ref this.balloonWidth);
        reader.ReadString(key + "BaseLineName", ref this.baseLineName);
        // The list is cleared before loading, so repeated reads do not pile up areas.
        // hideAreaCount starts at 0, so if the reader leaves it unchanged, or it is zero or
        // negative, no area is read. Each area has its own prefix: with key "B." and two areas,
        // the keys run from "B.HideArea.0.StartAngle" to "B.HideArea.1.SweepAngle".
        if (this.hideAreaList == null)
            this.hideAreaList = new List<HideArea>();

        this.hideAreaList.Clear();
        int hideAreaCount = 0;
        reader.ReadInt32(key + "HideAreaCount", ref hideAreaCount);
        int areaIndex = 0;
        if (0 < hideAreaCount)
        {
            do
            {
                HideArea hideArea = new HideArea();
                hideArea.Read(reader, key + "HideArea." + areaIndex + ".");
                this.hideAreaList.Add(hideArea);
                areaIndex++;
            }
            while (areaIndex < hideAreaCount);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes the keys Read expects, with the same prefix rule, including the nested hide area
    /// prefixes.
    /// </summary>
    public override void Write(DictionaryWriter writer, string key)
    {
        base.Write(writer, key);
        short penColor = this.PenColor;
        writer.WriteInt16(key + "PenColor", penColor);
        short penWidth = this.PenWidth;
        writer.WriteInt16(key + "PenWidth", penWidth);
        short penPattern = this.PenPattern;
        writer.WriteInt16(key + "PenPattern", penPattern);
        uint cGColor = this.CGColor;
        writer.WriteUInt32(key + "CGColor", cGColor);
        writer.WritePoint(key + "BasePoint", this.BasePoint);
        writer.WriteVector(key + "Vector", this.Vector);
        writer.WriteVector(key + "Normal", this.Normal);
        double radius = this.Radius;
        writer.WriteDouble(key + "Radius", radius);
        double startAngle = this.StartAngle;
        writer.WriteDouble(key + "StartAngle", startAngle);
        double sweepAngle = this.SweepAngle;
        writer.WriteDouble(key + "SweepAngle", sweepAngle);
        double balloonRadius = this.BalloonRadius;
        writer.WriteDouble(key + "BalloonRadius", balloonRadius);
        double balloonOffsetS = this.BalloonOffsetS;
        writer.WriteDouble(key + "BalloonOffsetS", balloonOffsetS);
        double balloonOffsetE = this.BalloonOffsetE;
        writer.WriteDouble(key + "BalloonOffsetE", balloonOffsetE);
        ushort flags = this.baseLineFlags;
        writer.WriteUInt16(key + "BaseLineFlags", flags);
        double scale = this.standardScale;
        writer.WriteDouble(key + "StandardScale", scale);
        string text = this.textFamilyName;
        writer.WriteString(key + "TextFamilyName", text);
        bool value = this.textBold;
        writer.WriteBoolean(key + "TextBold", value);
        bool value2 = this.textItalic;
        writer.WriteBoolean(key + "TextItalic", value2);
        double size = this.textSize;
        writer.WriteDouble(key + "TextSize", size);
        double magnification = this.textMagnification;
        writer.WriteDouble(key + "TextMagnification", magnification);
        double space = this.textSpace;
        writer.WriteDouble(key + "TextSpace", space);
        short colorOfText = this.textColor;
        writer.WriteInt16(key + "TextColor", colorOfText);
        short colorOfBalloon = this.balloonColor;
        writer.WriteInt16(key + "BalloonColor", colorOfBalloon);
        short widthOfBalloon = this.balloonWidth;
        writer.WriteInt16(key + "BalloonWidth", widthOfBalloon);
        string lineName = this.baseLineName;
        writer.WriteString(key + "BaseLineName", lineName);
        // With a null list, neither the areas nor HideAreaCount are written. The count is written
        // after the areas and taken from the loop counter, so it matches the number of areas
        // written.
        List<HideArea> list = this.hideAreaList;
        if (list != null)
        {
            int areaIndex = 0;
            foreach (HideArea item in list)
            {
                string key2 = ".";
                item.Write(writer, key + "HideArea." + areaIndex + key2);
                areaIndex++;
            }

            writer.WriteInt32(key + "HideAreaCount", areaIndex);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Turns the base line into display items for a surface. It starts from the floating and shape
    /// bits, adjusts them for print output, and hands the surface's scale and transform to the core
    /// routine with no offset and no primitive list.
    /// </summary>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity,
        IDrawingSurface drawingSurface)
    {
        if (base.NoneShowPart)
            return;

        bool showFloating = (baseLineFlags & 8) != 0;
        bool isShowShape = (baseLineFlags & 1) != 0;
        Viewport viewport = drawingSurface as Viewport;
        // When printing, the floating mark itself is never drawn. On a viewport that prints
        // floating lines, the shape is drawn when either the floating bit or the shape bit is set;
        // otherwise the shape bit alone decides.
        if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.PrintOnly)
        {
            showFloating = false;
            if (viewport != null && viewport.IsPrintFloating)
            {
                bool isShowFloating;
                if ((baseLineFlags & 8) == 0)
                    isShowFloating = isShowShape;
                else
                    isShowFloating = true;

                isShowShape = isShowFloating;
            }
        }

        // Without a surface, the core routine gets unit scale and the identity matrix.
        if (drawingSurface != null)
        {
            Matrix transformMatrix = drawingSurface.TransformMatrix;
            // isPrintFloating lets the core routine pick the balloon sides from the
            // application-wide top, bottom, left and right settings when the floating bit is set.
            bool isPrintFloating = viewport != null && viewport.IsPrintFloating;
            double transformScale = drawingSurface.TransformScale;
            Math.Point empty = Math.Point.Empty;
            this.CreatePrimitiveArchiBaseLineArc(transformScale, transformMatrix, empty, drawEntity, showFloating, isShowShape,
                isPrintFloating, null);
            GC.KeepAlive(this);
        }
        else
        {
            Matrix identity = Matrix.Identity;
            bool isPrintFloating2 = viewport != null && viewport.IsPrintFloating;
            Math.Point empty2 = Math.Point.Empty;
            this.CreatePrimitiveArchiBaseLineArc(1.0, identity, empty2, drawEntity, showFloating, isShowShape, isPrintFloating2,
                null);
            GC.KeepAlive(this);
        }

        GC.KeepAlive(this);
    }

    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity,
        IDrawingSurface drawingSurface)
    {
    }

    public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity,
        ShadingCreateSettings createSettings)
    {
    }

    /// <summary>
    /// Produces plain 2D primitives in place of this object. Nothing is produced when the part is
    /// hidden or not shown, or when only painting is requested.
    /// </summary>
    public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings,
        IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
        PrimitiveList primitiveList = new PrimitiveList();
        if (base.NoneShowPart || this.HideShowPart || explode2DSettings.PaintOnly)
        {
            GC.KeepAlive(this);
            return primitiveList;
        }

        // The core routine builds into a scratch list using the surface scale, matrix and offset.
        // Bit 8 goes in as the floating argument, but floating marks are made only for a draw
        // entity, so only arcs, circles and texts come back.
        PrimitiveList primitiveList2 = new PrimitiveList();
        Math.Point transformOffset = drawingSurface.TransformOffset;
        Matrix transformMatrix = drawingSurface.TransformMatrix;
        ushort flags = this.baseLineFlags;
        byte show = (byte)(flags & 1);
        int showBalloon = (flags >> 3) & 1;
        double transformScale = drawingSurface.TransformScale;
        this.CreatePrimitiveArchiBaseLineArc(transformScale, transformMatrix, transformOffset, null,
            showBalloon != 0,
            show != 0, false, primitiveList2);
        // Texts come back in surface coordinates and are taken back to model space before they
        // explode. The offset is undone, the scale divided out and the reverse matrix applied,
        // which is the reverse of the matrix, scale, offset order in which they were built. Arcs
        // and circles explode as they are. The type checks are exact, so subclasses are not
        // matched and other types are dropped.
        foreach (Primitive item in primitiveList2)
        {
            if (item.GetType() == typeof(Text))
            {
                Text text = (Text)item;
                Math.Point vector = drawingSurface.TransformOffset * -1.0;
                text.Move(vector);
                text.Scale(1.0 / drawingSurface.TransformScale);
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                text.Rotate(transformReverseMatrix);
                text.HL_NoneHiddenLine = true;
                primitiveList.AddRange(text.Explode2D(explode2DSettings, drawingSurface, null));
            }
            else if (item.GetType() == typeof(Arc))
            {
                Arc arc = (Arc)item;
                arc.HL_NoneHiddenLine = true;
                primitiveList.AddRange(arc.Explode2D(explode2DSettings, null));
            }
            else if (item.GetType() == typeof(Circle))
            {
                Circle circle = (Circle)item;
                circle.HL_NoneHiddenLine = true;
                primitiveList.AddRange(circle.Explode2D(explode2DSettings, null));
            }
        }

        GC.KeepAlive(this);
        return primitiveList;
    }

    /// <summary>
    /// Builds primitives at unit scale with no transform. Text size and balloon lengths are divided
    /// by the explode scale for the call and multiplied back afterwards. Example: textSize 5 and
    /// Scale 2 give 2.5 during the call and 5 again after it. drawingData is cleared both times, so
    /// the cached layout never keeps the temporary size.
    /// </summary>
    public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
    {
        PrimitiveList primitiveList = new PrimitiveList();
        this.textSize /= explode3DSettings.Scale;
        this.drawingData = null;
        this.BalloonRadius /= explode3DSettings.Scale;
        this.BalloonOffsetS /= explode3DSettings.Scale;
        this.BalloonOffsetE /= explode3DSettings.Scale;
        int showBalloon2;
        byte show;
        Matrix identity;
        Math.Point empty;
        {
            Math.Point empty2 = Math.Point.Empty;
            identity = Matrix.Identity;
            // As in Explode2D, bit 8 goes in as the floating argument, which has no effect without
            // a draw entity.
            ushort flags = baseLineFlags;
            show = (byte)(flags & 1);
            showBalloon2 = (flags >> 3) & 1;
            double scale = 1.0;
            int showBalloon = showBalloon2;
            empty = empty2;
            CreatePrimitiveArchiBaseLineArc(scale, identity, empty, null, showBalloon != 0, show != 0, false,
                primitiveList);
        }
        this.textSize = explode3DSettings.Scale * this.textSize;
        this.drawingData = null;
        this.BalloonRadius = explode3DSettings.Scale * this.BalloonRadius;
        this.BalloonOffsetS = explode3DSettings.Scale * this.BalloonOffsetS;
        this.BalloonOffsetE = explode3DSettings.Scale * this.BalloonOffsetE;
        return primitiveList;
    }

    public override void AddSearchPoints(SearchPoints searchPoints,
        IDrawingSurface drawingSurface)
    {
    }

    /// <summary>
    /// Only the centre moves; the angles and direction vectors are relative to it and need no
    /// change under a translation.
    /// </summary>
    public override void Move(Math.Point vector)
    {
        this.BasePoint.op_AdditionAssignment(vector);
        GC.KeepAlive(this);
    }

    public override void Rotate(Matrix mat)
    {
        this.BasePoint.op_MultiplicationAssignment(mat);
        this.Vector.op_MultiplicationAssignment(mat);
        GC.KeepAlive(this);
    }

    public override void Scale(double scale)
    {
        this.BasePoint.op_MultiplicationAssignment(scale);
        this.Radius *= scale;
    }

    public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y,
        [MarshalAs(UnmanagedType.U1)] bool z)
    {
    }

    public override Box GetBoundingBox()
    {
        Box result = default;
        return result;
    }

    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
    }

    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
    }

    public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
    {
    }

    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis,
        string targetName, SettingsProvider parameter)
    {
    }

    public override short GetPenColor()
    {
        return this.PenColor;
    }

    public override short GetPenWidth()
    {
        return this.PenWidth;
    }

    public override short GetPenPattern()
    {
        return this.PenPattern;
    }

    public override short GetHatchStyle()
    {
        return 0;
    }

    public override float GetHatchPitch()
    {
        return 0f;
    }

    public override short GetHatchWidth()
    {
        return 0;
    }

    public override uint GetCGColor()
    {
        return this.CGColor;
    }

    public override void SetPenColor(short penColor)
    {
        this.PenColor = penColor;
    }

    public override void SetPenWidth(short penWidth)
    {
        this.PenWidth = penWidth;
    }

    public override void SetPenPattern(short penPattern)
    {
        this.PenPattern = penPattern;
    }

    public override void SetHatchStyle(short hatchStyle)
    {
    }

    public override void SetHatchPitch(float hatchPitch)
    {
    }

    public override void SetHatchWidth(short hatchWidth)
    {
    }

    public override void SetCGColor(uint cgColor)
    {
        this.CGColor = cgColor;
    }

    public override Math.Point GetBasePoint()
    {
        return this.BasePoint;
    }

    /// <summary>
    /// Appends a span to cut from the drawn arc, in the same angles as StartAngle. Existing spans
    /// are neither merged nor checked, so overlapping or duplicate spans are kept. When the arc is
    /// divided, spans apply in the order they were added.
    /// </summary>
    public void SetHideArea(double startAngle, double sweepAngle)
    {
        if (this.hideAreaList == null)
            this.hideAreaList = new List<HideArea>();

        this.hideAreaList.Add(new HideArea(startAngle, sweepAngle));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Core builder shared by display and explode. It builds the base arc from the fields, splits
    /// it by hide areas, decides which balloons show, places the balloon circles beyond each end,
    /// and derives text direction and up vectors. It then emits display items when drawEntity is
    /// given, primitives when primitiveList is given, and the floating mark only for display.
    /// Geometry is transformed by the matrix first and then multiplied by scale; the offset is
    /// added only to primitives.
    /// </summary>
    protected void CreatePrimitiveArchiBaseLineArc(double scale, Matrix matrix, Math.Point offset, DrawEntity drawEntity,
        [MarshalAs(UnmanagedType.U1)] bool isShowFloating, [MarshalAs(UnmanagedType.U1)] bool isShowShape,
        [MarshalAs(UnmanagedType.U1)] bool isPrintFloating, PrimitiveList primitiveList)
    {
        ValleLia.Math.Arc baseLine = default;
        baseLine.Center = this.BasePoint;
        baseLine.Radius = this.Radius;
        baseLine.Vector = this.Vector;
        baseLine.Normal = this.Normal;
        baseLine.StartAngle = this.StartAngle;
        baseLine.SweepAngle = this.SweepAngle;
        // Visible pieces of the untransformed arc; with no hide areas, this is the whole arc
        // alone.
        List<ValleLia.Math.Arc> list = this.DivideArcByHideArea(baseLine);
        ushort lineFlags = this.baseLineFlags;
        // Defaults come from the stored balloon bits.
        bool showStartBalloon = (lineFlags & 2) != 0;
        bool showEndBalloon = (lineFlags & 4) != 0;
        // For printed floating lines, the stored balloon bits are replaced by global settings
        // picked from the chord from arc start S to arc end E. A mostly vertical chord (|dx| <=
        // |dy|, ties included) uses bottom and top, a horizontal one uses left and right, each
        // ordered by the chord's direction. Example: S (0,0) and E (3,10) give a vertical chord
        // with dy > 0, so the start takes bottom and the end takes top; E (-10,2) is horizontal
        // with dx < 0, so the start takes right.
        if ((lineFlags & 8) != 0 && isPrintFloating)
        {
            bool showTopArchiBalloon = Application.StaticSettings.ShowTopArchiBalloon;
            bool showBottomArchiBalloon = Application.StaticSettings.ShowBottomArchiBalloon;
            bool showLeftArchiBalloon = Application.StaticSettings.ShowLeftArchiBalloon;
            bool showRightArchiBalloon = Application.StaticSettings.ShowRightArchiBalloon;
            PointF pointF = default;
            pointF.X = (float)(baseLine.E.X - baseLine.S.X);
            pointF.Y = (float)(baseLine.E.Y - baseLine.S.Y);
            double absDx = System.Math.Abs(pointF.X);
            if (absDx <= System.Math.Abs(pointF.Y))
            {
                if (pointF.Y > 0f)
                {
                    showStartBalloon = showBottomArchiBalloon;
                    showEndBalloon = showTopArchiBalloon;
                }
                else
                {
                    showStartBalloon = showTopArchiBalloon;
                    showEndBalloon = showBottomArchiBalloon;
                }
            }
            else if (pointF.X > 0f)
            {
                showStartBalloon = showLeftArchiBalloon;
                showEndBalloon = showRightArchiBalloon;
            }
            else
            {
                showStartBalloon = showRightArchiBalloon;
                showEndBalloon = showLeftArchiBalloon;
            }
        }

        // Balloon radius and offsets in model units. Example with standardScale 0: radius 5 at
        // view scale 2 becomes 2.5 here, and the later multiply by scale brings it back to 5 drawn
        // units, so balloons keep their size on screen. With standardScale 50, the same radius
        // becomes 250 and then grows with the view.
        double value = this.BalloonRadius;
        double balloonOffsetS = this.BalloonOffsetS;
        double balloonOffsetE = this.BalloonOffsetE;
        double stdScale = this.standardScale;
        if (stdScale != 0.0)
        {
            value *= stdScale;
            balloonOffsetS *= stdScale;
            balloonOffsetE *= stdScale;
        }
        else
        {
            value /= scale;
            balloonOffsetS /= scale;
            balloonOffsetE /= scale;
        }

        // circle sits at the arc start only for the crossing test below; both balloon centres are
        // replaced once the balloon angles are known. circle3 is the full circle the base arc lies
        // on, used for crossings, length and placing points.
        ValleLia.Math.Circle circle = default;
        circle.Center = baseLine.S;
        circle.Vector = this.Normal.Vertical();
        circle.Normal = this.Normal;
        circle.Radius = value;
        ValleLia.Math.Circle circle2 = default;
        circle2.Center = baseLine.E;
        circle2.Vector = this.Normal.Vertical();
        circle2.Normal = this.Normal;
        circle2.Radius = value;
        ValleLia.Math.Circle circle3 = default;
        circle3.Center = baseLine.Center;
        circle3.Normal = baseLine.Normal;
        circle3.Vector = baseLine.Vector;
        circle3.Radius = baseLine.Radius;
        PointArray crossPointXY = circle3.GetCrossPointXY(circle);
        double balloonAngle;
        // balloonAngle is the angle of base arc that lies inside a balloon circle: the angle between the
        // two points where the balloon circle centred on the arc start crosses the base arc. Half
        // of it is added at each end, so the balloon sits just beyond the arc end. With a zero
        // radius, or when there are not exactly two crossings, no room is made.
        if (!Calc.IsNearZero(value) && crossPointXY.Count == 2)
        {
            Math.Point p = crossPointXY[0];
            double angle = circle3.GetAngle(p);
            Math.Point p2 = crossPointXY[1];
            double angle2 = circle3.GetAngle(p2);
            balloonAngle = Angle.Revise(angle - angle2);
            balloonAngle = System.Math.Abs(balloonAngle);
            // The span takes the sweep's sign, so the later additions move outward for either
            // direction. Example: crossings 4° apart give 4°, or -4° when SweepAngle is negative.
            if (this.SweepAngle < 0.0)
                balloonAngle = 0.0 - balloonAngle;
        }
        else
        {
            balloonAngle = 0.0;
        }

        // Converts the start offset from length to degrees by dividing it by the circle length per
        // degree. Example: radius 100 has a circumference of about 628.3, or 1.745 per degree, so
        // an offset of 10 gives about 5.73°. The start balloon centre then sits before StartAngle
        // by half the balloon span plus this angle, so its near edge lands that offset away from
        // the arc start.
        double startBalloonAngle = this.StartAngle;
        double startOffsetAngle = balloonOffsetS / (circle3.Length() / 360.0);
        if (this.SweepAngle < 0.0)
            startOffsetAngle = 0.0 - startOffsetAngle;

        startBalloonAngle -= 0.5 * balloonAngle + startOffsetAngle;
        circle.Center = circle3.GetPointInCircumference(startBalloonAngle);
        // The end balloon mirrors this past StartAngle + SweepAngle. Example: StartAngle 0,
        // SweepAngle 90, span 6° and offset 5° put the end centre at 98° and the start centre at
        // -8°.
        double endBalloonAngle = this.SweepAngle + this.StartAngle;
        double endOffsetAngle = balloonOffsetE / (circle3.Length() / 360.0);
        if (this.SweepAngle < 0.0)
            endOffsetAngle = 0.0 - endOffsetAngle;

        endBalloonAngle = 0.5 * balloonAngle + endOffsetAngle + endBalloonAngle;
        circle2.Center = circle3.GetPointInCircumference(endBalloonAngle);
        // Text direction for each balloon. With the lean bit set, it is Vector turned about Z by
        // that balloon's angle, so each end gets its own direction. Without it, both take
        // Normal.Vertical().
        Math.Point normal = this.Normal;
        Math.Point normal2 = this.Normal;
        Math.Point lhs = default;
        Math.Point lhs2 = default;
        if ((this.baseLineFlags & 0x10) != 0)
        {
            lhs = this.Vector;
            lhs.RotateZ(startBalloonAngle);
            lhs2 = this.Vector;
            lhs2.RotateZ(endBalloonAngle);
        }
        else
        {
            lhs = this.Normal.Vertical();
            lhs2 = this.Normal.Vertical();
        }

        // When exactly one of the lean and vertical bits is set, each direction is replaced by
        // Normal × direction, normalised, which is a quarter turn about the normal for a direction
        // lying in the plane. Lean alone thus turns the per-balloon direction, and vertical alone
        // turns the default one. With both bits set, the lean directions stay as they are.
        ushort leanFlags = this.baseLineFlags;
        byte leanBit = (byte)((leanFlags >> 4) & 1);
        int verticalBit = (leanFlags >> 5) & 1;
        if ((leanBit ^ verticalBit) != 0)
        {
            Math.Point point = Math.Point.Cross(normal, lhs);
            lhs = point.UnitVector();
            Math.Point point2 = Math.Point.Cross(normal2, lhs2);
            lhs2 = point2.UnitVector();
        }

        // The up vector of each text is Normal × direction, normalised, so it is perpendicular to
        // both.
        Math.Point point3 = Math.Point.Cross(normal, lhs);
        Math.Point point4 = point3.UnitVector();
        Math.Point point5 = Math.Point.Cross(normal2, lhs2);
        Math.Point point6 = point5.UnitVector();
        // Everything that belongs to the shape: visible pieces, balloons and their names.
        if (isShowShape)
        {
            // arc is the whole transformed arc; transformedArcs holds the visible pieces, each
            // transformed the same way.
            ValleLia.Math.Arc arc = baseLine;
            arc *= matrix;
            arc *= scale;
            List<ValleLia.Math.Arc> transformedArcs = new List<ValleLia.Math.Arc>();
            foreach (ValleLia.Math.Arc item in list)
            {
                ValleLia.Math.Arc transformedArc = item;
                transformedArc *= matrix;
                transformedArc *= scale;
                transformedArcs.Add(transformedArc);
            }

            ValleLia.Math.Circle circle4 = circle;
            ValleLia.Math.Circle circle5 = circle2;
            circle4.op_MultiplicationAssignment(matrix);
            circle4.op_MultiplicationAssignment(scale);
            circle5.op_MultiplicationAssignment(matrix);
            circle5.op_MultiplicationAssignment(scale);
            // Normal, direction and up vectors for each end are transformed by the matrix only;
            // scale does not apply to directions.
            Math.Point lhs3 = normal;
            Math.Point rhs = lhs;
            Math.Point rhs2 = point4;
            lhs3.op_MultiplicationAssignment(matrix);
            rhs.op_MultiplicationAssignment(matrix);
            rhs2.op_MultiplicationAssignment(matrix);
            Math.Point lhs4 = normal2;
            Math.Point rhs3 = lhs2;
            Math.Point rhs4 = point6;
            lhs4.op_MultiplicationAssignment(matrix);
            rhs3.op_MultiplicationAssignment(matrix);
            rhs4.op_MultiplicationAssignment(matrix);
            // Orientation fix-ups for each end. A direction whose XY angle lies outside -80 to 100
            // is reversed together with its up vector, and a normal pointing toward negative Z is
            // flipped along with its up vector. Example: a direction at 150 becomes one at -30,
            // and its up vector turns round with it.
            if (rhs.AngleXY() > 100.0 || rhs.AngleXY() < -80.0)
            {
                rhs.Reverse();
                rhs2.Reverse();
            }

            if (lhs3.Z < 0.0)
            {
                lhs3.Reverse();
                rhs2.Reverse();
            }

            if (rhs3.AngleXY() > 100.0 || rhs3.AngleXY() < -80.0)
            {
                rhs3.Reverse();
                rhs4.Reverse();
            }

            if (lhs4.Z < 0.0)
            {
                lhs4.Reverse();
                rhs4.Reverse();
            }

            // With neither the lean nor the vertical bit set, the texts drop the computed
            // directions: the direction becomes the X axis, and the up vector becomes the normal
            // crossed with X.
            ushort textDirFlags = this.baseLineFlags;
            if (((textDirFlags >> 4) & 1) == 0 && ((textDirFlags >> 5) & 1) == 0)
            {
                rhs = Math.Point.XVector;
                Math.Point point7 = Math.Point.Cross(lhs3, rhs);
                rhs2 = point7.UnitVector();
                rhs3 = Math.Point.XVector;
                Math.Point point8 = Math.Point.Cross(lhs4, rhs3);
                rhs4 = point8.UnitVector();
            }

            // The reverse bit turns both texts half round by reversing direction and up together,
            // after every other adjustment.
            if (((baseLineFlags >> 6) & 1) != 0)
            {
                rhs.Reverse();
                rhs2.Reverse();
                rhs3.Reverse();
                rhs4.Reverse();
            }

            // Display output. The first item holds the visible pieces with the part's own hide
            // state. The second carries the whole arc, hidden stretches included, with Hide set to
            // true. Balloons and their names follow.
            if (drawEntity != null)
            {
                GdiItem drawItem = new GdiItem();
                drawItem.NotSearch = this.NotSearch;
                drawItem.Hide = this.HideShowPart;
                drawItem.PenColor = this.PenColor;
                drawItem.PenWidth = this.PenWidth;
                drawItem.PenPattern = this.PenPattern;
                foreach (ValleLia.Math.Arc item2 in transformedArcs)
                    drawItem.AddArc(item2);

                drawEntity.AddGdiItem(drawItem);
                GdiItem drawItem2 = new GdiItem();
                drawItem2.NotSearch = this.NotSearch;
                drawItem2.Hide = true;
                drawItem2.PenColor = this.PenColor;
                drawItem2.PenWidth = this.PenWidth;
                drawItem2.PenPattern = this.PenPattern;
                drawItem2.AddArc(arc);
                drawEntity.AddGdiItem(drawItem2);
                // One GdiItem holds both balloon circles, and it is added to the entity after the
                // text items. The balloon pen pattern is 1, while colour and width fall back to
                // the line's pen when their own value is 0.
                if (showStartBalloon || showEndBalloon)
                {
                    GdiItem gdiItem = new GdiItem();
                    gdiItem.NotSearch = this.NotSearch;
                    gdiItem.Hide = this.HideShowPart;
                    short drawBalloonColor = this.balloonColor;
                    if (drawBalloonColor == 0)
                        gdiItem.PenColor = this.PenColor;
                    else
                        gdiItem.PenColor = drawBalloonColor;

                    short drawBalloonWidth = this.balloonWidth;
                    if (drawBalloonWidth == 0)
                        gdiItem.PenWidth = this.PenWidth;
                    else
                        gdiItem.PenWidth = drawBalloonWidth;

                    gdiItem.PenPattern = 1;
                    if (showStartBalloon)
                    {
                        // A circle is added only for a positive radius. The name does not depend
                        // on the radius, so a zero radius gives a bare name at the balloon centre.
                        if (value > 0.0)
                            gdiItem.AddCircle(circle4);

                        if (this.textSize > 0.0 && this.textMagnification > 0.0)
                        {
                            TextItem textItem = new TextItem();
                            textItem.Hide = this.HideShowPart;
                            short drawStartTextColor = this.textColor;
                            if (drawStartTextColor == 0)
                                textItem.PenColor = this.PenColor;
                            else
                                textItem.PenColor = drawStartTextColor;

                            textItem.Background = false;
                            // Uses the cached layout from DrawingData and the fixed-up direction
                            // and up vectors, anchored at the transformed balloon centre.
                            textItem.Set(this.DrawingData, circle4.Center.op_Implicit(), rhs, rhs2, (float)scale,
                                (float)this.standardScale);
                            drawEntity.AddTextItem(textItem);
                        }
                    }

                    if (showEndBalloon)
                    {
                        if (value > 0.0)
                            gdiItem.AddCircle(circle5);

                        if (this.textSize > 0.0 && this.textMagnification > 0.0)
                        {
                            TextItem textItem2 = new TextItem();
                            textItem2.Hide = this.HideShowPart;
                            short drawEndTextColor = this.textColor;
                            if (drawEndTextColor == 0)
                                textItem2.PenColor = this.PenColor;
                            else
                                textItem2.PenColor = drawEndTextColor;

                            textItem2.Background = false;
                            textItem2.Set(this.DrawingData, circle5.Center.op_Implicit(), rhs3, rhs4, (float)scale,
                                (float)this.standardScale);
                            drawEntity.AddTextItem(textItem2);
                        }
                    }

                    drawEntity.AddGdiItem(gdiItem);
                }
            }

            // Primitive output. Every piece gets the offset added after the transform. Balloons
            // here use the line's pen pattern, and texts get a Setting built from the fields
            // directly.
            if (primitiveList != null)
            {
                foreach (ValleLia.Math.Arc item3 in transformedArcs)
                {
                    Arc arc2 = new Arc();
                    arc2.PenColor = this.PenColor;
                    arc2.PenWidth = this.PenWidth;
                    arc2.PenPattern = this.PenPattern;
                    arc2.Shape = item3;
                    arc2.Shape += offset;
                    primitiveList.Add(arc2);
                }

                if (showStartBalloon)
                {
                    if (value > 0.0)
                    {
                        Circle circle6 = new Circle();
                        short startBalloonColor = this.balloonColor;
                        if (startBalloonColor == 0)
                            circle6.PenColor = this.PenColor;
                        else
                            circle6.PenColor = startBalloonColor;

                        short startBalloonWidth = this.balloonWidth;
                        if (startBalloonWidth == 0)
                            circle6.PenWidth = this.PenWidth;
                        else
                            circle6.PenWidth = startBalloonWidth;

                        circle6.PenPattern = this.PenPattern;
                        circle6.CGColor = this.CGColor;
                        circle6.Shape = circle4;
                        circle6.Shape.op_AdditionAssignment(offset);
                        primitiveList.Add(circle6);
                    }

                    double startTextSize = this.textSize;
                    if (startTextSize > 0.0)
                    {
                        double startMagnification = this.textMagnification;
                        if (startMagnification > 0.0)
                        {
                            // The Setting is filled directly rather than through TextSetting, so
                            // standardScale is not applied and Scaling stays at the default false
                            // of a fresh struct.
                            Setting textSetting = default;
                            textSetting.String = this.baseLineName;
                            textSetting.Size = startTextSize;
                            textSetting.Space = this.textSpace;
                            textSetting.Bold = this.textBold;
                            textSetting.Italic = this.textItalic;
                            textSetting.FamilyName = this.textFamilyName;
                            textSetting.Magnification = startMagnification;
                            textSetting.Position = Alignment.Center;
                            textSetting.Fitting = Alignment.Center;
                            Text text = new Text();
                            short startTextColor = this.textColor;
                            if (startTextColor == 0)
                                text.PenColor = this.PenColor;
                            else
                                text.PenColor = startTextColor;

                            text.PenWidth = this.PenWidth;
                            text.PenPattern = this.PenPattern;
                            text.CGColor = this.CGColor;
                            // Anchored at the balloon centre plus offset, with the fixed-up normal
                            // and direction of the start end.
                            Math.Point point9 = circle4.Center + offset;
                            text.Point = point9;
                            text.Normal = lhs3;
                            text.Vector = rhs;
                            text.TypeOfText = Text.DrawingType.Plane;
                            text.Setting = textSetting;
                            primitiveList.Add(text);
                        }
                    }
                }

                // The end balloon mirrors the start branch with circle5, lhs4 and rhs3.
                if (showEndBalloon)
                {
                    if (value > 0.0)
                    {
                        Circle circle7 = new Circle();
                        short endBalloonColor = this.balloonColor;
                        if (endBalloonColor == 0)
                            circle7.PenColor = this.PenColor;
                        else
                            circle7.PenColor = endBalloonColor;

                        short endBalloonWidth = this.balloonWidth;
                        if (endBalloonWidth == 0)
                            circle7.PenWidth = this.PenWidth;
                        else
                            circle7.PenWidth = endBalloonWidth;

                        circle7.PenPattern = this.PenPattern;
                        circle7.CGColor = this.CGColor;
                        circle7.Shape = circle5;
                        circle7.Shape.op_AdditionAssignment(offset);
                        primitiveList.Add(circle7);
                    }

                    double endTextSize = this.textSize;
                    if (endTextSize > 0.0)
                    {
                        double endMagnification = this.textMagnification;
                        if (endMagnification > 0.0)
                        {
                            Setting textSetting2 = default;
                            textSetting2.String = this.baseLineName;
                            textSetting2.Size = endTextSize;
                            textSetting2.Space = this.textSpace;
                            textSetting2.Bold = this.textBold;
                            textSetting2.Italic = this.textItalic;
                            textSetting2.FamilyName = this.textFamilyName;
                            textSetting2.Magnification = endMagnification;
                            textSetting2.Position = Alignment.Center;
                            textSetting2.Fitting = Alignment.Center;
                            Text endText = new Text();
                            endText.TypeOfText = Text.DrawingType.Plane;
                            short endTextColor = this.textColor;
                            if (endTextColor == 0)
                                endText.PenColor = this.PenColor;
                            else
                                endText.PenColor = endTextColor;

                            endText.PenWidth = this.PenWidth;
                            endText.PenPattern = this.PenPattern;
                            endText.CGColor = this.CGColor;
                            Math.Point point10 = circle5.Center + offset;
                            endText.Point = point10;
                            endText.Normal = lhs4;
                            endText.Vector = rhs3;
                            endText.Setting = textSetting2;
                            primitiveList.Add(endText);
                        }
                    }
                }
            }
        }

        // The floating mark and the ArchiBaseLine marker are produced only for display output.
        if (drawEntity != null)
        {
            if (isShowFloating)
            {
                ValleLia.Math.Arc arc3 = baseLine;
                arc3 *= matrix;
                arc3 *= scale;
                // Degrees of arc per drawn unit at this scale. The arc length of one degree is
                // 2πR·scale/360, so markAngle is how many degrees give 10 units, the same value
                // FloatingLength returns. Example: R = 100 and scale = 1 give 1.745 units per
                // degree, so markAngle is about 5.73°.
                double unitsPerDegree = (Radius * scale * 2.0 * System.Math.PI) / 360.0;
                double markAngle = 10.0 / unitsPerDegree;
                double startMarkAngle = markAngle;
                if (SweepAngle < 0.0)
                    startMarkAngle = 0.0 - startMarkAngle;

                double endMarkAngle = markAngle;
                if (SweepAngle < 0.0)
                    endMarkAngle = 0.0 - endMarkAngle;

                double startAngle = baseLine.StartAngle;
                double markStart = startAngle;
                bool hasStartGap = false;
                ValleLia.Math.Arc arc4 = baseLine;
                // The floating mark starts FloatingLength beyond the balloon. With a start
                // balloon, arc4 is the gap between the arc start and the balloon, and markStart steps
                // back past the balloon's own angle. Without a balloon, the mark is lengthened by
                // the offset and balloon angles instead, so its far end lands in the same place
                // either way.
                if (showStartBalloon)
                {
                    arc4.StartAngle = markStart - startOffsetAngle;
                    arc4.SweepAngle = startOffsetAngle;
                    if (balloonOffsetS != 0.0)
                        hasStartGap = true;

                    markStart = arc4.StartAngle - balloonAngle;
                }
                else
                {
                    startMarkAngle = startOffsetAngle + balloonAngle + startMarkAngle;
                }

                // markEnd begins at the arc end. With an end balloon, arc5 covers the gap from the
                // arc end to the balloon, and markEnd jumps past the balloon's far edge; without
                // one, the extension grows instead. Example: end 90, offset 5°, span 6° and mark
                // 5.73° give markEnd 101 and an outer end of about 106.73 either way.
                double markEnd = baseLine.SweepAngle + startAngle;
                bool hasEndGap = false;
                ValleLia.Math.Arc arc5 = baseLine;
                if (showEndBalloon)
                {
                    arc5.StartAngle = markEnd;
                    arc5.SweepAngle = endOffsetAngle;
                    if (balloonOffsetE != 0.0)
                        hasEndGap = true;

                    markEnd = arc5.StartAngle + endOffsetAngle + balloonAngle;
                }
                else
                {
                    endMarkAngle = endOffsetAngle + balloonAngle + endMarkAngle;
                }

                // arc3 runs from the outer start to the outer end. Example with StartAngle 0,
                // offset 5°, span 6° and mark 5.73°: outerStart is -16.73 with or without a start
                // balloon.
                double outerStart = markStart - startMarkAngle;
                arc3.StartAngle = outerStart;
                arc3.SweepAngle = markEnd + endMarkAngle - outerStart;
                // With the shape shown, the mark pen draws only what the shape pass leaves out:
                // the two extensions beyond the balloons, the gaps between the arc ends and the
                // balloons when their offset is non-zero, and each stretch cut by a hide area.
                // Without the shape, the whole outer arc is drawn.
                if (isShowShape)
                {
                    ValleLia.Math.Arc arc6 = baseLine;
                    arc6 *= matrix;
                    arc6 *= scale;
                    ValleLia.Math.Arc arc7 = arc6;
                    arc7.StartAngle = outerStart;
                    arc7.SweepAngle = startMarkAngle;
                    ValleLia.Math.Arc arc8 = arc6;
                    arc8.StartAngle = markEnd;
                    arc8.SweepAngle = endMarkAngle;
                    GdiItem drawItem3 = new GdiItem();
                    drawItem3.NotSearch = NotSearch;
                    drawItem3.Hide = HideShowPart;
                    // The floating pen is fixed at colour 1002, width 1 and pattern 1, whatever
                    // the line's own pen is.
                    drawItem3.PenColor = 1002;
                    drawItem3.PenWidth = 1;
                    drawItem3.PenPattern = 1;
                    drawItem3.AddArc(arc7);
                    drawItem3.AddArc(arc8);
                    if (hasStartGap || hasEndGap)
                    {
                        if (hasStartGap)
                        {
                            ValleLia.Math.Arc arc9 = arc4;
                            arc9 *= matrix;
                            arc9 *= scale;
                            drawItem3.AddArc(arc9);
                        }

                        if (hasEndGap)
                        {
                            ValleLia.Math.Arc arc10 = arc5;
                            arc10 *= matrix;
                            arc10 *= scale;
                            drawItem3.AddArc(arc10);
                        }
                    }

                    if (this.hideAreaList != null)
                    {
                        foreach (HideArea hideArea in this.hideAreaList)
                        {
                            ValleLia.Math.Arc arc11 = baseLine;
                            // IsOverlapArc gives the part of the base arc under this hide area, so
                            // the hidden stretch is drawn in the mark pen.
                            if (hideArea.IsOverlapArc(baseLine, ref arc11))
                            {
                                ValleLia.Math.Arc arc12 = arc11;
                                arc12 *= matrix;
                                arc12 *= scale;
                                drawItem3.AddArc(arc12);
                            }
                        }
                    }

                    drawEntity.AddGdiItem(drawItem3);
                }
                else
                {
                    GdiItem drawItem4 = new GdiItem();
                    drawItem4.NotSearch = NotSearch;
                    drawItem4.Hide = HideShowPart;
                    drawItem4.PenColor = 1002;
                    drawItem4.PenWidth = 1;
                    drawItem4.PenPattern = 1;
                    drawItem4.AddArc(arc3);
                    drawEntity.AddGdiItem(drawItem4);
                }

                // A negative sweep is turned into the same span with a positive sweep before the
                // mark item gets it. Example: start 30 and sweep -20 become start 10 and sweep 20.
                double sweepAngle = arc3.SweepAngle;
                if (sweepAngle < 0.0)
                {
                    double startAngle2 = arc3.StartAngle;
                    double value2 = startAngle2;
                    double positiveStart = sweepAngle + startAngle2;
                    arc3.StartAngle = positiveStart;
                    arc3.SweepAngle = value2 - positiveStart;
                }

                // The mark item carries the line's name and the outer arc.
                ArchiArcBalloonMarkItem archiArcBalloonMarkItem = new ArchiArcBalloonMarkItem();
                archiArcBalloonMarkItem.Name = baseLineName;
                archiArcBalloonMarkItem.Arc = arc3;
                drawEntity.AddMarkItem(archiArcBalloonMarkItem);
            }

            // Flags the entity as holding a base line whether or not any item was added.
            drawEntity.ArchiBaseLine = true;
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Overload for primitive output only; it passes no draw entity.
    /// </summary>
    protected void CreatePrimitiveArchiBaseLineArc(double scale, Matrix matrix, Math.Point offset,
        [MarshalAs(UnmanagedType.U1)] bool isShowFloating, [MarshalAs(UnmanagedType.U1)] bool isShowShape,
        [MarshalAs(UnmanagedType.U1)] bool isPrintFloating, PrimitiveList primitiveList)
    {
        this.CreatePrimitiveArchiBaseLineArc(scale, matrix, offset, null, isShowFloating, isShowShape,
            isPrintFloating, primitiveList);
    }

    /// <summary>
    /// Overload for display only, with no offset and no primitive list.
    /// </summary>
    protected void CreatePrimitiveArchiBaseLineArc(double scale, Matrix matrix, DrawEntity drawEntity,
        [MarshalAs(UnmanagedType.U1)] bool isShowFloating, [MarshalAs(UnmanagedType.U1)] bool isShowShape,
        [MarshalAs(UnmanagedType.U1)] bool isPrintFloating)
    {
        Math.Point empty = Math.Point.Empty;
        this.CreatePrimitiveArchiBaseLineArc(scale, matrix, empty, drawEntity, isShowFloating, isShowShape,
            isPrintFloating, null);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Splits the arc by each hide area in turn. A piece that a hide area covers entirely
    /// disappears, and a partly hidden piece is replaced by what remains. Example: an arc from 0°
    /// to 90° with one area starting at 30° and sweeping 20° gives the pieces 0° to 30° and 50° to
    /// 90°.
    /// </summary>
    private List<ValleLia.Math.Arc> DivideArcByHideArea(ValleLia.Math.Arc baseLine)
    {
        List<ValleLia.Math.Arc> list = new List<ValleLia.Math.Arc>();
        list.Add(baseLine);
        if (this.hideAreaList == null)
            return list;

        foreach (HideArea hideArea in this.hideAreaList)
        {
            // Walking backward lets RemoveAt run without shifting the pieces still to be visited.
            // The pieces appended at the end lie past the current index, so the same hide area
            // does not test them again, though later hide areas do.
            for (int index = list.Count - 1; index >= 0; index--)
            {
                List<ValleLia.Math.Arc> dividedArcs = null;
                ValleLia.Math.Arc item = list[index];
                if (hideArea.HideArc(item, ref dividedArcs) != HideArea.HideResult.None)
                {
                    list.RemoveAt(index);
                    foreach (ValleLia.Math.Arc dividedArc in dividedArcs)
                        list.Add(dividedArc);
                }
            }
        }

        GC.KeepAlive(this);
        return list;
    }

    /// <summary>
    /// Angular span cut from the base arc, in the same degrees as the arc's StartAngle. HideArc
    /// compares plain start and end numbers without wrapping at 360.
    /// </summary>
    [Serializable]
    public class HideArea
    {
        public double StartAngle;

        public double SweepAngle;

        public HideArea(double startAngle, double sweepAngle)
        {
            this.StartAngle = startAngle;
            this.SweepAngle = sweepAngle;
        }

        public HideArea()
        {
        }

        /// <summary>
        /// End of the span; for a positive sweep, this is its larger bound.
        /// </summary>
        public double EndAngle => this.SweepAngle + this.StartAngle;

        public void Copy(HideArea source)
        {
            this.StartAngle = source.StartAngle;
            this.SweepAngle = source.SweepAngle;
        }

        public HideArea Clone()
        {
            HideArea result = new HideArea();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// Keys use the prefix given by the owner, such as "B.HideArea.0.", followed by the field
        /// name.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadDouble(key + "StartAngle", ref this.StartAngle);
            reader.ReadDouble(key + "SweepAngle", ref this.SweepAngle);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            double startAngle = this.StartAngle;
            writer.WriteDouble(key + "StartAngle", startAngle);
            double sweepAngle = this.SweepAngle;
            writer.WriteDouble(key + "SweepAngle", sweepAngle);
        }

        /// <summary>
        /// Cuts this span out of one arc and reports the result. resultArc is replaced by a fresh
        /// list holding the pieces that stay: none for None and HideAll, one for HidePart, two for
        /// HideSplit. Angles are compared as plain numbers with no wrap at 360, so these cases hold
        /// for positive sweeps in a common range.
        /// </summary>
        public HideResult HideArc(ValleLia.Math.Arc arc, ref List<ValleLia.Math.Arc> resultArc)
        {
            List<ValleLia.Math.Arc> list = new List<ValleLia.Math.Arc>();
            resultArc = list;
            ValleLia.Math.Arc item = arc;
            double startAngle = this.StartAngle;
            double startAngle2 = arc.StartAngle;
            // The span starts at or before the arc. It misses the arc if it ends before the arc
            // starts, covers it if it reaches the arc end, and otherwise leaves the tail from the
            // span end. Example: an arc at 10° sweeping 80° and a span at 0° sweeping 30° leave
            // 30° to 90°.
            if (startAngle <= startAngle2)
            {
                double hideEnd = this.SweepAngle + startAngle;
                if (hideEnd < startAngle2)
                    return HideResult.None;

                double arcEnd = arc.SweepAngle + startAngle2;
                if (hideEnd >= arcEnd)
                    return HideResult.HideAll;

                item.StartAngle = hideEnd;
                item.SweepAngle = arcEnd - hideEnd;
                list.Add(item);
                return HideResult.HidePart;
            }

            // The span starts after the arc start. If it also starts before the arc end and ends
            // before the arc does, the arc splits into a head and a tail; if it runs past the arc
            // end, only the head remains. A span starting at or after the arc end misses it.
            // Example: an arc at 0° sweeping 90° and a span at 60° sweeping 50° leave 0° to 60°.
            if (startAngle > startAngle2)
            {
                double arcEnd = arc.SweepAngle + startAngle2;
                if (startAngle < arcEnd)
                {
                    if (this.SweepAngle + startAngle < arcEnd)
                    {
                        // The head keeps the arc's start; item is then reused for the tail from
                        // the span end to the arc end. list and resultArc refer to the same list,
                        // so both pieces land in the result.
                        item.SweepAngle = startAngle - startAngle2;
                        list.Add(item);
                        double hideEnd = this.SweepAngle + this.StartAngle;
                        item.StartAngle = hideEnd;
                        item.SweepAngle = arcEnd - hideEnd;
                        resultArc.Add(item);
                        return HideResult.HideSplit;
                    }

                    item.StartAngle = startAngle2;
                    item.SweepAngle = startAngle - startAngle2;
                    list.Add(item);
                    return HideResult.HidePart;
                }
            }

            return HideResult.None;
        }

        /// <summary>
        /// Tests whether two spans cross by turning both into unit arcs about the origin in the XY
        /// plane and asking Arc.IsCrossOverLine.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCrossOver(double startAngle, double sweepAngle)
        {
            ValleLia.Math.Arc arc = GetArc(this.StartAngle, this.SweepAngle);
            ValleLia.Math.Arc arc2 = GetArc(startAngle, sweepAngle);
            bool result = arc.IsCrossOverLine(arc2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Sets overlapArc to the part of arc that this span hides and returns true; returns false
        /// and leaves overlapArc untouched when nothing is hidden. HideAll yields the whole arc,
        /// HideSplit the span itself, and HidePart the overlap at whichever end the span covers.
        /// Example: an arc from 0° to 90° with a span at 60° sweeping 50° gives 60° to 90°; a span
        /// at -10° sweeping 30° gives 0° to 20°.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOverlapArc(ValleLia.Math.Arc arc, ref ValleLia.Math.Arc overlapArc)
        {
            List<ValleLia.Math.Arc> list = null;
            list = new List<ValleLia.Math.Arc>();
            HideResult hideResult = HideArc(arc, ref list);
            if (hideResult == HideResult.None)
                return false;

            if (hideResult == HideResult.HideAll)
            {
                overlapArc = arc;
            }
            else if (hideResult == HideResult.HideSplit)
            {
                overlapArc = arc;
                overlapArc.StartAngle = this.StartAngle;
                overlapArc.SweepAngle = this.SweepAngle;
            }
            else if (hideResult == HideResult.HidePart)
            {
                overlapArc = arc;
                double startAngle = arc.StartAngle;
                double startAngle2 = this.StartAngle;
                double arcEnd = arc.SweepAngle + startAngle;
                if (startAngle <= startAngle2 && startAngle2 <= arcEnd)
                {
                    overlapArc.StartAngle = startAngle2;
                    overlapArc.SweepAngle = arcEnd - this.StartAngle;
                }
                else
                {
                    double hideEnd = this.SweepAngle + startAngle2;
                    if (startAngle <= hideEnd && hideEnd <= arc.SweepAngle + startAngle)
                        overlapArc.SweepAngle = hideEnd - startAngle;
                }
            }

            return true;
        }

        /// <summary>
        /// Unit arc about the origin with X as its start direction and Z as its normal, used by
        /// IsCrossOver to compare spans.
        /// </summary>
        private static ValleLia.Math.Arc GetArc(double startAngle, double sweepAngle)
        {
            ValleLia.Math.Arc result = default;
            Math.Point empty = Math.Point.Empty;
            result.Center = empty;
            Math.Point xVector = Math.Point.XVector;
            result.Vector = xVector;
            Math.Point zVector = Math.Point.ZVector;
            result.Normal = zVector;
            result.Radius = 1.0;
            result.StartAngle = startAngle;
            result.SweepAngle = sweepAngle;
            return result;
        }

        /// <summary>
        /// HidePart leaves one piece of the arc and HideSplit leaves two.
        /// </summary>
        public enum HideResult
        {
            None = 0,
            HideAll = 1,
            HidePart = 2,
            HideSplit = 3
        }
    }
}
