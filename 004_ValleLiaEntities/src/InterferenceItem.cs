/*
 * Detects clashes and clearance violations between two entities' geometry by running cheap
 * bounding tests before exact mesh-face intersection. Init copies an entity's primitives and
 * shifts them by the external base point when the entity has a database and a nonzero ExternalID.
 * It then records, per primitive, an oriented box and that box's axis-aligned min/max range, plus
 * one combined box and range and integer grid indices at a 2000-unit step. GetCross filters pairs
 * by the combined range and box, then by each primitive's range and box, then by each face's
 * range, and only then splits quad faces into triangles and intersects them to produce segment
 * endpoints. GetCrossLine, GetCrossPoint and IsCross wrap GetCross, while ValidateClearance tests
 * a target's triangles against the base's inflated or precomputed clearance box. Meshes are
 * created lazily on first Meshs access and dropped by every Init call.
 */
using System;
using System.Collections.Generic;
using ValleLia.Primitives;
using System.Runtime.InteropServices;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Mesh = ValleLia.Math.Mesh;
using Rectangle = ValleLia.Math.Rectangle;
namespace ValleLia.Entities
{
  public class InterferenceItem
  {
    /// <summary>
    /// Box oriented by the entity's interference normal and vector, centered first on the first
    /// primitive's box and widened by ExpandArea with every primitive box; it is the first box
    /// filter in GetCross and the base for clearance boxes.
    /// </summary>
    private Box MaxBox;
    /// <summary>
    /// Two-element [min, max] axis-aligned envelope of the corners of all primitive boxes; element
    /// 0 holds the minima and element 1 the maxima, the same layout used by every range in this
    /// class.
    /// </summary>
    private Point[] MaxRange;
    /// <summary>
    /// One oriented box per primitive, in the same order as Primitives, so one index selects
    /// matching entries in Boxs, BoxsRange and Meshs.
    /// </summary>
    private Box[] Boxs;
    /// <summary>
    /// Per-primitive [min, max] envelopes of each box's eight corners.
    /// </summary>
    private Point[][] BoxsRange;
    /// <summary>
    /// Lazy cache behind Meshs; cleared by Init so it is rebuilt from the current primitives.
    /// </summary>
    private Mesh[] meshs;
    /// <summary>
    /// Optional precomputed boxes keyed by clearance value; lookups need an exact double match, so
    /// a clearance of 10.0 will not find a box stored under 10.0000001 and falls back to inflating
    /// MaxBox.
    /// </summary>
    private Dictionary<double, Box> ClearanceBoxes;
    /// <summary>
    /// Copy of the primitives given to Init, already moved by the external base point when that
    /// applies.
    /// </summary>
    public PrimitiveList Primitives;
    public Entity Entity;
    /// <summary>
    /// Tolerance for range overlap in ContainsRange and for the edge distance in IsNearEdgeLine.
    /// </summary>
    public const double Epsilon = 0.05;
    public const float EpsilonF = 0.05f;
    /// <summary>
    /// Grid cell size for the RangeIndex fields; the index code multiplies by 0.0005, which is
    /// 1/2000.
    /// </summary>
    public const double RangeIndexStep = 2000.0;
    /// <summary>
    /// Grid cell indices bounding MaxRange and any clearance-box corners on each axis, filled in by
    /// Init.
    /// </summary>
    public int RangeIndexXMin;
    public int RangeIndexXMax;
    public int RangeIndexYMin;
    public int RangeIndexYMax;
    public int RangeIndexZMin;
    public int RangeIndexZMax;

    /// <summary>
    /// Wraps the single primitive in a new list so the shared Init path handles one or many
    /// primitives alike; no clearance boxes are set.
    /// </summary>
    public InterferenceItem(Entity entity, Primitive primitive)
    {
      PrimitiveList primitives = new PrimitiveList();
      ((List<Primitive>) primitives).Add(primitive);
      this.Init(entity, primitives, (Dictionary<double, Box>) null);
    }

    public InterferenceItem(Entity entity, PrimitiveList primitives)
    {
      this.Init(entity, primitives, (Dictionary<double, Box>) null);
    }

    /// <summary>
    /// Keeps a reference to clearanceBoxes rather than copying it; its corners widen the grid
    /// indices and its entries are preferred by ValidateClearance and GetClearanceBox.
    /// </summary>
    public InterferenceItem(Entity entity, PrimitiveList primitives, Dictionary<double, Box> clearanceBoxes)
    {
      this.Init(entity, primitives, clearanceBoxes);
    }

    /// <summary>
    /// Builds one interference mesh per primitive on first access and returns the cached array
    /// afterwards; GetCross and ValidateClearance check each element for null before using it.
    /// </summary>
    public Mesh[] Meshs
    {
      get
      {
        if (this.meshs == null)
        {
          int count = ((List<Primitive>) this.Primitives).Count;
          this.meshs = new Mesh[count];
          for (int index = 0; index < count; ++index)
            this.meshs[index] = ((List<Primitive>) this.Primitives)[index].CreateInterferenceMesh();
        }
        GC.KeepAlive((object) this);
        return this.meshs;
      }
    }

    /// <summary>
    /// Recomputes all boxes, ranges and grid indices from the current Entity, Primitives and
    /// ClearanceBoxes, for use after any of them change.
    /// </summary>
    public void Init()
    {
      this.Init(this.Entity, this.Primitives, this.ClearanceBoxes);
    }

