#pragma warning disable 0169
using System;
using System.Drawing;

using System.Windows.Forms;

namespace ValleLia.Math
{
    // Summary:
    //     間隔と法線ベクトルで表される無限の平面を表します。
    [Serializable]
    public struct Plane
    {
        public Point Point;
        public Point Normal;

        // Summary:
        //     指定された点と法線ベクトルから平面を生成します。
        // パラメータ:
        //   point:
        //     平面上の点。
        //
        //   normal:
        //     平面の法線ベクトル。
        public Plane(Point point, Point normal)
        {
            Point = point;
            this.Normal = normal;
        }

        // Summary:
        //     指定されたベクトルにより、指定された線を平面に投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   line:
        //     平面に投影する線。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        // 戻り値:
        //     指定された平面に対して、指定された線を、指定されたベクトルを使用して投影して取得する線。
        public static Line Project(Point planePoint, Point planeNormal, Line line, Point vector)
        {
            // Both ends go through the same point projection, so the result's S and E stay in the
            // same order as the line's.
            PointArray pointArray = new PointArray();
			pointArray.Add(new Point[2] { line.S, line.E });
            PointArray pointArray2 = Project(planePoint, planeNormal, pointArray, vector);
            Line res;
            res.S=pointArray2[0];
            res.E=pointArray2[1];
            return res;
        }
        // Summary:
        //     指定されたベクトルを使用して、現在の平面に指定された線を投影します。
        // パラメータ:
        //   line:
        //     平面に投影する線。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された平面に対して、指定された線を、指定されたベクトルを使用して投影して取得する線。
        public Line Project(Line line, Point vector)
        {
            return Plane.Project(this.Point, this.Normal, line, vector);
        }

        // Summary:
        //     指定されたベクトルを使用して、平面に指定された円を投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   circle:
        //     平面に投影する円。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された平面に対して、指定された円を、指定されたベクトルを使用して投影して取得する楕円。
        public static Ellipse Project(Point planePoint, Point planeNormal, Circle circle, Point vector)
        {
            Ellipse res = new Ellipse();

            res.Center = Plane.Project(planePoint, planeNormal, circle.Center, vector);
            res.Normal = planeNormal;
            // When the planes are parallel the circle only shifts, so its radius is kept on both
            // axes.
            if (planeNormal.IsParallel(circle.Normal))
            {
                res.Vector = circle.Vector;
                res.XRadius = res.YRadius = circle.Radius;
            }
            else
            {
                double angle = Point.Angle(circle.Normal, planeNormal);
                // The axis where the two planes meet is the one direction the projection does not
                // shorten, so YRadius stays at the circle's radius.
                Point axis = Point.Cross(circle.Normal, planeNormal).UnitVector();
                // op is perpendicular to the axis, and that direction is the one the projection
                // shortens. Projecting its two diameter ends gives the new XRadius as half of the
                // distance between them.
                Point op = axis.Vertical();
                Matrix ma = Matrix.RotationV(axis, angle);
                Point mop = op * ma;
                Point ep;
                res.Vector = mop;
                res.XRadius = circle.Radius;
                Point sp = (op * res.XRadius + circle.Center);
                ep = Plane.Project(planePoint, planeNormal, sp, vector);
                sp = (circle.Center - op * res.XRadius);
                ep = Plane.Project(planePoint, planeNormal, sp, vector) - ep;
                res.XRadius = ep.Length() * 0.5;
                res.YRadius = circle.Radius;
            }

            return res;
        }
        // Summary:
        //     この平面に指定された円を投影します。
        // パラメータ:
        //   circle:
        //     平面に投影する円。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された円を、指定されたベクトルを使用して平面に投影して取得する楕円。
        public Ellipse Project(Circle circle, Point vector)
        {
            return Plane.Project(this.Point, this.Normal, circle, vector);
        }

        // Summary:
        //     指定されたベクトルを使用して、平面に指定された点の配列を投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   points:
        //     平面に投影する点の配列。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された平面に対して、指定された点の配列を、指定されたベクトルを使用して投影して取得する点の配列。
        public static PointArray Project(Point planePoint, Point planeNormal, PointArray points, Point vector)
        {
            PointArray res = new PointArray();
            foreach (Point point in points)
            {
                Point pt = Plane.Project(planePoint, planeNormal, point, vector);
                res.Add(pt);
            }

            return res;
        }
        // Summary:
        //     この平面に指定された点の配列を投影します。
        // パラメータ:
        //   points:
        //     平面に投影する点の配列。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された点の配列を、指定されたベクトルを使用して平面に投影して取得する点の配列。
        public PointArray Project(PointArray points, Point vector)
        {
            return Plane.Project(this.Point, this.Normal, points, vector);
        }

