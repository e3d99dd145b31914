/*
 * Clips lines, arcs, bends (arcs with a depth band) and polyfaces against a set of boxes, where
 * lying inside any one box counts as inside, and tests other shapes for touching any box. SetBoxes
 * turns each box into an Item holding a transform into box-local coordinates, and every clip or
 * test first moves the geometry into that frame and compares it with the ranges 0..X, 0..Y and
 * 0..Z. The box-level methods gather the per-item answers and merge them: line pieces are ordered
 * and joined by distance from the line start, arc pieces come from testing the gaps between
 * crossing angles, and polyface pieces are combined with openings. Each clipped shape has three
 * levels of call: a list form with a cut flag, a single-result form that reports whether anything
 * changed, and a raw form that does the geometry. The result classes at the end carry the pieces
 * together with flags such as SW.
 */
namespace ValleLia.Drawing;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ValleLia.Math;
using Point = ValleLia.Math.Point;

/// <summary>
/// The list-form clips return either the input list itself or a new list that may share entries
/// with the input, so callers should not assume the returned entries are fresh objects.
/// </summary>
public class ViewportClipBox
{
    /// <summary>
    /// Distance tolerance of the face tests: a point up to 0.001 beyond a face still counts as
    /// inside, and a point within 0.001 of a face counts as outside only when that face is
    /// excluded. Item.SetBox also uses it to give a box thinner than this no depth at all.
    /// </summary>
    public const double Epsilon = 0.001;

    /// <summary>
    /// Smallest direction component for which a crossing with a face is computed; at or below it
    /// the division by that component is skipped, so a line running nearly parallel to a face is
    /// left uncut on that axis.
    /// </summary>
    public const double UVEpsilon = 0.000001;

    public bool IsCheckClipByBasePoint;

    /// <summary>
    /// Chooses how IntersectsForIfcFrame works: false uses the plain edge tests, true clips the
    /// shape and checks whether anything survives.
    /// </summary>
    public bool IsFrameCut;

    /// <summary>
    /// One Item per box from the last SetBoxes call. When empty, the list-form clips return their
    /// input as is, the raw ClipLine returns the whole line, the raw arc, bend and polyface clips
    /// return nothing, and every Intersects returns false.
    /// </summary>
    private List<Item> items;

    public ViewportClipBox()
    {
        this.items = new List<Item>();
    }

