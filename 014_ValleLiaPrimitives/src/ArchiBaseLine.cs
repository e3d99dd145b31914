/*
 * Models an architectural base line. It is a segment centred on BasePoint, running along Vector
 * for Length and lying in the plane given by Normal, with optional circular balloons at either end
 * that show the name text. Bit flags in baseLineFlags switch the shape, each balloon, floating
 * mode and text orientation. Every setter that feeds TextSetting clears the cached DrawingData, so
 * the next read rebuilds it. Drawing, 2D explode and 3D explode all go through one
 * CreatePrimitiveArchiBaseLine. It fills either a DrawEntity with GDI, text and mark items or a
 * PrimitiveList with Line, Circle and Text primitives. Stretches recorded through SetHideArea cut
 * the drawn segment into visible pieces and are read and written with the other fields.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives;

[Serializable]
public partial class ArchiBaseLine : Primitive
{
    /// <summary>
    /// Cached text layout built lazily by the DrawingData getter from TextSetting. It is not
    /// serialized, and it is reset to null wherever a text input changes, so a stale layout is
    /// never reused.
    /// </summary>
    [NonSerialized] private DrawingData drawingData;

    /// <summary>
    /// Holds the bit masks declared below, combined with OR. It is persisted as one UInt16 under
    /// "BaseLineFlags".
    /// </summary>
    private ushort baseLineFlags;

    /// <summary>
    /// When non-zero, the balloon radius and offsets are multiplied by this value and TextSetting
    /// scales the text by it. When zero, the balloon sizes are divided by the drawing scale and the
    /// text setting is marked as Scaling.
    /// </summary>
    private double standardScale;

    private string textFamilyName;

    private bool textBold;

    private bool textItalic;

    private double textSize;

    private double textMagnification;

    private double textSpace;

    private short textColor;

    private short balloonColor;

    private short balloonWidth;

    private string baseLineName;

    /// <summary>
    /// Each mask below is a distinct power of two, so the flags combine independently. For example,
    /// a shape with both balloons stores 1|2|4 = 7.
    /// </summary>
    private const ushort showShape = 1;

    private const ushort showBalloonS = 2;

    private const ushort showBalloonE = 4;

    /// <summary>
    /// When set, the drawing adds construction xlines and a name mark, and the parameterless
    /// GetBoundingBox uses a fixed width of 200000000 instead of Length.
    /// </summary>
    private const ushort showFloating = 8;

    /// <summary>
    /// When set, the text direction follows Vector. Otherwise it starts from Normal.Vertical().
    /// </summary>
    private const ushort textLean = 16;

    /// <summary>
    /// When set, the text direction is turned a quarter turn within the plane by Normal ×
    /// direction.
    /// </summary>
    private const ushort textVertical = 32;

    /// <summary>
    /// When set, the final on-screen text direction and its Y partner are both flipped.
    /// </summary>
    private const ushort textReverse = 64;

    /// <summary>一部非表示に成っている領域</summary>
    private List<HideArea> hideAreaList;

    /// <summary>ペンの色番号</summary>
    public short PenColor;

    /// <summary>ペンの太さ</summary>
    public short PenWidth;

    /// <summary>ペンの模様番号</summary>
    public short PenPattern;

    /// <summary>true colorの色情報</summary>
    public uint CGColor;

    /// <summary>基点</summary>
    public Math.Point BasePoint;

    /// <summary>基線ベクトル</summary>
    public Math.Point Vector;

    /// <summary>法線ベクトル</summary>
    public Math.Point Normal;

    /// <summary>基線の長さ</summary>
    public double Length;

    /// <summary>符号の円の半径</summary>
    public double BalloonRadius;

    /// <summary>始点から円までの距離</summary>
    public double BalloonOffsetS;

    /// <summary>終点から円までの距離</summary>
    public double BalloonOffsetE;

    /// <summary>
    /// Unit vector lying in the plane and perpendicular to the line, computed as Normal × Vector
    /// and then normalized. With Normal (0,0,1) and Vector (1,0,0), the result is (0,1,0).
    /// </summary>
    public Math.Point YVector
    {
        get
        {
            Math.Point result = Math.Point.Cross(Normal, Vector);
            Math.Point result2 = result.UnitVector();
            // Only keeps this instance reachable up to this point; it does not affect the returned
            // value.
            GC.KeepAlive(this);
            return result2;
        }
    }

    /// <summary>
    /// Like the other flag properties, the setter sets or clears only its own bit and leaves the
    /// rest unchanged. For example, flags 6 with value true become 7.
    /// </summary>
    public bool ShowShape
    {
        get
        {
            return (baseLineFlags & showShape) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | showShape) : (baseLineFlags & ~showShape));
        }
    }

    /// <summary>浮いた状態で見せるかどうか</summary>
    public bool ShowFloating
    {
        get
        {
            return (baseLineFlags & showFloating) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | showFloating) : (baseLineFlags & ~showFloating));
        }
    }

    public bool ShowBalloonS
    {
        get
        {
            return (baseLineFlags & showBalloonS) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | showBalloonS) : (baseLineFlags & ~showBalloonS));
        }
    }

    public bool ShowBalloonE
    {
        get
        {
            return (baseLineFlags & showBalloonE) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | showBalloonE) : (baseLineFlags & ~showBalloonE));
        }
    }

    public bool TextLean
    {
        get
        {
            return (baseLineFlags & textLean) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | textLean) : (baseLineFlags & ~textLean));
        }
    }

    public bool TextVertical
    {
        get
        {
            return (baseLineFlags & textVertical) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | textVertical) : (baseLineFlags & ~textVertical));
        }
    }

    public bool TextReverse
    {
        get
        {
            return (baseLineFlags & textReverse) != 0;
        }
        set
        {
            baseLineFlags = (ushort)(value ? (baseLineFlags | textReverse) : (baseLineFlags & ~textReverse));
        }
    }

    /// <summary>テキストを見せるためのデータ</summary>
    public DrawingData DrawingData
    {
        // Built on first read after any reset, so repeated drawing reuses one layout until a text
        // field, the name or StandardScale changes.
        get
        {
            if (drawingData == null)
            {
                drawingData = TextSetting.CreateDrawingData();
            }
            GC.KeepAlive(this);
            return drawingData;
        }
    }

    /// <summary>
    /// Builds a fresh Setting value on every call from the stored text fields. Vertical, line space
    /// and margins are always fixed to false or zero here; orientation is handled by the drawing
    /// vectors instead.
    /// </summary>
    public Setting TextSetting
    {
        get
        {
            Setting result = default(Setting);
            result.FamilyName = textFamilyName;
            result.Bold = textBold;
            result.Italic = textItalic;
            result.Vertical = false;
            double stdScale = standardScale;
            // Scaling is true only when no standard scale is set. Otherwise the setting is scaled
            // once by standardScale below, and Scaling stays false.
            result.Scaling = stdScale == 0.0;
            result.ScalingReviseNumber = 0;
            result.Size = textSize;
            result.Magnification = textMagnification;
            result.Space = textSpace;
            result.LineSpace = 0.0;
            result.LeftRightMargin = 0.0;
            result.TopBottomMargin = 0.0;
            if (stdScale != 0.0)
            {
                result.Scale(stdScale);
            }
            // Anchors and fits at the left-bottom corner, which is the point passed as the circle
            // centre when the text items are placed.
            result.Position = Alignment.LeftBottom;
            result.Fitting = Alignment.LeftBottom;
            result.String = baseLineName;
            return result;
        }
    }

    /// <summary>標準縮尺</summary>
    public double StandardScale
    {
        get
        {
            return standardScale;
        }
        set
        {
            standardScale = value;
            // TextSetting depends on standardScale, so the cached layout is cleared here.
            drawingData = null;
        }
    }

    /// <summary>名称</summary>
    public string BaseLineName
    {
        get
        {
            return baseLineName;
        }
        set
        {
            baseLineName = value;
            drawingData = null;
        }
    }

    /// <summary>テキストのフォント名</summary>
    public string TextFamilyName
    {
        get
        {
            return textFamilyName;
        }
        set
        {
            textFamilyName = value;
            drawingData = null;
        }
    }

    /// <summary>テキストのサイズ</summary>
    public double TextSize
    {
        get
        {
            return textSize;
        }
        set
        {
            textSize = value;
            drawingData = null;
        }
    }

    /// <summary>テキストの倍率（幅）</summary>
    public double TextMagnification
    {
        get
        {
            return textMagnification;
        }
        set
        {
            textMagnification = value;
            drawingData = null;
        }
    }

    /// <summary>テキストを斜体にするかどうか</summary>
    public bool TextItalic
    {
        get
        {
            return textItalic;
        }
        set
        {
            textItalic = value;
            drawingData = null;
        }
    }

    /// <summary>テキストを太文字にするかどうか</summary>
    public bool TextBold
    {
        get
        {
            return textBold;
        }
        set
        {
            textBold = value;
            drawingData = null;
        }
    }

    /// <summary>文字の間隔</summary>
    public double TextSpace
    {
        get
        {
            return textSpace;
        }
        set
        {
            textSpace = value;
            drawingData = null;
        }
    }

    /// <summary>テキストの色番号</summary>
    public short TextColor
    {
        // Colour is not part of TextSetting, so unlike the setters above, this one leaves the
        // cached layout alone.
        get
        {
            return textColor;
        }
        set
        {
            textColor = value;
        }
    }

    /// <summary>枠線の色番号</summary>
    public short BalloonColor
    {
        get
        {
            return balloonColor;
        }
        set
        {
            balloonColor = value;
        }
    }

    /// <summary>枠の太さ</summary>
    public short BalloonWidth
    {
        get
        {
            return balloonWidth;
        }
        set
        {
            balloonWidth = value;
        }
    }

    /// <summary>平面情報を持っているかどうか</summary>
    public override bool Is2D => true;

    /// <summary>
    /// Copies through Copy on a new instance, so all field copying is defined in one place.
    /// </summary>
    public override Primitive Clone()
    {
        ArchiBaseLine archiBaseLine = new ArchiBaseLine();
        archiBaseLine.Copy(this);
        return archiBaseLine;
    }

    /// <summary>
    /// Runs the base copy first. If the source is not an ArchiBaseLine, only the base fields are
    /// copied and this method returns early. The hide-area list is not touched here.
    /// </summary>
    public override void Copy(Primitive sourcePrimitive)
    {
        base.Copy(sourcePrimitive);
        if (!(sourcePrimitive is ArchiBaseLine archiBaseLine))
        {
            return;
        }

        PenColor = archiBaseLine.PenColor;
        PenWidth = archiBaseLine.PenWidth;
        PenPattern = archiBaseLine.PenPattern;
        CGColor = archiBaseLine.CGColor;
        BasePoint = archiBaseLine.BasePoint;
        Vector = archiBaseLine.Vector;
        Normal = archiBaseLine.Normal;
        Length = archiBaseLine.Length;
        BalloonRadius = archiBaseLine.BalloonRadius;
        BalloonOffsetS = archiBaseLine.BalloonOffsetS;
        BalloonOffsetE = archiBaseLine.BalloonOffsetE;
        baseLineFlags = archiBaseLine.baseLineFlags;
        standardScale = archiBaseLine.standardScale;
        textFamilyName = archiBaseLine.textFamilyName;
        textBold = archiBaseLine.textBold;
        textItalic = archiBaseLine.textItalic;
        textSize = archiBaseLine.textSize;
        textMagnification = archiBaseLine.textMagnification;
        textSpace = archiBaseLine.textSpace;
        textColor = archiBaseLine.textColor;
        balloonColor = archiBaseLine.balloonColor;
        balloonWidth = archiBaseLine.balloonWidth;
        baseLineName = archiBaseLine.baseLineName;
        // Clears the cache so the text layout is rebuilt from the copied text fields rather than
        // reusing this instance's previous layout.
        drawingData = null;
    }

    /// <summary>
    /// Every entry key is the given prefix followed by the member name, matching Write, so both
    /// must change together.
    /// </summary>
    public override void Read(DictionaryReader reader, string key)
    {
        base.Read(reader, key);
        reader.ReadInt16(key + "PenColor", ref PenColor);
        reader.ReadInt16(key + "PenWidth", ref PenWidth);
        reader.ReadInt16(key + "PenPattern", ref PenPattern);
        // When no CGColor entry is read, the colour is taken from the palette entry at PenColor if
        // that index is enabled, or set to zero otherwise.
        if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
        {
            if (Application.Colors.IsEnableIndex(PenColor))
            {
                CGColor = (uint)Application.Colors[PenColor].Color.ToArgb();
            }
            else
            {
                CGColor = 0u;
            }
        }
        reader.ReadPoint(key + "BasePoint", ref BasePoint);
        reader.ReadVector(key + "Vector", ref Vector);
        reader.ReadVector(key + "Normal", ref Normal);
        reader.ReadDouble(key + "Length", ref Length);
        reader.ReadDouble(key + "BalloonRadius", ref BalloonRadius);
        reader.ReadDouble(key + "BalloonOffsetS", ref BalloonOffsetS);
        reader.ReadDouble(key + "BalloonOffsetE", ref BalloonOffsetE);
        reader.ReadUInt16(key + "BaseLineFlags", ref baseLineFlags);
        reader.ReadDouble(key + "StandardScale", ref standardScale);
        reader.ReadString(key + "TextFamilyName", ref textFamilyName);
        reader.ReadBoolean(key + "TextBold", ref textBold);
        reader.ReadBoolean(key + "TextItalic", ref textItalic);
        reader.ReadDouble(key + "TextSize", ref textSize);
        reader.ReadDouble(key + "TextMagnification", ref textMagnification);
        reader.ReadDouble(key + "TextSpace", ref textSpace);
        reader.ReadInt16(key + "TextColor", ref textColor);
        reader.ReadInt16(key + "BalloonColor", ref balloonColor);
        reader.ReadInt16(key + "BalloonWidth", ref balloonWidth);
        reader.ReadString(key + "BaseLineName", ref baseLineName);
        // Hide areas are loaded only when the list already exists. The list is cleared, then
        // refilled from HideAreaCount entries under keys such as key + "HideArea.0.", key +
        // "HideArea.1." and so on.
        List<HideArea> list = hideAreaList;
        if (list != null)
        {
            list.Clear();
            int count = 0;
            reader.ReadInt32(key + "HideAreaCount", ref count);
            for (int index = 0; index < count; index++)
            {
                HideArea hideArea = new HideArea();
                hideArea.Read(reader, key + "HideArea." + index + ".");
                hideAreaList.Add(hideArea);
            }
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Uses the same keys as Read, in the same order.
    /// </summary>
    public override void Write(DictionaryWriter writer, string key)
    {
        base.Write(writer, key);
        writer.WriteInt16(key + "PenColor", PenColor);
        writer.WriteInt16(key + "PenWidth", PenWidth);
        writer.WriteInt16(key + "PenPattern", PenPattern);
        writer.WriteUInt32(key + "CGColor", CGColor);
        writer.WritePoint(key + "BasePoint", BasePoint);
        writer.WriteVector(key + "Vector", Vector);
        writer.WriteVector(key + "Normal", Normal);
        writer.WriteDouble(key + "Length", Length);
        writer.WriteDouble(key + "BalloonRadius", BalloonRadius);
        writer.WriteDouble(key + "BalloonOffsetS", BalloonOffsetS);
        writer.WriteDouble(key + "BalloonOffsetE", BalloonOffsetE);
        writer.WriteUInt16(key + "BaseLineFlags", baseLineFlags);
        writer.WriteDouble(key + "StandardScale", standardScale);
        writer.WriteString(key + "TextFamilyName", textFamilyName);
        writer.WriteBoolean(key + "TextBold", textBold);
        writer.WriteBoolean(key + "TextItalic", textItalic);
        writer.WriteDouble(key + "TextSize", textSize);
        writer.WriteDouble(key + "TextMagnification", textMagnification);
        writer.WriteDouble(key + "TextSpace", textSpace);
        writer.WriteInt16(key + "TextColor", textColor);
        writer.WriteInt16(key + "BalloonColor", balloonColor);
        writer.WriteInt16(key + "BalloonWidth", balloonWidth);
        writer.WriteString(key + "BaseLineName", baseLineName);
        // Hide areas are written only when the list exists, each under its index. The count is
        // written after the items, once the loop has counted them.
        List<HideArea> list = hideAreaList;
        if (list != null)
        {
            int index = 0;
            foreach (HideArea hideArea in list)
            {
                hideArea.Write(writer, key + "HideArea." + index + ".");
                index++;
            }
            writer.WriteInt32(key + "HideAreaCount", index);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Nothing is drawn for a part marked NoneShowPart. In plot mode, floating decoration is turned
    /// off, and the shape is forced on for a floating line when the viewport prints floating.
    /// </summary>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
        if (NoneShowPart)
        {
            return;
        }
        bool isShowFloating = (baseLineFlags & showFloating) != 0;
        bool isShowShape = (baseLineFlags & showShape) != 0;
        if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Plot)
        {
            isShowFloating = false;
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null && viewport.IsPrintFloating)
            {
                if ((baseLineFlags & showFloating) != 0)
                {
                    isShowShape = true;
                }
            }
        }
        // A surface that is not a Viewport, such as a layout, has no print-floating setting.
        Viewport viewport2 = drawingSurface as Viewport;
        // Unlike the local isShowShape, this writes the stored flag, so the shape bit stays set on
        // the instance after plotting to a print-floating viewport.
        if (viewport2 != null && viewport2.IsPrintFloating && drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Plot)
        {
            ShowShape = true;
        }
        if (drawingSurface != null)
        {
            // When plotting a viewport bar, the line direction is converted to paper with
            // VectorToPaper. It is passed as viewportBarVector, which replaces the transformed
            // Vector when balloon sides are chosen.
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Plot && viewport2 != null && Viewport.IsViewportBarID((int)viewport2.ViewportID))
            {
                Math.Point vector = viewport2.VectorToPaper(Vector);
                CreatePrimitiveArchiBaseLine(drawingSurface.TransformScale, drawingSurface.TransformMatrix, Math.Point.Empty, drawEntity, isShowFloating, isShowShape, viewport2.IsPrintFloating, null, vector);
            }
            else
            {
                CreatePrimitiveArchiBaseLine(drawingSurface.TransformScale, drawingSurface.TransformMatrix, Math.Point.Empty, drawEntity, isShowFloating, isShowShape, viewport2 != null && viewport2.IsPrintFloating, null, Math.Point.Empty);
                GC.KeepAlive(this);
            }
        }
        else
        {
            // With no surface, the line is built at scale 1 with the identity matrix and without
            // print-floating.
            CreatePrimitiveArchiBaseLine(1.0, Matrix.Identity, Math.Point.Empty, drawEntity, isShowFloating, isShowShape, false, null, Math.Point.Empty);
            GC.KeepAlive(this);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The base line adds nothing to hidden-line output.
    /// </summary>
    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
    {
    }

    /// <summary>
    /// The base line adds nothing to shading output.
    /// </summary>
    public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
    {
    }

    /// <summary>２Ｄ表現に分解します</summary>
    public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
    {
        PrimitiveList primitiveList = new PrimitiveList();
        // Returns an empty list for hidden parts and for paint-only explosion.
        if (NoneShowPart || HideShowPart || explode2DSettings.PaintOnly)
        {
            GC.KeepAlive(this);
            return primitiveList;
        }
        PrimitiveList primitiveList2 = new PrimitiveList();
        Math.Point transformOffset = drawingSurface.TransformOffset;
        Matrix transformMatrix = drawingSurface.TransformMatrix;
        bool isShowShape = (baseLineFlags & showShape) != 0;
        bool isShowFloating = (baseLineFlags & showFloating) != 0;
        // Builds Line, Circle and Text primitives in surface coordinates, using the surface scale,
        // matrix and offset, into a temporary list.
        CreatePrimitiveArchiBaseLine(drawingSurface.TransformScale, transformMatrix, transformOffset, null, isShowFloating, isShowShape, false, primitiveList2, Math.Point.Empty);
        GC.KeepAlive(this);
        foreach (Primitive item in primitiveList2)
        {
            // The exact type is compared, so subclasses of Text take the plain branch.
            if (item.GetType() == typeof(Text))
            {
                Text text = (Text)item;
                Setting setting = text.Setting;
                // Text is taken back out of surface coordinates: move by minus the offset, scale
                // by 1/TransformScale, then rotate by the reverse matrix. With Scaling turned off,
                // the size is not adjusted again. For example, at TransformScale 0.01, the text is
                // enlarged 100 times back to model size.
                setting.Scaling = false;
                text.Setting = setting;
                Math.Point vector = drawingSurface.TransformOffset * -1.0;
                text.Move(vector);
                text.Scale(1.0 / drawingSurface.TransformScale);
                Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
                text.Rotate(transformReverseMatrix);
                text.HL_NoneHiddenLine = true;
                primitiveList.AddRange(text.Explode2D(explode2DSettings, drawingSurface, null));
            }
            else
            {
                // Lines and circles are exploded as they are and marked to skip hidden-line
                // processing, like the text.
                item.HL_NoneHiddenLine = true;
                primitiveList.AddRange(item.Explode2D(explode2DSettings, null));
            }
        }
        GC.KeepAlive(this);
        return primitiveList;
    }

    /// <summary>
    /// Temporarily divides the text size and the balloon sizes by the settings scale, builds the
    /// primitives at scale 1 with the identity matrix, and then multiplies them back. For example,
    /// with scale 100, a text size of 250 is 2.5 during the build and 250 afterwards, up to
    /// floating-point rounding.
    /// </summary>
    public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
    {
        PrimitiveList primitiveList = new PrimitiveList();
        textSize /= explode3DSettings.Scale;
        // Clears the cache before and after the build so that neither the shrunk nor the restored
        // size leaves a mismatched layout behind.
        drawingData = null;
        BalloonRadius /= explode3DSettings.Scale;
        BalloonOffsetS /= explode3DSettings.Scale;
        BalloonOffsetE /= explode3DSettings.Scale;
        bool isShowShape = (baseLineFlags & showShape) != 0;
        bool isShowFloating = (baseLineFlags & showFloating) != 0;
        CreatePrimitiveArchiBaseLine(1.0, Matrix.Identity, Math.Point.Empty, null, isShowFloating, isShowShape, false, primitiveList, Math.Point.Empty);
        GC.KeepAlive(this);
        textSize = explode3DSettings.Scale * textSize;
        drawingData = null;
        BalloonRadius = explode3DSettings.Scale * BalloonRadius;
        BalloonOffsetS = explode3DSettings.Scale * BalloonOffsetS;
        BalloonOffsetE = explode3DSettings.Scale * BalloonOffsetE;
        return primitiveList;
    }

    public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
    {
    }

    /// <summary>
    /// Only BasePoint moves. The direction vectors and the hide-area distances are relative to it,
    /// so they follow automatically.
    /// </summary>
    public override void Move(Math.Point vector)
    {
        BasePoint += vector;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// BasePoint and Vector are transformed; Normal is left as stored.
    /// </summary>
    public override void Rotate(Matrix mat)
    {
        BasePoint *= mat;
        Vector *= mat;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Scales the position and the length only. For example, scale 2 turns BasePoint (10,0) and
    /// Length 100 into (20,0) and 200. Balloon and text sizes are unchanged.
    /// </summary>
    public override void Scale(double scale)
    {
        BasePoint *= scale;
        Length *= scale;
    }

    /// <summary>
    /// Mirroring leaves the base line unchanged.
    /// </summary>
    public override void Reverse(bool x, bool y, bool z)
    {
    }

    /// <summary>符号を含めた囲みボックスを得る</summary>
    public Box GetBoundingBox(IDrawingSurface drawingSurface)
    {
        // Starts from the plain box and then widens it for the balloons. The radius is divided by
        // the surface scale when a surface is given.
        Box boundingBox = GetBoundingBox();
        double radius = BalloonRadius;
        if (drawingSurface != null)
        {
            radius /= drawingSurface.TransformScale;
        }
        ushort flags = baseLineFlags;
        // Balloons affect the box only when the shape is shown and at least one balloon flag is
        // set. In that case the height becomes the balloon diameter.
        if ((flags & showShape) != 0)
        {
            bool isBalloonS = (flags & showBalloonS) != 0;
            if (isBalloonS || (flags & showBalloonE) != 0)
            {
                boundingBox.Height = radius * 2.0;
                if ((flags & showFloating) == 0)
                {
                    // Outside floating mode, each balloon adds one radius to the width and shifts
                    // the centre half a radius toward its end. For example, with Length 1000,
                    // radius 50 and only the start balloon, the width is 1050 and the centre moves
                    // 25 along -Vector. With both balloons, the two shifts cancel.
                    if (isBalloonS)
                    {
                        boundingBox.Width += radius;
                        Math.Point point = boundingBox.Vector * radius * 0.5;
                        boundingBox.Center -= point;
                    }
                    if ((baseLineFlags & showBalloonE) != 0)
                    {
                        boundingBox.Width += radius;
                        Math.Point point2 = boundingBox.Vector * radius * 0.5;
                        boundingBox.Center += point2;
                    }
                }
            }
        }
        GC.KeepAlive(this);
        return boundingBox;
    }

    /// <summary>囲みボックスを得る</summary>
    public override Box GetBoundingBox()
    {
        // The box is flat, with zero height and depth, and is centred on BasePoint along Vector.
        // Its width depends on the mode: 200000000 when floating, Length when the shape is shown,
        // otherwise 0.
        Box result = default(Box);
        result.Height = 0.0;
        result.Depth = 0.0;
        result.Center = BasePoint;
        result.Normal = Normal;
        result.Vector = Vector;
        if ((baseLineFlags & showFloating) != 0)
        {
            result.Width = 200000000.0;
        }
        else if ((baseLineFlags & showShape) != 0)
        {
            result.Width = Length;
        }
        else
        {
            result.Width = 0.0;
        }
        return result;
    }

    /// <summary>パラメーターを与える</summary>
    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
    }

    /// <summary>パラメーターを受け取る</summary>
    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
    }

    /// <summary>ドラッグでの点パラメーターポイントのパラメーターを与える</summary>
    public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
    {
    }

    /// <summary>ドラッグでの軸パラメーターポイントのパラメーターを与える</summary>
    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
    }

    /// <summary>ペンの色番号を与える</summary>
    public override short GetPenColor()
    {
        return PenColor;
    }

    /// <summary>ペンの太さを与える</summary>
    public override short GetPenWidth()
    {
        return PenWidth;
    }

    /// <summary>ペンの模様番号を与える</summary>
    public override short GetPenPattern()
    {
        return PenPattern;
    }

    /// <summary>ハッチングの種類番号を与える</summary>
    public override short GetHatchStyle()
    {
        return 0;
    }

    /// <summary>ハッチングの間隔を与える</summary>
    public override float GetHatchPitch()
    {
        return 0f;
    }

    /// <summary>ハッチングの線の太さを与える</summary>
    public override short GetHatchWidth()
    {
        return 0;
    }

    /// <summary>true colorの色情報を与える</summary>
    public override uint GetCGColor()
    {
        return CGColor;
    }

    /// <summary>ペンの色番号を受け取る</summary>
    public override void SetPenColor(short penColor)
    {
        PenColor = penColor;
    }

    /// <summary>ペンの太さを受け取る</summary>
    public override void SetPenWidth(short penWidth)
    {
        PenWidth = penWidth;
    }

    /// <summary>ペンの模様番号を受け取る</summary>
    public override void SetPenPattern(short penPattern)
    {
        PenPattern = penPattern;
    }

    /// <summary>ハッチングの種類の番号を受け取る</summary>
    public override void SetHatchStyle(short hatchStyle)
    {
    }

    /// <summary>ハッチングの間隔を受け取る</summary>
    public override void SetHatchPitch(float hatchPitch)
    {
    }

    /// <summary>ハッチングの線の太さを受け取る</summary>
    public override void SetHatchWidth(short hatchWidth)
    {
    }

    /// <summary>true colorの色情報を受け取る</summary>
    public override void SetCGColor(uint cgColor)
    {
        CGColor = cgColor;
    }

    /// <summary>基準座標を得る</summary>
    public override Math.Point GetBasePoint()
    {
        return BasePoint;
    }

    /// <summary>
    /// Creates the list on first use and appends one area per call. Areas are not merged, so
    /// overlapping calls each cut the line separately. The distances are measured from BasePoint
    /// along Vector, with pointS subtracted and pointE added (see HideArea.GetLine).
    /// </summary>
    public void SetHideArea(double pointS, double pointE)
    {
        if (hideAreaList == null)
        {
            hideAreaList = new List<HideArea>();
        }
        hideAreaList.Add(new HideArea(pointS, pointE));
        GC.KeepAlive(this);
    }

    /// <summary>プリミティブの集合を作る</summary>
    protected void CreatePrimitiveArchiBaseLine(double scale, Matrix matrix, Math.Point offset, DrawEntity drawEntity, bool isShowFloating, bool isShowShape, bool isPrintFloating, PrimitiveList primitiveList, Math.Point viewportBarVector)
    {
        ValleLia.Math.Line baseLine = default(ValleLia.Math.Line);
        // The segment extends Length/2 on each side of BasePoint. For example, BasePoint (0,0),
        // Vector (1,0) and Length 10 give S (-5,0) and E (5,0).
        Math.Point halfVector = Vector * Length * 0.5;
        baseLine.S = BasePoint - halfVector;
        baseLine.E = BasePoint + halfVector;
        // dividedLines holds the visible pieces. baseLine stays whole because balloon placement
        // and the hidden-line item use the full segment.
        List<ValleLia.Math.Line> dividedLines = DivideLineByHideArea(baseLine);
        double radius = BalloonRadius;
        double offsetS = BalloonOffsetS;
        double offsetE = BalloonOffsetE;
        // Converts balloon sizes to model units. With a standard scale, they are multiplied by it.
        // Otherwise they are divided by the drawing scale, so the later multiplication by scale
        // restores the stored value. For example, radius 5 at scale 0.01 becomes 500, and 500 ×
        // 0.01 = 5.
        if (standardScale != 0.0)
        {
            radius = standardScale * radius;
            offsetS = standardScale * offsetS;
            offsetE = standardScale * offsetE;
        }
        else
        {
            radius /= scale;
            offsetS /= scale;
            offsetE /= scale;
        }
        bool isBalloonS = (baseLineFlags & showBalloonS) != 0;
        bool isBalloonE = (baseLineFlags & showBalloonE) != 0;
        // A floating line printed in a print-floating viewport takes its balloon sides from the
        // application settings instead of the stored flags. This is decided from the direction in
        // which the line runs on the surface.
        if ((baseLineFlags & showFloating) != 0 && isPrintFloating)
        {
            bool showTopArchiBalloon = Application.StaticSettings.ShowTopArchiBalloon;
            bool showBottomArchiBalloon = Application.StaticSettings.ShowBottomArchiBalloon;
            bool showLeftArchiBalloon = Application.StaticSettings.ShowLeftArchiBalloon;
            bool showRightArchiBalloon = Application.StaticSettings.ShowRightArchiBalloon;
            Math.Point direction = Vector * matrix;
            if (viewportBarVector != Math.Point.Empty)
            {
                direction = viewportBarVector;
            }
            // This uses the stored flags before they are replaced. With only the start balloon
            // flagged, the end is pushed out by one radius along Vector. With only the end
            // flagged, the start is pushed back by one radius. With both or neither, nothing
            // moves.
            if (isBalloonS)
            {
                if (!isBalloonE)
                {
                    baseLine.E += Vector * radius;
                }
            }
            else if (isBalloonE)
            {
                baseLine.S -= Vector * radius;
            }
            // A direction tilted exactly 90 degrees picks sides by the sign of Z: positive Z puts
            // the bottom setting at the start and the top setting at the end.
            if (direction.Tilt() == 90.0)
            {
                if (direction.Z > 0.0)
                {
                    isBalloonS = showBottomArchiBalloon;
                    isBalloonE = showTopArchiBalloon;
                }
                else
                {
                    isBalloonS = showTopArchiBalloon;
                    isBalloonE = showBottomArchiBalloon;
                }
            }
            else if (direction.IsArchiBaseLineXType())
            {
                if (direction.Y > 0.0)
                {
                    isBalloonS = showBottomArchiBalloon;
                    isBalloonE = showTopArchiBalloon;
                }
                else
                {
                    isBalloonS = showTopArchiBalloon;
                    isBalloonE = showBottomArchiBalloon;
                }
            }
            else if (direction.X > 0.0)
            {
                isBalloonS = showLeftArchiBalloon;
                isBalloonE = showRightArchiBalloon;
            }
            else
            {
                isBalloonS = showRightArchiBalloon;
                isBalloonE = showLeftArchiBalloon;
            }
        }
        // Both circles are computed from the possibly extended baseLine and the final flags. A
        // circle is computed even when its balloon is off, but it is used only when its flag is
        // true.
        ValleLia.Math.Circle balloonCircleS = GetBalloonCircle(true, baseLine, radius, offsetS, offsetE, isBalloonS, isBalloonE);
        ValleLia.Math.Circle balloonCircleE = GetBalloonCircle(false, baseLine, radius, offsetS, offsetE, isBalloonS, isBalloonE);
        Math.Point normal = Normal;
        Math.Point textVector;
        // Picks the model-space text direction. It runs along the line when lean is set, otherwise
        // it starts from Normal.Vertical(), and the vertical flag then turns it a quarter. The Y
        // vector is always Normal × direction, normalized.
        if ((baseLineFlags & textLean) != 0)
        {
            textVector = Vector;
        }
        else
        {
            textVector = Normal.Vertical();
        }
        if ((baseLineFlags & textVertical) != 0)
        {
            Math.Point crossVector = Math.Point.Cross(normal, textVector);
            textVector = crossVector.UnitVector();
        }
        Math.Point crossVector2 = Math.Point.Cross(normal, textVector);
        Math.Point textYVector = crossVector2.UnitVector();
        if (isShowShape)
        {
            // shapeLine is the whole segment and shapeLines are the visible pieces. Every geometry
            // item is transformed by matrix first and then scaled.
            ValleLia.Math.Line shapeLine = baseLine;
            shapeLine *= matrix;
            shapeLine *= scale;
            List<ValleLia.Math.Line> shapeLines = new List<ValleLia.Math.Line>();
            foreach (ValleLia.Math.Line item in dividedLines)
            {
                ValleLia.Math.Line shape = item;
                shape *= matrix;
                shape *= scale;
                shapeLines.Add(shape);
            }
            ValleLia.Math.Circle circleS = balloonCircleS;
            circleS *= matrix;
            circleS *= scale;
            ValleLia.Math.Circle circleE = balloonCircleE;
            circleE *= matrix;
            circleE *= scale;
            Math.Point drawNormal = normal;
            Math.Point drawVector = textVector;
            Math.Point drawYVector = textYVector;
            drawNormal *= matrix;
            drawVector *= matrix;
            drawYVector *= matrix;
            // If the on-screen direction points beyond 100 degrees or below -80 degrees, both
            // vectors are flipped, which moves the angle by 180. For example, 150 degrees becomes
            // -30 degrees.
            if (drawVector.AngleXY() > 100.0 || drawVector.AngleXY() < -80.0)
            {
                drawVector.Reverse();
                drawYVector.Reverse();
            }
            // A normal facing negative Z is flipped together with the Y vector, keeping the text
            // frame consistent.
            if (drawNormal.Z < 0.0)
            {
                drawNormal.Reverse();
                drawYVector.Reverse();
            }
            // With neither lean nor vertical set, the text always runs along world X, and Y is
            // recomputed from the normal. This overrides the flips above for the direction.
            if ((baseLineFlags & textLean) == 0 && (baseLineFlags & textVertical) == 0)
            {
                drawVector = Math.Point.XVector;
                Math.Point crossVector3 = Math.Point.Cross(drawNormal, drawVector);
                drawYVector = crossVector3.UnitVector();
            }
            // Reverse is applied last, so it inverts whatever direction the earlier steps
            // produced.
            if ((baseLineFlags & textReverse) != 0)
            {
                drawVector.Reverse();
                drawYVector.Reverse();
            }
            // The visible pieces go into one item that follows HideShowPart. The whole undivided
            // line goes into a second item that is always hidden, so the full segment is still
            // present in the entity without being shown.
            if (drawEntity != null)
            {
                GdiItem gdiItem = new GdiItem();
                gdiItem.NotSearch = NotSearch;
                gdiItem.Hide = HideShowPart;
                gdiItem.PenColor = PenColor;
                gdiItem.PenWidth = PenWidth;
                gdiItem.PenPattern = PenPattern;
                foreach (ValleLia.Math.Line item3 in shapeLines)
                {
                    gdiItem.AddLine(item3);
                }
                drawEntity.AddGdiItem(gdiItem);
                GdiItem gdiItem2 = new GdiItem();
                gdiItem2.NotSearch = NotSearch;
                gdiItem2.Hide = true;
                gdiItem2.PenColor = PenColor;
                gdiItem2.PenWidth = PenWidth;
                gdiItem2.PenPattern = PenPattern;
                gdiItem2.AddLine(shapeLine);
                drawEntity.AddGdiItem(gdiItem2);
                if (isBalloonS || isBalloonE)
                {
                    GdiItem gdiItem3 = new GdiItem();
                    gdiItem3.NotSearch = NotSearch;
                    gdiItem3.Hide = HideShowPart;
                    // A zero balloon colour or width falls back to the pen's value. The same rule
                    // applies to primitive circles, and a zero text colour likewise falls back to
                    // PenColor.
                    if (balloonColor == 0)
                    {
                        gdiItem3.PenColor = PenColor;
                    }
                    else
                    {
                        gdiItem3.PenColor = balloonColor;
                    }
                    if (balloonWidth == 0)
                    {
                        gdiItem3.PenWidth = PenWidth;
                    }
                    else
                    {
                        gdiItem3.PenWidth = balloonWidth;
                    }
                    gdiItem3.PenPattern = 1;
                    if (isBalloonS)
                    {
                        // A circle is added only for a positive radius. Text needs both a positive
                        // size and a positive magnification, is anchored at the circle centre, and
                        // uses the cached DrawingData layout.
                        if (circleS.Radius > 0.0)
                        {
                            gdiItem3.AddCircle(circleS);
                        }
                        if (textSize > 0.0 && textMagnification > 0.0)
                        {
                            TextItem textItem = new TextItem();
                            textItem.Hide = HideShowPart;
                            if (textColor == 0)
                            {
                                textItem.PenColor = PenColor;
                            }
                            else
                            {
                                textItem.PenColor = textColor;
                            }
                            textItem.Background = false;
                            System.Drawing.PointF centerS = (System.Drawing.PointF)circleS.Center;
                            float drawingScaleRatio = (float)standardScale;
                            textItem.Set(DrawingData, centerS, drawVector, drawYVector, (float)scale, drawingScaleRatio);
                            drawEntity.AddTextItem(textItem);
                        }
                    }
                    if (isBalloonE)
                    {
                        if (circleE.Radius > 0.0)
                        {
                            gdiItem3.AddCircle(circleE);
                        }
                        if (textSize > 0.0 && textMagnification > 0.0)
                        {
                            TextItem textItem2 = new TextItem();
                            textItem2.Hide = HideShowPart;
                            if (textColor == 0)
                            {
                                textItem2.PenColor = PenColor;
                            }
                            else
                            {
                                textItem2.PenColor = textColor;
                            }
                            textItem2.Background = false;
                            System.Drawing.PointF centerE = (System.Drawing.PointF)circleE.Center;
                            float drawingScaleRatio2 = (float)standardScale;
                            textItem2.Set(DrawingData, centerE, drawVector, drawYVector, (float)scale, drawingScaleRatio2);
                            drawEntity.AddTextItem(textItem2);
                        }
                    }
                    // The balloon item is added after the text items for both ends, and only when
                    // at least one balloon is on.
                    drawEntity.AddGdiItem(gdiItem3);
                }
            }
            // The primitive output carries the visible pieces shifted by offset. The circle test
            // here uses the model-unit radius, where the entity branch uses the transformed circle
            // radius.
            if (primitiveList != null)
            {
                foreach (ValleLia.Math.Line item4 in shapeLines)
                {
                    Line line = new Line();
                    line.PenColor = PenColor;
                    line.PenWidth = PenWidth;
                    line.PenPattern = PenPattern;
                    line.CGColor = CGColor;
                    line.Shape = item4;
                    line.Shape += offset;
                    primitiveList.Add(line);
                }
                if (isBalloonS)
                {
                    if (radius > 0.0)
                    {
                        Circle primitive = CreatePrimitivesCircleForBalloon(circleS, offset);
                        primitiveList.Add(primitive);
                    }
                    if (textSize > 0.0 && textMagnification > 0.0)
                    {
                        Math.Point textPointS = circleS.Center + offset;
                        Text primitive2 = CreatePrimitivesTextForBalloon(textPointS, drawVector, drawNormal);
                        primitiveList.Add(primitive2);
                    }
                }
                if (isBalloonE)
                {
                    if (radius > 0.0)
                    {
                        Circle primitive3 = CreatePrimitivesCircleForBalloon(circleE, offset);
                        primitiveList.Add(primitive3);
                    }
                    if (textSize > 0.0 && textMagnification > 0.0)
                    {
                        Math.Point textPointE = circleE.Center + offset;
                        Text primitive4 = CreatePrimitivesTextForBalloon(textPointE, drawVector, drawNormal);
                        primitiveList.Add(primitive4);
                    }
                }
            }
        }
        // Floating decoration is produced only for a DrawEntity, never into the primitive list.
        if (drawEntity != null)
        {
            if (isShowFloating)
            {
                if (isShowShape)
                {
                    // With the shape shown, each balloon end gets a one-sided xline starting
                    // beyond its balloon. The line end is moved outward by the offset, drawn as a
                    // short gap line, and then by the diameter. For example, S (-5,0), Vector
                    // (1,0), offsetS 1 and radius 2 give a gap line from (-5,0) to (-6,0) and an
                    // xline from (-10,0) pointing along -X.
                    bool hasOffsetLineS = false;
                    ValleLia.Math.Line offsetLineS = default(ValleLia.Math.Line);
                    Math.Point startPoint = baseLine.S;
                    if (isBalloonS)
                    {
                        if (offsetS != 0.0)
                        {
                            offsetLineS.S = startPoint;
                            startPoint -= Vector * offsetS;
                            offsetLineS.E = startPoint;
                            hasOffsetLineS = true;
                        }
                        startPoint -= Vector * radius * 2.0;
                    }
                    bool hasOffsetLineE = false;
                    ValleLia.Math.Line offsetLineE = default(ValleLia.Math.Line);
                    Math.Point endPoint = baseLine.E;
                    if (isBalloonE)
                    {
                        if (offsetE != 0.0)
                        {
                            offsetLineE.S = endPoint;
                            endPoint += Vector * offsetE;
                            offsetLineE.E = endPoint;
                            hasOffsetLineE = true;
                        }
                        endPoint += Vector * radius * 2.0;
                    }
                    Math.Point drawLineVector = Vector;
                    drawLineVector *= matrix;
                    Math.Point drawStartPoint = startPoint;
                    drawStartPoint *= matrix;
                    drawStartPoint *= scale;
                    Math.Point drawEndPoint = endPoint;
                    drawEndPoint *= matrix;
                    drawEndPoint *= scale;
                    // The xline at the start points along the reversed direction and the one at
                    // the end points along the direction, so both run away from the segment.
                    GdiXlineItem gdiXlineItem = new GdiXlineItem();
                    gdiXlineItem.Hide = HideShowPart;
                    System.Drawing.PointF startPointF = (System.Drawing.PointF)drawStartPoint;
                    gdiXlineItem.Point = startPointF;
                    Math.Point reverseVector = -drawLineVector;
                    System.Drawing.PointF reverseVectorF = (System.Drawing.PointF)reverseVector;
                    gdiXlineItem.Vector = reverseVectorF;
                    gdiXlineItem.IsBoth = false;
                    gdiXlineItem.PenColor = 1002;
                    gdiXlineItem.PenWidth = 1;
                    gdiXlineItem.PenPattern = 1;
                    drawEntity.AddGdiItem(gdiXlineItem);
                    GdiXlineItem gdiXlineItem2 = new GdiXlineItem();
                    gdiXlineItem2.Hide = HideShowPart;
                    System.Drawing.PointF endPointF = (System.Drawing.PointF)drawEndPoint;
                    gdiXlineItem2.Point = endPointF;
                    System.Drawing.PointF lineVectorF = (System.Drawing.PointF)drawLineVector;
                    gdiXlineItem2.Vector = lineVectorF;
                    gdiXlineItem2.IsBoth = false;
                    gdiXlineItem2.PenColor = 1002;
                    gdiXlineItem2.PenWidth = 1;
                    gdiXlineItem2.PenPattern = 1;
                    drawEntity.AddGdiItem(gdiXlineItem2);
                    GdiItem gdiItem4 = new GdiItem();
                    gdiItem4.NotSearch = NotSearch;
                    gdiItem4.Hide = HideShowPart;
                    gdiItem4.PenColor = 1002;
                    gdiItem4.PenWidth = 1;
                    gdiItem4.PenPattern = 1;
                    if (hasOffsetLineS)
                    {
                        ValleLia.Math.Line drawOffsetLineS = offsetLineS;
                        drawOffsetLineS *= matrix;
                        drawOffsetLineS *= scale;
                        gdiItem4.AddLine(drawOffsetLineS);
                    }
                    if (hasOffsetLineE)
                    {
                        ValleLia.Math.Line drawOffsetLineE = offsetLineE;
                        drawOffsetLineE *= matrix;
                        drawOffsetLineE *= scale;
                        gdiItem4.AddLine(drawOffsetLineE);
                    }
                    // The part of the line covered by each hide area is drawn in the same
                    // construction item, so hidden stretches stay visible in floating mode.
                    if (hideAreaList != null)
                    {
                        foreach (HideArea hideArea in hideAreaList)
                        {
                            ValleLia.Math.Line overlapLine = hideArea.GetOverlapLine(baseLine);
                            overlapLine *= matrix;
                            overlapLine *= scale;
                            gdiItem4.AddLine(overlapLine);
                        }
                    }
                    drawEntity.AddGdiItem(gdiItem4);
                }
                else
                {
                    // Without the shape, a single two-way xline passes through BasePoint along the
                    // transformed direction.
                    Math.Point drawLineVector2 = Vector;
                    drawLineVector2 *= matrix;
                    Math.Point drawBasePoint = BasePoint;
                    drawBasePoint *= matrix;
                    drawBasePoint *= scale;
                    GdiXlineItem gdiXlineItem3 = new GdiXlineItem();
                    gdiXlineItem3.Hide = HideShowPart;
                    System.Drawing.PointF basePointF = (System.Drawing.PointF)drawBasePoint;
                    gdiXlineItem3.Point = basePointF;
                    System.Drawing.PointF lineVectorF2 = (System.Drawing.PointF)drawLineVector2;
                    gdiXlineItem3.Vector = lineVectorF2;
                    gdiXlineItem3.IsBoth = true;
                    gdiXlineItem3.PenColor = 1002;
                    gdiXlineItem3.PenWidth = 1;
                    gdiXlineItem3.PenPattern = 1;
                    drawEntity.AddGdiItem(gdiXlineItem3);
                }
                // The name mark sits at BasePoint with the transformed direction reduced to the XY
                // plane, passed as a 2D point and vector.
                Math.Point markVector = Vector;
                markVector *= matrix;
                markVector.UnitVectorXY();
                Math.Point markPoint = BasePoint;
                markPoint *= matrix;
                markPoint *= scale;
                ArchiLineBalloonMarkItem archiLineBalloonMarkItem = new ArchiLineBalloonMarkItem();
                archiLineBalloonMarkItem.Name = baseLineName;
                archiLineBalloonMarkItem.Point = new System.Drawing.PointF((float)markPoint.X, (float)markPoint.Y);
                archiLineBalloonMarkItem.Vector = new System.Drawing.PointF((float)markVector.X, (float)markVector.Y);
                drawEntity.AddMarkItem(archiLineBalloonMarkItem);
            }
            // Set whenever an entity is given, even when no item was added above.
            drawEntity.ArchiBaseLine = true;
        }
        GC.KeepAlive(this);
    }

    /// <summary>プリミティブの集合を作る</summary>
    protected void CreatePrimitiveArchiBaseLine(double scale, Matrix matrix, Math.Point offset, bool isShowFloating, bool isShowShape, bool isPrintFloating, PrimitiveList primitiveList)
    {
        // List-only form: no entity and no viewport-bar direction.
        Math.Point viewportBarVector = Math.Point.Empty;
        CreatePrimitiveArchiBaseLine(scale, matrix, offset, null, isShowFloating, isShowShape, isPrintFloating, primitiveList, viewportBarVector);
        GC.KeepAlive(this);
    }

    /// <summary>プリミティブの集合を作る</summary>
    protected void CreatePrimitiveArchiBaseLine(double scale, Matrix matrix, DrawEntity drawEntity, bool isShowFloating, bool isShowShape, bool isPrintFloating)
    {
        // Entity-only form: no offset, no primitive list and no viewport-bar direction.
        CreatePrimitiveArchiBaseLine(scale, matrix, Math.Point.Empty, drawEntity, isShowFloating, isShowShape, isPrintFloating, null, Math.Point.Empty);
        GC.KeepAlive(this);
    }

    /// <summary>circleからプリミティブを作る</summary>
    private Circle CreatePrimitivesCircleForBalloon(ValleLia.Math.Circle circle, Math.Point offset)
    {
        // Uses the same colour and width fallbacks as the drawn balloon. The pattern is always 1,
        // and the circle is shifted by offset like the lines.
        Circle circle2 = new Circle();
        if (balloonColor == 0)
        {
            circle2.PenColor = PenColor;
        }
        else
        {
            circle2.PenColor = balloonColor;
        }
        if (balloonWidth == 0)
        {
            circle2.PenWidth = PenWidth;
        }
        else
        {
            circle2.PenWidth = balloonWidth;
        }
        circle2.PenPattern = 1;
        circle2.CGColor = CGColor;
        circle2.Shape = circle;
        circle2.Shape += offset;
        GC.KeepAlive(this);
        return circle2;
    }

    /// <summary>符号のテキストプリミティブを作る</summary>
    private Text CreatePrimitivesTextForBalloon(Math.Point point, Math.Point vector, Math.Point normal)
    {
        // The setting is filled directly rather than taken from TextSetting, so standardScale is
        // not applied here. The caller has already resolved the text size for this path.
        Text text = new Text();
        Setting setting = default(Setting);
        setting.String = baseLineName;
        setting.Size = textSize;
        setting.Space = textSpace;
        setting.Bold = textBold;
        setting.Italic = textItalic;
        setting.FamilyName = textFamilyName;
        setting.Magnification = textMagnification;
        setting.Position = Alignment.LeftBottom;
        setting.Fitting = Alignment.LeftBottom;
        if (textColor == 0)
        {
            text.PenColor = PenColor;
        }
        else
        {
            text.PenColor = textColor;
        }
        text.PenWidth = PenWidth;
        text.PenPattern = 1;
        text.CGColor = CGColor;
        text.Point = point;
        text.Vector = vector;
        text.Normal = normal;
        text.TypeOfText = Text.DrawingType.Plane;
        text.Setting = setting;
        GC.KeepAlive(this);
        return text;
    }

    /// <summary>円を得る</summary>
    private ValleLia.Math.Circle GetBalloonCircle(bool isBalloonS, ValleLia.Math.Line line, double balloonRadius, double balloonOffsetS, double balloonOffsetE, bool isShowBalloonS, bool isShowBalloonE)
    {
        // Starts at the chosen end of the line, in the plane of Normal with Normal.Vertical() as
        // the circle's own vector.
        ValleLia.Math.Circle result = default(ValleLia.Math.Circle);
        if (isBalloonS)
        {
            result.Center = line.S;
        }
        else
        {
            result.Center = line.E;
        }
        Math.Point vector = Normal.Vertical();
        result.Vector = vector;
        result.Normal = Normal;
        result.Radius = balloonRadius;
        // Moves the centre outward by the radius plus that end's offset. For example, E (5,0) with
        // radius 2 and offsetE 1 gives (8,0). If the stored flag for this end is clear while the
        // other end's flag is set, which only happens when print-floating settings choose the
        // sides, the centre stays on the end. That end was already pushed out by one radius.
        if (isBalloonS)
        {
            if (isShowBalloonS)
            {
                ushort flags = baseLineFlags;
                if ((flags & showBalloonS) != 0 || (flags & showBalloonE) == 0)
                {
                    Math.Point value = Vector * balloonRadius;
                    result.Center -= value;
                    Math.Point value2 = Vector * balloonOffsetS;
                    result.Center -= value2;
                }
            }
        }
        else if (isShowBalloonE)
        {
            ushort flags2 = baseLineFlags;
            if ((flags2 & showBalloonE) != 0 || (flags2 & showBalloonS) == 0)
            {
                Math.Point value3 = Vector * balloonRadius;
                result.Center += value3;
                Math.Point value4 = Vector * balloonOffsetE;
                result.Center += value4;
            }
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>隠し領域で線分を分割して返す.</summary>
    private List<ValleLia.Math.Line> DivideLineByHideArea(ValleLia.Math.Line baseLine)
    {
        // Starts from the whole line and cuts it by each hide area in turn. Each area's segment is
        // first turned to run the same way as the base line, so its S is always the end nearer
        // baseLine.S.
        List<ValleLia.Math.Line> list = new List<ValleLia.Math.Line>();
        list.Add(baseLine);
        List<HideArea> hideAreas = hideAreaList;
        if (hideAreas == null)
        {
            return list;
        }
        foreach (HideArea item in hideAreas)
        {
            ValleLia.Math.Line hideLine = item.GetLine(BasePoint, Vector);
            Math.Point vector = hideLine.Vector;
            Math.Point vector2 = baseLine.Vector;
            if (!vector2.IsSameDirection(vector))
            {
                hideLine.Swap();
            }
            // Walks the pieces backwards so that RemoveAt and an appended piece do not shift
            // pieces still to be visited. A piece appended during this pass is not revisited until
            // the next area.
            for (int index = list.Count - 1; index >= 0; index--)
            {
                ValleLia.Math.Line line2 = list[index];
                if (line2.IsCrossOverLine(hideLine))
                {
                    bool isOnLineS = line2.IsOnLine(hideLine.S);
                    bool isOnLineE = line2.IsOnLine(hideLine.E);
                    // Both area ends inside splits the piece in two. Only the start inside trims
                    // the piece's end, and only the end inside trims its start. A crossing piece
                    // with neither end inside is fully covered and is removed. For example, base
                    // (-5,0)-(5,0) with PointS 1 and PointE 2 leaves (-5,0)-(-1,0) and
                    // (2,0)-(5,0).
                    if (isOnLineS)
                    {
                        if (isOnLineE)
                        {
                            ValleLia.Math.Line rest = new ValleLia.Math.Line(hideLine.E, line2.E);
                            line2 = new ValleLia.Math.Line(line2.S, hideLine.S);
                            list.Add(rest);
                        }
                        else
                        {
                            line2.E = hideLine.S;
                        }
                    }
                    else if (isOnLineE)
                    {
                        line2.S = hideLine.E;
                    }
                    else
                    {
                        list.RemoveAt(index);
                        continue;
                    }
                }
                // Line is a value type, so the edited copy must be stored back into the list.
                list[index] = line2;
            }
        }
        GC.KeepAlive(this);
        return list;
    }
}
