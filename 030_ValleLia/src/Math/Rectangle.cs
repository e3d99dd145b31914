/*
 * Models a rectangle in 3D space as a center point, a plane normal, a width-direction vector and a
 * width and height, with the height direction derived as Normal × Vector. Most vertex work goes
 * through get_Edge, which numbers corners 0 right-top, 1 left-top, 2 left-bottom and 3
 * right-bottom, and the indexer builds edge i from vertex i to vertex i + 1. Other members project
 * points, find crossings with segments in XY, lay out evenly spaced points and build decoration
 * lines inside the outline. Containment runs in two layers: Intersect3D moves this rectangle and
 * the tested shape into the rectangle's plane frame with Matrix.ToPlane, then the IntersectPlane
 * overloads break the shape into segments, faces or sample points and merge the part results into
 * None, InSide, OutSide or OnLine. The stretch methods use those results to move or resize shapes
 * whose points fall inside, while the mutating methods change the struct in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
  /// <summary>
  /// 矩形クラス
  /// </summary>
  [Serializable()]
  public struct Rectangle
  {
    /// <summary>
    /// 矩形中心点
    /// </summary>
    public Point Center;

    /// <summary>
    /// 矩形が作る平面の法線ベクトル
    /// </summary>
    public Point Normal;

    /// <summary>
    /// 矩形のベクトル
    /// </summary>
    public Point Vector;

    /// <summary>
    /// 矩形の幅
    /// </summary>
    public double Width;

    /// <summary>
    /// 矩形の高さ
    /// </summary>
    public double Height;

    /// <summary>
    /// RectangleF から XY 平面上の矩形を作成する
    /// </summary>
    /// <param name="rectangleF"></param>
    public Rectangle(RectangleF rectangleF)
    {
      // Vector is set to the global X axis and Normal to Z, so YVector (Normal × Vector) is +Y and
      // the rectangle lies flat on the XY plane at Z = 0.
      Vector = Point.XVector;
      Normal = Point.ZVector;
      // The center is the midpoint of the RectangleF bounds; Left 10, Top 20, Width 100 and Height
      // 50 give Center (60, 45, 0).
      Center.X = (rectangleF.Left + rectangleF.Right) * 0.5;
      Center.Y = (rectangleF.Top + rectangleF.Bottom) * 0.5;
      Center.Z = 0.0;
      Width = rectangleF.Width;
      Height = rectangleF.Height;
    }

    /// <summary>中心・法線・横方向・幅・高さから矩形を作成する</summary>
    public Rectangle(Point center, Point normal, Point vector, double width, double height)
    {
      // Fields are stored as given; nothing normalizes the vectors or checks that vector lies in
      // the plane of normal, and vertex computations scale Vector and YVector directly by the half
      // sizes.
      Center = center;
      Normal = normal;
      Vector = vector;
      Width = width;
      Height = height;
    }

    /// <summary>
    /// 矩形の垂直軸
    /// </summary>
    public Point YVector
    {
      get
      {
        // The height axis is derived rather than stored: Normal = Z and Vector = X give +Y. A
        // cross product's length is the product of the two lengths times the sine of their angle,
        // so offsets along it match Height only when Normal and Vector are unit length and
        // perpendicular.
        return Point.Cross(Normal, Vector);
      }
    }

    /// <summary>
    /// 矩形の指定した頂点を取得する
    /// </summary>
    /// <param name="index">矩形の頂点の index。0:右上, 1:左上, 2:左下, 3:右下 で指定する。</param>
    /// <returns></returns>
    [System.Runtime.CompilerServices.SpecialName]
    public Point Edge(int index) { return get_Edge(index); }
    /// <summary>
    /// Edge index i gives the segment from vertex i to vertex i + 1, with vertex 3 wrapping back to
    /// vertex 0 through the indexer.
    /// </summary>
    public Line EdgeLine(int index) { return get_EdgeLine(index); }
    /// <summary>
    /// Rectangle is a struct, so returning this hands the caller an independent copy of all five
    /// fields.
    /// </summary>
    public Rectangle Clone() { return this; }

    /// <summary>"(法線)(X方向)(中心)幅,高さ" の文字列から読む。例 "(1,0,0)(0,1,0)(0,0,0)400,300"</summary>
    public static Rectangle Parse(string text)
    {
      // Splitting on both parentheses with empty entries dropped turns
      // "(1,0,0)(0,1,0)(0,0,0)400,300" into "1,0,0", "0,1,0", "0,0,0" and "400,300", read in the
      // order normal, width vector, center, size. Text with fewer than four groups throws
      // IndexOutOfRangeException on the array access.
      string[] parts = text.Split(new[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
      Rectangle rectangle = new Rectangle();
      rectangle.Normal = ParsePoint(parts[0]);
      rectangle.Vector = ParsePoint(parts[1]);
      rectangle.Center = ParsePoint(parts[2]);
      // The size group must hold width then height separated by a comma; any further values in it
      // are ignored.
      string[] size = parts[3].Split(',');
      rectangle.Width = StringConvert.ToDouble(size[0]);
      rectangle.Height = StringConvert.ToDouble(size[1]);
      return rectangle;
    }

    private static Point ParsePoint(string text)
    {
      // Each group needs at least three comma-separated values, read as X, Y and Z; extra values
      // are ignored.
      string[] values = text.Split(',');
      return new Point(StringConvert.ToDouble(values[0]), StringConvert.ToDouble(values[1]), StringConvert.ToDouble(values[2]));
    }

    /// <summary>
    /// Steps from Center half the width along Vector and half the height along YVector, with signs
    /// per index: 0 (+,+), 1 (-,+), 2 (-,-), 3 (+,-). Any other index, such as 4 or -1, falls into
    /// both default branches and yields vertex 0, which the edge indexer relies on to close edge 3.
    /// </summary>
    public Point get_Edge(int index)
    {
      Point edge = Center;
      double w;
      switch (index)
      {
        case 1:
        case 2:
          w = -Width * 0.5;
          break;
        default:
          w = Width * 0.5;
          break;
      }
      edge += Vector * w;
      Point vec = YVector;
      double h;
      switch (index)
      {
        case 2:
        case 3:
          h = -Height * 0.5;
          break;
        default:
          h = Height * 0.5;
          break;
      }
      edge += vec * h;
      return edge;
    }

    /// <summary>
    /// 矩形の頂点 Point の配列を取得する
    /// </summary>
    public Point[] Edges
    {
      get
      {
        // Vertices come out in get_Edge order, so Edges[i] equals get_Edge(i) for i from 0 to 3,
        // and each access builds a new array.
        Point[] result = new Point[4];
        for (int i = 0; i < 4; i++)
        {
          result[i] = get_Edge(i);
        }
        return result;
      }
    }

    /// <summary>
    /// 矩形の辺を表す Line を取得する
    /// </summary>
    /// <param name="index">矩形の辺の index。0:上, 1:左, 2:下, 3:右 で指定する。</param>
    /// <returns></returns>
    public Line get_EdgeLine(int index) { return this[index]; }
    /// <summary>
    /// Edge 0 is the top from right to left, 1 the left side downward, 2 the bottom from left to
    /// right and 3 the right side upward, closed through get_Edge(4), which is vertex 0.
    /// </summary>
    public Line this[int index]
    {
      get
      {
        Line result = new Line();
        // Indexes above 3 are clamped to edge 0; negative indexes reach get_Edge directly, and -1
        // gives vertex 0 for both ends, a zero-length line.
        int idx = (index <= 3) ? index : 0;
        Point s = get_Edge(idx);
        result.S = s;
        Point e = get_Edge(idx + 1);
        result.E = e;
        return result;
      }
    }

    /// <summary>
    /// 矩形の幅方向を表す Line を取得する
    /// </summary>
    public Line WidthLine
    {
      get
      {
        // The segment runs from the right-side midpoint through Center to the left-side midpoint;
        // its length is Width only when Vector is unit length.
        Point s = Center + Vector * Width / 2.0;
        Point e = Center - Vector * Width / 2.0;
        return new Line(s, e);
      }
    }

    /// <summary>
    /// 矩形の縦方向を表す Line を取得する
    /// </summary>
    public Line HeightLine
    {
      get
      {
        // Runs from the top midpoint down to the bottom midpoint along YVector.
        Point s = Center + YVector * Height / 2.0;
        Point e = Center - YVector * Height / 2.0;
        return new Line(s, e);
      }
    }

    /// <summary>
    /// 矩形の上の辺の中間点
    /// </summary>
    public Point Top
    {
      get
      {
        // The midpoint of vertices 0 and 1 sits half the height along YVector from Center.
        Point result = get_Edge(1);
        return (get_Edge(0) + result) * 0.5;
      }
    }

    /// <summary>
    /// 矩形の左の辺の中間点
    /// </summary>
    public Point Left
    {
      get
      {
        // The midpoint of vertices 1 and 2 sits half the width along -Vector from Center.
        Point result = get_Edge(2);
        return (get_Edge(1) + result) * 0.5;
      }
    }

    /// <summary>
    /// 矩形の右の辺の中間点
    /// </summary>
    public Point Right
    {
      get
      {
        // The midpoint of vertices 3 and 0 sits half the width along Vector from Center.
        Point result = get_Edge(0);
        return (get_Edge(3) + result) * 0.5;
      }
    }

    /// <summary>
    /// 矩形の下の辺の中間点
    /// </summary>
    public Point Bottom
    {
      get
      {
        // The midpoint of vertices 2 and 3 sits half the height along -YVector from Center.
        Point result = get_Edge(3);
        return (get_Edge(2) + result) * 0.5;
      }
    }

    /// <summary>
    /// 矩形の面積
    /// </summary>
    public double AreaSize
    {
      get
      {
        // Uses the stored sizes only, so the lengths of Vector and Normal play no part.
        return Height * Width;
      }
    }

    /// <summary>
    /// 矩形の頂点の水平位置となる Width/2 のパラメータを取得する
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public double GetEdgeWidth(int index)
    {
      // Returns the same signed half width that get_Edge applies along Vector: negative for the
      // left vertices 1 and 2, positive for 0, 3 and any other index.
      switch (index)
      {
        case 1:
        case 2:
          return -Width * 0.5;
        default:
          break;
      }
      return Width * 0.5;
    }

    /// <summary>
    /// 矩形の頂点の垂直位置となる Height/2 のパラメータを取得する
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public double GetEdgeHeight(int index)
    {
      // Returns the same signed half height that get_Edge applies along YVector: negative for the
      // lower vertices 2 and 3, positive for 0, 1 and any other index.
      switch (index)
      {
        case 2:
        case 3:
          return -Height * 0.5;
        default:
          break;
      }
      return Height * 0.5;
    }

    /// <summary>
    /// 指定された方向で矩形が作る平面に指定した点を射影する
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="vector">方向</param>
    /// <returns></returns>
    public Point Project(Point point, Point vector)
    {
      // Moves point along vector onto the rectangle's plane first, then snaps that plane point to
      // the nearest spot on the outline.
      point = Plane.Project(Center, Normal, point, vector);
      return Project(point);
    }

    /// <summary>
    /// 指定した点を矩形の辺上に射影する
    /// </summary>
    /// <param name="point">点</param>
    /// <returns></returns>
    public Point Project(Point point)
    {
      // All four edges are tried with Line.ProjectOnSegment and the result nearest the input is
      // kept; a later edge replaces it only when strictly closer, so ties go to the lower edge
      // index. A point inside the rectangle is still moved onto the outline.
      Point pt = new Point(), temp = new Point();
      for (int i = 0; i < 4; ++i)
      {
        int next = i + 1;
        pt = Line.ProjectOnSegment(get_Edge(i), get_Edge(next), point);
        if (i == 0)
        {
          temp = pt;
        }
        else
        {
          double len0 = (temp - point).Length();
          double len1 = (pt - point).Length();
          if (len0 > len1)
          {
            temp = pt;
          }
        }
      }
      return temp;
    }

    /// <summary>
    /// 平面作成点を通り矩形が作る平面方向で指定した点を射影する
    /// </summary>
    /// <param name="point">点</param>
    /// <returns></returns>
    public Point PlaneProject(Point point)
    {
      // Unlike Project, the result is not clipped to the rectangle; only the plane through Center
      // with this Normal is used.
      return Plane.Project(Center, Normal, point);
    }

    /// <summary>
    /// 矩形を移動する
    /// </summary>
    /// <param name="vector">移動ベクトル</param>
    public void Move(Point vector)
    {
      // Only Center moves; orientation and size stay unchanged.
      Center += vector;
    }

    /// <summary>
    /// 矩形を回転する
    /// </summary>
    /// <param name="mat">回転行列</param>
    public void Rotate(Matrix mat)
    {
      // Center is transformed with the two direction vectors, so a rotation turns the rectangle
      // about the matrix's origin rather than about its own center; Width and Height stay as they
      // were.
      Center *= mat;
      Normal *= mat;
      Vector *= mat;
    }

    /// <summary>
    /// 矩形をスケーリングする
    /// </summary>
    /// <param name="scale">スケール</param>
    public void Scale(double scale)
    {
      // Center is scaled too, so the rectangle scales about the origin; Normal and Vector keep
      // their lengths, and a negative scale leaves negative sizes.
      Center *= scale;
      Width *= scale;
      Height *= scale;
    }

    /// <summary>
    /// 矩形の特定軸で反転する
    /// </summary>
    /// <param name="x">X軸反転フラグ</param>
    /// <param name="y">Y軸反転フラグ</param>
    /// <param name="z">Z軸反転フラグ</param>
    public void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
    {
      // Center, Normal and Vector are reversed on the same axes; YVector follows because it is
      // derived from Normal and Vector.
      Center.Reverse(x, y, z);
      Normal.Reverse(x, y, z);
      Vector.Reverse(x, y, z);
    }

    /// <summary>
    /// XY平面の包括範囲を取得する
    /// </summary>
    /// <returns></returns>
    public RectangleF GetRangeOnXY()
    {
      // min and max start at vertex 0 and are widened by the other three vertices, keeping only X
      // and Y; an axis-aligned 100 by 50 rectangle centered at the origin gives Location (-50,
      // -25), Width 100 and Height 50.
      Point pt = get_Edge(0);
      PointF min = pt;
      pt = get_Edge(0);
      PointF max = pt;
      PointF tPoint = new PointF();
      for (int i = 1; i < 4; i++)
      {
        tPoint = get_Edge(i);
        if (min.X > tPoint.X)
        {
          min.X = tPoint.X;
        }
        if (min.Y > tPoint.Y)
        {
          min.Y = tPoint.Y;
        }
        if (max.X < tPoint.X)
        {
          max.X = tPoint.X;
        }
        if (max.Y < tPoint.Y)
        {
          max.Y = tPoint.Y;
        }
      }

      RectangleF result = new RectangleF();
      result.Location = min;
      // The size is cast to float to fit RectangleF, so very large or very precise coordinates
      // lose precision.
      result.Width = (float)(max.X - min.X);
      result.Height = (float)(max.Y - min.Y);
      return result;
    }

    /// <summary>
    /// 矩形上の点を取得する
    /// </summary>
    /// <param name="point">点</param>
    /// <param name="vector">点を通るベクトル</param>
    /// <param name="crossPoint">矩形上の点</param>
    /// <returns>交点 矩形上の点が矩形内部にあるかどうかで返す</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetCrossPoint(Point point, Point vector, ref Point crossPoint)
    {
      // Directions for which IsVertical(Normal) holds are rejected before any projection, and
      // crossPoint then keeps the value the caller passed in.
      if (vector.IsVertical(Normal))
      {
        return false;
      }

      // crossPoint receives the plane crossing before the bounds check, so it is set even when the
      // method returns false because the crossing lies outside the rectangle.
      Point tPoint = Plane.Project(Center, Normal, point, vector);
      crossPoint = tPoint;
      Point d = crossPoint - Center;

      // Width direction component
      double valvavan_y = System.Math.Abs(d.ComponentsOfVector(Vector));
      // A crossing counts as inside when its distance from Center along Vector is at most half the
      // width and its distance along YVector is at most half the height.
      double val_y = this.Width * 0.5;

      // Height direction component
      Point axis_x = this.YVector;
      double valvavan_x = System.Math.Abs(d.ComponentsOfVector(axis_x));
      double val_x = this.Height * 0.5;

      // A crossing within the default tolerance of an edge counts as inside. valvavan_y is the width
      // component and valvavan_x the height component, despite their names.
      if ((valvavan_y <= val_y || Calc.IsNearValue(valvavan_y, val_y)) &&
          (valvavan_x <= val_x || Calc.IsNearValue(valvavan_x, val_x)))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// 矩形上の線分上の点を取得する
    /// </summary>
    /// <param name="s">線分の始点</param>
    /// <param name="e">線分の終点</param>
    /// <param name="crossPoint">矩形線分上の点</param>
    /// <returns>交点 矩形線分上の点が矩形線分上にあるかどうかで返す</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetCrossPointOnSegment(Point s, Point e, ref Point crossPoint)
    {
      Point vec = e - s;
      // The plane crossing of the whole line through s and e must lie inside the rectangle first;
      // its parameter along s to e must then fall between 0 at s and 1 at e, both ends included.
      if (!GetCrossPoint(s, vec, ref crossPoint))
      {
        return false;
      }

      double t = Line.GetProjectInterpolater(s, e, crossPoint);
      if (t >= 0.0 && t <= 1.0)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// XY平面上で矩形線分上の点を取得する
    /// </summary>
    /// <param name="s">矩形線分の始点</param>
    /// <param name="e">矩形線分の終点</param>
    /// <returns>交点点配列</returns>
    public PointArray GetCrossPointOnSegmentXY(Point s, Point e)
    {
      // Each edge is tested against the segment in XY, and a crossing is kept only when it lies
      // within both, parameters 0 to 1 inclusive. The stored point is rebuilt as s + (e - s) * ts,
      // so its Z is interpolated along the input segment rather than taken from the edge.
      PointArray crossPoints = new PointArray();
      Point crossPoint = new Point();
      for (int i = 0; i < 4; ++i)
      {
        Line line = this[i];
        if (line.GetCrossPointXY(s, e, ref crossPoint))
        {
          double ts, te;

          // lines
          Point direction = e - s;
          ts = Line.GetProjectInterpolaterXY(s, e, crossPoint);
          te = Line.GetProjectInterpolaterXY(this[i].S, this[i].E, crossPoint);
          if (ts >= 0 && ts <= 1 && te >= 0 && te <= 1)
          {
            Point point = s + direction * ts;
            crossPoints.Add(point);
          }
        }
      }

      // Removing same point
      for (int i = 1; i < crossPoints.Count; ++i)
      {
        // A segment through a corner crosses two edges at the same spot, so each later point
        // within 0.001 in XY of an earlier one is removed; i is decremented so the element
        // shifting into its slot is still checked.
        Point key = crossPoints[i];
        for (int j = 0; j < i; ++j)
        {
          Point p = crossPoints[j] - key;
          if (p.IsNearXY(0.001))
          {
            crossPoints.RemoveAt(i);
            --i;
            break;
          }
        }
      }

      return crossPoints;
    }

    /// <summary>
    /// XY平面で矩形の辺と線分の延長線の交点を取得する
    /// </summary>
    /// <param name="s">矩形線分の始点</param>
    /// <param name="e">矩形線分の終点</param>
    /// <returns>交点配列</returns>
    public PointArray GetCrossPointOnEdgeLineProlongationSegmentXY(Point s, Point e)
    {
      // Only the edge parameter is limited to 0 to 1 here: the crossing may lie anywhere on the
      // infinite line through s and e, before s or past e.
      PointArray crossPoints = new PointArray();
      Point crossPoint = new Point();
      for (int i = 0; i < 4; ++i)
      {
        Line line = this[i];
        if (line.GetCrossPointXY(s, e, ref crossPoint))
        {
          // lines
          Point direction = e - s;
          // te may be negative or above 1, in which case s + direction * te lands on the extension
          // of the input segment.
          double te = Line.GetProjectInterpolaterXY(s, e, crossPoint);
          double ty = Line.GetProjectInterpolaterXY(this[i].S, this[i].E, crossPoint);
          if (ty >= 0 && ty <= 1)
          {
            Point address = direction * te;
            Point point = s + address;
            crossPoints.Add(point);
          }
        }
      }

      // Removing same point
      for (int i = 1; i < crossPoints.Count; ++i)
      {
        // Duplicate removal works as in GetCrossPointOnSegmentXY.
        Point key = crossPoints[i];
        for (int j = 0; j < i; ++j)
        {
          Point p = crossPoints[j] - key;
          if (p.IsNearXY(0.001))
          {
            crossPoints.RemoveAt(i);
            --i;
            break;
          }
        }
      }

      return crossPoints;
    }

    /// <summary>
    /// XY平面で矩形の辺の延長線と線分の延長線の交点を取得する
    /// </summary>
    /// <param name="s">矩形線分の始点</param>
    /// <param name="e">矩形線分の終点</param>
    /// <returns>交点配列</returns>
    public PointArray GetCrossPointOnProlongationSegmentXY(Point s, Point e)
    {
      // Neither parameter is limited: each edge for which GetCrossPointXY reports a crossing
      // contributes one point, at most four before points within 0.001 of an earlier one are
      // removed.
      PointArray crossPoints = new PointArray();
      Point crossPoint = new Point();
      for (int i = 0; i < 4; ++i)
      {
        Line line = this[i];
        if (line.GetCrossPointXY(s, e, ref crossPoint))
        {
          // lines
          Point direction = e - s;
          double te = Line.GetProjectInterpolaterXY(s, e, crossPoint);
          Point address = direction * te;
          Point point = s + address;
          crossPoints.Add(point);
        }
      }

      // Removing same point
      for (int i = 1; i < crossPoints.Count; ++i)
      {
        Point key = crossPoints[i];
        for (int j = 0; j < i; ++j)
        {
          Point p = crossPoints[j] - key;
          if (p.IsNearXY(0.001))
          {
            crossPoints.RemoveAt(i);
            --i;
            break;
          }
        }
      }

      return crossPoints;
    }

    /// <summary>
    /// 矩形の四隅の点配列を取得する
    /// </summary>
    /// <returns>四隅の点配列</returns>
    public PointArray GetEdgePointArray()
    {
      // Corners are computed directly from the half-size offsets, in the same order as get_Edge:
      // right-top, left-top, left-bottom, right-bottom.
      PointArray points = new PointArray();
      Point wid = Vector * (Width * 0.5);
      Point hei = this.YVector * (Height * 0.5);
      Point pt;

      pt = Center + wid + hei;
      points.Add(pt);
      pt = Center - wid + hei;
      points.Add(pt);
      pt = Center - wid - hei;
      points.Add(pt);
      pt = Center + wid - hei;
      points.Add(pt);

      return points;
    }

    /// <summary>
    /// 矩形の四隅の Point2D 配列を取得する
    /// </summary>
    /// <returns>四隅の点配列</returns>
    public Point2DArray GetEdgePoint2DArray()
    {
      // Converts the same four corners, in the same order, into a Point2DArray.
      return new Point2DArray(GetEdgePointArray());
    }

    /// <summary>
    /// 矩形の横に辺と平行に等分になるように中心点の配列を取得する
    /// </summary>
    /// <param name="n">分割数</param>
    /// <returns>中心点の配列</returns>
    public PointArray GetCenterPointArray(int n)
    {
      PointArray points = new PointArray();
      // A count of zero or less returns just Center rather than an empty array.
      if (n <= 0)
      {
        points.Add(this.Center);
        return points;
      }

      double width = Width;
      Point vec = Vector;
      // Points start at the left-side midpoint and step width / (n + 1) along Vector n times;
      // Width 100 and n = 3 give a step of 25 and points at -25, 0 and +25 from Center. Only the
      // number of passes matters, since i is not used.
      Point pt = Center - vec * width / 2.0;

      width = width / (n + 1);
      for (int i = n; i > 0; --i)
      {
        Point add = vec * width;
        pt += add;
        points.Add(pt);
      }
      return points;
    }

    /// <summary>
    /// 矩形の中に指定分割数で等分になるように点の配列を取得する
    /// </summary>
    /// <param name="n">分割数</param>
    /// <returns>点の配列</returns>
    public PointArray GetEvenlySpacePointArray(int n)
    {
      // First chooses how many points each row gets (wn, one entry per row from top to bottom),
      // then lays the rows out evenly over the height.
      const int ThresholdCount = 6;// 縦横比のしきい値
      const double Epsilon = 0.001;

      double dX;
      List<int> wn = new List<int>();

      // ThresholdCount / 2 is integer division, so below six points the test reads Width <= Height
      // * 3; a request for 4 or 5 points on a rectangle no wider than three times its height
      // becomes rows [2, 2] or [2, 1, 2].
      if (n < ThresholdCount)
      {
        // 横幅に指定値のみ設定
        if (n >= 4 && Width <= Height * (ThresholdCount / 2))
        {
          // 横幅が狭い時は２段にする
          if (n == 4)
          {
            wn.Add(2);
            wn.Add(2);
          }
          else
          {
            wn.Add(2);
            wn.Add(1);
            wn.Add(2);
          }
        }
        else
        {
          // Every other case below six, including n of zero or less, uses a single row of n; a
          // non-positive n then yields no points.
          wn.Add(n);
        }
      }
      else
      {
        // 幅広すぎる時は分割数を一段ずつ上げる
        double height = Height;
        // With six or more points and a height above 0.001, the row length sqrtWidth comes from
        // sqrt(Width / Height * n) and the row limit sqrtHeight from sqrt(Height / Width * n),
        // both passed through Calc.RoundUp. Width 200, Height 100 and n = 6 give about 3.46 and
        // 1.73, and with those rounded up to 4 and 2 the rows are [4, 2].
        if (height > Epsilon)
        {
          int colCount = n;
          double dN = n;
          int sqrtWidth = Convert.ToInt32(Calc.RoundUp(System.Math.Sqrt(Width / height * dN), 0));
          int sqrtHeight = Convert.ToInt32(Calc.RoundUp(System.Math.Sqrt(Height / Width * dN), 0));
          for (int j = 0; j < sqrtHeight; ++j)
          {
            // Each row takes sqrtWidth points, the last one takes what remains, and no more than
            // sqrtHeight rows are made.
            if (colCount <= 0)
              break;
            if (sqrtWidth < colCount)
              wn.Add(sqrtWidth);
            else
              wn.Add(colCount);
            colCount -= sqrtWidth;
          }
        }
        else
        {
          // A height of 0.001 or less keeps one row of n points, and Width / height is never
          // evaluated.
          wn.Add(n);
        }
      }

      // 横に関しては等分に(左から順番に)
      PointArray points = new PointArray();
      double wDiv = 0.0;
      Point wVec;
      Point wPt;

      // 縦
      double hDiv = Height / wn.Count;
      // Each row is Height / rows tall with its points on the row's middle line, the first half a
      // row below vertex 1, the left-top corner; hPt tracks the left-edge position of the current
      // row.
      Point hVec = YVector * (hDiv * 0.5);
      Point hPt = get_Edge(1) - hVec;
      dX = 0.0;
      for (int i = 0; i < wn.Count; ++i)
      {
        // 横
        if (n >= ThresholdCount)
        {
          // 6以上の時は最初の値のみ参照する
          if (i == 0)
          {
            // From six points up the column spacing comes from the first row only, so a shorter
            // last row lines up under the first row's columns from the left: [4, 2] on Width 200
            // gives a step of 50, and the second row's two points sit under the first two columns.
            dX = wn[0];
            wDiv = Width / dX;
          }
        }
        else
        {
          // Below six points each row divides the width by its own count, which centers it; in [2,
          // 1, 2] the middle row's single point lands at mid-width.
          dX = wn[i];
          wDiv = Width / dX;
        }
        wVec = Vector * (wDiv * 0.5);
        wPt = hPt + wVec;
        for (int j = 0; j < wn[i]; ++j)
        {
          points.Add(wPt);
          Point addVec = Vector * wDiv;
          wPt += addVec;
        }
        // Steps down one row along YVector.
        hPt -= YVector * hDiv;
      }
      return points;
    }

    /// <summary>
    /// 指定した点に近い矩形の辺の外向き方向ベクトルを取得する
    /// </summary>
    /// <param name="point">位置</param>
    /// <returns>ベクトル</returns>
    public Point GetVector(Point point)
    {
      // The offsets along Vector and YVector are compared as fractions of the half sizes, and the
      // axis with the larger fraction is returned, signed toward the point. With Width 100, Height
      // 50 and offsets 40 and 10, 0.8 beats 0.4 and +Vector is returned. Ties go to the width
      // axis, and a component of exactly zero gives the negative direction because only > 0 counts
      // as positive.
      Point result = new Point();
      Point p0 = point - this.Center;

      double valvavanVX = p0.ComponentsOfVector(this.Vector);
      double valvavanVY = p0.ComponentsOfVector(this.YVector);

      double val_x = this.Width * 0.5;
      double scale_x = System.Math.Abs(valvavanVX) / val_x;
      double val_y = this.Height * 0.5;

      if (scale_x < (System.Math.Abs(valvavanVY) / val_y))
      {
        if (valvavanVY > 0.0)
        {
          result = this.YVector;
        }
        else
        {
          result = -this.YVector;
        }
      }
      else
      {
        if (valvavanVX > 0.0)
        {
          result = this.Vector;
        }
        else
        {
          result = -this.Vector;
        }
      }
      return result;
    }

    /// <summary>
    /// 矩形の角丸の円弧を取得する
    /// </summary>
    /// <param name="index">コーナーの index。0:右上, 1:左上, 2:左下, 3:右下 で指定する。</param>
    /// <param name="radius">半径</param>
    /// <returns></returns>
    public Arc GetEdgeArc(int index, double radius)
    {
      // The quarter arc shares this plane and axes with a 90-degree sweep; StartAngle is index *
      // 90 for 1 to 3 and 0 otherwise, so corner 0 covers 0 to 90 and corner 2 covers 180 to 270.
      Arc result = new Arc();
      result.Center = this.Center;
      result.Normal = this.Normal;
      result.Vector = this.Vector;
      result.Radius = radius;
      result.StartAngle = 0.0;
      result.SweepAngle = 90.0;
      switch (index)
      {
        case 1:
        case 2:
        case 3:
          result.StartAngle = (double)index * 90.0;
          break;
        default:
          break;
      }
      switch (index)
      {
        case 1:
        case 2:
          // The arc center is pulled in from the corner by radius along both axes; for corner 2 of
          // a 100 by 50 rectangle with radius 5 it is Center - Vector * 45 - YVector * 20.
          result.Center -= this.Vector * ((this.Width * 0.5) - radius);
          break;
        default:
          result.Center += this.Vector * ((this.Width * 0.5) - radius);
          break;
      }
      switch (index)
      {
        case 2:
        case 3:
          result.Center -= this.YVector * ((this.Height * 0.5) - radius);
          break;
        default:
          result.Center += this.YVector * ((this.Height * 0.5) - radius);
          break;
      }
      return result;
    }

    /// <summary>
    /// 矩形の角丸の間の線分を取得する
    /// </summary>
    /// <param name="index">辺の index。0:上, 1:左, 2:下, 3:右 で指定する。</param>
    /// <param name="radius">半径</param>
    /// <returns></returns>
    public Line GetEdgeLine(int index, double radius)
    {
      // Each side keeps the direction used by the edge indexer but is shortened by radius at both
      // ends, matching the insets of GetEdgeArc: 1 runs down the left, 2 left to right along the
      // bottom, 3 up the right, and any other index takes the top from right to left.
      Line result = new Line();
      if (index == 1)
      {
        Point wid = Vector * (Width * 0.5);
        Point hei = YVector * ((Height * 0.5) - radius);

        Point s = Center - wid + hei;
        result.S = s;
        Point e = Center - wid - hei;
        result.E = e;
      }
      else if (index == 2)
      {
        Point wid = Vector * ((Width * 0.5) - radius);
        Point hei = YVector * (Height * 0.5);

        Point s = Center - wid - hei;
        result.S = s;
        Point e = Center + wid - hei;
        result.E = e;
      }
      else if (index == 3)
      {
        Point wid = Vector * (Width * 0.5);
        Point hei = YVector * ((Height * 0.5) - radius);

        Point s = Center + wid - hei;
        result.S = s;
        Point e = Center + wid + hei;
        result.E = e;
      }
      else
      {
        Point wid = Vector * ((Width * 0.5) - radius);
        Point hei = YVector * (Height * 0.5);

        Point s = Center + wid + hei;
        result.S = s;
        Point e = Center - wid + hei;
        result.E = e;
      }
      return result;
    }

    /// <summary>
    /// 矩形内部の線を描画する為の配列を取得する
    /// </summary>
    /// <param name="pattern"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public List<Line> GetLines(int pattern, double value)
    {
      // Builds lines inside the rectangle by pattern: 0 a center cross with optional parallel
      // lines, 1 the two diagonals, 2 a two-segment arrow sign, 3 four spokes toward the corners,
      // 4 diagonal hatching spaced by value. Any other pattern, or pattern 4 with value of zero or
      // less, returns null instead of a list.
      var result = new List<Line>();
      Line line = new Line();

      // 窪み部分の配列
      List<Line> dentLineList;
      if (pattern == 0)
      {// 十字
        // result[0] is the vertical center line from Top to Bottom and result[1] the horizontal
        // one from Left to Right; the loops below copy these two, so their positions in the list
        // matter.
        result.Add(new Line(this.Top, this.Bottom));
        result.Add(new Line(this.Left, this.Right));

        double wid = value;
        // Extra vertical lines are added in pairs at ±value, ±2·value and so on along Vector while
        // the offset stays below half the width; Width 100 and value 20 give offsets ±20 and ±40.
        // A value of zero or less adds none.
        if (value < Width * 0.5)
        {
          while (value > 0.0)
          {
            Point hVec = this.Vector * wid;
            line.S = result[0].S + hVec;
            line.E = result[0].E + hVec;
            result.Add(line);
            line.S = result[0].S - hVec;
            line.E = result[0].E - hVec;
            result.Add(line);
            wid += value;
            if (wid >= Width * 0.5)
              break;
          }
        }

        double hei = value;
        // Horizontal lines are added the same way along YVector while the offset stays below half
        // the height.
        if (value < Height * 0.5)
        {
          while (value > 0.0)
          {
            Point wVec = YVector * hei;
            line.S = result[1].S + wVec;
            line.E = result[1].E + wVec;
            result.Add(line);
            line.S = result[1].S - wVec;
            line.E = result[1].E - wVec;
            result.Add(line);
            hei += value;
            if (hei >= Height * 0.5)
              break;
          }
        }
      }
      else if (pattern == 1)
      {// ×
        // Diagonals run from vertex 0 to 2 and from 1 to 3.
        line.S = Edges[0];
        line.E = Edges[2];
        result.Add(line);
        line.S = Edges[1];
        line.E = Edges[3];
        result.Add(line);
      }
      else if (pattern == 2)
      {// ←
        var c = Center;
        Point vX = this.Vector;
        Point vY = this.YVector;
        // The arrow size r is a quarter of the width, taken before the axes may be swapped.
        var r = Width * 0.25;

        // When Vector has a smaller global X component than YVector, the axes are swapped so vX is
        // the one nearer global X; vY is then flipped to have a non-negative global Y component.
        if (System.Math.Abs(Point.XVector.ComponentsOfVector(this.Vector)) < System.Math.Abs(Point.XVector.ComponentsOfVector(this.YVector)))
        {// 縦長の場合
          vY = this.Vector;
          vX = this.YVector;
        }
        if (Point.YVector.ComponentsOfVector(vY) < 0)
        {// 逆方向時確認
          vY = -vY;
        }

        // The base point is shifted a quarter of r toward -vY, and the shaft runs from c + vY·r to
        // c - vY·r.
        var vOffset = vY * r / 4.0 ;// 中央位置補正

        c -= vOffset;
        line.S = c + (vY * r);
        line.E = c - (vY * r);
        result.Add(line);

        // The second segment is centered on the shaft's start and spans r either side along vX:
        // its end is set from the old start first, then the start itself is moved.
        var o = vX * r;
        line.E = line.S - o;
        o = vX * r;
        line.S = line.S + o;
        result.Add(line);
      }
      else if (pattern == 3)
      {// ＊
        // Each spoke aims from Center toward a corner, and its start is advanced along line.Vector
        // scaled by half the width.
        double lon = Width * 0.5;

        for (int i = 0; i < 4; ++i)
        {
          line.S = Center;
          line.E = Edges[i];
          Point addVec = line.Vector * lon;
          line.S += addVec;
          result.Add(line);
        }
      }
      else if (pattern == 4 && value > 0.0)
      {// ＼＼＼
        // Pattern 4 works in a local frame with the long side along X: vec is the long-side
        // direction, eliWidth half the long side and eliHeight half the short side.
        double eliHeight = 0.0, eliWidth = 0.0;
        Point vec = this.Vector;
        eliHeight = Height * 0.5;
        eliWidth = Width * 0.5;
        if (Width < Height)
        {
          vec = YVector;
          eliHeight = Width * 0.5;
          eliWidth = Height * 0.5;
        }

        // 45deg 方向の点を取る（単位円上で(sqrt2,sqrt2)/2）
        double sqrtWid = value / System.Math.Cos(0.78539816339744828);// PI / 4

        // sqrtWid is value / cos(45°), the X spacing between 45-degree lines whose perpendicular
        // spacing is value; value 10 gives about 14.14.
        Point pt = new Point();
        pt.X = 0.0;
        pt.Y = 0.0;
        pt.Z = 0.0;

        Point pt2 = new Point();
        pt2.X = 0.0;
        pt2.Y = 0.0;
        pt2.Z = 0.0;

        double width = eliWidth + eliHeight;
        dentLineList = new List<Line>();
        // Starting from the central diagonals, each pass adds lines shifted by sqrtWid to the
        // right (x) and to the left (x2), and passes continue while eliWidth + eliHeight minus the
        // passes done stays above sqrtWid.
        if (width > sqrtWid)
        {
          double x = pt.X;
          double x2 = pt2.X;
          do
          {
            x += sqrtWid;
            double dx = x;
            pt.X = x;
            x2 -= sqrtWid;
            double dy = x2;
            pt2.X = x2;
            // Each line runs at 45 degrees from (dx + eliHeight, eliHeight) to (dx - eliHeight,
            // -eliHeight), spanning the short side; when its upper end passes eliWidth it slides
            // back along the diagonal by the overshoot s. With eliWidth 50, eliHeight 20 and dx
            // 40, S goes from (60, 20) to (50, 10).
            line.S = new Point(eliHeight + dx, eliHeight + pt.Y, pt.Z);
            line.E = new Point(dx - eliHeight, pt.Y - eliHeight, pt.Z);
            double s = line.S.X - eliWidth;
            if (s > 0.0)
            {
              line.S.X = line.S.X - s;
              line.S.Y = line.S.Y - s;
            }
            dentLineList.Add(line);
            // The same line with Reverse applied on the Y flag only is added as well.
            line.S.Reverse(false, true, false);
            line.E.Reverse(false, true, false);
            dentLineList.Add(line);
            line.S = new Point(eliHeight + dy, eliHeight + pt2.Y, pt2.Z);
            line.E = new Point(dy - eliHeight, pt2.Y - eliHeight, pt2.Z);
            // Lines shifted left are clipped the same way at their lower end when it passes
            // -eliWidth.
            s = line.E.X + eliWidth;
            if (s < 0.0)
            {
              line.E.X = line.E.X - s;
              line.E.Y = line.E.Y - s;
            }
            dentLineList.Add(line);
            line.S.Reverse(false, true, false);
            line.E.Reverse(false, true, false);
            dentLineList.Add(line);
            width -= sqrtWid;
          }
          while (width > sqrtWid);
        }

        // 窪み部分を個別に作成する。
        line.S = new Point(eliHeight, eliHeight, pt.Z);
        // The two central diagonals through the local origin are added after all shifted lines.
        line.E = new Point(-eliHeight, -eliHeight, pt.Z);
        dentLineList.Add(line);
        line.S.Reverse(false, true, false);
        line.E.Reverse(false, true, false);
        dentLineList.Add(line);

        // Each local line is turned into the rectangle's plane by Matrix.FromPlane with this
        // Normal and the long-side direction, then moved by Center, since the local frame is
        // centered on the origin.
        Matrix planeToPlane = Matrix.FromPlane(this.Normal, vec);
        // 作成した値を加工する
        for (int i = 0; i < dentLineList.Count; ++i)
        {
          Line qCont = dentLineList[i];
          Line value2 = dentLineList[i];
          line.S = qCont.S;
          line.E = value2.E;

          // vector maneuver
          line.S *= planeToPlane;
          line.E *= planeToPlane;
          Point distance = Center;
          line.S += distance;
          line.E += distance;

          result.Add(line);
        }
      }
      else
      {
        return null;
      }

      return result;
    }

    /// <summary>
    /// 矩形の中で指定されたベクトルに対して横断する最大長さ線分を取得する
    /// </summary>
    /// <param name="vecotr">中央に直交するベクトル</param>
    /// <returns>ベクトル線分</returns>
    public Line GetOnCenterMaximalLine(Point vecotr)
    {
      Line spRes;
      // The scan direction lies in the rectangle's plane, perpendicular to vecotr, and is made
      // unit length so maxLen is a true distance.
      Point vec = Point.Cross(vecotr, this.Normal);
      vec = vec.UnitVector();

      Line view = new Line();
      view.S = this.Center;
      view.E = this.Center + vec;
      // Each vertex is projected onto the line through Center along vec, and the farthest
      // projection sets the half length; for an axis-aligned 100 by 50 rectangle with vec along a
      // unit Vector it is 50.
      Point gcp = view.Project(get_Edge(0));
      Point nGcp = gcp - this.Center;
      double maxLen = nGcp.Length();
      for (int i = 1; i < 4; ++i)
      {
        gcp = view.Project(get_Edge(i));
        nGcp = gcp - this.Center;
        double len = nGcp.Length();
        if (maxLen < len)
        {
          maxLen = len;
        }
      }
      Point edge;
      edge = vec * maxLen;
      Point spTempEdge = this.Center - edge;
      edge = vec * maxLen;
      Point spTemp2Edge = this.Center + edge;
      // The result starts on the +vec side and ends on the -vec side.
      spRes = new Line(spTemp2Edge, spTempEdge);

      return spRes;
    }

    /// <summary>
    /// 矩形の線分情報を返す。矩形の視線方向での線分情報を取得する。
    /// </summary>
    /// <param name="vecotr">ベース方向となるベクトル位置</param>
    /// <returns>該当の線分情報</returns>
    public Line GetSeemingLine(Point vecotr)
    {
      // vecotr is treated as an offset from Center; Plane.GetAngle, given Center, Normal and
      // Vector, turns that point into the angle that selects the diagonal.
      Point seemingPoint = this.Center + vecotr;
      return GetSeemingLine(Plane.GetAngle(this.Center, this.Normal, this.Vector, seemingPoint));
    }

    /// <summary>
    /// 矩形の線分情報を返す。矩形の視線方向(角度)での線分情報を取得する。
    /// </summary>
    /// <param name="angle">ベース方向となるベクトル位置</param>
    /// <returns>該当の線分情報</returns>
    public Line GetSeemingLine(double angle)
    {
      // After Angle.Revise360 the quadrant picks a diagonal, lower bounds included: below 90 from
      // vertex 3 to 1, below 180 from 0 to 2, below 270 from 1 to 3, otherwise from 2 to 0.
      // Exactly 90 therefore takes the second case.
      angle = Angle.Revise360(angle);
      Line seemingLine = new Line();

      if (angle < 90)
      {
        Point ceP = get_Edge(3);
        seemingLine.S = ceP;
        Point ceE = get_Edge(1);
        seemingLine.E = ceE;

      }
      else if (angle < 180)
      {
        Point ceB = get_Edge(0);
        seemingLine.S = ceB;
        Point ceP = get_Edge(2);
        seemingLine.E = ceP;
      }
      else if (angle < 270)
      {
        Point ceD = get_Edge(1);
        seemingLine.S = ceD;
        Point ceP = get_Edge(3);
        seemingLine.E = ceP;
      }
      else
      {
        Point ceP = get_Edge(2);
        seemingLine.S = ceP;
        Point ceB = get_Edge(0);
        seemingLine.E = ceB;
      }

      return seemingLine;
    }

    /// <summary>
    /// 矩形を XY 平面に射影したときに手前に見える線分を取得する
    /// </summary>
    /// <returns>矩形の線分情報</returns>
    public Line GetSeemingLineXY()
    {
      // The global Z axis is the viewing direction.
      Point zVec = Point.ZVector;
      return GetSeemingLine(zVec);
    }

    /// <summary>
    /// 矩形を XY 平面に射影したときに手前に見える折線を取得する
    /// </summary>
    /// <returns>矩形の線分情報</returns>
    public PointArray GetSeemingPolylineXY()
    {
      PointArray polyLine = new PointArray();

      // Z方向から見た時の角度を求める
      Point zVec = Point.ZVector;
      Point seemingPoint = this.Center + zVec;
      // Uses the same quadrants as GetSeemingLine but returns the quadrant's two vertices plus the
      // next one only when the angle is strictly past the quadrant start: exactly 0 gives vertices
      // 3 and 0, while 45 gives 3, 0 and 1.
      double angle = Angle.Revise360(Plane.GetAngle(this.Center, this.Normal, this.Vector, seemingPoint));

      if (angle < 90)
      {
        Point ceP = get_Edge(3);
        polyLine.Add(ceP);
        Point ceE = get_Edge(0);
        polyLine.Add(ceE);
        if (angle > 0)
        {
          Point ceEF = get_Edge(1);
          polyLine.Add(ceEF);
        }
      }
      else if (angle < 180)
      {
        Point ceB = get_Edge(0);
        polyLine.Add(ceB);
        Point ceC = get_Edge(1);
        polyLine.Add(ceC);
        if (angle > 90)
        {
          Point ceP = get_Edge(2);
          polyLine.Add(ceP);
        }
      }
      else if (angle < 270)
      {
        Point ceD = get_Edge(1);
        polyLine.Add(ceD);
        Point ceP = get_Edge(2);
        polyLine.Add(ceP);
        if (angle > 180)
        {
          Point ceP1 = get_Edge(3);
          polyLine.Add(ceP1);
        }
      }
      else
      {
        Point ceP = get_Edge(2);
        polyLine.Add(ceP);
        Point ceP1 = get_Edge(3);
        polyLine.Add(ceP1);
        if (angle > 270)
        {
          Point ceP2 = get_Edge(0);
          polyLine.Add(ceP2);
        }
      }

      return polyLine;
    }

    /// <summary>
    /// XY平面に射影した時の指定した矩形と自身矩形の包含関係を判定する
    /// </summary>
    /// <param name="rc">判定矩形</param>
    /// <returns>包含関係判定結果</returns>
    public SpatialResult SpatialXY(Rectangle rc)
    {
      SpatialResult res = SpatialResult.None;
      return res;
    }

    /// <summary>
    /// XY平面に射影した時の指定した点と自身矩形の包含関係を判定する
    /// </summary>
    /// <param name="p">点</param>
    /// <param name="epsilon">許容誤差</param>
    /// <returns>包含関係判定結果</returns>
    public SpatialResult SpatialXY(Point p, double epsilon)
    {
      // The point's offsets from Center along Vector and YVector come from Point.Valvavan as
      // absolute values and are compared with the half sizes.
      SpatialResult spatialRs = SpatialResult.None;
      double halfWidth, halfHeight, innerHeight, innerWidth;

      // 矩形中心
      Point pp = Center;
      Point vector;
      bool isWidthLimit, isHeightLimit;

      // width
      vector = Vector;
      innerWidth = System.Math.Abs(Point.Valvavan(p - pp, vector));
      halfWidth = Width * 0.5;

      // height
      vector = YVector;
      innerHeight = System.Math.Abs(Point.Valvavan(p - pp, vector));
      halfHeight = Height * 0.5;

      // An offset within epsilon of its half size counts as on that limit; both limits together
      // mean a corner, flagged OnLine | OnEdge, while a single limit counts as OnLine only when
      // the other offset is strictly inside.
      isWidthLimit = Calc.IsNearValue(innerWidth, halfWidth, epsilon);
      isHeightLimit = Calc.IsNearValue(innerHeight, halfHeight, epsilon);
      if (isWidthLimit || isHeightLimit)
      {
        if (isWidthLimit && isHeightLimit)
        {
          spatialRs = SpatialResult.OnLine | SpatialResult.OnEdge;
        }
        else
        {
          if ((isWidthLimit && innerHeight < halfHeight) ||
              (isHeightLimit && innerWidth < halfWidth))
          {
            spatialRs = SpatialResult.OnLine;
          }
        }
      }

      // InSide or OutSide is always added using strict comparisons, so a point exactly on an edge
      // comes back as OnLine | OutSide.
      if (innerWidth < halfWidth && innerHeight < halfHeight)
      {
        spatialRs |= SpatialResult.InSide;
      }
      else
      {
        spatialRs |= SpatialResult.OutSide;
      }
      return spatialRs;
    }

    /// <summary>
    /// XY平面に射影した時の指定した点と自身矩形の包含関係を判定する
    /// </summary>
    /// <param name="p">点</param>
    /// <returns>包含関係判定結果</returns>
    public SpatialResult SpatialXY(Point p)
    {
      // The named argument fixes the tolerance at 0.001.
      return SpatialXY(p, epsilon: 0.001/*0.001 mm*/);
    }

    /// <summary>
    /// Scale and Move
    /// </summary>
    /// <param name="s">Scale</param>
    public void op_MultiplicationAssignment(double s)
    {
      // Scales about the origin exactly as Scale does.
      Scale(s);
    }

    /// <summary>
    /// Rotate and Move
    /// </summary>
    /// <param name="mat">Rotating matrix</param>
    public void op_MultiplicationAssignment(Matrix mat)
    {
      // Transforms Center, Normal and Vector exactly as Rotate does.
      Rotate(mat);
    }

    /// <summary>
    /// Move
    /// </summary>
    /// <param name="p"></param>
    public void op_AdditionAssignment(Point p)
    {
      // Translates by p, the same as Move.
      this.Center += p;
    }

    // 演算子 (*=, += もこれで使える)
    public static Rectangle operator *(Rectangle r, Matrix mat) { r.op_MultiplicationAssignment(mat); return r; }
    /// <summary>
    /// r arrives as a copy of the struct, so these operators change and return that copy and leave
    /// the operand untouched.
    /// </summary>
    public static Rectangle operator *(Rectangle r, double s) { r.op_MultiplicationAssignment(s); return r; }
    public static Rectangle operator +(Rectangle r, Point p) { r.op_AdditionAssignment(p); return r; }

    /// <summary>
    /// 大きさを持たないこと
    /// </summary>
    /// <returns>幅・高さともにほぼ 0</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsZeroSize(double epsilon)
    {
      // Both sizes must be near zero; a 0 by 10 rectangle is not zero size.
      if (Calc.IsNearZero(this.Width, epsilon) &&
          Calc.IsNearZero(this.Height, epsilon))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// 大きさを持たないこと
    /// </summary>
    /// <returns>幅・高さともにほぼ 0</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsZeroSize()
    {
      return IsZeroSize(0.001);
    }

    /// <summary>
    /// より大きい矩形であること
    /// </summary>
    /// <param name="baserect">比較矩形</param>
    /// <returns>より大きい</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsLargeSize(Rectangle baserect)
    {
      // Width decides first and Height only breaks a near tie, and when both are near equal the
      // result is false; Width 10 against 9 gives true whatever the heights.
      bool result = false;
      if (!Calc.IsNearValue(this.Width, baserect.Width))
      {
        result = this.Width > baserect.Width;
      }
      else if (!Calc.IsNearValue(this.Height, baserect.Height))
      {
        result = this.Height > baserect.Height;
      }
      return result;
    }

    /// <summary>
    /// サイズ等しいかどうか
    /// </summary>
    /// <param name="baserect">比較矩形</param>
    /// <returns>サイズ判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsEqualSize(Rectangle baserect)
    {
      // Only the sizes are compared; position and orientation are ignored.
      if (Calc.IsNearValue(this.Width, baserect.Width) &&
          Calc.IsNearValue(this.Height, baserect.Height))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// 比較矩形にほぼ等しい矩形であること
    /// </summary>
    /// <param name="baserect">比較矩形</param>
    /// <returns>ほぼ等しい</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsNear(Rectangle baserect, double epsilon)
    {
      Point vector;

      // ほぼ等しいか
      vector = this.Center - baserect.Center;
      // Center, Normal and Vector must each differ by a vector that IsNear(epsilon) accepts and
      // both sizes must be within epsilon, with the first failure returning false. Vectors are
      // compared as stored, so a flipped Normal or Vector fails even when the outlines coincide.
      if (!vector.IsNear(epsilon))
      {
        return false;
      }

      vector = this.Normal - baserect.Normal;
      if (!vector.IsNear(epsilon))
      {
        return false;
      }

      vector = this.Vector - baserect.Vector;
      if (!vector.IsNear(epsilon))
      {
        return false;
      }

      if (!Calc.IsNearValue(this.Width, baserect.Width, epsilon))
      {
        return false;
      }

      if (!Calc.IsNearValue(this.Height, baserect.Height, epsilon))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 比較矩形にほぼ等しい矩形であること
    /// </summary>
    /// <param name="baserect">比較矩形</param>
    /// <returns>ほぼ等しい</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsNear(Rectangle baserect)
    {
      return IsNear(baserect, 0.001);
    }

    /// <summary>
    /// 矩形の大きさを反転する
    /// </summary>
    public void ReverseSize()
    {
      // Swaps Width and Height and sets Vector to -YVector so the outline stays in place: with
      // Normal Z and Vector X the new Vector is -Y and the new YVector (Z × -Y) is +X, so the new
      // width lies along the old height axis.
      double backupWidth = this.Width;
      this.Width = this.Height;
      this.Height = backupWidth;
      this.Vector = -this.YVector;
    }

    /// <summary>
    /// 矩形で指定された辺線の移動で長さを変更する
    /// </summary>
    /// <param name="edgeLineIndex">矩形の辺の index。0:上, 1:左, 2:下, 3:右 で指定する。</param>
    /// <param name="value">移動距離</param>
    public void MoveEdgeLine(int edgeLineIndex, double value)
    {
      // validate range
      edgeLineIndex = (edgeLineIndex <= 3) ? edgeLineIndex : 0;

      // Moves one edge by value along its outward axis while the opposite edge stays: Center
      // shifts by half of value and the size grows by value. Edges 1 and 3 change Width and all
      // other indexes change Height; indexes above 3 become 0, and negative ones land in the
      // default case as the top edge.
      switch (edgeLineIndex)
      {
        case 1:
        case 3:
          {
            // For the right edge (3) a positive value moves it outward along Vector; for the left
            // edge (1) the sign flips so a positive value still moves it outward.
            int sign = 1;
            if (edgeLineIndex == 1)
            {
              sign = -sign;
            }
            Point vWid = Vector * value * sign / 2.0;
            Center += vWid;

            // MinWidth limit
            double minv = -value;
            double width = Width;
            // When value would pull the edge past the opposite one, the axis flips and the size
            // becomes the overshoot: Width 10 with value -15 gives minv 15, a negated Vector and
            // Width 5. Negating Vector also negates YVector, since it is Normal × Vector.
            if (width < minv)
            {
              Vector = -Vector;
              Width = minv - Width;
            }
            else
            {
              Width = width + value;
            }
            break;
          }
        default:
          {
            // The bottom edge (2) uses sign -1, so a positive value moves it down along -YVector;
            // the top moves up.
            int sign = -1;
            if (edgeLineIndex != 2)
            {
              sign = -sign;
            }
            Point vHei = YVector * value * sign / 2.0;
            Center += vHei;

            // MinHeight limit
            double minv = -value;
            double height = this.Height;
            // The same overshoot rule applies to Height, and Vector is negated here as well, which
            // flips YVector with it.
            if (height < minv)
            {
              Vector = -Vector;
              Height = minv - Height;
            }
            else
            {
              Height = height + value;
            }
            break;
          }
      }
    }

    /// <summary>
    /// 矩形の和
    /// </summary>
    /// <param name="rect">加算矩形</param>
    /// <returns>処理成否</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool UnionXY(Rectangle rect)
    {
      // Only rectangles whose normals are parallel to Z and whose centers share the same Z are
      // merged; otherwise this stays unchanged and false is returned.
      if (!this.Normal.IsParallel(Point.ZVector) ||
          !rect.Normal.IsParallel(Point.ZVector) ||
          !Calc.IsNearValue(this.Center.Z, rect.Center.Z))
      {
        return false;
      }

      PointArray points = new PointArray();
      points.Add(this.Edges);
      points.Add(rect.Edges);

      // All eight vertices are moved so this Center is the origin and rotated by -angle so this
      // Vector lies along X; their bounding box there becomes the union, which is rotated back and
      // moved by Center. The result keeps this rectangle's orientation rather than aligning to the
      // XY axes.
      Point moveV = -Center;
      points.Move(moveV);

      double angle = this.Vector.AngleXY();
      // A near-zero angle skips both rotations.
      if (!Calc.IsNearZero(angle))
      {
        // rotate to x axis
        Matrix y2x = Matrix.RotationZ(-angle);
        points.Rotate(y2x);
      }

      Rectangle rect2 = points.GetBoundingBox().GetRectangle(Point.ZVector);

      if (!Calc.IsNearZero(angle))
      {
        // rotate back
        Matrix x2y = Matrix.RotationZ(angle);
        rect2.Rotate(x2y);
      }

      rect2.Center += Center;
      // Replaces the whole struct, Normal and Vector included, with the rebuilt rectangle.
      this = rect2;

      return true;
    }

    /// <summary>
    /// 矩形に包含されているかどうか
    /// </summary>
    /// <param name="rectMain">矩形</param>
    /// <param name="rect">矩形</param>
    /// <returns>包含判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Contains(Rectangle rectMain, Rectangle rect)
    {
      // Each of the four vertices of rect must pass the point test, and the first failure returns
      // false.
      for (int i = 0; i < 4; ++i)
      {
        Point pt = rect.get_Edge(i);
        if (!Contains(rectMain, pt))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// 矩形に包含されているかどうか
    /// </summary>
    /// <param name="rect">矩形</param>
    /// <returns>包含判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Contains(Rectangle rect)
    {
      return Contains(this, rect);
    }

    /// <summary>
    /// 矩形内に点があるかどうかを判定する
    /// </summary>
    /// <param name="rect">矩形</param>
    /// <param name="pt">点</param>
    /// <returns>判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool Contains(Rectangle rect, Point pt)
    {
      // The rectangle is split along the diagonal from vertex 1 to vertex 3 into triangles (0, 1,
      // 3) and (2, 3, 1), and the point is inside if either triangle contains it.
      Point p0 = rect.get_Edge(3);
      Point p1 = rect.get_Edge(1);
      if (Triangle.Contains(rect.get_Edge(0), p1, p0, pt) ||
          Triangle.Contains(rect.get_Edge(2), p0, p1, pt))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// 矩形内に点があるかどうかを判定する
    /// </summary>
    /// <param name="pt">点</param>
    /// <returns>判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Contains(Point pt)
    {
      return Contains(this, pt);
    }

    /// <summary>
    /// 矩形が交差しているかどうか
    /// </summary>
    /// <param name="rectA">矩形</param>
    /// <param name="rectB">矩形</param>
    /// <returns>交差判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IntersectsWith(Rectangle rectA, Rectangle rectB)
    {
      // Normals must be parallel and rectB's center must lie on rectA's plane, so rectangles in
      // different planes never count as intersecting.
      if (!Point.IsParallel(rectA.Normal, rectB.Normal)) return false;
      if (!Plane.Contains(rectA.Center, rectA.Normal, rectB.Center)) return false;

      // 辺同士の線分が交差している場合は交差と取る
      // また片方が完全に包含している場合も交差と取る
      for (int i = 0; i < 4; ++i)
      {
        for (int j = 0; j < 4; ++j)
        {
          // All 16 edge pairs are tested; a pair counts when GetCrossPoint returns a result
          // segment that collapses to a point within 0.001 lying on both edges.
          Line lA = rectA[i];
          Line lB = rectB[j];
          Line res = new Line();
          if (lA.GetCrossPoint(lB, ref res))
          {
            if ((res.S - res.E).IsNear(0.001) &&
                lA.IsOnLine(res.S) && lB.IsOnLine(res.S))
            {
              return true;
            }
          }
        }
      }

      // Without crossing edges, the rectangles still intersect when either one holds all of the
      // other's vertices.
      if (Contains(rectA, rectB) ||
          Contains(rectB, rectA))
        return true;

      return false;
    }

    /// <summary>
    /// 矩形が交差しているかどうか
    /// </summary>
    /// <param name="rect">矩形</param>
    /// <returns>交差判定結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IntersectsWith(Rectangle rect)
    {
      return IntersectsWith(this, rect);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">点列</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(PointArray shape)
    {
      // The Contains3D overloads pass a null point list, which lets the IntersectPlane loops stop
      // at the first OnLine.
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }


    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">ポリゴン</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Polygon shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">楕円弧</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(EllipseArc shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">楕円</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Ellipse shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">円</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Circle shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">弧</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Arc shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">直方体</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Box shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">矩形</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Rectangle shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">線</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Line shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Contains3D(Point shape)
    {
      PointArray pts = null;
      return Intersect3D(shape, pts);
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">点列</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(PointArray shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      // This rectangle and the copied points are moved by Matrix.ToPlane built from Normal and
      // Vector, the planar test runs there, and collected points are mapped back with
      // Matrix.FromPlane when the result is OnLine.
      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      PointArray work = new PointArray();
      for (int i = 0; i < shape.Count; ++i)
      {
        work.Add(shape[i]);
      }
      work.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(work, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">ポリゴン</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Polygon shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">楕円弧</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(EllipseArc shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">楕円</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Ellipse shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">円</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Circle shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">弧</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Arc shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">直方体</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Box shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      // 点は返さないので、判定基準のみ。
      // XY方向で矩形交差していたら OnLine。しなければ OutSide
      if (intersectEntire == ContainsRes.OnLine)
      {
        if (points != null)
        {
          Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
          points.Rotate(mat2);
        }
      }
      else if (intersectEntire == ContainsRes.OutSide)
      {
        // For boxes an OutSide result becomes OnLine when the XY ranges of the transformed box and
        // rectangle overlap, so a box reaching through the rectangle without touching its outline
        // counts as crossing.
        RectangleF rangeShape = shape.GetRangeOnXY();
        RectangleF rangeRect = rect.GetRangeOnXY();
        intersectEntire = (rangeRect.IntersectsWith(rangeShape)) ? ContainsRes.OnLine : intersectEntire;
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">矩形</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Rectangle shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape.Rotate(mat1);
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">線</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Line shape, PointArray points)
    {
      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      ContainsRes intersectEntire = ContainsRes.None;

      rect.Rotate(mat1);
      // Both endpoints are moved into the plane frame before the planar test.
      shape.S *= mat1;
      shape.E *= mat1;
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の３次元的包含判定
    /// </summary>
    /// <param name="shape">点</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes Intersect3D(Point shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      Matrix mat1 = Matrix.ToPlane(this.Normal, this.Vector);
      Rectangle rect = this;
      rect.Rotate(mat1);
      shape *= mat1;
      intersectEntire = rect.IntersectPlane(shape, points);

      if (intersectEntire == ContainsRes.OnLine &&
          points != null)
      {
        Matrix mat2 = Matrix.FromPlane(this.Normal, this.Vector);
        points.Rotate(mat2);
      }
      return intersectEntire;
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">点列</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(PointArray shape)
    {
      // The ContainsPlane overloads skip the frame change, test the shape as it stands in XY and
      // collect no points.
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }


    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">ポリゴン</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Polygon shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">楕円弧</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(EllipseArc shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">楕円</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Ellipse shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">円</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Circle shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">弧</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Arc shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">直方体</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Box shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">矩形</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Rectangle shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">線</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Line shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// 図形の平面的包含判定
    /// </summary>
    /// <param name="shape">点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes ContainsPlane(Point shape)
    {
      PointArray pts = null;
      return IntersectPlane(shape, pts);
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">点列</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(PointArray shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;
      // The array is treated as an open polyline: consecutive pairs form segments and no closing
      // segment is added, so fewer than two points leave the result None.
      for (int i = 1; i < shape.Count; ++i)
      {
        Point s = shape[i - 1];
        Point e = shape[i];
        Line wl = new Line();
        wl.S = s;
        wl.E = e;
        ContainsRes intResult = IntersectPlane(wl, points);
        // The first segment's result is taken as it is, and any later segment with a different
        // result turns the total into OnLine; the loop ends early at OnLine only when no points
        // are being collected.
        if (intersectEntire == ContainsRes.None)
        {
          intersectEntire = intResult;
        }
        else
        {
          if (intersectEntire != intResult)
          {
            intersectEntire = ContainsRes.OnLine;
          }
        }
        if (intersectEntire == ContainsRes.OnLine)
        {
          if (points == null)
          {
            break;
          }
        }
      }
      return intersectEntire;
    }


    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">ポリゴン</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Polygon shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;
      // Each of the shape.Corners edges from the polygon indexer is merged the same way as the
      // polyline segments.
      for (int i = 0; i < shape.Corners; ++i)
      {
        Line line = shape[i];
        ContainsRes intResult = IntersectPlane(line, points);
        if (intersectEntire == ContainsRes.None)
        {
          intersectEntire = intResult;
        }
        else
        {
          if (intersectEntire != intResult)
          {
            intersectEntire = ContainsRes.OnLine;
          }
        }
        if (intersectEntire == ContainsRes.OnLine)
        {
          if (points == null)
          {
            break;
          }
        }
      }
      return intersectEntire;
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">楕円弧</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(EllipseArc shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;

      // greatR exceeds the larger radius by 1, so a line of half length greatR along Normal
      // reaches past the arc on either side.
      double greatR = System.Math.Max(shape.XRadius, shape.YRadius) + 1.0;
      bool isSideShot = false;

      // 描画平面キャンパスの作成
      // 線分は、スクリーン平面に射影した結果の何れかになると楕円になる可能性がある。
      Plane p = new Plane();
      // Plane p passes through the arc's center with this rectangle's normal, and each edge is
      // projected onto it so edge and arc are compared at the same height.
      p.Point = shape.Center;
      p.Normal = this.Normal;

      // 近い傾きの面のとき側面とみなす
      Point zbVec = this.Normal;
      // An angle between the arc's normal and this Normal strictly between 45 and 135 marks a side
      // view, and the edge is then cast onto the arc's plane along its own direction instead of
      // along Normal.
      double angle = Point.Angle(shape.Normal, zbVec);
      if (angle > 45.0 && angle < 135.0)
      {
        isSideShot = true;
      }

      for (int i = 0; i < 4; ++i)
      {
        Line origin = this[i];
        origin.S = p.Project(origin.S);
        origin.E = p.Project(origin.E);

        Line line = new Line();
        // line runs along Normal through the projected edge start, 2·greatR long, and its
        // direction is the projection direction in the non-side case.
        Point temp = this.Normal * greatR;
        line.S = origin.S - temp;
        temp = this.Normal * greatR;
        line.E = origin.S + temp;
        Line view = new Line();
        if (isSideShot)
        {
          Point treeDim = origin.Vector;
          view.S = Plane.Project(shape.Center, shape.Normal, line.S, treeDim);
          Point bin = origin.Vector;
          view.E = Plane.Project(shape.Center, shape.Normal, line.E, bin);
        }
        else
        {
          Point cVC = line.Vector;
          Point crossLine = Plane.Project(shape.Center, shape.Normal, origin.S, cVC);
          view.S = crossLine;
          Point code = line.Vector;
          Point label = Plane.Project(shape.Center, shape.Normal, origin.E, code);
          view.E = label;
        }
        // Crossings from shape.GetCrossPoint are projected back onto p and kept only when they lie
        // on the projected edge; a null or empty result adds nothing, and the unprojected crossing
        // is what goes into points.
        PointArray crossPoints = shape.GetCrossPoint(view.S, view.E);
        if (crossPoints != null)
        {
          if (crossPoints.Count > 0)
          {
            for (int j = 0; j < crossPoints.Count; ++j)
            {
              Point p1 = crossPoints[j];
              Point value = p.Project(p1);
              if (origin.IsOnLine(value))
              {
                intersectEntire = ContainsRes.OnLine;
                if (points != null)
                {
                  points.Add(p1);
                }
              }
            }
          }
        }
      }
      // With no edge crossing, the point at StartAngle alone decides InSide or OutSide, tested
      // with a null list so nothing is collected.
      if (intersectEntire == ContainsRes.None)
      {
        Point point = shape.GetPointInCircumference(shape.StartAngle);
        return IntersectPlane(point, null);
      }
      return intersectEntire;
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">楕円</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Ellipse shape, PointArray points)
    {
      // A full ellipse is tested as an EllipseArc from 0 sweeping 360 with the same radii and
      // axes.
      EllipseArc ea = new EllipseArc();
      ea.XRadius = shape.XRadius;
      ea.YRadius = shape.YRadius;
      ea.Normal = shape.Normal;
      ea.Vector = shape.Vector;
      ea.Center = shape.Center;
      ea.StartAngle = 0.0;
      ea.SweepAngle = 360.0;
      return IntersectPlane(ea, points);
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">円</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Circle shape, PointArray points)
    {
      // A circle becomes an EllipseArc with both radii equal to its radius and a full 360 sweep.
      EllipseArc ea = new EllipseArc();
      double radius = shape.Radius;
      ea.XRadius = radius;
      ea.YRadius = radius;
      ea.Normal = shape.Normal;
      ea.Vector = shape.Vector;
      ea.Center = shape.Center;
      ea.StartAngle = 0.0;
      ea.SweepAngle = 360.0;
      return IntersectPlane(ea, points);
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">弧</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Arc shape, PointArray points)
    {
      // An arc keeps its start and sweep angles and uses its radius for both axes.
      EllipseArc ea = new EllipseArc();
      double radius = shape.Radius;
      ea.XRadius = radius;
      ea.YRadius = radius;
      ea.Normal = shape.Normal;
      ea.Vector = shape.Vector;
      ea.Center = shape.Center;
      ea.StartAngle = shape.StartAngle;
      ea.SweepAngle = shape.SweepAngle;
      return IntersectPlane(ea, points);
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">直方体</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Box shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;
      // Each of the six faces from shape.get_Plane is tested as a Rectangle and merged like
      // polyline segments.
      for (int i = 0; i < 6; ++i)
      {
        Rectangle rectS = shape.get_Plane(i);
        ContainsRes intResult = IntersectPlane(rectS, points);
        if (intersectEntire == ContainsRes.None)
        {
          intersectEntire = intResult;
        }
        else
        {
          if (intersectEntire != intResult)
          {
            intersectEntire = ContainsRes.OnLine;
          }
        }
        if (intersectEntire == ContainsRes.OnLine)
        {
          if (points == null)
          {
            break;
          }
        }
      }
      return intersectEntire;
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">矩形</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Rectangle shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;
      double width = shape.Width;
      // Degenerate rectangles are reduced first, with a size of 0 or less counting as empty: no
      // size becomes a point test on Center, zero height uses edge 0 and zero width uses edge 1.
      if (width <= 0.0 && shape.Height <= 0.0)
      {
        // 点の場合の包含判定
        intersectEntire = IntersectPlane(shape.Center, points);
      }
      else
      {
        if (width > 0.0 && shape.Height <= 0.0)
        {
          // 線分の場合の包含判定
          Line l = shape[0];
          intersectEntire = IntersectPlane(l, points);
        }
        else if (width <= 0.0 && shape.Height > 0.0)
        {
          // 線分の場合の包含判定
          Line l = shape[1];
          intersectEntire = IntersectPlane(l, points);
        }
        else if (width > 0.0 && shape.Height > 0.0)
        {
          // 四角の包含判定
          for (int i = 0; i < 4; ++i)
          {
            // A full rectangle is tested by its four edges, merged like polyline segments.
            Line line = shape[i];
            ContainsRes intResult = IntersectPlane(line, points);
            if (intersectEntire == ContainsRes.None)
            {
              intersectEntire = intResult;
            }
            else
            {
              if (intersectEntire != intResult)
              {
                intersectEntire = ContainsRes.OnLine;
              }
            }
            if (intersectEntire == ContainsRes.OnLine)
            {
              if (points == null)
              {
                break;
              }
            }
          }
        }
      }
      return intersectEntire;
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">線</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Line shape, PointArray points)
    {
      // Decides a segment's relation from its endpoints and, when needed, its crossings with the
      // four edges. When points is given, the segment start, the crossings sorted by distance from
      // the start, and the end are written after any entries already in it.
      PointArray cPoints = new PointArray();
      ContainsRes intersectEntire = ContainsRes.None;
      int sPointsCount = 0;
      Point lPoint = new Point();
      Point fPoint = new Point();
      Matrix p2p = Matrix.ToPlane(this.Normal, this.Vector);
      ContainsRes rs = ContainsRes.None;
      ContainsRes re = ContainsRes.None;

      // sPointsCount marks where this segment's entries begin in a shared list, so sorting and the
      // start insertion leave earlier entries in place.
      if (points != null)
      {
        sPointsCount = points.Count;
      }

      // 先端と末端で包含判定
      rs = IntersectPlane(shape.S, null/*再起になってしまうので除外*/);
      re = IntersectPlane(shape.E, null/*再起になってしまうので除外*/);
      // Both endpoints inside gives InSide with no crossing search, and differing endpoint results
      // with no list wanted count as a crossing right away. Every other case starts as OutSide and
      // searches the edges, which also catches segments that pass through with both ends outside.
      if (rs == ContainsRes.InSide &&
          re == ContainsRes.InSide)
      {
        intersectEntire = ContainsRes.InSide;
      }
      else if (rs != re && points == null)
      {
        // 先端と末端が異なる判定結果で交点不要の場合
        intersectEntire = ContainsRes.OnLine;
      }
      else
      {
        // すべて包括しない
        intersectEntire = ContainsRes.OutSide;

        // 矩形各線と交点判定
        lPoint = shape.S * p2p;
        // The segment and each edge are mapped by p2p, the ToPlane matrix of this rectangle, and
        // compared in XY.
        fPoint = shape.E * p2p;
        for (int i = 0; i < 4; ++i)
        {
          Line l = this[i];// 矩形線
          l.S *= p2p;
          l.E *= p2p;
          Point cp = new Point();
          if (l.GetCrossPointXY(lPoint, fPoint, ref cp))
          {
            // A crossing counts only when it lies on both the edge and the segment in XY; the
            // stored point is shape.Lerp(te), taken on the untransformed segment at the same
            // parameter.
            if (l.IsOnLineXY(cp))
            {
              double te = Line.GetProjectInterpolaterXY(lPoint, fPoint, cp);
              Line qLine = new Line();
              qLine.S = lPoint;
              qLine.E = fPoint;

              if (qLine.IsOnLineXY(cp))
              {
                intersectEntire = ContainsRes.OnLine;
                if (points != null)
                {
                  Point fp = shape.Lerp(te);
                  cPoints.Add(fp);
                }
              }
            }
          }
          else
          {
            // When GetCrossPointXY finds no crossing but both endpoints are OnLine and lie on this
            // edge, the segment runs along the edge and counts as OnLine.
            if (rs == ContainsRes.OnLine && re == ContainsRes.OnLine &&
                l.IsOnLineXY(lPoint) && l.IsOnLineXY(fPoint))
            {
              // 矩形線上に重なる線分
              intersectEntire = ContainsRes.OnLine;
              break;
            }
          }
        }
      }
      if (cPoints.Count > 0)
      {
        if (intersectEntire == ContainsRes.OnLine)
        {
          // 始点から近い順
          for (int i = 0; i < cPoints.Count; ++i)
          {
            // Insertion sort by distance from shape.S: each crossing goes before the first entry
            // of this segment that is farther from the start, or at the end, so crossings found at
            // distances 7 and then 3 end up as 3, 7.
            Point pointV = cPoints[i];
            Point np = shape.S - pointV;
            double len = np.Length();

            int j;
            for (j = sPointsCount; j < points.Count; ++j)
            {
              Point tp = points[j];
              Point np2 = shape.S - tp;
              if (np2.Length() > len)
              {
                Point v = cPoints[i];
                points.Insert(j, v);
                break;
              }
            }
            if (j >= points.Count)
            {
              Point pt = cPoints[i];
              points.Add(pt);
            }
          }
        }
      }
      if (points != null)
      {
        // The start goes ahead of this segment's crossings and the end after them, whatever the
        // result.
        points.Insert(sPointsCount, shape.S);
        points.Add(shape.E);
      }
      return intersectEntire;
    }

    /// <summary>
    /// XY平面での図形の包含判定
    /// </summary>
    /// <param name="shape">点</param>
    /// <param name="points">交点</param>
    /// <returns>包含判定結果</returns>
    public ContainsRes IntersectPlane(Point shape, PointArray points)
    {
      ContainsRes intersectEntire = ContainsRes.None;
      // Bounds come from vertex 2 (lower) and vertex 0 (upper) in X and Y, which are the minimum
      // and maximum only when Vector points along +X and YVector along +Y; each side is widened by
      // 0.001.
      double epsilon = 0.001;

      // 包含判定
      Point l0 = get_Edge(0);
      Point l1 = get_Edge(2);
      if (l1.X <= shape.X + epsilon &&
          shape.X <= l0.X + epsilon &&
          l1.Y <= shape.Y + epsilon &&
          shape.Y <= l0.Y + epsilon)
      {
        intersectEntire = ContainsRes.InSide;
        // Points inside and near any bound by Calc.IsNearValue become OnLine, and only those are
        // added to points.
        if (Calc.IsNearValue(l1.X, shape.X) || Calc.IsNearValue(shape.X, l0.X) ||
            Calc.IsNearValue(l1.Y, shape.Y) || Calc.IsNearValue(shape.Y, l0.Y))
        {
          intersectEntire = ContainsRes.OnLine;
          if (points != null)
          {
            points.Add(shape);
          }
        }
      }
      else
      {
        intersectEntire = ContainsRes.OutSide;
      }

      return intersectEntire;
    }

    /// <summary>
    /// ストレッチが可能かどうか
    /// </summary>
    /// <param name="shape">ストレッチ図形</param>
    /// <param name="moveVector">移動ベクトル</param>
    /// <returns>処理結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StretchShape(PointArray shape, Point moveVector)
    {
      bool res = false;
      // Each point that Intersect3D finds inside or on this rectangle is moved by moveVector in
      // place, and the result is true if any point moved.
      for (int i = 0; i < shape.Count; ++i)
      {
        Point p = shape[i];
        ContainsRes rs = Intersect3D(p, null);
        if (rs == ContainsRes.InSide ||
            rs == ContainsRes.OnLine)
        {
          shape[i] = shape[i] + moveVector;
          res = true;
        }
      }
      return res;
    }

    /// <summary>
    /// ストレッチが可能かどうか
    /// </summary>
    /// <param name="shape">ストレッチ図形</param>
    /// <param name="moveVector">移動ベクトル</param>
    /// <returns>処理結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StretchShape(ref Rectangle shape, Point moveVector)
    {
      bool res = false;
      BaseSideWidth baseSideWidth = BaseSideWidth.Keep;
      BaseSideHeight baseSideHeight = BaseSideHeight.Keep;

      // 貫通している場合は移動する。
      // 基準点が２点以上の場合は横方向か縦方向か判定する。

      // 基準判定
      ContainsRes rs = Intersect3D(shape, null);
      // An InSide rectangle moves whole; an OnLine one is stretched only when IsStretchRectangle
      // finds a base side, otherwise nothing changes and false is returned.
      if (rs == ContainsRes.InSide)
      {
        res = true;
      }
      else if (rs == ContainsRes.OnLine)
      {
        // 基準評価
        res = IsStretchRectangle(shape, ref baseSideWidth, ref baseSideHeight);
      }

      if (res)
      {
        // Both base sides still at Keep means the InSide case, so the whole shape is translated.
        if (baseSideHeight == BaseSideHeight.Keep && baseSideWidth == BaseSideWidth.Keep)
        {
          // 貫通してるとき
          shape.Center += moveVector;
        }
        else
        {
          // ベクトル方向チェック
          double toWidth = moveVector.ComponentsOfVector(shape.Vector);
          // moveVector is split into components along the shape's width and height axes, and an
          // exactly zero component leaves that axis alone.
          double toHeight = moveVector.ComponentsOfVector(shape.YVector);
          bool sucessFlag = false;

          // 縦横、それぞれで判定して適用する
          if (toHeight != 0.0)
          {
            // 縦伸ばし
            if (baseSideHeight == BaseSideHeight.Bottom)
            {
              // 上塗り
              Point upVec = shape.YVector * toHeight;
              // With the bottom as base, the top midpoint moves by the height component and the
              // new Height is its distance to the bottom midpoint: Height 10 and toHeight 4 give
              // Height 14 with the center 2 higher. As a distance, Height stays positive even when
              // the top is dragged past the bottom.
              Point distPt = shape.Top + upVec;
              double dist = (distPt - shape.Bottom).Length();
              shape.Center = (shape.Bottom + distPt) * 0.5;
              shape.Height = dist;
              sucessFlag = true;
            }
            else if (baseSideHeight == BaseSideHeight.Top)
            {
              // 下塗り
              Point upVec = shape.YVector * toHeight;
              // The top stays and the bottom midpoint moves, mirroring the case above.
              Point distPt = shape.Bottom + upVec;
              double dist = (distPt - shape.Top).Length();
              shape.Center = (shape.Top + distPt) * 0.5;
              shape.Height = dist;
              sucessFlag = true;
            }
          }

          if (toWidth != 0.0)
          {
            // 横伸ばし
            if (baseSideWidth == BaseSideWidth.Right)
            {
              // 左方向塗り
              Point upVec = shape.Vector * toWidth;
              // With the right side as base the left midpoint moves by the width component; with
              // the left as base the right midpoint moves.
              Point distPt = shape.Left + upVec;
              double dist = (distPt - shape.Right).Length();
              shape.Center = (shape.Right + distPt) * 0.5;
              shape.Width = dist;
              sucessFlag = true;
            }
            else if (baseSideWidth == BaseSideWidth.Left)
            {
              // 右方向塗り
              Point upVec = shape.Vector * toWidth;
              Point distPt = shape.Right + upVec;
              double dist = (distPt - shape.Left).Length();
              shape.Center = (shape.Left + distPt) * 0.5;
              shape.Width = dist;
              sucessFlag = true;
            }
          }
          // The result is true only if at least one axis was stretched.
          res = sucessFlag;
        }
      }
      return res;
    }

    /// <summary>
    /// ストレッチが可能かどうか
    /// </summary>
    /// <param name="shape">ストレッチ図形</param>
    /// <param name="moveVector">移動ベクトル</param>
    /// <returns>処理結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StretchShape(ref Line shape, Point moveVector)
    {
      bool res = false;
      ContainsRes rs = Intersect3D(shape.S, null);
      ContainsRes re = Intersect3D(shape.E, null);
      bool sFlag = false, eFlag = false;
      
      // Endpoints inside or on the rectangle move: both inside translate the line, one inside
      // stretches it, and neither leaves it alone and returns false.
      if (rs == ContainsRes.InSide ||
          rs == ContainsRes.OnLine)
      {
        sFlag = true;
      }
      if (re == ContainsRes.InSide ||
          re == ContainsRes.OnLine)
      {
        eFlag = true;
      }

      if (sFlag)
      {
        if (eFlag)
        {
          shape.S += moveVector;
          shape.E += moveVector;
          res = true;
        }
        else
        {
          shape.S += moveVector;
          res = true;
        }
      }
      else
      {
        if (eFlag)
        {
          shape.E += moveVector;
          res = true;
        }
      }
      return res;
    }

    /// <summary>
    /// 基準矩形の基準辺を判定する
    /// </summary>
    /// <param name="shape">ストレッチ図形</param>
    /// <param name="baseSideWidth">基準辺左右</param>
    /// <param name="baseSideHeight">基準辺上下</param>
    /// <returns>処理結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsStretchRectangle(Rectangle shape, ref BaseSideWidth baseSideWidth, ref BaseSideHeight baseSideHeight)
    {
      bool res = true;// 基準線
      bool[] cols = new bool[4];

      // Counts the vertices of shape inside or on this rectangle and records which ones, then maps
      // that pattern to fixed base sides.
      int hit = 0;
      for (int i = 0; i < 4; ++i)
      {
        cols[i] = false;
        Point p = shape.get_Edge(i);
        ContainsRes rs = Intersect3D(p, null);
        if (rs == ContainsRes.InSide ||
            rs == ContainsRes.OnLine)
        {
          ++hit;
          cols[i] = true;
        }
      }

      // 伸ばし方を判定する
      switch (hit)
      {
        case 0:
        case 1:
          res = false;// 基準線でない
          break;

        // Two neighbouring vertices inside fix the opposite side: 0 and 1 (top) give Bottom, 2 and
        // 3 give Top, 0 and 3 (right) give Left, 1 and 2 give Right. Diagonal pairs are rejected.
        case 2:
          // 隣り合った点
          if (cols[0] && cols[1])
          {// 下
            baseSideHeight = BaseSideHeight.Bottom;
          }
          else if (cols[2] && cols[3])
          {// 上
            baseSideHeight = BaseSideHeight.Top;
          }
          else if (cols[0] && cols[3])
          {// 左
            baseSideWidth = BaseSideWidth.Left;
          }
          else if (cols[1] && cols[2])
          {// 右
            baseSideWidth = BaseSideWidth.Right;
          }
          else
          {
            res = false;// 基準線でない
          }
          break;

        // Three vertices inside fix both axes at the sides meeting the vertex outside: with 0, 1
        // and 2 inside, vertex 3 is out and the result is Bottom and Right.
        case 3:
          if (cols[0] && cols[1])
          {// 下
            baseSideHeight = BaseSideHeight.Bottom;
          }
          else
          {// 上
            baseSideHeight = BaseSideHeight.Top;
          }

          if (cols[1] && cols[2])
          {// 右
            baseSideWidth = BaseSideWidth.Right;
          }
          else
          {// 左
            baseSideWidth = BaseSideWidth.Left;
          }
          break;

        default:
          // Zero, one or all four vertices inside give no base side.
          res = false;// 基準線でない
          break;
      }
      return res;
    }

    /// <summary>
    /// ストレッチ方向を判定する
    /// </summary>
    /// <param name="s">始点</param>
    /// <param name="e">終点</param>
    /// <param name="directFlag">始点側を伸ばす場合 true</param>
    /// <returns>処理結果</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool StretchDirection(Point s, Point e, ref bool directFlag)
    {
      bool res;
      ContainsRes rs, re;
      rs = Intersect3D(s, null);
      re = Intersect3D(e, null);
      bool sFlag = false, eFlag = false;

      if (rs == ContainsRes.InSide ||
          rs == ContainsRes.OnLine)
      {
        sFlag = true;
      }
      if (re == ContainsRes.InSide ||
          re == ContainsRes.OnLine)
      {
        eFlag = true;
      }

      // Only exactly one endpoint inside or on the rectangle succeeds, and directFlag is true when
      // that endpoint is s.
      if (sFlag)
      {
        if (eFlag)
        {
          directFlag = false;
          res = false;
        }
        else
        {
          directFlag = true;
          res = true;
        }
      }
      else
      {
        if (eFlag)
        {
          directFlag = false;
          res = true;
        }
        else
        {
          directFlag = false;
          res = false;
        }
      }
      return res;
    }

    /// <summary>
    /// 図形点列の基準点判定
    /// </summary>
    /// <param name="edgePoints">図形点列</param>
    /// <returns>処理結果</returns>
    public bool[] GetIndexOfInsideEdgePoints(PointArray edgePoints)
    {
      // 矩形基準点順序判定
      bool[] res = new bool[edgePoints.Count];
      for (int i = 0; i < edgePoints.Count; ++i)
      {
        Point pt = edgePoints[i];
        Rectangle.ContainsRes sr = Intersect3D(pt, null);
        // res[i] is true when Intersect3D finds edgePoints[i] inside or on the rectangle.
        res[i] =
            (sr == Rectangle.ContainsRes.InSide ||
             sr == Rectangle.ContainsRes.OnLine)
            ? true : false;
      }
      return res;
    }

    /// <summary>
    /// ストレッチ基準となる辺
    /// </summary>
    public enum BaseSideWidth
    {
      /// <summary>基準右</summary>
      Right,

      /// <summary>基準左</summary>
      Left,

      /// <summary>基準なし</summary>
      Keep,
    }

    /// <summary>
    /// ストレッチ基準となる辺
    /// </summary>
    public enum BaseSideHeight
    {
      /// <summary>基準上</summary>
      Top,

      /// <summary>基準下</summary>
      Bottom,

      /// <summary>基準なし</summary>
      Keep,
    }

    /// <summary>
    /// 包含計算結果
    /// </summary>
    public enum ContainsRes
    {
      /// <summary>結果なし</summary>
      None,

      /// <summary>内部</summary>
      InSide,

      /// <summary>外部</summary>
      OutSide,

      /// <summary>境界</summary>
      OnLine,

      // 他の呼び方
      Inside = InSide,
      /// <summary>
      /// Each alias shares its target's numeric value, so a comparison with an alias matches the
      /// base member; only Across (4) and InLine (7) hold values outside the four base members.
      /// </summary>
      In = InSide,
      Inner = InSide,
      Include = InSide,
      Included = InSide,
      Outside = OutSide,
      Out = OutSide,
      Outer = OutSide,
      On = OnLine,
      Cross = OnLine,
      Intersect = OnLine,
      Intersects = OnLine,
      Overlap = OnLine,
      Permeated = OnLine,
      Part = OnLine,
      Straddle = OnLine,
      IsInside = InSide,
      NotIncluded = OutSide,
      NonIntersect = OutSide,
      ContainsIn = InSide,
      BoundedIncluded = InSide,
      Line = OnLine,
      Clip = OnLine,
      Border = OnLine,
      CrossOver = OnLine,
      All = InSide, Contain = InSide, INSIDE = InSide, EXIST = InSide,
      AllOutSide = OutSide, OUT = OutSide, OUTSIDE = OutSide, No = OutSide, NoContaine = OutSide, Non = OutSide, Not = OutSide, Nothing = OutSide,
      InEdge = OnLine, Intersection = OnLine, PARTIALY = OnLine, ChkCode2 = OnLine,
      allin = InSide, AllInner = InSide, Contains = InSide, OnEdgeOrInside = InSide, Enclosed = InSide, Start = InSide, End = InSide,
      intersect = OnLine, IntersectIn = OnLine, Overlapped = OnLine, Between = OnLine,
      Across = 4,
      ContainsNot = OutSide,
      Exclude = OutSide,
      InLine = 7,
      contains = Contains,
      outsideInclude = OutSide,
      InRectangle = InSide,
      Empty = None, Onside = OnLine, Plane = InSide,
    }
  }
}
