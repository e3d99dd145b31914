/*
 * Derives dimensions for a duct joint from the ducts chained to it and writes some of them back as
 * parameters. A lookup turns zero-valued length slots of separator, branch, splitter and second
 * separator joints into defaults computed from connector positions and sizes. For circular branch
 * joints, insulation outlines are moved outward by the insulation thickness. Elbow conversion
 * routines rewrite radius, curvature and edge length parameters when the two connector widths
 * differ. Static and instance helpers convert between curvature and inner or outer radius, find
 * limits for circular branches and solve the S-curve angle. All of them read the shared
 * chained-item list and data slots.
 */
using System;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Primitives;
using ValleLia.Databases;
using System.Linq;
using ValleLia.Tools;
using System.Runtime.CompilerServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 관이음
    /// </summary>
    public partial class DuctJoint : DuctParts ,
                             IMeasure,
                             IModifyOnAxis,
                             IDordeNoExport,
                             ISmokeExhaustDiffuser,
                             IIFCExportInsulationThickness
    {
        #region public

        /// <summary>
        /// Returns the value for data slot `no`, putting a computed default in place of a stored
        /// zero. Some other slot numbers return the raw limits instead. The joint kind decides
        /// which slots and connector indexes are used. If the guard slots are not positive or a
        /// connector is null, the stored slot value is returned. An unhandled `no` also falls
        /// through to the stored value. A joint of none of the four kinds returns 0.
        /// </summary>
        private double GetConvertDuctJointData(int no) {
            if (IsSeparater()) {
                // Defaults are derived only when stored slots 1 and 2 are both positive.
                if (((double)this.get_Data((short)1)) > 0 && ((double)this.get_Data((short)2)) > 0) {
                    ChainedItem branch = items[1];
                    ChainedItem main = items[2];
                    ChainedItem duct = items[3];
                    if (branch != null && main != null && duct != null) {
                        // Projecting the branch centre onto the duct and measuring from the duct's
                        // point gives how far along the duct the branch sits.
                        Point p1 = branch.CenterPoint;
                        Point p2 = duct.Project(p1);
                        double l1 = duct.Point.Distance(p2);
                        Point p3 = main.CenterPoint;
                        Point p4 = duct.Project(p3);
                        double l2 = duct.Point.Distance(p4);
                        // Room left before the branch edge is the along-duct distance minus half
                        // the branch width, e.g. l1 = 500 and branch Value1 = 200 give 400.
                        double maxLen1 = l1 - branch.Size.Value1 * 0.5;
                        double maxLen2 = duct.Size.Value1 * 0.5;
                        // Usable branch length is its length minus half the duct width, e.g. 600 -
                        // 300 * 0.5 = 450.
                        double curMaxLen1 = branch.Length - maxLen2;
                        double maxLen3 = l2 - main.Size.Value1 * 0.5;
                        double maxLen4 = duct.Size.Value1 * 0.5;
                        double curMaxLen2 = main.Length - maxLen4;
                        double d4 = (double)get_Data((short)3);
                        double d5 = (double)get_Data((short)5);
                        // A stored zero becomes the smaller of the two limits, e.g. maxLen3 = 400
                        // and curMaxLen2 = 450 give 400. A nonzero stored value is returned
                        // unchanged, without clamping.
                        if (d4 == 0) {
                            d4 = maxLen3;
                            if (maxLen3 > curMaxLen2) {
                                d4 = curMaxLen2;
                            }
                        }
                        if (d5 == 0) {
                            d5 = maxLen1;
                            if (maxLen1 > curMaxLen1) {
                                d5 = curMaxLen1;
                            }
                        }
                        // Slots 3 and 5 give the effective lengths, and slots 10 to 13 expose the
                        // four limits behind them.
                        if (no == 3) return d4;
                        if (no == 5) return d5;
                        if (no == 10) return maxLen3;
                        if (no == 11) return curMaxLen2;
                        if (no == 12) return maxLen1;
                        if (no == 13) return curMaxLen1;
                    }
                }
                return (double)get_Data((short)no);
            }
            else if (IsBranch()) {
                // The branch kind needs only slot 0 positive and uses no projection, only
                // connector lengths and half widths.
                if ((double)get_Data((short)0) > 0) {
                    ChainedItem branch = items[1];
                    ChainedItem duct = items[3];
                    if (branch != null && duct != null) {
                        double maxLen2 = duct.Size.Value1 * 0.5;
                        double curMaxLen1 = branch.Length - maxLen2;
                        double maxLen4 = branch.Size.Value1 * 0.5;
                        double curMaxLen2 = duct.Length - maxLen4;
                        double d5 = (double)get_Data((short)5);
                        // Default is the smaller usable length, e.g. branch length 800 with duct
                        // Value1 400 gives 600, and duct length 1000 with branch Value1 300 gives
                        // 850, so d5 = 600.
                        if (d5 == 0) {
                            d5 = curMaxLen1;
                            if (curMaxLen1 > curMaxLen2) {
                                d5 = curMaxLen2;
                            }
                        }
                        if (no == 5) return d5;
                        if (no == 6) return curMaxLen1;
                        if (no == 7) return curMaxLen2;
                    }
                }
                return (double)get_Data((short)no);
            }
            else if (IsSplitter()) {
                // Splitter connectors are in a different order from the separator: duct at 1,
                // branch at 3, main at 4. The effective lengths live in slots 6 and 7, and the
                // limits in slots 8 to 11.
                if (((double)this.get_Data((short)0)) > 0 && ((double)this.get_Data((short)1)) > 0) {
                    ChainedItem duct = items[1];
                    ChainedItem branch = items[3];
                    ChainedItem main = items[4];
                    if (duct != null && branch != null && main != null) {
                        Point p3 = branch.CenterPoint;
                        Point p4 = duct.Project(p3);
                        double l2 = duct.Point.Distance(p4);
                        Point p1 = main.CenterPoint;
                        Point p2 = duct.Project(p1);
                        double l1 = duct.Point.Distance(p2);
                        double maxLen1 = l2 - branch.Size.Value1 * 0.5;
                        double maxLen2 = duct.Size.Value1 * 0.5;
                        double curMaxLen1 = branch.Length - maxLen2;
                        double maxLen3 = l1 - main.Size.Value1 * 0.5;
                        double maxLen4 = duct.Size.Value1 * 0.5;
                        double curMaxLen2 = main.Length - maxLen4;
                        double d6 = (double)get_Data((short)6);
                        double d7 = (double)get_Data((short)7);
                        if (d6 == 0) {
                            d6 = maxLen1;
                            if (maxLen1 > curMaxLen1) {
                                d6 = curMaxLen1;
                            }
                        }
                        if (d7 == 0) {
                            d7 = maxLen3;
                            if (maxLen3 > curMaxLen2) {
                                d7 = curMaxLen2;
                            }
                        }
                        if (no == 6) return d6;
                        if (no == 7) return d7;
                        if (no == 8) return maxLen1;
                        if (no == 9) return curMaxLen1;
                        if (no == 10) return maxLen3;
                        if (no == 11) return curMaxLen2;
                    }
                }
                return (double)get_Data((short)no);
            }
            else if (IsSeparater2()) {
                // The second separator kind reads duct at 1, main at 2 and branch at 3, keeps its
                // lengths in slots 2 and 4 and reports limits in slots 9 to 12.
                if (((double)this.get_Data((short)0)) > 0 && ((double)this.get_Data((short)1)) > 0) {
                    ChainedItem duct = items[1];
                    ChainedItem main = items[2];
                    ChainedItem branch = items[3];
                    if (duct != null && main != null && branch != null) {
                        Point p3 = main.CenterPoint;
                        Point p4 = duct.Project(p3);
                        double l2 = duct.Point.Distance(p4);
                        Point p1 = branch.CenterPoint;
                        Point p2 = duct.Project(p1);
                        double l1 = duct.Point.Distance(p2);
                        double l3 = branch.Size.Value1;
                        Point yvector1 = branch.YVector;
                        Point yVector2 = duct.YVector;
                        // When branch and duct Y vectors are parallel, the branch's across-duct
                        // width is its Value2 rather than Value1.
                        if (yVector2.IsParallel(yvector1)) {
                            l3 = branch.Size.Value2;
                        }
                        double maxLen1 = l2 - main.Size.Value1 * 0.5;
                        double maxLen2 = duct.Size.Value1 * 0.5;
                        double curMaxLen1 = main.Length - maxLen2;
                        double maxLen3 = l1 - l3 * 0.5;
                        // Unlike the other kinds, the duct's Value2 is halved here for the branch
                        // limit.
                        double maxLen4 = duct.Size.Value2 * 0.5;
                        double curMaxLen2 = branch.Length - maxLen4;
                        double d3 = (double)get_Data((short)2);
                        double d5 = (double)get_Data((short)4);
                        if (d3 == 0) {
                            d3 = maxLen1;
                            if (maxLen1 > curMaxLen1) {
                                d3 = curMaxLen1;
                            }
                        }
                        if (d5 == 0) {
                            d5 = maxLen3;
                            if (maxLen3 > curMaxLen2) {
                                d5 = curMaxLen2;
                            }
                        }
                        if (no == 2) return d3;
                        if (no == 4) return d5;
                        if (no == 9) return maxLen1;
                        if (no == 10) return curMaxLen1;
                        if (no == 11) return maxLen3;
                        if (no == 12) return curMaxLen2;
                    }
                }
                return (double)get_Data((short)no);
            }
            // Reached only when the joint is none of the four kinds.
            return 0;
        }

        /// <summary>
        /// 단열재 도형 생성
        /// </summary>
        /// <param name="key">파트 코드</param>
        /// <param name="prim">기본 도형</param>
        /// <returns></returns>
        public override Primitive GetInsulationPrimitive(string key, Primitive prim, IDrawingSurface drawingSurface)
        {
            // Only circular branch joints get custom offsets; every other joint uses the base
            // outline.
            if (!IsCircleBranch()) {
                return base.GetInsulationPrimitive(key, prim,drawingSurface);
            }

            ChainedItem branch1 = base.get_ChainedItem(1);
            ChainedItem branch2 = base.get_ChainedItem(2);
            ChainedItem main = base.get_ChainedItem(3);
            
            // Every key below moves points by this thickness along a unit perpendicular, found as
            // the cross product of a connector direction with the joint normal.
            double d = this.InsulationThickness;
            if (key == "line1") {
                ValleLia.Primitives.Line line = (ValleLia.Primitives.Line)prim;
                Point p2 = Point.Cross(branch2.Vector, Normal);
                Point v = p2.UnitVector();
                line.Shape.S += v * d;
                line.Shape.E += v * d;
                // The line and both polylines get the same pen pattern and width; the paint area
                // keeps its own.
                line.PenPattern = 4;
                line.PenWidth = 1;
                // GC.KeepAlive keeps this object reachable until the offset primitive has been
                // built and is returned.
                GC.KeepAlive(this);
                return line;
            }
            if (key == "polyline2") {
                Polyline polyline = (Polyline)prim;
                Point vector1 = Point.Cross(branch2.Vector, Normal).UnitVector();
                Point v = Point.Cross(main.Vector, Normal).UnitVector();
                // The end points move to opposite sides: point 0 against branch 2's perpendicular,
                // point 2 along main's. The corner is first pushed by d along both connector
                // directions as a fallback.
                polyline.Points[0] -= vector1 * d;
                polyline.Points[1] += (branch2.Vector * d + main.Vector * d);
                polyline.Points[2] += (v * d);
                ValleLia.Math.Line line = default(ValleLia.Math.Line);
                // The corner is reset to where the two offset edges cross, taking the middle of
                // the returned line. If the edges do not cross, the fallback corner stays.
                if (ValleLia.Math.Line.GetCrossPoint(polyline.Points[0], polyline.Points[0] + branch2.Vector, polyline.Points[2], polyline.Points[2] + main.Vector, ref line)) {
                    polyline.Points[1] = line.Middle;
                }
                polyline.PenPattern = 4;
                polyline.PenWidth = 1;
                GC.KeepAlive(this);
                return polyline;
            }
            // Mirrors the polyline2 case for the corner between main and branch 1, with main at
            // point 0 and branch 1 at point 2.
            if (key == "polyline3") {
                Polyline polyline = (Polyline)prim;
                Point vector1 = Point.Cross(branch1.Vector, Normal).UnitVector();
                Point vector2 = Point.Cross(main.Vector, Normal).UnitVector();
                polyline.Points[0] -= vector2 * d;
                polyline.Points[1] += (main.Vector * d + branch1.Vector * d);
                polyline.Points[2] += (vector1 * d);

                ValleLia.Math.Line line = default(ValleLia.Math.Line);

                if (ValleLia.Math.Line.GetCrossPoint(polyline.Points[0], polyline.Points[0] + main.Vector, polyline.Points[2], polyline.Points[2] + branch1.Vector, ref line)) {
                    polyline.Points[1] = line.Middle;
                }

                polyline.PenPattern = 4;
                polyline.PenWidth = 1;
                GC.KeepAlive(this);
                return polyline;
            }
            // The paint area uses eight points. The pairs 0/1, 2/3 and 5/6 are spread apart by d
            // on each side for branch 1, branch 2 and main. Corners 4 and 7 are refitted the same
            // way as the polyline corners.
            if (key == "paintarea") {
                PaintArea pa = (PaintArea)prim;
                Point v3 = Point.Cross(branch1.Vector, Normal).UnitVector();
                Point v1 = Point.Cross(branch2.Vector, Normal).UnitVector();
                Point v2 = Point.Cross(main.Vector, Normal).UnitVector();

                pa.Points[0] += v3 * d;
                pa.Points[1] -= v3 * d;

                pa.Points[2] += v1 * d;
                pa.Points[3] -= v1 * d;

                pa.Points[5] += v2 * d;
                pa.Points[6] -= v2 * d;

                pa.Points[4] += (branch2.Vector * d + main.Vector * d);
                pa.Points[7] += (main.Vector * d + branch1.Vector * d);

                ValleLia.Math.Line line = default(ValleLia.Math.Line);
                if (ValleLia.Math.Line.GetCrossPoint(pa.Points[3], pa.Points[3] + branch2.Vector, pa.Points[5], pa.Points[5] + main.Vector, ref line)) {
                    pa.Points[4] = line.Middle;
                }
                if (ValleLia.Math.Line.GetCrossPoint(pa.Points[0], pa.Points[0] + branch1.Vector, pa.Points[6], pa.Points[6] + main.Vector, ref line)) {
                    pa.Points[7] = line.Middle;
                }
                GC.KeepAlive(this);
                return pa;
            }
            return base.GetInsulationPrimitive(key, prim, drawingSurface);
        }

        /// <summary>
        /// 8010000품번을 8012000품번으로 변환
        /// <para>변환조건: 덕트 폭이 다르고 단면곡률이 0이 아닌 경우</para>
        /// </summary>
        public void ConvertElbow08010000()
        {
            // Acts only when both connectors exist, their widths differ and slot 1 (the curvature
            // read here) is nonzero; otherwise nothing changes.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
                double w1 = get_DuctW(1);
                double w2 = get_DuctW(2);
                if (w1 != w2) {//폭이 다르면
                    double curvature = (double)get_Data((short)1);
                    if (curvature != 0) {
                        // The connectors are captured before any parameter is set, so they can be
                        // compared with the ones re-read afterwards.
                        ChainedItem item1 = this.GetChainedItem(1);
                        ChainedItem item2 = this.GetChainedItem(2);
                        // Absolute turning angle between the two connector directions, measured
                        // about the alignment normal.
                        double ang = System.Math.Abs(Math.Plane.GetRotateAngle(PartsAlignmentInfo.Normal, get_ChainedItem(1).Vector, get_ChainedItem(2).Vector));
                        double edge1 = (double)get_Data((short)3);
                        double length1 = 0d;
                        double length2 = 0d;
                        // Slots 7 and 8 are read only if the data list is long enough, otherwise
                        // 0. They are subtracted from the connector lengths below.
                        if (data.Count > 7) {
                            length1 = (double)data[7];
                        }
                        if (data.Count > 8) {
                            length2 = (double)data[8];
                        }
                        Point normal = Normal;
                        double len2 = get_ChainedItem(2).Length - length2;
                        double len1 = get_ChainedItem(1).Length - length1;
                        Point v2 = get_ChainedItem(2).Vector;
                        Point p2 = get_ChainedItem(2).Point;
                        Point v1 = get_ChainedItem(1).Vector;
                        double d4 = 0d;
                        double d3 = 0d;
                        OffSetCrossPointToSideLen(get_ChainedItem(1).Point, v1, p2, v2, normal, true, get_DuctW(1), get_DuctW(2), len1, len2, ref d4, ref d3);
                        // The smaller of the two side lengths filled in by
                        // OffSetCrossPointToSideLen limits the inner radius.
                        double dist = System.Math.Min(d4, d3);
                        // Radius = side length / tan(angle / 2), e.g. 100 at 90 degrees gives 100,
                        // and 100 at 60 degrees gives about 173.2.
                        double v = dist / System.Math.Tan(Angle.ToRadian(ang * 0.5));
                        base.SetParameter("CurveRadiusOfInsideAdjust", v.ToString());
                        // The outer radius is replaced by slot 3 only when slot 3 is nonzero and
                        // the current outer radius is larger than it.
                        if (GetElbowCurveRadiusOfOutside(false) > edge1 && edge1 != 0)//설정값이 있을 경우
                        {
                            double d1 = edge1;
                            base.SetParameter("CurveRadiusOfOutside", d1.ToString());
                        }
                        ChainedItem item2_1 = this.GetChainedItem(1);
                        ChainedItem item2_2 = this.GetChainedItem(2);
                        if (item1 != null && item2_1 != null) {
                            // If setting parameters moved a connector, the edge length becomes the
                            // distance moved plus the old edge length, e.g. 50 + 20 = 70.
                            if (!item1.Point.IsNear(item2_1.Point)) {
                                double edgeLen1 = data.Count > 7 ? (double)data[7] : 0d;
                                double d = item1.Point.Distance(item2_1.Point) + edgeLen1;
                                base.SetParameter("EdgeLength1", d.ToString());//다른 위치일 때만 기존 치수 입력후 설정
                            }
                        }
                        if (item2 != null && item2_2 != null) {
                            if (!item2.Point.IsNear(item2_2.Point)) {
                                double edgeLen2 = data.Count > 8 ? (double)data[8] : 0d;
                                double d = item2.Point.Distance(item2_2.Point) + edgeLen2;
                                base.SetParameter("EdgeLength2", d.ToString());//다른 위치일 때만 기존 치수 입력후 설정
                            }
                        }
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        public void DownConvertElbowTo2022()
        {
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null) {
                double w1 = get_DuctW(1);
                double w2 = get_DuctW(2);
                if (w1 != w2) {//폭이 다르면
                    double curvature = (double)get_Data((short)1);
                    if (curvature != 0) {
                        ChainedItem item1 = this.GetChainedItem(1);
                        ChainedItem item2 = this.GetChainedItem(2);
                        // Sets the curvature adjustment to zero, then applies the same edge length
                        // correction for any connector that moved.
                        base.SetParameter("CurvatureAdjust", "0");
                        ChainedItem item2_1 = this.GetChainedItem(1);
                        ChainedItem item2_2 = this.GetChainedItem(2);
                        if (item1 != null && item2_1 != null) {
                            if (!item1.Point.IsNear(item2_1.Point)) {
                                double edgeLen1 = (double)data[7];
                                double d = item1.Point.Distance(item2_1.Point) + edgeLen1;
                                base.SetParameter("EdgeLength1", d.ToString());//다른 위치일 때만 기존 치수 입력후 설정
                            }
                        }
                        if (item2 != null && item2_2 != null) {
                            if (!item2.Point.IsNear(item2_2.Point)) {
                                double edgeLen2 = (double)data[8];
                                double d = item2.Point.Distance(item2_2.Point) + edgeLen2;
                                base.SetParameter("EdgeLength2", d.ToString());//다른 위치일 때만 기존 치수 입력후 설정
                            }
                        }
                        GC.KeepAlive(this);
                    }
                }
            }
        }

        public void DownConvertEdgeWovenWireTo2023()
        {
            // Only edge woven wire joints get their static pressure type property reset.
            if (this.IsEdgeWovenWire())
            {
                this.ResetPropertyValue("StaticPressureEdgeWovenWireType");
            }
        }
        #endregion

        #region 공용 함수 (static)

        /// <summary>
        /// Finds length limits for a circular branch from diameters d1 and d2 and an angle in
        /// degrees, rounding up to `digit`. At 90 degrees with d1 = 200 and d2 = 100, minL1 = 50,
        /// minL2 = 100, minLength = 50 + l1 and maxL1 = length - 50. minLength - l1 and length -
        /// maxL1 use the same rounded term.
        /// </summary>
        public static void GetLimitValueCircleBranch(double d1, double d2, double length, double l1, double l2, double angle, ref double minL1, ref double minL2, ref double minLength, ref double maxL1, int digit) {
            minL1 = Math.Calc.RoundUp(d2 / (System.Math.Sin(Angle.ToRadian(angle)) * 2), digit);
            double div = d1 * 0.5 / System.Math.Sin(Angle.ToRadian(angle));
            minL2 = Math.Calc.RoundUp(d2 * 0.5 / System.Math.Tan(Angle.ToRadian(angle)) + div, digit);
            double offset = d1 / (System.Math.Tan(Angle.ToRadian(angle)) * 2);
            minLength = Math.Calc.RoundUp(d2 / (System.Math.Sin(Angle.ToRadian(angle)) * 2) + offset, digit) + l1;
            double offset0 = d1 / (System.Math.Tan(Angle.ToRadian(angle)) * 2);
            maxL1 = length - Math.Calc.RoundUp(d2 / (System.Math.Sin(Angle.ToRadian(angle)) * 2) + offset0, digit);
        }

        /// <summary>
        /// 덕트의 중심 라인 Angle과 교차 길이를 구함
        /// </summary>
        /// <param name="angle">각도</param>
        /// <param name="centerLength">중심 교차점에서의 길이</param>
        /// <param name="normal">법선 벡터</param>
        /// <param name="isDividScurve">지정된 덕트의 사이의 가운데에서 나누어 Angle과 교차 길이를 구함</param>
        /// <returns></returns>
        public bool GetScurveAngleAndCenterLength(ref double angle, ref double centerLength, ref Point normal, bool isDividScurve)
        {
            // The offset from connector 2 to connector 1 loses its part along connector 1's
            // direction, is made a unit vector and is negated. Its cross product with that
            // direction gives the S-curve plane normal, which is returned through `normal`.
            Point v = get_ChainedItem(1).Vector;
            Point vh, vr;
            Point a = get_ChainedItem(1).Point - get_ChainedItem(2).Point;
            vh = v * a.ComponentsOfVector(v);
            a -= vh;
            a = -a.UnitVector();
            Point norm, zaxis;
            norm = Point.Cross(a, v);
            normal = norm;
            // Both connector points are first pulled back along their own directions by their
            // flange reduction, then mapped into the plane frame.
            Matrix mt_ = Matrix.ToPlane(normal, v);
            Matrix matrix = Matrix.FromPlane(normal, v);
            double degreeOfReductionBottom1 = 0d, bottomSizeA1 = 0d, bottomSizeB1 = 0d;
            double degreeOfReductionBottom2 = 0d, bottomSizeA2 = 0d, bottomSizeB2 = 0d;
            this.GetFlangeSize(get_ChainedItem(1), ref degreeOfReductionBottom1, ref bottomSizeA1, ref bottomSizeB1);
            this.GetFlangeSize(get_ChainedItem(2), ref degreeOfReductionBottom2, ref bottomSizeA2, ref bottomSizeB2);
            vr = get_ChainedItem(1).Vector * degreeOfReductionBottom1;
            Point a1 = (get_ChainedItem(1).Point - vr) * mt_;
            Point vr2 = get_ChainedItem(2).Vector * degreeOfReductionBottom2;
            Point a2 = (get_ChainedItem(2).Point - vr2) * mt_;
            new Primitives.Primitives();
            // Slot 0 holds the total length. If it is near zero, slot 6 is used instead when
            // present.
            double s = (double)Data[0];
            if (Math.Calc.IsNearZero(s)) {
                if (Data.Count > 6) {
                    s = (double)Data[6];
                }
            }
            double curvature = (double)Data[1];
            double ab = (double)Data[3];
            double aa = (double)Data[4];
            // Straight length left after subtracting slots 3 and 4 at the two ends.
            double len = s - ab - aa;
            double width1 = get_ChainedItem(1).Size.Value1;
            double width2 = get_ChainedItem(2).Size.Value1;
            // In divided mode, a connector whose Y vector is parallel to the normal contributes
            // its Value2 as width.
            if (isDividScurve) {
                zaxis = get_ChainedItem(1).YVector;
                if (normal.IsParallel(zaxis)) {
                    width1 = get_ChainedItem(1).Size.Value2;
                }
                zaxis = get_ChainedItem(2).YVector;
                if (normal.IsParallel(zaxis)) {
                    width2 = get_ChainedItem(2).Size.Value2;
                }
            }
            double maxWidth = System.Math.Max(width1, width2);
            zaxis = Point.YVector;
            Point zaxis2 = a2 - a1;
            // dist is the absolute Y offset between the two reduced points in the plane frame.
            double pos = zaxis2.ComponentsOfVector(zaxis);
            double dist = System.Math.Abs(pos);
            double b1 = len * 2;
            double a0 = -dist;
            // When flag slot 2 is set, curvature is derived from len and dist: ((len²/dist + dist)
            // / (2 * maxWidth)) * 0.5 - 0.001. For example, len 400, dist 200 and width 300 give
            // about 0.8323.
            if (((bool)Data[2])) {
                curvature = -((b1 * b1 / (a0 * 4) - dist) / (maxWidth + maxWidth)) * 0.5 - 0.001;
            }
            // The code solves coefA·t² + b1·t + a0 = 0, with t = tan(angle/2). A near-zero coefA,
            // a non-positive discriminant or a zero offset returns false and leaves the outputs
            // unchanged.
            double coefA = (dist - (maxWidth + maxWidth) * (curvature * 2));
            if (Math.Calc.IsNearZero(coefA)) {
                GC.KeepAlive(this);
                return false;
            }
            else {
                double temp = b1 * b1 - coefA * 4 * a0;
                if (!Math.Calc.IsNearZero(coefA) && !(temp <= 0) && !Math.Calc.IsNearZero(a0)) {
                    // Takes the root with the plus sign. With dist 200, len 400 and curvature 0,
                    // this gives t ≈ 0.236 and angle ≈ 26.57 degrees.
                    double t = (System.Math.Sqrt(temp) - b1) / (coefA * 2);
                    double v1 = System.Math.Atan(t) * 2;
                    angle = v1;
                    if (Math.Calc.IsNearZero(System.Math.Sin(v1))) {
                        GC.KeepAlive(this);
                        return false;
                    }
                    // Centre length is the diagonal dist / sin(angle) less tan(angle/2) * 2 *
                    // maxWidth * curvature. The example above gives about 447.2, and the angle is
                    // then converted to degrees.
                    double len1 = dist / System.Math.Sin(angle);
                    double v2 = maxWidth * curvature;
                    centerLength = len1 - System.Math.Tan(angle * 0.5) * (v2 + v2);
                    angle = Angle.ToDegree(angle);

                    GC.KeepAlive(this);
                    return true;
                }
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// 덕트의 중심 라인 Angle과 교차 길이를 구함
        /// </summary>
        /// <param name="angle">각도</param>
        /// <param name="centerLength">중심 교차점에서의 길이</param>
        /// <returns></returns>
        public bool GetScurveAngleAndCenterLength(ref double angle, ref double centerLength)
        {
            // Runs in undivided mode and discards the computed normal.
            Point normal = default(Point);
            return GetScurveAngleAndCenterLength(ref angle, ref centerLength, ref normal, false);
        }

        /// <summary>
        /// 단면곡률반경에서 내부곡면 단면곡률반경을 구하여 반환
        /// </summary>
        /// <param name="keyWidth"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static double GetElbowCurveToInsIdeRadius(double keyWidth, double curve)
        {
            // Inner radius = width * curvature - width / 2, e.g. width 400 and curvature 1.0 give
            // 200.
            return keyWidth * curve - keyWidth * 0.5;
        }

        /// <summary>
        /// 단면곡률반경에서 내부곡면 단면곡률반경을 구하여 반환
        /// </summary>
        /// <param name="size1">단면 길이1</param>
        /// <param name="size2">단면 길이2</param>
        /// <param name="curve">단면곡률</param>
        /// <returns></returns>
        public double GetElbowCurveToInsIdeRadius(double size1, double size2, double curve)
        {
            // The larger of the two section sizes serves as the key width.
            double d = System.Math.Max(size1, size2);
            double v = GetElbowCurveToInsIdeRadius(d, curve);
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// 단면곡률반경에서 외부곡면 단면곡률반경을 구하여 반환
        /// </summary>
        /// <param name="size1">단면 길이1</param>
        /// <param name="size2">단면 길이2</param>
        /// <param name="curve">단면곡률</param>
        /// <returns></returns>
        public double GetElbowCurveToOutsIdeRadius(double size1, double size2, double curve)
        {
            // Outer radius = inner radius + smaller size, e.g. sizes 400 and 300 with curvature
            // 1.0 give 200 + 300 = 500.
            double d = System.Math.Min(size1, size2);
            GC.KeepAlive(this);
            return GetElbowCurveToInsIdeRadius(size1, size2, curve) + d;
        }

        /// <summary>
        /// 내부곡면 단면곡률 반경으로 단면곡률을 구하여 반환
        /// </summary>
        /// <param name="keyWidth">덕트의 긴 폭</param>
        /// <param name="insideRadius">내부곡면 단면곡률 반경</param>
        /// <returns></returns>
        public static double GetElbowInsIdeRadiusToCurve(double keyWidth, double insIdeRadius)
        {
            // Inverse of the inner radius formula, e.g. (400 * 0.5 + 200) / 400 = 1.0.
            return (keyWidth * 0.5 + insIdeRadius) / keyWidth;
        }

        /// <summary>
        /// 내부곡면 단면곡률 반경으로 단면곡률을 구하여 반환
        /// </summary>
        /// <param name="size1">단면 길이1</param>
        /// <param name="size2">단면 길이2</param>
        /// <param name="insideRadius">내부곡면 단면곡률 반경</param>
        /// <returns></returns>
        public double GetElbowInsIdeRadiusToCurve(double size1, double size2, double insIdeRadius)
        {
            double d = System.Math.Max(size1, size2);
            double v = GetElbowInsIdeRadiusToCurve(d, insIdeRadius);
            GC.KeepAlive(this);
            return v;
        }

        /// <summary>
        /// 외부곡면 단면곡률 반경으로 단면곡률을 구하여 반환
        /// </summary>
        /// <param name="size1">단면 길이1</param>
        /// <param name="size2">단면 길이2</param>
        /// <param name="outsideRadius">외부곡면 단면곡률 반경</param>
        /// <returns></returns>
        public double GetElbowOutsIdeRadiusToCurve(double size1, double size2, double outsIdeRadius)
        {
            // Removing the smaller size turns the outer radius back into the inner radius, e.g.
            // 500 - 300 = 200, which gives curvature 1.0.
            double v = System.Math.Min(size1, size2);
            GC.KeepAlive(this);
            return GetElbowInsIdeRadiusToCurve(size1, size2, outsIdeRadius - v);
        }

        /// <summary>
        /// 기준 접선 길이로 단면곡률반경반경을 구하여 반환
        /// </summary>
        /// <param name="contactLength">기준 접선 길이</param>
        /// <returns></returns>
        public double GetElbowRadiusByContactLength(double contactLength)
        {
            // Radius = contact length / tan(ElbowAngle / 2) when both connectors exist, e.g. 100
            // at 90 degrees gives 100; otherwise 0.
            if (get_ChainedItem((Int16)1) != null && get_ChainedItem((Int16)2) != null) {
                double v = contactLength / System.Math.Tan(Angle.ToRadian(ElbowAngle * 0.5));
                GC.KeepAlive(this);
                return v;
            }
            return 0;
        }
        #endregion
    }
}