    private void Init(
      Entity entity,
      PrimitiveList primitives,
      Dictionary<double, Box> clearanceBoxes)
    {
      Point[] boxRange = (Point[]) null;
      this.Entity = entity;
      // A fresh list is assigned before copying; when called from Init(), the primitives argument
      // still refers to the previous list object, so AddRange reads the old contents rather than
      // the empty new list.
      PrimitiveList primitiveList = new PrimitiveList();
      this.Primitives = primitiveList;
      ((List<Primitive>) primitiveList).AddRange((IEnumerable<Primitive>) primitives);
      // Meshes built from earlier primitives would no longer match, so the cache is cleared and
      // Meshs rebuilds it on next access.
      this.meshs = (Mesh[]) null;
      this.ClearanceBoxes = clearanceBoxes;
      // Every box in this item is built along the entity's interference normal and vector, which
      // keeps MaxBox and all primitive boxes in one orientation.
      Point interferenceNormal = entity.GetInterferenceNormal();
      Point interferenceVector = entity.GetInterferenceVector();
      int count = ((List<Primitive>) this.Primitives).Count;
      this.MaxRange = new Point[2];
      this.Boxs = new Box[count];
      this.BoxsRange = new Point[count][];
      this.MaxBox = new Box()
      {
        Normal = interferenceNormal,
        Vector = interferenceVector
      };
      Point basePoint = new Point();
      // Primitives of an entity with a database and a nonzero ExternalID are translated by
      // ExternalBasePoint; otherwise basePoint stays the default Point and is not used.
      if (entity.Database != null && entity.ExternalID != 0U)
        basePoint = entity.ExternalBasePoint;
      for (int index = 0; index < count; ++index)
      {
        Primitive primitive = ((List<Primitive>) this.Primitives)[index];
        if (entity.Database != null && entity.ExternalID != 0U)
        {
          // The moved primitive is written back into the copied list, leaving the caller's list
          // untouched.
          primitive.Move(basePoint);
          ((List<Primitive>) this.Primitives)[index] = primitive;
        }
        Box box = primitive.GetBoundingBox(interferenceNormal, interferenceVector);
        // Seeding both min and max with corner 0 lets SetRange widen from a real corner instead of
        // from a default point that could lie outside the box.
        boxRange = new Point[2];
        boxRange[1] = box.get_Edge(0);
        boxRange[0] = boxRange[1];
        // The first primitive seeds MaxRange and the MaxBox center; later primitives only widen
        // them.
        if (index == 0)
        {
          this.MaxRange[1] = box.get_Edge(0);
          this.MaxRange[0] = this.MaxRange[1];
          this.MaxBox.Center = box.Center;
        }
        this.SetRange(box, ref boxRange);
        this.SetRange(box, ref this.MaxRange);
        this.Boxs[index] = box;
        this.BoxsRange[index] = boxRange;
        this.MaxBox.ExpandArea(box);
      }
      // The grid indices come from these two points, widened below by every corner of every
      // clearance box so the grid also covers the clearance region.
      Point minPoint = this.MaxRange[0];
      Point maxPoint = this.MaxRange[1];
      if (this.ClearanceBoxes != null)
      {
        foreach (Box box in this.ClearanceBoxes.Values)
        {
          for (int index = 0; index < 8; ++index)
          {
            minPoint.Minimize(box.get_Edge(index));
            maxPoint.Maximize(box.get_Edge(index));
          }
        }
      }
      double minX = minPoint.X;
      // Converts a coordinate to a grid cell: the minimum is pulled down by 1 before dividing by
      // 2000, the cast truncates toward zero, and negative coordinates get one extra step down.
      // Example: minX = 4500 gives 4499 × 0.0005 = 2.2495, index 2; minX = -500 gives -0.2505,
      // truncated to 0, then minus 1 gives -1.
      int minXIndex = (int) ((minX - 1.0) * 0.0005);
      this.RangeIndexXMin = minXIndex;
      if (minX < 0.0)
        this.RangeIndexXMin = minXIndex - 1;
      double maxX = maxPoint.X;
      // The maximum is pushed up by 1 instead. Example: maxX = 3999 gives 4000 × 0.0005 = 2, index
      // 2; maxX = -1 gives 0, then minus 1 gives -1.
      int maxXIndex = (int) ((maxX + 1.0) * 0.0005);
      this.RangeIndexXMax = maxXIndex;
      if (maxX < 0.0)
        this.RangeIndexXMax = maxXIndex - 1;
      double minY = minPoint.Y;
      int minYIndex = (int) ((minY - 1.0) * 0.0005);
      this.RangeIndexYMin = minYIndex;
      if (minY < 0.0)
        this.RangeIndexYMin = minYIndex - 1;
      double maxY = maxPoint.Y;
      int maxYIndex = (int) ((maxY + 1.0) * 0.0005);
      this.RangeIndexYMax = maxYIndex;
      if (maxY < 0.0)
        this.RangeIndexYMax = maxYIndex - 1;
      double minZ = minPoint.Z;
      int minZIndex = (int) ((minZ - 1.0) * 0.0005);
      this.RangeIndexZMin = minZIndex;
      if (minZ < 0.0)
        this.RangeIndexZMin = minZIndex - 1;
      double maxZ = maxPoint.Z;
      int maxZIndex = (int) ((maxZ + 1.0) * 0.0005);
      this.RangeIndexZMax = maxZIndex;
      // Same rule for Z, written as an early return when maxZ is not negative.
      if (maxZ >= 0.0)
        return;
      this.RangeIndexZMax = maxZIndex - 1;
    }

