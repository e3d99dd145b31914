/*
 * Defines an ellipse drawing primitive that keeps pen, hatch and colour settings next to an
 * ellipse shape, and turns that shape into output for each pipeline. Those outputs are outline,
 * hatch and fill items for drawing, lines and meshes for hidden-line processing, a line item for
 * shading, and simpler primitives when exploding to 2D. The drawing and hidden-line paths first
 * transform a local copy of the shape by the surface's matrix and scale, while shading, explode,
 * trimming and editing work on the stored Shape. CreateMesh builds either a flat fan or a closed
 * slab from the divided outline. DeleteRange splits the ellipse into arcs where a polygon crosses
 * it. Read/Write and Get/SetParameter each pair on the same key suffixes, so a suffix changed on
 * one side must change on the other.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Shading;

/// <summary>
/// Ellipse
/// </summary>
namespace ValleLia.Primitives {

    /// <summary>
    /// Class ellipse
    /// </summary>
    [Serializable]
    public class Ellipse : Primitive {

        /// <summary>
        /// Pen color
        /// </summary>
        public short PenColor;

        /// <summary>
        /// Pen width
        /// </summary>
        public short PenWidth;

        /// <summary>
        /// Pen pattern
        /// </summary>
        public short PenPattern;

        /// <summary>
        /// Hatch style
        /// </summary>
        public short HatchStyle;

        /// <summary>
        /// Hatch pitch
        /// </summary>
        public float HatchPitch;

        /// <summary>
        /// Hatch width
        /// </summary>
        public short HatchWidth;

        /// <summary>
        /// CG color
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// Ellipse
        /// </summary>
        public ValleLia.Math.Ellipse Shape;

        /// <summary>
        /// Create mesh
        /// </summary>
        /// <param name="shape">Ellipse parameter</param>
        /// <param name="gap">Interval between bottom and bottom mesh</param>
        /// <returns>Mesh</returns>
        public static ValleLia.Math.Mesh CreateMesh(ValleLia.Math.Ellipse shape, double gap) {
            // Face vertex indices below are narrowed to short, so the vertex count must stay
            // within short range: the outline count plus one for the fan, or twice the outline
            // count plus two for the slab.
            ValleLia.Math.Mesh r_mesh = new ValleLia.Math.Mesh();
            // A zero gap builds a flat fan of quads from the centre over the outline points. Any
            // other gap builds a closed slab around the ellipse, with two rings, two centres, side
            // quads and two caps.
            if (gap == 0) {
                // An ellipse whose normal has almost no Z component gets no vertices or faces in
                // the fan case, so the returned mesh is empty.
                if (!Calc.IsNearZero(shape.Normal.Z)) {
                    // The normal is flipped to positive Z before Divide runs, so the outline
                    // points are produced from the flipped normal.
                    if (shape.Normal.Z < 0) {
                        shape.Normal.Reverse();
                    }

                    PointArray divideShape = shape.Divide();

                    for (int i = 0; i < divideShape.Count; i++) {
                        PointF divideBasePoint = (PointF)divideShape[i];
                        r_mesh.AddVertex(divideBasePoint);
                    }
                    // The centre is added after all outline points, so its index equals the
                    // outline point count.
                    PointF centerPoint = (PointF)shape.Center;
                    r_mesh.AddVertex(centerPoint);

                    short vertex0 = (short)divideShape.Count;
                    short vertex1, vertex2;
                    // Each step takes two outline points and makes a quad (centre, i-2, i-1, i),
                    // wrapping to point 0 past the end. With 6 outline points and centre 6 this
                    // gives (6,0,1,2), (6,2,3,4), (6,4,5,0). With 5 points it gives (5,0,1,2),
                    // (5,2,3,4), (5,4,0,0), where the last face repeats point 0.
                    for (int i = 2; i - 2 < divideShape.Count; i += 2) {
                        vertex1 = (short)(i - 2);
                        if (i - 1 < divideShape.Count) {
                            vertex2 = (short)(i - 1);
                        } else {
                            vertex2 = (short)0;
                        }
                        r_mesh.AddFace(vertex0, vertex1, vertex2, (i < divideShape.Count) ? ((short)i) : ((short)0));
                    }
                }
            } else {
                // The radii grow by the gap and the centre moves back by the gap along the normal.
                // The bottom ring therefore sits one gap below the original plane, and the top
                // ring, offset by twice the gap, sits one gap above it.
                shape.XRadius = shape.XRadius + gap;
                shape.YRadius = shape.YRadius + gap;
                Math.Point gapVector = shape.Normal * gap;
                shape.Center -= gapVector;
                PointArray divideShape = shape.Divide();

                int index;

                // Vertex layout for n outline points: 0..n-1 is the bottom ring, n..2n-1 the top
                // ring, 2n the bottom centre and 2n+1 the top centre. The face loops below rely on
                // this order.
                for (index = 0; index < divideShape.Count; index++) {
                    PointF divideBasePoint = (PointF)divideShape[index];
                    r_mesh.AddVertex(divideBasePoint);
                }

                for (index = 0; index < divideShape.Count; index++) {
                    // Each top ring point is its bottom partner shifted by twice the gap along the
                    // normal, so bottom index k pairs with top index n+k.
                    PointF divideHatchBasePoint = (PointF)(divideShape[index] + (shape.Normal * gap * 2));
                    r_mesh.AddVertex(divideHatchBasePoint);
                }

                PointF centerBasePoint = (PointF)shape.Center;
                r_mesh.AddVertex(centerBasePoint);

                // The top centre gets the same offset as the ring, so both caps stay parallel to
                // the original plane.
                PointF centerHatchBasePoint = (PointF)(shape.Center + (shape.Normal * gap * 2));
                r_mesh.AddVertex(centerHatchBasePoint);

                int secondIndex;

                // Side quads join the bottom edge (index, next) to the matching top edge, and the
                // last edge wraps to 0. For n = 4: (0,1,5,4), (1,2,6,5), (2,3,7,6), (3,0,4,7).
                for (index = 0; index < divideShape.Count; index++) {
                    if (index == divideShape.Count - 1) {
                        secondIndex = 0;
                    } else {
                        secondIndex = index + 1;
                    }
                    int number0 = divideShape.Count + index;
                    r_mesh.AddFace((short)index, (short)secondIndex, (short)(divideShape.Count + secondIndex), (short)number0);
                }
                // The bottom cap fans from vertex 2n. Its first two vertices are swapped relative
                // to the top cap, so the two caps wind in opposite directions. For n = 4:
                // (1,0,8,2) and (3,2,8,0).
                short lastNumber = (short)(divideShape.Count * 2);

                short vertex1, vertex2;
                for (int i = 2; i - 2 < divideShape.Count; i += 2) {
                    vertex1 = (short)(i - 2);
                    if (i - 1 < divideShape.Count) {
                        vertex2 = (short)(i - 1);
                    } else {
                        vertex2 = (short)0;
                    }
                    r_mesh.AddFace(vertex2, vertex1, lastNumber, (i < divideShape.Count) ? ((short)i) : ((short)0));
                }
                // The top cap fans from vertex 2n+1 over the top ring, wrapping to index n instead
                // of 0. For n = 4: (9,4,5,6) and (9,6,7,4).
                lastNumber = (short)(divideShape.Count * 2 + 1);

                for (int i = divideShape.Count + 2; i - 2 < divideShape.Count * 2; i += 2) {
                    vertex1 = (short)(i - 2);
                    if (i - 1 < divideShape.Count * 2) {
                        vertex2 = (short)(i - 1);
                    } else {
                        vertex2 = (short)(divideShape.Count);
                    }
                    r_mesh.AddFace(lastNumber, vertex1, vertex2, (i < divideShape.Count * 2) ? ((short)i) : ((short)(divideShape.Count)));
                }
            }

            return r_mesh;
        }

        /// <summary>
        /// Is2d
        /// </summary>
        public override Boolean Is2D {
            // Always reports true, whatever the direction of the ellipse's normal.
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return (Boolean)true;
            }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Primitive</returns>
        public override Primitive Clone() {
            // Cloning goes through Copy, so any field Copy handles is cloned and any field it
            // omits is not.
            Ellipse r_clone = new Ellipse();
            r_clone.Copy(this);
            return (Primitive)r_clone;
        }

        /// <summary>
        /// Copyt
        /// </summary>
        /// <param name="sourcePrimitive">Source primitive</param>
        public override void Copy(Primitive sourcePrimitive) {
            // Base fields are copied first. The ellipse fields are copied only when the source is
            // an Ellipse; otherwise they keep their current values.
            base.Copy(sourcePrimitive);
            Ellipse copySourcePrimitive = sourcePrimitive as Ellipse;
            if (copySourcePrimitive != null) {
                this.PenColor = copySourcePrimitive.PenColor;
                this.PenWidth = copySourcePrimitive.PenWidth;
                this.PenPattern = copySourcePrimitive.PenPattern;
                this.HatchStyle = copySourcePrimitive.HatchStyle;
                this.HatchPitch = copySourcePrimitive.HatchPitch;
                this.HatchWidth = copySourcePrimitive.HatchWidth;
                this.CGColor = copySourcePrimitive.CGColor;
                this.Shape = copySourcePrimitive.Shape;
            }
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="reader">Dictionary reader</param>
        /// <param name="key">Key</param>
        public override void Read(DictionaryReader reader, string key) {
            // Every key is the caller's prefix plus a fixed suffix, and the suffixes must match
            // those used in Write.
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // When no CGColor entry is present, the colour is derived from the palette entry at
            // PenColor as a packed ARGB value. It falls back to zero when PenColor is not a valid
            // palette index.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor)) {
                int penColor = this.PenColor;
                if (global::ValleLia.Application.Colors.IsEnableIndex(penColor)) {
                    int index = this.PenColor;
                    this.CGColor = (UInt32)global::ValleLia.Application.Colors[index].Color.ToArgb();
                } else {
                    this.CGColor = (UInt32)0x00000000;
                }
            }
            // Shape geometry is read in place through ref, field by field, into the stored Shape.
            reader.ReadVector(key + "Normal", ref this.Shape.Normal);
            reader.ReadVector(key + "Vector", ref this.Shape.Vector);
            reader.ReadPoint(key + "Center", ref this.Shape.Center);
            reader.ReadDouble(key + "XRadius", ref this.Shape.XRadius);
            reader.ReadDouble(key + "YRadius", ref this.Shape.YRadius);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer">Dictionary writer</param>
        /// <param name="key">Key</param>
        public override void Write(DictionaryWriter writer, string key) {
            // Writes the same suffixes that Read expects. CGColor is always written here, so
            // Read's palette fallback is reached only for data stored without that entry.
            base.Write(writer, key);
            short penColor = this.PenColor;
            writer.WriteInt16(key + "PenColor", penColor);
            short penWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", penPattern);
            short hatchStyle = this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", hatchStyle);
            float hatchPitch = this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", hatchPitch);
            short hatchWidth = this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", hatchWidth);
            UInt32 cgColor = this.CGColor;
            writer.WriteUInt32(key + "CGColor", cgColor);
            writer.WriteVector(key + "Normal", this.Shape.Normal);
            writer.WriteVector(key + "Vector", this.Shape.Vector);
            writer.WritePoint(key + "Center", this.Shape.Center);
            double xRadius = this.Shape.XRadius;
            writer.WriteDouble(key + "XRadius", xRadius);
            double yRadius = this.Shape.YRadius;
            writer.WriteDouble(key + "YRadius", yRadius);
        }

        /// <summary>
        /// AddDrawItemsToDrawEntity
        /// </summary>
        /// <param name="drawEntity">Draw entity</param>
        /// <param name="drawingSurface">Drawing surface</param>
        public override void AddDrawItemsToDrawEntity(ValleLia.Drawing.DrawEntity drawEntity, IDrawingSurface drawingSurface) {
            GdiItem drawItem;
            GdiItem hatchItem;
            FillItem paintItem;
            HatchStyle hatchInfo;
            // Output is built from copyEllipse, transformed by the surface's matrix and then by
            // its scale. With no surface the stored shape is used without any transform.
            ValleLia.Math.Ellipse copyEllipse = this.Shape;
            if (drawingSurface != null) {
                Matrix mat = drawingSurface.TransformMatrix;
                copyEllipse *= mat;
                copyEllipse *= drawingSurface.TransformScale;
            }
            // Outline and hatch are emitted only for shown parts. They are drawn when hidden-line
            // processing has not yet produced the lines, when this primitive opts out of
            // hidden-line, or when it is a hidden-show part, whose items carry the Hide flag.
            if (!base.NoneShowPart) {
                if (!drawEntity.FinishedHiddenLine || base.HL_NoneHiddenLine || base.HideShowPart) {
                    drawItem = new GdiItem();
                    drawItem.Hide = base.HideShowPart;
                    drawItem.PenColor = PenColor;
                    drawItem.PenWidth = PenWidth;
                    drawItem.PenPattern = PenPattern;
                    drawItem.AddEllipse(copyEllipse);
                    drawEntity.AddGdiItem(drawItem);
                    short hatchStyle = this.HatchStyle;
                    // A zero hatch style means no hatch. A non-zero style also draws nothing when
                    // HatchStyles has no entry for that style and pitch.
                    if (hatchStyle != (short)0x00) {
                        float hatchPitch = this.HatchPitch;
                        hatchInfo = global::ValleLia.Application.HatchStyles.GetHatchStyle((short)hatchStyle, (float)hatchPitch);
                        if (hatchInfo != null) {
                            hatchItem = new GdiItem();
                            hatchItem.Hide = base.HideShowPart;
                            hatchItem.PenColor = PenColor;
                            // Hatch lines take the outline's pen colour, but their width is
                            // derived from the hatch style and HatchWidth, and they use a fixed
                            // pen pattern.
                            hatchItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchInfo, this.HatchWidth);
                            hatchItem.PenPattern = 0x0001;
                            hatchItem.AddHatch(copyEllipse, hatchInfo);
                            drawEntity.AddGdiItem(hatchItem);
                        }
                    }
                }
            }
            // Fill does not depend on the show flags above. It needs ShowPaint, an entity that
            // allows paint, and a transformed normal with a Z component, since an ellipse whose
            // plane is parallel to the Z axis covers no area in XY.
            if (this.ShowPaint && !drawEntity.NonePaint) {
                if (!Calc.IsNearZero(copyEllipse.Normal.Z)) {
                    paintItem = new FillItem();
                    paintItem.PenColor = PenColor;
                    paintItem.Alpha = AlphaPaint;
                    paintItem.Always = AlwaysPaint;
                    paintItem.AddEllipse(copyEllipse);
                    drawEntity.AddFillItem(paintItem);
                }
            }
        }

        /// <summary>
        /// AddHiddenItemsToHiddenEntity
        /// </summary>
        /// <param name="hiddenEntity">Hidden entity</param>
        /// <param name="drawingSurface">Drawing surface</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
            HiddenLine hiddenLine;
            // This uses the same transform as drawing; the mesh, lines and gap strips below are
            // all built from this transformed copy.
            ValleLia.Math.Ellipse copyEllipse = this.Shape;
            if (drawingSurface != null) {
                Matrix mat = drawingSurface.TransformMatrix;
                copyEllipse *= mat;
                copyEllipse *= drawingSurface.TransformScale;
            }

            // One item collects everything for this primitive. It is added to the hidden entity at
            // the end even when no lines or meshes were produced.
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = this.InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;
            // The flat fan (gap 0) becomes the shading mesh. Back faces and unused vertices are
            // removed before the mesh is shared into the lists below.
            ValleLia.Math.Mesh r_shadeMesh = CreateMesh(copyEllipse, 0);
            r_shadeMesh.DeleteBackFace();
            r_shadeMesh.PurgeVertex();
            if (!base.NoneShowPart) {
                // Unlike drawing, hidden lines are produced only when the part is not hidden-show,
                // does not opt out of hidden-line, and hidden-line processing is not yet finished.
                if (!base.HideShowPart && !base.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
                    hiddenLine = new HiddenLine();
                    hiddenLine.PenColor = PenColor;
                    hiddenLine.PenWidth = PenWidth;
                    hiddenLine.PenPattern = PenPattern;
                    hiddenLine.AddEllipse(copyEllipse);
                    hiddenEntityItem.HiddenLines.Add(hiddenLine);
                    short hatchStyle = this.HatchStyle;
                    if (hatchStyle != (short)0x00) {
                        float hatchPitch = this.HatchPitch;
                        HatchStyle hatchInfo = global::ValleLia.Application.HatchStyles.GetHatchStyle((short)hatchStyle, (float)hatchPitch);
                        if (hatchInfo != null) {
                            hiddenLine = new HiddenLine();
                            hiddenLine.PenColor = PenColor;
                            hiddenLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchInfo, this.HatchWidth);
                            hiddenLine.PenPattern = 0x0001;
                            hiddenLine.AddHatch(copyEllipse, hatchInfo);
                            hiddenEntityItem.HiddenLines.Add(hiddenLine);
                        }
                    }
                }
            }
            // Gap strips are built only with a positive entity gap. Each consecutive pair of
            // outline points, from the first point to the last, gets a strip face when
            // Line.GetGapRange reports one, and all strips go into a single mesh.
            if (!this.HL_NoneHideMesh) {
                if (!this.HL_NoneGapHideMesh) {
                    if (hiddenEntity.Gap > 0) {
                        // hideFace is a four-point buffer reused across the loop; it is filled by
                        // GetGapRange on each call and copied into the mesh by AddVertexAndFace.
                        PointF[] hideFace = new PointF[4];
                        ValleLia.Math.Mesh gapHideMesh = new ValleLia.Math.Mesh();
                        PointArray divideShape = copyEllipse.Divide();
                        for (int i = 0; i < divideShape.Count - 1; i++) {
                            Math.Point startBase = (Math.Point)divideShape[i];
                            Math.Point endBase = (Math.Point)divideShape[i + 1];
                            bool on = Line.GetGapRange((PointF)startBase, (PointF)endBase, hiddenEntity.Gap, hideFace);
                            if (on) {
                                gapHideMesh.AddVertexAndFace(hideFace);
                            }
                        }
                        hiddenEntityItem.GapHideMeshes.Add(gapHideMesh);
                    }
                }
            }
            // The same mesh instance can go into up to three lists, so a later change made to it
            // through one list shows in the others.
            if (!this.HL_NoneCrossLineMesh) {
                hiddenEntityItem.CrossLineMeshes.Add(r_shadeMesh);
            }
            if (!this.HL_NoneHideMeshInEntity) {
                hiddenEntityItem.HideMeshesInEntity.Add(r_shadeMesh);
            }
            if (!this.HL_NoneCrossLineMeshInEntity) {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(r_shadeMesh);
            }
            hiddenEntity.Add(hiddenEntityItem);
        }

        /// <summary>
        /// AddShadingItemsToShadingEntity
        /// </summary>
        /// <param name="shadingEntity">Shading entity</param>
        /// <param name="createSettings">Craete settings</param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
            // Shading uses the stored, untransformed Shape and CGColor. It emits nothing for parts
            // that are not shown or are hidden-show.
            if (!base.NoneShowPart) {
                if (!base.HideShowPart) {
                    ShadingLineItem lineItem = new ShadingLineItem();
                    lineItem.Color = this.CGColor;
                    lineItem.AlphaType = ShadingAlphaType;
                    lineItem.AddPrimitive(this.Shape);
                    shadingEntity.Add(lineItem);
                }
            }
        }

        /// <summary>
        /// Explode 2D
        /// </summary>
        /// <param name="explode2DSettings">Explode 2D settings</param>
        /// <param name="envelopeData">Envelope data</param>
        /// <returns>Primitive list</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
            // Classification starts from the oriented bounding box, and only a box that crosses
            // the range is refined against the ellipse itself. Any result other than Inside or
            // Cross leaves the returned list empty.
            PrimitiveList r_list = new PrimitiveList();
            Box box = this.GetBoundingBox();
            global::ValleLia.Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(box);
            if (contains == global::ValleLia.Math.Rectangle.ContainsRes.Cross) {
                contains = explode2DSettings.Range.Intersect3D(this.Shape, null);
            }
            // Fully inside: the outline, hatch and paint are emitted without any clipping.
            if (contains == global::ValleLia.Math.Rectangle.ContainsRes.Inside) {
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
                        // When Normal.IsNearXY holds, this same instance is placed in the result
                        // rather than a clone. Otherwise the outline is replaced by a closed
                        // polyline through the divided points that keeps the pen settings.
                        if (this.Shape.Normal.IsNearXY()) {
                            r_list.Add(this);
                        } else {
                            Polyline polyline = new Polyline();
                            polyline.PenColor = PenColor;
                            polyline.PenWidth = PenWidth;
                            polyline.PenPattern = PenPattern;
                            polyline.Points.Add(this.Shape.Divide());
                            polyline.Closed = true;
                            r_list.Add(polyline);
                        }
                        short hatchStyle = this.HatchStyle;
                        if (hatchStyle != (short)0x00) {
                            float hatchPitch = this.HatchPitch;
                            HatchStyle hatchInfo = global::ValleLia.Application.HatchStyles.GetHatchStyle((short)hatchStyle, (float)hatchPitch);
                            if (hatchInfo != null) {
                                // PrimitiveCreator turns the hatch into primitives that carry the
                                // hatch pen width and fixed pattern, and they are appended as
                                // produced.
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = PenColor;
                                creator.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchInfo, this.HatchWidth);
                                creator.PenPattern = 0x0001;
                                creator.AddHatch(this.Shape, hatchInfo);
                                foreach (Primitive item in creator.List) {
                                    r_list.Add(item);
                                }
                            }
                        }
                    }
                }
                // Paint needs ShowPaint. A NonePaint setting is overridden by AlwaysPaint, and
                // with PaintOnly set, AlwaysPaint ellipses are skipped. For example, PaintOnly
                // true with AlwaysPaint false paints when NonePaint is off, while PaintOnly true
                // with AlwaysPaint true never paints here.
                if (this.ShowPaint) {
                    if (!explode2DSettings.NonePaint || this.AlwaysPaint) {
                        if (!explode2DSettings.PaintOnly || !this.AlwaysPaint) {
                            if (!Calc.IsNearZero(this.Shape.Normal.Z)) {
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = PenColor;
                                creator.AlphaPaint = AlphaPaint;
                                creator.AlwaysPaint = AlwaysPaint;
                                creator.AddPaint(this.Shape);
                                foreach (Primitive item in creator.List) {
                                    r_list.Add(item);
                                }
                            }
                        }
                    }
                }
            } else if (contains == global::ValleLia.Math.Rectangle.ContainsRes.Cross) {
                // Crossing the range: the outline becomes a full 360-degree EllipseArc with the
                // same geometry and is exploded recursively, so clipping is done by the arc's own
                // Explode2D. Hatch and paint primitives are exploded the same way.
                if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly) {
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
                        EllipseArc arc = new EllipseArc();
                        arc.PenColor = PenColor;
                        arc.PenWidth = PenWidth;
                        arc.PenPattern = PenPattern;
                        arc.Shape.Center = Shape.Center;
                        arc.Shape.XRadius = Shape.XRadius;
                        arc.Shape.YRadius = Shape.YRadius;
                        arc.Shape.Normal = Shape.Normal;
                        arc.Shape.Vector = Shape.Vector;
                        arc.Shape.StartAngle = 0;
                        arc.Shape.SweepAngle = 360;
                        // The hidden-line opt-out is carried over to the arc, and to each hatch
                        // item below, so their own Explode2D applies the same FinishedHiddenLine
                        // test.
                        arc.HL_NoneHiddenLine = HL_NoneHiddenLine;
                        // The recursive calls pass null envelope data.
                        r_list.AddRange(arc.Explode2D(explode2DSettings, null));
                        short hatchStyle = this.HatchStyle;
                        if (hatchStyle != (short)0x00) {
                            float hatchPitch = this.HatchPitch;
                            HatchStyle hatchInfo = global::ValleLia.Application.HatchStyles.GetHatchStyle((short)hatchStyle, (float)hatchPitch);
                            if (hatchInfo != null) {
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = PenColor;
                                creator.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchInfo, this.HatchWidth);
                                creator.PenPattern = 0x0001;
                                creator.AddHatch(this.Shape, hatchInfo);
                                foreach (Primitive item in creator.List) {
                                    item.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                    r_list.AddRange(item.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
                // The paint rules match the inside case, but each paint primitive is exploded
                // against the range instead of being appended whole.
                if (this.ShowPaint) {
                    if (!explode2DSettings.NonePaint || this.AlwaysPaint) {
                        if (!explode2DSettings.PaintOnly || !this.AlwaysPaint) {
                            if (!Calc.IsNearZero(this.Shape.Normal.Z)) {
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = PenColor;
                                creator.AlphaPaint = AlphaPaint;
                                creator.AlwaysPaint = AlwaysPaint;
                                creator.AddPaint(this.Shape);
                                foreach (Primitive item in creator.List) {
                                    r_list.AddRange(item.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
            }
            return r_list;
        }

        /// <summary>
        /// Cut for explode 2D
        /// </summary>
        /// <param name="explode2DSettings">Explode 2D settings</param>
        /// <param name="cuttingPoints">Cutting points</param>
        /// <returns>Primitive list</returns>
        public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints) {
            // Cutting keeps the pieces that lie inside the cutting polygon by delegating to
            // DeleteRange with inside set.
            return this.DeleteRange(cuttingPoints, true);
        }

        /// <summary>
        /// Delete range
        /// </summary>
        /// <param name="rangePoints">Range points</param>
        /// <param name="inside">Inside</param>
        /// <returns>Primitive list</returns>
        public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] Boolean inside) {
            PointArray crossList = new PointArray();
            // The range is treated as a closed polygon: edge i runs to i+1, and the last edge
            // wraps back to point 0.
            for (int i = 0; i < rangePoints.Count; i++) {
                int nextIndex = (i + 1 != rangePoints.Count) ? (i + 1) : 0;
                Math.Point firstP = rangePoints[i];
                Math.Point secondP = rangePoints[nextIndex];
                foreach (Math.Point crossPoint in this.Shape.GetCrossPointXY(firstP, secondP)) {
                    Math.Point lastP = rangePoints[nextIndex];
                    // The ratio is the crossing's position along the edge projected in XY, 0 at
                    // rangePoints[i] and 1 at the next point. Crossings on the edge's line but
                    // outside the segment are dropped.
                    double ratio = ValleLia.Math.Line.GetProjectInterpolaterXY(rangePoints[i], lastP, crossPoint);
                    if (ratio >= 0 && ratio <= 1) {
                        crossList.Add(crossPoint);
                    }
                }
            }
            PrimitiveList r_list = new PrimitiveList();

            // With no crossing the ellipse lies wholly on one side, so one point decides: the end
            // of the X axis at Center + Vector * XRadius. A clone is returned when that point is
            // on the polygon or on the side chosen by inside; otherwise the list stays empty.
            if (crossList.Count == 0) {
                Math.Point checkPoint = this.Shape.Center + (this.Shape.Vector * this.Shape.XRadius);
                SpatialResult spatial = rangePoints.SpatialXY(checkPoint);
                if ((spatial & SpatialResult.Cross) != 0 || ((inside) ? ((spatial & SpatialResult.Inside) != 0) : ((spatial & SpatialResult.Outside) != 0))) {
                    r_list.Add(this.Clone());
                }
            } else {
                // Crossing angles are normalised with Revise360 and sorted, so each pair of
                // neighbouring angles bounds one arc between crossings.
                List<Double> angleList = new List<Double>();
                foreach (Math.Point crossPoint in crossList) {
                    angleList.Add(ValleLia.Math.Angle.Revise360(this.Shape.GetAngle(crossPoint)));
                }
                angleList.Sort();

                // The last pair wraps by adding 360 to the first angle. For angles 30, 120 and 300
                // the arcs are 30→120 (mid 75), 120→300 (mid 210) and 300→390 (mid 345). A single
                // crossing at 30 gives one arc from 30 to 390, which is the whole ellipse.
                for (int i = 0; i < angleList.Count; i++) {
                    int secondIndex = i + 1;
                    secondIndex = (i + 1 != angleList.Count) ? (i + 1) : 0;

                    double firstAngle = angleList[i];
                    double secondAngle = angleList[secondIndex];
                    if (i == angleList.Count - 1) {
                        secondAngle += 360;
                    }

                    // Each arc is tested at its mid-angle point on the ellipse. Kept arcs copy the
                    // geometry, pen settings and CGColor, but not the hatch or paint fields.
                    Math.Point checkPoint = this.Shape.GetPointInCircumference((secondAngle + firstAngle) * 0.5);
                    SpatialResult spatial = rangePoints.SpatialXY(checkPoint);
                    if ((spatial & SpatialResult.Cross) != 0 || ((inside) ? ((spatial & SpatialResult.Inside) != 0) : ((spatial & SpatialResult.Outside) != 0))) {

                        global::ValleLia.Math.EllipseArc reviseEllipseArc = new global::ValleLia.Math.EllipseArc();
                        reviseEllipseArc.Center = this.Shape.Center;
                        reviseEllipseArc.Vector = this.Shape.Vector;
                        reviseEllipseArc.Normal = this.Shape.Normal;
                        reviseEllipseArc.XRadius = this.Shape.XRadius;
                        reviseEllipseArc.YRadius = this.Shape.YRadius;
                        reviseEllipseArc.StartAngle = firstAngle;
                        reviseEllipseArc.SweepAngle = secondAngle - firstAngle;

                        EllipseArc reviseArc = new EllipseArc();
                        reviseArc.Shape = reviseEllipseArc;
                        reviseArc.PenColor = PenColor;
                        reviseArc.PenWidth = PenWidth;
                        reviseArc.PenPattern = PenPattern;
                        reviseArc.CGColor = CGColor;

                        r_list.Add(reviseArc);
                    }
                }

            }
            return r_list;
        }

        /// <summary>
        /// Add search points
        /// </summary>
        /// <param name="searchPoints">Search points</param>
        /// <param name="drawingSurface">Drawing surface</param>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
            // Snap points are added in this order: the centre, the four points from get_Edge, four
            // more points each 45 degrees further round than an edge point's angle, and finally
            // the outline itself.
            searchPoints.AddPrimitivePoint(this.Shape.Center, drawingSurface);
            for (int i = 0; i < 4; i++) {
                Math.Point edgePoint = this.Shape.get_Edge(i);
                searchPoints.AddPrimitivePoint(edgePoint, drawingSurface);
            }
            for (int i = 0; i < 4; i++) {
                Math.Point edgePoint = this.Shape.get_Edge(i);
                Math.Point gripPoint = this.Shape.GetPointInCircumference(this.Shape.GetAngle(edgePoint) + 45);
                searchPoints.AddPrimitivePoint(gripPoint, drawingSurface);
            }
            searchPoints.AddPrimitiveLine(this.Shape, drawingSurface);
        }

        /// <summary>
        /// Move
        /// </summary>
        /// <param name="vector">Move vector</param>
        public override void Move(Math.Point vector) {
            this.Shape.Move(vector);
        }

        /// <summary>
        /// Rotate
        /// </summary>
        /// <param name="mat">Matrix</param>
        public override void Rotate(Matrix mat) {
            Shape.Rotate(mat);
        }

        /// <summary>
        /// Scale
        /// </summary>
        /// <param name="scaleX">X-axis scaleScale factor</param>
        /// <param name="scaleY">y-axis scaleScale factor</param>
        /// <param name="scaleZ">Z-axis scaleScale factor</param>
        public override void Scale(double scaleX, double scaleY, double scaleZ) {
            // Non-uniform scaling scales the centre per axis, but it changes XRadius only when
            // Vector lies along a world axis. For example, Vector (0, 1, 0) with scaleY 2 doubles
            // XRadius, while a tilted Vector leaves XRadius unchanged. Normal and Vector are never
            // changed here.
            this.Shape.Center.Scale(scaleX, scaleY, scaleZ);
            if (Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.X), 1)) {
                this.Shape.XRadius *= scaleX;
            } else if (Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.Y), 1)) {
                this.Shape.XRadius *= scaleY;
            } else if (Calc.IsNearValue(System.Math.Abs(this.Shape.Vector.Z), 1)) {
                this.Shape.XRadius *= scaleZ;
            }

            // YRadius follows YVector in the same way, so each radius takes the scale factor of
            // the world axis it is aligned with.
            Math.Point yVector = this.Shape.YVector;
            if (Calc.IsNearValue(System.Math.Abs(yVector.X), 1)) {
                this.Shape.YRadius *= scaleX;
            } else if (Calc.IsNearValue(System.Math.Abs(yVector.Y), 1)) {
                this.Shape.YRadius *= scaleY;
            } else if (Calc.IsNearValue(System.Math.Abs(yVector.Z), 1)) {
                this.Shape.YRadius *= scaleZ;
            }
        }

        /// <summary>
        /// Scale
        /// </summary>
        /// <param name="scale">Scale factor</param>
        public override void Scale(double scale) {
            // Uniform scaling is left entirely to the shape's own Scale.
            this.Shape.Scale(scale);
        }

        /// <summary>
        /// Reverse
        /// </summary>
        /// <param name="x">X-axis reverse</param>
        /// <param name="y">Y-axis reverse</param>
        /// <param name="z">Z-axis reverse</param>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z) {
            this.Shape.Reverse(x, y, z);
        }

        /// <summary>
        /// Get bounding box
        /// </summary>
        /// <returns>Box</returns>
        public override Box GetBoundingBox() {
            // The box is oriented by the ellipse's Normal and Vector rather than the world axes,
            // with width and height equal to the two diameters and zero depth. Explode2D
            // classifies the ellipse against this box first.
            Box box = new Box();
            box.Width = this.Shape.XRadius * 2;
            box.Height = this.Shape.YRadius * 2;
            box.Depth = 0;
            box.Center = this.Shape.Center;
            box.Normal = this.Shape.Normal;
            box.Vector = this.Shape.Vector;
            return box;
        }

        /// <summary>
        /// Get parameter
        /// </summary>
        /// <param name="targetName">Target name</param>
        /// <param name="parameter">Parameter</param>
        public override void GetParameter(string targetName, SettingsProvider parameter) {
            // This uses the same key suffixes as SetParameter, so the two lists must stay in step.
            short penColor = this.PenColor;
            parameter.SetValue(targetName + "PenColor", penColor);
            short penWidth = this.PenWidth;
            parameter.SetValue(targetName + "PenWidth", penWidth);
            short penPattern = this.PenPattern;
            parameter.SetValue(targetName + "PenPattern", penPattern);
            short hatchStyle = this.HatchStyle;
            parameter.SetValue(targetName + "HatchStyle", hatchStyle);
            float hatchPitch = this.HatchPitch;
            parameter.SetValue(targetName + "HatchPitch", hatchPitch);
            short hatchWidth = this.HatchWidth;
            parameter.SetValue(targetName + "HatchWidth", hatchWidth);
            UInt32 cgColor = this.CGColor;
            parameter.SetValue(targetName + "CGColor", cgColor);
            parameter.SetValue(targetName + "Center", this.Shape.Center);
            parameter.SetValue(targetName + "Normal", this.Shape.Normal);
            parameter.SetValue(targetName + "Vector", this.Shape.Vector);
            double xRadius = this.Shape.XRadius;
            parameter.SetValue(targetName + "XRadius", xRadius);
            double yRadius = this.Shape.YRadius;
            parameter.SetValue(targetName + "YRadius", yRadius);
        }

        /// <summary>
        /// Set parameter
        /// </summary>
        /// <param name="targetName">Target name</param>
        /// <param name="parameter">Parameter</param>
        public override void SetParameter(string targetName, SettingsProvider parameter) {
            // Fields are updated in place through ref, in the same order and under the same
            // suffixes as GetParameter writes them.
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "Center", ref this.Shape.Center);
            parameter.GetValue(targetName + "Normal", ref this.Shape.Normal);
            parameter.GetValue(targetName + "Vector", ref this.Shape.Vector);
            parameter.GetValue(targetName + "XRadius", ref this.Shape.XRadius);
            parameter.GetValue(targetName + "YRadius", ref this.Shape.YRadius);
        }

        /// <summary>
        /// Get parametric point parameter
        /// </summary>
        /// <param name="targetName">Target name</param>
        /// <param name="parameter">Parameter</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
            // Only the centre is exposed as the parametric point.
            parameter.SetValue(targetName + "Center", this.Shape.Center);
        }

        /// <summary>
        /// Get parametric axis parameter
        /// </summary>
        /// <param name="vectorBaseAxis">Vector base axis</param>
        /// <param name="axis">Axis</param>
        /// <param name="targetName">Target name</param>
        /// <param name="parameter">Parameter</param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) {
            // The requested axis is matched to the nearest of Vector, YVector and Normal. X and Y
            // expose the matching radius, and any other result sets nothing.
            ParameterAxis nearAxis = this.GetNearAxis(axis, vectorBaseAxis, new Math.Point[] { this.Shape.Vector, this.Shape.YVector, this.Shape.Normal });
            switch (nearAxis) {
                case ParameterAxis.X: {
                    double xRadius = this.Shape.XRadius;
                    parameter.SetValue(targetName + "XRadius", xRadius);
                }
                    break;
                case ParameterAxis.Y: {
                    double yRadius = this.Shape.YRadius;
                    parameter.SetValue(targetName + "YRadius", yRadius);
                }
                    break;
            }
        }

        /// <summary>
        /// Get pen color
        /// </summary>
        /// <returns>Pen color</returns>
        public override Int16 GetPenColor() {
            // These accessors and the setters below read or assign the fields directly, with no
            // validation or range checks.
            return PenColor;
        }

        /// <summary>
        /// Get pen width
        /// </summary>
        /// <returns>Pen width</returns>
        public override Int16 GetPenWidth() {
            return PenWidth;
        }

        /// <summary>
        /// Get pen pattern
        /// </summary>
        /// <returns>Pen pattern</returns>
        public override Int16 GetPenPattern() {
            return PenPattern;
        }

        /// <summary>
        /// Get hatch style
        /// </summary>
        /// <returns>Hatch style</returns>
        public override Int16 GetHatchStyle() {
            return HatchStyle;
        }

        /// <summary>
        /// Get hatch pitch
        /// </summary>
        /// <returns>Hatch pitch</returns>
        public override Single GetHatchPitch() {
            return HatchPitch;
        }

        /// <summary>
        /// Get hatch width
        /// </summary>
        /// <returns>Hatch width</returns>
        public override Int16 GetHatchWidth() {
            return HatchWidth;
        }

        /// <summary>
        /// Get cg color
        /// </summary>
        /// <returns>CG color</returns>
        public override UInt32 GetCGColor() {
            return CGColor;
        }

        /// <summary>
        /// Set pen color
        /// </summary>
        /// <param name="penColor">Pen color</param>
        public override void SetPenColor(Int16 penColor) {
            this.PenColor = penColor;
        }

        /// <summary>
        /// Set pen width
        /// </summary>
        /// <param name="penWidth">Pen width</param>
        public override void SetPenWidth(Int16 penWidth) {
            this.PenWidth = penWidth;
        }

        /// <summary>
        /// Set pen pattern
        /// </summary>
        /// <param name="penPattern">Pen pattern</param>
        public override void SetPenPattern(Int16 penPattern) {
            this.PenPattern = penPattern;
        }

        /// <summary>
        /// Set hatch style
        /// </summary>
        /// <param name="hatchStyle">Hatch style</param>
        public override void SetHatchStyle(Int16 hatchStyle) {
            this.HatchStyle = hatchStyle;
        }

        /// <summary>
        /// Set hatch pitch
        /// </summary>
        /// <param name="hatchPitch">Hatch pitch</param>
        public override void SetHatchPitch(float hatchPitch) {
            this.HatchPitch = hatchPitch;
        }

        /// <summary>
        /// Set hatch width
        /// </summary>
        /// <param name="hatchWidth">Hatch width</param>
        public override void SetHatchWidth(Int16 hatchWidth) {
            this.HatchWidth = hatchWidth;
        }

        /// <summary>
        /// Set cg color
        /// </summary>
        /// <param name="cgColor">C G color</param>
        public override void SetCGColor(UInt32 cgColor) {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// Get base point
        /// </summary>
        /// <returns>Base point</returns>
        public override Math.Point GetBasePoint() {
            return this.Shape.Center;
        }

        /// <summary>
        /// Get cross point Xy
        /// </summary>
        /// <param name="s">S</param>
        /// <param name="e">E</param>
        /// <returns>Point array</returns>
        public override PointArray GetCrossPointXY(Math.Point s, Math.Point e) {
            // Crossings come from the full ellipse and are projected onto the s–e line in XY.
            // GC.KeepAlive keeps this instance reachable until the call has returned.
            PointArray pointArray = ValleLia.Math.Line.ProjectXY(s, e, this.Shape.GetCrossPoint(s, e));
            GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Check near
        /// </summary>
        /// <param name="primitive">Primitive</param>
        /// <param name="epsilonPoint">Epsilon point</param>
        /// <param name="epsilonAngle">Epsilon angle</param>
        /// <param name="epsilonSize">Epsilon size</param>
        /// <returns>Boolean</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNear(Primitive primitive, Double epsilonPoint, Double epsilonAngle, Double epsilonSize) {
            // Only another Ellipse can match, and the comparison stops at the first mismatch. It
            // checks the centre by epsilonPoint, the normal and X direction by epsilonAngle, then
            // both radii by epsilonSize; pen, hatch and colour fields are ignored.
            Ellipse cmpEllipse = primitive as Ellipse;
            if (cmpEllipse == null) {
                return (Boolean)false;
            }
            if (!Shape.Center.IsNear(cmpEllipse.Shape.Center, epsilonPoint)) {
                return (Boolean)false;
            }
            if (!Shape.Normal.IsNear(cmpEllipse.Shape.Normal, epsilonAngle)) {
                return (Boolean)false;
            }
            if (!Shape.Vector.IsNear(cmpEllipse.Shape.Vector, epsilonAngle)) {
                return (Boolean)false;
            }
            if (!Calc.IsNearValue(Shape.XRadius, cmpEllipse.Shape.XRadius, epsilonSize)) {
                return (Boolean)false;
            }
            if (!Calc.IsNearValue(Shape.YRadius, cmpEllipse.Shape.YRadius, epsilonSize)) {
                return (Boolean)false;
            }
            return (Boolean)true;
        }

        /// <summary>
        /// Check near
        /// </summary>
        /// <param name="primitive">Primitive</param>
        /// <param name="epsilon">Epsilon</param>
        /// <returns>Boolean</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNear(Primitive primitive, Double epsilon) {
            // One tolerance serves for position, angle and size alike.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }
    }
}
