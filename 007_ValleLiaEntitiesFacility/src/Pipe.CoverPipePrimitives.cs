/*
 * Draws a pipe's insulation and fireproof covers, and also builds its overlap-cross marks, its
 * single-line vertical depiction and its single-neck primitives. For each cover, the public
 * GetPrimitivesCoverPipe centres the cover on its point, clips it to the pipe's two chained-item
 * points and draws the part that lies on the pipe. Whatever runs past an end is handed to the
 * private overload one neighbouring route entity at a time. The private overload gets the owed
 * length by ref, draws it on one neighbouring straight pipe or bend, and lowers it by what it
 * covered. The caller keeps walking the route until nothing is owed or the route ends. The
 * underLinedraw flag goes into the first neighbour call as isFirst and is then cleared, so only
 * that first neighbour shows the caps a fresh cover start would have.
 */
using System.Drawing;
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;

using System.Collections.Generic;

using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using System.Drawing;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Primitives.Circle;



namespace ValleLia.Entities.Facility
{
    using Primitives = global::ValleLia.Primitives.Primitives;

    /// <summary>
    /// 配管要素のクラス
    /// </summary>
    public partial class Pipe : FacilityEntity ,IModifyOnAxis,IRoute,IRotate, IReverse, IShowSectionMark,IDordeNoExport,IIFCExportInsulationThickness
    {
        #region メソッド


