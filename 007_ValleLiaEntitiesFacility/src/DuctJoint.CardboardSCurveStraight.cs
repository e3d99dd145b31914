/*
 * Computes a length for a joint by fitting pairs of arcs between the face of chained item 1 and
 * the rectangle of chained item 2, then measuring where the end tangents of one arc cross. The
 * face of item 1 becomes a local rectangle frame, and GetScurveParametersArcs is called four times
 * with every combination of its two flags, each call filling one arc pair and sharing one valid
 * flag. Four corner-to-corner edges between the two faces are built, shortened by the straight
 * allowance at both ends and split into start and end halves. A fixed sequence of blocks then
 * picks an arc pair and an edge half, based on which solves succeeded and whether item 2's centre
 * is offset along only one axis of the frame. The first tangent intersection found gives the
 * result as a distance plus the allowance; if none is found, the allowance alone is returned.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Entities.Facility
{
	public partial class DuctJoint : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport
		, ISmokeExhaustDiffuser, IIFCExportInsulationThickness
	{
        #region DestructLine
        /// <summary>
        /// Returns either a tangent-intersection distance plus straight1 or, when no tried block
        /// finds an intersection, straight1 itself. Blocks are tried in a fixed order and the first
        /// successful GetCrossPoint returns at once, so reordering the blocks changes the result
        /// whenever more than one arc pair survives.
        /// </summary>
        private double GetCardBoardSCurveStraight2(double length, double straight1)
        {
            // A negative allowance counts as none, so the edge offsets below never move behind the
            // faces. For example, -5 becomes 0, and the fallback return is then 0.
            if (straight1 < 0) straight1 = 0;

            // r is the face of chained item 1: centred on its point, facing against its direction
            // and sized to its outside width and height. Every later offset and projection is
            // measured in this frame.
            var r = new Rectangle();
            r.Center = this.get_ChainedItem(1).Point;
            // The normal is the reversed item direction, so offsets along r.Normal move away from
            // item 1 toward item 2.
            r.Normal = -this.get_ChainedItem(1).Vector;
            // r.Vector is perpendicular to both the reversed direction and item 1's normal and is
            // normalised, so it lies in the face plane. r.YVector is read from r later and is not
            // set here.
            r.Vector = Point.Cross(-this.get_ChainedItem(1).Vector, this.get_ChainedItem(1).Normal).UnitVector();
            r.Width = this.get_ChainedItem(1).Size.WOutside;
            r.Height = this.get_ChainedItem(1).Size.HOutside;

            // Only the centre of chained item 2's rectangle is used. The far corners below reuse
            // r's width, height and axes, not item 2's.
            Rectangle r1 = this.get_ChainedItem(2).GetRectangle();
            Point p11 = r1.Center;
            double width = r.Width;
            double height = r.Height;
            // These copies of r's axes feed DividePoints and the offset projections, while the
            // solve calls below read r.Width and r.Height directly.
            Point vector = r.Vector;
            Point yVector = r.YVector;
            Point normal = r.Normal;

            // a1 to a4 receive the arc pairs from the two solves whose first flag is false.
            // GetScurveParametersArcs fills each pair through ref.
            Arc a1 = new Arc(), a2 = new Arc(), a3 = new Arc(), a4 = new Arc();

            // One valid flag is passed by ref to all four solves, so any call can clear it. It is
            // shared by every pair and is not tracked per pair.
            bool valid = true;
            bool ret;
            // First solve, with both flags false, target p11 and straight1 as both allowances. ret
            // reports whether a1 and a2 were produced.
            ret = GetScurveParametersArcs(false, false, r, p11, r.Width, r.Height, straight1,  straight1, ref a1, ref a2, ref valid);
            if (ret)
            {
                var p1s1 = a1.E;
                // This compares the gap from the first arc's end to the second arc's start, taken
                // with Point.Valvavan against r.Normal, with a tolerance of -0.001. So only a
                // value below -0.001 enters the block.
                if (Point.Valvavan(a2.S - p1s1, r.Normal) < -0.001)
                {
                    // Inside this block ret is true, so the next line sets valid to true at this
                    // point.
                    valid = ret;
                }
            }
            bool ret2;
            // Second solve, with the second flag true. Its pair a3/a4 is the first one considered
            // by the selection below.
            ret2 = GetScurveParametersArcs(false, true, r, p11, r.Width, r.Height, straight1,  straight1, ref a3, ref a4, ref valid);
            if (ret2)
            {
                var p1s2 = a3.E;
                // This is the same gap check as for the first pair, applied to a3's end and a4's
                // start.
                if (Point.Valvavan(a4.S - p1s2, r.Normal) < -0.001)
                {
                    valid = ret2;
                }
            }

            // a5 to a8 hold the pairs from the two solves whose first flag is true.
            Arc a5 = new Arc(), a6 = new Arc(), a7 = new Arc(), a8 = new Arc();

            bool ret3;
            // Third solve, with flags true/false, giving a5/a6. Its success also decides which
            // edges a3/a4 and a1/a2 are tried on later.
            ret3 = GetScurveParametersArcs(true, false, r, p11, r.Width, r.Height, straight1,  straight1, ref a5, ref a6, ref valid);
            if (ret3)
            {
                var p2s1 = a5.E;
                if (Point.Valvavan(a6.S - p2s1, r.Normal) < -0.001)
                {
                    valid = ret3;
                }
            }
            bool ret4;
            // Fourth solve, with both flags true, giving a7/a8. Its result likewise gates edge 1
            // for a3/a4 and edge 2 for a1/a2.
            ret4 = GetScurveParametersArcs(true, true, r, p11, r.Width, r.Height, straight1,  straight1, ref a7, ref a8, ref valid);

            if (ret4)
            {
                var p2s2 = a7.E;
                if (Point.Valvavan(a8.S - p2s2, r.Normal) < -0.001)
                {
                    valid = ret4;
                }
            }

            // Once all four solves have run, a cleared valid flag discards every pair. No
            // selection block can then run, and the method returns straight1.
            if (!valid)
            {
                ret = false;
                ret2 = false;
                ret3 = false;
                ret4 = false;
            }

            // Arcs gathers the surviving pairs in solve order, two arcs for each successful solve.
            List<Arc> Arcs = new List<Arc>();
            if (ret) { Arcs.Add(a1);Arcs.Add(a2); }
            if (ret2) { Arcs.Add(a3); Arcs.Add(a4); }
            if (ret3) { Arcs.Add(a5); Arcs.Add(a6); }
            if (ret4) { Arcs.Add(a7); Arcs.Add(a8); }

            // Each edge runs from a corner of r, pushed straight1 forward along r.Normal, to a
            // corner of an equal-sized rectangle centred on p11, pulled straight1 back against
            // r.Normal. With straight1 = 50, each edge starts 50 in front of face r and ends 50
            // short of the plane through p11 across r.Normal.
            Line edge1 = new Line();
            edge1.S = r.get_Edge(0) + r.Normal * straight1;
            // The far corner for edge 1 is p11 plus half the height along YVector and half the
            // width along Vector. Edges 2 to 4 use the other three sign combinations.
            edge1.E = p11 + (r.YVector * height * 0.5 + r.Vector * width * 0.5) - r.Normal * straight1;

            Line edge2 = new Line();
            edge2.S = r.get_Edge(1) + r.Normal * straight1;
            edge2.E = p11 + (-r.Vector * width * 0.5 + r.YVector * height * 0.5) - r.Normal * straight1;

            Line edge3 = new Line();
            edge3.S = r.get_Edge(2) + r.Normal * straight1;
            edge3.E = p11 + (-r.Vector * width * 0.5 - r.YVector * height * 0.5) - r.Normal * straight1;

            Line edge4 = new Line();
            edge4.S = r.get_Edge(3) + r.Normal * straight1;
            edge4.E = p11 + (r.Vector * width * 0.5 - r.YVector * height * 0.5) - r.Normal * straight1;

            // The mdp halves run from an edge's start to its midpoint, and the mdl halves from the
            // midpoint to the end. The first arc of a pair is always measured against a start half
            // and the second arc against an end half.
            var mdp1 = new Line(edge1.S, edge1.Middle);
            var mdp2 = new Line(edge2.S, edge2.Middle);
            var mdp3 = new Line(edge3.S, edge3.Middle);
            var mdp4 = new Line(edge4.S, edge4.Middle);

            var mdl1 = new Line(edge1.Middle, edge1.E);
            var mdl2 = new Line(edge2.Middle, edge2.E);
            var mdl3 = new Line(edge3.Middle, edge3.E);
            var mdl4 = new Line(edge4.Middle, edge4.E);

            // len and len2 are p11's offsets from r's centre, taken with Point.Valvavan against
            // yVector and vector. They decide which start-angle rule each block applies.
            var len = Point.Valvavan(p11 - r.Center, yVector);
            var len2 = Point.Valvavan(p11 - r.Center, vector);
            // There are two groups, tried in order. The first uses a3/a4, or else a5/a6 and a7/a8,
            // on edges 4 and 1. The second uses a1/a2, or else a5/a6 and a7/a8, on edges 3 and 2.
            // A group that finds no crossing falls through to the next.
            if (ret2)
            {
                // With a3/a4 present, edge 4 is tried when the third solve failed, and edge 1
                // further down when the fourth solve failed. Both can run in turn when neither
                // solve succeeded.
                if (!ret3)
                {
                    // && binds tighter than ||, so this holds only when p11 lies purely along
                    // +vector or purely along +yVector. For example, len2 = 200 and len = 0 give
                    // true, while len2 = 200 with len = 30, or len2 = -200 with len = 0, give
                    // false.
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // DividePoints runs before the angle check, so it runs even when the block
                        // is then skipped. Only its first and last points are read, and an empty
                        // list would make the indexing below throw.
                        var ptsp = this.DividePoints(a3, mdp4, normal, vector, 1);
                        // In the aligned case, a3 is measured only when its start angle is not
                        // near zero. Otherwise control passes on to a4.
                        if (!a3.StartAngle.IsNearZero())
                        {
                            // v4 is perpendicular to a3's normal and to its start radius, and v3
                            // likewise at its end, so they point along the arc's tangents at its
                            // two ends.
                            var l11 = new Line();
                            var v = a3.S - a3.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a3.Normal, pv11);
                            v = a3.E - a3.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a3.Normal, pv14);
                            // p3 and p23 are one step along each tangent from the anchor points.
                            // They only give GetCrossPoint a direction for each of the two lines.
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            // The line from the first point along v4 is intersected with the line
                            // from the last point along v3. GetCrossPoint fills l11 by ref, and a
                            // false return lets the next candidate run.
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                // The result is the distance from the crossing l11.E to edge 4's
                                // start corner, plus straight1. A crossing 120 from mdp4.S with
                                // straight1 = 50 returns 170.
                                var len11 = l11.E.Distance(mdp4.S) + straight1;
                                return len11;
                            }
                        }
                        // a4 is matched with the end half, so its distance is measured to mdl4.E,
                        // the corner near p11, instead of the start corner.
                        var ptsl = this.DividePoints(a4, mdl4, normal, vector, 1);
                        if (!a4.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a4.S - a4.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a4.Normal, pv11);
                            v = a4.E - a4.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a4.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                // This adds the straight allowance again, so the straight part at
                                // the p11 end is counted in the result.
                                var len11 = l11.E.Distance(mdl4.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case the steps are the same, but a3 and a4 are
                        // measured only when their start angle is near zero.
                        var ptsp = this.DividePoints(a3, mdp4, normal, vector, 1);
                        // This is the reverse of the aligned rule above. A given arc is therefore
                        // measured in exactly one of the two cases.
                        if (a3.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a3.S - a3.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a3.Normal, pv11);
                            v = a3.E - a3.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a3.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp4.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a4, mdl4, normal, vector, 1);
                        if (a4.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a4.S - a4.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a4.Normal, pv11);
                            v = a4.E - a4.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a4.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl4.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
                // Edge 1 is reached for a3/a4 only when the fourth solve failed and the edge 4
                // attempt returned nothing.
                if (!ret4)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // Edge 1's start half pairs with a3, and its end half with a4 below. The
                        // rest of the steps mirror the edge 4 block.
                        var ptsp = this.DividePoints(a3, mdp1, normal, vector, 1);
                        if (!a3.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a3.S - a3.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a3.Normal, pv11);
                            v = a3.E - a3.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a3.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                // For edge 1, a3's distance is measured to the start corner, and
                                // a4's to the far corner mdl1.E further down.
                                var len11 = l11.E.Distance(mdp1.S) + straight1;
                                return len11;
                            }
                        }
                        // If a3 gave no crossing, a4 is tried on the end half of edge 1.
                        var ptsl = this.DividePoints(a4, mdl1, normal, vector, 1);
                        if (!a4.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a4.S - a4.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a4.Normal, pv11);
                            v = a4.E - a4.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a4.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl1.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, only arcs with a near-zero start angle are
                        // measured here, as on edge 4.
                        var ptsp = this.DividePoints(a3, mdp1, normal, vector, 1);
                        if (a3.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a3.S - a3.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a3.Normal, pv11);
                            v = a3.E - a3.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a3.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp1.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a4, mdl1, normal, vector, 1);
                        if (a4.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a4.S - a4.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a4.Normal, pv11);
                            v = a4.E - a4.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a4.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl1.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a3/a4, this group turns to the first-flag-true pairs: a5/a6 on edge 4
                // when the third solve succeeded, then a7/a8 on edge 1 when the fourth did.
                if (ret3)
                {
                    // The rule is reversed here: in the aligned case a5 and a6 are measured only
                    // when their start angle is near zero.
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        var ptsp = this.DividePoints(a5, mdp4, normal, vector, 1);
                        // The tangent construction and distance are the same as for a3. Only the
                        // arc and the start-angle condition differ.
                        if (a5.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a5.S - a5.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a5.Normal, pv11);
                            v = a5.E - a5.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a5.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp4.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a6, mdl4, normal, vector, 1);
                        if (a6.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a6.S - a6.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a6.Normal, pv11);
                            v = a6.E - a6.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a6.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl4.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, a5 and a6 are measured only when their start
                        // angle is away from zero.
                        var ptsp = this.DividePoints(a5, mdp4, normal, vector, 1);
                        if (!a5.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a5.S - a5.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a5.Normal, pv11);
                            v = a5.E - a5.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a5.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp4.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a6, mdl4, normal, vector, 1);
                        if (!a6.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a6.S - a6.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a6.Normal, pv11);
                            v = a6.E - a6.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a6.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl4.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }

                // a7/a8 go on edge 1. Like a3/a4, they need a non-zero start angle when aligned
                // and a near-zero one otherwise.
                if (ret4)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        var ptsp = this.DividePoints(a7, mdp1, normal, vector, 1);
                        // When aligned, a7 is skipped if its start angle is near zero, and a8 is
                        // then tried on edge 1's end half.
                        if (!a7.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a7.S - a7.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a7.Normal, pv11);
                            v = a7.E - a7.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a7.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp1.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a8, mdl1, normal, vector, 1);
                        if (!a8.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a8.S - a8.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a8.Normal, pv11);
                            v = a8.E - a8.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a8.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl1.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, only a near-zero start angle lets a7 and a8 be
                        // measured.
                        var ptsp = this.DividePoints(a7, mdp1, normal, vector, 1);
                        if (a7.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a7.S - a7.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a7.Normal, pv11);
                            v = a7.E - a7.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a7.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp1.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a8, mdl1, normal, vector, 1);
                        if (a8.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a8.S - a8.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a8.Normal, pv11);
                            v = a8.E - a8.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a8.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl1.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
            }

            // The second group is reached only when the first returned nothing. It uses a1/a2 from
            // the first solve on edges 3 and 2, or the first-flag-true pairs when the first solve
            // failed.
            if (ret)
            {
                // Edge 3 is used for a1/a2 when the third solve failed. When aligned, only a
                // near-zero start angle is measured, the opposite of a3/a4 on edge 4.
                if (!ret3)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // a1 is matched with edge 3's start half, so its distance is taken to
                        // mdp3.S.
                        var ptsp = this.DividePoints(a1, mdp3, normal, vector, 1);
                        if (a1.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a1.S - a1.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a1.Normal, pv11);
                            v = a1.E - a1.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a1.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp3.S) + straight1;
                                return len11;
                            }
                        }
                        // If a1 gave no crossing, a2 is tried against edge 3's end half and
                        // measured to its far corner mdl3.E.
                        var ptsl = this.DividePoints(a2, mdl3, normal, vector, 1);
                        if (a2.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a2.S - a2.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a2.Normal, pv11);
                            v = a2.E - a2.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a2.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl3.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, only arcs whose start angle is away from zero
                        // are measured.
                        var ptsp = this.DividePoints(a1, mdp3, normal, vector, 1);
                        if (!a1.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a1.S - a1.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a1.Normal, pv11);
                            v = a1.E - a1.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a1.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp3.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a2, mdl3, normal, vector, 1);
                        if (!a2.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a2.S - a2.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a2.Normal, pv11);
                            v = a2.E - a2.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a2.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl3.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
                // Edge 2 is used for a1/a2 when the fourth solve failed, with the same start-angle
                // rule as edge 3. It runs after the edge 3 attempt when both solves failed.
                if (!ret4)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // This is the aligned case for edge 2: a1 needs a near-zero start angle,
                        // and its distance is measured to mdp2.S.
                        var ptsp = this.DividePoints(a1, mdp2, normal, vector, 1);
                        if (a1.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a1.S - a1.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a1.Normal, pv11);
                            v = a1.E - a1.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a1.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp2.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a2, mdl2, normal, vector, 1);
                        if (a2.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a2.S - a2.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a2.Normal, pv11);
                            v = a2.E - a2.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a2.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl2.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, a1 and a2 are measured on edge 2 only when
                        // their start angle is not near zero.
                        var ptsp = this.DividePoints(a1, mdp2, normal, vector, 1);
                        if (!a1.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a1.S - a1.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a1.Normal, pv11);
                            v = a1.E - a1.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a1.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp2.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a2, mdl2, normal, vector, 1);
                        if (!a2.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a2.S - a2.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a2.Normal, pv11);
                            v = a2.E - a2.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a2.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl2.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
            }
            else
            {
                // a5/a6 go on edge 3 and a7/a8 on edge 2, with the same start-angle rules those
                // pairs follow in the first group.
                if (ret3)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // When aligned, a5 needs a near-zero start angle, and its distance is
                        // taken to edge 3's start corner.
                        var ptsp = this.DividePoints(a5, mdp3, normal, vector, 1);
                        if (a5.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a5.S - a5.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a5.Normal, pv11);
                            v = a5.E - a5.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a5.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp3.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a6, mdl3, normal, vector, 1);
                        if (a6.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a6.S - a6.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a6.Normal, pv11);
                            v = a6.E - a6.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a6.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl3.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, a5 and a6 need a start angle away from zero.
                        var ptsp = this.DividePoints(a5, mdp3, normal, vector, 1);
                        if (!a5.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a5.S - a5.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a5.Normal, pv11);
                            v = a5.E - a5.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a5.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp3.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a6, mdl3, normal, vector, 1);
                        if (!a6.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a6.S - a6.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a6.Normal, pv11);
                            v = a6.E - a6.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a6.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl3.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }

                // a7/a8 are tried on edge 2 only when the fourth solve succeeded and nothing
                // earlier returned.
                if (ret4)
                {
                    if (len2 > 0 && !Calc.IsNearZero(len2) && Calc.IsNearZero(len) || len > 0 && !Calc.IsNearZero(len) && Calc.IsNearZero(len2))
                    {
                        // When aligned, a7 and a8 need a start angle away from zero, and the
                        // distances go to mdp2.S and mdl2.E.
                        var ptsp = this.DividePoints(a7, mdp2, normal, vector, 1);
                        if (!a7.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a7.S - a7.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a7.Normal, pv11);
                            v = a7.E - a7.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a7.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp2.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a8, mdl2, normal, vector, 1);
                        if (!a8.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a8.S - a8.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a8.Normal, pv11);
                            v = a8.E - a8.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a8.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl2.E) + straight1;
                                return len11;
                            }
                        }
                    }
                    else
                    {
                        // In the non-aligned case, a7 and a8 are measured only when their start
                        // angle is near zero.
                        var ptsp = this.DividePoints(a7, mdp2, normal, vector, 1);
                        if (a7.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a7.S - a7.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a7.Normal, pv11);
                            v = a7.E - a7.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a7.Normal, pv14);
                            var p3 = ptsp[ptsp.Count - 1] + v3;
                            var p13 = ptsp[ptsp.Count - 1];
                            var p23 = ptsp[0] + v4;
                            if (Line.GetCrossPoint(ptsp[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdp2.S) + straight1;
                                return len11;
                            }
                        }
                        var ptsl = this.DividePoints(a8, mdl2, normal, vector, 1);
                        if (a8.StartAngle.IsNearZero())
                        {
                            var l11 = new Line();
                            var v = a8.S - a8.Center;
                            var pv11 = v.UnitVector();
                            var v4 = Point.Cross(a8.Normal, pv11);
                            v = a8.E - a8.Center;
                            var pv14 = v.UnitVector();
                            var v3 = Point.Cross(a8.Normal, pv14);
                            var p3 = ptsl[ptsl.Count - 1] + v3;
                            var p13 = ptsl[ptsl.Count - 1];
                            var p23 = ptsl[0] + v4;
                            if (Line.GetCrossPoint(ptsl[0], p23, p13, p3, ref l11))
                            {
                                var len11 = l11.E.Distance(mdl2.E) + straight1;
                                return len11;
                            }
                        }
                    }
                }
            }

            // This is reached when the solves were rejected or no tried tangent pair crossed. The
            // result is then the straight allowance alone, already clamped to at least 0.
            return straight1;
        }
        #endregion
    }
}
