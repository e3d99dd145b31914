/*
 * Builds mesh geometry for a piece that joins a lower rectangle to an upper rectangle given by
 * centre, width and height. AddMeshCurveThopper, AddMeshStraightThopper and AddMeshCornerThopper
 * each draw four lines from the lower rectangle's get_Edge(0..3) points to the matching upper
 * corners. Each collects runs of points along those lines, decides which bottom, top and start
 * edges to flag visible, and passes the four runs to AddMeshThopper_AddMesh. That method appends
 * the runs to the caller's mesh as vertices plus four quad strips and reports base indices and
 * counts through ref parameters. GetThopperParametersArcs supplies the arcs that only the curved
 * variant uses.
 */
using ValleLia.Math;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Primitives
{
  public partial class DuctPartsCreator
  {
    /// <summary>
    /// Fills arc for one side of the lower rectangle. vertical picks the Top or Bottom sides along
    /// yVector, and otherwise the Right or Left sides along vector; right picks Top or Right over
    /// Bottom or Left. Returns false when the resulting radius is near zero; arc.Radius has then
    /// already been written, but centre, directions and angles have not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    static public bool GetThopperParametersArcs
    (
      [MarshalAs(UnmanagedType.U1)] bool vertical,
      [MarshalAs(UnmanagedType.U1)] bool right,
      Math.Rectangle shapeOfLower,
      Math.Point centerOfUpper,
      double widthOfUpper,
      double heightOfUpper,
      double radius,
      ref ValleLia.Math.Arc arc
    )
    {
      Math.Point yVector;
      Math.Point normal;
      Math.Point vector = shapeOfLower.Vector;
      normal = shapeOfLower.Normal;
      yVector = shapeOfLower.YVector;
      double lengthOfLine;
      // rectangle describes the upper opening in the lower shape's axes, so its sides can be
      // measured against the lower shape's sides with the same frame vectors.
      Math.Rectangle rectangle = shapeOfLower;
      rectangle.Center = centerOfUpper;
      rectangle.Width = widthOfUpper;
      rectangle.Height = heightOfUpper;
      // In the vertical branches the radius argument is ignored, and the radius is always the
      // absolute Valvavan value of the offset between the matching Top or Bottom sides against
      // yVector.
      if (vertical)
      {
        if (right)
        {
          Math.Point top;
          {
            top = shapeOfLower.Top;
            lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Top - top, yVector);
          }
        }
        else
        {
          Math.Point bottom;
          {
            bottom = shapeOfLower.Bottom;
            lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Bottom - bottom, yVector);
          }
        }
        // Abs keeps the radius positive whichever way the upper side lies from the lower one.
        lengthOfLine = System.Math.Abs(lengthOfLine);
        arc.Radius = lengthOfLine;
      }
      else
      {
        // Horizontal branches measure the Right or Left sides against vector, and the radius
        // argument may shorten the arc.
        if (right)
        {
          Math.Point rightOfLower;
          rightOfLower = shapeOfLower.Right;
          lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Right - rightOfLower, vector);
        }
        else
        {
          Math.Point left;
          left = shapeOfLower.Left;
          lengthOfLine = ValleLia.Math.Point.Valvavan(rectangle.Left - left, vector);
        }
        lengthOfLine = System.Math.Abs(lengthOfLine);
        // A requested radius is kept only when it lies in (0, lengthOfLine]; otherwise the full
        // offset is used. Example: an offset of 8 with radius 5 gives 5, and with radius 0 or 10
        // gives 8.
        if (!(radius <= 0.0) && !(radius > lengthOfLine))
        {
          arc.Radius = radius;
        }
        else
        {
          arc.Radius = lengthOfLine;
        }
      }
      // A near-zero radius means the matching sides line up; AddMeshCurveThopper then leaves this
      // arc out and uses plain line ends on that side.
      if (Calc.IsNearZero(arc.Radius))
      {
        return false;
      }
      // The centre starts at the chosen lower side point, shifts along the side axis by the offset
      // not taken by the radius, then moves along normal by the radius. In the vertical branches
      // lengthOfLine equals the radius, so the axis shift is zero. Example: horizontal right,
      // offset 8, radius 5 gives the centre Right - vector*3 + normal*5.
      if (vertical)
      {
        if (right)
        {
          Math.Point lineOffset;
          Math.Point radiusOffset;
          radiusOffset = normal * arc.Radius;
          lineOffset = yVector * (lengthOfLine - arc.Radius);
          Math.Point center;
          // Top and Right subtract the axis shift, while Bottom and Left add it.
          center = shapeOfLower.Top - lineOffset + radiusOffset;
          arc.Center = center;
          Math.Point arcVector;
          // Every branch sets arc.Vector to -normal. Only arc.Normal differs: -vector for Top,
          // vector for Bottom, yVector for Right and -yVector for Left.
          arcVector = -normal;
          arc.Vector = arcVector;
          Math.Point arcNormal;
          arcNormal = -vector;
          arc.Normal = arcNormal;
        }
        else
        {
          Math.Point lineOffset;
          Math.Point radiusOffset;
          radiusOffset = normal * arc.Radius;
          lineOffset = yVector * (lengthOfLine - arc.Radius);
          Math.Point center;
          center = shapeOfLower.Bottom + lineOffset + radiusOffset;
          arc.Center = center;
          Math.Point arcVector;
          arcVector = -normal;
          arc.Vector = arcVector;
          arc.Normal = vector;
        }
      }
      else if (right)
      {
        Math.Point lineOffset;
        Math.Point radiusOffset;
        radiusOffset = normal * arc.Radius;
        lineOffset = vector * (lengthOfLine - arc.Radius);
        Math.Point center;
        center = shapeOfLower.Right - lineOffset + radiusOffset;
        arc.Center = center;
        Math.Point arcVector;
        arcVector = -normal;
        arc.Vector = arcVector;
        arc.Normal = yVector;
      }
      else
      {
        Math.Point lineOffset;
        Math.Point radiusOffset;
        radiusOffset = normal * arc.Radius;
        lineOffset = vector * (lengthOfLine - arc.Radius);
        Math.Point center;
        center = shapeOfLower.Left + lineOffset + radiusOffset;
        arc.Center = center;
        Math.Point arcVector;
        arcVector = -normal;
        arc.Vector = arcVector;
        Math.Point arcNormal;
        arcNormal = -yVector;
        arc.Normal = arcNormal;
      }
      // Start and sweep are fixed, so only radius, centre and the two directions vary between
      // calls.
      arc.StartAngle = 0.0;
      arc.SweepAngle = 90.0;
      return true;
    }

    /// <summary>
    /// Appends four point runs to mesh and stitches them into four quad strips. Vertices go in the
    /// order pointsLeftBottom, pointsRightBottom, pointsLeftTop, pointsRightTop. The index
    /// arithmetic takes pointsLeftTop.Count as the length of both left runs and
    /// pointsRightTop.Count as the length of both right runs, so matching runs must be the same
    /// length. Indices are cast to short, so absolute indices must stay below 32768 to keep their
    /// values.
    /// </summary>
    public static void AddMeshThopper_AddMesh(
      Math.Mesh mesh,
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
      // vertexCount marks where this call's vertices begin; every face index adds it back, and the
      // reported base indices are offsets from it, not absolute indices.
      int vertexCount;
      vertexCount = mesh.Vertexs.Count;
      pointsLeftCount = pointsLeftTop.Count;
      pointsRightCount = pointsRightTop.Count;
      // Bottom runs start at offset 0, and baseVertexTopIndex becomes the number of bottom
      // vertices added. Example: with 10 vertices already in the mesh and three points per run,
      // the bottom runs take 10..15, baseVertexTopIndex is 6, and the top runs take 16..21.
      baseVertexBottomIndex = 0;
      int indexLeftBottom = 0;
      if (0 < pointsLeftBottom.Count)
      {
        do
        {
          Math.Point point = (Math.Point)pointsLeftBottom[indexLeftBottom];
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
          Math.Point point = (Math.Point)pointsRightBottom[indexRightBottom];
          mesh.AddVertex((PointF)point);
          indexRightBottom++;
        }
        while (indexRightBottom < pointsRightBottom.Count);
      }
      baseVertexTopIndex = mesh.Vertexs.Count - vertexCount;
      int indexLeftTop = 0;
      if (0 < pointsLeftTop.Count)
      {
        do
        {
          Math.Point point = (Math.Point)pointsLeftTop[indexLeftTop];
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
          Math.Point point = (Math.Point)pointsRightTop[indexRightTop];
          mesh.AddVertex((PointF)point);
          indexRightTop++;
        }
        while (indexRightTop < pointsRightTop.Count);
      }
      // Face i of the bottom strip joins pointsLeftBottom[i] and pointsRightBottom[i] to their
      // successors, so n points per run give n-1 faces, and runs shorter than two points give
      // none. Example with the numbers above: face 0 uses vertices 10, 13, 14 and 11.
      int faceIndexBottom = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          // Only face 0 can carry Visible in the first flag slot, and only when edgeOfBottom is
          // set. The third slot is always None, and the second and fourth slots are always
          // Visible.
          Math.Mesh.FaceEdgeFlags faceEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
          if (faceIndexBottom == 0 && edgeOfBottom)
          {
            faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
          }

          int baseIndex = baseVertexBottomIndex;
          int vertexIndex = baseIndex + faceIndexBottom + vertexCount;
          int vertexIndexOpposite = baseIndex + pointsLeftCount + faceIndexBottom + vertexCount;
          mesh.AddFace((short)vertexIndex, (short)vertexIndexOpposite, (short)(vertexIndexOpposite + 1), (short)(vertexIndex + 1),
            faceEdgeFlags,
            Math.Mesh.FaceEdgeFlags.Visible,
            Math.Mesh.FaceEdgeFlags.None,
            Math.Mesh.FaceEdgeFlags.Visible);
          faceIndexBottom++;
        }
        while (faceIndexBottom < pointsLeftCount - 1);
      }

      // The top strip pairs the top runs the same way but lists the corners in reverse order. Its
      // conditional flag is in the third slot, which after the reversal sits with the step-i
      // corners.
      int faceIndexTop = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
          if (faceIndexTop == 0 && edgeOfTop)
          {
            faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
          }

          int baseIndex = baseVertexTopIndex;
          int vertexIndex = baseIndex + faceIndexTop + vertexCount;
          int vertexIndexOpposite = vertexIndex + pointsLeftCount;
          mesh.AddFace((short)(vertexIndex + 1), (short)(vertexIndexOpposite + 1), (short)vertexIndexOpposite, (short)vertexIndex,
            Math.Mesh.FaceEdgeFlags.None,
            Math.Mesh.FaceEdgeFlags.Visible,
            faceEdgeFlags,
            Math.Mesh.FaceEdgeFlags.Visible);
          faceIndexTop++;
        }
        while (faceIndexTop < pointsLeftCount - 1);
      }

      // The left strip joins each left bottom point to the left top point of the same step, using
      // both base offsets and pointsLeftCount for its length.
      int faceIndexLeft = 0;
      if (0 < pointsLeftCount - 1)
      {
        do
        {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
          if (faceIndexLeft == 0 && edgeOfLeftStart)
          {
            faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
          }
          int vertexIndexBottom = baseVertexBottomIndex + faceIndexLeft + vertexCount;
          int vertexIndexTop = baseVertexTopIndex + faceIndexLeft + vertexCount;
          mesh.AddFace((short)vertexIndexTop, (short)vertexIndexBottom, (short)(vertexIndexBottom + 1), (short)(vertexIndexTop + 1),
            faceEdgeFlags,
            Math.Mesh.FaceEdgeFlags.Visible,
            Math.Mesh.FaceEdgeFlags.None,
            Math.Mesh.FaceEdgeFlags.Visible);
          faceIndexLeft++;
        }
        while (faceIndexLeft < pointsLeftCount - 1);
      }

      // The right strip skips the left run in both blocks by adding leftCount and uses
      // pointsRightCount for its length. It lists corners in the same reversed order as the top
      // strip.
      int faceIndexRight = 0;
      if (0 < pointsRightCount - 1)
      {
        do
        {
          Math.Mesh.FaceEdgeFlags faceEdgeFlags = Math.Mesh.FaceEdgeFlags.None;
          if (faceIndexRight == 0 && edgeOfRightStart)
          {
            faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Visible;
          }

          int leftCount = pointsLeftCount;
          int vertexIndexTop = leftCount + baseVertexTopIndex + faceIndexRight + vertexCount;
          int vertexIndexBottom = baseVertexBottomIndex + leftCount + faceIndexRight + vertexCount;
          mesh.AddFace((short)(vertexIndexTop + 1), (short)(vertexIndexBottom + 1), (short)vertexIndexBottom, (short)vertexIndexTop,
            Math.Mesh.FaceEdgeFlags.None,
            Math.Mesh.FaceEdgeFlags.Visible,
            faceEdgeFlags,
            Math.Mesh.FaceEdgeFlags.Visible);
          faceIndexRight++;
        }
        while (faceIndexRight < pointsRightCount - 1);
      }
    }

    /// <summary>
    /// Builds the curved variant. The left and right horizontal arcs from GetThopperParametersArcs
    /// set the shared division count. The lines on an arc's side get points from DividePoints, and
    /// the opposite side's lines get points at matching fractions; with neither arc, each line
    /// contributes only its ends. The start edges are flagged only on sides without an arc.
    /// </summary>
    public static void AddMeshCurveThopper(
      Math.Mesh mesh,
      DivideSetting divideSetting,
      Math.Rectangle shapeOfLower,
      Math.Point centerOfUpper,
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
      Math.Point normal;
      Math.Point vector;
      vector = shapeOfLower.Vector;
      normal = shapeOfLower.Normal;
      Math.Point yVector;
      yVector = shapeOfLower.YVector;
      Math.Arc arcLeft;
      arcLeft = new Math.Arc();
      bool arcLeftExist = GetThopperParametersArcs(false, false, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, radius, ref arcLeft);
      Math.Arc arcRight;
      arcRight = new Math.Arc();
      bool arcRightExist = GetThopperParametersArcs(false, true, shapeOfLower, centerOfUpper, widthOfUpper, heightOfUpper, radius, ref arcRight);
      // Only arcs that were produced are handed to GetMaxDivideCount.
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
      maxDivideCount = GetMaxDivideCount(divideSetting, arcs);
      // Each line runs from a lower get_Edge point to an upper corner at half the upper width and
      // height from centerOfUpper. Edge 0 goes to upper right (+vector, +yVector), 1 to upper
      // left, 2 to lower left (-vector, -yVector) and 3 to lower right.
      Math.Point upperRightY = yVector * heightOfUpper * 0.5;
      Math.Point upperRightX = vector * widthOfUpper * 0.5;
      Math.Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      Math.Point edgeRight = shapeOfLower.get_Edge(0);
      Math.Line lineRight = new Math.Line(edgeRight, eUpperRight);
      Math.Point upperLeftY = yVector * heightOfUpper * 0.5;
      Math.Point upperLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Math.Point edgeLeft = shapeOfLower.get_Edge(1);
      Math.Line lineLeft = new Math.Line(edgeLeft, eUpperLeft);
      Math.Point underLeftY = yVector * heightOfUpper * 0.5;
      Math.Point underLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Math.Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Math.Line lineOLeft = new Math.Line(edgeUnderLeft, eUnderLeft);
      Math.Point underRightY = yVector * heightOfUpper * 0.5;
      Math.Point underRightX = vector * widthOfUpper * 0.5;
      Math.Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Math.Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Math.Line lineORight = new Math.Line(edgeUnderRight, eUnderRight);
      // The T lines are new Line objects over the same endpoints as the four corner lines; the
      // point runs below are built on them.
      Math.Line lineTRight = new ValleLia.Math.Line(lineRight.S, lineRight.E);
      Math.Line lineTLeft = new Math.Line(lineLeft.S, lineLeft.E);
      Math.Line lineOTLeft = new Math.Line(lineOLeft.S, lineOLeft.E);
      Math.Line lineOTRight = new Math.Line(lineORight.S, lineORight.E);
      PointArray pointsBottomRight = new PointArray();
      PointArray pointsBottomLeft = new PointArray();
      PointArray pointsTopLeft = new PointArray();
      PointArray pointsTopRight = new PointArray();
      int index;
      // Right arc first: pointsTopRight samples lineOTRight and pointsBottomRight samples
      // lineTRight. Each sample is then placed on lineOTLeft or lineTLeft at the fraction of
      // lengthOfNormal given by its Valvavan value against normal. Example: with lengthOfNormal 10
      // and a sample value of 4, the point is lineOTLeft.S plus Vector*Length()*0.4.
      if (arcRightExist)
      {
        pointsTopRight.Add(DividePoints(arcRight, lineOTRight, normal, vector, maxDivideCount));
        pointsBottomRight.Add(DividePoints(arcRight, lineTRight, normal, vector, maxDivideCount));
        double lengthOfNormal = Math.Point.Valvavan(lineOTLeft.E - lineOTLeft.S, normal);
        index = 0;
        // The loop reads indices 0 to maxDivideCount, so it relies on DividePoints having added at
        // least maxDivideCount+1 points to each right array.
        if (0 < maxDivideCount + 1)
        {
          do
          {
            double lengthTop = Math.Point.Valvavan(pointsTopRight[index] - lineOTLeft.S, normal);
            Math.Point offsetTop = lineOTLeft.Vector * lineOTLeft.Length() * (lengthTop / lengthOfNormal);
            Math.Point pointTop = lineOTLeft.S + offsetTop;
            pointsTopLeft.Add(pointTop);
            double lengthBottom = Math.Point.Valvavan(pointsBottomRight[index] - lineTLeft.S, normal);
            Math.Point offsetBottom = lineTLeft.Vector * lineTLeft.Length() * (lengthBottom / lengthOfNormal);
            Math.Point pointBottom = lineTLeft.S + offsetBottom;
            pointsBottomLeft.Add(pointBottom);
            index++;
          }
          while (index < maxDivideCount + 1);
        }
      }

      // The left arc runs the same steps mirrored against the right lines. Because the right block
      // runs first, when both arcs exist both blocks append to the same four arrays.
      if (arcLeftExist)
      {
        pointsTopLeft.Add(DividePoints(arcLeft, lineOTLeft, normal, vector, maxDivideCount));
        pointsBottomLeft.Add(DividePoints(arcLeft, lineTLeft, normal, vector, maxDivideCount));
        double lengthOfNormal = Math.Point.Valvavan(lineOTRight.E - lineOTRight.S, normal);
        index = 0;
        if (0 < maxDivideCount + 1)
        {
          do
          {
            double lengthTop = Math.Point.Valvavan(pointsTopLeft[index] - lineOTRight.S, normal);
            Math.Point offsetTop = lineOTRight.Vector * lineOTRight.Length() * (lengthTop / lengthOfNormal);
            Math.Point pointTop = lineOTRight.S + offsetTop;
            pointsTopRight.Add(pointTop);
            double lengthBottom = Math.Point.Valvavan(pointsBottomLeft[index] - lineTRight.S, normal);
            Math.Point offsetBottom = lineTRight.Vector * lineTRight.Length() * (lengthBottom / lengthOfNormal);
            Math.Point pointBottom = lineTRight.S + offsetBottom;
            pointsBottomRight.Add(pointBottom);
            index++;
          }
          while (index < maxDivideCount + 1);
        }
      }

      // With no arc on either side, each run starts as its line's start and end.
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

      // The bottom test crosses vector with the direction from the first to the last point of
      // pointsTopRight gathered so far. edgeOfBottom is set only when the lower Bottom side and
      // the upper bottom edge differ along yVector, and either yVector.Z is near zero or the
      // normal's Z has the same sign as yVector.Z. Example: gap 3, yVector.Z 1 and normal Z 0.5
      // give true; normal Z -0.5 gives false.
      Math.Point startOfTopRight = pointsTopRight[0];
      Math.Point directionOfTopRight = pointsTopRight[pointsTopRight.Count - 1] - startOfTopRight;
      Math.Point normalOfFace = Math.Point.Cross(vector, directionOfTopRight);
      Math.Point unitNormalOfBottom = normalOfFace.UnitVector();
      Math.Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Math.Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Math.Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      // The top test mirrors the bottom one with -vector, pointsBottomRight, the Top sides and
      // opposite signs. Example: a non-zero gap, yVector.Z 1 and normal Z -0.5 give true.
      Math.Point startOfBottomRight = pointsBottomRight[0];
      Math.Point directionOfBottomRight = pointsBottomRight[pointsBottomRight.Count - 1] - startOfBottomRight;
      normalOfFace = Math.Point.Cross(-vector, directionOfBottomRight);
      Math.Point unitNormalOfTop = normalOfFace.UnitVector();
      Math.Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Math.Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Math.Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      // The far ends are appended only after both tests, so the directions above are measured on
      // the points gathered before this step.
      pointsBottomRight.Add(lineTRight.E);
      pointsBottomLeft.Add(lineTLeft.E);
      pointsTopLeft.Add(lineOTLeft.E);
      pointsTopRight.Add(lineOTRight.E);
      // A start edge shows only on a side that has no arc and that the caller did not ask to hide.
      bool edgeOfLeftStart = !arcLeftExist && !hideEdgeOfLeftStart;
      bool edgeOfRightStart = !arcRightExist && !hideEdgeOfRightStart;
      // The runs go in as right-top, left-top, left-bottom and right-bottom. So pointsBottomLeft
      // sets pointsLeftCount, and pointsTopLeft and pointsTopRight form the first vertex block.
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
    /// Builds the straight variant. Each corner line is split once at a cut point cutX along
    /// normal, giving three points per run (start, cut, end) and two faces per strip. A start edge
    /// shows only where the upper opening's side lines up with the lower shape's side along vector.
    /// </summary>
    public static void AddMeshStraightThopper(
      Math.Mesh mesh,
      DivideSetting divideSetting,
      Math.Rectangle shapeOfLower,
      Math.Point centerOfUpper,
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
      Math.Point vector = shapeOfLower.Vector;
      Math.Point normal = shapeOfLower.Normal;
      Math.Point yVector = shapeOfLower.YVector;
      // cutX falls back to lengthOfNormal, the Valvavan value of the centre offset against normal,
      // when it is not positive or exceeds that value. Example: with lengthOfNormal 12, cutX 5
      // stays 5, and cutX 0 or 20 becomes 12.
      double lengthOfNormal = Math.Point.Valvavan(centerOfUpper - shapeOfLower.Center, normal);
      if (cutX <= 0.0 || cutX > lengthOfNormal)
      {
        cutX = lengthOfNormal;
      }
      // The corner lines are built as in AddMeshCurveThopper: edge 0 to upper right, 1 to upper
      // left, 2 to lower left and 3 to lower right.
      Math.Point upperRightY = yVector * heightOfUpper * 0.5;
      Math.Point upperRightX = vector * widthOfUpper * 0.5;
      Math.Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      Math.Point edgeRight = shapeOfLower.get_Edge(0);
      Math.Line lineRight = new Math.Line(edgeRight, eUpperRight);
      Math.Point upperLeftY = yVector * heightOfUpper * 0.5;
      Math.Point upperLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Math.Point edgeLeft = shapeOfLower.get_Edge(1);
      Math.Line lineLeft = new Math.Line(edgeLeft, eUpperLeft);
      Math.Point underLeftY = yVector * heightOfUpper * 0.5;
      Math.Point underLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Math.Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Math.Line lineOLeft = new Math.Line(edgeUnderLeft, eUnderLeft);
      Math.Point underRightY = yVector * heightOfUpper * 0.5;
      Math.Point underRightX = vector * widthOfUpper * 0.5;
      Math.Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Math.Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Math.Line lineORight = new Math.Line(edgeUnderRight, eUnderRight);
      // ratio comes from the right line alone and is reused for all four lines. Each cut point
      // adds normal*cutX, the line's full vector component and its yVector component scaled by
      // ratio. Example: cutX 5 and a right-line normal value of 10 give ratio 0.5, so half of each
      // line's yVector component is applied at the cut.
      Math.Point directionRight = lineRight.E - lineRight.S;
      double ratio = cutX / Math.Point.Valvavan(directionRight, normal);
      Math.Point yOffsetRight = yVector * Math.Point.Valvavan(directionRight, yVector) * ratio;
      Math.Point xOffsetRight = vector * Math.Point.Valvavan(directionRight, vector);
      Math.Point normalOffsetRight = normal * cutX;
      Math.Point point;
      point = lineRight.S + normalOffsetRight + xOffsetRight + yOffsetRight;
      Math.Line lineTRight = new ValleLia.Math.Line(lineRight.S, point);
      Math.Point directionLeft = lineLeft.E - lineLeft.S;
      Math.Point yOffsetLeft = yVector * Math.Point.Valvavan(directionLeft, yVector) * ratio;
      Math.Point xOffsetLeft = vector * Math.Point.Valvavan(directionLeft, vector);
      Math.Point normalOffsetLeft = normal * cutX;
      point = lineLeft.S + normalOffsetLeft + xOffsetLeft + yOffsetLeft;
      Math.Line lineTLeft = new Math.Line(lineLeft.S, point);
      Math.Point directionOLeft = lineOLeft.E - lineOLeft.S;
      Math.Point yOffsetOLeft = yVector * Math.Point.Valvavan(directionOLeft, yVector) * ratio;
      Math.Point xOffsetOLeft = vector * Math.Point.Valvavan(directionOLeft, vector);
      Math.Point normalOffsetOLeft = normal * cutX;
      point = lineOLeft.S + normalOffsetOLeft + xOffsetOLeft + yOffsetOLeft;
      Math.Line lineOTLeft = new Math.Line(lineOLeft.S, point);
      Math.Point directionORight = lineORight.E - lineORight.S;
      Math.Point yOffsetORight = yVector * Math.Point.Valvavan(directionORight, yVector) * ratio;
      Math.Point xOffsetORight = vector * Math.Point.Valvavan(directionORight, vector);
      Math.Point normalOffsetORight = normal * cutX;
      point = lineORight.S + normalOffsetORight + xOffsetORight + yOffsetORight;
      Math.Line lineOTRight = new Math.Line(lineORight.S, point);
      // pointsTopLeft follows lineRight, pointsOTLeft follows lineLeft, pointsOTRight follows
      // lineOLeft and pointsOTTop follows lineORight; each gets its start point and then its cut
      // point here.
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
      // The edge tests match AddMeshCurveThopper's, but they are measured on the start-to-cut
      // segment because the far ends are appended afterwards.
      Math.Point startOfBottom = pointsOTTop[0];
      Math.Point directionOfBottom = pointsOTTop[pointsOTTop.Count - 1] - startOfBottom;
      Math.Point normalOfFace = Math.Point.Cross(vector, directionOfBottom);
      Math.Point unitNormalOfBottom = normalOfFace.UnitVector();
      Math.Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Math.Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Math.Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      Math.Point startOfTop = pointsTopLeft[0];
      Math.Point directionOfTop = pointsTopLeft[pointsTopLeft.Count - 1] - startOfTop;
      normalOfFace = Math.Point.Cross(-vector, directionOfTop);
      Math.Point unitNormalOfTop = normalOfFace.UnitVector();
      Math.Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Math.Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Math.Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      pointsTopLeft.Add(lineRight.E);
      pointsOTLeft.Add(lineLeft.E);
      pointsOTRight.Add(lineOLeft.E);
      pointsOTTop.Add(lineORight.E);
      Math.Point rightOfLower = shapeOfLower.Right;
      Math.Point leftOfLower = shapeOfLower.Left;
      // A start edge shows when the upper opening's side, half of widthOfUpper from centerOfUpper,
      // gives a near-zero Valvavan value against the lower side along vector, and the caller has
      // not hidden it.
      bool edgeOfRightStart = Calc.IsNearZero(Math.Point.Valvavan(centerOfUpper + vector * widthOfUpper * 0.5 - rightOfLower, vector)) && !hideEdgeOfRightStart;
      bool edgeOfLeftStart = Calc.IsNearZero(Math.Point.Valvavan(centerOfUpper - vector * widthOfUpper * 0.5 - leftOfLower, vector)) && !hideEdgeOfLeftStart;
      // Passed as right-top, left-top, left-bottom and right-bottom, so pointsOTRight and
      // pointsOTTop form the first vertex block and pointsOTLeft sets pointsLeftCount.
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
    /// Builds the corner variant. Each corner line contributes only its start and end, so every
    /// strip gets one face. The edge tests follow AddMeshCurveThopper's but are measured on the
    /// whole lines. Start edges show unless the caller hides them.
    /// </summary>
    public static void AddMeshCornerThopper(
      Math.Mesh mesh,
      DivideSetting divideSetting,
      Math.Rectangle shapeOfLower,
      Math.Point centerOfUpper,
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
      Math.Point vector = shapeOfLower.Vector;
      Math.Point yVector = shapeOfLower.YVector;
      Math.Point upperRightY = yVector * heightOfUpper * 0.5;
      Math.Point upperRightX = vector * widthOfUpper * 0.5;
      Math.Point eUpperRight = centerOfUpper + upperRightX + upperRightY;
      Math.Point edgeRight = shapeOfLower.get_Edge(0);
      Math.Line lineRight = new Math.Line(edgeRight, eUpperRight);
      Math.Point upperLeftY = yVector * heightOfUpper * 0.5;
      Math.Point upperLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUpperLeft = centerOfUpper - upperLeftX + upperLeftY;
      Math.Point edgeLeft = shapeOfLower.get_Edge(1);
      Math.Line lineLeft = new Math.Line(edgeLeft, eUpperLeft);
      Math.Point underLeftY = yVector * heightOfUpper * 0.5;
      Math.Point underLeftX = vector * widthOfUpper * 0.5;
      Math.Point eUnderLeft = centerOfUpper - underLeftX - underLeftY;
      Math.Point edgeUnderLeft = shapeOfLower.get_Edge(2);
      Math.Line lineOLeft = new Math.Line(edgeUnderLeft, eUnderLeft);
      Math.Point underRightY = yVector * heightOfUpper * 0.5;
      Math.Point underRightX = vector * widthOfUpper * 0.5;
      Math.Point eUnderRight = centerOfUpper + underRightX - underRightY;
      Math.Point edgeUnderRight = shapeOfLower.get_Edge(3);
      Math.Line lineORight = new Math.Line(edgeUnderRight, eUnderRight);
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
      // normal here is the face normal from vector crossed with the bottom run's direction; this
      // method never reads shapeOfLower.Normal.
      Math.Point startOfBottom = pointsRightBottom[0];
      Math.Point directionOfBottom = pointsRightBottom[pointsRightBottom.Count - 1] - startOfBottom;
      Math.Point normal = Math.Point.Cross(vector, directionOfBottom);
      Math.Point unitNormalOfBottom = normal.UnitVector();
      Math.Point halfHeightBottom = yVector * heightOfUpper * 0.5;
      Math.Point bottomOfUpper = centerOfUpper - halfHeightBottom;
      double gapOfBottom = Math.Point.Valvavan(shapeOfLower.Bottom - bottomOfUpper, yVector);
      bool hasGapOfBottom = !Calc.IsNearZero(gapOfBottom);
      double zOfNormal = unitNormalOfBottom.Z;
      bool sameDirection = zOfNormal < 0.0 && yVector.Z < 0.0 || zOfNormal > 0.0 && yVector.Z > 0.0;
      edgeOfBottom = hasGapOfBottom && (Calc.IsNearZero(yVector.Z) || sameDirection);
      Math.Point startOfTop = pointsRightTop[0];
      Math.Point directionOfTop = pointsRightTop[pointsRightTop.Count - 1] - startOfTop;
      normal = Math.Point.Cross(-vector, directionOfTop);
      Math.Point unitNormalOfTop = normal.UnitVector();
      Math.Point halfHeightTop = yVector * heightOfUpper * 0.5;
      Math.Point topOfUpper = centerOfUpper + halfHeightTop;
      double gapOfTop = Math.Point.Valvavan(shapeOfLower.Top - topOfUpper, yVector);
      bool hasGapOfTop = !Calc.IsNearZero(gapOfTop);
      zOfNormal = unitNormalOfTop.Z;
      bool oppositeDirection = zOfNormal < 0.0 && yVector.Z > 0.0 || zOfNormal > 0.0 && yVector.Z < 0.0;
      edgeOfTop = hasGapOfTop && (Calc.IsNearZero(yVector.Z) || oppositeDirection);
      bool edgeOfLeftStart = !hideEdgeOfLeftStart;
      bool edgeOfRightStart = !hideEdgeOfRightStart;
      // The runs are passed in the order their names give, so pointsLeftBottom and
      // pointsRightBottom form the first vertex block and pointsLeftTop sets pointsLeftCount.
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