        /// <summary>
        /// 配管保温の取得
        /// </summary>
        /// <param name="nextEnt"></param>
        /// <param name="beforeEnt"></param>
        /// <param name="radius"></param>
        /// <param name="length"></param>
        /// <param name="isLast"></param>
        /// <param name="isFirst"></param>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        private PrimitiveList GetPrimitivesCoverPipe(FacilityEntity beforeEnt, FacilityEntity nextEnt, double radius, ref double length, bool isLast, bool isFirst, IDrawingSurface drawingSurface, bool clipCheck)
        {

            // Draws the share of an owed cover length that falls on nextEnt, which is joined to
            // beforeEnt; radius is the cover size. It returns null when either entity is missing,
            // when a straight neighbour is not a Pipe or lacks chained items, when a non-route
            // neighbour is not a PipeBend, and when clipping leaves nothing of the bend. length is
            // lowered by the part drawn, so the caller's walk stops once it reaches zero.
            if (nextEnt != null && beforeEnt != null)
            {
                // Route entities are treated as straight pipes running between chained items 1 and
                // 2. Every other entity is treated as a bend.
                if (nextEnt.IsRoute())
                {
                    Pipe nextPipe = nextEnt as Pipe;
                    if (nextPipe == null)
                    {
                        return null;
                    }
                    if (nextPipe.get_ChainedItem(1) == null)
                    {
                        return null;
                    }
                    if (nextPipe.get_ChainedItem(2) == null)
                    {
                        return null;
                    }
                    // portNo is the port of nextEnt that touches beforeEnt. It picks which end the
                    // cover enters from and which end caps get hidden.
                    int portNo = nextEnt.ContainerNode.GetPortNo(beforeEnt.ContainerNode);
                    Point point = nextPipe.get_ChainedItem(1).Point;
                    Point point2 = nextPipe.get_ChainedItem(2).Point;
                    // For single-line depiction the end points are moved to the single-line edges,
                    // so the neighbour's length is measured between the drawn edges.
                    if (nextPipe.canSingleDepiction(drawingSurface))
                    {
                        nextPipe.GetPolypipeSingleLineEdge(ref point, ref point2, drawingSurface);
                    }

                    // Gives the full drawable length of the neighbour, which is compared with the
                    // owed length below.
                    double coverLength = point.Distance(point2);
                    PrimitiveList primitiveList;

                    // The owed length matches the neighbour's length, so the whole neighbour is
                    // covered and nothing is left owed.
                    if (Calc.IsNearValue(coverLength, length))
                    {
                        length = 0.0;
                        if (isFirst)
                        {
                            // As the first neighbour, the cover is drawn from item 1 with neither
                            // cap hidden.
                            primitiveList = GetPrimitivesClipPipeOther(point, coverLength, radius, nextPipe.Vector, false, false, drawingSurface, clipCheck, nextPipe);
                        }
                        else
                        {
                            bool hideLower;
                            bool hideUpper;
                            // Otherwise the cap at the port joined to beforeEnt is hidden, so the
                            // cover runs on from the previous entity without a visible seam. Port
                            // 2 sets only the second flag, port 1 sets only the first, and any
                            // other port sets neither.
                            if (portNo == 2)
                            {
                                hideLower = true;
                                hideUpper = false;
                            }
                            else
                            {
                                hideLower = false;
                                hideUpper = portNo == 1;
                            }
                            primitiveList = GetPrimitivesClipPipeOther(nextPipe.get_ChainedItem(1).Point, coverLength, radius, nextPipe.Vector, hideUpper, hideLower, drawingSurface, clipCheck, nextPipe);
                        }
                    }
                    else
                    {               
                        // On any entity but the last one, an owed length longer than the neighbour
                        // covers the whole neighbour and carries the rest onward. For example,
                        // 1500 owed on a 1000-long pipe leaves length 500 for the next entity.
                        if (!isLast)
                        {
                            double remaining = length;
                            if (remaining > coverLength)
                            {
                                length = remaining - coverLength;
                                // As the first neighbour, the cap at the joined port stays visible
                                // and the far cap is hidden, because the cover goes on past it.
                                // Port 2 hides the first flag, port 1 hides the second, and any
                                // other port hides both. Later neighbours hide both caps.
                                if (isFirst)
                                {
                                    bool islowerHide;
                                    bool isuppperHide;
                                    if (portNo == 2)
                                    {
                                        islowerHide = false;
                                        isuppperHide = true;
                                    }
                                    else
                                    {
                                        islowerHide = true;
                                        isuppperHide = portNo != 1;
                                    }
                                    primitiveList = GetPrimitivesClipPipeOther(point, coverLength, radius, nextPipe.Vector, isuppperHide, islowerHide, drawingSurface, clipCheck, nextPipe);
                                }
                                else
                                {
                                    primitiveList = GetPrimitivesClipPipeOther(point, coverLength, radius, nextPipe.Vector, true, true, drawingSurface, clipCheck, nextPipe);
                                }
                                // These hide-mesh flags are set on every cover primitive, the same
                                // way as on the other return paths.
                                if (primitiveList != null)
                                {
                                    foreach (Primitive primitive in primitiveList)
                                    {
                                        primitive.HL_NoneHideMeshInEntity = true;
                                        primitive.HL_NoneCrossLineMeshInEntity = true;
                                        primitive.HL_NoneHideMesh = true;
                                    }
                                }
                                GC.KeepAlive(this);
                                return primitiveList;
                            }
                        }
                        // The cover ends on this neighbour: only the owed length is drawn,
                        // starting at the joined end. For example, 300 owed on a 1000-long pipe
                        // draws 300 and sets length to 0. On the last route entity the whole owed
                        // length is drawn, even when it is longer than the neighbour.
                        coverLength = length;
                        length = 0.0;
                        // Port 1 means the cover starts at item 1 and runs along Vector. Any other
                        // port starts it at item 2 and runs it along -Vector. Either way the
                        // joined cap is hidden unless isFirst, and the far cap is shown.
                        if (portNo == 1)
                        {
                            bool hideStartCap = !isFirst;
                            primitiveList = GetPrimitivesClipPipeOther(point, coverLength, radius, nextPipe.Vector, hideStartCap, false, drawingSurface, clipCheck, nextPipe);
                        }
                        else
                        {
                            bool hideEndCap = !isFirst;
                            primitiveList = GetPrimitivesClipPipeOther(point2, coverLength, radius, -nextPipe.Vector, hideEndCap, false, drawingSurface, clipCheck, nextPipe);
                        }
                    }
                    if (primitiveList != null)
                    {
                        foreach (Primitive primitive in primitiveList)
                        {
                            primitive.HL_NoneHideMeshInEntity = true;
                            primitive.HL_NoneCrossLineMeshInEntity = true;
                            primitive.HL_NoneHideMesh = true;
                        }
                    }
                    GC.KeepAlive(this);
                    return primitiveList;
                }
                else
                {
                    // The bend branch draws the cover as a CylinderBend that follows the bend's
                    // arc. It is built once for each piece of uncut line.
                    PipeBend nextBend = nextEnt as PipeBend;
                    if (nextBend==null)
                    {
                        return null;
                    }
                    bool underLinedraw = false;
                    bool clipCheckIsAllPass = false;
                    Point pt2= nextBend.BasePoint;
                    Point pt1 = nextBend.BasePoint;
                    // The line has zero length and sits at the bend's base point, so GetClipLine
                    // only reports whether that point survives clipping. An empty result means the
                    // bend is clipped away and nothing is drawn.
                    Line line = new Line(pt1, pt2);

                    var uncutLines = GetClipLine(drawingSurface, clipCheck, line, ref underLinedraw, ref clipCheckIsAllPass);
                    if (uncutLines.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    PrimitiveList innerPipe = new PrimitiveList();
                    for (int index = 0; index < uncutLines.Count; index++)
                    {
                        var tempLine = uncutLines[index];

                        // port is the bend's port joined to beforeEnt, the same as portNo in the
                        // straight branch.
                        var port= nextEnt.ContainerNode.GetPortNo(beforeEnt.ContainerNode);

                        Arc bendArc = nextBend.BendArc;
                        double arcLength = bendArc.Length();
                        var cylinderBend = new CylinderBend();
                        // The cylinder starts at the arc's start point S, with its section set by
                        // the bend's Vector and negated YVector and its size set by radius.
                        cylinderBend.ShapeOfLower.Normal = nextBend.Vector;
                        cylinderBend.ShapeOfLower.Vector = -nextBend.YVector;
                        cylinderBend.ShapeOfLower.Radius = radius;
                        cylinderBend.ShapeOfLower.Center = bendArc.S;


                        // In single-line depiction the arc is rebuilt from the single length of
                        // port 1. The cylinder then takes that arc's radius, sweep and start point
                        // in place of the full bend arc's.
                        if (nextBend.canSingleDepiction(drawingSurface))
                        {
                            double vl = nextBend.GetSingleLength((short)1, drawingSurface);
                            Arc sarc= Arc.GetArc(bendArc, vl);
                            cylinderBend.Deflection = sarc.Radius;
                            cylinderBend.Theta = sarc.SweepAngle;
                            cylinderBend.ShapeOfLower.Center = sarc.S;

                        }
                        else
                        {
                            cylinderBend.Theta = bendArc.SweepAngle;
                            cylinderBend.Deflection = bendArc.Radius;
                        }


                        // On the last route entity the cap at the joined port is hidden (port 1
                        // hides the lower shape, port 2 the upper one). Whatever is owed beyond
                        // the arc is added as a straight run on the far side. For example, 500
                        // owed on a 300-long arc adds 200. length is not changed here.
                        if (isLast)
                        {
                            cylinderBend.HideShapeOfLower = port == 1;
                            cylinderBend.HideShapeOfUpper = port == 2;
                            if (port == 1)
                            {
                                cylinderBend.StraightOfUpper += length - arcLength;
                            }
                            else
                            {
                                cylinderBend.StraightOfLower += length - arcLength;
                            }
                            }
                        else
                        {
                            // Note that the whole arc is drawn even when less than the arc length
                            // was owed. A short remainder ends the cover on this bend and sets
                            // length to 0. The first neighbour then shows both caps, and later
                            // neighbours hide the joined one.
                            double remainingOnBend = length;
                            if (remainingOnBend < arcLength)
                            {
                                length = 0.0;
                                if (isFirst)
                                {
                                    cylinderBend.HideShapeOfLower = false;
                                    cylinderBend.HideShapeOfUpper = false;
                                }
                                else
                                {
                                    cylinderBend.HideShapeOfLower = (port == 1);
                                    cylinderBend.HideShapeOfUpper = (port == 2);
                                }
                            }
                            else
                            {
                                // The cover passes through the bend, so the arc length is taken
                                // from what is owed. For example, 800 owed on a 300-long arc
                                // leaves 500. As the first neighbour only the joined cap is shown,
                                // otherwise both caps are hidden.
                                length = remainingOnBend - arcLength;
                                if (isFirst)
                                {
                                    cylinderBend.HideShapeOfLower = (port == 1 ? false : true);
                                    cylinderBend.HideShapeOfUpper = (port == 2 ? false : true);
                                }
                                else
                                {
                                    cylinderBend.HideShapeOfLower = true;
                                    cylinderBend.HideShapeOfUpper = true;
                                }
                            }
                        }
                        cylinderBend.HL_NoneHideMeshInEntity = true;
                        cylinderBend.HL_NoneCrossLineMeshInEntity = true;
                        cylinderBend.HL_NoneHideMesh = true;

                        // In zone check mode the bend is coloured by the check colour at the
                        // bend's base point.
                        if (CheckModeSetting.IsZoneCheckMode())
                        {
                            var pt = nextBend.BasePoint;
                            var color = GetDisplayCheckColor(pt);
                            cylinderBend.SetPenColor(color);
                            cylinderBend.SetCGColor(color);
                        }

                        if (nextBend.ContainsHideAreas(drawingSurface))
                        {
                            SetHideAreaMode(cylinderBend);
                        }
                        innerPipe.Add(cylinderBend);
                    }
                    GC.KeepAlive(this);
                    return innerPipe;
                }
                
            }
            return null;
        }

        /// <summary>
        /// Builds primitives for one cover (coverNo) or for all covers (coverNo negative), keyed by
        /// cover type, cover index and, for spill-over parts, the route index and part index. It
        /// returns an empty set when there is no matching cover or when either chained item is
        /// missing.
        /// </summary>
        public Primitives GetPrimitivesCoverPipe(IDrawingSurface drawingSurface, int coverNo, bool clipCheck)
        {
            Primitives primitives = new Primitives();
            // A coverNo at or beyond the list's size gives an empty result here. A negative
            // coverNo passes this check and later selects every cover.
            if (CoverList == null || CoverList.Count == 0 || coverNo >= CoverList.Count)
            {
                GC.KeepAlive(this);
                return primitives;
            }


            // `routeIndex` is this pipe's index in the route of IDs. The neighbour at `routeIndex - 1` or `routeIndex +
            // 1` is where a cover spills over past an end.
            List<uint> bendRouteIDs = GetBendRouteIDs();
            int routeIndex= bendRouteIDs.IndexOf(ID);
            bool containsredirect = false;
            // Only the neighbour after this pipe is checked here. The previous one is checked in
            // the block below.
            if (routeIndex < bendRouteIDs.Count - 1)
            {
                FacilityEntity facilityEntity = FindEntity(bendRouteIDs[routeIndex + 1]) as FacilityEntity;
                // If the next route entity sits at chained item 1, or the previous one at chained
                // item 2, the list runs against this pipe's direction. Reversing it puts `routeIndex - 1`
                // on the item 1 side, which the spill-over code below relies on.
                if (facilityEntity != null && get_ChainedItem(1) != null && get_ChainedItem(1).Point.IsNear(facilityEntity.BasePoint))
                {
                    containsredirect = true;
                }
            }
            if (routeIndex > 0)
            {
                FacilityEntity facilityEntity = FindEntity(bendRouteIDs[routeIndex - 1]) as FacilityEntity;
                if (facilityEntity != null && get_ChainedItem(2) != null && get_ChainedItem(2).Point.IsNear(facilityEntity.BasePoint))
                {
                    containsredirect = true;
                }
            }
            // After a reversal routeIndex is looked up again, because this pipe's position in the
            // list has changed.
            if (containsredirect)
            {
                bendRouteIDs.Reverse();
                routeIndex = bendRouteIDs.IndexOf(ID);
            }
            Point point = default(Point);
            Point point2 = default(Point);
            if (get_ChainedItem(1) == null)
            {
                return primitives;
            }

            point = get_ChainedItem(1).Point;
            if (get_ChainedItem(2) == null)
            {
                return primitives;
            }

            point2 = get_ChainedItem(2).Point;
            // Single-line depiction moves both end points to the drawn edges, so clipping and the
            // spill-over tests use the drawn extent.
            if (canSingleDepiction(drawingSurface))
            {
                GetPolypipeSingleLineEdge(ref point, ref point2, drawingSurface);
            }


            double drawOutSize = GetDrawOutSize();

            // For example, coverNo -1 keeps i = 0 and coverEnd = Count, so every cover is
            // processed. coverNo 2 processes only cover 2.
            int i = 0;
            int coverEnd = CoverList.Count;
            if (coverNo >= 0 && coverNo < CoverList.Count)
            {
                i = coverNo;
                coverEnd = coverNo + 1;
            }
            int j = i;
            if (i < coverEnd)
            {
                for (; j < coverEnd; j++)
                {
                    Point point3 = CoverList[j].Point;

                    // A ceiling cap is drawn only if its cover point survives clipping. Each
                    // primitive is keyed "CeilingCap{j}.{k}" so that keys stay unique across caps.
                    if (CoverList[j].type == CoverArea.CoverAreaType.CeilingCap)
                    {
                        Line limitLine = new Line(point3, point3);
                        bool underLine = false, clipCheckIsAllPass = false;
                        var results = GetClipLine(drawingSurface, clipCheck,
                             limitLine, ref underLine, ref clipCheckIsAllPass);
                        if (results.Count == 0)
                        {
                            continue;
                        }

                        Primitives cylinderPrimitives = GetPrimitivesCeilingCap(limitLine, point3, drawingSurface, results);
                        if (cylinderPrimitives == null)
                        {
                            continue;
                        }

                        Color color = default(Color);
                        if (CheckModeSetting.IsZoneCheckMode())
                        {
                            color = GetDisplayCheckColor(point3);
                        }

                        int keyIndex = 0;
                        foreach (var cyl in cylinderPrimitives.Values)
                        {

                            // The zone check colour is applied in check mode, otherwise the pen
                            // colour is set to 0.
                            if (CheckModeSetting.IsZoneCheckMode())
                            {
                                cyl.SetPenColor(color);
                            }
                            else
                            {
                                cyl.SetPenColor(0);
                            }
                            primitives.Add("CeilingCap" + j + "." + keyIndex, cyl);
                            keyIndex++;
                        }

                    }
                    else if (CoverList[j].type == CoverArea.CoverAreaType.UBpenet)
                    {
                        // A UBpenet cover is also gated on its point surviving clipping. It gets
                        // the pipe ends and the route so GetPrimitivesUBpenet can build the
                        // penetration as one primitive.
                        bool underLine = false, clipCheckIsAllPass = false;
                        Line line = new Line(point3, point3);

                        var results = GetClipLine(drawingSurface, clipCheck,
                             line, ref underLine, ref clipCheckIsAllPass);
                        if (results.Count == 0)
                        {
                            continue;
                        }

                        Primitive primitive = GetPrimitivesUBpenet(point, point2, point3, drawingSurface, results, bendRouteIDs, routeIndex);

                        primitives.Add("UBpenet" + j, primitive);
                    }
                    else
                    {
                        // Covers shorter than 0.001 are skipped.
                        if (CoverList[j].Length < 0.001)
                        {
                            continue;
                        }
                        double bendShift = 0.0;
                        // `bendShift` shifts a cover whose centre lies in a neighbouring bend, by the
                        // part of the bend length not taken up by the straight distance.
                        if (IsBendCover(point3, point, point2) != 0)
                        {
                            Point p2 = point3 - point;
                            // A positive component of the cover point along Vector, measured from
                            // item 1, picks the next route entity. Otherwise the previous one is
                            // used. Each side is skipped when the route has no entity there. For
                            // example, a straight distance of 150 to the point with a bend length
                            // of 120 gives bendShift 30 on the next side. Both cover ends then
                            // move back by 30.
                            if (Vector.ComponentsOfVector(p2) > 0.0)
                            {
                                if (routeIndex < bendRouteIDs.Count - 1)
                                {
                                    bendShift = GetBendLength(point2, point3, bendRouteIDs[routeIndex + 1]);
                                    bendShift = point2.Distance(point3) - bendShift;
                                }
                            }
                            else if (routeIndex > 0)
                            {
                                bendShift = GetBendLength(point, point3, bendRouteIDs[routeIndex - 1]);
                                bendShift = bendShift - point.Distance(point3);
                            }
                        }

                        bool spillsStart = false;
                        bool spillsEnd = false;

                        // The cover is centred on its point with half its length to each side,
                        // moved by `bendShift`. For example, Length 400 with `bendShift` 0 gives ends 200
                        // before and 200 after the point along `Vector`.
                        double drawLength = CoverList[j].Length * 0.5;
                        Point pt1 = point3 - Vector * (drawLength + bendShift);
                        Point pt2 = point3 + Vector * (drawLength - bendShift);
                        Point point4 = pt1;
                        Point point5 = pt2;
                        bool underLinedraw = false;

                        // These values record whether each cover end lies in a neighbouring bend,
                        // as IsBendCover reports. The tests below cut and mark the ends with them.
                        int isBend = IsBendCover(point4, point, point2);
                        int endBend = IsBendCover(pt2, point, point2);
                        // The start runs past chained item 1 and off the pipe, so it is cut back
                        // to the pipe end and `spillsStart` marks the remainder to be drawn on previous
                        // entities. The first entity of the route has no predecessor, so its start
                        // is not cut.
                        if (isBend != 0 && !Line.IsOnLine(point, point2, pt1) 
                            && (point4 - point).ComponentsOfVector(Vector) <= 0.0)
                        {                       
                            if (routeIndex != 0)
                            {
                                pt1 = point;
                            }
                            spillsStart = true;
                        }

                        // The end side mirrors the start. An end that runs past item 2 is cut back
                        // to item 2 and marked to spill onto later entities. On the last route
                        // entity the end is left uncut.
                        if (endBend != 0 && !Line.IsOnLine(point, point2, pt2) 
                            && (pt2 - point2).ComponentsOfVector(Vector) >= 0.0)
                        {                         
                            if (routeIndex != bendRouteIDs.Count - 1)
                            {
                                pt2 = point2;
                            }
                            spillsEnd = true;
                        }

                        // Both ends lie off the pipe and item 1 is not between them, so the whole
                        // cover sits on neighbours. Nothing is drawn on this pipe, and the cut end
                        // is set to item 1 so the owed length is measured from there. A start
                        // ahead of item 1 along Vector spills forward, otherwise the cover spills
                        // backward.
                        if (isBend != 0 && endBend != 0 && !Line.IsOnLine(point, point2, point4) 
                            && !Line.IsOnLine(point, point2, point5) 
                            && !Line.IsOnLine(point4, point5, point))
                        {
                            underLinedraw = true;                          
                            if ((pt1 - point).ComponentsOfVector(Vector) > 0.0)
                            {
                                pt1 = point;
                                spillsEnd = true;
                            }
                            else
                            {
                                pt2 = point;
                                spillsStart = true;
                            }
                        }

                        // Fireproof covers are drawn 1.5 times the normal size. For example, a
                        // draw-out size of 20 gives 30.
                        double coverSize = drawOutSize;
                        if (CoverList[j].type == CoverArea.CoverAreaType.Fireproof)
                        {
                            coverSize = drawOutSize * 1.5;
                        }
                        PrimitiveList primitiveList = null;

                        if (!underLinedraw)
                        {
                            bool hideEnd;
                            bool hideStart;
                            // An end cap is hidden where the cover goes on onto a neighbour. It is
                            // not hidden at the route's first or last entity, whose ends were not
                            // cut.
                            if (routeIndex != bendRouteIDs.Count - 1 && spillsEnd)
                            {
                                hideEnd = true;
                            }
                            else
                            {
                                hideEnd = false;
                            }
                            if (routeIndex != 0 && spillsStart)
                            {
                                hideStart = true;
                            }
                            else
                            {
                                hideStart = false;
                            }

                            // The drawn length is the distance between the two possibly cut ends,
                            // starting at pt1 along Vector.
                            primitiveList = GetPrimitivesClipPipe(pt1, pt1.Distance(pt2), coverSize, Vector,
                                hideStart, hideEnd, drawingSurface, clipCheck);
                        }

                        if (primitiveList != null)
                        {
                            for (int k = 0; k < primitiveList.Count; k++)
                            {
                                Primitive primitive = primitiveList[k];
                                primitive.HL_NoneHideMeshInEntity = true;
                                primitive.HL_NoneCrossLineMeshInEntity = true;
                                primitive.HL_NoneHideMesh = true;

                                if (CoverList[j].type == CoverArea.CoverAreaType.Fireproof)
                                {
                                    primitives.Add("fireproof" + j + "." + k, primitive);
                                }
                                else
                                {
                                    primitives.Add("cover" + j + "." + k, primitive);
                                }
                            }
                        }

                        // The cover walks backwards through the route. Each call draws on one
                        // entity and lowers owedBefore by ref, until it reaches zero or index 0 is
                        // passed. facilityEntity follows the last entity drawn, so the next call
                        // can find the port joining the two.
                        if (spillsStart)
                        {
                            FacilityEntity facilityEntity = this;
                            // The length still owed before the start is half the cover length plus
                            // the signed offset of the cut start, plus `bendShift`. For example, Length
                            // 400 with the start cut 100 short of the centre (offset -100) leaves
                            // 200 - 100 = 100.
                            double owedBefore = CoverList[j].Length * 0.5 + (pt1 - point3).ComponentsOfVector(Vector) + bendShift;
                            int prevIndex = routeIndex - 1;
                            if (prevIndex >= 0)
                            {
                                while (owedBefore > 0.0)
                                {
                                    FacilityEntity facilityEntity2 = FindEntity(bendRouteIDs[prevIndex]) as FacilityEntity;
                                    // A missing entity is skipped: the index still moves on, but
                                    // facilityEntity keeps pointing at the last entity found.
                                    if (facilityEntity2 != null && true)
                                    {
                                        bool atRouteStart;
                                        // The route's first entity is passed as isLast, so the
                                        // straight branch draws all that is still owed there.
                                        if (prevIndex == 0)
                                        {
                                            atRouteStart = true;
                                        }
                                        else
                                        {
                                            atRouteStart = false;
                                        }
                                        PrimitiveList primitiveList2 = GetPrimitivesCoverPipe(facilityEntity, facilityEntity2, coverSize, ref owedBefore, atRouteStart, underLinedraw, drawingSurface, clipCheck);
                                        // Only the first neighbour call sees underLinedraw as
                                        // isFirst. Later calls treat the cover as passing through.
                                        underLinedraw = false;
                                        if (primitiveList2 != null)
                                        {
                                            for (int l = 0; l < primitiveList2.Count; l++)
                                            {
                                                if (CoverList[j].type == CoverArea.CoverAreaType.Fireproof)
                                                {
                                                    // The route index is part of the key, so parts from
                                                    // different entities of the same cover do not
                                                    // collide.
                                                    primitives.Add("fireproofS" + j + "." + prevIndex + "." + l, primitiveList2[l]);
                                                    continue;
                                                   
                                                }
                                                {
                                                    primitives.Add("coverS" + j + "." + prevIndex + "." + l, primitiveList2[l]);
                                                    continue;
                                                }

                                            }
                                        }
                                        facilityEntity = facilityEntity2;
                                    }
                                    prevIndex--;
                                    if (prevIndex < 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The forward walk mirrors the backward one, lowering owedAfter entity by
                        // entity until it reaches zero or the route ends.
                        if (spillsEnd)
                        {
                            FacilityEntity facilityEntity3 = this;
                            // This mirrors the start side. The length owed past the end is half
                            // the cover length minus the end's offset minus `bendShift`.
                            double owedAfter = CoverList[j].Length * 0.5 - (pt2 - point3).ComponentsOfVector(Vector) - bendShift;
                            int nextIndex = routeIndex + 1;
                            if (nextIndex < bendRouteIDs.Count)
                            {
                                while (owedAfter > 0.0)
                                {
                                    FacilityEntity facilityEntity4 = FindEntity(bendRouteIDs[nextIndex]) as FacilityEntity;
                                    if (facilityEntity4 != null && true)
                                    {
                                        bool atRouteEnd;
                                        // The route's last entity is passed as isLast, so any
                                        // remainder is drawn there in full.
                                        if (nextIndex == bendRouteIDs.Count - 1)
                                        {
                                            atRouteEnd = true;
                                        }
                                        else
                                        {
                                            atRouteEnd = false;
                                        }
                                        PrimitiveList primitiveList3 = GetPrimitivesCoverPipe(facilityEntity3, facilityEntity4, coverSize, ref owedAfter, atRouteEnd, underLinedraw, drawingSurface, clipCheck);
                                        underLinedraw = false;
                                        if (primitiveList3 != null)
                                        {
                                            for (int m = 0; m < primitiveList3.Count; m++)
                                            {
                                                if (CoverList[j].type == CoverArea.CoverAreaType.Fireproof)
                                                {
                                                    primitives.Add("fireproofE" + j + "." + nextIndex + "." + m, primitiveList3[m]);
                                                    continue;
                                                }
                                                {
                                                    primitives.Add("coverE" + j + "." + nextIndex + "." + m, primitiveList3[m]);
                                                    continue;
                                                }
                                            }

                                        }
                                        facilityEntity3 = facilityEntity4;
                                    }
                                    nextIndex++;
                                    if (nextIndex >= bendRouteIDs.Count)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Draws a single cover with clip checking turned off.
        /// </summary>
        public Primitives GetPrimitivesCoverPipe(IDrawingSurface drawingSurface, int coverNo)
        {
            return GetPrimitivesCoverPipe(drawingSurface, coverNo, false);
        }
        /// <summary>
        /// Passing -1 as coverNo draws every cover.
        /// </summary>
        public Primitives GetPrimitivesCoverPipe(IDrawingSurface drawingSurface, bool clipCheck)
        {
            return GetPrimitivesCoverPipe(drawingSurface, -1, clipCheck);
        }


        /// <summary>
        /// Returns the overlap-cross marks for this pipe, or an empty set in plan mode, when the
        /// parts item is missing or empty, or when either chained item is missing.
        /// </summary>
        public Primitives GetPrimitivesOverLapCross(IDrawingSurface drawingSurface)
        {
            Primitives primitives = new Primitives();

            if (Application.PlanMode)
            {
                GC.KeepAlive(this);
                return primitives;
            }


            var partsItem = GetPartsItem();
            if (partsItem == null || (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas()))
            {
                GC.KeepAlive(this);
                return primitives;
            }

            ChainedItem ci1 = items[1];
            ChainedItem ci2 = items[2];

            if (ci1 == null || ci2 == null)
            {
                GC.KeepAlive(this);
                return primitives;
            }

            bool isRoute = IsInversionRoute(ci1, ci2);

            // A vertical neck gets marks only when IsInversionRoute holds and the pipe is not
            // weld-connected. Otherwise the rest of the tests are skipped.
            if (IsVerticalNeck(drawingSurface, ci1, ci2))
            {
                if (isRoute)
                {                  
                    bool isWeldConnect = IsWeldConnect();
                    if (!isWeldConnect)
                    {                     
                        primitives = GetOverLapCrossPrimitives( drawingSurface);
                    }                    
                }           
                return primitives;
            }

            // isX2Zero is true when the two chained points coincide, or when IsInversionRoute
            // holds and the two items have different ConnectEnd values. Either case blocks the
            // route-based and minimum-length marks below.
            bool isX2Zero = false;
            var l = ci1.Point - ci2.Point;



            if (!Calc.IsNearZero(l.Length()))
            {
                if (isRoute)
                {
                    if (ci1.ConnectEnd != ci2.ConnectEnd)
                    {
                        isX2Zero = true;
                    }
                }
            }
            else
            {
                isX2Zero = true;
            }

            if (isRoute && !isX2Zero)
            {
                if (!IsWeldConnect())
                {
                    primitives = GetOverLapCrossPrimitives( drawingSurface);
                    GC.KeepAlive(this);
                    return primitives;
                }
            }

            // For a pipe that is not a route, the inner-male cross depends on a drawing setting
            // that defaults to true when it is not set.
            if (IsDispCrossInnnerMale() && !isRoute && Application.PlanMode == false)
            {
                string key = "StaticSettings.Facility.CheckPlugCost";

                if (DrawingSettings.GetBoolean(key, true))
                {
                    primitives = GetOverLapCrossPrimitives( drawingSurface);
                    GC.KeepAlive(this);
                    return primitives;
                }
            }

            // Minimum-length circle or spiral ducts get marks only outside Zone draw mode and only
            // when the pipe is not a neck.
            if (!isX2Zero && drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Zone && !IsNeck())
            {
                if (IsMinimumLengthCircleDuct(ci1, ci2) || IsMinimumLengthSpiralDuct(ci1, ci2))
                {
                    primitives = GetOverLapCrossPrimitives( drawingSurface);
                }
            }

            return primitives;
        }

        /// <summary>
        /// 垂直配管要素を一線で表す表表示オブジェクトの取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="routenode"></param>
        /// <returns></returns>
        public Primitives GetPrimitivesSingleVertical(IDrawingSurface drawingSurface,
            ContainerNode routenode)
        {
            Primitives primitives;            

            var partsItem = GetPartsItem();
            if (partsItem == null || (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas()))
            {
                GC.KeepAlive(this);
                return GetQuestionPrimitives(drawingSurface);
            }
          

            ChainedItem ci1 = items[1];
            ChainedItem ci2 = items[2];
    
            if (ci1 == null || ci2 == null)
            {
                GC.KeepAlive(this);
                return GetQuestionPrimitives(drawingSurface);
            }
           
            Matrix matrix = drawingSurface.TransformReverseMatrix;
            // Transforming the Z vector by the reverse matrix gives the viewing direction in model
            // space. The pipe direction is tested against it below.
            Point transvectorPT = Point.ZVector * matrix;

            primitives = new Primitives();

            if ((drawingSurface.Type == DrawingSurfaceType.Print) && canSingleDepiction(drawingSurface) && !IsNeck())
            {
                // At a scale where marks are hidden, only a dummy point at the base point is
                // returned, in the check colour in zone check mode.
                if (IsHideMarkScale(drawingSurface, 1.0))
                {
                    var pt = BasePoint;
                    var p = GetDummyPointPrimitive(pt);
                    if (CheckModeSetting.IsZoneCheckMode())
                    {
                        var color=GetDisplayCheckColor(BasePoint);                       
                        p.SetPenColor(color);
                        p.SetCGColor(color);
                    }
                    primitives.Add("point", p);
                    GC.KeepAlive(this);
                    return primitives;
                }                                     

                bool paralel = false;

                // IsParallel reports whether ci2's direction lies along the view. The ref flag
                // paralel then picks which single-line edge (1 or 2) faces the viewer.
                bool isZero = ci2.Vector.IsParallel(transvectorPT, ref paralel);
                if (isZero)  //視線上に沿ってる配管要素
                {

                    Point point = BasePoint;
                    ChainedItem ci;
           
                    if (paralel)
                    {
                        ci = GetSingleEdgeChainedItem(1, drawingSurface, routenode);
                    }
                    else
                    {
                        ci = GetSingleEdgeChainedItem(2, drawingSurface, routenode);                       
                    }
                    if (ci != null)
                    {

                        Circle circle = new Circle();
                        circle.Shape.Center = ci.Point;
                        circle.Shape.Normal = ci.Vector;
                        circle.Shape.Vector = ci.Normal;

                        // The radius is half the single-line size divided by the surface's
                        // TransformScale. For example, size 2 at TransformScale 0.01 gives 1 /
                        // 0.01 = 100.
                        var ciW = GetVerticalPipeSingleSize( drawingSurface) * 0.5;
                        circle.Shape.Radius = ciW / drawingSurface.TransformScale;
                        point = ci.Point;
                        primitives.Add("Barb2_Pipe", circle);

                    }
                    else
                    {
                        // When no edge item is found, a dummy point at the base point stands in
                        // for the circle.
                        var pt = BasePoint;
                        string key = "point";
                        primitives.Add(key, GetDummyPointPrimitive(pt));
                    }

                    // A default Color is empty, so the colour is applied only when zone check mode
                    // set it. SetPrimitiveDisp runs on every primitive either way.
                    Color color = default(Color);
                    if (CheckModeSetting.IsZoneCheckMode())
                    {
                        color = GetDisplayCheckColor(point);
                    }

                    foreach (var key in primitives.Keys)
                    {
                        var p = primitives[key];
                        if (!color.IsEmpty)
                        {
                            p.SetPenColor(color);
                            p.SetCGColor(color);
                        }
                        SetPrimitiveDisp(drawingSurface, p);
                    }

                }
            }
            return primitives;
        }
        /// <summary>
        /// 単一ネックの表示オブジェクトを取得
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <param name="clipCheck"></param>
        /// <returns></returns>
        public Primitives GetPrimitivesSingleNeck(IDrawingSurface drawingSurface,bool clipCheck)
        {
            ContainerNode routenode = null;
            bool containsHideArea = false;
            return GetPrimitives(drawingSurface, ref routenode, clipCheck, ref containsHideArea, true);
        }
        #endregion
    }

    
}
