/*
 * Extends ContainerNode with four operations on a node's connections and on its movement object.
 * GetMoveCorrectionData follows the straight chains that leave the node's main node through up to
 * four usable ports. It trims their end lines against wedge sides and derives an XY angle and a
 * correction length from two of those chains. CreateSleeveCreatePurposeData looks up the node's
 * database entity and packs its purpose and endpoint line into a RouteItem. CEQ_SetOrderBranchNode
 * rebuilds the parent and branch lists, with their port numbers, in an order the caller gives.
 * ChangeMovementClass swaps the movement for an instance of another class and carries over its
 * shape type, alignment info and reverse flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public partial class ContainerNode
    {
        /// <summary>
        /// Returns true with angle and length written, or false with both ref values left as passed
        /// in; every path that writes angle also returns true. Chain one's direction, transformed
        /// by mat, gives the angle. The length comes from chain two's length, or from the offset
        /// between the two chains' end points, scaled by the horizontal share of chain one's line.
        /// </summary>
        public bool GetMoveCorrectionData(Matrix mat, ChainedItems items, ref double angle, ref double length)
        {
            ContainerNode mainNode;
            // Route, junction and wedge nodes get no correction; only other movement kinds go on
            // to the port scan.
            if (movement.IsRoute() || movement.IsJunction() || this.IsWedgeNode())
            {
                return false;
            }

            if (items == null || items.Count == 0)
            {
                return false;
            }

            mainNode = GetMainNode();

            int count;
            short[] portList;
            count = 0;
            // Collects, in the order 1, 2, 3, 4, the main node's ports whose chained item exists
            // and is not an extend item; slots not filled stay 0. Example: if only ports 1 and 3
            // qualify, portList is {1, 3, 0, 0}. The fourth slot does not advance count because
            // nothing is stored after it.
            portList = new short[4] {0, 0, 0, 0};

            if (mainNode.portNo.Contains(1))
            {
                if (items[1] != null && items[1].IsExtend() == false)
                {
                    portList[0] = 1;
                    count = count + 1;
                }
            }
            if (mainNode.portNo.Contains(2))
            {
                if (items[2] != null && items[2].IsExtend() == false)
                {
                    portList[count] = 2;
                    count = count + 1;
                }
            }
            if (mainNode.portNo.Contains(3))
            {
                if (items[3] != null && items[3].IsExtend() == false)
                {
                    portList[count] = 3;
                    count = count + 1;
                }
            }
            if (mainNode.portNo.Contains(4))
            {
                if (items[4] != null && items[4].IsExtend() == false)
                {
                    portList[count] = 4;
                }
            }

            List<ContainerNode> list1;
            List<ContainerNode> list2;
            ContainerNode node1;
            ContainerNode node2;
            ContainerNode node;
            double length1;
            double length2;
            Line line1;
            Line line2;

            // Chain one starts at the node on the first qualifying port; without it there is
            // nothing to correct.
            ContainerNode firstNode = mainNode.GetNodeOfPortNoSide(portList[0]);
            if (firstNode == null)
            {
                return false;
            }
            list1 = new List<ContainerNode>();
            // Fills list1 with the straight run of nodes from firstNode, leading away from
            // mainNode; a run of fewer than two nodes counts as no usable chain.
            firstNode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(mainNode, ref list1);
            if (list1 == null)
            {
                return false;
            }

            if (list1.Count < 2)
            {
                return false;
            }

            // With mainNode at index 0, list1[0] is the near end used by the side tests below, and
            // the last element is the far end.
            list1.Insert(0, mainNode);

            length1 = 0;
            node1 = null;
            // length1 is the sum of all route segment lengths in the chain, and node1 is the first
            // route found, the one nearest mainNode.
            foreach (ContainerNode temp in list1)
            {
                if (temp.movement.IsRoute())
                {
                    Line ln = temp.movement.GetLine();
                    length1 += ln.Length();
                    if (node1 == null)
                    {
                        node1 = temp;
                    }
                }
            }
            if (node1 == null)
            {
                return false;
            }

            line1 = node1.movement.GetLine();

            // If the far end belongs to a wedge whose parent route is not node1, line1 is cut
            // where the wedge's lower vector line crosses it. The start is replaced when node1's
            // parent is not mainNode and the end otherwise, and length1 then becomes the trimmed
            // line's length alone, replacing the sum.
            node = list1[list1.Count - 1].GetWedgeParentRouteNode();
            if (node != null && object.ReferenceEquals(node, node1) == false)
            {
                Line sideLine;
                Line cp;

                sideLine = node.movement.GetLowerVectorLine();
                cp = new Line();
                if (Line.GetCrossPoint(sideLine.S, sideLine.E, line1.S, line1.E, ref cp))
                {
                    node = list1[0];
                    if (object.ReferenceEquals(node1.parent, node) == false)
                    {
                        line1.S = cp.E;
                    }
                    else
                    {
                        line1.E = cp.E;
                    }

                    length1 = line1.Length();
                }
            }

            ContainerNode secondNode = mainNode.GetNodeOfPortNoSide(portList[1]);
            // With only one chain, the angle comes from node1's direction after mat; a direction
            // parallel to Z has no XY angle, so the method fails instead.
            if (secondNode == null)
            {
                Point vector;
                vector = node1.movement.Vector;
                vector *= mat;
                vector = vector.UnitVector();
                if (vector.IsParallel(Point.ZVector) == false)
                {
                    angle = vector.AngleXY();
                    length = 0;
                    return true;
                }

                return false;
            }
            list2 = new List<ContainerNode>();
            secondNode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(mainNode, ref list2);
            if (list2 == null)
            {
                return false;
            }

            if (list2.Count < 2)
            {
                return false;
            }

            list2.Insert(0, mainNode);

            length2 = 0;
            node2 = null;
            // Unlike chain one, node2 ends up as the last route in the list, the one farthest from
            // mainNode.
            foreach (ContainerNode temp in list2)
            {
                if (temp.movement.IsRoute())
                {
                    Line ln = temp.movement.GetLine();
                    length2 += ln.Length();
                    node2 = temp;
                }
            }
            if (node2 == null)
            {
                return false;
            }

            line2 = node2.movement.GetLine();

            // For chain two, a wedge cut adds the cut distance to length2 instead of replacing it.
            // Example: line2.S at (0,0,0) and the crossing at (0,2,0) with node2's parent being
            // the far end node give length2 + 2, and line2.S moves to the crossing.
            node = list2[list2.Count - 1].GetWedgeParentRouteNode();
            if (node != null && object.ReferenceEquals(node, node2) == false)
            {
                Line sideLine;
                Line cp;
                Point diff;

                sideLine = node.movement.GetLowerVectorLine();
                cp = new Line();
                if (Line.GetCrossPoint(sideLine.S, sideLine.E, line2.S, line2.E, ref cp))
                {
                    node = list2[list2.Count - 1];
                    if (object.ReferenceEquals(node2.parent, node))
                    {
                        diff = line2.S - cp.E;
                        length2 = diff.Length() + length2;
                        line2.S = cp.E;
                    }
                    else
                    {
                        diff = line2.E - cp.E;
                        length2 = diff.Length() + length2;
                        line2.E = cp.E;
                    }
                }
            }

            // The parent link is counted together with the branch links, so a sum above two means
            // the main node joins three or more chains.
            int localCount;
            if (mainNode.parent != null)
            {
                localCount = 1;
            }
            else
            {
                localCount = 0;
            }

            // At such a junction the first two chains must be parallel, or the method fails. The
            // third port's chain then replaces chain two as the source of length2 and line2. A
            // fourth chain, if present, must have a length near length2 per Calc.IsNearValue.
            if (mainNode.BranchNodeCount + localCount > 2)
            {
                Point vector;

                vector = node2.movement.Vector;
                if (node1.movement.Vector.IsParallel(vector) == false)
                {
                    return false;
                }

                ContainerNode thirdNode = mainNode.GetNodeOfPortNoSide(portList[2]);
                if (thirdNode == null)
                {
                    return false;
                }

                list2 = new List<ContainerNode>();
                thirdNode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(mainNode, ref list2);
                if (list2 == null)
                {
                    return false;
                }

                if (list2.Count < 2)
                {
                    return false;
                }

                list2.Insert(0, mainNode);

                length2 = 0;
                node2 = null;
                foreach (ContainerNode temp in list2)
                {
                    if (temp.movement.IsRoute())
                    {
                        Line ln = temp.movement.GetLine();
                        length2 += ln.Length();
                        node2 = temp;
                    }
                }
                if (node2 == null)
                {
                    return false;
                }

                line2 = node2.movement.GetLine();

                node = list2[list2.Count - 1].GetWedgeParentRouteNode();
                if (node != null && object.ReferenceEquals(node, node2) == false)
                {
                    Line sideLine;
                    Line cp;
                    Point diff;

                    sideLine = node.movement.GetLowerVectorLine();
                    cp = new Line();
                    if (Line.GetCrossPoint(sideLine.S, sideLine.E, line2.S, line2.E, ref cp))
                    {
                        node = list2[list2.Count - 1];
                        if (object.ReferenceEquals(node2.parent, node))
                        {
                            diff = line2.S - cp.E;
                            length2 = diff.Length() + length2;
                            line2.S = cp.E;
                        }
                        else
                        {
                            diff = line2.E - cp.E;
                            length2 = diff.Length() + length2;
                            line2.E = cp.E;
                        }
                    }
                }

                ContainerNode fourthNode = mainNode.GetNodeOfPortNoSide(portList[3]);
                if (fourthNode != null)
                {
                    List<ContainerNode> list4;
                    ContainerNode node4;
                    double length4;
                    Line line4;

                    // list4 gets no mainNode prefix and its line is never changed; only length4 is
                    // computed for the comparison with length2.
                    list4 = new List<ContainerNode>();
                    fourthNode.GetNodes_StraightNodeToJointSSNodeOfOtherNodeSide(mainNode, ref list4);
                    if (list4 == null)
                    {
                        return false;
                    }

                    if (list4.Count < 2)
                    {
                        return false;
                    }

                    length4 = 0;
                    node4 = null;
                    foreach (ContainerNode temp in list4)
                    {
                        if (temp.movement.IsRoute())
                        {
                            Line ln = temp.movement.GetLine();
                            length4 += ln.Length();
                            node4 = temp;
                        }
                    }
                    if (node4 == null)
                    {
                        return false;
                    }

                    line4 = node4.movement.GetLine();

                    node = list4[list4.Count - 1].GetWedgeParentRouteNode();
                    if (node != null && object.ReferenceEquals(node, node4) == false)
                    {
                        Line sideLine;
                        Line cp;
                        Point diff;

                        sideLine = node.movement.GetLowerVectorLine();
                        cp = new Line();
                        if (Line.GetCrossPoint(sideLine.S, sideLine.E, line4.S, line4.E, ref cp))
                        {
                            node = list4[list4.Count - 1];
                            if (object.ReferenceEquals(node4.parent, node))
                            {
                                diff = line4.S - cp.E;
                                length4 = diff.Length() + length4;
                            }
                            else
                            {
                                diff = line4.E - cp.E;
                                length4 = diff.Length() + length4;
                            }
                        }
                    }

                    // A fourth chain whose length differs from the third one's makes the whole
                    // correction fail.
                    if (Calc.IsNearValue(length4, length2) == false)
                    {
                        return false;
                    }
                }
            }
            else if (node1.movement.Vector.IsParallel(node2.movement.Vector) == false &&
                list1.Count > 2 && list2.Count > 2)
            {
                // Two chains meeting at an angle, each with more than two nodes: this block
                // decides which chain becomes chain one, the one whose direction sets the angle
                // and whose end becomes p1.
                ContainerNode node1a;
                ContainerNode node2a;
                short sa, sb;
                bool decided;
                bool swap;

                // Because mainNode was inserted at index 0 of both lists, these picks take each
                // chain's far end node and the port on it that faces back along the chain.
                node1a = list1[0];
                sb = (short)list1[0].GetPortNo(list1[1]);
                if (object.ReferenceEquals(list1[0], mainNode))
                {
                    node1a = list1[list1.Count - 1];
                    sb = (short)list1[list1.Count - 1].GetPortNo(list1[list1.Count - 2]);
                }

                node2a = list2[0];
                sa = (short)list2[0].GetPortNo(list2[1]);
                if (object.ReferenceEquals(list2[0], mainNode))
                {
                    node2a = list2[list2.Count - 1];
                    sa = (short)list2[list2.Count - 1].GetPortNo(list2[list2.Count - 2]);
                }

                decided = false;
                swap = false;
                // The far node of the shorter chain is tried first. It qualifies if it can change
                // parts and turn, and if it has at most two connections, faces back through port 3
                // or higher, or is neither a T nor an X shape.
                if (length1 < length2)
                {
                    if (node1a.movement.CanChangeParts() && node1a.movement.CanTurn())
                    {
                        int localCount4;
                        if (node1a.parent != null)
                        {
                            localCount4 = 1;
                        }
                        else
                        {
                            localCount4 = 0;
                        }

                        if (node1a.BranchNodeCount + localCount4 <= 2 ||
                            sb >= 3 ||
                            (node1a.IsShapeT() == false && node1a.IsShapeX() == false))
                        {
                            decided = true;
                            // A shape type containing "90" on node1a, with a main node and a
                            // turnable node2a whose shape types lack "90", keeps the order.
                            // Otherwise the order is swapped, unless the main node and node2a
                            // contain "45" and node1a does not.
                            if (node1a.movement.ShapeType.Contains("90") &&
                                mainNode.movement.ShapeType.Contains("90") == false &&
                                node2a.movement.CanChangeParts() && node2a.movement.CanTurn() &&
                                node2a.movement.ShapeType.Contains("90") == false)
                            {
                                swap = false;
                            }
                            else
                            {
                                swap = (mainNode.movement.ShapeType.Contains("45") &&
                                        node2a.movement.ShapeType.Contains("45") &&
                                        node1a.movement.ShapeType.Contains("45") == false) == false;
                            }
                        }
                    }

                    // If the shorter chain cannot take the turn, the other far node must be able
                    // to change parts and turn, and the main node's shape type must not contain
                    // "90"; the order then stays as it is.
                    if (decided == false)
                    {
                        if (node2a.movement.CanChangeParts() == false ||
                            node2a.movement.CanTurn() == false)
                        {
                            return false;
                        }

                        if (mainNode.movement.ShapeType.Contains("90"))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Mirror of the branch above, for the case where chain two is not longer; here
                    // a true result for swap moves chain two into the chain one role.
                    if (node2a.movement.CanChangeParts() && node2a.movement.CanTurn())
                    {
                        int localCount2;
                        if (node2a.parent != null)
                        {
                            localCount2 = 1;
                        }
                        else
                        {
                            localCount2 = 0;
                        }

                        if (node2a.BranchNodeCount + localCount2 <= 2 ||
                            sa >= 3 ||
                            (node2a.IsShapeT() == false && node2a.IsShapeX() == false))
                        {
                            decided = true;
                            if (node2a.movement.ShapeType.Contains("90") &&
                                mainNode.movement.ShapeType.Contains("90") == false &&
                                node1a.movement.CanChangeParts() && node1a.movement.CanTurn() &&
                                node1a.movement.ShapeType.Contains("90") == false)
                            {
                                swap = true;
                            }
                            else
                            {
                                swap = mainNode.movement.ShapeType.Contains("45") &&
                                       node1a.movement.ShapeType.Contains("45") &&
                                       node2a.movement.ShapeType.Contains("45") == false;
                            }
                        }
                    }

                    // The fallback here demands the same abilities from node1a and, unlike the
                    // other branch, always swaps.
                    if (decided == false)
                    {
                        if (node1a.movement.CanChangeParts() == false ||
                            node1a.movement.CanTurn() == false)
                        {
                            return false;
                        }

                        if (mainNode.movement.ShapeType.Contains("90"))
                        {
                            return false;
                        }

                        swap = true;
                    }
                }

                // Swapping exchanges the lists, then recomputes node1 as the first route with its
                // wedge-trimmed line1, and node2, length2 and line2 for the new chain two; length1
                // is not read after this point.
                if (swap)
                {
                    List<ContainerNode> list5;
                    list5 = list2;
                    list2 = list1;
                    list1 = list5;

                    node1 = null;
                    foreach (ContainerNode temp in list1)
                    {
                        if (temp.movement.IsRoute())
                        {
                            if (node1 == null)
                            {
                                node1 = temp;
                            }
                        }
                    }
                    if (node1 == null)
                    {
                        return false;
                    }

                    line1 = node1.movement.GetLine();

                    node = list1[list1.Count - 1].GetWedgeParentRouteNode();
                    if (node != null && object.ReferenceEquals(node, node1) == false)
                    {
                        Line sideLine;
                        Line cp;
                        sideLine = node.movement.GetLowerVectorLine();
                        cp = new Line();
                        if (Line.GetCrossPoint(sideLine.S, sideLine.E, line1.S, line1.E, ref cp))
                        {
                            node = list1[0];
                            if (object.ReferenceEquals(node1.parent, node) == false)
                            {
                                line1.S = cp.E;
                            }
                            else
                            {
                                line1.E = cp.E;
                            }
                        }
                    }

                    length2 = 0;
                    node2 = null;

                    foreach (ContainerNode temp in list2)
                    {
                        if (temp.movement.IsRoute())
                        {
                            Line ln = temp.movement.GetLine();
                            length2 += ln.Length();
                            node2 = temp;
                        }
                    }
                    if (node2 == null)
                    {
                        return false;
                    }

                    line2 = node2.movement.GetLine();

                    node = list2[list2.Count - 1].GetWedgeParentRouteNode();
                    if (node != null && object.ReferenceEquals(node, node2) == false)
                    {
                        Line sideLine;
                        Line cp;
                        Point diff;
                        sideLine = node.movement.GetLowerVectorLine();
                        cp = new Line();
                        if (Line.GetCrossPoint(sideLine.S, sideLine.E, line2.S, line2.E, ref cp))
                        {
                            node = list2[list2.Count - 1];
                            if (object.ReferenceEquals(node2.parent, node))
                            {
                                diff = line2.S - cp.E;
                                length2 = diff.Length() + length2;
                                line2.S = cp.E;
                            }
                            else
                            {
                                diff = line2.E - cp.E;
                                length2 = diff.Length() + length2;
                                line2.E = cp.E;
                            }
                        }
                    }
                }
            }

            Point vector6, vector5;
            Point p1, p2;
            double tmpLength;
            bool equate;

            // Both chain directions are taken through mat and normalised; the angle uses chain one
            // unless it is vertical, and a second vertical chain leaves no usable direction.
            vector5 = node1.movement.Vector;
            vector5 *= mat;
            vector5 = vector5.UnitVector();
            vector6 = node2.movement.Vector;
            vector6 *= mat;
            vector6 = vector6.UnitVector();
            if (vector5.IsParallel(Point.ZVector) == false)
            {
                angle = vector5.AngleXY();
            }
            else
            {
                if (vector6.IsParallel(Point.ZVector))
                {
                    return false;
                }

                angle = vector6.AngleXY();
            }

            Point vector7;
            vector7 = node2.movement.XYVector;
            // When the chains are parallel in XY, or either one is vertical, there is no sideways
            // offset to measure, so only the angle is returned and the length is 0.
            if (node1.movement.XYVector.IsParallel(vector7) ||
                vector5.IsParallel(Point.ZVector) ||
                vector6.IsParallel(Point.ZVector) ||
                vector5.IsParallelXY(vector6))
            {
                length = 0;
                return true;
            }
            // p1 is the end of line1 picked by IsNodeSide against list1[0], which is mainNode; p2
            // is the end of line2 picked against chain two's far end node.
            if (node1.IsNodeSide(list1[0], node1.parent))
            {
                p1 = line1.S;
            }
            else
            {
                p1 = line1.E;
            }

            if (node2.IsNodeSide(list2[list2.Count - 1], node2.parent))
            {
                p2 = line2.S;
            }
            else
            {
                p2 = line2.E;
            }

            tmpLength = 0;
            string key;
            double tiltMax;
            Point vector10;
            Point vector11;
            Point vector8;
            Point wp;
            Point pr;
            Point nv;
            double wl;
            // The tilt limit comes from the application settings and defaults to 2. Below that
            // limit, the height gap is kept in tmpLength and p2 is lifted to p1's height. Example:
            // p1.Z 10 and p2.Z 9.5 give a tmpLength of 0.5 and a p2.Z of 10.
            key = "StaticSettings.Facility.TiltMax";
            tiltMax = ValleLia.Application.Settings.GetDouble(key, 2);
            if ((p1 - p2).Tilt() < tiltMax)
            {
                double z;
                z = p1.Z;
                tmpLength = z - p2.Z;
                p2.Z = z;
            }

            // pr is p2 projected onto the line through p1 along node1's XY direction, so p1 - pr
            // is the offset along chain one.
            vector8 = node1.movement.XYVector;
            wp = p1 + vector8;
            pr = Line.Project(p1, wp, p2);
            // The ratio of line1's horizontal length after mat to its true length turns lengths
            // along the chain into horizontal ones. Example: a line from (0,0,0) to (3,0,4) with
            // an identity mat gives 3 / 5 = 0.6.
            double wp1_length;
            Point p1p2;
            p1p2 = (line1.S * mat) - (line1.E * mat);
            wp1_length = p1p2.LengthXY();
            wl = line1.Length();
            // If p2 projects onto p1 within 0.02, the length is length2 scaled by the ratio; a
            // length2 of 10 with a ratio of 0.6 gives 6. For a vertical line1, the height gap is
            // subtracted or added according to the flag set by IsParallel, with the sense flipped
            // when IsNodeSide is true for list1[0].
            if (pr.IsNear(p1, 0.02))
            {
                length = (wp1_length / wl) * length2;
                equate = false;
                vector10 = Point.ZVector;
                vector11 = line1.Vector;
                if (vector11.IsParallel(vector10, ref equate))
                {
                    if (node1.IsNodeSide(list1[0], node1.parent))
                    {
                        equate = equate == false;
                    }

                    if (equate)
                    {
                        length = length - tmpLength;
                    }
                    else
                    {
                        length = tmpLength + length;
                    }
                }

                return true;
            }

            // Otherwise the length is the offset along chain one, scaled by the ratio. Example: p1
            // at (0,0,0), an XY direction of (1,0,0) and p2 at (4,3,0) give pr = (4,0,0), so the
            // offset is 4 and the length is 4 times the ratio.
            nv = p1 - pr;
            length = nv.Length() * (wp1_length / wl);
            return true;
        }

        /// <summary>
        /// Builds a RouteItem for this node's entity, or returns null when the entity is not a
        /// FacilityEntity in the database or lacks a purpose or a category.
        /// </summary>
        public SleeveCreatePurposeDataArg.RouteItem CreateSleeveCreatePurposeData(ValleLia.Databases.Database database)
        {
            FacilityEntity entity;
            entity = database.FindEntity(id) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }

            SleeveCreatePurposeDataArg.RouteItem item;
            Purpose purpose;
            ValleLia.Tools.PurposeCategory category;
            ValleLia.Math.Line line;
            ShortPipe shortPipe;
            // Besides route nodes, only short pipes without an inner flange get an item.
            if (IsRoute() == false)
            {
                shortPipe = entity as ShortPipe;
                if (shortPipe == null || shortPipe.InnerFlange)
                {
                    return null;
                }
            }

            purpose = entity.GetPurpose();
            if (purpose == null)
            {
                return null;
            }

            // The category is looked up in the application's purpose list by the purpose's
            // Category; a missing entry yields null.
            category = ValleLia.Application.PurposeList[purpose.Category];
            if (category == null)
            {
                return null;
            }

            item = new SleeveCreatePurposeDataArg.RouteItem();
            // ExternalID and ID are narrowed to int for the item.
            item.ExternalID = (int)entity.ExternalID;
            item.ID = (int)entity.ID;

            // Route nodes use their movement line; short pipes use the line between the points of
            // chained items 1 and 2.
            line = new ValleLia.Math.Line();
            if (IsRoute())
            {
                line = movement.GetLine();
            }
            else
            {
                ValleLia.Math.Line tempLine;
                tempLine = new ValleLia.Math.Line(entity.get_ChainedItem(1).Point, entity.get_ChainedItem(2).Point);
                line = tempLine;
            }

            // External entities have the line shifted through Line.Move with their
            // ExternalBasePoint, so the item's points include that offset.
            if (entity.IsExternal)
            {
                Point exBasePoint;
                exBasePoint = entity.ExternalBasePoint;
                line.Move(exBasePoint);
            }
            string categoryKind;
            ValleLia.Tools.ValueList categoryList;
            categoryKind = category.Kind;
            string kind;
            kind = "PurposeKind";
            categoryList = ValleLia.Application.ValueLists[kind];
            if (categoryList != null)
            {
                categoryList.get_NameOfValue(categoryKind);
            }

            item.PurposeID = purpose.ID;
            item.PurposeCategory = category;
            item.PurposeKey = purpose.PurposeType;
            item.UserPurposeName = entity.GetPurposeName();
            item.NodeStartPoint = line.S;
            item.NodeEndPoint = line.E;
            return item;
        }

        /// <summary>
        /// Reorders this node's links to follow nodes. The first pass records the port by which
        /// each given node is attached now, and then the links are rebuilt from that array. The
        /// parent link is given only to nodes[0], and only when it is not a route that has this
        /// node as its parent.
        /// </summary>
        public void CEQ_SetOrderBranchNode(ContainerNode[] nodes)
        {
            int branch;
            int i;
            short[] ports;
            int count;

            ConnectingPortNo p;
            count = nodes.Length;
            // ports[i] keeps its default of 0 for null entries and for nodes that are neither the
            // parent nor a branch.
            ports = new short[count];
            i = 0;
            if (0 < count)
            {
                do
                {
                    ContainerNode node;
                    node = nodes[i];
                    if (node != null)
                    {
                        ContainerNode tempParent;
                        tempParent = this.parent;
                        if (object.ReferenceEquals(node, tempParent))
                        {
                            ports[i] = portNo.Parent;
                        }
                        else
                        {
                            var localCount = BranchNodeCount;
                            branch = 0;
                            if (0 < localCount)
                            {
                                do
                                {
                                    if (object.ReferenceEquals(node, get_Branch(branch)))
                                    {
                                        p = portNo;
                                        // A branch without a matching entry in portNo.Branches is
                                        // recorded with port 0.
                                        if (branch < p.Branches.Count)
                                        {
                                            ports[i] = (short)portNo.Branches[branch];
                                        }
                                        else
                                        {
                                            ports[i] = (short)0;
                                        }
                                        break;
                                    }
                                    branch = branch + 1;
                                } while (branch < localCount);
                            }
                        }
                    }
                    i = i + 1;
                } while (i < nodes.Length);
            }
            // All links are cleared before rebuilding; branches gets a new list object, so a list
            // read from this node earlier keeps its old contents.
            this.parent = null;
            portNo.Parent = (short)0;
            this.branches = new List<ContainerNode>();
            portNo.Branches.Clear();

            branch = 0;
            if (0 < nodes.Length)
            {
                ContainerNode node;

                node = nodes[0];
                if (node != null)
                {
                    ContainerNode tempParent;

                    // Example: for nodes {A, B, C} where A is not a route child of this node, A
                    // becomes the parent and B and C become branches. If A is a route whose parent
                    // is this node, A, B and C all become branches.
                    tempParent = node;
                    if (tempParent.movement.IsRoute() == false ||
                        object.ReferenceEquals(tempParent.parent, this) == false)
                    {
                        branch = 1;

                        parent = tempParent;
                        portNo.Parent = (short)ports[0];
                    }
                }
            }
            // Null entries are skipped for both lists, so Branches and portNo.Branches stay the
            // same length and index-aligned.
            if (branch < nodes.Length)
            {
                do
                {
                    ContainerNode tempParent;

                    tempParent = nodes[branch];
                    if (tempParent != null)
                    {
                        this.branches.Add(tempParent);
                        portNo.Branches.Add(ports[branch]);
                    }

                    branch = branch + 1;
                } while (branch < nodes.Length);
            }
        }

        /// <summary>
        /// Replaces the movement with a new instance of the class named by movementKey. Nothing
        /// changes when the key is not recognised or when the current movement already has exactly
        /// that runtime type; the exact GetType comparison means a subclass counts as a different
        /// class.
        /// </summary>
        public void ChangeMovementClass(string movementKey)
        {
            ValleLia.Entities.FacilityItems.Movement oldMovement;
            oldMovement = movement;
            // movement is cleared first, so a null after the key checks means no replacement was
            // made and the old object is put back.
            movement = null;

            if (movementKey == "Junction")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvJunction) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvJunction();
                }
            }
            else if (movementKey == "Spot")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvSpot) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvSpot();
                }
            }
            else if (movementKey == "Wedge")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvWedge) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvWedge();
                }
            }
            else if (movementKey == "Notch")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvNotch) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvNotch();
                }
            }
            else if (movementKey == "Chip")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvChip) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvChip();
                }
            }
            else if (movementKey == "Proxy")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvProxy) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvProxy();
                }
            }
            else if (movementKey == "FlexibleNode")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvFlexibleNode) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvFlexibleNode();
                }
            }
            else if (movementKey == "Node")
            {
                if (typeof(ValleLia.Entities.FacilityItems.MvNode) != oldMovement.GetType())
                {
                    movement = new ValleLia.Entities.FacilityItems.MvNode();
                }
            }

            ValleLia.Entities.FacilityItems.Movement newMovement;
            newMovement = movement;
            if (newMovement != null)
            {
                string shapeType;
                ValleLia.Databases.PartsAlignmentInfo info;

                // Only the shape type, the parts alignment info and the reverse flag move to the
                // new movement; any other state of the old one is dropped.
                shapeType = oldMovement.ShapeType;
                newMovement.Set(shapeType);
                info = oldMovement.PartsAlignmentInfo;
                movement.Set(info);
                movement.Set(oldMovement.ReverseFlag);
            }
            else
            {
                movement = oldMovement;
            }
        }
    }
}
