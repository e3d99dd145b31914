/*
 * Turns an H-shaped steel primitive into copies, dictionary-keyed saved data and draw items. Clone
 * makes a fresh instance and fills it through Copy, which runs the base copy first and then
 * assigns the pen, hatch, colour, geometry and cut fields when the source is the same type. Read
 * and Write build each key from the caller's prefix plus a field name, so both must keep the same
 * names for saved data to load back. Read also rebuilds CGColor from the colour palette when that
 * entry cannot be read. The drawing method scales the geometry to the surface, builds one point
 * array, and then draws from point indices when neither end is cut, or from a mesh when either end
 * is cut, emitting centre-line, visible, hidden, hatch and fill items.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
    public partial class SteelOfHType : Primitive
    {
        /// <summary>
        /// Creates an empty instance and moves all state through Copy, so a field that Copy does
        /// not assign is not carried into the clone.
        /// </summary>
        public override Primitive Clone()
        {
            SteelOfHType newType = new SteelOfHType();
            newType.Copy(this);
            return newType;
        }


        /// <summary>
        /// Copies the base-class state first, then this type's own fields; the whole field list is
        /// assigned only when the source really is a SteelOfHType.
        /// </summary>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            // The `as` cast yields null for any other primitive type; in that case only the state
            // handled by base.Copy is copied.
            SteelOfHType src = sourcePrimitive as SteelOfHType;
            if (src != null)
            {
                this.PenColor = src.PenColor;
                this.PenWidth = src.PenWidth;
                this.PenPattern = src.PenPattern;

                this.HatchStyle = src.HatchStyle;
                this.HatchPitch = src.HatchPitch;
                this.HatchWidth = src.HatchWidth;
                this.CGColor = src.CGColor;

                // The geometry and cut settings are plain assignments. They include
                // HideShapeOfLower and HideShapeOfUpper, which Read and Write below do not handle.
                this.BasePoint = src.BasePoint;
                this.Normal = src.Normal;
                this.Vector = src.Vector;
                this.HeightA = src.HeightA;
                this.HeightB = src.HeightB;
                this.ThicknessA = src.ThicknessA;
                this.ThicknessB = src.ThicknessB;
                this.Depth = src.Depth;
                this.HideShapeOfLower = src.HideShapeOfLower;
                this.HideShapeOfUpper = src.HideShapeOfUpper;
                this.HaveBrokenLine = src.HaveBrokenLine;
                this.CutTypeOfLower = src.CutTypeOfLower;
                this.CutAngleOfLower = src.CutAngleOfLower;
                this.CutTopOfLower = src.CutTopOfLower;
                this.CutCenterOfLower = src.CutCenterOfLower;
                this.CutBottomOfLower = src.CutBottomOfLower;
                this.CutTypeOfUpper = src.CutTypeOfUpper;
                this.CutAngleOfUpper = src.CutAngleOfUpper;
                this.CutTopOfUpper = src.CutTopOfUpper;
                this.CutCenterOfUpper = src.CutCenterOfUpper;
                this.CutBottomOfUpper = src.CutBottomOfUpper;
            }
        }

        /// <summary>
        /// Reads the base state under the same key, then each field under key plus field name; each
        /// call passes the field by ref so the reader can set it directly.
        /// </summary>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // Only the CGColor read has its result checked. When it fails, the colour comes from
            // the palette entry at PenColor, which was already read above, so the order of these
            // reads matters.
            if (reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
            {
                int cid = PenColor;
                // Example: if PenColor is 3 and palette index 3 is enabled, CGColor becomes that
                // entry's ARGB value. If the index is not enabled, CGColor becomes 0.
                if (ValleLia.Application.Colors.IsEnableIndex(cid))
                {
                    cid = PenColor;
                    // ToArgb returns a signed int; the cast to uint keeps the same 32 bits, so an
                    // opaque colour (alpha 0xFF) becomes a value above int.MaxValue.
                    CGColor = (uint)ValleLia.Application.Colors[cid].Color.ToArgb();
                }
                else
                {
                    CGColor = 0;
                }
            }
            // Positions and directions use the reader's dedicated point and vector methods, not
            // the scalar ones.
            reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
            reader.ReadVector(key + "Normal", ref this.Normal);
            reader.ReadVector(key + "Vector", ref this.Vector);
            reader.ReadDouble(key + "HeightA", ref this.HeightA);
            reader.ReadDouble(key + "HeightB", ref this.HeightB);
            reader.ReadDouble(key + "ThicknessA", ref this.ThicknessA);
            reader.ReadDouble(key + "ThicknessB", ref this.ThicknessB);
            reader.ReadDouble(key + "Depth", ref this.Depth);
            reader.ReadBoolean(key + "HaveBrokenLine", ref this.HaveBrokenLine);
            // The cut type of each end is read as a CutTypeFlag enum; the angle and the three cut
            // distances for that end follow it.
            reader.ReadEnum<CutTypeFlag>(key + "CutTypeOfLower", ref this.CutTypeOfLower);
            reader.ReadDouble(key + "CutAngleOfLower", ref this.CutAngleOfLower);
            reader.ReadDouble(key + "CutTopOfLower", ref this.CutTopOfLower);
            reader.ReadDouble(key + "CutCenterOfLower", ref this.CutCenterOfLower);
            reader.ReadDouble(key + "CutBottomOfLower", ref this.CutBottomOfLower);
            reader.ReadEnum<CutTypeFlag>(key + "CutTypeOfUpper", ref this.CutTypeOfUpper);
            reader.ReadDouble(key + "CutAngleOfUpper", ref this.CutAngleOfUpper);
            reader.ReadDouble(key + "CutTopOfUpper", ref this.CutTopOfUpper);
            reader.ReadDouble(key + "CutCenterOfUpper", ref this.CutCenterOfUpper);
            reader.ReadDouble(key + "CutBottomOfUpper", ref this.CutBottomOfUpper);
        }

        /// <summary>
        /// Mirrors Read: the base state first, then the same key names in the same order. Each
        /// value is copied to a local of the exact type the writer method takes.
        /// </summary>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            {
                short outPara = this.PenColor;
                writer.WriteInt16(key + "PenColor", outPara);
            }
            {
                short outPara = this.PenWidth;
                writer.WriteInt16(key + "PenWidth", outPara);
            }
            {
                short outPara = this.PenPattern;
                writer.WriteInt16(key + "PenPattern", outPara);
            }
            {
                short outPara = this.HatchStyle;
                writer.WriteInt16(key + "HatchStyle", outPara);
            }
            {
                float outPara = this.HatchPitch;
                writer.WriteSingle(key + "HatchPitch", outPara);
            }
            {
                short outPara = this.HatchWidth;
                writer.WriteInt16(key + "HatchWidth", outPara);
            }
            {
                // CGColor is always written here, so data saved by this method carries it; Read's
                // palette fallback serves entries that lack this key.
                uint outPara = this.CGColor;
                writer.WriteUInt32(key + "CGColor", outPara);
            }
            writer.WritePoint(key + "BasePoint", this.BasePoint);
            writer.WriteVector(key + "Normal", this.Normal);
            writer.WriteVector(key + "Vector", this.Vector);
            {
                double outPara = this.HeightA;
                writer.WriteDouble(key + "HeightA", outPara);
            }
            {
                double outPara = this.HeightB;
                writer.WriteDouble(key + "HeightB", outPara);
            }
            {
                double outPara = this.ThicknessA;
                writer.WriteDouble(key + "ThicknessA", outPara);
            }
            {
                double outPara = this.ThicknessB;
                writer.WriteDouble(key + "ThicknessB", outPara);
            }
            {
                double outPara = this.Depth;
                writer.WriteDouble(key + "Depth", outPara);
            }
            {
                bool outPara = this.HaveBrokenLine;
                writer.WriteBoolean(key + "HaveBrokenLine", outPara);
            }
            {
                CutTypeFlag outPara = this.CutTypeOfLower;
                writer.WriteEnum<CutTypeFlag>(key + "CutTypeOfLower", outPara);
            }
            {
                double outPara = this.CutAngleOfLower;
                writer.WriteDouble(key + "CutAngleOfLower", outPara);
            }
            {
                double outPara = this.CutTopOfLower;
                writer.WriteDouble(key + "CutTopOfLower", outPara);
            }
            {
                double outPara = this.CutCenterOfLower;
                writer.WriteDouble(key + "CutCenterOfLower", outPara);
            }
            {
                double outPara = this.CutBottomOfLower;
                writer.WriteDouble(key + "CutBottomOfLower", outPara);
            }
            {
                CutTypeFlag outPara = this.CutTypeOfUpper;
                writer.WriteEnum<CutTypeFlag>(key + "CutTypeOfUpper", outPara);
            }
            {
                double outPara = this.CutAngleOfUpper;
                writer.WriteDouble(key + "CutAngleOfUpper", outPara);
            }
            {
                double outPara = this.CutTopOfUpper;
                writer.WriteDouble(key + "CutTopOfUpper", outPara);
            }
            {
                double outPara = this.CutCenterOfUpper;
                writer.WriteDouble(key + "CutCenterOfUpper", outPara);
            }
            {
                double outPara = this.CutBottomOfUpper;
                writer.WriteDouble(key + "CutBottomOfUpper", outPara);
            }
        }

        /// <summary>
        /// Builds every draw item for this primitive into drawEntity. Lines passed to AddLine also
        /// receive envelopeData, which the two-argument overload below sets to null.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            // The stored fields are copied into locals so that the surface scaling below reassigns
            // only the locals and leaves the primitive's own values as they were.
            Math.Point basePoint = this.BasePoint;
            Math.Point normal = this.Normal;
            Math.Point vector = this.Vector;
            double depth = this.Depth;
            double height1 = this.HeightA;
            double height2 = this.HeightB;
            double thick1 = this.ThicknessA;
            double thick2 = this.ThicknessB;
            CutTypeFlag cutTypeLower = this.CutTypeOfLower;
            double cutAngleLower = this.CutAngleOfLower;
            double cutTopLower = this.CutTopOfLower;
            double cutCenterLower = this.CutCenterOfLower;
            double cutBottomLower = this.CutBottomOfLower;
            CutTypeFlag cutTypeUpper = this.CutTypeOfUpper;
            double cutAngleUpper = this.CutAngleOfUpper;
            double cutTopUpper = this.CutTopOfUpper;
            double cutCenterUpper = this.CutCenterOfUpper;
            double cutBottomUpper = this.CutBottomOfUpper;
            // With no drawing surface the model values are used unchanged. The base point gets
            // both the matrix and the scale, while normal and vector get only the matrix because
            // they are directions. Lengths get only the scale, and cut angles are not scaled at
            // all. Example: with TransformScale 0.5, a HeightA of 200 becomes 100.
            if (drawingSurface != null)
            {
                basePoint *= drawingSurface.TransformMatrix;
                basePoint *= drawingSurface.TransformScale;
                normal *= drawingSurface.TransformMatrix;
                vector *= drawingSurface.TransformMatrix;
                depth *= drawingSurface.TransformScale;
                thick1 *= drawingSurface.TransformScale;
                thick2 *= drawingSurface.TransformScale;
                height1 *= drawingSurface.TransformScale;
                height2 *= drawingSurface.TransformScale;
                cutTopLower *= drawingSurface.TransformScale;
                cutCenterLower *= drawingSurface.TransformScale;
                cutBottomLower *= drawingSurface.TransformScale;
                cutTopUpper *= drawingSurface.TransformScale;
                cutCenterUpper *= drawingSurface.TransformScale;
                cutBottomUpper *= drawingSurface.TransformScale;
            }
            // Computed from the transformed directions. Below, only bits 0x04 and 0x08 of this
            // flag select which centre-line indices to use; the whole flag is also passed to the
            // helper methods.
            byte direction = GetDirectionFlag(normal, vector);
            // All index-based drawing below reads this one array, so the helpers and the index
            // constants used here depend on the same point order.
            PointArray points = GetPoints(
                basePoint, normal, vector,
                height1, height2, thick1, thick2, depth,
                cutTypeLower, cutAngleLower, cutTopLower, cutCenterLower, cutBottomLower,
                cutTypeUpper, cutAngleUpper, cutTopUpper, cutCenterUpper, cutBottomUpper);
            // When neither end is cut, the outline comes straight from the point array through
            // helpers. Otherwise a mesh is built and its edge lists are drawn, with duplicate
            // edges removed.
            if (cutTypeLower == CutTypeFlag.NoneCut && cutTypeUpper == CutTypeFlag.NoneCut)
            {
                GdiItem showItem = null;
                // The visible part is built only when it is not switched off and at least one of
                // these holds: hidden-line processing is not finished for the entity, this
                // primitive opts out of it, or the visible part is itself flagged hidden.
                if (this.NoneShowPart == false)
                {
                    if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                    {
                        showItem = new GdiItem();
                        showItem.Hide = this.HideShowPart;
                        showItem.PenColor = this.PenColor;
                        showItem.PenWidth = this.PenWidth;
                        showItem.PenPattern = this.PenPattern;
                        if (this.HaveBrokenLine == true)
                        {
                            // The listed values are 0x04 or 0x08 with low bits 0, 1 or 2 (4, 5, 6,
                            // 8, 9 or 10). No listed value has both bits, so exactly one inner
                            // branch runs; values such as 7 or 12 get no centre line.
                            if ((direction == 4) || (direction == 5) || (direction == 6) || (direction == 8) || (direction == 9) || (direction == 10))
                            {
                                GdiItem centerLine = new GdiItem();
                                centerLine.Hide = this.HideShowPart;
                                centerLine.PenColor = this.PenColor;
                                centerLine.PenWidth = this.PenWidth;
                                // The centre line uses fixed pattern 2 whatever PenPattern is,
                                // while its colour, width and Hide flag follow the visible part.
                                centerLine.PenPattern = 2;
                                if ((direction & (byte)0x04) != 0)
                                {
                                    // Each centre-line segment joins two indices exactly 12 apart
                                    // (9 to 21 and 4 to 16 here; 10 to 22 and 3 to 15 in the 0x08
                                    // branch).
                                    Math.Point p1 = points[9];
                                    Math.Point p2 = points[21];
                                    centerLine.AddLine(p1, p2, envelopeData);
                                    p1 = points[4];
                                    p2 = points[16];
                                    centerLine.AddLine(p1, p2, envelopeData);
                                }
                                else if ((direction & (byte)0x08) != 0)
                                {
                                    Math.Point p1 = points[10];
                                    Math.Point p2 = points[22];
                                    centerLine.AddLine(p1, p2, envelopeData);
                                    p1 = points[3];
                                    p2 = points[15];
                                    centerLine.AddLine(p1, p2, envelopeData);
                                }
                                // The centre line is added before the visible and hidden items, so
                                // it comes first in the entity's item order.
                                drawEntity.AddGdiItem(centerLine);
                            }
                        }
                    }
                }
                GdiItem hideItem = null;
                // The hidden-line item is made when hidden parts are not suppressed, or when
                // either end's shape is marked hidden; it is always flagged Hide whatever
                // HideShowPart says.
                if ((this.NoneHidePart == false) || (this.HideShapeOfLower == true) || (this.HideShapeOfUpper == true))
                {
                    hideItem = new GdiItem();
                    hideItem.Hide = true;
                    hideItem.PenColor = this.PenColor;
                    hideItem.PenWidth = this.PenWidth;
                    hideItem.PenPattern = this.PenPattern;
                }
                // AddDrawItemTo fills both items in one pass and receives null for whichever one
                // was not created. It runs only when at least one item exists, and each non-null
                // item is then added.
                if ((showItem != null) || (hideItem != null))
                {
                    AddDrawItemTo(showItem, hideItem, points, direction, envelopeData);
                    if (showItem != null)
                    {
                        drawEntity.AddGdiItem(showItem);
                    }
                    if (hideItem != null)
                    {
                        drawEntity.AddGdiItem(hideItem);
                    }
                }

                if (this.NoneShowPart == false)
                {
                    if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                    {
                        // A HatchStyle of 0 means no hatch. A style index that GetHatchStyle
                        // cannot resolve returns null and is skipped without error.
                        if (this.HatchStyle != 0)
                        {
                            HatchStyle hatchStyle = ValleLia.Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                            if (hatchStyle != null)
                            {
                                GdiItem hatchItem = new GdiItem();
                                hatchItem.Hide = this.HideShowPart;
                                hatchItem.PenColor = this.PenColor;
                                // The hatch pen width comes from the resolved style and
                                // HatchWidth, not from PenWidth, and the pattern is fixed at 1.
                                hatchItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                                hatchItem.PenPattern = 1;
                                AddHatchItemTo(hatchItem, hatchStyle, points, direction);
                                drawEntity.AddGdiItem(hatchItem);
                            }
                        }
                    }
                }
                // Painting ignores NoneShowPart and the hidden-line state. It depends only on
                // ShowPaint and on the entity not having painting turned off.
                if (this.ShowPaint == true && drawEntity.NonePaint == false)
                {
                    FillItem fillItem = new FillItem();
                    fillItem.PenColor = this.PenColor;
                    fillItem.Alpha = this.AlphaPaint;
                    fillItem.Always = this.AlwaysPaint;
                    AddPaintItemTo(fillItem, points, direction);
                    drawEntity.AddFillItem(fillItem);
                }
            }
            else
            {
                // GetDrawLine splits the mesh edges into outer polylines (drawn visible) and inner
                // polylines (drawn hidden). drawedLine collects every segment already emitted, so
                // later segments that match one are skipped.
                List<PointFArray> outerList = new List<PointFArray>();
                List<PointFArray> innerList = new List<PointFArray>();
                Math.Mesh mesh = CreateMesh(
                    basePoint, normal, vector,
                    height1, height2, thick1, thick2, depth,
                    cutTypeLower, cutAngleLower, cutTopLower, cutCenterLower, cutBottomLower,
                    cutTypeUpper, cutAngleUpper, cutTopUpper, cutCenterUpper, cutBottomUpper);
                mesh.GetDrawLine(outerList, innerList);
                List<Math.Line> drawedLine = new List<Math.Line>();

                GdiItem showItem = null;
                if (this.NoneShowPart == false)
                {
                    if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                    {
                        showItem = new GdiItem();
                        showItem.Hide = this.HideShowPart;
                        showItem.PenColor = this.PenColor;
                        showItem.PenWidth = this.PenWidth;
                        showItem.PenPattern = this.PenPattern;
                        if (this.HaveBrokenLine == true)
                        {
                            if ((direction == 4) || (direction == 5) || (direction == 6) || (direction == 8) || (direction == 9) || (direction == 10))
                            {
                                GdiItem centerLine = new GdiItem();
                                centerLine.Hide = this.HideShowPart;
                                centerLine.PenColor = this.PenColor;
                                centerLine.PenWidth = this.PenWidth;
                                centerLine.PenPattern = 2;
                                if ((direction & (byte)0x04) != 0)
                                {
                                    // These comparisons read the stored, unscaled fields. With a
                                    // positive TransformScale they order the same way as the
                                    // scaled locals would.
                                    double bottomLower = this.CutBottomOfLower;
                                    double centerLower = this.CutCenterOfLower;
                                    int indexTopLower, indexBottomLower;
                                    // Both indices depend on the same test. Example:
                                    // CutBottomOfLower 50 and CutCenterOfLower 30 pick 0x09 and
                                    // 0x04, the same points as the uncut path; equal values fail
                                    // the strict test and pick 0x1a and 0x19.
                                    if (bottomLower > centerLower)
                                    {
                                        indexTopLower = 0x09;
                                    }
                                    else
                                    {
                                        indexTopLower = 0x1a;
                                    }
                                    if (bottomLower > centerLower)
                                    {
                                        indexBottomLower = 0x04;
                                    }
                                    else
                                    {
                                        indexBottomLower = 0x19;
                                    }
                                    double bottomUpper = this.CutBottomOfUpper;
                                    double centerUpper = this.CutCenterOfUpper;
                                    int indexTopUpper, indexBottomUpper;
                                    // The upper end uses the same rule on its own bottom and
                                    // centre values, choosing 0x15 and 0x10 or 0x1e and 0x1d.
                                    if (bottomUpper > centerUpper)
                                    {
                                        indexTopUpper = 0x15;
                                    }
                                    else
                                    {
                                        indexTopUpper = 0x1e;
                                    }
                                    if (bottomUpper > centerUpper)
                                    {
                                        indexBottomUpper = 0x10;
                                    }
                                    else
                                    {
                                        indexBottomUpper = 0x1d;
                                    }
                                    // Each centre-line segment is also recorded in drawedLine, so
                                    // a mesh edge that coincides with it is not drawn again by the
                                    // loops below.
                                    Math.Point p1 = points[indexTopUpper];
                                    Math.Point p2 = points[indexTopLower];
                                    centerLine.AddLine(p2, p1, envelopeData);
                                    p1 = points[indexTopUpper];
                                    p2 = points[indexTopLower];
                                    drawedLine.Add(new Math.Line(p2, p1));

                                    p1 = points[indexBottomUpper];
                                    p2 = points[indexBottomLower];
                                    centerLine.AddLine(p2, p1, envelopeData);
                                    p1 = points[indexBottomUpper];
                                    p2 = points[indexBottomLower];
                                    drawedLine.Add(new Math.Line(p2, p1));
                                }
                                else if ((direction & (byte)0x08) != 0)
                                {
                                    // The 0x08 orientation compares the top cut against the centre
                                    // instead of the bottom, choosing 0x0a/0x03 or 0x1b/0x18 for
                                    // the lower end and 0x16/0x0f or 0x1f/0x1c for the upper end.
                                    double topLower = this.CutTopOfLower;
                                    double centerLower = this.CutCenterOfLower;
                                    int indexTopLower, indexBottomLower;
                                    if (topLower > centerLower)
                                    {
                                        indexTopLower = 0x0a;
                                    }
                                    else
                                    {
                                        indexTopLower = 0x1b;
                                    }
                                    if (topLower > centerLower)
                                    {
                                        indexBottomLower = 0x03;
                                    }
                                    else
                                    {
                                        indexBottomLower = 0x18;
                                    }
                                    double topUpper = this.CutTopOfUpper;
                                    double centerUpper = this.CutCenterOfUpper;
                                    int indexTopUpper, indexBottomUpper;
                                    if (topUpper > centerUpper)
                                    {
                                        indexTopUpper = 0x16;
                                    }
                                    else
                                    {
                                        indexTopUpper = 0x1f;
                                    }
                                    if (topUpper > centerUpper)
                                    {
                                        indexBottomUpper = 0x0f;
                                    }
                                    else
                                    {
                                        indexBottomUpper = 0x1c;
                                    }
                                    Math.Point p1 = points[indexTopUpper];
                                    Math.Point p2 = points[indexTopLower];
                                    centerLine.AddLine(p2, p1, envelopeData);
                                    p1 = points[indexTopUpper];
                                    p2 = points[indexTopLower];
                                    drawedLine.Add(new Math.Line(p2, p1));

                                    p1 = points[indexBottomUpper];
                                    p2 = points[indexBottomLower];
                                    centerLine.AddLine(p2, p1, envelopeData);
                                    p1 = points[indexBottomUpper];
                                    p2 = points[indexBottomLower];
                                    drawedLine.Add(new Math.Line(p2, p1));
                                }
                                drawEntity.AddGdiItem(centerLine);
                            }
                        }
                    }
                }
                GdiItem hideItem = null;
                if ((this.NoneHidePart == false)  || (this.HideShapeOfLower==true) || (this.HideShapeOfUpper==true))
                {
                    hideItem = new GdiItem();
                    hideItem.Hide = true;
                    hideItem.PenColor = this.PenColor;
                    hideItem.PenWidth = this.PenWidth;
                    hideItem.PenPattern = this.PenPattern;
                }
                // Each pair of neighbouring points in an outer polyline becomes a segment; a
                // polyline with fewer than two points adds nothing. A segment counts as already
                // drawn when both ends match a recorded line by IsNearXY, in either direction.
                if (showItem != null)
                {
                    for (int j = 0; j < outerList.Count; ++j)
                    {
                        for (int i = 0; i < outerList[j].Count - 1; ++i)
                        {
                            Math.Line drawLine = new Math.Line(outerList[j][i], outerList[j][i + 1]);
                            bool equal = false;
                            foreach (var l in drawedLine)
                            {
                                // The reversed test catches an edge shared by two faces but stored
                                // with its ends swapped, so such an edge is drawn only once.
                                if ((drawLine.S.IsNearXY(l.S) && drawLine.E.IsNearXY(l.E))
                                    ||
                                    (drawLine.E.IsNearXY(l.S) && drawLine.S.IsNearXY(l.E)))
                                {
                                    equal = true;
                                    break;
                                }
                            }
                            if (equal==false)
                            {
                                showItem.AddLine(drawLine.S, drawLine.E, envelopeData);
                                // Recording the new segment stops later duplicates from being
                                // drawn, including a matching inner edge that would otherwise be
                                // drawn again as hidden.
                                drawedLine.Add(drawLine);
                            }
                        }
                    }
                    drawEntity.AddGdiItem(showItem);
                }
                // Inner edges are checked against the centre lines and, when the visible part was
                // built, the outer edges. When showItem is null the outer edges were never
                // recorded, so they do not filter the inner edges.
                if (hideItem != null)
                {
                    for (int j = 0; j < innerList.Count; ++j)
                    {
                        for (int i = 0; i < innerList[j].Count - 1; ++i)
                        {
                            Math.Line drawLine = new Math.Line(innerList[j][i], innerList[j][i + 1]);

                            bool equal = false;
                            foreach (var l in drawedLine)
                            {
                                if ((drawLine.S.IsNearXY(l.S) && drawLine.E.IsNearXY(l.E))
                                    ||
                                    (drawLine.E.IsNearXY(l.S) && drawLine.S.IsNearXY(l.E)))
                                {
                                    equal = true;
                                    break;
                                }
                            }
                            if (equal == false)
                            {
                                hideItem.AddLine(drawLine);
                                drawedLine.Add(drawLine);
                            }
                        }
                    }
                    drawEntity.AddGdiItem(hideItem);
                }

                if (this.NoneShowPart == false)
                {
                    if (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)
                    {
                        if (this.HatchStyle != 0)
                        {
                            HatchStyle hatchStyle = ValleLia.Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                            if (hatchStyle != null)
                            {
                                GdiItem hatchItem = new GdiItem();
                                hatchItem.Hide = this.HideShowPart;
                                hatchItem.PenColor = this.PenColor;
                                hatchItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                                hatchItem.PenPattern = 1;
                                // In the cut case the hatch is built from the mesh rather than
                                // from the point array.
                                hatchItem.AddHatch(mesh, hatchStyle);
                                drawEntity.AddGdiItem(hatchItem);
                            }
                        }
                    }
                }
                if (this.ShowPaint == true && drawEntity.NonePaint == false)
                {
                    FillItem fillItem = new FillItem();
                    fillItem.PenColor = this.PenColor;
                    fillItem.Alpha = this.AlphaPaint;
                    fillItem.Always = this.AlwaysPaint;
                    // Likewise, the fill uses the mesh faces instead of the point-based paint
                    // helper.
                    fillItem.AddMesh(mesh);
                    drawEntity.AddFillItem(fillItem);
                }
            }
        }

        /// <summary>
        /// Calls the full overload with null envelope data, so the draw items are built the same
        /// way in both overloads.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            this.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, null);
        }
    }
}
