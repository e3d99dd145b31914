/*
 * Converts a C-section steel primitive into flat drawing primitives, and supplies its transforms,
 * bounding box, snap points and parameter exchange. Explode2D first tests the bounding box against
 * the explode range. It then takes one of two paths: with no end cuts it builds outline, break
 * line, hatch and paint from the point array returned by GetPoints; with any cut it draws from a
 * mesh built by CreateMesh. Every generated primitive is passed through its own Explode2D with the
 * same settings, and the pieces are collected into one list. Move, Rotate, Scale and Reverse
 * change only the placement, dimension and cut fields that GetPoints and CreateMesh read.
 * GetParameter and SetParameter write and read the same keys, each prefixed by targetName.
 */
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using static ValleLia.Application;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ValleLia.Primitives
{
    public partial class SteelOfCType : Primitive 
    {
        /// <summary>
        /// Returns an empty list when Contains3D reports the bounding box as Nothing against
        /// explode2DSettings.Range. Otherwise each creator's primitives are passed through
        /// Explode2D with the same settings, and only what they produce is returned. envelopeData
        /// is not read here.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // The list is created before the range test, so an out-of-range primitive yields an
            // empty list rather than null.
            PrimitiveList primitives = new PrimitiveList();

            // 二次元分解不要判定
            if (explode2DSettings.Range.Contains3D(this.GetBoundingBox()) != Math.Rectangle.ContainsRes.Nothing)
            {
                // 面頂点の方向方式の取得
                byte wDirectionPlane = this.GetDirectionFlag(this.Normal, this.Vector);
                // 面頂点の取得
                PointArray wEdge = GetPoints(this.BasePoint, this.Normal, this.Vector, 
                    this.HeightA, this.HeightB, this.ThicknessA, this.ThicknessB, this.Depth, 
                    this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, 
                    this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper);

                // When both ends have cut type None, outline, hatch and paint come straight from
                // the point array and the direction flag. If either end has a cut type, the else
                // branch draws from a mesh built from the same dimensions.
                if (CutTypeOfLower == CutTypeFlag.None &&
                    CutTypeOfUpper == CutTypeFlag.None)
                {
                    // 外見線

                    PrimitiveCreator wCreator = new PrimitiveCreator();
                    // The outline creator copies this primitive's pen, so the produced lines keep
                    // its color, width and pattern.
                    wCreator.PenColor = PenColor;
                    wCreator.PenWidth = PenWidth;
                    wCreator.PenPattern = PenPattern;
                    // The outline is built for the view given by wDirectionPlane, but it is only
                    // copied into the result inside the visibility checks below. A hidden part, or
                    // a paint-only request, therefore emits no outline.
                    this.AddDrawItemTo(wCreator, null, wEdge, wDirectionPlane);

                    // 外見線以外の処理
                    if (this.NoneShowPart == false
                        && this.HideShowPart == false
                        && explode2DSettings.PaintOnly == false)
                    {
                        // Lines are expanded when the settings do not ask for finished hidden-line
                        // output, or when this primitive sets HL_NoneHiddenLine to opt out of it.
                        if (explode2DSettings.FinishedHiddenLine == false
                            || this.HL_NoneHiddenLine == true)
                        {
                            // 外見線展開
                            foreach (Primitive wDrawPrimitive in wCreator.List)
                            {
                                // Each produced primitive inherits HL_NoneHiddenLine before its
                                // own Explode2D runs, so the opt-out carries through to the
                                // exploded pieces.
                                wDrawPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                primitives.AddRange(wDrawPrimitive.Explode2D(explode2DSettings, null));
                            }

                            //------------------------------------------------------------------
                            // Ｃ型鋼の定型切り欠き処理

                            // ブロークンあり、かつ、方向型式判定
                            if (this.HaveBrokenLine == true
                                && (wDirectionPlane == 4 || wDirectionPlane == 5 || wDirectionPlane == 6
                                || wDirectionPlane == 8 || wDirectionPlane == 9 || wDirectionPlane == 10
                                || wDirectionPlane == 16 || wDirectionPlane == 17 || wDirectionPlane == 18))
                            {
                                // Break lines use the fixed pen pattern 2, unlike the outline,
                                // which uses this primitive's PenPattern. Color and width still
                                // follow the primitive.
                                PrimitiveCreator wBrokenLine = new PrimitiveCreator();
                                wBrokenLine.PenColor = this.PenColor;
                                wBrokenLine.PenWidth = this.PenWidth;
                                wBrokenLine.PenPattern = 2;

                                // The flag is tested bit by bit: bit 4 selects the X+ side, bit 8
                                // the X- side and bit 16 both sides. Each accepted value (4–6,
                                // 8–10, 16–18) has exactly one of these bits set, so exactly one
                                // branch runs. For example, 9 = 8 + 1 selects the X- branch.
                                if ((wDirectionPlane & 4) != 0)
                                {// X+方向
                                    Math.Point wStartPoint = wEdge[13];
                                    Math.Point wEndPoint = wEdge[5];
                                    // One line is drawn from edge point 5 to edge point 13.
                                    wBrokenLine.AddLine(wEndPoint, wStartPoint);
                                }
                                else if ((wDirectionPlane & 8) != 0)
                                {// X-方向
                                    Math.Point wStartPoint = wEdge[14];
                                    Math.Point wEndPoint = wEdge[6];
                                    // The X- side uses edge points 6 and 14, drawing from 6 to 14.
                                    wBrokenLine.AddLine(wEndPoint, wStartPoint);
                                }
                                else if ((wDirectionPlane & 16) != 0)
                                {// X方向
                                    // Both sides are drawn by combining the two single-side lines:
                                    // 6 to 14 first, then 5 to 13.
                                    Math.Point wEdgeA0 = wEdge[14];
                                    Math.Point wEdgeB0 = wEdge[6];
                                    wBrokenLine.AddLine(wEdgeB0, wEdgeA0);

                                    Math.Point wEdgeA = wEdge[13];
                                    Math.Point wEdgeB = wEdge[5];
                                    wBrokenLine.AddLine(wEdgeB, wEdgeA);
                                }

                                // Break lines are expanded the same way as the outline and carry
                                // the same hidden-line opt-out.
                                foreach (Primitive wDrawPrimitive in wBrokenLine.List)
                                {
                                    wDrawPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                    primitives.AddRange(wDrawPrimitive.Explode2D(explode2DSettings, null));
                                }
                            }

                            // ハッチング展開ON/OFF指定
                            if (this.HatchStyle != 0)
                            {
                                // ハッチング線
                                short wHatchStyleNo = this.HatchStyle;
                                // The style number and pitch go to the application's hatch style
                                // table. A null result skips hatching entirely, and no error is
                                // raised.
                                float wHatchPitch = this.HatchPitch;

                                // ハッチング線種の取得
                                HatchStyle wHatchStyle = Application.HatchStyles.GetHatchStyle(wHatchStyleNo, wHatchPitch);

                                // ハッチング線種が取得出来たときのみの処理
                                if (wHatchStyle != null)
                                {
                                    // The hatch creator keeps this primitive's pen color.
                                    PrimitiveCreator wHachi = new PrimitiveCreator();
                                    wHachi.PenColor = this.PenColor;
                                    // The hatch pen width is derived from the found style and
                                    // HatchWidth, then narrowed to short.
                                    wHachi.PenWidth = (short)GetDrawingHatchPenWidth(wHatchStyle, this.HatchWidth);
                                    // The hatch pattern is fixed at 1 whatever PenPattern holds.
                                    wHachi.PenPattern = 1;
                                    // The hatch uses the same edge points and direction flag as
                                    // the outline, so it fills the same projected faces.
                                    this.AddHatchItemTo(wHachi, wHatchStyle, wEdge, wDirectionPlane);

                                    foreach (Primitive wDrawPrimitive in wHachi.List)
                                    {
                                        wDrawPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                        primitives.AddRange(wDrawPrimitive.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }

                    // 【塗りつぶし】
                    if (this.ShowPaint
                        && ((explode2DSettings.NonePaint == false) || this.AlwaysPaint == true)
                        && ((explode2DSettings.PaintOnly == false) || this.AlwaysPaint == false))
                    {
                        // Paint needs ShowPaint. The settings' NonePaint is overridden only by
                        // AlwaysPaint, and PaintOnly together with AlwaysPaint skips paint. For
                        // example, NonePaint true, PaintOnly false and AlwaysPaint true paints;
                        // PaintOnly true with AlwaysPaint true does not.
                        PrimitiveCreator wTohri = new PrimitiveCreator();
                        wTohri.PenColor = PenColor;
                        // Paint takes the color, AlphaPaint and AlwaysPaint only; pen width and
                        // pattern are not set on this creator.
                        wTohri.AlphaPaint = this.AlphaPaint;
                        wTohri.AlwaysPaint = this.AlwaysPaint;
                        this.AddPaintItemTo(wTohri, wEdge, wDirectionPlane);
                        foreach (Primitive wDrawPrimitive in wTohri.List)
                        {
                            // Unlike the line sets above, paint primitives are expanded without
                            // copying HL_NoneHiddenLine.
                            primitives.AddRange(wDrawPrimitive.Explode2D(explode2DSettings, null));
                        }
                    }
                }
                else
                {
                    // Ｃ型鋼の傾斜角度による切取状態の場合のみ
                    List<PointFArray> wPolylines = new List<PointFArray>();
                    // 作図メッシュオブジェクトの生成（外観線）
                    Math.Mesh mesh = CreateMesh(this.BasePoint, this.Normal, this.Vector, this.HeightA, this.HeightB, 
                        this.ThicknessA, this.ThicknessB, this.Depth, 
                        this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, 
                        this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper, 0.0);

                    // 線分の配列を取得
                    mesh.GetDrawLine(wPolylines, null);

                    // 外見線以外の処理
                    if (this.NoneShowPart == false &&
                        this.HideShowPart == false &&
                        explode2DSettings.PaintOnly == false)
                    {
                        // The cut branch gets its polylines from the mesh's GetDrawLine, and the
                        // mesh is built before any visibility test. The same hidden-line rule as
                        // the straight branch then decides whether the outline is emitted.
                        if (explode2DSettings.FinishedHiddenLine == false ||
                            this.HL_NoneHiddenLine == true)
                        {
                            // 外見線展開
                            PrimitiveCreator creator = new PrimitiveCreator();
                            creator.PenColor = this.PenColor;
                            creator.PenWidth = this.PenWidth;
                            creator.PenPattern = this.PenPattern;
                            // All mesh polylines are added in one call, so the outline follows the
                            // cut faces rather than the fixed edge layout.
                            creator.AddPolyline(wPolylines);
                            foreach (Primitive wDrawPrimitive in creator.List)
                            {
                                wDrawPrimitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                primitives.AddRange(wDrawPrimitive.Explode2D(explode2DSettings, null));
                            }

                            //------------------------------------------------------------------
                            // Ｃ型鋼の定型切り欠き処理

                            // ブロークンあり、かつ、方向型式判定
                            if (this.HaveBrokenLine == true
                                && (wDirectionPlane == 4 || wDirectionPlane == 5 || wDirectionPlane == 6
                                || wDirectionPlane == 8 || wDirectionPlane == 9 || wDirectionPlane == 10
                                || wDirectionPlane == 16 || wDirectionPlane == 17 || wDirectionPlane == 18))
                            {
                                // As in the straight branch, break lines here use pen pattern 2
                                // with this primitive's color and width.
                                PrimitiveCreator brokenLine = new PrimitiveCreator();
                                brokenLine.PenColor = this.PenColor;
                                brokenLine.PenWidth = this.PenWidth;
                                brokenLine.PenPattern = 2;

                                if ((wDirectionPlane & 4) != 0)
                                {// X+方向
                                    // Which edge point the break line ends at depends on the upper
                                    // cut's shape: when CutBottomOfUpper exceeds CutCenterOfUpper the
                                    // point at index 13 is used, otherwise index 26. For example,
                                    // a bottom of 30 against a center of 20 gives 13.
                                    int upper  = ((this.CutBottomOfUpper > this.CutCenterOfUpper)? 13: 26);
                                    // The lower end follows the same rule with CutBottomOfLower and
                                    // CutCenterOfLower, choosing between index 5 and index 22.
                                    int lower  = ((this.CutBottomOfLower > this.CutCenterOfLower)? 5: 22);
                                    Math.Point pt0 = wEdge[upper];
                                    Math.Point pt1 = wEdge[lower];
                                    brokenLine.AddLine(pt1, pt0);
                                }
                                else if ((wDirectionPlane & 8) != 0)
                                {// X-方向
                                    // This mirrors the X+ case but compares the Top values with
                                    // the centers. CutTopOfUpper above CutCenterOfUpper picks
                                    // index 14, else 27; CutTopOfLower above CutCenterOfLower
                                    // picks 6, else 23. Equal values pick the higher index.
                                    int upper = ((this.CutTopOfUpper > this.CutCenterOfUpper)? 14: 27);
                                    int lower = ((this.CutTopOfLower > this.CutCenterOfLower)? 6: 23);
                                    Math.Point pt0 = wEdge[upper];
                                    Math.Point pt1 = wEdge[lower];
                                    brokenLine.AddLine(pt1, pt0);
                                }
                                else if ((wDirectionPlane & 16) != 0)
                                {// X方向
                                    double center = this.CutCenterOfLower;
                                    int upper_lower = ((this.CutTopOfLower > center)? 6: 23);
                                    int lower_lower = ((this.CutBottomOfLower > center)? 5: 22);
                                    double center2 = this.CutCenterOfUpper;
                                    int upper_upper = ((this.CutTopOfUpper > center2)? 14: 27);
                                    int lower_upper = ((this.CutBottomOfUpper > center2)? 13: 26);
                                    Math.Point lowerPt0 = wEdge[upper_upper];
                                    Math.Point lowerPt1 = wEdge[upper_lower];
                                    brokenLine.AddLine(lowerPt1, lowerPt0);
                                    Math.Point upperPt0 = wEdge[lower_upper];
                                    Math.Point upperPt1 = wEdge[lower_lower];
                                    brokenLine.AddLine(upperPt1, upperPt0);
                                }

                                // Each break line inherits HL_NoneHiddenLine before being
                                // exploded.
                                foreach (Primitive primitive in brokenLine.List)
                                {
                                    primitive.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
                                    primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
                                }
                            }

                            // ハッチング展開ON/OFF指定
                            if (this.HatchStyle != 0)
                            {
                                // ハッチング線
                                short hatchStyleNo = this.HatchStyle;
                                // The hatch lookup matches the straight branch; a missing style
                                // skips hatching.
                                float hatchPitch = this.HatchPitch;

                                // ハッチング線種の取得
                                HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(hatchStyleNo, hatchPitch);

                                // ハッチング線種が取得出来たときのみの処理
                                if (hatchStyle != null)
                                {
                                    PrimitiveCreator hatchCreator = new PrimitiveCreator();
                                    hatchCreator.PenColor = this.PenColor;
                                    hatchCreator.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, this.HatchWidth);
                                    hatchCreator.PenPattern = 1;
                                    // The hatch is generated from the mesh rather than the edge
                                    // points, so it covers the cut faces.
                                    hatchCreator.AddHatch(mesh, hatchStyle);
                                    foreach (Primitive primitive in hatchCreator.List)
                                    {
                                        primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }

                    // 【塗りつぶし】
                    if (this.ShowPaint)
                    {	// 塗りつぶし処理対象
                        // These nested tests apply the same paint rule as the straight branch's
                        // single condition.
                        if ((explode2DSettings.NonePaint == false) || this.AlwaysPaint == true)
                        {	// 濃淡なしの場合は濃淡無し
                            if ((explode2DSettings.PaintOnly == false) || this.AlwaysPaint == false)
                            {	// 濃淡のみの場合は濃淡あり
                                PrimitiveCreator creator = new PrimitiveCreator();
                                creator.PenColor = this.PenColor;
                                creator.AlphaPaint = this.AlphaPaint;
                                creator.AlwaysPaint = this.AlwaysPaint;
                                // The paint is filled from the mesh, and its primitives are
                                // expanded without HL_NoneHiddenLine.
                                creator.AddPaint(mesh);
                                foreach (Primitive primitive in creator.List)
                                {
                                    primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }
            }
            // Reached on both range outcomes; an out-of-range primitive returns the empty list
            // created at the start.
            return primitives;
        }

        /// <summary>
        /// 検索用ポイントを登録
        /// </summary>
        /// <param name="searchPoints">検索用ポイント保存リスト</param>
        /// <param name="drawingSurface">描画面</param>
        public override void AddSearchPoints(SearchPoints searchPoints,  IDrawingSurface drawingSurface)
        {
            //------------------------------------
            // Ｃ型鋼単体
            PointArray pts = this.Edges;
            // 端点
            searchPoints.AddPrimitivePoint(pts[10], drawingSurface);
            // Snap data comes from the Edges array as it is when this runs, not from a new
            // GetPoints call. Indices 0–3 and 8–11 are registered as endpoints.
            searchPoints.AddPrimitivePoint(pts[11], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[3], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[2], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[9], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[8], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[0], drawingSurface);
            searchPoints.AddPrimitivePoint(pts[1], drawingSurface);
            // 中点
            searchPoints.AddPrimitivePoint((pts[8] + pts[10]) * 0.5, drawingSurface);
            // This is the midpoint of points 0 and 2, paired with the 8–10 midpoint above. For
            // example, (0,0,0) and (10,0,0) give (5,0,0).
            searchPoints.AddPrimitivePoint((pts[0] + pts[2]) * 0.5, drawingSurface);
            // 線分
            searchPoints.AddPrimitiveLine(pts[10], pts[11], drawingSurface);
            // These twelve snap lines form the ring 10-11-3-2, the ring 9-8-0-1, and the four
            // links 10-9, 11-8, 3-0 and 2-1.
            searchPoints.AddPrimitiveLine(pts[11], pts[3], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[3], pts[2], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[2], pts[10], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[9], pts[8], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[8], pts[0], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[0], pts[1], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[1], pts[9], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[10], pts[9], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[11], pts[8], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[3], pts[0], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[2], pts[1], drawingSurface);

            //------------------------------------
            // 上の切り欠き部分
            searchPoints.AddPrimitiveLine(pts[19], pts[12], drawingSurface);
            // Together these close two quads, 19-12-4-17 and 18-15-7-16. They are registered
            // whatever the cut types are.
            searchPoints.AddPrimitiveLine(pts[12], pts[4], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[4], pts[17], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[17], pts[19], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[18], pts[15], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[15], pts[7], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[7], pts[16], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[16], pts[18], drawingSurface);

            //------------------------------------
            // 下の切り欠き部分
            searchPoints.AddPrimitiveLine(pts[21], pts[25], drawingSurface);
            // These eight lines close the quads 21-25-24-20 and 26-22-23-27. Like the upper part,
            // they do not depend on the cut types.
            searchPoints.AddPrimitiveLine(pts[26], pts[22], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[20], pts[24], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[27], pts[23], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[25], pts[24], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[26], pts[27], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[22], pts[23], drawingSurface);
            searchPoints.AddPrimitiveLine(pts[21], pts[20], drawingSurface);
        }

        /// <summary>
        /// Only the base point shifts; Normal and Vector are directions and stay as they are.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            this.BasePoint += vector;
        }

        /// <summary>
        /// Base point, normal and direction vector all go through the same matrix, so the section
        /// keeps its shape. Dimensions and cut values are untouched.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            this.BasePoint *= mat;
            this.Normal    *= mat;
            this.Vector    *= mat;
        }

        /// <summary>
        /// Every length and cut offset is multiplied, and BasePoint is scaled about the origin. Cut
        /// angles and direction vectors are left as they are. For example, scale 2 turns HeightA
        /// 100 into 200 and BasePoint (10,0,0) into (20,0,0).
        /// </summary>
        public override void Scale(double scale)
        {
            this.BasePoint *= scale;
            this.HeightA *= scale;
            this.HeightB *= scale;
            this.ThicknessA *= scale;
            this.ThicknessB *= scale;
            this.Depth *= scale;
            this.CutTopOfLower *= scale;
            this.CutCenterOfLower *= scale;
            this.CutBottomOfLower *= scale;
            this.CutTopOfUpper *= scale;
            this.CutCenterOfUpper *= scale;
            this.CutBottomOfUpper *= scale;
        }

        /// <summary>
        /// This does nothing when all three flags are false. Otherwise it mirrors the placement and
        /// swaps every lower cut value with its upper counterpart.
        /// </summary>
        public override void Reverse(bool x, bool y, bool z)
        {
            if(x == true || y == true || z == true)
            {
                this.BasePoint.Reverse(x, y, z);
                this.Vector.Reverse(x, y, z);
                // Normal has its plain Reverse applied before the per-axis Reverse, unlike
                // BasePoint and Vector, which only get the per-axis call.
                this.Normal.Reverse();
                this.Normal.Reverse(x, y, z);
                // The lower values are saved first so they survive being overwritten by the upper
                // ones. All five fields (type, angle, top, center, bottom) are swapped.
                SteelOfCType.CutTypeFlag typeOfLower = this.CutTypeOfLower;
                double angleOfLower = this.CutAngleOfLower;
                double topOfLower = this.CutTopOfLower;
                double centerOfLower = this.CutCenterOfLower;
                double bottomOfLower = this.CutBottomOfLower;
                this.CutTypeOfLower = this.CutTypeOfUpper;
                this.CutAngleOfLower = this.CutAngleOfUpper;
                this.CutTopOfLower = this.CutTopOfUpper;
                this.CutCenterOfLower = this.CutCenterOfUpper;
                this.CutBottomOfLower = this.CutBottomOfUpper;
                this.CutTypeOfUpper = typeOfLower;
                this.CutAngleOfUpper = angleOfLower;
                this.CutTopOfUpper = topOfLower;
                this.CutCenterOfUpper = centerOfLower;
                this.CutBottomOfUpper = bottomOfLower;
            }
        }

        /// <summary>
        /// The box is sized in the primitive's own axes: width HeightB along Vector, height
        /// HeightA. Depth is the sum of the largest distances of two point sets from the plane
        /// through BasePoint with this Normal.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box box = new Box();
            double height = this.HeightA;
            // The local named thickness holds HeightB. It is both the box width and the HeightB
            // argument to GetPoints.
            double thickness = this.HeightB;
            box.Width = thickness;
            box.Height = height;
            box.Normal = this.Normal;
            box.Vector = this.Vector;
            PointArray points = GetPoints(this.BasePoint, this.Normal, this.Vector, 
                height, thickness, ThicknessA, ThicknessB, Depth, 
                    this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, 
                    this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper);
            Plane plane = new Plane();
            plane.Point = this.BasePoint;
            plane.Normal = this.Normal;
            // Each array lists twelve point indices. The first set measures how far the geometry
            // reaches on one side of the base plane, the second the other.
            int[] lowerIndexes = {0, 1, 7, 16, 23, 20, 22, 21, 4, 17, 3, 2};
            int[] upperIndexes = { 8, 9, 15, 18, 27, 24, 26, 25, 12, 19, 11, 10 };
            // Both maxima start at 0, so a set whose distances are all zero or negative adds
            // nothing to the depth.
            double lowerDistance = 0;
            for (int index = 0; index < lowerIndexes.Length; index++)
            {
                Math.Point point = points[lowerIndexes[index]];
                double distance = plane.GetDistance(point);
                if (lowerDistance < distance)
                    lowerDistance = distance;
            }
            double upperDistance = 0;
            for (int index = 0; index < upperIndexes.Length; index++)
            {
                Math.Point point = points[upperIndexes[index]];
                double distance = plane.GetDistance(point);
                if (upperDistance < distance)
                    upperDistance = distance;
            }
            // For example, maxima of 30 and 70 give a depth of 100.
            box.Depth = lowerDistance + upperDistance;
            Math.Point offset0 = this.Normal * lowerDistance;
            Math.Point offset1 = this.Vector * this.HeightB / 2;
            Math.Point offset2 = this.YVector * this.HeightA / 2;
            // The center is BasePoint minus YVector·HeightA/2, plus Vector·HeightB/2, minus
            // Normal·lowerDistance. For example, BasePoint at the origin with HeightA 100, HeightB
            // 50 and lowerDistance 30 gives −50·YVector + 25·Vector − 30·Normal.
            Math.Point center = this.BasePoint - offset2 + offset1 - offset0;
            box.Center = center;
            return box;
        }

        /// <summary>
        /// Twenty-six values are written, each under targetName followed by the field name.
        /// SetParameter reads the same names in the same order, so the two round-trip.
        /// </summary>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<short>(targetName + "PenColor", PenColor);
            parameter.SetValue<short>(targetName + "PenWidth", PenWidth);
            parameter.SetValue<short>(targetName + "PenPattern", PenPattern);
            parameter.SetValue<short>(targetName + "HatchStyle", HatchStyle);
            parameter.SetValue<float>(targetName + "HatchPitch", HatchPitch);
            parameter.SetValue<short>(targetName + "HatchWidth", HatchWidth);
            parameter.SetValue<uint>(targetName + "CGColor", CGColor);
            parameter.SetValue<Math.Point>(targetName + "BasePoint", this.BasePoint);
            parameter.SetValue<Math.Point>(targetName + "Normal", this.Normal);
            parameter.SetValue<Math.Point>(targetName + "Vector", this.Vector);
            parameter.SetValue<double>(targetName + "HeightA", this.HeightA);
            parameter.SetValue<double>(targetName + "HeightB", this.HeightB);
            parameter.SetValue<double>(targetName + "ThicknessA", this.ThicknessA);
            parameter.SetValue<double>(targetName + "ThicknessB", this.ThicknessB);
            parameter.SetValue<double>(targetName + "Depth", this.Depth);
            parameter.SetValue<bool>(targetName + "HaveBrokenLine", this.HaveBrokenLine);
            parameter.SetValue<SteelOfCType.CutTypeFlag>(targetName + "CutTypeOfLower", this.CutTypeOfLower);
            parameter.SetValue<double>(targetName + "CutAngleOfLower", this.CutAngleOfLower);
            parameter.SetValue<double>(targetName + "CutTopOfLower", this.CutTopOfLower);
            parameter.SetValue<double>(targetName + "CutCenterOfLower", this.CutCenterOfLower);
            parameter.SetValue<double>(targetName + "CutBottomOfLower", this.CutBottomOfLower);
            parameter.SetValue<SteelOfCType.CutTypeFlag>(targetName + "CutTypeOfUpper", this.CutTypeOfUpper);
            parameter.SetValue<double>(targetName + "CutAngleOfUpper", this.CutAngleOfUpper);
            parameter.SetValue<double>(targetName + "CutTopOfUpper", this.CutTopOfUpper);
            parameter.SetValue<double>(targetName + "CutCenterOfUpper", this.CutCenterOfUpper);
            parameter.SetValue<double>(targetName + "CutBottomOfUpper", this.CutBottomOfUpper);
        }

        /// <summary>
        /// Fields are read by reference under the same keys GetParameter writes, including both cut
        /// types as CutTypeFlag.
        /// </summary>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "BasePoint", ref this.BasePoint);
            parameter.GetValue(targetName + "Normal", ref this.Normal);
            parameter.GetValue(targetName + "Vector", ref this.Vector);
            parameter.GetValue(targetName + "HeightA", ref this.HeightA);
            parameter.GetValue(targetName + "HeightB", ref this.HeightB);
            parameter.GetValue(targetName + "ThicknessA", ref this.ThicknessA);
            parameter.GetValue(targetName + "ThicknessB", ref this.ThicknessB);
            parameter.GetValue(targetName + "Depth", ref this.Depth);
            parameter.GetValue(targetName + "HaveBrokenLine", ref this.HaveBrokenLine);
            parameter.GetValue<SteelOfCType.CutTypeFlag>(targetName + "CutTypeOfLower", ref this.CutTypeOfLower);
            parameter.GetValue(targetName + "CutAngleOfLower", ref this.CutAngleOfLower);
            parameter.GetValue(targetName + "CutTopOfLower", ref this.CutTopOfLower);
            parameter.GetValue(targetName + "CutCenterOfLower", ref this.CutCenterOfLower);
            parameter.GetValue(targetName + "CutBottomOfLower", ref this.CutBottomOfLower);
            parameter.GetValue<SteelOfCType.CutTypeFlag>(targetName + "CutTypeOfUpper", ref this.CutTypeOfUpper);
            parameter.GetValue(targetName + "CutAngleOfUpper", ref this.CutAngleOfUpper);
            parameter.GetValue(targetName + "CutTopOfUpper", ref this.CutTopOfUpper);
            parameter.GetValue(targetName + "CutCenterOfUpper", ref this.CutCenterOfUpper);
            parameter.GetValue(targetName + "CutBottomOfUpper", ref this.CutBottomOfUpper);
        }

        /// <summary>
        /// Only the base point is exposed as the parametric point.
        /// </summary>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue<Math.Point>(targetName + "BasePoint", this.BasePoint);
        }

        /// <summary>
        /// The local axes are ordered Vector, YVector, Normal to match X, Y, Z. GetNearAxis picks
        /// the one closest to the requested base axis. X writes HeightB, Y writes HeightA and Z
        /// writes Depth; any other result writes nothing.
        /// </summary>
        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, 
            SettingsProvider parameter)
        {
            Math.Point[] vectorThisAxis = { this.Vector, this.YVector, this.Normal };
            switch(this.GetNearAxis(axis, vectorBaseAxis, vectorThisAxis))
            {
            case Primitive.ParameterAxis.X:
                {
                    double heightB = this.HeightB;
                    parameter.SetValue<double>(targetName + "HeightB", heightB);
                    break;
                }
            case Primitive.ParameterAxis.Y:
                {
                    double heightA = this.HeightA;
                    parameter.SetValue<double>(targetName + "HeightA", heightA);
                    break;
                }
            case Primitive.ParameterAxis.Z:
                {
                    double depth = this.Depth;
                    parameter.SetValue<double>(targetName + "Depth", depth);
                    break;
                }
            }
        }

        /// <summary>
        /// These getters and the setters below pass the style fields straight through, with no
        /// range checks.
        /// </summary>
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
            return this.HatchStyle;
        }

        public override float GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override short GetHatchWidth()
        {
            return this.HatchWidth;
        }

        public override uint GetCGColor()
        {
            return this.CGColor;
        }

        /// <summary>
        /// Each setter stores its value as given; nothing is rebuilt here.
        /// </summary>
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
            this.HatchStyle = hatchStyle; 
        }

        public override void SetHatchPitch(float hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(short hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// Returns true only when all eight cut angles and offsets are exactly 0.0; the cut types
        /// are not inspected. For example, CutTopOfLower 0.0001 makes it false.
        /// </summary>
        public override bool IsIfcSweptShape()
        {
            return (0.0 == this.CutAngleOfLower && 0.0 == this.CutTopOfLower && 0.0 == this.CutCenterOfLower && 0.0 == this.CutBottomOfLower &&
                0.0 == CutAngleOfUpper && 0.0 == this.CutTopOfUpper && 0.0 == this.CutCenterOfUpper && 0.0 == this.CutBottomOfUpper)? true: false;
        }

        /// <summary>
        /// Returns true when any of the five dimensions is below 0.1, zero and negative values
        /// included. For example, ThicknessA 0.05 gives true.
        /// </summary>
        public override bool IsIfcSurfaceModelShape()
        {
            if(this.HeightA < 0.1 || this.HeightB < 0.1 || this.ThicknessA < 0.1 || this.ThicknessB < 0.1 || this.Depth < 0.1)
                return true;
            return false;
        }

        /// <summary>
        /// The stored base point is returned, the same value that Move shifts and Rotate and Scale
        /// transform.
        /// </summary>
        public override Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }
    }
}
