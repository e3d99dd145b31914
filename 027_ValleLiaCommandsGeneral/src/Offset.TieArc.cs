/*
 * Trims polylines and handles arcs for the offset command. TiePolyline.Trimming cuts a polyline
 * between two interpolator values, and TieArc holds an Arc so the command can use it through the
 * TieFigure members. On an arc, an interpolator is the angle from StartAngle divided by
 * SweepAngle: 0 is the start point, 1 is the end point, and values outside that range lie on the
 * arc's circle beyond its ends. SetInterpolatorOfSelectPoint, GetProjectInterpolatorXY and
 * GetCrossProjectInterpolatorXY turn points into such values, and LerpXY turns them back into
 * points. MoveOffset and Rotate change the arc in place, and Clone builds a new TieArc through
 * Copy.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 図形のオフセットを行うコマンド
    /// </summary>
    public partial class Offset : Command
    {
        /// <summary>
        /// オフセット対象のポリラインを保持するクラス
        /// </summary>
        public partial class TiePolyline : TieFigure
        {
            /// <summary>
            /// 始点と終点の指定により、オフセットを行うためのクラスを作成する
            /// </summary>
            /// <param name="inpTrimStart">始点オフセット補間点</param>
            /// <param name="inpTrimEnd">終点オフセット補間点</param>
            /// <param name="isReverse">反転しているか</param>
            /// <returns>オフセットを行うためのクラス</returns>
            public override TieFigure Trimming(double inpTrimStart, double inpTrimEnd, bool isReverse)
            {
                //角取り計算用配列生成
                double[] interpolaterArray = points.GetInterpolaterArrayXY(closed);
                // The vertex interpolator values are copied into a list so they can be sorted,
                // reversed and shortened.
                List<double> ial = new List<double>();
                ial.AddRange(interpolaterArray);
                //配列を昇順に並べる
                ial.Sort();

                // In reverse the list runs from high to low. For a closed polyline the first
                // entry, now the highest, is dropped, and a start of 0 becomes 1, so a trim that
                // starts at the shared start and end point walks down from 1 instead of ending at
                // once.
                if (isReverse) {
                    ial.Reverse();

                    //始点と終点が同じ場合、囲んでいるほうのみを残すジレンマを回避するため、終点が両端の配列になるように補正
                    if (closed)
                        ial.RemoveAt(0);
                    if (closed && inpTrimStart == 0)
                        inpTrimStart = 1;
                }

                // trimStart becomes the index of the first value strictly past inpTrimStart in the
                // travel direction, and stays 0 if no value is past it. For example, with values
                // 0, 0.5 and 1 and a forward start of 0.2, trimStart is 1.
                int trimStart = 0;
                for (int i = 0; i < ial.Count; i++) {
                    if ((isReverse && inpTrimStart > ial[i]) ||
                        (!isReverse && inpTrimStart < ial[i])) {
                        trimStart = i;
                        break;
                    }
                }

                // This is the end index used when no value reaches the end. A closed figure gets
                // the start index, which later copies the whole loop. An open figure gets the
                // point count, which copies every remaining vertex.
                int trimEnd = closed ? trimStart : points.Count;

                //終点が始点を上回るまで角取り点配列の値を増加させる
                double dEnd = inpTrimEnd;
                // When the end lies behind the start in the travel direction, dEnd is moved by one
                // full parameter turn so the search can cross the seam of a closed figure. For
                // example, a forward start of 0.8 and an end of 0.3 give dEnd 1.3.
                if (!isReverse) {
                    if (inpTrimEnd < inpTrimStart)
                        dEnd = inpTrimEnd + 1;
                }
                else {
                    if (inpTrimEnd > inpTrimStart)
                        dEnd = inpTrimEnd - 1;
                }

                //終点となる補間点まで進める
                if (0 < ial.Count) {
                    // Walks the values from trimStart onward. j starts at -trimStart, so j + i + 1
                    // counts the values already looked at, and the loop stops after ial.Count of
                    // them. Past the end of the list, a closed figure wraps to the front with each
                    // value shifted by one, while an open figure stops.
                    for (int i = trimStart, j = -trimStart; ; i++) {
                        int iArray = i;
                        double d;
                        if (i < ial.Count)
                            d = ial[i];
                        else if (closed) {
                            iArray = i - ial.Count;
                            if (isReverse)
                                d = ial[iArray] - 1;
                            else
                                d = ial[iArray] + 1;
                        } else
                            break;

                        // The first value that reaches or passes dEnd sets trimEnd to its
                        // (possibly wrapped) list index. Tracing a forward trim from 0.2 to 0.8
                        // over 0, 0.5 and 1: i=1 gives 0.5, which is below 0.8, then i=2 gives 1,
                        // so trimEnd is 2.
                        if (isReverse) {
                            if (dEnd >= d) {
                                trimEnd = iArray;
                                break;
                            }
                        }
                        else {
                            if (dEnd <= d) {
                                trimEnd = iArray;
                                break;
                            }
                        }

                        if (j + i + 1 >= ial.Count)
                            break;
                    }
                }

                // The result begins with the point at inpTrimStart, which may lie between
                // vertices.
                Point sPoint = LerpXY(inpTrimStart);
                PointArray pd = new PointArray();
                pd.Add(sPoint);

                //線を描画
                if (closed || trimStart != trimEnd) {
                    PointArray psa = points.Clone();
                    if (isReverse)
                        psa.Reverse();

                    if (trimEnd > trimStart) {
                        for (int i = trimStart; i < trimEnd; i++)
                            pd.Add(psa[i]);
                    } else {
                        // When trimEnd is not past trimStart, the copy wraps: it runs from
                        // trimStart to the last point, then from index 0 up to trimEnd. With equal
                        // indices on a closed figure, every point is copied.
                        for (int i = trimStart; i < psa.Count; i++)
                            pd.Add(psa[i]);
                        for (int i = 0; i < trimEnd; i++)
                            pd.Add(psa[i]);
                    }
                }

                Point ePoint = LerpXY(inpTrimEnd);
                pd.Add(ePoint);

                // A start outside 0 to 1 (below 0 going forward, above 1 in reverse) lies before
                // the first vertex, so the vertex just after the start point, at index 1, is
                // removed.
                if ((!isReverse && inpTrimStart < 0) ||
                    (isReverse && inpTrimStart > 1)) {
                    if (pd.Count >= 2)
                        pd.RemoveAt(1);
                }

                // Likewise, an end beyond the figure removes the vertex just before the end point.
                if ((!isReverse && inpTrimEnd > 1) ||
                    (isReverse && inpTrimEnd < 0)) {
                    if (pd.Count >= 2)
                        pd.RemoveAt(pd.Count - 2);
                }

                // The result is always an open TiePolyline of the same entity type. Nearby points
                // are thinned with RemoveNearPointXY, and Extension is carried over.
                TiePolyline tp = new TiePolyline(entityType, pd, false);
                tp.points.RemoveNearPointXY(true);
                tp.Extension = Extension;
                return tp;
            }
        }

        /// <summary>
        /// オフセット対象の円弧を保持するクラス
        /// </summary>
        public partial class TieArc : TieFigure
        {
            /// <summary>
            /// オフセット対象の円弧
            /// </summary>
            private Arc arc;

            /// <summary>
            /// Used by Clone; arc stays unset until Copy fills it.
            /// </summary>
            public TieArc()
            {
            }

            /// <summary>
            /// entityType and closed go to the TieFigure base.
            /// </summary>
            public TieArc(Type entityType, Arc arc, bool closed)
                : base(entityType, closed)
            {
                this.arc = arc;
            }

            /// <summary>
            /// オフセット対象の円弧
            /// </summary>
            public Arc Arc
            {
                get
                {
                    return arc;
                }
            }

            /// <summary>
            /// 始点
            /// </summary>
            public override Point StartPoint
            {
                get
                {
                    // GC.KeepAlive keeps this instance reachable until the arc's S has been read.
                    Point sPt = arc.S;
                    GC.KeepAlive(this);
                    return sPt;
                }
            }

            /// <summary>
            /// 終点
            /// </summary>
            public override Point EndPoint
            {
                get
                {
                    Point ePt = arc.E;
                    GC.KeepAlive(this);
                    return ePt;
                }
            }

            /// <summary>
            /// オフセット対象の円弧に対して与えられた補間点から法線ベクトルを計算する
            /// </summary>
            /// <param name="inp">補間点</param>
            /// <returns>補間点の法線ベクトル</returns>
            public override Point this[double inp] {
                get {
                    // Takes the vector from the center to the point at inp, applies Vertical to
                    // it, and flips the result with Reverse unless reversed is set, so the sign
                    // follows the arc's orientation.
                    Point d = LerpXY(inp) - arc.Center;
                    Point v = d.Vertical();
                    if (!reversed)
                        v.Reverse();
                    GC.KeepAlive(this);
                    return v;
                }
            }

            /// <summary>
            /// 与えられた点を補間値に変換する
            /// </summary>
            /// <param name="selectPoint">変換対象の点</param>
            /// <param name="viewport">ビューポート</param>
            public override void SetInterpolatorOfSelectPoint(Point selectPoint, Viewport viewport)
            {
                Point sp = selectPoint;
                var useArc = arc;
                bool isXY;
                // With a viewport, the working arc's center, normal, vector and radius are moved
                // to paper space, with the radius scaled by TransformScale, and the selected point
                // is moved the same way.
                if (viewport != null) {
                    var center = viewport.PointToPaper(useArc.Center);
                    useArc.Center = center;
                    var normal = viewport.VectorToPaper(useArc.Normal);
                    useArc.Normal = normal;
                    var vector = viewport.VectorToPaper(useArc.Vector);
                    useArc.Vector = vector;
                    var r = useArc.Radius;
                    useArc.Radius = viewport.TransformScale * r;

                    sp = viewport.PointToPaper(selectPoint);
                    // The arc counts as flat either when its normal is near the XY direction or,
                    // without point revision on paper, when the absolute Valvavan of its normal
                    // and the base plane normal is near 1.
                    if (viewport.PointReviseOnPaper)
                        isXY = useArc.Normal.IsNearXY();
                    else {
                        var vNormal = viewport.BasePlaneNormalOnPaper;
                        isXY = Calc.IsNearValue(System.Math.Abs(Point.Valvavan(useArc.Normal, vNormal)), 1.0);
                    }
                    var zVector = Point.ZVector;
                    // The paper point is projected along the Z vector onto the arc's plane before
                    // its angle is measured.
                    sp = Plane.Project(useArc.Center, useArc.Normal, sp, zVector);
                }
                else {
                    isXY = useArc.Normal.IsNearXY();
                }

                if (isXY) {
                    double angle = Angle.Revise360(useArc.GetAngle(sp));
                    // Inside the angle range, the value is the angle past StartAngle over
                    // SweepAngle, with near 0 or near 360 snapped to 0. For example, start 30,
                    // sweep 90 and a point at 75 degrees give 0.5. Outside the range, the nearer
                    // end decides: 0.01 near the start and 0.99 near the end.
                    if (arc.IsInAngleRange(angle)) {
                        double d = Angle.Revise360(angle - useArc.StartAngle);
                        if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1))
                            d = 0;
                        inpSelectPoint = d / useArc.SweepAngle;
                    } else if (useArc.S.DistanceXY(sp) < useArc.E.DistanceXY(sp))
                        inpSelectPoint = 0.01;
                    else
                        inpSelectPoint = 0.99;
                } else {
                    // A non-flat arc is divided into a polyline, and the polyline's own selection
                    // logic supplies the value.
                    TiePolyline tp = new TiePolyline(entityType, useArc.Divide(), closed);
                    tp.SetInterpolatorOfSelectPoint(sp, null);
                    inpSelectPoint = tp.inpSelectPoint;
                }
                GC.KeepAlive(this);
            }

            /// <summary>
            /// 設定された点からもっとも近い補間値を算出する
            /// </summary>
            /// <param name="point">設定点</param>
            /// <param name="isTrimmed">トリミングされているか</param>
            /// <returns>設定された点からもっとも近い補間値</returns>
            public override double GetProjectInterpolatorXY(Point point, bool isTrimmed)
            {
                // aa is the point's angle minus the raw StartAngle. For example, start 350 and a
                // point at 10 degrees give -340, which Revise360 later turns into 20, so a sweep
                // of 20 gives 1.
                double ia = arc.StartAngle;
                double aa = Angle.Revise360(arc.GetAngle(point)) - ia;

                // For a trimmed figure, a point behind the start and outside the range keeps a
                // negative value. For example, start 350, sweep 20 and a point at 300 give -50 /
                // 20 = -2.5.
                if (isTrimmed && aa < -0.001 && !arc.IsInAngleRange(Angle.Revise360(arc.GetAngle(point))))
                    return aa / arc.SweepAngle;

                double a = Angle.Revise360(aa);
                // Angles within 0.1 degree of 0 or 360 count as the start, so the start point
                // yields 0 rather than about 360 / sweep.
                if (Calc.IsNearZero(a, 0.1) || Calc.IsNearValue(a, 360.0, 0.1))
                    a = 0;
                double inp = a / arc.SweepAngle;

                GC.KeepAlive(this);
                return inp;
            }

            /// <summary>
            /// 与えられた補間点から線上の点を算出する
            /// </summary>
            /// <param name="interpolator">補間点</param>
            /// <returns>与えられた補間点の線上の点</returns>
            public override Point LerpXY(double interpolator)
            {
                // Maps the value linearly onto the sweep: start 30, sweep 90 and 0.5 give the
                // point at 75 degrees, while values outside 0 to 1 give points on the circle
                // beyond the ends.
                Point p = arc.GetPointInCircumference(arc.SweepAngle * interpolator + arc.StartAngle);
                GC.KeepAlive(this);
                return p;
            }

            /// <summary>
            /// 左右のどちらへ与えられた半径だけオフセットするかを行う
            /// </summary>
            /// <param name="right">true：右回り、false：左回り</param>
            /// <param name="interval">オフセット量</param>
            public override void MoveOffset(bool right, double interval)
            {
                // The radius grows when reversed differs from right and shrinks otherwise. For
                // example, radius 10 and interval 2 give 12 or 8.
                if (reversed != right)
                    arc.Radius += interval;
                else
                    arc.Radius -= interval;
            }

            /// <summary>
            /// 図形のXY座標面での回転
            /// </summary>
            /// <param name="mat">回転行列</param>
            public override void Rotate(Matrix mat)
            {
                arc *= mat;
                // After the transform, a normal with negative Z marks the arc as reversed, which
                // flips the side used by MoveOffset and the indexer.
                reversed = arc.Normal.Z < 0 ? true : false;
            }

            /// <summary>
            /// 同クラスの別インスタンスがもつフィールドデータをコピーする
            /// </summary>
            /// <param name="source">別インスタンス</param>
            public override void Copy(TieFigure source)
            {
                // The base fields are copied first; arc is taken only when source is a TieArc and
                // is left as it was otherwise.
                base.Copy(source);
                TieArc src = source as TieArc;
                if (src != null)
                    arc = src.arc;
            }

            /// <summary>
            /// 同クラスのコピーインスタンスを返却する
            /// </summary>
            /// <returns>同クラスのコピーインスタンス</returns>
            public override TieFigure Clone()
            {
                // Builds an empty TieArc and fills it through Copy.
                TieArc clone = new TieArc();
                clone.Copy(this);
                return clone;
            }

            /// <summary>
            /// 与えられた図形クラスとの交点の内分比と延長交点の内分比を返却する
            /// </summary>
            /// <param name="figure">交点対象の図形クラス</param>
            /// <param name="inpOnList">交点の内分量の格納用リスト</param>
            /// <param name="inpExList">延長交点の内分量の格納用リスト</param>
            /// <param name="isNearParallelS">始点とほぼ平行かどうかを判定するフラグ</param>
            /// <param name="isNearParallelE">終点とほぼ平行かどうかを判定するフラグ</param>
            /// <param name="viewport">ビューポート</param>
            /// <param name="isExtensionEnd">延長交点を求める際に端点に限定するかのフラグ</param>
            public override void GetCrossProjectInterpolatorXY(
                TieFigure figure, List<double> inpOnList, List<double> inpExList,
                ref bool isNearParallelS, ref bool isNearParallelE,
                Viewport viewport, bool isExtensionEnd)
            {
                // The dispatch compares exact types, so only TiePolyline, TieArc and TieEllipseArc
                // are handled, and any other figure adds nothing to either list.
                if (figure.GetType() == typeof(TiePolyline)) {
                    TiePolyline pl = (TiePolyline)figure;

                    // An open polyline has one segment fewer than it has points; a closed one also
                    // gets the segment from the last point back to the first.
                    int count = pl.Points.Count;
                    if (!pl.closed)
                        count--;
                    for (int i = 0; i < count; i++) {
                        //末端の場合、始点を終了点とする
                        int ti_e;
                        if (i == pl.Points.Count - 1)
                            ti_e = 0;
                        else
                            ti_e = i + 1;

                        Point p1 = pl.Points[ti_e];
                        Point p0 = pl.Points[i];

                        // Collects the crossings of the arc with this segment, plus any segment
                        // end that coincides with the arc's start or end.
                        PointArray pa = arc.GetCrossPointXY(p0, p1);
                        if (pl.Points[i].IsNearXY(arc.S) || pl.Points[i].IsNearXY(arc.E))
                            pa.Add(pl.Points[i]);
                        if (pl.Points[ti_e].IsNearXY(arc.S) || pl.Points[ti_e].IsNearXY(arc.E))
                            pa.Add(pl.Points[ti_e]);

                        for (int j = 0; j < pa.Count; j++) {
                            Point p = pa[j];
                            // A crossing counts only when its projection onto the segment falls in
                            // 0 to 1 or it sits at one of the segment's ends.
                            double itp = Line.GetProjectInterpolaterXY(pl.Points[i], pl.Points[ti_e], p);

                            //線分外にある交点は除外
                            if (!(itp >= 0.0 && itp <= 1.0) &&
                                (!pl.Points[i].IsNearXY(p) && !pl.Points[ti_e].IsNearXY(p)))
                                continue;

                            // Converts the crossing into an arc interpolator: the angle past the
                            // start, snapped to 0 within 0.1 degree of 0 or 360, divided by the
                            // sweep.
                            double val = Angle.Revise360(arc.GetAngle(p));
                            double val2 = Angle.Revise360(arc.StartAngle);
                            double d = Angle.Revise360(val - val2);

                            if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1))
                                d = 0;
                            inpOnList.Add(d / arc.SweepAngle);
                        }
                    }
                    // When this figure is open and extension is requested, the full circle is
                    // crossed with the polyline's first segment to find where extending the
                    // polyline backward meets it.
                    if (!closed && isExtensionEnd && pl.Points.Count >= 2) {
                        Line l1 = new Line(pl.Points[0], pl.Points[1]);
                        Circle c0 = new Circle();
                        c0.Center = arc.Center;
                        c0.Normal = arc.Normal;
                        c0.Vector = arc.Vector;
                        c0.Radius = arc.Radius;
                        bool isGet = false;
                        double mindis = 0;
                        double inpEx = 0;
                        foreach (Point cp in c0.GetCrossPointXY(l1.S, l1.E)) {
                            double itp = Line.GetProjectInterpolaterXY(l1.S, l1.E, cp);
                            // Keeps only crossings before the segment's first point. dis is how
                            // far behind that point a crossing lies along the segment's unit
                            // direction, and the smallest one wins.
                            if (itp < 0 && !l1.S.IsNearXY(cp)) {
                                //始点端点直線の場合始点側へ延長したときの交点の内分比を算出する
                                double dis = Point.Valvavan(l1.S - cp, l1.Vector.UnitVectorXY());
                                if (!isGet || dis < mindis) {
                                    var ia = Angle.Revise360(arc.GetAngle(cp));
                                    var sa = Angle.Revise360(arc.StartAngle);
                                    double d = Angle.Revise360(ia - sa);
                                    if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1))
                                        d = 0;
                                    inpEx = d / arc.SweepAngle;
                                    mindis = dis;
                                    isGet = true;
                                }
                            }
                        }
                        if (isGet)
                            inpExList.Add(inpEx);
                    }
                } else if (figure.GetType() == typeof(TieArc)) {
                    TieArc a1 = (TieArc)figure;

                    // Arc-to-arc crossings, plus the other arc's ends where they coincide with
                    // this arc's ends, are converted the same way.
                    PointArray sePoints = arc.GetCrossPointXY(a1.arc);
                    if (a1.arc.S.IsNearXY(arc.S) || a1.arc.S.IsNearXY(arc.E))
                        sePoints.Add(a1.arc.S);
                    if (a1.arc.E.IsNearXY(arc.S) || a1.arc.E.IsNearXY(arc.E))
                        sePoints.Add(a1.arc.E);

                    foreach (Point p in sePoints) {
                        double val = Angle.Revise360(arc.GetAngle(p));
                        double val2 = Angle.Revise360(arc.StartAngle);
                        double d = Angle.Revise360(val - val2);
                        if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1)) {
                            d = 0;
                        }
                        inpOnList.Add(d / arc.SweepAngle);
                    }
                    // For extension, the two full circles are crossed and only points outside this
                    // arc's range and away from its ends are considered.
                    if (!closed && isExtensionEnd) {
                        Circle c0 = new Circle();
                        c0.Center = arc.Center;
                        c0.Normal = arc.Normal;
                        c0.Vector = arc.Vector;
                        c0.Radius = arc.Radius;
                        Circle c1 = new Circle();
                        c1.Center = a1.arc.Center;
                        c1.Normal = a1.arc.Normal;
                        c1.Vector = a1.arc.Vector;
                        c1.Radius = a1.arc.Radius;
                        bool isGet = false;
                        double mindis = 0;
                        double inpEx = 0;
                        foreach (Point p in c0.GetCrossPointXY(c1)) {
                            double val = Angle.Revise360(arc.GetAngle(p));

                            if (arc.IsInAngleRange(val) || arc.S.IsNearXY(p) || arc.E.IsNearXY(p))
                                continue;

                            // d is the angle from this arc's end forward to the point, so the
                            // crossing reached first past the end is kept. For example, start 0,
                            // sweep 90 and a point at 120 degrees give d 30.
                            double d = Angle.Revise360(val - Angle.Revise360(arc.StartAngle + arc.SweepAngle));
                            if (!isGet || d < mindis) {
                                // The kept value is computed from angles rounded to one decimal.
                                // In the example it is 120 / 90, about 1.33, which lies beyond the
                                // end.
                                val = Angle.Revise360(Calc.Round(arc.GetAngle(p), 1));
                                double val2 = Angle.Revise360(Calc.Round(arc.StartAngle, 1));
                                double d2 = Angle.Revise360(val - val2);
                                if (Calc.IsNearZero(d2, 0.1) || Calc.IsNearValue(d2, 360.0, 0.1)) {
                                    d2 = 0;
                                }
                                inpEx = d2 / arc.SweepAngle;
                                mindis = d;
                                isGet = true;
                            }
                        }
                        if (isGet)
                            inpExList.Add(inpEx);
                    }
                } else if (figure.GetType() == typeof(TieEllipseArc)) {
                    TieEllipseArc ea = (TieEllipseArc)figure;

                    PointArray da;
                    // The ellipse arc is divided into points. With a viewport, the division is
                    // done at paper scale and the points are scaled back.
                    if (viewport != null) {
                        var ellipseArc = ea.EllipseArc;
                        ellipseArc *= viewport.TransformScale;
                        da = ellipseArc.Divide();
                        da *= 1 / viewport.TransformScale;
                    } else {
                        var ellipseArc = ea.EllipseArc;
                        da = ellipseArc.Divide();
                    }

                    // As with a polyline, the closing segment is used only when the ellipse arc is
                    // closed.
                    int count = da.Count;
                    if (!ea.closed)
                        count--;
                    for (int i = 0; i < count; i++) {
                        //末端の場合、始点を終了点とする
                        int ti_e;
                        if (i == da.Count - 1)
                            ti_e = 0;
                        else
                            ti_e = i + 1;

                        Point p1 = da[ti_e];
                        Point p0 = da[i];

                        PointArray pa = arc.GetCrossPointXY(p0, p1);
                        if (da[i].IsNearXY(arc.S) || da[i].IsNearXY(arc.E))
                            pa.Add(da[i]);
                        if (da[ti_e].IsNearXY(arc.S) || da[ti_e].IsNearXY(arc.E))
                            pa.Add(da[ti_e]);

                        for (int j = 0; j < pa.Count; j++) {
                            Point p = pa[j];
                            double itp = Line.GetProjectInterpolaterXY(da[i], da[ti_e], p);

                            //線分外にある交点は除外
                            if (!(itp >= 0.0 && itp <= 1.0) &&
                                (!da[i].IsNearXY(p) && !da[ti_e].IsNearXY(p)))
                                continue;

                            // Angles here are rounded to one decimal before the start offset is
                            // taken.
                            double val = Angle.Revise360(Calc.Round(arc.GetAngle(p), 1));
                            double val2 = Angle.Revise360(Calc.Round(arc.StartAngle, 1));
                            double d = Angle.Revise360(val - val2);
                            if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1)) {
                                d = 0;
                            }
                            inpOnList.Add(d / arc.SweepAngle);
                        }
                    }
                    // For extension, the whole ellipse rather than only the arc is divided and
                    // crossed with this arc's full circle.
                    if (!closed && isExtensionEnd) {
                        Circle c = new Circle();
                        c.Center = arc.Center;
                        c.Normal = arc.Normal;
                        c.Vector = arc.Vector;
                        c.Radius = arc.Radius;
                        Ellipse ee = new Ellipse();
                        ee.Center = ea.EllipseArc.Center;
                        ee.Normal = ea.EllipseArc.Normal;
                        ee.Vector = ea.EllipseArc.Vector;
                        ee.XRadius = ea.EllipseArc.XRadius;
                        ee.YRadius = ea.EllipseArc.YRadius;
                        PointArray pl_;
                        if (viewport != null) {
                            ee *= viewport.TransformScale;
                            pl_ = ee.Divide();
                            pl_ *= 1 / viewport.TransformScale;
                        } else
                            pl_ = ee.Divide();
                        bool isGet = false;
                        double mindis = 0;
                        double inpEx = 0;
                        // Every segment is checked, including the one from the last point back to
                        // the first.
                        for (int i = 0; i < pl_.Count; i++) {
                            int ti_e;
                            if (i == pl_.Count - 1)
                                ti_e = 0;
                            else
                                ti_e = i + 1;

                            int itmp = ti_e;
                            Point p1 = pl_[ti_e];
                            Point p0 = pl_[i];

                            foreach (Point p in c.GetCrossPointXY(p0, p1)) {
                                Point cp = pl_[itmp];
                                // Among crossings lying on their segment, the one nearest this
                                // arc's end point in XY supplies the extension value.
                                if (Line.IsOnLineXY(pl_[i], cp, p)) {
                                    double dis = arc.E.DistanceXY(p);
                                    if (!isGet || dis < mindis) {
                                        var val = Angle.Revise360(Calc.Round(arc.GetAngle(p), 1));
                                        var val2 = Angle.Revise360(Calc.Round(arc.StartAngle, 1));
                                        double d = Angle.Revise360(val - val2);
                                        if (Calc.IsNearZero(d, 0.1) || Calc.IsNearValue(d, 360.0, 0.1))
                                            d = 0;
                                        inpEx = d / arc.SweepAngle;
                                        mindis = dis;
                                        isGet = true;
                                    }
                                }
                            }
                        }
                        if (isGet)
                            inpExList.Add(inpEx);
                    }
                }
                // Keeps this instance reachable until all the work on its arc is done.
                GC.KeepAlive(this);
            }
        }
    }
}
