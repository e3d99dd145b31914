/*
 * Computes hatch lines for meshes, point outlines, polygons, rectangles, ellipses and circles, and
 * returns one JointLine for each pattern of a HatchStyle. For each pattern, a line direction and a
 * step direction are made by turning the X and Y vectors by the pattern angle. A first line is
 * placed at a pitch multiple near the corner of the shape's XY range. More lines are added by
 * stepping one pitch each way until a line stops crossing the range. Each line is then cut against
 * upward-facing mesh faces, against every outline edge with the crossings joined in pairs, or
 * against the outline keeping a single segment.
 */
using System;
using ValleLia.Math;
using RectangleF = System.Drawing.RectangleF;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Holds only static methods. The Mesh and PointArray overloads keep several spans per hatch
    /// line, while the Polygon, Rectangle, Ellipse and Circle overloads keep at most one segment
    /// per line.
    /// </summary>
    [Serializable]
    public class Hatching
    {
        /////////////////////
        // スタティックメソッド

        /// <summary>
        /// パターンのハッチングラインを求める。
        /// </summary>
        private static JointLine GetHatchLines(Mesh mesh, HatchStyle.Pattern hatchPattern)
        {
            // Filled by GetCrossLine for each face and read right after by AddLine, so one array
            // serves every face and every line.
            PointF[] crossLine = new PointF[2];
            // patternVector runs along the hatch lines and onLineVector is the direction in which
            // lines are stepped apart; both are turned by the same pattern angle.
            PointF patternVector = PointF.XVector;
            PointF onLineVector = PointF.YVector;
            patternVector.RotateZ(hatchPattern.Angle);
            onLineVector.RotateZ(hatchPattern.Angle);
            // Only the XY extent is used; its Location corner seeds the first line and the whole
            // rectangle decides when stepping stops.
            RectangleF range = mesh.GetRangeXY();
            PointF toPosition = (PointF)range.Location;
            PointF basePoint;
            JointLine lines = new JointLine();
            {
                float length = PointF.Valvavan(onLineVector, toPosition);
                float pitch = hatchPattern.Pitch;
                // The int cast truncates toward zero, so basePoint is onLineVector times a whole
                // number of pitches: length 7.5 with pitch 2 gives 3.75, cut to 3, factor 6;
                // length -7.5 gives factor -6. Every line drawn therefore lies at an integer
                // multiple of the pitch, wherever the shape is placed.
                basePoint = onLineVector * (float)((int)((double)length / pitch) * (double)pitch);
            }
            // The base line is cut only if it crosses the range; even when it misses, the stepping
            // below can still find lines one pitch further on.
            if (PointF.IsCross(range, basePoint, patternVector))
            {
                foreach (Mesh.Face face in mesh.Faces)
                {
                    // Only faces whose normal has a positive Z component are cut; faces with zero
                    // or negative Z are skipped.
                    if (face.Normal.Z > 0)
                    {
                        // Each face adds at most one segment for this line.
                        if (GetCrossLine(face, basePoint, patternVector, crossLine))
                        {
                            lines.AddLine(crossLine[0], crossLine[1]);
                        }
                    }
                }
            }
            // Two passes from basePoint: the first steps by +Pitch and the second by -Pitch, so
            // the base line is not repeated.
            for (int i = 0; i < 2; i++)
            {
                PointF offset;
                if (i == 0)
                {
                    offset = onLineVector * hatchPattern.Pitch;
                }
                else
                {
                    offset = onLineVector * (-hatchPattern.Pitch);
                }
                PointF nextBasePoint = basePoint + offset;
                // A pass starts only if the line one pitch away crosses the range. Lines are then
                // taken one after another, and the pass ends at the first line that misses the
                // rectangle.
                if (PointF.IsCross(range, nextBasePoint, patternVector))
                {
                    // The loop ends only when the line leaves the range, so Pitch must be nonzero,
                    // since each step moves nextBasePoint by onLineVector times Pitch.
                    while (true)
                    {
                        foreach (Mesh.Face face in mesh.Faces)
                        {
                            if (face.Normal.Z > 0)
                            {
                                if (GetCrossLine(face, nextBasePoint, patternVector, crossLine))
                                {
                                    lines.AddLine(crossLine[0], crossLine[1]);
                                }
                            }
                        }
                        nextBasePoint += offset;
                        if (!PointF.IsCross(range, nextBasePoint, patternVector))
                        {
                            break;
                        }
                    }
                }
            }
            return lines;
        }
        /// <summary>
        /// Treats pointArray as a closed outline and keeps every inside span of each hatch line, so
        /// concave parts can give several segments on one line.
        /// </summary>
        private static JointLine GetHatchLines(PointArray pointArray, HatchStyle.Pattern hatchPattern)
        {
            PointF patternVector = PointF.XVector;
            PointF onLineVector = PointF.YVector;
            patternVector.RotateZ(hatchPattern.Angle);
            onLineVector.RotateZ(hatchPattern.Angle);
            RectangleF range = pointArray.GetRangeOnXY();
            PointF toPosition = (PointF)range.Location;
            JointLine lines = new JointLine();
            PointF basePoint;
            {
                float length = PointF.Valvavan(onLineVector, toPosition);
                float pitch = hatchPattern.Pitch;
                basePoint = onLineVector * (float)((int)((double)length / pitch) * (double)pitch);
            }
            // Reused for every line; GetCrossLines clears it before filling it again.
            PointFArray linePoints = new PointFArray();
            if (PointF.IsCross(range, basePoint, patternVector) && GetCrossLines(pointArray, basePoint, patternVector, linePoints) > 0)
            {
                // Crossings are joined as pairs 0-1, 2-3 and so on: four points give two segments.
                // With an odd count the last point is left out, because i stops before Count - 1.
                for (int i = 0; i < linePoints.Count - 1; i = i + 2)
                {
                    PointF onPair = linePoints[i + 1];
                    PointF underPair = linePoints[i];
                    lines.AddLine(underPair, onPair);
                }
            }
            for (int i = 0; i < 2; i++)
            {
                PointF offset;
                if (i == 0)
                {
                    offset = onLineVector * hatchPattern.Pitch;
                }
                else
                {
                    offset = onLineVector * (-hatchPattern.Pitch);
                }
                PointF nextBasePoint = basePoint + offset;
                if (PointF.IsCross(range, nextBasePoint, patternVector))
                {
                    while (true)
                    {
                        if (GetCrossLines(pointArray, nextBasePoint, patternVector, linePoints) > 0)
                        {
                            for (int j = 0; j < linePoints.Count - 1; j = j + 2)
                            {
                                PointF onPair = linePoints[j + 1];
                                PointF underPair = linePoints[j];
                                lines.AddLine(underPair, onPair);
                            }
                        }
                        nextBasePoint += offset;
                        if (!PointF.IsCross(range, nextBasePoint, patternVector))
                        {
                            break;
                        }
                    }
                }
            }
            return lines;
        }
        /// <summary>
        /// Returns one JointLine per pattern in the order of hatchStyle.Patterns; an empty Patterns
        /// list gives an empty array.
        /// </summary>
        public static JointLine[] GetHatchLines(Mesh mesh, HatchStyle hatchStyle)
        {
            JointLine[] lines = new JointLine[hatchStyle.Patterns.Count];
            for (int i = 0; i < hatchStyle.Patterns.Count; i++)
            {
                lines[i] = GetHatchLines(mesh, hatchStyle.Patterns[i]);
            }
            return lines;
        }

        /// <summary>
        /// Uses the pairing path, so every inside span of each line is kept.
        /// </summary>
        public static JointLine[] GetHatchLines(PointArray pointArray, HatchStyle hatchStyle)
        {
            JointLine[] lines = new JointLine[hatchStyle.Patterns.Count];
            for (int i = 0; i < hatchStyle.Patterns.Count; i++)
            {
                lines[i] = GetHatchLines(pointArray, hatchStyle.Patterns[i]);
            }
            return lines;
        }

        /// <summary>
        /// Polygons and rectangles are cut on their edge points with the one-segment path.
        /// </summary>
        public static JointLine[] GetHatchLines(Polygon polygon, HatchStyle hatchStyle)
        {
            return GetHatchLinesOneCrossLine(polygon.GetEdgePointArray(), hatchStyle);
        }

        public static JointLine[] GetHatchLines(Rectangle rectangle, HatchStyle hatchStyle)
        {
            return GetHatchLinesOneCrossLine(rectangle.GetEdgePointArray(), hatchStyle);
        }

        /// <summary>
        /// Ellipses and circles are first turned into point outlines by Divide and are then cut
        /// like polygons.
        /// </summary>
        public static JointLine[] GetHatchLines(Ellipse ellipse, HatchStyle hatchStyle)
        {
            return GetHatchLinesOneCrossLine(ellipse.Divide(), hatchStyle);
        }

        public static JointLine[] GetHatchLines(Circle circle, HatchStyle hatchStyle)
        {
            return GetHatchLinesOneCrossLine(circle.Divide(), hatchStyle);
        }

        /// <summary>
        /// Collects the points where the hatch line through basePoint meets the closed outline,
        /// writes them to linePoints and returns their count. A crossing at a vertex shows up on
        /// both edges that meet there, so it is held and settled by the next edge, which keeps it
        /// from being counted twice.
        /// </summary>
        public static int GetCrossLines(PointArray pointArray, PointF basePoint, PointF vector, PointFArray linePoints)
        {
            linePoints.Clear();
            // searchVector is the second point of the hatch line, 100 times vector from basePoint;
            // together with basePoint it is passed to GetCrossPointXYOnSegment for every edge.
            PointF otherPoint = vector * 100;
            PointF searchVector = basePoint + otherPoint;
            // normal is vector turned by RotateZ(90); the sign of PointF.Valvavan of normal with
            // each edge vector decides vertex crossings.
            PointF normal = vector;
            normal.RotateZ(90);

            // beginCross marks a vertex crossing still waiting for the edge that leaves it;
            // beginPoint and beginLength hold that point and its edge's value.
            bool beginCross = false;
            float beginLength = 0.0f;
            PointF beginPoint = new PointF();
            PointF crossPoint = new PointF();

            // prev starts at the last index, so the first edge checked is the closing one from the
            // last point to the first.
            int prev = pointArray.Count - 1;
            for (int index = 0; index < pointArray.Count; ++index)
            {
                PointF point = (PointF)pointArray[index];
                if (PointF.GetCrossPointXYOnSegment((PointF)pointArray[prev], point, basePoint, searchVector, ref crossPoint))
                {
                    // A crossing at the edge's end vertex is not added yet, because the next edge
                    // starts at this vertex and settles it.
                    if (crossPoint.IsNear((PointF)pointArray[index]))
                    {
                        beginCross = true;
                        beginPoint = crossPoint;
                        PointF beginVector = (PointF)(pointArray[index] - pointArray[prev]);
                        beginLength = PointF.Valvavan(normal, beginVector);
                    }
                    else if (crossPoint.IsNear((PointF)pointArray[prev]))
                    {
                        // A crossing at the start vertex is used only while a vertex is pending.
                        // Otherwise nothing is added; when this happens on the closing edge, the
                        // vertex is settled after the loop.
                        if (beginCross)
                        {
                            if (crossPoint.IsNear(beginPoint))
                            {
                                PointF endVector = (PointF)(pointArray[index] - pointArray[prev]);
                                float endLength = PointF.Valvavan(normal, endVector);
                                // The vertex is added once only when the arriving and leaving
                                // edges give the same sign: values 0.5 and 0.3 add it, while 0.5
                                // and -0.3, or a zero, add nothing.
                                if ((endLength > 0 && beginLength > 0) || (endLength < 0 && beginLength < 0))
                                {
                                    linePoints.Add(crossPoint);
                                }
                            }
                            else
                            {
                                // When the pending vertex and this edge's start vertex are
                                // different points, both are added.
                                linePoints.Add(beginPoint);
                                linePoints.Add(crossPoint);
                            }
                            beginCross = false;
                        }
                    }
                    else
                    {
                        // A crossing inside an edge, near neither end, is added at once and drops
                        // any pending vertex.
                        linePoints.Add(crossPoint);
                        beginCross = false;
                    }
                }
                prev = index;
            }
            // A vertex still pending here is the end of the last edge checked, and its leaving
            // edge comes first in the walk, so the edges are scanned again from the closing edge
            // for the first crossing.
            if (beginCross)
            {
                prev = pointArray.Count - 1;
                bool found = false;
                int index = 0;
                for (; index < pointArray.Count; ++index)
                {
                    PointF point = (PointF)pointArray[index];
                    if (PointF.GetCrossPointXYOnSegment((PointF)pointArray[prev], point, basePoint, searchVector, ref crossPoint))
                    {
                        found = true;
                        break;
                    }
                    prev = index;
                }
                // That first crossing settles the vertex only if it lies at the edge's start
                // vertex and not at its end, using the same sign test as in the loop.
                if (found && !crossPoint.IsNear((PointF)pointArray[index]))
                {
                    PointF point = (PointF)pointArray[prev];
                    if (crossPoint.IsNear(point))
                    {
                        if (crossPoint.IsNear(beginPoint))
                        {
                            PointF endVector = (PointF)(pointArray[index] - pointArray[prev]);
                            float endLength = PointF.Valvavan(normal, endVector);
                            if ((endLength > 0 && beginLength > 0) || (endLength < 0 && beginLength < 0))
                            {
                                linePoints.Add(crossPoint);
                            }
                        }
                        else
                        {
                            linePoints.Add(beginPoint);
                            linePoints.Add(crossPoint);
                        }
                    }
                }
            }
            // The points are sorted with vector before the count is returned; callers join
            // consecutive pairs into segments.
            linePoints.Sort(vector);
            return linePoints.Count;
        }

        /// <summary>
        /// パターンのハッチングラインを求める。１つの線分で交差していると扱うバージョン。
        /// </summary>
        private static JointLine GetHatchLinesOneCrossLine(PointArray pointArray, HatchStyle.Pattern hatchPattern)
        {
            // Places and steps lines exactly like the other overloads, but each hatch line gives
            // at most one segment, from the first two distinct crossings that GetCrossLine finds.
            PointF[] crossLine = new PointF[2];
            PointF patternVector = PointF.XVector;
            PointF onLineVector = PointF.YVector;
            patternVector.RotateZ(hatchPattern.Angle);
            onLineVector.RotateZ(hatchPattern.Angle);
            RectangleF range = pointArray.GetRangeOnXY();
            PointF toPosition = (PointF)range.Location;
            JointLine lines = new JointLine();
            PointF basePoint;
            {
                float length = PointF.Valvavan(onLineVector, toPosition);
                float pitch = hatchPattern.Pitch;
                basePoint = onLineVector * (float)((int)((double)length / pitch) * (double)pitch);
            }
            if (PointF.IsCross(range, basePoint, patternVector) && GetCrossLine(pointArray, basePoint, patternVector, crossLine))
            {
                lines.AddLine(crossLine[0], crossLine[1]);
            }
            for (int i = 0; i < 2; i++)
            {
                PointF offset;
                if (i == 0)
                {
                    offset = onLineVector * hatchPattern.Pitch;
                }
                else
                {
                    offset = onLineVector * (-hatchPattern.Pitch);
                }
                PointF nextBasePoint = basePoint + offset;
                if (PointF.IsCross(range, nextBasePoint, patternVector))
                {
                    while (true)
                    {
                        if (GetCrossLine(pointArray, nextBasePoint, patternVector, crossLine))
                        {
                            lines.AddLine(crossLine[0], crossLine[1]);
                        }
                        nextBasePoint += offset;
                        if (!PointF.IsCross(range, nextBasePoint, patternVector))
                        {
                            break;
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// ハッチングラインを交差するように求める。１つの線分で交差していると扱うバージョン。
        /// </summary>
        private static JointLine[] GetHatchLinesOneCrossLine(PointArray pointArray, HatchStyle hatchStyle)
        {
            // One JointLine per pattern, in pattern order.
            JointLine[] lines = new JointLine[hatchStyle.Patterns.Count];
            for (int i = 0; i < hatchStyle.Patterns.Count; i++)
            {
                lines[i] = GetHatchLinesOneCrossLine(pointArray, hatchStyle.Patterns[i]);
            }
            return lines;
        }

        /// <summary>
        /// 指定した面と交差するＸＹ平面の線分を求める。
        /// </summary>
        private static bool GetCrossLine(Mesh.Face face, PointF basePoint, PointF vector, PointF[] linePoints)
        {
            // searchVector is the second point of the hatch line, 100 times vector beyond
            // basePoint.
            PointF otherPoint = vector * 100.0f;
            PointF searchVector = basePoint + otherPoint;
            PointF crossPoint = new PointF();
            Mesh.Vertex[] vertexs = face.Vertexs;
            int count = 0;
            // The pair (i, j) runs (3,0), (0,1), (1,2), (2,3), so the closing edge comes first.
            // Only Vertexs[0] to Vertexs[3] are read, so the face must have at least four
            // vertices.
            for (int i = 3, j = 0; j < 4; i = j, j++)
            {
                if (PointF.GetCrossPointXYOnSegment(vertexs[i].Point, vertexs[j].Point, basePoint, searchVector, ref crossPoint))
                {
                    // The first crossing is stored. A later crossing counts only if IsNearXY finds
                    // it apart from the first, so a shared vertex reported by two edges is not
                    // taken as both ends.
                    if (count == 0)
                    {
                        linePoints[0] = crossPoint;
                        count = 1;
                    }
                    else if (!linePoints[0].IsNearXY(crossPoint))
                    {
                        linePoints[1] = crossPoint;
                        // Returns at the second distinct crossing, and later edges are not
                        // checked.
                        return true;
                    }
                }
            }
            // Fewer than two distinct crossings give false, though linePoints[0] may already hold
            // a first crossing.
            return false;
        }

        /// <summary>
        /// 指定した面と交差するＸＹ平面の線分を求める。
        /// </summary>
        private static bool GetCrossLine(PointArray pointArray, PointF basePoint, PointF vector, PointF[] linePoints)
        {
            PointF otherPoint = vector * 100.0f;
            PointF searchVector = basePoint + otherPoint;
            PointF crossPoint = new PointF();
            int count = 0;
            // Walks the closed outline with the closing edge first. When a line crosses more than
            // twice, only the first two distinct crossings in this order are kept.
            for (int i = pointArray.Count - 1, j = 0; j < pointArray.Count; i = j, j++)
            {
                if (PointF.GetCrossPointXYOnSegment((PointF)pointArray[i], (PointF)pointArray[j], basePoint, searchVector, ref crossPoint))
                {
                    if (count == 0)
                    {
                        linePoints[0] = crossPoint;
                        count = 1;
                    }
                    else if (!linePoints[0].IsNearXY(crossPoint))
                    {
                        linePoints[1] = crossPoint;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
