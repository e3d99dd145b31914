/*
 * A circle primitive that wraps the ValleLia.Math.Circle held in Shape with pen, hatch and CG
 * color attributes, and turns that geometry into what each pipeline needs. For display it emits
 * GDI outline, hatch and fill items. For hidden-line processing it emits hidden lines, a flat fan
 * mesh from CreateMesh and, when the entity has a gap, thin strips along the rim. For shading it
 * hands the untransformed shape to a line item. Explode2D and DeleteRange clip the circle against
 * a range, splitting it into Arc primitives or a closed polyline; Read/Write and
 * GetParameter/SetParameter pair up through shared key suffixes.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Shading;

namespace ValleLia.Primitives {
    /// <summary>
    /// 円のプリミティブ
    /// </summary>
    [Serializable]
    public class Circle : Primitive {
        /// <summary>
        /// 線色
        /// </summary>
        public short PenColor;

        /// <summary>
        /// 線幅
        /// </summary>
        public short PenWidth;

        /// <summary>
        /// 線種
        /// </summary>
        public short PenPattern;
        /// <summary>
        /// ハッチング
        /// </summary>
        public short HatchStyle;

        /// <summary>
        /// ハッチングの間隔
        /// </summary>
        public float HatchPitch;

        /// <summary>
        /// ハッチングの線幅
        /// </summary>
        public short HatchWidth;

        /// <summary>
        /// CGで使用する色情報
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// 円データ
        /// </summary>
        public ValleLia.Math.Circle Shape;

        /// <summary>
        /// 円データからメッシュを生成する
        /// </summary>
        public static ValleLia.Math.Mesh CreateMesh(ValleLia.Math.Circle shape, double gap) {
            // Builds either a flat disc (gap is zero) or a closed slab of thickness 2*gap centered
            // on the circle's plane with its radius grown by gap. The mesh starts empty, so a flat
            // request for a circle whose normal has near-zero Z returns a mesh with no vertices or
            // faces.
            ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
            if (gap == 0.0) {
                if (!ValleLia.Math.Calc.IsNearZero(shape.Normal.Z)) {
                    // The normal is flipped to point toward +Z before Divide, so the perimeter,
                    // and with it the fan faces built below, always comes from a normal with
                    // positive Z.
                    if (shape.Normal.Z < 0.0) {
                        shape.Normal.Reverse();
                    }
                    ValleLia.Math.PointArray points = shape.Divide();
                    for (int i = 0; i < points.Count; i++) {
                        mesh.AddVertex((ValleLia.Math.PointF)points[i]);
                    }
                    // The center is appended after the perimeter, so its index equals
                    // points.Count, which is the value held in a.
                    mesh.AddVertex((ValleLia.Math.PointF)shape.Center);
                    short a = (short)(points.Count);
                    // Each face is a quad made from the center and three consecutive rim points,
                    // stepping two rim points at a time; an index past the end wraps to 0. With 6
                    // rim points the faces are (6,0,1,2), (6,2,3,4) and (6,4,5,0); with 5 the last
                    // one is (5,4,0,0), which repeats vertex 0 and so is a triangle.
                    for (int i = 2; i - 2 < points.Count; i += 2) {
                        short p1 = (short)(i - 2);
                        short p2 = (short)((i - 1 < points.Count) ? i - 1 : 0);
                        short p3 = (short)((i < points.Count) ? i : 0);
                        mesh.AddFace(a, p1, p2, p3);
                    }
                }
            } else {
                // Growing the radius by gap and moving the center back by gap along the normal
                // means that, after the 2*gap extrusion below, the slab spans from -gap to +gap
                // about the original plane.
                shape.Radius += gap;
                shape.Center -= shape.Normal * gap;
                // The division count comes from the enlarged radius; the face loops below index
                // the second ring as i + div, so they treat each ring as holding div points.
                int div = ValleLia.Math.Calc.GetDivideCount(360.0, shape.Radius);
                ValleLia.Math.PointArray p0 = shape.Divide(div);
                for (int i = 0; i < p0.Count; ++i) {
                    mesh.AddVertex((ValleLia.Math.PointF)p0[i]);
                }
                // The second ring is each bottom point offset by 2*gap along the normal, at
                // indices p0.Count to 2*p0.Count-1; the two cap centers follow at 2*p0.Count and
                // 2*p0.Count+1.
                for (int i = 0; i < p0.Count; ++i) {
                    mesh.AddVertex((ValleLia.Math.PointF)(p0[i] + (shape.Normal * gap * 2.0)));
                }
                mesh.AddVertex((ValleLia.Math.PointF)shape.Center);
                mesh.AddVertex((ValleLia.Math.PointF)(shape.Center + (shape.Normal * gap * 2.0)));//p0.Count*2+1
                // Side quads join bottom i, bottom i+1, top i+1 and top i. For i below div-1, s1
                // works out to i+1 and s2 to i+1+div, and the last quad wraps to bottom 0 and top
                // div. With div 4 the faces are (0,1,5,4), (1,2,6,5), (2,3,7,6) and (3,0,4,7).
                for (int i = 0; i < div; ++i) {
                    int s1, s2;
                    if (i == div - 1) {
                        s1 = 0;
                        s2 = -(div - 1) + i + div;
                    }
                    else {
                        s1 = -(div - 1) + i + div;
                        s2 = s1 + div;
                    }
                    mesh.AddFace((short)(i), (short)(s1), (short)(s2), (short)(i + div));
                }
                // The bottom cap is a fan around the bottom center with the same stepping as the
                // flat case, but ordered (p2, p1, center, p3). This is the reverse turn of the top
                // cap's order, so the two caps face opposite ways. With 4 points per ring the
                // bottom faces are (1,0,8,2) and (3,2,8,0).
                short c1 = (short)(p0.Count * 2);
                for (int i = 2; i - 2 < p0.Count; i += 2) {
                    short p1 = (short)(i - 2);
                    short p2 = (short)((i - 1 < p0.Count) ? i - 1 : 0);
                    short p3 = (short)((i < p0.Count) ? i : 0);
                    mesh.AddFace(p2, p1, c1, p3);
                }
                // The top cap is a fan around the raised center over the second ring, wrapping to
                // that ring's first index p0.Count instead of 0. With 4 points per ring the faces
                // are (9,4,5,6) and (9,6,7,4); c2 only sets the loop's starting index.
                c1 = (short)(p0.Count * 2 + 1);
                int c2 = p0.Count;
                for (int i = c2 + 2; i - 2 < p0.Count * 2; i += 2) {
                    short p1 = (short)(i - 2);
                    short p2 = (short)((i - 1 < p0.Count * 2) ? i - 1 : p0.Count);
                    short p3 = (short)((i < p0.Count * 2) ? i : p0.Count);
                    mesh.AddFace(c1, p1, p2, p3);
                }
            }
            return mesh;
        }
        /// <summary>
        /// 円が２次元上にあるかどうかを求める
        /// </summary>
        /// <value>2次元上にあるときは true, それ以外のとき false</value>
        public override bool Is2D { get
            {
                // Every circle reports true here, whatever its normal.
                return true;
            }
        }
        /// <summary>
        /// 複製
        /// </summary>
        public override Primitive Clone() {
            // Clone goes through Copy, so the base attributes and this class's fields are set by
            // one code path.
            Circle p = new Circle();
            p.Copy(this);
            return p;
        }
        /// <summary>
        /// 複製する
        /// </summary>
        public override void Copy(Primitive sourcePrimitive) {
            base.Copy(sourcePrimitive);
            // Copying from a primitive that is not a Circle sets only what base.Copy sets and
            // leaves this class's fields as they were.
            Circle circle = sourcePrimitive as Circle;
            if (circle != null) {
                PenColor = circle.PenColor;
                PenWidth = circle.PenWidth;
                PenPattern = circle.PenPattern;
                HatchStyle = circle.HatchStyle;
                HatchPitch = circle.HatchPitch;
                HatchWidth = circle.HatchWidth;
                CGColor = circle.CGColor;
                Shape = circle.Shape;
            }
        }
        /// <summary>
        /// 読み込む
        /// </summary>
        public override void Read(DictionaryReader reader, string key) {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref PenColor);
            reader.ReadInt16(key + "PenWidth", ref PenWidth);
            reader.ReadInt16(key + "PenPattern", ref PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
            // When ReadUInt32 returns false for CGColor, a color is derived from the pen color
            // instead. If PenColor is a valid index in Application.Colors, that entry's ARGB value
            // is used; otherwise the color is 0. This step needs PenColor to have been read first.
            if (!reader.ReadUInt32(key + "CGColor", ref CGColor)) {
                int i = PenColor;
                if (Application.Colors.IsEnableIndex(i)) {
                    int j = PenColor;
                    CGColor = (uint)(Application.Colors[j].Color.ToArgb());
                } else {
                    CGColor = 0;
                }
            }
            // Geometry is read after the attributes, under the same key suffixes that Write uses.
            reader.ReadVector(key + "Normal", ref Shape.Normal);
            reader.ReadVector(key + "Vector", ref Shape.Vector);
            reader.ReadPoint(key + "Center", ref Shape.Center);
            reader.ReadDouble(key + "Radius", ref Shape.Radius);
        }
        /// <summary>
        /// 書き込む
        /// </summary>
        public override void Write(DictionaryWriter writer, string key) {
            // Every value is stored under key plus a fixed suffix; Read looks up these same names,
            // so both must be given the same key.
            base.Write(writer, key);
            writer.WriteInt16(key + "PenColor", PenColor);
            writer.WriteInt16(key + "PenWidth", PenWidth);
            writer.WriteInt16(key + "PenPattern", PenPattern);
            writer.WriteInt16(key + "HatchStyle", HatchStyle);
            writer.WriteSingle(key + "HatchPitch", HatchPitch);
            writer.WriteInt16(key + "HatchWidth", HatchWidth);
            writer.WriteUInt32(key + "CGColor", CGColor);
            writer.WriteVector(key + "Normal", Shape.Normal);
            writer.WriteVector(key + "Vector", Shape.Vector);
            writer.WritePoint(key + "Center", Shape.Center);
            writer.WriteDouble(key + "Radius", Shape.Radius);
        }
        /// <summary>
        /// データを、 DrawEntity オブジェクトに登録する
        /// </summary>
        /// <param name="drawEntity">登録する DrawEntity オブジェクト</param>
        /// <param name="drawingSurface">描画するサーフェイスを指定する</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
            // Drawing works on a local circle put through the surface's transform matrix and then
            // its scale; with no surface, the shape is used as stored.
            ValleLia.Math.Circle circle = Shape;
            if (drawingSurface != null) {
                ValleLia.Math.Matrix mat = drawingSurface.TransformMatrix;
                circle *= mat;
                circle *= drawingSurface.TransformScale;
            }
            if (!this.NoneShowPart) {
                // The outline is emitted when hidden-line processing has not finished for the
                // entity, when this primitive opts out of hidden lines, or when it is a
                // hidden-shown part.
                if (!drawEntity.FinishedHiddenLine||this.HL_NoneHiddenLine||this.HideShowPart) {
                    GdiItem item = new GdiItem();
                    item.NotSearch = this.NotSearch;
                    item.Hide = this.HideShowPart;
                    item.PenColor = this.PenColor;
                    item.PenWidth = this.PenWidth;
                    item.PenPattern = this.PenPattern;
                    item.AddCircle(circle);
                    drawEntity.AddGdiItem(item);
                    // A HatchStyle of 0 means no hatching. Otherwise the style is looked up
                    // together with the pitch, and a null result adds nothing. Hatch lines always
                    // use pen pattern 1 and a width from GetDrawingHatchPenWidth rather than
                    // PenWidth.
                    if (this.HatchStyle != 0) {
                        ValleLia.Tools.HatchStyle hatch = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                        if (hatch != null) {
                            GdiItem item2 = new GdiItem();
                            item2.NotSearch = this.NotSearch;
                            item2.Hide = this.HideShowPart;
                            item2.PenColor = this.PenColor;
                            item2.PenWidth = (short)GetDrawingHatchPenWidth(hatch,this.HatchWidth);
                            item2.PenPattern = 1;
                            item2.AddHatch(circle, hatch);
                            drawEntity.AddGdiItem(item2);
                        }
                    }
                }
            }
            if (this.ShowPaint) {
                if(!drawEntity.NonePaint) {
                    // Fill is skipped when the transformed normal has near-zero Z, that is, when
                    // the circle is edge-on to the view and covers no area there.
                    if (!ValleLia.Math.Calc.IsNearZero(circle.Normal.Z)) {
                        FillItem item = new FillItem();
                        item.PenColor = this.PenColor;
                        item.Alpha = this.AlphaPaint;
                        item.Always = this.AlwaysPaint;
                        item.AddCircle(circle);
                        drawEntity.AddFillItem(item);
                    }
                }
            }
        }
        /// <summary>
        /// データを、 HiddenEntityItem オブジェクトに登録する
        /// </summary>
        /// <param name="hiddenEntity">登録する HiddenEntity オブジェクト</param>
        /// <param name="drawingSurface">描画するサーフェイスを指定する</param>
        public override void AddHiddenItemsToHiddenEntity(Drawing.HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
            // One HiddenEntityItem collects everything for this circle: visible lines, gap strips
            // and the flat mesh, with cross lines drawn in the circle's own pen.
            ValleLia.Drawing.HiddenEntityItem hiddenEntityItem = new ValleLia.Drawing.HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            hiddenEntityItem.Insulation = this.InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = PenColor;
            hiddenEntityItem.CrossLinePenWidth = PenWidth;
            hiddenEntityItem.CrossLinePenPattern = PenPattern;

            ValleLia.Math.Circle circle = Shape;
            if (drawingSurface != null) {
                ValleLia.Math.Matrix mat = drawingSurface.TransformMatrix;
                circle *= mat;
                circle *= drawingSurface.TransformScale;
            }

            // The flat disc mesh is built from the transformed circle and pruned to its front
            // faces and the vertices they use; an edge-on circle yields an empty mesh. The same
            // mesh object is then added to as many as three lists below.
            ValleLia.Math.Mesh mesh= ValleLia.Primitives.Circle.CreateMesh(circle, 0.0);
            //裏向きの面を削除する。
            mesh.DeleteBackFace();
            //不要な頂点を削除する。
            mesh.PurgeVertex();

            if (!this.NoneShowPart) {
                if (!this.HideShowPart) {
                    if (!this.HL_NoneHiddenLine) {
                        if (!hiddenEntity.FinishedHiddenLine) {
                            // Hidden-line outlines are produced only while hidden-line processing
                            // for the entity is unfinished, the part is shown and not hidden, and
                            // it has not opted out.
                            HiddenLine item1 = new HiddenLine();
                            item1.PenColor = PenColor;
                            item1.PenWidth = PenWidth;
                            item1.PenPattern = PenPattern;
                            item1.AddCircle(circle);
                            hiddenEntityItem.HiddenLines.Add(item1);
                            if (this.HatchStyle != 0) {
                                ValleLia.Tools.HatchStyle hatch = Application.HatchStyles.GetHatchStyle(this.HatchStyle, this.HatchPitch);
                                if (hatch != null) {
                                    ValleLia.Drawing.HiddenLine item2 = new ValleLia.Drawing.HiddenLine();
                                    item2.PenColor = PenColor;
                                    item2.PenWidth = (short)GetDrawingHatchPenWidth(hatch,this.HatchWidth);
                                    item2.PenPattern = 1;
                                    item2.AddHatch(circle, hatch);
                                    hiddenEntityItem.HiddenLines.Add(item2);
                                }
                            }
                        }
                    }
                }
            }
            // Gap strips: the rim is divided, and each consecutive pair of points is handed to
            // Line.GetGapRange, which fills the four-point buffer p. When it returns true, those
            // four points become one face. The buffer is reused for every pair, and the mesh is
            // added to the list even when no strip was made.
            if (!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh) {
                if (hiddenEntity.Gap > 0.0f) {
                    ValleLia.Math.PointF[] p = new ValleLia.Math.PointF[4];
                    ValleLia.Math.Mesh gapHideMesh = new ValleLia.Math.Mesh();
                    ValleLia.Math.PointArray points=circle.Divide();
                    // The loop covers the pairs (0,1) through (Count-2, Count-1), with no pair
                    // joining the last point back to the first.
                    for (int i = 0; i < points.Count -1; i++) {
                        ValleLia.Math.PointF po=(ValleLia.Math.PointF)points[i+1];
                        if(ValleLia.Primitives.Line.GetGapRange((ValleLia.Math.PointF)points[i],po,hiddenEntity.Gap, p)) {
                            gapHideMesh.AddVertexAndFace(p);
                        }
                    }
                    hiddenEntityItem.GapHideMeshes.Add(gapHideMesh);
                }
            }
            // Each HL_None flag keeps the mesh out of one list on its own, independently of the
            // others.
            if (!this.HL_NoneCrossLineMesh) {
                hiddenEntityItem.CrossLineMeshes.Add(mesh);
            }
            if (!this.HL_NoneHideMeshInEntity) {
                hiddenEntityItem.HideMeshesInEntity.Add(mesh);
            }
            if(!this.HL_NoneCrossLineMeshInEntity) {
                hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
            }
            hiddenEntity.Add(hiddenEntityItem);
        }
        /// <summary>
        /// データを、 ShadingEntity オブジェクトに登録する
        /// </summary>
        /// <param name="shadingEntity">登録する ShadingEntity オブジェクト</param>
        /// <param name="createSettings">シェーディングの作成設定</param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
            // Shading uses the untransformed Shape and CGColor, not PenColor; parts that are not
            // shown or are hidden add nothing.
            if (!this.NoneShowPart) {
                if (!this.HideShowPart) {
                    ShadingLineItem shadingItem = new ShadingLineItem();
                    shadingItem.Color = CGColor;
                    shadingItem.AlphaType = this.ShadingAlphaType;
                    shadingItem.AddPrimitive(Shape);
                    shadingEntity.Add(shadingItem);
                }
            }
        }
        /// <summary>
        /// 指定した範囲に、線分を分解する。
        /// BLOCKオブジェクトで使用する。
        /// </summary>
        /// <param name="explode2DSettings">分解の設定</param>
        /// <param name="envelopeData">領域上で描画する時、描画の設定(null 指定可)</param>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
            // The bounding-box test settles Inner and outside results directly. Only a Cross
            // result is re-tested against the actual circle, which can still land wholly inside or
            // outside the range.
            ValleLia.Math.Box boundingBox = this.GetBoundingBox();
            ValleLia.Math.Rectangle.ContainsRes contains = explode2DSettings.Range.Contains3D(boundingBox);
            if (contains == ValleLia.Math.Rectangle.ContainsRes.Cross) {
                contains = explode2DSettings.Range.Intersect3D(Shape,  null);
            }
            PrimitiveList result = new PrimitiveList();
            if (contains == ValleLia.Math.Rectangle.ContainsRes.Inner) {
                if (!explode2DSettings.PaintOnly) {
                    if (!NoneShowPart) {
                        if (!HideShowPart) {
                            if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
                                // When IsNearXY holds for the normal, a clone is kept with
                                // ShowPaint off, so paint comes only from the paint block below.
                                // Otherwise the circle is replaced by a closed polyline through
                                // its divided points.
                                if (Shape.Normal.IsNearXY()) {
                                    Primitive p = Clone();
                                    p.ShowPaint = false;
                                    result.Add(p);
                                }
                                else {
                                    Polyline polyline = new Polyline();
                                    polyline.PenColor = PenColor;
                                    polyline.PenWidth = PenWidth;
                                    polyline.PenPattern = PenPattern;
                                    polyline.Points.Add(Shape.Divide());
                                    polyline.Closed = true;
                                    result.Add(polyline);
                                }
                                if (HatchStyle != 0) {
                                    ValleLia.Tools.HatchStyle hatch = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
                                    if (hatch != null) {
                                        PrimitiveCreator creator = new PrimitiveCreator();
                                        creator.PenColor = PenColor;
                                        creator.PenWidth = (short)GetDrawingHatchPenWidth(hatch,HatchWidth);
                                        creator.PenPattern = 1;
                                        creator.AddHatch(Shape, hatch);
                                        foreach (Primitive p in creator.List) {
                                            result.Add(p);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Paint is produced when ShowPaint is set, the settings allow paint or AlwaysPaint
                // forces it, and PaintOnly and AlwaysPaint are not both set. For example,
                // NonePaint true, AlwaysPaint true and PaintOnly false gives paint; PaintOnly true
                // with AlwaysPaint true gives none.
                if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint)) {
                    // In this case the result holds this instance itself rather than a clone, so
                    // later changes to that entry change this circle.
                    if (AlwaysPaint && this.Paint == ValleLia.Drawing.PaintFlags.Self && Shape.Normal.IsNearXY()) {
                        result.Add(this);
                    }
                    else {
                        PrimitiveCreator creator = new PrimitiveCreator();
                        creator.PenColor = PenColor;
                        creator.AlphaPaint = AlphaPaint;
                        creator.AlwaysPaint = AlwaysPaint;
                        creator.AddPaint(Shape);
                        result.AddRange(creator.List);
                    }
                }
            }
            else if (contains == ValleLia.Math.Rectangle.ContainsRes.Cross) {
                if (!NoneShowPart && !HideShowPart) {
                    if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine) {
                        // A crossing circle is rebuilt as an Arc primitive with the same geometry,
                        // sweeping 0 to 360 degrees, and Arc.Explode2D does the clipping. Hatch
                        // and paint primitives are likewise exploded one by one against the same
                        // settings.
                        Arc circle = new Arc();
                        circle.PenColor = PenColor;
                        circle.PenWidth = PenWidth;
                        circle.PenPattern = PenPattern;
                        circle.Shape.Center = Shape.Center;
                        circle.Shape.Radius = Shape.Radius;
                        circle.Shape.Normal = Shape.Normal;
                        circle.Shape.Vector = Shape.Vector;
                        circle.Shape.StartAngle = 0.0;
                        circle.Shape.SweepAngle = 360.0;
                        circle.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                        result.AddRange(circle.Explode2D(explode2DSettings, null));
                        if (HatchStyle != 0) {
                            ValleLia.Tools.HatchStyle hatch = Application.HatchStyles.GetHatchStyle(HatchStyle, HatchPitch);
                            if (hatch != null) {
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = PenColor;
                                creator.PenWidth = (short)GetDrawingHatchPenWidth(hatch,HatchWidth);
                                creator.PenPattern = 1;
                                creator.AddHatch(Shape, hatch);
                                foreach (Primitive p in creator.List) {
                                    p.HL_NoneHiddenLine=this.HL_NoneHiddenLine;
                                    result.AddRange(p.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
                if (!explode2DSettings.NonePaint||AlwaysPaint) {
                    if (ShowPaint) {
                        PrimitiveCreator creator = new PrimitiveCreator();
                        creator.PenColor = PenColor;
                        creator.AlphaPaint = AlphaPaint;
                        creator.AlwaysPaint = AlwaysPaint;
                        creator.AddPaint(Shape);
                        foreach (Primitive p in creator.List) {
                            result.AddRange(p.Explode2D(explode2DSettings, null));
                        }
                    }
                }
            }
            // A circle that is neither Inner nor Cross returns an empty list.
            return result;
        }
        /// <summary>
        /// 指定した範囲で、分解する線分を切り出す
        /// </summary>
        public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, ValleLia.Math.PointArray cuttingPoints) {
            // Cutting is DeleteRange with inside set to true, using the cutting points as the
            // range polygon.
            return this.DeleteRange(cuttingPoints, true);
        }
        /// <summary>
        /// 指定した範囲のプリミティブを削除する
        /// </summary>
        public override PrimitiveList DeleteRange(ValleLia.Math.PointArray rangePoints, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool inside) {
            // Each polygon edge, including the closing edge from the last point back to the first,
            // is intersected with the circle in XY. A crossing is kept only when its projection
            // parameter t along that edge lies in [0, 1], that is, on the segment itself.
            ValleLia.Math.PointArray p1 = new ValleLia.Math.PointArray();
            for (int i = 0; i < rangePoints.Count; ++i) {
                int j = i + 1;
                if (j == rangePoints.Count) {
                    j = 0;
                }
                ValleLia.Math.Point start = rangePoints[i];
                ValleLia.Math.Point end = rangePoints[j];
                foreach (ValleLia.Math.Point p in this.Shape.GetCrossPointXY(start, end)) {
                    end = rangePoints[j];
                    double t = ValleLia.Math.Line.GetProjectInterpolaterXY(rangePoints[i], end, p);
                    if (t >= 0.0 && t <= 1.0) {
                        p1.Add(p);
                    }
                }
            }
            PrimitiveList list = new PrimitiveList();
            // With no crossing points, one rim point (center plus Vector times Radius) decides for
            // the whole circle. A test point flagged Cross is kept; otherwise, with inside true it
            // is kept when flagged Inner, and with inside false when flagged OutOver.
            if (p1.Count == 0) {
                ValleLia.Math.Point offset = Shape.Vector * Shape.Radius;
                ValleLia.Math.Point edgePoint = Shape.Center + offset;
                ValleLia.Math.SpatialResult result = rangePoints.SpatialXY(edgePoint);
                bool remain = true;
                if ((result & ValleLia.Math.SpatialResult.Cross)== 0) {
                    if (inside) {
                        remain = (result & ValleLia.Math.SpatialResult.Inner) != 0;
                    }
                    else {
                        remain = (result & ValleLia.Math.SpatialResult.OutOver) != 0;
                    }
                }
                if (remain) {
                    list.Add(this.Clone());
                }
            }
            else {
                // Crossing angles are normalized to 0–360 and sorted. Consecutive angles bound one
                // arc, and the last arc wraps around by adding 360. With crossings at 30 and 150,
                // the arcs are 30–150 (tested at 90) and 150–390 (tested at 270). A single
                // crossing gives one arc with a full 360 sweep. A crossing found twice at a shared
                // polygon vertex gives two equal angles and a zero-sweep arc between them.
                System.Collections.Generic.List<double> angles = new System.Collections.Generic.List<double>();
                foreach (ValleLia.Math.Point crossPoint in p1) {
                    angles.Add(ValleLia.Math.Angle.Revise360(Shape.GetAngle(crossPoint)));
                }
                angles.Sort();
                for (int k = 0; k < angles.Count; k++) {
                    int next = k + 1;
                    if (k + 1 == angles.Count) {
                        next = 0;
                    }
                    double startAngle = angles[k];
                    double endAngle = angles[next];
                    if (k == angles.Count - 1) {
                        endAngle += 360.0;
                    }
                    // The arc's midpoint stands for the whole arc, since no crossing lies between
                    // its ends; it is judged by the same Cross/Inner/OutOver rule used above.
                    ValleLia.Math.Point point = this.Shape.GetPointInCircumference((endAngle + startAngle) * 0.5);
                    ValleLia.Math.SpatialResult spatialResult = rangePoints.SpatialXY(point);
                    bool remain = true;
                    if ((spatialResult & ValleLia.Math.SpatialResult.Cross)==0) {
                        if (!inside) {
                            remain = (spatialResult & ValleLia.Math.SpatialResult.OutOver) != 0;
                        }
                        else {
                            remain = (spatialResult & ValleLia.Math.SpatialResult.Inner) != 0;
                        }
                    }
                    if (!remain) {
                        continue;
                    }
                    // Kept pieces become Arc primitives carrying the circle's geometry, pen
                    // attributes and CGColor; the hatch and paint settings are not carried over.
                    ValleLia.Math.Arc circle = default(ValleLia.Math.Arc);
                    circle.Center = this.Shape.Center;
                    circle.Vector = this.Shape.Vector;
                    circle.Normal = this.Shape.Normal;
                    circle.Radius = this.Shape.Radius;
                    circle.StartAngle = startAngle;
                    circle.SweepAngle = endAngle - startAngle;
                    ValleLia.Primitives.Arc circle2 = new ValleLia.Primitives.Arc();
                    circle2.Shape = circle;
                    circle2.PenColor = this.PenColor;
                    circle2.PenWidth = this.PenWidth;
                    circle2.PenPattern = this.PenPattern;
                    circle2.CGColor = this.CGColor;
                    list.Add(circle2);
                }
            }
            return list;
        }
        /// <summary>
        /// 線分や、面の端点を、検索点リストに登録する
        /// </summary>
        public override void AddSearchPoints(ValleLia.Drawing.SearchPoints searchPoints, ValleLia.Drawing.IDrawingSurface drawingSurface) {
            // Snap points are the center, the four get_Edge points and the four points 45 degrees
            // further round from each, nine in all, plus the circle itself registered as a line.
            searchPoints.AddPrimitivePoint(Shape.Center, drawingSurface);
            for (int i = 0; i < 4; ++i) {
                ValleLia.Math.Point p1 = Shape.get_Edge(i);
                searchPoints.AddPrimitivePoint(p1, drawingSurface);
            }
            for (int i = 0; i < 4; ++i) {
                ValleLia.Math.Point p2 = Shape.get_Edge(i);
                ValleLia.Math.Point p3 = Shape.GetPointInCircumference(Shape.GetAngle(p2) + 45.0);
                searchPoints.AddPrimitivePoint(p3, drawingSurface);
            }
            searchPoints.AddPrimitiveLine(Shape,drawingSurface);
        }
        /// <summary>
        /// 移動します
        /// </summary>
        /// <param name="vector">移動ベクトル</param>
        public override void Move(ValleLia.Math.Point vector) {
            Shape.Move(vector);
        }
        /// <summary>
        /// 回転します
        /// </summary>
        /// <param name="mat">回転行列</param>
        public override void Rotate(ValleLia.Math.Matrix mat) {
            Shape.Rotate(mat);
        }
        /// <summary>
        /// 拡大縮小します
        /// </summary>
        /// <param name="scaleX">X方向の拡大率</param>
        /// <param name="scaleY">Y方向の拡大率</param>
        /// <param name="scaleZ">Z方向の拡大率</param>
        public override void Scale(double scaleX, double scaleY, double scaleZ) {
            // Only the center takes all three factors. The radius is scaled by the factor of
            // whichever axis Vector lies along (an absolute component near 1), checked X, then Y,
            // then Z. A Vector that lies along no axis leaves the radius unchanged, and the normal
            // is never touched. With Vector (0,-1,0), radius 5 and scaleY 2, the radius becomes
            // 10.
            Shape.Center.Scale(scaleX, scaleY, scaleZ);
            if (ValleLia.Math.Calc.IsNearValue(System.Math.Abs(Shape.Vector.X), 1.0)) {
                Shape.Radius = Shape.Radius * scaleX;
            }
            else if (ValleLia.Math.Calc.IsNearValue(System.Math.Abs(Shape.Vector.Y), 1.0)) {
                Shape.Radius = Shape.Radius * scaleY;
            }
            else if (ValleLia.Math.Calc.IsNearValue(System.Math.Abs(Shape.Vector.Z), 1.0)) {
                Shape.Radius = Shape.Radius * scaleZ;
            }
        }
        /// <summary>
        /// 原点を中心に拡大縮小します
        /// </summary>
        /// <param name="scale">拡大率</param>
        public override void Scale(double scale) {
            Shape.Scale(scale);
        }
        /// <summary>
        /// 指定した向きに反転する
        /// </summary>
        /// <param name="x">X方向を逆向きにする場合 true, それ以外は false</param>
        /// <param name="y">Y方向を逆向きにする場合 true, それ以外は false</param>
        /// <param name="z">Z方向を逆向きにする場合 true, それ以外は false</param>
        public override void Reverse([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool x, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool y, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool z) {
            Shape.Reverse(x, y, z);
        }
        /// <summary>
        /// 境界ボックスを求める
        /// </summary>
        public override ValleLia.Math.Box GetBoundingBox() {
            ValleLia.Math.Box result = new ValleLia.Math.Box();
            // The box is a square of side 2*Radius with zero depth, oriented by the circle's
            // Normal and Vector rather than aligned to the world axes.
            double val = Shape.Radius * 2.0;
            result.Width = val;
            result.Height = val;
            result.Depth = 0.0;
            result.Center = Shape.Center;
            result.Normal = Shape.Normal;
            result.Vector = Shape.Vector;
            return result;
        }
        /// <summary>
        /// 変更用のパラメータを設定する
        /// </summary>
        public override void GetParameter(string targetName, ValleLia.Tools.SettingsProvider parameter) {
            // The keys here match those read back in SetParameter; the order of calls does not
            // matter, because each value is found by its name.
            parameter.SetValue<short>(targetName + "PenColor", PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", CGColor);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", Shape.Center);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Normal", Shape.Normal);
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Vector", Shape.Vector);
            parameter.SetValue<double>(targetName + "Radius", Shape.Radius);
        }
        /// <summary>
        /// 変更用のパラメータを取得する
        /// </summary>
        public override void SetParameter(string targetName, ValleLia.Tools.SettingsProvider parameter) {
            parameter.GetValue(targetName + "PenColor", ref PenColor);
            parameter.GetValue(targetName + "PenWidth", ref PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref PenPattern);
            parameter.GetValue(targetName + "CGColor", ref CGColor);
            parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
            parameter.GetValue(targetName + "Center", ref Shape.Center);
            parameter.GetValue(targetName + "Normal", ref Shape.Normal);
            parameter.GetValue(targetName + "Vector", ref Shape.Vector);
            parameter.GetValue(targetName + "Radius", ref Shape.Radius);
        }
        /// <summary>
        /// 基準点の拡大・縮小・回転変更用のパラメータを設定する
        /// </summary>
        public override void GetParametricPointParameter(string targetName, ValleLia.Tools.SettingsProvider parameter) {
            // Only the center is offered for base-point edits.
            parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", Shape.Center);
        }
        /// <summary>
        /// X、Y、Zの各軸の拡大・縮小・回転変更用のパラメータを設定する
        /// </summary>
        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, ValleLia.Tools.SettingsProvider parameter) {
            // The circle's local axes (Vector, YVector and Normal) are matched against the
            // requested axis. The radius is offered only when GetNearAxis reports XY, the in-plane
            // pair.
            ValleLia.Math.Point[] axis2 = new ValleLia.Math.Point[3]
            {
                Shape.Vector,
                Shape.YVector,
                Shape.Normal
            };
            if (GetNearAxis(axis, vectorBaseAxis, axis2) == Primitive.ParameterAxis.XY) {
                parameter.SetValue<double>(targetName + "Radius", Shape.Radius);
            }
        }
        /// <summary>
        /// 線色を取得する
        /// </summary>
        public override short GetPenColor() {
            return PenColor;
        }
        /// <summary>
        /// 線幅を取得する
        /// </summary>
        public override short GetPenWidth() {
            return PenWidth;
        }
        /// <summary>
        /// 線種を取得する
        /// </summary>
        public override short GetPenPattern() {
            return PenPattern;
        }
        /// <summary>
        /// 塗りのハッチングスタイルを取得する
        /// </summary>
        public override short GetHatchStyle() {
            return HatchStyle;
        }
        /// <summary>
        /// 塗りのハッチング間隔を取得する
        /// </summary>
        public override float GetHatchPitch() {
            return HatchPitch;
        }
        /// <summary>
        /// 塗りのハッチングの線幅を取得する
        /// </summary>
        public override short GetHatchWidth() {
            return HatchWidth;
        }
        /// <summary>
        /// CGの描画で使用する色情報を取得する
        /// </summary>
        public override uint GetCGColor() {
            // The value returned may have been derived from PenColor by Read rather than stored
            // explicitly.
            return CGColor;
        }
        /// <summary>
        /// 線色を設定する
        /// </summary>
        public override void SetPenColor(short penColor) {
            PenColor = penColor;
        }
        /// <summary>
        /// 線幅を設定する
        /// </summary>
        public override void SetPenWidth(short penWidth) {
            PenWidth = penWidth;
        }
        /// <summary>
        /// 線種を設定する
        /// </summary>
        public override void SetPenPattern(short penPattern) {
            PenPattern = penPattern;
        }
        /// <summary>
        /// 塗りのハッチングスタイルを設定する
        /// </summary>
        public override void SetHatchStyle(short hatchStyle) {
            HatchStyle = hatchStyle;
        }
        /// <summary>
        /// 塗りのハッチング間隔を設定する
        /// </summary>
        public override void SetHatchPitch(float hatchPitch) {
            HatchPitch = hatchPitch;
        }
        /// <summary>
        /// 塗りのハッチングの線幅を設定する
        /// </summary>
        public override void SetHatchWidth(short hatchWidth) {
            HatchWidth = hatchWidth;
        }
        /// <summary>
        /// 色情報を設定する
        /// </summary>
        public override void SetCGColor(uint cgColor) {
            CGColor = cgColor;
        }
        /// <summary>
        /// 点要素のときの基本位置を求める
        /// </summary>
        public override ValleLia.Math.Point GetBasePoint() {
            // The center serves as the circle's base point.
            return this.Shape.Center;
        }
        /// <summary>
        /// 線分と円のベクトルXYの交点を求める
        /// </summary>
        public override ValleLia.Math.PointArray GetCrossPointXY(ValleLia.Math.Point s, ValleLia.Math.Point e) {
            // The circle's intersections with s–e are projected by Line.ProjectXY before being
            // returned; GC.KeepAlive keeps this object reachable until that call has completed.
            ValleLia.Math.PointArray a = ValleLia.Math.Line.ProjectXY(s, e, this.Shape.GetCrossPoint(s, e));
            System.GC.KeepAlive(this);
            return a;
        }
        /// <summary>
        /// プリミティブがどれくらい近いかを求める
        /// （primitive はnull以外）
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize) {
            // Only another Circle can match. Center, normal direction and radius are checked
            // against separate tolerances, and the pen, hatch and color attributes are ignored.
            Circle circle = primitive as Circle;
            if (circle == null) {
                return false;
            }
            if(!Shape.Center.IsNear(circle.Shape.Center, epsilonPoint)) {
                return false;
            }
            // The normals are compared with IsParallel using the angle tolerance.
            if (!ValleLia.Math.Point.IsParallel(Shape.Normal, circle.Shape.Normal, epsilonAngle)) {
                return false;
            }
            if (!ValleLia.Math.Calc.IsNearValue(Shape.Radius, circle.Shape.Radius, epsilonSize)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// プリミティブがどれくらい近いかを求める
        /// （primitive はnull以外）
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool IsNear(Primitive primitive, double epsilon) {
            // A single tolerance is used for position, angle and size alike.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }
    }
}
