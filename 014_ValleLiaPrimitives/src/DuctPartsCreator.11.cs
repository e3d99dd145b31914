using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
  public partial class DuctPartsCreator
  {
    /// <summary>
    /// Builds the quarter arc that rounds one side of a curved hopper, in the plane of that side.
    /// The arc is written into the caller's arc. It returns false when the radius comes out near
    /// zero, and then the caller uses straight lines for that side.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static public bool GetThopperParametersArcs
    (
      [MarshalAs(UnmanagedType.U1)] bool vertical,
      [MarshalAs(UnmanagedType.U1)] bool right,
      Rectangle shapeOfLower,
      Point centerOfUpper,
      double widthOfUpper,
      double heightOfUpper,
      double radius,
      ref ValleLia.Math.Arc arc
    )
    {
      Point yVector;
      Point normal;
      Point vector = shapeOfLower.Vector;
      normal = shapeOfLower.Normal;
      yVector = shapeOfLower.YVector;
      double lengthOfLine;
      Rectangle rectangle = shapeOfLower;
      rectangle.Center = centerOfUpper;
      rectangle.Width = widthOfUpper;
      rectangle.Height = heightOfUpper;
      // The vertical branch ignores the radius parameter, so the arc always spans the full offset
      // between the lower and upper edges.
      if (vertical)
      {
        if (right)
        {
          Point top;
          {
            top = shapeOfLower.Top;
            lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Top - top, yVector);
          }
        }
        else
        {
          Point bottom;
          {
            bottom = shapeOfLower.Bottom;
            lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Bottom - bottom, yVector);
          }
        }
        // The offset is signed by direction, and only its size matters for the radius. The side is
        // chosen by the right flag.
        lengthOfLine = System.Math.Abs(lengthOfLine);
        arc.Radius = lengthOfLine;
      }
      else
      {
        if (right)
        {
          Point rightOfLower;
          rightOfLower = shapeOfLower.Right;
          lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Right - rightOfLower, vector);
        }
        else
        {
          Point left;
          left = shapeOfLower.Left;
          lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Left - left, vector);
        }
        lengthOfLine = System.Math.Abs(lengthOfLine);
        // The requested radius is used only when it lies in (0, lengthOfLine]. Otherwise the arc
        // takes the whole offset. For example, with an offset of 200 and radius 50, the arc radius
        // is 50 and a straight run of 150 comes before it. With radius 0 or 300, the arc radius is
        // 200.
        if (!(radius <= 0.0) && !(radius > lengthOfLine))
        {
          arc.Radius = radius;
        }
        else
        {
          arc.Radius = lengthOfLine;
        }
      }
      // When the two openings are flush on this side there is no offset and so no arc.
      if (Calc.IsNearZero(arc.Radius))
      {
        return false;
      }
      if (vertical)
      {
        if (right)
        {
          Point lineOffset;
          Point radiusOffset;
          radiusOffset = normal * arc.Radius;
          // The start of the arc is moved along the side by the straight part (lengthOfLine -
          // radius), and it is raised by the radius along the normal so that the arc center sits
          // off the lower plane.
          lineOffset = yVector * (lengthOfLine - arc.Radius);
          Point center;
          center = shapeOfLower.Top - lineOffset + radiusOffset;
          arc.Center = center;
          Point arcVector;
          arcVector = -normal;
          arc.Vector = arcVector;
          Point arcNormal;
          arcNormal = -vector;
          arc.Normal = arcNormal;
        }
        else
        {
          Point lineOffset;
          Point radiusOffset;
          radiusOffset = normal * arc.Radius;
          lineOffset = yVector * (lengthOfLine - arc.Radius);
          Point center;
          center = shapeOfLower.Bottom + lineOffset + radiusOffset;
          arc.Center = center;
          Point arcVector;
          arcVector = -normal;
          arc.Vector = arcVector;
          arc.Normal = vector;
        }
      }
      else if (right)
      {
        Point lineOffset;
        Point radiusOffset;
        radiusOffset = normal * arc.Radius;
        lineOffset = vector * (lengthOfLine - arc.Radius);
        Point center;
        center = shapeOfLower.Right - lineOffset + radiusOffset;
        arc.Center = center;
        Point arcVector;
        arcVector = -normal;
        arc.Vector = arcVector;
        arc.Normal = yVector;
      }
      else
      {
        Point lineOffset;
        Point radiusOffset;
        radiusOffset = normal * arc.Radius;
        lineOffset = vector * (lengthOfLine - arc.Radius);
        Point center;
        center = shapeOfLower.Left + lineOffset + radiusOffset;
        arc.Center = center;
        Point arcVector;
        arcVector = -normal;
        arc.Vector = arcVector;
        Point arcNormal;
        arcNormal = -yVector;
        arc.Normal = arcNormal;
      }
      // Every branch uses a fixed quarter sweep that starts at the arc vector (-normal). With
      // this, the arc leaves the lower plane along the normal and ends parallel to the side.
      arc.StartAngle = 0.0;
      arc.SweepAngle = 90.0;
      return true;
    }

    /// <summary>
    /// Adds one hopper band to the mesh. All four arrays must hold the same number of points, n.
    /// The face indices assume that pointsLeftBottom and pointsRightBottom have the counts of
    /// pointsLeftTop and pointsRightTop.
    /// </summary>
    public static void AddMeshThopper_AddMesh(
      Mesh mesh,
      PointArray pointsRightTop,
      PointArray pointsLeftTop,
      PointArray pointsLeftBottom,
      PointArray pointsRightBottom,
      [MarshalAs(UnmanagedType.U1)] bool edgeOfBottom,
      [MarshalAs(UnmanagedType.U1)] bool edgeOfTop,
      [MarshalAs(UnmanagedType.U1)] bool edgeOfRightStart,
      [MarshalAs(UnmanagedType.U1)] bool edgeOfLeftStart,
      ref int baseVertexBottomIndex,
      ref int baseVertexTopIndex,
      ref int pointsLeftCount,
      ref int pointsRightCount)
    {
      int vertexCount;
      vertexCount = mesh.Vertexs.Count;
      pointsLeftCount = pointsLeftTop.Count;
      pointsRightCount = pointsRightTop.Count;
      // The vertices go in this order: the first array bound to the bottom block, then the second,
      // then the third and fourth as the top block. The base indices are relative to the vertex
      // count the mesh had on entry.
      baseVertexBottomIndex = 0;
      int indexLeftBottom = 0;
      if (0 < pointsLeftBottom.Count)
      {
        do
        {
          Point point = (Point)pointsLeftBottom[indexLeftBottom];
          mesh.AddVertex((PointF)point);
          indexLeftBottom++;
        }
        while (indexLeftBottom < pointsLeftBottom.Count);
      }
      int indexRightBottom = 0;
      if (0 < pointsRightBottom.Count)
      {
        do
        {
          Point point = (Point)pointsRightBottom[indexRightBottom];
          mesh.AddVertex((PointF)point);
          indexRightBottom++;
        }
        while (indexRightBottom < pointsRightBottom.Count);
      }
      // For example, if the mesh held 10 vertices and n = 3, the bottom block is vertices 10..15
      // and the top block is 16..21. This value becomes 6, and it is added back to 10 when faces
      // are built.
      baseVertexTopIndex = mesh.Vertexs.Count - vertexCount;
      int indexLeftTop = 0;
      if (0 < pointsLeftTop.Count)
      {
        do
        {
          Point point = (Point)pointsLeftTop[indexLeftTop];
          mesh.AddVertex((PointF)point);
          indexLeftTop++;
        }
        while (indexLeftTop < pointsLeftTop.Count);
      }
      int indexRightTop = 0;
      if (0 < pointsRightTop.Count)
      {
        do
        {
          Point point = (Point)pointsRightTop[indexRightTop];
          mesh.AddVertex((PointF)point);
          indexRightTop++;
        }
        while (indexRightTop < pointsRightTop.Count);
      }
      // Each strip gets n - 1 quads. With fewer than two points per array, no faces are added, but
      // the vertices are still added.
      int faceIndexBottom = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          Mesh.FaceEdgeFlags faceEdgeFlags = Mesh.FaceEdgeFlags.None;
          // Only the first quad of the strip gets the caller's visible flag on its start edge. The
          // edges inside the strip stay hidden, so the side reads as one face.
          if (faceIndexBottom == 0 && edgeOfBottom)
          {
            faceEdgeFlags = Mesh.FaceEdgeFlags.Visible;
          }

          int baseIndex = baseVertexBottomIndex;
          int vertexIndex = baseIndex + faceIndexBottom + vertexCount;
          // The opposite vertex is the same index i in the second bottom array, which starts
          // pointsLeftCount vertices after the first.
          int vertexIndexOpposite = baseIndex + pointsLeftCount + faceIndexBottom + vertexCount;
          // The vertex indices are narrowed to short. For these faces to be valid, the mesh must
          // stay below 32768 vertices.
          mesh.AddFace((short)vertexIndex, (short)vertexIndexOpposite, (short)(vertexIndexOpposite + 1), (short)(vertexIndex + 1),
            faceEdgeFlags,
            Mesh.FaceEdgeFlags.Visible,
            Mesh.FaceEdgeFlags.None,
            Mesh.FaceEdgeFlags.Visible);
          faceIndexBottom++;
        }
        while (faceIndexBottom < pointsLeftCount - 1);
      }

      int faceIndexTop = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          Mesh.FaceEdgeFlags faceEdgeFlags = Mesh.FaceEdgeFlags.None;
          if (faceIndexTop == 0 && edgeOfTop)
          {
            faceEdgeFlags = Mesh.FaceEdgeFlags.Visible;
          }

          int baseIndex = baseVertexTopIndex;
          int vertexIndex = baseIndex + faceIndexTop + vertexCount;
          int vertexIndexOpposite = vertexIndex + pointsLeftCount;
          // The winding is the reverse of the bottom strip, so that this face's normal points
          // outward on the opposite side.
          mesh.AddFace((short)(vertexIndex + 1), (short)(vertexIndexOpposite + 1), (short)vertexIndexOpposite, (short)vertexIndex,
            Mesh.FaceEdgeFlags.None,
            Mesh.FaceEdgeFlags.Visible,
            faceEdgeFlags,
            Mesh.FaceEdgeFlags.Visible);
          faceIndexTop++;
        }
        while (faceIndexTop < pointsLeftCount - 1);
      }

      int faceIndexLeft = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          Mesh.FaceEdgeFlags faceEdgeFlags = Mesh.FaceEdgeFlags.None;
          if (faceIndexLeft == 0 && edgeOfLeftStart)
          {
            faceEdgeFlags = Mesh.FaceEdgeFlags.Visible;
          }
          // The left strip joins index i of the first bottom array to index i of the first top
          // array.
          int vertexIndexBottom = baseVertexBottomIndex + faceIndexLeft + vertexCount;
          int vertexIndexTop = baseVertexTopIndex + faceIndexLeft + vertexCount;
          mesh.AddFace((short)vertexIndexTop, (short)vertexIndexBottom, (short)(vertexIndexBottom + 1), (short)(vertexIndexTop + 1),
            faceEdgeFlags,
            Mesh.FaceEdgeFlags.Visible,
            Mesh.FaceEdgeFlags.None,
            Mesh.FaceEdgeFlags.Visible);
          faceIndexLeft++;
        }
        while (faceIndexLeft < pointsLeftCount - 1);
      }

      int faceIndexRight = 0;
      if (0 < pointsRightCount - 1)
      {
        do
        {
          Mesh.FaceEdgeFlags faceEdgeFlags = Mesh.FaceEdgeFlags.None;
          if (faceIndexRight == 0 && edgeOfRightStart)
          {
            faceEdgeFlags = Mesh.FaceEdgeFlags.Visible;
          }

          int leftCount = pointsLeftCount;
          // The right strip joins the second array of each block, which is offset by
          // pointsLeftCount.
          int vertexIndexTop = leftCount + baseVertexTopIndex + faceIndexRight + vertexCount;
          int vertexIndexBottom = baseVertexBottomIndex + leftCount + faceIndexRight + vertexCount;
          mesh.AddFace((short)(vertexIndexTop + 1), (short)(vertexIndexBottom + 1), (short)vertexIndexBottom, (short)vertexIndexTop,
            Mesh.FaceEdgeFlags.None,
            Mesh.FaceEdgeFlags.Visible,
            faceEdgeFlags,
            Mesh.FaceEdgeFlags.Visible);
          faceIndexRight++;
        }
        while (faceIndexRight < pointsRightCount - 1);
      }
    }

    /// <summary>
    /// Builds a hopper whose two sides, along the vector, curve into the upper opening through
    /// arcs. The other two sides are sampled at the same normal heights, so every strip has
    /// matching point counts.
    /// </summary>
    public static void AddMeshCurveThopper(
      Mesh mesh,
      DivideSetting divideSetting,
      Rectangle shapeOfLower,
      Point centerOfUpper,
      double widthOfUpper,
      double heightOfUpper,
      double radius,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfRightStart,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfLeftStart,
      ref bool edgeOfBottom,
      ref bool edgeOfTop,
      ref int baseVertexBottomIndex,
      ref int baseVertexTopIndex,
      ref int pointsLeftCount,
      ref int pointsRightCount)
    {
      Point normal;
      Point vector;
      vector = shapeOfLower.Vector;
      normal = shapeOfLower.Normal;
      Point yVector;
      yVector = shapeOfLower.YVector;
      Arc arcLeft;
      arcLeft = new Arc();
      // Only the horizontal arcs (vertical = false) are used here.
      bool arcLeftExist = GetThopperParametersArcs(false, false, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, radius, ref arcLeft);
      Arc arcRight;
      arcRight = new Arc();
      bool arcRightExist = GetThopperParametersArcs(false, true, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, radius, ref arcRight);
      List<ValleLia.Math.Arc> arcs = new List<ValleLia.Math.Arc>();
      if (arcLeftExist)
      {
        arcs.Add(arcLeft);
      }
      if (arcRightExist)
      {
        arcs.Add(arcRight);
      }
      int maxDivideCount;
      // One divide count is shared by both arcs, so that the opposite sides get the same number of
      // points.
      maxDivideCount = GetMaxDivideCount(divideSetting, arcs);
      Point upperRightY = yVector * heightOfUpper * 0.5;
      Point upperRightX = vector * widthOfUpper * 0.5;
      Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      // The edges of the lower rectangle are indexed 0 right-top, 1 left-top, 2 left-bottom and 3
      // right-bottom. Each one is paired with the matching corner of the upper opening.
      Point edgeRight = shapeOfLower.get_Edge(0);
      Line lineRight = new Line(edgeRight, eUpperRight);
      Point upperLeftY = yVector * heightOfUpper * 0.5;
      Point upperLeftX = vector * widthOfUpper * 0.5;
      Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Point edgeLeft = shapeOfLower.get_Edge(1);
      Line lineLeft = new Line(edgeLeft, eUpperLeft);
      Point underLeftY = yVector * heightOfUpper * 0.5;
      Point underLeftX = vector * widthOfUpper * 0.5;
      Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Line lineOLeft = new Line(edgeUnderLeft, eUnderLeft);
      Point underRightY = yVector * heightOfUpper * 0.5;
      Point underRightX = vector * widthOfUpper * 0.5;
      Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Line lineORight = new Line(edgeUnderRight, eUnderRight);
      Line lineTRight = new ValleLia.Math.Line(lineRight.S, lineRight.E);
      Line lineTLeft = new Line(lineLeft.S, lineLeft.E);
      Line lineOTLeft = new Line(lineOLeft.S, lineOLeft.E);
      Line lineOTRight = new Line(lineORight.S, lineORight.E);
      PointArray pointsBottomRight = new PointArray();
      PointArray pointsBottomLeft = new PointArray();
      PointArray pointsTopLeft = new PointArray();
      PointArray pointsTopRight = new PointArray();
      int index;
      if (arcRightExist)
      {
        pointsTopRight.Add(DividePoints(arcRight, lineOTRight, normal, vector, maxDivideCount));
        pointsBottomRight.Add(DividePoints(arcRight, lineTRight, normal, vector, maxDivideCount));
        // Each arc point is copied to the opposite straight edge at the same fraction of rise
        // along the normal. For example, if a point is 30 up and the edge rises 120 in total, it
        // lands a quarter of the way along that edge.
        double lengthOfNormal = Point.Valvavan(lineOTLeft.E - lineOTLeft.S, normal);
        index = 0;
        if (0 < maxDivideCount + 1)
        {
          do
          {
            double lengthTop = Point.Valvavan(pointsTopRight[index] - lineOTLeft.S, normal);
            Point offsetTop = lineOTLeft.Vector * lineOTLeft.Length() * (lengthTop / lengthOfNormal);
            Point pointTop = lineOTLeft.S + offsetTop;
            pointsTopLeft.Add(pointTop);
            double lengthBottom = Point.Valvavan(pointsBottomRight[index] - lineTLeft.S, normal);
            Point offsetBottom = lineTLeft.Vector * lineTLeft.Length() * (lengthBottom / lengthOfNormal);
            Point pointBottom = lineTLeft.S + offsetBottom;
            pointsBottomLeft.Add(pointBottom);
            index++;
          }
          while (index < maxDivideCount + 1);
        }
      }

      if (arcLeftExist)
      {
        pointsTopLeft.Add(DividePoints(arcLeft, lineOTLeft, normal, vector, maxDivideCount));
        pointsBottomLeft.Add(DividePoints(arcLeft, lineTLeft, normal, vector, maxDivideCount));
        double lengthOfNormal = Point.Valvavan(lineOTRight.E - lineOTRight.S, normal);
        index = 0;
        if (0 < maxDivideCount + 1)
        {
          do
          {
            double lengthTop = Point.Valvavan(pointsTopLeft[index] - lineOTRight.S, normal);
            Point offsetTop = lineOTRight.Vector * lineOTRight.Length() * (lengthTop / lengthOfNormal);
            Point pointTop = lineOTRight.S + offsetTop;
            pointsTopRight.Add(pointTop);
            double lengthBottom = Point.Valvavan(pointsBottomLeft[index] - lineTRight.S, normal);
            Point offsetBottom = lineTRight.Vector * lineTRight.Length() * (lengthBottom / lengthOfNormal);
            Point pointBottom = lineTRight.S + offsetBottom;
            pointsBottomRight.Add(pointBottom);
            index++;
          }
          while (index < maxDivideCount + 1);
        }
      }

      // With no arc on either side, each edge starts with a straight segment from its start to its
      // end.
      if (!arcRightExist && !arcLeftExist)
      {
        pointsBottomRight.Add(lineTRight.S);
        pointsBottomLeft.Add(lineTLeft.S);
        pointsTopLeft.Add(lineOTLeft.S);
        pointsTopRight.Add(lineOTRight.S);
        pointsBottomRight.Add(lineTRight.E);
        pointsBottomLeft.Add(lineTLeft.E);
        pointsTopLeft.Add(lineOTLeft.E);
        pointsTopRight.Add(lineOTRight.E);
      }

      // The face direction is taken before the final end points are added, so it runs from the
      // first point to the last sampled point.
      Point startOfTopRight = pointsTopRight[0];
      Point directionOfTopRight = pointsTopRight[pointsTopRight.Count - 1] - startOfTopRight;
      Point normalOfFace = Point.Cross(vector, directionOfTopRight);
      Point unitNormalOfBottom = normalOfFace.UnitVector();
      Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      // The bottom outline is drawn only when the upper opening does not line up with the lower
      // bottom edge.
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      // It also needs the face normal's Z sign to match yVector's, unless yVector is horizontal.
      // This depends on the view orientation of the part.
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      Point startOfBottomRight = pointsBottomRight[0];
      Point directionOfBottomRight = pointsBottomRight[pointsBottomRight.Count - 1] - startOfBottomRight;
      normalOfFace = Point.Cross(-vector, directionOfBottomRight);
      Point unitNormalOfTop = normalOfFace.UnitVector();
      Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      // For the top face the test is reversed: the normal's Z sign must be opposite to yVector's.
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      // Every edge ends exactly at its upper corner, whatever sampling came before.
      pointsBottomRight.Add(lineTRight.E);
      pointsBottomLeft.Add(lineTLeft.E);
      pointsTopLeft.Add(lineOTLeft.E);
      pointsTopRight.Add(lineOTRight.E);
      // A start edge is shown only on a side without an arc, and only if the caller has not hidden
      // it.
      bool edgeOfLeftStart = !arcLeftExist && !hideEdgeOfLeftStart;
      bool edgeOfRightStart = !arcRightExist && !hideEdgeOfRightStart;
      AddMeshThopper_AddMesh(mesh,
        pointsBottomRight,
        pointsBottomLeft,
        pointsTopLeft,
        pointsTopRight,
        edgeOfBottom,
        edgeOfTop,
        edgeOfRightStart,
        edgeOfLeftStart,
        ref baseVertexBottomIndex,
        ref baseVertexTopIndex,
        ref pointsLeftCount,
        ref pointsRightCount);
    }

    /// <summary>
    /// Builds a hopper whose sides run straight up to a cut height, cutX, along the normal, and
    /// then on to the upper corners. Each side gives three points.
    /// </summary>
    public static void AddMeshStraightThopper(
      Mesh mesh,
      DivideSetting divideSetting,
      Rectangle shapeOfLower,
      Point centerOfUpper,
      double widthOfUpper,
      double heightOfUpper,
      double cutX,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfRightStart,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfLeftStart,
      ref bool edgeOfBottom,
      ref bool edgeOfTop,
      ref int baseVertexBottomIndex,
      ref int baseVertexTopIndex,
      ref int pointsLeftCount,
      ref int pointsRightCount)
    {
      Point vector = shapeOfLower.Vector;
      Point normal = shapeOfLower.Normal;
      Point yVector = shapeOfLower.YVector;
      double lengthOfNormal = Point.Valvavan(centerOfUpper - shapeOfLower.Center, normal);
      // A cut that is not positive, or that lies beyond the normal distance between the centers,
      // is clamped to that distance. In that case the cut lands at the upper height.
      if (cutX <= 0.0 || cutX > lengthOfNormal)
      {
        cutX = lengthOfNormal;
      }
      Point upperRightY = yVector * heightOfUpper * 0.5;
      Point upperRightX = vector * widthOfUpper * 0.5;
      Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      Point edgeRight = shapeOfLower.get_Edge(0);
      Line lineRight = new Line(edgeRight, eUpperRight);
      Point upperLeftY = yVector * heightOfUpper * 0.5;
      Point upperLeftX = vector * widthOfUpper * 0.5;
      Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Point edgeLeft = shapeOfLower.get_Edge(1);
      Line lineLeft = new Line(edgeLeft, eUpperLeft);
      Point underLeftY = yVector * heightOfUpper * 0.5;
      Point underLeftX = vector * widthOfUpper * 0.5;
      Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Line lineOLeft = new Line(edgeUnderLeft, eUnderLeft);
      Point underRightY = yVector * heightOfUpper * 0.5;
      Point underRightX = vector * widthOfUpper * 0.5;
      Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Line lineORight = new Line(edgeUnderRight, eUnderRight);
      Point directionRight = lineRight.E - lineRight.S;
      // At the cut, each edge already has its full offset along the vector. The offset along
      // yVector is scaled by the share of the rise reached. For example, if the rise is 100, the
      // cut is 40 and the y offset is 50, the cut point is 20 along y and 40 up.
      double ratio = cutX / Point.Valvavan(directionRight, normal);
      Point yOffsetRight = yVector * Point.Valvavan(directionRight, yVector) * ratio;
      Point xOffsetRight = vector * Point.Valvavan(directionRight, vector);
      Point normalOffsetRight = normal * cutX;
      Point point;
      point = lineRight.S + normalOffsetRight + xOffsetRight + yOffsetRight;
      Line lineTRight = new ValleLia.Math.Line(lineRight.S, point);
      Point directionLeft = lineLeft.E - lineLeft.S;
      Point yOffsetLeft = yVector * Point.Valvavan(directionLeft, yVector) * ratio;
      Point xOffsetLeft = vector * Point.Valvavan(directionLeft, vector);
      Point normalOffsetLeft = normal * cutX;
      point = lineLeft.S + normalOffsetLeft + xOffsetLeft + yOffsetLeft;
      Line lineTLeft = new Line(lineLeft.S, point);
      Point directionOLeft = lineOLeft.E - lineOLeft.S;
      Point yOffsetOLeft = yVector * Point.Valvavan(directionOLeft, yVector) * ratio;
      Point xOffsetOLeft = vector * Point.Valvavan(directionOLeft, vector);
      Point normalOffsetOLeft = normal * cutX;
      point = lineOLeft.S + normalOffsetOLeft + xOffsetOLeft + yOffsetOLeft;
      Line lineOTLeft = new Line(lineOLeft.S, point);
      Point directionORight = lineORight.E - lineORight.S;
      Point yOffsetORight = yVector * Point.Valvavan(directionORight, yVector) * ratio;
      Point xOffsetORight = vector * Point.Valvavan(directionORight, vector);
      Point normalOffsetORight = normal * cutX;
      point = lineORight.S + normalOffsetORight + xOffsetORight + yOffsetORight;
      Line lineOTRight = new Line(lineORight.S, point);
      PointArray pointsTopLeft = new PointArray();
      PointArray pointsOTLeft = new PointArray();
      PointArray pointsOTRight = new PointArray();
      PointArray pointsOTTop = new PointArray();
      pointsTopLeft.Add(lineRight.S);
      pointsOTLeft.Add(lineLeft.S);
      pointsOTRight.Add(lineOLeft.S);
      pointsOTTop.Add(lineORight.S);
      pointsTopLeft.Add(lineTRight.E);
      pointsOTLeft.Add(lineTLeft.E);
      pointsOTRight.Add(lineOTLeft.E);
      pointsOTTop.Add(lineOTRight.E);
      Point startOfBottom = pointsOTTop[0];
      Point directionOfBottom = pointsOTTop[pointsOTTop.Count - 1] - startOfBottom;
      Point normalOfFace = Point.Cross(vector, directionOfBottom);
      Point unitNormalOfBottom = normalOfFace.UnitVector();
      Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      Point startOfTop = pointsTopLeft[0];
      Point directionOfTop = pointsTopLeft[pointsTopLeft.Count - 1] - startOfTop;
      normalOfFace = Point.Cross(-vector, directionOfTop);
      Point unitNormalOfTop = normalOfFace.UnitVector();
      Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      pointsTopLeft.Add(lineRight.E);
      pointsOTLeft.Add(lineLeft.E);
      pointsOTRight.Add(lineOLeft.E);
      pointsOTTop.Add(lineORight.E);
      Point rightOfLower = shapeOfLower.Right;
      Point leftOfLower = shapeOfLower.Left;
      // A start edge is shown only when the upper side is flush with the lower side along the
      // vector, and the caller has not hidden it.
      bool edgeOfRightStart = Calc.IsNearZero(Point.Valvavan(centerOfUpper + vector * widthOfUpper * 0.5 - rightOfLower, vector)) && !hideEdgeOfRightStart;
      bool edgeOfLeftStart = Calc.IsNearZero(Point.Valvavan(centerOfUpper - vector * widthOfUpper * 0.5 - leftOfLower, vector)) && !hideEdgeOfLeftStart;
      AddMeshThopper_AddMesh(mesh,
        pointsTopLeft,
        pointsOTLeft,
        pointsOTRight,
        pointsOTTop,
        edgeOfBottom,
        edgeOfTop,
        edgeOfRightStart,
        edgeOfLeftStart,
        ref baseVertexBottomIndex,
        ref baseVertexTopIndex,
        ref pointsLeftCount,
        ref pointsRightCount);
    }

    /// <summary>
    /// Builds a hopper whose four edges run straight from each lower corner to the matching upper
    /// corner. Each edge gives two points, so each side is a single quad.
    /// </summary>
    public static void AddMeshCornerThopper(
      Mesh mesh,
      DivideSetting divideSetting,
      Rectangle shapeOfLower,
      Point centerOfUpper,
      double widthOfUpper,
      double heightOfUpper,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfRightStart,
      [MarshalAs(UnmanagedType.U1)] bool hideEdgeOfLeftStart,
      ref bool edgeOfBottom,
      ref bool edgeOfTop,
      ref int baseVertexBottomIndex,
      ref int baseVertexTopIndex,
      ref int pointsLeftCount,
      ref int pointsRightCount)
    {
      Point vector = shapeOfLower.Vector;
      Point yVector = shapeOfLower.YVector;
      Point upperRightY = yVector * heightOfUpper * 0.5;
      Point upperRightX = vector * widthOfUpper * 0.5;
      Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      Point edgeRight = shapeOfLower.get_Edge(0);
      Line lineRight = new Line(edgeRight, eUpperRight);
      Point upperLeftY = yVector * heightOfUpper * 0.5;
      Point upperLeftX = vector * widthOfUpper * 0.5;
      Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Point edgeLeft = shapeOfLower.get_Edge(1);
      Line lineLeft = new Line(edgeLeft, eUpperLeft);
      Point underLeftY = yVector * heightOfUpper * 0.5;
      Point underLeftX = vector * widthOfUpper * 0.5;
      Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Line lineOLeft = new Line(edgeUnderLeft, eUnderLeft);
      Point underRightY = yVector * heightOfUpper * 0.5;
      Point underRightX = vector * widthOfUpper * 0.5;
      Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Line lineORight = new Line(edgeUnderRight, eUnderRight);
      PointArray pointsRightTop = new PointArray();
      PointArray pointsLeftTop = new PointArray();
      PointArray pointsLeftBottom = new PointArray();
      PointArray pointsRightBottom = new PointArray();
      pointsRightTop.Add(lineRight.S);
      pointsLeftTop.Add(lineLeft.S);
      pointsLeftBottom.Add(lineOLeft.S);
      pointsRightBottom.Add(lineORight.S);
      pointsRightTop.Add(lineRight.E);
      pointsLeftTop.Add(lineLeft.E);
      pointsLeftBottom.Add(lineOLeft.E);
      pointsRightBottom.Add(lineORight.E);
      // The top and bottom edge tests match those of the other hopper kinds, so the outlines agree
      // between variants.
      Point startOfBottom = pointsRightBottom[0];
      Point directionOfBottom = pointsRightBottom[pointsRightBottom.Count - 1] - startOfBottom;
      Point normal = Point.Cross(vector, directionOfBottom);
      Point unitNormalOfBottom = normal.UnitVector();
      Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      Point startOfTop = pointsRightTop[0];
      Point directionOfTop = pointsRightTop[pointsRightTop.Count - 1] - startOfTop;
      normal = Point.Cross(-vector, directionOfTop);
      Point unitNormalOfTop = normal.UnitVector();
      Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      // Each side is a single flat quad, so start edges depend only on the hide flags.
      bool edgeOfLeftStart = !hideEdgeOfLeftStart;
      bool edgeOfRightStart = !hideEdgeOfRightStart;
      AddMeshThopper_AddMesh(mesh,
        pointsRightTop,
        pointsLeftTop,
        pointsLeftBottom,
        pointsRightBottom,
        edgeOfBottom,
        edgeOfTop,
        edgeOfRightStart,
        edgeOfLeftStart,
        ref baseVertexBottomIndex,
        ref baseVertexTopIndex,
        ref pointsLeftCount,
        ref pointsRightCount);
    }
  }
}
