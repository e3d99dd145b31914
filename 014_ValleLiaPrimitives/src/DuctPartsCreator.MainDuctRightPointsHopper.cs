/*
 * Builds the ordered point list for the right side of a hopper-shaped main duct, running from the
 * lower shape's right edge point to the right edge of the upper opening. It first decides whether
 * that side is one straight run or must bend at a slanting point. That point comes either from the
 * right branch shape or from the right ridge arc. It then tests the straight lower-to-upper
 * segment against the left ridge arc and a left-side line, clearing okflag on any crossing.
 * Results leave through the ref parameters, and the slanting start and end points are written only
 * on the final return.
 */
using System;

using ValleLia.Math;
using ValleLia.Drawing;
using static ValleLia.Application;
using OM = ValleLia.Math;

namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
        private static PointArray GetMainDuctRightPointsHopper(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double straightOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double straightOfLowerLeft, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, double straightOfUpper, Math.Point centerOfRight, double widthOfRight, double heightOfRight, double angleOfRight, double straightOfRight, Math.Arc ridgeArcOutSideRight, PointArray ridgeArcOutSideRightPoints, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, double angleOfLeft, double straightOfLeft, Math.Arc ridgeArcOutSideLeft, PointArray ridgeArcOutSideLeftPoints, ref Math.Point slantingStartPoint, ref Math.Point slantingEndPoint, ref bool straight, ref bool okflag)
        {
            // okflag is only ever set to false in this method, so on return it holds the caller's
            // value unless a check clears it; heightOfShape is filled by GetPointOfLowerCenter
            // before any use.
            double heightOfShape = 0;
            Math.Point pointOfLowerCenter = GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref heightOfShape);
            // point is the lower shape's edge on the +Vector side, found as the lower center plus
            // half of heightOfShape along Vector; the same expression becomes the first point of
            // the outline.
            Math.Point point = pointOfLowerCenter + shapeOfLower.Vector * heightOfShape * 0.5;
            // leftCenter compares the upper opening's right edge with that lower edge point, using
            // Valvavan along Vector; a positive value sets left, and a value near zero makes the
            // side straight.
            double leftCenter = ValleLia.Math.Point.Valvavan(centerOfUpper + shapeOfLower.Vector * widthOfUpper * 0.5 - point, shapeOfLower.Vector);
            bool left = leftCenter > 0;
            Math.Point slantingPoint = default(Math.Point);
            // rightHop steps back from centerOfUpper along Normal by straightOfUpper, so with
            // straightOfUpper 50 it lies 50 units behind the upper center, and with 0 it coincides
            // with it, which is why the upper edge point is added only for a non-zero
            // straightOfUpper.
            Math.Point rightHop = centerOfUpper - shapeOfLower.Normal * straightOfUpper;
            straight = ValleLia.Math.Calc.IsNearZero(leftCenter);
            Math.Rectangle shapeOfRight = GetShapeOfRight(shapeOfLower, centerOfRight, widthOfRight, heightOfRight, angleOfRight);
            // isLeft is true when the right branch shape's Left point lies less than 0.001 past
            // the lower edge point along Vector, so a flush position also counts as isLeft.
            bool isLeft = ValleLia.Math.Point.Valvavan(shapeOfRight.Left - (pointOfLowerCenter + shapeOfLower.Vector * heightOfShape * 0.5), shapeOfLower.Vector) < 0.001;
            if (!straight)
            {
                // A bend is kept only when the right branch is attached and the upper edge is on
                // the positive side; every other non-straight case is forced straight.
                if (attachOfRight && left)
                {
                    if (isLeft)
                    {
                        // When the branch's Left point is at or before the lower edge, the bend is
                        // placed there and okflag is cleared; slantingPoint rebuilds that point
                        // from its Vector and Normal components relative to the lower center.
                        okflag = false;
                        double lowert = ValleLia.Math.Point.Valvavan(shapeOfRight.Left - pointOfLowerCenter, shapeOfLower.Vector);
                        double vect = ValleLia.Math.Point.Valvavan(shapeOfRight.Left - pointOfLowerCenter, shapeOfLower.Normal);
                        Math.Point left2 = shapeOfLower.Normal * vect;
                        Math.Point right = shapeOfLower.Vector * lowert;
                        slantingPoint = pointOfLowerCenter + right + left2;
                    }
                    else
                    {
                        // The outer right ridge arc, the lower edge point and the upper target
                        // point are all mapped into the plane built from -YVector and Normal, so
                        // the circle work below runs in XY.
                        Matrix mtxY = Matrix.ToPlane(-shapeOfLower.YVector, shapeOfLower.Normal);
                        //外円弧を回転して寄席を移動
                        Math.Arc arc = ridgeArcOutSideRight;
                        arc *= mtxY;
                        Math.Point ridgeStartPointShapeBuilder = pointOfLowerCenter + shapeOfLower.Vector * heightOfShape * 0.5;
                        ridgeStartPointShapeBuilder *= mtxY;
                        Math.Point toPoint = rightHop + shapeOfLower.Vector * widthOfUpper * 0.5;
                        toPoint *= mtxY;
                        //回転した外円弧と線分を作る
                        Math.Circle cs = new Math.Circle();
                        cs.Center = arc.Center;
                        cs.Vector = arc.Vector;
                        cs.Normal = arc.Normal;
                        cs.Radius = System.Math.Abs(arc.Radius);
                        // The two ends of the polar line from toPoint are the candidates for the
                        // bend point; a NaN end means no usable result.
                        ValleLia.Math.Line ln = cs.GetPolarLineXY(toPoint);
                        if (!ln.S.IsNaN() && !ln.E.IsNaN())
                        {
                            Math.Point vct = toPoint - arc.S;//回転した円弧の始点から寄席への方向    
                            Math.Point sec = toPoint - ln.S;
                            // s and e are the angles each candidate makes at toPoint against the
                            // direction from the arc start.
                            double s = sec.Angle(vct);//角度差
                            Math.Point vet = toPoint - arc.S;//回転した円弧の始点から寄席への方向    
                            Math.Point ect = toPoint - ln.E;
                            double e = ect.Angle(vet);//角度差
                            // mtx is built by FromPlane on the same two axes as mtxY and is
                            // applied to the chosen candidate.
                            Matrix mtx = Matrix.FromPlane(-shapeOfLower.YVector, shapeOfLower.Normal);
                            // The candidate with the smaller angle wins, and on a tie S is used.
                            if (s <= e)
                            {
                                slantingPoint = ln.S;
                                slantingPoint *= mtx;
                            }
                            else
                            {
                                slantingPoint = ln.E;
                                slantingPoint *= mtx;
                            }
                        }
                        else
                        {
                            // Without candidates the method returns at once with only the upper
                            // edge points; straight stays false and the slanting ref points are
                            // not written.
                            PointArray transeliftConvPointsAddList = new PointArray();
                            transeliftConvPointsAddList.Add(rightHop + shapeOfLower.Vector * widthOfUpper * 0.5);
                            if (straightOfUpper != 0)
                                transeliftConvPointsAddList.Add(centerOfUpper + shapeOfLower.Vector * widthOfUpper * 0.5);
                            return transeliftConvPointsAddList;
                        }
                    }
                }
                else
                {
                    straight = true;//直線にしてしまおう
                }
            }
            Math.Circle cir = new Math.Circle();
            cir.Center = ridgeArcOutSideLeft.Center;
            cir.Radius = System.Math.Abs(ridgeArcOutSideLeft.Radius);
            cir.Vector = ridgeArcOutSideLeft.Vector;
            cir.Normal = ridgeArcOutSideLeft.Normal;
            Matrix mtx1 = Matrix.ToPlane(ridgeArcOutSideLeft.Normal, ridgeArcOutSideLeft.Vector);
            Math.Arc arc1 = ridgeArcOutSideLeft;
            double radius = arc1.Radius;
            // arc1 is normalised before the on-arc tests: a negative radius is made positive by
            // flipping Vector, and a negative sweep by flipping Normal.
            if (radius < 0)
            {
                arc1.Radius = -radius;
                arc1.Vector = -arc1.Vector;
            }
            double d = arc1.SweepAngle;
            if (d < 0)
            {
                arc1.SweepAngle = -d;
                arc1.Normal = -arc1.Normal;
            }
            Math.Point toPoint1 = centerOfUpper + shapeOfLower.Vector * widthOfUpper * 0.5;
            Math.Point sourceshapeBuilder = pointOfLowerCenter + shapeOfLower.Vector * heightOfShape * 0.5;
            // ln1 is the straight run from the lower edge to the upper edge at centerOfUpper, not
            // at rightHop; ln2 runs from the opposite lower edge to the start of the left ridge
            // arc.
            ValleLia.Math.Line ln1 = new ValleLia.Math.Line(sourceshapeBuilder, toPoint1);
            Math.Point ridgeStartPoint = ridgeArcOutSideLeft.S;
            Math.Point ridgeStartinght = pointOfLowerCenter - shapeOfLower.Vector * heightOfShape * 0.5;
            ValleLia.Math.Line ln2 = new ValleLia.Math.Line(ridgeStartinght, ridgeStartPoint);
            Math.Circle cir1 = cir;
            ln1 *= mtx1;
            ln2 *= mtx1;
            arc1 *= mtx1;
            cir1 *= mtx1;
            // Any point where ln1 meets the left circle that lies on both the arc and the segment
            // clears okflag; a crossing of ln1 and ln2 inside both segments does the same.
            foreach (Math.Point p in cir1.GetCrossPointXY(ln1.S, ln1.E))
            {
                if (arc1.IsOnLineXY(p) && ln1.IsOnLineXY(p))
                    okflag = false;
            }
            Math.Point p1 = default(Math.Point);
            if (ln2.GetCrossPointXY(ln1.S, ln1.E, ref p1) && ln2.IsOnLineXY(p1) && ln1.IsOnLineXY(p1))
                okflag = false;
            PointArray transeliftConvPoints = new PointArray();
            transeliftConvPoints.Add(pointOfLowerCenter + shapeOfLower.Vector * heightOfShape * 0.5);
            if (!straight)
            {
                if (!isLeft)
                {
                    double totalRightSink = ValleLia.Math.Point.Valvavan(slantingPoint - pointOfLowerCenter, shapeOfLower.Normal);
                    // Right ridge points are copied in order until the first one deeper along
                    // Normal than the bend point; with totalRightSink 30 and depths 0, 12, 25, 34,
                    // 20, the first three are kept and the loop stops at 34, so the later 20 is
                    // never reached.
                    for (int i = 0; i < ridgeArcOutSideRightPoints.Count; i++)
                    {
                        Math.Point ridgeShapePoint = ridgeArcOutSideRightPoints[i];
                        if (ValleLia.Math.Point.Valvavan(ridgeShapePoint - pointOfLowerCenter, shapeOfLower.Normal) > totalRightSink)
                            break;
                        transeliftConvPoints.Add(ridgeShapePoint);
                    }
                }
                // For the isLeft bend the ridge points are skipped and the outline goes straight
                // to slantingPoint.
                transeliftConvPoints.Add(slantingPoint);
            }
            transeliftConvPoints.Add(rightHop + shapeOfLower.Vector * widthOfUpper * 0.5);
            if (straightOfUpper != 0)
                transeliftConvPoints.Add(centerOfUpper + shapeOfLower.Vector * widthOfUpper * 0.5);
            // slantingStartPoint is the right ridge arc's start only when the outline followed
            // that arc; otherwise it is the lower shape's Right point.
            if (!straight && !isLeft)
            {
                Math.Point transeCright = ridgeArcOutSideRight.S;
                slantingStartPoint = transeCright;
            }
            else
            {
                Math.Point transeCright = shapeOfLower.Right;
                slantingStartPoint = transeCright;
            }
            // slantingEndPoint is the lower shape's Right point moved along Normal to rightHop's
            // depth, measured from the lower shape's center.
            double sink = ValleLia.Math.Point.Valvavan(rightHop - shapeOfLower.Center, shapeOfLower.Normal);
            Math.Point sinkVec = shapeOfLower.Normal * sink;
            Math.Point transeVBright = shapeOfLower.Right + sinkVec;
            slantingEndPoint = transeVBright;
            return transeliftConvPoints;
        }
    }
}