    /// <summary>
    /// Replaces all items with one per box, in the given order; the same excludeTop and
    /// excludeBottom apply to every box. These flags make points lying on a box's highest-facing or
    /// lowest-facing plane count as outside, as decided in the Item face tests.
    /// </summary>
    public void SetBoxes(List<Box> boxes, [MarshalAs(UnmanagedType.U1)] bool excludeTop, [MarshalAs(UnmanagedType.U1)] bool excludeBottom)
    {
        this.items.Clear();
        foreach (Box box in boxes)
        {
            Item item = new Item();
            item.SetBox(box);
            item.ExcludeTop = excludeTop;
            item.ExcludeBottom = excludeBottom;
            this.items.Add(item);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Clips each entry into a new list. With no items or an empty input, the input list itself is
    /// returned and clipped stays false. An entry left with no pieces is dropped and sets clipped.
    /// Otherwise cut chooses between keeping the pieces (clipped is set when any end moved) and
    /// keeping the untouched entry, so with cut false clipped reports only entries that vanished
    /// entirely.
    /// </summary>
    public ClipLineResultList ClipLine(ClipLineResultList clipLineResultList, [MarshalAs(UnmanagedType.U1)] bool cut, ref bool clipped)
    {
        bool itemClipped;
        clipped = false;
        if (this.items.Count != 0 && clipLineResultList.Count != 0)
        {
            ClipLineResultList results = new ClipLineResultList();
            foreach (ClipLineResult lineResult in clipLineResultList)
            {
                itemClipped = false;
                ClipLineResultList pieces = this.ClipLine(lineResult, ref itemClipped);
                if (pieces.Count <= 0)
                {
                    clipped = true;
                }
                else if (!cut)
                {
                    results.Add(lineResult);
                }
                else
                {
                    results.AddRange(pieces);
                    if (itemClipped)
                    {
                        clipped = true;
                    }
                }
            }

            GC.KeepAlive(this);
            return results;
        }
        else
        {
            GC.KeepAlive(this);
            return clipLineResultList;
        }
    }

    /// <summary>
    /// Clips one existing piece. clipped is set unless exactly one piece with SW 0 comes back, and
    /// an empty result also counts as clipped.
    /// </summary>
    public ClipLineResultList ClipLine(ClipLineResult clipLineResult, ref bool clipped)
    {
        clipped = false;
        ClipLineResultList results = this.ClipLine(clipLineResult.S, clipLineResult.E);
        if (results.Count != 1 || results[0].SW != 0)
        {
            clipped = true;
        }

        // Rebases the new pieces onto the original line. The input's SW bits are ORed in, so an
        // end moved by an earlier clip stays marked. The input's lenS is added to both lengths
        // because the raw clip measures from this piece's own start. Example: an input with lenS 5
        // that yields a piece with lenS 2 and lenE 3 gives 7 and 8.
        foreach (ClipLineResult result in results)
        {
            result.SW = result.SW | clipLineResult.SW;
            result.lenS = result.lenS + clipLineResult.lenS;
            result.lenE = result.lenE + clipLineResult.lenS;
        }

        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Returns the parts of the segment from startPoint to endPoint that lie inside any item,
    /// ordered by distance from startPoint, with lenS and lenE measured from it. With no items the
    /// whole segment comes back as one SW 0 piece. Pieces from different items are placed and
    /// joined as they arrive, so overlapping parts end up as one piece.
    /// </summary>
    public ClipLineResultList ClipLine(Point startPoint, Point endPoint)
    {
        ClipLineResultList results = new ClipLineResultList();

        if (this.items.Count <= 0)
        {
            ClipLineResult whole = new ClipLineResult();
            whole.SW = 0;
            whole.S = startPoint;
            whole.E = endPoint;
            whole.lenS = 0.0;
            whole.lenE = startPoint.Distance(endPoint);
            results.Add(whole);
            GC.KeepAlive(this);
            return results;
        }

        foreach (Item item in this.items)
        {
            var result = new ClipLineResult();
            result.S = startPoint;
            result.E = endPoint;
            // Item.ClipLine edits S and E in place, and its return value becomes SW; -1 marks a
            // miss.
            result.SW = item.ClipLine(ref result.S, ref result.E);
            result.lenS = startPoint.Distance(result.S);
            result.lenE = startPoint.Distance(result.E);

            // SW 0 means one item holds the whole segment, so nothing else can add to it and any
            // partial pieces gathered so far are discarded.
            if (result.SW == 0)
            {
                results.Clear();
                results.Add(result);
                return results;
            }

            // A negative SW means this item misses the segment and adds nothing.
            if (result.SW < 0)
            {
                continue;
            }

            if (results.Count == 0)
            {
                results.Add(result);
                continue;
            }

            int index = -1;
            // A SW 2 piece keeps the original start, so it belongs at index 0. When index 0
            // already holds one, only the longer one (larger lenE) is kept; a shorter newcomer is
            // dropped and index stays -1, so no join is attempted.
            if (result.SW == 2)
            {
                if (results[0].SW == 2)
                {
                    if (results[0].lenE < result.lenE)
                    {
                        results[0] = result;
                        index = 0;
                    }
                }
                else
                {
                    results.Insert(0, result);
                    index = 0;
                }
            }
            else if (result.SW == 1)
            {
                int last = results.Count - 1;
                if (results[last].SW == 1)
                {
                    if (results[last].lenS > result.lenS)
                    {
                        results[last] = result;
                        index = last;
                    }
                }
                else
                {
                    results.Add(result);
                    index = results.Count - 1;
                }
            }
            else
            {
                // SW 3 pieces, with both ends moved, are inserted in lenS order. The scan stops at
                // the first piece that starts later. A piece that starts no later and ends no
                // earlier already covers the new one, which is then dropped. Example: an existing
                // piece 2..6 covers a new 3..5, while a new 1..4 is inserted before it.
                bool covered = false;
                int position = 0;
                for (; position < results.Count; position++)
                {
                    if (result.lenS < results[position].lenS)
                    {
                        break;
                    }

                    if (result.lenE <= results[position].lenE)
                    {
                        covered = true;
                        break;
                    }
                }

                if (covered)
                {
                    continue;
                }

                results.Insert(position, result);
                index = position;
            }

            // After a placement the new piece is joined with the pieces it overlaps. True from
            // JointClipLineResult means a start-kept piece and an end-kept piece met and became
            // one SW 0 piece, so the loop stops there.
            if (index >= 0 && this.JointClipLineResult(results, index))
            {
                GC.KeepAlive(this);
                return results;
            }
        }

        return results;
    }

    /// <summary>
    /// Same pattern as the list form of ClipLine. With no items or an empty input, the input list
    /// is returned as is. Entries that vanish are dropped and set clipped, and cut chooses between
    /// the clipped arcs and the untouched entry.
    /// </summary>
    public ClipArcResultList ClipArc(ClipArcResultList clipArcResultList, [MarshalAs(UnmanagedType.U1)] bool cut, ref bool clipped)
    {
        bool itemClipped;
        clipped = false;
        if (this.items.Count != 0 && clipArcResultList.Count != 0)
        {
            ClipArcResultList results = new ClipArcResultList();
            foreach (ClipArcResult arcResult in clipArcResultList)
            {
                itemClipped = false;
                ClipArcResultList pieces = this.ClipArc(arcResult, ref itemClipped);
                if (pieces.Count <= 0)
                {
                    clipped = true;
                }
                else if (!cut)
                {
                    results.Add(arcResult);
                }
                else
                {
                    results.AddRange(pieces);
                    if (itemClipped)
                    {
                        clipped = true;
                    }
                }
            }

            GC.KeepAlive(this);
            return results;
        }
        else
        {
            GC.KeepAlive(this);
            return clipArcResultList;
        }
    }

    /// <summary>
    /// Clips one arc. clipped stays false only when a single arc comes back that Arc.IsNear judges
    /// equal to the input. Unlike the line form, nothing from the input result is carried into the
    /// pieces.
    /// </summary>
    public ClipArcResultList ClipArc(ClipArcResult clipArcResult, ref bool clipped)
    {
        clipped = false;
        ClipArcResultList results = this.ClipArc(clipArcResult.Arc);
        if (results.Count != 1 || !results[0].Arc.IsNear(clipArcResult.Arc))
        {
            clipped = true;
        }

        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Finds the parts of the arc inside any item. It splits the full circle at every angle where
    /// the arc meets an item face, plus the arc's own start and end angles, then tests the circle
    /// point at the middle of each gap. A gap counts when its middle angle is within the arc's
    /// range and that point lies inside some item, and neighbouring counted gaps are joined into
    /// one arc. With no items nothing can hit, so the result is empty.
    /// </summary>
    public ClipArcResultList ClipArc(Arc arc)
    {
        List<double> angles = new List<double>();
        foreach (Item item in this.items)
        {
            angles.AddRange(item.ClipArcAngles(arc));
        }

        // The arc's own ends are added so that no gap straddles them, which lets the middle angle
        // speak for the whole gap.
        angles.Add(Angle.Revise360(arc.StartAngle));
        angles.Add(Angle.Revise360(arc.SweepAngle + arc.StartAngle));
        angles.Sort();
        ClipArcResultList results = new ClipArcResultList();

        bool firstHit = false;
        bool previousHit = false;

        for (int i = 0; i < angles.Count; i++)
        {
            double startAngle = angles[i];
            // The last gap wraps from the largest angle round to the smallest plus 360, so the
            // gaps together cover one full turn. Example: sorted angles 0, 60 and 180 give the
            // gaps 0..60, 60..180 and 180..360, with middles 30, 120 and 270.
            double endAngle = i == angles.Count - 1 ? angles[0] + 360 : angles[i + 1];
            double midAngle = (endAngle + startAngle) * 0.5;
            bool hit = false;
            if (arc.IsInAngleRange(midAngle))
            {
                Point pointInCircumference = arc.GetPointInCircumference(midAngle);
                hit = this.Intersects(pointInCircumference);
            }

            if (hit)
            {
                double sweepAngle = endAngle - startAngle;
                // previousHit tells whether the gap just before was counted. If so, this gap
                // lengthens the last arc instead of starting a new one.
                if (previousHit && results.Count > 0)
                {
                    results[results.Count - 1].Arc.SweepAngle = results[results.Count - 1].Arc.SweepAngle + sweepAngle;
                }
                else
                {
                    var result = new ClipArcResult();
                    result.Arc = arc;
                    result.Arc.StartAngle = startAngle;
                    result.Arc.SweepAngle = sweepAngle;
                    results.Add(result);
                }
            }

            // firstHit records only whether the first gap was counted; the wrap-around join below
            // needs it.
            firstHit = i != 0 ? firstHit : hit;
            previousHit = hit;
        }

        // When both the first and the last gap were counted, they touch across the wrap. The first
        // arc's sweep is added to the last arc and the first arc is removed, leaving one arc that
        // runs past the wrap point.
        if (results.Count >= 2 && firstHit && previousHit)
        {
            double firstSweepAngle = results[0].Arc.SweepAngle;
            results[results.Count - 1].Arc.SweepAngle = results[results.Count - 1].Arc.SweepAngle + firstSweepAngle;
            results.RemoveAt(0);
        }

        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Same list pattern as the ClipLine and ClipArc list forms, applied to bend results.
    /// </summary>
    public ClipBendResultList ClipBend(ClipBendResultList clipBendResultList, [MarshalAs(UnmanagedType.U1)] bool cut, ref bool clipped)
    {
        bool itemClipped;
        clipped = false;
        if (this.items.Count != 0 && clipBendResultList.Count != 0)
        {
            ClipBendResultList results = new ClipBendResultList();
            foreach (ClipBendResult bendResult in clipBendResultList)
            {
                itemClipped = false;
                ClipBendResultList pieces = this.ClipBend(bendResult, ref itemClipped);
                if (pieces.Count <= 0)
                {
                    clipped = true;
                }
                else if (!cut)
                {
                    results.Add(bendResult);
                }
                else
                {
                    results.AddRange(pieces);
                    if (itemClipped)
                    {
                        clipped = true;
                    }
                }
            }

            GC.KeepAlive(this);
            return results;
        }
        else
        {
            GC.KeepAlive(this);
            return clipBendResultList;
        }
    }

    /// <summary>
    /// clipped stays false only for a single result whose arc is near the input arc and whose depth
    /// is near the input depth according to Calc.IsNearValue.
    /// </summary>
    public ClipBendResultList ClipBend(ClipBendResult clipBendResult, ref bool clipped)
    {
        clipped = false;
        ClipBendResultList results = this.ClipBend(clipBendResult.Arc, clipBendResult.Depth);
        if (results.Count != 1 || !results[0].Arc.IsNear(clipBendResult.Arc) || !Calc.IsNearValue(results[0].Depth, clipBendResult.Depth))
        {
            clipped = true;
        }

        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Clips a band: the arc swept along its own Normal from depth/2 below it to depth/2 above. The
    /// band is cut into four arc layers, and each layer is split by angle as in ClipArc. For each
    /// inside gap, the items touching that part of the layer give the lowest and highest Valvavan
    /// values of their corners against the layer plane, clamped to the band. Each surviving gap
    /// becomes an arc moved to the middle of its range, with Depth set to the range's width. Arcs
    /// from all layers are then merged where they overlap in angle.
    /// </summary>
    public ClipBendResultList ClipBend(Arc arcOfCenter, double depth)
    {
        double itemMaxValvavan = 0.0;
        double itemMinValvavan = 0.0;
        double quarterDepth = depth * 0.25;

        // Layer i sits at -depth/2 + depth/4 * i + depth/8 along Normal, which puts the four
        // layers at the middles of four equal slices of the band. Example: depth 8 puts them at
        // -3, -1, 1 and 3.
        Arc[] layers = new Arc[4];
        for (int i = 0; i < 4; i++)
        {
            layers[i] = arcOfCenter;
            layers[i].Center -= arcOfCenter.Normal * depth * 0.5;
            layers[i].Center += arcOfCenter.Normal * quarterDepth * (double)i;
            layers[i].Center += arcOfCenter.Normal * quarterDepth * 0.5;
        }

        int layerCount = layers.Length;
        double[] maxDots = new double[layerCount];
        double[] minDots = new double[layerCount];

        // maxDots and minDots hold the Valvavan values of the band's top and bottom centers
        // relative to each layer; item values are clamped to these limits below.
        Point topCenter = arcOfCenter.Center + arcOfCenter.Normal * depth * 0.5;
        Point bottomCenter = arcOfCenter.Center - arcOfCenter.Normal * depth * 0.5;

        for (int i = 0; i < layerCount; i++)
        {
            maxDots[i] = Point.Valvavan(topCenter - layers[i].Center, layers[i].Normal);
            minDots[i] = Point.Valvavan(bottomCenter - layers[i].Center, layers[i].Normal);
        }

        // Each layer gets its own sorted split angles, built the same way as in ClipArc.
        List<double>[] angleLists = new List<double>[layerCount];
        for (int i = 0; i < layerCount; i++)
        {
            angleLists[i] = new List<double>();
            foreach (Item item in this.items)
            {
                angleLists[i].AddRange(item.ClipArcAngles(layers[i]));
            }

            angleLists[i].Add(Angle.Revise360(layers[i].StartAngle));
            angleLists[i].Add(Angle.Revise360(layers[i].SweepAngle + layers[i].StartAngle));
            angleLists[i].Sort();
        }

        List<Arc>[] arcLists = new List<Arc>[layerCount];
        List<double>[] maxValvavanLists = new List<double>[layerCount];
        List<double>[] minValvavanLists = new List<double>[layerCount];

        bool firstHit = false;
        bool previousHit = false;

        for (int index = 0; index < layerCount; index++)
        {
            maxValvavanLists[index] = new List<double>();
            minValvavanLists[index] = new List<double>();
            arcLists[index] = new List<Arc>();
            Arc layer = layers[index];
            List<double> maxValvavanList = maxValvavanLists[index];
            List<double> minValvavanList = minValvavanLists[index];
            List<Arc> arcs = arcLists[index];
            List<double> angles = angleLists[index];

            for (int i = 0; i < angles.Count; i++)
            {
                double startAngle = angles[i];
                double endAngle = i == angles.Count - 1 ? angles[0] + 360 : angles[i + 1];
                double midAngle = (endAngle + startAngle) * 0.5;

                // The layer plane is the same for every gap of a layer and is the reference for
                // the Valvavan ranges.
                var plane = new Plane();
                plane.Normal = layer.Normal;
                plane.Point = layer.Center;

                bool hit = false;
                double maxValvavan = 0.0;
                double minValvavan = 0.0;
                // A gap is checked only when its middle angle lies within the layer's range and
                // items exist; otherwise it stays unhit.
                if (layer.IsInAngleRange(midAngle) && this.items.Count > 0)
                {
                    bool reachedMax = false;
                    bool reachedMin = false;

                    // The scan over items stops early once both limits have been reached, since no
                    // further item can widen the range past the band.
                    for (int j = 0; j < this.items.Count && (!reachedMax || !reachedMin); j++)
                    {
                        Item item = this.items[j];
                        Point pointInCircumference = layer.GetPointInCircumference(midAngle);
                        Point halfVector = layer.Normal * quarterDepth * 0.5;
                        // An item touches this part of the layer when it meets a short segment
                        // along Normal through the circumference point. The segment is a quarter
                        // of the depth long, one eighth on each side, so it spans this layer's
                        // slice. Example: depth 8 gives a segment from 1 below the layer to 1
                        // above it.
                        var line = new Line(pointInCircumference - halfVector, pointInCircumference + halfVector);
                        if (item.Intersects(line))
                        {
                            // The first touching item sets the range, and later items can only
                            // widen it. A value past the band limit is clamped to that limit and
                            // marks that side as reached.
                            if (item.GetMaxMinValvavan(plane, ref itemMaxValvavan, ref itemMinValvavan))
                            {
                                if (!hit || maxValvavan < itemMaxValvavan)
                                {
                                    maxValvavan = itemMaxValvavan;
                                    if (itemMaxValvavan >= maxDots[index])
                                    {
                                        maxValvavan = maxDots[index];
                                        reachedMax = true;
                                    }
                                }

                                if (!hit || minValvavan > itemMinValvavan)
                                {
                                    minValvavan = itemMinValvavan;
                                    if (itemMinValvavan <= minDots[index])
                                    {
                                        minValvavan = minDots[index];
                                        reachedMin = true;
                                    }
                                }
                            }
                            else
                            {
                                // A false result from Item.GetMaxMinValvavan (an item with Z 0 and
                                // a plane normal with a local Z part) gives no range, so the whole
                                // band height is used for this gap.
                                maxValvavan = maxDots[index];
                                minValvavan = minDots[index];
                                reachedMax = true;
                                reachedMin = true;
                            }

                            hit = true;
                        }
                    }

                    if (hit)
                    {
                        // A hit gap that follows a hit gap extends the last arc and widens its
                        // stored range. A hit gap after a miss starts a new arc with its own
                        // range. The two range lists stay index-aligned with arcs.
                        double sweepAngle = endAngle - startAngle;
                        if (previousHit && arcs.Count > 0)
                        {
                            Arc lastArc = arcs[arcs.Count - 1];
                            lastArc.SweepAngle = lastArc.SweepAngle + sweepAngle;
                            arcs[arcs.Count - 1] = lastArc;
                            if (maxValvavan > maxValvavanList[maxValvavanList.Count - 1])
                            {
                                maxValvavanList[maxValvavanList.Count - 1] = maxValvavan;
                            }

                            if (minValvavan < minValvavanList[minValvavanList.Count - 1])
                            {
                                minValvavanList[minValvavanList.Count - 1] = minValvavan;
                            }
                        }
                        else
                        {
                            Arc piece = layer;
                            piece.StartAngle = startAngle;
                            piece.SweepAngle = sweepAngle;
                            arcs.Add(piece);
                            maxValvavanList.Add(maxValvavan);
                            minValvavanList.Add(minValvavan);
                        }
                    }
                }

                firstHit = i != 0 ? firstHit : hit;
                previousHit = hit;
            }

            // As in ClipArc, hits at both the first and the last gap are joined across the wrap.
            // The first arc's sweep and range fold into the last entry, and the first entries of
            // all three lists are removed together so the lists stay aligned.
            if (arcLists[index].Count >= 2 && firstHit && previousHit)
            {
                Arc lastArc = arcs[arcs.Count - 1];
                lastArc.SweepAngle = arcs[0].SweepAngle + lastArc.SweepAngle;
                arcs[arcs.Count - 1] = lastArc;
                arcs.RemoveAt(0);
                if (maxValvavanList[0] > maxValvavanList[maxValvavanList.Count - 1])
                {
                    maxValvavanList[maxValvavanList.Count - 1] = maxValvavanList[0];
                }

                if (minValvavanList[0] < minValvavanList[minValvavanList.Count - 1])
                {
                    minValvavanList[minValvavanList.Count - 1] = minValvavanList[0];
                }

                maxValvavanList.RemoveAt(0);
                minValvavanList.RemoveAt(0);
            }
        }

        // Results are listed layer by layer, and within a layer in gap order.
        ClipBendResultList results = new ClipBendResultList();
        for (int index = 0; index < layerCount; index++)
        {
            for (int i = 0; i < arcLists[index].Count; i++)
            {
                Arc arc = arcLists[index][i];
                double maxValvavan = maxValvavanLists[index][i];
                double minValvavan = minValvavanLists[index][i];
                // The arc moves along its Normal to the middle of its range, and Depth becomes the
                // range's width. Example: a range of -1..3 moves the arc by 1 and gives Depth 4.
                arc.Move(arc.Normal * (minValvavan + maxValvavan) * 0.5);
                var result = new ClipBendResult();
                result.Arc = arc;
                result.Depth = System.Math.Abs(maxValvavan - minValvavan);
                results.Add(result);
            }
        }

        // In the frame from Matrix.ToPlane, the merge below compares arcs by angle and measures
        // their heights through Center.Z.
        Matrix toPlane = Matrix.ToPlane(arcOfCenter.Normal, arcOfCenter.Vector);
        for (int i = 0; i < results.Count; i++)
        {
            results[i].Arc *= toPlane;
        }

        // Merges overlapping arcs until no pair overlaps. If a later arc starts inside the current
        // one, or both start at the same XY point, the current arc is stretched to the later arc's
        // end when that end lies beyond. If only the later arc's end is inside, the current start
        // is pulled back to the later arc's start. If the later arc instead holds the current
        // start, the later arc is kept. With no overlap the pair is left alone.
        int current = 0;
        while (current < results.Count)
        {
            Arc arc = results[current].Arc;
            bool merged = false;
            for (int other = current + 1; other < results.Count; other++)
            {
                Arc otherArc = results[other].Arc;
                bool keepOther = false;
                if (arc.IsInAngleRange(otherArc.StartAngle) || arc.S.IsNearXY(otherArc.S))
                {
                    if (!arc.IsInAngleRange(otherArc.SweepAngle + otherArc.StartAngle) && !arc.E.IsNearXY(otherArc.E))
                    {
                        arc.SweepAngle = otherArc.SweepAngle + otherArc.StartAngle - arc.StartAngle;
                        results[current].Arc = arc;
                    }
                }
                else if (arc.IsInAngleRange(otherArc.SweepAngle + otherArc.StartAngle) || arc.E.IsNearXY(otherArc.E))
                {
                    double startAngle = otherArc.StartAngle;
                    arc.SweepAngle = arc.SweepAngle + arc.StartAngle - startAngle;
                    arc.StartAngle = startAngle;
                    results[current].Arc = arc;
                }
                else if (otherArc.IsInAngleRange(arc.StartAngle))
                {
                    keepOther = true;
                }
                else
                {
                    continue;
                }

                // The kept arc gets the combined height. top is the higher of the two upper edges
                // and bottom the lower of the two lower edges; the center goes midway and Depth
                // becomes their distance. Example: centers at 1 and 3, each with Depth 2, give
                // 0..4, center 2 and Depth 4.
                double top = System.Math.Max(arc.Center.Z + results[current].Depth * 0.5, otherArc.Center.Z + results[other].Depth * 0.5);
                double bottom = System.Math.Min(arc.Center.Z - results[current].Depth * 0.5, otherArc.Center.Z - results[other].Depth * 0.5);
                if (keepOther)
                {
                    otherArc.Center.Z = (bottom + top) * 0.5;
                    results[other].Arc = otherArc;
                    results[other].Depth = System.Math.Abs(top - bottom);
                    results.RemoveAt(current);
                }
                else
                {
                    arc.Center.Z = (bottom + top) * 0.5;
                    results[current].Arc = arc;
                    results[current].Depth = System.Math.Abs(top - bottom);
                    results.RemoveAt(other);
                }

                // After a merge the scan restarts from the same current index, because the list
                // changed and the grown arc may now overlap arcs it missed before. current
                // advances only when no partner was found.
                merged = true;
                break;
            }

            if (!merged)
            {
                current++;
            }
        }

        // Results go back to the original frame with the matching Matrix.FromPlane.
        Matrix fromPlane = Matrix.FromPlane(arcOfCenter.Normal, arcOfCenter.Vector);
        for (int i = 0; i < results.Count; i++)
        {
            results[i].Arc *= fromPlane;
        }

        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Same list pattern as the other list clips, for polyface results.
    /// </summary>
    public ClipPolyfaceResultList ClipPolyface(ClipPolyfaceResultList clipPolyfaceResultList, [MarshalAs(UnmanagedType.U1)] bool cut, ref bool clipped)
    {
        bool itemClipped;
        clipped = false;
        if (this.items.Count != 0 && clipPolyfaceResultList.Count != 0)
        {
            ClipPolyfaceResultList results = new ClipPolyfaceResultList();
            foreach (ClipPolyfaceResult polyfaceResult in clipPolyfaceResultList)
            {
                itemClipped = false;
                ClipPolyfaceResultList pieces = this.ClipPolyface(polyfaceResult, ref itemClipped);
                if (pieces.Count <= 0)
                {
                    clipped = true;
                }
                else if (!cut)
                {
                    results.Add(polyfaceResult);
                }
                else
                {
                    results.AddRange(pieces);
                    if (itemClipped)
                    {
                        clipped = true;
                    }
                }
            }
            GC.KeepAlive(this);
            return results;
        }
        else
        {
            GC.KeepAlive(this);
            return clipPolyfaceResultList;
        }
    }

    /// <summary>
    /// Clips one polyface result. When the input had openings, they are added to each piece's own
    /// Openings, so holes from an earlier pass are carried forward. The inner call sets clipped.
    /// </summary>
    public ClipPolyfaceResultList ClipPolyface(ClipPolyfaceResult clipPolyfaceResult, ref bool clipped)
    {
        Point2DArrayArray openings;
        ClipPolyfaceResultList results = this.ClipPolyface(clipPolyfaceResult.Polyface, ref clipped);
        openings = clipPolyfaceResult.Openings;
        if (openings != null && openings.Count != 0)
        {
            foreach (ClipPolyfaceResult result in results)
            {
                result.Openings.Add(clipPolyfaceResult.Openings);
            }
        }
        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Clips the polyface against every item and collects the pieces. With two or more pieces, the
    /// first is combined with the vertex lists of the others through Polyface.Combine, which fills
    /// openings keyed by the index of each resulting polyface. Any item's clip can set clipped, but
    /// it is cleared again when the outcome is one polyface with no openings and vertices near the
    /// input's. With no items nothing is collected and the list is empty.
    /// </summary>
    public ClipPolyfaceResultList ClipPolyface(Polyface polyface, ref bool clipped)
    {
        clipped = false;
        List<Polyface> polyfaces = new List<Polyface>();
        Dictionary<int, Point2DArrayArray> openings = new Dictionary<int, Point2DArrayArray>();
        foreach (Item item in this.items)
        {
            polyfaces.AddRange(item.ClipPolyface(polyface, ref clipped));
        }

        if (polyfaces.Count >= 2)
        {
            Point2DArrayArray others = new Point2DArrayArray();
            for (int i = 1; i < polyfaces.Count; i++)
            {
                others.Add(polyfaces[i].Vertexs);
            }

            polyfaces = polyfaces[0].Combine(others, openings);
        }
        if (clipped && polyfaces.Count == 1 && openings.Keys.Count == 0 && polyface.Vertexs.IsNear(polyfaces[0].Vertexs))
        {
            clipped = false;
        }
        ClipPolyfaceResultList results = new ClipPolyfaceResultList();
        // Each piece takes the openings stored under its index, or else an empty array, so callers
        // can always add to Openings.
        for (int i = 0; i < polyfaces.Count; i++)
        {
            ClipPolyfaceResult result = new ClipPolyfaceResult();
            result.Polyface = polyfaces[i];
            if (openings.ContainsKey(i))
            {
                result.Openings = openings[i];
            }
            else
            {
                result.Openings = new Point2DArrayArray();
            }
            results.Add(result);
        }
        GC.KeepAlive(this);
        return results;
    }

    /// <summary>
    /// Convenience form for callers that do not need the clipped flag.
    /// </summary>
    public ClipPolyfaceResultList ClipPolyface(Polyface polyface)
    {
        bool clipped = false;
        return this.ClipPolyface(polyface, ref clipped);
    }

    /// <summary>
    /// True when any item meets the rectangle. With checkInside, an item also counts when its edges
    /// pass through the rectangle's face even though no rectangle edge touches it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Rectangle rectangle, [MarshalAs(UnmanagedType.U1)] bool checkInside)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(rectangle, checkInside))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when any item meets the polyline through points, including the edge from the last point
    /// back to the first when closed. Item.Intersects handles the one-point and two-point cases.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(points, closed))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the polygon's edges are tested, so a box lying inside the polygon's face without
    /// touching an edge gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Polygon polygon)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(polygon))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Edge-only, like the polygon form. A rectangle whose face crosses a box with every edge
    /// outside it gives false here, unlike with the checkInside overload.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Rectangle rectangle)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(rectangle))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The elliptic arc is tested as a chain of straight chords (see Item.Intersects for their
    /// count), so near a face the answer follows the chords rather than the curve.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(EllipseArc ellipseArc)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(ellipseArc))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Ellipse ellipse)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(ellipse))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Arc arc)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(arc))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Circle circle)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(circle))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Line line)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(line))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tests the closed quadrilateral p0-p1-p2-p3 by its four edges.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Point p0, Point p1, Point p2, Point p3)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(p0, p1, p2, p3))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tests the infinite line through p along v when both is true, and otherwise the ray from p in
    /// direction v.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Point p, Point v, [MarshalAs(UnmanagedType.U1)] bool both)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(p, v, both))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Point s, Point e)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(s, e))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the point lies inside any item, within the Epsilon tolerance and the exclude rules
    /// of its faces.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool Intersects(Point point)
    {
        foreach (Item item in this.items)
        {
            if (!item.Intersects(point))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With IsFrameCut false this is the edge-only Intersects. With it true, the rectangle is
    /// clipped as a polyface, so a rectangle whose face crosses a box counts even when none of its
    /// edges do. With no items that clip returns nothing, so the answer is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IntersectsForIfcFrame(Rectangle rectangle)
    {
        if (!this.IsFrameCut)
        {
            GC.KeepAlive(this);
            return this.Intersects(rectangle);
        }
        else
        {
            // The frame polyface copies the rectangle's center, normal and vector and takes its
            // corner points as its outline.
            Polyface frame = new Polyface();
            frame.Point = rectangle.Center;
            frame.Normal = rectangle.Normal;
            frame.Vector = rectangle.Vector;
            frame.SetPoints(rectangle.GetEdgePointArray());
            bool clipped = false;
            bool result = this.ClipPolyface(frame, ref clipped).Count != 0;
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// With IsFrameCut true, the line counts only when some clipped piece has a length that
    /// Calc.IsNearZero does not treat as zero, so a piece collapsed to a point is ignored. With no
    /// items the raw ClipLine returns the whole line, so any line of non-zero length counts.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IntersectsForIfcFrame(Line line)
    {
        Line clippedLine;
        if (!this.IsFrameCut)
        {
            return this.Intersects(line);
        }
        foreach (ClipLineResult result in this.ClipLine(line.S, line.E))
        {
            clippedLine = result.Line;
            if (Calc.IsNearZero(clippedLine.Length()))
            {
                continue;
            }

            GC.KeepAlive(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Combines every item's range against a plane through Point.Empty with the given vector as its
    /// normal. minValvavan ends as the lowest item minimum and maxValvavan as the highest item
    /// maximum. Returns false at the first item that cannot give a range, with the outputs possibly
    /// already set from earlier items. With no items it returns false and leaves the outputs
    /// untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetMaxMinValvavan(Point vector, ref double maxValvavan, ref double minValvavan, [MarshalAs(UnmanagedType.U1)] bool isInfiniteZero)
    {
        bool found;
        double itemMinValvavan = 0.0;
        double itemMaxValvavan = 0.0;

        var plane = new Plane();
        plane.Point = Point.Empty;
        plane.Normal = vector;
        found = false;
        foreach (Item item in this.items)
        {
            if (!item.GetMaxMinValvavan(plane, ref itemMaxValvavan, ref itemMinValvavan, isInfiniteZero))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!found || itemMinValvavan < minValvavan)
            {
                minValvavan = itemMinValvavan;
            }
            if (!found || itemMaxValvavan > maxValvavan)
            {
                maxValvavan = itemMaxValvavan;
            }
            found = true;
        }
        return found;
    }

    /// <summary>
    /// Merges the piece at index with the pieces it overlaps, first forward and then backward,
    /// treating gaps up to Epsilon as touching. Returns true as soon as a start-kept piece (SW 2)
    /// meets an end-kept piece (SW 1): the pair becomes one SW 0 piece spanning both. Example: on a
    /// line of length 10, a SW 2 piece 0..4 and a SW 1 piece 3..10 become one SW 0 piece 0..10.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool JointClipLineResult(List<ClipLineResult> results, int index)
    {
        while (index + 1 < results.Count)
        {
            ClipLineResult current = results[index];
            ClipLineResult next = results[index + 1];
            if (current.lenE < next.lenS - Epsilon)
            {
                break;
            }

            if (current.SW == 2 && next.SW == 1)
            {
                current.SW = 0;
                current.E = next.E;
                current.lenE = next.lenE;
                results.RemoveAt(index + 1);
                return true;
            }

            // The next piece reaches further, so the current piece takes its end, and its SW 1
            // when the next piece kept the original end, and the forward pass stops.
            if (current.lenE <= next.lenE)
            {
                if (next.SW == 1)
                {
                    current.SW = next.SW;
                }
                current.E = next.E;
                current.lenE = next.lenE;
                results.RemoveAt(index + 1);
                break;
            }

            // Otherwise the next piece lies inside the current one and is removed, and the loop
            // then checks the new neighbour.
            results.RemoveAt(index + 1);
        }

        // The backward pass mirrors the forward one. Removing a previous piece shifts the current
        // piece down by one, so index is decremented to follow it.
        while (index - 1 >= 0)
        {
            ClipLineResult current = results[index];
            ClipLineResult previous = results[index - 1];
            if (current.lenS > previous.lenE + Epsilon)
            {
                break;
            }

            if (current.SW == 1 && previous.SW == 2)
            {
                current.SW = 0;
                current.S = previous.S;
                current.lenS = previous.lenS;
                results.RemoveAt(index - 1);
                GC.KeepAlive(this);
                return true;
            }

            if (current.lenS >= previous.lenS)
            {
                if (previous.SW == 2)
                {
                    current.SW = previous.SW;
                }
                current.S = previous.S;
                current.lenS = previous.lenS;
                results.RemoveAt(index - 1);
                break;
            }

            results.RemoveAt(index - 1);
            index--;
        }

        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// One box in its own coordinates. A point p is tested as p * Matrix + Offset and compared with
    /// 0..X, 0..Y and 0..Z. A Z of 0 drops every Z limit, so the box then acts as an unbounded
    /// prism along local Z.
    /// </summary>
    private class Item
    {
        public Matrix Matrix;

        public Point Offset;

        public double X;

        public double Y;

        public double Z;

        /// <summary>
        /// Index of the box plane whose normal has the highest world Z, or -1 after a near tie. The
        /// face tests pair index 0 with local Z = Z, 1 with Z = 0, 2 with Y = Y, 3 with X = 0, 4
        /// with Y = 0 and 5 with X = X.
        /// </summary>
        public int PlaneOfUpperNo;

        /// <summary>
        /// The same for the lowest normal Z. Together with ExcludeTop and ExcludeBottom, these
        /// decide which face rejects points lying on it.
        /// </summary>
        public int PlaneOfLowerNo;

        public bool ExcludeTop;

        public bool ExcludeBottom;

        public Item()
        {
        }

        /// <summary>
        /// Builds the local frame. Matrix comes from Matrix.ToPlane with the box normal and vector.
        /// Offset starts from the box center taken through Matrix and Point.Reverse, then is
        /// shifted by half the width in X and half the height in Y, with no shift in Z.
        /// </summary>
        public void SetBox(Box box)
        {
            this.Matrix = Matrix.ToPlane(box.Normal, box.Vector);
            this.Offset = box.Center;
            this.Offset *= this.Matrix;
            this.Offset.Reverse();
            double width = box.Width;
            this.Offset.X = this.Offset.X + width * 0.5;
            double height = box.Height;
            this.Offset.Y = this.Offset.Y + height * 0.5;
            this.X = width;
            this.Y = height;
            double depth = box.Depth;
            this.Z = depth;
            // A depth under Epsilon becomes exactly 0, which switches off every Z limit in the
            // tests below.
            if (System.Math.Abs(depth) < Epsilon)
            {
                this.Z = 0;
            }

            // Scans the six planes for the highest and lowest normal Z. A plane within
            // Calc.IsNearValue of the running extreme sets the index to -1 without changing the
            // extreme, and a strictly higher or lower plane later replaces it. Example: normal Z
            // values 0, 1, 0, 0, -1, 0 give upper 1 and lower 4. Values starting 1, 1 with none
            // higher later give upper -1, which matches no face, so ExcludeTop then excludes
            // nothing.
            Rectangle firstPlane = box.get_Plane(0);
            double upperZ = firstPlane.Normal.Z;
            double lowerZ = upperZ;
            int upperNo = 0;
            int lowerNo = 0;

            for (int i = 1; i < 6; i++)
            {
                Rectangle plane = box.get_Plane(i);
                double normalZ = plane.Normal.Z;
                if (Calc.IsNearValue(normalZ, upperZ))
                {
                    upperNo = -1;
                }
                else if (normalZ > upperZ)
                {
                    upperNo = i;
                    upperZ = normalZ;
                }
                if (Calc.IsNearValue(normalZ, lowerZ))
                {
                    lowerNo = -1;
                }
                else if (normalZ < lowerZ)
                {
                    lowerNo = i;
                    lowerZ = normalZ;
                }
            }
            this.PlaneOfUpperNo = upperNo;
            this.PlaneOfLowerNo = lowerNo;
        }

        /// <summary>
        /// Clips the segment to the box and writes the new world ends back through the refs. It
        /// works in local coordinates, cutting first against X = 0 and X = X, then Y = 0 and Y = Y,
        /// then Z = 0 and Z = Z when Z is not 0. Each cut finds t, the distance along the local
        /// unit direction to the face, and moves the world end by the same t along the world unit
        /// direction. Returns -1 when the segment misses, otherwise 1 if the start moved, 2 if the
        /// end moved, or 3 if both moved.
        /// </summary>
        public int ClipLine(ref Point startPoint, ref Point endPoint)
        {
            int sw = 0;
            double t;
            double component;
            Point start = startPoint;
            Point end = endPoint;
            // start and end keep the world positions that the method edits and returns, while
            // localStart and localEnd carry the same ends in box coordinates.
            Point localStart = startPoint;
            Point localEnd = endPoint;
            localStart *= this.Matrix;
            localStart += this.Offset;
            localEnd *= this.Matrix;
            localEnd += this.Offset;
            // Quick reject: both ends outside the same face, under Epsilon and the exclude rules,
            // means the segment cannot enter the box.
            if (this.IsOutsideLeft(localStart) && this.IsOutsideLeft(localEnd) || this.IsOutsideRight(localStart) && this.IsOutsideRight(localEnd) || this.IsOutsideBottom(localStart) && this.IsOutsideBottom(localEnd) || this.IsOutsideTop(localStart) && this.IsOutsideTop(localEnd))
            {
                return -1;
            }
            if (this.Z != 0 && (this.IsOutsideLower(localStart) && this.IsOutsideLower(localEnd) || this.IsOutsideUpper(localStart) && this.IsOutsideUpper(localEnd)))
            {
                return -1;
            }

            Point direction = (localEnd - localStart).UnitVector();
            Point worldDirection = (end - start).UnitVector();

            // A start left of X = 0 with its end to the right is moved onto X = 0. A start not
            // left of it with its end to the left has its end moved there instead. Example: local
            // start X 2 and end X -2 along direction X -1 give t = 2, and the end lands on X = 0.
            if (localStart.X < 0)
            {
                if (localEnd.X > 0)
                {
                    component = direction.X;
                    // A component at or under UVEpsilon skips the cut and leaves that end where it
                    // was. The check at the end of the method deals with an end left outside this
                    // way when no other cut happened.
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = -localStart.X / component;
                        localStart.X = 0;
                        localStart.Y = direction.Y * t + localStart.Y;
                        localStart.Z = direction.Z * t + localStart.Z;
                        start = start + worldDirection * t;
                        sw = 1;
                    }
                }
            }
            else if (localEnd.X < 0)
            {
                component = direction.X;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = -localStart.X / component;
                    localEnd.X = 0;
                    localEnd.Y = direction.Y * t + localStart.Y;
                    localEnd.Z = direction.Z * t + localStart.Z;
                    end = start + worldDirection * t;
                    sw = 2;
                }
            }

            // The X = X cut works from the start as possibly moved by the X = 0 cut. t and the
            // world move are measured from that same point, which keeps the local and world ends
            // in step.
            double maxX = this.X;
            if (localStart.X > maxX)
            {
                if (localEnd.X < maxX)
                {
                    component = direction.X;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = (maxX - localStart.X) / component;
                        localStart.X = maxX;
                        localStart.Y = direction.Y * t + localStart.Y;
                        localStart.Z = direction.Z * t + localStart.Z;
                        start = start + worldDirection * t;
                        sw = sw | 1;
                    }
                }
            }
            else if (localEnd.X > maxX)
            {
                component = direction.X;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = (maxX - localStart.X) / component;
                    localEnd.X = maxX;
                    localEnd.Y = direction.Y * t + localStart.Y;
                    localEnd.Z = direction.Z * t + localStart.Z;
                    end = start + worldDirection * t;
                    sw = sw | 2;
                }
            }

            // Y is checked again after the X cuts, because moving the ends along the line can
            // leave both outside the same Y face.
            if (this.IsOutsideBottom(localStart) && this.IsOutsideBottom(localEnd) || this.IsOutsideTop(localStart) && this.IsOutsideTop(localEnd))
            {
                return -1;
            }

            // The Y cuts work like the X cuts but OR their bit into sw, so a start moved on X and
            // again on Y still reports 1.
            if (localStart.Y < 0)
            {
                if (localEnd.Y > 0)
                {
                    component = direction.Y;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = -localStart.Y / component;
                        localStart.X = direction.X * t + localStart.X;
                        localStart.Y = 0;
                        localStart.Z = direction.Z * t + localStart.Z;
                        start = start + worldDirection * t;
                        sw = sw | 1;
                    }
                }
            }
            else if (localEnd.Y < 0)
            {
                component = direction.Y;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = -localStart.Y / component;
                    localEnd.X = direction.X * t + localStart.X;
                    localEnd.Y = 0;
                    localEnd.Z = direction.Z * t + localStart.Z;
                    end = start + worldDirection * t;
                    sw = sw | 2;
                }
            }

            double maxY = this.Y;
            if (localStart.Y > maxY)
            {
                if (localEnd.Y < maxY)
                {
                    component = direction.Y;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = (maxY - localStart.Y) / component;
                        localStart.X = direction.X * t + localStart.X;
                        localStart.Y = maxY;
                        localStart.Z = direction.Z * t + localStart.Z;
                        start = start + worldDirection * t;
                        sw = sw | 1;
                    }
                }
            }
            else if (localEnd.Y > maxY)
            {
                component = direction.Y;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = (maxY - localStart.Y) / component;
                    localEnd.X = direction.X * t + localStart.X;
                    localEnd.Y = maxY;
                    localEnd.Z = direction.Z * t + localStart.Z;
                    end = start + worldDirection * t;
                    sw = sw | 2;
                }
            }

            if (this.Z != 0)
            {
                // The same re-check as for Y, now for the depth faces after the X and Y cuts.
                if (this.IsOutsideLower(localStart) && this.IsOutsideLower(localEnd) || this.IsOutsideUpper(localStart) && this.IsOutsideUpper(localEnd))
                {
                    return -1;
                }

                if (localStart.Z < 0)
                {
                    if (localEnd.Z > 0)
                    {
                        component = direction.Z;
                        if (System.Math.Abs(component) > UVEpsilon)
                        {
                            t = -localStart.Z / component;
                            localStart.X = direction.X * t + localStart.X;
                            localStart.Y = direction.Y * t + localStart.Y;
                            localStart.Z = 0;
                            start = start + worldDirection * t;
                            sw = sw | 1;
                        }
                    }
                }
                else if (localEnd.Z < 0)
                {
                    component = direction.Z;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = -localStart.Z / component;
                        localEnd.X = direction.X * t + localStart.X;
                        localEnd.Y = direction.Y * t + localStart.Y;
                        localEnd.Z = 0;
                        end = start + worldDirection * t;
                        sw = sw | 2;
                    }
                }

                double maxZ = this.Z;
                if (localStart.Z > maxZ)
                {
                    if (localEnd.Z < maxZ)
                    {
                        component = direction.Z;
                        if (System.Math.Abs(component) > UVEpsilon)
                        {
                            t = (maxZ - localStart.Z) / component;
                            localStart.X = direction.X * t + localStart.X;
                            localStart.Y = direction.Y * t + localStart.Y;
                            localStart.Z = maxZ;
                            start = start + worldDirection * t;
                            sw = sw | 1;
                        }
                    }
                }
                else if (localEnd.Z > maxZ)
                {
                    component = direction.Z;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = (maxZ - localStart.Z) / component;
                        localEnd.X = direction.X * t + localStart.X;
                        localEnd.Y = direction.Y * t + localStart.Y;
                        localEnd.Z = maxZ;
                        end = start + worldDirection * t;
                        sw = sw | 2;
                    }
                }
            }

            // When nothing was cut but an end still lies more than Epsilon outside the box, for
            // example after a skipped near-parallel cut, the segment collapses onto its other end.
            // An outside start becomes the end point with SW 1, or an outside end becomes the
            // start point with SW 2. The Z check then applies the same rule and ORs in its bit.
            if (sw == 0)
            {
                double limitX = this.X + Epsilon;
                double limitY = this.Y + Epsilon;
                if (localStart.X < -0.001 || localStart.Y < -0.001 || localStart.X > limitX || localStart.Y > limitY)
                {
                    start = end;
                    sw = 1;
                }
                else if (localEnd.X < -0.001 || localEnd.Y < -0.001 || localEnd.X > limitX || localEnd.Y > limitY)
                {
                    end = start;
                    sw = 2;
                }

                if (this.Z != 0)
                {
                    double limitZ = this.Z + Epsilon;
                    if (localStart.Z < -0.001 || localStart.Z > limitZ)
                    {
                        start = end;
                        sw = sw | 1;
                    }
                    else if (localEnd.Z < -0.001 || localEnd.Z > limitZ)
                    {
                        end = start;
                        sw = sw | 2;
                    }
                }
            }

            startPoint = start;
            endPoint = end;
            return sw;
        }

        /// <summary>
        /// Returns the angles, measured on the arc taken into local coordinates, at which the arc
        /// crosses the four side planes and, when Z is not 0, the two depth planes. Angles are
        /// normalized with Angle.Revise360 so they can be sorted together with the arc's own end
        /// angles in ClipArc and ClipBend.
        /// </summary>
        public List<double> ClipArcAngles(Arc arc)
        {
            Arc localArc = arc;
            localArc.Rotate(this.Matrix);
            localArc.Move(this.Offset);

            var crossPoints = new PointArray();

            // Each plane passes through one face and its normal points into the box: the top plane
            // at Y = Y faces -Y, the bottom plane at 0 faces +Y, and likewise for X and Z.
            var topPlane = new Plane();
            topPlane.Point.Y = Y;
            topPlane.Normal = -Point.YVector;
            crossPoints.Add(localArc.GetCrossPoint(topPlane));

            var bottomPlane = new Plane();
            bottomPlane.Normal = Point.YVector;
            crossPoints.Add(localArc.GetCrossPoint(bottomPlane));

            var leftPlane = new Plane();
            leftPlane.Normal = Point.XVector;
            crossPoints.Add(localArc.GetCrossPoint(leftPlane));

            var rightPlane = new Plane();
            rightPlane.Point.X = X;
            rightPlane.Normal = -Point.XVector;
            crossPoints.Add(localArc.GetCrossPoint(rightPlane));

            double depth = Z;
            if (depth != 0)
            {
                var upperPlane = new Plane();
                upperPlane.Point.Z = depth;
                upperPlane.Normal = -Point.ZVector;
                crossPoints.Add(localArc.GetCrossPoint(upperPlane));

                var lowerPlane = new Plane();
                lowerPlane.Normal = Point.ZVector;
                crossPoints.Add(localArc.GetCrossPoint(lowerPlane));
            }

            var angles = new List<double>();
            foreach (Point crossPoint in crossPoints)
            {
                angles.Add(Angle.Revise360(localArc.GetAngle(crossPoint)));
            }
            return angles;
        }

        /// <summary>
        /// Works on polyface.Clone() moved into local coordinates. It cuts the clone with
        /// Polyface.Cliping against each face plane in turn (Y = Y, Y = 0, X = 0, X = X, then Z = Z
        /// and Z = 0 when Z is not 0), feeding every piece from one plane into the next. clipped is
        /// only ever set here, never cleared, so the caller resets it.
        /// </summary>
        public List<Polyface> ClipPolyface(Polyface polyface, ref bool clipped)
        {
            Polyface localPolyface = polyface.Clone();
            localPolyface.Rotate(this.Matrix);
            localPolyface.Move(this.Offset);
            var polyfaces = new List<Polyface>();
            var list = new List<Polyface>();
            polyfaces.Add(localPolyface);

            var topPlane = new Plane();
            topPlane.Point.Y = Y;
            topPlane.Normal = -Point.YVector;
            bool topClipped = false;
            foreach (Polyface face in polyfaces)
            {
                list.AddRange(face.Cliping(topPlane, ref topClipped));
                if (topClipped)
                {
                    clipped = true;
                }
            }
            polyfaces.Clear();
            polyfaces.AddRange(list);
            list.Clear();

            var bottomPlane = new Plane();
            bottomPlane.Normal = Point.YVector;
            bool bottomClipped = false;
            foreach (Polyface face in polyfaces)
            {
                list.AddRange(face.Cliping(bottomPlane, ref bottomClipped));
                if (bottomClipped)
                {
                    clipped = true;
                }
            }
            polyfaces.Clear();
            polyfaces.AddRange(list);
            list.Clear();

            var leftPlane = new Plane();
            leftPlane.Normal = Point.XVector;
            bool leftClipped = false;
            foreach (Polyface face in polyfaces)
            {
                list.AddRange(face.Cliping(leftPlane, ref leftClipped));
                if (leftClipped)
                {
                    clipped = true;
                }
            }
            polyfaces.Clear();
            polyfaces.AddRange(list);
            list.Clear();

            var rightPlane = new Plane();
            rightPlane.Point.X = X;
            rightPlane.Normal = -Point.XVector;
            bool rightClipped = false;
            foreach (Polyface face in polyfaces)
            {
                list.AddRange(face.Cliping(rightPlane, ref rightClipped));
                if (rightClipped)
                {
                    clipped = true;
                }
            }
            polyfaces.Clear();
            polyfaces.AddRange(list);
            list.Clear();

            double depth = Z;
            if (depth != 0)
            {
                var upperPlane = new Plane();
                upperPlane.Point.Z = depth;
                upperPlane.Normal = -Point.ZVector;
                bool upperClipped = false;
                foreach (Polyface face in polyfaces)
                {
                    list.AddRange(face.Cliping(upperPlane, ref upperClipped));
                    if (upperClipped)
                    {
                        clipped = true;
                    }
                }
                polyfaces.Clear();
                polyfaces.AddRange(list);
                list.Clear();

                var lowerPlane = new Plane();
                lowerPlane.Normal = Point.ZVector;
                bool lowerClipped = false;
                foreach (Polyface face in polyfaces)
                {
                    list.AddRange(face.Cliping(lowerPlane, ref lowerClipped));
                    if (lowerClipped)
                    {
                        clipped = true;
                    }
                }
                polyfaces.Clear();
                polyfaces.AddRange(list);
                list.Clear();
            }

            // Near-duplicate neighbouring vertices are removed, and pieces left with fewer than 3
            // vertices are dropped. Walking backwards keeps the indices valid while removing.
            for (int i = polyfaces.Count - 1; i >= 0; i--)
            {
                polyfaces[i].Vertexs.RemoveContinueNearPoint(true);
                if (polyfaces[i].Vertexs.Count < 3)
                {
                    polyfaces.RemoveAt(i);
                }
            }

            // Pieces go back to world coordinates by undoing the two local steps in reverse order:
            // Move by -Offset, then rotate by the inverse Matrix.
            foreach (Polyface face in polyfaces)
            {
                face.Move(-this.Offset);
                face.Rotate(this.Matrix.Inverse());
            }
            return polyfaces;
        }

        /// <summary>
        /// Moves the rectangle into local coordinates and rejects it when all four corners lie
        /// outside the same face. It then tests the four edges with IntersectsLine. With
        /// checkInside it also tests whether an edge of the box passes through the rectangle's
        /// face, which catches a rectangle that cuts the box with all its edges outside.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Rectangle rectangle, [MarshalAs(UnmanagedType.U1)] bool checkInside)
        {
            rectangle *= this.Matrix;
            rectangle += this.Offset;
            Point edge0 = rectangle.get_Edge(0);
            Point edge1 = rectangle.get_Edge(1);
            Point edge2 = rectangle.get_Edge(2);
            Point edge3 = rectangle.get_Edge(3);
            rectangle.GetEdgePointArray();
            if (this.IsOutsideLeft(edge0) && this.IsOutsideLeft(edge1) && this.IsOutsideLeft(edge2) && this.IsOutsideLeft(edge3) || this.IsOutsideRight(edge0) && this.IsOutsideRight(edge1) && this.IsOutsideRight(edge2) && this.IsOutsideRight(edge3) || this.IsOutsideBottom(edge0) && this.IsOutsideBottom(edge1) && this.IsOutsideBottom(edge2) && this.IsOutsideBottom(edge3) || this.IsOutsideTop(edge0) && this.IsOutsideTop(edge1) && this.IsOutsideTop(edge2) && this.IsOutsideTop(edge3))
            {
                return false;
            }
            if (this.Z != 0 && (this.IsOutsideLower(edge0) && this.IsOutsideLower(edge1) && this.IsOutsideLower(edge2) && this.IsOutsideLower(edge3) || this.IsOutsideUpper(edge0) && this.IsOutsideUpper(edge1) && this.IsOutsideUpper(edge2) && this.IsOutsideUpper(edge3)))
            {
                return false;
            }
            if (this.IntersectsLine(edge0, edge1))
            {
                return true;
            }
            if (this.IntersectsLine(edge1, edge2))
            {
                return true;
            }
            if (this.IntersectsLine(edge2, edge3))
            {
                return true;
            }
            if (this.IntersectsLine(edge3, edge0))
            {
                return true;
            }
            // Without checkInside only the rectangle's edges count.
            if (!checkInside)
            {
                return false;
            }

            Point vector = rectangle.Vector;
            Point yVector = rectangle.YVector;
            Point normal = rectangle.Normal;
            Point center = rectangle.Center;
            double halfWidth = rectangle.Width * 0.5 + Epsilon;
            double halfHeight = rectangle.Height * 0.5 + Epsilon;
            var corner = new Point();

            // For each local axis along which the rectangle's normal has a component of at least
            // Epsilon, the four box edges parallel to that axis are tried. Each edge is placed at
            // the coordinate computed from Valvavan of the normal and the rectangle center minus
            // the edge's base corner, divided by that normal component. The box edge crosses the
            // rectangle when that coordinate lies within the box (any coordinate when Z is 0, in
            // the Z pass only) and its offset from the center is within half the width along
            // Vector and half the height along YVector, each widened by Epsilon.
            double normalZ = normal.Z;
            if (System.Math.Abs(normalZ) >= Epsilon)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        corner.Set(0, 0, 0);
                    }
                    else if (i == 1)
                    {
                        corner.Set(X, 0, 0);
                    }
                    else if (i == 2)
                    {
                        corner.Set(X, Y, 0);
                    }
                    else
                    {
                        corner.Set(0, Y, 0);
                    }

                    double crossZ = Point.Valvavan(normal, center - corner) / normalZ;
                    corner.Z = crossZ;
                    if (Z == 0 || !(crossZ < -0.001) && !(crossZ > Z + Epsilon))
                    {
                        corner -= center;
                        if (System.Math.Abs(Point.Valvavan(vector, corner)) <= halfWidth && System.Math.Abs(Point.Valvavan(yVector, corner)) <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
            }

            double normalX = normal.X;
            if (System.Math.Abs(normalX) >= Epsilon)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        corner.Set(0, 0, 0);
                    }
                    else if (i == 1)
                    {
                        corner.Set(0, 0, Z);
                    }
                    else if (i == 2)
                    {
                        corner.Set(0, Y, Z);
                    }
                    else
                    {
                        corner.Set(0, Y, 0);
                    }

                    double crossX = Point.Valvavan(normal, center - corner) / normalX;
                    corner.X = crossX;
                    if (!(crossX < -0.001) && !(crossX > X + Epsilon))
                    {
                        corner -= center;
                        if (System.Math.Abs(Point.Valvavan(vector, corner)) <= halfWidth && System.Math.Abs(Point.Valvavan(yVector, corner)) <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
            }

            double normalY = normal.Y;
            if (System.Math.Abs(normalY) >= Epsilon)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        corner.Set(0, 0, 0);
                    }
                    else if (i == 1)
                    {
                        corner.Set(X, 0, 0);
                    }
                    else if (i == 2)
                    {
                        corner.Set(X, 0, Z);
                    }
                    else
                    {
                        corner.Set(0, 0, Z);
                    }

                    double crossY = Point.Valvavan(normal, center - corner) / normalY;
                    corner.Y = crossY;
                    if (!(crossY < -0.001) && !(crossY > Y + Epsilon))
                    {
                        corner -= center;
                        if (System.Math.Abs(Point.Valvavan(vector, corner)) <= halfWidth && System.Math.Abs(Point.Valvavan(yVector, corner)) <= halfHeight)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// An empty array never intersects. One point uses the point test, and two points use the
        /// segment test, ignoring closed. Longer arrays are moved into local coordinates one point
        /// at a time and tested edge by edge, with the closing edge back to the first point when
        /// closed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            if (points.Count <= 0)
            {
                return false;
            }
            if (points.Count == 1)
            {
                bool single = this.Intersects(points[0]);
                GC.KeepAlive(this);
                return single;
            }
            if (points.Count == 2)
            {
                Point endPoint = points[1];
                Point startPoint = points[0];
                bool segment = this.Intersects(startPoint, endPoint);
                GC.KeepAlive(this);
                return segment;
            }
            Point previous = points[0];
            previous *= this.Matrix;
            previous += this.Offset;
            var current = new Point();
            for (int i = 1; i < points.Count; i++)
            {
                current = points[i];
                current *= this.Matrix;
                current += this.Offset;
                if (this.IntersectsLine(previous, current))
                {
                    return true;
                }
                previous = current;
            }

            if (closed)
            {
                current = points[0];
                current *= this.Matrix;
                current += this.Offset;
                if (this.IntersectsLine(previous, current))
                {
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Polygon polygon)
        {
            polygon *= this.Matrix;
            polygon += this.Offset;

            bool result = this.IntersectsLines(polygon.GetEdgePointArray(), true);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Rectangle rectangle)
        {
            rectangle *= this.Matrix;
            rectangle += this.Offset;

            bool result = this.IntersectsLines(rectangle.GetEdgePointArray(), true);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(EllipseArc ellipseArc)
        {
            ellipseArc *= this.Matrix;
            ellipseArc += this.Offset;
            // For a positive sweep the arc is tested as one chord per 30 degrees plus one, held
            // between 3 and 12. Example: sweep 90 gives 1 - (int)(-3) = 4, sweep 360 gives 13 and
            // is cut to 12, and sweep 45 gives 2 and is raised to 3.
            int divisions = 1 - (int)(ellipseArc.SweepAngle / -360 * 12);
            if (divisions < 3)
            {
                divisions = 3;
            }
            else if (divisions > 12)
            {
                divisions = 12;
            }
            bool result = this.IntersectsLines(ellipseArc.Divide(divisions), false);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Ellipse ellipse)
        {
            ellipse *= this.Matrix;
            ellipse += this.Offset;

            bool result = this.IntersectsLines(ellipse.Divide(12), true);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Arc arc)
        {
            arc *= this.Matrix;
            arc += this.Offset;
            // Same chord count rule as for the elliptic arc above.
            int divisions = 1 - (int)(arc.SweepAngle / -360 * 12);
            if (divisions < 3)
            {
                divisions = 3;
            }
            else if (divisions > 12)
            {
                divisions = 12;
            }
            bool result = this.IntersectsLines(arc.Divide(divisions), false);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Circle circle)
        {
            circle *= this.Matrix;
            circle += this.Offset;

            bool result = this.IntersectsLines(circle.Divide(12), true);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Line line)
        {
            line *= this.Matrix;
            line += this.Offset;

            return this.IntersectsLine(line.S, line.E);
        }

        /// <summary>
        /// Each corner is moved into local coordinates only when its edge is reached, so an early
        /// hit skips the rest. The last test closes the loop from p3 back to p0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Point p0, Point p1, Point p2, Point p3)
        {
            p0 *= this.Matrix;
            p0 += this.Offset;
            p1 *= this.Matrix;
            p1 += this.Offset;
            if (this.IntersectsLine(p0, p1))
            {
                return true;
            }
            p2 *= this.Matrix;
            p2 += this.Offset;
            if (this.IntersectsLine(p1, p2))
            {
                return true;
            }
            p3 *= this.Matrix;
            p3 += this.Offset;
            if (this.IntersectsLine(p2, p3))
            {
                return true;
            }
            return this.IntersectsLine(p3, p0);
        }

        /// <summary>
        /// v is a direction, so only Matrix is applied to it and not Offset.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Point p, Point v, [MarshalAs(UnmanagedType.U1)] bool both)
        {
            p *= this.Matrix;
            p += this.Offset;
            v *= this.Matrix;
            if (!both)
            {
                return this.IntersectsRay(p, v);
            }
            return this.IntersectsXLine(p, v);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Point s, Point e)
        {
            s *= this.Matrix;
            s += this.Offset;
            e *= this.Matrix;
            e += this.Offset;

            return this.IntersectsLine(s, e);
        }

        /// <summary>
        /// A point is inside when it is outside no face under the Epsilon and exclude rules. The Z
        /// limits apply only when Z is not 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Intersects(Point point)
        {
            point *= this.Matrix;
            point += this.Offset;

            if (this.IsOutsideLeft(point) || this.IsOutsideRight(point) || this.IsOutsideBottom(point) || this.IsOutsideTop(point))
            {
                return false;
            }
            if (this.Z != 0 && (this.IsOutsideLower(point) || this.IsOutsideUpper(point)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wrappers that keep one side of GetMaxMinValvavan, called with isInfiniteZero false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMaxValvavan(Plane plane, ref double maxValvavan)
        {
            double minValvavan = 0;

            return this.GetMaxMinValvavan(plane, ref maxValvavan, ref minValvavan, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMinValvavan(Plane plane, ref double minValvavan)
        {
            double maxValvavan = 0;

            return this.GetMaxMinValvavan(plane, ref maxValvavan, ref minValvavan, false);
        }

        /// <summary>
        /// Gives the lowest and highest Valvavan values of the box's eight local corners, taken
        /// back to world coordinates, relative to plane.Point with plane.Normal. Unless
        /// isInfiniteZero is true, a box with Z 0 returns false when the plane normal taken through
        /// Matrix has a Z part that Calc.IsNearZero does not ignore, since such a box has no Z
        /// limits. With Z 0 the upper four corners repeat the lower four.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMaxMinValvavan(Plane plane, ref double maxValvavan, ref double minValvavan, [MarshalAs(UnmanagedType.U1)] bool isInfiniteZero)
        {
            if (!isInfiniteZero)
            {
                Point normal = plane.Normal * this.Matrix;
                if (!Calc.IsNearZero(normal.Z) && this.Z == 0)
                {
                    return false;
                }
            }
            var corners = new PointArray();
            corners.Add(new Point(X, Y, 0));
            corners.Add(new Point(0, Y, 0));
            corners.Add(new Point(0, 0, 0));
            corners.Add(new Point(X, 0, 0));
            corners.Add(new Point(X, Y, Z));
            corners.Add(new Point(0, Y, Z));
            corners.Add(new Point(0, 0, Z));
            corners.Add(new Point(X, 0, Z));

            // Undoes the local transform in reverse order, as in ClipPolyface.
            corners.Move(-this.Offset);
            var matrix = this.Matrix.Inverse();
            corners *= matrix;
            maxValvavan = Point.Valvavan(corners[0] - plane.Point, plane.Normal);
            minValvavan = Point.Valvavan(corners[0] - plane.Point, plane.Normal);
            for (int i = 1; i < corners.Count; i++)
            {
                double valvavan = Point.Valvavan(corners[i] - plane.Point, plane.Normal);
                if (maxValvavan < valvavan)
                {
                    maxValvavan = valvavan;
                }
                if (minValvavan > valvavan)
                {
                    minValvavan = valvavan;
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMaxMinValvavan(Plane plane, ref double maxValvavan, ref double minValvavan)
        {
            return this.GetMaxMinValvavan(plane, ref maxValvavan, ref minValvavan, false);
        }

        /// <summary>
        /// Tests a segment that is already in local coordinates. After the quick rejects it clips
        /// the segment to the X range, rejects it if both ends lie past the same Y side, clips it
        /// to the Y range, and finally rejects it if both ends lie past the same Z side; a segment
        /// that survives touches the box. Example with X = Y = 10 and Z = 0: the segment from (-10,
        /// 5) to (2, 21) passes the quick rejects, the X cut moves its start to (0, 18.33), and
        /// with both ends now above Y = 10.001 the result is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IntersectsLine(Point s, Point e)
        {
            if (IsOutsideLeft(s) && IsOutsideLeft(e) || IsOutsideRight(s) && IsOutsideRight(e) || IsOutsideBottom(s) && IsOutsideBottom(e) || IsOutsideTop(s) && IsOutsideTop(e))
            {
                return false;
            }
            if (Z != 0 && (IsOutsideLower(s) && IsOutsideLower(e) || IsOutsideUpper(s) && IsOutsideUpper(e)))
            {
                return false;
            }

            Point direction = (e - s).UnitVector();
            double component;
            double t;

            double startX = s.X;
            if (startX < 0)
            {
                if (e.X > 0)
                {
                    component = direction.X;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = -startX / component;
                        s.X = 0;
                        s.Y = direction.Y * t + s.Y;
                        s.Z = direction.Z * t + s.Z;
                    }
                }
            }
            else if (e.X < 0)
            {
                component = direction.X;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = -startX / component;
                    e.X = 0;
                    e.Y = direction.Y * t + s.Y;
                    e.Z = direction.Z * t + s.Z;
                }
            }

            // startX is read again because the X = 0 cut may have moved the start.
            startX = s.X;
            double maxX = X;
            if (startX > maxX)
            {
                if (e.X < maxX)
                {
                    component = direction.X;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = (maxX - startX) / component;
                        s.X = maxX;
                        s.Y = direction.Y * t + s.Y;
                        s.Z = direction.Z * t + s.Z;
                    }
                }
            }
            else if (e.X > maxX)
            {
                component = direction.X;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = (maxX - startX) / component;
                    e.X = maxX;
                    e.Y = direction.Y * t + s.Y;
                    e.Z = direction.Z * t + s.Z;
                }
            }

            double startY = s.Y;
            // This Y reject uses the plain Epsilon band rather than IsOutsideBottom and
            // IsOutsideTop, so the exclude flags play no part at this step.
            if (startY < -0.001 && e.Y < -0.001 || startY > Y + Epsilon && e.Y > Y + Epsilon)
            {
                return false;
            }
            if (startY < 0)
            {
                if (e.Y > 0)
                {
                    component = direction.Y;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = -startY / component;
                        s.X = direction.X * t + s.X;
                        s.Y = 0;
                        s.Z = direction.Z * t + s.Z;
                    }
                }
            }
            else if (e.Y < 0)
            {
                component = direction.Y;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = -startY / component;
                    e.X = direction.X * t + s.X;
                    e.Y = 0;
                    e.Z = direction.Z * t + s.Z;
                }
            }

            startY = s.Y;
            double maxY = Y;
            if (startY > maxY)
            {
                if (e.Y < maxY)
                {
                    component = direction.Y;
                    if (System.Math.Abs(component) > UVEpsilon)
                    {
                        t = (maxY - startY) / component;
                        s.X = direction.X * t + s.X;
                        s.Y = maxY;
                        s.Z = direction.Z * t + s.Z;
                    }
                }
            }
            else if (e.Y > maxY)
            {
                component = direction.Y;
                if (System.Math.Abs(component) > UVEpsilon)
                {
                    t = (maxY - startY) / component;
                    e.X = direction.X * t + s.X;
                    e.Y = maxY;
                    e.Z = direction.Z * t + s.Z;
                }
            }

            double maxZ = Z;
            // Z is only rejected here, not cut, because the method returns straight after and
            // needs no cut ends.
            if (maxZ != 0 && (s.Z < -0.001 && e.Z < -0.001 || s.Z > maxZ + Epsilon && e.Z > maxZ + Epsilon))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The points are already in local coordinates. The closing edge is added only for more
        /// than two points, so a closed two-point chain is not tested twice.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IntersectsLines(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed)
        {
            for (int i = 1; i < points.Count; i++)
            {
                Point endPoint = points[i];
                Point startPoint = points[i - 1];
                if (this.IntersectsLine(startPoint, endPoint))
                {
                    return true;
                }
            }

            if (closed && points.Count > 2)
            {
                Point firstPoint = points[0];
                Point lastPoint = points[points.Count - 1];
                if (this.IntersectsLine(lastPoint, firstPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests the infinite line through p along v, both already local. It turns the line into
        /// the segment between its crossings with the two faces of the larger of v.X and v.Y (X = 0
        /// and X = X, or Y = 0 and Y = Y) and hands that segment to IntersectsLine. When neither
        /// component exceeds UVEpsilon the line runs along local Z, and only p's X and Y are
        /// checked against the box, not Z.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IntersectsXLine(Point p, Point v)
        {
            var first = new Point();
            var second = new Point();
            double vx = v.X;
            double vy = v.Y;
            if (System.Math.Abs(vx) > System.Math.Abs(vy))
            {
                if (System.Math.Abs(vx) > UVEpsilon)
                {
                    double px = p.X;
                    double t0 = -px / vx;
                    double maxX = this.X;
                    double t1 = (maxX - px) / vx;
                    first.X = 0;
                    first.Y = vy * t0 + p.Y;
                    first.Z = v.Z * t0 + p.Z;
                    second.X = maxX;
                    second.Y = vy * t1 + p.Y;
                    second.Z = v.Z * t1 + p.Z;
                    return IntersectsLine(first, second);
                }
            }
            else if (System.Math.Abs(vy) > UVEpsilon)
            {
                double py = p.Y;
                double t0 = -py / vy;
                double maxY = this.Y;
                double t1 = (maxY - py) / vy;
                first.X = vx * t0 + p.X;
                first.Y = 0;
                first.Z = v.Z * t0 + p.Z;
                second.X = vx * t1 + p.X;
                second.Y = maxY;
                second.Z = v.Z * t1 + p.Z;
                return IntersectsLine(first, second);
            }

            if (IsOutsideLeft(p) || IsOutsideRight(p) || IsOutsideBottom(p) || IsOutsideTop(p))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like IntersectsXLine, but for the half line from p: a face crossing at t of 0 or less
        /// lies behind p and is replaced by p itself. Example with X = 10 and v.X = 1: p at X 5
        /// gives the segment from p to X = 10, while p at X 15 has both crossings behind it, so the
        /// segment shrinks to p and misses. In the near-Z case the ray also misses when p lies
        /// beyond the upper face with v.Z positive, or beyond the lower face otherwise.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IntersectsRay(Point p, Point v)
        {
            var first = new Point();
            var second = new Point();
            double vx = v.X;
            double vy = v.Y;
            if (System.Math.Abs(vx) > System.Math.Abs(vy))
            {
                if (System.Math.Abs(vx) > UVEpsilon)
                {
                    double px = p.X;
                    double t0 = -px / vx;
                    double maxX = this.X;
                    double t1 = (maxX - px) / vx;
                    if (t0 > 0)
                    {
                        first.X = 0;
                        first.Y = p.Y + vy * t0;
                        first.Z = v.Z * t0 + p.Z;
                    }
                    else
                    {
                        first = p;
                    }
                    if (t1 > 0)
                    {
                        second.X = maxX;
                        second.Y = p.Y + vy * t1;
                        second.Z = v.Z * t1 + p.Z;
                    }
                    else
                    {
                        second = p;
                    }
                    return IntersectsLine(first, second);
                }
            }
            else if (System.Math.Abs(vy) > UVEpsilon)
            {
                double py = p.Y;
                double t0 = -py / vy;
                double maxY = this.Y;
                double t1 = (maxY - py) / vy;
                if (t0 > 0)
                {
                    first.X = p.X + vx * t0;
                    first.Y = 0;
                    first.Z = v.Z * t0 + p.Z;
                }
                else
                {
                    first = p;
                }
                if (t1 > 0)
                {
                    second.X = p.X + vx * t1;
                    second.Y = maxY;
                    second.Z = v.Z * t1 + p.Z;
                }
                else
                {
                    second = p;
                }
                return IntersectsLine(first, second);
            }

            if (IsOutsideLeft(p) || IsOutsideRight(p) || IsOutsideBottom(p) || IsOutsideTop(p))
            {
                return false;
            }
            if (Z != 0)
            {
                if (v.Z > 0)
                {
                    if (IsOutsideUpper(p))
                    {
                        return false;
                    }
                }
                else if (IsOutsideLower(p))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each IsOutside test treats the Epsilon band around its face specially. Beyond the band
        /// is outside; inside the band is outside only when the face's plane index (0 for this Z =
        /// Z face) is PlaneOfUpperNo with ExcludeTop set, or PlaneOfLowerNo with ExcludeBottom set.
        /// Example with Z 5 and plane 0 as PlaneOfUpperNo: a point at Z 5.0005 is inside, but
        /// becomes outside once ExcludeTop is set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideUpper(Point point)
        {
            double depth = Z;
            double value = point.Z;
            if (value > depth + Epsilon)
            {
                return true;
            }
            if (value > depth - Epsilon)
            {
                if (PlaneOfUpperNo == 0 && ExcludeTop || PlaneOfLowerNo == 0 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Face Z = 0, plane index 1; the literal -0.001 equals -Epsilon.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideLower(Point point)
        {
            double z = point.Z;
            if (z < -0.001)
            {
                return true;
            }
            if (z < Epsilon)
            {
                if (PlaneOfUpperNo == 1 && ExcludeTop || PlaneOfLowerNo == 1 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Face Y = Y, plane index 2.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideTop(Point point)
        {
            double height = Y;
            double value = point.Y;
            if (value > height + Epsilon)
            {
                return true;
            }
            if (value > height - Epsilon)
            {
                if (PlaneOfUpperNo == 2 && ExcludeTop || PlaneOfLowerNo == 2 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Face X = 0, plane index 3.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideLeft(Point point)
        {
            double x = point.X;
            if (x < -0.001)
            {
                return true;
            }
            if (x < Epsilon)
            {
                if (PlaneOfUpperNo == 3 && ExcludeTop || PlaneOfLowerNo == 3 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Face Y = 0, plane index 4.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideBottom(Point point)
        {
            double y = point.Y;
            if (y < -0.001)
            {
                return true;
            }
            if (y < Epsilon)
            {
                if (PlaneOfUpperNo == 4 && ExcludeTop || PlaneOfLowerNo == 4 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Face X = X, plane index 5.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsOutsideRight(Point point)
        {
            double width = X;
            double value = point.X;
            if (value > width + Epsilon)
            {
                return true;
            }
            if (value > width - Epsilon)
            {
                if (PlaneOfUpperNo == 5 && ExcludeTop || PlaneOfLowerNo == 5 && ExcludeBottom)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Which ends of a clipped line the clip moved, as ClipLineResult.SW holds it: SW0 neither,
    /// SW1 the start, SW2 the end, SW3 both. It converts to and from that int.
    /// </summary>
    public struct SWCrossPoint
    {
        public static readonly SWCrossPoint SW0 = 0, SW1 = 1, SW2 = 2, SW3 = 3;

        private readonly int value;

        private SWCrossPoint(int value) { this.value = value; }

        public static implicit operator SWCrossPoint(int value) { return new SWCrossPoint(value); }

        public static implicit operator int(SWCrossPoint sw) { return sw.value; }
    }

    /// <summary>
    /// Which ends of a clipped line lie on the zone line, as ClipLineResult.IsZoneLineSW() gives it:
    /// SW0 neither, SW1 the start, SW2 the end, SW3 both.
    /// </summary>
    public struct ZoneLineSW
    {
        public static readonly ZoneLineSW SW0 = 0, SW1 = 1, SW2 = 2, SW3 = 3;

        private readonly int value;

        private ZoneLineSW(int value) { this.value = value; }

        public static implicit operator ZoneLineSW(int value) { return new ZoneLineSW(value); }

        public static implicit operator int(ZoneLineSW sw) { return sw.value; }
    }

    /// <summary>
    /// One piece of a clipped line. S and E are its ends, and lenS and lenE are their distances
    /// from the start of the line the piece was cut from, which keeps pieces from repeated clips
    /// comparable and sortable.
    /// </summary>
    public class ClipLineResult
    {
        public int SW;

        public Point S;

        public Point E;

        public double lenS;

        public double lenE;

        /// <summary>
        /// Set by Divide on the end it created, as opposed to an end moved by a clip.
        /// </summary>
        public bool DivS;

        public bool DivE;

        public bool IsZoneLineS;

        public bool IsZoneLineE;

        public ClipLineResult()
        {
        }

        public Line Line
        {
            get
            {
                var line = new Line(this.S, this.E);
                GC.KeepAlive(this);
                return line;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnLine(Point point)
        {
            bool result = Line.IsOnLine(this.S, this.E, point);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeS()
        {
            return this.SW == 1 || this.SW == 3;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeE()
        {
            return this.SW == 2 || this.SW == 3;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeSE()
        {
            return this.SW == 3;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeS()
        {
            return this.SW == 0 || this.SW == 2;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeE()
        {
            return this.SW == 0 || this.SW == 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeSE()
        {
            return this.SW == 0;
        }

        public int IsZoneLineSW()
        {
            bool isZoneLineS = this.IsZoneLineS;
            if (isZoneLineS && this.IsZoneLineE)
            {
                return 3;
            }
            if (isZoneLineS)
            {
                return 1;
            }
            return this.IsZoneLineE ? 2 : 0;
        }

        /// <summary>
        /// Copies every field except IsZoneLineS and IsZoneLineE, which stay false on the copy.
        /// </summary>
        public ClipLineResult Clone()
        {
            return new ClipLineResult()
            {
                SW = this.SW,
                S = this.S,
                E = this.E,
                lenS = this.lenS,
                lenE = this.lenE,
                DivS = this.DivS,
                DivE = this.DivE
            };
        }

        /// <summary>
        /// Splits the piece at point unless point is near either end, giving s from S to point and
        /// e from point to E. The cut end of each part is marked as moved in SW and by DivE or
        /// DivS, while the other end keeps its old moved state. Example: lenS 2 and a point 3 from
        /// S give s.lenE 5 and e.lenS 5, and an input with SW 1 gives s.SW 3 and e.SW 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Divide(Point point, ref ClipLineResult s, ref ClipLineResult e)
        {
            if (!point.IsNear(this.S) && !point.IsNear(this.E))
            {
                double length = this.S.Distance(point) + this.lenS;
                s = this.Clone();
                e = this.Clone();
                s.E = point;
                s.lenE = length;
                if (this.IsChangeS())
                {
                    s.SW = 3;
                }
                else
                {
                    s.SW = 2;
                }
                s.DivE = true;
                e.S = point;
                e.lenS = length;
                if (this.IsChangeE())
                {
                    e.SW = 3;
                }
                else
                {
                    e.SW = 1;
                }
                e.DivS = true;
                return true;
            }
            return false;
        }
    }

    [DefaultMember("Item")]
    public class ClipLineResultList : List<ClipLineResult>
    {
        /// <summary>
        /// Starts a list holding the whole line as one untouched piece measured from its own start,
        /// the form the list-form clips take as input.
        /// </summary>
        public ClipLineResultList(Line line)
        {
            var clipLineResult = new ClipLineResult();
            clipLineResult.SW = 0;
            clipLineResult.S = line.S;
            clipLineResult.E = line.E;
            clipLineResult.lenS = 0;
            clipLineResult.lenE = line.Length();
            this.Add(clipLineResult);
        }

        public ClipLineResultList(Point s, Point e)
        {
            var clipLineResult = new ClipLineResult();
            clipLineResult.SW = 0;
            clipLineResult.S = s;
            clipLineResult.E = e;
            clipLineResult.lenS = 0;
            clipLineResult.lenE = s.Distance(e);
            this.Add(clipLineResult);
        }

        public ClipLineResultList()
        {
        }

        /// <summary>
        /// index ends at the first piece that holds point, or at Count when no piece does.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnLine(Point point, ref int index)
        {
            index = 0;
            foreach (ClipLineResult clipLineResult in this)
            {
                if (clipLineResult.IsOnLine(point))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnLine(Point point)
        {
            int index = 0;
            return this.IsOnLine(point, ref index);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsSW(int sw)
        {
            foreach (ClipLineResult clipLineResult in this)
            {
                if (clipLineResult.SW != sw)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeS()
        {
            return this.ContainsSW(1) || this.ContainsSW(3);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeE()
        {
            return this.ContainsSW(2) || this.ContainsSW(3);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsChangeSE()
        {
            return this.ContainsSW(3);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeS()
        {
            return !this.IsChangeS();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeE()
        {
            return !this.IsChangeE();
        }

        /// <summary>
        /// True when any piece is untouched (SW 0), so this is not the negation of IsChangeSE.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNotChangeSE()
        {
            return this.ContainsSW(0);
        }
    }

    public class ClipArcResult
    {
        public Arc Arc;

        public ClipArcResult()
        {
        }
    }

    [DefaultMember("Item")]
    public class ClipArcResultList : List<ClipArcResult>
    {
        public ClipArcResultList(Arc arc)
        {
            var clipArcResult = new ClipArcResult();
            clipArcResult.Arc = arc;
            this.Add(clipArcResult);
        }

        public ClipArcResultList()
        {
        }
    }

    /// <summary>
    /// An arc with a Depth: the band runs depth/2 to each side of the arc along its Normal, as
    /// ClipBend builds and reads it.
    /// </summary>
    public class ClipBendResult
    {
        public Arc Arc;

        public double Depth;

        public ClipBendResult()
        {
        }
    }

    [DefaultMember("Item")]
    public class ClipBendResultList : List<ClipBendResult>
    {
        public ClipBendResultList(Arc arc, double depth)
        {
            ClipBendResult clipBendResult = new ClipBendResult();
            clipBendResult.Arc = arc;
            clipBendResult.Depth = depth;
            this.Add(clipBendResult);
        }

        public ClipBendResultList()
        {
        }
    }

    /// <summary>
    /// A clipped polyface together with the holes left in it by Combine or carried over from an
    /// earlier clip.
    /// </summary>
    public class ClipPolyfaceResult
    {
        public Polyface Polyface;

        public Point2DArrayArray Openings;

        public ClipPolyfaceResult()
        {
        }
    }

    [DefaultMember("Item")]
    public class ClipPolyfaceResultList : List<ClipPolyfaceResult>
    {
        public ClipPolyfaceResultList(Polyface polyface)
        {
            ClipPolyfaceResult clipPolyfaceResult = new ClipPolyfaceResult();
            clipPolyfaceResult.Polyface = polyface;
            // Openings starts empty so that ClipPolyface(ClipPolyfaceResult) and other callers can
            // add to it.
            clipPolyfaceResult.Openings = new Point2DArrayArray();
            this.Add(clipPolyfaceResult);
        }

        public ClipPolyfaceResultList()
        {
        }
    }
}
