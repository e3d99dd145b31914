/*
 * Models a regular polygon in space whose Corners vertices lie on a circle of Radius about Center
 * in the plane of Normal, with vertex k at 360*k/Corners degrees from Vector toward YVector.
 * get_Edge computes a vertex from that formula and the edge lines, XY range, display line and
 * outline build on it, while GetEdgePointArray repeats the same formula. Project searches the
 * edges for the nearest point. Move, Rotate, Scale and Reverse change the struct in place and the
 * operators return a changed copy; the static methods convert between circumradius and inradius.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
    /// <summary>
    /// 正多角形
    /// </summary>
    [Serializable]
    public struct Polygon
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
        public Point Vector;

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius;

        /// <summary>
        /// 辺の数
        /// </summary>
        public int Corners;

        /// <summary>
        /// Y軸方向のベクトル(コード内部用)
        /// </summary>
        public Point YVector
        {
            get
            {
                // Recomputed from Normal and Vector on each read, so it follows rotation and
                // reversal; it is the axis reached at 90 degrees.
                return Point.Cross(Normal, Vector);
            }
        }
        /// <summary>
        /// 端点
        /// </summary>
        /// <param name="index">0から</param>
        /// <returns></returns>
        public Point get_Edge(int index)
        {
            Point p;
            // The vertex angle is 360/Corners*index degrees in radians; trig is periodic, so index
            // Corners returns vertex 0 again. Example: Corners 4 and index 1 give 90 degrees, that
            // is Center + YVector*Radius.
            double r1 = 360.0 / (double)(Corners) * ((double)(index) / 180.0) * System.Math.PI;
            Point p1 = Vector * Radius;
            Point p2 = YVector * Radius * System.Math.Sin(r1);
            double r0 = System.Math.Cos(r1);
            p = p1 * r0;
            p += Center;
            p += p2;
            return p;
        }
        /// <summary>
        /// 辺の線分
        /// </summary>
        /// <param name="index">0から</param>
        /// <returns></returns>
        public Line get_EdgeLine(int index) { return this[index]; }
        public Line this[int index]
        {
            get
            {
                Line line = new Line();
                Point p;
                int i;
                // An index of Corners or more becomes 0, while a negative index passes through;
                // edge i runs from vertex i to vertex i + 1, and for the last edge
                // get_Edge(Corners) repeats vertex 0, closing the outline.
                if (index >= this.Corners)
                {
                    i = 0;
                }
                else
                {
                    i = index;
                }
                index = i;
                p = get_Edge(index);
                line.S = p;
                p = get_Edge(index + 1);
                line.E = p;
                return line;
            }
        }
        /// <summary>
        /// 一辺の長さ
        /// </summary>
        public double SideLength
        {
            get
            {
                double a;
                // The side is 2*Radius*sin(180/Corners degrees); a hexagon of Radius 10 has sides
                // of 10.
                double d = 360.0 / (double)(this.Corners) * 0.5 / 180.0 * System.Math.PI;
                a = this.Radius;
                double s1 = System.Math.Sin(d) * a * 2.0;
                return s1;
            }
        }

        /// <summary>
        /// 内接円の直径
        /// </summary>
        public double IncircleDiameter
        {
            get
            {
                // Returns 2*Radius*cos(180/Corners degrees), or 0 with no corners; a square of
                // Radius 10 gives about 14.14.
                int cor = this.Corners;
                if (cor == 0) return 0;
                double a;
                double rad0 = 360.0 / (double)(cor) * 0.5 / 180.0 * System.Math.PI;
                a = this.Radius;
                double s1 = System.Math.Cos(rad0) * a * 2.0;
                return s1;
            }
            set
            {
                int cor = this.Corners;
                // The inverse of the getter: Radius becomes value/cos(180/Corners degrees)/2, and
                // with no corners the assignment is ignored.
                if (cor == 0) return;
                double rad0 = 360.0 / (double)(cor) * 0.5 / 180.0 * System.Math.PI;
                this.Radius = value / System.Math.Cos(rad0) * 0.5;
            }
        }


        /// <summary>
        /// 正多角形の頂点
        /// </summary>
        /// <returns></returns>
        public PointArray GetEdgePointArray()
        {
            int i;
            PointArray pts = new PointArray();
            Point p;
            // Vertices 0 to Corners − 1 without repeating the first; Corners of 0 or less gives an
            // empty list. The angle grows by repeated addition of the step rather than from index
            // times step as in get_Edge.
            double rad = 2.0 * System.Math.PI / (double)(Corners);
            Point vec1 = Vector * Radius;
            Point vec2 = YVector * Radius;
            double therad = 0;
            i = 0;
            if (0 < Corners)
            {
                do
                {
                    Point vec3 = vec2 * System.Math.Sin(therad);
                    Point vec4 = vec1 * System.Math.Cos(therad);
                    p = Center + vec4 + vec3;
                    pts.Add(p);
                    therad = therad + rad;
                    i++;
                } while (i < Corners);
            }
            return pts;
        }
        /// <summary>
        /// 線との交点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public Point Project(Point point, Point vector)
        {
            // The point is carried along vector onto the polygon's plane before the nearest-edge
            // search.
            point = Plane.Project(Center, Normal, point, vector);
            return Project(point);
        }

        /// <summary>
        /// 正多角形に垂直に交わった点（円に見立てて）
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point Project(Point point)
        {
            // Projects point onto each edge with Line.ProjectOnSegment and keeps the result
            // nearest point by 3D distance; a tie keeps the earlier edge because only a strictly
            // shorter distance replaces it. With no corners default(Point) is returned.
            int i;
            Point p;
            Point p1;
            Point p2;
            p2 = default(Point);
            p1 = default(Point);
            i = 0;
            if (0 < Corners)
            {
                do
                {
                    int i1 = i + 1;
                    double d;
                    Point r0 = get_Edge(i1);
                    p1 = Line.ProjectOnSegment(get_Edge(i), r0, point);
                    if (i == 0)
                    {
                        p2 = p1;
                    }
                    else
                    {
                        double l1;
                        Point r1;
                        Point p3 = p2 - point;
                        d = p3.Length();
                        r1 = p1 - point;
                        l1 = r1.Length();
                        if (d > l1)
                        {
                            p2 = p1;
                        }
                    }
                    i = i + 1;
                } while (i < Corners);
            }
            return p2;
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="vector"></param>
        public void Move(Point vector)
        {
            Center += vector;
        }

        /// <summary>
        /// 回転
        /// </summary>
        /// <param name="mat"></param>
        public void Rotate(Matrix mat)
        {
            Center *= mat;
            Normal *= mat;
            Vector *= mat;
        }

        /// <summary>
        /// スケール
        /// </summary>
        /// <param name="scale"></param>
        public void Scale(double scale)
        {
            Center *= scale;
            Radius = Radius * scale;
        }

        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            Center.Reverse(x, y, z);
            Normal.Reverse(x, y, z);
            Vector.Reverse(x, y, z);
        }

        /// <summary>
        /// 範囲
        /// </summary>
        /// <returns></returns>
        public RectangleF GetRangeOnXY()
        {
            int i;
            double d, d2, d3, d4;
            RectangleF result;
            PointF smallr, bigr;
            Point p;
            PointF pointf;
            Point p2;
            // bigr collects the minimum X and Y and pointf the maximum, both seeded with vertex 0
            // and updated from vertex 1 onward; Point is assigned straight to PointF here.
            p2 = get_Edge(0);
            bigr = p2;
            p2 = get_Edge(0);
            pointf = p2;
            smallr = default(PointF);
            i = 1;
            if (1 < Corners)
            {
                do
                {
                    p = get_Edge(i);
                    smallr = p;
                    d4 = bigr.X;
                    if (d4 > smallr.X)
                    {
                        bigr.X = smallr.X;
                    }
                    d3 = bigr.Y;
                    if (d3 > smallr.Y)
                    {
                        bigr.Y = smallr.Y;
                    }
                    d2 = pointf.X;
                    if (d2 < smallr.X)
                    {
                        pointf.X = smallr.X;
                    }
                    d = pointf.Y;
                    if (d < smallr.Y)
                    {
                        pointf.Y = smallr.Y;
                    }
                    i = i + 1;
                } while (i < Corners);
            }
            // The rectangle starts at the minimum corner and spans max minus min in each
            // direction; with one corner or fewer it has zero size at vertex 0.
            result = default(RectangleF);
            result.Location = bigr;
            double d5 = pointf.X;
            result.Width = (float)(d5 - bigr.X);
            double d6 = pointf.Y;
            result.Height = (float)(d6 - bigr.Y);
            return result;
        }

        /// <summary>
        /// 表示線
        /// </summary>
        /// <param name="vecotr"></param>
        /// <returns></returns>
        public Line GetSeemingLine(Point vecotr)
        {
            Point p = Center + vecotr;
            double a = Plane.GetAngle(Center, Normal, Vector, p);
            return GetSeemingLine(a);
        }

        /// <summary>
        /// 表示線
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public Line GetSeemingLine(double angle)
        {
            double branch;
            Point p;
            Line result;
            int i2;
            int i1;
            // The ends sit at the vertices nearest to 90 degrees before and after angle, found by
            // dividing by the step 360/Corners and rounding with Calc.Round. Example: Corners 6
            // and angle 90 give a1 0 and a2 180, so vertices 0 and 3.
            double a1 = Angle.Revise360(angle - 90);
            double a2 = Angle.Revise360(angle + 90);
            branch = 360.0 / (double)(Corners);
            i2 = (int)(Calc.Round(a1 / branch, 0));
            i1 = (int)(Calc.Round(a2 / branch, 0));
            result = default(Line);
            p = get_Edge(i2);
            result.S = p;
            p = get_Edge(i1);
            result.E = p;
            return result;
        }

        /// <summary>
        /// 表示線(XY)
        /// </summary>
        /// <returns></returns>
        public Line GetSeemingLineXY()
        {
            // Uses the Z direction, matching the circle's XY display line.
            Point vec = Point.ZVector;
            return GetSeemingLine(vec);
        }

        /// <summary>
        /// 表示輪郭(XY)
        /// </summary>
        /// <returns></returns>
        public PointArray GetSeemingPolylineXY()
        {
            int number, i1, i2;
            double branch;
            PointArray pts = new PointArray();
            Point p;
            double a1, a2;
            Point vec = Point.ZVector;
            Point vec2 = Center + vec;
            // The outline walk starts at the vertex nearest the Z angle minus 90 and ends at the
            // one nearest the Z angle plus 90.
            double a = Plane.GetAngle(Center, Normal, Vector, vec2);
            a1 = Angle.Revise360(a - 90);
            a2 = Angle.Revise360(a + 90);
            branch = 360.0 / (double)(Corners);
            i2 = (int)(Calc.Round(a1 / branch, 0));
            i1 = (int)(Calc.Round(a2 / branch, 0));
            // If the end index is below the start, Corners is added so the walk runs forward
            // across vertex 0; get_Edge's periodic angle maps the high indexes back. Example:
            // Corners 6, i2 4 and i1 1 become 4 to 7, giving vertices 4, 5, 0 and 1.
            if (i1 < i2) i1 = i1 + Corners;
            number = i2;
            if (i2 <= i1) do
                {
                    p = get_Edge(number);
                    pts.Add(p);
                    number = number + 1;
                }
                while (number <= i1);
            return pts;
        }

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
        public static Polygon operator *(Polygon g, Matrix mat) { g.op_MultiplicationAssignment(mat); return g; }
        /// <summary>
        /// Each operator changes the by-value copy it receives and returns it, leaving the left
        /// operand alone; g *= s assigns the result back.
        /// </summary>
        public static Polygon operator *(Polygon g, double s) { g.op_MultiplicationAssignment(s); return g; }
        public static Polygon operator +(Polygon g, Point p) { g.op_AdditionAssignment(p); return g; }

        // 中心・向き・半径がそれぞれ epsilon 以内で角数が同じか
        public bool IsNear(Polygon polygon, double epsilon)
        {
            // Corners is compared first, so polygons with different vertex counts never count as
            // near.
            return Corners == polygon.Corners && Center.IsNear(polygon.Center, epsilon) && Normal.IsNear(polygon.Normal, epsilon) && Vector.IsNear(polygon.Vector, epsilon) && Calc.IsNearValue(Radius, polygon.Radius, epsilon);
        }
        /// <summary>
        /// 外接円の半径
        /// </summary>
        /// <param name="corners"></param>
        /// <param name="inradius"></param>
        /// <returns></returns>
        public
        static double GetCircumradius(int corners, double inradius)
        {
            double rad0;
            // Fewer than three corners return 0; otherwise inradius/cos(180/corners degrees), so a
            // square of inradius 5 gives about 7.07.
            if (corners < 3)
                return 0;
            rad0 = 180.0 / (double)(corners) / 180.0 * System.Math.PI;
            return inradius / System.Math.Cos(rad0);
        }
        /// <summary>
        /// 内接円の半径
        /// </summary>
        /// <param name="corners"></param>
        /// <param name="circumradius"></param>
        /// <returns></returns>
        public
        static double GetInradius(int corners, double circumradius)
        {
            double rad0;
            // Inverse of GetCircumradius: circumradius*cos(180/corners degrees), so a square of
            // circumradius 10 gives about 7.07, and fewer than three corners give 0.
            if (corners < 3)
                return 0;
            rad0 = 180.0 / (double)(corners) / 180.0 * System.Math.PI;
            return System.Math.Cos(rad0) * circumradius;
        }

    }
}
