/*
 * Holds an oriented rectangular box as a base-face center, a depth axis (Normal), a width axis
 * (Vector) and three sizes, and derives the height axis (YVector) on demand. Vertices, edges and
 * faces are all numbered through get_Edge and the private Base rectangle, so those numberings
 * agree. Point and segment tests work in a local frame built by ToLocal, and the box-box test
 * projects both boxes onto candidate axes. ExpandArea and GetSameBox grow a box around points
 * while keeping its orientation. TryCreateBoxFrom8Vertex, GetData and SetData convert to and from
 * vertex sets and flat arrays.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
  /// <summary>
  /// 直方体クラス
  /// Center は Normal の根元側の面 (面1) の中心で、直方体は Center から Normal 方向へ Depth だけ伸びる。
  /// 幅 Width は Vector 方向、高さ Height は YVector (Normal × Vector) 方向で、どちらも Center を中心にとる。
  /// </summary>
  [Serializable()]
  public struct Box
  {
    /// <summary>根元の面の中心点</summary>
    public Point Center;

    /// <summary>奥行き方向の単位ベクトル</summary>
    public Point Normal;

    /// <summary>幅方向の単位ベクトル</summary>
    public Point Vector;

    /// <summary>幅 (Vector 方向)</summary>
    public double Width;

    /// <summary>高さ (YVector 方向)</summary>
    public double Height;

    /// <summary>奥行き (Normal 方向)</summary>
    public double Depth;

    /// <summary>Edge で指定する角。Bottom は各軸で最小側、Top は最大側の角。</summary>
    public enum CornerType
    {
      /// <summary>
      /// Edge(CornerType) uses these values directly as get_Edge indices, so Bottom is vertex 2 on
      /// the base face and Top is vertex 4 on the far face.
      /// </summary>
      Bottom = 2,
      Top = 4,
    }

    /// <summary>get_Plane で指定する面。XY は Normal 側の面 (面 0)</summary>
    public enum PlaneType
    {
      /// <summary>
      /// Cast straight to a get_Plane index, so XY selects face 0 at the far end and Top selects
      /// face 1, the base face holding Center.
      /// </summary>
      XY = 0,
      Top = 1,
    }

    /// <summary>高さ方向の軸 (Normal × Vector)</summary>
    public Point YVector
    {
      // Computed on each access rather than stored, so it always follows the current Normal and
      // Vector, including after Rotate or Reverse. It is near zero when those two are parallel,
      // which IsInvalid relies on.
      get { return Point.Cross(Normal, Vector); }
    }

    /// <summary>直方体の中心点</summary>
    public Point Median
    {
      // Only the Normal offset is needed because Center already lies on the width and height
      // midlines. For Center (0,0,0), Normal (0,0,1) and Depth 4 the result is (0,0,2).
      get { return Center + Normal * (Depth * 0.5); }
    }

    /// <summary>根元の面 (矩形)</summary>
    private Rectangle Base
    {
      get
      {
        // A new rectangle is built from the current fields on each call, so vertices and faces
        // never use stale values.
        Rectangle rect = new Rectangle();
        rect.Center = Center;
        rect.Normal = Normal;
        rect.Vector = Vector;
        rect.Width = Width;
        rect.Height = Height;
        return rect;
      }
    }

    /// <summary>
    /// 頂点。0～3 は根元の面の角で Rectangle.get_Edge と同じ順 (右上, 左上, 左下, 右下)、
    /// 4～7 はそれぞれを Normal 方向に Depth 移した角。
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public Point get_Edge(int index)
    {
      // Index modulo 4 picks the base-face corner, so index 6 reuses corner 2. Every index of 4 or
      // more is then moved by Normal * Depth.
      Point edge = Base.get_Edge(index % 4);
      if (index >= 4)
      {
        edge += Normal * Depth;
      }
      return edge;
    }

    public Point GetEdge(int index)
    {
      return get_Edge(index);
    }

    public Point Edge(int index)
    {
      return get_Edge(index);
    }

    public Point Edge(CornerType type)
    {
      return get_Edge((int)type);
    }

    /// <summary>8 頂点の点列</summary>
    public PointArray GetEdges()
    {
      // Gives the full corner set that ExpandArea(Box) and GetSameBox enclose.
      PointArray points = new PointArray();
      for (int i = 0; i < 8; i++)
      {
        points.Add(get_Edge(i));
      }
      return points;
    }

    /// <summary>
    /// 辺。0～3 は根元の面の辺 (Rectangle の辺と同じ順)、4～7 は反対の面の辺、8～11 は頂点 i と i + 4 を結ぶ辺。
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public Line get_EdgeLine(int index)
    {
      // Indices 8 to 11 join base corner index-8 to far corner index-4; for example, 9 joins
      // vertex 1 to vertex 5.
      if (index >= 8)
      {
        return new Line(get_Edge(index - 8), get_Edge(index - 4));
      }
      int offset = (index >= 4) ? 4 : 0;
      // For 0 to 7, the second vertex is the next corner on the same face, wrapping within that
      // face. Index 3 joins vertex 3 to 0, and index 7 joins 7 to 4.
      return new Line(get_Edge(index), get_Edge(offset + (index + 1) % 4));
    }

    public Line GetEdgeLine(int index)
    {
      return get_EdgeLine(index);
    }

    /// <summary>
    /// 面 (外向きの法線をもつ矩形)。0 は Normal 側の面、1 は Center を含む根元の面、
    /// 2～5 は根元の面の辺 0～3 を含む側面 (2:+YVector, 3:-Vector, 4:-YVector, 5:+Vector)。
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public Rectangle get_Plane(int index)
    {
      Rectangle rect = new Rectangle();
      Point yVector = YVector;
      Point middle = Median;
      switch (index)
      {
        case 0:
          // Face 0 copies the base rectangle, keeping Normal as its outward normal, and moves it
          // Depth along Normal.
          rect = Base;
          rect.Center = Center + Normal * Depth;
          break;
        case 1:
          rect = Base;
          // Face 1 stays at Center; only its normal is flipped so that it points away from the
          // box.
          rect.Normal = -Normal;
          break;
        case 2:
        case 4:
          rect.Normal = (index == 2) ? yVector : -yVector;
          // Side faces sit at Median pushed half the height out along their own normal. They span
          // Width along Vector and use Depth as their height.
          rect.Center = middle + rect.Normal * (Height * 0.5);
          rect.Vector = Vector;
          rect.Width = Width;
          rect.Height = Depth;
          break;
        // Index 3 gets -Vector; every other index reaching this branch, including 5 and any index
        // above 5, gets +Vector.
        default:
          rect.Normal = (index == 3) ? -Vector : Vector;
          rect.Center = middle + rect.Normal * (Width * 0.5);
          rect.Vector = yVector;
          rect.Width = Height;
          rect.Height = Depth;
          break;
      }
      return rect;
    }

    public Rectangle get_Plane(PlaneType type)
    {
      return get_Plane((int)type);
    }

    public Rectangle GetPlane(int index)
    {
      return get_Plane(index);
    }

    /// <summary>6 面の配列</summary>
    public Rectangle[] Plane
    {
      get
      {
        // A new array is filled on each access, so changing its elements does not change the box.
        Rectangle[] planes = new Rectangle[6];
        for (int i = 0; i < 6; i++)
        {
          planes[i] = get_Plane(i);
        }
        return planes;
      }
    }

    public Point get_PlaneCenter(int index)
    {
      return get_Plane(index).Center;
    }

    public Point get_PlaneNormal(int index)
    {
      return get_Plane(index).Normal;
    }

    /// <summary>面 index の外向きの法線 (get_PlaneNormal と同じ)</summary>
    public Point this[int index]
    {
      // Builds the whole face rectangle and keeps only its normal.
      get { return get_PlaneNormal(index); }
    }

    /// <summary>中心を通る各軸方向の線</summary>
    public Line CenterLineOfVector
    {
      get { return CenterLine(Vector, Width); }
    }

    public Line CenterLineOfYVector
    {
      get { return CenterLine(YVector, Height); }
    }

    public Line CenterLineOfNormal
    {
      get { return CenterLine(Normal, Depth); }
    }

    private Line CenterLine(Point axis, double length)
    {
      Point half = axis * (length * 0.5);
      // The segment runs through Median from one face to the opposite one; with Depth 4 it spans
      // Median ± 2·Normal.
      return new Line(Median - half, Median + half);
    }

    /// <summary>中心を通る断面。名前の 2 つの軸が矩形の Vector と YVector 方向になる。</summary>
    public Rectangle CentralPlaneByVectorNormal
    {
      // Each section is given the remaining axis as its normal, and two sizes laid along its own
      // Vector and YVector.
      get { return CentralPlane(-YVector, Vector, Width, Depth); }
    }

    public Rectangle CentralPlaneByVectorYVector
    {
      get { return CentralPlane(Normal, Vector, Width, Height); }
    }

    public Rectangle CentralPlaneByYVectorVector
    {
      get { return CentralPlane(Vector, YVector, Height, Depth); }
    }

    private Rectangle CentralPlane(Point normal, Point vector, double width, double height)
    {
      Rectangle rect = new Rectangle();
      rect.Center = Median;
      rect.Normal = normal;
      rect.Vector = vector;
      rect.Width = width;
      rect.Height = height;
      return rect;
    }

    /// <summary>頂点のＺの最大値</summary>
    public double UpperHeight
    {
      get
      {
        // Starting at double.MinValue means the first vertex always replaces it. All eight corners
        // are checked because a tilted box can reach its highest Z at any corner.
        double z = double.MinValue;
        for (int i = 0; i < 8; i++)
        {
          z = System.Math.Max(z, get_Edge(i).Z);
        }
        return z;
      }
    }

    /// <summary>頂点のＺの最小値</summary>
    public double LowerHeight
    {
      get
      {
        double z = double.MaxValue;
        for (int i = 0; i < 8; i++)
        {
          z = System.Math.Min(z, get_Edge(i).Z);
        }
        return z;
      }
    }

    /// <summary>XY平面の包括範囲</summary>
    public RectangleF GetRangeOnXY()
    {
      // Starting min and max at vertex 0 avoids sentinel values. Z is tracked but dropped when the
      // float rectangle is built.
      Point min = get_Edge(0);
      Point max = min;
      for (int i = 1; i < 8; i++)
      {
        Point p = get_Edge(i);
        min.Minimize(p);
        max.Maximize(p);
      }
      return new RectangleF((float)min.X, (float)min.Y, (float)(max.X - min.X), (float)(max.Y - min.Y));
    }

    /// <summary>幅・高さ・奥行きがすべて 0</summary>
    public bool IsEmpty()
    {
      // The comparison is exact, so any tiny nonzero size counts as not empty; orientation is not
      // checked.
      return Width == 0.0 && Height == 0.0 && Depth == 0.0;
    }

    /// <summary>向きが決まっていない (Normal, Vector が 0 か平行) か、値が NaN</summary>
    public bool IsInvalid()
    {
      if (Center.IsNaN() || Normal.IsNaN() || Vector.IsNaN() || double.IsNaN(Width) || double.IsNaN(Height) || double.IsNaN(Depth))
      {
        return true;
      }
      // A YVector within 1.0E-9 of zero means Normal or Vector is zero or the two are parallel, so
      // there is no height axis.
      return YVector.IsNear(1.0E-9);
    }

    /// <summary>局所座標 (Vector, YVector, Normal 方向の成分、Center 基準)</summary>
    private Point ToLocal(Point p)
    {
      Point d = p - Center;
      // Local X follows Vector, Y follows YVector and Z follows Normal, with Z = 0 on the base
      // face. In this frame Contains, ExpandArea and IsOverlap(Line) treat the box as spanning
      // ±Width/2, ±Height/2 and 0 to Depth.
      return new Point(Point.Valvavan(d, Vector), Point.Valvavan(d, YVector), Point.Valvavan(d, Normal));
    }

    /// <summary>点が直方体の内部か境界 (誤差 0.001) にあるか</summary>
    public bool Contains(Point point)
    {
      Point l = ToLocal(point);
      const double epsilon = 0.001;
      // With Width 10, a point at local X 5.0005 still counts as inside, while 5.002 does not. Z
      // is measured from the base face, not symmetrically about the middle.
      return System.Math.Abs(l.X) <= Width * 0.5 + epsilon
        && System.Math.Abs(l.Y) <= Height * 0.5 + epsilon
        && l.Z >= -epsilon && l.Z <= Depth + epsilon;
    }

    /// <summary>直方体の外にある点だけを返す</summary>
    public PointArray GetOutSidePoints(PointArray points)
    {
      // Input order is kept; points on the boundary within the tolerance count as inside and are
      // dropped.
      PointArray result = new PointArray();
      foreach (Point p in points)
      {
        if (!Contains(p))
        {
          result.Add(p);
        }
      }
      return result;
    }

    /// <summary>向きを保ったまま、点を含むように広げる。向きが決まっていない箱は点の位置から始める。</summary>
    public void ExpandArea(Point point)
    {
      // An invalid box has no usable local frame, so it is replaced by a zero-size box at the
      // point, with Z and X axes. Later points grow it from there.
      if (IsInvalid())
      {
        Normal = Point.ZVector;
        Vector = Point.XVector;
        Center = point;
        Width = Height = Depth = 0.0;
        return;
      }
      Point l = ToLocal(point);
      // The current extents are merged with the point's local coordinates, so the box never
      // shrinks.
      double minX = System.Math.Min(-Width * 0.5, l.X);
      double maxX = System.Math.Max(Width * 0.5, l.X);
      double minY = System.Math.Min(-Height * 0.5, l.Y);
      double maxY = System.Math.Max(Height * 0.5, l.Y);
      double minZ = System.Math.Min(0.0, l.Z);
      double maxZ = System.Math.Max(Depth, l.Z);
      // Width 2, Depth 1 and a point at local (3,0,-2) give minX -1 and maxX 3, so Center moves 1
      // along Vector. They also give minZ -2, so Center moves 2 against Normal. The result has
      // Width 4 and Depth 3.
      Center += Vector * ((minX + maxX) * 0.5) + YVector * ((minY + maxY) * 0.5) + Normal * minZ;
      Width = maxX - minX;
      Height = maxY - minY;
      Depth = maxZ - minZ;
    }

    /// <summary>
    /// Points are added one at a time, each against the box as already enlarged; an invalid box is
    /// reset by the first point.
    /// </summary>
    public void ExpandArea(PointArray points)
    {
      foreach (Point p in points)
      {
        ExpandArea(p);
      }
    }

    public void ExpandArea(Box box)
    {
      ExpandArea(box.GetEdges());
    }

    /// <summary>中心を保ったまま各方向に value だけ広げる (両側で value)</summary>
    public void Inflate(double value)
    {
      Inflate(value, value, value);
    }

    public void Inflate(double width, double height, double depth)
    {
      // Width and Height already grow symmetrically about Center. For Depth, Center moves back by
      // half the increase, so both end faces move out by depth/2; an increase of 2 moves Center 1
      // against Normal.
      Width += width;
      Height += height;
      Depth += depth;
      Center -= Normal * (depth * 0.5);
    }

    /// <summary>指定の向きで、この直方体を包む直方体を返す</summary>
    public Box GetSameBox(Point normal, Point vector)
    {
      Box box = new Box();
      // Center starts on vertex 0 with every size zero, so the corners grow the box out from that
      // corner. If normal and vector are parallel, the box is invalid and the first corner resets
      // it to Z and X axes.
      box.Normal = normal.UnitVector();
      box.Vector = vector.UnitVector();
      box.Center = get_Edge(0);
      box.ExpandArea(GetEdges());
      return box;
    }

    /// <summary>指定の法線で包む直方体。幅方向は Vector (平行なら YVector) を法線に直交させた向き。</summary>
    public Box GetSameBox(Point normal)
    {
      normal = normal.UnitVector();
      // Falling back to YVector avoids a vanishing projection when Vector runs along the requested
      // normal.
      Point vector = Vector.IsParallel(normal) ? YVector : Vector;
      return GetSameBox(normal, vector - normal * Point.Valvavan(vector, normal));
    }

    /// <summary>梁用: 法線に直交する軸のうち長い方を幅方向にして包む直方体</summary>
    public Box GetSameBoxforBeamCase(Point normal)
    {
      normal = normal.UnitVector();
      Point vector = Vector;
      // length starts at -1, so the first axis with a usable projection is taken even if its size
      // is 0. Strict > keeps the earlier axis on ties, in the order Vector, YVector, Normal.
      double length = -1.0;
      Point[] axes = { Vector, YVector, Normal };
      double[] sizes = { Width, Height, Depth };
      for (int i = 0; i < 3; i++)
      {
        Point v = axes[i] - normal * Point.Valvavan(axes[i], normal);
        // An axis whose projection is near zero lies along the normal and cannot give a width
        // direction. Passing Normal itself leaves Vector and YVector, and the larger of Width and
        // Height wins.
        if (!v.IsNear() && sizes[i] > length)
        {
          vector = v;
          length = sizes[i];
        }
      }
      return GetSameBox(normal, vector);
    }

    /// <summary>指定方向から見た外形 (その向きで包む直方体の Normal 側の面)</summary>
    public Rectangle GetRectangle(Point normal)
    {
      // Face 0 is the far-end face along the given normal, with the enclosing box's width and
      // height.
      return GetSameBox(normal).get_Plane(0);
    }

    /// <summary>点 point を通る vector 方向の直線と各面との交点</summary>
    public PointArray GetCrossPoints(Point point, Point vector)
    {
      PointArray points = new PointArray();
      for (int i = 0; i < 6; i++)
      {
        Point cross = new Point();
        if (get_Plane(i).GetCrossPoint(point, vector, ref cross))
        {
          bool found = false;
          foreach (Point p in points)
          {
            // A line through an edge or corner meets two or three faces at one spot; IsNear keeps
            // only the first such point, in face order.
            found |= p.IsNear(cross);
          }
          if (!found)
          {
            points.Add(cross);
          }
        }
      }
      return points;
    }

    /// <summary>線分が直方体に重なるか (接しているだけのものも重なりとする。誤差 0.001)</summary>
    public bool IsOverlap(Line line)
    {
      // The segment is clipped against the three slabs of the box in its own axes.
      Point s = ToLocal(line.S), e = ToLocal(line.E);
      // t is 0 at S and 1 at E. The arrays let one loop handle all three axes.
      double[] start = { s.X, s.Y, s.Z }, delta = { e.X - s.X, e.Y - s.Y, e.Z - s.Z };
      double[] min = { -Width * 0.5, -Height * 0.5, 0.0 }, max = { Width * 0.5, Height * 0.5, Depth };
      double t0 = 0.0, t1 = 1.0;
      for (int i = 0; i < 3; i++)
      {
        double lo = min[i] - 0.001, hi = max[i] + 0.001;
        // A segment with no motion along this axis either stays inside the slab for its whole
        // length or misses the box.
        if (System.Math.Abs(delta[i]) < 1.0E-12)
        {
          if (start[i] < lo || start[i] > hi)
          {
            return false;
          }
          continue;
        }
        // For Width 2 and local X from -3 to 3, delta is 6. The slab from -1.001 to 1.001 then
        // gives t from about 0.333 to 0.667.
        double ta = (lo - start[i]) / delta[i], tb = (hi - start[i]) / delta[i];
        t0 = System.Math.Max(t0, System.Math.Min(ta, tb));
        t1 = System.Math.Min(t1, System.Math.Max(ta, tb));
        if (t0 > t1)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>重なり判定 (分離軸判定。接しているだけのものも重なりとする)</summary>
    public bool IsOverlap(Box box)
    {
      // Centers are compared at Median, the true middle, because Center lies on the base face.
      Point offset = Median - box.Median;
      Point[] half1 = { Vector * (Width * 0.5), YVector * (Height * 0.5), Normal * (Depth * 0.5) };
      Point[] half2 = { box.Vector * (box.Width * 0.5), box.YVector * (box.Height * 0.5), box.Normal * (box.Depth * 0.5) };
      Point[] axes1 = { Vector, YVector, Normal };
      Point[] axes2 = { box.Vector, box.YVector, box.Normal };
      for (int i = 0; i < 15; i++)
      {
        // Indices 0 to 5 are the axes of both boxes. Indices 6 to 14 cross one axis from each:
        // (i-6)/3 picks this box's axis and (i-6)%3 the other's, so i = 10 crosses YVector with
        // box.YVector.
        Point axis = (i < 3) ? axes1[i] : (i < 6) ? axes2[i - 3] : Point.Cross(axes1[(i - 6) / 3], axes2[(i - 6) % 3]);
        // Parallel axes give a zero cross product that cannot separate anything, so it is skipped
        // instead of normalized.
        if (axis.IsNear(1.0E-9))
        {
          continue;
        }
        axis.Normalize();
        double extent = 0.0;
        for (int j = 0; j < 3; j++)
        {
          // The projected half extents of both boxes are summed; a center distance beyond this
          // plus 0.001 means the axis separates them.
          extent += System.Math.Abs(Point.Valvavan(half1[j], axis)) + System.Math.Abs(Point.Valvavan(half2[j], axis));
        }
        if (System.Math.Abs(Point.Valvavan(offset, axis)) > extent + 0.001)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Box declares no Equals, so this uses the inherited struct comparison of every field with no
    /// tolerance, unlike IsSameBox.
    /// </summary>
    public static bool operator ==(Box box1, Box box2) { return box1.Equals(box2); }
    public static bool operator !=(Box box1, Box box2) { return !box1.Equals(box2); }

    /// <summary>同じ直方体か (誤差 0.001)</summary>
    public bool IsSameBox(Box box)
    {
      // Fields are compared one to one, so the same volume described with a flipped axis or from
      // the opposite base face is not the same box.
      return Center.IsNear(box.Center) && Normal.IsNear(box.Normal) && Vector.IsNear(box.Vector)
        && Calc.IsNearValue(Width, box.Width) && Calc.IsNearValue(Height, box.Height) && Calc.IsNearValue(Depth, box.Depth);
    }

    public void Move(Point vector)
    {
      Center += vector;
    }

    /// <summary>原点を中心に回転する</summary>
    public void Rotate(Matrix mat)
    {
      // Center is transformed along with the axes, so the box turns about the origin, not about
      // itself; sizes are unchanged.
      Center *= mat;
      Normal *= mat;
      Vector *= mat;
    }

    public void Transform(Matrix mat)
    {
      Rotate(mat);
    }

    /// <summary>原点を中心に拡大縮小する</summary>
    public void Scale(double scale)
    {
      // Only Center and the sizes scale; Normal and Vector are left as they are.
      Center *= scale;
      Width *= scale;
      Height *= scale;
      Depth *= scale;
    }

    public void op_MultiplicationAssignment(double s)
    {
      Scale(s);
    }

    public void op_MultiplicationAssignment(Matrix mat)
    {
      Rotate(mat);
    }

    /// <summary>原点を通る各軸の面で反転する (箱の中心と向き)</summary>
    public void Reverse(bool x, bool y, bool z)
    {
      // YVector is recomputed from the new Normal and Vector. Since width and height are centered
      // on Center, its sign does not change the covered volume, though vertex numbering can
      // change.
      Center.Reverse(x, y, z);
      Normal.Reverse(x, y, z);
      Vector.Reverse(x, y, z);
    }

    public void op_AdditionAssignment(Point p)
    {
      Move(p);
    }

    // 演算子 (*=, += もこれで使える)
    public static Box operator *(Box b, Matrix mat) { b.op_MultiplicationAssignment(mat); return b; }
    /// <summary>
    /// b is a copy, so the operand is unchanged and the modified copy is returned; C# forms *= and
    /// += from these operators.
    /// </summary>
    public static Box operator *(Box b, double s) { b.op_MultiplicationAssignment(s); return b; }
    public static Box operator +(Box b, Point p) { b.op_AdditionAssignment(p); return b; }

    /// <summary>
    /// 直方体の 8 頂点 (順不同) から直方体を作る。最初の頂点から互いに直交する 3 辺がとれないときや、
    /// 8 点がその辺の組み合わせで表せないときは false。奥行きは最もＺ向きの辺、幅は残りの長い方の辺。
    /// </summary>
    public static bool TryCreateBoxFrom8Vertex(System.Collections.Generic.IList<Point> vertexs, ref Box box)
    {
      // Only exactly eight points are accepted; the ref box is untouched on every false return.
      if (vertexs == null || vertexs.Count != 8)
      {
        return false;
      }
      Point origin = vertexs[0];
      System.Collections.Generic.List<Point> sides = new System.Collections.Generic.List<Point>();
      for (int i = 1; i < 8; i++)
      {
        // The other seven vertices become offsets from vertex 0, which must therefore be a corner.
        sides.Add(vertexs[i] - origin);
      }
      // 辺は、互いに直交する 3 本 (他は辺の和)
      Point[] edges = null;
      for (int i = 0; i < 7 && edges == null; i++)
      {
        for (int j = i + 1; j < 7 && edges == null; j++)
        {
          for (int k = j + 1; k < 7 && edges == null; k++)
          {
            // The first triple of nonzero, mutually perpendicular offsets is taken as the three
            // edges from vertex 0. The loops stop once it is found.
            if (!sides[i].IsNear() && !sides[j].IsNear() && !sides[k].IsNear()
              && sides[i].IsVertical(sides[j]) && sides[j].IsVertical(sides[k]) && sides[k].IsVertical(sides[i]))
            {
              edges = new Point[] { sides[i], sides[j], sides[k] };
            }
          }
        }
      }
      if (edges == null)
      {
        return false;
      }
      // 8 点が origin + 各辺の 0 倍か 1 倍の和になっているか
      for (int mask = 0; mask < 8; mask++)
      {
        // Each 3-bit mask picks one corner, so mask 5 adds edges 0 and 2. Every corner must match
        // some input vertex.
        Point corner = origin;
        for (int i = 0; i < 3; i++)
        {
          if ((mask & (1 << i)) != 0)
          {
            corner += edges[i];
          }
        }
        bool found = false;
        foreach (Point p in vertexs)
        {
          found |= p.IsNear(corner);
        }
        if (!found)
        {
          return false;
        }
      }
      int depth = 0;
      for (int i = 1; i < 3; i++)
      {
        // Strict > keeps the lower index when Z parts are equal.
        if (System.Math.Abs(edges[i].UnitVector().Z) > System.Math.Abs(edges[depth].UnitVector().Z))
        {
          depth = i;
        }
      }
      Point side1 = edges[(depth + 1) % 3];
      Point side2 = edges[(depth + 2) % 3];
      if (side2.Length() > side1.Length())
      {
        Point temp = side1;
        side1 = side2;
        side2 = temp;
      }
      Box result = new Box();
      result.Normal = edges[depth].UnitVector();
      result.Vector = side1.UnitVector();
      // YVector (Normal × Vector) を side2 の向きにそろえる
      if (Point.Valvavan(result.YVector, side2) < 0.0)
      {
        // Reversing Vector also reverses YVector, so Height then runs along side2.
        result.Vector = -result.Vector;
      }
      result.Width = side1.Length();
      result.Height = side2.Length();
      result.Depth = edges[depth].Length();
      // Vertex 0 at the origin with edges (4,0,0), (0,2,0) and (0,0,3) gives Normal (0,0,1), Width
      // 4, Height 2, Depth 3 and Center (2,1,0), the middle of the base face.
      result.Center = origin + (side1 + side2) * 0.5;
      box = result;
      return true;
    }

    /// <summary>保存用の値の並び: Center, Normal, Vector の XYZ と Width, Height, Depth (12 個)</summary>
    public double[] GetData()
    {
      // The order must match the indices SetData reads.
      return new double[] { Center.X, Center.Y, Center.Z, Normal.X, Normal.Y, Normal.Z, Vector.X, Vector.Y, Vector.Z, Width, Height, Depth };
    }

    public bool SetData(double[] data)
    {
      // A null or wrong-length array returns false without changing any field.
      if (data == null || data.Length != 12)
      {
        return false;
      }
      Center = new Point(data[0], data[1], data[2]);
      Normal = new Point(data[3], data[4], data[5]);
      Vector = new Point(data[6], data[7], data[8]);
      Width = data[9];
      Height = data[10];
      Depth = data[11];
      return true;
    }
  }
}
