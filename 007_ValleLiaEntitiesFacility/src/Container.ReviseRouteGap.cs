/*
 * Straightens the gaps along routes in the container's node graph, and adds two related
 * operations: one over all nodes and one for a single bend chain. The public ReviseRouteGap turns
 * off plan mode and the automatic-division settings, then gathers start items from junctions and
 * from nodes with one connection through ReviseRouteGap_GetNodeRouteNodesList. It sorts them and
 * passes each to the private ReviseRouteGap overload, which lines up one chain of nodes and
 * returns new start items for fittings it passed; these are worked off as growing queues before
 * parts are rebuilt and settings restored. One shared ContainerNodeCollection of revised nodes
 * decides which connections may still start a chain. ReviseRouteBite runs
 * ReplacementAdjustmentStraightRoute over every node under the same setting guard, and
 * DivideBendRouteNodes splits one route of a bend chain and unifies attributes at its ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Entities.Facility
{

    partial class Container
    {
    public void ReviseRouteGap()
      {
            // Plan mode is switched off for the whole run; the saved value is put back just before
            // the method returns.
            bool beforePlanMode = Application.PlanMode;
            Application.PlanMode = false;
            // Each automatic-division flag is saved, then forced to false, so the node moves and
            // CreateParts below run without automatic division; the saved values are written back
            // after CreateParts.
            bool backupDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
            // The pipe flag is read from and restored to Application.Settings, while the other
            // five flags use DrawingSettings.
            bool backupPipe = Application.Settings.GetBoolean("StaticSettings.Facility.AutomaticDivisionPipe", false);
            Application.Settings.set_Boolean("StaticSettings.Facility.AutomaticDivisionPipe", false);
            bool backupElBusDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
            bool backupElRack = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
            bool backupElDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
            bool backupElRaceway = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

            Backup();
            // processedNodes is shared by every later call. The overload adds each node it visits,
            // and the helper builds no item for a connection whose second node is already in it.
            ContainerNodeCollection processedNodes = new ContainerNodeCollection();
            ContainerNodeCollection allNodes = GetAllNodes();
            List<ReviseRouteGapItem> junctionStartCollection = new List<ReviseRouteGapItem>();
            List<ReviseRouteGapItem> bendStartCollection = new List<ReviseRouteGapItem>();
            IEnumerator eNum = allNodes.GetEnumerator();
            ContainerNode node;
            while (eNum.MoveNext())
            {
                node = (ContainerNode)eNum.Current;
                if (processedNodes.Contains(node)) continue;
                // Junctions give start items for each of their connections; any other node
                // qualifies only with exactly one parent-or-branch connection.
                if (node.IsJunction())
                {
                    junctionStartCollection.AddRange(ReviseRouteGap_GetNodeRouteNodesList(node, processedNodes));
                }
                else
                {
                    int routeCount = node.ParentNodeCount + node.BranchNodeCount;
                    if (routeCount == 1)
                    {
                        bendStartCollection.AddRange(ReviseRouteGap_GetNodeRouteNodesList(node, processedNodes));
                    }
                }
            }

            // Both lists are put in ReviseRouteGapComparer order, so the order in which chains
            // claim shared nodes follows that comparer, not enumeration order.
            junctionStartCollection.Sort(new ReviseRouteGapComparer());
            bendStartCollection.Sort(new ReviseRouteGapComparer());

            List<ReviseRouteGapItem> processedRouteGapCollection = new List<ReviseRouteGapItem>();
            ReviseRouteGapItem item;
            // All junction-started chains, including their follow-ups, run before any end-started
            // chain, so nodes they revise are already in processedNodes when the end chains run.
            IEnumerator eNum2 = junctionStartCollection.GetEnumerator();
            while (eNum2.MoveNext())
            {
                item = (ReviseRouteGapItem)eNum2.Current;
                processedRouteGapCollection.AddRange(ReviseRouteGap(item, processedNodes, allNodes));
            }

            int i;
            // The list grows while this loop runs, and Count is read on every pass. Items a call
            // appends are handled later in the same loop, first in first out, until a pass adds
            // nothing. Example: the junction pass returns 2 items, and the first of them yields 1
            // more; the loop then makes 3 calls.
            for (i = 0; i < processedRouteGapCollection.Count; i++)
            {
                processedRouteGapCollection.AddRange(ReviseRouteGap(processedRouteGapCollection[i], processedNodes, allNodes));
            }
            // End-started items go through the same two steps with their own queue.
            IEnumerator eNum3 = bendStartCollection.GetEnumerator();
            List<ReviseRouteGapItem> processedRouteGapCollection2 = new List<ReviseRouteGapItem>();
            ReviseRouteGapItem item2;
            while (eNum3.MoveNext())
            {
                item2 = (ReviseRouteGapItem)eNum3.Current;
                processedRouteGapCollection2.AddRange(ReviseRouteGap(item2, processedNodes, allNodes));
            }
            for (i = 0; i < processedRouteGapCollection2.Count; i++)
            {
                processedRouteGapCollection2.AddRange(ReviseRouteGap(processedRouteGapCollection2[i], processedNodes, allNodes));
            }
            
            // Parts are rebuilt once, after every node has been moved and while division is still
            // off.
            CreateParts(0u, null);

            Application.Settings.set_Boolean("StaticSettings.Facility.AutomaticDivisionPipe", backupPipe);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", backupDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", backupElBusDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", backupElRack);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", backupElDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", backupElRaceway);

            Application.PlanMode = beforePlanMode;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lines up one chain onto a single line from its start point: the nodes up to
        /// StartRouteNode, then the parallel nodes beyond it. It returns new start items for the
        /// fittings it recorded, or an empty list with nothing moved when an early check rejects
        /// the chain.
        /// </summary>
        List<ReviseRouteGapItem> ReviseRouteGap(ReviseRouteGapItem startItem, ContainerNodeCollection revisedNodes, ContainerNodeCollection allNodes)
        {
            ContainerNode startNode = startItem.StartNode;
            ContainerNode startRouteNode = startItem.StartRouteNode;
            ContainerNode startBeforeNode = startItem.StartBeforeNode;

            List<ContainerNode> pNodes = new List<ContainerNode>();
            List<bool> isCrossingBranchs = new List<bool>();
            ContainerNode lastRouteNode = startRouteNode;

            int i, count;
            ContainerNode route;
            ContainerNode branchNode;

            // The last entry of NodeRouteNodes is left out here; the nodes from the parallel-node
            // query are appended after the rest. isCrossingBranchs stays index-aligned with
            // pNodes.
            count = startItem.NodeRouteNodes.Count;
            for (i = 0; i < count - 1; i++)
            {
                pNodes.Add(startItem.NodeRouteNodes[i]);
                isCrossingBranchs.Add(false); // first set
            }
            // Every route returned becomes lastRouteNode. When a route has two or more branches,
            // branches from index 1 up are appended and flagged true.
            List<ContainerNode> nodes = startRouteNode.GetNodes_ParallelNodeWithBranchingNodeOfOtherNodeSide(startBeforeNode, 2.0);
            IEnumerator eNums = nodes.GetEnumerator();
            while (eNums.MoveNext())
            {
                branchNode = (ContainerNode)eNums.Current;
                pNodes.Add(branchNode);
                isCrossingBranchs.Add(false);  // first set
                if (branchNode.IsRoute())
                {
                    lastRouteNode = branchNode;
                    if (branchNode.BranchNodeCount >= 2)
                    {
                        for (i = 1; i < branchNode.BranchNodeCount; i++)
                        {
                            pNodes.Add(branchNode.get_Branch(i));
                            isCrossingBranchs.Add(true);  // first set
                        }
                    }
                }
            }

            // A chain that starts at an open end is skipped when its RouteSize is below the area
            // of the last route's first chained item, less 0.001. Example: RouteSize 0.04 against
            // area 0.0625 gives 0.04 < 0.0615, so the chain returns empty.
            if (!startItem.StartNode.IsJunction())
            {
                FacilityEntity r = FindEntity(lastRouteNode.ID) as FacilityEntity;
                if (r != null)
                {
                    if (r.ChainedItems != null)
                    {
                        ChainedItem cRItem = r.get_ChainedItem(1);
                        if (cRItem != null)
                        {
                            double cArea = cRItem.Size.Area - 0.001;
                            if (startItem.RouteSize < cArea)
                            {
                                GC.KeepAlive(this);
                                return new List<ReviseRouteGapItem>();
                            }
                        }
                    }
                }
            }

            // A chain that ends in a B-type node which was not reached as an extra branch is left
            // alone.
            if (pNodes[pNodes.Count - 1].Movement.ShapeType.StartsWith("B") && !isCrossingBranchs[isCrossingBranchs.Count - 1])
            {
                GC.KeepAlive(this);
                return new List<ReviseRouteGapItem>();
            }

            // If the chain ends at a T or X node, enters it on port 3 or higher, and the node has
            // two or more connections, the chain is rejected. This happens when the second node on
            // any of that node's paths sits on port 2 or lower.
            if (pNodes[pNodes.Count - 1].Movement.ShapeType.StartsWith("T") || pNodes[pNodes.Count - 1].Movement.ShapeType.StartsWith("X"))
            {
                List<ContainerNode> n2;
                ContainerNode n = pNodes[pNodes.Count - 1];
                if ((n.GetPortNo(pNodes[pNodes.Count - 2]) >= 3) && ((n.ParentNodeCount + n.BranchNodeCount) >= 2))
                {
                    for (i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i++)
                    {
                        n2 = n.GetNodesToRouteNode(i);
                        if ((n2 != null) && (n2.Count >= 2) && (n.GetPortNo(n2[1]) <= 2))
                        {
                            GC.KeepAlive(this);
                            return new List<ReviseRouteGapItem>();
                        }
                    }
                }
            }

            // For an L node with two or more connections, the loop breaks at the first path whose
            // second node is on a different port than the one the chain arrived on, provided
            // RouteSize is below the last route's chained-item area less 0.001. The break leaves i
            // below the connection count, and the test after the loop turns that into a rejection.
            if (pNodes[pNodes.Count - 1].Movement.ShapeType.StartsWith("L"))
            {
                List<ContainerNode> n2;
                int portNoKeep;
                ContainerNode n = pNodes[pNodes.Count - 1];
                if ((n.ParentNodeCount + n.BranchNodeCount) >= 2)
                {
                    portNoKeep = n.GetPortNo(pNodes[pNodes.Count - 2]);
                    for (i = 0; i < n.ParentNodeCount + n.BranchNodeCount; i++)
                    {
                        n2 = n.GetNodesToRouteNode(i);
                        if ((n2 != null) && (n2.Count >= 2) && (portNoKeep != n.GetPortNo(n2[1])))
                        {
                            FacilityEntity r = FindEntity(lastRouteNode.ID) as FacilityEntity;
                            if (r != null)
                            {
                                if (r.ChainedItems != null)
                                {
                                    ChainedItem cRItem = r.get_ChainedItem(1);
                                    if (cRItem != null)
                                    {
                                        double cArea = cRItem.Size.Area - 0.001;
                                        if (startItem.RouteSize < cArea) break;
                                    }
                                }
                            }
                        }
                    }
                    if (i < n.ParentNodeCount + n.BranchNodeCount)
                    {
                        GC.KeepAlive(this);
                        return new List<ReviseRouteGapItem>();
                    } // i
                }
            } // L

            // Direction and start point default to the start route's vector and the start node's
            // origin. At a junction that has a chained item on the port toward pNodes[1], that
            // item's point and vector are used instead, and the start counts as fixed.
            Point startVec = startRouteNode.Movement.Vector;
            bool isFixedStart = false;
            Point startPoint = startNode.Movement.OrignPoint;
            if (startNode.IsJunction())
            {
                FacilityEntity fsNode = FindEntity(startNode.ID) as FacilityEntity;
                if (fsNode != null)
                {
                    int portNo = startNode.GetPortNo(pNodes[1]);
                    if (fsNode.get_ChainedItem((short)portNo) != null)
                    {
                        startPoint = fsNode.get_ChainedItem((short)portNo).Point;
                        startVec = fsNode.get_ChainedItem((short)portNo).Vector;
                        isFixedStart = true;
                    }
                }
            }

            Point baseVec = startRouteNode.Movement.Vector;
            Point targetPoint = new Point();
            count = pNodes.Count - 1;
            // count is Count - 1, so the guard only skips an empty pNodes, and targetPoint then
            // stays a default Point.
            if (count >= 0) targetPoint = pNodes[count].Movement.OrignPoint;
            // baseVec is flipped so that it points from the start toward the last collected node.
            // Later valvavan-product tests read "along the route" as positive.
            if (Point.Valvavan(targetPoint - startPoint, baseVec) < 0.0)
            {
                baseVec = -baseVec;
            }

            Point endPoint;
            Point preEndPoint;
            Point planePoint;
            // This first scan moves nothing. It only finds preEndPoint, the far tip of the last
            // rigid route reached, which sets the direction the chain is aligned to.
            planePoint = preEndPoint = startPoint;
            count = pNodes.Count;
            for (i = 0; i < count; i++)
            {
                route = pNodes[i];
                PartsSubSet partsSS = FindEntity(route.PartsSubSetID) as PartsSubSet;

                if (route.IsRoute())
                {
                    // A shape-flexible route ends the scan. A gap over 5.0 at an S(H) or flexible
                    // T node also ends it, and junctions are passed over.
                    if ((partsSS != null) && partsSS.IsShapeFlexible()) break;
                    // The far end along baseVec is taken: S when the route points against baseVec,
                    // E otherwise.
                    if (Point.Valvavan(route.Movement.Vector, baseVec) < 0.0)
                    {
                        preEndPoint = route.Movement.GetLine().S;
                    }
                    else
                    {
                        preEndPoint = route.Movement.GetLine().E;
                    }
                    continue;
                } // if (route.IsRoute())
                else if ((route.IsJunction()))
                {
                    continue;
                }
                else if ((route.Movement.ShapeType == "S(H)")
                        || (route.Movement.ShapeType.StartsWith("T") && route.Movement.IsFlexible()))
                {
                    // The next route after this fitting is found, and its near end is compared
                    // with preEndPoint. Example: preEndPoint (0,0,0) and near end (0,3,4) are
                    // exactly 5.0 apart, which is not over 5.0, so the scan goes on.
                    Point tipPoint = preEndPoint;
                    int j;
                    for (j = i + 1; j < pNodes.Count; j++)
                    {
                        if (pNodes[j].IsRoute()) break; // Not Jun & F
                    }
                    if (j < pNodes.Count)
                    {
                        if (Point.Valvavan(pNodes[j].Movement.Vector, baseVec) < 0.0)
                        {
                            tipPoint = pNodes[j].Movement.GetLine().E;
                        }
                        else
                        {
                            tipPoint = pNodes[j].Movement.GetLine().S;
                        }
                    }
                    if (preEndPoint.Distance(tipPoint) > 5.0)
                    {
                        break;
                    }
                } // else if ((route.Movement.ShapeType == "S(H)") || (route.Movement.ShapeType.StartsWith("T") && ...))
            } // for (i = 0; i < count; i++) {
            // targetUnitVec is the unit direction from startPoint to preEndPoint. It falls back to
            // baseVec when the two points are near, as when the first route is flexible.
            Point targetUnitVec = baseVec;
            if (preEndPoint.IsNear(startPoint) == false)
            {
                targetUnitVec = ((preEndPoint - startPoint).UnitVector());
            }
            // For items spawned by a fitting of an earlier chain whose start shape type contains
            // "(", the start route's end is chosen by its direction against baseVec. When that end
            // is more than 5.0 from the recorded earlier tip, startPoint moves to that end plus
            // the offset the fitting received.
            if (startItem.IsBranchCall)
            {
                if (startNode.Movement.ShapeType.IndexOf("(") >= 0)
                {
                    endPoint = (Point.Valvavan(startRouteNode.Movement.Vector, baseVec) < 0.0 ? startRouteNode.Movement.GetLine().E : startRouteNode.Movement.GetLine().S);
                    if (startItem.StartPrevRouteE.Distance(endPoint) > 5.0)
                        startPoint = endPoint + startItem.StartPrevRevisedVector;
                }
            }
            bool isShiftZOnly = false;
            // endPoint is reused as a direction: the XY part of targetUnitVec, or plus or minus Z
            // when the target is within 2 degrees of vertical. Only in that vertical case is
            // isShiftZOnly set.
            endPoint = targetUnitVec.UnitVectorXY(); // Z = 0.0
            if (targetUnitVec.Angle(Point.ZVector) < 2.0)
            {
                endPoint = Point.ZVector;
                isShiftZOnly = true;
            }
            else if (targetUnitVec.Angle(Point.ZVector) > 178.0)
            {
                endPoint = -Point.ZVector;
                isShiftZOnly = true;
            }
            // With a fixed junction start, the direction takes X and Y from the junction's
            // chained-item vector and Z from targetUnitVec, or becomes the vertical direction
            // outright.
            if (isFixedStart)
            {
                if (isShiftZOnly)
                {
                    targetUnitVec = endPoint;
                }
                else
                {
                    targetUnitVec = new Point(startVec.X, startVec.Y, targetUnitVec.Z).UnitVector();
                }
            }

            // These three lists stay index-aligned: each fitting that will spawn follow-up items,
            // preEndPoint at that moment, and the last offsetVector.
            List<ContainerNode> startReplaceNodes = new List<ContainerNode>();
            List<Point> startReplacePreRouteETips = new List<Point>();
            List<Point> startReplaceVecs = new List<Point>();
            preEndPoint = startPoint;
            Point offsetVector = Point.Empty;
            Point baseVector;
            bool isCrossingBranch;

            // Second pass: each node is rotated and moved onto the plane given by endPoint,
            // planePoint and targetUnitVec, and every node visited joins revisedNodes.
            for (i = 0; i < pNodes.Count; i++)
            {
                route = pNodes[i];
                isCrossingBranch = isCrossingBranchs[i];
                bool isModified = false;
                PartsSubSet partsSS;

                if (route.IsRoute())
                {
                    partsSS = FindEntity(route.PartsSubSetID) as PartsSubSet;
                    // A shape-flexible route stops this pass as it stopped the first scan, so the
                    // nodes after it are neither moved nor added to revisedNodes.
                    if ((partsSS != null) && partsSS.IsShapeFlexible()) break;

                    // For routes, the flag read from the list is replaced: it now means the route
                    // points against targetUnitVec. In that case S and E are swapped so that s2
                    // and e2 follow the target direction.
                    isCrossingBranch = (Point.Valvavan(route.Movement.Vector, targetUnitVec) < 0.0);
                    
                    Point e2 = route.Movement.GetLine().E;
                    Point s2 = route.Movement.GetLine().S;
                    if (isCrossingBranch)
                    {
                        Calc.Swap<Point>(ref s2, ref e2);
                    }

                    // preEndPoint keeps the far tip as it was before any move; offsetVector later
                    // measures how far that tip moved.
                    preEndPoint = e2;

                    // 2002-09-11 ねじれ解消
                    baseVector = route.Movement.YVector;
                    // baseVector is the cross product of the target direction, reversed for
                    // crossing routes, with the route's Y vector, scaled to unit length. M1 and M2
                    // are applied about s2 unless both equal the identity with zero tolerance.
                    if (isCrossingBranch) baseVector = Point.Cross(-targetUnitVec, baseVector);
                    else baseVector = Point.Cross(targetUnitVec, baseVector);
                    baseVector = baseVector.UnitVector();
                    Point routeVec = route.Movement.Vector;
                    Matrix M1 = Matrix.ToPlane(route.Movement.Normal, routeVec);
                    Matrix M2 = Matrix.FromPlane(baseVector, isCrossingBranch ? -targetUnitVec : targetUnitVec);
                    if ((!M1.IsEqual(Matrix.Identity, 0.0)) || (!M2.IsEqual(Matrix.Identity, 0.0)))
                    {
                        RotateNode(route, s2, M1);
                        RotateNode(route, s2, M2);
                        isModified = true;
                    }

                    // 2002-07-19 この操作ではS始点に限る
                    Point zoff = Plane.Project(s2, endPoint, planePoint, targetUnitVec) - s2;
                    // s2 is projected with Plane.Project, and the route is shifted by the
                    // difference; an empty difference means no move and no modified flag.
                    if (!zoff.IsEmpty())
                    {
                        MoveNode(route, zoff);
                        isModified = true;
                    }

                    // 2002-08-15 依存性の始点 
                    Point routeTip = isCrossingBranch ? route.Movement.GetLine().S : route.Movement.GetLine().E;
                    // offsetVector is how far the route's far tip moved in this pass. Fittings
                    // after it record it, and follow-up items carry it as StartPrevRevisedVector.
                    offsetVector = routeTip - preEndPoint;
                } // if (route.IsRoute())
                else if ((i > 0) && (route.IsJunction() == false))
                {
                    // An S(H) or flexible T fitting whose next route's near end lies more than 5.0
                    // away moves planePoint to that end plus offsetVector. Later projections in
                    // this chain then use the shifted plane.
                    if ((route.Movement.ShapeType == "S(H)")
                        || (route.Movement.ShapeType.StartsWith("T") && route.Movement.IsFlexible()))
                    {
                        Point tipPoint = preEndPoint;
                        int j;
                        for (j = i + 1; j < pNodes.Count; j++)
                        {
                            if (pNodes[j].IsRoute()) break; // Not Jun & F
                        }
                        if (j < pNodes.Count)
                        {
                            if (Point.Valvavan(pNodes[j].Movement.Vector, targetUnitVec) < 0.0)
                            {
                                tipPoint = pNodes[j].Movement.GetLine().E;
                            }
                            else
                            {
                                tipPoint = pNodes[j].Movement.GetLine().S;
                            }
                        }
                        if (preEndPoint.Distance(tipPoint) > 5.0)
                        {
                            planePoint = tipPoint + offsetVector;
                        }
                    }

                    // A fitting reached as an extra branch whose parts subset is a duct keeps its
                    // position. Any other fitting has its origin projected with the same
                    // Plane.Project arguments.
                    bool isFixedDuct = false;
                    if (isCrossingBranch)
                    {
                        partsSS = FindEntity(route.PartsSubSetID) as PartsSubSet;
                        isFixedDuct = (partsSS != null) && partsSS.IsDuct();
                    }
                    if (!isFixedDuct)
                    {
                        Point orignPoint = route.Movement.OrignPoint;
                        Point zoff = Plane.Project(orignPoint, endPoint, planePoint, targetUnitVec) - orignPoint;
                        if (!zoff.IsEmpty())
                        {
                            MoveNode(route, zoff);
                            isModified = true;
                        }
                    }

                    // Main-line bends and flexible tees are not recorded; other fittings are
                    // queued for follow-up items. If such a fitting is the final node and was
                    // already in revisedNodes, ReplaceOrignPoint_List is also called with
                    // SetDrop(route) and the Z vector.
                    bool isCrossingBend = (isCrossingBranch == false) && route.Movement.ShapeType.StartsWith("B");
                    bool isFlexibleTee = route.Movement.ShapeType.StartsWith("T") && route.Movement.IsFlexible();
                    if (!isCrossingBend && !isFlexibleTee)
                    {
                        startReplaceNodes.Add(route);
                        startReplacePreRouteETips.Add(preEndPoint);
                        startReplaceVecs.Add(offsetVector);
                        if ((revisedNodes.Contains(route)) && (i == pNodes.Count - 1))
                        {
                            Point baseZVector = Point.ZVector;
                            ReplaceOrignPoint_List(route, SetDrop(route), baseZVector, null, true, false, false, 0.0, false, false);
                        }
                    }
                } // else if ((i > 0) && (route.IsJunction() == false))
                // Changed nodes get RemakeUnconditional set around them. Every visited node is
                // added to revisedNodes afterwards, which is why the check above sees only earlier
                // visits.
                if (isModified) route.SetRemakeFlagOr_AroundNode(ContainerNode.WorkFlag.RemakeUnconditional);
                revisedNodes.Add(route);
            } // for (i = 0; i < pNodes.Count; i++)

            List<ReviseRouteGapItem> collection = new List<ReviseRouteGapItem>();
            ReviseRouteGapItem gapItem;
            IEnumerator eNum;
            // Each recorded fitting yields start items through the helper. They are marked
            // IsBranchCall and carry that fitting's preEndPoint and offset, which the branch-call
            // step near the top reads.
            count = startReplaceNodes.Count;
            for (i = 0; i < count; i++)
            {
                List<ReviseRouteGapItem> collection2 = ReviseRouteGap_GetNodeRouteNodesList(startReplaceNodes[i], revisedNodes);
                eNum = collection2.GetEnumerator();
                while (eNum.MoveNext())
                {
                    gapItem = (ReviseRouteGapItem)eNum.Current;
                    gapItem.IsBranchCall = true;
                    gapItem.StartPrevRouteE = startReplacePreRouteETips[i];
                    gapItem.StartPrevRevisedVector = startReplaceVecs[i];
                }
                collection.AddRange(collection2);
            }

            // TrimNode runs on the start node after the second pass, whether or not any fittings
            // were recorded.
            TrimNode(startNode);

            return collection;
        }

        /// <summary>
        /// Builds one start item for each connection of startNode whose path has more than one node
        /// and whose second node is not in revisedNodes. RouteSize is the area of the route's first
        /// chained item. A connection with no route, entity, chained items or size gives no item.
        /// </summary>
        List<ReviseRouteGapItem> ReviseRouteGap_GetNodeRouteNodesList(ContainerNode startNode, ContainerNodeCollection revisedNodes)
        {
            List<ContainerNode> tmpNodes;
            List<ReviseRouteGapItem> collection = new List<ReviseRouteGapItem>();
            FacilityEntity fsRoute;
            ContainerNode fNode, bNode;
            ReviseRouteGapItem item;
            ChainedItem cItem;
            Size cSize;
            int j, i, count = startNode.ParentNodeCount + startNode.BranchNodeCount;
            for (i = 0; i < count; i++)
            {
                tmpNodes = startNode.GetNodesToRouteNode(i);
                if ((tmpNodes != null) && (tmpNodes.Count > 1))
                {
                    if (revisedNodes.Contains(tmpNodes[1]) == false)
                    {
                        fNode = null;
                        bNode = null;
                        // Scanning from the far end, the first route becomes fNode and the entry
                        // just before it becomes bNode. bNode stays null when that route is the
                        // path's first entry.
                        for (j = tmpNodes.Count - 1; j >= 0; j--)
                        {
                            if (fNode == null)
                            {
                                if (tmpNodes[j].IsRoute())
                                    fNode = tmpNodes[j];
                            }
                            else if (bNode == null)
                            {
                                bNode = tmpNodes[j];
                                break;
                            }
                        }

                        if (fNode != null)
                        {
                            fsRoute = FindEntity(fNode.ID) as FacilityEntity;
                            if (fsRoute != null)
                            {
                                if (fsRoute.ChainedItems != null)
                                {
                                    if (fsRoute.ChainedItems.Count > 0)
                                    {
                                        cItem = fsRoute.get_ChainedItem(1);
                                        if (cItem != null)
                                        {
                                            cSize = cItem.Size;
                                            if (cSize != null)
                                            {
                                                item = new ReviseRouteGapItem();
                                                item.RouteSize = cSize.Area;
                                                item.StartNode = startNode;
                                                item.StartRouteNode = fNode;
                                                item.StartBeforeNode = bNode;
                                                item.NodeRouteNodes = tmpNodes;
                                                collection.Add(item);
                                            }
                                        } // if (cItem != null)
                                    } // if (fsRoute.ChainedItems.Count > 0)
                                } // if (fsRoute.ChainedItems != null)
                            } // if (fsRoute != null)
                        } // if (fNode != null)
                    } // if (revisedNodes.Contains(
                }
            }

            GC.KeepAlive(this);
            return collection;
        }

        /// <summary>
        /// Hands every node to ReplacementAdjustmentStraightRoute under the same save-and-restore
        /// guard. CheckPlugCost is also saved, but it is forced to true rather than false for the
        /// run.
        /// </summary>
        public void ReviseRouteBite()
        {
            bool beforePlanMode;

            beforePlanMode = Application.PlanMode;
            Application.PlanMode = false;
            bool backupDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);
            bool backupPipe = Application.Settings.GetBoolean("StaticSettings.Facility.AutomaticDivisionPipe", false);
            Application.Settings.set_Boolean("StaticSettings.Facility.AutomaticDivisionPipe", false);
            bool backupPlugCost = DrawingSettings.GetBoolean("StaticSettings.Facility.CheckPlugCost", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.CheckPlugCost", true);
            bool backupElBusDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);
            bool backupElRack = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);
            bool backupElDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);
            bool backupElRaceway = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

            Backup();
            List<ContainerNode> nodes = new List<ContainerNode>();
            IEnumerator eNum = GetAllNodes().GetEnumerator();
            ContainerNode node;
            while (eNum.MoveNext())
            {
                node = (ContainerNode)eNum.Current;
                nodes.Add(node);
            }

            ReplacementAdjustmentStraightRoute(nodes, null, true);

            CreateParts(0u, null);

            Application.Settings.set_Boolean("StaticSettings.Facility.AutomaticDivisionPipe", backupPipe);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", backupDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.CheckPlugCost", backupPlugCost);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", backupElBusDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", backupElRack);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", backupElDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", backupElRaceway);

            Application.PlanMode = beforePlanMode;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Splits the first route in routeNode's bend chain that is not attribute-connected to the
        /// chain's first node, then unifies attributes from the chain's first and last facility
        /// entities. A null routeNode does nothing, and so does a chain of fewer than two nodes.
        /// </summary>
        public void DivideBendRouteNodes(ContainerNode routeNode)
        {
            if (routeNode != null)
            {
                List<ContainerNode> nodes = GetBendRouteNodes(routeNode);
                if ((nodes != null) && (nodes.Count >= 2))
                {
                    int j;
                    ContainerNode fn, bn;
                    ChainedItem cItem;
                    ContainerNode jNode;
                    FacilityEntity fNode = FindFacilityEntity(nodes[0]);
                    ContainerNode route;
                    int prNo;
                    FacilityEntity bNode = FindFacilityEntity(nodes[nodes.Count - 1]);

                    jNode = nodes[0];
                    bn = null;
                    fn = null;
                    // Non-route nodes, and routes that IsConnectRouteNodeByAttribute links to
                    // nodes[0], are passed over. Only the first other route is divided, then the
                    // loop breaks.
                    for (j = 1; j < nodes.Count; j++)
                    {
                        if ((nodes[j].IsRoute() == false) || (IsConnectRouteNodeByAttribute(nodes[0], nodes[j], false, true, true, false, false, false)))
                            continue;

                        prNo = j - 1;
                        cItem = GetChainedItem(nodes[prNo], nodes[j]);
                        // When the point shared with the previous node does not lie on the route,
                        // the chained item's Point is reset to the route's midpoint, so the
                        // division point lies on the route.
                        if (nodes[j].Movement.IsOnLine(cItem.Point) == false)
                        {
                            cItem.Point = nodes[j].Movement.GetLine().Middle;
                        }
                        fn = DivideNode(nodes[j], cItem.Point);
                        // When the divided route is the chain's last node, the far-side node is
                        // found through the route between the new node and the previous one.
                        // Otherwise the chain's last node is the far side.
                        if (j == nodes.Count - 1)
                        {
                            route = GetBetweenRouteNode(fn, nodes[prNo]);
                            if (route != null) bn = fn.GetNodeToBranchingNodeOfOtherNodeSide(route);
                        }
                        else
                        {
                            bn = nodes[nodes.Count - 1];
                        }
                        break;
                    }

                    // Both ends are unified and parts rebuilt only when a split happened and both
                    // end entities exist. Otherwise only the first node is unified from fNode, and
                    // no parts are created.
                    if ((fn != null) && (jNode != null) && (bn != null) && (fNode != null) && (bNode != null))
                    {
                        AttributeUnificationBendRouteNodes(jNode, (FacilityCommonAttribute)null, fNode);
                        AttributeUnificationBendRouteNodes(bn, (FacilityCommonAttribute)null, bNode);
                        CreateParts(0u, null, null, null);
                    }
                    else
                    {
                        AttributeUnificationBendRouteNodes(jNode, (FacilityCommonAttribute)null, fNode);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
