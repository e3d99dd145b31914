/*
 * Converts a steel section primitive into plan-view 2D primitives, registers its snap points and
 * lines, rebuilds its outline for a transformed drawing surface, and applies move, rotate, scale
 * and mirror edits and computes its bounding box. Explode2D and CheckEnvelopeData share one
 * pattern: derive a direction flag from Normal and Vector, build the vertex array with GetPoints,
 * then take one of two paths. When both end cut types are Normal, they draw straight from that
 * array. Otherwise they build a mesh with CreateMesh and draw its polylines. Every fixed vertex
 * index below refers to the same GetPoints array layout, so a change to that layout must be
 * carried through all of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using DrawingGdi = System.Drawing;
using WinForms = System.Windows.Forms;


namespace ValleLia.Primitives
{
    /// <summary>
    /// H字鋼データクラス
    /// </summary>
    public partial class SteelOfHType : Primitive
    {
        /// <summary>
        /// 平面図用のPrimitiveListへ変換（ボリュームオブジェクトは透視図のみ変換対象）
        /// </summary>
        /// <param name="explode2DSettings"></param>
        /// <param name="envelopeData"></param>
        /// <returns></returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            byte directionFlag;
            PointArray vertexes;
            PrimitiveList pl;
            PrimitiveCreator pc;
            PrimitiveCreator paintPC;
            Box boundingBox;
            bool isRemoveItem;
            List<PointFArray> a;
            short hs;
            ValleLia.Tools.HatchStyle hsKey;
            Math.Mesh m;
            PrimitiveCreator hatchPC;

            // The bounding box is taken from GetBoundingBox with the current properties. It
            // decides clipping before any vertex work is done.
            boundingBox = GetBoundingBox();
            // Only a box lying wholly outside the clip range is dropped. A box that partly
            // overlaps the range still goes through the full explode and is clipped later, if at
            // all, by each child primitive's own Explode2D.
            isRemoveItem = explode2DSettings.Range.Contains3D(boundingBox) == Math.Rectangle.ContainsRes.Outside;
            pl = new PrimitiveList();

            // When the object is outside, nothing is added and the empty list pl is returned as
            // the result.
            if (isRemoveItem == true)
            {
                //切り取り枠外
            }
            else
            {
                // The flag is computed once and used in two ways: it picks which broken-line
                // vertices to join, and it is passed to the draw, hatch and paint helpers so that
                // they choose the matching faces.
                directionFlag = GetDirectionFlag(Normal, Vector);

                // The vertex array holds the section with both end cuts applied. The broken-line
                // code below reads it by fixed index, up to index 22 on this path and up to 31 on
                // the cut path.
                vertexes = GetPoints(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth, this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper);

                // Both ends uncut means the outline, hatch and paint can be built from the vertex
                // array by the dedicated helpers. Any other cut type on either end switches to the
                // mesh path in the else branch.
                if (this.CutTypeOfLower == CutTypeFlag.Normal && this.CutTypeOfUpper == CutTypeFlag.Normal)
                {

                    // Outline, broken lines and hatching are all skipped when the part is marked
                    // not shown or hidden, or when the settings ask for paint only. Paint is gated
                    // separately below, so it can still appear in those cases.
                    if (NoneShowPart == false && HideShowPart == false && explode2DSettings.PaintOnly == false)
                    {
                        // With FinishedHiddenLine set, this pass draws only objects flagged
                        // HL_NoneHiddenLine. Other objects produce no lines here.
                        if (explode2DSettings.FinishedHiddenLine == false || HL_NoneHiddenLine == true)
                        {
                            // The outline creator takes the object's own pen colour, width and
                            // pattern.
                            pc = new PrimitiveCreator();
                            pc.PenColor = this.PenColor;
                            pc.PenWidth = this.PenWidth;
                            pc.PenPattern = this.PenPattern;
                            // AddDrawItemTo fills pc.List from the vertex array, with the envelope
                            // given at this point. Each primitive it creates is then exploded in
                            // turn with a null envelope, and its output is appended to pl.
                            AddDrawItemTo(pc, null, vertexes, directionFlag, envelopeData);
                            foreach (Primitive p1 in pc.List)
                            {
                                // The child primitives are given this object's HL_NoneHiddenLine
                                // value so that their own Explode2D follows the same hidden-line
                                // rule as the parent.
                                p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                pl.AddRange(p1.Explode2D(explode2DSettings, null));
                            }

                            //副線
                            if (HaveBrokenLine == true)
                            {
                                // Broken lines are drawn only for the six listed flags. For
                                // example, 0x05 and 0x06 have bit 0x04 set and take the X pair,
                                // while 0x09 and 0x0A have bit 0x08 set and take the Y pair. Any
                                // other flag value, such as 0x00 or 0x0C, adds no broken line.
                                switch (directionFlag)
                                {
                                    case 0x04:
                                    case 0x05:
                                    case 0x06:
                                    case 0x08:
                                    case 0x09:
                                    case 0x0A:
                                        pc = new PrimitiveCreator();
                                        pc.PenColor = this.PenColor;
                                        pc.PenWidth = this.PenWidth;
                                        // Pattern 2 is fixed here instead of the object's
                                        // PenPattern, so the broken lines are always drawn in a
                                        // different line pattern from the outline.
                                        pc.PenPattern = 2;
                                        if ((directionFlag & 0x04) != 0) //X
                                        {
                                            // The X pair joins vertex 4 to vertex 16 and vertex 9
                                            // to vertex 21. The Y pair below joins 3 to 15 and 10
                                            // to 22.
                                            pc.AddLine(vertexes[4], vertexes[16], envelopeData);
                                            pc.AddLine(vertexes[9], vertexes[21], envelopeData);
                                        }
                                        else if ((directionFlag & 0x08) != 0) //Y
                                        {
                                            pc.AddLine(vertexes[3], vertexes[15], envelopeData);
                                            pc.AddLine(vertexes[10], vertexes[22], envelopeData);
                                        }
                                        // This loop handles only the broken-line primitives,
                                        // because pc was replaced by a new creator just above. The
                                        // outline primitives were already appended.
                                        foreach (Primitive p1 in pc.List)
                                        {
                                            p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                            pl.AddRange(p1.Explode2D(explode2DSettings, null));
                                        }
                                        break;
                                }
                            }

                            //ハッチング
                            hs = this.HatchStyle;
                            // A HatchStyle of 0 means no hatching. A nonzero style is looked up
                            // together with HatchPitch, and a null result from that lookup also
                            // skips hatching silently.
                            if (hs != 0)
                            {
                                hsKey = Application.HatchStyles.GetHatchStyle(hs, this.HatchPitch);
                                if (hsKey != null)
                                {
                                    hatchPC = new PrimitiveCreator();
                                    hatchPC.PenColor = this.PenColor;
                                    // The hatch pen width comes from GetDrawingHatchPenWidth for
                                    // the looked-up style and HatchWidth, and is narrowed to
                                    // short. The hatch pattern is fixed at 1.
                                    hatchPC.PenWidth = (short)GetDrawingHatchPenWidth(hsKey, HatchWidth);
                                    hatchPC.PenPattern = 1;
                                    // On the uncut path the hatch is built from the vertex array
                                    // and the direction flag, not from a mesh.
                                    AddHatchItemTo(hatchPC, hsKey, vertexes, directionFlag);
                                    foreach (Primitive p1 in hatchPC.List)
                                    {
                                        p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        pl.AddRange(p1.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }

                    //ペイントを描画(ビューポートでペイント非表示ではなく、オブジェクトのペイント表示が対象)
                    if (this.ShowPaint == true && (explode2DSettings.NonePaint == false || this.AlwaysPaint == true) && (explode2DSettings.PaintOnly == false || this.AlwaysPaint == false))
                    {
                        // The paint creator takes its colour, transparency and AlwaysPaint flag
                        // from the object. Pen width and pattern are not set for paint.
                        paintPC = new PrimitiveCreator();
                        paintPC.PenColor = this.PenColor;
                        paintPC.AlphaPaint = this.AlphaPaint;
                        paintPC.AlwaysPaint = this.AlwaysPaint;
                        AddPaintItemTo(paintPC, vertexes, directionFlag);
                        foreach (Primitive p1 in paintPC.List)
                        {
                            // Paint primitives are appended without copying HL_NoneHiddenLine,
                            // unlike the line and hatch primitives.
                            pl.AddRange(p1.Explode2D(explode2DSettings, null));
                        }
                    }
                }
                else
                {
                    // Here a collects the mesh outline as point arrays, one polyline per entry.
                    a = new List<PointFArray>();

                    // On the cut path the same dimensions and both end cut settings build a mesh.
                    // The outline, hatch and paint are all derived from this mesh instead of the
                    // vertex array.
                    m = CreateMesh(BasePoint, Normal, Vector, HeightA, HeightB, ThicknessA, ThicknessB, Depth, this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper, 0);
                    // GetDrawLine fills a with the mesh's drawable edges. The second list argument
                    // is null here, whereas CheckEnvelopeData passes a list in that position.
                    m.GetDrawLine(a, null);

                    if (NoneShowPart == false && HideShowPart == false && explode2DSettings.PaintOnly == false)
                    {
                        if (explode2DSettings.FinishedHiddenLine == false || HL_NoneHiddenLine == true)
                        {
                            pc = new PrimitiveCreator();
                            pc.PenColor = this.PenColor;
                            pc.PenWidth = this.PenWidth;
                            pc.PenPattern = this.PenPattern;
                            // The outline is added as polylines from the mesh. The vertex array is
                            // still used below for the broken lines.
                            pc.AddPolyline(a, envelopeData);
                            foreach (Primitive p1 in pc.List)
                            {
                                p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                pl.AddRange(p1.Explode2D(explode2DSettings, null));
                            }

                            //副線
                            if (HaveBrokenLine == true)
                            {
                                switch (directionFlag)
                                {
                                    case 0x04:
                                    case 0x05:
                                    case 0x06:
                                    case 0x08:
                                    case 0x09:
                                    case 0x0A:
                                        pc = new PrimitiveCreator();
                                        pc.PenColor = this.PenColor;
                                        pc.PenWidth = this.PenWidth;
                                        pc.PenPattern = 2;
                                        if ((directionFlag & 0x04) != 0) //X
                                        {
                                            int index1;
                                            int index2;
                                            int index3;
                                            int index4;

                                            if (CutBottomOfLower > this.CutCenterOfLower)
                                            {
                                                index1 = 9;
                                                index2 = 4;
                                            }
                                            else
                                            {
                                                index1 = 26;
                                                index2 = 25;
                                            }

                                            // The upper end follows the same rule, with 21 and 16
                                            // when its bottom value exceeds its centre value and
                                            // 30 and 29 otherwise. Equal values fall to the second
                                            // pair.
                                            if (this.CutBottomOfUpper > CutCenterOfUpper)
                                            {
                                                index3 = 21;
                                                index4 = 16;
                                            }
                                            else
                                            {
                                                index3 = 30;
                                                index4 = 29;
                                            }

                                            // Lines are paired by position in each choice: index1
                                            // joins index3 and index2 joins index4.
                                            pc.AddLine(vertexes[index1], vertexes[index3], envelopeData);
                                            pc.AddLine(vertexes[index2], vertexes[index4], envelopeData);
                                        }
                                        else if ((directionFlag & 0x08) != 0) //Y
                                        {
                                            int index1;
                                            int index2;
                                            int index3;
                                            int index4;

                                            // The Y branch compares the Top cut values with the
                                            // Centre values, where the X branch compares the
                                            // Bottom values. It picks 10 and 3 or 27 and 24 at the
                                            // lower end, and 22 and 15 or 31 and 28 at the upper
                                            // end.
                                            if (this.CutTopOfLower > this.CutCenterOfLower)
                                            {
                                                index1 = 10;
                                                index2 = 3;
                                            }
                                            else
                                            {
                                                index1 = 27;
                                                index2 = 24;
                                            }

                                            if (this.CutTopOfUpper > this.CutCenterOfUpper)
                                            {
                                                index3 = 22;
                                                index4 = 15;
                                            }
                                            else
                                            {
                                                index3 = 31;
                                                index4 = 28;
                                            }

                                            pc.AddLine(vertexes[index1], vertexes[index3], envelopeData);
                                            pc.AddLine(vertexes[index2], vertexes[index4], envelopeData);
                                        }
                                        foreach (Primitive p1 in pc.List)
                                        {
                                            p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                            pl.AddRange(p1.Explode2D(explode2DSettings, null));
                                        }
                                        break;
                                }
                            }

                            //ハッチング
                            hs = this.HatchStyle;
                            if (hs != 0)
                            {
                                hsKey = Application.HatchStyles.GetHatchStyle(hs, this.HatchPitch);
                                if (hsKey != null)
                                {
                                    hatchPC = new PrimitiveCreator();
                                    hatchPC.PenColor = this.PenColor;
                                    hatchPC.PenWidth = (short)GetDrawingHatchPenWidth(hsKey, HatchWidth);
                                    hatchPC.PenPattern = 1;
                                    // Hatching on the cut path fills the mesh directly with the
                                    // looked-up style, so the direction flag plays no part in it.
                                    hatchPC.AddHatch(m, hsKey);
                                    foreach (Primitive p1 in hatchPC.List)
                                    {
                                        p1.HL_NoneHiddenLine = HL_NoneHiddenLine;
                                        pl.AddRange(p1.Explode2D(explode2DSettings, null));
                                    }
                                }
                            }
                        }
                    }

                    // These three nested tests apply the same paint condition as the single
                    // combined test in the uncut branch.
                    if (ShowPaint == true)
                    {
                        if (explode2DSettings.NonePaint == false || this.AlwaysPaint == true)
                        {
                            if (explode2DSettings.PaintOnly == false || AlwaysPaint == false)
                            {
                                paintPC = new PrimitiveCreator();
                                paintPC.PenColor = this.PenColor;
                                paintPC.AlphaPaint = this.AlphaPaint;
                                paintPC.AlwaysPaint = this.AlwaysPaint;
                                // Paint on this path is generated from the mesh.
                                paintPC.AddPaint(m);
                                foreach (Primitive p1 in paintPC.List)
                                {
                                    pl.AddRange(p1.Explode2D(explode2DSettings, null));
                                }
                            }
                        }
                    }
                }

            }

            // The list holds outline, broken-line, hatch and paint primitives in that order, or
            // nothing when the object was clipped out.
            return pl;
        }

        /// <summary>
        /// Registers snap points and lines for picking. It adds four corner pairs with their
        /// midpoints (18/19, 7/6, 13/12, 0/1), the two quadrilaterals those corners form, the four
        /// edges joining the two quads, and then the inner outlines and cut-face edges.
        /// </summary>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            PointArray vertexes;

            // The vertices come from Edges rather than from a fresh GetPoints call. The array must
            // hold at least 32 points, because index 31 is read.
            vertexes = Edges;

            // Each pair is added as start point, midpoint and end point. The midpoint is the
            // average of the two vertices.
            searchPoints.AddPrimitivePoint(vertexes[18], drawingSurface);
            searchPoints.AddPrimitivePoint((vertexes[18] + vertexes[19]) / 2, drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[19], drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[7], drawingSurface);
            searchPoints.AddPrimitivePoint((vertexes[7] + vertexes[6]) / 2, drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[6], drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[13], drawingSurface);
            searchPoints.AddPrimitivePoint((vertexes[13] + vertexes[12]) / 2, drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[12], drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[0], drawingSurface);
            searchPoints.AddPrimitivePoint((vertexes[0] + vertexes[1]) / 2, drawingSurface);
            searchPoints.AddPrimitivePoint(vertexes[1], drawingSurface);

            searchPoints.AddPrimitiveLine(vertexes[18], vertexes[19], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[19], vertexes[7], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[7], vertexes[6], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[6], vertexes[18], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[13], vertexes[12], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[12], vertexes[0], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[0], vertexes[1], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[1], vertexes[13], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[18], vertexes[13], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[19], vertexes[12], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[7], vertexes[0], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[6], vertexes[1], drawingSurface);

            // These two snap lines run between midpoints: from the midpoint of 29 and 30 to that
            // of 25 and 26, and from the midpoint of 28 and 31 to that of 24 and 27.
            searchPoints.AddPrimitiveLine(
                ((vertexes[29] + vertexes[30]) / 2), ((vertexes[25] + vertexes[26]) / 2), drawingSurface);
            searchPoints.AddPrimitiveLine(
                ((vertexes[28] + vertexes[31]) / 2), ((vertexes[24] + vertexes[27]) / 2), drawingSurface);
            // This line and the next three close the loop 17, 20, 8, 5. The following four close
            // 14, 23, 11, 2.
            searchPoints.AddPrimitiveLine(vertexes[17], vertexes[20], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[20], vertexes[8], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[8], vertexes[5], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[5], vertexes[17], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[14], vertexes[23], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[23], vertexes[11], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[11], vertexes[2], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[2], vertexes[14], drawingSurface);
            // The last eight lines join vertices 24 to 31 in pairs, which are the indices the
            // cut-path code uses as alternative broken-line ends.
            searchPoints.AddPrimitiveLine(vertexes[30], vertexes[26], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[25], vertexes[29], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[31], vertexes[27], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[24], vertexes[28], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[29], vertexes[28], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[30], vertexes[31], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[26], vertexes[27], drawingSurface);
            searchPoints.AddPrimitiveLine(vertexes[25], vertexes[24], drawingSurface);
        }

        /// <summary>
        /// オブジェクトの変換情報等が不正かをチェック
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="envelopeData"></param>
        public override void CheckEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            byte directionFlag;
            PointArray vertexes;
            List<PointFArray> a;
            List<PointFArray> e;
            int i;
            int i2;
            List<Math.Line> lines;
            GdiItem gi;
            GdiItem gi2;
            Math.Line line1;
            bool isFound;
            double h1;
            double h2;
            double cl;
            double cl2;
            double cw;
            double cw2;
            SteelOfHType.CutTypeFlag ct;
            SteelOfHType.CutTypeFlag ct2;
            double ctp;
            double ctp2;
            double cc;
            double cc2;
            Math.Point bsePnt;
            Math.Point nrml;
            Math.Point vctr;
            double dpth;
            double tkn1;
            double tkn2;

            // Every property is copied into a local so that the surface transform below changes
            // only these copies and never the object itself.
            bsePnt = this.BasePoint;
            nrml = this.Normal;
            vctr = this.Vector;
            dpth = this.Depth;
            tkn1 = this.ThicknessA;
            tkn2 = this.ThicknessB;
            h1 = this.HeightA;
            h2 = this.HeightB;
            ct = this.CutTypeOfLower;
            ctp = this.CutAngleOfLower;
            cl = this.CutTopOfLower;
            cc = this.CutCenterOfLower;
            cw = this.CutBottomOfLower;
            ct2 = this.CutTypeOfUpper;
            ctp2 = this.CutAngleOfUpper;
            cl2 = this.CutTopOfUpper;
            cc2 = this.CutCenterOfUpper;
            cw2 = this.CutBottomOfUpper;

            // With a surface, the base point is transformed by the matrix and then scaled. Normal
            // and Vector get only the matrix, so they stay directions, and every length is
            // multiplied by TransformScale. For example, a scale of 0.5 turns a Depth of 200 into
            // 100. With a null surface the untransformed values are used.
            if (drawingSurface != null)
            {
                bsePnt *= drawingSurface.TransformMatrix;
                bsePnt *= drawingSurface.TransformScale;
                nrml *= drawingSurface.TransformMatrix;
                vctr *= drawingSurface.TransformMatrix;

                dpth = drawingSurface.TransformScale * dpth;
                tkn1 = drawingSurface.TransformScale * tkn1;
                tkn2 = drawingSurface.TransformScale * tkn2;
                h1 = drawingSurface.TransformScale * h1;
                h2 = drawingSurface.TransformScale * h2;
                cl = drawingSurface.TransformScale * cl;
                cc = drawingSurface.TransformScale * cc;
                cw = drawingSurface.TransformScale * cw;
                cl2 = drawingSurface.TransformScale * cl2;
                cc2 = drawingSurface.TransformScale * cc2;
                cw2 = drawingSurface.TransformScale * cw2;
            }

            // The flag is taken from the transformed directions, so it can differ from the flag
            // Explode2D computes for the same object.
            directionFlag = GetDirectionFlag(nrml, vctr);

            vertexes = GetPoints(bsePnt, nrml, vctr, h1, h2, tkn1, tkn2, dpth, ct, ctp, cl, cc, cw, ct2, ctp2, cl2, cc2, cw2);

            if (ct == CutTypeFlag.Normal && ct2 == CutTypeFlag.Normal)
            {
                // This outline item takes its visibility from HideShowPart and uses the object's
                // own pen.
                gi = new GdiItem();
                gi.Hide = HideShowPart;
                gi.PenColor = PenColor;
                gi.PenWidth = PenWidth;
                gi.PenPattern = PenPattern;

                //副線
                if (HaveBrokenLine == true)
                {
                    switch (directionFlag)
                    {
                        case 0x04:
                        case 0x05:
                        case 0x06:
                        case 0x08:
                        case 0x09:
                        case 0x0A:
                            gi2 = new GdiItem();
                            gi2.Hide = HideShowPart;
                            gi2.PenColor = PenColor;
                            gi2.PenWidth = PenWidth;
                            // As in Explode2D, the broken lines use the fixed pattern 2 and the
                            // same vertex pairs, here added in the reverse order.
                            gi2.PenPattern = 2;
                            if ((directionFlag & 0x04) != 0) //X
                            {
                                gi2.AddLine(vertexes[9], vertexes[21], envelopeData);
                                gi2.AddLine(vertexes[4], vertexes[16], envelopeData);
                            }
                            else if ((directionFlag & 0x08) != 0) //Y
                            {
                                gi2.AddLine(vertexes[10], vertexes[22], envelopeData);
                                gi2.AddLine(vertexes[3], vertexes[15], envelopeData);
                            }
                            break;
                    }

                }

                // The outline is rebuilt from the transformed vertex array through the same helper
                // that Explode2D uses.
                AddDrawItemTo(gi, null, vertexes, directionFlag, envelopeData);
            }
            else
            {
                a = new List<PointFArray>();
                e = new List<PointFArray>();

                // The mesh is built from the transformed copies, so its polylines are already in
                // surface coordinates.
                Math.Mesh m = CreateMesh(bsePnt, nrml, vctr, h1, h2, tkn1, tkn2, dpth, ct, ctp, cl, cc, cw, ct2, ctp2, cl2, cc2, cw2, 0);
                // Here a receives the drawable polylines and e receives the second list that
                // GetDrawLine fills.
                m.GetDrawLine(a, e);

                // The lines list records every segment already emitted. It is seeded with the
                // broken-line segments, so any mesh edge lying on a broken line is not drawn again
                // as an outline.
                lines = new List<Math.Line>();
                gi = new GdiItem();
                gi.Hide = HideShowPart;
                gi.PenColor = PenColor;
                gi.PenWidth = PenWidth;
                gi.PenPattern = PenPattern;

                //副線
                if (HaveBrokenLine == true)
                {
                    switch (directionFlag)
                    {
                        case 0x04:
                        case 0x05:
                        case 0x06:
                        case 0x08:
                        case 0x09:
                        case 0x0A:
                            gi2 = new GdiItem();
                            gi2.Hide = HideShowPart;
                            gi2.PenColor = PenColor;
                            gi2.PenWidth = PenWidth;
                            gi2.PenPattern = 2;
                            if ((directionFlag & 0x04) != 0) //X
                            {
                                int index1;
                                int index2;
                                int index3;
                                int index4;

                                // These choices compare the object's own cut properties, not the
                                // scaled copies cw and cc, while the vertices they index come from
                                // the transformed array.
                                if (CutBottomOfLower > CutCenterOfLower)
                                {
                                    index1 = 9;
                                    index2 = 4;
                                }
                                else
                                {
                                    index1 = 26;
                                    index2 = 25;
                                }

                                if (CutBottomOfUpper > CutCenterOfUpper)
                                {
                                    index3 = 21;
                                    index4 = 16;
                                }
                                else
                                {
                                    index3 = 30;
                                    index4 = 29;
                                }

                                gi2.AddLine(vertexes[index1], vertexes[index3], envelopeData);
                                lines.Add(new Math.Line(vertexes[index1], vertexes[index3]));

                                gi2.AddLine(vertexes[index2], vertexes[index4], envelopeData);
                                lines.Add(new Math.Line(vertexes[index2], vertexes[index4]));
                            }
                            else if ((directionFlag & 0x08) != 0) //Y
                            {
                                int index1;
                                int index2;
                                int index3;
                                int index4;

                                if (CutTopOfLower > CutCenterOfLower)
                                {
                                    index1 = 10;
                                    index2 = 3;
                                }
                                else
                                {
                                    index1 = 27;
                                    index2 = 24;
                                }

                                if (CutTopOfUpper > CutCenterOfUpper)
                                {
                                    index3 = 22;
                                    index4 = 15;
                                }
                                else
                                {
                                    index3 = 31;
                                    index4 = 28;
                                }

                                gi2.AddLine(vertexes[index1], vertexes[index3], envelopeData);
                                lines.Add(new Math.Line(vertexes[index1], vertexes[index3]));

                                gi2.AddLine(vertexes[index2], vertexes[index4], envelopeData);
                                lines.Add(new Math.Line(vertexes[index2], vertexes[index4]));
                            }

                            break;
                    }

                }


                // Each polyline with n points yields n−1 segments between consecutive points. A
                // polyline with a single point yields none.
                i = 0;
                while (i < a.Count)
                {
                    i2 = 0;
                    while (i2 < a[i].Count - 1)
                    {
                        line1 = new Math.Line(a[i][i2], a[i][i2 + 1]);

                        isFound = false;
                        foreach (Math.Line line2 in lines)
                        {
                            // A segment matches a recorded one when both ends are near under
                            // IsNearXY, in either direction. For example, an edge from B to A is
                            // treated as a duplicate of a recorded edge from A to B.
                            if ((line1.S.IsNearXY(line2.S) == true
                            && line1.E.IsNearXY(line2.E) == true)
                            || (line1.E.IsNearXY(line2.S) == true
                            && line1.S.IsNearXY(line2.E) == true))
                            {
                                isFound = true;
                                break;
                            }
                        }

                        if (isFound == false)
                        {
                            // Only unmatched segments are drawn, and each one is recorded, so a
                            // later repeat of the same edge is skipped. Every segment is checked
                            // against the whole list, so the cost grows with the square of the
                            // segment count.
                            gi.AddLine(line1.S, line1.E, envelopeData);
                            lines.Add(line1);
                        }
                        i2++;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// オブジェクトの移動
        /// </summary>
        /// <param name="vector"></param>
        public override void Move(Math.Point vector)
        {
            // Only the base point moves. All other geometry is built from it together with the
            // relative dimensions and directions.
            this.BasePoint += vector;
        }

        /// <summary>
        /// オブジェクトの回転
        /// </summary>
        /// <param name="mat"></param>
        public override void Rotate(Matrix mat)
        {
            // The base point and both direction vectors go through the same matrix, so the
            // rotation acts about the matrix's origin. Lengths and cut values are unchanged.
            this.BasePoint *= mat;
            this.Normal *= mat;
            this.Vector *= mat;
        }

        /// <summary>
        /// オブジェクトの縮小・拡大
        /// </summary>
        /// <param name="scale"></param>
        public override void Scale(double scale)
        {
            // Scaling the base point as well as every length scales the object about the origin.
            // The cut angles are left alone, since scaling does not change angles.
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
        /// オブジェクトの反転
        /// </summary>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            CutTypeFlag ct;
            double cp;
            double ct2;
            double cc;
            double cb;

            // With all three flags false, nothing changes.
            if (x == true || y == true || z == true)
            {
                // Normal is negated first and then mirrored like the other two, while Vector is
                // only mirrored.
                this.BasePoint.Reverse(x, y, z);
                this.Vector.Reverse(x, y, z);
                this.Normal.Reverse();
                this.Normal.Reverse(x, y, z);

                // The lower and upper cut settings are swapped as whole groups. For example, a
                // lower angle of 30 and an upper angle of 45 become a lower angle of 45 and an
                // upper angle of 30. The local ct2 holds CutTopOfLower during the swap.
                ct = CutTypeOfLower;
                cp = CutAngleOfLower;
                ct2 = CutTopOfLower;
                cc = CutCenterOfLower;
                cb = CutBottomOfLower;

                CutTypeOfLower = CutTypeOfUpper;
                CutAngleOfLower = CutAngleOfUpper;
                CutTopOfLower = CutTopOfUpper;
                CutCenterOfLower = CutCenterOfUpper;
                CutBottomOfLower = CutBottomOfUpper;

                CutTypeOfUpper = ct;
                CutAngleOfUpper = cp;
                CutTopOfUpper = ct2;
                CutCenterOfUpper = cc;
                CutBottomOfUpper = cb;
            }
        }

        /// <summary>
        /// バウンディングボックスの算出
        /// </summary>
        /// <returns></returns>
        public override Box GetBoundingBox()
        {
            Box bx;
            PointArray pnts;
            double h, w;
            Plane pln;
            int[] waist;
            int[] flange;
            double h1;
            double h2;
            Math.Point w1;
            Math.Point h3;

            // The box width is HeightB and its height is HeightA. It shares the object's Normal
            // and Vector, and its depth and centre are measured from a plane through the base
            // point.
            bx = new Box();

            w = this.HeightB;
            h = this.HeightA;
            bx.Width = w;
            bx.Height = h;
            bx.Normal = this.Normal;
            bx.Vector = this.Vector;
            pnts = GetPoints(BasePoint, Normal, Vector, h, w, ThicknessA, ThicknessB, Depth, this.CutTypeOfLower, this.CutAngleOfLower, this.CutTopOfLower, this.CutCenterOfLower, this.CutBottomOfLower, this.CutTypeOfUpper, this.CutAngleOfUpper, this.CutTopOfUpper, this.CutCenterOfUpper, this.CutBottomOfUpper);

            // Vertex distances are measured from this plane through BasePoint, which has Normal as
            // its normal.
            pln = new Plane();
            pln.Point = BasePoint;
            pln.Normal = Normal;

            // These twelve indices list the waist-group vertices. The twelve in flange are scanned
            // separately, and each group contributes its largest plane distance.
            waist = new int[12];
            waist[0] = 0;
            waist[1] = 1;
            waist[2] = 11;
            waist[3] = 2;
            waist[4] = 27;
            waist[5] = 24;
            waist[6] = 26;
            waist[7] = 25;
            waist[8] = 8;
            waist[9] = 5;
            waist[10] = 7;
            waist[11] = 6;

            flange = new int[12];
            flange[0] = 12;
            flange[1] = 13;
            flange[2] = 23;
            flange[3] = 14;
            flange[4] = 31;
            flange[5] = 28;
            flange[6] = 30;
            flange[7] = 29;
            flange[8] = 20;
            flange[9] = 17;
            flange[10] = 19;
            flange[11] = 18;

            // Both maxima start at 0 and only grow, so h1 and h2 are never below 0, and a group
            // whose distances are all 0 or less contributes 0.
            h1 = 0;
            for (int i2 = 0; i2 < waist.Length; i2++)
            {
                Math.Point pnt1 = pnts[waist[i2]];
                double v1 = pln.GetDistance(pnt1);
                if (h1 < v1)
                {
                    h1 = v1;
                }
            }

            h2 = 0;
            for (int i3 = 0; i3 < flange.Length; i3++)
            {
                Math.Point pnt2 = pnts[flange[i3]];
                double v2 = pln.GetDistance(pnt2);
                if (h2 < v2)
                {
                    h2 = v2;
                }
            }

            // The depth is the sum of the two maxima. For example, h1 = 120 and h2 = 80 give a
            // depth of 200.
            bx.Depth = h2 + h1;

            w1 = Normal * h1;
            h3 = YVector * HeightA / 2;
            // The centre is offset from BasePoint by h1 against Normal and by half of HeightA
            // against YVector. For example, h1 = 120 and HeightA = 300 give offsets of 120 and
            // 150.
            bx.Center = BasePoint - h3 - w1;

            return bx;
        }
    }
}
