/*
 * Holds a group of line segments as two index-aligned point arrays, one of start points and one of
 * end points, plus pen and surface colour values that all segments share, and adapts them to the
 * drawing system's primitive operations. Segment i is rebuilt from the entries at index i of both
 * arrays, so every mutator, reader, copier and transform here touches both arrays together to keep
 * their lengths and order equal. The rendering methods each emit one item per call that carries
 * every segment with the shared settings: a GDI item, a hidden-line item and a shading item.
 * Exploding, search-point, cross-point and proximity methods work one segment at a time through
 * GetLine or GetLinePrimitive.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Primitives
{
    /// <summary>
    /// 線分群
    /// </summary>
    [Serializable]
    public class Lines : Primitive
    {
        /// <summary>
        /// Start points of the segments; entry i pairs with entry i of pointArrayE. Both arrays
        /// must stay the same length, because loops throughout take their bound from this array's
        /// Count and then index pointArrayE with the same index.
        /// </summary>
        private PointArray pointArrayS = new PointArray();
        /// <summary>
        /// End points, index-aligned with pointArrayS; it is never grown, shrunk or transformed
        /// without the start array.
        /// </summary>
        private PointArray pointArrayE = new PointArray();
        /// <summary>
        /// Pen colour, width and pattern are one set for the whole group; they are copied into the
        /// GDI item, the hidden-line item and every Line primitive produced from a segment.
        /// </summary>
        public short PenColor = 0;
        public short PenWidth = 0;
        public short PenPattern = 0;
        /// <summary>
        /// Surface colour, given to the shading item instead of the pen colour; GetCGColor
        /// documents it as ARGB.
        /// </summary>
        public uint CGColor = 0;

        /// <summary>
        /// 2Dの図形か？
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return true;  // 平面
            }
        }

        /// <summary>
        /// 線分数取得
        /// </summary>
        public int Count
        {
            get
            {
                // The segment count is taken from the start array alone, relying on both arrays
                // having the same length.
                var count = pointArrayS.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// 移動のベースポイント取得
        /// </summary>
        public Math.Point BasePoint
        {
            get
            {
                Math.Point pt = new Math.Point();
                var count = pointArrayS.Count;
                GC.KeepAlive(this);

                // With no segments the default-constructed point is returned; otherwise the Middle
                // point of the first segment, so later segments never affect the base point.
                if (0 < count)
                {
                    var l = GetLine(0);
                    pt = l.Middle;
                }
                GC.KeepAlive(this);
                return pt;
            }
        }

        /// <summary>
        /// クローン取得
        /// </summary>
        /// <returns></returns>
        public override Primitive Clone()
        {
            // Clone builds an empty Lines and fills it through Copy, so the clone gets exactly
            // what Copy transfers, base state included.
            var cloned = new Lines();
            cloned.Copy(this);
            return cloned;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="sourcePrimitive"></param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // Base state is copied from any primitive; pen values and points are copied only when
            // the source is also a Lines, otherwise this object's own segments and pen values stay
            // as they were.
            base.Copy(sourcePrimitive);
            var source = sourcePrimitive as Lines;
            if (source != null)
            {
                this.PenColor = source.PenColor;
                this.PenWidth = source.PenWidth;
                this.PenPattern = source.PenPattern;
                this.CGColor = source.CGColor;

                // Each array is cleared before appending, so the copy replaces the existing
                // segments instead of adding to them.
                this.pointArrayS.Clear();
                this.pointArrayS.Add(source.pointArrayS);
                this.pointArrayE.Clear();
                this.pointArrayE.Add(source.pointArrayE);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データ読込
        /// </summary>
        /// <param name="reader">読込のための辞書</param>
        /// <param name="key">キー</param>
        public override void Read(DictionaryReader reader, string key)
        {
            // Keys are the caller's prefix followed by a fixed name and must match Write; with key
            // "A." the first segment is read from "A.PtS.0" and "A.PtE.0", the second from
            // "A.PtS.1" and "A.PtE.1".
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadUInt32(key + "CGColor", ref this.CGColor);

            // Existing segments are discarded so the stored data replaces them rather than being
            // appended.
            this.pointArrayS.Clear();
            this.pointArrayE.Clear();

            // A stored count of zero or less reads no points and leaves the object with no
            // segments.
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);

            Math.Point point = new Math.Point();
            if (0 < count)
            {
                for (int i = 0; i < count; i++)
                {
                    // Start and end are read alternately for the same index, so both arrays grow
                    // by one per pass and stay paired.
                    reader.ReadPoint(key + "PtS." + i, ref point);  // 読み
                    this.pointArrayS.Add(point);  // 追加
                    reader.ReadPoint(key + "PtE." + i, ref point);  // 読み
                    this.pointArrayE.Add(point);  // 追加
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データ書込
        /// </summary>
        /// <param name="writer">書込のための辞書</param>
        /// <param name="key">キー</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            // Writes the same keys in the same order that Read expects; renaming a key here
            // without the same change in Read leaves stored data unreadable under the new name.
            base.Write(writer, key);
            {
                short value = this.PenColor;
                writer.WriteInt16(key + "PenColor", value);
            }
            {
                short value = this.PenWidth;
                writer.WriteInt16(key + "PenWidth", value);
            }
            {
                short value = this.PenPattern;
                writer.WriteInt16(key + "PenPattern", value);
            }
            {
                uint value = this.CGColor;
                writer.WriteUInt32(key + "CGColor", value);
            }

            {
                var value = this.pointArrayS;
                // The stored count is the start array's; the loop below writes the end point at
                // the same index, so the arrays must be equal in length.
                writer.WriteInt32(key + "Count", value.Count);
            }

            // For a group of two segments with key "A." this writes A.Count = 2, then A.PtS.0,
            // A.PtE.0, A.PtS.1 and A.PtE.1.
            if (0 < this.pointArrayS.Count)
            {
                for (int i = 0; i < this.pointArrayS.Count; i++)
                {
                    Math.Point filePoint = this.pointArrayS[i];
                    writer.WritePoint(key + "PtS." + i, filePoint);
                    Math.Point fileVector = this.pointArrayE[i];
                    writer.WritePoint(key + "PtE." + i, fileVector);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 描画項目を描画実体に追加（GDI）
        /// </summary>
        /// <param name="drawEntity">描画実体</param>
        /// <param name="drawingSurface">描画面</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // Nothing is emitted when NoneShowPart is set.
            if (this.NoneShowPart == false)
            {
                // A GDI item is produced while the draw entity has not finished hidden-line
                // processing, or regardless of that when HL_NoneHiddenLine or HideShowPart is set;
                // the item's Hide flag carries HideShowPart.
                if ((drawEntity.FinishedHiddenLine == false) ||
                    this.HL_NoneHiddenLine || this.HideShowPart)
                {
                    var item = new GdiItem();
                    item.Hide = this.HideShowPart;

                    // 線
                    item.PenColor = this.PenColor;
                    item.PenWidth = this.PenWidth;
                    item.PenPattern = this.PenPattern;
                    // All segments go into this one item, sharing its pen colour, width and
                    // pattern.
                    var count = this.pointArrayS.Count;
                    GC.KeepAlive(this);
                    if (0 < count)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            var start = this.pointArrayS[i];
                            var end = this.pointArrayE[i];
                            // With a drawing surface each point is multiplied by the surface's
                            // transform matrix and then by its scale; without one, the stored
                            // coordinates go into the item unchanged.
                            if (drawingSurface != null)
                            {
                                start = start * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
                                end = end * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
                            }
                            item.AddLine(start, end);
                        }
                    }

                    // The item is added even when the group has no segments.
                    drawEntity.AddGdiItem(item);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 隠れ線項目を隠れ線実体に追加
        /// </summary>
        /// <param name="hiddenEntity">隠れ線実体</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // 一時的座標列作成
            var starts = new PointArray();
            // Working copies of the points, transformed by the surface matrix and scale when a
            // surface is given and copied unchanged otherwise, so the visible lines and the gap
            // meshes below use the same coordinates and the stored arrays are only read.
            var ends = new PointArray();
            {
                if (drawingSurface != null)
                {
                    for (int i = 0; i < this.pointArrayS.Count; i++)
                    {
                        var start = this.pointArrayS[i] * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
                        starts.Add(start);
                        var end = this.pointArrayE[i] * drawingSurface.TransformMatrix * drawingSurface.TransformScale;
                        ends.Add(end);
                    }
                }
                else
                {
                    starts.Add(this.pointArrayS);
                    ends.Add(this.pointArrayE);
                }
            }

            // One item per call; it is always added to the entity at the end, even when it ends up
            // with no lines and no meshes.
            var item = new HiddenEntityItem();

            // 実体内隠線有無
            item.HiddenLineInEntity = (this.HL_NotHiddenInEntity == false);

            // 交線
            item.CrossLinePenColor = this.PenColor;
            // Cross-line pen values mirror the segment pen values.
            item.CrossLinePenWidth = this.PenWidth;
            item.CrossLinePenPattern = this.PenPattern;

            // 線
            if (!this.NoneShowPart &&
                !this.HideShowPart &&
                !this.HL_NoneHiddenLine &&
                !hiddenEntity.FinishedHiddenLine)
            {
                // Visible lines are added only when NoneShowPart, HideShowPart and
                // HL_NoneHiddenLine are all clear and the entity has not finished hidden-line
                // processing; every segment goes into this single HiddenLine.
                var line = new HiddenLine();
                line.PenColor = this.PenColor;
                line.PenWidth = this.PenWidth;
                line.PenPattern = this.PenPattern;
                var count = starts.Count;
                if (0 < count)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var start = starts[i];
                        var end = ends[i];
                        line.AddLine(start, end);
                    }
                }
                item.HiddenLines.Add(line);
            }

            // 隠線面
            if (!this.HL_NoneHideMesh && !this.HL_NoneGapHideMesh && (0 < hiddenEntity.Gap))
            {
                // Gap meshes need both mesh flags clear and a positive Gap. For each segment
                // GetGapRange fills the four-element vertex array and reports success; a face is
                // added only on true, all faces share one mesh, and that mesh is added even if it
                // is empty.
                var v = new PointF[4];
                var mesh = new Math.Mesh();
                var count = starts.Count;
                if (0 < count)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Points are converted to PointF because GetGapRange takes PointF values.
                        PointF startf = (PointF)starts[i];
                        PointF endf = (PointF)ends[i];
                        if (Line.GetGapRange(startf, endf, hiddenEntity.Gap, v))
                        {
                            mesh.AddVertexAndFace(v);
                        }
                    }
                }
                item.GapHideMeshes.Add(mesh);
            }

            hiddenEntity.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 陰影項目を陰影実体に追加
        /// </summary>
        /// <param name="shadingEntity">陰影実体</param>
        public override void AddShadingItemsToShadingEntity(ValleLia.Shading.ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Shading uses the stored coordinates with no surface transform and takes CGColor and
            // ShadingAlphaType; nothing is added when the part is not shown or shown as hidden.
            if (this.NoneShowPart == false)
            {
                if (this.HideShowPart == false)
                {
                    var item = new ValleLia.Shading.ShadingLineItem();

                    item.Color = this.CGColor;
                    item.AlphaType = this.ShadingAlphaType;
                    var count = this.pointArrayS.Count;
                    if (0 < count)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            var end = this.pointArrayE[i];
                            var start = this.pointArrayS[i];
                            item.AddPrimitive(start, end);
                        }
                    }

                    shadingEntity.Add(item);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// エンベロープ矩形に合わせて分解（平面のみ）
        /// </summary>
        /// <param name="explode2DSettings">設定値</param>
        /// <param name="envelopeData">エンベロープデータ</param>
        /// <returns>分解済みプリミティブリスト</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, ValleLia.Drawing.EnvelopeData envelopeData)
        {
            // Each segment becomes its own Line primitive that is exploded against the envelope,
            // and the results are appended in segment order.
            var list = new PrimitiveList();
            {
                var count = this.pointArrayS.Count;
                GC.KeepAlive(this);
                for (int i = 0; i < count; i++)
                {
                    var line = this.GetLinePrimitive(i);
                    // HL_NoneHiddenLine is set on each Line after GetLinePrimitive, so every
                    // exploded part carries this object's value of that flag.
                    line.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                    list.AddRange(line.Explode2D(explode2DSettings, envelopeData));
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 全て分解
        /// </summary>
        /// <param name="explode3DSettings">分解設定</param>
        /// <returns>プリミティブリスト</returns>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            // Each segment is returned as a separate Line primitive and is not exploded further.
            var list = new PrimitiveList();
            {
                var count = this.pointArrayS.Count;
                GC.KeepAlive(this);
                for (int i = 0; i < count; i++)
                {
                    var line = this.GetLinePrimitive(i);
                    list.Add(line);
                }
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// 検索点追加
        /// </summary>
        /// <param name="searchPoints">検索点群</param>
        /// <param name="drawingSurface">描画面</param>
        public override void AddSearchPoints(ValleLia.Drawing.SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            // For each segment four entries are registered in order, all with the drawing surface:
            // the start point, the Middle point, the end point and the segment itself as a line.
            var count = this.pointArrayS.Count;
            GC.KeepAlive(this);
            for (int i = 0; i < count; i++)
            {
                var line = this.GetLine(i);
                searchPoints.AddPrimitivePoint(line.S, drawingSurface);
                var pointM = line.Middle;
                searchPoints.AddPrimitivePoint(pointM, drawingSurface);
                searchPoints.AddPrimitivePoint(line.E, drawingSurface);
                searchPoints.AddPrimitiveLine(line, drawingSurface);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="vector">移動ベクトル</param>
        public override void Move(Math.Point vector)
        {
            // Each transform is applied to both arrays; applying it to only one would move starts
            // without their ends and change the segments' shapes.
            this.pointArrayS.Move(vector);
            this.pointArrayE.Move(vector);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="mat">回転マトリックス</param>
        public override void Rotate(Matrix mat)
        {
            this.pointArrayS.Rotate(mat);
            this.pointArrayE.Rotate(mat);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分群の拡大・縮小
        /// </summary>
        /// <param name="xscale">X軸方向倍率</param>
        /// <param name="yscale">Y軸方向倍率</param>
        /// <param name="zscale">Z軸方向倍率</param>
        public override void Scale(double xscale, double yscale, double zscale)
        {
            // Per-axis factors go to both arrays unchanged; the single-factor overload below does
            // the same with one value for all axes.
            this.pointArrayS.Scale(xscale, yscale, zscale);
            this.pointArrayE.Scale(xscale, yscale, zscale);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分群の拡大・縮小
        /// </summary>
        /// <param name="scale">各軸一括倍率</param>
        public override void Scale(double scale)
        {
            this.pointArrayS.Scale(scale);
            this.pointArrayE.Scale(scale);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分群の反転
        /// </summary>
        /// <param name="x">X軸方向反転</param>
        /// <param name="y">Y軸方向反転</param>
        /// <param name="z">Z軸方向反転</param>
        public override void Reverse(bool x, bool y, bool z)
        {
            this.pointArrayS.Reverse(x, y, z);
            this.pointArrayE.Reverse(x, y, z);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 境界ボックス取得
        /// </summary>
        /// <returns>境界ボックス</returns>
        public override ValleLia.Math.Box GetBoundingBox()
        {
            // The box covers every start and end point together, gathered in a temporary array so
            // the stored arrays are not touched.
            PointArray pointArray = new PointArray();
            pointArray.Add(this.pointArrayS);
            pointArray.Add(this.pointArrayE);
            var box = pointArray.GetBoundingBox();
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// 設定パラメータ取得
        /// </summary>
        /// <param name="targetName">対象点名</param>
        /// <param name="parameter">パラメータ</param>
        public override void GetParameter(string targetName, ValleLia.Tools.SettingsProvider parameter)
        {
        }

        /// <summary>
        /// 設定パラメータ設定
        /// </summary>
        /// <param name="targetName">対象点名</param>
        /// <param name="parameter">パラメータ</param>
        public override void SetParameter(string targetName, ValleLia.Tools.SettingsProvider parameter)
        {
        }

        /// <summary>
        /// パラメトリックポイント
        /// </summary>
        /// <param name="targetName">対象名</param>
        /// <param name="parameter">パラメーター</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// パラメトリックな軸のパラメーター取得
        /// </summary>
        /// <param name="vectorBaseAxis">3点（Base,X,Z）</param>
        /// <param name="targetName">対象名 0:Base, 1:X, 2:Z</param>
        /// <param name="axis">始点の位置 No:なし Start:始点 Middle:中間点 End:終点 Chord:弦 Perpendicular:垂線</param>
        /// <param name="parameter">パラメーター</param>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// 線色取得
        /// </summary>
        /// <returns>線色</returns>
        public override short GetPenColor()
        {
            return this.PenColor;
        }

        /// <summary>
        /// 太さ取得
        /// </summary>
        /// <returns>太さ</returns>
        public override short GetPenWidth()
        {
            return this.PenWidth;
        }

        /// <summary>
        /// パターン取得
        /// </summary>
        /// <returns>パターン</returns>
        public override short GetPenPattern()
        {
            return this.PenPattern;
        }

        /// <summary>
        /// ハッチング線種（しま、ドット）取得
        /// </summary>
        /// <returns>ハッチング線種</returns>
        public override short GetHatchStyle()
        {
            // Hatch style, pitch and width are not stored by this class; these getters return zero
            // and the matching setters discard their argument.
            return 0;
        }

        /// <summary>
        /// ハッチング線ピッチ取得
        /// </summary>
        /// <returns>ハッチング線ピッチ</returns>
        public override float GetHatchPitch()
        {
            return 0;
        }

        /// <summary>
        /// ハッチング線幅取得
        /// </summary>
        /// <returns>ハッチング線幅</returns>
        public override short GetHatchWidth()
        {
            return 0;
        }

        /// <summary>
        /// 表層色取得
        /// </summary>
        /// <returns>表層色（ARGB）</returns>
        public override uint GetCGColor()
        {
            return this.CGColor;
        }

        /// <summary>
        /// 線色設定
        /// </summary>
        /// <param name="penColor">線色</param>
        public override void SetPenColor(short penColor)
        {
            this.PenColor = penColor;
        }

        /// <summary>
        /// 太さ設定
        /// </summary>
        /// <param name="penWidth">太さ</param>
        public override void SetPenWidth(short penWidth)
        {
            this.PenWidth = penWidth;
        }

        /// <summary>
        /// パターン設定
        /// </summary>
        /// <param name="penPattern">パターン</param>
        public override void SetPenPattern(short penPattern)
        {
            this.PenPattern = penPattern;
        }

        /// <summary>
        /// ハッチング線種（しま、ドット）設定
        /// </summary>
        /// <param name="hatchStyle">ハッチング線種</param>
        public override void SetHatchStyle(short hatchStyle)
        {
        }

        /// <summary>
        /// ハッチング線ピッチ設定
        /// </summary>
        /// <param name="hatchPitch">ハッチング線ピッチ</param>
        public override void SetHatchPitch(float hatchPitch)
        {
        }

        /// <summary>
        /// ハッチング線幅設定
        /// </summary>
        /// <param name="hatchWidth">ハッチング線幅</param>
        public override void SetHatchWidth(short hatchWidth)
        {
        }

        /// <summary>
        /// 表層色設定
        /// </summary>
        /// <param name="cgColor">表層色（ARGB）</param>
        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// 移動のベースポイント取得
        /// </summary>
        /// <returns>移動のベースポイント</returns>
        public override Math.Point GetBasePoint()
        {
            // Same value as the BasePoint property.
            return this.BasePoint;
        }

        /// <summary>
        /// XY交点群
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>交点位置群</returns>
        public override PointArray GetCrossPointXY(Math.Point s, Math.Point e)
        {
            int i;
            // cpSrc collects one candidate per segment; a point is kept only when GetCrossPointXY
            // reports a crossing with s–e and IsOnLineXY then accepts that point for the same
            // segment.
            PointArray cpSrc = new PointArray();
            Math.Point point = new Math.Point();
            {
                i = 0;
                var count = this.pointArrayS.Count;
                GC.KeepAlive(this);
                // The do-while needs this guard so an empty group never calls GetLine(0).
                if (0 < count)
                {
                    do
                    {
                        var line = this.GetLine(i);
                        if (line.GetCrossPointXY(s, e, ref point))
                        {
                            if (line.IsOnLineXY(point))
                            {
                                cpSrc.Add(point);
                            }
                        }

                        i++;
                        // The bound is re-read on each pass instead of being taken once before the
                        // loop.
                        count = this.pointArrayS.Count;
                        GC.KeepAlive(this);
                    } while (i < count);
                }
            }

            // The kept points, together with s and e, are handed to Line.ProjectXY and its result
            // is returned.
            var result = ValleLia.Math.Line.ProjectXY(s, e, cpSrc);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 近接判定
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <param name="epsilonPoint">位置誤差</param>
        /// <param name="epsilonAngle">角度誤差</param>
        /// <param name="epsilonSize">寸法誤差</param>
        /// <returns>True:近接 False:非近接</returns>
        public override bool IsNear(Primitive primitive, double epsilonPoint, double epsilonAngle, double epsilonSize)
        {
            // Only another Lines with the same number of segments can be near; any other primitive
            // type gives false.
            var lines = primitive as Lines;
            if (lines == null)
            {
                return false;
            }
            if (this.pointArrayS.Count != lines.pointArrayS.Count)
            {
                GC.KeepAlive(this);
                return false;
            }

            // bools marks segments of the other group that are already matched, so each can pair
            // with at most one segment here. Matching ignores order: with this group [a, b] and
            // the other [b', a'], a matches a' at j = 1, then b matches b' at j = 0, and the
            // result is true.
            var bools = new bool[lines.pointArrayS.Count];
            {
                int j;
                int i = 0;
                var count = this.pointArrayS.Count;
                GC.KeepAlive(this);
                if (0 < count)
                {
                    do
                    {
                        var line1 = this.GetLine(i);
                        // The first unmatched segment whose Middle is within epsilonPoint and
                        // whose Vector IsParallel with this segment's Vector within epsilonAngle
                        // is taken; break leaves j on that index.
                        for (j = 0; j < lines.pointArrayS.Count; j++)
                        {
                            if (!bools[j])
                            {
                                var l = lines.GetLine(j);
                                var m = l.Middle;
                                var middle = line1.Middle;
                                if (middle.IsNear(m, epsilonPoint))
                                {
                                    var v = l.Vector;
                                    if (Math.Point.IsParallel(line1.Vector, v, epsilonAngle))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // j reaching the count means no unmatched segment fitted, so the groups
                        // are not near.
                        if (j >= lines.pointArrayS.Count)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        // Marking the match stops a later segment here from pairing with the same
                        // segment of the other group.
                        bools[j] = true;
                        i++;
                        count = this.pointArrayS.Count;
                        GC.KeepAlive(this);
                    } while (i < count);
                }
            }
            // Every segment found a partner; two empty groups also reach this point and count as
            // near.
            return true;
        }

        /// <summary>
        /// 近接判定
        /// </summary>
        /// <param name="primitive">プリミティブ</param>
        /// <param name="epsilon">相対誤差</param>
        /// <returns>True:近接 False:非近接</returns>
        public override bool IsNear(Primitive primitive, double epsilon)
        {
            // One tolerance is used for position, angle and size alike.
            return IsNear(primitive, epsilon, epsilon, epsilon);
        }

        /// <summary>
        /// 線分追加
        /// </summary>
        /// <param name="line">線分</param>
        public void Add(ValleLia.Math.Line line)
        {
            // Start and end are appended at the same index of their arrays, keeping the pair
            // together.
            this.pointArrayS.Add(line.S);  // 追加
            this.pointArrayE.Add(line.E);  // 追加
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全線分削除
        /// </summary>
        public void Clear()
        {
            this.pointArrayS.Clear();
            this.pointArrayE.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分設定
        /// </summary>
        /// <param name="index">位置</param>
        /// <param name="line">線分</param>
        public void SetAt(int index, ValleLia.Math.Line line)
        {
            // index must be valid for both arrays; the segment is replaced in place, so its
            // position in the group is kept.
            this.pointArrayS[index] = line.S;  // 更新
            this.pointArrayE[index] = line.E;  // 更新
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分削除
        /// </summary>
        /// <param name="index">位置</param>
        public void RemoveAt(int index)
        {
            // Removing from both arrays keeps later segments paired; removing from only one would
            // shift every later end onto the wrong start.
            this.pointArrayS.RemoveAt(index);  // 削除
            this.pointArrayE.RemoveAt(index);  // 削除
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分取得
        /// </summary>
        /// <param name="index">位置</param>
        /// <returns>線分</returns>
        public ValleLia.Math.Line GetLine(int index)
        {
            // The segment is built from the pair at index; the Line returned is a new value, and
            // SetAt is needed to change the stored points.
            var end = this.pointArrayE[index];  // 取得
            var start = this.pointArrayS[index];  // 取得
            var value = new ValleLia.Math.Line(start, end);  // 設定
            var result = value;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 線分プリミティブ取得
        /// </summary>
        /// <param name="index">位置</param>
        /// <returns>線分プリミティブ</returns>
        public Line GetLinePrimitive(int index)
        {
            // A new Line takes base state through Copy with this group as source, then gets the
            // group's pen and surface values and the chosen segment as its Shape, so every part
            // keeps the group's style.
            var value = new Line();
            value.Copy(this);
            value.PenColor = this.PenColor;
            value.PenWidth = this.PenWidth;
            value.PenPattern = this.PenPattern;
            value.CGColor = this.CGColor;
            var line = this.GetLine(index);  // 取得
            value.Shape = line;
            return value;
        }
    }
}
