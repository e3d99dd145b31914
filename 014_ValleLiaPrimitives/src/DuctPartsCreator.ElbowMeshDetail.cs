/*
 * Builds the vertices and quad faces of a duct elbow with rectangular sections into a Math.Mesh,
 * and reports the outer ridge arc and its points. Eight-vertex rings, each a corner followed by an
 * edge midpoint four times, are added for the lower, pass-lower, upper and pass-upper rectangles,
 * then one ring per division along the bend. Faces join consecutive rings using fixed row offsets
 * from the mesh's starting vertex count. Each side of the bend is shaped as a curve, a straight
 * line or a corner, and the chosen side types, division count and corner positions later decide
 * the edge flags of the faces. With a null mesh only the ridge outputs are computed.
 */
using System;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Primitives
{
    public partial class DuctPartsCreator
    {
        /// <summary>
        /// The sign of theta decides which side is inner. For theta &gt;= 0 the left ridge takes
        /// typeIn and the inside radius and the right takes typeOut and the outside radius; below
        /// zero they swap. cornerL and cornerR are written only when a corner side inserts a
        /// duplicate bend point. ridgeArcOutside and ridgeArcOutSidePoints receive the right side's
        /// arc and points for non-negative theta and the left side's otherwise. Nothing is added or
        /// written when the lower and upper centers coincide.
        /// </summary>
        private static void AddMeshElbow_Detail(Math.Mesh mesh, DivideSetting divideSetting, ref int cornerL, ref int cornerR, ElbowTypeFlag typeIn, ElbowTypeFlag typeOut, double theta, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper, Math.Rectangle shapeOfUpper, double curveRadiusOfInside, double curveRadiusOfOutside, bool hideShapeOfLower, bool hideShapeOfUpper, ref Math.Arc ridgeArcOutside, ref PointArray ridgeArcOutSidePoints)
        {
            // Kept so the end of the ridge pass can pick which side reports the outer ridge.
            bool isPositiveTheta = theta >= 0.0;
            int baseIndex = 0;
            if (mesh != null)
            {
                // Every index passed to AddFace is an offset from this starting count, so the
                // rings appended here keep fixed positions whatever the mesh already holds.
                baseIndex = mesh.Vertexs.Count;
            }
            // Cap for the outer radius: the wider pass width plus the inside radius. For example,
            // widths 200 and 150 with an inside radius of 100 give 300. With a zero inside radius
            // the cap stays 0 and no capping happens.
            double max = 0.0;
            if (curveRadiusOfInside != 0.0)
            {
                max = System.Math.Max(shapeOfPassLower.Width, shapeOfPassUpper.Width) + curveRadiusOfInside;
            }
            try
            {
                ElbowTypeFlag typeL = ElbowTypeFlag.Curve;
                ElbowTypeFlag typeR = ElbowTypeFlag.Curve;
                double radiusL;
                double radiusR;
                if (theta >= 0.0)
                {
                    typeL = typeIn;
                    typeR = typeOut;
                    radiusL = curveRadiusOfInside;
                    radiusR = curveRadiusOfOutside;
                    // The outer radius falls back to the cap when it is zero or larger than the
                    // cap; with theta >= 0 the outer side is the right one.
                    if (max > 0.0 && (curveRadiusOfOutside == 0.0 || curveRadiusOfOutside > max))
                    {
                        radiusR = max;
                    }
                }
                else
                {
                    typeL = typeOut;
                    typeR = typeIn;
                    radiusL = curveRadiusOfOutside;
                    radiusR = curveRadiusOfInside;
                    // Same cap for negative theta, where the outer radius sits on the left; the
                    // test still reads curveRadiusOfOutside, the value just placed in radiusL.
                    if (max > 0.0 && (curveRadiusOfOutside == 0.0 || curveRadiusOfOutside > max))
                    {
                        radiusL = max;
                    }
                }
                // Each ring has eight vertices: for each rectangle edge, its corner followed by
                // the midpoint of that edge line. Ring k starts at k * edgeCount: 0 is lower, 1
                // pass-lower, 2 upper, 3 pass-upper, and 4 onward are the division rings.
                int edgeCount = 8;
                // When the lower and upper centers coincide within 0.0001, all geometry is skipped
                // and the mesh and every ref argument are left untouched.
                if (!shapeOfLower.Center.IsNear(shapeOfUpper.Center, 0.0001))
                {
                    if (mesh != null)
                    {
                        // Rows 0 and 1 are added even when the lower and pass-lower rectangles
                        // coincide, so the fixed row offsets used below stay valid.
                        for (int i = 0; i < 4; i++)
                        {
                            PointF corner = (PointF)shapeOfLower.get_Edge(i);
                            mesh.AddVertex(corner);
                            Math.Line line = shapeOfLower.get_EdgeLine(i);
                            PointF middle = (PointF)line.Middle;
                            mesh.AddVertex(middle);
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            PointF corner = (PointF)shapeOfPassLower.get_Edge(i);
                            mesh.AddVertex(corner);
                            Math.Line line = shapeOfPassLower.get_EdgeLine(i);
                            PointF middle = (PointF)line.Middle;
                            mesh.AddVertex(middle);
                        }
                    }
                    // When the pass-lower rectangle shares the lower center, no band is built
                    // between them, and the lower outline's flag moves onto the first bend band
                    // below.
                    bool lowerIsPass = shapeOfLower.Center.IsNear(shapeOfPassLower.Center);
                    if (!lowerIsPass && mesh != null)
                    {
                        Math.Mesh.FaceEdgeFlags faceEdgeFlags = 0;
                        // The end outline edge gets a flag only when not hidden: Outside when the
                        // lower normal's Z is zero or above, TransLucent when it is below; a
                        // hidden end keeps no flag.
                        if (!hideShapeOfLower)
                        {
                            if (shapeOfLower.Normal.Z >= 0.0)
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            else
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        for (int j = 0; j < edgeCount; j++)
                        {
                            // step wraps the last column back to the ring's first vertex. For j =
                            // 7, step is -7, so the quad closes on column 0.
                            int step;
                            if (j < edgeCount - 1)
                            {
                                step = 1;
                            }
                            else step = 1 - edgeCount;
                            // Even columns start at a corner vertex and odd columns at an edge
                            // midpoint; only even columns get Outside in the last flag slot.
                            Math.Mesh.FaceEdgeFlags evenEdge = j % 2 == 0 ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                            int lowerRow = 0 * edgeCount;
                            int passLowerRow = 1 * edgeCount;
                            // Quad from lower-ring columns j and j+step to the matching pass-lower
                            // vertices. Indices are narrowed to short, so baseIndex plus the ring
                            // offsets must stay within short range.
                            mesh.AddFace((short)(lowerRow + j + baseIndex), (short)(lowerRow + step + j + baseIndex), (short)(passLowerRow + step + j + baseIndex), (short)(passLowerRow + j + baseIndex), faceEdgeFlags, 0, 0, evenEdge);
                        }
                    }
                    // Rows 2 and 3 are appended after the lower band so that their vertices land
                    // at 2 * edgeCount and 3 * edgeCount.
                    if (mesh != null)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            PointF corner = (PointF)shapeOfUpper.get_Edge(i);
                            mesh.AddVertex(corner);
                            Math.Line line = shapeOfUpper.get_EdgeLine(i);
                            PointF middle = (PointF)line.Middle;
                            mesh.AddVertex(middle);
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            PointF corner = (PointF)shapeOfPassUpper.get_Edge(i);
                            mesh.AddVertex(corner);
                            Math.Line line = shapeOfPassUpper.get_EdgeLine(i);
                            PointF middle = (PointF)line.Middle;
                            mesh.AddVertex(middle);
                        }
                    }
                    // upperIsPass plays the same role for the upper end band and the last bend
                    // band.
                    bool upperIsPass = shapeOfUpper.Center.IsNear(shapeOfPassUpper.Center);
                    if (mesh != null && !upperIsPass)
                    {
                        Math.Mesh.FaceEdgeFlags faceEdgeFlags = 0;
                        if (!hideShapeOfUpper)
                        {
                            // The upper end mirrors the lower test: a normal with Z at or below
                            // zero counts as outward.
                            if (shapeOfUpper.Normal.Z <= 0.0)
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            else
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        for (int k = 0; k < edgeCount; k++)
                        {
                            int step;
                            if (k < edgeCount - 1)
                            {
                                step = 1;
                            }
                            else step = 1 - edgeCount;
                            Math.Mesh.FaceEdgeFlags evenEdge = k % 2 == 0 ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                            int upperRow = 2 * edgeCount;
                            int passUpperRow = 3 * edgeCount;
                            // The pass-upper ring is listed first, so the upper-ring pair comes
                            // third and takes the end-outline flag in the third slot.
                            mesh.AddFace((short)(passUpperRow + k + baseIndex), (short)(passUpperRow + step + k + baseIndex), (short)(upperRow + step + k + baseIndex), (short)(upperRow + k + baseIndex), 0, 0, faceEdgeFlags, evenEdge);
                        }
                    }
                    Math.Point yVector = shapeOfPassLower.YVector;
                    // Offset of the pass-upper center from the pass-lower center along the
                    // pass-lower YVector; later it is spread over the division rings in proportion
                    // to the ridge length walked.
                    double distance = Plane.GetDistance(shapeOfPassLower.Center, yVector, shapeOfPassUpper.Center);
                    Math.Point yVector2 = shapeOfPassLower.YVector;
                    Math.Point passOffset = shapeOfPassUpper.Center - shapeOfPassLower.Center;
                    // Plane.GetDistance gives a magnitude here; the valvavan product restores the sign.
                    if (0.0 > Math.Point.Valvavan(passOffset, yVector2))
                    {
                        distance *= -1.0;
                    }
                    Math.Point yVector3 = shapeOfPassLower.YVector;
                    // The bend and pass-upper centers are moved with Plane.Project onto the plane
                    // through the pass-lower center with the YVector, so the ridge arcs and lines
                    // below are built without the Y offset, which is added back ring by ring.
                    Math.Point center = Plane.Project(shapeOfPassLower.Center, yVector3, shapeOfBend.Center);
                    shapeOfBend.Center = center;
                    Math.Point yVector4 = shapeOfPassLower.YVector;
                    Math.Point center2 = Plane.Project(shapeOfPassLower.Center, yVector4, shapeOfPassUpper.Center);
                    shapeOfPassUpper.Center = center2;
                    // Height change from pass-lower to pass-upper, interpolated per ring in the
                    // same way as the Y offset.
                    double heightDiff = shapeOfPassUpper.Height - shapeOfPassLower.Height;
                    Math.Point lowerLeft = shapeOfPassLower.Left;
                    Math.Point leftLowerOffset = shapeOfBend.Left - lowerLeft;
                    // A negative Valvavan of the pass-lower normal with the step to the bend's
                    // left point, or of the pass-upper normal with the step from it, marks the
                    // left side as running backwards. That side is then forced to Straight
                    // whatever typeL was.
                    bool leftLowerBack = 0.0 > Math.Point.Valvavan(shapeOfPassLower.Normal, leftLowerOffset);
                    Math.Point bendLeft = shapeOfBend.Left;
                    Math.Point leftUpperOffset = shapeOfPassUpper.Left - bendLeft;
                    bool leftUpperBack = 0.0 > Math.Point.Valvavan(shapeOfPassUpper.Normal, leftUpperOffset);
                    bool leftStraight = leftLowerBack || leftUpperBack;
                    if (leftStraight)
                    {
                        typeL = ElbowTypeFlag.Straight;
                    }
                    // Same backward test for the right side, forcing typeR to Straight.
                    Math.Point lowerRight = shapeOfPassLower.Right;
                    Math.Point rightLowerOffset = shapeOfBend.Right - lowerRight;
                    bool rightLowerBack = 0.0 > Math.Point.Valvavan(shapeOfPassLower.Normal, rightLowerOffset);
                    Math.Point bendRight = shapeOfBend.Right;
                    Math.Point rightUpperOffset = shapeOfPassUpper.Right - bendRight;
                    bool rightUpperBack = 0.0 > Math.Point.Valvavan(shapeOfPassUpper.Normal, rightUpperOffset);
                    bool rightStraight = rightLowerBack || rightUpperBack;
                    if (rightStraight)
                    {
                        typeR = ElbowTypeFlag.Straight;
                    }
                    // With no curved side, a single division ring is used.
                    int divisions = 1;
                    Math.Arc arcL = default(Math.Arc);
                    Math.Arc arcR = default(Math.Arc);
                    if (typeL == ElbowTypeFlag.Curve)
                    {
                        arcL = GetRidgeArc(false, theta, radiusL, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
                    }
                    if (typeR == ElbowTypeFlag.Curve)
                    {
                        arcR = GetRidgeArc(true, theta, radiusR, shapeOfPassLower, shapeOfBend, shapeOfPassUpper);
                    }
                    // divisions is the larger of the two sides' divide counts plus 2. For example,
                    // counts 3 and 5 give 7, so both ridges share one ring count and their faces
                    // line up column for column.
                    if (typeL == ElbowTypeFlag.Curve || typeR == ElbowTypeFlag.Curve)
                    {
                        int divideCount = Calc.GetDivideCount(divideSetting, arcL.SweepAngle, arcL.Radius);
                        int divideCount2 = Calc.GetDivideCount(divideSetting, arcR.SweepAngle, arcR.Radius);
                        int maxCount;
                        if (divideCount <= divideCount2)
                        {
                            maxCount = divideCount2;
                        }
                        else maxCount = divideCount;
                        divisions = maxCount + 2;
                    }
                    // baseDivisions keeps the count before a corner side adds one ring for its
                    // duplicated bend point; that extra ring is added only when a divideSetting is
                    // given.
                    int baseDivisions = divisions;
                    if (divideSetting != null && (typeL == ElbowTypeFlag.Corner || typeR == ElbowTypeFlag.Corner))
                    {
                        divisions++;
                    }
                    // Each side collects interior ridge points without the pass rectangle
                    // endpoints, which are inserted after the ridge outputs are set. The vertex
                    // loop reads index i + 1 for i up to divisions - 1, so each side must end up
                    // with at least divisions points.
                    PointArray pointsL = new PointArray();
                    PointArray pointsR = new PointArray();
                    int cornerIndexR = -1;
                    int cornerIndexL = -1;
                    switch (typeL)
                    {
                        case ElbowTypeFlag.Curve:
                        {
                            Math.Point lowerEdge = shapeOfPassLower.Left;
                            bool startsAtLower = lowerEdge.IsNear(arcL.S);
                            Math.Point upperEdge = shapeOfPassUpper.Left;
                            bool endsAtUpper = upperEdge.IsNear(arcL.E);
                            // An arc endpoint lying on the pass rectangle's edge point is dropped,
                            // because that point is added back at both ends later; the Divide
                            // count goes up by one for each dropped end.
                            if (startsAtLower)
                            {
                                if (endsAtUpper)
                                {
                                    pointsL.Add(arcL.Divide(divisions + 1));
                                    pointsL.RemoveAt(0);
                                    pointsL.RemoveAt(pointsL.Count - 1);
                                }
                                else
                                {
                                    pointsL.Add(arcL.Divide(divisions));
                                    pointsL.RemoveAt(0);
                                }
                            }
                            else if (endsAtUpper)
                            {
                                pointsL.Add(arcL.Divide(divisions));
                                pointsL.RemoveAt(pointsL.Count - 1);
                            }
                            else
                            {
                                pointsL.Add(arcL.Divide(divisions - 1));
                            }
                            break;
                        }
                        case ElbowTypeFlag.Straight:
                        {
                            Math.Point upperEdge = shapeOfPassUpper.Left;
                            Math.Point lowerEdge = shapeOfPassLower.Left;
                            Math.Line line = new Math.Line(lowerEdge, upperEdge);
                            // A side forced straight has its points collapse onto two positions,
                            // 1/(divisions+1) and divisions/(divisions+1) along the line, and the
                            // backward end gets all but one of them. For example, divisions 4 with
                            // leftLowerBack gives three points at 0.2 and one at 0.8.
                            if (leftStraight)
                            {
                                double count = divisions + 1;
                                Math.Point first = line.Lerp(1.0 / count);
                                Math.Point last = line.Lerp(divisions / count);
                                if (leftLowerBack)
                                {
                                    for (int i = 1; i < divisions; i++)
                                    {
                                        pointsL.Add(first);
                                    }
                                    pointsL.Add(last);
                                }
                                else
                                {
                                    pointsL.Add(first);
                                    for (int i = 1; i < divisions; i++)
                                    {
                                        pointsL.Add(last);
                                    }
                                }
                            }
                            else
                            {
                                // A side that was straight from the start gets evenly spaced
                                // interior points at index/(divisions+1); for divisions 3 they sit
                                // at 0.25, 0.5 and 0.75.
                                for (int i = 0; i < divisions; i++)
                                {
                                    int index = i + 1;
                                    Math.Point point = line.Lerp((double)index / (double)(divisions + 1));
                                    pointsL.Add(point);
                                }
                            }
                            break;
                        }
                        case ElbowTypeFlag.Corner:
                        {
                            // With no curved side the corner is just the bend point and
                            // cornerIndexL is 1. If a divideSetting raised divisions to 2, the
                            // bend point is added twice and cornerL is set to 1.
                            if (baseDivisions == 1)
                            {
                                Math.Point bendPoint = shapeOfBend.Left;
                                pointsL.Add(bendPoint);
                                cornerIndexL = pointsL.Count;
                                if (1 >= divisions)
                                {
                                    break;
                                }
                                cornerL = 1;
                                Math.Point bendPoint2 = shapeOfBend.Left;
                                pointsL.Add(bendPoint2);
                                break;
                            }
                            // Otherwise half the rings go on the line up to the bend and the rest
                            // on the line leaving it. Example with divisions 7 and base 6: half is
                            // 3, at 1/4, 2/4 and 3/4 toward the bend; then comes the bend point,
                            // with cornerL 3 and cornerIndexL 4; then rest 4, at 0, 1/4, 2/4 and
                            // 3/4 from the bend. The bend therefore appears at two consecutive
                            // rings.
                            Math.Point bendEdge = shapeOfBend.Left;
                            Math.Point lowerEdge = shapeOfPassLower.Left;
                            Math.Line toBend = new Math.Line(lowerEdge, bendEdge);
                            Math.Point upperEdge = shapeOfPassUpper.Left;
                            Math.Point bendEdge2 = shapeOfBend.Left;
                            Math.Line fromBend = new Math.Line(bendEdge2, upperEdge);
                            int half = divisions / 2;
                            for (int i = 0; i < half; i++)
                            {
                                int index = i + 1;
                                Math.Point point = toBend.Lerp((double)index / (double)(half + 1));
                                pointsL.Add(point);
                            }
                            // The extra bend point, and the write to cornerL, happen only when
                            // divisions was raised for the corner.
                            if (baseDivisions < divisions)
                            {
                                cornerL = half;
                                pointsL.Add(fromBend.S);
                            }
                            // cornerIndexL is the index of the first point on the line leaving the
                            // bend; the band loops compare it with row numbers to mark the corner
                            // edges.
                            cornerIndexL = pointsL.Count;
                            int rest = divisions - half;
                            for (int i = 0; i < rest; i++)
                            {
                                // Lerp starts at 0, so the first point on the leaving line is the
                                // bend point itself.
                                Math.Point point = fromBend.Lerp((double)i / (double)rest);
                                pointsL.Add(point);
                            }
                            break;
                        }
                    }
                    // The right side repeats the left-side cases using the Right points, arcR,
                    // rightStraight, cornerR and cornerIndexR.
                    switch (typeR)
                    {
                        case ElbowTypeFlag.Curve:
                        {
                            Math.Point lowerEdge = shapeOfPassLower.Right;
                            bool startsAtLower = lowerEdge.IsNear(arcR.S);
                            Math.Point upperEdge = shapeOfPassUpper.Right;
                            bool endsAtUpper = upperEdge.IsNear(arcR.E);
                            if (startsAtLower)
                            {
                                if (endsAtUpper)
                                {
                                    pointsR.Add(arcR.Divide(divisions + 1));
                                    pointsR.RemoveAt(0);
                                    pointsR.RemoveAt(pointsR.Count - 1);
                                }
                                else
                                {
                                    pointsR.Add(arcR.Divide(divisions));
                                    pointsR.RemoveAt(0);
                                }
                            }
                            else if (endsAtUpper)
                            {
                                pointsR.Add(arcR.Divide(divisions));
                                pointsR.RemoveAt(pointsR.Count - 1);
                            }
                            else
                            {
                                pointsR.Add(arcR.Divide(divisions - 1));
                            }
                            break;
                        }
                        case ElbowTypeFlag.Straight:
                        {
                            Math.Point upperEdge = shapeOfPassUpper.Right;
                            Math.Point lowerEdge = shapeOfPassLower.Right;
                            Math.Line line = new Math.Line(lowerEdge, upperEdge);
                            if (rightStraight)
                            {
                                double count = divisions + 1;
                                Math.Point first = line.Lerp(1.0 / count);
                                Math.Point last = line.Lerp(divisions / count);
                                if (rightLowerBack)
                                {
                                    for (int i = 1; i < divisions; i++)
                                    {
                                        pointsR.Add(first);
                                    }
                                    pointsR.Add(last);
                                }
                                else
                                {
                                    pointsR.Add(first);
                                    for (int i = 1; i < divisions; i++)
                                    {
                                        pointsR.Add(last);
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < divisions; i++)
                                {
                                    int index = i + 1;
                                    Math.Point point = line.Lerp((double)index / (double)(divisions + 1));
                                    pointsR.Add(point);
                                }
                            }
                            break;
                        }
                        case ElbowTypeFlag.Corner:
                        {
                            if (baseDivisions == 1)
                            {
                                Math.Point bendPoint = shapeOfBend.Right;
                                pointsR.Add(bendPoint);
                                cornerIndexR = pointsR.Count;
                                if (1 >= divisions)
                                {
                                    break;
                                }
                                cornerR = 1;
                                Math.Point bendPoint2 = shapeOfBend.Right;
                                pointsR.Add(bendPoint2);
                                break;
                            }
                            Math.Point bendEdge = shapeOfBend.Right;
                            Math.Point lowerEdge = shapeOfPassLower.Right;
                            Math.Line toBend = new Math.Line(lowerEdge, bendEdge);
                            Math.Point upperEdge = shapeOfPassUpper.Right;
                            Math.Point bendEdge2 = shapeOfBend.Right;
                            Math.Line fromBend = new Math.Line(bendEdge2, upperEdge);
                            int half = divisions / 2;
                            for (int i = 0; i < half; i++)
                            {
                                int index = i + 1;
                                Math.Point point = toBend.Lerp((double)index / (double)(half + 1));
                                pointsR.Add(point);
                            }
                            if (baseDivisions < divisions)
                            {
                                cornerR = half;
                                pointsR.Add(fromBend.S);
                            }
                            cornerIndexR = pointsR.Count;
                            int rest = divisions - half;
                            for (int i = 0; i < rest; i++)
                            {
                                Math.Point point = fromBend.Lerp((double)i / (double)rest);
                                pointsR.Add(point);
                            }
                            break;
                        }
                    }
                    // The outer ridge is the right side for non-negative theta and the left side
                    // otherwise, matching how the radii were assigned.
                    if (isPositiveTheta)
                    {
                        ridgeArcOutside = arcR;
                        ridgeArcOutSidePoints = pointsR;
                    }
                    else
                    {
                        ridgeArcOutside = arcL;
                        ridgeArcOutSidePoints = pointsL;
                    }
                    // With no mesh only the ridge outputs are wanted, so the method returns before
                    // the pass endpoints are inserted.
                    if (mesh == null)
                    {
                        return;
                    }
                    // Bracketing both sides with the pass rectangle edge points makes each list
                    // run from pass-lower to pass-upper, so its total length covers the whole
                    // ridge.
                    Math.Point passLowerLeft = shapeOfPassLower.Left;
                    pointsL.Insert(0, passLowerLeft);
                    Math.Point passUpperLeft = shapeOfPassUpper.Left;
                    pointsL.Add(passUpperLeft);
                    Math.Point passLowerRight = shapeOfPassLower.Right;
                    pointsR.Insert(0, passLowerRight);
                    Math.Point passUpperRight = shapeOfPassUpper.Right;
                    pointsR.Add(passUpperRight);
                    double lengthL = pointsL.GetTotalLength();
                    double lengthR = pointsR.GetTotalLength();
                    double sumR = 0.0;
                    double sumL = 0.0;
                    // Division ring i is placed at ridge point i + 1, and rate is the fraction of
                    // ridge length walked so far. Example: lengthR 100, sumR 25, distance 40 and
                    // heights 200 to 300 give rate 0.25, a Y offset of 10 and a height of 225, so
                    // halfR is the YVector times 112.5.
                    for (int i = 0; i < divisions; i++)
                    {
                        int next = i + 1;
                        Math.Point right = pointsR[next];
                        // halfR starts as the YVector and is then scaled to half the interpolated
                        // height.
                        Math.Point halfR = shapeOfPassLower.YVector;
                        Math.Point prevRight = pointsR[i];
                        sumR = right.Distance(prevRight) + sumR;
                        if (0.0 < lengthR)
                        {
                            Math.Point direction = shapeOfPassLower.YVector;
                            double rate = sumR / lengthR;
                            Math.Point offset = direction * (rate * distance);
                            right += offset;
                            halfR *= (shapeOfPassLower.Height + rate * heightDiff) * 0.5;
                        }
                        else
                        {
                            halfR *= shapeOfPassLower.Height * 0.5;
                        }
                        Math.Point left = pointsL[next];
                        Math.Point halfL = shapeOfPassLower.YVector;
                        Math.Point prevLeft = pointsL[i];
                        sumL = left.Distance(prevLeft) + sumL;
                        if (0.0 < lengthL)
                        {
                            Math.Point direction = shapeOfPassLower.YVector;
                            double rate = sumL / lengthL;
                            Math.Point offset = direction * (rate * distance);
                            left += offset;
                            halfL *= (shapeOfPassLower.Height + rate * heightDiff) * 0.5;
                        }
                        else
                        {
                            halfL *= shapeOfPassLower.Height * 0.5;
                        }
                        // Ring vertices go in the order right-top, top middle, left-top, left
                        // middle, left-bottom, bottom middle, right-bottom, right middle. Columns
                        // 0-1 are therefore the top, 2-3 the left side, 4-5 the bottom and 6-7 the
                        // right side.
                        PointF rightTopVertex = (PointF)(right + halfR);
                        mesh.AddVertex(rightTopVertex);
                        Math.Point leftTop = left + halfL;
                        Math.Point rightTop = right + halfR;
                        Math.Line topLine = new Math.Line(rightTop, leftTop);
                        PointF topMiddle = (PointF)topLine.Middle;
                        mesh.AddVertex(topMiddle);
                        PointF leftTopVertex = (PointF)(left + halfL);
                        mesh.AddVertex(leftTopVertex);
                        Math.Point leftBottom = left - halfL;
                        Math.Point leftTop2 = left + halfL;
                        Math.Line leftLine = new Math.Line(leftTop2, leftBottom);
                        PointF leftMiddle = (PointF)leftLine.Middle;
                        mesh.AddVertex(leftMiddle);
                        PointF leftBottomVertex = (PointF)(left - halfL);
                        mesh.AddVertex(leftBottomVertex);
                        Math.Point rightBottom = right - halfR;
                        Math.Point leftBottom2 = left - halfL;
                        Math.Line bottomLine = new Math.Line(leftBottom2, rightBottom);
                        PointF bottomMiddle = (PointF)bottomLine.Middle;
                        mesh.AddVertex(bottomMiddle);
                        PointF rightBottomVertex = (PointF)(right - halfR);
                        mesh.AddVertex(rightBottomVertex);
                        Math.Point rightTop2 = right + halfR;
                        Math.Point rightBottom2 = right - halfR;
                        Math.Line rightLine = new Math.Line(rightBottom2, rightTop2);
                        PointF rightMiddle = (PointF)rightLine.Middle;
                        mesh.AddVertex(rightMiddle);
                    }
                    // First bend band: from the pass-lower ring at row 1 to the first division
                    // ring at row 4.
                    int rowFrom = 1 * edgeCount;
                    int rowTo = 4 * edgeCount;
                    for (int n = 0; n < edgeCount; n++)
                    {
                        Math.Mesh.FaceEdgeFlags faceEdgeFlags = 0;
                        // The pass-lower outline is flagged here only when no separate lower band
                        // was built.
                        if (!hideShapeOfLower && lowerIsPass)
                        {
                            if (shapeOfLower.Normal.Z >= 0.0)
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            else
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        // When the lower normal has Z at or above zero and IsNearXY holds, each
                        // column pair (top, left, bottom, right in turn) gets TransLucent if the
                        // offset from that lower point to its upper counterpart gives a Valvavan
                        // past the 0.001 threshold in the direction tested.
                        if (shapeOfLower.Normal.Z >= 0.0 && shapeOfLower.Normal.IsNearXY())
                        {
                            Math.Point top = shapeOfLower.Top;
                            Math.Point topOffset = shapeOfUpper.Top - top;
                            Math.Point lowerYVector = shapeOfLower.YVector;
                            bool topBack = -0.001 > Math.Point.Valvavan(lowerYVector, topOffset);
                            if (topBack && (n == 0 || n == 1))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point sideLeft = shapeOfLower.Left;
                            Math.Point leftOffset = shapeOfUpper.Left - sideLeft;
                            bool leftBack = 0.001 < Math.Point.Valvavan(shapeOfLower.Vector, leftOffset);
                            if (leftBack && (n == 2 || n == 3))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point bottom = shapeOfLower.Bottom;
                            Math.Point bottomOffset = shapeOfUpper.Bottom - bottom;
                            Math.Point lowerYVector2 = shapeOfLower.YVector;
                            bool bottomBack = 0.001 < Math.Point.Valvavan(lowerYVector2, bottomOffset);
                            if (bottomBack && (n == 4 || n == 5))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point sideRight = shapeOfLower.Right;
                            Math.Point rightOffset = shapeOfUpper.Right - sideRight;
                            bool rightBack = -0.001 > Math.Point.Valvavan(shapeOfLower.Vector, rightOffset);
                            if (rightBack && (n == 6 || n == 7))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        int step;
                        if (n < edgeCount - 1)
                        {
                            step = 1;
                        }
                        else step = 1 - edgeCount;
                        int nextIndex = step + n;
                        // Top and bottom columns: Outside and Inside swap between the two slots
                        // depending on whether the column starts at a corner (0, 4) or at a
                        // midpoint (1, 5).
                        if (n != 2 && n != 3 && n != 6 && n != 7)
                        {
                            Math.Mesh.FaceEdgeFlags material;
                            Math.Mesh.FaceEdgeFlags material2;
                            if (n == 0 || n == 4)
                            {
                                material = Math.Mesh.FaceEdgeFlags.Outside;
                                material2 = Math.Mesh.FaceEdgeFlags.Inside;
                            }
                            else
                            {
                                material = Math.Mesh.FaceEdgeFlags.Inside;
                                material2 = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            mesh.AddFace((short)(n + rowFrom + baseIndex), (short)(rowFrom + nextIndex + baseIndex), (short)(rowTo + nextIndex + baseIndex), (short)(n + rowTo + baseIndex), faceEdgeFlags, material2, 0, material);
                        }
                        else
                        {
                            // Side columns: the front column of each pair (2, 6) puts Outside in
                            // the last slot and the other puts it in the second slot. The
                            // division-ring edge is Outside only for a corner side.
                            bool isFrontSide = n == 2 || n == 6;
                            bool isCorner;
                            if (typeL == ElbowTypeFlag.Corner && (n == 2 || n == 3))
                            {
                                isCorner = true;
                            }
                            else if (typeR == ElbowTypeFlag.Corner && (n == 6 || n == 7))
                            {
                                isCorner = true;
                            }
                            else isCorner = false;
                            // Above two divisions this band's division-ring edge is never marked
                            // as a corner; the middle bands mark the bend through cornerIndexL and
                            // cornerIndexR instead.
                            if (divisions > 2)
                            {
                                isCorner = false;
                            }
                            Math.Mesh.FaceEdgeFlags material3 = isFrontSide ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                            Math.Mesh.FaceEdgeFlags material4 = isCorner ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                            Math.Mesh.FaceEdgeFlags material5 = isFrontSide ? 0 : Math.Mesh.FaceEdgeFlags.Outside;
                            mesh.AddFace((short)(n + rowFrom + baseIndex), (short)(rowFrom + nextIndex + baseIndex), (short)(rowTo + nextIndex + baseIndex), (short)(n + rowTo + baseIndex), faceEdgeFlags, material5, material4, material3);
                        }
                    }
                    // Middle bands join division ring row+4 to row+5; on the top and bottom
                    // columns both ring edges are always flagged Inside.
                    for (int row = 0; row < divisions - 1; row++)
                    {
                        int rowStart = (row + 4) * edgeCount;
                        for (int col = 0; col < edgeCount; col++)
                        {
                            int step;
                            if (col < edgeCount - 1)
                            {
                                step = 1;
                            }
                            else step = 1 - edgeCount;
                            int startIndex = col + rowStart;
                            int endIndex = step + col + rowStart;
                            if (col != 2 && col != 3 && col != 6 && col != 7)
                            {
                                Math.Mesh.FaceEdgeFlags material;
                                Math.Mesh.FaceEdgeFlags material2;
                                if (col == 0 || col == 4)
                                {
                                    material = Math.Mesh.FaceEdgeFlags.Outside;
                                    material2 = Math.Mesh.FaceEdgeFlags.Inside;
                                }
                                else
                                {
                                    material = Math.Mesh.FaceEdgeFlags.Inside;
                                    material2 = Math.Mesh.FaceEdgeFlags.Outside;
                                }
                                mesh.AddFace((short)(startIndex + baseIndex), (short)(endIndex + baseIndex), (short)(endIndex + edgeCount + baseIndex), (short)(startIndex + edgeCount + baseIndex), Math.Mesh.FaceEdgeFlags.Inside, material2, Math.Mesh.FaceEdgeFlags.Inside, material);
                            }
                            else
                            {
                                // Side edges on the bend are marked. With cornerIndexL 4, band row
                                // 2 (rings 2 to 3) flags its far edge, band row 4 (rings 4 to 5)
                                // flags its near edge, and band row 3 joins the two coincident
                                // bend rings.
                                bool atCornerStart = ((col == 2 || col == 3) && row == cornerIndexL) || ((col == 6 || col == 7) && row == cornerIndexR);
                                bool atCornerEnd = ((col == 2 || col == 3) && row + 2 == cornerIndexL) || ((col == 6 || col == 7) && row + 2 == cornerIndexR);
                                bool isFrontSide = col == 2 || col == 6;
                                Math.Mesh.FaceEdgeFlags material6 = isFrontSide ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                                Math.Mesh.FaceEdgeFlags material7 = atCornerEnd ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                                Math.Mesh.FaceEdgeFlags material8 = isFrontSide ? 0 : Math.Mesh.FaceEdgeFlags.Outside;
                                Math.Mesh.FaceEdgeFlags material9 = atCornerStart ? Math.Mesh.FaceEdgeFlags.Outside : 0;
                                mesh.AddFace((short)(startIndex + baseIndex), (short)(endIndex + baseIndex), (short)(endIndex + edgeCount + baseIndex), (short)(startIndex + edgeCount + baseIndex), material9, material8, material7, material6);
                            }
                        }
                    }
                    // Last band: from the final division ring at row divisions + 3 back to the
                    // pass-upper ring at row 3.
                    rowFrom = (divisions + 4 - 1) * edgeCount;
                    rowTo = 3 * edgeCount;
                    for (int m = 0; m < edgeCount; m++)
                    {
                        Math.Mesh.FaceEdgeFlags faceEdgeFlags = 0;
                        // This mirrors the first band, using the upper outline, an upper normal
                        // with Z at or below zero, the upper YVector and Vector, and reversed
                        // signs in the 0.001 tests; the offsets are still measured from
                        // shapeOfLower points to shapeOfUpper points.
                        if (!hideShapeOfUpper && upperIsPass)
                        {
                            if (shapeOfUpper.Normal.Z <= 0.0)
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            else
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        if (shapeOfUpper.Normal.Z <= 0.0 && shapeOfUpper.Normal.IsNearXY())
                        {
                            Math.Point top = shapeOfLower.Top;
                            Math.Point topOffset = shapeOfUpper.Top - top;
                            Math.Point upperYVector = shapeOfUpper.YVector;
                            bool topBack = 0.001 < Math.Point.Valvavan(upperYVector, topOffset);
                            if (topBack && (m == 0 || m == 1))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point sideLeft = shapeOfLower.Left;
                            Math.Point leftOffset = shapeOfUpper.Left - sideLeft;
                            bool leftBack = -0.001 > Math.Point.Valvavan(shapeOfUpper.Vector, leftOffset);
                            if (leftBack && (m == 2 || m == 3))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point bottom = shapeOfLower.Bottom;
                            Math.Point bottomOffset = shapeOfUpper.Bottom - bottom;
                            Math.Point upperYVector2 = shapeOfUpper.YVector;
                            bool bottomBack = -0.001 > Math.Point.Valvavan(upperYVector2, bottomOffset);
                            if (bottomBack && (m == 4 || m == 5))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                            Math.Point sideRight = shapeOfLower.Right;
                            Math.Point rightOffset = shapeOfUpper.Right - sideRight;
                            bool rightBack = 0.001 < Math.Point.Valvavan(shapeOfUpper.Vector, rightOffset);
                            if (rightBack && (m == 6 || m == 7))
                            {
                                faceEdgeFlags = Math.Mesh.FaceEdgeFlags.TransLucent;
                            }
                        }
                        int step;
                        if (m < edgeCount - 1)
                        {
                            step = 1;
                        }
                        else step = 1 - edgeCount;
                        int nextIndex = step + m;
                        if (m != 2 && m != 3 && m != 6 && m != 7)
                        {
                            Math.Mesh.FaceEdgeFlags material11;
                            Math.Mesh.FaceEdgeFlags material12;
                            if (m == 0 || m == 4)
                            {
                                material11 = Math.Mesh.FaceEdgeFlags.Outside;
                                material12 = Math.Mesh.FaceEdgeFlags.Inside;
                            }
                            else
                            {
                                material11 = Math.Mesh.FaceEdgeFlags.Inside;
                                material12 = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            mesh.AddFace((short)(m + rowFrom + baseIndex), (short)(rowFrom + nextIndex + baseIndex), (short)(rowTo + nextIndex + baseIndex), (short)(m + rowTo + baseIndex), 0, material12, faceEdgeFlags, material11);
                        }
                        else
                        {
                            // With a single division ring that is itself the corner (cornerIndex
                            // 1), the side's edge on that ring is flagged Outside, as it is for
                            // any corner side with at most two divisions.
                            bool isSingleCorner = ((m == 2 || m == 3) && divisions == 1 && cornerIndexL == 1) || ((m == 6 || m == 7) && divisions == 1 && cornerIndexR == 1);
                            bool isFrontSide = m == 2 || m == 6;
                            bool isCorner;
                            if (typeL == ElbowTypeFlag.Corner && (m == 2 || m == 3))
                            {
                                isCorner = true;
                            }
                            else if (typeR == ElbowTypeFlag.Corner && (m == 6 || m == 7))
                            {
                                isCorner = true;
                            }
                            else isCorner = false;
                            if (divisions > 2)
                            {
                                isCorner = false;
                            }
                            Math.Mesh.FaceEdgeFlags material13;
                            Math.Mesh.FaceEdgeFlags material14;
                            if (isFrontSide)
                            {
                                material13 = Math.Mesh.FaceEdgeFlags.Outside;
                                material14 = 0;
                            }
                            else
                            {
                                material13 = 0;
                                material14 = Math.Mesh.FaceEdgeFlags.Outside;
                            }
                            Math.Mesh.FaceEdgeFlags material15;
                            if (!isSingleCorner && !isCorner)
                            {
                                material15 = 0;
                            }
                            else material15 = Math.Mesh.FaceEdgeFlags.Outside;
                            mesh.AddFace((short)(m + rowFrom + baseIndex), (short)(rowFrom + nextIndex + baseIndex), (short)(rowTo + nextIndex + baseIndex), (short)(m + rowTo + baseIndex), material15, material14, faceEdgeFlags, material13);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged through Message.Debug with its message; vertices
                // and faces added before the failure stay in the mesh, and the ref outputs may
                // already be set.
                Message.Debug(string.Format("CubeVarious::CreateMeshSideFaceでエラー!{0}", ex.Message));
            }
        }
    }
}
