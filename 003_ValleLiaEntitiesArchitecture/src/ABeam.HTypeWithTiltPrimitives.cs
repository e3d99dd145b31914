/*
 * Builds the drawing primitives for an H-section beam whose back is tilted by OffsetOfBack. It
 * makes one SteelOfHType for the beam body and, when ContainsHaunch reports haunch axis lines for
 * either end, a set of CubeLean blocks and two broken lines for that end. The clip line and the
 * clip base line are first moved half the beam back along Normal. The tilt angle derived from
 * OffsetOfBack and Length is then used in three ways: to rotate the body's normal, to choose its
 * end cut types and to divide flange and haunch lengths by its cosine. The haunch blocks are
 * placed from prim.Edges after the body has been shortened, so the body must be fully set up
 * before any haunch is built. Everything is collected locally and appended to prims only at the
 * end, body first.
 */
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 大梁
    /// </summary>
    public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation, IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget, IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
    {
        /// <summary>
        /// 倒しのある場合のプリミティブを生成
        /// </summary>
        /// <param name="prims">プリミティブリスト</param>
        /// <param name="clipLineResult">クリップ矩形を超える範囲での(倒しが加味された)大梁軸線、(倒しが加味されていない)大梁軸線</param>
        /// <param name="isShowBrokenFlag">出隅部を表示するかどうか</param>
        protected bool GetPrimitives_HTypeWithTilt(PrimitiveList prims, ViewportClipBox.ClipLineResult clipLineResult, bool isShowBrokenFlag)
        {
            // Body primitive. Its pen, hatch, axes, size and cut settings are all filled in below,
            // and the haunch code later reads its Edges and Depth.
            SteelOfHType prim = new SteelOfHType();
            Line cline = clipLineResult.Line;

            Point p;
            double offsetAngle, newBack, offsetZ;
            PointArray vs;
            double a;
            CubeLean hunchCubeLean1 = null, hunchCubeLean2 = null, hunchCubeLean3 = null, hunchCubeLean4 = null, hunchCubeLean5 = null, hunchCubeLean6 = null;
            CubeLean hunchCubeLean7 = null, hunchCubeLean8 = null, hunchCubeLean9 = null;
            CubeLean lowerHunchCubeLean1 = null, lowerHunchCubeLean2 = null, lowerHunchCubeLean3 = null, lowerHunchCubeLean4 = null, lowerHunchCubeLean5 = null, lowerHunchCubeLean6 = null;
            CubeLean lowerHunchCubeLean7 = null, lowerHunchCubeLean8 = null, lowerHunchCubeLean9 = null;
            // GetClipBaseLine supplies the default body axis. It is kept only where the clip line
            // actually crosses the corresponding haunch line, as decided a few lines below.
            Line offsetLine = GetClipBaseLine();
            Line offsetUpperLine = new Line();
            Line offsetLowerLine = new Line();
            Primitives.Line upperBrokenLine1 = null;
            Primitives.Line upperBrokenLine2 = null;
            Primitives.Line lowerBrokenLine1 = null;
            Primitives.Line lowerBrokenLine2 = null;
            // Half of BackOfBeamWithOffsetOfBack along Normal. All four endpoints are moved by it,
            // so both lines run through the mid-height of the back rather than along one face.
            // This is done before ContainsHaunch so that the haunch lines are found against the
            // shifted clip line.
            Point offsetForBack = Normal * BackOfBeamWithOffsetOfBack / 2;
            cline.S += offsetForBack;
            cline.E += offsetForBack;
            offsetLine.S += offsetForBack;
            offsetLine.E += offsetForBack;
            // Each call fills its ref line with the haunch axis for one end; true is the upper (1)
            // haunch, false the lower (2) haunch. The bool result alone is what later decides
            // whether that end's pieces are added to prims.
            bool hasUpperHaunch = ContainsHaunch(true, cline, ref offsetUpperLine);
            bool hasLowerHaunch = ContainsHaunch(false, cline, ref offsetLowerLine);

            // If the clip line does not cross the upper haunch line, the base line's end point is
            // replaced by the clip line's end point, so the axis is not cut back on that side.
            if (!cline.IsCrossOverLine(offsetUpperLine))
            {
                offsetLine.E = cline.E;
            }
            // The lower haunch check plays the same role for the start point.
            if (!cline.IsCrossOverLine(offsetLowerLine))
            {
                offsetLine.S = cline.S;
            }
            // From here on, cline is the chosen body axis rather than the raw clip result.
            cline = offsetLine;

            // Tilt angle of the back over the beam length. For example, OffsetOfBack = 100 and
            // Length = 1000 give about 0.0997 rad, so a is about 5.71 degrees. Length also divides
            // offsetZ below, so it must be nonzero.
            offsetAngle = System.Math.Atan2(OffsetOfBack, Length);  //角度
            a = Angle.ToDegree(offsetAngle); 
            // With a back of 600 and the 5.71 degree example, newBack = sin × 600 ≈ 59.7. This is
            // the run taken up by the tilted back along the axis. It keeps the sign of the tilt,
            // which is why its absolute value is used wherever it lengthens something.
            newBack = System.Math.Sin(offsetAngle) * BackOfBeamWithOffsetOfBack; //新しい背の高さ
            // Axis length projected under the tilt; a 1000 long cline gives about 995.0 in the
            // example.
            double newFrontLength = System.Math.Cos(offsetAngle) * cline.Length();//新しい表面視での前方の長さ
            // Rise over the projected length, using the OffsetOfBack/Length ratio. In the example
            // this is 100/1000 × 995.0 = 99.5.
            offsetZ = OffsetOfBack / Length * newFrontLength;//z

            prim.PenColor = PenColor;
            prim.PenPattern = PenPattern;
            prim.PenWidth = PenWidth;
            prim.HatchStyle = HatchStyle;
            prim.HatchPitch = HatchPitch;
            prim.HatchWidth = HatchWidth;
            prim.Paint = Paint;
            prim.CGColor = CGColor;

            // The body's length axis becomes YVector, and its normal starts as Vector before being
            // turned by the tilt.
            prim.Vector = YVector;
            prim.Normal = Vector;
            // Rotates the normal by a degrees about -YVector, so the section plane tilts by the
            // same angle as the back.
            prim.Normal.RotateV(-YVector, a);

            Point offset;
            // BasePoint is moved back by half of newBack along the tilted normal, so the body
            // stays centred once it gets the extra |newBack| of depth.
            offset = prim.Normal * newBack / 2;

            prim.BasePoint = cline.Middle - offset;
            // Vertical height of the tilted section. It is the back times the cosine, about 597.0
            // for a 600 back at 5.71 degrees.
            prim.HeightA = System.Math.Cos(offsetAngle) * BackOfBeamWithOffsetOfBack;
            prim.HeightB = BreadthOfBeam;
            prim.ThicknessA = FlangeThickness;
            prim.ThicknessB = WebThickness;
            // Slanted axis length plus |newBack|. In the example this is sqrt(99.5² + 995.0²) +
            // 59.7 ≈ 999.96 + 59.7 ≈ 1059.7, so the tilted end cuts still reach the full axis
            // length.
            prim.Depth = System.Math.Sqrt((offsetZ * offsetZ) + (newFrontLength * newFrontLength)) + System.Math.Abs(newBack); //オフセットを施した大梁の新しい奥の長さをプリミティブに与える
            prim.HaveBrokenLine = HaveBrokenLine;

            // The sign of a picks the cut direction and the angle is stored as a positive value.
            // With a = 5.71, the lower end gets CutTypeFlag.Upper and an angle of 5.71; with a =
            // -5.71 it gets Lower, again with 5.71. Only an exact zero gives None.
            if (a == 0)
            {
                prim.CutTypeOfLower = SteelOfHType.CutTypeFlag.None;
            }
            else if (a > 0)
            {
                prim.CutTypeOfLower = SteelOfHType.CutTypeFlag.Upper;
                prim.CutAngleOfLower = a;
            }
            else
            {
                prim.CutTypeOfLower = SteelOfHType.CutTypeFlag.Lower;
                prim.CutAngleOfLower = -a;
            }

            // The upper end uses the opposite flag for the same sign, so a positive a gives Lower
            // here. Both end cuts therefore lean the same way along the tilted back.
            if (a == 0)
            {
                prim.CutTypeOfUpper = SteelOfHType.CutTypeFlag.None;
            }
            else if (a > 0)
            {
                prim.CutTypeOfUpper = SteelOfHType.CutTypeFlag.Lower;
                prim.CutAngleOfUpper = a;
            }
            else
            {
                prim.CutTypeOfUpper = SteelOfHType.CutTypeFlag.Upper;
                prim.CutAngleOfUpper = -a;
            }

            // Both the flag and a nonzero haunch axis length are required before any upper haunch
            // geometry is built. Otherwise all the upper haunch locals stay null.
            if (hasUpperHaunch && offsetUpperLine.Length() > 0)
            {
                //大梁上端面
                //倒しが掛かっていてハンチ部の軸線が本体部の軸線と重複していると、材質が消えることが有るので条件を追加
                Line backLine = cline; //大梁上端軸線
                // The start of cline is measured against the haunch line's start along the haunch
                // direction. A component below -0.001 means cline starts before the haunch line,
                // so backLine is made to start at the haunch start instead.
                Point offPoint = cline.S - offsetUpperLine.S;
                if (offsetUpperLine.Vector.ComponentsOfVector(offPoint) < -0.001)
                {
                    backLine.S = offsetUpperLine.S;
                }
                // Flange thickness measured along the tilted direction; for example, 20 /
                // cos(5.71°) ≈ 20.1. The haunch flange blocks and web heights below are built from
                // this value.
                double lowX = FlangeThickness / System.Math.Cos(offsetAngle);

                // BasePoint started at the middle of cline, so moving it half of backLine's length
                // while the next step removes the full length from Depth pulls in one end of the
                // body and leaves the other end in place.
                Point offset1 = backLine.Vector * (backLine.Length() / 2); //大梁上端線のベクトルに大梁上端線の長さの半分をかける
                prim.BasePoint -= offset1; //現在の座標位置を上記分移動する
                double nDepth = prim.Depth; //現在の奥行
                // The body no longer covers the backLine span; the haunch blocks built below
                // occupy it.
                prim.Depth = nDepth - backLine.Length(); //大梁上端線の長さの分、奥行を短くする
                double pDepth = prim.Depth;
                // A depth at or below |newBack| (within 0.001) leaves no straight part of the body
                // beyond its tilted end cuts. In that case BasePoint is shifted again by the gap
                // between the haunch line length and backLine's length.
                if (pDepth - System.Math.Abs(newBack) - 0.001 <= 0) //奥行が科された大梁の背の絶対値以下になる場合
                {
                    Point offset2 = backLine.Vector * (offsetUpperLine.Length() - backLine.Length()); //再び奥行が短くなった分、その長さの差で同様に移動
                    prim.BasePoint -= offset2;
                    // The start of backLine is then lifted along Normal by that same gap times
                    // tan(offsetAngle), which is the rise of the tilted back over that run.
                    Point offset4 = Normal * (offsetUpperLine.Length() - backLine.Length()) * System.Math.Tan(offsetAngle); //背の要素ベクトルに先程と同様の長さの差をかけた値だけ線の始点も移動
                    backLine.S += offset4;
                }

                //奥行側ハンチ部
                vs = prim.Edges;
                //フランジ幅
                double hunchBreadth1; 
                // A level haunch uses the widened flange breadth Breadth1. Any other haunch style
                // keeps the body breadth for the straight and tapered haunch flange blocks.
                if (HaunchStyle1 == HaunchStyle.LevelHaunch)
                {
                    hunchBreadth1 = Breadth1;
                }
                else
                {
                    hunchBreadth1 = BreadthOfBeam;
                }

                //ハンチ根本の上部4点の内、背側2点の座標
                p = vs[10];
                //ハンチ根本面左上座標
                Point topqP = vs[10] - (Vector * HaunchLength1);
                // The broken lines are built here whatever the flags are, but they are only added
                // to prims when isShowBrokenFlag and HaveBrokenLine are both true.
                upperBrokenLine1 = GetBrokenLine(topqP, p, 2, isShowBrokenFlag);
                p = vs[3];
                Point pointM = vs[3] - (Vector * HaunchLength1);
                //ハンチ根本面右上座標
                upperBrokenLine2 = GetBrokenLine(pointM, p, 2, isShowBrokenFlag);
                //倒しほどのハンチキューブリインを作成して、レンダリングしやすいようにする
                Point bp1s_1 = backLine.E - (Normal * lowX / 2);
                // bp1s_1 and bp2s_1 sit half a tilted flange thickness below the backLine ends, so
                // hunchCubeLean1 is the flange slab along backLine, centred in its own thickness.
                // Its top face is hidden.
                Point bp2s_1 = backLine.S - (Normal * lowX / 2);
                hunchCubeLean1 = GetHaunchCubeLean(bp1s_1, BreadthOfBeam, lowX, Vector, YVector, bp2s_1, BreadthOfBeam, lowX, HaunchLength1);
                hunchCubeLean1.HideShapeOfUpper = true;
                // Sideways shift of the haunch flange by OffsetOfBreadth1, applied to the straight
                // haunch part only.
                Point bp1s_2 = YVector * OffsetOfBreadth1;
                Point bpsTemp = (bp1s_1 - (Normal * (Back1WithOffsetOfBack - lowX))) + bp1s_2;
                // The straight haunch part starts Back1WithOffsetOfBack - lowX below the flange
                // slab and runs HaunchStraightLength1/cos along the tilted normal, so its length
                // follows the tilt.
                Point bp2s_2 = bpsTemp + (prim.Normal * HaunchStraightLength1 / System.Math.Cos(offsetAngle));
                hunchCubeLean2 = GetHaunchCubeLean(bpsTemp, hunchBreadth1, lowX, Vector, YVector, bp2s_2, hunchBreadth1, lowX, HaunchStraightLength1);
                //倒した後のハンチ直線部下のキューブ頂点
                Point p_3 = backLine.S - (Normal * (BackOfBeamWithOffsetOfBack - (lowX * 0.5)));
                Math.Rectangle hunchCubeOfUpper = hunchCubeLean2.ShapeOfUpper;
                // The tapered haunch flange starts at the centre of the straight part's upper face
                // with hunchBreadth1 and narrows to the body breadth at p_3. It spans the rest of
                // the haunch, HaunchLength1 - HaunchStraightLength1.
                hunchCubeLean3 = GetHaunchCubeLean(hunchCubeOfUpper.Center, hunchBreadth1, lowX, Vector, YVector, p_3, BreadthOfBeam, lowX, HaunchLength1 - HaunchStraightLength1);
                hunchCubeLean3.HideShapeOfUpper = true;
                // When a straight part exists, hunchCubeLean3 starts on hunchCubeLean2's upper
                // face, so its own lower face is hidden. Without a straight part that face is left
                // visible.
                if (HaunchStraightLength1 > 0)
                {
                    hunchCubeLean3.HideShapeOfLower = true;
                }
                //奥行面ハンチ部点群
                Point aP_2 = vs[10]; //背側上ハン点
                Point aP_3 = vs[9]; //背側下ハン点
                Point aP_4 = vs[4]; //腹側下ハン点
                Point aP_5 = vs[3]; //腹側上ハン点
                //ハンチ根本面中心座標
                Point rootCenter = ((aP_5 + aP_4 + aP_3 + aP_2) / 4) - (prim.Normal * HaunchLength1 / System.Math.Cos(offsetAngle));
                double lowXY = lowX * 2;
                // Web height between the two tilted flanges: the back minus two lowX. For a 600
                // back with lowX ≈ 20.1 this is about 559.8, and it is used at both ends of
                // hunchCubeLean4.
                double lowWebY = BackOfBeamWithOffsetOfBack - lowXY;
                hunchCubeLean4 = GetHaunchCubeLean(rootCenter, WebThickness, BackOfBeamWithOffsetOfBack - lowXY, Vector, YVector, (aP_5 + aP_4 + aP_3 + aP_2) / 4, WebThickness, lowWebY, HaunchLength1);
                hunchCubeLean4.HideShapeOfUpper = true;
                // The front face of the web block is hidden only when the haunch is deeper than
                // the body, that is when Back1 > BackOfBeam.
                if (Back1 - BackOfBeam > 0)
                {
                    hunchCubeLean4.HideShapeOfFront = true;
                }
                hunchCubeLean4.HideShapeOfBack = true;
                hunchCubeLean4.HL_NoneCrossLineMeshInEntity = true;
                //ハンチ直線部点群
                //ハンチ直線部の幅ズレ量
                Point bp1s_3 = prim.Vector * OffsetOfBreadth1;
                Point bp2s_3 = bp2s_2 + (Normal * lowX / 2);
                //ハンチ直線部上面の中心座標
                p = ((bpsTemp + (Normal * lowX / 2) + bp2s_3) / 2) - bp1s_3;
                //ハンチ直線部側面の中心座標
                Point aP_6 = ((aP_4 + aP_3) / 2 + (rootCenter - (Normal * hunchCubeLean4.ShapeOfLower.Height / 2))) / 2;
                // Extra web depth of the haunch. Its upper edge has the straight length and its
                // lower edge the full haunch length, both divided by cos. It uses the body's own
                // YVector and Normal as axes, and its height is Back1 - BackOfBeam.
                hunchCubeLean5 = GetHaunchCubeLean(p, HaunchStraightLength1 / System.Math.Cos(offsetAngle), WebThickness, prim.YVector, prim.Normal, aP_6, HaunchLength1 / System.Math.Cos(offsetAngle), WebThickness, Back1 - BackOfBeam);
                hunchCubeLean5.HideShapeOfUpper = true;
                hunchCubeLean5.HL_NoneCrossLineMeshInEntity = true;

                //下部ハンチ
                //幅ハンチはハンチ部分の厚さが本体部分より大きい時のみ
                if (HaunchStyle1 == HaunchStyle.LevelHaunch && Breadth1 > BreadthOfBeam)
                {
                    // Level-haunch flange widening is split into two side strips whose widths add
                    // up to the excess breadth. With Breadth1 = 300, BreadthOfBeam = 200 and
                    // OffsetOfBreadth1 = 20, this side gets 20 + 50 = 70 and the other side 50 -
                    // 20 = 30. A strip whose width is not positive is skipped.
                    if ((Breadth1 - BreadthOfBeam) + OffsetOfBreadth1 > 0)
                    {//トラペジウムの上の面
                        // Centre of this strip across the beam: 20×0.5 + 200×0.5 + 100×0.25 = 135
                        // in the example. That is the body edge at 100 plus half of the 70-wide
                        // strip.
                        Point pass = YVector * (OffsetOfBreadth1 * 0.5 + (BreadthOfBeam * 0.5 + (Breadth1 - BreadthOfBeam) * 0.25));
                        Point bp1s_5 = bp1s_1 + pass;
                        Point bp2s_5 = bp1s_5 + ((prim.Normal * HaunchStraightLength1 / System.Math.Cos(offsetAngle)));
                        hunchCubeLean6 = GetHaunchCubeLean(bp1s_5, OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) * 0.5, lowX, Vector, YVector, bp2s_5, OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) * 0.5, lowX, HaunchStraightLength1);
                        hunchCubeLean6.HideShapeOfUpper = true;
                        hunchCubeLean6.HideShapeOfLeft = true;
                        hunchCubeLean6.HL_NoneCrossLineMeshInEntity = true;
                        //トラペジウムの下の面
                        Point bp2s_6 = bp2s_5 - (YVector * (hunchCubeLean6.ShapeOfLower.Width * 0.5)) + (prim.Normal * (LevelHaunchLength1 - HaunchStraightLength1) / System.Math.Cos(offsetAngle));
                        hunchCubeLean7 = GetHaunchCubeLean(bp2s_5, OffsetOfBreadth1 + (Breadth1 - BreadthOfBeam) * 0.5, lowX, Vector, YVector, bp2s_6, 0, lowX, LevelHaunchLength1 - HaunchStraightLength1);
                        if (HaunchStraightLength1 > 0)
                        {//一応下も隠しますが、幅ハンチ距離が0以上じゃないと、両方面の線は出てこない
                            hunchCubeLean7.HideShapeOfLower = true;
                            hunchCubeLean7.HideShapeOfLeft = true;
                            hunchCubeLean7.HL_NoneCrossLineMeshInEntity = true;
                        }
                    }
                    // Other side strip. With the example values its width is 100×0.5 - 20 = 30. It
                    // is skipped once OffsetOfBreadth1 reaches half the excess, for example at 60,
                    // which gives -10.
                    if (Breadth1 - BreadthOfBeam - OffsetOfBreadth1 > 0)
                    {//トラペジウム上の面
                        // Centre of this strip on the negative YVector side: 100 + 25 - 10 = 115,
                        // which is the body edge plus half of the 30-wide strip.
                        Point pass = YVector * ((BreadthOfBeam * 0.5 + (Breadth1 - BreadthOfBeam) * 0.25) - OffsetOfBreadth1 * 0.5);
                        Point bp1s_5 = bp1s_1 - pass;
                        Point bp2s_5 = bp1s_5 + ((prim.Normal * HaunchStraightLength1 / System.Math.Cos(offsetAngle)));
                        hunchCubeLean8 = GetHaunchCubeLean(bp1s_5, ((Breadth1 - BreadthOfBeam) * 0.5) - OffsetOfBreadth1, lowX, Vector, YVector, bp2s_5, ((Breadth1 - BreadthOfBeam) * 0.5) - OffsetOfBreadth1, lowX, HaunchStraightLength1);
                        hunchCubeLean8.HideShapeOfUpper = true;
                        hunchCubeLean8.HideShapeOfRight = true;
                        hunchCubeLean8.HL_NoneCrossLineMeshInEntity = true;
                        //トラペジウムの下の面
                        Point p3 = (YVector * ((hunchCubeLean8.ShapeOfLower.Width * 0.5)) + prim.Normal * (LevelHaunchLength1 - HaunchStraightLength1) / System.Math.Cos(offsetAngle));
                        // Adding half the strip width brings the taper's narrow end back to the
                        // body flange edge at -100. The left/right hidden faces are the mirror of
                        // the first strip's.
                        Point bp2s_6 = bp2s_5 + p3;
                        hunchCubeLean9 = GetHaunchCubeLean(bp2s_5, ((Breadth1 - BreadthOfBeam) * 0.5) - OffsetOfBreadth1, lowX, Vector, YVector, bp2s_6, 0, lowX, LevelHaunchLength1 - HaunchStraightLength1);
                        if (HaunchStraightLength1 > 0)
                        {//一応下も隠しますが、幅ハンチ距離が0以上じゃないと、両方面の線は出てこない
                            hunchCubeLean9.HideShapeOfLower = true;
                            hunchCubeLean9.HideShapeOfRight = true;
                            hunchCubeLean9.HL_NoneCrossLineMeshInEntity = true;
                        }
                    }
                }
            }

            // The lower haunch mirrors the upper one. It works from backLine's end instead of its
            // start, uses -Vector and -YVector as block axes and subtracts the tilted normal where
            // the upper side adds it.
            if (hasLowerHaunch && offsetLowerLine.Length() > 0)
            {
                //大梁下端面
                //倒しが掛かっていてハンチ部の軸線が本体部の軸線と重複していると、材質が消えることが有るので条件を追加
                Line backLine = cline; //大梁上端軸線
                Point offPoint = cline.E - offsetLowerLine.E;
                // The component is negated because the test is on the end point. Below -0.001
                // means cline runs past the haunch line's end, so backLine ends at the haunch end
                // instead.
                if (-offsetLowerLine.Vector.ComponentsOfVector(offPoint) < -0.001)
                {
                    backLine.E = offsetLowerLine.E;
                }
                double lowX = FlangeThickness / System.Math.Cos(offsetAngle);

                Point offset1 = backLine.Vector * (backLine.Length() / 2); //大梁上端線のベクトルに大梁上端線の長さの半分をかける
                // BasePoint is shifted the other way from the upper case, so the body is pulled in
                // from its opposite end.
                prim.BasePoint += offset1; //現在の座標位置を上記分移動する
                double nDepth = prim.Depth; //現在の奥行
                prim.Depth = nDepth - backLine.Length(); //大梁上端線の長さの分、奥行を短くする
                double pDepth = prim.Depth;
                // Same too-short check as for the upper haunch: once the depth is within
                // |newBack|, BasePoint is pushed on by the gap to the haunch line length.
                if (pDepth - System.Math.Abs(newBack) - 0.001 <= 0) //奥行が科された大梁の背の絶対値以下になる場合
                {
                    Point offset2 = backLine.Vector * (offsetLowerLine.Length() - backLine.Length()); //再び奥行が短くなった分、その長さの差で同様に移動
                    prim.BasePoint += offset2;
                    // The end of backLine is lowered along Normal by the rise over that gap, the
                    // mirror of the upper case.
                    Point offset4 = Normal * (offsetLowerLine.Length() - backLine.Length()) * System.Math.Tan(offsetAngle); //背の要素ベクトルに先程と同様の長さの差をかけた値だけ線の始点も移動
                    backLine.E -= offset4;
                }


                //奥行側ハンチ部
                vs = prim.Edges;
                //フランジ幅
                double hunchBreadth2;
                if (HaunchStyle2 == HaunchStyle.LevelHaunch)
                {
                    hunchBreadth2 = Breadth2;
                }
                else
                {
                    hunchBreadth2 = BreadthOfBeam;
                }

                //ハンチ根本面左下座標
                p = vs[22] + (Vector * HaunchLength2);
                // Lower broken lines start at section edges 22 and 15 and run forward along Vector
                // by HaunchLength2. The upper ones run backward from edges 10 and 3.
                lowerBrokenLine1 = GetBrokenLine(vs[22], p, 2, isShowBrokenFlag);
                //ハンチ根本面右下座標
                p = vs[15] + (Vector * HaunchLength2);
                lowerBrokenLine2 = GetBrokenLine(vs[15], p, 2, isShowBrokenFlag);
                //倒しほどのハンチキューブリインを作成して、レンダリングしやすいようにする

                Point bp1s_1 = backLine.S - (Normal * lowX / 2);
                Point bp2s_1 = backLine.E - (Normal * lowX / 2);
                // The reversed axes make the lower flange slab face back along the beam, matching
                // its end of backLine.
                lowerHunchCubeLean1 = GetHaunchCubeLean(bp1s_1, BreadthOfBeam, lowX, -Vector, -YVector, bp2s_1, BreadthOfBeam, lowX, HaunchLength2);
                lowerHunchCubeLean1.HideShapeOfUpper = true;
                Point bp1s_2 = YVector * OffsetOfBreadth2;
                Point bpsTemp = (bp1s_1 - (Normal * (Back2WithOffsetOfBack - lowX))) + bp1s_2;
                // The straight part runs against the tilted normal here, because the lower haunch
                // lies on the other side of the body.
                Point bp2s_2 = bpsTemp - (prim.Normal * HaunchStraightLength2 / System.Math.Cos(offsetAngle));
                lowerHunchCubeLean2 = GetHaunchCubeLean(bpsTemp, hunchBreadth2, lowX, -Vector, -YVector, bp2s_2, hunchBreadth2, lowX, HaunchStraightLength2);
                //倒した後のハンチ直線部下のキューブ点
                Point p_3 = backLine.E - (Normal * (BackOfBeamWithOffsetOfBack - (lowX * 0.5)));
                Math.Rectangle hunchCubeOfUpper = lowerHunchCubeLean2.ShapeOfUpper;
                // Tapers from hunchBreadth2 at the straight part's upper face to the body breadth
                // over the rest of HaunchLength2.
                lowerHunchCubeLean3 = GetHaunchCubeLean(hunchCubeOfUpper.Center, hunchBreadth2, lowX, -Vector, -YVector, p_3, BreadthOfBeam, lowX, HaunchLength2 - HaunchStraightLength2);
                lowerHunchCubeLean3.HideShapeOfUpper = true;
                if (HaunchStraightLength2 > 0)
                {
                    lowerHunchCubeLean3.HideShapeOfLower = true;
                }
                //奥行面ハンチ部点群
                Point aP_2 = vs[22]; //背側上ハン点
                Point aP_3 = vs[21]; //背側下ハン点
                Point aP_4 = vs[16]; //腹側下ハン点
                Point aP_5 = vs[15]; //腹側上ハン点
                //奥行面ハンチ部根本面中心座標
                Point rootCenter = ((aP_5 + aP_4 + aP_3 + aP_2) / 4) + (prim.Normal * HaunchLength2 / System.Math.Cos(offsetAngle));
                double lowXY = lowX * 2;
                double lowWebY = BackOfBeamWithOffsetOfBack - lowXY;
                // Same web height as the upper side, with the root centre placed forward along the
                // tilted normal instead of back.
                lowerHunchCubeLean4 = GetHaunchCubeLean(rootCenter, WebThickness, BackOfBeamWithOffsetOfBack - lowXY, -Vector, -YVector, (aP_5 + aP_4 + aP_3 + aP_2) / 4, WebThickness, lowWebY, HaunchLength2);
                lowerHunchCubeLean4.HideShapeOfUpper = true;
                if (Back2 - BackOfBeam > 0)
                {
                    lowerHunchCubeLean4.HideShapeOfFront = true;
                }
                lowerHunchCubeLean4.HideShapeOfBack = true;
                lowerHunchCubeLean4.HL_NoneCrossLineMeshInEntity = true;
                //ハンチ直線部点群
                //ハンチ直線部の幅ズレ量
                Point bp1s_3 = prim.Vector * OffsetOfBreadth2;
                Point bp2s_3 = bp2s_2 + (Normal * lowX / 2);
                //ハンチ直線部上面の中心座標
                p = ((bpsTemp + (Normal * lowX / 2) + bp2s_3) / 2) - bp1s_3;
                //ハンチ直線部側面の中心座標
                Point aP_6 = ((aP_4 + aP_3) / 2 + (rootCenter - (Normal * lowerHunchCubeLean4.ShapeOfLower.Height / 2))) / 2;
                // Extra web depth Back2 - BackOfBeam. Its upper and lower edges are the straight
                // and full haunch lengths over cos, with the normal axis reversed.
                lowerHunchCubeLean5 = GetHaunchCubeLean(p, HaunchStraightLength2 / System.Math.Cos(offsetAngle), WebThickness, prim.YVector, -prim.Normal, aP_6, HaunchLength2 / System.Math.Cos(offsetAngle), WebThickness, Back2 - BackOfBeam);
                lowerHunchCubeLean5.HideShapeOfUpper = true;
                lowerHunchCubeLean5.HL_NoneCrossLineMeshInEntity = true;

                //下部ハンチ
                //幅ハンチはハンチ部分の厚さが本体部分より大きい時のみ

                if (HaunchStyle2 == HaunchStyle.LevelHaunch && Breadth2 > BreadthOfBeam)
                {
                    // Same split of the excess breadth as the upper side. The axes are negated, so
                    // this strip hides its right face where the upper one hides its left.
                    if ((Breadth2 - BreadthOfBeam) + OffsetOfBreadth2 > 0)
                    {//トラペジウムの上の面
                        // With Breadth2 = 300, BreadthOfBeam = 200 and OffsetOfBreadth2 = 20, this
                        // places the 70-wide strip's centre 135 along YVector, as on the upper
                        // side.
                        Point pass = YVector * (OffsetOfBreadth2 * 0.5 + (BreadthOfBeam * 0.5 + (Breadth2 - BreadthOfBeam) * 0.25));
                        Point bp1s_5 = bp1s_1 + pass;
                        Point bp2s_5 = bp1s_5 - ((prim.Normal * HaunchStraightLength2 / System.Math.Cos(offsetAngle)));
                        lowerHunchCubeLean6 = GetHaunchCubeLean(bp1s_5, OffsetOfBreadth2 + (Breadth2 - BreadthOfBeam) * 0.5, lowX, -Vector, -YVector, bp2s_5, OffsetOfBreadth2 + (Breadth2 - BreadthOfBeam) * 0.5, lowX, HaunchStraightLength2);
                        lowerHunchCubeLean6.HideShapeOfUpper = true;
                        lowerHunchCubeLean6.HideShapeOfRight = true;
                        lowerHunchCubeLean6.HL_NoneCrossLineMeshInEntity = true;
                        //トラペジウムの下の面
                        Point bp2s_6 = bp2s_5 - (YVector * (lowerHunchCubeLean6.ShapeOfLower.Width * 0.5)) - (prim.Normal * (LevelHaunchLength2 - HaunchStraightLength2) / System.Math.Cos(offsetAngle));
                        lowerHunchCubeLean7 = GetHaunchCubeLean(bp2s_5, OffsetOfBreadth2 + (Breadth2 - BreadthOfBeam) * 0.5, lowX, -Vector, -YVector, bp2s_6, 0, lowX, LevelHaunchLength2 - HaunchStraightLength2);
                        if (HaunchStraightLength2 > 0)
                        {//一応下も隠しますが、幅ハンチ距離が0以上じゃないと、両方面の線は出てこない
                            lowerHunchCubeLean7.HideShapeOfLower = true;
                            lowerHunchCubeLean7.HideShapeOfRight = true;
                            lowerHunchCubeLean7.HL_NoneCrossLineMeshInEntity = true;
                        }
                    }
                    // This strip has width (Breadth2 - BreadthOfBeam)/2 - OffsetOfBreadth2. It is
                    // built only when that width is positive.
                    if (Breadth2 - BreadthOfBeam - OffsetOfBreadth2 > 0)
                    {//トラペジウムの上の面
                        Point pass = YVector * ((BreadthOfBeam * 0.5 + (Breadth2 - BreadthOfBeam) * 0.25) - OffsetOfBreadth2 * 0.5);
                        Point bp1s_5 = bp1s_1 - pass;
                        Point bp2s_5 = bp1s_5 - ((prim.Normal * HaunchStraightLength2 / System.Math.Cos(offsetAngle)));
                        lowerHunchCubeLean8 = GetHaunchCubeLean(bp1s_5, ((Breadth2 - BreadthOfBeam) * 0.5) - OffsetOfBreadth2, lowX, -Vector, -YVector, bp2s_5, ((Breadth2 - BreadthOfBeam) * 0.5) - OffsetOfBreadth2, lowX, HaunchStraightLength2);
                        lowerHunchCubeLean8.HideShapeOfUpper = true;
                        lowerHunchCubeLean8.HideShapeOfLeft = true;
                        lowerHunchCubeLean8.HL_NoneCrossLineMeshInEntity = true;
                        //トラペジウムの下の面
                        Point p1 = (YVector * (lowerHunchCubeLean8.ShapeOfLower.Width * 0.5)) - (prim.Normal * (LevelHaunchLength2 - HaunchStraightLength2) / System.Math.Cos(offsetAngle));
                        Point bp2s_6 = bp2s_5 + p1;
                        lowerHunchCubeLean9 = GetHaunchCubeLean(bp2s_5, ((Breadth2 - BreadthOfBeam) * 0.5) - OffsetOfBreadth2, lowX, -Vector, -YVector, bp2s_6, 0, lowX, LevelHaunchLength2 - HaunchStraightLength2);
                        if (HaunchStraightLength2 > 0)
                        {//一応下も隠しますが、幅ハンチ距離が0以上じゃないと、両方面の線は出てこない
                            lowerHunchCubeLean9.HideShapeOfLower = true;
                            lowerHunchCubeLean9.HideShapeOfLeft = true;
                            lowerHunchCubeLean9.HL_NoneCrossLineMeshInEntity = true;
                        }
                    }
                }
            }

            // The body is added before any broken line or haunch block.
            prims.Add(prim);  //プリミティブリストに梁を追加
            if (hasUpperHaunch)
            {
                // Both flags must be set for the broken lines to be added. Otherwise the lines
                // that were built are simply dropped.
                if (isShowBrokenFlag && HaveBrokenLine)
                {
                    prims.Add(upperBrokenLine1);
                    prims.Add(upperBrokenLine2);
                }
                prims.Add(hunchCubeLean1);
                prims.Add(hunchCubeLean2);
                prims.Add(hunchCubeLean3);
                prims.Add(hunchCubeLean4);
                prims.Add(hunchCubeLean5);
                // The side strips are added only under the same style, breadth and width tests
                // that built them, and only when a straight or level length is positive.
                if (HaunchStyle1 == HaunchStyle.LevelHaunch && Breadth1 > BreadthOfBeam)
                {
                    // Strips are left out when HaunchStraightLength1 and LevelHaunchLength1 are
                    // both zero or less, even though they were built.
                    if (HaunchStraightLength1 > 0 || LevelHaunchLength1 > 0)
                    {
                        if ((Breadth1 - BreadthOfBeam) + OffsetOfBreadth1 > 0)
                        {
                            prims.Add(hunchCubeLean6);
                            prims.Add(hunchCubeLean7);
                        }
                        if (Breadth1 - BreadthOfBeam - OffsetOfBreadth1 > 0)
                        {
                            prims.Add(hunchCubeLean8);
                            prims.Add(hunchCubeLean9);
                        }
                    }
                }
            }
            // Same ordering for the lower haunch: broken lines, then blocks 1 to 5, then the side
            // strips.
            if (hasLowerHaunch)
            {
                if (isShowBrokenFlag && HaveBrokenLine)
                {
                    prims.Add(lowerBrokenLine1);
                    prims.Add(lowerBrokenLine2);
                }
                prims.Add(lowerHunchCubeLean1);
                prims.Add(lowerHunchCubeLean2);
                prims.Add(lowerHunchCubeLean3);
                prims.Add(lowerHunchCubeLean4);
                prims.Add(lowerHunchCubeLean5);
                if (HaunchStyle2 == HaunchStyle.LevelHaunch && Breadth2 > BreadthOfBeam)
                {
                    if (HaunchStraightLength2 > 0 || LevelHaunchLength2 > 0)
                    {
                        if ((Breadth2 - BreadthOfBeam) + OffsetOfBreadth2 > 0)
                        {
                            prims.Add(lowerHunchCubeLean6);
                            prims.Add(lowerHunchCubeLean7);
                        }
                        if (Breadth2 - BreadthOfBeam - OffsetOfBreadth2 > 0)
                        {
                            prims.Add(lowerHunchCubeLean8);
                            prims.Add(lowerHunchCubeLean9);
                        }
                    }
                }
            }
            // Keeps this entity reachable for the garbage collector until every primitive has been
            // added.
            System.GC.KeepAlive(this);
            // The method returns true on every path.
            return true;
        }
    }
}
