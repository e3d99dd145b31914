/*
 * Holds one placed text string. The Set overloads build an affine matrix from a position and
 * either two direction vectors or an angle, derive the character width, height and size, and store
 * the text's drawing data. GetEdge pushes the four corners of the data's range through that
 * matrix, and UpdateDrawRange, Contains and Intersects use those corners for bounds and hit tests,
 * then pass the tests on to the optional decoration and GDI item collections. Draw renders the
 * glyphs, a background fill and the item collections through a Graphics, and Export sends the same
 * content to an exporter. A Set overload has to run before any of these, since they read the
 * matrix and drawing data; Clear disposes the matrix and empties the collections.
 */
using System;
using System.Drawing;

namespace ValleLia.Drawing {
    /// <summary>テキスト</summary>
    public class TextItem {

        #region メンバ変数

        /// <summary>テキストの変換行列</summary>
        private System.Drawing.Drawing2D.Matrix mat;

        /// <summary>テキストの情報</summary>
        private ValleLia.Drawing.Text.DrawingData drawingData;

        /// <summary>テキストの文字幅</summary>
        private float characterWidth;

        /// <summary>テキストの文字高</summary>
        private float characterHeight;

        /// <summary>テキストの文字サイズ</summary>
        private float characterSize;

        /// <summary>装飾要素描画要素</summary>
        private GdiItems decorationGdiItems;

        /// <summary>装飾要素描画領域有効フラグ</summary>
        private bool enableDecorationDrawRange;

        /// <summary>装飾要素描画領域</summary>
        private RectangleF decorationDrawRange;

        /// <summary>描画要素</summary>
        private GdiItems gdiItems;

        /// <summary>描画要素描画領域</summary>
        private RectangleF gdiItemsDrawRange;

        #region internalフィールド

        /// <summary>描画範囲</summary>
        internal RectangleF DrawRange;

        #endregion

        #region publicフィールド

        /// <summary>ペン色</summary>
        public short PenColor;

        /// <summary>背景描画フラグ</summary>
        public bool Background;

        /// <summary>非表示フラグ</summary>
        public bool Hide;

        /// <summary>下線回避フラグ</summary>
        public bool AvoidUnderline;

        /// <summary>下線回避幅</summary>
        public float AvoidUnderliningWidth;

        /// <summary>上線回避フラグ</summary>
        public bool AvoidOverline;

        /// <summary>上線回避幅</summary>
        public float AvoidOverliningWidth;

        /// <summary>前後線回避フラグ</summary>
        public bool AvoidFrontAndRearline;

        #endregion

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public TextItem() {
            // ペン色は1
            PenColor = 1;
        }

        #endregion

        #region プロパティ

        /// <summary>文字列が空</summary>
        public bool Empty {
            get {
                // True until a Set overload stores drawing data. Clear does not reset the data, so
                // this stays false after Clear.
                return (this.drawingData == null);
            }
        }

        #endregion

        #region Setメソッド

        /// <summary>登録</summary>
        /// <param name="drawingData">文字列描画データ</param>
        /// <param name="point">表示位置</param>
        /// <param name="xvector">X方向ベクトル</param>
        /// <param name="yvector">Y方向ベクトル</param>
        /// <param name="viewScale">表示倍率</param>
        /// <param name="standardScale">基準尺度</param>
        public void Set(ValleLia.Drawing.Text.DrawingData drawingData, PointF point, ValleLia.Math.Point xvector, ValleLia.Math.Point yvector, float viewScale, float standardScale) {
            // This overload stores a non-empty string, two ideographic spaces in place of null or
            // empty. The angle overload has no such step, which is why Draw and Export still check
            // for empty strings.
            if (string.IsNullOrEmpty(drawingData.String)) {
                drawingData.String = "　　";
            }
            this.drawingData = drawingData;
            // The matrix is created once and reused; Reset returns it to identity so each Set
            // starts from scratch rather than stacking on the previous placement.
            if (this.mat == null) {
                this.mat = new System.Drawing.Drawing2D.Matrix();
            }
            this.mat.Reset();
            ValleLia.Math.Point xv = xvector;
            ValleLia.Math.Point yv = yvector;
            // xv and yv are turned by the negated angle of the X vector so that the X vector lies
            // along the X axis. The matrix then rotates by the same value, and the remaining shear
            // and scale are read from the turned vectors.
            var angle = -xvector.AngleXY();
            xv.RotateZ(angle);
            yv.RotateZ(angle);
            // The position's Y is negated before translating, so the text is placed in a space
            // whose Y axis is flipped relative to the input point.
            var y = -point.Y;
            // System.Drawing Matrix operations prepend by default, so points go through them in
            // reverse call order: the character scale at the end applies first, then vector scale,
            // shear, rotation and finally this translation.
            this.mat.Translate(point.X, y);
            this.mat.Rotate((float)angle);
            // The shear factor -yv.X / yv.Y, together with the Y scale of yv.Y, makes the text's
            // vertical axis follow the turned Y vector. For example, a turned Y vector of (0.5, 1)
            // gives a factor of -0.5.
            this.mat.Shear((float)(-yv.X / yv.Y), 0F);
            this.mat.Scale((float)xv.X, (float)yv.Y);
            // Only magnitudes are wanted for the character size below; a negative component from a
            // mirrored vector would otherwise make the size negative.
            var valx = xv.X;
            if (valx < 0) {
                xv.X = -valx;
            }
            var valy = yv.Y;
            if (valy < 0) {
                yv.Y = -valy;
            }
            // Scaled text with a standard scale multiplies by both scales, scaled text with a zero
            // standard scale takes the data's dimensions as is, and unscaled text multiplies by
            // the view scale only. Example: width 3.5, standard scale 100, view scale 0.01 gives
            // 3.5.
            if (this.drawingData.Scaling == true) {
                if (standardScale == 0) {
                    this.characterWidth = this.drawingData.CharacterWidth;
                    this.characterHeight = this.drawingData.CharacterHeight;
                }
                else {
                    this.characterWidth = this.drawingData.CharacterWidth * standardScale * viewScale;
                    this.characterHeight = this.drawingData.CharacterHeight * standardScale * viewScale;
                }
            }
            else {
                this.characterWidth = this.drawingData.CharacterWidth * viewScale;
                this.characterHeight = this.drawingData.CharacterHeight * viewScale;
            }
            // Draw sets the font at size 1000, so dividing by 1000 maps 1000 font units onto the
            // derived character width and height. Export cancels this factor again with 1000 /
            // characterHeight.
            this.mat.Scale(this.characterWidth / 1000F, this.characterHeight / 1000F);
            // The size used for the visibility thresholds is the smaller drawn dimension. For
            // example, xv.X 2, yv.Y 1, width 3 and height 4 give min(6, 4) = 4.
            this.characterSize = (float)System.Math.Min((float)xv.X * this.characterWidth, (float)yv.Y * this.characterHeight);
            // KeepAlive keeps this instance reachable until the method has finished with its
            // fields.
            GC.KeepAlive(this);
        }

