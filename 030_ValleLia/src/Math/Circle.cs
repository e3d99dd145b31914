/*
 * Models a circle in space by Center, plane Normal, reference direction Vector and Radius, with
 * angles in degrees measured from Vector toward YVector, the cross product of Normal and Vector.
 * GetAngle and GetPointInCircumference convert between points and those angles, and projection,
 * the display lines and partial deletion are built on these angles. Line intersection moves both
 * ends into the circle's own frame with Matrix.ToPlane, solves in 2D against an origin circle in
 * the static GetCrossPoint, then maps the results back with Matrix.FromPlane and Center. Move,
 * Rotate, Scale and Reverse change the struct in place, while the operators change a copy and
 * return it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
    /// <summary>
    /// 円 
    /// </summary>
    /// <remarks>
    /// プロパティ（フィールド)<br/>
    /// <see cref="Radius">半径</see><br/>
    /// <see cref="Center">中心点</see><br/>
    /// <see cref="Vector">ベクトル</see><br/>
    /// <see cref="Normal">法線ベクトル</see><br/>
    /// </remarks>
    [Serializable]
    public struct Circle
    {

        /// <summary>
        /// 中心点
        /// </summary>
        public Point Center;

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Point Normal;

        /// <summary>
        /// ベクトル
        /// </summary>
        /// <remarks>
        /// 内部でY軸のベクトルを計算できるようにするためのベクトル。実際の円とは平行です。<br/>
        /// </remarks>
        public Point Vector;

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius;

        /// <summary>
        /// Y軸方向のベクトル(コード内部用)
        /// </summary>
        public Point YVector
        {
            get
            {
                // Recomputed on every read from Normal and Vector, so it follows any Rotate or
                // Reverse without stored state; it is the second in-plane axis, reached at angle
                // 90 in GetPointInCircumference and by index 1 of the indexer.
                return Point.Cross(Normal, Vector);
            }
        }

        /// <summary>
        /// 正4分割した端点
        /// </summary>
        /// <param name="index">0,1,2,3</param>
        /// <returns></returns>
        public Point get_Edge(int index) { return this[index]; }
        /// <summary>
        /// Index 0 gives Center + Vector*Radius, 1 uses YVector, 2 uses the negated Vector, and 3
        /// uses Cross(Vector, Normal), which is the negated YVector; any other index, including 4
        /// or a negative one, falls to the default and yields the same point as 0.
        /// </summary>
        public Point this[int index]
        {
            get
            {
                Point vec;
                switch (index)
                {
                    case 1:
                        vec = Point.Cross(Normal, Vector);
                        break;
                    case 2:
                        vec = -Vector;
                        break;
                    case 3:
                        vec = Point.Cross(Vector, Normal);
                        break;
                    default:
                        vec = Vector;
                        break;
                }
                return vec * Radius + Center;
            }
        }

        /// <summary>
        /// 正4分割した端点
        /// </summary>
        public Point[] Edges
        {
            get
            {
                int i;
                Point[] res = new Point[4];
                // The loop body is empty: the assignment sits in the increment clause, where
                // res[i] is indexed before this[i++] increments, so res[0] to res[3] receive
                // points 0 to 3 in order.
                for(i = 0 ; i < 4 ; res[i] = this[i++]);
                return res;
            }
        }

        /// <summary>
        /// 円周と行ベクトルの交点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public Point Project(Point point, Point vector)
        {
            // The point is first carried along vector onto the circle's plane, so the returned
            // circumference point lies in the direction of that plane point as seen from Center.
            point = Plane.Project(Center, Normal, point, vector);
            double angle = GetAngle(point);
            return GetPointInCircumference(angle);
        }

        /// <summary>
        /// 円周への垂点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point Project(Point point)
        {
            // No plane projection here; the angle comes straight from GetAngle, so an off-plane
            // point is judged by whatever angle that call gives it.
            double angle = GetAngle(point);
            return GetPointInCircumference(angle);
        }

        /// <summary>
        /// 円周上の角度から円周となる点
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public Point GetPointInCircumference(double angle)
        {
            // Degrees are turned into radians, then the point is Center + Vector*R*cos +
            // YVector*R*sin; for example 90 gives cos 0 and sin 1, which is Center +
            // YVector*Radius, the same point as this[1].
            angle = angle / 180.0 * System.Math.PI;
            double cosa, sina, r;
            r = Radius;
            cosa = System.Math.Cos(angle) * r;
            r = Radius;
            sina = System.Math.Sin(angle) * r;
            Point result = Center;
            Point vec1 = Vector * cosa;
            result += vec1;
            Point vec2 = YVector * sina;
            result += vec2;
            return result;
        }

        /// <summary>
        /// 円を分割する
        /// </summary>
        /// <returns></returns>
        public PointArray Divide(DivideSetting divideSetting)
        {
            // The division count comes from Calc.GetDivideCount with the setting, a full 360
            // degrees and this radius.
            return Divide(Calc.GetDivideCount(divideSetting, 360.0, this.Radius));
        }

        /// <summary>
        /// 円の分割
        /// </summary>
        /// <returns></returns>
        public PointArray Divide()
        {
            // Same as the DivideSetting overload, but the count comes from Calc.GetDivideCount
            // without a setting.
            return Divide(Calc.GetDivideCount(360.0, this.Radius));
        }

        /// <summary>
        /// 円の分割
        /// </summary>
        /// <returns></returns>
        public PointArray Divide(int count)
        {
            // Starts from the offset Vector*Radius, so the first point equals this[0]; the matrix
            // turns the offset by 360/count degrees about Normal each step, giving count points
            // with no closing repeat of the first. For count 4 the offsets turn by 90 degrees.
            Point vec = this.Vector * this.Radius;
            // 回転行列
            Matrix mat = Matrix.RotationV(Normal, 360.0 / count);
            PointArray points = new PointArray();
            Point working = this.Center + vec;
            points.Add(working);
            // The counter only sets the number of steps, count - 1, so count points are added in
            // all; for count 1 or less the loop body never runs and just the start point is
            // returned.
            for (int i = count - 1; i > 0; i--)
            {
                // The offset is rotated cumulatively, each step building on the previous one
                // rather than starting again from Vector.
                vec = mat.MultiplyTo(vec);
                working = this.Center + vec;
                points.Add(working);
            }
            return points;
        }

        /// <summary>
        /// 円周の長さを求める
        /// </summary>
        /// <returns></returns>
        public double Length()
        {
            // 2πR; for example Radius 10 gives about 62.83.
            return this.Radius * System.Math.PI * 2;
        }

        /// <summary>
        /// 角度を求める
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public double GetAngle(Point point)
        {
            // Returns the angle of point about Normal measured from Vector; the result is fed as
            // degrees into GetPointInCircumference, Arc start angles and the display-line helpers.
            return Plane.GetAngle(Center, Normal, Vector, point);
        }

        /// <summary>
        /// 円の移動
        /// </summary>
        /// <param name="vector"></param>
        public void Move(Point vector)
        {
            // Only the center shifts; Normal, Vector and Radius stay unchanged.
            Center += vector;
        }

        /// <summary>
        /// 円の回転
        /// </summary>
        /// <param name="mat"></param>
        public void Rotate(Matrix mat)
        {
            // Radius is untouched; all three points go through the same matrix, so YVector,
            // recomputed from Normal and Vector, follows the rotation.
            Center *= mat;
            Normal *= mat;
            Vector *= mat;
        }

        /// <summary>
        /// 円の縮尺
        /// </summary>
        /// <param name="scale"></param>
        public void Scale(double scale)
        {
            // Center is scaled about the origin together with Radius, while the directions Normal
            // and Vector are left as they are.
            Center *= scale;
            Radius = Radius * scale;
        }

        /// <summary>
        /// 円の反転
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // All three points flip the same axes so the angle frame stays consistent with Center;
            // MarshalAs U1 sets one-byte marshaling of each bool for interop.
            Center.Reverse(x, y, z);
            Normal.Reverse(x, y, z);
            Vector.Reverse(x, y, z);
        }

        /// <summary>
        /// XY平面の範囲を取得
        /// </summary>
        /// <returns></returns>
        public RectangleF GetRangeOnXY()
        {
            // The box comes from the sampled points, which all lie on the circle, so between
            // samples it can fall slightly inside the circle's exact XY extent.
            return this.Divide(Calc.GetDivideCount(360, this.Radius)).GetRangeOnXY();
        }

        /// <summary>
        /// 原点を中心とする円と直線の交点
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="sp"></param>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static PointArray GetCrossPoint(double radius, Point sp, Point ep)
        {
            // Intersects the infinite line through sp and ep with a circle of the given radius
            // centered at the origin, reading only X and Y; results have Z 0, and there are none,
            // one for a tangent, or two.
            PointArray points = new PointArray();
            Point no;
            // End points within 0.001 of each other in XY give no direction, so the empty list is
            // returned.
            if ((sp - ep).IsNearXY(1.0 / 1000)) return points;
            // With dx taken as sp.X − ep.X but dy as ep.Y − sp.Y, the line is dy*x + dx*y + a = 0
            // for the a computed below, an equation that holds at both sp and ep.
            double dx = sp.X - ep.X;
            double dy = ep.Y - sp.Y;
            // Back-substitution divides by the larger of |dx| and |dy|, so a steep or flat line
            // never divides by a tiny value.
            if (System.Math.Abs(dx) >= System.Math.Abs(dy)) {
                // 交点の準備
                no.Z = 0;
                // 線分と中心点の関係
                double a = ep.X * sp.Y - sp.X * ep.Y;
                double lxy2 = dx * dx + dy * dy;
                double r2 = radius * radius;
                double a2 = a * a;
                double ya = dy * a;
                // 判別式を求める
                double DX;
                // Substituting y = −(dy*x + a)/dx into x² + y² = r² gives lxy2*x² + 2*ya*x + a² −
                // dx²*r² = 0, and DX is its quarter discriminant. Example: radius 1, sp (−2,0), ep
                // (2,0) gives dx −4, dy 0, a 0, lxy2 16 and DX 256, so the roots are x = 1 and x =
                // −1 with y 0.
                DX = ya * ya - (a2 - dx * dx * r2) * lxy2;
                // 交点の算出(0が線接）
                if (DX < 0) return points;
                DX = System.Math.Sqrt(DX);
                double X1,X2;
                X1 = (DX - ya) / lxy2;
                no.X = X1;
                no.Y = -(X1 * dy + a) / dx;
                points.Add(no);
                // 交点の算出
                if (DX > 0)
                {
                    // The second root, added only when the line cuts the circle in two places.
                    X2 = (-ya - DX) / lxy2;
                    no.X = X2;
                    no.Y = -(X2 * dy + a) / dx;
                    points.Add(no);
                }
            }
            else
            {
                // 傾斜あり
                no.Z = 0;
                // 線分と中心点の関係
                double a = ep.X * sp.Y - sp.X * ep.Y;
                // Same as the other branch with x and y swapped: x = −(dx*y + a)/dy is
                // substituted, giving lxy2*y² + 2*xa*y + a² − dy²*r² = 0.
                double lxy2 = dx * dx + dy * dy;
                double r2 = radius * radius;
                double a2 = a * a;
                double dy2 = dy * dy;
                double xa = dx * a;
                // 判別式を求める（規格化）
                double DY;
                DY = xa * xa - (a2 - dy2 * r2) * lxy2;
                // 交点の算出(0が線接）
                if (DY < 0) return points;
                DY = System.Math.Sqrt(DY);
                double Y1,Y2;
                Y1 = (DY - xa) / lxy2;
                no.Y = Y1;
                no.X = -(Y1 * dx + a) / dy;
                points.Add(no);
                // 交点の算出
                if (DY > 0)
                {
                    Y2 = (-xa - DY) / lxy2;
                    no.Y = Y2;
                    no.X = -(Y2 * dx + a) / dy;
                    points.Add(no);
                }
            }
            return points;
        }

        /// <summary>
        /// 直線との交点
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="ep"></param>
        /// <returns></returns>
        public PointArray GetCrossPoint(Point sp, Point ep)
        {
            // 円を二次元化する
            Matrix mat = Matrix.ToPlane(Normal, Vector);
            // Translate and rotate the ends into the circle's own frame, where the circle sits at
            // the origin and the static helper's XY-only solve applies.
            sp -= Center;
            sp *= mat;
            ep -= Center;
            ep *= mat;
            // 交点を得る
            PointArray points = GetCrossPoint(Radius, sp, ep);
            // 行列を戻す
            mat = Matrix.FromPlane(Normal, Vector);
            // Each local intersection is rotated back with FromPlane and shifted by Center,
            // overwriting its list entry in place; the Count check keeps the do-while from
            // touching an empty list.
            int index = 0;
            if (0 < points.Count)
            {
                do
                {
                    Point p = points[index] * mat;
                    p += Center;
                    points[index] = p;
                    index++;
                }
                while (index < points.Count);
            }
            return points;
        }

        /// <summary>
        /// XY平面上の交点
        /// </summary>
        /// <param name="circle"></param>
        /// <returns></returns>
        public PointArray GetCrossPointXY(Circle circle)
        {
            // Intersects two circles using only the centers' X and Y and the radii; results carry
            // this circle's Center.Z. An empty list comes back for centers within 0.001 in XY,
            // centers farther apart than the radius sum, or one circle inside the other; otherwise
            // two points are always added, equal at tangency.
            PointArray points = new PointArray();
            // 座標変換
            Point xy = circle.Center;
            Point ab = Center;
            // 原点に一致
            ab -= xy;
            if (ab.IsNearXY(1.0 / 1000)) return points;
            // 離れすぎている
            double lxy2 = (Center - circle.Center).LengthXY();
            double rtmp = Radius;
            double rmin = circle.Radius;
            if (lxy2 > rmin + rtmp) return points;
            // 一方の円が他方の内側にある
            if (lxy2 < System.Math.Abs(rtmp - rmin)) return points;
            // 中心座標を計算する
            double dx, dy;
            dy = circle.Center.Y - Center.Y;
            dx = circle.Center.X - Center.X;
            double l2 = dy * dy + dx * dx; 
            double r2 = rtmp * rtmp;
            // l2 is the squared center distance and L2 = (r² + l² − rmin²)/2, so L2/l along the
            // center line reaches the chord joining the crossings and S1/l is half that chord.
            // Example: this at (0,0) with radius 5 and the other at (8,0) with radius 5 give l2
            // 64, L2 32 and S1 24.
            double L2 = (r2 + l2 - rmin * rmin) * 0.5;
            double t = l2;
            //
            double S1 = System.Math.Sqrt(r2 * l2 - L2 * L2);
            double a1 = L2 * dx;
            double a2 = S1 * dy;
            double cx = Center.X;
            // y0 is the second point's X and x0 its Y; both points are Center + (L2*d ±
            // S1*perp)/l2 with perp (dy, −dx), and the example gives (4,−3) for p0 and (4,3) for
            // p1.
            double y0 = (a1 - a2) / t + cx;
            //
            double b1 = L2 * dy;
            double b2 = S1 * dx;
            double cy = Center.Y;
            double x0 = (b2 + b1) / t + cy;
            // 返却値への移送
            Point p0, p1;
            p0.X = (a2 + a1) / t + cx;
            p0.Y = (b1 - b2) / t + cy;
            p0.Z = Center.Z;
            points.Add(p0);
            //
            p1.X = y0;
            p1.Y = x0;
            p1.Z = Center.Z;
            points.Add(p1);
            return points;
        }

        /// <summary>
        /// XY平面上の交点
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="ep"></param>
        /// <returns></returns>
        public PointArray GetCrossPointXY(Point sp, Point ep)
        {
            // 計算用に円の平面へZ方向で投影
            ep = Plane.Project(Center, Normal, ep, Point.ZVector);
            sp = Plane.Project(Center, Normal, sp, Point.ZVector);
            return GetCrossPoint(sp, ep);
        }
        /// <summary>
        /// Uses the origin-centered static solve, then keeps only the crossings p for which
        /// Line.IsOnLine(sp, ep, p) is true.
        /// </summary>
        public static PointArray GetCrossPointOnSegment(double radius, Point sp, Point ep)
        {
            PointArray points = GetCrossPoint(radius, sp, ep);
            PointArray points2 = new PointArray();
            foreach(Point p in points)
            {
                if(Line.IsOnLine(sp,ep,p)) points2.Add(p);
            }
            return points2;
        }

        /// <summary>
        /// 点に対する極線（接点を結ぶ線）
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Line GetPolarLineXY(Point point)
        {
            // Computes in XY the two points where tangents from point touch the circle; both ends
            // take point.Z. l2 is the squared distance and sl2 the tangent length, so each touch
            // point is Center + r*(r*d ± sl2*perp)/l2. Example: center (0,0), radius 3 and point
            // (5,0) give sl2 4 and touch points (1.8, −2.4) and (1.8, 2.4). A point inside the
            // circle makes sl2 the square root of a negative number, which is NaN.
            double r = Radius;

            double dx, dy;
            dx = point.X - Center.X;
            dy = point.Y - Center.Y;
            double l2 = dx * dx + dy * dy;
            double sl2 = System.Math.Sqrt(l2 - r * r);
            double srl2 = sl2 * dy;
            double rdx = r * dx;
            double cx = Center.X;
            double srl2drl2 = rdx + srl2;
            double y1 = point.Z;
            Point p1;
            p1.X = srl2drl2 * r / l2 + cx;
            double r2dy = r * dy;
            double rsl2dx = sl2 * dx;
            double cy = Center.Y;
            p1.Y = (r2dy - rsl2dx) * r / l2 + cy;
            p1.Z = y1;
            Point p2;
            double r2sl2dx = rdx - srl2;
            p2.X = r2sl2dx * r / l2 + cx;
            double rdydr2 = r2dy + rsl2dx;
            p2.Y = rdydr2 * r / l2 + cy;
            p2.Z = y1;
            Line line = new Line();
            // The point with the smaller or equal Point.Valvavan value against Vector becomes S,
            // so the end order is set by that comparison and not by which formula produced each
            // point.
            if (Point.Valvavan(Vector, p1) <= Point.Valvavan(Vector, p2))
            {
                line.S = p1;
                line.E = p2;
            }
            else
            {
                line.S = p2;
                line.E = p1;
            }
            return line;
        }

        /// <summary>
        /// 中心最大線の取得
        /// </summary>
        /// <param name="vecotr"></param>
        /// <returns></returns>
        public Line GetOnCenterMaximalLine(Point vecotr)
        {
            // u is perpendicular to both vecotr and Normal, so the line is the diameter at right
            // angles to vecotr's direction; S is Center + u*Radius and E is Center − u*Radius,
            // length 2*Radius.
            Point u = Point.Cross(vecotr, Normal).UnitVector();
            Point ex = u * Radius;
            Point s = Center - ex;
            ex = u * Radius;
            Point e = Center + ex;
            Line result;
            result.S = e;
            result.E = s;
            return result;
        }

        /// <summary>
        /// 表示線の取得
        /// </summary>
        /// <param name="vecotr"></param>
        /// <returns></returns>
        public Line GetSeemingLine(Point vecotr)
        {
            // Turns the direction into its angle on the circle and builds the diameter across it.
            Point p = Center + vecotr;
            double angle = GetAngle(p);
            return GetSeemingLine(angle);
        }

        /// <summary>
        /// 表示線の取得
        /// </summary>
        public Line GetSeemingLine(double angle)
        {
            // The ends lie 90 degrees before and after angle: S is the circumference point at
            // angle − 90 and E the opposite point, at angle + 90. Example: angle 90 gives S =
            // Center + Vector*Radius and E = Center − Vector*Radius.
            angle = (angle - 90) / 180.0 * System.Math.PI;
            double cosx, r;
            r = Radius;
            cosx = System.Math.Cos(angle) * r;
            double sinx;
            r = Radius;
            sinx = System.Math.Sin(angle) * r;
            Point vec;
            vec = YVector * sinx;
            Point vec2 = Vector * cosx + vec;
            Line line;
            Point p = Center + vec2;
            line.S = p;
            p = Center - vec2;
            line.E = p;
            return line;
        }

        /// <summary>
        /// 表示線の取得
        /// </summary>
        /// <returns></returns>
        public Line GetSeemingLineXY()
        {
            // Uses the Z direction, giving the diameter whose ends sit at the angle of Center + Z
            // minus and plus 90 degrees.
            Point vec = Point.ZVector;
            return GetSeemingLine(vec);
        }

        /// <summary>
        /// 円弧に変換
        /// </summary>
        /// <returns></returns>
        public Arc GetSeemingArcXY()
        {
            // Copies the frame and radius, then takes a 180-degree arc from the Z angle minus 90,
            // the same start angle as S of GetSeemingLineXY.
            Arc result = new Arc();
            result.Center = this.Center;
            result.Normal = this.Normal;
            result.Vector = this.Vector;
            result.Radius = this.Radius;
            Point vec = Point.ZVector;
            Point p = Center + vec;
            result.StartAngle = GetAngle(p) - 90;
            result.SweepAngle = 180;
            return result;
        }

        /// <summary>
        /// 円を部分削除
        /// </summary>
        /// <param name="deleteLine"></param>
        /// <returns>交点がない場合はnull</returns>
        public List<Arc> PartialDeletionXY(Line deleteLine)
        {
            // Returns the arcs that remain after removing the part covered by deleteLine, or null
            // when the line does not lie on the circle as drawn in XY. With a near-zero Normal.Z
            // the plane contains the Z direction, so from above the circle shows edge-on as a
            // segment; otherwise it shows as a curve.
            double ea, swa, a, a2;
            List<Arc> result;
            double spa;
            double sp, ep;
            // XYの場合
            if (Calc.IsNearZero(this.Normal.Z))
            {
                Point z;
                z = Point.ZVector;
                Point vec = Center + z;
                // spa is the angle of the display diameter's S end, and line runs from Center to
                // that circumference point.
                spa = GetAngle(vec) - 90;
                Line line;
                line = new Line();
                line.S = Center;
                Point p = GetPointInCircumference(spa);
                line.E = p;
                // The delete line must lie on the same XY border line as the edge-on view,
                // otherwise null is returned.
                if (!line.IsSameBorderlineXY(deleteLine))
                {
                    return null;
                }
                // The code treats parameter 0 as Center and ±1 as the two ends of the visible
                // segment, so both ends at or beyond the same end mean the delete line misses the
                // circle.
                sp = line.GetProjectInterpolaterXY(deleteLine.S);
                ep = line.GetProjectInterpolaterXY(deleteLine.E);
                if ((sp <= -1 && ep <= -1) || (sp >= 1 && ep >= 1)) return null;
                // 始点終点の交換
                if (sp > ep)
                {
                    a = sp;
                    sp = ep;
                    ep = a;
                }
                // A delete line covering the whole segment, sp ≤ −1 and ep ≥ 1, fails both tests
                // below and returns an empty list rather than null.
                result = new List<Arc>();
                Arc arc;
                arc.Center = this.Center;
                arc.Normal = this.Normal;
                arc.Vector = this.Vector;
                arc.Radius = this.Radius;
                // Points whose position along the segment exceeds ep lie within acos(ep) of spa on
                // either side, so that arc survives. Example: sp −0.5 and ep 0.5 keep spa − 60
                // sweeping 120 here, and spa + 120 sweeping 120 below.
                if (ep < 1.0)
                {
                    double rad = System.Math.Acos(ep) / System.Math.PI * 180;
                    arc.StartAngle = Angle.Revise360(spa - rad);
                    swa = rad * 2;
                    arc.SweepAngle = swa;
                    // Arc is a struct, so Add stores a copy and changing arc for the second piece
                    // leaves the first intact.
                    result.Add(arc);
                }
                // Points before sp start acos(sp) past spa and run round to the same angle on the
                // other side, a sweep of 2*(180 − acos(sp)).
                if (sp > -1.0)
                {
                    double ea2;
                    ea2 = System.Math.Acos(sp) / System.Math.PI * 180;
                    arc.StartAngle = Angle.Revise360(ea2 + spa);
                    ea = 180 - ea2;
                    arc.SweepAngle = ea * 2;
                    result.Add(arc);
                }
            }
            else
            {
                Point y;
                y = Point.ZVector;
                // Each end of deleteLine is carried along Z onto the plane and matched with the
                // circumference point at its angle; an end more than 0.001 off it in XY means the
                // line does not end on the drawn circle, so null is returned.
                Point p = Plane.Project(Center, Normal, deleteLine.S, y);
                double angle = GetAngle(p);
                Point vec = GetPointInCircumference(angle);
                Point p2 = vec - deleteLine.S;
                if (!p2.IsNearXY(1.0 / 1000d)) return null;
                //
                Point z;
                z = Point.ZVector;
                Point p3 = Plane.Project(Center, Normal, deleteLine.E, z);
                double angle2 = GetAngle(p3);
                Point vec2 = GetPointInCircumference(angle2);
                Point p4 = vec2 - deleteLine.E;
                if (!p4.IsNearXY(1.0 / 1000.0)) return null;
                //
                result = new List<Arc>();
                Arc arc;
                arc.Center = Center;
                arc.Normal = Normal;
                arc.Vector = Vector;
                arc.Radius = Radius;
                // The sweep runs from E's angle to S's angle; when that normalized sweep is under
                // 180, the arc instead starts at S and takes 360 minus it, so the longer way
                // between the ends is kept as one arc.
                arc.StartAngle = Angle.Revise360(angle2);
                double ea2 = angle - angle2;
                a2 = Angle.Revise360(ea2);
                arc.SweepAngle = a2;
                if (a2 < 180)
                {
                    arc.StartAngle = Angle.Revise360(angle);
                    arc.SweepAngle = 360 - arc.SweepAngle;
                }
                result.Add(arc);
            }
            return result;
        }

        /// <summary>
        /// パターンに応じた円内のラインを求める
        /// </summary>
        /// <param name="pattern">種類（0, 1, 2, 4）</param>
        /// <param name="value">値</param>
        /// <returns></returns>
        public List<Line> GetLines(int pattern, double value)
        {
            // Pattern 0 draws the two axis diameters plus chords at multiples of value, 1 two
            // diagonal diameters, 2 a vertical bar with a crossbar at its top, and 4 chords at
            // multiples of value turned 45 degrees both ways; any other pattern, and 4 with value
            // not above 0, returns null.
            Line line = new Line();
            Point work;
            List<Line> result = new List<Line>();

            double x, y, r, therad;

            if (pattern == 0)
            {
                // XとＹ軸の切片
                work = YVector * Radius;
                work = Center + work;
                line.S = work;
                work = YVector * Radius;
                work = Center - work;
                line.E = work;
                result.Add(line);
                work = Vector * Radius;
                work = Center + work;
                line.S = work;
                work = Vector * Radius;
                work = Center - work;
                line.E = work;
                result.Add(line);
                x = value;
                // Chords parallel to YVector sit at offsets value, 2*value and so on below Radius
                // along Vector, on both sides; half length is Radius*sin(acos(x/Radius)), that is
                // √(R² − x²). Value 0 or at least Radius leaves only the diameters. Example:
                // Radius 10 and value 4 give offsets 4 and 8 with half lengths about 9.17 and 6,
                // so pattern 0 yields 2 diameters plus 8 chords.
                if (value < Radius && value > 0) do
                    {
                        Point vec;
                        vec = Vector * x;
                        therad = System.Math.Acos(x / Radius);
                        therad = System.Math.Sin(therad);
                        r = Radius;
                        therad *= r;
                        Point vec2;
                        vec2 = YVector * therad;
                        work = Center + vec2 + vec;
                        line.S = work;
                        work = YVector * therad;
                        work = Center - work + vec;
                        line.E = work;
                        result.Add(line);
                        // Subtracting twice the offset moves the chord from +x to its mirror
                        // position at −x.
                        Point pt = vec * 2;
                        work = line.S - pt;
                        line.S = work;
                        Point pt2 = vec * 2;
                        work = line.E - pt2;
                        line.E = work;
                        result.Add(line);
                        x = x + value;
                    }
                    while (x < Radius);
                y = value;
                // Same as the loop above with Vector and YVector swapped, giving chords parallel
                // to Vector at offsets along YVector.
                if (value < Radius && value > 0) do
                    {
                        Point vec = YVector * y;
                        therad = System.Math.Acos(y / Radius);
                        therad = System.Math.Sin(therad);
                        r = Radius;
                        therad *= r;
                        Point vec2;
                        vec2 = Vector * therad;
                        work = Center + vec2 + vec;
                        line.S = work;
                        work = Vector * therad;
                        work = Center - work + vec;
                        line.E = work;
                        result.Add(line);
                        Point pt = vec * 2;
                        work = line.S - pt;
                        line.S = work;
                        Point pt2 = vec * 2;
                        work = line.E - pt2;
                        line.E = work;
                        result.Add(line);
                        y = y + value;
                    }
                    while (y < Radius);
                return result;
            }

            if (pattern == 1)
            {
                // The diameters run along the normalized sums Vector + YVector and Vector −
                // YVector, crossing at Center; value is not used.
                Point up = YVector;
                up += Vector;
                up = up.UnitVector();
                Point down = YVector;
                down = Vector - down;
                down = down.UnitVector();
                Point work2;
                work2 = up * Radius;
                work = Center + work2;
                line.S = work;
                work2 = up * Radius;
                work = Center - work2;
                line.E = work;
                result.Add(line);
                work2 = down * Radius;
                work = Center + work2;
                line.S = work;
                work2 = down * Radius;
                work = Center - work2;
                line.E = work;
                result.Add(line);
                return result;
            }

            if (pattern == 2)
            {
                // Bars extend half the radius each way; hVec takes whichever of Vector and YVector
                // has the larger X component as reported by Point.XVector.ComponentsOfVector, and
                // vVec is then turned to point toward positive Y.
                Point rp = Center;
                Point hVec = Vector;
                Point vVec = YVector;
                r = Radius * 0.5;
                // XとＹ軸の切片
                if (System.Math.Abs(Point.XVector.ComponentsOfVector(Vector)) <
                    System.Math.Abs(Point.XVector.ComponentsOfVector(YVector)))
                {
                    vVec = Vector;
                    hVec = YVector;
                }
                // 縦方向をY軸の正方向に揃える
                if (Point.YVector.ComponentsOfVector(vVec) < 0)
                {
                    vVec = -vVec;
                }
                // 縦棒より始める
                Point work2 = vVec * r / 4;
                // The vertical bar's midpoint sits a quarter of r below Center along vVec, and the
                // bar runs r up and r down from there.
                rp = rp - work2;
                // 上
                work2 = vVec * r;
                work = rp + work2;
                line.S = work;
                // 下
                work2 = vVec * r;
                work = rp - work2;
                line.E = work;
                result.Add(line);
                // 横棒を決める
                work2 = hVec * r;
                // E is set from the top point before S is overwritten, so the crossbar spans r
                // either side of the vertical bar's top end.
                work = line.S - work2;
                line.E = work;
                work2 = hVec * r;
                work = line.S + work2;
                line.S = work;
                result.Add(line);
                return result;
            }
            if (pattern == 4)
            {
                if (value > 0)
                {
                    // 回転準備
                    Matrix mat = Matrix.RotationZ(45);
                    // 削除リストの作成
                    List<Line> locals = new List<Line>();
                    x = value;
                    r = Radius;
                    if (value < r)
                    {
                        do
                        {
                            // Chord half height is √(R² − x²), with r reused as scratch for that
                            // value. Example: Radius 10 and value 4 give x 4 and 8, four chords
                            // each, plus the two center lines, ten lines in all.
                            therad = x * x;
                            r = Radius;
                            r *= r;
                            r -= therad;
                            y = System.Math.Sqrt(r);
                            // 右半分
                            work = new Point(x, y, 0);
                            line.S = work;
                            work = new Point(x, -y, 0);
                            line.E = work;
                            line.S *= mat;
                            line.E *= mat;
                            locals.Add(line);
                            line.S.Reverse(false, true, false);
                            line.E.Reverse(false, true, false);
                            locals.Add(line);
                            // 左半分
                            double dx;
                            dx = -x;
                            work = new Point(dx, y, 0);
                            line.S = work;
                            work = new Point(dx, -y, 0);
                            line.E = work;
                            line.S *= mat;
                            line.E *= mat;
                            locals.Add(line);
                            line.S.Reverse(false, true, false);
                            line.E.Reverse(false, true, false);
                            locals.Add(line);
                            x = x + value;
                            // r is reset to Radius because it held the scratch value, and the loop
                            // condition compares x with r.
                            r = Radius;
                        }
                        while (x < r);
                    }
                    // 中心線の作成
                    work = new Point(0, Radius, 0);
                    line.S = work;
                    r = Radius;
                    work = new Point(0, -r, 0);
                    line.E = work;
                    line.S *= mat;
                    line.E *= mat;
                    locals.Add(line);
                    line.S.Reverse(false, true, false);
                    line.E.Reverse(false, true, false);
                    locals.Add(line);
                    // Each local line is mapped into the circle's plane with FromPlane and shifted
                    // by Center before being added; the Count check guards the do-while.
                    mat = Matrix.FromPlane(Normal, Vector);
                    int i = 0;
                    if (0 < locals.Count)
                    {
                        do
                        {
                            Line l2,l0;
                            l2 = locals[i];
                            l0 = locals[i];
                            Point p2, p1;
                            p2 = l2.E;
                            p1 = l0.S;
                            line.S = p1;
                            line.E = p2;
                            line.S *= mat;
                            line.E *= mat;
                            Point vec = Center;
                            line.S += vec;
                            line.E += vec;
                            result.Add(line);
                            i++;
                        }
                        while (i < locals.Count);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 空間判断
        /// </summary>
        /// <param name="p">点</param>
        /// <param name="epsilon">誤差</param>
        /// <returns></returns>
        public SpatialResult SpatialXY(Point p, double epsilon)
        {
            // Compares the XY distance from Center with Radius: near-equal by Calc.IsNearValue is
            // OnLine, smaller is InSide and larger is OutSide.
            SpatialResult result;
            Point c = Center;
            Point l = p - c;
            double a = l.LengthXY();
            if (Calc.IsNearValue(a, Radius))
            {
                result = SpatialResult.OnLine;
            }
            else if (a < Radius)
            {
                result = SpatialResult.InSide;
            }
            else
            {
                result = SpatialResult.OutSide;
            }
            return result;
        }

        /// <summary>
        /// 空間判断XY平面
        /// </summary>
        /// <param name="p">点</param>
        /// <returns></returns>
        public SpatialResult SpatialXY(Point p)
        {
            // Passes 0.001 as the tolerance.
            return SpatialXY(p, 1.0 / 1000.0);
        }

        /// <summary>
        /// A plain method carrying a compound-operator name; the binary operators below call these.
        /// </summary>
        public void op_MultiplicationAssignment(double s)
        {
            // オーバーロード
            Scale(s);
        }

        public void op_MultiplicationAssignment(Matrix mat)
        {
            // オーバーロード
            Rotate(mat);
        }

        public void op_AdditionAssignment(Point p)
        {
            // オーバーロード
            Center += p;
        }

        // 演算子 (*=, += もこれで使える)
        public static Circle operator *(Circle c, Matrix mat) { c.op_MultiplicationAssignment(mat); return c; }
        /// <summary>
        /// Each operator receives the struct by value, changes that copy and returns it, so the
        /// left operand stays unchanged and c *= s assigns the new value back.
        /// </summary>
        public static Circle operator *(Circle c, double s) { c.op_MultiplicationAssignment(s); return c; }
        public static Circle operator +(Circle c, Point p) { c.op_AdditionAssignment(p); return c; }

        // 中心・向き・半径がそれぞれ epsilon 以内か
        public bool IsNear(Circle circle, double epsilon)
        {
            // True only when center, normal, reference vector and radius each match within
            // epsilon, so the same circle described with another Vector counts as different.
            return Center.IsNear(circle.Center, epsilon) && Normal.IsNear(circle.Normal, epsilon) && Vector.IsNear(circle.Vector, epsilon) && Calc.IsNearValue(Radius, circle.Radius, epsilon);
        }
    }

}