    /// <summary>
    /// Widens the [min, max] pair in place to include all eight corners of the box; the array must
    /// already hold two points seeded from a real position, as Init does with corner 0.
    /// </summary>
    private void SetRange(Box box, ref Point[] boxRange)
    {
      for (int index = 0; index < 8; ++index)
      {
        Point point = box.get_Edge(index);
        double x = point.X;
        if (boxRange[0].X > x)
          boxRange[0].X = x;
        double y = point.Y;
        if (boxRange[0].Y > y)
          boxRange[0].Y = y;
        double z = point.Z;
        if (boxRange[0].Z > z)
          boxRange[0].Z = z;
        if (boxRange[1].X < x)
          boxRange[1].X = x;
        if (boxRange[1].Y < y)
          boxRange[1].Y = y;
        if (boxRange[1].Z < z)
          boxRange[1].Z = z;
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Returns the [min, max] envelope of a quad face's four vertices, seeded from vertex 0.
    /// </summary>
    private static Point[] GetRange(Mesh.Face fase)
    {
      Point[] pointArray = new Point[2];
      Point point = fase.Vertexs[0].Point.op_Implicit();
      pointArray[1] = point;
      pointArray[0] = pointArray[1];
      for (int index = 1; index < 4; ++index)
      {
        Point vertex = fase.Vertexs[index].Point.op_Implicit();
        double x = vertex.X;
        if (pointArray[0].X > x)
          pointArray[0].X = x;
        double y = vertex.Y;
        if (pointArray[0].Y > y)
          pointArray[0].Y = y;
        double z = vertex.Z;
        if (pointArray[0].Z > z)
          pointArray[0].Z = z;
        if (pointArray[1].X < x)
          pointArray[1].X = x;
        if (pointArray[1].Y < y)
          pointArray[1].Y = y;
        if (pointArray[1].Z < z)
          pointArray[1].Z = z;
      }
      return pointArray;
    }

    /// <summary>
    /// Axis-aligned overlap test of two [min, max] ranges with Epsilon on every axis. With isOnline
    /// true, ranges separated by a gap under 0.05 still count as overlapping; with isOnline false
    /// they must overlap by at least 0.05 on each axis. Example on X: [0, 10] and [9.97, 20]
    /// overlap by 0.03, which passes the first mode and fails the second because 10 &lt; 9.97 +
    /// 0.05.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool ContainsRange(
      [MarshalAs(UnmanagedType.U1)] bool isOnline,
      Point[] range1,
      Point[] range2)
    {
      if (isOnline)
      {
        if (range1[1].X + Epsilon <= range2[0].X || range2[1].X + Epsilon <= range1[0].X || (range1[1].Y + Epsilon <= range2[0].Y || range2[1].Y + Epsilon <= range1[0].Y) || (range1[1].Z + Epsilon <= range2[0].Z || range2[1].Z + Epsilon <= range1[0].Z))
          return false;
      }
      else if (range1[1].X < range2[0].X + Epsilon || range2[1].X < range1[0].X + Epsilon || (range1[1].Y < range2[0].Y + Epsilon || range2[1].Y < range1[0].Y + Epsilon) || (range1[1].Z < range2[0].Z + Epsilon || range2[1].Z < range1[0].Z + Epsilon))
        return false;
      return true;
    }

    /// <summary>
    /// Collects the endpoints of every face-pair intersection segment between the two items into
    /// crossLine, appended as start/end pairs; points already in crossLine are kept and count
    /// toward the true result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool GetCrossLine(
      ref InterferenceItem item1,
      ref InterferenceItem item2,
      ref PointArray crossLine)
    {
      return InterferenceItem.GetCross(ref item1, ref item2, false, ref crossLine);
    }

    /// <summary>
    /// Intersects two triangles given with their unit normals. Each pass takes one triangle's
    /// plane, crosses the other triangle's three edges with it, and keeps crossings that fall
    /// inside or on the plane triangle. Triangles whose normals IsParallel accepts return false, as
    /// does any pair yielding fewer than two distinct points.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetCrossLine(
      PointArray points1,
      Point normal1,
      PointArray points2,
      Point normal2,
      ref Line crossLine)
    {
      if (normal1.IsParallel(normal2))
        return false;
      int count = 0;
      // Both the pass loop and the edge loop stop once two points are found, so later crossings
      // are never examined.
      for (int pass = 0; pass < 2 && count < 2; ++pass)
      {
        PointArray points;
        PointArray others;
        Point normal;
        if (pass == 0)
        {
          points = points1;
          others = points2;
          normal = normal1;
        }
        else
        {
          points = points2;
          others = points1;
          normal = normal2;
        }
        // The plane triangle is rotated into the frame from Matrix.ToPlane so left/right tests can
        // work in XY; isLeft records its winding there, and a crossing must lie on that same side
        // of every edge.
        Point vertical = normal.Vertical();
        Matrix matrix = Matrix.ToPlane(normal, vertical);
        PointArray rotated = points.Clone();
        rotated.Rotate(matrix);
        Point secondDirection = (rotated[2] - rotated[1]).UnitVector();
        Point firstDirection = (rotated[1] - rotated[0]).UnitVector();
        bool isLeft = firstDirection.IsLeftVectorXY(secondDirection);
        for (int edge = 0; edge < 3 && count < 2; ++edge)
        {
          Point start = others[edge];
          Point end = others[(edge + 1) % 3];
          Point direction = (end - start).UnitVector();
          if (normal.IsVertical(direction))
            continue;
          Point cross = Plane.Project(points[0], normal, start, direction);
          // Plane.Project gives the crossing on the infinite line; it is kept only when it lies
          // from start toward end (direction match to 1E-07) and no farther than the edge length
          // plus 0.001. A crossing equal to start skips both checks.
          if (cross != start)
          {
            Point crossDirection = (cross - start).UnitVector();
            if (!direction.IsNear(crossDirection, 1E-07))
              continue;
            if (end.Distance(start) + 0.001 < cross.Distance(start))
              continue;
          }
          Point rotatedCross = cross * matrix;
          bool inside = true;
          bool checkedSide = false;
          for (int index = 0; index < 3; ++index)
          {
            Point pointStart = points[index];
            int next = (index + 1) % 3;
            Point pointEnd = points[next];
            // A degenerate plane-triangle edge ends the side test, and the point counts as inside
            // only if an earlier edge already passed (checkedSide).
            if (pointStart.IsNear(pointEnd, 1E-07))
            {
              inside = checkedSide;
              break;
            }
            Point toCross = (cross - pointStart).UnitVector();
            Point along = (pointEnd - pointStart).UnitVector();
            // A crossing lying on this edge segment ends the test with inside still true, so
            // points on the triangle's boundary are accepted.
            if (along.IsNear(toCross, 1E-07) && pointEnd.Distance(pointStart) >= cross.Distance(pointStart))
              break;
            Point rotatedStart = rotated[index];
            Point rotatedEnd = rotated[next];
            Point rotatedToCross = (rotatedCross - rotatedStart).UnitVector();
            Point rotatedAlong = (rotatedEnd - rotatedStart).UnitVector();
            // The side is compared in the rotated frame, using the rotated crossing against each
            // rotated edge.
            if (isLeft != rotatedAlong.IsLeftVectorXY(rotatedToCross))
            {
              inside = false;
              break;
            }
            checkedSide = true;
          }
          if (!inside)
            continue;
          // The first accepted point becomes S; a later one becomes E only if it differs from S by
          // exact comparison, so a repeat crossing at a shared vertex is not counted twice.
          if (count == 0)
          {
            crossLine.S = cross;
            count = 1;
          }
          else if (crossLine.S != cross)
          {
            crossLine.E = cross;
            ++count;
          }
        }
      }
      return count == 2;
    }