        // Summary:
        //     指定されたベクトルに、指定された点を平面に投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     平面に投影する点。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された平面に対して、指定された点を、指定されたベクトルを使用して投影して取得する点。
        public static Point Project(Point planePoint, Point planeNormal, Point point, Point vector)
        {
            double numerator = 0.0;
            Point pt = planePoint - point;
            numerator = Point.Valvavan(planeNormal, pt);
            double denominator = 0.0;
            // The direction is normalized here, so its length has no effect. When it is parallel
            // to the plane no intersection exists, and the point comes back unmoved.
            vector.Normalize();
            denominator = Point.Valvavan(planeNormal, vector);
            if (Calc.IsNearZero(denominator))
            {
                return point;
            }
            // numerator/denominator is the signed distance along the direction to the plane. With a unit Z
            // normal and a point 5 above the plane, numerator is -5, denominator is -1 and the move is +5.
            return vector * (numerator / denominator) + point;
        }
        // Summary:
        //     この平面に指定された点を投影します。
        // パラメータ:
        //   point:
        //     平面に投影する点。
        //
        //   vector:
        //     平面へ投影するために使用するベクトル。
        //
        // 戻り値:
        //     指定された点を、指定された法線ベクトルを使用して平面に投影して取得する点。
        public Point Project(Point point, Point vector)
        {
            return Plane.Project(this.Point, this.Normal, point, vector);
        }

        // Summary:
        //     指定された点の配列を、指定された平面に投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   points:
        //     平面に投影する点の配列。
        //
        // 戻り値:
        //     指定された平面に対して、指定された点の配列を、指定された平面に垂直に投影して取得する点の配列。
        public static PointArray Project(Point planePoint, Point planeNormal, PointArray points)
        {
            PointArray res = new PointArray();
            Point pt = planePoint;
            Point na = planeNormal;
            Plane p;
            p.Point=pt;
            p.Normal=na;
            foreach (Point point in points)
            {
                pt = p.Project(point);
                res.Add(pt);
            }

            return res;
        }
        // Summary:
        //     現在の Plane オブジェクトに指定された点の配列を投影します。
        // パラメータ:
        //   points:
        //     平面に投影する点の配列。
        //
        // 戻り値:
        //     指定された点の配列を平面に垂直に投影して取得する点の配列。
        public PointArray Project(PointArray points)
        {
            return Plane.Project(this.Point, this.Normal, points);
        }

        // Summary:
        //     指定された点を、指定された平面に垂直に投影します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     平面に投影する点。
        //
        // 戻り値:
        //     指定された平面に対して、指定された点を垂直に投影して取得する点。
        public static Point Project(Point planePoint, Point planeNormal, Point point)
        {
            double distance;
            Point vt = planePoint - point;
            distance = Point.Valvavan(planeNormal, vt);
            // This is exact only for a unit normal, because otherwise the offset is scaled by the
            // square of the normal's length.
            Point vt2 = planeNormal * distance;
            return vt2 + point;
        }
        // Summary:
        //     現在の Plane オブジェクトに指定された点を垂直に投影します。
        // パラメータ:
        //   point:
        //     平面に投影する点。
        //
        // 戻り値:
        //     指定された点を平面に垂直に投影して取得する点。
        public Point Project(Point point)
        {
            return Plane.Project(this.Point, this.Normal, point);
        }

