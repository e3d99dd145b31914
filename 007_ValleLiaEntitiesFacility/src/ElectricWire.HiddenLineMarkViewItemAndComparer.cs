/*
 * Finds where one segment of an electric wire crosses one segment of another wire and builds a
 * hidden-line mark view item for each crossing. The overload that takes only line numbers computes
 * both wires' link points and, for curved wires, turns them into trimmed Bezier pieces. It then
 * passes the chosen segments to a geometry overload that matches their shapes. The geometry
 * overloads move everything into surface coordinates and intersect the straight parts and bends.
 * They build each item through a single-item Create, sort the list with ComparerViewItem and
 * number the items in sorted order. Two further overloads pick one item from that list, either the
 * nearest to a point or the one with a given mark index, while the id counter is passed by ref and
 * moved away from zero for each item made.
 */
namespace ValleLia.Entities.Facility
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using PrimitivesElectricWire = ValleLia.Primitives.ElectricWire;
    using Arc = ValleLia.Math.Arc;
    using Bezier = ValleLia.Math.Bezier;
    using Line = ValleLia.Math.Line;
    using Point = ValleLia.Math.Point;

    public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
    {
        private partial class HiddenLineMarkViewItem
        {
            /// <summary>
            /// Handles a source segment given as a wire point array, which may contain a straight
            /// part and a bend, against an other segment already reduced to one Bezier. It returns
            /// an empty list, never null, when either entity is null.
            /// </summary>
            public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, ref short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, PointArray points, ElectricWire otherEntity, int otherLineNo, Bezier otherBezier, Dictionary<int, int> replaceLineNoOwn, Dictionary<int, int> replaceLineNoOther)
            {
                List<double> crossPositions;
                List<HiddenLineMarkViewItem> result = new List<HiddenLineMarkViewItem>();
                // Stays 0 unless GetLineAndBend sets it, and only a non-zero value lets the bend
                // crossings below be searched.
                int divideType = 0;
                if ((sourceEntity != null) && (otherEntity != null))
                {
                    double bendRadius = sourceEntity.BendRadius;
                    if (drawingSurface != null)
                    {
                        // The radius is divided by the surface scale before GetLineAndBend builds
                        // the bend in untransformed coordinates, because that geometry is
                        // multiplied by TransformMatrix further down. Without a surface, the
                        // stored radius is used as it is.
                        bendRadius /= drawingSurface.TransformScale;
                    }
                    Point origin = Point.Empty;
                    Line line = default(Line);
                    Arc arc = default(Arc);
                    Bezier bezier = default(Bezier);
                    // With the identity matrix and an empty origin this splits segment lineNo into
                    // its straight part (line), an arc and a Bezier for the bend, all in the
                    // entity's own coordinates. divideType reports, through ref, whether a bend
                    // was produced.
                    PrimitivesElectricWire.GetLineAndBend(Matrix.Identity, 1, origin, bendRadius, points, null, lineNo, ref line, ref arc, ref bezier, ref divideType);
                    // The plain segment from GetLine is kept apart from the straight part, because
                    // its Vector is the direction handed to marks on the straight part. Positions
                    // and the on-segment test use line instead.
                    Line wireLine = sourceEntity.GetLine(points, lineNo);
                    Bezier otherCurve = otherBezier;
                    if (drawingSurface != null)
                    {
                        // Every shape is moved into the same surface coordinates before any
                        // intersection, so that crossing points, parameters and tangents are
                        // comparable. TransformMatrix is read again before each multiplication.
                        Matrix transformMatrix = drawingSurface.TransformMatrix;
                        wireLine *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        line *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        arc *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        bezier *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        otherCurve *= transformMatrix;
                    }
                    // Parameters along the other curve where it meets the infinite line through
                    // line.S and line.E. The loop below keeps only those that fall on the segment
                    // itself.
                    crossPositions = otherCurve.GetCrossPointProjectInterpolaterXY(line.S, line.E);
                    int index = 0;
                    if (0 < crossPositions.Count)
                    {
                        // After RemoveAt, index is stepped back so that the following increment
                        // examines the element that slid into the freed slot. For [0.1, 0.4, 0.9]
                        // with 0.4 off the segment, index 1 is removed and 0.9 is checked next at
                        // index 1. If every entry is removed, the loop ends with an empty list.
                        do
                        {
                            Point crossPoint = otherCurve.Lerp(crossPositions[index]);
                            if (!line.IsOnLineXY(crossPoint))
                            {
                                crossPositions.RemoveAt(index);
                                index--;
                            }
                            index++;
                        }
                        while (index < crossPositions.Count);
                    }
                    int crossIndex = 0;
                    if (0 < crossPositions.Count)
                    {
                        do
                        {
                            Point crossPoint = otherCurve.Lerp(crossPositions[crossIndex]);
                            double otherPosition = crossPositions[crossIndex];
                            // When a replacement map is given and holds the segment number, the
                            // mark records the mapped number. A null map or a missing key keeps
                            // the original, and the geometry is always taken from lineNo and
                            // otherLineNo. Every later branch repeats this mapping for both wires.
                            int markLineNo = lineNo;
                            if (replaceLineNoOwn != null)
                            {
                                if (replaceLineNoOwn.ContainsKey(lineNo))
                                {
                                    markLineNo = replaceLineNoOwn[lineNo];
                                }
                            }
                            int markOtherLineNo = otherLineNo;
                            if (replaceLineNoOther != null)
                            {
                                if (replaceLineNoOther.ContainsKey(otherLineNo))
                                {
                                    markOtherLineNo = replaceLineNoOther[otherLineNo];
                                }
                            }
                            // The mark is given the other curve's tangent at the crossing
                            // parameter and the source segment's overall direction from wireLine.
                            Point otherTangent = otherCurve.Tangent(otherPosition);
                            Point lineVector = wireLine.Vector;
                            // The single-item Create receives the current id, a kind value (0
                            // here, while the other branches pass 1, 2 or 3) and both directions.
                            // It may return null, in which case nothing is added and id is not
                            // advanced.
                            HiddenLineMarkViewItem item = Create(drawingSurface, id, exchange, 0, sourceEntity, markLineNo, lineVector, otherEntity, markOtherLineNo, otherTangent);
                            if (item != null)
                            {
                                Point otherPoint = otherCurve.Lerp(otherPosition);
                                // For a straight-part crossing, positionOfLine is a parameter on
                                // line found by projecting the crossing point. positionOfOtherLine
                                // keeps the curve parameter that produced the point.
                                item.positionOfLine = line.GetProjectInterpolaterXY(otherPoint);
                                item.positionOfOtherLine = otherPosition;
                                item.point = crossPoint;
                                result.Add(item);
                                // id advances away from zero: 5 becomes 6, while 0 becomes -1 and
                                // -3 becomes -4. Since id is passed by ref, the caller ends up
                                // with the next unused value.
                                if (id > 0)
                                {
                                    id++;
                                }
                                else
                                {
                                    id--;
                                }
                            }
                            crossIndex++;
                        }
                        while (crossIndex < crossPositions.Count);
                    }
                    // Bend crossings are searched only when the source segment has a bend and its
                    // hidden-line setting enables construct division or direction curves.
                    if (divideType != 0)
                    {
                        if (sourceEntity.WiringHiddenLineSetting.UseConstructDivision || sourceEntity.WiringHiddenLineSetting.UseDirectionCurve)
                        {
                            // Parameters along the source bend where it meets the other curve.
                            List<double> bendPositions = bezier.GetCrossPointProjectInterpolaterXY(otherCurve);
                            int bendIndex = 0;
                            if (0 < bendPositions.Count)
                            {
                                do
                                {
                                    Point bendPoint = bezier.Lerp(bendPositions[bendIndex]);
                                    // Crossings near either end of the bend are dropped, so only
                                    // points strictly inside the bend produce marks.
                                    if (!bendPoint.IsNearXY(bezier.S) && !bendPoint.IsNearXY(bezier.E))
                                    {
                                        double bendPosition = bendPositions[bendIndex];
                                        // The other curve's parameter is recovered by projecting
                                        // the bend crossing onto it, because the intersection call
                                        // returns parameters only for the bend.
                                        double otherPosition = otherCurve.GetProjectInterpolaterXY(bendPoint);
                                        int markLineNo = lineNo;
                                        if (replaceLineNoOwn != null)
                                        {
                                            if (replaceLineNoOwn.ContainsKey(lineNo))
                                            {
                                                markLineNo = replaceLineNoOwn[lineNo];
                                            }
                                        }
                                        int markOtherLineNo = otherLineNo;
                                        if (replaceLineNoOther != null)
                                        {
                                            if (replaceLineNoOther.ContainsKey(otherLineNo))
                                            {
                                                markOtherLineNo = replaceLineNoOther[otherLineNo];
                                            }
                                        }
                                        Point otherTangent = otherCurve.Tangent(otherPosition);
                                        Point bendTangent = bezier.Tangent(bendPosition);
                                        // Bend marks receive the bend's tangent at the crossing
                                        // instead of the segment direction, and they pass kind
                                        // value 1.
                                        HiddenLineMarkViewItem item = Create(drawingSurface, id, exchange, 1, sourceEntity, markLineNo, bendTangent, otherEntity, markOtherLineNo, otherTangent);
                                        if (item != null)
                                        {
                                            // Here positionOfLine is a parameter on the bend, not
                                            // on the straight part. nextArc tells the comparer and
                                            // readers which one is meant.
                                            item.positionOfLine = bendPosition;
                                            item.positionOfOtherLine = otherPosition;
                                            item.point = bendPoint;
                                            item.nextArc = true;
                                            result.Add(item);
                                            if (id > 0)
                                            {
                                                id++;
                                            }
                                            else
                                            {
                                                id--;
                                            }
                                        }
                                    }
                                    bendIndex++;
                                }
                                while (bendIndex < bendPositions.Count);
                            }
                        }
                    }
                    // Sorting then numbering makes markIndexOfLine equal to the sorted position.
                    // For example, straight crossings at 0.7 and 0.2 plus a bend crossing at 0.5
                    // are numbered 0.2→0, 0.7→1 and bend 0.5→2, because items without nextArc sort
                    // first.
                    result.Sort(new ComparerViewItem());
                    int i = 0;
                    if (0 < result.Count)
                    {
                        do
                        {
                            result[i].markIndexOfLine = i;
                            i++;
                        }
                        while (i < result.Count);
                    }
                    return result;
                }
                // Reached only when either entity is null, and it returns the still-empty list.
                return result;
            }

            /// <summary>
            /// Handles two segments that are both given as wire point arrays, each of which may
            /// contain a straight part and a bend. Up to four kinds of crossing are searched:
            /// straight with straight, the other's bend with the source's straight part, the
            /// source's bend with the other's straight part, and bend with bend. Each found
            /// crossing goes through the single-item Create, and the list is sorted and numbered as
            /// in the overload above.
            /// </summary>
            public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, ref short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, PointArray points, ElectricWire otherEntity, int otherLineNo, PointArray otherPoints, Dictionary<int, int> replaceLineNoOwn, Dictionary<int, int> replaceLineNoOther)
            {
                List<HiddenLineMarkViewItem> list = new List<HiddenLineMarkViewItem>();
                int otherDivideType = 0;
                int divideType = 0;
                if ((sourceEntity != null) && (otherEntity != null))
                {
                    double bendRadius = sourceEntity.BendRadius;
                    // Both radii are divided by the surface scale for the same reason as the
                    // source radius above: each bend is built untransformed and multiplied by
                    // TransformMatrix afterwards.
                    double otherBendRadius = otherEntity.BendRadius;
                    if (drawingSurface != null)
                    {
                        bendRadius /= drawingSurface.TransformScale;
                        otherBendRadius /= drawingSurface.TransformScale;
                    }
                    Line line = default(Line);
                    Arc arc = default(Arc);
                    Bezier bezier = default(Bezier);
                    PrimitivesElectricWire.GetLineAndBend(Matrix.Identity, 1, Point.Empty, bendRadius, points, null, lineNo, ref line, ref arc, ref bezier, ref divideType);
                    Line wireLine = sourceEntity.GetLine(points, lineNo);
                    Line otherLine = default(Line);
                    Arc otherArc = default(Arc);
                    Bezier otherBezier = default(Bezier);
                    // The other segment is split into straight part, arc and bend in the same way,
                    // and otherDivideType tells whether it has a bend.
                    PrimitivesElectricWire.GetLineAndBend(Matrix.Identity, 1, Point.Empty, otherBendRadius, otherPoints, null, otherLineNo, ref otherLine, ref otherArc, ref otherBezier, ref otherDivideType);
                    // A transformed copy of the other segment is kept because the
                    // source-bend-vs-other-line branch projects against it when computing
                    // positionOfOtherLine.
                    Line otherWireLine = otherEntity.GetLine(otherPoints, otherLineNo);
                    Line transformedOtherWireLine = otherWireLine;
                    // All ten shapes that take part in the intersections, including the copy of
                    // the other wire line, are moved into surface coordinates here. otherWireLine
                    // itself stays untransformed.
                    if (drawingSurface != null)
                    {
                        Matrix transformMatrix = drawingSurface.TransformMatrix;
                        wireLine *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        line *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        arc *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        bezier *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        transformedOtherWireLine *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        otherLine *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        otherArc *= transformMatrix;
                        transformMatrix = drawingSurface.TransformMatrix;
                        otherBezier *= transformMatrix;
                    }
                    Point empty = default(Point);
                    // GetCrossPointXY intersects the two infinite lines in XY and writes the point
                    // into empty through ref. The two IsOnLineXY checks then require that point to
                    // lie on both straight parts, so this branch yields at most one mark.
                    if ((line.GetCrossPointXY(otherLine.S, otherLine.E, ref empty) && line.IsOnLineXY(empty)) && otherLine.IsOnLineXY(empty))
                    {
                        int markLineNo = lineNo;
                        if (replaceLineNoOwn != null)
                        {
                            if (replaceLineNoOwn.ContainsKey(lineNo))
                            {
                                markLineNo = replaceLineNoOwn[lineNo];
                            }
                        }
                        int markOtherLineNo = otherLineNo;
                        if (replaceLineNoOther != null)
                        {
                            if (replaceLineNoOther.ContainsKey(otherLineNo))
                            {
                                markOtherLineNo = replaceLineNoOther[otherLineNo];
                            }
                        }
                        // For two straight parts, both directions come from the straight parts
                        // themselves rather than from GetLine's segments.
                        Point otherVector = otherLine.Vector;
                        Point vector = line.Vector;
                        HiddenLineMarkViewItem item = Create(drawingSurface, id, exchange, 0, sourceEntity, markLineNo, vector, otherEntity, markOtherLineNo, otherVector);
                        if (item != null)
                        {
                            // Both positions are found by projecting the single crossing point
                            // onto each straight part.
                            item.positionOfLine = line.GetProjectInterpolaterXY(empty);
                            item.positionOfOtherLine = otherLine.GetProjectInterpolaterXY(empty);
                            item.point = empty;
                            list.Add(item);
                            if (id > 0)
                            {
                                id++;
                            }
                            else
                            {
                                id--;
                            }
                        }
                    }
                    // The other wire's bend is checked against the source's straight part, and it
                    // uses the same settings gate as the source bend in the first overload.
                    if (otherDivideType != 0)
                    {
                        if (sourceEntity.WiringHiddenLineSetting.UseConstructDivision || sourceEntity.WiringHiddenLineSetting.UseDirectionCurve)
                        {
                            // These are parameters along the other bend, where it meets the
                            // infinite line through the source's straight part.
                            List<double> lineCrossings = otherBezier.GetCrossPointProjectInterpolaterXY(line.S, line.E);
                            int index2 = 0;
                            if (0 < lineCrossings.Count)
                            {
                                do
                                {
                                    Point crossPoint = otherBezier.Lerp(lineCrossings[index2]);
                                    // A crossing is kept only when it is away from both ends of
                                    // the other bend and lies on the source's straight part.
                                    if (!crossPoint.IsNearXY(otherBezier.S) && !crossPoint.IsNearXY(otherBezier.E) && line.IsOnLineXY(crossPoint))
                                    {
                                        int markLineNo = lineNo;
                                        if (replaceLineNoOwn != null)
                                        {
                                            if (replaceLineNoOwn.ContainsKey(lineNo))
                                            {
                                                markLineNo = replaceLineNoOwn[lineNo];
                                            }
                                        }
                                        int markOtherLineNo = otherLineNo;
                                        if (replaceLineNoOther != null)
                                        {
                                            if (replaceLineNoOther.ContainsKey(otherLineNo))
                                            {
                                                markOtherLineNo = replaceLineNoOther[otherLineNo];
                                            }
                                        }
                                        Point otherTangent = otherBezier.Tangent(lineCrossings[index2]);
                                        Point lineVector = line.Vector;
                                        // This crossing passes kind value 2 and does not set
                                        // nextArc. Its positionOfLine is a parameter on the
                                        // source's straight part.
                                        HiddenLineMarkViewItem item2 = Create(drawingSurface, id, exchange, 2, sourceEntity, markLineNo, lineVector, otherEntity, markOtherLineNo, otherTangent);
                                        if (item2 != null)
                                        {
                                            item2.positionOfLine = line.GetProjectInterpolaterXY(crossPoint);
                                            item2.positionOfOtherLine = lineCrossings[index2];
                                            item2.point = crossPoint;
                                            list.Add(item2);
                                            if (id > 0)
                                            {
                                                id++;
                                            }
                                            else
                                            {
                                                id--;
                                            }
                                        }
                                    }
                                    index2++;
                                }
                                while (index2 < lineCrossings.Count);
                            }
                        }
                    }
                    // Unlike the check above, the source bend is searched only when
                    // UseDirectionCurve is set; UseConstructDivision alone is not enough here.
                    if (sourceEntity.WiringHiddenLineSetting.UseDirectionCurve && (divideType != 0))
                    {
                        // Parameters along the source bend where it meets the infinite line
                        // through the other straight part. The filter below drops points near the
                        // bend ends and points off that straight part.
                        List<double> otherLineCrossings = bezier.GetCrossPointProjectInterpolaterXY(otherLine.S, otherLine.E);
                        int index = 0;
                        if (0 < otherLineCrossings.Count)
                        {
                            do
                            {
                                Point crossPoint = bezier.Lerp(otherLineCrossings[index]);
                                if (!crossPoint.IsNearXY(bezier.S) && !crossPoint.IsNearXY(bezier.E) && otherLine.IsOnLineXY(crossPoint))
                                {
                                    int markLineNo = lineNo;
                                    if (replaceLineNoOwn != null)
                                    {
                                        if (replaceLineNoOwn.ContainsKey(lineNo))
                                        {
                                            markLineNo = replaceLineNoOwn[lineNo];
                                        }
                                    }
                                    int markOtherLineNo = otherLineNo;
                                    if (replaceLineNoOther != null)
                                    {
                                        if (replaceLineNoOther.ContainsKey(otherLineNo))
                                        {
                                            markOtherLineNo = replaceLineNoOther[otherLineNo];
                                        }
                                    }
                                    Point otherVector = otherLine.Vector;
                                    Point bendTangent = bezier.Tangent(otherLineCrossings[index]);
                                    // Source-bend crossings pass kind value 1 with the bend
                                    // tangent at the crossing parameter, and they set nextArc
                                    // because positionOfLine is a bend parameter.
                                    HiddenLineMarkViewItem item3 = Create(drawingSurface, id, exchange, 1, sourceEntity, markLineNo, bendTangent, otherEntity, markOtherLineNo, otherVector);
                                    if (item3 != null)
                                    {
                                        item3.positionOfLine = otherLineCrossings[index];
                                        // This projects onto the transformed copy of the other
                                        // segment, which is in the same surface coordinates as
                                        // crossPoint.
                                        item3.positionOfOtherLine = transformedOtherWireLine.GetProjectInterpolaterXY(crossPoint);
                                        item3.nextArc = true;
                                        item3.point = crossPoint;
                                        list.Add(item3);
                                        if (id > 0)
                                        {
                                            id++;
                                        }
                                        else
                                        {
                                            id--;
                                        }
                                    }
                                }
                                index++;
                            }
                            while (index < otherLineCrossings.Count);
                        }
                        // These are bend-with-bend crossings between the two wires. Unlike the
                        // other bend loops, this one applies no end-point filter, so points near
                        // the ends of either bend are kept.
                        List<double> bezierCrossings = bezier.GetCrossPointProjectInterpolaterXY(otherBezier);
                        int index4 = 0;
                        if (0 < bezierCrossings.Count)
                        {
                            do
                            {
                                Point crossPoint = bezier.Lerp(bezierCrossings[index4]);
                                // The other bend's parameter is found by projecting the crossing
                                // point onto it, because the intersection returns only the source
                                // bend's parameters.
                                double otherPosition = otherBezier.GetProjectInterpolaterXY(crossPoint);
                                int markLineNo = lineNo;
                                if (replaceLineNoOwn != null)
                                {
                                    if (replaceLineNoOwn.ContainsKey(lineNo))
                                    {
                                        markLineNo = replaceLineNoOwn[lineNo];
                                    }
                                }
                                int markOtherLineNo = otherLineNo;
                                if (replaceLineNoOther != null)
                                {
                                    if (replaceLineNoOther.ContainsKey(otherLineNo))
                                    {
                                        markOtherLineNo = replaceLineNoOther[otherLineNo];
                                    }
                                }
                                Point otherTangent = otherBezier.Tangent(otherPosition);
                                Point bendTangent = bezier.Tangent(bezierCrossings[index4]);
                                // Bend-with-bend crossings pass kind value 3, with tangents from
                                // both bends.
                                HiddenLineMarkViewItem item4 = Create(drawingSurface, id, exchange, 3, sourceEntity, markLineNo, bendTangent, otherEntity, markOtherLineNo, otherTangent);
                                if (item4 != null)
                                {
                                    item4.positionOfLine = bezierCrossings[index4];
                                    item4.positionOfOtherLine = otherPosition;
                                    item4.nextArc = true;
                                    item4.point = crossPoint;
                                    list.Add(item4);
                                    if (id > 0)
                                    {
                                        id++;
                                    }
                                    else
                                    {
                                        id--;
                                    }
                                }
                                index4++;
                            }
                            while (index4 < bezierCrossings.Count);
                        }
                    }
                    // Sorted and numbered as in the first overload, so markIndexOfLine matches the
                    // list position.
                    list.Sort(new ComparerViewItem());
                    int markIndex = 0;
                    if (0 < list.Count)
                    {
                        do
                        {
                            list[markIndex].markIndexOfLine = markIndex;
                            markIndex++;
                        }
                        while (markIndex < list.Count);
                    }
                    return list;
                }
                // Reached only when either entity is null, and it returns an empty list.
                return list;
            }

            /// <summary>
            /// Builds all crossing marks between segment lineNo of the source and segment
            /// otherLineNo of the other, starting from the entities alone. It returns null when a
            /// segment number is out of range for the chosen shape. id is taken by value, so only
            /// the inner overloads' local copy advances, and no replacement maps are used.
            /// </summary>
            public static List<HiddenLineMarkViewItem> Create(IDrawingSurface drawingSurface, short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, ElectricWire otherEntity, int otherLineNo)
            {
                ValleLia.Primitives.Primitives startPrimitives = null;
                ValleLia.Primitives.Primitives endPrimitives = null;
                FacilityEntity host = null;
                FacilityEntity startTerminalFacilityEntity = null;
                // Gap vectors for the given surface, passed to GetLinkPoints to produce each
                // wire's link points.
                Point endGapVector = sourceEntity.GetEndGapVector(drawingSurface);
                Point startGapVector = sourceEntity.GetStartGapVector(drawingSurface);
                // The source call also returns the start and end primitives, a host entity and a
                // start terminal entity through ref. Only the two primitives are used later, for
                // symbol trimming.
                PointArray linkPoints = sourceEntity.GetLinkPoints(drawingSurface, startGapVector, endGapVector, false, ref startPrimitives, ref endPrimitives, ref host, ref startTerminalFacilityEntity);
                Point otherEndGapVector = otherEntity.GetEndGapVector(drawingSurface);
                Point otherStartGapVector = otherEntity.GetStartGapVector(drawingSurface);
                PointArray otherLinkPoints = otherEntity.GetLinkPoints(drawingSurface, otherStartGapVector, otherEndGapVector);
                List<HiddenLineMarkViewItem> list = null;
                // A wire is handled as curves only when it is marked as a curve and has at least
                // three points. Otherwise its segments are pairs of consecutive link points, so
                // lineNo must be from 0 to Count − 2. For example, four link points give segments
                // 0, 1 and 2.
                if (sourceEntity.IsCurve && (sourceEntity.Points.Count >= 3))
                {
                    List<Bezier> beziers = sourceEntity.GetBeziers(linkPoints);
                    List<PointArray> bezierPoints = new List<PointArray>();
                    foreach (Bezier source in beziers)
                    {
                        // Each Bezier is flattened into a four-point array in S, C1, C2, E order,
                        // because SymbolTrimToBezier works on point arrays.
                        PointArray array = new PointArray();
                        array.Add(source.S);
                        array.Add(source.C1);
                        array.Add(source.C2);
                        array.Add(source.E);
                        bezierPoints.Add(array);
                    }
                    beziers.Clear();
                    // Trimming may change the arrays. Afterwards, only arrays that are non-null
                    // and hold more than three points are turned back into Beziers from their
                    // first four points. Dropped entries shift later ones down, so lineNo indexes
                    // the surviving curves.
                    sourceEntity.SymbolTrimToBezier(drawingSurface, startPrimitives, endPrimitives, bezierPoints, null, null);
                    foreach (PointArray trimmed in bezierPoints)
                    {
                        if ((trimmed != null) && (trimmed.Count > 3))
                        {
                            Bezier bezier = default(Bezier);
                            bezier.S = trimmed[0];
                            bezier.C1 = trimmed[1];
                            bezier.C2 = trimmed[2];
                            bezier.E = trimmed[3];
                            beziers.Add(bezier);
                        }
                    }
                    // lineNo must index the trimmed curve list; otherwise list stays null.
                    if ((lineNo >= 0) && (lineNo < beziers.Count))
                    {
                        if (otherEntity.IsCurve && (otherEntity.Points.Count >= 3))
                        {
                            // The other wire's curves go through the same flatten, trim and
                            // rebuild steps, and otherLineNo is checked against the rebuilt list.
                            List<Bezier> otherBeziers = otherEntity.GetBeziers(otherLinkPoints);
                            List<PointArray> otherBezierPoints = new List<PointArray>();
                            foreach (Bezier otherSource in otherBeziers)
                            {
                                PointArray otherArray = new PointArray();
                                otherArray.Add(otherSource.S);
                                otherArray.Add(otherSource.C1);
                                otherArray.Add(otherSource.C2);
                                otherArray.Add(otherSource.E);
                                otherBezierPoints.Add(otherArray);
                            }
                            otherBeziers.Clear();
                            otherEntity.SymbolTrimToBezier(drawingSurface, startPrimitives, endPrimitives, otherBezierPoints, null, null);
                            foreach (PointArray otherTrimmed in otherBezierPoints)
                            {
                                if ((otherTrimmed != null) && (otherTrimmed.Count > 3))
                                {
                                    Bezier otherBezier = default(Bezier);
                                    otherBezier.S = otherTrimmed[0];
                                    otherBezier.C1 = otherTrimmed[1];
                                    otherBezier.C2 = otherTrimmed[2];
                                    otherBezier.E = otherTrimmed[3];
                                    otherBeziers.Add(otherBezier);
                                }
                            }
                            if ((otherLineNo >= 0) && (otherLineNo < otherBeziers.Count))
                            {
                                Bezier otherLineBezier = otherBeziers[otherLineNo];
                                Bezier lineBezier = beziers[lineNo];
                                // When both wires are curved, the two selected Beziers are passed
                                // on together with the ref id and no replacement maps.
                                list = Create(drawingSurface, ref id, exchange, sourceEntity, lineNo, lineBezier, otherEntity, otherLineNo, otherLineBezier, null, null);
                            }
                        }
                        else if ((otherLineNo >= 0) && (otherLineNo < (otherLinkPoints.Count - 1)))
                        {
                            // A curved source with a straight other passes the source's selected
                            // Bezier and the other's whole link point array, where otherLineNo
                            // picks the segment.
                            Bezier lineBezier = beziers[lineNo];
                            list = Create(drawingSurface, ref id, exchange, sourceEntity, lineNo, lineBezier, otherEntity, otherLineNo, otherLinkPoints, null, null);
                        }
                    }
                }
                else if ((lineNo >= 0) && (lineNo < (linkPoints.Count - 1)))
                {
                    if (otherEntity.IsCurve && (otherEntity.Points.Count >= 3))
                    {
                        // A straight source with a curved other reduces the other wire to its
                        // trimmed curves exactly as above.
                        List<Bezier> otherBeziers = otherEntity.GetBeziers(otherLinkPoints);
                        List<PointArray> otherBezierPoints = new List<PointArray>();
                        foreach (Bezier otherSource in otherBeziers)
                        {
                            PointArray otherArray = new PointArray();
                            otherArray.Add(otherSource.S);
                            otherArray.Add(otherSource.C1);
                            otherArray.Add(otherSource.C2);
                            otherArray.Add(otherSource.E);
                            otherBezierPoints.Add(otherArray);
                        }
                        otherBeziers.Clear();
                        otherEntity.SymbolTrimToBezier(drawingSurface, startPrimitives, endPrimitives, otherBezierPoints, null, null);
                        foreach (PointArray otherTrimmed in otherBezierPoints)
                        {
                            if ((otherTrimmed != null) && (otherTrimmed.Count > 3))
                            {
                                Bezier otherBezier = default(Bezier);
                                otherBezier.S = otherTrimmed[0];
                                otherBezier.C1 = otherTrimmed[1];
                                otherBezier.C2 = otherTrimmed[2];
                                otherBezier.E = otherTrimmed[3];
                                otherBeziers.Add(otherBezier);
                            }
                        }
                        if ((otherLineNo >= 0) && (otherLineNo < otherBeziers.Count))
                        {
                            Bezier otherLineBezier = otherBeziers[otherLineNo];
                            // A straight source with a curved other uses the first overload in
                            // this file: the source's link points with lineNo, and the selected
                            // other Bezier.
                            list = Create(drawingSurface, ref id, exchange, sourceEntity, lineNo, linkPoints, otherEntity, otherLineNo, otherLineBezier, null, null);
                        }
                    }
                    else if ((otherLineNo >= 0) && (otherLineNo < (otherLinkPoints.Count - 1)))
                    {
                        // Both straight uses the second overload, with both link point arrays and
                        // both segment numbers.
                        list = Create(drawingSurface, ref id, exchange, sourceEntity, lineNo, linkPoints, otherEntity, otherLineNo, otherLinkPoints, null, null);
                    }
                }
                // This is null when no branch ran, for instance because a segment number was out
                // of range or trimming left too few curves. Otherwise it is the inner overload's
                // list, which may be empty.
                return list;
            }

            /// <summary>
            /// Returns the crossing mark closest to nearPoint in XY among all marks between the two
            /// segments, or null when there are none.
            /// </summary>
            public static HiddenLineMarkViewItem Create(IDrawingSurface drawingSurface, short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, Point nearPoint, ElectricWire otherEntity, int otherLineNo)
            {
                List<HiddenLineMarkViewItem> list = Create(drawingSurface, id, exchange, sourceEntity, lineNo, otherEntity, otherLineNo);
                if (list != null)
                {
                    HiddenLineMarkViewItem itemDefault = null;
                    double minDistance = 0.0;
                    foreach (HiddenLineMarkViewItem item in list)
                    {
                        Point point = item.point;
                        double distance = point.DistanceXY(nearPoint);
                        // The first item is always taken, because itemDefault starts as null.
                        // After that, only a strictly smaller distance replaces it, so ties keep
                        // the earlier item in sorted order. Distances 3.0, 1.5 and 1.5 select the
                        // second item.
                        if ((itemDefault == null) || (distance < minDistance))
                        {
                            minDistance = distance;
                            itemDefault = item;
                        }
                    }
                    return itemDefault;
                }
                // Returned when the list is null. An empty list also ends with null, because
                // itemDefault is never set.
                return null;
            }

            /// <summary>
            /// Returns the mark whose markIndexOfLine matches. Because the numbering is the sorted
            /// position from 0 to Count − 1, this is the item at that position, and null for any
            /// index outside that range.
            /// </summary>
            public static HiddenLineMarkViewItem Create(IDrawingSurface drawingSurface, short id, [MarshalAs(UnmanagedType.U1)] bool exchange, ElectricWire sourceEntity, int lineNo, int markIndexOfLine, ElectricWire otherEntity, int otherLineNo)
            {
                List<HiddenLineMarkViewItem> list = Create(drawingSurface, id, exchange, sourceEntity, lineNo, otherEntity, otherLineNo);
                if (list != null)
                {
                    foreach (HiddenLineMarkViewItem item in list)
                    {
                        if (item.markIndexOfLine == markIndexOfLine)
                        {
                            return item;
                        }
                    }
                }
                return null;
            }

            public short ID
            {
                get
                {
                    return this.id;
                }
            }

            public uint ViewportID
            {
                get
                {
                    return this.viewportID;
                }
            }

            public uint OtherEntityID
            {
                get
                {
                    // GC.KeepAlive keeps this item reachable until the other entity's ID has been
                    // read.
                    uint iD = this.otherEntity.ID;
                    GC.KeepAlive(this);
                    return iD;
                }
            }

            public Point Point
            {
                get
                {
                    return this.point;
                }
            }

            public Point Vector
            {
                get
                {
                    return this.vector;
                }
            }

            public Point Tangent
            {
                get
                {
                    return this.tangent;
                }
            }

            public double Distance
            {
                get
                {
                    return this.distance;
                }
            }

            public ElectricWireMark.Type MarkType
            {
                get
                {
                    return this.markType;
                }
            }

            public int LineNo
            {
                get
                {
                    return this.lineNo;
                }
            }

            public int MarkIndexOfLine
            {
                get
                {
                    return this.markIndexOfLine;
                }
            }

            public int OtherLineNo
            {
                get
                {
                    return this.otherLineNo;
                }
            }

            /// <summary>
            /// A parameter on the source's straight part when NextArc is false, and on the source's
            /// bend when it is true.
            /// </summary>
            public double PositionOfLine
            {
                get
                {
                    return this.positionOfLine;
                }
            }

            /// <summary>
            /// A parameter on the other wire's curve, bend or straight part, depending on which
            /// intersection produced the mark.
            /// </summary>
            public double PositionOfOtherLine
            {
                get
                {
                    return this.positionOfOtherLine;
                }
            }

            /// <summary>
            /// Set to true only by the branches that search the source's bend. ComparerViewItem
            /// uses it to order those marks after the others on the same line.
            /// </summary>
            public bool NextArc
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    return this.nextArc;
                }
            }
        }

        /// <summary>
        /// Orders marks for the Create overloads before they are numbered.
        /// </summary>
        private class ComparerViewItem : IComparer<HiddenLineMarkViewItem>
        {
            public virtual int Compare(HiddenLineMarkViewItem a, HiddenLineMarkViewItem b)
            {
                int comparison = CompareBase(a, b);
                GC.KeepAlive(this);
                return comparison;
            }

            /// <summary>
            /// Sorts by LineNo ascending, then marks with NextArc false before those with true,
            /// then by PositionOfLine ascending.
            /// </summary>
            public static int CompareBase(HiddenLineMarkViewItem a, HiddenLineMarkViewItem b)
            {
                if (a.LineNo != b.LineNo)
                {
                    return (a.LineNo - b.LineNo);
                }
                if (a.NextArc != b.NextArc)
                {
                    // When exactly one mark is on the bend, a is placed first (−1) if a is the one
                    // without NextArc, and last (1) otherwise.
                    int arcOrder = 1;
                    if (!a.NextArc)
                    {
                        arcOrder = -arcOrder;
                    }
                    return arcOrder;
                }
                if (a.PositionOfLine < b.PositionOfLine)
                {
                    return -1;
                }
                // Equal positions also return 1, so this comparison never returns 0, even when an
                // item is compared with itself.
                return 1;
            }
        }

        /// <summary>
        /// Has two named values. The divide types in the Create methods are held as plain ints and
        /// are tested only against zero.
        /// </summary>
        private enum DivideType
        {
            Straight,
            RightAngle
        }

        public enum SubscriptAngleMode
        {
            Parallel,
            Horizon,
            Vertical,
            /// <summary>向きの指定なし（設定が見つからないとき）</summary>
            None
        }
    }
}