    /// <summary>
    /// Splits each quad into triangles (0,1,2) and (2,3,0) and tries the four triangle pairings,
    /// returning on the first that yields a segment, so one face pair contributes at most one
    /// segment.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetCrossLine(
      Mesh.Face face1,
      Mesh.Face face2,
      ref Line crossLine)
    {
      for (int index1 = 0; index1 < 2; ++index1)
      {
        PointArray points1 = new PointArray();
        if (index1 == 0)
        {
          points1.Add(face1.Vertexs[0].Point.op_Implicit());
          points1.Add(face1.Vertexs[1].Point.op_Implicit());
          points1.Add(face1.Vertexs[2].Point.op_Implicit());
        }
        else
        {
          points1.Add(face1.Vertexs[2].Point.op_Implicit());
          points1.Add(face1.Vertexs[3].Point.op_Implicit());
          points1.Add(face1.Vertexs[0].Point.op_Implicit());
        }
        // A triangle with two exactly equal vertices, such as the half of a quad whose corners
        // coincide, is skipped because one of its edge vectors would be zero.
        if (points1[0] == points1[1] || points1[0] == points1[2] || points1[1] == points1[2])
          continue;
        Point vector1 = (points1[2] - points1[1]).UnitVector();
        // The normal is the cross of (p0 - p1) and (p2 - p1), both unit vectors, normalized again
        // because their cross is not unit length unless they are perpendicular.
        Point normal1 = Point.Cross((points1[0] - points1[1]).UnitVector(), vector1);
        normal1.Normalize();
        for (int index2 = 0; index2 < 2; ++index2)
        {
          PointArray points2 = new PointArray();
          if (index2 == 0)
          {
            points2.Add(face2.Vertexs[0].Point.op_Implicit());
            points2.Add(face2.Vertexs[1].Point.op_Implicit());
            points2.Add(face2.Vertexs[2].Point.op_Implicit());
          }
          else
          {
            points2.Add(face2.Vertexs[2].Point.op_Implicit());
            points2.Add(face2.Vertexs[3].Point.op_Implicit());
            points2.Add(face2.Vertexs[0].Point.op_Implicit());
          }
          if (points2[0] == points2[1] || points2[0] == points2[2] || points2[1] == points2[2])
            continue;
          Point vector2 = (points2[2] - points2[1]).UnitVector();
          Point normal2 = Point.Cross((points2[0] - points2[1]).UnitVector(), vector2);
          normal2.Normalize();
          if (InterferenceItem.GetCrossLine(points1, normal1, points2, normal2, ref crossLine))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Core search shared by GetCrossLine, GetCrossPoint and IsCross. Filters run from cheap to
    /// costly: combined ranges and boxes, then each primitive pair's ranges and boxes, then each
    /// face's range against the other primitive's range, then face-range pairs; only survivors
    /// reach triangle intersection. With isPoint true it stops after the first segment, otherwise
    /// it appends every segment's endpoints.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetCross(
      ref InterferenceItem item1,
      ref InterferenceItem item2,
      [MarshalAs(UnmanagedType.U1)] bool isPoint,
      ref PointArray cross)
    {
      // The strict range mode (isOnline false) needs at least 0.05 overlap on every axis, while
      // the box test uses onLine true, which lets touching boxes pass.
      if (!(InterferenceItem.ContainsRange(false, item1.MaxRange, item2.MaxRange) && InterferenceItem.IntersectsBox(item1.MaxBox, item2.MaxBox, true)))
        return false;
      int index1 = 0;
      foreach (Box box1 in item1.Boxs)
      {
        if (!box1.IsEmpty())
        {
          int index2 = 0;
          foreach (Box box2 in item2.Boxs)
          {
            // Reading Meshs here builds every mesh of both items on first use.
            if (!box2.IsEmpty() && InterferenceItem.ContainsRange(false, item1.BoxsRange[index1], item2.BoxsRange[index2]) && item1.Meshs[index1] != null && item2.Meshs[index2] != null && InterferenceItem.IntersectsBox(item1.Boxs[index1], item2.Boxs[index2], true))
            {
              List<Mesh.Face> faces1 = item1.Meshs[index1].Faces;
              List<Mesh.Face> faces2 = item2.Meshs[index2].Faces;
              // ranges1 and ranges2 keep one slot per face, null for faces outside the other
              // primitive's range, so slot indices still match the face lists.
              List<Point[]> ranges1 = new List<Point[]>();
              List<Point[]> ranges2 = new List<Point[]>();
              for (int index3 = 0; index3 < faces1.Count; ++index3)
              {
                Point[] range = InterferenceItem.GetRange(faces1[index3]);
                if (InterferenceItem.ContainsRange(true, range, item2.BoxsRange[index2]))
                  ranges1.Add(range);
                else
                  ranges1.Add((Point[]) null);
              }
              for (int index3 = 0; index3 < faces2.Count; ++index3)
              {
                Point[] range = InterferenceItem.GetRange(faces2[index3]);
                if (InterferenceItem.ContainsRange(true, range, item1.BoxsRange[index1]))
                  ranges2.Add(range);
                else
                  ranges2.Add((Point[]) null);
              }
              for (int index3 = 0; index3 < faces1.Count; ++index3)
              {
                if (ranges1[index3] != null)
                {
                  for (int index4 = 0; index4 < faces2.Count; ++index4)
                  {
                    // Both face ranges must pass the tolerant overlap test before the costlier
                    // triangle intersection runs.
                    if (ranges2[index4] != null && InterferenceItem.ContainsRange(true, ranges1[index3], ranges2[index4]))
                    {
                      Line crossLine = new Line();
                      if (InterferenceItem.GetCrossLine(faces1[index3], faces2[index4], ref crossLine))
                      {
                        cross.Add(crossLine.S);
                        cross.Add(crossLine.E);
                        if (isPoint)
                          return true;
                      }
                    }
                  }
                }
              }
            }
            // Incremented outside the filter so index2 keeps matching the position in item2.Boxs
            // even when a box is skipped; index1 below follows the same rule.
            ++index2;
          }
        }
        ++index1;
      }
      // True whenever cross holds any points, including points the caller put there before the
      // call.
      return 0 < cross.Count;
    }

    /// <summary>
    /// Reports whether two oriented boxes overlap: first by any corner of one lying inside the
    /// other in that box's plane frame, then by any pair of faces of their cube meshes crossing
    /// along a line not near a face edge.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool ContainsBox(Box box1, Box box2)
    {
      for (int index = 0; index < 2; ++index)
      {
        Box d1;
        Box d2;
        if (index == 0)
        {
          d1 = box1;
          d2 = box2;
        }
        else
        {
          d1 = box2;
          d2 = box1;
        }
        // In this frame the test treats a box as spanning Center ± Width/2 in X, Center ± Height/2
        // in Y, and Center.Z up to Center.Z + Depth in Z.
        Matrix matrix = Matrix.ToPlane(d1.Normal, d1.Vector);
        d1.Rotate(matrix);
        d2.Rotate(matrix);
        for (int index1 = 0; index1 < 8; ++index1)
        {
          Point edge = d2.get_Edge(index1);
          if (edge.X <= d1.Center.X + d1.Width * 0.5 && edge.X >= d1.Center.X - d1.Width * 0.5 && edge.Y <= d1.Center.Y + d1.Height * 0.5 && edge.Y >= d1.Center.Y - d1.Height * 0.5 && edge.Z <= d1.Depth + d1.Center.Z && edge.Z >= d1.Center.Z)
            return true;
        }
      }
      Rectangle rectangle1 = new Rectangle();
      rectangle1.Center = box1.Center;
      rectangle1.Normal = box1.Normal;
      rectangle1.Vector = box1.Vector;
      rectangle1.Width = box1.Width;
      rectangle1.Height = box1.Height;
      Rectangle rectangle2 = new Rectangle();
      rectangle2.Center = box2.Center;
      rectangle2.Normal = box2.Normal;
      rectangle2.Vector = box2.Vector;
      rectangle2.Width = box2.Width;
      rectangle2.Height = box2.Height;
      // Cube meshes are built from each box's base rectangle and depth for the face-crossing
      // fallback.
      Mesh mesh1 = Cube.CreateMesh(rectangle1, box1.Depth, 0.0);
      Mesh mesh2 = Cube.CreateMesh(rectangle2, box2.Depth, 0.0);
      for (int index = 0; index < mesh1.Faces.Count; ++index)
      {
        Mesh.Face face1 = mesh1.Faces[index];
        for (int index1 = 0; index1 < mesh2.Faces.Count; ++index1)
        {
          Mesh.Face face2 = mesh2.Faces[index1];
          Line crossLine = new Line();
          // Segments lying along an edge of either face within Epsilon are ignored.
          if (InterferenceItem.GetCrossLine(face1, face2, ref crossLine) && !InterferenceItem.IsNearEdgeLine(face1, face2, crossLine))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True when the cross line IsParallel to some edge of either quad and that edge's start lies
    /// within Epsilon (0.05) of the line; edges whose ends IsNear each other are skipped.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsNearEdgeLine(Mesh.Face face1, Mesh.Face face2, Line crossLine)
    {
      for (int index = 0; index < 4; ++index)
      {
        Line line = new Line();
        line.S = face1.Vertexs[index % 4].Point.op_Implicit();
        int next = index + 1;
        line.E = face1.Vertexs[next % 4].Point.op_Implicit();
        if (!line.S.IsNear(line.E))
        {
          Point vector = line.Vector;
          if (crossLine.Vector.IsParallel(vector) && crossLine.Distance(line.S) < Epsilon)
            return true;
        }
      }
      for (int index = 0; index < 4; ++index)
      {
        Line line = new Line();
        line.S = face2.Vertexs[index % 4].Point.op_Implicit();
        int next = index + 1;
        line.E = face2.Vertexs[next % 4].Point.op_Implicit();
        if (!line.S.IsNear(line.E))
        {
          Point vector = line.Vector;
          if (crossLine.Vector.IsParallel(vector) && crossLine.Distance(line.S) < Epsilon)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Tests a triangle against a box. Triangles with any two vertices near each other return
    /// false, and a vertex inside the box returns true. Then, for each of the six face rectangles,
    /// a triangle edge crossing the rectangle (half sizes widened by 0.001) returns true, as does
    /// the line through a rectangle edge hitting the triangle's interior.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IntersectsBox(Box box, Point p1, Point p2, Point p3)
    {
      if (p1.IsNear(p2))
        return false;
      if (p2.IsNear(p3))
        return false;
      if (p3.IsNear(p1))
        return false;
      if (box.Contains(p1))
        return true;
      if (box.Contains(p2))
        return true;
      if (box.Contains(p3))
        return true;
      Point edge1 = p2 - p1;
      Point edge2 = p3 - p2;
      Point edge3 = p1 - p3;
      for (int index1 = 0; index1 < 6; ++index1)
      {
        Rectangle plane = box.get_Plane(index1);
        Point normal = plane.Normal;
        Point vector = plane.Vector;
        Point yvector = plane.YVector;
        Point center = plane.Center;
        double halfWidth = plane.Width * 0.5 + 0.001;
        double halfHeight = plane.Height * 0.5 + 0.001;
        // An edge whose Point.Valvavan with the face normal is near zero is skipped before
        // Plane.Project, and the projected point must also lie on the edge segment per
        // Line.IsOnLine.
        if (!Calc.IsNearZero(Point.Valvavan(edge1, normal)))
        {
          Point projected = Plane.Project(center, normal, p1, edge1);
          Point offset = projected - center;
          if ((System.Math.Abs(Point.Valvavan(offset, vector)) <= halfWidth && System.Math.Abs(Point.Valvavan(offset, yvector)) <= halfHeight) && Line.IsOnLine(p1, p2, projected))
            return true;
        }
        if (!Calc.IsNearZero(Point.Valvavan(edge2, normal)))
        {
          Point projected = Plane.Project(center, normal, p2, edge2);
          Point offset = projected - center;
          if ((System.Math.Abs(Point.Valvavan(offset, vector)) <= halfWidth && System.Math.Abs(Point.Valvavan(offset, yvector)) <= halfHeight) && Line.IsOnLine(p2, p3, projected))
            return true;
        }
        if (!Calc.IsNearZero(Point.Valvavan(edge3, normal)))
        {
          Point projected = Plane.Project(center, normal, p3, edge3);
          Point offset = projected - center;
          if ((System.Math.Abs(Point.Valvavan(offset, vector)) <= halfWidth && System.Math.Abs(Point.Valvavan(offset, yvector)) <= halfHeight) && Line.IsOnLine(p3, p1, projected))
            return true;
        }
        // The side values take Point.Cross of each triangle edge with the projected point's
        // offset; the point is accepted only when Valvavan of side1 with side2 and with side3 are
        // both strictly positive, so a point exactly on a triangle edge fails here.
        Point triangleNormal = Point.Cross(edge1, edge2).UnitVector();
        for (int index2 = 0; index2 < 4; ++index2)
        {
          Line edgeLine = plane.get_EdgeLine(index2);
          Point start = edgeLine.S;
          Point direction = edgeLine.Vector;
          if (!Calc.IsNearZero(Point.Valvavan(direction, triangleNormal)))
          {
            Point projected = Plane.Project(p1, triangleNormal, start, direction);
            Point side1 = Point.Cross(edge1, projected - p2);
            Point side2 = Point.Cross(edge2, projected - p3);
            Point side3 = Point.Cross(edge3, projected - p1);
            if (Point.Valvavan(side1, side2) > 0.0 && Point.Valvavan(side1, side3) > 0.0)
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Tests two oriented boxes around their Median points on up to fifteen axes: each box's
    /// Vector, YVector and Normal, then the nine Point.Cross products of one box's axes with the
    /// other's. The boxes are reported apart as soon as, on one axis, the summed extent projections
    /// plus margin fall below the center-offset projection plus tolerance.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IntersectsBox(Box box1, Box box2, [MarshalAs(UnmanagedType.U1)] bool onLine)
    {
      Point offset = box1.Median - box2.Median;
      Point vector1 = box1.Vector;
      Point yvector1 = box1.YVector;
      Point normal1 = box1.Normal;
      Point extentX1 = vector1 * box1.Width / 2.0;
      Point extentY1 = yvector1 * box1.Height / 2.0;
      Point extentZ1 = normal1 * box1.Depth / 2.0;
      Point vector2 = box2.Vector;
      Point yvector2 = box2.YVector;
      Point normal2 = box2.Normal;
      Point extentX2 = vector2 * box2.Width / 2.0;
      Point extentY2 = yvector2 * box2.Height / 2.0;
      Point extentZ2 = normal2 * box2.Depth / 2.0;
      double margin;
      double tolerance;
      // With onLine, 0.001 is added to the extent side, so boxes that touch or sit within 0.001
      // pass; otherwise 0.001 is added to the offset side, so boxes must overlap by at least that
      // much. GetCross uses the first mode and ValidateClearance the second.
      if (onLine)
      {
        margin = 0.001;
        tolerance = 0.0;
      }
      else
      {
        margin = 0.0;
        tolerance = 0.001;
      }
      // The first six axes use Length of the box's own half extent, plus the other box's three
      // projected half extents.
      if (extentX1.Length() + InterferenceItem.AbsValvavan(extentX2, vector1) + InterferenceItem.AbsValvavan(extentY2, vector1) + InterferenceItem.AbsValvavan(extentZ2, vector1) + margin < InterferenceItem.AbsValvavan(offset, vector1) + tolerance)
        return false;
      if (extentY1.Length() + InterferenceItem.AbsValvavan(extentX2, yvector1) + InterferenceItem.AbsValvavan(extentY2, yvector1) + InterferenceItem.AbsValvavan(extentZ2, yvector1) + margin < InterferenceItem.AbsValvavan(offset, yvector1) + tolerance)
        return false;
      if (extentZ1.Length() + InterferenceItem.AbsValvavan(extentX2, normal1) + InterferenceItem.AbsValvavan(extentY2, normal1) + InterferenceItem.AbsValvavan(extentZ2, normal1) + margin < InterferenceItem.AbsValvavan(offset, normal1) + tolerance)
        return false;
      if (extentX2.Length() + InterferenceItem.AbsValvavan(extentX1, vector2) + InterferenceItem.AbsValvavan(extentY1, vector2) + InterferenceItem.AbsValvavan(extentZ1, vector2) + margin < InterferenceItem.AbsValvavan(offset, vector2) + tolerance)
        return false;
      if (extentY2.Length() + InterferenceItem.AbsValvavan(extentX1, yvector2) + InterferenceItem.AbsValvavan(extentY1, yvector2) + InterferenceItem.AbsValvavan(extentZ1, yvector2) + margin < InterferenceItem.AbsValvavan(offset, yvector2) + tolerance)
        return false;
      if (extentZ2.Length() + InterferenceItem.AbsValvavan(extentX1, normal2) + InterferenceItem.AbsValvavan(extentY1, normal2) + InterferenceItem.AbsValvavan(extentZ1, normal2) + margin < InterferenceItem.AbsValvavan(offset, normal2) + tolerance)
        return false;
      // A cross-product axis that IsNear reports as zero, as when its two source axes are
      // parallel, is skipped; the sum omits the two half extents along the axes that built it.
      Point axis1 = Point.Cross(vector1, vector2);
      if (!axis1.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis1) + InterferenceItem.AbsValvavan(extentY1, axis1) + InterferenceItem.AbsValvavan(extentY2, axis1) + InterferenceItem.AbsValvavan(extentZ2, axis1) + margin < InterferenceItem.AbsValvavan(offset, axis1) + tolerance)
          return false;
      }
      Point axis2 = Point.Cross(vector1, yvector2);
      if (!axis2.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis2) + InterferenceItem.AbsValvavan(extentY1, axis2) + InterferenceItem.AbsValvavan(extentX2, axis2) + InterferenceItem.AbsValvavan(extentZ2, axis2) + margin < InterferenceItem.AbsValvavan(offset, axis2) + tolerance)
          return false;
      }
      Point axis3 = Point.Cross(vector1, normal2);
      if (!axis3.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis3) + InterferenceItem.AbsValvavan(extentY1, axis3) + InterferenceItem.AbsValvavan(extentX2, axis3) + InterferenceItem.AbsValvavan(extentY2, axis3) + margin < InterferenceItem.AbsValvavan(offset, axis3) + tolerance)
          return false;
      }
      Point axis4 = Point.Cross(yvector1, vector2);
      if (!axis4.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis4) + InterferenceItem.AbsValvavan(extentX1, axis4) + InterferenceItem.AbsValvavan(extentY2, axis4) + InterferenceItem.AbsValvavan(extentZ2, axis4) + margin < InterferenceItem.AbsValvavan(offset, axis4) + tolerance)
          return false;
      }
      Point axis5 = Point.Cross(yvector1, yvector2);
      if (!axis5.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis5) + InterferenceItem.AbsValvavan(extentX1, axis5) + InterferenceItem.AbsValvavan(extentX2, axis5) + InterferenceItem.AbsValvavan(extentZ2, axis5) + margin < InterferenceItem.AbsValvavan(offset, axis5) + tolerance)
          return false;
      }
      Point axis6 = Point.Cross(yvector1, normal2);
      if (!axis6.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentZ1, axis6) + InterferenceItem.AbsValvavan(extentX1, axis6) + InterferenceItem.AbsValvavan(extentX2, axis6) + InterferenceItem.AbsValvavan(extentY2, axis6) + margin < InterferenceItem.AbsValvavan(offset, axis6) + tolerance)
          return false;
      }
      Point axis7 = Point.Cross(normal1, vector2);
      if (!axis7.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentY1, axis7) + InterferenceItem.AbsValvavan(extentX1, axis7) + InterferenceItem.AbsValvavan(extentY2, axis7) + InterferenceItem.AbsValvavan(extentZ2, axis7) + margin < InterferenceItem.AbsValvavan(offset, axis7) + tolerance)
          return false;
      }
      Point axis8 = Point.Cross(normal1, yvector2);
      if (!axis8.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentY1, axis8) + InterferenceItem.AbsValvavan(extentX1, axis8) + InterferenceItem.AbsValvavan(extentX2, axis8) + InterferenceItem.AbsValvavan(extentZ2, axis8) + margin < InterferenceItem.AbsValvavan(offset, axis8) + tolerance)
          return false;
      }
      Point axis9 = Point.Cross(normal1, normal2);
      if (!axis9.IsNear())
      {
        if (InterferenceItem.AbsValvavan(extentY1, axis9) + InterferenceItem.AbsValvavan(extentX1, axis9) + InterferenceItem.AbsValvavan(extentX2, axis9) + InterferenceItem.AbsValvavan(extentY2, axis9) + margin < InterferenceItem.AbsValvavan(offset, axis9) + tolerance)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Crosses every face rectangle of each box with all twelve edges of the other and returns,
    /// through point, the crossing closest to box2.Median; returns false and leaves point unchanged
    /// when no edge crosses any face.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private static bool GetIntersectPoint(Box box1, Box box2, ref Point point)
    {
      Point median = box2.Median;
      double minDistance = double.MaxValue;
      bool found = false;
      for (int index1 = 0; index1 < 2; ++index1)
      {
        Box box;
        Box other;
        if (index1 == 0)
        {
          box = box1;
          other = box2;
        }
        else
        {
          box = box2;
          other = box1;
        }
        for (int index2 = 0; index2 < 6; ++index2)
        {
          Rectangle plane = box.get_Plane(index2);
          for (int index3 = 0; index3 < 12; ++index3)
          {
            Line edgeLine = other.get_EdgeLine(index3);
            Point crossPoint = new Point();
            if (plane.GetCrossPointOnSegment(edgeLine.S, edgeLine.E, ref crossPoint))
            {
              double distance = crossPoint.Distance(median);
              if (distance < minDistance)
              {
                point = crossPoint;
                minDistance = distance;
                found = true;
              }
            }
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Absolute value of Point.Valvavan, used for every projection in the box test.
    /// </summary>
    private static double AbsValvavan(Point p1, Point p2)
    {
      return System.Math.Abs(Point.Valvavan(p1, p2));
    }

    /// <summary>
    /// Projects point along vector onto the face plane in float precision and reports whether the
    /// projection lies inside the quad. crossPoint receives the projection even when the result is
    /// false; when face.Normal.IsVertical(vector) holds, it returns false without touching
    /// crossPoint.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool GetCrossPoint(
      Mesh.Face face,
      Point vector,
      Point point,
      ref PointF crossPoint)
    {
      if (face.Normal.IsVertical((PointF) vector))
        return false;
      PointF vectorF = (PointF) vector;
      PointF pointF = (PointF) point;
      PointF projected = PointF.ProjectToPlane(face.Vertexs[0].Point, face.Normal, pointF, vectorF);
      bool result = true;
      for (int index = 0; index < 4; ++index)
      {
        PointF start = face.Vertexs[index].Point;
        PointF end = face.Vertexs[(index + 1) % 4].Point;
        // Edges shorter than 0.001 are skipped, so a quad with two coinciding corners is tested
        // with its remaining edges.
        if (start.Distance(end) < 0.001f)
          continue;
        PointF crossDirection = (projected - start).UnitVector();
        PointF edgeDirection = (end - start).UnitVector();
        // A projection lying on this edge segment counts as satisfying the edge.
        if (edgeDirection.IsNear(crossDirection))
        {
          double edgeLength = end.Distance(start);
          if (edgeLength >= projected.Distance(start))
            continue;
        }
        float side;
        // The side value is a 2D cross product in XY when Normal.Z is non-zero, else in YZ when
        // Normal.X is non-zero, else in XZ, flipped by the sign of that normal component. Example
        // in XY with Normal.Z > 0: start (0,0), end (1,0), projection (0.5,0.5) gives 0.5 × 1 − 0
        // × 0.5 = 0.5, not negative, so this edge passes.
        if (!Calc.IsNearZero(face.Normal.Z))
        {
          side = (float) (((double) projected.Y - (double) start.Y) * ((double) end.X - (double) start.X) - ((double) end.Y - (double) start.Y) * ((double) projected.X - (double) start.X));
          if (face.Normal.Z < 0f)
            side *= -1f;
        }
        else if (!Calc.IsNearZero(face.Normal.X))
        {
          side = (float) (((double) end.Y - (double) start.Y) * ((double) projected.Z - (double) start.Z) - ((double) projected.Y - (double) start.Y) * ((double) end.Z - (double) start.Z));
          if (face.Normal.X < 0f)
            side *= -1f;
        }
        else
        {
          side = (float) (((double) projected.X - (double) start.X) * ((double) end.Z - (double) start.Z) - ((double) end.X - (double) start.X) * ((double) projected.Z - (double) start.Z));
          if (face.Normal.Y < 0f)
            side *= -1f;
        }
        if (side < 0f)
        {
          result = false;
          break;
        }
      }
      crossPoint = projected;
      return result;
    }

    /// <summary>
    /// Runs GetCross in first-hit mode and returns the midpoint of the first segment found; for
    /// endpoints (0,0,0) and (2,4,0) the result is (1,2,0). crossPoint is left unchanged on false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool GetCrossPoint(
      ref InterferenceItem item1,
      ref InterferenceItem item2,
      ref Point crossPoint)
    {
      PointArray pointArray = new PointArray();
      if (InterferenceItem.GetCross(ref item1, ref item2, true, ref pointArray))
      {
        Point end = pointArray[1];
        Point middle = (pointArray[0] + end) / 2.0;
        crossPoint = middle;
        return true;
      }
      return false;
    }

    /// <summary>
    /// True when the items have any crossing face pair; the crossing point itself is discarded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsCross(
      ref InterferenceItem item1,
      ref InterferenceItem item2)
    {
      Point crossPoint = new Point();
      return InterferenceItem.GetCrossPoint(ref item1, ref item2, ref crossPoint);
    }

    /// <summary>
    /// Returns true when target keeps clear of the base by the given clearance, and false, with
    /// crossPoint set, when some target triangle touches the clearance box. Clearances below 0.001
    /// and empty target boxes pass at once.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool ValidateClearance(
      InterferenceItem @base,
      InterferenceItem target,
      double clearance,
      ref Point crossPoint)
    {
      if (clearance < 0.001 || target.MaxBox.IsEmpty())
        return true;
      Box clearanceBox = new Box();
      Dictionary<double, Box> clearanceBoxes = @base.ClearanceBoxes;
      // A precomputed box stored under exactly this clearance is preferred; otherwise MaxBox is
      // inflated by twice the clearance, and an empty MaxBox passes.
      if (clearanceBoxes == null || !clearanceBoxes.TryGetValue(clearance, out clearanceBox))
      {
        if (@base.MaxBox.IsEmpty())
          return true;
        clearanceBox = @base.MaxBox;
        clearanceBox.Inflate(clearance * 2.0);
      }
      // The strict box test (onLine false) filters first on the combined target box, then on each
      // primitive box below.
      if (clearanceBox.IsEmpty() || !InterferenceItem.IntersectsBox(clearanceBox, target.MaxBox, false))
        return true;
      int index1 = 0;
      foreach (Box box in target.Boxs)
      {
        // Reading Meshs builds all target meshes on first use; index1 follows the position in
        // target.Boxs so the mesh matches the box.
        if (InterferenceItem.IntersectsBox(clearanceBox, box, false))
        {
          Mesh mesh = target.Meshs[index1];
          if (mesh != null)
          {
            for (int index2 = 0; index2 < mesh.Faces.Count; ++index2)
            {
              Mesh.Face face = mesh.Faces[index2];
              if (face != null)
              {
                // Each quad face is tested as triangles (0,1,2) and (0,2,3), matching the
                // (2,3,0) split used for cross lines.
                Point vertex2 = face.Vertexs[2].Point.op_Implicit();
                Point vertex1 = face.Vertexs[1].Point.op_Implicit();
                Point vertex0 = face.Vertexs[0].Point.op_Implicit();
                bool intersects = InterferenceItem.IntersectsBox(clearanceBox, vertex0, vertex1, vertex2);
                if (!intersects)
                {
                  Point vertex3 = face.Vertexs[3].Point.op_Implicit();
                  Point otherVertex2 = face.Vertexs[2].Point.op_Implicit();
                  Point otherVertex1 = face.Vertexs[0].Point.op_Implicit();
                  intersects = InterferenceItem.IntersectsBox(clearanceBox, otherVertex1, otherVertex2, vertex3);
                }
                if (intersects)
                {
                  // The reported point is the base entity's BasePoint, not the contact location.
                  crossPoint = @base.Entity.BasePoint;
                  return false;
                }
              }
            }
          }
        }
        ++index1;
      }
      return true;
    }

    /// <summary>
    /// Returns the box ValidateClearance tests against: the stored box for this exact clearance,
    /// else MaxBox inflated by twice the clearance. When MaxBox is empty, the result is the new
    /// Box() if there is no dictionary, or default(Box) left by the failed TryGetValue if there is
    /// one.
    /// </summary>
    public static Box GetClearanceBox(InterferenceItem @base, double clearance)
    {
      Box clearanceBox = new Box();
      Dictionary<double, Box> clearanceBoxes = @base.ClearanceBoxes;
      if (clearanceBoxes == null || !clearanceBoxes.TryGetValue(clearance, out clearanceBox))
      {
        if (!@base.MaxBox.IsEmpty())
        {
          clearanceBox = @base.MaxBox;
          clearanceBox.Inflate(clearance * 2.0);
        }
      }
      return clearanceBox;
    }

    /// <summary>
    /// Exposes the combined box that ValidateClearance uses as its first target filter.
    /// </summary>
    public static Box GetTargetMaxBox(InterferenceItem target)
    {
      return target.MaxBox;
    }
  }
}