        // Summary:
        //     法線ベクトルの点周りの角度を符号付きで求めます。
        // パラメータ:
        //   planePoint:
        //     法線ベクトルの始点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   planeVector:
        //     角度を求める方のベクトルの始点。
        //
        //   point:
        //     角度を求める方のベクトルの終点。
        //
        // 戻り値:
        //     指定された法線ベクトルの点周りの角度を符号付きで求めて取得する値。
        public static double GetAngle(Point planePoint, Point planeNormal, Point planeVector, Point point)
        {
            Point pt = Point.Cross(planeNormal, planeVector);
            // point is a copy passed by value, so the subtraction does not change the caller's
            // point.
            point.op_SubtractionAssignment(planePoint);
            double y;
            double x = Point.Valvavan(planeVector, point);
            y = Point.Valvavan(pt, point);
            // The result is in degrees within (-180, 180], measured from planeVector toward
            // Normal×planeVector.
            return System.Math.Atan2(y, x) / 3.1415926535897931 * 180.0;
        }
        // Summary:
        //     この平面の法線ベクトルの点周りの角度を符号付きで求めます。
        // パラメータ:
        //   planeVector:
        //     角度を求める方のベクトルの始点。
        //
        //   point:
        //     角度を求める方のベクトルの終点。
        //
        // 戻り値:
        //     指定されたこの平面の法線ベクトルの点周りの角度を符号付きで求めて取得する値。
        public double GetAngle(Point planeVector, Point point)
        {
            return Plane.GetAngle(this.Point, this.Normal, planeVector, point);
        }

        // Summary:
        //     指定した 3 つの点で通る平面を取得します。
        // パラメータ:
        //   point1:
        //     3 つの点の 1 つ。平面の基準点になります。
        //
        //   point2:
        //     3 つの点の 1 つ。
        //
        //   point3:
        //     3 つの点の 1 つ。
        //
        // 戻り値:
        //     指定した 3 つの点で通る平面。
        public static Plane MakePlaneBy3Point(Point point1, Point point2, Point point3)
        {
            Plane p = new Plane();
            Point vt2 = point3 - point1;
            Point vt1 = point2 - point1;
            Point pt = Point.Cross(vt1, vt2);
            // Collinear points give a zero cross product, and that case has no usable normal.
            p.Normal=pt.UnitVector();
            p.Point=point1;
            return p;
        }

        // Summary:
        //     指定された平面と、指定された点の間の距離を取得します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     距離を求める点。
        //
        // 戻り値:
        //     指定された平面と指定された点の間の距離。
        public static double GetDistance(Point planePoint, Point planeNormal, Point point)
        {
            Point pt = planePoint - point;
            return System.Math.Abs(Point.Valvavan(planeNormal, pt));
        }
        // Summary:
        //     現在の Plane オブジェクトと、指定された点の間の距離を取得します。
        // パラメータ:
        //   point:
        //     距離を求める点。
        //
        // 戻り値:
        //     現在の Plane オブジェクトと指定された点の間の距離。
        public double GetDistance(Point point)
        {
            Point pt = this.Point - point;
            return System.Math.Abs(Point.Valvavan(this.Normal, pt));
        }

        // Summary:
        //     指定された平面と、指定された点の間の距離を取得します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     距離を求める点。
        //
        // 戻り値:
        //     指定された平面と指定された点の間の距離。
        public static float GetDistanceF(PointF planePoint, PointF planeNormal, PointF point)
        {
            PointF pt = planePoint - point;
            return System.Math.Abs(PointF.Valvavan(planeNormal, pt));
        }

        // Summary:
        //     指定された法線に対して優先する-180度から180度の間のベクトルを生成するための回転角を取得します。
        // パラメータ:
        //   normal:
        //     指定された法線。
        //
        //   vector1:
        //     回転角を取得するベクトル。
        //
        //   vector2:
        //     優先するベクトル。
        //
        // 戻り値:
        //     回転角。
        public static double GetRotateAngle(Point normal, Point vector1, Point vector2)
        {
            double angle = Point.Angle(vector1, vector2);
            Matrix ma = Matrix.RotationV(normal, angle);
            // RotationV is assumed to turn by a positive angle in one fixed sense about normal.
            // When turning by +angle does not line vector1 up with vector2, the opposite sign is the
            // one needed.
            double tmpAngle = Point.Angle(vector1 * ma, vector2);
            if (!Angle.IsNear(tmpAngle, 0.0, 0.001))
            {
                angle = -angle;
            }
            return angle;
        }