        /// <summary>登録</summary>
        /// <param name="drawingData">文字列描画データ</param>
        /// <param name="point">表示位置</param>
        /// <param name="xvector">X方向ベクトル</param>
        /// <param name="yvector">Y方向ベクトル</param>
        /// <param name="viewScale">表示倍率</param>
        public void Set(ValleLia.Drawing.Text.DrawingData drawingData, PointF point, ValleLia.Math.Point xvector, ValleLia.Math.Point yvector, float viewScale) {
            // A standard scale of 0 selects the branch that uses the data's character dimensions
            // unchanged when Scaling is set.
            this.Set(drawingData, point, xvector, yvector, viewScale, 0F);
        }

        /// <summary>登録</summary>
        /// <param name="drawingData">文字列描画データ</param>
        /// <param name="point">表示位置</param>
        /// <param name="angle">回転角度</param>
        /// <param name="viewScale">表示値スケール</param>
        /// <param name="standardScale">基準尺度</param>
        public void Set(ValleLia.Drawing.Text.DrawingData drawingData, PointF point, float angle, float viewScale, float standardScale) {
            // Unlike the vector overload, this one stores the string as given, so an empty string
            // remains empty and Draw and Export skip the glyphs.
            this.drawingData = drawingData;
            if (this.mat == null) {
                this.mat = new System.Drawing.Drawing2D.Matrix();
            }
            this.mat.Reset();
            var y = -point.Y;
            this.mat.Translate(point.X, y);
            // Matrix.Rotate takes degrees, so angle is in degrees. It is applied negated, and no
            // shear or vector scale follows.
            this.mat.Rotate(-angle);
            if (this.drawingData.Scaling == true) {
                if (standardScale == 0) {
                    this.characterWidth = this.drawingData.CharacterWidth;
                    this.characterHeight = this.drawingData.CharacterHeight;
                }
                else {
                    this.characterWidth = this.drawingData.CharacterWidth * standardScale * viewScale;
                    this.characterHeight = this.drawingData.CharacterHeight * standardScale * viewScale;
                }
            }
            else {
                this.characterWidth = this.drawingData.CharacterWidth * viewScale;
                this.characterHeight = this.drawingData.CharacterHeight * viewScale;
            }
            this.mat.Scale(this.characterWidth / 1000F, this.characterHeight / 1000F);
            // With no direction vectors the character size is simply the smaller of the two
            // dimensions; for example, width 3 and height 4 give 3.
            this.characterSize = (float)System.Math.Min(this.characterWidth, this.characterHeight);
            GC.KeepAlive(this);
        }

        /// <summary>登録</summary>
        /// <param name="drawingData">文字列描画データ</param>
        /// <param name="point">表示位置</param>
        /// <param name="angle">回転角度</param>
        /// <param name="viewScale">表示値スケール</param>
        public void Set(ValleLia.Drawing.Text.DrawingData drawingData, PointF point, float angle, float viewScale) {
            // Delegates with a standard scale of 0, the same default used by the vector overload
            // without one.
            this.Set(drawingData, point, angle, viewScale, 0F);
        }

        /// <summary>要素を追加</summary>
        /// <param name="item">要素</param>
        public void AddDecorationItem(GdiItem item) {
            // Null items and items reporting Empty are ignored and leave the decoration range
            // unchanged.
            if (item == null) { return; }
            if (item.Empty) {
                GC.KeepAlive(this);
                return;
            }
            // The collection is created on the first non-empty item.
            if (this.decorationGdiItems == null) {
                this.decorationGdiItems = new GdiItems();
            }
            // Add returns the added item's range, which is merged into the running decoration
            // range.
            var range = this.decorationGdiItems.Add(item);
            // The flag tells whether decorationDrawRange holds a real range yet. Uniting with the
            // default rectangle would stretch the range to include the origin, so the first range
            // is taken as is.
            if (this.enableDecorationDrawRange == false) {
                this.decorationDrawRange = range;
                this.enableDecorationDrawRange = true;
            }
            else {
                // Later items widen the range. For example, (0,0,10,5) and (8,2,6,6) unite to
                // (0,0,14,8).
                var drawRange = RectangleF.Union(range, this.decorationDrawRange);
                this.decorationDrawRange = drawRange;
            }
            GC.KeepAlive(this);
        }

