/*
 * Stores a set of four-cornered faces as four parallel corner lists plus one byte of edge-hiding
 * flags per face, and turns them into screen drawing, hidden-line, shading, mesh and snap-search
 * data. Add, RemoveAt, Clear, Copy and Read each change all five lists together, so index i names
 * the same face in every list, and Count is read from the flag list. The drawing and hidden-line
 * methods first map the corners through the drawing surface's matrix and scale. They then decode
 * each face's flag bits to choose which edges become visible lines and which become hidden ones.
 * Single faces are exposed as new Face objects that GetFacePrimitive builds on demand, and the
 * explode, search and comparison code works through them.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;

namespace ValleLia.Primitives
{
    /// <summary>
    /// 面の集合
    /// </summary>
    [Serializable]
    public class Faces : Primitive
    {
        /// <summary>
        /// One byte per face: bit 0x01 marks edge Point0-Point1 as hidden, 0x02 edge Point1-Point2,
        /// 0x04 edge Point2-Point3 and 0x08 edge Point3-Point0. A value of 15 hides all four edges
        /// and 0 hides none. Count reports the length of this list, so it has to stay as long as
        /// the four corner lists.
        /// </summary>
        List<byte> hideLines;       // 隠れ線補助情報
        /// <summary>
        /// Pen color number for outlines, hidden edges and hatch lines, and also the color of the
        /// screen fill.
        /// </summary>
        public short PenColor;      // 表示線色番号
        public short PenWidth;      // 表示線色幅
        public short PenPattern;    // 表示線色パターン

        /// <summary>
        /// A style of 0 means no hatch, so both drawing paths skip hatching. A nonzero style is
        /// looked up together with HatchPitch in Application.HatchStyles.
        /// </summary>
        public short HatchStyle;    // ハッチスタイル
        public float HatchPitch;    // ハッチピッチ
        public short HatchWidth;    // ハッチペン幅

        /// <summary>
        /// Color given to shading items; the screen fill uses PenColor instead.
        /// </summary>
        public uint CGColor;        // シェーディング色

        /// <summary>
        /// Entry i of pointArray0 to pointArray3 holds corners 0 to 3 of face i. Their order
        /// defines the face's four edges and its winding. Reverse swaps the pointArray1 and
        /// pointArray3 references rather than their contents.
        /// </summary>
        private PointArray pointArray0;
        private PointArray pointArray1;
        private PointArray pointArray2;
        private PointArray pointArray3;

        /// <summary>基準点</summary>
        public Math.Point BasePoint
        {
            get
            {
                // With no faces the default Math.Point is returned. Otherwise the result is the
                // base point of face 0, read through a Face built for this call.
                Math.Point basePoint = new Math.Point();

                if (0 < Count)
                    basePoint = this.GetFacePrimitive(0).BasePoint;

                GC.KeepAlive(this);
                return basePoint;
            }
        }

        /// <summary>２Ｄ／３Ｄ判定</summary>
        public override bool Is2D { get => false; }

        /// <summary>要素数</summary>
        public int Count
        {
            get
            {
                // The face count comes from the flag list. The corner lists have the same length
                // because every method here that adds or removes faces changes all five lists
                // together.
                int count = this.hideLines.Count;

                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>メッシュ生成</summary>
        /// <param name="divideSetting">分割設定</param>
        /// <returns>メッシュ</returns>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            // Builds the mesh from the stored, untransformed corners with a joint gap of 0, so
            // each face gets only its triangles and no joint strips.
            Math.Mesh mesh = CreateMesh(this.pointArray0, this.pointArray1, this.pointArray2, this.pointArray3, 0.0);

            GC.KeepAlive(this);
            return mesh;
        }

        /// <summary>メッシュ生成</summary>
        /// <param name="gap">目地間隔</param>
        public Math.Mesh CreateMesh(double gap)
        {
            // Same as the override above, but passes gap through, so with a nonzero value each
            // edge may also get a joint strip.
            Math.Mesh mesh = CreateMesh(this.pointArray0, this.pointArray1, this.pointArray2, this.pointArray3, gap);

            GC.KeepAlive(this);
            return mesh;
        }

        /// <summary>メッシュ生成</summary>
        /// <param name="points0">頂点0リスト</param>
        /// <param name="points1">頂点1リスト</param>
        /// <param name="points2">頂点2リスト</param>
        /// <param name="points3">頂点3リスト</param>
        /// <param name="gap">目地間隔</param>
        /// <returns>メッシュ</returns>
        public static Math.Mesh CreateMesh(PointArray points0, PointArray points1, PointArray points2, PointArray points3, double gap)
        {
            // All four lists are indexed up to the count of points0, so the other three must hold
            // at least as many entries. An empty points0 gives an empty mesh.
            Math.Mesh mesh = new Math.Mesh();

            for (int p = 0; p < points0.Count; p++)
            {
                int n;

                // 面追加
                Math.Point point0 = points0[p];
                Math.Point point1 = points1[p];
                Math.Point point2 = points2[p];
                Math.Point point3 = points3[p];
                // The base index is read from the current vertex count instead of being computed
                // as p * 4. This is because joint strips added for earlier faces also append
                // vertices. Without a gap face 1 starts at vertex 4; with strips it starts later.
                int n2 = mesh.Vertexs.Count;
                mesh.AddVertex((PointF)point0);
                mesh.AddVertex((PointF)point1);
                mesh.AddVertex((PointF)point2);
                mesh.AddVertex((PointF)point3);
                // n3 holds the index of point2 and n, set below, holds that of point3. For a face
                // whose vertices start at 0, the four faces are (0,1,2,2), (2,3,0,0), (2,1,0,0)
                // and (0,3,2,2). These are two triangles written as quads by repeating the last
                // index, then the same two triangles with reversed winding, so the face is present
                // from both sides. The indices are passed to AddFace as short values.
                int n3 = n2 + 2;
                int n1 = n2 + 1;
                short n0 = (short)n2;
                mesh.AddFace(n0, (short)n1, (short)n3, (short)n3);
                n = n2 + 3;
                mesh.AddFace((short)n3, (short)n, n0, n0);
                mesh.AddFace((short)n3, (short)n1, n0, n0);
                mesh.AddFace(n0, (short)n, (short)n3, (short)n3);

                // 目地追加
                if (gap != 0.0)
                {
                    // One four-point buffer is reused for all four edges, handled in the order
                    // 0-1, 1-2, 2-3, 3-0. Line.GetGapRange fills the buffer from the edge and the
                    // gap, converted to float, and the buffer is passed to AddVertexAndFace only
                    // when GetGapRange returns true.
                    PointF[] gapRange = new PointF[4];


                    if (Line.GetGapRange(((PointF)point0), (PointF)point1, (float)gap, gapRange))
                        mesh.AddVertexAndFace(gapRange);

                    if (Line.GetGapRange((PointF)point1, (PointF)point2, (float)gap, gapRange))
                        mesh.AddVertexAndFace(gapRange);

                    if (Line.GetGapRange((PointF)point2, (PointF)point3, (float)gap, gapRange))
                        mesh.AddVertexAndFace(gapRange);

                    if (Line.GetGapRange((PointF)point3, (PointF)point0, (float)gap, gapRange))
                        mesh.AddVertexAndFace(gapRange);
                }
            }

            return mesh;
        }

        /// <summary>複製図形生成</summary>
        /// <returns>複製図形</returns>
        public override Primitive Clone()
        {
            // The clone is a new Faces filled through Copy, so its lists receive the source's
            // entries instead of being the source's list objects.
            Faces primitive = new Faces();

            primitive.Copy(this);
            return primitive;
        }

        /// <summary>複写</summary>
        /// <param name="sourcePrimitive">複写元図形</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // The base part is copied from any primitive. The Faces-specific state below is copied
            // only when the source is itself a Faces; otherwise it keeps its current values.
            base.Copy(sourcePrimitive);

            Faces primitive = sourcePrimitive as Faces;

            if (primitive != null)
            {
                PenColor = primitive.PenColor;
                PenWidth = primitive.PenWidth;
                PenPattern = primitive.PenPattern;
                HatchStyle = primitive.HatchStyle;
                HatchPitch = primitive.HatchPitch;
                HatchWidth = primitive.HatchWidth;

                CGColor = primitive.CGColor;

                // Each list is cleared and refilled instead of being reassigned, so this object
                // keeps its own list instances. Adding or removing faces on the source later does
                // not change this object.
                this.pointArray0.Clear();
                this.pointArray0.Add(primitive.pointArray0);
                this.pointArray1.Clear();
                this.pointArray1.Add(primitive.pointArray1);
                this.pointArray2.Clear();
                this.pointArray2.Add(primitive.pointArray2);
                this.pointArray3.Clear();
                this.pointArray3.Add(primitive.pointArray3);

                this.hideLines.Clear();
                this.hideLines.AddRange(primitive.hideLines);
            }

            GC.KeepAlive(this);
        }

        /// <summary>インポート</summary>
        /// <param name="reader">入力辞書</param>
        /// <param name="key">エントリキー</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Keys are the entry key followed by a name. For example, key "A" reads "APenColor"
            // and "ACount". The per-face entries use "Pt0." to "Pt3." and "HideLine." followed by
            // the face index, which matches the keys Write produces.
            base.Read(reader, key);

            reader.ReadInt16(key + nameof(PenColor), ref PenColor);
            reader.ReadInt16(key + nameof(PenWidth), ref PenWidth);
            reader.ReadInt16(key + nameof(PenPattern), ref PenPattern);
            reader.ReadInt16(key + nameof(HatchStyle), ref HatchStyle);
            reader.ReadSingle(key + nameof(HatchPitch), ref HatchPitch);
            reader.ReadInt16(key + nameof(HatchWidth), ref HatchWidth);

            reader.ReadUInt32(key + nameof(CGColor), ref CGColor);

            // All five lists are emptied first, so reading replaces the faces instead of appending
            // to them. A count of 0 leaves the object with no faces.
            this.pointArray0.Clear();
            this.pointArray1.Clear();
            this.pointArray2.Clear();
            this.pointArray3.Clear();
            this.hideLines.Clear();

            int count = 0;
            reader.ReadInt32(key + nameof(Count), ref count);

            Math.Point point = new Math.Point();
            byte hideLine = 0;

            // Each pass appends one entry to every corner list and to the flag list, which keeps
            // all five lists the same length.
            for (int n = 0; n < count; n++)
            {
                reader.ReadPoint(key + "Pt0." + n, ref point);
                this.pointArray0.Add(point);
                reader.ReadPoint(key + "Pt1." + n, ref point);
                this.pointArray1.Add(point);
                reader.ReadPoint(key + "Pt2." + n, ref point);
                this.pointArray2.Add(point);
                reader.ReadPoint(key + "Pt3." + n, ref point);
                this.pointArray3.Add(point);

                reader.ReadByte(key + "HideLine." + n, ref hideLine);
                this.hideLines.Add(hideLine);
            }

            GC.KeepAlive(this);
        }

        /// <summary>エクスポート</summary>
        /// <param name="writer">出力辞書</param>
        /// <param name="key">エントリキー</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            writer.WriteInt16(key + nameof(PenColor), PenColor);
            writer.WriteInt16(key + nameof(PenWidth), PenWidth);
            writer.WriteInt16(key + nameof(PenPattern), PenPattern);
            writer.WriteInt16(key + nameof(HatchStyle), HatchStyle);
            writer.WriteSingle(key + nameof(HatchPitch), HatchPitch);
            writer.WriteInt16(key + nameof(HatchWidth), HatchWidth);

            writer.WriteUInt32(key + nameof(CGColor), CGColor);

            // The count written is the length of pointArray0. For two faces and key "A", the
            // entries after "ACount" run "APt0.0" through "APt3.0", then "AHideLine.0", and then
            // the same five entries for index 1.
            writer.WriteInt32(key + nameof(Count), this.pointArray0.Count);
            for (int n = 0; n < this.pointArray0.Count; n++)
            {
                Math.Point point = this.pointArray0[n];
                writer.WritePoint(key + "Pt0." + n, point);
                point = this.pointArray1[n];
                writer.WritePoint(key + "Pt1." + n, point);
                point = this.pointArray2[n];
                writer.WritePoint(key + "Pt2." + n, point);
                point = this.pointArray3[n];
                writer.WritePoint(key + "Pt3." + n, point);
                writer.WriteByte(key + "HideLine." + n, this.hideLines[n]);
            }

            GC.KeepAlive(this);
        }

        /// <summary>画面表示要素追加</summary>
        /// <param name="drawEntity">画面表示構造体</param>
        /// <param name="drawingSurface">作図面データ</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // These locals have the same names as the fields and hide them for the rest of the
            // method. Everything below works on transformed copies, and the stored corners are not
            // changed.
            PointArray pointArray0 = new PointArray();
            PointArray pointArray1 = new PointArray();
            PointArray pointArray2 = new PointArray();
            PointArray pointArray3 = new PointArray();

            if (drawingSurface != null)
            {
                for (int i = 0; i < this.pointArray0.Count; i++)
                {
                    // Each corner is multiplied by the surface's transform matrix and then by its
                    // scale.
                    Math.Point point0 = (this.pointArray0[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray0.Add(point0);
                    Math.Point point1 = (this.pointArray1[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray1.Add(point1);
                    Math.Point point2 = (this.pointArray2[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray2.Add(point2);
                    Math.Point point3 = (this.pointArray3[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray3.Add(point3);
                }
            }
            else
            {
                // Without a surface, the stored corners are copied unchanged.
                pointArray0.Add(this.pointArray0);
                pointArray1.Add(this.pointArray1);
                pointArray2.Add(this.pointArray2);
                pointArray3.Add(this.pointArray3);
            }

            // 面の表示
            if (!NoneShowPart)
            {
                // Visible outlines and hatch are added only in three cases: the draw entity's
                // hidden-line pass is not finished, the primitive opts out of hidden lines, or its
                // shown part is drawn as hidden. In every other case this block adds nothing.
                if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
                {
                    // 線色ペン追加
                    GdiItem gdiItem = new GdiItem();
                    gdiItem.Hide = HideShowPart;
                    gdiItem.PenColor = PenColor;
                    gdiItem.PenWidth = PenWidth;
                    gdiItem.PenPattern = PenPattern;

                    // 面追加
                    for (int i = 0; i < pointArray0.Count; i++)
                    {
                        // hideLines is the field here. It lines up with the local lists because
                        // they were built in the same face order.
                        byte hideLine = hideLines[i];

                        // Flag 15 hides every edge, so the face contributes no visible line.
                        if (hideLine != 15)
                        {
                            Math.Point point0 = pointArray0[i];
                            Math.Point point1 = pointArray1[i];
                            Math.Point point2 = pointArray2[i];
                            Math.Point point3 = pointArray3[i];

                            // Flag 0 shows all edges, so the four-corner overload of AddPolyline
                            // is used for the face.
                            if (hideLine == 0)
                            {
                                gdiItem.AddPolyline(point0, point1, point2, point3);
                            }
                            else if (hideLine == 1)
                            {
                                // Exactly one hidden edge: the three visible edges are drawn as
                                // one path that starts just after the hidden edge. For flag 1,
                                // where edge 0-1 is hidden, the path is 1, 2, 3, 0, covering edges
                                // 1-2, 2-3 and 3-0. Flags 2, 4 and 8 move the start point along in
                                // the same way.
                                PointArray points = new PointArray();
                                points.Add(point1);
                                points.Add(point2);
                                points.Add(point3);
                                points.Add(point0);
                                gdiItem.AddPolyline(points, false);
                            }
                            else if (hideLine == 2)
                            {
                                PointArray points = new PointArray();
                                points.Add(point2);
                                points.Add(point3);
                                points.Add(point0);
                                points.Add(point1);
                                gdiItem.AddPolyline(points, false);
                            }
                            else if (hideLine == 4)
                            {
                                PointArray points = new PointArray();
                                points.Add(point3);
                                points.Add(point0);
                                points.Add(point1);
                                points.Add(point2);
                                gdiItem.AddPolyline(points, false);
                            }
                            else if (hideLine == 8)
                            {
                                // Flag 8 hides edge 3-0, so the path runs 0, 1, 2, 3.
                                PointArray points = new PointArray();
                                points.Add(point0);
                                points.Add(point1);
                                points.Add(point2);
                                points.Add(point3);
                                gdiItem.AddPolyline(points, false);
                            }
                            else
                            {
                                // When two or three edges are hidden, each edge whose bit is clear
                                // is drawn as its own line. For flag 5 (0x01 and 0x04 set), only
                                // edges 1-2 and 3-0 are drawn.
                                if ((hideLine & 0x01) == 0)
                                    gdiItem.AddLine(point0, point1);

                                if ((hideLine & 0x02) == 0)
                                    gdiItem.AddLine(point1, point2);

                                if ((hideLine & 0x04) == 0)
                                    gdiItem.AddLine(point2, point3);

                                if ((hideLine & 0x08) == 0)
                                    gdiItem.AddLine(point3, point0);
                            }
                        }
                    }

                    // 図面要素追加
                    drawEntity.AddGdiItem(gdiItem);


                    // ハッチスタイル
                    short hatchStyle = HatchStyle;
                    // Hatching is skipped when the style is 0 and also when GetHatchStyle returns
                    // null.
                    if (hatchStyle != 0)
                    {
                        // ハッチスタイル取得
                        float hatchPitch = HatchPitch;
                        HatchStyle hatchStyleData = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                        if (hatchStyleData != null)
                        {
                            // 線色ペン追加
                            GdiItem hatchGdiItem = new GdiItem();
                            hatchGdiItem.Hide = this.HideShowPart;
                            hatchGdiItem.PenColor = this.PenColor;
                            // Hatch lines go into their own item. The width comes from
                            // GetDrawingHatchPenWidth applied to HatchWidth and the pattern is 1,
                            // while the color stays PenColor.
                            hatchGdiItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyleData, this.HatchWidth);
                            hatchGdiItem.PenPattern = 1;

                            // 面追加
                            for (int n = 0; n < pointArray0.Count; n++)
                            {
                                // Every face is hatched, whatever its edge flags are.
                                Math.Point point3 = pointArray3[n];
                                Math.Point point2 = pointArray2[n];
                                Math.Point point1 = pointArray1[n];
                                Math.Point point0 = pointArray0[n];
                                hatchGdiItem.AddHatch(point0, point1, point2, point3, hatchStyleData);	// 図面補助情報追加
                            }

                            // 図面要素追加
                            drawEntity.AddGdiItem(hatchGdiItem);
                        }
                    }
                }
            }

            // 面の隠れ線表示
            if (!NoneHidePart)
            {
                // 線色ペン追加
                GdiItem hideGdiItem = new GdiItem();
                // Hidden edges are added whenever NoneHidePart is false, regardless of the visible
                // block above, and always with Hide set. The item is added even when no face has a
                // hidden edge.
                hideGdiItem.Hide = true;
                hideGdiItem.PenColor = PenColor;
                hideGdiItem.PenWidth = PenWidth;
                hideGdiItem.PenPattern = PenPattern;

                // 面追加
                for (int i = 0; i < pointArray0.Count; i++)
                {
                    byte hideLine = hideLines[i];
                    // This pass mirrors the visible one: it draws exactly the edges whose bits are
                    // set, one line each. Flag 15 therefore gives all four edges and flag 0 gives
                    // none.
                    if (hideLine != 0)
                    {
                        if ((hideLine & 0x01) != 0)
                        {
                            Math.Point point0 = pointArray0[i];
                            Math.Point point1 = pointArray1[i];
                            hideGdiItem.AddLine(point0, point1);
                        }
                        if ((hideLine & 0x02) != 0)
                        {
                            Math.Point point1 = pointArray1[i];
                            Math.Point point2 = pointArray2[i];
                            hideGdiItem.AddLine(point1, point2);
                        }
                        if ((hideLine & 0x04) != 0)
                        {
                            Math.Point point2 = pointArray2[i];
                            Math.Point point3 = pointArray3[i];
                            hideGdiItem.AddLine(point2, point3);
                        }
                        if ((hideLine & 0x08) != 0)
                        {
                            Math.Point point3 = pointArray3[i];
                            Math.Point point0 = pointArray0[i];
                            hideGdiItem.AddLine(point3, point0);
                        }
                    }
                }

                // 図面要素追加
                drawEntity.AddGdiItem(hideGdiItem);
            }

            // ペイント
            if (this.ShowPaint)
            {
                // Faces are filled only when the primitive asks for paint and the entity does not
                // suppress it. All faces go into one fill item in PenColor, with the primitive's
                // alpha and always-paint settings.
                if (!drawEntity.NonePaint)
                {
                    // 塗り色ペン追加
                    FillItem fillItem = new FillItem();
                    fillItem.PenColor = this.PenColor;
                    fillItem.Alpha = this.AlphaPaint;
                    fillItem.Always = this.AlwaysPaint;

                    // 面追加
                    for (int i = 0; i < pointArray0.Count; i++)
                    {
                        Math.Point point0 = pointArray0[i];
                        Math.Point point1 = pointArray1[i];
                        Math.Point point2 = pointArray2[i];
                        Math.Point point3 = pointArray3[i];
                        fillItem.AddPolyline(point0, point1, point2, point3);
                    }

                    // 図面要素追加
                    drawEntity.AddFillItem(fillItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>隠れ要素追加</summary>
        /// <param name="hiddenEntity">隠れ要素</param>
        /// <param name="drawingSurface">作図面データ</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // As in AddDrawItemsToDrawEntity, locals hide the fields and hold transformed copies
            // of the corners.
            PointArray pointArray0 = new PointArray();
            PointArray pointArray1 = new PointArray();
            PointArray pointArray2 = new PointArray();
            PointArray pointArray3 = new PointArray();

            if (drawingSurface != null)
            {
                for (int i = 0; i < this.pointArray0.Count; i++)
                {
                    Math.Point point0 = (this.pointArray0[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray0.Add(point0);
                    Math.Point point1 = (this.pointArray1[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray1.Add(point1);
                    Math.Point point2 = (this.pointArray2[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray2.Add(point2);
                    Math.Point point3 = (this.pointArray3[i] * drawingSurface.TransformMatrix) * drawingSurface.TransformScale;
                    pointArray3.Add(point3);
                }
            }
            else
            {
                pointArray0.Add(this.pointArray0);
                pointArray1.Add(this.pointArray1);
                pointArray2.Add(this.pointArray2);
                pointArray3.Add(this.pointArray3);
            }

            // One item collects everything this primitive contributes. It is added to the hidden
            // entity at the end even if no outline or mesh was put into it. HiddenLineInEntity is
            // set to the negation of HL_NotHiddenInEntity.
            HiddenEntityItem hiddenEntityItem = new HiddenEntityItem();
            hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
            hiddenEntityItem.HiddenLineInItem = true;
            hiddenEntityItem.Insulation = this.InsulationMesh;
            hiddenEntityItem.CrossLinePenColor = this.PenColor;
            hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
            hiddenEntityItem.CrossLinePenPattern = this.PenPattern;

            // 面の輪郭線を隠線データに追加
            if (!NoneShowPart && !HideShowPart)
            {
                // Outlines go into the hidden-line data only when four conditions hold: the part
                // is shown, it is not shown as hidden, the primitive takes part in hidden lines,
                // and the entity's hidden-line pass is not yet finished.
                if (!HL_NoneHiddenLine)
                {
                    if (!hiddenEntity.FinishedHiddenLine)
                    {
                        HiddenLine hiddenLine = new HiddenLine();
                        hiddenLine.PenColor = PenColor;
                        hiddenLine.PenWidth = PenWidth;
                        hiddenLine.PenPattern = PenPattern;

                        for (int i = 0; i < pointArray0.Count; i++)
                        {
                            // The edge flags are decoded as in the visible drawing pass. Flag 15
                            // skips the face, 0 gives a four-corner polyline, one hidden edge
                            // gives a single path starting after it, and any other value gives
                            // separate lines for the clear bits.
                            byte hideLine = hideLines[i];
                            if (hideLine != 15)
                            {
                                Math.Point point0 = pointArray0[i];
                                Math.Point point1 = pointArray1[i];
                                Math.Point point2 = pointArray2[i];
                                Math.Point point3 = pointArray3[i];

                                if (hideLine == 0)
                                {
                                    hiddenLine.AddPolyline(point0, point1, point2, point3);
                                }
                                else if (hideLine == 1)
                                {
                                    PointArray points = new PointArray();
                                    points.Add(point1);
                                    points.Add(point2);
                                    points.Add(point3);
                                    points.Add(point0);
                                    hiddenLine.AddPolyline(points, false);
                                }
                                else if (hideLine == 2)
                                {
                                    PointArray points = new PointArray();
                                    points.Add(point2);
                                    points.Add(point3);
                                    points.Add(point0);
                                    points.Add(point1);
                                    hiddenLine.AddPolyline(points, false);
                                }
                                else if (hideLine == 4)
                                {
                                    PointArray points = new PointArray();
                                    points.Add(point3);
                                    points.Add(point0);
                                    points.Add(point1);
                                    points.Add(point2);
                                    hiddenLine.AddPolyline(points, false);
                                }
                                else if (hideLine == 8)
                                {
                                    PointArray points = new PointArray();
                                    points.Add(point0);
                                    points.Add(point1);
                                    points.Add(point2);
                                    points.Add(point3);
                                    hiddenLine.AddPolyline(points, false);
                                }
                                else
                                {
                                    if ((hideLine & 0x01) == 0)
                                        hiddenLine.AddLine(point0, point1);

                                    if ((hideLine & 0x02) == 0)
                                        hiddenLine.AddLine(point1, point2);

                                    if ((hideLine & 0x04) == 0)
                                        hiddenLine.AddLine(point2, point3);

                                    if ((hideLine & 0x08) == 0)
                                        hiddenLine.AddLine(point3, point0);
                                }
                            }
                        }

                        hiddenEntityItem.HiddenLines.Add(hiddenLine);

                        // Hatch gets its own HiddenLine with the hatch pen width and pattern 1. It
                        // is added after the outline and only under the same conditions.
                        short hatchStyle = this.HatchStyle;
                        if (hatchStyle != 0)
                        {
                            // ハッチスタイル取得
                            float hatchPitch = HatchPitch;
                            HatchStyle hatchStyleData = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
                            if (hatchStyleData != null)
                            {
                                HiddenLine hatchHiddenLine = new HiddenLine();
                                hatchHiddenLine.PenColor = this.PenColor;
                                hatchHiddenLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatchStyleData, this.HatchWidth);
                                hatchHiddenLine.PenPattern = 1;

                                // 面追加
                                for (int n = 0; n < pointArray0.Count; n++)
                                {
                                    Math.Point point3 = pointArray3[n];
                                    Math.Point point2 = pointArray2[n];
                                    Math.Point point1 = pointArray1[n];
                                    Math.Point point0 = pointArray0[n];
                                    hatchHiddenLine.AddHatch(point0, point1, point2, point3, hatchStyleData);	// 図面補助情報追加
                                }

                                // 隠線データに追加
                                hiddenEntityItem.HiddenLines.Add(hatchHiddenLine);
                            }
                        }
                    }
                }
            }

            // 面のメッシュを隠線データに追加
            if (!HL_NoneHideMesh ||
                !HL_NoneCrossLineMesh ||
                !HL_NoneHideMeshInEntity ||
                !HL_NoneCrossLineMeshInEntity)
            {
                // One mesh without joints is built when any of the four mesh outputs is enabled,
                // and DeleteBackFace and PurgeVertex are applied to it. The same mesh object is
                // then added to every enabled list below, so a change made through one list is
                // seen through the others.
                Math.Mesh mesh = CreateMesh(pointArray0, pointArray1, pointArray2, pointArray3, 0.0);
                mesh.DeleteBackFace();
                mesh.PurgeVertex();

                if (!HL_NoneHideMesh)
                {
                    hiddenEntityItem.HideMeshes.Add(mesh);

                    // The joint mesh is built only when the hide mesh is enabled, joint hiding is
                    // not disabled and the entity's gap is positive. It is a separate mesh built
                    // with that gap.
                    if (!HL_NoneGapHideMesh)
                    {
                        // 目地幅のメッシュを隠線データに追加
                        float gap = hiddenEntity.Gap;
                        if (gap > 0f)
                        {
                            Math.Mesh meshGap = CreateMesh(pointArray0, pointArray1, pointArray2, pointArray3, gap);
                            meshGap.DeleteBackFace();
                            meshGap.PurgeVertex();

                            hiddenEntityItem.GapHideMeshes.Add(meshGap);
                        }
                    }
                }

                // 面のメッシュを隠線データに追加
                if (!HL_NoneCrossLineMesh)
                    hiddenEntityItem.CrossLineMeshes.Add(mesh);

                // 面のメッシュを隠線データの部品不可視図にも追加
                if (!HL_NoneHideMeshInEntity)
                    hiddenEntityItem.HideMeshesInEntity.Add(mesh);

                // 面のメッシュを隠線データの部品不可視図にも追加
                if (!HL_NoneCrossLineMeshInEntity)
                    hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
            }

            hiddenEntity.Add(hiddenEntityItem);

            GC.KeepAlive(this);
        }

        /// <summary>陰影図要素追加</summary>
        /// <param name="shadingEntity">陰影図構造体</param>
        /// <param name="createSettings">陰影付設定</param>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // 面の色付け
            if (!NoneShowPart)
            {
                // Shading is added only for a shown part that is not drawn as hidden. Unlike the
                // drawing and hidden-line methods, this one reads the stored corner fields
                // directly, without any surface transform.
                if (!HideShowPart)
                {
                    ShadingItem shadingItem = new ShadingItem();
                    shadingItem.Color = this.CGColor;
                    shadingItem.AlphaType = ShadingAlphaType;

                    int count = 0;
                    for (int i = 0; i < pointArray0.Count; i++)
                    {
                        // Faces are split into shading items of at most 1000. The check runs
                        // before a face is added, so 1000 faces give one item and 1001 give two
                        // (1000 and 1). With no faces, one empty item is still added at the end.
                        if (count >= 1000)
                        {
                            shadingEntity.Add(shadingItem);
                            shadingItem = new ShadingItem();
                            shadingItem.Color = this.CGColor;
                            shadingItem.AlphaType = ShadingAlphaType;
                            count = 0;
                        }

                        byte hideLine = hideLines[i];

                        Math.Point point0 = pointArray0[i];
                        Math.Point point1 = pointArray1[i];
                        Math.Point point2 = pointArray2[i];
                        Math.Point point3 = pointArray3[i];
                        // When the material wants edge lines, an edge gets a line only if its hide
                        // bit is clear. line3 tests bit 0x01 (edge 0-1), line2 tests 0x02, line1
                        // tests 0x04 and line0 tests 0x08, and they are passed in that order. For
                        // example, flag 5 gives false, true, false, true, so only edges 1-2 and
                        // 3-0 get lines.
                        if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType))
                        {
                            byte line0 = (byte)(~(hideLine >> 3) & 0x01);
                            byte line1 = (byte)(~(hideLine >> 2) & 0x01);
                            byte line2 = (byte)(~(hideLine >> 1) & 0x01);
                            byte line3 = (byte)(~hideLine & 0x01);
                            shadingItem.AddPrimitive(point0, point1, point2, point3, line3 != 0, line2 != 0, line1 != 0, line0 != 0, false);
                        }
                        else
                        {
                            shadingItem.AddPrimitive(point0, point1, point2, point3, false, false, false, false, false);
                        }

                        count++;
                    }

                    shadingEntity.Add(shadingItem);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>図形２Ｄ分解</summary>
        /// <param name="explode2DSettings">２Ｄ化設定</param>
        /// <param name="envelopeData">描写範囲情報</param>
        /// <returns>分解図形リスト</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // Each face becomes a Face, receives this primitive's HL_NoneHiddenLine and is
            // exploded on its own. The results are concatenated in face order.
            int count = this.Count;

            PrimitiveList primitiveList = new PrimitiveList();

            for (int i = 0; i < count; i++)
            {
                Face primitive = this.GetFacePrimitive(i);
                primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                primitiveList.AddRange(primitive.Explode2D(explode2DSettings, envelopeData));
            }

            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>分解（３Ｄ図形の場合）</summary>
        /// <param name="explode3DSettings">３Ｄ分解設定</param>
        /// <returns>分解図形リスト</returns>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            // Exploding in 3D yields one new Face per stored face, in order.
            PrimitiveList primitiveList = new PrimitiveList();

            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                Face primitive = this.GetFacePrimitive(i);
                primitiveList.Add(primitive);
            }

            GC.KeepAlive(this);
            return primitiveList;
        }

        /// <summary>特徴点（端点、中点、交点など）を探索に追加</summary>
        /// <param name="searchPoints">探索対象リスト</param>
        /// <param name="drawingSurface">作図面データ</param>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // The loop runs four times per face: i >> 2 picks the face, and i & 3 picks both the
            // corner and the edge that starts at it. For example, i = 6 adds corner Point2 of face
            // 1 and, through GetLine(6), its edge Point2-Point3. A new Face is built on every
            // pass.
            int searchCount = Count * 4;
            for (int i = 0; i < searchCount; i++)
            {
                int o = i & 0x03;
                Face primitive = this.GetFacePrimitive(i >> 2);
                if (o == 0)
                    searchPoints.AddPrimitivePoint(primitive.Point0, drawingSurface);
                else if (o == 1)
                    searchPoints.AddPrimitivePoint(primitive.Point1, drawingSurface);
                else if (o == 2)
                    searchPoints.AddPrimitivePoint(primitive.Point2, drawingSurface);
                else if (o == 3)
                    searchPoints.AddPrimitivePoint(primitive.Point3, drawingSurface);

                ValleLia.Math.Line line = GetLine(i);
                searchPoints.AddPrimitiveLine(line, drawingSurface);
            }

            GC.KeepAlive(this);
        }

        /// <summary>移動</summary>
        /// <param name="vector">移動量</param>
        public override void Move(Math.Point vector)
        {
            // Moving, rotating and scaling apply the same operation to all four corner lists and
            // leave the edge flags untouched.
            this.pointArray0.Move(vector);
            this.pointArray1.Move(vector);
            this.pointArray2.Move(vector);
            this.pointArray3.Move(vector);

            GC.KeepAlive(this);
        }

        /// <summary>回転</summary>
        /// <param name="mat">回転変換行列</param>
        public override void Rotate(Matrix mat)
        {
            this.pointArray0.Rotate(mat);
            this.pointArray1.Rotate(mat);
            this.pointArray2.Rotate(mat);
            this.pointArray3.Rotate(mat);

            GC.KeepAlive(this);
        }

        /// <summary>拡大／縮小</summary>
        /// <param name="scale">拡大／縮小係数</param>
        public override void Scale(double scale)
        {
            this.pointArray0.Scale(scale);
            this.pointArray1.Scale(scale);
            this.pointArray2.Scale(scale);
            this.pointArray3.Scale(scale);

            GC.KeepAlive(this);
        }

        /// <summary>反転</summary>
        /// <param name="x">X軸反転</param>
        /// <param name="y">Y軸反転</param>
        /// <param name="z">Z軸反転</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            this.pointArray0.Reverse(x, y, z);
            this.pointArray1.Reverse(x, y, z);
            this.pointArray2.Reverse(x, y, z);
            this.pointArray3.Reverse(x, y, z);

            // 外部法線方向の反転の場合, それに付随する処理を行う
            byte bit = 0;
            bool isContinue = false;
            if (x)
                isContinue = true;
            if (y)
                isContinue = !isContinue;
            if (z)
                isContinue = !isContinue;

            if (isContinue)
            {
                // 面を構成する点の順番の反転
                PointArray temp = this.pointArray3;
                this.pointArray3 = this.pointArray1;
                this.pointArray1 = temp;

                // 隠線情報の変更
                for (int i = 0; i < this.hideLines.Count; i++)
                {
                    // With the swap the edges change names: old 0-1 becomes 3-0, old 1-2 becomes
                    // 2-3, old 2-3 becomes 1-2 and old 3-0 becomes 0-1. So bits 0x01 and 0x08
                    // trade places, as do 0x02 and 0x04. For example, 0x03 becomes 0x0C. Bits
                    // above 0x08 are dropped because bit is rebuilt from zero.
                    byte hideLine = this.hideLines[i];
                    bit = 0;
                    if ((hideLine & 0x01) != 0)
                        bit = 0x08;
                    if ((hideLine & 0x02) != 0)
                        bit |= 0x04;
                    if ((hideLine & 0x04) != 0)
                        bit |= 0x02;
                    if ((hideLine & 0x08) != 0)
                        bit |= 0x01;

                    this.hideLines[i] = bit;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>領域取得</summary>
        /// <returns>領域情報</returns>
        public override Box GetBoundingBox()
        {
            // The corners of all faces are pooled into one list, so the box covers every face. The
            // stored, untransformed coordinates are used.
            PointArray points = new PointArray();
            points.Add(this.pointArray0);
            points.Add(this.pointArray1);
            points.Add(this.pointArray2);
            points.Add(this.pointArray3);

            Box box = points.GetBoundingBox();

            GC.KeepAlive(this);
            return box;
        }

        /// <summary>作図範囲取得</summary>
        /// <param name="drawingSurface">作図面データ</param>
        /// <returns>作図面内座標情報</returns>
        public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // The corners are multiplied by the surface's matrix, then by its scale, and then the
            // surface offset is added before the XY extent is measured.
            PointArray points = new PointArray();
            points.Add(this.pointArray0);
            points.Add(this.pointArray1);
            points.Add(this.pointArray2);
            points.Add(this.pointArray3);

            if (drawingSurface != null)
            {
                points.op_MultiplicationAssignment(drawingSurface.TransformMatrix);
                points.op_MultiplicationAssignment(drawingSurface.TransformScale);
                Math.Point transformOffset = drawingSurface.TransformOffset;
                points.op_AdditionAssignment(transformOffset);
            }

            System.Drawing.RectangleF rectangle = points.GetRangeOnXY();

            GC.KeepAlive(this);
            return rectangle;
        }

        /// <summary>編集パラメータを取得（図形毎に異なる）</summary>
        /// <param name="targetName">属性名</param>
        /// <param name="parameter">図形パラメータ辞書</param>
        public override void GetParameter(string targetName, SettingsProvider parameter) { }

        /// <summary>編集パラメータを設定（図形毎に異なる）</summary>
        /// <param name="targetName">属性名</param>
        /// <param name="parameter">図形パラメータ辞書</param>
        public override void SetParameter(string targetName, SettingsProvider parameter) { }

        /// <summary>編集パラメータを取得（図形毎に異なる）</summary>
        /// <param name="targetName">属性名</param>
        /// <param name="parameter">図形パラメータ辞書</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) { }

        /// <summary>編集パラメータを取得（図形毎に異なる）</summary>
        /// <param name="vectorBaseAxis">参照点</param>
        /// <param name="axis">参照座標系</param>
        /// <param name="targetName">属性名</param>
        /// <param name="parameter">図形パラメータ辞書</param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter) { }

        /// <summary>表示線色を取得</summary>
        /// <returns>表示線色</returns>
        public override short GetPenColor() => this.PenColor;

        /// <summary>表示線太さを取得</summary>
        /// <returns>表示線太さ</returns>
        public override short GetPenWidth() => this.PenWidth;

        /// <summary>表示線パターンを取得</summary>
        /// <returns>表示線パターン</returns>
        public override short GetPenPattern() => this.PenPattern;

        /// <summary>ハッチスタイルを取得</summary>
        /// <returns>ハッチスタイル</returns>
        public override short GetHatchStyle() => this.HatchStyle;

        /// <summary>ハッチピッチを取得</summary>
        /// <returns>ハッチピッチ</returns>
        public override float GetHatchPitch() => this.HatchPitch;

        /// <summary>ハッチ線太さを取得</summary>
        /// <returns>ハッチ線太さ</returns>
        public override short GetHatchWidth() => this.HatchWidth;

        /// <summary>シェーディング色を取得</summary>
        /// <returns>シェーディング色</returns>
        public override uint GetCGColor() => this.CGColor;

        /// <summary>表示線色を設定</summary>
        /// <param name="penColor">設定する表示線色</param>
        public override void SetPenColor(short penColor) => this.PenColor = penColor;

        /// <summary>表示線太さを設定</summary>
        /// <param name="penWidth">設定する表示線太さ</param>
        public override void SetPenWidth(short penWidth) => this.PenWidth = penWidth;

        /// <summary>表示線パターンを設定</summary>
        /// <param name="penPattern">設定する表示線パターン</param>
        public override void SetPenPattern(short penPattern) => this.PenPattern = penPattern;

        /// <summary>ハッチスタイルを設定</summary>
        /// <param name="hatchStyle">設定するハッチスタイル</param>
        public override void SetHatchStyle(short hatchStyle) => this.HatchStyle = hatchStyle;

        /// <summary>ハッチピッチを設定</summary>
        /// <param name="hatchPitch">設定するハッチピッチ</param>
        public override void SetHatchPitch(float hatchPitch) => this.HatchPitch = hatchPitch;

        /// <summary>ハッチ線太さを設定</summary>
        /// <param name="hatchWidth">設定するハッチ線太さ</param>
        public override void SetHatchWidth(short hatchWidth) => this.HatchWidth = hatchWidth;

        /// <summary>シェーディング色を設定</summary>
        /// <param name="cgColor">設定するシェーディング色</param>
        public override void SetCGColor(uint cgColor) => this.CGColor = cgColor;

        /// <summary>IFCサーフェスモデル形状判定</summary>
        /// <returns>判定結果(真/偽)</returns>
        public override bool IsIfcSurfaceModelShape() => true;

        /// <summary>基準点取得</summary>
        /// <returns>基準点</returns>
        public override Math.Point GetBasePoint() => this.BasePoint;

        /// <summary>近傍図形判定</summary>
        /// <param name="primitive">検査対象図形</param>
        /// <param name="epsilon">許容誤差</param>
        /// <returns>判定結果(真/偽)</returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // Two collections are near only if the other is a Faces with the same count and each
            // face is near the face at the same index. Face order therefore matters, and two empty
            // collections count as near.
            Faces primitivePoints = primitive as Faces;
            if (primitivePoints == null)
                return false;

            if (this.Count != primitivePoints.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            for (int i = 0; i < this.Count; i++)
            {
                Face points = this.GetFacePrimitive(i);
                Face primitivePoint = primitivePoints.GetFacePrimitive(i);

                if (!points.IsNear(primitivePoint, epsilon))
                    return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>面の追加</summary>
        /// <param name="face">追加する面</param>
        public void Add(Face face)
        {
            // Each corner goes to its own list and the flag to hideLines, so all five lists grow
            // by one together.
            this.pointArray0.Add(face.Point0);
            this.pointArray1.Add(face.Point1);
            this.pointArray2.Add(face.Point2);
            this.pointArray3.Add(face.Point3);

            this.hideLines.Add(face.HideLine);

            GC.KeepAlive(this);
        }

        /// <summary>対象要素を削除</summary>
        /// <param name="index">対象図形のインデックス</param>
        public void RemoveAt(int index)
        {
            // The same index is removed from all five lists, so every later face moves down by one
            // in each.
            this.pointArray0.RemoveAt(index);
            this.pointArray1.RemoveAt(index);
            this.pointArray2.RemoveAt(index);
            this.pointArray3.RemoveAt(index);

            this.hideLines.RemoveAt(index);

            GC.KeepAlive(this);
        }

        /// <summary>要素全削除</summary>
        public void Clear()
        {
            this.pointArray0.Clear();
            this.pointArray1.Clear();
            this.pointArray2.Clear();
            this.pointArray3.Clear();

            this.hideLines.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>対象要素の図形を取得</summary>
        /// <param name="index">対象図形のインデックス</param>
        /// <returns>図形参照</returns>
        public Face GetFacePrimitive(int index)
        {
            // A new Face is built on every call. Its base data is copied from this object through
            // Copy, then it receives the collection-wide pen, hatch and shading settings and the
            // corners and flag at index. Setting properties on the returned Face does not update
            // this collection.
            Face primitive = new Face();
            primitive.Copy(this);
            primitive.PenColor = PenColor;
            primitive.PenWidth = PenWidth;
            primitive.PenPattern = PenPattern;
            primitive.HatchStyle = HatchStyle;
            primitive.HatchPitch = HatchPitch;
            primitive.HatchWidth = HatchWidth;

            primitive.CGColor = CGColor;

            Math.Point point0 = this.pointArray0[index];
            primitive.Point0 = point0;
            Math.Point point1 = this.pointArray1[index];
            primitive.Point1 = point1;
            Math.Point point2 = this.pointArray2[index];
            primitive.Point2 = point2;
            Math.Point point3 = this.pointArray3[index];
            primitive.Point3 = point3;

            primitive.HideLine = this.hideLines[index];

            GC.KeepAlive(this);
            return primitive;
        }

        /// <summary>対象要素の線分を取得</summary>
        /// <param name="index">対象図形のインデックス</param>
        /// <returns>線分情報</returns>
        public ValleLia.Math.Line GetLine(int index)
        {
            // 対象要素面取得
            Face primitive = this.GetFacePrimitive((int)(index * 0.25));

            // Truncating index * 0.25 gives the face, which is index / 4 for non-negative values,
            // and index % 4 gives the edge. The edges are 0 for Point0-Point1, 1 for
            // Point1-Point2, 2 for Point2-Point3 and 3 for Point3-Point0. For example, index 9
            // gives face 2, edge Point1-Point2. For an index of -1 to -3, face 0 is fetched, but
            // the remainder is negative, so no branch matches and Line.Empty is returned.
            int id = index % 4;
            if (id == 0)
            {
                ValleLia.Math.Line line = new ValleLia.Math.Line(primitive.Point0, primitive.Point1);
                GC.KeepAlive(this);
                return line;
            }
            if (id == 1)
            {
                ValleLia.Math.Line line = new ValleLia.Math.Line(primitive.Point1, primitive.Point2);
                GC.KeepAlive(this);
                return line;
            }
            if (id == 2)
            {
                ValleLia.Math.Line line = new ValleLia.Math.Line(primitive.Point2, primitive.Point3);
                GC.KeepAlive(this);
                return line;
            }
            if (id == 3)
            {
                ValleLia.Math.Line line = new ValleLia.Math.Line(primitive.Point3, primitive.Point0);
                GC.KeepAlive(this);
                return line;
            }

            ValleLia.Math.Line empty = ValleLia.Math.Line.Empty;
            GC.KeepAlive(this);
            return empty;
        }
    }
}