        // Summary:
        //     2 つの平面が平行でない場合の交線を取得します。
        // パラメータ:
        //   planePoint1:
        //     1 つ目の平面上の 1 点。
        //
        //   planeNormal1:
        //     1 つ目の平面の法線ベクトル。
        //
        //   planePoint2:
        //     2 つ目の平面上の 1 点。
        //
        //   planeNormal2:
        //     2 つ目の平面の法線ベクトル
        //
        //   crossPoint:
        //     交線の座標。
        //
        //   crossVector:
        //     交線の方向ベクトル。
        //
        // 戻り値:
        //     平面が平行でない場合 true、平行または同一の場合 false。
        public static bool GetCrossLine(Point planePoint1, Point planeNormal1, Point planePoint2, Point planeNormal2, ref Point crossPoint, ref Point crossVector)
        {
            Point crossVector2 = Point.Cross(planeNormal1, planeNormal2);
            crossVector = crossVector2;
            // A near-zero cross product means the normals are parallel, so the planes are parallel
            // or the same and no line exists.
            if (Calc.IsNearZero(crossVector.X) && Calc.IsNearZero(crossVector.Y) && Calc.IsNearZero(crossVector.Z))
            {
                return false;
            }
            // Each plane is written as n·p = d. One coordinate of the point is set to 0, the one
            // whose cross component is largest, and the 2x2 system in the other two is solved by
            // dividing by that largest component to keep the division well conditioned.
            double d1 = Point.Valvavan(planePoint1, planeNormal1);
            double d2 = Point.Valvavan(planePoint2, planeNormal2);
            double absX = System.Math.Abs(crossVector.X);
            double absY = System.Math.Abs(crossVector.Y);
            double absZ = System.Math.Abs(crossVector.Z);
            if (absZ >= absX && absZ >= absY)
            {
                crossPoint.X = (planeNormal2.Y * d1 - planeNormal1.Y * d2) / crossVector.Z;
                crossPoint.Y = (planeNormal2.X * d1 - planeNormal1.X * d2) / -crossVector.Z;
                crossPoint.Z = 0;

                crossVector = crossVector.UnitVector();
                return true;
            }
            if (absY >= absX && absY >= absZ)
            {
                crossPoint.X = (planeNormal2.Z * d1 - planeNormal1.Z * d2) / -crossVector.Y;
                crossPoint.Y = 0;
                crossPoint.Z = (planeNormal2.X * d1 - planeNormal1.X * d2) / crossVector.Y;
                crossVector = crossVector.UnitVector();
                return true;
            }
            crossPoint.X = 0;
            crossPoint.Y = (planeNormal2.Z * d1 - planeNormal1.Z * d2) / crossVector.X;
            crossPoint.Z = (planeNormal2.Y * d1 - planeNormal1.Y * d2) / -crossVector.X;
            crossVector = crossVector.UnitVector();
            return true;
        }
        // Summary:
        //     指定された平面がこの平面と平行でない場合の交線を取得します。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   crossPoint:
        //     交線の座標。
        //
        //   crossVector:
        //     交線の方向ベクトル。
        //
        // 戻り値:
        //     平面が平行でない場合 true、平行または同一の場合 false。
        public bool GetCrossLine(Point planePoint, Point planeNormal, ref Point crossPoint, ref Point crossVector)
        {
            return Plane.GetCrossLine(this.Point, this.Normal, planePoint, planeNormal, ref crossPoint, ref crossVector);
        }

        // Summary:
        //     指定された平面が法線の向き、位置が重なっているか調べます。
        // パラメータ:
        //   p1:
        //     1 つめの Plane。
        //
        //   p2:
        //     2 つめの Plane。
        //
        //   ignoreNormalInverse:
        //     法線が逆後も真にする場合 true。
        //
        // 戻り値:
        //     平面が法線の向き、位置が重なっている場合 true、それ以外の場合 false。
        public static bool Contains(Plane p1, Plane p2, bool ignoreNormalInverse)
        {
            bool bIsInverse = false;
            if (!p1.Normal.IsParallel(p2.Normal, ref bIsInverse))
                return false;

            if (!ignoreNormalInverse && bIsInverse)
                return false;

            Point planePoint = p2.Point;
            // After the parallel check only the distance of p2's point from p1 needs testing. That
            // distance assumes p1's normal is unit length.
            return Calc.IsNearZero(p1.GetDistance(planePoint));
        }
        // Summary:
        //     指定された平面が法線の向き、位置が重なっているか調べます。
        // パラメータ:
        //   p:
        //     比較する Plane。
        //
        //   ignoreNormalInverse:
        //     法線が逆後も真にする場合 true。
        //
        // 戻り値:
        //     平面が法線の向き、位置が重なっている場合 true、それ以外の場合 false。
        public bool Contains(Plane p, bool ignoreNormalInverse)
        {
            return Contains(this, p,ignoreNormalInverse);
        }