        /// <summary>描画要素を設定</summary>
        /// <param name="items">要素</param>
        /// <param name="drawRange">描画領域</param>
        public void SetGdiItems(GdiItems items, RectangleF drawRange) {
            // A null collection leaves the current items and range unchanged. A non-null one
            // replaces the previous collection without clearing it.
            if (items == null) { return; }
            this.gdiItems = items;
            this.gdiItemsDrawRange = drawRange;
            // The items' range is folded into DrawRange. UpdateDrawRange rebuilds DrawRange from
            // the corners and the decoration range only, so calling it afterwards drops this
            // range.
            var range = RectangleF.Union(drawRange, this.DrawRange);
            this.DrawRange = range;
            GC.KeepAlive(this);
        }

        #endregion

        #region 解放

        /// <summary>解放</summary>
        public void Clear() {
            // Each collection is cleared and released, and the matrix is disposed. drawingData is
            // kept, so a Set overload must run again to recreate the matrix before GetEdge, Draw
            // or Export use it.
            var decoration = this.decorationGdiItems;
            if (decoration != null) {
                decoration.Clear();
                this.decorationGdiItems = null;
            }
            var items = this.gdiItems;
            if (items != null) {
                items.Clear();
                this.gdiItems = null;
            }
            var matrix = this.mat;
            if (matrix != null) {
                matrix.Dispose();
                this.mat = null;
            }
        }

        #endregion

        #region 描画用メソッド

        /// <summary>描画領域の更新</summary>
        internal void UpdateDrawRange() {
            // DrawRange becomes the axis-aligned box around the four transformed corners, then
            // widened by the decoration range when one is recorded.
            var points = this.GetEdge();
            // Starting from a zero-size rectangle at the first corner keeps the origin out of the
            // box. For example, corners (2,3), (6,3), (6,5) and (2,5) give (2,3,4,2).
            var rect = new RectangleF(points[0].X, points[0].Y, 0, 0);
            var rectAdd = new RectangleF(points[1].X, points[1].Y, 0, 0);
            var setRect = RectangleF.Union(rect, rectAdd);
            this.DrawRange = setRect;
            rect = new RectangleF(points[2].X, points[2].Y, 0, 0);
            setRect = RectangleF.Union(this.DrawRange, rect);
            this.DrawRange = setRect;
            rect = new RectangleF(points[3].X, points[3].Y, 0, 0);
            setRect = RectangleF.Union(this.DrawRange, rect);
            this.DrawRange = setRect;
            if (this.enableDecorationDrawRange == true) {
                setRect = RectangleF.Union(this.decorationDrawRange, this.DrawRange);
                this.DrawRange = setRect;
            }
            GC.KeepAlive(this);
        }