        // Summary:
        //     平面が点を含んでいるか調べます。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     平面と組み合わせて使用する点。
        //
        // 戻り値:
        //     平面が指定された点を含んでいる場合 true、それ以外の場合 false。
        public static bool Contains(Point planePoint, Point planeNormal, Point point)
        {
            Point pt = planePoint - point;
            double distance = System.Math.Abs(Point.Valvavan(planeNormal, pt));
            return Calc.IsNearZero(distance);
        }
        // Summary:
        //     平面が点を含んでいるか調べます。
        // パラメータ:
        //   point:
        //     平面と組み合わせて使用する点。
        //
        // 戻り値:
        //     平面が指定された点を含んでいる場合 true、それ以外の場合 false。
        public bool Contains(Point point)
        {
            return Calc.IsNearZero(this.GetDistance(point));
        }

        // Summary:
        //     平面が点を含んでいるか調べます。
        // パラメータ:
        //   planePoint:
        //     平面上の 1 点。
        //
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   point:
        //     平面と組み合わせて使用する点。
        //
        // 戻り値:
        //     平面が指定された点を含んでいる場合 true、それ以外の場合 false。
        public static bool ContainsF(PointF planePoint, PointF planeNormal, PointF point)
        {
            PointF pt = planePoint - point;
            float dis = System.Math.Abs(PointF.Valvavan(planeNormal, pt));
            return Calc.IsNearZero(dis);
        }

        // Summary:
        //     指定されたベクトルと平面の法線ベクトルが平行かどうか調べます。
        // パラメータ:
        //   planeNormal:
        //     平面の法線ベクトル。
        //
        //   vector:
        //     平行かどうか調べるベクトル。
        //
        // 戻り値:
        //     指定されたベクトルと現在の Plane の法線ベクトルが平行である場合 true、それ以外の場合 false。
        public static bool IsParallel(Point planeNormal, Point vector)
        {
            // A vector is parallel to the plane when it is perpendicular to the normal, so this
            // tests IsVertical.
            return planeNormal.IsVertical(vector);
        }
        // Summary:
        //     指定されたベクトルと平面の法線ベクトルが平行かどうか調べます。
        // パラメータ:
        //   vector:
        //     平行かどうか調べるベクトル。
        //
        // 戻り値:
        //     指定されたベクトルとこの平面の法線ベクトルが平行である場合 true、それ以外の場合 false。
        public bool IsParallel(Point vector)
        {
            Point pt = Normal;
            return pt.IsVertical(vector);
        }

        // Summary:
        //     指定された Plane オブジェクトが等しいかどうか調べます。
        //
        // パラメータ:
        //   p1:
        //     比較する Plane。
        //
        //   p2:
        //     比較する Plane。
        //
        // 戻り値:
        //     指定された Plane オブジェクトが等しい場合 true、それ以外の場合 false。
        public static bool operator ==(Plane p1, Plane p2)
        {
            // The comparison is exact, with no tolerance, so planes that are the same
            // geometrically but have different points or normal lengths are unequal.
            return (p1.Point == p2.Point && p1.Normal == p2.Normal) ? true : false;
        }
        // Summary:
        //     指定された Plane オブジェクトが等しくないかどうか調べます。
        //
        // パラメータ:
        //   p1:
        //     比較する Plane。
        //
        //   p2:
        //     比較する Plane。
        //
        // 戻り値:
        //     指定された Plane オブジェクトが等しくない場合 true、それ以外の場合 false。
        public static bool operator !=(Plane p1, Plane p2)
        {
            return (p1.Point != p2.Point || p1.Normal != p2.Normal) ? true : false;
        }

        public void Move(Point vector)
        {
            this.Point.op_AdditionAssignment(vector);
        }

        public void Rotate(Matrix mat)
        {
            this.Point.op_MultiplicationAssignment(mat);
            this.Normal.op_MultiplicationAssignment(mat);
        }

        /// <summary>
        /// Only the point is scaled, because a direction normal is unchanged by uniform scaling.
        /// </summary>
        public void Scale(double scale)
        {
            this.Point.op_MultiplicationAssignment(scale);
        }

        public void Reverse(bool x, bool y, bool z)
        {
            this.Point.Reverse(x, y, z);
            this.Normal.Reverse(x, y, z);
        }
    }

#pragma warning restore 0169
}