        /// <summary>指定領域内または交差しているか</summary>
        /// <param name="angle">角度(指定領域の角度)</param>
        /// <param name="range">指定領域</param>
        /// <returns>true=指定領域内または交差している,false=指定領域内でない</returns>
        internal bool Contains(double angle, RectangleF range) {
            // All four corners, turned by the given angle into the frame of the range, must lie in
            // it. RectangleF.Contains counts the left and top edges as inside and the right and
            // bottom edges as outside.
            var pointFs = this.GetEdge();
            ValleLia.Math.Point p0 = pointFs[0];
            ValleLia.Math.Point p1 = pointFs[1];
            ValleLia.Math.Point p2 = pointFs[2];
            ValleLia.Math.Point p3 = pointFs[3];
            p0.RotateZ(angle);
            p1.RotateZ(angle);
            p2.RotateZ(angle);
            p3.RotateZ(angle);
            var p0f = (PointF)p0;
            if (range.Contains(p0f)) {
                var p1f = (PointF)p1;
                if (range.Contains(p1f)) {
                    var p2f = (PointF)p2;
                    if (range.Contains(p2f)) {
                        var p3f = (PointF)p3;
                        if (range.Contains(p3f)) {
                            // The text corners alone are not enough: when present, the decoration
                            // and GDI collections must also report containment.
                            var decoration = this.decorationGdiItems;
                            if (decoration != null) {
                                if (!decoration.Contains(angle, range)) {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                            var items = this.gdiItems;
                            if (items != null) {
                                if (!items.Contains(angle, range)) {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>指定領域内または交差しているか</summary>
        /// <param name="range">指定領域</param>
        /// <returns>true=指定領域内または交差している,false=指定領域内でない</returns>
        internal bool Contains(RectangleF range) {
            // Same test as the angled overload without turning the corners; the && chain stops at
            // the first corner outside the range.
            var pointFs = this.GetEdge();
            var contains = range.Contains(pointFs[0]) && 
                range.Contains(pointFs[1]) && 
                range.Contains(pointFs[2]) && 
                range.Contains(pointFs[3]);
            if (contains) {
                var decoration = this.decorationGdiItems;
                if (decoration != null) {
                    if (!decoration.Contains(range)) {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                var items = this.gdiItems;
                if (items != null) {
                    if (!items.Contains(range)) {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>指定領域内または交差しているか</summary>
        /// <param name="angle">角度(指定領域の角度)</param>
        /// <param name="range">指定領域</param>
        /// <returns>true=指定領域内または交差している,false=指定領域内でない</returns>
        internal bool Intersects(double angle, RectangleF range) {
            // Returns true when any edge of the turned quadrilateral crosses the range, or when
            // none does but the range centre lies within the quadrilateral. Otherwise only the
            // item collections can make the result true.
            var pointFs = this.GetEdge();
            ValleLia.Math.Point p0 = pointFs[0];
            ValleLia.Math.Point p1 = pointFs[1];
            ValleLia.Math.Point p2 = pointFs[2];
            ValleLia.Math.Point p3 = pointFs[3];
            ValleLia.Math.Point p4 = new ValleLia.Math.Point();
            p0.RotateZ(angle);
            p1.RotateZ(angle);
            p2.RotateZ(angle);
            p3.RotateZ(angle);
            // Z is cleared so the distances below depend on X and Y only.
            p0.Z = 0;
            p1.Z = 0;
            p2.Z = 0;
            p3.Z = 0;
            // Line.Distance is used with the third point measured against the line through the
            // first two. line1 and line2 are thus the gaps between opposite sides: p3 from edge
            // p0-p1, and p1 from edge p0-p3.
            var line1 = ValleLia.Math.Line.Distance(p0, p1, p3);
            var line2 = ValleLia.Math.Line.Distance(p0, p3, p1);
            // p4 is the centre of the range; for example, range (10,20,4,6) gives (12,23).
            p4 = range.Location;
            p4.X += range.Width * 0.5;
            p4.Y += range.Height * 0.5;
            // The centre's distances to the four sides are summed. Inside a parallelogram, the
            // distances to each pair of opposite sides add up to the gap between them, so the sum
            // is near line1 + line2 only when the centre is inside.
            var p11 = ValleLia.Math.Line.Distance(p0, p1, p4);
            var p22 = ValleLia.Math.Line.Distance(p2, p3, p4);
            var p33 = ValleLia.Math.Line.Distance(p0, p3, p4);
            var p44 = ValleLia.Math.Line.Distance(p1, p2, p4) + (p22 + p11 + p33);
            var p01 = (PointF)p1;
            var p02 = (PointF)p0;
            // Edges are tested in order p0-p1, p1-p2, p2-p3, p3-p0. The first crossing skips the
            // rest and falls through to return true.
            var crossP0P1 = ValleLia.Math.Calc.Intersects(range, p02, p01);
            if (crossP0P1 == false) {
                var p2f = (PointF)p2;
                var p1f = (PointF)p1;
                var crossP1P2 = ValleLia.Math.Calc.Intersects(range, p1f, p2f);
                if (crossP1P2 == false) {
                    var p3f = (PointF)p3;
                    var p2f2 = (PointF)p2;
                    var crossP2P3 = ValleLia.Math.Calc.Intersects(range, p2f2, p3f);
                    if (crossP2P3 == false) {
                        var p0f = (PointF)p0;
                        var p3f2 = (PointF)p3;
                        var crossP3P0 = ValleLia.Math.Calc.Intersects(range, p3f2, p0f);
                        if (crossP3P0 == false) {
                            // A sum not near line1 + line2 puts the centre outside, so the
                            // collections decide. A near sum falls through to true.
                            if (ValleLia.Math.Calc.IsNearValue(p44, (line2 + line1)) == false) {
                                var decoration = this.decorationGdiItems;
                                if (decoration != null) {
                                    if (decoration.Intersects(angle, range)) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                                var items = this.gdiItems;
                                if (items != null) {
                                    if (items.Intersects(angle, range)) {
                                        GC.KeepAlive(this);
                                        return true;
                                    }
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>指定領域内または交差しているか</summary>
        /// <param name="range">指定領域</param>
        /// <returns>true=指定領域内または交差している,false=指定領域内でない</returns>
        internal bool Intersects(RectangleF range) {
            // Same test as the angled overload on the unturned corners, except that all four edge
            // crossings are computed up front instead of stopping at the first.
            var pointFs = this.GetEdge();
            ValleLia.Math.Point p0 = pointFs[0];
            ValleLia.Math.Point p1 = pointFs[1];
            ValleLia.Math.Point p2 = pointFs[2];
            ValleLia.Math.Point p3 = pointFs[3];
            ValleLia.Math.Point p4 = new ValleLia.Math.Point();
            p0.Z = 0;
            p1.Z = 0;
            p2.Z = 0;
            p3.Z = 0;
            var line1 = ValleLia.Math.Line.Distance(p0, p1, p3);
            var line2 = ValleLia.Math.Line.Distance(p0, p3, p1);
            p4 = range.Location;
            p4.X += range.Width * 0.5;
            p4.Y += range.Height * 0.5;
            var p11 = ValleLia.Math.Line.Distance(p0, p1, p4);
            var p22 = ValleLia.Math.Line.Distance(p2, p3, p4);
            var p33 = ValleLia.Math.Line.Distance(p0, p3, p4);
            var p44 = ValleLia.Math.Line.Distance(p1, p2, p4) + (p22 + p11 + p33);
            var crossResult0 = ValleLia.Math.Calc.Intersects(range, pointFs[0], pointFs[1]);
            var crossResult1 = ValleLia.Math.Calc.Intersects(range, pointFs[1], pointFs[2]);
            var crossResult2 = ValleLia.Math.Calc.Intersects(range, pointFs[2], pointFs[3]);
            var crossResult3 = ValleLia.Math.Calc.Intersects(range, pointFs[3], pointFs[0]);
            if (crossResult0 == false && 
                crossResult1 == false && 
                crossResult2 == false && 
                crossResult3 == false) {
                if (ValleLia.Math.Calc.IsNearValue(p44, (line2 + line1)) == false) {
                    var decoration = this.decorationGdiItems;
                    if (decoration != null) {
                        if (decoration.Intersects(range)) {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    var items = this.gdiItems;
                    if (items != null) {
                        if (items.Intersects(range)) {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>文字列を描画</summary>
        /// <param name="drawingResource">描画に必要な資源</param>
        internal void Draw(DrawingResource drawingResource) {
            // Without drawing data, or with an empty string, nothing is drawn, including the item
            // collections.
            var drawData = this.drawingData;
            if (drawData == null) { return; }
            var str = drawData.String;
            if (string.IsNullOrEmpty(str)) {
                GC.KeepAlive(this);
                return;
            }
            var points = drawData.Points;
            var drawMinimumSize = (float)drawingResource.DrawMinimumSize;
            // Both sides must be below the minimum to skip, so a long thin string still draws.
            // This return also skips the item collections.
            if (this.DrawRange.Width < drawMinimumSize && this.DrawRange.Height < drawMinimumSize) {
                //If rectangle is smaller than the drawing minimum value, non drawing.
                GC.KeepAlive(this);
                return;
            }
            var charSize = this.characterSize;
            // Glyphs and background are drawn only when the character size is positive and reaches
            // DrawMinimumSize; the item collections below are drawn either way.
            if (charSize > 0 && charSize >= drawMinimumSize) {
                // The current transform is cloned so it can be restored once the text is drawn.
                var transform = drawingResource.Graphics.Transform.Clone();
                try {
                    // Set whole: Mono's MultiplyTransform moves the clip the wrong way round, and
                    // the glyphs fell outside it.
                    var textTransform = transform.Clone();
                    // Multiply prepends by default, so the text matrix is applied to points before
                    // the existing Graphics transform.
                    textTransform.Multiply(this.mat);
                    drawingResource.Graphics.Transform = textTransform;
                }
                catch (Exception) {
                    // If building or setting the transform fails, the old one is restored and the
                    // method returns, skipping the background, glyphs and item collections.
                    drawingResource.Graphics.Transform = transform;
                    GC.KeepAlive(this);
                    return;
                }
                if (this.Background == true) {
                    // The background is filled in text-local units, since the text transform is
                    // already set. It covers the data's Range, trimmed away from an underline or
                    // overline.
                    var backgroundBrush = new SolidBrush(drawingResource.BackgroundColor);
                    try {
                        var data = drawData;
                        RectangleF range = data.Range;
                        var avoidUnderline = this.AvoidUnderline;
                        if (avoidUnderline == true || this.AvoidOverline == true) {
                            var drawData_Height = data.CharacterHeight;
                            // value is 1 / Scale converted into text-local units, where 1000 units
                            // span CharacterHeight. For example, Scale 4 and CharacterHeight 2.5
                            // give 100. Unscaled text is further divided by the viewport scale.
                            var value = 1.0 / drawingResource.Scale / drawData_Height * 1000.0;
                            var scaling = data.Scaling;
                            if (scaling == false) {
                                var viewport = drawingResource.Viewport;
                                if (viewport != null) {
                                    value = value / viewport.Scale;
                                }
                            }
                            var isPrint = (drawingResource.Mode == DrawingResource.ModeFlags.Print);
                            // When printing, or when pen widths are not fixed, the line width
                            // itself is also kept clear. lineValue converts it into text-local
                            // units; for example, width 0.25 with height 2.5 gives 100.
                            if (isPrint == true || drawingResource.FixPenWidth == false) {
                                var lineValue = 1.0 / drawData_Height * 1000.0;
                                if (scaling == false) {
                                    var lineViewport = drawingResource.Viewport;
                                    if (lineViewport != null) {
                                        lineValue = lineValue / lineViewport.Scale;
                                    }
                                }
                                float lineWidth;
                                // When both flags are set, only the underline width and side are
                                // used.
                                if (avoidUnderline == true) {
                                    lineWidth = this.AvoidUnderliningWidth * (float)lineValue;
                                }
                                else {
                                    lineWidth = this.AvoidOverliningWidth * (float)lineValue;
                                }
                                if (isPrint == false) {
                                    // On screen the trimmed width is capped at half of MaxPenWidth
                                    // in the same units as value. For example, MaxPenWidth 3 and
                                    // value 100 cap it at 150.
                                    var maxWidth = (float)(drawingResource.MaxPenWidth * 0.5 * value);
                                    if (lineWidth > maxWidth) {
                                        lineWidth = maxWidth;
                                    }
                                }
                                // Underline avoidance pulls the bottom edge up; overline avoidance
                                // moves the top edge down without reducing the height.
                                if (avoidUnderline == true) {
                                    range.Height = (float)(range.Height - lineWidth);
                                }
                                else {
                                    range.Y = (float)(range.Y + lineWidth);
                                }
                                // With front-and-rear avoidance both sides are pulled in by the
                                // same width, so the width shrinks by twice that amount.
                                if (this.AvoidFrontAndRearline == true) {
                                    range.Width = (float)(range.Width - lineWidth * 2.0);
                                    range.X = (float)(range.X + lineWidth);
                                }
                            }
                            // A further margin of value is always trimmed on the chosen side,
                            // including when the line width step above is skipped.
                            var pixelWidth = (float)value;
                            if (this.AvoidUnderline == true) {
                                range.Height = (float)(range.Height - pixelWidth);
                            }
                            else {
                                range.Y = (float)(range.Y + pixelWidth);
                            }
                            if (this.AvoidFrontAndRearline == true) {
                                range.Width = (float)(range.Width - (float)(value * 2.0));
                                range.X = (float)(range.X + pixelWidth);
                            }
                        }
                        drawingResource.Graphics.FillRectangle(backgroundBrush, range);
                    }
                    catch (Exception) {
                    }
                    finally {
                        // The brush is disposed whether the fill succeeded or an exception was
                        // swallowed.
                        if (backgroundBrush != null) {
                            backgroundBrush.Dispose();
                        }
                    }
                }
                //Draw character
                var minPenWidth = (float)(1 / drawingResource.Scale);
                // Glyphs are drawn only if the character size reaches TextMinimumSize, raised to
                // at least 1 / Scale. Below that, each character is drawn as an outline box.
                var textMinimumSize = drawingResource.TextMinimumSize;
                if (textMinimumSize < minPenWidth) {
                    textMinimumSize = minPenWidth;
                }
                // Points and Ranges need one entry per character of String. An index past their
                // end throws inside the try and ends the loop without an error.
                if (points != null && points.Length > 0) {
                    if (charSize >= textMinimumSize) {

                        // The font is set at size 1000 to match the 1/1000 character scale in the
                        // matrix, so glyph units are text-local units.
                        drawingResource.SetBrush(PenColor);
                        drawingResource.SetFont(drawData.FamilyName, 1000F, drawData.FontStyle);
                        try {
                            for (int j = 0; j < drawData.String.Length; j++) {
                                // The private-use characters U+F8FF and U+F8FE are drawn as
                                // triangle outlines, 1600 by 600 local units, centred half a range
                                // width and height from the character's point. Bold widens the pen
                                // from 50 to 75, and italic shifts one vertex by 600 / 3 = 200.
                                if (drawData.String[j] == '\uF8FF' || drawData.String[j] == '\uF8FE') {
                                    SizeF size = new SizeF(1600, 600);
                                    var adjustment = 50F;
                                    var italicsAdjustment = 0F;
                                    if (drawData.FontStyle.HasFlag(FontStyle.Bold)) {
                                        adjustment = 75F;
                                    }
                                    if (drawData.FontStyle.HasFlag(FontStyle.Italic)) {
                                        italicsAdjustment = (size.Height / 3F);
                                    }
                                    Pen pen = new Pen(drawingResource.Brush.Color);
                                    pen.Width = adjustment;
                                    var w2 = (drawData.Ranges[j].Width * 0.5);
                                    var xP = (float)((drawData.Points[j].X + w2));
                                    var h2 = (drawData.Ranges[j].Height * 0.5);
                                    var y = (float)((drawData.Points[j].Y + h2));
                                    var po = new PointF[3];
                                    // In vertical text the triangle is laid on its side by
                                    // swapping the roles of width and height.
                                    if (drawData.StringFormat.FormatFlags.HasFlag(StringFormatFlags.DirectionVertical)) {
                                        if (drawData.String[j] == '\uF8FF') {
                                            po[0] = new PointF((float)(size.Height * 0.5 + xP), (float)(size.Width * 0.5 + y + italicsAdjustment));
                                            po[1] = new PointF((float)(xP - size.Height * 0.5), (float)(size.Width * 0.5 + y));
                                            po[2] = new PointF((float)(xP - size.Height * 0.5), (float)(y - size.Width * 0.5));
                                        }
                                        else {
                                            po[0] = new PointF((float)(size.Height * 0.5 + xP), (float)(y - size.Width * 0.5 + italicsAdjustment));
                                            po[1] = new PointF((float)(xP - size.Height * 0.5), (float)(y - size.Width * 0.5));
                                            po[2] = new PointF((float)(xP - size.Height * 0.5), (float)(y + size.Width * 0.5));
                                        }
                                    }
                                    else {
                                        // Horizontal U+F8FF gives (xP - 800, y + 300), (xP + 800,
                                        // y + 300), (xP + 800 + italic shift, y - 300); U+F8FE
                                        // mirrors this around xP.
                                        if (drawData.String[j] == '\uF8FF') {
                                            po[0] = new PointF((float)(xP - size.Width * 0.5), (float)(size.Height * 0.5 + y));
                                            po[1] = new PointF((float)(xP + size.Width * 0.5), (float)(size.Height * 0.5 + y));
                                            po[2] = new PointF((float)(xP + size.Width * 0.5 + italicsAdjustment), (float)(y - size.Height * 0.5));
                                        }
                                        else {
                                            po[0] = new PointF((float)(xP + size.Width * 0.5), (float)(size.Height * 0.5 + y));
                                            po[1] = new PointF((float)(xP - size.Width * 0.5), (float)(size.Height * 0.5 + y));
                                            po[2] = new PointF((float)(xP - size.Width * 0.5 + italicsAdjustment), (float)(y - size.Height * 0.5));
                                        }
                                    }
                                    drawingResource.Graphics.DrawPolygon(pen, po);
                                    pen.Dispose();
                                }
                                else if (!char.IsControl(drawData.String[j])) {
                                    // Other non-control characters are drawn one at a time at
                                    // their own points, so the data's per-character positions are
                                    // kept. Control characters are skipped.
                                    drawingResource.Graphics.DrawString(drawData.String.Substring(j, 1), drawingResource.Font, drawingResource.Brush, drawData.Points[j], drawData.StringFormat);
                                }
                            }
                        }
                        catch (Exception) {
                        }
                    }
                    else {
                        //Ignore the window is small
                        drawingResource.SetPen(PenColor, 1, 1);
                        // When the text is too small for glyphs, each character with a positive
                        // range is outlined as a rectangle offset by its point, in the pen set
                        // from PenColor.
                        try {
                            for (int j = 0; j < drawData.String.Length; j++) {
                                var width = drawData.Ranges[j].Width;
                                var height = drawData.Ranges[j].Height;
                                if (width > 0 && height > 0) {
                                    var y = (float)(drawData.Points[j].Y + drawData.Ranges[j].Y);
                                    var x = (float)(drawData.Points[j].X + drawData.Ranges[j].X);
                                    drawingResource.Graphics.DrawRectangle(drawingResource.Pen, x, y, width, height);
                                }
                            }
                        }
                        catch (Exception) {
                        }
                    }
                }
                // The saved transform is restored, so the item collections below and any later
                // drawing use the original coordinates.
                drawingResource.Graphics.Transform = transform;
            }
            // Decorations draw before GDI items, between BeginGdi and EndGdi, with Hide passed to
            // each collection.
            if (this.decorationGdiItems != null || this.gdiItems != null) {
                drawingResource.BeginGdi();
                var decoration = this.decorationGdiItems;
                if (decoration != null) {
                    decoration.Draw(drawingResource, this.Hide);
                }
                var items = this.gdiItems;
                if (items != null) {
                    items.Draw(drawingResource, this.Hide);
                }
                drawingResource.EndGdi();
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region 出力用メソッド

        /// <summary>出力</summary>
        /// <param name="exportResource">出力に必要な資源</param>
        internal void Export(ExportResource exportResource) {
            // Export follows Draw: no data or an empty string exports nothing. Unlike Draw, a
            // non-positive character size also skips the item collections.
            var drawingData = this.drawingData;
            if (drawingData == null) { return; }
            var str = drawingData.String;
            if (string.IsNullOrEmpty(str)) {
                GC.KeepAlive(this);
                return;
            }
            var pos = drawingData.Points;
            if (this.characterSize <= 0) { return; }
            var microfigureSize = exportResource.MicrofigureSize;
            // A MicrofigureSize of zero or less turns off both size thresholds. Otherwise a range
            // no larger than it on both sides is not exported.
            if (microfigureSize > 0) {
                //If rectangle is smaller than the microfigure size, non exporting.
                if (this.DrawRange.Width <= microfigureSize && 
                    this.DrawRange.Height <= microfigureSize) {
                    GC.KeepAlive(this);
                    return;
                }
            }
            var charSize = this.characterSize;
            if (charSize > 0) {
                // Text and background need a character size strictly above MicrofigureSize, where
                // Draw uses >= against its minimum.
                if (microfigureSize <= 0 || charSize > microfigureSize) {
                    if (this.Background == true) {
                        // The background corners are taken in text-local units and pushed through
                        // mat, so the exporter receives a polygon in drawing space rather than a
                        // transform.
                        var backgroundPoints = new PointF[4];
                        ValleLia.Drawing.Text.DrawingData data = drawingData;
                        RectangleF bgRange = data.Range;
                        if (this.AvoidUnderline == true || this.AvoidOverline == true) {
                            var drawData_Height = data.CharacterHeight;
                            // No Scale factor here: value only converts drawing units into
                            // text-local units, 1000 / CharacterHeight, divided by the viewport
                            // scale for unscaled text.
                            var value = 1.0 / drawData_Height * 1000.0;
                            var scaling = data.Scaling;
                            if (scaling == false) {
                                var viewport = exportResource.Viewport;
                                if (viewport != null) {
                                    value = value / viewport.Scale;
                                }
                            }
                            // The trim is AvoidUnderliningWidth plus 0.2, in text-local units, on
                            // whichever side is avoided. For example, width 0.3 and height 2.5
                            // give 0.5 × 400 = 200.
                            var heightWidth = (float)((AvoidUnderliningWidth + 0.2f) * (float)value);
                            if (this.AvoidUnderline == true) {
                                bgRange.Height -= heightWidth;
                            }
                            else {
                                bgRange.Y += heightWidth;
                            }
                            if (this.AvoidFrontAndRearline == true) {
                                bgRange.Width -= heightWidth * 2;
                                bgRange.X += heightWidth;
                            }
                        }
                        // The corners run top-left, bottom-left, bottom-right, top-right around
                        // the range.
                        backgroundPoints[0].X = bgRange.Left;
                        backgroundPoints[0].Y = bgRange.Top;
                        backgroundPoints[1].X = bgRange.Left;
                        backgroundPoints[1].Y = bgRange.Bottom;
                        backgroundPoints[2].X = bgRange.Right;
                        backgroundPoints[2].Y = bgRange.Bottom;
                        backgroundPoints[3].X = bgRange.Right;
                        backgroundPoints[3].Y = bgRange.Top;
                        this.mat.TransformPoints(backgroundPoints);
                        exportResource.SetBrushWithBackgroundColor();
                        exportResource.Exporter.ExportFill(backgroundPoints);
                    }
                    var points = drawingData.Points;
                    if (points != null && points.Length > 0) {
                        microfigureSize = exportResource.MicrofigureSize;
                        if (microfigureSize <= 0 || charSize > microfigureSize) {
                            // The font size is the character height, so the exporter works in
                            // drawing units rather than at size 1000.
                            var fontInfo = new ValleLia.Tools.ExporterFontInfo();
                            fontInfo.FamilyName = drawingData.FamilyName;
                            fontInfo.Size = this.characterHeight;
                            fontInfo.FontStyle = drawingData.FontStyle;
                            fontInfo.StringFormat = drawingData.StringFormat;
                            var textInfo = new ValleLia.Tools.ExporterTextInfo();
                            textInfo.Text = drawingData.String;
                            // The point and range arrays are cloned so the rescaling below leaves
                            // the drawing data untouched.
                            textInfo.Points = (PointF[])drawingData.Points.Clone();
                            textInfo.Ranges = (RectangleF[])drawingData.Ranges.Clone();
                            // The cloned matrix is scaled by 1000 / characterHeight, prepended,
                            // which cancels the height part of the 1/1000 factor from Set. Points
                            // and ranges are scaled by characterHeight / 1000, so each maps to the
                            // same place as in Draw.
                            var matrix = this.mat.Clone();
                            textInfo.Matrix = matrix;
                            const double standardValue = 1000;
                            var multiple = (float)(standardValue / this.characterHeight);
                            matrix.Scale(multiple, multiple);
                            double size;
                            {
                                var pointFs = textInfo.Points;
                                for (int i = 0; i < pointFs.Length; i++) {
                                    // pos is the original Points array, so each scaled value is
                                    // computed from unmodified coordinates. For example, height 5
                                    // turns X 2000 into 10.
                                    double posX = (this.characterHeight / standardValue * pos[i].X);
                                    textInfo.Points[i].X = (float)posX;
                                    double posY = (this.characterHeight / standardValue * pos[i].Y);
                                    textInfo.Points[i].Y = (float)posY;
                                }
                            }
                            {
                                var rangeFs = textInfo.Ranges;
                                // Range fields are rescaled in place in the clone, each field read
                                // before it is overwritten.
                                for (int i = 0; i < rangeFs.Length; i++) {
                                    double posX = (this.characterHeight / standardValue * rangeFs[i].X);
                                    textInfo.Ranges[i].X = (float)posX;
                                    double posY = (this.characterHeight / standardValue * rangeFs[i].Y);
                                    textInfo.Ranges[i].Y = (float)posY;
                                    size = (this.characterHeight / standardValue * rangeFs[i].Width);
                                    textInfo.Ranges[i].Width = (float)size;
                                    size = (this.characterHeight / standardValue * rangeFs[i].Height);
                                    textInfo.Ranges[i].Height = (float)size;
                                }
                            }
                            // The text is filled with PenColor as its brush.
                            exportResource.SetBrush(PenColor, false);
                            exportResource.Exporter.ExportText(fontInfo, textInfo);
                        }
                    }
                }
            }
            // Decorations are exported before GDI items, even when the character size alone was
            // too small for the text and background.
            var decoration = this.decorationGdiItems;
            if (decoration != null || this.gdiItems != null) {
                if (decoration != null) {
                    decoration.Export(exportResource);
                }
                var items = this.gdiItems;
                if (items != null) {
                    items.Export(exportResource);
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region その他のメソッド

        /// <summary>エッジを取得する</summary>
        ///<returns>4隅の座標値</returns>
        private PointF[] GetEdge() {
            // The corners of drawingData.Range run top-left, top-right, bottom-right, bottom-left.
            // Consecutive entries form the edges that Intersects tests, and entries 1 and 3 are
            // the neighbours of entry 0.
            PointF[] matPoints = new PointF[4];
            matPoints[0].X = this.drawingData.Range.X;
            matPoints[0].Y = this.drawingData.Range.Y;
            var px = drawingData.Range.X;
            var wX = (float)(drawingData.Range.Width + px);
            matPoints[1].X = wX;
            matPoints[1].Y = this.drawingData.Range.Y;
            var py = drawingData.Range.X;
            var hY = (float)(drawingData.Range.Width + py);
            matPoints[2].X = hY;
            var rY = drawingData.Range.Y;
            var hX = (float)(drawingData.Range.Height + rY);
            matPoints[2].Y = hX;
            matPoints[3].X = drawingData.Range.X;
            var dY = drawingData.Range.Y;
            var wH = (float)(drawingData.Range.Height + dY);
            matPoints[3].Y = wH;
            // TransformPoints maps the corners in place into drawing space. drawingData and mat
            // must both be set, so this works only after a Set overload and before Clear.
            this.mat.TransformPoints(matPoints);
            GC.KeepAlive(this);
            return matPoints;
        }

        #endregion

    }

}
